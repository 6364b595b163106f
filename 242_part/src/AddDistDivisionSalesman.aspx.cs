/*
 * Links a distributor to one or more divisions and a salesman user by writing rows to
 * distributordivisionsalesman, and edits or deletes those links. On first load Page_Load fills the
 * distributor, division and salesman lists, then uses Session["Option"] and the query-string ids
 * to preselect and lock controls for editing an existing link. btAdd_Click joins the selected
 * division ids into a quoted list, then inserts rows, inserts or updates per division, or writes a
 * confirm form after storing the pending values in session. The confirm form's post carries txtVal
 * back to Page_Load, which then calls Update or close. Update, Delete and Cancel end by emitting
 * script that refreshes the opener window's record view and closes this window.
 */
using System;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class AddDistDivisionSalesman : System.Web.UI.Page
{
    /// <summary>
    /// Read from app settings at the start of every Page_Load; every helper call in the handlers is
    /// passed this string.
    /// </summary>
    private string connectionString;
    private string query;
    /// <summary>
    /// Comes from the query string on normal requests and from session after the confirm post; in
    /// the Linked edit branch of Page_Load it is overwritten with the distributor's display name
    /// for the rest of that request.
    /// </summary>
    private string DistributorId;
    /// <summary>
    /// Option selects the Linked or plain mode; strLoginId and strAreaId are read from session on
    /// every load.
    /// </summary>
    private string DivisionId, SalesmanId, Option,strAreaId,strLoginId;
    /// <summary>
    /// Extra AND clause for the division query, built from Session["ItemClassificationCriteria"]
    /// when that value is not empty.
    /// </summary>
    string strSelDivision = "";
    OdbcDataReader reader;
    /// <summary>
    /// Mailer flags kept as text such as "True" or "False", as they arrive from the query string or
    /// from session.
    /// </summary>
    private string AutoDumpMailer=string.Empty;
    private string AutoNewPartyMailer=string.Empty;
    bool UpdateDist;
    /// <summary>
    /// Helper for this page's table: GetCount runs a count query and Update runs any non-query
    /// statement.
    /// </summary>
    DistributorDivSalesman distributorDivSalesman = new DistributorDivSalesman();
    OdbcCommand cm = new OdbcCommand();
    Export exp = new Export();
    /// <summary>
    /// Shared connection, opened and closed around single scalar lookups in Page_Load and
    /// btAdd_Click.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Supplies the configurable label captions through getLabelName and the list data through
    /// FillCombo.
    /// </summary>
    GenClass cmGen = new GenClass();
    /// <summary>
    /// User type read from usermaster for the login; the value "0" selects the wider salesman
    /// query.
    /// </summary>
    string type = string.Empty;

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, for example
    /// O'Neil becomes O''Neil; null is returned as null, which string concatenation then treats as
    /// empty.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Decides between the confirm-post path and a normal request, and on a first load fills and
    /// presets all the controls.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:Page_Load method";
        // txtVal is the hidden field posted by the confirm form that btAdd_Click writes; on any
        // other request it is absent and val is null.
        string[] val = Request.Form.GetValues("txtVal");
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // Session["Option"] must be set before this page is opened, because ToString on a missing
        // entry throws.
        Option = Session["Option"].ToString();
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        // Confirm-post path: the pending ids and flags were stored in session by btAdd_Click just
        // before it wrote the confirm form.
        if (val != null)
        {
            DistributorId = (string)Session["DistributorId"];
            DivisionId = (string)Session["DivisionId"];
            SalesmanId = (string)Session["SalesmanId"];
            AutoDumpMailer = (string)Session["AutoDumpMailer"];
            AutoNewPartyMailer = (string)Session["AutoNewPartyMailer"];
            lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = cmGen.getLabelName("DIVISION");
            lblSalesman.Text = cmGen.getLabelName("SALESMAN");
            // "1" means the user accepted the overwrite prompt; any other value discards the
            // pending change and closes the window.
            if (val[0] == "1")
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

            // Normal request: the ids of the link being edited come from the query string and are
            // empty or null when adding.
            DistributorId = Request.QueryString["DistributorId"];
            DivisionId = Request.QueryString["DivisionId"];
            SalesmanId = Request.QueryString["SalesmanId"];
            AutoDumpMailer = Request.QueryString["AutoDumpMailer"];
            AutoNewPartyMailer = Request.QueryString["AutoNewPartyMailer"];
            lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = cmGen.getLabelName("DIVISION");
            lblSalesman.Text = cmGen.getLabelName("SALESMAN");
        }
        if (!IsPostBack)
        {
            Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:if (!IsPostBack) method";
            Session["ErrorPosition"] = "Before Select Query of distributor";
            try
            {
                // Limits distributors to areas whose AreaParentId contains, as a LIKE substring,
                // any area id mapped to the login in UserAreaMapping; each item's text is the
                // trimmed distributor name, a comma and the area.
                query = "select distributorid as id,RTRIM(DISTRIBUTOR) + ', ' + AREA as Name from dbo.pdistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') order by Name";
                ddlDistributor.DataSource = cmGen.FillCombo(connectionString, "distributormaster", query);
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();
                // Prompt item at index 0, so later SelectedIndex > 0 checks mean a real
                // distributor is chosen; its text is the label minus its last two characters, for
                // example "Distributor :" gives "Select Distributor".
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                Session["ErrorPosition"] = "Before Select Query for DIVISION";
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    // Double quotes in the stored criteria become single quotes, so a criterion
                    // written as DIVISION="X" is appended as " and DIVISION='X'".
                    strSelDivision = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }
                // Lists only items that have both a division id and a division name, with each
                // division appearing once.
                query = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem where isnull(DIVISIONID,'')!='' and isnull(DIVISION,'')!='' " + strSelDivision + " order by name";
                lbDivision.DataSource = cmGen.FillCombo(connectionString, "subgroupmaster", query);
                lbDivision.DataTextField = "Name";
                lbDivision.DataValueField = "id";
                lbDivision.DataBind();
                // The first division is preselected by default; an empty division list makes this
                // index access throw.
                lbDivision.Items[0].Selected = true;
                con.Open();
                cm = new OdbcCommand("select type from usermaster where id = '" + EscapeSql(strLoginId) + "'", con);
                // The type stays empty when the login has no usermaster row, which leads to the
                // narrower salesman query below.
                if (cm.ExecuteScalar() != null)
                {
                    type = cm.ExecuteScalar().ToString();
                }
                con.Close();
                Session["ErrorPosition"] = "Before Select Query for SALESMAN dropdownlist";
                // Type "0" keeps the user type with id 0 in the salesman list; any other type
                // excludes it. Both queries list only active users returned by fnGetUserChildren
                // for the login.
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
                // Prompt item at index 0, built the same way as the distributor prompt.
                ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));

                // When the button reads Update, the salesman label and list are made visible.
                if (btAdd.Text == "Update")
                {
                    UpdateDist = true;
                    lblSalesman.Visible = true;
                    ddlSalesman.Visible = true;
                }

                // Linked mode with a distributor id edits an existing link: controls are preset
                // from the query-string ids and the division list is locked.
                if (Option == "Linked")
                {
                    if (DistributorId != "")
                    {
                        con.Open();
                        // Fetches the distributor's own UserId, which decides whether this link is
                        // a division-only one.
                        OdbcCommand cmd = new OdbcCommand("select UserId from PDistributor where DistributorId=?", con);
                        cmd.Parameters.AddWithValue("@DistributorId", (object)DistributorId ?? DBNull.Value);
                        // ExecuteScalar returns null when no distributor matches, and ToString on
                        // it then throws.
                        string UserId = cmd.ExecuteScalar().ToString();
                        con.Close();
                        // A link whose salesman is the distributor's own user is treated as
                        // division-only: the salesman controls are hidden and rbtnDivision is
                        // checked.
                        if(UserId == SalesmanId) 
                        {
                            ddlDistributor.SelectedValue = DistributorId;
                            lbDivision.SelectedValue = DivisionId;
                            ddlSalesman.SelectedValue = SalesmanId;
                            lblDistributor.Visible = false;
                            lblSalesman.Visible = false;
                            ddlSalesman.Visible = false;
                            rbtnDivision.Checked = true;
                            lbDivision.Enabled = false;
                            chkAll.Enabled = false;
                        }
                        else 
                        {
                        // A link to a different salesman keeps the salesman label visible; the
                        // division list and chkAll are locked in both cases.
                        ddlDistributor.SelectedValue = DistributorId;
                        lbDivision.SelectedValue = DivisionId;
                        ddlSalesman.SelectedValue = SalesmanId;
                        lblDistributor.Visible = false;
                        lblSalesman.Visible = true;
                        lbDivision.Enabled = false;
                        chkAll.Enabled = false;
                        }
                        // Convert.ToBoolean accepts "True" or "False" in any letter case and
                        // throws FormatException for other text.
                        if (!string.IsNullOrEmpty(Request.QueryString["AutoDumpMailer"]))
                        {
                            chkAutoDumpMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoDumpMailer"]);
                        }
                        if (!string.IsNullOrEmpty(Request.QueryString["AutoNewPartyMailer"]))
                        {
                            chkAutoNewPartyMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoNewPartyMailer"]);
                        }
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        OdbcConnection nameConnection = new OdbcConnection(connectionString);
                        nameConnection.Open();
                        // Looks up the distributor's display text, its trimmed name plus area, for
                        // the heading.
                        string strCommand = "select RTRIM(DISTRIBUTOR) + ', ' + AREA as name from pdistributor where distributorid = ?";
                        OdbcCommand nameCommand = new OdbcCommand(strCommand, nameConnection);
                        nameCommand.Parameters.AddWithValue("@DistributorId", (object)DistributorId ?? DBNull.Value);
                        reader = nameCommand.ExecuteReader();
                        reader.Read();
                        Session["ErrorPosition"] = "After SELECT Query";
                        // From here on DistributorId holds the display name rather than the id,
                        // but only for this request; the next request reads the id again.
                        DistributorId = reader["Name"].ToString();
                        reader.Close();
                        nameConnection.Close();
                        // The heading names the salesman only when the salesman label is visible,
                        // that is, when the link is not division-only.
                        if (lblSalesman.Visible == true)
                        {
                            lblDisplay.Text = lblDistributor.Text + ":  " + DistributorId + "  " + lblSalesman.Text + ":  " + ddlSalesman.SelectedItem.Text;
                        }
                        else 
                        {
                            lblDisplay.Text = lblDistributor.Text + ":  " + DistributorId;
                            rbtnDivision.Text = DistributorId; 
                        }

                        // While editing, the distributor cannot be changed, and deleting is
                        // offered.
                        ddlDistributor.Visible = false;
                        btDelete.Visible = true;
                    }
                }
                else
                {
                    // Plain mode with a distributor id: the distributor is preselected and locked
                    // and deleting is hidden.
                    if ((DistributorId != ""))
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
                        ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));
                    }
                }

                // No heading was set by either branch, so the page is in add mode.
                if (lblDisplay.Text == "")
                {
                    lblDisplay.Text = "Add New";
                    btAdd.Text = "Add";
                }

            }
            catch (OdbcException Ex)
            {
                // Only ODBC errors are caught and written to the log; other exceptions are not
                // caught here.
                exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:Page_Load()", Ex.ToString());
            }
        }

    }

    /// <summary>
    /// Wires the button and Load handlers before base.OnInit, so they are attached before the page
    /// events fire.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Saves the chosen distributor, divisions and salesman; the path depends on Option, on whether
    /// DistributorId is set (edit) and on which lists are past their prompt items.
    /// </summary>
    private void btAdd_Click(object sender, EventArgs e)
    {
        string strCommand = "";
        string divisionId = "";
        int count = 0;
        lblInsertMessage.Text = "";
        lblErrorMsg.Text = "";
        Option = Session["Option"].ToString();
        string UserID = "";
        Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:In btAdd_Click()";
        try
        {

            // Builds a quoted list with a trailing comma, for example D1 and D2 give "'D1','D2',";
            // Substring drops the last comma for IN clauses, and later the quotes are removed and
            // the text is split, which gives D1, D2 and an empty entry that the loops skip.
            foreach (ListItem li in lbDivision.Items)
            {
                if (li.Selected == true)
                {
                    divisionId = divisionId + "'" + EscapeSql(li.Value) + "',";
                }
            }
            if (Option == "Linked")
            {
                OdbcConnection linkedCon = new OdbcConnection(connectionString);
                linkedCon.Open();
                linkedCon.Close();
                // An empty DistributorId in Linked mode means a new link is being added.
                if (DistributorId == "")
                {
                    // Both a distributor and a salesman must be past the prompt items at index 0.
                    if ((ddlDistributor.SelectedIndex > 0) && (ddlSalesman.SelectedIndex > 0))
                    {
                        if (divisionId == "")
                        {
                            lblErrorMsg.Text = "Please select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " ";
                            return;
                        }
                        divisionId.Substring(0, divisionId.Length - 1);
                        Session["ErrorPosition"] = "Before Select Query 1";
                        // Counts existing rows for this distributor and any selected division,
                        // whatever the user; zero allows plain inserts.
                        strCommand = "select count(1) from dbo.distributordivisionsalesman where distributorid='" + EscapeSql(ddlDistributor.SelectedValue) + "' and divisionid in(" + divisionId.Substring(0, divisionId.Length - 1) + ")";
                        count = distributorDivSalesman.GetCount(connectionString, strCommand);
                        if (count == 0)
                        {
                            divisionId = divisionId.Replace("'", "");

                            // The audit log is written before and after the inserts, with a
                            // 12-hour timestamp in MM/dd/yyyy hh:mm:ss form that has no AM or PM.
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Before Inserting Into distributordivision salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            foreach (string row in divisionId.Split(','))
                            {
                                if (row.ToString() != "")
                                {
                                    Session["ErrorPosition"] = "Before insert Query 1";
                                    // Each division gets one row; the checkbox booleans are
                                    // formatted as "True" or "False" inside the string literals.
                                    strCommand = "insert into distributordivisionsalesman(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values('" + EscapeSql(ddlDistributor.SelectedValue) + "','" + row.ToString() + "','" + EscapeSql(ddlSalesman.SelectedValue) + "','" + chkAutoDumpMailer.Checked + "','" + chkAutoNewPartyMailer.Checked + "')";
                                    distributorDivSalesman.Update(connectionString, strCommand);
                                }
                            }
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Record Inserted Into distributordivision salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            lblInsertMessage.Text = "Insert Succesfull";
                        }
                        else
                        {
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Before Inserting Into distributordivision salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            // Some rows already exist, so each division is checked for this
                            // distributor and salesman: a missing row is inserted and an existing
                            // row has only its mailer flags updated; the two flags record which of
                            // these happened.
                            bool blInsert = false, blUpdate = false;
                            foreach (string row in divisionId.Split(','))
                            {
                                if (row.ToString() != "")
                                {
                                    Session["ErrorPosition"] = "Before Select Query 2";
                                    strCommand = string.Format("select count(1) from distributordivisionsalesman where distributorid='{0}' and UserId='{1}' and divisionid in('{2}')", EscapeSql(ddlDistributor.SelectedValue), EscapeSql(ddlSalesman.SelectedValue), row.Replace("'", ""));
                                    count = distributorDivSalesman.GetCount(connectionString, strCommand);
                                    if (count == 0)
                                    {
                                        Session["ErrorPosition"] = "Before insert Query 2";
                                        strCommand = string.Format("insert into distributordivisionsalesman(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values('{0}','{1}','{2}','{3}','{4}')", EscapeSql(ddlDistributor.SelectedValue), row.ToString().Replace("'", ""), EscapeSql(ddlSalesman.SelectedValue), chkAutoDumpMailer.Checked, chkAutoNewPartyMailer.Checked);
                                        distributorDivSalesman.Update(connectionString, strCommand);
                                        blInsert = true;
                                    }
                                    else
                                    {
                                        Session["ErrorPosition"] = "Before update Query 1";
                                        strCommand = string.Format("update dbo.distributordivisionsalesman set AutoDumpMailer='{0}',AutoNewPartyMailer='{1}' where distributorid='{2}' and UserId='{3}' and divisionid in('{4}')", chkAutoDumpMailer.Checked, chkAutoNewPartyMailer.Checked, EscapeSql(ddlDistributor.SelectedValue), EscapeSql(ddlSalesman.SelectedValue), row.ToString().Replace("'", ""));
                                        distributorDivSalesman.Update(connectionString, strCommand);
                                        blUpdate = true;
                                    }
                                }

                            }
                            // The condition is true only when both flags are set; for example, D1
                            // new and D2 existing gives "Insert/Update Succesfull".
                            if (blInsert && blUpdate != false)
                            {
                                lblInsertMessage.Text = "Insert/Update Succesfull";
                            }
                            else if (blInsert)
                            {
                                lblInsertMessage.Text = "Insert Succesfull";
                            }
                            else if (blUpdate)
                            {
                                lblInsertMessage.Text = "Update Succesfull";
                            }
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Record Inserted Into distributordivision salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        }
                        
                        
                    }
                    else if ((rbtnDivision.Checked == true) && (ddlDistributor.SelectedIndex > 0))
                    {
                        con.Open();
                        OdbcCommand cmd = new OdbcCommand("select UserId from PDistributor where DistributorId='" + EscapeSql(ddlDistributor.SelectedValue) + "'", con);
                        // ExecuteScalar returns null when the distributor has no row, and ToString
                        // then throws.
                        UserID = cmd.ExecuteScalar().ToString();
                        con.Close();

                        // An empty UserId on the distributor means there is no user to link, so
                        // the error message is shown instead.
                        if ((ddlDistributor.SelectedIndex > 0) && (UserID != ""))
                        {
                            divisionId.Substring(0, divisionId.Length - 1);
                            Session["ErrorPosition"] = "Before Select Query 1";
                            strCommand = "select count(1) from dbo.distributordivisionsalesman where distributorid='" + EscapeSql(ddlDistributor.SelectedValue) + "' and divisionid in(" + divisionId.Substring(0, divisionId.Length - 1) + ")";
                            count = distributorDivSalesman.GetCount(connectionString, strCommand);
                            // Same insert-or-update logic as the salesman branch, with the
                            // distributor's UserId in place of the chosen salesman.
                            if (count == 0)
                            {
                                divisionId = divisionId.Replace("'", "");
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Before Inserting Into distributordivision salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                foreach (string row in divisionId.Split(','))
                                {
                                    if (row.ToString() != "")
                                    {
                                        Session["ErrorPosition"] = "Before insert Query 1";
                                        strCommand = "insert into distributordivisionsalesman(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values('" + EscapeSql(ddlDistributor.SelectedValue) + "','" + row.ToString() + "','" + EscapeSql(UserID) + "','" + chkAutoDumpMailer.Checked + "','" + chkAutoNewPartyMailer.Checked + "')";
                                        distributorDivSalesman.Update(connectionString, strCommand);

                                    }
                                }
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Record Inserted Into distributordivision salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                lblInsertMessage.Text = "Insert Succesfull";
                            }
                            else
                            {
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Before Inserting Into distributordivision salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                bool blInsert = false, blUpdate = false;
                                foreach (string row in divisionId.Split(','))
                                {
                                    if (row.ToString() != "")
                                    {
                                        Session["ErrorPosition"] = "Before Select Query 2";
                                        strCommand = string.Format("select count(1) from distributordivisionsalesman where distributorid='{0}' and UserId='{1}' and divisionid in('{2}')", EscapeSql(ddlDistributor.SelectedValue), EscapeSql(UserID), row.Replace("'", ""));
                                        count = distributorDivSalesman.GetCount(connectionString, strCommand);
                                        if (count == 0)
                                        {
                                            Session["ErrorPosition"] = "Before insert Query 2";
                                            strCommand = string.Format("insert into distributordivisionsalesman(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values('{0}','{1}','{2}','{3}','{4}')", EscapeSql(ddlDistributor.SelectedValue), row.ToString().Replace("'", ""), EscapeSql(UserID), chkAutoDumpMailer.Checked, chkAutoNewPartyMailer.Checked);
                                            distributorDivSalesman.Update(connectionString, strCommand);
                                            blInsert = true;
                                        }
                                        else
                                        {
                                            Session["ErrorPosition"] = "Before update Query 1";
                                            strCommand = string.Format("update dbo.distributordivisionsalesman set AutoDumpMailer='{0}',AutoNewPartyMailer='{1}' where distributorid='{2}' and UserId='{3}' and divisionid in('{4}')", chkAutoDumpMailer.Checked, chkAutoNewPartyMailer.Checked, EscapeSql(ddlDistributor.SelectedValue), EscapeSql(UserID), row.ToString().Replace("'", ""));
                                            distributorDivSalesman.Update(connectionString, strCommand);
                                            blUpdate = true;
                                        }

                                    }
                                }
                                if (blInsert && blUpdate != false)
                                {
                                    lblInsertMessage.Text = "Insert/Update Succesfull";
                                }
                                else if (blInsert)
                                {
                                    lblInsertMessage.Text = "Insert Succesfull";
                                }
                                else if (blUpdate)
                                {
                                    lblInsertMessage.Text = "Update Succesfull";
                                }

                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Record Inserted Into distributordivision salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            }
                        }
                        else
                        {
                            lblErrorMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " and " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + " ";
                        }
                    }
                }
                else if (ddlSalesman.SelectedIndex > 0)
                {

                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Before Updations In Distributordivisionsalesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    Session["ErrorPosition"] = "Before Select Query 3";
                    // DistributorId is the query-string id here, and the selected divisions form
                    // the IN list.
                    strCommand = "select count(1) from distributordivisionsalesman where DistributorId='" + EscapeSql(DistributorId) + "' and divisionid in(" + divisionId.Substring(0, divisionId.Length - 1) + ")";
                    count = distributorDivSalesman.GetCount(connectionString, strCommand);
                    if (count > 0)
                    {
                        // Hand-built form whose script asks the user to confirm; OK posts txtVal=1
                        // and Cancel posts 0, and Page_Load routes on that value. With no action
                        // attribute, the form posts back to the current URL with its query string.
                        string popup = "<FORM NAME='FrmDistDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmDistDiv.txtVal.value='1';FrmDistDiv.submit()}else{FrmDistDiv.txtVal.value='0';FrmDistDiv.submit()}</script>";
                        Response.Write(popup);
                        // Pending values are stored in session because the confirm post carries
                        // only txtVal; Page_Load reads them back for Update.
                        Session["DistributorId"] = DistributorId;
                        Session["DivisionId"] = DivisionId;
                        Session["SalesmanId"] = ddlSalesman.SelectedValue;
                        Session["Salesman"] = ddlSalesman.SelectedItem.Text;
                        Session["AutoDumpMailer"] = chkAutoDumpMailer.Checked.ToString();
                        Session["AutoNewPartyMailer"] = chkAutoNewPartyMailer.Checked.ToString();
                        if (chkAll.Checked == true)
                        {
                            Session["Divisionid1"] = divisionId.ToString();
                        }
                        else
                        {
                            Session["Divisionid1"] = divisionId.ToString();
                        }
                    }
                }
                else if (ddlDistributor.SelectedIndex > 0)
                {

                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Before Updations In Distributordivisionsalesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    Session["ErrorPosition"] = "Before Select Query 3";
                    strCommand = "select count(1) from distributordivisionsalesman where DistributorId='" + EscapeSql(DistributorId) + "' and divisionid in(" + divisionId.Substring(0, divisionId.Length - 1) + ")";
                    count = distributorDivSalesman.GetCount(connectionString, strCommand);
                    con.Open();
                    // Looked up before the count is tested, so a distributor with no PDistributor
                    // row makes ToString throw even when no prompt would follow.
                    OdbcCommand cmd = new OdbcCommand("select UserId from PDistributor where DistributorId='" + EscapeSql(ddlDistributor.SelectedValue) + "'", con);
                    UserID = cmd.ExecuteScalar().ToString();
                    con.Close();
                    if (count > 0)
                    {
                        string popup = "<FORM NAME='FrmDistDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmDistDiv.txtVal.value='1';FrmDistDiv.submit()}else{FrmDistDiv.txtVal.value='0';FrmDistDiv.submit()}</script>";
                        Response.Write(popup);
                        Session["DistributorId"] = DistributorId;
                        Session["DivisionId"] = DivisionId;
                        Session["SalesmanId"] = UserID;
                        // The distributor's display text is stored under the Salesman key in this
                        // division-only case.
                        Session["Salesman"] = ddlDistributor.SelectedItem.Text;
                        Session["AutoDumpMailer"] = chkAutoDumpMailer.Checked.ToString();
                        Session["AutoNewPartyMailer"] = chkAutoNewPartyMailer.Checked.ToString();
                        if (chkAll.Checked == true)
                        {
                            Session["Divisionid1"] = divisionId.ToString();
                        }
                        else
                        {
                            Session["Divisionid1"] = divisionId.ToString();
                        }
                    }
                }
                else
                {
                    // In edit mode, with neither list past its prompt, nothing is saved.
                    lblErrorMsg.Text = "Please select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + " ";
                }
                


            }
            else if ((ddlDistributor.SelectedIndex > 0) && (ddlSalesman.SelectedIndex != 0 && divisionId != ""))
            {

                Session["ErrorPosition"] = "Before Select Query 4";
                strCommand = "select count(1) from distributordivisionsalesman where distributorid='" + EscapeSql(ddlDistributor.SelectedValue) + "' and divisionid in(" + divisionId.Substring(0, divisionId.Length - 1) + ")";
                count = distributorDivSalesman.GetCount(connectionString, strCommand);
                // Rows are written only when none exist for this distributor and the selected
                // divisions; otherwise nothing is saved and no message is shown.
                if (count == 0)
                {

                    divisionId = divisionId.Replace("'", "");
                    foreach (string row in divisionId.Split(','))
                    {
                        if (row.ToString() != "")
                        {
                            Session["ErrorPosition"] = "Before Select Query 3";
                            strCommand = "insert into distributordivisionsalesman(DistributorId,DivisionId,UserId,AutoDumpMailer,AutoNewPartyMailer) values('" + EscapeSql(ddlDistributor.SelectedValue) + "','" + row.ToString() + "','" + EscapeSql(ddlSalesman.SelectedValue) + "','" + chkAutoDumpMailer.Checked + "','" + chkAutoNewPartyMailer.Checked + "')";
                            distributorDivSalesman.Update(connectionString, strCommand);
                            lblInsertMessage.Text = "Insert Succesfull";
                        }
                    }
                }
            }
            else
            {
                // Message built from the three labels, each with its last two characters removed.
                lblErrorMsg.Text = "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + "," + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " and " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + "";
            }
        }
        catch (OdbcException Ex)
        {
            // The message names inserting when DistributorId is empty (add mode) and updating
            // otherwise.
            lblInsertMessage.Text = "";
            if (DistributorId == "")
            {
                lblErrorMsg.Text = "Error while Insering";
            }
            else
            {
                lblErrorMsg.Text = "Error while Updating";
            }
            exp.WriteToLog("AddDistDiviisionSalesman.aspx.cs:btAdd_Click()", Ex.ToString());
        }
    }

    /// <summary>
    /// Runs after the user accepts the overwrite prompt. For each pending division it moves the row
    /// from the original salesman, taken from the query string that the confirm post keeps, to the
    /// new salesman and mailer flags stored in session; it then refreshes the opener and closes the
    /// window.
    /// </summary>
    public void Update()
    {
        Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:In Update()";
        try
        {

            // The local variable hides the DivisionId field; the session value is the quoted comma
            // list from btAdd_Click, and the quotes are stripped before splitting.
            string DivisionId = (string)Session["DivisionId1"];
            DivisionId = DivisionId.Replace("'", "");
            foreach (string row in DivisionId.Split(','))
            {
                if (row.ToString() != "")
                {
                    Session["ErrorPosition"] = "Before Update query in  Update()";
                    query = string.Format("update dbo.distributordivisionsalesman set UserId='{0}',AutoDumpMailer='{1}',AutoNewPartyMailer='{2}' where distributorId='{3}' and divisionId in('{4}') and userId='{5}'", EscapeSql(SalesmanId), EscapeSql(AutoDumpMailer), EscapeSql(AutoNewPartyMailer), EscapeSql(DistributorId), row.ToString(), EscapeSql(Request.QueryString["SalesmanId"]));
                    distributorDivSalesman.Update(connectionString, query);
                }
            }         
            // Clicks the opener's btnSelectedRecord element to refresh its view and then closes
            // this window; the page must have been opened by another window for this to work.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");

        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:Update()", Ex.ToString());
        }
    }

    /// <summary>
    /// Runs when the overwrite prompt is declined: clears the pending session values and closes the
    /// window without refreshing the opener.
    /// </summary>
    public void close()
    {
        Session["DistributorId"] = null;
        Session["DivisionId"] = null;
        Session["SalesmanId"] = null;
        Session["Divisionid1"] = null;
        Session["AutoDumpMailer"] = null;
        Session["AutoNewPartyMailer"] = null;
        string ec = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(ec);

    }

    /// <summary>
    /// Deletes one row per selected division for the DistributorId and SalesmanId read in
    /// Page_Load, then refreshes the opener and closes this window.
    /// </summary>
    public void btDelete_Click(object sender, EventArgs e)
    {
        string divisionId = "";
        foreach (ListItem li in lbDivision.Items)
        {
            if (li.Selected == true)
            {
                divisionId = divisionId + "'" + li.Value + "',";
            }
        }
        Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:In btDelete_Click()";
        Session["ErrorPosition"] = "Before delete Query";
        try
        {
            // All quotes are removed before splitting, so each division value is written into the
            // literal without them.
            divisionId = divisionId.Replace("'", "");
            foreach (string row in divisionId.Split(','))
            {
                if (row.ToString() != "")
                {
                    query = "delete distributordivisionsalesman where DistributorId='" + EscapeSql(DistributorId) + "' and divisionid='" + row.ToString() + "' and UserId ='" + EscapeSql(SalesmanId) + "'";
                    distributorDivSalesman.Update(connectionString, query);
                }
            }
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:Delete()", Ex.ToString());
        }
    }

    /// <summary>
    /// Refreshes the opener's view and closes the window without saving anything.
    /// </summary>
    private void btCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }

    /// <summary>
    /// Checked selects every division; unchecked clears them all and reselects the first, matching
    /// the default set in Page_Load. An empty list makes Items[0] throw, and that exception is
    /// logged.
    /// </summary>
    protected void chkAll_CheckedChanged(object sender, EventArgs e)
    {

        try
        {
            if (chkAll.Checked == true)
            {
                foreach (ListItem li in lbDivision.Items)
                {
                    li.Selected = true;
                }
            }
            if (chkAll.Checked == false)
            {
                foreach (ListItem li in lbDivision.Items)
                {
                    li.Selected = false;
                }
                lbDivision.Items[0].Selected = true;
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:chkAll_CheckedChanged()", Ex.ToString());
        }
    }
    /// <summary>
    /// Hides the salesman controls for a division-only link; only rbtnSalesman makes them visible
    /// again.
    /// </summary>
    protected void rbtnDivision_CheckedChanged(object sender, EventArgs e)
    {
        if (rbtnDivision.Checked == true)
        {
            lblSalesman.Visible = false;
            ddlSalesman.Visible = false;
        }
    }
    protected void rbtnSalesman_CheckedChanged(object sender, EventArgs e)
    {
        if (rbtnSalesman.Checked == true)
        {
            lblSalesman.Visible = true;
            ddlSalesman.Visible = true;
        }
    }
    /// <summary>
    /// In division-only mode the radio button's caption follows the chosen distributor's display
    /// text.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (lblSalesman.Visible == false)
        {
            rbtnDivision.Text = ddlDistributor.SelectedItem.Text; 
        }
    }
}
