/// <summary>
/// Three web pages live here. The first page lets a user pick an item classification, a value
/// within it and a date range, and edit points per classification value in a grid backed by a
/// PointsDefination table over ODBC. Its Page_Load fills the classification list and caches a
/// point-category setting in session. BindGrid builds a three-part union query from session values
/// written by the dropdown and date handlers, and caches the result in session for paging.
/// btnupdate_Click walks the grid rows and inserts, updates or deletes one definition per row
/// before rebinding. The second page has only an empty load handler, and the third runs a stored
/// procedure for a month-to-date range, shows it in a grid and exports it as an Excel file or a CSV
/// download.
/// </summary>
public class PointsDefination : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label lblClassificationddl;
    protected System.Web.UI.WebControls.DropDownList ddlClasification;
    protected System.Web.UI.WebControls.Label lblFromDate;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderO;
    protected System.Web.UI.WebControls.Label lblToDate;
    protected System.Web.UI.WebControls.TextBox txtTodate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected System.Web.UI.WebControls.Label lblItemFilterddl;
    protected System.Web.UI.WebControls.DropDownList ddlDemo;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnupdate;
    protected System.Web.UI.WebControls.Label lblerrMessage;
    protected System.Web.UI.WebControls.DataGrid gdv;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    private int Points;
    private int Oldds;
    private int PageCount;
    /// <summary>
    /// Both connections read the same ConnectionString setting. ConnOdbc1 is opened only in
    /// BindGrid, so the grid query uses a different connection from the one that Page_Load, the
    /// classification handler and the update loop open and close.
    /// </summary>
    private System.Data.Odbc.OdbcConnection ConnOdbc = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    private System.Data.Odbc.OdbcConnection ConnOdbc1 = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// One command object is shared by every query on the page, so each use sets CommandText and
    /// Connection again, and each parameterised use clears Parameters first so that values from an
    /// earlier query are not bound.
    /// </summary>
    private System.Data.Odbc.OdbcCommand Cmdodbc = new System.Data.Odbc.OdbcCommand();
    /// <summary>
    /// Each request gets a new page instance, so this dataset starts empty on every postback.
    /// Because of that, the first table filled in a request is Tables[0]. Clear empties rows but
    /// keeps the table, so a later fill into the same name refills it.
    /// </summary>
    private System.Data.DataSet ds = new System.Data.DataSet();
    private System.Data.DataSet specialDs = new System.Data.DataSet();
    /// <summary>
    /// exp is the helper whose WriteToLog call records caught exceptions in every handler below.
    /// </summary>
    private Export exp = new Export();
    private System.Data.DataTable dt1 = new System.Data.DataTable();
    private System.Data.DataTable dt2 = new System.Data.DataTable();
    /// <summary>
    /// Fields like these are reset on every request, so the handlers copy the values that must
    /// survive a postback into session keys such as ClassificationSelected, SecondFilter,
    /// strFromDate and strToDate.
    /// </summary>
    private string strSelectedFilter = string.Empty;
    private string strQuery = string.Empty;
    private string strClassificationSelected = string.Empty;
    private string SelectedPOINTCATEGORY = string.Empty;
    private string strFromDate = string.Empty;
    private string strToDate = string.Empty;
    private string strid = string.Empty;
    private string strquery1 = string.Empty;
    private System.Collections.Generic.Dictionary<string, int> dictionary = new System.Collections.Generic.Dictionary<string, int>();
    
    protected System.Web.Profile.DefaultProfile Profile {
        
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    protected ASP.global_asax ApplicationInstance {
        
        get {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    public PointsDefination() {
    }
    
    /// <summary>
    /// On the first request only, this fills the classification dropdown and stores the
    /// POINTCATEGORY setting's NAME in Session["Category"]. BindGrid later splices that name into
    /// column names. If no setting row exists, Convert.ToString turns the null scalar into an empty
    /// string.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e) {
        try {
            try {
                if ((this.Page.IsPostBack == false)) {
                    this.lblerrMessage.Text = "";
                    this.navigatorsetting(false);
                    this.strQuery = "select GroupId from GROUPAPPLICABILITY where Applicable='ITEM' and GROUPID not in  ('BRAND','DISTRIBUTOR','DISTRIBUTORGROUP','UOM','ITEMALIAS','ITEM','DISTBRANCH') order by GroupId ";
                    this.Cmdodbc.CommandText = this.strQuery;
                    this.Cmdodbc.Connection = this.ConnOdbc;
                    this.ConnOdbc.Open();
                    System.Data.Odbc.OdbcDataAdapter groupAdapter = new System.Data.Odbc.OdbcDataAdapter(this.Cmdodbc);
                    groupAdapter.Fill(this.ds, "Group");
                    this.ConnOdbc.Close();
                    // Tables[0] is the "Group" table because this is the first fill of this
                    // request's new dataset.
                    this.ddlClasification.DataSource = this.ds.Tables[0];
                    this.ddlClasification.DataTextField = "GroupId";
                    this.ddlClasification.DataValueField = "GroupId";
                    this.ddlClasification.DataBind();
                    // The placeholder at index 0 is what the handlers below test with
                    // SelectedIndex != 0 to mean "nothing chosen".
                    this.ddlClasification.Items.Insert(0, "Select Item Classification");
                    this.strQuery = string.Empty;
                    this.ds.Clear();
                    this.dictionary.Clear();
                    this.strQuery = "select NAME from Settings where Id='POINTCATEGORY'";
                    this.Cmdodbc.CommandText = this.strQuery;
                    this.Cmdodbc.Connection = this.ConnOdbc;
                    this.ConnOdbc.Open();
                    this.SelectedPOINTCATEGORY = System.Convert.ToString(this.Cmdodbc.ExecuteScalar());
                    this.Session["Category"] = this.SelectedPOINTCATEGORY;
                    this.ConnOdbc.Close();
                }
            }
            catch (System.Data.Odbc.OdbcException oer) {
                this.exp.WriteToLog("PointsDefination.aspx.cs :Page_Load ", oer.ToString());
            }
        }
        finally {
            // This closes the connection if an ODBC error was thrown between an Open and its
            // matching Close.
            if ((this.ConnOdbc.State == System.Data.ConnectionState.Open)) {
                this.ConnOdbc.Close();
            }
        }
    }
    
    /// <summary>
    /// Choosing a classification clears the grid and fills the second dropdown with that group's
    /// SUBGROUPMASTER rows, which use Id as the value and Name as the text. It also stores the
    /// chosen group in Session["ClassificationSelected"], which BindGrid turns into a column name.
    /// Re-selecting the placeholder changes nothing.
    /// </summary>
    protected void ddlClasification_SelectedIndexChanged(object sender, System.EventArgs e) {
        try {
            if ((this.ddlClasification.SelectedIndex != 0)) {
                this.gdv.DataSource = null;
                this.gdv.DataBind();
                this.ddlDemo.DataSource = null;
                string firstItemText = "Select ";
                this.ddlDemo.Visible = true;
                // The second dropdown's label shows the chosen group id, so the filter reads as
                // that group.
                this.lblItemFilterddl.Text = this.ddlClasification.SelectedItem.Value;
                this.strClassificationSelected = this.ddlClasification.SelectedItem.ToString();
                this.Session["ClassificationSelected"] = this.strClassificationSelected;
                // For a group named X, the placeholder becomes "Select X".
                firstItemText = firstItemText + this.strClassificationSelected;
                this.strQuery = "select Id,Name from SUBGROUPMASTER where GroupId=? order by Name";
                this.Cmdodbc.CommandText = this.strQuery;
                this.Cmdodbc.Parameters.Clear();
                this.Cmdodbc.Parameters.AddWithValue("@GroupId", this.strClassificationSelected);
                this.Cmdodbc.Connection = this.ConnOdbc;
                this.ConnOdbc.Open();
                System.Data.Odbc.OdbcDataAdapter subGroupAdapter = new System.Data.Odbc.OdbcDataAdapter(this.Cmdodbc);
                subGroupAdapter.Fill(this.ds, "ItemClassficationwise");
                // On a postback Page_Load fills nothing, so the subgroup table just filled is
                // Tables[0] here.
                this.ddlDemo.DataSource = this.ds.Tables[0];
                this.ddlDemo.DataTextField = "Name";
                this.ddlDemo.DataValueField = "Id";
                this.ddlDemo.DataBind();
                // Inserting the placeholder at index 0 makes ddlDemo_SelectedIndexChanged ignore
                // it, the same as the classification list does.
                this.ddlDemo.Items.Insert(0, firstItemText);
                this.strQuery = string.Empty;
                this.ds.Clear();
                this.ConnOdbc.Close();
                // The update button stays hidden until BindGrid shows a grid for the new
                // classification.
                this.btnupdate.Visible = false;
            }
        }
        catch (System.Exception ex) {
            this.exp.WriteToLog("PointsDefination.aspx.cs :ddlClasification_SelectedIndexChanged ", ex.ToString());
        }
    }
    
    /// <summary>
    /// The chosen subgroup Id goes into Session["SecondFilter"], and BindGrid binds it as the value
    /// of the classification column filter. If the placeholder is chosen, the grid keeps whatever
    /// it showed before.
    /// </summary>
    protected void ddlDemo_SelectedIndexChanged(object sender, System.EventArgs e) {
        if ((this.ddlDemo.SelectedIndex != 0)) {
            this.strSelectedFilter = this.ddlDemo.SelectedItem.Value;
            this.Session["SecondFilter"] = this.strSelectedFilter;
            this.BindGrid();
        }
    }
    
    /// <summary>
    /// The dates used for the writes come from session, that is from the last BindGrid, and not
    /// from the text boxes. The boxes are only checked for being non-empty. The flag label is
    /// "True" for rows the grid query found in PointsDefination and "false" for the rest. For
    /// enabled rows, a positive value with flag "True" updates the row, a positive value with any
    /// other flag inserts one, and zero with flag "True" deletes one. Negative values cause no
    /// write.
    /// </summary>
    protected void btnupdate_Click(object sender, System.EventArgs e) {
        try {
            if (((this.txtFromDate.Text != "") && (this.txtTodate.Text != ""))) {
                string classificationId = string.Empty;
                string flag = string.Empty;
                double points = 0;
                System.Web.UI.WebControls.TextBox pointsBox;
                System.Web.UI.WebControls.Label idLabel;
                System.Web.UI.WebControls.Label flagLabel;
                foreach (System.Web.UI.WebControls.DataGridItem item in this.gdv.Items) {
                    points = 0;
                    pointsBox = ((System.Web.UI.WebControls.TextBox)(item.FindControl("txtPOINTS")));
                    if ((string.IsNullOrEmpty(pointsBox.Text) == false)) {
                        points = System.Convert.ToDouble(pointsBox.Text.Trim());
                    }
                    idLabel = ((System.Web.UI.WebControls.Label)(item.FindControl("lblId")));
                    flagLabel = ((System.Web.UI.WebControls.Label)(item.FindControl("lblFlag")));
                    classificationId = idLabel.Text;
                    flag = flagLabel.Text;
                    // Enabled here is the state gdv_PreRender gave the box on the previous render.
                    // Web controls keep it in view state, so rows that PreRender locked are
                    // skipped.
                    if (pointsBox.Enabled) {
                        if ((points > 0)) {
                            if ((flag == "True")) {
                                this.strQuery = "";
                                // This matches the existing definition by classification id and by
                                // exact from and to dates, so a definition whose dates differ from
                                // the current range is not touched.
                                this.strQuery = "update PointsDefination set points=? ,EditedBy=?,EditedDate=GETDATE()  where ClassificationID=? and FROMDATE=? and ToDate=? ";
                                this.Cmdodbc.CommandText = this.strQuery;
                                this.Cmdodbc.Parameters.Clear();
                                this.Cmdodbc.Parameters.AddWithValue("@Points", points);
                                this.Cmdodbc.Parameters.AddWithValue("@EditedBy", this.Session["UserId"].ToString());
                                this.Cmdodbc.Parameters.AddWithValue("@ClassificationID", classificationId);
                                // Both session date strings are parsed and rewritten in the
                                // dd-MMM-yyyy form before they are sent, for the update and also
                                // for the insert below.
                                this.Cmdodbc.Parameters.AddWithValue("@FromDate", System.Convert.ToDateTime(((string)(this.Session["strFromDate"]))).ToString("dd-MMM-yyyy"));
                                this.Cmdodbc.Parameters.AddWithValue("@ToDate", System.Convert.ToDateTime(((string)(this.Session["strToDate"]))).ToString("dd-MMM-yyyy"));
                                this.Cmdodbc.Connection = this.ConnOdbc;
                                this.ConnOdbc.Open();
                                this.Cmdodbc.ExecuteNonQuery();
                                this.ConnOdbc.Close();
                            }
                            else {
                                this.strQuery = "insert into [PointsDefination] (ClassificationId,InsertBy,InsertDate,FromDate,ToDate,Points)VALUES(?,?, GETDATE() ,?,?,?)";
                                this.Cmdodbc.CommandText = this.strQuery;
                                this.Cmdodbc.Parameters.Clear();
                                this.Cmdodbc.Parameters.AddWithValue("@ClassificationId", classificationId);
                                // Inserts store the user id padded to 15 characters with leading
                                // zeros, for example "42" becomes "000000000000042". The update
                                // above stores EditedBy unpadded.
                                this.Cmdodbc.Parameters.AddWithValue("@InsertBy", this.Session["UserId"].ToString().PadLeft(15, '0'));
                                this.Cmdodbc.Parameters.AddWithValue("@FromDate", System.Convert.ToDateTime(((string)(this.Session["strFromDate"]))).ToString("dd-MMM-yyyy"));
                                this.Cmdodbc.Parameters.AddWithValue("@ToDate", System.Convert.ToDateTime(((string)(this.Session["strToDate"]))).ToString("dd-MMM-yyyy"));
                                this.Cmdodbc.Parameters.AddWithValue("@Points", points);
                                this.Cmdodbc.Connection = this.ConnOdbc;
                                this.ConnOdbc.Open();
                                this.Cmdodbc.ExecuteNonQuery();
                                this.ConnOdbc.Close();
                            }
                        }
                        else {
                            if (((points == 0) && (flag == "True"))) {
                                this.strQuery = "";
                                // The delete also matches InsertBy against the padded user id, so
                                // it only removes a definition inserted under the same user id.
                                this.strQuery = "delete PointsDefination where  FROMDATE=? and ToDate=?  and ClassificationID=? and InsertBy=? ";
                                this.Cmdodbc.CommandText = this.strQuery;
                                this.Cmdodbc.Parameters.Clear();
                                // Unlike the update and insert, the delete passes the session date
                                // strings as they were typed, without parsing them.
                                this.Cmdodbc.Parameters.AddWithValue("@FromDate", ((string)(this.Session["strFromDate"])));
                                this.Cmdodbc.Parameters.AddWithValue("@ToDate", ((string)(this.Session["strToDate"])));
                                this.Cmdodbc.Parameters.AddWithValue("@ClassificationID", classificationId);
                                this.Cmdodbc.Parameters.AddWithValue("@InsertBy", this.Session["UserId"].ToString().PadLeft(15, '0'));
                                this.Cmdodbc.Connection = this.ConnOdbc;
                                this.ConnOdbc.Open();
                                this.Cmdodbc.ExecuteNonQuery();
                                this.ConnOdbc.Close();
                            }
                        }
                    }
                }
                // Rebinding after the loop shows the saved points and refreshes each row's flag,
                // so a row that was just inserted is updated on the next save instead of being
                // inserted again.
                this.BindGrid();
            }
            else {
                this.lblerrMessage.Text = "Please select FromDate,ToDate ";
                this.gdv.DataSource = null;
                this.gdv.DataBind();
            }
        }
        catch (System.Exception ex) {
            this.exp.WriteToLog("PointsDefination.aspx.cs :btnupdate_Click ", ex.ToString());
            this.BindGrid();
            this.lblerrMessage.Text = "Points could not be updated. Please check the values entered.";
        }
    }
    
    /// <summary>
    /// InitializeComponent hooks only the Load event here. It runs before base.OnInit, so Page_Load
    /// is attached before loading starts.
    /// </summary>
    protected override void OnInit(System.EventArgs e) {
        this.InitializeComponent();
        base.OnInit(e);
    }
    
    private void InitializeComponent() {
        this.Load += new System.EventHandler(this.Page_Load);
    }
    
    /// <summary>
    /// Paging handler: it sets the grid's page from the command argument, which must be a boxed int
    /// or the cast throws. It then rebinds the cached session table and stores the page index, the
    /// page count and the number of rows on this page. Session["Pages"] becomes page count times
    /// rows on the current page, for example 4 pages with 10 rows on the current page gives 40.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e) {
        this.gdv.CurrentPageIndex = ((int)(e.CommandArgument));
        this.FillGrid();
        this.Session["DiffReportPgIndex"] = this.gdv.CurrentPageIndex;
        this.Session["DiffReportPgCount"] = this.gdv.PageCount;
        this.Session["OldDataSet"] = this.gdv.Items.Count;
        this.PageCount = System.Convert.ToInt32(this.Session["DiffReportPgCount"]);
        this.Oldds = System.Convert.ToInt32(this.Session["OldDataSet"]);
        this.Session["Pages"] = (this.PageCount * this.Oldds);
    }
    
    /// <summary>
    /// This does the same as dgLeftNav_Command and writes the same session keys.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e) {
        this.gdv.CurrentPageIndex = ((int)(e.CommandArgument));
        this.FillGrid();
        this.Session["DiffReportPgIndex"] = this.gdv.CurrentPageIndex;
        this.Session["DiffReportPgCount"] = this.gdv.PageCount;
        this.Session["OldDataSet"] = this.gdv.Items.Count;
        this.PageCount = System.Convert.ToInt32(this.Session["DiffReportPgCount"]);
        this.Oldds = System.Convert.ToInt32(this.Session["OldDataSet"]);
        this.Session["Pages"] = (this.PageCount * this.Oldds);
    }
    
    /// <summary>
    /// This also does the same as dgLeftNav_Command, so a change to the paging bookkeeping has to
    /// be made in all three handlers.
    /// </summary>
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e) {
        this.gdv.CurrentPageIndex = ((int)(e.CommandArgument));
        this.FillGrid();
        this.Session["DiffReportPgIndex"] = this.gdv.CurrentPageIndex;
        this.Session["DiffReportPgCount"] = this.gdv.PageCount;
        this.Session["OldDataSet"] = this.gdv.Items.Count;
        this.PageCount = System.Convert.ToInt32(this.Session["DiffReportPgCount"]);
        this.Oldds = System.Convert.ToInt32(this.Session["OldDataSet"]);
        this.Session["Pages"] = (this.PageCount * this.Oldds);
    }
    
    /// <summary>
    /// FillGrid rebinds the table that BindGrid last cached in Session["GrdData"], so paging does
    /// not query the database again. If BindGrid has not run in this session, the value is null and
    /// the grid binds no rows.
    /// </summary>
    private void FillGrid() {
        System.Data.DataTable gridData = new System.Data.DataTable();
        gridData = ((System.Data.DataTable)(this.Session["GrdData"]));
        this.gdv.DataSource = gridData;
        this.gdv.DataBind();
    }
    
    public void navigatorsetting(bool Value) {
    }
    
    /// <summary>
    /// Go clears any earlier message and runs the same validation and query as the date and
    /// subgroup handlers.
    /// </summary>
    protected void btnGo_Click(object sender, System.EventArgs e) {
        this.lblerrMessage.Text = "";
        this.BindGrid();
    }
    
    /// <summary>
    /// BindGrid requires both date boxes to be filled and the from date to be on or before the to
    /// date, and copies both dates into session. The query unions three parts. The first two are
    /// stored definitions whose FromDate, or whose ToDate, falls in the range, and UNION drops rows
    /// found by both. The third is each category value that has no definition with either date in
    /// the range, shown with 0 points and flag 'false'.
    /// </summary>
    public void BindGrid() {
        try {
            if (((this.txtFromDate.Text != "") && (this.txtTodate.Text != ""))) {
                this.lblerrMessage.Text = "";
                this.strFromDate = this.txtFromDate.Text;
                this.strToDate = this.txtTodate.Text;
                this.Session["strFromDate"] = this.strFromDate;
                this.Session["strToDate"] = this.strToDate;
                // DateTime.Parse uses the current culture. Text it cannot parse throws, the catch
                // logs the error, and the grid keeps whatever it showed before.
                System.DateTime fromDateValue = System.DateTime.Parse(this.strFromDate);
                System.DateTime toDateValue = System.DateTime.Parse(this.strToDate);
                if ((fromDateValue <= toDateValue)) {
                    string itemFilter = "";
                    System.Data.Odbc.OdbcDataAdapter gridAdapter;
                    // The subgroup filter applies only when both dropdowns are past their
                    // placeholders. Otherwise every category value is listed.
                    bool isFiltered = ((this.ddlClasification.SelectedIndex != 0) && (this.ddlDemo.SelectedIndex != 0));
                    System.Collections.Generic.List<object> parameterValues = new System.Collections.Generic.List<object>();
                    if (isFiltered) {
                        // For a classification X this gives " where XId=?", so the chosen group
                        // name must match a Pitem column prefix.
                        itemFilter = " where " + this.Session["ClassificationSelected"].ToString() + "Id=?";
                    }
                    // For a category name C, the subqueries select CID as Id and C as Name from
                    // Pitem. The value comes from Page_Load's first-request read, and if the
                    // session lacks it, ToString throws and the catch logs the error.
                    string category = this.Session["Category"].ToString();
                    this.strquery1 = "select a.id, a.Name, [PointsDefination].Points,'True' as flag, REPLACE(CONVERT(VARCHAR(15), FromDate, 106),' ','-') as FromDate,REPLACE(CONVERT(VARCHAR(15), ToDate, 106),' ','-') as ToDate from [PointsDefination],(select distinct " + category + "ID  as Id," + category + "  as Name from Pitem " + itemFilter + " ) as a Where classificationId =a.Id ";
                    // ODBC binds ? placeholders by position, so each value is added right after
                    // the text that holds its placeholder. The filter value comes first, then the
                    // from and to dates, in the same order as in this first part.
                    if (isFiltered) {
                        parameterValues.Add(this.Session["SecondFilter"].ToString());
                    }
                    this.strquery1 = this.strquery1 + " and (fromdate>=? and fromdate<=?)";
                    parameterValues.Add(((string)(this.Session["strFromDate"])));
                    parameterValues.Add(((string)(this.Session["strToDate"])));
                    this.strquery1 = this.strquery1 + " union select a.id, a.Name, [PointsDefination].Points,'True' as flag, REPLACE(CONVERT(VARCHAR(15), FromDate, 106),' ','-') as FromDate,REPLACE(CONVERT(VARCHAR(15), ToDate, 106),' ','-') as ToDate from [PointsDefination],(select distinct " + category + "ID  as Id," + category + "  as Name from Pitem " + itemFilter + " ) as a Where classificationId =a.Id ";
                    if (isFiltered) {
                        parameterValues.Add(this.Session["SecondFilter"].ToString());
                    }
                    this.strquery1 = this.strquery1 + " and (todate>=? and todate<=?)";
                    parameterValues.Add(((string)(this.Session["strFromDate"])));
                    parameterValues.Add(((string)(this.Session["strToDate"])));
                    // The third part takes four dates, for the FromDate and ToDate ranges in the
                    // NOT IN subquery, in the order they appear there.
                    this.strquery1 = this.strquery1 + " union select distinct " + category + "ID  as Id," + category + " as Name , 0 as Points,'false' as flag,'' as FromDate,'' as ToDate from Pitem Where   " + category + "ID not in ( select classificationid from [PointsDefination] where (fromdate>=? and fromdate<=?) or (todate>=? and todate<=?))";
                    parameterValues.Add(((string)(this.Session["strFromDate"])));
                    parameterValues.Add(((string)(this.Session["strToDate"])));
                    parameterValues.Add(((string)(this.Session["strFromDate"])));
                    parameterValues.Add(((string)(this.Session["strToDate"])));
                    if (isFiltered) {
                        // Here the filter is appended after the NOT IN clause, so its value is
                        // bound after the four dates and not before them as in the first two
                        // parts.
                        this.strquery1 = this.strquery1 + " and " + this.Session["ClassificationSelected"].ToString() + "Id=?  ";
                        parameterValues.Add(this.Session["SecondFilter"].ToString());
                    }
                    // Rows with stored points sort above the 0-point rows from the third part, and
                    // rows with equal points sort by name.
                    this.strquery1 = this.strquery1 + " order by points desc, name";
                    this.Cmdodbc.CommandText = this.strquery1;
                    this.Cmdodbc.Parameters.Clear();
                    foreach (object parameterValue in parameterValues) {
                        // The names "@p0", "@p1" and so on only keep parameter names distinct. It
                        // is the order of parameterValues that decides which ? each value fills.
                        this.Cmdodbc.Parameters.AddWithValue("@p" + this.Cmdodbc.Parameters.Count, parameterValue);
                    }
                    this.Cmdodbc.Connection = this.ConnOdbc1;
                    this.ConnOdbc1.Open();
                    gridAdapter = new System.Data.Odbc.OdbcDataAdapter(this.Cmdodbc);
                    // A date's change and Go run this in one postback: the grid's rows are refilled, not added again.
                    this.ds.Tables["GrdData"]?.Clear();
                    gridAdapter.Fill(this.ds, "GrdData");
                    this.gdv.DataSource = this.ds.Tables["GrdData"];
                    this.gdv.DataBind();
                    // The table is cached for FillGrid's paging and for later postbacks that bind
                    // without querying the database.
                    this.Session["GrdData"] = this.ds.Tables["GrdData"];
                    this.ConnOdbc1.Close();
                    if ((this.gdv.Items.Count > 0)) {
                        this.btnupdate.Visible = true;
                        this.navigatorsetting(true);
                    }
                    else {
                        this.navigatorsetting(false);
                    }
                    this.btnupdate.Visible = true;
                }
                else {
                    // Equal from and to dates pass the check above, so this message appears only
                    // when the from date is later.
                    this.lblerrMessage.Text = "FromDate must be less than ToDate ";
                    this.gdv.DataSource = null;
                    this.gdv.DataBind();
                    this.btnupdate.Visible = false;
                }
            }
            else {
                this.lblerrMessage.Text = "Please select FromDate,ToDate ";
                this.gdv.DataSource = null;
                this.gdv.DataBind();
                this.btnupdate.Visible = false;
            }
        }
        catch (System.Exception ex) {
            // Errors are only logged here, so the message label and grid keep their state from
            // before the call.
            this.exp.WriteToLog("PointsDefination.aspx.cs :BindGrid ", ex.ToString());
        }
    }
    
    protected void gdv_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e) {
    }
    
    /// <summary>
    /// Before rendering, each row with positive points gets an enabled points box only if its from
    /// and to labels equal the session date strings exactly. Otherwise the box is disabled, and
    /// btnupdate_Click then skips that row. Rows showing zero or text that is not a number keep
    /// their default state.
    /// </summary>
    protected void gdv_PreRender(object sender, System.EventArgs e) {
        System.Web.UI.WebControls.Label fromDateLabel;
        System.Web.UI.WebControls.Label toDateLabel;
        System.Web.UI.WebControls.TextBox pointsBox;
        foreach (System.Web.UI.WebControls.DataGridItem item in this.gdv.Items) {
            fromDateLabel = ((System.Web.UI.WebControls.Label)(item.FindControl("lblFromDate")));
            toDateLabel = ((System.Web.UI.WebControls.Label)(item.FindControl("lblToDate")));
            pointsBox = ((System.Web.UI.WebControls.TextBox)(item.FindControl("txtPoints")));
            double shownPoints;
            if ((double.TryParse(pointsBox.Text, out shownPoints) && (shownPoints > 0))) {
                // This compares text, not dates. The labels come from SQL style 106 with spaces
                // replaced by hyphens, so they match only when the date boxes hold text in that
                // same day-month-year hyphenated form.
                if (((fromDateLabel.Text == ((string)(this.Session["strFromDate"]))) && (toDateLabel.Text == ((string)(this.Session["strToDate"]))))) {
                    pointsBox.Enabled = true;
                }
                else {
                    pointsBox.Enabled = false;
                }
            }
        }
    }
    
    /// <summary>
    /// A date change rebinds at once. The note inside BindGrid explains why this can run twice in
    /// one postback.
    /// </summary>
    protected void txtFromDate_TextChanged(object sender, System.EventArgs e) {
        this.BindGrid();
    }
    
    protected void txtTodate_TextChanged(object sender, System.EventArgs e) {
        this.BindGrid();
    }
}

