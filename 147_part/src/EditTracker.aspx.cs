/*
 * Renders an add-or-edit form for one row of a per-tracker table named Tracker_{n}, building its
 * input controls at run time from the column definitions stored in TrackerColumns. Page_Load reads
 * the tracker number from session and the row id from the query string, rebuilds the form on every
 * request through CreateDynamicForm, and on the edit path fills it from the stored row while
 * recording the old values as audit text. btnSave_Click checks the user's rights in
 * TrackerAccessRights, then Edit or Insert read the controls back through RetriveControlValue and
 * run a generated UPDATE or INSERT, writing before and after images to the audit log. Supporting
 * files are saved under a folder read from the SETTINGS table, listed as download and delete
 * links, and renamed aside when marked for deletion. Most methods share the ds and query fields
 * and the session keys ErrorLocation and ErrorPosition, so each call replaces whatever the
 * previous call left there.
 */
using ASP;
using GridNavigator.Import;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using FileUpload = MultipleFileUpload.FileUpload; // Mono's FileUpload lacks AllowMultiple, HasFiles and PostedFiles (stubs/MultipleFileUpload)

public partial class EditTracker : System.Web.UI.Page
{
    #region Declarations

    /// <summary>
    /// Runs all database work for this page: ExecuteSQL for reads and for the SupportingDocuments
    /// update, ExecuteSQLQuery for the generated UPDATE and INSERT (it returns a success flag),
    /// FillCombo for lookup lists, and GetNextID for the next key of a tracker table.
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// Writes exception text and trace values to the log through WriteToLog; most catch blocks pair
    /// it with ErrorMsg so the user also sees the message on the page.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Holds the last SQL text built. getDatasetForColumns, GetTrackerFilePath, DeleteFile,
    /// GetTrackerCount and others overwrite it, so it has to be rebuilt right before each use
    /// rather than read back after another helper has run.
    /// </summary>
    string query = string.Empty;
    /// <summary>
    /// Filled from session on each load; the audit calls elsewhere read the session value directly
    /// instead of this field.
    /// </summary>
    string UserId = string.Empty;
    /// <summary>
    /// Row id of the record being edited, read from the TrackerIdId query value. It stays 0 in add
    /// mode, which sets isAddNew and makes RetriveControlValue compute a new id for file names.
    /// </summary>
    private int TrackerIdId;
    /// <summary>
    /// Tracker number from session. It picks the table Tracker_{TrackerId}, the TrackerColumns
    /// rows, the TrackerAccessRights row, and is the first part of every stored file name.
    /// </summary>
    private int TrackerId;
    /// <summary>
    /// Shared DataSet that several helpers replace and return. Callers that must keep one result
    /// while calling another helper copy it into a local first, as RetriveControlValue does with
    /// dstype.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Connection string from AppSettings, set in Page_Load and used by the fill, Edit and Insert
    /// queries; several helpers read AppSettings again instead of this field.
    /// </summary>
    string strConn = string.Empty;
    private OdbcConnection con;
    private OdbcDataReader rdr;
    /// <summary>
    /// True when the query string carries a TrackerIdId. It makes btnSave_Click choose Edit over
    /// Insert and selects the audit wording in the Cancel and Delete handlers.
    /// </summary>
    private bool isEdit;
    private bool isAddNew;
    /// <summary>
    /// Audit text of the row as loaded, built by fillSelectedValuesInControls. A new page object
    /// serves each request, so the value reaches the save postback through Session rather than
    /// through this field.
    /// </summary>
    string valuesBeforeOperation = "";
    /// <summary>
    /// Audit text of the row as saved, built in Edit from the collected control values and logged
    /// right after the before image.
    /// </summary>
    string valuesAfterOperation = "";
    /// <summary>
    /// Audit writer; each AddToAuditLog call here passes the connection string, session id, user
    /// id, message and a MM/dd/yyyy HH:mm:ss timestamp.
    /// </summary>
    AreaTree auditTrail = new AreaTree();
    string ExistedFile = string.Empty;
    string auditlogString = string.Empty;
    string UploadedFiles = string.Empty;
    HyperLinkColumn hyperlink;
    #endregion

    #region PageLoad


    /// <summary>
    /// Runs on every request. Dynamically added controls have to be recreated on each request
    /// before posted values and click events can be matched to them, so CreateDynamicForm runs on
    /// the first load and on every postback; only the first load writes the Edit or Add New audit
    /// entry.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {
            // Location breadcrumb kept in session; the helpers called below overwrite it with
            // their own names as they run.
            Session["ErrorLocation"] = "EditTracker.aspx.cs, Page_Load Event";
            UserId = (string)Session["UserId"];
            
            // Each request starts with this placeholder; CreateDynamicForm replaces it with the ID
            // of a file control when the column list has one.
            HttpContext.Current.Session["FileId"] = "File";
            strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // Hidden by default; CreateDynamicForm turns it back on. If anything before that call
            // throws, the catch below leaves the Save button hidden for this response.
            btnSave.Visible = false;
            if (Session["TrackerId"] != null)
            {
                // Converting through a string accepts both an int and a string kept in session. A
                // non-numeric value throws and lands in the catch, so no form is built.
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            }
            if (!string.IsNullOrEmpty(Request.QueryString["TrackerIdId"]))
            {
                // Example: ?TrackerIdId=42 gives TrackerIdId 42 and the edit path. A non-numeric
                // value throws here before the form is built.
                TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                isEdit = true;
                

            }
            // Without a query value TrackerIdId keeps its default 0, which marks add mode.
            // ?TrackerIdId=0 sets both isEdit and isAddNew.
            if (TrackerIdId == 0)
            {
                isAddNew = true;
            }
            // First request only: log which button opened the page, build the form, then fill it
            // when editing.
            if (!IsPostBack)
            {
                //Saving AuditTrail
                if (isEdit)
                { //Edit
                    // Example: tracker 5, row 42 gives 'Tracker: User clicked Edit button for
                    // table Tracker_5 and Id=42'.
                    auditlogString = string.Format("Tracker: User clicked Edit button for table Tracker_{0} and Id={1}", TrackerId, TrackerIdId);
                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], auditlogString, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                else //Add New
                {
                    auditlogString = string.Format("Tracker: User clicked Add New button for table Tracker_{0}", TrackerId);
                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], auditlogString, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                // The form has to exist before filling, because fillSelectedValuesInControls finds
                // each control by ID inside PlaceHolder1; filling first would find nothing.
                CreateDynamicForm();
                if (isEdit) //for Edit Path
                {
                   
                    // Besides setting the controls, this stores the loaded values in session as
                    // the before image that Edit logs after a successful update.
                    fillSelectedValuesInControls();
                }
                isAddNew = true;

            }

