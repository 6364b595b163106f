/*
 * Lists distributors' reporting cut-off dates for the areas mapped to the logged-in user, in a
 * paged grid that can be exported to Excel or to text. Page_Load first checks the user's rights to
 * this page's URL and sets isAccessDenied, which every postback handler checks before doing any
 * work. It then sets the page size from Session and enables the export buttons from the user's
 * role XML file. A search stores its DataSet in Session["ds"], and the navigators, Export_Click
 * and Text_Click read that entry instead of querying again. The paging position lives in Session
 * keys that the navigator handlers write and btnSelectedRecord_Click reads.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Management;
using Smile.net.CommonControls;
using Smile.net;
using ASP;
using System.Net.Mail;
using System.Xml;

public class ReportingCutOffDateMaster : System.Web.UI.Page
{
    /// <summary>
    /// Controls declared in the page markup, bound to these fields by their IDs.
    /// </summary>
    protected HtmlHead Head1;
    protected UserControl_RedirectToLogin ucId;
    protected Label lblName;
    protected TextBox txtName;
    protected Button btnSearch;
    protected Button btnReset;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid dgReportingCutOffDate;
    protected HtmlGenericControl DIV1;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    /// <summary>
    /// Connection string read from AppSettings on every Page_Load and used by both grid queries.
    /// </summary>
    private string strConn;
    /// <summary>
    /// Scratch values in the navigator handlers; their product is stored in Session["Pages"].
    /// </summary>
    private int PageCount;
    private int Oldds;
    private string strLoginId;
    private string strAreaId;
    /// <summary>
    /// Created anew in each Page_Load for the access check; Export_Click reopens this same object
    /// to read a setting, so it relies on Page_Load having run earlier in the request.
    /// </summary>
    private OdbcConnection conUrl;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;

    /// <summary>
    /// exp writes log lines and builds the export content; objGen builds the filter criteria and
    /// converts the saved Excel file.
    /// </summary>
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Convert.ToBoolean turns a missing key (null) into false; the value picks the login page that
    /// Page_Load redirects to when its setup throws.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Typed accessor over Context.Profile.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }
    /// <summary>
    /// Typed accessor over the running application instance.
    /// </summary>
    protected global_asax ApplicationInstance
    {
        get
        {
            return (global_asax)Context.ApplicationInstance;
        }
    }

    //------------------------------------------------------------------------
    //Function          -> ucId_Init
    //Input Parameter   -> Other Events Like Page_Load
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function will Capture Current Logindetails and do Security,Access  to Forms for each User
    //------------------------------------------------------------------------
    
        protected void ucId_Init(Object sender, EventArgs e)
        {
           
            // Runs during the user control's Init, which comes before Page_Load.
            ucId.Redirect();
        }

    
    /// <summary>
    /// Set to true when the rights check fails. Response.Redirect(..., false) does not end the
    /// page, so postback handlers are still raised, and each one returns early on this flag.
    /// </summary>
    private bool isAccessDenied;
    //------------------------------------------------------------------------
    //Function          -> Page_Load
    //Input Parameter   -> Other Events Like button Click
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function will Capture Current Logindetails and do Security,Access  to Forms for each User
    //------------------------------------------------------------------------
    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {
            // This connection is used only for the rights check and is closed on both paths below.
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            string url = System.Web.HttpContext.Current.Request.FilePath;

            if (conUrl.State == System.Data.ConnectionState.Closed)
            {
                conUrl.Open();
            }

            // Returns a row only when the user has a CONTROLACCESSRIGHTS row for the control
            // registered under this URL; top 1 keeps the subquery to a single Id if the URL is
            // registered more than once.
            string sql1 = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(sql1, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // ODBC binds ? markers by position, so UserId must be added before Url. The URL is
            // compared with its slashes removed, e.g. "/app/ReportingCutOffDateMaster.aspx"
            // becomes "appReportingCutOffDateMaster.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

            // Access is refused only when the URL is registered and the user has no rights row for
            // it; a URL with no CONTROLMASTER entry passes.
            if ((cm.ExecuteScalar() == null) && (cmdUrl.ExecuteScalar() != null))
            {
                // Redirect with false plus CompleteRequest ends the request without a thread
                // abort; the return skips the button, grid and role setup below.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }

            conUrl.Close();
            exp.WriteToLog("ReportingCutOffDateMaster.aspx.cs :Page Load ", "");

        }
        catch (Exception Ex)
        {
            // Any exception during the rights check sends the user to one of two login pages,
            // chosen by IsOktaLogin.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("ReportingCutOffDateMaster.aspx.cs :Page Load ", Ex.ToString());
        }
        // The browser does not submit a disabled button, so after disabling it the script calls
        // the postback reference itself; this keeps a double click from sending two postbacks.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, ""));
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, ""));
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, ""));
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, ""));

        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = ((string)Session["LoginId"]);
        strAreaId = ((string)Session["UserAreaID"]);


        // Session["RowCount"] is the grid page size; a missing value converts to 0, which turns
        // paging off.
        int intPgCnt;
        // To Take the PageCount From Session
        intPgCnt = Convert.ToInt32(Session["RowCount"]);

        // Paging and hidden navigators are set only on the first load; postbacks keep the grid's
        // settings.
        if (!IsPostBack)
        {

            // To Hide the NavigationButtons When Page first Loads
            navigatorSetting(false);
            // To Take the Pagecount From session and assign the PageCount to Grid 
            if (intPgCnt > 0)
            {
                dgReportingCutOffDate.AllowPaging = true;
                dgReportingCutOffDate.PageSize = intPgCnt;
            }
            else
            {
                dgReportingCutOffDate.AllowPaging = false;
            }
        }

        //Listing only Accessable Forms

        XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // With whitespace handling set to None, indentation in the file does not become nodes, so
        // it never reaches the list.
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();

        doc.Load(reader);
        reader.Close();

        XmlNode nd = doc.DocumentElement;

        // Walks the whole role document from its root element and fills lbNodes with the node
        // values found.
        AddWithChildren(nd, 1);

        // Only these two entries turn the export buttons on; otherwise Enabled keeps whatever the
        // markup set.
        foreach (ListItem liNodes in lbNodes.Items)
        {
            switch (liNodes.ToString())
            {
               
                case "Group Firm Master - ExportToText":
                    Text.Enabled = true;
                    break;
                case "Group Firm Master - ExportToExcel":
                    Export.Enabled = true;
                    break;

            }

        }
    }

    //------------------------------------------------------------------------
    //Function          -> AddWithChildren
    //Input Parameter   -> XmlNode, Index Of Node
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function adds The Recursive Nodes Into List Box By using Values from Xml Document.
    //------------------------------------------------------------------------

    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string dashes = new string(' ', 2 * intLevel);

        // Only nodes that carry a Value, such as text, are added. Elements have a null Value, so
        // for <Menu><Item>X</Item></Menu> the list gets "X" and not "Menu" or "Item".
        if (xnod.Value != null)
        {
            string val = xnod.Value;
            lbNodes.Items.Add(val);
        }

        // Recursion descends only through elements, walking children from FirstChild along
        // NextSibling, so list order follows document order.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap map = xnod.Attributes;

            foreach (XmlNode at in map)
            {

            }

            if (xnod.HasChildNodes)
            {
                for (XmlNode subNode = xnod.FirstChild;
                  subNode != null;
                  subNode = subNode.NextSibling)
                {
                    AddWithChildren(subNode, intLevel + 1);
                }
            }
        }
    }

    //------------------------------------------------------------------------
    //Function          -> btnSearch_Click
    //Input Parameter   -> Other Events Like Page_Load
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function Fetches the Records From Database and Bind's to Grid For Which Search argument Search_Click
    //              Passed.
    //------------------------------------------------------------------------
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        // Returns at once when Page_Load refused access.
        if (isAccessDenied)
        {
            return;
        }
        // Drops the criteria from the last search; the key name is passed to GetFilterString
        // below, and Export_Click reads the same key.
        Session.Remove("GroupFirmCriteria");
        string str;
        OdbcCommand odbcFilterReportingCutOffDate = new OdbcCommand();

        // An empty box lists every distributor in the user's areas; otherwise the name filter is
        // added.
        if (txtName.Text == "")
        {
            // The area filter keeps AreaParentList rows whose AreaParentId contains any of the
            // user's mapped area ids as a substring. Both dates are formatted with CONVERT style
            // 106, and REPLACE turns its spaces into dashes.
            str = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,REPLACE(CONVERT(NVARCHAR,ReportingCutOffDate.InsertedDate, 106), ' ', '-') as InsertedDate  FROM ReportingCutOffDate, pdistributor  where ReportingCutOffDate.DistributorId= pdistributor.DistributorId and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER by Distributor";
            odbcFilterReportingCutOffDate.CommandText = str;

            // Only one ? marker here, so only UserId is bound.
            odbcFilterReportingCutOffDate.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
        }
        else
        {
            str = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,REPLACE(CONVERT(NVARCHAR,ReportingCutOffDate.InsertedDate, 106), ' ', '-') as InsertedDate FROM ReportingCutOffDate, pdistributor  where ReportingCutOffDate.DistributorId= pdistributor.DistributorId and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') and Distributor LIKE '%' + ? + '%' ORDER by Distributor ";

            odbcFilterReportingCutOffDate.CommandText = str;
            // Parameters follow the order of the ? markers: UserId first, then the name used in
            // the LIKE.
            odbcFilterReportingCutOffDate.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
            // The text is wrapped in % on both sides, so "ram" matches any distributor name
            // containing "ram".
            odbcFilterReportingCutOffDate.Parameters.Add(new OdbcParameter("Distributor", OdbcType.VarChar)).Value = txtName.Text;

        }

        // A separate connection per search, closed in the finally block.
        OdbcConnection conc = new OdbcConnection(strConn);

        try
        {
            DataSet dsSearch = new DataSet();

            OdbcDataAdapter sqladapt = new OdbcDataAdapter(odbcFilterReportingCutOffDate);

            sqladapt.SelectCommand.Connection = conc;

            conc.Open();

            // A CommandTimeout of 0 lets the query run with no time limit.
            sqladapt.SelectCommand.CommandTimeout = 0;

            sqladapt.Fill(dsSearch);

            // A new result may have fewer pages than the current index, so paging restarts at page
            // 0, and the Session copy is reset for btnSelectedRecord_Click.
            dgReportingCutOffDate.CurrentPageIndex = 0;
            Session["FavReportPgIndex"] = 0;
            dgReportingCutOffDate.DataSource = dsSearch;
            dgReportingCutOffDate.DataBind();

            objGen.GetFilterString(txtName.Text, "", "GroupFirmCriteria");

            // Stored after binding; BindGrid, Export_Click and Text_Click all read this DataSet.
            Session["ds"] = dsSearch;

            // Items.Count is the number of rows on the shown page; zero hides the navigators and
            // both export buttons.
            if (dgReportingCutOffDate.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

        }
        catch (Exception exc)
        {
            // Errors are only logged; the grid and Session keep whatever was set before the
            // failure.
            exp.WriteToLog("ReportingCutOffDateMaster.aspx.cs:In btnSearch_Click Function", exc.ToString());
        }
        finally
        {
            if (conc.State == ConnectionState.Open)
            {
                conc.Close();
            }
        }
    }
    
    //------------------------------------------------------------------------
    //Function          -> btnReset_Click
    //Input Parameter   -> Other Events Like Page_Load
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function will Reset All the Forms and Navigate to ReportingCutOffDateMasters First Page.  
    //------------------------------------------------------------------------
    protected void btnReset_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Clears the box and the grid; Session["ds"] is left in place, but navigatorSetting(false)
        // hides the controls that would use it.
        txtName.Text = "";
       
        dgReportingCutOffDate.DataSource = null;
        dgReportingCutOffDate.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// Reruns the current search and then restores the saved page position, moving back a page when
    /// the saved one no longer exists because the row count shrank.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // The error-location Session keys are written as they stand.
        Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before binding of grdItemClass";
        string str;
        OdbcCommand odbcFilterReportingCutOffDate = new OdbcCommand();

        if (txtName.Text == "")
        {
            str = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,REPLACE(CONVERT(NVARCHAR,ReportingCutOffDate.InsertedDate, 106), ' ', '-') as InsertedDate FROM ReportingCutOffDate, pdistributor  where ReportingCutOffDate.DistributorId= pdistributor.DistributorId and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER by Distributor";
            odbcFilterReportingCutOffDate.CommandText = str;
            odbcFilterReportingCutOffDate.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;

        }
        else
        {
            str = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,REPLACE(CONVERT(NVARCHAR,ReportingCutOffDate.InsertedDate, 106), ' ', '-') as InsertedDate FROM ReportingCutOffDate, pdistributor  where ReportingCutOffDate.DistributorId= pdistributor.DistributorId and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') and Distributor LIKE '%' + ? + '%' ORDER by Distributor ";
            odbcFilterReportingCutOffDate.CommandText = str;
            odbcFilterReportingCutOffDate.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
            odbcFilterReportingCutOffDate.Parameters.Add(new OdbcParameter("Distributor", OdbcType.VarChar)).Value = txtName.Text;
        }

        GenClass objclsGenClass = new GenClass();

        try
        {
            // An empty table name makes FillCombo fill the DataSet's default table, read here as
            // Tables[0].
            DataSet dsFilterReportingCutOffDate = FillCombo(strConn, "", odbcFilterReportingCutOffDate);

            dgReportingCutOffDate.DataSource = dsFilterReportingCutOffDate.Tables[0];

            // The row count is stored in Session and read back just below.
            Session["SessiondsSELECT"] = dsFilterReportingCutOffDate.Tables[0].Rows.Count;


            int intdsFilterReportingCutOffDate = Convert.ToInt32(Session["SessiondsSELECT"]);
            // Saved page index, page size and page count, written by btnSearch_Click and the
            // navigator handlers.
            int intPageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
            int intRowCount = Convert.ToInt32(Session["RowCount"]);
            int intPgCount = Convert.ToInt32(Session["FavReportPgCount"]);
            int intPC = intPgCount - 1;
            int intReminder;
            if (intRowCount != 0)
            {
                // Number of rows on a partial last page: 23 rows with a page size of 10 leave 3.
                // The result is 0 when the last page is full or paging is off.
                intReminder = intdsFilterReportingCutOffDate % intRowCount;
            }
            else
            {
                intReminder = 0;
            }
            // Page count multiplied by the rows on the shown page, as recorded by the last
            // navigator click.
            int intQU = Convert.ToInt32(Session["Pages"]);


            // Fewer rows than one page means only page 0 can be shown.
            if (intdsFilterReportingCutOffDate < intRowCount)
            {
                dgReportingCutOffDate.CurrentPageIndex = 0;
                dgReportingCutOffDate.DataBind();

            }
            else if (intPageIndex < intPC)
            {
                // The saved index comes before the last page, so it still exists.
                dgReportingCutOffDate.CurrentPageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
                dgReportingCutOffDate.DataBind();

            }
            else
            {
                // The saved index is at or past the last page and every page is full, so the last
                // page may have gone.
                if (intReminder == 0)
                {
                    int intIndex = intPageIndex - 1;
                    // A saved index of 0 cannot move back, so it is kept.
                    if (intIndex < 0)
                    {
                        dgReportingCutOffDate.CurrentPageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
                        dgReportingCutOffDate.DataBind();
                    }
                    else
                    {
                        // With 20 rows, size 10 and saved index 1, Pages is 2×10=20, so the index
                        // stays. If Pages was 30 (three full pages) and the rows drop to 20, index
                        // 2 is gone and the grid moves to index 1.
                        if (intdsFilterReportingCutOffDate == intQU)
                        {
                            dgReportingCutOffDate.CurrentPageIndex = intPageIndex;
                            dgReportingCutOffDate.DataBind();
                            Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
                        }
                        else
                        {
                            dgReportingCutOffDate.CurrentPageIndex = intPageIndex - 1;
                            dgReportingCutOffDate.DataBind();
                            Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
                        }
                    }

                }
                else
                {
                    // A partial last page exists, so the saved index is kept.
                    dgReportingCutOffDate.CurrentPageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
                    dgReportingCutOffDate.DataBind();
                }
            }

            if (dgReportingCutOffDate.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // Replaces the stored DataSet so later paging and exports use the refreshed rows.
            Session["ds"] = dsFilterReportingCutOffDate;

        }

        catch (OdbcException ex)
        {
            // Only OdbcException is caught here.
            exp.WriteToLog("ReportingCutOffDateMaster.aspx.cs:In btnSelectedRecord_Click Function", ex.ToString());
        }
    }
    //------------------------------------------------------------------------
    //Function          -> FillCombo
    //Input Parameter   -> connection string,Select Values,Table Name
    //Return Type       -> DataSet
    //Functionality     -> This Function Takes the Query With Select Values and Table Name to Select the Records
    //              From The Database and Returns DataSet
    //------------------------------------------------------------------------
    public DataSet FillCombo(String connectionString, String tableName, OdbcCommand odbc)
    {
        // Returned even after an error; if Fill never ran, it has no tables.
        DataSet ds = new DataSet();

        OdbcConnection conn = new OdbcConnection(connectionString);

        try
        {
            // Each stage writes its position to Session before it runs, so the last value shows
            // the step reached.
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

            conn.Open();

            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            OdbcDataAdapter da = new OdbcDataAdapter(odbc);

            da.SelectCommand.Connection = conn;

            da.SelectCommand.CommandTimeout = 0;

            // An empty name lets Fill use the default table name "Table".
            if (tableName == "")
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";

                da.Fill(ds);
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";

                da.Fill(ds, tableName);
            }

            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";

            // Closed here on success, and again in the finally block if an exception left it open.
            conn.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GenClass Class, FillCombo Function", ex.ToString());

        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        return ds;
    }

    

    //------------------------------------------------------------------------
    //Function          -> navigatorSetting
    //Input Parameter   -> Boolean Value
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function will hide the Navigation Buttons based on the Boolean value
    //------------------------------------------------------------------------
    private void navigatorSetting(bool bVal)
    {
        // Navigators and export buttons are shown or hidden together, so the exports can appear
        // only when the grid has rows; their Enabled state comes separately from the role list in
        // Page_Load.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;


        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    //------------------------------------------------------------------------
    //Function          -> dgLeftNav_Command
    //Input Parameter   -> Other Events Like Page_Load
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function is the Event For Left Navigator.It Shows the PageIndex,Current Page,
    //Header       Text in the Left Navigator.By Using the Argument Property.
    //------------------------------------------------------------------------
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // The command argument is cast straight to int. The page index must be set before
        // BindGrid, because DataBind renders the page at CurrentPageIndex.
        dgReportingCutOffDate.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();
        // Saves the index, page count and shown-row count that btnSelectedRecord_Click reads.
        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
        Session["FavReportPgCount"] = dgReportingCutOffDate.PageCount;
        Session["OldDataSet"] = dgReportingCutOffDate.Items.Count;
        PageCount = Convert.ToInt32(Session["FavReportMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Three pages with 10 rows shown store 30 as Pages.
        Session["Pages"] = (PageCount * Oldds);
    }

    //------------------------------------------------------------------------
    //Function          -> dgCenterNav_Command
    //Input Parameter   -> Other Events Like Page_Load
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function is the Event For Center Navigator.It Shows the PageIndex,Current Page,
    //Header       Text in the Center Navigator.By Using the Argument Property.
    //------------------------------------------------------------------------
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Sets the page before rebinding from the stored DataSet.
        dgReportingCutOffDate.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();
        // Records the position read by btnSelectedRecord_Click; Pages is the page count times the
        // rows on the shown page.
        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
        Session["FavReportPgCount"] = dgReportingCutOffDate.PageCount;
        Session["OldDataSet"] = dgReportingCutOffDate.Items.Count;
        PageCount = Convert.ToInt32(Session["FavReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    //------------------------------------------------------------------------
    //Function          -> dgRightNav_Command
    //Input Parameter   -> Other Events Like Page_Load
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function is the Event For Right Navigator.It Shows the PageIndex,Current Page,
    //Header       Text in the Right Navigator.By Using the Argument Property.
    //------------------------------------------------------------------------
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Sets the page before rebinding from the stored DataSet.
        dgReportingCutOffDate.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();
        // Records the same paging keys as the other navigators.
        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
        Session["FavReportPgCount"] = dgReportingCutOffDate.PageCount;
        Session["OldDataSet"] = dgReportingCutOffDate.Items.Count;
        PageCount = Convert.ToInt32(Session["FavReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    //------------------------------------------------------------------------
    //Function          -> BindGrid
    //Input Parameter   -> This Function Does not Takes any parameters
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function is Used to Bind Grid by using DataSet. 
    //------------------------------------------------------------------------
    private void BindGrid()
    {
        // Rebinds from the DataSet kept by the last search without querying the database; this
        // depends on a search having stored Session["ds"].
        dgReportingCutOffDate.DataSource = (DataSet)Session["ds"];
        dgReportingCutOffDate.DataBind();
    }

    //------------------------------------------------------------------------
    //Function          -> Export_Click
    //Input Parameter   -> Other Events Like button Click
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function Writes Reporting Cut Off Date Master Data to the Excel Sheet.  
    //------------------------------------------------------------------------
    protected void Export_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string strCompName = "ReportingCutOffDateMaster";
        string strScript = "";


        string strPath = string.Empty;
        // Each export is written under a new name of its own in the page folder, so users do not
        // share a file and AppendText starts with an empty one.
        string strFileName = "ReportingCutOffDateMaster_" + Guid.NewGuid().ToString("N") + ".xls";
        // MapPath resolves the name against the page's folder, so the file sits beside the page
        // and the relative window.open below finds it.
        strPath = Server.MapPath(strFileName);
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        // The content is built from the stored search rows and the criteria saved under
        // GroupFirmCriteria.
        strScript = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strCompName, (string)Session["GroupFirmCriteria"], "", "", (DataSet)Session["ds"],true,true);

        // AppendText creates the file because the name is new, then the built content is written
        // and the file closed.
        StreamWriter report = File.AppendText(strPath);
        report.WriteLine(strScript);
        report.Close();

        // Reads the settings flag that decides whether the saved file is passed to SaveAsExcel.
        conUrl.Open();
        OdbcCommand cm = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", conUrl);
        string strexldiv = cm.ExecuteScalar().ToString();
        conUrl.Close();
        exp.WriteToLog("Excel is Status:" + strexldiv, "");

        // A value of "true" in any letter case turns the conversion on.
        if ((string.Equals(strexldiv, "true", StringComparison.OrdinalIgnoreCase)) || string.Equals(strexldiv, "TURE", StringComparison.Ordinal))
        {
            exp.WriteToLog("Save As Excel Function start", "File Name:" + strPath);
            objGen.SaveAsExcel(strPath);
            exp.WriteToLog("Save As Excel Function End", "");
        }

        exp.WriteToLog("strScript:Start", "");

        // The browser opens the saved file by its name, relative to this page.
        string strScript1 = "<script language=JavaScript>window.open('" + strFileName + "','ReportingCutOffDateMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The script is registered under a single key, so only one open-window script is emitted
        // per response.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {

            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript1);

        }
    }

    //------------------------------------------------------------------------
    //Function          -> Text_Click
    //Input Parameter   -> Other Events Like Page_Load
    //Return Type       -> This Function Does not Return Anything
    //Functionality     -> This Function Writes Reporting Cut Off Date Master Data to the Text File.
    //------------------------------------------------------------------------
    protected void Text_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // A fixed name that the browser offers for the download.
        string strFilename = "ReportingCutOffDateMaster.txt";


        string strCompName = "ReportingCutOffDateMaster";

        string strExType = "text";

        Export objclsExport = new Export();

        // Clears the buffered output so only the text export reaches the client.
        Response.Clear();

        // The attachment header makes the browser save the response as a file instead of showing
        // it.
        Response.AddHeader("content-disposition", "attachment;filename=" + strFilename);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strExType;

        string strScript = "";
        // The text is built from the stored search rows.
        strScript = objclsExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strCompName,"", "", "", (DataSet)Session["ds"],true,true);
        Response.Write(strScript);


        // Response.End stops the page here, so the page's own HTML is not appended to the file.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

}
