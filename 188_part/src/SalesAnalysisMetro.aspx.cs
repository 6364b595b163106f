/*
 * Builds the metro sales-analysis criteria page. It also moves report fields between an available
 * list and the row and column lists. On the first request, Page_Load runs one stored procedure and
 * a few SETTINGS and reportcontrolmaster queries. It caches the returned tables in Session, then
 * fills the group, filter, report-date and output lists. On every request it reloads the
 * financial-year start month. The add buttons move the selected item from lstGroup into lstRows or
 * lstColumns after checking placement rules and alias clashes. The remove buttons move it back and
 * rebind lstGroup in name order.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Configuration;
using System.IO;


public partial class SalesAnalysisMetro : System.Web.UI.Page
{
    private String contents;
    /// <summary>
    /// Holds the SQL text of whichever query is being prepared; it is reused for several different
    /// statements during the first load.
    /// </summary>
    private String query;
    #region
    int year, Remain, month;
    int ToDateYear, ToDateRemain, ToDateMonth;
    private DataSet dsCriteria;
    private OdbcDataAdapter daCriteria;
    OdbcConnection con,con1;
    private DataTable dtCr ;
    /// <summary>
    /// colGroup and rowGroup, like the other instance fields, last for one request only; anything
    /// needed across postbacks is written to Session instead.
    /// </summary>
    private String colGroup, rowGroup;
    private DataSet dtset;
    private OdbcCommand cm;
    private int rowGroupCnt;
    /// <summary>
    /// Start month of the financial year from the FIRSTMONTH setting. It is reloaded on every
    /// request because instance fields do not survive between requests.
    /// </summary>
    int FirstMonth;     //Financial Year
    OdbcCommand cmd1;
    int Colno;
    int rowNo = 0;
    #endregion
    OdbcDataReader rdr;
    private string strQuery;
    private string UserId;
    private string strLoginId;
    DateTime t, t1;
    private String abc;
    #region Protected Functions
    /// <summary>
    /// Opens the connection, runs the first-load setup only when the request is not a postback, and
    /// always reads FIRSTMONTH. Both connections are closed in the finally block whether or not a
    /// query failed.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Browsers do not submit a disabled button, so the script disables it against double
        // clicks and then triggers the postback itself through the generated postback reference.
        btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" +
     ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
        strLoginId = (String)Session["LoginId"];
        // Both connections use the same ConnectionString app setting; only con is opened in this
        // method.
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        con1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        con.Open();
        t = DateTime.Today;
        
        UserId = (String)Session["UserId"];
        
        t1 = new DateTime(t.Year, 1, 1); //Initial Date of Year
        String controldate = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
        String controldate1 = "31-Dec-" + t1.Year;
        // ErrorLocation and ErrorPosition are overwritten as loading moves forward, so the last
        // value shows which stage was reached.
        Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :Page_Load()";
        Session["ErrorPosition"] = "Before select query for SUBGROUPMASTER";


        try
        {

            lblDateMessage.Text = "";
            // Everything in this block runs once per page visit. Postbacks depend on the Session
            // entries and control state it leaves behind.
            if (!Page.IsPostBack)
            {

                Session["SalesSubTotal"] = "";
                lblHeading.Text = genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0);
                txtAreaName.Visible =false;
                btnGetTree.Visible = false;
                // Sets the shown period to the current month. t1 is moved to the 1st, advanced one
                // month, then stepped back one day to land on the last day. For a 30-day month the
                // labels read 1 and 30 with the month name and year.
                t1 = new DateTime(t.Year, t.Month, 1);

                lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                t1 = t1.AddMonths(1);
                t1 = t1.AddDays(-1);
                lblToDt.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;

                // ODBC binds the ? placeholders by position, not by name, so the three
                // AddWithValue calls must stay in this order: login, user area, division.
                query = "Exec [prSalesanalysisLoad] ?,?,?";
                daCriteria = new OdbcDataAdapter(query, con);
                // A CommandTimeout of 0 lets the procedure run with no time limit.
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                daCriteria.SelectCommand.Parameters.AddWithValue("@UserAreaID", Session["UserAreaID"].ToString());
                daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria);
                // Each lookup table is taken by its fixed result-set position, so any change to
                // the procedure's output order shifts all of these assignments.
                dtUserCust = dsCriteria.Tables[0];
                dtUsermst = dsCriteria.Tables[1];
                dtCustomermst = dsCriteria.Tables[2];
                dtDefaultDist = dsCriteria.Tables[3];
                dtFirmName = dsCriteria.Tables[4];
                dtArea = dsCriteria.Tables[5];
                dtCity = dsCriteria.Tables[6];
                dtDistrict = dsCriteria.Tables[7];
                dtCountry = dsCriteria.Tables[8];
                dtState = dsCriteria.Tables[9];
                dtSubzone = dsCriteria.Tables[10];
                dtZone = dsCriteria.Tables[11];
                dtCustArea = dsCriteria.Tables[12];
                dtDistArea = dsCriteria.Tables[13];
                // The procedure returns one more table when a division is selected. With no
                // division, table 25 serves as both the general table and the user-division table,
                // and the item and manager tables sit at 26 and 27. With a division, each of those
                // moves up one index. The checks here must match the number of result sets the
                // procedure returns in each case.
                if (Session["SelDevision"].ToString() == "")
                {
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[25];
                    dtItem = dsCriteria.Tables[26];
                    dtManager = dsCriteria.Tables[27];
                }
                else
                {
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[26];
                    dtItem = dsCriteria.Tables[27];
                    dtManager = dsCriteria.Tables[28];
                }
                
                // Caches every lookup table in Session so that postbacks can use them without
                // running the procedure again.
                Session["table1"] = dtUserCust;
                Session["UserMst"] = dtUsermst;
                Session["Customermst"] = dtCustomermst;
                Session["DefaultDist"] = dtDefaultDist;
                Session["GroupFirmMaster"] = dtFirmName;
                Session["Area"] = dtArea;
                Session["City"] = dtCity;
                Session["District"] = dtDistrict;
                Session["Country"] = dtCountry;
                Session["State"] = dtState;
                Session["Subzone"] = dtSubzone;
                Session["Zone"] = dtZone;
                Session["CustAreaMst"] = dtCustArea;
                Session["DistAreaMst"] = dtDistArea;
                Session["table"] = dt;
                Session["table2"] = dtUserDiv;
                Session["ItemMst"] = dtItem;
                Session["Manager"] = dtManager;

                Session["ErrorPosition"] = "Total Record For table " ;
                String[] strArr = null;
                
                // The ConsiderReportDate setting is a comma-separated list. Each entry becomes a
                // report-date option whose value is its zero-based position, so "A,B" gives values
                // "0" and "1".
                OdbcCommand Cmd1 = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", con);
                    String Voucherno = Cmd1.ExecuteScalar().ToString();
                    strArr = Voucherno.ToString().Split(',');
                    for (int i = 0; i < strArr.Length; i++)
                    {
                        ddlInvTP.Items.Add(new ListItem(strArr[i], i.ToString()));
                    }
                    query = "";
                    // Only applicable report controls are offered. Item text is ControlName and
                    // item value is Parameter, and the add and remove handlers later compare
                    // against both.
                    query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='1' order by controlname";
                    ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
                    Session.Remove("GroupID");
                    DataView myGroupView = new DataView();
                    myGroupView = ds.Tables["Category"].DefaultView;
                    myGroupView.Sort = "ControlName";
                    // The sorted view is stored under GroupID after any earlier entry is removed,
                    // so each fresh visit replaces it.
                    Session["GroupID"] = myGroupView;
                    lstGroup.DataSource = myGroupView;
                    lstGroup.DataTextField = "ControlName";
                    lstGroup.DataValueField = "Parameter";
                    lstGroup.DataBind();
                    Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";

                    // The filter list shows criteria controls keyed by ControlId.
                    query = "select ControlName,ControlId from reportcontrolmaster where isCriteria='1' order by controlname";
                    dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                    dtCr = dsCriteria.Tables["Criteria"];
                    Session["dtCra"] = dtCr;
                    ddlCriteria.DataSource = dtCr;
                    ddlCriteria.DataTextField = "ControlName";
                    ddlCriteria.DataValueField = "ControlId";
                    ddlCriteria.DataBind();
                    // The placeholders are inserted after DataBind so they stay at index 0 rather
                    // than being cleared by the bind.
                    ddlCriteria.Items.Insert(0, "Select Filter");
                    ddlValue.Items.Insert(0, "Select Value");
                    Session["ErrorPosition"] = "After select query  for ITEMMASTER";

                    // Builds the empty grpList table that collects the chosen criteria. Name is
                    // the primary key, so adding a second row with the same Name throws a
                    // ConstraintException.
                    dtset = new DataSet();
                    dataTable = dtset.Tables.Add("GroupList");
                    dataTable.Columns.Add("GroupId", typeof(string));
                    dataTable.Columns.Add("Name", typeof(string));
                    dataTable.Columns.Add("ID", typeof(string));
                    DataColumn[] key = new DataColumn[1];
                    key[0] = dataTable.Columns[1];
                    dataTable.PrimaryKey = key;
                    Session["grpList"] = dataTable;


                     OdbcCommand cnt = new OdbcCommand();
                    cnt.CommandText = "select AreaId from UserReportingArea where userid=?";
                    cnt.Parameters.AddWithValue("@userid", UserId ?? "");
                    cnt.Connection = con;
                    // ExecuteScalar returns null when the user has no UserReportingArea row, and
                    // then no area criterion is added.
                    String Userareaid = (String)cnt.ExecuteScalar();
                    if (Userareaid != null)
                    {
                        cnt = new OdbcCommand();
                        cnt.CommandText = "SELECT NAME FROM SUBGROUPMASTER WHERE ID=?";
                        cnt.Parameters.AddWithValue("@ID", Userareaid);
                        cnt.Connection = con;
                        Object Username = cnt.ExecuteScalar();
                        // The area name is used only when a SUBGROUPMASTER row exists and its NAME
                        // is not a database null.
                        if ((Username != null) && (Username != System.DBNull.Value))
                        {
                            String username = Username.ToString();
                            Session["ReportingArea"] = username;
                            Session["ReportingAreaID"] = Userareaid;
                            
                            // The reporting area is pre-selected as a criterion, both as visible
                            // list text and as a grpList row with the same "AREA:  " name.
                            lstCriteria.Items.Add("AREA:  " + username);
                            dataTable = (DataTable)Session["grpList"];
                            DataRow row;

                            row = dataTable.NewRow();
                            // DataTable column lookup falls back to a case-insensitive match, so
                            // "GroupID" reaches the GroupId column declared above.
                            row["GroupID"] = "AREA";
                            row["Name"] = "AREA:  " + username;
                            row["ID"] = Userareaid;
                            dataTable.Rows.Add(row);
                            Session["grpList"] = dataTable;
                        }
                    }
                    // OUTPUTIN is a comma-separated list of output units. The output panel is made
                    // visible only when the setting is non-empty, and each entry becomes a plain
                    // item.
                    cmd1 = new OdbcCommand("select name from settings where id='OUTPUTIN'", con);
                    String sqty = cmd1.ExecuteScalar().ToString();
                    if (sqty != "")
                    {
                        String[] strArrqty = null;
                        strArrqty = sqty.Split(',');
                        for (int i = 0; i < strArrqty.Length; i++)
                        {
                            ddlValueQty.Items.Add(strArrqty[i]);
                        }
                        PanelOutputIn.Visible = true;
                    }
            }
            Session["ErrorPosition"] = "Before OdbcCommand()";


            cmd1 = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            // This runs outside the first-load block, so every postback also needs a numeric
            // FIRSTMONTH setting.
            FirstMonth = int.Parse(cmd1.ExecuteScalar().ToString());
        
        }
            
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught and logged. Any other exception, such as a parse
            // failure, leaves the method once the finally block has closed the connections.
            exp.WriteToLog("SalesAnalysis.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }


    /// <summary>
    /// Moves the selected field from lstGroup into the row list. SALESVALUE is never accepted as a
    /// row, and a field is refused when its alias form is already a column.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)
    {
        String strTempColumnsGroup = getColumns();

        String[] strColumn = new String[0];


        if (strTempColumnsGroup != null)
        {
            // getColumns returns the current columns as one comma-separated string. When it
            // returns null the array stays empty and the alias check below finds nothing.
            strColumn = strTempColumnsGroup.Split(',');
        }
        bool flag=false;
        tempRowGroup = tempRowGroup + lstGroup.SelectedValue.ToString()+ ",";

        if (lstGroup.SelectedIndex != -1)
        {
            ListItem rowItem = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            if (lstGroup.SelectedItem.Value == "SALESVALUE")
            {
                lblDateMessage.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Row";
            }
            else
            {


                for (int i = 0; i < strColumn.Length; i++)
                {
                    // A clash is a column entry that equals the selected text with "ALIAS" added,
                    // or the reverse. For example, a column CITY blocks CITYALIAS.
                    if (strColumn[i] + "ALIAS" == lstGroup.SelectedItem.Text || strColumn[i] == lstGroup.SelectedItem.Text + "ALIAS")
                    {
                        lblDateMessage.Text = strColumn[i] + " Column Control can not Contain alias of same column ";
                        
                    
                        flag = true;
                    }
                }

            if (flag == false)
            {
                // ListItem equality compares Text and Value, so the newly built item removes the
                // original entry from lstGroup.
                lstRows.Items.Add(rowItem);
                lstGroup.Items.Remove(rowItem);
            }
            }
        }
        // The accumulated row parameter string is kept in Session for later requests.
        Session["tempRowGroup"] = tempRowGroup;
    }

    /// <summary>
    /// Moves the selected field into the column list. CHALAN and VOUCHER are never allowed as
    /// columns. SALESVALUE must be the only column: it is refused when any column exists, and any
    /// other field is refused once SALESVALUE is present.
    /// </summary>
    protected void btnAddCol_Click(object sender, EventArgs e)
    {
        String strTempRowsGroup = getRows();
        String strTempColumnsGroup = getColumns();
        String[] strRow = new String[0];
        String[] strColumn = new String[0];
        
        if (strTempRowsGroup != null)
        {
            strRow = strTempRowsGroup.Split(',');
           
        }
        if (strTempColumnsGroup != null)
        {
            strColumn = strTempColumnsGroup.Split(',');
           
        }
        bool flag = false;
        tempColGroup = tempColGroup + lstGroup.SelectedValue.ToString()+ ",";

        
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem columnItem = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);

                if (lstGroup.SelectedItem.Value == "CHALAN" || lstGroup.SelectedItem.Value == "VOUCHER")
                {
                    lblDateMessage.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Column";
                    flag = true;
                }
                else if (lstGroup.SelectedItem.Value == "SALESVALUE")
                {


                    if (lstColumns.Items.Count > 0)
                    {
                        lblDateMessage.Text = "No other controls are allowed with "+ lstGroup.SelectedItem.Text + ".";
                        flag = true;
                    }

                }
                else
                {

                    for (int i = 0; i < strColumn.Length; i++)
                    {
                        if (strColumn[i] == "SALESVALUE")
                        {
                            lblDateMessage.Text = "No other controls are allowed with " + strColumn[i] + ".";
                            flag = true;
                        }
                    }
                   
                    // Applies the same alias-pair rule as btnAddRows_Click, this time against the
                    // current rows.
                    for (int i = 0; i < strRow.Length; i++)
                    {
                        if (strRow[i]+"ALIAS" == lstGroup.SelectedItem.Text || strRow[i]==lstGroup.SelectedItem.Text+"ALIAS")
                        {
                            lblDateMessage.Text = strRow[i] + " Column Control can not Contain alias of same column ";
                            flag = true;
                        }
                     }
         
                }

            // A move happens only when none of the checks above set flag, and lblDateMessage keeps
            // the last rejection reason.
            if (flag == false)
            {
                lstColumns.Items.Add(columnItem);
                lstGroup.Items.Remove(columnItem);
            }
        }
        Session["tempColGroup"] = tempColGroup.ToString();
    }

    /// <summary>
    /// Returns the selected row field to lstGroup and rebuilds lstGroup sorted by name. The same
    /// item is also dropped from the order-by and subtotal lists.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {
        if (lstRows.SelectedIndex != -1)
        {
            ListItem rowItem = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
            String sel = lstRows.SelectedItem.Value;
            String[] strSelectedGroup = sel.Split(',');
            lstRows.Items.Remove(rowItem);
            lstGroup.Items.Add(rowItem);
            DataTable dt1 = new DataTable();
            dt1.Columns.Add("ControlName", typeof(String));
            dt1.Columns.Add("Parameter", typeof(String));
            foreach (ListItem li in lstGroup.Items)
            {
                dt1.Rows.Add(li.Text.ToString(), li.Value.ToString());
            }
            // Binding a DataTable uses its DefaultView, so this sort decides the display order.
            // DataTextField and DataValueField keep their first-load settings through view state.
            dt1.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = dt1;
            lstGroup.DataBind();
            for (int i = 0; i < strSelectedGroup.Length; i++)
            {
                if (lstOrderBy.Items.Count > 0)
                {
                    // Removing an item that is not in the list does nothing, so these calls are
                    // safe when the field was never chosen for ordering or subtotals.
                    lstOrderBy.Items.Remove(rowItem);
                }
                if (lstSubTotalBy.Items.Count > 0)
                {
                    lstSubTotalBy.Items.Remove(rowItem);
                }
            }
        }
    }
    /// <summary>
    /// Returns the selected column field to lstGroup and rebuilds the list in name order, the same
    /// way as btnRemoveRow_Click. Columns are not cleared from the order-by or subtotal lists.
    /// </summary>
    protected void btnRemoveCol_Click(object sender, EventArgs e)
    {
        if (lstColumns.SelectedIndex != -1)
        {
            ListItem columnItem = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
            lstGroup.Items.Add(columnItem);
            lstColumns.Items.Remove(columnItem);
            DataTable dt1 = new DataTable();
            dt1.Columns.Add("ControlName", typeof(String));
            dt1.Columns.Add("Parameter", typeof(String));
            foreach (ListItem li in lstGroup.Items)
            {
                dt1.Rows.Add(li.Text.ToString(), li.Value.ToString());
            }
            dt1.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = dt1;
            lstGroup.DataBind();
        }
    }

#endregion
}
