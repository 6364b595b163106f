/*
 * Builds a SQL filter fragment and a readable summary from the report selections held in session
 * state. The distinct GroupID values from Session["grpList"] are walked in ascending order. For
 * each group, the matching block gathers that group's rows into comma-separated id lists,
 * group-tag strings and "Label: value" text. The second half of each iteration turns those lists
 * into " and ... in (...)" conditions, appends them to the where clause and marks finished groups
 * with "FILL". Side results go into Session["Criteria"], Session["UId"], Session["ErrorPosition"]
 * and Session["ColNo"], and the area ids are returned through the out parameter.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web.UI.WebControls;

public partial class ReportCriterias : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Returns the accumulated " and ..." conditions, each starting with " and ", so the caller can
    /// append them after its own WHERE. The method reads the page fields newDataTable, dataTable,
    /// dtCr, genObj, ddlInvTP and chkAdditionalDetails. AreaFilterIds receives the AREA ids without
    /// their trailing comma, or string.Empty when none were picked. Much of the working state is
    /// local strings that grow across loop iterations, so the order in which groups are visited
    /// changes which branches build filters.
    /// </summary>
    public string getWhereClauseFromCriteria(out string AreaFilterIds)
    {
        // These filter strings hold finished " and ..." SQL conditions for one loop iteration.
        // They are joined into whereClause at the end of every pass, and most of them are cleared
        // right after so later passes do not append them again.
        string itemFilter = "";
        string whereClause = "";
        string defaultDistributorFilter = "";
        string firmFilter = "";
        string distributorLocationFilter = "";
        string blankFilter1 = "";
        string cityFilter = "";
        string districtFilter = "";
        string stateFilter = "";
        string countryFilter = "";
        string subZoneFilter = "";
        string zoneFilter = "";
        // Tag strings hold a short leading slice of a group-tag string. They are compared with
        // group names such as ROUTE, CUSTAREA or DISTBRANCH to choose which SQL column a filter
        // uses.
        string routeTag = "";
        string customerTag = "";
        string distributorTag = "";
        string customerBranchTag = "";
        string distributorBranchTag = "";
        string spareTag = "";
        string cityTag = "";
        string districtTag = "";
        string stateTag = "";
        string countryTag = "";
        string subZoneTag = "";
        string zoneTag = "";
        string defaultDistributorTag = "";
        string firmTag = "";
        string blankFilter2 = "";
        string distributorGroupFilter = "";
        string surgeonFilter = "";
        string uomFilter = "";
        string erpCodeFilter = "";
        string itemAliasFilter = "";
        // productLevelFilter receives the Pitem level condition built from levelFilters.
        // productLevelCriteria collects the readable text for those levels, with each label
        // written once.
        string productLevelFilter = string.Empty;
        string productLevelCriteria = string.Empty;
        string groupPrefix = string.Empty;
        // Both fields start from the same session table. dataTable is later cut down to the
        // distinct GroupID values that drive the outer loop. newDataTable keeps every selected row
        // and is queried once per group for that group's rows.
        this.newDataTable = (DataTable) this.Session["grpList"];
        this.dataTable = (DataTable) this.Session["grpList"];
        string areaText = "AREA:  " + (string) this.Session["ReportingArea"];
        ListItem areaItem = new ListItem();
        areaItem.Value = areaText;
        // dtCr is loaded from Session["dtCra"] before Select is called on it, so that session
        // entry must hold a DataTable when this method runs.
        this.dtCr = (DataTable) this.Session["dtCra"];
        // Most selection types use three locals: an Ids list of raw ids for the SQL IN list, a
        // Groups string of group tags used to detect whether the type was picked and which column
        // applies, and a Criteria string of readable "Label: value" text for the summary.
        string distributorLocationIds = "";
        string distributorLocationGroups = "";
        // areaIds is built with a bare comma after each id, not ", ". That is why the out
        // parameter drops only one trailing character at the end.
        string areaIds = "";
        string spareGroups = "";
        string blankCriteria1 = "";
        string cityIds = "";
        string cityGroups = "";
        string cityCriteria = "";
        string districtIds = "";
        string districtGroups = "";
        string districtCriteria = "";
        string stateIds = "";
        string stateGroups = "";
        string stateCriteria = "";
        string countryIds = "";
        string countryGroups = "";
        string countryCriteria = "";
        string subZoneIds = "";
        string subZoneGroups = "";
        string subZoneCriteria = "";
        string zoneIds = "";
        string zoneGroups = "";
        string zoneCriteria = "";
        string customerGroups = "";
        string routeGroups = "";
        string itemGroups = "";
        string customerIds = "";
        string routeIds = "";
        string itemDetailIds = "";
        string divisionIds = "";
        string distributorGroups = "";
        string salesmanGroups = "";
        // userIds gathers salesman, manager, territory and designation user ids as one comma list
        // with no spaces. Its final form is written to Session["UId"].
        string userIds = "";
        string defaultDistributorIds = "";
        string firmIds = "";
        string brandCriteria = "";
        string flavourCriteria = "";
        string itemSizeCriteria = "";
        string itemTypeCriteria = "";
        string itemClassCriteria = "";
        string itemGroupCriteria = "";
        string itemCriteria = "";
        string itemIds = "";
        string itemTags = "";
        string itemIdFilter = "";
        string dateFilter = "";
        string customerBranchCriteria = "";
        string customerGroupCriteria = "";
        string customerClassCriteria = "";
        string routeCriteria = "";
        string divisionCriteria = "";
        string distributorLocationCriteria = "";
        string blankCriteria2 = "";
        string customerAreaCriteria = "";
        string licenceTypeCriteria = "";
        string distributorIdFilter = "";
        string salesmanCriteria = "";
        string distributorCriteria = "";
        string distributorIds = "";
        string defaultDistributorCriteria = "";
        string firmCriteria = "";
        string distributorGroupIds = "";
        string distributorGroupCriteria = "";
        string distributorGroupTags = "";
        string customerSubSegmentCriteria = "";
        string customerSegmentCriteria = "";
        string partyIds = "";
        string partyGroups = "";
        string partyCriteria = "";
        string partyFilter = "";
        string defaultDistributorGroups = "";
        string firmGroups = "";
        string managerGroups = "";
        string managerCriteria = "";
        string managerIds = "";
        string surgeonGroups = "";
        string surgeonCriteria = "";
        string surgeonIds = "";
        string uomCriteria = "";
        string uomIds = "";
        string dealerCodeCriteria = "";
        string dealerCodes = "";
        string itemAliasCriteria = "";
        string itemAliases = "";
        string yearCriteria = "";
        string years = "";
        string monthCriteria = "";
        string months = "";
        string dayCriteria = "";
        string days = "";
        string companyCriteria = string.Empty;
        string companyIds = string.Empty;
        string itemSubGroupCriteria = "";
        string reportingErpCodeCriteria = string.Empty;
        string reportingErpCodes = string.Empty;
        string reportingErpCodeFilter = string.Empty;
        string distributorTypeIds = string.Empty;
        string distributorTypeCriteria = string.Empty;
        string distributorTypeGroups = string.Empty;
        string distributorTypeFilter = string.Empty;
        string territoryCriteria = string.Empty;
        string territoryIds = string.Empty;
        string blankFilter3 = string.Empty;
        string designationCriteria = string.Empty;
        string designationIds = string.Empty;
        string blankFilter4 = string.Empty;
        string gstCriteria = string.Empty;
        string gstNumbers = string.Empty;
        string gstGroups = string.Empty;
        string gstFilter = string.Empty;
        // groupPos and prefixPos hold IndexOf results. Comparing them with 0 asks whether the
        // search text sits at the very start of the accumulated string. A result of -1, meaning
        // not found, also passes the "!= 0" tests below.
        int groupPos;
        int prefixPos;
        int groupIndex;
        DataRow[] groupRows = null;
        this.dtCr.Select(null);
        // Session["ColNo"] is reset to zero each time criteria are rebuilt.
        this.Session["ColNo"] = 0;
        // levelFilters maps a product level name to a comma-joined id list such as "3,7". It is
        // cleared at the top of every group iteration, so it only holds the levels seen in the
        // current pass.
        Dictionary<string, string> levelFilters = new Dictionary<string, string>();
        string levelIds = "";
        string existingIds = "";
        // With this single column and distinct set to true, ToTable gives one row per GroupID,
        // however many values the user selected in that group.
        string[] columnNames = new string[1]{ "GroupID" };
        // outletsOf becomes true once an OUTLETSOF group is processed. It then makes the
        // distributor id list filter on PDistributor.OutletsOf instead of
        // PDistributor.DistributorID.
        bool outletsOf = false;
        this.getOrderList();
        // When Session["grpList"] is null, groupRows stays null and the loop bound below throws a
        // NullReferenceException. Callers must store the selection table in session first.
        if (this.dataTable != null)
        {
            // Sorting by GroupID ascending fixes the order of passes. For example, BRANCH is
            // handled before CUSTAREA, and that changes what customerGroups holds when each
            // customer branch below is tested.
            this.dataTable = this.dataTable.DefaultView.ToTable(true, columnNames);
            groupRows = this.dataTable.Select(null, "GroupID ASC");
        }
        // One pass per distinct GroupID. Each pass runs only the blocks whose name test matches
        // that GroupID, then rebuilds the filters and appends them to whereClause.
        // GetUpperBound(0) is Length - 1, so an empty selection table runs no passes and returns
        // "".
        for (groupIndex = 0; groupIndex <= groupRows.GetUpperBound(0); ++groupIndex)
        {
            // Level ids from the previous group are dropped so that only the current group's
            // product levels feed productLevelFilter in this pass.
            levelFilters.Clear();
            // Session["ErrorPosition"] is overwritten before each block with the name of the
            // section about to run. After an exception it still holds the last section reached.
            this.Session["ErrorPosition"] = "Before BRAND";
            if (groupRows[groupIndex][0].ToString() == "BRAND")
            {
                // itemDetailIds is emptied at the start of every item-detail group (BRAND,
                // FLAVOUR, ITEMSIZE, ITEMCLASS, ITEMTYPE, ITEMGROUP, ITEMSUBGROUP). The
                // ItemDetails filter built in this pass therefore uses only the current group's
                // ids.
                itemDetailIds = "";
                // The GroupID literal inside Select matches the block's own name. Sorting by Name
                // makes the id list and the readable text come out alphabetically by display text.
                DataRow[] brandRows = this.newDataTable.Select("GroupID = 'BRAND'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= brandRows.GetUpperBound(0); ++rowIndex)
                {
                    // Column 1 must hold "Label: value" text. IndexOf(":") returns -1 when there
                    // is no colon, and Substring(0, -1) then throws ArgumentOutOfRangeException,
                    // so every selected row needs a colon in that column.
                    groupPrefix = brandRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // Each id is followed by ", ". For ids 12 and 15 this gives "12, 15, ", and
                    // the filter code later drops the last two characters to get "12, 15".
                    itemDetailIds = itemDetailIds + brandRows[rowIndex][2].ToString() + ", ";
                    // The first-column value is appended unless the search text already begins
                    // itemGroups. itemGroups is shared by every item-detail group, so a non-empty
                    // value tells the filter step that some item grouping was picked.
                    groupPos = itemGroups.IndexOf("\"BRAND\"");
                    if (groupPos != 0)
                        itemGroups = itemGroups + brandRows[rowIndex][0].ToString() + ", ";
                    // A "Label: value" entry keeps its label only when the criteria text does not
                    // already begin with that label. For rows "Brand: Cola" and "Brand: Lime": the
                    // first finds -1 and appends "Brand: Cola, "; the second finds the label at 0
                    // and appends "Lime, ", giving "Brand: Cola, Lime, ".
                    prefixPos = brandCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        brandCriteria = brandCriteria + brandRows[rowIndex][1].ToString() + ", ";
                    else
                        brandCriteria = brandCriteria + brandRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before FLAVOUR";
            if (groupRows[groupIndex][0].ToString() == "FLAVOUR")
            {
                itemDetailIds = "";
                DataRow[] flavourRows = this.newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= flavourRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = flavourRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    itemDetailIds = itemDetailIds + flavourRows[rowIndex][2].ToString() + ", ";
                    groupPos = itemGroups.IndexOf("\"FLAVOUR\"");
                    if (groupPos != 0)
                        itemGroups = itemGroups + flavourRows[rowIndex][0].ToString() + ", ";
                    prefixPos = flavourCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        flavourCriteria = flavourCriteria + flavourRows[rowIndex][1].ToString() + ", ";
                    else
                        flavourCriteria = flavourCriteria + flavourRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before ITEMSIZE";
            if (groupRows[groupIndex][0].ToString() == "ITEMSIZE")
            {
                itemDetailIds = "";
                DataRow[] itemSizeRows = this.newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= itemSizeRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = itemSizeRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    itemDetailIds = itemDetailIds + itemSizeRows[rowIndex][2].ToString() + ", ";
                    // Here the search text is the plain group name. The first row appends
                    // "ITEMSIZE, " to an empty itemGroups, so later rows find it at index 0 and
                    // stop adding. If earlier groups already filled itemGroups, the name sits past
                    // index 0 and every row appends.
                    groupPos = itemGroups.IndexOf("ITEMSIZE");
                    if (groupPos != 0)
                        itemGroups = itemGroups + itemSizeRows[rowIndex][0].ToString() + ", ";
                    prefixPos = itemSizeCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        itemSizeCriteria = itemSizeCriteria + itemSizeRows[rowIndex][1].ToString() + ", ";
                    else
                        itemSizeCriteria = itemSizeCriteria + itemSizeRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before ITEMCLASS";
            if (groupRows[groupIndex][0].ToString() == "ITEMCLASS")
            {
                itemDetailIds = "";
                DataRow[] itemClassRows = this.newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= itemClassRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = itemClassRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    itemDetailIds = itemDetailIds + itemClassRows[rowIndex][2].ToString() + ", ";
                    groupPos = itemGroups.IndexOf("ITEMCLASS");
                    if (groupPos != 0)
                        itemGroups = itemGroups + itemClassRows[rowIndex][0].ToString() + ", ";
                    prefixPos = itemClassCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        itemClassCriteria = itemClassCriteria + itemClassRows[rowIndex][1].ToString() + ", ";
                    else
                        itemClassCriteria = itemClassCriteria + itemClassRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before ITEMTYPE";
            if (groupRows[groupIndex][0].ToString() == "ITEMTYPE")
            {
                itemDetailIds = "";
                DataRow[] itemTypeRows = this.newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= itemTypeRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = itemTypeRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    itemDetailIds = itemDetailIds + itemTypeRows[rowIndex][2].ToString() + ", ";
                    groupPos = itemGroups.IndexOf("ITEMTYPE");
                    if (groupPos != 0)
                        itemGroups = itemGroups + itemTypeRows[rowIndex][0].ToString() + ", ";
                    prefixPos = itemTypeCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        itemTypeCriteria = itemTypeCriteria + itemTypeRows[rowIndex][1].ToString() + ", ";
                    else
                        itemTypeCriteria = itemTypeCriteria + itemTypeRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before ITEMGROUP";
            if (groupRows[groupIndex][0].ToString() == "ITEMGROUP")
            {
                itemDetailIds = "";
                DataRow[] itemGroupRows = this.newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= itemGroupRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = itemGroupRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    itemDetailIds = itemDetailIds + itemGroupRows[rowIndex][2].ToString() + ", ";
                    groupPos = itemGroups.IndexOf("ITEMGROUP");
                    if (groupPos != 0)
                        itemGroups = itemGroups + itemGroupRows[rowIndex][0].ToString() + ", ";
                    prefixPos = itemGroupCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        itemGroupCriteria = itemGroupCriteria + itemGroupRows[rowIndex][1].ToString() + ", ";
                    else
                        itemGroupCriteria = itemGroupCriteria + itemGroupRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before ITEMSUBGROUP";
            if (groupRows[groupIndex][0].ToString() == "ITEMSUBGROUP")
            {
                itemDetailIds = "";
                DataRow[] itemSubGroupRows = this.newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= itemSubGroupRows.GetUpperBound(0); ++rowIndex)
                {
                    // ITEMSUBGROUP does not read a label from the row. It checks and strips the
                    // fixed text "ITEMSUBGROUP: " instead, so rows whose label differs keep their
                    // full text in the summary.
                    itemDetailIds = itemDetailIds + itemSubGroupRows[rowIndex][2].ToString() + ", ";
                    groupPos = itemGroups.IndexOf("ITEMSUBGROUP");
                    if (groupPos != 0)
                        itemGroups = itemGroups + itemSubGroupRows[rowIndex][0].ToString() + ", ";
                    prefixPos = itemSubGroupCriteria.IndexOf("ITEMSUBGROUP: ");
                    if (prefixPos != 0)
                        itemSubGroupCriteria = itemSubGroupCriteria + itemSubGroupRows[rowIndex][1].ToString() + ", ";
                    else
                        itemSubGroupCriteria = itemSubGroupCriteria + itemSubGroupRows[rowIndex][1].ToString().Replace("ITEMSUBGROUP: ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DISTBRANCH";
            if (groupRows[groupIndex][0].ToString() == "DISTBRANCH")
            {
                DataRow[] distBranchRows = this.newDataTable.Select("GroupID = 'DISTBRANCH'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= distBranchRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = distBranchRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // distributorLocationIds is not reset here. DISTBRANCH and DISTAREA ids pile
                    // up in the same list across passes, and which column they filter on is
                    // decided later from the leading tag in distributorLocationGroups.
                    distributorLocationIds = distributorLocationIds + distBranchRows[rowIndex][2].ToString() + ", ";
                    groupPos = distributorLocationGroups.IndexOf("DISTBRANCH");
                    if (groupPos != 0)
                        distributorLocationGroups = distributorLocationGroups + distBranchRows[rowIndex][0].ToString() + ", ";
                    prefixPos = distributorLocationCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        distributorLocationCriteria = distributorLocationCriteria + distBranchRows[rowIndex][1].ToString() + ", ";
                    else
                        distributorLocationCriteria = distributorLocationCriteria + distBranchRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before CUSTBRANCH";
            if (groupRows[groupIndex][0].ToString() == "CUSTBRANCH")
            {
                // customerIds is emptied at the start of each customer grouping (CUSTBRANCH,
                // BRANCH, CUSTAREA, CUSTOMERGROUP, LICENCETYPE, CUSTOMERCLASS, CUSTOMERSEGMENT,
                // CUSTOMERSUBSEGMENT, CUSTOMERCLASS2, OCTROIZONE). customerGroups is not reset, so
                // its leading characters reflect the first customer grouping in GroupID order.
                customerIds = "";
                DataRow[] custBranchRows = this.newDataTable.Select("GroupID = 'CUSTBRANCH'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= custBranchRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = custBranchRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    customerIds = customerIds + custBranchRows[rowIndex][2].ToString() + ", ";
                    groupPos = customerGroups.IndexOf("CUSTBRANCH");
                    if (groupPos != 0)
                        customerGroups = customerGroups + custBranchRows[rowIndex][0].ToString() + ", ";
                    // CUSTBRANCH and BRANCH both write to customerBranchCriteria, so their
                    // readable values share one run of text in the summary.
                    prefixPos = customerBranchCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        customerBranchCriteria = customerBranchCriteria + custBranchRows[rowIndex][1].ToString() + ", ";
                    else
                        customerBranchCriteria = customerBranchCriteria + custBranchRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before BRANCH";
            if (groupRows[groupIndex][0].ToString() == "BRANCH")
            {
                customerIds = "";
                DataRow[] branchRows = this.newDataTable.Select("GroupID = 'BRANCH'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= branchRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = branchRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    customerIds = customerIds + branchRows[rowIndex][2].ToString() + ", ";
                    groupPos = customerGroups.IndexOf("BRANCH");
                    if (groupPos != 0)
                        customerGroups = customerGroups + branchRows[rowIndex][0].ToString() + ", ";
                    prefixPos = customerBranchCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        customerBranchCriteria = customerBranchCriteria + branchRows[rowIndex][1].ToString() + ", ";
                    else
                        customerBranchCriteria = customerBranchCriteria + branchRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before CUSTAREA";
            if (groupRows[groupIndex][0].ToString() == "CUSTAREA")
            {
                customerIds = "";
                DataRow[] custAreaRows = this.newDataTable.Select("GroupID = 'CUSTAREA'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= custAreaRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = custAreaRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    customerIds = customerIds + custAreaRows[rowIndex][2].ToString() + ", ";
                    groupPos = customerGroups.IndexOf("CUSTAREA");
                    if (groupPos != 0)
                        customerGroups = customerGroups + custAreaRows[rowIndex][0].ToString() + ", ";
                    prefixPos = customerAreaCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        customerAreaCriteria = customerAreaCriteria + custAreaRows[rowIndex][1].ToString() + ", ";
                    else
                        customerAreaCriteria = customerAreaCriteria + custAreaRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DISTAREA";
            if (groupRows[groupIndex][0].ToString() == "DISTAREA")
            {
                DataRow[] distAreaRows = this.newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= distAreaRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = distAreaRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    distributorLocationIds = distributorLocationIds + distAreaRows[rowIndex][2].ToString() + ", ";
                    groupPos = distributorLocationGroups.IndexOf("DISTAREA");
                    if (groupPos != 0)
                        distributorLocationGroups = distributorLocationGroups + distAreaRows[rowIndex][0].ToString() + ", ";
                    prefixPos = distributorLocationCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        distributorLocationCriteria = distributorLocationCriteria + distAreaRows[rowIndex][1].ToString() + ", ";
                    else
                        distributorLocationCriteria = distributorLocationCriteria + distAreaRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before AREA";
            if (groupRows[groupIndex][0].ToString() == "AREA")
            {
                // strLoginId is refreshed from Session["LoginId"] only when an AREA group is
                // present. Nothing else in this method reads it.
                this.strLoginId = (string) this.Session["LoginId"];
                // The null test only guards against a null value. areaIds starts as "" and only
                // ever has text added to it within this method.
                if (areaIds == null)
                    areaIds = "";
                DataRow[] areaRows = this.newDataTable.Select("GroupID = 'AREA'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= areaRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = areaRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // Area ids use a bare comma separator and never enter whereClause. They leave
                    // only through AreaFilterIds at the end.
                    areaIds = areaIds + areaRows[rowIndex][2].ToString() + ",";
                }
            }
            this.Session["ErrorPosition"] = "Before CITY";
            if (groupRows[groupIndex][0].ToString() == "CITY")
            {
                DataRow[] cityRows = this.newDataTable.Select("GroupID = 'CITY'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= cityRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = cityRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    cityIds = cityIds + cityRows[rowIndex][2].ToString() + ", ";
                    groupPos = cityGroups.IndexOf("CITY");
                    if (groupPos != 0)
                        cityGroups = cityGroups + cityRows[rowIndex][0].ToString() + ", ";
                    prefixPos = cityCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        cityCriteria = cityCriteria + cityRows[rowIndex][1].ToString() + ", ";
                    else
                        cityCriteria = cityCriteria + cityRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DISTAREA";
            if (groupRows[groupIndex][0].ToString() == "DISTAREA")
            {
                DataRow[] distAreaRows2 = this.newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= distAreaRows2.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = distAreaRows2[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    distributorLocationIds = distributorLocationIds + distAreaRows2[rowIndex][2].ToString() + ", ";
                    groupPos = distributorLocationGroups.IndexOf("DISTAREA");
                    if (groupPos != 0)
                        distributorLocationGroups = distributorLocationGroups + distAreaRows2[rowIndex][0].ToString() + ", ";
                    prefixPos = distributorLocationCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        distributorLocationCriteria = distributorLocationCriteria + distAreaRows2[rowIndex][1].ToString() + ", ";
                    else
                        distributorLocationCriteria = distributorLocationCriteria + distAreaRows2[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DISTRICT";
            if (groupRows[groupIndex][0].ToString() == "DISTRICT")
            {
                DataRow[] districtRows = this.newDataTable.Select("GroupID = 'DISTRICT'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= districtRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = districtRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    districtIds = districtIds + districtRows[rowIndex][2].ToString() + ", ";
                    groupPos = districtGroups.IndexOf("DISTRICT");
                    if (groupPos != 0)
                        districtGroups = districtGroups + districtRows[rowIndex][0].ToString() + ", ";
                    prefixPos = districtCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        districtCriteria = districtCriteria + districtRows[rowIndex][1].ToString() + ", ";
                    else
                        districtCriteria = districtCriteria + districtRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before STATE";
            if (groupRows[groupIndex][0].ToString() == "STATE")
            {
                DataRow[] stateRows = this.newDataTable.Select("GroupID = 'STATE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= stateRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = stateRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    stateIds = stateIds + stateRows[rowIndex][2].ToString() + ", ";
                    groupPos = stateGroups.IndexOf("STATE");
                    if (groupPos != 0)
                        stateGroups = stateGroups + stateRows[rowIndex][0].ToString() + ", ";
                    prefixPos = stateCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        stateCriteria = stateCriteria + stateRows[rowIndex][1].ToString() + ", ";
                    else
                        stateCriteria = stateCriteria + stateRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before COUNTRY";
            if (groupRows[groupIndex][0].ToString() == "COUNTRY")
            {
                DataRow[] countryRows = this.newDataTable.Select("GroupID = 'COUNTRY'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= countryRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = countryRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    countryIds = countryIds + countryRows[rowIndex][2].ToString() + ", ";
                    groupPos = countryGroups.IndexOf("COUNTRY");
                    if (groupPos != 0)
                        countryGroups = countryGroups + countryRows[rowIndex][0].ToString() + ", ";
                    prefixPos = countryCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        countryCriteria = countryCriteria + countryRows[rowIndex][1].ToString() + ", ";
                    else
                        countryCriteria = countryCriteria + countryRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before SUBZONE";
            if (groupRows[groupIndex][0].ToString() == "SUBZONE")
            {
                DataRow[] subZoneRows = this.newDataTable.Select("GroupID = 'SUBZONE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= subZoneRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = subZoneRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    subZoneIds = subZoneIds + subZoneRows[rowIndex][2].ToString() + ", ";
                    groupPos = subZoneGroups.IndexOf("SUBZONE");
                    if (groupPos != 0)
                        subZoneGroups = subZoneGroups + subZoneRows[rowIndex][0].ToString() + ", ";
                    prefixPos = subZoneCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        subZoneCriteria = subZoneCriteria + subZoneRows[rowIndex][1].ToString() + ", ";
                    else
                        subZoneCriteria = subZoneCriteria + subZoneRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before ZONE";
            if (groupRows[groupIndex][0].ToString() == "ZONE")
            {
                DataRow[] zoneRows = this.newDataTable.Select("GroupID = 'ZONE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= zoneRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = zoneRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // Zone ids are zero-padded on the left to 15 characters and wrapped in two
                    // single quotes on each side. Id 42 becomes "''000000000000042'', ", and that
                    // exact text is placed inside the ZONEID IN list later.
                    zoneIds = zoneIds + "''" + zoneRows[rowIndex][2].ToString().PadLeft(15, '0') + "'', ";
                    groupPos = zoneGroups.IndexOf("ZONE");
                    if (groupPos != 0)
                        zoneGroups = zoneGroups + zoneRows[rowIndex][0].ToString() + ", ";
                    prefixPos = zoneCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        zoneCriteria = zoneCriteria + zoneRows[rowIndex][1].ToString() + ", ";
                    else
                        zoneCriteria = zoneCriteria + zoneRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before CUSTOMERGROUP";
            if (groupRows[groupIndex][0].ToString() == "CUSTOMERGROUP")
            {
                customerIds = "";
                DataRow[] customerGroupRows = this.newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= customerGroupRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = customerGroupRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    customerIds = customerIds + customerGroupRows[rowIndex][2].ToString() + ", ";
                    groupPos = customerGroups.IndexOf("CUSTOMERGROUP");
                    if (groupPos != 0)
                        customerGroups = customerGroups + customerGroupRows[rowIndex][0].ToString() + ", ";
                    prefixPos = customerGroupCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        customerGroupCriteria = customerGroupCriteria + customerGroupRows[rowIndex][1].ToString() + ", ";
                    else
                        customerGroupCriteria = customerGroupCriteria + customerGroupRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before LICENCETYPE";
            if (groupRows[groupIndex][0].ToString() == "LICENCETYPE")
            {
                customerIds = "";
                DataRow[] licenceTypeRows = this.newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= licenceTypeRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = licenceTypeRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    customerIds = customerIds + licenceTypeRows[rowIndex][2].ToString() + ", ";
                    groupPos = customerGroups.IndexOf("LICENCETYPE");
                    if (groupPos != 0)
                        customerGroups = customerGroups + licenceTypeRows[rowIndex][0].ToString() + ", ";
                    prefixPos = licenceTypeCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        licenceTypeCriteria = licenceTypeCriteria + licenceTypeRows[rowIndex][1].ToString() + ", ";
                    else
                        licenceTypeCriteria = licenceTypeCriteria + licenceTypeRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before CUSTOMERCLASS";
            if (groupRows[groupIndex][0].ToString() == "CUSTOMERCLASS")
            {
                customerIds = "";
                DataRow[] customerClassRows = this.newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= customerClassRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = customerClassRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    customerIds = customerIds + customerClassRows[rowIndex][2].ToString() + ", ";
                    groupPos = customerGroups.IndexOf("CUSTOMERCLASS");
                    if (groupPos != 0)
                        customerGroups = customerGroups + customerClassRows[rowIndex][0].ToString() + ", ";
                    prefixPos = customerClassCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        customerClassCriteria = customerClassCriteria + customerClassRows[rowIndex][1].ToString() + ", ";
                    else
                        customerClassCriteria = customerClassCriteria + customerClassRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
            if (groupRows[groupIndex][0].ToString() == "CUSTOMERSEGMENT")
            {
                customerIds = "";
                DataRow[] customerSegmentRows = this.newDataTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= customerSegmentRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = customerSegmentRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    customerIds = customerIds + customerSegmentRows[rowIndex][2].ToString() + ", ";
                    groupPos = customerGroups.IndexOf("CUSTOMERSEGMENT");
                    if (groupPos != 0)
                        customerGroups = customerGroups + customerSegmentRows[rowIndex][0].ToString() + ", ";
                    prefixPos = customerSegmentCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        customerSegmentCriteria = customerSegmentCriteria + customerSegmentRows[rowIndex][1].ToString() + ", ";
                    else
                        customerSegmentCriteria = customerSegmentCriteria + customerSegmentRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
            if (groupRows[groupIndex][0].ToString() == "CUSTOMERSUBSEGMENT")
            {
                customerIds = "";
                DataRow[] customerSubSegmentRows = this.newDataTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= customerSubSegmentRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = customerSubSegmentRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    customerIds = customerIds + customerSubSegmentRows[rowIndex][2].ToString() + ", ";
                    groupPos = customerGroups.IndexOf("CUSTOMERSUBSEGMENT");
                    if (groupPos != 0)
                        customerGroups = customerGroups + customerSubSegmentRows[rowIndex][0].ToString() + ", ";
                    prefixPos = customerSubSegmentCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        customerSubSegmentCriteria = customerSubSegmentCriteria + customerSubSegmentRows[rowIndex][1].ToString() + ", ";
                    else
                        customerSubSegmentCriteria = customerSubSegmentCriteria + customerSubSegmentRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before ROUTE";
            if (groupRows[groupIndex][0].ToString() == "ROUTE")
            {
                // routeIds restarts for the ROUTE group. routeGroups still accumulates and its
                // first five characters are later compared with "ROUTE".
                routeIds = "";
                DataRow[] routeRows = this.newDataTable.Select("GroupID = 'ROUTE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= routeRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = routeRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    routeIds = routeIds + routeRows[rowIndex][2].ToString() + ", ";
                    groupPos = routeGroups.IndexOf("ROUTE");
                    if (groupPos != 0)
                        routeGroups = routeGroups + routeRows[rowIndex][0].ToString() + ", ";
                    prefixPos = routeCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        routeCriteria = routeCriteria + routeRows[rowIndex][1].ToString() + ", ";
                    else
                        routeCriteria = routeCriteria + routeRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
            if (groupRows[groupIndex][0].ToString() == "CUSTOMERCLASS2")
            {
                customerIds = "";
                DataRow[] customerClass2Rows = this.newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= customerClass2Rows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = customerClass2Rows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    customerIds = customerIds + customerClass2Rows[rowIndex][2].ToString() + ", ";
                    groupPos = customerGroups.IndexOf("CUSTOMERCLASS2");
                    if (groupPos != 0)
                        customerGroups = customerGroups + customerClass2Rows[rowIndex][0].ToString() + ", ";
                    // CUSTOMERCLASS2 writes its readable text into customerClassCriteria, so both
                    // customer-class groupings appear together in the summary.
                    prefixPos = customerClassCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        customerClassCriteria = customerClassCriteria + customerClass2Rows[rowIndex][1].ToString() + ", ";
                    else
                        customerClassCriteria = customerClassCriteria + customerClass2Rows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DIVISION";
            if (groupRows[groupIndex][0].ToString() == "DIVISION")
            {
                DataRow[] divisionRows = this.newDataTable.Select("GroupID = 'DIVISION'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= divisionRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = divisionRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // DIVISION records no group tag. A non-empty divisionIds alone decides that
                    // the item filter must restrict by BRANCHDIVISIONITEM.
                    divisionIds = divisionIds + divisionRows[rowIndex][2].ToString() + ", ";
                    prefixPos = divisionCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        divisionCriteria = divisionCriteria + divisionRows[rowIndex][1].ToString() + ", ";
                    else
                        divisionCriteria = divisionCriteria + divisionRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DISTRIBUTOR";
            if (groupRows[groupIndex][0].ToString() == "DISTRIBUTOR")
            {
                DataRow[] distributorRows = this.newDataTable.Select("GroupID = 'DISTRIBUTOR'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= distributorRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = distributorRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    distributorIds = distributorIds + distributorRows[rowIndex][2].ToString() + ", ";
                    // Unlike most blocks, this test searches distributorGroups for the row's own
                    // label rather than a fixed group name.
                    groupPos = distributorGroups.IndexOf(groupPrefix);
                    if (groupPos != 0)
                        distributorGroups = distributorGroups + distributorRows[rowIndex][0].ToString() + ", ";
                    prefixPos = distributorCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        distributorCriteria = distributorCriteria + distributorRows[rowIndex][1].ToString() + ", ";
                    else
                        distributorCriteria = distributorCriteria + distributorRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DISTRIBUTORGROUP";
            if (groupRows[groupIndex][0].ToString() == "DISTRIBUTORGROUP")
            {
                DataRow[] distributorGroupRows = this.newDataTable.Select("GroupID = 'DISTRIBUTORGROUP'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= distributorGroupRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = distributorGroupRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    distributorGroupIds = distributorGroupIds + distributorGroupRows[rowIndex][2].ToString() + ", ";
                    groupPos = distributorGroupTags.IndexOf("DISTRIBUTORGROUP");
                    if (groupPos != 0)
                        distributorGroupTags = distributorGroupTags + distributorGroupRows[rowIndex][0].ToString() + ", ";
                    prefixPos = distributorGroupCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        distributorGroupCriteria = distributorGroupCriteria + distributorGroupRows[rowIndex][1].ToString() + ", ";
                    else
                        distributorGroupCriteria = distributorGroupCriteria + distributorGroupRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DISTRIBUTORTYPE";
            if (groupRows[groupIndex][0].ToString() == "DISTRIBUTORTYPE")
            {
                DataRow[] distributorTypeRows = this.newDataTable.Select("GroupID = 'DISTRIBUTORTYPE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= distributorTypeRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = distributorTypeRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    distributorTypeIds = distributorTypeIds + distributorTypeRows[rowIndex][2].ToString() + ", ";
                    groupPos = distributorTypeGroups.IndexOf("DISTRIBUTORTYPE");
                    if (groupPos != 0)
                        distributorTypeGroups = distributorTypeGroups + distributorTypeRows[rowIndex][0].ToString() + ", ";
                    prefixPos = distributorTypeCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        distributorTypeCriteria = distributorTypeCriteria + distributorTypeRows[rowIndex][1].ToString() + ", ";
                    else
                        distributorTypeCriteria = distributorTypeCriteria + distributorTypeRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DEFAULTDISTRIBUTOR";
            if (groupRows[groupIndex][0].ToString() == "DEFAULTDISTRIBUTOR")
            {
                defaultDistributorIds = "";
                DataRow[] defaultDistributorRows = this.newDataTable.Select("GroupID = 'DEFAULTDISTRIBUTOR'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= defaultDistributorRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = defaultDistributorRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    defaultDistributorIds = defaultDistributorIds + defaultDistributorRows[rowIndex][2].ToString() + ", ";
                    groupPos = defaultDistributorGroups.IndexOf("DEFAULTDISTRIBUTOR");
                    if (groupPos != 0)
                        defaultDistributorGroups = defaultDistributorGroups + defaultDistributorRows[rowIndex][0].ToString() + ", ";
                    prefixPos = defaultDistributorCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        defaultDistributorCriteria = defaultDistributorCriteria + defaultDistributorRows[rowIndex][1].ToString() + ", ";
                    else
                        defaultDistributorCriteria = defaultDistributorCriteria + defaultDistributorRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before FIRMNAME";
            if (groupRows[groupIndex][0].ToString() == "FIRMNAME")
            {
                firmIds = "";
                DataRow[] firmRows = this.newDataTable.Select("GroupID = 'FIRMNAME'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= firmRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = firmRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    firmIds = firmIds + firmRows[rowIndex][2].ToString() + ", ";
                    groupPos = firmGroups.IndexOf("FIRMNAME");
                    if (groupPos != 0)
                        firmGroups = firmGroups + firmRows[rowIndex][0].ToString() + ", ";
                    prefixPos = firmCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        firmCriteria = firmCriteria + firmRows[rowIndex][1].ToString() + ", ";
                    else
                        firmCriteria = firmCriteria + firmRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before SALESMAN";
            if (groupRows[groupIndex][0].ToString() == "SALESMAN")
            {
                DataRow[] salesmanRows = this.newDataTable.Select("GroupID = 'SALESMAN'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= salesmanRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = salesmanRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // Salesman ids go straight into the shared userIds list with a bare comma.
                    // Only salesmanGroups records that a SALESMAN group was present.
                    userIds = userIds + salesmanRows[rowIndex][2].ToString() + ",";
                    groupPos = salesmanGroups.IndexOf("SALESMAN");
                    if (groupPos != 0)
                        salesmanGroups = salesmanGroups + salesmanRows[rowIndex][0].ToString() + ", ";
                    prefixPos = salesmanCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        salesmanCriteria = salesmanCriteria + salesmanRows[rowIndex][1].ToString() + ", ";
                    else
                        salesmanCriteria = salesmanCriteria + salesmanRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before PARTY";
            if (groupRows[groupIndex][0].ToString() == "PARTY")
            {
                DataRow[] partyRows = this.newDataTable.Select("GroupID = 'PARTY'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= partyRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = partyRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    partyIds = partyIds + partyRows[rowIndex][2].ToString() + ", ";
                    groupPos = partyGroups.IndexOf("PARTY");
                    if (groupPos != 0)
                        partyGroups = partyGroups + partyRows[rowIndex][0].ToString() + ", ";
                    prefixPos = partyCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        partyCriteria = partyCriteria + partyRows[rowIndex][1].ToString() + ", ";
                    else
                        partyCriteria = partyCriteria + partyRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before GSTNumber";
            if (groupRows[groupIndex][0].ToString() == "GSTNUMBER")
            {
                DataRow[] gstRows = this.newDataTable.Select("GroupID = 'GSTNUMBER'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= gstRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = gstRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // Each GST number becomes a quoted SQL literal, with any single quote doubled
                    // first. O'X becomes 'O''X', so the value stays one string inside the IN list.
                    gstNumbers = gstNumbers + "'" + gstRows[rowIndex][2].ToString().Replace("'", "''") + "', ";
                    groupPos = gstGroups.IndexOf("GSTNUMBER");
                    if (groupPos != 0)
                        gstGroups = gstGroups + gstRows[rowIndex][0].ToString() + ", ";
                    prefixPos = gstCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        gstCriteria = gstCriteria + gstRows[rowIndex][1].ToString() + ", ";
                    else
                        gstCriteria = gstCriteria + gstRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before ITEM";
            if (groupRows[groupIndex][0].ToString() == "ITEM")
            {
                DataRow[] itemRows = this.newDataTable.Select("GroupID = 'ITEM'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= itemRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = itemRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // itemIds holds individual item ids. These produce a direct PItem.itemid IN
                    // condition that is separate from the ItemDetails sub-group filter.
                    itemIds = itemIds + itemRows[rowIndex][2].ToString() + ", ";
                    groupPos = itemTags.IndexOf("ITEM");
                    if (groupPos != 0)
                        itemTags = itemTags + itemRows[rowIndex][0].ToString() + ", ";
                    prefixPos = itemCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        itemCriteria = itemCriteria + itemRows[rowIndex][1].ToString() + ", ";
                    else
                        itemCriteria = itemCriteria + itemRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before OCTROIZONE";
            if (groupRows[groupIndex][0].ToString() == "OCTROIZONE")
            {
                // OCTROIZONE reuses customerIds and customerGroups like the other customer
                // groupings, and writes its readable text into customerGroupCriteria.
                customerIds = "";
                DataRow[] octroiZoneRows = this.newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= octroiZoneRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = octroiZoneRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    customerIds = customerIds + octroiZoneRows[rowIndex][2].ToString() + ", ";
                    groupPos = customerGroups.IndexOf("OCTROIZONE");
                    if (groupPos != 0)
                        customerGroups = customerGroups + octroiZoneRows[rowIndex][0].ToString() + ", ";
                    prefixPos = customerGroupCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        customerGroupCriteria = customerGroupCriteria + octroiZoneRows[rowIndex][1].ToString() + ", ";
                    else
                        customerGroupCriteria = customerGroupCriteria + octroiZoneRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before MANAGER";
            if (groupRows[groupIndex][0].ToString() == "MANAGER")
            {
                DataRow[] managerRows = this.newDataTable.Select("GroupID = 'MANAGER'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= managerRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = managerRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // Manager ids use a bare comma like salesman ids, because they are merged into
                    // the same userIds list later.
                    managerIds = managerIds + managerRows[rowIndex][2].ToString() + ",";
                    groupPos = managerGroups.IndexOf("MANAGER");
                    if (groupPos != 0)
                        managerGroups = managerGroups + managerRows[rowIndex][0].ToString() + ", ";
                    prefixPos = managerCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        managerCriteria = managerCriteria + managerRows[rowIndex][1].ToString() + ", ";
                    else
                        managerCriteria = managerCriteria + managerRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before UOM";
            if (groupRows[groupIndex][0].ToString() == "UOM")
            {
                DataRow[] uomRows = this.newDataTable.Select("GroupID = 'UOM'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= uomRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = uomRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // UOM ids are collected with ", " but no group tag. The filter step tests
                    // uomIds directly for emptiness.
                    uomIds = uomIds + uomRows[rowIndex][2].ToString() + ", ";
                    prefixPos = uomCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        uomCriteria = uomCriteria + uomRows[rowIndex][1].ToString() + ", ";
                    else
                        uomCriteria = uomCriteria + uomRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before SURGEON";
            if (groupRows[groupIndex][0].ToString() == "SURGEON")
            {
                DataRow[] surgeonRows = this.newDataTable.Select("GroupID = 'SURGEON'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= surgeonRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = surgeonRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    surgeonIds = surgeonIds + surgeonRows[rowIndex][2].ToString() + ", ";
                    // The search result only decides whether the row's first-column value is
                    // appended to surgeonGroups. The later surgeon filter needs surgeonGroups to
                    // be non-empty.
                    groupPos = surgeonGroups.IndexOf("MANAGER");
                    if (groupPos != 0)
                        surgeonGroups = surgeonGroups + surgeonRows[rowIndex][0].ToString() + ", ";
                    prefixPos = surgeonCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        surgeonCriteria = surgeonCriteria + surgeonRows[rowIndex][1].ToString() + ", ";
                    else
                        surgeonCriteria = surgeonCriteria + surgeonRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DEALERCODE";
            if (groupRows[groupIndex][0].ToString() == "DEALERCODE")
            {
                DataRow[] dealerCodeRows = this.newDataTable.Select("GroupID = 'DEALERCODE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= dealerCodeRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = dealerCodeRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    dealerCodes = dealerCodes + dealerCodeRows[rowIndex][2].ToString() + ", ";
                    prefixPos = dealerCodeCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        dealerCodeCriteria = dealerCodeCriteria + dealerCodeRows[rowIndex][1].ToString() + ", ";
                    else
                        dealerCodeCriteria = dealerCodeCriteria + dealerCodeRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DEALERReportingERPCODE";
            if (groupRows[groupIndex][0].ToString() == "REPORTINGERPCODE")
            {
                DataRow[] reportingErpCodeRows = this.newDataTable.Select("GroupID = 'REPORTINGERPCODE'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= reportingErpCodeRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = reportingErpCodeRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    reportingErpCodes = reportingErpCodes + reportingErpCodeRows[rowIndex][2].ToString() + ", ";
                    prefixPos = reportingErpCodeCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        reportingErpCodeCriteria = reportingErpCodeCriteria + reportingErpCodeRows[rowIndex][1].ToString() + ", ";
                    else
                        reportingErpCodeCriteria = reportingErpCodeCriteria + reportingErpCodeRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before Territory Name";
            if (groupRows[groupIndex][0].ToString() == "TERRITORY")
            {
                DataRow[] territoryRows = this.newDataTable.Select("GroupID = 'TERRITORY'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= territoryRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = territoryRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // Territory ids are written as quoted literals with quotes doubled. They later
                    // feed a Puser lookup rather than the returned where clause directly.
                    territoryIds = territoryIds + "'" + territoryRows[rowIndex][2].ToString().Replace("'", "''") + "', ";
                    prefixPos = territoryCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        territoryCriteria = territoryCriteria + territoryRows[rowIndex][1].ToString() + ", ";
                    else
                        territoryCriteria = territoryCriteria + territoryRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before User Designation";
            if (groupRows[groupIndex][0].ToString() == "DESIGNATION")
            {
                DataRow[] designationRows = this.newDataTable.Select("GroupID = 'DESIGNATION'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= designationRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = designationRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    designationIds = designationIds + "'" + designationRows[rowIndex][2].ToString().Replace("'", "''") + "', ";
                    prefixPos = designationCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        designationCriteria = designationCriteria + designationRows[rowIndex][1].ToString() + ", ";
                    else
                        designationCriteria = designationCriteria + designationRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before ITEMALIAS";
            if (groupRows[groupIndex][0].ToString() == "ITEMALIAS")
            {
                DataRow[] itemAliasRows = this.newDataTable.Select("GroupID = 'ITEMALIAS'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= itemAliasRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = itemAliasRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // Item aliases are wrapped in double quotes, not single quotes. That exact
                    // text is placed inside the Pitem.ItemAlias IN list.
                    itemAliases = itemAliases + "\"" + itemAliasRows[rowIndex][2].ToString() + "\", ";
                    prefixPos = itemAliasCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        itemAliasCriteria = itemAliasCriteria + itemAliasRows[rowIndex][1].ToString() + ", ";
                    else
                        itemAliasCriteria = itemAliasCriteria + itemAliasRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before YEAR";
            if (groupRows[groupIndex][0].ToString() == "YEAR")
            {
                DataRow[] yearRows = this.newDataTable.Select("GroupID = 'YEAR'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= yearRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = yearRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // Year, month and day values are stored as the raw second column. They become
                    // YEAR(), MONTH() or DAY() comparisons on a date column chosen by ddlInvTP.
                    years = years + yearRows[rowIndex][2].ToString() + ", ";
                    prefixPos = yearCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        yearCriteria = yearCriteria + yearRows[rowIndex][1].ToString() + ", ";
                    else
                        yearCriteria = yearCriteria + yearRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before MONTH";
            if (groupRows[groupIndex][0].ToString() == "MONTH")
            {
                DataRow[] monthRows = this.newDataTable.Select("GroupID = 'MONTH'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= monthRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = monthRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    months = months + monthRows[rowIndex][2].ToString() + ", ";
                    prefixPos = monthCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        monthCriteria = monthCriteria + monthRows[rowIndex][1].ToString() + ", ";
                    else
                        monthCriteria = monthCriteria + monthRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before DAY";
            if (groupRows[groupIndex][0].ToString() == "DAY")
            {
                DataRow[] dayRows = this.newDataTable.Select("GroupID = 'DAY'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= dayRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = dayRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    days = days + dayRows[rowIndex][2].ToString() + ", ";
                    prefixPos = dayCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        dayCriteria = dayCriteria + dayRows[rowIndex][1].ToString() + ", ";
                    else
                        dayCriteria = dayCriteria + dayRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before COMPANYID";
            if (groupRows[groupIndex][0].ToString() == "COMPANYID")
            {
                DataRow[] companyRows = this.newDataTable.Select("GroupID = 'COMPANYID'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= companyRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = companyRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    companyIds = companyIds + companyRows[rowIndex][2].ToString() + ", ";
                    prefixPos = companyCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        companyCriteria = companyCriteria + companyRows[rowIndex][1].ToString() + ", ";
                    else
                        companyCriteria = companyCriteria + companyRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before OUTLETSOF";
            if (groupRows[groupIndex][0].ToString() == "OUTLETSOF")
            {
                // The flag stays set for the rest of the call. Any distributor filter built in
                // this pass or a later one then uses the OutletsOf column.
                outletsOf = true;
                DataRow[] outletsOfRows = this.newDataTable.Select("GroupID = 'OUTLETSOF'", "Name ASC");
                for (int rowIndex = 0; rowIndex <= outletsOfRows.GetUpperBound(0); ++rowIndex)
                {
                    groupPrefix = outletsOfRows[rowIndex][1].ToString();
                    groupPrefix = groupPrefix.Substring(0, groupPrefix.IndexOf(":"));
                    // OUTLETSOF ids share distributorIds, distributorGroups and
                    // distributorCriteria with DISTRIBUTOR, so both selections feed one IN list.
                    distributorIds = distributorIds + outletsOfRows[rowIndex][2].ToString() + ", ";
                    groupPos = distributorGroups.IndexOf(groupPrefix);
                    if (groupPos != 0)
                        distributorGroups = distributorGroups + outletsOfRows[rowIndex][0].ToString() + ", ";
                    prefixPos = distributorCriteria.IndexOf(groupPrefix + ": ");
                    if (prefixPos != 0)
                        distributorCriteria = distributorCriteria + outletsOfRows[rowIndex][1].ToString() + ", ";
                    else
                        distributorCriteria = distributorCriteria + outletsOfRows[rowIndex][1].ToString().Replace(groupPrefix + ": ", "") + ", ";
                }
            }
            this.Session["ErrorPosition"] = "Before ProductLevelSequence";
            // The level check runs inside the loop, so it costs up to two database round trips per
            // selected group. The count comes back as text and is compared with "0".
            string levelNames = this.genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from ProductLevelSequence ");
            if (levelNames != "0")
            {
                // FOR XML PATH('') joins every LevelName other than ITEM into one string with a
                // comma after each name. SUBSTRING keeps at most the first 4000 characters of it.
                levelNames = this.genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM \tProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                if (levelNames != "")
                {
                    // Levels "Segment" and "Category" arrive as "Segment,Category,". Dropping the
                    // last character and upper-casing gives "SEGMENT,CATEGORY", which splits into
                    // the names compared with GroupID.
                    levelNames = levelNames.Substring(0, levelNames.Length - 1).ToUpper();
                    string[] levels = levelNames.Split(',');
                    // Array.IndexOf is an exact, case-sensitive match. The current GroupID must
                    // equal an upper-cased level name exactly to be treated as a product level.
                    if (Array.IndexOf<string>(levels, groupRows[groupIndex][0].ToString()) >= 0)
                    {
                        DataRow[] levelRows = this.newDataTable.Select("GroupID = '" + groupRows[groupIndex][0].ToString() + "'", "Name ASC");
                        for (int rowIndex = 0; rowIndex <= levelRows.GetUpperBound(0); ++rowIndex)
                        {
                            // Rows are merged per first-column value. For two SEGMENT rows with
                            // ids 3 and 7, the first adds the entry "3" and the second finds it
                            // and stores "3,7". The blank check avoids a leading comma when the
                            // stored value is empty.
                            if (levelFilters.TryGetValue(levelRows[rowIndex][0].ToString(), out existingIds))
                            {
                                levelIds = levelFilters[levelRows[rowIndex][0].ToString()];
                                if (levelIds.Trim() != "")
                                    levelIds = levelIds + "," + levelRows[rowIndex][2].ToString();
                                else
                                    levelIds = levelRows[rowIndex][2].ToString();
                                levelFilters[levelRows[rowIndex][0].ToString()] = levelIds;
                            }
                            else
                                levelFilters.Add(levelRows[rowIndex][0].ToString(), levelRows[rowIndex][2].ToString());
                            string levelLabel = levelRows[rowIndex][1].ToString();
                            levelLabel = levelLabel.Substring(0, levelLabel.IndexOf(":"));
                            // Unlike the other blocks, this test looks for " Label: " anywhere and
                            // uses "< 0". The label is written only the first time it appears in
                            // productLevelCriteria: "Segment: A" then "Segment: B" gives "
                            // Segment: A, B,".
                            prefixPos = productLevelCriteria.IndexOf(" " + levelLabel + ": ");
                            if (prefixPos < 0)
                                productLevelCriteria = productLevelCriteria + " " + levelRows[rowIndex][1].ToString() + ",";
                            else
                                productLevelCriteria = productLevelCriteria + " " + levelRows[rowIndex][1].ToString().Replace(levelLabel + ": ", "") + ",";
                        }
                    }
                }
            }
            // The group strings are checked against "FILL", the marker for a group already turned
            // into a filter. A group string that gains new tags after being set to FILL (for
            // example "FILLROUTE, ") no longer equals FILL and is treated as fresh.
            if (routeGroups != "" && routeGroups != "FILL")
                routeTag = routeGroups.Substring(0, 5);
            if (customerGroups != "" && customerGroups != "FILL")
                customerTag = customerGroups.Substring(0, 8);
            if (distributorLocationGroups != "" && distributorLocationGroups != "FILL")
                distributorTag = distributorLocationGroups.Substring(0, 8);
            // Padding to ten characters first lets short tags be sliced without throwing. "BRANCH,
            // " becomes "BRANCH,   ", which does not equal CUSTBRANCH, so that grouping takes the
            // CustomerDetails sub-group path.
            if (customerGroups != "" && customerGroups != "FILL")
                customerBranchTag = customerGroups.PadRight(10).Substring(0, 10);
            // Substring(0, 10) needs ten characters. "DISTAREA, " is exactly ten and yields
            // "DISTAREA, ", while "DISTBRANCH, " yields "DISTBRANCH", which selects the BranchId
            // filter.
            if (distributorLocationGroups != "" && distributorLocationGroups != "FILL")
                distributorBranchTag = distributorLocationGroups.Substring(0, 10);
            if (spareTag != "" && spareGroups != "FILL")
                spareTag = spareGroups.Substring(1, 8);
            if (cityTag != "" && cityGroups != "FILL")
                cityTag = cityGroups.Substring(1, 8);
            if (districtGroups != "" && districtGroups != "FILL")
                districtTag = districtGroups.Substring(1, 8);
            if (stateTag != "" && stateGroups != "FILL")
                stateTag = stateGroups.Substring(1, 8);
            if (countryTag != "" && countryGroups != "FILL")
                countryTag = countryGroups.Substring(1, 8);
            if (subZoneTag != "" && subZoneGroups != "FILL")
                subZoneTag = subZoneGroups.Substring(1, 8);
            if (zoneTag != "" && zoneGroups != "FILL")
                zoneTag = zoneGroups.Substring(1, 8);
            if (defaultDistributorTag != "" && defaultDistributorGroups != "FILL")
                defaultDistributorTag = defaultDistributorGroups.Substring(1, 8);
            if (firmTag != "" && firmGroups != "FILL")
                firmTag = firmGroups.Substring(1, 8);
            // Division ids take priority over the item-group-only filter. With item groups as
            // well, the item must be in the chosen sub-groups and in the chosen divisions. The
            // branch then writes "FILL" into divisionIds so later passes skip it.
            if (divisionIds != "" && divisionIds != "FILL")
            {
                itemFilter = " and PItem.ItemId in (select itemid from ItemDetails where ";
                if (itemGroups != "")
                {
                    // Both id lists lose their trailing ", ". With itemDetailIds "4, 9, " and
                    // divisionIds "2, " the result reads "... SubGroupId in (4, 9)) and ITemid in
                    // (select itemid from BRANCHDIVISIONITEM where ... DivisionId in (2))".
                    string[] parts = new string[6]{ itemFilter, " ItemDetails.SubGroupId in (", itemDetailIds.Substring(0, itemDetailIds.ToString().Length - 2), ")) and ITemid in (select itemid from BRANCHDIVISIONITEM where  BRANCHDIVISIONITEM.DivisionId in (", divisionIds.Substring(0, divisionIds.ToString().Length - 2), "))" };
                    itemFilter = string.Concat(parts);
                    divisionIds = "FILL";
                }
                else
                {
                    itemFilter = " and PItem.ItemId in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in (" + divisionIds.Substring(0, divisionIds.ToString().Length - 2) + "))";
                    divisionIds = "FILL";
                }
            }
            else if (itemGroups != "" && itemGroups != "FILL")
            {
                // += keeps anything already in itemFilter for this pass. Setting itemGroups to
                // "FILL" stops a rebuild until another item-detail group appends to it, which
                // breaks the exact FILL match and rebuilds the filter from that group's ids.
                itemFilter += " and PItem.ItemId in (select itemid from ItemDetails where ";
                itemFilter = itemFilter + " ItemDetails.SubGroupId in (" + itemDetailIds.Substring(0, itemDetailIds.ToString().Length - 2) + "))";
                itemGroups = "FILL";
            }
            if (customerTag == "CUSTAREA" && customerGroups != "FILL")
            {
                // Remove(1, 4) cuts four characters after the first, so "CUSTAREA, " becomes
                // "CAREA, ". That is never empty, so whenever this branch is taken the
                // CustomerDetails sub-group filter is written.
                customerGroups = customerGroups.Remove(1, 4);
                if (customerGroups != "")
                {
                    whereClause += " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                    // customerIds must end with ", " here. Dropping two characters turns "5, 8, "
                    // into "5, 8" for the IN list.
                    whereClause = whereClause + " CustomerDetails.SubGroupId in (" + customerIds.Substring(0, customerIds.ToString().Length - 2) + "))";
                    customerGroups = "FILL";
                }
            }
            if (routeTag == "ROUTE" && routeGroups != "FILL")
            {
                // "ROUTE, " becomes "R, " after the removal, which is not empty. Routes therefore
                // filter PCustomer.RouteId with the route ids minus their trailing ", ".
                routeGroups = routeGroups.Remove(1, 4);
                if (routeGroups != "")
                {
                    whereClause = whereClause + " and PCustomer.RouteId in (" + routeIds.Substring(0, routeIds.ToString().Length - 2) + ")";
                    routeGroups = "FILL";
                }
            }
            // The BranchId filter is chosen only when the distributor-location tags begin with
            // DISTBRANCH. Because distributorLocationIds is shared, any DISTAREA ids collected
            // earlier are part of the same IN list.
            if (distributorBranchTag != "" && distributorBranchTag.Substring(0, 10) == "DISTBRANCH" && distributorLocationGroups != "FILL")
            {
                if (distributorLocationGroups != "")
                {
                    distributorLocationFilter = distributorLocationFilter + " and PDistributor.BranchId in (" + distributorLocationIds.Substring(0, distributorLocationIds.ToString().Length - 2) + ")";
                    distributorLocationGroups = "FILL";
                }
            }
            // CUSTBRANCH filters directly on PCustomer.BranchId. Any other customer grouping not
            // yet marked FILL, including BRANCH, is resolved through CustomerDetails.SubGroupId
            // using the same customerIds list.
            if (customerBranchTag != "" && customerBranchTag.Substring(0, 10) == "CUSTBRANCH" && customerGroups != "FILL")
            {
                if (customerGroups != "")
                {
                    whereClause = whereClause + " and PCustomer.BranchId in (" + customerIds.Substring(0, customerIds.ToString().Length - 2) + ")";
                    customerGroups = "FILL";
                }
            }
            else if (customerGroups != "" && customerGroups != "FILL")
            {
                whereClause += " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                whereClause = whereClause + " CustomerDetails.SubGroupId in (" + customerIds.Substring(0, customerIds.ToString().Length - 2) + "))";
                customerGroups = "FILL";
            }
            if (defaultDistributorTag == "DEFAULTDISTRIBUTOR" && defaultDistributorGroups != "FILL")
            {
                defaultDistributorGroups = defaultDistributorGroups.Remove(1, 4);
                if (defaultDistributorGroups != "")
                {
                    // Default distributor ids are matched through a sub-select on
                    // PCustomer.DefaultDistributorId. The else branch builds the same condition,
                    // so either path gives the same filter once defaultDistributorGroups is
                    // non-empty.
                    defaultDistributorFilter = defaultDistributorFilter + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + defaultDistributorIds.Substring(0, defaultDistributorIds.ToString().Length - 2) + "))";
                    defaultDistributorGroups = "FILL";
                }
            }
            else if (defaultDistributorGroups != "" && defaultDistributorGroups != "FILL")
            {
                defaultDistributorFilter = defaultDistributorFilter + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + defaultDistributorIds.Substring(0, defaultDistributorIds.ToString().Length - 2) + "))";
                defaultDistributorGroups = "FILL";
            }
            if (firmTag == "FIRMNAME" && firmGroups != "FILL")
            {
                firmGroups = firmGroups.Remove(1, 4);
                if (firmGroups != "")
                {
                    // Firm selections filter customers whose GroupFirmId is in the picked ids.
                    // Both branches produce the same condition text.
                    firmFilter = firmFilter + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + firmIds.Substring(0, firmIds.ToString().Length - 2) + "))";
                    firmGroups = "FILL";
                }
            }
            else if (firmGroups != "" && firmGroups != "FILL")
            {
                firmFilter = firmFilter + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + firmIds.Substring(0, firmIds.ToString().Length - 2) + "))";
                firmGroups = "FILL";
            }
            if (distributorTag == "DISTAREA" && distributorLocationGroups != "FILL")
            {
                // "DISTAREA, " becomes "DAREA, " after the removal. The area filter then uses the
                // shared distributorLocationIds against PDistributor.AreaId.
                distributorLocationGroups = distributorLocationGroups.Remove(1, 4);
                if (distributorLocationGroups != "" && distributorLocationGroups != "FILL")
                {
                    distributorLocationFilter = distributorLocationFilter + " and PDistributor.AreaId in (" + distributorLocationIds.Substring(0, distributorLocationIds.ToString().Length - 2) + ")";
                    distributorLocationGroups = "FILL";
                }
            }
            else if (distributorLocationGroups != "" && distributorLocationGroups != "FILL" && distributorLocationGroups != "" && distributorLocationGroups != "FILL")
            {
                // Distributor-location groups that are neither DISTBRANCH nor DISTAREA put both
                // the group tags and the ids into DistributorDetails conditions. Both strings lose
                // their trailing ", ".
                string[] parts = new string[6]{ distributorLocationFilter, " DistributorDetails.GroupId in (", distributorLocationGroups.Substring(0, distributorLocationGroups.ToString().Length - 2), ") and DistributorDetails.SubGroupId in (", distributorLocationIds.Substring(0, distributorLocationIds.ToString().Length - 2), "))" };
                distributorLocationFilter = string.Concat(parts);
                distributorLocationGroups = "FILL";
            }
            if (cityTag == "CITY" && cityGroups != "FILL")
            {
                cityGroups = cityGroups.Remove(1, 4);
                if (cityGroups != "" && cityGroups != "FILL")
                {
                    cityFilter = cityFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + cityGroups.Substring(0, cityGroups.ToString().Length - 2) + "))";
                    cityGroups = "FILL";
                }
            }
            else if (cityGroups != "" && cityGroups != "FILL")
            {
                // Geographic filters resolve customers through vw_CustomerAreaTree. Each level
                // (CITYID, DISTRICTID, STATEID, COUNTRYID, SUBZONEID, ZONEID) matches against its
                // own id list with the trailing ", " removed.
                cityFilter = cityFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + cityIds.Substring(0, cityIds.ToString().Length - 2) + "))";
                cityGroups = "FILL";
            }
            if (districtTag == "DISTRICT" && districtGroups != "FILL")
            {
                districtGroups = districtGroups.Remove(1, 4);
                if (districtGroups != "" && districtGroups != "FILL")
                {
                    districtFilter = districtFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + districtIds.Substring(0, districtIds.ToString().Length - 2) + "))";
                    districtGroups = "FILL";
                }
            }
            else if (districtGroups != "" && districtGroups != "FILL")
            {
                // District selections are matched on DISTRICTID in vw_CustomerAreaTree and the
                // district groups are then marked FILL.
                districtFilter = districtFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + districtIds.Substring(0, districtIds.ToString().Length - 2) + "))";
                districtGroups = "FILL";
            }
            if (stateTag == "STATE" && stateGroups != "FILL")
            {
                stateGroups = stateGroups.Remove(1, 4);
                if (stateGroups != "" && stateGroups != "FILL")
                {
                    stateFilter = stateFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + stateIds.Substring(0, stateIds.ToString().Length - 2) + "))";
                    stateGroups = "FILL";
                }
            }
            else if (stateGroups != "" && stateGroups != "FILL")
            {
                // State ids follow the same pattern against STATEID in the area-tree view.
                stateFilter = stateFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + stateIds.Substring(0, stateIds.ToString().Length - 2) + "))";
                stateGroups = "FILL";
            }
            if (countryTag == "COUNTRY" && countryGroups != "FILL")
            {
                countryGroups = countryGroups.Remove(1, 4);
                if (countryGroups != "" && countryGroups != "FILL")
                {
                    countryFilter = countryFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + countryIds.Substring(0, countryIds.ToString().Length - 2) + "))";
                    countryGroups = "FILL";
                }
            }
            else if (countryGroups != "" && countryGroups != "FILL")
            {
                // Country ids follow the same pattern against COUNTRYID.
                countryFilter = countryFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + countryIds.Substring(0, countryIds.ToString().Length - 2) + "))";
                countryGroups = "FILL";
            }
            if (subZoneTag == "SUBZONE" && subZoneGroups != "FILL")
            {
                subZoneGroups = subZoneGroups.Remove(1, 4);
                if (subZoneGroups != "" && subZoneGroups != "FILL")
                {
                    subZoneFilter = subZoneFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + subZoneIds.Substring(0, subZoneIds.ToString().Length - 2) + "))";
                    subZoneGroups = "FILL";
                }
            }
            else if (subZoneGroups != "" && subZoneGroups != "FILL")
            {
                // Sub-zone ids follow the same pattern against SUBZONEID.
                subZoneFilter = subZoneFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + subZoneIds.Substring(0, subZoneIds.ToString().Length - 2) + "))";
                subZoneGroups = "FILL";
            }
            if (zoneTag == "ZONE" && zoneGroups != "FILL")
            {
                zoneGroups = zoneGroups.Remove(1, 4);
                if (zoneGroups != "" && zoneGroups != "FILL")
                {
                    zoneFilter = zoneFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + zoneIds.Substring(0, zoneIds.ToString().Length - 2) + "))";
                    zoneGroups = "FILL";
                }
            }
            else if (zoneGroups != "" && zoneGroups != "FILL")
            {
                // zoneIds already carries quoted, zero-padded values, so removing the final ", "
                // leaves a list such as "''000000000000042''" for the ZONEID IN list.
                zoneFilter = zoneFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + zoneIds.Substring(0, zoneIds.ToString().Length - 2) + "))";
                zoneGroups = "FILL";
            }
            if (itemIds != "" && itemIds != "FILL")
            {
                // Picked items restrict PItem.itemid directly. This condition is added alongside
                // any sub-group or division filter in itemFilter.
                itemIdFilter = " and PItem.itemid in (" + itemIds.Substring(0, itemIds.ToString().Length - 2) + ")";
                itemIds = "FILL";
            }
            if (distributorGroups != "" && distributorGroups != "FILL")
            {
                // The outletsOf flag chooses the column. The same distributorIds list, which may
                // hold both DISTRIBUTOR and OUTLETSOF ids, is used either way.
                if (outletsOf)
                    distributorIdFilter = " and PDistributor.OutletsOf in (" + distributorIds.Substring(0, distributorIds.ToString().Length - 2) + ")";
                else
                    distributorIdFilter = " and PDistributor.DistributorID in (" + distributorIds.Substring(0, distributorIds.ToString().Length - 2) + ")";
                distributorGroups = "FILL";
            }
            if (distributorGroupTags != "" && distributorGroupTags != "FILL")
            {
                // Distributor group ids filter PDistributor.DistributorGroupID once any
                // DISTRIBUTORGROUP tag was recorded.
                distributorGroupFilter = " and PDistributor.DistributorGroupID in (" + distributorGroupIds.Substring(0, distributorGroupIds.ToString().Length - 2) + ")";
                distributorGroupTags = "FILL";
            }
            if (distributorTypeGroups != "" && distributorTypeGroups != "FILL")
            {
                // Distributor type ids filter PDistributor.DistributorTypeid once any
                // DISTRIBUTORTYPE tag was recorded.
                distributorTypeFilter = " and PDistributor.DistributorTypeid in (" + distributorTypeIds.Substring(0, distributorTypeIds.ToString().Length - 2) + ")";
                distributorTypeGroups = "FILL";
            }
            if (partyIds != "" && partyIds != "FILL")
            {
                // Party ids are customer ids and restrict PCustomer.CustomerId directly.
                partyFilter = " and PCustomer.CustomerId in (" + partyIds.Substring(0, partyIds.ToString().Length - 2) + ")";
                partyIds = "FILL";
            }
            if (gstNumbers != "" && gstNumbers != "FILL")
            {
                // The GST list is already made of quoted literals, so only the trailing ", " is
                // removed before it goes into the IN list.
                gstFilter = " and PCustomer.GSTNumber in (" + gstNumbers.Substring(0, gstNumbers.ToString().Length - 2) + ")";
                gstNumbers = "FILL";
            }
            if (salesmanGroups != "" && salesmanGroups != "FILL")
            {
                // Salesman ids end with a bare comma, so one character is dropped. "7,9," becomes
                // "7,9" and is stored in Session["UId"], not in whereClause.
                userIds = userIds.Substring(0, userIds.Length - 1);
                this.Session["UId"] = userIds;
                salesmanGroups = "FILL";
            }
            if (managerGroups != "" && managerGroups != "FILL")
            {
                // Manager ids are joined to any salesman ids with a comma. Salesman "7,9" and
                // managers "3," give "7,9,3". When no salesman was picked the manager list stands
                // alone.
                userIds = userIds.Length <= 0 ? managerIds.Substring(0, managerIds.Length - 1) : userIds + "," + managerIds.Substring(0, managerIds.Length - 1);
                this.Session["UId"] = userIds;
                managerGroups = "FILL";
            }
            if (uomIds != "")
            {
                // Trim removes the final space, so "2, 5, " becomes "2, 5," and dropping one more
                // character gives "2, 5". The same trim-then-cut step is used for dealer codes,
                // ERP codes, aliases, years, months, days and company ids.
                uomIds = uomIds.Trim();
                uomFilter = " and Pitem.ReportingUOMID in(" + uomIds.Substring(0, uomIds.Length - 1) + ")";
            }
            if (dealerCodes != "")
            {
                dealerCodes = dealerCodes.Trim();
                // Dealer codes are placed unquoted into the Pdistributor.ERPCODE IN list exactly
                // as they came from the selection rows.
                erpCodeFilter = " and Pdistributor.ERPCODE in(" + dealerCodes.Substring(0, dealerCodes.Length - 1) + ")";
            }
            if (reportingErpCodes != "")
            {
                reportingErpCodes = reportingErpCodes.Trim();
                // Reporting ERP codes are placed unquoted into the Pdistributor.ReportingERPCODE
                // IN list.
                reportingErpCodeFilter = " and Pdistributor.ReportingERPCODE in(" + reportingErpCodes.Substring(0, reportingErpCodes.Length - 1) + ")";
            }
            if (territoryIds != "" && territoryIds != "FILL")
            {
                territoryIds = territoryIds.Trim();
                // Territories are turned into user ids by a lookup. Puser rows in the chosen
                // territories are cast to int, then to text, and joined with commas in userid
                // order. The result, minus its trailing comma, is added to userIds.
                string territoryQuery = "SELECT SUBSTRING((SELECT cast(cast(userid as int) as varchar) + ',' FROM Puser where Puser.TerritoryId in(" + territoryIds.Substring(0, territoryIds.Length - 1) + ") ORDER BY userid FOR XML PATH('')),0,200000)";
                string territoryUserIds = this.genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], territoryQuery);
                // An empty or null lookup leaves userIds unchanged, but Session["UId"] is still
                // rewritten with the current list.
                if (!string.IsNullOrEmpty(territoryUserIds))
                    userIds = userIds.Length <= 0 ? territoryUserIds.Substring(0, territoryUserIds.Length - 1) : userIds + "," + territoryUserIds.Substring(0, territoryUserIds.Length - 1);
                this.Session["UId"] = userIds;
                territoryIds = "FILL";
            }
            if (designationIds != "" && designationIds != "FILL")
            {
                designationIds = designationIds.Trim();
                // Designations are resolved the same way as territories, through
                // Puser.DesignationId, and the resulting user ids are added to the shared userIds
                // list.
                string designationQuery = "SELECT SUBSTRING((SELECT cast(cast(userid as int) as varchar) + ',' FROM Puser where Puser.DesignationId in(" + designationIds.Substring(0, designationIds.Length - 1) + ") ORDER BY userid FOR XML PATH('')),0,200000)";
                string designationUserIds = this.genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], designationQuery);
                if (!string.IsNullOrEmpty(designationUserIds))
                    userIds = userIds.Length <= 0 ? designationUserIds.Substring(0, designationUserIds.Length - 1) : userIds + "," + designationUserIds.Substring(0, designationUserIds.Length - 1);
                this.Session["UId"] = userIds;
                designationIds = "FILL";
            }
            if (itemAliases != "")
            {
                itemAliases = itemAliases.Trim();
                // The alias list keeps its double quotes. "\"A1\", \"B2\", " becomes "\"A1\",
                // \"B2\"" inside Pitem.ItemAlias IN.
                itemAliasFilter = " and Pitem.ItemAlias in(" + itemAliases.Substring(0, itemAliases.Length - 1) + ")";
            }
            if (years != "")
            {
                years = years.Trim();
                // The first option of ddlInvTP filters on VOUCHERDATE. Any other selected index
                // uses CHALANDATE. Year, month and day conditions are added to dateFilter in that
                // order.
                if (this.ddlInvTP.SelectedIndex == 0)
                    dateFilter = dateFilter + " and YEAR(VOUCHERDATE) in (" + years.Substring(0, years.Length - 1) + ")";
                else
                    dateFilter = dateFilter + " and YEAR(CHALANDATE) in (" + years.Substring(0, years.Length - 1) + ")";
            }
            if (months != "")
            {
                months = months.Trim();
                if (this.ddlInvTP.SelectedIndex == 0)
                    dateFilter = dateFilter + " and MONTH(VOUCHERDATE) in (" + months.Substring(0, months.Length - 1) + ")";
                else
                    dateFilter = dateFilter + " and MONTH(CHALANDATE) in (" + months.Substring(0, months.Length - 1) + ")";
            }
            if (days != "")
            {
                days = days.Trim();
                if (this.ddlInvTP.SelectedIndex == 0)
                    dateFilter = dateFilter + " and DAY(VOUCHERDATE) in (" + days.Substring(0, days.Length - 1) + ")";
                else
                    dateFilter = dateFilter + " and DAY(CHALANDATE) in (" + days.Substring(0, days.Length - 1) + ")";
            }
            if (companyIds != "")
            {
                companyIds = companyIds.Trim();
                // Company ids are added to itemFilter as a PITEM.COMPANYID condition, so they join
                // whereClause together with the item conditions.
                itemFilter = itemFilter + " and PITEM.COMPANYID in (" + companyIds.Substring(0, companyIds.Length - 1) + ")";
            }
            if (levelFilters.Count > 0)
            {
                foreach (KeyValuePair<string, string> levelFilter in levelFilters)
                {
                    // Each level key becomes a column name by appending "ID". Key "SEGMENT" with
                    // value "3,7" produces " and Pitem.SEGMENTID in(3,7)".
                    string[] parts = new string[5]{ " and Pitem.", levelFilter.Key, "ID in(", levelFilter.Value, ")" };
                    productLevelFilter = string.Concat(parts);
                }
            }
            // The surgeon filter is built only while chkAdditionalDetails is checked. Without the
            // checkbox the surgeon selections still reach the summary text but do not filter
            // anything.
            if (surgeonGroups != "" && surgeonGroups != "FILL" && this.chkAdditionalDetails.Checked)
            {
                // Splitting "4, 9, " on commas gives "4", " 9" and " ". The loop stops before the
                // last piece, builds "4, 9,", and the cut below gives " and SurgeonMaster.Id in
                // (4, 9)".
                string[] surgeonIdParts = surgeonIds.Split(',');
                surgeonFilter = " and SurgeonMaster.Id in (";
                for (int surgeonIndex = 0; surgeonIndex < surgeonIdParts.Length - 1; ++surgeonIndex)
                    surgeonFilter = surgeonFilter + surgeonIdParts[surgeonIndex].ToString() + ",";
                surgeonFilter = surgeonFilter.Substring(0, surgeonFilter.Length - 1) + ")";
                surgeonGroups = "FILL";
            }
            // Conditions are appended in this fixed order on every pass, so a filter that is not
            // cleared below is appended again on later passes.
            whereClause = whereClause + itemFilter + distributorIdFilter + itemIdFilter + partyFilter + distributorLocationFilter + defaultDistributorFilter + distributorGroupFilter + blankFilter1 + cityFilter + countryFilter + stateFilter + subZoneFilter + zoneFilter + districtFilter + firmFilter + blankFilter2 + uomFilter + surgeonFilter + productLevelFilter + erpCodeFilter + reportingErpCodeFilter + blankFilter3 + blankFilter4 + itemAliasFilter + dateFilter + distributorTypeFilter + gstFilter;
            // Clearing these filters after they are appended stops the next pass from adding the
            // same conditions to whereClause a second time.
            itemFilter = "";
            distributorIdFilter = "";
            itemIdFilter = "";
            partyFilter = "";
            gstFilter = string.Empty;
            distributorLocationFilter = "";
            defaultDistributorFilter = "";
            distributorGroupFilter = "";
            distributorTypeFilter = string.Empty;
            blankFilter1 = "";
            cityFilter = "";
            countryFilter = "";
            stateFilter = "";
            subZoneFilter = "";
            zoneFilter = districtFilter;
        }
        // The readable summary joins every Criteria string with spaces, whether empty or not. Trim
        // removes the outer padding before the result is stored in Session["Criteria"].
        string criteria = brandCriteria + " " + flavourCriteria + " " + itemSizeCriteria + " " + itemClassCriteria + " " + itemGroupCriteria + " " + itemTypeCriteria + " " + customerBranchCriteria + " " + customerGroupCriteria + " " + customerClassCriteria + " " + divisionCriteria + " " + distributorLocationCriteria + " " + blankCriteria2 + " " + customerAreaCriteria + " " + licenceTypeCriteria + " " + customerSegmentCriteria + " " + customerSubSegmentCriteria + " " + distributorCriteria + " " + distributorGroupCriteria + "  " + itemCriteria + " " + partyCriteria + " " + gstCriteria + " " + salesmanCriteria + " " + countryCriteria + " " + stateCriteria + " " + blankCriteria1 + " " + districtCriteria + " " + subZoneCriteria + " " + zoneCriteria + " " + managerCriteria + " " + firmCriteria + " " + uomCriteria + " " + productLevelCriteria + " " + dealerCodeCriteria + " " + reportingErpCodeCriteria + " " + territoryCriteria + " " + designationCriteria + " " + itemAliasCriteria + " " + itemSubGroupCriteria + " " + yearCriteria + " " + monthCriteria + " " + dayCriteria + " " + companyCriteria;
        this.Session["Criteria"] = criteria.Trim();
        // "3,8," becomes "3,8". With no AREA rows areaIds is "" and the out value is string.Empty.
        // A single character, which cannot come from the code above, would also give string.Empty.
        if (areaIds.Length > 1)
            AreaFilterIds = areaIds.Substring(0, areaIds.Length - 1);
        else
            AreaFilterIds = string.Empty;
        // The returned text is made only of " and ..." conditions, or "" when nothing was
        // selected, so it can be added after an existing WHERE condition.
        return whereClause;
    }
}
