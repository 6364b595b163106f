/*
 * Lists the rows of a chosen tracker table (dbo.Tracker_N) in a paged grid, and lets users filter
 * them, soft-delete rows, open edit and comment popups, and export the result as an HTML-based
 * .xls file. Each request runs checkAccess and then Page_Load, which recompute the user's add,
 * edit, delete and comment rights for the selected tracker into fields that the later click
 * handlers and grid binding read. Search builds its SQL from TrackerColumns metadata and the
 * posted search fields, caches the result in Session["ds"], and builds grid columns and search
 * controls from it. Paging, the exports and other postbacks reuse that cached DataSet through
 * BindGrid instead of querying again. Several methods share the ds, dt and query fields as scratch
 * storage, so a call can overwrite what its caller just read.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.IO;
using System.Text;
using CLImport;
using Smile.net;
using AjaxControlToolkit;
using System.Web.Services;

namespace pridaTia
{
    public class TrackingDetails : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager ScriptManager1;
        protected Label lblTracker;
        protected DropDownList ddlTrackerId;
        protected Label lblFilter;
        protected DropDownList ddlFilter;
        protected Button btnGo;
        protected Button Export;
        protected Button DefaultExport;
        protected Button btnReset;
        protected Button btnAdd;
        protected HtmlTable tblDynamic;
        protected Label lblMsg;
        protected Label lblNote;
        protected DataGrid grdTracker;
        protected HtmlGenericControl DIV1;
        protected Smile.net.DataGridNavigator DataGridNavigator2;
        protected Smile.net.DataGridNavigator DataGridNavigator1;
        protected Smile.net.DataGridNavigator DataGridNavigator3;
        protected HtmlForm Form1;

        /// <summary>
        /// Shared scratch DataSet that Search, getColumns, getDatasetForSearchFields,
        /// getConcatedSearchQuery, CreateDynamicSearchFields and BindGrid all assign. After any of
        /// these calls it holds whatever the last one stored, so Search stores its own query result
        /// here only after getConcatedSearchQuery has returned.
        /// </summary>
        private DataSet ds;
        private DataTable dt;
        private DataSet dsColumns;
        private int Oldds;
        private int PageCount;
        private DataTable dtAccessRights;
        private DataSet dsAccessRights;
        protected DataSet dsColName;
        /// <summary>
        /// Rights for the selected tracker, read from dbo.TrackerAccessRights in Page_Load. ASP.NET
        /// builds a new page object for every request, so each flag starts false and is set again
        /// on every postback before any click handler reads it; grdTracker_ItemDataBound,
        /// CreateDynamicGrid and Delete_Command depend on them.
        /// </summary>
        private bool isEditRight;
        private bool isDeleteRight;
        private bool isCommentRight;
        protected bool isAddRight;
        protected string CurrentColumn;
        protected string fileName;
        protected string ss;
        protected TestMailImport clImport;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;
        protected DataTable DataGrid1;
        protected string errorLocation;
        protected string errorPosition;
        protected string distname;
        protected string brandalias;
        private int cnt;
        private string excelHeader;
        private string excelTitle;
        private string excelTD;
        private string excelTotal;
        private string excelMainHeader;
        private string excelTable;
        /// <summary>
        /// Export_Master_Excel opens this connection and leaves it open. Export_Click and
        /// DefaultExport_Click then close and reopen it for the USEEXCELOBJECT setting, so they
        /// must call Export_Master_Excel first or this field is still null.
        /// </summary>
        private OdbcConnection conn;

        GenClass objGen = new GenClass();
        Export exp = new Export();
        /// <summary>
        /// SQL text of the most recent statement; Search, fillCombos, getColumns and others all
        /// overwrite it, and inside getConcatedSearchQuery a parameter of the same name hides it.
        /// </summary>
        string query = string.Empty;
        protected string UserId = string.Empty;
        AreaTree auditTrail = new AreaTree();
        protected string commentColumnName = string.Empty;
        /// <summary>
        /// Built from the ConnectionString app setting when the page object is created; checkAccess
        /// and Page_Load each replace it with a fresh connection before opening it.
        /// </summary>
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        /// <summary>
        /// Read once per page object; when the IsOktaLogin setting is missing, Convert.ToBoolean of
        /// a null string gives false. checkAccess uses it to choose the login page when the access
        /// check throws.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected string Criteria = "";
        protected string rptTitle = "";
        protected string rptPath = "";
        private string connectionString = "";
        protected string SqlConnectionString = "";
        protected string logFilePath = "";
        protected string logFile = string.Concat("reportsAndMailLog_", System.DateTime.Now.Date.ToString("yyyyMMdd"), ".txt");
        protected string colGroup = "";
        protected string filepath = "";

        /// <summary>
        /// Typed accessor that casts the request's profile object to DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }

        /// <summary>
        /// Typed accessor that casts the request's application instance to the site's global_asax
        /// class.
        /// </summary>
        protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)Context.ApplicationInstance; }
        }

        /// <summary>
        /// Handler for the ucId control's Init event, which calls that control's Redirect method;
        /// control Init runs before this page's Load.
        /// </summary>
        protected void ucId_Init(System.Object sender, System.EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set by checkAccess when the user has no right to this page. That redirect does not end
        /// the request, so postback handlers still run after Page_Load; each of them returns at
        /// once when this flag is true.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs on every request: checks page access, reads the user's rights for the selected
        /// tracker, and on the first request also sets up paging and fills the tracker list.
        /// Failures show their message in lblMsg and are logged, and con is closed in finally.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                checkAccess();
                if (isAccessDenied)
                {
                    return;
                }
                // Each step writes where it is into the ErrorPosition and ErrorLocation session
                // keys; nothing in this class reads them back.
                Session["ErrorPosition"] = "Before OdbcConnection";                
                Session["ErrorLocation"] = "TrackingDetails.aspx.cs, Page_Load Event";
                // RowCount7 is set to 7 on every load, so the first-request code below always
                // turns paging on with a page size of 7 rows.
                Session["RowCount7"]=7;
                UserId = (string)Session["UserId"];
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // The client script disables the button so a second click does nothing, then
                // issues the postback itself, because a disabled button no longer submits the
                // form.
                Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
                DefaultExport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(DefaultExport, "").ToString());
                con.Open();
                // Index 0 is the "Select Value" placeholder inserted on the first request, so a
                // positive index means a real tracker is chosen.
                if (ddlTrackerId.SelectedIndex > 0)
                {
                    Session["TrackerId"] = ddlTrackerId.SelectedValue;
                }
                btnAdd.Enabled = false;
                if (ddlTrackerId.SelectedIndex > 0)
                {
                    // Reads at most one rights row for this user and tracker, with single quotes
                    // in the user ID doubled as a SQL string literal needs. With no row every
                    // right stays false and btnAdd stays disabled.
                    query = string.Format("Select top 1 * from dbo.TrackerAccessRights where UserId='{0}' and TrackerId={1}", Convert.ToString(Session["UserID"]).Replace("'", "''"), ddlTrackerId.SelectedValue);
                    dsAccessRights = new DataSet();
                    dsAccessRights = objGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], query);
                    if (dsAccessRights != null && dsAccessRights.Tables.Count > 0 && dsAccessRights.Tables[0].Rows.Count > 0)
                    {
                        dtAccessRights = dsAccessRights.Tables[0];
                        // Each flag is set only when its column is non-empty and converts to true,
                        // so NULL or an empty value counts as no right.
                        if (!string.IsNullOrEmpty(Convert.ToString(dtAccessRights.Rows[0]["IsEdit"])) && Convert.ToBoolean(dtAccessRights.Rows[0]["IsEdit"]))
                        {
                            isEditRight = true;
                        }
                        if (!string.IsNullOrEmpty(Convert.ToString(dtAccessRights.Rows[0]["IsComment"])) && Convert.ToBoolean(dtAccessRights.Rows[0]["IsComment"]))
                        {
                            isCommentRight = true;
                        }
                        if (!string.IsNullOrEmpty(Convert.ToString(dtAccessRights.Rows[0]["IsDelete"])) && Convert.ToBoolean(dtAccessRights.Rows[0]["IsDelete"]))
                        {
                            isDeleteRight = true;
                        }
                        // The add button gets the same disable-then-postback script as the export
                        // buttons, but it is enabled only when IsAdd is true.
                        btnAdd.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAdd, "").ToString());
                        if (!string.IsNullOrEmpty(Convert.ToString(dtAccessRights.Rows[0]["IsAdd"])) && Convert.ToBoolean(dtAccessRights.Rows[0]["IsAdd"]))
                        {
                            isAddRight = true;
                            btnAdd.Enabled = true;
                        }
                    }
                }
                // First request only: paging starts at page 0, navigation and export are hidden,
                // and the tracker list is filled.
                if (!IsPostBack)
                {                  
                    Session["ErrorLocation"] = "Error in TrackingDetails.aspx.cs:In Page_Load()";
                    Session["ErrorPosition"] = "Before select Query";                    
                    Session["CurrentPageIndex"] = 0;
                    navigatorsetting(false);
                    int rowcnt = Convert.ToInt32(Session["RowCount7"]);
                    if (rowcnt > 0)
                    {
                        grdTracker.AllowPaging = true;
                        grdTracker.PageSize = rowcnt;
                    }
                    else
                    {
                        grdTracker.AllowPaging = false;
                    }                   
                    query="select ID,TrackerName from dbo.tracker";
                    ddlTrackerId.DataSource = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", query);
                    ddlTrackerId.DataTextField = "TrackerName";
                    ddlTrackerId.DataValueField = "ID";
                    ddlTrackerId.DataBind();
                    // The placeholder is inserted after DataBind so it sits at index 0 ahead of
                    // the bound trackers; every SelectedIndex > 0 check relies on that.
                    ddlTrackerId.Items.Insert(0, "Select Value");
                }               
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
                this.exp.WriteToLog("TrackingDetails.aspx.cs:Page_Load()", exp.ToString());
            }
            finally
            {
                // Also runs after the early return for denied access.
                if (con != null)
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Called for each grid item while it binds. Without the delete or edit right, the item's
        /// lnkdelete or lnkEdit link is disabled and its client click cancelled; items where the
        /// link is not found are skipped. Delete_Command checks isDeleteRight again on the server.
        /// </summary>
        protected void grdTracker_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (!isDeleteRight)
            {
                LinkButton lb = (LinkButton)e.Item.FindControl("lnkdelete");
                if (lb != null)
                {
                    lb.Attributes["OnClick"] = "return false;";
                    lb.Attributes.Add("disable", "disable");
                    lb.Attributes.Add("cursor", "default");
                    lb.Enabled = false;
                    lb.OnClientClick = "return false;";
                }
            }

            if (!isEditRight)
            {
                LinkButton lb = (LinkButton)e.Item.FindControl("lnkEdit");
                if (lb != null)
                {
                    lb.Attributes["OnClick"] = "return false;";
                    lb.Attributes.Add("disable", "disable");
                    lb.Attributes.Add("cursor", "default");
                    lb.Enabled = false;
                    lb.OnClientClick = "return false;";
                }
            }
        }

        /// <summary>
        /// Stores the text of each bound item's first cell in CurrentColumn and writes a log entry
        /// for every item that is not the header.
        /// </summary>
        private void DataGrid1_ItemDataBound(object sender, DataGridItemEventArgs e)
        {

            CurrentColumn = e.Item.Cells[0].Text;
            if (e.Item.ItemType.ToString() != "Header")
            {
                this.exp.WriteToLog("TrackingDetails.aspx.cs:DataGrid1_ItemDataBound()", "");
            }
        }

        /// <summary>
        /// Raises the Init event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"></see> that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            
            // InitializeComponent wires Page_Load to Load and Export_Click to the Export button
            // before base.OnInit raises Init.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        { 
            this.Load += new System.EventHandler(this.Page_Load);
            this.Export.Click += new System.EventHandler(Export_Click);
        }

        /// <summary>
        /// A new search always starts on the first grid page.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["CurrentPageIndex"] = 0;
            Search();
        }

        /// <summary>
        /// Builds and runs the select for the chosen tracker table, reformats AllComments, caches
        /// the result in Session["ds"], and builds the grid columns and search fields from it. With
        /// no tracker chosen, or no rows found, it clears the grid and shows a message; exceptions
        /// are logged but not shown in lblMsg.
        /// </summary>
        public void Search()
        {
            try
            {
                Session["ErrorLocation"] = "TrackingDetails.aspx.cs, Search Event";
                if (ddlTrackerId.SelectedIndex > 0)
                {
                    Session["ErrorPosition"] = "Before calling dsColumns";
                    dsColumns = getColumns(Convert.ToInt32(ddlTrackerId.SelectedValue));
                    Session["TrackerId"] =ddlTrackerId.SelectedValue;
                    // Emptying the grid first means a failed or empty search shows no rows left
                    // over from an earlier search.
                    grdTracker.DataSource = null;
                    grdTracker.DataBind();                  
                    lblMsg.Text = "";
                    // The note names the first column in dbo.trackercolumns flagged isHyperLink=1;
                    // when none exists the note keeps its earlier text.
                    query = string.Format("select top 1 ColumnName from dbo.trackercolumns where isHyperLink=1");
                    Session["ErrorPosition"] = "Before calling ReturnScaler";
                    string columnName = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);
                    if (!string.IsNullOrEmpty(columnName))
                    {
                        lblNote.Text = string.Format("Note: Click ID to see all the related comments and click on the {0} to enter comments.",columnName);
                    }                  
                    // FOR XML PATH('') joins the tracker's column names into one string, each
                    // wrapped in brackets and followed by a comma, ordered by Sequence with
                    // unsequenced columns last (NULL sorts as 9999). For columns Name and Status
                    // this yields "[Name],[Status],".
                    query = string.Format("(SELECT SUBSTRING((SELECT '[' + ColumnName + '],' FROM TrackerColumns where trackerid={0} ORDER BY isnull(Sequence,9999) FOR XML PATH('')),0,200000)) ", ddlTrackerId.SelectedValue);
                    string columns = string.Empty;
                    columns = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);
                    if (!string.IsNullOrEmpty(columns))
                    {
                        //Remove Last ','
                        if (!columns.Split(',').Contains("ID"))
                        {
                            // When no element equals ID, the trailing comma is removed and [ID] is
                            // put in front: "[Name],[Status]," becomes " [ID], [Name],[Status]".
                            columns = columns.TrimEnd(',');
                            columns= " [ID], "+ columns;
                        }
                        dsColName = new DataSet();
                        // Asks the schema whether Tracker_N has the optional LastComment and
                        // AllComments columns, so they are selected only when they exist.
                        query = string.Format("SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE table_name = 'Tracker_{0}' and COLUMN_NAME in ('LastComment','AllComments')", ddlTrackerId.SelectedValue);
                        dsColName = objGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], query);
                        if (dsColName != null && dsColName.Tables[0].Rows.Count > 0 && dsColName.Tables.Count > 0)
                        {
                            DataTable dt = dsColName.Tables[0];
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                // commentColumnName ends up holding the last name returned; each
                                // column found is appended after any trailing comma is trimmed.
                                commentColumnName = dt.Rows[i]["COLUMN_NAME"].ToString();
                                if (dt.Rows[i]["COLUMN_NAME"].ToString() == "LastComment")
                                {
                                    columns = columns.TrimEnd(',');
                                    columns += " ,[LastComment] ";
                                }
                                if (dt.Rows[i]["COLUMN_NAME"].ToString() == "AllComments")
                                {
                                    columns = columns.TrimEnd(',');
                                    columns += " ,[AllComments] ";
                                }
                            }
                            // Both branches end the list with LastEditDate, used for the filter
                            // and the ordering, and IsDelete, used for the soft-delete filter;
                            // CreateDynamicGrid hides both. Example result: " [ID],
                            // [Name],[Status] ,[LastComment]  ,[LastEditDate],[IsDelete] ".
                            columns = columns.TrimEnd(',');
                            columns += " ,[LastEditDate],[IsDelete] ";
                        }
                        else
                        {
                            columns = columns.TrimEnd(',');
                            columns += " ,[LastEditDate],[IsDelete] ";
                        }
                    }
                    else
                    {
                        // With no configured columns the select takes every column of the table.
                        columns = "*";
                    }
                    // Only tracker 1 gets the extra LastCommentOn column: the latest EntryDateTime
                    // in TrackerDetails_1 for the row's ID, formatted with FORMAT and with '00'
                    // appended. The table is aliased t so the subquery can refer to t.ID.
                    if (ddlTrackerId.SelectedValue == "1")
                    {
                        query = string.Format("SELECT {0},(select max(FORMAT(EntryDateTime, 'dd-MMM-yyyy hh:mm:ss:'))+'00' from dbo.TrackerDetails_{1} where TrackerID_ID=t.ID) as 'LastCommentOn' FROM DBO.TRACKER_{2} t where isnull(IsDelete,0)=0 ",columns,ddlTrackerId.SelectedValue, ddlTrackerId.SelectedValue); 
                    }
                    else
                    {
                        query = string.Format("SELECT {0} FROM DBO.TRACKER_{1} t where isnull(IsDelete,0)=0 ", columns, ddlTrackerId.SelectedValue);
                    }
                    Session["ErrorPosition"]= "Before calling getConcatedSearchQuery()";
                    // The filter compares the date part of LastEditDate with today or yesterday.
                    // string.Format turns the DateTime into text using the server's current
                    // culture, and SQL Server casts that text back to a date.
                    if(ddlFilter.SelectedIndex >0)
                    {
                        switch(ddlFilter.SelectedValue)
                        {
                            case "Today":
                                query += string.Format(" and cast(LastEditDate as date) =cast('{0}' as date) ",DateTime.Now);
                                break;
                            case "Yesterday":
                                query += string.Format(" and cast(LastEditDate as date) =cast('{0}' as date) ", DateTime.Now.AddDays(-1));
                                break;
                        }
                    }
                    // getConcatedSearchQuery appends a condition for each posted search field; the
                    // select already contains " where", so these go on with " and". The ordering
                    // clause is added last, so the most recently edited rows come first.
                    query = getConcatedSearchQuery(query);
                    query += "Order by LastEditDate desc";
                    Session["ErrorPosition"] = "After calling getConcatedSearchQuery()";
                    ds = objGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], query);
                    if(ds !=null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        string str = string.Empty;
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // Each AllComments entry starts with '['. The loop splits on '[',
                            // trims each piece, joins the pieces with <br> and removes the final
                            // <br>, so "[x] first [y] second" becomes "[x] first<br>[y] second".
                            if (ds.Tables[0].Columns.Contains("AllComments"))
                            {
                                str = Convert.ToString(ds.Tables[0].Rows[i]["AllComments"]);
                                if (!string.IsNullOrEmpty(str))
                                {
                                    string[] strsplitByDate = str.Split('[');
                                    str = string.Empty;                                   
                                    foreach (string commnt in strsplitByDate)
                                    {
                                        if (!string.IsNullOrEmpty(commnt))
                                        {
                                            str = str +"[" +commnt.Trim()+ "<br>";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(str))
                                    {
                                        str = str.Substring(0,str.Length -"<br>".Length);
                                        ds.Tables[0].Rows[i]["AllComments"] = str;
                                    }
                                }
                            }                            
                        }
                        
                        // DefaultExport is shown only when the tracker has at least one column
                        // flagged DefaultReport=1; DefaultExport_Click exports just those columns.
                        query = string.Format("select count(1) from dbo.TrackerColumns where TrackerId={0} and DefaultReport=1",ddlTrackerId.SelectedValue);
                        cnt = Convert.ToInt32(objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query));
                        if (cnt > 0)
                        {
                            DefaultExport.Enabled = true;
                            DefaultExport.Visible = true;
                        }
                        else
                        {
                            DefaultExport.Enabled = false;
                            DefaultExport.Visible = false;
                        }
                        // Paging, BindGrid and both exports reuse this cached result without
                        // querying again. The page index is read from session so that Edit_Command
                        // and btnAdd_Click can keep the current page.
                        Session["ds"] = ds;                        
                        grdTracker.CurrentPageIndex = Convert.ToInt32(Session["CurrentPageIndex"]);
                        dt = new DataTable();
                        dt = ds.Tables[0];
                        Session["ErrorPosition"] = "Before calling CreateDynamicGrid()";
                        // Grid columns are built before navigatorsetting(true), which then builds
                        // the search fields and fills their dropdowns.
                        CreateDynamicGrid(dt);
                        navigatorsetting(true);
                        
                    }
                    else
                    {
                        // Clearing the cache stops paging and the exports from showing an older
                        // result.
                        Session["ds"] = null;
                        navigatorsetting(false);
                        ErrorMsg("Sorry no result found.");
                    }
                }
                else
                {
                    navigatorsetting(false);
                    ErrorMsg("Please select Tracker from dropdownlist");
                }               
            }
            catch (Exception exp)
            {
                this.exp.WriteToLog("TrackingDetails.aspx.cs:Search()", exp.ToString());
            }
        }

        /// <summary>
        /// Soft-deletes one row: sets IsDelete=1 in dbo.Tracker_N for the ID in the command
        /// argument, passes a message to auditTrail.AddToAuditLog, and searches again from the
        /// first page. Nothing changes unless the ID is positive and Page_Load set isDeleteRight.
        /// With the "Select Value" placeholder chosen, Convert.ToInt32 throws on its text and the
        /// catch shows that message.
        /// </summary>
        protected void Delete_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                if (Convert.ToInt32(ddlTrackerId.SelectedValue) > 0)
                {
                    int id = Convert.ToInt32(e.CommandArgument.ToString());
                    if (id > 0 && isDeleteRight)
                    {
                        // Search filters on isnull(IsDelete,0)=0, so the row leaves the results
                        // but stays in the table. The tracker ID passes through Convert.ToInt32
                        // before it becomes part of the table name.
                        query = string.Format("Update dbo.Tracker_{0} set [IsDelete]=1 where ID={1}", Convert.ToInt32(ddlTrackerId.SelectedValue), id);
                        objGen.ExecuteSQLStmt(ConfigurationManager.AppSettings["ConnectionString"], query);
                        Session["CurrentPageIndex"] = 0;
                        string msg = string.Format("Tracker: User clicked Delete button for table Tracker_{0} in GridView for ID={1}", ddlTrackerId.SelectedValue, id);
                        // The audit entry carries the session ID, the user ID, the message and the
                        // current time formatted as MM/dd/yyyy HH:mm:ss.
                        auditTrail.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], this.Session.SessionID, (string)Session["UserId"], msg, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Search();
                    }
                }
                else
                {
                    ErrorMsg("Please select tracker.");
                }
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
                this.exp.WriteToLog("TrackingDetails.aspx.cs:Delete_Command()", exp.ToString());
            }

        }


        


        #region Edit_Command
        /// <summary>
        /// This function is called on the Edit button click. This will navigate to the page where one can edit 
        /// and answer the queraries.
        /// </summary>
        protected void Edit_Command(object sender, CommandEventArgs e)
        {
            // Registers a startup script that calls the client function EditTracker with
            // EditTracker.aspx?TrackerIdId=<id>. It then keeps the current grid page in session
            // and runs Search, so the grid is rebuilt on that page. A non-positive ID does
            // nothing.
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                int id = Convert.ToInt32(e.CommandArgument.ToString());
                if (id> 0)
                {
                    string pgName = string.Format("EditTracker.aspx?TrackerIdId={0}", Convert.ToString(id));
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "EditTracker", "EditTracker('" + pgName + "');", true);
                    Session["CurrentPageIndex"] = grdTracker.CurrentPageIndex;               
                    Search();
                }
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
                this.exp.WriteToLog("TrackingDetails.aspx.cs:Delete_Command()", exp.ToString());
            }
        }
        #endregion


        #region CreateDynamicGrid
        /// <summary>
        /// Appends one grid column per result column, skipping LastEditDate, IsDelete and
        /// LastCommentOn, then binds dt. ID becomes a link to the ShowComments client function. The
        /// tracker's isHyperLink column links to EnterComments when the user has the comment right,
        /// and otherwise becomes a "#" link with the DisableEdit class. Every other column is a
        /// BoundColumn, and new columns are added after whatever grdTracker.Columns already holds.
        /// </summary>
        protected void CreateDynamicGrid(DataTable dt)
        {
            try
            {
                Session["ErrorLocation"] = "TrackingDetails.aspx.cs, CreateDynamicGrid";
                query = string.Format("select top 1 ColumnName from dbo.trackercolumns where isHyperLink=1 and TrackerId={0}",ddlTrackerId.SelectedValue);
                Session["ErrorPosition"] = "Before calling ReturnScaler()";
                string columnName = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);
                Session["ErrorPosition"] = "Before foreach loop";
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dc.ColumnName != "LastEditDate" && dc.ColumnName != "IsDelete" && dc.ColumnName != "LastCommentOn")
                    {
                        if (dc.ColumnName == "ID")
                        {
                            HyperLinkColumn hyp = new HyperLinkColumn();
                            hyp.HeaderText = "<B>" + dc.ColumnName + "</B>";
                            // {0} in the format string is filled from the row's ID field, so both
                            // comment links pass the row's ID as TrackerIdId.
                            hyp.DataNavigateUrlField = "ID";
                            hyp.DataNavigateUrlFormatString = "javascript:ShowComments('Comments.aspx?TrackerIdId={0}');";
                            hyp.DataTextField = "ID";
                            grdTracker.Columns.Add(hyp);
                        }
                        else if (!string.IsNullOrEmpty(columnName) && dc.ColumnName.Equals(columnName))
                        {
                            if (isCommentRight)
                            {
                                HyperLinkColumn hyp = new HyperLinkColumn();
                                hyp.HeaderText = "<B>" + dc.ColumnName + "</B>";
                                hyp.DataNavigateUrlField = "ID";
                                hyp.DataNavigateUrlFormatString = "javascript:EnterComments('TrackingPopup.aspx?TrackerIdId={0}');";
                                hyp.DataTextField = dc.ColumnName;
                                grdTracker.Columns.Add(hyp);
                            }
                            else
                            {
                                HyperLinkColumn hyp = new HyperLinkColumn();
                                hyp.HeaderText = "<B>" + dc.ColumnName + "</B>";
                                hyp.DataNavigateUrlFormatString = "#";
                                hyp.DataTextField = dc.ColumnName;
                                hyp.ItemStyle.CssClass = "DisableEdit";
                                grdTracker.Columns.Add(hyp);
                            }
                        }
                        else
                        {
                            BoundColumn bdc = new BoundColumn();
                            bdc.HeaderText = "<B>" + dc.ColumnName + "</B>";
                            bdc.DataField = dc.ColumnName;
                            grdTracker.Columns.Add(bdc);
                        }
                    }
                }

                Session["ErrorPosition"] = "Before binding grdTracker";
                grdTracker.DataSource = dt;
                grdTracker.DataBind();
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
                this.exp.WriteToLog("TrackingDetails.aspx.cs:CreateDynamicGrid()", exp.ToString());
            }
        }
        /// <summary>
        /// Only writes an empty log entry under its own name.
        /// </summary>
        protected void img_Click(object sender, ImageClickEventArgs e)
        {
            this.exp.WriteToLog("TrackingDetails.aspx.cs:img_Click()", "");
        }

        #endregion

        #region fillCombos
        /// <summary>
        /// Fills the dropdowns that CreateDynamicSearchFields creates, so it must run after that
        /// method; navigatorsetting calls them in that order. Only search columns with non-empty
        /// DataValues are read. Values are split on ':' when one is present and on '|' otherwise;
        /// with neither separator the array stays empty and the column is skipped.
        /// </summary>
        protected void fillCombos()
        {
            try
            {
                Session["ErrorLocation"] = "TrackingDetails.aspx.cs, fillCombos()";
                query = string.Format("select * from dbo.trackercolumns where TrackerId={0} and isSearch=1 and isnull(dataValues,'')!='' ",Convert.ToString(ddlTrackerId.SelectedValue));
                Session["ErrorPosition"] = "Before getting dataset from objGen.ExecuteSQL()";
                dsColumns = new DataSet();
                dsColumns = objGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], query);
                if (dsColumns != null && dsColumns.Tables.Count > 0 && dsColumns.Tables[0].Rows.Count > 0)
                {
                    dt = dsColumns.Tables[0];
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string[] dataValues = new string[0];
                        string dataValuesLoc = Convert.ToString(dt.Rows[i]["DataValues"]);
                        if (!string.IsNullOrEmpty(dataValuesLoc))
                        {
                            // Example: "Open|Closed" gives the items Open and Closed, each used as
                            // both text and value.
                            if (dataValuesLoc.Contains(':'))
                            {
                                dataValues = dataValuesLoc.Split(':');
                            }
                            else if (dataValuesLoc.Contains('|'))
                            {
                                dataValues = dataValuesLoc.Split('|');
                            }
                            if (dataValues.Length > 0)
                            {
                                DataTable dtTable = new DataTable();
                                dtTable.Columns.Add("ID", typeof(string));
                                dtTable.Columns.Add("VALUE", typeof(string));
                                for (int j = 0; j < dataValues.Length; j++)
                                {
                                    dtTable.Rows.Add(Convert.ToString(dataValues[j]), Convert.ToString(dataValues[j]));
                                }
                                // The dropdown is found under the same "txt" + ColumnName ID that
                                // CreateDynamicSearchFields gives it; if none is found the values
                                // are dropped.
                                DropDownList ddlSearch = (DropDownList)tblDynamic.FindControl("txt" + Convert.ToString(dsColumns.Tables[0].Rows[i]["ColumnName"]));
                                if (ddlSearch != null)
                                {
                                    Session["ErrorPosition"] = "Before binding Dropdown";
                                    ddlSearch.DataSource = dtTable;
                                    ddlSearch.DataTextField = "ID";
                                    ddlSearch.DataValueField = "VALUE";
                                    ddlSearch.DataBind();
                                    // "Select Value" is added after the bound values and selected,
                                    // so the field starts blank; getConcatedSearchQuery ignores
                                    // that value.
                                    ddlSearch.Items.Add("Select Value");
                                    ddlSearch.SelectedValue ="Select Value";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
                this.exp.WriteToLog("TrackingDetails.aspx.cs:fillCombos()", exp.ToString());
            }
        }
        /// <summary>
        /// Builds search controls in tblDynamic, one set for each TrackerColumns row with
        /// IsSearch=1: a dropdown when DataValues is set, a text box for non-date types, and
        /// From/To text boxes with CalendarExtenders for date types. Each control's ID is "txt"
        /// plus the row's third column, with "1" added for the To box. fillCombos and
        /// getConcatedSearchQuery look up controls and posted values under "txt" plus ColumnName,
        /// so the two must match.
        /// </summary>
        private void CreateDynamicSearchFields()
        {
            try
            {
                Session["ErrorLocation"] = "TrackingDetails.aspx.cs, CreateDynamicSearchFields()";
                tblDynamic.Dispose();
                ds = new DataSet();
                Session["ErrorPosition"] = "Before filling dataset from  getDatasetForSearchFields()";
                ds = getDatasetForSearchFields(Convert.ToInt32(ddlTrackerId.SelectedValue));
                Session["ErrorPosition"] = "After filling dataset from  getDatasetForSearchFields()";
                HtmlTableRow htmlrow = new HtmlTableRow();
                // k is 1 only on the first pass and is never reset, so one HtmlTableRow is created
                // and the cells for every field go into it: a 9px spacer, a label cell and a
                // control cell per field.
                int k = 1;
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        if (k == 1)
                        {
                            htmlrow = new HtmlTableRow();
                            htmlrow.EnableViewState = true;
                        }

                        HtmlTableCell htmlCell = new HtmlTableCell();
                        htmlCell.Width = "9px";
                        htmlrow.Cells.Add(htmlCell);
                        htmlCell = new HtmlTableCell();
                        htmlCell.Align = "Left";
                        Label lbl = new Label();
                        lbl.ID = "lbl" + i.ToString();
                        // Label IDs follow the loop index (lbl0, lbl1, ...), and the text is the
                        // row's third column followed by " :".
                        lbl.Text = Convert.ToString(ds.Tables[0].Rows[i][2]) + " :";
                        lbl.CssClass = "tblLabel1";
                        lbl.EnableViewState = true;
                        lbl.Attributes.Add("runat", "server");
                        htmlCell.Controls.Add(lbl);
                        htmlrow.Cells.Add(htmlCell);


                        HtmlTableCell htmlCell1 = new HtmlTableCell();
                        htmlCell1.Width = "150px";
                        htmlCell1.Align = "Left";
                        string dataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string dataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);
                        // A non-empty DataValues gives a dropdown whose items fillCombos binds
                        // later. A field named ID is disabled in the browser through the Disabled
                        // attribute.
                        if (!string.IsNullOrEmpty(dataValues))
                        {
                            string[] dValues = new string[0];
                            if (dataValues.Contains(':'))
                            {
                                dValues = dataValues.Split(':');
                            }
                            else if (dataValues.Contains('|'))
                            {
                                dValues = dataValues.Split('|');
                            }
                            DataTable dtTable = new DataTable();
                            dtTable.Columns.Add("ID",typeof(string));
                            dtTable.Columns.Add("VALUE", typeof(string));
                            for(int j=0;j< dValues.Length;j++)
                            {
                                dtTable.Rows.Add(Convert.ToString(dValues[j]), Convert.ToString(dValues[j]));
                            }
                            DropDownList ddlSearch = new DropDownList();
                            ddlSearch.ID = "txt" + ds.Tables[0].Rows[i][2].ToString();
                            if (Convert.ToString(ds.Tables[0].Rows[i][2]).ToUpper() == "ID")
                            {
                                ddlSearch.Attributes.Add("Disabled", "True");
                            }
                            ddlSearch.CssClass = "txtbox";
                            ddlSearch.Width = 150;
                            ddlSearch.EnableViewState = true;
                            ddlSearch.Attributes.Add("runat", "server");
                            htmlCell1.Controls.Add(ddlSearch);
                        }
                        else if (!dataType.ToUpper().Contains("DATE"))
                        {
                            TextBox txtsearch = new TextBox();
                            txtsearch.ID = "txt" + Convert.ToString(ds.Tables[0].Rows[i][2]);
                            if (Convert.ToString(ds.Tables[0].Rows[i][2]).ToUpper() == "ID")
                            {
                                txtsearch.Attributes.Add("Disabled", "True");
                            }
                            txtsearch.CssClass = "txtbox";
                            txtsearch.Width = 150;
                            txtsearch.EnableViewState = true;
                            txtsearch.Attributes.Add("runat", "server");
                            htmlCell1.Controls.Add(txtsearch);
                        }
                        else
                        {
                            // A date column gets a From box with ID "txt"+name and a To box with
                            // ID "txt"+name+"1", each with a CalendarExtender that writes
                            // dd-MMM-yyyy; getConcatedSearchQuery filters on the column only when
                            // both boxes are filled.
                            TextBox txtsearch = new TextBox();
                            txtsearch.ID = "txt" + Convert.ToString(ds.Tables[0].Rows[i][2]);
                            txtsearch.CssClass = "txtbox";
                            txtsearch.Width = 85;
                            txtsearch.EnableViewState = true;
                            txtsearch.Attributes.Add("PlaceHolder", "From Date");
                            txtsearch.Attributes.Add("runat", "server");
                            CalendarExtender ce = new CalendarExtender();
                            ce.ID = "ajaxCalendar" + Convert.ToString(ds.Tables[0].Rows[i][2]);
                            ce.Format = "dd-MMM-yyyy";
                            ce.TargetControlID = txtsearch.ID;
                            htmlCell1.Controls.Add(txtsearch);
                            htmlCell1.Controls.Add(ce);
                            htmlCell1.Width = "230px";
                            htmlCell1.Attributes["style"] = "display: flex;gap: 33px;";

                            txtsearch = new TextBox();
                            txtsearch.ID = "txt" + Convert.ToString(ds.Tables[0].Rows[i][2]) + "1";
                            txtsearch.CssClass = "txtbox";
                            txtsearch.Attributes.Add("PlaceHolder", "To Date");
                            txtsearch.Width = 85;
                            txtsearch.EnableViewState = true;
                            txtsearch.Attributes.Add("runat", "server");
                            ce = new CalendarExtender();
                            ce.ID = "ajaxCalendar" + Convert.ToString(ds.Tables[0].Rows[i][2]) + "1";
                            ce.Format = "dd-MMM-yyyy";
                            ce.TargetControlID = txtsearch.ID;                            
                            htmlCell1.Controls.Add(txtsearch);
                            htmlCell1.Controls.Add(ce);
                        }
                        htmlrow.Cells.Add(htmlCell1);
                        tblDynamic.Rows.Add(htmlrow);
                        k = k + 1;
                    }
                }
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
                this.exp.WriteToLog("TrackingDetails.aspx.cs:CreateDynamicSearchFields()", exp.ToString());
            }
        }
        /// <summary>
        /// Returns the TrackerColumns rows with IsSearch=1 for the given tracker through the shared
        /// ds field. ds is reset before the query, so on failure the message is shown and an empty
        /// DataSet comes back.
        /// </summary>
        protected DataSet getDatasetForSearchFields(int id)
        {
            try
            {
                Session["ErrorLocation"] = "TrackingDetails.aspx.cs, getDatasetForSearchFields()";
                ds = new DataSet();
                query = string.Format("SELECT * FROM DBO.TrackerColumns  where TrackerId={0} and IsSearch=1",id);
                Session["ErrorPosition"] = "Before calling objGen.ExecuteSQL()";
                ds = objGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], query);
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
                this.exp.WriteToLog("TrackingDetails.aspx.cs:getDatasetForSearchFields()", exp.ToString());
            }
            return ds;
        }

        #endregion

        /// <summary>
        /// Rebinds the grid from the cached Session["ds"] without querying. With no cache nothing
        /// changes, and an empty cached table hides the navigation. Paging, the navigator handlers
        /// and both exports call it to draw the grid again on their postback.
        /// </summary>
        private void BindGrid()
        {
            try
            {
                ds = new DataSet();
                if (Session["ds"] != null)
                {
                    ds = (DataSet)Session["ds"];
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        dt = ds.Tables[0];
                        CreateDynamicGrid(dt);
                        navigatorsetting(true);
                    }
                    else
                    {
                        navigatorsetting(false);
                    }
                }
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
            }
        }
        /// <summary>
        /// Takes the new page index from the event and rebinds from the cache.
        /// </summary>
        private void grdTracker_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            grdTracker.CurrentPageIndex = e.NewPageIndex;
            BindGrid();
        }

        /// <summary>
        /// Shows the message in lblMsg in green.
        /// </summary>
        protected void SuccessMsg(string value)
        {
            try
            {
                lblMsg.Text = value;
                lblMsg.ForeColor = System.Drawing.Color.Green;
            }
            catch (Exception exp)
            {
                this.exp.WriteToLog("TrackingDetails.aspx.cs:SuccessMsg()", exp.ToString());
            }
        }
        /// <summary>
        /// Shows the message in lblMsg in red; ErrorMsg("") clears the label.
        /// </summary>
        protected void ErrorMsg(string value)
        {
            try
            {
                lblMsg.Text = value;
                lblMsg.ForeColor = System.Drawing.Color.Red;
            }
            catch (Exception exp)
            {
                this.exp.WriteToLog("TrackingDetails.aspx.cs:ErrorMsg()", exp.ToString());
            }
        }

        /// <summary>
        /// Exports the whole cached result. It writes Export_Master_Excel's HTML to a .xls file in
        /// the page's folder, calls objGen.SaveAsExcel on it when the USEEXCELOBJECT setting is
        /// true, opens it in a popup and rebinds the grid. With no cached result
        /// Export_Master_Excel throws, and the catch here shows the message.
        /// </summary>
        private void Export_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                Session["ErrorLocation"] = "TrackingDetails.aspx.cs, Export_Click";
                exp = new Export();
                fileName = "Tracking.xls";
                string trackerName = string.Empty;               
                // The heading uses the tracker's name, or "Tracker" when none is chosen.
                if (ddlTrackerId.SelectedIndex > 0)
                {
                    query = string.Format("select top 1 Trackername from dbo.Tracker where ID={0}",ddlTrackerId.SelectedValue);
                    Session["ErrorPosition"] = "Before getting tracker name from   objGen.ReturnScaler()";
                    trackerName = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);
                }
                else
                {
                    trackerName = "Tracker";
                }
                Session["ErrorPosition"] = "After getting tracker name from   objGen.ReturnScaler()";
                ss = System.DateTime.Now.ToString();
                string heading1 = string.Format("Tracker: {0} as on {1}", trackerName, System.DateTime.Now.ToString("dd MMM yyyy hh:mm:ss"));
                string htmlStr = "";
                string UrlPath = string.Empty;
                string strFullPath = string.Empty;
                string script = string.Empty;
                // The name joins the session's UserName, "_Tracker_" and the current time
                // formatted as yyyyMMMddhhmmss. An existing file with that name is deleted first,
                // because File.AppendText would otherwise add to it.
                UrlPath = (string)Session["UserName"] + "_Tracker_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls"; ;
                strFullPath = Server.MapPath(UrlPath);

                if (File.Exists(strFullPath))
                    File.Delete(strFullPath);

                Session["ErrorPosition"] = "Before calling Export_Master_Excel()";
                // This call opens the conn field that the settings lookup below uses, so it has to
                // come first.
                htmlStr = Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], heading1, "", "", "", (DataSet)Session["ds"], true, true, false);
                StreamWriter oSW = File.AppendText(strFullPath);
                oSW.WriteLine(htmlStr);
                oSW.Close();
                //************Save As Excel*************
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                OdbcCommand cm = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", conn);
                // ExecuteScalar returns the setting's name column as text; Convert.ToBoolean
                // accepts True or False in any letter case.
                bool isUseExcelObject = Convert.ToBoolean(cm.ExecuteScalar().ToString());
                conn.Close();

                if (isUseExcelObject)
                {
                    objGen.SaveAsExcel(strFullPath);
                }
                // The popup opens the relative URL of the file just written; the script is
                // registered only once per request, under the key clientScript.
                script = "<script language=JavaScript>window.open('" + UrlPath + "','TrackingDetails','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", script);

                // Rebinding from the cache redraws the grid on this postback.
                BindGrid();
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
                this.exp.WriteToLog("TrackingDetails.aspx.cs:Export_Click()", exp.ToString());
            }
        }


        #region Navigator Setting
        /// <summary>
        /// Shows or hides the three navigators, the Export button and the note. False also unbinds
        /// the grid; true builds the search fields and then fills their dropdowns, in that order.
        /// btnAdd is enabled whenever isAddRight is set, whichever value is passed.
        /// </summary>
        public void navigatorsetting(bool Value)
        {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
            Export.Enabled = Value;
            Export.Visible = Value;
            if (isAddRight)
                btnAdd.Enabled = true;
            lblNote.Visible = Value;
            if (!Value)
            {
                grdTracker.DataSource = null;
                grdTracker.DataBind();
            }
            else
            {
                CreateDynamicSearchFields();
                fillCombos();
            }


        }

        /// <summary>
        /// Moves the grid to the page in the command argument, which must be a boxed int, rebinds
        /// from the cache, and stores the page index, page count and the row count of the bound
        /// page in session. The other two navigator handlers do the same for their own controls.
        /// </summary>
        public void DataGridNavigator1_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            grdTracker.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["BrandPgIndex"] = grdTracker.CurrentPageIndex;
            Session["BrandPgCount"] = grdTracker.PageCount;
            Session["OldDataSet"] = grdTracker.Items.Count;
            PageCount = Convert.ToInt32(Session["BrandPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Session["Pages"] is page count times rows on the current page: 4 pages with 7 rows
            // shown gives 28, and a last page of 3 rows gives 12.
            Session["Pages"] = PageCount * Oldds;
            this.exp.WriteToLog("TrackingDetails.aspx.cs:DataGridNavigator1_Command()", "");
        }


        public void DataGridNavigator2_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            grdTracker.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["BrandPgIndex"] = grdTracker.CurrentPageIndex;
            Session["BrandPgCount"] = grdTracker.PageCount;
            Session["OldDataSet"] = grdTracker.Items.Count;
            PageCount = Convert.ToInt32(Session["BrandPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            this.exp.WriteToLog("TrackingDetails.aspx.cs:DataGridNavigator2_Command()", "");
        }

        public void DataGridNavigator3_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            grdTracker.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["BrandPgIndex"] = grdTracker.CurrentPageIndex;
            Session["BrandPgCount"] = grdTracker.PageCount;
            Session["OldDataSet"] = grdTracker.Items.Count;
            PageCount = Convert.ToInt32(Session["BrandPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            this.exp.WriteToLog("TrackingDetails.aspx.cs:DataGridNavigator3_Command()", "");

        }

        #endregion
        [WebMethod]
        public static string fillComments(string data)
        {
            return "dfsdf";
        }

        /// <summary>
        /// Static web method on the page; it returns a greeting with the given name and, on the
        /// next line, the server's current time.
        /// </summary>
        [WebMethod]
        public static string GetCurrentTime(string name)
        {
            return "Hello " + name + Environment.NewLine + "The Current Time is: "
                + DateTime.Now.ToString();
        }

        /// <summary>
        /// Returns all TrackerColumns rows for the tracker selected in ddlTrackerId through the
        /// shared ds field; Search passes that same selected value as trackerId. On failure the
        /// message is shown and ds keeps whatever it held before.
        /// </summary>
        protected DataSet getColumns(int trackerId)
        {
            try
            {
                query = string.Format("SELECT * FROM DBO.TrackerColumns  where TrackerId={0}",ddlTrackerId.SelectedValue);
                ds = objGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], query);
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
               
            }
            return ds;
        }       
        /// <summary>
        /// Appends a condition for each IsSearch=1 column that has a posted value. Values come from
        /// Request.Form because Search calls this before the search controls are recreated in this
        /// request. The method replaces the shared ds and dt fields, and on failure returns the
        /// text built so far.
        /// </summary>
        protected string getConcatedSearchQuery(string query)
        {
            try
            {
                ds = new DataSet();
                ds = getDatasetForSearchFields(Convert.ToInt32(ddlTrackerId.SelectedValue));
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    dt = ds.Tables[0];
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string ctrlValue = Request.Form["txt" + Convert.ToString(dt.Rows[i]["ColumnName"])];
                        // Empty values and the dropdown placeholder "Select Value" add no
                        // condition.
                        if (!string.IsNullOrEmpty(ctrlValue) && ctrlValue != "Select Value")
                        {
                            // Single quotes are doubled because the value goes inside a SQL string
                            // literal.
                            string safeValue = ctrlValue.Replace("'", "''");
                            // Types containing VARCHAR use LIKE '%value%', types containing DATE
                            // use a date range, and every other type uses equality. For Status =
                            // Open with a varchar type the text is " and [Status] like '%Open%'".
                            if(Convert.ToString(dt.Rows[i]["DataType"]).ToUpper().Contains("VARCHAR") || Convert.ToString(dt.Rows[i]["DataType"]).ToUpper().Contains("DATE"))
                            {
                                if (Convert.ToString(dt.Rows[i]["DataType"]).ToUpper().Contains("DATE"))
                                {
                                    // A date column is filtered only when its To box ("txt" + name
                                    // + "1") is also filled; the condition is then cast([Col] as
                                    // date) between the two cast dates, with SQL Server parsing
                                    // the dd-MMM-yyyy text.
                                    string ctrlValue1 = Request.Form["txt" + Convert.ToString(dt.Rows[i]["ColumnName"]) + "1"];
                                    if (!string.IsNullOrEmpty(ctrlValue1))
                                    {
                                        string safeValue1 = ctrlValue1.Replace("'", "''");
                                        // Checking for " where" decides between "and" and "where";
                                        // both selects built by Search contain " where", so the
                                        // "and" branch is the one taken there.
                                        if (query.Contains(" where"))
                                        {
                                            query += string.Format(" and cast([{0}] as date) between cast('{1}' as date) and cast('{2}' as date) ", Convert.ToString(dt.Rows[i]["ColumnName"]), safeValue, safeValue1);
                                        }
                                        else
                                        {
                                            query += string.Format(" where cast([{0}] as date) between cast('{1}' as date) and cast('{2}' as date) ",Convert.ToString(dt.Rows[i]["ColumnName"]),safeValue,safeValue1);
                                        }
                                    }
                                }
                                else if (query.Contains(" where"))
                                {
                                    query += string.Format(" and [{0}] like '%{1}%'", Convert.ToString(dt.Rows[i]["ColumnName"]), safeValue);
                                }
                                else
                                {
                                    query += string.Format(" where [{0}] like '%{1}%'",Convert.ToString(dt.Rows[i]["ColumnName"]),safeValue);
                                }
                            }
                            else
                            {
                                // Other types are compared as quoted text, for example " and
                                // [Priority] = '2'".
                                if (query.Contains(" where"))
                                {
                                    query += string.Format(" and [{0}] = '{1}'", Convert.ToString(dt.Rows[i]["ColumnName"]), safeValue);
                                }
                                else
                                {
                                    query += string.Format(" where [{0}] = '{1}'", Convert.ToString(dt.Rows[i]["ColumnName"]), safeValue);
                                }
                            }                          
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
            }
            return query;
        }

        /// <summary>
        /// This function is used to export information to excel
        /// </summary>
        public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, System.Data.DataSet dss, bool isColumnHeader, bool isSrno, bool isDefaultExcel)
        {
            // Renders the first table of dss as an HTML document that Excel opens as a sheet: a
            // title block, a bordered header row, then one row per data row. The table is copied
            // first, so removing columns here leaves the cached session data as it was. conn is
            // opened below and left open for the export handlers.
            DataSet ds = new DataSet();
            ds.Tables.Add(dss.Tables[0].Copy());
            StringBuilder ex = null;
            try
            {
                Session["ErrorPosition"] = "Before OdbcConnection";
                Session["ErrorLocation"] = "TrackingDetails.aspx.cs, Export_Master_Excel()";
                connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                SqlConnectionString = System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"];
                conn = new OdbcConnection(connectionString);
                conn.Open();
                OdbcCommand cm = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
                rptPath = cm.ExecuteScalar().ToString();
                cm = new OdbcCommand("select name from settings where id='IMPORTPATH'", conn);
                logFilePath = cm.ExecuteScalar().ToString();
                logFilePath = logFilePath + "\\Log\\";
                // fetchExcelCss loads the style strings from session before they are joined into
                // the HTML; excelMainHeader is then replaced by a fixed style a few steps on.
                fetchExcelCss();

                CName = string.Empty;

                HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
                ex = new StringBuilder();

                if (ds.Tables.Count > 0)
                {
                    //Remove Special Columns for excel with Default columns
                    if (isDefaultExcel && ds.Tables[0].Columns.Contains("LastCommentOn"))
                    {
                        ds.Tables[0].Columns.Remove("LastCommentOn");
                    }
                    // LastEditDate and IsDelete are always removed from the export; LastCommentOn
                    // is removed only for the default export.
                    if (ds.Tables[0].Columns.Contains("LastEditDate"))
                    {
                        ds.Tables[0].Columns.Remove("LastEditDate");
                    }
                    if (ds.Tables[0].Columns.Contains("IsDelete"))
                    {
                        ds.Tables[0].Columns.Remove("IsDelete");
                    }
                    HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                    excelMainHeader = " color: #eac6c6;	font-weight:bold;	font-size:10px;	font-family : Verdana, Arial, Helvetica, sans-serif;	text-align : left;";

                    // The br rule with mso-data-placement:same-cell makes Excel keep a <br> inside
                    // the current cell rather than start a new row; Search puts <br> between
                    // AllComments entries.
                    string html1 = "<html><head><style>br { mso-data-placement:same-cell; }</style></head><body>";
                    string html2 = "</body></html>";
                    ex.Append(html1);
                    // The first row holds the report title spanning all columns. When
                    // isColumnHeader is true, the loop closes it and adds rows for Control, WC and
                    // Criteria before the bordered data table opens.
                    ex.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + ds.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "");
                    for (int tblIndex = 0; tblIndex < ds.Tables.Count; tblIndex++)
                    {
                        int headerlen = ds.Tables[tblIndex].Columns.Count;
                        if (isColumnHeader)
                        {
                            ex.Append("</TD></tr>");
                            ex.Append("<tr><TD colspan=" + headerlen + " style=" + excelMainHeader.ToString() + ">" + Control + "");
                            ex.Append("</TD></tr>");
                            ex.Append("<tr><TD colspan=" + headerlen + " style=" + excelTitle.ToString() + ">" + WC + "");
                            ex.Append("</TD></tr>");
                            ex.Append("<tr><TD colspan=" + headerlen + " style=" + excelTitle.ToString() + ">" + Criteria + "");
                            ex.Append("</TD></tr></table>");
                            ex.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            ex.Append("<tr style=" + excelHeader.ToString() + ">");

                            for (int i = 0; i <= ds.Tables[tblIndex].Columns.Count - 1; i++)
                            {
                                String colName = ds.Tables[tblIndex].Columns[i].ColumnName.ToString();
                                int iPos = 0;
                                clImport = new TestMailImport();

                                string colGroup = this.colGroup;
                                if (colName.Contains("-") == false || colName.Contains("-") == false)
                                {
                                    if (colGroup != null)
                                    {
                                        if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))
                                        {
                                            if (colName.Contains("~") == true)
                                            {
                                                iPos = colName.IndexOf("~");
                                                string ai = colName.Substring((iPos + 1));
                                                colName = ai;
                                            }
                                        }
                                    }
                                }

                                // Both calls in this class pass isSrno and isColumnHeader as true,
                                // so headers and cells go through these first branches.
                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        String headerName = ds.Tables[tblIndex].Columns[i].ColumnName.ToString();
                                        int iStart = 0;
                                        // Each ':{...}' segment in a header is replaced by '-', a
                                        // leading '-' is removed, and any colons left are removed:
                                        // "Sales:{x}Total" becomes "Sales-Total", and ":{x}Total"
                                        // becomes "Total".
                                        if (headerName.IndexOf(":{") >= 0)
                                        {
                                            string part = "";
                                            while (headerName.IndexOf(":{") >= 0)
                                            {
                                                iPos = headerName.IndexOf("}");
                                                iStart = headerName.IndexOf(":{");
                                                part = headerName.Substring(iStart, iPos + 1 - iStart);
                                                headerName = headerName.Replace(part, "-");
                                                if (headerName.IndexOf("-") == 0)
                                                {
                                                    iPos = headerName.IndexOf("-");
                                                    part = headerName.Substring(iPos + 1);
                                                    headerName = part;
                                                }
                                            }
                                            while (headerName.IndexOf(":") >= 0)
                                            {
                                                part = headerName.Substring(headerName.IndexOf(":"), 1);
                                                part = headerName.Replace(part, "");
                                                headerName = part;
                                            }
                                            ex.Append("<td> " + headerName + " </td>");
                                        }
                                        else if (headerName.Contains("}"))
                                        {
                                            // With no ':{' but a '}', the header keeps the text
                                            // from the first '}' on, with braces removed:
                                            // "{x}Total" becomes "Total".
                                            string afterBrace = headerName.Substring(headerName.IndexOf('}'), headerName.Length - headerName.IndexOf('}'));
                                            ex.Append("<td> " + afterBrace.Replace("}", "").Replace("{", "") + " </td>");
                                        }
                                        else
                                        {
                                            ex.Append("<td align=left style='width:100%;'>" + headerName + " </td>");
                                        }
                                    }
                                }
                                // With isSrno false, every column except one named SL gets a plain
                                // header cell.
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true && ds.Tables[tblIndex].Columns[i].ColumnName != "SL")
                                    {
                                        ex.Append("<td> " + ds.Tables[tblIndex].Columns[i].ColumnName.ToString() + " </td>");
                                    }
                                }
                            }
                            ex.Append("</tr>");
                        }
                        // Rows take the excelTD style. Once bStopProcess is set, the rest of the
                        // row is skipped; only the isColumnHeader-false branches set it, when a
                        // cell reads GRANDTOTAL or AVAILABILITY.
                        for (int i = 0; i <= ds.Tables[tblIndex].Rows.Count - 1; i++)
                        {
                            bool bStopProcess = false;

                            ex.Append("<tr valign=\"top\"  style = " + excelTD.ToString() + ">");
                            for (int j = 0; j <= ds.Tables[tblIndex].Columns.Count - 1; j++)
                            {
                                if (!bStopProcess)
                                {
                                    // IsNumeric decides the number formatting of total cells and
                                    // which branch ordinary cells take.
                                    bool isNumber = IsNumeric((ds.Tables[tblIndex].Rows[i][j]).ToString());
                                    string strgrdgrouptype = "";
                                    // When the title contains SALES SUMMARY, the session key
                                    // SalesSubTotal names a column whose value in this row can
                                    // mark a subtotal row; otherwise only the cell's own text can
                                    // mark a total.
                                    if (ReportTitle.Contains("SALES SUMMARY"))
                                    {
                                        var isStringNull = (string)Session["SalesSubTotal"];
                                        if (isStringNull == null || isStringNull == "")
                                        {
                                            strgrdgrouptype = "";
                                        }
                                        else
                                        {
                                            strgrdgrouptype = ds.Tables[tblIndex].Rows[i][isStringNull].ToString();
                                        }

                                    }

                                    string data = ds.Tables[tblIndex].Rows[i][j].ToString();

                                    if (isSrno == true)
                                    {
                                        if (isColumnHeader == true)
                                        {
                                            // Total cells use excelTotal. A whole number drops the
                                            // mso-number-format:0\.00; rule, so 12 stays 12 while
                                            // 12.5 keeps the two-decimal format; text has "right"
                                            // changed to "left" in the style.
                                            if (strgrdgrouptype == "SUBTOTAL" || data == "SUBTOTAL" || data == "GRANDTOTAL")
                                            {
                                                if (isNumber)
                                                {
                                                    if (ds.Tables[tblIndex].Rows[i][j].ToString().Contains("."))
                                                    {
                                                        ex.Append("<td style=" + excelTotal.ToString() + ">" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        ex.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    ex.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                                }
                                            }
                                            else //else for "if (strgrdgrouptype == "SUBTOTAL" || data == "GRANDTOTAL")"
                                            {
                                                if (isNumber)
                                                {
                                                    if (ds.Tables[tblIndex].Rows[i][j].ToString().Contains("."))
                                                    {
                                                        ex.Append("<td >" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        ex.Append("<td >" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    // Text containing ':' is written unchanged, unless
                                                    // it contains ':{' and its first ':' is not at index
                                                    // 14 or 15; then only the text after that first ':'
                                                    // is kept, so "Code:{x}Value" becomes "{x}Value".
                                                    if (ds.Tables[tblIndex].Rows[i][j].ToString().IndexOf(":") >= 0)
                                                    {
                                                        if (ds.Tables[tblIndex].Rows[i][j].ToString().IndexOf(":") != 14 && ds.Tables[tblIndex].Rows[i][j].ToString().IndexOf(":") != 15)
                                                        {
                                                            if (!ds.Tables[tblIndex].Rows[i][j].ToString().Contains(":{"))
                                                            {
                                                                ex.Append("<td align=left>" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                                            }
                                                            else
                                                            {
                                                                ex.Append("<td align=left>" + ds.Tables[tblIndex].Rows[i][j].ToString().Substring(ds.Tables[tblIndex].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            ex.Append("<td align=left>" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                                        }

                                                    }
                                                    else if (ds.Tables[tblIndex].Rows[i][j].ToString().IndexOf("}") >= 0)
                                                    {
                                                        // Text with no ':' but a '}' keeps what follows the
                                                        // first '}'. AllComments cells that reach the last
                                                        // branch get a 400px minimum width, and other text
                                                        // is left-aligned unchanged.
                                                        ex.Append("<td align=left>" + ds.Tables[tblIndex].Rows[i][j].ToString().Substring(ds.Tables[tblIndex].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                                    }
                                                    else if (ds.Tables[tblIndex].Columns[j].ColumnName != "AllComments")
                                                    {
                                                        ex.Append("<td align=left>" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        ex.Append("<td align=left style='min-width:400px;'>" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // These branches run only for calls with isColumnHeader false;
                                    // they write plain cells and stop the row at the first
                                    // GRANDTOTAL or AVAILABILITY value.
                                    if (isSrno == true && isColumnHeader == false && ds.Tables[tblIndex].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        string data1 = ds.Tables[tblIndex].Rows[i][j].ToString();
                                        if (data1 == "GRANDTOTAL" || data1 == "AVAILABILITY")
                                        {
                                            bStopProcess = true;
                                        }
                                        else
                                        {
                                            ex.Append("<td >" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                        }

                                    }
                                    if (isSrno == false)
                                    {
                                        if (isColumnHeader == true && ds.Tables[tblIndex].Columns[j].ColumnName != "SL")
                                        {
                                            ex.Append("<td >" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                    if (isSrno == false && isColumnHeader == false && ds.Tables[tblIndex].Columns[j].ColumnName != "SL")
                                    {
                                        if (ds.Tables[tblIndex].Columns[j].ColumnName != "GRANDTOTAL")
                                        {
                                            string data1 = ds.Tables[tblIndex].Rows[i][j].ToString();
                                            if (data1 == "GRANDTOTAL" || data1 == "AVAILABILITY")
                                            {
                                                bStopProcess = true;
                                            }
                                            else
                                            {
                                                ex.Append("<td >" + ds.Tables[tblIndex].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                    }
                                }
                            }
                            ex.Append("</tr>");
                        }
                    }
                    ex.Append("</table>");
                    ex.Append(html2);
                    HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                }
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
                this.exp.WriteToLog("TrackingDetails.aspx.cs:Export_Master_Excel()", exp.ToString());
            }
            return ex.ToString();
        }

        /// <summary>
        /// Wraps each style string from session in double quotes so it can follow style= in the
        /// HTML; a missing session value gives an empty pair of quotes.
        /// </summary>
        private void fetchExcelCss()
        {
            excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
            excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
            excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
            excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
            excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
        }

        /// <summary>
        /// True when the text parses as an int or, failing that, as a double under the current
        /// culture: "12" and "1.5" count as numbers, "" and "abc" do not.
        /// </summary>
        private bool IsNumeric(string NDays)
        {
            bool isnum;
            int ndays;
            isnum = int.TryParse(NDays, out ndays);
            if (!isnum)
            {
                double nnDays;
                isnum = double.TryParse(NDays, out nnDays);
            }
            return isnum;
        }



        /// <summary>
        /// Clears the cached result and page index, selects the placeholder, hides the grid and
        /// navigation, and clears lblMsg.
        /// </summary>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["ds"] = null;
            Session["CurrentPageIndex"] = 0;            
            ddlTrackerId.SelectedIndex = 0;
            navigatorsetting(false);
            ErrorMsg("");
        }

        /// <summary>
        /// Keeps the current grid page in session and runs Search again.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {             
            if (isAccessDenied)
            {
                return;
            }
            Session["CurrentPageIndex"] = grdTracker.CurrentPageIndex;
            Search();
        }

        #region Join Method
        /// <summary>
        /// Join two DataTable with Specified DataColumn.
        /// Watch out : 
        /// 1. DataColumn and DataRow
        /// 2. Columns and Rows 
        /// 3. CaseSensitive and CaseInsensitive 
        /// 
        /// </summary>
        /// <param name="First">First DataTable for Join</param>
        /// <param name="Second">Second DataTable for Join</param>
        /// <param name="FJC">First DataColumn for Join</param>
        /// <param name="SJC">Second DataColumn for Join</param>
        /// <returns>DataTable with these two DataTable joined.</returns>
        private static DataTable Join(DataTable First, DataTable Second, DataColumn[] FJC, DataColumn[] SJC)
        {
            //Create Empty Table
            DataTable table = new DataTable("Join");

            // Use a DataSet to leverage DataRelation
            using (DataSet ds = new DataSet())
            {
                //Add Copy of Tables to DataSet , to Avoid error affect to original table
                First.TableName = "First";
                Second.TableName = "Second";
                // Both of the caller's tables have just been renamed First and Second. Copies are
                // added here, so the relation below works on the copies and the caller's rows are
                // not changed.
                ds.Tables.AddRange(new DataTable[] { First.Copy(), Second.Copy() });

                // Join columns are looked up by name in the copies, so FJC and SJC may be columns
                // of the caller's tables.
                DataColumn[] parentcolumns = new DataColumn[FJC.Length];

                for (int i = 0; i < parentcolumns.Length; i++)
                {
                    parentcolumns[i] = ds.Tables[0].Columns[FJC[i].ColumnName];
                }

                DataColumn[] childcolumns = new DataColumn[SJC.Length];
                for (int i = 0; i < childcolumns.Length; i++)
                {
                    childcolumns[i] = ds.Tables[1].Columns[SJC[i].ColumnName];
                }

                // The relation is made without constraints (false), so duplicate parent keys and
                // child rows with no parent are allowed.
                DataRelation relation = new DataRelation(string.Empty, parentcolumns, childcolumns, false);
                ds.Relations.Add(relation);



                // The result has all of First's columns followed by all of Second's; a Second
                // column whose name is already taken gets the suffix _Second, as in ID and
                // ID_Second.
                for (int i = 0; i < First.Columns.Count; i++)
                {
                    table.Columns.Add(First.Columns[i].ColumnName, First.Columns[i].DataType);
                }

                for (int i = 0; i < Second.Columns.Count; i++)
                {
                    if (!table.Columns.Contains(Second.Columns[i].ColumnName))
                    {
                        table.Columns.Add(Second.Columns[i].ColumnName, Second.Columns[i].DataType);
                    }
                    else
                    {
                        table.Columns.Add(Second.Columns[i].ColumnName + "_Second", Second.Columns[i].DataType);

                    }
                }
                // BeginLoadData turns off notifications, index maintenance and constraints while
                // rows load; EndLoadData turns them back on.
                table.BeginLoadData();

                // Each First row with matching Second rows gives one row per match, with First's
                // values followed by Second's; LoadDataRow with true accepts each row.
                foreach (DataRow firstrow in ds.Tables[0].Rows)
                {
                    DataRow[] childrows = firstrow.GetChildRows(relation);
                    if (childrows != null && childrows.Length > 0)
                    {
                        object[] parentarray = firstrow.ItemArray;
                        foreach (DataRow secondrow in childrows)
                        {
                            object[] secondarray = secondrow.ItemArray;
                            object[] joinarray = new object[parentarray.Length + secondarray.Length];
                            Array.Copy(parentarray, 0, joinarray, 0, parentarray.Length);
                            Array.Copy(secondarray, 0, joinarray, parentarray.Length, secondarray.Length);
                            table.LoadDataRow(joinarray, true);
                        }
                    }
                    else
                    {
                        // A First row with no match still gives one row holding only First's
                        // values, with Second's columns left DBNull, as in a left outer join.
                        // First IDs 1 and 2 with two Second rows for ID 1 give three rows: two for
                        // 1 and one for 2.
                        object[] firstarray = firstrow.ItemArray;
                        object[] joinarray = new object[firstarray.Length];
                        Array.Copy(firstarray, 0, joinarray, 0, firstarray.Length);
                        table.LoadDataRow(joinarray, true);
                    }
                }
                table.EndLoadData();
            }
            //Return Join Table
            return table;
        }
        /// <summary>
        /// Join two DataTable with Specified DataColumn.
        /// Watch out : 
        /// 1. DataColumn and DataRow
        /// 2. Columns and Rows 
        /// 3. CaseSensitive and CaseInsensitive 
        /// 
        /// </summary>
        /// <param name="First">First DataTable for Join</param>
        /// <param name="Second">Second DataTable for Join</param>
        /// <param name="FJC">First DataColumn for Join</param>
        /// <param name="SJC">Second DataColumn for Join</param>
        /// <returns>DataTable with these two DataTable joined.</returns>
        private static DataTable Join(DataTable First, DataTable Second, DataColumn FJC, DataColumn SJC)
        {
            //=== Run
            return Join(First, Second, new DataColumn[] { FJC }, new DataColumn[] { SJC });
        }
        /// <summary>
        /// Join two DataTable with Specified DataColumn.
        /// Watch out : 
        /// 1. DataColumn and DataRow
        /// 2. Columns and Rows 
        /// 3. CaseSensitive and CaseInsensitive 
        /// 
        /// </summary>
        /// <param name="First">First DataTable for Join</param>
        /// <param name="Second">Second DataTable for Join</param>
        /// <param name="FJC">First DataColumn for Join</param>
        /// <param name="SJC">Second DataColumn for Join</param>
        /// <returns>DataTable with these two DataTable joined.</returns>
        private static DataTable Join(DataTable First, DataTable Second, string FJC, string SJC)
        {
            //=== Run
            return Join(First, Second, new DataColumn[] { First.Columns[FJC] }, new DataColumn[] { Second.Columns[SJC] });
        }
        #endregion
        /// <summary>
        /// This Event is used to export default columns only.
        /// </summary>
        protected void DefaultExport_Click(object sender, EventArgs e)
        {
            // Exports only the tracker's DefaultReport=1 columns in Sequence order, plus
            // LastComment when the cached table has it. It works on a copy of the cached result,
            // so the projection leaves Session["ds"] as it was; with no cached result nothing
            // happens.
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                Session["ErrorLocation"] = "TrackingDetails.aspx.cs, DefaultExport_Click";
                DataSet dss = (DataSet)Session["ds"];
                if (dss != null)
                {
                    exp = new Export();

                    string trackerName = string.Empty;
                    if (ddlTrackerId.SelectedIndex > 0)
                    {
                        query = string.Format("select top 1 Trackername from dbo.Tracker where ID={0}", ddlTrackerId.SelectedValue);
                        Session["ErrorPosition"] = "Before getting tracker name from   objGen.ReturnScaler()";
                        trackerName = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);
                    }
                    else
                    {
                        trackerName = "Tracker";
                    }
                    Session["ErrorPosition"] = "After getting tracker name from   objGen.ReturnScaler()";
                    ss = System.DateTime.Now.ToString();
                    string heading1 = string.Format("Tracker: {0} as on {1}", trackerName, System.DateTime.Now.ToString("dd MMM yyyy hh:mm:ss"));
                    string htmlStr = "";
                    string UrlPath = string.Empty;
                    string strFullPath = string.Empty;
                    string script = string.Empty;
                    UrlPath = (string)Session["UserName"] + "_Tracker_" + System.DateTime.Now.ToString("yyyyMMMddhhmmss") + ".xls"; ;
                    strFullPath = Server.MapPath(UrlPath);

                    if (File.Exists(strFullPath))
                        File.Delete(strFullPath);

                    Session["ErrorPosition"] = "Before calling Export_Master_Excel()";
                    DataSet dsCopy = dss.Copy();//Data Copy
                    DataTable dt = dsCopy.Tables[0];//Do changes in Default Columns
                    // The same FOR XML PATH join as in Search but without brackets, since
                    // DefaultView.ToTable takes plain column names: "Name,Status," for two default
                    // columns.
                    query = string.Format("(SELECT SUBSTRING((SELECT  ColumnName + ',' FROM TrackerColumns where trackerid={0} and DefaultReport=1 ORDER BY isnull(Sequence,9999) FOR XML PATH('')),0,200000)) ",ddlTrackerId.SelectedValue);
                    string defaultCol = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);
                    if (!string.IsNullOrEmpty(defaultCol))
                    {
                        if (dt.Columns.Contains("LastComment"))
                        {
                            defaultCol = defaultCol + "LastComment,";
                        }
                        // Trimming the trailing comma keeps an empty name out of the split;
                        // "Name,Status,LastComment," gives three names.
                        defaultCol = defaultCol.TrimEnd(',');
                        string[] strArray = defaultCol.Split(',').ToArray();
                        // ToTable(false, names) keeps every row, duplicates included, with only
                        // the listed columns in list order; a name missing from the cached table
                        // makes it throw, and the catch reports that.
                        DataTable faultView = dt.DefaultView.ToTable(false,strArray);
                        DataSet dsss = new DataSet();
                        dsss.Tables.Add(faultView);//Export this modified table
                        // isDefaultExcel true also removes LastCommentOn if it is present.
                        htmlStr = Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], heading1, "", "", "", dsss, true, true, true);
                        StreamWriter oSW = File.AppendText(strFullPath);
                        oSW.WriteLine(htmlStr);
                        oSW.Close();
                        //************Save As Excel*************
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        // conn was opened by the Export_Master_Excel call above; it is closed,
                        // reopened and closed again around the USEEXCELOBJECT lookup.
                        conn.Open();
                        OdbcCommand cm = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", conn);
                        bool isUseExcelObject = Convert.ToBoolean(cm.ExecuteScalar().ToString());
                        conn.Close();

                        if (isUseExcelObject)
                        {
                            objGen.SaveAsExcel(strFullPath);
                        }
                        script = "<script language=JavaScript>window.open('" + UrlPath + "','TrackingDetails','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                            ClientScript.RegisterStartupScript(GetType(), "clientScript", script);                        
                    }
                    else
                    {
                        ErrorMsg("Please define columns for default report!");
                    }
                    // The grid is rebound whether or not default columns were found, so it still
                    // shows after the export postback.
                    BindGrid();
                }
            }
            catch (Exception exp)
            {
                ErrorMsg(exp.Message.ToString());
                this.exp.WriteToLog("TrackingDetails.aspx.cs:DefaultExport_Click()", exp.ToString());
            }
        }
        /// <summary>
        /// Decides whether the current user may open this page. Access is given when CONTROLMASTER
        /// and CONTROLACCESSRIGHTS link the session's LoginId to the control whose Url matches this
        /// page, or when no control has that Url at all. Otherwise it redirects to Menu.aspx and
        /// sets isAccessDenied; any exception sends the user to the login page chosen by
        /// IsOktaLogin.
        /// </summary>
        private void checkAccess()
        {
            try
            {
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string PagePath = HttpContext.Current.Request.FilePath;

                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                string strcmdUrl = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strcmdUrl, con);
                // ODBC '?' markers are positional, so the parameters are added in the order their
                // markers appear. The Url is the request path with every '/' removed:
                // "/TrackingDetails.aspx" becomes "TrackingDetails.aspx", and
                // "/app/TrackingDetails.aspx" becomes "appTrackingDetails.aspx".
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = PagePath.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = PagePath.Replace("/", "");

                // ExecuteScalar gives null when no row comes back. The first command looks for a
                // right for this user; the second checks whether the page is registered at all, so
                // a page with no CONTROLMASTER entry is open to every user.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    this.exp.WriteToLog("TrackingDetails.aspx.cs :Page Load ", "User have access rights");
                }
                else
                {
                    // Redirect with false does not end the request, so the page lifecycle and
                    // postback handlers would still run. CompleteRequest skips the remaining
                    // pipeline steps, and isAccessDenied makes Page_Load and the handlers return
                    // at once.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();                   
                    this.exp.WriteToLog("TrackingDetails.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                    con.Close();
                    return;
                }
                con.Close();
                this.exp.WriteToLog("TrackingDetails.aspx.cs :Page Load ", "");

            }
            catch (Exception ex)
            {
                // Failures, including a connection that will not open, send the user to
                // DefaultOkta.aspx when IsOktaLogin is true and to DynamicLogin.html otherwise.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                this.exp.WriteToLog("TrackingDetails.aspx.cs :Page Load ", ex.ToString());
            }
        }
    }
}
