/*
 * Produces a retail master listing by running the stored procedure prRetailMasterListing over
 * ODBC. Its arguments come from drop-downs, an area id, date boxes and a criteria table kept in
 * Session["grpList"]. On first load the page fills the filter lists and creates the empty criteria
 * table; add and remove buttons then edit that table and the matching list box, and btnGo_Click
 * reads it. btnGo_Click stores the result DataSet in Session["IndentReport"], and paging, text
 * export and Excel export all read from there, so a report must be run before any of them. A
 * "DisplayRecent" query string replays a stored parameter string through btnGo_Click.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;

public partial class RetailMasterListingReport : System.Web.UI.Page
{
    /// <summary>
    /// Filled by btnGo_Click's adapter and then placed in Session["IndentReport"]; a new page
    /// object is built for each request, so it starts empty every time.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Criteria choices loaded on first load; the same table is also kept in Session["dtCra"].
    /// </summary>
    DataTable dtCr = new DataTable();
    /// <summary>
    /// Logger used by every catch block in the page.
    /// </summary>
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Shared connection: btnGo_Click opens it and closes it in its finally block, and Page_Load
    /// closes it in its own finally block.
    /// </summary>
    private OdbcConnection conn = new OdbcConnection();
    /// <summary>
    /// Scratch values used only by the navigator handlers to compute Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    String strConn;
    String CompName;
    String strAreaId;
    String strLoginId;
    /// <summary>
    /// Non-empty only while Page_Load replays a recent report; while it holds text, btnGo_Click
    /// passes it verbatim to the procedure instead of building arguments from the controls.
    /// </summary>
    string RecentReportParameter = "";
    /// <summary>
    /// Working copy of the session criteria table; btnGo_Click replaces it with a distinct list of
    /// GroupID values.
    /// </summary>
    DataTable dataTable = new DataTable();
    string cname;
    /// <summary>
    /// Column count of the first result table, used to rename its columns.
    /// </summary>
    int Colno;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The button is disabled in the browser to block a second submit. Because a disabled
        // button does not post itself, the postback call is appended so the click still reaches
        // the server.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());
        
       
        // The area name is display-only; txtAreaID carries the id that actually goes into the
        // query.
        txtAreaName.Attributes.Add("readonly", "readonly");
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        Int32 numberOfRecordsPerPage;
        // Convert.ToInt32 turns a missing (null) session value into 0, which falls into the branch
        // that turns paging off.
        numberOfRecordsPerPage = System.Convert.ToInt32(Session["RowCount"]);
        if (numberOfRecordsPerPage > 0)
        {
            dgRetailMaster.AllowPaging = true;
            dgRetailMaster.PageSize = numberOfRecordsPerPage;
        }
        else
        {
            dgRetailMaster.AllowPaging = false;
        }
        // Runs only on the first request; on later postbacks this block is skipped, which keeps
        // the criteria table in session from being replaced by an empty one.
        if (!Page.IsPostBack)
        {
            dataTable.Columns.Add("GroupId", typeof(System.String));
            dataTable.Columns.Add("Name", typeof(System.String));
            dataTable.Columns.Add("ID", typeof(System.String));
            DataColumn[] dcl = new System.Data.DataColumn[1];
            dcl[0] = dataTable.Columns["Name"];
            // Name, the "Criteria:  Value" display text, is the key. btnRemoveCriteria_Click looks
            // rows up by the list box text through this key, and adding a second row with the same
            // Name would raise a constraint error.
            dataTable.PrimaryKey = dcl;
            Session["grpList"] = dataTable;
            MyLnkButton.Text = objGen.getLabelName("AREA");
            lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
            lblUser.Text = objGen.getLabelName("SALESMAN");
            navigatorSetting(false);
            Session["ErrorLocation"] = "Error in RetailMasterListingReport.aspx.cs :Page_Load()";
            try
            {
                conn.ConnectionString = strConn;
                // Only criteria marked applicable to customers are listed; Area is left out
                // because it has its own picker.
                string sSQL = "select ControlName,ControlId from reportcontrolmaster,GROUPAPPLICABILITY where ControlId=GroupId and Applicable = 'Customer' and GroupId != 'Area'";
                DataSet D1 = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", sSQL);
                dtCr = D1.Tables["Criteria"];
                Session["dtCra"] = dtCr;
                ddlCriteria.DataSource = dtCr;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "ControlId";
                ddlCriteria.DataBind();
                // Index 0 holds a placeholder, so a SelectedIndex above 0 means a real choice was
                // made.
                ddlCriteria.Items.Insert(0, "Select Filter");
                ddlValue.Items.Insert(0, "Select Value");
                fillCombo();
            }
            catch (OdbcException odbcEx)
            {
                // Only OdbcException is caught here; any other failure while filling the lists
                // propagates out of Page_Load.
                exp.WriteToLog("RetailMasterListingReport.aspx.cs :Page_Load()", odbcEx.ToString());
            }
            finally
            {
                conn.Close();
            }
            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The record key is the part after the last underscore in the query value; for
                    // example, "abc_15" passes "15".
                    OdbcDataReader drRR = objGen.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last row's criteria and parameter win.
                    while (drRR.Read())
                    {
                        lblRecentCriteria.Text = drRR["criteria"].ToString();
                        RecentReportParameter = drRR["parameter"].ToString();
                    }
                    drRR.Close();
                    // Called directly while RecentReportParameter holds the stored text, so
                    // btnGo_Click executes that text and does not record a new recent-report
                    // entry.
                    btnGo_Click(sender, e);
                }
                // Cleared after the replay so that nothing else in this request sees the stored
                // parameter.
                RecentReportParameter = "";
            }
        }
    }

    protected void ddlCriteria_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        try
        {
            // The value list is emptied first so values from the previously chosen criteria never
            // remain.
            ddlValue.Items.Clear();
            ddlValue.Items.Insert(0, "Select Value");
            ddlValue.SelectedIndex = 0;
            Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()";
            string sMaster = ddlCriteria.SelectedValue.ToString();
            Session["ErrorPosition"] = "Before Session[table]";
            string sTableName = ddlCriteria.SelectedValue.ToString();
            // Each recognised criteria id selects a query that returns distinct Name and id pairs
            // from PCUSTOMER for that attribute.
            if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CUSTOMERCLASS")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerClass as Name,CustomerClassId as id from PCUSTOMER ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CUSTOMERCLASS2")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerClass2 as Name,CustomerClass2Id as id from PCUSTOMER ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CUSTOMERGROUP")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT CUSTOMERGROUP AS NAME, CUSTOMERGROUPID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "LICENCETYPE")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select distinct licencetype as Name,licencetypeid as id from PCUSTOMER ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "OCTROIZONE")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT OCTROIZONE AS NAME, OCTROIZONEID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "BRANCH")
            {
                // Branches are limited to areas whose AreaParentList entry contains one of the
                // logged-in user's mapped area ids, using a LIKE substring match.
                ddlValue.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select distinct Branch as Name,BranchId as id from PCUSTOMER where areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CUSTOMERSEGMENT")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT CUSTOMERSEGMENT AS NAME, CUSTOMERSEGMENTID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CUSTOMERSUBSEGMENT")
            {
                ddlValue.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT CUSTOMERSUBSEGMENT AS NAME, CUSTOMERSUBSEGMENTID AS ID FROM PCustomer ORDER BY NAME");
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            else if (ddlCriteria.SelectedValue.ToString().ToUpper() == "CREATIONDATE")
            {
                DataSet ds3 = new DataSet();
                // Creation dates use the date itself as both text and value, limited to customers
                // returned by fnGetCustomersOnly for the current user.
                ds3 = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CreationDate  as Name,CreationDate as id from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + Session["UserId"].ToString() + "') ) order by CreationDate");
                // Kept in session because btnReset_Click reads this dataset back.
                Session["CurrentDateDS"] = ds3;
                ddlValue.DataSource = ds3.Tables[0];
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "id";
                ddlValue.DataBind();
            }
            // Binds again with value field "Id"; column lookups in a DataSet ignore case, so this
            // matches the "id" and "ID" columns of the queries above.
            ddlValue.DataTextField = "Name";
            ddlValue.DataValueField = "Id";
            ddlValue.DataBind();

            // An exact, case-sensitive match, unlike the upper-cased comparisons above; it puts a
            // blank entry first for this criteria.
            if (ddlCriteria.SelectedValue.ToString() == "DEFAULTDISTRIBUTOR")
            {
                ddlValue.Items.Insert(0, " ");
            }
        }
        catch (Exception sysEx)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", sysEx.ToString());
        }
    }

    protected void btnAddCriteria_Click(object sender, System.EventArgs e)
    {
        try
        {
            dataTable = new DataTable();
            dataTable = (DataTable)Session["grpList"];

            // The display text "Criteria:  Value" (two spaces after the colon) is used both as the
            // list item and as the table key. A pair already in the list is skipped, and so is a
            // placeholder value.
            if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null && ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value")
            {
                lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);
                DataRow dataRow = dataTable.NewRow();
                // Column order is GroupId (criteria id, e.g. BRANCH), Name (display text) and ID
                // (selected value id); btnGo_Click reads these by position as 0, 1 and 2.
                dataRow[0] = ddlCriteria.SelectedValue.ToString();
                dataRow[1] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                dataRow[2] = ddlValue.SelectedValue.ToString();
                dataTable.Rows.Add(dataRow);
                // Written back so the next postback sees the added row.
                Session["grpList"] = dataTable;
            }
        }
        catch (System.Exception excpt)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", excpt.ToString());
        }
    }


    protected void btnRemoveCriteria_Click(object sender, System.EventArgs e)
    {
        // Without a selected item there is nothing to remove.
        if (lstCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];
            // Rows.Find searches the Name primary key with the exact list text, which keeps the
            // table row and the list item in step.
            System.Data.DataRow rowRemove = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
            if (rowRemove != null)
            {
                dataTable.Rows.Remove(rowRemove);
                Session["grpList"] = dataTable;
            }
            // The list item is removed even when no table row matched.
            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }
    }

    protected void btnExcel_Click(object sender, System.EventArgs e)
    {

        Session["ErrorLocation"] = "Error in RetailMasterListingReport.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            // Builds a caption from each filter that is set: the user, or the session user name
            // when none is picked, then distributor, area and firm, each as ", label value". Index
            // 0 is the placeholder, so it is skipped.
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
            Export excel = new Export();
            // The name is the user name, the report name and a timestamp in "yyyyMMMddhhmmss"
            // format, where hh is the 12-hour clock.
            string filename = Session["UserName"] + "_RetailMasterListing_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string excelRowCount = string.Empty;
            string filepath = string.Empty;

            filepath = Server.MapPath(filename);
            // Any file already at that path is removed before the workbook is written.
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }

            System.IO.StringWriter sw = new System.IO.StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);


            // Uses the dataset left by the last btnGo_Click. If no report has been run, the
            // session value is null and the failure is not an OdbcException, so this catch does
            // not handle it.
            GenerateExcelUsingExcelObject((DataSet)Session["IndentReport"], filename, "");

        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("DistStatus.aspx.cs :btnExcel_Click()", odbcEx.ToString());
        }

    }

    public void SaveAsExcel(String strFilePath)
    {
        try
        {
            // Opens an existing file in Excel and saves it back under the same path in the
            // xlWorkbookNormal format.
            Excel.Application xlApp = new Excel.Application();
            xlApp.SheetsInNewWorkbook = 1;
            Excel.Workbook xlWorkBook = xlApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            // Alerts are turned off so that the overwrite prompt for the same path does not block
            // the save.
            xlApp.DisplayAlerts = false;
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            xlWorkBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", " After Excel Saving");
            xlApp.DisplayAlerts = true;
            xlWorkBook.Close(true, strFilePath, Type.Missing);
            xlApp.Workbooks.Close();
            xlApp.Quit();

            // Releasing the runtime callable wrappers lets the Excel process exit once it has
            // quit.
            Marshal.ReleaseComObject(xlWorkBook);
            Marshal.ReleaseComObject(xlApp);
            xlApp = null;

        }
        catch (Exception ex)
        {
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            exp.WriteToLog(" RetailMasterListingReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
    }

    protected void btnText_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in RetailMasterListingReport.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            Export Ex = new Export();
            Response.Clear();
            // The attachment header makes the browser download the text as a file, named from the
            // session UserId and a timestamp.
            Response.AddHeader("content-disposition", "attachment;filename=" + (string)Session["UserId"] + "_RetailMasterListing_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            Session["ErrorPosition"] = "Before Export_To_Text()";

            string Str = "";
            // The text is built from the same session dataset that the grid and the Excel export
            // use.
            Str = Ex.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], "Retail Master Listing", "", "", "", (DataSet)Session["IndentReport"], true, true);
            Response.Write(Str);
            // Response.End stops the page so that no page markup follows the text; it does this by
            // throwing ThreadAbortException, which this catch does not intercept.
            Response.End();
        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnText_Click()", odbcEx.ToString());
        }
    }

    private void BindGrid()
    {
        // Binds from session so that changing page does not run the procedure again.
        this.dgRetailMaster.DataSource = (DataSet)Session["IndentReport"];
        this.dgRetailMaster.DataBind();
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);

    }
    #endregion


    private void navigatorSetting(bool bVal)
    {
        // The three navigator controls are always shown or hidden together.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int, or this cast throws.
        dgRetailMaster.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        //-------------- For Page Setting -------------
        Session["PgIndex"] = dgRetailMaster.CurrentPageIndex;
        // These session values record the current paging state for other code.
        Session["PgCount"] = dgRetailMaster.PageCount;
        Session["OldDataSet"] = dgRetailMaster.Items.Count;
        PageCount = System.Convert.ToInt32(Session["PgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        // The page count multiplied by the rows on the current page. For example, 5 pages showing
        // 20 rows gives 100, but if the current page is the last one with 7 rows the result is 35.
        Session["Pages"] = PageCount * Oldds;
        //-------------- For Page Setting -------------
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same paging steps as dgLeftNav_Command, for the centre navigator.
        dgRetailMaster.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        //-------------- For Page Setting -------------
        Session["PgIndex"] = dgRetailMaster.CurrentPageIndex;
        Session["PgCount"] = dgRetailMaster.PageCount;
        Session["OldDataSet"] = dgRetailMaster.Items.Count;
        PageCount = System.Convert.ToInt32(Session["PgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
        //-------------- For Page Setting -------------
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // Same paging steps as dgLeftNav_Command, for the right navigator.
        dgRetailMaster.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        //-------------- For Page Setting -------------
        Session["PgIndex"] = dgRetailMaster.CurrentPageIndex;
        Session["PgCount"] = dgRetailMaster.PageCount;
        Session["OldDataSet"] = dgRetailMaster.Items.Count;
        PageCount = System.Convert.ToInt32(Session["PgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
        //-------------- For Page Setting -------------
    }

    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {

        // Fixed control id for this report, passed to the favourites page.
        string strControlId = "506";
        string tsSql = "";
        string dsHead = "";
        tsSql = "";
        dsHead = "WISE: CRITERIA:";
        Session["strSql"] = "";
        // The per-user selection entry is keyed as "selection" followed by the UserId.
        Session["selection" + (string)Session["UserId"]] = "";
        // Builds a script that opens a blank popup and then points it at AddFavouriteReport.aspx,
        // passing the control id, title, an empty selection, the heading and the UserId in the
        // query string.
        string strScript = "<Script language=javascript>" +
            "mywin=window.open(\"" +
            "\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");" +
            "mywin.location.href=\"" +
            "AddFavouriteReport.aspx?ControlId=" + strControlId + "&RptTitle=Retail Master Listing&selection='" + tsSql + "'&ReportHead=" + dsHead + "&ID=" + (string)Session["UserId"] +
            "\";" +
            "mywin.focus();" +
            "</script>";
        // Written straight into the response, so the script is emitted before the page's normal
        // markup.
        Response.Write(strScript);
    }

    void fillCombo()
    {
        // Users of TYPE '2' among the children that fnGetUserChildren returns for the logged-in
        // user.
        ddUser.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT USERMASTER.NAME, USERMASTER.ID FROM USERMASTER WHERE USERMASTER.TYPE='2' AND USERMASTER.ID IN (SELECT USERCODE FROM fnGetUserChildren('" + strLoginId + "'))  order by Name");
        ddUser.DataTextField = "Name";
        ddUser.DataValueField = "id";
        ddUser.DataBind();
        // The placeholder is "Select " plus the label without its last two characters; for
        // example, a label "Salesman :" gives "Select Salesman". A label shorter than two
        // characters would make Substring throw.
        ddUser.Items.Insert(0, "Select " + lblUser.Text.Substring(0, lblUser.Text.Length - 2));
        ddDistributor.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTRIBUTOR AS NAME, DISTRIBUTORID AS ID FROM PDistributor ORDER BY DISTRIBUTOR");
        ddDistributor.DataTextField = "Name";
        ddDistributor.DataValueField = "id";
        ddDistributor.DataBind();
        ddDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
        ddlFirmList.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select distinct Name,id from GroupFirmMaster ORDER BY NAME");
        ddlFirmList.DataTextField = "Name";
        ddlFirmList.DataValueField = "id";
        ddlFirmList.DataBind();
        ddlFirmList.Items.Insert(0, "Select " + lblFirmName.Text.Substring(0, lblFirmName.Text.Length - 2));
        DataSet ds3 = new DataSet();
        // Creation dates for the current user's customers; this list has only a Name column, which
        // serves as both text and value.
        ds3 = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CreationDate  as Name from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + Session["UserId"].ToString() + "') ) order by CreationDate");
        // Saved for btnReset_Click, which reads this dataset back.
        Session["CurrentDateDS"] = ds3;
        ddlCreationDate.DataSource = ds3.Tables[0];
        ddlCreationDate.DataTextField = "Name";
        ddlCreationDate.DataValueField = "Name";
        ddlCreationDate.DataBind();
        ddlCreationDate.Items.Insert(0, "Select Create Date");
    }

    protected void btnGo_Click(object sender, System.EventArgs e)
    {
        string pUser = "";
        string pParameter = "";
        // A new run always starts on the first grid page.
        Session["PgIndex"] = 0;
        try
        {
            // The grid is cleared first, so a failed or empty run leaves it empty.
            dgRetailMaster.DataSource = null;
            dgRetailMaster.DataBind();
            
            // pUser collects the procedure's positional arguments, each quoted with embedded
            // single quotes doubled. An unset filter still adds '' so later arguments keep their
            // positions; for user, the login id is used instead.
            if (ddUser.SelectedIndex > 0)
            {
                pUser = pUser + "'" + ddUser.SelectedValue.ToString().Replace("'", "''") + "', ";
                // pParameter is a readable summary of the chosen filters, stored with the
                // recent-report entry.
                pParameter = pParameter + "USER:" + ddUser.SelectedItem.ToString() + ", ";
            }
            else { pUser = pUser + "'" + strLoginId + "', "; }
            if (ddDistributor.SelectedIndex > 0)
            {
                pUser = pUser + "'" + ddDistributor.SelectedValue.ToString().Replace("'", "''") + "', ";
                pParameter = pParameter + "DISTRIBUTOR:" + ddDistributor.SelectedItem.ToString() + ", ";
            }
            else { pUser = pUser + "'', "; }
            // The area id comes from txtAreaID, while the summary shows the name from txtAreaName.
            if (txtAreaID.Text != "")
            {
                pUser = pUser + "'" + txtAreaID.Text.Replace("'", "''") + "', ";
                pParameter = pParameter + "AREA:" + txtAreaName.Text + ", ";
            }
            else { pUser = pUser + "'', "; }
            DataRow[] dRow = null;
            string tmpStr = string.Empty;
            string tsUser = string.Empty;
            string tsCust = string.Empty;
            string tsBranch = string.Empty;
            string tsCustClass2 = string.Empty;
            string tsCustClass = string.Empty;
            string tsCustSegment = string.Empty;
            string tsCustSubSegment = string.Empty;
            string tsLicencetype = string.Empty;

            string tsOctroiZone = string.Empty;

            string tsSql = "";
            string pFilter = "";
            System.Int32 i;
            System.Int32 j;
            System.Int32 k;




            // dtTemp keeps every criteria row; dataTable is replaced by a distinct GroupID list so
            // that each criteria group is handled once.
            DataTable dtTemp = (DataTable)Session["grpList"];
            dataTable = (DataTable)Session["grpList"];
            if (dataTable != null)
            {
                this.dataTable = dataTable.DefaultView.ToTable(true, "GroupID");
                // If the session table is missing, dRow stays null and the loop below throws; the
                // general catch then logs it.
                dRow = dataTable.Select(null, "GroupID ASC");
            }


            // Each pass handles one criteria group; only the block whose id matches does any work.
            for (i = 0; i <= dRow.GetUpperBound(0); i++)
            {
                Session["ErrorPosition"] = "Before BRANCH";
                if (dRow[i][0].ToString() == "BRANCH")
                {
                    // tsBranch is reused as the IN-list buffer for every group and is reset at the
                    // start of each block.
                    tsBranch = "";
                    DataRow[] drTemp = dtTemp.Select("GroupID = 'BRANCH'", "Name ASC");
                    for (k = 0; k <= drTemp.GetUpperBound(0); k++)
                    {
                        tmpStr = drTemp[k][1].ToString();
                        // The text before the first colon is the criteria label; every Name added
                        // through btnAddCriteria_Click contains a colon.
                        tmpStr = tmpStr.Substring(0, tmpStr.IndexOf(":"));
                        // Each selected value id is wrapped in double quotes, with inner double
                        // quotes doubled.
                        tsBranch = tsBranch + "\"" + drTemp[k][2].ToString().Replace("\"", "\"\"") + "\", ";
                        j = pFilter.IndexOf("BRANCH");
                        if (j != 0)
                        {
                            pFilter = pFilter + "\"" + drTemp[k][0].ToString() + "\", ";
                        }
                        // The first entry keeps its full "Label:  Value" text. Later entries find
                        // "Label: " at position 0 and drop it; for example, "Branch:  North" then
                        // becomes " North".
                        j = tsCust.IndexOf(tmpStr + ": ");
                        if (j != 0)
                        {
                            tsCust = tsCust + drTemp[k][1].ToString() + ", ";
                        }
                        else
                        {
                            tsCust = tsCust + drTemp[k][1].ToString().Replace(tmpStr + ": ", "") + ", ";
                        }
                    }
                    // The trailing ", " is cut off before the list is closed. For example, ids 7
                    // and 9 give " and PCustomer.BRANCHID in ("7", "9")".
                    tsSql = tsSql + " and PCustomer.BRANCHID in (" + tsBranch.Substring(0, tsBranch.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before CUSTOMERGROUP";
                // Same pattern for customer groups; the readable text goes into tsUser, which the
                // octroi zone block also uses.
                if (dRow[i][0].ToString() == "CUSTOMERGROUP")
                {
                    tsBranch = "";
                    DataRow[] drTemp = dtTemp.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");
                    for (k = 0; k <= drTemp.GetUpperBound(0); k++)
                    {
                        tmpStr = drTemp[k][1].ToString();
                        tmpStr = tmpStr.Substring(0, tmpStr.IndexOf(":"));
                        tsBranch = tsBranch + "\"" + drTemp[k][2].ToString().Replace("\"", "\"\"") + "\", ";
                        j = pFilter.IndexOf("CUSTOMERGROUP");
                        if (j != 0)
                        {
                            pFilter = pFilter + "\"" + drTemp[k][0].ToString() + "\", ";
                        }
                        j = tsUser.IndexOf(tmpStr + ": ");
                        if (j != 0)
                        {
                            tsUser = tsUser + drTemp[k][1].ToString() + ", ";
                        }
                        else
                        {
                            tsUser = tsUser + drTemp[k][1].ToString().Replace(tmpStr + ": ", "") + ", ";
                        }
                    }
                    // Adds the IN filter on PCustomer.CUSTOMERGROUPID.
                    tsSql = tsSql + " and PCustomer.CUSTOMERGROUPID in (" + tsBranch.Substring(0, tsBranch.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before LICENCETYPE";
                // Same pattern for licence types, filtering on LICENCETYPEID.
                if (dRow[i][0].ToString() == "LICENCETYPE")
                {
                    tsBranch = "";
                    DataRow[] drTemp = dtTemp.Select("GroupID = 'LICENCETYPE'", "Name ASC");
                    for (k = 0; k <= drTemp.GetUpperBound(0); k++)
                    {
                        tmpStr = drTemp[k][1].ToString();
                        tmpStr = tmpStr.Substring(0, tmpStr.IndexOf(":"));
                        tsBranch = tsBranch + "\"" + drTemp[k][2].ToString().Replace("\"", "\"\"") + "\", ";
                        j = pFilter.IndexOf("LICENCETYPE");
                        if (j != 0)
                        {
                            pFilter = pFilter + "\"" + drTemp[k][0].ToString() + "\", ";
                        }
                        j = tsLicencetype.IndexOf(tmpStr + ": ");
                        if (j != 0)
                        {
                            tsLicencetype = tsLicencetype + drTemp[k][1].ToString() + ", ";
                        }
                        else
                        {
                            tsLicencetype = tsLicencetype + drTemp[k][1].ToString().Replace(tmpStr + ": ", "") + ", ";
                        }
                    }
                    tsSql = tsSql + " and PCustomer.LICENCETYPEID in (" + tsBranch.Substring(0, tsBranch.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before CUSTOMERCLASS";
                // Same pattern for customer class; tsCustClass is shared with the CUSTOMERCLASS2
                // block.
                if (dRow[i][0].ToString() == "CUSTOMERCLASS")
                {
                    tsBranch = "";
                    DataRow[] drTemp = dtTemp.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");
                    for (k = 0; k <= drTemp.GetUpperBound(0); k++)
                    {
                        tmpStr = drTemp[k][1].ToString();
                        tmpStr = tmpStr.Substring(0, tmpStr.IndexOf(":"));
                        tsBranch = tsBranch + "\"" + drTemp[k][2].ToString().Replace("\"", "\"\"") + "\", ";
                        j = pFilter.IndexOf("CUSTOMERCLASS");
                        if (j != 0)
                        {
                            pFilter = pFilter + "\"" + drTemp[k][0].ToString() + "\", ";
                        }
                        j = tsCustClass.IndexOf(tmpStr + ": ");
                        if (j != 0)
                        {
                            tsCustClass = tsCustClass + drTemp[k][1].ToString() + ", ";
                        }
                        else
                        {
                            tsCustClass = tsCustClass + drTemp[k][1].ToString().Replace(tmpStr + ": ", "") + ", ";
                        }
                    }
                    tsSql = tsSql + " and PCustomer.CUSTOMERCLASSID in (" + tsBranch.Substring(0, tsBranch.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
                // Same pattern for customer segments, filtering on CUSTOMERSEGMENTID.
                if (dRow[i][0].ToString() == "CUSTOMERSEGMENT")
                {
                    tsBranch = "";
                    DataRow[] drTemp = dtTemp.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC");
                    for (k = 0; k <= drTemp.GetUpperBound(0); k++)
                    {
                        tmpStr = drTemp[k][1].ToString();
                        tmpStr = tmpStr.Substring(0, tmpStr.IndexOf(":"));
                        tsBranch = tsBranch + "\"" + drTemp[k][2].ToString().Replace("\"", "\"\"") + "\", ";
                        j = pFilter.IndexOf("CUSTOMERSEGMENT");
                        if (j != 0)
                        {
                            pFilter = pFilter + "\"" + drTemp[k][0].ToString() + "\", ";
                        }
                        j = tsCustSegment.IndexOf(tmpStr + ": ");
                        if (j != 0)
                        {
                            tsCustSegment = tsCustSegment + drTemp[k][1].ToString() + ", ";
                        }
                        else
                        {
                            tsCustSegment = tsCustSegment + drTemp[k][1].ToString().Replace(tmpStr + ": ", "") + ", ";
                        }
                    }
                    tsSql = tsSql + " and PCustomer.CUSTOMERSEGMENTID in (" + tsBranch.Substring(0, tsBranch.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
                // Same pattern for customer sub-segments, filtering on CUSTOMERSUBSEGMENTID.
                if (dRow[i][0].ToString() == "CUSTOMERSUBSEGMENT")
                {
                    tsBranch = "";
                    DataRow[] drTemp = dtTemp.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC");
                    for (k = 0; k <= drTemp.GetUpperBound(0); k++)
                    {
                        tmpStr = drTemp[k][1].ToString();
                        tmpStr = tmpStr.Substring(0, tmpStr.IndexOf(":"));
                        tsBranch = tsBranch + "\"" + drTemp[k][2].ToString().Replace("\"", "\"\"") + "\", ";
                        j = pFilter.IndexOf("CUSTOMERSUBSEGMENT");
                        if (j != 0)
                        {
                            pFilter = pFilter + "\"" + drTemp[k][0].ToString() + "\", ";
                        }
                        j = tsCustSubSegment.IndexOf(tmpStr + ": ");
                        if (j != 0)
                        {
                            tsCustSubSegment = tsCustSubSegment + drTemp[k][1].ToString() + ", ";
                        }
                        else
                        {
                            tsCustSubSegment = tsCustSubSegment + drTemp[k][1].ToString().Replace(tmpStr + ": ", "") + ", ";
                        }
                    }
                    tsSql = tsSql + " and PCustomer.CUSTOMERSUBSEGMENTID in (" + tsBranch.Substring(0, tsBranch.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
                // Same pattern for the second customer class, filtering on CUSTOMERCLASS2ID.
                if (dRow[i][0].ToString() == "CUSTOMERCLASS2")
                {
                    tsBranch = "";
                    DataRow[] drTemp = dtTemp.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");
                    for (k = 0; k <= drTemp.GetUpperBound(0); k++)
                    {
                        tmpStr = drTemp[k][1].ToString();
                        tmpStr = tmpStr.Substring(0, tmpStr.IndexOf(":"));
                        tsBranch = tsBranch + "\"" + drTemp[k][2].ToString().Replace("\"", "\"\"") + "\", ";
                        j = pFilter.IndexOf("CUSTOMERCLASS2");
                        if (j != 0)
                        {
                            pFilter = pFilter + "\"" + drTemp[k][0].ToString() + "\", ";
                        }
                        j = tsCustClass.IndexOf(tmpStr + ": ");
                        if (j != 0)
                        {
                            tsCustClass = tsCustClass + drTemp[k][1].ToString() + ", ";
                        }
                        else
                        {
                            tsCustClass = tsCustClass + drTemp[k][1].ToString().Replace(tmpStr + ": ", "") + ", ";
                        }
                    }
                    tsSql = tsSql + " and PCustomer.CUSTOMERCLASS2ID in (" + tsBranch.Substring(0, tsBranch.ToString().Length - 2) + ")";
                }
                Session["ErrorPosition"] = "Before OCTROIZONE";
                // Same pattern for octroi zones, filtering on OCTROIZONEID.
                if (dRow[i][0].ToString() == "OCTROIZONE")
                {
                    tsBranch = "";
                    DataRow[] drTemp = dtTemp.Select("GroupID = 'OCTROIZONE'", "Name ASC");
                    for (k = 0; k <= drTemp.GetUpperBound(0); k++)
                    {
                        tmpStr = drTemp[k][1].ToString();
                        tmpStr = tmpStr.Substring(0, tmpStr.IndexOf(":"));
                        tsBranch = tsBranch + "\"" + drTemp[k][2].ToString().Replace("\"", "\"\"") + "\", ";
                        j = pFilter.IndexOf("OCTROIZONE");
                        if (j != 0)
                        {
                            pFilter = pFilter + "\"" + drTemp[k][0].ToString() + "\", ";
                        }
                        j = tsUser.IndexOf(tmpStr + ": ");
                        if (j != 0)
                        {
                            tsUser = tsUser + drTemp[k][1].ToString() + ", ";
                        }
                        else
                        {
                            tsUser = tsUser + drTemp[k][1].ToString().Replace(tmpStr + ": ", "") + ", ";
                        }
                    }
                    tsSql = tsSql + " and PCustomer.OCTROIZONEID in (" + tsBranch.Substring(0, tsBranch.ToString().Length - 2) + ")";
                }
            }
            // The firm argument is added after the criteria loop, so the order of arguments is
            // user, distributor, area, firm and then three date arguments.
            if (ddlFirmList.SelectedIndex > 0)
            {
                pUser = pUser + "'" + ddlFirmList.SelectedValue.ToString().Replace("'", "''") + "', ";
                pParameter = pParameter + "FIRM:" + ddlFirmList.SelectedItem.ToString() + ", ";
            }
            else { pUser = pUser + "'', "; }

            // The last three arguments are creation date, from date and to date. When both dates
            // are typed, they are used if "all dates" is checked or no creation date is chosen;
            // otherwise the chosen creation date is used and both range dates are left empty.
            if ((txtFromDt.Text.Length > 0) && (txtToDt.Text.Length > 0))
            {
                if (ChkAllDates.Checked == true)
                {
                    pUser = pUser + "'',";
                    pUser = pUser + "'" + txtFromDt.Text.Replace("'", "''") + "' ,";
                    pUser = pUser + "'" + txtToDt.Text.Replace("'", "''") + "' ";
                    pParameter = pParameter + "FromDate:" + txtFromDt.Text + ", ";
                    pParameter = pParameter + "ToDate:" + txtToDt.Text + ", ";
                }
                else if (ddlCreationDate.SelectedIndex> 0)
                {
                    pUser = pUser + "'" + ddlCreationDate.SelectedValue.ToString().Replace("'", "''") + "' ,";
                    pUser = pUser + " '' ,'' ";
                    pParameter = pParameter + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                }
                else
                {
                    pUser = pUser + "'',";
                    pUser = pUser + "'" + txtFromDt.Text.Replace("'", "''") + "' ,";
                    pUser = pUser + "'" + txtToDt.Text.Replace("'", "''") + "' ";
                    pParameter = pParameter + "FromDate:" + txtFromDt.Text + ", ";
                    pParameter = pParameter + "ToDate:" + txtToDt.Text + ", ";
                }
            }
            else if ((txtFromDt.Text.Length <= 0) && (txtToDt.Text.Length <= 0))
            {
                if (ddlCreationDate.SelectedIndex > 0)
                {
                    if (ChkAllDates.Checked == false)
                    {
                        pUser = pUser + "'" + ddlCreationDate.SelectedValue.ToString().Replace("'", "''") + "', ";
                        pUser = pUser + "'' ,'' ";
                        pParameter = pParameter + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                    }
                    else
                    {
                        pUser = pUser + " ''  ,'' ,'' ";
                    }
                }
                else
                {
                    pUser = pUser + " ''  ,'' ,'' ";
                }
            }
            else if ((txtFromDt.Text.Length > 0) && (txtToDt.Text.Length <= 0))
            {
                if (ddlCreationDate.SelectedIndex > 0)
                {
                    if (ChkAllDates.Checked == false)
                    {
                        pUser = pUser + "'" + ddlCreationDate.SelectedValue.ToString().Replace("'", "''") + "', ";
                        pUser = pUser + "'' ,''";
                        pParameter = pParameter + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                    }
                    else
                    {    
                        pUser = pUser + " '' ,";
                        pUser = pUser + "'" + txtFromDt.Text.Replace("'", "''") + "' ,";
                        pUser = pUser + " '' ";
                        pParameter = pParameter + "FromDate:" + txtFromDt.Text + ", ";
                    }
                }
                else
                {
                    pUser = pUser + " '' ,";
                    pUser = pUser + "'" + txtFromDt.Text.Replace("'", "''") + "',";
                    pUser = pUser + " '' ";
                    pParameter = pParameter + "FromDate:" + txtFromDt.Text + ", ";
                }
                }
            else if ((txtFromDt.Text.Length <= 0) && (txtToDt.Text.Length > 0))
            {
                if (ddlCreationDate.SelectedIndex > 0)
                {
                    if (ChkAllDates.Checked == false)
                    {
                        pUser = pUser + "'" + ddlCreationDate.SelectedValue.ToString().Replace("'", "''") + "',";
                        pUser = pUser + " '' ,''";
                        pParameter = pParameter + "CreationDate:" + ddlCreationDate.SelectedItem.ToString() + ", ";
                    }
                    else
                    {
                        pUser = pUser + " '' , '',";
                        pUser = pUser + "'" + txtToDt.Text.Replace("'", "''") + "' ";
                        pParameter = pParameter + "ToDate:" + txtToDt.Text + ", ";
                    }
                }
                else
                {
                    pUser = pUser + " '' , '',";
                    pUser = pUser + "'" + txtToDt.Text.Replace("'", "''") + "' ";
                    pParameter = pParameter + "ToDate:" + txtToDt.Text + ", ";
                }
            }
            else { pUser = pUser + "''"; }

            conn.ConnectionString = strConn;
            // A zero timeout means the open call waits without limit.
            conn.ConnectionTimeout = 0;
            conn.Open();

            OdbcDataAdapter da = new OdbcDataAdapter();

            // A replayed run executes the stored argument text exactly as saved.
            if (this.RecentReportParameter != "")
            {
                da = new OdbcDataAdapter("EXEC prRetailMasterListing " + this.RecentReportParameter, conn);
            }
            else
            {
                lblRecentCriteria.Text = "";
                Session["ProcedureName"] = "prRetailMasterListing";
                // A missing SubMenu session value throws here, and the general catch logs it.
                string SubMenu = Session["SubMenu"].ToString();
                // Records this run so that Page_Load can replay it later. Only pUser is stored as
                // the parameter text; the three arguments appended on the next line are not part
                // of it.
                objGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + SubMenu, pUser, pParameter, "");
                // Adds the super-user flag as "True" or "False", the status value and the built
                // filter clause, with single quotes doubled, after the positional arguments.
                tsSql = "EXEC prRetailMasterListing " + pUser + ",'" + chkSuperUser.Checked + "','" + ddlStatus.SelectedValue.Replace("'", "''") + "','" + tsSql.Replace("'", "''") + "'";
                da = new OdbcDataAdapter(tsSql, conn);
            }

            
            // Zero removes the command time limit for the procedure call.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            // Stored for paging, text export and Excel export, which all read this session entry.
            Session["IndentReport"] = ds;
            Colno = ds.Tables[0].Columns.Count;




            // Renames each result column to the matching controlname in Reportcontrolmaster when
            // one exists; this takes one query per column on the connection that is still open.
            for (int n = 0; n < Colno; n++)
            {
                cname = ds.Tables[0].Columns[n].ColumnName.ToString();
                // ODBC uses positional "?" markers, so the parameter name added below is not used
                // to match the marker.
                OdbcCommand cmd = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", conn);
                cmd.Parameters.AddWithValue("@controlid", cname);
                string narr = (string)cmd.ExecuteScalar();
                if (narr != null)
                {
                    ds.Tables[0].Columns[n].ColumnName = narr;
                }
            }
            // Commits the column renames on the result table.
            ds.Tables[0].AcceptChanges();

            // The grid is bound only when rows came back; otherwise it stays cleared from the
            // start of the method.
            if (ds.Tables[0].Rows.Count > 0)
            {
                dgRetailMaster.DataSource = ds;
                dgRetailMaster.DataBind();
            }

            // The navigators are shown only when the grid has at least one row.
            if (this.dgRetailMaster.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // Reached only when nothing above threw, so a failed run does not enable Excel export.
            btnExcel.Enabled = true;            
        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnGo_Click()", odbcEx.ToString());
        }
        catch (Exception ex)
        {
            exp.WriteToLog("RetailMasterListingReport.aspx.cs :btnGo_Click()", ex.ToString());
        }
        finally
        {
            // Close only if the connection is still open, because the failure may have happened
            // before Open.
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
    }
    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        // Clears the area, firm, user, date and creation-date inputs, empties the grid and hides
        // the navigators.
        txtAreaName.Text = "";
        txtAreaID.Text = "";
        ddlFirmList.SelectedIndex = -1;
        ddUser.SelectedIndex = -1;
        ddlCreationDate.DataSource = null;
        ddlCreationDate.DataBind();
        // Points the creation-date list back at the full dataset saved by fillCombo.
        ddlCreationDate.DataSource = (DataSet)Session["CurrentDateDS"];
        ddlCreationDate.SelectedIndex = 0;
        txtFromDt.Text = "";
        txtToDt.Text = "";
        ChkAllDates.Checked = false;
        dgRetailMaster.DataSource = null;
        dgRetailMaster.DataBind();
        navigatorSetting(false);
    }

    protected void txtFromDt_TextChanged(object sender, EventArgs e)
    {
        string tsSql = "";
        ddlCreationDate.DataSource = null;
        ddlCreationDate.DataBind();
        // Narrows the creation-date list to dates on or after the from date, and also on or before
        // the to date when one is typed.
        if (txtToDt.Text.Length > 0)
        {
            tsSql = "select tbl.CreationDate as Name from ( select distinct CreationDate  from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + Session["UserId"].ToString() + "') ) ) as tbl " +
                    " where tbl.CreationDate >='" + txtFromDt.Text.Replace("'", "''") + "' AND tbl.CreationDate <='" + txtToDt.Text.Replace("'", "''") + "'  ";
        }
        else
        {
            tsSql = "select tbl.CreationDate as Name from ( select distinct CreationDate  from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + Session["UserId"].ToString() + "') )) as tbl " +
                    " where tbl.CreationDate >='" + txtFromDt.Text.Replace("'", "''") + "' ";
        }
        ddlCreationDate.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], tsSql);
        ddlCreationDate.DataTextField = "Name";
        ddlCreationDate.DataValueField = "Name";
        ddlCreationDate.DataBind();
        // The placeholder is added again because rebinding replaces the items.
        ddlCreationDate.Items.Insert(0, "Select Create Date");
    }

    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {
        string tsSql = "";
        ddlCreationDate.DataSource = null;
        ddlCreationDate.DataBind();
        // Mirrors txtFromDt_TextChanged: dates on or before the to date, and also on or after the
        // from date when one is typed.
        if (txtFromDt.Text.Length > 0)
        {
            tsSql = "select tbl.CreationDate as Name from ( select distinct CreationDate  from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + Session["UserId"].ToString() + "') )) as tbl"+
                    " where tbl.CreationDate >='" + txtFromDt.Text.Replace("'", "''") + "' AND tbl.CreationDate <='" + txtToDt.Text.Replace("'", "''") + "'  ";
        }
        else
        {
            tsSql = "select tbl.CreationDate as Name from ( select distinct CreationDate  from Pcustomer where CustomerId In(select Customerid from fnGetCustomersOnly('" + Session["UserId"].ToString() + "') ) ) as tbl " +
                    " where tbl.CreationDate <='" + txtToDt.Text.Replace("'", "''") + "' ";
        }
        ddlCreationDate.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],tsSql );
        ddlCreationDate.DataTextField = "Name";
        ddlCreationDate.DataValueField = "Name";
        ddlCreationDate.DataBind();
        ddlCreationDate.Items.Insert(0, "Select Create Date");
    }

    public void GenerateExcelUsingExcelObject(DataSet ds, string fileName, string Criteria)
    {
        // Only the first result table is exported; a null dataset throws here, before Excel is
        // started.
        DataTable dtResult = ds.Tables[0];
        exp.WriteToLog("", "Dataset to Datatable");
        Excel.Application exapp = null;
        Excel.Workbook exbook = null;
        Excel.Worksheet exsheet = null;
        object missing = System.Reflection.Missing.Value;
        exapp = new Excel.Application();
        // The new workbook gets exactly one sheet, which is the one written below.
        exapp.SheetsInNewWorkbook = 1;
        exbook = (Excel.Workbook)exapp.Workbooks.Add(missing);
        exsheet = (Excel.Worksheet)exbook.Worksheets.get_Item(1);
        // The file path is resolved relative to this page, and any existing file at that path is
        // deleted.
        string filepath = Server.MapPath(fileName);
        if (File.Exists(filepath))
        {
            File.Delete(filepath);
        }
        string sheetPath = fileName;
        try
        {
            double N;
            int colcount = 0;
            int rowcount = 0;
            int p = 0;
            string tmpStr = "";
            // Two header lines: a generation timestamp and the criteria text, which btnExcel_Click
            // passes as empty.
            string[] FileData =
        {
    "Generated on " + System.DateTime.Now.ToString(),Criteria
        };
            // One column with FileData.Length + 1 rows, which is 3 rows here; the last row stays
            // null.
            String[,] strHeader = new String[FileData.Length + 1, 1];
            // One row per data row plus one extra, and one column per result column.
            Object[,] strData = new Object[dtResult.Rows.Count + 1, dtResult.Columns.Count];
            String[,] strColumns = new String[1, dtResult.Columns.Count];
            int i = 0;
            int j = 0;
            for (int aa = 0; aa < FileData.Length; aa++)
            {
                string str = FileData[aa].ToString();
                strHeader[i, j] = str;
                i++;
            }
            // colcount moves down one row for each data row, and rowcount moves across one column
            // for each result column.
            foreach (DataRow dr in dtResult.Rows)
            {
                j = 0;
                rowcount = 0;
                p++;

                foreach (DataColumn col in dtResult.Columns)
                {
                    // Column names are collected only while the first data row is read. With no
                    // rows, strColumns stays all null and the heading row is blank.
                    if (p == 1)
                    {
                        strColumns[0, j] = dtResult.Columns[j].ColumnName;
                        j++;
                    }
                    tmpStr = dr[col].ToString();
                    // Text that parses as a number is stored as a double so that Excel treats it
                    // as numeric. Values with a "." are rounded to 3 places; for example,
                    // "12.34567" becomes 12.346, while "42" becomes 42.0.
                    if (!string.IsNullOrEmpty(tmpStr) && double.TryParse(tmpStr, out N))
                    {
                        if (tmpStr.Contains("."))
                        {
                            strData[colcount, rowcount] = Math.Round(Convert.ToDouble(tmpStr, System.Globalization.CultureInfo.CurrentCulture), 3);
                        }
                        else
                        {
                            strData[colcount, rowcount] = Convert.ToDouble(tmpStr);
                        }

                    }
                    else
                    {
                        // Anything else, including empty values, is written as trimmed text.
                        strData[colcount, rowcount] = tmpStr.Trim();
                    }
                    rowcount++;
                }
                colcount++;
            }
            // The header lines start at A1; the first two rows are made bold.
            exsheet.get_Range("A1", exsheet.get_Range("A1").Cells[6, 1]).Value2 = strHeader;
            exsheet.get_Range("A1", exsheet.get_Range("A1").Cells[6, 1]).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            exsheet.get_Range("A1", exsheet.get_Range("A1").Cells[2, 1]).Font.Bold = true;
            // Column names go in row 4, bold on a light cyan fill.
            exsheet.get_Range(exsheet.Cells[4, 1], exsheet.Cells[4, dtResult.Columns.Count]).Value2 = strColumns;
            exsheet.get_Range(exsheet.Cells[4, 1], exsheet.Cells[4, dtResult.Columns.Count]).Font.Bold = true;
            exsheet.get_Range(exsheet.Cells[4, 1], exsheet.Cells[4, dtResult.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
            // Data starts at row 5. The range covers Rows.Count + 1 rows, which matches the extra
            // row in strData.
            exsheet.get_Range(exsheet.Cells[5, 1], exsheet.Cells[dtResult.Rows.Count + 5, dtResult.Columns.Count]).Value2 = strData;
            // The startup script opens the file in a new window once this postback's page loads,
            // using the file name as a relative URL.
            string script = "<script language=JavaScript>window.open('" + sheetPath + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The script is registered only once under this key, so a second call in the same
            // request adds nothing.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))

            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);

            }
            exp.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception err)
        {
            exp.WriteToLog("Excel downloaded failed", err.ToString());
        }
        finally
        {

            // Closing with SaveChanges true and a file name is the step that writes the workbook
            // to filepath. It runs in finally, so the file is saved even when filling the sheet
            // failed partway.
            exbook.Close(true, filepath, System.Type.Missing);
            exapp.Workbooks.Close();
            // Excel is quit and its wrappers are released so that the server-side Excel process
            // can exit.
            exapp.Quit();
            releaseObject(exapp);
            releaseObject(exbook);
            releaseObject(exsheet);
        }
    }

    private void releaseObject(object exbook)
    {
        try
        {
            // Releases the wrapper reference; setting the parameter to null affects only this
            // local copy.
            Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception ex)
        {
            // Errors from releasing are swallowed so that cleanup of the other objects continues.
            ex.ToString();
        }
        finally
        {
            // Forcing a collection cleans up any remaining COM wrappers that still hold Excel
            // open.
            GC.Collect();
        }
    }

}
