/*
 * Backs a page for defining the columns of a template. Each entry has a name, width and sequence,
 * a base table and column chosen from INFORMATION_SCHEMA, an optional reference table, column and
 * group, a validation rule and a set of flags. With a template id in the query string, adds, edits
 * and deletes go straight to SelsalixTemplateDetails and SelsalixTemplateDetailsvalidation inside
 * SqlClient transactions, and edits and deletes are audited. Without an id, entries live only in
 * the DataTable under Session["ColumnDetails"]. Every handler reads, replaces and rebinds that
 * session table, and btnAddGrid's text, "Add" or "Update", carries edit mode between requests.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text.RegularExpressions;



public partial class SelsalixTemplateColumnDetails : System.Web.UI.Page
{
    /// <summary>
    /// Helper objects that take a connection string and SQL text (ExecuteSQL, GetIntID,
    /// ReturnScaler, ExecuteSQLQuery, Search); exp writes caught exceptions to a log under a
    /// location label.
    /// </summary>
    GenClass cmGen = new GenClass();
    CustomerClass cmCust = new CustomerClass();
    Export exp = new Export();
    /// <summary>
    /// Scratch row shared by the add paths and BindDll, which build a new row into it before adding
    /// it to a table; like every field here it starts fresh on each request because the page object
    /// is recreated.
    /// </summary>
    DataRow dr;
    /// <summary>
    /// Working copy of the column entries. Page_Load gives it nineteen untyped, so string, columns
    /// on every request; later it is replaced by the session table (in ValidData, BindGrid,
    /// RowEditing) or by query results, so its layout depends on the path taken.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    SqlCommand sqlcommand1;
    /// <summary>
    /// Reused for query results by several methods; BindDll and BindDll2 overwrite it, so its
    /// contents are only current right after the call that filled it.
    /// </summary>
    DataSet dsTableInfo = new DataSet();
    /// <summary>
    /// Holds the transaction of the current insert, update or delete; each use wraps it in a using
    /// block, so it is disposed when that block ends.
    /// </summary>
    SqlTransaction sqlTrans;
    DataTable dtBaseTableList = new DataTable();
    DataTable dtReferenceTableList = new DataTable();
    DataTable dtOldTable = new DataTable();
    string strQuery = string.Empty;
    OdbcConnection con;
    OdbcCommand cm;
    /// <summary>
    /// strConn feeds the ODBC connection con and the helper calls, strSqlConn the SqlConnection
    /// objects used for transactional writes; message and script carry the text of the browser
    /// alert the page raises.
    /// </summary>
    string strConn, strSqlConn, strLoginId, message, script;
    string sql = "";
    int intSeq;
    public static int index;

    /// <summary>
    /// Runs on every request. The columns are added each time because dtMasterInfo is new per
    /// request, and the first entry of a template without an id is added to this empty shape. Only
    /// the first visit fills the dropdowns and, when an id is given, loads the saved entries.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        con = new OdbcConnection(strConn);
        try
        {
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("ColumnWidth");
            dtMasterInfo.Columns.Add("Sequence");
            dtMasterInfo.Columns.Add("BaseTable");
            dtMasterInfo.Columns.Add("BaseTableColumn");
            dtMasterInfo.Columns.Add("ReferenceTable");
            dtMasterInfo.Columns.Add("ReferenceColumn");
            dtMasterInfo.Columns.Add("DefaultValue");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("CriteriaClause");
            dtMasterInfo.Columns.Add("RuleId");
            dtMasterInfo.Columns.Add("ValidationMessage");
            dtMasterInfo.Columns.Add("Visible");
            dtMasterInfo.Columns.Add("IsNumericValidation");
            dtMasterInfo.Columns.Add("IsBit");
            dtMasterInfo.Columns.Add("IsIDValidation");
            dtMasterInfo.Columns.Add("IsDuplicate");
            dtMasterInfo.Columns.Add("IsCompulsory");
            dtMasterInfo.Columns.Add("IsPrimary");

            dtBaseTableList.Columns.Add("BaseTable");
            dtReferenceTableList.Columns.Add("ReferenceTable");

            strLoginId = (string)Session["LoginId"];
            if (!Page.IsPostBack)
            {
                fillCombo();
                // Any non-empty id switches the page to the database-backed mode; without one,
                // entries stay in the session table only.
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    try
                    {
                        Session["ErrorLocation"] = "SelsalixTemplateColumnDetails ASPX.CS Class, Page_load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";

                        Session["ErrorPosition"] = "After OdbcConnection Open";
                        // Joins each detail row to its validation row on Id = TemplateDetailsId,
                        // so an entry with no validation row is not listed. TemplateId() keeps
                        // only integer text in the concatenated filter, turning a non-numeric id
                        // into 0. Rows come back ordered by stored Sequence, with Id first and
                        // ColumnName second.
                        string sqlSelect = "select SelsalixTemplateDetails.Id, ColumnName,ColumnWidth,SelsalixTemplateDetails.Sequence as Sequence,BaseTable,BaseTableColumn,ReferenceTable,ReferenceColumn,DefaultValue,GroupId,CriteriaClause,RuleId,ValidationMessage,Visible,IsNumericValidation,IsBit,IsIDValidation,IsDuplicate,IsCompulsory,IsPrimary from SelsalixTemplateDetails,SelsalixTemplateDetailsValidation where SelsalixTemplateDetails.Id=TemplateDetailsId and TemplateMasterId=" + TemplateId() + " order by SelsalixTemplateDetails.Sequence";
                        dsTableInfo = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], sqlSelect);
                        dtMasterInfo = dsTableInfo.Tables[0];
                        dtOldTable = dtMasterInfo;
                        // From here on the session copy is what ValidData, the grid events and
                        // BindGrid read.
                        Session["ColumnDetails"] = dtMasterInfo;

                        Session["ErrorPosition"] = "After ExecuteReader";
                        con.Open();
                        // Proposes the next sequence as the row count plus one: four saved entries
                        // give 5.
                        txtColumnSequance.Text = Convert.ToString(dtMasterInfo.Rows.Count + 1);
                        gvColumnDetails.DataSource = dtMasterInfo;
                        gvColumnDetails.DataBind();
                        btnReset.Visible = true;
                        lblMode.Text = "Update";
                        btnCancel.Visible = true;
                        btnSave.Visible = true;
                        btnCancel1.Visible = false;
                    }
                    catch (OdbcException Ex)
                    {
                        // Only ODBC failures are caught here; any other exception, such as one
                        // from cmCust.Search, goes to the outer catch. Either way the mode label
                        // and buttons set after the failing step are left as they were.
                        exp.WriteToLog("SelsalixTemplateColumnDetails ASPX.CS Class, Page_load Event", Ex.ToString());
                    }

                }
                else
                {
                    // New-template mode: Save and Cancel are hidden and btnCancel1 is shown in
                    // their place.
                    btnReset.Visible = true;
                    btnReset.Text = "Reset";
                    lblMode.Text = "Add: New ";
                    btnCancel.Visible = false;
                    btnSave.Visible = false;
                    btnCancel1.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

        }
    }

    /// <summary>
    /// Returns the query-string id only when it is missing, empty or parses as an int, otherwise
    /// "0", so the result can be pasted into SQL filters: "15" gives "15", "15;x" gives "0", and a
    /// missing id gives null, which clearControl tests with IsNullOrEmpty. int.TryParse also
    /// accepts surrounding spaces and a sign, so " -3" comes back unchanged.
    /// </summary>
    private string TemplateId()
    {
        string id = Request.QueryString["id"];
        int value;
        if (string.IsNullOrEmpty(id) || int.TryParse(id, out value))
        {
            return id;
        }
        return "0";
    }

    /// <summary>
    /// Doubles every single quote so a value can sit inside a quoted SQL literal: it's becomes
    /// it''s. A null comes back as null, which string concatenation turns into an empty literal.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Renumbers Sequence to 1..n in current row order and rebinds the grid. Any existing Sequence
    /// column is dropped and the rows are merged into a new table whose first column is an
    /// auto-increment Int32, so rows holding sequences 2, 5 and 9 get 1, 2 and 3. The new table
    /// replaces the session copy, which is why session tables built here start with Sequence
    /// followed by ColumnName.
    /// </summary>
    public void AddAutoIncrementColumn(DataTable dtNew)
    {
        DataTable dtTemp = new DataTable();
        DataColumn column = new DataColumn();
        try
        {
            string[] columnNames = dtNew.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray();
            foreach (string strColumn in columnNames)
            {
                if (strColumn == "Sequence")
                {
                    dtNew.Columns.Remove("Sequence");
                    break;
                }
            }
            // AcceptChanges also removes rows marked Deleted, so a row deleted in RowDeleting is
            // gone before the merge and takes no number.
            dtNew.AcceptChanges();

            // Seed 1 and step 1 number the merged rows 1, 2, 3, ... in the order Merge adds them.
            column.ColumnName = "Sequence";
            column.DataType = typeof(System.Int32);
            column.AutoIncrement = true;
            column.AutoIncrementSeed = 1;
            column.AutoIncrementStep = 1;
            dtTemp.Columns.Add(column);
            // dtTemp has no primary key, so Merge appends every row of dtNew and adds its other
            // columns after Sequence in their existing order.
            dtTemp.Merge(dtNew);
            dtTemp.AcceptChanges();
            gvColumnDetails.DataSource = dtTemp;
            gvColumnDetails.DataBind();
            Session["ColumnDetails"] = dtTemp;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :AddAutoIncrementColumn function ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Handlers are attached before base.OnInit runs, so they are in place for the rest of the page
    /// life cycle.
    /// </summary>
    protected override void  OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Attaches the Reset and first Cancel clicks and the Load event to their handlers.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Fills the four dropdowns on first load. The table list is one comma-separated string from
    /// the settings row, so both table dropdowns offer the same names; "A,B" gives A and B. Each
    /// list gets a placeholder at index 0, which ValidData treats as no choice and clearControl
    /// returns to.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "SelsalixTemplateColumnDetails ASPX.CS Class, FillCombo Function";
        Session["ErrorPosition"] = "Before FillDropDown For Octroi Zone";
        List<string> ColumnList = new List<string>();
        try
        {
            con.Open();

            OdbcCommand TablesList = new OdbcCommand("select Name from settings where id='SelsalixTemplateMasterTableList'", con);
            // If the settings row is missing, ExecuteScalar returns null and ToString throws a
            // NullReferenceException; that is not an OdbcException, so it passes this catch and
            // reaches Page_Load's outer catch, leaving the later dropdowns unfilled.
            string Value = TablesList.ExecuteScalar().ToString();
            string[] tables = Value.Split(',');

            //For Base Table 
            Session["ErrorPosition"] = "Before FillDropDown For Base Table";
            ddlBaseTable.DataSource = tables;
            ddlBaseTable.DataBind();
            // The placeholder is the label text without its last two characters, so a label
            // reading "Base Table :" gives "Select Base Table".
            ddlBaseTable.Items.Insert(0, "Select " + lblBaseTable.Text.Substring(0, lblBaseTable.Text.Length - 2));
            ddlBaseTableColumn.Items.Insert(0, "Select " + lblBaseTable.Text.Substring(0, lblBaseTable.Text.Length - 2));
            if (ddlBaseTable.Items.Count > 0)
            {
                // Fills the column list for the current selection, which right after the insert is
                // the placeholder at index 0; unless a table bears that name, the column list ends
                // up holding only its own placeholder.
                ddlBaseTable_SelectedIndexChanged(ddlBaseTable, new EventArgs());
            }

            //For Reference Table 
            Session["ErrorPosition"] = "Before FillDropDown For Reference Table";
            ddlReferenceTable.DataSource = tables;
            ddlReferenceTable.DataBind();
            ddlReferenceTable.Items.Insert(0, "Select " + lblReferenceTable.Text.Substring(0, lblReferenceTable.Text.Length - 2));
            ddlReferenceTableColumn.Items.Insert(0, "Select " + lblReferenceTable.Text.Substring(0, lblReferenceTable.Text.Length - 2));

            //For GroupId 
            Session["ErrorPosition"] = "Before FillDropDown For GroupId";
            // GroupId is aliased to GroupName so it matches the text field bound below; distinct
            // keeps each group once.
            ddlGroupId.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct GroupId as GroupName from subgroupmaster");
            ddlGroupId.DataTextField = "GroupName";
            ddlGroupId.DataBind();
            ddlGroupId.Items.Insert(0, "Select GroupId");

            //For Validation RuleId
            Session["ErrorPosition"] = "Before FillDropDown For Validation RuleId";
            ddlValRuleId.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct RuleID from TemplateRules");
            ddlValRuleId.DataTextField = "RuleID";
            ddlValRuleId.DataBind();
            ddlValRuleId.Items.Insert(0, "Select RuleId");


        }

        catch (OdbcException Ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails ASPX.CS Class, FillCombo Function", Ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {

                con.Close();
            }
        }
    }
    /// <summary>
    /// Checks the form in a fixed order and stops at the first failure, raising a browser alert
    /// through a startup script and returning false. It also loads Session["ColumnDetails"] into
    /// dtMasterInfo when present, and btnAddGrid_Click relies on that for its session-only add and
    /// update paths.
    /// </summary>
    public bool ValidData()
    {
        int value;
        List<int> NoList = new List<int>();
        Regex objAlphaPattern = new Regex(@"^\d$");

        // Any int passes, including 0 and negatives; surrounding spaces are trimmed first.
        if (!int.TryParse(txtColumnSequance.Text.Trim(), out value))
        {
            message = "Sequence must be numeric";
            script = string.Format("alert('{0}');", message);
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
            return false;
        }
        if (txtColumnName.Text.ToString() == null || txtColumnName.Text.ToString() == "")
        {
            message = "Please enter Column Name";
            script = string.Format("alert('{0}');", message);
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
            return false;
        }
        if (txtColumnWidth.Text.ToString() == null || txtColumnWidth.Text.ToString() == "")
        {
            message = "Please enter Column Width";
            script = string.Format("alert('{0}');", message);
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
            return false;
        }
        if (!int.TryParse(txtColumnWidth.Text.Trim(), out value))
        {
            message = "column width must be numeric";
            script = string.Format("alert('{0}');", message);
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
            return false;
        }
        // Index 0 is the placeholder inserted when the list was filled, so it means nothing was
        // chosen; reference table, reference column and group are optional and not checked.
        if (ddlBaseTable.SelectedIndex == 0)
        {
            message = "BaseTable not selected";
            script = string.Format("alert('{0}');", message);
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
            return false;
        }
        if (ddlBaseTableColumn.SelectedIndex == 0)
        {
            message = "BaseTableColumn not selected";
            script = string.Format("alert('{0}');", message);
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
            return false;
        }
        if (ddlValRuleId.SelectedIndex == 0)
        {
            message = "select RuleId";
            script = string.Format("alert('{0}');", message);
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
            return false;
        }
        if (Session["ColumnDetails"] != null)
        {
            dtMasterInfo = (DataTable)Session["ColumnDetails"];
            // Counts session rows with the same trimmed name, leaving out the row being edited
            // when the button says Update (its table position equals the grid EditIndex). Editing
            // row 2 while keeping its name "Code" finds no clash; adding "Code" again finds one.
            // The == comparison is case-sensitive, so "code" and "Code" differ.
            EnumerableRowCollection<DataRow> query = from db in dtMasterInfo.AsEnumerable()
                                                     where db.Field<string>("ColumnName") == txtColumnName.Text.ToString().Trim()
                                                     && !(btnAddGrid.Text == "Update" && dtMasterInfo.Rows.IndexOf(db) == gvColumnDetails.EditIndex)
                                                     select db;
            int count = query.Count();
            if (count != 0)
            {
                message = "Column name exist!!!";
                script = string.Format("alert('{0}');", message);
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Saves the form entry. The button text picks add or update, and the query-string id picks
    /// where the change goes: with an id, to the database in one transaction followed by a grid
    /// reload; without one, only to the session table. When ValidData fails, only the visibility
    /// changes above take effect.
    /// </summary>
    protected void btnAddGrid_Click(object sender, EventArgs e)
    {
        OdbcCommand cmd = new OdbcCommand();
        OdbcConnection SqlCon = new OdbcConnection();
        lblErrorMsg.Text = "";
        SqlCon.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        btnAddToDtails.Visible = true;
        btnSave.Visible = true;
        btnCancel.Visible = true;
        try
        {
            con.Open();

            if (ValidData() == true)
            {

                if (btnAddGrid.Text == "Add")
                {
                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        using (SqlConnection connection = new SqlConnection(strSqlConn))
                        {
                            string ReferenceTable;
                            string ReferenceColumn;
                            string GroupId;
                            // An optional reference table, reference column or group left at its
                            // placeholder is stored as an empty string, not a null.
                            if ((ddlReferenceTable.SelectedIndex == 0))
                            {
                                ReferenceTable = "";
                            }
                            else
                            {
                                ReferenceTable = ddlReferenceTable.SelectedItem.Text.Trim();
                            }
                            if ((ddlReferenceTableColumn.SelectedIndex == 0))
                            {
                                ReferenceColumn = "";
                            }
                            else
                            {
                                ReferenceColumn = ddlReferenceTableColumn.SelectedItem.Text.Trim();
                            }

                            if ((ddlGroupId.SelectedIndex == 0))
                            {
                                GroupId = "";
                            }
                            else
                            {
                                GroupId = ddlGroupId.SelectedItem.Text.Trim();
                            }

                            int count;
                            //insert
                            connection.Open();
                            // Both inserts share this transaction, so a details row is not kept
                            // without its validation row: if either throws, Commit is skipped and
                            // disposing the transaction at the end of the using block rolls both
                            // back.
                            sqlTrans = connection.BeginTransaction();
                            using (SqlTransaction Transaction = sqlTrans)
                            {
                                try
                                {
                                    int sequence = Convert.ToInt32(txtColumnSequance.Text);
                                    // The trailing select scope_identity() returns the Id
                                    // generated by this insert in this scope; ExecuteScalar hands
                                    // it back as a decimal, which Convert.ToInt32 turns into the
                                    // key for the validation row.
                                    sql = "insert into SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable,ReferenceColumn,GroupId,CriteriaClause,Sequence,BaseTable,BaseTableColumn,DefaultValue,Visible,IsPrimary) values(@TemplateMasterId,@ColumnName,@ReferenceTable,@ReferenceColumn,@GroupId,@CriteriaClause,@Sequence,@BaseTable,@BaseTableColumn,@DefaultValue,@Visible,@IsPrimary) select scope_identity(); ";
                                    sqlcommand1 = new SqlCommand(sql, connection);
                                    sqlcommand1.Transaction = sqlTrans;
                                    sqlcommand1.Parameters.AddWithValue("@TemplateMasterId", Request.QueryString["id"]);
                                    sqlcommand1.Parameters.AddWithValue("@ColumnName", txtColumnName.Text.Trim().ToString());
                                    sqlcommand1.Parameters.AddWithValue("@ReferenceTable", ReferenceTable);
                                    sqlcommand1.Parameters.AddWithValue("@ReferenceColumn", ReferenceColumn);
                                    sqlcommand1.Parameters.AddWithValue("@GroupId", GroupId);
                                    sqlcommand1.Parameters.AddWithValue("@CriteriaClause", txtCriteriaCluase.Text.ToString().Trim());
                                    sqlcommand1.Parameters.AddWithValue("@Sequence", sequence);
                                    sqlcommand1.Parameters.AddWithValue("@BaseTable", ddlBaseTable.SelectedItem.ToString());
                                    sqlcommand1.Parameters.AddWithValue("@BaseTableColumn", ddlBaseTableColumn.SelectedItem.ToString());
                                    sqlcommand1.Parameters.AddWithValue("@DefaultValue", txtDefaultVal.Text.ToString());
                                    // Checkbox states are stored as 1 or 0.
                                    sqlcommand1.Parameters.AddWithValue("@Visible", (Convert.ToBoolean(chkVisible.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@IsPrimary", (Convert.ToBoolean(chkIsPrimary.Checked) ? 1 : 0));
                                    int intID = Convert.ToInt32(sqlcommand1.ExecuteScalar());
                                    count = intID;
                                    int columnWidth = Convert.ToInt32(txtColumnWidth.Text);
                                    // RuleId is parsed from the dropdown text; ValidData has
                                    // already rejected the placeholder, and a non-numeric rule
                                    // would throw here and roll the transaction back.
                                    int ruleId = Convert.ToInt32(ddlValRuleId.SelectedItem.ToString());
                                    sql = "insert into SelsalixTemplateDetailsvalidation (TemplateDetailsId, IsCompulsory, IsDuplicate,IsBit,IsIDValidation,ValidationMessage,IsNumericValidation,ColumnWidth,RuleId) values(@TemplateDetailsId,@IsCompulsory,@IsDuplicate,@IsBit,@IsIDValidation,@ValidationMessage,@IsNumericValidation,@ColumnWidth,@RuleId)";
                                    sqlcommand1 = new SqlCommand(sql, connection);
                                    sqlcommand1.Transaction = sqlTrans;
                                    sqlcommand1.Parameters.AddWithValue("@TemplateDetailsId", Convert.ToInt32(count));
                                    sqlcommand1.Parameters.AddWithValue("@IsCompulsory", (Convert.ToBoolean(chkIsCompulsary.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@IsDuplicate", (Convert.ToBoolean(chkIsDuplicate.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@IsBit", (Convert.ToBoolean(chkIsBit.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@IsIDValidation", (Convert.ToBoolean(chkIsIDValidation.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@ValidationMessage", txtValidationMsg.Text.ToString());
                                    sqlcommand1.Parameters.AddWithValue("@IsNumericValidation", (Convert.ToBoolean(chkIsNumericValid.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@ColumnWidth", columnWidth);
                                    sqlcommand1.Parameters.AddWithValue("@RuleId", ruleId);
                                    sqlcommand1.ExecuteNonQuery();

                                    sqlTrans.Commit();
                                }
                                catch (Exception ex)
                                {
                                    // A failure is only logged, with no alert to the user, and the
                                    // grid below is still reloaded from what the database holds.
                                    exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS, btnAddGrid_Click function", ex.ToString());

                                }

                                //show in grid
                                string sqlSelect = "select ColumnName,SelsalixTemplateDetails.Id,ColumnWidth,BaseTable,BaseTableColumn,ReferenceTable,ReferenceColumn,DefaultValue,GroupId,CriteriaClause,RuleId,ValidationMessage,Visible,IsNumericValidation,IsBit,IsIDValidation,IsDuplicate,IsCompulsory,IsPrimary from SelsalixTemplateDetails,SelsalixTemplateDetailsValidation where SelsalixTemplateDetails.Id=TemplateDetailsId and TemplateMasterId=" + TemplateId() + " order by SelsalixTemplateDetails.Sequence";
                                // This reload selects no Sequence column but keeps the stored
                                // order; AddAutoIncrementColumn then adds a display Sequence of
                                // 1..n, so the session table starts with Sequence, ColumnName, Id.
                                dsTableInfo = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], sqlSelect);
                                dtMasterInfo = dsTableInfo.Tables[0];
                                AddAutoIncrementColumn(dtMasterInfo);
                            }

                        }
                    }//insert

                    //else show in grid
                    else
                    {
                        // Session-only path; ValidData has already put the session table into
                        // dtMasterInfo.
                        if (Session["ColumnDetails"] != null)
                        {
                            // The loop body runs exactly once.
                            for (int i = 0; i <= 0; i++)
                            {
                                if (dtMasterInfo.Rows.Count > 0)
                                {
                                    // The new row takes the session table's layout; its columns
                                    // are strings, so widths and rule ids are stored as text and
                                    // flags as "True" or "False".
                                    dr = dtMasterInfo.NewRow();
                                    dr["ColumnName"] = txtColumnName.Text.Trim();
                                    dr["ColumnWidth"] = Convert.ToInt32(txtColumnWidth.Text);
                                    dr["Sequence"] = Convert.ToInt32(txtColumnSequance.Text.Trim());
                                    dr["BaseTable"] = ddlBaseTable.SelectedItem.Text.Trim();
                                    dr["BaseTableColumn"] = ddlBaseTableColumn.SelectedItem.Text.Trim();
                                    if ((ddlReferenceTable.SelectedIndex == 0))
                                    {
                                        dr["ReferenceTable"] = "";
                                    }
                                    else
                                    {
                                        dr["ReferenceTable"] = ddlReferenceTable.SelectedItem.Text.Trim();
                                    }
                                    if ((ddlReferenceTableColumn.SelectedIndex == 0))
                                    {
                                        dr["ReferenceColumn"] = "";
                                    }
                                    else
                                    {
                                        dr["ReferenceColumn"] = ddlReferenceTableColumn.SelectedItem.Text.Trim();
                                    }
                                    dr["DefaultValue"] = txtDefaultVal.Text.Trim();
                                    if ((ddlGroupId.SelectedIndex == 0))
                                    {
                                        dr["GroupId"] = "";
                                    }
                                    else
                                    {
                                        dr["GroupId"] = ddlGroupId.SelectedItem.Text.Trim();
                                    }
                                    dr["CriteriaClause"] = txtCriteriaCluase.Text.Trim();
                                    dr["RuleId"] = Convert.ToInt32(ddlValRuleId.SelectedItem.Text.Trim());
                                    dr["ValidationMessage"] = txtValidationMsg.Text.Trim();
                                    dr["Visible"] = Convert.ToBoolean(chkVisible.Checked);
                                    dr["IsBit"] = Convert.ToBoolean(chkIsBit.Checked);
                                    dr["IsCompulsory"] = Convert.ToBoolean(chkIsCompulsary.Checked);
                                    dr["IsDuplicate"] = Convert.ToBoolean(chkIsDuplicate.Checked);
                                    dr["IsNumericValidation"] = Convert.ToBoolean(chkIsNumericValid.Checked);
                                    dr["IsIDValidation"] = Convert.ToBoolean(chkIsIDValidation.Checked);
                                    dr["IsPrimary"] = Convert.ToBoolean(chkIsPrimary.Checked);

                                    dtMasterInfo.Rows.Add(dr);
                                    Session["ColumnDetails"] = dtMasterInfo;
                                    // Renumbering replaces the typed Sequence with the row's
                                    // position: an entry typed as 7 into a table of three rows
                                    // shows as 4.
                                    AddAutoIncrementColumn(dtMasterInfo);
                                    // The box then proposes the typed value plus one, so 7 becomes
                                    // 8.
                                    var colSeq = (Convert.ToInt32(txtColumnSequance.Text.Trim()) + 1).ToString();
                                    txtColumnSequance.Text = Convert.ToString(colSeq);

                                }
                            }
                        }
                        else
                        {
                            // First entry without a session table: dtMasterInfo is still the empty
                            // table built in Page_Load, with ColumnName first;
                            // AddAutoIncrementColumn then stores it with Sequence first.
                            dr = dtMasterInfo.NewRow();
                            dr["ColumnName"] = txtColumnName.Text.Trim();
                            dr["ColumnWidth"] = Convert.ToInt32(txtColumnWidth.Text.Trim());
                            dr["Sequence"] = Convert.ToInt32(txtColumnSequance.Text.Trim());
                            dr["BaseTable"] = ddlBaseTable.SelectedItem.Text.Trim();
                            dr["BaseTableColumn"] = ddlBaseTableColumn.SelectedItem.Text.Trim();
                            if ((ddlReferenceTable.SelectedIndex == 0))
                            {
                                dr["ReferenceTable"] = "";
                            }
                            else
                            {
                                dr["ReferenceTable"] = ddlReferenceTable.SelectedItem.Text.Trim();
                            }
                            if ((ddlReferenceTableColumn.SelectedIndex == 0))
                            {
                                dr["ReferenceColumn"] = "";
                            }
                            else
                            {
                                dr["ReferenceColumn"] = ddlReferenceTableColumn.SelectedItem.Text.Trim();
                            }
                            dr["DefaultValue"] = txtDefaultVal.Text.Trim();
                            if ((ddlGroupId.SelectedIndex == 0))
                            {
                                dr["GroupId"] = "";
                            }
                            else
                            {
                                dr["GroupId"] = ddlGroupId.SelectedItem.Text.Trim();
                            }
                            dr["CriteriaClause"] = txtCriteriaCluase.Text.Trim();
                            dr["RuleId"] = Convert.ToInt32(ddlValRuleId.SelectedItem.Text.Trim());
                            dr["ValidationMessage"] = txtValidationMsg.Text.Trim();
                            dr["Visible"] = Convert.ToBoolean(chkVisible.Checked);
                            dr["IsBit"] = Convert.ToBoolean(chkIsBit.Checked);
                            dr["IsCompulsory"] = Convert.ToBoolean(chkIsCompulsary.Checked);
                            dr["IsDuplicate"] = Convert.ToBoolean(chkIsDuplicate.Checked);
                            dr["IsNumericValidation"] = Convert.ToBoolean(chkIsNumericValid.Checked);
                            dr["IsIDValidation"] = Convert.ToBoolean(chkIsIDValidation.Checked);
                            dr["IsPrimary"] = Convert.ToBoolean(chkIsPrimary.Checked);

                            dtMasterInfo.Rows.Add(dr);
                            Session["ColumnDetails"] = dtMasterInfo;
                            AddAutoIncrementColumn(dtMasterInfo);
                            var colSeq = (Convert.ToInt32(txtColumnSequance.Text.Trim()) + 1).ToString();
                            txtColumnSequance.Text = Convert.ToString(colSeq);
                        }
                    }
                }

                else if (btnAddGrid.Text == "Update")
                {
                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        // Both updates run in one transaction keyed by hfColDetails, which
                        // RowEditing set to the Id of the edited row: the details row is matched
                        // on Id, the validation row on TemplateDetailsId.
                        using (SqlConnection connection = new SqlConnection(strSqlConn))
                        {
                            connection.Open();
                            sqlTrans = connection.BeginTransaction();
                            using (SqlTransaction Trans = sqlTrans)
                            {

                                try
                                {
                                    string referenceTable = ddlReferenceTable.SelectedIndex == 0 ? "" : ddlReferenceTable.SelectedItem.Text.ToString();
                                    string referenceColumn = ddlReferenceTableColumn.SelectedIndex == 0 ? "" : ddlReferenceTableColumn.SelectedItem.Text.ToString();
                                    string groupId = ddlGroupId.SelectedIndex == 0 ? "" : ddlGroupId.SelectedItem.Text.ToString();
                                    int sequence = Convert.ToInt32(txtColumnSequance.Text);
                                    sql = "Update SelsalixTemplateDetails set ColumnName=@ColumnName,ReferenceTable=@ReferenceTable,ReferenceColumn=@ReferenceColumn,GroupId=@GroupId,CriteriaClause=@CriteriaClause,Sequence=@Sequence,BaseTable=@BaseTable,BaseTableColumn=@BaseTableColumn,DefaultValue=@DefaultValue,Visible=@Visible,IsPrimary=@IsPrimary where Id=@Id";
                                    sqlcommand1 = new SqlCommand(sql, connection);
                                    sqlcommand1.Transaction = sqlTrans;
                                    sqlcommand1.Parameters.AddWithValue("@ColumnName", txtColumnName.Text.Trim().ToString());
                                    sqlcommand1.Parameters.AddWithValue("@ReferenceTable", referenceTable);
                                    sqlcommand1.Parameters.AddWithValue("@ReferenceColumn", referenceColumn);
                                    sqlcommand1.Parameters.AddWithValue("@GroupId", groupId);
                                    sqlcommand1.Parameters.AddWithValue("@CriteriaClause", txtCriteriaCluase.Text.ToString().Trim());
                                    sqlcommand1.Parameters.AddWithValue("@Sequence", sequence);
                                    sqlcommand1.Parameters.AddWithValue("@BaseTable", ddlBaseTable.SelectedItem.ToString());
                                    sqlcommand1.Parameters.AddWithValue("@BaseTableColumn", ddlBaseTableColumn.SelectedItem.ToString());
                                    sqlcommand1.Parameters.AddWithValue("@DefaultValue", txtDefaultVal.Text.ToString());
                                    sqlcommand1.Parameters.AddWithValue("@Visible", (Convert.ToBoolean(chkVisible.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@IsPrimary", (Convert.ToBoolean(chkIsPrimary.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@Id", hfColDetails.Value.ToString());
                                    sqlcommand1.ExecuteNonQuery();

                                    sql = "";
                                    int columnWidth = Convert.ToInt32(txtColumnWidth.Text.ToString());
                                    int ruleId = Convert.ToInt32(ddlValRuleId.SelectedItem.ToString());
                                    sql = "Update SelsalixTemplateDetailsvalidation SET IsCompulsory=@IsCompulsory,IsDuplicate=@IsDuplicate,IsBit=@IsBit,IsIDValidation=@IsIDValidation,ValidationMessage=@ValidationMessage,IsNumericValidation=@IsNumericValidation,ColumnWidth=@ColumnWidth,RuleId=@RuleId where TemplateDetailsId=@TemplateDetailsId";
                                    sqlcommand1 = new SqlCommand(sql, connection);
                                    sqlcommand1.Transaction = sqlTrans;
                                    sqlcommand1.Parameters.AddWithValue("@IsCompulsory", (Convert.ToBoolean(chkIsCompulsary.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@IsDuplicate", (Convert.ToBoolean(chkIsDuplicate.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@IsBit", (Convert.ToBoolean(chkIsBit.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@IsIDValidation", (Convert.ToBoolean(chkIsIDValidation.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@ValidationMessage", txtValidationMsg.Text.ToString());
                                    sqlcommand1.Parameters.AddWithValue("@IsNumericValidation", (Convert.ToBoolean(chkIsNumericValid.Checked) ? 1 : 0));
                                    sqlcommand1.Parameters.AddWithValue("@ColumnWidth", columnWidth);
                                    sqlcommand1.Parameters.AddWithValue("@RuleId", ruleId);
                                    sqlcommand1.Parameters.AddWithValue("@TemplateDetailsId", hfColDetails.Value.ToString());
                                    sqlcommand1.ExecuteNonQuery();
                                    sqlTrans.Commit();

                                    //update grid
                                    string sqlSelect = "select SelsalixTemplateDetails.Id, ColumnName,ColumnWidth,SelsalixTemplateDetails.Sequence as Sequence,BaseTable,BaseTableColumn,ReferenceTable,ReferenceColumn,DefaultValue,GroupId,CriteriaClause,RuleId,ValidationMessage,Visible,IsNumericValidation,IsBit,IsIDValidation,IsDuplicate,IsCompulsory,IsPrimary from SelsalixTemplateDetails,SelsalixTemplateDetailsValidation where SelsalixTemplateDetails.Id=TemplateDetailsId and TemplateMasterId=" + TemplateId() + " order by SelsalixTemplateDetails.Sequence";
                                    // The reloaded table is stored as selected, with Id first and
                                    // the stored Sequence values, and is not renumbered.
                                    dsTableInfo = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], sqlSelect);
                                    dtMasterInfo = dsTableInfo.Tables[0];
                                    Session["ColumnDetails"] = dtMasterInfo;

                                    // Leaving edit mode and restoring "Add" makes the next click
                                    // add rather than update.
                                    gvColumnDetails.EditIndex = -1;
                                    btnAddGrid.Text = "Add";
                                    BindGrid();
                                    // Write to Selsalix Audit Log
                                    WriteToSelsalixAuditLog("update SelsalixTemplateDetails and SelsalixTemplateDetailsvalidation tables");
                                    message = "Update record successfully.";
                                    script = string.Format("alert('{0}');", message);
                                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
                                    // Returning here skips clearControl at the end of the method,
                                    // so the form keeps the values just saved.
                                    return;
                                }
                                catch (Exception ex)
                                {
                                    // Commit has not run, so the using block rolls both updates
                                    // back; the user sees the failure alert.
                                    exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS, btnAddGrid_Click function", ex.ToString());
                                    message = "Record could not be updated.";
                                    script = string.Format("alert('{0}');", message);
                                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
                                    return;
                                }
                            }
                        }
                    }

                    else //update in grid
                    {
                        // Session-only edit, written by position into the table ValidData loaded.
                        // The positions follow the layout AddAutoIncrementColumn leaves: 0
                        // Sequence, 1 ColumnName, 2 ColumnWidth, 3 BaseTable, 4 BaseTableColumn, 5
                        // ReferenceTable, 6 ReferenceColumn, 7 DefaultValue, 8 GroupId, 9
                        // CriteriaClause, 10 RuleId, 11 ValidationMessage, 12 Visible, 13
                        // IsNumericValidation, 14 IsBit, 15 IsIDValidation, 16 IsDuplicate, 17
                        // IsCompulsory, 18 IsPrimary. Adding or reordering columns in Page_Load
                        // shifts all of these.
                        int index = gvColumnDetails.EditIndex;
                        dtMasterInfo.Rows[index][0] = Convert.ToInt32(txtColumnSequance.Text.ToString());
                        dtMasterInfo.Rows[index][1] = txtColumnName.Text.ToString().Trim();
                        dtMasterInfo.Rows[index][2] = Convert.ToInt32(txtColumnWidth.Text);
                        dtMasterInfo.Rows[index][3] = ddlBaseTable.SelectedValue.ToString().Trim();
                        dtMasterInfo.Rows[index][4] = ddlBaseTableColumn.SelectedValue.ToString().Trim();
                        dtMasterInfo.Rows[index][5] = ddlReferenceTable.SelectedIndex == 0 ? "" : ddlReferenceTable.SelectedValue.ToString().Trim();
                        dtMasterInfo.Rows[index][6] = ddlReferenceTableColumn.SelectedIndex == 0 ? "" : ddlReferenceTableColumn.SelectedValue.ToString().Trim();
                        dtMasterInfo.Rows[index][7] = txtDefaultVal.Text.ToString().Trim();
                        dtMasterInfo.Rows[index][8] = ddlGroupId.SelectedIndex == 0 ? "" : ddlGroupId.SelectedValue.ToString().Trim();
                        dtMasterInfo.Rows[index][9] = txtCriteriaCluase.Text.ToString().Trim();
                        dtMasterInfo.Rows[index][10] = Convert.ToInt32(ddlValRuleId.SelectedValue);
                        dtMasterInfo.Rows[index][11] = txtValidationMsg.Text.ToString().Trim();
                        // Flags are written here as lowercase "true"/"false", while the add path
                        // stores "True"/"False"; Convert.ToBoolean in RowEditing accepts both.
                        if (chkVisible.Checked == true)
                        {
                            dtMasterInfo.Rows[index][12] = "true";
                        }
                        else
                        {
                            dtMasterInfo.Rows[index][12] = "false";
                        }
                        if (chkIsNumericValid.Checked == true)
                        {
                            dtMasterInfo.Rows[index][13] = "true";
                        }
                        else
                        {
                            dtMasterInfo.Rows[index][13] = "false";
                        }
                        if (chkIsBit.Checked == true)
                        {
                            dtMasterInfo.Rows[index][14] = "true";
                        }
                        else
                        {
                            dtMasterInfo.Rows[index][14] = "false";
                        }
                        if (chkIsIDValidation.Checked == true)
                        {
                            dtMasterInfo.Rows[index][15] = "true";
                        }
                        else
                        {
                            dtMasterInfo.Rows[index][15] = "false";
                        }
                        if (chkIsDuplicate.Checked == true)
                        {
                            dtMasterInfo.Rows[index][16] = "true";
                        }
                        else
                        {
                            dtMasterInfo.Rows[index][16] = "false";
                        }
                        if (chkIsCompulsary.Checked == true)
                        {
                            dtMasterInfo.Rows[index][17] = "true";
                        }
                        else
                        {
                            dtMasterInfo.Rows[index][17] = "false";
                        }
                        if (chkIsPrimary.Checked == true)
                        {
                            dtMasterInfo.Rows[index][18] = "true";
                        }
                        else
                        {
                            dtMasterInfo.Rows[index][18] = "false";
                        }
                        // AcceptChanges commits the edit; unlike the add path, Sequence is not
                        // renumbered here, so the typed value is kept.
                        dtMasterInfo.AcceptChanges();
                        Session["ColumnDetails"] = dtMasterInfo;
                        gvColumnDetails.EditIndex = -1;
                        btnAddGrid.Text = "Add";
                        BindGrid();
                    }
                }
                // Reached after an add of either kind or a session-only update; the database
                // update path has already returned.
                clearControl();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :btnAddGrid_Click function ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }
    /// <summary>
    /// Resets every input to empty, unchecked or its placeholder at index 0. With a template id it
    /// then sets the sequence box from GetIntID on the highest stored sequence of that template;
    /// without an id the box keeps its current value, such as the one the add path just raised.
    /// </summary>
    private void clearControl()
    {
        txtColumnName.Text = "";
        txtColumnWidth.Text = "";
        ddlBaseTable.SelectedIndex = 0;
        ddlBaseTableColumn.SelectedIndex = 0;
        ddlReferenceTable.SelectedIndex = 0;
        ddlReferenceTableColumn.SelectedIndex = 0;
        txtDefaultVal.Text = "";
        ddlGroupId.SelectedIndex = 0;
        txtCriteriaCluase.Text = "";
        ddlValRuleId.SelectedIndex = 0;
        txtValidationMsg.Text = "";
        chkVisible.Checked = false;
        chkIsBit.Checked = false;
        chkIsCompulsary.Checked = false;
        chkIsDuplicate.Checked = false;
        chkIsNumericValid.Checked = false;
        chkIsIDValidation.Checked = false;
        chkIsPrimary.Checked = false;

        if (!string.IsNullOrEmpty(TemplateId()))
        {
            strQuery = "select max(sequence) as seq from SelsalixTemplateDetails where templatemasterid=" + TemplateId();
            intSeq = cmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strQuery, false);
            txtColumnSequance.Text = intSeq.ToString();
        }

    }
    /// <summary>
    /// Turns the comma-separated table list from settings into rows of dtBaseTableList and returns
    /// that table; RowEditing binds both table dropdowns to it with BaseTable as the value field.
    /// </summary>
    private DataTable BindDll()
    {
        try
        {
            con.Open();
            OdbcCommand cm2 = new OdbcCommand("select Name from settings where id='SelsalixTemplateMasterTableList'", con);
            string strTableName = cm2.ExecuteScalar().ToString();
            string[] tables = strTableName.Split(',');
            foreach (string str in tables)
            {
                dr = dtBaseTableList.NewRow();
                dr["BaseTable"] = str;
                dtBaseTableList.Rows.Add(dr);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :BindDll ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        return dtBaseTableList;
    }

    private DataSet BindDll2(string strTableName)
    {
        try
        {
            dsTableInfo = null;
            con.Open();
            dsTableInfo = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT COLUMN_NAME as ReferenceColumn FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + SqlText(strTableName) + "'");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :BindDll2 ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        return dsTableInfo;
    }

    private DataTable BindDll2()
    {
        try
        {
            con.Open();
            OdbcCommand cm2 = new OdbcCommand("select Name from settings where id='SelsalixTemplateMasterTableList'", con);
            string strTableName = cm2.ExecuteScalar().ToString();
            string[] tables = strTableName.Split(',');
            foreach (string str in tables)
            {
                dr = dtReferenceTableList.NewRow();
                dr["ReferenceTable"] = str;
                dtReferenceTableList.Rows.Add(dr);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :BindDll2 ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        return dtReferenceTableList;
    }
    /// <summary>
    /// Lists the columns of the named table from INFORMATION_SCHEMA.COLUMNS, aliased
    /// BaseTableColumn, which is why RowEditing uses that name as value and text field for both
    /// column dropdowns. The name is quote-escaped and sent as a Unicode literal; a name that
    /// matches no table returns an empty list.
    /// </summary>
    private DataTable BindDll(string strTableName)
    {
        try
        {
            con.Open();
            dsTableInfo = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT COLUMN_NAME as BaseTableColumn FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + SqlText(strTableName) + "'");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :BindDll ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        return dsTableInfo.Tables[0];


    }
    private void btnReset_Click(object sender, EventArgs e)
    {
        clearControl();
    }
    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Response.Write places the script ahead of the page's HTML in the response, so the window
        // closes as soon as the browser runs it; nothing is saved.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    /// <summary>
    /// Refills the base column list for the chosen table, with each column name as both text and
    /// value, then inserts a placeholder at index 0 built from the column label minus its last two
    /// characters.
    /// </summary>
    protected void ddlBaseTable_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (con.State.ToString().Equals("Close"))
            {
                con.Open();
            }
            Session["ErrorPosition"] = "Before FillDropDown For Base Table Column";
            string strTableName = ddlBaseTable.SelectedItem.ToString();
            ddlBaseTableColumn.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT COLUMN_NAME as Name FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + SqlText(strTableName) + "'");
            ddlBaseTableColumn.DataTextField = "Name";
            ddlBaseTableColumn.DataValueField = "Name";
            ddlBaseTableColumn.DataBind();
            ddlBaseTableColumn.Items.Insert(0, "Select " + lblBaseTableColumn.Text.Substring(0, lblBaseTableColumn.Text.Length - 2));
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :ddlBaseTable_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Same as the base-table handler, but fills the reference column list; choosing the
    /// placeholder leaves only the new placeholder unless a table bears that name.
    /// </summary>
    protected void ddlReferenceTable_SelectedIndexChanged(object sender, EventArgs e)
    {

        try
        {
            con.Open();
            Session["ErrorPosition"] = "Before FillDropDown For Reference Table Column";
            string strTableName = ddlReferenceTable.SelectedItem.ToString();
            ddlReferenceTableColumn.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT COLUMN_NAME as Name FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + SqlText(strTableName) + "'");
            ddlReferenceTableColumn.DataTextField = "Name";
            ddlReferenceTableColumn.DataValueField = "Name";
            ddlReferenceTableColumn.DataBind();
            ddlReferenceTableColumn.Items.Insert(0, "Select " + lblReferenceTableColumn.Text.Substring(0, lblReferenceTableColumn.Text.Length - 2));
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :ddlReferenceTable_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Loads the chosen grid row into the form and switches to update mode. Values are read from
    /// the grid's DataKeys, so every name used here must be a data key of the bound grid. The Id
    /// comes from the session table and is empty when that table has no Id column, as in
    /// session-only mode.
    /// </summary>
    protected void gvColumnDetails_RowEditing(object sender, GridViewEditEventArgs e)
    {
        try
        {
            index = e.NewEditIndex;
            string ColumnName = gvColumnDetails.DataKeys[e.NewEditIndex]["ColumnName"].ToString();
            dtMasterInfo = (DataTable)Session["ColumnDetails"];
            string colId = dtMasterInfo.Columns.Contains("Id") ? dtMasterInfo.Rows[e.NewEditIndex]["Id"].ToString() : "";
            string columnWidth = gvColumnDetails.DataKeys[e.NewEditIndex]["ColumnWidth"].ToString();
            int Sequence = Convert.ToInt32(gvColumnDetails.DataKeys[e.NewEditIndex]["Sequence"]);
            string BaseTable = gvColumnDetails.DataKeys[e.NewEditIndex]["BaseTable"].ToString();
            string BaseTableColumn = gvColumnDetails.DataKeys[e.NewEditIndex]["BaseTableColumn"].ToString();
            string RefTable = gvColumnDetails.DataKeys[e.NewEditIndex]["ReferenceTable"].ToString();
            string RefColumn = gvColumnDetails.DataKeys[e.NewEditIndex]["ReferenceColumn"].ToString();
            string GroupId = gvColumnDetails.DataKeys[e.NewEditIndex]["GroupId"].ToString();
            string RuleId = gvColumnDetails.DataKeys[e.NewEditIndex]["RuleId"].ToString();
            bool IsVisible = Convert.ToBoolean(gvColumnDetails.DataKeys[e.NewEditIndex]["Visible"]);
            bool IsBit = Convert.ToBoolean(gvColumnDetails.DataKeys[e.NewEditIndex]["IsBit"]);
            bool IsCompulsary = Convert.ToBoolean(gvColumnDetails.DataKeys[e.NewEditIndex]["IsCompulsory"]);
            bool IsDuplicate = Convert.ToBoolean(gvColumnDetails.DataKeys[e.NewEditIndex]["IsDuplicate"]);
            bool IsNumericValidation = Convert.ToBoolean(gvColumnDetails.DataKeys[e.NewEditIndex]["IsNumericValidation"]);
            bool IsPrimary = Convert.ToBoolean(gvColumnDetails.DataKeys[e.NewEditIndex]["IsPrimary"].ToString());
            bool IsIDValidation = Convert.ToBoolean(gvColumnDetails.DataKeys[e.NewEditIndex]["IsIDValidation"]);
            // Set to "Add" first and to "Update" only at the end, so a failure part-way, such as a
            // SelectedValue missing from its list (ArgumentOutOfRangeException, logged below),
            // leaves the page in add mode.
            btnAddGrid.Text = "Add";
            gvColumnDetails.EditIndex = e.NewEditIndex;
            // Rebinding with EditIndex set puts the grid row into edit mode; the form, not the
            // grid row, holds the values btnAddGrid_Click saves.
            BindGrid();
            hfColDetails.Value = colId;
            txtColumnName.Text = ColumnName;
            txtColumnWidth.Text = columnWidth;
            txtColumnSequance.Text = Sequence.ToString();
            ddlBaseTable.DataSource = BindDll();
            ddlBaseTable.DataValueField = "BaseTable";
            ddlBaseTable.DataBind();
            ddlBaseTable.Items.Insert(0, "Select " + lblBaseTable.Text.Substring(0, lblBaseTable.Text.Length - 2));
            // The stored table is selected first so the next call lists that table's columns
            // before the stored column is selected.
            ddlBaseTable.SelectedValue = BaseTable;
            ddlBaseTableColumn.DataSource = BindDll(ddlBaseTable.SelectedItem.ToString());
            ddlBaseTableColumn.DataValueField = "BaseTableColumn";
            ddlBaseTableColumn.DataTextField = "BaseTableColumn";
            ddlBaseTableColumn.DataBind();
            ddlBaseTableColumn.Items.Insert(0, "Select " + lblBaseTableColumn.Text.Substring(0, lblBaseTableColumn.Text.Length - 2));
            ddlBaseTableColumn.SelectedValue = BaseTableColumn;

            ddlReferenceTable.DataSource = BindDll();
            ddlReferenceTable.DataValueField = "BaseTable";
            ddlReferenceTable.DataBind();
            ddlReferenceTable.Items.Insert(0, "Select " + lblReferenceTable.Text.Substring(0, lblReferenceTable.Text.Length - 2));
            // An empty stored reference table leaves the placeholder selected; the reference
            // column list is then filled for it, but no column is selected.
            if (!string.IsNullOrEmpty(RefTable))
            {
                ddlReferenceTable.SelectedValue = RefTable;
            }
            ddlReferenceTableColumn.DataSource = BindDll(ddlReferenceTable.SelectedItem.ToString());
            ddlReferenceTableColumn.DataValueField = "BaseTableColumn";
            ddlReferenceTableColumn.DataTextField = "BaseTableColumn";
            ddlReferenceTableColumn.DataBind();
            ddlReferenceTableColumn.Items.Insert(0, "Select " + lblReferenceTableColumn.Text.Substring(0, lblReferenceTableColumn.Text.Length - 2));
            if (!string.IsNullOrEmpty(RefTable))
            {
                ddlReferenceTableColumn.SelectedValue = RefColumn;
            }
            // The rule list is rebuilt so the stored RuleId can be selected; an id no longer in
            // TemplateRules throws and ends the method in the catch.
            ddlValRuleId.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct RuleID from TemplateRules");
            ddlValRuleId.DataTextField = "RuleID";
            ddlValRuleId.DataBind();
            ddlValRuleId.Items.Insert(0, "Select RuleId");
            ddlValRuleId.SelectedValue = RuleId;



            ddlGroupId.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct GroupId as GroupName from subgroupmaster");
            ddlGroupId.DataTextField = "GroupName";
            ddlGroupId.DataBind();
            ddlGroupId.Items.Insert(0, "Select GroupId");
            if (!string.IsNullOrEmpty(GroupId))
            {
                ddlGroupId.SelectedValue = GroupId;
            }
            chkVisible.Checked = IsVisible;
            chkIsBit.Checked = IsBit;
            chkIsCompulsary.Checked = IsCompulsary;
            chkIsDuplicate.Checked = IsDuplicate;
            chkIsNumericValid.Checked = IsNumericValidation;
            chkIsPrimary.Checked = IsPrimary;
            chkIsIDValidation.Checked = IsIDValidation;

            btnAddGrid.Text = "Update";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :gvColumnDetails_RowEditing ", ex.ToString());
        }

    }
    /// <summary>
    /// Rebinds the grid from the session table; with no session table the data source is null and
    /// the grid shows no rows.
    /// </summary>
    private void BindGrid()
    {
        try
        {
            dtMasterInfo = (DataTable)Session["ColumnDetails"];
            gvColumnDetails.DataSource = dtMasterInfo;
            gvColumnDetails.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :BindGrid ", ex.ToString());
        }
    }
    private DataSet BindData(string ddName)
    {
        try
        {
            con.Open();

            if (ddName == "ddlgvGroupId")
            {
                dsTableInfo = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct GroupId from SUBGROUPMASTER");
            }
            if (ddName == "ddlgvRuleId")
            {
                dsTableInfo = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct RuleId from TemplateRules");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :BindData ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        return dsTableInfo;

    }


    /// <summary>
    /// Leaves edit mode without touching the data; the form keeps whatever was loaded into it.
    /// </summary>
    protected void gvColumnDetails_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        gvColumnDetails.EditIndex = -1;
        btnAddGrid.Text = "Add";
        BindGrid();
    }
    /// <summary>
    /// Deletes a grid row and closes the sequence gap it leaves. With a template id it deletes the
    /// database rows in a transaction, then gives each later row the deleted row's stored sequence,
    /// counting up. In every case it drops the row from the session table and renumbers the display
    /// Sequence.
    /// </summary>
    protected void gvColumnDetails_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        int rowIndex = Convert.ToInt32(e.RowIndex);
        DataTable dt = (DataTable)Session["ColumnDetails"];
        // dt2 holds the rows after the deleted one: with five rows and row index 1 deleted, rowNum
        // is 2 and dt2 holds the last three rows. Deleting the last row leaves dt2 null and
        // nothing to renumber.
        int rowNum = rowIndex + 1;

        DataTable dt1 = null;
        DataTable dt2 = null;
        int rowsCount = dt.Rows.Count;
        if (rowsCount != rowNum)
        {
            dt1 = dt.AsEnumerable().Take(rowNum).CopyToDataTable();
            dt2 = dt.AsEnumerable().Skip(rowNum).Take(rowsCount - rowNum).CopyToDataTable();
        }
        con.Open();
        // ODBC parameters are positional: the names given below are ignored and the values fill
        // the two ? marks in the order added. Column 1 holds ColumnName in every session layout
        // this page builds. With no id the filter value is DBNull, no row matches, and
        // Convert.ToInt32 of the null result gives 0.
        OdbcCommand obj = new OdbcCommand("select Sequence from SelsalixTemplateDetails where templatemasterid=? and ColumnName=?", con);
        obj.Parameters.AddWithValue("@TemplateMasterId", (object)Request.QueryString["id"] ?? DBNull.Value);
        obj.Parameters.AddWithValue("@ColumnName", (string)dt.Rows[rowIndex][1]);
        int UpdateSeq = Convert.ToInt32(obj.ExecuteScalar());
        con.Close();
        //delete seq from db
        try
        {

            if (!string.IsNullOrEmpty(Request.QueryString["id"]))
            {
                using (SqlConnection connection = new SqlConnection(strSqlConn))
                {

                    connection.Open();
                    sqlTrans = connection.BeginTransaction();
                    using (SqlTransaction Transaction = sqlTrans)
                    {

                        try
                        {
                            // Validation rows go first because they are found through a subquery
                            // on SelsalixTemplateDetails; deleting the details rows first would
                            // leave that subquery empty and the validation rows in place. Both
                            // deletes share the transaction, so a failure keeps both.
                            sql = "delete from SelsalixTemplateDetailsvalidation where templatedetailsid in(select id from SelsalixTemplateDetails where templatemasterid=@TemplateMasterId and ColumnName=@ColumnName)";
                            sqlcommand1 = new SqlCommand(sql, connection);
                            sqlcommand1.Transaction = sqlTrans;
                            sqlcommand1.Parameters.AddWithValue("@TemplateMasterId", Request.QueryString["id"]);
                            sqlcommand1.Parameters.AddWithValue("@ColumnName", (string)dt.Rows[rowIndex][1]);
                            sqlcommand1.ExecuteNonQuery();

                            sql = "delete from SelsalixTemplateDetails where templatemasterid=@TemplateMasterId and ColumnName=@ColumnName";
                            sqlcommand1 = new SqlCommand(sql, connection);
                            sqlcommand1.Transaction = sqlTrans;
                            sqlcommand1.Parameters.AddWithValue("@TemplateMasterId", Request.QueryString["id"]);
                            sqlcommand1.Parameters.AddWithValue("@ColumnName", (string)dt.Rows[rowIndex][1]);
                            sqlcommand1.ExecuteNonQuery();
                            sqlTrans.Commit();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS, btnAddGrid_Click function", ex.ToString());
                            message = "Record could not be deleted.";
                            script = string.Format("alert('{0}');", message);
                            Page.ClientScript.RegisterStartupScript(Page.GetType(), "msgbox", script, true);
                            // Returning skips the session and grid changes below, so the row stays
                            // listed.
                            return;
                        }
                    }
                    // Runs after the transaction has committed and been disposed, so each update
                    // commits on its own. Continuing the five-row example with the deleted row
                    // stored as 2, the three later rows get 2, 3 and 4 in session order.
                    for (int j = 0; dt2 != null && j < dt2.Rows.Count; j++)
                    {
                        sql = "Update SelsalixTemplateDetails SET Sequence=@Sequence Where TemplateMasterId=@TemplateMasterId and ColumnName =@ColumnName";
                        sqlcommand1 = new SqlCommand(sql, connection);
                        sqlcommand1.Parameters.AddWithValue("@Sequence", UpdateSeq);
                        sqlcommand1.Parameters.AddWithValue("@TemplateMasterId", Request.QueryString["id"]);
                        sqlcommand1.Parameters.AddWithValue("@ColumnName", (string)dt2.Rows[j][1]);
                        sqlcommand1.ExecuteNonQuery();
                        UpdateSeq++;
                    }
                    WriteToSelsalixAuditLog("delete and update SelsalixTemplateDetails for auto adjust sequence from deleted record's sequence ");
                    clearControl();
                }
            }
            // Delete only marks the row; AddAutoIncrementColumn's AcceptChanges removes it and
            // renumbers the remaining rows, and its table becomes the new session copy.
            dt.Rows[rowIndex].Delete();
            Session["ColumnDetails"] = dt;
            gvColumnDetails.EditIndex = -1;
            btnAddGrid.Text = "Add";
            AddAutoIncrementColumn(dt);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateColumnDetails.aspx.cs :gvColumnDetails_RowDeleting ", ex.ToString());
        }
    }
    /// <summary>
    /// Writes one audit row per change to a table named by the server's current year and month.
    /// Failures are only logged, so they never undo the change being audited.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strTableName = string.Empty;
        try
        {
            // Builds the suffix as the four-digit year followed by a two-digit month: month 3 is
            // padded to 03, month 11 stays 11.
            string strYear_Month = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string WCAuditTable = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYear_Month + "'");
            // When INFORMATION_SCHEMA has no table with that name, prCreateMonthWiseTables is run
            // with the prefix before the insert.
            if (WCAuditTable == "0")
            {
                strTableName = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strTableName);
            }
            // Values taken from session and the request are quote-escaped with SqlText; MasterId,
            // OperationType and the before and after values are stored empty.
            strTableName = "insert into SelsalixAuditLog_" + strYear_Month + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlText((string)Session["UserId"]) + "','',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','','','','" +
                SqlText((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strTableName);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Emits two scripts: the first reaches the window that opened this one through window.opener
    /// and clicks its btnAddToDtails element, the second closes this window.
    /// </summary>
    protected void btnAddToDtails_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnAddToDtails').click();" + Session["ColumnDetails"] + "}</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }

    /// <summary>
    /// Writes nothing to the database; it only reveals btnAddToDtails and hides Cancel, so the
    /// entries are handed over by that button's click.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        btnAddToDtails.Visible = true;
        btnCancel.Visible = false;
    }

    protected void btnCancel1_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    /// <summary>
    /// Opens ColumnSequence.aspx for this template in a new 450 by 400 window. The id is
    /// URL-encoded for the query string, then the whole URL is JavaScript-string-encoded because it
    /// sits inside a quoted literal in the emitted script.
    /// </summary>
    protected void btnChangeColumnSeq_Click(object sender, EventArgs e)
    {

        string url = "ColumnSequence.aspx?ID=" + HttpUtility.UrlEncode(Request.QueryString["id"]);
        string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=450,height=400,left=280,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';mywin.focus()</script>";
        Response.Write(s);
    }
}
