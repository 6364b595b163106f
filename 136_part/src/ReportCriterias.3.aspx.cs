/*
 * Handles the postback events of a report-criteria page. Choosing a criterion fills a value
 * dropdown from DataTables cached in session, and adding a criterion appends a "Criterion:  Value"
 * entry to a list box and a matching row to the session DataTable "grpList". Selecting rows from
 * lstRows builds the order-by and subtotal lists from ReportControlMaster over the page's ODBC
 * connection. The remaining handlers move entries within these lists, switch the multiview, set
 * the having text and start an export. Most handlers catch any exception, write it to the log
 * through exp.WriteToLog and do not rethrow.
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
using System.Xml.Linq;

public partial class ReportCriterias : System.Web.UI.Page
{
    #region Events

    /// <summary>
    /// Rebinds ddlValue whenever the criterion changes. It reloads every lookup table from session
    /// into page fields and wraps each in a DataView. It then chooses one table or view as the data
    /// source by comparing the criterion's value against fixed strings, and binds it with Name as
    /// the text and Id as the value. Several later blocks can overwrite a source chosen earlier, so
    /// the last assignment that matches decides what is shown.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Cleared first so that a warning left over from an earlier selection does not stay on
            // screen after a valid choice.
            lblDateMessage1.Text = "";

            // AREA is typed into a text box, with a link button beside it, instead of being picked
            // from ddlValue. Every other criterion hides those two controls and shows the dropdown
            // again.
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
            // SURGEON is refused unless the additional-details box is checked. The message is set
            // and binding is skipped entirely.
            if (ddlCriteria.SelectedValue == "SURGEON" && !chkAdditionalDetails.Checked)
            {
                lblDateMessage1.Text = "Surgeon Control is allowed only for SalesAdditionalDetails ";

                // The source is set to null and the items are cleared before binding, so no value
                // from the previously chosen criterion remains selectable. The return then skips
                // all the loading and binding below.
                ddlValue.DataSource = null;
                ddlValue.Items.Clear();
                ddlValue.DataBind();
                return;
            }

            // ErrorLocation and the ErrorPosition labels act as breadcrumbs. Each step writes a
            // label before and after itself, so after a failure the session holds the label of the
            // last step reached. Several labels are reused for different steps, so a label alone
            // does not always identify one line.
            Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()";
            string ddlSV = ddlCriteria.SelectedValue.ToString();

            Session["ErrorPosition"] = "Before Session[table]";
            // Each table is read from the session key shown and kept in a page field. The casts
            // assume the values stored under these keys are DataTables.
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
            //---------------------------------For Manager----------------------------
            Session["ErrorPosition"] = "Before Session[Manager]";
            dtManager = (DataTable)Session["Manager"];
            Session["ErrorPosition"] = "Total Record For Manager ";
            //---------------------------------For Distributor Group----------------------------
            Session["ErrorPosition"] = "Before Session[Manager]";
            dtDistGroup = (DataTable)Session["DistGroup"];
            Session["ErrorPosition"] = "Total Record For Manager ";
            //---------------------------------For UOM----------------------------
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
            dtCompanyMaster = (DataTable)Session["dtCompanyMaster"];


            Session["ErrorPosition"] = "Before Creating DataView Object For DT";
            // A DataView is built over every table, whatever criterion is chosen. Sort and
            // RowFilter on a view do not change the underlying table, so the session tables stay
            // unsorted and unfiltered for the next call.
            DataView dv = new DataView(dt);
            DataView dvUC = new DataView(dtUserCust);
            DataView dvUD = new DataView(dtUserDiv);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTUsermst";
            DataView dvUsermst = new DataView(dtUsermst);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTUsermst";
            DataView dvCustomermst = new DataView(dtCustomermst);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTItem";
            DataView dvItem = new DataView(dtItem);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTCustArea";
            DataView dvCustArea = new DataView(dtCustArea);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTDistArea";
            DataView dvDistArea = new DataView(dtDistArea);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTDefaultDist";
            DataView dvDefaultDist = new DataView(dtDefaultDist);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTDefaultDist";
            DataView dvFirmName = new DataView(dtFirmName);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTArea";
            DataView dvArea = new DataView(dtArea);


            Session["ErrorPosition"] = "Before Creating DataView Object For DTCity";
            DataView dvCity = new DataView(dtCity);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTDistrict";
            DataView dvDistrict = new DataView(dtDistrict);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTCountry";
            DataView dvCountry = new DataView(dtCountry);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTState";
            DataView dvState = new DataView(dtState);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTSubzone";
            DataView dvSubzone = new DataView(dtSubzone);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTZone";
            DataView dvZone = new DataView(dtZone);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTCustArea";
            DataView dvCustBranch = new DataView(dtCustBranch);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTDistArea";
            DataView dvDistBranch = new DataView(dtDistBranch);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTSurgeon";
            DataView dvSurgeon = new DataView(dtSurgeon);

            Session["ErrorPosition"] = "Before Creating DataView Object For DTSurgeon";
            DataView dvRoute = new DataView(dtRoute);

            Session["ErrorPosition"] = "Before Creating DataView Object For dtProductTree";
            DataView dvProductTree = new DataView(dtProductTree);

            Session["ErrorPosition"] = "Before Creating DataView Object For dtDistValid";
            DataView dvdtDistValid = new DataView(dtDistValid);

            Session["ErrorPosition"] = "Before Creating DataView Object For dtDivisionValid";
            DataView dvdtDivisionValid = new DataView(dtDivisionValid);
            Session["ErrorPosition"] = "Before Creating DataView Object For dtYear";
            DataView dvdtYear = new DataView(dtYear);
            Session["ErrorPosition"] = "Before Creating DataView Object For dtMonth";
            DataView dvdtMonth = new DataView(dtMonth);
            Session["ErrorPosition"] = "Before Creating DataView Object For dtDay";
            DataView dvdtDay = new DataView(dtDay);
            Session["ErrorPosition"] = "Before Creating DataView Object For dtCompanyMaster";
            DataView dvdtCompanyMaster = new DataView(dtCompanyMaster);

            // Criteria that map straight to one table are matched here. A value not matched in
            // this chain falls through to the else block, which handles grouped criteria.
            if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTOR")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTRIBUTOR";
                // With date validation checked, the validated distributor table is bound in place
                // of the default distributor table.
                if (chkIncludeDateValidation.Checked == true)
                {
                    ddlValue.DataSource = dtDistValid;
                }
                else
                {
                    ddlValue.DataSource = dtDefaultDist;
                }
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
                // The AREA list is still bound here even though ddlValue is hidden for AREA. The
                // area value itself comes from txtAreaName.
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
                // Sorted by Name and filtered to rows whose Type column equals 2. Other user types
                // never appear in the salesman list.
                dvUsermst.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF SALESMAN";
                dvUsermst.RowFilter = "Type=2";
                Session["ErrorPosition"] = "Before DataSource IF SALESMAN";
                ddlValue.DataSource = dvUsermst;
                Session["ErrorPosition"] = "After Inside IF SALESMAN";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "PARTY")
            {
                Session["ErrorPosition"] = "Before DataSource IF PARTY";
                ddlValue.DataSource = dvCustomermst;
                Session["ErrorPosition"] = "After Inside IF PARTY";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "ITEM")
            {
                Session["ErrorPosition"] = "Before Sort IF ITEM";
                // The item view is only sorted, not filtered, so every item row is offered.
                dvItem.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF PARTY";
                ddlValue.DataSource = dvItem;
                Session["ErrorPosition"] = "After Inside IF ITEM";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DISTAREA")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTAREA";
                dvDistArea.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF DISTAREA";
                ddlValue.DataSource = dvDistArea;
                Session["ErrorPosition"] = "After Inside IF DISTAREA";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "CUSTAREA")
            {
                Session["ErrorPosition"] = "Before Sort IF CUSTAREA";
                dvCustArea.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF CUSTAREA";
                ddlValue.DataSource = dvCustArea;
                Session["ErrorPosition"] = "After Inside IF CUSTAREA";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DISTBRANCH")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTBRANCH";
                dvDistBranch.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF DISTBRANCH";
                ddlValue.DataSource = dvDistBranch;
                Session["ErrorPosition"] = "After Inside IF DISTBRANCH";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "CUSTBRANCH")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTBRANCH";
                dvCustBranch.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF DISTBRANCH";
                ddlValue.DataSource = dvCustBranch;
                Session["ErrorPosition"] = "After Inside IF DISTBRANCH";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "SURGEON")
            {
                Session["ErrorPosition"] = "Before Sort IF SURGEON";
                dvSurgeon.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF SURGEON";
                ddlValue.DataSource = dvSurgeon;
                Session["ErrorPosition"] = "After Inside IF SURGEON";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "ROUTE")
            {
                Session["ErrorPosition"] = "Before Sort IF ROUTE";
                dvRoute.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF ROUTE";
                ddlValue.DataSource = dvRoute;
                Session["ErrorPosition"] = "After Inside IF ROUTE";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "YEAR")
            {
                Session["ErrorPosition"] = "Before Sort IF YEAR";
                dvdtYear.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF YEAR";
                ddlValue.DataSource = dvdtYear;
                Session["ErrorPosition"] = "After Inside IF YEAR";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "MONTH")
            {
                Session["ErrorPosition"] = "Before Sort IF MONTH";
                dvdtMonth.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF MONTH";
                ddlValue.DataSource = dvdtMonth;
                Session["ErrorPosition"] = "After Inside IF MONTH";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DAY")
            {
                Session["ErrorPosition"] = "Before Sort IF DAY";
                dvdtDay.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF DAY";
                ddlValue.DataSource = dvdtDay;
                Session["ErrorPosition"] = "After Inside IF DAY";
            }
            else
            {
                // Three independent checks, not an else-if chain, followed by a database lookup.
                // Each match overwrites DataSource. For example, FLAVOUR first sets the filtered
                // dv, and the product-level check below can still replace it if FLAVOUR is also a
                // product level.
                if (ddlSV == "FLAVOUR" || ddlSV == "ITEMSUBGROUP" || ddlSV == "ITEMGROUP" || ddlSV == "BRAND" || ddlSV == "ITEMTYPE" || ddlSV == "ITEMCLASS" || ddlSV == "ITEMSIZE")
                {
                    Session["ErrorPosition"] = "Before Sort IF Else";
                    dv.Sort = "Name";
                    Session["ErrorPosition"] = "Before RowFilter IF Else";
                    // Each grouped table holds rows for many groups, and the groupid column tells
                    // them apart. For example, selecting ITEMGROUP gives the filter
                    // groupid='ITEMGROUP', leaving only that group's rows.
                    dv.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                    Session["ErrorPosition"] = "Before DataSource IF Else";
                    ddlValue.DataSource = dv;
                    Session["ErrorPosition"] = "Before Inside IF Else";
                }
                if (ddlSV == "CUSTOMERCLASS" || ddlSV == "CUSTOMERCLASS2" || ddlSV == "CUSTOMERGROUP" || ddlSV == "LICENCETYPE" || ddlSV == "OCTROIZONE" || ddlSV == "BRANCH")
                {
                    Session["ErrorPosition"] = "Before Sort IF Else";
                    dvUC.Sort = "Name";
                    Session["ErrorPosition"] = "Before RowFilter IF Else";
                    // Customer-side groups come from the user-customer table (session "table1")
                    // rather than the item-side table used above.
                    dvUC.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                    Session["ErrorPosition"] = "Before DataSource IF Else";
                    ddlValue.DataSource = dvUC;
                    Session["ErrorPosition"] = "Before Inside IF Else";
                }
                if (ddlSV == "DIVISION")
                {
                    // DIVISION uses the validated division table when date validation is on.
                    // Otherwise it uses the user-division view, filtered on groupid and sorted by
                    // Name.
                    if (chkIncludeDateValidation.Checked == true)
                    {
                        ddlValue.DataSource = dtDivisionValid;
                    }
                    else
                    {
                        Session["ErrorPosition"] = "Before Sort IF Else";
                        dvUD.Sort = "Name";
                        Session["ErrorPosition"] = "Before RowFilter IF Else";
                        dvUD.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                        Session["ErrorPosition"] = "Before DataSource IF Else";
                        ddlValue.DataSource = dvUD;
                        Session["ErrorPosition"] = "Before Inside IF Else";
                    }
                }
                // This query runs for every criterion that reaches this else block. It asks for
                // all product level names except ITEM, each followed by a comma and joined with
                // FOR XML PATH into one string, cut to at most 4000 characters.
                string strProSeq = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM \tProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                if (strProSeq.Length > 0)
                {
                    // Drops the trailing comma and uppercases the result so it can be compared
                    // with the uppercase criterion values. For example, "Brand,Category," becomes
                    // "BRAND,CATEGORY", which splits into BRAND and CATEGORY.
                    strProSeq = strProSeq.Substring(0, strProSeq.Length - 1).ToUpper();
                    string[] strLevelName = strProSeq.Split(',');
                    // A criterion that names a product level is bound to the product tree view,
                    // filtered on groupid. This replaces any source chosen by the checks above.
                    if (Array.IndexOf(strLevelName, ddlCriteria.SelectedValue.ToString()) >= 0)
                    {
                        Session["ErrorPosition"] = "Before Sort IF Else";
                        dvProductTree.Sort = "Name";
                        Session["ErrorPosition"] = "Before RowFilter IF Else";
                        dvProductTree.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                        Session["ErrorPosition"] = "Before DataSource IF Else";
                        ddlValue.DataSource = dvProductTree;
                        Session["ErrorPosition"] = "Before Inside IF Else";
                    }
                }
            }
            // This chain runs after the block above. DEALERCODE, ITEMALIAS and COMPANYID match
            // nothing earlier, so they also pass through the else block and its product-level
            // query before their source is set here.
            if (ddlCriteria.SelectedValue.ToString() == "DEALERCODE")
            {
                Session["ErrorPosition"] = "Before Sort IF DEALERCODE";
                // As with DISTRIBUTOR, date validation switches the dealer-code source to the
                // validated table.
                if (chkIncludeDateValidation.Checked == true)
                {
                    ddlValue.DataSource = dtDistERPCodeValid;
                }
                else
                {
                    ddlValue.DataSource = dtDistERPCode;
                }
                Session["ErrorPosition"] = "After Inside IF DEALERCODE";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "ITEMALIAS")
            {
                ddlValue.DataSource = dtItemAlias;
                Session["ErrorPosition"] = "After Inside IF ITEMALIAS";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "COMPANYID")
            {
                ddlValue.DataSource = dtCompanyMaster;
                Session["ErrorPosition"] = "After Inside IF COMPANYID";
            }

            // Every possible source must expose Name and Id columns. If one does not, DataBind
            // throws and the exception is handled by the catch below.
            ddlValue.DataTextField = "Name";
            ddlValue.DataValueField = "Id";
            ddlValue.DataBind();
            if (ddlCriteria.SelectedValue.ToString() == "DEFAULTDISTRIBUTOR")
            {
                // The blank entry is inserted after DataBind, because rebinding would clear it. It
                // lets the user pick no default distributor.
                ddlValue.Items.Insert(0, " ");
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown. The page renders with whatever state
            // ddlValue reached before the failure.
            exp.WriteToLog("SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", ex.ToString());
        }
    }

    #endregion

    #region Button Events

    /// <summary>
    /// Adds the chosen criterion and value to lstCriteria and as a row to the session "grpList"
    /// table. Each row carries GroupID (the criterion value), Name (the displayed "Criterion:
    /// Value" text, with two spaces after the colon) and id (the chosen value's id).
    /// </summary>
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                // An AREA entry is added only while areaViewId is empty. Once it is set from
                // txtAreaID below, later AREA adds are skipped until something clears it.
                if (areaViewId == "")
                {
                    dataTable = (DataTable)Session["grpList"];
                    // DataRowCollection.Contains searches by the table's primary key, so "grpList"
                    // must have one. Here the key is compared with the display text, such as
                    // "Area:  North", to avoid adding the same entry twice.
                    if (!dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                    {
                        lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);

                        DataRow dtgrpRow = dataTable.NewRow();
                        dtgrpRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        dtgrpRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                        // The row's id comes from txtAreaID, not from ddlValue, because AREA uses
                        // the text box instead of the dropdown.
                        areaViewId = txtAreaID.Text;
                        dtgrpRow["id"] = areaViewId;
                        dataTable.Rows.Add(dtgrpRow);
                        Session["grpList"] = dataTable;
                    }
                }
            }
            else if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null && ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value")
            {
                // This branch runs only when no list item has the same "Criterion:  Value" text
                // and neither dropdown shows its placeholder text. If ddlValue has no selected
                // item, SelectedItem.Text throws and the exception is logged.
                lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);

                dataTable = (DataTable)Session["grpList"];
                DataRow dtgrpRow = dataTable.NewRow();
                dtgrpRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                dtgrpRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                // The stored id is the dropdown's value (the bound Id column), while Name keeps
                // the text shown in lstCriteria.
                dtgrpRow["id"] = ddlValue.SelectedValue.ToString();
                dataTable.Rows.Add(dtgrpRow);
                Session["grpList"] = dataTable;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Copies the controls behind the selected lstRows entry into lstOrderBy. An entry's value can
    /// list several control ids separated by commas, and each id becomes one order-by item.
    /// </summary>
    protected void btnOrderBy_Click(object sender, EventArgs e)
    {

        try
        {
            string[] strSplit = null;

            string NControlIds = "";

            // With nothing selected in lstRows, no query runs; the selection is still cleared
            // below.
            if (lstRows.SelectedIndex > -1)
            {
                string strControlId = lstRows.SelectedValue;
                strSplit = strControlId.Split(',');
                // One placeholder per id. For example, the value "12,15" splits into two ids,
                // NControlIds becomes "?,?," and the query uses "in (?,?)" once the trailing comma
                // is removed.
                for (int q = 0; q < strSplit.Length; q++)
                {
                    NControlIds = NControlIds + "?,";
                }

                con.Open();

                foreach (ListItem itm in lstRows.Items)
                {
                    // The query and its parameters do not depend on itm, so the same lookup runs
                    // once for each item in lstRows.
                    strQuery = "select controlname,controlid from ReportControlMaster where Controlid in (" + NControlIds.Remove(NControlIds.Length - 1) + ")";

                    cmd1 = new OdbcCommand(strQuery, con);
                    for (int q = 0; q < strSplit.Length; q++)
                    {
                        // ODBC binds "?" placeholders by position, so the names given here are
                        // ignored. The parameters must be added in the same order as the ids in
                        // strSplit.
                        cmd1.Parameters.AddWithValue("@ControlId" + q, strSplit[q]);
                    }
                    rdr = cmd1.ExecuteReader();
                    while (rdr.Read())
                    {
                        ListItem lst = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                        // ListItem equality compares both Text and Value, so a control already
                        // present in lstOrderBy is not added again, even when the loop returns it
                        // repeatedly.
                        if (lstOrderBy.Items.IndexOf(lst) == -1)
                        {
                            this.lstOrderBy.Items.Add(lst);
                        }
                    }
                }
                con.Close();
            }
            // The lstRows selection is cleared so the same entry is not carried into the next
            // action.
            lstRows.SelectedIndex = -1;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnOrderBy ", ex.ToString());
        }
        finally
        {
            // The finally block closes the connection if an exception left it open, since the
            // normal path only closes it after the loop.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void btnOrderUp_Click(object sender, EventArgs e)
    {
        // true is passed for the up button; the down handler below passes false for the same list.
        Move.reorderList(lstOrderBy, true);
    }

    protected void btnOrderDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstOrderBy, false);
    }

    protected void btnRemoveOrderBy_Click(object sender, EventArgs e)
    {
        // Removal is skipped when nothing is selected, so clicking with no selection does nothing.
        if (lstOrderBy.SelectedIndex != -1)
        {
            lstOrderBy.Items.Remove(lstOrderBy.SelectedItem);
        }
    }

    /// <summary>
    /// Puts the single control behind the selected lstRows or lstOrderBy entry into lstSubTotalBy,
    /// replacing whatever was there. Composite entries that hold more than one control id are
    /// refused with a message.
    /// </summary>
    protected void btnSubTotalBy_Click(object sender, EventArgs e)
    {
        try
        {
            // Exactly one of the two lists may hold the selection. The two SelectedIndexChanged
            // handlers below enforce this by clearing the other list.
            if ((lstRows.SelectedIndex > -1) && (lstOrderBy.SelectedIndex > -1))
            {
                lblDateMessage.Text = "Select Control Either from Row or Order By List";
            }
            else
            {
                string[] strSplit = null;
                if (lstRows.SelectedIndex > -1)
                {
                    string strValue = lstRows.SelectedItem.Value;
                    strSplit = strValue.Split(',');
                }
                else if (lstOrderBy.SelectedIndex > -1)
                {
                    string strValue = lstOrderBy.SelectedItem.Value;
                    strSplit = strValue.Split(',');
                }

                // strSplit stays null when neither list has a selection, and then nothing happens.
                if (strSplit != null)
                {
                    // An entry whose value contains a comma, such as "12,15", stands for several
                    // controls and cannot be used as a subtotal.
                    if (strSplit.Length > 1)
                    {
                        lblDateMessage.Text = lstRows.SelectedItem.Value + " internally contains other Control";
                    }
                    else
                    {
                        // The subtotal list is cleared first, so after each click it holds only
                        // the latest control.
                        this.lstSubTotalBy.Items.Clear();
                        con.Open();
                        string strControlId = "";
                        if (lstRows.SelectedIndex > -1)
                        {
                            strQuery = "select controlname,controlid from ReportControlMaster where Controlid = ?";
                            strControlId = lstRows.SelectedItem.Value;
                        }
                        else if (lstOrderBy.SelectedIndex > -1)
                        {
                            strQuery = "select controlname,controlid from ReportControlMaster where Controlid = ?";
                            strControlId = lstOrderBy.SelectedItem.Value;
                        }

                        cmd1 = new OdbcCommand(strQuery, con);
                        // A single positional parameter fills the one "?" in the query, so its
                        // name does not matter.
                        cmd1.Parameters.AddWithValue("@ControlId", strControlId);
                        rdr = cmd1.ExecuteReader();
                        while (rdr.Read())
                        {
                            ListItem lst = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                            // The control is added only when lstRows holds more than one item;
                            // with a single row item, lstSubTotalBy stays empty.
                            if (lstRows.Items.Count > 1)
                            {
                                this.lstSubTotalBy.Items.Add(lst);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnSubTotalBy ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void lstRows_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Selecting a row clears any order-by selection, which keeps the one-list rule that
        // btnSubTotalBy_Click relies on.
        lstOrderBy.SelectedIndex = -1;
    }

    protected void lstOrderBy_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The reverse of the handler above: selecting an order-by entry clears the row selection.
        lstRows.SelectedIndex = -1;
    }

    protected void btnSubTotalRemove_Click(object sender, EventArgs e)
    {
        if (lstSubTotalBy.SelectedIndex != -1)
        {
            lstSubTotalBy.Items.Remove(lstSubTotalBy.SelectedItem);
        }
    }

    #endregion

    protected void mvSales_ActiveViewChanged(object sender, EventArgs e)
    {
        // On switching to view 1, the client function seturl() is queued to run when the page
        // loads. The key "Scripturl" keeps it to one registration per response.
        if (mvSales.ActiveViewIndex == 1)
        {
            ScriptManager.RegisterStartupScript(Page, GetType(), "Scripturl", "seturl()", true);
        }
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        // Returns to the first view, which holds the criteria controls.
        mvSales.ActiveViewIndex = 0;
    }
    protected void ddlDataClause_SelectedIndexChanged(object sender, EventArgs e)
    {
        // RETURN sets the having text to "<0" (negative totals). Every other choice sets ">0".
        if (ddlDataClause.SelectedValue.ToString() == "RETURN")
        {
            txtHaving.Text = "<0";
        }
        else
        {
            txtHaving.Text = ">0";
        }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // The flag is set before the generate handler is called, so that handler sees it as soon
        // as it runs. The sender and event arguments are passed as null.
        IsDirectExport = true;
        btnGenrate_Click(null, null);
    }
}
