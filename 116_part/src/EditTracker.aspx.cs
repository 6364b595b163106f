/*
 * Renders an add-or-edit form for one record of a Tracker_{n} table, building its captions, input
 * controls and choice lists from the rows of DBO.TrackerColumns, and writes the form back with an
 * UPDATE or INSERT statement assembled as text. Page_Load takes the tracker number from Session
 * and the record ID from the query string, and it rebuilds the controls on every request through
 * CreateDynamicForm. On the first edit request it also fills them from the stored row and keeps a
 * before-image of that row in Session. On Save, btnSave_Click checks TrackerAccessRights, then
 * Edit or Insert reads the control values through RetriveControlValue and runs the statement. The
 * control ID pattern, txt plus the column name, ties the builder, the fill methods and the reader
 * together, and audit entries record opening, cancelling and each successful edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.Drawing;
using System.Data;
using System.Globalization;
using System.Web.SessionState;

public partial class EditTracker : System.Web.UI.Page,IRequiresSessionState
{
    /// <summary>
    /// Shared helper whose ExecuteSQL, FillCombo, GetNextID and ExecuteSQLQuery calls carry the
    /// page's queries and statements. Callers check an ExecuteSQL result for null and for empty
    /// tables before they use it, and ExecuteSQLQuery reports the outcome of a statement as a bool.
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// Every catch block in the page passes the full exception text and a method tag to WriteToLog,
    /// while only the short message goes to lblMsg through ErrorMsg.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Scratch SQL text that several methods overwrite. getDatasetForColumns replaces it on each
    /// call, so its content only matters right after the assignment that comes before its use.
    /// </summary>
    string query = string.Empty;
    OdbcConnection con;
    /// <summary>
    /// Copied from Session on each load. The audit calls read Session["UserId"] again themselves
    /// rather than using this field.
    /// </summary>
    string UserId = string.Empty;
    
    /// <summary>
    /// Holds the most recent TrackerColumns result. getDatasetForColumns assigns this field itself,
    /// so any call to it replaces what another method had loaded, including the call made inside
    /// RetriveControlValue into its own local variable.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// TrackerIdId is the record's ID from the query string and is set only in edit mode. TrackerId
    /// is the tracker number from Session and selects the table name, so TrackerId 7 means
    /// Tracker_7. Both start at 0 on each new page instance until Page_Load sets them.
    /// </summary>
    int TrackerIdId, TrackerId;
    /// <summary>
    /// Read from the ConnectionString app setting in Page_Load. Several methods read the same
    /// setting again directly instead of using this field.
    /// </summary>
    string strConn = string.Empty;
    OdbcDataReader rdr;
    /// <summary>
    /// True when the query string carries a nonempty TrackerIdId. It picks the edit or add path for
    /// logging, filling and saving, and it is worked out again on every request because the page
    /// object does not survive between requests.
    /// </summary>
    bool isEdit;
    /// <summary>
    /// Audit text of the record before editing. It is built on the first edit request and copied
    /// into Session under the same name, because on the Save postback this field is empty again.
    /// </summary>
    String valuesBeforeOperation = "";
    /// <summary>
    /// Audit text of the submitted values. Edit builds it and logs it only after the UPDATE
    /// succeeds.
    /// </summary>
    String valuesAfterOperation = "";
    /// <summary>
    /// Used only for AddToAuditLog calls. Each call passes the connection string, the session ID,
    /// the user, a text and a timestamp.
    /// </summary>
    AreaTree auditTrail = new AreaTree();
    string auditlogString = string.Empty;
    /// <summary>
    /// Wired to Load through InitializeComponent, so it runs on every request before the button
    /// click handlers. It sets up the IDs and the mode, then makes sure the dynamic controls exist.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Breadcrumb kept in Session. Later methods overwrite it and ErrorPosition as the
            // request goes on.
            Session["ErrorLocation"] = "EditTracker.aspx.cs, Page_Load Event";
            UserId = (string)Session["UserId"];
            strConn = ConfigurationSettings.AppSettings["ConnectionString"];
            // Hidden first. CreateDynamicForm shows it again as its first step, so the button
            // appears whenever the form builder runs.
            btnSave.Visible = false;
            // Convert.ToString turns whatever is stored into text before parsing. A non-numeric
            // entry throws FormatException, which the catch below reports. Without the entry the
            // field stays 0.
            if (Session["TrackerId"]!=null)
            {
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            }

            // A nonempty TrackerIdId selects edit mode. A non-numeric value makes Convert.ToInt32
            // throw before isEdit is set, so the catch shows the message and the form is not built
            // on that request.
            if (!String.IsNullOrEmpty(Request.QueryString["TrackerIdId"]))
            {
                TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                isEdit = true;
            }
            // The stored row is loaded only on the first request. On postbacks the rebuilt
            // controls get the user's posted values and view state instead, and reloading the row
            // would overwrite what the user typed.
            if (!IsPostBack)
            {
                if (isEdit)
                {
                    // For tracker 7 and record 12 the entry names table Tracker_7 and Id=12. The
                    // add-mode entry names only the table.
                    auditlogString = string.Format("Tracker: User clicked Edit button for table Tracker_{0} and Id={1}" , TrackerId,TrackerIdId);
                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], auditlogString, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));                
                }
                else
                {
                    auditlogString = string.Format("Tracker: User clicked Add New button for table Tracker_{0}" , TrackerId);
                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], auditlogString, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                // The controls have to exist before fillSelectedValuesInControls runs, because it
                // finds them by ID in PlaceHolder1.
                CreateDynamicForm();
                if (isEdit)
                {
                    fillSelectedValuesInControls();
                }
            }
            else
            {
                // Controls added in code are not kept between requests, so each postback builds
                // them again with the same IDs. ASP.NET then hands them their posted values, and
                // btnSave_Click or btnCancel_Click, which run after Load, can read those values.
                CreateDynamicForm();
            }
        }
        catch (Exception ex)
        {
            // The short message goes to the red label and the full exception goes to the log. Any
            // remaining steps of the load are skipped.
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:Page_Load()", ex.ToString());
        }
    }

    /// <summary>
    /// Attaches Page_Load before the base Init runs, so the Load event raises it.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(Page_Load);
    }
    
    /// <summary>
    /// Fills the controls built by CreateDynamicForm with the stored row and builds the
    /// before-image audit string. It reads the column metadata and the one record row, then walks
    /// the metadata and picks the control kind by the same DataValues tests CreateDynamicForm uses,
    /// so the two methods must stay in step. A column whose control is not found adds nothing to
    /// the audit string.
    /// </summary>
    private void fillSelectedValuesInControls()
    {
        try
        {
            // Both IDs are read again from their sources. Without either one, nothing is filled
            // and the Session before-image is left as it was.
            if (!String.IsNullOrEmpty(Request.QueryString["TrackerIdId"]) && Session["TrackerId"] != null)
            {
                TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
                ds = new DataSet();
                // Breadcrumb for error tracking. getDatasetForColumns replaces it as soon as it
                // runs.
                Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
                ds = getDatasetForColumns(TrackerId);

                DataSet dt = new DataSet();
                // The ID filter with TOP 1 returns at most one row. Row 0 of dt is the record that
                // every branch below reads from.
                query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);
                dt = objGen.ExecuteSQL(strConn, query);

                // If the metadata or the record is missing, no control is filled. Session still
                // receives the before-image, which then holds the empty string, because the field
                // is only assigned inside this block.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && dt!=null && dt.Tables.Count>0 && dt.Tables[0].Rows.Count>0)
                {
                    // Each column then adds [Name]=value, to this text. For tracker 7, record 12,
                    // Name Bob and an empty Qty the result is Before Changes In table Tracker_7
                    // [ID]=12,[Name]=Bob,[Qty]=NULL, and the last comma is kept.
                    valuesBeforeOperation = string.Format("Before Changes In table Tracker_{0} [ID]={1},", TrackerId, TrackerIdId);
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // DataType only needs to be nonempty here. Its content matters only when
                        // saving.
                        string ColumnName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                        string DataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string value = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);
                        
                        if (!String.IsNullOrEmpty(ColumnName) && !String.IsNullOrEmpty(DataType))
                        {
                            //1.structure that displays the Table Name and connected field for lookup ex;[sys_PayrollUser.ID],[sys_PayrollUser.FirstName],[Where field=string value]
                            if (!String.IsNullOrEmpty(value))
                            {
                                // DataValues text containing a brace is read as the bracketed
                                // lookup structure, and this test comes before the colon and pipe
                                // tests. The outer characters are dropped, the rest is split on
                                // ],[ and the leftover brackets are removed.
                                // {[T.ID],[T.Name],[],[1],[],[]} becomes T.ID, T.Name, empty, 1,
                                // empty, empty, and the fourth part picks the control kind.
                                if (value.Contains("{"))
                                {
                                    value = value.Substring(1, value.Length - 2);
                                    string[] s = value.Split(new string[] { "],[" }, StringSplitOptions.None);
                                    // The structure needs at least four parts for s[3]. With
                                    // fewer, the index throws and the catch below shows the
                                    // message, which stops the filling of the remaining columns.
                                    if (s.Length > 0)
                                    {
                                        s[0] = s[0].ToString().Replace("[", "");
                                        s[s.Length - 1] = s[s.Length - 1].ToString().Replace("]", "");

                                        //assign s[3] value based on selection
                                        switch (s[3].ToString())
                                        {
                                            // Kind codes 0 to 6 stand for text box, dropdown, list
                                            // box, check box, check box list, radio list and
                                            // label, the same mapping CreateDynamicForm uses. Any
                                            // other code falls through to the text box in default.
                                            case "0":
                                                //Textbox
                                                TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (txt != null)
                                                {
                                                    // Reading the record by column name throws if the
                                                    // record lacks a column listed in the metadata, and
                                                    // that ends the fill through the catch. A database
                                                    // NULL prints as empty, so the box stays blank and
                                                    // the audit string shows NULL.
                                                    string val = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                                    if (!String.IsNullOrEmpty(val))
                                                    {
                                                        txt.Text = val;
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                    else
                                                    {
                                                        val = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                }
                                                break;

                                            case "1":
                                                //Dropdown
                                                DropDownList ddl = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (ddl != null)
                                                {
                                                    string val = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                                    if (!String.IsNullOrEmpty(val))
                                                    {
                                                        // The stored value has to match an item value from
                                                        // the lookup's ID column. A value missing from the
                                                        // list makes the assignment throw
                                                        // ArgumentOutOfRangeException, which the catch below
                                                        // reports.
                                                        ddl.SelectedValue = val;
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                    else
                                                    {
                                                        val = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                }

                                                break;

                                            case "2":
                                                //Listbox
                                                ListBox lst = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (lst != null)
                                                {
                                                    // Stored multi-selections are item values joined by
                                                    // commas, the form RetriveControlValue produces for
                                                    // list boxes.
                                                    string selValues = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                                    if (!String.IsNullOrEmpty(selValues))
                                                    {
                                                        string[] values = selValues.Split(',');
                                                        foreach (string val in values)
                                                        {
                                                            // Each stored piece is matched against the item
                                                            // values. Stored "A,B" selects the items whose values
                                                            // are A and B, and pieces with no such item are ignored.
                                                            if (lst.Items.FindByValue(val) != null)
                                                                lst.Items.FindByValue(val).Selected = true;
                                                        }
                                                        // The audit string records the stored text
                                                        // unchanged, not only the pieces that matched an
                                                        // item.
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, selValues);
                                                    }
                                                    else {
                                                        selValues = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, selValues);
                                                    }
                                                }

                                                break;
                                            case "3":
                                                //checkbox
                                                CheckBox chk = (CheckBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (chk != null)
                                                {
                                                    string val = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                                    if (!String.IsNullOrEmpty(val))
                                                    {
                                                        // Convert.ToBoolean accepts True or False text here,
                                                        // in any letter case and with surrounding spaces.
                                                        // Other text throws FormatException, which the catch
                                                        // reports.
                                                        chk.Checked = Convert.ToBoolean(val);
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                    else
                                                    {
                                                        val = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                }
                                                break;

                                            case "4":
                                                //CheckboxList
                                                CheckBoxList cklst = (CheckBoxList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (cklst != null)
                                                {
                                                    // This is matched the same way as the list box:
                                                    // stored A,C checks the items valued A and C, and
                                                    // pieces that have no item are ignored.
                                                    string selValues = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                                    if (!String.IsNullOrEmpty(selValues))
                                                    {
                                                        string[] values = selValues.Split(',');
                                                        foreach (string val in values)
                                                        {
                                                            if (cklst.Items.FindByValue(val) != null)
                                                                cklst.Items.FindByValue(val).Selected = true;
                                                        }
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, selValues);
                                                    }
                                                    else {
                                                        selValues = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, selValues);
                                                    }
                                                }

                                                break;
                                            case "5":
                                                //RadioButtonList
                                                RadioButtonList rdlst = (RadioButtonList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (rdlst != null)
                                                {
                                                    string val = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                                    if (!String.IsNullOrEmpty(val))
                                                    {
                                                        // Like the dropdown, a value that is not one of the
                                                        // bound item values makes this assignment throw, and
                                                        // the catch below reports it.
                                                        rdlst.SelectedValue = val;
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                    else
                                                    {
                                                        val = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                }
                                                break;
                                            case "6":
                                                // Label-kind value controls are named lbl plus the
                                                // column name, the ID CreateDynamicForm gives them.
                                                // The caption labels use lbl plus a row index
                                                // instead.
                                                Label lbl = (Label)PlaceHolder1.FindControl("lbl" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (lbl != null)
                                                {
                                                    string val = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                                    if (!String.IsNullOrEmpty(val))
                                                    {
                                                        lbl.Text = val;
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                    else
                                                    {
                                                        val = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                }
                                                break;

                                            default:
                                                //1st structure uses textbox
                                                TextBox tbox = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                                if (tbox != null)
                                                {
                                                    string val = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                                    if (!String.IsNullOrEmpty(val))
                                                    {
                                                        tbox.Text = val;
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                    else
                                                    {
                                                        val = "NULL";
                                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                                //2.structure with single select drop-down in which key and values are mentioned
                                else if (value.Contains(":"))
                                {
                                    // Colon-separated DataValues such as Open:Closed produce a
                                    // dropdown whose item text and value are both the piece, so
                                    // the stored text itself becomes the SelectedValue.
                                    DropDownList dd = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                    if (dd != null)
                                    {
                                        string val = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                        if (!String.IsNullOrEmpty(val))
                                        {
                                            dd.SelectedValue = val;
                                            valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                        }
                                        else
                                        {
                                            val = "NULL";
                                            valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                        }
                                    }
                                }
                                //3.structure with Listbox with multilple select and key and values mentioned.
                                else if (value.Contains("|"))
                                {
                                    // For pipe lists such as Red|Blue each item has the same text
                                    // and value. Items.Contains with new ListItem(val) matches
                                    // only when both equal the piece, and FindByText then selects
                                    // it. Stored Red,Green selects Red and ignores Green.
                                    ListBox lstBox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                    if (lstBox != null)
                                    {
                                        string selValues = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                        if (!String.IsNullOrEmpty(selValues))
                                        {
                                            string[] values = selValues.Split(',');
                                            foreach (string val in values)
                                            {
                                                if (lstBox.Items.Contains(new ListItem(val)))
                                                    lstBox.Items.FindByText(val).Selected = true;
                                            }
                                            valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, selValues);
                                        }
                                        else {
                                            selValues = "NULL";
                                            valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, selValues);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //Last structure without values mentioned
                                TextBox tbox = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                // Columns with no DataValues are plain text boxes that show the
                                // stored text as it is.
                                if (tbox != null)
                                {
                                    string val = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                    if (!String.IsNullOrEmpty(val))
                                    {
                                        tbox.Text = val;
                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                    }
                                    else
                                    {
                                        val = "NULL";
                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                    }
                                }
                            }
                        }
                    }
                }
                // Stored so that Edit can log it on the Save postback. btnSave_Click removes the
                // entry when saving ends, whatever the outcome.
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
    /// Another fill routine that binds the colon and pipe lists from DataValues before it selects
    /// the stored value. It handles only those two structures and plain text boxes, and it builds
    /// the same before-image string as fillSelectedValuesInControls.
    /// </summary>
    private void fillValuesInControls()
    {
        try
        {
            if (!String.IsNullOrEmpty(Request.QueryString["TrackerIdId"]) && Session["TrackerId"] != null)
            {
                TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
                ds = new DataSet();
                Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
                ds = getDatasetForColumns(TrackerId);

                DataSet dt = new DataSet();
                query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);
                dt = objGen.ExecuteSQL(strConn, query);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && dt != null && dt.Tables.Count > 0 && dt.Tables[0].Rows.Count > 0)
                {
                    valuesBeforeOperation = string.Format("Before Changes In table Tracker_{0} [ID]={1},", TrackerId, TrackerIdId);
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string ColumnName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                        string DataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string value = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);

                        if (!String.IsNullOrEmpty(ColumnName) && !String.IsNullOrEmpty(DataType))
                        {

                            if (!String.IsNullOrEmpty(value))
                            {
                                //2.structure with single select drop-down in which key and values are mentioned
                                if (value.Contains(":"))
                                {
                                    // Each colon piece becomes one row whose ID and VALUE are the
                                    // same text, so A:B gives two items, A and B.
                                    string[] str = value.Split(':');
                                    DataTable dtt = new DataTable();
                                    dtt.Columns.Add("ID", typeof(string));
                                    dtt.Columns.Add("VALUE", typeof(string));
                                    for (int strLength = 0; strLength < str.Length; strLength++)
                                    {
                                        dtt.Rows.Add(Convert.ToString(str[strLength]), Convert.ToString(str[strLength]));
                                    }

                                    DropDownList dd = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                    if (dd != null)
                                    {
                                        dd.DataSource = dtt;
                                        dd.DataTextField = "ID";
                                        dd.DataValueField = "VALUE";
                                        // Binding replaces the items already in the list,
                                        // including any Select Value entry from CreateDynamicForm.
                                        dd.DataBind();

                                        string val = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                        if (!String.IsNullOrEmpty(val))
                                        {
                                            dd.SelectedValue = val;
                                            valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                        }
                                        else
                                        {
                                            val = "NULL";
                                            valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                            // The placeholder comes back only when nothing is
                                            // stored, and it goes to the top. With a stored value
                                            // the list holds only the colon pieces.
                                            dd.Items.Insert(0, "Select Value");
                                        }
                                    }
                                }
                                //3.structure with Listbox with multilple select and key and values mentioned.
                                else if (value.Contains("|"))
                                {
                                    // The pipe list is bound the same way: A|B gives items A and
                                    // B, each with equal text and value.
                                    string[] str = value.Split('|');
                                    DataTable dtt = new DataTable();
                                    dtt.Columns.Add("ID", typeof(string));
                                    dtt.Columns.Add("VALUE", typeof(string));
                                    for (int strLength = 0; strLength < str.Length; strLength++)
                                    {
                                        dtt.Rows.Add(Convert.ToString(str[strLength]), Convert.ToString(str[strLength]));
                                    }

                                    ListBox lstBox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                    if (lstBox != null)
                                    {
                                        lstBox.DataSource = dtt;
                                        lstBox.DataTextField = "ID";
                                        lstBox.DataValueField = "VALUE";
                                        lstBox.DataBind();

                                        string selValues = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                        if (!String.IsNullOrEmpty(selValues))
                                        {
                                            string[] values = selValues.Split(',');
                                            foreach (string val in values)
                                            {
                                                // Matching needs both the text and the value to
                                                // equal the stored piece, which holds here because
                                                // both come from the same DataValues piece.
                                                if (lstBox.Items.Contains(new ListItem(val)))
                                                    lstBox.Items.FindByText(val).Selected = true;
                                            }
                                            valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, selValues);
                                        }
                                        else
                                        {
                                            selValues = "NULL";
                                            valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, selValues);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //Last structure without values mentioned
                                TextBox tbox = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                if (tbox != null)
                                {
                                    string val = Convert.ToString(dt.Tables[0].Rows[0][ColumnName].ToString());
                                    if (!String.IsNullOrEmpty(val))
                                    {
                                        tbox.Text = val;
                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
                                    }
                                    else
                                    {
                                        val = "NULL";
                                        valuesBeforeOperation += string.Format("[{0}]={1},", ColumnName, val);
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
    /// Binds the colon and pipe lists from DataValues without selecting anything, giving dropdowns
    /// a leading Select Value entry. The colon test comes first, so text containing both separators
    /// produces a dropdown.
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

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string ColumnName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                        string DataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string value = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);

                        // All three metadata fields must be nonempty. Columns with empty
                        // DataValues keep whatever their controls already hold.
                        if (!String.IsNullOrEmpty(ColumnName) && !String.IsNullOrEmpty(DataType) && !String.IsNullOrEmpty(value))
                        {
                            //2.structure with single select drop-down in which key and values are mentioned
                            if (value.Contains(":"))
                            {
                                string[] str = value.Split(':');
                                DataTable dtt = new DataTable();
                                dtt.Columns.Add("ID", typeof(string));
                                dtt.Columns.Add("VALUE", typeof(string));
                                for (int strLength = 0; strLength < str.Length; strLength++)
                                {
                                    dtt.Rows.Add(Convert.ToString(str[strLength]), Convert.ToString(str[strLength]));
                                }
                                DropDownList dd = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                if (dd != null)
                                {
                                    dd.DataSource = dtt;
                                    dd.DataTextField = "ID";
                                    dd.DataValueField = "VALUE";
                                    dd.DataBind();
                                    // The placeholder sits at index 0 after binding, so an
                                    // untouched dropdown posts Select Value, which saving turns
                                    // into NULL.
                                    dd.Items.Insert(0, "Select Value");
                                }

                            }
                            //3.structure with Listbox with multilple select and key and values mentioned.
                            else if (value.Contains("|"))
                            {
                                string[] str = value.Split('|');
                                DataTable dtt = new DataTable();
                                dtt.Columns.Add("ID", typeof(string));
                                dtt.Columns.Add("VALUE", typeof(string));
                                for (int strLength = 0; strLength < str.Length; strLength++)
                                {
                                    dtt.Rows.Add(Convert.ToString(str[strLength]), Convert.ToString(str[strLength]));
                                }
                             
                                ListBox lstBox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]));
                                if (lstBox != null)
                                {
                                    lstBox.DataSource = dtt;
                                    lstBox.DataTextField = "ID";
                                    lstBox.DataValueField = "VALUE";
                                    // List boxes get no placeholder, so an empty selection posts
                                    // nothing.
                                    lstBox.DataBind();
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
    /// Receives the data type text despite the parameter name. nvarchar(50) and datetime give true
    /// because their upper-cased text contains VARCHAR or DATE, int gives false, and null or empty
    /// gives false.
    /// </summary>
    protected Boolean isStringOrDateDataType(string columnName)
    {
        if (!String.IsNullOrEmpty(columnName))
        {
            if (columnName.ToUpper().Contains("VARCHAR") || columnName.ToUpper().Contains("DATE"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Writes a value into SQL either bare, when it reads as a number, or as a quoted literal. 12.5
    /// and -3 stay as they are and 1e3 stays 1e3, while 1,000 and O'Neil become '1,000' and
    /// 'O''Neil'.
    /// </summary>
    private static string NumericOrQuoted(string value)
    {
        decimal number;
        // NumberStyles.Float permits surrounding spaces, a leading sign, a decimal point and an
        // exponent but no thousands separator. Using the invariant culture makes the point, not
        // the comma, the decimal mark.
        if (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
        {
            return value;
        }
        // Doubling each single quote keeps the text inside one SQL string literal.
        return "'" + value.Replace("'", "''") + "'";
    }

    /// <summary>
    /// Empty text leaves the label as it was, so an earlier message stays on screen.
    /// </summary>
    protected void ErrorMsg(String value)
    {
        try
        {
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
    /// Calls CreateDynamicForm, then shows nonempty text in green. An exception in either step is
    /// logged and shows no message.
    /// </summary>
    protected void SuccessMsg(String value)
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
    /// Writes a script that closes the browser window. Response.Write output goes out ahead of the
    /// page markup, and the rest of the page still renders after it.
    /// </summary>
    protected void closeCurrentPage()
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Save handler. It looks up the user's add and edit rights for this tracker, then runs Edit in
    /// edit mode or Insert in add mode. Controls were already rebuilt and filled with posted values
    /// in Page_Load.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            Boolean editAccessAdminRights =false;
            Boolean addAccessAdminRights = false;
            // With TrackerId 0 no rights are looked up. Both flags stay false and the click saves
            // nothing.
            if (TrackerId > 0)
            {
                // Single quotes in the user ID are doubled so that the literal stays closed. TOP 1
                // takes one rights row for this user and tracker.
                query = String.Format("Select top 1 * from dbo.TrackerAccessRights where UserId='{0}' and TrackerId={1}", Convert.ToString(Session["UserID"]).Replace("'", "''"), TrackerId);
                DataSet userAccessRightsDs = new DataSet();
                userAccessRightsDs = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (userAccessRightsDs != null && userAccessRightsDs.Tables.Count > 0 && userAccessRightsDs.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = userAccessRightsDs.Tables[0];
                    // A NULL or empty flag counts as no right. Otherwise Convert.ToBoolean on the
                    // column value decides.
                    if (!String.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["IsEdit"])) && Convert.ToBoolean(dt.Rows[0]["IsEdit"]))
                    {
                        editAccessAdminRights = true;
                    }

                    if (!String.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["IsAdd"])) && Convert.ToBoolean(dt.Rows[0]["IsAdd"]))
                    {
                        addAccessAdminRights = true;
                    }
                }
            }

            Session["ErrorLocation"] = "EditTracker.aspx.cs, btnSave_Click Event";
            // When the matching right is missing, nothing is saved, no message is set and the page
            // simply renders the form again.
            if (isEdit)
            {
                if (editAccessAdminRights)
                {
                    Edit();
                }
            }
            else
            {
                if(addAccessAdminRights)
                {
                Insert();
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:btnSave_Click()", ex.ToString());
        }
        finally
        {
            // Runs on every path, so the before-image stored on the first edit request serves at
            // most one Save attempt.
            Session.Remove("valuesBeforeOperation");
        }
    }

    /// <summary>
    /// Builds and runs an UPDATE for the record from the posted control values, then logs the
    /// before and after images and closes the window. Values come from RetriveControlValue in
    /// metadata order. The ID row is skipped, so the record's ID is never part of the SET list.
    /// </summary>
    private void Edit()
    {
        DataTable dr = new DataTable();
        try
        {
            query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);
            // The table name is formatted from the TrackerId field that Page_Load set. The next
            // two lines read the same sources again.
            string strQry = String.Format("UPDATE DBO.Tracker_{0} SET ", TrackerId);
            TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
            TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            ds = new DataSet();
            Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns";
            // Returns one row per column whose control was found, plus the ID row, each holding
            // the name, the posted value and the data type.
            dr = RetriveControlValue(TrackerId);

            query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);

            if (dr != null && dr.Rows.Count > 0 )
            {
                // Each column adds [Name]=value, in the same form as the before-image, so the two
                // audit entries can be compared column by column.
                valuesAfterOperation = string.Format("After Changes In table Tracker_{0} [ID]={1},", TrackerId, TrackerIdId);
                for (int i = 0; i < dr.Rows.Count; i++)
                {
                    string ColumnName = dr.Rows[i]["ColumnName"].ToString();
                    if (!String.IsNullOrEmpty(ColumnName) && ColumnName!="ID")
                    {
                        string dfValue = Convert.ToString(dr.Rows[i]["ColumnValue"]);
                        string DataType = Convert.ToString(dr.Rows[i]["DataType"]);
                        // An empty value or the Select Value placeholder becomes SQL NULL, so
                        // choosing the placeholder clears the column.
                        if (String.IsNullOrEmpty(dfValue) || dfValue.Equals("Select Value"))
                        {
                            dfValue = "";
                        }
                        if (!String.IsNullOrEmpty(dfValue))
                        {
                            valuesAfterOperation += string.Format("[{0}]={1},", ColumnName, dfValue);

                        }
                        else {
                            valuesAfterOperation += string.Format("[{0}]={1},", ColumnName,"NULL");
                        }
                        if (!String.IsNullOrEmpty(DataType) && !String.IsNullOrEmpty(ColumnName))
                        {
                            if (!String.IsNullOrEmpty(dfValue))
                            {
                                // Types whose name contains VARCHAR or DATE get quoted literals
                                // with doubled single quotes. A date is passed on as the user
                                // typed it, so the database has to accept that form.
                                if (DataType.ToUpper().Contains("VARCHAR") || DataType.ToUpper().Contains("DATE"))
                                {
                                    strQry += string.Format("[{0}]='{1}',", ColumnName, dfValue.Replace("'", "''"));
                                }
                                else
                                {
                                    // Other types go through NumericOrQuoted: 5 stays 5, while
                                    // text that does not read as a number is quoted.
                                    strQry += "[" + ColumnName + "]=" + NumericOrQuoted(dfValue) + ",";
                                }
                            }
                            else
                            {
                                dfValue = "NULL";
                                strQry += "[" + ColumnName + "]=" + dfValue + ",";
                            }
                        }
                    }
                }
            }
            // Removes the comma after the last assignment.
            strQry = strQry.Substring(0, strQry.Length - 1);
            // With Name Bob, Qty 5 and an empty Note on record 12 of tracker 7, the statement
            // reads UPDATE DBO.Tracker_7 SET [Name]='Bob',[Qty]=5,[Note]=NULL,LastEditDate=
            // followed by the current time in quotes and WHERE [id]=12. HH gives a 24-hour clock.
            strQry = strQry + ",LastEditDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\'";
            strQry = strQry + " WHERE [id]=" + TrackerIdId;
            Session["ErrorPosition"] = "Before auditTrail.AddToAuditLog BeforeValues";
            Session["ErrorPosition"] = "Before executing Update Statement";
            // Only a true result leads to the audit entries and the closing script. False shows a
            // message and leaves the form open.
            bool status = objGen.ExecuteSQLQuery(strConn, strQry);

            if (status)
            {                
                // The before-image is read from Session, because this page instance's field was
                // not filled on the postback. It is logged first, then the after-image.
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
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
    /// Builds and runs an INSERT from the posted control values with a freshly fetched ID and a
    /// LastEditDate, then closes the window. Every column row returned by RetriveControlValue
    /// becomes part of the statement, either with its value or as NULL.
    /// </summary>
    private void Insert()
    {
        DataTable dt = new DataTable();
        try
        {
            string columnQryPart = string.Empty; string valuesQryPart = string.Empty;
            // A missing Session entry turns into an empty string here, which makes Convert.ToInt32
            // throw FormatException. The catch below then reports it.
            TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            dt = RetriveControlValue(TrackerId);
            ds = new DataSet();
            Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns";

            // The next ID for the tracker's table is fetched before any check, and it replaces
            // whatever the ID row carried.
            Int32 newIdValue = objGen.GetNextID(strConn, String.Format("Tracker_{0}", TrackerId), "ID");
            int cntFields = 0;
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string ColumnName = Convert.ToString(dt.Rows[i]["ColumnName"]);
                    if (!String.IsNullOrEmpty(ColumnName))
                    {
                        string dfValue = Convert.ToString(dt.Rows[i]["ColumnValue"]);
                        string DataType = Convert.ToString(dt.Rows[i]["DataType"]);

                        if (ColumnName == "ID")
                        {
                            dfValue = Convert.ToString(newIdValue);
                        }
                        // Empty values and the Select Value placeholder are treated alike.
                        if (String.IsNullOrEmpty(dfValue) || dfValue.Equals("Select Value"))
                        {
                            dfValue = "";
                        }
                        // Only nonempty values count toward cntFields. Empty ones still go into
                        // the statement as NULL.
                        if (!String.IsNullOrEmpty(dfValue))
                        {
                            cntFields++; 
                            columnQryPart = columnQryPart + "[" + ColumnName + "],";

                            // The same typing rule as Edit applies: VARCHAR or DATE types are
                            // quoted with doubled quotes, and other types go through
                            // NumericOrQuoted.
                            if (isStringOrDateDataType(DataType))
                            {
                                valuesQryPart += string.Format("'{0}',", dfValue.Replace("'", "''"));
                            }
                            else
                            {
                                valuesQryPart += string.Format("{0},", NumericOrQuoted(dfValue)); 
                            }
                        }
                        else
                        {
                            dfValue = "NULL";
                            columnQryPart = columnQryPart + "[" + ColumnName + "],";
                            valuesQryPart += string.Format("{0},", dfValue);
                        }
                    }
                }


                // More than one filled value is needed. The new ID counts as filled, so with an ID
                // column listed at least one other field must have a value. Otherwise the user
                // sees a prompt and nothing is inserted.
                if (cntFields > 1)
                {
                    string strQry = string.Format("Insert into DBO.Tracker_{0} (", TrackerId);

                    // LastEditDate is added as quoted text from DateTime.Now in the current
                    // culture's default format, which differs from the fixed pattern Edit uses.
                    columnQryPart += "[LastEditDate],";
                    valuesQryPart += string.Format("'{0}',", Convert.ToString(DateTime.Now));

                    // Removes the trailing commas from both lists before the parentheses are
                    // closed. With a numeric ID 15, Name Bob and an empty Qty the result is Insert
                    // into DBO.Tracker_7 ([ID],[Name],[Qty],[LastEditDate]) values(15,'Bob',NULL,
                    // followed by the quoted current time and a closing parenthesis.
                    columnQryPart = columnQryPart.Substring(0, columnQryPart.Length - 1);
                    valuesQryPart = valuesQryPart.Substring(0, valuesQryPart.Length - 1);

                    columnQryPart = columnQryPart + ")";
                    strQry = strQry + columnQryPart + " values(" + valuesQryPart + ")";
                    bool status = objGen.ExecuteSQLQuery(strConn, strQry);

                    // Success closes the window. Failure shows a message and keeps the entered
                    // values on the form.
                    if (status)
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
    /// Reads the posted values back from the dynamic controls into a table of ColumnName,
    /// ColumnValue and DataType. It finds each control by the ID CreateDynamicForm gave it and
    /// picks the control kind by the same DataValues tests. A column whose control is not found
    /// adds no row, except the ID column, which is always added.
    /// </summary>
    private DataTable RetriveControlValue(int id)
    {
        string value = string.Empty;
        DataTable dt = new DataTable();
        dt.Columns.Add("ColumnName");
        dt.Columns.Add("ColumnValue");
        dt.Columns.Add("DataType");
        try
        {
            // The column list comes from the TrackerId field. This call also replaces the shared
            // ds field.
            DataSet ds1 = getDatasetForColumns(TrackerId);

            if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                {
                    string ColumnName = Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]);
                    string DataType = Convert.ToString(ds1.Tables[0].Rows[i]["DataType"]);
                    string values = Convert.ToString(ds1.Tables[0].Rows[i]["DataValues"]);

                    // Columns that lack a name or a data type add no control row.
                    if (!String.IsNullOrEmpty(ColumnName) && !String.IsNullOrEmpty(DataType))
                    {
                        //1.structure that displays the Table Name and connected field for lookup ex;[sys_PayrollUser.ID],[sys_PayrollUser.FirstName],[Where field=string value]
                        if (!String.IsNullOrEmpty(values))
                        {
                            // The brace structure is parsed the same way as in the fill and build
                            // methods. Fewer than four parts makes s[3] throw, and the catch
                            // returns the rows gathered so far.
                            if (values.Contains("{"))
                            {
                                values = values.Substring(1, values.Length - 2);
                                string[] s = values.Split(new string[] { "],[" }, StringSplitOptions.None);
                                if (s.Length > 0)
                                {
                                    s[0] = s[0].ToString().Replace("[", "");
                                    s[s.Length - 1] = s[s.Length - 1].ToString().Replace("]", "");

                                    //Assign s[3] value based on selection
                                    switch (s[3].ToString())
                                    {
                                        case "0":
                                            //Textbox
                                            TextBox txt = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                                            if (txt == null)
                                            {
                                                break;
                                            }
                                            // Text is taken exactly as typed, including
                                            // surrounding spaces.
                                            value = txt.Text;
                                            dt.Rows.Add(ColumnName, value, DataType);                                            
                                            break;

                                        case "1":
                                            //Dropdown
                                            DropDownList ddl = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                                            if (ddl == null)
                                            {
                                                break;
                                            }
                                            // When the placeholder is chosen this is the text
                                            // Select Value, which Edit and Insert turn into NULL.
                                            value = ddl.SelectedValue;
                                            dt.Rows.Add(ColumnName,value,DataType);
                                            break;

                                        case "2":
                                            //Listbox
                                            ListBox lst = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                                            if (lst == null)
                                            {
                                                break;
                                            }
                                            // Each selected item value is followed by a comma, so
                                            // selecting A and B gives A,B, with the last comma
                                            // kept for this list box kind.
                                            value = "";
                                            foreach (ListItem li in lst.Items)
                                            {
                                                if (li.Selected)
                                                {
                                                    value = value + li.Value + ",";
                                                }
                                            }
                                            dt.Rows.Add(ColumnName, value, DataType);
                                            break;
                                        case "3":
                                            //checkbox
                                            CheckBox chk = (CheckBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                                            if (chk == null)
                                            {
                                                break;
                                            }
                                            // Check boxes are stored as 1 or 0, never as empty.
                                            if (chk.Checked)
                                            {
                                                value = "1";
                                            }
                                            else
                                            {
                                                value = "0";
                                            }
                                            dt.Rows.Add(ColumnName, value, DataType);
                                            break;

                                        case "4":
                                            //CheckboxList
                                            CheckBoxList cklst = (CheckBoxList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                                            if (cklst == null)
                                            {
                                                break;
                                            }
                                            value = "";
                                            foreach (ListItem li in cklst.Items)
                                            {
                                                if (li.Selected)
                                                {
                                                    value = value + li.Value + ",";
                                                }
                                            }
                                            // Removes the last comma once something is selected: A
                                            // and C give A,C. An empty selection stays empty and
                                            // is later written as NULL.
                                            if (value.Length > 1)
                                            {
                                                value = value.Substring(0, value.Length - 1);
                                            }
                                            dt.Rows.Add(ColumnName,value,DataType);
                                            break;
                                        case "5":
                                            //RadioButtonList
                                            RadioButtonList rdlst = (RadioButtonList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                                            if (rdlst == null)
                                            {
                                                break;
                                            }
                                            // An unselected radio list gives an empty string,
                                            // which is later written as NULL.
                                            value = rdlst.SelectedValue;
                                            dt.Rows.Add(ColumnName,value,DataType);
                                            break;

                                        //for Label controls
                                        case "6":
                                            Label lbl = (Label)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                                            if (lbl == null)
                                            {
                                                break;
                                            }
                                            value = lbl.Text;
                                            dt.Rows.Add(ColumnName, value, DataType);
                                            break;
                                        default:
                                            //1st structure uses textbox
                                            TextBox txt1 = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                                            if (txt1 == null)
                                            {
                                                break;
                                            }
                                            value = txt1.Text;
                                            dt.Rows.Add(ColumnName, value, DataType);
                                            break;
                                    }
                                }
                            }
                            //2.structure with single select drop-down in which key and values are mentioned
                            else if (values.Contains(":"))
                            {
                                // A colon-list dropdown posts its selected piece, or Select Value
                                // when untouched.
                                DropDownList ddl = (DropDownList)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                                if (ddl != null)
                                {
                                    value = ddl.SelectedValue;
                                    dt.Rows.Add(ColumnName,value,DataType);
                                }

                            }
                            //3.structure with Listbox with multilple select and key and values mentioned.
                            else if (values.Contains("|"))
                            {
                                ListBox lstBox = (ListBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                                if (lstBox != null)
                                {
                                    value = "";
                                    foreach (ListItem li in lstBox.Items)
                                    {
                                        if (li.Selected)
                                        {
                                            value = value + li.Value + ",";
                                        }
                                    }
                                    // As with the check box list, the last comma is removed: Red
                                    // and Blue give Red,Blue.
                                    if (value.Length > 1)
                                    {
                                        value = value.Substring(0, value.Length - 1);
                                    }
                                    dt.Rows.Add(ColumnName,value,DataType);
                                }
                            }
                        }
                        else
                        {
                            //Last structure without values mentioned
                            TextBox txt2 = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(ds1.Tables[0].Rows[i]["ColumnName"]));
                            // A plain text box is read as typed.
                            if (txt2 != null)
                            {
                                value = txt2.Text;
                                dt.Rows.Add(ColumnName, value, DataType);
                            }
                        }
                    }

                    //Passing without values
                    if (!String.IsNullOrEmpty(ColumnName) && ColumnName.ToUpper() == "ID")
                    {
                        dt.Rows.Add(ColumnName, value, DataType);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:RetriveControlValue()", ex.ToString());
        }
        // Returns the table even after an exception, holding the rows gathered up to that point.
        return dt;
    }

    /// <summary>
    /// Logs which mode was cancelled and closes the window without saving. Page_Load has already
    /// set isEdit and both IDs on this postback.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        if (isEdit)
        {
            auditlogString = string.Format("Tracker: User clicked Cancel button for table Tracker_{0} in Edit Mode for ID={1}", TrackerId, TrackerIdId);
        }
        else
        {
            auditlogString = string.Format("Tracker: User clicked Cancel button for table Tracker_{0} in Add New Mode", TrackerId);
        }
        auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], auditlogString, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        closeCurrentPage();
    }

    /// <summary>
    /// Builds one two-cell table row for each metadata column except the one named exactly ID: a
    /// caption label and an input control whose kind comes from DataValues. Value controls are
    /// named txt plus the column name, and label-kind controls lbl plus the column name. The fill
    /// and save methods find controls only by these IDs, so the naming must not change.
    /// </summary>
    private void CreateDynamicForm()
    {
        DataSet ds2 = new DataSet();
        try
        {
            //Enable Save Button
            btnSave.Visible = true;
            
            // The breadcrumb is updated before and after the metadata load so that a logged
            // failure shows which step was reached.
            Session["ErrorLocation"] = "EditTracker.aspx.cs, CreateDynamicForm Event";
            ds = new DataSet();
            Session["ErrorPosition"] = "Before getting ds from getDatasetForColumns()";
            ds = getDatasetForColumns(TrackerId);
            Session["ErrorPosition"] = "After getting ds from getDatasetForColumns()";
            HtmlTableRow tr = new HtmlTableRow();
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // Reset for each column, so that lookup rows from one column are not bound to
                    // the next column's control.
                    ds2 = new DataSet();


                    if (!Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]).Equals("ID"))
                    {
                        string DataType = Convert.ToString(ds.Tables[0].Rows[i]["DataType"]);
                        string Values = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);
                        // A NULL EditSequence arrives as 999 from the metadata query. The value
                        // decides at the end whether the row goes to the left or the right table.
                        int EditSequence = Convert.ToInt32(ds.Tables[0].Rows[i]["EditSequence"]);
                        tr = new HtmlTableRow();
                        tr.EnableViewState = true;
                        tr.Attributes.Add("runat", "server");
                        HtmlTableCell tableCell1 = new HtmlTableCell();
                        tableCell1.Width = "200px";
                        tableCell1.Align = "Left";
                        Label lbl = new Label();
                        // The caption label's ID uses the row index, which keeps it apart from the
                        // lbl plus column name IDs of label-kind value controls.
                        lbl.ID = "lbl" + i.ToString();
                        if (DataType != null && DataType.ToUpper().Contains("DATE"))
                        {

                            // Date columns show today's date in dd MMM yyyy form as an input hint,
                            // using the current culture's month names.
                            String dtFormat = DateTime.Now.ToString("dd MMM yyyy");
                            lbl.Text = ds.Tables[0].Rows[i]["ColumnName"].ToString() + "(Format like " + dtFormat + "):";

                        }
                        else
                        {
                            lbl.Text = ds.Tables[0].Rows[i]["ColumnName"].ToString() + " :";
                        }
                        lbl.CssClass = "tblLabel";
                        lbl.EnableViewState = true;
                        lbl.Width = 200;
                        lbl.Attributes.Add("runat", "server");
                        tableCell1.Controls.Add(lbl);
                        tr.Cells.Add(tableCell1);
                        HtmlTableCell tableCell2 = new HtmlTableCell();
                        tableCell2.Align = "Left";
                        //1.structure that displays the Table Name and connected field for lookup ex;[sys_PayrollUser.ID],[sys_PayrollUser.FirstName],[Where field=string value]
                        if (!String.IsNullOrEmpty(Values))
                        {
                            if (Values.Contains("{"))
                            {
                                // The text is split as in the fill methods: the outer characters
                                // are dropped, the rest is split on ],[ and the leftover brackets
                                // are removed, giving parts s[0] onward.
                                Values = Values.Substring(1, Values.Length - 2);
                                string[] s = Values.Split(new string[] { "],[" }, StringSplitOptions.None);
                                if (s.Length > 0)
                                {
                                    s[0] = s[0].ToString().Replace("[", "");
                                    s[s.Length - 1] = s[s.Length - 1].ToString().Replace("]", "");

                                    //Execute Dynamic Query
                                    if (s[0].ToString().Trim() != "")
                                    {
                                        // s[0] is the key column, s[1] the display and sort
                                        // column, s[2] any trailing clause, and the table is the
                                        // text of s[0] before its first dot. T.ID, T.Name and
                                        // where Active=1 give select T.ID as ID,T.Name as NAME
                                        // from T where Active=1 Order by T.Name. s[0] needs a dot,
                                        // because with none IndexOf returns -1 and Substring
                                        // throws.
                                        query = "select " + s[0].ToString() + " as ID," + s[1].ToString() + " as NAME from " + s[0].ToString().Substring(0, s[0].ToString().IndexOf('.')) + " " + s[2].ToString() + " Order by " + s[1].ToString();
                                        // The result is bound below with NAME as the item text and
                                        // ID as the item value, so the saved value is the key
                                        // column.
                                        ds2 = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                                    }
                                    //Change Combo box values based on selection
                                    else if (s[5].ToString().Trim() != "")
                                    {
                                        // With no key column, the sixth part can hold a fixed list
                                        // such as Open:Closed or Red|Blue, which becomes a table
                                        // whose ID and NAME are both the piece. The colon test
                                        // comes first, and reaching s[5] needs six parts.
                                        string[] strArry = s[5].ToString().Trim().Split(':');
                                        string[] strArry2 = s[5].ToString().Trim().Split('|');
                                        if (strArry.Length > 0 && (s[5].ToString().Trim().Contains(":")))
                                        {
                                            DataTable dtt = new DataTable();
                                            dtt.Columns.Add("ID", typeof(string));
                                            dtt.Columns.Add("NAME", typeof(string));
                                            for (int strLength = 0; strLength < strArry.Length; strLength++)
                                            {
                                                dtt.Rows.Add(strArry[strLength].ToString(), strArry[strLength].ToString());
                                            }
                                            ds2.Tables.Add(dtt);
                                        }
                                        else if (strArry2.Length > 0 && (s[5].ToString().Trim().Contains("|")))
                                        {
                                            DataTable dtt = new DataTable();
                                            dtt.Columns.Add("ID", typeof(string));
                                            dtt.Columns.Add("NAME", typeof(string));
                                            for (int strLength = 0; strLength < strArry2.Length; strLength++)
                                            {
                                                dtt.Rows.Add(strArry2[strLength].ToString(), strArry2[strLength].ToString());
                                            }
                                            ds2.Tables.Add(dtt);
                                        }
                                    }

                                    //Assign s[3] value based on selection
                                    switch (s[3].ToString())
                                    {
                                        case "0":
                                            //Textbox
                                            TextBox tb = new TextBox();
                                            // Value controls are named txt plus the column name,
                                            // the ID the fill and read methods look up.
                                            tb.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            // Only a column named id in another letter case
                                            // reaches this test, because the exact name ID was
                                            // skipped above. Such a control is rendered with a
                                            // Disabled attribute.
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper()== "ID")
                                            {
                                                tb.Attributes.Add("Disabled", "True");
                                            }
                                            // Any type containing INT, such as int or bigint, adds
                                            // the numberinput class.
                                            if (DataType != null && DataType.ToUpper().Contains("INT"))
                                            {
                                                tb.CssClass = "txtbox numberinput";
                                            }
                                            else
                                            {
                                                tb.CssClass = "txtbox";
                                            }
                                            tb.Width = 150;
                                            tb.EnableViewState = true;
                                            tb.Attributes.Add("runat", "server");
                                            tableCell2.Controls.Add(tb);
                                            break;
                                        case "1":
                                            //Dropdown
                                            DropDownList ddl = new DropDownList();
                                            ddl.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper()== "ID")
                                            {
                                                ddl.Attributes.Add("Disabled","True");
                                            }
                                            ddl.CssClass = "txtbox";
                                            ddl.Width = 150;
                                            ddl.EnableViewState = true;
                                            ddl.Attributes.Add("runat", "server");
                                            ddl.DataSource = ds2;
                                            ddl.DataTextField = "NAME";
                                            ddl.DataValueField = "ID";
                                            ddl.DataBind();
                                            // The placeholder is inserted after binding at index
                                            // 0, so an untouched dropdown posts Select Value,
                                            // which saving turns into NULL.
                                            ddl.Items.Insert(0, "Select Value");
                                            tableCell2.Controls.Add(ddl);
                                            break;
                                        case "2":
                                            //Listbox
                                            ListBox lst = new ListBox();
                                            lst.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper()== "ID")
                                            {
                                                lst.Attributes.Add("Disabled", "True");
                                            }
                                            lst.CssClass = "txtbox";
                                            lst.Width = 150;
                                            // Multiple selection lets the user pick several items,
                                            // which RetriveControlValue joins with commas.
                                            lst.SelectionMode = ListSelectionMode.Multiple;
                                            lst.EnableViewState = true;
                                            lst.Attributes.Add("runat", "server");
                                            lst.DataSource = ds2;
                                            lst.DataTextField = "NAME";
                                            lst.DataValueField = "ID";
                                            lst.DataBind();

                                            tableCell2.Controls.Add(lst);
                                            break;
                                        case "3":
                                            //checkbox
                                            CheckBox chk = new CheckBox();
                                            chk.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper()== "ID")
                                            {
                                                chk.Attributes.Add("Disabled", "True");
                                            }
                                            chk.CssClass = "txtbox";
                                            chk.Width = 150;
                                            chk.EnableViewState = true;
                                            chk.Attributes.Add("runat", "server");
                                            tableCell2.Controls.Add(chk);
                                            break;
                                        case "4":
                                            //CheckboxList
                                            CheckBoxList cklst = new CheckBoxList();
                                            cklst.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper()== "ID")
                                            {
                                                cklst.Attributes.Add("Disabled", "True");
                                            }
                                            cklst.CssClass = "txtbox";
                                            cklst.EnableViewState = true;
                                            cklst.Attributes.Add("runat", "server");
                                            cklst.DataSource = ds2;
                                            cklst.DataTextField = "NAME";
                                            cklst.DataValueField = "ID";
                                            cklst.RepeatDirection = RepeatDirection.Horizontal;
                                            // The check box list lays its items out horizontally,
                                            // three per row.
                                            cklst.RepeatColumns = 3;
                                            cklst.DataBind();

                                            tableCell2.Controls.Add(cklst);
                                            break;
                                        case "5":
                                            //RadioButtonList
                                            RadioButtonList rdlst = new RadioButtonList();
                                            rdlst.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper()== "ID")
                                            {
                                                rdlst.Attributes.Add("Disabled", "True");
                                            }
                                            rdlst.CssClass = "txtbox";
                                            rdlst.Width = 150;
                                            rdlst.EnableViewState = true;
                                            rdlst.Attributes.Add("runat", "server");
                                            rdlst.DataSource = ds2;
                                            rdlst.DataTextField = "NAME";
                                            rdlst.DataValueField = "ID";
                                            rdlst.RepeatDirection = RepeatDirection.Horizontal;
                                            // The radio list is bound from the same lookup or
                                            // fixed-list data, with no item preselected.
                                            rdlst.DataBind();
                                            tableCell2.Controls.Add(rdlst);
                                            break;

                                        //for Label controls
                                        case "6":
                                            Label lbl2 = new Label();
                                            // Label-kind values get lbl plus the column name and
                                            // no input. fillSelectedValuesInControls sets their
                                            // text from the record.
                                            lbl2.ID = "lbl" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            lbl2.CssClass = "tblLabel";
                                            lbl2.EnableViewState = true;
                                            lbl2.Width = 200;
                                            lbl2.Attributes.Add("runat", "server");
                                            tableCell2.Controls.Add(lbl2);
                                            break;
                                        default:
                                            //1st structure uses textbox
                                            TextBox txt = new TextBox();
                                            txt.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper()== "ID")
                                            {
                                                txt.Attributes.Add("Disabled", "True");
                                            }
                                            if (DataType != null && DataType.ToUpper().Contains("INT"))
                                            {
                                                txt.CssClass = "txtbox numberinput";
                                            }
                                            else
                                            {
                                                txt.CssClass = "txtbox";
                                            }
                                            txt.Width = 150;
                                            txt.EnableViewState = true;
                                            txt.Attributes.Add("runat", "server");
                                            tableCell2.Controls.Add(txt);
                                            break;
                                    }
                                }
                            }
                            //2.structure with single select drop-down in which key and values are mentioned
                            else
                            {
                                //Create Datatable from Values
                                string[] strArry = Values.Split(':');
                                string[] strArry2 = Values.Split('|');
                                // The colon test comes first, so DataValues A:B|C yields a
                                // dropdown with the items A and B|C.
                                if (strArry.Length > 0 && (Values.Contains(":")))
                                {
                                    DataTable dt = new DataTable();
                                    dt.Columns.Add("ID", typeof(string));
                                    dt.Columns.Add("VALUE", typeof(string));
                                    for (int strLength = 0; strLength < strArry.Length; strLength++)
                                    {
                                        dt.Rows.Add(strArry[strLength].ToString(), strArry[strLength].ToString());
                                    }

                                    DropDownList ddl = new DropDownList();
                                    ddl.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                    if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper()== "ID")
                                    {
                                        ddl.Attributes.Add("Disabled", "True");
                                    }
                                    ddl.CssClass = "txtbox";
                                    ddl.Width = 150;
                                    ddl.EnableViewState = true;
                                    ddl.Attributes.Add("runat", "server");
                                    ddl.DataSource = dt;
                                    // Text and value are the same piece, so the field named for
                                    // the text does not change what is shown or saved.
                                    ddl.DataTextField = "Value";
                                    ddl.DataValueField = "ID";
                                    ddl.DataBind();
                                    ddl.Items.Insert(0, "Select Value");
                                    tableCell2.Controls.Add(ddl);
                                }
                                //3.structure with Listbox with multilple select and key and values mentioned.
                                else if (strArry2.Length > 0 && (Values.Contains("|")))
                                {
                                    DataTable dt = new DataTable();
                                    dt.Columns.Add("ID", typeof(string));
                                    dt.Columns.Add("VALUE", typeof(string));
                                    for (int strLength = 0; strLength < strArry2.Length; strLength++)
                                    {
                                        dt.Rows.Add(strArry2[strLength].ToString(), strArry2[strLength].ToString());
                                    }

                                    // A pipe list such as Red|Blue becomes a multi-select list box
                                    // whose item text and value are both the piece.
                                    ListBox lstBox = new ListBox();
                                    lstBox.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                                    if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper()== "ID")
                                    {
                                        lstBox.Attributes.Add("Disabled", "True");
                                    }
                                    lstBox.CssClass = "txtbox";
                                    lstBox.Width = 150;
                                    lstBox.SelectionMode = ListSelectionMode.Multiple;
                                    lstBox.EnableViewState = true;
                                    lstBox.Attributes.Add("runat", "server");
                                    lstBox.DataSource = dt;
                                    lstBox.DataTextField = "ID";
                                    lstBox.DataValueField = "VALUE";
                                    lstBox.DataBind();
                                    tableCell2.Controls.Add(lstBox);
                                }
                            }
                        }
                        else
                        {
                            //Last structure without values mentioned
                            TextBox txt = new TextBox();
                            // Without DataValues the column gets a plain text box, and its width
                            // and classes follow the same rules as the lookup text box.
                            txt.ID = "txt" + ds.Tables[0].Rows[i]["ColumnName"].ToString();
                            if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper()== "ID")
                            {
                                txt.Attributes.Add("Disabled", "True");
                            }
                            if (DataType != null && DataType.ToUpper().Contains("INT"))
                            {
                                txt.CssClass = "txtbox numberinput";
                            }
                            else
                            {
                                txt.CssClass = "txtbox";
                            }
                            txt.Width = 150;
                            txt.EnableViewState = true;
                            txt.Attributes.Add("runat", "server");
                            tableCell2.Controls.Add(txt);
                        }
                        tr.Cells.Add(tableCell2);
                        // Rows with EditSequence up to 1000 go to the left table and rows above
                        // 1000 to the right. The metadata arrives sorted by EditSequence, so each
                        // table keeps that order, and 999 for a missing value lands on the left.
                        if (EditSequence <= 1000)
                        { tblDynamicLeft.Rows.Add(tr); }
                        else
                        { tblDynamicRight.Rows.Add(tr); }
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
    /// Loads the metadata rows for the given tracker, sorted by EditSequence, with a missing
    /// EditSequence read as 999. It assigns the shared ds field and returns it. If the query
    /// throws, the empty DataSet created first is returned, and the callers' table checks then skip
    /// their work.
    /// </summary>
    protected DataSet getDatasetForColumns(int id)
    {
        try
        {
            Session["ErrorLocation"] = "EditTracker.aspx.cs, getDatasetForColumns()";
            ds = new DataSet();
            // The tracker number goes into the SQL as an int. The isnull default of 999 places
            // unsequenced columns among values near 999, which is within the left-table range.
            query = String.Format("SELECT [ID],[TrackerID],[ColumnName],[DataType],[DataValues],[IsSearch],[IsHyperLink],[ShowOnCommentPopup],[Sequence],[DefaultReport],isnull([EditSequence],999) as EditSequence FROM DBO.TrackerColumns  where TrackerId={0} order by EditSequence", id);
            Session["ErrorPosition"] = "Before executing query";
            ds = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("EditTracker.aspx.cs:getDatasetForColumns()", ex.ToString());
        }
        return ds;
    }

}
