/*
 * Turns the report criteria picked on the page into a string of SQL " and ..." conditions for the
 * sales query, and builds a readable summary of those picks in Session["Criteria"]. The criteria
 * come from Session["grpList"] as rows tagged with a GroupID, a "Level: value" name and an ID. The
 * method walks the distinct GroupIDs in alphabetical order. On each pass it folds that group's
 * rows into ID lists and display labels, then turns every list that has content and is not yet
 * marked FILL into a clause and appends it to the Custfilter member. Salesman, manager, territory
 * and designation picks feed a user-ID list kept in UId and Session["UId"]; AREA IDs go back
 * through the out parameter, and EscapeLiteral doubles the quotes in values placed between SQL
 * single quotes.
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
using clsLibrary;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace pridaTia
{
    public partial class SalesAnalysis : System.Web.UI.Page
    {
        /// <summary>
        /// Function for creating Where Clause
        /// </summary>
        /// <param name="AreaFilterIds"></param>
        /// <returns></returns>
        public string getWhereClauseFromCriteria(out string AreaFilterIds)
        {
            // Item-side clause for the current pass, holding a division and/or item sub-group
            // subquery plus any company filter; it is folded into Custfilter and cleared at the
            // end of every pass.
            string itemFilter = "";
            // Custfilter is a page member, not a local, and is both the accumulator and the return
            // value. Resetting it here gives each call a fresh result, because every pass of the
            // GroupID loop only appends to it.
            Custfilter = "";
            // The strings from here to uomCond hold finished SQL fragments that each start with "
            // and ". They are built from the matching ID lists after the group blocks and joined
            // into Custfilter in one fixed order at the end of each pass.
            string custDefDistBillTo = "";
            string custFirmCond = "";
            string distributorCond = "";
            string custCity = "";
            string custDistrict = "";
            string custState = "";
            string custCountry = "";
            string custSubzone = "";
            string custZone = "";
            // The *Key strings hold the first few characters of a shared group list, for example
            // the first 8 of custGroup. They decide which table column that shared list filters
            // on; since they are declared outside the loop, they keep their value across passes.
            string routeKey = "";
            string custAreaKey = "";
            string distAreaKey = "";
            string custBranchKey = "";
            string distBranchKey = "";
            string districtKey = "";
            // Filled from DISTRIBUTORGROUP IDs with a PDistributor.DistributorGroupID condition.
            string distOfUserCondition = "";
            string surgeonCode = "";
            string uomCond = "";
            string DistERPCodeCond = "";
            string itemAliasCond = "";
            // Receives the Pitem column condition built from the structured product tree
            // dictionary further down.
            string itemTreeCond = string.Empty;
            // ProductTreeWhereInfo is a page member that holds the display text for product-tree
            // picks; it is cleared on each call because the tree block only appends to it.
            ProductTreeWhereInfo = string.Empty;
            // Text before the first colon of a row's Name column, e.g. "Brand: Soap" gives
            // "Brand". It is reused by every block to strip that prefix from all but the first
            // label of a group.
            string levelName = string.Empty;

            // Both members start from the same session table. newDataTable keeps every selected
            // row for the per-group Select calls, while dataTable is replaced just below by a
            // one-column table of distinct GroupIDs. When the session holds no table, both are
            // null and the loop does not run.
            newDataTable = (DataTable)Session["grpList"];
            dataTable = (DataTable)Session["grpList"];

            // Loads the criteria table kept under Session["dtCra"] into the criteriaTable member.
            criteriaTable = (DataTable)(Session["dtCra"]);

            // The label members below are shared with the rest of the page. Each block only
            // appends to them, so they are reset here to keep one call's labels from carrying into
            // the next.
            Area = "";
            District = "";
            State = "";
            Country = "";
            Zone = "";
            Subzone = "";
            // UId collects user IDs as a comma-separated list. The salesman, manager, territory
            // and designation steps each add to it and copy the result into Session["UId"].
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
            Manager = "";
            UOM = "";
            DistERPCode = "";
            ItemAlias = "";
            Party = "";
            Year = "";
            Month = "";
            Day = "";
            // CompanyName gets the display label, while CompanyID gets the quoted, escaped IDs
            // that go straight into the PITEM.COMPANYID condition.
            CompanyName = "";
            CompanyID = "";
            ItemSubGroup = "";

            // DISTBRANCH and DISTAREA rows both put quoted IDs into distSubGroup and column-0
            // values into distGroup. The leading characters of distGroup later decide whether
            // distSubGroup filters PDistributor.BranchId or PDistributor.AreaId.
            string distSubGroup = "";
            string distGroup = "";
            // AREA IDs are collected here unquoted and comma-separated. No WHERE clause is built
            // from them in this method; they are handed back through AreaFilterIds.
            string strAllAreaId = "";
            // Quoted CITY IDs. The matching areaGroup only has to be non-empty to trigger the
            // vw_CustomerAreaTree CITYID subquery.
            string cityCondition = "";
            string areaGroup = "";
            string districtCondition = "";
            string districtGroup = "";
            string stateCondition = "";
            string stateGroup = "";
            string countryCondition = "";
            string countryGroup = "";
            string subzoneCondition = "";
            string subzoneGroup = "";
            string zoneCondition = "";
            string zoneGroup = "";
            // custGroup is shared by the branch, customer area, customer group, class, segment,
            // sub-segment, licence type and octroi zone blocks. Its leading characters pick the
            // column, while custSubGrpCondition carries the IDs of whichever of those groups
            // filled it last.
            string custGroup = "";
            string routeGroup = "";
            string brandGroup = "";
            string custSubGrpCondition = "";
            // Quoted ROUTE IDs for the PCustomer.RouteId condition. The ROUTE block clears this
            // list before filling it.
            string routeCondition = "";
            // Itemsearch holds the IDs of the item-group block that ran most recently (BRAND
            // through ITEMSUBGROUP). Each of those blocks clears it first, so only the latest
            // group's IDs reach the ItemDetails.SubGroupId filter.
            string Itemsearch = "";
            string divisionCondition = "";
            string distributorGroup = "";
            string salesManGroup = "";
            string defdistCondition = "";
            string firmCondition = "";
            string itemCondition = "";
            string itemCond = "";
            // Collects the YEAR, MONTH and DAY date conditions. The date column depends on the
            // ddlInvTP selection.
            string dateCond = "";
            string DistERPCodeCondition = "";
            string itemAliasCondition = "";
            string yearCondition = "";
            string monthCondition = "";
            string dayCondition = "";
            string distCond = "";
            string distCondition = "";
            string distGroupCondition = "";
            string distGroupList = "";
            string custClasssubsegment = "";
            string custClasssegment = "";
            string partyCondition = "";
            string partyCond = "";
            string defdistgroupList = "";
            string firmGroup = "";
            string managerGroup = "";
            // Manager user IDs with a bare trailing comma, merged into UId after the MANAGER
            // block.
            string managerConditionId = "";
            string surgeonGroup = "";
            string surgeonCondition = "";
            string uomCondition = "";
            // rptInterest is the display label and rptInterestCondition holds the quoted IDs for
            // the REPORTINGERPCODE group, which filters Pdistributor.ReportingERPCODE.
            string rptInterest = string.Empty;
            string rptInterestCondition = string.Empty;
            string rptInterestCond = string.Empty;
            string distTypeCondition = string.Empty;
            string distTypeGroup = string.Empty;
            string distTypeCond = string.Empty;
            // Territory and designation IDs are not turned into SQL directly. They are looked up
            // in Puser to get user IDs, which are then merged into UId.
            string terr = string.Empty;
            string terrCondition = string.Empty;
            string Designation = string.Empty;
            string designationCondition = string.Empty;
            string gstNumber = string.Empty;
            string gstNumberCondition = string.Empty;
            string gstNumberGroup = string.Empty;
            string gstNumberCond = string.Empty;
            string SalesDivision = string.Empty;
            string salesDivisionCondition = string.Empty;
            string salesDivisionCond = string.Empty;
            string DistSalesAssistant = string.Empty;
            string distSalesmanCondition = string.Empty;
            string distSalesAssistantCond = string.Empty;
            string ZoneName = string.Empty;
            string zoneNameCondition = string.Empty;
            string zoneNameCond = string.Empty;
            string Continent = string.Empty;
            string continentCondition = string.Empty;
            string continentCond = string.Empty;
            string MarketName = string.Empty;
            string marketNameCondition = string.Empty;
            string marketNameCond = string.Empty;
            string DivisionName = string.Empty;
            string divisionNameCondition = string.Empty;
            string divisionNameCond = string.Empty;
            string ClusterName = string.Empty;
            string clusterNameCondition = string.Empty;
            string clusterNameCond = string.Empty;
            string AreaName = string.Empty;
            string areaNameCondition = string.Empty;
            string areaNameCond = string.Empty;
            string AreaCountry = string.Empty;
            string tblAreaCountryCondition = string.Empty;
            string areaCountryCond = string.Empty;
            string AreaState = string.Empty;
            string tblAreaStateCondition = string.Empty;
            string areaStateCond = string.Empty;
            string AreaDistrict = string.Empty;
            string tblAreaDistrictCondition = string.Empty;
            string areaDistrictCond = string.Empty;

            int k;
            int j;
            // An empty array makes GetUpperBound(0) return -1, so the loop runs zero times when
            // the session has no grouping table. In that case the result is an empty string and
            // AreaFilterIds is empty.
            DataRow[] drr = new DataRow[0];


            //To set Level Count
            Session["ColNo"] = 0;
            //TO Store Dept Code & levelName in Dictionary for making where condition in Query for Structured Product Tree
            Dictionary<string, string> TreenodeCode = new Dictionary<string, string>();
            // StrnodeCode is a working copy of one dictionary value while another quoted code is
            // added to it; strOldIdCode only receives the TryGetValue output.
            string StrnodeCode = "";
            string strOldIdCode = "";
            // Set only by an OUTLETSOF pass and never reset within the call. Once true, it
            // switches the distributor clause from PDistributor.DistributorID to
            // PDistributor.OutletsOf for the rest of the call.
            bool BIsSingleOutlet = false;
            // Receives the comma-joined user IDs returned by the territory lookup, or null when
            // the scalar is not a string.
            string strRptInterestCond = "";
            // Receives the comma-joined user IDs returned by the designation lookup.
            string strJobDutyCond = "";
            // The ordering list is computed once per call, before any criteria are walked, and
            // stored in the orderBy member.
            orderBy = getOrderList();

            if (dataTable != null)
            {
                string[] dataType = { "GroupID" };

                // ToTable(true, ...) keeps one row per distinct GroupID. Each group therefore gets
                // one pass of the loop, however many values the user picked in it.
                dataTable = dataTable.DefaultView.ToTable(true, dataType);
                // Sorting by GroupID fixes the pass order alphabetically, e.g. BRAND, then
                // DIVISION, then STATE. Clauses that depend on lists filled in earlier passes,
                // such as division with brand, rely on this order.
                drr = dataTable.Select("", "GroupID ASC");
            }
            // One pass per distinct GroupID. Only the blocks whose ID equals drr[k][0] collect
            // rows. The key and clause section after the blocks runs on every pass and emits any
            // list that has content and is not yet FILL.
            for (k = 0; k <= drr.GetUpperBound(0); k++)
            {
                // Starts each pass with an empty dictionary, so the product-tree condition
                // reflects only the rows of the current group.
                TreenodeCode.Clear();
                // Records the last block entered in the session before each step. If an exception
                // escapes, Session["ErrorPosition"] still names the block that was reached.
                Session["ErrorPosition"] = "Before BRAND";
                if (drr[k][0].ToString() == "BRAND")
                {
                    Itemsearch = "";
                    DataRow[] drt;

                    // Each block re-reads its group's rows from the full table in Name order.
                    // Column 1 is the "Level: value" label, column 2 is the ID used in SQL, and
                    // column 0 is appended to the group list.
                    drt = newDataTable.Select("GroupID = 'BRAND'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        //LevelName
                        levelName = drt[i][1].ToString();
                        // Everything before the first colon. A Name without a colon makes IndexOf
                        // return -1 and Substring throw ArgumentOutOfRangeException, so every
                        // selected row's Name has to contain ':'.
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        // Brand IDs are written unquoted after Convert.ToInt32, so a non-numeric
                        // ID throws FormatException. The other item groups quote and escape their
                        // IDs instead.
                        Itemsearch = Itemsearch + Convert.ToInt32(drt[i][2].ToString()) + ", ";
                        // brandGroup is only tested for being non-empty or FILL, never parsed.
                        // IndexOf returns -1 when the marker is absent, so the append runs unless
                        // the marker sits at position 0.
                        j = brandGroup.IndexOf("\"BRAND\"");
                        int tl;
                        if (j != 0)
                        {
                            brandGroup = brandGroup + drt[i][0].ToString() + ", ";
                        }
                        // The "Level: " prefix is kept only on the first label. With brand empty,
                        // IndexOf returns -1 and "Brand: Soap" is appended whole. Brand then
                        // starts with "Brand: ", IndexOf returns 0, and the next row adds only
                        // "Oil", giving "Brand: Soap, Oil, ".
                        tl = brand.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            brand = brand + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            brand = brand + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before FLAVOUR";
                // Same collection as BRAND, but the IDs are quoted, escaped strings. They replace
                // any brand IDs already in Itemsearch, so the SubGroupId filter then uses the
                // flavour IDs.
                if (drr[k][0].ToString() == "FLAVOUR")
                {
                    Itemsearch = "";
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {

                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        // Each ID becomes "'value', ". The two trailing characters are cut off
                        // when the IN list is built, e.g. "'A', 'B', " becomes "'A', 'B'".
                        Itemsearch = Itemsearch + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = brandGroup.IndexOf("\"FLAVOUR\"");
                        int tl;
                        if (j != 0)
                        {
                            brandGroup = brandGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = flavour.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            flavour = flavour + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            flavour = flavour + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }

                    }
                }
                Session["ErrorPosition"] = "Before ITEMSIZE";
                // ITEMSIZE follows the FLAVOUR pattern. It feeds the same Itemsearch and
                // brandGroup, and its label goes into itemsize.
                if (drr[k][0].ToString() == "ITEMSIZE")
                {
                    Itemsearch = "";
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        Itemsearch = Itemsearch + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = brandGroup.IndexOf("ITEMSIZE");
                        int tl;
                        if (j != 0)
                        {
                            brandGroup = brandGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = itemsize.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            itemsize = itemsize + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            itemsize = itemsize + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before ITEMCLASS";
                // ITEMCLASS feeds Itemsearch and brandGroup in the same way, with its label in
                // itemclass.
                if (drr[k][0].ToString() == "ITEMCLASS")
                {
                    Itemsearch = "";
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        Itemsearch = Itemsearch + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = brandGroup.IndexOf("ITEMCLASS");
                        int tl;
                        if (j != 0)
                        {
                            brandGroup = brandGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = itemclass.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            itemclass = itemclass + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            itemclass = itemclass + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before ITEMTYPE";
                // ITEMTYPE feeds Itemsearch and brandGroup, with its label in itemtype.
                if (drr[k][0].ToString() == "ITEMTYPE")
                {
                    Itemsearch = "";
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        Itemsearch = Itemsearch + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = brandGroup.IndexOf("ITEMTYPE");
                        int tl;
                        if (j != 0)
                        {
                            brandGroup = brandGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = itemtype.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            itemtype = itemtype + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            itemtype = itemtype + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before ITEMGROUP";
                // ITEMGROUP feeds Itemsearch and brandGroup, with its label in itemgroup.
                if (drr[k][0].ToString() == "ITEMGROUP")
                {
                    Itemsearch = "";
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        Itemsearch = Itemsearch + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = brandGroup.IndexOf("ITEMGROUP");
                        int tl;
                        if (j != 0)
                        {
                            brandGroup = brandGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = itemgroup.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            itemgroup = itemgroup + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            itemgroup = itemgroup + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before ITEMSUBGROUP";
                // ITEMSUBGROUP does not derive levelName. It compares and strips the fixed prefix
                // "ITEMSUBGROUP: " instead.
                if (drr[k][0].ToString() == "ITEMSUBGROUP")
                {

                    Itemsearch = "";
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        Itemsearch = Itemsearch + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = brandGroup.IndexOf("ITEMSUBGROUP");
                        int tl;
                        if (j != 0)
                        {
                            brandGroup = brandGroup + drt[i][0].ToString() + ", ";
                        }
                        // Only labels that begin with the literal "ITEMSUBGROUP: " are shortened
                        // after the first. A row labelled with any other prefix is appended in
                        // full every time.
                        tl = ItemSubGroup.IndexOf("ITEMSUBGROUP: ");
                        if (tl != 0)
                        {
                            ItemSubGroup = ItemSubGroup + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            ItemSubGroup = ItemSubGroup + (drt[i][1].ToString()).Replace("ITEMSUBGROUP: ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DISTBRANCH";
                // DISTBRANCH rows go into the shared distributor lists. When column 0 holds
                // DISTBRANCH, distGroup starts with those 10 characters, and that prefix later
                // selects the PDistributor.BranchId condition.
                if (drr[k][0].ToString() == "DISTBRANCH")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DISTBRANCH'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        // Quoted, escaped branch IDs, appended after any DISTAREA IDs gathered on
                        // an earlier pass.
                        distSubGroup = distSubGroup + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        j = distGroup.IndexOf("DISTBRANCH");
                        int tl;
                        if (j != 0)
                        {
                            distGroup = distGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = distarea.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            distarea = distarea + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            distarea = distarea + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before CUSTBRANCH";
                // CUSTBRANCH clears custSubGrpCondition before filling, so only its own IDs are
                // applied. custGroup keeps growing across customer-side groups until the clause
                // step sets it to FILL.
                if (drr[k][0].ToString() == "CUSTBRANCH")
                {
                    custSubGrpCondition = "";

                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'CUSTBRANCH'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        // Quoted branch IDs. A "CUSTBRANCH" prefix on custGroup sends them to
                        // PCustomer.BranchId.
                        custSubGrpCondition = custSubGrpCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        j = custGroup.IndexOf("CUSTBRANCH");
                        int tl;
                        if (j != 0)
                        {
                            custGroup = custGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = Branch.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Branch = Branch + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Branch = Branch + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }



                Session["ErrorPosition"] = "Before BRANCH";
                // BRANCH shares custSubGrpCondition, custGroup and the Branch label with
                // CUSTBRANCH.
                if (drr[k][0].ToString() == "BRANCH")
                {
                    custSubGrpCondition = "";

                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'BRANCH'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        custSubGrpCondition = custSubGrpCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        j = custGroup.IndexOf("BRANCH");
                        int tl;
                        if (j != 0)
                        {
                            // BRANCH rows are appended with a leading space and extra spaces, e.g.
                            // " BRANCH  , ". This prefix matches neither CUSTAREA nor CUSTBRANCH,
                            // so its IDs end up in the CustomerDetails.SubGroupId subquery.
                            custGroup = custGroup + " " + drt[i][0].ToString() + "  , ";
                        }

                        tl = Branch.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Branch = Branch + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Branch = Branch + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before CUSTAREA";
                // When column 0 holds CUSTAREA, custGroup starts with "CUSTAREA, ". Its first 8
                // characters then set custAreaKey and route these IDs into the
                // CustomerDetails.SubGroupId subquery.
                if (drr[k][0].ToString() == "CUSTAREA")
                {
                    custSubGrpCondition = "";

                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'CUSTAREA'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        custSubGrpCondition = custSubGrpCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        j = custGroup.IndexOf("CUSTAREA");
                        int tl;
                        if (j != 0)
                        {
                            custGroup = custGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = custarea.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            custarea = custarea + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            custarea = custarea + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }



                Session["ErrorPosition"] = "Before DISTAREA";
                // DISTAREA rows join the shared distributor lists. A "DISTAREA" prefix on
                // distGroup later selects the PDistributor.AreaId condition.
                if (drr[k][0].ToString() == "DISTAREA")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        distSubGroup = distSubGroup + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        j = distGroup.IndexOf("DISTAREA");
                        int tl;
                        if (j != 0)
                        {
                            distGroup = distGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = distarea.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            distarea = distarea + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            distarea = distarea + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before AREA";
                if (drr[k][0].ToString() == "AREA")
                {
                    // Copies the session login ID into the strLoginId member when AREA criteria
                    // are present.
                    strLoginId = (string)Session["LoginId"];
                    strAllAreaId += "";
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'AREA'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        // strVal ends up holding the last AREA ID read.
                        strVal = drt[i][2].ToString();
                        // IDs are added unquoted with a bare comma, e.g. "12,15,". The trailing
                        // comma is removed when AreaFilterIds is set after the loop.
                        strAllAreaId += drt[i][2].ToString() + ",";
                    }
                }

                Session["ErrorPosition"] = "Before CITY";
                // CITY IDs feed the vw_CustomerAreaTree CITYID subquery, and their labels go into
                // Area.
                if (drr[k][0].ToString() == "CITY")
                {
                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'CITY'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        cityCondition = cityCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = areaGroup.IndexOf("CITY");
                        int tl;
                        if (j != 0)
                        {
                            areaGroup = areaGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = Area.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Area = Area + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Area = Area + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DISTAREA";
                // Appends to the same distSubGroup, distGroup and distarea strings as the DISTAREA
                // block above, and matches the same GroupID.
                if (drr[k][0].ToString() == "DISTAREA")
                {
                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        distSubGroup = distSubGroup + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";


                        j = distGroup.IndexOf("DISTAREA");
                        int tl;
                        if (j != 0)
                        {
                            distGroup = distGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = distarea.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            distarea = distarea + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            distarea = distarea + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DISTRICT";
                // DISTRICT IDs feed the DISTRICTID subquery on vw_CustomerAreaTree, and their
                // labels go into District.
                if (drr[k][0].ToString() == "DISTRICT")
                {
                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'DISTRICT'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        districtCondition = districtCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = districtGroup.IndexOf("DISTRICT");
                        int tl;
                        if (j != 0)
                        {
                            districtGroup = districtGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = District.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            District = District + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            District = District + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before STATE";
                // STATE IDs feed the STATEID subquery, and their labels go into State.
                if (drr[k][0].ToString() == "STATE")
                {
                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'STATE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        stateCondition = stateCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = stateGroup.IndexOf("STATE");
                        int tl;
                        if (j != 0)
                        {
                            stateGroup = stateGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = State.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            State = State + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            State = State + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }


                Session["ErrorPosition"] = "Before COUNTRY";
                // COUNTRY IDs feed the COUNTRYID subquery, and their labels go into Country.
                if (drr[k][0].ToString() == "COUNTRY")
                {
                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'COUNTRY'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        countryCondition = countryCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = countryGroup.IndexOf("COUNTRY");
                        int tl;
                        if (j != 0)
                        {
                            countryGroup = countryGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = Country.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Country = Country + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Country = Country + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before SUBZONE";
                // SUBZONE IDs feed the SUBZONEID subquery, and their labels go into Subzone.
                if (drr[k][0].ToString() == "SUBZONE")
                {
                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'SUBZONE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        subzoneCondition = subzoneCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = subzoneGroup.IndexOf("SUBZONE");
                        int tl;
                        if (j != 0)
                        {
                            // The quoted column-0 text here only makes subzoneGroup non-empty. The
                            // IN list itself is built from subzoneCondition.
                            subzoneGroup = subzoneGroup + "''" + drt[i][0].ToString() + "'', ";
                        }
                        tl = Subzone.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Subzone = Subzone + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Subzone = Subzone + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }


                Session["ErrorPosition"] = "Before ZONE";
                // ZONE IDs feed the ZONEID subquery, and their labels go into Zone.
                if (drr[k][0].ToString() == "ZONE")
                {
                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'ZONE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        // Zone IDs are left-padded with zeros to 15 characters before quoting,
                        // e.g. "42" becomes '000000000000042'. This fixed width is what the ZONEID
                        // comparison receives.
                        zoneCondition = zoneCondition + "'" + EscapeLiteral(drt[i][2].ToString().PadLeft(15, '0')) + "', ";
                        j = zoneGroup.IndexOf("ZONE");
                        int tl;
                        if (j != 0)
                        {
                            zoneGroup = zoneGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = Zone.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Zone = Zone + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Zone = Zone + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }


                Session["ErrorPosition"] = "Before CUSTOMERGROUP";
                // CUSTOMERGROUP replaces custSubGrpCondition with its own IDs and adds to
                // custGroup. Unless custGroup starts with CUSTAREA or CUSTBRANCH, the IDs go into
                // CustomerDetails.SubGroupId.
                if (drr[k][0].ToString() == "CUSTOMERGROUP")
                {
                    custSubGrpCondition = "";

                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        custSubGrpCondition = custSubGrpCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = custGroup.IndexOf("CUSTOMERGROUP");
                        int tl;
                        if (j != 0)
                        {
                            custGroup = custGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = Custgrp.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Custgrp = Custgrp + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Custgrp = Custgrp + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before LICENCETYPE";
                // LICENCETYPE uses the same shared customer lists, with its label in LicenceType.
                if (drr[k][0].ToString() == "LICENCETYPE")
                {
                    custSubGrpCondition = "";

                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        custSubGrpCondition = custSubGrpCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = custGroup.IndexOf("LICENCETYPE");
                        int tl;
                        if (j != 0)
                        {
                            custGroup = custGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = LicenceType.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            LicenceType = LicenceType + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            LicenceType = LicenceType + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before CUSTOMERCLASS";
                // CUSTOMERCLASS uses the shared customer lists. Its label goes into custClass,
                // which CUSTOMERCLASS2 also appends to.
                if (drr[k][0].ToString() == "CUSTOMERCLASS")
                {
                    custSubGrpCondition = "";

                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        custSubGrpCondition = custSubGrpCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = custGroup.IndexOf("CUSTOMERCLASS");
                        int tl;
                        if (j != 0)
                        {
                            custGroup = custGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = custClass.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            custClass = custClass + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            custClass = custClass + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
                // CUSTOMERSEGMENT uses the shared customer lists, with its label in
                // custClasssegment.
                if (drr[k][0].ToString() == "CUSTOMERSEGMENT")
                {
                    custSubGrpCondition = "";

                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        custSubGrpCondition = custSubGrpCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = custGroup.IndexOf("CUSTOMERSEGMENT");
                        int tl;
                        if (j != 0)
                        {
                            custGroup = custGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = custClasssegment.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            custClasssegment = custClasssegment + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            custClasssegment = custClasssegment + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
                // CUSTOMERSUBSEGMENT uses the shared customer lists, with its label in
                // custClasssubsegment.
                if (drr[k][0].ToString() == "CUSTOMERSUBSEGMENT")
                {
                    custSubGrpCondition = "";

                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        custSubGrpCondition = custSubGrpCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = custGroup.IndexOf("CUSTOMERSUBSEGMENT");
                        int tl;
                        if (j != 0)
                        {
                            custGroup = custGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = custClasssubsegment.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            custClasssubsegment = custClasssubsegment + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            custClasssubsegment = custClasssubsegment + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before ROUTE";
                // ROUTE clears its ID list first and keeps no display label. routeGroup starting
                // with "ROUTE" later triggers the PCustomer.RouteId condition.
                if (drr[k][0].ToString() == "ROUTE")
                {
                    routeCondition = "";

                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'ROUTE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        routeCondition = routeCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = routeGroup.IndexOf("ROUTE");
                        if (j != 0)
                        {
                            routeGroup = routeGroup + drt[i][0].ToString() + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
                // CUSTOMERCLASS2 shares the custClass label and the customer lists with
                // CUSTOMERCLASS.
                if (drr[k][0].ToString() == "CUSTOMERCLASS2")
                {
                    custSubGrpCondition = "";

                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        custSubGrpCondition = custSubGrpCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = custGroup.IndexOf("CUSTOMERCLASS2");
                        int tl;
                        if (j != 0)
                        {
                            custGroup = custGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = custClass.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            custClass = custClass + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            custClass = custClass + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DIVISION";
                // DIVISION has no separate group list. A non-empty divisionCondition by itself
                // triggers the BRANCHDIVISIONITEM subquery.
                if (drr[k][0].ToString() == "DIVISION")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DIVISION'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        divisionCondition = divisionCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        int tl;
                        tl = Division.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Division = Division + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Division = Division + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DISTRIBUTOR";
                // DISTRIBUTOR IDs go into distCondition as unquoted integers via int.Parse, which
                // throws on non-numeric text. OUTLETSOF rows append quoted IDs to the same list.
                if (drr[k][0].ToString() == "DISTRIBUTOR")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DISTRIBUTOR'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        distCondition = distCondition + int.Parse(drt[i][2].ToString()) + ", ";
                        // Here the marker is the level name itself, not a fixed GroupID text. The
                        // list still only needs to be non-empty to trigger the distributor clause.
                        j = distributorGroup.IndexOf(levelName);
                        int tl;
                        if (j != 0)
                        {
                            distributorGroup = distributorGroup + drt[i][0].ToString() + ", ";

                        }

                        tl = Distributor.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Distributor = Distributor + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Distributor = Distributor + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DISTRIBUTORGROUP";
                // DISTRIBUTORGROUP IDs go into the PDistributor.DistributorGroupID condition, and
                // their labels go into DistributorGroup.
                if (drr[k][0].ToString() == "DISTRIBUTORGROUP")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DISTRIBUTORGROUP'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        distGroupCondition = distGroupCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = distGroupList.IndexOf("DISTRIBUTORGROUP");
                        int tl;
                        if (j != 0)
                        {
                            distGroupList = distGroupList + drt[i][0].ToString() + ", ";

                        }


                        tl = DistributorGroup.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            DistributorGroup = DistributorGroup + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            DistributorGroup = DistributorGroup + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DISTRIBUTORTYPE";
                // DISTRIBUTORTYPE IDs are parsed as integers and written unquoted. The type group
                // keeps no display label.
                if (drr[k][0].ToString() == "DISTRIBUTORTYPE")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DISTRIBUTORTYPE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        distTypeCondition = distTypeCondition + int.Parse(drt[i][2].ToString()) + ", ";
                        j = distTypeGroup.IndexOf("DISTRIBUTORTYPE");
                        if (j != 0)
                        {
                            distTypeGroup = distTypeGroup + drt[i][0].ToString() + ", ";

                        }
                    }
                }


                Session["ErrorPosition"] = "Before DEFAULTDISTRIBUTOR";
                // DEFAULTDISTRIBUTOR clears its list and collects quoted IDs for the
                // PCustomer.DefaultDistributorId subquery, with no display label.
                if (drr[k][0].ToString() == "DEFAULTDISTRIBUTOR")
                {
                    defdistCondition = "";

                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DEFAULTDISTRIBUTOR'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        defdistCondition = defdistCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = defdistgroupList.IndexOf("DEFAULTDISTRIBUTOR");
                        if (j != 0)
                        {
                            defdistgroupList = defdistgroupList + drt[i][0].ToString() + ", ";

                        }
                    }
                }

                Session["ErrorPosition"] = "Before FIRMNAME";
                // FIRMNAME clears its list and collects quoted IDs for the PCustomer.GroupFirmId
                // subquery.
                if (drr[k][0].ToString() == "FIRMNAME")
                {
                    firmCondition = "";

                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'FIRMNAME'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        firmCondition = firmCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        j = firmGroup.IndexOf("FIRMNAME");
                        int tl;
                        if (j != 0)
                        {
                            firmGroup = firmGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = FirmName.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            FirmName = FirmName + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            FirmName = FirmName + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before SALESMAN";
                // SALESMAN IDs go unquoted into UId with a bare comma. The salesman step after the
                // blocks trims that comma and stores the list in Session["UId"].
                if (drr[k][0].ToString() == "SALESMAN")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'SALESMAN'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        UId = UId + drt[i][2].ToString() + ",";

                        j = salesManGroup.IndexOf("SALESMAN");
                        int tl;
                        if (j != 0)
                        {
                            salesManGroup = salesManGroup + drt[i][0].ToString() + ", ";

                        }
                        tl = Salesman.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Salesman = Salesman + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Salesman = Salesman + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }

                    }
                }

                Session["ErrorPosition"] = "Before PARTY";
                // PARTY IDs are matched directly against PCustomer.CustomerId; a non-empty
                // partyCondition is the trigger.
                if (drr[k][0].ToString() == "PARTY")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'PARTY'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        partyCondition = partyCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = Party.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Party = Party + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Party = Party + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before GSTNumber";
                // GSTNUMBER values are matched against PCustomer.GSTNumber as quoted strings.
                if (drr[k][0].ToString() == "GSTNUMBER")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'GSTNUMBER'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        gstNumberCondition = gstNumberCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        j = gstNumberGroup.IndexOf("GSTNUMBER");
                        int tl;
                        if (j != 0)
                        {
                            gstNumberGroup = gstNumberGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = gstNumber.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            gstNumber = gstNumber + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            gstNumber = gstNumber + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before ITEM";
                // ITEM IDs become a direct PItem.itemid IN list, separate from the item sub-group
                // filter.
                if (drr[k][0].ToString() == "ITEM")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'ITEM'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        itemCondition = itemCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = item.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            item = item + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            item = item + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }



                Session["ErrorPosition"] = "Before OCTROIZONE";
                // OCTROIZONE uses the shared customer lists and appends to the same Custgrp label
                // as CUSTOMERGROUP.
                if (drr[k][0].ToString() == "OCTROIZONE")
                {
                    custSubGrpCondition = "";

                    DataRow[] drt;

                    drt = newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));

                        custSubGrpCondition = custSubGrpCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = custGroup.IndexOf("OCTROIZONE");
                        int tl;
                        if (j != 0)
                        {
                            custGroup = custGroup + drt[i][0].ToString() + ", ";
                        }
                        tl = Custgrp.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Custgrp = Custgrp + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Custgrp = Custgrp + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }


                Session["ErrorPosition"] = "Before MANAGER";
                // MANAGER IDs are collected with bare commas in managerConditionId and merged into
                // UId after any salesman IDs.
                if (drr[k][0].ToString() == "MANAGER")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'MANAGER'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        managerConditionId = managerConditionId + drt[i][2].ToString() + ",";

                        j = managerGroup.IndexOf("MANAGER");
                        int tl;
                        if (j != 0)
                        {
                            managerGroup = managerGroup + drt[i][0].ToString() + ", ";

                        }
                        tl = Manager.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Manager = Manager + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Manager = Manager + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before UOM";
                // UOM IDs feed the Pitem.ReportingUOMID condition.
                if (drr[k][0].ToString() == "UOM")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'UOM'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        uomCondition = uomCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        int tl;
                        tl = UOM.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            UOM = UOM + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            UOM = UOM + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before SURGEON";
                // SURGEON IDs feed the SurgeonMaster.Id condition, which is added only when
                // chkAdditionalDetails is checked.
                if (drr[k][0].ToString() == "SURGEON")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'SURGEON'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        surgeonCondition = surgeonCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        j = surgeonGroup.IndexOf("MANAGER");
                        if (j != 0)
                        {
                            surgeonGroup = surgeonGroup + drt[i][0].ToString() + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DEALERCODE";
                // DEALERCODE values feed the Pdistributor.ERPCODE condition, with labels in
                // DistERPCode.
                if (drr[k][0].ToString() == "DEALERCODE")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DEALERCODE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        DistERPCodeCondition = DistERPCodeCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";
                        int tl;
                        tl = DistERPCode.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            DistERPCode = DistERPCode + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            DistERPCode = DistERPCode + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DEALERReportingERPCODE";
                // REPORTINGERPCODE values feed Pdistributor.ReportingERPCODE, with labels in
                // rptInterest.
                if (drr[k][0].ToString() == "REPORTINGERPCODE")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'REPORTINGERPCODE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        rptInterestCondition = rptInterestCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = rptInterest.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            rptInterest = rptInterest + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            rptInterest = rptInterest + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before Territory Name";
                // TERRITORY IDs are quoted here but not escaped. The territory step later splits
                // them, strips the spaces and quotes, and binds each one as an ODBC parameter.
                if (drr[k][0].ToString() == "TERRITORY")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'TERRITORY'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        terrCondition = terrCondition + "'" + drt[i][2].ToString() + "', ";

                        int tl;
                        tl = terr.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            terr = terr + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            terr = terr + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before User Designation";
                // DESIGNATION IDs are collected like territory IDs and later bound as parameters
                // to a Puser lookup by DesignationId.
                if (drr[k][0].ToString() == "DESIGNATION")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DESIGNATION'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        designationCondition = designationCondition + "'" + drt[i][2].ToString() + "', ";

                        int tl;
                        tl = Designation.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Designation = Designation + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Designation = Designation + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before ITEMALIAS";
                // ITEMALIAS values feed the Pitem.ItemAlias condition.
                if (drr[k][0].ToString() == "ITEMALIAS")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'ITEMALIAS'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        itemAliasCondition = itemAliasCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = ItemAlias.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            ItemAlias = ItemAlias + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            ItemAlias = ItemAlias + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before YEAR";
                // YEAR values feed a YEAR() test on the voucher or challan date, depending on
                // ddlInvTP.
                if (drr[k][0].ToString() == "YEAR")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'YEAR'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        yearCondition = yearCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = Year.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Year = Year + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Year = Year + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before MONTH";
                // MONTH values feed a MONTH() test on the same date column.
                if (drr[k][0].ToString() == "MONTH")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'MONTH'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        monthCondition = monthCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = Month.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Month = Month + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Month = Month + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before DAY";
                // DAY values feed a DAY() test on the same date column.
                if (drr[k][0].ToString() == "DAY")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DAY'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        dayCondition = dayCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = Day.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Day = Day + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Day = Day + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before COMPANYID";
                // COMPANYID writes its quoted IDs straight into the CompanyID member, and that
                // list is later appended to itemFilter.
                if (drr[k][0].ToString() == "COMPANYID")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'COMPANYID'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        CompanyID = CompanyID + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = CompanyName.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            CompanyName = CompanyName + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            CompanyName = CompanyName + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before OUTLETSOF";
                // OUTLETSOF shares distCondition, distributorGroup and the Distributor label with
                // DISTRIBUTOR. It also sets BIsSingleOutlet, so the clause step targets
                // PDistributor.OutletsOf.
                if (drr[k][0].ToString() == "OUTLETSOF")
                {
                    BIsSingleOutlet = true;

                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'OUTLETSOF'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        distCondition = distCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        j = distributorGroup.IndexOf(levelName);
                        int tl;
                        if (j != 0)
                        {
                            distributorGroup = distributorGroup + drt[i][0].ToString() + ", ";

                        }

                        tl = Distributor.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Distributor = Distributor + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Distributor = Distributor + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }



                Session["ErrorPosition"] = "Before ProductLevelSequence";
                // The product-tree check runs on every pass, not only for a given GroupID. It
                // issues two scalar queries through genObj against the configured connection
                // string, and the first one tests whether ProductLevelSequence has any rows.
                string strT = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select count(*) from ProductLevelSequence ");
                if (strT != "0")
                {
                    // Gets the level names other than ITEM as one comma-terminated string built
                    // with FOR XML PATH.
                    strT = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM 	ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                    // Guards the Substring below, which would throw on an empty string.
                    if (strT != "")
                    {
                        string[] strTreeNodes;
                        // Removes the trailing comma and uppercases the names so they can be
                        // compared with the uppercase GroupIDs, e.g. "Category,Segment," becomes
                        // "CATEGORY,SEGMENT".
                        strT = strT.Substring(0, strT.Length - 1).ToUpper();
                        strTreeNodes = strT.Split(',');
                        string strNode = "";
                        DataRow[] rofilter;

                        // Array.IndexOf needs an exact, case-sensitive match, so only a GroupID
                        // equal to one of the configured level names gathers tree codes.
                        if (Array.IndexOf(strTreeNodes, drr[k][0].ToString()) >= 0)
                        {
                            rofilter = newDataTable.Select("GroupID = '" + drr[k][0].ToString() + "'", "Name ASC");

                            for (int i = 0; i <= rofilter.GetUpperBound(0); i++)
                            {

                                // Codes are grouped by the row's column 0. A repeated key gets a
                                // comma and the next quoted, escaped code, e.g. "'10'" becomes
                                // "'10','11'"; a new key starts with a single quoted code.
                                if (TreenodeCode.TryGetValue(rofilter[i][0].ToString(), out strOldIdCode))
                                {
                                    StrnodeCode = TreenodeCode[rofilter[i][0].ToString()];
                                    if (StrnodeCode.Trim() != "")
                                    {
                                        StrnodeCode = StrnodeCode + "," + "'" + EscapeLiteral(rofilter[i][2].ToString()) + "'";
                                    }
                                    else
                                    {
                                        StrnodeCode = "'" + EscapeLiteral(rofilter[i][2].ToString()) + "'";
                                    }
                                    TreenodeCode[rofilter[i][0].ToString()] = StrnodeCode;
                                }
                                else
                                {

                                    TreenodeCode.Add(rofilter[i][0].ToString(), "'" + EscapeLiteral(rofilter[i][2].ToString()) + "'");
                                }


                                // Builds the tree label text with the same keep-first-prefix rule,
                                // but the search includes a leading space and tests for < 0. "
                                // Category: Soap," is followed by " Oil," for the next row of that
                                // level.
                                strNode = rofilter[i][1].ToString();
                                strNode = strNode.Substring(0, strNode.IndexOf(":"));
                                int ia = ProductTreeWhereInfo.IndexOf(" " + strNode + ": ");
                                if (ia < 0)
                                {
                                    ProductTreeWhereInfo = ProductTreeWhereInfo + " " + rofilter[i][1].ToString() + ",";
                                }
                                else
                                {
                                    ProductTreeWhereInfo = ProductTreeWhereInfo + " " + (rofilter[i][1].ToString()).Replace(strNode + ": ", "") + ",";
                                }
                            }


                        }
                    }

                }


                Session["ErrorPosition"] = "Before SalesDivision";
                // SALESDIVISION values feed pdistributor.SalesDivision.
                if (drr[k][0].ToString() == "SALESDIVISION")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'SALESDIVISION'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        salesDivisionCondition = salesDivisionCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = SalesDivision.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            SalesDivision = SalesDivision + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            SalesDivision = SalesDivision + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DISTSALESMAN";
                // DISTSALESMAN values feed pdistributor.DistASM, with labels in
                // DistSalesAssistant.
                if (drr[k][0].ToString() == "DISTSALESMAN")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DISTSALESMAN'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        distSalesmanCondition = distSalesmanCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = DistSalesAssistant.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            DistSalesAssistant = DistSalesAssistant + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            DistSalesAssistant = DistSalesAssistant + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before ZONENAME";
                // ZONENAME and the area-name groups below filter AreaLevelMaster name columns
                // rather than IDs.
                if (drr[k][0].ToString() == "ZONENAME")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'ZONENAME'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        zoneNameCondition = zoneNameCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = ZoneName.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            ZoneName = ZoneName + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            ZoneName = ZoneName + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before CONTINENT";
                // CONTINENT values feed AreaLevelMaster.Continent_Name.
                if (drr[k][0].ToString() == "CONTINENT")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'CONTINENT'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        continentCondition = continentCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = Continent.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            Continent = Continent + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            Continent = Continent + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before MARKETNAME";
                // MARKETNAME values feed AreaLevelMaster.MARKET_NAME.
                if (drr[k][0].ToString() == "MARKETNAME")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'MARKETNAME'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        marketNameCondition = marketNameCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = MarketName.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            MarketName = MarketName + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            MarketName = MarketName + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DIVISIONNAME";
                // DIVISIONNAME values feed AreaLevelMaster.DIVISION_NAME. This is separate from
                // the DIVISION group, which filters items.
                if (drr[k][0].ToString() == "DIVISIONNAME")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'DIVISIONNAME'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        divisionNameCondition = divisionNameCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = DivisionName.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            DivisionName = DivisionName + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            DivisionName = DivisionName + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before CLUSTERNAME";
                // CLUSTERNAME values feed AreaLevelMaster.CLUSTER_NAME.
                if (drr[k][0].ToString() == "CLUSTERNAME")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'CLUSTERNAME'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        clusterNameCondition = clusterNameCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = ClusterName.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            ClusterName = ClusterName + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            ClusterName = ClusterName + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before AREANAME";
                // AREANAME values feed AreaLevelMaster.AREA_NAME and are unrelated to the AREA IDs
                // returned through AreaFilterIds.
                if (drr[k][0].ToString() == "AREANAME")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'AREANAME'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        areaNameCondition = areaNameCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = AreaName.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            AreaName = AreaName + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            AreaName = AreaName + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before TBLAREACOUNTRY";
                // TBLAREACOUNTRY values feed AreaLevelMaster.Country_Name, apart from the COUNTRY
                // group, which uses vw_CustomerAreaTree.
                if (drr[k][0].ToString() == "TBLAREACOUNTRY")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'TBLAREACOUNTRY'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        tblAreaCountryCondition = tblAreaCountryCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = AreaCountry.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            AreaCountry = AreaCountry + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            AreaCountry = AreaCountry + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before COUNTRY";
                // TBLAREASTATE values feed AreaLevelMaster.State_Name.
                if (drr[k][0].ToString() == "TBLAREASTATE")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'TBLAREASTATE'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        tblAreaStateCondition = tblAreaStateCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = AreaState.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            AreaState = AreaState + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            AreaState = AreaState + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before TBLAREADISTRICT";
                // TBLAREADISTRICT values feed AreaLevelMaster.District_Name.
                if (drr[k][0].ToString() == "TBLAREADISTRICT")
                {
                    DataRow[] drt;
                    drt = newDataTable.Select("GroupID = 'TBLAREADISTRICT'", "Name ASC");

                    for (int i = 0; i <= drt.GetUpperBound(0); i++)
                    {
                        levelName = drt[i][1].ToString();
                        levelName = levelName.Substring(0, levelName.IndexOf(":"));
                        tblAreaDistrictCondition = tblAreaDistrictCondition + "'" + EscapeLiteral(drt[i][2].ToString()) + "', ";

                        int tl;
                        tl = AreaDistrict.IndexOf(levelName + ": ");
                        if (tl != 0)
                        {
                            AreaDistrict = AreaDistrict + drt[i][1].ToString() + ", ";
                        }
                        else
                        {
                            AreaDistrict = AreaDistrict + (drt[i][1].ToString()).Replace(levelName + ": ", "") + ", ";
                        }
                    }
                }

                // Key derivation runs after the blocks on every pass. routeKey takes the first 5
                // characters ("ROUTE"), the area keys take 8 ("CUSTAREA", "DISTAREA") and the
                // branch keys take 10. A list already set to FILL is skipped, so its key keeps the
                // value from the pass that filled it.
                if (routeGroup != "" && routeGroup != "FILL")
                {
                    routeKey = routeGroup.Substring(0, 5);
                }
                if (custGroup != "" && custGroup != "FILL")
                {
                    // Needs at least 8 characters in custGroup, which column-0 texts such as
                    // "CUSTAREA" with the appended ", " provide.
                    custAreaKey = custGroup.Substring(0, 8);
                }
                if (distGroup != "" && distGroup != "FILL")
                {
                    distAreaKey = distGroup.Substring(0, 8);
                }
                if (custGroup != "" && custGroup != "FILL")
                {
                    // Padding keeps Substring(0, 10) from throwing when the list is shorter than
                    // 10 characters, e.g. a 7-character list gains 3 spaces.
                    custBranchKey = custGroup.PadRight(10).Substring(0, 10);
                }
                if (distGroup != "" && distGroup != "FILL")
                {
                    // Needs at least 10 characters. "DISTAREA, " has exactly 10 and "DISTBRANCH, "
                    // has 12.
                    distBranchKey = distGroup.Substring(0, 10);
                }
                if (districtGroup != "" && districtGroup != "FILL")
                {
                    // Takes 8 characters starting at index 1 of districtGroup.
                    districtKey = districtGroup.Substring(1, 8);
                }

                // Processing is alphabetical, so with BRAND and DIVISION both picked the BRAND
                // pass runs first. That pass emits the sub-group filter and sets brandGroup to
                // FILL, which is still non-empty, so the DIVISION pass combines the Itemsearch IDs
                // with the division IDs.
                if (divisionCondition != "" && divisionCondition != "FILL")
                {

                    itemFilter = " and PItem.ItemId in (select itemid from ItemDetails where ";
                    if (brandGroup != "")
                    {
                        // Drops the trailing ", " from both lists, e.g. Itemsearch "3, 8, "
                        // becomes "3, 8". An empty Itemsearch would make the Substring length
                        // negative and throw.
                        itemFilter = itemFilter + " ItemDetails.SubGroupId in (" + Itemsearch.Substring(0, Itemsearch.ToString().Length - 2) + ")) and ITemid in (select itemid from BRANCHDIVISIONITEM where  BRANCHDIVISIONITEM.DivisionId in (" + divisionCondition.Substring(0, divisionCondition.ToString().Length - 2) + "))";
                        // Marking FILL stops later passes from rebuilding the division clause.
                        divisionCondition = "FILL";
                    }
                    else
                    {

                        // Without a brand-family list, only the BRANCHDIVISIONITEM subquery is
                        // used.
                        itemFilter = " and PItem.ItemId in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in (" + divisionCondition.Substring(0, divisionCondition.ToString().Length - 2) + "))";
                        divisionCondition = "FILL";
                    }
                }
                else if (brandGroup != "" && brandGroup != "FILL")
                {

                    itemFilter = itemFilter + " and PItem.ItemId in (select itemid from ItemDetails where ";
                    itemFilter = itemFilter + " ItemDetails.SubGroupId in (" + Itemsearch.Substring(0, Itemsearch.ToString().Length - 2) + "))";
                    brandGroup = "FILL";

                }



                // The CUSTAREA prefix is checked first, and if it matches and emits, it sets
                // custGroup to FILL. That makes the branch and generic customer checks below skip
                // this list.
                if (custAreaKey == "CUSTAREA" && custGroup != "FILL")
                {
                    // Removes 4 characters from index 1, e.g. "CUSTAREA, " becomes "CREA, ". A
                    // list long enough to give the 8-character key stays non-empty, so the check
                    // below passes.
                    custGroup = custGroup.Remove(1, 4);
                    if (custGroup != "")
                    {
                        Custfilter = Custfilter + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                        Custfilter = Custfilter + " CustomerDetails.SubGroupId in (" + custSubGrpCondition.Substring(0, custSubGrpCondition.ToString().Length - 2) + "))";
                        custGroup = "FILL";
                    }
                }
                // Removing 4 characters from "ROUTE, " leaves "R, ", so the route clause is
                // emitted on the pass that filled the list.
                if (routeKey == "ROUTE" && routeGroup != "FILL")
                {
                    routeGroup = routeGroup.Remove(1, 4);
                    if (routeGroup != "")
                    {
                        Custfilter = Custfilter + " and PCustomer.RouteId in (" + routeCondition.Substring(0, routeCondition.ToString().Length - 2) + ")";
                        routeGroup = "FILL";
                    }
                }

                // A DISTBRANCH prefix applies the shared distributor IDs to PDistributor.BranchId.
                if (distBranchKey != "" && distBranchKey.Substring(0, 10) == "DISTBRANCH" && distGroup != "FILL")
                {
                    if (distGroup != "")
                    {
                        distributorCond = distributorCond + " and PDistributor.BranchId in (" + distSubGroup.Substring(0, distSubGroup.ToString().Length - 2) + ")";
                        distGroup = "FILL";
                    }
                }
                // A CUSTBRANCH prefix applies the customer IDs to PCustomer.BranchId. Any other
                // pending customer list falls through to the CustomerDetails.SubGroupId subquery
                // in the else branch.
                if (custBranchKey != "" && custBranchKey.Substring(0, 10) == "CUSTBRANCH" && custGroup != "FILL")
                {
                    if (custGroup != "")
                    {
                        Custfilter = Custfilter + " and PCustomer.BranchId in (" + custSubGrpCondition.Substring(0, custSubGrpCondition.ToString().Length - 2) + ")";
                        custGroup = "FILL";
                    }
                }
                else if (custGroup != "" && custGroup != "FILL")
                {
                    Custfilter = Custfilter + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                    Custfilter = Custfilter + " CustomerDetails.SubGroupId in (" + custSubGrpCondition.Substring(0, custSubGrpCondition.ToString().Length - 2) + "))";
                    custGroup = "FILL";
                }


                // Customers whose DefaultDistributorId is among the picked IDs, as a subquery on
                // PCustomer.
                if (defdistgroupList != "" && defdistgroupList != "FILL")
                {
                    custDefDistBillTo = custDefDistBillTo + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + defdistCondition.Substring(0, defdistCondition.ToString().Length - 2) + "))";
                    defdistgroupList = "FILL";
                }


                // Customers whose GroupFirmId is among the picked firm IDs.
                if (firmGroup != "" && firmGroup != "FILL")
                {
                    custFirmCond = custFirmCond + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + firmCondition.Substring(0, firmCondition.ToString().Length - 2) + "))";
                    firmGroup = "FILL";
                }


                // A DISTAREA prefix applies the distributor IDs to PDistributor.AreaId. After
                // Remove, "DISTAREA, " becomes "DREA, ", which is non-empty.
                if (distAreaKey == "DISTAREA" && distGroup != "FILL")
                {
                    distGroup = distGroup.Remove(1, 4);
                    if (distGroup != "" && distGroup != "FILL")
                    {
                        distributorCond = distributorCond + " and PDistributor.AreaId in (" + distSubGroup.Substring(0, distSubGroup.ToString().Length - 2) + ")";
                        distGroup = "FILL";
                    }
                }

                else if (distGroup != "" && distGroup != "FILL" && distGroup != "" && distGroup != "FILL")
                {
                    // For other pending distributor lists, the column-0 values and the IDs are
                    // both cut by their trailing ", " and placed into DistributorDetails GroupId
                    // and SubGroupId conditions.
                    distributorCond = distributorCond + " DistributorDetails.GroupId in (" + distGroup.Substring(0, distGroup.ToString().Length - 2) + ") and DistributorDetails.SubGroupId in (" + distSubGroup.Substring(0, distSubGroup.ToString().Length - 2) + "))";
                    distGroup = "FILL";
                }

                // City, state, country, subzone and zone filters all go through
                // vw_CustomerAreaTree, each on its own ID column.
                if (areaGroup != "" && areaGroup != "FILL")
                {
                    custCity = custCity + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + cityCondition.Substring(0, cityCondition.ToString().Length - 2) + "))";
                    areaGroup = "FILL";
                }

                // Both branches add the same DISTRICTID clause, so the district filter is applied
                // whenever districtGroup has rows and is not yet FILL.
                if (districtKey == "DISTRICT" && districtGroup != "FILL")
                {
                    districtGroup = districtGroup.Remove(1, 4);
                    if (districtGroup != "" && districtGroup != "FILL")
                    {
                        custDistrict = custDistrict + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + districtCondition.Substring(0, districtCondition.ToString().Length - 2) + "))";
                        districtGroup = "FILL";
                    }
                }
                else if (districtGroup != "" && districtGroup != "FILL")
                {

                    custDistrict = custDistrict + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + districtCondition.Substring(0, districtCondition.ToString().Length - 2) + "))";
                    districtGroup = "FILL";

                }

                if (stateGroup != "" && stateGroup != "FILL")
                {
                    custState = custState + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + stateCondition.Substring(0, stateCondition.ToString().Length - 2) + "))";
                    stateGroup = "FILL";
                }
                if (countryGroup != "" && countryGroup != "FILL")
                {
                    custCountry = custCountry + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + countryCondition.Substring(0, countryCondition.ToString().Length - 2) + "))";
                    countryGroup = "FILL";
                }
                if (subzoneGroup != "" && subzoneGroup != "FILL")
                {
                    custSubzone = custSubzone + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + subzoneCondition.Substring(0, subzoneCondition.ToString().Length - 2) + "))";
                    subzoneGroup = "FILL";
                }
                if (zoneGroup != "" && zoneGroup != "FILL")
                {
                    // zoneCondition already holds the zero-padded IDs built in the ZONE block.
                    custZone = custZone + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + zoneCondition.Substring(0, zoneCondition.ToString().Length - 2) + "))";
                    zoneGroup = "FILL";
                }
                if (itemCondition != "" && itemCondition != "FILL")
                {
                    // Item IDs are matched directly on PItem.itemid, in addition to any sub-group
                    // or tree filter.
                    itemCond = " and PItem.itemid in (" + itemCondition.Substring(0, itemCondition.ToString().Length - 2) + ")";
                    itemCondition = "FILL";
                }


                if (distributorGroup != "" && distributorGroup != "FILL")
                {
                    // OutletsOf is used instead of DistributorID once an OUTLETSOF pass has run in
                    // this call. Both read the shared distCondition list.
                    if (BIsSingleOutlet)
                    {
                        distCond = " and PDistributor.OutletsOf in (" + distCondition.Substring(0, distCondition.ToString().Length - 2) + ")";
                    }
                    else
                    {
                        distCond = " and PDistributor.DistributorID in (" + distCondition.Substring(0, distCondition.ToString().Length - 2) + ")";
                    }
                    distributorGroup = "FILL";
                }

                if (distGroupList != "" && distGroupList != "FILL")
                {

                    // Restricts PDistributor.DistributorGroupID to the picked distributor-group
                    // IDs.
                    distOfUserCondition = " and PDistributor.DistributorGroupID in (" + distGroupCondition.Substring(0, distGroupCondition.ToString().Length - 2) + ")";
                    distGroupList = "FILL";
                }

                if (distTypeGroup != "" && distTypeGroup != "FILL")
                {

                    // distTypeCondition holds unquoted integers, e.g. "2, 5, " gives "(2, 5)".
                    distTypeCond = " and PDistributor.DistributorTypeid in (" + distTypeCondition.Substring(0, distTypeCondition.ToString().Length - 2) + ")";
                    distTypeGroup = "FILL";
                }

                if (partyCondition != "" && partyCondition != "FILL")
                {
                    // PCustomer.CustomerId in the picked party IDs.
                    partyCond = " and PCustomer.CustomerId in (" + partyCondition.Substring(0, partyCondition.ToString().Length - 2) + ")";
                    partyCondition = "FILL";
                }

                if (gstNumberCondition != "" && gstNumberCondition != "FILL")
                {
                    // PCustomer.GSTNumber in the quoted GST values.
                    gstNumberCond = " and PCustomer.GSTNumber in (" + gstNumberCondition.Substring(0, gstNumberCondition.ToString().Length - 2) + ")";
                    gstNumberCondition = "FILL";
                }

                if (salesManGroup != "" && salesManGroup != "FILL")
                {
                    // Drops the trailing comma, e.g. "4,9," becomes "4,9", and publishes the list
                    // in the session. The comma has to be removed first, because the manager and
                    // lookup steps join with a leading comma.
                    UId = UId.Substring(0, UId.Length - 1);
                    Session["UId"] = UId;
                    salesManGroup = "FILL";
                }

                // Manager IDs are joined after any salesman IDs with a comma, e.g. UId "4,9" plus
                // "12," gives "4,9,12". With no salesman picked, they form the whole list.
                if (managerGroup != "" && managerGroup != "FILL")
                {
                    if (UId.Length > 0)
                    {
                        UId = UId + "," + managerConditionId.Substring(0, managerConditionId.Length - 1);
                    }
                    else
                    {
                        UId = managerConditionId.Substring(0, managerConditionId.Length - 1);
                    }

                    Session["UId"] = UId;
                    managerGroup = "FILL";
                }

                if (uomCondition != "")
                {
                    // Trim removes the final space, leaving one trailing comma for Substring to
                    // cut. For example, "'K', 'L', " becomes "'K', 'L'," and then "'K', 'L'".
                    uomCondition = uomCondition.Trim();
                    uomCond = " and Pitem.ReportingUOMID in(" + uomCondition.Substring(0, uomCondition.Length - 1) + ")";
                }

                if (DistERPCodeCondition != "")
                {
                    DistERPCodeCondition = DistERPCodeCondition.Trim();
                    // Uses the same Trim-then-cut-one step as UOM, giving an IN list for
                    // Pdistributor.ERPCODE.
                    DistERPCodeCond = " and Pdistributor.ERPCODE in(" + DistERPCodeCondition.Substring(0, DistERPCodeCondition.Length - 1) + ")";
                }

                if (rptInterestCondition != "")
                {
                    rptInterestCondition = rptInterestCondition.Trim();
                    // Uses the same Trim-then-cut-one step for Pdistributor.ReportingERPCODE.
                    rptInterestCond = " and Pdistributor.ReportingERPCODE in(" + rptInterestCondition.Substring(0, rptInterestCondition.Length - 1) + ")";
                }

                if (terrCondition != "" && terrCondition != "FILL")
                {
                    terrCondition = terrCondition.Trim();
                    // Splitting on commas breaks "'A', 'B'," into "'A'" and " 'B'";
                    // RemoveEmptyEntries drops the piece after the last comma.
                    string[] terrIds = terrCondition.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    // One "?" placeholder per ID, since ODBC binds parameters by position. The FOR
                    // XML PATH subquery turns matching user IDs into a comma-terminated string
                    // such as "3,7,".
                    strQuery = "SELECT SUBSTRING((SELECT cast(cast(userid as int) as varchar) + ',' FROM Puser where Puser.TerritoryId in(" + string.Join(",", Array.ConvertAll(terrIds, t => "?")) + ") ORDER BY userid FOR XML PATH('')),0,200000)";
                    // lookupCommand is a page member bound to mainConnection. ExecuteScalar needs
                    // that connection to be open when this step runs.
                    lookupCommand = new OdbcCommand(strQuery, mainConnection);

                    foreach (string terrId in terrIds)
                        lookupCommand.Parameters.Add(new OdbcParameter("TerritoryId", OdbcType.VarChar)).Value = terrId.Trim().Trim('\'');
                    // The "as string" cast yields null when the scalar is DBNull or absent, and
                    // the IsNullOrEmpty checks below skip the merge in that case.
                    strRptInterestCond = lookupCommand.ExecuteScalar() as string;

                    // Territory users are added after any salesman or manager IDs, without their
                    // trailing comma. Session["UId"] is refreshed even if the lookup added
                    // nothing.
                    if (UId.Length > 0 && !string.IsNullOrEmpty(strRptInterestCond))
                    {
                        UId = UId + "," + strRptInterestCond.Substring(0, strRptInterestCond.Length - 1);
                    }
                    else if (!string.IsNullOrEmpty(strRptInterestCond))
                    {
                        UId = strRptInterestCond.Substring(0, strRptInterestCond.Length - 1);
                    }

                    Session["UId"] = UId;
                    terrCondition = "FILL";
                }
                if (designationCondition != "" && designationCondition != "FILL")
                {
                    designationCondition = designationCondition.Trim();
                    // Designation IDs are split, stripped and bound the same way as territory IDs,
                    // and the lookup goes by Puser.DesignationId.
                    string[] designationIds = designationCondition.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    strQuery = "SELECT SUBSTRING((SELECT cast(cast(userid as int) as varchar) + ',' FROM Puser where Puser.DesignationId in(" + string.Join(",", Array.ConvertAll(designationIds, t => "?")) + ") ORDER BY userid FOR XML PATH('')),0,200000)";
                    lookupCommand = new OdbcCommand(strQuery, mainConnection);

                    foreach (string designationId in designationIds)
                        lookupCommand.Parameters.Add(new OdbcParameter("DesignationId", OdbcType.VarChar)).Value = designationId.Trim().Trim('\'');
                    strJobDutyCond = lookupCommand.ExecuteScalar() as string;

                    // Designation users are appended to UId after any earlier user IDs, without
                    // the trailing comma from the lookup.
                    if (UId.Length > 0 && !string.IsNullOrEmpty(strJobDutyCond))
                    {
                        UId = UId + "," + strJobDutyCond.Substring(0, strJobDutyCond.Length - 1);
                    }
                    else if (!string.IsNullOrEmpty(strJobDutyCond))
                    {
                        UId = strJobDutyCond.Substring(0, strJobDutyCond.Length - 1);
                    }

                    Session["UId"] = UId;
                    designationCondition = "FILL";
                }

                if (itemAliasCondition != "")
                {
                    itemAliasCondition = itemAliasCondition.Trim();
                    // Trim-then-cut-one again, giving a Pitem.ItemAlias IN list.
                    itemAliasCond = " and Pitem.ItemAlias in(" + itemAliasCondition.Substring(0, itemAliasCondition.Length - 1) + ")";
                }

                if (yearCondition != "")
                {
                    yearCondition = yearCondition.Trim();

                    // The first ddlInvTP entry filters on VOUCHERDATE and any other entry on
                    // CHALANDATE. The year, month and day conditions all follow the same choice.
                    if (ddlInvTP.SelectedIndex == 0)
                    {
                        dateCond = dateCond + " and YEAR(VOUCHERDATE) in (" + yearCondition.Substring(0, yearCondition.Length - 1) + ")";
                    }
                    else
                    {
                        dateCond = dateCond + " and YEAR(CHALANDATE) in (" + yearCondition.Substring(0, yearCondition.Length - 1) + ")";
                    }
                }

                if (monthCondition != "")
                {
                    monthCondition = monthCondition.Trim();
                    if (ddlInvTP.SelectedIndex == 0)
                    {
                        dateCond = dateCond + " and MONTH(VOUCHERDATE) in (" + monthCondition.Substring(0, monthCondition.Length - 1) + ")";
                    }
                    else
                    {
                        dateCond = dateCond + " and MONTH(CHALANDATE) in (" + monthCondition.Substring(0, monthCondition.Length - 1) + ")";
                    }
                }

                if (dayCondition != "")
                {
                    dayCondition = dayCondition.Trim();
                    if (ddlInvTP.SelectedIndex == 0)
                    {
                        dateCond = dateCond + " and DAY(VOUCHERDATE) in (" + dayCondition.Substring(0, dayCondition.Length - 1) + ")";
                    }
                    else
                    {
                        dateCond = dateCond + " and DAY(CHALANDATE) in (" + dayCondition.Substring(0, dayCondition.Length - 1) + ")";
                    }
                }

                if (CompanyID != "")
                {
                    CompanyID = CompanyID.Trim();
                    // The company filter is appended to itemFilter, so it joins Custfilter in the
                    // item part of the condition.
                    itemFilter = itemFilter + " and PITEM.COMPANYID in (" + CompanyID.Substring(0, CompanyID.Length - 1) + ")";
                }

                //Code for Using StructuredProduct Tree: the tree parameters collected above are turned into the item condition
                if (TreenodeCode.Count > 0)
                {
                    foreach (KeyValuePair<string, string> tcode in TreenodeCode)
                    {
                        // The column name is the key plus "ID", e.g. key "CATEGORY" gives
                        // "Pitem.CATEGORYID". Each loop step overwrites itemTreeCond, so only the
                        // last key's condition remains.
                        itemTreeCond = " and Pitem." + tcode.Key + "ID in(" + tcode.Value + ")";
                    }
                }

                if (surgeonGroup != "" && surgeonGroup != "FILL" && chkAdditionalDetails.Checked)
                {
                    // Splitting "'3', '9', " on commas gives "'3'", " '9'" and " ". The loop stops
                    // one short of the end to skip that last piece and joins the rest with commas.
                    string[] surgeonIds = surgeonCondition.Split(',');
                    surgeonCode = " and SurgeonMaster.Id in (";
                    for (int v = 0; v < surgeonIds.Length - 1; v++)
                    {
                        surgeonCode = surgeonCode + surgeonIds[v].ToString() + ",";
                    }

                    // Replaces the trailing comma with the closing parenthesis, giving " and
                    // SurgeonMaster.Id in ('3', '9')".
                    surgeonCode = surgeonCode.Substring(0, surgeonCode.Length - 1) + ")";
                    surgeonGroup = "FILL";
                }

                if (salesDivisionCondition != "" && salesDivisionCondition != "FILL")
                {
                    // The AreaLevelMaster and distributor-name conditions below all follow one
                    // pattern. They cut the trailing ", " from the quoted list and mark the list
                    // FILL so later passes skip it.
                    salesDivisionCond = " and pdistributor.SalesDivision in (" + salesDivisionCondition.Substring(0, salesDivisionCondition.ToString().Length - 2) + ")";
                    salesDivisionCondition = "FILL";
                }
                if (distSalesmanCondition != "" && distSalesmanCondition != "FILL")
                {
                    distSalesAssistantCond = " and pdistributor.DistASM in (" + distSalesmanCondition.Substring(0, distSalesmanCondition.ToString().Length - 2) + ")";
                    distSalesmanCondition = "FILL";
                }
                if (zoneNameCondition != "" && zoneNameCondition != "FILL")
                {
                    zoneNameCond = " and AreaLevelMaster.ZONE_NAME in (" + zoneNameCondition.Substring(0, zoneNameCondition.ToString().Length - 2) + ")";
                    zoneNameCondition = "FILL";
                }
                if (continentCondition != "" && continentCondition != "FILL")
                {
                    continentCond = " and AreaLevelMaster.Continent_Name in (" + continentCondition.Substring(0, continentCondition.ToString().Length - 2) + ")";
                    continentCondition = "FILL";
                }
                if (marketNameCondition != "" && marketNameCondition != "FILL")
                {
                    marketNameCond = " and AreaLevelMaster.MARKET_NAME in (" + marketNameCondition.Substring(0, marketNameCondition.ToString().Length - 2) + ")";
                    marketNameCondition = "FILL";
                }
                if (divisionNameCondition != "" && divisionNameCondition != "FILL")
                {
                    divisionNameCond = " and AreaLevelMaster.DIVISION_NAME in (" + divisionNameCondition.Substring(0, divisionNameCondition.ToString().Length - 2) + ")";
                    divisionNameCondition = "FILL";
                }
                if (clusterNameCondition != "" && clusterNameCondition != "FILL")
                {
                    clusterNameCond = " and AreaLevelMaster.CLUSTER_NAME in (" + clusterNameCondition.Substring(0, clusterNameCondition.ToString().Length - 2) + ")";
                    clusterNameCondition = "FILL";
                }
                if (areaNameCondition != "" && areaNameCondition != "FILL")
                {
                    areaNameCond = " and AreaLevelMaster.AREA_NAME in (" + areaNameCondition.Substring(0, areaNameCondition.ToString().Length - 2) + ")";
                    areaNameCondition = "FILL";
                }
                if (tblAreaCountryCondition != "" && tblAreaCountryCondition != "FILL")
                {
                    areaCountryCond = " and AreaLevelMaster.Country_Name in (" + tblAreaCountryCondition.Substring(0, tblAreaCountryCondition.ToString().Length - 2) + ")";
                    tblAreaCountryCondition = "FILL";
                }
                if (tblAreaStateCondition != "" && tblAreaStateCondition != "FILL")
                {
                    areaStateCond = " and AreaLevelMaster.State_Name in (" + tblAreaStateCondition.Substring(0, tblAreaStateCondition.ToString().Length - 2) + ")";
                    tblAreaStateCondition = "FILL";
                }
                if (tblAreaDistrictCondition != "" && tblAreaDistrictCondition != "FILL")
                {
                    areaDistrictCond = " and AreaLevelMaster.District_Name in (" + tblAreaDistrictCondition.Substring(0, tblAreaDistrictCondition.ToString().Length - 2) + ")";
                    tblAreaDistrictCondition = "FILL";
                }

                // Appends this pass's fragments to the running result in a fixed order. The reset
                // below stops the same fragments from being added again on later passes.
                Custfilter = Custfilter + itemFilter + distCond + itemCond + partyCond + distributorCond + custDefDistBillTo + distOfUserCondition + custCity + custCountry + custState + custSubzone + custZone + custDistrict + custFirmCond + uomCond + surgeonCode + itemTreeCond + DistERPCodeCond + rptInterestCond + itemAliasCond + dateCond + distTypeCond + gstNumberCond + salesDivisionCond + distSalesAssistantCond + zoneNameCond + continentCond + marketNameCond + divisionNameCond + clusterNameCond + areaNameCond + areaCountryCond + areaStateCond + areaDistrictCond;
                // Clearing the per-pass fragments works together with the FILL markers, so that
                // each list's clause enters Custfilter on the pass that emitted it.
                itemFilter = "";
                distCond = "";
                itemCond = "";
                partyCond = "";
                gstNumberCond = string.Empty;
                distributorCond = "";
                custDefDistBillTo = "";
                distOfUserCondition = "";
                distTypeCond = string.Empty;
                custCity = "";
                custCountry = "";
                custState = "";
                custSubzone = "";
                custZone = custDistrict;
                salesDivisionCond = "";
                distSalesAssistantCond = "";
                zoneNameCond = "";
                continentCond = "";
                marketNameCond = "";
                divisionNameCond = "";
                clusterNameCond = "";
                areaNameCond = "";
                areaCountryCond = "";
                areaStateCond = "";
                areaDistrictCond = "";
            }

            // The summary joins every label with spaces and trims only the ends. Empty labels
            // still leave extra spaces inside the text, e.g. "Brand: Soap,   State: Goa,".
            Session["Criteria"] = string.Concat(brand, " ", flavour, " ", itemsize, " ", itemclass, " ", itemgroup, " ", itemtype, " ", Branch, " ", Custgrp, " ", custClass, " ", Division, " ", distarea, " ", arealevel, " ", custarea, " ", LicenceType, " ", custClasssegment, " ", custClasssubsegment, " ", Distributor, " ", DistributorGroup, "  ", item, " ", Party, " ", gstNumber, " ", Salesman, " ", Country, " ", State, " ", Area, " ", District, " ", Subzone, " ", Zone, " ", Manager, " ", FirmName, " ", UOM, " ", ProductTreeWhereInfo, " ", DistERPCode, " ", rptInterest, " ", terr, " ", Designation, " ", ItemAlias, " ", ItemSubGroup, " ", Year, " ", Month, " ", Day, " ", CompanyName, " ", SalesDivision, " ", DistSalesAssistant, " ", ZoneName, " ", Continent, " ", MarketName, " ", DivisionName, " ", ClusterName, " ", AreaName, " ", AreaCountry, " ", AreaState, " ", AreaDistrict).Trim();

            // Drops the trailing comma, e.g. "12,15," becomes "12,15". A value of length 0 or 1
            // yields an empty string.
            if (strAllAreaId.Length > 1)
            {
                AreaFilterIds = strAllAreaId.Substring(0, strAllAreaId.Length - 1);
            }
            else
            {
                AreaFilterIds = string.Empty;
            }

            // Custfilter is returned, and the same text stays in the member for the rest of the
            // page to read.
            return Custfilter;

        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a SQL string literal, e.g. it's
        /// becomes it''s. Every quoted ID in the group blocks passes through here, except the
        /// territory and designation values.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value.Replace("'", "''");
        }

    }
}
