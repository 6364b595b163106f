/*
 * Turns the criteria a user picked on the sales analysis page into SQL filter text and a readable
 * summary. The method reads the selected-criteria table from session state and visits each
 * distinct GroupID in ascending order. For each group it gathers quoted IDs into value lists,
 * GroupIDs into key lists and labels into display strings held in page fields. At the end of every
 * pass it turns those lists into " and ..." predicates on PItem, PCustomer, PDistributor and
 * related tables, marks used lists with the sentinel "FILL", and appends the predicates to
 * Custfilter. Salesman, manager, territory and designation choices become a user-ID list in
 * Session["UId"], and the display strings are joined into Session["Criteria"] once the loop ends.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class SalesAnalysis : System.Web.UI.Page
    {
        /// <summary>
        /// Builds and returns the filter text for a live sales query from the criteria kept in
        /// session state. Each row of the "grpList" table is read by position: column 0 is the
        /// GroupID, column 1 is a label of the form "Prefix: text" that must contain a colon, and
        /// column 2 is the value placed into SQL. When the table is missing or has no rows the
        /// outer loop never runs, so the method returns an empty string and Session["Criteria"]
        /// becomes empty.
        /// </summary>
        public string getWhereClauseFromCriteriaLive()
        {
            string itemFilter = "";
            // Custfilter is a page field and also the return value. Clearing it here keeps clauses
            // from an earlier call out of this one.
            Custfilter = "";
            string defaultDistributorFilter = "";
            string firmFilter = "";
            string distributorFilter = "";
            string areaFilter = "";
            string cityFilter = "";
            string districtFilter = "";
            string stateFilter = "";
            string countryFilter = "";
            string subzoneFilter = "";
            string zoneFilter = "";
            string routeKey = "";
            string custAreaKey = "";
            string distAreaKey = "";
            string custBranchKey = "";
            string distBranchKey = "";
            string areaKey = "";
            string cityKey = "";
            string districtKey = "";
            string stateKey = "";
            string countryKey = "";
            string subzoneKey = "";
            string zoneKey = "";
            string defaultDistKey = "";
            string firmKey = "";
            string distributorGroupFilter = "";
            string surgeonFilter = "";
            string uomFilter = "";
            string dealerCodeFilter = "";
            string itemAliasFilter = "";
            string productLevelFilter = string.Empty;
            // ProductTreeWhereInfo is a page field holding display text for product-level
            // selections. It is rebuilt from empty on each call and later folded into
            // Session["Criteria"].
            ProductTreeWhereInfo = string.Empty;
            string FilterName = string.Empty;
            // Both fields start from the same session table. dataTable is replaced below by a
            // table of distinct GroupIDs, while newDataTable keeps every selected row for the
            // per-group Select calls.
            newDataTable = (DataTable)Session["grpList"];
            dataTable = (DataTable)Session["grpList"];
            criteriaTable = (DataTable)Session["dtCra"];
            // These display-text fields are reset so that each call builds the summary in
            // Session["Criteria"] from the current selections only. Each field collects the labels
            // for one kind of criterion.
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
            UOM = "";
            Manager = "";
            DistERPCode = "";
            ItemAlias = "";
            Year = "";
            Month = "";
            Day = "";
            CompanyName = "";
            CompanyID = "";
            ItemSubGroup = "";
            // The locals come in families per criterion. A ...Values string gathers quoted IDs as
            // "'id', ". A ...Groups or ...Keys string gathers the quoted GroupID and later holds
            // "FILL" once its clause has been emitted. A ...Names string gathers display labels.
            string distValues = "";
            string distGroups = "";
            string areaValues = "";
            string areaGroups = "";
            string cityValues = "";
            string cityGroups = "";
            string cityNames = "";
            string districtValues = "";
            string districtGroups = "";
            string stateValues = "";
            string stateGroups = "";
            string countryValues = "";
            string countryGroups = "";
            string subzoneValues = "";
            string subzoneGroups = "";
            string zoneValues = "";
            string zoneGroups = "";
            string customerGroups = "";
            string routeGroups = "";
            string productGroups = "";
            string customerValues = "";
            string routeValues = "";
            string productValues = "";
            string divisionValues = "";
            string distributorKeys = "";
            string salesmanGroups = "";
            string defaultDistValues = "";
            string firmValues = "";
            string itemValues = "";
            string itemGroups = "";
            string itemIdFilter = "";
            string dateFilter = "";
            string routeNames = "";
            string distributorIdFilter = "";
            string distributorValues = "";
            string defaultDistNames = "";
            string distributorGroupValues = "";
            string distributorGroupKeys = "";
            string customerSubSegmentNames = "";
            string customerSegmentNames = "";
            string partyValues = "";
            string partyGroups = "";
            string partyFilter = "";
            string defaultDistGroups = "";
            string firmGroups = "";
            string managerGroups = "";
            string managerValues = "";
            string surgeonGroups = "";
            string surgeonNames = "";
            string surgeonValues = "";
            string uomValues = "";
            string dealerCodeValues = "";
            string itemAliasValues = "";
            string yearValues = "";
            string monthValues = "";
            string dayValues = "";
            string reportingErpCodeNames = string.Empty;
            string reportingErpCodeValues = string.Empty;
            string reportingErpCodeFilter = string.Empty;
            string distributorTypeValues = string.Empty;
            string distributorTypeNames = string.Empty;
            string distributorTypeGroups = string.Empty;
            string distributorTypeFilter = string.Empty;
            string territoryNames = string.Empty;
            string territoryValues = string.Empty;
            string designationNames = string.Empty;
            string designationValues = string.Empty;
            string gstNumberNames = string.Empty;
            string gstNumberValues = string.Empty;
            string gstNumberGroups = string.Empty;
            string gstNumberFilter = string.Empty;
            // Starting from an empty array gives the loop below zero passes when the session table
            // is missing, because GetUpperBound(0) of an empty array is -1.
            DataRow[] foundRow = new DataRow[0];

            Session["ColNo"] = 0;
            // Holds product-level selections keyed by GroupID. It is cleared at the top of each
            // pass, and a pass reads rows for one GroupID only, so it holds at most one key when
            // productLevelFilter is built.
            Dictionary<string, string> productDictionary = new Dictionary<string, string>();
            string newvalue = "";
            string oldvalue = "";
            string[] NewDataTableColsInfo = { "GroupID" };
            Boolean IsOutletNameFilter = false;
            // Refreshes the page's orderBy field from getOrderList() before any filter text is
            // built.
            orderBy = getOrderList();
            if (dataTable != null)
            {
                // ToTable(true, ...) keeps one row per distinct GroupID, so each kind of criterion
                // gets exactly one pass. Sorting with "GroupID ASC" fixes the pass order
                // alphabetically, for example AREA, then BRAND, then CITY.
                dataTable = dataTable.DefaultView.ToTable(true, NewDataTableColsInfo);
                foundRow = dataTable.Select(null, "GroupID ASC");
            }
            // sr walks the distinct GroupIDs, j walks the selected rows of one group, and i holds
            // the result of each IndexOf check.
            int sr, i, j;
            // Each pass reads the rows of one GroupID and then runs the clause-building section at
            // the bottom of the loop, appending what it produced to Custfilter. Source lists that
            // have already been turned into clauses are set to "FILL", and the checks that test
            // for that value skip them in later passes.
            for (sr = 0; sr <= foundRow.GetUpperBound(0); sr++)
            {
                // Clearing here means only the current GroupID's product-level values can reach
                // productLevelFilter in this pass.
                productDictionary.Clear();
                // Each block writes its name to Session["ErrorPosition"] before running. If an
                // exception leaves this method, the session therefore shows the last block that
                // was entered.
                Session["ErrorPosition"] = "Before BRAND";
                // Brand selections. Each row adds its column-2 value to productValues and its
                // label to the brand display text. productValues is reset first, so only the
                // current product group's IDs reach the item filter built later in this pass.
                if (foundRow[sr][0].ToString() == "BRAND")
                {
                    productValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'BRAND'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        // FilterName is the label text before its first colon. For a label with no
                        // colon, IndexOf returns -1 and Substring throws, so every row must carry
                        // a "Prefix: text" label.
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        // IDs are wrapped in single quotes and followed by ", ", for example
                        // "'12', '15', ". The clause builders later cut the last two characters.
                        productValues = productValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        // IndexOf returns -1 when the quoted key is absent and 0 when the list
                        // begins with it. The GroupID is therefore appended unless productGroups
                        // already starts with "BRAND" in quotes.
                        i = productGroups.IndexOf("\"" + "BRAND" + "\"");
                        if (i != 0)
                        {
                            productGroups = productGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        // Only the first label keeps its prefix. With labels "BRAND: A" and
                        // "BRAND: B", the first check finds nothing (-1) and appends "BRAND: A, ".
                        // The second finds the prefix at index 0 and appends "B, ", giving "BRAND:
                        // A, B, ".
                        i = brand.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            brand = brand + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { brand = brand + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before FLAVOUR";
                // Flavour selections follow the brand steps. IDs go into productValues after a
                // reset, the quoted key into productGroups, and labels into flavour using the same
                // prefix rule.
                if (foundRow[sr][0].ToString() == "FLAVOUR")
                {
                    productValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        productValues = productValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = productGroups.IndexOf("\"" + "FLAVOUR" + "\"");
                        if (i != 0)
                        {
                            productGroups = productGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = flavour.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            flavour = flavour + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { flavour = flavour + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before ITEMSIZE";
                // Item size selections follow the brand steps, but the key search looks for the
                // unquoted name. productGroups is empty, begins with a quote, or begins with
                // "FILL", so IndexOf cannot return 0 and the GroupID is appended once per row.
                if (foundRow[sr][0].ToString() == "ITEMSIZE")
                {
                    productValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        productValues = productValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = productGroups.IndexOf("ITEMSIZE");
                        if (i != 0)
                        {
                            productGroups = productGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = itemsize.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            itemsize = itemsize + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { itemsize = itemsize + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before ITEMCLASS";
                // Item class selections use the same steps as item size, filling productValues,
                // productGroups and itemclass.
                if (foundRow[sr][0].ToString() == "ITEMCLASS")
                {
                    productValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        productValues = productValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = productGroups.IndexOf("ITEMCLASS");
                        if (i != 0)
                        {
                            productGroups = productGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = itemclass.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            itemclass = itemclass + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { itemclass = itemclass + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before ITEMTYPE";
                // Item type selections use the same steps as item size, with labels going into
                // itemtype.
                if (foundRow[sr][0].ToString() == "ITEMTYPE")
                {
                    productValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        productValues = productValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = productGroups.IndexOf("ITEMTYPE");
                        if (i != 0)
                        {
                            productGroups = productGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = itemtype.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            itemtype = itemtype + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { itemtype = itemtype + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before ITEMGROUP";
                // Item group selections use the same steps as item size, with labels going into
                // itemgroup.
                if (foundRow[sr][0].ToString() == "ITEMGROUP")
                {
                    productValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        productValues = productValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = productGroups.IndexOf("ITEMGROUP");
                        if (i != 0)
                        {
                            productGroups = productGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = itemgroup.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            itemgroup = itemgroup + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { itemgroup = itemgroup + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before ITEMSUBGROUP";
                // Item subgroup rows skip the FilterName step and test the fixed prefix
                // "ITEMSUBGROUP: " instead. Prefix stripping therefore applies only to labels that
                // begin with exactly that text; other labels are appended whole.
                if (foundRow[sr][0].ToString() == "ITEMSUBGROUP")
                {
                    productValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        productValues = productValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = productGroups.IndexOf("ITEMSUBGROUP");
                        if (i != 0)
                        {
                            productGroups = productGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = ItemSubGroup.IndexOf("ITEMSUBGROUP: ");

                        if (i != 0)
                        {
                            ItemSubGroup = ItemSubGroup + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { ItemSubGroup = ItemSubGroup + NewDataTableFilteredRows[j][1].ToString().Replace("ITEMSUBGROUP: ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DISTBRANCH";
                // Distributor branch selections add to distValues and distGroups without resetting
                // them first, so these lists are shared with the distributor area blocks. The
                // labels go into distarea.
                if (foundRow[sr][0].ToString() == "DISTBRANCH")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DISTBRANCH'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        distValues = distValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = distGroups.IndexOf("DISTBRANCH");
                        if (i != 0)
                        {
                            distGroups = distGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = distarea.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            distarea = distarea + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { distarea = distarea + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before CUSTBRANCH";
                // Customer branch selections reset customerValues and append the GroupID to
                // customerGroups on each row. When customerGroups begins with this key, the bottom
                // of the pass derives custBranchKey "CUSTBRANCH" from it and filters
                // PCustomer.BranchId.
                if (foundRow[sr][0].ToString() == "CUSTBRANCH")
                {
                    customerValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'CUSTBRANCH'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        customerValues = customerValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = customerGroups.IndexOf("CUSTBRANCH");
                        if (i != 0)
                        {
                            customerGroups = customerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Branch.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Branch = Branch + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Branch = Branch + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }

                Session["ErrorPosition"] = "Before BRANCH";
                // Branch selections share customerValues, customerGroups and the Branch display
                // text with the customer branch block. Their IDs are turned into a clause by the
                // customer-list checks at the bottom of the pass.
                if (foundRow[sr][0].ToString() == "BRANCH")
                {
                    customerValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'BRANCH'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        customerValues = customerValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = customerGroups.IndexOf("BRANCH");
                        if (i != 0)
                        {
                            customerGroups = customerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Branch.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Branch = Branch + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Branch = Branch + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before CUSTAREA";
                // Customer area selections reset customerValues and fill customerGroups. When the
                // list begins with the quoted CUSTAREA key, custAreaKey becomes "CUSTAREA" and a
                // CustomerDetails subgroup clause is built from customerValues.
                if (foundRow[sr][0].ToString() == "CUSTAREA")
                {
                    customerValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'CUSTAREA'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        customerValues = customerValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = customerGroups.IndexOf("CUSTAREA");
                        if (i != 0)
                        {
                            customerGroups = customerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = custarea.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            custarea = custarea + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { custarea = custarea + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DISTAREA";
                // Distributor area selections add to distValues and distGroups. When distGroups
                // begins with the quoted DISTAREA key, distAreaKey becomes "DISTAREA" and the
                // PDistributor.AreaId clause is built.
                if (foundRow[sr][0].ToString() == "DISTAREA")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        distValues = distValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = distGroups.IndexOf("DISTAREA");
                        if (i != 0)
                        {
                            distGroups = distGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = distarea.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            distarea = distarea + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { distarea = distarea + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before AREA";
                // Area selections reset areaValues, then append the quoted key to areaGroups on
                // each row and the labels to Area.
                if (foundRow[sr][0].ToString() == "AREA")
                {
                    areaValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'AREA'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        if (mainConnection.State == ConnectionState.Closed) { mainConnection.Open(); }
                        areaValues = areaValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = areaGroups.IndexOf("AREA");
                        if (i != 0)
                        {
                            areaGroups = areaGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Area.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Area = Area + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Area = Area + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                        if (mainConnection.State == ConnectionState.Open) { mainConnection.Close(); }
                    }
                }
                Session["ErrorPosition"] = "Before CITY";
                // City selections collect IDs in cityValues, keys in cityGroups and labels in
                // cityNames. None of these three lists is reset here.
                if (foundRow[sr][0].ToString() == "CITY")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'CITY'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        cityValues = cityValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = cityGroups.IndexOf("CITY");
                        if (i != 0)
                        {
                            cityGroups = cityGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = cityNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            cityNames = cityNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { cityNames = cityNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DISTAREA";
                if (foundRow[sr][0].ToString() == "DISTAREA")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        distValues = distValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = distGroups.IndexOf("DISTAREA");
                        if (i != 0)
                        {
                            distGroups = distGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = distarea.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            distarea = distarea + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { distarea = distarea + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DISTRICT";
                // District selections collect IDs, keys and labels for the DISTRICTID test against
                // vw_CustomerAreaTree built at the bottom of the pass.
                if (foundRow[sr][0].ToString() == "DISTRICT")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DISTRICT'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        districtValues = districtValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        // The first entry of districtGroups later gives districtKey through
                        // Substring(1, 8): "\"DISTRICT\", " yields "DISTRICT".
                        i = districtGroups.IndexOf("DISTRICT");
                        if (i != 0)
                        {
                            districtGroups = districtGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = District.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            District = District + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { District = District + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before STATE";
                // State selections collect IDs, keys and labels for the STATEID test against
                // vw_CustomerAreaTree.
                if (foundRow[sr][0].ToString() == "STATE")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'STATE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));

                        stateValues = stateValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = stateGroups.IndexOf("STATE");
                        if (i != 0)
                        {
                            stateGroups = stateGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = State.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            State = State + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { State = State + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before COUNTRY";
                // Country selections collect IDs, keys and labels for the COUNTRYID test against
                // vw_CustomerAreaTree.
                if (foundRow[sr][0].ToString() == "COUNTRY")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'COUNTRY'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));

                        countryValues = countryValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = countryGroups.IndexOf("COUNTRY");
                        if (i != 0)
                        {
                            countryGroups = countryGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Country.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Country = Country + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Country = Country + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before SUBZONE";
                // Subzone selections collect IDs, keys and labels for the SUBZONEID test against
                // vw_CustomerAreaTree.
                if (foundRow[sr][0].ToString() == "SUBZONE")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'SUBZONE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        subzoneValues = subzoneValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = subzoneGroups.IndexOf("SUBZONE");
                        if (i != 0)
                        {
                            subzoneGroups = subzoneGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Subzone.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Subzone = Subzone + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Subzone = Subzone + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before ZONE";
                // Zone selections collect IDs and labels for the ZONEID test. The key added to
                // zoneGroups is wrapped in doubled single quotes rather than double quotes.
                if (foundRow[sr][0].ToString() == "ZONE")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'ZONE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        zoneValues = zoneValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = zoneGroups.IndexOf("ZONE");
                        if (i != 0)
                        {
                            zoneGroups = zoneGroups + "''" + NewDataTableFilteredRows[j][0] + "''" + ", ";
                        }

                        i = Zone.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Zone = Zone + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Zone = Zone + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }

                Session["ErrorPosition"] = "Before CUSTOMERGROUP";
                // Customer group selections reset customerValues and fill customerGroups. For a
                // list whose first key is CUSTOMERGROUP, Substring(1, 10) gives "CUSTOMERGR" and
                // Substring(1, 8) gives "CUSTOMER". Neither matches the branch or area test, so
                // the general CustomerDetails.SubGroupId clause handles it.
                if (foundRow[sr][0].ToString() == "CUSTOMERGROUP")
                {
                    customerValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        customerValues = customerValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = customerGroups.IndexOf("CUSTOMERGROUP");
                        if (i != 0)
                        {
                            customerGroups = customerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Custgrp.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Custgrp = Custgrp + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Custgrp = Custgrp + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }

                Session["ErrorPosition"] = "Before LICENCETYPE";
                // Licence type selections reuse the customer lists, and their IDs end in the
                // CustomerDetails.SubGroupId clause. The labels go into LicenceType.
                if (foundRow[sr][0].ToString() == "LICENCETYPE")
                {
                    customerValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        customerValues = customerValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = customerGroups.IndexOf("LICENCETYPE");
                        if (i != 0)
                        {
                            customerGroups = customerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = LicenceType.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            LicenceType = LicenceType + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { LicenceType = LicenceType + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before CUSTOMERCLASS";
                // Customer class selections reuse the customer lists and filter through
                // CustomerDetails.SubGroupId. Their labels share custClass with CUSTOMERCLASS2.
                if (foundRow[sr][0].ToString() == "CUSTOMERCLASS")
                {
                    customerValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        customerValues = customerValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = customerGroups.IndexOf("CUSTOMERCLASS");
                        if (i != 0)
                        {
                            customerGroups = customerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = custClass.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            custClass = custClass + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { custClass = custClass + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
                // Customer segment selections reuse the customer lists and filter through
                // CustomerDetails.SubGroupId. Their labels go into customerSegmentNames.
                if (foundRow[sr][0].ToString() == "CUSTOMERSEGMENT")
                {
                    customerValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        customerValues = customerValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = customerGroups.IndexOf("CUSTOMERSEGMENT");
                        if (i != 0)
                        {
                            customerGroups = customerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = customerSegmentNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            customerSegmentNames = customerSegmentNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { customerSegmentNames = customerSegmentNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }

                Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
                // Customer subsegment selections reuse the customer lists and filter through
                // CustomerDetails.SubGroupId. Their labels go into customerSubSegmentNames.
                if (foundRow[sr][0].ToString() == "CUSTOMERSUBSEGMENT")
                {
                    customerValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        customerValues = customerValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = customerGroups.IndexOf("CUSTOMERSUBSEGMENT");
                        if (i != 0)
                        {
                            customerGroups = customerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = customerSubSegmentNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            customerSubSegmentNames = customerSubSegmentNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { customerSubSegmentNames = customerSubSegmentNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }

                Session["ErrorPosition"] = "Before ROUTE";
                // Route selections reset routeValues and fill routeGroups. A list beginning
                // "\"ROUTE\", " gives routeKey "ROUTE" at the bottom of the pass, which produces a
                // PCustomer.RouteId clause.
                if (foundRow[sr][0].ToString() == "ROUTE")
                {
                    routeValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'ROUTE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        routeValues = routeValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = routeGroups.IndexOf("ROUTE");
                        if (i != 0)
                        {
                            routeGroups = routeGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = routeNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            routeNames = routeNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { routeNames = routeNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
                // The second customer class group reuses the customer lists and writes its labels
                // into the same custClass text as CUSTOMERCLASS.
                if (foundRow[sr][0].ToString() == "CUSTOMERCLASS2")
                {
                    customerValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        customerValues = customerValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = customerGroups.IndexOf("CUSTOMERCLASS2");
                        if (i != 0)
                        {
                            customerGroups = customerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = custClass.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            custClass = custClass + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { custClass = custClass + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }

                Session["ErrorPosition"] = "Before DIVISION";
                // Division selections have no key list. A non-empty divisionValues on its own
                // triggers the item filter at the bottom, which combines divisions with any
                // product subgroup IDs from the same pass.
                if (foundRow[sr][0].ToString() == "DIVISION")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DIVISION'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        divisionValues = divisionValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = Division.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Division = Division + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Division = Division + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DISTRIBUTOR";
                // Distributor selections collect IDs in distributorValues and labels in
                // Distributor. distributorKeys only signals that a distributor ID clause is due.
                if (foundRow[sr][0].ToString() == "DISTRIBUTOR")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DISTRIBUTOR'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        distributorValues = distributorValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = distributorKeys.IndexOf(FilterName);
                        if (i != 0)
                        {
                            distributorKeys = distributorKeys + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Distributor.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Distributor = Distributor + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Distributor = Distributor + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DISTRIBUTORGROUP";
                // Distributor group selections collect IDs and keys for the
                // PDistributor.DistributorGroupID clause, with labels going into DistributorGroup.
                if (foundRow[sr][0].ToString() == "DISTRIBUTORGROUP")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DISTRIBUTORGROUP'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        distributorGroupValues = distributorGroupValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = distributorGroupKeys.IndexOf("DISTRIBUTORGROUP");
                        if (i != 0)
                        {
                            distributorGroupKeys = distributorGroupKeys + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = DistributorGroup.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            DistributorGroup = DistributorGroup + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { DistributorGroup = DistributorGroup + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DISTRIBUTORTYPE";
                // Distributor type selections collect IDs for the PDistributor.DistributorTypeid
                // clause. The key list uses single quotes, and only its non-empty state matters
                // later.
                if (foundRow[sr][0].ToString() == "DISTRIBUTORTYPE")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DISTRIBUTORTYPE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        distributorTypeValues = distributorTypeValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = distributorTypeGroups.IndexOf("DISTRIBUTORTYPE");
                        if (i != 0)
                        {
                            distributorTypeGroups = distributorTypeGroups + "'" + NewDataTableFilteredRows[j][0] + "'" + ", ";
                        }

                        i = distributorTypeNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            distributorTypeNames = distributorTypeNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { distributorTypeNames = distributorTypeNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DEFAULTDISTRIBUTOR";
                // Default distributor selections reset defaultDistValues and collect single-quoted
                // keys. They produce a clause that keeps customers whose DefaultDistributorId is
                // among the chosen IDs.
                if (foundRow[sr][0].ToString() == "DEFAULTDISTRIBUTOR")
                {
                    defaultDistValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DEFAULTDISTRIBUTOR'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        defaultDistValues = defaultDistValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = defaultDistGroups.IndexOf("DEFAULTDISTRIBUTOR");
                        if (i != 0)
                        {
                            defaultDistGroups = defaultDistGroups + "'" + NewDataTableFilteredRows[j][0] + "'" + ", ";
                        }

                        i = defaultDistNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            defaultDistNames = defaultDistNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { defaultDistNames = defaultDistNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }

                Session["ErrorPosition"] = "Before FIRMNAME";
                // Firm selections reset firmValues and collect keys and labels for the GroupFirmId
                // clause on PCustomer.
                if (foundRow[sr][0].ToString() == "FIRMNAME")
                {
                    firmValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'FIRMNAME'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        firmValues = firmValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = firmGroups.IndexOf("FIRMNAME");
                        if (i != 0)
                        {
                            firmGroups = firmGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = FirmName.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            FirmName = FirmName + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { FirmName = FirmName + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before SALESMAN";
                // Salesman rows add bare values without quotes to the UId field, for example
                // "12,15,". At the bottom of the pass the trailing comma is dropped and the list
                // goes to Session["UId"] instead of becoming a SQL clause.
                if (foundRow[sr][0].ToString() == "SALESMAN")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'SALESMAN'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        UId = UId + NewDataTableFilteredRows[j][2] + ",";
                        i = salesmanGroups.IndexOf("SALESMAN");
                        if (i != 0)
                        {
                            salesmanGroups = salesmanGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Salesman.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Salesman = Salesman + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Salesman = Salesman + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before PARTY";
                // Party selections collect customer IDs for a direct PCustomer.CustomerId clause,
                // with labels going into Party.
                if (foundRow[sr][0].ToString() == "PARTY")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'PARTY'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        partyValues = partyValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = partyGroups.IndexOf("PARTY");
                        if (i != 0)
                        {
                            partyGroups = partyGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Party.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Party = Party + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Party = Party + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before GSTNumber";
                // GST number selections collect quoted numbers for a PCustomer.GSTNumber clause,
                // with labels going into gstNumberNames.
                if (foundRow[sr][0].ToString() == "GSTNUMBER")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'GSTNUMBER'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        gstNumberValues = gstNumberValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = gstNumberGroups.IndexOf("GSTNUMBER");
                        if (i != 0)
                        {
                            gstNumberGroups = gstNumberGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = gstNumberNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            gstNumberNames = gstNumberNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { gstNumberNames = gstNumberNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before ITEM";
                // Item selections collect item IDs for a direct PItem.itemid test, with labels
                // going into item.
                if (foundRow[sr][0].ToString() == "ITEM")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'ITEM'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        itemValues = itemValues + "'" + NewDataTableFilteredRows[j][2] + "', ";
                        i = itemGroups.IndexOf("ITEM");
                        if (i != 0)
                        {
                            itemGroups = itemGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = item.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            item = item + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { item = item + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before OCTROIZONE";
                // Octroi zone selections reuse the customer lists, filter through
                // CustomerDetails.SubGroupId, and write their labels into Custgrp together with
                // customer groups.
                if (foundRow[sr][0].ToString() == "OCTROIZONE")
                {
                    customerValues = "";
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {

                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        customerValues = customerValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = customerGroups.IndexOf("OCTROIZONE");
                        if (i != 0)
                        {
                            customerGroups = customerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Custgrp.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Custgrp = Custgrp + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Custgrp = Custgrp + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before MANAGER";
                // Manager selections use "'id'," with no space after the comma, so one trailing
                // character is cut later. The IDs join UId rather than a SQL clause.
                if (foundRow[sr][0].ToString() == "MANAGER")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'MANAGER'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        managerValues = managerValues + "'" + NewDataTableFilteredRows[j][2] + "',";

                        i = managerGroups.IndexOf("MANAGER");
                        if (i != 0)
                        {
                            managerGroups = managerGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Manager.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Manager = Manager + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Manager = Manager + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before UOM";
                // UOM selections have no key list. A non-empty uomValues alone produces the
                // Pitem.ReportingUOMID clause.
                if (foundRow[sr][0].ToString() == "UOM")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'UOM'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        uomValues = uomValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = UOM.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            UOM = UOM + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { UOM = UOM + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before SURGEON";
                // Surgeon selections collect IDs and labels. The SurgeonMaster clause is built
                // only when chkAdditionalDetails is checked.
                if (foundRow[sr][0].ToString() == "SURGEON")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'SURGEON'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        surgeonValues = surgeonValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = surgeonGroups.IndexOf("MANAGER");
                        if (i != 0)
                        {
                            surgeonGroups = surgeonGroups + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = surgeonNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            surgeonNames = surgeonNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { surgeonNames = surgeonNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DEALERCODE";
                // Dealer code selections collect quoted codes for the Pdistributor.ERPCODE clause.
                // Their labels go into the DistERPCode display text.
                if (foundRow[sr][0].ToString() == "DEALERCODE")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DEALERCODE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        dealerCodeValues = dealerCodeValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = DistERPCode.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            DistERPCode = DistERPCode + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { DistERPCode = DistERPCode + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DEALERReportingERPCODE";
                // Reporting ERP code selections collect quoted codes for the
                // Pdistributor.ReportingERPCODE clause, with labels going into
                // reportingErpCodeNames.
                if (foundRow[sr][0].ToString() == "REPORTINGERPCODE")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'REPORTINGERPCODE'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        reportingErpCodeValues = reportingErpCodeValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = reportingErpCodeNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            reportingErpCodeNames = reportingErpCodeNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { reportingErpCodeNames = reportingErpCodeNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before Territory Name";
                // Territory selections are not filtered directly. Their IDs are resolved to user
                // IDs through Puser at the bottom of the pass.
                if (foundRow[sr][0].ToString() == "TERRITORY")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'TERRITORY'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        territoryValues = territoryValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = territoryNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            territoryNames = territoryNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { territoryNames = territoryNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before User Designation";
                // Designation selections are resolved to user IDs through Puser, like territories.
                if (foundRow[sr][0].ToString() == "DESIGNATION")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DESIGNATION'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        designationValues = designationValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = designationNames.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            designationNames = designationNames + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { designationNames = designationNames + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before ITEMALIAS";
                // Item alias selections collect quoted aliases for the Pitem.ItemAlias clause.
                if (foundRow[sr][0].ToString() == "ITEMALIAS")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'ITEMALIAS'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        itemAliasValues = itemAliasValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = ItemAlias.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            ItemAlias = ItemAlias + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { ItemAlias = ItemAlias + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before YEAR";
                // Year selections collect values for a YEAR() test on the voucher or challan date,
                // as chosen by ddlInvTP.
                if (foundRow[sr][0].ToString() == "YEAR")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'YEAR'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        yearValues = yearValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = Year.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Year = Year + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Year = Year + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before MONTH";
                // Month selections collect values for a MONTH() test on the same date column as
                // the year filter.
                if (foundRow[sr][0].ToString() == "MONTH")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'MONTH'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        monthValues = monthValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = Month.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Month = Month + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Month = Month + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before DAY";
                // Day selections collect values for a DAY() test on the same date column.
                if (foundRow[sr][0].ToString() == "DAY")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'DAY'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        dayValues = dayValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = Day.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Day = Day + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Day = Day + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before COMPANYID";
                // Company selections put their quoted IDs straight into the CompanyID page field.
                // That field is later appended to itemFilter as a PITEM.COMPANYID test, and the
                // labels go into CompanyName.
                if (foundRow[sr][0].ToString() == "COMPANYID")
                {
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'COMPANYID'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        CompanyID = CompanyID + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = CompanyName.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            CompanyName = CompanyName + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { CompanyName = CompanyName + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }

                Session["ErrorPosition"] = "Before OUTLETSOF";
                // Outlets-of selections share distributorValues, distributorKeys and Distributor
                // with the distributor block. They also set IsOutletNameFilter, which stays true
                // for the rest of the call.
                if (foundRow[sr][0].ToString() == "OUTLETSOF")
                {
                    IsOutletNameFilter = true;
                    DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = 'OUTLETSOF'", "Name ASC");
                    for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                    {
                        FilterName = NewDataTableFilteredRows[j][1].ToString();
                        FilterName = FilterName.Substring(0, FilterName.IndexOf(":"));
                        distributorValues = distributorValues + "'" + NewDataTableFilteredRows[j][2] + "', ";

                        i = distributorKeys.IndexOf(FilterName);
                        if (i != 0)
                        {
                            distributorKeys = distributorKeys + "\"" + NewDataTableFilteredRows[j][0] + "\"" + ", ";
                        }

                        i = Distributor.IndexOf(FilterName + ": ");

                        if (i != 0)
                        {
                            Distributor = Distributor + NewDataTableFilteredRows[j][1] + ", ";
                        }
                        else
                        { Distributor = Distributor + NewDataTableFilteredRows[j][1].ToString().Replace(FilterName + ": ", "") + ", "; }
                    }
                }
                Session["ErrorPosition"] = "Before ProductLevelSequence";
                // Two scalar queries run on every pass, through genObj with the connection string
                // from the app settings. The first counts ProductLevelSequence rows. The result
                // comes back as a string, so it is compared with "0".
                String qryProductLevel = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select count(*) from ProductLevelSequence ");
                if (qryProductLevel != "0")
                {
                    // FOR XML PATH('') joins every LevelName except ITEM into one comma-terminated
                    // string, and SUBSTRING caps it at 4000 characters.
                    qryProductLevel = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                    if (qryProductLevel != "")
                    {
                        // Drops the final comma and upper-cases the names so they can match the
                        // upper-case GroupIDs. For example, "Alpha,Beta," becomes the array
                        // ["ALPHA", "BETA"].
                        qryProductLevel = qryProductLevel.Substring(0, qryProductLevel.Length - 1).ToUpper();
                        string[] qryProductLevel1 = qryProductLevel.Split(',');
                        string ProductLevelName = "";
                        // Only a GroupID found in the product-level list is handled here. Its rows
                        // are read with a filter built from the GroupID itself.
                        if (Array.IndexOf(qryProductLevel1, foundRow[sr][0].ToString()) >= 0)
                        {
                            DataRow[] NewDataTableFilteredRows = newDataTable.Select("GroupID = '" + foundRow[sr][0].ToString() + "'", "Name ASC");
                            for (j = 0; j <= NewDataTableFilteredRows.GetUpperBound(0); j++)
                            {
                                // Values are gathered per GroupID as a double-quoted, comma-joined
                                // list. IDs 4 and then 9 give "4","9". The first ID creates the
                                // entry and later IDs extend it.
                                if (productDictionary.TryGetValue(NewDataTableFilteredRows[j][0].ToString(), out oldvalue))
                                {
                                    newvalue = productDictionary[NewDataTableFilteredRows[j][0].ToString()];
                                    if (newvalue.Trim() != "") { newvalue = newvalue + ",\"" + NewDataTableFilteredRows[j][2] + "\""; }
                                    else { newvalue = "\"" + NewDataTableFilteredRows[j][2] + "\""; }
                                    productDictionary[NewDataTableFilteredRows[j][0].ToString()] = newvalue;
                                }
                                else
                                {
                                    productDictionary.Add(NewDataTableFilteredRows[j][0].ToString(), "\"" + NewDataTableFilteredRows[j][2] + "\"");
                                }

                                ProductLevelName = NewDataTableFilteredRows[j][1].ToString();
                                ProductLevelName = ProductLevelName.Substring(0, ProductLevelName.IndexOf(":"));
                                // This test uses < 0, so a prefix is kept only when " Prefix: "
                                // appears nowhere in ProductTreeWhereInfo yet. Labels "L: a" and
                                // "L: b" produce " L: a, b,".
                                i = ProductTreeWhereInfo.IndexOf(" " + ProductLevelName + ": ");

                                if (i < 0)
                                {
                                    ProductTreeWhereInfo = ProductTreeWhereInfo + " " + NewDataTableFilteredRows[j][1] + ",";
                                }
                                else
                                { ProductTreeWhereInfo = ProductTreeWhereInfo + " " + NewDataTableFilteredRows[j][1].ToString().Replace(ProductLevelName + ": ", "") + ","; }
                            }
                        }
                    }
                }

                // From here the pass turns the gathered lists into clauses. Each key comes from
                // the first entry of its list, skipping the opening quote: "\"ROUTE\", " gives
                // Substring(1, 5) = "ROUTE".
                if (routeGroups != "" && routeGroups != "FILL")
                {
                    routeKey = routeGroups.Substring(1, 5);
                }
                // "\"CUSTAREA\", " gives Substring(1, 8) = "CUSTAREA". Substring needs the list to
                // be at least 9 characters long at this point.
                if (customerGroups != "" && customerGroups != "FILL")
                {
                    custAreaKey = customerGroups.Substring(1, 8);
                }
                // distGroups feeds both distAreaKey and distBranchKey. A first entry of
                // "\"DISTAREA\", " gives "DISTAREA" here.
                if (distGroups != "" && distGroups != "FILL")
                {
                    distAreaKey = distGroups.Substring(1, 8);
                }
                // The length check keeps Substring(1, 10) in range. "\"CUSTBRANCH\", " is 14
                // characters long and gives "CUSTBRANCH".
                if (customerGroups != "" && customerGroups != "FILL" && customerGroups.Length > 10)
                {
                    custBranchKey = customerGroups.Substring(1, 10);
                }
                // A first entry of "\"DISTBRANCH\", " gives "DISTBRANCH", which selects the
                // PDistributor.BranchId clause below.
                if (distGroups != "" && distGroups != "FILL")
                {
                    distBranchKey = distGroups.Substring(1, 10);
                }
                if (areaKey != "" && areaGroups != "FILL")
                {
                    areaKey = areaGroups.Substring(1, 8);
                }
                if (cityKey != "" && cityGroups != "FILL")
                {
                    cityKey = cityGroups.Substring(1, 8);
                }
                // districtKey is set whenever districtGroups holds an unconsumed list. It drives
                // the DISTRICT branch below.
                if (districtGroups != "" && districtGroups != "FILL")
                {
                    districtKey = districtGroups.Substring(1, 8);
                }
                if (stateKey != "" && stateGroups != "FILL")
                {
                    stateKey = stateGroups.Substring(1, 8);
                }
                if (countryKey != "" && countryGroups != "FILL")
                {
                    countryKey = countryGroups.Substring(1, 8);
                }
                if (subzoneKey != "" && subzoneGroups != "FILL")
                {
                    subzoneKey = subzoneGroups.Substring(1, 8);
                }
                if (zoneKey != "" && zoneGroups != "FILL")
                {
                    zoneKey = zoneGroups.Substring(1, 8);
                }
                if (defaultDistKey != "" && defaultDistGroups != "FILL")
                {
                    defaultDistKey = defaultDistGroups.Substring(1, 8);
                }
                if (firmKey != "" && firmGroups != "FILL")
                {
                    firmKey = firmGroups.Substring(1, 8);
                }
                // When divisions are chosen they decide the item filter. If product groups were
                // also chosen, items must have an ItemDetails subgroup in productValues and a
                // division in divisionValues; otherwise only the division test applies.
                // Substring(0, Length - 2) removes the final ", ", so "'3', '7', " becomes "'3',
                // '7'".
                if (divisionValues != "" && divisionValues != "FILL")
                {
                    itemFilter = " and PItem.ItemId in (select itemid from ItemDetails where ";
                    if (productGroups != "")
                    {
                        itemFilter = itemFilter + " ItemDetails.SubGroupId in (" + productValues.Substring(0, productValues.ToString().Length - 2)
                            + ")) and ITemid in (select itemid from BRANCHDIVISIONITEM where  BRANCHDIVISIONITEM.DivisionId in ("
                            + divisionValues.Substring(0, divisionValues.ToString().Length - 2) + "))";
                        divisionValues = "FILL";
                    }
                    else
                    {
                        itemFilter = " and PItem.ItemId in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in ("
                            + divisionValues.Substring(0, divisionValues.ToString().Length - 2) + "))";
                        divisionValues = "FILL";
                    }
                }
                else if (productGroups != "" && productGroups != "FILL")
                {
                    // Without divisions, product-group selections alone limit PItem to items whose
                    // ItemDetails.SubGroupId is in productValues.
                    itemFilter = itemFilter + " and PItem.ItemId in (select itemid from ItemDetails where ";
                    itemFilter = itemFilter + " ItemDetails.SubGroupId in (" + productValues.Substring(0, productValues.ToString().Length - 2) + "))";
                    productGroups = "FILL";
                }
                // Remove(1, 4) shortens the list after its opening quote, so "\"CUSTAREA\", "
                // becomes "\"AREA\", ". The result is only tested for being non-empty before the
                // CustomerDetails subgroup clause is added.
                if (custAreaKey == "CUSTAREA" && customerGroups != "FILL")
                {
                    customerGroups = customerGroups.Remove(1, 4);
                    if (customerGroups != "")
                    {
                        Custfilter = Custfilter + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                        Custfilter = Custfilter + " CustomerDetails.SubGroupId in (" + customerValues.Substring(0, customerValues.ToString().Length - 2) + "))";
                        customerGroups = "FILL";
                    }
                }
                // Route IDs become a PCustomer.RouteId clause. Setting routeGroups to FILL stops
                // later passes from emitting it again.
                if (routeKey == "ROUTE" && routeGroups != "FILL")
                {
                    routeGroups = routeGroups.Remove(1, 4);
                    if (routeGroups != "")
                    {
                        Custfilter = Custfilter + " and PCustomer.RouteId in (" + routeValues.Substring(0, routeValues.ToString().Length - 2) + ")";
                        routeGroups = "FILL";
                    }
                }

                // distBranchKey is either empty or exactly 10 characters long, so once the empty
                // case is excluded the Substring(0, 10) comparison stays in range.
                if (distBranchKey != "" && distBranchKey.Substring(0, 10) == "DISTBRANCH" && distGroups != "FILL")
                {
                    if (distGroups != "")
                    {
                        distributorFilter = distributorFilter + " and PDistributor.BranchId in (" + distValues.Substring(0, distValues.ToString().Length - 2) + ")";
                        distGroups = "FILL";
                    }
                }
                // A list whose first key is CUSTBRANCH filters PCustomer.BranchId. Any other
                // unconsumed customer list, such as groups, classes, segments or licence types,
                // falls to the else branch and filters on CustomerDetails.SubGroupId.
                if (custBranchKey != "" && custBranchKey.Substring(0, 10) == "CUSTBRANCH" && customerGroups != "FILL")
                {
                    if (customerGroups != "")
                    {
                        Custfilter = Custfilter + " and PCustomer.BranchId in (" + customerValues.Substring(0, customerValues.ToString().Length - 2) + ")";
                        customerGroups = "FILL";
                    }
                }
                else
                {
                    if (customerGroups != "" && customerGroups != "FILL")
                    {
                        Custfilter = Custfilter + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                        Custfilter = Custfilter + " CustomerDetails.SubGroupId in (" + customerValues.Substring(0, customerValues.ToString().Length - 2) + "))";
                        customerGroups = "FILL";
                    }
                }
                // Default distributor choices keep only customers whose
                // PCustomer.DefaultDistributorId is among the chosen IDs.
                if (defaultDistKey == "DEFAULTDISTRIBUTOR" && defaultDistGroups != "FILL")
                {
                    defaultDistGroups = defaultDistGroups.Remove(1, 4);
                    if (defaultDistGroups != "")
                    {
                        defaultDistributorFilter = defaultDistributorFilter + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in ("
                            + defaultDistValues.Substring(0, defaultDistValues.ToString().Length - 2) + "))";
                        defaultDistGroups = "FILL";
                    }
                }
                else
                {
                    if (defaultDistGroups != "" && defaultDistGroups != "FILL")
                    {
                        defaultDistributorFilter = defaultDistributorFilter + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in ("
                            + defaultDistValues.Substring(0, defaultDistValues.ToString().Length - 2) + "))";
                        defaultDistGroups = "FILL";
                    }
                }
                // Firm choices keep only customers whose PCustomer.GroupFirmId is among the chosen
                // firm IDs.
                if (firmKey == "FIRMNAME" && firmGroups != "FILL")
                {
                    firmGroups = firmGroups.Remove(1, 4);
                    if (firmGroups != "")
                    {
                        firmFilter = firmFilter + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in ("
                            + firmValues.Substring(0, firmValues.ToString().Length - 2) + "))";
                        firmGroups = "FILL";
                    }
                }
                else
                {
                    if (firmGroups != "" && firmGroups != "FILL")
                    {
                        firmFilter = firmFilter + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in ("
                            + firmValues.Substring(0, firmValues.ToString().Length - 2) + "))";
                        firmGroups = "FILL";
                    }
                }

                // Distributor area choices restrict PDistributor.AreaId to the IDs gathered in
                // distValues.
                if (distAreaKey == "DISTAREA" && distGroups != "FILL")
                {
                    distGroups = distGroups.Remove(1, 4);
                    if (distGroups != "" && distGroups != "FILL")
                    {
                        distributorFilter = distributorFilter + " and PDistributor.AreaId in (" + distValues.Substring(0, distValues.ToString().Length - 2) + ")";
                        distGroups = "FILL";
                    }
                }
                else if (distGroups != "" && distGroups != "FILL")
                {
                    distributorFilter = distributorFilter + " DistributorDetails.GroupId in (" + distGroups.Substring(0, distGroups.ToString().Length - 2)
                        + ") and DistributorDetails.SubGroupId in (" + distValues.Substring(0, distValues.ToString().Length - 2) + "))";
                    distGroups = "FILL";
                }
                // Customer geography filters go through vw_CustomerAreaTree and keep customers
                // whose AREAID is among the chosen area IDs. The CITY, DISTRICT, STATE, COUNTRY,
                // SUBZONE and ZONE sections below repeat this shape for their own ID columns.
                if (areaKey == "AREA" && areaGroups != "FILL")
                {
                    areaGroups = areaGroups.Remove(1, 4);
                    if (areaGroups != "" && areaGroups != "FILL")
                    {
                        areaFilter = areaFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in ("
                            + areaValues.Substring(0, areaValues.ToString().Length - 2) + "))";
                        areaGroups = "FILL";
                    }
                }
                else
                {
                    if (areaGroups != "" && areaGroups != "FILL")
                    {
                        areaFilter = areaFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in ("
                            + areaValues.Substring(0, areaValues.ToString().Length - 2) + "))";
                        areaGroups = "FILL";
                    }
                }

                if (cityKey == "CITY" && cityGroups != "FILL")
                {
                    cityGroups = cityGroups.Remove(1, 4);
                    if (cityGroups != "" && cityGroups != "FILL")
                    {
                        cityFilter = cityFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in ("
                            + cityGroups.Substring(0, cityGroups.ToString().Length - 2) + "))";
                        cityGroups = "FILL";
                    }
                }
                else
                {
                    if (cityGroups != "" && cityGroups != "FILL")
                    {
                        // Keeps customers whose CITYID in vw_CustomerAreaTree is among the IDs in
                        // cityValues.
                        cityFilter = cityFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in ("
                            + cityValues.Substring(0, cityValues.ToString().Length - 2) + "))";
                        cityGroups = "FILL";
                    }
                }
                if (districtKey == "DISTRICT" && districtGroups != "FILL")
                {
                    districtGroups = districtGroups.Remove(1, 4);
                    if (districtGroups != "" && districtGroups != "FILL")
                    {
                        districtFilter = districtFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in ("
                            + districtValues.Substring(0, districtValues.ToString().Length - 2) + "))";
                        districtGroups = "FILL";
                    }
                }
                else
                {
                    if (districtGroups != "" && districtGroups != "FILL")
                    {
                        // Keeps customers whose DISTRICTID in vw_CustomerAreaTree is among the
                        // chosen district IDs.
                        districtFilter = districtFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in ("
                            + districtValues.Substring(0, districtValues.ToString().Length - 2) + "))";
                        districtGroups = "FILL";
                    }
                }
                if (stateKey == "STATE" && stateGroups != "FILL")
                {
                    stateGroups = stateGroups.Remove(1, 4);
                    if (stateGroups != "" && stateGroups != "FILL")
                    {
                        stateFilter = stateFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in ("
                            + stateValues.Substring(0, stateValues.ToString().Length - 2) + "))";
                        stateGroups = "FILL";
                    }
                }
                else
                {
                    if (stateGroups != "" && stateGroups != "FILL")
                    {
                        // Keeps customers whose STATEID in vw_CustomerAreaTree is among the chosen
                        // state IDs.
                        stateFilter = stateFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in ("
                            + stateValues.Substring(0, stateValues.ToString().Length - 2) + "))";
                        stateGroups = "FILL";
                    }
                }
                if (countryKey == "COUNTRY" && countryGroups != "FILL")
                {
                    countryGroups = countryGroups.Remove(1, 4);
                    if (countryGroups != "" && countryGroups != "FILL")
                    {
                        countryFilter = countryFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in ("
                            + countryValues.Substring(0, countryValues.ToString().Length - 2) + "))";
                        countryGroups = "FILL";
                    }
                }
                else
                {
                    if (countryGroups != "" && countryGroups != "FILL")
                    {
                        // Keeps customers whose COUNTRYID in vw_CustomerAreaTree is among the
                        // chosen country IDs.
                        countryFilter = countryFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in ("
                            + countryValues.Substring(0, countryValues.ToString().Length - 2) + "))";
                        countryGroups = "FILL";
                    }
                }
                if (subzoneKey == "SUBZONE" && subzoneGroups != "FILL")
                {
                    subzoneGroups = subzoneGroups.Remove(1, 4);
                    if (subzoneGroups != "" && subzoneGroups != "FILL")
                    {
                        subzoneFilter = subzoneFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in ("
                            + subzoneValues.Substring(0, subzoneValues.ToString().Length - 2) + "))";
                        subzoneGroups = "FILL";
                    }
                }
                else
                {
                    if (subzoneGroups != "" && subzoneGroups != "FILL")
                    {
                        // Keeps customers whose SUBZONEID in vw_CustomerAreaTree is among the
                        // chosen subzone IDs.
                        subzoneFilter = subzoneFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in ("
                            + subzoneValues.Substring(0, subzoneValues.ToString().Length - 2) + "))";
                        subzoneGroups = "FILL";
                    }
                }
                if (zoneKey == "ZONE" && zoneGroups != "FILL")
                {
                    zoneGroups = zoneGroups.Remove(1, 4);
                    if (zoneGroups != "" && zoneGroups != "FILL")
                    {
                        zoneFilter = zoneFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in ("
                            + zoneValues.Substring(0, zoneValues.ToString().Length - 2) + "))";
                        zoneGroups = "FILL";
                    }
                }
                else
                {
                    if (zoneGroups != "" && zoneGroups != "FILL")
                    {
                        // Keeps customers whose ZONEID in vw_CustomerAreaTree is among the chosen
                        // zone IDs.
                        zoneFilter = zoneFilter + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in ("
                            + zoneValues.Substring(0, zoneValues.ToString().Length - 2) + "))";
                        zoneGroups = "FILL";
                    }
                }
                // Specific items restrict PItem.itemid directly. This clause is added next to any
                // subgroup or division test in itemFilter, so both must hold.
                if (itemValues != "" && itemValues != "FILL")
                {
                    itemIdFilter = " and PItem.itemid in (" + itemValues.Substring(0, itemValues.ToString().Length - 2) + ")";
                    itemValues = "FILL";
                }
                // IsOutletNameFilter switches the column from PDistributor.DistributorID to
                // PDistributor.OutletsOf. The same distributorValues list feeds either column.
                if (distributorKeys != "" && distributorKeys != "FILL")
                {
                    if (IsOutletNameFilter)
                    {
                        distributorIdFilter = " and PDistributor.OutletsOf in (" + distributorValues.Substring(0, distributorValues.ToString().Length - 2) + ")";
                    }
                    else
                    {
                        distributorIdFilter = " and PDistributor.DistributorID in (" + distributorValues.Substring(0, distributorValues.ToString().Length - 2) + ")";
                    }
                    distributorKeys = "FILL";
                }
                // Distributor groups restrict PDistributor.DistributorGroupID to the gathered
                // group IDs.
                if (distributorGroupKeys != "" && distributorGroupKeys != "FILL")
                {
                    distributorGroupFilter = " and PDistributor.DistributorGroupID in (" + distributorGroupValues.Substring(0, distributorGroupValues.ToString().Length - 2) + ")";
                    distributorGroupKeys = "FILL";
                }
                // Distributor types restrict PDistributor.DistributorTypeid to the gathered type
                // IDs.
                if (distributorTypeGroups != "" && distributorTypeGroups != "FILL")
                {
                    distributorTypeFilter = " and PDistributor.DistributorTypeid in (" + distributorTypeValues.Substring(0, distributorTypeValues.ToString().Length - 2) + ")";
                    distributorTypeGroups = "FILL";
                }
                // Party choices restrict PCustomer.CustomerId to the chosen customer IDs.
                if (partyValues != "" && partyValues != "FILL")
                {
                    partyFilter = " and PCustomer.CustomerId in (" + partyValues.Substring(0, partyValues.ToString().Length - 2) + ")";
                    partyValues = "FILL";
                }
                // GST choices restrict PCustomer.GSTNumber to the chosen numbers.
                if (gstNumberValues != "" && gstNumberValues != "FILL")
                {
                    gstNumberFilter = " and PCustomer.GSTNumber in (" + gstNumberValues.Substring(0, gstNumberValues.ToString().Length - 2) + ")";
                    gstNumberValues = "FILL";
                }

                // Salesman IDs do not become a SQL clause. The trailing comma is dropped, so
                // "12,15," becomes "12,15", and the list is published in Session["UId"].
                if (salesmanGroups != "" && salesmanGroups != "FILL")
                {
                    UId = UId.Substring(0, UId.Length - 1);
                    Session["UId"] = UId;
                    salesmanGroups = "FILL";
                }
                // Manager IDs are quoted and are appended after any salesman IDs with a comma. For
                // example, UId "12" plus "'7','9'," gives "12,'7','9'". The combined list replaces
                // Session["UId"].
                if (managerGroups != "" && managerGroups != "FILL")
                {
                    if (UId.Length > 0)
                    {
                        UId = UId + "," + managerValues.Substring(0, managerValues.Length - 1);
                    }
                    else
                    {
                        UId = managerValues.Substring(0, managerValues.Length - 1);
                    }
                    Session["UId"] = UId;
                    managerGroups = "FILL";
                }
                // Trim removes the final space so that Substring(0, Length - 1) drops only the
                // trailing comma: "'3', '4', " becomes "'3', '4'". The filter targets
                // Pitem.ReportingUOMID.
                if (uomValues != "")
                {
                    uomValues = uomValues.Trim();
                    uomFilter = " and Pitem.ReportingUOMID in(" + uomValues.Substring(0, uomValues.Length - 1) + ")";
                }
                // Uses the same trim-then-cut step to turn dealer codes into a
                // Pdistributor.ERPCODE list.
                if (dealerCodeValues != "")
                {
                    dealerCodeValues = dealerCodeValues.Trim();
                    dealerCodeFilter = " and Pdistributor.ERPCODE in(" + dealerCodeValues.Substring(0, dealerCodeValues.Length - 1) + ")";
                }
                // Uses the same trim-then-cut step to turn reporting ERP codes into a
                // Pdistributor.ReportingERPCODE list.
                if (reportingErpCodeValues != "")
                {
                    reportingErpCodeValues = reportingErpCodeValues.Trim();
                    reportingErpCodeFilter = " and Pdistributor.ReportingERPCODE in(" + reportingErpCodeValues.Substring(0, reportingErpCodeValues.Length - 1) + ")";
                }
                // Territory IDs are resolved to user IDs through Puser, with one ODBC ?
                // placeholder per ID. Trimming and then splitting on commas, with empty entries
                // removed, turns "'5', '8'," into two pieces, which are stripped of spaces and
                // quotes before binding.
                if (territoryValues != "" && territoryValues != "FILL")
                {
                    territoryValues = territoryValues.Trim();
                    string[] territoryIds = territoryValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // FOR XML PATH('') joins the matching userid values into one string such as
                    // "u1,u2,", and SUBSTRING caps it at 200000 characters. ODBC binds parameters
                    // by position, so the loop below adds them in the same order as the
                    // placeholders.
                    strQuery = "SELECT SUBSTRING((SELECT userid + ',' FROM Puser where Puser.TerritoryId in(" + string.Join(",", Array.ConvertAll(territoryIds, t => "?")) + ") ORDER BY userid FOR XML PATH('')),0,200000)";
                    lookupCommand = new OdbcCommand(strQuery, mainConnection);
                    foreach (string territoryId in territoryIds)
                    {
                        lookupCommand.Parameters.Add(new OdbcParameter("TerritoryId", OdbcType.VarChar)).Value = territoryId.Trim().Trim('\'');
                    }
                    // Reading the result with "as string" gives null when the value is a database
                    // null, and the IsNullOrEmpty checks then leave UId unchanged. Otherwise the
                    // trailing comma is dropped and the user IDs are appended after any salesman
                    // or manager IDs.
                    string ref1 = lookupCommand.ExecuteScalar() as string;
                    if (UId.Length > 0 && !string.IsNullOrEmpty(ref1))
                    {
                        UId = UId + "," + ref1.Substring(0, ref1.Length - 1);
                    }
                    else if (!string.IsNullOrEmpty(ref1))
                    {
                        UId = ref1.Substring(0, ref1.Length - 1);
                    }
                    Session["UId"] = UId;
                    territoryValues = "FILL";
                }
                // Designations go through the same kind of Puser lookup. Here the whole trimmed
                // designationValues string is bound to a single placeholder.
                if (designationValues != "" && designationValues != "FILL")
                {
                    designationValues = designationValues.Trim();
                    strQuery = "SELECT SUBSTRING((SELECT userid + ',' FROM Puser where Puser.DesignationId in(?) ORDER BY userid FOR XML PATH('')),0,200000)";
                    lookupCommand = new OdbcCommand(strQuery, mainConnection);
                    lookupCommand.Parameters.Add(new OdbcParameter("DesignationId", OdbcType.VarChar)).Value = designationValues;
                    string ref2 = (string)lookupCommand.ExecuteScalar();
                    // The returned user list loses its trailing comma and is joined to UId with a
                    // comma when UId already has entries.
                    if (UId.Length > 0)
                    {
                        UId = UId + "," + ref2.Substring(0, ref2.Length - 1);
                    }
                    else
                    {
                        UId = ref2.Substring(0, ref2.Length - 1);
                    }
                    Session["UId"] = UId;
                    designationValues = "FILL";
                }

                // Uses the same trim-then-cut step to turn item aliases into a Pitem.ItemAlias
                // list.
                if (itemAliasValues != "")
                {
                    itemAliasValues = itemAliasValues.Trim();
                    itemAliasFilter = " and Pitem.ItemAlias in(" + itemAliasValues.Substring(0, itemAliasValues.Length - 1) + ")";
                }
                // If ddlInvTP's selected index is 0, the filter uses VOUCHERDATE; any other index
                // uses CHALANDATE. Year, month and day each add their own test to dateFilter, so
                // choosing a year and a month yields two ANDed conditions.
                if (yearValues != "")
                {
                    yearValues = yearValues.Trim();
                    if (ddlInvTP.SelectedIndex == 0)
                    {
                        dateFilter = dateFilter + " and YEAR(VOUCHERDATE) in (" + yearValues.Substring(0, yearValues.Length - 1) + ")";
                    }
                    else
                    {
                        dateFilter = dateFilter + " and YEAR(CHALANDATE) in (" + yearValues.Substring(0, yearValues.Length - 1) + ")";
                    }
                }
                if (monthValues != "")
                {
                    monthValues = monthValues.Trim();
                    if (ddlInvTP.SelectedIndex == 0)
                    {
                        dateFilter = dateFilter + " and MONTH(VOUCHERDATE) in (" + monthValues.Substring(0, monthValues.Length - 1) + ")";
                    }
                    else
                    {
                        dateFilter = dateFilter + " and MONTH(CHALANDATE) in (" + monthValues.Substring(0, monthValues.Length - 1) + ")";
                    }
                }
                if (dayValues != "")
                {
                    dayValues = dayValues.Trim();
                    if (ddlInvTP.SelectedIndex == 0)
                    {
                        dateFilter = dateFilter + " and DAY(VOUCHERDATE) in (" + dayValues.Substring(0, dayValues.Length - 1) + ")";
                    }
                    else
                    {
                        dateFilter = dateFilter + " and DAY(CHALANDATE) in (" + dayValues.Substring(0, dayValues.Length - 1) + ")";
                    }
                }
                // Company IDs from the CompanyID field, already quoted, are trimmed of the final
                // comma and added to itemFilter as a PITEM.COMPANYID test.
                if (CompanyID != "")
                {
                    CompanyID = CompanyID.Trim();
                    itemFilter = itemFilter + " and PITEM.COMPANYID in (" + CompanyID.Substring(0, CompanyID.Length - 1) + ")";
                }
                // With at most one key per pass, this loop yields one clause named after the
                // GroupID. For example, key X with values "4","9" gives " and Pitem.XID
                // in("4","9")".
                if (productDictionary.Count > 0)
                {
                    foreach (KeyValuePair<string, string> productLevel in productDictionary)
                    {
                        productLevelFilter = " and Pitem." + productLevel.Key + "ID in("
                            + productLevel.Value + ")";
                    }
                }
                // Runs only when chkAdditionalDetails is checked. Splitting "'1', '2', " on commas
                // gives "'1'", " '2'" and " ". The loop skips the last piece, building "'1',
                // '2',", and the final Substring replaces the trailing comma with ")".
                if (surgeonGroups != "" && surgeonGroups != "FILL" && chkAdditionalDetails.Checked)
                {
                    string[] surgeonIds = surgeonValues.Split(',');
                    surgeonFilter = " and SurgeonMaster.Id in (";
                    for (int surgeonIndex = 0; surgeonIndex < surgeonIds.Length - 1; surgeonIndex++)
                    {
                        surgeonFilter = surgeonFilter + surgeonIds[surgeonIndex] + ",";
                    }
                    surgeonFilter = surgeonFilter.Substring(0, surgeonFilter.Length - 1) + ")";
                    surgeonGroups = "FILL";
                }

                // Appends this pass's fragments to Custfilter in a fixed order. The order of
                // clauses in the result therefore follows this list, not the order of the
                // GroupIDs.
                Custfilter = Custfilter + itemFilter + distributorIdFilter + itemIdFilter + partyFilter + distributorFilter
                    + defaultDistributorFilter + distributorGroupFilter + areaFilter + cityFilter + countryFilter + stateFilter
                    + subzoneFilter + zoneFilter + districtFilter + firmFilter + uomFilter + surgeonFilter + productLevelFilter
                    + dealerCodeFilter + reportingErpCodeFilter + itemAliasFilter + dateFilter + distributorTypeFilter + gstNumberFilter;
                // Clearing the per-pass fragments stops the next pass from appending the same
                // clauses again. The lists set to FILL above do the same for their sources.
                itemFilter = "";
                distributorIdFilter = "";
                itemIdFilter = "";
                partyFilter = "";
                gstNumberFilter = string.Empty;
                distributorFilter = "";
                defaultDistributorFilter = "";
                distributorGroupFilter = "";
                distributorTypeFilter = string.Empty;
                areaFilter = "";
                cityFilter = "";
                countryFilter = "";
                stateFilter = "";
                subzoneFilter = "";
                zoneFilter = districtFilter;
            }
            // After all passes, the display strings are joined with spaces into
            // Session["Criteria"]. Empty parts leave runs of spaces inside the text, and Trim
            // removes only those at the two ends.
            Session["Criteria"] = (brand + " " + flavour + " " + itemsize + " " + itemclass + " " + itemgroup + " " + itemtype + " "
                + Branch + " " + Custgrp + " " + custClass + " " + Division + " " + distarea + " " + arealevel + " " + custarea + " "
                + LicenceType + " " + customerSegmentNames + " " + customerSubSegmentNames + " " + Distributor + " " + DistributorGroup + "  "
                + item + " " + Party + " " + gstNumberNames + " " + Salesman + " " + Country + " " + State + " " + Area + " "
                + District + " " + Subzone + " " + Zone + " " + Manager + " " + FirmName + " " + UOM + " " + ProductTreeWhereInfo + " "
                + DistERPCode + " " + reportingErpCodeNames + " " + territoryNames + " " + designationNames + " " + ItemAlias + " "
                + ItemSubGroup + " " + Year + " " + Month + " " + Day + " " + CompanyName).Trim();
            // Returns the accumulated Custfilter, which is an empty string when the session table
            // held no rows.
            return Custfilter;
        }
    }
}
