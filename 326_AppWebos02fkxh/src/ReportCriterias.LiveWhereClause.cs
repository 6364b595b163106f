/*
 * Turns the report criteria stored in Session["grpList"] (rows tagged by a group ID) into SQL
 * filter text and a readable caption. getWhereClauseFromCriteriaLive walks the distinct group IDs
 * in ascending order. For each group it pulls that group's rows sorted by name and appends quoted
 * IDs, tag text and "Label: value" captions to local accumulators. At the end of every pass,
 * filled accumulators not yet marked "FILL" become " and ..." fragments, which are added to the
 * running condition; the accumulators are then set to "FILL". User picks go to Session["UId"],
 * captions go to Session["Criteria"], and the condition is returned.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

public partial class ReportCriterias : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Returns criteriaCondition. It is built only from fragments that start with " and", or is
    /// empty when no group yields one, so the caller can only place it after an existing WHERE
    /// condition. Besides the return value, the method writes the page fields newDataTable,
    /// dataTable and dtCr from session. It reads the controls ddlInvTP and chkAdditionalDetails and
    /// queries through genObj. It stores Session["ColNo"], Session["ErrorPosition"], Session["UId"]
    /// and Session["Criteria"]. Column 1 of most criteria rows must contain a colon, or Substring
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public string getWhereClauseFromCriteriaLive()
    {
        // Each ...Where string holds one category's SQL fragment for the current pass; all of them
        // are concatenated onto criteriaCondition at the bottom of the loop body.
        // criteriaCondition itself is never cleared inside the loop, so it grows across every
        // group pass.
        string itemWhere = "";
        string criteriaCondition = "";
        string defaultDistributorWhere = "";
        string firmWhere = "";
        string distributorAreaWhere = "";
        string areaWhere = "";
        string cityWhere = "";
        string districtWhere = "";
        string stateWhere = "";
        string countryWhere = "";
        string subZoneWhere = "";
        string zoneWhere = "";
        // The ...Key strings hold a fixed-length slice of a tag list, taken just after its opening
        // quote, and are compared with group names to decide which SQL shape a shared tag list
        // gets.
        string routeKey = "";
        string customerKey = "";
        string distributorAreaKey = "";
        string customerBranchKey = "";
        string distributorBranchKey = "";
        string areaKey = "";
        string cityKey = "";
        string districtKey = "";
        string stateKey = "";
        string countryKey = "";
        string subZoneKey = "";
        string zoneKey = "";
        string defaultDistributorKey = "";
        string firmKey = "";
        string distributorGroupWhere = "";
        string surgeonWhere = "";
        string uomWhere = "";
        string erpCodeWhere = "";
        string itemAliasWhere = "";
        // productLevelWhere and productLevelText serve the groups named in the
        // ProductLevelSequence table rather than the fixed group names tested in the if-chain.
        string productLevelWhere = string.Empty;
        string productLevelText = string.Empty;
        // PackNameLB is reused by almost every block to hold the caption label: the part of the
        // current row's name before its first colon.
        string PackNameLB = string.Empty;

        // Both fields start as the same session table. dataTable is narrowed below to one row per
        // distinct GroupID. newDataTable keeps every row, so each category block can Select its
        // own group's rows from it.
        newDataTable = (DataTable)Session["grpList"];
        dataTable = (DataTable)Session["grpList"];
        dtCr = (DataTable)Session["dtCra"];

        // The ...Ids accumulators collect column 2 of each row wrapped in double quotes and
        // followed by ", ". The ...Tags accumulators collect column 0 in the same form. The
        // ...Text accumulators collect the display captions. For example, IDs 5 then 7 give
        // "\"5\", \"7\", ", and the translation step later strips the trailing ", ".
        string distributorAreaIds = "";
        string distributorAreaTags = "";
        string areaIds = "";
        string areaTags = "";
        string areaText = "";
        string cityIds = "";
        string cityTags = "";
        string cityText = "";
        string districtIds = "";
        string districtTags = "";
        string districtText = "";
        string stateIds = "";
        string stateTags = "";
        string stateText = "";
        string countryIds = "";
        string countryTags = "";
        string countryText = "";
        string subZoneIds = "";
        string subZoneTags = "";
        string subZoneText = "";
        string zoneIds = "";
        string zoneTags = "";
        string zoneText = "";
        // customerTags and customerIds are shared by many customer groups (CUSTBRANCH, BRANCH,
        // CUSTAREA, CUSTOMERGROUP, LICENCETYPE, CUSTOMERCLASS, the segment groups, CUSTOMERCLASS2
        // and OCTROIZONE). Each of those blocks resets customerIds first, so the fragment built
        // after a pass holds only that pass's IDs.
        string customerTags = "";
        string routeTags = "";
        // itemTags and itemIds are shared by the item attribute groups from BRAND through
        // ITEMSUBGROUP. selectedItemIds and itemRowTags belong to the ITEM group alone.
        string itemTags = "";
        string customerIds = "";
        string routeIds = "";
        string itemIds = "";
        string divisionIds = "";
        string distributorTags = "";
        string salesmanTags = "";
        // userIds is the one ID list kept unquoted: SALESMAN appends "12," style entries,
        // MANAGER's list and the user IDs found by territory or designation are merged into it,
        // and the result is stored in Session["UId"].
        string userIds = "";
        string defaultDistributorIds = "";
        string firmIds = "";
        string brandText = "";
        string flavourText = "";
        string itemSizeText = "";
        string itemTypeText = "";
        string itemClassText = "";
        string itemGroupText = "";
        string itemText = "";
        string selectedItemIds = "";
        string itemRowTags = "";
        string itemIdWhere = "";
        // dateWhere collects YEAR, MONTH and DAY tests against either VOUCHERDATE or CHALANDATE,
        // chosen from ddlInvTP below.
        string dateWhere = "";
        string customerBranchText = "";
        string customerGroupText = "";
        string customerClassText = "";
        string routeText = "";
        string divisionText = "";
        string distributorAreaText = "";
        string customerAreaText = "";
        string licenceTypeText = "";
        string distributorWhere = "";
        string salesmanText = "";
        string distributorText = "";
        string distributorIds = "";
        string defaultDistributorText = "";
        string firmText = "";
        string distributorGroupIds = "";
        string distributorGroupText = "";
        string distributorGroupTags = "";
        string customerSubSegmentText = "";
        string customerSegmentText = "";
        string partyIds = "";
        string partyTags = "";
        string partyText = "";
        string partyWhere = "";
        string defaultDistributorTags = "";
        string firmTags = "";
        string managerTags = "";
        string managerText = "";
        string managerIds = "";
        string surgeonTags = "";
        string surgeonText = "";
        string surgeonIds = "";
        string uomText = "";
        string uomIds = "";
        string dealerCodeText = "";
        string dealerCodes = "";
        string itemAliasText = "";
        string itemAliases = "";
        string yearText = "";
        string years = "";
        string monthText = "";
        string months = "";
        string dayText = "";
        string days = "";
        string companyText = string.Empty;
        string companyIds = string.Empty;
        string itemSubGroupText = "";
        string reportingErpCodeText = string.Empty;
        string reportingErpCodes = string.Empty;
        string reportingErpCodeWhere = string.Empty;
        string distributorTypeIds = string.Empty;
        string distributorTypeText = string.Empty;
        string distributorTypeTags = string.Empty;
        string distributorTypeWhere = string.Empty;
        string territoryText = string.Empty;
        string territoryIds = string.Empty;
        string designationText = string.Empty;
        string designationIds = string.Empty;
        string gstText = string.Empty;
        string gstNumbers = string.Empty;
        string gstWhere = string.Empty;

        // Starting as an empty array means that when Session["grpList"] is null the loop body
        // never runs. The method then returns an empty string and sets Session["Criteria"] to the
        // trimmed run of separator spaces, which is empty.
        DataRow[] criteriaGroups = new DataRow[0];
        Session["ColNo"] = 0;
        // dictLevelCriteria maps column 0 of each product-level row to a comma list of quoted IDs,
        // e.g. "\"3\",\"4\"". It is cleared at the top of every pass, so it only ever describes
        // the current group.
        Dictionary<string, string> dictLevelCriteria = new Dictionary<string, string>();
        string lstValues = "";
        // key only receives the out value of TryGetValue; the existing list is read again through
        // the indexer on the next line.
        string key = "";
        string[] groupColumns = new string[] { "GroupID" };
        // outletFlag switches the distributor fragment from DistributorID to OutletsOf once an
        // OUTLETSOF group has been seen. Nothing resets it, so it stays true for the rest of the
        // call.
        bool outletFlag = false;
        getOrderList();
        if (dataTable != null)
        {
            // ToTable(true, ...) keeps distinct values of the listed column only. Rows BRAND,
            // BRAND, CITY therefore become the two rows BRAND and CITY, and each group gets one
            // pass even when it has many picked values.
            dataTable = dataTable.DefaultView.ToTable(true, groupColumns);
            // Passes run in GroupID order. Because fragments are appended pass by pass and shared
            // accumulators keep what earlier groups wrote, this order decides both the fragment
            // order and which group's caption label leads a shared caption string.
            criteriaGroups = dataTable.Select(null, "GroupID ASC");
        }
        // GetUpperBound(0) is Length - 1, so the loop visits every group. An empty array gives -1
        // and no pass runs.
        for (int i = 0; i <= criteriaGroups.GetUpperBound(0); i++)
        {
            dictLevelCriteria.Clear();
            // Session["ErrorPosition"] is overwritten before each section, so after an exception
            // it names the last section entered.
            Session["ErrorPosition"] = "Before BRAND";
            // The distinct table has only the GroupID column, so index 0 is the group ID. Each
            // following if compares it with one literal group name, and an unmatched name only
            // reaches the product-level check.
            if (criteriaGroups[i][0].ToString() == "BRAND")
            {
                // Clearing itemIds keeps an earlier item group's IDs out of this pass's SubGroupId
                // list.
                itemIds = "";
                // Sorting by Name fixes the order in which IDs and captions are appended, so the
                // caption lists values alphabetically within the group.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'BRAND'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    // Keeps the label before the first colon: "Brand: Alpha" gives "Brand". A name
                    // with no colon makes IndexOf return -1, and Substring(0, -1) throws
                    // ArgumentOutOfRangeException, which aborts the whole method.
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    itemIds = itemIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    // The quoted search finds "\"BRAND\"" at index 0 only when the tag list starts
                    // with it. The first row (list empty, index -1) appends "\"BRAND\", ". Later
                    // rows then see index 0 and add nothing more, so the list holds the group name
                    // once.
                    int flg = itemTags.IndexOf("\"BRAND\"");
                    if (flg != 0)
                    {
                        itemTags = itemTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    // The caption label is written once. The first row finds no "Brand: " at
                    // position 0 and appends the full name. Later rows find it there and append
                    // only the value after the label. Rows "Brand: A" and "Brand: B" give "Brand:
                    // A, B, ".
                    int flg1 = brandText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        brandText = brandText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        brandText = brandText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before FLAVOUR";
            if (criteriaGroups[i][0].ToString() == "FLAVOUR")
            {
                // Same shape as BRAND, but filling the flavour caption; itemIds is cleared again
                // so only FLAVOUR's IDs feed the SubGroupId list built after this pass.
                itemIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    itemIds = itemIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    // Like BRAND, the quoted search stops further tag appends once the list begins
                    // with "\"FLAVOUR\"".
                    int flg = itemTags.IndexOf("\"FLAVOUR\"");
                    if (flg != 0)
                    {
                        itemTags = itemTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = flavourText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        flavourText = flavourText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        flavourText = flavourText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMSIZE";
            if (criteriaGroups[i][0].ToString() == "ITEMSIZE")
            {
                // ITEMSIZE shares itemIds and itemTags with the other item attribute groups and
                // keeps its own caption in itemSizeText.
                itemIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    itemIds = itemIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    // The unquoted search cannot return 0 on a list that begins with a quote mark.
                    // Each row therefore appends its tag, and only non-emptiness of itemTags
                    // matters to the translation step.
                    int flg = itemTags.IndexOf("ITEMSIZE");
                    if (flg != 0)
                    {
                        itemTags = itemTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = itemSizeText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        itemSizeText = itemSizeText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        itemSizeText = itemSizeText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMCLASS";
            if (criteriaGroups[i][0].ToString() == "ITEMCLASS")
            {
                // ITEMCLASS follows the same pattern, with its caption in itemClassText and the
                // same unquoted tag search as ITEMSIZE.
                itemIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    itemIds = itemIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = itemTags.IndexOf("ITEMCLASS");
                    if (flg != 0)
                    {
                        itemTags = itemTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = itemClassText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        itemClassText = itemClassText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        itemClassText = itemClassText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMTYPE";
            if (criteriaGroups[i][0].ToString() == "ITEMTYPE")
            {
                // ITEMTYPE follows the same pattern, with its caption in itemTypeText.
                itemIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    itemIds = itemIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = itemTags.IndexOf("ITEMTYPE");
                    if (flg != 0)
                    {
                        itemTags = itemTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = itemTypeText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        itemTypeText = itemTypeText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        itemTypeText = itemTypeText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMGROUP";
            if (criteriaGroups[i][0].ToString() == "ITEMGROUP")
            {
                // ITEMGROUP follows the same pattern, with its caption in itemGroupText.
                itemIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    itemIds = itemIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = itemTags.IndexOf("ITEMGROUP");
                    if (flg != 0)
                    {
                        itemTags = itemTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = itemGroupText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        itemGroupText = itemGroupText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        itemGroupText = itemGroupText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMSUBGROUP";
            if (criteriaGroups[i][0].ToString() == "ITEMSUBGROUP")
            {
                // Unlike the other blocks, ITEMSUBGROUP does not extract a label. A name without a
                // colon therefore does not throw here.
                itemIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    itemIds = itemIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = itemTags.IndexOf("ITEMSUBGROUP");
                    if (flg != 0)
                    {
                        itemTags = itemTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    // The caption test uses the literal "ITEMSUBGROUP: " rather than a label from
                    // the row. A name is shortened only when the caption text already starts with
                    // that literal; otherwise each name is appended in full.
                    int flg1 = itemSubGroupText.IndexOf("ITEMSUBGROUP" + ": ");
                    if (flg1 != 0)
                    {
                        itemSubGroupText = itemSubGroupText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        itemSubGroupText = itemSubGroupText + dtrs3[k][1].ToString().Replace("ITEMSUBGROUP" + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTBRANCH";
            if (criteriaGroups[i][0].ToString() == "DISTBRANCH")
            {
                // DISTBRANCH does not clear distributorAreaIds. IDs from a DISTAREA group
                // processed earlier therefore stay in the list and are included in the BranchId
                // fragment built after this pass.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DISTBRANCH'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    distributorAreaIds = distributorAreaIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    // The tag list starts with a quote, so "DISTBRANCH" is found at index 1 at
                    // best and each row appends. The translation step reads characters 1 to 10 of
                    // this list to recognise "DISTBRANCH".
                    int flg = distributorAreaTags.IndexOf("DISTBRANCH");
                    if (flg != 0)
                    {
                        distributorAreaTags = distributorAreaTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = distributorAreaText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        distributorAreaText = distributorAreaText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        distributorAreaText = distributorAreaText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTBRANCH";
            if (criteriaGroups[i][0].ToString() == "CUSTBRANCH")
            {
                // CUSTBRANCH clears customerIds so the BranchId fragment built after this pass
                // uses only its own IDs.
                customerIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'CUSTBRANCH'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    customerIds = customerIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = customerTags.IndexOf("CUSTBRANCH");
                    if (flg != 0)
                    {
                        customerTags = customerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = customerBranchText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        customerBranchText = customerBranchText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        customerBranchText = customerBranchText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before BRANCH";
            if (criteriaGroups[i][0].ToString() == "BRANCH")
            {
                // BRANCH shares customerIds, customerTags and customerBranchText with CUSTBRANCH.
                // If CUSTBRANCH already wrote a different label at the start of the caption, each
                // BRANCH name is appended with its own label.
                customerIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'BRANCH'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    customerIds = customerIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = customerTags.IndexOf("BRANCH");
                    if (flg != 0)
                    {
                        customerTags = customerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = customerBranchText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        customerBranchText = customerBranchText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        customerBranchText = customerBranchText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTAREA";
            if (criteriaGroups[i][0].ToString() == "CUSTAREA")
            {
                // CUSTAREA keeps its own caption in customerAreaText. The translation step
                // recognises it from the first eight characters after the opening quote of
                // customerTags.
                customerIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'CUSTAREA'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    customerIds = customerIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = customerTags.IndexOf("CUSTAREA");
                    if (flg != 0)
                    {
                        customerTags = customerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = customerAreaText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        customerAreaText = customerAreaText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        customerAreaText = customerAreaText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTAREA";
            if (criteriaGroups[i][0].ToString() == "DISTAREA")
            {
                // DISTAREA writes into the same distributorArea accumulators as DISTBRANCH. The
                // translation step tells the two apart by the slice of distributorAreaTags after
                // its opening quote.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    distributorAreaIds = distributorAreaIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = distributorAreaTags.IndexOf("DISTAREA");
                    if (flg != 0)
                    {
                        distributorAreaTags = distributorAreaTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = distributorAreaText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        distributorAreaText = distributorAreaText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        distributorAreaText = distributorAreaText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }

            Session["ErrorPosition"] = "Before AREA";
            if (criteriaGroups[i][0].ToString() == "AREA")
            {
                // AREA clears areaIds so the vw_CustomerAreaTree AREAID fragment built after this
                // pass lists only this group's IDs.
                areaIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'AREA'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    if (con.State == ConnectionState.Closed)
                        con.Open();
                    areaIds = areaIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = areaTags.IndexOf("AREA");
                    if (flg != 0)
                    {
                        areaTags = areaTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = areaText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        areaText = areaText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        areaText = areaText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                    if (con.State == ConnectionState.Open)
                        con.Close();
                }
            }
            Session["ErrorPosition"] = "Before CITY";
            if (criteriaGroups[i][0].ToString() == "CITY")
            {
                // CITY does not clear cityIds before appending; each group name gets one pass, so
                // the list is filled once per call.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'CITY'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    cityIds = cityIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = cityTags.IndexOf("CITY");
                    if (flg != 0)
                    {
                        cityTags = cityTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = cityText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        cityText = cityText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        cityText = cityText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTAREA";
            if (criteriaGroups[i][0].ToString() == "DISTAREA")
            {
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    distributorAreaIds = distributorAreaIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = distributorAreaTags.IndexOf("DISTAREA");
                    if (flg != 0)
                    {
                        distributorAreaTags = distributorAreaTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = distributorAreaText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        distributorAreaText = distributorAreaText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        distributorAreaText = distributorAreaText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTRICT";
            if (criteriaGroups[i][0].ToString() == "DISTRICT")
            {
                // DISTRICT's IDs feed a DISTRICTID test on vw_CustomerAreaTree. Its tag list is
                // the one whose slice is taken unconditionally into districtKey below.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DISTRICT'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    districtIds = districtIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = districtTags.IndexOf("DISTRICT");
                    if (flg != 0)
                    {
                        districtTags = districtTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = districtText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        districtText = districtText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        districtText = districtText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before STATE";
            if (criteriaGroups[i][0].ToString() == "STATE")
            {
                // STATE's IDs feed a STATEID test on vw_CustomerAreaTree after this pass.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'STATE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    stateIds = stateIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = stateTags.IndexOf("STATE");
                    if (flg != 0)
                    {
                        stateTags = stateTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = stateText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        stateText = stateText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        stateText = stateText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before COUNTRY";
            if (criteriaGroups[i][0].ToString() == "COUNTRY")
            {
                // COUNTRY's IDs feed a COUNTRYID test on vw_CustomerAreaTree after this pass.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'COUNTRY'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    countryIds = countryIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = countryTags.IndexOf("COUNTRY");
                    if (flg != 0)
                    {
                        countryTags = countryTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = countryText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        countryText = countryText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        countryText = countryText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before SUBZONE";
            if (criteriaGroups[i][0].ToString() == "SUBZONE")
            {
                // SUBZONE's IDs feed a SUBZONEID test on vw_CustomerAreaTree after this pass.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'SUBZONE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    subZoneIds = subZoneIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = subZoneTags.IndexOf("SUBZONE");
                    if (flg != 0)
                    {
                        subZoneTags = subZoneTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = subZoneText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        subZoneText = subZoneText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        subZoneText = subZoneText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ZONE";
            if (criteriaGroups[i][0].ToString() == "ZONE")
            {
                // ZONE's IDs feed a ZONEID test on vw_CustomerAreaTree after this pass. Note that
                // "ZONE" also appears inside "SUBZONE", which matters only to plain substring
                // searches on the tag text.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'ZONE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    zoneIds = zoneIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = zoneTags.IndexOf("ZONE");
                    if (flg != 0)
                    {
                        zoneTags = zoneTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = zoneText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        zoneText = zoneText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        zoneText = zoneText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTOMERGROUP";
            if (criteriaGroups[i][0].ToString() == "CUSTOMERGROUP")
            {
                // CUSTOMERGROUP clears customerIds and falls into the generic
                // CustomerDetails.SubGroupId fragment after this pass, unless the tag slice
                // matches a more specific customer key.
                customerIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    customerIds = customerIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = customerTags.IndexOf("CUSTOMERGROUP");
                    if (flg != 0)
                    {
                        customerTags = customerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = customerGroupText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        customerGroupText = customerGroupText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        customerGroupText = customerGroupText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before LICENCETYPE";
            if (criteriaGroups[i][0].ToString() == "LICENCETYPE")
            {
                // LICENCETYPE is another customer grouping that feeds the shared customer
                // accumulators; its caption stays separate in licenceTypeText.
                customerIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    customerIds = customerIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = customerTags.IndexOf("LICENCETYPE");
                    if (flg != 0)
                    {
                        customerTags = customerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = licenceTypeText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        licenceTypeText = licenceTypeText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        licenceTypeText = licenceTypeText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTOMERCLASS";
            if (criteriaGroups[i][0].ToString() == "CUSTOMERCLASS")
            {
                // CUSTOMERCLASS uses customerClassText, which CUSTOMERCLASS2 writes as well.
                // Whichever runs first in GroupID order sets the label at the start of that
                // caption.
                customerIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    customerIds = customerIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = customerTags.IndexOf("CUSTOMERCLASS");
                    if (flg != 0)
                    {
                        customerTags = customerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = customerClassText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        customerClassText = customerClassText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        customerClassText = customerClassText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
            if (criteriaGroups[i][0].ToString() == "CUSTOMERSEGMENT")
            {
                // CUSTOMERSEGMENT feeds the shared customer accumulators and keeps its caption in
                // customerSegmentText.
                customerIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    customerIds = customerIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = customerTags.IndexOf("CUSTOMERSEGMENT");
                    if (flg != 0)
                    {
                        customerTags = customerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = customerSegmentText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        customerSegmentText = customerSegmentText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        customerSegmentText = customerSegmentText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
            if (criteriaGroups[i][0].ToString() == "CUSTOMERSUBSEGMENT")
            {
                // CUSTOMERSUBSEGMENT feeds the shared customer accumulators and keeps its caption
                // in customerSubSegmentText.
                customerIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    customerIds = customerIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = customerTags.IndexOf("CUSTOMERSUBSEGMENT");
                    if (flg != 0)
                    {
                        customerTags = customerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = customerSubSegmentText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        customerSubSegmentText = customerSubSegmentText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        customerSubSegmentText = customerSubSegmentText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ROUTE";
            if (criteriaGroups[i][0].ToString() == "ROUTE")
            {
                // ROUTE has its own accumulators. The translation step reads five characters after
                // the opening quote ("\"ROUTE\", " gives "ROUTE") and emits a PCustomer.RouteId
                // test.
                routeIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'ROUTE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    routeIds = routeIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = routeTags.IndexOf("ROUTE");
                    if (flg != 0)
                    {
                        routeTags = routeTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = routeText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        routeText = routeText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        routeText = routeText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
            if (criteriaGroups[i][0].ToString() == "CUSTOMERCLASS2")
            {
                // CUSTOMERCLASS2 appends to customerClassText after CUSTOMERCLASS. With
                // CUSTOMERCLASS first, names carrying a different label than the one at the start
                // of the caption are appended with that label intact.
                customerIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    customerIds = customerIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = customerTags.IndexOf("CUSTOMERCLASS2");
                    if (flg != 0)
                    {
                        customerTags = customerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = customerClassText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        customerClassText = customerClassText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        customerClassText = customerClassText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DIVISION";
            //----------------Division starts here----------------
            if (criteriaGroups[i][0].ToString() == "DIVISION")
            {
                // DIVISION keeps no tag list. A non-empty divisionIds alone makes the translation
                // step build a BRANCHDIVISIONITEM fragment, combined with any item subgroup IDs
                // from the same pass.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DIVISION'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    divisionIds = divisionIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    if (divisionText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        divisionText = divisionText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        divisionText = divisionText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTRIBUTOR";
            //----------------Distributor starts here----------------
            if (criteriaGroups[i][0].ToString() == "DISTRIBUTOR")
            {
                // DISTRIBUTOR does not clear distributorIds, and the OUTLETSOF block appends to
                // the same list. The IDs of both groups end up in whichever single distributor
                // fragment is built.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DISTRIBUTOR'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    distributorIds = distributorIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    // This tag search looks for the caption label rather than the group name. A
                    // list that starts with a quote never yields 0, so each row appends its tag.
                    int flg = distributorTags.IndexOf(PackNameLB);
                    if (flg != 0)
                    {
                        distributorTags = distributorTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    if (distributorText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        distributorText = distributorText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        distributorText = distributorText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTRIBUTORGROUP";
            //----------------DistributorGroup starts here----------------
            if (criteriaGroups[i][0].ToString() == "DISTRIBUTORGROUP")
            {
                // DISTRIBUTORGROUP's IDs feed a PDistributor.DistributorGroupID test after this
                // pass.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DISTRIBUTORGROUP'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    distributorGroupIds = distributorGroupIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = distributorGroupTags.IndexOf("DISTRIBUTORGROUP");
                    if (flg != 0)
                    {
                        distributorGroupTags = distributorGroupTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    if (distributorGroupText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        distributorGroupText = distributorGroupText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        distributorGroupText = distributorGroupText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTRIBUTORTYPE";
            //----------------DistributortypeID starts here----------------
            if (criteriaGroups[i][0].ToString() == "DISTRIBUTORTYPE")
            {
                // DISTRIBUTORTYPE's IDs feed a PDistributor.DistributorTypeid test after this
                // pass.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DISTRIBUTORTYPE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    distributorTypeIds = distributorTypeIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = distributorTypeTags.IndexOf("DISTRIBUTORTYPE");
                    if (flg != 0)
                    {
                        distributorTypeTags = distributorTypeTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = distributorTypeText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        distributorTypeText = distributorTypeText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        distributorTypeText = distributorTypeText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DEFAULTDISTRIBUTOR";
            //----------------DefaultDistributor starts here----------------
            if (criteriaGroups[i][0].ToString() == "DEFAULTDISTRIBUTOR")
            {
                // DEFAULTDISTRIBUTOR's IDs feed a subquery that picks customers by
                // DefaultDistributorId.
                defaultDistributorIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DEFAULTDISTRIBUTOR'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    defaultDistributorIds = defaultDistributorIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = defaultDistributorTags.IndexOf("DEFAULTDISTRIBUTOR");
                    if (flg != 0)
                    {
                        defaultDistributorTags = defaultDistributorTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = defaultDistributorText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        defaultDistributorText = defaultDistributorText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        defaultDistributorText = defaultDistributorText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before FIRMNAME";
            //----------------FIRMNAME starts here----------------
            if (criteriaGroups[i][0].ToString() == "FIRMNAME")
            {
                // FIRMNAME's IDs feed a subquery that picks customers by GroupFirmId.
                firmIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'FIRMNAME'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    firmIds = firmIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = firmTags.IndexOf("FIRMNAME");
                    if (flg != 0)
                    {
                        firmTags = firmTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    if (firmText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        firmText = firmText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        firmText = firmText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before SALESMAN";
            //----------------SALESMAN starts here----------------
            if (criteriaGroups[i][0].ToString() == "SALESMAN")
            {
                // SALESMAN IDs are appended bare with a single comma ("12,15,"). After the pass,
                // the trailing comma is cut and the list goes straight into Session["UId"] rather
                // than into SQL text.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'SALESMAN'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    userIds = userIds + dtrs3[k][2] + ",";
                    int flg = salesmanTags.IndexOf("SALESMAN");
                    if (flg != 0)
                    {
                        salesmanTags = salesmanTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = salesmanText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        salesmanText = salesmanText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        salesmanText = salesmanText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before PARTY";
            //----------------PARTY starts here----------------
            if (criteriaGroups[i][0].ToString() == "PARTY")
            {
                // PARTY's IDs become a direct PCustomer.CustomerId list after this pass.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'PARTY'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    partyIds = partyIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = partyTags.IndexOf("PARTY");
                    if (flg != 0)
                    {
                        partyTags = partyTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = partyText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        partyText = partyText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        partyText = partyText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before GSTNumber";
            if (criteriaGroups[i][0].ToString() == "GSTNUMBER")
            {
                // GSTNUMBER uses gstNumbers both as the ID list and as the target of the tag
                // check, so when the check passes the row's column 0 value is appended to the same
                // list.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'GSTNUMBER'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    gstNumbers = gstNumbers + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = gstNumbers.IndexOf("GSTNUMBER");
                    if (flg != 0)
                    {
                        gstNumbers = gstNumbers + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = gstText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        gstText = gstText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        gstText = gstText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEM";
            //----------------Item starts here----------------
            if (criteriaGroups[i][0].ToString() == "ITEM")
            {
                // ITEM picks fill selectedItemIds, which becomes a direct PItem.itemid test after
                // this pass, separate from the attribute-based itemWhere.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'ITEM'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    selectedItemIds = selectedItemIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = itemRowTags.IndexOf("ITEM");
                    if (flg != 0)
                    {
                        itemRowTags = itemRowTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = itemText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        itemText = itemText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        itemText = itemText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before OCTROIZONE";
            if (criteriaGroups[i][0].ToString() == "OCTROIZONE")
            {
                // OCTROIZONE feeds the shared customer accumulators and writes its caption into
                // customerGroupText, the same caption string CUSTOMERGROUP uses.
                customerIds = "";
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    customerIds = customerIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = customerTags.IndexOf("OCTROIZONE");
                    if (flg != 0)
                    {
                        customerTags = customerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = customerGroupText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        customerGroupText = customerGroupText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        customerGroupText = customerGroupText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before MANAGER";
            //----------------MANAGER starts here----------------
            if (criteriaGroups[i][0].ToString() == "MANAGER")
            {
                // MANAGER IDs are bare and comma-terminated like SALESMAN's. They are merged into
                // userIds after this pass rather than used in SQL.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'MANAGER'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    managerIds = managerIds + dtrs3[k][2] + ",";
                    int flg = managerTags.IndexOf("MANAGER");
                    if (flg != 0)
                    {
                        managerTags = managerTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    int flg1 = managerText.IndexOf(PackNameLB + ": ");
                    if (flg1 != 0)
                    {
                        managerText = managerText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        managerText = managerText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before UOM";
            //----------------UOM starts here----------------
            if (criteriaGroups[i][0].ToString() == "UOM")
            {
                // UOM keeps no tag list; a non-empty uomIds alone yields a Pitem.ReportingUOMID
                // test.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'UOM'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    uomIds = uomIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    if (uomText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        uomText = uomText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        uomText = uomText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before SURGEON";
            //----------------SURGEONS starts here----------------
            if (criteriaGroups[i][0].ToString() == "SURGEON")
            {
                // SURGEON's IDs are used only when chkAdditionalDetails is checked. The
                // translation step splits them back apart on commas to rebuild the list.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'SURGEON'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    surgeonIds = surgeonIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = surgeonTags.IndexOf("MANAGER");
                    if (flg != 0)
                    {
                        surgeonTags = surgeonTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    if (surgeonText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        surgeonText = surgeonText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        surgeonText = surgeonText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DEALERCODE";
            //----------------DEALERCODE starts here----------------
            if (criteriaGroups[i][0].ToString() == "DEALERCODE")
            {
                // DEALERCODE's values become a Pdistributor.ERPCODE test; there is no tag list,
                // and the codes are quoted like IDs.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DEALERCODE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    dealerCodes = dealerCodes + "\"" + dtrs3[k][2] + "\"" + ", ";
                    if (dealerCodeText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        dealerCodeText = dealerCodeText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        dealerCodeText = dealerCodeText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DEALERReportingERPCODE";
            if (criteriaGroups[i][0].ToString() == "REPORTINGERPCODE")
            {
                // REPORTINGERPCODE's values become a Pdistributor.ReportingERPCODE test, built the
                // same way as DEALERCODE.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'REPORTINGERPCODE'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    reportingErpCodes = reportingErpCodes + "\"" + dtrs3[k][2] + "\"" + ", ";
                    if (reportingErpCodeText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        reportingErpCodeText = reportingErpCodeText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        reportingErpCodeText = reportingErpCodeText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before Territory Name";
            //----------------TERRITORY starts here----------------
            if (criteriaGroups[i][0].ToString() == "TERRITORY")
            {
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'TERRITORY'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    // Territory IDs are wrapped in single quotes because they are placed inside a
                    // query run through genObj.ReturnScaler to look up matching Puser rows.
                    territoryIds = territoryIds + "'" + dtrs3[k][2] + "'" + ", ";
                    if (territoryText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        territoryText = territoryText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        territoryText = territoryText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before User Designation";
            //----------------Designation starts here----------------
            if (criteriaGroups[i][0].ToString() == "DESIGNATION")
            {
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DESIGNATION'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    // Designation IDs use single quotes for the same Puser lookup, matched on
                    // DesignationId.
                    designationIds = designationIds + "'" + dtrs3[k][2] + "'" + ", ";
                    if (designationText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        designationText = designationText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        designationText = designationText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMALIAS";
            //----------------ItemAlias Starts Here----------------
            if (criteriaGroups[i][0].ToString() == "ITEMALIAS")
            {
                // ITEMALIAS values become a Pitem.ItemAlias test after this pass.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'ITEMALIAS'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    itemAliases = itemAliases + "\"" + dtrs3[k][2] + "\"" + ", ";
                    if (itemAliasText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        itemAliasText = itemAliasText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        itemAliasText = itemAliasText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before YEAR";
            //----------------YEAR starts here----------------
            if (criteriaGroups[i][0].ToString() == "YEAR")
            {
                // YEAR values feed a YEAR(...) test on the voucher or challan date, depending on
                // ddlInvTP.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'YEAR'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    years = years + "\"" + dtrs3[k][2] + "\"" + ", ";
                    if (yearText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        yearText = yearText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        yearText = yearText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before MONTH";
            //----------------MONTH starts here----------------
            if (criteriaGroups[i][0].ToString() == "MONTH")
            {
                // MONTH values feed a MONTH(...) test on the same date column choice.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'MONTH'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    months = months + "\"" + dtrs3[k][2] + "\"" + ", ";
                    if (monthText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        monthText = monthText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        monthText = monthText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DAY";
            //----------------DAY starts here----------------
            if (criteriaGroups[i][0].ToString() == "DAY")
            {
                // DAY values feed a DAY(...) test on the same date column choice.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'DAY'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    days = days + "\"" + dtrs3[k][2] + "\"" + ", ";
                    if (dayText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        dayText = dayText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        dayText = dayText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before COMPANYID";
            //----------------COMPANYID starts here----------------
            if (criteriaGroups[i][0].ToString() == "COMPANYID")
            {
                // COMPANYID values are appended to itemWhere as a PITEM.COMPANYID test rather than
                // getting their own fragment variable.
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'COMPANYID'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    companyIds = companyIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    if (companyText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        companyText = companyText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        companyText = companyText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before OUTLETSOF";
            //----------------OUTLETSOF starts here----------------
            if (criteriaGroups[i][0].ToString() == "OUTLETSOF")
            {
                // Setting the flag before the rows are read means any OUTLETSOF group switches the
                // distributor fragment to OutletsOf, even if a DISTRIBUTOR group filled
                // distributorIds earlier.
                outletFlag = true;
                DataRow[] dtrs3 = newDataTable.Select("GroupID = 'OUTLETSOF'", "Name ASC");
                for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                {
                    PackNameLB = dtrs3[k][1].ToString();
                    PackNameLB = PackNameLB.Substring(0, PackNameLB.IndexOf(":"));
                    distributorIds = distributorIds + "\"" + dtrs3[k][2] + "\"" + ", ";
                    int flg = distributorTags.IndexOf(PackNameLB);
                    if (flg != 0)
                    {
                        distributorTags = distributorTags + "\"" + dtrs3[k][0] + "\"" + ", ";
                    }
                    if (distributorText.IndexOf(PackNameLB + ": ") != 0)
                    {
                        distributorText = distributorText + dtrs3[k][1] + ", ";
                    }
                    else
                    {
                        distributorText = distributorText + dtrs3[k][1].ToString().Replace(PackNameLB + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ProductLevelSequence";
            // This count query and the lookup below run on every pass, whatever the group is.
            // ReturnScaler's result is compared as text, so only the exact string "0" skips the
            // product-level step.
            string ProductLevelVal = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from ProductLevelSequence ");
            if (ProductLevelVal != "0")
            {
                // FOR XML PATH('') concatenates each LevelName with a trailing comma into one
                // string, excluding the ITEM level. SUBSTRING caps it at 4000 characters.
                ProductLevelVal = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM \tProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                if (ProductLevelVal != "")
                {
                    // Drops the last comma and uppercases the names so they can match the
                    // uppercase group IDs. "L1,L2," becomes "L1,L2" and splits into ["L1", "L2"].
                    ProductLevelVal = ProductLevelVal.Substring(0, ProductLevelVal.Length - 1).ToUpper();
                    string[] tlv = ProductLevelVal.Split(',');
                    string ProductLevelName = "";

                    // Array.IndexOf needs an exact, case-sensitive match. That is why the level
                    // names were uppercased above.
                    if (Array.IndexOf(tlv, criteriaGroups[i][0].ToString()) >= 0)
                    {
                        DataRow[] dtrs3 = newDataTable.Select("GroupID = '" + criteriaGroups[i][0].ToString() + "'", "Name ASC");
                        for (int k = 0; k <= dtrs3.GetUpperBound(0); k++)
                        {
                            // Groups IDs by column 0 of each row. Rows (X, 3) then (X, 4) leave
                            // dictLevelCriteria["X"] = "\"3\",\"4\"". The else branch starts a new
                            // entry for an unseen key.
                            if (dictLevelCriteria.TryGetValue(dtrs3[k][0].ToString(), out key))
                            {
                                lstValues = dictLevelCriteria[dtrs3[k][0].ToString()];
                                if (lstValues.Trim() != "")
                                {
                                    lstValues = lstValues + ",\"" + dtrs3[k][2].ToString() + "\"";
                                }
                                else
                                {
                                    lstValues = "\"" + dtrs3[k][2].ToString() + "\"";
                                }
                                dictLevelCriteria[dtrs3[k][0].ToString()] = lstValues;
                            }
                            else
                            {
                                dictLevelCriteria.Add(dtrs3[k][0].ToString(), "\"" + dtrs3[k][2].ToString() + "\"");
                            }

                            ProductLevelName = dtrs3[k][1].ToString();
                            ProductLevelName = ProductLevelName.Substring(0, ProductLevelName.IndexOf(":"));

                            // Unlike the other captions, this one searches for " label: " anywhere
                            // in the text and prefixes each entry with a space. "L: A" then "L: B"
                            // give " L: A, B,".
                            if (productLevelText.IndexOf(" " + ProductLevelName + ": ") < 0)
                            {
                                productLevelText = productLevelText + " " + dtrs3[k][1].ToString() + ",";
                            }
                            else
                            {
                                productLevelText = productLevelText + " " + dtrs3[k][1].ToString().Replace(ProductLevelName + ": ", "") + ",";
                            }
                        }
                    }
                }
            }

            // From here every pass translates whatever accumulators are filled. A list is set to
            // "FILL" once its fragment is built, so later passes skip it unless a later group
            // appends after that word.
            if (routeTags != "" && routeTags != "FILL")
            {
                // A route tag list starts "\"ROUTE\", ", so Substring(1, 5) yields "ROUTE". A list
                // shorter than six characters would make Substring throw.
                routeKey = routeTags.Substring(1, 5);
            }
            if (customerTags != "" && customerTags != "FILL")
            {
                // Takes eight characters after the opening quote. "\"CUSTAREA\", " gives
                // "CUSTAREA", which selects the CUSTAREA fragment below.
                customerKey = customerTags.Substring(1, 8);
            }
            if (distributorAreaTags != "" && distributorAreaTags != "FILL")
            {
                // "\"DISTAREA\", " gives "DISTAREA", which selects the PDistributor.AreaId
                // fragment below.
                distributorAreaKey = distributorAreaTags.Substring(1, 8);
            }
            // The length guard keeps Substring(1, 10) in range. "\"CUSTBRANCH\", " (14 characters)
            // gives "CUSTBRANCH".
            if (customerTags != "" && customerTags != "FILL" && customerTags.Length > 10)
            {
                customerBranchKey = customerTags.Substring(1, 10);
            }
            if (distributorAreaTags != "" && distributorAreaTags != "FILL")
            {
                // "\"DISTBRANCH\", " gives "DISTBRANCH". "\"DISTAREA\", " (12 characters) yields
                // "DISTAREA\",", which does not match.
                distributorBranchKey = distributorAreaTags.Substring(1, 10);
            }
            if (areaKey != "" && areaTags != "FILL")
            {
                areaKey = areaTags.Substring(1, 8);
            }
            if (cityKey != "" && cityTags != "FILL")
            {
                cityKey = cityTags.Substring(1, 8);
            }
            // "\"DISTRICT\", " gives "DISTRICT", which selects the first DISTRICT branch below.
            if (districtTags != "" && districtTags != "FILL")
            {
                districtKey = districtTags.Substring(1, 8);
            }
            if (stateKey != "" && stateTags != "FILL")
            {
                stateKey = stateTags.Substring(1, 8);
            }
            if (countryKey != "" && countryTags != "FILL")
            {
                countryKey = countryTags.Substring(1, 8);
            }
            if (subZoneKey != "" && subZoneTags != "FILL")
            {
                subZoneKey = subZoneTags.Substring(1, 8);
            }
            if (zoneKey != "" && zoneTags != "FILL")
            {
                zoneKey = zoneTags.Substring(1, 8);
            }
            if (defaultDistributorKey != "" && defaultDistributorTags != "FILL")
            {
                defaultDistributorKey = defaultDistributorTags.Substring(1, 8);
            }
            if (firmKey != "" && firmTags != "FILL")
            {
                firmKey = firmTags.Substring(1, 8);
            }
            // Division takes precedence over plain item attributes. When both are present, one
            // fragment tests the item subgroup and the division together, and itemWhere is
            // assigned rather than appended.
            if (divisionIds != "" && divisionIds != "FILL")
            {
                itemWhere = " and PItem.ItemId in (select itemid from ItemDetails where ";
                if (itemTags != "")
                {
                    // itemIds loses its trailing ", " through Length - 2. IDs "\"5\", \"7\", "
                    // become "\"5\", \"7\"" inside SubGroupId in (...). An empty itemIds here
                    // would make Substring throw.
                    itemWhere = itemWhere + " ItemDetails.SubGroupId in (" + itemIds.Substring(0, itemIds.ToString().Length - 2) + ")) and ITemid in (select itemid from BRANCHDIVISIONITEM where  BRANCHDIVISIONITEM.DivisionId in (" + divisionIds.Substring(0, divisionIds.ToString().Length - 2) + "))";
                    divisionIds = "FILL";
                }
                else
                {
                    itemWhere = " and PItem.ItemId in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in (" + divisionIds.Substring(0, divisionIds.ToString().Length - 2) + "))";
                    divisionIds = "FILL";
                }
            }
            else if (itemTags != "" && itemTags != "FILL")
            {
                // Without divisions, item attribute IDs alone become a SubGroupId test on
                // ItemDetails, and itemTags is marked so the same IDs are not emitted again on the
                // next pass.
                itemWhere = itemWhere + " and PItem.ItemId in (select itemid from ItemDetails where ";
                itemWhere = itemWhere + " ItemDetails.SubGroupId in (" + itemIds.Substring(0, itemIds.ToString().Length - 2) + "))";
                itemTags = "FILL";
            }
            if (customerKey == "CUSTAREA" && customerTags != "FILL")
            {
                // Removing four characters at index 1 turns "\"CUSTAREA\", " into "\"AREA\", ".
                // The list stays non-empty, so the fragment below is still built.
                customerTags = customerTags.Remove(1, 4);
                if (customerTags != "")
                {
                    // CUSTAREA IDs are matched through CustomerDetails.SubGroupId, the same shape
                    // as the generic customer fragment further down.
                    criteriaCondition = criteriaCondition + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                    criteriaCondition = criteriaCondition + " CustomerDetails.SubGroupId in (" + customerIds.Substring(0, customerIds.ToString().Length - 2) + "))";
                    customerTags = "FILL";
                }
            }
            if (routeKey == "ROUTE" && routeTags != "FILL")
            {
                // "\"ROUTE\", " becomes "\"E\", " after the removal. It stays non-empty, so the
                // RouteId test is built from routeIds.
                routeTags = routeTags.Remove(1, 4);
                if (routeTags != "")
                {
                    criteriaCondition = criteriaCondition + " and PCustomer.RouteId in (" + routeIds.Substring(0, routeIds.ToString().Length - 2) + ")";
                    routeTags = "FILL";
                }
            }
            // distributorBranchKey is either empty or exactly ten characters long, so Substring(0,
            // 10) stays in range here.
            if (distributorBranchKey != "" && distributorBranchKey.Substring(0, 10) == "DISTBRANCH" && distributorAreaTags != "FILL")
            {
                if (distributorAreaTags != "")
                {
                    distributorAreaWhere = distributorAreaWhere + " and PDistributor.BranchId in (" + distributorAreaIds.Substring(0, distributorAreaIds.ToString().Length - 2) + ")";
                    distributorAreaTags = "FILL";
                }
            }
            // CUSTBRANCH IDs become a direct PCustomer.BranchId test. Any other filled customer
            // list falls to the next branch.
            if (customerBranchKey != "" && customerBranchKey.Substring(0, 10) == "CUSTBRANCH" && customerTags != "FILL")
            {
                if (customerTags != "")
                {
                    criteriaCondition = criteriaCondition + " and PCustomer.BranchId in (" + customerIds.Substring(0, customerIds.ToString().Length - 2) + ")";
                    customerTags = "FILL";
                }
            }
            else if (customerTags != "" && customerTags != "FILL")
            {
                // The generic customer fragment treats customerIds as CustomerDetails.SubGroupId
                // values. It covers BRANCH, CUSTOMERGROUP, LICENCETYPE, CUSTOMERCLASS and the
                // other customer groupings.
                criteriaCondition = criteriaCondition + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                criteriaCondition = criteriaCondition + " CustomerDetails.SubGroupId in (" + customerIds.Substring(0, customerIds.ToString().Length - 2) + "))";
                customerTags = "FILL";
            }
            if (defaultDistributorKey == "DEFAULTDISTRIBUTOR" && defaultDistributorTags != "FILL")
            {
                defaultDistributorTags = defaultDistributorTags.Remove(1, 4);
                if (defaultDistributorTags != "")
                {
                    // Default distributor picks select customers through a PCustomer self-subquery
                    // on DefaultDistributorId.
                    defaultDistributorWhere = defaultDistributorWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + defaultDistributorIds.Substring(0, defaultDistributorIds.ToString().Length - 2) + "))";
                    defaultDistributorTags = "FILL";
                }
            }
            else if (defaultDistributorTags != "" && defaultDistributorTags != "FILL")
            {
                // This branch builds the same subquery as the one above; it is the one reached
                // when the key slice does not read "DEFAULTDISTRIBUTOR".
                defaultDistributorWhere = defaultDistributorWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + defaultDistributorIds.Substring(0, defaultDistributorIds.ToString().Length - 2) + "))";
                defaultDistributorTags = "FILL";
            }
            if (firmKey == "FIRMNAME" && firmTags != "FILL")
            {
                firmTags = firmTags.Remove(1, 4);
                if (firmTags != "")
                {
                    // Firm picks select customers through a PCustomer self-subquery on
                    // GroupFirmId.
                    firmWhere = firmWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + firmIds.Substring(0, firmIds.ToString().Length - 2) + "))";
                    firmTags = "FILL";
                }
            }
            else if (firmTags != "" && firmTags != "FILL")
            {
                // This branch builds the same GroupFirmId subquery when the firm key slice does
                // not read "FIRMNAME".
                firmWhere = firmWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + firmIds.Substring(0, firmIds.ToString().Length - 2) + "))";
                firmTags = "FILL";
            }
            if (distributorAreaKey == "DISTAREA" && distributorAreaTags != "FILL")
            {
                distributorAreaTags = distributorAreaTags.Remove(1, 4);
                if (distributorAreaTags != "" && distributorAreaTags != "FILL")
                {
                    // DISTAREA IDs become a PDistributor.AreaId test. distributorAreaIds may also
                    // hold DISTBRANCH IDs from an earlier pass, because neither block clears it.
                    distributorAreaWhere = distributorAreaWhere + " and PDistributor.AreaId in (" + distributorAreaIds.Substring(0, distributorAreaIds.ToString().Length - 2) + ")";
                    distributorAreaTags = "FILL";
                }
            }
            else if (distributorAreaTags != "" && distributorAreaTags != "FILL")
            {
                distributorAreaWhere = distributorAreaWhere + " DistributorDetails.GroupId in (" + distributorAreaTags.Substring(0, distributorAreaTags.ToString().Length - 2) + ") and DistributorDetails.SubGroupId in (" + distributorAreaIds.Substring(0, distributorAreaIds.ToString().Length - 2) + "))";
                distributorAreaTags = "FILL";
            }
            if (areaKey == "AREA" && areaTags != "FILL")
            {
                areaTags = areaTags.Remove(1, 4);
                if (areaTags != "" && areaTags != "FILL")
                {
                    areaWhere = areaWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in (" + areaIds.Substring(0, areaIds.ToString().Length - 2) + "))";
                    areaTags = "FILL";
                }
            }
            else if (areaTags != "" && areaTags != "FILL")
            {
                // Area picks select customers whose area in vw_CustomerAreaTree matches. The view
                // links each CustomerId to its AREAID, CITYID, DISTRICTID, STATEID, COUNTRYID,
                // SUBZONEID and ZONEID columns.
                areaWhere = areaWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in (" + areaIds.Substring(0, areaIds.ToString().Length - 2) + "))";
                areaTags = "FILL";
            }
            if (cityKey == "CITY" && cityTags != "FILL")
            {
                cityTags = cityTags.Remove(1, 4);
                if (cityTags != "" && cityTags != "FILL")
                {
                    cityWhere = cityWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + cityTags.Substring(0, cityTags.ToString().Length - 2) + "))";
                    cityTags = "FILL";
                }
            }
            else if (cityTags != "" && cityTags != "FILL")
            {
                // City picks select customers through vw_CustomerAreaTree.CITYID, using cityIds
                // with its trailing ", " removed.
                cityWhere = cityWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + cityIds.Substring(0, cityIds.ToString().Length - 2) + "))";
                cityTags = "FILL";
            }
            if (districtKey == "DISTRICT" && districtTags != "FILL")
            {
                districtTags = districtTags.Remove(1, 4);
                if (districtTags != "" && districtTags != "FILL")
                {
                    // The key branch for DISTRICT removes four characters from the tag list and
                    // then tests DISTRICTID with districtIds, the same fragment the else branch
                    // builds.
                    districtWhere = districtWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + districtIds.Substring(0, districtIds.ToString().Length - 2) + "))";
                    districtTags = "FILL";
                }
            }
            else if (districtTags != "" && districtTags != "FILL")
            {
                districtWhere = districtWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + districtIds.Substring(0, districtIds.ToString().Length - 2) + "))";
                districtTags = "FILL";
            }
            if (stateKey == "STATE" && stateTags != "FILL")
            {
                stateTags = stateTags.Remove(1, 4);
                if (stateTags != "" && stateTags != "FILL")
                {
                    stateWhere = stateWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + stateIds.Substring(0, stateIds.ToString().Length - 2) + "))";
                    stateTags = "FILL";
                }
            }
            else if (stateTags != "" && stateTags != "FILL")
            {
                // State picks select customers through vw_CustomerAreaTree.STATEID.
                stateWhere = stateWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + stateIds.Substring(0, stateIds.ToString().Length - 2) + "))";
                stateTags = "FILL";
            }
            if (countryKey == "COUNTRY" && countryTags != "FILL")
            {
                countryTags = countryTags.Remove(1, 4);
                if (countryTags != "" && countryTags != "FILL")
                {
                    countryWhere = countryWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + countryIds.Substring(0, countryIds.ToString().Length - 2) + "))";
                    countryTags = "FILL";
                }
            }
            else if (countryTags != "" && countryTags != "FILL")
            {
                // Country picks select customers through vw_CustomerAreaTree.COUNTRYID.
                countryWhere = countryWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + countryIds.Substring(0, countryIds.ToString().Length - 2) + "))";
                countryTags = "FILL";
            }
            if (subZoneKey == "SUBZONE" && subZoneTags != "FILL")
            {
                subZoneTags = subZoneTags.Remove(1, 4);
                if (subZoneTags != "" && subZoneTags != "FILL")
                {
                    subZoneWhere = subZoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + subZoneIds.Substring(0, subZoneIds.ToString().Length - 2) + "))";
                    subZoneTags = "FILL";
                }
            }
            else if (subZoneTags != "" && subZoneTags != "FILL")
            {
                // Subzone picks select customers through vw_CustomerAreaTree.SUBZONEID.
                subZoneWhere = subZoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + subZoneIds.Substring(0, subZoneIds.ToString().Length - 2) + "))";
                subZoneTags = "FILL";
            }
            if (zoneKey == "ZONE" && zoneTags != "FILL")
            {
                zoneTags = zoneTags.Remove(1, 4);
                if (zoneTags != "" && zoneTags != "FILL")
                {
                    zoneWhere = zoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + zoneIds.Substring(0, zoneIds.ToString().Length - 2) + "))";
                    zoneTags = "FILL";
                }
            }
            else if (zoneTags != "" && zoneTags != "FILL")
            {
                // Zone picks select customers through vw_CustomerAreaTree.ZONEID.
                zoneWhere = zoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + zoneIds.Substring(0, zoneIds.ToString().Length - 2) + "))";
                zoneTags = "FILL";
            }
            if (selectedItemIds != "" && selectedItemIds != "FILL")
            {
                // selectedItemIds is replaced by "FILL" once used, so a later pass does not
                // rebuild this test. itemIdWhere is cleared after each concatenation, so the
                // fragment is added to criteriaCondition once.
                itemIdWhere = " and PItem.itemid in (" + selectedItemIds.Substring(0, selectedItemIds.ToString().Length - 2) + ")";
                selectedItemIds = "FILL";
            }
            if (distributorTags != "" && distributorTags != "FILL")
            {
                // With outletFlag set, the same ID list is matched against PDistributor.OutletsOf
                // instead of DistributorID.
                if (outletFlag)
                {
                    distributorWhere = " and PDistributor.OutletsOf in (" + distributorIds.Substring(0, distributorIds.ToString().Length - 2) + ")";
                }
                else
                {
                    distributorWhere = " and PDistributor.DistributorID in (" + distributorIds.Substring(0, distributorIds.ToString().Length - 2) + ")";
                }
                distributorTags = "FILL";
            }
            if (distributorGroupTags != "" && distributorGroupTags != "FILL")
            {
                // Distributor group IDs filter PDistributor.DistributorGroupID.
                distributorGroupWhere = " and PDistributor.DistributorGroupID in (" + distributorGroupIds.Substring(0, distributorGroupIds.ToString().Length - 2) + ")";
                distributorGroupTags = "FILL";
            }
            if (distributorTypeTags != "" && distributorTypeTags != "FILL")
            {
                // Distributor type IDs filter PDistributor.DistributorTypeid.
                distributorTypeWhere = " and PDistributor.DistributorTypeid in (" + distributorTypeIds.Substring(0, distributorTypeIds.ToString().Length - 2) + ")";
                distributorTypeTags = "FILL";
            }
            if (partyIds != "" && partyIds != "FILL")
            {
                // Here the ID list itself, not a tag list, is checked and then marked "FILL".
                partyWhere = " and PCustomer.CustomerId in (" + partyIds.Substring(0, partyIds.ToString().Length - 2) + ")";
                partyIds = "FILL";
            }
            if (gstNumbers != "" && gstNumbers != "FILL")
            {
                // GST numbers filter PCustomer.GSTNumber, using the gstNumbers string with its
                // trailing ", " removed.
                gstWhere = " and PCustomer.GSTNumber in (" + gstNumbers.Substring(0, gstNumbers.ToString().Length - 2) + ")";
                gstNumbers = "FILL";
            }
            if (salesmanTags != "" && salesmanTags != "FILL")
            {
                // Cutting one character removes the final comma, so "12,15," becomes "12,15"
                // before it is stored in Session["UId"].
                userIds = userIds.Substring(0, userIds.Length - 1);
                Session["UId"] = userIds;
                salesmanTags = "FILL";
            }
            if (managerTags != "" && managerTags != "FILL")
            {
                // Manager IDs are merged after any salesman IDs with a joining comma. "12,15" plus
                // manager "30," gives "12,15,30".
                if (userIds.Length > 0)
                {
                    userIds = userIds + "," + managerIds.Substring(0, managerIds.Length - 1);
                }
                else
                {
                    userIds = managerIds.Substring(0, managerIds.Length - 1);
                }
                Session["UId"] = userIds;
                managerTags = "FILL";
            }
            if (uomIds != "")
            {
                // Trim removes the trailing space, and Length - 1 then removes the last comma.
                // "\"4\", \"9\", " becomes "\"4\", \"9\"". uomIds is never set to "FILL", so this
                // is redone on every pass.
                uomIds = uomIds.Trim();
                uomWhere = " and Pitem.ReportingUOMID in(" + uomIds.Substring(0, uomIds.Length - 1) + ")";
            }
            if (dealerCodes != "")
            {
                dealerCodes = dealerCodes.Trim();
                // Dealer codes are trimmed and cut the same way before becoming a
                // Pdistributor.ERPCODE test.
                erpCodeWhere = " and Pdistributor.ERPCODE in(" + dealerCodes.Substring(0, dealerCodes.Length - 1) + ")";
            }
            if (reportingErpCodes != "")
            {
                reportingErpCodes = reportingErpCodes.Trim();
                // Reporting ERP codes are trimmed and cut the same way before becoming a
                // Pdistributor.ReportingERPCODE test.
                reportingErpCodeWhere = " and Pdistributor.ReportingERPCODE in(" + reportingErpCodes.Substring(0, reportingErpCodes.Length - 1) + ")";
            }
            if (territoryIds != "" && territoryIds != "FILL")
            {
                territoryIds = territoryIds.Trim();
                // After Trim, the last character of territoryIds is its final comma, so "'7', '8'"
                // goes into the IN list. FOR XML PATH then returns matching user IDs as one
                // comma-terminated string, ordered by userid.
                string strUser = "SELECT SUBSTRING((SELECT userid + ',' FROM Puser where Puser.TerritoryId in(" + territoryIds.Substring(0, territoryIds.Length - 1) + ") ORDER BY userid FOR XML PATH('')),0,200000)";
                string User1 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strUser);
                // Found user IDs lose their final comma and are added after any existing salesman
                // or manager IDs. When the lookup finds nothing, userIds is left as it was and
                // Session["UId"] is still rewritten.
                if (userIds.Length > 0 && !string.IsNullOrEmpty(User1))
                {
                    userIds = userIds + "," + User1.Substring(0, User1.Length - 1);
                }
                else if (!string.IsNullOrEmpty(User1))
                {
                    // Without earlier user IDs, the territory users alone become the list.
                    userIds = User1.Substring(0, User1.Length - 1);
                }
                Session["UId"] = userIds;
                territoryIds = "FILL";
            }
            if (designationIds != "" && designationIds != "FILL")
            {
                designationIds = designationIds.Trim();
                // Same lookup as for territories, but matching Puser.DesignationId.
                string strUser = "SELECT SUBSTRING((SELECT userid + ',' FROM Puser where Puser.DesignationId in(" + designationIds.Substring(0, designationIds.Length - 1) + ") ORDER BY userid FOR XML PATH('')),0,200000)";
                string User1 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strUser);
                if (userIds.Length > 0 && !string.IsNullOrEmpty(User1))
                {
                    userIds = userIds + "," + User1.Substring(0, User1.Length - 1);
                }
                else if (!string.IsNullOrEmpty(User1))
                {
                    userIds = User1.Substring(0, User1.Length - 1);
                }

                // The merged list, including designation users, replaces Session["UId"].
                Session["UId"] = userIds;
                designationIds = "FILL";
            }
            if (itemAliases != "")
            {
                itemAliases = itemAliases.Trim();
                // Item aliases are trimmed and cut like the UOM list before becoming a
                // Pitem.ItemAlias test.
                itemAliasWhere = " and Pitem.ItemAlias in(" + itemAliases.Substring(0, itemAliases.Length - 1) + ")";
            }
            if (years != "")
            {
                years = years.Trim();
                // The first entry of ddlInvTP selects VOUCHERDATE; any other selection selects
                // CHALANDATE. The same choice is repeated for months and days.
                if (ddlInvTP.SelectedIndex == 0)
                {
                    dateWhere = dateWhere + " and YEAR(VOUCHERDATE) in (" + years.Substring(0, years.Length - 1) + ")";
                }
                else
                {
                    dateWhere = dateWhere + " and YEAR(CHALANDATE) in (" + years.Substring(0, years.Length - 1) + ")";
                }
            }
            if (months != "")
            {
                months = months.Trim();
                if (ddlInvTP.SelectedIndex == 0)
                {
                    // MONTH(...) on the chosen date column is appended after any YEAR(...) test,
                    // so both must hold.
                    dateWhere = dateWhere + " and MONTH(VOUCHERDATE) in (" + months.Substring(0, months.Length - 1) + ")";
                }
                else
                {
                    dateWhere = dateWhere + " and MONTH(CHALANDATE) in (" + months.Substring(0, months.Length - 1) + ")";
                }
            }
            if (days != "")
            {
                days = days.Trim();
                if (ddlInvTP.SelectedIndex == 0)
                {
                    // DAY(...) joins the year and month tests in the same dateWhere string.
                    dateWhere = dateWhere + " and DAY(VOUCHERDATE) in (" + days.Substring(0, days.Length - 1) + ")";
                }
                else
                {
                    dateWhere = dateWhere + " and DAY(CHALANDATE) in (" + days.Substring(0, days.Length - 1) + ")";
                }
            }
            if (companyIds != "")
            {
                companyIds = companyIds.Trim();
                // Company IDs are attached to itemWhere, so they enter criteriaCondition at the
                // position of the item fragment.
                itemWhere = itemWhere + " and PITEM.COMPANYID in (" + companyIds.Substring(0, companyIds.Length - 1) + ")";
            }
            if (dictLevelCriteria.Count > 0)
            {
                foreach (var item in dictLevelCriteria)
                {
                    // Each dictionary key names a Pitem column with "ID" appended. Key X with
                    // "\"3\",\"4\"" gives " and Pitem.XID in(\"3\",\"4\")". The assignment
                    // replaces productLevelWhere on each loop step.
                    productLevelWhere = " and Pitem." + item.Key + "ID in(" + item.Value + ")";
                }
            }
            // Surgeon filtering applies only when chkAdditionalDetails is checked; without it
            // surgeonWhere stays empty.
            if (surgeonTags != "" && surgeonTags != "FILL" && chkAdditionalDetails.Checked)
            {
                // Splitting "\"1\", \"2\", " on commas gives ["\"1\"", " \"2\"", " "]. The loop
                // stops one short of the end, skipping the blank tail, and rejoins the rest with
                // commas.
                string[] SearchValue = surgeonIds.Split(',');
                surgeonWhere = " and SurgeonMaster.Id in (";
                for (int ip = 0; ip < SearchValue.Length - 1; ip++)
                {
                    surgeonWhere = surgeonWhere + SearchValue[ip].ToString() + ",";
                }
                // Replaces the comma left after the last ID with the closing parenthesis, giving "
                // and SurgeonMaster.Id in (\"1\", \"2\")".
                surgeonWhere = surgeonWhere.Substring(0, surgeonWhere.Length - 1) + ")";
                surgeonTags = "FILL";
            }
            // This fixed order is the order in which the category fragments appear in the returned
            // condition within each pass. A pass adds only the fragments built in it or carried
            // over in variables not cleared below.
            criteriaCondition = criteriaCondition + itemWhere + distributorWhere + itemIdWhere + partyWhere + distributorAreaWhere + defaultDistributorWhere + distributorGroupWhere + areaWhere + cityWhere + countryWhere + stateWhere + subZoneWhere + zoneWhere + districtWhere + firmWhere + uomWhere + surgeonWhere + productLevelWhere + erpCodeWhere + reportingErpCodeWhere + itemAliasWhere + dateWhere + distributorTypeWhere + gstWhere;
            // Clearing these fragment strings after use keeps the next pass from appending the
            // same text to criteriaCondition a second time.
            itemWhere = "";
            distributorWhere = "";
            itemIdWhere = "";
            partyWhere = "";
            gstWhere = string.Empty;
            distributorAreaWhere = "";
            defaultDistributorWhere = "";
            distributorGroupWhere = "";
            distributorTypeWhere = string.Empty;
            areaWhere = "";
            cityWhere = "";
            countryWhere = "";
            stateWhere = "";
            subZoneWhere = "";
            zoneWhere = districtWhere;
        }

        // Captions are joined in a fixed category order separated by spaces. Empty categories
        // leave runs of spaces between the filled ones, and each caption keeps its own trailing ",
        // ".
        string criteriaText = brandText + " " + flavourText + " " + itemSizeText + " " + itemClassText + " " + itemGroupText + " " + itemTypeText + " " + customerBranchText + " " + customerGroupText + " " + customerClassText + " " + divisionText + " " + distributorAreaText + "  " + customerAreaText + " " + licenceTypeText + " " + customerSegmentText + " " + customerSubSegmentText + " " + distributorText + " " + distributorGroupText + "  " + itemText + " " + partyText + " " + gstText + " " + salesmanText + " " + countryText + " " + stateText + " " + areaText + " " + districtText + " " + subZoneText + " " + zoneText + " " + managerText + " " + firmText + " " + uomText + " " + productLevelText + " " + dealerCodeText + " " + reportingErpCodeText + " " + territoryText + " " + designationText + " " + itemAliasText + " " + itemSubGroupText + " " + yearText + " " + monthText + " " + dayText + " " + companyText;
        // Trim removes only the outer spaces. With no criteria at all, the stored caption is an
        // empty string.
        Session["Criteria"] = criteriaText.Trim();
        // The caller receives only the SQL condition. The user-ID list and the caption travel back
        // through session state.
        return criteriaCondition;
    }
}
