/*
 * Adds a user or edits an existing one. On the first request, Page_Load fills the parent, branch
 * and area dropdowns, and in edit mode it loads the user's details and preselects the parent given
 * in the query string. btnAdd_Click refuses to save when the chosen parent already has a customer
 * or supplier linked. Otherwise it updates UserMaster, and the organization tree if the parent
 * changed, or it inserts a user under a new zero-padded id and links it to the parent. Audit
 * entries are written through areaObj, and only ODBC errors are caught and logged.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;

public partial  class frmAddNewUser : System.Web.UI.Page
{
    OdbcCommand cmd = new OdbcCommand();
    Export exp = new Export();
    OrganizationTree orgTree = new OrganizationTree();
    AreaTree areaObj = new AreaTree();
    GenClass genObj = new GenClass();
    string userID;
    string prevParentId;
    /// <summary>
    /// Keeps its default of false and is passed to orgTree.Add as it is.
    /// </summary>
    bool loginStatus;
    /// <summary>
    /// Details reader for edit mode; it is closed in the finally block that follows its use.
    /// </summary>
    OdbcDataReader reader;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Add mode needs the Id key present with an empty value; any other value, including a
        // missing key, takes the edit path.
        userID = Request.QueryString["Id"];
        prevParentId = Request.QueryString["parentId"];
        if (!Page.IsPostBack)
        {
            // The ErrorLocation and ErrorPosition session values mark how far the code got before
            // a failure.
            Session["ErrorLocation"] = "Error in AddNewUser.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query for user combo()";
            try
            {
                string crit = "Select Id,Name FROM USERMASTER WHERE Type = '2' ORDER BY Name ";
                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", crit);
                ddlParent.DataSource = ds;
                ddlParent.DataTextField = "Name";
                ddlParent.DataValueField = "Id";
                ddlParent.DataBind();
                // The dataset can be disposed here because DataBind has already copied the items
                // into the list.
                ds.Dispose();
                Session["ErrorPosition"] = "Before Select Query for branch combo()";
                // DISTINCT lists each branch once, and only branches that at least one user
                // already references.
                crit = "Select DISTINCT USERMASTER.BranchId,SUBGROUPMASTER.Name FROM SUBGROUPMASTER,USERMASTER WHERE GroupId = 'BRANCH' AND SUBGROUPMASTER.id = USERMASTER.branchID ORDER BY SUBGROUPMASTER.Name";
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", crit);
                ddlBranch.DataSource = ds;
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "BranchId";
                ddlBranch.DataBind();
                Session["ErrorPosition"] = "Before Select Query for Area combo()";
                // FillDropDown is given a table name followed by its where and order clauses as
                // one string.
                ddlArea.DataSource = genObj.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='AREA' order by name");
                ddlArea.DataTextField = "Name";
                ddlArea.DataValueField = "id";
                ddlArea.DataBind();
                // The area list always gets a placeholder, while the parent and branch lists get
                // one only in add mode.
                ddlArea.Items.Insert(0, "Select Area");
                Session["ErrorPosition"] = "After Select Query for Area combo()";
                if (userID != "")
                {
                    reader = orgTree.getUserDetails(ConfigurationSettings.AppSettings["ConnectionString"], userID.Trim());
                    try
                    {
                    // Only the first row returned for the user is used.
                    if (reader.Read())
                    {
                        txtName.Text = reader.GetValue(reader.GetOrdinal("Name")).ToString();
                        txtAddress.Text = reader.GetValue(reader.GetOrdinal("Address")).ToString();
                        txtPin.Text = reader.GetValue(reader.GetOrdinal("Pin")).ToString();
                        // txtPassword is assigned again from Password below, and that later value
                        // is the one kept.
                        txtPassword.Text = reader.GetValue(reader.GetOrdinal("Pin")).ToString();
                        txtTelephone.Text = reader.GetValue(reader.GetOrdinal("Telephone")).ToString();
                        txtFax.Text = reader.GetValue(reader.GetOrdinal("Fax")).ToString();
                        txtLogin.Text = reader.GetValue(reader.GetOrdinal("Login")).ToString();
                        txtPassword.Text = reader.GetValue(reader.GetOrdinal("Password")).ToString();
                        txtType.Text = reader.GetValue(reader.GetOrdinal("Type")).ToString();
                        txtEmail.Text = reader.GetValue(reader.GetOrdinal("Emailid")).ToString();
                        // Setting SelectedValue to a value that is not in the list throws
                        // ArgumentOutOfRangeException, which the OdbcException catch does not
                        // handle.
                        ddlBranch.SelectedValue = reader.GetValue(reader.GetOrdinal("BranchId")).ToString();
                        ddlArea.SelectedValue = reader.GetValue(reader.GetOrdinal("AreaId")).ToString();
                    }
                    }
                    finally
                    {
                        // The reader is closed even when filling the fields throws.
                        reader.Close();
                    }
                    // The parent comes from the query string, not from the user record, and it is
                    // needed later to detect a parent change.
                    ddlParent.SelectedValue = prevParentId;
                }
                else
                {
                    ddlParent.Items.Insert(0, "Select Parent");
                    ddlBranch.Items.Insert(0, "Select Branch");
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("AddNewUser.aspx.cs:Page_Load()", ex.ToString());
            }
        }
    }

    #region Web Form Designer generated code

    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs before base.OnInit, so the Click and Load handlers are attached
        // before the Load event fires.
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        string user = "";
        string supplier = "";
        string newID = "";
        Session["ErrorLocation"] = "Error in AddNewUser.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";
        try
        {
            // A new id is computed on every click, including edits, and is then zero-padded to a
            // width of 15.
            newID = genObj.FillZero(genObj.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], "USERMASTER", "id"), 15);
            // Empty strings from both checks mean the parent has no customer or supplier linked; a
            // non-empty result from either check blocks the save.
            user = orgTree.CheckInCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], ddlParent.SelectedValue.ToString().Trim());
            supplier = orgTree.CheckInSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], ddlParent.SelectedValue.ToString().Trim());
            Session["ErrorPosition"] = "Before update()";
            if (userID != "")
            {
                if (user == "" && supplier == "")
                {
                    // Audit entries bracket each write, with the time formatted month first on a
                    // 24-hour clock, using the culture's date separator.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating UserMaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    orgTree.update(ConfigurationSettings.AppSettings["ConnectionString"], userID, txtName.Text, txtAddress.Text, txtPin.Text, txtTelephone.Text, txtFax.Text, txtLogin.Text, txtPassword.Text, txtType.Text, txtEmail.Text, ddlBranch.SelectedValue.ToString(), ddlArea.SelectedValue.ToString());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated UserMaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // The tree link is rewritten only when the chosen parent differs from the
                    // parentId the page was opened with.
                    if (prevParentId != ddlParent.SelectedValue.ToString().Trim())
                    {
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "before Updating OrgnisationTree", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        orgTree.UpdateOrganizationTree(ConfigurationSettings.AppSettings["ConnectionString"], userID, ddlParent.SelectedValue.ToString());
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated OrgnisationTree", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                    Session["ErrorPosition"] = "After update()";
                }
                else
                {
                    lblErrorMsg.Text = "A Customer/Supplier is already linked with this parent.";
                }

            }
            else
            {
                if (user == "" && supplier == "")
                {
                    Session["ErrorPosition"] = "Before Add()";
                    // The user row is added before the tree link because the link refers to newID.
                    orgTree.Add(ConfigurationSettings.AppSettings["ConnectionString"], newID, txtName.Text, txtAddress.Text, txtPin.Text, txtTelephone.Text, txtFax.Text, txtLogin.Text, txtPassword.Text, txtType.Text, txtEmail.Text, ddlBranch.SelectedValue.ToString(), loginStatus, ddlArea.SelectedValue.ToString());
                    orgTree.AddToOrganizationTree(ConfigurationSettings.AppSettings["ConnectionString"], newID, ddlParent.SelectedValue.ToString());
                    Session["ErrorPosition"] = "After Add()";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into UserMaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                else
                {
                    lblErrorMsg.Text = "A Customer/Supplier is already linked with this parent.";
                }
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged here; the page gives the user no message.
            exp.WriteToLog("AddNewUser.aspx.cs:btnAdd_Click()", ex.ToString());
        }
    }
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        // The script is written into the response, so the popup closes itself when the browser
        // renders it.
        string closeScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(closeScript);
    }

    private void GetScript(string contents)
    {
        // Opens the given address in a new 400 by 300 window; contents is placed directly inside a
        // quoted script string.
        String strScript = "<Script language=javascript>mywin=window.open('','_blank','status=no" + ""
                + ",scrollbars=1,width=400,height=300,left=250,top=125');"
                + "mywin.location.href='" + contents + "';mywin.focus();</script>";
        Response.Write(strScript);
    }

    private void btnAddArea_Click(object sender, System.EventArgs e)
    {
        // Opens the area form with Group=AREA and an empty ID.
        String strQuery = "AddNewArea.aspx?Group=AREA&ID=";
        GetScript(strQuery);
    }
    protected void btnCancel_Click1(object sender, EventArgs e)
    {

    }
}
