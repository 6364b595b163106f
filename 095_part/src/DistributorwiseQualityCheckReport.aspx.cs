/*
 * Runs a page of distributor quality-check reports. On first load it fills the distributor,
 * branch, executive, division, brand and UOM pickers from the database and caches a highlight
 * colour in session. A report button writes a report number into a hidden field and shows the
 * inputs that report needs. Go then reads that number, turns each list's selection into a
 * comma-separated id string, calls one of four stored procedures over ODBC and keeps the returned
 * DataSet in session. Paging, cell highlighting and the .xls export all reuse that session
 * DataSet, and cells containing "_1" or "_0" lose their last two characters when shown. The
 * favourite link reads session values Go leaves behind, so it gets a control id only after Go has
 * run report 1 or 5.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Reflection;
using System.IO;
using System.Data.Odbc;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;
using System.Globalization;

public partial class DistributorwiseQualityCheckReport : System.Web.UI.Page
{
    /// <summary>
    /// Shared logging helper; every catch block in the page writes to its WriteToLog, and the
    /// export steps also log progress markers through it.
    /// </summary>
    Export export = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// The GenClass lookups use this appSettings value; btnGo opens its ODBC connection from the
    /// same "ConnectionString" key but reads it through ConfigurationSettings.
    /// </summary>
    string strConnetionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
    string strQuery = string.Empty;
    string strControlName = string.Empty;
    /// <summary>
    /// Refilled from Session["LoginId"] at the start of every request. btnGo skips the whole report
    /// block only when this is the empty string, and it is passed as the first positional argument
    /// of every procedure call.
    /// </summary>
    string strLoginId = string.Empty;
    /// <summary>
    /// Overwritten by the grid header binding and by the interop export.
    /// DistributorQualityCheck_Excel declares a local with the same name, so changes there never
    /// reach this field.
    /// </summary>
    string colHeader = "";
    /// <summary>
    /// Copied from the hidden field DistriwiseQualityCheckReportId on each Go click; values "1" to
    /// "7" pick which report branch runs.
    /// </summary>
    string strDistriwiseQualityCheckReportId = string.Empty;

    string ControlId = "";
    string reportTitle = "";
    /// <summary>
    /// Session key suffix: the user id followed by a timestamp. btnGo builds it, and the favourite
    /// link reads it back from Session["dtTimeStamp"] to pass as the ID query value.
    /// </summary>
    string dtTimeStamp = string.Empty;

    //For Dropdown
    private int TotalDistributor;
    /// <summary>
    /// These counts live only for one request; the Get* binders save them to ViewState, and btnGo
    /// reads them back to tell "every item selected" from a partial selection.
    /// </summary>
    private int TotalBranch;
    private int TotalExe;
    private int TotalBrand;
    private int TotalDiv;

    //For Export
    string excelHeader;
    /// <summary>
    /// Style strings filled by fetchExcelCss, each already wrapped in double quotes so they can
    /// follow style= directly in the export markup.
    /// </summary>
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;
    /// <summary>
    /// Starts at 0 for each request because the page object is rebuilt. Both export builders set it
    /// to 1 and never reset it, so once it is 1 it stays 1 for every later row and cell in that
    /// request.
    /// </summary>
    int flag;



    /// <summary>
    /// On the first GET it loads the highlight colour and binds all pickers. Postbacks keep the
    /// list items through view state, so the binders do not run again. Any exception in the
    /// first-load block is swallowed without logging.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read before the postback check so that event handlers running later in this request,
        // btnGo in particular, see the current login.
        strLoginId = (string)Session["LoginId"];
        if (!Page.IsPostBack)
        {
            try
            {
                strQuery = "SELECT Name FROM SETTINGS WHERE ID = 'DistQualityCheckReport'";
                // The value read here is later parsed with ColorTranslator.FromHtml by the grid
                // binder and emitted as a bgcolor by the export, so it has to be an HTML colour
                // string.
                string GetColorCode = genClass.ReturnScaler(strConnetionString, strQuery);
                Session["ColorCode"] = GetColorCode;
              
                // Each binder logs and swallows its own failure, so one empty or failing lookup
                // does not stop the ones after it.
                GetDistributor();
                GetBranch();
                GetExecutive();
                GetDivison();
                GetBrand();
                BindUOM();
            }
            catch (Exception ex)
            { }
        }
    }    
    /// <summary>
    /// The favourite link's handler is attached in code rather than in markup. It must be attached
    /// on every request, including postbacks, or the link's click event would not be raised.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        lnkBtnFavoutrite.Click += new System.EventHandler(lnkBtnFavoutrite_Click);
    }

    /// <summary>
    /// Builds the AddFavouriteReport.aspx URL from values btnGo left in session. Only report ids
    /// "1" and "5" set ControlId and a title; for any other id both stay empty and the popup opens
    /// with an empty ControlId.
    /// </summary>
    private void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        // Session["dtTimeStamp"] is the key btnGo used for Session["selection" + key], so the
        // favourite page can find the criteria text saved by the last Go.
        dtTimeStamp = Convert.ToString(Session["dtTimeStamp"]);
        if (Convert.ToString(Session["QualityCheckReportId"]) == "1")
        {
            ControlId = "589.000";
            // DateTime.Now is turned into a string and parsed back before formatting; the result
            // is the same timestamp pattern used for the export file names.
            reportTitle = "Distributorwise Purchase Average Report_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        if (Convert.ToString(Session["QualityCheckReportId"]) == "5")
        {
            ControlId = "590.000";
            reportTitle = "Distributorwise Sales Average Report_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        // Values go into the query string as they are, without URL encoding. The title therefore
        // carries its spaces, and selection and ReportHead are passed as two literal single
        // quotes.
        string url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + reportTitle + "&selection=''&ReportHead=''" + "&ID=" + dtTimeStamp;
        string fullURL = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + url + "\";mywin.focus();</script>";
        // Response.Write emits the script ahead of the page markup, so the popup opens as the
        // response loads rather than through a registered startup script.
        Response.Write(fullURL);
    }
    /// <summary>
    /// Saves the caption from REPORTCONTROLMASTER in ViewState and binds the distributor list, with
    /// DistributorId cast to int as the item value. When the query returns no rows, the list stays
    /// empty and no total is saved. btnGo then reads the total as 0, and with 0 items selected it
    /// takes that as "all selected" and sends an empty id string.
    /// </summary>
    private void GetDistributor()
    {
        try
        {
            strQuery = "select ControlName from REPORTCONTROLMASTER  where Controlid='DISTRIBUTOR'";
            string checkDistributorText = genClass.ReturnScaler(strConnetionString, strQuery);
            // Saved only to ViewState under "lblDistributor"; nothing else in this class reads it
            // back.
            ViewState["lblDistributor"] = checkDistributorText;

            strQuery = "select Distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor order By Distributor";
            DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
            if (ds.Tables[0].Rows.Count > 0)
            {
                lstDistributor.DataSource = ds.Tables[0];
                lstDistributor.DataValueField = "DistributorId";
                lstDistributor.DataTextField = "Distributor";
                lstDistributor.DataBind();
                TotalDistributor = ds.Tables[0].Rows.Count;
                // Must be kept in ViewState: TotalDistributor is an instance field and is 0 again
                // on the postback where btnGo compares the selection count against it.
                ViewState["TotalDistributor"] = TotalDistributor;
            }
        }
        catch (Exception ee)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, GetDistributor()", ee.ToString());
        }
    }
    /// <summary>
    /// Same pattern as GetDistributor, but for branches: distinct BRANCHID and BRANCH pairs from
    /// PDistributor, the caption under "lblBranch" and the total under "TotalBranch".
    /// </summary>
    private void GetBranch()
    {
        try
        {
            strQuery = "select ControlName from REPORTCONTROLMASTER  where Controlid='BRANCH'";
            string checkBranchText = genClass.ReturnScaler(strConnetionString, strQuery);
            ViewState["lblBranch"] = checkBranchText;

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
        catch (Exception ee)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, GetBranch()", ee.ToString());
        }
    }
    /// <summary>
    /// Executives are the users that appear in DistributorDivisionsalesman, joined to USERMASTER
    /// for their names. Unlike the other binders, no caption is looked up for this list.
    /// </summary>
    private void GetExecutive()
    {
        try
        {
            strQuery = "select distinct cast(DistributorDivisionsalesman.UserId as int) as UserId ,(USERMASTER.Name )as Name from DistributorDivisionsalesman,USERMASTER where DistributorDivisionsalesman.UserId=USERMASTER.Id order by Name";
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
        catch (Exception ee)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, GetExecutive()", ee.ToString());
        }
    }
    /// <summary>
    /// Division values come from PItem. Rows whose DIVISION is the empty string are excluded, so
    /// such items never become a selectable division.
    /// </summary>
    private void GetDivison()
    {
        try
        {
            strQuery = "select ControlName from REPORTCONTROLMASTER  where Controlid='DIVISION'";
            string checkDivisionText = genClass.ReturnScaler(strConnetionString, strQuery);
            ViewState["lblDivision"] = checkDivisionText;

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
        catch (Exception ee)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, GetDivison()", ee.ToString());
        }
    }
    /// <summary>
    /// Brands also come from PItem but, unlike divisions, with no empty-name filter. The caption is
    /// stored under "lblBrand", although the local variable holding it is named checkBranchText.
    /// </summary>
    private void GetBrand()
    {
        try
        {
            strQuery = "select ControlName from REPORTCONTROLMASTER  where Controlid='Brand'";
            string checkBranchText = genClass.ReturnScaler(strConnetionString, strQuery);
            ViewState["lblBrand"] = checkBranchText;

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
        catch (Exception ee)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, GetBrand()", ee.ToString());
        }
    }
    /// <summary>
    /// Binds UOM ids and descriptions, then adds a prompt at index 0. btnGo treats SelectedIndex 0
    /// as "no UOM chosen" and refuses to run; the pickers are reset by setting SelectedIndex back
    /// to 0.
    /// </summary>
    private void BindUOM()
    {
        try
        {
            strQuery = "Select Distinct ID,UOMDescription From UOMMaster";
            DataSet dsUOM = genClass.ExecuteSQL(strConnetionString, strQuery);
            if (dsUOM.Tables[0].Rows.Count > 0)
            {
                ddlUOM.DataSource = dsUOM.Tables[0];
                ddlUOM.DataValueField = "ID";
                ddlUOM.DataTextField = "UOMDescription";
                ddlUOM.DataBind();
                // The string overload of Insert gives the prompt item its text as its value as
                // well, so the prompt never carries a numeric id.
                ddlUOM.Items.Insert(0, "Select UOM");
                ddlUOM.SelectedValue = "0";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.ASPX.CS, BindUOM()", ex.ToString());
        }
    }

    /// <summary>
    /// Resets every input and empties the grid, but leaves the hidden report number and
    /// Session["dsDistQualityCheckReport"] in place. A later page change or export can therefore
    /// still show the last result.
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
            ddlUOM.SelectedIndex = 0;
            ddlCompare.SelectedIndex = 0;
           
            lblErrorMsg.Text = string.Empty;
            lblReport.Text = string.Empty;
            lblCount.Text = "No. Of Records:";
            lblCriteria.Text = string.Empty;

            dgDistQualityCheckReport.DataSource = null;
            dgDistQualityCheckReport.DataBind();
            // DataBind runs on a null source before PageIndex is reset, so the empty grid is drawn
            // first and the next bind starts on page one.
            dgDistQualityCheckReport.PageIndex = 0;

            lblReportName.Text = "";
        }
        catch (Exception Ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnClear_Click function", Ex.Message);
        }
    }
    /// <summary>
    /// Validates UOM and threshold, turns the five list selections into id strings, opens an ODBC
    /// connection and runs the procedure for the chosen report number. Each branch binds the grid
    /// and stores the DataSet for paging and export. After the report block, whether or not it ran,
    /// a new timestamp key and the criteria text are saved to session. Any exception is logged with
    /// its message only, and the connection is always disposed.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // ErrorLocation and ErrorPosition are session breadcrumbs updated step by step below.
        // After a failure they show how far the request got.
        Session["ErrorLocation"] = "Error in DistributorwiseQualityCheckReport.aspx.cs :btnGo_Click function Start";
       
        string iCriteria = string.Empty;
        string strDistributorId = string.Empty;
        string strBranchId = string.Empty;
        string strExecutiveId = string.Empty;
        string strDivisionId = string.Empty;
        string strBrandId = string.Empty;
        string strThreshold = string.Empty;
        string strFromDate = string.Empty;
        string strToDate = string.Empty;
        int xThreshold = 0;
        int xUOMId = 0;
        int xReportId = 0;
        int xflag = 0;
        string iQuery = string.Empty;
        OdbcConnection con = null;
        try
        {
            // The report number comes from the hidden field that the report buttons set, not from
            // any session value, so it follows the last report button pressed.
            strDistriwiseQualityCheckReportId = DistriwiseQualityCheckReportId.Value;

            if (strLoginId != "")
            {
                // Threshold "0" and an empty threshold are rejected; any other text reaches
                // Convert.ToInt32. Text that is not an integer throws there, and the outer catch
                // logs the error without showing a message. The closing-stock button hides the
                // threshold box and puts "-1" in it, so that report passes this check with a
                // threshold of -1.
                if (ddlUOM.SelectedIndex > 0 && txtThreshold.Text != "" && txtThreshold.Text != "0")
                {
                    Session["ErrorPosition"] = "After Checking Compulsory values";
                    lblErrorMsg.Text = "";
                    lblErrorMsg.Visible = false;

                    xUOMId = Convert.ToInt32(ddlUOM.SelectedValue);
                    xThreshold = Convert.ToInt32(txtThreshold.Text);

                //For Distributor    
                TotalDistributor = Convert.ToInt32(this.ViewState["TotalDistributor"]);
                // Collects the selected values with a trailing comma and counts them in xflag.
                // With items 4 and 9 picked out of ten, the string is "4,9," and xflag is 2.
                foreach (ListItem li in lstDistributor.Items)
				{
                    if (li.Selected)
					{
                        strDistributorId = strDistributorId + li.Value + ",";
                        xflag++;
                    }
                }

                // A full selection is sent as an empty string, just like no selection at all. With
                // all ten picked, xflag equals the stored total of 10 and the ids are dropped.
                // With none picked, the trailing-comma trim below never applies and the result is
                // also "".
                if (xflag == TotalDistributor)
                {
                    strDistributorId = "";
                }
                else
                {
                    if (strDistributorId.Length > 0)
                    {
                        // Removes only the trailing comma: "4,9," becomes "4,9".
                        strDistributorId = strDistributorId.Substring(0, strDistributorId.Length - 1);
                    }
                    else
                    {
                        strDistributorId = "";
                    }

                }
                // xflag is shared by all five lists, so it must go back to 0 before the next list
                // counts its own selection.
                xflag = 0;
                
                //For Branch
                TotalBranch = Convert.ToInt32(this.ViewState["TotalBranch"]);
                // Branch ids follow the same rule as distributors: all selected or none selected
                // sends "", otherwise a comma list such as "2,5".
                foreach (ListItem li in lstBranch.Items)
				{
                    if (li.Selected)
					{
                        strBranchId = strBranchId + li.Value + ",";
                        xflag++;
                    }
                }
               
                if (xflag == TotalBranch)
                {
                    strBranchId = "";
                }
                else     {
                    if (strBranchId.Length > 0)
                    {
                        strBranchId = strBranchId.Substring(0, strBranchId.Length - 1);
                    }
                    else
                    {
                        strBranchId = "";
                    }

                }
                xflag = 0;
               
                //For Executive
                TotalExe = Convert.ToInt32(this.ViewState["TotalExe"]);
                // Executive ids use the same all-or-none-becomes-empty rule, compared against the
                // count btnGo reads from ViewState["TotalExe"].
                foreach (ListItem li in lstExecutive.Items)
				{
                    if (li.Selected)
					{
                        strExecutiveId = strExecutiveId + li.Value + ",";
                        xflag++;
                    }
                }
                if (xflag == TotalExe)
                {
                    strExecutiveId = "";
                }
                else
                {
                    if (strExecutiveId.Length > 0)
                    {
                        strExecutiveId = strExecutiveId.Substring(0, strExecutiveId.Length - 1);
                    }
                    else
                    {
                        strExecutiveId = "";
                    }

                }
                xflag = 0;

                //For Brand
                TotalBrand = Convert.ToInt32(this.ViewState["TotalBrand"]);
                // Brand ids use the same rule, with the total from ViewState["TotalBrand"].
                foreach (ListItem li in lstBrand.Items)
				{
                    if (li.Selected)
					{
                        strBrandId = strBrandId + li.Value + ",";
                        xflag++;
                    }
                }
                if (xflag == TotalBrand)
                {
                    strBrandId = "";
                }
                else
                {
                    if (strBrandId.Length > 0)
                    {
                        strBrandId = strBrandId.Substring(0, strBrandId.Length - 1);
                    }
                    else
                    {
                        strBrandId = "";
                    }
                }

                xflag = 0;
               
                //For Division
                TotalDiv = Convert.ToInt32(this.ViewState["TotalDiv"]);
                // Division ids use the same rule. xflag is not reset after this list because no
                // later code reads it.
                foreach (ListItem li in lstDivison.Items)
				{
                    if (li.Selected)
					{
                        strDivisionId = strDivisionId + li.Value + ",";
                        xflag++;
                    }
                }
                if (xflag == TotalDiv)
                {
                    strDivisionId = "";
                }
                else
                {
                    if (strDivisionId.Length > 0)
                    {
                        strDivisionId = strDivisionId.Substring(0, strDivisionId.Length - 1);
                    }
                    else
                    {
                        strDivisionId = "";
                    }
                }

                // A new connection object is created here, so its State is Closed and the Close
                // branch does not run. The connection is disposed in the finally block.
                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

                con.Open();

                //1 Purchase Avg
                if (strDistriwiseQualityCheckReportId == "1")
                {
                    // The average purchase report passes 1 as the report argument. It is one of
                    // two branches that build the iCriteria text saved later as
                    // Session["selection" + key].
                    xReportId = 1;
                    // The criteria text lists the arguments in the same order as the procedure
                    // call, including the literal 0 passed as the third argument.
                    iCriteria = "LoginUserID:" + strLoginId;
                    iCriteria += " DistributorId:" + strDistributorId;
                    iCriteria += " ExceptionDist:" + 0;
                    iCriteria += " BranchId:" + strBranchId;
                    iCriteria += " ExecutiveId:" + strExecutiveId;
                    iCriteria += " UOMId:" + xUOMId;
                    iCriteria += " DivisionId:" + strDivisionId;
                    iCriteria += " BrandId:" + strBrandId;
                    iCriteria += " Threshold:" + xThreshold;
                    iCriteria += " ReportId:" + xReportId;

                    Session["ErrorPosition"] = "Start Average wise purchase";

                    DataSet ds = new DataSet();
                    // ODBC binds "?" markers by position, and the names given to AddWithValue are
                    // ignored. The six markers take LoginId, DistributorId, BranchId, ExecutiveId,
                    // DivisionId and BrandId in that order, while the 0, UOM id, threshold and
                    // report id are written into the text as numbers. With UOM 3 and threshold 10
                    // the command reads "exec [prPurchaseQualityCheck] ?,?,0,?,?,3,?,?,10,1".
                    iQuery = "exec [prPurchaseQualityCheck] ?,?," + 0 + ",?,?," + xUOMId + ",?,?," + xThreshold + "," + xReportId;
                    Session["ErrorPosition"] = "After executing procedure:" + iQuery;
                    OdbcDataAdapter da = new OdbcDataAdapter(iQuery, con);
                    da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
                    da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
                    da.SelectCommand.Parameters.AddWithValue("@BranchId", strBranchId);
                    da.SelectCommand.Parameters.AddWithValue("@ExecutiveId", strExecutiveId);
                    da.SelectCommand.Parameters.AddWithValue("@DivisionId", strDivisionId);
                    da.SelectCommand.Parameters.AddWithValue("@BrandId", strBrandId);
                    // A CommandTimeout of 0 means the command waits with no time limit for the
                    // procedure to finish.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);

                    // Stored before the row check, so an empty result also replaces the previous
                    // DataSet. Paging and export use whatever was stored last.
                    Session["dsDistQualityCheckReport"] = ds;

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        dgDistQualityCheckReport.DataSource = ds.Tables[0];
                        dgDistQualityCheckReport.DataBind();
                        lblCount.Text = "No. Of Records: " + Convert.ToString(ds.Tables[0].Rows.Count);
                    }
                    else
                    {
                        lblErrorMsg.Visible = true;
                        lblErrorMsg.Text = "No Record Found";
                    }
                    Session["ErrorPosition"] = "End Average wise purchase";
                    lnkBtnFavoutrite.Visible = true;
                    // Shows the favourite link and records "1" so lnkBtnFavoutrite_Click can pick
                    // this report's control id and title.
                    Session["QualityCheckReportId"] = strDistriwiseQualityCheckReportId;
                }

                //2 SKU wise Quality check Report

                if (strDistriwiseQualityCheckReportId == "2")
                {
                    Session["ErrorPosition"] = "Start SKU wise purchase";

                    DataSet ds = new DataSet();
                    // Same purchase procedure and argument order as report 1, but with report
                    // argument 2 and no criteria text or favourite link.
                    xReportId = 2;
                    iQuery = "exec [prPurchaseQualityCheck] ?,?," + 0 + ",?,?," + xUOMId + ",?,?," + xThreshold + "," + xReportId;
                    Session["ErrorPosition"] = "After executing procedure:" + iQuery;
                    OdbcDataAdapter da = new OdbcDataAdapter(iQuery, con);
                    da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
                    da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
                    da.SelectCommand.Parameters.AddWithValue("@BranchId", strBranchId);
                    da.SelectCommand.Parameters.AddWithValue("@ExecutiveId", strExecutiveId);
                    da.SelectCommand.Parameters.AddWithValue("@DivisionId", strDivisionId);
                    da.SelectCommand.Parameters.AddWithValue("@BrandId", strBrandId);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);

                    Session["dsDistQualityCheckReport"] = ds;

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        dgDistQualityCheckReport.DataSource = ds.Tables[0];
                        dgDistQualityCheckReport.DataBind();
                        lblCount.Text = "No. Of Records: " + Convert.ToString(ds.Tables[0].Rows.Count);
                    }
                    else
                    {
                        lblErrorMsg.Visible = true;
                        lblErrorMsg.Text = "No Record Found";
                    }

                    Session["ErrorPosition"] = "End SKU wise purchase";

                }

                //3 Pri Vs Sec SKU wise Quality check Report

                if (strDistriwiseQualityCheckReportId == "3")
                {
                    // Both dates are required here. Without them nothing runs, and the session
                    // DataSet and the grid keep the previous result.
                    if (txtFromDate.Text != "" && txtToDate.Text != "")
                    {
                        strFromDate = txtFromDate.Text;
                        strToDate = txtToDate.Text;

                        Session["ErrorPosition"] = "Start Pri Vs Sec SKU wise";

                        DataSet ds = new DataSet();
                        // For this report the last argument is the value chosen in ddlCompare
                        // rather than a fixed number. The report buttons reset ddlCompare to "1".
                        xReportId = Convert.ToInt32(ddlCompare.SelectedValue);
                        // Eight positional markers: the six ids, then the From and To dates as the
                        // seventh and eighth markers. The dates are passed as the raw text-box
                        // strings, so their format is whatever the user typed.
                        iQuery = "exec [prPrimaryVsSecondryQualityCheck] ?,?," + 0 + ",?,?," + xUOMId + ",?,?,?,?," + xThreshold + "," + xReportId;
                        Session["ErrorPosition"] = "After executing procedure:" + iQuery;
                        OdbcDataAdapter da = new OdbcDataAdapter(iQuery, con);
                        da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
                        da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
                        da.SelectCommand.Parameters.AddWithValue("@BranchId", strBranchId);
                        da.SelectCommand.Parameters.AddWithValue("@ExecutiveId", strExecutiveId);
                        da.SelectCommand.Parameters.AddWithValue("@DivisionId", strDivisionId);
                        da.SelectCommand.Parameters.AddWithValue("@BrandId", strBrandId);
                        da.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                        da.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
                        da.SelectCommand.CommandTimeout = 0;
                        da.Fill(ds);

                        Session["dsDistQualityCheckReport"] = ds;

                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            dgDistQualityCheckReport.DataSource = ds.Tables[0];
                            dgDistQualityCheckReport.DataBind();
                            lblCount.Text = "No. Of Records: " + Convert.ToString(ds.Tables[0].Rows.Count);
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

                //4 Closing Stock SKU wise Quality Check Report
                if (strDistriwiseQualityCheckReportId == "4")
                {
                    // The server key is the user id from session followed by a timestamp. It is
                    // passed as the last argument of the closing-stock procedure.
                    string sServerKey = "";
                    sServerKey = (string)Session["UserId"];
                    DateTime saveNowsServer = DateTime.Now;
                    sServerKey = sServerKey + saveNowsServer.ToString("yyyyMMMddhhmmss");

                    if (txtFromDate.Text != "" && txtToDate.Text != "")
                    {
                        strFromDate = txtFromDate.Text;
                        strToDate = txtToDate.Text;

                        Session["ErrorPosition"] = "Start Closing Stock SKU wise";

                        DataSet ds = new DataSet();
                        xReportId = 1;
                        // Nine markers: the six ids, the two dates, then the server key after the
                        // fixed report argument 1. The threshold written into the text is -1,
                        // because this report's button fills the hidden threshold box with "-1".
                        iQuery = "exec [prDistClosingStockQualityCheck] ?,?," + 0 + ",?,?," + xUOMId + ",?,?,?,?," + xThreshold + "," + xReportId + ",?";
                        Session["ErrorPosition"] = "After executing procedure:" + iQuery;
                        OdbcDataAdapter da = new OdbcDataAdapter(iQuery, con);
                        da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
                        da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
                        da.SelectCommand.Parameters.AddWithValue("@BranchId", strBranchId);
                        da.SelectCommand.Parameters.AddWithValue("@ExecutiveId", strExecutiveId);
                        da.SelectCommand.Parameters.AddWithValue("@DivisionId", strDivisionId);
                        da.SelectCommand.Parameters.AddWithValue("@BrandId", strBrandId);
                        da.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                        da.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
                        da.SelectCommand.Parameters.AddWithValue("@ServerKey", sServerKey);
                        da.SelectCommand.CommandTimeout = 0;
                        da.Fill(ds);

                        Session["dsDistQualityCheckReport"] = ds;

                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            dgDistQualityCheckReport.DataSource = ds.Tables[0];
                            dgDistQualityCheckReport.DataBind();
                            lblCount.Text = "No. Of Records: " + Convert.ToString(ds.Tables[0].Rows.Count);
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


                //5 Average wise Sale Report
                if (strDistriwiseQualityCheckReportId == "5")
                {
                    // The sales averages use prSalesQualityCheck with the same argument order as
                    // the purchase call. Like report 1, this branch builds criteria text and turns
                    // on the favourite link.
                    xReportId = 1;
                    iCriteria = "LoginUserID:" + strLoginId;
                    iCriteria += " DistributorId:" + strDistributorId;
                    iCriteria += " ExceptionDist:" + 0;
                    iCriteria += " BranchId:" + strBranchId;
                    iCriteria += " ExecutiveId:" + strExecutiveId;
                    iCriteria += " UOMId:" + xUOMId;
                    iCriteria += " DivisionId:" + strDivisionId;
                    iCriteria += " BrandId:" + strBrandId;
                    iCriteria += " Threshold:" + xThreshold;
                    iCriteria += " ReportId:" + xReportId;

                    Session["ErrorPosition"] = "Start Average wise Sales";

                    DataSet ds = new DataSet();
                    iQuery = "exec [prSalesQualityCheck] ?,?," + 0 + ",?,?," + xUOMId + ",?,?," + xThreshold + "," + xReportId;
                    Session["ErrorPosition"] = "After executing procedure:" + iQuery;
                    OdbcDataAdapter da = new OdbcDataAdapter(iQuery, con);
                    da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
                    da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
                    da.SelectCommand.Parameters.AddWithValue("@BranchId", strBranchId);
                    da.SelectCommand.Parameters.AddWithValue("@ExecutiveId", strExecutiveId);
                    da.SelectCommand.Parameters.AddWithValue("@DivisionId", strDivisionId);
                    da.SelectCommand.Parameters.AddWithValue("@BrandId", strBrandId);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);

                    Session["dsDistQualityCheckReport"] = ds;

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        dgDistQualityCheckReport.DataSource = ds.Tables[0];
                        dgDistQualityCheckReport.DataBind();
                        lblCount.Text = "No. Of Records: " + Convert.ToString(ds.Tables[0].Rows.Count);
                    }
                    else
                    {
                        lblErrorMsg.Visible = true;
                        lblErrorMsg.Text = "No Record Found";
                    }
                    Session["ErrorPosition"] = "End Average wise Sales";
                    lnkBtnFavoutrite.Visible = true;
                    // Records "5" so the favourite link uses this report's control id and sales
                    // title.
                    Session["QualityCheckReportId"] = strDistriwiseQualityCheckReportId;
                }

                //6 SKU wise Sale Report

                if (strDistriwiseQualityCheckReportId == "6")
                {
                    Session["ErrorPosition"] = "Start SKU wise Sales";

                    DataSet ds = new DataSet();
                    // Report argument 2 of the sales procedure; it differs from report 5 only in
                    // this number and in skipping the criteria and favourite steps.
                    xReportId = 2;
                    iQuery = "exec [prSalesQualityCheck] ?,?," + 0 + ",?,?," + xUOMId + ",?,?," + xThreshold + "," + xReportId;
                    Session["ErrorPosition"] = "After executing procedure:" + iQuery;
                    OdbcDataAdapter da = new OdbcDataAdapter(iQuery, con);
                    da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
                    da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
                    da.SelectCommand.Parameters.AddWithValue("@BranchId", strBranchId);
                    da.SelectCommand.Parameters.AddWithValue("@ExecutiveId", strExecutiveId);
                    da.SelectCommand.Parameters.AddWithValue("@DivisionId", strDivisionId);
                    da.SelectCommand.Parameters.AddWithValue("@BrandId", strBrandId);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);

                    Session["dsDistQualityCheckReport"] = ds;

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        dgDistQualityCheckReport.DataSource = ds.Tables[0];
                        dgDistQualityCheckReport.DataBind();
                        lblCount.Text = "No. Of Records: " + Convert.ToString(ds.Tables[0].Rows.Count);
                    }
                    else
                    {
                        lblErrorMsg.Visible = true;
                        lblErrorMsg.Text = "No Record Found";
                    }
                    Session["ErrorPosition"] = "End SKU wise Sales";
                }

                //7 Customer wise Sale Report

                if (strDistriwiseQualityCheckReportId == "7")
                {
                    Session["ErrorPosition"] = "Start Customer wise Sales";

                    DataSet ds = new DataSet();
                    // Report argument 3 of the same sales procedure gives the customer-wise
                    // result.
                    xReportId = 3;
                    iQuery = "exec [prSalesQualityCheck] ?,?," + 0 + ",?,?," + xUOMId + ",?,?," + xThreshold + "," + xReportId;
                    Session["ErrorPosition"] = "After executing procedure:" + iQuery;
                    OdbcDataAdapter da = new OdbcDataAdapter(iQuery, con);
                    da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
                    da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
                    da.SelectCommand.Parameters.AddWithValue("@BranchId", strBranchId);
                    da.SelectCommand.Parameters.AddWithValue("@ExecutiveId", strExecutiveId);
                    da.SelectCommand.Parameters.AddWithValue("@DivisionId", strDivisionId);
                    da.SelectCommand.Parameters.AddWithValue("@BrandId", strBrandId);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);

                    Session["dsDistQualityCheckReport"] = ds;

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        dgDistQualityCheckReport.DataSource = ds.Tables[0];
                        dgDistQualityCheckReport.DataBind();
                        lblCount.Text = "No. Of Records: " + Convert.ToString(ds.Tables[0].Rows.Count);
                    }
                    else
                    {
                        lblErrorMsg.Visible = true;
                        lblErrorMsg.Text = "No Record Found";
                    }
                    Session["ErrorPosition"] = "End Customer wise Sales";
                }


            }
                else
                {
                    lblErrorMsg.Visible = true;
                    // Only one message is shown. A missing UOM takes priority over a missing or
                    // zero threshold.
                    if (ddlUOM.SelectedIndex == 0)
                    {
                        lblErrorMsg.Text = "Please Select UOM";
                    }
                    else if (txtThreshold.Text == "" || txtThreshold.Text == "0")
                    {
                        lblErrorMsg.Text = "Please Enter Threshold or Should Not Be 0";
                    }

                }
            }

            // These steps run after the report block even when validation failed, so every Go
            // click gets a new timestamp key. For reports other than 1 and 5, the selection entry
            // saved under it is empty.
            string dtTimeStampValue = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            dtTimeStamp = (string)Session["UserId"] + dtTimeStampValue;
			Session["dtTimeStamp"] = dtTimeStamp;
            // The row-group entry is always saved as empty; only the selection entry carries the
            // criteria text.
            Session["fvrowGrp" + dtTimeStamp] = "";
            Session["selection" + dtTimeStamp] = iCriteria;
        }
        catch (Exception Ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnGo_Click function", Ex.Message);
        }
        finally
        {
            if (con != null)
            {
                con.Dispose();
            }
        }
    }

    /// <summary>
    /// Selects report 1 and shows its inputs: the lists, UOM and threshold, with no dates or
    /// compare list. It clears every input and the grid but leaves the favourite link's visibility
    /// unchanged; btnGo turns the link on for this report.
    /// </summary>
    protected void btnPurchaseAvg_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "1";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true;
            lstExecutive.Visible = true;
            ddlUOM.Visible = true;
            lstDivison.Visible = true;
            lstBrand.Visible = true;
            txtFromDate.Visible = false;
            txtToDate.Visible = false;
            ddlCompare.Visible = false;
            txtThreshold.Visible = true;
            lblCriteria.Text = string.Empty;

            lstDistributor.ClearSelection();
            lstBranch.ClearSelection();
            lstExecutive.ClearSelection();
            lstDivison.ClearSelection();
            lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0;
            // ddlCompare is hidden for this report but still reset to "1", so its value is the
            // same when report 3 is chosen later.
            ddlCompare.SelectedValue = "1";
            txtFromDate.Text = "";
            txtToDate.Text = "";
            txtThreshold.Text = "";

            lblCount.Text = "No. Of Records:";
            dgDistQualityCheckReport.DataSource = null;
            dgDistQualityCheckReport.DataBind();
            dgDistQualityCheckReport.PageIndex = 0;

            lblReportName.Text = "Average Wise Report";
            lblErrorMsg.Text = string.Empty;
        }
        catch (Exception Ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnPurchaseAvg_Click function", Ex.Message);
        }
    }
    /// <summary>
    /// Selects report 2 with the same inputs as report 1 and hides the favourite link, since the
    /// link's control id is only set for reports 1 and 5.
    /// </summary>
    protected void btnPurchaseSKU_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "2";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");
           
            lstBranch.Visible = true;
            lstExecutive.Visible = true;
            ddlUOM.Visible = true;
            lstDivison.Visible = true;
            lstBrand.Visible = true;
            txtFromDate.Visible = false;
            txtToDate.Visible = false;
            ddlCompare.Visible = false;
            txtThreshold.Visible = true;
            lblCriteria.Text = string.Empty;

            lstDistributor.ClearSelection();
            lstBranch.ClearSelection();
            lstExecutive.ClearSelection();
            lstDivison.ClearSelection();
            lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0;
            ddlCompare.SelectedValue = "1";
            txtFromDate.Text = "";
            txtToDate.Text = "";
            txtThreshold.Text = "";

            dgDistQualityCheckReport.DataSource = null;
            dgDistQualityCheckReport.DataBind();
            dgDistQualityCheckReport.PageIndex = 0;

            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "SKU Wise Report";
            lblErrorMsg.Text = string.Empty;
            lnkBtnFavoutrite.Visible = false;

        }
        catch (Exception Ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnPurchaseSKU_Click function", Ex.Message);
        }
    }
    /// <summary>
    /// Selects report 3, the only report that also shows the date boxes and the compare list. btnGo
    /// takes its report argument from the compare list's value.
    /// </summary>
    protected void btnPriVsSecSKU_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "3";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true;
            lstExecutive.Visible = true;
            ddlUOM.Visible = true;
            lstDivison.Visible = true;
            lstBrand.Visible = true;
            txtFromDate.Visible = true;
            txtToDate.Visible = true;
            ddlCompare.Visible = true;
            txtThreshold.Visible = true;
            lblCriteria.Text = string.Empty;

            lstDistributor.ClearSelection();
            lstBranch.ClearSelection();
            lstExecutive.ClearSelection();
            lstDivison.ClearSelection();
            lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0;
            ddlCompare.SelectedValue = "1";
            txtFromDate.Text = "";
            txtToDate.Text = "";
            txtThreshold.Text = "";

            dgDistQualityCheckReport.DataSource = null;
            dgDistQualityCheckReport.DataBind();
            dgDistQualityCheckReport.PageIndex = 0;

            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "SKU Wise Report";
            lblErrorMsg.Text = string.Empty;
            lnkBtnFavoutrite.Visible = false;

        }
        catch (Exception Ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnPriVsSecSKU_Click function", Ex.Message);
        }
    }
    /// <summary>
    /// Selects report 4: it shows the dates, hides the compare list and hides the threshold box.
    /// ddlCompare is not reset here, unlike in the other report buttons.
    /// </summary>
    protected void btnClsoingSKU_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "4";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true;
            lstExecutive.Visible = true;
            ddlUOM.Visible = true;
            lstDivison.Visible = true;
            lstBrand.Visible = true;
            txtFromDate.Visible = true;
            txtToDate.Visible = true;
            ddlCompare.Visible = false;
            lblCriteria.Text = string.Empty;

            lstDistributor.ClearSelection();
            lstBranch.ClearSelection();
            lstExecutive.ClearSelection();
            lstDivison.ClearSelection();
            lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0;
            txtThreshold.Visible = false;
            txtFromDate.Text = "";
            txtToDate.Text = "";
            // "-1" is neither empty nor "0", so btnGo's threshold check passes and -1 is sent to
            // the procedure while the user never sees the box.
            txtThreshold.Text = "-1";

            dgDistQualityCheckReport.DataSource = null;
            dgDistQualityCheckReport.DataBind();
            dgDistQualityCheckReport.PageIndex = 0;

            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "SKU Wise Report";
            lblErrorMsg.Text = string.Empty;
            lnkBtnFavoutrite.Visible = false;
        }
        catch (Exception Ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnClsoingSKU_Click function", Ex.Message);
        }
    }
    /// <summary>
    /// Selects report 5 with the same inputs as report 1. Like report 1, it leaves the favourite
    /// link's visibility unchanged so btnGo can show it after the run.
    /// </summary>
    protected void btnSaleAVG_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "5";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true;
            lstExecutive.Visible = true;
            ddlUOM.Visible = true;
            lstDivison.Visible = true;
            lstBrand.Visible = true;
            txtFromDate.Visible = false;
            txtToDate.Visible = false;
            ddlCompare.Visible = false;
            txtThreshold.Visible = true;
            lblCriteria.Text = string.Empty;

            lstDistributor.ClearSelection();
            lstBranch.ClearSelection();
            lstExecutive.ClearSelection();
            lstDivison.ClearSelection();
            lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0;
            ddlCompare.SelectedValue = "1";
            txtFromDate.Text = "";
            txtToDate.Text = "";
            txtThreshold.Text = "";

            dgDistQualityCheckReport.DataSource = null;
            dgDistQualityCheckReport.DataBind();
            dgDistQualityCheckReport.PageIndex = 0;

            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "Average Wise Report";
            lblErrorMsg.Text = string.Empty;
        }
        catch (Exception Ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnSaleAVG_Click function", Ex.Message);
        }
    }
    /// <summary>
    /// Selects report 6, the SKU-wise sales run, with the standard inputs, and hides the favourite
    /// link.
    /// </summary>
    protected void btnSaleSKU_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "6";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true;
            lstExecutive.Visible = true;
            ddlUOM.Visible = true;
            lstDivison.Visible = true;
            lstBrand.Visible = true;
            txtFromDate.Visible = false;
            txtToDate.Visible = false;
            ddlCompare.Visible = false;
            txtThreshold.Visible = true;
            lblCriteria.Text = string.Empty;

            lstDistributor.ClearSelection();
            lstBranch.ClearSelection();
            lstExecutive.ClearSelection();
            lstDivison.ClearSelection();
            lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0;
            ddlCompare.SelectedValue = "1";
            txtFromDate.Text = "";
            txtToDate.Text = "";
            txtThreshold.Text = "";

            dgDistQualityCheckReport.DataSource = null;
            dgDistQualityCheckReport.DataBind();
            dgDistQualityCheckReport.PageIndex = 0;

            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "SKU Wise Report";
            lblErrorMsg.Text = string.Empty;
            lnkBtnFavoutrite.Visible = false;

        }
        catch (Exception Ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnSaleSKU_Click function", Ex.Message);
        }
    }
    /// <summary>
    /// Selects report 7, the customer-wise sales run, with the standard inputs, and hides the
    /// favourite link.
    /// </summary>
    protected void btnSaleCustmer_Click(object sender, EventArgs e)
    {
        try
        {
            lblReport.Text = string.Empty;
            DistriwiseQualityCheckReportId.Value = "7";
            idDistriwiseQualityCheckReports.Style.Add("display", "block");

            lstBranch.Visible = true;
            lstExecutive.Visible = true;
            ddlUOM.Visible = true;
            lstDivison.Visible = true;
            lstBrand.Visible = true;
            txtFromDate.Visible = false;
            txtToDate.Visible = false;
            ddlCompare.Visible = false;
            txtThreshold.Visible = true;
            lblCriteria.Text = string.Empty;

            lstDistributor.ClearSelection();
            lstBranch.ClearSelection();
            lstExecutive.ClearSelection();
            lstDivison.ClearSelection();
            lstBrand.ClearSelection();
            ddlUOM.SelectedIndex = 0;
            ddlCompare.SelectedValue = "1";
            txtFromDate.Text = "";
            txtToDate.Text = "";
            txtThreshold.Text = "";

            dgDistQualityCheckReport.DataSource = null;
            dgDistQualityCheckReport.DataBind();
            dgDistQualityCheckReport.PageIndex = 0;

            lblCount.Text = "No. Of Records:";
            lblReportName.Text = "Customer Wise Report";
            lblErrorMsg.Text = string.Empty;
            lnkBtnFavoutrite.Visible = false;

        }
        catch (Exception Ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnSaleCustmer_Click function", Ex.Message);
        }
    }

    /// <summary>
    /// Colours and cleans cells as each grid row binds. A cell is painted with the session colour
    /// when its text contains "_1" or is "&amp;nbsp;", which the GridView renders for an empty
    /// value. Text containing "_1" or "_0" has its last two characters removed, so "125_1" shows as
    /// "125" on a coloured background.
    /// </summary>
    protected void dgDistQualityCheckReport_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string colorcode = "";
        try
        {

            if (e.Row.RowType == DataControlRowType.Header)
            {
                // Stores the third header cell's text in the shared field. This method does not
                // read it again.
                colHeader = e.Row.Cells[2].Text;
            }

            if ((e.Row.RowType == DataControlRowType.DataRow))
            {
                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    if (e.Row.Cells[i].Text.Trim().Contains("_1") || e.Row.Cells[i].Text.Trim() == "&nbsp;")
                    {
                        // If Session["ColorCode"] is missing, ToString throws here. The catch logs
                        // it, and the remaining cells of that row are left unprocessed.
                        colorcode = Session["ColorCode"].ToString();
                        Color col = System.Drawing.ColorTranslator.FromHtml(colorcode);
                        e.Row.Cells[i].BackColor = col;
                        if (e.Row.Cells[i].Text.Trim().Contains("_1"))
                        {
                            string tempvar = e.Row.Cells[i].Text;
                            // The code drops the last two characters without checking where "_1"
                            // actually appears, so the marker is expected at the end of the text.
                            tempvar = tempvar.Remove(tempvar.Length - 2, 2);
                            e.Row.Cells[i].Text = tempvar;
                        }

                    }
                    // This check runs on the text after any "_1" trim. A "_0" cell is trimmed the
                    // same way; the white colour parsed below is not assigned, so the cell keeps
                    // its default background.
                    if (e.Row.Cells[i].Text.Trim().Contains("_0"))
                    {
                        colorcode = "#FFFFFF";
                        System.Drawing.ColorTranslator.FromHtml(colorcode);

                        string tempvar = e.Row.Cells[i].Text;
                        tempvar = tempvar.Remove(tempvar.Length - 2, 2);
                        e.Row.Cells[i].Text = tempvar;

                    }


                }

            }

        }
        catch (Exception Ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, dgDistQualityCheckReport_RowDataBound function", Ex.Message);
        }
    }
    /// <summary>
    /// Paging rebinds from the DataSet that btnGo left in session, so the procedure is not run
    /// again. Binding a DataSet uses its first table. If the session value is gone, the index
    /// changes but the grid is not rebound.
    /// </summary>
    protected void dgDistQualityCheckReport_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        dgDistQualityCheckReport.PageIndex = e.NewPageIndex;
        DataSet ds = new DataSet();
        
        if(Session["dsDistQualityCheckReport"] != null)
        {
            ds = (DataSet)Session["dsDistQualityCheckReport"];
            dgDistQualityCheckReport.DataSource = ds;
            dgDistQualityCheckReport.DataBind();
        }
    }

    /// <summary>
    /// Writes the session DataSet as an HTML table into a file with an .xls extension beside the
    /// page, then opens that file in a popup. The file name uses the report number currently in the
    /// hidden field, while the rows are whatever the last Go stored. A report button pressed after
    /// Go therefore changes the name but not the content.
    /// </summary>
    protected void btnExport_Click(object sender, ImageClickEventArgs e)
    {
        export.WriteToLog("Start To btnExport_Click", "");
        DataSet dsExportData = (DataSet)Session["dsDistQualityCheckReport"];
        string sHeadReportName = string.Empty;
        try
        {
            if (dsExportData != null)
            {
                export.WriteToLog("dsExportData not null", "");
                string sReportID = DistriwiseQualityCheckReportId.Value.ToString();
                if (sReportID == "1")
                {
                    sHeadReportName = "AverageWisePurchaseReport";
                }
                else if (sReportID == "2")
                {
                    sHeadReportName = "SKUWisePurchaseReport";
                }
                else if (sReportID == "3")
                {
                    sHeadReportName = "SKUWisePriVsSecReport";
                }
                else if (sReportID == "4")
                {
                    sHeadReportName = "SKUWiseClosingStockReport";
                }
                else if (sReportID == "5")
                {
                    sHeadReportName = "AverageWiseSalesReport";
                }
                else if (sReportID == "6")
                {
                    sHeadReportName = "SKUWiseSalesReport";
                }
                else if (sReportID == "7")
                {
                    sHeadReportName = "CustomerWiseSalesReport";
                }
                // The path is relative, so Server.MapPath resolves it against this page's folder.
                // The name is the user name, the report label and a timestamp, such as
                // "name_SKUWiseSalesReport_<stamp>.xls".
                string strReportPath = (string)Session["UserName"] + "_" + sHeadReportName + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                string exceldataapp = "";
                string catDir1 = "";
                string Script = "";
                catDir1 = Server.MapPath(strReportPath);
                // An existing file is deleted first because AppendText would otherwise add the new
                // markup after the old content.
                if (System.IO.File.Exists(catDir1))
                {
                    System.IO.File.Delete(catDir1);
                }
                StringWriter OutputString = new StringWriter();
                HtmlTextWriter outputTextWriter = new HtmlTextWriter(OutputString);
                // Exceptions other than OdbcException in the builder are not caught there, so they
                // reach this method's catch and are only logged; no file is written in that case.
                exceldataapp = DistributorQualityCheck_Excel(dsExportData, (string)(Session["UserName"]),sReportID);
                StreamWriter strmWriter = System.IO.File.AppendText(catDir1);
                strmWriter.WriteLine(exceldataapp);
                strmWriter.Close();
                Script = "<script language=JavaScript>window.open('" + strReportPath + "','DistributorWiseQualityCheckReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The popup script is registered under the key "clientScript" at most once per
                // request.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
                }
                export.WriteToLog("End Call btnExport_Click", "");
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DistributorwiseQualityCheckReport.aspx page, btnExport_Click function", ex.Message);
        }
    }

    /// <summary>
    /// Builds a real workbook through Excel interop: a one-sheet workbook with a "Generated on"
    /// title in column A, column names on row 4 and values from row 5. The workbook is saved to the
    /// mapped path when it closes in the finally block. This needs Excel installed on the server,
    /// and each call starts an Excel process that the finally block quits and releases.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string fileName)
    {
        export.WriteToLog("", "Start GenerateExcelUsingExcelObject()");
        double res;
        StringBuilder sb = null;
        string RowColor = "";
        DataTable dt = ds.Tables[0];
        export.WriteToLog("", "Dataset to Datatable");
        Excel.Application oXL = null;
        Excel.Workbook oWB = null;
        Excel.Worksheet oSheet = null;
        Object oMissing = System.Reflection.Missing.Value;

        // The workbook is created before the try block, so a failure while starting Excel skips
        // the finally and nothing is closed.
        oXL = new Excel.ApplicationClass();
        oXL.SheetsInNewWorkbook = 1;
        oWB = (Excel.Workbook)(oXL.Workbooks.Add(oMissing));
        oSheet = (Excel.Worksheet)oWB.Worksheets.get_Item(1);
        string catDir1 = Server.MapPath(fileName);
        if (System.IO.File.Exists(catDir1))
        {
            System.IO.File.Delete(catDir1);
        }
        string Script = "";
        string datFormat = fileName;
        try
        {
            int dtColCount = 0;
            int colExInt, rowExInt = 0;
            int RowCnt = 0;

            string strval = "";
            int val;

            //Rows for Heading
            string[] strHead = new string[] { "Generated on " + DateTime.Now.ToString() };

            // For Title
            string[,] HeadRange = new string[strHead.Length + 1, 1];

           

            // The data array has one row more than the table. Rows 5 through Rows.Count + 5 of the
            // sheet take it exactly: ten data rows fill an 11-row array written to rows 5 to 15,
            // and the last of those rows is left blank.
            object[,] data = new object[dt.Rows.Count + 1, dt.Columns.Count];
            string[,] strColName = new string[1, dt.Columns.Count];

            int HeadRowCount = 0;
            int HeadColCount = 0;
            // for Title
            for (val = 0; val < strHead.Length; val++)
            {
                // Only one heading string exists, so just the first cell of the two-row heading
                // array is filled.
                string title = strHead[val].ToString();
                HeadRange[HeadRowCount, HeadColCount] = title;
                HeadRowCount++;
            }

            foreach (DataRow row in dt.Rows)
            {
                dtColCount = 0;
                colExInt = 0;
                RowCnt++;
                sb = new StringBuilder();
                Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                sb.Append("<body><html><table>");
                sb.Append("<TR>");
                foreach (DataColumn col in dt.Columns)
                {
                    // Column names are copied while the second data row is being processed. If the
                    // table has fewer than two rows, the names array stays null and row 4 is
                    // written blank.
                    if (RowCnt == 2)
                    {
                        strColName[0, dtColCount] = dt.Columns[dtColCount].ColumnName;
                        dtColCount++;
                    }

                    strval = row[col].ToString();
                    // Numeric text becomes a double so Excel stores numbers. Text with a "." is
                    // rounded to three places, so "12.34567" becomes 12.346, and "42" becomes
                    // 42.0. Anything else is stored as trimmed text.
                    if (!string.IsNullOrEmpty(strval) && double.TryParse(strval, out res))
                    {
                        if (strval.Contains("."))
                        {
                            data[rowExInt, colExInt] = Math.Round(Convert.ToDouble(strval,System.Globalization.CultureInfo.CurrentCulture), 3);

                        }
                        else
                        {
                            data[rowExInt, colExInt] = Convert.ToDouble(strval);
                        }

                    }
                    else
                    {
                        data[rowExInt, colExInt] = strval.Trim();
                    }
                    colExInt++;

                    // Column captions are checked against "SRNO" in any case. Meeting that column
                    // sets the shared flag to 1, after which later cells whose value is exactly
                    // "1" add a coloured cell to the StringBuilder markup.
                    colHeader = col.Caption.ToString().Trim();


                    if ((colHeader.ToString().ToUpper() == "SRNO"))
                    {


                        if (row[col].ToString().Trim() == "1")
                        {
                            RowColor = "#FFFFFF";
                            sb.Append("<TD bgcolor='" + RowColor + "'></TD>");
                            flag = 1;
                            colHeader = "";


                        }
                        flag = 1;
                        colHeader = "";


                    }
                    else if ((flag == 1) && (row[col].ToString() == "1"))
                    {
                        RowColor = Session["ColorCode"].ToString();
                        sb.Append("<TD bgcolor='" + RowColor + "'></TD>");


                    }








                    // The closing tags are added once per column, inside the column loop. The
                    // markup in sb is rebuilt for each row and is not written to the sheet.
                    sb.Append("</TR>");
                    sb.Append("</table>");
                    sb.Append("</body></html>");
                }
                rowExInt++;
            }



            // The heading array has two rows and one column but is assigned to A1:A6, so Excel
            // repeats or pads it over the extra cells; only A1 and A2 are then made bold.
            oSheet.get_Range("A1", oSheet.get_Range("A1", "A6").Cells).Value2 = HeadRange;
            oSheet.get_Range("A1", oSheet.get_Range("A1", "A6").Cells).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            oSheet.get_Range("A1", oSheet.get_Range("A1", "A2").Cells).Font.Bold = true;
            oSheet.get_Range(oSheet.Cells[4, 1], oSheet.Cells[4, dt.Columns.Count]).Value2 = strColName;
            oSheet.get_Range(oSheet.Cells[4, 1], oSheet.Cells[4, dt.Columns.Count]).Font.Bold = true;
            oSheet.get_Range(oSheet.Cells[4, 1], oSheet.Cells[4, dt.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(Color.LightCyan);

            oSheet.get_Range(oSheet.Cells[5, 1], oSheet.Cells[dt.Rows.Count + 5, dt.Columns.Count]).Value2 = data;

            // The popup opens the relative file name passed in, not the mapped path. The workbook
            // is saved to that path only in the finally block below, after this script has been
            // registered.
            Script = "<script language=JavaScript>window.open('" + datFormat + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
            }

            export.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            export.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // Closing with SaveChanges true and the mapped path saves the sheet before Excel
            // quits. Each COM object is then released so the Excel process can end.
            oWB.Close(true, catDir1, Type.Missing);
            oXL.Workbooks.Close();
            oXL.Quit();
            releaseObject(oXL);
            releaseObject(oWB);
            releaseObject(oSheet);

        }
    }

    /// <summary>
    /// Releases one COM reference, ignores any failure to do so, and always forces a garbage
    /// collection so that runtime wrappers still holding Excel objects are finalized.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception ex)
        {

        }
        finally
        {
            GC.Collect();
        }
    }
    /// <summary>
    /// Returns the whole export as HTML markup: a title table with the report name, generation
    /// time, today's date and the user name, then a bordered table with a header row and one row
    /// per data row. Cells are written only for the SRNO column, or once the shared flag is 1, and
    /// cell markers are handled the same way as in the grid. Style strings must be loaded first,
    /// which the call on the next line does.
    /// </summary>
    public string DistributorQualityCheck_Excel(DataSet oDS, string userName,string strReportId)
    {
        fetchExcelCss();
        string sGeneratedOn = "";
        StringBuilder sb = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
            {
                // A generation time left in session is used once and cleared in the finally block,
                // so later exports fall back to the current time.
                sGeneratedOn = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
            }
            else
            {
                sGeneratedOn = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            }
            int cols = oDS.Tables[0].Columns.Count;
            string colHeader = "";
            string facilityName = "";
            StringWriter outputStrBuilder = new StringWriter();
            HtmlTextWriter outputTextWriter = new HtmlTextWriter(outputStrBuilder);

            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<body><html><table style=" + excelTable.ToString() + "><tr><TD style=" + excelMainHeader.ToString() + " colspan=" + cols + " align='center'>Distributor Quality Check Report</TD></tr>");

            sb.Append("<tr><TD colspan=" + cols + " style=" + excelTitle.ToString() + "> Generated On " + sGeneratedOn);
            sb.Append("</TD></tr>");
            sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + cols + " align='center'>As on " + DateTime.Today.ToString("dd-MMM-yyyy") + "</TD></tr>");
            sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + cols + " align='center'>For " + userName + "</TD></tr>");
            sb.Append("<tr><TD colspan=" + cols + "></TD></tr>");
            sb.Append("<tr><TD colspan=" + cols + "></TD></tr>");

            sb.Append("</table>");
            //Append the Heading of the Grid (i.e) Name of the Columns

            sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
            sb.Append("<tr style=" + excelHeader.ToString() + ">");
            for (int k = 0; k < oDS.Tables[0].Columns.Count; k++)
            {
                colHeader = oDS.Tables[0].Columns[k].ColumnName;
                // A column name containing "/" is cut at its last slash, so "Qty/3" heads the
                // column as "Qty".
                if (!colHeader.Contains("/"))
                {
                    sb.Append("<TH rowspan'2'>" + colHeader + "</TH>");
                }
                else
                {
                    sb.Append("<TD rowspan'2'>" + colHeader.Substring(0,colHeader.LastIndexOf("/")) + "</TD>");
                }
               
            }
            sb.Append("</tr>");

            //Append the DataRows
            string RowColor = "";
            for (int i = 0; i < oDS.Tables[0].Rows.Count; i++)
            {
                sb.Append("<TR>");
                for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                {
                    facilityName = oDS.Tables[0].Rows[i][j].ToString();
                    colHeader = oDS.Tables[0].Columns[j].ColumnName;

                    // Report 4 sets the flag before every cell, so all of its columns are written
                    // whether or not an SRNO column comes first.
                    if (strReportId == "4")
                    {
                        flag = 1;
                    }


                    // For other reports the flag is still 0 until an SRNO column is reached. On
                    // the first row, columns that come before SRNO produce no cell, and later rows
                    // write every column because the flag stays 1.
                    if ((colHeader.ToString().ToUpper() == "SRNO"))
                    {
                        if (facilityName == "1")
                        {
                            RowColor = "#FFFFFF";
                            flag = 1;
                            colHeader = "";
                            sb.Append("<TD bgcolor='" + RowColor + "'>" + facilityName + "</TD>");
                        }
                        else
                        {
                            sb.Append("<TD>" + facilityName + "</TD>");
                        }
                        flag = 1;
                        colHeader = "";

                    }
                    else if ((flag == 1))
                    {
                        // Empty values and values containing "_1" get the session colour. Only
                        // non-empty ones lose their last two characters, so "87_1" becomes a
                        // coloured "87".
                        if (facilityName.Contains("_1") || facilityName == "")
                        {
                            RowColor = Session["ColorCode"].ToString();
                            if(facilityName != "")
                            {
                                facilityName = facilityName.Remove(facilityName.Length - 2, 2);
                            }
                           
                            
                            sb.Append("<TD bgcolor='" + RowColor + "'>" + facilityName + "</TD>");
                        }
                        else if (facilityName.Contains("_0"))
                        {
                            // "_0" values lose the same two characters but keep the table's
                            // default background.
                            facilityName = facilityName.Remove(facilityName.Length - 2, 2);
                            sb.Append("<TD>" + facilityName + "</TD>");
                        }
                        else
                        {
                            sb.Append("<TD>" + facilityName + "</TD>");
                        }
                    }
                }
                sb.Append("</TR>");
                
            }
            sb.Append("</table>");


            sb.Append("</body></html>");
        }
        catch (OdbcException ex)
        {
            export.WriteToLog("DistributorQualityCheckReport.aspx.cs :DistributorQualityCheck_Excel()", ex.ToString());
        }
        finally
        {
            // Runs even on failure, so a stored generation time never carries over to the next
            // export.
            HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
        return sb.ToString();
    }
    /// <summary>
    /// Loads the six export style strings from session and wraps each in double quotes. A missing
    /// session entry concatenates as an empty string, giving "" as the style.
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
}