            else //Post Back
            {
                // On postback the controls are rebuilt with the same IDs in the same order, so
                // posted values and the Save, Cancel and file link events reach them; on the edit
                // path the stored values and file links are restored as well.
                if (isEdit) //for Edit Path
                {
                    CreateDynamicForm();
                    fillSelectedValuesInControls();
                }
                else
                {
                    CreateDynamicForm();
                }              
            }
            
          }            
        catch (Exception ex)
        {
            // The message goes to lblMsg and the full exception to the log; the page still renders
            // with whatever controls were added before the failure.
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:Page_Load()", ex.ToString());
        }
    }

    /// <summary>
    /// Hooks Page_Load to the Load event before the base class runs its own init work, so the
    /// handler is attached before Load is raised.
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
    #endregion
    #region Methods

    /// <summary>
    /// Edit-path filler. For each column definition it finds the control CreateDynamicForm made,
    /// sets it from the stored row, and appends a [Column]=value, pair to valuesBeforeOperation. It
    /// repeats CreateDynamicForm's branching on DataValues ('{' descriptor, ':' list, '|' list, or
    /// none) so each lookup uses the same ID prefix and control type; a different type makes the
    /// cast throw, and a different ID makes FindControl return null. Empty stored values are logged
    /// as NULL and leave the control as built.
    /// </summary>
    private void fillSelectedValuesInControls()
    {
        try
        {
            // Both ids are required; without them nothing is filled and the session before image
            // is left as it was.
            if (!string.IsNullOrEmpty(Request.QueryString["TrackerIdId"]) && Session["TrackerId"] != null)
            {
                TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
                ds = new DataSet();
                Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
                ds = getDatasetForColumns(TrackerId);

                DataSet dsValues = new DataSet();
                // Reads the whole row so each column can be fetched by name; 'top 1' keeps the
                // result to a single row.
                query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);
                dsValues = objGen.ExecuteSQL(strConn, query);

                // Both the column list and the row must be present. If the row id does not exist,
                // the before text stays empty and that empty text is still stored in session.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && dsValues != null && dsValues.Tables.Count > 0 && dsValues.Tables[0].Rows.Count > 0)
                {
                    // Example start: 'Before Changes In table Tracker_5 [ID]=42,' followed by one
                    // [Column]=value, pair per column, which leaves a trailing comma at the end.
                    valuesBeforeOperation = string.Format("Before Changes In table Tracker_{0} [ID]={1},", TrackerId, TrackerIdId);
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string columnName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                        string dataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string dataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);

                        // Definitions with no name or no data type get no control and are skipped
                        // here.
                        if (!string.IsNullOrEmpty(columnName) && !string.IsNullOrEmpty(dataType))
                        {
                            if (!string.IsNullOrEmpty(dataValues))
                            {
                                // A '{' marks a bracketed descriptor; CreateDynamicForm parses it
                                // the same way, and its fourth segment picks the control kind.
                                if (dataValues.Contains('{'))
                                {
                                    // Example: '{[a],[b],[c],[1],[e],[X:Y]}' loses its outer
                                    // braces, splits on '],[' into '[a', 'b', 'c', '1', 'e',
                                    // 'X:Y]', and the two Replace calls strip the leftover
                                    // brackets, giving a, b, c, 1, e and X:Y.
                                    dataValues = dataValues.Substring(1, dataValues.Length - 2);
                                    string[] str = dataValues.Split(new string[] { "],[" }, StringSplitOptions.None);
                                    if (str.Length > 0)
                                    {
                                        str[0] = str[0].ToString().Replace("[", "");
                                        str[str.Length - 1] = str[str.Length - 1].ToString().Replace("]", "");
                                        // A descriptor with fewer than four segments makes str[3]
                                        // throw; the catch then reports the error and the
                                        // remaining columns are not filled.
                                        switch (str[3].ToString())
                                        {
                                            case "0": //Text                                                
                                                {
                                                    TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                                    // Pairs are only added when the control exists, so a
                                                    // column whose control was not built leaves no entry
                                                    // in the before text.
                                                    if (txt != null)
                                                    {
                                                        // ToString on a DBNull gives an empty string, which
                                                        // takes the NULL branch. A column name missing from
                                                        // the stored row throws and ends the fill in the
                                                        // catch.
                                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            txt.Text = value;

                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                           
                                                        }
                                                        else
                                                        {
                                                            value = "NULL";
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                           
                                                        }
                                                    }
                                                    break;
                                                }

                                            case "1": //Select
                                                {
                                                    DropDownList ddl = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                                    if (ddl != null)
                                                    {
                                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            ddl.SelectedItem.Text = value;

                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);

                                                        }
                                                        else
                                                        {
                                                            value = "NULL";
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                        }
                                                    }
                                                    break;
                                                }

                                            case "2": //Multiple Select
                                                {
                                                    ListBox lbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                                    if (lbox != null)
                                                    {
                                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            // Stored multi-selections are comma-separated
                                                            // values; each entry that matches an item value is
                                                            // selected and unknown ones are ignored, so 'A,B,Z'
                                                            // selects A and B when Z is not listed.
                                                            string[] entries = value.Split(',');
                                                            foreach (string item in entries)
                                                            {
                                                                if (lbox.Items.FindByValue(item) != null)
                                                                {
                                                                    lbox.Items.FindByValue(item).Selected = true;
                                                                }
                                                            }

                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                        
                                                        }
                                                        else
                                                        {
                                                            value = "NULL";
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                        }
                                                    }
                                                    break;
                                                }

                                            case "3": //CheckBox
                                                {
                                                    CheckBox chk = (CheckBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                                    if (chk != null)
                                                    {
                                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            // A bit column reads back as 'True' or 'False',
                                                            // which Convert.ToBoolean accepts; text such as '1'
                                                            // throws and ends the fill in the catch.
                                                            chk.Checked = Convert.ToBoolean(value);

                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);

                                                        }
                                                        else
                                                        {
                                                            value = "NULL";
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                        }
                                                    }
                                                    break;
                                                }

                                            case "4": //Check Box List
                                                {
                                                    CheckBoxList chkBoxList = (CheckBoxList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                                    if (chkBoxList != null)
                                                    {
                                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            // Same comma-list matching as the multiple-select
                                                            // case: every stored value found among the item
                                                            // values is ticked, the rest are skipped.
                                                            string[] entries = value.Split(',');
                                                            foreach (string item in entries)
                                                            {
                                                                if (chkBoxList.Items.FindByValue(item) != null)
                                                                {
                                                                    chkBoxList.Items.FindByValue(item).Selected = true;
                                                                }
                                                            }

                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);

                                                        }
                                                        else
                                                        {
                                                            value = "NULL";
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                        }
                                                    }
                                                    break;
                                                }

                                            case "5": //Radio Button List
                                                {
                                                    RadioButtonList rdoBoxList = (RadioButtonList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                                    if (rdoBoxList != null)
                                                    {
                                                        
                                                            string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            // When the list has items, setting SelectedValue to
                                                            // a value that is not among them throws
                                                            // ArgumentOutOfRangeException, which ends the fill
                                                            // in the catch.
                                                            rdoBoxList.SelectedValue = value;

                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);

                                                        }
                                                        else
                                                        {
                                                            value = "NULL";
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                        }
                                                    }
                                                    break;
                                                }

                                            case "6": //Label
                                                {

                                                    // Label-kind columns are created with a 'lbl' prefix
                                                    // instead of 'txt', so this lookup uses that prefix.
                                                    Label label = (Label)PlaceHolder1.FindControl("lbl" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                                    if (label != null)
                                                    {
                                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            label.Text = value;

                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName,value);

                                                        }
                                                        else
                                                        {
                                                            value = "NULL";
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                        }
                                                    }
                                                    break;
                                                }
                                            case "7":  //File upload control
                                                {
                                                    // File columns use a 'file' prefix; the stored value
                                                    // is the comma list of document names, each shown as
                                                    // a download link and a delete link.
                                                    FileUpload file = (FileUpload)PlaceHolder1.FindControl("file" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                                    if (file != null)
                                                    {
                                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            if (value != "")
                                                            {
                                                                // Adds the links to FilesDiv. They are rebuilt on
                                                                // every edit request, so their click handlers are
                                                                // attached again before postback events are raised.
                                                                CreateHyperLinkControls(value);

                                                            }

                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);

                                                        }
                                                        else
                                                        {
                                                            value = "NULL";
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                        }
                                                    }
                                                    break;
                                                }

                                            // Kind 8 is the multi-line text box from
                                            // CreateDynamicForm; it is filled exactly like plain
                                            // text.
                                            case "8": //Text
                                                {
                                                    TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                                    if (txt != null)
                                                    {
                                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            txt.Text = value;
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                           
                                                        }
                                                        else
                                                        {
                                                            value = "NULL";
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                        }
                                                    }
                                                    break;
                                                }

                                            // Any other kind code falls back to a text box,
                                            // matching the default branch in CreateDynamicForm.
                                            default: //Text
                                                {
                                                    TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                                    if (txt != null)
                                                    {
                                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            txt.Text = value;
                                                             valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);

                                                            
                                                        }
                                                        else
                                                        {
                                                            value = "NULL";
                                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                                        }
                                                    }
                                                    break;
                                                }


                                        }
                                    }
                                }
                                else if (dataValues.Contains(":")) //DropDown
                                {
                                    // Colon-separated DataValues, e.g. 'Low:Medium:High', produced
                                    // a drop-down whose item values are those words, so the stored
                                    // word is selected by value.
                                    DropDownList ddl = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                    if (ddl != null)
                                    {
                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            ddl.SelectedValue = value;
                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                            

                                        }
                                        else
                                        {
                                            value = "NULL";
                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                        }
                                    }
                                }
                                else if (dataValues.Contains("|")) //MultiSelectListbox
                                {
                                    // Pipe-separated DataValues built a multi-select list whose
                                    // items carry the same string as text and value.
                                    // Items.Contains compares both, and new ListItem(item) sets
                                    // both to item, so an entry matches only when it is one of
                                    // those option strings.
                                    ListBox lbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                    if (lbox != null)
                                    {
                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            string[] entries = value.Split(',');
                                            foreach (string item in entries)
                                            {
                                                if (lbox.Items.Contains(new ListItem(item)))
                                                {
                                                    lbox.Items.FindByText(item).Selected = true;
                                                }
                                            }
                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                            
                                        }
                                        else
                                        {
                                            value = "NULL";
                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No DataValues means the column was built as a plain text box.
                                TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                if (txt != null)
                                {
                                    string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        txt.Text = value;
                                        valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                        

                                    }
                                    else
                                    {
                                        value = "NULL";
                                        valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                    }
                                }
                            }
                        }
                    }
                }
                // Saved in session so the save postback, served by a new page object, can log this
                // before image in Edit.
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:fillValuesInControls()", ex.ToString());
        }

    }
    /// <summary>
    /// Builds one download link and one delete link per comma-separated file name and appends them
    /// to FilesDiv. IDs carry the position, so 'a.pdf,b.pdf' yields linkbtnDownload0 with
    /// linkButtonDelete0 and linkbtnDownload1 with linkButtonDelete1; LinkButtonDelete_Click relies
    /// on that pairing to find the matching download link.
    /// </summary>
    public void CreateHyperLinkControls(string item)
    {
        // An empty entry, such as one after a trailing comma in the stored list, still produces a
        // link pair, with empty text.
        string[] uploadedfile = item.Split(',');
        HtmlTableRow htmlTblRow = new HtmlTableRow();
        HtmlTableCell htmlTblCell = new HtmlTableCell();
        htmlTblCell.ID = "TableCellId";
        htmlTblCell.Width = "100px";
        htmlTblCell.Height = "100px";
        

        htmlTblCell.Align = "Left";

        for (int i = 0; i < uploadedfile.Length; i++)
        {
            htmlTblRow = new HtmlTableRow();
            htmlTblRow.EnableViewState = true;
            htmlTblRow.Attributes.Add("runat", "server");




            LinkButton linkbtn1 = new LinkButton();
            linkbtn1.ID = "linkbtnDownload" + i.ToString();
            linkbtn1.ResolveUrl("D:/Selsalix/AltaTecFolders/TrackerFiles");
            // The link text is the bare file name; LinkbtnDownload_Click and
            // LinkButtonDelete_Click rebuild the disk name and the deletion list from it.
            linkbtn1.Text = uploadedfile[i].ToString();
            linkbtn1.Attributes.Add("runat", "server");
            // The handler is attached each time the link is rebuilt; ASP.NET raises the click only
            // if a control with this ID exists when postback events are processed.
            linkbtn1.Click += new EventHandler(this.LinkbtnDownload_Click);
            FilesDiv.Controls.Add(linkbtn1);

            LinkButton linkbtnDelete = new LinkButton();
            linkbtnDelete.ID = "linkButtonDelete" + i.ToString();
            // Text holds image markup, and LinkButton renders Text as markup, so an icon appears
            // instead of words.
            linkbtnDelete.Text = "<img src='delete.png' height='14' width='14'></img></br>";
            linkbtnDelete.Attributes.Add("runat", "server");
            linkbtnDelete.Click += new EventHandler(this.LinkButtonDelete_Click);
            FilesDiv.Controls.Add(linkbtnDelete);
        }


    }

    /// <summary>
    /// Marks a file for deletion without touching disk: appends the paired download link's text to
    /// the hdfExistedFiles hidden field and hides both links. Delete, called at the start of
    /// btnSave_Click, acts on that list later.
    /// </summary>
    void LinkButtonDelete_Click(Object sender, EventArgs e)
    {
        LinkButton btn = (LinkButton)sender;
        String id = btn.ID;
        // The last character of the ID is used as the index, so 'linkButtonDelete3' pairs with
        // 'linkbtnDownload3'.
        String indx = id.Substring(id.Length - 1);
        LinkButton fileToDelete = (LinkButton)PlaceHolder1.FindControl("linkbtnDownload" + indx);

        // Builds a comma list without a leading comma: an empty field becomes 'a.pdf', then
        // 'a.pdf,b.pdf' after a second click.
        if (hdfExistedFiles.Value == "")
        {
            hdfExistedFiles.Value += fileToDelete.Text;
        }
        else
        {
            hdfExistedFiles.Value += "," + fileToDelete.Text;
        }



        // Hiding only affects this response; the next request rebuilds the links from the stored
        // list until a save removes the name.
        btn.Visible = false;
        fileToDelete.Visible = false;


    }
    /// <summary>
    /// Works through the names in hdfExistedFiles: each one whose stored file exists is renamed on
    /// disk with a '_deleted' marker and the current day, month and year, then removed from the
    /// row's SupportingDocuments list through DeleteFile.
    /// </summary>
    protected void Delete()
    {


        string fileNames = string.Empty;
        fileNames = hdfExistedFiles.Value;
        // An empty hidden field splits into one empty name, so the loop runs once with a path
        // ending in the underscore; nothing is moved unless such a file exists.
        string[] exitingfiles = fileNames.Split(',');
        for (int i = 0; i < exitingfiles.Length; i++)
        {
            TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            DataSet dsTracker = new DataSet();
            // The folder comes from the SETTINGS row TrackerFilePath; Rows[0] is read directly, so
            // that row must exist or this throws.
            dsTracker = GetTrackerFilePath();
            string name = Convert.ToString(dsTracker.Tables[0].Rows[0]["Name"]);

            // Stored files are named TrackerId_TrackerIdId_name; tracker 5, row 42 and 'a.pdf'
            // give <folder>/5_42_a.pdf.
            string docName = name + System.IO.Path.DirectorySeparatorChar + TrackerId + "_" + TrackerIdId + "_" + exitingfiles[i];

            FileInfo file = new FileInfo(docName);
            if (file.Exists)//check file exsit or not
            {
                string Filename = System.IO.Path.GetFileName(exitingfiles[i]);
                // The same example becomes 5_42_deleted, then the ddMMyyyy date, then a.pdf, in
                // the same folder. MoveTo throws if that name already exists; this method has no
                // catch of its own, so btnSave_Click's catch handles it.
                string newfilename = name + System.IO.Path.DirectorySeparatorChar + TrackerId + "_" + TrackerIdId + "_deleted" + DateTime.Now.ToString("ddMMyyyy") + Filename;
                file.MoveTo(newfilename); 
                // Only the file-name part is passed, matching how names are kept in
                // SupportingDocuments.
                DeleteFile(Filename);
            } 
        }
    }

    /// <summary>
    /// Streams the stored file behind a download link as an attachment named after the link text.
    /// </summary>
    void LinkbtnDownload_Click(Object sender, EventArgs e)
    {
        LinkButton btn = (LinkButton)sender;
        string filePath = btn.CommandArgument;

        TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
        // Rebuilds the disk name from the current tracker, row and link text, e.g. 5_42_a.pdf.
        string fileName = TrackerId + "_" + TrackerIdId + "_" + btn.Text;
        DataSet dsTracker = new DataSet();
        dsTracker = GetTrackerFilePath();
        string name = Convert.ToString(dsTracker.Tables[0].Rows[0]["Name"]);
        // Joined with a literal backslash, whereas Delete uses the platform's directory separator.
        string downloadFile = name + @"\" + fileName;
        FileInfo file = new FileInfo(downloadFile);
        
        // Clears anything already buffered so only the file bytes are sent.
        Response.Clear();

        Response.ContentType = "application/octet-stream";

        // The download name is the plain link text, without the tracker and row prefix used on
        // disk.
        Response.AddHeader("Content-Disposition", "attachment; filename=" + btn.Text);

        Response.WriteFile(downloadFile);

        // Response.End stops the request here, so no further rendering or event handling runs.
        Response.End();


    }


    /// <summary>
    /// Shows a browser alert through a startup script and does nothing else.
    /// </summary>
    protected void LinkButton1_Click(object sender, CommandEventArgs e)
    {
        ClientScript.RegisterStartupScript(this.GetType(), "LinkButton_Alert", "alert('LinkButton clicked!');", true);
    }
    /// <summary>
    /// Sends the file whose path is in the clicked link's CommandArgument, naming the download
    /// after the last segment of that path.
    /// </summary>
    protected void DownloadFile(object sender, EventArgs e)
    {
        string filePath = (sender as LinkButton).CommandArgument;
        Response.ContentType = ContentType;
        Response.AppendHeader("Content-Disposition", "attachment; filename=" + System.IO.Path.GetFileName(filePath));
        Response.WriteFile(filePath);
        Response.End();
    }


    /// <summary>
    /// On Edit Page load,Fill the column values in the controls created dynamically 
    /// </summary>
    private void fillValuesInControls()
    {
        // Handles only ':' and '|' DataValues and plain text boxes. Unlike
        // fillSelectedValuesInControls it binds the list items itself before selecting, and it
        // builds the same before text and stores it in session.
        try
        {
            if (!string.IsNullOrEmpty(Request.QueryString["TrackerIdId"]) && Session["TrackerId"] != null)
            {
                TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
                ds = new DataSet();
                Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
                ds = getDatasetForColumns(TrackerId);

                DataSet dsValues = new DataSet();
                query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);
                dsValues = objGen.ExecuteSQL(strConn, query);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && dsValues != null && dsValues.Tables.Count > 0 && dsValues.Tables[0].Rows.Count > 0)
                {
                    valuesBeforeOperation = string.Format("Before Changes In table Tracker_{0} [ID]={1},", TrackerId, TrackerIdId);
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string columnName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                        string dataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string dataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);

                        if (!string.IsNullOrEmpty(columnName) && !string.IsNullOrEmpty(dataType))
                        {
                            if (!string.IsNullOrEmpty(dataValues))
                            {
                                if (dataValues.Contains(":")) //DropDown
                                {
                                    // Example: 'Low:Medium:High' gives three rows with identical
                                    // ID and VALUE, so each item's text and value are the same
                                    // word.
                                    string[] dropData = dataValues.Split(':');
                                    DataTable dtDropDownData = new DataTable();
                                    dtDropDownData.Columns.Add("ID", typeof(string));
                                    dtDropDownData.Columns.Add("VALUE", typeof(string));
                                    for (int j = 0; j < dropData.Length; j++)
                                    {
                                        dtDropDownData.Rows.Add(Convert.ToString(dropData[j]), Convert.ToString(dropData[j]));
                                    }

                                    DropDownList ddl = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                    if (ddl != null)
                                    {
                                        ddl.DataSource = dtDropDownData;
                                        ddl.DataTextField = "ID";
                                        ddl.DataValueField = "VALUE";
                                        // DataBind replaces any items bound earlier, so the list
                                        // holds exactly the parsed values.
                                        ddl.DataBind();

                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            ddl.SelectedValue = value;
                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                            
                                        }
                                        else
                                        {
                                            value = "NULL";
                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);

                                            // With no stored value the placeholder goes first;
                                            // Edit and Insert later treat 'Select Value' as empty
                                            // and write NULL.
                                            ddl.Items.Insert(0, "Select Value");
                                        }
                                    }
                                }
                                else if (dataValues.Contains("|")) //MultiSelectListbox
                                {
                                    string[] dropData = dataValues.Split('|');
                                    DataTable dtDropDownData = new DataTable();
                                    dtDropDownData.Columns.Add("ID", typeof(string));
                                    dtDropDownData.Columns.Add("VALUE", typeof(string));
                                    for (int j = 0; j < dropData.Length; j++)
                                    {
                                        dtDropDownData.Rows.Add(Convert.ToString(dropData[j]), Convert.ToString(dropData[j]));
                                    }

                                    ListBox lbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                    if (lbox != null)
                                    {
                                        lbox.DataSource = dtDropDownData;
                                        lbox.DataTextField = "ID";
                                        lbox.DataValueField = "VALUE";
                                        lbox.DataBind();

                                        string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            string[] entries = value.Split(',');
                                            foreach (string item in entries)
                                            {
                                                // Matches by text and value together, which works
                                                // because both were bound from the same option
                                                // string.
                                                if (lbox.Items.Contains(new ListItem(item)))
                                                {
                                                    lbox.Items.FindByText(item).Selected = true;
                                                }
                                            }
                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                            
                                        }
                                        else
                                        {
                                            value = "NULL";
                                            valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                if (txt != null)
                                {
                                    string value = dsValues.Tables[0].Rows[0][columnName].ToString();
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        txt.Text = value;
                                        valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                        
                                    }
                                    else
                                    {
                                        value = "NULL";
                                        valuesBeforeOperation += string.Format("[{0}]={1},", columnName, value);
                                    }
                                }
                            }
                        }
                    }
                }
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:fillValuesInControls()", ex.ToString());
        }
    }

    /// <summary>
    /// On Edit Page load,Fill the Dropdown "s and multiple select list box values
    /// </summary>
    private void fillValuesInDropdownControls()
    {
        // Binds list items for ':' and '|' columns without selecting anything, for a form that
        // starts empty; only drop-downs get the 'Select Value' placeholder at the top.
        try
        {
            if (Session["TrackerId"] != null)
            {
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
                ds = new DataSet();
                Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
                ds = getDatasetForColumns(TrackerId);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string columnName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                        string dataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string dataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);

                        // Columns without DataValues have nothing to bind and are skipped.
                        if (!string.IsNullOrEmpty(columnName) && !string.IsNullOrEmpty(dataType) && !string.IsNullOrEmpty(dataValues))
                        {

                            if (dataValues.Contains(":")) //DropDown
                            {
                                string[] dropData = dataValues.Split(':');
                                DataTable dtDropDownData = new DataTable();
                                dtDropDownData.Columns.Add("ID", typeof(string));
                                dtDropDownData.Columns.Add("VALUE", typeof(string));
                                for (int j = 0; j < dropData.Length; j++)
                                {
                                    dtDropDownData.Rows.Add(Convert.ToString(dropData[j]), Convert.ToString(dropData[j]));
                                }

                                DropDownList ddl = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                if (ddl != null)
                                {
                                    ddl.DataSource = dtDropDownData;
                                    ddl.DataTextField = "ID";
                                    ddl.DataValueField = "VALUE";
                                    ddl.DataBind();
                                    ddl.Items.Insert(0, "Select Value");
                                }


                            }
                            else if (dataValues.Contains("|"))
                            {
                                string[] dropData = dataValues.Split('|');
                                DataTable dtDropDownData = new DataTable();
                                dtDropDownData.Columns.Add("ID", typeof(string));
                                dtDropDownData.Columns.Add("VALUE", typeof(string));
                                for (int j = 0; j < dropData.Length; j++)
                                {
                                    dtDropDownData.Rows.Add(Convert.ToString(dropData[j]), Convert.ToString(dropData[j]));
                                }

                                ListBox lbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));

                                if (lbox != null)
                                {
                                    lbox.DataSource = dtDropDownData;
                                    lbox.DataTextField = "ID";
                                    lbox.DataValueField = "VALUE";
                                    lbox.DataBind();


                                }


                            }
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
    /// <summary>
    /// To Check whether columnn data type is string or Date
    /// </summary>
    /// <param name="columnName"></param>
    /// <returns></returns>
    protected bool isStringOrDateDataType(string columnName)
    {
        // Matches by substring after upper-casing, so 'nvarchar(50)', 'DATETIME' and
        // 'smalldatetime' count, while 'int', 'text' and 'bit' do not. Insert quotes matched types
        // directly and sends the rest through ToSqlLiteral; null or empty input returns false.
        if (!string.IsNullOrEmpty(columnName))
        {
            if (columnName.ToUpper().Contains("VARCHAR") || columnName.ToUpper().Contains("DATE"))
                return true;
            else
                return false;
        }
        else
            return false;
    }


    /// <summary>
    /// Set Error Message in Label
    /// </summary>
    /// <param name="value"></param>
    protected void ErrorMsg(String value)
    {
        // Empty messages leave the label unchanged; a failure while setting it is only written to
        // the log.
        try
        {
            if (!string.IsNullOrEmpty(value))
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
    /// Set Success Message in Label
    /// </summary>
    /// <param name="value"></param>
    protected void SuccessMsg(String value)
    {
        // Rebuilds the dynamic form before setting the green text.
        try
        {
            CreateDynamicForm();
            if (!string.IsNullOrEmpty(value))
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

    protected void closeCurrentPage()
    {
        // Writes a script that closes the browser window holding this page; it is written ahead of
        // the page markup and the rest of the response still renders.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    #region EventHandlers

    /// <summary>
    /// Saves the new record in Tracker
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        // Save path: moves files marked for deletion first, then reads the user's IsEdit and IsAdd
        // flags from TrackerAccessRights and runs Edit or Insert only when the matching flag is
        // true. Without a rights row, or with the flag false or empty, nothing is saved and no
        // message is shown.
        try
        {
            // Runs first, so files marked with the delete icon are renamed aside before rights are
            // checked or the record is saved.
            Delete();
            bool isAllowEdit = false;
            bool isAllowAdd = false;
            if (TrackerId > 0)
            {
                // Single quotes in the user id are doubled so the id stays inside its literal;
                // TrackerId is an int and goes in unquoted.
                query = string.Format("Select top 1 * from dbo.TrackerAccessRights where UserId='{0}' and TrackerId={1}", Convert.ToString(Session["UserID"]).Replace("'", "''"), TrackerId);
                DataSet ds1 = new DataSet();
                ds1 = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

                if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                {
                    // An empty or DBNull flag counts as no right; Convert.ToBoolean then only sees
                    // a bool value or True/False text.
                    DataTable dtTrackerRights = ds1.Tables[0];

                    //edit and add new validations
                    if (!string.IsNullOrEmpty(Convert.ToString(dtTrackerRights.Rows[0]["IsEdit"])) && Convert.ToBoolean(dtTrackerRights.Rows[0]["IsEdit"]))
                    {
                        isAllowEdit = true;
                    }
                    if (!string.IsNullOrEmpty(Convert.ToString(dtTrackerRights.Rows[0]["IsAdd"])) && Convert.ToBoolean(dtTrackerRights.Rows[0]["IsAdd"]))
                    {
                        isAllowAdd = true;
                    }
                }
            }


            Session["ErrorLocation"] = "EditTracker.aspx.cs, btnSave_Click Event";
            // isEdit comes from the query string read in Page_Load, so a row id in the URL always
            // takes the update path and never Insert, whatever the add right says.
            if (isEdit) //for Edit Path
            {
                if (isAllowEdit)
                {
                    Edit();
                }
            }
            else if (isAllowAdd)
            {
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
            // Runs after success or failure, so a later save in the same session cannot log a
            // stale before image.
            Session.Remove("valuesBeforeOperation");
        }

    }

    private void Edit()
    {
        // Builds one UPDATE for the current row from the controls, appends LastEditDate, runs it,
        // and on success logs the before image from session and the after image, then closes the
        // window.
        DataTable dtbl = new DataTable();
        try
        {

            query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);
            string updateQuery = string.Format("UPDATE DBO.Tracker_{0} SET ", TrackerId);

            TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
            TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            ds = new DataSet();
            Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns";
            // RetriveControlValue returns one row per collected column with its text value and
            // declared type, in EditSequence order.
            dtbl = RetriveControlValue(TrackerId);

            query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);

            if (dtbl != null && dtbl.Rows.Count > 0)
            {
                valuesAfterOperation = string.Format("After Changes In table Tracker_{0} [ID]={1},",TrackerId,TrackerIdId);
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    string colName = dtbl.Rows[i]["ColumnName"].ToString();
                    if (!string.IsNullOrEmpty(colName))
                    {
                        // The key is never updated; it only appears in the WHERE clause.
                        if (colName != "ID")
                        {
                            string value = Convert.ToString(dtbl.Rows[i]["ColumnValue"]);
                            string dataType = Convert.ToString(dtbl.Rows[i]["DataType"]);

                            // 'Select Value' is the drop-down placeholder, so choosing it clears
                            // the column to NULL.
                            if (string.IsNullOrEmpty(value) || value.Equals("Select Value"))
                            {
                                value = "";
                            }

                            if (!string.IsNullOrEmpty(value))
                            {
                                valuesAfterOperation += string.Format("[{0}]={1},", colName, value);
                               
                            }
                            else
                            {
                                valuesAfterOperation += string.Format("[{0}]={1},", colName, "NULL");
                              
                            }

                            if (!string.IsNullOrEmpty(dataType) && !string.IsNullOrEmpty(colName))
                            {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    // Strings and dates are quoted with single quotes doubled;
                                    // other types go through ToSqlLiteral, which leaves numbers
                                    // bare. Example: Note "it's" and Qty 3 add
                                    // [Note]='it''s',[Qty]=3, to the SET list.
                                    if (dataType.ToUpper().Contains("VARCHAR") || dataType.ToUpper().Contains("DATE"))
                                        updateQuery += string.Format("[{0}]='{1}',", colName, value.Replace("'", "''"));
                                    else
                                        updateQuery += "[" + colName + "]=" + ToSqlLiteral(value) + ",";
                                }
                                else
                                {
                                    // Empty values become an unquoted NULL whatever the column
                                    // type.
                                    value = "NULL";
                                    updateQuery += "[" + colName + "]=" + value + ",";
                                }
                            }
                        }
                    }
                }
            }

            // Drops the trailing comma left by the last assignment.
            updateQuery = updateQuery.Substring(0, updateQuery.Length - 1);

            // LastEditDate is always set, with date and time in yyyy-MM-dd HH:mm:ss form.
            updateQuery = updateQuery + ",LastEditDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            // Example result: UPDATE DBO.Tracker_5 SET [Note]='x',[Qty]=3,LastEditDate='<now>'
            // WHERE [id]=42.
            updateQuery += " WHERE [id]=" + TrackerIdId;
             Session["ErrorPosition"] = "Before auditTrail.AddToAuditLog BeforeValues";
            Session["ErrorPosition"] = "Before executing Update Statement";
            // ExecuteSQLQuery returns false on failure; the audit entries are written only when it
            // succeeds.
            bool result = objGen.ExecuteSQLQuery(strConn, updateQuery);
            if (result)
            {
                auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                closeCurrentPage();
            }
            else
            {
                // On failure the window stays open with this message, and btnSave_Click's finally
                // block still clears the before image.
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
    
    private void Insert()
    {
        // Builds an INSERT from the control values with the key from GetNextID, appends
        // LastEditDate with the date only, and closes the window on success. It runs only when
        // more than one collected value is non-empty.
        DataTable dtbl = new DataTable();
        try
        {
            string insertColName = string.Empty;
            string insertColValue = string.Empty;

            TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            // TrackerIdId is 0 here in add mode; RetriveControlValue may set it to the next id
            // when files are attached.
            TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
            dtbl = RetriveControlValue(TrackerId);

            ds = new DataSet();
			Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns";
            // Next key for the ID column of Tracker_{n}, computed before the statement is built
            // and used for the key row below.
            int NextTrackerId = objGen.GetNextID(strConn, string.Format("Tracker_{0}",TrackerId), "ID");
            int Count = 0;
            if (dtbl != null && dtbl.Rows.Count > 0)
            {
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    string colName = Convert.ToString(dtbl.Rows[i]["ColumnName"]);

                    if (!string.IsNullOrEmpty(colName))
                    {
                        string value = Convert.ToString(dtbl.Rows[i]["ColumnValue"]);
                        string dataType = Convert.ToString(dtbl.Rows[i]["DataType"]);

                        // The key row's collected value is replaced by NextTrackerId.
                        if (colName == "ID")
                        {
                            value = Convert.ToString(NextTrackerId);
                        }
                        // 'Select Value' is the drop-down placeholder and means no choice.
                        if (string.IsNullOrEmpty(value) || value.Equals("Select Value"))
                        {
                            value = "";
                        }
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Counts only filled columns; NULL columns are still listed so the
                            // statement names every collected column.
                            Count++;
                            insertColName += "[" + colName + "],";
                            if (isStringOrDateDataType(dataType))
                            {
                                insertColValue += string.Format("'{0}',", value.Replace("'", "''"));
                            }
                            else
                            {
                                // Non-string types go through ToSqlLiteral: '12' stays 12, 'n/a'
                                // becomes the quoted 'n/a'.
                                insertColValue += string.Format("{0},", ToSqlLiteral(value));
                            }
                        }
                        else
                        {
                            value = "NULL";
                            insertColName += "[" + colName + "],";

                            // Empty values are written as a bare NULL in the matching position of
                            // the values list.
                            insertColValue += string.Format("{0},", value);
                            
                        }
                    }
                }

                // When the key row is present it counts as one, so this asks for at least one real
                // field. Example: only Note filled gives Count 2 and the insert runs; nothing
                // filled gives 1 and the 'fill the details' message.
                if (Count > 1)
                {
                    exp.WriteToLog("EditTracker.aspx.cs:Insert()",Count.ToString());
                    string insertQuery = string.Format("Insert into DBO.Tracker_{0} (", TrackerId);
                    insertColName += "[LastEditDate],";
                    // Insert stores the date only as yyyy-MM-dd, while Edit also writes the time.
                    insertColValue += String.Format("'{0}',", DateTime.Now.ToString("yyyy-MM-dd"));
                    // Strips the trailing commas from both lists before they are closed.
                    insertColName = insertColName.Substring(0, insertColName.Length - 1);
                    insertColValue = insertColValue.Substring(0, insertColValue.Length - 1);
                    insertColName += ")";
                    // Example: Insert into DBO.Tracker_5 ([Note],[ID],[LastEditDate])
                    // values('x',43,'<today>'), with columns in the order RetriveControlValue
                    // collected them.
                    insertQuery += insertColName + " values(" + insertColValue + ")";
                    
                    bool result = objGen.ExecuteSQLQuery(strConn, insertQuery);
                    if (result)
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
    /// Decides whether a value can go into SQL bare. Text that parses as a decimal under the
    /// invariant culture, allowing sign, decimal point, exponent and surrounding spaces, is
    /// returned trimmed; anything else is quoted with single quotes doubled. Examples: ' 3.5 '
    /// gives 3.5, '-2e3' gives -2e3, '1,000' is quoted because NumberStyles.Float has no thousands
    /// separator, and abc gives 'abc'.
    /// </summary>
    private static string ToSqlLiteral(string value)
    {
        decimal number;
        if (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            return value.Trim();
        return "'" + value.Replace("'", "''") + "'";
    }

    /// <summary>
    /// Retriving the control values from Array
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private DataTable RetriveControlValue(int id)
    {
        // Reads the user's input back into a table of ColumnName, ColumnValue and DataType, one
        // row per column whose control is found, following the same DataValues branching and ID
        // prefixes as CreateDynamicForm. Edit and Insert turn these rows into SQL.
        string value = string.Empty;
        DataTable dt = new DataTable();
        dt.Columns.Add("ColumnName");
        dt.Columns.Add("ColumnValue");
        dt.Columns.Add("DataType");
        try
        {
            // Kept in a local rather than the shared ds, because the file case calls
            // GetTrackerFilePath, which replaces ds in the middle of this loop.
            DataSet dstype = getDatasetForColumns(TrackerId);
            if (dstype != null && dstype.Tables.Count > 0 && dstype.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dstype.Tables[0].Rows.Count; i++)
                {
                    string columnName = Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]);
                    string dataType = Convert.ToString(dstype.Tables[0].Rows[i]["DataType"]);
                    string dataValues = Convert.ToString(dstype.Tables[0].Rows[i]["DataValues"]);

                    if (!string.IsNullOrEmpty(columnName) && !string.IsNullOrEmpty(dataType))
                    {
                        if (!string.IsNullOrEmpty(dataValues))
                        {
                            if (dataValues.Contains('{'))
                            {
                                dataValues = dataValues.Substring(1, dataValues.Length - 2);
                                string[] str = dataValues.Split(new string[] { "],[" }, StringSplitOptions.None);
                                if (str.Length > 0)
                                {
                                    str[0] = str[0].ToString().Replace("[", "");
                                    str[str.Length - 1] = str[str.Length - 1].ToString().Replace("]", "");
                                    switch (str[3].ToString())
                                    {
                                        case "0": //text
                                            {
                                                TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));
                                                if (txt != null)
                                                {
                                                    value = txt.Text;
                                                    dt.Rows.Add(columnName, value, dataType);
                                                }
                                                break;
                                            }

                                        case "1": //select
                                            {
                                                DropDownList ddl = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));

                                                if (ddl != null)
                                                {
                                                    // The placeholder item's value is 'Select Value',
                                                    // which Edit and Insert turn into NULL.
                                                    value = ddl.SelectedItem.Value;
                                                    dt.Rows.Add(columnName, value, dataType);
                                                }
                                                break;
                                            }

                                        case "2": //Multiple Select
                                            {
                                                ListBox lbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));

                                                if (lbox != null)
                                                {
                                                    // Selected values are joined with a trailing comma,
                                                    // e.g. 'A,B,'; unlike the check box list below, this
                                                    // comma is kept.
                                                    value = "";
                                                    foreach (ListItem li in lbox.Items)
                                                    {
                                                        if (li.Selected)
                                                        {
                                                            value = value + li.Value + ",";
                                                        }
                                                    }
                                                    dt.Rows.Add(columnName, value, dataType);
                                                }
                                                break;
                                            }

                                        case "3": //Check Box
                                            {
                                                CheckBox chk = (CheckBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));

                                                if (chk != null)
                                                {
                                                    // Checked becomes '1' and unchecked '0', so a check
                                                    // box column is never written as NULL.
                                                    if (chk.Checked)
                                                        value = "1";
                                                    else
                                                        value = "0";

                                                    dt.Rows.Add(columnName, value, dataType);
                                                }
                                                break;
                                            }

                                        case "4": //Check Box List
                                            {
                                                CheckBoxList chkBoxList = (CheckBoxList)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));

                                                if (chkBoxList != null)
                                                {
                                                    value = "";
                                                    foreach (ListItem li in chkBoxList.Items)
                                                    {
                                                        if (li.Selected)
                                                        {
                                                            value = value + li.Value + ",";
                                                        }
                                                    }
                                                    // Trims the trailing comma: 'A,B,' becomes 'A,B'.
                                                    // Nothing selected leaves an empty string, saved as
                                                    // NULL.
                                                    if (value.Length > 1)
                                                        value = value.Substring(0, value.Length - 1);

                                                   dt.Rows.Add(columnName, value, dataType);
                                                }


                                                break;
                                            }
                                        case "5": //Radio Button List
                                            {
                                                RadioButtonList rdoBoxList = (RadioButtonList)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));

                                                if (rdoBoxList != null)
                                                {
                                                    // SelectedValue is empty when no option is chosen,
                                                    // which Edit and Insert save as NULL.
                                                    value = rdoBoxList.SelectedValue;
                                                    dt.Rows.Add(columnName, value, dataType);
                                                }
                                                break;
                                            }
                                        case "6": //Label
                                            {
                                                // Found only when a control with the 'txt' prefix
                                                // exists; otherwise this column is left out of the
                                                // result.
                                                Label label = (Label)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));

                                                if (label != null)
                                                {
                                                    value = label.Text;
                                                    dt.Rows.Add(columnName, value, dataType);
                                                }
                                                break;
                                            }
                                        case "7": //File Upload Control
                                            {
                                                // File column: value becomes the comma list of
                                                // document names to store, built from the names in
                                                // the hdnFiles hidden field plus, on edit, the names
                                                // already stored.
                                                FileUpload file = (FileUpload)PlaceHolder1.FindControl("file" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));

                                                value = "";
                                                DataSet dsTracker = new DataSet();
                                                dsTracker = GetTrackerFilePath();
                                                //check file uploaded or not
                                                if (file.HasFiles)   //file selected
                                                {
                                                    // hdnFiles holds the chosen names as a comma list;
                                                    // each name becomes part of a disk file name and of
                                                    // the stored value.
                                                    string[] files = hdnFiles.Value.Split(',');
                                                    for (int d = 0; d < files.Length; d++)
                                                    {
                                                        string f = files[d];

                                                        // In add mode the row has no id yet, so the highest
                                                        // existing id plus one is used as the file prefix.
                                                        // Example: highest id 12 gives 13; an empty table
                                                        // gives '' and then 1.
                                                        if (TrackerIdId <= 0)
                                                        {
                                                            string lastId = GetTrackerCount();
                                                            if (lastId == "")
                                                            {
                                                                lastId = "0";
                                                            }
                                                            int tid = Convert.ToInt32(lastId)+1;
                                                            TrackerIdId = tid;
                                                        }
                                                        string Path = Convert.ToString(dsTracker.Tables[0].Rows[0]["Name"]);
                                                        // Example: the SETTINGS folder, tracker 5, new row
                                                        // 13 and 'a.pdf' give <folder>\5_13_a.pdf.
                                                        string destinationPath = Path + "\\" + TrackerId + "_" + TrackerIdId + "_" + f;
                                                        // Creates the folder when it does not exist yet, so
                                                        // the save below has a target.
                                                        if (!Directory.Exists(Path))
                                                            Directory.CreateDirectory(Path);
                                                        file.SaveAs(destinationPath);
                                                        // On edit, the names already stored are placed ahead
                                                        // of the new one so existing documents stay in the
                                                        // list.
                                                        if (isEdit)
                                                        {
                                                            string fileName = string.Empty;
                                                            Session["ErrorLocation"] = "EditTracker.aspx.cs, GetTrackerFilePath()";
                                                            DataSet ds = new DataSet();
                                                            query = string.Format("SELECT SupportingDocuments from Tracker_{0} Where Id ={1}", TrackerId,TrackerIdId);
                                                            Session["ErrorPosition"] = "Before executing query";
                                                            ds = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
                                                            string files1 = Convert.ToString(ds.Tables[0].Rows[0]["SupportingDocuments"]);
                                                            string[] Files = files1.Split(',');

                                                            for (int j = 0; j < Files.Count(); j++)
                                                            {
                                                                value = value+Files[j] + ",";
                                                            }
                                                        }
                                                        // The last new name gets no trailing comma:
                                                        // 'a.pdf,b.pdf' in hdnFiles ends as 'a.pdf,b.pdf' in
                                                        // add mode.
                                                        if (d == files.Length-1)
                                                            value += f;
                                                        else
                                                            value = value + f + ",";
                                                        exp.WriteToLog("EditTracker.aspx.cs:RetriveControlValue()",value);

                                                    }
                                                }
                                            else   //file is not uploaded 
                                            {
                                                // No new files: on edit the stored list is reloaded
                                                // unchanged; in add mode value stays empty and the
                                                // column is saved as NULL.
                                                if (isEdit)
                                                    {
                                                        string fileName = string.Empty;
                                                        Session["ErrorLocation"] = "EditTracker.aspx.cs, GetTrackerFilePath()";
                                                        DataSet ds = new DataSet();
                                                        query = string.Format("SELECT [SupportingDocuments] from Tracker_{0} Where Id ={1}", TrackerId,TrackerIdId);
                                                        Session["ErrorPosition"] = "Before executing query";
                                                        ds = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
                                                    string files1 = Convert.ToString(ds.Tables[0].Rows[0]["SupportingDocuments"]);
                                                    string[] Files = files1.Split(',');

                                                    value = value + string.Join(",", Files);
                                                }
                                            }

                                                dt.Rows.Add(columnName, value, dataType);
                                                // Setting i to the row count ends the outer loop
                                                // after this column, so columns ordered after the
                                                // file column are not collected.
                                                i = dstype.Tables[0].Rows.Count;
                                                break;

                                            }
                                        case "8": //Text  
                                            {
                                                TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));
                                                if (txt != null)
                                                {
                                                    value = txt.Text;
                                                    dt.Rows.Add(columnName, value, dataType);
                                                }
                                                break;
                                            }

                                        default: //Text  
                                            {
                                                TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));
                                                if (txt != null)
                                                {
                                                    value = txt.Text;
                                                    dt.Rows.Add(columnName, value, dataType);
                                                }
                                                break;
                                            }
                                    }
                                }
                            }
                            else if (dataValues.Contains(":")) //DropDown
                            {
                                // ':' DataValues: the value is the chosen option word or 'Select
                                // Value'.
                                DropDownList ddl = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));

                                if (ddl != null)
                                {
                                    value = ddl.SelectedValue;
                                    dt.Rows.Add(columnName, value, dataType);
                                }
                            }
                            else if (dataValues.Contains("|")) //MultiSelectListbox
                            {
                                ListBox lbox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));

                                if (lbox != null)
                                {
                                    value = "";
                                    foreach (ListItem li in lbox.Items)
                                    {
                                        if (li.Selected)
                                        {
                                            value = value + li.Value + ",";
                                        }
                                    }
                                    // Same trailing-comma trim as the check box list.
                                    if (value.Length > 1)
                                        value = value.Substring(0, value.Length - 1);

                                    dt.Rows.Add(columnName, value, dataType);
                                }


                            }
                            else if (dataValues.Contains("~"))
                            {

                                // '~' DataValues mark the search-style text box made in
                                // CreateDynamicForm; it is read as plain text.
                                TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));
                                if (txt != null)
                                {
                                    value = txt.Text;
                                    dt.Rows.Add(columnName, value, dataType);
                                }

                            }
                        }
                        else
                        {
                            TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dstype.Tables[0].Rows[i]["ColumnName"]));

                            if (txt != null)
                            {
                                value = txt.Text;
                                dt.Rows.Add(columnName, value, dataType);
                            }
                        }
                    }

                    // The key column has no control, since CreateDynamicForm skips it, so its row
                    // is added here. value still holds whatever the previous column set; Insert
                    // replaces it with the next id and Edit skips the key.
                    if (!string.IsNullOrEmpty(columnName))
                    {
                        if (columnName.ToUpper() == "ID")
                        {
                            dt.Rows.Add(columnName, value, dataType);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:RetriveControlValue()", ex.ToString());
        }

        // On failure the rows gathered so far are still returned, so a partial table can reach
        // Edit or Insert.
        return dt;
    }

    /// <summary>
    /// Cancelling and closing the record in Tracker
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Logs which mode was cancelled, then closes the window; nothing is saved and files marked
        // for deletion stay on disk.
        if (isEdit) //for Edit Path
        {
            auditlogString = string.Format("Tracker: User clicked Cancel button for table Tracker_{0} in Edit Mode for ID={1}", TrackerId, TrackerIdId);
        }
        else
        {
            auditlogString = string.Format("Tracker: User clicked Cancel button for table Tracker_{0} in Add New Mode", TrackerId);
        }
        auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], auditlogString, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        closeCurrentPage();
    }


    /// <summary>
    /// Writes the same audit text as btnCancel_Click and closes the window; it changes no data
    /// itself.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        if (isEdit) //for Edit Path
        {
            auditlogString = string.Format("Tracker: User clicked Cancel button for table Tracker_{0} in Edit Mode for ID={1}", TrackerId, TrackerIdId);
        }
        else
        {
            auditlogString = string.Format("Tracker: User clicked Cancel button for table Tracker_{0} in Add New Mode", TrackerId);
        }
        auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], auditlogString, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        closeCurrentPage();
    }
    #endregion

    #region Dynamic Form


    /// <summary>
    /// Builds one table row per column definition except ID: a caption cell and an input cell whose
    /// control depends on DataValues. A '{' descriptor names the control kind and either a lookup
    /// query or inline options; ':' gives a drop-down, '|' a multi-select list, '~' a search text
    /// box, and empty a plain text box. Inputs get IDs 'txt', 'lbl' or 'file' plus the column name,
    /// which the fill and read-back methods use to find them. EditSequence up to 1000 goes left,
    /// above goes right.
    /// </summary>
    private void CreateDynamicForm()
    {
        DataSet ds3 = new DataSet();
        try
        {
            // Re-enables the Save button Page_Load hid; it stays visible even if the column query
            // below fails.
            btnSave.Visible = true;

            Session["ErrorLocation"] = "EditTracker.aspx.cs, CreateDynamicForm Event";
            ds = new DataSet();
            Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
            ds = getDatasetForColumns(TrackerId);
            Session["ErrorPosition"] = "After getting ds from getDatasetForColumns()";

            HtmlTableRow htmlTblRow = new HtmlTableRow();
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ds3 = new DataSet();
                    // The key column is never editable, so it gets no row; RetriveControlValue
                    // adds it separately.
                    if (!Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]).Equals("ID"))
                    {
                        string dataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string dataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);
                        // getDatasetForColumns turns a NULL EditSequence into 999, so this
                        // conversion gets a number and such columns land in the left table.
                        int EditSequence = Convert.ToInt32(ds.Tables[0].Rows[i]["EditSequence"]);
                        htmlTblRow = new HtmlTableRow();
                        htmlTblRow.EnableViewState = true;
                        htmlTblRow.Attributes.Add("runat", "server");

                        HtmlTableCell htmlTblCell = new HtmlTableCell();
                        htmlTblCell.Width = "200px";
                        htmlTblCell.Align = "Left";

                        Label lblControl = new Label();
                        // Caption labels are numbered by row ('lbl0', 'lbl1', ...), separate from
                        // the 'lbl' plus column name ID of label-kind inputs.
                        lblControl.ID = "lbl" + i.ToString();
                        if (dataType != null && dataType.ToUpper().Contains("DATE"))
                        {
                            // The hint shows today's date in 'yyyy MMM dd' form as a sample of the
                            // expected input.
                            string dateFormat = DateTime.Now.ToString("yyyy MMM dd");
                            lblControl.Text = ds.Tables[0].Rows[i]["ColumnName"].ToString() + "(Format like " +dateFormat+ "):";
                        }
                        else
                        {
                            lblControl.Text = ds.Tables[0].Rows[i]["ColumnName"].ToString() + " :";
                        }
                        lblControl.CssClass = "tblLabel";
                        lblControl.EnableViewState = true;
                        lblControl.Width = 200;
                        lblControl.Attributes.Add("runat", "server");
                        htmlTblCell.Controls.Add(lblControl);
                        htmlTblRow.Cells.Add(htmlTblCell);

                        //-------------Table Data Cell---------------

                        HtmlTableCell htmlTblCellData = new HtmlTableCell();
                        htmlTblCellData.Align = "Left";

                        if (!string.IsNullOrEmpty(dataValues))
                        {
                            if (dataValues.Contains('{'))
                            {
                                dataValues = dataValues.Substring(1, dataValues.Length - 2);
                                string[] str = dataValues.Split(new string[] { "],[" }, StringSplitOptions.None);
                                if (str.Length > 0)
                                {
                                    str[0] = str[0].ToString().Replace("[", "");
                                    str[str.Length - 1] = str[str.Length - 1].ToString().Replace("]", "");
                                    // A non-blank first segment means a lookup: it is table.column
                                    // for the id, the second segment the name column, the third
                                    // the trailing clause. Example: 'Dept.ID', 'Dept.Name', 'where
                                    // Active=1' give 'select Dept.ID as ID,Dept.Name as NAME from
                                    // Dept where Active=1 Order by Dept.Name'.
                                    if (str[0].ToString().Trim() != "")
                                    {
                                        // The table name is the text before the first '.', so a
                                        // first segment without a dot throws here and ends the
                                        // form build in the catch.
                                        query = "select " + str[0].ToString() + " as ID," + str[1].ToString() + " as NAME from "
                                            + str[0].ToString().Substring(0, str[0].ToString().IndexOf('.')) + " " + str[2].ToString()
                                            + " Order by " + str[1].ToString();

                                        ds3 = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);

                                    }
                                    else if (str[5].ToString().Trim() != "")
                                    {
                                        // Otherwise the sixth segment holds inline options, split
                                        // on ':' for a drop-down or '|' for a list, each option
                                        // used as both ID and NAME; fewer than six segments make
                                        // this throw.
                                        string[] dropData = str[5].ToString().Trim().Split(':');
                                        string[] dropDatacheckbox = str[5].ToString().Trim().Split('|');
                                        if (dropData.Length > 0 && str[5].ToString().Trim().Contains(":")) //DropDown
                                        {
                                            DataTable dtDropDownData = new DataTable();
                                            dtDropDownData.Columns.Add("ID", typeof(string));
                                            dtDropDownData.Columns.Add("NAME", typeof(string));
                                            for (int j = 0; j < dropData.Length; j++)
                                            {
                                                dtDropDownData.Rows.Add(dropData[j].ToString(), dropData[j].ToString());
                                            }

                                            // ds3 is a fresh DataSet for each column, so each
                                            // control binds only its own options.
                                            ds3.Tables.Add(dtDropDownData);

                                        }
                                        else if (dropDatacheckbox.Length > 0 && str[5].ToString().Trim().Contains("|"))
                                        {
                                            DataTable dtDropDownData = new DataTable();
                                            dtDropDownData.Columns.Add("ID", typeof(string));
                                            dtDropDownData.Columns.Add("NAME", typeof(string));
                                            for (int j = 0; j < dropDatacheckbox.Length; j++)
                                            {
                                                dtDropDownData.Rows.Add(dropDatacheckbox[j].ToString(), dropDatacheckbox[j].ToString());
                                            }

                                            ds3.Tables.Add(dtDropDownData);


                                        }
                                    }

                                    // The fourth segment picks the control; the ID prefix chosen
                                    // here has to match the one the fill and read-back methods
                                    // look up.
                                    switch (str[3].ToString())
                                    {
                                        case "0": //Text


                                            TextBox txt = new TextBox();
                                            txt.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                txt.Attributes.Add("Disabled", "True");
                                            }
                                            // Types containing INT, such as int or bigint, add the
                                            // numberinput CSS class.
                                            if (dataType != null && dataType.ToUpper().Contains("INT"))
                                                txt.CssClass = "txtbox numberinput";
                                            else
                                                txt.CssClass = "txtbox";
                                            txt.Width = 150;
                                            txt.EnableViewState = true;
                                            txt.Attributes.Add("runat", "server");
                                            htmlTblCellData.Controls.Add(txt);

                                            break;

                                        case "1": //Select
                                            DropDownList ddl = new DropDownList();
                                            ddl.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                ddl.Attributes.Add("Disabled", "True");
                                            }
                                            ddl.CssClass = "txtbox";
                                            ddl.Width = 150;
                                            ddl.EnableViewState = true;
                                            ddl.Attributes.Add("runat", "server");
                                            // Binds to the first table of ds3; lookup rows supply
                                            // the ID and NAME aliases, inline options the ID and
                                            // NAME columns built above.
                                            ddl.DataSource = ds3;
                                            ddl.DataTextField = "NAME";
                                            ddl.DataValueField = "ID";
                                            ddl.DataBind();
                                            // The placeholder is inserted after binding, so it is
                                            // item 0 with text and value 'Select Value'.
                                            ddl.Items.Insert(0, "Select Value");
                                            htmlTblCellData.Controls.Add(ddl);

                                            break;

                                        case "2": //Multiple Select
                                            ListBox lbox = new ListBox();
                                            lbox.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                lbox.Attributes.Add("Disabled", "True");
                                            }
                                            lbox.CssClass = "txtbox"; lbox.Width = 150;
                                            // Multiple selection lets several values be stored as
                                            // a comma list.
                                            lbox.SelectionMode = ListSelectionMode.Multiple;
                                            lbox.EnableViewState = true;
                                            lbox.Attributes.Add("runat", "server");
                                            lbox.DataSource = ds3;
                                            lbox.DataTextField = "NAME";
                                            lbox.DataValueField = "ID";
                                            lbox.DataBind();
                                            htmlTblCellData.Controls.Add(lbox);

                                            break;

                                        case "3": //CheckBox
                                            CheckBox chk = new CheckBox();
                                            chk.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                chk.Attributes.Add("Disabled", "True");
                                            }
                                            chk.CssClass = "txtbox";
                                            chk.Width = 150;
                                            chk.EnableViewState = true;
                                            chk.Attributes.Add("runat", "server");
                                            htmlTblCellData.Controls.Add(chk);

                                            break;

                                        case "4": //Check Box List
                                            CheckBoxList chkBoxList = new CheckBoxList();
                                            chkBoxList.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                chkBoxList.Attributes.Add("Disabled", "True");
                                            }
                                            chkBoxList.CssClass = "txtbox";
                                            chkBoxList.EnableViewState = true;
                                            chkBoxList.Attributes.Add("runat", "server");
                                            chkBoxList.DataSource = ds3;
                                            chkBoxList.DataTextField = "NAME";
                                            chkBoxList.DataValueField = "ID";
                                            chkBoxList.RepeatDirection = RepeatDirection.Horizontal;
                                            // Options wrap into rows of three.
                                            chkBoxList.RepeatColumns = 3;
                                            chkBoxList.DataBind();
                                            htmlTblCellData.Controls.Add(chkBoxList);

                                            break;

                                        case "5": //Radio Button List
                                            RadioButtonList rdoBoxList = new RadioButtonList();
                                            rdoBoxList.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                rdoBoxList.Attributes.Add("Disabled", "True");
                                            }
                                            rdoBoxList.CssClass = "txtbox";
                                            rdoBoxList.Width = 150;
                                            rdoBoxList.EnableViewState = true;
                                            rdoBoxList.Attributes.Add("runat", "server");
                                            rdoBoxList.DataSource = ds3;
                                            rdoBoxList.DataTextField = "NAME";
                                            rdoBoxList.DataValueField = "ID";
                                            rdoBoxList.RepeatDirection = RepeatDirection.Horizontal;
                                            rdoBoxList.DataBind();
                                            htmlTblCellData.Controls.Add(rdoBoxList);

                                            break;

                                        case "6": //Label
                                            Label lblText = new Label();
                                            // Label-kind inputs use the 'lbl' prefix, which
                                            // fillSelectedValuesInControls looks up for kind 6.
                                            lblText.ID = "lbl" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            lblText.CssClass = "tblLabel";
                                            lblText.EnableViewState = true;
                                            lblText.Width = 200;
                                            lblText.Attributes.Add("runat", "server");
                                            htmlTblCellData.Controls.Add(lblText);

                                            break;
                                        case "7": //File Upload Control
                                            FileUpload file = new FileUpload();
                                            file.ID = "file" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            // Records the file control's ID in session; with
                                            // several file columns the last one built wins.
                                            HttpContext.Current.Session["FileId"] = file.ID;
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                file.Attributes.Add("Disabled", "True");
                                            }
                                            if (dataType != null && dataType.ToUpper().Contains("INT"))
                                                file.CssClass = "txtbox numberinput";
                                            else
                                                file.CssClass = "filebutton";
                                            file.Width = 150;
                                            file.EnableViewState = true;
                                            file.Attributes.Add("runat", "server");
                                            // Lets the user pick several files in one input.
                                            file.AllowMultiple = true;
                                            htmlTblCellData.Controls.Add(file);

                                            break;

                                        case "8": //Text  suggesstion
                                            TextBox txt2 = new TextBox();
                                            txt2.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                txt2.Attributes.Add("Disabled", "True");
                                            }
                                            if (dataType != null && dataType.ToUpper().Contains("INT"))
                                            {
                                                txt2.CssClass = "txtbox numberinput";
                                            }
                                            else
                                            {
                                                txt2.CssClass = "txtbox";
                                            }
                                            txt2.Width = 150;
                                            txt2.EnableViewState = true;
                                            // Kind 8 is a multi-line text box; it is filled and
                                            // read back like a single-line one.
                                            txt2.TextMode = TextBoxMode.MultiLine;
                                            txt2.Attributes.Add("runat", "server");
                                            htmlTblCellData.Controls.Add(txt2);

                                            break;

                                        default: //Text 

                                            TextBox txtd = new TextBox();
                                            txtd.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                            {
                                                txtd.Attributes.Add("Disabled", "True");
                                            }
                                            if (dataType != null && dataType.ToUpper().Contains("INT"))

                                                txtd.CssClass = "txtbox numberinput";
                                            else
                                                txtd.CssClass = "txtbox";
                                            txtd.Width = 150;
                                            txtd.EnableViewState = true;
                                            txtd.Attributes.Add("runat", "server");
                                            htmlTblCellData.Controls.Add(txtd);
                                            break;

                                    }
                                }
                            }
                            else if (dataValues.Contains("~")) //attribute with search
                            {

                                TextBox txt2 = new TextBox();
                                txt2.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                {
                                    txt2.Attributes.Add("Disabled", "True");
                                }
                                if (dataType != null && dataType.ToUpper().Contains("INT"))
                                    txt2.CssClass = "txtbox numberinput";
                                else
                                    txt2.CssClass = "txtbox";
                                txt2.Width = 150;
                                txt2.EnableViewState = true;
                                // Browser autocomplete is turned off through both the attribute
                                // and AutoCompleteType.
                                txt2.Attributes.Add("AutoComplete", "off");
                                txt2.Attributes.Add("runat", "server");
                                txt2.AutoCompleteType = AutoCompleteType.Disabled;

                                htmlTblCellData.Controls.Add(txt2);
                            }
                            else
                            {
                                // Plain DataValues split on ':' or '|'; a value with neither
                                // character gets no input control, but its caption row is still
                                // added.
                                string[] dropData = dataValues.Split(':');
                                string[] dropDatacheckbox = dataValues.Split('|');

                                if (dropData.Length > 0 && dataValues.Contains(":")) //DropDown
                                {
                                    DataTable dtDropDownData = new DataTable();
                                    dtDropDownData.Columns.Add("ID", typeof(string));
                                    dtDropDownData.Columns.Add("VALUE", typeof(string));
                                    for (int j = 0; j < dropData.Length; j++)
                                    {
                                        dtDropDownData.Rows.Add(dropData[j].ToString(), dropData[j].ToString());
                                    }

                                    DropDownList ddl = new DropDownList();
                                    ddl.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                    if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                    {
                                        ddl.Attributes.Add("Disabled", "True");
                                    }
                                    ddl.CssClass = "txtbox";
                                    ddl.Width = 150;
                                    ddl.EnableViewState = true;
                                    ddl.Attributes.Add("runat", "server");
                                    ddl.DataSource = dtDropDownData;
                                    ddl.DataTextField = "Value";
                                    ddl.DataValueField = "ID";
                                    ddl.DataBind();
                                    // Same placeholder as the descriptor drop-down; Edit and
                                    // Insert map it to NULL.
                                    ddl.Items.Insert(0, "Select Value");
                                    htmlTblCellData.Controls.Add(ddl);

                                }
                                else if (dropDatacheckbox.Length > 0 && dataValues.Contains("|"))
                                {
                                    DataTable dtDropDownData = new DataTable();
                                    dtDropDownData.Columns.Add("ID", typeof(string));
                                    dtDropDownData.Columns.Add("VALUE", typeof(string));
                                    for (int j = 0; j < dropDatacheckbox.Length; j++)
                                    {
                                        dtDropDownData.Rows.Add(dropDatacheckbox[j].ToString(), dropDatacheckbox[j].ToString());
                                    }

                                    ListBox lbox = new ListBox();
                                    lbox.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                    if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                    {
                                        lbox.Attributes.Add("Disabled", "True");
                                    }
                                    lbox.CssClass = "txtbox";
                                    lbox.Width = 150;
                                    lbox.SelectionMode = ListSelectionMode.Multiple;
                                    lbox.EnableViewState = true;
                                    lbox.Attributes.Add("runat", "server");
                                    lbox.DataSource = dtDropDownData;
                                    // Text and value are the same option string, which lets the
                                    // fill code match stored entries by text.
                                    lbox.DataTextField = "ID";
                                    lbox.DataValueField = "VALUE";
                                    lbox.DataBind();
                                    htmlTblCellData.Controls.Add(lbox);

                                }
                            }
                        }
                        else
                        {
                            TextBox txt = new TextBox();
                            txt.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                            {
                                txt.Attributes.Add("Disabled", "True");
                            }
                            if (dataType != null && dataType.ToUpper().Contains("INT"))
                                txt.CssClass = "txtbox numberinput";
                            else
                                txt.CssClass = "txtbox";
                            txt.Width = 150;
                            txt.EnableViewState = true;
                            txt.Attributes.Add("AutoComplete", "off");
                            txt.Attributes.Add("runat", "server");
                            txt.AutoCompleteType = AutoCompleteType.Disabled;
                            htmlTblCellData.Controls.Add(txt);
                        }

                        //-------------Table Data Cell---------------

                        htmlTblRow.Cells.Add(htmlTblCellData);
                        // Example: EditSequence 5 or the default 999 goes to the left table, 1001
                        // to the right.
                        if (EditSequence <= 1000)
                            tblDynamicLeft.Rows.Add(htmlTblRow);
                        else
                            tblDynamicRight.Rows.Add(htmlTblRow);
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

    /// <summary>
    /// To add files in Supporting Documents Folder
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnUpload_Click(object sender, EventArgs e)
    {

        // Looks up the file control of a column named 'Supporting Documents' by its
        // 'file'-prefixed ID.
        FileUpload file = (FileUpload)PlaceHolder1.FindControl("fileSupporting Documents");

        // Files already in ~/UploadedFiles/ are listed first as link rows and their names
        // collected, so a posted file with the same name is skipped rather than saved again.
        string[] existingFiles = Directory.GetFiles(Server.MapPath("~/UploadedFiles/"));

        // Starts null; appending to null yields just the appended text, so an empty folder gives
        // ','.
        string selectedFiles = null;
        if (existingFiles.Count() > 0)
        {
            for (int j = 0; j < existingFiles.Count(); j++)
            {
                string name = Path.GetFileName(existingFiles[j]);
                selectedFiles += name + ",";
                CreateLabel(name, j);
            }
        }
        else
        {
            selectedFiles += ",";
        }

        if (file.HasFiles)
        {
            lblMsg.Text = "";

            for (int i = 0; i < file.PostedFiles.Count; i++)
            {
                string sFileName = Path.GetFileName(file.PostedFiles[i].FileName);

                //To avoid uploading same file.
                string[] existingFileNames = selectedFiles.Split(',');
                // Exact, case-sensitive match against the collected names.
                bool isExisting = existingFileNames.Contains(sFileName);
                if (isExisting)
                {
                    //Do Nothing
                }
                else
                {
                    if (sFileName != null)
                    {

                        // New rows are numbered one past the count of existing files.
                        int filename = existingFiles.Count() + 1;
                        CreateLabel(sFileName, filename);

                        // Saves into ~/UploadedFiles/ under the posted file's name.
                        file.SaveAs(this.Context.Server.MapPath("~/UploadedFiles/") + sFileName);
                    }
                    else
                    {
                        lblMsg.Text = "Please Select Files ...!!!";
                    }
                }
            }
        }
        else
        {
            // Shown when no file was posted.
            lblMsg.Text = "Please Select Files ...!!!";
        }
    }

    /// <summary>
    /// Adds a row to the left table with a link showing the file name and a delete icon link,
    /// numbered by i in their IDs, e.g. 'linkButton3' and 'linkButtonFileDelete3'. A null name
    /// still adds a row, but an empty one.
    /// </summary>
    protected void CreateLabel(string fileName, int i)
    {
        HtmlTableRow htmlTblRow = new HtmlTableRow();
        HtmlTableCell htmlTblCell = new HtmlTableCell();
        htmlTblCell.ID = "TableCellId";
        htmlTblCell.Width = "200px";
        htmlTblCell.Align = "Left";
        
        if (fileName != null)
        {
            htmlTblRow = new HtmlTableRow();
            htmlTblRow.EnableViewState = true;
            htmlTblRow.Attributes.Add("runat", "server");




            LinkButton linkbtn = new LinkButton();
            linkbtn.ID = "linkButton" + i.ToString();
            linkbtn.Text = fileName;
            linkbtn.Attributes.Add("runat", "server");
            // AutoPostBack is written out as a plain HTML attribute here; a LinkButton posts back
            // on click in any case.
            linkbtn.Attributes.Add("AutoPostBack", "True");
            htmlTblCell.Controls.Add(linkbtn);

            LinkButton linkbtnDelete = new LinkButton();
            linkbtnDelete.ID = "linkButtonFileDelete" + i.ToString();
            linkbtnDelete.Text = "<img src='delete.png' height='14' width='14'></img>";
            linkbtnDelete.Attributes.Add("runat", "server");
            htmlTblCell.Controls.Add(linkbtnDelete);

            htmlTblRow.Cells.Add(htmlTblCell);
        }

        tblDynamicLeft.Rows.Add(htmlTblRow);
    }
    #endregion

    /// <summary>
    /// Loads the column definitions for a tracker, ordered by EditSequence with NULL counted as
    /// 999, and returns them through the shared ds field. On failure the error is shown and ds is
    /// returned as it stands, normally the empty DataSet created just before the query, which
    /// callers treat as no columns.
    /// </summary>
    protected DataSet getDatasetForColumns(int id)
    {
        try
        {
            Session["ErrorLocation"] = "EditTracker.aspx.cs, getDatasetForColumns()";
            ds = new DataSet();
            // Callers in this page read ColumnName, DataType, DataValues and EditSequence from
            // this result.
            query = string.Format("SELECT [ID],[TrackerID],[ColumnName],[DataType],[DataValues],[IsSearch],[IsHyperLink],[ShowOnCommentPopup],[Sequence],[DefaultReport],isnull([EditSequence],999) as EditSequence FROM DBO.TrackerColumns  where TrackerId={0} order by EditSequence", id);
            Session["ErrorPosition"] = "Before executing query";
            ds = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:getDatasetForColumns()", ex.ToString());
        }
        return ds;
    }

    /// <summary>
    /// Reads the storage folder from the SETTINGS row whose Id is TrackerFilePath; the folder is in
    /// its Name column. Callers read Tables[0].Rows[0] without checks, so the row must exist, and
    /// this call replaces the shared ds.
    /// </summary>
    protected DataSet GetTrackerFilePath()
    {
        try
        {
            Session["ErrorLocation"] = "EditTracker.aspx.cs, GetTrackerFilePath()";
            ds = new DataSet();
            query = String.Format("SELECT Name from SETTINGS Where Id ='TrackerFilePath'");
            Session["ErrorPosition"] = "Before executing query";
            ds = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:GetTrackerFilePath()", ex.ToString());
        }
        return ds;
    }


    /// <summary>
    /// Removes one name from the row's comma-separated SupportingDocuments and writes the list
    /// back. Example: 'a.pdf,b.pdf' with 'a.pdf' removed becomes 'b.pdf,', each kept name followed
    /// by a comma.
    /// </summary>
    protected void DeleteFile(string FileName)
    {
        try
        {
            string fileNames = string.Empty;

            Session["ErrorLocation"] = "EditTracker.aspx.cs, GetTrackerFilePath()";
            ds = new DataSet();

            query = string.Format("SELECT  SupportingDocuments from Tracker_{0} Where Id ={1}", TrackerId,TrackerIdId);

            Session["ErrorPosition"] = "Before executing query";
            ds = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
            string files = Convert.ToString(ds.Tables[0].Rows[0]["SupportingDocuments"]);
            string[] Files = files.Split(',');

            for (int j = 0; j < Files.Count(); j++)
            {
                // Exact string match; every occurrence of the name is dropped.
                if(Files[j] != FileName)
                {
                    fileNames = fileNames + Files[j] + ",";
                }
            }

            // fileNames starts as an empty string, so this check passes; if every entry was
            // removed, the column is set to an empty string.
            if (fileNames !=null)
            {
                // Single quotes in the names are doubled before they are placed in the literal.
                query = string.Format("UPDATE Tracker_{0} SET [SupportingDocuments]='" + fileNames.Replace("'", "''") + "'Where Id={1} ", TrackerId, TrackerIdId);

                Session["ErrorPosition"] = "Before executing query";
                objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
            }



        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:DeleteFile()", ex.ToString());
        }
    }

    /// <summary>
    /// Returns the highest id in Tracker_{n} as text, or an empty string when the table is empty or
    /// the query fails; an empty table also shows the index error through ErrorMsg.
    /// </summary>
    protected string GetTrackerCount()
    {
        string Folder = string.Empty;

        try
        {
            Session["ErrorLocation"] = "EditTracker.aspx.cs, GetTrackerFilePath()";
            ds = new DataSet();
            // 'top 1 ... order by id desc' picks the largest id, e.g. 12 for ids 3, 7 and 12.
            query = string.Format("select top 1 id from Tracker_{0} order by id desc", TrackerId);
            Session["ErrorPosition"] = "Before executing query";
            ds = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

            Folder = Convert.ToString(ds.Tables[0].Rows[0]["id"]);
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:GetTrackerFilePath()", ex.ToString());
        }
        return Folder;
    }

        #endregion
}
