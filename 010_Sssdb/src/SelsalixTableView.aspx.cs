/*
 * Lets a user pick a table named in a metadata table, builds filter inputs for that table from the
 * same metadata, runs a select with the chosen columns and filters, shows the result in a paged
 * grid, and exports it to Excel. Page_Load fills the table list once,
 * ddlTable_SelectedIndexChanged loads the column list and calls CreateDynamicControls, and
 * btnGenerate_Click builds and runs the query and keeps the DataSet in
 * Session["dsSelsalixTableView"]. The three navigation handlers and btnExcel_Click reuse that
 * session DataSet instead of querying again. Because the filter inputs are created in code, each
 * postback handler that should keep them on the page calls CreateDynamicControls again. Export
 * takes one of two routes chosen by Session["IsExcel"]: HTML table text appended to a file and
 * re-saved through Excel by SaveAsExcel, or a workbook filled range by range in
 * GenerateXlsxFormat.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Smile;
using System.Data.SqlClient;
using Smile.net;
using System.Data.Odbc;
using System.IO;
using System.Diagnostics;

using System.Drawing;
using System.Text.RegularExpressions;
using System.Reflection;
using CLImport;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;
using System.Linq;



public partial class SelsalixTableView : System.Web.UI.Page
{
    /// <summary>
    /// genClass runs every data query on this page (dropdown lists, metadata rows, the grid query
    /// and one settings lookup) through FillCombo and ReturnScaler.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// export supplies WriteToLog, which the handlers use for progress and failure messages
    /// alongside this page's own WriteToExcelErrorLog.
    /// </summary>
    Export export = new Export();

    // Page Scope variables
    OdbcCommand cmd;
    /// <summary>
    /// Olds and PageCount are set only by the three navigation handlers, from session values they
    /// have just written; their product is stored in Session["Pages"].
    /// </summary>
    int Olds;
    int PageCount;
    /// <summary>
    /// These six style strings are filled by fetchExcelCss and already carry surrounding double
    /// quotes, so GenerateXlsFormat can place them straight after "style=" in the HTML it builds.
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;
    /// <summary>
    /// Filled from the MaxRecordCountPerSheetOfExcel setting in btnExcel_Click and passed to both
    /// export routes; it stays 0 when that setting row is absent.
    /// </summary>
    int recordsPerSheet;
    string strUserId = string.Empty;
    string strUserAreaId = string.Empty;
    string strQuery = string.Empty;
    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// dsData is reused for different results: the table list in Page_Load, the metadata rows in
    /// CreateDynamicControls and the query result in btnGenerate_Click.
    /// </summary>
    DataSet dsData = new DataSet();
    /// <summary>
    /// Only btnExcel_Click assigns this field, from Session["Criteria"]; btnGenerate_Click builds
    /// its WHERE text in a local variable of the same name.
    /// </summary>
    string strCriteria = string.Empty;
    string strSqlQuery = string.Empty;
    DataSet dsDropdown = new DataSet();
    /// <summary>
    /// GenerateXlsFormat reads this as the column grouping text and tests it for BRAND, BRANDALIAS,
    /// ITEMALIAS or ITEM.
    /// </summary>
    public string colGroup = "";


    /// <summary>
    /// Copies the six Excel style strings from session into the page fields, wrapping each in
    /// double quotes. A missing session key casts to null, and concatenating null gives an empty
    /// string, so that style becomes a pair of quotes with nothing between them.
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
    /// Page Load
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read before the postback check because every handler below goes through
        // CreateDynamicControls, which needs both values for token replacement.
        strUserId = (string)Session["UserId"];
        strUserAreaId = (string)Session["UserAreaID"];
        // The table list is loaded only on the first request; on postbacks the dropdown keeps its
        // items through view state.
        if (!Page.IsPostBack)
        {
            // Tablename is selected as both Id and Name so the result matches the DataTextField
            // and DataValueField bound below.
            dsData = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct Tablename as Id, Tablename as Name from zylemtableview");
            ddlTable.DataSource = dsData;
            ddlTable.DataTextField = "Name";
            ddlTable.DataValueField = "Id";
            ddlTable.DataBind();
            // The placeholder has an empty value and sits at index 0; CreateDynamicControls tests
            // SelectedIndex > 0, so leaving it selected builds no filter inputs.
            ListItem liCustomer = new ListItem("Select Table", "");
            ddlTable.Items.Insert(0, liCustomer);
            // The pager links stay hidden until a query has put at least one row into the grid.
            navigatorSetting(false);
        }
    }

    /// <summary>
    /// Runs when a new table is chosen: it lists that table's real columns in lstColumns, rebuilds
    /// the filter inputs and then clears any grid and dates left from the previous table.
    /// </summary>
    protected void ddlTable_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Single quotes in the table name are doubled so the name stays one SQL string literal;
        // for example O'Hara becomes 'O''Hara'.
        strSqlQuery = " SELECT COLUMN_NAME as ColId, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS" +
                      " WHERE TABLE_NAME ='" + ddlTable.SelectedValue.Replace("'", "''") + "'";
        // The column list is read from INFORMATION_SCHEMA rather than from the metadata, so it
        // offers every column of the table, not only those with filter inputs.
        dsDropdown = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Columns", strSqlQuery);
        lstColumns.DataSource = dsDropdown;
        lstColumns.DataTextField = "COLUMN_NAME";
        lstColumns.DataValueField = "ColId";
        lstColumns.DataBind();
        // CreateDynamicControls runs before ResetValues; ResetValues then clears the date text
        // boxes while the date row visibility set during the build stays as it is.
        CreateDynamicControls();
        ResetValues();
    }

    /// <summary>
    /// Builds the filter inputs for the selected table from its metadata rows. Each row yields a
    /// right-aligned label cell and, for the dropdown and textbox types, an input cell; inputs get
    /// the ID "txt" plus the ColumnName so btnGenerate_Click can find their posted values. Controls
    /// created in code are not recreated by ASP.NET on postback, so each handler that keeps the
    /// filters visible calls this again. Any exception ends the build through the empty catch,
    /// keeping only the rows already added.
    /// </summary>
    protected void CreateDynamicControls()
    {
         // The button area is shown on every call, including when no table is selected.
         divButtons.Style.Add("display", "block");
        dsData = new DataSet();
        DataSet dsDataSource = new DataSet();
        string strTable = string.Empty;
        string strExec = string.Empty;
        string strDataType = string.Empty;
        string strDisplayColumnName = string.Empty;
        // The date row is shown when the lowercased table name occurs inside this text; Contains
        // is a substring test, so "Sales" and "Purchases" both match.
        string FieldName = "sales,purchases";
        // k counts the label and input pairs placed in the current table row.
        int k = 0;

        try
        {
            if (ddlTable.SelectedIndex > 0)
            {
                strTable = ddlTable.SelectedValue.ToString();
                // The metadata query returns one row per filter field, with its display label,
                // target column, optional exec statement for dropdown items and input type.
                dsData = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select TableName,DisplayColumnName,ColumnName,execstatement,DataType,ismandatory from zylemtableview where tablename='" + strTable.Replace("'", "''") + "'");
                HtmlTableRow trPackingSlip = new HtmlTableRow();

                if (FieldName.Contains(strTable.ToLower()))//Table ='SALES/PURCHASES'  FieldName = 'sales,purchases'
                {
                    // Date Label
                    trDate.Style.Add("display", "block");
                }
                else
                {
                    trDate.Style.Add("display", "none");
                }

                // Each metadata row adds one label and input pair; the order of fields on screen
                // follows the order of rows returned.
                for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                {
                    // After three pairs the filled row is added to tblDynamic and a new one
                    // started, so each screen row holds at most three fields. With seven metadata
                    // rows the rows hold 3, 3 and 1 fields, the last one added after the loop.
                    if (k == 3)
                    {
                        k = 0;
                        tblDynamic.Rows.Add(trPackingSlip);
                        trPackingSlip = new HtmlTableRow();
                    }

                    strDataType = dsData.Tables[0].Rows[i]["DataType"].ToString();
                    strExec = dsData.Tables[0].Rows[i]["execstatement"].ToString();
                    strDisplayColumnName = dsData.Tables[0].Rows[i]["DisplayColumnName"].ToString();
                    // The tokens are replaced by plain text substitution before the statement is
                    // run, so the exec statement must put any quotes it needs around @UserId and
                    // @AreaId itself.
                    strExec = strExec.Replace("@UserId", strUserId);
                    strExec = strExec.Replace("@AreaId", strUserAreaId);

                    // An empty exec statement leaves dsDataSource holding the result of the most
                    // recent row that had one.
                    if (!string.IsNullOrEmpty(strExec))
                    {
                        dsDataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strExec);
                    }

                    // Label DataCell

                    HtmlTableCell htmlCellLabel = new HtmlTableCell();
                    htmlCellLabel.Align = "right";
                    Label lbl = new Label();
                    // Label IDs use the loop index while input IDs use the column name.
                    lbl.ID = "lbl" + i.ToString();
                    lbl.CssClass = "tblLabel";
                    lbl.EnableViewState = true;
                    lbl.Text = strDisplayColumnName + ": ";
                    lbl.Attributes.Add("runat", "server");
                    htmlCellLabel.Controls.Add(lbl);
                    trPackingSlip.Cells.Add(htmlCellLabel);

                    // Control DataType
                    htmlCellLabel = new HtmlTableCell();
                    htmlCellLabel.Width = "200px";
                    htmlCellLabel.Align = "Left";

                    if (strDataType.ToLower() == "dropdown")
                    {
                        DropDownList ddl = new DropDownList();
                        // btnGenerate_Click looks up Request.Form["txt" + ColumnName], so this ID
                        // and that lookup have to use the same column name.
                        ddl.ID = "txt" + dsData.Tables[0].Rows[i]["ColumnName"].ToString();
                        ddl.CssClass = "btn btn-default";
                        ddl.Width = 175;
                        ddl.EnableViewState = true;
                        ddl.Attributes.Add("runat", "server");
                        ddl.DataSource = dsDataSource;
                        // The exec statement for a dropdown field has to return columns named Name
                        // and Id for this binding to succeed.
                        ddl.DataTextField = "Name";
                        ddl.DataValueField = "Id";
                        ddl.DataBind();
                        //// Adding Select
                        ListItem liRange = new ListItem("Select " + strDisplayColumnName, "");
                        ddl.Items.Insert(0, liRange);
                        //// Adding DropDown to Cell 
                        htmlCellLabel.Controls.Add(ddl);
                        trPackingSlip.Controls.Add(htmlCellLabel);
                    }
                    // This is a second if, not an else; a type other than dropdown or textbox gets
                    // its label cell but no input cell.
                    if (strDataType.ToLower() == "textbox")
                    {
                        TextBox txtEmail = new TextBox();
                        txtEmail.ID = "txt" + dsData.Tables[0].Rows[i]["ColumnName"].ToString();
                        txtEmail.Width = 175;
                        txtEmail.CssClass = "btn btn-default";
                        txtEmail.EnableViewState = true;
                        txtEmail.Attributes.Add("runat", "server");
                        htmlCellLabel.Controls.Add(txtEmail);
                        trPackingSlip.Controls.Add(htmlCellLabel);
                    }
                    // k advances for every metadata row, including one whose type produced no
                    // input cell.
                    k++; // Move To Next Control
                }
                // Adds the last row, which may hold fewer than three fields.
                tblDynamic.Rows.Add(trPackingSlip);
            }
        }
        catch (Exception)
        {
        }
    }


    /// <summary>
    /// Generate Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {

        // Builds a select over the selected table from the ticked columns and the posted filter
        // values, runs it, keeps the result in session and binds the grid. Any exception is caught
        // and logged, leaving the grid and session as they were before the call.
        try
        {
            string strTable = string.Empty;
            string strQuery = string.Empty;
            string strColumnName = string.Empty;
            string strDataType = string.Empty;
            string strCriteria = string.Empty;
            string strFromDate = string.Empty;
            string strToDate = string.Empty;



            strTable = ddlTable.SelectedValue.ToString();
            DataSet ds = new DataSet();
            string strColNames = string.Empty;
            // Only metadata rows of this table can become filter conditions; a table with none
            // returns here without querying, binding or rebuilding the filter inputs.
            ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select ColumnName,DataType from zylemtableview where tablename='" + strTable.Replace("'", "''") + "'");
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return;
            }
            // The real column names are fetched again so every ticked list item is checked against
            // the table before it goes into the select list.
            DataSet dsColumns = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Columns",
                " SELECT COLUMN_NAME as ColId, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS" +
                " WHERE TABLE_NAME ='" + strTable.Replace("'", "''") + "'");
            // Items are kept only when ticked and matching a column name exactly (ordinal,
            // case-sensitive); each is followed by a comma that is trimmed later.
            foreach (ListItem item in lstColumns.Items)
            {
                if (item.Selected && IsTableColumn(dsColumns, item.Value))
                {
                    strColNames = strColNames + item.Value + ",";
                }
            }
            // The date boxes are read even when the date row is hidden; ResetValues empties them
            // when a new table is picked.
            strFromDate = txtFromDate.Text.ToString();
            strToDate = txtToDate.Text.ToString();

            // Criteria
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                strColumnName = ds.Tables[0].Rows[i]["ColumnName"].ToString();
                strDataType = ds.Tables[0].Rows[i]["DataType"].ToString();
                // The value is read from the posted form by name because the inputs are recreated
                // only at the end of this handler; a field absent from the post gives null or
                // empty, and both add no condition.
                string strValue = Convert.ToString(Request.Form["txt" + strColumnName]);
                if (strDataType.ToLower() == "dropdown")
                {
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        // Dropdown fields filter by exact equality; each condition ends with " and
                        // " so the next one can be appended.
                        strCriteria = strCriteria + strColumnName + "='" + strValue.Replace("'", "''") + "' and ";
                    }
                }
                else if (strDataType.ToLower() == "textbox")
                {
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        // Textbox fields filter by containment; typing ab gives ColumnName like
                        // '%ab%'.
                        strCriteria = strCriteria + strColumnName + " like '%" + strValue.Replace("'", "''") + "%' and ";
                    }
                }
            }
            // Date bounds always go against a column named voucherdate, compared with the text as
            // typed.
            if (!string.IsNullOrEmpty(strFromDate))
            {
                strCriteria = strCriteria + "voucherdate >= '" + strFromDate.Replace("'", "''") + "' and ";
            }

            if (!string.IsNullOrEmpty(strToDate))
            {
                strCriteria = strCriteria + "voucherdate <= '" + strToDate.Replace("'", "''") + "' and ";
            }

            // With columns A and B ticked the list is "A,B," and becomes select A,B from the
            // table; with none ticked every column is selected.
            if (strColNames != "")
            {
                strColNames = strColNames.TrimEnd(',');
                strQuery = "select " + strColNames + " from " + strTable;
            }
            else
            {
                strQuery = "select * from " + strTable;
            }
            if (!string.IsNullOrEmpty(strCriteria))
            {
                // Removing the last four characters drops the final "and " and leaves a space; for
                // example "X='1' and " becomes "X='1' ".
                strCriteria = strCriteria.Substring(0, strCriteria.Length - 4);
                strQuery = strQuery + " where " + strCriteria;
            }
            dsData = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            // Paging and export read this session copy instead of running the query again.
            Session["dsSelsalixTableView"] = dsData;

            int rowCount = dsData.Tables[0].Rows.Count;

            int pgCnt = 0;
            // The starting page comes from Session["CustLinkPgIndex"], which no handler on this
            // page writes; the navigation handlers store theirs under SelsalixTableViewPgIndex.
            if (Session["CustLinkPgIndex"] != null)//customer xml page
            {
                pgCnt = int.Parse(Session["CustLinkPgIndex"].ToString());
            }

            // When the row count is a positive multiple of 10 and the stored index is above 0, the
            // grid steps back one page; 20 rows with a stored index of 2 gives page index 1, while
            // 25 rows keeps index 2.
            if ((rowCount % 10) == 0 && rowCount > 0 && pgCnt > 0)
                dgSelsalixTableView.CurrentPageIndex = pgCnt - 1;
            else
                dgSelsalixTableView.CurrentPageIndex = pgCnt;

            dgSelsalixTableView.DataSource = dsData;
            dgSelsalixTableView.DataBind();
            // The pager links are shown only if the bind produced at least one grid item on the
            // current page.
            if (dgSelsalixTableView.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // Recreated after binding so the filter inputs and their labels are still on the page
            // when it is rendered.
            CreateDynamicControls();
        }
        catch (Exception ex)
        {
            // The logged message is the inner exception's when there is one, otherwise the
            // exception's own.
            export.WriteToLog("btnGenerate_Click: btnExcel_Click()", (ex.InnerException ?? ex).Message);
        }

    }

    /// <summary>
    /// Moves the grid to the page index carried in the command argument, which must hold a boxed
    /// int or the cast throws. BindGrid rebuilds the filters and rebinds from the session DataSet,
    /// then the page count and the item count of the new page are stored and multiplied into
    /// Session["Pages"]; 5 pages with 10 items on the shown page gives 50, while a last page of 3
    /// items gives 15.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgSelsalixTableView.CurrentPageIndex = (int)e.CommandArgument;

        Session["SelsalixTableViewPgIndex"] = dgSelsalixTableView.CurrentPageIndex;
        BindGrid();
        Session["SelsalixTableViewPgCount"] = dgSelsalixTableView.PageCount;
        Session["OldDataSet"] = dgSelsalixTableView.Items.Count;

        PageCount = Convert.ToInt32(Session["SelsalixTableViewPgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }
    /// <summary>
    /// Performs the same steps as dgLeftNav_Command for its own pager control, so a change to one
    /// handler usually needs the same change in the other two.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {

        dgSelsalixTableView.CurrentPageIndex = (int)e.CommandArgument;

        Session["SelsalixTableViewPgIndex"] = dgSelsalixTableView.CurrentPageIndex;
        BindGrid();
        Session["SelsalixTableViewPgCount"] = dgSelsalixTableView.PageCount;
        Session["OldDataSet"] = dgSelsalixTableView.Items.Count;

        PageCount = Convert.ToInt32(Session["SelsalixTableViewPgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }
    /// <summary>
    /// Also the same as dgLeftNav_Command; the page index comes only from the command argument, not
    /// from which handler fires.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {

        dgSelsalixTableView.CurrentPageIndex = (int)e.CommandArgument;

        Session["SelsalixTableViewPgIndex"] = dgSelsalixTableView.CurrentPageIndex;
        BindGrid();
        Session["SelsalixTableViewPgCount"] = dgSelsalixTableView.PageCount;
        Session["OldDataSet"] = dgSelsalixTableView.Items.Count;

        PageCount = Convert.ToInt32(Session["SelsalixTableViewPgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }

    /// <summary>
    /// Returns true only when a row of the first table has a COLUMN_NAME exactly equal to the name;
    /// "Name" and "NAME" do not match, and a null DataSet or one without tables gives false.
    /// </summary>
    private bool IsTableColumn(DataSet dsColumns, string columnName)
    {
        if (dsColumns == null || dsColumns.Tables.Count == 0)
            return false;
        foreach (DataRow row in dsColumns.Tables[0].Rows)
        {
            if (string.Equals(row["COLUMN_NAME"].ToString(), columnName, StringComparison.Ordinal))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Shows or hides the three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Rebuilds the filter inputs before binding so they survive a paging postback, then binds
    /// whatever btnGenerate_Click last stored in session.
    /// </summary>
    private void BindGrid()
    {
        CreateDynamicControls();
        dgSelsalixTableView.DataSource = (DataSet)Session["dsSelsalixTableView"];
        dgSelsalixTableView.DataBind();
    }


    /// <summary>
    /// Export to Excel
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>


    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // The filter inputs are recreated first so they stay on the page after this postback. The
        // export always uses the session DataSet from the last Generate, not the filter values
        // currently on screen.
        CreateDynamicControls();
        DataSet dataset1 = new DataSet();
        string FileName;
        string excelPath = string.Empty;
        string reportTitle = string.Empty;
        string tableName = string.Empty;
        try
        {
            string excelFileName;

            //getting recordsPerSheet from settings
            OdbcConnection conn1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // Read through its own connection, opened and closed around a single ExecuteScalar.
            string recordsperSheetSettings = "Select Name from Settings where Id='MaxRecordCountPerSheetOfExcel'";
            OdbcCommand command1 = new OdbcCommand(recordsperSheetSettings, conn1);
            conn1.Open();
            // If the Settings row is missing, recordsPerSheet stays 0. The xls loop below then
            // writes all rows as one chunk, and the xlsx splitting check is true on every row.
            object obj = command1.ExecuteScalar();
            if (obj != null)
            {
                recordsPerSheet = Convert.ToInt32(obj);
            }
            conn1.Close();
            tableName = ddlTable.SelectedValue.ToString();
            // The file name joins the session user name, the table name and the current time in
            // yyyyMMMddhhmmss form, where hh is the 12-hour clock.
            FileName = (string)Session["UserName"] + "_" + tableName + "_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            // The extension comes from the FileExtension setting, while the export route below is
            // chosen by Session["IsExcel"]; the two settings have to agree for the file content to
            // fit its extension.
            string strFileExtension = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
            if (!string.IsNullOrEmpty(strFileExtension))
            {
                excelFileName = FileName + "." + strFileExtension;
            }



            reportTitle = "Selsalix Table View";
            // Null when no Generate has run in this session, in which case the dataset1 != null
            // check skips the export and no link is added.
            dataset1 = (DataSet)Session["dsSelsalixTableView"];

            string CompanyName = (string)Session["CompName"];
            strCriteria = (string)Session["Criteria"];
            tableName = ddlTable.SelectedValue.ToString();

            FileName = (string)Session["UserName"] + "_" + tableName + "_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            export.WriteToLog(" Test.aspx.cs :btnExcel_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            excelFileName = FileName + "." + strFileExtension;
             

            // Files are written under the ManualExcelsheet folder of the application, which is the
            // folder the download links point to.
            excelPath = Server.MapPath(@"~/ManualExcelsheet");
            string strFilePath = System.IO.Path.Combine(excelPath, excelFileName);
            export.WriteToLog(" SelsalixTableView.aspx.cs :btnExcel_Click()", "strFilePath ---- " + strFilePath);
            // Deleting any file of the same name matters for the HTML route, which appends to the
            // file instead of overwriting it.
            if (File.Exists(strFilePath)) { File.Delete(strFilePath); }

            export.WriteToLog("SelsalixTableView: btnExcel_Click()", "Before GenerateExcelUsingExcelObject");
            excelPath = Server.MapPath(@"~/ManualExcelsheet");
            strFilePath = System.IO.Path.Combine(excelPath, excelFileName);
            export.WriteToLog(" SelsalixTableView.aspx.cs :btnExcel_Click()", "strFilePath ---- " + strFilePath);
            if (File.Exists(strFilePath)) { File.Delete(strFilePath); }

            if (dataset1 != null)
            {
                string FileFormat = string.Empty;
                // Convert.ToBoolean accepts "True" or "False" in any letter case; a missing
                // session value makes ToString throw, and the outer catch logs it with no file
                // written.
                bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (IsExcel == false)
                {
                    //loop if more excel sheets adds in the same workbook
                    int rowCount = dataset1.Tables[0].Rows.Count;
                    // An empty result makes this 0, so the loop body never runs and neither a file
                    // nor a link is produced.
                    int flag = rowCount;
                    int i = 0;
                    // Chunks are recordsPerSheet rows long, or the whole table when that value is
                    // 0; 25 rows at 10 per chunk gives rows 0-9, 10-19 and 20-24.
                    int step = recordsPerSheet > 0 ? recordsPerSheet : flag;
                    while (i < flag)
                    {
                        int start = i;
                        // end is inclusive and clamped to the last row index, so the final chunk
                        // can be shorter.
                        int end = Math.Min(i + step - 1, flag - 1);

                        // Each chunk is rendered with its own heading block and column header row,
                        // so every chunk in the file repeats the titles above its rows.
                        FileFormat = GenerateXlsFormat(start, end, CompanyName, reportTitle, strCriteria, "", "", dataset1, true, true, recordsPerSheet);
                        // Every chunk's HTML table is appended to the same file. SaveAsExcel then
                        // runs once, after the last chunk, and one download link is added for that
                        // file name.
                        StreamWriter txtfile = File.AppendText(strFilePath);
                        txtfile.WriteLine(FileFormat);
                        txtfile.Close();
                        if (i + step < flag) { i = i + step; continue; }

                        export.WriteToLog("SelsalixTableView: btnExcel_Click()", "Before SaveAsExcel");
                        // SaveAsExcel opens the appended HTML in Excel and saves it over the same
                        // path in Excel's workbook format, so the link below serves the converted
                        // file.
                        SaveAsExcel(strFilePath);
                        // The link path is relative to the page and matches the folder used for
                        // strFilePath.
                        string attahment = "ManualExcelsheet/" + excelFileName;
                        HyperLink link1 = new HyperLink();
                        link1.NavigateUrl = attahment;

                        link1.Target = "_blank";
                        link1.Text = "Download " + excelFileName;
                        link1.Style.Add("display", "block");
                        link1.Style.Add("color", "green");
                        downloadLinksPlaceholder.Controls.Add(link1);

                        i = i + step;
                    }
                }
                else
                {
                    //only excel file i.e. xlsx format
                    GenerateXlsxFormat(dataset1, strFilePath, CompanyName, reportTitle, "", "", "", true, true, string.Empty, recordsPerSheet);
                    // GenerateXlsxFormat has already saved and closed the workbook when it
                    // returns, so the link can be added straight away.
                    string attahment = "ManualExcelsheet/" + excelFileName;
                    HyperLink link1 = new HyperLink();
                    link1.NavigateUrl = attahment;

                    link1.Target = "_blank";
                    link1.Text = "Download " + excelFileName;
                    link1.Style.Add("display", "block");
                    link1.Style.Add("color", "green");
                    downloadLinksPlaceholder.Controls.Add(link1);
                }
                // Logged after either route, including when the HTML route wrote nothing because
                // the result was empty.
                export.WriteToLog("SelsalixTableView: btnExcel_Click()", "Download");
            }
        }

        catch (Exception ex)
        {
            // As in btnGenerate_Click, the inner exception's message is logged when one exists.
            export.WriteToLog("SelsalixTableView: btnExcel_Click()", (ex.InnerException ?? ex).Message);
        }
    }




    /// <summary>
    /// Builds an .xlsx workbook through Excel automation: six heading rows merged across the data
    /// width, column names in row 7 and data from row 8. Values are collected into an object array
    /// and each sheet is written in one Value2 assignment; when the row counter reaches the
    /// per-sheet limit the current sheet is written out and a new sheet is added after the last
    /// one. The finally block saves to strFilePath and shuts Excel down whether or not filling
    /// failed.
    /// </summary>
    public void GenerateXlsxFormat(DataSet ds, string strFilePath, string CName, string ReportTitle, string Control, string WC,
            string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType, int recordsPerSheet)
    {
        double result;
        int startPOS = 0;
        int recLen = 0;
        int colLen = 0;
        int flag = 0;
        bool Isdubul = false;
        string value = string.Empty;
        // Only the first table of the DataSet is exported.
        DataTable dt = ds.Tables[0];

        string wigetFileName = strFilePath; // Example: "myfile.xlsx"
        int y = 1;

        while (File.Exists(strFilePath)) // caution: no validity checking of filename iteself
        {
            strFilePath = Path.Combine(strFilePath, string.Format("{0}_{1}{2}", wigetFileName, y, ".xlsx"));
            y += 1;
        }

        Excel.Application oExcel = null;
        Excel.Workbook oWB = null;

        Excel.Worksheet oSheet = null;
        Object oMissing = System.Reflection.Missing.Value;
        // Excel is started before the try, so a failure to create the application or workbook goes
        // to the caller's catch instead of the finally below.
        oExcel = new Excel.Application();
        oExcel.SheetsInNewWorkbook = 1;
        oWB = oExcel.Workbooks.Add(oMissing);

        try
        {

            #region // Getting  Headings ; CName, ReportTitle,Control,WC and Criteria
            // Getting  Headings
            string[] arrHeading = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
            string[,] sHeading = new string[arrHeading.Length + 1, 1];
            // Getting Data into Array
            object[,] arr = new object[dt.Rows.Count + 1, dt.Columns.Count];
            //column header count
            string[,] arrCL = new string[1, dt.Columns.Count];
            string value2 = string.Empty;

            #endregion

            // sheetCount names the sheets Sheet1, Sheet2 and so on; flag is the row position
            // inside the current sheet's array.
            int sheetCount = 1;
            int Head_Row_Count = 0;
            int Head_Cell_Count = 0;

            #region // Headings Array Assign
            string Heading_Str;
            oSheet = (Excel.Worksheet)oWB.Sheets[1];
            oSheet.Name = "Sheet1";

            int k1 = 0;
            int k2 = 0;
            string valuesInOneRow = string.Empty;
            // k1 is incremented before it is used, so headings go to rows 1 to 6; with four data
            // columns each heading sits in a merged A-to-D range of its row.
            for (int i = 0; i < arrHeading.Length; i++)
            {
                Heading_Str = arrHeading[i];

                sHeading[k1, k2] = Heading_Str;

                k1 = k1 + 1;

                oSheet.get_Range("A" + k1, oSheet.get_Range(oSheet.Cells[k1, 1], oSheet.Cells[k1, dt.Columns.Count])).Merge(true);

                oSheet.get_Range("A" + k1, oSheet.get_Range(oSheet.Cells[k1, 1], oSheet.Cells[k1, dt.Columns.Count])).Value2 = Heading_Str;
            }


            // Colors the six heading rows across the full data width.
            oSheet.get_Range("A1", oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[6, dt.Columns.Count])).Font.Color = ColorTranslator.ToOle(Color.Chocolate);

            #endregion
            #region // Data Assign into Array


            foreach (DataRow dr in dt.Rows)
            {
                Head_Cell_Count++;


                // The test is true once flag reaches recordsPerSheet - 1, so with a limit of 10
                // the tenth row starts a new sheet and each full sheet holds 9 data rows.
                if (flag + 1 > recordsPerSheet - 1)
                {
                    if (isColumnHeader)
                    {
                        // arrCL is only filled on the first data row, so when the first sheet is
                        // flushed before that, its header row is still blank.
                        oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Value2 = arrCL;
                        oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Font.Bold = true;
                        oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.LightCyan);
                    }

                    // The text format is applied to the whole block before the array is written,
                    // from the headings down to Rows.Count + 8.
                    oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).NumberFormat = "@";
                    oSheet.get_Range(oSheet.Cells[8, 1], oSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).Value2 = arr;
                    oSheet.get_Range(oSheet.Cells[8, 1], oSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).EntireColumn.AutoFit();
                    // The new sheet is inserted after the current last sheet, so sheets stay in
                    // creation order.
                    Excel.Worksheet nextSheet = (Excel.Worksheet)oWB.Sheets.Add(System.Reflection.Missing.Value, oWB.Sheets[oWB.Sheets.Count], System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                    sheetCount++;
                    oSheet = nextSheet;
                    nextSheet.Name = "Sheet" + sheetCount;

                    flag = 0;
                    // A fresh array is allocated so rows from the previous sheet are not written
                    // again; it is sized for the whole table, and the unused rows go out as empty
                    // cells.
                    arr = new object[dt.Rows.Count + 1, dt.Columns.Count];
                }
                colLen = 0;
                startPOS = 0;
                Head_Row_Count++;

                foreach (DataColumn dc in dt.Columns)
                {
                    value2 = string.Empty;

                    // Column names are captured while the first row is processed.
                    if (Head_Row_Count == 1)
                    {
                        arrCL[0, colLen] = dt.Columns[colLen].ColumnName;
                        colLen++;
                    }
                    // DBNull values convert to an empty string and end up as empty cells.
                    if (!string.IsNullOrEmpty(dr[dc].ToString()))
                    {
                        value = dr[dc].ToString();
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    // Values that parse as a double become numbers; when every character is a
                    // digit or a dot and a dot is present, the value is stored as a decimal
                    // rounded to three places, so "12.34567" becomes 12.346 while "-1.5" stays the
                    // double -1.5.
                    if (!string.IsNullOrEmpty(value) && Double.TryParse(value, out result))
                    {
                        Isdubul = value.ToCharArray().All(ch => Char.IsDigit(ch) || ch == '.');

                        if (Isdubul && value.Contains("."))
                            arr[flag, startPOS] = Math.Round(Convert.ToDecimal(value), 3);
                        else
                            arr[flag, startPOS] = Convert.ToDouble(value);

                    }
                    else if (!string.IsNullOrEmpty(value) && DateTime.TryParse(value, out DateTime dtresult))
                    {
                        // Values that parse as dates are stored as text in dd-MMM-yyyy HH:mm:ss
                        // form.
                        value2 = dtresult.ToString("dd-MMM-yyyy HH:mm:ss");
                        arr[flag, startPOS] = value2.ToString().Trim();
                    }

                    else if (!string.IsNullOrEmpty(value) && DateTime.TryParse(value, out dtresult) && string.IsNullOrEmpty(strDateFormatType))
                    {
                        value2 = dtresult.ToString("dd-MMM-yyyy HH:mm:ss");
                        arr[flag, startPOS] = value2.ToString().Trim();
                    }
                    else if (!string.IsNullOrEmpty(value) && DateTime.TryParse(value, out dtresult) && !string.IsNullOrEmpty(strDateFormatType))
                    {
                        value2 = dtresult.ToString(strDateFormatType);
                        arr[flag, startPOS] = value2.ToString().Trim();
                    }
                    else if (!string.IsNullOrEmpty(value))
                    {
                        // Anything else non-empty is kept as trimmed text.
                        arr[flag, startPOS] = value.ToString().Trim();
                    }
                    else
                    {
                        arr[flag, startPOS] = "";
                    }

                    startPOS++;

                    // The raw values of the row are joined with commas for the per-row log entry
                    // written below.
                    valuesInOneRow += value + ",";
                }

                // One log write per data row; each call runs two settings queries and appends to
                // the day's log file, so large exports produce long logs.
                WriteToExcelErrorLog("GenerateExcelUsingExcelObject()", valuesInOneRow);
                valuesInOneRow = "";
                // flag moves to the next row slot of the current sheet's array.
                flag++;
            }
            // After the loop the last, possibly partial, sheet is written with the same header,
            // format and fill steps as a sheet break.
            if (isColumnHeader)
            {
                oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Value2 = arrCL;
                oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Font.Bold = true;
                oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.LightCyan);
            }
            oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).NumberFormat = "@";
            oSheet.get_Range(oSheet.Cells[8, 1], oSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).Value2 = arr;
            oSheet.get_Range(oSheet.Cells[8, 1], oSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).EntireColumn.AutoFit();



            #endregion
            // Logged only when every sheet was filled without an exception.
            WriteToExcelErrorLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            // The full exception text goes to the Excel log; the finally block still saves
            // whatever was written so far.
            WriteToExcelErrorLog("Excel downloaded failed", ex.ToString());
            WriteToExcelErrorLog("GenerateExcelUsingExcelObject()", "Error at row number=" + recLen + " and column Number=" + colLen + " and value =" + value);
        }
        finally
        {

            // Close with SaveChanges true writes the workbook to strFilePath, so a file exists
            // after a failure too, holding whatever was filled before it.
            if (oWB != null)
            {
                oWB.Close(true, strFilePath, Type.Missing);
                releaseObject(oWB);

            }

            if (oExcel != null)
            {
                // Quitting and releasing the application object ends the Excel process started
                // above for this request.
                oExcel.Quit();
                releaseObject(oExcel);
            }

        }

    }

    /// <summary>
    /// Returns HTML table text for rows startIndex to endIndex of each table in oDS, which
    /// btnExcel_Click appends to a file for Excel to open. When isColumnHeader is true each table
    /// gets a block of full-width title rows (company, title, time, Control, WC, Criteria) and a
    /// bordered table with a header row; data rows follow, with cell styling chosen by the isSrno
    /// and isColumnHeader combination. Only OdbcException is caught here; other exceptions reach
    /// the caller.
    /// </summary>
    public string GenerateXlsFormat(int startIndex, int endIndex, string CName, string ReportTitle, string Control, string WC,
             string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno, int recordsPerSheet)
    {
        // Reloads the style strings from session on every call, so each chunk uses the current
        // session styles.
        fetchExcelCss();
        StringBuilder strbExcel = null;
        // These session values mark how far the function got, for reading after a failure.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            strbExcel = new StringBuilder();

            // A DataSet with no tables returns an empty string.
            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // The company row spans as many columns as the first table has.
                strbExcel.Append("<table style=" + excelTable.ToString() + "><table>" +
                                     "<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName);

                // Every table in the DataSet is written, each limited to the same startIndex to
                // endIndex row range.
                for (int iCurrentTable = 0; iCurrentTable < oDS.Tables.Count; iCurrentTable++)
                {
                    int oDSColumnsCount = oDS.Tables[iCurrentTable].Columns.Count;
                    if (isColumnHeader)
                    {
                        strbExcel.Append("<tr><TD colspan=" + oDSColumnsCount + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                        strbExcel.Append("</TD></tr>");
                        strbExcel.Append("<tr><TD colspan=" + oDSColumnsCount + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString());
                        strbExcel.Append("</TD></tr>");
                        strbExcel.Append("<tr><TD colspan=" + oDSColumnsCount + " style=" + excelMainHeader.ToString() + ">" + Control);
                        strbExcel.Append("</TD></tr>");

                        strbExcel.Append("<tr><TD colspan=" + oDSColumnsCount + " style=" + excelTitle.ToString() + ">" + WC);
                        strbExcel.Append("</TD></tr>");
                        strbExcel.Append("<tr><TD colspan=" + oDSColumnsCount + " style=" + excelTitle.ToString() + ">" + Criteria);
                        strbExcel.Append("</TD></tr></table>");


                        // The data rows go into this second, bordered table opened inside the
                        // outer one.
                        strbExcel.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        strbExcel.Append("<tr style=" + excelHeader.ToString() + ">");


                        for (int iColumn = 0; iColumn <= oDS.Tables[iCurrentTable].Columns.Count - 1; iColumn++)
                        {
                            string colName = oDS.Tables[iCurrentTable].Columns[iColumn].ColumnName.ToString();
                            int startPOS = 0;

                            new TestMailImport();
                            string imAlias = colGroup;

                            if (!colName.Contains("-") || !colName.Contains("-"))
                            {
                                if (imAlias != null)
                                {
                                    if (imAlias.Contains("BRAND") || imAlias.Contains("BRANDALIAS") || imAlias.Contains("ITEMALIAS") || imAlias.Contains("ITEM"))
                                    {
                                        if (colName.Contains("~"))
                                        {
                                            startPOS = colName.IndexOf("~");
                                            string colName1 = colName.Substring(startPOS + 1);
                                            colName = colName1;
                                        }
                                    }
                                }
                            }


                            // With isSrno and isColumnHeader both true, header text is cleaned of
                            // ":{...}" markers. For "A:{x}B" the segment ":{x}" becomes "-",
                            // giving "A-B"; for ":{x}Total" the result "-Total" starts with "-",
                            // which is dropped, giving "Total". Any ':' left afterwards is
                            // removed.
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    string strCol = oDS.Tables[iCurrentTable].Columns[iColumn].ColumnName.ToString();
                                    int lastposOfBackTick = 0;
                                    if (strCol.IndexOf(":{") >= 0)
                                    {

                                        string strTemp = "";
                                        while (strCol.IndexOf(":{") >= 0)
                                        {
                                            startPOS = strCol.IndexOf("}");
                                            lastposOfBackTick = strCol.IndexOf(":{");
                                            strTemp = strCol.Substring(lastposOfBackTick, (startPOS + 1 - lastposOfBackTick));
                                            strCol = strCol.Replace(strTemp, "-");
                                            if (strCol.IndexOf("-") == 0)
                                            {
                                                startPOS = strCol.IndexOf("-");
                                                strTemp = strCol.Substring(startPOS + 1);
                                                strCol = strTemp;
                                            }

                                        }

                                        while (strCol.IndexOf(":") >= 0)
                                        {
                                            strTemp = strCol.Substring(strCol.IndexOf(":"), 1);
                                            strTemp = strCol.Replace(strTemp, "");
                                            strCol = strTemp;
                                        }
                                        strbExcel.Append("<td> " + strCol + " </td>");
                                    }
                                    else if (strCol.ToString().Contains("}"))
                                    {
                                        // A name holding '}' but no ":{" keeps the text from the
                                        // first '}' onward without braces; "{a}b" becomes "b".
                                        string sSubStr = strCol.Substring(strCol.IndexOf('}'), (strCol.Length - strCol.IndexOf('}')));

                                        strbExcel.Append("<td> " + sSubStr.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                    }
                                    else
                                    {
                                        strbExcel.Append("<td> " + strCol.ToString() + " </td>");
                                    }

                                }
                            }

                            // if you don't want HeaderCell "SL"
                            if (!isSrno)
                            {
                                // With isSrno false, a column named SL gets no header cell, and
                                // the data loop below skips it too, keeping both in line.
                                if (isColumnHeader && oDS.Tables[iCurrentTable].Columns[iColumn].ColumnName != "SL")
                                {
                                    strbExcel.Append("<td> " + oDS.Tables[iCurrentTable].Columns[iColumn].ColumnName.ToString() + " </td>");
                                }
                            }
                        }
                        strbExcel.Append("</tr>");
                    }

                    // endIndex is inclusive and the loop also stops at the table's last row; start
                    // 10 and end 19 gives ten rows when the table is long enough.
                    for (int iRow = startIndex; iRow <= endIndex && iRow < oDS.Tables[iCurrentTable].Rows.Count; iRow++)
                    {
                        // Once flag is set, the remaining cells of the row are skipped.
                        bool flag = false;
                        strbExcel.Append("<tr style = " + excelTD.ToString() + ">");

                        for (int iColumn = 0; iColumn <= oDS.Tables[iCurrentTable].Columns.Count - 1; iColumn++)
                        {
                            if (!flag)
                            {
                                // A cell counts as numeric when it parses as an int or a double.
                                bool numeric = IsNumeric(oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString());
                                string strSubTotal = "";
                                // The subtotal marker is read only for titles containing SALES
                                // SUMMARY, from the column whose name is in
                                // Session["SalesSubTotal"]; btnExcel_Click passes "Selsalix Table
                                // View", so it is not read for this page.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string subtotal = (string)HttpContext.Current.Session["SalesSubTotal"];

                                    if (subtotal == null || subtotal == "")
                                    {
                                        strSubTotal = "";
                                    }
                                    else
                                    {
                                        strSubTotal = oDS.Tables[iCurrentTable].Rows[iRow][subtotal].ToString();
                                    }

                                }
                                string str = oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString();
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // Rows marked SUBTOTAL, or cells holding SUBTOTAL or
                                        // GRANDTOTAL, use the total style.
                                        if (strSubTotal == "SUBTOTAL" || str == "SUBTOTAL" || str == "GRANDTOTAL")
                                        {

                                            if (numeric)
                                            {
                                                if (oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().Contains("."))
                                                {
                                                    strbExcel.Append("<td style=" + excelTotal.ToString() + ">" +
                                                    oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    // Integer totals have the two-decimal number format
                                                    // taken out of the total style, so whole numbers are
                                                    // not shown with .00.
                                                    strbExcel.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" +
                                                    oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() + "</td>");
                                                }

                                            }
                                            else
                                            {
                                                // Non-numeric totals swap "right" for "left" in the
                                                // style so text totals are left aligned.
                                                strbExcel.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" +
                                                oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() + "</td>");
                                            }
                                        }
                                        else if (numeric)
                                        {
                                            if (oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().Contains("."))
                                            {
                                                strbExcel.Append("<td >" + oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                strbExcel.Append("<td >" + oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().IndexOf(":") >= 0)
                                        {
                                            // Text with a ':' at position 14 or 15 is written as
                                            // it is; otherwise a ":{" marker means only the text
                                            // after the first ':' is kept.
                                            if (oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().IndexOf(":") != 14 && oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().IndexOf(":") != 15)
                                            {
                                                if (!oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().Contains(":{"))
                                                {
                                                    strbExcel.Append("<td align=left>" + oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    // "Code:{x}" has its first ':' at index 4, so "{x}"
                                                    // is written.
                                                    strbExcel.Append("<td align=left>" + oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().Substring(oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                strbExcel.Append("<td align=left>" + oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().StartsWith("}"))
                                        {
                                            // A leading '}' is dropped; "}abc" is written as
                                            // "abc".
                                            strbExcel.Append("<td align=left>" + oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().Substring(oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString().IndexOf("}") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            strbExcel.Append("<td align=left>" + oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() + "</td>");
                                        }
                                    }
                                }

                                // Without column headers, a cell holding GRANDTOTAL or
                                // AVAILABILITY ends output for the rest of that row, and a column
                                // named GRANDTOTAL is never written.
                                if (isSrno && !isColumnHeader && oDS.Tables[iCurrentTable].Columns[iColumn].ColumnName != "GRANDTOTAL")
                                {
                                    string RG = oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString();
                                    if (RG == "GRANDTOTAL" || RG == "AVAILABILITY")
                                    {
                                        flag = true;
                                    }
                                    else
                                    {
                                        strbExcel.Append("<td >" + oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() + "</td>");
                                    }
                                }
                                if (!isSrno)
                                {
                                    if (isColumnHeader && oDS.Tables[iCurrentTable].Columns[iColumn].ColumnName != "SL")
                                    {
                                        strbExcel.Append("<td >" + oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() +
                                                                "</td>");
                                    }

                                }

                                // Same rule when isSrno is false, which also leaves out a column
                                // named SL.
                                if (!isSrno && !isColumnHeader && oDS.Tables[iCurrentTable].Columns[iColumn].ColumnName != "SL" && oDS.Tables[iCurrentTable].Columns[iColumn].ColumnName != "GRANDTOTAL")
                                {

                                    string RG = oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString();
                                    if (RG == "GRANDTOTAL" || RG == "AVAILABILITY")
                                    {
                                        flag = true;
                                    }
                                    else
                                    {
                                        strbExcel.Append("<td >" + oDS.Tables[iCurrentTable].Rows[iRow][iColumn].ToString() + "</td>");
                                    }
                                }

                            }

                        }
                        strbExcel.Append("</tr>");

                    }
                }
                // Closes the outer table; the inner bordered table and its rows are closed inside
                // the loop.
                strbExcel.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (OdbcException f)
        {
            // An ODBC failure is logged and the text built so far is still returned.
            WriteToExcelErrorLog("Export_Master_Excel Function", f.ToString());
        }

        return strbExcel.ToString();
    }
    /// <summary>
    /// Returns true when the text parses as an int or a double in the current culture; "42" and
    /// "1e5" give true, "" and "abc" give false.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool nominalDays = Int32.TryParse(NDays, out int n);
        if (!nominalDays)
            nominalDays = Double.TryParse(NDays, out double d);
        return nominalDays;
    }
    /// <summary>
    /// Opens the HTML file written by btnExcel_Click in Excel and saves it again under the same
    /// path as a native workbook. When the IsExcelErrorDebug setting reads TRUE in any letter case,
    /// it also logs file sizes and the number of running Excel processes before and after. A
    /// missing setting row makes ToString throw on null; the general catch logs that and the file
    /// stays as HTML.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        // Stays empty until the setting is read, so failures before that point skip the debug log
        // lines in the catch blocks.
        string strErrorLogStatus = "";
        Excel.Application excelApp = null;
        try
        {
            string ConnectionStr = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection _connection = new OdbcConnection(ConnectionStr);
            try
            {
                _connection.Open();
                OdbcCommand _command = new OdbcCommand("select name from settings where id='IsExcelErrorDebug'", _connection);
                strErrorLogStatus = _command.ExecuteScalar().ToString();
            }
            finally
            {
                _connection.Close();
            }
            if (strErrorLogStatus.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog(" Test.aspx.cs :SaveAsExcel()", "Method Start ");
                if (File.Exists(strFilePath))
                {
                    FileInfo fiHTML = new FileInfo(strFilePath);
                    WriteToExcelErrorLog(strFilePath, "HTML File Size : ---- " + fiHTML.Length.ToString());
                }
                // Counting Excel processes before and after shows whether this call left an
                // instance running.
                Process[] processesByName = Process.GetProcessesByName("Excel");
                int __excelProcs = processesByName.Length;
                WriteToExcelErrorLog(" No. of Excel Processes already exist : ---- ", __excelProcs.ToString());
            }
            excelApp = new Excel.Application();
            if (strErrorLogStatus.ToUpper().Equals("TRUE"))
            {
                if (excelApp != null)
                {
                    WriteToExcelErrorLog("SaveAsExcel()", "Excel Object created ");
                }
            }
            excelApp.SheetsInNewWorkbook = 1;
            // Excel opens the HTML table text as a workbook.
            Excel.Workbook newWorkbook = excelApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            // Alerts are turned off so saving over the open file and the format change do not stop
            // on a dialog.
            excelApp.DisplayAlerts = false;
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            // xlWorkbookNormal is Excel's native workbook format, so the file under the same name
            // now holds a real workbook instead of HTML.
            newWorkbook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            if (strErrorLogStatus.ToUpper().Equals("TRUE"))
            {
                if (excelApp != null)
                {
                    WriteToExcelErrorLog(strFilePath, "File saved with Excel Object ");
                    FileInfo fiExcel = new FileInfo(strFilePath);
                    WriteToExcelErrorLog("Excel File Size : ---- ", fiExcel.Length.ToString());
                }
            }
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel()", " After Excel Saving");
            excelApp.DisplayAlerts = true;

            // The workbook is closed and both COM objects released explicitly before the process
            // check below.
            newWorkbook.Close(true, strFilePath, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();
            System.Runtime.InteropServices.Marshal.ReleaseComObject(newWorkbook);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
            // Set to null so the finally block does not quit Excel a second time.
            excelApp = null;
            if (strErrorLogStatus.ToUpper().Equals("TRUE"))
            {
                Process[] processs = Process.GetProcessesByName("Excel");
                int excelProcs = processs.Length;
                WriteToExcelErrorLog(" No. of Excel Processes after saving excel: ---- ", excelProcs.ToString());
                WriteToExcelErrorLog(" SelsalixTableView.aspx.cs :SaveAsExcel()", "Method End ");
            }
        }
        catch (System.Runtime.InteropServices.COMException eCom)
        {
            // COM failures are caught separately from other exceptions, but both are logged with
            // stack trace and message through export.WriteToLog.
            if (strErrorLogStatus.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog("Excel File Exception : ---- ", eCom.Message.ToString());
            }
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + eCom.StackTrace.ToString());
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + eCom.Message.ToString());
        }
        catch (Exception ex)
        {
            if (strErrorLogStatus.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog("Excel File Exception : ---- ", ex.Message.ToString());

            }
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            export.WriteToLog(" SelsalixTableView.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
        finally
        {
            // A failure before the release above still quits Excel, so no process is left running.
            if (excelApp != null)
            {
                excelApp.Quit();
                if (System.Runtime.InteropServices.Marshal.IsComObject(excelApp))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
            }
        }
    }

    /// <summary>
    /// Appends a timestamped entry to a daily log file, ExcelErrorLog_ followed by the date as
    /// yyyyMMdd and .txt, in the Log folder under the IMPORTPATH setting. Every call opens a
    /// connection and runs two settings queries; the REPORTPATH result is read and discarded. Any
    /// failure, including a missing setting row or a missing Log folder, is swallowed and nothing
    /// is written.
    /// </summary>
    public void WriteToExcelErrorLog(string FunctionName, string message)
    {
        // Both values stay empty strings, so the non-null branch below always runs and each line
        // starts with " ###  ### " before the function name.
        string strErrorLogStatus = "";
        string LoginGuid = "";
        try
        {
            string ConnectionStr = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection _connection = new OdbcConnection(ConnectionStr);
            string result1;
            try
            {
                _connection.Open();
                OdbcCommand _command = new OdbcCommand("select name from settings where id='REPORTPATH'", _connection);
                _command.ExecuteScalar().ToString();
                _command = new OdbcCommand("select name from settings where id='IMPORTPATH'", _connection);
                result1 = _command.ExecuteScalar().ToString();
            }
            finally
            {
                _connection.Close();
            }
            // The path is built by plain concatenation, so IMPORTPATH is expected to have no
            // trailing backslash; the Log folder is not created here.
            result1 = result1 + @"\Log\";
            string strName = "ExcelErrorLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
            if (!File.Exists(result1 + strName))
            {
                FileStream fs = File.Create(result1 + strName);
                fs.Close();
            }
            // Opened in append mode, so entries from all calls on the same day collect in one
            // file.
            TextWriter tw = new StreamWriter(result1 + strName, true);
            try
            {
                tw.WriteLine(@" ");
                tw.WriteLine(@" ------------------------------------------- ");
                tw.WriteLine(@" ");
                tw.WriteLine(DateTime.Now);
                if (strErrorLogStatus != null && LoginGuid != null)
                {
                    tw.WriteLine(strErrorLogStatus + " ### " + LoginGuid + " ### " + FunctionName + " ### " + message);
                }
                else
                {
                    tw.WriteLine(FunctionName + " ### " + message);
                }
            }
            finally
            {
                tw.Close();
            }

        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Builds a one-sheet workbook with the six headings in A1:A6, column names in row 7 and data
    /// from A8, saves it when closing in the finally block, and registers a script that opens the
    /// file in a new browser window. Column names are captured while the second data row is
    /// processed, so a table with one row gets a blank header row. A null heading makes ToString
    /// throw, which is logged while the finally still saves the workbook.
    /// </summary>
    public void GenerateExcelUsingExcelObject1(DataSet ds, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno)
    {
        DataTable dt = ds.Tables[0];
        Excel.Application oExcel = null;
        Excel.Workbook oWB = null;
        Excel.Worksheet oSheet = null;
        Object oMissing = System.Reflection.Missing.Value;
        oExcel = new Excel.Application();
        oExcel.SheetsInNewWorkbook = 1;
        oWB = oExcel.Workbooks.Add(oMissing);
        oSheet = (Excel.Worksheet)(oWB.Worksheets.get_Item(1));
        // The file goes to the same ManualExcelsheet folder as the other exports, and the popup
        // opens it by the matching relative path.
        string excelPath = Server.MapPath(@"~/ManualExcelsheet");
        string excelpath = Path.Combine(excelPath, fileName);
        string virtualPath = "ManualExcelsheet/" + fileName;
        string value = "";
        try
        {
            int k1 = 0;
            int recCnt = 0;
            int flag1 = 0;
            string[] arrHeading = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString(), Control, WC, Criteria };
            string[,] sHeading = new string[arrHeading.Length + 1, 1];
            // One row more than the data is allocated; the extra row is written as empty cells.
            object[,] arr = new object[dt.Rows.Count + 1, dt.Columns.Count];
            string[,] arrCL = new string[1, dt.Columns.Count];

            #region // Headings Array Assign
            string Heading_Str;
            int k2 = 0;

            for (int i1 = 0; i1 < arrHeading.Length; i1++)
            {
                Heading_Str = arrHeading[i1].ToString();
                sHeading[k1, k2] = Heading_Str;
                k1 = k1 + 1;
            }


            #endregion
            #region // Data Assign into Array

            foreach (DataRow row in dt.Rows)
            {
                k1 = 0;
                k2 = 0;
                flag1 = flag1 + 1;

                foreach (DataColumn col in dt.Columns)
                {
                    if (flag1 == 2)
                    {
                        arrCL[0, k1] = dt.Columns[k1].ColumnName;
                        k1++;
                    }
                    value = row[col].ToString();

                    // A value goes in as a number only if it matches the IsNumber pattern, holds
                    // no "..", and parses as a decimal. With ',' as the group separator,
                    // "1,234.5678" parses as 1234.5678 and is rounded to 1234.568; a matching
                    // value that does not parse, such as "1.2.3", stays text.
                    if (IsNumber(value) && !value.Contains(".."))
                    {
                        bool result = decimal.TryParse(value, out decimal d);
                        if (result)
                        {
                            if (value.Contains("."))
                                arr[recCnt, k2] = Math.Round(Convert.ToDecimal(value), 3);
                            else
                                arr[recCnt, k2] = Convert.ToDouble(value);
                        }
                        else
                        {
                            arr[recCnt, k2] = value.ToString().Trim();//trim all!
                        }

                    }
                    else
                    {
                        arr[recCnt, k2] = value.ToString().Trim();//trim all!
                    }


                    k2++;
                }

                recCnt = recCnt + 1;
            }
            export.WriteToLog("GenerateExcelUsingExcelObject() : After Forloop data assign in array ", arr.ToString());
            // The headings array is written as one column of six cells; sHeading has seven rows,
            // and only the first six fit the range.
            oSheet.get_Range("A1", oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[6, 1])).Value2 = sHeading;
            oSheet.get_Range("A1", oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[6, 1])).Font.Color = ColorTranslator.ToOle(Color.Chocolate);
            export.WriteToLog("GenerateExcelUsingExcelObject() : After Header written in excel sheet ", sHeading.ToString());
            if (isColumnHeader)
            {
                oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Value2 = arrCL;
                oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Font.Bold = true;
                oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.LightCyan);
                export.WriteToLog("GenerateExcelUsingExcelObject() : After Column header written in excel sheet ", "");
            }
            // Data rows are written from row 8 in one Value2 assignment of the whole array.
            oSheet.get_Range("A8", oSheet.get_Range(oSheet.Cells[8, 1], oSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count])).Value2 = arr;
            export.WriteToLog("GenerateExcelUsingExcelObject() : After Value written in excel sheet ", "");

            #endregion
            #region // Open with New Window
            // The window.open script points at the relative path of the saved file and is run by
            // the browser when the response loads.
            string popupScript = "<script language=JavaScript>window.open('" + virtualPath + "','ManualExcelsheet" +
                        "','width=1010" + ",height=710" + ",top=0" + ",left=0" +
                        ",toolbar=yes" + ",scrollbars=yes" +
                        ",menubar=yes" + ",location=center" +
                        ",resizable=yes,status=yes');</script>";


            // The key "clientScript" is registered at most once per page, so a second call in the
            // same request adds no second popup.
            if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
            }

            export.WriteToLog("", "Excel file downloaded successfully");


            #endregion


        }
        catch (Exception ex)
        {
            export.WriteToLog("GenerateExcelUsingExcelObject() : Excel downloaded failed ", ex.ToString());
        }
        finally
        {
            // Closing with SaveChanges true writes the workbook to excelpath, so the file exists
            // even when filling failed.
            oWB.Close(true, excelpath, System.Type.Missing);
            oExcel.Workbooks.Close();
            oExcel.Quit();
            releaseObject(oExcel);
            releaseObject(oWB);
            releaseObject(oSheet);
        }
    }

    /// <summary>
    /// Builds a one-sheet workbook in the same layout as GenerateXlsxFormat (merged headings in
    /// rows 1-6, column names in row 7, data from row 8) but without splitting into sheets or
    /// logging each row. Column names are captured while the second data row is processed, so with
    /// one row the header row stays blank. The finally block saves to strFilePath and shuts Excel
    /// down.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string strFilePath, string CName, string ReportTitle,
           string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)

    {
        double result;
        int startPOS = 0;
        int recLen = 0;
        int colLen = 0;
        int flag = 0;
        bool Isdubul = false;
        string value = string.Empty;
        // Only the first table of the DataSet is exported.
        DataTable dt = ds.Tables[0];

        Excel.Application oExcel = null;
        Excel.Workbook oWB = null;

        Excel.Worksheet oSheet = null;
        Object oMissing = System.Reflection.Missing.Value;
        oExcel = new Excel.Application();
        oExcel.SheetsInNewWorkbook = 1;
        oWB = oExcel.Workbooks.Add(oMissing);
        oSheet = (Excel.Worksheet)(oWB.Worksheets.get_Item(1));

        try
        {
            #region // Getting  Headings ; CName, ReportTitle,Control,WC and Criteria
            // Getting  Headings
            string[] arrHeading = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
            string[,] sHeading = new string[arrHeading.Length + 1, 1];
            // Getting Data into Array
            object[,] arr = new object[dt.Rows.Count + 1, dt.Columns.Count];
            //column header count
            string[,] arrCL = new string[1, dt.Columns.Count];
            string value2 = string.Empty;
            #endregion
            #region // Headings Array Assign
            string Heading_Str;
            int k1 = 0;
            int k2 = 0;
            for (int i = 0; i < arrHeading.Length; i++)
            {
                Heading_Str = arrHeading[i];

                sHeading[k1, k2] = Heading_Str;

                k1 = k1 + 1;

                oSheet.get_Range("A" + k1, oSheet.get_Range(oSheet.Cells[k1, 1], oSheet.Cells[k1, dt.Columns.Count])).Merge(true);

                oSheet.get_Range("A" + k1, oSheet.get_Range(oSheet.Cells[k1, 1], oSheet.Cells[k1, dt.Columns.Count])).Value2 = Heading_Str;

            }
            oSheet.get_Range("A1", oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[6, dt.Columns.Count])).Font.Color = ColorTranslator.ToOle(Color.Chocolate);
            #endregion
            #region // Data Assign into Array
            // An empty table still gets the headings and a header row, and an array of empty cells
            // is written below them.
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    value = string.Empty;
                    colLen = 0;
                    startPOS = 0;
                    flag++;

                    foreach (DataColumn dc in dt.Columns)
                    {

                        value2 = string.Empty;

                        // flag counts rows processed so far, so this is true only on the second
                        // data row.
                        if (flag == 2)
                        {
                            arrCL[0, colLen] = dt.Columns[colLen].ColumnName;
                            colLen++;
                        }
                        if (!string.IsNullOrEmpty(dr[dc].ToString()))
                        {
                            value = dr[dc].ToString();
                        }
                        else
                        {
                            value = string.Empty;
                        }
                        // Numeric values follow the same rule as in GenerateXlsxFormat: all digits
                        // and a dot gives a decimal rounded to three places, anything else that
                        // parses becomes a double.
                        if (!string.IsNullOrEmpty(value) && Double.TryParse(value, out result))
                        {
                            Isdubul = value.ToCharArray().All(ch => Char.IsDigit(ch) || ch == '.');
                            if (Isdubul && value.Contains("."))
                                arr[recLen, startPOS] = Math.Round(Convert.ToDecimal(value), 3);
                            else
                                arr[recLen, startPOS] = Convert.ToDouble(value);
                        }
                        else if (!string.IsNullOrEmpty(value) && DateTime.TryParse(value, out DateTime dtresult))
                        {
                            // Dates are written as text in dd-MMM-yyyy HH:mm:ss form.
                            value2 = dtresult.ToString("dd-MMM-yyyy HH:mm:ss");
                            arr[recLen, startPOS] = value2.ToString().Trim();
                        }

                        else if (!string.IsNullOrEmpty(value) && DateTime.TryParse(value, out dtresult) && string.IsNullOrEmpty(strDateFormatType))
                        {
                            value2 = dtresult.ToString("dd-MMM-yyyy HH:mm:ss");
                            arr[recLen, startPOS] = value2.ToString().Trim();
                        }
                        else if (!string.IsNullOrEmpty(value) && DateTime.TryParse(value, out dtresult) && !string.IsNullOrEmpty(strDateFormatType))
                        {
                            value2 = dtresult.ToString(strDateFormatType);
                            arr[recLen, startPOS] = value2.ToString().Trim();
                        }
                        else if (!string.IsNullOrEmpty(value))
                        {
                            arr[recLen, startPOS] = value.ToString().Trim();
                        }
                        else
                        {
                            arr[recLen, startPOS] = "";
                        }
                        startPOS++;

                    }

                    recLen++;
                }
            }
            if (isColumnHeader)
            {
                oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Value2 = arrCL;
                oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Font.Bold = true;
                oSheet.get_Range(oSheet.Cells[7, 1], oSheet.Cells[7, dt.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.LightCyan);
            }
            // The text format is set over the whole block before the values are assigned.
            oSheet.get_Range(oSheet.Cells[1, 1], oSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).NumberFormat = "@";
            oSheet.get_Range(oSheet.Cells[8, 1], oSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).Value2 = arr;
            oSheet.get_Range(oSheet.Cells[8, 1], oSheet.Cells[dt.Rows.Count + 8, dt.Columns.Count]).EntireColumn.AutoFit();

            #endregion
            export.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            export.WriteToLog("Excel downloaded failed", ex.ToString());
            export.WriteToLog("GenerateExcelUsingExcelObject()", "Error at row number=" + recLen + " and column Number=" + colLen + " and value =" + value);
        }
        finally
        {
            // The workbook is saved as it is closed, even when filling failed.
            oWB.Close(true, strFilePath, System.Type.Missing);
            oExcel.Workbooks.Close();
            oExcel.Quit();
            releaseObject(oExcel);
            releaseObject(oWB);
            releaseObject(oSheet);
        }
    }
    /// <summary>
    /// Returns true for text made only of leading minus signs followed by digits, commas and dots;
    /// "1,234.5", "--5" and "1.2.3" match, while "", "1e5" and "+5" do not.
    /// </summary>
    public bool IsNumber(string strValue)
    {
        Regex objNotNumberPattern = new Regex(@"^-*[0-9,\.]+$");
        if (objNotNumberPattern.IsMatch(strValue))
            return true;
        else
            return false;
    }

    /// <summary>
    /// Clean up Excel Object
    /// </summary>
    /// <param name="exbook"></param>
    private void releaseObject(object exbook)
    {
        // Releases one COM reference and swallows any error from the release, so it can be called
        // on each Excel object in turn without stopping at a failure.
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
            // GC.Collect runs on every call, including when the release failed, so that COM
            // wrappers no longer referenced are collected.
            GC.Collect();
        }
    }
    /// <summary>
    /// Reset Values
    /// </summary>
    protected void ResetValues()
    {
        // Binding a null source empties the grid; Session["dsSelsalixTableView"] is not cleared,
        // so paging or an export afterwards still uses the last generated result.
        dgSelsalixTableView.DataSource = null;
        dgSelsalixTableView.DataBind();
        navigatorSetting(false);
        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;
    }
}
