/*
 * Shows an add or edit form for one row of the table Tracker_N, where N comes from
 * Session["TrackerId"], and writes that row back with a built UPDATE or INSERT. The fields come
 * from DBO.TrackerColumns rows. CreateDynamicForm turns each row's DataValues text into a control
 * with ID 'txt'+ColumnName, and it runs on every request. On the first edit request,
 * fillSelectedValuesInControls loads the stored row and keeps a before-snapshot in Session. On
 * save, btnSave_Click checks TrackerAccessRights. Edit or Insert then read the values back through
 * RetriveControlValue and close the window on success.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

/// <summary>
/// Page whose input controls are almost all created at run time from column definitions rather than
/// declared in markup. It implements IRequiresSessionState so the handler gets read/write session
/// access. It depends on that for TrackerId, UserId, the ErrorLocation/ErrorPosition breadcrumbs
/// and the before-values snapshot that must survive from the first GET to the save postback.
/// </summary>
public class EditTracker : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Data helper used for every query on this page. ExecuteSQL and FillCombo return DataSets,
    /// ExecuteSQLQuery returns a success flag that Edit and Insert branch on, and Insert uses
    /// GetNextID's result as the new row's ID.
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// Used only through WriteToLog. The first argument names the page and method, and the second
    /// carries the full exception text including the stack trace.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Scratch SQL text shared by several methods. Each one assigns it before use, so its value
    /// between calls has no meaning and must not be relied on.
    /// </summary>
    string query = string.Empty;
    string UserId = string.Empty;
    /// <summary>
    /// Latest column-definition result. getDatasetForColumns assigns this field on every call, so
    /// any code that keeps iterating its rows across another getDatasetForColumns call needs its
    /// own reference, as RetriveControlValue does with dsVal.
    /// </summary>
    DataSet ds = new DataSet();
    string strConn = string.Empty;
    /// <summary>
    /// Audit text in the form 'Before Changes In table Tracker_N [ID]=id,' followed by
    /// '[Column]=value,' for each column, with NULL for blanks. The page object is rebuilt on each
    /// request, so this field is copied to Session for use on the later save postback.
    /// </summary>
    string valuesBeforeOperation = "";
    /// <summary>
    /// Built by Edit in the same '[Column]=value,' form, starting with 'After Changes In table
    /// Tracker_N [ID]=id,'. It is written to the audit log only after a successful update.
    /// </summary>
    string valuesAfterOperation = "";
    /// <summary>
    /// Only AddToAuditLog is called. Its arguments are the connection string, session ID, user id,
    /// message text, and a timestamp formatted MM/dd/yyyy hh:mm:ss.
    /// </summary>
    AreaTree auditTrail = new AreaTree();
    string auditlogString = string.Empty;
    OdbcConnection con;
    /// <summary>
    /// Id of the row being edited, parsed from the TrackerIdId query string. It stays 0 in add
    /// mode, and Edit uses it as the WHERE key.
    /// </summary>
    int TrackerIdId;
    /// <summary>
    /// Tracker number from Session["TrackerId"]. It selects both the column definitions
    /// (TrackerColumns.TrackerId) and the data table name Tracker_{TrackerId}. When the session
    /// value is missing it stays 0, and btnSave_Click then skips the rights lookup, so nothing can
    /// be saved.
    /// </summary>
    int TrackerId;
    OdbcDataReader rdr;
    /// <summary>
    /// True when a non-empty TrackerIdId query string is present. Page_Load sets it on every
    /// request, before any Click handler runs, so btnSave_Click and btnCancel_Click see the same
    /// mode the page was opened in.
    /// </summary>
    bool isEdit = false;
    /// <summary>
    /// Guard for CreateDynamicForm. Adding the generated controls twice in one request would give
    /// duplicate IDs, and ErrorMsg and SuccessMsg call CreateDynamicForm as well.
    /// </summary>
    bool formCreated = false;

    /// <summary>
    /// Fields bound by ID to controls declared in the page markup. The framework assigns them when
    /// it builds the control tree, before OnInit runs.
    /// </summary>
    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager1;
    /// <summary>
    /// Receives generated rows whose EditSequence is 1000 or less. tblDynamicRight receives the
    /// rest, so the sequence number also chooses the column of the two-column layout.
    /// </summary>
    protected HtmlTable tblDynamicLeft;
    protected HtmlTable tblDynamicRight;
    protected HtmlTable tblDynamic;
    /// <summary>
    /// Single message label written by ErrorMsg (red) and SuccessMsg (green). Each call replaces
    /// the previous text.
    /// </summary>
    protected Label lblMsg;
    protected Button btnSave;
    protected Button btnCancel;
    protected PlaceHolder PlaceHolder1;
    protected HtmlForm Form1;

    /// <summary>
    /// Runs on every request, and its order matters. TrackerId and TrackerIdId/isEdit must be set
    /// before CreateDynamicForm, which uses TrackerId to fetch the definitions. The controls must
    /// then exist before fillSelectedValuesInControls can find them by their 'txt'+ColumnName IDs.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Session breadcrumb that later methods overwrite, so after a failure it names the
            // last step entered rather than this event.
            Session["ErrorLocation"] = "EditTracker.aspx.cs, Page_Load Event";
            UserId = (string)(Session["UserId"]);
            // Connection string for queries sent through strConn. Other calls read the same
            // appSettings key directly, so both paths use one database.
            strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            // Hidden here and shown again at the top of CreateDynamicForm. A failure before the
            // CreateDynamicForm call below still reaches it through ErrorMsg, so the button
            // normally ends up visible.
            btnSave.Visible = false;

            if (Session["TrackerId"] != null)
            {
                // Going through Convert.ToString accepts a session value stored as either a string
                // or a number. A non-numeric value throws FormatException into the catch, leaving
                // TrackerId at 0.
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            }

            // An absent or empty TrackerIdId means add mode. A non-numeric value throws at the
            // parse before isEdit is set, so the catch shows the error and ErrorMsg builds the
            // form in add mode.
            if (!String.IsNullOrEmpty(Request.QueryString["TrackerIdId"]))
            {
                TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                isEdit = true;
            }
            // Only the first GET logs the mode and loads the stored row. On postback the stored
            // row is not reloaded, so it cannot overwrite what the user typed, which the framework
            // restores from view state and posted form data.
            if (!IsPostBack)
            {
                if (isEdit)
                {
                    // For TrackerId 7 and row 42, the logged text is 'Tracker: User clicked Edit
                    // button for table Tracker_7 and Id=42'.
                    auditlogString = string.Format("Tracker: User clicked Edit button for table Tracker_{0} and Id={1}",TrackerId,TrackerIdId);
                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], auditlogString, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                else
                {
                    // In add mode the message names only the table, e.g. 'Tracker: User clicked
                    // Add New button for table Tracker_7'.
                    auditlogString = string.Format("Tracker: User clicked Add New button for table Tracker_{0}", TrackerId);
                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], auditlogString, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                
                }
                    


                // The controls must exist before filling. fillSelectedValuesInControls looks each
                // one up by 'txt'+ColumnName and skips any column whose control it cannot find.
                CreateDynamicForm();
                if (isEdit)
                {
                    fillSelectedValuesInControls();
                }
            }
            else
            {
                // The controls must be rebuilt with the same IDs on every postback so their view
                // state and posted values attach to them before btnSave_Click runs. Without this,
                // RetriveControlValue would find no controls and collect no values.
                CreateDynamicForm();
            }
        }
        catch (Exception ex)
        {
            // If the failure came before CreateDynamicForm ran, ErrorMsg builds the form itself,
            // so the page still renders its fields under the red message.
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:Page_Load()", ex.ToString());
        }
    }

    /// <summary>
    /// Attaches Page_Load to the Load event. Doing it during Init guarantees the handler is in
    /// place before Load fires later in the page lifecycle.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new EventHandler(Page_Load);
    }

    #region Events ---------------------------------------------------
    /// <summary>
    /// Copies one stored row into the generated controls and builds the before-snapshot. It walks
    /// the same decision tree over DataValues as CreateDynamicForm (brace spec with a control mode,
    /// ':' list, '|' list, or plain text), so each control is cast to the type it was created as. A
    /// cast to any other type would throw InvalidCastException. No control exists for the ID
    /// column, so ID appears only in the snapshot prefix.
    /// </summary>
    private void fillSelectedValuesInControls()
    {
        try
        {

            // Re-checks both inputs itself. Called without a row id or a session tracker number,
            // it returns at once and leaves the Session snapshot as it was.
            if (String.IsNullOrEmpty(Request.QueryString["TrackerIdId"]) || (Session["TrackerId"] == null))
                return;
             TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
             TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));

                ds = new DataSet();
                Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
                ds = getDatasetForColumns(TrackerId);
                DataSet dsSingleValue = new DataSet();
                // 'top 1' with an id filter gives at most one row, and the guard below needs that
                // row. An unknown id leaves the controls empty and stores the snapshot as an empty
                // string.
                query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);
                dsSingleValue = objGen.ExecuteSQL(strConn, query);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 &&
                  dsSingleValue != null && dsSingleValue.Tables.Count > 0 && dsSingleValue.Tables[0].Rows.Count > 0)
                {
                    // Starts the snapshot, e.g. 'Before Changes In table Tracker_7 [ID]=42,'. Each
                    // column then appends '[Status]=Open,', or '[Status]=NULL,' when blank, so the
                    // finished text ends with a comma.
                    valuesBeforeOperation = string.Format("Before Changes In table Tracker_{0} [ID]={1},", TrackerId, TrackerIdId);

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string colName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                        string dataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string dataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);
                        // Rows with no column name or data type are skipped here and in
                        // RetriveControlValue. CreateDynamicForm only excludes ID, so such a row
                        // can still show a control whose value is never loaded or saved.
                        if (!String.IsNullOrEmpty(colName) && !String.IsNullOrEmpty(dataType))
                        {
                            #region "Control Creation"
                            if (!String.IsNullOrEmpty(dataValues))
                            {
                                if (dataValues.Contains("{"))
                                {

                                    // Strips the outer braces and splits on '],['. For
                                    // '{[A.Id],[A.Name],[],[1],[],[]}' the inner text is
                                    // '[A.Id],[A.Name],[],[1],[],[]'. The split gives '[A.Id',
                                    // 'A.Name', '', '1', '', ']', and the two Replace calls below
                                    // reduce the ends to 'A.Id' and ''. Field 3 holds the control
                                    // mode, so a spec with fewer than four fields throws
                                    // IndexOutOfRangeException into the catch.
                                    dataValues = dataValues.Substring(1, dataValues.Length - 2);
                                    string[] arrdataelements = dataValues.Split(new String[] { "],[" }, StringSplitOptions.None);

                                    if (arrdataelements.Length > 0)
                                    {
                                        arrdataelements[0] = arrdataelements[0].ToString().Replace("[", "");
                                        arrdataelements[arrdataelements.Length - 1] = arrdataelements[arrdataelements.Length - 1].ToString().Replace("]", "");
                                        String controlmode = arrdataelements[3].ToString();

                                        // Control modes match CreateDynamicForm: 0 TextBox, 1
                                        // DropDownList, 2 multi-select ListBox, 3 CheckBox, 4
                                        // CheckBoxList, 5 RadioButtonList, 6 Label. Any other text
                                        // is treated as a TextBox.
                                        switch (controlmode)
                                        {
                                            case "0":
                                                TextBox txtbox = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (txtbox != null)
                                                {
                                                    // A database NULL arrives as DBNull, whose ToString
                                                    // is empty, which routes it to the 'NULL' branch.
                                                    // Other values are shown as their own ToString
                                                    // renders them, with no date or number formatting
                                                    // applied.
                                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                                    if (!String.IsNullOrEmpty(txtval))
                                                    {
                                                        txtbox.Text = txtval;
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);

                                                    }
                                                    else
                                                    {
                                                        txtval = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                }
                                                break;
                                            case "1":
                                                DropDownList ddlselect = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (ddlselect != null)
                                                {
                                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                                    if (!String.IsNullOrEmpty(txtval))
                                                    {
                                                        // The value must match an item bound in
                                                        // CreateDynamicForm. A stored value with no matching
                                                        // item throws ArgumentOutOfRangeException, and the
                                                        // catch then stops the loop, so later columns stay
                                                        // unfilled and the snapshot is not stored.
                                                        ddlselect.SelectedValue = txtval;
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                    else
                                                    {
                                                        txtval = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                }
                                                break;
                                            case "2":
                                                ListBox listbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (listbox != null)
                                                {
                                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                                    if (!String.IsNullOrEmpty(txtval))
                                                    {
                                                        // Multi-select values are stored comma-separated,
                                                        // for example "A,B". Each part is matched against
                                                        // item value, which equals the text for inline
                                                        // lists.
                                                        string[] listboxval = txtval.Split(',');
                                                        foreach (string listboxitem in listboxval)
                                                        {
                                                            if (listbox.Items.FindByValue(listboxitem) != null)
                                                            {
                                                                listbox.Items.FindByValue(listboxitem).Selected = true;
                                                            }
                                                        }
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                    else
                                                    {
                                                        txtval = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                }
                                                break;
                                            case "3":
                                                CheckBox chkbx = (CheckBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (chkbx != null)
                                                {
                                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                                    if (!String.IsNullOrEmpty(txtval))
                                                    {
                                                        // Convert.ToBoolean accepts 'True' or 'False' in any
                                                        // case, which is what a bit value's ToString gives.
                                                        // Any other text throws into the catch below and
                                                        // ends the fill.
                                                        chkbx.Checked = Convert.ToBoolean(txtval);
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                    else
                                                    {
                                                        txtval = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                }
                                                break;
                                            case "4":
                                                CheckBoxList chkbxlst = (CheckBoxList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (chkbxlst != null)
                                                {
                                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                                    if (!String.IsNullOrEmpty(txtval))
                                                    {
                                                        // Stored as item values joined by commas, e.g. 'A,C'
                                                        // selects items A and C. Parts with no matching item
                                                        // are ignored.
                                                        string[] chkboxetval = txtval.Split(',');
                                                        foreach (string chkboxitem in chkboxetval)
                                                        {
                                                            if (chkbxlst.Items.FindByValue(chkboxitem) != null)
                                                            {
                                                                chkbxlst.Items.FindByValue(chkboxitem).Selected = true;
                                                            }
                                                        }
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                    else
                                                    {
                                                        txtval = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                }
                                                break;
                                            case "5":
                                                RadioButtonList radiobtnlst = (RadioButtonList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (radiobtnlst != null)
                                                {
                                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                                    if (!String.IsNullOrEmpty(txtval))
                                                    {
                                                        // As with the dropdown, a stored value outside the
                                                        // bound items throws ArgumentOutOfRangeException
                                                        // into the catch.
                                                        radiobtnlst.SelectedValue = txtval;
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                    else
                                                    {
                                                        txtval = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                }
                                                break;
                                            case "6":
                                                Label lbl = (Label)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (lbl != null)
                                                {
                                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                                    if (!String.IsNullOrEmpty(txtval))
                                                    {
                                                        // A Label only displays the value. Its Text is kept
                                                        // in view state, so RetriveControlValue reads the
                                                        // same text back on save and writes it to the column
                                                        // unchanged.
                                                        lbl.Text = txtval;
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                    else
                                                    {
                                                        txtval = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                }
                                                break;
                                            default:
                                                TextBox txtdefaultbox = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (txtdefaultbox != null)
                                                {
                                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                                    if (!String.IsNullOrEmpty(txtval))
                                                    {
                                                        txtdefaultbox.Text = txtval;
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                    else
                                                    {
                                                        txtval = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }

                                else if (dataValues.Contains(":"))
                                {
                                    // Plain ':' lists are bound with identical text and value per
                                    // item, so the stored string selects its item by exact,
                                    // case-sensitive match.
                                    DropDownList ddlselect = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                    if (ddlselect != null)
                                    {
                                        string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                        if (!String.IsNullOrEmpty(txtval))
                                        {
                                            ddlselect.SelectedValue = txtval;
                                            valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                        }
                                        else
                                        {
                                            txtval = "NULL";
                                            valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                        }
                                    }
                                }
                                else if (dataValues.Contains("|"))
                                {
                                    ListBox listbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                    if (listbox != null)
                                    {
                                        string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                        if (!String.IsNullOrEmpty(txtval))
                                        {
                                            string[] listboxval = txtval.Split(',');
                                            foreach (string listboxitem in listboxval)
                                            {
                                                // ListItem equality compares both Text and Value,
                                                // and new ListItem(s) sets both to s. This finds
                                                // items from '|' lists because CreateDynamicForm
                                                // binds the same piece to both fields.
                                                if (listbox.Items.Contains(new ListItem(listboxitem)))
                                                {
                                                    listbox.Items.FindByText(listboxitem).Selected = true;
                                                }
                                            }
                                            valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                        }
                                        else
                                        {
                                            txtval = "NULL";
                                            valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Columns with no DataValues are free-text boxes. Their stored
                                // value is shown as its ToString renders it.
                                TextBox txtbox = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                if (txtbox != null)
                                {
                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                    if (!String.IsNullOrEmpty(txtval))
                                    {
                                        txtbox.Text = txtval;
                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                    }
                                    else
                                    {
                                        txtval = "NULL";
                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                    }
                                }
                            }
                        }
                        #endregion



                    }
                }


                // This method runs only on the first GET, so the snapshot must live in Session
                // until the save postback. btnSave_Click removes it in finally, so only the first
                // save click after opening the page has it available.
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
            

        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:fillValuesInControls()", ex.ToString());
        }
    }

    /// <summary>
    /// Does the same work as fillSelectedValuesInControls, but for ':' and '|' lists it builds and
    /// binds the item list itself before selecting the stored value. It handles only those two list
    /// forms and plain text boxes, and in the dropdown case it adds the 'Select Value' item again
    /// when the stored value is blank.
    /// </summary>
    private void fillValuesInControls()
    {
        try
        {

            if (String.IsNullOrEmpty(Request.QueryString["TrackerIdId"]) || (Session["TrackerId"] == null))
                return;
            TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
            TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            ds = new DataSet();
            Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
            ds = getDatasetForColumns(TrackerId);
            DataSet dsSingleValue = new DataSet();
            query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);
            dsSingleValue = objGen.ExecuteSQL(strConn, query);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 &&
              dsSingleValue != null && dsSingleValue.Tables.Count > 0 && dsSingleValue.Tables[0].Rows.Count > 0)
            {
                valuesBeforeOperation = string.Format("Before Changes In table Tracker_{0} [ID]={1},", TrackerId, TrackerIdId);

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    string colName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                    string dataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                    string dataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);
                    if (!String.IsNullOrEmpty(colName) && !String.IsNullOrEmpty(dataType))
                    {
                        #region "Control Creation"
                        if (!String.IsNullOrEmpty(dataValues))
                        {
                            if (dataValues.Contains(":"))
                            {


                                // 'Low:Medium:High' gives three rows whose ID and VALUE are the
                                // same piece, so each item's text equals its value.
                                string[] arrdataelements = dataValues.Split(':');
                                DataTable dtddl = new DataTable();
                                dtddl.Columns.Add("ID", typeof(string));
                                dtddl.Columns.Add("VALUE", typeof(string));
                                for (int j = 0; j < arrdataelements.Length; j++)
                                {
                                    dtddl.Rows.Add(Convert.ToString(arrdataelements[j]), Convert.ToString(arrdataelements[j]));
                                }
                                DropDownList ddlselect = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                if (ddlselect != null)
                                {
                                    ddlselect.DataSource = dtddl;
                                    ddlselect.DataTextField = "ID";
                                    ddlselect.DataValueField = "VALUE";
                                    // DataBind clears and refills the items from DataSource,
                                    // removing any 'Select Value' item added earlier. That is why
                                    // the blank branch below inserts it again after binding.
                                    ddlselect.DataBind();
                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                    if (!String.IsNullOrEmpty(txtval))
                                    {
                                        ddlselect.SelectedValue = txtval;
                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                    }
                                    else
                                    {
                                        txtval = "NULL";
                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                        // Inserted at index 0 after binding, so the placeholder is
                                        // the selected item. RetriveControlValue then reads
                                        // 'Select Value', which Edit and Insert turn into NULL.
                                        ddlselect.Items.Insert(0, "Select Value");
                                    }
                                }
                            }
                            else if (dataValues.Contains("|"))
                            {
                                string[] arrdataelements = dataValues.Split('|');
                                DataTable dtlst = new DataTable();
                                dtlst.Columns.Add("ID", typeof(string));
                                dtlst.Columns.Add("VALUE", typeof(string));
                                for (int j = 0; j < arrdataelements.Length; j++)
                                {
                                    dtlst.Rows.Add(Convert.ToString(arrdataelements[j]), Convert.ToString(arrdataelements[j]));
                                }
                                ListBox listbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                if (listbox != null)
                                {
                                    listbox.DataSource = dtlst;
                                    listbox.DataTextField = "ID";
                                    listbox.DataValueField = "VALUE";
                                    listbox.DataBind();
                                    string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                    if (!String.IsNullOrEmpty(txtval))
                                    {
                                        // Each comma-separated stored part is matched by text
                                        // against the freshly bound items. Parts not in the list
                                        // are skipped and still appear in the snapshot text.
                                        string[] listboxval = txtval.Split(',');
                                        foreach (string listboxitem in listboxval)
                                        {
                                            if (listbox.Items.Contains(new ListItem(listboxitem)))
                                            {
                                                listbox.Items.FindByText(listboxitem).Selected = true;
                                            }
                                        }
                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                    }
                                    else
                                    {
                                        txtval = "NULL";
                                        valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                    }
                                }
                            }
                        }
                        else
                        {
                            TextBox txtbox = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                            if (txtbox != null)
                            {
                                string txtval = Convert.ToString(dsSingleValue.Tables[0].Rows[0][colName].ToString());
                                if (!String.IsNullOrEmpty(txtval))
                                {
                                    txtbox.Text = txtval;
                                    valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                }
                                else
                                {
                                    txtval = "NULL";
                                    valuesBeforeOperation += string.Format("[{0}]={1},", colName, txtval);
                                }
                            }
                        }
                        #endregion
                    }
                }
            }
            Session["valuesBeforeOperation"] = valuesBeforeOperation;
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:fillValuesInControls()", ex.ToString());
        }
    }

    /// <summary>
    /// Binds the current tracker's inline ':' and '|' lists into the existing controls without
    /// selecting anything. The guard below also requires non-empty DataValues. Dropdowns get the
    /// 'Select Value' item at index 0 after binding; list boxes get no placeholder.
    /// </summary>
    private void fillValuesInDropdownControls()
    {
        try
        {


            if (Session["TrackerId"] != null)
            {
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
                ds = new DataSet();
                Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
                ds = getDatasetForColumns(TrackerId);

                // Column definitions are required. With no rows, or with a failed lookup returning
                // an empty DataSet, no control is touched.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 )
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string colName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                        string dataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string dataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);
                        if (!String.IsNullOrEmpty(colName) && !String.IsNullOrEmpty(dataType) && !String.IsNullOrEmpty(dataValues))
                        {
                            #region "Control Creation"
                            if (dataValues.Contains(":"))
                            {

                                string[] arrdataelements = dataValues.Split(':');
                                DataTable dtddl = new DataTable();
                                dtddl.Columns.Add("ID", typeof(string));
                                dtddl.Columns.Add("VALUE", typeof(string));
                                for (int j = 0; j < arrdataelements.Length; j++)
                                {
                                    dtddl.Rows.Add(Convert.ToString(arrdataelements[j]), Convert.ToString(arrdataelements[j]));
                                }
                                DropDownList ddlselect = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                if (ddlselect != null)
                                {
                                    ddlselect.DataSource = dtddl;
                                    ddlselect.DataTextField = "ID";
                                    ddlselect.DataValueField = "VALUE";
                                    ddlselect.DataBind();
                                    ddlselect.Items.Insert(0, "Select Value");
                                }
                            }
                            else if (dataValues.Contains("|"))
                            {
                                string[] arrdataelements = dataValues.Split('|');
                                DataTable dtlst = new DataTable();
                                dtlst.Columns.Add("ID", typeof(string));
                                dtlst.Columns.Add("VALUE", typeof(string));
                                for (int j = 0; j < arrdataelements.Length; j++)
                                {
                                    dtlst.Rows.Add(Convert.ToString(arrdataelements[j]), Convert.ToString(arrdataelements[j]));
                                }
                                ListBox listbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                if (listbox != null)
                                {
                                    listbox.DataSource = dtlst;
                                    listbox.DataTextField = "ID";
                                    listbox.DataValueField = "VALUE";
                                    listbox.DataBind();

                                }
                            }
                            #endregion



                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:fillValuesInDropdownControls()", ex.ToString());
        }
    }
    #endregion ------------------------------------

    #region -------------- Functions --------------

    /// <summary>
    /// Despite the parameter name, callers pass a column's SQL data type text. The match is a
    /// case-insensitive substring test: 'nvarchar(50)' and 'datetime' give true, while 'int',
    /// 'bit', 'char(10)', null and '' give false. Insert quotes the value when this returns true.
    /// </summary>
    protected bool isStringOrDateDataType(string columnName)
    {


        if (!String.IsNullOrEmpty(columnName))
        {
            if (columnName.ToUpper().Contains("VARCHAR") || columnName.ToUpper().Contains("DATE"))
                return true;
            return false;

        }
        return false;
    }

    /// <summary>
    /// Returns the text unchanged if it parses as a plain decimal (sign and decimal point only,
    /// invariant culture). Otherwise it returns a quoted literal with single quotes doubled.
    /// Examples: '-12.5' stays -12.5; '1,000', ' 5' and '1e3' fail the parse and become '1,000', '
    /// 5' and '1e3' in quotes; ab'c becomes 'ab''c'; an empty string becomes ''.
    /// </summary>
    private string ToSqlNumber(string value)
    {
        decimal number;
        if (decimal.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out number))
            return value;
        return "'" + value.Replace("'", "''") + "'";
    }

    /// <summary>
    /// Builds the form if it is not built yet, then shows the message in red. Any exception here is only logged, so
    /// the caller's own catch is never re-entered.
    /// </summary>
    protected void ErrorMsg(string value)
    {
        try
        {
            // formCreated is set before CreateDynamicForm's try. When this is reached from
            // CreateDynamicForm's own catch, the call returns at once, so the two methods cannot
            // recurse.
            CreateDynamicForm();
            if (!String.IsNullOrEmpty(value))
            {
                lblMsg.Text = value;

                lblMsg.ForeColor = Color.Red;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EditTracker.aspx.cs:ErrorMsg()", ex.ToString());
        }
    }

    /// <summary>
    /// Same steps as ErrorMsg with green text. Edit and Insert close the window on success rather
    /// than showing a message. Its log tag reuses the ErrorMsg name.
    /// </summary>
    protected void SuccessMsg(string value)
    {
        try
        {
            CreateDynamicForm();
            if (!String.IsNullOrEmpty(value))
            {
                lblMsg.Text = value;
                lblMsg.ForeColor = Color.Green;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EditTracker.aspx.cs:ErrorMsg()", ex.ToString());
        }
    }

    /// <summary>
    /// Response.Write sends the script ahead of the page's rendered HTML, because it runs during
    /// event handling, before Render. The browser runs it as the response loads and closes the
    /// window.
    /// </summary>
    protected void closeCurrentPage()
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }


    #endregion -------------------------------

    #region --------------- Page Events -------------
    /// <summary>
    /// Reads the user's TrackerAccessRights row for this tracker, then runs Edit or Insert only if
    /// the matching right is granted. The locals isAdd and isEdit hold those rights, and
    /// this.isEdit, set from the query string in Page_Load, picks the mode. With TrackerId 0, no
    /// rights row or the right not granted, nothing is saved, no message appears and the window
    /// stays open.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            bool isAdd = false;
            bool isEdit = false;

            if (TrackerId > 0)
            {
                // The user id is embedded as a quoted literal with single quotes doubled, so ab'c
                // becomes 'ab''c'. Only the first matching row is read.
                query = string.Format("Select top 1 * from dbo.TrackerAccessRights where UserId='{0}' and TrackerId={1}", Convert.ToString(Session["UserID"]).Replace("'", "''"), TrackerId);
                DataSet userrightsds = new DataSet();
                userrightsds = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

                    if (userrightsds != null && userrightsds.Tables.Count > 0 && userrightsds.Tables[0].Rows.Count > 0)
                    {
                        DataTable userrightsdt = userrightsds.Tables[0];

                        // A NULL or empty IsEdit counts as no right. Otherwise Convert.ToBoolean
                        // accepts a bit value or 'True'/'False' text, and anything else throws
                        // into the catch.
                        if (!(String.IsNullOrEmpty(Convert.ToString(userrightsdt.Rows[0]["IsEdit"]))) && (Convert.ToBoolean(userrightsdt.Rows[0]["IsEdit"])))
                            isEdit = true;
                        
                        if (!(String.IsNullOrEmpty(Convert.ToString(userrightsdt.Rows[0]["IsAdd"]))) && (Convert.ToBoolean(userrightsdt.Rows[0]["IsAdd"])))
                            isAdd = true;
                  }
            }

            Session["ErrorLocation"] = "EditTracker.aspx.cs, btnSave_Click Event";

            // this.isEdit is the page mode from the query string, while the local isEdit above is
            // the edit right. Both must be true for Edit to run.
            if (this.isEdit)
            {

                if(isEdit)
                    Edit();
            }
            else
            {                            
                if(isAdd)
                    Insert();                            
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:btnSave_Click()", ex.ToString());
        }
        finally
        {
            // Runs after Edit has written the snapshot to the audit log, and also when neither
            // action ran or one failed. The snapshot therefore serves at most one save click.
            Session.Remove("valuesBeforeOperation");
        }
    }

    /// <summary>
    /// Builds one UPDATE for row TrackerIdId from the posted control values and runs it. VARCHAR
    /// and DATE types get quoted literals, other types go through ToSqlNumber, and blank or 'Select
    /// Value' becomes NULL. Only after a successful update does it write the session
    /// before-snapshot and the new after-snapshot as two audit entries and close the window.
    /// </summary>
    private void Edit()
    {
        DataTable dtValues = new DataTable();
        try
        {
            query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);

            // The table name is taken from TrackerId before the re-read below. Page_Load already
            // set it from the same session value, so both statements name the same table.
            string updQry = string.Format("UPDATE DBO.Tracker_{0} SET ", TrackerId);
            TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
            TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            ds = new DataSet();
            Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns";
            // RetriveControlValue needs the controls rebuilt by Page_Load with posted values
            // applied. It returns a row per found control plus an ID row.
            dtValues = RetriveControlValue(TrackerId);
            query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);

            if ((dtValues != null) && (dtValues.Rows.Count > 0))
            {
                valuesAfterOperation = string.Format("After Changes In table Tracker_{0} [ID]={1},", TrackerId, TrackerIdId);

                for (int i = 0; i < dtValues.Rows.Count; i++)
                {
                    string colName = dtValues.Rows[i]["ColumnName"].ToString();
                    // ID is the WHERE key and is never assigned. The ID row from
                    // RetriveControlValue is skipped here.
                    if (!String.IsNullOrEmpty(colName) && colName != "ID")
                    {
                        string colValue = Convert.ToString(dtValues.Rows[i]["ColumnValue"]);
                        string dataType = Convert.ToString(dtValues.Rows[i]["DataType"]);

                        // 'Select Value' is both the text and the value of the placeholder item
                        // inserted into dropdowns (Items.Insert with a string sets both). Leaving
                        // or choosing it clears the column.
                        if (String.IsNullOrEmpty(colValue) || colValue.Equals("Select Value"))
                            colValue = "";
                        if (!String.IsNullOrEmpty(colValue))
                        {
                            valuesAfterOperation += string.Format("[{0}]={1},", colName, colValue);
                        }
                        else
                        {
                            valuesAfterOperation += string.Format("[{0}]={1},", colName, "NULL");

                        }
                        if (!String.IsNullOrEmpty(dataType) && !String.IsNullOrEmpty(colName))
                        {
                            if (!String.IsNullOrEmpty(colValue))
                            {
                                // With dataType 'nvarchar(100)' and value It's, this appends
                                // [Note]='It''s',. With 'int' and 12 it appends [Qty]=12,. With
                                // 'int' and abc it appends [Qty]='abc',.
                                if (dataType.ToUpper().Contains("VARCHAR") || dataType.ToUpper().Contains("DATE"))
                                {
                                    updQry += string.Format("[{0}]='{1}',", colName, colValue.Replace("'", "''"));
                                }
                                else
                                {
                                    updQry += "[" + colName + "]=" + ToSqlNumber(colValue) + ",";
                                }
                            }
                            else
                            {
                                // A blank value writes NULL, so clearing a field clears the
                                // column. CheckBoxes always post '1' or '0' and never take this
                                // branch.
                                colValue = "NULL";
                                updQry += "[" + colName + "]=" + colValue + ",";

                            }


                        }
                    }
                }
            }
            // Drops the loop's trailing comma, then appends LastEditDate as a quoted 'yyyy-MM-dd
            // HH:mm:ss' server-local timestamp and the key. A finished statement reads like:
            // UPDATE DBO.Tracker_7 SET [Status]='Open',[Qty]=12,LastEditDate='…' WHERE [id]=42.
            updQry = updQry.Substring(0, updQry.Length - 1);
            updQry = updQry + ",LastEditDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            updQry = updQry + " WHERE [id]=" + TrackerIdId;



            Session["ErrorPosition"] = "Before auditTrail.AddToAuditLog BeforeValues";

            Session["ErrorPosition"] = "Before executing Update Statement";

            // The helper reports success as a bool, so a failed update shows the generic message
            // below instead of throwing.
            bool flag = objGen.ExecuteSQLQuery(strConn, updQry);

            if (flag)
            {

                // The before entry comes from Session, filled by fillSelectedValuesInControls on
                // the first GET; the after entry comes from this request. Both are written only
                // when the update reports success, and before the window-closing script is
                // emitted.
                auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                closeCurrentPage();
            }
            else
            {
                ErrorMsg("Error while Updating,Please check log.");
            }
            Session["ErrorPosition"] = "After auditTrail.AddToAuditLog BeforeValues";
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:Edit()", ex.ToString());
        }
    }

    /// <summary>
    /// Builds an INSERT from the posted values with an explicit ID from GetNextID and a
    /// LastEditDate timestamp. It needs at least two non-blank values. The ID normally supplies
    /// one, so at least one user field must be filled. Unlike Edit it writes no audit entries, and
    /// on success it only closes the window.
    /// </summary>
    private void Insert()
    {

        DataTable dtValues = new DataTable();
        try
        {
            string strColumns = string.Empty;
            string strVals = string.Empty;
            TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            dtValues = RetriveControlValue(TrackerId);
            ds = new DataSet();
            Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns";
            // The next ID is fetched before the values are checked, so it is requested even when
            // the insert is refused for empty input.
            int nextId = objGen.GetNextID(strConn, string.Format("Tracker_{0}",TrackerId), "ID");
            int filledCount = 0;
            if (dtValues != null && dtValues.Rows.Count > 0)
            {
                for (int i = 0; i < dtValues.Rows.Count; i++)
                {
                    string colName = Convert.ToString(dtValues.Rows[i]["ColumnName"]);
                    if (!String.IsNullOrEmpty(colName))
                    {
                        string colValue = Convert.ToString(dtValues.Rows[i]["ColumnValue"]);
                        string dataType = Convert.ToString(dtValues.Rows[i]["DataType"]);
                        // The form has no ID control, so this row is the separate ID entry
                        // RetriveControlValue adds. Its value is replaced with the new ID here.
                        // The check is case-sensitive.
                        if (colName == "ID")
                            colValue = Convert.ToString(nextId);

                        if (String.IsNullOrEmpty(colValue) || colValue.Equals("Select Value"))
                            colValue = "";

                        if (!String.IsNullOrEmpty(colValue))
                        {
                            filledCount++;
                            strColumns += "[" + colName + "],";
                            // String and date types become quoted literals with quotes doubled.
                            // Everything else goes through ToSqlNumber, which quotes non-numeric
                            // text.
                            if (isStringOrDateDataType(dataType))
                                strVals += string.Format("'{0}',", colValue.Replace("'", "''"));
                            else
                                strVals += string.Format("{0},", ToSqlNumber(colValue));
                        }
                        else
                        {
                            // Blank columns are still listed with NULL, so every collected column
                            // appears in the statement.
                            colValue = "NULL";
                            strColumns += "[" + colName + "],";
                            strVals += string.Format("{0},", colValue);
                        }
                    }
                }
                // filledCount includes the ID set above. ID plus one filled field gives 2 and the
                // insert runs. ID alone gives 1, and the user sees 'Please fill the details!'. If
                // no rows were collected, neither the insert nor a message happens.
                if (filledCount > 1)
                {
                    string sqlQry = string.Format("Insert into DBO.Tracker_{0} (", TrackerId);
                    // LastEditDate is appended after the loop and the trailing commas are trimmed.
                    // The statement reads like: Insert into DBO.Tracker_7
                    // ([ID],[Status],[Qty],[LastEditDate]) values(43,'Open',NULL,'…').
                    strColumns += "[LastEditDate],";
                    strVals += string.Format("'{0}',", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    strColumns = strColumns.Substring(0, strColumns.Length - 1);
                    strVals = strVals.Substring(0, strVals.Length - 1);
                    strColumns = strColumns + ")";
                    sqlQry = sqlQry + strColumns + " values(" + strVals + ")";
                    bool flag = objGen.ExecuteSQLQuery(strConn, sqlQry);
                    if (flag)
                    {
                        closeCurrentPage();
                    }
                    else
                    {
                        ErrorMsg("Error while Inserting,Please check log.");
                    }
                }
                else
                {
                    ErrorMsg("Please fill the details!");
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:Insert()", ex.ToString());
        }
    }

    /// <summary>
    /// Reads each generated control's current value into rows of ColumnName, ColumnValue and
    /// DataType. It walks the same decision tree as CreateDynamicForm so each control is cast to
    /// the type it was built as, and it loads definitions by the TrackerId field. CheckBox gives
    /// '1' or '0'. CheckBoxList and '|' ListBox values are joined by commas with the trailing comma
    /// removed. A mode-2 ListBox keeps the trailing comma, e.g. 'A,B,'.
    /// </summary>
    private DataTable RetriveControlValue(int id)
    {
        string colValue = string.Empty;
        DataTable dtValue = new DataTable();
        dtValue.Columns.Add("ColumnName");
        dtValue.Columns.Add("ColumnValue");
        dtValue.Columns.Add("DataType");
        try
        {
            // A local DataSet keeps these rows in hand while the loop runs, even though
            // getDatasetForColumns also overwrites the shared ds field.
            DataSet dsVal = getDatasetForColumns(TrackerId);

            if (dsVal != null && dsVal.Tables.Count > 0 && dsVal.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsVal.Tables[0].Rows.Count; i++)
                {
                    string colName = Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]);
                    string dataType = Convert.ToString(dsVal.Tables[0].Rows[i]["DataType"]);
                    string dataValues = Convert.ToString(dsVal.Tables[0].Rows[i]["DataValues"]);
                    if (!String.IsNullOrEmpty(colName) && !String.IsNullOrEmpty(dataType))
                    {
                        #region "Control Creation"
                        if (!String.IsNullOrEmpty(dataValues))
                        {
                            if (dataValues.Contains("{"))
                            {

                                dataValues = dataValues.Substring(1, dataValues.Length - 2);
                                string[] arrdataelements = dataValues.Split(new String[] { "],[" }, StringSplitOptions.None);

                                if (arrdataelements.Length > 0)
                                {
                                    arrdataelements[0] = arrdataelements[0].ToString().Replace("[", "");
                                    arrdataelements[arrdataelements.Length - 1] = arrdataelements[arrdataelements.Length - 1].ToString().Replace("]", "");
                                    String controlmode = arrdataelements[3].ToString();

                                    switch (controlmode)
                                    {
                                        case "0":
                                            TextBox txtbox = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                                            if (txtbox != null)
                                            {
                                                colValue = txtbox.Text;
                                                dtValue.Rows.Add(colName, colValue, dataType);
                                            }
                                            break;
                                        case "1":
                                            DropDownList ddlselect = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                                            if (ddlselect != null)
                                            {
                                                // A DropDownList always has an item selected. An
                                                // untouched one returns the 'Select Value'
                                                // placeholder, which Edit and Insert treat as blank.
                                                colValue = ddlselect.SelectedValue;
                                                dtValue.Rows.Add(colName, colValue, dataType);
                                            }
                                            break;
                                        case "2":
                                            ListBox listbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                                            if (listbox != null)
                                            {
                                                colValue = "";
                                                foreach (ListItem item in listbox.Items)
                                                {
                                                    if (item.Selected)
                                                        colValue = colValue + item.Value + ',';
                                                }
                                                dtValue.Rows.Add(colName, colValue, dataType);
                                                break;
                                            }
                                            break;
                                        case "3":
                                            CheckBox chkbx = (CheckBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                                            if (chkbx != null)
                                            {
                                                if (chkbx.Checked)
                                                    colValue = "1";
                                                else
                                                    colValue = "0";
                                                dtValue.Rows.Add(colName, colValue, dataType);
                                            }
                                            break;
                                        case "4":
                                            CheckBoxList chkbxlst = (CheckBoxList)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                                            if (chkbxlst != null)
                                            {
                                                colValue = "";
                                                foreach (ListItem item in chkbxlst.Items)
                                                {
                                                    if (item.Selected)
                                                        colValue = colValue + item.Value + ',';
                                                }
                                                // Trims the trailing comma: 'A,C,' becomes 'A,C' and
                                                // 'A,' becomes 'A'. With nothing selected the value
                                                // stays ''.
                                                if (colValue.Length > 1)
                                                    colValue = colValue.Substring(0, colValue.Length - 1);
                                                dtValue.Rows.Add(colName, colValue, dataType);
                                                break;
                                            }
                                            break;
                                        case "5":
                                            RadioButtonList radiobtnlst = (RadioButtonList)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                                            if (radiobtnlst != null)
                                            {
                                                // A RadioButtonList with nothing chosen returns an
                                                // empty SelectedValue, which the save paths turn
                                                // into NULL.
                                                colValue = radiobtnlst.SelectedValue;
                                                dtValue.Rows.Add(colName, colValue, dataType);
                                            }
                                            break;
                                        case "6":
                                            Label lbl = (Label)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                                            if (lbl != null)
                                            {
                                                colValue = lbl.Text;
                                                dtValue.Rows.Add(colName, colValue, dataType);
                                            }
                                            break;
                                        default:
                                            TextBox txtdefaultbox = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                                            if (txtdefaultbox != null)
                                            {
                                                colValue = txtdefaultbox.Text;
                                                dtValue.Rows.Add(colName, colValue, dataType);
                                            }
                                            break;
                                    }
                                }
                            }

                            else if (dataValues.Contains(":"))
                            {
                                DropDownList ddlselect = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                                if (ddlselect != null)
                                {
                                    colValue = ddlselect.SelectedValue;
                                    dtValue.Rows.Add(colName, colValue, dataType);
                                }
                            }
                            else if (dataValues.Contains("|"))
                            {
                                ListBox listbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                                if (listbox != null)
                                {
                                    colValue = "";
                                    foreach (ListItem item in listbox.Items)
                                    {
                                        if (item.Selected)
                                            colValue = colValue + item.Value + ',';
                                    }
                                    if (colValue.Length > 1)
                                        colValue = colValue.Substring(0, colValue.Length - 1);

                                    dtValue.Rows.Add(colName, colValue, dataType);
                                }
                            }
                        }
                        else
                        {
                            TextBox txtbox = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dsVal.Tables[0].Rows[i]["ColumnName"]));
                            if (txtbox != null)
                            {
                                colValue = txtbox.Text;
                                dtValue.Rows.Add(colName, colValue, dataType);
                            }
                        }
                        #endregion
                    }
                    // Adds the key column, which has no control. Its value is whatever colValue
                    // last held. Insert replaces it with the next ID and Edit skips the ID column,
                    // so that value is not written.
                    if ((!String.IsNullOrEmpty(colName)) && (colName.ToUpper() == "ID"))
                        dtValue.Rows.Add(colName, colValue, dataType);
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:RetriveControlValue()", ex.ToString());
        }
        // If an exception occurs, the rows collected before it are still returned, and the caller
        // continues with them.
        return dtValue;
    }

    /// <summary>
    /// Logs which mode was cancelled and closes the window without saving. isEdit, TrackerId and
    /// TrackerIdId are already set, because Page_Load runs before click handlers.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        if (isEdit)
        {
            // For TrackerId 7 and row 42, the message is 'Tracker: User clicked Cancel button for
            // table Tracker_7 in Edit Mode for ID=42'.
            auditlogString = string.Format("Tracker: User clicked Cancel button for table Tracker_{0} in Edit Mode for ID={1}", TrackerId, TrackerIdId);
        }
        else
        {
            auditlogString = string.Format("Tracker: User clicked Cancel button for table Tracker_{0} in Add New Mode", TrackerId);

        }
        auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], auditlogString, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

        closeCurrentPage();
    }

    /// <summary>
    /// Builds one table row per column definition except ID: a label cell plus a control cell whose
    /// control type comes from DataValues. The row goes to the left or right table by EditSequence.
    /// Each control gets the ID 'txt'+ColumnName, which every other method uses to find it, and
    /// view state is enabled so values persist across postbacks. It runs at most once per request.
    /// </summary>
    private void CreateDynamicForm()
    {
        DataSet dsItems = new DataSet();
        // formCreated is set before the try, so the ErrorMsg call in the catch, which calls back
        // into this method, returns at once. It also stops a second build from adding controls
        // with duplicate IDs.
        if (formCreated)
            return;
        formCreated = true;
        try
        {
            btnSave.Visible = true;

            Session["ErrorLocation"] = "EditTracker.aspx.cs, CreateDynamicForm Event";

            ds = new DataSet();
            Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
            ds = getDatasetForColumns(TrackerId);
            Session["ErrorPosition"] = "After getting ds from getDatasetForColumns()";

            HtmlTableRow rowRecord = new HtmlTableRow();

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    dsItems = new DataSet();
                    // The key column gets no control. The match is case-sensitive, so only a
                    // column named exactly 'ID' is skipped. The ToUpper checks below disable the
                    // control of a column named, for example, 'Id'.
                    if (!Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]).Equals("ID"))
                    {
                        string dataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string dataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);
                        // getDatasetForColumns returns NULL sequences as 999, so columns without a
                        // sequence land in the left table.
                        int editSeq = Convert.ToInt32(ds.Tables[0].Rows[i]["EditSequence"]);

                        //Row Creation
                        rowRecord = new HtmlTableRow();
                        rowRecord.EnableViewState = true;
                        // Attributes.Add only adds a rendered HTML attribute. The row is already a
                        // server control because it is created in code and added to the server
                        // table.
                        rowRecord.Attributes.Add("runat", "server");

                        //Label Cell
                        HtmlTableCell cellLblRecord = new HtmlTableCell();
                        cellLblRecord.Width = "200px";
                        cellLblRecord.Align = "Left";

                        Label lblRecord = new Label();
                        // Label IDs use the definition index, so they match between requests only
                        // while the definition list and its order stay the same.
                        lblRecord.ID = "lbl" + i.ToString();

                        if (dataType != null && dataType.ToUpper().Contains("DATE"))
                        {
                            // Shows today's date in dd MMM yyyy form as a sample. The label reads
                            // like 'DueDate(Format like …):'.
                            string dateFormat = System.DateTime.Now.ToString("dd MMM yyyy");
                            lblRecord.Text = ds.Tables[0].Rows[i]["ColumnName"].ToString() + "(Format like " + dateFormat + "):";
                        }
                        else
                        {
                            lblRecord.Text = ds.Tables[0].Rows[i]["ColumnName"].ToString() + " :";
                        }
                        lblRecord.CssClass = "tblLabel";
                        lblRecord.EnableViewState = true;
                        lblRecord.Width = 200;
                        lblRecord.Attributes.Add("runat", "server");

                        cellLblRecord.Controls.Add(lblRecord);
                        rowRecord.Cells.Add(cellLblRecord);

                        //Control Cell
                        HtmlTableCell cellCntrlRecord = new HtmlTableCell();
                        cellCntrlRecord.Align = "Left";

                        #region "Control Creation"
                        if (!String.IsNullOrEmpty(dataValues))
                        {
                            if (dataValues.Contains("{"))
                            {

                                dataValues = dataValues.Substring(1, dataValues.Length - 2);
                                string[] arrdataelements = dataValues.Split(new String[] { "],[" }, StringSplitOptions.None);

                                if (arrdataelements.Length > 0)
                                {
                                    arrdataelements[0] = arrdataelements[0].ToString().Replace("[", "");
                                    arrdataelements[arrdataelements.Length - 1] = arrdataelements[arrdataelements.Length - 1].ToString().Replace("]", "");

                                    if (arrdataelements[0].ToString().Trim() != "")
                                    {
                                        // Builds a lookup query from the spec. For 'A.Id',
                                        // 'A.Name' and an empty clause it gives 'select A.Id as
                                        // ID,A.Name as NAME from A  Order by A.Name'. The table
                                        // name is the text before the first '.' in field 0.
                                        // Without a '.', Substring(0, -1) throws
                                        // ArgumentOutOfRangeException, and the catch then stops
                                        // building the rest of the form.
                                        query = "select " + arrdataelements[0].ToString() + " as ID," + arrdataelements[1].ToString() +
                                        " as NAME from " + arrdataelements[0].ToString().Substring(0, arrdataelements[0].ToString().IndexOf('.')) + " " + arrdataelements[2].ToString() +
                                        " Order by " + arrdataelements[1].ToString();
                                        dsItems = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                                    }
                                    else if (arrdataelements[5].ToString().Trim() != "")
                                    {
                                        string[] arrdata = arrdataelements[5].ToString().Trim().Split(new char[] { ':' });
                                        string[] arrdataHorz = arrdataelements[5].ToString().Trim().Split(new char[] { '|' });

                                        if (arrdata.Length > 0 && arrdataelements[5].ToString().Trim().Contains(":"))
                                        {
                                            DataTable dtddl = new DataTable();
                                            dtddl.Columns.Add("ID", typeof(string));
                                            dtddl.Columns.Add("NAME", typeof(string));
                                            for (int j = 0; j < arrdata.Length; j++)
                                            {
                                                dtddl.Rows.Add(arrdata[j].ToString(), arrdata[j].ToString());
                                            }
                                            dsItems.Tables.Add(dtddl);
                                        }
                                        else if (arrdataHorz.Length > 0 && arrdataelements[5].ToString().Trim().Contains("|"))
                                        {
                                            DataTable dtlst = new DataTable();
                                            dtlst.Columns.Add("ID", typeof(string));
                                            dtlst.Columns.Add("NAME", typeof(string));
                                            for (int j = 0; j < arrdataHorz.Length; j++)
                                            {
                                                dtlst.Rows.Add(arrdataHorz[j].ToString(), arrdataHorz[j].ToString());
                                            }
                                            dsItems.Tables.Add(dtlst);
                                        }
                                    }

                                    // The control mode chooses the control type. List-type modes
                                    // bind dsItems, which holds the lookup or inline items, or no
                                    // tables if neither was set.
                                    String controlmode = arrdataelements[3].ToString();

                                    switch (controlmode)
                                    {
                                        case "0":
                                            TextBox txtbox = new TextBox();
                                            txtbox.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();

                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                txtbox.Attributes.Add("Disabled", "True");
                                            }
                                            // The 'INT' substring also matches 'bigint',
                                            // 'smallint' and 'tinyint'. The extra CSS class is the
                                            // only difference, and no server-side check is
                                            // attached.
                                            if (dataType != null && dataType.ToUpper().Contains("INT"))
                                                txtbox.CssClass = "txtbox numberinput";
                                            else
                                                txtbox.CssClass = "txtbox";
                                            txtbox.Width = 150;
                                            txtbox.EnableViewState = true;
                                            txtbox.Attributes.Add("runat", "server");
                                            cellCntrlRecord.Controls.Add(txtbox);
                                            break;
                                        case "1":
                                            DropDownList ddlselect = new DropDownList();
                                            ddlselect.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();

                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                ddlselect.Attributes.Add("Disabled", "True");
                                            }
                                            ddlselect.CssClass = "txtbox";
                                            ddlselect.Width = 150;
                                            ddlselect.EnableViewState = true;
                                            ddlselect.Attributes.Add("runat", "server");
                                            ddlselect.DataSource = dsItems;
                                            ddlselect.DataTextField = "NAME";
                                            ddlselect.DataValueField = "ID";
                                            ddlselect.DataBind();
                                            // Inserted after DataBind so binding does not clear
                                            // it. Being at index 0, the placeholder is selected
                                            // until the user picks a value.
                                            ddlselect.Items.Insert(0, "Select Value");
                                            cellCntrlRecord.Controls.Add(ddlselect);
                                            break;
                                        case "2":
                                            ListBox listbox = new ListBox();
                                            listbox.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();

                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                listbox.Attributes.Add("Disabled", "True");
                                            }
                                            listbox.CssClass = "txtbox";
                                            listbox.Width = 150;
                                            // Multiple selection is why RetriveControlValue joins
                                            // the selected values with commas and
                                            // fillSelectedValuesInControls splits on commas.
                                            listbox.SelectionMode = ListSelectionMode.Multiple;
                                            listbox.EnableViewState = true;
                                            listbox.Attributes.Add("runat", "server");
                                            listbox.DataSource = dsItems;
                                            listbox.DataTextField = "NAME";
                                            listbox.DataValueField = "ID";
                                            listbox.DataBind();
                                            cellCntrlRecord.Controls.Add(listbox);
                                            break;
                                        case "3":
                                            CheckBox chkbx = new CheckBox();
                                            chkbx.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();

                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                chkbx.Attributes.Add("Disabled", "True");
                                            }
                                            chkbx.CssClass = "txtbox";
                                            chkbx.Width = 150;
                                            chkbx.EnableViewState = true;
                                            chkbx.Attributes.Add("runat", "server");
                                            cellCntrlRecord.Controls.Add(chkbx);
                                            break;
                                        case "4":
                                            CheckBoxList chkbxlst = new CheckBoxList();
                                            chkbxlst.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                chkbxlst.Attributes.Add("Disabled", "True");
                                            }
                                            chkbxlst.CssClass = "txtbox";
                                            chkbxlst.EnableViewState = true;
                                            chkbxlst.Attributes.Add("runat", "server");
                                            chkbxlst.DataSource = dsItems;
                                            chkbxlst.DataTextField = "NAME";
                                            chkbxlst.DataValueField = "ID";
                                            chkbxlst.RepeatDirection = RepeatDirection.Horizontal;
                                            // Items flow left to right, three per line.
                                            chkbxlst.RepeatColumns = 3;
                                            chkbxlst.DataBind();
                                            cellCntrlRecord.Controls.Add(chkbxlst);
                                            break;
                                        case "5":
                                            RadioButtonList radiobtnlst = new RadioButtonList();
                                            radiobtnlst.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();

                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                radiobtnlst.Attributes.Add("Disabled", "True");
                                            }
                                            radiobtnlst.CssClass = "txtbox";
                                            radiobtnlst.Width = 150;
                                            radiobtnlst.EnableViewState = true;
                                            radiobtnlst.Attributes.Add("runat", "server");
                                            radiobtnlst.DataSource = dsItems;
                                            radiobtnlst.DataTextField = "NAME";
                                            radiobtnlst.DataValueField = "ID";
                                            radiobtnlst.RepeatDirection = RepeatDirection.Horizontal;
                                            radiobtnlst.DataBind();
                                            cellCntrlRecord.Controls.Add(radiobtnlst);
                                            break;
                                        case "6":
                                            // Mode 6 is display-only. It gets no Disabled check
                                            // and uses the label style and width of the name
                                            // column.
                                            Label lbl = new Label();
                                            lbl.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            lbl.CssClass = "tblLabel";
                                            lbl.EnableViewState = true;
                                            lbl.Width = 200;
                                            lbl.Attributes.Add("runat", "server");
                                            cellCntrlRecord.Controls.Add(lbl);
                                            break;
                                        default:
                                            TextBox txtdefaultbox = new TextBox();
                                            txtdefaultbox.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                txtdefaultbox.Attributes.Add("Disabled", "True");
                                            }
                                            if (dataType != null && dataType.ToUpper().Contains("INT"))
                                                txtdefaultbox.CssClass = "txtbox numberinput";
                                            else
                                                txtdefaultbox.CssClass = "txtbox";
                                            txtdefaultbox.Width = 150;
                                            txtdefaultbox.EnableViewState = true;
                                            txtdefaultbox.Attributes.Add("runat", "server");
                                            cellCntrlRecord.Controls.Add(txtdefaultbox);
                                            break;
                                    }

                                }
                            }
                            
                            else
                            {
                                // ':' is tested first, so 'a:b|c' becomes a dropdown with the
                                // items 'a' and 'b|c'. Text containing neither ':' nor '|' creates
                                // no control, leaving only the label.
                                string[] arrdataelements = dataValues.Split(':');
                                string[] arrdataelementsHorz = dataValues.Split('|');
                               
                                if (arrdataelements.Length > 0 && dataValues.Contains(":"))
                                {
                                    DataTable dtddl = new DataTable();
                                    dtddl.Columns.Add("ID", typeof(string));
                                    dtddl.Columns.Add("VALUE", typeof(string));
                                    for (int j = 0; j < arrdataelements.Length; j++)
                                    {
                                        dtddl.Rows.Add(arrdataelements[j].ToString(), arrdataelements[j].ToString());
                                    }
                                    DropDownList ddlselect = new DropDownList();
                                    ddlselect.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();

                                    if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                    {
                                        ddlselect.Attributes.Add("Disabled", "True");
                                    }
                                    ddlselect.CssClass = "txtbox";
                                    ddlselect.Width = 150;
                                    ddlselect.EnableViewState = true;
                                    ddlselect.Attributes.Add("runat", "server");
                                    ddlselect.DataSource = dtddl;
                                    ddlselect.DataTextField = "Value";
                                    ddlselect.DataValueField = "ID";
                                    ddlselect.DataBind();
                                    ddlselect.Items.Insert(0, "Select Value");
                                    cellCntrlRecord.Controls.Add(ddlselect);
                                }
                                else if (arrdataelementsHorz.Length > 0 && dataValues.Contains("|"))
                                {
                                    DataTable dtlst = new DataTable();
                                    dtlst.Columns.Add("ID", typeof(string));
                                    dtlst.Columns.Add("VALUE", typeof(string));
                                    for (int j = 0; j < arrdataelementsHorz.Length; j++)
                                    {
                                        dtlst.Rows.Add(arrdataelementsHorz[j].ToString(), arrdataelementsHorz[j].ToString());
                                    }
                                    ListBox listbox = new ListBox();
                                    listbox.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();

                                    if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                    {
                                        listbox.Attributes.Add("Disabled", "True");
                                    }
                                    listbox.CssClass = "txtbox";
                                    listbox.Width = 150;
                                    listbox.SelectionMode = ListSelectionMode.Multiple;
                                    listbox.EnableViewState = true;
                                    listbox.Attributes.Add("runat", "server");
                                    listbox.DataSource = dtlst;
                                    listbox.DataTextField = "ID";
                                    listbox.DataValueField = "VALUE";
                                    listbox.DataBind();
                                    cellCntrlRecord.Controls.Add(listbox);
                                }
                            }
                        }
                        else
                        {
                            TextBox txtbox = new TextBox();
                            txtbox.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();

                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                            {
                                txtbox.Attributes.Add("Disabled", "True");
                            }
                            if (dataType != null && dataType.ToUpper().Contains("INT"))
                                txtbox.CssClass = "txtbox numberinput";
                            else
                                txtbox.CssClass = "txtbox";
                            txtbox.Width = 150;
                            txtbox.EnableViewState = true;
                            txtbox.Attributes.Add("runat", "server");
                            cellCntrlRecord.Controls.Add(txtbox);
                        }
                        #endregion

                        rowRecord.Cells.Add(cellCntrlRecord);

                        // EditSequence 1000 or less goes left and anything higher goes right.
                        // Within each table, rows keep the query's EditSequence order.
                        if (editSeq <= 1000)
                        {
                            tblDynamicLeft.Rows.Add(rowRecord);
                        }
                        else
                        {
                            tblDynamicRight.Rows.Add(rowRecord);
                        }
                    }

                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:CreateDynamicForm()", ex.ToString());
        }
    }

    #endregion -------------------------------
    #region -------------- Database Calls ----------

    /// <summary>
    /// Returns every TrackerColumns row for one tracker, ordered by EditSequence. The ORDER BY uses
    /// the isnull alias, so unsequenced columns sort as 999. The method also assigns the shared ds
    /// field. If the query throws, it returns the empty DataSet created first, which callers'
    /// Tables.Count checks treat as no columns.
    /// </summary>
    protected DataSet getDatasetForColumns(int id)
    {
        try
        {
            Session["ErrorLocation"] = "EditTracker.aspx.cs, getDatasetForColumns()";
            ds = new DataSet();
            query = string.Format(@"SELECT [ID],[TrackerID],[ColumnName],[DataType],[DataValues],[IsSearch],[IsHyperLink],[ShowOnCommentPopup],[Sequence],
                                    [DefaultReport],isnull([EditSequence],999) as EditSequence FROM DBO.TrackerColumns " +
                                    " where TrackerId={0} order by EditSequence", id);
            Session["ErrorPosition"] = "Before executing query";
            ds = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        catch (Exception ex)
        {
            // ErrorMsg calls CreateDynamicForm. When this failure happens during
            // CreateDynamicForm, formCreated is already true, so the call only sets the message.
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:getDatasetForColumns()", ex.ToString());
        }
        return ds;
    }
    #endregion

    #region -------------- Inialisation and Page Init ---------
    // Page variable declaration to access profile and application 
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }
    /// <summary>
    /// Typed accessor for the current application object. The cast throws InvalidCastException if
    /// the runtime instance is of another type.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

    #endregion
}
