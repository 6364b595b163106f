/*
 * Pop-up page that adds, renames, re-parents or deletes a row in AreaLevelMaster, a tree of
 * LevelId, Name and ParentId. The query string supplies levelId, ParentId and levelName on every
 * request. Session["status"] carries add versus edit mode across postbacks. First load sets it to
 * "false", the Add button sets it to "true", and Save reads it to choose insert or update and then
 * resets it. After a save, delete or cancel without an error message, it reloads
 * AreaLevelTree.aspx in the opener and closes itself.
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
using System.Text.RegularExpressions;


public partial class AddNewAreaLevel : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    AreaTree areaTree = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Shared by Add, Update and Delete, each of which replaces them with a fresh connection and
    /// command and closes them in its finally.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();
    OdbcCommand cmd = new OdbcCommand();
    string Group, FormName, levelName, parentId, strConn,updatelevelId, query, newLevelId;
    OdbcDataReader rdrNew;
    OdbcDataReader rdrDelete;
    string addStatus;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, because these values are not kept anywhere
        // else between requests.
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        updatelevelId = Request.QueryString["levelId"];
        parentId = Request.QueryString["ParentId"];
        levelName = Request.QueryString["levelName"];
        if (!Page.IsPostBack)
        {
            Session["status"] = "false";
            try
            {
                Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In Page_Load()";
                Session["ErrorPosition"] = "Before Select Query";

                string SQLPAR = "";

                SQLPAR = "Select LevelId,Name FROM AreaLevelMaster ORDER BY Name ";

                DataSet dlstPar = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", SQLPAR);

                ddlParent.DataSource = dlstPar;
                ddlParent.DataTextField = "Name";
                ddlParent.DataValueField = "LevelId";
                ddlParent.DataBind();

                // A missing levelId gives null, which also takes this edit branch; only an empty
                // value shows the add placeholder.
                if (updatelevelId !="")
                {
                    if (levelName=="World")
                    {
                        txtName.Text = Request.QueryString["levelName"];
                        // The root has no parent, so the text of the currently selected item, the
                        // first bound row, is overwritten with "NULL"; no item is actually
                        // selected.
                        ddlParent.SelectedItem.Text = "NULL";
                    }
                    else if (parentId == "0000000001")
                    {
                        txtName.Text = Request.QueryString["levelName"];
                        // "0000000001" is the id btnSave_Click uses for World; a World item is
                        // inserted when the list lacks it so SelectedValue can find it.
                        if (ddlParent.Items.FindByValue(parentId) == null)
                            ddlParent.Items.Insert(0, new ListItem("World", parentId));
                        ddlParent.SelectedValue = parentId;
                    }
                    else
                    {
                        txtName.Text = levelName;
                        ddlParent.SelectedValue= parentId ;
                    }
                }
                else 
                {
                    // Add mode: the placeholder at index 0 is initially selected.
                    ddlParent.Items.Insert(0, "Select Parent");
                }
            }

            catch (OdbcException oe)
            {
                exp.WriteToLog("AddNewAreaLevel.aspx.cs:Page_Load()", oe.ToString());
            }
        }
    }
    protected void btnAdd_Click(object sender, EventArgs e)  //Add button click event
    {
        Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        addStatus = "true";
        Session["status"] = addStatus;
        newLevelId = "";
        try
        {

            // Looks up an existing level with the typed name (single quotes doubled) and, when
            // found in the list, preselects it as parent; with several matches the last row wins.
            if (txtName.Text != "World" )
            {

                Session["ErrorPosition"] = "Before fetchSql";
                string fetchSql = "select LevelId from AreaLevelMaster where Name='" + txtName.Text.Replace("'", "''") + "'";
                rdrNew = genObj.SearchRecord(strConn, fetchSql);

                Session["ErrorPosition"] = "After genObj.SearchRecord()";
                while (rdrNew.Read())
                {
                    newLevelId = rdrNew["LevelId"].ToString();
                }
                rdrNew.Close();
                if (ddlParent.Items.FindByValue(newLevelId) != null)
                    ddlParent.SelectedValue = newLevelId;
            }
            else
            {
                // Typing World relabels the selected item, which btnSave_Click then treats as the
                // World parent.
                ddlParent.SelectedItem.Text = "World";
            }
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:btnAdd_Click()", oe.ToString());
        }
        // Runs even after a logged error; the name box is cleared so a new name is typed before
        // Save.
        btnAdd.Enabled = false;
        txtName.Text = "";
    }

    protected void btnSave_Click(object sender, EventArgs e) //Save button click event
    {
        string Status = (string)Session["status"];
        Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In btnSave_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";
        try
        {
            // Blocks a name equal to the selected parent's text.
            if (txtName.Text == ddlParent.SelectedItem.ToString())
            {
                lblErrorMsg.Text = "Entered name already exists as a Parent";
                lblErrorMsg.Visible = true;
            }
            else
            {
                lblErrorMsg.Text = "";
                lblErrorMsg.Visible = false;
                if (txtName.Text != "")
                {

                    if (Status == "true")
                    {
                        // New id from GetNextID passed through FillZero with width 10.
                        string newLevelId = genObj.FillZero(genObj.GetNextID(strConn, "AreaLevelMaster", "LevelId"), 10);
                        
                        // Matches either the inserted World item or an item relabelled by
                        // btnAdd_Click; in both cases the parent is forced to "0000000001"
                        // whatever the item's value.
                        if (ddlParent.SelectedItem.Text == "World")
                        {
                            string world = "0000000001";
                            Session["ErrorPosition"] = "Before If Add()";
                            Add(ConfigurationSettings.AppSettings["ConnectionString"], newLevelId, txtName.Text.Trim(), world);
                            Session["ErrorPosition"] = "After If Add()";
                        }
                        else
                        {
                            Session["ErrorPosition"] = "Before Add()";
                            Add(ConfigurationSettings.AppSettings["ConnectionString"], newLevelId, txtName.Text.Trim(), ddlParent.SelectedValue);
                            Session["ErrorPosition"] = "After Add()";
                        }
                    }
                    else
                    {
                        Session["ErrorPosition"] = "Before Update()";
                        // Edit mode updates the row named by the query string's levelId.
                        Update(ConfigurationSettings.AppSettings["ConnectionString"], updatelevelId, txtName.Text.Trim(), ddlParent.SelectedValue);
                        Session["ErrorPosition"] = "After Update()";
                    }
                }
                
            }
            // Also closes the window when the name box was empty and nothing was saved.
            if (lblErrorMsg.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelTree.aspx?Reload=100'; }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
            }
            // Reset even after the parent-name check fails, so a second Save then takes the update
            // path.
            addStatus = "false";
            Session["status"] = addStatus;
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:btnSave_Click()", oe.ToString());
        }
    }
    protected void btnDelete_Click(object sender, EventArgs e)// Delete button Click Event
    {
        Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In btnDelete_Click()";
        Session["ErrorPosition"] = "Before Delete Query";
        try
        {
            // Delete sets lblErrorMsg when the node has children, which keeps the window open
            // below.
            if (txtName.Text != "")
            {
                Session["ErrorPosition"] = "Before Delete()";
                Delete(ConfigurationSettings.AppSettings["ConnectionString"], updatelevelId);
                Session["ErrorPosition"] = "After Delete()";
            }
            if (lblErrorMsg.Text=="")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelTree.aspx?Reload=100'; }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
            }
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:btnDelete_Click()", oe.ToString());
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)//Cancel Button Click Event
    {
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelTree.aspx?Reload=100'; }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
    }

    /// <summary>
    /// Inserts values by position, so the table's columns must be LevelId, Name, ParentId in that
    /// order; ODBC binds ? markers by parameter order, not by name.
    /// </summary>
    protected void Add(string ConnectionString, string levelId,string levelName, string parentId)  //Add function
    {
        query = string.Empty;
        try
        {
            Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In Add()";
            Session["ErrorPosition"] = "Before insert query";
            query = "insert into AreaLevelMaster values(?,?,?)";

            conn = new OdbcConnection(ConnectionString);
            conn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@LevelId", levelId ?? "");
            cmd.Parameters.AddWithValue("@Name", levelName ?? "");
            cmd.Parameters.AddWithValue("@ParentId", parentId ?? "");
            cmd.ExecuteNonQuery();

            Session["ErrorPosition"] = "After ExecuteNonQuery";
        }

        catch (OdbcException oe)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:Add()", oe.ToString());
            throw;
        }
        finally
        {
            cmd.Dispose();
            conn.Close();
        }
    }
    /// <summary>
    /// Parameters are added in the order of the ? markers: Name, ParentId, then LevelId in the
    /// where clause.
    /// </summary>
    protected void Update(string ConnectionString, string updateLevelId,string levelName, string parentId)
    {
        try
        {
            Session["ErrorLocation"] = "Error in AddNewAreaLevel.aspx.cs:In Update()";
            Session["ErrorPosition"] = "Before update query";
            query = string.Empty;
            query = "update AreaLevelMaster set Name=?, ParentId=? where LevelId=?";

            conn = new OdbcConnection(ConnectionString);
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Name", levelName ?? "");
            cmd.Parameters.AddWithValue("@ParentId", parentId ?? "");
            cmd.Parameters.AddWithValue("@LevelId", updateLevelId ?? "");
            cmd.ExecuteNonQuery();
            Session["ErrorPosition"] = "After ExecuteNonQuery";
        }

        catch (OdbcException oe)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:Update()", oe.ToString());
            throw;
        }
        finally
        {
            cmd.Dispose();
            conn.Close();
        }
    }
    /// <summary>
    /// Deletes only a leaf node: a first query checks for rows whose ParentId is this level and
    /// sets the error text if any exist. Errors are logged, not rethrown, so the caller still
    /// closes the window.
    /// </summary>
    protected void Delete(string ConnectionString, string updateLevelId)  //Delete Function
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
            cmd.Parameters.AddWithValue("@ParentId", updateLevelId ?? "");
            rdrDelete = cmd.ExecuteReader();
            if (rdrDelete.HasRows == true)
            {
                lblErrorMsg.Text="Can't Delete Node Its Having Child Nodes Move These Nodes First";
            }
            else
            {
                // Closes the reader and its connection before opening a new connection for the
                // delete.
                rdrDelete.Close();
                cmd.Dispose();
                conn.Close();
                query = string.Empty;
                query = "Delete AreaLevelMaster where LevelId=?";
                conn = new OdbcConnection(ConnectionString);
                conn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@LevelId", updateLevelId ?? "");
                cmd.ExecuteNonQuery();
                Session["ErrorPosition"] = "After ExecuteNonQuery";
            }
        }

        catch (OdbcException oe)
        {
            exp.WriteToLog("AddNewAreaLevel.aspx.cs:Delete()", oe.ToString());
        }
        finally
        {
            cmd.Dispose();
            conn.Close();
        }
    }
    /// <summary>
    /// Finds the node's current parent and rebinds the parent list without it, so a different
    /// parent must be picked; the name box is disabled so only the parent changes.
    /// </summary>
    protected void btnMove_Click(object sender, EventArgs e)  //Move Button Click Event
    {
        string fetchSql = "Select ParentId from AreaLevelMaster where LevelId='" + (updatelevelId ?? "").Replace("'", "''") + "'";
        rdrNew = genObj.SearchRecord(strConn, fetchSql);

        Session["ErrorPosition"] = "After genObj.SearchRecord()";
        while (rdrNew.Read())
        {
            newLevelId = rdrNew["ParentId"].ToString();
        }
        rdrNew.Close();
        // newLevelId here holds the parent id read above, not a new level id.
        query = "Select LevelId,Name FROM AreaLevelMaster where LevelId<>'" + (newLevelId ?? "").Replace("'", "''") + "' ORDER BY Name";
        DataSet ddlDt1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);

        ddlParent.DataSource = ddlDt1;
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "LevelId";
        ddlParent.DataBind();
        txtName.Enabled = false;
        
    }
}
