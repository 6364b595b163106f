/*
 * Turns the report criteria chosen on the WODAnalysis page into a filter string built from SQL
 * predicates. The criteria come from session as a DataTable in which each row carries a group id,
 * a 'Prefix: text' label and a value. getWhereClauseFromCriteria walks the distinct group ids in
 * ascending order. For each group id it collects that group's rows into quoted, comma-separated
 * value lists, then turns the lists into predicates over PItem, PCustomer, PDistributor and
 * related tables and appends them to the result. A Groups or Values string set to "FILL" marks a
 * list whose predicate has already been emitted. QuoteSqlValue wraps each value in double quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Data.SqlClient;
using DBase;


namespace seldaVel
{
    public partial class WODAnalysis : System.Web.UI.Page
    {
        #region Functions
        /// <summary>
        /// Returns the accumulated filter string, which is empty when no pass builds a predicate;
        /// most predicates start with " and ", so the result is shaped to follow an existing
        /// condition. Along the way it reads Session["grpList"], Session["dtCra"] and
        /// Session["ReportingArea"]. It writes Session["ColNo"] and Session["ErrorPosition"], and
        /// also Session["UId"] when salesmen are selected. It reads the ddlInvTP and
        /// chkAdditionalDetails controls and runs database queries for area children and product
        /// levels.
        /// </summary>
        public string getWhereClauseFromCriteria()
        {
            // Predicate fragments, one per category; each is built at most once in a pass and then
            // joined into strWhere when that pass ends.
            string strItemCondition = "";
            string strWhere = "";
            string strDefDistCondition = "";
            string strFirmCondition = "";
            string strDistCondition = "";
            string strAreaCondition = "";
            string strCityCondition = "";
            string strDistrictCondition = "";
            string strStateCondition = "";
            string strCountryCondition = "";
            string strSubZoneCondition = "";
            string strZoneCondition = "";
            // Tags hold a group id sliced out of a Groups string, such as ROUTE out of '"ROUTE",
            // ', and pick which branch emits a category's predicate.
            string strRouteTag = "";
            string strCustTag = "";
            string strDistTag = "";
            string strTempCustBranch = "";
            string strTempDistBranch = "";
            string strAreaTag = "";
            string strCityTag = "";
            string strDistrictTag = "";
            string strStateTag = "";
            string strCountryTag = "";
            string strSubZoneTag = "";
            string strZoneTag = "";
            string strDefDistTag = "";
            string strFirmTag = "";
            string strManagerCondition = "";
            string strDistGroupCondition = "";
            string strSurgeonCondition = "";
            string strUOMCondition = "";
            string strDealerCondition = "";
            string strItemAliasCondition = "";
            // strLevelCondition receives the product-level predicate built from dictCondition,
            // strAdditionalcondition collects readable labels of product-level rows, and strList1
            // holds the prefix of the current row's label.
            string strLevelCondition = string.Empty;
            string strAdditionalcondition = string.Empty;
            string strList1 = string.Empty;

            // newDataTable keeps every selected row and is filtered once per group id; dataTable
            // starts as the same session table but is replaced below by a new table of its
            // distinct group ids, so the session table itself is not reduced.
            newDataTable = (DataTable)Session["grpList"];

            dataTable = (DataTable)Session["grpList"];

            string strArea = "AREA:  " + (string)Session["ReportingArea"];
            ListItem liArea = new ListItem();
            liArea.Value = strArea;

            // dtCr must be non-null, because Select is called on it before the loop.
            dtCr = (DataTable)Session["dtCra"];
            // Each category has up to three accumulators: Values holds quoted ids such as '"A",
            // "B", ', whose trailing ", " is cut off when the predicate is built; Groups holds the
            // quoted group ids seen; Text holds a readable list of labels.
            string strDistValues = "";
            string strDistGroups = "";
            string strAreaValues = "";
            string strAreaGroups = "";
            string strAreaText = "";
            string strCityValues = "";
            string strCityGroups = "";
            string strCityText = "";
            string strDistrictValues = "";
            string strDistrictGroups = "";
            string strDistrictText = "";
            string strStateValues = "";
            string strStateGroups = "";
            string strStateText = "";
            string strCountryValues = "";
            string strCountryGroups = "";
            string strCountryText = "";
            string strSubZoneValues = "";
            string strSubZoneGroups = "";
            string strSubZoneText = "";
            string strZoneValues = "";
            string strZoneGroups = "";
            string strZoneText = "";
            string strCustGroups = "";
            string strRouteGroups = "";
            string strItemGroups = "";
            string strCustValues = "";
            string strRouteValues = "";
            string strItemValues = "";
            string strDivisionValues = "";
            string strDistributorGroups = "";
            string strSalesmanGroups = "";
            string strSalesmanValues = "";
            string strDefDistValues = "";
            string strFirmValues = "";
            string strBrandText = "";
            string strFlavourText = "";
            string strSizeText = "";
            string strItemTypeText = "";
            string strItemClassText = "";
            string strItemGroupText = "";
            string strItemText = "";
            // ITEM rows feed strItemIdValues rather than strItemValues, so a direct product-id
            // filter is built apart from the ItemDetails sub-group filter.
            string strItemIdValues = "";
            string strItemIdGroups = "";
            string strItemIdCondition = "";
            string strDateCondition = "";
            string strCustBranchText = "";
            string strCustGroupText = "";
            string strCustClassText = "";
            string strRouteText = "";
            string strDivisionText = "";
            string strDistText = "";
            string strCustAreaText = "";
            string strLicenceText = "";
            string strDistributorCondition = "";
            string strSalesmanText = "";
            string strDistributorText = "";
            string strDistributorValues = "";
            string strDefDistText = "";
            string strFirmText = "";
            string strDistGroupValues = "";
            string strDistGroupText = "";
            string strDistGroupGroups = "";
            string strPartyValues = "";
            string strPartyGroups = "";
            string strPartyText = "";
            string strPartyCondition = "";
            string strDefDistGroups = "";
            string strFirmGroups = "";
            string strManagerGroups = "";
            string strManagerText = "";
            string strManagerValues = "";
            string strSurgeonGroups = "";
            string strSurgeonText = "";
            string strSurgeonValues = "";
            string strUOMText = "";
            string strUOMValues = "";
            string strDealerText = "";
            string strDealerValues = "";
            string strItemAliasText = "";
            string strItemAliasValues = "";
            string strYearText = "";
            string strYearValues = "";
            string strMonthText = "";
            string strMonthValues = "";
            string strDayText = "";
            string strDayValues = "";
            string strCompanyText = string.Empty;
            string strCompanyValues = string.Empty;
            string strItemSubGroupText = "";
            // iP1 and inx hold IndexOf results: -1 when the search text is absent, and 0 only when
            // it sits at the very start of the string.
            int iP1, inx;
            // Condition ends up with one row per distinct group id; it stays null when the session
            // has no "grpList" table, and the loop header then throws on GetUpperBound.
            DataRow[] Condition = null;
            // dr is a scratch array: every group block reassigns it to that group's rows before it
            // reads it.
            DataRow[] dr = dtCr.Select(null);

            // Resets the session column counter to zero on every call.
            Session["ColNo"] = 0;


            // Maps a product-level group id to its quoted value list; it is cleared at the start
            // of every pass, so it only ever holds the current group.
            Dictionary<string, string> dictCondition = new Dictionary<string, string>();
            // strCondition holds the product-level names read from ProductLevelSequence, and
            // strListValueExit only receives the TryGetValue output.
            string strListValues = "";
            string strListValueExit = "";
            string strCondition = "";

            // A single-element column list naming GroupID, used for the distinct projection below.
            string[] strGroupID = new string[1];
            strGroupID.SetValue("GroupID", 0);

            getOrderList();

            if (dataTable != null)
            {
                // ToTable(true, ...) returns a new table of distinct GroupID values, so three
                // BRAND rows and two CITY rows give two rows, BRAND and CITY. Sorting ascending
                // then fixes the pass order, so BRAND predicates come before CITY predicates in
                // strWhere.
                dataTable = dataTable.DefaultView.ToTable(true, strGroupID);
                Condition = dataTable.Select(null, "GroupID ASC");
            }
            // One pass per distinct group id, read from column 0. Ids are compared to the literals
            // below with exact, case-sensitive equality, so an id that matches no literal gathers
            // no values in its pass.
            for (int i = 0; i <= Condition.GetUpperBound(0); i++)
            {
                // Clearing it here keeps product-level values from one group id out of the next
                // pass.
                dictCondition.Clear();
                if (Condition[i][0].ToString() == "BRAND")
                {
                    // Clearing the shared item list means the ItemDetails predicate built later in
                    // this pass uses only this group's values.
                    strItemValues = "";
                    // Picks this group's rows, sorted by Name. With no rows, GetUpperBound returns
                    // -1 and the inner loop never runs.
                    dr = newDataTable.Select("GroupID = 'BRAND'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        // The label in column 1 must contain a colon, because the prefix is
                        // everything before the first one: "Brand: Cola" gives "Brand". A label
                        // without a colon makes Substring throw ArgumentOutOfRangeException.
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        // Column 2 holds the id. Each id is quoted and followed by ", ", so ids 7
                        // and 9 give '"7", "9", '.
                        strItemValues = strItemValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        // The search includes the quotes, so a match can land at index 0. After
                        // the first row strItemGroups starts with '"BRAND"', and later rows add no
                        // second copy while it still begins that way.
                        iP1 = strItemGroups.IndexOf("\"BRAND\"");
                        if (iP1 != 0)
                        {
                            strItemGroups = strItemGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        // Display text trace: with empty text the search gives -1, so the full
                        // label "Brand: Cola" is added. For the next row the prefix sits at index
                        // 0, so only "Fanta" is added, giving "Brand: Cola, Fanta, ". A prefix
                        // found anywhere but the start adds the full label again.
                        inx = strBrandText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strBrandText = strBrandText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strBrandText = strBrandText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // FLAVOUR repeats the BRAND pattern, including the quoted search, but writes its
                // labels to strFlavourText.
                if (Condition[i][0].ToString() == "FLAVOUR")
                {
                    strItemValues = "";
                    dr = newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strItemValues = strItemValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strItemGroups.IndexOf("\"FLAVOUR\"");
                        if (iP1 != 0)
                        {
                            strItemGroups = strItemGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strFlavourText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strFlavourText = strFlavourText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strFlavourText = strFlavourText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // Stores a progress marker in session; after a failure, the last marker written
                // shows which section of the pass had been reached.
                Session["ErrorPosition"] = "Before ITEMSIZE";
                if (Condition[i][0].ToString() == "ITEMSIZE")
                {
                    strItemValues = "";
                    dr = newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strItemValues = strItemValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        // This search has no quotes. strItemGroups always begins with a quote or
                        // with "FILL", so the group id can never sit at index 0, and every row
                        // appends its group id.
                        iP1 = strItemGroups.IndexOf("ITEMSIZE");
                        if (iP1 != 0)
                        {
                            strItemGroups = strItemGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strSizeText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strSizeText = strSizeText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strSizeText = strSizeText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // ITEMCLASS follows the ITEMSIZE pattern. It shares strItemValues and
                // strItemGroups with the other item families and keeps its own display text.
                if (Condition[i][0].ToString() == "ITEMCLASS")
                {
                    strItemValues = "";
                    dr = newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strItemValues = strItemValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strItemGroups.IndexOf("ITEMCLASS");
                        if (iP1 != 0)
                        {
                            strItemGroups = strItemGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strItemClassText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strItemClassText = strItemClassText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strItemClassText = strItemClassText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // ITEMTYPE also shares the item lists, so an ItemDetails predicate built in its
                // pass filters by item-type ids only.
                if (Condition[i][0].ToString() == "ITEMTYPE")
                {
                    strItemValues = "";
                    dr = newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strItemValues = strItemValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strItemGroups.IndexOf("ITEMTYPE");
                        if (iP1 != 0)
                        {
                            strItemGroups = strItemGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strItemTypeText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strItemTypeText = strItemTypeText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strItemTypeText = strItemTypeText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // ITEMGROUP feeds the same ItemDetails sub-group predicate as the other item
                // families.
                if (Condition[i][0].ToString() == "ITEMGROUP")
                {
                    strItemValues = "";
                    dr = newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strItemValues = strItemValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strItemGroups.IndexOf("ITEMGROUP");
                        if (iP1 != 0)
                        {
                            strItemGroups = strItemGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strItemGroupText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strItemGroupText = strItemGroupText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strItemGroupText = strItemGroupText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before ITEMSUBGROUP";
                // ITEMSUBGROUP skips the prefix extraction. Its text logic searches for the fixed
                // "ITEMSUBGROUP: ", so labels with any other prefix are always added in full.
                if (Condition[i][0].ToString() == "ITEMSUBGROUP")
                {
                    strItemValues = "";
                    dr = newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strItemValues = strItemValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strItemGroups.IndexOf("ITEMSUBGROUP");
                        if (iP1 != 0)
                        {
                            strItemGroups = strItemGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strItemSubGroupText.IndexOf("ITEMSUBGROUP: ");
                        if (inx != 0)
                        {
                            strItemSubGroupText = strItemSubGroupText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strItemSubGroupText = strItemSubGroupText + dr[k][1].ToString().Replace("ITEMSUBGROUP: ", "") + ", ";
                        }
                    }
                }
                // DISTBRANCH does not clear strDistValues, so its ids accumulate next to any
                // DISTAREA ids gathered earlier in the call.
                if (Condition[i][0].ToString() == "DISTBRANCH")
                {
                    dr = newDataTable.Select("GroupID = 'DISTBRANCH'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strDistValues = strDistValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strDistGroups.IndexOf("DISTBRANCH");
                        if (iP1 != 0)
                        {
                            strDistGroups = strDistGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strDistText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strDistText = strDistText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strDistText = strDistText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // CUSTBRANCH, BRANCH, CUSTAREA, CUSTOMERGROUP, LICENCETYPE, CUSTOMERCLASS,
                // CUSTOMERCLASS2 and OCTROIZONE all write strCustValues and strCustGroups. Each
                // one clears strCustValues first, so the customer predicate of a pass uses only
                // the current group's ids.
                if (Condition[i][0].ToString() == "CUSTBRANCH")
                {
                    strCustValues = "";
                    dr = newDataTable.Select("GroupID = 'CUSTBRANCH'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCustValues = strCustValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strCustGroups.IndexOf("CUSTBRANCH");
                        if (iP1 != 0)
                        {
                            strCustGroups = strCustGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strCustBranchText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strCustBranchText = strCustBranchText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strCustBranchText = strCustBranchText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // BRANCH shares strCustBranchText with CUSTBRANCH. It differs in its group id and
                // in the log entry written after its rows.
                if (Condition[i][0].ToString() == "BRANCH")
                {
                    strCustValues = "";
                    dr = newDataTable.Select("GroupID = 'BRANCH'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCustValues = strCustValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strCustGroups.IndexOf("BRANCH");
                        if (iP1 != 0)
                        {
                            strCustGroups = strCustGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strCustBranchText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strCustBranchText = strCustBranchText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strCustBranchText = strCustBranchText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                    // Logs the accumulated branch text once all rows of the group have been added.
                    exp.WriteToLog("Value of Branch from getWhereClauseFromCriteria function", strCustBranchText);
                }
                // CUSTAREA ids reach the CustomerDetails.SubGroupId predicate when the tag check
                // below recognises CUSTAREA.
                if (Condition[i][0].ToString() == "CUSTAREA")
                {
                    strCustValues = "";
                    dr = newDataTable.Select("GroupID = 'CUSTAREA'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCustValues = strCustValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strCustGroups.IndexOf("CUSTAREA");
                        if (iP1 != 0)
                        {
                            strCustGroups = strCustGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strCustAreaText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strCustAreaText = strCustAreaText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strCustAreaText = strCustAreaText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // DISTAREA adds to the same distributor lists as DISTBRANCH; its ids become a
                // PDistributor.AreaId predicate.
                if (Condition[i][0].ToString() == "DISTAREA")
                {
                    dr = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strDistValues = strDistValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strDistGroups.IndexOf("DISTAREA");
                        if (iP1 != 0)
                        {
                            strDistGroups = strDistGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strDistText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strDistText = strDistText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strDistText = strDistText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // AREA expands each selected area into its child areas instead of quoting the id.
                // The list opens with a single quote here, and each query result supplies the
                // remaining quotes and separators.
                if (Condition[i][0].ToString() == "AREA")
                {
                    strAreaValues += "\"";
                    dr = newDataTable.Select("GroupID = 'AREA'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        // FOR XML PATH('') joins every matching Areaid with the separator '","',
                        // so children A1 and A2 come back as 'A1","A2","'; with the opening quote
                        // the list reads '"A1","A2","'. Children are matched by a substring LIKE
                        // on AreaParentid.
                        OdbcCommand cmd = new OdbcCommand("SELECT SUBSTRING((SELECT Areaid + '\",\"' FROM AreaParentList where AreaParentid like '%' + ? + '%' FOR XML PATH('')),0,2000000)", con);
                        // ODBC binds "?" placeholders by position, so the parameter name plays no
                        // part in matching; the selected id travels as a parameter rather than
                        // inside the command text.
                        cmd.Parameters.AddWithValue("@AreaParentId", dr[k][2].ToString());
                        // ExecuteScalar needs the con connection to be open. When no child
                        // matches, the query yields NULL, which comes back as DBNull; that
                        // concatenates as an empty string and adds nothing.
                        strAreaValues = strAreaValues + cmd.ExecuteScalar();

                        iP1 = strAreaGroups.IndexOf("AREA");
                        if (iP1 != 0)
                        {
                            strAreaGroups = strAreaGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strAreaText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strAreaText = strAreaText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strAreaText = strAreaText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }

                // CITY, DISTRICT, STATE, COUNTRY, SUBZONE and ZONE each keep their own Values,
                // Groups and Text lists, none of which is cleared within the call. Each later
                // becomes a predicate on the matching id column of vw_CustomerAreaTree.
                if (Condition[i][0].ToString() == "CITY")
                {
                    dr = newDataTable.Select("GroupID = 'CITY'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCityValues = strCityValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strCityGroups.IndexOf("CITY");
                        if (iP1 != 0)
                        {
                            strCityGroups = strCityGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strCityText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strCityText = strCityText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strCityText = strCityText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                if (Condition[i][0].ToString() == "DISTAREA")
                {
                    dr = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strDistValues = strDistValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strDistGroups.IndexOf("DISTAREA");
                        if (iP1 != 0)
                        {
                            strDistGroups = strDistGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strDistText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strDistText = strDistText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strDistText = strDistText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // DISTRICT ids later filter customers through DISTRICTID in vw_CustomerAreaTree.
                if (Condition[i][0].ToString() == "DISTRICT")
                {
                    dr = newDataTable.Select("GroupID = 'DISTRICT'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strDistrictValues = strDistrictValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strDistrictGroups.IndexOf("DISTRICT");
                        if (iP1 != 0)
                        {
                            strDistrictGroups = strDistrictGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strDistrictText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strDistrictText = strDistrictText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strDistrictText = strDistrictText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // STATE ids later filter customers through STATEID in vw_CustomerAreaTree.
                if (Condition[i][0].ToString() == "STATE")
                {
                    dr = newDataTable.Select("GroupID = 'STATE'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strStateValues = strStateValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strStateGroups.IndexOf("STATE");
                        if (iP1 != 0)
                        {
                            strStateGroups = strStateGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strStateText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strStateText = strStateText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strStateText = strStateText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // COUNTRY ids later filter customers through COUNTRYID in vw_CustomerAreaTree.
                if (Condition[i][0].ToString() == "COUNTRY")
                {
                    dr = newDataTable.Select("GroupID = 'COUNTRY'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCountryValues = strCountryValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strCountryGroups.IndexOf("COUNTRY");
                        if (iP1 != 0)
                        {
                            strCountryGroups = strCountryGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strCountryText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strCountryText = strCountryText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strCountryText = strCountryText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // SUBZONE ids later filter customers through SUBZONEID in vw_CustomerAreaTree.
                if (Condition[i][0].ToString() == "SUBZONE")
                {
                    dr = newDataTable.Select("GroupID = 'SUBZONE'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strSubZoneValues = strSubZoneValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strSubZoneGroups.IndexOf("SUBZONE");
                        if (iP1 != 0)
                        {
                            strSubZoneGroups = strSubZoneGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strSubZoneText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strSubZoneText = strSubZoneText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strSubZoneText = strSubZoneText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // ZONE ids later filter customers through ZONEID in vw_CustomerAreaTree.
                if (Condition[i][0].ToString() == "ZONE")
                {
                    dr = newDataTable.Select("GroupID = 'ZONE'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strZoneValues = strZoneValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strZoneGroups.IndexOf("ZONE");
                        if (iP1 != 0)
                        {
                            strZoneGroups = strZoneGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strZoneText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strZoneText = strZoneText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strZoneText = strZoneText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // CUSTOMERGROUP ids take the generic customer path, the CustomerDetails.SubGroupId
                // predicate, because their group string never starts with CUSTBRANCH.
                if (Condition[i][0].ToString() == "CUSTOMERGROUP")
                {
                    strCustValues = "";
                    dr = newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCustValues = strCustValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strCustGroups.IndexOf("CUSTOMERGROUP");
                        if (iP1 != 0)
                        {
                            strCustGroups = strCustGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strCustGroupText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strCustGroupText = strCustGroupText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strCustGroupText = strCustGroupText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // LICENCETYPE ids take the same CustomerDetails.SubGroupId predicate; their labels
                // go to strLicenceText.
                if (Condition[i][0].ToString() == "LICENCETYPE")
                {
                    strCustValues = "";
                    dr = newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCustValues = strCustValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strCustGroups.IndexOf("LICENCETYPE");
                        if (iP1 != 0)
                        {
                            strCustGroups = strCustGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strLicenceText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strLicenceText = strLicenceText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strLicenceText = strLicenceText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before CUSTOMERCLASS";
                // CUSTOMERCLASS and CUSTOMERCLASS2 both write their labels to strCustClassText.
                if (Condition[i][0].ToString() == "CUSTOMERCLASS")
                {
                    strCustValues = "";
                    dr = newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCustValues = strCustValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strCustGroups.IndexOf("CUSTOMERCLASS");
                        if (iP1 != 0)
                        {
                            strCustGroups = strCustGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strCustClassText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strCustClassText = strCustClassText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strCustClassText = strCustClassText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // ROUTE clears only its own values; its ids become a PCustomer.RouteId predicate
                // when the route tag reads ROUTE.
                if (Condition[i][0].ToString() == "ROUTE")
                {
                    strRouteValues = "";
                    dr = newDataTable.Select("GroupID = 'ROUTE'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strRouteValues = strRouteValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strRouteGroups.IndexOf("ROUTE");
                        if (iP1 != 0)
                        {
                            strRouteGroups = strRouteGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strRouteText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strRouteText = strRouteText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strRouteText = strRouteText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
                if (Condition[i][0].ToString() == "CUSTOMERCLASS2")
                {
                    strCustValues = "";
                    dr = newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCustValues = strCustValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strCustGroups.IndexOf("CUSTOMERCLASS2");
                        if (iP1 != 0)
                        {
                            strCustGroups = strCustGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strCustClassText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strCustClassText = strCustClassText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strCustClassText = strCustClassText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before DIVISION";
                // DIVISION builds no Groups string: a non-empty strDivisionValues alone triggers
                // the division predicate below.
                if (Condition[i][0].ToString() == "DIVISION")
                {
                    dr = newDataTable.Select("GroupID = 'DIVISION'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strDivisionValues = strDivisionValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        inx = strDivisionText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strDivisionText = strDivisionText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strDivisionText = strDivisionText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // DISTRIBUTOR searches its Groups string for the label prefix rather than a fixed
                // group id; its ids become a PDistributor.DistributorID predicate.
                if (Condition[i][0].ToString() == "DISTRIBUTOR")
                {
                    dr = newDataTable.Select("GroupID = 'DISTRIBUTOR'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strDistributorValues = strDistributorValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strDistributorGroups.IndexOf(strList1);
                        if (iP1 != 0)
                        {
                            strDistributorGroups = strDistributorGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strDistributorText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strDistributorText = strDistributorText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strDistributorText = strDistributorText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // DISTRIBUTORGROUP ids become a PDistributor.DistributorGroupID predicate.
                if (Condition[i][0].ToString() == "DISTRIBUTORGROUP")
                {
                    dr = newDataTable.Select("GroupID = 'DISTRIBUTORGROUP'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strDistGroupValues = strDistGroupValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strDistGroupGroups.IndexOf("DISTRIBUTORGROUP");
                        if (iP1 != 0)
                        {
                            strDistGroupGroups = strDistGroupGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strDistGroupText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strDistGroupText = strDistGroupText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strDistGroupText = strDistGroupText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // DEFAULTDISTRIBUTOR clears its values first; its ids filter customers by
                // DefaultDistributorId.
                if (Condition[i][0].ToString() == "DEFAULTDISTRIBUTOR")
                {
                    strDefDistValues = "";
                    dr = newDataTable.Select("GroupID = 'DEFAULTDISTRIBUTOR'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strDefDistValues = strDefDistValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strDefDistGroups.IndexOf("DEFAULTDISTRIBUTOR");
                        if (iP1 != 0)
                        {
                            strDefDistGroups = strDefDistGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strDefDistText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strDefDistText = strDefDistText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strDefDistText = strDefDistText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // FIRMNAME clears its values first; its ids filter customers by GroupFirmId.
                if (Condition[i][0].ToString() == "FIRMNAME")
                {
                    strFirmValues = "";
                    dr = newDataTable.Select("GroupID = 'FIRMNAME'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strFirmValues = strFirmValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strFirmGroups.IndexOf("FIRMNAME");
                        if (iP1 != 0)
                        {
                            strFirmGroups = strFirmGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strFirmText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strFirmText = strFirmText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strFirmText = strFirmText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // Salesman ids are not quoted and are joined by a bare comma, so U1 and U2 give
                // "U1,U2,". They are stored in session later rather than turned into a predicate.
                if (Condition[i][0].ToString() == "SALESMAN")
                {
                    dr = newDataTable.Select("GroupID = 'SALESMAN'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strSalesmanValues = strSalesmanValues + dr[k][2].ToString() + ",";
                        iP1 = strSalesmanGroups.IndexOf("SALESMAN");
                        if (iP1 != 0)
                        {
                            strSalesmanGroups = strSalesmanGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strSalesmanText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strSalesmanText = strSalesmanText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strSalesmanText = strSalesmanText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // PARTY ids filter PCustomer.CustomerId directly.
                if (Condition[i][0].ToString() == "PARTY")
                {
                    dr = newDataTable.Select("GroupID = 'PARTY'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strPartyValues = strPartyValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strPartyGroups.IndexOf("PARTY");
                        if (iP1 != 0)
                        {
                            strPartyGroups = strPartyGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strPartyText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strPartyText = strPartyText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strPartyText = strPartyText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // ITEM ids filter PItem.itemid directly.
                if (Condition[i][0].ToString() == "ITEM")
                {
                    dr = newDataTable.Select("GroupID = 'ITEM'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strItemIdValues = strItemIdValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strItemIdGroups.IndexOf("ITEM");
                        if (iP1 != 0)
                        {
                            strItemIdGroups = strItemIdGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strItemText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strItemText = strItemText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strItemText = strItemText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before ITEM";
                // OCTROIZONE writes its labels to strCustGroupText, shared with CUSTOMERGROUP, and
                // clears strCustValues like the other customer categories.
                if (Condition[i][0].ToString() == "OCTROIZONE")
                {
                    strCustValues = "";
                    dr = newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCustValues = strCustValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strCustGroups.IndexOf("OCTROIZONE");
                        if (iP1 != 0)
                        {
                            strCustGroups = strCustGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strCustGroupText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strCustGroupText = strCustGroupText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strCustGroupText = strCustGroupText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // MANAGER ids are later expanded through fnGetUserChildren into the users under
                // each manager.
                if (Condition[i][0].ToString() == "MANAGER")
                {
                    dr = newDataTable.Select("GroupID = 'MANAGER'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strManagerValues = strManagerValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strManagerGroups.IndexOf("MANAGER");
                        if (iP1 != 0)
                        {
                            strManagerGroups = strManagerGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strManagerText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strManagerText = strManagerText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strManagerText = strManagerText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // UOM, DEALERCODE, ITEMALIAS, YEAR, MONTH, DAY and COMPANYID keep no Groups
                // string; a non-empty Values list alone produces their predicate.
                if (Condition[i][0].ToString() == "UOM")
                {
                    dr = newDataTable.Select("GroupID = 'UOM'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strUOMValues = strUOMValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        inx = strUOMText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strUOMText = strUOMText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strUOMText = strUOMText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // SURGEON values produce a predicate only when chkAdditionalDetails is checked.
                if (Condition[i][0].ToString() == "SURGEON")
                {
                    dr = newDataTable.Select("GroupID = 'SURGEON'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strSurgeonValues = strSurgeonValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        iP1 = strSurgeonGroups.IndexOf("MANAGER");
                        if (iP1 != 0)
                        {
                            strSurgeonGroups = strSurgeonGroups + "\"" + dr[k][0].ToString() + "\", ";
                        }
                        inx = strSurgeonText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strSurgeonText = strSurgeonText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strSurgeonText = strSurgeonText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // DEALERCODE ids are matched against Pdistributor.ERPCODE.
                if (Condition[i][0].ToString() == "DEALERCODE")
                {
                    dr = newDataTable.Select("GroupID = 'DEALERCODE'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strDealerValues = strDealerValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        inx = strDealerText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strDealerText = strDealerText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strDealerText = strDealerText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // ITEMALIAS values are matched against Pitem.ItemAlias.
                if (Condition[i][0].ToString() == "ITEMALIAS")
                {
                    dr = newDataTable.Select("GroupID = 'ITEMALIAS'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strItemAliasValues = strItemAliasValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        inx = strItemAliasText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strItemAliasText = strItemAliasText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strItemAliasText = strItemAliasText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // YEAR, MONTH and DAY values filter date parts of VOUCHERDATE or CHALANDATE,
                // whichever the ddlInvTP selection picks.
                if (Condition[i][0].ToString() == "YEAR")
                {
                    dr = newDataTable.Select("GroupID = 'YEAR'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strYearValues = strYearValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        inx = strYearText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strYearText = strYearText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strYearText = strYearText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                if (Condition[i][0].ToString() == "MONTH")
                {
                    dr = newDataTable.Select("GroupID = 'MONTH'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strMonthValues = strMonthValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        inx = strMonthText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strMonthText = strMonthText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strMonthText = strMonthText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                if (Condition[i][0].ToString() == "DAY")
                {
                    dr = newDataTable.Select("GroupID = 'DAY'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strDayValues = strDayValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        inx = strDayText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strDayText = strDayText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strDayText = strDayText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // COMPANYID values are appended to the item condition as a PITEM.COMPANYID list.
                if (Condition[i][0].ToString() == "COMPANYID")
                {
                    dr = newDataTable.Select("GroupID = 'COMPANYID'", "Name ASC");
                    for (int k = 0; k <= dr.GetUpperBound(0); k++)
                    {
                        strList1 = dr[k][1].ToString();
                        strList1 = strList1.Substring(0, strList1.IndexOf(":"));
                        strCompanyValues = strCompanyValues + QuoteSqlValue(dr[k][2].ToString()) + ", ";
                        inx = strCompanyText.IndexOf(strList1 + ": ");
                        if (inx != 0)
                        {
                            strCompanyText = strCompanyText + dr[k][1].ToString() + ", ";
                        }
                        else
                        {
                            strCompanyText = strCompanyText + dr[k][1].ToString().Replace(strList1 + ": ", "") + ", ";
                        }
                    }
                }
                // On every pass, reads the names of all product levels other than ITEM, each
                // followed by a comma, through the connection string in app settings. For example,
                // "Category,Segment," becomes "CATEGORY,SEGMENT" once the last comma is cut and
                // the text is upper-cased, and splitting it gives the names to test.
                strCondition = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM \tProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                if (strCondition != "")
                {
                    strCondition = strCondition.Substring(0, strCondition.Length - 1).ToUpper();
                    string[] strGrp = strCondition.Split(',');
                    string strListValues1 = "";
                    // Only a group id equal to one of the upper-cased level names is treated as a
                    // product level, so level ids must be upper case to match.
                    if (Array.IndexOf(strGrp, Condition[i][0].ToString()) >= 0)
                    {
                        dr = newDataTable.Select("GroupID = '" + Condition[i][0].ToString() + "'", "Name ASC");
                        for (int k = 0; k <= dr.GetUpperBound(0); k++)
                        {
                            // Keys come from column 0, the group id. The first row adds '"A"' and
                            // later rows extend it to '"A","B"' with a bare comma, so the entry
                            // ends up holding this group's full quoted list.
                            if (dictCondition.TryGetValue(dr[k][0].ToString(), out strListValueExit))
                            {
                                strListValues = dictCondition[dr[k][0].ToString()];
                                if (strListValues.Trim() != "")
                                {
                                    strListValues = strListValues + "," + QuoteSqlValue(dr[k][2].ToString());
                                }
                                else
                                {
                                    strListValues = QuoteSqlValue(dr[k][2].ToString());
                                }
                                dictCondition[dr[k][0].ToString()] = strListValues;
                            }
                            else
                            {
                                dictCondition.Add(dr[k][0].ToString(), QuoteSqlValue(dr[k][2].ToString()));
                            }

                            strListValues1 = dr[k][1].ToString();
                            strListValues1 = strListValues1.Substring(0, strListValues1.IndexOf(":"));
                            // Trace: the first row adds " Category: X," in full; the next row
                            // finds " Category: " and adds only " Y,", giving " Category: X, Y,".
                            // Unlike the other text lists, a match at any index strips the prefix.
                            inx = strAdditionalcondition.IndexOf(" " + strListValues1 + ": ");

                            if (inx < 0)
                            {
                                strAdditionalcondition = strAdditionalcondition + " " + dr[k][1].ToString() + ",";
                            }
                            else
                            {
                                strAdditionalcondition = strAdditionalcondition + " " + dr[k][1].ToString().Replace(strListValues1 + ": ", "") + ",";
                            }
                        }
                    }
                }
                // Tags are the group id read just after the opening quote: '"ROUTE", ' gives ROUTE
                // and '"CUSTAREA", ' gives CUSTAREA. A Groups string equal to "FILL" is skipped.
                if (strRouteGroups != "" && strRouteGroups != "FILL")
                {
                    strRouteTag = strRouteGroups.Substring(1, 5);
                }
                if (strCustGroups != "" && strCustGroups != "FILL")
                {
                    strCustTag = strCustGroups.Substring(1, 8);
                }
                if (strDistGroups != "" && strDistGroups != "FILL")
                {
                    strDistTag = strDistGroups.Substring(1, 8);
                }
                // Recomputes the customer tag only when the string is long enough, then reads up
                // to ten characters after the quote, so '"CUSTBRANCH", ' yields CUSTBRANCH.
                if (!string.IsNullOrEmpty(strCustGroups) && strCustGroups != "FILL")
                {
                    if (strCustGroups.Length >= 9)
                    {
                        strCustTag = strCustGroups.Substring(1, 8);
                    }

                    if (strCustGroups.Length >= 11)
                    {
                        strTempCustBranch = strCustGroups.Substring(1, 10);
                    }
                    else
                    {
                        // A shorter string keeps everything after its first character.
                        strTempCustBranch = strCustGroups.Substring(1, strCustGroups.Length - 1);
                    }
                    exp.WriteToLog("TempCustBranch", strTempCustBranch);
                }
                // For '"DISTAREA", ' the ten characters read are 'DISTAREA",', which does not
                // start with DISTBRANCH, so a list that starts with DISTAREA does not reach the
                // branch predicate.
                if (!string.IsNullOrEmpty(strDistGroups) && strDistGroups != "FILL")
                {
                    if (strDistGroups.Length >= 11)
                    {
                        strTempDistBranch = strDistGroups.Substring(1, 10);
                    }
                    else
                    {
                        strTempDistBranch = strDistGroups.Substring(1, strDistGroups.Length - 1);
                    }
                    exp.WriteToLog("TempDistBranch", strTempDistBranch);
                }

                if (strAreaTag != "" && strAreaGroups != "FILL") { strAreaTag = strAreaGroups.Substring(1, 8); }
                if (strCityTag != "" && strCityGroups != "FILL") { strCityTag = strCityGroups.Substring(1, 8); }
                if (strDistrictGroups != "" && strDistrictGroups != "FILL") { strDistrictTag = strDistrictGroups.Substring(1, 8); }
                if (strStateTag != "" && strStateGroups != "FILL") { strStateTag = strStateGroups.Substring(1, 8); }
                if (strCountryTag != "" && strCountryGroups != "FILL") { strCountryTag = strCountryGroups.Substring(1, 8); }
                if (strSubZoneTag != "" && strSubZoneGroups != "FILL") { strSubZoneTag = strSubZoneGroups.Substring(1, 8); }
                if (strZoneTag != "" && strZoneGroups != "FILL") { strZoneTag = strZoneGroups.Substring(1, 8); }
                if (strDefDistTag != "" && strDefDistGroups != "FILL") { strDefDistTag = strDefDistGroups.Substring(1, 8); }
                if (strFirmTag != "" && strFirmGroups != "FILL") { strFirmTag = strFirmGroups.Substring(1, 8); }

                // Division ids take priority over item families. When both are present, the
                // predicate requires an item to be in both the ItemDetails sub-group list and the
                // BRANCHDIVISIONITEM division list. Cutting the last two characters turns '"D1", '
                // into '"D1"'.
                if (strDivisionValues != "" && strDivisionValues != "FILL")
                {
                    strItemCondition = " and PItem.ItemId in (select itemid from ItemDetails where ";
                    if (strItemGroups != "")
                    {
                        strItemCondition = strItemCondition + " ItemDetails.SubGroupId in (" + strItemValues.Substring(0, strItemValues.ToString().Length - 2) +
                            ")) and ITemid in (select itemid from BRANCHDIVISIONITEM where  BRANCHDIVISIONITEM.DivisionId in (" + strDivisionValues.Substring(0, strDivisionValues.ToString().Length - 2) + "))";
                        // Setting the values to "FILL" stops a later pass from emitting the
                        // division predicate again, since the check above requires a value other
                        // than "FILL".
                        strDivisionValues = "FILL";
                    }
                    else
                    {
                        strItemCondition = " and PItem.ItemId in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in (" + strDivisionValues.Substring(0, strDivisionValues.ToString().Length - 2) + "))";
                        strDivisionValues = "FILL";
                    }
                }
                else if (strItemGroups != "" && strItemGroups != "FILL")
                {
                    // Without divisions, the item-family ids alone filter PItem through
                    // ItemDetails.SubGroupId; '"B1", "B2", ' becomes '"B1", "B2"'.
                    strItemCondition += " and PItem.ItemId in (select itemid from ItemDetails where ";
                    strItemCondition = strItemCondition + " ItemDetails.SubGroupId in (" + strItemValues.Substring(0, strItemValues.ToString().Length - 2) + "))";
                    strItemGroups = "FILL";
                }
                if (strCustTag == "CUSTAREA" && strCustGroups != "FILL")
                {
                    // Remove(1, 4) drops four characters after the leading quote before the list
                    // is tested for emptiness.
                    strCustGroups = strCustGroups.Remove(1, 4);
                    if (strCustGroups != "")
                    {
                        strWhere += " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                        strWhere = strWhere + " CustomerDetails.SubGroupId in (" + strCustValues.Substring(0, strCustValues.ToString().Length - 2) + "))";
                        strCustGroups = "FILL";
                    }
                }
                if (strRouteTag == "ROUTE" && strRouteGroups != "FILL")
                {
                    strRouteGroups = strRouteGroups.Remove(1, 4);
                    if (strRouteGroups != "")
                    {
                        // Route ids are matched against PCustomer.RouteId, and the route Groups
                        // string is then marked "FILL".
                        strWhere = strWhere + " and PCustomer.RouteId in (" + strRouteValues.Substring(0, strRouteValues.ToString().Length - 2) + ")";
                        strRouteGroups = "FILL";
                    }
                }
                if (!string.IsNullOrEmpty(strTempDistBranch) && strTempDistBranch.StartsWith("DISTBRANCH") && strDistGroups != "FILL" && !string.IsNullOrEmpty(strDistGroups))
                {
                    // Branch ids go to PDistributor.BranchId only when the list has the two
                    // trailing characters to cut; the Groups string is marked "FILL" either way.
                    if (!string.IsNullOrEmpty(strDistValues) && strDistValues.Length >= 2)
                    {
                        strDistCondition = strDistCondition + " and PDistributor.BranchId in (" + strDistValues.Substring(0, strDistValues.Length - 2) + ")";
                    }
                    strDistGroups = "FILL";
                }
                if (!string.IsNullOrEmpty(strCustGroups) && strCustGroups != "FILL")
                {
                    // Drops the leading quote and re-reads up to ten characters. '"BRANCH", '
                    // becomes 'BRANCH", ', which is nine characters, so the whole string is kept,
                    // and it does not start with CUSTBRANCH.
                    if (strCustGroups.StartsWith("\""))
                    {
                        strCustGroups = strCustGroups.Substring(1);
                    }
                    strTempCustBranch = strCustGroups.Length >= 10 ? strCustGroups.Substring(0, 10) : strCustGroups;
                }
                // A CUSTBRANCH list filters PCustomer.BranchId. Any other customer category, such
                // as BRANCH in the trace above, falls through to the CustomerDetails.SubGroupId
                // predicate below.
                if (!string.IsNullOrEmpty(strTempCustBranch) && strTempCustBranch.StartsWith("CUSTBRANCH") && strCustGroups != "FILL")
                {
                    if (!string.IsNullOrEmpty(strCustGroups))
                    {
                        if (!string.IsNullOrEmpty(strCustValues) && strCustValues.Length >= 2)
                        {
                            strWhere = strWhere + " and PCustomer.BranchId in (" + strCustValues.Substring(0, strCustValues.Length - 2) + ")";
                        }
                        strCustGroups = "FILL";
                    }
                }
                else if (strCustGroups != "" && strCustGroups != "FILL")
                {
                    // Filters customers whose CustomerDetails sub-group is in the current customer
                    // category's ids.
                    strWhere += " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                    strWhere = strWhere + " CustomerDetails.SubGroupId in (" + strCustValues.Substring(0, strCustValues.ToString().Length - 2) + "))";
                    strCustGroups = "FILL";
                }
                if (strDefDistTag == "DEFAULTDISTRIBUTOR" && strDefDistGroups != "FILL")
                {
                    strDefDistGroups = strDefDistGroups.Remove(1, 4);
                    if (strDefDistGroups != "")
                    {
                        strDefDistCondition = strDefDistCondition + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + strDefDistValues.Substring(0, strDefDistValues.ToString().Length - 2) + "))";
                        strDefDistGroups = "FILL";
                    }
                }
                else if (strDefDistGroups != "" && strDefDistGroups != "FILL")
                {
                    // Keeps customers whose DefaultDistributorId is among the selected ids, then
                    // marks the list "FILL".
                    strDefDistCondition = strDefDistCondition + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + strDefDistValues.Substring(0, strDefDistValues.ToString().Length - 2) + "))";
                    strDefDistGroups = "FILL";
                }
                if (strFirmTag == "FIRMNAME" && strFirmGroups != "FILL")
                {
                    strFirmGroups = strFirmGroups.Remove(1, 4);
                    if (strFirmGroups != "")
                    {
                        strFirmCondition = strFirmCondition + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + strFirmValues.Substring(0, strFirmValues.ToString().Length - 2) + "))";
                        strFirmGroups = "FILL";
                    }
                }
                else if (strFirmGroups != "" && strFirmGroups != "FILL")
                {
                    // Keeps customers whose GroupFirmId is among the selected ids, then marks the
                    // list "FILL".
                    strFirmCondition = strFirmCondition + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + strFirmValues.Substring(0, strFirmValues.ToString().Length - 2) + "))";
                    strFirmGroups = "FILL";
                }
                if (strDistTag == "DISTAREA" && strDistGroups != "FILL")
                {
                    // Remove(1, 4) turns '"DISTAREA", ' into '"AREA", ', which is still non-empty,
                    // so the area predicate is emitted.
                    strDistGroups = strDistGroups.Remove(1, 4);
                    if (strDistGroups != "" && strDistGroups != "FILL")
                    {
                        strDistCondition = strDistCondition + " and PDistributor.AreaId in (" + strDistValues.Substring(0, strDistValues.ToString().Length - 2) + ")";
                        strDistGroups = "FILL";
                    }
                }
                else if (strDistGroups != "" && strDistGroups != "FILL")
                {
                    strDistCondition = strDistCondition + " DistributorDetails.GroupId in (" + strDistGroups.Substring(0, strDistGroups.ToString().Length - 2) +
                        ") and DistributorDetails.SubGroupId in (" + strDistValues.Substring(0, strDistValues.ToString().Length - 2) + "))";
                    strDistGroups = "FILL";
                }
                if (strAreaTag == "AREA" && strAreaGroups != "FILL")
                {
                    strAreaGroups = strAreaGroups.Remove(1, 4);
                    if (strAreaGroups != "" && strAreaGroups != "FILL")
                    {
                        strAreaCondition = strAreaCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in (" + strAreaValues.Substring(0, strAreaValues.ToString().Length - 2) + "))";
                        strAreaGroups = "FILL";
                    }
                }
                else if (strAreaGroups != "" && strAreaGroups != "FILL")
                {
                    // Area trace: '"A1","A2","' loses its last two characters, ',"', becoming
                    // '"A1","A2"', and customers are kept when vw_CustomerAreaTree links them to
                    // any of those child areas.
                    strAreaCondition = strAreaCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in (" + strAreaValues.Substring(0, strAreaValues.ToString().Length - 2) + "))";
                    strAreaGroups = "FILL";
                }
                if (strCityTag == "CITY" && strCityGroups != "FILL")
                {
                    strCityGroups = strCityGroups.Remove(1, 4);
                    if (strCityGroups != "" && strCityGroups != "FILL")
                    {
                        strCityCondition = strCityCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + strCityGroups.Substring(0, strCityGroups.ToString().Length - 2) + "))";
                        strCityGroups = "FILL";
                    }
                }
                else if (strCityGroups != "" && strCityGroups != "FILL")
                {
                    // City ids are matched against CITYID in vw_CustomerAreaTree.
                    strCityCondition = strCityCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + strCityValues.Substring(0, strCityValues.ToString().Length - 2) + "))";
                    strCityGroups = "FILL";
                }
                if (strDistrictTag == "DISTRICT" && strDistrictGroups != "FILL")
                {
                    strDistrictGroups = strDistrictGroups.Remove(1, 4);
                    if (strDistrictGroups != "" && strDistrictGroups != "FILL")
                    {
                        strDistrictCondition = strDistrictCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + strDistrictValues.Substring(0, strDistrictValues.ToString().Length - 2) + "))";
                        strDistrictGroups = "FILL";
                    }
                }
                else if (strDistrictGroups != "" && strDistrictGroups != "FILL")
                {
                    // District ids are matched against DISTRICTID in vw_CustomerAreaTree.
                    strDistrictCondition = strDistrictCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + strDistrictValues.Substring(0, strDistrictValues.ToString().Length - 2) + "))";
                    strDistrictGroups = "FILL";
                }
                if (strStateTag == "STATE" && strStateGroups != "FILL")
                {
                    strStateGroups = strStateGroups.Remove(1, 4);
                    if (strStateGroups != "" && strStateGroups != "FILL")
                    {
                        strStateCondition = strStateCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + strStateValues.Substring(0, strStateValues.ToString().Length - 2) + "))";
                        strStateGroups = "FILL";
                    }
                }
                else if (strStateGroups != "" && strStateGroups != "FILL")
                {
                    // State ids are matched against STATEID in vw_CustomerAreaTree.
                    strStateCondition = strStateCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + strStateValues.Substring(0, strStateValues.ToString().Length - 2) + "))";
                    strStateGroups = "FILL";
                }
                if (strCountryTag == "COUNTRY" && strCountryGroups != "FILL")
                {
                    strCountryGroups = strCountryGroups.Remove(1, 4);
                    if (strCountryGroups != "" && strCountryGroups != "FILL")
                    {
                        strCountryCondition = strCountryCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + strCountryValues.Substring(0, strCountryValues.ToString().Length - 2) + "))";
                        strCountryGroups = "FILL";
                    }
                }
                else if (strCountryGroups != "" && strCountryGroups != "FILL")
                {
                    // Country ids are matched against COUNTRYID in vw_CustomerAreaTree.
                    strCountryCondition = strCountryCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + strCountryValues.Substring(0, strCountryValues.ToString().Length - 2) + "))";
                    strCountryGroups = "FILL";
                }
                if (strSubZoneTag == "SUBZONE" && strSubZoneGroups != "FILL")
                {
                    strSubZoneGroups = strSubZoneGroups.Remove(1, 4);
                    if (strSubZoneGroups != "" && strSubZoneGroups != "FILL")
                    {
                        strSubZoneCondition = strSubZoneCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + strSubZoneValues.Substring(0, strSubZoneValues.ToString().Length - 2) + "))";
                        strSubZoneGroups = "FILL";
                    }
                }
                else if (strSubZoneGroups != "" && strSubZoneGroups != "FILL")
                {
                    // Subzone ids are matched against SUBZONEID in vw_CustomerAreaTree.
                    strSubZoneCondition = strSubZoneCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + strSubZoneValues.Substring(0, strSubZoneValues.ToString().Length - 2) + "))";
                    strSubZoneGroups = "FILL";
                }
                if (strZoneTag == "ZONE" && strZoneGroups != "FILL")
                {
                    strZoneGroups = strZoneGroups.Remove(1, 4);
                    if (strZoneGroups != "" && strZoneGroups != "FILL")
                    {
                        strZoneCondition = strZoneCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + strZoneValues.Substring(0, strZoneValues.ToString().Length - 2) + "))";
                        strZoneGroups = "FILL";
                    }
                }
                else if (strZoneGroups != "" && strZoneGroups != "FILL")
                {
                    // Zone ids are matched against ZONEID in vw_CustomerAreaTree.
                    strZoneCondition = strZoneCondition + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + strZoneValues.Substring(0, strZoneValues.ToString().Length - 2) + "))";
                    strZoneGroups = "FILL";
                }
                if (strItemIdValues != "" && strItemIdValues != "FILL")
                {
                    // Builds the direct item-id list, then marks the values "FILL" so the same ids
                    // are not emitted again.
                    strItemIdCondition = " and PItem.itemid in (" + strItemIdValues.Substring(0, strItemIdValues.ToString().Length - 2) + ")";
                    strItemIdValues = "FILL";
                }
                if (strDistributorGroups != "" && strDistributorGroups != "FILL")
                {
                    // Distributor ids go straight to PDistributor.DistributorID.
                    strDistributorCondition = " and PDistributor.DistributorID in (" + strDistributorValues.Substring(0, strDistributorValues.ToString().Length - 2) + ")";
                    strDistributorGroups = "FILL";
                }
                if (strDistGroupGroups != "" && strDistGroupGroups != "FILL")
                {
                    // Distributor group ids go straight to PDistributor.DistributorGroupID.
                    strDistGroupCondition = " and PDistributor.DistributorGroupID in (" + strDistGroupValues.Substring(0, strDistGroupValues.ToString().Length - 2) + ")";
                    strDistGroupGroups = "FILL";
                }
                if (strPartyValues != "" && strPartyValues != "FILL")
                {
                    // Party ids go straight to PCustomer.CustomerId.
                    strPartyCondition = " and PCustomer.CustomerId in (" + strPartyValues.Substring(0, strPartyValues.ToString().Length - 2) + ")";
                    strPartyValues = "FILL";
                }
                if (strSalesmanGroups != "" && strSalesmanGroups != "FILL")
                {
                    // Cuts the single trailing comma, so "U1,U2," becomes "U1,U2", and stores the
                    // list in Session["UId"] in place of a predicate.
                    strSalesmanValues = strSalesmanValues.Substring(0, strSalesmanValues.Length - 1);

                    Session["UId"] = strSalesmanValues;
                    strSalesmanGroups = "FILL";
                }
                if (strManagerGroups != "" && strManagerGroups != "FILL")
                {
                    // Splitting '"M1", "M2", ' on commas gives '"M1"', ' "M2"' and a last blank
                    // piece. The loop stops one short of the end, so only real ids each add a
                    // "UserId in (select USERCODE from fnGetUserChildren(...)) or " clause.
                    string[] strValues = strManagerValues.Split(',');

                    strManagerCondition = " and PCustomer.CustomerId + Pitem.DivisionId in (select distinct CustomerId + DivisionId from CustomerDivisionSalesman where ";

                    for (int j = 0; j < strValues.Length - 1; j++)
                    {
                        strManagerCondition = strManagerCondition + "UserId in (select USERCODE from fnGetUserChildren(" + strValues[j].ToString() + ")) or ";
                    }
                    // Cutting four characters removes the final " or ", and the parenthesis closes
                    // the CustomerDivisionSalesman subquery.
                    strManagerCondition = strManagerCondition.Substring(0, strManagerCondition.Length - 4) + ")";
                    strManagerGroups = "FILL";
                }
                if (strUOMValues != "")
                {
                    // Trim drops the trailing space, leaving '"A", "B",', and cutting one more
                    // character removes the last comma.
                    strUOMValues = strUOMValues.Trim();
                    strUOMCondition = " and Pitem.ReportingUOMID in(" + strUOMValues.Substring(0, strUOMValues.Length - 1) + ")";
                }
                if (strDealerValues != "")
                {
                    strDealerValues = strDealerValues.Trim();
                    // Same trimming as UOM; the ids are matched against Pdistributor.ERPCODE.
                    strDealerCondition = " and Pdistributor.ERPCODE in(" + strDealerValues.Substring(0, strDealerValues.Length - 1) + ")";
                }
                if (strItemAliasValues != "")
                {
                    strItemAliasValues = strItemAliasValues.Trim();
                    // Same trimming as UOM; the aliases are matched against Pitem.ItemAlias.
                    strItemAliasCondition = " and Pitem.ItemAlias in(" + strItemAliasValues.Substring(0, strItemAliasValues.Length - 1) + ")";
                }
                if (strYearValues != "")
                {
                    strYearValues = strYearValues.Trim();

                    // ddlInvTP index 0 filters on VOUCHERDATE, and any other index filters on
                    // CHALANDATE; the month and day branches below make the same choice.
                    if (ddlInvTP.SelectedIndex == 0)
                        strDateCondition = strDateCondition + " and YEAR(VOUCHERDATE) in (" + strYearValues.Substring(0, strYearValues.Length - 1) + ")";
                    else
                        strDateCondition = strDateCondition + " and YEAR(CHALANDATE) in (" + strYearValues.Substring(0, strYearValues.Length - 1) + ")";
                }
                if (strMonthValues != "")
                {
                    strMonthValues = strMonthValues.Trim();
                    if (ddlInvTP.SelectedIndex == 0)
                        strDateCondition = strDateCondition + " and MONTH(VOUCHERDATE) in (" + strMonthValues.Substring(0, strMonthValues.Length - 1) + ")";
                    else
                        strDateCondition = strDateCondition + " and MONTH(CHALANDATE) in (" + strMonthValues.Substring(0, strMonthValues.Length - 1) + ")";

                }
                if (strDayValues != "")
                {
                    strDayValues = strDayValues.Trim();

                    if (ddlInvTP.SelectedIndex == 0)
                        strDateCondition = strDateCondition + " and DAY(VOUCHERDATE) in (" + strDayValues.Substring(0, strDayValues.Length - 1) + ")";
                    else
                        strDateCondition = strDateCondition + " and DAY(CHALANDATE) in (" + strDayValues.Substring(0, strDayValues.Length - 1) + ")";
                }
                if (strCompanyValues != "")
                {
                    strCompanyValues = strCompanyValues.Trim();
                    // The company list goes into strItemCondition, so it is joined into strWhere
                    // together with the division and item-family predicates.
                    strItemCondition = strItemCondition + " and PITEM.COMPANYID in (" + strCompanyValues.Substring(0, strCompanyValues.Length - 1) + ")";
                }
                if (dictCondition.Count > 0)
                {
                    foreach (KeyValuePair<string, string> key in dictCondition)
                    {
                        // Each key becomes a column name with "ID" appended, so key CATEGORY with
                        // '"A","B"' gives " and Pitem.CATEGORYID in("A","B")".
                        strLevelCondition = " and Pitem." + key.Key + "ID in(" + key.Value + ")";
                    }
                }
                if (strSurgeonGroups != "" && strSurgeonGroups != "FILL" && chkAdditionalDetails.Checked)
                {
                    // Splitting '"S1", "S2", ' on commas and skipping the last blank piece
                    // rebuilds '"S1", "S2",'; cutting the final comma and closing the parenthesis
                    // completes the SurgeonMaster.Id list.
                    string[] allSurgeon = strSurgeonValues.Split(',');
                    strSurgeonCondition = " and SurgeonMaster.Id in (";
                    for (int j = 0; j < allSurgeon.Length - 1; j++)
                    {
                        strSurgeonCondition = strSurgeonCondition + allSurgeon[j].ToString() + ",";
                    }
                    strSurgeonCondition = strSurgeonCondition.Substring(0, strSurgeonCondition.Length - 1) + ")";
                    strSurgeonGroups = "FILL";
                }

                // Appends every condition built so far, in this fixed order, to the text gathered
                // in earlier passes; a condition left empty adds nothing.
                strWhere = strWhere + strItemCondition + strDistributorCondition + strItemIdCondition + strPartyCondition + strDistCondition +
                           strDefDistCondition + strDistGroupCondition + strAreaCondition + strCityCondition + strCountryCondition +
                           strStateCondition + strSubZoneCondition + strZoneCondition + strDistrictCondition + strFirmCondition +
                           strManagerCondition + strUOMCondition + strSurgeonCondition + strLevelCondition + strDealerCondition +
                           strItemAliasCondition + strDateCondition;

                // Only these condition strings are cleared after a pass; all the others keep their
                // text into the next pass.
                strItemCondition = "";
                strDistributorCondition = "";
                strItemIdCondition = "";
                strPartyCondition = "";
                strDistCondition = "";
                strDefDistCondition = "";
                strDistGroupCondition = "";
                strAreaCondition = "";
                strCityCondition = "";
                strCountryCondition = "";
                strStateCondition = "";
                strSubZoneCondition = "";
                strZoneCondition = strDistrictCondition;
            }

            // The concatenation of every pass's conditions, or an empty string when none was
            // built.
            return strWhere;
        }

        /// <summary>
        /// Wraps a value in double quotes and doubles any quote inside it, so ab"c becomes "ab""c".
        /// An empty value becomes a pair of quotes; the callers pass the ToString() of a field.
        /// </summary>
        private static string QuoteSqlValue(string value)
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        #endregion s
    }
}
