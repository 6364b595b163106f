/*
 * Handlers for a sales analysis page that let the user build a report layout. Picking a criteria
 * type refills a value dropdown from DataTables cached in session. Adding a criterion appends a
 * labelled row to the session table "grpList" and to lstCriteria. Row controls chosen in lstRows
 * are looked up in ReportControlMaster through the shared ODBC connection con to fill the order-by
 * and subtotal lists. The session tables and "grpList" must already exist before these handlers
 * run, because every read here casts them directly.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Collections.Generic;
using skmMenu;
using System.Net.Mail;
public partial class SalesAnalysisMetro : System.Web.UI.Page 
{
    /// <summary>
    /// Fills ddlValue with the values that belong to the chosen criterion, using the lookup tables
    /// cached in session. Any exception is logged and swallowed, so the controls keep whatever
    /// state they had reached when it was thrown.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // AREA is typed by name into txtAreaName instead of being picked, so the dropdown is
            // hidden and the text box and tree button are shown; every other criterion reverses
            // this.
            if (ddlCriteria.SelectedValue == "AREA")
            {
                ddlValue.Visible = false;
                txtAreaName.Visible = true;
                btnGetTree.Visible = true;
            }
            else
            {
                ddlValue.Visible = true;
                txtAreaName.Visible = false;
                btnGetTree.Visible = false;
            }

            // Each ErrorLocation and ErrorPosition write leaves a progress marker in session
            // naming the step about to run, so the last marker shows how far the handler got
            // before an exception.
            Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()";
            Session["ErrorPosition"] = "Before Session[table]";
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
            Session["ErrorPosition"] = "Before Creating DataView Object For DT";
            // A view is built over each cached table so that sorting and filtering for the chosen
            // criterion change only the view, never the shared session table that later requests
            // read again.
            DataView dv = new DataView(dt);
            DataView dvuser_cust = new DataView(dtUserCust);
            DataView dvuser_div = new DataView(dtUserDiv);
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
            // Only one branch runs for a given value. DISTRIBUTOR and DEFAULTDISTRIBUTOR both bind
            // the same default distributor table, and the geography, firm and manager tables are
            // bound unsorted and unfiltered as cached.
            if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTOR")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTRIBUTOR";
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
                Session["ErrorPosition"] = "After Inside IF ZONE";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "SALESMAN")
            {
                Session["ErrorPosition"] = "Before Sort IF SALESMAN";
                // Salesmen are taken from the user master, sorted by Name and limited to rows
                // whose Type is 2.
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
            else if (ddlCriteria.SelectedValue.ToString() == "FLAVOUR" || ddlCriteria.SelectedValue.ToString() == "ITEMGROUP" || ddlCriteria.SelectedValue.ToString() == "BRAND" || ddlCriteria.SelectedValue.ToString() == "ITEMTYPE" || ddlCriteria.SelectedValue.ToString() == "ITEMCLASS" || ddlCriteria.SelectedValue.ToString() == "ITEMSIZE")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                dv.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else";
                dv.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlValue.DataSource = dv;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }
            // This is a separate if rather than part of the chain above, but its codes match none
            // of the earlier branches, so it assigns DataSource only for customer attributes,
            // which it reads from session "table1" by groupid.
            if (ddlCriteria.SelectedValue.ToString() == "CUSTOMERCLASS" || ddlCriteria.SelectedValue.ToString() == "CUSTOMERCLASS2" || ddlCriteria.SelectedValue.ToString() == "CUSTOMERGROUP" || ddlCriteria.SelectedValue.ToString() == "LICENCETYPE" || ddlCriteria.SelectedValue.ToString() == "OCTROIZONE" || ddlCriteria.SelectedValue.ToString() == "BRANCH")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                dvuser_cust.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else";
                dvuser_cust.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlValue.DataSource = dvuser_cust;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }
            // DIVISION values come from session "table2", filtered the same way by groupid.
            if (ddlCriteria.SelectedValue.ToString() == "DIVISION")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                dvuser_div.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else";
                dvuser_div.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlValue.DataSource = dvuser_div;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }
            // Whichever table or view was chosen must have Name and Id columns, because these
            // become the text and value of every dropdown item.
            ddlValue.DataTextField = "Name";
            ddlValue.DataValueField = "Id";
            ddlValue.DataBind();
            // The default distributor list gets a blank entry at position 0, placed ahead of the
            // bound names after binding so it is not replaced.
            if (ddlCriteria.SelectedValue.ToString() == "DEFAULTDISTRIBUTOR")
            {
                ddlValue.Items.Insert(0, " ");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", ex.ToString());
        }
    }
    /// <summary>
    /// Adds the chosen criterion and value to lstCriteria and to the session table "grpList" as a
    /// row of GroupID (criterion code), Name (label) and id (value id). The label is the criterion
    /// text, a colon, two spaces and the value text, for example "CITY:  Pune".
    /// </summary>
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            // AREA takes its value from the typed area name rather than from ddlValue, so it has
            // its own duplicate check and its own id lookup.
            if (ddlCriteria.SelectedItem.Text == "AREA")
            {
                // An AREA criterion is added only while areaViewId is empty. Once a lookup sets
                // it, later AREA adds are skipped for as long as the field keeps that value.
                if (areaViewId == "")
                {
                    dataTable = (DataTable)Session["grpList"];
                    // Rows.Contains searches by primary key, so this check requires "grpList" to
                    // have a single-column primary key holding the label; on a table without one,
                    // Contains throws and the exception is logged below.
                    if (!dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                    {
                        lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                        DataRow tempRow = dataTable.NewRow();
                        tempRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        tempRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                        con.Open();
                        // The area id is found by exact name among SUBGROUPMASTER rows in the AREA
                        // group. ODBC binds "?" markers by position, so the "@Name" parameter name
                        // plays no part in matching.
                        cm = new OdbcCommand(@"SELECT Id FROM SUBGROUPMASTER WHERE Name=? and Groupid='AREA'", con);
                        cm.Parameters.AddWithValue("@Name", txtAreaName.Text);
                        object obj = cm.ExecuteScalar();
                        // When no area has that name, or its Id is null, areaViewId is left
                        // unchanged, so the new row gets whatever id the field already holds.
                        if (obj != null && obj != DBNull.Value)
                        {
                            areaViewId = obj.ToString();
                        }
                        con.Close();
                        tempRow["id"] = areaViewId;
                        dataTable.Rows.Add(tempRow);
                        // The changed table is stored back in session so the next postback reads
                        // the row just added.
                        Session["grpList"] = dataTable;
                    }
                }
            }
            else if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null && ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value")
            {
                lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);
                dataTable = (DataTable)Session["grpList"];
                DataRow tempRow = dataTable.NewRow();
                tempRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                tempRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;

                // The row keeps the value's Id from the dropdown, while Name keeps only the
                // display label.
                tempRow["id"] = ddlValue.SelectedValue.ToString();
                dataTable.Rows.Add(tempRow);
                Session["grpList"] = dataTable;

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Copies the controls behind the selected lstRows entry into lstOrderBy. A row entry's value
    /// can be a comma-separated list of control ids, and each id becomes one order-by entry.
    /// </summary>
    protected void btnOrderBy_Click(object sender, EventArgs e)
    {
        string[] id_list = null;
        string selGroupform = "";
        if (lstRows.SelectedIndex > -1)
        {
            String selVal = lstRows.SelectedValue;

            if (selVal != null)
            {
                // One "?" placeholder is built per id. For example, the value "12,15" splits into
                // two ids, giving "?,?," here and "in (?,?)" once the trailing comma is removed
                // below.
                id_list = selVal.Split(',');
            }
            for (int j = 0; j < id_list.Length; j++)
            {
                selGroupform = selGroupform + "?,";
            }
            con.Open();
            // The query is rebuilt and run once for each item in lstRows, each time with the same
            // selected ids, so the IndexOf check below is what keeps a control from being listed
            // twice.
            foreach (ListItem li in lstRows.Items)
            {
                strQuery = "select controlname,controlid from ReportControlMaster where Controlid in (" + selGroupform.Remove(selGroupform.Length - 1) + ")";
                cmd1 = new OdbcCommand(strQuery, con);
                for (int j = 0; j < id_list.Length; j++)
                {
                    cmd1.Parameters.AddWithValue("@Controlid" + j, id_list[j]);
                }
                rdr = cmd1.ExecuteReader();
                while (rdr.Read())
                {
                    ListItem lst = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                    // ListItem equality compares both text and value, so a control already in the
                    // order-by list is not added again.
                    if (lstOrderBy.Items.IndexOf(lst) == -1)
                    {
                        lstOrderBy.Items.Add(lst);
                    }
                }
                rdr.Close();

            }
            con.Close();
        }
        // Clearing the selection means a later click without a new selection adds nothing.
        lstRows.SelectedIndex = -1;
    }
    protected void btnOrderUp_Click(object sender, EventArgs e)
    {
        // Both arrow buttons share one helper and differ only by the flag, true for the up button
        // and false for the down button.
        Move.reorderList(lstOrderBy, true);
    }
    protected void btnOrderDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstOrderBy, false);
    }
    /// <summary>
    /// Removes only the selected order-by entry; when nothing is selected the click does nothing.
    /// </summary>
    protected void btnRemoveOrderBy_Click(object sender, EventArgs e)
    {
        if (lstOrderBy.SelectedIndex != -1)
        {
            lstOrderBy.Items.Remove(lstOrderBy.SelectedItem);

        }

    }
    /// <summary>
    /// Sets lstSubTotalBy to the one control selected in either lstRows or lstOrderBy, replacing
    /// any earlier subtotal choice.
    /// </summary>
    protected void btnSubTotalBy_Click(object sender, EventArgs e)
    {
        // A selection in both lists is refused with a message because the source would be
        // ambiguous. Selecting in one list normally clears the other through the handlers below.
        if (lstRows.SelectedIndex > -1 && lstOrderBy.SelectedIndex > -1)
        {
            lblDateMessage.Text = "Select Control Either from Row or Order By List";
            return;
        }
        string[] id_list = null;
        ListItem lst;
        if (lstRows.SelectedIndex > -1)
        {
            String selVal = lstRows.SelectedItem.Value;
            id_list = selVal.Split(',');
        }
        else if (lstOrderBy.SelectedIndex > -1)
        {
            String selVal = lstOrderBy.SelectedItem.Value;
            id_list = selVal.Split(',');
        }
        // With nothing selected in either list, id_list stays null and the click does nothing.
        if (id_list != null)
        {
            // An entry that stands for several controls, with more than one comma-separated id,
            // cannot be subtotalled, so it is refused with a message.
            if (id_list.Length > 1)
            {
                lblDateMessage.Text = lstRows.SelectedItem.Value + " internally contains other Control";
                return;
            }
            else
            {
                // The list is cleared first, so it never holds more than the one control found by
                // this query.
                lstSubTotalBy.Items.Clear();
                con.Open();
                string controlId = null;
                if (lstRows.SelectedIndex > -1)
                {
                    strQuery = "select controlname,controlid from ReportControlMaster where Controlid = ?";
                    controlId = lstRows.SelectedItem.Value;
                }
                else if (lstOrderBy.SelectedIndex > -1)
                {
                    strQuery = "select controlname,controlid from ReportControlMaster where Controlid = ?";
                    controlId = lstOrderBy.SelectedItem.Value;
                }
                cmd1 = new OdbcCommand(strQuery, con);
                cmd1.Parameters.AddWithValue("@Controlid", controlId);
                rdr = cmd1.ExecuteReader();
                while (rdr.Read())
                {
                    lst = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                    // The subtotal entry is added only when lstRows holds more than one item; with
                    // one row or none, the lookup runs but the list stays empty.
                    if (lstRows.Items.Count > 1)
                    {
                        lstSubTotalBy.Items.Add(lst);
                    }
                }
                rdr.Close();
                con.Close();
            }

        }
    }
    /// <summary>
    /// Selecting a row entry clears the order-by selection, so the subtotal and order-by buttons
    /// see at most one source.
    /// </summary>
    protected void lstRows_SelectedIndexChanged(object sender, EventArgs e)
    {
        lstOrderBy.SelectedIndex = -1;
    }
    /// <summary>
    /// The reverse of the row handler: selecting an order-by entry clears the row selection.
    /// </summary>
    protected void lstOrderBy_SelectedIndexChanged(object sender, EventArgs e)
    {
        lstRows.SelectedIndex = -1;
    }
    /// <summary>
    /// Removes the selected subtotal entry, and does nothing when none is selected.
    /// </summary>
    protected void btnSubTotalRemove_Click(object sender, EventArgs e)
    {
        if (lstSubTotalBy.SelectedIndex != -1)
        {
            lstSubTotalBy.Items.Remove(lstSubTotalBy.SelectedItem);

        }
    }
    /// <summary>
    /// Switching to the second view points the iframe 'ifurl' at Test.aspx, passing
    /// Session["frurl"] as ID. That session value must be set before this view is shown, or calling
    /// ToString on it throws.
    /// </summary>
    protected void mvSales_ActiveViewChanged(object sender, EventArgs e)
    {
        if (mvSales.ActiveViewIndex == 1)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "window.frames['ifurl'].document.location.href = 'Test.aspx?ID=" + Session["frurl"].ToString() + "';", true);
        }
    }
    /// <summary>
    /// Returns to the first view, the criteria and layout form.
    /// </summary>
    protected void btnBack_Click(object sender, EventArgs e)
    {
        mvSales.ActiveViewIndex = 0;
    }
    /// <summary>
    /// Presets the having condition from the data clause: RETURN gives "&lt;0" and any other choice
    /// gives "&gt;0".
    /// </summary>
    protected void ddlDataClause_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlDataClause.SelectedValue.ToString() == "RETURN")
        {
            txtHaving.Text = "<0";
        }
        else
        {
            txtHaving.Text = ">0";
        }
    }
}
