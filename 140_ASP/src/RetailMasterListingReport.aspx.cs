/*
 * Builds a customer master listing report on an ASP.NET page. Users pick a salesman, distributor,
 * area, firm, creation date or date range, plus any number of group filter values, and a stored
 * procedure returns the rows. Filter pairs build up in the DataTable kept in Session["grpList"].
 * Page_Load creates that table on the first request, and the add, remove and Go handlers read it.
 * btnGo_Click turns the inputs into an argument list and an IN-clause string, runs
 * prRetailMasterListing, renames columns to display names and caches the result in
 * Session["IndentReport"]. Paging, text export and both Excel export paths only read that cached
 * DataSet, so Go must run before them.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Smile.net;
using System.Drawing;
using System.Data.OleDb;
using System.IO;
using System.Collections.Specialized;
using System.Diagnostics;
using Ionic.Zip;


/// <summary>
/// Each request gets a fresh instance of the page, so instance fields such as ds,
/// RecentReportParameter and CompName start empty on every postback. Anything that must survive
/// between requests is kept in Session.
/// </summary>
public class RetailMasterListingReport : System.Web.UI.Page
{
    /// <summary>
    /// Filled by btnGo_Click with the procedure's result and then cached in
    /// Session["IndentReport"], which the grid navigators and exports read.
    /// </summary>
    private DataSet ds = new DataSet();
    /// <summary>
    /// Holds the filter list from reportcontrolmaster that ddlCriteria is bound to on the first
    /// load; it is also put in Session["dtCra"].
    /// </summary>
    private DataTable dtCr = new DataTable();
    private Export exp = new Export();
    private GenClass objGen = new GenClass();
    /// <summary>
    /// One ODBC connection per request. btnGo_Click opens it for the procedure and the column-name
    /// lookups and closes it in its finally block.
    /// </summary>
    private OdbcConnection conn = new OdbcConnection();
    /// <summary>
    /// Saved argument text of a recent report. Page_Load sets it before calling btnGo_Click
    /// directly, and a non-empty value makes btnGo_Click run the procedure with it instead of the
    /// current inputs.
    /// </summary>
    private string RecentReportParameter = "";

    /// <summary>
    /// Criteria table with GroupId, Name and ID columns, keyed on Name. The live copy sits in
    /// Session["grpList"], and each handler that uses it reassigns this field from there.
    /// </summary>
    DataTable dataTable = new DataTable();
    /// <summary>
    /// Scratch values for the navigator handlers: the page count and the row count of the shown
    /// page, multiplied into Session["Pages"].
    /// </summary>
    int Oldds; int PageCount;

    string strConn; string cname;
    string CompName; string strAreaId; string strLoginId;
    /// <summary>
    /// Column count of the procedure's first result table, used by the column renaming loop in
    /// btnGo_Click.
    /// </summary>
    int Colno;

    protected HtmlHead Head1;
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

    protected void Page_Load(object sender, EventArgs e)
    {
        // A button disabled in the browser is not submitted with the form, so the script disables
        // it and then raises the postback itself. This blocks repeat clicks while the report or
        // export runs.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());

        // Rendered read-only so the area name can't be typed. btnGo_Click filters on txtAreaID and
        // only shows txtAreaName in the filter text.
        txtAreaName.Attributes.Add("readonly", "readonly");

        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        // Convert.ToInt32 turns a missing session value into 0, so with no RowCount the grid shows
        // all rows unpaged. A positive value becomes the page size.
        int RowCount = Convert.ToInt32(Session["RowCount"]);
        if (RowCount > 0)
        {
            dgRetailMaster.AllowPaging = true;
            dgRetailMaster.PageSize = RowCount;
        }
        else
        {
            dgRetailMaster.AllowPaging = false;
        }
        if (!this.Page.IsPostBack)
        {
            // Schema for the pairs added by btnAddCriteria_Click: GroupId is the filter's control
            // id, Name is the 'Filter:  Value' text shown in lstCriteria, and ID is the chosen
            // value's id.
            dataTable.Columns.Add("GroupId", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("ID", typeof(string));
            DataColumn[] keys = new DataColumn[1];
            // Name (column 1) is the key because btnRemoveCriteria_Click finds the row by the list
            // box text. It also means the same filter-value text can't be stored twice.
            keys[0] = dataTable.Columns[1];
            dataTable.PrimaryKey = keys;

            // Created only on the first request. Later postbacks depend on this session entry, and
            // btnGo_Click falls into its catch when it is gone.
            Session["grpList"] = dataTable;

            // Labels are set before fillCombo runs because fillCombo derives each dropdown's
            // placeholder from the label text.
            MyLnkButton.Text = objGen.getLabelName("AREA");
            lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
            lblUser.Text = objGen.getLabelName("SALESMAN");

            navigatorSetting(false);
            Session["ErrorLocation"] = "Error in RetailMasterListingReport.aspx.cs :Page_Load()";
            try
            {
                conn.ConnectionString = strConn;
                // Lists the customer group filters applicable to customers, leaving out Area,
                // which has its own picker.
                String strSqlMaster = "select ControlName,ControlId from reportcontrolmaster,GROUPAPPLICABILITY where ControlId=GroupId and Applicable = 'Customer' and GroupId != 'Area'";
                DataSet dsMaster = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", strSqlMaster);
                dtCr = dsMaster.Tables["Criteria"];
                Session["dtCra"] = dtCr;
                ddlCriteria.DataSource = dtCr;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "ControlId";
                ddlCriteria.DataBind();
                // Placeholders are inserted after DataBind so the binding does not clear them, and
                // they appear first in each list.
                ddlCriteria.Items.Insert(0, "Select Filter");
                ddlValue.Items.Insert(0, "Select Value");

                // fillCombo runs inside this try, so an ODBC failure while filling the other
                // dropdowns is logged here; other exception types are not caught.
                fillCombo();
            }
            catch (OdbcException oe)
            {
                exp.WriteToLog("RetailMasterListingReport.aspx.cs :Page_Load()", oe.ToString());
            }
            finally
            {
                // The connection is never opened in this block; closing an OdbcConnection that is
                // already closed does nothing.
                conn.Close();
            }

            // A non-empty DisplayRecent value replays a saved report. The id after the last
            // underscore is looked up, so 'x_42' gives '42'. A value with no underscore is used
            // whole, because LastIndexOf returns -1 and the substring then starts at 0.
            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    OdbcDataReader ddr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last row's criteria and parameters are the
                    // ones kept.
                    while (ddr.Read())
                    {
                        lblRecentCriteria.Text = ddr["criteria"].ToString();
                        RecentReportParameter = ddr["parameter"].ToString();
                    }
                    ddr.Close();

                    // Calling the handler directly runs the report during this load, using
                    // RecentReportParameter instead of the empty form inputs.
                    btnGo_Click(sender, e);
                }
                // Cleared after the replay so nothing later in this request reuses the saved
                // arguments.
                RecentReportParameter = "";
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a single-quoted SQL literal; O'Neil becomes
    /// O''Neil. Null is returned unchanged.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Doubles double quotes for values placed between double quotes in the IN lists that
    /// btnGo_Click builds; the text a"b becomes a""b. Null is returned unchanged.
    /// </summary>
    private static string SqlQuotedText(string value)
    {
        return value == null ? value : value.Replace("\"", "\"\"");
    }

    /// <summary>
    /// Rebinds ddlValue with the values of the filter chosen in ddlCriteria. Each known control id
    /// has its own query returning Name and id columns.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The previous filter's values are cleared first and the placeholder is put back at
            // index 0.
            ddlValue.Items.Clear();
            ddlValue.Items.Insert(0, "Select Value");
            ddlValue.SelectedIndex = 0;

            Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()";
            ddlCriteria.SelectedValue.ToString();
            Session["ErrorPosition"] = "Before Session[table]";
            string strSql = "";
            ddlCriteria.SelectedValue.ToString();
            string strTableName = ddlCriteria.SelectedValue.ToString();
            // Control ids are compared in upper case, so the stored id's casing does not matter
            // here, unlike the exact comparisons in btnGo_Click.
            if (strTableName.ToUpper() == "CUSTOMERCLASS")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerClass as Name,CustomerClassId as id from PCUSTOMER ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (strTableName.ToUpper() == "CUSTOMERCLASS2")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerClass2 as Name,CustomerClass2Id as id from PCUSTOMER ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (strTableName.ToUpper() == "CUSTOMERGROUP")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT CUSTOMERGROUP AS NAME, CUSTOMERGROUPID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (strTableName.ToUpper() == "LICENCETYPE")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct licencetype as Name,licencetypeid as id from PCUSTOMER ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (strTableName.ToUpper() == "OCTROIZONE")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT OCTROIZONE AS NAME, OCTROIZONEID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (strTableName.ToUpper() == "BRANCH")
            {
                // Branches are limited to customers in areas under any area mapped to the
                // logged-in user: AreaParentList rows whose AreaParentId contains a mapped
                // UserAreaId, matched with LIKE.
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct Branch as Name,BranchId as id from PCUSTOMER where areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlText((string)Session["LoginId"]) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (strTableName.ToUpper() == "CUSTOMERSEGMENT")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT CUSTOMERSEGMENT AS NAME, CUSTOMERSEGMENTID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (strTableName.ToUpper() == "CUSTOMERSUBSEGMENT")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT CUSTOMERSUBSEGMENT AS NAME, CUSTOMERSUBSEGMENTID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (strTableName.ToUpper() == "CREATIONDATE")
            {
                DataSet dscreationdate = new DataSet();
                // Creation dates come only from customers returned by fnGetCustomersOnly for the
                // session user. The same DataSet is stored in Session["CurrentDateDS"].
                dscreationdate = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CreationDate  as Name,CreationDate as id from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + SqlText(Session["UserId"].ToString()) + "') ) order by CreationDate");
                Session["CurrentDateDS"] = dscreationdate;
                ddlValue.DataSource = dscreationdate.Tables[0];
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            
           
            // Binds again with whichever data source the matching branch set above; when no branch
            // matched, no source was set in this handler.
            ddlValue.DataTextField = "Name";
            ddlValue.DataValueField = "Id";
            ddlValue.DataBind();

             
            // The default distributor filter gets a blank first entry, so an empty value can be
            // picked.
            if (ddlCriteria.SelectedValue.ToString() == "DEFAULTDISTRIBUTOR")
            {
                ddlValue.Items.Insert(0, " ");
            }
        }
        catch (Exception oe)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", oe.ToString());
        }
    }
    /// <summary>
    /// Adds the chosen filter and value to lstCriteria and to the session criteria table. A pair
    /// that is already listed is skipped.
    /// </summary>
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            dataTable = new DataTable();
            // The session table is the one changed; the fresh DataTable created on the line above
            // is replaced at once.
            dataTable = (DataTable)Session["grpList"];

            // The list text is 'Filter:  Value', with a colon and two spaces, as in 'Branch:
            // North'. btnGo_Click later splits it at the first colon, and btnRemoveCriteria_Click
            // finds the row by it.
            if ((lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null))
            {
                // The pair is added only when neither selected text equals the placeholder string
                // compared here. A null SelectedItem, as with an empty value list, throws and is
                // logged by the catch.
                if ((ddlCriteria.SelectedItem.Text != "Select Criteria") && (ddlValue.SelectedItem.Text != "Select Value"))
                {
                    lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);

                    DataRow newRow = dataTable.NewRow();
                    // GroupID holds the control id that btnGo_Click groups on; id holds the value
                    // that goes into the IN list.
                    newRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                    newRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                    newRow["id"] = ddlValue.SelectedValue.ToString();
                    dataTable.Rows.Add(newRow);
                    Session["grpList"] = dataTable;
                }
            }
        }
        catch (Exception oe)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", oe.ToString());
        }
    }
    /// <summary>
    /// Removes the selected pair from both the session table and the list box. Nothing happens
    /// without a selection.
    /// </summary>
    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        if (lstCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];

            // Find works on the Name key, which holds the same text as the list item.
            DataRow fndRow = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);

            if (fndRow != null)
            {
                dataTable.Rows.Remove(fndRow);
                Session["grpList"] = dataTable;
            }

            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }
    }

    /// <summary>
    /// Exports the cached report to a file under ManualExcelsheet and opens it in a new browser
    /// window. An xlsx setting with IsExcel true uses Excel automation. Otherwise
    /// Export_Master_Excel's output is written, and resaved through Excel when IsExcel is set.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in RetailMasterListingReport.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";

        bool IsExcel = false; string strPath = string.Empty; string strExcelPath = string.Empty; string strData = string.Empty; string strFilePath = string.Empty; string strUrl = string.Empty; string strFileExtension = string.Empty;
        try
        {
            #region Generic Excel Sheet
            // CompName starts null in each request, and concatenating null gives an empty string,
            // so the heading is built from scratch: the salesman choice or session user name, then
            // the distributor, area and firm parts, each preceded by ', '.
            if (ddUser.SelectedIndex > 0)
                CompName = CompName + " " + lblUser.Text + " " + ddUser.SelectedItem.ToString();
            else
                CompName = CompName + Session["UserName"];
            if (ddDistributor.SelectedIndex > 0)
                CompName = CompName + ", " + lblDistributor.Text + " " + ddDistributor.SelectedItem.ToString();
            if (txtAreaID.Text != "")
                CompName = CompName + ", " + MyLnkButton.Text + " " + txtAreaName.Text;
            if (ddlFirmList.SelectedIndex > 0)
                CompName = CompName + ", " + lblFirmName.Text + " " + ddlFirmList.SelectedItem.ToString();

            Export objExport = new Export();

            // The file's base name is the session user name, then '_RetailMasterListing_', then
            // the current time as four-digit year, abbreviated month name, day, 12-hour hour,
            // minutes and seconds.
            strPath = Session["UserName"] + "_RetailMasterListing_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

            strExcelPath = strPath + ".xls";
            // Session["IsExcel"] must be set. ToString on a missing value throws
            // NullReferenceException, which the OdbcException handler below does not catch.
            IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            string strTemplateFilename = "RetailMasterListing";
            // A FileExtension setting replaces the default .xls extension; 'xlsx' gives name.xlsx.
            strFileExtension = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
            if (!string.IsNullOrEmpty(strFileExtension))
            {
                strExcelPath = strPath + "." + strFileExtension;
            }
            string strBttmLine = "";
            strData = "";
            string strManexcelPath;

            strManexcelPath = Server.MapPath("~/ManualExcelsheet");
            strFilePath = System.IO.Path.Combine(strManexcelPath, strExcelPath);

            // Any earlier file with the same name is deleted because the text path below appends
            // to the file.
            if (System.IO.File.Exists(strFilePath))
            {
                System.IO.File.Delete(strFilePath);
            }

            // Relative URL of the same file, opened by the browser script.
            strUrl = "ManualExcelsheet/" + strExcelPath;

            objExport.WriteToLog(" Test.aspx.cs :btnExcel_Click()", "strFileExtension value should be xls or xlsx  ---- "+strFileExtension);
            objExport.WriteToLog("Info - RetailMasterListingReport.aspx.cs :btnExcel_Click()", "Value of IsExcel = " + IsExcel);
            // The automation path is taken only for an xlsx extension with IsExcel true. It reads
            // the heading and criteria from Session["CompName"] and Session["criteriaClause"], not
            // from the CompName built above.
            if (!string.IsNullOrEmpty(strFileExtension) && strFileExtension.ToLower() == "xlsx" && IsExcel != false)
            {
                GenerateExcelUsingExcelObject((DataSet)Session["IndentReport"], strFilePath, strUrl, (string)Session["CompName"], strTemplateFilename, "", "", (string)Session["criteriaClause"], true, true, string.Empty);
            }
            else
            {
                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                strData = objExport.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strTemplateFilename, CompName, "", "", (DataSet)Session["IndentReport"], true, true);
                // AppendText creates the file when it is absent, which it is after the delete
                // above.
                System.IO.StreamWriter sw = System.IO.File.AppendText(strFilePath);
                sw.WriteLine(strData);
                sw.Close();
                // With IsExcel set, Excel opens the written file and saves it back in workbook
                // format under the same name.
                if (IsExcel)
                {
                    SaveAsExcel(strFilePath);
                    objExport.WriteToLog("Info - RetailMasterListingReport.aspx.cs :btnExcel_Click()", "After Save as excel -" + strFilePath);
                }

                string strscript = "<script language=JavaScript>window.open('" + strUrl + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The script is registered once under the key 'clientScript'; a second
                // registration in the same request is skipped.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strscript);
                }
            }
            #endregion
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnExcel_Click()", oe.ToString());
        }
    }
    /// <summary>
    /// Opens the file at strFilePath in Excel and saves it over itself as an xlWorkbookNormal
    /// workbook. It then closes Excel and releases its COM objects.
    /// </summary>
    public void SaveAsExcel(String strFilePath)
    {
        Excel.Application exapp = null;
        Excel.Workbook exbook = null;
        try
        {
            exapp = new Excel.ApplicationClass();
            exapp.SheetsInNewWorkbook = 1;
            exbook = exapp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            // Alerts are turned off so saving over the existing file does not wait on a prompt on
            // the server.
            exapp.DisplayAlerts = false;
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            exbook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", " After Excel Saving");
            exapp.DisplayAlerts = true;
            exbook.Close(true, strFilePath, Type.Missing);
            exapp.Workbooks.Close();
            exapp.Quit();
            // COM references are released explicitly so the Excel process can exit after Quit.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook); System.Runtime.InteropServices.Marshal.ReleaseComObject(exapp);
            exapp = null;
        }
        catch (Exception e)
        {
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + e.StackTrace.ToString());
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + e.Message.ToString());
            // On failure, Excel is quit if it was started, and errors from Quit are ignored.
            // releaseObject swallows its own errors, so a null exbook left by a failed Open does
            // not raise a further exception.
            if (exapp != null)
            {
                try { exapp.Quit(); } catch (Exception) { }
                releaseObject(exbook);
                releaseObject(exapp);
            }
        }
    }

    /// <summary>
    /// Sends the cached report as a downloadable .txt attachment built by Export_To_Text.
    /// </summary>
    protected void btnText_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in RetailMasterListingReport.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            Export objExport = new Export();
            Response.Clear();
            // The name uses the session user id, not the user name used by the Excel export, with
            // the same timestamp format.
            Response.AddHeader("content-disposition", "attachment;filename=" + Session["UserId"] + "_RetailMasterListing_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt");

            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            Session["ErrorPosition"] = "Before Export_To_Text()";
            string strData = "";

            strData = objExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], "Retail Master Listing", "", "", "", (DataSet)Session["IndentReport"], true, true);
            Response.Write(strData);
            // Response.End stops the page here so only the text is sent. In ASP.NET it does this
            // by throwing ThreadAbortException, which the OdbcException handler does not catch.
            Response.End();
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnText_Click()", oe.ToString());
        }
    }
    /// <summary>
    /// Rebinds the grid from Session["IndentReport"], because the ds field is empty on a paging
    /// postback.
    /// </summary>
    void BindGrid()
    {
        dgRetailMaster.DataSource = (DataSet)Session["IndentReport"];
        dgRetailMaster.DataBind();
    }

    #region Web Form Designer generated code
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // Event handlers for the three navigators are attached by InitializeComponent before
        // base.OnInit runs.
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(dgLeftNav_Command);
        dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(dgCenterNav_Command);
        dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(dgRightNav_Command);
    }
    #endregion
    /// <summary>
    /// Shows or hides the left, centre and right navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal; dgLeftNav.Visible = bVal; dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// Moves the grid to the page in CommandArgument, which must hold a boxed int, then records
    /// paging figures in session. Pages is the page count times the rows on the shown page: 3 pages
    /// with 20 rows shown gives 60, but 15 when the last page holds 5.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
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
    /// Same steps as dgLeftNav_Command, for the centre navigator.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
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
    /// Same steps as dgLeftNav_Command, for the right navigator.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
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
    /// Opens AddFavouriteReport.aspx in a popup for this report, with control id 506 and an empty
    /// selection. The user's session selection entry is cleared first.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        string strControlId = "506";
        string strSQLQuery = "";
        string value = "";

        strSQLQuery = "";

        value = "WISE: CRITERIA:";

        Session["strSql"] = "";
        Session["selection" + Session["UserId"]] = "";

        // The selection is wrapped in single quotes, so an empty query is passed as ''.
        string URLString = "AddFavouriteReport.aspx?ControlId=" + strControlId + "&RptTitle=Retail Master Listing&selection='" + strSQLQuery + "'&ReportHead=" + value + "&ID=" + Session["UserId"];

        string script = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");" + "mywin.location.href=\"" + URLString + "\";mywin.focus();</script>";
        // Response.Write puts the script ahead of the page markup. The script first opens a blank
        // window and then points it at the URL.
        Response.Write(script);
    }

    /// <summary>
    /// Fills the salesman, distributor, firm and creation date dropdowns and adds a placeholder to
    /// each. It reads lblUser and lblDistributor, so Page_Load sets those first.
    /// </summary>
    private void fillCombo()
    {
        // One batch: drop the temp table if it is left over, create it, fill it with the user
        // codes returned by prGetUserChildrenOnly for the login, select the matching type '2'
        // users by name, then drop it again.
        string strSQLCombo = "IF OBJECT_ID('tempdb..#UserIdsOfRML') IS NOT NULL \r\n                             Drop TABLE #UserIdsOfRML\r\n                          \r\n                            CREATE TABLE #UserIdsOfRML\r\n                            (\r\n                               UserCode varchar(15)\r\n                            ) ";
        strSQLCombo = strSQLCombo + " Insert into #UserIdsOfRML exec prGetUserChildrenOnly '" + SqlText(strLoginId) + "' ";
        strSQLCombo = strSQLCombo + "select USERMASTER.NAME, USERMASTER.ID from usermaster,#UserIdsOfRML where type='2' And usermaster.id = #UserIdsOfRML.UserCode order by USERMASTER.NAME ";
        strSQLCombo = strSQLCombo + "IF OBJECT_ID('tempdb..#UserIdsOfRML') IS NOT NULL \r\n                             Drop TABLE #UserIdsOfRML ";

        ddUser.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strSQLCombo);
        ddUser.DataTextField = "NAME";
        ddUser.DataValueField = "ID";
        ddUser.DataBind();
        // The placeholder drops the last two characters of the label, so a label 'Area :' would
        // give 'Select Area'. A label shorter than two characters throws.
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

        DataSet dscreationdate = new DataSet();
        // Creation dates are taken from customers returned by fnGetCustomersOnly for the session
        // user and kept in Session["CurrentDateDS"] for btnReset_Click.
        dscreationdate = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CreationDate  as Name from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + SqlText(Session["UserId"].ToString()) + "') ) order by CreationDate");
        Session["CurrentDateDS"] = dscreationdate;
        ddlCreationDate.DataSource = dscreationdate.Tables[0];
        ddlCreationDate.DataTextField = "Name";
        // Text and value are both the date, so btnGo_Click passes the displayed date as the
        // argument.
        ddlCreationDate.DataValueField = "Name";
        ddlCreationDate.DataBind();
        ddlCreationDate.Items.Insert(0, "Select Create Date");

    }

    /// <summary>
    /// Runs prRetailMasterListing. It builds a comma-separated argument list from the dropdowns and
    /// dates, an IN-clause string from the session criteria and a readable filter description, then
    /// renames result columns and binds the grid.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strSessionData = "";
        string strFilter = "";
        Session["PgIndex"] = 0;

        try
        {
            // Clearing the grid first means a failed run leaves it empty rather than showing old
            // rows.
            dgRetailMaster.DataSource = null;
            dgRetailMaster.DataBind();

            // Argument order is user, distributor, area, firm, three date values, then the
            // super-user flag, status and the IN-clause string. The user argument falls back to
            // the login id; the others fall back to ''.
            if (ddUser.SelectedIndex > 0)
            {
                strSessionData = strSessionData + "'" + SqlText(ddUser.SelectedValue.ToString()) + "', ";
                // strFilter is only the readable text saved with the recent report entry.
                strFilter = strFilter + "USER:" + ddUser.SelectedItem.ToString() + ", ";
            }
            else
            {
                strSessionData = strSessionData + "'" + SqlText(strLoginId) + "', ";
            }
            if (ddDistributor.SelectedIndex > 0)
            {
                strSessionData = strSessionData + "'" + SqlText(ddDistributor.SelectedValue.ToString()) + "', ";
                strFilter = strFilter + "DISTRIBUTOR:" + ddDistributor.SelectedItem.ToString() + ", ";
            }
            else
                strSessionData = strSessionData + "'', ";

            if (txtAreaID.Text != "")
            {
                strSessionData = strSessionData + "'" + SqlText(txtAreaID.Text) + "', ";
                strFilter = strFilter + "AREA:" + txtAreaName.Text + ", ";
            }
            else
                strSessionData = strSessionData + "'', ";

            DataRow[] foundRows = null;
            string strSqlQry = string.Empty;
            string strId = string.Empty;
            string strIds = string.Empty;
            string strCriteria = string.Empty;
            string strBranchID = string.Empty;
            string strBranchIds = string.Empty;
            string strCustomerGroupID = string.Empty;
            string strCustomerGroupIds = string.Empty;
            string strCustomerClassID = string.Empty;
            string strCustomerClassIds = string.Empty;
            string strLicenceID = string.Empty;
            string strLicenceIds = string.Empty;
            string strCustomerSegmentID = string.Empty;
            string strCustomerSegmentIds = string.Empty;
            string strCustomerSubSegmentID = string.Empty;
            string strCustomerSubSegmentIds = string.Empty;
            string strCustomerClass2ID = string.Empty;
            string strCustomerClass2Ids = string.Empty;
            string strOctroiZoneID = string.Empty;
            string strOctroiZoneIds = string.Empty;
            string strTemp = string.Empty;
            string strAnd = string.Empty;
            int i = 0;
            // fndRows2 keeps every criteria row, while dataTable is narrowed to the distinct
            // GroupID values sorted ascending, one per filter group.
            DataTable fndRows2 = (DataTable)Session["grpList"];
            dataTable = (DataTable)Session["grpList"];
            if (dataTable != null)
            {
                dataTable = dataTable.DefaultView.ToTable(true, "GroupID");
                foundRows = dataTable.Select(null, "GroupID ASC");
            }

            // Session["grpList"] must exist; when it is missing, foundRows stays null and this
            // line throws into the generic catch. With no criteria, GetUpperBound returns -1 and
            // the loop is skipped.
            for (i = 0; i <= foundRows.GetUpperBound(0); i++)
            {
                Session["ErrorPosition"] = "Before BRANCH";
                // Each group block below matches one GroupID exactly and case-sensitively.
                // GroupIDs other than the eight handled, such as CREATIONDATE, add nothing to the
                // query.
                if (foundRows[i][0].ToString() == "BRANCH")
                {
                    strBranchIds = "";
                    // Rows of the group are taken in Name order, so the IN list follows the
                    // display text order.
                    DataRow[] foundRows2 = fndRows2.Select("GroupID = 'BRANCH'", "Name ASC");
                    for (int j = 0; j <= foundRows2.GetUpperBound(0); j++)
                    {
                        strId = foundRows2[j][1].ToString();
                        // strId is the filter caption before the first colon. btnAddCriteria_Click
                        // always puts a colon in Name, so IndexOf does not return -1 here.
                        strId = strId.Substring(0, strId.IndexOf(":") );

                        // Each id goes in double quotes, with inner double quotes doubled,
                        // followed by ', '.
                        strBranchIds = strBranchIds + "\"" + SqlQuotedText(foundRows2[j][2].ToString()) + "\", ";

                        int iiStr = strBranchID.IndexOf("BRANCH");
                        if (iiStr != 0)
                            strBranchID = strBranchID + "\"" + foundRows2[j][0].ToString() + "\", ";

                        // strCriteria gets the full 'Filter:  Value' text unless it already starts
                        // with 'Filter: ', in which case it gets just the value part. 'Branch:
                        // North' then 'Branch:  South' give 'Branch:  North,  South, '.
                        int iStr = strCriteria.IndexOf(strId + ": ");

                        if (iStr != 0)
                            strCriteria = strCriteria + foundRows2[j][1].ToString() + ", ";
                        else
                            strCriteria = strCriteria + foundRows2[j][1].ToString().Replace(strId + ": ", "") + ", ";
                    }
                    // The trailing ', ' is cut, so ids B1 and B2 give: and PCustomer.BRANCHID in
                    // ("B1", "B2").
                    strAnd = strAnd + " and PCustomer.BRANCHID in (" + strBranchIds.Substring(0, strBranchIds.ToString().Length - 2) + ")";

                }

                // The remaining blocks repeat the branch steps for their own group; only the
                // column named in the IN clause differs.
                Session["ErrorPosition"] = "Before CUSTOMERGROUP";
                if (foundRows[i][0].ToString() == "CUSTOMERGROUP")
                {
                    strCustomerGroupIds = "";
                    DataRow[] foundRows2 = fndRows2.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");
                    for (int j = 0; j <= foundRows2.GetUpperBound(0); j++)
                    {
                        strId = foundRows2[j][1].ToString();
                        strId = strId.Substring(0, strId.IndexOf(":") );

                        strCustomerGroupIds = strCustomerGroupIds + "\"" + SqlQuotedText(foundRows2[j][2].ToString()) + "\", ";

                        int iiStr = strCustomerGroupID.IndexOf("CUSTOMERGROUP");
                        if (iiStr != 0)
                            strCustomerGroupID = strCustomerGroupID + "\"" + foundRows2[j][0].ToString() + "\", ";

                        int iStr = strCriteria.IndexOf(strId + ": ");

                        if (iStr != 0)
                            strCriteria = strCriteria + foundRows2[j][1].ToString() + ", ";
                        else
                            strCriteria = strCriteria + foundRows2[j][1].ToString().Replace(strId + ": ", "") + ", ";
                    }
                    strAnd = strAnd + " and PCustomer.CUSTOMERGROUPID in (" + strCustomerGroupIds.Substring(0, strCustomerGroupIds.ToString().Length - 2) + ")";
                }

                Session["ErrorPosition"] = "Before LICENCETYPE";
                if (foundRows[i][0].ToString() == "LICENCETYPE")
                {
                    strLicenceIds = "";
                    DataRow[] foundRows2 = fndRows2.Select("GroupID = 'LICENCETYPE'", "Name ASC");
                    for (int j = 0; j <= foundRows2.GetUpperBound(0); j++)
                    {
                        strId = foundRows2[j][1].ToString();
                        strId = strId.Substring(0, strId.IndexOf(":"));
                                
                        strLicenceIds = strLicenceIds + "\"" + SqlQuotedText(foundRows2[j][2].ToString()) + "\", ";
                        int iiStr = strLicenceID.IndexOf("LICENCETYPE");
                        if (iiStr != 0)
                            strLicenceID = strLicenceID + "\"" + foundRows2[j][0].ToString() + "\", ";

                        int iStr = strCriteria.IndexOf(strId + ": ");

                        if (iStr != 0)
                            strCriteria = strCriteria + foundRows2[j][1].ToString() + ", ";
                        else
                            strCriteria = strCriteria + foundRows2[j][1].ToString().Replace(strId + ": ", "") + ", ";
                    }
                    strAnd = strAnd + " and PCustomer.LICENCETYPEID in (" + strLicenceIds.Substring(0, strLicenceIds.ToString().Length - 2) + ")";
                }

                Session["ErrorPosition"] = "Before CUSTOMERCLASS";
                if (foundRows[i][0].ToString() == "CUSTOMERCLASS")
                {
                    strCustomerClassIds = "";
                    DataRow[] foundRows2 = fndRows2.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");
                    for (int j = 0; j <= foundRows2.GetUpperBound(0); j++)
                    {
                        strId = foundRows2[j][1].ToString();
                        strId = strId.Substring(0, strId.IndexOf(":"));
                       
                        strCustomerClassIds = strCustomerClassIds + "\"" + SqlQuotedText(foundRows2[j][2].ToString()) + "\", ";

                        int iiStr = strCustomerClassID.IndexOf("CUSTOMERCLASS");
                        if (iiStr != 0)
                            strCustomerClassID = strCustomerClassID + "\"" + foundRows2[j][0].ToString() + "\", ";

                        int iStr = strCriteria.IndexOf(strId + ": ");

                        if (iStr != 0)
                            strCriteria = strCriteria + foundRows2[j][1].ToString() + ", ";
                        else
                            strCriteria = strCriteria + foundRows2[j][1].ToString().Replace(strId + ": ", "") + ", ";
                    }
                    strAnd = strAnd + " and PCustomer.CUSTOMERCLASSID in (" + strCustomerClassIds.Substring(0, strCustomerClassIds.ToString().Length - 2) + ")";
                }

                Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
                if (foundRows[i][0].ToString() == "CUSTOMERSEGMENT")
                {
                    strCustomerSegmentIds = "";
                    DataRow[] foundRows2 = fndRows2.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC");
                    for (int j = 0; j <= foundRows2.GetUpperBound(0); j++)
                    {
                        strId = foundRows2[j][1].ToString();
                        strId = strId.Substring(0, strId.IndexOf(":"));

                        strCustomerSegmentIds = strCustomerSegmentIds + "\"" + SqlQuotedText(foundRows2[j][2].ToString()) + "\", ";

                        int iiStr = strCustomerSegmentID.IndexOf("CUSTOMERSEGMENT");
                        if (iiStr != 0)
                            strCustomerSegmentID = strCustomerSegmentID + "\"" + foundRows2[j][0].ToString() + "\", ";

                        int iStr = strCriteria.IndexOf(strId + ": ");

                        if (iStr != 0)
                            strCriteria = strCriteria + foundRows2[j][1].ToString() + ", ";
                        else
                            strCriteria = strCriteria + foundRows2[j][1].ToString().Replace(strId + ": ", "") + ", ";
                    }
                    strAnd = strAnd + " and PCustomer.CUSTOMERSEGMENTID in (" + strCustomerSegmentIds.Substring(0, strCustomerSegmentIds.ToString().Length - 2) + ")";
                }

                Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
                if (foundRows[i][0].ToString() == "CUSTOMERSUBSEGMENT")
                {
                    strCustomerSubSegmentIds = "";
                    DataRow[] foundRows2 = fndRows2.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC");
                    for (int j = 0; j <= foundRows2.GetUpperBound(0); j++)
                    {
                        strId = foundRows2[j][1].ToString();
                        strId = strId.Substring(0, strId.IndexOf(":"));
                    
                        strCustomerSubSegmentIds = strCustomerSubSegmentIds + "\"" + SqlQuotedText(foundRows2[j][2].ToString()) + "\", ";

                        int iiStr = strCustomerSubSegmentID.IndexOf("CUSTOMERSUBSEGMENT");
                        if (iiStr != 0)
                            strCustomerSubSegmentID = strCustomerSubSegmentID + "\"" + foundRows2[j][0].ToString() + "\", ";

                        int iStr = strCriteria.IndexOf(strId + ": ");

                        if (iStr != 0)
                            strCriteria = strCriteria + foundRows2[j][1].ToString() + ", ";
                        else
                            strCriteria = strCriteria + foundRows2[j][1].ToString().Replace(strId + ": ", "") + ", ";
                    }
                    strAnd = strAnd + " and PCustomer.CUSTOMERSUBSEGMENTID in (" + strCustomerSubSegmentIds.Substring(0, strCustomerSubSegmentIds.ToString().Length - 2) + ")";
                }

                Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
                if (foundRows[i][0].ToString() == "CUSTOMERCLASS2")
                {
                    strCustomerClass2Ids = "";
                    DataRow[] foundRows2 = fndRows2.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");
                    for (int j = 0; j <= foundRows2.GetUpperBound(0); j++)
                    {
                        strId = foundRows2[j][1].ToString();
                        strId = strId.Substring(0, strId.IndexOf(":") );
                     
                        strCustomerClass2Ids = strCustomerClass2Ids + "\"" + SqlQuotedText(foundRows2[j][2].ToString()) + "\", ";

                        int iiStr = strCustomerClass2ID.IndexOf("CUSTOMERCLASS2");
                        if (iiStr != 0)
                            strCustomerClass2ID = strCustomerClass2ID + "\"" + foundRows2[j][0].ToString() + "\", ";

                        int iStr = strCriteria.IndexOf(strId + ": ");

                        if (iStr != 0)
                            strCriteria = strCriteria + foundRows2[j][1].ToString() + ", ";
                        else
                            strCriteria = strCriteria + foundRows2[j][1].ToString().Replace(strId + ": ", "") + ", ";
                    }
                    strAnd = strAnd + " and PCustomer.CUSTOMERCLASS2ID in (" + strCustomerClass2Ids.Substring(0, strCustomerClass2Ids.ToString().Length - 2) + ")";
                }

                Session["ErrorPosition"] = "Before OCTROIZONE";
                if (foundRows[i][0].ToString() == "OCTROIZONE")
                {
                    strOctroiZoneIds = "";
                    DataRow[] foundRows2 = fndRows2.Select("GroupID = 'OCTROIZONE'", "Name ASC");
                    for (int j = 0; j <= foundRows2.GetUpperBound(0); j++)
                    {
                        strId = foundRows2[j][1].ToString();
                        strId = strId.Substring(0, strId.IndexOf(":")	);
                       
                        strOctroiZoneIds = strOctroiZoneIds + "\"" + SqlQuotedText(foundRows2[j][2].ToString()) + "\", ";

                        int iiStr = strOctroiZoneID.IndexOf("OCTROIZONE");
                        if (iiStr != 0)
                            strOctroiZoneID = strOctroiZoneID + "\"" + foundRows2[j][0].ToString() + "\", ";

                        int iStr = strCriteria.IndexOf(strId + ": ");

                        if (iStr != 0)
                            strCriteria = strCriteria + foundRows2[j][1].ToString() + ", ";
                        else
                            strCriteria = strCriteria + foundRows2[j][1].ToString().Replace(strId + ": ", "") + ", ";
                    }
                    strAnd = strAnd + " and PCustomer.OCTROIZONEID in (" + strOctroiZoneIds.Substring(0, strOctroiZoneIds.ToString().Length - 2) + ")";
                }
            }

            // Firm is appended after the criteria loop but still lands fourth in the argument
            // list, since the loop only builds strAnd and strCriteria.
            if (ddlFirmList.SelectedIndex > 0)
            {
                strSessionData = strSessionData + "'" + SqlText(ddlFirmList.SelectedValue.ToString()) + "', ";
                strFilter = strFilter + "FIRM:" + ddlFirmList.SelectedItem.ToString() + ", ";
            }
            else
                strSessionData = strSessionData + "'', ";

            // The last three arguments are creation date, from date and to date. A chosen creation
            // date wins over typed dates unless ChkAllDates is checked; with it checked, the typed
            // range is sent and the creation date is ''. User L1 with no other input gives 'L1',
            // '', '', '',  ''  ,'' ,'' .
            if (!String.IsNullOrEmpty(txtFromDt.Text) && !String.IsNullOrEmpty(txtToDt.Text))
            {
                if (ChkAllDates.Checked == true)
                {
                    strSessionData = strSessionData + "'',";
                    strSessionData = strSessionData + "'" + SqlText(txtFromDt.Text) + "' ,";
                    strSessionData = strSessionData + "'" + SqlText(txtToDt.Text) + "' ";
                    strFilter = strFilter + "FromDate:" + txtFromDt.Text + ", ";
                    strFilter = strFilter + "ToDate:" + txtToDt.Text + ", ";
                }
                else
                {
                    if (ddlCreationDate.SelectedIndex > 0)
                    {
                        strSessionData = strSessionData + "'" + SqlText(ddlCreationDate.SelectedValue.ToString()) + "' ,";
                        strSessionData = strSessionData + " '' ,'' ";
                        strFilter = strFilter + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                    }
                    else
                    {
                        strSessionData = strSessionData + "'',";
                        strSessionData = strSessionData + "'" + SqlText(txtFromDt.Text) + "' ,";
                        strSessionData = strSessionData + "'" + SqlText(txtToDt.Text) + "' ";
                        strFilter = strFilter + "FromDate:" + txtFromDt.Text + ", ";
                        strFilter = strFilter + "ToDate:" + txtToDt.Text + ", ";
                    }

                }
            }
            else if (String.IsNullOrEmpty(txtFromDt.Text) && String.IsNullOrEmpty(txtToDt.Text))
            {
                // Neither date typed: the creation date is sent only when one is chosen and
                // ChkAllDates is clear; otherwise all three are ''.
                if (ddlCreationDate.SelectedIndex > 0)
                {
                    if (ChkAllDates.Checked == false)
                    {
                        strSessionData = strSessionData + "'" + SqlText(ddlCreationDate.SelectedValue.ToString()) + "', ";
                        strSessionData = strSessionData + "'' ,'' ";
                        strFilter = strFilter + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                    }
                    else
                    {
                        strSessionData = strSessionData + " ''  ,'' ,'' ";
                    }
                }
                else
                {
                    strSessionData = strSessionData + " ''  ,'' ,'' ";
                }

            }
            else if (!String.IsNullOrEmpty(txtFromDt.Text) && String.IsNullOrEmpty(txtToDt.Text))
            {

                // Only a from date: it is sent as the second of the three unless a creation date
                // is chosen with ChkAllDates clear.
                if (ddlCreationDate.SelectedIndex > 0)
                {
                    if (ChkAllDates.Checked == false)
                    {
                        strSessionData = strSessionData + "'" + SqlText(ddlCreationDate.SelectedValue.ToString()) + "', ";
                        strSessionData = strSessionData + "'' ,''";
                        strFilter = strFilter + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                    }
                    else
                    {

                        strSessionData = strSessionData + " '' ,";
                        strSessionData = strSessionData + "'" + SqlText(txtFromDt.Text) + "' ,";
                        strSessionData = strSessionData + " '' ";
                        strFilter = strFilter + "FromDate:" + txtFromDt.Text + ", ";
                    }

                }
                else
                {
                    strSessionData = strSessionData + " '' ,";
                    strSessionData = strSessionData + "'" + SqlText(txtFromDt.Text) + "',";
                    strSessionData = strSessionData + " '' ";

                    strFilter = strFilter + "FromDate:" + txtFromDt.Text + ", ";
                }
            }


            else if (String.IsNullOrEmpty(txtFromDt.Text) && !String.IsNullOrEmpty(txtToDt.Text))
            {
                // Only a to date: it is sent as the third of the three, under the same
                // creation-date rule.
                if (ddlCreationDate.SelectedIndex > 0)
                {
                    if (ChkAllDates.Checked == false)
                    {
                        strSessionData = strSessionData + "'" + SqlText(ddlCreationDate.SelectedValue.ToString()) + "',";
                        strSessionData = strSessionData + " '' ,''";
                        strFilter = strFilter + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                    }
                    else
                    {
                        strSessionData = strSessionData + " '' , '',";
                        strSessionData = strSessionData + "'" + SqlText(txtToDt.Text) + "' ";
                        strFilter = strFilter + "ToDate:" + txtToDt.Text + ", ";
                    }
                }
                else
                {
                    strSessionData = strSessionData + " '' , '',";
                    strSessionData = strSessionData + "'" + SqlText(txtToDt.Text) + "' ";
                    strFilter = strFilter + "ToDate:" + txtToDt.Text + ", ";
                }

            }
            else
            {
                strSessionData = strSessionData + "''";
            }
            conn.ConnectionString = strConn;
            // A timeout of 0, here and on the command below, means waiting without limit for the
            // procedure.
            conn.ConnectionTimeout = 0;
            conn.Open();
            OdbcDataAdapter adap = new OdbcDataAdapter();
            // Replay from Page_Load: the saved argument text is used as is, without the
            // super-user, status and IN-clause arguments appended below, and no recent entry is
            // recorded.
            if (RecentReportParameter != "")
            {
               adap = new OdbcDataAdapter("EXEC prRetailMasterListing " + RecentReportParameter, conn);
            }
            else
            {
                lblRecentCriteria.Text = "";
                Session["ProcedureName"] = "prRetailMasterListing";

                string strValue = string.Empty;

                if (!string.IsNullOrEmpty((string)Session["SubMenu"]))
                {
                    strValue = Session["SubMenu"].ToString();
                }

                // Records this run as a recent report, with the procedure name plus '_' plus the
                // sub menu, the argument text and the filter text.
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + strValue, strSessionData, strFilter, "");
                  // chkSuperUser.Checked is written as 'True' or 'False'. strAnd passes through
                  // SqlText because it becomes one single-quoted argument; its double-quoted ids
                  // were already escaped by SqlQuotedText.
                  string strSql = "EXEC prRetailMasterListing " + strSessionData + ",'" + chkSuperUser.Checked + "','" + SqlText(ddlStatus.SelectedValue) + "','" + SqlText(strAnd) + "'";
                  adap = new OdbcDataAdapter(strSql, conn);
            }
            adap.SelectCommand.CommandTimeout = 0;
            adap.Fill(ds);
            // ds.Tables[0] must exist; a procedure returning no result set throws here into the
            // generic catch.
            if (ds.Tables[0].Rows.Count > 0)
            {
                Colno = ds.Tables[0].Columns.Count;
                // nv maps each original column name to its index, stored as text, for the renaming
                // loop.
                NameValueCollection nv = new NameValueCollection();
                int iik = -1;
                for (i = 0; i < Colno; i++)
                {
                    nv.Add(ds.Tables[0].Columns[i].ColumnName.ToString(), i.ToString());
                }

                for (i = 0; i < Colno; i++)
                {
                    cname = ds.Tables[0].Columns[i].ColumnName.ToString();
                    // A '_zz' suffix added earlier in this loop is stripped so that column is
                    // still looked up by its own control id.
                    if (cname.EndsWith("_zz"))
                        cname = cname.Substring(0, cname.Length - 3);
                    OdbcCommand cmdcn = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", conn);
                    cmdcn.Parameters.AddWithValue("@controlid", cname);
                    // ODBC uses the positional ? marker, so the parameter's name does not matter.
                    // A null result means the column keeps its name.
                    string cn = (string)cmdcn.ExecuteScalar();
                    if (cn != null)
                    {
                        // If another column already has the display name, it gets '_zz' so the
                        // rename below does not create a duplicate column name. nv.Get returns
                        // null when there is no such column, and Convert.ToInt32 turns that into
                        // 0. Columns Name, BRCODE, Branch with BRCODE mapped to 'Branch' end as
                        // Name, Branch, Branch_zz when Branch has no mapping of its own.
                        iik = Convert.ToInt32(nv.Get(cn));
                        if (iik > 0)
                            ds.Tables[0].Columns[iik].ColumnName = ds.Tables[0].Columns[iik].ColumnName + "_zz";
                        nv.Remove(cname);
                        ds.Tables[0].Columns[i].ColumnName = cn;
                    }
                }
                // AcceptChanges marks the renamed table as unchanged before it is cached.
                ds.Tables[0].AcceptChanges();
                // Cached for paging and the exports, which all read this entry.
                Session["IndentReport"] = ds;
                dgRetailMaster.DataSource = ds;
                dgRetailMaster.DataBind();
                // Navigators appear only when the bound grid has items on its current page.
                if (dgRetailMaster.Items.Count != 0)
                    navigatorSetting(true);
                else
                    navigatorSetting(false);

                btnExcel.Enabled = true;
            }
            else
            {
                // An empty result only shows a message; Session["IndentReport"] is not replaced.
                this.lblErrorMsg.Visible = true;
                this.lblErrorMsg.Text = "Record not found.";
                this.lblErrorMsg.ForeColor = Color.Green;
                exp.WriteToLog("Data not return from procedure", null);
            }
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnGo_Click()", oe.ToString());
        }
        catch (Exception oe)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnGo_Click()", oe.ToString());
        }
        finally
        {
            // Closed only when it was opened, since an exception may come before Open.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Clears the area, firm and salesman choices, the date inputs and the grid, and hides the
    /// navigators.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtAreaName.Text = "";
        txtAreaID.Text = "";
        ddlFirmList.SelectedIndex = -1;
        ddUser.SelectedIndex = -1;


        // The creation date list is emptied by binding null and then given the DataSet that
        // fillCombo cached in Session["CurrentDateDS"] as its source.
        ddlCreationDate.DataSource = null;
        ddlCreationDate.DataBind();

        ddlCreationDate.DataSource = (DataSet)Session["CurrentDateDS"];
        ddlCreationDate.SelectedIndex = 0;
      
        txtFromDt.Text = "";
        txtToDt.Text = "";
        ChkAllDates.Checked = false;

        dgRetailMaster.DataSource = null;
        dgRetailMaster.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// Narrows the creation date list to dates on or after the from date, and also on or before the
    /// to date when one is typed. Both bounds are inclusive and are compared in SQL against the
    /// typed text.
    /// </summary>
    protected void txtFromDt_TextChanged(object sender, EventArgs e)
    {
        string strSql = "";
        // Binding null first empties the list before the new query's rows are bound.
        ddlCreationDate.DataSource = null;
        ddlCreationDate.DataBind();
        if (!String.IsNullOrEmpty(txtToDt.Text))
        {
            strSql = "select tbl.CreationDate as Name from ( select distinct CreationDate  from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('"+SqlText(Session["UserId"].ToString())+"') ) ) as tbl  where tbl.CreationDate >='" + SqlText(txtFromDt.Text) + "' AND tbl.CreationDate <='" + SqlText(txtToDt.Text) + "'  ";
        }
        else
            strSql = "select tbl.CreationDate as Name from ( select distinct CreationDate  from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + SqlText(Session["UserId"].ToString()) + "') )) as tbl  where tbl.CreationDate >='" + SqlText(txtFromDt.Text) + "' ";

        ddlCreationDate.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        ddlCreationDate.DataTextField = "Name";
        ddlCreationDate.DataValueField = "Name";
        ddlCreationDate.DataBind();
        // The placeholder goes back at index 0, so SelectedIndex > 0 in btnGo_Click still means a
        // date was chosen.
        ddlCreationDate.Items.Insert(0, "Select Create Date");
    }

    /// <summary>
    /// Mirror of txtFromDt_TextChanged: dates on or before the to date, and also on or after the
    /// from date when one is typed.
    /// </summary>
    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {
        string strSql = "";
        ddlCreationDate.DataSource = null;
        ddlCreationDate.DataBind();
        if (!String.IsNullOrEmpty(txtFromDt.Text))
        {
            strSql = "select tbl.CreationDate as Name from ( select distinct CreationDate  from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + SqlText(Session["UserId"].ToString()) + "') )) as tbl where tbl.CreationDate >='" + SqlText(txtFromDt.Text) + "' AND tbl.CreationDate <='" + SqlText(txtToDt.Text) + "'  ";
        }
        else
            strSql = "select tbl.CreationDate as Name from ( select distinct CreationDate  from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + SqlText(Session["UserId"].ToString()) + "') ) ) as tbl  where tbl.CreationDate <='" + SqlText(txtToDt.Text) + "' ";

        ddlCreationDate.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        ddlCreationDate.DataTextField = "Name";
        ddlCreationDate.DataValueField = "Name";
        ddlCreationDate.DataBind();
        ddlCreationDate.Items.Insert(0, "Select Create Date");
    }
    #region GenerateExcelUsingExcelObject
    /// <summary>
    /// Builds the export workbook through Excel automation. Title lines go in column A, column
    /// headings in row 4 and data from row 5; the workbook is then saved at filePath, and fileName
    /// is opened in a new browser window.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        double dbl;

        // Only the first table of the DataSet is exported.
        DataTable dt = ds.Tables[0];
        exp.WriteToLog("", "Dataset to Datatable");

        // create a workbook
        Excel.Application excel = null;
        Excel.Workbook worKbooK = null;
        Excel.Worksheet worKsheeT = null;
        object missValue = System.Reflection.Missing.Value;

        excel = new Excel.ApplicationClass();
        // SheetsInNewWorkbook is set first so the added workbook holds a single sheet, which
        // Worksheets[1] then picks.
        excel.SheetsInNewWorkbook = 1;
        worKbooK = excel.Workbooks.Add(missValue);
        //Get a Instance of the WorkSheet
        worKsheeT = (Excel.Worksheet)worKbooK.Worksheets[1];

        string filePath1 = filePath;

        // An older file at the target path is deleted before the workbook is saved there in the
        // finally block.
        if (System.IO.File.Exists(filePath1))
        {
            System.IO.File.Delete(filePath1);
        }

        string url = fileName;

        try
        {
            int i = 0;
            int j;
            int cnt = 0;
            int k = 0;
            string value = "";

            object misValue = System.Reflection.Missing.Value;
            // Six title lines: company name, report title, generation time, Control, WC and
            // Criteria. The array built from them has one spare row.
            string[] str1 = new string[] { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
            var myValues = new string[str1.Length + 1, 1];
            // The data array is one row larger than the table; the range written below has the
            // same height, so the extra row becomes blank cells.
            object[,] myValues1 = new object[dt.Rows.Count + 1, dt.Columns.Count];
            var myValues2 = new string[1, dt.Columns.Count];

            int x = 0;
            int y = 0;
            for (int s = 0; s < str1.Length; s++)
            {
                String item = str1[s];
                myValues[x, y] = item;
                x++;
            }

            foreach (DataRow r in dt.Rows)
            {


                cnt = 0;
                j = 0;
                k++;
                foreach (DataColumn cl in dt.Columns)
                {

                    if (k == 2)
                    {
                        myValues2[0, cnt] = dt.Columns[cnt].ColumnName;
                        cnt++;
                    }
                    value = r[cl].ToString();
                    // Values that parse as double go in as numbers so Excel treats them as
                    // numeric. Text containing '.' is rounded to three places, so '12.34567' gives
                    // 12.346, and '42' gives 42. Everything else is trimmed text.
                    if (!string.IsNullOrEmpty(value) && Double.TryParse(value, out dbl))
                    {
                        if (value.Contains("."))
                        {
                            myValues1[i, j] = Math.Round(Convert.ToDouble(value, System.Globalization.CultureInfo.CurrentCulture), 3);
                        }
                        else
                        {
                            myValues1[i, j] = Convert.ToDouble(value);
                        }
                    }
                    else
                    {
                        myValues1[i, j] = value.Trim();
                    }
                    j++;
                }


                i++;

            }
            // Writing whole arrays to ranges sets many cells in one COM call. Rows 1 to 6 of
            // column A take the title lines in black, with rows 1 and 2 bold.
            worKsheeT.get_Range("A1", worKsheeT.get_Range(worKsheeT.Cells[1, 1], worKsheeT.Cells[6, 1])).Value2 = myValues;

            worKsheeT.get_Range("A1", worKsheeT.get_Range(worKsheeT.Cells[1, 1], worKsheeT.Cells[6, 1])).Font.Color = ColorTranslator.ToOle(Color.Black);
            worKsheeT.get_Range("A1", worKsheeT.get_Range(worKsheeT.Cells[1, 1], worKsheeT.Cells[2, 1])).Font.Bold = true;
            // Row 4 holds the column headings, bold on a light cyan fill.
            worKsheeT.get_Range(worKsheeT.Cells[4, 1], worKsheeT.Cells[4, dt.Columns.Count]).Value2 = myValues2;
            worKsheeT.get_Range(worKsheeT.Cells[4, 1], worKsheeT.Cells[4, dt.Columns.Count]).Font.Bold = true;
            worKsheeT.get_Range(worKsheeT.Cells[4, 1], worKsheeT.Cells[4, dt.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.LightCyan);
            // Data starts at row 5 and spans Rows.Count + 1 rows, matching the array's height.
            worKsheeT.get_Range(worKsheeT.Cells[5, 1], worKsheeT.Cells[dt.Rows.Count + 5, dt.Columns.Count]).Value2 = myValues1;
            string script = "<script language=JavaScript>window.open('" + url + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
            exp.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // Whether or not filling succeeded, the workbook is saved and closed at filePath1,
            // Excel is quit and the COM objects are released.
            worKbooK.Close(true, filePath1, Type.Missing);

            excel.Workbooks.Close();
            excel.Quit();

            releaseObject(excel);
            releaseObject(worKbooK);
            releaseObject(worKsheeT);


        }
    }
    #endregion
    /// <summary>
    /// Releases a COM object and forces a garbage collection. Any exception, such as one from a
    /// null argument, is swallowed.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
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
