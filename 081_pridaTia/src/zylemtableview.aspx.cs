/*
 * Builds a filterable view of the tables listed in the zylemtableview configuration table, and
 * exports the results to Excel. Page_Load checks the user's right to this URL and fills the table
 * dropdown. Picking a table loads its columns and calls CreateDynamicControls, which turns each
 * configuration row into a labelled dropdown or textbox. btnGenerate_Click reads those inputs back
 * from the posted form, runs a parameterised query, binds the grid and keeps the DataSet in
 * Session for the paging handlers and btnExcel_Click. The filter controls are made in code, so
 * each postback handler that renders them calls CreateDynamicControls again. Export either
 * re-saves an HTML report through Excel or fills a new workbook directly.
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
using Excel = Microsoft.Office.Interop.Excel;
using System.Diagnostics;
using System.Drawing;
using System.IO;

namespace pridaTia
{
public partial class SelsalixTableView : System.Web.UI.Page
{
    #region " Class Level Declarations "

    /// <summary>
    /// Helper that fills dropdown DataSets from a SQL string and reads single setting values.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Supplies WriteToLog and the report text used by the file-based Excel export.
    /// </summary>
    Export export = new Export();
    string strUserId = string.Empty;
    string strUserAreaId = string.Empty;
    protected string strQuery = string.Empty;
    /// <summary>
    /// Used for the settings lookup in btnExcel_Click; SaveAsExcel and WriteToExcelErrorLog replace
    /// it with new connections of their own.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
    DataSet dsData = new DataSet();
    string strCriteria = string.Empty;
    string strSqlQuery = string.Empty;
    DataSet dsDropdown = new DataSet();
    protected DataSet dsSelsalixTableView = new DataSet();
    protected string strReport = string.Empty;
    protected string rptPath = string.Empty;
    DataSet dsControls = new DataSet();
    /// <summary>
    /// Replaced before every Fill. Fill opens a closed connection and closes it again, so the
    /// handlers can use con after Page_Load has closed it.
    /// </summary>
    protected OdbcDataAdapter GloballyDa = new OdbcDataAdapter();
    /// <summary>
    /// Read once per page instance; it picks the login page used when Page_Load fails.
    /// </summary>
    bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Opened and closed inside Page_Load, then used while closed by the data handlers through
    /// their adapters.
    /// </summary>
    protected OdbcConnection con;
    protected OdbcCommand cm;
    protected OdbcCommand cmdUrl;
    protected OdbcCommand cmd;
    /// <summary>
    /// Scratch values for the paging handlers; only their Session copies carry over between
    /// requests.
    /// </summary>
    private int Olds;
    private int PageCount;
    #region Excel Variables
    /// <summary>
    /// Only assigned when Excel debug logging is on.
    /// </summary>
    protected Process currentProcess;
    protected Excel.Application excelApp;
    protected string strFileName;
    protected string strReportTitle;
    protected string strFilePath;
    protected string strCompanyName;
    #endregion

    #endregion

    #region Dropdown code 16-11-2021

    /// <summary>
    /// State shared by CreateDynamicControls, btnGenerate_Click and btnExcel_Click within one
    /// request; each method resets the ones it uses before filling them.
    /// </summary>
    protected string strSelectedTable;
    protected string strSelectedTableName;
    protected string strExecStatement;
    protected string strDataType;
    protected string strColumnName;
    protected string strDisplayColumnName;
    /// <summary>
    /// Lowercase, comma-separated names of the tables that show the voucher date filter row.
    /// </summary>
    protected string strTables;
    protected string ColumnList;
    /// <summary>
    /// Built from 'column=? and ' style fragments in btnGenerate_Click; the trailing 'and ' is cut
    /// off before use.
    /// </summary>
    protected string strWhereClause;

    #endregion

    #region Page Load / Page Unload
    /// <summary>
    /// Runs at the control's Init stage, before Page_Load, on every request.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    /// <summary>
    /// Checks access first, then fills the table dropdown on the first load. Any failure other than
    /// a thread abort sends the user to a login page chosen by IsOktaLogin.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            // This is the request path without host or query string. Slashes are removed before
            // matching CONTROLMASTER.Url, so '/zylemtableview.aspx' is looked up as
            // 'zylemtableview.aspx'.
            string rawUrl = HttpContext.Current.Request.Url.AbsolutePath;
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            // Returns a row only when the current LoginId has a CONTROLACCESSRIGHTS entry for the
            // first CONTROLMASTER control whose Url matches this page.
            string strQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strQuery, con);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = rawUrl.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = rawUrl.Replace("/", "");
            // Access is granted when the user has a rights row, or when the page has no
            // CONTROLMASTER entry at all. Only a registered page with no rights row for this user
            // is refused.
            if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
            {
                export.WriteToLog("SelsalixTableView.aspx.cs :Page Load ", "User have access rights");
            }
            else
            {
                // Redirects without ending the response, then calls CompleteRequest and
                // Response.End; Response.End raises ThreadAbortException.
                Response.Redirect("Menu.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                export.WriteToLog("SelsalixTableView.aspx.cs :Page Load ", "User do not have access rights");
                con.Close();
                Response.End();
            }
            con.Close();
            export.WriteToLog("ClosingStockReport.aspx.cs :Page Load ", "");
        }
        catch (System.Threading.ThreadAbortException)
        {
            // Rethrown so the abort raised by Response.End or Redirect passes through, instead of
            // reaching the general handler and redirecting to the login page.
            throw;
        }
        catch (Exception ex)
        {
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            export.WriteToLog("SelsalixTableView.aspx.cs :Page Load ", ex.ToString());
        }

        // These session values replace @UserId and @AreaId in the statements that
        // CreateDynamicControls runs.
        strUserId = (string)Session["UserId"];
        strUserAreaId = (string)Session["UserAreaID"];
        // Only the first load fills the table list; on postbacks the dropdown keeps its items and
        // selection through view state.
        if (!Page.IsPostBack)
        {
            // Each distinct Tablename in zylemtableview becomes one item, with the same text as
            // both value and label.
            dsData = genClass.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "select distinct Tablename as Id, Tablename as Name from zylemtableview");
            ddlTable.DataSource = dsData;
            ddlTable.DataTextField = "Name";
            ddlTable.DataValueField = "Id";
            ddlTable.DataBind();
            ListItem defaultItem = new ListItem("Select Table", "");
            // Placeholder with an empty value at index 0; CreateDynamicControls treats
            // SelectedIndex 0 as no table chosen.
            ddlTable.Items.Insert(0, defaultItem);
            // Grid navigation stays hidden until a query returns rows.
            navigatorSetting(false);
            
        }

    }
    #endregion

    #region Dropdown code 16-11-2021
    //DropDown List Change Event - TableDropdownList
    protected void ddlTable_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Lists the selected table's columns from INFORMATION_SCHEMA so the user can pick which
        // ones to select; each item's name and value are both the column name.
        strSqlQuery = " SELECT COLUMN_NAME as ColId, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = ?";
        cm = new OdbcCommand(strSqlQuery, con);
        cm.Parameters.Add(new OdbcParameter("TABLE_NAME", OdbcType.NVarChar)).Value = ddlTable.SelectedValue;
        GloballyDa = new OdbcDataAdapter(cm);
        dsDropdown = new DataSet();
        GloballyDa.Fill(dsDropdown);
        lstColumns.DataSource = dsDropdown;
        lstColumns.DataTextField = "COLUMN_NAME";
        lstColumns.DataValueField = "ColId";
        lstColumns.DataBind();
        // Rebuilds the filter controls for the new table, then clears the grid and the dates left
        // from the previous table.
        CreateDynamicControls();
        ResetValues();
    }

    //Dynamic controls Creation
    protected void CreateDynamicControls()
    {
        // Creates one label and one input for each zylemtableview row of the selected table, three
        // pairs to a row of tblDynamic. Controls made here are not kept between postbacks, so each
        // handler that reads or renders them calls this again.
        divButtons.Style.Add("display", "block");
        dsData = new DataSet();
        DataSet dsCombo = new DataSet();
        strSelectedTableName = string.Empty;
        strExecStatement = string.Empty;
        strDataType = string.Empty;
        strColumnName = string.Empty;
        strDisplayColumnName = string.Empty;
        strTables = "sales,purchases";

        int count = 0;
        try
        {
            // Index 0 is the placeholder, so nothing is built until a real table is chosen.
            if (ddlTable.SelectedIndex > 0)
            {
                strSelectedTableName = ddlTable.SelectedValue.ToString();

                strSqlQuery = " select TableName,DisplayColumnName,ColumnName,execstatement,DataType,ismandatory from zylemtableview where tablename = ?";
                cm = new OdbcCommand(strSqlQuery, con);
                cm.Parameters.Add(new OdbcParameter("tablename", OdbcType.VarChar)).Value = strSelectedTableName;
                GloballyDa = new OdbcDataAdapter(cm);
                dsData = new DataSet();
                GloballyDa.Fill(dsData);
                HtmlTableRow tr = new HtmlTableRow();
                // This is a substring test of the lowercased name against 'sales,purchases':
                // 'Sales' or 'purchases' shows the date row, and other names hide it.
                if (strTables.Contains(strSelectedTableName.ToLower()))
                {
                    trDate.Style.Add("display", "block");
                }
                else
                {
                    trDate.Style.Add("display", "none");
                }
                for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                {
                    // Every third pair closes the current row. With 7 configuration rows the table
                    // gets rows of 3, 3 and 1 pairs, the last one added after the loop.
                    if (count == 3)
                    {
                        count = 0;
                        tblDynamic.Rows.Add(tr);
                        tr = new HtmlTableRow();
                    }
                    strDataType = dsData.Tables[0].Rows[i]["DataType"].ToString();
                    strExecStatement = dsData.Tables[0].Rows[i]["execstatement"].ToString();
                    strColumnName = dsData.Tables[0].Rows[i]["ColumnName"].ToString();
                    strDisplayColumnName = dsData.Tables[0].Rows[i]["DisplayColumnName"].ToString();
                    // Placeholders in the stored statement are replaced as plain text with the
                    // session user and area ids before it runs.
                    strExecStatement = strExecStatement.Replace("@UserId", strUserId);
                    strExecStatement = strExecStatement.Replace("@AreaId", strUserAreaId);
                    // Only rows with a statement load dropdown data.
                    if (!string.IsNullOrEmpty(strExecStatement))
                    {
                        dsCombo = genClass.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strExecStatement);
                    }

                    HtmlTableCell td = new HtmlTableCell();
                    td.Align = "right";
                    System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
                    // Label ids use the row position, so they stay unique even if column names
                    // repeat.
                    lbl.ID = "lbl" + i.ToString();
                    lbl.CssClass = "tblLabel";
                    lbl.EnableViewState = true;
                    lbl.Text = strDisplayColumnName + ": ";
                    lbl.Attributes.Add("runat", "server");
                    td.Controls.Add(lbl);
                    tr.Cells.Add(td);
                    td = new HtmlTableCell();
                    td.Width = "200px";
                    td.Align = "Left";
                    // DataType is compared in lowercase. Any value other than dropdown or textbox
                    // leaves the row with a label and no input cell.
                    if (strDataType.ToLower() == "dropdown")
                    {
                        DropDownList ddl = new DropDownList();
                        // The id 'txt' plus ColumnName is the form key btnGenerate_Click reads
                        // back, so it must match the ColumnName stored in zylemtableview.
                        ddl.ID = "txt" + dsData.Tables[0].Rows[i]["ColumnName"].ToString();
                        ddl.CssClass = "btn btn-default";
                        ddl.Width = 175;
                        ddl.EnableViewState = true;
                        ddl.Attributes.Add("runat", "server");
                        ddl.DataSource = dsCombo;
                        // The configured statement must return columns named Id and Name, the same
                        // shape as the table list query.
                        ddl.DataTextField = "Name";
                        ddl.DataValueField = "Id";
                        ddl.DataBind();
                        // The prompt item has an empty value, so an untouched dropdown adds no
                        // condition in btnGenerate_Click.
                        ListItem defaultItem = new ListItem("Select " + strDisplayColumnName, "");
                        ddl.Items.Insert(0, defaultItem);
                        td.Controls.Add(ddl);
                        tr.Controls.Add(td);
                    }
                    if (strDataType.ToLower() == "textbox")
                    {
                        TextBox txt = new TextBox();
                        txt.ID = "txt" + dsData.Tables[0].Rows[i]["ColumnName"].ToString();
                        txt.Width = 175;
                        txt.CssClass = "btn btn-default";
                        txt.EnableViewState = true;
                        txt.Attributes.Add("runat", "server");
                        td.Controls.Add(txt);
                        tr.Controls.Add(td);
                    }
                    count = count + 1;
                }
                // Adds the last, possibly partial row; with zero configuration rows this adds an
                // empty row.
                tblDynamic.Rows.Add(tr);
            }
        }
        catch (Exception Ex)
        {
            // Errors are logged and swallowed, leaving whatever controls were added before the
            // failure.
            export.WriteToLog("ClosingStockReport.aspx.cs :CreateDynamicControls ", Ex.InnerException != null ? Ex.InnerException.Message : Ex.Message);
        }
    }

    //Events ..
    protected void dropdownlist_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only writes a log line; no filtering happens here.
        export.WriteToLog("dropdownlist_SelectedIndexChanged", "306");
    }

    //Generate Button
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // Builds and runs the query for the chosen table, filtered by the posted values of the
        // dynamic controls and the date range, then binds the results to the grid.
        try
        {
            strSelectedTableName = string.Empty;
            strQuery = string.Empty;
            string controlName = string.Empty;
            strDataType = string.Empty;
            strWhereClause = string.Empty;
            string fromDate = string.Empty;
            string toDate = string.Empty;
            OdbcCommand cmdData = new OdbcCommand();

            strSelectedTableName = ddlTable.SelectedValue.ToString();
            dsControls = new DataSet();
            ColumnList = string.Empty;
            // Selected column values are joined with commas; if none is selected, the query uses
            // *.
            foreach (ListItem item in lstColumns.Items)
            {
                if (item.Selected) { ColumnList += item.Value + ","; }
            }
            // ColumnName and DataType tell the loop which form fields to read and how to compare
            // each one.
            strSqlQuery = " select ColumnName,DataType from zylemtableview where tablename= ?";
            cm = new OdbcCommand(strSqlQuery, con);
            cm.Parameters.Add(new OdbcParameter("tablename", OdbcType.VarChar)).Value = strSelectedTableName;
            GloballyDa = new OdbcDataAdapter(cm);
            dsControls = new DataSet();
            GloballyDa.Fill(dsControls);
            fromDate = txtFromDate.Text.ToString();
            toDate = txtToDate.Text.ToString();
            for (int i = 0; i < dsControls.Tables[0].Rows.Count; i++)
            {
                controlName = dsControls.Tables[0].Rows[i]["ColumnName"].ToString();
                strDataType = dsControls.Tables[0].Rows[i]["DataType"].ToString();
                // Values are taken straight from the posted form, using the same 'txt' plus
                // ColumnName key the controls were created with.
                string strSelectedControlvalue = Convert.ToString(Request.Form["txt" + controlName]);
                if (strDataType.ToLower() == "dropdown")
                {
                    if (!string.IsNullOrEmpty(strSelectedControlvalue))
                    {
                        // ODBC parameters are positional, so each '?' is appended in the same
                        // order as its parameter is added. Dropdowns match exactly.
                        strWhereClause += controlName + "=? and ";
                        cmdData.Parameters.Add(new OdbcParameter(controlName, OdbcType.VarChar)).Value = strSelectedControlvalue;
                    }
                }
                else if (strDataType.ToLower() == "textbox")
                {
                    if (!string.IsNullOrEmpty(strSelectedControlvalue))
                    {
                        // Textboxes match as a substring: typing 'ab' binds '%ab%'.
                        strWhereClause += controlName + " like ? and ";
                        cmdData.Parameters.Add(new OdbcParameter(controlName, OdbcType.VarChar)).Value = "%" + strSelectedControlvalue + "%";
                    }
                }
            }
            if (!string.IsNullOrEmpty(fromDate))
            {
                // Date bounds apply to a voucherdate column and are passed as text, so the typed
                // format must be one the database converts. Both bounds are inclusive.
                strWhereClause += "voucherdate >= ? and ";
                cmdData.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = fromDate;
            }
            if (!string.IsNullOrEmpty(toDate))
            {
                strWhereClause += "voucherdate <= ? and ";
                cmdData.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = toDate;
            }


            if (ColumnList != "")
            {
                ColumnList = ColumnList.TrimEnd(',');
                // Column names and the table name go into the SQL text directly, since they cannot
                // be bound as parameters; they come from the list box and the dropdown.
                strQuery = "select " + ColumnList + " from " + strSelectedTableName;
            }
            else
                strQuery = "select * from " + strSelectedTableName;
            if (!string.IsNullOrEmpty(strWhereClause))
            {
                // Removes the final 'and ' (4 characters). Example: a Region dropdown set to 'N'
                // plus a From Date gives 'Region=? and voucherdate >= ? ', parameters 'N' then the
                // date, and 'select * from T where Region=? and voucherdate >= ? '.
                strWhereClause = strWhereClause.Substring(0, strWhereClause.Length - 4);
                strQuery = strQuery + " where " + strWhereClause;
            }
            cmdData.CommandText = strQuery;
            cmdData.Connection = con;
            GloballyDa = new OdbcDataAdapter(cmdData);
            dsData = new DataSet();
            GloballyDa.Fill(dsData);
            // Kept in Session so paging and Excel export can reuse the result without querying
            // again.
            Session["dsSelsalixTableView"] = dsData;

            int i_count;
            int j;
            i_count = dsData.Tables[0].Rows.Count;
            j = 0;
            // The stored page index is read from Session key CustLinkPgIndex; if it is absent, the
            // first page is used.
            if (Session["CustLinkPgIndex"] != null)
            {
                j = int.Parse(Session["CustLinkPgIndex"].ToString());
            }
            else
            {
                j = 0;
            }
            // Steps back one page when the row count is a non-zero multiple of 10 and a later page
            // index was stored. For example, 20 rows with stored index 2 becomes index 1, while 25
            // rows keeps index 2.
            if ((i_count % 10 == 0) && (i_count > 0) && (j > 0))
            {
                dgSelsalixTableView.CurrentPageIndex = j - 1;
            }
            else
            {
                dgSelsalixTableView.CurrentPageIndex = j;
            }
            dgSelsalixTableView.DataSource = dsData;
            dgSelsalixTableView.DataBind();
            // Navigation shows only when the bound page has items.
            if (dgSelsalixTableView.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // Recreated so the filter inputs appear again in the rendered response.
            CreateDynamicControls();
        }
        catch (Exception Ex)
        {
            export.WriteToLog("btnGenerate_Click: btnExcel_Click()", Ex.InnerException != null ? Ex.InnerException.Message : Ex.Message);
        }
    }

    #endregion

    #region Navigator Control Events

    /// <summary>
    /// Takes the target page index from CommandArgument, which must be a boxed int. It rebinds from
    /// the Session DataSet and records the paging values in Session.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        this.dgSelsalixTableView.CurrentPageIndex = (int)e.CommandArgument;
        Session["SelsalixTableViewPgIndex"] = dgSelsalixTableView.CurrentPageIndex;
        BindGrid();
        Session["SelsalixTableViewPgCount"] = this.dgSelsalixTableView.PageCount;
        Session["OldDataSet"] = dgSelsalixTableView.Items.Count;
        PageCount = Convert.ToInt32(Session["SelsalixTableViewPgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the items on the current page. 5 pages with 10 items shown
        // gives 50, but the same 5 pages viewed on a last page of 3 items gives 15.
        Session["Pages"] = (PageCount * Olds);
        export.WriteToLog("dgLeftNav_Command", "306");
    }
    /// <summary>
    /// Same steps as dgLeftNav_Command; only the log text differs.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        this.dgSelsalixTableView.CurrentPageIndex = (int)e.CommandArgument;
        Session["SelsalixTableViewPgIndex"] = this.dgSelsalixTableView.CurrentPageIndex;
        BindGrid();
        Session["SelsalixTableViewPgCount"] = this.dgSelsalixTableView.PageCount;
        Session["OldDataSet"] = dgSelsalixTableView.Items.Count;
        PageCount = Convert.ToInt32(Session["SelsalixTableViewPgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Olds);
        export.WriteToLog("dgCenterNav_Command", "320");
    }
    /// <summary>
    /// Same steps as dgLeftNav_Command; only the log text differs.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        this.dgSelsalixTableView.CurrentPageIndex = (int)e.CommandArgument;
        Session["SelsalixTableViewPgIndex"] = this.dgSelsalixTableView.CurrentPageIndex;
        BindGrid();
        Session["SelsalixTableViewPgCount"] = this.dgSelsalixTableView.PageCount;
        Session["OldDataSet"] = dgSelsalixTableView.Items.Count;
        PageCount = Convert.ToInt32(Session["SelsalixTableViewPgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Olds);
        export.WriteToLog("dgRightNav_Command", "334");
    }

    #endregion

    #region "User defined subroutines/function"
    //Toggle Navigator visible setting
    private void navigatorSetting(bool bVal)
    {
        // The three navigation controls are always shown or hidden together.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    //Bind datagrid

    private void BindGrid()
    {
        // Rebuilds the dynamic filters, then binds the grid from the Session copy saved by
        // btnGenerate_Click.
        CreateDynamicControls();
        dgSelsalixTableView.DataSource = (DataSet)Session["dsSelsalixTableView"];
        dgSelsalixTableView.DataBind();
    }
    #endregion

    # region "Excel Download"
    /// <summary>
    /// Exports the DataSet stored by btnGenerate_Click, choosing one of two paths by the
    /// USEEXCELOBJECT setting, and opens the resulting file in a new browser window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {

        #region " Calling properties and methods "
        // Recreates the filter controls so they render again after this postback.
        CreateDynamicControls();
        dsSelsalixTableView = new DataSet();
        strFileName = string.Empty;
        strReportTitle = string.Empty;
        strFilePath = string.Empty;
        strCompanyName = string.Empty;
        strSelectedTable = string.Empty;
        strReport = string.Empty;
        #endregion
        try
        {
            strSelectedTable = ddlTable.SelectedValue.ToString();
            // The file name is user name, table and a timestamp. 'hh' is the 12-hour clock, so 2
            // AM and 2 PM give the same hour digits.
            strFileName = (string)Session["UserName"]
                        + "_" + strSelectedTable + "_"
                        + Convert.ToString(System.DateTime.Now.ToString("yyyyMMMddhhmmss"));
            // Defaults to .xls; a non-empty FileExtension setting replaces the extension.
            string strActualFilename = strFileName + ".xls";
            string strFileExtension = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
            export.WriteToLog(" Test.aspx.cs :btnExcel_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            if (!string.IsNullOrEmpty(strFileExtension))
            {
                strActualFilename = strFileName + "." + strFileExtension;
            }
            strReportTitle = "Selsalix Table View";
            dsSelsalixTableView = (DataSet)Session["dsSelsalixTableView"];
            strCompanyName = (string)Session["CompName"];
            strCriteria = (string)Session["Criteria"];
            // Nothing is exported if no query has run in this session.
            if (dsSelsalixTableView != null)
            {

                strReport = string.Empty;
                string rptFilePath = string.Empty;

                conn.Open();
                OdbcCommand odcCmd = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", conn);
                // The setting must read as a boolean string such as True or False; anything else
                // throws and is only logged by the catch below.
                bool bIsUsedExcelObject = Convert.ToBoolean(odcCmd.ExecuteScalar().ToString());
                conn.Close();

                if (bIsUsedExcelObject == false)
                {
                    string strSaveLocation;
                    strSaveLocation = Server.MapPath("~/ManualExcelsheet");
                    strFilePath = Path.Combine(strSaveLocation, strActualFilename);

                    export.WriteToLog(" Test.aspx.cs :btnExcel_Click()", "strFilePath ---- " + strFilePath);
                    // The report is written by appending, so an old file with the same name is
                    // removed first.
                    if (File.Exists(strFilePath))
                    {
                        File.Delete(strFilePath);
                    }
                    rptFilePath = "ManualExcelsheet/" + strActualFilename;
                    // The report text, with company, title and criteria, is written as-is;
                    // SaveAsExcel then has Excel re-save it as a workbook at the same path.
                    strReport = export.Export_Master_Excel(strCompanyName, strReportTitle, strCriteria, "", "", dsSelsalixTableView, true, true);
                    StreamWriter sw = File.AppendText(strFilePath);
                    sw.WriteLine(strReport);
                    sw.Close();

                    export.WriteToLog("SelsalixTableView: btnExcel_Click()", "Before SaveAsExcel");
                    this.SaveAsExcel(strFilePath);
                    // The browser opens the relative path under ManualExcelsheet; the script is
                    // registered only once per page, under the key clientScript.
                    string strScript = "<script language=JavaScript>window.open('" + rptFilePath + "','SelsalixTableViewReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                    }
                }
                else
                {
                    export.WriteToLog("SelsalixTableView: btnExcel_Click()", "Before GenerateExcelUsingExcelObject");
                    // This path writes cells directly through Excel and registers its own open
                    // script.
                    GenerateExcelUsingExcelObject(dsSelsalixTableView, strActualFilename, strCompanyName, strReportTitle, "", "", "", true, true);
                    export.WriteToLog("SelsalixTableView: btnExcel_Click()", "After GenerateExcelUsingExcelObject");
                }

                export.WriteToLog("SelsalixTableView: btnExcel_Click()", "Download");
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixTableView: btnExcel_Click()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }

    }

    # region "Excel common method"

    /// <summary>
    /// Opens the file at strFilePath in Excel and saves it over itself in xlWorkbookNormal format.
    /// The IsExcelErrorDebug setting, compared case-insensitively with TRUE, adds log lines with
    /// file sizes and the count of running Excel processes before and after. Errors are logged, not
    /// thrown.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        string strIsExceHTMLFileSize = "";
        try
        {
           
            string ConnectionString = ConfigurationManager.AppSettings
                   ["ConnectionString"];
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            cmd = new OdbcCommand("select name from settings where id='IsExcelErrorDebug'", conn);
            // ExecuteScalar returns null when the setting row is missing, and this line then
            // throws; the catch logs it before any Excel work starts.
            strIsExceHTMLFileSize = cmd.ExecuteScalar().ToString();
            conn.Close();

            if (strIsExceHTMLFileSize.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog(" Test.aspx.cs :SaveAsExcel()"
                        , "Method Start ");
                if (File.Exists(strFilePath))
                {
                    FileInfo info = new FileInfo(strFilePath);
                    WriteToExcelErrorLog(strFilePath, "HTML File Size : ---- " + info.Length.ToString());
                }
               
                currentProcess = Process.GetCurrentProcess();
                Process[] localAll = Process.GetProcessesByName("Excel");
                int lngExcelCount = localAll.Length;
                WriteToExcelErrorLog(" No. of Excel Processes already exist : ---- ", lngExcelCount.ToString());               

            }

            this.excelApp =
               new Excel.ApplicationClass();
            if (strIsExceHTMLFileSize.ToUpper().Equals("TRUE") && excelApp != null)
            {
                WriteToExcelErrorLog("SaveAsExcel()", "Excel Object created ");
            }
       
            this.excelApp.SheetsInNewWorkbook = 1;
            Excel.Workbook theWorkbook = excelApp.Workbooks.Open
                (strFilePath, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing);
            // Alerts are turned off so saving over the file's own path does not stop on a prompt.
            this.excelApp.DisplayAlerts = false;
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel()"
                 , " Before Excel Saving");
            theWorkbook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal,
                Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange,
                Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing);

            if (strIsExceHTMLFileSize.ToUpper().Equals("TRUE") && excelApp != null)
            {
                WriteToExcelErrorLog(strFilePath, "File saved with Excel Object ");
                FileInfo info = new FileInfo(strFilePath);
                WriteToExcelErrorLog("Excel File Size : ---- ", info.Length.ToString());
            }
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel()"
               , " After Excel Saving");
            this.excelApp.DisplayAlerts = true;
            // Closes the workbook, quits Excel and releases both COM objects. excelApp is then set
            // to null, so the finally block does nothing on success.
            theWorkbook.Close(true, strFilePath, Type.Missing);
            this.excelApp.Workbooks.Close();
            this.excelApp.Quit();

            System.Runtime.InteropServices.Marshal.ReleaseComObject(theWorkbook);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);

            this.excelApp = null;
            if (strIsExceHTMLFileSize.ToUpper().Equals("TRUE"))
            {
                currentProcess = Process.GetCurrentProcess();
                Process[] localByName = Process.GetProcessesByName("Excel");
                int lngExcelCount = localByName.Length;
                WriteToExcelErrorLog(" No. of Excel Processes after saving excel: ---- ", lngExcelCount.ToString());
                WriteToExcelErrorLog(" SelsalixTableView.aspx.cs :SaveAsExcel()"
                        , "Method End ");
            }

        }
        catch (System.Runtime.InteropServices.COMException comEx)
        {
            if (strIsExceHTMLFileSize.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog("Excel File Exception : ---- ", comEx.Message.ToString());
            }
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel() COMException "
              , strFilePath + " ---- " + comEx.StackTrace.ToString());
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel() COMException "
              , strFilePath + " ---- " + comEx.Message.ToString());
        }
        catch (Exception ex)
        {
            if (strIsExceHTMLFileSize.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog("Excel File Exception : ---- ", ex.Message.ToString());
            }
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel()"
                , strFilePath + " ---- " + ex.StackTrace.ToString());
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel()"
                , strFilePath + " ---- " + ex.Message.ToString());
        }
        finally
        {
            // excelApp is still set here only when an exception interrupted the steps above, so
            // Excel is quit and released in this block.
            if (this.excelApp != null)
            {
                this.excelApp.Quit();
                if (System.Runtime.InteropServices.Marshal.IsComObject(this.excelApp))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.excelApp);
                this.excelApp = null;
            }
        }
    }
    /// <summary>
    /// Appends a timestamped entry to a daily file ExcelErrorLog_yyyyMMdd.txt in the Log folder
    /// under the IMPORTPATH setting, creating the file if needed. Any failure, including a missing
    /// setting, is swallowed.
    /// </summary>
    public void WriteToExcelErrorLog(string FunctionName, string message)
    {
       
        string strUserName = "";
        string strUserId = "";
        try
        {
            string ConnectionString = ConfigurationManager.AppSettings
                  ["ConnectionString"];
            conn = new OdbcConnection(ConnectionString);
            conn.Open();

            cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
            // Each log call also stores the REPORTPATH setting in the rptPath field.
            rptPath = cmd.ExecuteScalar().ToString();
            cmd = new OdbcCommand
                ("select name from settings where id='IMPORTPATH'", conn);
            string PathName = cmd.ExecuteScalar().ToString();

            PathName = PathName + "\\Log\\";
            string filename = "ExcelErrorLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
            if (!File.Exists(PathName + filename))
            {
                FileStream fs = File.Create(PathName + filename);
                fs.Close();
            }
            TextWriter tw = new StreamWriter((PathName + filename), true);

            tw.WriteLine(" ");
            tw.WriteLine(" ------------------------------------------- ");
            tw.WriteLine(" ");

            tw.WriteLine(DateTime.Now);

            // Both locals are empty strings rather than null, so every entry takes the first
            // branch and begins with two empty fields, as in ' ###  ### Function ### message'.
            if (strUserName != null && strUserId != null)
            {
                tw.WriteLine(strUserName + " ### " + strUserId + " ### "
                    + FunctionName + " ### " + message);
            }
            else
            {
                tw.WriteLine(FunctionName + " ### " + message);
            }
            tw.Close();
        }
        catch (Exception exc)
        {
            string strtemp = exc.Message;
        }
   
    }
    /// <summary>
    /// Writes the DataSet's first table into a new one-sheet workbook: six header lines in A1:A6,
    /// column names in row 7 when isColumnHeader is true, and data from row 8. The file is saved
    /// under ManualExcelsheet when the workbook is closed in the finally block.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string fileName, string CName,
            string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno)
    {
        
        DataTable dtExcel = ds.Tables[0];
        Excel.Application theExcelApp = null;
        Excel.Workbook theSheet = null;
        Excel.Worksheet theWorksheet = null;
        Object Missing = System.Reflection.Missing.Value;

        theExcelApp = new Excel.ApplicationClass();
        theExcelApp.SheetsInNewWorkbook = 1;
        theSheet = theExcelApp.Workbooks.Add(Missing);
        theWorksheet = (Excel.Worksheet)theSheet.Worksheets[1];

        string strSaveLocation;
        strSaveLocation = Server.MapPath("~/ManualExcelsheet");
        strFilePath = Path.Combine(strSaveLocation, fileName);
        string strTemp = "ManualExcelsheet/" + fileName;
        String StrError = "";
        try
        {
            int i = 0;
            int j = 0;
            int k = 0;

            int irow = 0;

            #region Excel Begin Line

            int l = 0;
            string[] strArray = { CName,
                                     ReportTitle,
                                     "Generated on " + System.DateTime.Now.ToString(),
                                     Control,
                                     WC,
                                     Criteria };

            // Single-column array for the six header strings; its extra seventh row stays null.
            string[,] poarr = new string[strArray.Length + 1, 1];
            // Data array sized to the row and column counts plus one row, which stays empty.
            // Storing numbers as numeric objects lets Excel treat them as numbers rather than
            // text.
            object[,] poarr1 = new object[dtExcel.Rows.Count + 1, dtExcel.Columns.Count];
            // Holds the column names for row 7. It is filled during the first data row only, so an
            // empty table writes no names.
            string[,] SubTotal = new string[1, dtExcel.Columns.Count];
            int ii = 0;
            int jj = 0;
            for (int ij = 0; ij < strArray.Length; ij++)
            {
                string str1 = strArray[ij].ToString();
                poarr[ii, jj] = str1;
                ii = ii + 1;
            }

            foreach (DataRow dr in dtExcel.Rows)
            {

                i = 0;
                j = 0;
                l = l + 1;
                foreach (DataColumn dc in dtExcel.Columns)
                {

                    if (l == 1)
                    {
                        SubTotal[0, i] = dtExcel.Columns[i].ColumnName;
                        i = i + 1;
                    }

                    StrError = dr[dc].ToString();
                    string strval = StrError;

                    // Numeric-looking text becomes a number: '12.34567' gives 12.346, rounded to 3
                    // places, and '42' gives 42.0 as a double. '--5' and '1.2.3' match IsNumber
                    // but fail TryParse and stay text; anything containing '..' also stays text.
                    if (IsNumber(strval) && !strval.Contains(".."))
                    {
                        decimal d;
                        bool b = decimal.TryParse(strval, out d);
                        if (b == true)
                        {
                            if (strval.Contains("."))
                            {
                                poarr1[k, j] = Math.Round(Convert.ToDecimal(strval), 3);
                            }
                            else
                            {
                                poarr1[k, j] = Convert.ToDouble(strval);
                            }
                        }
                        else
                        {
                            poarr1[k, j] = strval.ToString().Trim();
                        }
                    }
                    else
                    {
                        poarr1[k, j] = strval.ToString().Trim();
                    }

                    j++;


                }
                k++;
            }


            export.WriteToLog("GenerateExcelUsingExcelObject() : After Forloop data assign in array ", poarr1.ToString());
            // The header array goes to A1:A6 and is coloured; its rows are company, title,
            // generation time, Control, WC and Criteria.
            theWorksheet.get_Range("A1", theWorksheet.get_Range(
                theWorksheet.Cells[1, 1], theWorksheet.Cells[6, 1])).Value2 = poarr;
            theWorksheet.get_Range("A1", theWorksheet.get_Range(
                theWorksheet.Cells[1, 1], theWorksheet.Cells[6, 1])).Font.Color = ColorTranslator.ToOle(Color.Chocolate);

            export.WriteToLog("GenerateExcelUsingExcelObject() : After Header written in excel sheet ", poarr.ToString());
            if (isColumnHeader == true)
            {
                theWorksheet.get_Range(theWorksheet.Cells[7, 1], theWorksheet.Cells[7, dtExcel.Columns.Count])
                      .Value2 = SubTotal;
                theWorksheet.get_Range(theWorksheet.Cells[7, 1], theWorksheet.Cells[7, dtExcel.Columns.Count])
                    .Font.Bold = true;
                theWorksheet.get_Range(theWorksheet.Cells[7, 1], theWorksheet.Cells[7, dtExcel.Columns.Count])
                    .Interior.Color = ColorTranslator.ToOle(Color.LightCyan);

                export.WriteToLog("GenerateExcelUsingExcelObject() : After Column header written in excel sheet ", "");
            }

            // Data starts at row 8 and spans Rows.Count + 1 rows, matching poarr1's size: 3 data
            // rows fill rows 8 to 11, with row 11 left empty.
            theWorksheet.get_Range("A8", theWorksheet.get_Range
                                                    (theWorksheet.Cells[8, 1],
                                                    theWorksheet.Cells[dtExcel.Rows.Count + 8, dtExcel.Columns.Count])
                                                    ).Value2 = poarr1;

            export.WriteToLog("GenerateExcelUsingExcelObject() : After Value written in excel sheet ", "");
            // The script is registered before the file exists on disk; the save happens in the
            // finally block of this same call, before the response is sent.
            string strScript = "<script language=JavaScript>window.open('" + strTemp + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }

            export.WriteToLog("", "Excel file downloaded successfully");
            #endregion
        }
        catch (Exception ex)
        {

            export.WriteToLog("GenerateExcelUsingExcelObject() : Excel downloaded failed " + StrError, ex.ToString());
        }
        finally
        {
            // Close with true saves the workbook to strFilePath. This runs on both success and
            // failure, followed by quitting Excel and releasing each COM object.
            theSheet.Close(true, strFilePath, Missing);
            theExcelApp.Workbooks.Close();
            theExcelApp.Quit();
            releaseObject(theExcelApp);
            releaseObject(theSheet);
            releaseObject(theWorksheet);
        }
    }

    /// <summary>
    /// Accepts any run of leading minus signs followed by digits, commas and dots: '-1,234.5' and
    /// '--5' match, while '1e5' and an empty string do not.
    /// </summary>
    public static bool IsNumber(string strValue)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(strValue, "^-*[0-9,\\.]+$");
    }

    /// <summary>
    /// Releases one COM reference, ignores any error, and forces a garbage collection on every
    /// call.
    /// </summary>
    private static void releaseObject(object exbook)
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
            System.GC.Collect();
        }
    }
 
    # endregion
    #endregion

    #region Reset function
    /// <summary>
    /// Clears the grid data and date filters and hides navigation, so results from a previously
    /// chosen table are not left on screen.
    /// </summary>
    protected void ResetValues()
    {
        dgSelsalixTableView.DataSource = null;
        dgSelsalixTableView.DataBind();
        navigatorSetting(false);
        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;
    }
    #endregion
}
}
