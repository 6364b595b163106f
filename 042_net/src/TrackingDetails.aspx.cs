/*
 * Lists the rows of one user-chosen tracker table (Tracker_{id}) in a DataGrid whose columns,
 * search inputs and SQL are all built at runtime from that tracker's rows in TrackerColumns.
 * Page_Load runs on every request before the click handlers and reads the user's
 * TrackerAccessRights row into instance flags, which the grid-building and item-binding code read
 * later in the same request. Search builds and runs the SELECT, adds filters from posted search
 * fields, stores the result DataSet in Session["ds"] and builds the grid. Paging, navigator
 * commands and both exports rebuild the grid from that session copy through BindGrid instead of
 * querying again. The exports render the stored rows as an HTML table, write it to a .xls file
 * under the site and open it in a new browser window with a startup script.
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
using System.IO;
using System.Web.Services;
using AjaxControlToolkit;
using System.Linq;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;

public partial class TrackingDetails : System.Web.UI.Page
{
    #region variables
    /// <summary>
    /// Helper through which the page sends its SQL (ExecuteSQL, ReturnScaler, FillCombo,
    /// ExecuteSQLStmt). Each call is passed the ConnectionString app setting rather than the open
    /// con field.
    /// </summary>
    GenClass objGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Shared SQL text that many methods overwrite before use. getConcatedSearchQuery receives it
    /// as a parameter and returns it extended, so it must not be reassigned between building the
    /// base SELECT and appending the search clauses.
    /// </summary>
    string query = string.Empty;
    /// <summary>
    /// Opened and closed within Page_Load only. The queries below go through objGen and do not use
    /// it.
    /// </summary>
    OdbcConnection con;
    /// <summary>
    /// Scratch fields reassigned by Search, getColumns, getDatasetForSearchFields,
    /// getConcatedSearchQuery, fillCombos and BindGrid. A call to any of these replaces what an
    /// earlier one left, so the search result is kept in Session["ds"] and not in ds.
    /// </summary>
    DataSet ds; DataTable dt;
    string UserId = string.Empty;
    DataSet dsColumns;
    /// <summary>
    /// Written only by the navigator command handlers, from the page count and the item count they
    /// store in session.
    /// </summary>
    int Oldds = 0;
    int PageCount = 0;
    DataTable dtAccessRights;
    DataSet dsAccessRights;
    /// <summary>
    /// All four flags start false on each request because the page object is rebuilt. They only
    /// become true in Page_Load, when a tracker is selected and a TrackerAccessRights row exists
    /// for the user.
    /// </summary>
    bool isEditRight = false;
    bool isDeleteRight = false;
    bool isCommentRight = false;
    bool isAddRight = false;
    /// <summary>
    /// Used only by Delete_Command to write an audit log entry for each soft delete.
    /// </summary>
    AreaTree auditTrail = new AreaTree();
    public string FullFilePath, OnlyFileName;
    public int FirstMonth;
    public DataTable DataGrid1;
    public string errorLocation;
    public string errorPosition;
    private string distname;
    private string brandalias;
    private int cnt;
    /// <summary>
    /// Style strings for the export HTML, set by fetchExcelCss from session values and wrapped in
    /// double quotes so they can follow "style=" directly.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;
    /// <summary>
    /// Opened by Export_Master_Excel for its settings lookups and closed in that method's finally
    /// block.
    /// </summary>
    private OdbcConnection conn;
    public string filepath = "";
    #endregion
    #region page events
    /// <summary>
    /// Runs on every request, first load and postback alike, before button and grid events. It sets
    /// the rights flags and btnAdd's state so that later handlers in the same request can rely on
    /// them. On the first load only, it also sets up paging and fills the tracker list.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // ErrorPosition and ErrorLocation are session breadcrumbs that record the step
            // reached. Later checkpoints in this and other methods overwrite them.
            Session["ErrorPosition"] = "Before OdbcConnection";
            Session["ErrorLocation"] = "TrackingDetails.aspx.cs, Page_Load Event";
            // The page size is fixed at 7 on every load and read back below. For example, 20
            // result rows give pages of 7, 7 and 6.
            Session["RowCount7"] = 7;
            UserId = Convert.ToString(Session["UserId"]);
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // The handler disables the button in the browser and then posts back itself through
            // the generated postback reference. A button disabled by the first statement would not
            // otherwise submit, and a second click cannot send a duplicate request.
            this.Export.Attributes.Add("onclick", "this.disabled=true;" + Page.ClientScript.GetPostBackEventReference(this.Export, "").ToString());
            DefaultExport.Attributes.Add("onclick", "this.disabled=true;" + Page.ClientScript.GetPostBackEventReference(DefaultExport, "").ToString());
            con.Open();

            #region IsEdit Access Rights
            // On a postback the dropdown already holds the posted selection during Load, so the
            // chosen tracker is known here. Index 0 is the "Select Value" placeholder.
            if (ddlTrackerId.SelectedIndex > 0)
            {
                Session["TrackerId"] = Convert.ToString(ddlTrackerId.SelectedValue);
            }
            // btnAdd is disabled by default on every request and is re-enabled below only when the
            // rights row grants IsAdd.
            btnAdd.Enabled = false;
            if (ddlTrackerId.SelectedIndex > 0)
            {
                // Single quotes in the user id are doubled so the string literal stays closed.
                // "top 1" means only the first matching rights row is used.
                query = string.Format("Select top 1 * from dbo.TrackerAccessRights where UserId='{0}' and TrackerId={1}", Convert.ToString(Session["UserID"]).Replace("'", "''"), ddlTrackerId.SelectedValue);
                dsAccessRights = new DataSet();
                dsAccessRights = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (dsAccessRights != null && dsAccessRights.Tables.Count > 0 && dsAccessRights.Tables[0].Rows.Count > 0)
                {
                    dtAccessRights = dsAccessRights.Tables[0];
                    // Each flag is tested for an empty string first because a NULL column converts
                    // to an empty string, and Convert.ToBoolean would throw on DBNull. A NULL
                    // right therefore counts as not granted.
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

                    // The double-click guard is attached whenever a rights row exists. Without
                    // IsAdd the button still stays disabled from the default set above.
                    btnAdd.Attributes.Add("onclick", "this.disabled=true;" + Page.ClientScript.GetPostBackEventReference(this.btnAdd, "").ToString());
                    if (!string.IsNullOrEmpty(Convert.ToString(dtAccessRights.Rows[0]["IsAdd"])) && Convert.ToBoolean(dtAccessRights.Rows[0]["IsAdd"]))
                    {
                        isAddRight = true;
                        btnAdd.Enabled = true;
                    }
                }
            }
            #endregion

            // These first-load steps reset the page index, clear and hide the grid and navigators,
            // apply the page size and bind the tracker list.
            if (!IsPostBack)
            {
                Session["ErrorLocation"] = "Error in TrackingDetails.aspx.cs:In Page_Load()";
                Session["ErrorPosition"] = "Before select Query";
                Session["CurrentPageIndex"] = 0;
                navigatorsetting(false);
                // A value of 0 or less would turn paging off, so all rows would show on one page.
                int pagecounte = Convert.ToInt32(Session["RowCount7"]);
                if (pagecounte > 0)
                {
                    grdTracker.AllowPaging = true;
                    grdTracker.PageSize = pagecounte;
                }
                else
                {
                    grdTracker.AllowPaging = false;
                }
                query = @"select ID,TrackerName from dbo.tracker";
                ddlTrackerId.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlTrackerId.DataTextField = "TrackerName";
                ddlTrackerId.DataValueField = "ID";
                ddlTrackerId.DataBind();
                // The placeholder is inserted after binding so that it sits at index 0. Throughout
                // the page, SelectedIndex > 0 means that a real tracker is chosen.
                ddlTrackerId.Items.Insert(0, "Select Value");
            }
        }
        catch (Exception ex)
        {
            // Failures show the message in lblMsg and are logged; the request still renders.
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:Page_Load()", ex.ToString());
        }
        finally
        {
            // con is closed whether or not an exception was thrown.
            if (con != null)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Called for every grid item, header and footer included. FindControl returns null on items
    /// without the link buttons, hence the null checks. The rights flags come from Page_Load in the
    /// same request, so a user without the right gets links that cannot fire on the client or on
    /// the server.
    /// </summary>
    protected void grdTracker_ItemDataBound(Object sender, DataGridItemEventArgs e)
    {
        if (!isDeleteRight)
        {
            LinkButton lnkdelete = (LinkButton)e.Item.FindControl("lnkdelete");
            if (lnkdelete != null)
            {
                lnkdelete.Attributes["OnClick"] = "return false;";      //disable the click event using javascript
                lnkdelete.Attributes.Add("disable", "disable");
                lnkdelete.Attributes.Add("cursor", "default");
                lnkdelete.Enabled = false;      //to make it disable when sever side event fires
                lnkdelete.OnClientClick = "return false;";      //to make it disable on clientside
            }
        }
        if (!isEditRight)
        {
            LinkButton lnkEdit = (LinkButton)e.Item.FindControl("lnkEdit");
            if (lnkEdit != null)
            {
                lnkEdit.Attributes["OnClick"] = "return false;";      //disable the click event using javascript
                lnkEdit.Attributes.Add("disable", "disable");
                lnkEdit.Attributes.Add("cursor", "default");
                lnkEdit.Enabled = false;      //to make it disable when sever side event fires
                lnkEdit.OnClientClick = "return false;";      //to make it disable on clientside
            }
        }
    }
    private void DataGrid1_ItemDataBound(Object sender, DataGridItemEventArgs e)
    {
        string columnTitle = e.Item.Cells[0].Text;
        string type = e.Item.ItemType.ToString();
        if (type != "Header")
        {

        }
    }
    /// <summary>
    /// Only Load and Export.Click are attached here, before base.OnInit, so they are in place for
    /// this request's Load and postback events.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
        this.Export.Click += new System.EventHandler(this.Export_Click);
    }
    #endregion
    #region btn & grd click events
    /// <summary>
    /// A new search always starts at the first page.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        Session["CurrentPageIndex"] = 0;
        Search();
    }
    /// <summary>
    /// Builds the SELECT in stages: the configured column list, then [ID], then the comment columns
    /// the table really has, then LastEditDate and IsDelete, then the date filter, the search
    /// clauses and the sort. It then runs the query, reformats AllComments, stores the result in
    /// session and builds the grid. Exceptions are only logged; no message is shown.
    /// </summary>
    public void Search()
    {
        try
        {
            Session["ErrorLocation"] = "TrackingDetails.aspx.cs, Search Event";
            if (ddlTrackerId.SelectedIndex > 0)
            {
                ///get columns
                Session["ErrorPosition"] = "Before calling dsColumns";
                // getColumns also overwrites the shared ds field; dsColumns keeps its own
                // reference.
                dsColumns = getColumns(Convert.ToInt32(ddlTrackerId.SelectedValue));
                Session["TrackerId"] = Convert.ToString(ddlTrackerId.SelectedValue);
                // The grid is cleared first so that rows from an earlier search do not stay on
                // screen when this search fails or finds nothing.
                grdTracker.DataSource = null;
                grdTracker.DataBind();
                lblMsg.Text = "";
                //get the column name which has hyperlink
                query = @"select top 1 ColumnName from dbo.trackercolumns where isHyperLink=1";
                // The note is only set when some column is flagged isHyperLink. Otherwise lblNote
                // keeps its previous text.
                Session["ErrorPosition"] = "Before calling ReturnScaler";
                string columnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (!string.IsNullOrEmpty(columnName))
                {
                    lblNote.Text =string.Format( "Note: Click ID to see all the related comments and click on the {0} to enter comments.",columnName);
                }
                //Build the query
                query = @"(SELECT SUBSTRING((SELECT '[' + ColumnName + '],' FROM TrackerColumns where trackerid=" + Convert.ToString(ddlTrackerId.SelectedValue) + " ORDER BY isnull(Sequence,9999) FOR XML PATH('')),0,200000)) ";
                // The preceding query uses FOR XML PATH('') to concatenate each of the tracker's
                // column names as "[Name]," into one string. Names are ordered by Sequence, with
                // NULL sequences sorting last as 9999. For example, Owner (1), Status (2) and
                // Notes (NULL) give "[Owner],[Status],[Notes],".
                string columnsList = string.Empty;
                columnsList = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (!string.IsNullOrEmpty(columnsList))
                {
                    // The tokens from Split keep their brackets. When the prefix is applied, the
                    // trailing comma is cut and [ID] goes first: "[Owner],[Status]," becomes "
                    // [ID], [Owner],[Status]".
                    if (!columnsList.Split(',').Contains("ID"))
                    {
                        columnsList = columnsList.TrimEnd(',');
                        columnsList = " [ID], " + columnsList;
                    }
                    DataSet dsLcAlls = new DataSet();
                    // INFORMATION_SCHEMA reports whether Tracker_{id} physically has LastComment
                    // or AllComments. Only the columns found are appended, so the SELECT never
                    // names a column the table lacks.
                    query = @"SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE table_name = 'Tracker_" + Convert.ToString(ddlTrackerId.SelectedValue) + "' and COLUMN_NAME in ('LastComment','AllComments')";
                    dsLcAlls = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    if (dsLcAlls!= null && dsLcAlls.Tables[0].Rows.Count > 0 && dsLcAlls.Tables.Count>0)
                    {
                        // Each comment column found is appended in the order the rows come back.
                        // For example, " [ID], [Owner]" with only LastComment present becomes "
                        // [ID], [Owner] ,[LastComment] ".
                        DataTable dtDeailsHeaders = dsLcAlls.Tables[0];
                        for (int k = 0; k < dtDeailsHeaders.Rows.Count; k++)
                        {
                            string columnNameHeader = dtDeailsHeaders.Rows[k]["COLUMN_NAME"].ToString();
                            if (dtDeailsHeaders.Rows[k]["COLUMN_NAME"].ToString() == "LastComment")
                            {
                                columnsList = columnsList.TrimEnd(',');
                                columnsList += " ,[LastComment] ";
                            }
                            if (dtDeailsHeaders.Rows[k]["COLUMN_NAME"].ToString() == "AllComments")
                            {
                                columnsList = columnsList.TrimEnd(',');
                                columnsList += " ,[AllComments] ";
                            }

                        }
                        // Both branches append [LastEditDate] and [IsDelete]. CreateDynamicGrid
                        // skips both columns and Export_Master_Excel removes them, so they never
                        // show.
                        columnsList = columnsList.TrimEnd(',');
                        columnsList += " ,[LastEditDate],[IsDelete] ";
                    }
                    else
                    {
                        columnsList = columnsList.TrimEnd(',');
                        columnsList += " ,[LastEditDate],[IsDelete] ";
                       }
                   
                }
                else
                {
                    // With no configured columns, every physical column is selected. That includes
                    // LastEditDate and IsDelete, which the grid and export then drop.
                    columnsList = "*";
                }


                // Tracker "1" alone gets an extra LastCommentOn column. It is the latest
                // EntryDateTime in TrackerDetails_1 for each row, formatted as text with "00"
                // appended after the final colon. The grid hides this column; the full export
                // keeps it.
                if (Convert.ToString(ddlTrackerId.SelectedValue) == "1")
                {
                    query = @"SELECT " + columnsList + ",(select max(FORMAT(EntryDateTime, 'dd-MMM-yyyy hh:mm:ss:'))+'00' from dbo.TrackerDetails_"+Convert.ToString(ddlTrackerId.SelectedValue)+" where TrackerID_ID=t.ID) as 'LastCommentOn' FROM DBO.TRACKER_" + Convert.ToString(ddlTrackerId.SelectedValue) + " t where isnull(IsDelete,0)=0 ";
                }
                else
                {
                    query = @"SELECT " + columnsList + " FROM DBO.TRACKER_" + Convert.ToString(ddlTrackerId.SelectedValue) + " t where isnull(IsDelete,0)=0 ";
                }
              
             
                Session["ErrorPosition"] = "Before calling getConcatedSearchQuery()";
                // Today and Yesterday compare the date part of LastEditDate with the server's
                // current date. That date is written into the SQL literal through DateTime's
                // default string form. Any other filter value adds no clause.
                if (ddlFilter.SelectedIndex > 0)
                {
                    switch (ddlFilter.SelectedValue)
                    {
                        case "Today":
                            query += string.Format(" and cast(LastEditDate as date) =cast('{0}' as date) ", DateTime.Now);
                            break;
                        case "Yesterday":
                            query += string.Format(" and cast(LastEditDate as date) =cast('{0}' as date) ", DateTime.Now.AddDays(-1));
                            break;
                    }
                }
                // The base query already contains " where" (the IsDelete filter), so each clause
                // added here starts with " and".
                query = getConcatedSearchQuery(query);
                query += "Order by LastEditDate desc";                
                Session["ErrorPosition"] = "After calling getConcatedSearchQuery()";
                ds = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    string niceMarkup = string.Empty;
                    // Each AllComments value is split on '[', empty pieces are dropped, and each
                    // piece is re-prefixed with '[', trimmed and joined with "<br>". The last 4
                    // characters remove the final "<br>". For example, "[a] x [b] y" becomes "[a]
                    // x<br>[b] y".
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        if (ds.Tables[0].Columns.Contains("AllComments"))
                        {
                            niceMarkup = Convert.ToString(ds.Tables[0].Rows[i]["AllComments"]);
                            if (!string.IsNullOrEmpty(niceMarkup))
                            {
                                string[] words = niceMarkup.Split('[');
                                niceMarkup = string.Empty;
                                foreach (string item in words)
                                {
                                    if (!string.IsNullOrEmpty(item))
                                    {
                                        niceMarkup = niceMarkup + "[" + item.Trim() + "<br>";
                                    }
                                }
                                if (!string.IsNullOrEmpty(niceMarkup))
                                {
                                    niceMarkup = niceMarkup.Substring(0, niceMarkup.Length - 4);
                                    ds.Tables[0].Rows[i]["AllComments"] = niceMarkup;
                                }
                            }
                        }
                    }
                    //check for default report columns
                    query = string.Format("select count(1) from dbo.TrackerColumns where TrackerId={0} and DefaultReport=1",ddlTrackerId.SelectedValue);
                    // The Default export button is shown only when at least one column of this
                    // tracker has DefaultReport=1.
                    int defaultRptCount = Convert.ToInt32(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query));
                    if (defaultRptCount>0)
                    {
                        DefaultExport.Enabled=true;
                        DefaultExport.Visible = true;
                    }
                    else
                    {
                        DefaultExport.Enabled = false;
                        DefaultExport.Visible = false;
                    }
                    // The session copy is what BindGrid, the navigator commands and both exports
                    // read later, so they show and export exactly this result without querying
                    // again.
                    Session["ds"] = ds;
                    // The page index must be set before binding. Go and Delete reset it to 0,
                    // while Edit and Add keep the current page.
                    grdTracker.CurrentPageIndex = Convert.ToInt32(Session["CurrentPageIndex"]);
                    dt = new DataTable();
                    dt = ds.Tables[0];
                    Session["ErrorPosition"] = "Before calling CreateDynamicGrid()";
                    CreateDynamicGrid(dt);
                    // navigatorsetting(true) also rebuilds the search fields and their dropdown
                    // options, which overwrites the ds and dt fields after the result has been
                    // stored.
                    navigatorsetting(true);
                }
                else
                {
                    // An empty result clears the session copy, so paging afterwards has nothing to
                    // rebind.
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
        catch (Exception ex)
        {
            exp.WriteToLog("TrackingDetails.aspx.cs:Search()", ex.ToString());
        }
    }
    /// <summary>
    /// Marks the row with IsDelete=1, so the isnull(IsDelete,0)=0 filter in Search hides it. The
    /// method then writes an audit entry and reruns Search from page 0. If the placeholder tracker
    /// is selected, Convert.ToInt32 throws a FormatException, which the catch shows as the message.
    /// </summary>
    protected void Delete_Command(object sender, CommandEventArgs e)
    {
        try
        {
            if (Convert.ToInt32(ddlTrackerId.SelectedValue) > 0)
            {
                // CommandArgument is parsed as the row ID; an ID of 0 or less does nothing.
                int ID = Convert.ToInt32(e.CommandArgument.ToString());
                if (ID > 0)
                {
                    query = string.Format("Update dbo.Tracker_{0} set [IsDelete]=1 where ID={1}", Convert.ToInt32(ddlTrackerId.SelectedValue), ID);
                    objGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    Session["CurrentPageIndex"] = 0;
                    string curMsg = "Tracker: User clicked Delete button for table Tracker_" + ddlTrackerId.SelectedValue + " in GridView for ID=" + ID;
                    // The audit timestamp uses a 12-hour "hh" clock with no AM/PM marker.
                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, Convert.ToString(Session["UserId"]), curMsg, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    Search();
                }
            }
            else
            {
                ErrorMsg("Please select tracker.");
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:Delete_Command()", ex.ToString());
        }
    }
    /// <summary>
    /// Editing happens in another page, opened by the client-side EditTracker function through a
    /// startup script. ScriptManager registration lets the script run on partial-page postbacks
    /// too. The grid is then rebuilt through Search, staying on the current page.
    /// </summary>
    protected void Edit_Command(object sender, CommandEventArgs e)
    {
        try
        {
            int ID = Convert.ToInt32(e.CommandArgument.ToString());
            if (ID > 0)
            {
                string filepath = string.Format("EditTracker.aspx?TrackerIdId={0}", Convert.ToString(ID));
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "EditTracker", "EditTracker('" + filepath + "');", true);
                Session["CurrentPageIndex"] = grdTracker.CurrentPageIndex;
                Search();
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:Delete_Command()", ex.ToString());
        }
    }
    #endregion
    #region fill grid methods
    /// <summary>
    /// Adds one grid column per result column except LastEditDate, IsDelete and LastCommentOn, then
    /// binds. Columns are appended to whatever grdTracker.Columns already holds; nothing here
    /// clears them. For example, ID, Status (the hyperlink column), Owner and LastEditDate give an
    /// ID link, a Status link and an Owner text column.
    /// </summary>
    protected void CreateDynamicGrid(DataTable dt)
    {
        try
        {
            Session["ErrorLocation"] = "TrackingDetails.aspx.cs, CreateDynamicGrid";
            // Unlike the note lookup in Search, this lookup is limited to the selected tracker, so
            // the comment link goes on that tracker's own hyperlink column.
            query = @"select top 1 ColumnName from dbo.trackercolumns where isHyperLink=1 and TrackerId="+Convert.ToString(ddlTrackerId.SelectedValue);
            Session["ErrorPosition"] = "Before calling ReturnScaler()";
            string columnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            Session["ErrorPosition"] = "Before foreach loop";
            foreach (DataColumn dc in dt.Columns)
            {
                if (dc.ColumnName != "LastEditDate" && dc.ColumnName != "IsDelete" && dc.ColumnName!= "LastCommentOn")
                {
                    // The ID column becomes a link that passes the row ID to the client-side
                    // ShowComments function.
                    if (dc.ColumnName == "ID")
                    {
                        HyperLinkColumn hyperlink = new HyperLinkColumn();
                        hyperlink.HeaderText = "<B>" + dc.ColumnName + "</B>";
                        hyperlink.DataNavigateUrlField = "ID";
                        hyperlink.DataNavigateUrlFormatString = "javascript:ShowComments('Comments.aspx?TrackerIdId={0}');";
                        hyperlink.DataTextField = "ID";
                        grdTracker.Columns.Add(hyperlink);
                    }
                    else if (!string.IsNullOrEmpty(columnName) && dc.ColumnName.Equals(columnName))
                    {
                        // With the comment right, the hyperlink column opens the comment popup for
                        // that row's ID. Without it, the link points to "#" and gets the
                        // DisableEdit CSS class.
                        if (isCommentRight)
                        {
                            HyperLinkColumn hyperlink = new HyperLinkColumn();
                            hyperlink.HeaderText = "<B>" + dc.ColumnName + "</B>";
                            hyperlink.DataNavigateUrlField = "ID";
                            hyperlink.DataNavigateUrlFormatString = "javascript:EnterComments('TrackingPopup.aspx?TrackerIdId={0}');";
                            hyperlink.DataTextField = dc.ColumnName;
                            grdTracker.Columns.Add(hyperlink);
                        }
                        else
                        {
                            HyperLinkColumn hyperlink = new HyperLinkColumn();
                            hyperlink.HeaderText = "<B>" + dc.ColumnName + "</B>";
                            hyperlink.DataNavigateUrlFormatString = "#";
                            hyperlink.DataTextField = dc.ColumnName;
                            hyperlink.ItemStyle.CssClass = "DisableEdit";
                            grdTracker.Columns.Add(hyperlink);
                        }
                    }
                    else
                    {
                        BoundColumn oBoundColumn = new BoundColumn();
                        oBoundColumn.HeaderText = "<B>" + dc.ColumnName + "</B>";
                        oBoundColumn.DataField = dc.ColumnName;
                        grdTracker.Columns.Add(oBoundColumn);
                    }
                }
            }
            Session["ErrorPosition"] = "Before binding grdTracker";
            grdTracker.DataSource = dt;
            grdTracker.DataBind();
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:CreateDynamicGrid()", ex.ToString());
        }
    }
    protected void img_Click(object sender, ImageClickEventArgs e)
    {
    }
    /// <summary>
    /// Fills the dropdowns that CreateDynamicSearchFields created, so it must run after them;
    /// navigatorsetting calls the two in that order. Each option list comes from the column's
    /// DataValues text.
    /// </summary>
    protected void fillCombos()
    {
        try
        {
            Session["ErrorLocation"] = "TrackingDetails.aspx.cs, fillCombos()";
            query = string.Format("select * from dbo.trackercolumns where TrackerId={0} and isSearch=1 and isnull(dataValues,'')!='' ", Convert.ToString(ddlTrackerId.SelectedValue));
            Session["ErrorPosition"] = "Before getting dataset from objGen.ExecuteSQL()";
            dsColumns = new DataSet();
            dsColumns = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (dsColumns != null && dsColumns.Tables.Count > 0 && dsColumns.Tables[0].Rows.Count > 0)
            {
                dt = dsColumns.Tables[0];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string DropDownValues = Convert.ToString(dt.Rows[i]["DataValues"]);
                    if (!string.IsNullOrEmpty(DropDownValues))
                    {
                        #region fill dropdownlist
                        string[] ary = new string[] { };
                        // ':' takes priority over '|'. "Open|Closed" gives two items, "A:B|C"
                        // gives "A" and "B|C", and a value with neither separator gives an empty
                        // array, so that dropdown is left unfilled.
                        if (DropDownValues.Contains(":"))
                        {
                            ary = DropDownValues.Split(':');
                        }
                        else if (DropDownValues.Contains("|"))
                        {
                            ary = DropDownValues.Split('|');
                        }

                        if (ary.Length > 0)
                        {
                            DataTable dt1 = new DataTable();
                            dt1.Columns.Add("ID", typeof(string));
                            dt1.Columns.Add("VALUE", typeof(string));
                            for (int k = 0; k < ary.Length; k++)
                            {
                                dt1.Rows.Add(Convert.ToString(ary[k]), Convert.ToString(ary[k]));
                            }
                            // The lookup ID uses the named ColumnName field, while the creating
                            // code uses column ordinal 2 of TrackerColumns. The two match only
                            // while ColumnName stays the third column.
                            DropDownList ddnDir = (DropDownList)tblDynamic.FindControl("txt" + Convert.ToString(dsColumns.Tables[0].Rows[i]["ColumnName"]));
                            if (ddnDir != null)
                            {
                                Session["ErrorPosition"] = "Before binding Dropdown";
                                ddnDir.DataSource = dt1;
                                ddnDir.DataTextField = "ID";
                                ddnDir.DataValueField = "VALUE";
                                ddnDir.DataBind();
                                // The placeholder is appended after the real options and selected.
                                // getConcatedSearchQuery ignores the posted value "Select Value".
                                ddnDir.Items.Add("Select Value");
                                ddnDir.SelectedValue = "Select Value";
                            }
                        }
                        #endregion
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:fillCombos()", ex.ToString());
        }
    }
    /// <summary>
    /// Builds a label and an input for each searchable column: a dropdown when DataValues is set, a
    /// from/to date pair when DataType contains DATE, and a text box otherwise. Input IDs are "txt"
    /// plus the column name, which is the key getConcatedSearchQuery reads from the posted form.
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
            HtmlTableRow row = new HtmlTableRow();
            // cnt becomes 2 after the first field and never returns to 1. Only one HtmlTableRow is
            // created, and every field's spacer, label and input cells are added to that same row.
            int cnt = 1;
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (cnt == 1)
                    {
                        row = new HtmlTableRow();
                        row.EnableViewState = true;
                    }

                    HtmlTableCell td0 = new HtmlTableCell();
                    td0.Width = "9px";
                    row.Cells.Add(td0);

                    HtmlTableCell td = new HtmlTableCell();
                    td.Align = "Left";

                    System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
                    lbl.ID = "lbl" + i.ToString();
                    // Column ordinal 2 of the TrackerColumns row is used as the column name for
                    // the label text and all control IDs.
                    lbl.Text = Convert.ToString(ds.Tables[0].Rows[i][2]) + " :";
                    lbl.CssClass = "tblLabel1";
                    lbl.EnableViewState = true;
                    lbl.Attributes.Add("runat", "server");
                    td.Controls.Add(lbl);

                    row.Cells.Add(td);

                    HtmlTableCell td1 = new HtmlTableCell();
                    td1.Width = "150px";
                    td1.Align = "Left";
                    string dataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                    string DropDownValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);

                    if (!string.IsNullOrEmpty(DropDownValues))
                    {
                        #region fill dropdownlist
                        string[] ary = new string[] { };
                        if (DropDownValues.Contains(":"))
                        {
                            ary = DropDownValues.Split(':');
                        }
                        else if (DropDownValues.Contains("|"))
                        {
                            ary = DropDownValues.Split('|');
                        }

                        DataTable dt = new DataTable();
                        dt.Columns.Add("ID", typeof(string));
                        dt.Columns.Add("VALUE", typeof(string));
                        for (int k = 0; k < ary.Length; k++)
                        {
                            dt.Rows.Add(Convert.ToString(ary[k]), Convert.ToString(ary[k]));
                        }
                        System.Web.UI.WebControls.DropDownList ddnDir = new System.Web.UI.WebControls.DropDownList();
                        ddnDir.ID = "txt" + ds.Tables[0].Rows[i][2].ToString();
                        // An ID field is rendered disabled. Browsers do not submit disabled
                        // inputs, so no ID filter comes back in the form.
                        if (Convert.ToString(ds.Tables[0].Rows[i][2]).ToUpper() == "ID")
                        {
                            ddnDir.Attributes.Add("Disabled", "True");
                        }
                        ddnDir.CssClass = "txtbox";
                        ddnDir.Width = 150;
                        ddnDir.EnableViewState = true;
                        ddnDir.Attributes.Add("runat", "server");
                        td1.Controls.Add(ddnDir);
                        #endregion
                    }
                    else if (!dataType.ToUpper().Contains("DATE"))
                    {
                        TextBox txtBox = new TextBox();
                        txtBox.ID = "txt" + Convert.ToString(ds.Tables[0].Rows[i][2]);
                        if (Convert.ToString(ds.Tables[0].Rows[i][2]).ToUpper() == "ID")
                        {
                            txtBox.Attributes.Add("Disabled", "True");
                        }
                        txtBox.CssClass = "txtbox";
                        txtBox.Width = 150;
                        txtBox.EnableViewState = true;
                        txtBox.Attributes.Add("runat", "server");
                        td1.Controls.Add(txtBox);
                    }
                    else
                    {
                        // A date column gets two text boxes: "txt"+name for the start and
                        // "txt"+name+"1" for the end. getConcatedSearchQuery needs both before it
                        // adds a BETWEEN clause.
                        TextBox txtBox = new TextBox();
                        txtBox.ID = "txt" + Convert.ToString(ds.Tables[0].Rows[i][2]);
                        txtBox.CssClass = "txtbox";
                        txtBox.Width = 75;
                        txtBox.EnableViewState = true;

                        txtBox.Attributes.Add("PlaceHolder", "From Date");
                        txtBox.Attributes.Add("runat", "server");

                        // Each CalendarExtender is tied to its text box by TargetControlID, and
                        // both are placed in the same cell. The picker writes dates as
                        // dd-MMM-yyyy.
                        CalendarExtender CalendarExtender1 = new CalendarExtender();
                        CalendarExtender1.ID = "ajaxCalendar" + Convert.ToString(ds.Tables[0].Rows[i][2]);
                        CalendarExtender1.Format = "dd-MMM-yyyy";
                        CalendarExtender1.TargetControlID = txtBox.ID;

                        td1.Controls.Add(txtBox);
                        td1.Controls.Add(CalendarExtender1);

                        txtBox = new TextBox();
                        txtBox.ID = "txt" + Convert.ToString(ds.Tables[0].Rows[i][2]) + "1";
                        txtBox.CssClass = "txtbox";
                        txtBox.Attributes.Add("PlaceHolder", "To Date");
                        txtBox.Width = 75;
                        txtBox.EnableViewState = true;
                        txtBox.Attributes.Add("runat", "server");

                        CalendarExtender1 = new CalendarExtender();
                        CalendarExtender1.ID = "ajaxCalendar" + Convert.ToString(ds.Tables[0].Rows[i][2]) + "1";
                        CalendarExtender1.Format = "dd-MMM-yyyy";
                        CalendarExtender1.TargetControlID = txtBox.ID;

                        td1.Controls.Add(txtBox);
                        td1.Controls.Add(CalendarExtender1);
                    }
                    row.Cells.Add(td1);
                    tblDynamic.Rows.Add(row);
                    cnt++;
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:CreateDynamicSearchFields()", ex.ToString());
        }
    }
    /// <summary>
    /// Returns the tracker's TrackerColumns rows with IsSearch=1 and also leaves them in the shared
    /// ds field. If ExecuteSQL throws, the message is shown and the empty DataSet assigned just
    /// before the query is returned.
    /// </summary>
    protected DataSet getDatasetForSearchFields(int id)
    {
        try
        {
            Session["ErrorLocation"] = "TrackingDetails.aspx.cs, getDatasetForSearchFields()";
            ds = new DataSet();
            query = string.Format("SELECT * FROM DBO.TrackerColumns  where TrackerId={0} and IsSearch=1",id);
            Session["ErrorPosition"] = "Before calling objGen.ExecuteSQL()";
            ds = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:getDatasetForSearchFields()", ex.ToString());
        }
        return ds;
    }
    #endregion
    #region transactions
    /// <summary>
    /// Rebuilds the grid from Session["ds"] without querying the database, at whatever
    /// CurrentPageIndex the caller has set. With no session copy it leaves the grid unchanged.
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
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
        }
    }
    /// <summary>
    /// The new page index must be set before BindGrid, because binding uses it to pick the rows.
    /// </summary>
    private void grdTracker_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        grdTracker.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }
    #endregion
    #region Page messages
    protected void SuccessMsg(string value)
    {
        try
        {
            lblMsg.Text = value;
            lblMsg.ForeColor = System.Drawing.Color.Green;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TrackingDetails.aspx.cs:SuccessMsg()", ex.ToString());
        }
    }
    /// <summary>
    /// The same lblMsg serves for errors and successes; only the colour differs. ErrorMsg("")
    /// clears the message.
    /// </summary>
    protected void ErrorMsg(string value)
    {
        try
        {
            lblMsg.Text = value;
            lblMsg.ForeColor = System.Drawing.Color.Red;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TrackingDetails.aspx.cs:ErrorMsg()", ex.ToString());
        }
    }
    #endregion
    #region export
    /// <summary>
    /// Exports all columns of the stored search result. The title comes from the Tracker table. The
    /// HTML is written to a .xls file under the site, optionally converted by SaveAsExcel when
    /// Session["IsExcel"] is true, and opened in a new window. The grid is then rebuilt from
    /// session.
    /// </summary>
    private void Export_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "TrackingDetails.aspx.cs, Export_Click";
            var t = new Export();
            string title = string.Empty;
            if (ddlTrackerId.SelectedIndex > 0)
            {
                query = string.Format("select top 1 Trackername from dbo.Tracker where ID={0}", ddlTrackerId.SelectedValue);
                Session["ErrorPosition"] = "Before getting tracker name from   objGen.ReturnScaler()";
                title = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            }
            else
            {
                title = "Tracker";
            }
            Session["ErrorPosition"] = "After getting tracker name from   objGen.ReturnScaler()";
            string curDate = DateTime.Now.ToString();
            string ReporTTitle = "Tracker: " + title + " as on " + DateTime.Now.ToString("dd MMM yyyy hh:mm:ss");
            string result = "";
            string filepath = string.Empty;
            string fullPath = string.Empty;
            string script = string.Empty;
            // The name is the session UserName, then "_Tracker_", then the current time as
            // yyyyMMMddhhmmss (month abbreviation, 12-hour clock), then ".xls". For example, user
            // U gets "U_Tracker_<timestamp>.xls". An existing file of that name is deleted because
            // AppendText would otherwise add to it.
            filepath = Session["UserName"] + "_Tracker_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            fullPath = Server.MapPath(filepath);
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlTextWriter = new HtmlTextWriter(stringWriter);
            Session["ErrorPosition"] = "Before calling Export_Master_Excel()";
            // Column headers and the first rendering branch are on, and isDefaultExcel is false,
            // so LastCommentOn stays in this export.
            result = Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], ReporTTitle, "", "", "", (DataSet)Session["ds"], true, true, false);
            StreamWriter streamWriter = File.AppendText(fullPath);
            streamWriter.WriteLine(result);
            streamWriter.Close();
            // If Session["IsExcel"] is absent, calling ToString on null throws after the file is
            // written. The catch then shows the message, and no window is opened.
            bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (isExcel == true)
            {
                objGen.SaveAsExcel(fullPath);
            }
            script = "<script language=JavaScript>window.open('" + filepath + "','TrackingDetails','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" allows only one such script per request.
            if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                Page.ClientScript.RegisterStartupScript(GetType(), "clientScript", script);
            }
            BindGrid();
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:Export_Click()", ex.ToString());
        }
    }
    #endregion
    /// <summary>
    /// true shows the navigators, export button and note, then rebuilds the dynamic search fields
    /// and fills their dropdowns. false hides them and clears the grid. btnAdd is only ever enabled
    /// here, never disabled.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        this.Export.Enabled = Value;
        this.Export.Visible = Value;
        if (isAddRight)
        {
            this.btnAdd.Enabled = true;
        }
        lblNote.Visible = Value;
        if (Value == false)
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
    /// The three navigator handlers share the same body. CommandArgument must be a boxed int; any
    /// other type makes the cast throw, and no catch is present here. Pages is the page count times
    /// the item count on the page shown, so 3 pages viewed on a last page of 2 rows gives 6, while
    /// a full page of 7 gives 21.
    /// </summary>
    public void DataGridNavigator1_Command(Object sender, CommandEventArgs e)
    {
        grdTracker.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["BrandPgIndex"] = grdTracker.CurrentPageIndex;
        Session["BrandPgCount"] = grdTracker.PageCount;
        Session["OldDataSet"] = grdTracker.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    public void DataGridNavigator2_Command(Object sender, CommandEventArgs e)
    {
        grdTracker.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["BrandPgIndex"] = grdTracker.CurrentPageIndex;
        Session["BrandPgCount"] = grdTracker.PageCount;
        Session["OldDataSet"] = grdTracker.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    public void DataGridNavigator3_Command(Object sender, CommandEventArgs e)
    {
        grdTracker.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["BrandPgIndex"] = grdTracker.CurrentPageIndex;
        Session["BrandPgCount"] = grdTracker.PageCount;
        Session["OldDataSet"] = grdTracker.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    [WebMethod]
    public static string fillComments(string data)
    {
        return "dfsdf";
    }
    /// <summary>
    /// A static page method that client script can call by name. It returns a greeting with the
    /// server's current time in DateTime's default string form.
    /// </summary>
    [WebMethod]
    public static string GetCurrentTime(string name)
    {
        return "Hello " + name + Environment.NewLine + "The Current Time is: " + DateTime.Now.ToString();
    }
    #region protected methods
    /// <summary>
    /// Loads every TrackerColumns row for the tracker selected in ddlTrackerId into the shared ds
    /// field and returns it. On error the message is shown and ds keeps whatever it held.
    /// </summary>
    protected DataSet getColumns (int trackerId)
    {
        try
        {
            query = string.Format("SELECT * FROM DBO.TrackerColumns  where TrackerId={0}", ddlTrackerId.SelectedValue);
            ds = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
        }
        return ds;
    }
    /// <summary>
    /// Appends one clause per searchable column whose posted value is non-empty and not the
    /// placeholder. " where" in the text decides whether each clause starts with "where" or "and".
    /// On error, the query as built so far is returned.
    /// </summary>
    protected string getConcatedSearchQuery(String query)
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
                    // The dynamic inputs are not rebuilt before this runs on a postback, so posted
                    // values are read directly from Request.Form, keyed by "txt" plus the column
                    // name.
                    string searchValue = Request.Form["txt" + Convert.ToString(dt.Rows[i]["ColumnName"])];
                    if (!string.IsNullOrEmpty(searchValue) && searchValue!= "Select Value")
                    {
                        // Single quotes are doubled so each value stays inside its SQL string
                        // literal.
                        searchValue = searchValue.Replace("'", "''");
                        // "DATE" also matches DATETIME, and "VARCHAR" also matches NVARCHAR. Types
                        // matching neither, such as INT, fall to the equality branch.
                        if (Convert.ToString(dt.Rows[i]["DataType"]).ToUpper().Contains("VARCHAR") || Convert.ToString(dt.Rows[i]["DataType"]).ToUpper().Contains("DATE"))
                        {
                            if (Convert.ToString(dt.Rows[i]["DataType"]).ToUpper().Contains("DATE"))
                            {
                                // A date range needs the "To" box too; a start date without an end
                                // date adds no clause. From F and to T on Due give " and
                                // cast([Due] as date) between cast('F' as date) and cast('T' as
                                // date) ".
                                string searchValue1 = Request.Form["txt" + Convert.ToString(dt.Rows[i]["ColumnName"])+ "1"];
                                if (!string.IsNullOrEmpty(searchValue1))
                                {
                                    searchValue1 = searchValue1.Replace("'", "''");
                                    if (query.Contains(" where"))
                                    {
                                        query += string.Format(" and cast([{0}] as date) between cast('{1}' as date) and cast('{2}' as date) ", Convert.ToString(dt.Rows[i]["ColumnName"]), searchValue, searchValue1);
                                    }
                                    else
                                    {
                                        query += string.Format(" where cast([{0}] as date) between cast('{1}' as date) and cast('{2}' as date) ", Convert.ToString(dt.Rows[i]["ColumnName"]), searchValue, searchValue1);
                                    }
                                }
                            }
                            else
                            {
                                // Text columns match anywhere in the value: "op" on Status gives "
                                // and [Status] like '%op%'".
                                if (query.Contains(" where"))
                                {
                                    query += string.Format(" and [{0}] like '%{1}%'", Convert.ToString(dt.Rows[i]["ColumnName"]), searchValue);
                                }
                                else
                                {
                                    query += string.Format(" where [{0}] like '%{1}%'", Convert.ToString(dt.Rows[i]["ColumnName"]), searchValue);
                                }
                            }                            
                        }
                        else
                        {
                            // Other types compare as a quoted literal: "2" on Priority gives " and
                            // [Priority] = '2'".
                            if (query.Contains(" where"))
                            {
                                query += string.Format(" and [{0}] = '{1}'", Convert.ToString(dt.Rows[i]["ColumnName"]), searchValue);
                            }
                            else
                            {
                                query += string.Format(" where [{0}] = '{1}'", Convert.ToString(dt.Rows[i]["ColumnName"]), searchValue);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());            
        }
        return query;
    }
    #endregion
    #region other methods
    #region
    #region

    /// <summary>
    /// colGroup starts empty. Export_Master_Excel checks it for BRAND or ITEM names before
    /// stripping a '~' prefix from header names.
    /// </summary>
    public string colGroup = "";
    public string Criteria = "";
    public string rptTitle = "";

    /// <summary>
    /// rptPath and logFilePath are filled by Export_Master_Excel from the settings table.
    /// </summary>
    private string rptPath = "";
    private string connectionString = "";
    private string SqlConnectionString = "";
    private string logFilePath = "";
    /// <summary>
    /// The date in the name is fixed when the page object is created.
    /// </summary>
    private string logFile = "reportsAndMailLog_" + System.DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";

    #endregion
    #endregion
    /// <summary>
    /// Renders the first table of dss as an HTML document that Excel can open. The output has a
    /// title row, three more caption rows for Control, WC and Criteria, and a bordered table with a
    /// header row and one row per data row. The flags choose which rendering branches run; both
    /// callers here pass true for isColumnHeader and isSrno. On an exception, the HTML built so far
    /// is returned.
    /// </summary>
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet dss, bool isColumnHeader, bool isSrno, bool isDefaultExcel)
    {
        DataSet ds = new DataSet();
        // Removals below act on a copy of the first table, so the DataSet held in Session["ds"]
        // keeps all its columns.
        ds.Tables.Add(dss.Tables[0].Copy());
        StringBuilder sb = null;
        try
        {
            Session["ErrorPosition"] = "Before OdbcConnection";
            Session["ErrorLocation"] = "TrackingDetails.aspx.cs, Export_Master_Excel()";
            
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
            conn = new OdbcConnection(connectionString);
            conn.Open();
            // The REPORTPATH and IMPORTPATH settings are read here. A missing settings row makes
            // ExecuteScalar return null, and ToString then throws into the catch.
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
            rptPath = cmd.ExecuteScalar().ToString();
            cmd.Dispose();
            cmd = new OdbcCommand("select name from settings where id='IMPORTPATH'", conn);
            logFilePath = cmd.ExecuteScalar().ToString() + "\\Log\\";
            cmd.Dispose();
            fetchExcelCss();

            // The company name passed in is cleared and not written to the output.
            CName = "";

            HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlTextWriter = new HtmlTextWriter(stringWriter);

            sb = new StringBuilder();
            if (ds.Tables.Count > 0)
            {
                // The default export drops LastCommentOn. Both exports drop LastEditDate and
                // IsDelete, which only serve the grid's sorting and filtering.
                if(isDefaultExcel && ds.Tables[0].Columns.Contains("LastCommentOn"))
                {
                    ds.Tables[0].Columns.Remove("LastCommentOn");
                }
                if (ds.Tables[0].Columns.Contains("LastEditDate"))
                {
                    ds.Tables[0].Columns.Remove("LastEditDate");
                }
                if (ds.Tables[0].Columns.Contains("IsDelete"))
                {
                    ds.Tables[0].Columns.Remove("IsDelete");
                }
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                // The main header style is set to this fixed inline style. It replaces the value
                // fetchExcelCss just read from session.
                excelMainHeader = " color: #eac6c6;"
                                   + "\tfont-weight:bold;"
                                    + "\tfont-size:10px;"
                                  + "\tfont-family : Verdana, Arial, Helvetica, sans-serif;"
                                   + "\ttext-align : left;";



                // The mso-data-placement:same-cell rule makes Excel keep "<br>" breaks, such as
                // those inserted into AllComments, inside one cell instead of splitting them into
                // rows.
                string top = @"<html><head><style>br { mso-data-placement:same-cell; }</style></head><body>";
                string bottom = @"</body></html>";

                sb.Append(top);

                // The title cell spans the column count left after the removals above.
                sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + ds.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                for (int k = 0; k < ds.Tables.Count; k++)
                {
                    int cols = ds.Tables[k].Columns.Count;
                    // With isColumnHeader, the title cell is closed and the Control, WC and
                    // Criteria captions follow; the callers pass empty strings for these. The data
                    // table and its header row start after them.
                    if (isColumnHeader)
                    {
                        sb.Append("</TD></tr>"); //removed one more </tr> here                        
                        sb.Append("<tr><TD colspan=" + cols + " style=" + excelMainHeader.ToString() + ">" + Control);
                        sb.Append("</TD></tr>");

                        sb.Append("<tr><TD colspan=" + cols + " style=" + excelTitle.ToString() + ">" + WC);
                        sb.Append("</TD></tr>");

                        sb.Append("<tr><TD colspan=" + cols + " style=" + excelTitle.ToString() + ">" + Criteria);
                        sb.Append("</TD></tr></table>");

                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">"); //removed one more </tr> here


                        sb.Append("<tr style=" + excelHeader.ToString() + ">");//removed one more </tr> here

                        #region Column Headers
                        for (int i = 0; i <= ds.Tables[k].Columns.Count - 1; i++)
                        {
                            string colName = ds.Tables[k].Columns[i].ColumnName.ToString();
                            int posi = 0;
                            CLImport.TestMailImport j = new CLImport.TestMailImport();
                            string srn = colGroup;
                            // '~' stripping happens only for names without '-' and only when
                            // colGroup names a BRAND or ITEM grouping. The header text written in
                            // the isSrno branch comes from the original column name.
                            if ((colName.Contains("-") && colName.Contains("-")) == false)
                            {
                                if (srn != null && (srn.Contains("BRAND") == true || srn.Contains("BRANDALIAS") == true || srn.Contains("ITEMALIAS") == true || srn.Contains("ITEM") == true))
                                {
                                    if (colName.Contains("~") == true)
                                    {
                                        posi = colName.IndexOf("~");
                                        string x = colName.Substring(posi + 1);
                                        colName = x;
                                    }
                                }
                            }
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    string ss = ds.Tables[k].Columns[i].ColumnName.ToString();
                                    int posi1 = 0;
                                    // Each ":{...}" segment is replaced with "-", a leading "-" is
                                    // dropped, and any remaining ':' is removed. "A:{x}B" becomes
                                    // "A-B", and ":{x}B" becomes "B".
                                    if (ss.IndexOf(":{") >= 0)
                                    {
                                        string s = "";
                                        while (ss.IndexOf(":{") >= 0)
                                        {
                                            posi = ss.IndexOf("}");
                                            posi1 = ss.IndexOf(":{");
                                            s = ss.Substring(posi1, posi + 1 - posi1);
                                            ss = ss.Replace(s, "-");
                                            if (ss.IndexOf("-") == 0)
                                            {
                                                posi = ss.IndexOf("-");
                                                s = ss.Substring(posi + 1);
                                                ss = s;
                                            }
                                        }
                                        while (ss.IndexOf(":") >= 0)
                                        {
                                            s = ss.Substring(ss.IndexOf(":"), 1);
                                            s = ss.Replace(s, "");
                                            ss = s;
                                        }
                                        sb.Append("<td> " + ss + " </td>");
                                    }
                                    else if (ss.ToString().Contains("}") == true)
                                    {
                                        // For names with '}' but no ":{", the text after the first
                                        // '}' is kept and braces are removed: "x}Total" becomes
                                        // "Total".
                                        string sstr = ss.Substring(ss.IndexOf('}'), ss.Length - ss.IndexOf('}'));
                                        sb.Append("<td> " + sstr.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                    }
                                    else
                                    {
                                        sb.Append(@"<td align=left style='width:100%;'>" + ss.ToString() + " </td>");
                                    }
                                }
                            }
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && ds.Tables[k].Columns[i].ColumnName != "SL")
                                {
                                    sb.Append("<td> " + ds.Tables[k].Columns[i].ColumnName.ToString() + " </td>");
                                }
                            }
                        }
                        #endregion
                        sb.Append("</tr>");


                    }
                    #region Data
                    // Each data row becomes one HTML row. exitFor, once set, suppresses the rest
                    // of that row's cells.
                    for (int irow = 0; irow <= ds.Tables[k].Rows.Count - 1; irow++)
                    {
                        bool exitFor = false;
                        sb.Append("<tr valign=\"top\"  style = " + excelTD.ToString() + ">");
                        for (int j = 0; j <= ds.Tables[k].Columns.Count - 1; j++)
                        {
                            if (exitFor == false)
                            {
                                // IsNumeric tests the cell's string form and decides between the
                                // numeric and text formatting below.
                                Boolean isNumber = IsNumeric(ds.Tables[k].Rows[irow][j].ToString());
                                string v = "";
                                // ReportTitle here is "Tracker: <name> as on ...", so this branch
                                // runs only when the tracker's name contains SALES SUMMARY. v then
                                // holds the row's value in the column named by
                                // Session["SalesSubTotal"].
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string SalesSubTotal = (string)HttpContext.Current.Session["SalesSubTotal"];
                                    if (SalesSubTotal == null || SalesSubTotal == "")
                                    {
                                        v = "";
                                    }
                                    else
                                    {
                                        v = ds.Tables[k].Rows[irow][SalesSubTotal].ToString();
                                    }
                                }
                                string n = ds.Tables[k].Rows[irow][j].ToString();
                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        // Rows marked SUBTOTAL in the sales column, or cells
                                        // reading SUBTOTAL or GRANDTOTAL, use the total style.
                                        if (v == "SUBTOTAL" || n == "SUBTOTAL" || n == "GRANDTOTAL")
                                        {
                                            if (isNumber == true)
                                            {
                                                if (ds.Tables[k].Rows[irow][j].ToString().Contains("."))
                                                {
                                                    sb.Append("<td style=" + excelTotal.ToString() + ">" + ds.Tables[k].Rows[irow][j].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    // Whole numbers have the two-decimal number format
                                                    // removed from the style, so 12 stays 12 rather than
                                                    // 12.00.
                                                    sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + ds.Tables[k].Rows[irow][j].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // Non-numeric total cells switch the total style's
                                                // alignment from right to left.
                                                sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + ds.Tables[k].Rows[irow][j].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            if (isNumber == true)
                                            {
                                                if (ds.Tables[k].Rows[irow][j].ToString().Contains("."))
                                                {
                                                    sb.Append("<td >" + ds.Tables[k].Rows[irow][j].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td >" + ds.Tables[k].Rows[irow][j].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // Text containing ':' is written as-is unless the
                                                // ':' sits somewhere other than index 14 or 15 and
                                                // the text has ":{". In that case only the text
                                                // after the first ':' is kept.
                                                if (ds.Tables[k].Rows[irow][j].ToString().IndexOf(":") >= 0)
                                                {
                                                    if (ds.Tables[k].Rows[irow][j].ToString().IndexOf(":") != 14 && ds.Tables[k].Rows[irow][j].ToString().IndexOf(":") != 15)
                                                    {
                                                        if (!ds.Tables[k].Rows[irow][j].ToString().Contains(":{"))
                                                        {
                                                            sb.Append("<td align=left>" + ds.Tables[k].Rows[irow][j].ToString().ToString() + "</td>");
                                                        }
                                                        else
                                                        {
                                                            sb.Append("<td align=left>" + ds.Tables[k].Rows[irow][j].ToString().Substring(ds.Tables[k].Rows[irow][j].ToString().IndexOf(":") + 1) + "</td>");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + ds.Tables[k].Rows[irow][j].ToString().ToString() + "</td>");
                                                    }
                                                }
                                                else if (ds.Tables[k].Rows[irow][j].ToString().IndexOf("}") >= 0)
                                                {
                                                    // Text containing '}' keeps only what follows the
                                                    // first '}'.
                                                    sb.Append("<td align=left>" + ds.Tables[k].Rows[irow][j].ToString().Substring(ds.Tables[k].Rows[irow][j].ToString().IndexOf("}") + 1) + "</td>");
                                                }
                                                else if (ds.Tables[k].Columns[j].ColumnName!= "AllComments")
                                                {
                                                    sb.Append("<td align=left>" + ds.Tables[k].Rows[irow][j].ToString().ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    // AllComments cells get a 400px minimum width so
                                                    // their multi-line comments stay readable.
                                                    sb.Append(@"<td align=left style='min-width:400px;'>" + ds.Tables[k].Rows[irow][j].ToString().ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }
                                // The remaining blocks apply only when isColumnHeader or isSrno is
                                // false. In two of them, a cell reading GRANDTOTAL or AVAILABILITY
                                // ends that row's output.
                                if (isSrno == true && isColumnHeader == false && ds.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                {
                                    string nn = ds.Tables[k].Rows[irow][j].ToString();
                                    if (nn == "GRANDTOTAL" || nn == "AVAILABILITY")
                                        exitFor = true;
                                    else
                                        sb.Append("<td >" + ds.Tables[k].Rows[irow][j].ToString() + "</td>");
                                }
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true && ds.Tables[k].Columns[j].ColumnName != "SL")
                                    {
                                        sb.Append("<td >" + ds.Tables[k].Rows[irow][j].ToString() + "</td>");
                                    }
                                }
                                if (isSrno == false && isColumnHeader == false && ds.Tables[k].Columns[j].ColumnName != "SL" && ds.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                {
                                    string nn = ds.Tables[k].Rows[irow][j].ToString();
                                    if (nn == "GRANDTOTAL" || nn == "AVAILABILITY")
                                        exitFor = true;
                                    else
                                        sb.Append("<td >" + ds.Tables[k].Rows[irow][j].ToString() + "</td>");
                                }
                            }
                        }
                        sb.Append("</tr>");
                    }
                    #endregion
                }

                sb.Append("</table>");

                sb.Append(bottom);

                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:Export_Master_Excel()", ex.ToString());
        }
        finally
        {
            if (conn != null)
            {
                conn.Close();
            }
        }
        return sb.ToString();
    }
    /// <summary>
    /// Each session style string is wrapped in double quotes to form a complete style attribute
    /// value. A missing session value concatenates as empty and gives style="".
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
    /// Tries an int parse first, then a double parse, both with the current culture. "12" and
    /// "12.5" count as numeric; "abc" and "" do not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isConvert = false;
        int GetintNumber;
        isConvert = int.TryParse(NDays, out GetintNumber);
        if (isConvert == false)
        {
            double dResult;
            isConvert = double.TryParse(NDays, out dResult);
        }

        return isConvert;

    }
    #endregion
    /// <summary>
    /// Clears the stored result, page index and tracker selection, hides the grid and navigators,
    /// and blanks the message.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        Session["ds"] = null;
        Session["CurrentPageIndex"] = 0;
        ddlTrackerId.SelectedIndex = 0;
        navigatorsetting(false);
        ErrorMsg("");
    }
    /// <summary>
    /// Keeps the current page and reruns Search, so the grid reflects any row added in the
    /// meantime.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Session["CurrentPageIndex"] = grdTracker.CurrentPageIndex;
        Search();
    }
    /// <summary>
    /// Left outer join of two DataTables through a DataRelation on copies, because a table can
    /// belong to only one DataSet. Passing false skips constraints, so parent key values need not
    /// be unique. Both inputs are renamed "First" and "Second". Output columns are First's followed
    /// by Second's, with a name clash suffixed "_Second".
    /// </summary>
    public DataTable Join(DataTable First, DataTable Second, DataColumn[] FJC, DataColumn[] SJC)
    {
        DataTable table = new DataTable("Join");

        First.TableName = "First";
        Second.TableName = "Second";

        using (DataSet ds = new DataSet())
        {
            ds.Tables.AddRange(new DataTable[] { First.Copy(), Second.Copy() });

            DataColumn[] parentcolumns = new DataColumn[FJC.Length];

            for (int i = 0; i < parentcolumns.Length; i++)
            {
                // Join columns are looked up by name in the copies, so the DataColumn arguments
                // only supply names. A name missing from a copy gives null, and DataRelation then
                // throws.
                parentcolumns[i] = ds.Tables[0].Columns[FJC[i].ColumnName];
            }

            DataColumn[] childcolumns = new DataColumn[SJC.Length];
            for (int i = 0; i < childcolumns.Length; i++)
            {
                childcolumns[i] = ds.Tables[1].Columns[SJC[i].ColumnName];
            }

            DataRelation r = new DataRelation(string.Empty, parentcolumns, childcolumns, false);
            ds.Relations.Add(r);

            for (int i = 0; i < First.Columns.Count; i++)
            {
                table.Columns.Add(First.Columns[i].ColumnName, First.Columns[i].DataType);
            }

            for (int i = 0; i < Second.Columns.Count; i++)
            {
                if (!table.Columns.Contains(Second.Columns[i].ColumnName))
                    table.Columns.Add(Second.Columns[i].ColumnName, Second.Columns[i].DataType);
                else
                    table.Columns.Add(Second.Columns[i].ColumnName + "_Second", Second.Columns[i].DataType);
            }

            table.BeginLoadData();

            // Each matched row of First yields one output row per child; an unmatched row keeps
            // only its own values, leaving Second's columns empty. Rows of Second with no parent
            // are dropped. For example, First {1,a},{2,b} and Second {1,x},{1,y} on column 0 give
            // {1,a,1,x}, {1,a,1,y} and {2,b,empty,empty}.
            foreach (DataRow firstRow in ds.Tables[0].Rows)
            {
                DataRow[] childRows = firstRow.GetChildRows(r);
                if (childRows != null && childRows.Length > 0)
                {
                    object[] parentArray = firstRow.ItemArray;

                    foreach (DataRow secondRow in childRows)
                    {
                        object[] secondArray = secondRow.ItemArray;
                        object[] joinedRow = new object[parentArray.Length + secondArray.Length];

                        Array.Copy(parentArray, 0, joinedRow, 0, parentArray.Length);
                        Array.Copy(secondArray, 0, joinedRow, parentArray.Length, secondArray.Length);

                        table.LoadDataRow(joinedRow, true);
                    }
                }
                else
                {
                    object[] parentArray = firstRow.ItemArray;
                    object[] joinedRow = new object[parentArray.Length];
                    Array.Copy(parentArray, 0, joinedRow, 0, parentArray.Length);

                    table.LoadDataRow(joinedRow, true);
                }
            }
            table.EndLoadData();
        }
        return table;
    }
    /// <summary>
    /// Wraps the single join columns into arrays for the main overload.
    /// </summary>
    public DataTable Join(DataTable First, DataTable Second, DataColumn FJC, DataColumn SJC)
    {
        //=============Easy Overload==================
        DataTable table = First;
        DataTable second = Second;
        DataColumn[] parentcolumns = { FJC };
        DataColumn[] childcolumns = { SJC };

        return Join(table, second, parentcolumns, childcolumns);
    }
    /// <summary>
    /// Columns are looked up by name on the inputs. A missing name yields null, which fails in the
    /// main overload when its ColumnName is read.
    /// </summary>
    public DataTable Join(DataTable First, DataTable Second, String FJC, String SJC)
    {
        //=============Easy Overload==================

        DataTable table = First;
        DataTable second = Second;
        DataColumn[] parentcolumns = { First.Columns[FJC] };
        DataColumn[] childcolumns = { Second.Columns[SJC] };

        return Join(table, second, parentcolumns, childcolumns);
    }

 
    /// <summary>
    /// Exports only the tracker's DefaultReport columns, in Sequence order, plus LastComment when
    /// the stored result has it. The export runs with isDefaultExcel true, so LastCommentOn is also
    /// dropped. With no stored result it does nothing and shows no message.
    /// </summary>
    protected void DefaultExport_Click(object sender, EventArgs e)
    {
       
        try
        {
            Session["ErrorLocation"] = "TrackingDetails.aspx.cs, DefaultExport_Click";
            DataSet sessionDs = (DataSet)Session["ds"];
            if (sessionDs!= null)
            {
                var t = new Export();
                string title = string.Empty;
                if (ddlTrackerId.SelectedIndex > 0)
                {
                    query = string.Format("select top 1 Trackername from dbo.Tracker where ID={0}", ddlTrackerId.SelectedValue);
                    Session["ErrorPosition"] = "Before getting tracker name from   objGen.ReturnScaler()";
                    title = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                }
                else
                {
                    title = "Tracker";
                }
                Session["ErrorPosition"] = "After getting tracker name from   objGen.ReturnScaler()";
                string curDate = DateTime.Now.ToString();
                string ReporTTitle = "Tracker: " + title + " as on " + DateTime.Now.ToString("dd MMM yyyy hh:mm:ss");
                string result = "";
                string filepath = string.Empty;
                string fullPath = string.Empty;
                string script = string.Empty;
                filepath = Session["UserName"] + "_Tracker_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                fullPath = Server.MapPath(filepath);
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
                StringWriter stringWriter = new StringWriter();
                HtmlTextWriter htmlTextWriter = new HtmlTextWriter(stringWriter);
                Session["ErrorPosition"] = "Before calling Export_Master_Excel()";
                // The stored DataSet is copied so the projection below leaves the session copy
                // unchanged.
                DataSet dss = sessionDs.Copy();
                DataTable dtTemp = dss.Tables[0];
                // The same FOR XML PATH concatenation as in Search, but limited to DefaultReport=1
                // and without brackets. Owner and Status give "Owner,Status,".
                query = string.Format("(SELECT SUBSTRING((SELECT  ColumnName + ',' FROM TrackerColumns where trackerid={0} and DefaultReport=1 ORDER BY isnull(Sequence,9999) FOR XML PATH('')),0,200000)) ", Convert.ToString(ddlTrackerId.SelectedValue));
                string columnsList = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (!string.IsNullOrEmpty(columnsList))
                {
                    if (dtTemp.Columns.Contains("LastComment"))
                    {
                        columnsList += "LastComment,";
                    }
                    // After the optional "LastComment," is appended and the trailing comma cut,
                    // "Owner,Status,LastComment" splits into three names. ToTable keeps those
                    // columns in that order, and a name missing from the stored result throws into
                    // the catch.
                    columnsList= columnsList.TrimEnd(',');
                    string[] col = columnsList.Split(',').ToArray();
                    DataTable dt = dtTemp.DefaultView.ToTable(false, col);
                    DataSet ds = new DataSet();
                    ds.Tables.Add(dt);
                    result = Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], ReporTTitle, "", "", "", ds, true, true, true);
                    StreamWriter streamWriter = File.AppendText(fullPath);
                    streamWriter.WriteLine(result);
                    streamWriter.Close();
                    bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (isExcel == true)
                    {
                        objGen.SaveAsExcel(fullPath);
                    }
                    script = "<script language=JavaScript>window.open('" + filepath + "','TrackingDetails','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "clientScript", script);
                    }
                }
                else
                {
                    // Without default columns no file is written, though a file of the same name
                    // was already deleted above.
                    ErrorMsg("Please define columns for default report!");
                }
                // The grid is rebuilt from session whether or not the export ran.
                BindGrid();
            }             
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:DefaultExport_Click()", ex.ToString());
        }
       
   }
}
