/// <summary>
/// Builds a monthly visit plan for one executive: a calendar shows, for each day, how many
/// distributors and retailers are planned plus the names of field activities, and a modal edits the
/// plan for one selected day. On the first request Page_Load fills the executive, month and
/// activity lists and loads the plan rows, and Calendar1_DayRender turns those rows into per-day
/// cell text. Calendar1_SelectionChanged loads the chosen day into the modal's list boxes, sets
/// btnSave to "Save" or "Update" and decides whether editing is allowed. SaveButton_Click then
/// writes a master row and one detail row per listed entity through the two detail helpers. Those
/// helpers read the instance fields MJPMasterId, EntityType and EntityTypeId, so the caller must
/// set all three before each call.
/// </summary>
public class MonthlyJourneyPlan : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.ScriptManager Scriptmanager1;
    protected System.Web.UI.WebControls.Label lblExecutive;
    protected System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected System.Web.UI.WebControls.Label lblMonthYear;
    protected System.Web.UI.WebControls.DropDownList ddlMonthYear;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divFilter;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Calendar Calendar1;
    protected System.Web.UI.WebControls.Label myModalLabel;
    protected System.Web.UI.WebControls.TextBox txtSearch;
    protected AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected System.Web.UI.WebControls.HiddenField hdfid;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.WebControls.ListBox lstDist;
    protected System.Web.UI.WebControls.Button btnRemove;
    protected System.Web.UI.UpdatePanel UplRowCol;
    protected System.Web.UI.WebControls.ListBox lstOtherFields;
    protected System.Web.UI.WebControls.ListBox otherFields;
    protected System.Web.UI.WebControls.Button btnClose;
    protected System.Web.UI.WebControls.Button btnSave;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.Label lblAlias;
    protected System.Web.UI.WebControls.TextBox txtAlias;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.WebControls.Button btnClose1;
    protected System.Web.UI.WebControls.Button btnSave1;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    
    /// <summary>
    /// The entity code and id of the detail row about to be written. SaveButton_Click sets them for
    /// each item before calling a detail helper. A page instance lives for one request only, so
    /// these values never carry over between postbacks.
    /// </summary>
    private string EntityTypeId = string.Empty;
    /// <summary>
    /// Master row id used by both detail helpers. In Save mode it comes from the inserted row, and
    /// in Update mode it comes from a lookup on the selected day.
    /// </summary>
    private string MJPMasterId;
    private int EntityType = 0;
    private string vdate;
    private System.Data.DataTable dt = new System.Data.DataTable();
    private string query;
    private string strSqlQuery;
    /// <summary>
    /// These ADO objects are shared by all methods. Each helper assigns a new connection to conn,
    /// so after a call conn points to the helper's own connection, which the helper has already
    /// closed.
    /// </summary>
    private System.Data.Odbc.OdbcConnection conn = null;
    private System.Data.Odbc.OdbcDataAdapter adapter = null;
    private System.Data.Odbc.OdbcCommand cmd = null;
    private System.Data.Odbc.OdbcDataReader reader = null;
    /// <summary>
    /// Every plan row of the selected executive, filled by fillCalendarDt and scanned by
    /// Calendar1_DayRender for each day cell.
    /// </summary>
    private System.Data.DataTable Calendardt;
    private System.Data.DataSet ds;
    private Export export = new Export();
    private GenClass genClass = new GenClass();
    /// <summary>
    /// Set only on the first request in Page_Load, before fillCombo reads it to find the executives
    /// under the user. On postbacks it stays empty.
    /// </summary>
    private string strUserId = string.Empty;
    /// <summary>
    /// Groups the selected day's rows by entity id, with the entity codes joined by commas. For
    /// example, id "42" appearing with codes 1 and 3 becomes "1,3", so both the distributor lookup
    /// and the activity lookup run for it.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> myDict = new System.Collections.Generic.Dictionary<string, string>();
    
    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            if ((!(IsPostBack)))
            {
                // Requires a UserId in session. Without it ToString throws, the catch block logs
                // the error, and the page renders with its lists unfilled.
                strUserId = Session["UserId"].ToString();
                // CUSTOMIZE THE CALENDAR. HOW WE DO THIS IS  
                // BY USING CALENDAR CONTROL PROPERTIES. HERE  
                // WE ARE SETTING THE NEXT PREVIOUS FORMAT  
                Calendar1.FirstDayOfWeek = System.Web.UI.WebControls.FirstDayOfWeek.Sunday;
                Calendar1.NextPrevFormat = System.Web.UI.WebControls.NextPrevFormat.ShortMonth;
                // HERE WE ARE SETTING THE TITLE FORMAT  
                Calendar1.TitleFormat = System.Web.UI.WebControls.TitleFormat.Month;
                // WE CAN SHOW THE GRID LINES BY THE FOLLOWING PROPERTY OR NOT SHOW  
                Calendar1.ShowGridLines = true;
                Calendar1.DayStyle.Height = new System.Web.UI.WebControls.Unit(50);
                Calendar1.DayStyle.Width = new System.Web.UI.WebControls.Unit(185);
                Calendar1.DayStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
                Calendar1.DayStyle.VerticalAlign = System.Web.UI.WebControls.VerticalAlign.Middle;
                // SET THE CALENDAR BACK COLOR  
                Calendar1.OtherMonthDayStyle.BackColor = System.Drawing.Color.AliceBlue;
                
                // Must run before the title and fillCalendarDt, because both read the executive
                // that this call selects.
                fillCombo();
                // The title is built from TodaysDate. goButton_Click rebuilds it from VisibleDate
                // when another month is chosen.
                Label1.Text = ("<span style=\'color: black;\'>"
                            + ddlExecutive.SelectedItem
                            + "\'s Journey Plan for</span><span style=\'color: skyblue;\'> "
                            + Calendar1.TodaysDate.ToString("MMMM")
                            + " "
                            + Calendar1.TodaysDate.ToString("yyyy") + "</span>");

                fillCalendarDt();
                // Scopes autocomplete suggestions to the executive that fillCombo preselected.
                SetContextKey();
            }
        }
        catch (System.Exception ex)
        {
            export.WriteToLog("MonthlyJourneyPlan.aspx.cs :Page_Load()", ex.ToString());
        }
    }
    
    /// <summary>
    /// Only the autocomplete scope changes here. The calendar rows are reloaded when the day cells
    /// render.
    /// </summary>
    protected void ddlExecutive_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        SetContextKey();
    }
    
    /// <summary>
    /// Index 0 counts as "no explicit choice", so the session user is used instead. For example, if
    /// the third executive is selected (index 2), that item's value becomes the key, while at index
    /// 0 the logged-in user's id does.
    /// </summary>
    private void SetContextKey()
    {
        string strContextId = string.Empty;
        if ((ddlExecutive.SelectedIndex > 0))
        {
            strContextId = System.Convert.ToString(ddlExecutive.SelectedValue);
        }
        else
        {
            strContextId = Session["UserId"].ToString();
        }
        aceCname.ContextKey = strContextId;
    }
    
    /// <summary>
    /// Loads every planned row of the selected executive with no date filter, so rows from all
    /// months are read. ODBC binds the ? placeholders by position, so the parameter name has no
    /// effect; only the order in which parameters are added matters.
    /// </summary>
    private void fillCalendarDt()
    {
        string consString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new System.Data.Odbc.OdbcConnection(consString);
        Calendardt = new System.Data.DataTable();
        strSqlQuery = "select m.PlannedDate,m.EntityType,m.EntityTypeId from MJPMasterDetails m inner "
                    + "Join MJPMaster n on m.MJPMasterID=n.id where n.ExecutiveID=?";

        if ((conn.State != System.Data.ConnectionState.Open))
        {
            conn.Close();
        }

        conn.Open();
        cmd = new System.Data.Odbc.OdbcCommand(strSqlQuery, conn);
        cmd.Parameters.AddWithValue("@ExecutiveID", ddlExecutive.SelectedValue);
        reader = cmd.ExecuteReader();
        // Load consumes the reader. PlannedDate, EntityType and EntityTypeId are the columns
        // Calendar1_DayRender reads.
        Calendardt.Load(reader);
        reader.Close();
        conn.Close();
    }

    /// <summary>
    /// Binds three controls from three queries: executives under the current user, selectable
    /// months, and field activities.
    /// </summary>
    private void fillCombo()
    {
        System.Data.DataSet ds = new System.Data.DataSet();
        System.Data.DataSet dsLvl1 = new System.Data.DataSet();

        strSqlQuery = ("select USERCODE,USERNAME from fnGetUserChildren(\'" + (strUserId + "\')"));
        ds = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
        ddlExecutive.DataSource = ds;
        ddlExecutive.DataTextField = "USERNAME";
        ddlExecutive.DataValueField = "USERCODE";
        ddlExecutive.DataBind();
        // Preselecting index 0 makes SetContextKey fall back to the session user.
        ddlExecutive.SelectedIndex = 0;

        // The range runs from the first day of the previous month to the last day of the month two
        // months ahead. A DATEADD with day -1 gives the day before the first of the month three
        // ahead. For example, during May the range is April through July. The text column starts
        // at character 5 of MonthYear, which is the same part goButton_Click takes with
        // Substring(4).
        strSqlQuery = "select distinct MonthYear as MonthYearId , SUBSTRING(MonthYear, 5, 9) as monthYear from Pdate "
                    + "where Date >= DATEADD(MONTH, DATEDIFF(MONTH, 0, GETDATE()) - 1, 0) AND Date <= "
                    + "DATEADD(MONTH, DATEDIFF(MONTH, 0, GETDATE()) + 3, -1) order by MonthYearId asc";
        ds = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Pdate", strSqlQuery);
        ddlMonthYear.DataSource = ds;
        ddlMonthYear.DataTextField = "monthYear";
        ddlMonthYear.DataValueField = "MonthYearId";
        ddlMonthYear.DataBind();
        // With ascending ids and a range that starts at the previous month, index 1 is the current
        // month, provided Pdate has rows for the previous month.
        ddlMonthYear.SelectedIndex = 1;
        // Item values are SUBGROUPMASTER ids. Calendar1_SelectionChanged compares these values
        // with a looked-up id to preselect the day's activities.
        strSqlQuery = "select distinct Id,Name from SUBGROUPMASTER where groupid=\'FIELDACTIVITY\' order by name";
        dsLvl1 = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Pdate", strSqlQuery);
        lstOtherFields.DataSource = dsLvl1;
        lstOtherFields.DataTextField = "Name";
        lstOtherFields.DataValueField = "Id";
        lstOtherFields.DataBind();
    }
    
    /// <summary>
    /// btnSave shows "Update" when Calendar1_SelectionChanged found existing rows for the day. Save
    /// mode inserts a master row and captures its id. Update mode finds the existing master id,
    /// deletes that day's details and stamps the editor. In both modes, each list entry and each
    /// selected activity is then inserted as a detail row.
    /// </summary>
    public void SaveButton_Click(object sender, System.EventArgs e)
    {
        query = string.Empty;
        string info = string.Empty;
        bool blnChecked = false;
        bool blnChecked1 = false;
        string CheckId1 = string.Empty;
        string finalValue = string.Empty;
        try
        {
            System.DateTime convSelectedDate;
            // Builds the first day of the selected month. For example, day 17 of March becomes
            // "1-Mar-" followed by the year, which is then parsed back to a DateTime.
            string vdateFrom = ("1-"
                        + (Calendar1.SelectedDate.ToString("MMM") + ("-" + Calendar1.SelectedDate.ToString("yyyy"))));
            System.DateTime vdate_entryFrom = System.Convert.ToDateTime(vdateFrom);
            string consString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new System.Data.Odbc.OdbcConnection(consString);
            if ((btnSave.Text == "Save"))
            {
                query = "insert into MJPMaster(ExecutiveID,"
                            + "MonthYear,"
                            + "CreatedByID,"
                            + "CreatedDateTime,"
                            + "EditedByID,"
                            + "EditedDateTime,IsActive) OUTPUT INSERTED.ID values(?,\'"
                            + vdate_entryFrom.ToString("dd-MMM-yyyy")
                            + "\',\'"
                            + Session["UserId"].ToString()
                            + "\',\'"
                            + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss")
                            + "\',\'\',\'\',1)";
                conn.Open();
                cmd = new System.Data.Odbc.OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@ExecutiveID", ddlExecutive.SelectedValue);
                // ExecuteScalar returns the value from OUTPUT INSERTED.ID, which the detail
                // inserts need as their MJPMasterID.
                MJPMasterId = System.Convert.ToString(cmd.ExecuteScalar());
                conn.Close();
            }
            
            if ((btnSave.Text == "Update"))
            {
                string strDate;
                strDate = Calendar1.SelectedDate.ToString("dd-MMM-yyyy");
                convSelectedDate = System.Convert.ToDateTime(strDate);
                // Finds the master row through any detail row already planned for that day. Single
                // quotes in the executive value are doubled because it is concatenated into the
                // SQL.
                query = "select m.ID from MJPMaster m inner join MJPMasterDetails md"
                            + " on m.ID=md.MJPMasterID where md.PlannedDate=\'"
                            + convSelectedDate.ToString("dd-MMM-yyyy")
                            + "\' AND m.ExecutiveId =\'" + ddlExecutive.SelectedValue.Replace("'", "''") + "\' ";
                MJPMasterId = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
                vdate_entryFrom = System.DateTime.Parse(Calendar1.SelectedDate.ToString("dd-MMM-yyyy"));
                // Every detail row for the day is removed so the current list contents replace the
                // day's plan entirely instead of adding to it.
                query = "Delete from MJPMasterDetails where PlannedDate =\'"
                            + vdate_entryFrom.ToString("dd-MMM-yyyy")
                            + "\' and MJPMasterId =\'" + MJPMasterId + "\'";
                if ((conn.State != System.Data.ConnectionState.Open))
                {
                    conn.Close();
                }

                conn.Open();
                cmd = new System.Data.Odbc.OdbcCommand(query, conn);
                cmd.ExecuteNonQuery();
                conn.Close();

                query = "Update MJPMaster set EditedByID=\'"
                            + Session["UserId"].ToString()
                            + "\',EditedDateTime=\'"
                            + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss") + "\' where Id =\'" + MJPMasterId + "\'";
                if ((conn.State != System.Data.ConnectionState.Open))
                {
                    conn.Close();
                }

                conn.Open();
                cmd = new System.Data.Odbc.OdbcCommand(query, conn);
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            
            // Entries come either from Calendar1_SelectionChanged in the form "Dist:Name -
            // Area(ERP) [42]" or from addButton_Click as typed text. The id is the text between
            // the first "[" and the next "]". For "Dist:X - Y(Z) [42]", posA points just past "["
            // and Substring returns "42".
            foreach (System.Web.UI.WebControls.ListItem item in lstDist.Items)
            {
                info = item.Text;
                if (info.Contains("Dist"))
                {
                    EntityType = 1;
                    int posA = info.IndexOf("[") + 1;
                    int posB = info.IndexOf("]", posA);
                    // If there is no "]" after posA, IndexOf returns -1, which is below posA, so
                    // the entry is skipped. For "Ret:abc", posA is 0 and posB is -1, so the entry
                    // is skipped.
                    if ((posB < posA))
                    {
                        continue;
                    }
                    int adjustedPosA = posA;
                    int adjustedPosB = posB - posA;
                    EntityTypeId = info.Substring(adjustedPosA, adjustedPosB);
                }
                else if (info.Contains("Ret"))
                {
                    EntityType = 2;
                    int posA = info.IndexOf("[") + 1;
                    int posB = info.IndexOf("]", posA);
                    if ((posB < posA))
                    {
                        continue;
                    }
                    int adjustedPosA = posA;
                    int adjustedPosB = posB - posA;
                    EntityTypeId = info.Substring(adjustedPosA, adjustedPosB);
                }
                
                // Both helpers run the same insert. Update mode differs only in the delete and the
                // master stamp done earlier.
                if ((btnSave.Text == "Save"))
                {
                    saveMJPMasterDetailsQuery();
                }
                
                if ((btnSave.Text == "Update"))
                {
                    updateMJPMasterDetailsQuery();
                }
                
                blnChecked = true;
            }
            
            // Each selected activity's id is looked up by its display name. If no row matches,
            // CheckId1 keeps the id from the previous selected item, or stays empty for the first
            // one.
            foreach (System.Web.UI.WebControls.ListItem item1 in lstOtherFields.Items)
            {
                if ((item1.Selected == true))
                {
                    query = "select * from SUBGROUPMASTER where Name = ? ";
                    if ((conn.State != System.Data.ConnectionState.Open))
                    {
                        conn.Close();
                    }

                    conn.Open();
                    cmd = new System.Data.Odbc.OdbcCommand(query, conn);
                    cmd.Parameters.AddWithValue("@Name", item1.Text);
                    reader = cmd.ExecuteReader();
                    
                    if (reader.Read())
                    {
                        CheckId1 = reader.GetValue(reader.GetOrdinal("Id")).ToString();
                    }

                    conn.Close();
                    
                    // Code 3 marks an activity row. Calendar1_DayRender and
                    // Calendar1_SelectionChanged read code 3 the same way.
                    EntityType = 3;
                    EntityTypeId = CheckId1;
                    
                    if ((btnSave.Text == "Save"))
                    {
                        saveMJPMasterDetailsQuery();
                    }
                    
                    if ((btnSave.Text == "Update"))
                    {
                        updateMJPMasterDetailsQuery();
                    }
                    
                    blnChecked1 = true;
                }
            }
            
            // Calendar data is reloaded only when at least one detail row was written. Otherwise
            // the user gets an alert.
            if (((blnChecked == true) || (blnChecked1 == true)))
            {
                fillCalendarDt();
            }
            else
            {
                System.Web.UI.ScriptManager.RegisterClientScriptBlock(this,this.GetType(),"alertMessage","alert(\'Please select Distributor/Retailer/other work\')",true);
            }
            
            // Registered in both branches, so the modal closes even after the alert.
            System.Web.UI.ScriptManager.RegisterStartupScript(this,this.GetType(),"Pop","closeModal();",true);
            Calendar1.SelectedDates.Clear();
            SetContextKey();
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            // Only ODBC errors are caught here. A date conversion error or a missing session value
            // propagates out of the handler.
            export.WriteToLog("MonthlyJourneyPlan.aspx.cs :SaveButton_Click()", ex.ToString());
        }
        finally
        {
            // conn may by now refer to the last helper's connection rather than the one opened in
            // this method.
            cmd.Dispose();
            if ((conn.State == System.Data.ConnectionState.Open))
            {
                conn.Close();
            }
        }
    }
    
    /// <summary>
    /// Inserts one detail row for the selected day from MJPMasterId, EntityType and EntityTypeId.
    /// Only the trimmed EntityTypeId is bound as a parameter; the other values are concatenated
    /// into the SQL.
    /// </summary>
    private void saveMJPMasterDetailsQuery()
    {
        System.DateTime vdate_entry;
        string consString;
        // Rebuilding the date as "dd-MMM-yyyy" and parsing it back keeps only the calendar day.
        vdate_entry = System.DateTime.Parse(Calendar1.SelectedDate.ToString("dd") + "-" + Calendar1.SelectedDate.ToString("MMM") + "-" + Calendar1.SelectedDate.ToString("yyyy"));
        consString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new System.Data.Odbc.OdbcConnection(consString);
        query = "insert into "
                    + "MJPMasterDetails(MJPMasterID,PlannedDate,"
                    + "EntityType,EntityTypeID,"
                    + "CreatedByID,"
                    + "CreatedDateTime,"
                    + "EditedByID,EditedDateTime)values(\'"
                    + MJPMasterId
                    + "\',\'"
                    + vdate_entry.ToString("dd-MMM-yyyy")
                    + "\',\'"
                    + EntityType
                    + "\',?,\'"
                    + Session["UserId"].ToString()
                    + "\',\'"
                    + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss")
                    + "\',\'\',\'\')";
        if ((conn.State != System.Data.ConnectionState.Open))
        {
            conn.Close();
        }

        conn.Open();
        cmd = new System.Data.Odbc.OdbcCommand(query, conn);
        cmd.Parameters.AddWithValue("@EntityTypeID", EntityTypeId.Trim());
        cmd.ExecuteNonQuery();
        conn.Close();
    }
    
    /// <summary>
    /// Runs the same insert as saveMJPMasterDetailsQuery. In Update mode it follows the delete of
    /// the day's rows, which makes it the re-insert step.
    /// </summary>
    private void updateMJPMasterDetailsQuery()
    {
        System.DateTime vdate_entry;
        string consString;
        vdate_entry = System.DateTime.Parse(Calendar1.SelectedDate.ToString("dd") + "-" + Calendar1.SelectedDate.ToString("MMM") + "-" + Calendar1.SelectedDate.ToString("yyyy"));
        consString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new System.Data.Odbc.OdbcConnection(consString);
        query = "insert into "
                    + "MJPMasterDetails(MJPMasterID,PlannedDate,"
                    + "EntityType,EntityTypeID,"
                    + "CreatedByID,"
                    + "CreatedDateTime,"
                    + "EditedByID,EditedDateTime)values(\'"
                    + MJPMasterId
                    + "\',\'"
                    + vdate_entry.ToString("dd-MMM-yyyy")
                    + "\',\'"
                    + EntityType
                    + "\',?,\'"
                    + Session["UserId"].ToString()
                    + "\',\'"
                    + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss")
                    + "\',\'\',\'\')";
        if ((conn.State != System.Data.ConnectionState.Open))
        {
            conn.Close();
        }

        conn.Open();
        cmd = new System.Data.Odbc.OdbcCommand(query, conn);
        cmd.Parameters.AddWithValue("@EntityTypeID", EntityTypeId.Trim());
        cmd.ExecuteNonQuery();
        conn.Close();
    }
    
    /// <summary>
    /// Clears the modal, reloads the day's saved entries into the list boxes, switches btnSave to
    /// "Update" when rows exist, enables or disables editing, and opens the modal.
    /// </summary>
    protected void Calendar1_SelectionChanged(object sender, System.EventArgs e)
    {
        SetContextKey();
        btnAdd.Enabled = true;
        btnRemove.Enabled = true;
        btnSave.Enabled = true;
        txtSearch.Text = "";
        lstDist.Items.Clear();
        lstOtherFields.ClearSelection();
        otherFields.Items.Clear();
        
        btnSave.Text = "Save";
        System.DateTime currDate, selectDate;
        string consString;
        System.DateTime strDateSelected;
        int count;
        int i;
        string dist;
        string retailer;
        string finalValue;
        int intCutoff;
        int intSelectedDate;
        int intTodaysDate;
        string strSelDate;
        string strCutoff;
        string todaysDate;
        // Both values are formatted as "MM-yyyy" and parsed back, so the comparisons further down
        // compare months, not days.
        currDate = System.Convert.ToDateTime(Calendar1.TodaysDate.ToString("MM-yyyy"));
        selectDate = System.Convert.ToDateTime(Calendar1.SelectedDate.ToString("MM-yyyy"));
       
        consString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new System.Data.Odbc.OdbcConnection(consString);
       
        dist = string.Empty;
        retailer = string.Empty;
        finalValue = string.Empty;
        ds = new System.Data.DataSet();
        
        string DateConvSelecteDate = (Calendar1.SelectedDate.ToString("dd") + ("-" + (Calendar1.SelectedDate.ToString("MMM") + ("-" + Calendar1.SelectedDate.ToString("yyyy")))));
        strDateSelected = System.Convert.ToDateTime(DateConvSelecteDate);

        // Rows for the selected day and the selected executive. Single quotes in the executive
        // value are doubled.
        strSqlQuery = "select m.EntityType,m.EntityTypeID from MJPMasterDetails m inner join MJPMaster n on m.MJPMasterId = n.Id  "
                           + "where PlannedDate=\'"
                           + strDateSelected.ToString("yyyy-MM-dd") + "\' AND n.ExecutiveId =\'" + ddlExecutive.SelectedValue.Replace("'", "''") + "\'";

        ds = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
        count = (ds.Tables[0].Rows.Count);

        if ((count > 0))
        {
            for (i = 0; (i < count); i++)
            {
                string dictKey = ds.Tables[0].Rows[i][1].ToString();
                string dictType = ds.Tables[0].Rows[i][0].ToString();
                // Repeated ids are merged into one entry so each id produces one lookup per code.
                // For example, rows (1, "42") and (2, "42") give "42" → "1,2".
                if (myDict.ContainsKey(dictKey))
                {
                    myDict[dictKey] = myDict[dictKey] + "," + dictType;
                }
                else
                {
                    myDict.Add(dictKey, dictType);
                }
            }
            
            foreach (System.Collections.Generic.KeyValuePair<string, string> de in myDict)
            {
                long distId;
                // Ids that are not numeric are skipped here, because they are concatenated
                // unquoted into the lookup query.
                if (de.Value.Contains("1") && long.TryParse(de.Key, out distId))
                {
                    strSqlQuery = ("select DistributorId,Distributor,ERPCode,AREA from PDistributor where DistributorId = "
                                + (distId));
                    ds = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                    // Builds the "Dist:Name - Area(ERP) [Id]" text that SaveButton_Click parses
                    // again. Leading zeros are trimmed, so "00042" appears as "[42]" and is saved
                    // back as "42".
                    dist = ("Dist:"
                                + (ds.Tables[0].Rows[0][1].ToString()
                                + (" - "
                                + (ds.Tables[0].Rows[0][3].ToString()
                                + ("("
                                + (ds.Tables[0].Rows[0][2].ToString()
                                + (") ["
                                + (ds.Tables[0].Rows[0][0].ToString().TrimStart(new char[] {
                                            '0'}) + "]"))))))));
                    lstDist.Items.Add(dist);
                }
                
                long retId;
                if (de.Value.Contains("2") && long.TryParse(de.Key, out retId))
                {
                    strSqlQuery = ("select CustomerId,Party,ERPCode,AREA from PCustomer where CustomerId = "
                                + (retId));
                    ds = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                    retailer = ("Ret:"
                                + (ds.Tables[0].Rows[0][1].ToString()
                                + (" - "
                                + (ds.Tables[0].Rows[0][3].ToString()
                                + ("("
                                + (ds.Tables[0].Rows[0][2].ToString()
                                + (") ["
                                + (ds.Tables[0].Rows[0][0].ToString().TrimStart(new char[] {
                                            '0'}) + "]"))))))));
                    lstDist.Items.Add(retailer);
                }
                
                // The query result is compared with the list item values. Matching activities are
                // marked selected and their names are copied into otherFields for display.
                if (de.Value.Contains("3"))
                {
                    strSqlQuery = ("select distinct Id,Name from SUBGROUPMASTER where groupid=\'FIELDACTIVITY\' AND Id = "
                                + (de.Key + " order by name"));
                    finalValue = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                   
                    foreach (System.Web.UI.WebControls.ListItem item12 in lstOtherFields.Items)
                    {
                        if ((item12.Value == finalValue))
                        {
                            lstOtherFields.Items[lstOtherFields.Items.IndexOf(item12)].Selected = true;
                            otherFields.Items.Add(item12.Text);
                        }
                    }
                }
            }

            // Existing rows for the day switch the save path to delete-and-reinsert.
            btnSave.Text = "Update";
        }

        // The cutoff setting must be an integer, or Convert.ToInt32 throws.
        strSqlQuery = "select Name from SETTINGS where id=\'MJPCutoff\'";
        strCutoff = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        strSelDate = Calendar1.SelectedDate.ToString("dd");
        todaysDate = Calendar1.TodaysDate.ToString("dd");
        intSelectedDate = System.Convert.ToInt32(strSelDate);
        intCutoff = System.Convert.ToInt32(strCutoff);
        intTodaysDate = System.Convert.ToInt32(todaysDate);
       
        // Later months are editable. In the current month, editing is allowed only for days after
        // today, and only while the cutoff is 0. Earlier months are locked. For example, with
        // today being the 10th, selecting the 15th with cutoff 0 enables editing, cutoff 1
        // disables it, and selecting the 5th disables it.
        if ((selectDate > currDate && selectDate != currDate.AddMonths(-1) && selectDate != currDate))
        {
            btnAdd.Enabled = true;
            btnRemove.Enabled = true;
            btnSave.Enabled = true;
        }
        else if ((selectDate == currDate))
        {
            if (((intSelectedDate > intTodaysDate) && intCutoff == 0))
            {
                btnAdd.Enabled = true;
                btnRemove.Enabled = true;
                btnSave.Enabled = true;
            }
            else
            {
                btnAdd.Enabled = false;
                btnRemove.Enabled = false;
                btnSave.Enabled = false;
            }
        }
        else
        {
            btnAdd.Enabled = false;
            btnRemove.Enabled = false;
            btnSave.Enabled = false;
        }

        // Opens the modal and titles it with the executive and the selected date.
        System.Web.UI.ScriptManager.RegisterStartupScript(this,this.GetType(),"Pop","openModal();",true);
        myModalLabel.Text = ("<span style=\'color: black;\'><b>"
                    + ddlExecutive.SelectedItem
                    + "\'s Journey Plan for</span><span style=\'color: skyblue;\'> "
                    + Calendar1.SelectedDate.ToString("dd")
                    + "-"
                    + Calendar1.SelectedDate.ToString("MMM")
                    + "-"
                    + Calendar1.SelectedDate.ToString("yyyy") + "</b></span>");
    }
    
    /// <summary>
    /// Called once for each visible day. Cells of other months are emptied. Each day of the shown
    /// month reloads Calendardt and runs one more lookup per activity row to build its summary.
    /// </summary>
    protected void Calendar1_DayRender(object sender, System.Web.UI.WebControls.DayRenderEventArgs e)
    {
        SetContextKey();
        if ((e.Day.IsOtherMonth == true))
        {
            e.Cell.Controls.Clear();
            e.Cell.Text = string.Empty;
        }
        
        if ((e.Day.IsOtherMonth == false))
        {
            fillCalendarDt();
            int totalDist = 0;
            int totalRet = 0;
            string totFiledActiv = string.Empty;
            string totAllData = string.Empty;
            string fieldActivityStr;
            foreach (System.Data.DataRow dr in Calendardt.Rows)
            {
                // PlannedDate and the day are compared as whole DateTime values, so a stored time
                // part would stop the row from matching.
                if ((System.Convert.ToDateTime(e.Day.Date) == System.Convert.ToDateTime(dr["PlannedDate"])))
                {
                    if ((dr["EntityType"].ToString() == "1"))
                    {
                        totalDist = (totalDist + 1);
                    }
                    
                    if ((dr["EntityType"].ToString() == "2"))
                    {
                        totalRet = (totalRet + 1);
                    }
                    
                    if ((dr["EntityType"].ToString() == "3"))
                    {
                        // Activity ids are stored padded to 15 digits, as SaveButton_Click1
                        // creates them. For example, "7" becomes "000000000000007".
                        strSqlQuery = ("select distinct Name from SUBGROUPMASTER where id=\'"
                                    + (dr["EntityTypeId"].ToString().PadLeft(15, '0') + "\'"));
                        fieldActivityStr = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                        
                        totFiledActiv = (totFiledActiv + (fieldActivityStr + ","));
                    }
                }
            }
            
            if ((totalDist > 0))
            {
                totAllData = (totAllData + ("Distributor :" + (totalDist + "<br />")));
            }
            
            if ((totalRet > 0))
            {
                totAllData = (totAllData + ("Retailer :" + (totalRet + "<br />")));
            }
            
            if ((totFiledActiv.Length > 0))
            {
                // Activity names come from the database and go into the cell's HTML, so they are
                // encoded. The counts are integers and are added as they are.
                totAllData = (totAllData + (System.Web.HttpUtility.HtmlEncode(totFiledActiv.TrimEnd(',')) + "<br />"));
            }

            // e.SelectUrl is the postback link for this day, so clicking the day number raises
            // Calendar1_SelectionChanged.
            e.Cell.Text = ("<a href = " + (e.SelectUrl + (">" + (e.Day.DayNumberText + ("</a><br />" + totAllData)))));
        }
        
        // Adds a line break and an extra-small label that repeats the cell's text. For other-month
        // cells that text is empty.
        e.Cell.Height = ((System.Web.UI.WebControls.Unit)(50));
        System.Web.UI.WebControls.Literal ml = new System.Web.UI.WebControls.Literal();
        ml.Text = "<br/>";
        e.Cell.Controls.Add(ml);
        System.Web.UI.WebControls.Label l1 = new System.Web.UI.WebControls.Label();
        l1.Text = e.Cell.Text;
        l1.Font.Size = new System.Web.UI.WebControls.FontUnit(System.Web.UI.WebControls.FontSize.XSmall);
        e.Cell.Controls.Add(l1);
    }
    
    /// <summary>
    /// The value after its first four characters is the same text the month list shows. Prefixing
    /// "1-" and parsing it gives the first day of that month.
    /// </summary>
    public void goButton_Click(object sender, System.EventArgs e)
    {
        string time;
        time = ddlMonthYear.SelectedValue;
        time = ("1-" + time.Substring(4));
        
        System.DateTime dateTime = System.Convert.ToDateTime(time);
        int i = System.Convert.ToInt32(dateTime.Year);
        int j = System.Convert.ToInt32(dateTime.Month);
        
        // Changing VisibleDate makes the calendar render the chosen month, and Calendar1_DayRender
        // fills in its days.
        Calendar1.VisibleDate = new System.DateTime(i, j, 1);
        Label1.Text = ("<span style=\'color: black;\'>" + ddlExecutive.SelectedItem + "\'s Journey Plan for</span><span style=\'color: skyblue;\'> " + Calendar1.VisibleDate.ToString("MMMM") + " " + Calendar1.VisibleDate.ToString("yyyy") + "</span>");

        fillCalendarDt();
    }
    
    /// <summary>
    /// Adds the typed or autocompleted text unchanged. SaveButton_Click saves only entries whose
    /// brackets hold an id.
    /// </summary>
    public void addButton_Click(object sender, System.EventArgs e)
    {
        if ((txtSearch.Text != ""))
        {
            lstDist.Items.Add(txtSearch.Text);
            txtSearch.Focus();
            txtSearch.Text = "";
        }
    }
    
    public void removeButton_Click(object sender, System.EventArgs e)
    {
        // Walks backward so removing an item does not shift items that have not been visited yet.
        for (int i = (lstDist.Items.Count - 1); (i >= 0); i--)
        {
            if ((lstDist.Items[i].Selected == true))
            {
                lstDist.Items.Remove(lstDist.Items[i]);
            }
        }
    }
    
    /// <summary>
    /// Empties the modal's lists and selections and clears the day selection, so the next day click
    /// starts from a clean modal.
    /// </summary>
    public void CloseButton_Click(object sender, System.EventArgs e)
    {
        txtSearch.Text = "";
        lstDist.Items.Clear();
        lstOtherFields.ClearSelection();
        otherFields.Items.Clear();

        System.Web.UI.ScriptManager.RegisterStartupScript(this,this.GetType(),"Pop","closeModal();",true);
        Calendar1.SelectedDates.Clear();
    }
    
    public void CloseButton_Click1(object sender, System.EventArgs e)
    {
        Calendar1.SelectedDates.Clear();
    }

    /// <summary>
    /// Creates a new field activity with id one greater than the highest existing id, padded to 15
    /// digits. For example, "000000000000041" becomes 42 and then "000000000000042". Padding keeps
    /// the text order equal to the numeric order for ORDER BY 1 DESC. A non-numeric top id makes
    /// Convert.ToInt32 throw before the try block.
    /// </summary>
    public void SaveButton_Click1(object sender, System.EventArgs e)
    {
        string MJPOtherMasterId;
        strSqlQuery = "SELECT TOP(1) ID FROM SubgroupMaster ORDER BY 1 DESC";
        MJPOtherMasterId = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        int MJPOtherMasterValue;
        MJPOtherMasterValue = System.Convert.ToInt32(MJPOtherMasterId) + 1;
        try
        {
            string consString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new System.Data.Odbc.OdbcConnection(consString);
            
            query = "insert into SubgroupMaster(Id,GroupId,Name,Alias,IsDefault,ERPCode,LASTEDITDATE,InsertedDate)values(\'"
                        + MJPOtherMasterValue.ToString().PadLeft(15, '0') + "\',\'FIELDACTIVITY\',"
                        + "?,"
                        + "?,\'"
                        + 0 + "\',\'\',\'\',\'"
                        + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss") + "\')";
            if ((conn.State != System.Data.ConnectionState.Open))
            {
                conn.Close();
            }

            conn.Open();
            cmd = new System.Data.Odbc.OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Name", txtName.Text);
            cmd.Parameters.AddWithValue("@Alias", txtAlias.Text);
            cmd.ExecuteNonQuery();

            // Rebinding shows the new activity in the list right away.
            strSqlQuery = "select distinct Id,Name from SUBGROUPMASTER where groupid=\'FIELDACTIVITY\' order by name";
            System.Data.DataSet dsLvl2 = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],"Pdate",strSqlQuery);
            lstOtherFields.DataSource = dsLvl2;
            lstOtherFields.DataTextField = "Name";
            lstOtherFields.DataValueField = "Id";
            lstOtherFields.DataBind();
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            export.WriteToLog("MonthlyJourneyPlan.aspx.cs :SaveButton_Click()", ex.ToString());
        }
        finally
        {
            cmd.Dispose();
            if ((conn.State == System.Data.ConnectionState.Open))
            {
                conn.Close();
            }
        }
    }
    
    /// <summary>
    /// Opens the second modal, whose save button runs SaveButton_Click1.
    /// </summary>
    public void addNewButton_Click(object sender, System.EventArgs e)
    {
        System.Web.UI.ScriptManager.RegisterStartupScript(this,this.GetType(),"Pop","openModal1();",true);
    }
}
