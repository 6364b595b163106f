/*
 * Builds a filterable retail customer master listing. Page_Load checks the user's right to this
 * page against CONTROLMASTER and CONTROLACCESSRIGHTS; on denial it redirects and sets
 * isAccessDenied, which every event handler checks before doing anything. On first load it fills
 * the filter dropdowns and stores an empty criteria table in Session["grpList"], which the add and
 * remove buttons keep in step with lstCriteria. btnGo_Click turns the dropdowns, area, firm, dates
 * and that table into arguments for prRetailMasterListing, renames the result columns and saves
 * the DataSet in Session["IndentReport"]. Paging, text export and Excel export all read that
 * session DataSet, so a report must be run first.
 */
using System;
using System.Data;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Smile.net;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

/// <summary>
/// Each request gets a new instance, so the fields below start fresh every time. Anything that must
/// survive between postbacks is kept in Session instead: the criteria table, the result DataSet and
/// the creation-date list.
/// </summary>
public class RetailMasterListingReport : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected UserControl_RedirectToLogin ucId;
    protected ScriptManager ScriptManager1;
    protected Label lblUser;
    protected DropDownList ddUser;
    protected LinkButton MyLnkButton;
    protected TextBox txtAreaName;
    protected TextBox txtAreaID;
    protected Label lblCriteria;
    protected DropDownList ddlCriteria;
    protected Label lblDistributor;
    protected DropDownList ddDistributor;
    protected Label lblFirmName;
    protected DropDownList ddlFirmList;
    protected Label lblValue;
    protected DropDownList ddlValue;
    protected Label lblFromDate;
    protected TextBox txtFromDt;
    protected AjaxControlToolkit.CalendarExtender CE1;
    protected Label lblToDate;
    protected TextBox txtToDt;
    protected AjaxControlToolkit.CalendarExtender CE2;
    protected Label Label2;
    protected ListBox lstCriteria;
    protected Button btnAddCriteria;
    protected Button btnRemoveCriteria;
    protected Label lblCreationDate;
    protected DropDownList ddlCreationDate;
    protected Label Label1;
    protected DropDownList ddlStatus;
    protected CheckBox ChkAllDates;
    protected CheckBox chkSuperUser;
    protected Label lblRecentCriteria;
    protected Label lblErrorMsg;
    protected Button btnText;
    protected Button btnGo;
    protected Button btnReset;
    protected Button btnExcel;
    protected DataGrid dgRetailMaster;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected HtmlForm Form1;

    /// <summary>
    /// Receives the procedure's result in btnGo_Click; after column renaming this is the object
    /// stored as Session["IndentReport"].
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Criteria list loaded on first load; it is also copied to Session["dtCra"].
    /// </summary>
    DataTable dtCr = new DataTable();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Shared connection whose connection string is set in Page_Load and btnGo_Click.
    /// ddlCriteria_SelectedIndexChanged replaces it with a new one for the creation-date query.
    /// Whichever handler opens it also closes it.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();
    /// <summary>
    /// Created in Page_Load for the access check and reused by btnExcel_Click to read the
    /// USEEXCELOBJECT setting; it is closed again after each use.
    /// </summary>
    OdbcConnection con;
    /// <summary>
    /// Read once per page instance; true sends failed page loads to DefaultOkta.aspx instead of
    /// DynamicLogin.html.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Oldds and PageCount only carry values between Session reads inside the navigator handlers,
    /// to compute Session["Pages"].
    /// </summary>
    private int Oldds;
    private int PageCount;
    
    string strConn;
    string CompName, strAreaId, strLoginId;
    /// <summary>
    /// Non-empty only while Page_Load replays a recent report. btnGo_Click then runs
    /// prRetailMasterListing with this stored argument text instead of building new arguments.
    /// </summary>
    string RecentReportParameter = "";
    string cname;
    /// <summary>
    /// Number of result columns, set in btnGo_Click before the renaming loop.
    /// </summary>
    int Colno;    
    
    /// <summary>
    /// Working copy of the criteria table; handlers reload it from Session["grpList"] before
    /// changing it and write it back afterwards.
    /// </summary>
    DataTable dataTable = new DataTable();
    OdbcCommand cm, cmdUrl;
    /// <summary>
    /// Used for the creation-date lookup in ddlCriteria_SelectedIndexChanged. btnGo_Click replaces
    /// it with a fresh command for the report call, so parameters from one use never carry into the
    /// other.
    /// </summary>
    OdbcCommand cmd = new OdbcCommand();

    /// <summary>
    /// Runs in the user control's Init event, which comes before Page_Load and its access check.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    /// <summary>
    /// Set only when Page_Load redirects to Menu.aspx. Response.Redirect with false does not end
    /// the request, so postback event handlers still run after Page_Load; each of them returns at
    /// once when this flag is set.
    /// </summary>
    private bool isAccessDenied;
    /// <summary>
    /// Runs on every request. It first does the access check, then the button and paging setup that
    /// every response needs. Only on the first request does it fill the dropdowns and the criteria
    /// table and optionally replay a recent report.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            this.con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // Every slash is removed to form the key matched against CONTROLMASTER.Url. For
            // example, a FilePath of /RetailMasterListingReport.aspx becomes
            // RetailMasterListingReport.aspx, and /app/X.aspx becomes appX.aspx.
            string str = HttpContext.Current.Request.FilePath;
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            string injectStr;           
            
            // Returns a row only when the user in Session["LoginId"] has an access-right row for
            // the first control whose Url matches this page. ODBC binds the ? markers by position,
            // so UserId must be added before Url.
            injectStr = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

            cm = new OdbcCommand(injectStr, this.con);

            OdbcParameter param_UserId, param_Url;

            param_UserId = new OdbcParameter("UserId", OdbcType.VarChar);
            param_UserId.Value = (string)Session["LoginId"];
            cm.Parameters.Add(param_UserId);

            param_Url = new OdbcParameter("Url", OdbcType.VarChar);
            param_Url.Value = str.Replace("/", "");
            cm.Parameters.Add(param_Url);

            // Tells apart pages that are not registered in CONTROLMASTER at all from pages the
            // user may not open.
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", this.con);                        

            OdbcParameter param_UrlNull;

            param_UrlNull = new OdbcParameter("Url", OdbcType.VarChar);
            param_UrlNull.Value = str.Replace("/", "");

            cmdUrl.Parameters.Add(param_UrlNull);            

            // Access is refused only when the page is registered and the user has no right to it.
            // ExecuteScalar returns null for an empty result, so a page with no CONTROLMASTER row
            // is open to every user who reaches it.
            if ((cm.ExecuteScalar() == null) && (cmdUrl.ExecuteScalar() != null))
            {
                // CompleteRequest skips the later pipeline stages, but the page's own event
                // processing still continues. That is why isAccessDenied is set, and why the
                // return here leaves only Page_Load.
                this.Response.Redirect("Menu.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                this.con.Close();
                return;
            }
            this.con.Close();
            this.exp.WriteToLog("RetailMasterListingReport.aspx.cs :Page Load ", "");
        }
        catch (Exception exception)
        {
            // Any failure in the access check, such as the connection not opening, sends the user
            // to the login page chosen by the IsOktaLogin setting.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            this.exp.WriteToLog("RetailMasterListingReport.aspx.cs :Page Load ", exception.ToString());
        }

        // Disabling the button in the browser stops double submits. A disabled button posts
        // nothing itself, so the generated postback call is appended to raise the server Click
        // anyway.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());

        // Set as an HTML attribute, so the browser blocks typing while the value still posts back.
        // btnGo_Click and btnExcel_Click show this text next to the area label.
        txtAreaName.Attributes.Add("readonly", "readonly");

        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        // Session["RowCount"] sets the rows per grid page, and a missing value converts to 0. For
        // example, 25 gives pages of 25 rows, while 0 or no value shows all rows on one page.
        int rowNos = Convert.ToInt32(Session["RowCount"]);

        if (rowNos > 0)
        {
            dgRetailMaster.AllowPaging = true;
            dgRetailMaster.PageSize = rowNos;
        }
        else
        {
            dgRetailMaster.AllowPaging = false;
        }

        if (!Page.IsPostBack)
        {
            // Empty criteria table with one row per chosen filter value: GroupId is the
            // criterion's control id, Name is the list-box text and ID is the value's id. Name is
            // the primary key, so btnRemoveCriteria_Click can find a row from the list text and
            // the same text cannot be added twice.
            dataTable.Columns.Add("GroupId", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("ID", typeof(string));
            dataTable.PrimaryKey = new DataColumn[1] { dataTable.Columns[1] };
            Session["grpList"] = dataTable;

            // The labels are set before fillCombo because fillCombo derives each dropdown's
            // placeholder text from these labels.
            MyLnkButton.Text = objGen.getLabelName("AREA");
            lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
            lblUser.Text = objGen.getLabelName("SALESMAN");

            // The navigators stay hidden until btnGo_Click returns rows.
            navigatorSetting(false);
            Session["ErrorLocation"] = "Error in RetailMasterListingReport.aspx.cs :Page_Load()";
            try
            {                
                conn.ConnectionString = strConn;
                // Lists the report criteria that apply to customers. Area is left out because it
                // is chosen through txtAreaID and txtAreaName and passed as its own argument.
                string itemCriteria = "select ControlName,ControlId from reportcontrolmaster,GROUPAPPLICABILITY where ControlId=GroupId and Applicable = 'Customer' and GroupId != 'Area'";
          
                DataSet dsCriteria = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", itemCriteria);
                dtCr = dsCriteria.Tables["Criteria"] as DataTable;
                Session["dtCra"] = dtCr;
                ddlCriteria.DataSource = dtCr;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "ControlId";
                ddlCriteria.DataBind();
                // Placeholder items at index 0; the value list is reloaded whenever a criterion is
                // picked.
                ddlCriteria.Items.Insert(0, "Select Filter");
                ddlValue.Items.Insert(0, "Select Value");
                fillCombo();
            }
            catch (OdbcException oe)
            {
                exp.WriteToLog("RetailMasterListingReport.aspx.cs :Page_Load()", oe.ToString());
            }
            finally
            {
                conn.Close();
            }
            // DisplayRecent replays a stored run, and the text after the last underscore is the
            // recent-report id, so A_B_17 looks up 17. A value with no underscore is used whole,
            // because LastIndexOf gives -1 and -1 + 1 is 0.
            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    OdbcDataReader dr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last row's criteria and parameter text win.
                    while (dr.Read())
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                    }
                    dr.Close();
                    // Called with RecentReportParameter set, so btnGo_Click executes the stored
                    // argument text rather than reading the just-filled controls. The field is
                    // cleared afterwards so nothing else in this request treats the run as a
                    // replay.
                    btnGo_Click(sender, e);
                }
                RecentReportParameter = "";
            }
        }
    }

    /// <summary>
    /// Reloads ddlValue with the choices for the picked criterion, and the upper-cased control id
    /// decides which query runs. An id with no branch here, or the placeholder, leaves just the
    /// Select Value item.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            ddlValue.Items.Clear();
            ddlValue.Items.Insert(0, "Select Value");
            ddlValue.SelectedIndex = 0;
            // New connection used only by the creation-date branch; the other branches query
            // through objGen or their own connection.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);          
            Session["ErrorLocation"] = "Error in RetailMasterListingReport.aspx.cs :ddlCriteria_SelectedIndexChanged()";

            ddlCriteria.SelectedValue.ToString();
            Session["ErrorPosition"] = "Before Session[table]";            

            ddlCriteria.SelectedValue.ToString();            
            if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CUSTOMERCLASS")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerClass as Name,CustomerClassId as id from PCUSTOMER ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CUSTOMERCLASS2")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerClass2 as Name,CustomerClass2Id as id from PCUSTOMER ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CUSTOMERGROUP")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT CUSTOMERGROUP AS NAME, CUSTOMERGROUPID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "LICENCETYPE")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct licencetype as Name,licencetypeid as id from PCUSTOMER ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "OCTROIZONE")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT OCTROIZONE AS NAME, OCTROIZONEID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "BRANCH")
            {
                // Branches are limited to customers whose area's parent list contains the user's
                // mapped area id, a substring match through LIKE. The single ? is bound by
                // position to Session["UserId"]; a missing session value throws on ToString and is
                // caught below.
                string query = @"SELECT DISTINCT p.Branch AS Name, p.BranchId AS Id FROM PCUSTOMER p INNER JOIN UserAreaMapping uam ON uam.UserId = ? INNER JOIN AreaParentList apl ON apl.AreaId = p.AreaId 
                      WHERE apl.AreaParentId LIKE '%' + uam.UserAreaId + '%'
                      ORDER BY p.Branch;";

                // Use the ConnectionString from Web.config
                using (var connection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    using (var command = new OdbcCommand(query, connection))
                    {
                        OdbcParameterCollection param = command.Parameters;
                        OdbcParameter userId = new OdbcParameter("?", OdbcType.VarChar);
                        userId.Value = Session["UserId"].ToString();
                        param.Add(userId);
                        // A CommandTimeout of 0 lets the query run without a time limit.
                        command.CommandTimeout = 0;

                        using (var adapter = new OdbcDataAdapter(command))
                        {
                            var dataSet = new DataSet();
                            adapter.Fill(dataSet);
                            ddlValue.DataTextField = "Name";
                            ddlValue.DataValueField = "Id";
                            ddlValue.DataSource = dataSet;
                            ddlValue.DataBind();
                        }
                    }
                }
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CUSTOMERSEGMENT")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT CUSTOMERSEGMENT AS NAME, CUSTOMERSEGMENTID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CUSTOMERSUBSEGMENT")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT CUSTOMERSUBSEGMENT AS NAME, CUSTOMERSUBSEGMENTID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CREATIONDATE")
            {
                DataSet set = new DataSet();
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                // Only the creation dates of customers returned by fnGetCustomersOnly for the
                // user; the date serves as both text and value.
                string sql = "select distinct CreationDate  as Name,CreationDate as id from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly(?) ) order by CreationDate";
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["UserId"].ToString();
                cmd.Connection = conn;
                cmd.CommandText = sql;
                cmd.CommandTimeout = 0;
                OdbcDataAdapter adapter = new OdbcDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.Fill(set);
                // Kept in Session so btnReset_Click can reuse the date list without querying
                // again.
                Session["CurrentDateDS"] = set;
                ddlValue.DataSource = set.Tables[0];
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            // Compared without ToUpper, so only the exact id DEFAULTDISTRIBUTOR adds a blank
            // choice at index 0, on top of whatever list is present.
            if (ddlCriteria.SelectedValue.ToString() == "DEFAULTDISTRIBUTOR")
            {
                ddlValue.Items.Insert(0, " ");
            }
        }
        catch (Exception exception)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :ddlCriteria_SelectedIndexChanged()", exception.ToString());
        }
    }

    /// <summary>
    /// Adds the picked criterion and value as one entry to lstCriteria and as a matching row to the
    /// session criteria table, so the list box and the table stay in step.
    /// </summary>
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            dataTable = new DataTable();
            dataTable = (DataTable)Session["grpList"];
            // The entry text is the criterion text, a colon, two spaces and the value text. An
            // identical entry is skipped, which also keeps the Name primary key from rejecting the
            // new row.
            if ((lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null) && (ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value"))
            {
                lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);
                DataRow dr = dataTable.NewRow();
                // btnGo_Click groups rows by GroupID to pick the PCustomer column and puts the id
                // into the filter list. Name always contains a colon, which btnGo_Click relies on
                // when it cuts off the criterion text.
                dr["GroupID"] = ddlCriteria.SelectedValue.ToString();
                dr["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                dr["id"] = ddlValue.SelectedValue.ToString();
                dataTable.Rows.Add(dr);
                Session["grpList"] = dataTable;
            }
        }
        catch (Exception e1)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnAddCriteria_Click()", e1.ToString());
        }
    }

    /// <summary>
    /// Removes the selected entry from both the list box and the session table. Rows.Find works
    /// because the table's primary key is the Name column, which holds the same text. With nothing
    /// selected it does nothing.
    /// </summary>
    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        if (lstCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];
            DataRow row = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
            if (row != null)
            {
                dataTable.Rows.Remove(row);
                Session["grpList"] = dataTable;
            }
            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }
    }

    /// <summary>
    /// Writes the current report from Session["IndentReport"] to a file under ManualExcelsheet and
    /// opens it in a popup; the FileExtension and USEEXCELOBJECT settings choose the format. Only
    /// OdbcException is caught here, so other failures propagate.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        Session["ErrorLocation"] = "Error in RetailMasterListingReport.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        bool IsExcel = false;

        string fileName = string.Empty;
        string filePath = string.Empty;
        string finalFilePath = string.Empty;
        string html = string.Empty;

        try
        {
            // CompName starts null on each request, and null joined with a string gives just the
            // string. With no salesman picked it begins with Session["UserName"]; each chosen
            // distributor, area and firm then adds a comma, its label and its value.
            if (ddUser.SelectedIndex > 0)
            {
                CompName = CompName + " " + lblUser.Text + " " + ddUser.SelectedItem.ToString();
            }
            else
            {
                CompName = CompName + Session["UserName"];
            }

            if (ddDistributor.SelectedIndex > 0)
            {
                CompName = CompName + ", " + lblDistributor.Text + " " + ddDistributor.SelectedItem.ToString();
            }
            if (txtAreaID.Text != "")
            {
                CompName = CompName + ", " + MyLnkButton.Text + " " + txtAreaName.Text;
            }
            if (ddlFirmList.SelectedIndex > 0)
            {
                CompName = CompName + ", " + lblFirmName.Text + " " + ddlFirmList.SelectedItem.ToString();
            }
          
            Export oExport = new Export();
            // The name stamp has a four-digit year, a three-letter month name, the day, the hour
            // on a 12-hour clock, minutes and seconds. Re-parsing DateTime.Now's text drops the
            // fraction of a second.
            string FileName = (string)Session["UserName"] + "_RetailMasterListing_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

            fileName = FileName + ".xls";
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", con);
            // The setting text must parse as a boolean such as True or False. If no row exists,
            // ExecuteScalar returns null and ToString then throws.
            IsExcel = Convert.ToBoolean(cmd.ExecuteScalar().ToString());
            con.Close();

            string Filename = "RetailMasterListing";
            // A non-empty FileExtension replaces the default .xls, so a setting of xlsx turns the
            // name into FileName.xlsx. The same setting also decides the branch below.
            string strFileExtension = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");

            if (!string.IsNullOrEmpty(strFileExtension))
            {
                fileName = FileName + "." + strFileExtension;
            }

            String strFolderPath = Server.MapPath("~/ManualExcelsheet");
            filePath = System.IO.Path.Combine(strFolderPath, fileName);

            // An older file of the same name is removed first, because the HTML branch writes
            // through AppendText, which would otherwise add to the old contents.
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            // Relative URL of the file for the browser popup; filePath is the physical path on the
            // server.
            finalFilePath = "ManualExcelsheet/" + fileName;
            oExport.WriteToLog(" Test.aspx.cs :btnExcel_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            oExport.WriteToLog("Info - RetailMasterListingReport.aspx.cs :btnExcel_Click()", "Value of IsExcel = " + IsExcel);

            // The Excel automation builder needs both an xlsx extension (any case) and
            // USEEXCELOBJECT true. Every other combination writes the HTML export, and IsExcel
            // then decides whether Excel converts that file in place.
            if (!string.IsNullOrEmpty(strFileExtension) && strFileExtension.ToLower() == "xlsx" && IsExcel != false)
            {
                // Receives the relative URL as its file name argument and opens the popup itself,
                // so this branch registers no script here.
                GenerateExcelUsingExcelObject((DataSet)Session["IndentReport"], filePath, finalFilePath, (string)Session["CompName"], Filename, "", "", (string)Session["criteriaClause"], true, true, string.Empty);
            }
            else
            {
                StringWriter stw = new StringWriter();
                HtmlTextWriter htextw = new HtmlTextWriter(stw);

                // The HTML export uses the CompName built above, while the automation branch takes
                // Session["CompName"] instead.
                html = oExport.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], Filename, CompName, "", "", (DataSet)Session["IndentReport"], true, true);

                // AppendText creates the file when it does not exist; closing the writer flushes
                // it before Excel may open it.
                StreamWriter writer = System.IO.File.AppendText(filePath);

                writer.WriteLine(html);
                writer.Close();

                if (IsExcel)
                {
                    SaveAsExcel(filePath);
                    oExport.WriteToLog("Info - RetailMasterListingReport.aspx.cs :btnExcel_Click()", "After Save as excel -" + filePath);
                }

                // The popup script is registered under the key clientScript, the same key
                // GenerateExcelUsingExcelObject uses, so only one such script is added per
                // response.
                string sJavaSc = "<script language=JavaScript>window.open('" + finalFilePath + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sJavaSc);
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Opens an existing file in a server-side Excel instance and saves it back to the same path in
    /// the classic workbook format. It then closes Excel and releases the COM objects so the
    /// process can exit.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        Excel.Application excel = null;
        Excel.Workbook wb = null;
        try
        {
            excel = new Excel.ApplicationClass();
            excel.SheetsInNewWorkbook = 1;
            wb = excel.Workbooks.Open(strFilePath);
            // Alerts are turned off before SaveAs, because overwriting the same path would
            // otherwise raise a prompt that no one can answer on the server.
            excel.DisplayAlerts = false;
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            // The arguments after the format mean: no password values, no read-only
            // recommendation, no backup copy, access mode unchanged, and conflicts resolved in
            // favour of this session.
            wb.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges);
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", " After Excel Saving");
            excel.DisplayAlerts = true;
            // Close with true saves once more to the same path before the workbook collection and
            // the application are shut down.
            wb.Close(true, strFilePath);
            excel.Workbooks.Close();
            excel.Quit();
            // Releasing both runtime callable wrappers lets the Excel process end instead of
            // lingering after the request.
            Marshal.ReleaseComObject(wb);
            Marshal.ReleaseComObject(excel);
            excel = null;
        }
        catch (Exception exp1)
        {
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + exp1.StackTrace.ToString());
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + exp1.Message.ToString());
            // On failure Excel is still told to quit, ignoring any error from that call, and both
            // objects go through releaseObject; wb may still be null if Open failed.
            if (excel != null)
            {
                try { excel.Quit(); } catch (Exception) { }
                releaseObject(wb);
                releaseObject(excel);
            }
        }
    }

    /// <summary>
    /// Sends the current report as a text attachment instead of rendering the page. The file name
    /// uses Session["UserId"] plus the same time stamp format as the Excel export.
    /// </summary>
    protected void btnText_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        Session["ErrorLocation"] = "Error in RetailMasterListingReport.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            Export oExport = new Export();
            // Clearing the buffer first keeps page markup out of the download.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + Session["UserId"] + "_RetailMasterListing_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            Session["ErrorPosition"] = "Before Export_To_Text()";

            string html = "";
            html = oExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], "Retail Master Listing", "", "", "", (DataSet)Session["IndentReport"], true, true);

            Response.Write(html);
            // Response.End stops the rest of the page from running, so nothing is rendered after
            // the text.
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnText_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Rebinds from the stored result, so paging never reruns the procedure; without a stored
    /// DataSet the grid binds to nothing.
    /// </summary>
    private void BindGrid()
    {
        dgRetailMaster.DataSource = (DataSet)Session["IndentReport"];
        dgRetailMaster.DataBind();
    }

    protected override void OnInit(EventArgs e)
    {
        // The navigator handlers are wired here so they are attached before postback events are
        // raised.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
    }

    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// The cast needs CommandArgument to hold a boxed int page index; a string argument would throw
    /// InvalidCastException.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        dgRetailMaster.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();

        // Session["Pages"] is the page count times the rows on the current page. Five pages
        // showing 20 rows gives 100, while the same five pages viewed on a last page of 7 rows
        // gives 35.
        Session["PgIndex"] = dgRetailMaster.CurrentPageIndex;
        Session["PgCount"] = dgRetailMaster.PageCount;
        Session["OldDataSet"] = dgRetailMaster.Items.Count;

        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, raised by the center navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        dgRetailMaster.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();
        Session["PgIndex"] = dgRetailMaster.CurrentPageIndex;
        Session["PgCount"] = dgRetailMaster.PageCount;
        Session["OldDataSet"] = dgRetailMaster.Items.Count;

        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, raised by the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        dgRetailMaster.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["PgIndex"] = dgRetailMaster.CurrentPageIndex;
        Session["PgCount"] = dgRetailMaster.PageCount;
        Session["OldDataSet"] = dgRetailMaster.Items.Count;

        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Opens the add-favourite page in a new window with this report's fixed ControlId, an empty
    /// selection wrapped in single quotes and a fixed report heading. Before that it blanks the
    /// session keys strSql and selection plus the user id.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string ControlId = "506";
        string Param="";
        string Param1 = "";
        Param = "";
        Param1 = "WISE: CRITERIA:";
        Session["strSql"] = "";
        Session["selection" + (string)Session["UserId"]] = "";
        string Title = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=Retail Master Listing&selection='" + Param + "'&ReportHead=" + Param1 + "&ID=" + (string)Session["UserId"];
        string Script = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + Title + "\";mywin.focus();</script>";
        // Response.Write puts the script ahead of the page markup in the response.
        Response.Write(Script);
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a T-SQL string literal: a'b becomes a''b.
    /// Null stays null, and appending null to a string adds nothing, which gives an empty literal.
    /// </summary>
    private static string EscapeSqlValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Doubles double quotes for values placed inside the double-quoted lists of the customer
    /// filter, so a"b becomes a""b. Null stays null.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        return value == null ? null : value.Replace("\"", "\"\"");
    }

    // This Procedure populated all the Combo boxes with default values
    private void fillCombo()
    {
        // One batch keeps the temporary table on the same connection for create, fill, select and
        // drop; the leading drop clears a table left on a reused connection. The procedure's rows
        // fill #UserIdsOfRML, and only USERMASTER rows of type 2 among them are listed.
        string injectStr;

        injectStr = "IF OBJECT_ID('tempdb..#UserIdsOfRML') IS NOT NULL " +
                             "Drop TABLE #UserIdsOfRML " +
                          "" +
                            "CREATE TABLE #UserIdsOfRML " +
                            "( " +
                               "UserCode varchar(15) " +
                            ") ";

        injectStr = injectStr + " Insert into #UserIdsOfRML exec prGetUserChildrenOnly '" + EscapeSqlValue(strLoginId) + "' ";        
        injectStr +="select USERMASTER.NAME, USERMASTER.ID from usermaster,#UserIdsOfRML where type='2' And usermaster.id = #UserIdsOfRML.UserCode order by USERMASTER.NAME ";

        injectStr += "IF OBJECT_ID('tempdb..#UserIdsOfRML') IS NOT NULL " +
                             "Drop TABLE #UserIdsOfRML ";
                
        ddUser.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], injectStr);
        ddUser.DataTextField = "NAME";
        ddUser.DataValueField = "ID";
        ddUser.DataBind();
        // The placeholder is Select plus the label minus its last two characters, so a label of
        // Salesman : gives Select Salesman. A label shorter than two characters would make
        // Substring throw.
        ddUser.Items.Insert(0, "Select " + lblUser.Text.Substring(0, lblUser.Text.Length - 2));

        ddDistributor.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTRIBUTOR AS NAME, DISTRIBUTORID AS ID FROM PDistributor ORDER BY DISTRIBUTOR");
        ddDistributor.DataTextField = "Name";
        ddDistributor.DataValueField = "id";
        ddDistributor.DataBind();
        ddDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

        ddlFirmList.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct Name,id from GroupFirmMaster ORDER BY NAME");
        ddlFirmList.DataTextField = "Name";
        ddlFirmList.DataValueField = "id";
        ddlFirmList.DataBind();
        ddlFirmList.Items.Insert(0, "Select " + lblFirmName.Text.Substring(0, lblFirmName.Text.Length - 2));

        // Filter the Dates based on User Childs
        string allusers = "SELECT DISTINCT p.CreationDate AS Name\r\n                 FROM Pcustomer p\r\n                 INNER JOIN fnGetCustomersOnly(?) f ON p.CustomerId = f.CustomerId\r\n                 ORDER BY p.CreationDate";

        // Creation dates of the customers visible to Session["UserId"], used as both text and
        // value; the ? is bound by position.
        using (OdbcConnection objConn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
        {
            using (OdbcCommand objCmd = new OdbcCommand(allusers, objConn))
            {
                OdbcParameterCollection param = objCmd.Parameters;
                OdbcParameter userId = new OdbcParameter("?", OdbcType.VarChar);
                userId.Value = Session["UserId"].ToString();
                param.Add(userId);
                objCmd.CommandTimeout = 0;

                using (OdbcDataAdapter da = new OdbcDataAdapter(objCmd))
                {
                    DataSet set5 = new DataSet();
                    da.Fill(set5);
                    // Same session key as the creation-date criterion branch, so btnReset_Click
                    // reuses whichever list was loaded last.
                    Session["CurrentDateDS"] = set5;
                    ddlCreationDate.DataSource = set5.Tables[0];
                    ddlCreationDate.DataTextField = "Name";
                    ddlCreationDate.DataValueField = "Name";
                    ddlCreationDate.DataBind();
                    ddlCreationDate.Items.Insert(0, "Select Create Date");
                    if (objConn.State == ConnectionState.Open)
                    {
                        objConn.Close();
                    }
                }
            }
        }
    }

    // This Procedure Call the Sp based on the Selected Criteria
    protected void btnGo_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // sqlStr collects seven positional literals for prRetailMasterListing in this order: user,
        // distributor, area, firm, creation date, from date, to date. With no choices and login id
        // L1 it ends as 'L1', '', '', '',  ''  ,'' ,'' and the three named parameters are added
        // later.
        string sqlStr = "";
        // Parameters is the readable criteria text saved with the recent report; it names only the
        // filters the user actually chose.
        string Parameters = "";
        // A new run always starts the grid at page one.
        Session["PgIndex"] = 0;
        
        string procedure = string.Empty;

        try
        {
            lblErrorMsg.Visible = false;
            lblErrorMsg.Text = "";
            // The grid is emptied first, so an empty or failed run does not leave old rows on
            // screen.
            dgRetailMaster.DataSource = null;
            dgRetailMaster.DataBind();

            if (ddUser.SelectedIndex > 0)
            {
                sqlStr = sqlStr + "'" + EscapeSqlValue(ddUser.SelectedValue.ToString()) + "', ";
                Parameters = Parameters + "USER:" + ddUser.SelectedItem.ToString() + ", ";
            }
            else
            {
                // With no salesman picked, the logged-in user's id is passed instead of an empty
                // value.
                sqlStr = sqlStr + "'" + EscapeSqlValue(strLoginId) + "', ";
            }

            if (ddDistributor.SelectedIndex > 0)
            {
                sqlStr = sqlStr + "'" + EscapeSqlValue(ddDistributor.SelectedValue.ToString()) + "', ";
                Parameters = Parameters + "DISTRIBUTOR:" + ddDistributor.SelectedItem.ToString() + ", ";
            }
            else
            {
                sqlStr = sqlStr + "'', ";
            }
            if (txtAreaID.Text != "")
            {
                sqlStr = sqlStr + "'" + EscapeSqlValue(txtAreaID.Text) + "', ";
                Parameters = Parameters + "AREA:" + txtAreaName.Text + ", ";
            }
            else
            {
                sqlStr = sqlStr + "'', ";
            }

            DataRow[] dr = null;
            string itemName = String.Empty;
            string itemNames = String.Empty;
            string branchNames = String.Empty;
            string customerGroupNames = String.Empty;
            string licenceTypeNames = String.Empty;
            string customerClassNames = String.Empty;
            string customerSegmentNames = String.Empty;
            string customerSubSegmentNames = String.Empty;
            string groupIds = String.Empty;
            string wc = String.Empty;

            int check;
            int mitemrul, mstartIndex, mlenItemName;

            // groupTable keeps every criterion row, while dataTable is reduced to the distinct
            // GroupID values sorted ascending, so the loop below handles each criterion type once.
            // If the session table is gone, dr stays null and the loop throws, which the catch
            // logs.
            DataTable groupTable = ((DataTable)Session["grpList"]);

            dataTable = (DataTable)Session["grpList"];
            if (dataTable != null)
            {
                dataTable = dataTable.DefaultView.ToTable(true, "GroupID");
                dr = dataTable.Select(null, "GroupID ASC");
            }

            for (int i = 0; i <= dr.GetUpperBound(0); i++)
            {
                Session["ErrorPosition"] = "Before BRANCH";
                // Each block pulls all rows of one criterion type, quotes each value id and
                // appends one IN condition to wc. Two branch values B1 and B2 plus one class C1
                // give  and PCustomer.BRANCHID in ("B1", "B2") and PCustomer.CUSTOMERCLASSID in
                // ("C1"). Types without a block here add nothing.
                if (dr[i][0].ToString() == "BRANCH")
                {
                    itemNames = "";
                    DataRow[] dr1 = groupTable.Select("GroupID = 'BRANCH'", "Name ASC");
                    for (mitemrul = 0; mitemrul <= dr1.GetUpperBound(0); mitemrul++)
                    {
                        itemName = dr1[mitemrul][1].ToString();
                        // The text before the first colon is the criterion name. Name always has a
                        // colon because btnAddCriteria_Click builds it that way; without one,
                        // Substring would get -1 and throw.
                        mstartIndex = itemName.IndexOf(":");
                        itemName = itemName.Substring(0, mstartIndex);
                        itemNames += "\"" + EscapeFilterValue(dr1[mitemrul][2].ToString()) + "\", ";
                        check = groupIds.IndexOf("BRANCH");
                        if (check != 0)
                        {
                            groupIds = groupIds + "\"" + dr1[mitemrul][0].ToString() + "\", ";
                        }
                        mlenItemName = branchNames.IndexOf(itemName + ": ");
                        if (mlenItemName != 0)
                        {
                            branchNames = branchNames + dr1[mitemrul][1].ToString() + ", ";
                        }
                        else
                        {
                            branchNames = branchNames + dr1[mitemrul][1].ToString().Replace(itemName + ": ", "") + ", ";
                        }
                    }
                    // Removing the last two characters drops the trailing comma and space of the
                    // id list.
                    wc = wc + " and PCustomer.BRANCHID in (" + itemNames.Substring(0, itemNames.ToString().Length - 2) + ")";
                }

                Session["ErrorPosition"] = "Before CUSTOMERGROUP";
                if (dr[i][0].ToString() == "CUSTOMERGROUP")
                {
                    itemNames = "";
                    DataRow[] dr1 = groupTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");
                    for (mitemrul = 0; mitemrul <= dr1.GetUpperBound(0); mitemrul++)
                    {
                        itemName = dr1[mitemrul][1].ToString();
                        mstartIndex = itemName.IndexOf(":");
                        itemName = itemName.Substring(0, mstartIndex);
                        itemNames += "\"" + EscapeFilterValue(dr1[mitemrul][2].ToString()) + "\", ";
                        check = groupIds.IndexOf("CUSTOMERGROUP");
                        if (check != 0)
                        {
                            groupIds = groupIds + "\"" + dr1[mitemrul][0].ToString() + "\", ";
                        }
                        mlenItemName = customerGroupNames.IndexOf(itemName + ": ");
                        if (mlenItemName != 0)
                        {
                            customerGroupNames = customerGroupNames + dr1[mitemrul][1].ToString() + ", ";
                        }
                        else
                        {
                            customerGroupNames = customerGroupNames + dr1[mitemrul][1].ToString().Replace(itemName + ": ", "") + ", ";
                        }
                    }
                    wc = wc + " and PCustomer.CUSTOMERGROUPID in (" + itemNames.Substring(0, itemNames.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before LICENCETYPE";
                if (dr[i][0].ToString() == "LICENCETYPE")
                {
                    itemNames = "";
                    DataRow[] drlt = groupTable.Select("GroupID = 'LICENCETYPE'", "Name ASC");
                    for (mitemrul = 0; mitemrul <= drlt.GetUpperBound(0); mitemrul++)
                    {
                        itemName = drlt[mitemrul][1].ToString();
                        mstartIndex = itemName.IndexOf(":");
                        itemName = itemName.Substring(0, mstartIndex);
                        itemNames += "\"" + EscapeFilterValue(drlt[mitemrul][2].ToString()) + "\", ";
                        check = groupIds.IndexOf("LICENCETYPE");
                        if (check != 0)
                        {
                            groupIds = groupIds + "\"" + drlt[mitemrul][0].ToString() + "\", ";
                        }
                        mlenItemName = licenceTypeNames.IndexOf(itemName + ": ");
                        if (mlenItemName != 0)
                        {
                            licenceTypeNames = licenceTypeNames + drlt[mitemrul][1].ToString() + ", ";
                        }
                        else
                        {
                            licenceTypeNames = licenceTypeNames + drlt[mitemrul][1].ToString().Replace(itemName + ": ", "") + ", ";
                        }
                    }
                    wc = wc + " and PCustomer.LICENCETYPEID in (" + itemNames.Substring(0, itemNames.ToString().Length - 2) + ")";
                }

                Session["ErrorPosition"] = "Before CUSTOMERCLASS";
                if (dr[i][0].ToString() == "CUSTOMERCLASS")
                {
                    itemNames = "";
                    DataRow[] dr1 = groupTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");
                    for (mitemrul = 0; mitemrul <= dr1.GetUpperBound(0); mitemrul++)
                    {
                        itemName = dr1[mitemrul][1].ToString();
                        mstartIndex = itemName.IndexOf(":");
                        itemName = itemName.Substring(0, mstartIndex);
                        itemNames += "\"" + EscapeFilterValue(dr1[mitemrul][2].ToString()) + "\", ";
                        check = groupIds.IndexOf("CUSTOMERCLASS");
                        if (check != 0)
                        {
                            groupIds = groupIds + "\"" + dr1[mitemrul][0].ToString() + "\", ";
                        }
                        mlenItemName = customerClassNames.IndexOf(itemName + ": ");
                        if (mlenItemName != 0)
                        {
                            customerClassNames = customerClassNames + dr1[mitemrul][1].ToString() + ", ";
                        }
                        else
                        {
                            customerClassNames = customerClassNames + dr1[mitemrul][1].ToString().Replace(itemName + ": ", "") + ", ";
                        }
                    }
                    wc = wc + " and PCustomer.CUSTOMERCLASSID in (" + itemNames.Substring(0, itemNames.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
                if (dr[i][0].ToString() == "CUSTOMERSEGMENT")
                {
                    itemNames = "";
                    DataRow[] dr1 = groupTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC");
                    for (mitemrul = 0; mitemrul <= dr1.GetUpperBound(0); mitemrul++)
                    {
                        itemName = dr1[mitemrul][1].ToString();
                        mstartIndex = itemName.IndexOf(":");
                        itemName = itemName.Substring(0, mstartIndex);
                        itemNames += "\"" + EscapeFilterValue(dr1[mitemrul][2].ToString()) + "\", ";
                        check = groupIds.IndexOf("CUSTOMERSEGMENT");
                        if (check != 0)
                        {
                            groupIds = groupIds + "\"" + dr1[mitemrul][0].ToString() + "\", ";
                        }
                        mlenItemName = customerSegmentNames.IndexOf(itemName + ": ");
                        if (mlenItemName != 0)
                        {
                            customerSegmentNames = customerSegmentNames + dr1[mitemrul][1].ToString() + ", ";
                        }
                        else
                        {
                            customerSegmentNames = customerSegmentNames + dr1[mitemrul][1].ToString().Replace(itemName + ": ", "") + ", ";
                        }
                    }
                    wc = wc + " and PCustomer.CUSTOMERSEGMENTID in (" + itemNames.Substring(0, itemNames.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
                if (dr[i][0].ToString() == "CUSTOMERSUBSEGMENT")
                {
                    itemNames = "";
                    DataRow[] dr1 = groupTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC");
                    for (mitemrul = 0; mitemrul <= dr1.GetUpperBound(0); mitemrul++)
                    {
                        itemName = dr1[mitemrul][1].ToString();
                        mstartIndex = itemName.IndexOf(":");
                        itemName = itemName.Substring(0, mstartIndex);
                        itemNames += "\"" + EscapeFilterValue(dr1[mitemrul][2].ToString()) + "\", ";
                        check = groupIds.IndexOf("CUSTOMERSUBSEGMENT");
                        if (check != 0)
                        {
                            groupIds = groupIds + "\"" + dr1[mitemrul][0].ToString() + "\", ";
                        }
                        mlenItemName = customerSubSegmentNames.IndexOf(itemName + ": ");
                        if (mlenItemName != 0)
                        {
                            customerSubSegmentNames = customerSubSegmentNames + dr1[mitemrul][1].ToString() + ", ";
                        }
                        else
                        {
                            customerSubSegmentNames = customerSubSegmentNames + dr1[mitemrul][1].ToString().Replace(itemName + ": ", "") + ", ";
                        }
                    }
                    wc = wc + " and PCustomer.CUSTOMERSUBSEGMENTID in (" + itemNames.Substring(0, itemNames.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
                if (dr[i][0].ToString() == "CUSTOMERCLASS2")
                {
                    itemNames = "";
                    DataRow[] dr1 = groupTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");
                    for (mitemrul = 0; mitemrul <= dr1.GetUpperBound(0); mitemrul++)
                    {
                        itemName = dr1[mitemrul][1].ToString();
                        mstartIndex = itemName.IndexOf(":");
                        itemName = itemName.Substring(0, mstartIndex);
                        itemNames += "\"" + EscapeFilterValue(dr1[mitemrul][2].ToString()) + "\", ";
                        check = groupIds.IndexOf("CUSTOMERCLASS2");
                        if (check != 0)
                        {
                            groupIds = groupIds + "\"" + dr1[mitemrul][0].ToString() + "\", ";
                        }
                        mlenItemName = customerClassNames.IndexOf(itemName + ": ");
                        if (mlenItemName != 0)
                        {
                            customerClassNames = customerClassNames + dr1[mitemrul][1].ToString() + ", ";
                        }
                        else
                        {
                            customerClassNames = customerClassNames + dr1[mitemrul][1].ToString().Replace(itemName + ": ", "") + ", ";
                        }
                    }
                    wc = wc + " and PCustomer.CUSTOMERCLASS2ID in (" + itemNames.Substring(0, itemNames.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before OCTROIZONE";
                if (dr[i][0].ToString() == "OCTROIZONE")
                {
                    itemNames = "";
                    DataRow[] dr1 = groupTable.Select("GroupID = 'OCTROIZONE'", "Name ASC");
                    for (mitemrul = 0; mitemrul <= dr1.GetUpperBound(0); mitemrul++)
                    {
                        itemName = dr1[mitemrul][1].ToString();
                        mstartIndex = itemName.IndexOf(":");
                        itemName = itemName.Substring(0, mstartIndex);
                        itemNames += "\"" + EscapeFilterValue(dr1[mitemrul][2].ToString()) + "\", ";
                        check = groupIds.IndexOf("OCTROIZONE");
                        if (check != 0)
                        {
                            groupIds = groupIds + "\"" + dr1[mitemrul][0].ToString() + "\", ";
                        }
                        mlenItemName = customerGroupNames.IndexOf(itemName + ": ");
                        if (mlenItemName != 0)
                        {
                            customerGroupNames = customerGroupNames + dr1[mitemrul][1].ToString() + ", ";
                        }
                        else
                        {
                            customerGroupNames = customerGroupNames + dr1[mitemrul][1].ToString().Replace(itemName + ": ", "") + ", ";
                        }
                    }
                    wc = wc + " and PCustomer.OCTROIZONEID in (" + itemNames.Substring(0, itemNames.ToString().Length - 2) + ")";
                }
            }
           
            // The firm literal is added after the criteria loop but is still the fourth positional
            // argument, since the loop writes only wc.
            if (ddlFirmList.SelectedIndex > 0)
            {
                sqlStr = sqlStr + "'" + EscapeSqlValue(ddlFirmList.SelectedValue.ToString()) + "', ";
                Parameters = Parameters + "FIRM:" + ddlFirmList.SelectedItem.ToString() + ", ";
            }
            else
            {
                sqlStr = sqlStr + "'', ";
            }
            // The date arguments follow one rule across all four cases. A chosen creation date
            // wins and blanks both typed dates unless ChkAllDates is checked; when it is checked,
            // the creation-date list is ignored and whichever typed dates exist are passed. Typed
            // dates go through as the entered text.
            if (!String.IsNullOrEmpty(txtFromDt.Text) && !String.IsNullOrEmpty(txtToDt.Text))
            {
                if (ChkAllDates.Checked)
                {                    
                    sqlStr += "'',";
                    sqlStr = sqlStr + "'" + EscapeSqlValue(txtFromDt.Text) + "' ,";
                    sqlStr = sqlStr + "'" + EscapeSqlValue(txtToDt.Text) + "' ";
                    
                    Parameters = Parameters + "FromDate:" + txtFromDt.Text + ", ";
                    Parameters = Parameters + "ToDate:" + txtToDt.Text + ", ";
                }
                else if (ddlCreationDate.SelectedIndex > 0)
                {                    
                    sqlStr = sqlStr + "'" + EscapeSqlValue(ddlCreationDate.SelectedValue.ToString()) + "' ,";
                    sqlStr += " '' ,'' ";
                    Parameters = Parameters + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                }
                else
                {                    
                    sqlStr += "'',";
                    sqlStr = sqlStr + "'" + EscapeSqlValue(txtFromDt.Text) + "' ,";
                    sqlStr = sqlStr + "'" + EscapeSqlValue(txtToDt.Text) + "' ";
                    Parameters = Parameters + "FromDate:" + txtFromDt.Text + ", ";
                    Parameters = Parameters + "ToDate:" + txtToDt.Text + ", ";
                }
            }
            else if (String.IsNullOrEmpty(txtFromDt.Text) && String.IsNullOrEmpty(txtToDt.Text))
            {
                if (ddlCreationDate.SelectedIndex > 0)
                {
                    if (!ChkAllDates.Checked)
                    {
                        sqlStr = sqlStr + "'" + EscapeSqlValue(ddlCreationDate.SelectedValue.ToString()) + "', ";
                        sqlStr += "'' ,'' ";
                        Parameters = Parameters + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                    }
                    else
                    {
                        sqlStr += " ''  ,'' ,'' ";
                    }
                }
                else
                {
                    sqlStr += " ''  ,'' ,'' ";
                }
            }
            else if (!String.IsNullOrEmpty(txtFromDt.Text) && String.IsNullOrEmpty(txtToDt.Text))
            {
                if (ddlCreationDate.SelectedIndex > 0)
                {
                    if (!ChkAllDates.Checked)
                    {
                        sqlStr = sqlStr + "'" + EscapeSqlValue(ddlCreationDate.SelectedValue.ToString()) + "', ";
                        sqlStr += "'' ,''";
                        Parameters = Parameters + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                    }
                    else
                    {
                        sqlStr += " '' ,";                        
                        sqlStr = sqlStr + "'" + EscapeSqlValue(txtFromDt.Text) + "' ,";
                        sqlStr += " '' ";
                        Parameters = Parameters + "FromDate:" + txtFromDt.Text + ", ";
                    }
                }
                else
                {
                    sqlStr += " '' ,";                    
                    sqlStr = sqlStr + "'" + EscapeSqlValue(txtFromDt.Text) + "',";
                    sqlStr += " '' ";
                    Parameters = Parameters + "FromDate:" + txtFromDt.Text + ", ";
                }
            }
            else if (String.IsNullOrEmpty(txtFromDt.Text) && !String.IsNullOrEmpty(txtToDt.Text))
            {
                if (ddlCreationDate.SelectedIndex > 0)
                {
                    if (!ChkAllDates.Checked)
                    {
                        sqlStr = sqlStr + "'" + EscapeSqlValue(ddlCreationDate.SelectedValue.ToString()) + "',";
                        sqlStr += " '' ,''";
                        Parameters =  Parameters + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                    }
                    else
                    {
                        sqlStr += " '' , '',";
                        
                        sqlStr = sqlStr + "'" + EscapeSqlValue(txtToDt.Text) + "' ";
                        Parameters = Parameters + "ToDate:" + txtToDt.Text + ", ";
                    }
                }
                else
                {
                    sqlStr += " '' , '',";
                    
                    sqlStr = sqlStr + "'" + EscapeSqlValue(txtToDt.Text) + "' ";
                    Parameters = Parameters + "ToDate:" + txtToDt.Text + ", ";
                }
            }
            else
            {
                sqlStr += "''";
            }
            // ConnectionTimeout 0 lets the open wait without a limit.
            conn.ConnectionString = strConn;
            conn.ConnectionTimeout = 0;

            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            OdbcDataAdapter dsDisplay = new OdbcDataAdapter();

            // A replay runs the stored argument text exactly as InsertRecentReport saved it, with
            // the super-user flag, status and filter as literals.
            if (RecentReportParameter != "")
            {
                dsDisplay = new OdbcDataAdapter("EXEC prRetailMasterListing " + RecentReportParameter, conn);
            }
            else
            {
                lblRecentCriteria.Text = "";
                Session["ProcedureName"] = "prRetailMasterListing";

                string strSubMenu = string.Empty;
                if (!string.IsNullOrEmpty((string)Session["SubMenu"]))
                {
                    strSubMenu = Session["SubMenu"].ToString();
                }

                // The saved text appends the super-user flag as True or False, the status and the
                // filter, each as a quoted literal, so a later replay needs no parameters.
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + strSubMenu, sqlStr + ",'" + chkSuperUser.Checked + "','" + EscapeSqlValue(ddlStatus.SelectedValue) + "','" + EscapeSqlValue(wc) + "'", Parameters, "");
                // Used only for the log; the command that actually runs is built below.
                procedure = "EXEC prRetailMasterListing " + sqlStr + ",'" + chkSuperUser.Checked + "','" + ddlStatus.SelectedValue + "','" + wc + "'";
                exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnGo_Click()", "Info - Procedure call - " + procedure);

                // The first seven arguments stay positional literals. ParentUser, Active and
                // Custfilter are bound through ? markers, which ODBC fills in the order the
                // parameters are added.
                string strQueryP = "EXEC prRetailMasterListing " + sqlStr + " , @ParentUser=? , @Active=? , @Custfilter=?";

                cmd = new OdbcCommand();

                cmd.Connection = conn;
                cmd.CommandText = strQueryP;

                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Bit)).Value = chkSuperUser.Checked;
                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlStatus.SelectedValue;
                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.NVarChar)).Value = wc;

                dsDisplay = new OdbcDataAdapter(cmd);
            }

            dsDisplay.SelectCommand.CommandTimeout = 0;
            dsDisplay.Fill(ds);
            // To modify column name
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Result columns named after a Reportcontrolmaster control id are renamed to that
                // control's display name. theCollection maps each original column name to its
                // position, so a clash with an existing column can be found.
                Colno = ds.Tables[0].Columns.Count;

                System.Collections.Specialized.NameValueCollection theCollection = new System.Collections.Specialized.NameValueCollection();
                int dupColPos = -1;

                for (int y = 0; y < Colno; y++)
                {
                    theCollection.Add(ds.Tables[0].Columns[y].ColumnName.ToString(), y.ToString());
                }
                
                for (int x = 0; x < Colno; x++)
                {
                    cname = ds.Tables[0].Columns[x].ColumnName.ToString();

                    // A trailing _zz marks a column moved aside by an earlier rename; it is
                    // stripped so the lookup uses the plain id.
                    if (cname.EndsWith("_zz"))
                    {
                        cname = cname.Substring(0, cname.Length - 3);
                    }

                    OdbcCommand cm = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", conn);
                    cm.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = cname;
                    String headerName = (String)cm.ExecuteScalar();

                    if (headerName != null)
                    {
                        // If another column already has the display name, _zz is appended to that
                        // column's name so the rename creates no duplicate. Example, assuming only
                        // BRANCH maps, to Branch Name: columns CustomerId, Branch Name, BRANCH
                        // become CustomerId, Branch Name_zz, Branch Name. A name not in the
                        // collection converts to 0 and skips this step.
                        dupColPos = Convert.ToInt32(theCollection.Get(headerName));

                        if (dupColPos > 0)
                        {
                            ds.Tables[0].Columns[dupColPos].ColumnName = ds.Tables[0].Columns[dupColPos].ColumnName + "_zz";
                        }
                        // The processed column's original name is removed so later lookups do not
                        // point back at it.
                        theCollection.Remove(cname);

                        ds.Tables[0].Columns[x].ColumnName = headerName;
                    }
                }
                ds.Tables[0].AcceptChanges();
                // Stored for paging, text export and Excel export.
                Session["IndentReport"] = ds;

                dgRetailMaster.DataSource = ds;
                dgRetailMaster.DataBind();

                // The navigators appear only when the bound page has rows.
                if (dgRetailMaster.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                btnExcel.Enabled = true;
            }
            else
            {
                // With no rows the message is shown, and Session["IndentReport"] keeps whatever an
                // earlier run stored.
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Record not found.";
                lblErrorMsg.ForeColor = System.Drawing.Color.Green;
                exp.WriteToLog("Data not return from procedure", null);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnGo_Click()", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Clears the visible filter inputs, the criteria list box and the grid, and hides the
    /// navigators. The creation-date list gets the stored date set from Session["CurrentDateDS"] as
    /// its data source.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        txtAreaName.Text = "";
        txtAreaID.Text = "";
        lblErrorMsg.Visible = false;
        lblErrorMsg.Text = "";
        ddlCriteria.SelectedIndex = -1;
        ddlValue.Items.Clear();
        ddlValue.Items.Insert(0, "Select Value");
        ddlValue.SelectedIndex = 0;
        lstCriteria.Items.Clear();
        ddlFirmList.SelectedIndex = -1;
        ddUser.SelectedIndex = -1;
        ddlCreationDate.DataSource = null;
        ddlCreationDate.DataBind();
        ddlCreationDate.DataSource = (DataSet)Session["CurrentDateDS"];
        ddlCreationDate.SelectedIndex = 0;
        txtFromDt.Text = "";
        txtToDt.Text = "";
        ChkAllDates.Checked = false;
        chkSuperUser.Checked = false;
        dgRetailMaster.DataSource = null;
        dgRetailMaster.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// Refills the creation-date list with the user's customer dates on or after the From date, and
    /// on or before the To date when one is entered. The typed text is passed as VarChar, and the
    /// database does the comparison.
    /// </summary>
    protected void txtFromDt_TextChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        ddlCreationDate.DataSource = null;
        ddlCreationDate.DataBind();
        string string1 = ConfigurationManager.AppSettings["ConnectionString"];
        using (OdbcConnection sqlConn = new OdbcConnection(string1))
        {
            try
            {
                sqlConn.Open();
                string qryStr;
                using (OdbcCommand sqlCmd = sqlConn.CreateCommand())
                {
                    if (!String.IsNullOrEmpty(txtToDt.Text))
                    {
                        qryStr = @"SELECT tbl.CreationDate AS Name
                                 FROM (SELECT DISTINCT CreationDate  
                                       FROM Pcustomer 
                                       WHERE CustomerId IN (SELECT Customerid 
                                                            FROM fnGetCustomersOnly(?))) AS tbl
                                 WHERE tbl.CreationDate >= ? 
                                 AND tbl.CreationDate <= ?";

                        sqlCmd.CommandText = qryStr;
                        // Parameters are added in the order of the ? markers: user, from date,
                        // then to date.
                        sqlCmd.Parameters.Add("UserId", OdbcType.VarChar).Value = Session["UserId"].ToString();
                        sqlCmd.Parameters.Add("FromDate", OdbcType.VarChar).Value = txtFromDt.Text.Trim();
                        sqlCmd.Parameters.Add("ToDate", OdbcType.VarChar).Value = txtToDt.Text.Trim();
                    }
                    else
                    {
                        qryStr = @"SELECT tbl.CreationDate AS Name
                                 FROM (SELECT DISTINCT CreationDate  
                                       FROM Pcustomer 
                                       WHERE CustomerId IN (SELECT Customerid 
                                                            FROM fnGetCustomersOnly(?))) AS tbl
                                 WHERE tbl.CreationDate >= ?";

                        sqlCmd.CommandText = qryStr;
                        sqlCmd.Parameters.Add("UserId", OdbcType.VarChar).Value = Session["UserId"].ToString();
                        sqlCmd.Parameters.Add("FromDate", OdbcType.VarChar).Value = txtFromDt.Text.Trim();
                    }

                    sqlCmd.CommandTimeout = 0;

                    using (OdbcDataAdapter sqlAdptr = new OdbcDataAdapter(sqlCmd))
                    {
                        DataSet myDataSet = new DataSet();
                        sqlAdptr.Fill(myDataSet);
                        ddlCreationDate.DataSource = myDataSet;
                        ddlCreationDate.DataTextField = "Name";
                        ddlCreationDate.DataValueField = "Name";
                        ddlCreationDate.DataBind();
                        ddlCreationDate.Items.Insert(0, "Select Create Date");
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("RetailMasterListingReport.aspx.cs :txtFromDt_TextChanged()", ex.ToString());
                // On any failure the list holds one Error loading dates item with an empty value.
                ddlCreationDate.Items.Clear();
                ddlCreationDate.Items.Insert(0, new ListItem("Error loading dates", ""));
            }
        }
    }
    /// <summary>
    /// Defers the date reload to an asynchronous page task, so it runs at the page's async point
    /// after the postback events instead of inside this handler.
    /// </summary>
    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Mono's PageAsyncTask has only the begin/end form: the task stands for the IAsyncResult.
        PageAsyncTask vstrAsyncTask = new PageAsyncTask((s, a, cb, st) => LoadCreationDatesAsync(), ar => ((Task)ar).Wait(), null, null);
        // The end delegate waits on the Task, so the page does not render before the list is
        // filled, and any exception from the task is rethrown there.
        RegisterAsyncTask(vstrAsyncTask);
    }

    /// <summary>
    /// Unlike txtFromDt_TextChanged, this version parses both dates first and queries through
    /// SqlClient, using the SqlConnectionString setting and named parameters. A To date that fails
    /// to parse in the current culture stops with a message item; an empty From date gives an upper
    /// bound only.
    /// </summary>
    private async Task LoadCreationDatesAsync()
    {
        ddlCreationDate.DataSource = null;
        ddlCreationDate.DataBind();

        if (!DateTime.TryParse(txtToDt.Text.Trim(), out DateTime toDate))
        {
            ddlCreationDate.Items.Insert(0, new ListItem("Invalid To Date Format", ""));
            return;
        }
        DateTime? fromDate = null;
        if (!string.IsNullOrEmpty(txtFromDt.Text.Trim()))
        {
            if (DateTime.TryParse(txtFromDt.Text.Trim(), out DateTime parsedFromDate))
            {
                fromDate = parsedFromDate;
            }
            else
            {
                ddlCreationDate.Items.Insert(0, new ListItem("Invalid From Date Format", ""));
                return;
            }
        }

        string connectionString = ConfigurationManager.AppSettings["SqlConnectionString"];

        string sql = fromDate.HasValue
            ? @"SELECT DISTINCT p.CreationDate AS Name
            FROM Pcustomer p
            INNER JOIN fnGetCustomersOnly(@UserId) f ON p.CustomerId = f.CustomerId
            WHERE p.CreationDate >= @FromDate AND p.CreationDate <= @ToDate
            ORDER BY p.CreationDate"
            : @"SELECT DISTINCT p.CreationDate AS Name
            FROM Pcustomer p
            INNER JOIN fnGetCustomersOnly(@UserId) f ON p.CustomerId = f.CustomerId
            WHERE p.CreationDate <= @ToDate
            ORDER BY p.CreationDate";

        try
        {
            using (var sqlConn = new SqlConnection(connectionString))
            {
                using (var sqlCmd = new SqlCommand(sql, sqlConn))
                {
                    sqlCmd.CommandTimeout = 0;
                    sqlCmd.Parameters.AddWithValue("@UserId", Session["UserId"].ToString());
                    if (fromDate.HasValue)
                        sqlCmd.Parameters.AddWithValue("@FromDate", fromDate.Value);
                    // AddWithValue infers the types from the DateTime values, so the dates reach
                    // the database as dates rather than text.
                    sqlCmd.Parameters.AddWithValue("@ToDate", toDate);

                    await sqlConn.OpenAsync();

                    using (SqlDataReader reader = await sqlCmd.ExecuteReaderAsync())
                    {
                        DataTable myDataTable = new DataTable();
                        myDataTable.Load(reader);

                        // With no matching dates the list stays empty, without a placeholder.
                        if (myDataTable.Rows.Count > 0)
                        {
                            ddlCreationDate.DataSource = myDataTable;
                            ddlCreationDate.DataTextField = "Name";
                            ddlCreationDate.DataValueField = "Name";
                            ddlCreationDate.DataBind();
                            ddlCreationDate.Items.Insert(0, new ListItem("Select Create Date", ""));
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs : LoadCreationDatesAsync()", ex.ToString());
            ddlCreationDate.Items.Clear();
            ddlCreationDate.Items.Insert(0, new ListItem("Error loading dates", ""));
        }
    }

    /// <summary>
    /// Builds the workbook through Excel automation: header lines in column A, column names in row
    /// 4 and data from row 5. Closing the workbook in finally saves it to filePath, and fileName, a
    /// relative URL, opens in a popup. The table rewrites rows 4 to 6 of column A, so only the
    /// first three header lines keep their text once data exists.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria,
    bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        double n;
        DataTable dt = ds.Tables[0];
        exp.WriteToLog("", "Dataset to Datatable");

        Excel.Application excelApp = null;
        Excel.Workbook excelWorkbook = null;
        Excel.Worksheet excelWorksheet = null;

        object misValue = System.Reflection.Missing.Value;
        excelApp = new Excel.ApplicationClass();

        excelApp.SheetsInNewWorkbook = 1;
        excelWorkbook = excelApp.Workbooks.Add(misValue);
        excelWorksheet = (Excel.Worksheet)excelWorkbook.Worksheets.get_Item(1);

        String finalExcelPath = filePath;

        // Any old file is deleted before the workbook is closed with save to the same path in
        // finally.
        if (System.IO.File.Exists(finalExcelPath))
        {
            System.IO.File.Delete(finalExcelPath);
        }


        string strFilePath = fileName;

        try
        {
            int officecols = 0;
            int rowNo = 0;
            int resCol = 0;
            int rowCount = 0;
            string value = "";

            // Headers
            string[] words = { CName, ReportTitle, "Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
            // strheader has one more row than words, but only its first six rows are written, to
            // A1:A6.
            string[,] strheader = new string[words.Length + 1, 1];

            // objNumbers has one more row than the data, and the target range, rows 5 to
            // Rows.Count + 5, has the same size. So 10 data rows fill rows 5 to 14 and leave row
            // 15 blank.
            object[,] objNumbers = new object[dt.Rows.Count + 1, dt.Columns.Count];
            string[,] strcolumn = new string[1, dt.Columns.Count];

            int ie = 0;
            int je = 0;
            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                strheader[ie, je] = word;
                ie++;
            }

            foreach (DataRow row in dt.Rows)
            {
                officecols = 0;
                resCol = 0;
                rowCount++;
                foreach (DataColumn col in dt.Columns)
                {
                    // Column names are captured while reading the first row, so a table with no
                    // rows leaves row 4 blank.
                    if (rowCount == 1)
                    {
                        strcolumn[0, officecols] = dt.Columns[officecols].ColumnName;
                        officecols++;
                    }
                    value = row[col].ToString();
                    // Text that parses as a number in the current culture is stored as a number so
                    // Excel treats it as numeric. With . as the decimal point, 12.34567 becomes
                    // 12.346 after rounding to three places, and 007 becomes 7. Everything else is
                    // stored trimmed, as text.
                    if (!String.IsNullOrEmpty(value) && (Double.TryParse(value, out n)))
                    {
                        if (value.Contains("."))
                        {
                            objNumbers[rowNo, resCol] = Math.Round(Convert.ToDouble(value, CultureInfo.CurrentCulture), 3);
                        }
                        else
                        {
                            objNumbers[rowNo, resCol] = Convert.ToDouble(value);
                        }
                    }
                    else
                    {
                        objNumbers[rowNo, resCol] = value.Trim();
                    }
                    resCol++;

                }
                rowNo++;
            }

            // All six header cells are black, and the first two are bold.
            excelWorksheet.get_Range("A1", excelWorksheet.get_Range(excelWorksheet.Cells[1, 1], excelWorksheet.Cells[6, 1])).Value2 = strheader;
            excelWorksheet.get_Range("A1", excelWorksheet.get_Range(excelWorksheet.Cells[1, 1], excelWorksheet.Cells[6, 1])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            excelWorksheet.get_Range("A1", excelWorksheet.get_Range(excelWorksheet.Cells[1, 1], excelWorksheet.Cells[2, 1])).Font.Bold = true;

            excelWorksheet.get_Range(excelWorksheet.Cells[4, 1], excelWorksheet.Cells[4, dt.Columns.Count]).Value2 = strcolumn;
            excelWorksheet.get_Range(excelWorksheet.Cells[4, 1], excelWorksheet.Cells[4, dt.Columns.Count]).Font.Bold = true;
            // The column-name row gets bold text and a light cyan fill.
            excelWorksheet.get_Range(excelWorksheet.Cells[4, 1], excelWorksheet.Cells[4, dt.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);

            excelWorksheet.get_Range(excelWorksheet.Cells[5, 1], excelWorksheet.Cells[dt.Rows.Count + 5, dt.Columns.Count]).Value2 = objNumbers;

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                string str = "<script language=JavaScript>window.open('" + strFilePath + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
            }

            exp.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // Runs even after an error: closing with true saves to finalExcelPath, then Excel
            // quits and the wrappers are released so the process can end.
            excelWorkbook.Close(true, finalExcelPath, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();

            releaseObject(excelApp);
            releaseObject(excelWorkbook);
            releaseObject(excelWorksheet);
        }
    }

    /// <summary>
    /// Releases one COM wrapper and swallows any error from doing so. GC.Collect runs in finally on
    /// every call, so three calls force three collections.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception)
        {
        }
        finally
        {
            GC.Collect();
        }
    }
}
