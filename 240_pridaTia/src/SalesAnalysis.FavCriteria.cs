/*
 * Turns filter IDs into display names, reloads company choices when the sales-for option changes,
 * saves the current report layout and filters as a favourite, and works out rolling date ranges
 * relative to today. FindNameById picks one lookup query per criterion name and returns the
 * looked-up name prefixed with the ID it searched for. The sales-for handler and
 * LoadCompanyCriteria share the page's query field, so query text must be copied into Session
 * before the next method reassigns it. The save handler stores date placeholder tokens, most of
 * whose names match keys that ReturnDate converts into dates. The same criteria string goes to an
 * XML file and then to the FavouriteReport table.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Xml.Xsl;
using System.Data.SqlClient;

namespace pridaTia
{
    public partial class SalesAnalysis : System.Web.UI.Page
    {
        #region Charts
        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, e.g.
        /// O'Neil becomes O''Neil; null is returned as null.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Chooses one lookup query from ControlName and returns "ID:Name", using the ID exactly as
        /// it was searched for. Most IDs are left-padded with zeros to 15 characters, e.g. "42"
        /// becomes "000000000000042". A few kinds are used as given, and DAY is padded to two
        /// digits. A name that matches no branch and no configured level leaves query empty, so
        /// nothing is looked up and an empty string is returned.
        /// </summary>
        private string FindNameById(string ControlName, string ControlValue)
        {
            string Name = string.Empty;
            string ID = string.Empty;
            // query is a page-level field that other methods also assign, so it is cleared here;
            // the check before the lookup relies on it being empty when no branch matched.
            query = string.Empty;
            try
            {
                if (ControlName == "AREA")
                {
                    // Area names come from the generic subgroup table, limited to rows whose
                    // GroupId is AREA.
                    query = "select name from subgroupmaster where Id ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "' and GroupId='AREA'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DISTAREA")
                {
                    query = "select distinct Area from pdistributor where AreaId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "CUSTAREA")
                {
                    query = "select distinct Area from pcustomer where AreaId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "CUSTBRANCH")
                {
                    query = "select distinct Branch from pcustomer where BranchId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "FIRMNAME")
                {
                    query = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "PARTY")
                {
                    query = "select distinct PARTY from pcustomer where CustomerId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "GSTNUMBER")
                {
                    // Selects the same column it filters on, so a match returns the padded input
                    // itself; the query only confirms that such a row exists.
                    query = "select distinct GSTNUMBER from pcustomer where GSTNUMBER ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DISTBRANCH")
                {
                    query = "select distinct Branch from pdistributor where BranchId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DISTRIBUTOR" || ControlName == "DEFAULTDISTRIBUTOR")
                {
                    // Both distributor criterion names resolve through the same DistributorId
                    // lookup.
                    query = "select distributor from pdistributor where DistributorId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if(ControlName == "DEALERCODE")
                {
                    // Codes of this kind are matched without padding and, as with GSTNUMBER, the
                    // returned name equals the code whenever a row exists.
                    query = "select ERPCode from pdistributor where ERPCode ='" + SqlEscape(ControlValue) + "'";
                    ID=ControlValue;
                }
                else if(ControlName == "REPORTINGERPCODE")
                {
                    // ToString on a string gives the same text, so this branch behaves like the
                    // DEALERCODE one.
                    query = "select ReportingERPCode from pdistributor where ReportingERPCode ='" + SqlEscape(ControlValue.ToString()) + "'";
                    ID=ControlValue;
                }
                else if (ControlName == "TERRITORY")
                {
                    query = "select Territory from Puser where Territoryid ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DESIGNATION")
                {
                    query = "select Designation from Puser where DesignationId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DISTRIBUTORGROUP")
                {
                    query = "select distinct DistributorGroup from pdistributor where DistributorId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DISTRIBUTORTYPE")
                {
                    query = "select distinct DistributorType from pdistributor where DistributorId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }

                else if (ControlName == "ITEM")
                {
                    query = "select item from pitem where ItemId ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if(ControlName == "ITEMERPCODE")
                {
                    query = "select ERPCode from pitem where ERPCode ='" + SqlEscape(ControlValue) + "'";
                    ID=ControlValue;
                }

                else if(ControlName == "ITEMALIAS")
                {
                    query = "select ItemAlias from pitem where ItemAlias ='" + SqlEscape(ControlValue) + "'";
                    ID=ControlValue;
                }

                else if (ControlName == "UOM")
                {
                    query = "select UOMDescription from UOMMaster where Id ='" + SqlEscape(ControlValue) + "'";
                    ID = ControlValue;
                }

                else if (ControlName == "MANAGER")
                {
                    // SQL SUBSTRING is 1-based, so this takes the 15 characters starting at
                    // position 17 of PARENTIDLIST, compares them with the padded ID, and then
                    // reads the Name of that user id from usermaster.
                    query = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "')";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "SALESMAN")
                {
                    query = "select distinct CUSTOMERDIVISIONSALESMAN.SALESMAN from CUSTOMERDIVISIONSALESMAN where userid ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                    ID = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "SURGEON")
                {
                    query = "select distinct SurgeonName from SURGEONMASTER where Id ='" + SqlEscape(ControlValue) + "'";
                    ID =ControlValue;
                }
                else if (ControlName == "ROUTE")
                {
                    query = "select distinct RouteName from pcustomer where RouteId ='" + SqlEscape(ControlValue) + "'";
                    ID =ControlValue;
                }
                else if (ControlName == "YEAR")
                {
                    query = "select distinct [year] from pdate where year ='" + SqlEscape(ControlValue) + "'";
                    ID = ControlValue;
                }
                else if (ControlName == "MONTH")
                {
                    // The filter uses the numeric month column but returns MonthName; the value is
                    // not padded, so "3" is compared as "3".
                    query = "select distinct [MonthName] from pdate where  [month] ='" + SqlEscape(ControlValue) + "'";
                    ID = ControlValue;
                }
                else if (ControlName == "DAY")
                {
                    // Day values are padded to two digits, e.g. "5" becomes "05", both in the
                    // query and in the returned prefix.
                    query = "select distinct [day] from pdate where [day] ='" + SqlEscape(ControlValue.PadLeft(2, '0')) + "'";
                    ID = ControlValue.PadLeft(2, '0');
                }
                else if(ControlName == "DISTSALESMAN")
                {
                    query="select distinct DistASM from pdistributor where DistASM ='" + SqlEscape(ControlValue) + "'";
                    ID = ControlValue;
                }
                else
                {
                    // For these item attributes the criterion name is also the column name, with
                    // "Id" appended for the filter column, e.g. BRAND gives "select distinct BRAND
                    // from Pitem where BRANDId = '...'". That is why the name is first checked
                    // against a fixed list.
                    if (ControlName == "FLAVOUR" || ControlName == "ITEMGROUP" || ControlName == "BRAND" || ControlName == "ITEMTYPE" || ControlName == "ITEMCLASS" || ControlName == "ITEMSIZE" || ControlName == "DIVISION")
                    {
                        query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                        ID = ControlValue.PadLeft(15, '0');
                    }
                    // This is a separate if, not an else-if. Customer attributes follow the same
                    // name-as-column pattern against PCustomer. The configured level checks below
                    // run afterwards and can replace any query set here.
                    if (ControlName == "CUSTOMERCLASS" || ControlName == "CUSTOMERCLASS2" || ControlName == "CUSTOMERGROUP" || ControlName == "LICENCETYPE" || ControlName == "OCTROIZONE" || ControlName == "BRANCH" || ControlName == "CUSTOMERSUBSEGMENT" || ControlName == "CUSTOMERSEGMENT")
                    {
                        query = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                        ID = ControlValue.PadLeft(15, '0');
                    }
                    // Product levels come from the ProductLevelSequence table rather than a fixed
                    // list. The count query is compared as a string, so the level list is only
                    // read when the count is not "0".
                    string levelcnt = "0";
                    levelcnt = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select count(*) from ProductLevelSequence ");
                    if (levelcnt != "0")
                    {
                        // FOR XML PATH('') joins every LevelName except ITEM into one string with
                        // a trailing comma, e.g. "Category,SubCategory,", and SUBSTRING caps its
                        // length.
                        levelcnt = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                        if (levelcnt != "")
                        {
                            // Removing the trailing comma and upper-casing gives
                            // "CATEGORY,SUBCATEGORY". The upper-casing matters because
                            // Array.IndexOf below does an exact, case-sensitive comparison with
                            // ControlName.
                            levelcnt = levelcnt.Substring(0, levelcnt.Length - 1);
                            levelcnt = levelcnt.ToUpper();

                            String[] strArray = levelcnt.Split(',');
                            if (Array.IndexOf(strArray, ControlName) >= 0)
                            {
                                query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                                ID = ControlValue.PadLeft(15, '0');

                            }

                        }
                    }
                    string levelcntArea;

                    // Area levels are read on every call that reaches this else, without a count
                    // check, and AREA itself is excluded. A matching name here overrides any query
                    // chosen above.
                    levelcntArea = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");
                    if (levelcntArea != "")
                    {
                        // Same trimming as the product list: drop the trailing comma and
                        // upper-case the list so it can be compared exactly with ControlName.
                        levelcntArea = levelcntArea.Substring(0, levelcntArea.Length - 1);
                        levelcntArea = levelcntArea.ToUpper();

                        String[] strArrayArea = levelcntArea.Split(',');
                        if (Array.IndexOf(strArrayArea, ControlName) >= 0)
                        {
                            // Area-level names are resolved against arealevelmaster, again using
                            // the criterion name as the column name.
                            query = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + SqlEscape(ControlValue.PadLeft(15, '0')) + "'";
                            ID = ControlValue.PadLeft(15, '0');
                        }

                    }
                }

                // Runs the lookup only when some branch set a query. An unknown name costs the
                // configuration reads above but no name query.
                if (query.Trim() != "")
                {
                    Name = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query.Trim());
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown, so the caller sees it and the ID prefix
                // below is never applied.
                exp.WriteToLog("SalesAnalysis page, FindNameById function", ex.Message);
                throw;
            }

            // Only a non-empty name gets the prefix, e.g. ITEM "42" named Soap becomes
            // "000000000000042:Soap"; an empty name is returned as it is.
            if (Name != "")
            {
                Name = ID + ":" + Name;
            }
            return Name;

        }
        /// <summary>
        /// Clears the value pickers, then builds the load-procedure call for the new sales-for
        /// choice and reloads the company list. Errors are only logged, so the page keeps whatever
        /// state it had reached.
        /// </summary>
        protected void ddlSalesfor_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Resets the criteria choice, the typed value, the hidden value id and the value list,
            // so no value picked under the previous sales-for option stays selected.
            ddlCriteria.SelectedIndex = 0;
            txtValue.Text = "";
            hdfValueid.Value = "";            
            ddlValue.Items.Clear();
            // Index 0 holds a placeholder prompt rather than a real value.
            ddlValue.Items.Insert(0, "Select Value");
            ddlValue.SelectedIndex = 0;
            try
            {
                query = "";
                // Every string argument goes through SqlEscape. The checkbox is concatenated as a
                // bool, which renders unquoted as True or False.
                query = "Exec [prSalesanalysisLoad] '" + SqlEscape(strLoginId) + "','" + SqlEscape(strUserAreaId) + "','" + SqlEscape(strSelDevision) + "','" + SqlEscape(ddlSalesfor.SelectedValue) + "'," + this.chkIncludeDateValidation.Checked + "";
                // Kept in Session because LoadCompanyCriteria reassigns the shared query field
                // whenever the sales-for value is 1, 2 or 3.
                Session["prSalesanalysisLoad"] = query;
                LoadCompanyCriteria();                
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SalesAnalysis page, ddlSalesfor_SelectedIndexChanged function", ex.Message);
            }
        }
        /// <summary>
        /// Fills the company list according to the sales-for value: 1 gives companies of own items,
        /// 2 gives those plus competition companies, and 3 gives competition companies only. The
        /// first result table is kept in dtCompanyMaster and in Session. Failures, including a
        /// missing ItemClassificationCriteria session entry whose ToString throws, are only logged.
        /// </summary>
        private void LoadCompanyCriteria()
        {
            try
            {
                if (ddlSalesfor.SelectedValue == "1")
                {
                    // The batch runs with QUOTED_IDENTIFIER off, so SQL Server reads double-quoted
                    // text in the spliced classification criteria as string literals, not as
                    // identifiers.
                    query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitem ";
                    if (Session["ItemClassificationCriteria"].ToString()!= "")
                    {query = query +" Where "+ Session["ItemClassificationCriteria"] +" ";}
                    query = query + " ) order by Name";
                }
                else if (ddlSalesfor.SelectedValue == "2")
                {
                    query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitem ";
                    if (Session["ItemClassificationCriteria"].ToString()!= "")
                    {query = query +" Where "+ Session["ItemClassificationCriteria"] +" ";}
                    // The session classification filter applies only to the pitem half of the
                    // union; every company in pitemCompetition is still included.
                    query = query + " union select distinct companyid from pitemCompetition)  order by Name";
                }
                else if (ddlSalesfor.SelectedValue == "3")
                {
                    query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitemCompetition)  order by Name";
                }

                // FillCombo's result is read by taking its first table.
                categoryDataSet = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "CompanyMaster", query);
                dtCompanyMaster = categoryDataSet.Tables[0];
                Session["dtCompanyMaster"] = dtCompanyMaster;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SalesAnalysis page, LoadCompanyCriteria function", ex.Message);
            }
        }
        /// <summary>
        /// Saves the current layout and filters as the favourite whose id is in strFavId. The date
        /// filter is stored as placeholder tokens or fixed dates, depending on cmbOption. The
        /// grouped criteria values are flattened into one string. Both strings are written to the
        /// XML file and then to the FavouriteReport table, after which edit mode ends.
        /// </summary>
        protected void btnSaveFavCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                string rows = getRows();
                string cols = getColumns();
                // orderBy is a page field; when lstOrderBy is empty it is replaced further down by
                // the first row field.
                orderBy = getOrderList();

                string sCriteria = "";
                string LastDaysClause = "";
                string strWhere = "";
                FRDT = "";
                TODT = "";
                bool fromDate = true;
                bool toDate = true;
                string numDays = string.Empty;
                Custfilter = getWhereClauseFromCriteria(out numDays);
                sCriteria = "";
                LastDaysClause = "";

                // A two-digit day, a three-letter month and a four-digit year make 11 characters,
                // so that length selects the dd pattern; any other length is tried as a
                // single-digit day.
                if (lblFromDt.Text.Length == 11)
                {
                    fromDate = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                }
                else
                {
                    fromDate = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                }

                if (lblToDt.Text.Length == 11)
                {
                    toDate = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                }
                else
                {
                    toDate = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                }
                // If either date label fails validation, sCriteria stays empty and the saved WHERE
                // holds only the customer filter.
                if (fromDate == true)
                {
                    if (toDate == true)
                    {
                        // Invoice type index 0 filters on VoucherDate; any other index filters on
                        // ChalanDate.
                        if (ddlInvTP.SelectedIndex == 0)
                        {
                            // Indices 0–6 store {token} placeholders instead of fixed dates, so
                            // the favourite gives a range relative to the day it is run. Most of
                            // the token names match the keys that ReturnDate handles.
                            sCriteria = "WHERE VoucherDate>=";
                            if (cmbOption.SelectedIndex == 0)
                            {
                                sCriteria = sCriteria + "{frmn} and VoucherDate<={tomn}";
                                strWhere = strWhere + "{frmn} TO {tomn}";

                            }
                            else if (cmbOption.SelectedIndex == 1)
                            {
                                sCriteria = sCriteria + "{fryr} and VoucherDate<={toyr}";
                                strWhere = strWhere + "{fryr} TO {toyr}";
                            }
                            else if (cmbOption.SelectedIndex == 2)
                            {
                                sCriteria = sCriteria + "{frpmn} and VoucherDate<={topmn}";
                                strWhere = strWhere + "{frpmn} TO {topmn}";
                            }
                            else if (cmbOption.SelectedIndex == 3)
                            {
                                sCriteria = sCriteria + "{frpyr} and VoucherDate<={topyr}";
                                strWhere = strWhere + "{frpyr} TO {topyr}";
                            }
                            else if (cmbOption.SelectedIndex == 4)
                            {
                                // The day count is embedded in the token, e.g. txtNDays "30" gives
                                // "{frndt,-30 } and VoucherDate<={tondt,0}".
                                sCriteria = sCriteria + "{frndt,-" + txtNDays.Text + " } and VoucherDate<={tondt,0}";
                                strWhere = strWhere + "{frndt} TO {tondt}";
                            }
                            else if (cmbOption.SelectedIndex == 5)
                            {
                                sCriteria = sCriteria + "{frwk} and VoucherDate<={towk}";
                                strWhere = strWhere + "{frwk} TO {towk}";
                            }
                            else if (cmbOption.SelectedIndex == 6)
                            {
                                sCriteria = sCriteria + "{frpwk} and VoucherDate<={topwk}";
                                strWhere = strWhere + "{frpwk} TO {topwk}";
                            }
                            else if (cmbOption.SelectedIndex == 7)//last-x days

                            {
                                // Index 7 stores the label dates in double quotes plus a
                                // day-of-month cap, e.g. txtNDays "10" keeps only rows whose day
                                // of month is 10 or less.
                                FRDT = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                                TODT = "\"" + lblToDt.Text + "\"";
                                sCriteria = "";
                                sCriteria = sCriteria + FRDT + " and VoucherDate<=" + TODT + " and day(voucherdate)<=" + txtNDays.Text;
                                strWhere = strWhere + sCriteria;


                            }
                            else
                            {
                                // Any other option stores the two label dates as a fixed range.
                                FRDT = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                                TODT = "\"" + lblToDt.Text + "\"";
                                sCriteria = "";
                                sCriteria = sCriteria + FRDT + " and VoucherDate<=" + TODT;
                                strWhere = strWhere + sCriteria;
                            }
                        }
                        else
                        {
                            // Mirrors the VoucherDate branch for ChalanDate, using the same
                            // tokens, but it does not add to strWhere.
                            sCriteria = "WHERE ChalanDate>=";
                            if (cmbOption.SelectedIndex == 0)
                            {
                                sCriteria = sCriteria + "{frmn} and ChalanDate<={tomn}";
                            }
                            else if (cmbOption.SelectedIndex == 1)
                            {
                                sCriteria = sCriteria + "{fryr} and ChalanDate<={toyr}";
                            }
                            else if (cmbOption.SelectedIndex == 2)
                            {
                                sCriteria = sCriteria + "{frpmn} and ChalanDate<={topmn}";
                            }
                            else if (cmbOption.SelectedIndex == 3)
                            {
                                sCriteria = sCriteria + "{frpyr} and ChalanDate<={topyr}";
                            }
                            else if (cmbOption.SelectedIndex == 4)
                            {
                                sCriteria = sCriteria + "{frndt,-" + txtNDays.Text + " } and ChalanDate<={tondt,0}";
                            }
                            else if (cmbOption.SelectedIndex == 5)
                            {
                                sCriteria = sCriteria + "{frwk} and ChalanDate<={towk}";
                            }
                            else if (cmbOption.SelectedIndex == 6)
                            {
                                sCriteria = sCriteria + "{frpwk} and ChalanDate<={topwk}";
                            }
                            else if (cmbOption.SelectedIndex == 7)//last-x-days
                            {
                                FRDT = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                                TODT = "\"" + lblToDt.Text + "\"";
                                sCriteria = "";
                                sCriteria = sCriteria + FRDT + " and ChalanDate <= " + TODT + " and day(voucherdate)<=" + txtNDays.Text;
                            }
                            else
                            {
                                FRDT = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                                TODT = "\"" + lblToDt.Text + "\"";
                                sCriteria = "";
                                sCriteria = sCriteria + FRDT + " and ChalanDate <= " + TODT;
                            }
                        }


                    }
                }
                // The final stored WHERE is the date clause, a space and the customer filter from
                // getWhereClauseFromCriteria.
                strWhere = sCriteria + " " + Custfilter;

                string TopN;

                // The order checkbox is saved as "1" or "0" in the ORDER segment.
                if (chkOrderBy.Checked)
                {
                    TopN = "1";
                }
                else
                {
                    TopN = "0";
                }

                string HavingClause = txtHaving.Text;
                string InvTp = ddlDataClause.SelectedItem.Text;
                string InvNumericValue = ddlInvTP.SelectedValue;
                string strSubTotalLevels = "";
                // With exactly one subtotal level, that level is moved to the front of the row
                // list. For rows "A,B,C" and subtotal "B", Replace gives "A,,C", which becomes
                // "B,A,,C" and then "B,A,C". For subtotal "C", "C,A,B," loses its trailing comma.
                if (lstSubTotalBy.Items.Count == 1)
                {
                    strSubTotalLevels = lstSubTotalBy.Items[0].Value;
                    string strremainingorderelements = "";
                    strremainingorderelements = rows.Replace(strSubTotalLevels, "");
                    strSubTotalLevels = strSubTotalLevels + "," + strremainingorderelements;
                    // True exactly when the last character is a comma.
                    if (strSubTotalLevels.Length == strSubTotalLevels.LastIndexOf(",") + 1)
                        strSubTotalLevels = strSubTotalLevels.Remove(strSubTotalLevels.LastIndexOf(","));
                    strSubTotalLevels = strSubTotalLevels.Replace(",,", ",");
                    Session["SalesSubTotal"] = lstSubTotalBy.Items[0].Text;
                }
                // With no explicit order entries, the first row field is used, e.g. rows "A,B,C"
                // gives "A". Empty rows keep the value from getOrderList.
                if (lstOrderBy.Items.Count == 0)
                {
                    if (rows != "" && rows.Contains(","))
                    {
                        orderBy = rows.Substring(0, rows.IndexOf(','));
                    }
                    else if (rows != "")
                    { orderBy = rows; }
                }

                // The stored format is a set of labelled segments in a fixed order, ROW, COL,
                // WHERE, ORDER and so on, ending with DATABASE. Changing a label or the order
                // changes what is saved. Checkbox values appear as True or False.
                string Criteria = "ROW:" + rows + " COL:" + colGroup + " WHERE:" + strWhere + "  ORDER:" + TopN + " HAVING:" + HavingClause + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + InvNumericValue + " TOPCLAUSE:" + TextBox7.Text + " SUBTOTAL:" + strSubTotalLevels + " ORDERBY:" + orderBy + " VALUEQTY:" + ddlValueQty.SelectedValue + " SALESMAN:" + (string)Session["UId"] + " TRANSFER:" + ddlTransfer.SelectedValue + " ACTIVE:" + ddlActive.SelectedValue + " ADDDETAILS:" + chkAdditionalDetails.Checked + " INCLUDEVALIDATION:" + this.chkIncludeDateValidation.Checked + " INCLUDEPROMOTION:" + this.chkIncludePromotion.Checked + " SALEDATAFOR:" + this.SalesFor + " DATABASE:" + this.ddlDatabase.SelectedValue;
                string control_value = "";
                DataTable dtGrp = new DataTable();
                // The group list is sorted by GroupID and rows are then grouped by comparing
                // column 0 with the previous row. Column 2 is the value. For rows (AREA,5),
                // (AREA,7) and (ITEM,9) the loop builds "AREA:5,7<>ITEM:9,", and the trailing
                // comma is removed below.
                dtGrp = (DataTable)Session["grpList"];
                // Setting the view sort and calling ToTable produces a new table already in sorted
                // order, which is what the grouping loop relies on.
                dtGrp.DefaultView.Sort = "GroupID";
                dtGrp = dtGrp.DefaultView.ToTable();
                string strTemp = "";
                if (dtGrp.Rows.Count > 0)
                {
                    for (int cnt = 0; cnt < dtGrp.Rows.Count; cnt++)
                    {
                        if (dtGrp.Rows[cnt][0].ToString() != strTemp)
                        {
                            if (control_value != "")
                            {
                                // A change of group swaps the previous group's trailing comma for
                                // the "<>" separator.
                                control_value = control_value.Substring(0, control_value.Length - 1);
                                control_value = control_value + "<>";
                            }
                            strTemp = dtGrp.Rows[cnt][0].ToString();
                            control_value = control_value + dtGrp.Rows[cnt][0].ToString() + ":";
                        }
                        control_value = control_value + dtGrp.Rows[cnt][2].ToString() + ",";
                    }
                }
                if (control_value.Length > 0)
                {
                    control_value = control_value.Substring(0, control_value.Length - 1);
                }

                exp.WriteToLog("SalesAnalysis page, btnSaveFavCriteria_Click function ", control_value);

                // The XML copy is written first. If that write throws, the catch logs it and the
                // database update below never runs.
                CLImport.ImportXmlData.FavouriteReport favouriteReport = new CLImport.ImportXmlData.FavouriteReport();
                CLImport.ImportXmlData objXmlData = new CLImport.ImportXmlData();
                favouriteReport.Id = strFavId;
                favouriteReport.Criteria = Criteria;
                favouriteReport.CriteriaControlValue = control_value;             
                objXmlData.updateXmlNodeFavouriteReport("FavouriteReport.xml", favouriteReport);


                exp.WriteToLog("SalesAnalysis page, Con state ", mainConnection.State.ToString());
                // mainConnection is opened here and closed right after the update; the state is
                // logged before and after the update.
                mainConnection.Open();


                // ODBC binds ? markers by position, so the three parameters must be added in the
                // same order as the markers; their names play no part in binding.
                query = "update FavouriteReport set Criteria=?, CriteriaControlValue=? WHERE Id =?";
                lookupCommand = new OdbcCommand(query, mainConnection);
                lookupCommand.Parameters.Add(new OdbcParameter("Criteria", OdbcType.NVarChar)).Value = Criteria;
                lookupCommand.Parameters.Add(new OdbcParameter("CriteriaControlValue", OdbcType.VarChar)).Value = control_value;
                lookupCommand.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = strFavId;
                lookupCommand.ExecuteNonQuery();
                mainConnection.Close();
                exp.WriteToLog("SalesAnalysis page, Con state ", mainConnection.State.ToString());
                lblMessage.Text = "Favourite Criteria Saved Succesfully";
                // Clearing the favourite session keys and disabling the button ends edit mode, so
                // the same favourite is not saved again from this page state.
                Session["FavId"] = null;
                Session["EditSalesFav"] = null;
                btnSaveFavCriteria.Enabled = false;
            }
            catch (Exception ex)
            {
                // Failures are only logged; the success message is not shown because it is set
                // only after the update.
                exp.WriteToLog("SalesAnalysis page, btnSaveFavCriteria_Click function", ex.Message);
            }
        }
        #endregion
       

        #region GET DATES
        //USED TO GET DATES AS PER USER REQUIREMENT--------------
        public string ReturnDate(string key, int NDays)
        {
            // Works from DateTime.Today, not the current time. Month and year keys build
            // "d-Mon-yyyy" by concatenation with an unpadded day, while the week and day-count
            // keys use ToString("dd-MMM-yyyy"). NDays is read only by frndt. An unknown key or any
            // exception gives an empty string.
            string strValue = string.Empty;
            DateTime DDate = System.DateTime.Today;
            try
            {
                switch (key)
                {
                    case "frmn":
                        // First day of the current month, with the day written as "1".
                        DateTime vardt1 = new DateTime(DDate.Year, DDate.Month, 1);
                        strValue = vardt1.Day + "-" + getMonthInWords(vardt1.Month) + "-" + vardt1.Year;
                        break;
                    case "tomn":
                        // The first of next month minus one day is the last day of the current
                        // month; DaysInMonth of that same month gives the same day number.
                        DateTime vardt2 = new DateTime(DDate.Year, DDate.Month, 1);
                        vardt2 = vardt2.AddMonths(1);
                        vardt2 = vardt2.AddDays(-1);
                        strValue = DateTime.DaysInMonth(vardt2.Year, vardt2.Month) + "-" + getMonthInWords(vardt2.Month) + "-" + vardt2.Year;
                        break;
                    case "fryr":
                        // The year starts in FirstMonth. If today's month has already reached it,
                        // the year began this calendar year, otherwise last year; e.g. with
                        // FirstMonth 4 in month 2 the result is 01-Apr of the previous year.
                        if (DDate.Month >= FirstMonth)
                        {
                            strValue = "01-" + getMonthInWords(FirstMonth) + "-" + DDate.Year;
                        }
                        else
                        {
                            strValue = "01-" + getMonthInWords(FirstMonth) + "-" + (DDate.Year - 1);
                        }
                        break;
                    case "toyr":
                        // The day before the next FirstMonth start ends the year. With FirstMonth
                        // 4 in month 6, 1 Apr of next year minus 24 hours gives 31-Mar of next
                        // year.
                        if (DDate.Month >= FirstMonth)
                        {
                            DateTime vardt3 = new DateTime(DDate.Year + 1, FirstMonth, 1);
                            TimeSpan sp1 = new TimeSpan(24, 0, 0);
                            DateTime vardt31 = vardt3.Subtract(sp1);
                            strValue = vardt31.Day + "-" + getMonthInWords(vardt31.Month) + "-" + vardt31.Year;
                        }
                        else
                        {
                            DateTime vardt3 = new DateTime(DDate.Year, FirstMonth, 1);
                            TimeSpan sp1 = new TimeSpan(24, 0, 0);
                            DateTime vardt31 = vardt3.Subtract(sp1);
                            strValue = vardt31.Day + "-" + getMonthInWords(vardt31.Month) + "-" + vardt31.Year;
                        }
                        break;
                    case "frpmn":
                        DateTime vardt4 = new DateTime(DDate.Year, DDate.Month, 1);
                        // Keeps day 1 but names the previous month, so in January it gives 1-Dec
                        // of the previous year.
                        strValue = vardt4.Day + "-" + getMonthInWords(vardt4.Month == 1 ? 12 : (vardt4.Month - 1)) + "-" + (vardt4.Month != 1 ? vardt4.Year.ToString() : System.Convert.ToString((vardt4.Year - 1)));
                        break;
                    case "topmn":
                        DateTime vardt5 = new DateTime(DDate.Year, DDate.Month, 1);
                        // vardt5 is the last day of the current month, so its month minus one is
                        // the previous month. In month 3 that gives DaysInMonth for month 2, e.g.
                        // "28-Feb" of the same year.
                        vardt5 = vardt5.AddMonths(1);
                        vardt5 = vardt5.AddDays(-1);
                        strValue = DateTime.DaysInMonth(vardt5.Year, (vardt5.Month == 1 ? 12 : (vardt5.Month - 1))) + "-" + getMonthInWords(vardt5.Month == 1 ? 12 : (vardt5.Month - 1)) + "-" + (vardt5.Month != 1 ? vardt5.Year.ToString() : System.Convert.ToString((vardt5.Year - 1)));
                        break;
                    case "frpyr":
                        // One year before fryr: the same FirstMonth start moved back a year.
                        if (DDate.Month >= FirstMonth)
                        {
                            strValue = "01-" + getMonthInWords(FirstMonth) + "-" + (DDate.Year - 1);
                        }
                        else
                        {
                            strValue = "01-" + getMonthInWords(FirstMonth) + "-" + ((DDate.Year - 1) - 1);
                        }
                        break;
                    case "topyr":
                        // One year before toyr, computed by subtracting 1 from the year of the
                        // toyr date. With FirstMonth 4 in month 6 it gives 31-Mar of this year.
                        if (DDate.Month >= FirstMonth)
                        {
                            DateTime vardt6 = new DateTime(DDate.Year + 1, FirstMonth, 1);
                            TimeSpan sp1 = new TimeSpan(24, 0, 0);
                            DateTime vardt61 = vardt6.Subtract(sp1);
                            strValue = vardt61.Day + "-" + getMonthInWords(vardt61.Month) + "-" + (vardt61.Year - 1);
                        }
                        else
                        {
                            DateTime vardt6 = new DateTime(DDate.Year, FirstMonth, 1);
                            TimeSpan sp1 = new TimeSpan(24, 0, 0);
                            DateTime vardt61 = vardt6.Subtract(sp1);
                            strValue = vardt61.Day + "-" + getMonthInWords(vardt61.Month) + "-" + (vardt61.Year - 1);
                        }
                        break;
                    case "frwk":
                        // DayOfWeek counts Sunday as 0, so subtracting it lands on this week's
                        // Sunday; on a Saturday (6) that is six days back.
                        int vardt71 = (int)DDate.DayOfWeek;
                        DateTime vardt7 = DDate.Subtract(new TimeSpan(vardt71, 0, 0, 0));
                        strValue = vardt7.ToString("dd-MMM-yyyy");
                        break;
                    case "towk":
                        // Adding 6 minus DayOfWeek lands on this week's Saturday.
                        int vardt81 = 6-(int)DDate.DayOfWeek;
                        DateTime vardt8 = DDate.Add(new TimeSpan(vardt81, 0, 0, 0));
                        strValue = vardt8.ToString("dd-MMM-yyyy");
                        break;
                    case "frpwk":
                        // This week's Sunday moved back seven days is the previous week's Sunday.
                        int vardt9 = (int)DDate.DayOfWeek;
                        DateTime vardt9_1 = DDate.Subtract(new TimeSpan(vardt9, 0, 0, 0));
                        DateTime vardt9_2 = vardt9_1.Subtract(new TimeSpan(7, 0, 0, 0));
                        strValue = vardt9_2.ToString("dd-MMM-yyyy");
                        break;
                    case "topwk":
                        // The previous week's Sunday plus six days is its Saturday, the day before
                        // this week's Sunday.
                        int vardt101 = (int)DDate.DayOfWeek;
                        DayOfWeek day = DDate.DayOfWeek;
                        DateTime vardt10_1 = DDate.Subtract(new TimeSpan(vardt101, 0, 0, 0));
                        DateTime vardt10_2 = vardt10_1.Subtract(new TimeSpan(7, 0, 0, 0));
                        DateTime vardt10_3 = vardt10_2.Add(new TimeSpan(6, 0, 0, 0));
                        strValue = vardt10_3.ToString("dd-MMM-yyyy");
                        break;
                    case "frndt":
                        // Returns both ends joined by "|": today minus NDays, then today. NDays 30
                        // starts 30 days back, and a negative NDays starts in the future.
                        TimeSpan ts1 = new TimeSpan(NDays, 0, 0, 0);
                        DateTime vardt1111 = DDate.Subtract(ts1);
                        strValue = vardt1111.ToString("dd-MMM-yyyy");
                        strValue = strValue + "|" + DDate.ToString("dd-MMM-yyyy");
                        break;
                    // Any other key, including tondt, leaves the result empty.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // For example, a FirstMonth outside 1–12 makes new DateTime throw in the year-end
                // keys; the error is logged and an empty string is returned.
                exp.WriteToLog("SalesAnalysis page, ReturnDate function", ex.Message);
                strValue = string.Empty;
            }
            return strValue;

        }
        /// <summary>
        /// Maps 1–12 to fixed English three-letter names, unaffected by culture unlike the MMM
        /// format used in ReturnDate's week cases; any other number gives an empty string.
        /// </summary>
        public string getMonthInWords(int month)
        {
            string value = "";
            switch (month)
            {
                case 1:
                    value = "Jan";
                    break;
                case 2:
                    value = "Feb";
                    break;
                case 3:
                    value = "Mar";
                    break;
                case 4:
                    value = "Apr";
                    break;
                case 5:
                    value = "May";
                    break;
                case 6:
                    value = "Jun";
                    break;
                case 7:
                    value = "Jul";
                    break;
                case 8:
                    value = "Aug";
                    break;
                case 9:
                    value = "Sep";
                    break;
                case 10:
                    value = "Oct";
                    break;
                case 11:
                    value = "Nov";
                    break;
                case 12:
                    value = "Dec";
                    break;
                default:
                    value = "";
                    break;
            }
            return value;
        }
        #endregion
        
    }
}
