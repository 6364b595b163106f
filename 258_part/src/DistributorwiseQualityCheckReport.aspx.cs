/*
 * Runs a distributor quality-check report page. On the first request it fills the distributor,
 * branch, executive, division, brand and UOM pickers from the database and saves each list's item
 * count in ViewState. One of seven report buttons stores a report number in a hidden field and
 * resets the filters. btnGo_Click then turns the selections into comma-separated ID strings, calls
 * the matching stored procedure over ODBC, and binds and caches the first result table in Session,
 * where paging and export reuse it. The grid and the HTML-based .xls export share one display
 * rule: once an SRNO column is met, cells holding "1" are shaded with a colour read from SETTINGS
 * and cells holding "0" are blanked.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Globalization;


public partial class DistributorwiseQualityCheckReport : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper used here for WriteToLog, which every catch block calls with a location string
    /// and the exception text or message.
    /// </summary>
    Export export = new Export();
    /// <summary>
    /// Query helper. ReturnScaler is used for single-value lookups and ExecuteSQL for DataSets
    /// whose first table feeds a list control.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Read once per page instance from appSettings. btnGo_Click reads the same key again through
    /// ConfigurationSettings.AppSettings when it opens its own connection.
    /// </summary>
    string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
    /// <summary>
    /// Scratch SQL text that each loader overwrites right before its own call, so its value only
    /// matters between those two lines.
    /// </summary>
    string strQuery = string.Empty;
    string strControlName = string.Empty;
    string strLoginId = string.Empty;
    /// <summary>
    /// Row counts of the filter lists. Instance fields start fresh on every postback, so each
    /// loader also copies its count into ViewState, and btnGo_Click reads the count back from there
    /// rather than from these fields.
    /// </summary>
    int TotalDistributor; int TotalBranch; int TotalExe; int TotalBrand; int TotalDiv;
    /// <summary>
    /// Carries the grid header's first cell text from the header-row RowDataBound call into the
    /// following data-row calls. It is set to empty as soon as the SRNO test has run once.
    /// </summary>
    string colHeader = "";
    /// <summary>
    /// Style strings filled by fetchExcelCss from Session. Each is wrapped in double quotes so it
    /// can be placed straight after style= in the export markup.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;
    /// <summary>
    /// Set to 1 once an SRNO column has been met. RowDataBound and both export builders test it to
    /// decide whether "1" and "0" marker cells get special handling. A new page instance serves
    /// each request, so it starts at 0 every time.
    /// </summary>
    private int flag;

    protected void Page_Load(object sender, EventArgs e)
    {
        // An empty LoginId makes btnGo_Click skip all work, with no message shown.
        strLoginId = (string)Session["LoginId"];

        // Lists are bound only on the first request. On postbacks their items and the user's
        // selections come back through view state, and rebinding here would drop those selections.
        if (!Page.IsPostBack)
        {
            try
            {
                // The Name value of the SETTINGS row 'DistQualityCheckReport' becomes the HTML
                // colour used to shade marker cells. It must be text that ColorTranslator.FromHtml
                // accepts, for example "#FF0000"; otherwise the shading step throws and the error
                // is logged.
                strQuery = "SELECT Name FROM SETTINGS WHERE ID = 'DistQualityCheckReport'";
                string color = genClass.ReturnScaler(strConnetionString, strQuery);
                Session["ColorCode"] = color;

               
                    // Each loader catches and logs its own errors, so one failing list stays empty
                    // while the others still bind. If the colour lookup above throws, the empty
                    // catch below swallows it, and none of these loaders run on that request.
                    GetDistributor();
                    GetBranch();
                    GetExecutive();
                    GetDivison();
                    GetBrand();
                BindUOM();

                
            }
            catch (Exception)
            {

            }
        }
    }
                #region "private Methods"
    /// <summary>
    /// Fills lstDistributor with distinct distributors, each item's value being the integer
    /// DistributorId, and records the item count. The caption stored in REPORTCONTROLMASTER for
    /// 'DISTRIBUTOR' is kept in ViewState under lblDistributor.
    /// </summary>
    private void GetDistributor()
    {
        try
        {
            strQuery = "select ControlName from REPORTCONTROLMASTER  where Controlid='DISTRIBUTOR'";
            string ControlName = genClass.ReturnScaler(strConnetionString, strQuery);
            ViewState["lblDistributor"] = ControlName;

            // Casting the ID to int in SQL makes every list value plain integer text such as "12".
            // btnGo_Click joins these values with commas without any further conversion.
            strQuery = "select Distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor" +
               " order By Distributor";
            DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
            // On an empty table nothing is bound and no count is stored.
            // ViewState["TotalDistributor"] then stays null, and Convert.ToInt32 in btnGo_Click
            // turns it into 0.
            if (ds.Tables[0].Rows.Count > 0)
            {
                lstDistributor.DataSource = ds.Tables[0];
                lstDistributor.DataValueField = "DistributorId";
                lstDistributor.DataTextField = "Distributor";
                lstDistributor.DataBind();

                // This is the number of selectable items. btnGo_Click compares the number of
                // selected items against it to detect that everything is selected.
                TotalDistributor = ds.Tables[0].Rows.Count;
                ViewState["TotalDistributor"] = TotalDistributor;
            }            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, GetDistributor()", ex.ToString());
        }
    }
    /// <summary>
    /// Same pattern as GetDistributor, with branches taken from PDistributor. The caption for
    /// 'BRANCH' goes to ViewState["lblBranch"].
    /// </summary>
    private void GetBranch()
    {
        try
        {
            strQuery = "select ControlName from REPORTCONTROLMASTER  where Controlid='BRANCH'";
            string ControlName = genClass.ReturnScaler(strConnetionString, strQuery);
            ViewState["lblBranch"] = ControlName;

            // Ordered by branch name, with each item's value being the integer BRANCHID.
            strQuery = "select Distinct cast(BRANCHID as int) as BRANCHID,BRANCH from PDistributor order by BRANCH";

            DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
            if (ds.Tables[0].Rows.Count > 0)
            {
                lstBranch.DataSource = ds.Tables[0];
                lstBranch.DataValueField = "BRANCHID";
                lstBranch.DataTextField = "BRANCH";
                lstBranch.DataBind();

                TotalBranch = ds.Tables[0].Rows.Count;
                ViewState["TotalBranch"] = TotalBranch;
            }

        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, GetBranch()", ex.ToString());
        }
    }    
    /// <summary>
    /// Fills lstExecutive with users that appear in DistributorDivisionsalesman, joined to
    /// USERMASTER on Id to get display names. The join is a comma join with its condition in WHERE,
    /// so users with no DistributorDivisionsalesman row are not listed.
    /// </summary>
    private void GetExecutive()
    {
        try
        {
            strQuery = "select distinct cast(DistributorDivisionsalesman.UserId as int) as UserId ,(USERMASTER.Name )as Name from"
                      + " DistributorDivisionsalesman,USERMASTER where DistributorDivisionsalesman.UserId=USERMASTER.Id order by Name";

            // The count goes to ViewState["TotalExe"] for the all-selected test in btnGo_Click.
            DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
            if (ds.Tables[0].Rows.Count > 0)
            {
                lstExecutive.DataSource = ds.Tables[0];
                lstExecutive.DataValueField = "UserId";
                lstExecutive.DataTextField = "Name";
                lstExecutive.DataBind();               

                TotalExe = ds.Tables[0].Rows.Count;
                ViewState["TotalExe"] = TotalExe;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, GetExecutive()", ex.ToString());
        }
    }
    /// <summary>
    /// Divisions come from the item table PItem as distinct DIVISION and DIVISIONID pairs. The
    /// caption for 'DIVISION' goes to ViewState["lblDivision"].
    /// </summary>
    private void GetDivison()
    {
        try
        {
            strQuery = "select ControlName from REPORTCONTROLMASTER  where Controlid='DIVISION'";
            string ControlName = genClass.ReturnScaler(strConnetionString, strQuery);
            ViewState["lblDivision"] = ControlName;

            // Rows whose DIVISION is an empty string are filtered out, and a NULL DIVISION also
            // fails the != '' comparison in SQL, so those rows are excluded as well.
            strQuery = "select Distinct DIVISION,cast(DIVISIONID as int) as DIVISIONID from PItem where DIVISION!='' order by DIVISION";    
            DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
            if (ds.Tables[0].Rows.Count > 0)
            {
                lstDivison.DataSource = ds.Tables[0];
                lstDivison.DataValueField = "DIVISIONID";
                lstDivison.DataTextField = "DIVISION";
                lstDivison.DataBind();

                TotalDiv = ds.Tables[0].Rows.Count;
                ViewState["TotalDiv"] = TotalDiv;
            }


        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, GetDivison()", ex.ToString());
        }
    }
    /// <summary>
    /// Brands come from PItem the same way as divisions, but this query has no filter on empty
    /// names.
    /// </summary>
    private void GetBrand()
    {
        try
        {
            strQuery = "select ControlName from REPORTCONTROLMASTER  where Controlid='Brand'";
            string ControlName = genClass.ReturnScaler(strConnetionString, strQuery);
            ViewState["lblBrand"] = ControlName;

            // The value is the integer BRANDID, and the count is stored in ViewState["TotalBrand"]
            // below.
            strQuery = "select Distinct Brand,cast(BRANDID as int) as BRANDID from PItem order by Brand";
            DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
            if (ds.Tables[0].Rows.Count > 0)
            {
                lstBrand.DataSource = ds.Tables[0];
                lstBrand.DataValueField = "BRANDID";
                lstBrand.DataTextField = "Brand";
                lstBrand.DataBind();

                TotalBrand = ds.Tables[0].Rows.Count;
                ViewState["TotalBrand"] = TotalBrand;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, GetBrand()", ex.ToString());
        }
    }
    /// <summary>
    /// Binds ddlUOM to UOMMaster, with each item's value being the ID column, and then puts a
    /// prompt item at index 0.
    /// </summary>
    private void BindUOM()
    {
        try
        {
            strQuery = "Select Distinct ID,UOMDescription From UOMMaster";
            DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
            if (ds.Tables[0].Rows.Count > 0)
            {
                ddlUOM.DataSource = ds.Tables[0];
                ddlUOM.DataValueField = "ID";
                ddlUOM.DataTextField = "UOMDescription";
                ddlUOM.DataBind();
                // Insert(int, string) gives the prompt the same text and value, so its value is
                // "Select UOM", not a number. btnGo_Click therefore checks SelectedIndex > 0
                // before it converts the value with Convert.ToInt32.
                ddlUOM.Items.Insert(0, "Select UOM");
                ddlUOM.SelectedValue = "0";

            }

        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, BindUOM()", ex.ToString());
        }
    }
    private void AddQueryParameters(OdbcCommand command, params object[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            // For example, the values (loginId, "4,7", 0) become @p0 = loginId, @p1 = "4,7" and
            // @p2 = 0, bound to the first, second and third ? in turn.
            command.Parameters.AddWithValue("@p" + i, values[i] ?? string.Empty);
        }
    }
    #endregion
    #region Events

    /// <summary>
    /// Resets every filter, message and the grid to the first-visit state. The report number in the
    /// hidden field is left unchanged, so a following Go runs the same report again. The cached
    /// DataSet in Session is also left in place, so export still writes the last result.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        try
        {
            lstDistributor.ClearSelection();
            lstBranch.ClearSelection();
            lstExecutive.ClearSelection();
            lstDivison.ClearSelection();
            lstBrand.ClearSelection();
            txtFromDate.Text = string.Empty;
            txtToDate.Text = string.Empty;
            txtThreshold.Text = string.Empty;
            // Index 0 is the "Select UOM" prompt, which btnGo_Click rejects with a message.
            ddlUOM.SelectedIndex = 0;
            ddlCompare.SelectedIndex = 0;
            lblErrorMsg.Text = string.Empty;
          lblReport.Text = string.Empty;
            lblCount.Text = "No. Of Records:";
            lblCriteria.Text = string.Empty;
            // Binding null renders the grid with no rows.
            dgDistQualityCheckReport.DataSource = null;
            dgDistQualityCheckReport.DataBind();
            lblReportName.Text = "";
        }
        catch (Exception ex)
        {
          export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnClear_Click function", ex.Message);
        }
    }
    /// <summary>
    /// Runs the report chosen by the hidden field DistriwiseQualityCheckReportId. It needs a UOM
    /// other than the prompt and a threshold other than "" or "0"; reports 3 and 4 also need both
    /// dates. Each selection list becomes a comma-separated ID string. One stored procedure call
    /// then fills a DataSet, whose first table is bound to the grid and which is cached in Session.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Session breadcrumbs. ErrorPosition is rewritten at each stage, so its last value shows
        // how far the handler got before a failure.
        Session["ErrorLocation"] = "Error in DistributorwiseQualityCheckReport.aspx.cs :btnGo_Click function Start";
        string Distributors = string.Empty;
        string Branch = string.Empty;
        string Executives = string.Empty;
        string Brand = string.Empty;
        string Division = string.Empty;
        string cfromDate = string.Empty;
        string ctoDate = string.Empty;
        string ReportID = string.Empty;
        string sqlquery = string.Empty;
        // This local flag hides the field of the same name. Here it only counts the selected items
        // in each list and has no effect on the grid colouring.
        int threshold = 0; int UOM = 0; int ReportType = 0; int flag = 0;
        try
        {
            ReportID = DistriwiseQualityCheckReportId.Value;

            // With no LoginId in Session the handler ends without a message.
            if (strLoginId != "")
            {
                // The threshold check compares text only, so "00" passes it and later converts to
                // 0. A non-numeric threshold makes Convert.ToInt32 throw; the outer catch logs the
                // error and no message appears on the page.
                if (ddlUOM.SelectedIndex > 0 && txtThreshold.Text != "" && txtThreshold.Text != "0")
                {
                    Session["ErrorPosition"] = "After Checking Compulsory values";
                    lblErrorMsg.Text = "";
                    lblErrorMsg.Visible = false;

                    // An index above 0 means a bound UOMMaster item, whose value is that row's ID
                    // text.
                    UOM = Convert.ToInt32(ddlUOM.SelectedValue);
                    threshold = Convert.ToInt32(txtThreshold.Text);
                    //Checking no of Distributor selected or not.
                  
                    TotalDistributor = Convert.ToInt32(ViewState["TotalDistributor"]);
                    // Builds "id,id,...," from the selected items and counts them. For example,
                    // with 5 distributors and the values 4, 7 and 9 selected, Distributors becomes
                    // "4,7,9," and flag becomes 3.
                    foreach (ListItem li in lstDistributor.Items)
                    {
                        if (li.Selected)
                        {
                            Distributors = Distributors + li.Value + ",";
                            flag++;
                        }
                    }
                    // Selecting all items (flag equals the count) and selecting none (flag 0) both
                    // give "", so the procedure receives the same empty value in both cases. A
                    // partial selection loses its trailing comma, so "4,7,9," becomes "4,7,9".
                    if (flag == TotalDistributor)
                    {
                        Distributors = "";
                    }
                    else if (Distributors.Length > 0)
                    {
                        Distributors = Distributors.Substring(0, Distributors.Length - 1);
                    }
                    else
                    {
                        Distributors = "";
                    }

                    //Checking no of Branch selected or not.
                    flag = 0;
                    // Branches follow the same selection-to-string rule as distributors. flag was
                    // reset to 0 just before, so counts from the previous list do not carry over.
                    TotalBranch = Convert.ToInt32(ViewState["TotalBranch"]);
                    foreach (ListItem li in lstBranch.Items)
                    {
                        if (li.Selected)
                        {
                            Branch = Branch + li.Value + ",";
                            flag++;
                        }
                    }
                    if (flag == TotalBranch)
                    {
                        Branch = "";
                    }
                    else if (Branch.Length > 0)
                    {
                        Branch = Branch.Substring(0, Branch.Length - 1);
                    }
                    else
                    {
                        Branch = "";
                    }

                    //Checking no of Executives selected or not.
                    flag = 0;                    
                    // Executives follow the same rule, using the count stored by GetExecutive.
                    TotalExe = Convert.ToInt32(ViewState["TotalExe"]);
                    foreach (ListItem li in lstExecutive.Items)
                    {
                        if (li.Selected)
                        {
                            Executives = Executives + li.Value + ",";
                            flag++;
                        }
                    }
                    if (flag == TotalExe)
                    {
                        Executives = "";
                    }
                    else if (Executives.Length > 0)
                    {
                        Executives = Executives.Substring(0, Executives.Length - 1);
                    }
                    else
                    {
                        Executives = "";
                    }

                    //Checking no of Brand selected or not.
                    flag = 0;
                    // Brands follow the same rule, using ViewState["TotalBrand"].
                    TotalBrand = Convert.ToInt32(ViewState["TotalBrand"]);
                    foreach (ListItem li in lstBrand.Items)
                    {
                        if (li.Selected)
                        {
                            Brand = Brand + li.Value + ",";
                            flag++;
                        }
                    }
                    if (flag == TotalBrand)
                    {
                        Brand = "";
                    }
                    else if (Brand.Length > 0)
                    {
                        Brand = Brand.Substring(0, Brand.Length - 1);
                    }
                    else
                    {
                        Brand = "";
                    }

                    //Checking no of Division selected or not.
                    flag = 0;
                    // Divisions follow the same rule, using ViewState["TotalDiv"].
                    TotalDiv = Convert.ToInt32(ViewState["TotalDiv"]);
                    foreach (ListItem li in lstDivison.Items)
                    {
                        if (li.Selected)
                        {
                            Division = Division + li.Value + ",";
                            flag++;
                        }
                    }
                    if (flag == TotalDiv)
                    {
                        Division = "";
                    }
                    else if (Division.Length > 0)
                    {
                        Division = Division.Substring(0, Division.Length - 1);
                    }
                    else
                    {
                        Division = "";
                    }
                    

                    // The connection opened here is disposed by the using block on every exit
                    // path, including exceptions. The adapters below fill from it while it is
                    // open, so they leave it open for the using block to close.
                    using (OdbcConnection Conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
                    {
                        if (Conn.State == ConnectionState.Open)
                            Conn.Close();

                        Conn.Open();
                        {
                            //Average wise purchase
                            if (ReportID == "1")
                            {
                                // Report 1 calls prPurchaseQualityCheck with ReportType 1. The ten
                                // values fill its ten ? markers in this order: login id,
                                // distributors, a fixed 0, branches, executives, UOM, divisions,
                                // brands, threshold and report type.
                                Session["ErrorPosition"] = "Start Average wise purchase";
                              
                                DataSet myDataSet = new DataSet();                              
                                ReportType = 1;
                                // ODBC call escape syntax. The driver turns it into a procedure
                                // call that uses positional parameters.
                                sqlquery = "{call prPurchaseQualityCheck(?,?,?,?,?,?,?,?,?,?)}";
                                // Written before Fill runs, so if Fill throws, ErrorPosition still
                                // holds this text together with the procedure call.
                                Session["ErrorPosition"] = "After executing procedure:" + sqlquery;
                                OdbcDataAdapter myDataAdapter = new OdbcDataAdapter(sqlquery, Conn);
                                AddQueryParameters(myDataAdapter.SelectCommand, strLoginId, Distributors, 0, Branch, Executives, UOM, Division, Brand, threshold, ReportType);
                                // A CommandTimeout of 0 removes the time limit, so a slow
                                // procedure holds the request until it returns.
                                myDataAdapter.SelectCommand.CommandTimeout = 0;
                                myDataAdapter.Fill(myDataSet);

                                // Cached even when the table is empty. Later paging and export use
                                // this result, which replaces any earlier one.
                                Session["dsDistQualityCheckReport"] = myDataSet;

                                // Only the first result table is shown. When it is empty, the
                                // handler sets the message and does not rebind the grid.
                                if (myDataSet.Tables[0].Rows.Count > 0)
                                {
                                    dgDistQualityCheckReport.DataSource = myDataSet.Tables[0];
                                    dgDistQualityCheckReport.DataBind();
                                    lblCount.Text = "No. Of Records: " + Convert.ToString(myDataSet.Tables[0].Rows.Count);
                                }
                                else
                                {
                                    lblErrorMsg.Visible = true;
                                    lblErrorMsg.Text = "No Record Found";
                                }
                                Session["ErrorPosition"] = "End Average wise purchase";
                            }
                            //Sku wise Purchase
                            if (ReportID == "2")
                            {
                                // Report 2 uses the same procedure and argument order as report 1,
                                // with ReportType 2.
                                Session["ErrorPosition"] = "Start SKU wise purchase";
                               
                                DataSet myDataSet = new DataSet();                               
                                ReportType = 2;
                                sqlquery = "{call prPurchaseQualityCheck(?,?,?,?,?,?,?,?,?,?)}";
                                Session["ErrorPosition"] = "After executing procedure:" + sqlquery;
                                OdbcDataAdapter myDataAdapter = new OdbcDataAdapter(sqlquery, Conn);
                                AddQueryParameters(myDataAdapter.SelectCommand, strLoginId, Distributors, 0, Branch, Executives, UOM, Division, Brand, threshold, ReportType);
                                myDataAdapter.SelectCommand.CommandTimeout = 0;
                                myDataAdapter.Fill(myDataSet);

                                Session["dsDistQualityCheckReport"] = myDataSet;

                                if (myDataSet.Tables[0].Rows.Count > 0)
                                {   dgDistQualityCheckReport.DataSource = myDataSet.Tables[0];
                                    dgDistQualityCheckReport.DataBind();
                                    lblCount.Text = "No. Of Records: " + Convert.ToString(myDataSet.Tables[0].Rows.Count);
                                }
                                else
                                {
                                    lblErrorMsg.Visible = true;
                                    lblErrorMsg.Text = "No Record Found";
                                }

                                Session["ErrorPosition"] = "End SKU wise purchase";
                            }
                            //Prim Vs Sec
                            if (ReportID == "3")
                            {
                                // Report 3 needs both dates. Without them only the message is set
                                // and no procedure is called.
                                if (txtFromDate.Text != "" && txtToDate.Text != "")
                                {
                                    // The dates are passed exactly as typed in the text boxes. No
                                    // parsing or format check is done here.
                                    cfromDate = txtFromDate.Text;
                                    ctoDate = txtToDate.Text;

                                    Session["ErrorPosition"] = "Start Pri Vs Sec SKU wise";

                                    DataSet myDataSet = new DataSet();
                                    // Unlike the other reports, this ReportType comes from
                                    // ddlCompare's selected value. The report-3 button resets that
                                    // value to "1".
                                    ReportType = Convert.ToInt32(ddlCompare.SelectedValue);
                                    sqlquery = "{call prPrimaryVsSecondryQualityCheck(?,?,?,?,?,?,?,?,?,?,?,?)}";
                                    Session["ErrorPosition"] = "After executing procedure:" + sqlquery;
                                    OdbcDataAdapter myDataAdapter = new OdbcDataAdapter(sqlquery, Conn);
                                    // Twelve values: the report-1 order with the from and to dates
                                    // inserted between brands and threshold.
                                    AddQueryParameters(myDataAdapter.SelectCommand, strLoginId, Distributors, 0, Branch, Executives, UOM, Division, Brand, cfromDate, ctoDate, threshold, ReportType);
                                    myDataAdapter.SelectCommand.CommandTimeout = 0;
                                    myDataAdapter.Fill(myDataSet);

                                    Session["dsDistQualityCheckReport"] = myDataSet;

                                    if (myDataSet.Tables[0].Rows.Count > 0)
                                    {
                                        dgDistQualityCheckReport.DataSource = myDataSet.Tables[0];
                                        dgDistQualityCheckReport.DataBind();
                                        lblCount.Text = "No. Of Records: " + Convert.ToString(myDataSet.Tables[0].Rows.Count);
                                    }
                                    else
                                    {
                                        lblErrorMsg.Visible = true;
                                        lblErrorMsg.Text = "No Record Found";
                                    }
                                    Session["ErrorPosition"] = "End Pri Vs Sec SKU wise";
                                }
                                else
                                {
                                    lblErrorMsg.Visible = true;
                                    lblErrorMsg.Text = "Please Enter From Date and To Date";
                                }
                            }
                            //Closing Stock SKU wise
                            if (ReportID == "4")
                            {
                                // Report 4 also needs both dates and skips the call without them.
                                if (txtFromDate.Text != "" && txtToDate.Text != "")
                                {
                                    cfromDate = txtFromDate.Text;
                                    ctoDate = txtToDate.Text;

                                    Session["ErrorPosition"] = "Start Closing Stock SKU wise";

                                    DataSet myDataSet = new DataSet();
                                    // ReportType is fixed at 1 here because ddlCompare is hidden
                                    // for this report.
                                    ReportType = 1;
                                    sqlquery = "{call prDistClosingStockQualityCheck(?,?,?,?,?,?,?,?,?,?,?,?)}";
                                    Session["ErrorPosition"] = "After executing procedure:" + sqlquery;
                                    OdbcDataAdapter myDataAdapter = new OdbcDataAdapter(sqlquery, Conn);
                                    // Same twelve-value order as report 3, sent to
                                    // prDistClosingStockQualityCheck.
                                    AddQueryParameters(myDataAdapter.SelectCommand, strLoginId, Distributors, 0, Branch, Executives, UOM, Division, Brand, cfromDate, ctoDate, threshold, ReportType);
                                    myDataAdapter.SelectCommand.CommandTimeout = 0;
                                    myDataAdapter.Fill(myDataSet);

                                    Session["dsDistQualityCheckReport"] = myDataSet;

                                    if (myDataSet.Tables[0].Rows.Count > 0)
                                    {
                                        dgDistQualityCheckReport.DataSource = myDataSet.Tables[0];
                                        dgDistQualityCheckReport.DataBind();
                                        lblCount.Text = "No. Of Records: " + Convert.ToString(myDataSet.Tables[0].Rows.Count);
                                    }
                                    else
                                    {
                                        lblErrorMsg.Visible = true;
                                        lblErrorMsg.Text = "No Record Found";
                                    }
                                    Session["ErrorPosition"] = "End Closing Stock SKU wise";
                                }
                                else
                                {
                                    lblErrorMsg.Visible = true;
                                    lblErrorMsg.Text = "Please Enter From Date and To Date";
                                }
                            }
                            //Average wise sale
                            if (ReportID == "5")
                            {
                                // Reports 5, 6 and 7 all call prSalesQualityCheck with the
                                // report-1 argument order, using ReportType 1, 2 and 3
                                // respectively.
                                Session["ErrorPosition"] = "Start Average wise Sales";

                                DataSet myDataSet = new DataSet();
                                ReportType = 1;
                                sqlquery = "{call prSalesQualityCheck(?,?,?,?,?,?,?,?,?,?)}";
                                Session["ErrorPosition"] = "After executing procedure:" + sqlquery;
                                OdbcDataAdapter myDataAdapter = new OdbcDataAdapter(sqlquery, Conn);
                                AddQueryParameters(myDataAdapter.SelectCommand, strLoginId, Distributors, 0, Branch, Executives, UOM, Division, Brand, threshold, ReportType);
                                myDataAdapter.SelectCommand.CommandTimeout = 0;
                                myDataAdapter.Fill(myDataSet);

                                Session["dsDistQualityCheckReport"] = myDataSet;

                                if (myDataSet.Tables[0].Rows.Count > 0)
                                {
                                    dgDistQualityCheckReport.DataSource = myDataSet.Tables[0];
                                    dgDistQualityCheckReport.DataBind();
                                    lblCount.Text = "No. Of Records: " + Convert.ToString(myDataSet.Tables[0].Rows.Count);
                                }
                                else
                                {
                                    lblErrorMsg.Visible = true;
                                    lblErrorMsg.Text = "No Record Found";
                                }
                                Session["ErrorPosition"] = "End Average wise Sales";
                            }
                            //Sku wise Sale
                            if (ReportID == "6")
                            {
                                // SKU-wise sales, ReportType 2.
                                Session["ErrorPosition"] = "Start SKU wise Sales";

                                DataSet myDataSet = new DataSet();
                                ReportType = 2;
                                sqlquery = "{call prSalesQualityCheck(?,?,?,?,?,?,?,?,?,?)}";
                                Session["ErrorPosition"] = "After executing procedure:" + sqlquery;
                                OdbcDataAdapter myDataAdapter = new OdbcDataAdapter(sqlquery, Conn);
                                AddQueryParameters(myDataAdapter.SelectCommand, strLoginId, Distributors, 0, Branch, Executives, UOM, Division, Brand, threshold, ReportType);
                                myDataAdapter.SelectCommand.CommandTimeout = 0;
                                myDataAdapter.Fill(myDataSet);

                                Session["dsDistQualityCheckReport"] = myDataSet;

                                if (myDataSet.Tables[0].Rows.Count > 0)
                                {
                                    dgDistQualityCheckReport.DataSource = myDataSet.Tables[0];
                                    dgDistQualityCheckReport.DataBind();
                                    lblCount.Text = "No. Of Records: " + Convert.ToString(myDataSet.Tables[0].Rows.Count);
                                }
                                else
                                {
                                    lblErrorMsg.Visible = true;
                                    lblErrorMsg.Text = "No Record Found";
                                }

                                Session["ErrorPosition"] = "End SKU wise Sales";
                            }
                            //Customer wise Sale
                            if (ReportID == "7")
                            {
                                // Customer-wise sales, ReportType 3.
                                Session["ErrorPosition"] = "Start Customer wise Sales";

                                DataSet myDataSet = new DataSet();
                                ReportType = 3;
                                sqlquery = "{call prSalesQualityCheck(?,?,?,?,?,?,?,?,?,?)}";
                                Session["ErrorPosition"] = "After executing procedure:" + sqlquery;
                                OdbcDataAdapter myDataAdapter = new OdbcDataAdapter(sqlquery, Conn);
                                AddQueryParameters(myDataAdapter.SelectCommand, strLoginId, Distributors, 0, Branch, Executives, UOM, Division, Brand, threshold, ReportType);
                                myDataAdapter.SelectCommand.CommandTimeout = 0;
                                myDataAdapter.Fill(myDataSet);

                                Session["dsDistQualityCheckReport"] = myDataSet;

                                if (myDataSet.Tables[0].Rows.Count > 0)
                                {
                                    dgDistQualityCheckReport.DataSource = myDataSet.Tables[0];
                                    dgDistQualityCheckReport.DataBind();
                                    lblCount.Text = "No. Of Records: " + Convert.ToString(myDataSet.Tables[0].Rows.Count);
                                }
                                else
                                {
                                    lblErrorMsg.Visible = true;
                                    lblErrorMsg.Text = "No Record Found";
                                }

                                Session["ErrorPosition"] = "End Customer wise Sales";
                            }
                        }
                    }
                }
                else
                {
                    // Only the first failing input gets a message, and a missing UOM is reported
                    // before the threshold.
                    lblErrorMsg.Visible = true;
                    if (ddlUOM.SelectedIndex == 0)
                    {
                        lblErrorMsg.Text = "Please Select UOM";
                    }
                    else if (txtThreshold.Text == "" || txtThreshold.Text=="0")
                    {
                        lblErrorMsg.Text = "Please Enter Threshold or Should Not Be 0";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Logs only ex.Message. By this point the using block has already closed any
            // connection that was opened.
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnGo_Click function", ex.Message);
        }
    }

    #region    //Button Click Events
    /// <summary>
    /// Each of the seven report buttons does the same setup. It stores its report number in the
    /// hidden field, shows the filter panel, sets which date and compare inputs are visible, clears
    /// every filter and the grid, and sets the report title. Report 1 hides the dates and the
    /// compare list.
    /// </summary>
    protected void btnPurchaseAvg_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            // The hidden field survives postbacks. btnGo_Click reads it to choose the procedure,
            // and btnExport_Click reads it to choose the file name.
            DistriwiseQualityCheckReportId.Value = "1";
            // Adds a display:block inline style to the container so that the filter panel renders
            // visible.
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true; lstExecutive.Visible = true;ddlUOM.Visible = true; lstDivison.Visible = true;   lstBrand.Visible = true;
            txtFromDate.Visible = false; txtToDate.Visible = false;   ddlCompare.Visible = false;

            //Clearing All The EXISTING Values
            lblCriteria.Text = string.Empty;
            lstDistributor.ClearSelection(); lstBranch.ClearSelection(); lstExecutive.ClearSelection(); lstDivison.ClearSelection(); lstBrand.ClearSelection();
            // ddlCompare is reset to the value "1" even though it is hidden for this report, so
            // the list needs an item with that value.
            ddlUOM.SelectedIndex = 0; ddlCompare.SelectedValue = "1"; txtFromDate.Text = ""; txtToDate.Text = ""; txtThreshold.Text = "";
            lblCount.Text = "No. Of Records:";
            // The grid is emptied, but Session["dsDistQualityCheckReport"] keeps the previous
            // result until the next Go.
            dgDistQualityCheckReport.DataSource = null; dgDistQualityCheckReport.DataBind();
            lblReportName.Text = "Average Wise Report";
            lblErrorMsg.Text = string.Empty;            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnPurchaseAvg_Click function", ex.Message);
        }
    }
    /// <summary>
    /// Report 2, SKU-wise purchase, uses the same inputs and visibility as report 1.
    /// </summary>
    protected void btnPurchaseSKU_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "2";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true; lstExecutive.Visible = true; ddlUOM.Visible = true; lstDivison.Visible = true; lstBrand.Visible = true;
            txtFromDate.Visible = false; txtToDate.Visible = false; ddlCompare.Visible = false;

            //Clearing All The EXISTING Values
            lblCriteria.Text = string.Empty;
            lstDistributor.ClearSelection(); lstBranch.ClearSelection(); lstExecutive.ClearSelection(); lstDivison.ClearSelection(); lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0; ddlCompare.SelectedValue = "1"; txtFromDate.Text = ""; txtToDate.Text = ""; txtThreshold.Text = "";
            dgDistQualityCheckReport.DataSource = null; dgDistQualityCheckReport.DataBind();
            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "SKU Wise Report";
            lblErrorMsg.Text = string.Empty;            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnPurchaseSKU_Click function", ex.Message);
        }
    }
    /// <summary>
    /// Report 3 is the only report that shows ddlCompare. Its dates are also shown, and btnGo_Click
    /// requires them.
    /// </summary>
    protected void btnPriVsSecSKU_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "3";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true; lstExecutive.Visible = true; ddlUOM.Visible = true; lstDivison.Visible = true; lstBrand.Visible = true;
            txtFromDate.Visible = true; txtToDate.Visible = true; ddlCompare.Visible = true;

            //Clearing All The EXISTING Values
            lblCriteria.Text = string.Empty;
            lstDistributor.ClearSelection(); lstBranch.ClearSelection(); lstExecutive.ClearSelection(); lstDivison.ClearSelection(); lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0; ddlCompare.SelectedValue = "1"; txtFromDate.Text = ""; txtToDate.Text = ""; txtThreshold.Text = "";
            dgDistQualityCheckReport.DataSource = null; dgDistQualityCheckReport.DataBind();
            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "SKU Wise Report";
            lblErrorMsg.Text = string.Empty;            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnPriVsSecSKU_Click function", ex.Message);
        }
    }
    /// <summary>
    /// Report 4 shows the dates but hides ddlCompare and leaves its value unchanged, because
    /// btnGo_Click uses a fixed type for this report.
    /// </summary>
    protected void btnClsoingSKU_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "4";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true; lstExecutive.Visible = true; ddlUOM.Visible = true; lstDivison.Visible = true; lstBrand.Visible = true;
            txtFromDate.Visible = true; txtToDate.Visible = true; ddlCompare.Visible = false;

            //Clearing All The EXISTING Values
            lblCriteria.Text = string.Empty;
            lstDistributor.ClearSelection(); lstBranch.ClearSelection(); lstExecutive.ClearSelection(); lstDivison.ClearSelection(); lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0; txtFromDate.Text = ""; txtToDate.Text = ""; txtThreshold.Text = "";
            dgDistQualityCheckReport.DataSource = null; dgDistQualityCheckReport.DataBind();
            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "SKU Wise Report";
            lblErrorMsg.Text = string.Empty;            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnClsoingSKU_Click function", ex.Message);
        }
    }
    /// <summary>
    /// Report 5, average-wise sales: no dates and no compare list.
    /// </summary>
    protected void btnSaleAVG_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "5";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true; lstExecutive.Visible = true; ddlUOM.Visible = true; lstDivison.Visible = true; lstBrand.Visible = true;
            txtFromDate.Visible = false; txtToDate.Visible = false; ddlCompare.Visible = false;

            //Clearing All The EXISTING Values
            lblCriteria.Text = string.Empty;
            lstDistributor.ClearSelection(); lstBranch.ClearSelection(); lstExecutive.ClearSelection(); lstDivison.ClearSelection(); lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0; ddlCompare.SelectedValue = "1"; txtFromDate.Text = ""; txtToDate.Text = ""; txtThreshold.Text = "";
            dgDistQualityCheckReport.DataSource = null; dgDistQualityCheckReport.DataBind();
            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "Average Wise Report";
            lblErrorMsg.Text = string.Empty;            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnSaleAVG_Click function", ex.Message);
        }
    }
    /// <summary>
    /// Report 6, SKU-wise sales, set up like report 5.
    /// </summary>
    protected void btnSaleSKU_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "6";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true; lstExecutive.Visible = true; ddlUOM.Visible = true; lstDivison.Visible = true; lstBrand.Visible = true;
            txtFromDate.Visible = false; txtToDate.Visible = false; ddlCompare.Visible = false;

            //Clearing All The EXISTING Values
            lblCriteria.Text = string.Empty;
            lstDistributor.ClearSelection(); lstBranch.ClearSelection(); lstExecutive.ClearSelection(); lstDivison.ClearSelection(); lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0; ddlCompare.SelectedValue = "1"; txtFromDate.Text = ""; txtToDate.Text = ""; txtThreshold.Text = "";
            dgDistQualityCheckReport.DataSource = null; dgDistQualityCheckReport.DataBind();
            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "SKU Wise Report";
            lblErrorMsg.Text = string.Empty;            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnSaleSKU_Click function", ex.Message);
        }
    }
    /// <summary>
    /// Report 7, customer-wise sales, set up like report 5 with its own title.
    /// </summary>
    protected void btnSaleCustmer_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "7";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true; lstExecutive.Visible = true; ddlUOM.Visible = true; lstDivison.Visible = true; lstBrand.Visible = true;
            txtFromDate.Visible = false; txtToDate.Visible = false; ddlCompare.Visible = false;

            //Clearing All The EXISTING Values
            lblCriteria.Text = string.Empty;
            lstDistributor.ClearSelection(); lstBranch.ClearSelection(); lstExecutive.ClearSelection(); lstDivison.ClearSelection(); lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0; ddlCompare.SelectedValue = "1"; txtFromDate.Text = ""; txtToDate.Text = ""; txtThreshold.Text = "";
            dgDistQualityCheckReport.DataSource = null; dgDistQualityCheckReport.DataBind();
            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "Customer Wise Report";
            lblErrorMsg.Text = string.Empty;            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnSaleCustmer_Click function", ex.Message);
        }
    }

    #endregion

    /// <summary>
    /// Applies the marker colouring to grid rows. The header row stores its first cell text. On the
    /// next data row, if that text is SRNO in any case, the first cell gets a white background and
    /// flag becomes 1. From then on every cell, including the first column of later rows, is
    /// checked: text "1" is shaded with Session["ColorCode"] and emptied, and text "0" is emptied.
    /// </summary>
    protected void dgDistQualityCheckReport_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string color = "";
        try
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                // Only cell 0 is read, so the SRNO rule applies only when the serial column comes
                // first.
                colHeader = e.Row.Cells[0].Text;
            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    // colHeader is cleared inside this branch, so the test passes at most once:
                    // for i = 0 on the first data row after the header. All later cells go to the
                    // else branch.
                    if (colHeader.ToString().ToUpper() == "SRNO")
                    {
                        if (e.Row.Cells[0].Text.Trim() == "1")
                        {
                            color = "#FFFFFF";
                            System.Drawing.Color hchecked = System.Drawing.ColorTranslator.FromHtml(color);
                            e.Row.Cells[0].BackColor = hchecked;
                            // flag stays 1 for the rest of the request, so every later row in the
                            // same binding keeps the colouring rule.
                            flag = 1;

                            colHeader = "";
                        }
                        // Set whether or not the first serial number was "1".
                        flag = 1;
                        colHeader = "";
                    }
                    else
                    {
                        // For example, with an SRNO header and a later row "2 | 1 | 0 | 5": "2" is
                        // unchanged, "1" becomes an empty cell shaded with ColorCode, "0" becomes
                        // empty, and "5" stays as it is.
                        if (flag == 1)
                        {
                            if (e.Row.Cells[i].Text.Trim() == "1")
                            {
                                // Session["ColorCode"] is set in Page_Load. If it is missing,
                                // ToString throws, the catch logs it, and the remaining cells of
                                // that row are skipped.
                                color = Session["ColorCode"].ToString();
                                System.Drawing.Color h1checked = System.Drawing.ColorTranslator.FromHtml(color);
                                e.Row.Cells[i].BackColor = h1checked;
                                e.Row.Cells[i].Text = "";
                            }
                            // A "0" cell loses its text but keeps its default background.
                            if (e.Row.Cells[i].Text.Trim() == "0")
                            {
                                color = "#FFFFFF";
                                System.Drawing.Color h0checked = System.Drawing.ColorTranslator.FromHtml(color);
                                e.Row.Cells[i].Text = "";
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, dgDistQualityCheckReport_RowDataBound function", ex.Message);
        }
    }
    /// <summary>
    /// Rebinds from the cached DataSet instead of rerunning the procedure, so each page shows the
    /// result of the last Go. When the cache is missing, only PageIndex changes and the grid is not
    /// rebound.
    /// </summary>
    protected void dgDistQualityCheckReport_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
        dgDistQualityCheckReport.PageIndex = e.NewPageIndex;
        DataSet ds = new DataSet();
        if (Session["dsDistQualityCheckReport"] != null)
        {
            ds = (DataSet)Session["dsDistQualityCheckReport"];
            // Binding to a DataSet uses its first table, which is the same table btnGo_Click
            // showed.
            dgDistQualityCheckReport.DataSource = ds;
            dgDistQualityCheckReport.DataBind();
        }
    }
    /// <summary>
    /// Writes the cached result as an HTML table into a file with an .xls extension, placed next to
    /// the page, and opens that file in a new browser window through a startup script. When nothing
    /// is cached, the handler only logs.
    /// </summary>
    protected void btnExport_Click(object sender, ImageClickEventArgs e)
    {
        export.WriteToLog("Start To btnExport_Click", "");
        DataSet dsuserwise = (DataSet)Session["dsDistQualityCheckReport"];
        string RptHeading_ReportName = string.Empty;
        #region Export Start
        try
        {
            if (dsuserwise != null)
            {
                export.WriteToLog("dsExportData not null", "");
               
                // The report number picks the name used in the file name. Any value outside 1 to 7
                // leaves the name empty, which gives a file name like "User__stamp.xls".
                string ReportID = DistriwiseQualityCheckReportId.Value.ToString();
                if (ReportID == "1")
                {
                    RptHeading_ReportName = "AverageWisePurchaseReport";
                }
                else if (ReportID == "2")
                {
                    RptHeading_ReportName = "SKUWisePurchaseReport";
                }
                else if (ReportID == "3")
                {
                    RptHeading_ReportName = "SKUWisePriVsSecReport";
                }
                else if (ReportID == "4")
                {
                    RptHeading_ReportName = "SKUWiseClosingStockReport";
                }
                else if (ReportID == "5")
                {
                    RptHeading_ReportName = "AverageWiseSalesReport";
                }
                else if (ReportID == "6")
                {
                    RptHeading_ReportName = "SKUWiseSalesReport";
                }
                else if (ReportID == "7")
                {
                    RptHeading_ReportName = "CustomerWiseSalesReport";
                }               

                string fileName = string.Empty;
                string excelFile = string.Empty;
                string clientScriptString = string.Empty;
                // The file name is UserName_ReportName_timestamp.xls. The format "yyyyMMMddhhmmss"
                // writes the month as an abbreviated name and the hour on a 12-hour clock with no
                // AM/PM. Two exports by the same user within one second get the same name, and the
                // delete below removes the older file.
                fileName = (string)Session["UserName"] + "_" + RptHeading_ReportName + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                string strMsg = "";
                // MapPath resolves the bare name against the page's folder. The file therefore
                // lands in the web directory, and the browser can open it by the same relative
                // name.
                excelFile = Server.MapPath(fileName);
                // Deleting first matters because AppendText below would otherwise add the new
                // content after the old.
                if (File.Exists(excelFile))
                {
                    File.Delete(excelFile);
                }

                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                // The whole document is built in memory before the file is opened.
                strMsg = DistributorQualityCheck_Excel(dsuserwise, (string)Session["UserName"]);
                // AppendText creates the file, since any old one was just deleted. Close flushes
                // the content and releases the file.
                StreamWriter writer = File.AppendText(excelFile);
                writer.WriteLine(strMsg);
                writer.Close();

                // Opens the relative file name in a named window. The script runs when the
                // returned page loads.
                clientScriptString = "<script language=JavaScript>window.open('" + fileName + "','DistributorWiseQualityCheckReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key "clientScript" is registered at most once per request, so a second
                // registration in the same request is skipped.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", clientScriptString);
                }
                export.WriteToLog("End Call btnExport_Click", "");
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnExport_Click function", ex.Message);
        }
        #endregion
    }
    /// <summary>
    /// Builds an Excel workbook through COM interop: a "Generated on" line in A1, column names in
    /// row 4 and the data from row 5. The finally block saves the workbook to fileName under the
    /// page's folder, closes Excel and releases the COM objects. A startup script then opens the
    /// file in a new window.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string fileName)
    {
        export.WriteToLog("", "Start GenerateExcelUsingExcelObject()");
        double number;
        StringBuilder str = null;
        string color = "";

        DataTable dtExcel = ds.Tables[0];
        export.WriteToLog("", "Dataset to Datatable");

        Excel.Application excelApp = null;
        Excel.Workbook excelBook = null;
        Excel.Worksheet excelSheet = null;

        // Missing.Value stands for an omitted optional COM argument.
        object m = Missing.Value;

        excelApp = new Excel.ApplicationClass();
        // One sheet per new workbook, so Worksheets[1] (1-based) is the only sheet.
        excelApp.SheetsInNewWorkbook = 1;
        excelBook = excelApp.Workbooks.Add(m);
        excelSheet = (Excel.Worksheet)excelBook.Worksheets[1];

        // Any existing file at the target path is removed so that the save in finally writes a
        // fresh file.
        string sPath = Server.MapPath(fileName);
        if (File.Exists(sPath))
        {
            File.Delete(sPath);
        }
        string newFile = fileName;

        try
        {
            int coloumnIndex = 0;
            int loopcount;
            int rowPosition = 0;
            int rowCount = 0;
            string cellText = "";
            // A single heading line. arrC has room for one more row, which stays null.
            string[] Company = { "Generated on " + DateTime.Now.ToString() };

            // Excel range values must be two-dimensional arrays; [rows, 1] is a single column.
            string[,] arrC = new string[Company.Length + 1, 1];

            // One array row per data row plus one spare row that stays null. Array row 0 maps to
            // sheet row 5.
            object[,] arr = new object[dtExcel.Rows.Count + 1, dtExcel.Columns.Count];
            // A single row that holds the column names for sheet row 4.
            string[,] arr1 = new string[1, dtExcel.Columns.Count];


            int a = 0, b = 0;
            for (int r = 0; r < Company.Length; r++)
            {
                string strC = Company[r].ToString();
                arrC[a, b] = strC;
                a++;
            }


            // rowCount counts data rows from 1 and rowPosition from 0. loopcount is the column
            // index into arr for the current row.
            foreach (DataRow dr in dtExcel.Rows)
            {
                coloumnIndex = 0;
                loopcount = 0;
                rowCount++;

                str = new StringBuilder();
                Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                str.Append("<body><html><table>");


                str.Append("<TR>");
                foreach (DataColumn dc in dtExcel.Columns)
                {
                    // Column names are copied into arr1 only while the second data row is
                    // processed, so a table with fewer than two rows leaves the header cells
                    // empty.
                    if (rowCount == 2)
                    {
                        arr1[0, coloumnIndex] = dtExcel.Columns[coloumnIndex].ColumnName;
                        coloumnIndex++;
                    }

                    cellText = dr[dc].ToString();
                    // Numeric text is stored as a double so that Excel treats it as a number. Text
                    // containing "." is rounded to three places, so "12.34567" becomes 12.346, and
                    // "42" becomes 42.0. Non-numeric text is trimmed and kept as a string.
                    if (!string.IsNullOrEmpty(cellText) && double.TryParse(cellText, out number))
                    {
                        if (cellText.Contains("."))
                            arr[rowPosition, loopcount] = Math.Round(Convert.ToDouble(cellText, CultureInfo.CurrentCulture), 3);
                        else
                            arr[rowPosition, loopcount] = Convert.ToDouble(cellText);
                    }
                    else
                    {
                        arr[rowPosition, loopcount] = cellText.Trim();
                    }

                    loopcount++;
                    // The SRNO and flag handling below only appends to str and sets flag. The
                    // values written to the sheet come from arr alone.
                    colHeader = dc.Caption.ToString().Trim();
                    if (colHeader.ToString().ToUpper() == "SRNO")
                    {
                        if (dr[dc].ToString().Trim() == "1")
                        {
                            color = "#FFFFFF";
                            str.Append("<TD bgcolor='" + color + "'></TD>");
                            flag = 1;

                            colHeader = "";
                        }

                        flag = 1;
                        colHeader = "";
                    }
                    else
                    {
                        if (flag == 1 && dr[dc].ToString() == "1")
                        {
                            color = Session["ColorCode"].ToString();
                            str.Append("<TD bgcolor='" + color + "'></TD>");

                        }
                    }

                    str.Append("</TR>");
                    str.Append("</table>");
                    str.Append("</body></html>");
                }
                // The next data row goes to the next row of arr.
                rowPosition++;
            }

            #region Export To Excel


            //For heading
            excelSheet.get_Range("A1", excelSheet.get_Range(excelSheet.Cells[1, 1], excelSheet.Cells[6, 1])).Value2 = arrC;
            // A black font is set over A1:A6, and only A1:A2 is made bold below.
            excelSheet.get_Range("A1", excelSheet.get_Range(excelSheet.Cells[1, 1], excelSheet.Cells[6, 1])).Font.Color
                   = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            excelSheet.get_Range("A1", excelSheet.get_Range(excelSheet.Cells[1, 1], excelSheet.Cells[2, 1])).Font.Bold
                   = true;

            // Header row 4 spans columns 1 to Columns.Count, matching the width of arr1.
            excelSheet.get_Range(excelSheet.Cells[4, 1], excelSheet.Cells[4, dtExcel.Columns.Count]).Value2 = arr1; //For Header
            excelSheet.get_Range(excelSheet.Cells[4, 1], excelSheet.Cells[4, dtExcel.Columns.Count]).Font.Bold = true;
            // ToOle converts the .NET colour into the integer colour value that Excel's
            // Interior.Color expects.
            excelSheet.get_Range(excelSheet.Cells[4, 1], excelSheet.Cells[4, dtExcel.Columns.Count]).Interior.Color =
                    System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
            // Rows 5 to Rows.Count + 5 make Rows.Count + 1 rows, which matches the first dimension
            // of arr.
            excelSheet.get_Range(excelSheet.Cells[5, 1], excelSheet.Cells[dtExcel.Rows.Count + 5, dtExcel.Columns.Count]).Value2 = arr;//For Value
            // The browser opens the relative name, which matches the path that the finally block
            // saves under MapPath.
            string clientScriptString = "<script language=JavaScript>window.open('" + newFile + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", clientScriptString);
            }
            export.WriteToLog("", "Excel downloaded successfully");
            #endregion
        }
        catch (Exception ex)
        {
            export.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // Close(true, sPath) saves the workbook to sPath and then closes it. This happens
            // after the script is registered but still within this request, so the file exists
            // before the response reaches the browser.
            excelBook.Close(true, sPath, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();
            // Releasing each COM wrapper after Quit lets the Excel process end.
            releaseObject(excelApp);
            releaseObject(excelBook);
            releaseObject(excelSheet);
        }
    }

    /// <summary>
    /// Releases one COM reference and then forces a garbage collection. Any failure during the
    /// release is ignored.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            // ReleaseComObject decrements the reference count of the runtime callable wrapper.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch { }
        finally
        {
            // Runs whether or not the release succeeded, so that remaining wrappers are finalized.
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Builds the HTML document for the export. It starts with a title block holding the
    /// generated-on text, today's date and the user name. A header row of column names follows,
    /// then one row per data row with the SRNO marker rule applied. The markup is returned as a
    /// string, which btnExport_Click writes to the .xls file.
    /// </summary>
    public string DistributorQualityCheck_Excel(DataSet oDS, string userName)
    {
        // Must run first, because it fills the style fields used in the table tags below.
        fetchExcelCss();

        string fileName = "";

        StringBuilder str = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            // A caller can preset the "Generated On" text in Session. The finally block clears it,
            // so a preset applies to one export only.
            if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
                fileName = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
            else
                fileName = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");


            // Every title row spans this many columns so that it is as wide as the data table.
            int iInitialColumns = oDS.Tables[0].Columns.Count;
            string colHeader = "";
            string strText = "";
            StringWriter oStringWriter = new StringWriter();
            HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);

            str = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // The title block and the data grid are two separate tables in the same document, and
            // only the second table has borders.
            str.Append("<body><html>" +
                "<table style=" + excelTable.ToString() + ">");
            str.Append("<tr><TD style=" + excelMainHeader.ToString() + " colspan=" + iInitialColumns + " align='center'>Distributor Quality Check Report</TD></tr>");
            str.Append("<tr><TD colspan=" + iInitialColumns + " style=" + excelTitle.ToString() + "> Generated On " + fileName);
            str.Append("</TD></tr>");

            str.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + iInitialColumns + " align='center'>As on " + DateTime.Today.ToString("dd-MMM-yyyy") + "</TD></tr>");
            str.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + iInitialColumns + " align='center'>For " + userName + "</TD></tr>");

            str.Append("<tr><TD colspan=" + iInitialColumns + "></TD></tr>");
            str.Append("<tr><TD colspan=" + iInitialColumns + "></TD></tr>");

            str.Append("</table><table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
            // The header row uses the excelHeader style string read from Session.
            str.Append("<tr style=" + excelHeader.ToString() + ">");
            for (int j = 0; j < (oDS.Tables[0].Columns.Count); j++)
            {
                colHeader = oDS.Tables[0].Columns[j].ColumnName;
                // A column name containing "/" is shown up to its last slash, so "Qty/Kg" shows
                // "Qty", and it is written as a TD cell instead of a TH.
                if (!(colHeader.Contains("/")))
                {
                    str.Append("<TH rowspan'2'>" + colHeader + "</TH>");
                }
                else
                {
                    str.Append("<TD rowspan'2'>" + colHeader.Substring(0, colHeader.LastIndexOf("/")) + "</TD>");
                }
            }
            str.Append("</tr>");

            string color="";

            // For example, with SRNO as the first column and the row values SRNO=1, A=1, B=0, C=5,
            // the output is "1" in a white cell, an empty cell shaded with ColorCode, an empty
            // cell, and then "5".
            for (int i = 0; i < oDS.Tables[0].Rows.Count; i++)
            {
                str.Append("<TR>");
                for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                {
                    strText = oDS.Tables[0].Rows[i][j].ToString();
                    colHeader = oDS.Tables[0].Columns[j].ColumnName;
                    // The name match ignores case. A cell in the SRNO column is always written,
                    // and it gets a white background when its text is "1".
                    if (colHeader.ToString().ToUpper() == "SRNO")
                    {
                        if (strText == "1")
                        {
                            color = "#FFFFFF";
                            flag = 1;

                            colHeader = "";

                            str.Append("<TD bgcolor='" + color + "'>" + strText + "</TD>");
                        }
                        else
                        {
                            str.Append("<TD>" + strText + "</TD>");
                        }


                        // flag stays 1 for all later columns and rows in this request.
                        flag = 1;
                        colHeader = "";
                    }

                    else
                    {
                        // Cells outside SRNO are written only once flag is 1. With no SRNO column,
                        // or for columns to the left of SRNO on the first row, no TD is produced
                        // for them.
                        if (flag == 1)
                        {
                            if (strText == "1")
                            {
                                // Session["ColorCode"] comes from Page_Load. If it is null,
                                // ToString throws NullReferenceException, which the OdbcException
                                // catch below does not handle, so it reaches btnExport_Click's
                                // catch.
                                color = Session["ColorCode"].ToString();
                                strText = "";
                                str.Append("<TD bgcolor='" + color + "'>" + strText + "</TD>");
                            }
                            else if (strText == "0")
                            {
                                strText = "";
                                str.Append("<TD>" + strText + "</TD>");
                            }
                            else
                            {
                                str.Append("<TD>" + strText + "</TD>");
                            }
                        }
                    }
                }

                str.Append("</TR>");
            }


            str.Append("</table>");
            str.Append("</body></html>");
        }
        catch (OdbcException Ex)
        {
            // Only OdbcException is caught here. Other exceptions pass to the caller after the
            // finally block runs.
            export.WriteToLog("DistributorQualityCheckReport.aspx.cs :DistributorQualityCheck_Excel()", Ex.ToString());
        }
        finally
        {
            // Clears the preset timestamp whether the build succeeded or failed.
            HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
        return str.ToString();
    }
    /// <summary>
    /// Copies six style strings from Session into fields, each wrapped in double quotes for use as
    /// a style attribute value. A missing Session value concatenates as empty text, giving two
    /// quote characters, so these fields are never null after this call.
    /// </summary>
    public void fetchExcelCss()
    {
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    
                #endregion
}
