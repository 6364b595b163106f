/*
 * Provides the criteria builder for a sales analysis page. When a criterion type is chosen in
 * ddlCriteria, ddlValue is refilled from lookup DataTables cached in Session; the add and remove
 * buttons then keep the lstCriteria list and the Session "grpList" table in step, one row per
 * chosen criterion. The change handler has to run first, because the add button reads ddlValue's
 * selection. Each handler writes progress markers to Session["ErrorPosition"] as it goes. It
 * catches every exception and logs it with a location string instead of passing it on.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SalesDumpAnalysis : System.Web.UI.Page
{
    #region Events
    /// <summary>
    /// Rebinds ddlValue to the lookup source that matches the selected criterion code. AREA is the
    /// exception: it swaps the dropdown for a free-text box. The tables come only from Session and
    /// are not reloaded here, so a missing Session entry gives a null table and no value list.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {

        try
        {
            // AREA is entered as text through txtAreaName and MyLnkButton, so the value dropdown
            // is hidden. Every other code hides those two controls again, which restores the
            // dropdown when the user switches away from AREA.
            if (ddlCriteria.SelectedValue == "AREA")
            {
                ddlValue.Visible = false;
                txtAreaName.Visible = true;
                MyLnkButton.Visible = true;
            }
            else
            {
                ddlValue.Visible = true;
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;
            }
            // Sets the location text for this handler. The ErrorPosition markers written after it
            // show how far the method got before a failure.
            Session["ErrorLocation"] = "Error in SalesDumpAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()";

            // Holds the selected code once so the grouped membership tests in the fallback branch
            // can compare against it.
            string strSelValue = ddlCriteria.SelectedValue.ToString();

            Session["ErrorPosition"] = "Before Session[table]";
            // The general lookup table holds rows for many groups, marked by their groupid column.
            // table1 and table2 are used later for customer-side groups and for DIVISION.
            dt = (DataTable)Session["table"];
            dtUserCust = (DataTable)Session["table1"];
            dtUserDiv = (DataTable)Session["table2"];
            Session["ErrorPosition"] = "Total Record For table ";

            Session["ErrorPosition"] = "Before Session[UserMst]";
            dtUsermst = (DataTable)Session["UserMst"];
            Session["ErrorPosition"] = "Total Record For UserMst ";

            Session["ErrorPosition"] = "Before Session[UserMst]";
            dtCustomermst = (DataTable)Session["Customermst"];
            Session["ErrorPosition"] = "Total Record For UserMst ";



            Session["ErrorPosition"] = "Before Session[ItemMst]";
            dtItem = (DataTable)Session["ItemMst"];
            Session["ErrorPosition"] = "Total Record For ItemMst ";

            Session["ErrorPosition"] = "Before Session[CustAreaMst]";
            dtCustArea = (DataTable)Session["CustAreaMst"];
            Session["ErrorPosition"] = "Total Record For CustArea ";

            Session["ErrorPosition"] = "Before Session[DistAreaMst]";
            dtDistArea = (DataTable)Session["DistAreaMst"];
            Session["ErrorPosition"] = "Total Record For DistArea ";

            Session["ErrorPosition"] = "Before Session[DefaultDist]";
            dtDefaultDist = (DataTable)Session["DefaultDist"];
            Session["ErrorPosition"] = "Total Record For DefaultDist ";

            Session["ErrorPosition"] = "Before Session[GroupFirmMaster]";
            dtFirmName = (DataTable)Session["GroupFirmMaster"];
            Session["ErrorPosition"] = "Total Record For DefaultDist ";

            Session["ErrorPosition"] = "Before Session[Area]";
            dtArea = (DataTable)Session["Area"];
            Session["ErrorPosition"] = "Total Record For Area ";

            Session["ErrorPosition"] = "Before Session[City]";
            dtCity = (DataTable)Session["City"];
            Session["ErrorPosition"] = "Total Record For City ";

            Session["ErrorPosition"] = "Before Session[District]";
            dtDistrict = (DataTable)Session["District"];
            Session["ErrorPosition"] = "Total Record For District ";

            Session["ErrorPosition"] = "Before Session[Country]";
            dtCountry = (DataTable)Session["Country"];
            Session["ErrorPosition"] = "Total Record For Country ";

            Session["ErrorPosition"] = "Before Session[State]";
            dtState = (DataTable)Session["State"];
            Session["ErrorPosition"] = "Total Record For State ";

            Session["ErrorPosition"] = "Before Session[Subzone]";
            dtSubzone = (DataTable)Session["Subzone"];
            Session["ErrorPosition"] = "Total Record For Subzone ";

            Session["ErrorPosition"] = "Before Session[Zone]";
            dtZone = (DataTable)Session["Zone"];
            Session["ErrorPosition"] = "Total Record For Zone ";

            Session["ErrorPosition"] = "Before Session[Manager]";
            dtManager = (DataTable)Session["Manager"];
            Session["ErrorPosition"] = "Total Record For Manager ";

            Session["ErrorPosition"] = "Before Session[Manager]";
            dtDistGroup = (DataTable)Session["DistGroup"];
            Session["ErrorPosition"] = "Total Record For Manager ";

            Session["ErrorPosition"] = "Before Session[UOM]";
            dtUOM = (DataTable)Session["dtUOM"];
            Session["ErrorPosition"] = "Total Record For UOM ";

            Session["ErrorPosition"] = "Before Session[CustAreaMst]";
            dtCustBranch = (DataTable)Session["CustBranch"];
            Session["ErrorPosition"] = "Total Record For CustArea ";

            Session["ErrorPosition"] = "Before Session[DistAreaMst]";
            dtDistBranch = (DataTable)Session["DistBranch"];
            Session["ErrorPosition"] = "Total Record For DistArea ";

            Session["ErrorPosition"] = "Before Session[DistAreaMst]";
            dtSurgeon = (DataTable)Session["Surgeon"];
            Session["ErrorPosition"] = "Total Record For DistArea ";

            // Route and the tables below are loaded without progress markers, so a failure here is
            // logged under the last marker written above.
            dtRoute = (DataTable)Session["Route"];

            dtProductTree = (DataTable)Session["dtProductTree"];
            dtDistValid = (DataTable)Session["dtDistValid"];
            dtDivisionValid = (DataTable)Session["dtDivisionValid"];

            dtDistERPCode = (DataTable)Session["dtDistERPCode"];
            dtDistERPCodeValid = (DataTable)Session["dtDistERPCodeValid"];

            dtItemAlias = (DataTable)Session["dtItemAlias"];

            dtYear = (DataTable)Session["dtYear"];
            dtMonth = (DataTable)Session["dtMonth"];
            dtDay = (DataTable)Session["dtDay"];

            Session["ErrorPosition"] = "Before Creating DataView Object For DT";
            // Builds a separate view over each cached table. Sort and RowFilter set on a view
            // change only what that view shows, not the DataTable kept in Session. Only the view
            // for the matching branch is ever used.
            DataView dtList = new DataView(dt);
            DataView dtUser = new DataView(dtUserCust);
            DataView dtUserDivv = new DataView(dtUserDiv);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTUsermst";
            DataView dtListUsermst = new DataView(dtUsermst);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTUsermst";
            DataView dtListCustomermst = new DataView(dtCustomermst);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTItem";
            DataView dtListItem = new DataView(dtItem);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTCustArea";
            DataView dtListCustArea = new DataView(dtCustArea);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTDistArea";
            DataView dtListDistArea = new DataView(dtDistArea);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTDefaultDist";
            DataView dtListDefaultDist = new DataView(dtDefaultDist);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTDefaultDist";
            DataView dtListFirmName = new DataView(dtFirmName);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTArea";
            DataView dtListArea = new DataView(dtArea);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTCity";
            DataView dtListCity = new DataView(dtCity);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTDistrict";
            DataView dtListDistrict = new DataView(dtDistrict);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTCountry";
            DataView dtListCountry = new DataView(dtCountry);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTState";
            DataView dtListState = new DataView(dtState);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTSubzone";
            DataView dtListSubzone = new DataView(dtSubzone);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTZone";
            DataView dtListZone = new DataView(dtZone);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTCustArea";
            DataView dtListCustBranch = new DataView(dtCustBranch);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTDistArea";
            DataView dtListDistBranch = new DataView(dtDistBranch);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTSurgeon";
            DataView dtListSurgeon = new DataView(dtSurgeon);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTSurgeon";
            DataView dtListRoute = new DataView(dtRoute);

            Session["ErrorPosition"] = "Before Creating DataView Object For dtProductTree";
            DataView dtListPT = new DataView(dtProductTree);
            Session["ErrorPosition"] = "Before Creating DataView Object For dtDistValid";
            DataView dtListDT = new DataView(dtDistValid);
            Session["ErrorPosition"] = "Before Creating DataView Object For dtDivisionValid";
            DataView dtListDTDiv = new DataView(dtDivisionValid);
            Session["ErrorPosition"] = "Before Creating DataView Object For dtDivisionValid";
            DataView dtListYear = new DataView(dtYear);
            Session["ErrorPosition"] = "Before Creating DataView Object For dtDivisionValid";
            DataView dtListMonth = new DataView(dtMonth);
            Session["ErrorPosition"] = "Before Creating DataView Object For dtDivisionValid";
            DataView dtListDay = new DataView(dtDay);

            // The codes are checked in order and the first match sets the DataSource. Codes in
            // this chain bind their table in stored order unless the branch sets a Sort.
            if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTOR")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTRIBUTOR";
                // DISTRIBUTOR and DEFAULTDISTRIBUTOR both bind the same default distributor table.
                // The two cases differ only by the blank first item added after binding.
                ddlValue.DataSource = dtDefaultDist;
                Session["ErrorPosition"] = "After Inside IF DISTRIBUTOR";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DEFAULTDISTRIBUTOR")
            {
                ddlValue.DataSource = dtDefaultDist;
                Session["ErrorPosition"] = "After Inside IF DEFAULTDISTRIBUTOR";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "FIRMNAME")
            {
                ddlValue.DataSource = dtFirmName;
                Session["ErrorPosition"] = "After Inside IF FIRMNAME";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                ddlValue.DataSource = dtArea;
                Session["ErrorPosition"] = "After Inside IF AREA";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "CITY")
            {
                ddlValue.DataSource = dtCity;
                Session["ErrorPosition"] = "After Inside IF CITY";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DISTRICT")
            {
                ddlValue.DataSource = dtDistrict;
                Session["ErrorPosition"] = "After Inside IF DISTRICT";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "COUNTRY")
            {
                ddlValue.DataSource = dtCountry;
                Session["ErrorPosition"] = "After Inside IF COUNTRY";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "STATE")
            {
                ddlValue.DataSource = dtState;
                Session["ErrorPosition"] = "After Inside IF STATE";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "SUBZONE")
            {
                ddlValue.DataSource = dtSubzone;
                Session["ErrorPosition"] = "After Inside IF SUBZONE";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "ZONE")
            {
                ddlValue.DataSource = dtZone;
                Session["ErrorPosition"] = "After Inside IF ZONE";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "MANAGER")
            {
                ddlValue.DataSource = dtManager;
                Session["ErrorPosition"] = "After Inside IF MANAGER";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTORGROUP")
            {
                ddlValue.DataSource = dtDistGroup;
                Session["ErrorPosition"] = "After Inside IF DISTRIBUTORGROUP";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "UOM")
            {
                ddlValue.DataSource = dtUOM;
                Session["ErrorPosition"] = "After Inside IF UOM";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "SALESMAN")
            {
                Session["ErrorPosition"] = "Before Sort IF SALESMAN";
                // Sorts by Name before filtering. The filter Type=2 keeps only user rows whose
                // Type column equals 2. For example, with three users of Type 1, 2 and 2, two
                // appear in the list.
                dtListUsermst.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF SALESMAN";
                dtListUsermst.RowFilter = "Type=2";
                
                Session["ErrorPosition"] = "Before DataSource IF SALESMAN";
                ddlValue.DataSource = dtListUsermst;
                Session["ErrorPosition"] = "After Inside IF SALESMAN";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "PARTY")
            {
                Session["ErrorPosition"] = "Before DataSource IF PARTY";
                // Customers are bound through a view with no sort or filter, so they appear in the
                // order held in the Session table.
                ddlValue.DataSource = dtListCustomermst;
                Session["ErrorPosition"] = "After Inside IF PARTY";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "ITEM")
            {
                Session["ErrorPosition"] = "Before Sort IF ITEM";
                // From here on, the named lookups are each bound through their view sorted by
                // Name. Every one of these tables must have a Name column, or setting Sort throws
                // and the handler logs it.
                dtListItem.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF PARTY";
                ddlValue.DataSource = dtListItem;
                Session["ErrorPosition"] = "After Inside IF ITEM";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DISTAREA")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTAREA";
                dtListDistArea.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF DISTAREA";
                ddlValue.DataSource = dtListDistArea;
                Session["ErrorPosition"] = "After Inside IF DISTAREA";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "CUSTAREA")
            {
                Session["ErrorPosition"] = "Before Sort IF CUSTAREA";
                dtListCustArea.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF CUSTAREA";
                ddlValue.DataSource = dtListCustArea;
                Session["ErrorPosition"] = "After Inside IF CUSTAREA";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DISTBRANCH")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTBRANCH";
                dtListDistBranch.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF DISTBRANCH";
                ddlValue.DataSource = dtListDistBranch;
                Session["ErrorPosition"] = "After Inside IF DISTBRANCH";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "CUSTBRANCH")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTBRANCH";
                dtListCustBranch.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF DISTBRANCH";
                ddlValue.DataSource = dtListCustBranch;
                Session["ErrorPosition"] = "After Inside IF DISTBRANCH";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "SURGEON")
            {
                Session["ErrorPosition"] = "Before Sort IF SURGEON";
                dtListSurgeon.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF SURGEON";
                ddlValue.DataSource = dtListSurgeon;
                Session["ErrorPosition"] = "After Inside IF SURGEON";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "ROUTE")
            {
                Session["ErrorPosition"] = "Before Sort IF ROUTE";
                dtListRoute.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF ROUTE";
                ddlValue.DataSource = dtListRoute;
                Session["ErrorPosition"] = "After Inside IF ROUTE";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "YEAR")
            {
                Session["ErrorPosition"] = "Before Sort IF YEAR";
                dtListYear.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF YEAR";
                ddlValue.DataSource = dtListYear;
                Session["ErrorPosition"] = "After Inside IF YEAR";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "MONTH")
            {
                Session["ErrorPosition"] = "Before Sort IF MONTH";
                dtListMonth.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF MONTH";
                ddlValue.DataSource = dtListMonth;
                Session["ErrorPosition"] = "After Inside IF MONTH";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DAY")
            {
                Session["ErrorPosition"] = "Before Sort IF DAY";
                dtListDay.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF DAY";
                ddlValue.DataSource = dtListDay;
                Session["ErrorPosition"] = "After Inside IF DAY";
            }
            else
            {
                
                // Fallback for codes not handled above. The blocks below are separate ifs rather
                // than else-ifs, so when a code matches more than one of them, the last match sets
                // the DataSource. The product hierarchy check runs last.
                if (strSelValue == "FLAVOUR" || strSelValue == "ITEMSUBGROUP" || strSelValue == "ITEMGROUP" ||
                    strSelValue == "BRAND" || strSelValue == "ITEMTYPE" || strSelValue == "ITEMCLASS" || strSelValue == "ITEMSIZE")
                {
                    Session["ErrorPosition"] = "Before Sort IF Else";
                    dtList.Sort = "Name";
                    Session["ErrorPosition"] = "Before RowFilter IF Else";
                    // Narrows the shared lookup table to rows whose groupid equals the criterion
                    // code. For example, BRAND builds the filter groupid='BRAND' and shows only
                    // brand rows.
                    dtList.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                    Session["ErrorPosition"] = "Before DataSource IF Else";
                    ddlValue.DataSource = dtList;
                    Session["ErrorPosition"] = "Before Inside IF Else";
                }

                if (strSelValue == "CUSTOMERCLASS" || strSelValue == "CUSTOMERCLASS2" || strSelValue == "CUSTOMERGROUP" || 
                    strSelValue == "LICENCETYPE" || strSelValue == "OCTROIZONE" || strSelValue == "BRANCH") 
                {
                    Session["ErrorPosition"] = "Before Sort IF Else";
                    dtUser.Sort = "Name";
                    Session["ErrorPosition"] = "Before RowFilter IF Else";
                    // The same groupid filter is applied to the customer-side table for customer
                    // class, group, licence type, octroi zone and branch codes.
                    dtUser.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                    Session["ErrorPosition"] = "Before DataSource IF Else";
                    ddlValue.DataSource = dtUser;
                    Session["ErrorPosition"] = "Before Inside IF Else";
                }

                if (strSelValue == "DIVISION")
                {
                    Session["ErrorPosition"] = "Before Sort IF Else";
                    dtUserDivv.Sort = "Name";
                    Session["ErrorPosition"] = "Before RowFilter IF Else";
                    // DIVISION uses its own table but the same groupid filter, so that table's
                    // rows must carry groupid DIVISION.
                    dtUserDivv.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                    Session["ErrorPosition"] = "Before DataSource IF Else";
                    ddlValue.DataSource = dtUserDivv;
                    Session["ErrorPosition"] = "Before Inside IF Else";
                }





                // Asks the database for every ProductLevelSequence level name except ITEM. FOR XML
                // PATH('') joins them into one string with a comma after each name, and the result
                // is cut to 4000 characters. This query runs on every change that reaches the
                // fallback branch.
                string strHierarchy = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM 	ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                // Parses only a non-empty result. The final character, the trailing comma, is
                // removed before the names are upper-cased. For example, "Category,Brand," becomes
                // "CATEGORY,BRAND", which splits into two names.
                if (strHierarchy.Length > 0)
                {
                    strHierarchy = strHierarchy.Substring(0, strHierarchy.Length - 1).ToUpper();
                    string[] spHierarchy = strHierarchy.Split(',');

                    // Array.IndexOf needs an exact match against the upper-cased names. A code
                    // that is also in one of the lists above is rebound here to the product tree
                    // view, because this check runs after them.
                    if (Array.IndexOf(spHierarchy, ddlCriteria.SelectedValue.ToString()) >= 0)
                    {
                        Session["ErrorPosition"] = "Before Sort IF Else";
                        dtListPT.Sort = "Name";
                        Session["ErrorPosition"] = "Before RowFilter IF Else";
                        // Filters the product tree by groupid, in the same way as the other
                        // grouped lookups, so each level's rows must carry that level's name as
                        // groupid.
                        dtListPT.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                        Session["ErrorPosition"] = "Before DataSource IF Else";
                        ddlValue.DataSource = dtListPT;
                        Session["ErrorPosition"] = "Before Inside IF Else";
                    }
                }
            }

            // Runs after the main chain. DEALERCODE and ITEMALIAS first pass through the fallback
            // branch, including its database query, and are then given their own table here. That
            // table is bound without sorting.
            if (ddlCriteria.SelectedValue.ToString() == "DEALERCODE")
            {
                Session["ErrorPosition"] = "Before Sort IF DEALERCODE";
                ddlValue.DataSource = dtDistERPCode;
                Session["ErrorPosition"] = "After Inside IF DEALERCODE";
            }

            else if (ddlCriteria.SelectedValue.ToString() == "ITEMALIAS")
            {
                ddlValue.DataSource = dtItemAlias;
                Session["ErrorPosition"] = "After Inside IF ITEMALIAS";
            }

            // Every source above must expose Name and Id columns. Name is the shown text and Id
            // becomes the item value that the add button stores.
            ddlValue.DataTextField = "Name";
            ddlValue.DataValueField = "Id";
            ddlValue.DataBind();
            
            if (ddlCriteria.SelectedValue.ToString() == "DEFAULTDISTRIBUTOR")
            {
                // Puts a blank entry at the top of the default distributor list after binding. Its
                // text and value are both a single space, and it sits before every distributor
                // row.
                ddlValue.Items.Insert(0, " ");
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown. The page still renders, and the controls
            // keep whatever state they had reached before the failure.
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", ex.ToString());
        }
    }
    /// <summary>
    /// Adds the chosen criterion to lstCriteria and to the Session grpList table. Each entry is
    /// stored as a display string, "criterion text:  value text", together with its group code and
    /// id.
    /// </summary>
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        
        try
        {
            // AREA takes its value from the typed text instead of ddlValue, so its entry is built
            // from txtAreaName and its id from txtAreaID.
            if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                // An area is added only while areaViewId is empty. After one is added, areaViewId
                // holds txtAreaID's text, so later area entries are skipped unless that text was
                // empty.
                if (areaViewId == "")
                {
                    // grpList must already be in Session, or dataTable is null and the handler
                    // logs the resulting exception.
                    dataTable = (DataTable)Session["grpList"];
                    // Rows.Contains looks up the display string in grpList's primary key, so the
                    // key must be the column that holds that string. A table with no primary key
                    // makes this call throw.
                    if (!dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                    {
                        // The two spaces after the colon are part of the key format. The remove
                        // handler finds rows by this exact list text.
                        lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                        DataRow dRow = dataTable.NewRow();
                        dRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        dRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                        areaViewId = txtAreaID.Text;
                        // Stores the id from txtAreaID rather than from a dropdown value.
                        dRow["id"] = areaViewId;
                        dataTable.Rows.Add(dRow);
                        Session["grpList"] = dataTable;
                    }
                }
            }
            else if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null &&
           (ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value"))
            {
                // This list entry is added only when no item with the same text exists and neither
                // dropdown is on its placeholder text. For example, choosing "City" and "Pune"
                // twice adds "City:  Pune" once.
                lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);

                // The list item is added before grpList is read. If the Session table is missing,
                // the list shows an entry that has no matching row.
                dataTable = (DataTable)Session["grpList"];

                DataRow dRow = dataTable.NewRow();
                // GroupID keeps the criterion code, Name keeps the display string, and id keeps
                // the value's Id from the binding.
                dRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                dRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                dRow["id"] = ddlValue.SelectedValue.ToString();
                dataTable.Rows.Add(dRow);
                // Writes the table back to Session so the next postback sees the added row.
                Session["grpList"] = dataTable;
            }

            
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnAddCriteria_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Removes the selected criterion from both grpList and lstCriteria, matching the two by the
    /// item's display text.
    /// </summary>
    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        try 
        {
            // A SelectedIndex of -1 means nothing is selected, so the handler does nothing.
            if (lstCriteria.SelectedIndex != -1)
            {
                dataTable = (DataTable)Session["grpList"];

                // Rows.Find searches grpList's primary key for the display text and returns null
                // when no row has that key.
                DataRow dRow = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
                //Remove the Row.
                if (dRow != null)
                {
                    dataTable.Rows.Remove(dRow);
                    Session["grpList"] = dataTable;
                }

                // Removes the first list item with the selected text. This runs even when no table
                // row was found, so the list entry is cleared in both cases.
                lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
            }
        }
        catch (Exception ex)
        {
            // Failures, including a missing grpList in Session, are logged and the list is left as
            // it was.
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnRemoveCriteria_Click()", ex.ToString());
        }
    }
    #endregion
}
