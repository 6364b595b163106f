/*
 * Runs a page where a user picks a distributor and adds, edits or deletes numbered allocation
 * rules. Each rule is stored in DISTRIBUTORALLOCATION as SQL filter text, keyed by distributor and
 * serial number. Page_Load fills the distributor list and the brand and octroi zone grids on the
 * first request, limited to areas mapped to the logged-in user. The Add and Edit buttons set
 * Session["IsUpdate"], which btSave_Click later reads to choose between INSERT and UPDATE. Saving
 * turns the checked zones, licence radio buttons and brands into filter text, and choosing a saved
 * condition parses that text back to re-check the same boxes.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public class DistributorAllocation : System.Web.UI.Page
{
    /// <summary>
    /// Created again in every Page_Load from the ConnectionString setting, so it serves only the
    /// current request. Handlers that use it open it themselves and close it in finally; the data
    /// adapters open their own connections from connectionString instead.
    /// </summary>
    OdbcConnection conn;
    string connectionString;
    string strCmd;
    string strLoginId;
    /// <summary>
    /// Replaced by a new DataSet before each fill, so Tables[0] always holds the result of the
    /// latest query rather than an earlier one.
    /// </summary>
    DataSet oDS = new DataSet();
    OdbcDataAdapter da;
    OdbcCommand cmd;
    /// <summary>
    /// Every caught exception goes through WriteToLog, prefixed with the page and handler name so
    /// log entries can be traced to their source.
    /// </summary>
    Export exp = new Export();
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    GenClass cmGen = new GenClass();

    protected HtmlHead Head1;
    protected Button btnAdd;
    protected Button btnEdit;
    protected Label lblDistributor;
    protected DropDownList ddlDistributor;
    protected Label lblCondition;
    protected DropDownList ddlCondition;
    protected Button btSave;
    protected Button btnDelete;
    protected Label lblErrorMessage;
    protected TextBox txtWhereClause;
    protected RadioButton ChkOn;
    protected RadioButton ChkOff;
    protected RadioButton ChkBoth;
    protected HtmlTable PeriodTable;
    protected HtmlGenericControl dateSelect;
    protected DataGrid dgOctroiZone;
    protected HtmlGenericControl divArea;
    protected DataGrid dgBrand;
    protected HtmlGenericControl divBrand;
    protected HtmlGenericControl CriteriaEngine;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The session value can be null when no login is stored; the queries below then bind an
        // empty string instead of null.
        strLoginId = (String)Session["LoginId"];
        dateSelect.ID = "a1";
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            conn.Open();
            OdbcCommand cmdUsergrp = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            cmdUsergrp.Parameters.AddWithValue("@id", strLoginId ?? "");
            String strUsergrpcode = (String)cmdUsergrp.ExecuteScalar();
            // Hidden at the start of every request; the Add, distributor and condition handlers
            // run after Page_Load and show it again when they need it.
            CriteriaEngine.Visible = false;
            lblErrorMessage.Text = "";
            // Lists and grids are bound only on the first request; postbacks do not rebind them,
            // so the selections and checkbox states the user made reach the event handlers intact.
            if (!this.Page.IsPostBack)
            {
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                oDS = new DataSet();
                // LIKE '%' + UserAreaId + '%' keeps distributors whose area parent list contains
                // the text of any area mapped to the user; this query has no DISTINCT, so a
                // distributor matching two mapped areas is returned twice.
                strCmd = "select DistributorId as Id,DistributorAlias as ALIAS " +
                        " from PDistributor,AreaParentList,(select UserAreaId from " +
                        " UserAreaMapping where UserId = ?) as a" +
                        " where AreaParentId like '%' + a.UserAreaId + '%' and " +
                        " PDistributor.AREAID = AreaParentList.Areaid ORDER BY Alias";
                da = new OdbcDataAdapter(strCmd, connectionString);
                da.SelectCommand.Parameters.AddWithValue("@userId", strLoginId ?? "");
                // A CommandTimeout of 0 makes the fill wait without a time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS);
                ddlDistributor.DataSource = oDS.Tables[0];
                ddlDistributor.DataTextField = "ALIAS";
                ddlDistributor.DataValueField = "ID";
                ddlDistributor.DataBind();
                // The placeholder sits at index 0, and every handler treats SelectedIndex 0 as no
                // distributor chosen. Substring drops the label's last two characters and throws
                // if the label is shorter than that.
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                oDS = new DataSet();
                // Brand rows come from prBrandSequence in the order it returns them; each row's
                // checkbox text is later looked up as a SUBGROUPMASTER alias in the BRAND group.
                strCmd = "exec prBrandSequence";
                da = new OdbcDataAdapter(strCmd, connectionString);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS);
                dgBrand.DataSource = oDS.Tables[0];
                dgBrand.DataBind();
                oDS = new DataSet();
                // DISTINCT collapses the many customers in one zone to one row per zone, and the
                // same user-area LIKE filter as the distributor query applies.
                strCmd = "    select distinct OctroiZoneId as id,OctroiZone as Name from PCustomer," +
                        "AreaParentList,(select UserAreaId from " +
                        "UserAreaMapping where UserId = ?) as a" +
                        " where AreaParentId like '%' + a.UserAreaId + '%' and " +
                        "PCustomer.AREAID = AreaParentList.Areaid ORDER BY NAME";
                da = new OdbcDataAdapter(strCmd, connectionString);
                da.SelectCommand.Parameters.AddWithValue("@userId", strLoginId ?? "");
                da.Fill(oDS);
                dgOctroiZone.DataSource = oDS.Tables[0];
                dgOctroiZone.DataBind();
            }
        }
        catch (OdbcException oErr)
        {
            // Only ODBC errors are caught here; the finally block closes the connection either
            // way.
            exp.WriteToLog("DistributorAllocation.aspx.cs : Page_Load ", oErr.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }

    }

    /// <summary>
    /// This builds a filter condition from the checked zones, licence option and brands and then
    /// adds or updates a rule. The choice between the two depends on the mode stored in
    /// Session["IsUpdate"]. Any exception is logged and the user is told that the save failed.
    /// </summary>
    protected void btSave_Click(object sender, System.EventArgs e)
    {

        // Holds the filter text that follows the DISTID test, built with every literal quote
        // doubled. It opens a customer subquery that later steps close, and re-open when they need
        // to add another condition inside it.
        string strOctroizone = "";
        string strOctroizoneIns = "";
        string slctcmd = "";
        // Serial number for a new rule, computed from the distributor's highest existing serial.
        int SaleId = 0;
        // Becomes true once any zone, licence option or brand is chosen; if it stays false,
        // nothing is written and the user sees "Give Valid Input".
        bool flgChecked = false;
        // Used first to mark that at least one zone is checked, then reset and reused to mark that
        // at least one brand is checked.
        bool flgAllSelected = false;
        String strCmd1 = "DELETE FROM DISTRIBUTORALLOCATION WHERE DISTRIBUTORID='" + ddlDistributor.SelectedItem.Value + @"'";
        String strSubgrpCode = "";
        String strBrandCode = "";
        String strInClase = "";
        // Holds "Add" or "Update" as set by btnAdd_Click or btnEdit_Click; with neither value, the
        // save falls through to the "Give Valid Input" branch.
        String isUpdate = (String)Session["IsUpdate"];
        try
        {
            // Quotes in the distributor id are doubled so the value stays inside its literal in
            // the stored clause.
            strInClase = " DISTID='" + ddlDistributor.SelectedItem.Value.Replace("'", "''") + @"'";
            
            conn.Open();
            // The text keeps ending in "WHERE" until a zone or licence condition is added, and the
            // later branches test EndsWith("WHERE") to tell which case applies.
            strOctroizone = " AND CUSTID IN (SELECT ID FROM VW_CUSTOMERMASTER WHERE";
            foreach (DataGridItem dg in dgOctroiZone.Items)
            {
                CheckBox chkAll = (CheckBox)dg.FindControl("chkbox");
                if (chkAll.Checked == true)
                {
                    flgChecked = true;
                    flgAllSelected = true;
                    // The checkbox text is looked up as an OCTROIZONE alias. If no alias matches,
                    // ExecuteScalar returns null and ToString throws, so the catch reports that
                    // the allocation could not be saved.
                    OdbcCommand cmdId = new OdbcCommand("SELECT ID FROM SUBGROUPMASTER WHERE ALIAS=? AND GROUPID='OCTROIZONE'", conn);
                    cmdId.Parameters.AddWithValue("@alias", chkAll.Text);
                    strSubgrpCode = cmdId.ExecuteScalar().ToString();
                    // Zone ids 5 and 7 accumulate as ''5'',''7'', and the trailing comma is
                    // trimmed below.
                    strOctroizoneIns = strOctroizoneIns + "''" + strSubgrpCode + "'',";
                }
            }
            if (flgAllSelected)
            {
                if (strOctroizone.EndsWith("WHERE"))
                {
                    strOctroizone = strOctroizone + " OCTROIZONEID IN(";
                }
                else
                {
                    strOctroizone = strOctroizone + " AND OCTROIZONEID IN(";
                }
                // The trailing comma is dropped, then a quote is appended and removed again, which
                // leaves the list as it was. For 5 and 7 the text ends WHERE OCTROIZONEID
                // IN(''5'',''7'')), where the two parentheses close the IN list and the customer
                // subquery.
                strOctroizoneIns = strOctroizoneIns.Remove(strOctroizoneIns.Length - 1);
                strOctroizone = strOctroizone + strOctroizoneIns + @"'";
                strOctroizone = strOctroizone.Remove(strOctroizone.Length - 1);
                strOctroizone = strOctroizone + @")) ";
                // Cleared so the brand loop can reuse the flag for its own meaning.
                flgAllSelected = false;
            }
            // The Both option admits every licence type in the LICENCETYPE group.
            if (ChkBoth.Checked)
            {
                flgChecked = true;
                if (strOctroizone.EndsWith("WHERE"))
                {
                    strOctroizone = strOctroizone + @"  LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                }
                else
                {
                    // Removing two characters strips the trailing ") " so only the zone IN list
                    // stays closed, and the licence test joins inside the same customer subquery.
                    strOctroizone = strOctroizone.Remove(strOctroizone.Length - 2);
                    strOctroizone = strOctroizone + @" AND LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                }
                // The last ")" is removed and ")) " appended, so the licence IN list and the
                // customer subquery both close. For example, ...''LICENCETYPE'') becomes
                // ...''LICENCETYPE'')) followed by a space.
                strOctroizone = strOctroizone.Remove(strOctroizone.Length - 1);
                strOctroizone = strOctroizone + @")) ";
            }
            else
            {
                // On and Off are tested separately, not as else-if. Both read the offlicence
                // setting and insert its text as the contents of the IN list: On excludes the
                // listed types with NOT IN, and Off keeps only them.
                if (ChkOn.Checked)
                {
                    flgChecked = true;
                    OdbcCommand cmdId = new OdbcCommand("select name " +
                                         " from SETTINGS where id = 'offlicence'", conn);

                    Object obj = cmdId.ExecuteScalar();

                    // With no setting row or a NULL value, the On option falls back to admitting
                    // every licence type.
                    if (obj != null && obj != DBNull.Value)
                    {
                        slctcmd = obj.ToString();
                        if (strOctroizone.EndsWith("WHERE"))
                        {
                            // Quotes in the setting text are doubled to match the rest of the
                            // clause, and the Replace at save time collapses them again.
                            strOctroizone = strOctroizone + @" LICENCETYPEID NOT IN(" + slctcmd.Replace("'", "''") + ")";
                        }
                        else
                        {
                            strOctroizone = strOctroizone.Remove(strOctroizone.Length - 2);
                            strOctroizone = strOctroizone + @" AND LICENCETYPEID NOT IN(" + slctcmd.Replace("'", "''") + ")";
                        }
                        strOctroizone = strOctroizone.Remove(strOctroizone.Length - 1);
                        strOctroizone = strOctroizone + @")) ";
                    }

                    else
                    {
                        flgChecked = true;
                        strOctroizone = strOctroizone + @"AND LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";
                        strOctroizone = strOctroizone.Remove(strOctroizone.Length - 1);
                        strOctroizone = strOctroizone + @")) ";
                    }
                }

                if (ChkOff.Checked)
                {
                    flgChecked = true;
                    OdbcCommand cmdId = new OdbcCommand("select name " +
                                         " from SETTINGS where id = 'offlicence'", conn);

                    Object obj = cmdId.ExecuteScalar();

                    // The logic mirrors the On branch, except that the setting list becomes IN
                    // rather than NOT IN.
                    if (obj != null && obj != DBNull.Value)
                    {
                        slctcmd = obj.ToString();
                        if (strOctroizone.EndsWith("WHERE"))
                        {
                            strOctroizone = strOctroizone + @" LICENCETYPEID IN(" + slctcmd.Replace("'", "''") + ")";
                        }
                        else
                        {
                            strOctroizone = strOctroizone.Remove(strOctroizone.Length - 2);
                            strOctroizone = strOctroizone + @" AND LICENCETYPEID IN(" + slctcmd.Replace("'", "''") + ")";
                        }

                        strOctroizone = strOctroizone.Remove(strOctroizone.Length - 1);
                        strOctroizone = strOctroizone + @")) ";
                    }
                    else
                    {
                        flgChecked = true;
                        strOctroizone = strOctroizone + @" AND LICENCETYPEID IN(SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE'')";

                        strOctroizone = strOctroizone.Remove(strOctroizone.Length - 1);
                        strOctroizone = strOctroizone + @")) ";
                    }
                }
            }
            // Cleared so the brand loop starts with empty codes rather than the last zone id.
            strSubgrpCode = "";
            strBrandCode = "";
            foreach (DataGridItem dg in dgBrand.Items)
            {
                CheckBox chkAll = (CheckBox)dg.FindControl("chkbox");
                if (chkAll.Checked == true)
                {
                    flgChecked = true;
                    flgAllSelected = true;
                    // Same lookup as for zones but in the BRAND group; an unknown alias makes
                    // ToString throw and the save is reported as failed.
                    OdbcCommand cmdId = new OdbcCommand("SELECT ID FROM SUBGROUPMASTER WHERE ALIAS=? AND GROUPID='BRAND'", conn);
                    cmdId.Parameters.AddWithValue("@alias", chkAll.Text);
                    strSubgrpCode = cmdId.ExecuteScalar().ToString();
                    strBrandCode = strBrandCode + "''" + strSubgrpCode + "'',";
                }
            }
            if (flgAllSelected)
            {
                // When no zone or licence condition was added, the customer subquery opener is
                // discarded, so the rule filters on items only. Brands 3 and 4 give " AND ITEMID
                // IN(SELECT ITEMID FROM ITEMDETAILS WHERE SUBGROUPID IN (''3'',''4''))".
                if (strOctroizone.EndsWith("WHERE"))
                {
                    strOctroizone = "";
                    strOctroizone = strOctroizone + @" AND ITEMID IN(SELECT ITEMID FROM ITEMDETAILS WHERE SUBGROUPID IN (";
                    strBrandCode = strBrandCode.Remove(strBrandCode.Length - 1);
                    strOctroizone = strOctroizone + strBrandCode + @"'";
                    strOctroizone = strOctroizone.Remove(strOctroizone.Length - 1);
                    strOctroizone = strOctroizone + @"))";
                }
                else
                {
                    // Here the item filter follows the closed customer subquery, so both
                    // conditions must hold for a row.
                    strOctroizone = strOctroizone + @" AND ITEMID IN(SELECT ITEMID FROM ITEMDETAILS WHERE SUBGROUPID IN (";
                    strBrandCode = strBrandCode.Remove(strBrandCode.Length - 1);
                    strOctroizone = strOctroizone + strBrandCode + @"'";
                    strOctroizone = strOctroizone.Remove(strOctroizone.Length - 1);
                    strOctroizone = strOctroizone + @"))";
                }
                flgAllSelected = false;
            }
            else
            {
                // With no brand chosen, only the trailing space after "))" is removed. If nothing
                // at all was chosen, this cuts into "WHERE", but flgChecked is false, so nothing
                // is stored.
                strOctroizone = strOctroizone.Remove(strOctroizone.Length - 1);
            }
            if (flgChecked)
            {
                // The next serial is MAX(SERIALNO) + 1, or 1 when the distributor has no rows and
                // MAX returns NULL; for example, serials 1, 2 and 4 give 5.
                OdbcCommand SaleIdCmd = new OdbcCommand("SELECT MAX(SERIALNO) FROM DISTRIBUTORALLOCATION WHERE DISTRIBUTORID=?", conn);
                SaleIdCmd.Parameters.AddWithValue("@distributorId", ddlDistributor.SelectedItem.Value);
                OdbcDataReader oDr1 = SaleIdCmd.ExecuteReader();
                if (oDr1.Read())
                {
                    if (oDr1[0] != DBNull.Value)
                    {
                        SaleId = Convert.ToInt32(oDr1[0].ToString());
                        SaleId = SaleId + 1;
                    }
                    else
                    {
                        SaleId = 1;
                    }

                }
                oDr1.Close();
                // An update needs a real distributor and condition, since index 0 is the
                // placeholder in both lists. SaleId is not used on this path; the row keeps its
                // serial number.
                if (isUpdate == "Update" && ddlDistributor.SelectedIndex > 0 && ddlCondition.SelectedIndex > 0)
                {
                    strCmd1 = "UPDATE DISTRIBUTORALLOCATION SET WHERECLAUSE =?" +
                            " WHERE DISTRIBUTORID=?" +
                            " AND SERIALNO =?";

                    cmd = new OdbcCommand(strCmd1, conn);
                    cmd.Parameters.AddWithValue("@whereClause", strInClase + strOctroizone.Replace("''", "'"));
                    cmd.Parameters.AddWithValue("@distributorId", ddlDistributor.SelectedItem.Value);
                    cmd.Parameters.AddWithValue("@serialNo", ddlCondition.SelectedItem.Value);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    // Selections are cleared after the update so the next edit starts from a fresh
                    // choice.
                    ddlDistributor.SelectedIndex = -1;
                    ddlCondition.SelectedIndex = -1;
                }
                else if (isUpdate == "Add" && ddlDistributor.SelectedIndex > 0)
                {
                    // VALUES fills the columns by position as distributor, serial number and
                    // clause, so the table's column order must match; the serial is written into
                    // the text as an integer literal.
                    strCmd1 = "INSERT INTO DISTRIBUTORALLOCATION VALUES(?," + SaleId + ",?)";
                    cmd = new OdbcCommand(strCmd1, conn);
                    cmd.Parameters.AddWithValue("@distributorId", ddlDistributor.SelectedItem.Value);
                    // On insert, as on update, doubled quotes are collapsed back to single ones.
                    // For example, ''5'' is stored as '5'.
                    cmd.Parameters.AddWithValue("@whereClause", strInClase + strOctroizone.Replace("''", "'"));
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                else
                {
                    // Reached when the mode is missing or the required list selections are still
                    // on their placeholders.
                    lblErrorMessage.Text = "Give Valid Input";
                }
            }
            else
            {
                lblErrorMessage.Text = "Give Valid Input";
            }

        }
        catch (Exception oErr)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : btSave_Click ", oErr.ToString());
            lblErrorMessage.Text = "Allocation could not be saved";
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }

    }
    /// <summary>
    /// Loads the chosen distributor's serial numbers into the condition list; the adapter opens its
    /// own connection, so the shared connection is only checked in finally.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        try
        {
            txtWhereClause.Text = "";
            oDS = new DataSet();
            strCmd = "SELECT SERIALNO FROM DISTRIBUTORALLOCATION WHERE DISTRIBUTORID = ? ORDER BY SERIALNO ";
            da = new OdbcDataAdapter(strCmd, connectionString);
            da.SelectCommand.Parameters.AddWithValue("@distributorId", ddlDistributor.SelectedItem.Value);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(oDS);
            ddlCondition.DataSource = oDS.Tables[0];
            ddlCondition.DataTextField = "SERIALNO";
            ddlCondition.DataValueField = "SERIALNO";
            ddlCondition.DataBind();
            // The placeholder at index 0 means no condition chosen, and
            // ddlCondition_SelectedIndexChanged and btnDelete_Click test for it.
            ddlCondition.Items.Insert(0, "Select Condition");

            // btnAdd_Click hides the condition list, so in Add mode the criteria panel appears as
            // soon as a distributor is picked. In Edit mode it stays hidden until a condition is
            // chosen.
            if (ddlCondition.Visible)
            {
                CriteriaEngine.Visible = false;
            }
            else
            {
                CriteriaEngine.Visible = true;
            }
        }
        catch (Exception oErr)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : ddlDistributor_SelectedIndexChanged ", oErr.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Switches to Add mode: hides the condition controls, shows the criteria panel, stores "Add"
    /// for btSave_Click, and unchecks every box so a new rule starts empty.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        lblDistributor.Visible = true;
        ddlDistributor.Visible = true;
        lblCondition.Visible = false;
        ddlCondition.Visible = false;
        btnDelete.Visible = false;
        txtWhereClause.Visible = false;
        btSave.Visible = true;
        CriteriaEngine.Visible = true;
        Session["IsUpdate"] = "Add";
        foreach (DataGridItem dg in dgOctroiZone.Items)
        {
            CheckBox chkAll = (CheckBox)dg.FindControl("chkbox");
            if (chkAll.Checked == true)
            {
                chkAll.Checked = false;
            }
        }
        foreach (DataGridItem dg in dgBrand.Items)
        {
            CheckBox chkAll = (CheckBox)dg.FindControl("chkbox");
            if (chkAll.Checked == true)
            {
                chkAll.Checked = false;
            }
        }
        ChkOn.Checked = false;
        ChkOff.Checked = false;
        ChkBoth.Checked = false;
    }
    
    /// <summary>
    /// Switches to Edit mode and stores "Update" for btSave_Click. The distributor goes back to its
    /// placeholder and the condition list is emptied until a distributor is chosen again.
    /// </summary>
    protected void btnEdit_Click(object sender, EventArgs e)
    {
        lblDistributor.Visible = true;
        ddlDistributor.Visible = true;
        lblCondition.Visible = true;
        ddlCondition.Visible = true;
        btSave.Visible = true;
        btnDelete.Visible = true;
        CriteriaEngine.Visible = false;
        ddlDistributor.SelectedIndex = 0;
        ddlCondition.Items.Clear();
        ddlCondition.SelectedIndex = -1;
        txtWhereClause.Text = "";
        Session["IsUpdate"] = "Update";
    }
    /// <summary>
    /// Clears every check box, then loads the chosen rule's stored clause and re-checks zones, the
    /// licence option and brands by parsing the text that btSave_Click wrote.
    /// </summary>
    protected void ddlCondition_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        try
        {
            string strOctroizoneId = "";
            String strSubgrpName = "";
            String[] arrOctroizoneId = null;
            String[] arrBrandId = null;
            int intOctroizoneStartId = 0;
            int intOctroizoneEndId = 0;

            foreach (DataGridItem dg in dgOctroiZone.Items)
            {
                CheckBox chkAll = (CheckBox)dg.FindControl("chkbox");
                if (chkAll.Checked == true)
                {
                    chkAll.Checked = false;
                }
            }
            foreach (DataGridItem dg in dgBrand.Items)
            {
                CheckBox chkAll = (CheckBox)dg.FindControl("chkbox");
                if (chkAll.Checked == true)
                {
                    chkAll.Checked = false;
                }
            }
            ChkOn.Checked = false;
            ChkOff.Checked = false;
            ChkBoth.Checked = false;
            // Choosing the placeholder hides the clause box and resets the distributor, leaving
            // every box unchecked.
            if (ddlCondition.SelectedIndex == 0)
            {
                txtWhereClause.Text = "";
                txtWhereClause.Visible = false;
                ddlDistributor.SelectedIndex = 0;
            }
            else if (ddlDistributor.SelectedIndex > 0)
            {
                oDS = new DataSet();
                strCmd = "SELECT WHERECLAUSE FROM DISTRIBUTORALLOCATION WHERE DISTRIBUTORID = ? AND SERIALNO =?";
                if (conn.State == ConnectionState.Closed)
                    conn.Open();
                OdbcCommand cmd = new OdbcCommand(strCmd, conn);
                cmd.Parameters.AddWithValue("@distributorId", ddlDistributor.SelectedItem.Value);
                cmd.Parameters.AddWithValue("@serialNo", ddlCondition.SelectedItem.Value);
                // A missing row makes ExecuteScalar return null, and ToString throws; the catch
                // only logs it, so the boxes stay cleared.
                strOctroizoneId = cmd.ExecuteScalar().ToString();
                CriteriaEngine.Visible = true;
                if (strOctroizoneId.Contains("OCTROIZONEID"))
                {
                    intOctroizoneStartId = 0;
                    intOctroizoneEndId = 0;
                    // "OCTROIZONEID IN(" is 16 characters, so +17 skips the opening quote as well.
                    // The end is the first "')" in the clause, so IN('5','7')) yields 5','7, which
                    // becomes 5,7 once the quotes are removed.
                    intOctroizoneStartId = strOctroizoneId.IndexOf("OCTROIZONEID IN(");
                    intOctroizoneStartId = strOctroizoneId.IndexOf("OCTROIZONEID IN(") + 17;
                    intOctroizoneEndId = strOctroizoneId.IndexOf("')");
                    arrOctroizoneId = strOctroizoneId.Substring(intOctroizoneStartId, intOctroizoneEndId - intOctroizoneStartId).Replace("'", "").Split(',');
                    foreach (DataGridItem dg in dgOctroiZone.Items)
                    {
                        CheckBox chkAll = (CheckBox)dg.FindControl("chkbox");
                        // Runs one alias query per checkbox per stored id, so 10 zone rows and 3
                        // ids make 30 queries; a checkbox is checked when its text equals any
                        // returned alias.
                        for (int i = 0; i < arrOctroizoneId.Length; i++)
                        {
                            cmd = new OdbcCommand("SELECT ALIAS as NAME FROM SUBGROUPMASTER WHERE ID=? AND GROUPID='OCTROIZONE'", conn);
                            cmd.Parameters.AddWithValue("@id", arrOctroizoneId[i]);
                            strSubgrpName = cmd.ExecuteScalar().ToString();
                            if (chkAll.Text == strSubgrpName)
                            {
                                chkAll.Checked = true;
                            }
                        }
                    }
                }
                if (strOctroizoneId.Contains("LICENCETYPEID"))
                {
                    intOctroizoneStartId = 0;
                    intOctroizoneEndId = 0;
                    // The checks run in order: text matching the Both subquery as written with
                    // doubled quotes selects Both, otherwise a NOT IN selects On, and anything
                    // else selects Off.
                    intOctroizoneStartId = strOctroizoneId.IndexOf("SELECT ID FROM SUBGROUPMASTER WHERE GROUPID=''LICENCETYPE''");

                    intOctroizoneEndId = strOctroizoneId.IndexOf("LICENCETYPEID NOT IN");
                    if (intOctroizoneStartId > 0)
                    {
                        ChkBoth.Checked = true;
                    }
                    else if (intOctroizoneEndId > 0)
                    {
                        ChkOn.Checked = true;
                    }
                    else
                    {
                        ChkOff.Checked = true;
                    }


                }
                if (strOctroizoneId.Contains("SUBGROUPID"))
                {
                    intOctroizoneStartId = 0;
                    intOctroizoneEndId = 0;
                    // "SUBGROUPID IN ('" is 16 characters, so +15 lands on the opening quote, and
                    // the search for "')" starts there. For IN ('3','4')) the substring '3','4
                    // becomes 3,4.
                    intOctroizoneStartId = strOctroizoneId.IndexOf("SUBGROUPID IN ('") + 15;
                    intOctroizoneEndId = strOctroizoneId.IndexOf("')", intOctroizoneStartId);
                    strOctroizoneId = strOctroizoneId.Substring(intOctroizoneStartId, intOctroizoneEndId - intOctroizoneStartId).Replace("'", "");
                    // strOctroizoneId is overwritten with the id list here; that is safe because
                    // no later step reads the full clause.
                    arrBrandId = strOctroizoneId.Split(',');
                    foreach (DataGridItem dg in dgBrand.Items)
                    {
                        CheckBox chkAll = (CheckBox)dg.FindControl("chkbox");
                        for (int i = 0; i < arrBrandId.Length; i++)
                        {
                            cmd = new OdbcCommand("SELECT ALIAS as NAME FROM SUBGROUPMASTER WHERE ID=? AND GROUPID='BRAND'", conn);
                            cmd.Parameters.AddWithValue("@id", arrBrandId[i]);
                            strSubgrpName = cmd.ExecuteScalar().ToString();
                            if (chkAll.Text == strSubgrpName)
                            {
                                chkAll.Checked = true;
                            }
                        }
                    }
                }

            }
        }
        catch (Exception oErr)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : ddlCondition_SelectedIndexChanged ", oErr.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Deletes only when both a distributor and a condition are chosen. Afterwards it empties the
    /// condition list, so a new distributor selection must reload it.
    /// </summary>
    protected void btnDelete_Click(object sender, System.EventArgs e)
    {
        try
        {
            if (ddlDistributor.SelectedIndex > 0 && ddlCondition.SelectedIndex > 0)
            {
                strCmd = "DELETE DISTRIBUTORALLOCATION WHERE DISTRIBUTORID = ? AND SERIALNO =?";
                conn.Open();
                cmd = new OdbcCommand(strCmd, conn);
                cmd.Parameters.AddWithValue("@distributorId", ddlDistributor.SelectedItem.Value);
                cmd.Parameters.AddWithValue("@serialNo", ddlCondition.SelectedItem.Value);
                cmd.ExecuteNonQuery();
                conn.Close();
                ddlDistributor.SelectedIndex = 0;
                ddlCondition.SelectedIndex = 0;
                ddlCondition.Items.Clear();
                txtWhereClause.Visible = false;
            }
        }
        catch (Exception oErr)
        {
            exp.WriteToLog("DistributorAllocation.aspx.cs : btnDelete_Click ", oErr.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
}
