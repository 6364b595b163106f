/*
 * Serves a pop-up page that links a distributor to one or more item divisions and to a salesman
 * user, stored as one row per division in the distributordivisionsalesman table. Page_Load fills
 * the distributor, division and salesman lists and, from query-string values, sets the page up to
 * add a new link or to edit or delete an existing one. btAdd_Click inserts rows or updates mailer
 * flags; in edit mode it instead writes a browser confirm form and leaves its context in Session.
 * That form posts txtVal back, and Page_Load then calls Update or close. Delete, Update and Cancel
 * click the opener window's btnSelectedRecord to refresh it and close the pop-up.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class AddDistDivisionSalesman : System.Web.UI.Page
{
    /// <summary>
    /// Read from app settings on each load and passed to the FillCombo, GetCount and Update helper
    /// calls; the audit-log calls read the same setting directly.
    /// </summary>
    string connectionString;
    string query;
    /// <summary>
    /// DistributorId, DivisionId and SalesmanId are the keys of the link being edited. They are
    /// refilled on every request from the query string or, after the overwrite confirm, from
    /// Session. Page_Load may replace DistributorId with the distributor's display name for the
    /// rest of that request.
    /// </summary>
    string DistributorId;
    string DivisionId;
    string SalesmanId;
    /// <summary>
    /// Comes from Session. "Linked" selects the edit-or-link behaviour in Page_Load and
    /// btAdd_Click; any other value takes the plain add path.
    /// </summary>
    string Option;
    string strAreaId;
    /// <summary>
    /// Login id from Session. It scopes the distributor list by the user's mapped areas and the
    /// salesman list by fnGetUserChildren.
    /// </summary>
    string strLoginId;
    /// <summary>
    /// Used once, to read the distributor's display name.
    /// </summary>
    OdbcDataReader reader;
    bool UpdateDist;
    /// <summary>
    /// Extra SQL condition built from the ItemClassificationCriteria session value and appended to
    /// the division query; it stays empty when that value is blank.
    /// </summary>
    string strSelDivision = "";    
    /// <summary>
    /// Mailer flags kept as text ("True"/"False") because they come from the query string or from
    /// Session. Update writes them straight into its SQL.
    /// </summary>
    string AutoDumpMailer = string.Empty;
    string AutoNewPartyMailer = string.Empty;
    /// <summary>
    /// Helper objects: distributorDivSalesman runs counts and writes, exp logs errors, areaObj
    /// writes the audit log, and cmGen fills lists and supplies label names.
    /// </summary>
    DistributorDivSalesman distributorDivSalesman = new DistributorDivSalesman();
    OdbcCommand cm = new OdbcCommand();
    Export exp = new Export();
    /// <summary>
    /// Shared connection used for single scalar lookups. Each use opens and then closes it, and it
    /// must be closed before the next Open, because an OdbcConnection cannot be opened twice.
    /// </summary>
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    AreaTree areaObj = new AreaTree();
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Type of the logged-in user, read from usermaster. It decides which user types appear in the
    /// salesman list.
    /// </summary>
    string type = string.Empty;    
    /// <summary>
    /// Runs on every request. If the confirm form posted txtVal, it finishes the overwrite through
    /// Update or close. Otherwise it reads the link keys from the query string. On the first
    /// request it also binds the three lists and arranges the controls for add, edit or division
    /// mode.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
        // Session breadcrumbs that name the current step; later steps overwrite them as the method
        // proceeds.
        Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:Page_Load method";
        // GetValues returns null when the posted form has no txtVal field. The field is present
        // only when the confirm form written by btAdd_Click is submitted.
        string[] response = Request.Form.GetValues("txtVal");
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        Option = Convert.ToString(Session["Option"]);
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        // Confirm branch. Keys and flags come from Session, where btAdd_Click stored them before
        // writing the form. "1" (OK) runs Update; any other value (Cancel) runs close.
        if (response != null)
        {
            DistributorId = (string)Session["DistributorId"];
            DivisionId = (string)Session["DivisionId"];
            SalesmanId = (string)Session["SalesmanId"];
            AutoDumpMailer = (string)Session["AutoDumpMailer"];
            AutoNewPartyMailer = (string)Session["AutoNewPartyMailer"];
            // Labels are set in both branches because their text feeds prompts, headers and error
            // messages throughout the page.
            lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = cmGen.getLabelName("DIVISION");
            lblSalesman.Text = cmGen.getLabelName("SALESMAN");
            if (response[0] == "1")
            {
                Update();
            }
            else
            {
                close();
            }
        }
        else
        {
            // Normal branch. A key missing from the query string leaves its field null, not empty.
            DistributorId = Request.QueryString["DistributorId"];
            DivisionId = Request.QueryString["DivisionId"];
            SalesmanId = Request.QueryString["SalesmanId"];
            AutoDumpMailer = Request.QueryString["AutoDumpMailer"];
            AutoNewPartyMailer = Request.QueryString["AutoNewPartyMailer"];
            lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = cmGen.getLabelName("DIVISION");
            lblSalesman.Text = cmGen.getLabelName("SALESMAN");
        }

        // Lists are bound only on the first request. The postback handlers work with the items and
        // selections already held by the controls.
        if (!IsPostBack)
        {
            Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:if (!IsPostBack) method";
            Session["ErrorPosition"] = "Before Select Query of distributor";
            try
            {
                // Lists distributors whose area lies under an area mapped to the login user;
                // AreaParentId is matched with LIKE against each UserAreaId. The display text is
                // the trimmed distributor name, then ", ", then the area, and the value is
                // distributorid.
                query = "select distributorid as id,RTRIM(DISTRIBUTOR) + ', ' + AREA as Name from dbo.pdistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') order by Name";
                ddlDistributor.DataSource = cmGen.FillCombo(connectionString, "distributormaster", query);
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();
                // Prompt item at index 0, so handlers treat SelectedIndex > 0 as "a real
                // distributor chosen". The prompt text drops the last two characters of the label
                // text, so that text must be at least two characters long.
                this.ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0,lblDistributor.Text.Length-2));

                Session["ErrorPosition"] = "Before Select Query for DIVISION";
                if (Convert.ToString(Session["ItemClassificationCriteria"]) != "")
                {
                    // Double quotes in the session criteria become single quotes before the
                    // criteria are joined with "and". For example, x="A" becomes " and x='A'".
                    strSelDivision = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }
                query = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem where isnull(DIVISIONID,'')!='' and isnull(DIVISION,'')!='' " + strSelDivision + " order by name";
                lbDivision.DataSource = cmGen.FillCombo(connectionString, "subgroupmaster", query);
                lbDivision.DataTextField = "Name";
                lbDivision.DataValueField = "id";
                lbDivision.DataBind();
                // Preselects the first division. An empty list makes Items[0] throw
                // ArgumentOutOfRangeException, which the OdbcException catch below does not
                // handle.
                this.lbDivision.Items[0].Selected = true;

                // Looks up the login user's type. ExecuteScalar runs a second time only when the
                // first call returned a row. With no row, type stays empty and the else query
                // below is used.
                con.Open();
                cm = new OdbcCommand("select type from usermaster where id = ?", con);
                cm.Parameters.AddWithValue("@id", strLoginId ?? "");
                if (cm.ExecuteScalar() != null)
                {
                    type = cm.ExecuteScalar().ToString();
                }
                con.Close();
                
                Session["ErrorPosition"] = "Before Select Query for SALESMAN dropdownlist";
                // Both queries keep active users of the same user group who appear in
                // fnGetUserChildren for the login. Only a type "0" login also sees users whose
                // type id is 0.
                if (type == "0")
                {
                    query = "select name,id from usermaster where type in(select id from UserType where UserGroup = 'Selsalix Users') and IsActive = 1 and id in (select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "'))order by name";
                }
                else
                {
                    query = "select name,id from usermaster where type in(select id from UserType where UserGroup = 'Selsalix Users' and id != 0) and IsActive = 1 and id in (select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "'))order by name";
                }
                ddlSalesman.DataSource = cmGen.FillCombo(connectionString, "subgroupmaster", query);
                ddlSalesman.DataTextField = "Name";
                ddlSalesman.DataValueField = "id";
                ddlSalesman.DataBind();
                ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));

                // btAdd.Text comes from the page markup; when it reads "Update", the salesman
                // controls are shown.
                if (this.btAdd.Text == "Update")
                {
                    UpdateDist = true;
                    lblSalesman.Visible = true;
                    ddlSalesman.Visible = true;
                }
                // "Linked" with a DistributorId opens an existing link for editing. Only the empty
                // string is excluded here, so a null DistributorId also enters.
                if (Option == "Linked")
                {
                    if (DistributorId != "")
                    {
                        con.Open();
                        OdbcCommand com = new OdbcCommand("select UserId from PDistributor where DistributorId=?", con);
                        com.Parameters.AddWithValue("@DistributorId", DistributorId ?? "");
                        // The distributor's own UserId. When it equals SalesmanId, the link
                        // belongs to the distributor itself (division mode), so the salesman
                        // controls are hidden and rbtnDivision is checked. Example: UserId "U1"
                        // with SalesmanId "U1" gives division mode; with SalesmanId "U2" the
                        // salesman controls stay visible.
                        string UserId = com.ExecuteScalar().ToString();
                        con.Close();

                        if (UserId == SalesmanId)
                        {
                            ddlDistributor.SelectedValue = DistributorId;
                            lbDivision.SelectedValue = DivisionId;
                            ddlSalesman.SelectedValue = SalesmanId;
                            lblDistributor.Visible = false;
                            lblSalesman.Visible = false;
                            ddlSalesman.Visible = false;
                            rbtnDivision.Checked = true;
                            // The division list and the select-all box are disabled, so the edited
                            // division stays fixed.
                            lbDivision.Enabled = false;
                            chkAll.Enabled = false;
                            // Flags come from the query string as "True"/"False". Other text makes
                            // Convert.ToBoolean throw FormatException; an empty or missing value
                            // leaves the box as it was.
                            if (!string.IsNullOrEmpty(Request.QueryString["AutoDumpMailer"]))
                            {
                                chkAutoDumpMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoDumpMailer"]);
                            }
                            if (!string.IsNullOrEmpty(Request.QueryString["AutoNewPartyMailer"]))
                            {
                                chkAutoNewPartyMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoNewPartyMailer"]);
                            }
                        }
                        else
                        {
                            ddlDistributor.SelectedValue = DistributorId;
                            lbDivision.SelectedValue = DivisionId;
                            ddlSalesman.SelectedValue = SalesmanId;
                            lblDistributor.Visible = false;
                            lblSalesman.Visible = true;
                            lbDivision.Enabled = false;
                            chkAll.Enabled = false;
                            if (!string.IsNullOrEmpty(Request.QueryString["AutoDumpMailer"]))
                            {
                                chkAutoDumpMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoDumpMailer"]);
                            }
                            if (!string.IsNullOrEmpty(Request.QueryString["AutoNewPartyMailer"]))
                            {
                                chkAutoNewPartyMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoNewPartyMailer"]);
                            }

                        }
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        OdbcConnection con1 = new OdbcConnection(connectionString);
                        con1.Open();
                        // Reads the distributor's display name. From here on DistributorId holds
                        // that name for this request and is only used as header text.
                        string strSQL = "select RTRIM(DISTRIBUTOR) + ', ' + AREA as name from pdistributor where distributorid = ?";
                        OdbcCommand SelectCommand = new OdbcCommand(strSQL, con1);
                        SelectCommand.Parameters.AddWithValue("@distributorid", DistributorId ?? "");
                        this.reader = SelectCommand.ExecuteReader();
                        reader.Read();
                        Session["ErrorPosition"] = "After SELECT Query";
                        DistributorId = reader["Name"].ToString();
                        reader.Close();
                        con1.Close();
                        // Salesman mode shows both names in the header. Division mode shows only
                        // the distributor and also puts its name on the radio button.
                        if (this.lblSalesman.Visible)
                        {
                            lblDisplay.Text = lblDistributor.Text + ":  " + DistributorId + "  " + lblSalesman.Text + ":  " + ddlSalesman.SelectedItem.Text;
                        }
                        else
                        {
                            lblDisplay.Text = lblDistributor.Text + ":  " + DistributorId;
                            rbtnDivision.Text = DistributorId;
                        }
                        // The dropdown is hidden and the delete button shown only in this edit
                        // path.
                        ddlDistributor.Visible = false;
                        btDelete.Visible = true;
                    }
                }
                else
                {
                    // Non-linked option with a given distributor: the distributor is preselected
                    // and locked, and delete stays hidden.
                    if (DistributorId != "")
                    {
                        ddlDistributor.SelectedValue = DistributorId;
                        btDelete.Visible = false;
                        lblDistributor.Enabled = false;
                        ddlDistributor.Enabled = false;

                        if (!string.IsNullOrEmpty(Request.QueryString["AutoDumpMailer"]))
                        {
                            chkAutoDumpMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoDumpMailer"]);
                        }
                        if (!string.IsNullOrEmpty(Request.QueryString["AutoNewPartyMailer"]))
                        {
                            chkAutoNewPartyMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoNewPartyMailer"]);
                        }
                        lblDisplay.Text = lblDistributor.Text + ":  " + ddlDistributor.SelectedItem.Text;
                        // Inserts another prompt at index 0, ahead of the one added after binding,
                        // so the salesman list now starts with two prompt items.
                        ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));
                    }
                }
                // Nothing has set the header, so the page is in add mode.
                if (lblDisplay.Text == "")
                {
                    lblDisplay.Text = "Add New";
                    this.btAdd.Text = "Add";
                }
            }
            catch (OdbcException odbcerror)
            {
                // Only ODBC errors are logged; the page still renders with whatever was bound
                // before the failure.
                exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:Page_Load()", odbcerror.ToString());
            }
        }
    }
    /// <summary>
    /// Wires the button and Load handlers before base.OnInit, so they are attached before the Load
    /// event fires.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a SQL string literal; for example a'b
    /// becomes a''b. Null is returned as null, and string concatenation then adds it as empty text.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Saves the chosen divisions. A new link inserts rows, or updates flags for rows that already
    /// exist. An edit only checks whether rows exist and, if so, asks the browser to confirm an
    /// overwrite. The non-linked option inserts only when none of the divisions is taken.
    /// </summary>
    private void btAdd_Click(object sender, System.EventArgs e)
    {
        string query = "";
        string Division = "";
        lblInsertMessage.Text = "";
        lblErrorMsg.Text = "";
        Option = Convert.ToString(Session["Option"]);
        string userID = "";
        Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:In btAdd_Click()";
        try
        {
            int count = 0;
            // Builds a quoted, comma-terminated list of the selected division values. For example,
            // D1 and D2 give "'D1','D2',". Later, Substring(0, Length-1) drops the trailing comma
            // for the IN list. With nothing selected the list is empty and that Substring throws
            // ArgumentOutOfRangeException, which is not caught here.
            foreach (ListItem chk in lbDivision.Items)
            {
                if (chk.Selected)
                {
                    Division = Division + "'" + EscapeSql(chk.Value) + "'" + ",";
                }
            }            

            if (Option == "Linked")
            {
                // Opens and closes a connection before any work, so a connection failure raises
                // OdbcException into the catch below before any row is written.
                OdbcConnection ConnectionKey = new OdbcConnection(connectionString);
                ConnectionKey.Open();
                ConnectionKey.Close();
                // An empty DistributorId means the page was opened to create a link. A null value
                // (key missing from the query string) is not equal to "" and takes the edit
                // branch.
                if (DistributorId == "")                
                {
                    // Salesman mode needs a distributor, a salesman and at least one division. If
                    // neither this nor the division-mode condition holds, no row is written and no
                    // message appears.
                    if (this.ddlDistributor.SelectedIndex > 0 && this.ddlSalesman.SelectedIndex > 0 && Division != "")
                    {
                        Division.Substring(0, Division.Length - 1);
                        Session["ErrorPosition"] = "Before Select Query 1";
                        // Counts existing rows for the distributor in any of the selected
                        // divisions, whatever their user.
                        query = "select count(1) from dbo.distributordivisionsalesman where distributorid='" + EscapeSql(ddlDistributor.SelectedValue) + "' and divisionid in(" + Division.Substring(0, Division.Length - 1) + ")";
                        count = distributorDivSalesman.GetCount(connectionString, query);
                        if (count == 0)
                        {
                            // Stripping quotes turns "'D1','D2'," into "D1,D2,". Split then yields
                            // D1, D2 and an empty last element, which the check below skips.
                            Division = Division.Replace("'", "");
                            // Audit entries bracket the writes and are stamped MM/dd/yyyy
                            // HH:mm:ss.
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)this.Session["UserId"], "Before Inserting Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            foreach (string divkey in Division.Split(','))
                            {
                                if (divkey.ToString() != "")
                                {
                                    Session["ErrorPosition"] = "Before insert Query 1";
                                    // The checkbox values are concatenated as bool text, "True" or
                                    // "False".
                                    query = "insert into distributordivisionsalesman(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values('" + EscapeSql(ddlDistributor.SelectedValue) + "','" + divkey.ToString() + "','" + EscapeSql(ddlSalesman.SelectedValue) + "','" + chkAutoDumpMailer.Checked + "','" + chkAutoNewPartyMailer.Checked + "')";
                                    distributorDivSalesman.Update(connectionString, query);
                                }
                            }
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)this.Session["UserId"], "Record Inserted Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            lblInsertMessage.Text = "Insert Succesfull";
                        }
                        else
                        {
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)this.Session["UserId"], "Before Inserting Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            bool insertValue = false;
                            bool updateValue = false;
                            // Some rows already exist, so each division is checked for this
                            // distributor and this user. A division with no such row is inserted;
                            // otherwise only its mailer flags are updated. Example: D1 has a row
                            // for this pair and D2 has none, so D1 is updated, D2 is inserted, and
                            // the message reads "Insert/Update Succesfull".
                            foreach (string divkey in Division.Split(','))
                            {
                                if (divkey.ToString() != "")
                                {
                                    Session["ErrorPosition"] = "Before Select Query 2";
                                    query = string.Format("select count(1) from distributordivisionsalesman where distributorid='{0}' and UserId='{1}' and divisionid in('{2}')", EscapeSql(ddlDistributor.SelectedValue), EscapeSql(ddlSalesman.SelectedValue), Convert.ToString(divkey).Replace("'", ""));
                                    count = distributorDivSalesman.GetCount(connectionString, query);
                                    if (count == 0)
                                    {
                                        Session["ErrorPosition"] = "Before insert Query 2";
                                        string insertQry = "insert into distributordivisionsalesman(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values('{0}','{1}','{2}','{3}','{4}')";
                                        query = string.Format(insertQry, EscapeSql(ddlDistributor.SelectedValue), Convert.ToString(divkey).Replace("'", ""), EscapeSql(ddlSalesman.SelectedValue), chkAutoDumpMailer.Checked, chkAutoNewPartyMailer.Checked);
                                        distributorDivSalesman.Update(connectionString, query);
                                        insertValue = true;
                                    }
                                    else
                                    {
                                        Session["ErrorPosition"] = "Before update Query 1";
                                        string updateQry = "update dbo.distributordivisionsalesman set AutoDumpMailer='{0}',AutoNewPartyMailer='{1}' where distributorid='{2}' and UserId='{3}' and divisionid in('{4}')";
                                        query = string.Format(updateQry, chkAutoDumpMailer.Checked, chkAutoNewPartyMailer.Checked, EscapeSql(ddlDistributor.SelectedValue), EscapeSql(ddlSalesman.SelectedValue), Convert.ToString(divkey).Replace("'", ""));
                                        distributorDivSalesman.Update(connectionString, query);
                                        updateValue = true;
                                    }
                                }
                            }
                            // The message reports which kinds of write happened; both flags true
                            // means mixed inserts and updates.
                            if (insertValue && updateValue != false)
                            {
                                lblInsertMessage.Text = "Insert/Update Succesfull";
                            }
                            else if (insertValue)
                            {
                                lblInsertMessage.Text = "Insert Succesfull";
                            }
                            else if (updateValue)
                            {
                                lblInsertMessage.Text = "Update Succesfull";
                            }
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)this.Session["UserId"], "Record Inserted Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }
                    }
                    else if (this.rbtnDivision.Checked && this.ddlDistributor.SelectedIndex > 0)
                    {
                        con.Open();
                        OdbcCommand cm = new OdbcCommand("select UserId from PDistributor where DistributorId=?", con);
                        cm.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue);
                        userID = cm.ExecuteScalar().ToString();
                        con.Close();
                        // If the distributor has an empty UserId or no division is selected, the
                        // message at the else below is shown.
                        if (this.ddlDistributor.SelectedIndex > 0 && userID != "" && Division != "")
                        {
                            Division.Substring(0, Division.Length - 1);
                            Session["ErrorPosition"] = "Before Select Query 1";
                            query = "select count(1) from dbo.distributordivisionsalesman where distributorid='" + EscapeSql(ddlDistributor.SelectedValue) + "' and divisionid in(" + Division.Substring(0, Division.Length - 1) + ")";
                            count = distributorDivSalesman.GetCount(connectionString, query);
                            if (count == 0)
                            {
                                Division = Division.Replace("'", "");
                                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)this.Session["UserId"], "Before Inserting Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                foreach (string divkey in Division.Split(','))
                                {
                                    if (divkey.ToString() != "")
                                    {
                                        Session["ErrorPosition"] = "Before insert Query 1";
                                        query = "insert into distributordivisionsalesman(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values('" + EscapeSql(ddlDistributor.SelectedValue) + "','" + divkey.ToString() + "','" + EscapeSql(userID) + "','" + chkAutoDumpMailer.Checked + "','" + chkAutoNewPartyMailer.Checked + "')";
                                        distributorDivSalesman.Update(connectionString, query);
                                    }
                                }
                                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)this.Session["UserId"], "Record Inserted Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                lblInsertMessage.Text = "Insert Succesfull";
                            }
                            else
                            {
                                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)this.Session["UserId"], "Before Inserting Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                bool insertValue = false;
                                bool updateValue = false;
                                foreach (string divkey in Division.Split(','))
                                {
                                    if (divkey.ToString() != "")
                                    {
                                        Session["ErrorPosition"] = "Before Select Query 2";
                                        query = string.Format("select count(1) from distributordivisionsalesman where distributorid='{0}' and UserId='{1}' and divisionid in('{2}')", EscapeSql(ddlDistributor.SelectedValue), EscapeSql(userID), Convert.ToString(divkey).Replace("'", ""));
                                        count = distributorDivSalesman.GetCount(connectionString, query);
                                        if (count == 0)
                                        {
                                            Session["ErrorPosition"] = "Before insert Query 2";
                                            string insertQry = "insert into distributordivisionsalesman(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values('{0}','{1}','{2}','{3}','{4}')";
                                            query = string.Format(insertQry, EscapeSql(ddlDistributor.SelectedValue), Convert.ToString(divkey).Replace("'", ""), EscapeSql(userID), chkAutoDumpMailer.Checked, chkAutoNewPartyMailer.Checked);
                                            distributorDivSalesman.Update(connectionString, query);
                                            insertValue = true;
                                        }
                                        else
                                        {
                                            Session["ErrorPosition"] = "Before update Query 1";
                                            string updateQry = "update dbo.distributordivisionsalesman set AutoDumpMailer='{0}',AutoNewPartyMailer='{1}' where distributorid='{2}' and UserId='{3}' and divisionid in('{4}')";
                                            query = string.Format(updateQry, chkAutoDumpMailer.Checked, chkAutoNewPartyMailer.Checked, EscapeSql(ddlDistributor.SelectedValue), EscapeSql(userID), Convert.ToString(divkey).Replace("'", ""));
                                            distributorDivSalesman.Update(connectionString, query);
                                            updateValue = true;
                                        }
                                    }
                                }
                                if (insertValue && updateValue != false)
                                {
                                    lblInsertMessage.Text = "Insert/Update Succesfull";
                                }
                                else if (insertValue)
                                {
                                    lblInsertMessage.Text = "Insert Succesfull";
                                }
                                else if (updateValue)
                                {
                                    lblInsertMessage.Text = "Update Succesfull";
                                }
                                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)this.Session["UserId"], "Record Inserted Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            }
                        }
                        else
                        {
                            lblErrorMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " and " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + " ";
                        }
                    }
                }
                else
                {

                    // When any row exists for the edited distributor in the selected divisions,
                    // this writes the confirm form and stores the context in Session for
                    // Page_Load's confirm branch. When the count is 0, nothing is written or
                    // shown.
                    if (ddlSalesman.SelectedIndex > 0)
                    {

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updations In Distributordivisionsalesman", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Session["ErrorPosition"] = "Before Select Query 3";
                        query = "select count(1) from distributordivisionsalesman where DistributorId='" + EscapeSql(DistributorId) + "' and divisionid in(" + Division.Substring(0, Division.Length - 1) + ")";
                        count = distributorDivSalesman.GetCount(connectionString, query);
                        if (count > 0)
                        {
                            string val;
                            // The confirm script posts txtVal=1 on OK and 0 on Cancel. The form
                            // has no action, so it posts to the current URL, keeping the query
                            // string from which Update reads the original SalesmanId.
                            val = "<FORM NAME='FrmDistDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmDistDiv.txtVal.value='1';FrmDistDiv.submit()}else{FrmDistDiv.txtVal.value='0';FrmDistDiv.submit()}</script>";
                            Response.Write(val);
                            Session["DistributorId"] = DistributorId;
                            Session["DivisionId"] = DivisionId;
                            // Stores the newly chosen salesman. Update sets UserId to it and
                            // matches rows by the original SalesmanId in the query string.
                            Session["SalesmanId"] = ddlSalesman.SelectedValue;
                            Session["Salesman"] = ddlSalesman.SelectedItem.Text;
                            Session["AutoDumpMailer"] = this.chkAutoDumpMailer.Checked.ToString();
                            Session["AutoNewPartyMailer"] = this.chkAutoNewPartyMailer.Checked.ToString();
                            if (this.chkAll.Checked)
                            {
                                // ASP.NET session keys ignore case, so Update reads this value as
                                // DivisionId1. It is still the quoted list with its trailing
                                // comma.
                                Session["Divisionid1"] = Division.ToString();
                            }
                            else
                            {
                                Session["Divisionid1"] = Division.ToString();
                            }
                        }
                    }
                    else if (this.ddlDistributor.SelectedIndex > 0)
                    {
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)this.Session["UserId"], "Before Updations In Distributordivisionsalesman", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Session["ErrorPosition"] = "Before Select Query 3";
                        query = "select count(1) from distributordivisionsalesman where DistributorId='" + EscapeSql(DistributorId) + "' and divisionid in(" + Division.Substring(0, Division.Length - 1) + ")";
                        count = distributorDivSalesman.GetCount(connectionString, query);
                        con.Open();
                        OdbcCommand cm = new OdbcCommand("select UserId from PDistributor where DistributorId=?", con);
                        cm.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue);
                        userID = cm.ExecuteScalar().ToString();
                        con.Close();
                        if (count > 0)
                        {
                            string val;
                            val = "<FORM NAME='FrmDistDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmDistDiv.txtVal.value='1';FrmDistDiv.submit()}else{FrmDistDiv.txtVal.value='0';FrmDistDiv.submit()}</script>";
                            Response.Write(val);
                            Session["DistributorId"] = DistributorId;
                            Session["DivisionId"] = DivisionId;
                            Session["SalesmanId"] = userID;
                            Session["Salesman"] = ddlDistributor.SelectedItem.Text;
                            Session["AutoDumpMailer"] = this.chkAutoDumpMailer.Checked.ToString();
                            Session["AutoNewPartyMailer"] = this.chkAutoNewPartyMailer.Checked.ToString();
                            if (this.chkAll.Checked)
                            {
                                Session["Divisionid1"] = Division.ToString();
                            }
                            else
                            {
                                Session["Divisionid1"] = Division.ToString();
                            }
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = "Please select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + " ";
                    }
                }
            }
            else if (this.ddlDistributor.SelectedIndex > 0 && this.ddlSalesman.SelectedIndex != 0 && this.lbDivision.Rows != 0 && Division != "")
            {

                Session["ErrorPosition"] = "Before Select Query 4";
                query = "select count(1) from distributordivisionsalesman where distributorid='" + EscapeSql(ddlDistributor.SelectedValue) + "' and divisionid in(" + Division.Substring(0, Division.Length - 1) + ")";
                count = distributorDivSalesman.GetCount(connectionString, query);
                if (count == 0)
                {
                    Division = Division.Replace("'", "");
                    foreach (string divkey in Division.Split(','))
                    {
                        if (divkey.ToString() != "")
                        {
                            Session["ErrorPosition"] = "Before Select Query 3";
                            query = "insert into distributordivisionsalesman(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values('" + EscapeSql(ddlDistributor.SelectedValue) + "','" + divkey.ToString() + "','" + EscapeSql(ddlSalesman.SelectedValue) + "','" + chkAutoDumpMailer.Checked + "','" + chkAutoNewPartyMailer.Checked + "')";
                            distributorDivSalesman.Update(connectionString, query);
                            lblInsertMessage.Text = "Insert Succesfull";
                        }
                    }
                }
                
            }
            else
            {
                lblErrorMsg.Text = "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + "," + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " and " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2);
            }
        }
        catch (OdbcException odbcerror)
        {
            lblInsertMessage.Text = "";
            // The error wording follows the page mode: an empty DistributorId means a new link
            // (insert), anything else an existing one (update).
            if (DistributorId == "")
            {
                lblErrorMsg.Text = "Error while Insering";
            }
            else
            {
                lblErrorMsg.Text = "Error while Updating";
            }
            exp.WriteToLog("AddDistDiviisionSalesman.aspx.cs:btAdd_Click()", odbcerror.ToString());
        }
    }
    /// <summary>
    /// Runs after the user accepts the overwrite. For each stored division it moves the rows of the
    /// original salesman to the chosen one and sets the mailer flags. It then refreshes the opener
    /// and closes the window.
    /// </summary>
    public void Update()
    {
        Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:In Update()";
        try
        {
            // Set by btAdd_Click before the confirm form. A null value makes Replace throw
            // NullReferenceException, which the OdbcException catch does not handle.
            string stDivision = (string)Session["DivisionId1"];
            stDivision = stDivision.Replace("'", "");
            foreach (string divkey in stDivision.Split(','))
            {
                if (divkey.ToString() != "")
                {
                    Session["ErrorPosition"] = "Before Update query in  Update()";
                    // Example: Session SalesmanId "U2" and query-string SalesmanId "U1" move the
                    // U1 rows of the distributor in each division to U2. The flags are stored as
                    // the "True"/"False" text held in Session.
                    query = string.Format("update dbo.distributordivisionsalesman set UserId='{0}',AutoDumpMailer='{1}',AutoNewPartyMailer='{2}' where distributorId='{3}' and divisionId in('{4}') and userId='{5}'", EscapeSql(SalesmanId), EscapeSql(AutoDumpMailer), EscapeSql(AutoNewPartyMailer), EscapeSql(DistributorId), divkey.ToString(), EscapeSql(Request.QueryString["SalesmanId"]));
                    distributorDivSalesman.Update(connectionString, query);
                }
            }
            // Clicks the opener page's btnSelectedRecord, then closes the pop-up.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        catch (OdbcException odbcerror)
        {

            exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:Update()", odbcerror.ToString());
        }
    }
    /// <summary>
    /// Runs when the overwrite is cancelled. It clears the confirm context from Session and closes
    /// the window without writing.
    /// </summary>
    public void close()
    {
        Session["DistributorId"] = null;
        Session["DivisionId"] = null;
        Session["SalesmanId"] = null;
        Session["Divisionid1"] = null;
        Session["AutoDumpMailer"] = null;
        Session["AutoNewPartyMailer"] = null;
        string s = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(s);
    }
    /// <summary>
    /// Deletes, for each selected division, the row that matches the edited distributor and the
    /// salesman from the query string. It then refreshes the opener and closes the pop-up.
    /// </summary>
    public void btDelete_Click(object sender, System.EventArgs e)
    {
        string stDiv = "";
        foreach (ListItem chk in lbDivision.Items)
        {
            if (chk.Selected)
            {
                stDiv = stDiv + "'" + chk.Value + "'" + ",";
            }
        }
        Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:In btDelete_Click()";
        Session["ErrorPosition"] = "Before delete Query";
        try
        {
            // The values are quoted only to be stripped again here. Splitting "D1,D2," leaves an
            // empty last element, which is skipped.
            stDiv = stDiv.Replace("'", "");
            foreach (string divkey in stDiv.Split(','))
            {
                if (divkey.ToString() != "")
                {
                    query = "delete distributordivisionsalesman where DistributorId='" + EscapeSql(DistributorId) + "' and divisionid='" + divkey.ToString() + "' and UserId ='" + EscapeSql(SalesmanId) + "'";
                    distributorDivSalesman.Update(connectionString, query);
                }
            }
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        catch (OdbcException odbcerror)
        {
            exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:Delete()", odbcerror.ToString());
        }
    }
    /// <summary>
    /// Refreshes the opener, then closes the pop-up through two separate script blocks; nothing is
    /// written to the database.
    /// </summary>
    private void btCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }
    /// <summary>
    /// Checked selects every division. Unchecked clears them and reselects the first, so at least
    /// one stays selected. With an empty list Items[0] throws, and the general catch logs it.
    /// </summary>
    protected void chkAll_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (this.chkAll.Checked)
            {
                foreach (ListItem chk in lbDivision.Items)
                {
                    chk.Selected = true;
                }
            }
            else if (!this.chkAll.Checked)
            {
                foreach (ListItem chk in lbDivision.Items)
                {
                    chk.Selected = false;
                }
                this.lbDivision.Items[0].Selected = true;
            }
        }
        catch (Exception ex)
        {

            exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:chkAll_CheckedChanged()", ex.ToString());
        }

    }
    /// <summary>
    /// Division mode hides the salesman controls; btAdd_Click then takes the user from the
    /// distributor record.
    /// </summary>
    protected void rbtnDivision_CheckedChanged(object sender, EventArgs e)
    {
        if (this.rbtnDivision.Checked)
        {
            this.lblSalesman.Visible = false;
            this.ddlSalesman.Visible = false;
        }
    }
    /// <summary>
    /// Salesman mode shows the salesman controls again so a user can be chosen.
    /// </summary>
    protected void rbtnSalesman_CheckedChanged(object sender, EventArgs e)
    {
        if (this.rbtnSalesman.Checked)
        {
            this.lblSalesman.Visible = true;
            this.ddlSalesman.Visible = true;

        }
    }
    /// <summary>
    /// The salesman label's visibility serves as the division-mode flag. In that mode the radio
    /// button text follows the chosen distributor.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (!this.lblSalesman.Visible)
        {
            rbtnDivision.Text = this.ddlDistributor.SelectedItem.Text;
        }
    }
}
