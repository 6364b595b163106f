/*
 * Lets a user build a list of relations for a template, each linking a column of a base table to a
 * column of a reference table. Table names come from one comma-separated row in the settings
 * table, and column names come from INFORMATION_SCHEMA.COLUMNS once a table is picked. The working
 * list is a four-column DataTable kept in Session["TableRelationDetails"], and each postback
 * handler reads it back from there. With an "id" query-string value, the list is loaded from
 * SelsalixMasterRelation, and adds, updates and deletes are also written to that table through
 * SqlClient. Without one, changes stay in the session table. Updates also append a row to a
 * month-specific audit table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data ;
using System.Data.Odbc ;
using System.Configuration;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;

public partial class SelsalixTemplateTableRelations : System.Web.UI.Page
{
    #region defined
    GenClass cmGen = new GenClass();
    CustomerClass cmCust = new CustomerClass();
    Export exp = new Export();
    /// <summary>
    /// Working relation list. Page_Load defines its four columns on every request, and the handlers
    /// then replace it with the session copy. The column name "RefrenceTable" is spelled as the
    /// database column and the grid data keys expect it.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Shared result holder. Page_Load and the column lookups each overwrite it, so its content
    /// depends on which method ran last.
    /// </summary>
    DataSet dsTableInfo = new DataSet();
    DataTable dtBaseTableList = new DataTable();
    DataTable dtReferenceTableList = new DataTable();
    string sql = string.Empty; string strConn; string strSqlConn;
    /// <summary>
    /// Shared ODBC connection. Each helper opens it inside its try and closes it in finally only if
    /// it is open, so it is never left open between calls.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
    OdbcCommand cm;
    SqlCommand sqlcommand1;
    SqlTransaction sqlTrans;
    bool loginStatus;
    string strLoginId;
    DataRow dr;
    /// <summary>
    /// Set by gvTableRealations_RowEditing to the position of the grid row being edited. The Update
    /// branch of btnAddGrid_Click uses it as the row position in the session table.
    /// </summary>
    int UpdateIndex;
   
    #endregion

    #region pageLoad

    
    private void Page_Load(object sender, EventArgs e)
    {
        // Reads two connection strings: the ODBC one is used for reads and the SQL Server one for
        // the parameterised writes in the event handlers.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        OdbcConnection cnn = new OdbcConnection(strConn);
        // The page object is new on every request, so these column definitions must be added each
        // time before any handler creates rows with NewRow.
        dtMasterInfo.Columns.Add("BaseTable");
        dtMasterInfo.Columns.Add("BaseTableColumn");
        dtMasterInfo.Columns.Add("RefrenceTable");
        dtMasterInfo.Columns.Add("ReferenceColumn");

        dtBaseTableList.Columns.Add("BaseTable");
        dtReferenceTableList.Columns.Add("RefrenceTable");

        try
        {
            // Only the first request fills the dropdowns and decides between edit mode and add
            // mode; later postbacks rely on view state and the session table.
            strLoginId = (string)Session["LoginId"];
            cnn.Open();
            if (Page.IsPostBack != true)
            {
                // Clears any list left from a previous visit so it does not mix into this
                // template.
                Session["TableRelationDetails"] = null;
                intilization();
                fillCombo();
                // A non-empty id means an existing template is being edited.
                if (!String.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    try
                    {
                        Session["ErrorLocation"] = "SelsalixTemplateTableRelations ASPX.CS Class, Page_load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection Open";
                        btnDelete.Visible = true;
                        btnCancel.Visible = true;
                        btnSave.Visible = true;
                        // Convert.ToInt32 throws FormatException for a non-numeric id. The inner
                        // catch handles only OdbcException, so that error is logged by the outer
                        // catch instead.
                        string sql = "select BaseTable,BaseTableColumn,RefrenceTable,ReferenceColumn from SelsalixMasterRelation where templateid=" + Convert.ToInt32(Request.QueryString["id"]);
                        dsTableInfo = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], sql);
                        gvTableRealations.DataSource = dsTableInfo;
                        gvTableRealations.DataBind();
                        lblMode.Text = (string)Session["TemplateMasterName"];
                        dtMasterInfo = dsTableInfo.Tables[0];
                        // Storing the loaded table in the session lets later postbacks add to it,
                        // edit it and delete from it without reading the database again.
                        Session["TableRelationDetails"] = dsTableInfo.Tables[0];

                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, Page_load Event", ex.ToString());
                    }
                    lblMode.Text = "Update";
                }
                else
                {

                    // In add mode the delete button is relabelled Reset, because its handler only
                    // clears the dropdown selections. Save and Cancel stay hidden until
                    // btnAddGrid_Click adds a row.
                    btnDelete.Visible = true;
                    btnDelete.Text = "Reset";
                    lblMode.Text = "Add: New ";
                    btnCancel.Visible = false;
                    btnSave.Visible = false;

                }
            }

        }
        catch (Exception exp)
        {
            // Any failure, including a failed connection open, is only logged; the page still
            // renders.
            this.exp.WriteToLog("SelsalixTemplateTableRelations.aspx.cs :PageLoad ", exp.ToString());
        }
        finally
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
        }
    }
    #endregion

    #region OnInit
    /// <summary>
    /// Attaches the Load, delete and cancel handlers before base.OnInit runs, so they are in place
    /// before the Load event fires.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }


    #endregion

    #region intilization
    private void intilization()
    {

        OdbcCommand cmd = new OdbcCommand();
        OdbcConnection Con = new OdbcConnection();
        Con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        // Calling Close on a connection that is not open has no effect, so this leaves the shared
        // connection closed before fillCombo opens it.
        con.Close();
    }
    #endregion

    #region function

    /// <summary>
    /// Reads the single comma-separated settings value and adds one row per name to the field
    /// dtBaseTableList. For example, "Orders,Customers" gives two rows. Split does not trim, so
    /// "Orders, Customers" gives " Customers". If the settings row is missing, ExecuteScalar
    /// returns null and the NullReferenceException passes the OdbcException catch to the caller.
    /// </summary>
    private DataTable BindDll()
    {
        try
        {
            con.Open();

            OdbcCommand cmd = new OdbcCommand("select Name from settings where id='SelsalixTemplateMasterTableList'", con);
            string Tname;
            Tname = cmd.ExecuteScalar().ToString();
            string[] B = Tname.Split(',');
            foreach (string P in B)
            {
                // The rows are appended to the field table, so each call in the same request adds
                // to whatever rows earlier calls left there.
                dr = dtBaseTableList.NewRow();
                dr["BaseTable"] = P;
                dtBaseTableList.Rows.Add(dr);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, BindDll Function", ex.ToString());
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
    /// <summary>
    /// Returns the column names of one table as a DataSet with a ColumnName column. Single quotes
    /// are doubled, so O'Brien becomes 'O''Brien' inside the literal.
    /// </summary>
    private DataSet BindDll2(string strTableName)
    {
        try
        {
            // Clearing the holder first means that a failed lookup returns null rather than the
            // result of an earlier query.
            dsTableInfo = null;
            con.Open();
            string strSQL = "SELECT COLUMN_NAME as ColumnName FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + Convert.ToString(strTableName).Replace("'", "''") + "'";
            dsTableInfo = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
        }

        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, BindDll2 Function", ex.ToString());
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
    /// Same settings lookup as BindDll(), but the names go into dtReferenceTableList under its
    /// "RefrenceTable" column.
    /// </summary>
    private DataTable BindDll2()
    {
        try
        {
            con.Open();
            OdbcCommand cmd = new OdbcCommand("select Name from settings where id='SelsalixTemplateMasterTableList'", con);
            string Tname;
            Tname = cmd.ExecuteScalar().ToString();
            string[] B = Tname.Split(',');
            foreach (string P in B)
            {
                dr = dtReferenceTableList.NewRow();
                dr["RefrenceTable"] = P;
                dtReferenceTableList.Rows.Add(dr);
            }

        }

        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, BindDll2 Function", ex.ToString());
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
    /// Same column lookup as BindDll2(string), except that dsTableInfo is not cleared first. On an
    /// OdbcException it returns whatever the field held before.
    /// </summary>
    private DataSet BindDll(string strTableName)
    {
        try
        {
            con.Open();
            string strSQL = "SELECT COLUMN_NAME as ColumnName FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + Convert.ToString(strTableName).Replace("'", "''") + "'";
            dsTableInfo = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, BindDll Function", ex.ToString());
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
    /// Rebinds the grid from the session copy of the list. The local table is not used here.
    /// </summary>
    private void BindGrid()
    {
        dtMasterInfo = (DataTable)Session["TableRelationDetails"];
        try
        {
            gvTableRealations.DataSource = dtMasterInfo;
            gvTableRealations.DataBind();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, BindGrid() Function", ex.ToString());
        }


    }
    //FillDropDown

    private void fillCombo()
    {
        // The error-location values in the session record how far the method got.
        Session["ErrorLocation"] = "SelsalixTemplateColumnDetails ASPX.CS Class, FillCombo Function";
        Session["ErrorPosition"] = "Before FillDropDown For TableRelations";
        List<string> strHeaders = new List<string>();
        try
        {
            con.Open();

            #region FillDrops
            OdbcCommand cmd = new OdbcCommand("select Name from settings where id='SelsalixTemplateMasterTableList'", con);
            string Tname;
            // Both table dropdowns are bound to the same split list, so any table can appear on
            // either side of a relation.
            Tname = cmd.ExecuteScalar().ToString();

            Session["ErrorPosition"] = "Before FillDropDown For Base Table";
            string[] B = Tname.Split(',');

            ddlBaseTable.DataSource = B;
            ddlBaseTable.DataBind();
            // Builds the placeholder text from the label with its last two characters removed. For
            // example, a label "Base Table :" becomes "Select Base Table". A label shorter than
            // two characters makes Substring throw ArgumentOutOfRangeException, which the
            // OdbcException catch does not handle.
            ddlBaseTable.Items.Insert(0, "Select " + (lblBaseTable.Text).Substring(0, (lblBaseTable.Text).Length - 2));
            // The column dropdowns get only their placeholder here; their items are loaded when a
            // table is selected.
            ddlBaseTableColumn.Items.Insert(0, "Select " + (lblBaseTableColumn.Text).Substring(0, (lblBaseTableColumn.Text).Length - 2));




            Session["ErrorPosition"] = "Before FillDropDown For Reference Table";
            ddlReferenceTable.DataSource = B;
            ddlReferenceTable.DataBind();
            ddlReferenceTable.Items.Insert(0, "Select " + (lblReferenceTable.Text).Substring(0, (lblReferenceTable.Text).Length - 2));
            ddlReferenceTableColumn.Items.Insert(0, "Select " + (lblReferenceTableColumn.Text).Substring(0, (lblReferenceTableColumn.Text).Length - 2));
            #endregion
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, FillCombo Function", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }


    #endregion

    #region Events
    /// <summary>
    /// The button text selects the mode: "Add" appends a relation, and "Update" overwrites the row
    /// chosen in gvTableRealations_RowEditing and then switches back to "Add".
    /// </summary>
    public void btnAddGrid_Click(object sender, EventArgs e)
    {
        DataRow dRow = null;
        // Shows the details, save and cancel buttons as soon as any add or update is attempted.
        btnAddToDtails.Visible = true;
        btnSave.Visible = true;
        btnCancel.Visible = true;
        try
        {

            if (btnAddGrid.Text == "Add")
            {
                if (!String.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    string strColDataType, strBaseTableCol, strReferenceTable, strReferenceTableCol;
                    // strColDataType holds the selected base table name, not a data type.
                    strColDataType = ddlBaseTable.SelectedItem.ToString().Trim();
                    strBaseTableCol = ddlBaseTableColumn.SelectedItem.ToString().Trim();
                    strReferenceTable = ddlReferenceTable.SelectedItem.ToString().Trim();
                    strReferenceTableCol = ddlReferenceTableColumn.SelectedItem.ToString().Trim();
                    dtMasterInfo = (DataTable)Session["TableRelationDetails"];
                    DataTable dt1 = dtMasterInfo;
                    // Skips a relation whose two sides are identical. Orders.Id to Orders.Id is
                    // skipped, while Orders.Id to Orders.ParentId and Orders.Id to Lines.Id are
                    // accepted.
                    if ((strColDataType != strReferenceTable) || (strBaseTableCol != strReferenceTableCol))
                    {

                        var CheckDuplicate = new List<DataRow>();
                        int rowcount = 0;
                        // Counts existing rows that match on all four values, compared by column
                        // position 0 to 3, so the session table must keep that column order.
                        foreach (DataRow rows in dt1.Rows)
                        {
                            CheckDuplicate.Add(rows);
                            if ((strColDataType == rows.ItemArray[0].ToString()) && (strBaseTableCol == rows.ItemArray[1].ToString()) && (strReferenceTable == rows.ItemArray[2].ToString()) && (strReferenceTableCol == rows.ItemArray[3].ToString()))
                            {
                                rowcount++;
                            }
                        }
                        // A new relation is added only when no row matched; an exact duplicate is
                        // ignored silently.
                        if (rowcount <= 0)
                        {
                            dRow = dtMasterInfo.NewRow();
                            dRow["BaseTable"] = strColDataType;
                            dRow["BaseTableColumn"] = strBaseTableCol;
                            dRow["RefrenceTable"] = strReferenceTable;
                            dRow["ReferenceColumn"] = strReferenceTableCol;
                            dtMasterInfo.Rows.Add(dRow);
                            // The session list and grid are updated before the database insert. If
                            // the insert fails, the row stays in the list but not in the table,
                            // and the error is only logged.
                            Session["TableRelationDetails"] = dtMasterInfo;
                            gvTableRealations.DataSource = dtMasterInfo;
                            gvTableRealations.DataBind();


                            using (SqlConnection conn = new SqlConnection(strSqlConn))
                            {
                                try
                                {
                                    int templateId = Convert.ToInt32(Request.QueryString["id"]);
                                    // The values are passed as SqlParameters, so the selected
                                    // names need no quote handling here.
                                    sql = "insert into SelsalixMasterRelation (TemplateId,BaseTable,BaseTableColumn,RefrenceTable,ReferenceColumn) values("
                                         + "@TemplateId,@BaseTable,@BaseTableColumn,@ReferenceTable"
                                         + ",@ReferenceColumn)";
                                    conn.Open();
                                    sqlcommand1 = new SqlCommand(sql, conn);
                                    sqlcommand1.Parameters.AddWithValue("@TemplateId", templateId);
                                    sqlcommand1.Parameters.AddWithValue("@BaseTable", strColDataType);
                                    sqlcommand1.Parameters.AddWithValue("@BaseTableColumn", strBaseTableCol);
                                    sqlcommand1.Parameters.AddWithValue("@ReferenceTable", strReferenceTable);
                                    sqlcommand1.Parameters.AddWithValue("@ReferenceColumn", strReferenceTableCol);
                                    sqlcommand1.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS, btnAddGrid_Click function", ex.ToString());
                                }
                            }

                        }
                    }

                }
                else if (Session["TableRelationDetails"] != null)
                {
                    string strColDataType, strBaseTableCol, strReferenceTable, strReferenceTableCol;
                    strColDataType = ddlBaseTable.SelectedItem.ToString().Trim();
                    strBaseTableCol = ddlBaseTableColumn.SelectedItem.ToString().Trim();
                    strReferenceTable = ddlReferenceTable.SelectedItem.ToString().Trim();
                    strReferenceTableCol = ddlReferenceTableColumn.SelectedItem.ToString().Trim();
                    dtMasterInfo = (DataTable)Session["TableRelationDetails"];

                    if ((strColDataType != strReferenceTable) || (strBaseTableCol != strReferenceTableCol))
                    {


                        // Cast and ToList copy the rows into a separate list. Rows added inside
                        // the loop are then not part of the enumeration, and changing a
                        // DataRowCollection while enumerating it directly would throw
                        // InvalidOperationException.
                        var dRows = dtMasterInfo.Rows.Cast<DataRow>().ToList();
                        var CheckDuplicate = new List<DataRow>();
                        foreach (DataRow rows in dRows)
                        {
                            CheckDuplicate.Add(rows);
                            if ((strColDataType != rows.ItemArray[0].ToString()) && (strBaseTableCol != rows.ItemArray[1].ToString()) && (strReferenceTable != rows.ItemArray[2].ToString()) && (strReferenceTableCol != rows.ItemArray[3].ToString()))
                            {
                                dRow = dtMasterInfo.NewRow();
                                dRow["BaseTable"] = strColDataType;
                                dRow["BaseTableColumn"] = strBaseTableCol;
                                dRow["RefrenceTable"] = strReferenceTable;
                                dRow["ReferenceColumn"] = strReferenceTableCol;
                                dtMasterInfo.Rows.Add(dRow);
                                Session["TableRelationDetails"] = dtMasterInfo;
                                gvTableRealations.DataSource = dtMasterInfo;
                                gvTableRealations.DataBind();
                            }

                        }
                    }


                }
                else
                {
                    // With no id and no session list yet, the first relation goes into the empty
                    // table Page_Load defined. This branch makes no same-side or duplicate check.
                    dRow = dtMasterInfo.NewRow();
                    dRow["BaseTable"] = ddlBaseTable.SelectedItem.ToString().Trim();
                    dRow["BaseTableColumn"] = ddlBaseTableColumn.SelectedItem.ToString().Trim();
                    dRow["RefrenceTable"] = ddlReferenceTable.SelectedItem.ToString().Trim();
                    dRow["ReferenceColumn"] = ddlReferenceTableColumn.SelectedItem.ToString().Trim();
                    dtMasterInfo.Rows.Add(dRow);
                    Session["TableRelationDetails"] = dtMasterInfo;
                    gvTableRealations.DataSource = dtMasterInfo;
                    gvTableRealations.DataBind();

                }
            }
            else if (btnAddGrid.Text == "Update")
            {
                // Update mode expects the session list to exist. If it is null, the exception
                // passes the OdbcException catch at the end of the method.
                dtMasterInfo = (DataTable)Session["TableRelationDetails"];
                if (!String.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    using (SqlConnection conn = new SqlConnection(strSqlConn))
                    {
                        try
                        {
                            // The existing row is found by old reference table, old reference
                            // column and template id only. Every row of the template that shares
                            // those reference values is therefore rewritten, whatever its base
                            // side.
                            sql = "Update SelsalixMasterRelation set BaseTable=@BaseTable,BaseTableColumn="
                            + "@BaseTableColumn,RefrenceTable=@ReferenceTable"
                                              + ",ReferenceColumn=@ReferenceColumn where RefrenceTable="
                                              + "@OldReferenceTable and ReferenceColumn=@OldReferenceColumn and TemplateId=@TemplateId";
                            conn.Open();
                            sqlcommand1 = new SqlCommand(sql, conn);
                            sqlcommand1.Parameters.AddWithValue("@BaseTable", ddlBaseTable.SelectedItem.ToString().Trim());
                            sqlcommand1.Parameters.AddWithValue("@BaseTableColumn", ddlBaseTableColumn.SelectedItem.ToString().Trim());
                            sqlcommand1.Parameters.AddWithValue("@ReferenceTable", ddlReferenceTable.SelectedItem.ToString().Trim());
                            sqlcommand1.Parameters.AddWithValue("@ReferenceColumn", ddlReferenceTableColumn.SelectedItem.ToString().Trim());
                            // The old reference values are read from the session row before it is
                            // overwritten below; otherwise the WHERE clause would match the new
                            // values.
                            sqlcommand1.Parameters.AddWithValue("@OldReferenceTable", Convert.ToString(dtMasterInfo.Rows[UpdateIndex][2]));
                            sqlcommand1.Parameters.AddWithValue("@OldReferenceColumn", Convert.ToString(dtMasterInfo.Rows[UpdateIndex][3]));
                            sqlcommand1.Parameters.AddWithValue("@TemplateId", Convert.ToInt32(Request.QueryString["id"]));
                            sqlcommand1.ExecuteNonQuery();
                            // Only the update path writes an audit entry; inserts and deletes do
                            // not.
                            WriteToSelsalixAuditLog("Update SelsalixMasterRelation");
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS,gvTableRealations_RowUpdating function", ex.ToString());
                        }
                    }
                }
                // The local row is rewritten whether or not the database update succeeded.
                dtMasterInfo.Rows[UpdateIndex][0] = ddlBaseTable.SelectedValue.ToString();
                dtMasterInfo.Rows[UpdateIndex][1] = ddlBaseTableColumn.SelectedValue.ToString();
                dtMasterInfo.Rows[UpdateIndex][2] = ddlReferenceTable.SelectedValue.ToString();
                dtMasterInfo.Rows[UpdateIndex][3] = ddlReferenceTableColumn.SelectedValue.ToString();


                // AcceptChanges marks the edited row as unchanged, so the table carries no pending
                // row state into the session.
                dtMasterInfo.AcceptChanges();
                Session["TableRelationDetails"] = dtMasterInfo;

                BindGrid();
                btnAddGrid.Text = "Add";
            }
            // Both modes finish by returning every dropdown to its first item.
            clearddl();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, btnAddGrid_Click Function", ex.ToString());
        }
    }
    protected void btnAddToDtails_Click(object sender, System.EventArgs e)
    {
        // Writes script that clicks the opener window's btnAddToDtails button and then closes this
        // popup. The session list is concatenated into the script as its string form.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnAddToDtails').click();" + Session["TableRelationDetails"] + "}</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

    }
    /// <summary>
    /// Loads the columns of the selected base table into the column dropdown. Quotes in the name
    /// are doubled before it is placed in the SQL literal.
    /// </summary>
    protected void ddlBaseTable_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            con.Open();

            Session["ErrorPosition"] = "Before FillDropDown For Base Table Column";

            string strTableName;
            strTableName = ddlBaseTable.SelectedItem.ToString();
            ddlBaseTableColumn.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT COLUMN_NAME as ColumnName FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName.Replace("'", "''") + "'");
            // Only the text field is set, so each item's value is the same column name.
            ddlBaseTableColumn.DataTextField = "ColumnName";

            ddlBaseTableColumn.DataBind();
            // Rebinding clears the old items, so the placeholder has to be inserted again at
            // position 0.
            ddlBaseTableColumn.Items.Insert(0, "Select " + (lblBaseTableColumn.Text).Substring(0, (lblBaseTableColumn.Text).Length - 2));
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, ddlBaseTable_SelectedIndexChanged Function", ex.ToString());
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
    /// Same column lookup as the base-table handler, applied to the reference side.
    /// </summary>
    protected void ddlReferenceTable_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            con.Open();

            Session["ErrorPosition"] = "Before FillDropDown For Reference Table Column";

            string strTableName;
            strTableName = ddlReferenceTable.SelectedItem.ToString();
            ddlReferenceTableColumn.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT COLUMN_NAME as ColumnName FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName.Replace("'", "''") + "'");
            ddlReferenceTableColumn.DataTextField = "ColumnName";
            ddlReferenceTableColumn.DataBind();
            ddlReferenceTableColumn.Items.Insert(0, "Select " + (lblReferenceTableColumn.Text).Substring(0, (lblReferenceTableColumn.Text).Length - 2));
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, ddlReferenceTable_SelectedIndexChanged Function", ex.ToString());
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
    /// Despite its name, this handler changes no data; it only resets the dropdown selections.
    /// </summary>
    public void btnDelete_Click(object sender, System.EventArgs e)
    {
        clearddl();
    }

    /// <summary>
    /// Closes the popup through script and drops the "valuesBeforeOperation" session key.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Looks for the first base-column item whose text equals the third cell of the selected grid
    /// row. When one is found, it rebinds that dropdown and stops searching.
    /// </summary>
    protected void gvTemplateMasters_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            for (int i = 0; i < ddlBaseTableColumn.Items.Count; i++)
            {
                if (gvTableRealations.SelectedRow.Cells[2].Text == ddlBaseTableColumn.Items[i].Text)
                {
                    ddlBaseTableColumn.Items[i].Text.ToString();
                    ddlBaseTableColumn.DataBind();
                    break;
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, gvTemplateMasters_SelectedIndexChanged Function", ex.ToString());
        }
    }


    /// <summary>
    /// Index 0 is the placeholder inserted by fillCombo or by the column handlers. After
    /// gvTableRealations_RowEditing rebinds the lists, no placeholder is inserted, so index 0 is
    /// the first real item.
    /// </summary>
    public void clearddl()
    {
        ddlBaseTable.SelectedIndex = 0;
        ddlBaseTableColumn.SelectedIndex = 0;
        ddlReferenceTable.SelectedIndex = 0;
        ddlReferenceTableColumn.SelectedIndex = 0;

    }
    /// <summary>
    /// Reads the four key values of the clicked row, so the grid's DataKeyNames must include
    /// BaseTable, BaseTableColumn, RefrenceTable and ReferenceColumn. It then loads those values
    /// into the dropdowns for editing.
    /// </summary>
    protected void gvTableRealations_RowEditing(object sender, GridViewEditEventArgs e)
    {

        string strColDataType, strBaseTableCol, strReferenceTable, strReferenceTableCol;
        strColDataType = gvTableRealations.DataKeys[e.NewEditIndex]["BaseTable"].ToString();
        strBaseTableCol = gvTableRealations.DataKeys[e.NewEditIndex]["BaseTableColumn"].ToString();
        strReferenceTable = gvTableRealations.DataKeys[e.NewEditIndex]["RefrenceTable"].ToString();
        strReferenceTableCol = gvTableRealations.DataKeys[e.NewEditIndex]["ReferenceColumn"].ToString();

        UpdateIndex = e.NewEditIndex;

        try
        {
            ddlBaseTable.DataSource = BindDll();
            ddlBaseTable.DataValueField = "BaseTable";
            ddlBaseTable.DataBind();

            // Selects the stored base table by value; this requires that name to be present in the
            // settings list.
            ddlBaseTable.SelectedValue = strColDataType;
            ddlBaseTableColumn.DataSource = BindDll(ddlBaseTable.SelectedItem.ToString());
            ddlBaseTableColumn.DataValueField = "ColumnName";
            ddlBaseTableColumn.DataBind();
            // Sets the text of whichever item is selected after binding (the first one) to the
            // stored column name, so that slot shows the stored name.
            ddlBaseTableColumn.SelectedItem.Text = strBaseTableCol;

            ddlReferenceTable.DataSource = BindDll();
            ddlReferenceTable.DataValueField = "BaseTable";
            ddlReferenceTable.DataBind();
            // The selected item's text becomes the stored reference table name, and the next line
            // uses that text to load the reference columns.
            ddlReferenceTable.SelectedItem.Text = strReferenceTable;

            ddlReferenceTableColumn.DataSource = BindDll(ddlReferenceTable.SelectedItem.ToString());
            ddlReferenceTableColumn.DataValueField = "ColumnName";
            ddlReferenceTableColumn.DataBind();
            ddlReferenceTableColumn.SelectedItem.Text = strReferenceTableCol;


            // Switches btnAddGrid_Click into Update mode for its next click.
            btnAddGrid.Text = "Update";

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, gvTableRealations_RowEditing Function", ex.ToString());
        }

    }
    /// <summary>
    /// Deletes the relation at the clicked grid position from the session list and, in edit mode,
    /// from the database.
    /// </summary>
    protected void gvTableRealations_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        try
        {
            int RowIndex = Convert.ToInt32(e.RowIndex);
            DataTable dt = (DataTable)Session["TableRelationDetails"];
            if (!string.IsNullOrEmpty(Request.QueryString["id"]))
            {
                using (SqlConnection conn = new SqlConnection(strSqlConn))
                {
                    try
                    {
                        // Matches by reference table, reference column and template id, so every
                        // database row of the template with those reference values is deleted.
                        sql = "delete from SelsalixMasterRelation where RefrenceTable=@ReferenceTable AND ReferenceColumn=@ReferenceColumn AND TemplateId=@TemplateId";
                        conn.Open();
                        sqlcommand1 = new SqlCommand(sql, conn);
                        sqlcommand1.Parameters.AddWithValue("@ReferenceTable", Convert.ToString(dt.Rows[RowIndex][2]));
                        sqlcommand1.Parameters.AddWithValue("@ReferenceColumn", Convert.ToString(dt.Rows[RowIndex][3]));
                        sqlcommand1.Parameters.AddWithValue("@TemplateId", Convert.ToInt32(Request.QueryString["id"]));
                        sqlcommand1.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS, btnAddGrid_Click function", ex.ToString());
                    }
                }
            }
            // Delete marks the row as Deleted instead of removing it. Binding goes through the
            // table's default view, which hides rows in that state.
            dt.Rows[RowIndex].Delete();
            // The list is stored under "dt" and bound from there; the "TableRelationDetails" key
            // is not reassigned in this method.
            Session["dt"] = dt;

            gvTableRealations.DataSource = Session["dt"];
            gvTableRealations.DataBind();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SelsalixTemplateTableRelations ASPX.CS Class, ddlgvBaseTable_SelectedIndexChanged Function", ex.ToString());
        }

    }
    #endregion

    #region AuditLog
    /// <summary>
    /// Appends one row to the current month's audit table. If that table does not exist yet, the
    /// month-wise tables are created first.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSQL = string.Empty;
        try
        {
            // Builds the table-name suffix from the four-digit year and a two-digit month. Month 3
            // gives "03", month 11 gives "11", so every month has its own table, named
            // "SelsalixAuditLog_" plus that suffix.
            string start = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // Counts tables with the built name; "0" means the current month's table is missing.
            string exists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + start + "'");
            if (exists == "0")
            {
                // Asks the stored procedure to create the month-wise tables for the
                // SelsalixAuditLog prefix before the insert.
                strSQL = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
            }
            // Records the user, the page file name, the description, the client IP and the session
            // id; quotes are doubled in the session values. MasterId, OperationType, BeforeValue
            // and AfterValue are written as empty strings, and the time comes from the server's
            // getdate().
            strSQL = "insert into SelsalixAuditLog_" + start + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('"
                + Convert.ToString(Session["UserId"]).Replace("'", "''") + "','',getdate(),'" + Convert.ToString(Path.GetFileName(Request.Path)).Replace("'", "''") + "','" + Convert.ToString(ChangeDescription).Replace("'", "''") + "','','','','" + Convert.ToString(Session["IPAddress"]).Replace("'", "''") + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
        }
        catch (Exception ex)
        {
            // Audit failures are only logged, so the update that triggered the audit is not
            // affected.
            exp.WriteToLog("SelsalixTemplate ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }
    #endregion
}
