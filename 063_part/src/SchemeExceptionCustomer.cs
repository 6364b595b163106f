/*
 * Lets a user keep a list of excluded values in the SCHEMEEXECPTIONCUSTOMER table, either as
 * default rows (empty SchemeId) or for one scheme picked through an area and scheme dropdown. On
 * the first request Page_Load fills the area, scheme and group dropdowns. Picking a group either
 * shows a customer grid or builds a checkbox list, then ddlScheme_SelectedIndexChanged loads the
 * stored values into that grid or ticks the matching boxes. The grid's rows live in
 * Session["m_dsTable"] between postbacks, and row deletes change only that copy. btnUpdate_Click
 * deletes the stored rows for the current scope and writes them back from the grid, hidden field
 * or ticked boxes, then reloads the view.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Web.UI.WebControls;

public class SchemeExceptionCustomer : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    private string connectionString;
    
    private string CompName;
    
    private string strCustomerName;
    
    private string strFirmName;
    
    private string strCustomerGroupName;
    
    private string strCustomerClassName;
    
    private string strLoginId;
    
    /// <summary>
    /// Used only to write ODBC errors to the log from ddlCustGroup_SelectedIndexChanged.
    /// </summary>
    private Export exp = new Export();
    
    /// <summary>
    /// Replaced with a fresh DataSet on each scheme or group reload; after filling, the same
    /// instance is put into Session["m_dsTable"], so the session and the grid share it.
    /// </summary>
    private DataSet ds = new DataSet();
    
    private GenClass objGen = new GenClass();
    
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    
    protected global::System.Web.UI.WebControls.Label lblHeading;
    
    protected global::System.Web.UI.WebControls.RadioButtonList rbtlExceptionOption;
    
    protected global::System.Web.UI.WebControls.Label lblSchemeArea;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlSchemeArea;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlScheme;
    
    protected global::System.Web.UI.WebControls.Label Label1;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlCustGroup;
    
    protected global::System.Web.UI.WebControls.TextBox txt_customer;
    
    protected global::AjaxControlToolkit.AutoCompleteExtender CustAutoCompleteExtender1;
    
    protected global::AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    
    protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
    
    protected global::System.Web.UI.WebControls.CheckBoxList chkGroup;
    
    protected global::System.Web.UI.WebControls.Button btnDisplay;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DivCustomer;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden txtHidden;
    
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    
    protected global::System.Web.UI.WebControls.GridView GridView1;
    
    protected global::System.Web.UI.WebControls.Button btnUpdate;

    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    
    /// <summary>
    /// Runs on every request: it reads the login and label texts first, because FillSchemeCombo and
    /// the handlers later in the request depend on strLoginId and strCustomerName. Dropdown filling
    /// happens only on the first request; on later postbacks the controls keep their items from
    /// view state.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e) {
        strLoginId = ((string)(Session["LoginId"]));
        CompName = ((string)(Session["CompName"]));
        strCustomerName = objGen.getLabelName("PARTY");
        strFirmName = objGen.getLabelName("FIRMNAME");
        strCustomerGroupName = objGen.getLabelName("CUSTOMERGROUP");
        strCustomerClassName = objGen.getLabelName("CUSTOMERCLASS");
        // Drops the last two characters of the label text: a label of 9 characters becomes 7. The
        // same cut is used for the radio, watermark and header texts below, and a label shorter
        // than 2 characters would make Substring throw.
        GridView1.Columns[2].HeaderText = strCustomerName.Substring(0, (strCustomerName.Length - 2));
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection nConnection = new OdbcConnection(connectionString);
        // The dropdowns are bound only on the first request, so a postback does not rebind them
        // and lose the user's selection.
        if ((this.IsPostBack == false)) {
            lblHeading.Text = objGen.getPageHeading(Path.GetFileName(Request.Path), 0);
            rbtlExceptionOption.Items[0].Text = ("Default " + strCustomerName.Substring(0, (strCustomerName.Length - 2)));
            rbtlExceptionOption.Items[1].Text = (strCustomerName.Substring(0, (strCustomerName.Length - 2)) + " For Scheme");
            TextBoxWatermarkExtender1.WatermarkText = ("Enter " + (strCustomerName.Substring(0, (strCustomerName.Length - 2)) + " Name(minimum 3 character)"));
            try {
                CustAutoCompleteExtender1.ContextKey = "Party";
                // The first radio item is selected by default, so the page opens in the first
                // exception mode.
                rbtlExceptionOption.SelectedIndex = 0;
                // Lists the areas that own at least one scheme and that fall under an area mapped
                // to the logged-in user, matched with LIKE against AreaParentId. DISTINCT keeps
                // each area once even when it owns several schemes.
                DataSet dtSubGroup = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], ("SELECT DISTINCT SUBGROUPMASTER.Name,SUBGROUPMASTER.Id FROM SUBGROUPMASTER,SCHEMEMASTER,(SELEC" +
                            "T Areaid as AREACODE FROM AreaParentList ,(select userareaid from UserAreaMapp" +
                            "ing where UserId =\'" + (strLoginId + ("\') as usermultiarea where AreaParentId like  \'%\' + usermultiarea.UserAreaId + \'" +
                                "%\') AS USERAREA WHERE SCHEMEMASTER.SchemeArea = SUBGROUPMASTER.Id AND USERAREA.A" +
                                "REACODE = SCHEMEMASTER.SchemeArea order by Name"))));
                ddlSchemeArea.DataSource = dtSubGroup;
                ddlSchemeArea.DataTextField = "Name";
                ddlSchemeArea.DataValueField = "Id";
                ddlSchemeArea.DataBind();
                // Index 0 is a placeholder, so the handlers treat SelectedIndex > 0 as "an area
                // was chosen".
                ddlSchemeArea.Items.Insert(0, "Select Scheme Area");
                // With the placeholder still selected, this fills the scheme list with every
                // scheme in the user's areas.
                FillSchemeCombo();
                // Builds the group list from a fixed CUSTOMER entry unioned with the report
                // controls that apply to customers, leaving out AREA. The CUSTOMER value later
                // switches the page to the grid and search box; any other value switches it to the
                // checkbox list.
                DataSet dsGrpName = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select \'CUSTOMER\' as ControlName,\'CUSTOMER\' as ControlId from REPORTCONTROLMA" +
                        "STER  union select ControlName,ControlId from REPORTCONTROLMASTER WHERE Control" +
                        "Id IN(select GroupId from GroupApplicability where Applicable = \'CUSTOMER\' and " +
                        "GroupId <> \'AREA\') order by ControlName");
                ddlCustGroup.DataSource = dsGrpName;
                ddlCustGroup.DataTextField = "ControlName";
                ddlCustGroup.DataValueField = "ControlId";
                ddlCustGroup.DataBind();
                // The placeholder at index 0 is what btnUpdate_Click and the reload handlers test
                // with SelectedIndex > 0.
                ddlCustGroup.Items.Insert(0, "Select Group");
            }
            catch (OdbcException) {
            }
            finally {
                if ((nConnection.State == ConnectionState.Open)) {
                    nConnection.Close();
                }
            }
        }
    }
    
    protected void btnDisplay_Click(object sender, System.EventArgs e) {
    }
    
    /// <summary>
    /// Clears the typed customer and its hidden id, so a later update does not insert a customer
    /// chosen under the previous option.
    /// </summary>
    protected void rbtlCustType_SelectedIndexChanged(object sender, System.EventArgs e) {
        txt_customer.Text = "";
        hdfCustomerid.Value = "";
    }
    
    protected void txt_customer_TextChanged(object sender, System.EventArgs e) {
    }
    
    /// <summary>
    /// Removes the row only from the session copy of the table; the database changes only when
    /// btnUpdate_Click deletes and re-inserts the whole scope.
    /// </summary>
    protected void GridView1_RowDeleting(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e) {
        DataSet dsGridElement = ((DataSet)(Session["m_dsTable"]));
        // Assumes the grid row index matches the table row index, which holds because the grid is
        // always bound straight from this table.
        dsGridElement.Tables[0].Rows[e.RowIndex].Delete();
        // AcceptChanges drops the Deleted row from the table, so the indexes of the remaining rows
        // line up again with the rebound grid for the next delete.
        dsGridElement.Tables[0].AcceptChanges();
        Session["m_dsTable"] = dsGridElement;
        GridView1.DataSource = ((DataSet)(Session["m_dsTable"]));
        GridView1.DataBind();
    }
    
    /// <summary>
    /// ODBC binds "?" markers by position, not by name, so the values must be passed in the same
    /// order the markers appear in the SQL text.
    /// </summary>
    private void AddParameters(OdbcCommand command, params string[] values) {
        // Clearing first lets one command object be reused for several statements, as
        // btnUpdate_Click does with objExecuteNonQuery, without parameters from the last statement
        // building up.
        command.Parameters.Clear();
        foreach (string value in values) {
            command.Parameters.AddWithValue("?", value);
        }
    }
    
    /// <summary>
    /// Saves the current selection as a replace: it deletes all stored rows for the chosen group
    /// and scope, then inserts the values shown in the grid, the hidden customer id, or the ticked
    /// checkboxes. One connection is opened for the existence checks and inserts and closed at the
    /// end. The view is then reloaded from the database through ddlScheme_SelectedIndexChanged.
    /// </summary>
    protected void btnUpdate_Click(object sender, System.EventArgs e) {
        // Index 0 is the "Select Group" placeholder; without a group nothing is written and only a
        // message is shown.
        if ((ddlCustGroup.SelectedIndex > 0)) {
            string str = "";
            DataSet dsGrid = new DataSet();
            // The session table can be null after the option changes, so an empty DataSet is the
            // fallback.
            if ((Session["m_dsTable"] != null)) {
                dsGrid = ((DataSet)(Session["m_dsTable"]));
            }
            // Rebinds the grid from the session table so GridView1.Rows reflects row deletes made
            // since the last load; those rows are what the insert loops below read.
            GridView1.DataSource = ((DataSet)(Session["m_dsTable"]));
            GridView1.DataBind();
            OdbcConnection pConn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            pConn.Open();
            OdbcCommand objExecuteNonQuery = new OdbcCommand();
            objExecuteNonQuery.Connection = pConn;
            // Value "1" writes default rows, where SchemeId is the empty string.
            if ((rbtlExceptionOption.SelectedValue == "1")) {
                // Deletes every default row for the chosen group before re-inserting, so values
                // removed from the grid or unticked are dropped from the table.
                str = "DELETE FROM SCHEMEEXECPTIONCUSTOMER WHERE SchemeId=\'\'  and controlId=?";
                objExecuteNonQuery.CommandText = str;
                AddParameters(objExecuteNonQuery, ddlCustGroup.SelectedValue);
                objExecuteNonQuery.ExecuteNonQuery();
                // The CUSTOMER group takes its values from the grid and the typed customer; every
                // other group takes them from the hidden field or the checkbox list.
                if ((ddlCustGroup.SelectedItem.ToString() == "CUSTOMER")) {
                    if ((GridView1.Rows.Count > 0)) {
                        foreach (GridViewRow gv in GridView1.Rows) {
                            string existingValue = "";
                            // Each grid row is checked before inserting. Because the delete
                            // already ran, a match here means the same value was inserted earlier
                            // in this loop, for example an id shown twice, so it is not written
                            // twice.
                            OdbcCommand cmd = new OdbcCommand("select ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=\'\' and controlId=? and ControlValue=?", pConn);
                            // Cells[3] is the grid cell whose text is stored as ControlValue;
                            // changing the grid's column order would change what gets saved.
                            AddParameters(cmd, ddlCustGroup.SelectedValue, gv.Cells[3].Text);
                            Object obj = cmd.ExecuteScalar();
                            if (((obj != null) 
                                        && (obj != DBNull.Value))) {
                                existingValue = obj.ToString();
                            }
                            // An empty string means no row was found: ExecuteScalar gave null or
                            // DBNull and existingValue kept its start value.
                            if ((existingValue == "")) {
                                str = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (\'\',?,?)";
                                objExecuteNonQuery.CommandText = str;
                                AddParameters(objExecuteNonQuery, ddlCustGroup.SelectedValue, gv.Cells[3].Text);
                                objExecuteNonQuery.ExecuteNonQuery();
                            }
                        }
                        // A customer picked in the search box is added after the grid rows. It is
                        // not checked for duplicates, so a customer already in the grid would be
                        // inserted a second time.
                        if ((hdfCustomerid.Value != "")) {
                            str = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (\'\',?,?)";
                            objExecuteNonQuery.CommandText = str;
                            AddParameters(objExecuteNonQuery, ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                            objExecuteNonQuery.ExecuteNonQuery();
                        }
                    }
                    else {
                        // With no grid rows, the hidden-field value is inserted as it stands,
                        // without the empty-string test used in the branches around it.
                        str = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (\'\',?,?)";
                        objExecuteNonQuery.CommandText = str;
                        AddParameters(objExecuteNonQuery, ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                        objExecuteNonQuery.ExecuteNonQuery();
                    }
                }
                else {
                    // For a non-customer group, a value in the hidden field takes priority, and
                    // the checkbox list is read only when the hidden field is empty.
                    if ((hdfCustomerid.Value != "")) {
                        str = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (\'\',?,?)";
                        objExecuteNonQuery.CommandText = str;
                        AddParameters(objExecuteNonQuery, ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                        objExecuteNonQuery.ExecuteNonQuery();
                    }
                    else {
                        // Only ticked items are written; the existence check skips a value that
                        // has already been inserted in this pass.
                        foreach (ListItem li in chkGroup.Items) {
                            string existingValue = "";
                            if (li.Selected) {
                                OdbcCommand cmd = new OdbcCommand("select ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=\'\' and controlId=? and ControlValue=?", pConn);
                                AddParameters(cmd, ddlCustGroup.SelectedValue, li.Value);
                                Object obj = cmd.ExecuteScalar();
                                if (((obj != null) 
                                            && (obj != DBNull.Value))) {
                                    existingValue = obj.ToString();
                                }
                                if ((existingValue == "")) {
                                    str = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (\'\',?,?)";
                                    objExecuteNonQuery.CommandText = str;
                                    AddParameters(objExecuteNonQuery, ddlCustGroup.SelectedValue, li.Value);
                                    objExecuteNonQuery.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                }
            }
           
            // Value "2" does the same work as value "1", but scoped to the selected scheme, whose
            // id is passed as the first parameter in every statement.
            if ((rbtlExceptionOption.SelectedValue == "2")) {
                // Without a chosen scheme nothing is deleted or inserted and only the message
                // below is set.
                if ((ddlScheme.SelectedIndex > 0)) {
                    // Deletes the stored rows for this scheme and group so the inserts below
                    // replace them completely.
                    str = "DELETE FROM SCHEMEEXECPTIONCUSTOMER WHERE SchemeId=? and controlId=?";
                    objExecuteNonQuery.CommandText = str;
                    AddParameters(objExecuteNonQuery, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue);
                    objExecuteNonQuery.ExecuteNonQuery();
                    if ((ddlCustGroup.SelectedItem.ToString() == "CUSTOMER")) {
                        if ((GridView1.Rows.Count > 0)) {
                            foreach (GridViewRow gv in GridView1.Rows) {
                                string existingValue = "";
                                OdbcCommand cmd = new OdbcCommand("select ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=? and controlId=? and ControlValue=?", pConn);
                                AddParameters(cmd, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, gv.Cells[3].Text);
                                Object obj = cmd.ExecuteScalar();
                                if (((obj != null) 
                                            && (obj != DBNull.Value))) {
                                    existingValue = obj.ToString();
                                }
                                if ((existingValue == "")) {
                                    // Three markers: scheme id, group id and value, in the order
                                    // AddParameters supplies them.
                                    str = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (?,?,?)";
                                    objExecuteNonQuery.CommandText = str;
                                    AddParameters(objExecuteNonQuery, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, gv.Cells[3].Text);
                                    objExecuteNonQuery.ExecuteNonQuery();
                                }
                            }
                            if ((hdfCustomerid.Value != "")) {
                                str = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (?,?,?)";
                                objExecuteNonQuery.CommandText = str;
                                AddParameters(objExecuteNonQuery, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                                objExecuteNonQuery.ExecuteNonQuery();
                            }
                        }
                        else {
                            // As in the default branch, an empty grid inserts the hidden-field
                            // value as it stands.
                            str = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (?,?,?)";
                            objExecuteNonQuery.CommandText = str;
                            AddParameters(objExecuteNonQuery, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                            objExecuteNonQuery.ExecuteNonQuery();
                        }
                    }
                    else {
                        if ((hdfCustomerid.Value != "")) {
                            str = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (?,?,?)";
                            objExecuteNonQuery.CommandText = str;
                            AddParameters(objExecuteNonQuery, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, hdfCustomerid.Value);
                            objExecuteNonQuery.ExecuteNonQuery();
                        }
                        else {
                            // Same tick-and-check loop as the default branch, with the scheme id
                            // added to both the lookup and the insert.
                            foreach (ListItem li in chkGroup.Items) {
                                string existingValue = "";
                                if (li.Selected) {
                                    OdbcCommand cmd = new OdbcCommand("select ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=? and controlId=? and ControlValue=?", pConn);
                                    AddParameters(cmd, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, li.Value);
                                    Object obj = cmd.ExecuteScalar();
                                    if (((obj != null) 
                                                && (obj != DBNull.Value))) {
                                        existingValue = obj.ToString();
                                    }
                                    if ((existingValue == "")) {
                                        str = "Insert Into SCHEMEEXECPTIONCUSTOMER Values (?,?,?)";
                                        objExecuteNonQuery.CommandText = str;
                                        AddParameters(objExecuteNonQuery, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue, li.Value);
                                        objExecuteNonQuery.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    // The connection is still closed and the view reloaded after this message.
                    lblErrorMessage.Text = "Select Scheme";
                }
            }
            // The connection is closed only here, so an exception in any statement above skips
            // this line.
            pConn.Close();
            // Reloads the grid or the checkbox ticks from the database, so the page shows what was
            // actually stored.
            ddlScheme_SelectedIndexChanged(sender, e);
            // Clears the picked customer so the next update does not insert it again.
            txt_customer.Text = "";
            hdfCustomerid.Value = "";
        }
        else {
            // Reached only when the group dropdown is on its placeholder.
            this.lblErrorMessage.Text = "Select Customer Classification";
            return;
        }
    }
    
    /// <summary>
    /// Switches between the two modes: it resets the customer input and group selection, shows the
    /// area and scheme controls only for value "2", and hides the checkbox list.
    /// </summary>
    protected void rbtlExceptionOption_SelectedIndexChanged(object sender, System.EventArgs e) {
        txt_customer.Text = "";
        hdfCustomerid.Value = "";
        ddlCustGroup.SelectedIndex = 0;
        if ((rbtlExceptionOption.SelectedValue == "2")) {
            ddlScheme.Visible = true;
            this.lblSchemeArea.Visible = true;
            this.ddlSchemeArea.Visible = true;
            GridView1.DataSource = null;
            GridView1.DataBind();
            // Clearing the session table keeps rows loaded under the old mode out of the next
            // update, which reads the grid after binding it from the session.
            Session["m_dsTable"] = null;
            chkGroup.Visible = false;
        }
        if ((rbtlExceptionOption.SelectedValue == "1")) {
            ddlScheme.Visible = false;
            this.lblSchemeArea.Visible = false;
            this.ddlSchemeArea.Visible = false;
            GridView1.DataSource = null;
            GridView1.DataBind();
            Session["m_dsTable"] = null;
            chkGroup.Visible = false;
        }
    }
    
    /// <summary>
    /// Reloads the stored values for the current group and mode. Customers go into the grid and the
    /// session; any other group has its matching checkboxes ticked. It does nothing while the group
    /// dropdown is on its placeholder. It also runs at the end of btnUpdate_Click and
    /// ddlCustGroup_SelectedIndexChanged to refresh the view.
    /// </summary>
    protected void ddlScheme_SelectedIndexChanged(object sender, System.EventArgs e) {
        // Works only when a group is chosen, because the group value is used as a column-name
        // prefix in the queries below.
        if ((ddlCustGroup.SelectedIndex > 0)) {
            if ((ddlScheme.SelectedIndex > 0)) {
                lblErrorMessage.Text = "";
            }
            GridView1.Visible = false;
            // All ticks are cleared first, so only values found in the database end up ticked.
            foreach (ListItem li in chkGroup.Items) {
                li.Selected = false;
            }
            using (OdbcConnection pConn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"])) {
                pConn.Open();
                // A second connection is opened because the adapter fills from pCrConn while the
                // reader on pConn is still open.
                using (OdbcConnection pCrConn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"])) {
                    pCrConn.Open();
                    // Only whether the scheme has any rows is used; the branches below differ
                    // mainly in how CUSTOMER is filtered. When the scheme dropdown is on its
                    // placeholder, SelectedValue is the placeholder text, so this probe usually
                    // finds no rows.
                    string cmd = "Select * from SCHEMEEXECPTIONCUSTOMER where SchemeId = ?";
                    OdbcCommand pCommand = new OdbcCommand();
                    pCommand.Connection = pConn;
                    pCommand.CommandText = cmd;
                    AddParameters(pCommand, ddlScheme.SelectedValue.ToString());
                    OdbcDataReader pReader = pCommand.ExecuteReader();
                    using (pReader) {
                        if (pReader.HasRows) {
                            ds = new DataSet();
                            OdbcDataAdapter daCustomer = new OdbcDataAdapter();
                            // The group value becomes part of column names. With CUSTOMER the
                            // filter reads "CUSTOMERID in (...)"; with a group value G it reads
                            // "select distinct GID as ID, G as Party ... where GID in (...)".
                            if ((ddlCustGroup.SelectedValue == "CUSTOMER")) {
                                // Value "1" reads default rows (SchemeId empty); otherwise the
                                // rows for the selected scheme are read.
                                if ((rbtlExceptionOption.SelectedValue == "1")) {
                                    daCustomer = new OdbcDataAdapter(("select distinct CUSTOMERID as ID,Party as Party from PCustomer where " + (ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where SchemeId=\'\' and controlid=?)")), pCrConn);
                                    AddParameters(daCustomer.SelectCommand, ddlCustGroup.SelectedValue);
                                }
                                else {
                                    daCustomer = new OdbcDataAdapter(("select distinct CUSTOMERID as ID,Party as Party from PCustomer where " + (ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where SchemeId=? and controlid=?)")), pCrConn);
                                    AddParameters(daCustomer.SelectCommand, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue);
                                }
                            }
                            else {
                                if ((rbtlExceptionOption.SelectedValue == "1")) {
                                    daCustomer = new OdbcDataAdapter(("select distinct " +
                                                    (ddlCustGroup.SelectedValue + ("ID as ID," +
                                                      (ddlCustGroup.SelectedValue + (" as Party from PCustomer where " +
                                                        (ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where SchemeId=\'\' and controlid=?)")))))), pCrConn);
                                    AddParameters(daCustomer.SelectCommand, ddlCustGroup.SelectedValue);
                                }
                                else {
                                    daCustomer = new OdbcDataAdapter(("select distinct " +
                                                    (ddlCustGroup.SelectedValue + ("ID as ID," +
                                                      (ddlCustGroup.SelectedValue + (" as Party from PCustomer where " +
                                                        (ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where SchemeId=? and controlid=?)")))))), pCrConn);
                                    AddParameters(daCustomer.SelectCommand, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue);
                                }
                            }
                            // A timeout of 0 lets the fill wait for as long as the query takes.
                            daCustomer.SelectCommand.CommandTimeout = 0;
                            daCustomer.Fill(ds);
                            // The session copy is what GridView1_RowDeleting edits and what
                            // btnUpdate_Click rebinds before inserting.
                            Session["m_dsTable"] = ds;
                            if ((ddlCustGroup.SelectedValue == "CUSTOMER")) {
                                GridView1.DataSource = ds;
                                GridView1.DataBind();
                                GridView1.Visible = true;
                                txt_customer.Visible = true;
                            }
                            else {
                                // Compares each row's ID with every checkbox value and ticks the
                                // matches. The lookup by "Id" finds the column aliased as ID,
                                // because DataRow column lookup falls back to a case-insensitive
                                // match.
                                for (int i = 0; (i < ds.Tables[0].Rows.Count); i = (i + 1)) {
                                    foreach (ListItem li in chkGroup.Items) {
                                        if ((li.Value == ds.Tables[0].Rows[i]["Id"].ToString())) {
                                            li.Selected = true;
                                        }
                                    }
                                }
                            }
                            // The update button is shown after either kind of reload.
                            btnUpdate.Visible = true;
                        }
                        else {
                            // Same loading as the branch above, except that the CUSTOMER queries
                            // name the ControlId as the literal 'CUSTOMER' instead of a parameter.
                            ds = new DataSet();
                            OdbcDataAdapter daCustomer = new OdbcDataAdapter();
                            if ((ddlCustGroup.SelectedValue == "CUSTOMER")) {
                                if ((rbtlExceptionOption.SelectedValue == "1")) {
                                    // This default-mode query has no markers, so no parameters are
                                    // added.
                                    daCustomer = new OdbcDataAdapter(("select distinct CUSTOMERID as ID,Party as Party from PCustomer where " + (ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where" +
                                                " schemeid=\'\'  and ControlId=\'CUSTOMER\')")), pCrConn);
                                }
                                else {
                                    daCustomer = new OdbcDataAdapter(("select distinct CUSTOMERID as ID,Party as Party from PCustomer where " + (ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=?  and ControlId=\'CUSTOMER\')")), pCrConn);
                                    AddParameters(daCustomer.SelectCommand, ddlScheme.SelectedValue.ToString());
                                }
                                // Here the search box is shown before the fill; the grid itself is
                                // made visible below.
                                txt_customer.Visible = true;
                            }
                            else {
                                if ((rbtlExceptionOption.SelectedValue == "1")) {
                                    daCustomer = new OdbcDataAdapter(("select distinct " +
                                                    (ddlCustGroup.SelectedValue + ("ID as ID," +
                                                      (ddlCustGroup.SelectedValue + (" as Party from PCustomer where " +
                                                        (ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=\'\'  and ControlId=?)")))))), pCrConn);
                                    AddParameters(daCustomer.SelectCommand, ddlCustGroup.SelectedValue);
                                }
                                else {
                                    daCustomer = new OdbcDataAdapter(("select distinct " +
                                                    (ddlCustGroup.SelectedValue + ("ID as ID," +
                                                      (ddlCustGroup.SelectedValue + (" as Party from PCustomer where " +
                                                        (ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where schemeid=?  and ControlId=?)")))))), pCrConn);
                                    AddParameters(daCustomer.SelectCommand, ddlScheme.SelectedValue.ToString(), ddlCustGroup.SelectedValue);
                                }
                            }
                            daCustomer.SelectCommand.CommandTimeout = 0;
                            daCustomer.Fill(ds);
                            Session["m_dsTable"] = ds;
                            if ((ddlCustGroup.SelectedValue == "CUSTOMER")) {
                                GridView1.DataSource = ds;
                                GridView1.DataBind();
                                GridView1.Visible = true;
                            }
                            else {
                                for (int i = 0; (i < ds.Tables[0].Rows.Count); i = (i + 1)) {
                                    foreach (ListItem li in chkGroup.Items) {
                                        if ((li.Value == ds.Tables[0].Rows[i]["Id"].ToString())) {
                                            li.Selected = true;
                                        }
                                    }
                                }
                            }
                            btnUpdate.Visible = true;
                        }
                        pConn.Close();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches the input style for the chosen group. CUSTOMER shows the search box and a grid of
    /// the default customer rows; any other group builds the checkbox list from the distinct values
    /// of that group in PCustomer. It then calls ddlScheme_SelectedIndexChanged so the grid or
    /// ticks show what is stored for the current mode. ODBC errors are logged.
    /// </summary>
    protected void ddlCustGroup_SelectedIndexChanged(object sender, EventArgs e) {
        OdbcConnection nConn = null;
        // The grid stays hidden unless the CUSTOMER branch shows it again.
        GridView1.Visible = false;
        try {
            if ((ddlCustGroup.SelectedIndex > 0)) {
                lblErrorMessage.Text = "";
            }
            nConn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            if ((ddlCustGroup.SelectedValue == "CUSTOMER")) {
                txt_customer.Visible = true;
                chkGroup.Visible = false;
                DataSet dsTemp = new DataSet();
                OdbcDataAdapter da = new OdbcDataAdapter();
                // Always reads the default rows (empty SchemeId). ddlScheme_SelectedIndexChanged,
                // called at the end, replaces this data with rows for the current mode and scheme.
                da = new OdbcDataAdapter(("select distinct CUSTOMERID as ID,Party as Party from PCustomer where " +
                           (ddlCustGroup.SelectedValue + "ID in (Select distinct ControlValue from SCHEMEEXECPTIONCUSTOMER where SchemeId=\'\' and controlid=?)")), nConn);
                AddParameters(da.SelectCommand, ddlCustGroup.SelectedValue);
                da.SelectCommand.CommandTimeout = 0;
                // The connection is not opened here, so the adapter opens and closes it itself
                // around the fill.
                da.Fill(dsTemp);
                Session["m_dsTable"] = dsTemp;
                if ((ddlCustGroup.SelectedValue == "CUSTOMER")) {
                    GridView1.DataSource = dsTemp;
                    GridView1.DataBind();
                    GridView1.Visible = true;
                }
            }
            else {
                // This open is what the finally block's State check closes again; the checkbox
                // data itself comes through objGen.FillCombo.
                nConn.Open();
                string strqry;
                // With a group value G this builds "select distinct GID as ID, G as Name from
                // PCustomer where GID <> '' or GID is not null order by Name", so the checkbox
                // text is the group name and the value is its id.
                strqry = ("select distinct " +
                            (ddlCustGroup.SelectedValue + ("ID as ID," +
                              (ddlCustGroup.SelectedValue + (" as Name from PCustomer where " +
                                (ddlCustGroup.SelectedValue + ("ID <> \'\' or " +
                                  (ddlCustGroup.SelectedValue + "ID is not null order by Name"))))))));
                DataSet dsTemp = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strqry);
                this.chkGroup.DataSource = dsTemp;
                this.chkGroup.DataTextField = "Name";
                this.chkGroup.DataValueField = "id";
                this.chkGroup.DataBind();
               chkGroup.Visible = true;
               txt_customer.Visible = false;
            }
            // The tick state from the previous group is cleared and rebuilt inside this call.
            ddlScheme_SelectedIndexChanged(sender, e);
        }
        catch (OdbcException oe) {
            // Only OdbcException is caught and logged; other exceptions propagate after the
            // finally block runs.
            exp.WriteToLog("CustomerHistory.aspx.cs :btnDisplay_Click()", oe.ToString());
        }
        finally {
            if ((nConn.State == ConnectionState.Open)) {
                nConn.Close();
            }
        }
    }

    /// <summary>
    /// A new area changes which schemes are listed; the user must then pick a scheme again before
    /// anything loads.
    /// </summary>
    protected void ddlSchemeArea_SelectedIndexChanged(object sender, EventArgs e)
    {
        FillSchemeCombo();
    }

    /// <summary>
    /// Fills the scheme dropdown. With an area chosen it lists that area's schemes through a
    /// parameterized query on a local connection; with the area placeholder it lists every scheme
    /// in the areas mapped to the logged-in user. Both paths bind Id as value and Name as text,
    /// then insert the placeholder.
    /// </summary>
    private void FillSchemeCombo()
    {
        string qry = "";
        DataSet dsGroupName;
        // Index 0 is the "Select Scheme Area" placeholder, so only a real area takes the filtered
        // path.
        if (ddlSchemeArea.SelectedIndex > 0)
        {
            qry = "SELECT SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where schemearea = ? order by Schememaster.Name";
            dsGroupName = new DataSet();
            using (OdbcConnection aConn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                OdbcDataAdapter daScheme = new OdbcDataAdapter(qry, aConn);
                AddParameters(daScheme.SelectCommand, ddlSchemeArea.SelectedValue);
                // The adapter opens and closes aConn around the fill; the using block disposes it
                // afterwards.
                daScheme.Fill(dsGroupName);
            }
        }
        else
        {
            // Uses the same user-area LIKE match as the area list in Page_Load, so the schemes
            // offered line up with the areas offered.
            qry = "SELECT SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER,(SELECT Areaid as " +
                "AREACODE FROM AreaParentList,(select userareaid from UserAreaMapping where UserI" +
                "d =\'" + (strLoginId + ("\') as usermultiarea where AreaParentId like  \'%\' + usermultiarea.UserAreaI" +
                    "d + \'%\')  AS USERAREA WHERE SCHEMEMASTER.SchemeArea = USERAREA.AREACODE order b" +
                    "y Schememaster.Name"));
            dsGroupName = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],
                                "", qry);
        }
        this.ddlScheme.DataSource = dsGroupName;
        this.ddlScheme.DataTextField = "Name";
        this.ddlScheme.DataValueField = "Id";
        this.ddlScheme.DataBind();
        // Rebinding clears all items first, so the placeholder is added back at index 0 after each
        // fill; the handlers test SelectedIndex > 0 against it.
        this.ddlScheme.Items.Insert(0, "Select Scheme Name ");
    }

}
