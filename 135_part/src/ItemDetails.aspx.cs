/*
 * Edits one item master record in a web form. A non-empty query string Id means update mode and an
 * empty one means add mode. Page_Load checks access rights, binds the lookup lists, builds one
 * conversion box per unit level from UOMMaster and loads the item, or prepares a blank form. Every
 * editable field is recorded in dtMasterInfo with its table, column, group, control and old value,
 * and that table travels between requests in ViewState. On save, btnUpdate_Click validates the
 * input and UpdateMaster reads the new values back through each row's ControlName, writes the item
 * tables in one ODBC transaction and then writes a flattened row to PItemMaster or
 * PItemMasterCompetition outside it. btnDelete_Click removes the item from several tables in one
 * transaction, and both paths log to auditlog, AddToAuditLog and month-wise SelsalixAuditLog
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using AjaxControlToolkit;

public partial class ItemDetails : System.Web.UI.Page
{
    #region Declarations

    /// <summary>
    /// Numeric ID returned by GetNextID in add mode; btnUpdate_Click pads it to 15 digits into mID.
    /// </summary>
    private int no;
    /// <summary>
    /// Item ID used only in the after-change audit text of btnUpdate_Click: the query string Id in
    /// update mode, the zero-padded next ID in add mode. UpdateMaster works out its own item ID and
    /// does not read this field.
    /// </summary>
    private string mID;
    /// <summary>
    /// Login ID taken from the session in Page_Load; it names the per-user role access XML file
    /// that decides which buttons are enabled.
    /// </summary>
    private string strLoginId;
    /// <summary>
    /// Shared text of the lookup queries in Page_Load and btnUpdate_Click. In btnUpdate_Click it
    /// still holds the alias query when no ERP code was entered, and that text is what the ERP
    /// command then runs.
    /// </summary>
    private string strSqlQuery;
    /// <summary>
    /// ODBC connection string read in Page_Load. AutoFillForm and the ItemAssignToDropDown calls
    /// rely on Page_Load having set it earlier in the same request, and btnUpdate_Click reads it
    /// again before opening its own connection.
    /// </summary>
    private string strConn;
    /// <summary>
    /// SqlClient connection string set in Page_Load and used by btnDelete_Click for the usage check
    /// and the company lookup.
    /// </summary>
    private string strSqlConn;
    /// <summary>
    /// Page-wide ODBC connection: opened in Page_Load and closed in its finally block, reopened by
    /// btnGetItem_Click, and replaced by a new connection in btnUpdate_Click. Each of these closes
    /// it again in a finally block.
    /// </summary>
    private OdbcConnection con;
    /// <summary>
    /// Flag values taken from the loaded item or from the check boxes; btnUpdate_Click puts
    /// IsActive and IsRelevance into its after-change audit text.
    /// </summary>
    private bool IsActive;
    private bool IsRelevance;
    private bool IsDashboard;
    /// <summary>
    /// Scratch command reused for the division, distributor and settings lookups on con.
    /// </summary>
    private OdbcCommand cmd1;
    /// <summary>
    /// Connection used only by the access-rights check at the start of Page_Load; it is closed on
    /// both outcomes of the check.
    /// </summary>
    private OdbcConnection conUrl;
    /// <summary>
    /// Set when Page_Load sends a user without rights back to the menu. The redirect and
    /// CompleteRequest do not stop the page's postback events, so btnUpdate_Click and
    /// btnDelete_Click test this flag and return at once.
    /// </summary>
    private bool isAccessDenied;
    /// <summary>
    /// Access query: returns a row only when the login holds a right on the CONTROLMASTER entry
    /// whose Url matches this page.
    /// </summary>
    private OdbcCommand cm;
    /// <summary>
    /// Looks up whether this page is registered in CONTROLMASTER at all, independent of the user.
    /// </summary>
    private OdbcCommand cmdUrl;
    /// <summary>
    /// Shared helper for queries, list binding, label texts and ID generation used throughout the
    /// page.
    /// </summary>
    private GenClass GetId = new GenClass();
    private ItemClass ItemDtls = new ItemClass();
    /// <summary>
    /// Writes exceptions and messages to the application log; every catch block on this page
    /// reports through it.
    /// </summary>
    private Export exp = new Export();
    /// <summary>
    /// Receives the free-text before and after summaries written by btnUpdate_Click and
    /// btnDelete_Click.
    /// </summary>
    private AreaTree auditTrail = new AreaTree();
    /// <summary>
    /// Hierarchy ID of the item: read from ITEMMASTER in update mode or taken from the query string
    /// in add mode. It becomes the preset NewValue of the HierarchyID row in dtMasterInfo, so
    /// UpdateMaster writes it on every save.
    /// </summary>
    private string strHierarchyId = "";
    /// <summary>
    /// Text summary of the loaded values; Page_Load keeps it in Session["valuesBeforeOperation"] so
    /// the save and delete postbacks can log it.
    /// </summary>
    private string valuesBeforeOperation = "";
    private string valuesAfterOperation = "";
    /// <summary>
    /// MDM record ID from the query string. AutoFillForm fills the form from it and UpdateMaster
    /// links it to the item in SelsalixItemMDMIntegration; it stays empty when the query string has
    /// none.
    /// </summary>
    private string MDMID = string.Empty;
    /// <summary>
    /// Chooses the login page Page_Load redirects to when the access check throws;
    /// Convert.ToBoolean returns false for a missing setting, so the absence of the key selects
    /// DynamicLogin.html.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Field tracker with columns TableName, ColumnName, GroupId, ControlName, OldValue and
    /// NewValue, created in that order so the positional Rows.Add calls line up. Page_Load fills it
    /// and stores it in ViewState; UpdateMaster, SelsalixAuditLogEntry and btnDelete_Click work on
    /// the copy read back from ViewState.
    /// </summary>
    private DataTable dtMasterInfo = new DataTable();

    #endregion

    #region User Defined Methods

    /// <summary>
    /// Doubles the single quotes of a value that is placed inside a SQL string literal
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string EscapeSql(string value)
    {
        // A null value becomes an empty string, so callers can pass a missing query string value
        // directly; the text it's becomes it''s, which stays one literal inside the surrounding
        // quotes.
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Fills the form with the values of the MDM record given in the query string
    /// </summary>
    private void AutoFillForm()
    {
        // Any failure is logged and the form keeps the values it already had, so Page_Load carries
        // on normally.
        try
        {
            string query = string.Empty;
            Session["ErrorLocation"] = "ItemDetails ASPX.CS Class, AutoFillForm()";
            Session["ErrorPosition"] = "Before ExecuteSQL";
            DataSet dsItem = new DataSet();
            DataTable dtItem;
            DataSet dsMapping = new DataSet();
            // Each mapping row of type ITEM pairs an MDM column with the name the form code looks
            // for, such as Name, Volume or Active.
            query = "select MasterColName,MDMColumnName,CTYPE from dbo.MDMColumnMapping where CTYPE='ITEM'";
            dsMapping = GetId.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
            string columnList = string.Empty;
            // Without mapping rows no item query is built and no control is touched.
            if (dsMapping != null && dsMapping.Tables.Count > 0 && dsMapping.Tables[0].Rows.Count > 0)
            {
                DataRowCollection mappingRows = dsMapping.Tables[0].Rows;
                for (int rowIndex = 0; rowIndex < mappingRows.Count; rowIndex++)
                {
                    // Each entry renames an MDM column to the form's name, so the result columns
                    // can be found by Name, Volume and Active. Mapping rows (NAME_X, Name) and
                    // (VOL_X, Volume) give "NAME_X as Name,VOL_X as Volume".
                    columnList = columnList + Convert.ToString(mappingRows[rowIndex]["MDMColumnName"]) + " as " + Convert.ToString(mappingRows[rowIndex]["MasterColName"]);
                    // A comma follows an entry only when it is not the last row and all three
                    // mapping fields of that row are non-empty; the last entry never gets one, so
                    // the select list has no trailing comma.
                    if (rowIndex < mappingRows.Count - 1
                        && !string.IsNullOrEmpty(Convert.ToString(mappingRows[rowIndex]["MasterColName"]))
                        && !string.IsNullOrEmpty(Convert.ToString(mappingRows[rowIndex]["MDMColumnName"]))
                        && !string.IsNullOrEmpty(Convert.ToString(mappingRows[rowIndex]["CTYPE"])))
                    {
                        columnList += ",";
                    }
                }
                if (!string.IsNullOrEmpty(columnList))
                {
                    // Reads the MDMItem row whose ID equals the MDMID query string value, with its
                    // quotes doubled, over strConn set in Page_Load.
                    query = string.Format("select ID,{0} from dbo.MDMItem where ID='{1}'", columnList, EscapeSql(Request.QueryString["MDMID"]));
                    dsItem = GetId.ExecuteSQL(strConn, query);
                }
                // Only the first returned row is used.
                if (dsItem != null && dsItem.Tables.Count > 0 && dsItem.Tables[0].Rows.Count > 0)
                {
                    dtItem = dsItem.Tables[0];
                    // A field is copied only when the mapping produced that column and its value
                    // is not empty, so unmapped or blank MDM values leave the control as Page_Load
                    // set it.
                    if (dtItem.Columns.Contains("Name") && !string.IsNullOrEmpty(Convert.ToString(dtItem.Rows[0]["Name"])))
                    {
                        txtName.Text = Convert.ToString(dtItem.Rows[0]["Name"]);
                    }
                    if (dtItem.Columns.Contains("Volume") && !string.IsNullOrEmpty(Convert.ToString(dtItem.Rows[0]["Volume"])))
                    {
                        txtVolume.Text = Convert.ToString(dtItem.Rows[0]["Volume"]);
                    }
                    // Active is matched against the exact texts Inactive and Active; any other
                    // value, including different casing, leaves the check box unchanged.
                    if (dtItem.Columns.Contains("Active"))
                    {
                        string active = Convert.ToString(dtItem.Rows[0]["Active"]);
                        if (!string.IsNullOrEmpty(active) && active.Equals("Inactive"))
                        {
                            chkActive.Checked = false;
                        }
                        if (!string.IsNullOrEmpty(active) && active.Equals("Active"))
                        {
                            chkActive.Checked = true;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AutoFillForm ASPX.CS Class, Page_load Event", ex.ToString());
        }
    }

    /// <summary>
    /// Adds the values of the role access xml nodes to the nodes list box
    /// </summary>
    /// <param name="xnod"></param>
    /// <param name="intLevel"></param>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Walks the role access XML depth-first. Element nodes have a null Value, so only
        // text-bearing nodes add an entry: for <Roles><R>Item - Add</R></Roles> the list receives
        // "Item - Add". Attributes are never visited because only child nodes are followed.
        string nodeValue = xnod.Value;
        if (nodeValue != null)
        {
            lbNodes.Items.Add(nodeValue);
        }
        // Only elements are descended into, one level deeper per recursive call.
        if (xnod.NodeType == XmlNodeType.Element && xnod.HasChildNodes)
        {
            for (XmlNode child = xnod.FirstChild; child != null; child = child.NextSibling)
            {
                AddWithChildren(child, intLevel + 1);
            }
        }
    }

    /// <summary>
    /// Binds a sub group drop down and its required field validator
    /// </summary>
    private void BindSubGroup(DropDownList dropDown, RequiredFieldValidator validator, Label label, string groupId, string errorPosition)
    {
        // Binds the sub groups of groupId ordered by Name, with Name as the shown text and id as
        // the value.
        dropDown.DataSource = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='" + groupId + "' order by Name");
        dropDown.DataTextField = "Name";
        dropDown.DataValueField = "id";
        dropDown.DataBind();
        Session["ErrorPosition"] = errorPosition;
        // Builds the prompt from the label text minus its last two characters, so a label "Brand
        // :" gives "Select Brand". A label shorter than two characters makes Substring throw.
        string selectText = "Select " + label.Text.Substring(0, label.Text.Length - 2);
        // The prompt is inserted at index 0 with the same text as its value, and the validator's
        // InitialValue is that text, so leaving the prompt selected fails validation.
        dropDown.Items.Insert(0, selectText);
        validator.InitialValue = selectText;
        validator.ErrorMessage = selectText;
    }

    /// <summary>
    /// Binds all the drop downs of the page
    /// </summary>
    private void fillCombo()
    {
        // Page_Load sets the label texts before calling this method, and BindSubGroup builds each
        // prompt from those texts, so that order must be kept.
        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In fillCombo()";
        Session["ErrorPosition"] = "Before Binding the dropdownlists";
        try
        {
            // Each call binds one sub group list; the group codes are groupID values of
            // SubGroupMaster, and the last argument only marks progress in the session for error
            // reports.
            BindSubGroup(ddlBrand, rfvBrand, lblBrand, "BRAND", "After Binding the ddlBrand");
            BindSubGroup(ddlFlavour, rfvFlavour, lblFlavour, "FLAVOUR", "After Binding the ddlFlavour");
            BindSubGroup(ddlItemSize, rfvItemSize, lblItemSize, "ITEMSIZE", "After Binding the ddlItemSize");
            BindSubGroup(ddlItemType, rfvItemType, lblItemType, "ITEMTYPE", "After Binding the ddlItemType");
            BindSubGroup(ddlItemClass, rfvItemClass, lblItemClass, "ITEMCLASS", "After Binding the ddlItemClass");
            BindSubGroup(ddlItemGroup, rfvItemGroup, lblItemGroup, "ITEMGROUP", "After Binding the ddlItemGroup");
            BindSubGroup(ddlDivision, RFVddlDivision, lblDivision, "division", "After Binding the ddlDivision");
            BindSubGroup(ddlItemSubGroup, rfvItemSubGroup, lblItemSubGroup, "ITEMSUBGROUP", "After Binding the ddlItemGroup");

            // The UOM list is ordered by ID and its selection defaults to the base unit below.
            DataSet dsUOM = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster order by ID");
            ddlUOM.DataSource = dsUOM;
            ddlUOM.DataTextField = "UOMDescription";
            ddlUOM.DataValueField = "ID";
            ddlUOM.DataBind();
            // Selects the first column of the first UOM row whose ConvToBase is '1'. With no such
            // row the array index throws IndexOutOfRangeException, which the OdbcException catch
            // below does not handle.
            DataRow[] baseUomRows = dsUOM.Tables[0].Select("ConvToBase = '1'");
            ddlUOM.SelectedValue = baseUomRows[0][0].ToString();
            Session["ErrorPosition"] = "After Binding the ddlUOM";

            DataSet dsCompany = GetId.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "CompanyMaster order by Name");
            ddlCompany.DataSource = dsCompany;
            ddlCompany.DataTextField = "Name";
            ddlCompany.DataValueField = "ID";
            ddlCompany.DataBind();
            // "Select Company" is the prompt text that btnUpdate_Click and btnDelete_Click compare
            // against to tell whether a company was chosen.
            ddlCompany.Items.Insert(0, "Select Company");
            Session["ErrorPosition"] = "After Binding the ddlCompany";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemDetails.aspx.cs:In fillCombo() Function", ex.ToString());
        }
    }

    /// <summary>
    /// Opens the given url in a popup window
    /// </summary>
    /// <param name="contents"></param>
    private void GetScript(string contents)
    {
        // Writes a script that opens a small blank window and then points it at the given URL;
        // contents lands inside a single-quoted JavaScript string. The Add buttons pass fixed
        // AddNew.aspx URLs, and Response.Write emits the script ahead of the page markup.
        string script = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=380,height=180,left=270,top=220');mywin.location.href='" + contents + "';mywin.focus();</script>";
        Response.Write(script);
    }

    /// <summary>
    /// Creates the conversion text boxes for every unit of measure level
    /// </summary>
    /// <param name="dsUOMMaster"></param>
    private void CreateDynamicBPC(DataSet dsUOMMaster)
    {
        // Row 1 of the UOM table names the first conversion, shown with txtBPCase, and every row
        // from index 2 gets a label and a text box named txtBPC_Level<row index>. Those IDs must
        // match the ControlName values stored by Page_Load, the FindControl calls in Page_Load,
        // btnUpdate_Click and btnGetItem_Click, and the LevelId UpdateMaster reads from the name.
        // Page_Load calls this on every request so the same controls exist when a postback is
        // processed.
        HtmlTableRow row = new HtmlTableRow();
        int cellCount = 1;
        if (dsUOMMaster.Tables[0].Rows.Count > 0)
        {
            // Reads column 1 of row 1, so any non-empty UOM table must have at least two rows; a
            // single row throws here.
            lblBotPCase.Text = "Conversion To " + dsUOMMaster.Tables[0].Rows[1][1].ToString() + " :";
            // Two levels share one table row. With five UOM rows, levels 2 and 3 fill the first
            // row, which is added when cellCount reaches 2, and level 4 starts a second row that
            // is added because it is the last level.
            for (int level = 2; level < dsUOMMaster.Tables[0].Rows.Count; level++)
            {
                if (cellCount == 1)
                {
                    row = new HtmlTableRow();
                    row.EnableViewState = true;
                }
                HtmlTableCell spaceCell = new HtmlTableCell();
                spaceCell.Width = "9px";
                row.Cells.Add(spaceCell);

                HtmlTableCell labelCell = new HtmlTableCell();
                labelCell.Width = "120px";
                labelCell.Align = "Left";
                Label levelLabel = new Label();
                levelLabel.ID = "lbl_Level" + level.ToString();
                levelLabel.Text = "Conversion To " + dsUOMMaster.Tables[0].Rows[level][1].ToString() + " :";
                levelLabel.CssClass = "tblLabel";
                levelLabel.EnableViewState = true;
                levelLabel.Width = 110;
                levelLabel.Attributes.Add("runat", "server");
                labelCell.Controls.Add(levelLabel);
                row.Cells.Add(labelCell);

                HtmlTableCell textCell = new HtmlTableCell();
                textCell.Width = "250px";
                textCell.Align = "Left";
                TextBox levelText = new TextBox();
                levelText.ID = "txtBPC_Level" + level.ToString();
                levelText.CssClass = "txtbox";
                levelText.Width = 150;
                levelText.EnableViewState = true;
                levelText.Attributes.Add("runat", "server");
                textCell.Controls.Add(levelText);

                // The extender limits typing in the box to digits and the decimal point;
                // btnUpdate_Click still converts the text with Convert.ToDecimal.
                FilteredTextBoxExtender filter = new FilteredTextBoxExtender();
                filter.ID = "ftetxt_Level" + level.ToString();
                filter.TargetControlID = levelText.UniqueID;
                filter.ValidChars = "0123456789.";
                filter.Enabled = true;
                textCell.Controls.Add(filter);
                row.Cells.Add(textCell);

                HtmlTableCell endCell = new HtmlTableCell();
                endCell.Width = "80px";
                row.Cells.Add(endCell);

                // A table row is attached after its second pair of cells, or after the last level
                // when the count of levels is odd, and cellCount restarts at 1.
                if (cellCount == 2 || level + 1 == dsUOMMaster.Tables[0].Rows.Count)
                {
                    tblBPC.Rows.Add(row);
                    cellCount = 1;
                }
                else
                {
                    cellCount++;
                }
            }
        }
    }

    /// <summary>
    /// Writes a plain entry to the monthly audit log table
    /// </summary>
    /// <param name="ChangeDescription"></param>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        // Plain entries only record who did what and when: OperationType, BeforeValue and
        // AfterValue are empty strings, and MasterId is the query string Id, which is empty in add
        // mode.
        string query = string.Empty;
        try
        {
            // Builds the year-month suffix on the database server: a four-digit year followed by a
            // two-digit month, with month 3 padded to 03. The table SelsalixAuditLog_<suffix>
            // holds one month of entries.
            string yearMonth = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string tableCount = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearMonth + "'");
            // When this month's table does not exist yet, prCreateMonthWiseTables is called with
            // the base name before the insert.
            if (tableCount == "0")
            {
                query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], query);
            }
            // The ten ? placeholders are bound by position under ODBC, so the Parameters.Add calls
            // below must stay in the same order as the column list.
            query = "insert into  SelsalixAuditLog_" + yearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
            OdbcConnection logConnection = new OdbcConnection(ConfigurationSettings.AppSettings["Connectionstring"]);
            logConnection.Open();
            OdbcCommand logCommand = new OdbcCommand(query, logConnection);
            logCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
            logCommand.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
            logCommand.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = DateTime.Now;
            // ControlName records the page file name taken from the request path.
            logCommand.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
            logCommand.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
            logCommand.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = "";
            logCommand.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = "";
            logCommand.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = "";
            logCommand.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
            logCommand.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
            logCommand.ExecuteNonQuery();
            if (logConnection.State == ConnectionState.Open)
            {
                logConnection.Close();
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged; the caller gets no signal and goes on with its save or
            // delete.
            exp.WriteToLog("ItemDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Writes an entry with the before and after values to the monthly audit log table
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        // Same month-table lookup and insert as the plain overload, but with the caller's master
        // ID, operation type and before and after texts; SelsalixAuditLogEntry is its caller.
        string query = string.Empty;
        try
        {
            string yearMonth = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string tableCount = GetId.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearMonth + "'");
            if (tableCount == "0")
            {
                query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                GetId.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], query);
            }
            // Placeholders are positional here too, so the parameter order below must match this
            // column list.
            query = "insert into SelsalixAuditLog_" + yearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
            OdbcConnection logConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            logConnection.Open();
            OdbcCommand logCommand = new OdbcCommand(query, logConnection);
            logCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
            logCommand.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = MasterId;
            logCommand.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = DateTime.Now;
            logCommand.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
            logCommand.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
            logCommand.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = OperationType;
            logCommand.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = OldValue;
            logCommand.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = NewValue;
            logCommand.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
            logCommand.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
            logCommand.ExecuteNonQuery();
            if (logConnection.State == ConnectionState.Open)
            {
                logConnection.Close();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Saves the changed values of the form to the item tables and the posted master tables
    /// </summary>
    /// <returns>false when an error occurred</returns>
    private bool UpdateMaster()
    {
        // Becomes false only in the catch block; a procedure result other than 1 returns false
        // directly. Other failures set ERRLABEL and still return true, and btnUpdate_Click decides
        // whether to close the window from ERRLABEL, not from this result.
        bool result = true;
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string controlName = string.Empty;
        string tableName = string.Empty;
        string query = string.Empty;
        DataSet dsChanges = new DataSet();
        DataTable dtChanges = new DataTable();
        string columnName = string.Empty;
        string insertColumns = string.Empty;
        string insertValues = string.Empty;
        string updateValues = string.Empty;
        string postedColumns = string.Empty;
        string postedValues = string.Empty;
        string postedUpdate = string.Empty;
        string logValues = string.Empty;
        int nextId = 0;
        string itemId = string.Empty;
        string recordCount = string.Empty;
        DataSet dsSubGroup = new DataSet();
        string groupId = string.Empty;
        string value = string.Empty;
        string sequenceValue = string.Empty;
        string uomDescription = string.Empty;
        string idLengthText = string.Empty;
        int idLength = 0;
        string competitorChange = string.Empty;
        bool companyTypeChanged = true;
        string postedTable = string.Empty;
        string otherPostedTable = string.Empty;
        string displayOrderText = string.Empty;
        int displayOrder = 1;
        OdbcCommand command = new OdbcCommand();
        OdbcTransaction transaction = null;
        OdbcConnection connection = new OdbcConnection();
        connection.ConnectionString = connectionString;
        // Opened outside the try block, so a failure to connect propagates to the catch in
        // btnUpdate_Click.
        connection.Open();
        // New BPC and volume texts, read after btnUpdate_Click applied its defaults, for the
        // transaction update procedure run in update mode.
        string newBpc = txtBPCase.Text.Trim();
        string newVolume = txtVolume.Text.Trim();
        string companyName = string.Empty;
        OdbcCommand lookupCommand;
        object scalar;
        try
        {
            // Without the tracker in ViewState nothing is saved and only the error label is set.
            if (ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                // Refreshes NewValue from the live controls. Rows without a ControlName, such as
                // HierarchyID, keep the NewValue Page_Load preset. Check boxes give 1 or 0;
                // RadioButton derives from CheckBox, so rdBtnUnit also yields 1 or 0, while
                // Page_Load stored Checked.ToString() as its old value.
                for (int rowIndex = 0; rowIndex < dtMasterInfo.Rows.Count; rowIndex++)
                {
                    controlName = dtMasterInfo.Rows[rowIndex]["ControlName"].ToString();
                    if (controlName != "")
                    {
                        Control control = FindControl(controlName);
                        if (control != null)
                        {
                            if (control is TextBox)
                            {
                                dtMasterInfo.Rows[rowIndex]["NewValue"] = ((TextBox)control).Text;
                            }
                            else if (control is CheckBox)
                            {
                                dtMasterInfo.Rows[rowIndex]["NewValue"] = ((CheckBox)control).Checked ? "1" : "0";
                            }
                            else if (control is DropDownList)
                            {
                                dtMasterInfo.Rows[rowIndex]["NewValue"] = ((DropDownList)control).SelectedValue;
                            }
                        }
                    }
                }

                // Update mode keeps the query string ID. Add mode uses the number GetIntID returns
                // for MAX(ID), left-padded with zeros to 15 characters, so 42 becomes
                // 000000000000042.
                if (Request.QueryString["Id"] != "")
                {
                    itemId = Request.QueryString["Id"].ToString();
                }
                else
                {
                    query = "select MAX(ID) from ItemMASTER";
                    nextId = GetId.GetIntID(connectionString, query, false);
                    itemId = nextId.ToString().Trim().PadLeft(15, '0');
                }
                // idLength is the digit count of the largest numeric item ID, so a maximum of 42
                // gives 2. It is the RIGHT length of every {nn}text sequence string built below.
                query = "select len(max(cast(id as int))) from itemmaster";
                idLengthText = GetId.ReturnScaler(connectionString, query);
                if (idLengthText != "")
                {
                    idLength = Convert.ToInt32(idLengthText);
                }
                // displayOrder is one above the current maximum DisplayOrder, or 1 when the query
                // returns nothing.
                query = "SELECT MAX(DISPLAYORDER) FROM ITEMMASTER";
                displayOrderText = GetId.ReturnScaler(connectionString, query);
                if (displayOrderText != "")
                {
                    displayOrder = Convert.ToInt32(displayOrderText);
                    displayOrder++;
                }
                else
                {
                    displayOrder = 1;
                }

                // Chooses the posted table from the selected company: PItemMaster for a
                // non-competitor, PItemMasterCompetition for a competitor. An unknown company
                // leaves postedTable empty, and otherPostedTable then becomes PItemMaster.
                query = "select case when IsCompetitor = 0 then 'PItemMaster' else 'PItemMasterCompetition' end from companymaster where id= ?";
                lookupCommand = new OdbcCommand(query, connection);
                lookupCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = ddlCompany.SelectedValue;
                scalar = lookupCommand.ExecuteScalar();
                if (scalar != null && scalar != DBNull.Value)
                {
                    postedTable = scalar.ToString();
                }
                if (postedTable.ToUpper() == "PITEMMASTER")
                {
                    otherPostedTable = "PItemMasterCompetition";
                }
                else
                {
                    otherPostedTable = "PItemMaster";
                }

                // Page_Load adds a CompanyId row in both modes, so index 0 exists. An empty old
                // company, as in add mode, means no company type change.
                DataRow[] companyRows = dtMasterInfo.Select("ColumnName = 'CompanyId'");
                if (companyRows[0]["OldValue"].ToString().Trim() == "")
                {
                    companyTypeChanged = false;
                }
                else
                {
                    // The query yields 1 when the old and new companies differ in IsCompetitor. A
                    // null result leaves competitorChange empty, which also counts as a change.
                    query = "select case when Old.IsCompetitor = new.IsCompetitor then '0' else '1' end from (select IsCompetitor from companymaster where id= '" + EscapeSql(companyRows[0]["OldValue"].ToString().Trim()) + "') as Old,(select IsCompetitor from companymaster where id= ?) as new";
                    lookupCommand = new OdbcCommand(query, connection);
                    lookupCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = ddlCompany.SelectedValue;
                    scalar = lookupCommand.ExecuteScalar();
                    if (scalar != null && scalar != DBNull.Value)
                    {
                        competitorChange = scalar.ToString();
                    }
                    companyTypeChanged = competitorChange != "0";
                }

                // dtPosted copies only the column names of the posted table and holds one row,
                // postedRow, which the loop below fills with names, aliases and sequence strings.
                // DataTable column lookups fall back to a case-insensitive match, so DIVISIONID
                // and DivisionId reach the same column.
                query = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + postedTable + "'";
                DataSet dsPostedColumns = GetId.FillCombo(connectionString, "", query);
                DataTable dtPosted = new DataTable();
                dtPosted.TableName = postedTable;
                for (int columnIndex = 0; columnIndex < dsPostedColumns.Tables[0].Rows.Count; columnIndex++)
                {
                    dtPosted.Columns.Add(dsPostedColumns.Tables[0].Rows[columnIndex]["COLUMN_NAME"].ToString());
                }
                DataRow postedRow = dtPosted.NewRow();

                // One pass per distinct TableName in the tracker. Names are upper-cased, so the
                // change tables are named ITEMMASTER, ITEMDETAILS, ITEMBPC and BRANCHDIVISIONITEM,
                // which the later lookups of dsChanges by name depend on.
                DataTable dtTableNames = dtMasterInfo.DefaultView.ToTable(true, "TableName");
                for (int tableIndex = 0; tableIndex < dtTableNames.Rows.Count; tableIndex++)
                {
                    tableName = dtTableNames.Rows[tableIndex][0].ToString().ToUpper();
                    DataRow[] tableRows = dtMasterInfo.Select("TableName = '" + tableName + "'");
                    // Each change table receives the real columns of its database table, so
                    // assigning a ColumnName the table lacks throws and ends in the catch block.
                    query = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + tableName + "'";
                    DataSet dsColumns = GetId.FillCombo(connectionString, "", query);
                    dtChanges = new DataTable();
                    dtChanges.TableName = tableName;
                    for (int columnIndex = 0; columnIndex < dsColumns.Tables[0].Rows.Count; columnIndex++)
                    {
                        dtChanges.Columns.Add(dsColumns.Tables[0].Rows[columnIndex]["COLUMN_NAME"].ToString());
                    }
                    if (tableRows.Length >= 1)
                    {
                        // Detail rows: one change row per group whose trimmed value changed, keyed
                        // by the upper-cased GroupId and the item ID. For GroupId Flavour the
                        // posted row receives FlavourId, Flavour and FlavourAlias wherever those
                        // columns exist.
                        if (tableName.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow detailRow in tableRows)
                            {
                                columnName = detailRow["ColumnName"].ToString();
                                if (detailRow["OldValue"].ToString().Trim() != detailRow["NewValue"].ToString().Trim())
                                {
                                    DataRow changeRow = dtChanges.NewRow();
                                    changeRow[columnName] = detailRow["NewValue"].ToString();
                                    changeRow["GroupId"] = detailRow["GroupId"].ToString().ToUpper();
                                    changeRow["ItemId"] = itemId;
                                    dtChanges.Rows.Add(changeRow);
                                    groupId = detailRow["GroupId"].ToString();
                                    string newValue = detailRow["NewValue"].ToString();
                                    if (dtPosted.Columns.Contains(groupId + "Id"))
                                    {
                                        postedRow[groupId + "Id"] = newValue;
                                        if (newValue != "")
                                        {
                                            // Name and Alias of the chosen sub group; row 0 is
                                            // read without a row count check.
                                            query = "Select Name,Alias from subgroupmaster where id='" + EscapeSql(newValue) + "'";
                                            dsSubGroup = GetId.FillCombo(connectionString, "", query);
                                            if (dtPosted.Columns.Contains(groupId))
                                            {
                                                postedRow[groupId] = dsSubGroup.Tables[0].Rows[0]["Name"].ToString();
                                            }
                                            if (dtPosted.Columns.Contains(groupId + "Alias"))
                                            {
                                                postedRow[groupId + "Alias"] = dsSubGroup.Tables[0].Rows[0]["Alias"].ToString();
                                            }
                                            // Item size takes its order from SIZESEQUENCE. For
                                            // sequence 7 and idLength 2, '00000'+'7' is 000007,
                                            // REPLICATE repeats it three times, RIGHT keeps the
                                            // last 2 characters 07, and the result is {07}
                                            // followed by the alias or name.
                                            if (groupId.ToUpper() == "ITEMSIZE")
                                            {
                                                if (dtPosted.Columns.Contains("SIZESEQUENCE"))
                                                {
                                                    query = "SELECT A.SEQUENCE FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + EscapeSql(newValue) + "'";
                                                    sequenceValue = GetId.ReturnScaler(connectionString, query);
                                                    postedRow["SIZESEQUENCE"] = sequenceValue;
                                                }
                                                if (dtPosted.Columns.Contains(groupId.ToUpper() + "ALIASSEQUENCE"))
                                                {
                                                    query = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + idLength + ") + '}' + '" + EscapeSql(dsSubGroup.Tables[0].Rows[0]["Alias"].ToString()) + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + EscapeSql(newValue) + "'";
                                                    sequenceValue = GetId.ReturnScaler(connectionString, query);
                                                    postedRow[groupId.ToUpper() + "ALIASSEQUENCE"] = sequenceValue;
                                                }
                                                if (dtPosted.Columns.Contains(groupId.ToUpper() + "SEQUENCE"))
                                                {
                                                    query = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + idLength + ") + '}' + '" + EscapeSql(dsSubGroup.Tables[0].Rows[0]["Name"].ToString()) + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + EscapeSql(newValue) + "'";
                                                    sequenceValue = GetId.ReturnScaler(connectionString, query);
                                                    postedRow[groupId.ToUpper() + "SEQUENCE"] = sequenceValue;
                                                }
                                            }
                                            else
                                            {
                                                // Other groups reuse the sequence text already
                                                // stored in the posted table for the same sub group
                                                // ID. Only when none exists is one built from
                                                // displayOrder, so displayOrder 15 with idLength 2
                                                // gives {15} followed by the alias.
                                                if (dtPosted.Columns.Contains(groupId.ToUpper() + "ALIASSEQUENCE"))
                                                {
                                                    query = "SELECT  TOP 1 " + groupId.ToUpper() + "ALIASSEQUENCE FROM " + postedTable + " WHERE " + groupId.ToUpper() + "ID = '" + EscapeSql(newValue) + "'";
                                                    sequenceValue = GetId.ReturnScaler(connectionString, query);
                                                    if (sequenceValue == "")
                                                    {
                                                        query = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + displayOrder + " AS VARCHAR),3)," + idLength + ") + '}' + '" + EscapeSql(dsSubGroup.Tables[0].Rows[0]["Alias"].ToString()) + "'";
                                                        sequenceValue = GetId.ReturnScaler(connectionString, query);
                                                    }
                                                    postedRow[groupId.ToUpper() + "ALIASSEQUENCE"] = sequenceValue;
                                                }
                                                if (dtPosted.Columns.Contains(groupId.ToUpper() + "SEQUENCE"))
                                                {
                                                    query = "SELECT  TOP 1 " + groupId.ToUpper() + "SEQUENCE FROM " + postedTable + " WHERE " + groupId.ToUpper() + "ID = '" + EscapeSql(newValue) + "'";
                                                    sequenceValue = GetId.ReturnScaler(connectionString, query);
                                                    if (sequenceValue == "")
                                                    {
                                                        query = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + displayOrder + " AS VARCHAR),3)," + idLength + ") + '}' + '" + EscapeSql(dsSubGroup.Tables[0].Rows[0]["Name"].ToString()) + "'";
                                                        sequenceValue = GetId.ReturnScaler(connectionString, query);
                                                    }
                                                    postedRow[groupId.ToUpper() + "SEQUENCE"] = sequenceValue;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (tableName.ToUpper().Contains("BRANCHDIVISIONITEM"))
                        {
                            // Every division row fills the posted division columns from
                            // SubGroupMaster whether or not it changed; a change row is added only
                            // when the division value differs from the old one.
                            foreach (DataRow divisionRow in tableRows)
                            {
                                string divisionQuery = "Select * from SubGroupMaster where groupID = 'DIVISION'  and id='" + EscapeSql((string)divisionRow["NewValue"]) + "' order by Name";
                                DataSet dsDivision = GetId.FillCombo(connectionString, "", divisionQuery);
                                for (int divisionIndex = 0; divisionIndex < dsDivision.Tables[0].Rows.Count; divisionIndex++)
                                {
                                    if (dtPosted.Columns.Contains("DIVISIONID"))
                                    {
                                        postedRow["DivisionId"] = (string)divisionRow["NewValue"];
                                    }
                                    if (dtPosted.Columns.Contains("DIVISION"))
                                    {
                                        postedRow["DIVISION"] = (string)dsDivision.Tables[0].Rows[divisionIndex]["Name"];
                                    }
                                    if (dtPosted.Columns.Contains("DIVISIONALIAS"))
                                    {
                                        postedRow["DIVISIONALIAS"] = (string)dsDivision.Tables[0].Rows[divisionIndex]["Alias"];
                                    }
                                }
                                string divisionColumn = divisionRow["ColumnName"].ToString();
                                if (divisionRow["OldValue"].ToString().Trim() != (string)divisionRow["NewValue"])
                                {
                                    DataRow changeRow = dtChanges.NewRow();
                                    changeRow[divisionColumn] = (string)divisionRow["NewValue"];
                                    // BranchId is the first default BRANCH sub group by Name, so
                                    // the division is always stored against that one branch.
                                    string branchQuery = "Select id from SubGroupMaster where groupID = 'BRANCH' and IsDefault=1 order by Name";
                                    changeRow["BranchId"] = GetId.ReturnScaler(connectionString, branchQuery);
                                    changeRow["DivisionId"] = (string)divisionRow["NewValue"];
                                    changeRow["ItemId"] = itemId;
                                    dtChanges.Rows.Add(changeRow);
                                }
                            }
                        }
                        else if (tableName.ToUpper().Contains("ITEMBPC"))
                        {
                            // bpcLevel counts only changed rows other than txtBPCase, so the
                            // posted column follows the order of changes: if level 2 is unchanged
                            // and level 3 changed, level 3 goes to BPC1.
                            int bpcLevel = 1;
                            foreach (DataRow bpcRow in tableRows)
                            {
                                columnName = bpcRow["ColumnName"].ToString();
                                if (bpcRow["OldValue"].ToString().Trim() != bpcRow["NewValue"].ToString().Trim())
                                {
                                    DataRow changeRow = dtChanges.NewRow();
                                    changeRow[columnName] = bpcRow["NewValue"].ToString();
                                    if (bpcRow["ControlName"].ToString() == "txtBPCase")
                                    {
                                        changeRow["LevelId"] = "1";
                                        if (dtPosted.Columns.Contains("BPC"))
                                        {
                                            postedRow["BPC"] = bpcRow["NewValue"].ToString();
                                        }
                                    }
                                    else
                                    {
                                        // LevelId is the last character of the control name:
                                        // txtBPC_Level3 gives 3, and only one character is ever
                                        // taken.
                                        changeRow["LevelId"] = bpcRow["ControlName"].ToString().Substring(bpcRow["ControlName"].ToString().Length - 1);
                                        if (dtPosted.Columns.Contains("BPC" + bpcLevel.ToString()))
                                        {
                                            postedRow["BPC" + bpcLevel.ToString()] = bpcRow["NewValue"].ToString();
                                        }
                                        bpcLevel++;
                                    }
                                    changeRow["ItemId"] = itemId;
                                    dtChanges.Rows.Add(changeRow);
                                }
                            }
                        }
                        else
                        {
                            DataRow changeRow = dtChanges.NewRow();
                            // ITEMMASTER always receives the next DisplayOrder, in update mode as
                            // well as add mode, because the SQL builder writes every non-empty
                            // column.
                            if (tableName.ToUpper().Trim() == "ITEMMASTER")
                            {
                                changeRow["DisplayOrder"] = Convert.ToString(displayOrder);
                            }
                            // The ID, Name, HierarchyID, Alias, ReportingUOMID and CompanyId
                            // columns are written on every save; any other column is set only when
                            // its trimmed value changed, and an unset column stays empty and is
                            // skipped when the SQL is built.
                            foreach (DataRow masterRow in tableRows)
                            {
                                columnName = masterRow["ColumnName"].ToString();
                                // ID on ITEMMASTER and any ITEMID column take the computed item
                                // ID; the posted row gets it as ITEMID.
                                if ((tableName.ToUpper() == "ITEMMASTER" && columnName.ToUpper() == "ID") || columnName.ToUpper() == "ITEMID")
                                {
                                    changeRow[columnName] = itemId;
                                    if (dtPosted.Columns.Contains("ITEMID"))
                                    {
                                        postedRow["ITEMID"] = itemId;
                                    }
                                }
                                else if (tableName.ToUpper() == "ITEMMASTER" && columnName.ToUpper() == "NAME")
                                {
                                    // The name also fills the posted Item column and an
                                    // ITEMSEQUENCE of the form {displayOrder}name.
                                    value = masterRow["NewValue"].ToString();
                                    changeRow[columnName] = value;
                                    if (dtPosted.Columns.Contains("Item"))
                                    {
                                        postedRow["Item"] = value;
                                    }
                                    if (dtPosted.Columns.Contains("ITEMSEQUENCE"))
                                    {
                                        query = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + displayOrder + " AS VARCHAR),3)," + idLength + ") + '}' + '" + EscapeSql(value) + "'";
                                        sequenceValue = GetId.ReturnScaler(connectionString, query);
                                        postedRow["ITEMSEQUENCE"] = sequenceValue;
                                    }
                                }
                                else if (tableName.ToUpper() == "ITEMMASTER" && columnName.ToUpper() == "HIERARCHYID")
                                {
                                    value = masterRow["NewValue"].ToString();
                                    changeRow[columnName] = value;
                                    if (dtPosted.Columns.Contains(columnName))
                                    {
                                        postedRow[columnName] = value;
                                    }
                                    if (value != "")
                                    {
                                        // fnGetProductParent lists the ancestors of the hierarchy
                                        // node; joined with the level names, each result row gives
                                        // code, name, short name and level name in that column
                                        // order. The level name picks the posted columns, so a
                                        // level Category fills CategoryId, Category and
                                        // CategoryAlias.
                                        query = "select usercode,username,shortname,levelname from (select usercode,username,shortname from fnGetProductParent('" + EscapeSql(value) + "')) as A,(select levelname,childid,ProductHierarchy.LevelId from ProductLevelSequence,ProductHierarchy where ProductLevelSequence.LevelId = ProductHierarchy.LevelId) as B where A.USERCODE = b.ChildId";
                                        DataSet dsHierarchy = GetId.FillCombo(connectionString, "", query);
                                        for (int levelIndex = 0; levelIndex < dsHierarchy.Tables[0].Rows.Count; levelIndex++)
                                        {
                                            groupId = dsHierarchy.Tables[0].Rows[levelIndex][3].ToString();
                                            if (dtPosted.Columns.Contains(groupId + "Id"))
                                            {
                                                postedRow[groupId + "Id"] = dsHierarchy.Tables[0].Rows[levelIndex][0].ToString();
                                            }
                                            if (dtPosted.Columns.Contains(groupId))
                                            {
                                                postedRow[groupId] = dsHierarchy.Tables[0].Rows[levelIndex][1].ToString();
                                            }
                                            if (dtPosted.Columns.Contains(groupId + "Alias"))
                                            {
                                                postedRow[groupId + "Alias"] = dsHierarchy.Tables[0].Rows[levelIndex][2].ToString();
                                            }
                                        }
                                        groupId = "";
                                    }
                                }
                                else if (tableName.ToUpper() == "ITEMMASTER" && columnName.ToUpper() == "ALIAS")
                                {
                                    // The alias also fills the posted ItemAlias column and an
                                    // ITEMALIASSEQUENCE of the form {displayOrder}alias.
                                    value = masterRow["NewValue"].ToString();
                                    changeRow[columnName] = value;
                                    if (dtPosted.Columns.Contains("ItemAlias"))
                                    {
                                        postedRow["ItemAlias"] = value;
                                    }
                                    if (dtPosted.Columns.Contains("ITEMALIASSEQUENCE"))
                                    {
                                        query = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + displayOrder + " AS VARCHAR),3)," + idLength + ") + '}' + '" + EscapeSql(value) + "'";
                                        sequenceValue = GetId.ReturnScaler(connectionString, query);
                                        postedRow["ITEMALIASSEQUENCE"] = sequenceValue;
                                    }
                                }
                                else if (tableName.ToUpper() == "ITEMMASTER" && columnName.ToUpper() == "REPORTINGUOMID")
                                {
                                    value = masterRow["NewValue"].ToString();
                                    changeRow[columnName] = value;
                                    if (dtPosted.Columns.Contains(columnName))
                                    {
                                        postedRow[columnName] = value;
                                    }
                                    if (dtPosted.Columns.Contains("REPORTINGUOM"))
                                    {
                                        // The posted REPORTINGUOM column holds the description of
                                        // the chosen unit.
                                        query = "select UOMDescription from uommaster where id='" + EscapeSql(value) + "'";
                                        uomDescription = GetId.ReturnScaler(connectionString, query);
                                        postedRow["REPORTINGUOM"] = uomDescription;
                                    }
                                }
                                else if (tableName.ToUpper() == "ITEMMASTER" && columnName.ToUpper() == "COMPANYID")
                                {
                                    value = masterRow["NewValue"].ToString();
                                    changeRow[columnName] = value;
                                    if (dtPosted.Columns.Contains(columnName))
                                    {
                                        postedRow[columnName] = value;
                                    }
                                    if (dtPosted.Columns.Contains("COMPANY"))
                                    {
                                        // The posted COMPANY column holds the company name for the
                                        // chosen ID.
                                        query = "select Name from CompanyMaster where id='" + EscapeSql(value) + "'";
                                        companyName = GetId.ReturnScaler(connectionString, query);
                                        postedRow["COMPANY"] = companyName;
                                    }
                                }
                                else if (masterRow["OldValue"].ToString().Trim() != masterRow["NewValue"].ToString().Trim())
                                {
                                    changeRow[columnName] = masterRow["NewValue"].ToString();
                                    if (dtPosted.Columns.Contains(columnName))
                                    {
                                        postedRow[columnName] = masterRow["NewValue"].ToString();
                                    }
                                }
                            }
                            dtChanges.Rows.Add(changeRow);
                        }
                    }
                    // Tables are added even when they hold no change rows; such tables produce no
                    // SQL in the write loop.
                    dsChanges.Tables.Add(dtChanges);
                }
                dtPosted.Rows.Add(postedRow);

                // Base-unit rows of UOMMaster, those with no formula, decide how many ITEMBPC
                // levels exist.
                DataSet dsUOM = GetId.FillCombo(connectionString, "", "select * from UOMMaster where formula is null order by id");
                // When no ITEMBPC rows came from the tracker, one row per level is made: level 1
                // takes BottlePerCase from the ITEMMASTER change row and the other levels take 1,
                // so four UOM rows give levels 1 to 3. That BottlePerCase cell holds a value only
                // if it changed in this save.
                if (!dsChanges.Tables.Contains("ITEMBPC"))
                {
                    query = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'ITEMBPC'";
                    DataSet dsBpcColumns = GetId.FillCombo(connectionString, "", query);
                    DataTable dtBpc = new DataTable();
                    dtBpc.TableName = "ITEMBPC";
                    for (int columnIndex = 0; columnIndex < dsBpcColumns.Tables[0].Rows.Count; columnIndex++)
                    {
                        dtBpc.Columns.Add(dsBpcColumns.Tables[0].Rows[columnIndex]["COLUMN_NAME"].ToString());
                    }
                    for (int level = 1; level < dsUOM.Tables[0].Rows.Count; level++)
                    {
                        DataRow bpcRow = dtBpc.NewRow();
                        bpcRow["LevelId"] = level.ToString();
                        bpcRow["ItemId"] = itemId;
                        if (level == 1)
                        {
                            bpcRow["BPC"] = dsChanges.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                            if (dtPosted.Columns.Contains("BPC"))
                            {
                                dtPosted.Rows[0]["BPC"] = dsChanges.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                            }
                        }
                        else
                        {
                            bpcRow["BPC"] = "1";
                            if (dtPosted.Columns.Contains("BPC" + (level - 1).ToString()))
                            {
                                dtPosted.Rows[0]["BPC" + (level - 1).ToString()] = dsChanges.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                            }
                        }
                        dtBpc.Rows.Add(bpcRow);
                    }
                    dsChanges.Tables.Add(dtBpc);
                }

                // The connection is closed and reopened so the transaction starts on a fresh
                // session; every write until the commit uses it at ReadUncommitted isolation.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                connection.Open();
                transaction = connection.BeginTransaction(IsolationLevel.ReadUncommitted);
                command.Connection = connection;
                command.Transaction = transaction;

                string userStamp;
                // For each change row three lists are built together: insert columns and values,
                // an update SET list and a log text. The posted-table lists are accumulated across
                // all rows and used again after the commit.
                for (int tableIndex = 0; tableIndex < dsChanges.Tables.Count; tableIndex++)
                {
                    DataTable table = dsChanges.Tables[tableIndex];
                    for (int rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
                    {
                        insertColumns = string.Empty;
                        insertValues = string.Empty;
                        updateValues = string.Empty;
                        logValues = "";
                        query = string.Empty;
                        for (int columnIndex = 0; columnIndex < table.Columns.Count; columnIndex++)
                        {
                            string colName = table.Columns[columnIndex].ColumnName;
                            string colUpper = colName.ToUpper();
                            // userStamp is <session id>|<user id> for the audit columns of the
                            // item tables; the posted table receives only the user ID.
                            userStamp = Session.SessionID + "|" + (string)Session["UserId"];
                            if ((table.TableName.ToUpper() == "ITEMMASTER" && colUpper == "ID") || colUpper == "ITEMID")
                            {
                                insertColumns = insertColumns + colName + ",";
                                insertValues = insertValues + "'" + EscapeSql(itemId) + "',";
                                // The Contains test keeps a posted column from being added twice
                                // when several change tables carry it.
                                if (colUpper != "ID" && dtPosted.Columns.Contains(colName) && !postedColumns.Contains(colName))
                                {
                                    postedColumns = postedColumns + colName + ",";
                                    postedValues = postedValues + "'" + EscapeSql(itemId) + "',";
                                }
                            }
                            else if (colUpper == "ALIAS")
                            {
                                // Alias is written even when blank, so clearing it is saved, and
                                // it fills the posted ItemAlias column.
                                value = table.Rows[rowIndex][columnIndex].ToString();
                                insertColumns = insertColumns + colName + ",";
                                insertValues = insertValues + "'" + EscapeSql(value) + "',";
                                logValues = logValues + colName + " : " + value + ",";
                                updateValues = updateValues + colName + " = '" + EscapeSql(value) + "',";
                                if (dtPosted.Columns.Contains("Item" + colName) && !postedColumns.Contains("Item" + colName))
                                {
                                    postedColumns = postedColumns + "Item" + colName + ",";
                                    postedValues = postedValues + "'" + EscapeSql(value) + "',";
                                    postedUpdate = postedUpdate + "Item" + colName + " = '" + EscapeSql(value) + "',";
                                }
                            }
                            else if (colUpper == "LASTEDITDATE")
                            {
                                // LastEditDate uses the database server time for both insert and
                                // update.
                                insertColumns = insertColumns + colName + ",";
                                insertValues += "getdate(),";
                                updateValues = updateValues + colName + " = getdate(),";
                                if (dtPosted.Columns.Contains(colName) && !postedColumns.Contains(colName))
                                {
                                    postedColumns = postedColumns + colName + ",";
                                    postedValues += "getdate(),";
                                    postedUpdate = postedUpdate + colName + " = getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && colUpper == "EDITEDBY")
                            {
                                // EditedBy is written only in update mode, CreatedBy and
                                // CreatedDate only in add mode.
                                insertColumns = insertColumns + colName + ",";
                                insertValues = insertValues + "'" + EscapeSql(userStamp) + "',";
                                updateValues = updateValues + colName + " = '" + EscapeSql(userStamp) + "',";
                                if (dtPosted.Columns.Contains(colName) && !postedColumns.Contains(colName))
                                {
                                    postedColumns = postedColumns + colName + ",";
                                    postedValues = postedValues + "'" + EscapeSql((string)Session["UserId"]) + "',";
                                    postedUpdate = postedUpdate + colName + " = '" + EscapeSql((string)Session["UserId"]) + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && colUpper == "CREATEDBY")
                            {
                                insertColumns = insertColumns + colName + ",";
                                insertValues = insertValues + "'" + EscapeSql(userStamp) + "',";
                                if (dtPosted.Columns.Contains(colName) && !postedColumns.Contains(colName))
                                {
                                    postedColumns = postedColumns + colName + ",";
                                    postedValues = postedValues + "'" + EscapeSql((string)Session["UserId"]) + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && colUpper == "CREATEDDATE")
                            {
                                insertColumns = insertColumns + colName + ",";
                                insertValues += "getdate(),";
                                if (dtPosted.Columns.Contains(colName) && !postedColumns.Contains(colName))
                                {
                                    postedColumns = postedColumns + colName + ",";
                                    postedValues += "getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && colUpper == "DELETEDBY")
                            {
                                // DeletedBy, DeletedDate and a DeleteFlag of 1 go only into the
                                // insert lists in update mode, so they take effect only when an
                                // update falls back to inserting a missing detail, BPC or division
                                // row.
                                insertColumns = insertColumns + colName + ",";
                                insertValues = insertValues + "'" + EscapeSql(userStamp) + "',";
                                if (dtPosted.Columns.Contains(colName) && !postedColumns.Contains(colName))
                                {
                                    postedColumns = postedColumns + colName + ",";
                                    postedValues = postedValues + "'" + EscapeSql((string)Session["UserId"]) + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && colUpper == "DELETEDDATE")
                            {
                                insertColumns = insertColumns + colName + ",";
                                insertValues += "getdate(),";
                                if (dtPosted.Columns.Contains(colName) && !postedColumns.Contains(colName))
                                {
                                    postedColumns = postedColumns + colName + ",";
                                    postedValues += "getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && colUpper == "DELETEFLAG")
                            {
                                insertColumns = insertColumns + colName + ",";
                                insertValues += "'1',";
                                if (dtPosted.Columns.Contains(colName) && !postedColumns.Contains(colName))
                                {
                                    postedColumns = postedColumns + colName + ",";
                                    postedValues += "'1',";
                                }
                            }
                            else if (table.TableName.ToUpper() == "ITEMBPC")
                            {
                                // Every ITEMBPC column is written, blank or not.
                                query = string.Empty;
                                string cellValue = table.Rows[rowIndex][columnIndex].ToString();
                                insertColumns = insertColumns + colName + ",";
                                insertValues = insertValues + "'" + EscapeSql(cellValue) + "',";
                                logValues = logValues + colName + " : " + cellValue + ",";
                                updateValues = updateValues + colName + " = '" + EscapeSql(cellValue) + "',";
                            }
                            else if (table.Rows[rowIndex][columnIndex].ToString() != "")
                            {
                                // Non-empty values go into the insert, update and log lists.
                                value = table.Rows[rowIndex][columnIndex].ToString();
                                insertColumns = insertColumns + colName + ",";
                                insertValues = insertValues + "'" + EscapeSql(value) + "',";
                                logValues = logValues + colName + " : " + value + ",";
                                updateValues = updateValues + colName + " = '" + EscapeSql(value) + "',";
                            }
                            else
                            {
                                // A blank value is written only when the column is named in the
                                // MasterColumnWithBlankValue setting. The list is wrapped in
                                // commas so whole names match: MRP,PTS becomes ,MRP,PTS, and ,PTS,
                                // matches while ,PT, does not. Blank columns go into the insert
                                // lists only, and the setting is read once per blank cell.
                                query = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                string blankColumns = GetId.ReturnScaler(connectionString, query);
                                blankColumns = blankColumns.ToUpper();
                                if (!blankColumns.StartsWith(","))
                                {
                                    blankColumns = "," + blankColumns;
                                }
                                if (!blankColumns.EndsWith(","))
                                {
                                    blankColumns += ",";
                                }
                                if (blankColumns.Contains("," + colUpper + ","))
                                {
                                    value = table.Rows[rowIndex][columnIndex].ToString();
                                    insertColumns = insertColumns + colName + ",";
                                    insertValues = insertValues + "'" + EscapeSql(value) + "',";
                                    logValues = logValues + colName + " : " + value + ",";
                                }
                            }
                        }
                        // Strips the trailing comma each list builder leaves behind.
                        if (insertColumns.Length > 0)
                        {
                            insertColumns = insertColumns.Substring(0, insertColumns.Length - 1);
                        }
                        if (insertValues.Length > 0)
                        {
                            insertValues = insertValues.Substring(0, insertValues.Length - 1);
                        }
                        if (updateValues.Length > 0)
                        {
                            updateValues = updateValues.Substring(0, updateValues.Length - 1);
                        }
                        if (logValues.Length > 0)
                        {
                            logValues = logValues.Substring(0, logValues.Length - 1);
                        }

                        query = string.Empty;
                        string tableUpper = table.TableName.ToUpper();
                        // Update mode: detail and BPC rows are counted by item plus GroupId or
                        // LevelId and inserted when absent, otherwise updated; the division row is
                        // counted by item only and updated by BranchId; every other table is
                        // updated by Id.
                        if (Request.QueryString["Id"] != "")
                        {
                            if (tableUpper.Contains("DETAILS") || tableUpper == "ITEMBPC")
                            {
                                recordCount = "";
                                if (tableUpper.Contains("DETAILS"))
                                {
                                    query = "select count(*) from " + table.TableName + " where Itemid = ? and groupid = '" + EscapeSql(table.Rows[rowIndex]["GroupId"].ToString()) + "'";
                                    command = new OdbcCommand(query, connection, transaction);
                                    command.Parameters.Add(new OdbcParameter("Itemid", OdbcType.VarChar)).Value = Request.QueryString["Id"].ToString();
                                    command.CommandTimeout = 0;
                                    scalar = command.ExecuteScalar();
                                    if (scalar != null && scalar != DBNull.Value)
                                    {
                                        recordCount = scalar.ToString();
                                    }
                                }
                                else if (tableUpper.Contains("ITEMBPC"))
                                {
                                    query = "select count(*) from " + table.TableName + " where Itemid = ? and LevelId = '" + EscapeSql(table.Rows[rowIndex]["LevelId"].ToString()) + "'";
                                    command = new OdbcCommand(query, connection, transaction);
                                    command.Parameters.Add(new OdbcParameter("Itemid", OdbcType.VarChar)).Value = Request.QueryString["Id"].ToString();
                                    command.CommandTimeout = 0;
                                    scalar = command.ExecuteScalar();
                                    if (scalar != null && scalar != DBNull.Value)
                                    {
                                        recordCount = scalar.ToString();
                                    }
                                }
                                query = string.Empty;
                                // A count of 0 means the row does not exist yet, so the insert
                                // lists are used instead of the update list.
                                if (recordCount == "0")
                                {
                                    if (insertColumns != "")
                                    {
                                        query = "Insert into " + table.TableName + " (" + insertColumns + ") Values(" + insertValues + ") ";
                                        command = new OdbcCommand(query, connection, transaction);
                                    }
                                }
                                else if (updateValues != "")
                                {
                                    if (tableUpper == "ITEMBPC")
                                    {
                                        query = "Update " + table.TableName + " set " + updateValues + " where ItemId='" + EscapeSql(Request.QueryString["Id"].ToString()) + "' and levelid = '" + EscapeSql(table.Rows[rowIndex]["LevelId"].ToString()) + "'";
                                    }
                                    else
                                    {
                                        query = "Update " + table.TableName + " set " + updateValues + " where ItemId='" + EscapeSql(Request.QueryString["Id"].ToString()) + "' and groupid = '" + EscapeSql(table.Rows[rowIndex]["GroupId"].ToString()) + "'";
                                    }
                                    command = new OdbcCommand(query, connection, transaction);
                                }
                            }
                            else if (tableUpper == "BRANCHDIVISIONITEM")
                            {
                                query = "select count(*) from " + table.TableName + " where Itemid = ? ";
                                command = new OdbcCommand(query, connection, transaction);
                                command.Parameters.Add(new OdbcParameter("Itemid", OdbcType.VarChar)).Value = Request.QueryString["Id"].ToString();
                                command.CommandTimeout = 0;
                                scalar = command.ExecuteScalar();
                                if (scalar != null && scalar != DBNull.Value)
                                {
                                    recordCount = scalar.ToString();
                                }
                                if (recordCount == "0")
                                {
                                    if (insertColumns != "")
                                    {
                                        query = "Insert into " + table.TableName + " (" + insertColumns + ") Values(" + insertValues + ") ";
                                        command = new OdbcCommand(query, connection, transaction);
                                    }
                                }
                                else if (updateValues != "")
                                {
                                    query = "Update " + table.TableName + " set " + updateValues + " where ItemId='" + EscapeSql(Request.QueryString["Id"]) + "' and BranchId='" + EscapeSql((string)table.Rows[rowIndex]["BranchId"]) + "'";
                                    command = new OdbcCommand(query, connection, transaction);
                                }
                            }
                            else if (updateValues != "")
                            {
                                // Other tables, ITEMMASTER among them, are updated by their Id
                                // matched against the query string ID.
                                query = "Update " + table.TableName + " set " + updateValues + " where Id= ?";
                                command = new OdbcCommand(query, connection, transaction);
                                command.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["Id"].ToString();
                            }
                        }
                        else if (insertColumns != "")
                        {
                            query = "Insert into " + table.TableName + " (" + insertColumns + ") Values(" + insertValues + ") ";
                            command = new OdbcCommand(query, connection, transaction);
                        }

                        // After each statement a change text is written to auditlog inside the
                        // same transaction; the text begins with Insert for updates as well.
                        if (query != "")
                        {
                            command.CommandTimeout = 0;
                            command.ExecuteNonQuery();
                            if (logValues != "")
                            {
                                logValues = "Insert " + table.TableName + " through ItemDetails page with values," + logValues;
                                query = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?, ?, ?,convert(varchar,getdate(),120))";
                                command = new OdbcCommand(query, connection, transaction);
                                command.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                                command.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                                command.Parameters.Add(new OdbcParameter("LogOfChanges", OdbcType.VarChar)).Value = logValues;
                                command.ExecuteNonQuery();
                            }
                            query = string.Empty;
                        }
                    }
                }

                // The MDM link table is optional. When it exists, a row is inserted if none has
                // this MDMID, otherwise the item's row is set to this MDMID; MDMID is empty when
                // the query string had none.
                query = "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES  WHERE TABLE_NAME = 'SelsalixItemMDMIntegration'";
                string integrationTableCount = GetId.ReturnScaler(connectionString, query);
                if (Convert.ToInt32(integrationTableCount) > 0)
                {
                    query = "select count(*) from SelsalixItemMDMIntegration where MDMID = ?";
                    command = new OdbcCommand(query, connection, transaction);
                    command.Parameters.Add(new OdbcParameter("MDMId", OdbcType.VarChar)).Value = MDMID;
                    command.CommandTimeout = 0;
                    scalar = command.ExecuteScalar();
                    if (scalar != null && scalar != DBNull.Value)
                    {
                        recordCount = scalar.ToString();
                    }
                    query = string.Empty;
                    if (recordCount == "0")
                    {
                        query = "Insert into SelsalixItemMDMIntegration(ItemId,MDMId) values (?,?)";
                        command = new OdbcCommand(query, connection, transaction);
                        command.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = itemId;
                        command.Parameters.Add(new OdbcParameter("MDMId", OdbcType.VarChar)).Value = MDMID;
                    }
                    else
                    {
                        query = "Update SelsalixItemMDMIntegration set MDMID = ? where ItemId = ?";
                        command = new OdbcCommand(query, connection, transaction);
                        command.Parameters.Add(new OdbcParameter("MDMId", OdbcType.VarChar)).Value = MDMID;
                        command.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = itemId;
                    }
                    if (query != "")
                    {
                        command.CommandTimeout = 0;
                        command.ExecuteNonQuery();
                    }
                }

                // Update mode: the procedure receives the item ID and the old and new volume and
                // BPC, bound by position. Old values come from Session OldVolume and OldBPC, set
                // only when the loaded values were not NULL; a missing one makes ToString throw
                // and the catch rolls back.
                if (Request.QueryString["Id"] != "")
                {
                    string oldBpc = HttpContext.Current.Session["OldBPC"].ToString();
                    string oldVolume = HttpContext.Current.Session["OldVolume"].ToString();
                    OdbcCommand transactionUpdateCommand = new OdbcCommand();
                    transactionUpdateCommand.Connection = connection;
                    transactionUpdateCommand.Transaction = transaction;
                    transactionUpdateCommand.CommandText = "exec prUpdateTransactionForItemBPCAndVolumnChange @ItemID=?, @OldVolume=?, @Volume=?, @OldBPC=?, @BPC=? ";
                    transactionUpdateCommand.Parameters.Add("?", OdbcType.VarChar).Value = itemId;
                    transactionUpdateCommand.Parameters.Add("?", OdbcType.Numeric).Value = oldVolume;
                    transactionUpdateCommand.Parameters.Add("?", OdbcType.Numeric).Value = newVolume;
                    transactionUpdateCommand.Parameters.Add("?", OdbcType.Numeric).Value = oldBpc;
                    transactionUpdateCommand.Parameters.Add("?", OdbcType.Numeric).Value = newBpc;
                    DataSet dsTransactionUpdate = GetId.NewFillCombo("", transactionUpdateCommand);
                    // The first result cell must be 1 for a commit; any other value rolls back,
                    // closes the connection and returns false.
                    if (dsTransactionUpdate.Tables[0].Rows[0][0].ToString() == "1")
                    {
                        transaction.Commit();
                    }
                    else if (transaction != null)
                    {
                        transaction.Rollback();
                        connection.Close();
                        ERRLABEL.Text = "Error while updating data,please contact admin.";
                        return false;
                    }
                }
                else
                {
                    // Add mode commits without the procedure.
                    transaction.Commit();
                }
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                // The empty operation type lets SelsalixAuditLogEntry choose Update or Insert from
                // the query string.
                SelsalixAuditLogEntry(dtMasterInfo, itemId, "");

                // Adds the posted columns not already listed, found by looking for name followed
                // by a comma. Non-empty values go to the insert and update lists, blank ones to
                // the insert lists only when the MasterColumnWithBlankValue setting names them.
                query = string.Empty;
                for (int columnIndex = 0; columnIndex < dtPosted.Columns.Count; columnIndex++)
                {
                    string colName = dtPosted.Columns[columnIndex].ColumnName;
                    if (!postedColumns.Contains(colName + ","))
                    {
                        if (dtPosted.Rows[0][columnIndex].ToString() != "")
                        {
                            postedColumns = postedColumns + colName + ",";
                            postedValues = postedValues + "'" + EscapeSql(dtPosted.Rows[0][columnIndex].ToString()) + "',";
                            postedUpdate = postedUpdate + colName + " = '" + EscapeSql(dtPosted.Rows[0][columnIndex].ToString()) + "',";
                        }
                        else
                        {
                            query = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            string blankColumns = GetId.ReturnScaler(connectionString, query);
                            blankColumns = blankColumns.ToUpper();
                            if (!blankColumns.StartsWith(","))
                            {
                                blankColumns = "," + blankColumns;
                            }
                            if (!blankColumns.EndsWith(","))
                            {
                                blankColumns += ",";
                            }
                            if (blankColumns.Contains("," + colName.ToUpper() + ","))
                            {
                                postedColumns = postedColumns + colName + ",";
                                postedValues = postedValues + "'" + EscapeSql(dtPosted.Rows[0][columnIndex].ToString()) + "',";
                            }
                        }
                    }
                }
                if (postedColumns.Length > 0)
                {
                    postedColumns = postedColumns.Substring(0, postedColumns.Length - 1);
                }
                if (postedValues.Length > 0)
                {
                    postedValues = postedValues.Substring(0, postedValues.Length - 1);
                }
                if (postedUpdate.Length > 0)
                {
                    postedUpdate = postedUpdate.Substring(0, postedUpdate.Length - 1);
                }

                // Posted writes run after the commit through ExecuteSQLQuery, outside the
                // transaction. Without a company type change, PItemCompetition or PItem is updated
                // and then the posted table; with a change, the old posted table is updated and
                // its row moved below.
                if (Request.QueryString["Id"] != "")
                {
                    if (postedUpdate != "")
                    {
                        if (connection.State == ConnectionState.Closed)
                        {
                            connection.Open();
                        }
                        string requestItemId = EscapeSql(Request.QueryString["Id"].ToString());
                        if (!companyTypeChanged)
                        {
                            if (postedTable.ToUpper() == "PITEMMASTERCOMPETITION")
                            {
                                query = "Update PItemCompetition set " + postedUpdate + " where ItemId='" + requestItemId + "'";
                                GetId.ExecuteSQLQuery(connectionString, query);
                            }
                            if (postedTable.ToUpper() == "PITEMMASTER")
                            {
                                query = "Update PItem set " + postedUpdate + " where ItemId='" + requestItemId + "'";
                                GetId.ExecuteSQLQuery(connectionString, query);
                            }
                            query = "Update " + postedTable + " set " + postedUpdate + " where ItemId='" + requestItemId + "'";
                        }
                        else
                        {
                            query = "Update " + otherPostedTable + " set " + postedUpdate + " where ItemId='" + requestItemId + "'";
                        }
                    }
                }
                else if (postedColumns != "")
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // Add mode inserts one posted row.
                    query = "Insert into " + postedTable + " (" + postedColumns + ") Values(" + postedValues + ") ";
                }

                if (query != "")
                {
                    // A failed posted write is logged and shown, but the committed item tables
                    // stay as written.
                    bool postedSaved = GetId.ExecuteSQLQuery(connectionString, query);
                    if (!postedSaved)
                    {
                        exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master. strQuery - " + query);
                        ERRLABEL.Text = "Error while updating posted data,please contact admin.";
                    }
                    else if (companyTypeChanged)
                    {
                        // After a company type change the row is copied from the old posted table
                        // into the new one using the PItemMaster columns in ordinal order without
                        // Id, joined by FOR XML PATH into a,b,c, and trimmed of the last comma. A
                        // matching PItem or PItemCompetition row is moved the same way, then the
                        // old rows are deleted.
                        bool recordExists = false;
                        string escapedItemId = EscapeSql(itemId);
                        query = "SELECT SUBSTRING((SELECT COLUMN_NAME + ',' FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'PItemMaster' and COLUMN_NAME <> 'Id' ORDER BY ORDINAL_POSITION FOR XML PATH('')),0,200000)";
                        string copyColumns = GetId.ReturnScaler(connectionString, query);
                        copyColumns = copyColumns.Substring(0, copyColumns.Length - 1);
                        query = "insert into " + postedTable + " select " + copyColumns + " FROM " + otherPostedTable + " WHERE ItemId='" + escapedItemId + "'";
                        GetId.ExecuteSQLQuery(connectionString, query);
                        if (otherPostedTable.ToUpper() == "PITEMMASTER")
                        {
                            query = "Select Count(*) from PITEM where ItemId = '" + escapedItemId + "'";
                            recordExists = GetId.isRecordExists(connectionString, query);
                            if (recordExists)
                            {
                                query = "insert into PItemCompetition select " + copyColumns + " FROM " + otherPostedTable + "  WHERE ItemId='" + escapedItemId + "'";
                                GetId.ExecuteSQLQuery(connectionString, query);
                                query = "DELETE FROM PItem  WHERE ItemId='" + escapedItemId + "'";
                                GetId.ExecuteSQLQuery(connectionString, query);
                            }
                            query = "DELETE FROM " + otherPostedTable + "  WHERE ItemId='" + escapedItemId + "'";
                            GetId.ExecuteSQLQuery(connectionString, query);
                        }
                        if (otherPostedTable.ToUpper() == "PITEMMASTERCOMPETITION")
                        {
                            query = "Select Count(*) from PITEMCOMPETITION where ItemId = '" + escapedItemId + "'";
                            recordExists = GetId.isRecordExists(connectionString, query);
                            if (recordExists)
                            {
                                query = "insert into PItem select " + copyColumns + " FROM " + otherPostedTable + " WHERE ItemId='" + escapedItemId + "'";
                                GetId.ExecuteSQLQuery(connectionString, query);
                                query = "DELETE FROM PItemCompetition WHERE ItemId='" + escapedItemId + "'";
                                GetId.ExecuteSQLQuery(connectionString, query);
                            }
                            query = "DELETE FROM " + otherPostedTable + "  WHERE ItemId='" + escapedItemId + "'";
                            GetId.ExecuteSQLQuery(connectionString, query);
                        }
                        // Update mode then runs prPostTransactions for the item; a failure is
                        // logged and shown.
                        if (Request.QueryString["Id"] != "")
                        {
                            query = "exec prPostTransactions '" + escapedItemId + "'";
                            bool transactionsPosted = GetId.ExecuteSQLQuery(connectionString, query);
                            if (!transactionsPosted)
                            {
                                exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master. Query:" + query);
                                ERRLABEL.Text = "Error while updating posted data,please contact admin.";
                            }
                        }
                    }
                }
            }
            else
            {
                ERRLABEL.Text = "Error while updating data,please contact admin.";
            }
            if (connection.State == ConnectionState.Open)
            {
                connection.Close();
            }
        }
        catch (Exception ex)
        {
            // Logs the exception and the last SQL text, and rolls back when a transaction was
            // begun.
            exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function", ex.ToString());
            exp.WriteToLog("ItemDetails ASPX.CS, UpdateMaster function", query);
            result = false;
            if (transaction != null)
            {
                transaction.Rollback();
            }
            ERRLABEL.Text = "Error while updating data,please contact admin.";
        }
        return result;
    }

    /// <summary>
    /// Writes the old and new values of the master data, grouped by table, to the audit log
    /// </summary>
    private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string oldValues = string.Empty;
        string newValues = string.Empty;
        try
        {
            // Sorting by TableName keeps each table's rows together; a change of table name closes
            // the previous table's segment.
            DataView masterView = MasterData.DefaultView;
            masterView.Sort = "TableName asc";
            DataTable dtSorted = masterView.ToTable();
            string newLog = "";
            string previousTable = "";
            string currentTable = "";
            string oldLog = "";
            oldValues = "";
            newValues = "";
            // Update: old and new values of changed rows, one segment per table that has changes.
            // Brand 5 to 6 and Name A to B give the old text
            // ITEMDETAILS_U_[BRAND:5]<>ITEMMASTER_U_[Name:A].
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (int rowIndex = 0; rowIndex < dtSorted.Rows.Count; rowIndex++)
                    {
                        DataRow row = dtSorted.Rows[rowIndex];
                        currentTable = row["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(previousTable) && previousTable.Trim().ToUpper() != currentTable.Trim().ToUpper())
                        {
                            if (oldValues.Length > 0)
                            {
                                oldValues = oldValues.Substring(0, oldValues.Length - 1);
                                oldLog = oldLog + previousTable + "_U_[" + oldValues + "]<>";
                                oldValues = "";
                            }
                            if (newValues.Length > 0)
                            {
                                newValues = newValues.Substring(0, newValues.Length - 1);
                                newLog = newLog + previousTable + "_U_[" + newValues + "]<>";
                                newValues = "";
                            }
                        }
                        if (row["OldValue"].ToString().Trim() != row["NewValue"].ToString().Trim())
                        {
                            string key = row["GroupId"].ToString().Trim() != "" ? row["GroupId"].ToString().Trim() : row["ColumnName"].ToString().Trim();
                            oldValues = oldValues + key + ":" + row["OldValue"].ToString().Trim() + ";";
                            newValues = newValues + key + ":" + row["NewValue"].ToString().Trim() + ";";
                        }
                        previousTable = currentTable;
                    }
                    if (oldValues.Length > 0)
                    {
                        oldValues = oldValues.Substring(0, oldValues.Length - 1);
                        oldLog = oldLog + previousTable + "_U_[" + oldValues + "]";
                    }
                    else
                    {
                        // When the last table had no change, the trailing <> is cut. When nothing
                        // changed at all the text is empty, Substring throws, and the catch logs
                        // it, so no entry is written.
                        oldLog = oldLog.Substring(0, oldLog.Length - 2);
                    }
                    if (newValues.Length > 0)
                    {
                        newValues = newValues.Substring(0, newValues.Length - 1);
                        newLog = newLog + previousTable + "_U_[" + newValues + "]";
                    }
                    else
                    {
                        newLog = newLog.Substring(0, newLog.Length - 2);
                    }
                }
                else
                {
                    // Any other type in update mode, as btnDelete_Click passes Delete, logs old
                    // values in a D segment for every table, empty brackets included. In the
                    // delete request NewValue still holds the empty strings from load, so every
                    // field with a value counts as changed.
                    newValues = "";
                    for (int rowIndex = 0; rowIndex < dtSorted.Rows.Count; rowIndex++)
                    {
                        DataRow row = dtSorted.Rows[rowIndex];
                        currentTable = row["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(previousTable) && previousTable.Trim().ToUpper() != currentTable.Trim().ToUpper())
                        {
                            if (oldValues.Length > 0)
                            {
                                oldValues = oldValues.Substring(0, oldValues.Length - 1);
                            }
                            oldLog = oldLog + previousTable + "_D_[" + oldValues + "]<>";
                            oldValues = "";
                        }
                        if (row["OldValue"].ToString().Trim() != row["NewValue"].ToString().Trim())
                        {
                            string key = row["GroupId"].ToString().Trim() != "" ? row["GroupId"].ToString().Trim() : row["ColumnName"].ToString().Trim();
                            oldValues = oldValues + key + ":" + row["OldValue"].ToString().Trim() + ";";
                        }
                        previousTable = currentTable;
                    }
                    if (oldValues.Length > 0)
                    {
                        oldValues = oldValues.Substring(0, oldValues.Length - 1);
                    }
                    oldLog = oldLog + previousTable + "_D_[" + oldValues + "]";
                }
            }
            else
            {
                strOperationType = "Insert";
                oldValues = "";
                for (int rowIndex = 0; rowIndex < dtSorted.Rows.Count; rowIndex++)
                {
                    DataRow row = dtSorted.Rows[rowIndex];
                    currentTable = row["TableName"].ToString().Trim();
                    if (!string.IsNullOrEmpty(previousTable) && previousTable.Trim().ToUpper() != currentTable.Trim().ToUpper())
                    {
                        if (newValues.Length > 0)
                        {
                            newValues = newValues.Substring(0, newValues.Length - 1);
                        }
                        newLog = newLog + previousTable + "_I_[" + newValues + "]<>";
                        newValues = "";
                    }
                    if (row["OldValue"].ToString().Trim() != row["NewValue"].ToString().Trim())
                    {
                        string key = row["GroupId"].ToString().Trim() != "" ? row["GroupId"].ToString().Trim() : row["ColumnName"].ToString().Trim();
                        newValues = newValues + key + ":" + row["NewValue"].ToString().Trim() + ";";
                    }
                    previousTable = currentTable;
                }
                if (newValues.Length > 0)
                {
                    newValues = newValues.Substring(0, newValues.Length - 1);
                }
                newLog = newLog + previousTable + "_I_[" + newValues + "]";
            }
            // The entry is written only when at least one of the texts is non-empty.
            if (!string.IsNullOrEmpty(oldLog) || !string.IsNullOrEmpty(newLog))
            {
                WriteToSelsalixAuditLog("", MasterId, oldLog, newLog, strOperationType);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, SelsalixAuditLogEntry function", ex.ToString());
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// Runs the Redirect method of the ucId user control during that control's Init.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    /// <summary>
    /// Handlers are attached before base.OnInit so the Load handler is registered before the Load
    /// event fires.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Attaches the list, button and Load handlers used by this page.
    /// </summary>
    private void InitializeComponent()
    {
        ddlBrand.SelectedIndexChanged += new EventHandler(ddlBrand_SelectedIndexChanged);
        btnAddBrand.Click += new EventHandler(btnAddBrand_Click);
        ddlItemType.SelectedIndexChanged += new EventHandler(ddlItemType_SelectedIndexChanged);
        btnAddItemType.Click += new EventHandler(btnAddItemType_Click);
        ddlFlavour.SelectedIndexChanged += new EventHandler(ddlFlavour_SelectedIndexChanged);
        btnAddFlavor.Click += new EventHandler(btnAddFlavor_Click);
        ddlItemSize.SelectedIndexChanged += new EventHandler(ddlItemSize_SelectedIndexChanged);
        btnAddItemSize.Click += new EventHandler(btnAddItemSize_Click);
        ddlItemClass.SelectedIndexChanged += new EventHandler(ddlItemClass_SelectedIndexChanged);
        btnAddItemClass.Click += new EventHandler(btnAddItemClass_Click);
        ddlItemGroup.SelectedIndexChanged += new EventHandler(ddlItemGroup_SelectedIndexChanged);
        btnAddItemGroup.Click += new EventHandler(btnAddItemGroup_Click);
        btnAddItemSubGroup.Click += new EventHandler(btnAddItemSubGroup_Click);
        ddlDivision.SelectedIndexChanged += new EventHandler(ddlDivision_SelectedIndexChanged);
        btnAddDivision.Click += new EventHandler(btnAddDivision_Click);
        btnUpdate.Click += new EventHandler(btnUpdate_Click);
        btnDelete.Click += new EventHandler(btnDelete_Click);
        btnCancel.Click += new EventHandler(btnCancel_Click);
        btnFormName.Click += new EventHandler(btnFormName_Click);
        this.Load += new EventHandler(Page_Load);
    }

    /// <summary>
    /// Page Load Event - checks the access rights, loads the item and enables the buttons of the role
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Page_Load(object sender, EventArgs e)
    {
        // Order: access check, tracker setup and field loading, role-based button enabling, then
        // no-cache headers.
        string pagePath, accessQuery;
        try
        {
            // The page path with every slash removed is matched against CONTROLMASTER.Url, so
            // /app/ItemDetails.aspx becomes appItemDetails.aspx.
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            pagePath = HttpContext.Current.Request.Url.AbsolutePath;
            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }
            accessQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(accessQuery, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pagePath.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pagePath.Replace("/", "");
            // The user is sent to Menu.aspx only when the page is registered in CONTROLMASTER but
            // the login holds no right on it; an unregistered page stays open to every user.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            exp.WriteToLog("ItemDetails.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any failure in the check sends the user to a login page chosen by the login-mode
            // flag.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("ItemDetails.aspx.cs :Page Load ", ex.ToString());
        }

        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before creating connectionstring";
        if (!string.IsNullOrEmpty(Request.QueryString["MDMID"]))
        {
            MDMID = Convert.ToString(Request.QueryString["MDMID"]);
        }

        try
        {
            aceValue.ContextKey = "";
            // Columns are created on every request; on postback UpdateMaster and btnDelete_Click
            // replace this table with the copy from ViewState.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            // Label texts come from GetId.getLabelName and must be set before fillCombo, which
            // builds its prompts from them.
            lblBrand.Text = GetId.getLabelName("BRAND");
            lblFlavour.Text = GetId.getLabelName("FLAVOUR");
            lblItemClass.Text = GetId.getLabelName("ITEMCLASS");
            lblItemGroup.Text = GetId.getLabelName("ITEMGROUP");
            lblDivision.Text = GetId.getLabelName("DIVISION");
            lblItemSize.Text = GetId.getLabelName("ITEMSIZE");
            lblItemType.Text = GetId.getLabelName("ITEMTYPE");
            lblItemSubGroup.Text = GetId.getLabelName("ITEMSUBGROUP");
            lblBotPCase.Text = GetId.getLabelName("BPC");
            lblMRP.Text = GetId.getLabelName("MRP").ToString().ToUpper();
            Label7.Text = GetId.getLabelName("NETRATE").ToString();
            Label5.Text = GetId.getLabelName("RATE").ToString().ToUpper();
            lblReportingUOM.Text = GetId.getLabelName("UOM");
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(strConn);
            con.Open();

            // QueryString lookups ignore case, so id and Id read the same value. A blank stored
            // hierarchy ID is kept as an empty string.
            if (Request.QueryString["id"] != "")
            {
                strSqlQuery = "select HierarchyID from itemmaster where id= ?";
                OdbcCommand hierarchyCommand = new OdbcCommand(strSqlQuery, con);
                hierarchyCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                object hierarchy = hierarchyCommand.ExecuteScalar();
                if (hierarchy != null && hierarchy != DBNull.Value)
                {
                    strHierarchyId = hierarchy.ToString();
                }
                if (strHierarchyId.Trim() == "")
                {
                    strHierarchyId = "";
                }
            }
            else if (Request.QueryString["HierarchyId"] != null && Request.QueryString["HierarchyId"] != "")
            {
                strHierarchyId = Request.QueryString["HierarchyId"];
            }
            else
            {
                strHierarchyId = "";
            }

            strLoginId = (string)Session["LoginId"];
            // First request: binds the lists, caches the base-unit UOM rows in Session for later
            // postbacks, and builds the level boxes before any values are put into them.
            if (!IsPostBack)
            {
                txtName.Focus();
                fillCombo();
                string uomQuery = "select * from UOMMaster where formula is null order by id";
                DataSet dsUOMMaster = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", uomQuery);
                Session["dsUOMMaster"] = dsUOMMaster;
                CreateDynamicBPC(dsUOMMaster);
                // Update mode: each field goes into its control and then into a tracker row whose
                // OldValue is the control's text after assignment, so a NULL column records
                // whatever the control already held.
                if (Request.QueryString["id"] != "")
                {
                    string itemQuery = "SELECT Id, ITEMMASTER.Name, Volume, BottlePerCase, Alias,ExportCode,SchemeBPC,RateApplicability,IsActive,ErpCode,TSMRelevance,ReportingQuantity,StockNorm,MRP,PTS,PTR,Rate,WeightInGrams,ReorderLevel,IsDashboard,ReportingUOMID,NetRate,CompanyId FROM ITEMMASTER Where id= ?";
                    OdbcCommand itemCommand = new OdbcCommand(itemQuery, con);
                    itemCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                    OdbcDataReader reader = itemCommand.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader()";
                    if (reader.Read())
                    {
                        if (reader["Name"] != DBNull.Value)
                        {
                            txtName.Text = reader["Name"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "Name", "", "txtName", txtName.Text, "");
                        if (reader["Volume"] != DBNull.Value)
                        {
                            txtVolume.Text = reader["Volume"].ToString();
                            // OldVolume and OldBPC feed the transaction update procedure in
                            // UpdateMaster.
                            Session["OldVolume"] = txtVolume.Text;
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "Volume", "", "txtVolume", txtVolume.Text, "");
                        if (reader["BottlePerCase"] != DBNull.Value)
                        {
                            txtBPCase.Text = reader["BottlePerCase"].ToString();
                            Session["OldBPC"] = txtBPCase.Text;
                        }
                        // txtBPCase feeds two tracker rows: BottlePerCase in ITEMMASTER and level
                        // 1 of ITEMBPC.
                        dtMasterInfo.Rows.Add("ITEMMASTER", "BottlePerCase", "", "txtBPCase", txtBPCase.Text, "");
                        if (reader["Alias"] != DBNull.Value)
                        {
                            txtAlias.Text = reader["Alias"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "Alias", "", "txtAlias", txtAlias.Text, "");
                        if (reader["ExportCode"] != DBNull.Value)
                        {
                            txtBarcode.Text = reader["ExportCode"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "ExportCode", "", "txtBarcode", txtBarcode.Text, "");
                        if (reader["SchemeBPC"] != DBNull.Value)
                        {
                            txtshcemeBPC.Text = reader["SchemeBPC"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "SchemeBPC", "", "txtshcemeBPC", txtshcemeBPC.Text, "");
                        if (reader["ReportingQuantity"] != DBNull.Value)
                        {
                            txtReportingQuantity.Text = reader["ReportingQuantity"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "ReportingQuantity", "", "txtReportingQuantity", txtReportingQuantity.Text, "");
                        if (reader["ErpCode"] != DBNull.Value)
                        {
                            txtErpCode.Text = reader["ErpCode"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "ErpCode", "", "txtErpCode", txtErpCode.Text, "");
                        if (reader["RateApplicability"] != DBNull.Value)
                        {
                            // A RateApplicability row is added only when the column is not NULL,
                            // with the checked button's Checked.ToString() as its old value.
                            bool rateApplicability = (bool)reader["RateApplicability"];
                            if (!rateApplicability)
                            {
                                rdBtnUnit.Checked = true;
                                dtMasterInfo.Rows.Add("ITEMMASTER", "RateApplicability", "", "rdBtnUnit", rdBtnUnit.Checked.ToString(), "");
                            }
                            else
                            {
                                rdBtnGram.Checked = true;
                                dtMasterInfo.Rows.Add("ITEMMASTER", "RateApplicability", "", "rdBtnGram", rdBtnGram.Checked.ToString(), "");
                            }
                        }
                        // The three flags are cast without a NULL check; a NULL throws
                        // InvalidCastException, which the OdbcException catch of this block does
                        // not take.
                        IsActive = (bool)reader["IsActive"];
                        chkActive.Checked = IsActive;
                        // Check box old values use 1 and 0, the same form UpdateMaster reads back
                        // from the controls.
                        dtMasterInfo.Rows.Add("ITEMMASTER", "IsActive", "", "chkActive", IsActive ? "1" : "0", "");
                        IsRelevance = (bool)reader["TSMRelevance"];
                        chkRelevance.Checked = IsRelevance;
                        dtMasterInfo.Rows.Add("ITEMMASTER", "TSMRelevance", "", "chkRelevance", IsRelevance ? "1" : "0", "");
                        IsDashboard = (bool)reader["IsDashboard"];
                        chkDashboard.Checked = IsDashboard;
                        dtMasterInfo.Rows.Add("ITEMMASTER", "IsDashboard", "", "chkDashboard", IsDashboard ? "1" : "0", "");
                        if (reader["StockNorm"] != DBNull.Value)
                        {
                            txtStockNorm.Text = reader["StockNorm"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "StockNorm", "", "txtStockNorm", txtStockNorm.Text, "");
                        if (reader["MRP"] != DBNull.Value)
                        {
                            txtMRP.Text = reader["MRP"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "MRP", "", "txtMRP", txtMRP.Text, "");
                        if (reader["PTS"] != DBNull.Value)
                        {
                            txtPriceToStockiest.Text = reader["PTS"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "PTS", "", "txtPriceToStockiest", txtPriceToStockiest.Text, "");
                        if (reader["PTR"] != DBNull.Value)
                        {
                            txtPriceToRetailer.Text = reader["PTR"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "PTR", "", "txtPriceToRetailer", txtPriceToRetailer.Text, "");
                        if (reader["Rate"] != DBNull.Value)
                        {
                            txtRate.Text = reader["Rate"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "Rate", "", "txtRate", txtRate.Text, "");
                        if (reader["WeightInGrams"] != DBNull.Value)
                        {
                            txtWeight.Text = reader["WeightInGrams"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "WeightInGrams", "", "txtWeight", txtWeight.Text, "");
                        if (reader["ReorderLevel"] != DBNull.Value)
                        {
                            txtReOrderLevel.Text = reader["ReorderLevel"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "ReorderLevel", "", "txtReOrderLevel", txtReOrderLevel.Text, "");
                        if (reader["ReportingUOMID"] != DBNull.Value)
                        {
                            ddlUOM.SelectedValue = reader["ReportingUOMID"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "ReportingUOMID", "", "ddlUOM", ddlUOM.SelectedValue.ToString(), "");
                        if (reader["NetRate"] != DBNull.Value)
                        {
                            txtNetRate.Text = reader["NetRate"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "NetRate", "", "txtNetRate", txtNetRate.Text, "");
                        if (reader["CompanyId"] != DBNull.Value)
                        {
                            ddlCompany.SelectedValue = reader["CompanyId"].ToString();
                        }
                        dtMasterInfo.Rows.Add("ITEMMASTER", "CompanyId", "", "ddlCompany", ddlCompany.SelectedValue.ToString(), "");
                    }

                    // Column 1 of ITEMBPC is read as LevelId and column 2 as BPC. Rows are ordered
                    // by LevelId, so the first row is the base level shown in txtBPCase and each
                    // later row finds its box as txtBPC_Level<LevelId>.
                    string bpcQuery = "select * from ITEMBPC where Itemid= ? order by LevelId";
                    OdbcCommand bpcCommand = new OdbcCommand(bpcQuery, con);
                    bpcCommand.Parameters.Add(new OdbcParameter("Itemid", OdbcType.VarChar)).Value = Request.QueryString["id"];
                    DataSet dsBpc = GetId.NewFillCombo("", bpcCommand);
                    if (dsBpc.Tables[0].Rows.Count > 0)
                    {
                        for (int bpcIndex = 0; bpcIndex < dsBpc.Tables[0].Rows.Count; bpcIndex++)
                        {
                            DataRow bpcRow = dsBpc.Tables[0].Rows[bpcIndex];
                            if (bpcIndex == 0)
                            {
                                txtBPCase.Text = bpcRow[2].ToString();
                                dtMasterInfo.Rows.Add("ITEMBPC", "BPC", "", "txtBPCase", txtBPCase.Text, "");
                            }
                            else
                            {
                                TextBox levelText = (TextBox)tblBPC.FindControl("txtBPC_Level" + bpcRow[1].ToString());
                                if (levelText != null)
                                {
                                    levelText.Text = bpcRow[2].ToString();
                                }
                                dtMasterInfo.Rows.Add("ITEMBPC", "BPC", "", "txtBPC_Level" + bpcRow[1].ToString(), bpcRow[2].ToString(), "");
                            }
                        }
                    }

                    lblMode.Text = "Update : " + txtName.Text;
                    // GroupId values are stored as BRAND, Flavour, ItemSize and so on;
                    // UpdateMaster upper-cases them for ITEMDETAILS but uses them as given to form
                    // posted column names such as FlavourId.
                    ddlBrand.SelectedValue = GetId.ItemAssignToDropDown(strConn, "BRAND", Request.QueryString["id"]);
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "BRAND", "ddlBrand", ddlBrand.SelectedValue, "");
                    ddlFlavour.SelectedValue = GetId.ItemAssignToDropDown(strConn, "FLAVOUR", Request.QueryString["id"]);
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "Flavour", "ddlFlavour", ddlFlavour.SelectedValue, "");
                    ddlItemSize.SelectedValue = GetId.ItemAssignToDropDown(strConn, "ITEMSIZE", Request.QueryString["id"]);
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemSize", "ddlItemSize", ddlItemSize.SelectedValue, "");
                    ddlItemType.SelectedValue = GetId.ItemAssignToDropDown(strConn, "ITEMTYPE", Request.QueryString["id"]);
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemType", "ddlItemType", ddlItemType.SelectedValue, "");
                    ddlItemClass.SelectedValue = GetId.ItemAssignToDropDown(strConn, "ITEMCLASS", Request.QueryString["id"]);
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemClass", "ddlItemClass", ddlItemClass.SelectedValue, "");
                    ddlItemGroup.SelectedValue = GetId.ItemAssignToDropDown(strConn, "ITEMGROUP", Request.QueryString["id"]);
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemGroup", "ddlItemGroup", ddlItemGroup.SelectedValue, "");
                    ddlItemSubGroup.SelectedValue = GetId.ItemAssignToDropDown(strConn, "ITEMSUBGROUP", Request.QueryString["id"]);
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemSubGroup", "ddlItemSubGroup", ddlItemSubGroup.SelectedValue, "");

                    // FillCombo only tests whether the item has a division row; cmd1 then supplies
                    // the value. With no row the prompt at index 0 stays selected.
                    string divisionQuery = "select BRANCHDIVISIONITEM.divisionid from SUBGROUPMASTER, BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.divisionid = SUBGROUPMASTER.id and groupID = 'DIVISION' and ItemId = '" + EscapeSql(Request.QueryString["id"]) + "'";
                    cmd1 = new OdbcCommand(divisionQuery, con);
                    DataSet dsDivision = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", divisionQuery);
                    if (dsDivision.Tables[0].Rows.Count != 0)
                    {
                        ddlDivision.SelectedValue = cmd1.ExecuteScalar().ToString();
                    }
                    else
                    {
                        ddlDivision.SelectedIndex = 0;
                    }
                    dtMasterInfo.Rows.Add("BRANCHDIVISIONITEM", "Divisionid", "", "ddlDivision", ddlDivision.SelectedValue, "");
                    Session["ErrorPosition"] = "After AssignToDropDown() function for all dropdowns";

                    // Summary of the loaded item for the audit log; btnUpdate_Click and
                    // btnDelete_Click read it from the session.
                    valuesBeforeOperation = "Before Changes In ItemDetails Record with Name=" + txtName.Text
                        + ",Volume=" + txtVolume.Text
                        + ",BottlePerCase=" + txtBPCase.Text
                        + ",Alias=" + txtAlias.Text
                        + ",Brand=" + ddlBrand.SelectedItem.Text
                        + ",Flavour=" + ddlFlavour.SelectedItem.Text
                        + ",ItemSize=" + ddlItemSize.SelectedItem.Text
                        + ",ItemType=" + ddlItemType.SelectedItem.Text
                        + ",ItemClass=" + ddlItemClass.SelectedItem.Text
                        + ",ItemGroup=" + ddlItemGroup.SelectedItem.Text
                        + ",SchemeBPC=" + txtshcemeBPC.Text;
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;

                    // When any distributor derives units from volume, the AllowVolumeBPCEdit
                    // setting decides whether volume can be edited; bool.Parse expects the text
                    // True or False.
                    cmd1 = new OdbcCommand("select count(*) from DistributorMaster where UNITFROMVOLUME='true'", con);
                    int unitFromVolumeCount = int.Parse(cmd1.ExecuteScalar().ToString());
                    if (unitFromVolumeCount > 0)
                    {
                        cmd1 = new OdbcCommand("select name from settings where id='AllowVolumeBPCEdit'", con);
                        bool allowVolumeEdit = bool.Parse(cmd1.ExecuteScalar().ToString());
                        txtVolume.Enabled = allowVolumeEdit;
                    }
                    // The HierarchyID row has no control; its NewValue is preset so UpdateMaster
                    // writes strHierarchyId on every save.
                    dtMasterInfo.Rows.Add("ITEMMASTER", "HierarchyID", "", "", "", strHierarchyId);
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                }
                else
                {
                    // Add mode: the item copy controls are shown, the button reads Add, and every
                    // tracker row starts with empty old and new values.
                    txtItemName.Visible = true;
                    btnGetItem.Visible = true;
                    lblMode.Text = "Add: New ";
                    btnUpdate.Text = "Add";
                    dtMasterInfo.Rows.Add("ITEMMASTER", "Name", "", "txtName", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "Volume", "", "txtVolume", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "BottlePerCase", "", "txtBPCase", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "Alias", "", "txtAlias", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "ExportCode", "", "txtBarcode", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "SchemeBPC", "", "txtshcemeBPC", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "ReportingQuantity", "", "txtReportingQuantity", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "ErpCode", "", "txtErpCode", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "RateApplicability", "", "rdBtnUnit", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "IsActive", "", "chkActive", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "TSMRelevance", "", "chkRelevance", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "IsDashboard", "", "chkDashboard", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "StockNorm", "", "txtStockNorm", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "MRP", "", "txtMRP", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "PTS", "", "txtPriceToStockiest", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "PTR", "", "txtPriceToRetailer", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "Rate", "", "txtRate", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "WeightInGrams", "", "txtWeight", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "ReorderLevel", "", "txtReOrderLevel", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "ReportingUOMID", "", "ddlUOM", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "NetRate", "", "txtNetRate", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "CompanyId", "", "ddlCompany", "", "");
                    dtMasterInfo.Rows.Add("ITEMMASTER", "HierarchyID", "", "", "", strHierarchyId);
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "BRAND", "ddlBrand", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "Flavour", "ddlFlavour", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemSize", "ddlItemSize", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemType", "ddlItemType", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemClass", "ddlItemClass", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemGroup", "ddlItemGroup", "", "");
                    dtMasterInfo.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemSubGroup", "ddlItemSubGroup", "", "");
                    dtMasterInfo.Rows.Add("BRANCHDIVISIONITEM", "Divisionid", "", "ddlDivision", "", "");
                    // One ITEMBPC row per level from 1 to Count-1, matching txtBPCase plus the
                    // boxes CreateDynamicBPC made for levels 2 and up.
                    dsUOMMaster = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");
                    if (dsUOMMaster.Tables[0].Rows.Count > 0)
                    {
                        for (int level = 1; level < dsUOMMaster.Tables[0].Rows.Count; level++)
                        {
                            if (level == 1)
                            {
                                dtMasterInfo.Rows.Add("ITEMBPC", "BPC", "", "txtBPCase", "", "");
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add("ITEMBPC", "BPC", "", "txtBPC_Level" + level.ToString(), "", "");
                            }
                        }
                    }
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                }
                // A RATEAPPLICABLE setting of 1 shows the rate panel; int.Parse expects a whole
                // number.
                cmd1 = new OdbcCommand("select name from settings where id='RATEAPPLICABLE'", con);
                int rateApplicable = int.Parse(cmd1.ExecuteScalar().ToString());
                if (rateApplicable == 1)
                {
                    PanelRateApplicable.Visible = true;
                }
            }
            else
            {
                // On postback, a true Session["Return"] rebinds every list and, in update mode,
                // reselects the item's stored values; the flag is then cleared so this happens
                // once per setting.
                if (Session["Return"] != null)
                {
                    if ((bool)Session["Return"])
                    {
                        fillCombo();
                        if (Request.QueryString["id"] != "")
                        {
                            ddlBrand.SelectedValue = GetId.ItemAssignToDropDown(strConn, "BRAND", Request.QueryString["id"]);
                            ddlFlavour.SelectedValue = GetId.ItemAssignToDropDown(strConn, "FLAVOUR", Request.QueryString["id"]);
                            ddlItemSize.SelectedValue = GetId.ItemAssignToDropDown(strConn, "ITEMSIZE", Request.QueryString["id"]);
                            ddlItemType.SelectedValue = GetId.ItemAssignToDropDown(strConn, "ITEMTYPE", Request.QueryString["id"]);
                            ddlItemClass.SelectedValue = GetId.ItemAssignToDropDown(strConn, "ITEMCLASS", Request.QueryString["id"]);
                            ddlItemGroup.SelectedValue = GetId.ItemAssignToDropDown(strConn, "ITEMGROUP", Request.QueryString["id"]);
                            ddlItemSubGroup.SelectedValue = GetId.ItemAssignToDropDown(strConn, "ITEMSUBGROUP", Request.QueryString["id"]);
                            string divisionQuery = "select BRANCHDIVISIONITEM.divisionid from SUBGROUPMASTER, BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.divisionid = SUBGROUPMASTER.id and groupID = 'DIVISION' and ItemId = ?";
                            cmd1 = new OdbcCommand(divisionQuery, con);
                            cmd1.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = Request.QueryString["id"] ?? string.Empty;
                            ddlDivision.SelectedValue = cmd1.ExecuteScalar().ToString();
                            Session["ErrorPosition"] = "After AssignToDropDown() function for all dropdowns in else part";
                        }
                    }
                    Session["Return"] = null;
                }
                // Rebuilds the level boxes on every postback from the cached UOM rows so the
                // posted texts and the FindControl lookups have controls to reach.
                if (Session["dsUOMMaster"] != null)
                {
                    DataSet dsUOMMaster = (DataSet)Session["dsUOMMaster"];
                    CreateDynamicBPC(dsUOMMaster);
                }
            }
            // MDM values are applied last on the first request, over any values loaded from the
            // item.
            if (!IsPostBack && !string.IsNullOrEmpty(Request.QueryString["MDMID"]))
            {
                AutoFillForm();
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemDetails.aspx.cs:In Page_Load Function", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

        // Reads treeimgs\<login id>RoleAccess.XML with external entity resolution turned off and
        // lists its text values in lbNodes.
        XmlTextReader roleReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        roleReader.WhitespaceHandling = WhitespaceHandling.None;
        roleReader.XmlResolver = null;
        XmlDocument roleDocument = new XmlDocument();
        roleDocument.XmlResolver = null;
        roleDocument.Load(roleReader);
        roleReader.Close();
        XmlNode rootNode = roleDocument.DocumentElement;
        AddWithChildren(rootNode, 1);
        // Each known text enables one button; Item - Update enables the save button only in update
        // mode and Item - Add only in add mode.
        foreach (ListItem node in lbNodes.Items)
        {
            switch (node.ToString())
            {
                case "Item - Update":
                    if (Request.QueryString["id"] != "")
                    {
                        btnUpdate.Enabled = true;
                    }
                    break;
                case "Item - Delete":
                    btnDelete.Enabled = true;
                    break;
                case "Item - Add":
                    if (Request.QueryString["id"] == "")
                    {
                        btnUpdate.Enabled = true;
                    }
                    break;
                case "Item - AddBrand":
                    btnAddBrand.Enabled = true;
                    break;
                case "Item - AddType":
                    btnAddItemType.Enabled = true;
                    break;
                case "Item - AddSize":
                    btnAddItemSize.Enabled = true;
                    break;
                case "Item - AddFlavour":
                    btnAddFlavor.Enabled = true;
                    break;
                case "Item - AddClass":
                    btnAddItemClass.Enabled = true;
                    break;
                case "Item - AddGroup":
                    btnAddItemGroup.Enabled = true;
                    break;
                case "Item - AddSubGroup":
                    btnAddItemSubGroup.Enabled = true;
                    break;
            }
        }
        // Turns off caching so the browser always requests the form again instead of showing stale
        // values.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Cancel Event - closes the window
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup through script and drops the stored before text so a later save cannot
        // log it.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Update Event - validates the item and adds or updates it
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        // Set by Page_Load when the user was sent to the menu for lacking rights.
        if (isAccessDenied)
        {
            return;
        }
        ERRLABEL.Text = "";
        List<string> lstBPC = new List<string>();
        bool updated = true;
        // Defaults before validation: a blank or zero scheme BPC and reporting quantity become 1,
        // blank prices, weight and net rate become 0, and blank stock norm and reorder level
        // become 1. UpdateMaster later reads these control values.
        if (txtshcemeBPC.Text == "0" || txtshcemeBPC.Text == "")
        {
            txtshcemeBPC.Text = "1";
        }
        if (txtReportingQuantity.Text == "0" || txtReportingQuantity.Text == "")
        {
            txtReportingQuantity.Text = "1";
        }
        if (txtRate.Text.Trim() == "")
        {
            txtRate.Text = "0";
        }
        if (txtMRP.Text.Trim() == "")
        {
            txtMRP.Text = "0";
        }
        if (txtPriceToStockiest.Text.Trim() == "")
        {
            txtPriceToStockiest.Text = "0";
        }
        if (txtPriceToRetailer.Text.Trim() == "")
        {
            txtPriceToRetailer.Text = "0";
        }
        if (txtWeight.Text.Trim() == "")
        {
            txtWeight.Text = "0";
        }
        if (txtStockNorm.Text.Trim() == "")
        {
            txtStockNorm.Text = "1";
        }
        if (txtReOrderLevel.Text.Trim() == "")
        {
            txtReOrderLevel.Text = "1";
        }
        if (txtNetRate.Text == "")
        {
            txtNetRate.Text = "0";
        }
        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before Call to update";
        try
        {
            // The alias must be unique; in update mode the item's own row is excluded through id
            // <> ?.
            if (Request.QueryString["Id"] == "" || Request.QueryString["Id"] == null)
            {
                strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ALIAS = ?";
            }
            else
            {
                strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ALIAS = ? and id <> ?";
            }
            bool isNewItem;
            OdbcDataReader aliasReader = GetId.SearchRecordAlias(ConfigurationSettings.AppSettings["connectionstring"], strSqlQuery, txtAlias.Text.Trim(), Request.QueryString["Id"]);
            // The ERP query replaces the alias text only when an ERP code is given; otherwise the
            // alias query runs again through erpCommand, and its reader is never consulted.
            if (txtErpCode.Text.Trim() != "")
            {
                if (Request.QueryString["Id"] == "")
                {
                    strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ERPCode = ?";
                }
                else
                {
                    strSqlQuery = "SELECT ID FROM ITEMMASTER WHERE ERPCode = ? and id <> ?";
                }
            }
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            con = new OdbcConnection(strConn);
            con.Open();
            OdbcCommand erpCommand = new OdbcCommand(strSqlQuery, con);
            erpCommand.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = txtErpCode.Text.Trim();
            if (Request.QueryString["Id"] != "")
            {
                erpCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = Request.QueryString["Id"];
            }
            OdbcDataReader erpReader = erpCommand.ExecuteReader();
            // Checks run in order: alias, ERP code, company. The first failure sets ERRLABEL,
            // nothing is saved and the window stays open.
            if (aliasReader.HasRows)
            {
                ERRLABEL.Text = "Alias Already Exist";
            }
            else if (txtErpCode.Text.Trim() != "" && erpReader.HasRows)
            {
                ERRLABEL.Text = "ERPCode Already Exist";
            }
            else if (ddlCompany.SelectedItem.ToString() == "Select Company")
            {
                ERRLABEL.Text = "Please select Company";
            }
            else
            {
                // mID is the existing ID or the next ID padded to 15 digits; it appears only in
                // the after text.
                if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
                {
                    isNewItem = false;
                    mID = Request.QueryString["Id"];
                }
                else
                {
                    isNewItem = true;
                    no = GetId.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], "ItemMaster", "Id");
                    Session["ErrorPosition"] = "After call to function GetNextID()";
                    mID = GetId.FillZero(no, 15);
                }
                IsActive = chkActive.Checked;
                IsRelevance = chkRelevance.Checked;
                IsDashboard = chkDashboard.Checked;

                // One level,value entry per level, such as 1,24 from txtBPCase. A level box that
                // is blank or not above 0 gives level,1; a non-numeric box makes Convert.ToDecimal
                // throw into the catch below.
                DataSet dsUOMMaster = (DataSet)Session["dsUOMMaster"];
                string levelBpc = "1," + txtBPCase.Text;
                lstBPC.Add(levelBpc);
                for (int level = 2; level < dsUOMMaster.Tables[0].Rows.Count; level++)
                {
                    TextBox levelText = (TextBox)tblBPC.FindControl("txtBPC_Level" + level.ToString());
                    if (levelText.Text.Trim() == "" || Convert.ToDecimal(levelText.Text) <= 0m)
                    {
                        levelBpc = level.ToString() + ",1";
                    }
                    else
                    {
                        levelBpc = level.ToString() + "," + levelText.Text;
                    }
                    lstBPC.Add(levelBpc);
                }
                Session["lstBPC"] = lstBPC;

                // Logging order: before text, a Logging in entry, the save, the after text, then a
                // Logging out entry with or without the exception wording.
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                if (isNewItem)
                {
                    WriteToSelsalixAuditLog("Logging in for Item Add");
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging in for Item Update");
                }
                updated = UpdateMaster();
                valuesAfterOperation = "After Update In ItemDetails Record with Id=" + mID
                    + ",Name=" + txtName.Text
                    + ",Volume=" + txtVolume.Text
                    + ",BottlePerCase=" + txtBPCase.Text
                    + ",Alias=" + txtAlias.Text
                    + ",Brand=" + ddlBrand.SelectedItem.Text
                    + ",Flavour=" + ddlFlavour.SelectedItem.Text
                    + ",ItemSize=" + ddlItemSize.SelectedItem.Text
                    + ",ItemType=" + ddlItemType.SelectedItem.Text
                    + ",ItemClass=" + ddlItemClass.SelectedItem.Text
                    + ",ItemGroup=" + ddlItemGroup.SelectedItem.Text
                    + ",ItemSubGroup=" + ddlItemSubGroup.SelectedItem.Text
                    + ",IsActive=" + IsActive
                    + ",TSMRelevenace=" + IsRelevance;
                Session["ErrorPosition"] = "After call to function Update()";
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                if (updated)
                {
                    // On success the same after text is logged a second time.
                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (isNewItem)
                    {
                        WriteToSelsalixAuditLog("Logging out for Item Add");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Item Update");
                    }
                }
                else
                {
                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of Item master", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (isNewItem)
                    {
                        WriteToSelsalixAuditLog("Logging out for Item Add with Exception.");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Item Update with Exception.");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemDetails.aspx.cs:In btnUpdate_Click Function", ex.ToString());
            ERRLABEL.Text = "Error while creating Item.";
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            Session.Remove("valuesBeforeOperation");
            // With no error text the opener's btnSelectedRecord is clicked to refresh it and this
            // window closes; any ERRLABEL text, including one set inside UpdateMaster, keeps the
            // window open.
            if (ERRLABEL.Text == "")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();} </script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    /// <summary>
    /// Delete Event - deletes the item when it is not used in other tables
    /// </summary>
    private void btnDelete_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        Session["ErrorLocation"] = "Error in ItemDetails.aspx.cs:In btnDelete_Click()";
        Session["ErrorPosition"] = "Before Call to Delete Query";
        OdbcConnection deleteConnection = new OdbcConnection();
        OdbcCommand deleteCommand = new OdbcCommand();
        OdbcTransaction transaction = null;
        string query;
        bool isCompetitor = false;
        SqlConnection checkConnection = null;
        SqlConnection companyConnection = null;
        try
        {
            deleteConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            deleteConnection.Open();
            transaction = deleteConnection.BeginTransaction();
            deleteCommand.Connection = deleteConnection;
            deleteCommand.Transaction = transaction;
            // Two SqlClient connections on strSqlConn, set by Page_Load earlier in this request:
            // one for the usage check and one for the company lookup, so both readers can be open
            // at once.
            checkConnection = new SqlConnection(strSqlConn);
            checkConnection.Open();
            companyConnection = new SqlConnection(strSqlConn);
            companyConnection.Open();
            // DELETEITEMRECORD receives the item ID; a result of 1 blocks the delete.
            SqlCommand checkCommand = new SqlCommand("select dbo.DELETEITEMRECORD(@ItemId)", checkConnection);
            checkCommand.Parameters.Add(new SqlParameter("@ItemId", SqlDbType.VarChar)).Value = Request.QueryString["Id"] ?? string.Empty;
            // The competitor flag picks which posted table loses the row; with the prompt selected
            // it stays false and PItemMaster is used.
            if (ddlCompany.SelectedItem.ToString() != "Select Company")
            {
                query = "select IsCompetitor from CompanyMaster where ID = @CompanyId";
                SqlCommand companyCommand = new SqlCommand(query, companyConnection);
                companyCommand.Parameters.Add(new SqlParameter("@CompanyId", SqlDbType.VarChar)).Value = ddlCompany.SelectedValue;
                SqlDataReader companyReader = companyCommand.ExecuteReader();
                while (companyReader.Read())
                {
                    isCompetitor = Convert.ToBoolean(companyReader[0].ToString());
                }
            }
            SqlDataReader checkReader = checkCommand.ExecuteReader();
            // Starts at 1, so a check that returns no row also blocks the delete.
            int usedElsewhere = 1;
            while (checkReader.Read())
            {
                usedElsewhere = int.Parse(checkReader[0].ToString());
            }
            if (usedElsewhere == 1)
            {
                ERRLABEL.Text = "Item Already Exist in Other Tables.";
            }
            else
            {
                WriteToSelsalixAuditLog("Logging in for Item Delete");
                if (isCompetitor)
                {
                    query = "DELETE FROM PItemMasterCompetition WHERE ITEMID= ?";
                }
                else
                {
                    query = "DELETE FROM PItemMaster WHERE ITEMID= ?";
                }
                deleteCommand = new OdbcCommand(query, deleteConnection, transaction);
                deleteCommand.Parameters.Add(new OdbcParameter("ITEMID", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                deleteCommand.ExecuteNonQuery();

                // Writes run in one transaction in this order: posted table, ItemDetails,
                // ItemMaster, ITEMlink retargeting, BRANCHDIVISIONITEM. The AddToAuditLog calls
                // around each step run outside that transaction.
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                query = "DELETE FROM ItemDetails WHERE ItemId= ?";
                deleteCommand = new OdbcCommand(query, deleteConnection, transaction);
                deleteCommand.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                valuesAfterOperation = "After Deleted Record From ItemDetails With ItemId" + Request.QueryString["Id"];
                deleteCommand.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After DELETE FROM ItemDetails";

                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                query = "DELETE FROM ItemMaster WHERE Id= ?";
                deleteCommand = new OdbcCommand(query, deleteConnection, transaction);
                deleteCommand.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                valuesAfterOperation = "After Deleted Record From ItemMster With Id" + Request.QueryString["Id"];
                deleteCommand.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After DELETE FROM ItemMaster";

                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // Links that pointed at this item are moved to the item ID stored under the
                // NEWPRODUCT setting.
                query = "Update ITEMlink  set TargetId = (select name from settings where Id='NEWPRODUCT') WHERE TargetId= ?";
                deleteCommand = new OdbcCommand(query, deleteConnection, transaction);
                deleteCommand.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                valuesAfterOperation = "After Updated Record From  ITEMlink with Id " + Request.QueryString["Id"];
                deleteCommand.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Update On ITEMlink";

                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                query = "delete BRANCHDIVISIONITEM where itemid= ?";
                deleteCommand = new OdbcCommand(query, deleteConnection, transaction);
                deleteCommand.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                valuesAfterOperation = "After Deleted Record From BRANCHDIVISIONITEM with Id " + Request.QueryString["Id"];
                deleteCommand.ExecuteNonQuery();
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On BRANCHDIVISIONITEM";

                // After the commit the tracker from ViewState is logged as a Delete.
                transaction.Commit();
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
                WriteToSelsalixAuditLog("Logging out for Item Delete");
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC failures are caught and rolled back here; other exceptions pass through
            // after the finally block closes the connections.
            if (transaction != null)
            {
                transaction.Rollback();
            }
            WriteToSelsalixAuditLog("Logging out for Item Delete With Exception");
            // The message goes out through Response.Write and ERRLABEL stays empty, so the close
            // script below is still emitted.
            Response.Write("Can't Delete Record !" + ex.Message.ToString());
        }
        finally
        {
            deleteConnection.Close();
            if (checkConnection != null)
            {
                checkConnection.Close();
            }
            if (companyConnection != null)
            {
                companyConnection.Close();
            }
            Session.Remove("valuesBeforeOperation");
        }
        // Refreshes the opener and closes the popup unless the usage check set ERRLABEL.
        if (ERRLABEL.Text == "")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
    }

    /// <summary>
    /// Each Add button opens AddNew.aspx in a popup for one sub group and names this form in the
    /// query string.
    /// </summary>
    private void btnAddBrand_Click(object sender, EventArgs e)
    {
        GetScript("AddNew.aspx?Group=BRAND&Form=ItemDetails&ID=");
    }

    private void btnAddFlavor_Click(object sender, EventArgs e)
    {
        GetScript("AddNew.aspx?Group=FLAVOUR&Form=ItemDetails&ID=");
    }

    private void btnAddItemClass_Click(object sender, EventArgs e)
    {
        GetScript("AddNew.aspx?Group=ITEMCLASS&Form=ItemDetails&ID=");
    }

    /// <summary>
    /// The division list's add button follows the same pattern with Group=DIVISION.
    /// </summary>
    private void btnAddDivision_Click(object sender, EventArgs e)
    {
        GetScript("AddNew.aspx?Group=DIVISION&Form=ItemDetails&ID=");
    }

    private void btnAddItemType_Click(object sender, EventArgs e)
    {
        GetScript("AddNew.aspx?Group=ITEMTYPE&Form=ItemDetails&ID=");
    }

    private void btnAddItemSize_Click(object sender, EventArgs e)
    {
        GetScript("AddNew.aspx?Group=ITEMSIZE&Form=ItemDetails&ID=");
    }

    private void btnAddItemGroup_Click(object sender, EventArgs e)
    {
        GetScript("AddNew.aspx?Group=ITEMGROUP&Form=ItemDetails&ID=");
    }

    protected void btnAddItemSubGroup_Click(object sender, EventArgs e)
    {
        GetScript("AddNew.aspx?Group=ITEMSUBGROUP&Form=ItemDetails&ID=");
    }

    /// <summary>
    /// Keeps the selected index in session for btnFormName_Click; each key must match the key read
    /// there.
    /// </summary>
    private void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["Brand"] = ddlBrand.SelectedIndex;
    }

    private void ddlFlavour_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["Flavour"] = ddlFlavour.SelectedIndex;
    }

    private void ddlItemClass_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["ItemClass"] = ddlItemClass.SelectedIndex;
    }

    private void ddlItemType_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["ItemType"] = ddlItemType.SelectedIndex;
    }

    private void ddlItemSize_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["ItemSize"] = ddlItemSize.SelectedIndex;
    }

    private void ddlItemGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["ItemGroup"] = ddlItemGroup.SelectedIndex;
    }

    private void ddlDivision_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The key is spelled Divison here and in btnFormName_Click, and both must stay the same.
        Session["Divison"] = ddlDivision.SelectedIndex;
    }

    protected void ddlItemSubGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["ItemSubGroup"] = ddlItemSubGroup.SelectedIndex;
    }

    /// <summary>
    /// Restores the drop down selections after a new sub group was added
    /// </summary>
    private void btnFormName_Click(object sender, EventArgs e)
    {
        // Convert.ToInt32 turns a missing session value into 0, so a list whose index was never
        // saved returns to its prompt.
        ddlBrand.SelectedIndex = Convert.ToInt32(Session["Brand"]);
        ddlFlavour.SelectedIndex = Convert.ToInt32(Session["Flavour"]);
        ddlItemClass.SelectedIndex = Convert.ToInt32(Session["ItemClass"]);
        ddlItemType.SelectedIndex = Convert.ToInt32(Session["ItemType"]);
        ddlItemSize.SelectedIndex = Convert.ToInt32(Session["ItemSize"]);
        ddlItemGroup.SelectedIndex = Convert.ToInt32(Session["ItemGroup"]);
        ddlItemSubGroup.SelectedIndex = Convert.ToInt32(Session["ItemSubGroup"]);
        ddlDivision.SelectedIndex = Convert.ToInt32(Session["Divison"]);
    }

    /// <summary>
    /// Get Item Event - copies the values of an existing item into the form
    /// </summary>
    protected void btnGetItem_Click(object sender, EventArgs e)
    {
        string selectedItemId = string.Empty;
        string bpcQuery = string.Empty;
        try
        {
            // Runs only when both the item name box and the hidden item ID hold values.
            if (txtItemName.Text != "" && hdfItemid.Value != "")
            {
                // The tracker is not touched, so in add mode the copied values count as new values
                // against the empty old values.
                selectedItemId = hdfItemid.Value;
                string escapedItemId = EscapeSql(selectedItemId);
                OdbcCommand itemCommand = new OdbcCommand();
                // con was closed at the end of Page_Load and is reopened here; the finally block
                // closes it again.
                con.Open();
                itemCommand.Connection = con;
                // Inactive items get " (CLOSED)" after the name; a NULL isActive yields a NULL
                // name and txtName keeps its text.
                itemCommand.CommandText = "SELECT Id, CASE WHEN isActive = 1 then ITEMMASTER.Name when isActive = 0 then ITEMMASTER.Name + ' (CLOSED)' end as NAME, Volume, BottlePerCase, Alias,ExportCode,SchemeBPC,RateApplicability,IsActive,ErpCode,TSMRelevance,ReportingQuantity,StockNorm,MRP,PTS,PTR,Rate,WeightInGrams,ReorderLevel,IsDashboard,ReportingUOMID,NetRate,CompanyId FROM ITEMMASTER Where id= ?";
                itemCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = selectedItemId;
                OdbcDataReader reader = itemCommand.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader()";
                if (reader.Read())
                {
                    if (reader["Name"] != DBNull.Value)
                    {
                        txtName.Text = (string)reader["Name"];
                    }
                    if (reader["Volume"] != DBNull.Value)
                    {
                        txtVolume.Text = reader["Volume"].ToString();
                        // OldVolume and OldBPC are stored as Page_Load stores them for an update.
                        Session["OldVolume"] = txtVolume.Text;
                    }
                    if (reader["BottlePerCase"] != DBNull.Value)
                    {
                        txtBPCase.Text = reader["BottlePerCase"].ToString();
                        Session["OldBPC"] = txtBPCase.Text;
                    }
                    if (reader["Alias"] != DBNull.Value)
                    {
                        txtAlias.Text = reader["Alias"].ToString();
                    }
                    if (reader["ExportCode"] != DBNull.Value)
                    {
                        txtBarcode.Text = reader["ExportCode"].ToString();
                    }
                    if (reader["SchemeBPC"] != DBNull.Value)
                    {
                        txtshcemeBPC.Text = reader["SchemeBPC"].ToString();
                    }
                    if (reader["ReportingQuantity"] != DBNull.Value)
                    {
                        txtReportingQuantity.Text = reader["ReportingQuantity"].ToString();
                    }
                    if (reader["ErpCode"] != DBNull.Value)
                    {
                        txtErpCode.Text = reader["ErpCode"].ToString();
                    }
                    if (reader["RateApplicability"] != DBNull.Value)
                    {
                        bool rateApplicability = (bool)reader["RateApplicability"];
                        if (!rateApplicability)
                        {
                            rdBtnUnit.Checked = true;
                        }
                        else
                        {
                            rdBtnGram.Checked = true;
                        }
                    }
                    IsActive = (bool)reader["IsActive"];
                    chkActive.Checked = IsActive;
                    IsRelevance = (bool)reader["TSMRelevance"];
                    chkRelevance.Checked = IsRelevance;
                    IsDashboard = (bool)reader["IsDashboard"];
                    chkDashboard.Checked = IsDashboard;
                    if (reader["StockNorm"] != DBNull.Value)
                    {
                        txtStockNorm.Text = reader["StockNorm"].ToString();
                    }
                    if (reader["MRP"] != DBNull.Value)
                    {
                        txtMRP.Text = reader["MRP"].ToString();
                    }
                    if (reader["PTS"] != DBNull.Value)
                    {
                        txtPriceToStockiest.Text = reader["PTS"].ToString();
                    }
                    if (reader["PTR"] != DBNull.Value)
                    {
                        txtPriceToRetailer.Text = reader["PTR"].ToString();
                    }
                    if (reader["Rate"] != DBNull.Value)
                    {
                        txtRate.Text = reader["Rate"].ToString();
                    }
                    if (reader["WeightInGrams"] != DBNull.Value)
                    {
                        txtWeight.Text = reader["WeightInGrams"].ToString();
                    }
                    if (reader["ReorderLevel"] != DBNull.Value)
                    {
                        txtReOrderLevel.Text = reader["ReorderLevel"].ToString();
                    }
                    if (reader["ReportingUOMID"] != DBNull.Value)
                    {
                        ddlUOM.SelectedValue = reader["ReportingUOMID"].ToString();
                    }
                    if (reader["NetRate"] != DBNull.Value)
                    {
                        txtNetRate.Text = reader["NetRate"].ToString();
                    }
                    if (reader["CompanyId"] != DBNull.Value)
                    {
                        ddlCompany.SelectedValue = reader["CompanyId"].ToString();
                    }
                }

                // Same ITEMBPC column positions as in Page_Load: column 1 LevelId, column 2 BPC,
                // first row for txtBPCase.
                bpcQuery = "select * from ITEMBPC where Itemid='" + escapedItemId + "' order by LevelId";
                DataSet dsBpc = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", bpcQuery);
                if (dsBpc.Tables[0].Rows.Count > 0)
                {
                    for (int bpcIndex = 0; bpcIndex < dsBpc.Tables[0].Rows.Count; bpcIndex++)
                    {
                        if (bpcIndex == 0)
                        {
                            txtBPCase.Text = dsBpc.Tables[0].Rows[bpcIndex][2].ToString();
                        }
                        else
                        {
                            TextBox levelText = (TextBox)tblBPC.FindControl("txtBPC_Level" + dsBpc.Tables[0].Rows[bpcIndex][1].ToString());
                            if (levelText != null)
                            {
                                levelText.Text = dsBpc.Tables[0].Rows[bpcIndex][2].ToString();
                            }
                        }
                    }
                }
                // AssignToDropDown receives the ITEMDETAILS table name with its WHERE clause for
                // each group and the escaped item ID.
                ddlBrand.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='BRAND' and ItemId='" + escapedItemId + "'");
                ddlFlavour.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='FLAVOUR' and ItemId='" + escapedItemId + "'");
                ddlItemSize.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMSIZE' and ItemId='" + escapedItemId + "'");
                ddlItemType.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMTYPE' and ItemId='" + escapedItemId + "'");
                ddlItemClass.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMCLASS' and ItemId='" + escapedItemId + "'");
                ddlItemGroup.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMGROUP' and ItemId='" + escapedItemId + "'");
                ddlItemSubGroup.SelectedValue = GetId.AssignToDropDown(strConn, "ITEMDETAILS where groupID='ITEMSUBGROUP' and ItemId='" + escapedItemId + "'");
                // Division lookup as in Page_Load: FillCombo tests for a row, cmd1 supplies the
                // value, the prompt stays when none exists.
                string divisionQuery = "select BRANCHDIVISIONITEM.divisionid from SUBGROUPMASTER, BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.divisionid = SUBGROUPMASTER.id and groupID = 'DIVISION' and ItemId = '" + escapedItemId + "'";
                cmd1 = new OdbcCommand(divisionQuery, con);
                DataSet dsDivision = GetId.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", divisionQuery);
                if (dsDivision.Tables[0].Rows.Count != 0)
                {
                    ddlDivision.SelectedValue = cmd1.ExecuteScalar().ToString();
                }
                else
                {
                    ddlDivision.SelectedIndex = 0;
                }
                // Volume editing follows the same distributor and AllowVolumeBPCEdit rule as in
                // Page_Load.
                cmd1 = new OdbcCommand("select count(*) from DistributorMaster where UNITFROMVOLUME='true'", con);
                int unitFromVolumeCount = int.Parse(cmd1.ExecuteScalar().ToString());
                if (unitFromVolumeCount > 0)
                {
                    cmd1 = new OdbcCommand("select name from settings where id='AllowVolumeBPCEdit'", con);
                    bool allowVolumeEdit = bool.Parse(cmd1.ExecuteScalar().ToString());
                    txtVolume.Enabled = allowVolumeEdit;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemDetails ASPX.CS, btnGetItem_Click function", ex.ToString());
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
}
