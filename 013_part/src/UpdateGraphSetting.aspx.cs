/*
 * Lets the user choose exactly three graph keys: choosing a classification loads its group ids
 * into a second list, and up to three distinct ids can be added to a list box. Saving joins the
 * three keys with commas, writes them to a settings row and runs a stored procedure with today's
 * date. Both writes run in one ODBC transaction, which is rolled back and logged on any error.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class UpdateGraphSetting : System.Web.UI.Page
{
    protected ScriptManager ScriptManager1;
    protected Label lblClassification;
    protected DropDownList ddlClassification;
    protected Label lblSubClassification;
    protected DropDownList ddlSubClassification;
    protected Button btnAddGroupValue;
    protected Button btnRemoveGroupValue;
    protected ListBox lstGraphSettingKeys;
    protected Button btnUpdate;
    protected Label lblErrorMsg;
    protected HtmlTable tblUpdateGraphSetting;
    protected HtmlForm frmUpdateGraphSetting;

    private GenClass genClass = new GenClass();
    private Export export = new Export();
    /// <summary>
    /// Read when the page object is created, so each request uses the current configuration value.
    /// </summary>
    private string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    public UpdateGraphSetting()
    {
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            // Each classification is both the text and the value of its item.
            ddlClassification.DataSource = genClass.FillCombo(connectionString, "", "select distinct applicable as Name ,applicable as Id from groupapplicability order by applicable");
            ddlClassification.DataTextField = "Name";
            ddlClassification.DataValueField = "id";
            ddlClassification.DataBind();
            // Prompts have an empty value and sit at index 0, which the handlers treat as no
            // selection.
            ListItem classificationItem = new ListItem("Select Classification", "");
            ddlClassification.Items.Insert(0, classificationItem);
            ListItem subClassificationItem = new ListItem("Select SubClassification", "");
            ddlSubClassification.Items.Insert(0, subClassificationItem);
        }
    }

    /// <summary>
    /// Reloads the group ids for the chosen classification, or empties the list back to its prompt
    /// when the prompt is chosen again.
    /// </summary>
    protected void ddlClassification_SelectedValueChange(object sender, EventArgs e)
    {
        string classification = string.Empty;
        string query = string.Empty;
        lblErrorMsg.Text = "";
        ListItem item;
        if (ddlClassification.SelectedIndex != 0)
        {
            classification = ddlClassification.SelectedValue;
            query = "select distinct groupId as Name,groupId as Id  from groupapplicability where applicable='" + classification.Replace("'", "''") + "' order by groupId";
            ddlSubClassification.DataSource = genClass.FillCombo(connectionString, "", query);
            ddlSubClassification.DataTextField = "Name";
            ddlSubClassification.DataValueField = "id";
            ddlSubClassification.DataBind();
            item = new ListItem("Select SubClassification", "");
            ddlSubClassification.Items.Insert(0, item);
            return;
        }
        ddlSubClassification.Items.Clear();
        ListItem emptyItem = new ListItem("Select SubClassification", "");
        ddlSubClassification.Items.Insert(0, emptyItem);
    }

    protected void ddlSubClassification_SelectedValueChange(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
    }

    /// <summary>
    /// Adds the selected group id only when two or fewer keys are already listed, so at most three
    /// can exist; e.g. with 2 keys a third is added, and with 3 the limit message shows.
    /// </summary>
    protected void btnAddGraphParameter_Click(object sender, EventArgs e)
    {
        int keyCount = 0;
        keyCount = lstGraphSettingKeys.Items.Count;
        string selectedValue = ddlSubClassification.SelectedValue;
        if (ddlSubClassification.SelectedIndex > 0)
        {
            if (keyCount <= 2)
            {
                lblErrorMsg.Text = "";
                ListItem item = new ListItem();
                item.Text = selectedValue;
                item.Value = selectedValue;
                // ListItem equality compares Text and Value, so the same group id cannot be added
                // twice.
                if (!lstGraphSettingKeys.Items.Contains(item))
                {
                    lstGraphSettingKeys.Items.Add(item);
                    return;
                }
                lblErrorMsg.Text = "Already exists.";
                lblErrorMsg.Style.Add("color", "red");
                return;
            }
            lblErrorMsg.Text = "Only three keys allowed.";
            lblErrorMsg.Style.Add("color", "red");
        }
    }

    /// <summary>
    /// Removes the selected key; nothing happens when no key is selected.
    /// </summary>
    protected void btnRemoveGraphParameter_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        int index = 0;
        if (lstGraphSettingKeys.SelectedIndex != -1)
        {
            index = lstGraphSettingKeys.SelectedIndex;
            lstGraphSettingKeys.Items.RemoveAt(index);
        }
    }

    /// <summary>
    /// Saves only when exactly three keys are listed; the connection and transaction open before
    /// the check, and the finally block closes the connection in every case.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        string keys = string.Empty;
        string query = string.Empty;
        string connString = string.Empty;
        string today = string.Empty;
        // Day, abbreviated month and year, passed to the stored procedure.
        today = DateTime.Now.ToString("dd-MMM-yyyy");
        connString = ConfigurationSettings.AppSettings["connectionstring"].ToString();
        OdbcConnection connection = new OdbcConnection(connString);
        OdbcTransaction transaction = null;
        OdbcCommand command = null;
        if (connection.State == ConnectionState.Open)
        {
            connection.Close();
        }
        connection.Open();
        transaction = connection.BeginTransaction();
        try
        {
            if (lstGraphSettingKeys.Items.Count == 3)
            {
                foreach (ListItem item in lstGraphSettingKeys.Items)
                {
                    // Example: keys A, B and C give "A,B,C" once the trailing comma is trimmed.
                    keys = keys + item.Text.ToString() + ",";
                }
                if (!string.IsNullOrEmpty(keys))
                {
                    keys = keys.Substring(0, keys.Length - 1);
                }
                // ODBC binds positional ? markers in order, so the parameter's name has no effect.
                query = "Update settings set Name=? where id='GraphParameters'";
                command = new OdbcCommand(query, connection);
                command.Parameters.AddWithValue("@Name", keys);
                // A timeout of 0 waits with no limit.
                command.CommandTimeout = 0;
                command.Transaction = transaction;
                command.ExecuteNonQuery();
                // Runs in the same transaction, so if this call fails the settings update is
                // undone as well.
                query = "exec prCreatePostedTransaction '','" + today + "'";
                command = new OdbcCommand(query, connection);
                command.CommandTimeout = 0;
                command.Transaction = transaction;
                command.ExecuteNonQuery();
                transaction.Commit();
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                lblErrorMsg.Text = "Updated successfully.";
                lblErrorMsg.Style.Add("color", "green");
            }
            else
            {
                lblErrorMsg.Text = "Three keys required.";
                lblErrorMsg.Style.Add("color", "red");
            }
        }
        catch (Exception ex)
        {
            // Errors are logged, not shown; the label is cleared so no earlier result remains.
            lblErrorMsg.Text = "";
            if (transaction != null)
            {
                transaction.Rollback();
            }
            // Logs the inner exception's message when there is one, otherwise the exception's own
            // message.
            export.WriteToLog("UpdateGraphSettings: btnUpdate_Click()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
        finally
        {
            if (connection.State == ConnectionState.Open)
            {
                connection.Close();
            }
        }
    }
}
