/*
 * Backs a pop-up page that adds or edits one row of GeoLocationLookupConfiguration, a key with a
 * comma-separated list of lookup fields that the user types into text boxes, one value per box.
 * The boxes are built at run time inside FieldsPlaceholder, and each box's "id:text" entry is kept
 * in ViewState so RecreateDynamicControls can rebuild them on every postback before the click
 * handlers read them. On save, btnAdd_Click joins the box values and either updates the row or
 * inserts it after a duplicate-key check, writes an audit entry, then closes the pop-up and
 * reloads the opener window.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.Odbc;

public partial class AddGeoLocationConfig : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    
{
    GenClass objGen = new GenClass();
    /// <summary>
    /// Read from the GeoConnStringKey app setting and used only for the ODBC connection in
    /// btnAdd_Click; the audit log uses the separate ConnectionString setting.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["GeoConnStringKey"];
    Export exp = new Export();
    GenClass genObj = new GenClass();
    String valuesBeforeOperation = "";
    String valuesAfterOperation = "";
    String strQuery = "";
    AreaTree areaObj = new AreaTree();
    #region
    /// <summary>
    /// Entries are kept as "id:text" strings in the DynamicTextBoxes ViewState entry; this list of
    /// controls is not filled by the code below.
    /// </summary>
    List<TextBox> dynamicTextBoxes = new List<TextBox>();
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {


        // On the first request the query string chooses the mode, and on later requests the boxes
        // must be rebuilt from ViewState so that posted values and button events reach them.
        if (!IsPostBack)
        {
            string keyToEdit = Request.QueryString["EditKey"];
            string editValue = Request.QueryString["EditValue"];

            // Add mode starts with a single empty box and an editable key.
            if (keyToEdit == null || keyToEdit == "")
            {
                GenerateBlankTextBox();
                txtKey.Enabled = true;
                txtKey.Focus();
            }
            else
            {
                // Edit mode locks the key and sets the button text to "Update", which btnAdd_Click
                // checks to choose an update over an insert.
                txtKey.Text = keyToEdit;
                txtKey.Enabled = false;
                GenerateTextBoxes(editValue);
                btnAdd.Text = "Update";

            }
        }
        else
        {
            // When postback comes, recreate the text boxes
            RecreateDynamicControls();
        }

    }

    private void GenerateBlankTextBox()
    {
        TableCell lblCell = new TableCell();

        // Existing "id:text" entries come from ViewState, so each call appends to what earlier
        // requests stored; on postback RecreateDynamicControls has already rebuilt those rows.
        DynamicTextBoxes = ViewState["DynamicTextBoxes"] as List<string> ?? new List<string>();
        // Retrieve the number of dynamic textboxes from the previous request
        int count = DynamicTextBoxes.Count;

        // Add one more textbox
        TextBox dynamicTextBox = new TextBox();
        TableRow dynamicRow = new TableRow();
        // The count is raised only when boxes already exist, so the new ID is built from a bumped
        // count.
        if (DynamicTextBoxes.Count > 0)
        {
            count = count + 1;
        }
        dynamicTextBox.ID = "dynamicTextBox_" + count + 1;
        dynamicTextBox.Text = "";
        // The empty first cell keeps the same two-cell row shape that btnAdd_Click relies on when
        // it reads only cell index 1.
        dynamicRow.Cells.Add(lblCell);
        TableCell TxtCell = new TableCell();
        TxtCell.Controls.Add(dynamicTextBox);
        dynamicRow.Cells.Add(TxtCell);
        DynamicTextBoxes.Add(dynamicTextBox.ID + ":" + dynamicTextBox.Text);
        // Writing the list back keeps the new box in place on the next postback.
        ViewState["DynamicTextBoxes"] = DynamicTextBoxes;
        FieldsPlaceholder.Controls.Add(dynamicRow);
    }

    private void GenerateTextBoxes(string editValue)
    {

        // A stored value such as "City, State" becomes two boxes holding "City" and "State", with
        // IDs dynamicTextBox_0 and dynamicTextBox_1.
        string[] items = editValue.Split(',');

        for (int i = 0; i < items.Length; i++)
        {
            TextBox dynamicTextBox = new TextBox();
            dynamicTextBox.ID = "dynamicTextBox_" + i;
            dynamicTextBox.Text = items[i].Trim();

            // Store the IDs of dynamically created text boxes in ViewState

            DynamicTextBoxes.Add(dynamicTextBox.ID + ":" + dynamicTextBox.Text.Trim());

            // Generate table cell and row
            TableRow dynamicRow = new TableRow();

            TableCell cellFirst = new TableCell();
            dynamicRow.Cells.Add(cellFirst);
            TableCell cell = new TableCell();

            // Add the dynamic text box to the row
            cell.Controls.Add(dynamicTextBox);

            // Add the row to the placeholder in your HTML page
            dynamicRow.Cells.Add(cell);
            FieldsPlaceholder.Controls.Add(dynamicRow);
        }
    }
    #region
    /// <summary>
    /// Shares the DynamicTextBoxes ViewState key with the string-list property below, but casts the
    /// stored value to a list of TextBox.
    /// </summary>
    private List<TextBox> ddynamicTextBoxes
    {
        get
        {
            if (ViewState["DynamicTextBoxes"] == null)
            {
                ViewState["DynamicTextBoxes"] = new List<TextBox>();
            }

            return (List<TextBox>)ViewState["DynamicTextBoxes"];
        }
        set
        {
            ViewState["DynamicTextBoxes"] = value;
        }
    }

    /// <summary>
    /// Reading this property creates and stores an empty list when none exists, so callers can add
    /// to it directly and the change is saved in ViewState.
    /// </summary>
    private List<string> DynamicTextBoxes
    {
        get
        {
            if (ViewState["DynamicTextBoxes"] == null)
            {
                ViewState["DynamicTextBoxes"] = new List<string>();
            }

            return (List<string>)ViewState["DynamicTextBoxes"];
        }
        set
        {
            ViewState["DynamicTextBoxes"] = value;
        }
    }
    #endregion

    private void RecreateDynamicControls()
    {

        // Clearing first avoids duplicate rows before each stored entry is rebuilt with its
        // earlier ID, so posted data matches the same control.
        FieldsPlaceholder.Controls.Clear();

        foreach (string dynamicTextBoxVal in DynamicTextBoxes)
        {
            // Splits each "id:text" entry; index 0 is the box ID and index 1 is the text saved
            // when the box was created.
            string[] arrValues = dynamicTextBoxVal.Split(':');

            string textboxId = arrValues[0];
            string textboxValue = arrValues[1];


            TableRow dynamicRow = new TableRow();
            TableCell lblCell = new TableCell();
            dynamicRow.Cells.Add(lblCell);


            // Create a new TextBox and preserve its value
            TextBox dynamicTextBox = new TextBox();
            dynamicTextBox.ID = textboxId;
            dynamicTextBox.Text = textboxValue;

            TableCell TxtCell = new TableCell();
            TxtCell.Controls.Add(dynamicTextBox);

            dynamicRow.Cells.Add(TxtCell);
            FieldsPlaceholder.Controls.Add(dynamicRow);

        }
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {


        OdbcConnection con = new OdbcConnection(connectionString);
        con.Open();
        try
        {

            String keyVal = "";
            // Iterate through the dynamically added controls
            foreach (Control control in FieldsPlaceholder.Controls)
            {
                if (control is TableRow)
                {
                    TableRow row = (TableRow)control;

                    // Iterate through cells in each row
                    foreach (Control cellControl in row.Cells[1].Controls) // Here index 1 is second cell(having values 2,3,4) 1st cell(having vlaue 1) will be skip
                    {
                        if (cellControl is TextBox)
                        {
                            TextBox textBox = (TextBox)cellControl;
                            keyVal = keyVal + textBox.Text.Trim() + ",";
                        }

                    }
                }
            }


            // All trailing commas are removed, so boxes "a", "b", "" give "a,b," and then "a,b".
            keyVal = keyVal.TrimEnd(new char[] { ',' });
            if (btnAdd.Text == "Update")
            {
                // ODBC binds "?" markers by position, so the parameter names below are ignored and
                // only the order of the two AddWithValue calls matters.
                strQuery = @"Update GeoLocationLookupConfiguration set LookUpFields = ? where [key] = ?";
                using (OdbcCommand cmd = new OdbcCommand(strQuery, con))
                {
                    cmd.Parameters.AddWithValue("@LookUpFields", keyVal);
                    cmd.Parameters.AddWithValue("@Key", txtKey.Text.Trim());
                    this.ID = Convert.ToString(cmd.ExecuteScalar());
                }
                // The audit text adds the new key and values to whatever "before" text an earlier
                // page placed in the session.
                valuesAfterOperation = (String)Session["valuesBeforeOperation"] + " AFTER Key=" + txtKey.Text.Trim() + ", Values=" + keyVal;
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], "", "", valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                // The startup script closes the pop-up and reloads the opener so its list shows
                // the saved row.
                ClientScript.RegisterStartupScript(GetType(), "ClosePopup", @"window.close(); window.opener.location.reload();", true);

            }
            else
            {
                //check for unique KEY
                String rtnVal1 = "select ID from GeoLocationLookupConfiguration where [Key] = ?";
                String rtnVal;
                using (OdbcCommand cmd = new OdbcCommand(rtnVal1, con))
                {
                    cmd.Parameters.AddWithValue("@Key", txtKey.Text.Trim());
                    // Convert.ToString gives an empty string when no row is found, which the check
                    // below treats as a free key.
                    rtnVal = Convert.ToString(cmd.ExecuteScalar());
                }
                if (rtnVal == "")
                {
                    // No column list is given, so the two values fill the table's columns in their
                    // declared order: key, then lookup fields.
                    rtnVal1 = "Insert Into GeoLocationLookupConfiguration values(?, ?)";
                    using (OdbcCommand cmd = new OdbcCommand(rtnVal1, con))
                    {
                        cmd.Parameters.AddWithValue("@Key", txtKey.Text.Trim());
                        cmd.Parameters.AddWithValue("@LookUpFields", keyVal);
                        rtnVal = Convert.ToString(cmd.ExecuteScalar());
                    }
                    valuesAfterOperation = (String)Session["valuesBeforeOperation"] + " AFTER Key=" + txtKey.Text.Trim() + ", Values=" + keyVal;
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], "", "", valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    ClientScript.RegisterStartupScript(GetType(), "ClosePopup", @"window.close(); window.opener.location.reload();", true);


                }
                else
                {
                    // A duplicate key leaves the pop-up open with a message and nothing is
                    // written.
                    lblerror.Text = "Key is already exists!!";
                    txtKey.Focus();
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddKey.aspx.cs, Page_load Event", ex.ToString());
            // On any error the pop-up stays open and shows a message. The details appear only in
            // the log.
            lblerror.Text = "Unable to save the data. Please try again.";

        }
        finally
        {
            // Closes the connection after success or any caught error.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

        }

    }

    /// <summary>
    /// Builds a comma-joined string of the placeholder's direct TextBox children and drops the
    /// final comma, giving "" when there are none.
    /// </summary>
    private string GetTextBoxValues()
    {

        StringBuilder sb = new StringBuilder();

        foreach (TextBox textBox in FieldsPlaceholder.Controls.OfType<TextBox>())
        {
            sb.Append(textBox.Text.Trim()).Append(",");
        }

        if (sb.Length > 0)
        {
            sb.Length -= 1; // Remove the last comma
        }

        return sb.ToString();
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closing happens in the browser through a script written into the response.
        string s = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(s);
    }

    /// <summary>
    /// Page_Load has already rebuilt the existing rows by the time this runs, so one more empty box
    /// is added after them.
    /// </summary>
    protected void btnAddMore_Click(object sender, EventArgs e)
    {
        GenerateBlankTextBox();
    }

}
