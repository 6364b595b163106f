/*
 * Finds price-list links, where area price lists are joined to their price list, sub-group and
 * report control, by description and date range, shows them in a paged grid and downloads them as
 * a spreadsheet file. btSearch_Click builds a SQL string in Search, runs it through
 * GenClass.FillCombo and keeps the DataSet in Session["PriceListLink"]. The three navigator
 * handlers and Export_Click read that session entry instead of querying again, so a search has to
 * come before paging or export. A failed search removes the session entry and binds the grid to
 * null.
 */
using Smile.net;
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class PriceListLinkingMaster : System.Web.UI.Page {
      
    #region Global Declarations

    /// <summary>
    /// Catch blocks below name their exception exp as well, which hides this field, so they call it
    /// through this.exp.
    /// </summary>
    private Export exp = new Export();
    GenClass genObj = new GenClass();
    /// <summary>
    /// Rebuilt from the base SELECT on every Search call, so filters never build up across
    /// requests.
    /// </summary>
    string query = string.Empty;
    /// <summary>
    /// Column count of the paged DataSet, copied to Session["ColNo"] by the navigator handlers.
    /// </summary>
    int Colno;
    OdbcConnection odbcConn;
    string AreaId = string.Empty;
    string UserId = string.Empty;
    /// <summary>
    /// Reloaded from Session["PriceListLink"] on each navigator command.
    /// </summary>
    DataSet ds = new DataSet();
    string execStmt = string.Empty;
    string execStmtCriteria = string.Empty;
    string RecentReportParameter = string.Empty;
    /// <summary>
    /// Holds the last Search result; set to null after a failed search.
    /// </summary>
    DataSet dsResult = new DataSet();

    #endregion Global Declarations

    protected ScriptManager Scriptmanager2;
    protected Label lblDescription;
    protected TextBox txtDescription;
    protected Label lblFromDate;
    protected TextBox txtFromDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label lblToDate;
    protected TextBox txtToDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected Button btSearch;
    protected Button btReset;
    protected Button Export;
    protected DataGrid dgPriceList;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected HtmlForm form1;

    //---------------Start OF PAGE LOAD EVENT
    protected void Page_Load(object sender, EventArgs e) {
        try {
            // Runs only on the first request: empty description and hidden navigators until a
            // search is made.
            if (!Page.IsPostBack) {
                txtDescription.Text = "";
                navigatorSetting(false);                
            }
        }
        catch (Exception exp) {
            this.exp.WriteToLog("PriceListLinkingMaster.aspx.cs:In Page_Load() Function", exp.ToString());
        }
    }
    //---------------Start end OF PAGE LOAD EVENT

    //--------------------------Start OF SEARCH BUTTON CLICK EVENT
    // Search Based on Selected Criteria
    protected void btSearch_Click(object sender, EventArgs e) {
        // Search returns null on failure, and binding null leaves the grid empty.
        dgPriceList.DataSource = Search();
        dgPriceList.DataBind();
        navigatorSetting(dgPriceList.Items.Count > 0);
        // Export is enabled whenever a DataSet came back, even one with zero rows.
        Export.Enabled = dgPriceList.DataSource != null;
    }
    private DataSet Search()
    {
        try {

            // The four tables are joined through conditions in the WHERE clause; each filter below
            // is appended with "and".
            query = "select areapricelist.ID,pricelistmaster.PriceListDescription,REPORTCONTROLMASTER.ControlName as GroupId,SUBGROUPMASTER.Name as GroupName,areapricelist.FromDate,areapricelist.ToDate from areapricelist,pricelistmaster,SUBGROUPMASTER,REPORTCONTROLMASTER where  areapricelist.PriceListID = pricelistmaster.ID and areapricelist.SubGroupID = SUBGROUPMASTER.Id and areapricelist.groupid = REPORTCONTROLMASTER.ControlId ";
            // Description Filter           
            if(txtDescription.Text.Trim() != string.Empty)
                {
                // Single quotes are doubled so the text stays inside the SQL literal, e.g. "Men's"
                // becomes "Men''s".
                query = query + " and pricelistmaster.PriceListDescription like '%" + txtDescription.Text.Trim().Replace("'", "''") + "%'";                    
                }
            
            // From Date  
            if (txtFromDt.Text.Trim() != "") {
                // Keeps links whose FromDate..ToDate range contains the given date; an empty
                // ToDate counts as open-ended up to the server's current time.
                query = query + " and '" + txtFromDt.Text.Trim().Replace("'", "''") + "' between FromDate and case when ToDate = '' then getdate() else ToDate end ";
            }
            // To Date Filter           
            if (txtToDt.Text.Trim() != "")
            {
                if (txtToDt.Text.Trim() == "01-Jan-1900")
                {
                    // The fixed date string works as a marker that selects only links with an
                    // empty ToDate.
                    query += " and ToDate ='' ";
                }
                else {
                    // A To date keeps links whose range contains that date, with the same
                    // open-ended rule as the From date.
                    query = query + " and '" + txtToDt.Text.Trim().Replace("'", "''") + "' between FromDate and case when ToDate = '' then getdate() else ToDate end ";
                }
            }
                           

            // Executing the query and getting values into DataSet
            dsResult = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            // Storing DataSet into Session
            Session["PriceListLink"] = dsResult;
     
        }
        catch (Exception exp) {
            // On any error the stored result is removed and null is returned, so paging and export
            // no longer see an earlier result.
            this.exp.WriteToLog("PriceListLinkingMaster.aspx.cs:In Search() Function", exp.ToString());
            Session.Remove("PriceListLink");
            dsResult = null;
        }
        return dsResult;
    }
     //-----------------End Of SEARCH BUTTON CLICK EVENT

    // RESET BUTTON CLICK EVENT
    // Clears the Entries in All Text Boxes and Combo Boxes
    protected void btReset_Click(object sender, EventArgs e) {        
        // Only the three filter boxes are cleared; the grid and the stored result stay as they
        // were.
        txtDescription.Text = string.Empty;        
        txtFromDt.Text = string.Empty;
        txtToDt.Text = string.Empty;
    }
     //---------------------------End Reset Button Event
  
    //--------------------------------------Export To Excel OF EXCEL BUTTON CLICK EVENT   
    protected void Export_Click(object sender, EventArgs e) {
        // local variable
        string strFile1 = string.Empty;
        string FileName1 = string.Empty;
        string ExcelExtension = string.Empty;
        // identify the Error Location 
        Session["ErrorLocation"] = "Error in PriceListLinkingMaster.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        try {
            // Lowercased, e.g. "XLSX" becomes "xlsx"; a missing entry gives "", and the name then
            // ends in ".".
            ExcelExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            //concat UserName + class name + current System date & time + extension
            strFile1 = ((string)Session["UserName"] + "_PriceListLinkingMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExcelExtension);

            // CREATE A VARIABLE CRITERIA            
                string FilterCriteria1;
                 FilterCriteria1 = string.Empty;
                // The criteria line shown in the export is "Name Like " plus the description text,
                // e.g. "Name Like abc".
                FilterCriteria1 = FilterCriteria1 + "Name Like " + txtDescription.Text;         

                string ExportToExcel1;            

            ExportToExcel1 = string.Empty;
            // The company name comes from Session["CompName"], and the rows from the DataSet
            // stored by the last Search.
            ExportToExcel1 = this.exp.Export_Master_Excel((string)Session["CompName"], "Price List Linking Master", "", "", FilterCriteria1, (DataSet)Session["PriceListLink"], true, true);
         
            Session["ErrorPosition"] = "After calling Button2_Click()";            
            
            // The file is written to a temporary location, sent to this user as a download and removed.
            FileName1 = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + ExcelExtension);

            byte[] fileContent;
            try {
                this.exp.AddExcelObject(FileName1, ExportToExcel1, ExcelExtension);
                fileContent = System.IO.File.ReadAllBytes(FileName1);
            }
            finally {
                if (System.IO.File.Exists(FileName1)) {
                    System.IO.File.Delete(FileName1);
                }
            }

            // The page output is cleared so the response holds only the file bytes, with the
            // user-facing name in Content-Disposition.
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AddHeader("Content-Disposition", "attachment; filename=\"" + strFile1 + "\"");
            Response.BinaryWrite(fileContent);
            Response.Flush();
            // After the flush, SuppressContent and CompleteRequest stop the page markup from being
            // sent, without the thread abort of Response.End.
            Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        catch (Exception exp) {
            // Errors are logged only; the user gets no download.
            this.exp.WriteToLog("PriceListMaster.aspx.cs:In Export_Click ", exp.ToString());
        }
    }
    // FUNCTION FOR NAVIGATOR PROPERTIES
    private void navigatorSetting(bool bVal) {       
        // All three navigators are toggled together.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    //------------------------------CURRENT PAGE INDEX CHANGE IN THE DATAGRID OF LEFT NAVIGATOR        
    protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e) {
        // CommandArgument must be a boxed int page index. The grid is rebound from the stored
        // DataSet, which has to exist or ds.Tables throws.
        dgPriceList.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PriceListLink"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = (Object)Colno;
        dgPriceList.DataSource = ds;
        dgPriceList.DataBind();
    }

    //------------------------------CURRENT PAGE INDEX CHANGE IN THE DATAGRID OF CENTER NAVIGATOR   
    protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e) {
        // Same steps as dgLeftNav_Command, for the center navigator.
        dgPriceList.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PriceListLink"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = (Object)Colno;
        dgPriceList.DataSource = ds;
        dgPriceList.DataBind();
    }
    //------------------------------CURRENT PAGE INDEX CHANGE IN THE DATAGRID OF RIGHT NAVIGATOR
    protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e) {
        // Same steps as dgLeftNav_Command, for the right navigator.
        dgPriceList.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PriceListLink"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = (Object)Colno;
        dgPriceList.DataSource = ds;
        dgPriceList.DataBind();
    }   
  }
