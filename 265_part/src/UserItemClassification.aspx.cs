/*
 * Adds, edits or deletes one UserItemClassification record, which links a user to a value of an
 * item classification group, in a popup opened from a search page. On first load Page_Load fills
 * the user list and the group list, and may lock the group to a value from SETTINGS. When an ID is
 * in the query string, it loads that record, preselects its values and switches the save button to
 * "Update". The button text then tells btSave_Click whether to insert or update, after a duplicate
 * check and selection checks. After a save or delete that leaves no error message, clear()
 * refreshes the opener's search and closes the popup.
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

public partial class UserItemClassification : System.Web.UI.Page    
{
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj=new AreaTree();
    string query = string.Empty;    
    /// <summary>
    /// strItemClassificationId holds the query-string ID, or "" when absent; dsResult receives the
    /// record loaded for edit.
    /// </summary>
    bool insertFlag = true;
    string strItemClassificationId = string.Empty;
    DataSet dsResult = new DataSet();
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strItemClassificationId = Request.QueryString["ID"] ?? string.Empty;
            if (!IsPostBack)
            {              
                // fnGetUserChildren supplies the users under the signed-in user; only those whose
                // USERMASTER Type is 1, 2, 6 or 0 are listed.
                query = @"SELECT distinct USERNAME AS Name,USERCODE as Id FROM dbo.fnGetUserChildren('" + Session["UserId"].ToString() +
                "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by Name";
                DataSet dsUsers = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlUsers.DataSource = dsUsers;
                ddlUsers.DataTextField = "Name";
                ddlUsers.DataValueField = "Id";
                ddlUsers.DataBind();
                // The placeholder at index 0 makes SelectedIndex 0 mean "nothing chosen", which
                // btSave_Click checks for each list.
                ddlUsers.Items.Insert(0, "Select User");

                // Lists the groups applicable to ITEM, leaving out the ids in the NOT IN list.
                query = @"select ControlName,ControlId from REPORTCONTROLMASTER where controlid in(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in('ITEM','DISTRIBUTOR','BRANCH','DISTRIBUTORGROUP','UOM','DEALERCODE','ITEMALIAS')) order by ControlName";
                DataSet dsClass = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlClassification.DataSource = dsClass;
                ddlClassification.DataTextField = "ControlName";
                ddlClassification.DataValueField = "ControlId";
                ddlClassification.DataBind();
                ddlClassification.Items.Insert(0, "Select Classification");

                query = "SELECT Name FROM SETTINGS WHERE (Id = 'USERITEMCLASSIFICATION')";
                string UserItemClassificationKey = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                ViewState["UserItemClassificationKey"] = UserItemClassificationKey;

                // A non-empty SETTINGS value fixes the group: it is selected, its values are
                // loaded and the list is disabled. If that value is not among the bound items,
                // setting SelectedValue throws and the catch shows the load error.
                if (UserItemClassificationKey != "")
                {
                    ddlClassification.SelectedValue = UserItemClassificationKey;
                    ddlClassification_SelectedIndexChanged(null, null);
                    ddlClassification.Enabled = false;
                }
                if (!string.IsNullOrEmpty(Request.QueryString["ID"]))//if edit
                {
                    // Single quotes in the ID are doubled so the ID stays inside the string
                    // literal.
                    query = "Select * from UserItemClassification where ID='" + strItemClassificationId.Replace("'", "''") + "'";
                    dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                    {
                        hfID.Value = strItemClassificationId;
                        ddlUsers.SelectedValue = dsResult.Tables[0].Rows[0]["UserId"].ToString();
                        // In edit mode the user cannot be changed.
                        ddlUsers.Enabled = false;
                        ddlClassification.SelectedValue = dsResult.Tables[0].Rows[0]["GroupId"].ToString();
                        // The values list has to be bound for the chosen group before the stored
                        // ClassificationId can be selected in it.
                        ddlClassification_SelectedIndexChanged(null, null);
                        ddlClassification_SelectedIndexChanged(null, null);
                        ddlClassificationValue.SelectedValue = dsResult.Tables[0].Rows[0]["ClassificationId"].ToString();
                        btSave.Text = "Update";
                    }
                    else
                    {
                        // An ID with no matching record leaves the page in add mode and shows
                        // "Record Not Found."
                        btSave.Text = "Add";
                        lblErrorMsg.Text = "Record Not Found.";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassification.aspx.cs:In Page_Load() Function", Convert.ToString(ex));
            lblErrorMsg.Text = "Error While Loading Data.";
        }
    }
    protected void btSave_Click(object sender, EventArgs e)
    {
        DataSet dsGridFilter = (DataSet)ViewState["dsGridResult"];
        lblErrorMsg.Text = string.Empty;
        OdbcConnection connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand cmd = new OdbcCommand();
        string strType = string.Empty;
        string count = string.Empty;
        try
        {
            //To check for duplicates .
            if (btSave.Text == "Update")
            {
                // On update the record's own ID is left out of the count so it does not count as
                // its own duplicate; the count comes back as text, and "1" stops the save.
                query = "select count(*) from UserItemClassification where UserID=? and GroupId=? and ClassificationId =? and ID <> ?";
                count = ReturnScalerWithParameters(query, ddlUsers.SelectedValue, ddlClassification.SelectedValue, ddlClassificationValue.SelectedValue, hfID.Value);
            }
            else
            {
                query = "select count(*) from UserItemClassification where UserID=? and GroupId=? and ClassificationId =?";
                count = ReturnScalerWithParameters(query, ddlUsers.SelectedValue, ddlClassification.SelectedValue, ddlClassificationValue.SelectedValue);
            }

            // The checks run in this order, so only the first problem found is reported.
            if (ddlUsers.SelectedIndex == 0)// if user not selected
            {
                lblErrorMsg.Text = "Please select User.";
            }
            else if (ddlClassification.SelectedIndex == 0)// if classification not selected
            {
                lblErrorMsg.Text = "Please select Classification.";
            }
            else if (ddlClassificationValue.SelectedIndex == 0)// if classification Value not selected
            {
                lblErrorMsg.Text = "Please select " + lblClassificationValue.Text;
            }
            else if (count == "1")//check for duplicates
            {
                lblErrorMsg.Text = "Record Already Exists.";
            }
            else
            {
                query = "select type from usermaster where id=?";
                // The user's type from USERMASTER is stored with the record; a missing user gives
                // "" from ReturnScalerWithParameters.
                strType = ReturnScalerWithParameters(query, ddlUsers.SelectedValue);
                if (btSave.Text == "Add")// if insert
                {
                    connection.Open();
                    cmd.Connection = connection;

                    query = "Insert into UserItemClassification(Type,UserId,GroupId,ClassificationId) values(?,?,?,?)";

                    cmd.CommandText = query;
                    // ODBC binds "?" placeholders by position, so the parameters must be added in
                    // placeholder order; the "@" names play no part.
                    cmd.Parameters.AddWithValue("@Type", strType ?? string.Empty);
                    cmd.Parameters.AddWithValue("@UserId", ddlUsers.SelectedValue);
                    cmd.Parameters.AddWithValue("@GroupId", ddlClassification.SelectedValue);
                    cmd.Parameters.AddWithValue("@ClassificationId", ddlClassificationValue.SelectedValue);
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                    connection.Close();
                    // Each insert is recorded in the audit log with the session id, the acting
                    // user, the new values and a timestamp in MM/dd/yyyy HH:mm:ss format.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                     "UserItemClassification Insert - Type:" + strType + ",UserId : " + ddlUsers.SelectedValue+",Group: "+ddlClassification.SelectedValue+",ClassificationValue : "+ddlClassificationValue.SelectedValue+" ",
                    DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // lblErrorMsg was cleared at the start, so after a successful insert clear()
                    // refreshes the opener and closes the popup.
                    clear();
                }

                else if (btSave.Text == "Update")//if update
                {
                    connection.Open();
                    cmd.Connection = connection;
                    query = "Update UserItemClassification set Type=?,UserId = ?,GroupId = ?,ClassificationId = ? where ID = ?";
                    cmd.CommandText = query;
                    cmd.Parameters.AddWithValue("@Type", strType ?? string.Empty);
                    cmd.Parameters.AddWithValue("@UserId", ddlUsers.SelectedValue);
                    cmd.Parameters.AddWithValue("@GroupId", ddlClassification.SelectedValue);
                    cmd.Parameters.AddWithValue("@ClassificationId", ddlClassificationValue.SelectedValue);
                    // The record key from hfID comes last, matching the final "?" in the WHERE
                    // clause.
                    cmd.Parameters.AddWithValue("@ID", hfID.Value);
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                    connection.Close();

                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                     "UserItemClassification Update - New Value Type:" + strType + ",UserId : " + ddlUsers.SelectedValue + ",Group: " + ddlClassification.SelectedValue + ",ClassificationValue : " + ddlClassificationValue.SelectedValue + " ",
                    DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    clear();

                }

            }
        }
        catch (Exception ex)
        {
            // Any failure, including one from the duplicate check, is logged and leaves the popup
            // open with an error message.
            exp.WriteToLog("UserItemClassification.aspx.cs:In btSave_Click() Function", Convert.ToString(ex));
            lblErrorMsg.Text = "Error While Saving Data.";
        }
    }
    protected void btnClear_Click(object sender, EventArgs e)
    {
        clear();
    }
    /// <summary>
    /// Runs a scalar query and binds each value to the next "?" in the order given, with null
    /// stored as "". A null or DBNull result comes back as "" through Convert.ToString.
    /// </summary>
    private string ReturnScalerWithParameters(string sql, params string[] values)
    {
        using (OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand scalarCmd = new OdbcCommand(sql, conn))
        {
            foreach (string value in values)
            {
                scalarCmd.Parameters.AddWithValue("?", value ?? string.Empty);
            }
            conn.Open();
            return Convert.ToString(scalarCmd.ExecuteScalar());
        }
    }
    private void clear()
    {
        // The popup is only refreshed and closed when no error message is showing. The first
        // script clicks the opener's btSearch button so its results reload, and the second script
        // closes this window.
        if (lblErrorMsg.Text == "")
        {
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
    }
    protected void ddlClassification_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Index 0 is the placeholder, so choosing it empties the values list.
            if (ddlClassification.SelectedIndex > 0)
            {
                string classificationId = ddlClassification.SelectedValue;
                lblClassificationValue.Text = ddlClassification.SelectedItem.Text;
                // The group id is used as a column name in PITEM: for a group id G the query reads
                // GID as Id and G as Name, skipping rows where GID is empty or null.
                query = "select distinct " + classificationId + "ID as Id," + classificationId + " as Name from PITEM where " + classificationId + "ID <> '' and " + classificationId + "ID is not null order by Name";
                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlClassificationValue.DataSource = ds;
                ddlClassificationValue.DataTextField = "Name";
                ddlClassificationValue.DataValueField = "Id";
                ddlClassificationValue.DataBind();
                // The values list gets its own index 0 placeholder, which btSave_Click checks.
                ddlClassificationValue.Items.Insert(0, "Select Classification");
            }
            else
            {
                ddlClassificationValue.DataSource = null;
                ddlClassificationValue.DataBind();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassification.aspx.cs:In ddlClassification_SelectedIndexChanged Function", Convert.ToString(ex));
            lblErrorMsg.Text = "Error While Loading Classification data.";
        }
    }
    /// <summary>
    /// Deletes the record with the given ID and writes strLog to the audit log. It returns false
    /// and sets the error message when any step fails, so the audit entry is written only after a
    /// successful delete.
    /// </summary>
    private bool Delete(string strId, string strLog)
    {
        bool returnVal = true;
        OdbcConnection connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand cmd = new OdbcCommand();
        try
        {
            connection.Open();
            cmd.Connection = connection;
            query = "Delete UserItemClassification where ID=?";
            cmd.CommandText = query;
            cmd.Parameters.AddWithValue("@ID", strId ?? string.Empty);
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();
            connection.Close();
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                     strLog,
                    DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassification.aspx.cs:In Delete() Function", Convert.ToString(ex));
            returnVal = false;
            lblErrorMsg.Text = "Error While Deleting Data.";
        }
        return returnVal;
    }
    protected void btDelete_Click(object sender, EventArgs e)
    {
        // The "ID" query-string value must be present, since ToString() throws on null.
        strItemClassificationId = Request.QueryString["ID"].ToString();
        // The log text is built from the values currently shown in the controls, before they are
        // removed.
        string strLog = "UserItemClassification Delete - ID:"+hfID.Value+ ",UserId : " + ddlUsers.SelectedValue + ",Classification: " + ddlClassification.SelectedValue+ ",ClassificationValue : " + ddlClassificationValue.SelectedValue + " ";
        Delete(strItemClassificationId, strLog);
        // The result of Delete is not checked here, but a failed delete sets lblErrorMsg, so
        // clear() keeps the popup open.
        clear();
    }

}
