/*
 * Adds, edits, moves or deletes one row of AreaLevelMaster (LevelId, Name, ParentId) from a popup
 * window, pre-filling the name box and parent list from the levelId, ParentId and levelName
 * query-string values. Session["status"] is the flag shared across requests: the first load sets
 * it to "false", btnAdd_Click sets it to "true", and btnSave_Click reads it to choose between Add
 * (insert) and Update, then sets it back to "false". Save, Delete and Cancel end by writing script
 * that reloads AreaLevelTree.aspx in the opener and closes the popup. As each step runs it records
 * its location in Session["ErrorLocation"] and Session["ErrorPosition"], and ODBC errors are
 * written through exp.WriteToLog.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Net.Mail;

public partial class AddNewAreaLevel : System.Web.UI.Page
{
    private string Group;
    private string FormName;

    GenClass genObj = new GenClass();
    AreaTree areaTree = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Add, Update and Delete replace these with new objects on each call and release them in their
    /// finally blocks, so these first instances are only placeholders.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();
    OdbcCommand cmd = new OdbcCommand();
    OdbcDataReader rdrNew;
    OdbcDataReader rdrDelete;
    /// <summary>
    /// Instance fields exist for one request only. Values that must survive a postback go through
    /// Session or the query string, and query and newLevelId are scratch values that several
    /// handlers overwrite.
    /// </summary>
    string levelName, parentId, strConn, updatelevelId, query, newLevelId, addStatus;

    protected Label Name;
    protected TextBox txtName;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected Label lblParent;
    protected DropDownList ddlParent;
    protected RequiredFieldValidator RequiredFieldValidator2;
    protected Button btnAdd;
    protected Button btnMove;
    protected Button btnSave;
    protected Button btnDelete;
    protected Button btnCancel;
    protected Label lblErrorMsg;
    protected ValidationSummary ValidationSummary1;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // These are read on every request, postbacks included, so Update and Delete use the
        // levelId from the URL and not from any form field.
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        updatelevelId = Request.QueryString["levelId"];
        parentId = Request.QueryString["ParentId"];
        levelName = Request.QueryString["levelName"];

        // The parent list is bound and pre-selected only on the first request; postback handlers
        // work with the list as it already is.
        if (!this.Page.IsPostBack)
        {
            // Starting at "false" means a Save without a preceding Add runs Update on the level
            // named in the URL.
            Session["status"] = "false";
            Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query";
            try
            {
                string Sql = "";
                Sql = "Select LevelId,Name FROM AreaLevelMaster ORDER BY Name ";
                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Sql);
                ddlParent.DataSource = ds;
                ddlParent.DataTextField = "Name";
                ddlParent.DataValueField = "LevelId";
                ddlParent.DataBind();

                // A missing levelId gives null, which also differs from "", so it takes this edit
                // branch too; only an explicitly empty levelId reaches the "Select Parent" branch.
                if (updatelevelId != "")
                {
                    // The level named "World" gets a synthetic "NULL" parent entry at the top,
                    // valued with the ParentId from the URL or "" when there is none.
                    if (levelName == "World")
                    {
                        txtName.Text = Request.QueryString["levelName"];
                        ddlParent.Items.Insert(0, new ListItem("NULL", parentId ?? ""));
                        ddlParent.SelectedIndex = 0;
                    }
                    else if (parentId == "0000000001")
                    {
                        txtName.Text = Request.QueryString["levelName"];
                        // The "World" entry is added only when the bound list lacks "0000000001",
                        // because setting SelectedValue to a value that is not in the list throws.
                        if (ddlParent.Items.FindByValue(parentId) == null)
                            ddlParent.Items.Insert(0, new ListItem("World", parentId));
                        ddlParent.SelectedValue = parentId;
                    }
                    else
                    {
                        // A ParentId that is not in the bound list makes this SelectedValue
                        // assignment throw, and the catch below handles only OdbcException.
                        txtName.Text = levelName;
                        ddlParent.SelectedValue = parentId;
                    }
                }
                else
                {
                    // In add mode the placeholder item is inserted as plain text, so its value is
                    // also "Select Parent".
                    ddlParent.Items.Insert(0, "Select Parent");
                }

            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("AddNewAreaLevel.aspx.cs:Page_Load()", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Switches the page to insert mode. Save will now call Add instead of Update, and if the typed
    /// name matches an existing level, that level is pre-selected as the new row's parent.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        addStatus = "true";
        Session["status"] = addStatus;
        newLevelId = "";
        try
        {
            if (txtName.Text != "World")
            {
                Session["ErrorPosition"] = "Before fetchSql";
                // Doubling single quotes keeps a name such as O'Neil inside the SQL string
                // literal.
                string fetchSql = "select LevelId from AreaLevelMaster where Name='" + txtName.Text.Replace("'", "''") + "'";
                rdrNew = (OdbcDataReader)genObj.SearchRecord(strConn, fetchSql);
                Session["ErrorPosition"] = "After genObj.SearchRecord()";
                // When several rows share the name, the loop leaves the LevelId of the last row
                // read.
                while (rdrNew.Read())
                {
                    newLevelId = rdrNew["LevelId"].ToString();
                }
                rdrNew.Close();
                // The parent is changed only when a matching row was found and it is in the list;
                // otherwise the current selection stays.
                if (ddlParent.Items.FindByValue(newLevelId) != null)
                    ddlParent.SelectedValue = newLevelId;
            }
            else
            {
                // Typing "World" makes the "World" entry (value "0000000001") the parent, adding
                // it first when the list lacks it.
                if (ddlParent.Items.FindByValue("0000000001") == null)
                    ddlParent.Items.Insert(0, new ListItem("World", "0000000001"));
                ddlParent.SelectedValue = "0000000001";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:btnAdd_Click()", ex.ToString());
        }
        // Add can be pressed once per page, and the name box is cleared so that the name of the
        // new child can be typed.
        btnAdd.Enabled = false;
        txtName.Text = "";
    }
    /// <summary>
    /// Saves the typed name as a new level under the selected parent, or renames or re-parents the
    /// level from the URL, depending on Session["status"].
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        string status = (string)Session["status"];
        Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In btnSave_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";
        try {
            // A name equal to the selected parent's display text is rejected. The message it
            // leaves in lblErrorMsg stops the popup from closing further down.
            if (txtName.Text == ddlParent.SelectedItem.ToString())
            {
                lblErrorMsg.Text = "Entered name already exists as a Parent";
                lblErrorMsg.Visible = true;
            }
            else
            {
                lblErrorMsg.Text = "";
                lblErrorMsg.Visible = false;
                // An empty name saves nothing, yet lblErrorMsg is empty, so the popup still
                // reloads the tree and closes.
                if (txtName.Text != "")
                {
                    if (status == "true")
                    {
                        // The new key comes from genObj.GetNextID on AreaLevelMaster.LevelId and
                        // is passed through genObj.FillZero with width 10.
                        string levelid = genObj.FillZero(genObj.GetNextID(strConn, "AreaLevelMaster", "LevelId"), 10);
                        // The parent is chosen by the "World" display text, and the fixed
                        // "0000000001" is used whatever value that item carries.
                        if (ddlParent.SelectedItem.Text == "World")
                        {
                            string ParentId = "0000000001";
                            Session["ErrorPosition"] = "Before If Add()";
                            Add(ConfigurationSettings.AppSettings["ConnectionString"], levelid, txtName.Text.Trim(), ParentId);
                            Session["ErrorPosition"] = "After If Add()";
                        }
                        else
                        {
                            Session["ErrorPosition"] = "Before Add()";
                            Add(ConfigurationSettings.AppSettings["ConnectionString"], levelid, txtName.Text.Trim(), ddlParent.SelectedValue);
                            Session["ErrorPosition"] = "After Add()";
                        }
                    }
                    else
                    {
                        Session["ErrorPosition"] = "Before Update()";
                        // The level edited is always the one from the URL's levelId, with its name
                        // and parent taken from the form.
                        Update(ConfigurationSettings.AppSettings["ConnectionString"], updatelevelId, txtName.Text.Trim(), ddlParent.SelectedValue);
                        Session["ErrorPosition"] = "After Update()";
                    }
                }
            }
            // Client script closes the popup only when no message was set. An OdbcException
            // rethrown by Add or Update skips this block, so the popup stays open.
            if (lblErrorMsg.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelTree.aspx?Reload=100'; }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
            }
            // Resetting here means only a Save that directly follows Add inserts a row.
            addStatus = "false";
            Session["status"] = addStatus;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:btnSave_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Deletes the level from the URL. Delete puts a message in lblErrorMsg when the level has
    /// children or the delete fails, and that message keeps the popup open.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In btnDelete_Click()";
        Session["ErrorPosition"] = "Before Delete Query";
        try
        {
            // With an empty name box nothing is deleted, but the popup still closes.
            if (txtName.Text != "")
            {
                Session["ErrorPosition"] = "Before Delete()";
                Delete(ConfigurationSettings.AppSettings["ConnectionString"], updatelevelId);
                Session["ErrorPosition"] = "After Delete()";
            }
            if (lblErrorMsg.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelTree.aspx?Reload=100'; }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:btnDelete_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Runs no database work: it only refreshes the tree in the opener and closes the popup.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelTree.aspx?Reload=100'; }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
    }
    /// <summary>
    /// Inserts one AreaLevelMaster row. After an ODBC failure it logs the error and rethrows, so
    /// the caller's catch logs it again and the popup stays open.
    /// </summary>
    protected void Add(string ConnectionString, string levelId, string levelName, string parentId)
    {
        query = string.Empty;
        try
        {
            Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In Add()";
            Session["ErrorPosition"] = "Before insert query";
            // The statement has no column list, so the three values must follow the table's column
            // order. ODBC binds ? placeholders by position, so the order of the AddWithValue calls
            // matters and their names do not.
            query = "insert into AreaLevelMaster values(?,?,?)";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@LevelId", levelId ?? string.Empty);
            cmd.Parameters.AddWithValue("@Name", levelName ?? string.Empty);
            cmd.Parameters.AddWithValue("@ParentId", parentId ?? string.Empty);
            cmd.ExecuteNonQuery();
            Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:Add()", ex.ToString());
            throw;
        }
        finally
        {
            // The connection and command fields are released even when the insert throws.
            cmd.Dispose();
            conn.Close();
        }
    }
    protected void Update(string ConnectionString, string updateLevelId, string levelName, string parentId)
    {
        try
        {
            Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In Update()";
            Session["ErrorPosition"] = "Before update query";
            query = string.Empty;
            // Parameters are added as Name, ParentId, LevelId to match the positions of the three
            // ? marks.
            query = "update AreaLevelMaster set Name=?, ParentId=? where LevelId=?";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Name", levelName ?? string.Empty);
            cmd.Parameters.AddWithValue("@ParentId", parentId ?? string.Empty);
            cmd.Parameters.AddWithValue("@LevelId", updateLevelId ?? string.Empty);
            cmd.ExecuteNonQuery();
            Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:Update()", ex.ToString());
            throw;
        }
        finally
        {
            cmd.Dispose();
            conn.Close();
        }
    }
    /// <summary>
    /// Removes a level only when no row names it as ParentId. A level with children, or an ODBC
    /// error, leaves a message in lblErrorMsg; nothing is rethrown.
    /// </summary>
    protected void Delete(string ConnectionString, string updateLevelId)
    {
        Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In Delete()";
        Session["ErrorPosition"] = "Before Delete query";
        try
        {
            query = "select * from AreaLevelMaster where ParentId=?";
            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@ParentId", updateLevelId ?? string.Empty);
            rdrDelete = cmd.ExecuteReader();
            // Any child row blocks the delete. The message it sets keeps btnDelete_Click from
            // closing the popup.
            if (rdrDelete.HasRows)
            {
                lblErrorMsg.Text = "Can't Delete Node Its Having Child Nodes Move These Nodes First";
            }
            else
            {
                query = string.Empty;
                query = "Delete AreaLevelMaster where LevelId=?";
                // The reader is closed and a new connection is opened before the DELETE runs on
                // it.
                rdrDelete.Close();
                conn.Close();
                conn = new OdbcConnection(ConnectionString);
                conn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@LevelId", updateLevelId ?? string.Empty);
                cmd.ExecuteNonQuery();
                Session["ErrorPosition"] = "After ExecuteNonQuery";
            }
        }
        catch (OdbcException ex)
        {
            // The error is shown on the page and not rethrown, so btnDelete_Click sees a non-empty
            // message and leaves the popup open.
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:Delete()", ex.ToString());
            lblErrorMsg.Text = "Unable to delete the area level.";
            lblErrorMsg.Visible = true;
        }
        finally
        {
            cmd.Dispose();
            conn.Close();
        }
    }
    /// <summary>
    /// Prepares a move: the parent list is rebound without the level's current parent, and the name
    /// box is locked, so the Save that follows (status "false", hence Update) changes only
    /// ParentId.
    /// </summary>
    protected void btnMove_Click(object sender, EventArgs e)
    {
        string MoveSql = "Select ParentId from AreaLevelMaster where LevelId='" + (updatelevelId ?? string.Empty).Replace("'", "''") + "'";
        rdrNew = (OdbcDataReader)genObj.SearchRecord(strConn, MoveSql);
        Session["ErrorPosition"] = "After genObj.SearchRecord()";
        // Keeps the ParentId of the last row read, and stays at the previous newLevelId value when
        // the level is not found.
        while (rdrNew.Read())
        {
            newLevelId = rdrNew["ParentId"].ToString();
        }
        rdrNew.Close();
        // Excluding the current parent forces a different parent to be selected; the level itself
        // remains in the list.
        query = "Select LevelId,Name FROM AreaLevelMaster where LevelId<>'" + newLevelId + "' ORDER BY Name";
        DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        ddlParent.DataSource = ds;
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "LevelId";
        ddlParent.DataBind();
        // The disabled name box still holds the current name, so Update writes that name back
        // unchanged.
        txtName.Enabled = false;
    }
}