/// <summary>
/// This page defines only the Profile and ApplicationInstance accessors and a load handler with an
/// empty body.
/// </summary>
public class ReportTransaction_NewDesign : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected System.Web.Profile.DefaultProfile Profile {
        
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    protected ASP.global_asax ApplicationInstance {
        
        get {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    public ReportTransaction_NewDesign() {
    }
    
    protected void Page_Load(object sender, System.EventArgs e) {
    }
}

public class FactoryVariance : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected Header Header1;
    protected System.Web.UI.WebControls.Label Label6;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label lblDateDisp;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.TextBox txtDate;
    protected System.Web.UI.WebControls.HyperLink linkDate;
    protected System.Web.UI.WebControls.Label Label5;
    protected System.Web.UI.WebControls.DropDownList DropDownList1;
    protected System.Web.UI.WebControls.Button btnDisplay;
    protected System.Web.UI.WebControls.Button Button2;
    protected System.Web.UI.WebControls.Button btnText;
    protected System.Web.UI.WebControls.DataGrid dgAttendance;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    private int year;
    private int Remain;
    private int month;
    private int Colno;
    private string connection;
    /// <summary>
    /// These dates are recomputed from txtDate in each handler that needs them, because page fields
    /// do not survive a postback.
    /// </summary>
    private System.DateTime tillDate;
    private System.DateTime fromDate;
    
    /// <summary>
    /// This holds the table bound in btnDisplay_Click. dgAttendance_ItemDataBound reads its column
    /// count during that same bind, so it must be assigned before DataBind.
    /// </summary>
    private System.Data.DataTable DataGrid1;
    protected System.Web.Profile.DefaultProfile Profile {
        
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    protected ASP.global_asax ApplicationInstance {
        
        get {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    /// <summary>
    /// This runs on every request, postbacks included. It rebinds the area dropdown from
    /// order.FillDropDown, keeps it disabled with a placeholder at index 0, and reads the SQL
    /// connection string that GetMyAttendance needs later in the same request. Only the first
    /// request sets the date box to today and writes the month-to-date heading.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e) {
        this.Label6.Text = ((string)(this.Session["CompName"]));
        this.connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        this.DropDownList1.DataSource = this.order.FillDropDown("SELECT Area FROM DailyPermitTracking ORDER BY Area");
        this.DropDownList1.DataTextField = "Area";
        this.DropDownList1.Enabled = false;
        this.DropDownList1.DataBind();
        this.DropDownList1.Items.Insert(0, "--Select--");
        if ((this.Page.IsPostBack == false)) {
            this.txtDate.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
            this.lblDateDisp.Text = ("FOR THE MONTH OF " 
                        + (System.DateTime.Today.ToString("MMM-yyyy") + (" Till " 
                        + System.DateTime.Today.ToString("dd-MMM-yyyy"))));
        }
    }
    
    /// <summary>
    /// The given text is run as "EXEC " plus that text. The resulting dataset goes to
    /// Session["IndentReport"] and its first table's column count to Session["ColNo"], which
    /// Button2_Click's Excel export reads on a later request. Only ODBC exceptions are caught here,
    /// and the method returns the first table.
    /// </summary>
    public System.Data.DataTable GetMyAttendance(string strSP) {
        System.Data.DataSet ds = new System.Data.DataSet();
        try {
            this.Session["ErrorLocation"] = "FactoryVariance ASPX.CS, GetMyAttendance Function";
            this.Session["ErrorPosition"] = "Before SqlDataAdapter Object";
            System.Data.SqlClient.SqlDataAdapter objSqlAdapter = new System.Data.SqlClient.SqlDataAdapter(("EXEC " + strSP), this.connection);
            // A timeout of 0 makes the command wait without limit for the stored procedure to
            // finish.
            objSqlAdapter.SelectCommand.CommandTimeout = 0;
            objSqlAdapter.Fill(ds);
            this.Session["IndentReport"] = ds;
            this.Session["ErrorPosition"] = "After Filling DataSet";
            this.Colno = ds.Tables[0].Columns.Count;
            this.Session["ColNo"] = this.Colno;
        }
        catch (System.Data.Odbc.OdbcException oer) {
            this.exp.WriteToLog("FactoryVariance ASPX.CS, GetMyAttendance Function", oer.ToString());
        }
        return ds.Tables[0];
    }
    protected override void OnInit(System.EventArgs e) {
        this.InitializeComponent();
        base.OnInit(e);
    }
    
    private void InitializeComponent() {
        this.btnDisplay.Click += new System.EventHandler(this.btnDisplay_Click);
        this.Button2.Click += new System.EventHandler(this.Button2_Click);
        this.btnText.Click += new System.EventHandler(this.btnText_Click);
        this.dgAttendance.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgAttendance_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    
    /// <summary>
    /// The range runs from the first of txtDate's month to txtDate itself. For day 17 of a month,
    /// fromDate is the 1st and tillDate is the 17th of that month.
    /// </summary>
    private void btnDisplay_Click(object sender, System.EventArgs e) {
        System.DateTime dtLastDay = System.Convert.ToDateTime(this.txtDate.Text);
        this.tillDate = new System.DateTime(dtLastDay.Year, dtLastDay.Month, dtLastDay.Day);
        this.fromDate = new System.DateTime(dtLastDay.Year, dtLastDay.Month, 1);
        this.lblDateDisp.Text = this.fromDate.ToString("yyyy-MM-dd");
        this.lblDateDisp.Text = ("FOR THE MONTH OF " 
                    + (this.Move.getMonthInWords(dtLastDay.Month) + ("-" 
                    + (dtLastDay.Year + (" Till " 
                    + (dtLastDay.Day + ("-" 
                    + (this.Move.getMonthInWords(dtLastDay.Month) + ("-" + dtLastDay.Year)))))))));
        this.DataGrid1 = new System.Data.DataTable();
        // The procedure receives the till date first and the from date second, each as yyyy/MM/dd
        // in single quotes. DataGrid1 is assigned before DataBind so that the item handler can
        // read its column count.
        this.DataGrid1 = this.GetMyAttendance(("SP_FactoryVarience\'" 
                        + (this.tillDate.ToString("yyyy/MM/dd") 
                        + ("\',\'" 
                        + (this.fromDate.ToString("yyyy/MM/dd") + "\'")))));
        this.dgAttendance.DataSource = this.DataGrid1;
        this.dgAttendance.DataBind();
    }
    
    /// <summary>
    /// This exports the grid to a file named from the session user name, "_FACTORYVARIANCE_", a
    /// timestamp and the session's Excel extension. The file is written next to the page through
    /// Server.MapPath, and a startup script opens it in a new window. It depends on
    /// Session["ColNo"] and Session["IndentReport"] having been set by an earlier GetMyAttendance
    /// call in this session.
    /// </summary>
    private void Button2_Click(object sender, System.EventArgs e) {
        string filenameExcl = string.Empty;
        string fullpath = string.Empty;
        string strFileExtension = string.Empty;
        this.Session["ErrorLocation"] = "Error in FactoryVariance.aspx.cs :Button2_Click()";
        this.Session["ErrorPosition"] = "Before Button2_Click()";
        try {
            int intColCount = ((int)(this.Session["ColNo"]));
            strFileExtension = System.Convert.ToString(this.Session["ExcelFileExtension"]).ToLower();
            filenameExcl = ((string)(this.Session["UserName"])) + "_FACTORYVARIANCE_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExtension;
            string strBody;
            strBody = string.Empty;
            strBody = this.exp.Export_to_Excel(this.dgAttendance, intColCount, "", this.Label6.Text, this.Label1.Text, this.lblDateDisp.Text, "",((System.Data.DataSet)(this.Session["IndentReport"])));
            this.Session["ErrorPosition"] = "After calling btnExcel_Click()";
            fullpath = Server.MapPath(filenameExcl);
            this.exp.AddExcelObject(fullpath, strBody, strFileExtension);
            string strScript;
            strScript = "<script language=JavaScript>window.open(\'" + filenameExcl + "\',\'FACTORY VARIANCE\',\'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes\');</script>";
            // The script is registered under one fixed key, so a second registration in the same
            // response is skipped.
            if ((this.ClientScript.IsStartupScriptRegistered("clientScript") == false)) {
                this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (System.Data.Odbc.OdbcException oer) {
            this.exp.WriteToLog("FactoryVariance.aspx.cs :btnExcel_Click()", oer.ToString());
        }
    }
    
    /// <summary>
    /// This sends the CSV as a file download. Response.End stops the page there, so no page HTML is
    /// appended after the CSV text.
    /// </summary>
    private void btnText_Click(object sender, System.EventArgs e) {
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=FACTORY VARIANCE.csv");
        Response.Charset = "";
        Response.ContentType = "application/vnd.text";
        string HeadingText = "";
        HeadingText = this.createTextFile(this.Label6.Text, this.Label1.Text);
        Response.Write(HeadingText);
        Response.End();
    }
    
    /// <summary>
    /// This runs the stored procedure again for the current txtDate, so it does not depend on an
    /// earlier Display click, but it overwrites the report and column count in session. It skips
    /// the first returned row and column 0. Each remaining row becomes comma-joined text ending in
    /// "\n", for example 4 columns give values 1 to 3 as "a,b,c", and a DBNull gives an empty
    /// field.
    /// </summary>
    private string createTextFile(string CName, string ReportTitle) {
        System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
        System.DateTime dtLastDay = System.Convert.ToDateTime(this.txtDate.Text);
        this.tillDate = new System.DateTime(dtLastDay.Year, dtLastDay.Month, dtLastDay.Day);
        this.fromDate = new System.DateTime(dtLastDay.Year, dtLastDay.Month, 1);
        System.Data.DataTable MyDT;
        MyDT = this.GetMyAttendance(("SP_FactoryVarience\'" 
                        + (this.tillDate.ToString("yyyy/MM/dd") 
                        + ("\',\'" 
                        + (this.fromDate.ToString("yyyy/MM/dd") + "\'")))));
        int columnCount;
        columnCount = MyDT.Columns.Count;
        int counter;
        counter = 0;
        foreach (System.Data.DataRow dRow in MyDT.Rows) {
            // The counter only marks that the first data row has been seen, so that row is skipped
            // and the rest are written.
            if ((counter == 0)) {
                counter = 1;
            }
            else {
                int i;
                for (i = 1; (i < columnCount); i = (i + 1)) {
                    if ((System.Convert.IsDBNull(dRow[i]) == false)) {
                        sb1.Append(dRow[i].ToString());
                        dRow[i].ToString();
                    }
                    if ((i < (columnCount - 1))) {
                        sb1.Append(",");
                    }
                }
                sb1.Append("\n");
            }
        }
        return sb1.ToString();
    }
    
    /// <summary>
    /// Cells from index 2 onward are right-aligned for every grid item, header included. The count
    /// comes from DataGrid1's columns, so the grid's cells must line up with the table's columns.
    /// </summary>
    private void dgAttendance_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e) {
        int i;
        for (i = 2; (i < this.DataGrid1.Columns.Count); i = (i + 1)) {
            e.Item.Cells[i].HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right;
        }
    }
    
    /// <summary>
    /// These helpers are created with the page, so they exist before Page_Load runs. order fills
    /// the area list, Move supplies the month words for the heading, and exp handles the Excel
    /// export and error logging.
    /// </summary>
    private Order order = new Order();
    private Report Move = new Report();
    private Export exp = new Export();
    private GenClass objGen = new GenClass();
    
    public FactoryVariance() {
    }
}
