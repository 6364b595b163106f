/*
 * Maintains scheme exception lists of customers or customer groups, either as a default list (rows
 * with an empty SchemeId) or per scheme, in the SCHEMEEXECPTIONCUSTOMER table. Page_Load fills the
 * scheme-area, scheme and group drop-downs, and the radio option chooses between the default list
 * and a per-scheme list. Picking a group or scheme loads the saved rows into Session["m_dsTable"],
 * shown as a grid for customers or as ticks in a checkbox list for other groups. Grid deletions
 * change only that session copy. btnUpdate_Click replaces the stored rows for the chosen scheme
 * and group with what the page shows, then reloads through ddlScheme_SelectedIndexChanged.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class SchemeExceptionCustomer : System.Web.UI.Page
{
    String connectionString;
    /// <summary>
    /// Only used to log ODBC errors in ddlCustGroup_SelectedIndexChanged.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Reassigned on each load in ddlScheme_SelectedIndexChanged, and the same DataSet is stored in
    /// Session["m_dsTable"]; as page fields live for one request only, the session copy is what
    /// carries the list between postbacks.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Shared helper that runs the queries for the drop-downs and supplies label texts and the page
    /// heading.
    /// </summary>
    GenClass objGen = new GenClass();
    string CompName;

    /// <summary>
    /// Filled on every request in Page_Load from configurable labels, so later handlers in the same
    /// request can use them.
    /// </summary>
    string strCustomerName;
    string strFirmName;
    string strCustomerGroupName;
    string strCustomerClassName;
    string strLoginId;


    /// <summary>
    /// Runs on every request, so the label fields and the grid header are set before any event
    /// handler; the drop-downs are filled only on the first request and then kept by view state.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        CompName = (string)Session["CompName"];
        strCustomerName = objGen.getLabelName("PARTY");
        strFirmName = objGen.getLabelName("FIRMNAME");
        strCustomerGroupName = objGen.getLabelName("CUSTOMERGROUP");
        strCustomerClassName = objGen.getLabelName("CUSTOMERCLASS");
        // Drops the last two characters of the customer label, so a 10-character label gives its
        // first 8; a label shorter than two characters makes Substring throw here on every
        // request.
        GridView1.Columns[2].HeaderText = strCustomerName.Substring(0, (strCustomerName.Length) - 2);
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection con = new OdbcConnection(connectionString);

        if (!IsPostBack)
        {
            lblHeading.Text = objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0);
            // The same trimmed label is reused in the radio texts and the watermark.
            rbtlExceptionOption.Items[0].Text = "Default " + strCustomerName.Substring(0, (strCustomerName.Length) - 2) + "";
            rbtlExceptionOption.Items[1].Text = strCustomerName.Substring(0, (strCustomerName.Length) - 2) + " For Scheme";
            TextBoxWatermarkExtender1.WatermarkText = "Enter " + strCustomerName.Substring(0, (strCustomerName.Length) - 2) + " Name(minimum 3 character)";
            
            try
            {
                // Tells the autocomplete extender which kind of names to suggest for the customer
                // text box.
                CustAutoCompleteExtender1.ContextKey = "Party";

                // Starts in the first option, which the rest of the page treats as value "1", the
                // default list with an empty SchemeId.
                rbtlExceptionOption.SelectedIndex = 0;

                DataSet dsSchemeArea;
                // Scheme areas are limited to areas linked to the logged-in user: an
                // AreaParentList row qualifies when the user's area id occurs anywhere inside its
                // AreaParentId text (LIKE '%id%'), and only areas that have at least one scheme
                // are listed.
                string strSchemeArea = "SELECT DISTINCT SUBGROUPMASTER.Name,SUBGROUPMASTER.Id FROM SUBGROUPMASTER,SCHEMEMASTER,(" +
                                        "SELECT Areaid as AREACODE FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + strLoginId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') AS USERAREA " +
                                        "WHERE SCHEMEMASTER.SchemeArea = SUBGROUPMASTER.Id AND USERAREA.AREACODE = SCHEMEMASTER.SchemeArea order by Name";

                dsSchemeArea = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strSchemeArea);

                ddlSchemeArea.DataSource = dsSchemeArea;
                ddlSchemeArea.DataTextField = "Name";
                ddlSchemeArea.DataValueField = "Id";
                ddlSchemeArea.DataBind();
                // Index 0 is a placeholder; handlers test SelectedIndex > 0 to mean a real choice.
                // Its Value equals its text, as Items.Insert with a string sets both.
                ddlSchemeArea.Items.Insert(0, "Select Scheme Area");

                // With the area placeholder still selected, this lists schemes from all of the
                // user's areas.
                FillSchemeCombo();

                String strCustomerGroup;
                // The union adds a fixed CUSTOMER entry to the groups that apply to customers,
                // leaving out AREA. The chosen ControlId is later used as a column prefix in
                // PCustomer (X gives columns X and XID).
                strCustomerGroup = "select 'CUSTOMER' as ControlName,'CUSTOMER' as ControlId from REPORTCONTROLMASTER  " +
                                   "union select ControlName,ControlId from REPORTCONTROLMASTER " +
                                   "WHERE ControlId IN" +
                                   "(select GroupId from GroupApplicability where Applicable = 'CUSTOMER' and GroupId <> 'AREA') " +
                                   "order by ControlName";

                DataSet dscustgroup;
                dscustgroup = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strCustomerGroup);

                ddlCustGroup.DataSource = dscustgroup;
                ddlCustGroup.DataTextField = "ControlName";
                ddlCustGroup.DataValueField = "ControlId";
                ddlCustGroup.DataBind();
                ddlCustGroup.Items.Insert(0, "Select Group");

            }
            catch (OdbcException)
            {
            }
            finally
            {
                // An OdbcException while filling the lists is swallowed, so lists bound before the
                // failure keep their items and the rest stay empty.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    }

    protected void btnDisplay_Click(object sender, EventArgs e)
    {


    }

    /// <summary>
    /// Clears the typed customer name and the id picked for it, so a stale id is not saved under
    /// another selection.
    /// </summary>
    protected void rbtlCustType_SelectedIndexChanged(object sender, EventArgs e)
    {
        txt_customer.Text = "";
        hdfCustomerid.Value = "";
    }

    protected void txt_customer_TextChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Changes only the session copy; nothing is written to the database until btnUpdate_Click
    /// replaces the stored rows.
    /// </summary>
    protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        DataSet dsTab = (DataSet)Session["m_dsTable"];
        // Grid row index is used as the table row index, which matches because the grid is bound
        // straight to table 0 of this DataSet.
        dsTab.Tables[0].Rows[e.RowIndex].Delete();
        // AcceptChanges removes the deleted row outright, so the next bind does not show it and
        // the indices stay aligned with the grid.
        dsTab.Tables[0].AcceptChanges();
        Session["m_dsTable"] = dsTab;
        GridView1.DataSource = (DataSet)Session["m_dsTable"];
        GridView1.DataBind();
    }

    /// <summary>
    /// ODBC binds '?' markers by position, so the values must come in the same order as the
    /// markers; the names p0, p1, … play no part in matching.
    /// </summary>
    private static void AddValues(OdbcCommand cmd, params string[] values)
    {
        // Commands are reused for several statements in btnUpdate_Click, so the earlier values are
        // cleared before the new ones are added.
        cmd.Parameters.Clear();
        for (int i = 0; i < values.Length; i++)
        {
            cmd.Parameters.AddWithValue("p" + i, values[i]);
        }
    }

    /// <summary>
    /// Saving is a full replace for one scheme and group: delete every stored value for that pair,
    /// then insert the values on screen. A database error here is not caught.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {

        // Index 0 is the "Select Group" placeholder; nothing is written without a real group.
        if (ddlCustGroup.SelectedIndex > 0)
        {
            string strSQL = "";
            DataSet dsCust = new DataSet();
            if (Session["m_dsTable"] != null)
            {
                dsCust = (DataSet)Session["m_dsTable"];
            }
            // The grid is rebound from the session before its rows are read, so rows removed
            // through GridView1_RowDeleting are not saved; when the session holds nothing the grid
            // has no rows and the empty-grid branches run.
            GridView1.DataSource = (DataSet)Session["m_dsTable"];
            GridView1.DataBind();
            OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();

            OdbcCommand cmd = new OdbcCommand();
            cmd.Connection = conn;

            // Value "1" writes the default list, stored with an empty SchemeId; value "2" writes
            // the list of the selected scheme.
            if (rbtlExceptionOption.SelectedValue == "1")
            {
                // Clears the whole default list for this group before the values on screen are
                // written back.
                strSQL = "DELETE FROM SCHEMEEXECPTIONCUSTOMER WHERE SchemeId=''  and controlId=?";
                cmd.CommandText = strSQL;
                AddValues(cmd, ddlCustGroup.SelectedValue);
                cmd.ExecuteNonQuery();

                // Compares the item text; the CUSTOMER entry from Page_Load has the same text and
                // value.
                if (ddlCustGroup.SelectedItem.ToString() == "CUSTOMER")
                {
                    if (GridView1.Rows.Count > 0)
                    {
                        // Column 3 of each grid row is read as the stored ControlValue. The lookup
                        // before each insert stops the same value from being inserted twice when
                        // the grid lists it more than once.
                        foreach (GridViewRow rCust in GridView1.Rows)
                        {
                            string strValue = "";

                            // ExecuteScalar returns null when no row matches, which leaves
                            // strValue empty and lets the insert run.
                            OdbcCommand cmdCheck = new OdbcCommand("select ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid='' and controlId=? and ControlValue=?", conn);
                            AddValues(cmdCheck, ddlCustGroup.SelectedValue, rCust.Cells[3].Text);
                            object objValue = cmdCheck.ExecuteScalar();
                            if (objValue != null && objValue != DBNull.Value)
                            {
                                strValue = objValue.ToString();
                            }
                            if (strValue == "")
                            {
                                strSQL = "Insert Into SCHEMEEXECPTIONCUSTOMER Values ('',?,?)";
                                cmd.CommandText = strSQL;
                                AddValues(cmd, ddlCustGroup.SelectedValue, rCust.Cells[3].Text);
                                cmd.ExecuteNonQuery();
                            }
                        }
                        // After the grid rows, the customer picked in the text box is added from
                        // the hidden field as it stands.
                        strSQL = "Insert Into SCHEMEEXECPTIONCUSTOMER Values ('',?,?)";
                        cmd.CommandText = strSQL;
                        AddValues(cmd, ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // With an empty grid, only the customer held in the hidden field is saved.
                        strSQL = "Insert Into SCHEMEEXECPTIONCUSTOMER Values ('',?,?)";
                        cmd.CommandText = strSQL;
                        AddValues(cmd, ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                        cmd.ExecuteNonQuery();
                    }
                  
                }
                else
                {


                    // For non-customer groups, a value in the hidden field takes priority, and the
                    // checkbox list is then not read.
                    if (hdfCustomerid.Value != "")
                    {
                        strSQL = "Insert Into SCHEMEEXECPTIONCUSTOMER Values ('',?,?)";
                        cmd.CommandText = strSQL;
                        AddValues(cmd, ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // Only ticked items are written, each after a lookup for an existing row
                        // with the same value.
                        foreach (ListItem item in chkGroup.Items)
                        {
                            string strValue1 = "";
                            if (item.Selected == true)
                            {
                                OdbcCommand cmdCheck1 = new OdbcCommand("select ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid='' and controlId=? and ControlValue=?", conn);
                                AddValues(cmdCheck1, ddlCustGroup.SelectedValue, item.Value);
                                object objValue1 = cmdCheck1.ExecuteScalar();
                                if (objValue1 != null && objValue1 != DBNull.Value)
                                {
                                    strValue1 = objValue1.ToString();
                                }
                                if (strValue1 == "")
                                {
                                    strSQL = "Insert Into SCHEMEEXECPTIONCUSTOMER Values ('',?,?)";
                                    cmd.CommandText = strSQL;
                                    AddValues(cmd, ddlCustGroup.SelectedValue, item.Value);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                }
            }
            // This branch mirrors option "1", with the selected scheme id bound as the first value
            // in place of the empty SchemeId.
            if (rbtlExceptionOption.SelectedValue == "2")
            {
                // Without a scheme only the error message is set; no rows are deleted or inserted.
                if (ddlScheme.SelectedIndex > 0)
                {
                    // Positional order is SchemeId and then controlId, matching the AddValues call
                    // below.
                    strSQL = "DELETE FROM SCHEMEEXECPTIONCUSTOMER WHERE SchemeId=? and controlId=?";
                    cmd.CommandText = strSQL;
                    AddValues(cmd, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue);
                    cmd.ExecuteNonQuery();

                    if (ddlCustGroup.SelectedItem.ToString() == "CUSTOMER")
                    {
                        if (GridView1.Rows.Count > 0)
                        {
                            foreach (GridViewRow rCust in GridView1.Rows)
                            {
                                string strValue = "";

                                OdbcCommand cmdCheck = new OdbcCommand("select ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=? and controlId=? and ControlValue=?", conn);
                                AddValues(cmdCheck, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, rCust.Cells[3].Text);
                                object objValue = cmdCheck.ExecuteScalar();
                                if (objValue != null && objValue != DBNull.Value)
                                {
                                    strValue = objValue.ToString();
                                }
                                if (strValue == "")
                                {
                                    strSQL = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (?,?,?)";
                                    cmd.CommandText = strSQL;
                                    AddValues(cmd, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, rCust.Cells[3].Text);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            // Unlike option "1", the picked customer is added only when the hidden
                            // field holds a value.
                            if (hdfCustomerid.Value != "")
                            {
                                strSQL = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (?,?,?)";
                                cmd.CommandText = strSQL;
                                AddValues(cmd, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                                cmd.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // With an empty grid, the hidden field value is inserted without a
                            // check for an empty value.
                            strSQL = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (?,?,?)";
                            cmd.CommandText = strSQL;
                            AddValues(cmd, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                            cmd.ExecuteNonQuery();
                        }

                    }

                    else
                    {
                        if (hdfCustomerid.Value != "")
                        {
                            strSQL = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (?,?,?)";

                            cmd.CommandText = strSQL;
                            AddValues(cmd, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // The same tick-and-lookup loop as in the default branch, keyed by the
                            // selected scheme.
                            foreach (ListItem item in chkGroup.Items)
                            {
                                string strValue1 = "";
                                if (item.Selected == true)
                                {

                                    OdbcCommand cmdCheck1 = new OdbcCommand("select ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=? and controlId=? and ControlValue=?", conn);
                                    AddValues(cmdCheck1, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, item.Value);
                                    object objValue1 = cmdCheck1.ExecuteScalar();
                                    if (objValue1 != null && objValue1 != DBNull.Value)
                                    {
                                        strValue1 = objValue1.ToString();
                                    }
                                    if (strValue1 == "")
                                    {
                                        strSQL = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (?,?,?)";
                                        cmd.CommandText = strSQL;
                                        AddValues(cmd, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, item.Value);
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    lblErrorMessage.Text = "Select Scheme";
                }
            }
            // Reloading through the scheme handler redraws the grid or ticks from what is now
            // stored, then the entry fields are cleared for the next pick.
            conn.Close();
            ddlScheme_SelectedIndexChanged(sender, e);
            txt_customer.Text = "";
            hdfCustomerid.Value = "";
        }
        else
        {
            lblErrorMessage.Text = "Select Customer Classification";
        }
    }

    /// <summary>
    /// Switching mode resets the group to its placeholder, which makes
    /// ddlScheme_SelectedIndexChanged do nothing until a group is chosen again; the session list is
    /// dropped so rows from one mode are not saved in the other.
    /// </summary>
    protected void rbtlExceptionOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        txt_customer.Text = "";
        hdfCustomerid.Value = "";        
        ddlCustGroup.SelectedIndex = 0;
        

        // Only the per-scheme mode shows the scheme area and scheme pickers.
        if (rbtlExceptionOption.SelectedValue == "2")
        {
            ddlScheme.Visible = true;
            lblSchemeArea.Visible = true;
            ddlSchemeArea.Visible = true;
            
            GridView1.DataSource = null;
            GridView1.DataBind();
            Session["m_dsTable"] = null;
            chkGroup.Visible = false;

        }
        if (rbtlExceptionOption.SelectedValue == "1")
        {
            ddlScheme.Visible = false;
            lblSchemeArea.Visible = false;
            ddlSchemeArea.Visible = false;
            
            GridView1.DataSource = null;
            GridView1.DataBind();
            Session["m_dsTable"] = null;
            chkGroup.Visible = false;

        }
    }

    /// <summary>
    /// Loads the saved exceptions for the current group, and for the scheme when in option "2",
    /// into the session list, then shows them as grid rows for customers or as ticks in chkGroup.
    /// With the group placeholder selected, it does nothing.
    /// </summary>
    protected void ddlScheme_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The error text is cleared only when a real scheme is selected, so a "Select Scheme"
        // message stays while the placeholder is still selected.
        if (ddlCustGroup.SelectedIndex > 0)
        {
            if (ddlScheme.SelectedIndex > 0)
            {

                lblErrorMessage.Text = "";
            }

            // The grid is hidden first and shown again only for customers.
            GridView1.Visible = false;

            // All ticks are cleared so only stored values end up ticked.
            foreach (ListItem item in chkGroup.Items)
            {
                item.Selected = false;
            }

            OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            // A second connection serves the data adapter while the reader on conn is still open.
            OdbcConnection cmdconnarea = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            cmdconnarea.Open();
            String strQuery2 = "Select * from SCHEMEEXECPTIONCUSTOMER where SchemeId = ?";
            
            OdbcCommand myCommand1 = new OdbcCommand();
            myCommand1.Connection = conn;
            myCommand1.CommandText = strQuery2;
            AddValues(myCommand1, ddlScheme.SelectedValue.ToString());

            // This reader only decides which branch runs. With the placeholder selected, SchemeId
            // is compared with the placeholder's text, since that is its value.
            OdbcDataReader OdbcReader1 = myCommand1.ExecuteReader();
            if (OdbcReader1.HasRows)
            {

                ds = new DataSet();
                OdbcDataAdapter Odbc = new OdbcDataAdapter();
                // For customers the list comes from CUSTOMERID and Party. For another group X it
                // comes from columns XID and X in PCustomer, both aliased so later code can read
                // ID and Party.
                if (ddlCustGroup.SelectedValue == "CUSTOMER")
                {
                    if (rbtlExceptionOption.SelectedValue == "1")
                    {
                        // The default list is selected by an empty SchemeId; only controlid is
                        // bound.
                        Odbc = new OdbcDataAdapter("select distinct CUSTOMERID as ID,Party as Party from PCustomer where " + ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where SchemeId='' and controlid=?)", cmdconnarea);
                        AddValues(Odbc.SelectCommand, ddlCustGroup.SelectedValue);
                    }
                    else
                    {
                        Odbc = new OdbcDataAdapter("select distinct CUSTOMERID as ID,Party as Party from PCustomer where " + ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where SchemeId=? and controlid=?)", cmdconnarea);
                        AddValues(Odbc.SelectCommand, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue);
                    }
                }
                else
                {
                    if (rbtlExceptionOption.SelectedValue == "1")
                    {
                        Odbc = new OdbcDataAdapter("select distinct " + ddlCustGroup.SelectedValue + "ID as ID," + ddlCustGroup.SelectedValue + " as Party from PCustomer where " + ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where SchemeId='' and controlid=?)", cmdconnarea);
                        AddValues(Odbc.SelectCommand, ddlCustGroup.SelectedValue);
                    }
                    else
                    {
                        Odbc = new OdbcDataAdapter("select distinct " + ddlCustGroup.SelectedValue + "ID as ID," + ddlCustGroup.SelectedValue + " as Party from PCustomer where " + ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where SchemeId=? and controlid=?)", cmdconnarea);
                        AddValues(Odbc.SelectCommand, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue);
                    }
                }
                // A CommandTimeout of 0 lets the query run with no time limit.
                Odbc.SelectCommand.CommandTimeout = 0;
                Odbc.Fill(ds);
                // This session copy is what GridView1_RowDeleting edits and what btnUpdate_Click
                // rebinds before saving.
                Session["m_dsTable"] = ds;

                if (ddlCustGroup.SelectedValue == "CUSTOMER")
                {
                    GridView1.DataSource = ds;
                    GridView1.DataBind();
                    GridView1.Visible = true;
                    txt_customer.Visible = true;
                }
                else 
                {
                    // Each item whose value equals a loaded ID is ticked; the loop works through
                    // every row against every item.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        foreach (ListItem item in chkGroup.Items)
                        {
                            if (item.Value == ds.Tables[0].Rows[i]["Id"].ToString())
                            {
                                item.Selected = true;
                            }
                        }
                    }                    
                }

                btnUpdate.Visible = true;
            }
            else
            {
                
                // The no-rows branch builds the same lists. For customers, the ControlId is
                // written as the literal 'CUSTOMER', which equals the selected value in that case.
                ds = new DataSet();
                OdbcDataAdapter Odbc = new OdbcDataAdapter();
                if (ddlCustGroup.SelectedValue == "CUSTOMER")
                {
                    if (rbtlExceptionOption.SelectedValue == "1")
                    {
                        Odbc = new OdbcDataAdapter("select distinct CUSTOMERID as ID,Party as Party from PCustomer where " + ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=''  and ControlId='CUSTOMER')", cmdconnarea);
                    }
                    else
                    {
                        Odbc = new OdbcDataAdapter("select distinct CUSTOMERID as ID,Party as Party from PCustomer where " + ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=?  and ControlId='CUSTOMER')", cmdconnarea);
                        AddValues(Odbc.SelectCommand, ddlScheme.SelectedValue.ToString());
                    }
                    txt_customer.Visible = true;
                }
                else
                {
                    if (rbtlExceptionOption.SelectedValue == "1")
                    {
                        Odbc = new OdbcDataAdapter("select distinct " + ddlCustGroup.SelectedValue + "ID as ID," + ddlCustGroup.SelectedValue + " as Party from PCustomer where " + ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=''  and ControlId=?)", cmdconnarea);
                        AddValues(Odbc.SelectCommand, ddlCustGroup.SelectedValue);
                    }
                    else
                    {
                        Odbc = new OdbcDataAdapter("select distinct " + ddlCustGroup.SelectedValue + "ID as ID," + ddlCustGroup.SelectedValue + " as Party from PCustomer where " + ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=?  and ControlId=?)", cmdconnarea);
                        AddValues(Odbc.SelectCommand, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue);
                    }                    
                }

                // No time limit here either, as in the other branch.
                Odbc.SelectCommand.CommandTimeout = 0;
                Odbc.Fill(ds);
                Session["m_dsTable"] = ds;

                if (ddlCustGroup.SelectedValue == "CUSTOMER")
                {
                    GridView1.DataSource = ds;
                    GridView1.DataBind();
                    GridView1.Visible = true;
                }
                else
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        foreach (ListItem item in chkGroup.Items)
                        {
                            if (item.Value == ds.Tables[0].Rows[i]["Id"].ToString())
                            {
                                item.Selected = true;
                            }
                        }
                    }
                }

                btnUpdate.Visible = true;

            }
            conn.Close();
            cmdconnarea.Close();
        }
    }

    /// <summary>
    /// Sets up the input control for the chosen group: customers get the text box and a grid of the
    /// default list, other groups get a checkbox list of every distinct value in PCustomer. It then
    /// calls ddlScheme_SelectedIndexChanged, which reloads the saved rows for the current option.
    /// </summary>
    protected void ddlCustGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        OdbcConnection con = null;
        GridView1.Visible = false;

        try
        {

            if (ddlCustGroup.SelectedIndex > 0)
            {

                lblErrorMessage.Text = "";
            }


            // Created before any branch so the finally block can test its state; the data adapter
            // opens and closes it by itself in the customer branch.
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            if (ddlCustGroup.SelectedValue == "CUSTOMER")
            {
                txt_customer.Visible = true;
                chkGroup.Visible = false;

                DataSet dsTable = new DataSet();
                OdbcDataAdapter Odbc = new OdbcDataAdapter();

                // Always loads the default list (SchemeId ''); the call to
                // ddlScheme_SelectedIndexChanged below then replaces it with the list for the
                // current option and scheme.
                Odbc = new OdbcDataAdapter("select distinct CUSTOMERID as ID,Party as Party from PCustomer where " + ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where SchemeId='' and controlid=?)", con);
                AddValues(Odbc.SelectCommand, ddlCustGroup.SelectedValue);
                
                Odbc.SelectCommand.CommandTimeout = 0;
                Odbc.Fill(dsTable);
                Session["m_dsTable"] = dsTable;

                if (ddlCustGroup.SelectedValue == "CUSTOMER")
                {
                    GridView1.DataSource = dsTable;
                    GridView1.DataBind();
                    GridView1.Visible = true;
                }
            }
            else 
            {
                // Opened here but not used by FillCombo, which takes the connection string itself;
                // the finally block closes it.
                con.Open();
                // For group X, lists the distinct XID / X pairs from PCustomer as the checkbox
                // values and texts, ordered by the name.
                String strQuery = "select distinct " + ddlCustGroup.SelectedValue + "ID as ID," + ddlCustGroup.SelectedValue + " as Name from PCustomer where " + ddlCustGroup.SelectedValue + "ID <> '' or " + ddlCustGroup.SelectedValue + "ID is not null order by Name";

                DataSet dsGroup = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                chkGroup.DataSource = dsGroup;
                chkGroup.DataTextField = "Name";
                chkGroup.DataValueField = "id";
                chkGroup.DataBind();
                chkGroup.Visible = true;
                txt_customer.Visible = false;
                
            }

            // Runs after the group controls are bound, so the ticks can be set on the freshly
            // bound checkbox items.
            ddlScheme_SelectedIndexChanged(sender, e);
        }
        catch (OdbcException ex)
        {
            // Errors from loading the group are logged and leave the controls as far as they got.
            exp.WriteToLog("CustomerHistory.aspx.cs :btnDisplay_Click()", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    protected void ddlSchemeArea_SelectedIndexChanged(object sender, EventArgs e)
    {
        FillSchemeCombo();
    }
    /// <summary>
    /// Rebinds the scheme list and puts the placeholder back at index 0, so any earlier scheme
    /// choice is lost on each call.
    /// </summary>
    private void FillSchemeCombo()
    {
        string strScheme = "";
        DataSet dsScheme;
        // With a real area, the area id is bound as the only parameter. Otherwise every scheme in
        // the user's areas is listed, matched by substring as in Page_Load.
        if (ddlSchemeArea.SelectedIndex > 0)
        {
            strScheme = "SELECT SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where schemearea = ? order by Schememaster.Name";
            dsScheme = new DataSet();
            // Fill opens and closes the connection by itself; the using block disposes it
            // afterwards.
            using (OdbcConnection connScheme = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                OdbcDataAdapter adpScheme = new OdbcDataAdapter(strScheme, connScheme);
                AddValues(adpScheme.SelectCommand, ddlSchemeArea.SelectedValue);
                adpScheme.Fill(dsScheme);
            }
        }
        else
        {
            strScheme = "SELECT SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER,(" +
                       "SELECT Areaid as AREACODE FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strLoginId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') " +
                       " AS USERAREA WHERE SCHEMEMASTER.SchemeArea = USERAREA.AREACODE order by Schememaster.Name";

            dsScheme = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strScheme);
        }

        ddlScheme.DataSource = dsScheme;
        ddlScheme.DataTextField = "Name";
        ddlScheme.DataValueField = "Id";
        ddlScheme.DataBind();
        ddlScheme.Items.Insert(0, "Select Scheme Name ");
    }
}
