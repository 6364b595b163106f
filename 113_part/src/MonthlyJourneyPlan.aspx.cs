/*
 * Plans, for each calendar day, which distributors, retailers and field activities an executive
 * will visit. Each plan is stored as an MJPMaster header row plus one MJPMasterDetails row per
 * planned date and entity. On first load the page fills the executive, month and activity lists
 * and loads the executive's detail rows into Calendardt, and DayRender turns those rows into
 * per-day summaries. Selecting a day opens a modal with that day's entries, switches btnSave to
 * "Update" when rows exist, and enables editing according to the month and the MJPCutoff setting.
 * Saving writes one detail row per entry through helpers that read the shared fields MJPMasterId,
 * EntityType and EntityTypeId, so SaveButton_Click must set them before each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Drawing;

public partial class MonthlyJourneyPlan : System.Web.UI.Page
{
    /// <summary>
    /// Id text of the entity behind the detail row being written. SaveButton_Click sets it, either
    /// from the bracketed part of a list item or from an activity lookup, and the insert helpers
    /// read it.
    /// </summary>
    string EntityTypeId = string.Empty;
    DataTable dt = new DataTable();
    Export export=new Export();
    /// <summary>
    /// Header id that the detail rows point to. It comes from OUTPUT INSERTED.ID in Save mode or
    /// from a lookup in Update mode, and the helpers send an empty string when it is null.
    /// </summary>
    string MJPMasterId;
    /// <summary>
    /// Entity code stored with each detail row: 1 is a distributor, 2 a retailer and 3 a field
    /// activity. SaveButton_Click sets it, and DayRender and SelectionChanged read it back.
    /// </summary>
    int EntityType;
    string vdate;
    string query;
    string strSqlQuery;
    GenClass genClass = new GenClass();
    /// <summary>
    /// This is only filled on the first load, before fillCombo needs it. Page fields are rebuilt on
    /// every request, so later postbacks read Session["UserId"] directly.
    /// </summary>
    string strUserId = string.Empty;
    /// <summary>
    /// Maps an EntityTypeID to the comma-joined EntityType codes found for it on the selected day.
    /// For example, rows (1, "15") and (2, "15") give the key "15" the value "1,2".
    /// </summary>
    Dictionary<string, string> myDict = new Dictionary<string, string>();
    #region Member Variable
    OdbcConnection conn;
    OdbcDataAdapter adapter;
    OdbcCommand cmd;
    OdbcDataReader reader;
    /// <summary>
    /// Holds the PlannedDate, EntityType and EntityTypeId of every detail row for the chosen
    /// executive, across all months. fillCalendarDt rebuilds it and DayRender scans it.
    /// </summary>
    DataTable Calendardt;
    DataSet ds;
    int selectedIndex;
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!this.IsPostBack)
            {
                // A missing session value throws here, and the catch below only logs it, so the
                // page renders with no lists filled.
                strUserId = Session["UserId"].ToString();
                Calendar1.FirstDayOfWeek = FirstDayOfWeek.Sunday;
                Calendar1.NextPrevFormat = NextPrevFormat.ShortMonth;
                Calendar1.TitleFormat = TitleFormat.Month;
                Calendar1.ShowGridLines = true;
                Calendar1.DayStyle.Height = Unit.Pixel(50);
                Calendar1.DayStyle.Width = Unit.Pixel(185);
                Calendar1.DayStyle.HorizontalAlign = HorizontalAlign.Center;
                Calendar1.DayStyle.VerticalAlign = VerticalAlign.Middle;
                Calendar1.OtherMonthDayStyle.BackColor = Color.AliceBlue;
                // This must run before the label and fillCalendarDt, because both read the
                // executive that fillCombo preselects at index 0.
                fillCombo();
                // TodaysDate is used because VisibleDate has not been moved yet. goButton_Click
                // rewrites this label when another month is chosen.
                Label1.Text = "<span style='color: black;'>" + ddlExecutive.SelectedItem + "'s Journey Plan for</span><span style='color: skyblue;'> " + Calendar1.TodaysDate.ToString("MMMM") + " " + Calendar1.TodaysDate.ToString("yyyy") + "</span>";
                fillCalendarDt();
                SetContextKey();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("MonthlyJourneyPlan.aspx.cs :Page_Load()", ex.ToString());
        }
    }
    protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
    {
        SetContextKey();
    }

    /// <summary>
    /// Points the autocomplete at the chosen executive. Index 0 is a real executive from fillCombo,
    /// but selecting it makes the session user's id the key instead of that executive's code.
    /// </summary>
    private void SetContextKey()
    {
        string userid = string.Empty;
        if (ddlExecutive.SelectedIndex > 0)
        {
            userid = Convert.ToString(ddlExecutive.SelectedValue);
        }
        else
        {
            userid = Session["UserId"].ToString();
        }

        aceCname.ContextKey = userid;
    }

    #region Calendardt
    private void fillCalendarDt()
    {
        string conString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(conString);
        Calendardt = new DataTable();
        strSqlQuery = "select m.PlannedDate,m.EntityType,m.EntityTypeId from MJPMasterDetails m inner Join MJPMaster n on m.MJPMasterID=n.id where n.ExecutiveID=?";
        if (conn.State != ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        cmd = new OdbcCommand(strSqlQuery, conn);
        cmd.Parameters.AddWithValue("@ExecutiveID", ddlExecutive.SelectedValue);
        reader = cmd.ExecuteReader();
        // Load reads the whole result into the table before the reader and connection are closed.
        Calendardt.Load(reader);
        reader.Close();
        conn.Close();
    }

    private void fillCombo()
    {
        DataSet dsBranch = new DataSet();
        DataSet dsMonthYear = new DataSet();
        // fnGetUserChildren supplies the executives listed under strUserId. This relies on
        // strUserId having been set from Session just before, on the first load.
        strSqlQuery = "select USERCODE,USERNAME from fnGetUserChildren('" + strUserId + "')";
        dsBranch = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
        ddlExecutive.DataSource = dsBranch;
        ddlExecutive.DataTextField = "USERNAME";
        ddlExecutive.DataValueField = "USERCODE";
        ddlExecutive.DataBind();
        ddlExecutive.SelectedIndex = 0;
        // Takes MonthYear values from the first day of the previous month to the last day of the
        // second month ahead. If today falls in May, the range is 1 April to 31 July. The display
        // text skips the first four characters of MonthYear, matching Substring(4) in
        // goButton_Click.
        strSqlQuery = "select distinct MonthYear as MonthYearId , SUBSTRING(MonthYear, 5, 9) as monthYear from Pdate " +
                      "where Date >= DATEADD(MONTH, DATEDIFF(MONTH, 0, GETDATE()) - 1, 0) " +
                      "AND Date <= DATEADD(MONTH, DATEDIFF(MONTH, 0, GETDATE()) + 3, -1) order by MonthYearId asc";
        dsMonthYear = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Pdate", strSqlQuery);
        ddlMonthYear.DataSource = dsMonthYear;
        ddlMonthYear.DataTextField = "monthYear";
        ddlMonthYear.DataValueField = "MonthYearId";
        ddlMonthYear.DataBind();
        // Preselects the second entry of the ascending list. When Pdate has dates in the previous
        // month, that entry is the current month.
        ddlMonthYear.SelectedIndex = 1;
        // Field activities are SUBGROUPMASTER rows of group FIELDACTIVITY. Their Id becomes the
        // EntityTypeId of type-3 detail rows.
        strSqlQuery = "select distinct Id,Name from SUBGROUPMASTER where groupid='FIELDACTIVITY' order by name";
        DataSet dsSubgroupMaster = new DataSet();
        dsSubgroupMaster = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Pdate", strSqlQuery);
        lstOtherFields.DataSource = dsSubgroupMaster;
        lstOtherFields.DataTextField = "Name";
        lstOtherFields.DataValueField = "Id";
        lstOtherFields.DataBind();
    }
    #endregion

    /// <summary>
    /// Saves the modal's entries for Calendar1.SelectedDate. btnSave.Text chooses the mode: "Save"
    /// inserts a new header and keeps its id. "Update" finds the existing header for that day and
    /// executive, deletes the day's details and stamps the edit fields. After that, both modes
    /// insert one detail row per list entry and refresh Calendardt.
    /// </summary>
    public void SaveButton_Click(object sender, EventArgs e)
    {
        query = string.Empty;
        string strItems = string.Empty;
        bool blnChkItem = false;
        bool blnChkItemOther = false;
        string strItemOthers = string.Empty;
        string Selected = string.Empty;
        string vdateCal = string.Empty;
        DateTime vdate;

        //get the month of the calendar
        string convertstring = "1" + "-" + Calendar1.SelectedDate.ToString("MMM") + "-" + Calendar1.SelectedDate.ToString("yyyy");
        // For a selected date of 17 Mar 2024, the text "1-Mar-2024" parses to 1 March, so the
        // header's MonthYear is always the first of the month.
        DateTime MonthOfCalendarpage = Convert.ToDateTime(convertstring);
        try
        {
            #region if addd then insert into MJPMaster Table
            string conString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(conString);
            if (btnSave.Text == "Save")
            {

                // OUTPUT INSERTED.ID returns the new header id as the scalar read below. The edit
                // columns start as empty strings and IsActive as 1.
                query = "insert into MJPMaster(ExecutiveID,MonthYear,CreatedByID,CreatedDateTime,EditedByID,EditedDateTime,IsActive)" +
                    " OUTPUT INSERTED.ID values(?,?,?,?,'','',1)";
                conn.Open();
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@ExecutiveID", ddlExecutive.SelectedValue);
                cmd.Parameters.AddWithValue("@MonthYear", MonthOfCalendarpage.ToString("dd-MMM-yyyy"));
                cmd.Parameters.AddWithValue("@CreatedByID", Session["UserId"].ToString());
                cmd.Parameters.AddWithValue("@CreatedDateTime", DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
                // Each Save inserts its own header row, so one executive and month can own several
                // headers, one for each day saved.
                MJPMasterId = Convert.ToString(cmd.ExecuteScalar());
                conn.Close();
            }
            #endregion

            #region if Update then delete details then update in MJPMaster Table

            if (btnSave.Text == "Update")
            {
                vdateCal = Calendar1.SelectedDate.ToString("dd-MMM-yyyy");
                vdate = Convert.ToDateTime(vdateCal);
                // Finds the header of any detail row on this day for this executive. That id is
                // then used for the delete, the header update and every insert that follows.
                query = "select m.ID from MJPMaster m inner join MJPMasterDetails md on m.ID=md.MJPMasterID where md.PlannedDate='" + vdate.ToString("dd-MMM-yyyy") + "' AND m.ExecutiveId ='" + ddlExecutive.SelectedValue.Replace("'", "''") + "' ";
                MJPMasterId = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                DateTime PlannedDate = Calendar1.SelectedDate;
                // From here on MonthOfCalendarpage holds the selected day itself, not the first of
                // the month.
                MonthOfCalendarpage = DateTime.Parse(PlannedDate.ToString("dd-MMM-yyyy"));
                // The day's existing details are deleted first so the inserts below replace them
                // as a whole. Entries removed from lstDist therefore drop out of the plan.
                query = "Delete from MJPMasterDetails where PlannedDate =? and MJPMasterId =?";
                if (conn.State != ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@PlannedDate", MonthOfCalendarpage.ToString("dd-MMM-yyyy"));
                cmd.Parameters.AddWithValue("@MJPMasterId", MJPMasterId ?? string.Empty);
                cmd.ExecuteNonQuery();
                conn.Close();
                query = "Update MJPMaster set EditedByID=?,EditedDateTime=? where Id =?";
                if (conn.State != ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.AddWithValue("@EditedByID", Session["UserId"].ToString());
                cmd.Parameters.AddWithValue("@EditedDateTime", DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
                cmd.Parameters.AddWithValue("@Id", MJPMasterId ?? string.Empty);
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            #endregion

            #region if Add then insert the details of MJPMaster Table

            #region Dist And Cust
            // Each item is read by its prefix and by the text after its last "[". For example,
            // "Dist:Acme - North(E1) [42]" gives EntityType 1 and EntityTypeId "42". Items with
            // another prefix, or with no "]" after that point, are skipped.
            foreach (ListItem myItem in lstDist.Items)
            {
                strItems = myItem.Text;
                #region if addd then insert into MJPMasterDetails Table

                if (strItems.StartsWith("Dist"))
                {
                    EntityType = 1;
                    int myStart = strItems.LastIndexOf("[") + 1;
                    int myEnd = strItems.IndexOf("]", myStart);
                    if (myEnd < myStart)
                    {
                        continue;
                    }
                    EntityTypeId = strItems.Substring(myStart, myEnd - myStart);
                }
                else if (strItems.StartsWith("Ret"))
                {
                    EntityType = 2;
                    int myStart = strItems.LastIndexOf("[") + 1;
                    int myEnd = strItems.IndexOf("]", myStart);
                    if (myEnd < myStart)
                    {
                        continue;
                    }
                    EntityTypeId = strItems.Substring(myStart, myEnd - myStart);
                }
                else
                {
                    continue;
                }

                // Both helpers run the same insert; the mode only chooses which one is called.
                if (btnSave.Text == "Save")
                {
                    saveMJPMasterDetailsQuery();
                }
                if (btnSave.Text == "Update")
                {
                    updateMJPMasterDetailsQuery();
                }

                // Set only when an item actually produced a detail row, so skipped items do not
                // count as a selection.
                blnChkItem = true;

                #endregion
            }
            #endregion

            #region Other Items
            // Each selected activity's Id is looked up by its display name. If no row matches,
            // Selected keeps the previous activity's id, or the empty string for the first one.
            foreach (ListItem myItem in lstOtherFields.Items)
            {
                if (myItem.Selected)
                {
                    query = "select * from SUBGROUPMASTER where Name = ? ";
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    cmd = new OdbcCommand(query, conn);
                    cmd.Parameters.AddWithValue("@Name", myItem.Text);
                    reader = cmd.ExecuteReader();
                    if (reader.Read())
                    {
                        Selected = reader.GetValue(reader.GetOrdinal("Id")).ToString();
                    }
                    conn.Close();

                    EntityType = 3;
                    EntityTypeId = Selected;

                    if (btnSave.Text == "Save")
                    {
                        saveMJPMasterDetailsQuery();
                    }
                    if (btnSave.Text == "Update")
                    {
                        updateMJPMasterDetailsQuery();
                    }

                    blnChkItemOther = true;
                }
            }
            #endregion
            #endregion
            // The refresh lets DayRender show the new counts. When nothing was written, only an
            // alert is shown, but in Update mode the day's old details were already deleted above.
            if (blnChkItem || blnChkItemOther)
            {
                fillCalendarDt();
            }
            else
            {
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Please select Distributor/Retailer/other work')", true);
            }
            // The modal is closed and the day deselected whether or not anything was saved.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "Pop", "closeModal();", true);
            Calendar1.SelectedDates.Clear();
            SetContextKey();
        }
        catch (OdbcException ex1)
        {
            export.WriteToLog("MonthlyJourneyPlan.aspx.cs :SaveButton_Click()", ex1.ToString());
        }
        finally
        {
            // conn and cmd are whichever ones the last helper created, because each helper
            // replaces both fields.
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Inserts one detail row for the selected day from MJPMasterId, EntityType and EntityTypeId.
    /// Rebuilding the date as dd-MMM-yyyy drops any time part.
    /// </summary>
    private void saveMJPMasterDetailsQuery()
    {
        DateTime PlannedDate;
        string conString = string.Empty;
        PlannedDate = DateTime.Parse(Calendar1.SelectedDate.ToString("dd") + "-" + Calendar1.SelectedDate.ToString("MMM") + "-" + Calendar1.SelectedDate.ToString("yyyy"));
        conString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(conString);
        query = "insert into MJPMasterDetails(MJPMasterID,PlannedDate,EntityType,EntityTypeID,CreatedByID,CreatedDateTime,EditedByID,EditedDateTime)values(?,?,?,?,?,?,'','')";
        if (conn.State != ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        cmd = new OdbcCommand(query, conn);
        cmd.Parameters.AddWithValue("@MJPMasterID", MJPMasterId ?? string.Empty);
        cmd.Parameters.AddWithValue("@PlannedDate", PlannedDate.ToString("dd-MMM-yyyy"));
        // The entity code is sent as the text "1", "2" or "3", the same values DayRender compares
        // against.
        cmd.Parameters.AddWithValue("@EntityType", EntityType.ToString());
        cmd.Parameters.AddWithValue("@EntityTypeID", EntityTypeId.Trim());
        cmd.Parameters.AddWithValue("@CreatedByID", Session["UserId"].ToString());
        cmd.Parameters.AddWithValue("@CreatedDateTime", DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
        cmd.ExecuteNonQuery();
        conn.Close();
    }

    /// <summary>
    /// Runs the same insert as saveMJPMasterDetailsQuery. Update mode gets replace-the-day
    /// behaviour from the delete in SaveButton_Click, not from this method.
    /// </summary>
    private void updateMJPMasterDetailsQuery()
    {
        DateTime PlannedDate;
        string conString = string.Empty;
        PlannedDate = DateTime.Parse(Calendar1.SelectedDate.ToString("dd") + "-" + Calendar1.SelectedDate.ToString("MMM") + "-" + Calendar1.SelectedDate.ToString("yyyy"));
        conString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(conString);
        query = "insert into MJPMasterDetails(MJPMasterID,PlannedDate,EntityType,EntityTypeID,CreatedByID,CreatedDateTime,EditedByID,EditedDateTime)values(?,?,?,?,?,?,'','')";
        if (conn.State != ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        cmd = new OdbcCommand(query, conn);
        cmd.Parameters.AddWithValue("@MJPMasterID", MJPMasterId ?? string.Empty);
        cmd.Parameters.AddWithValue("@PlannedDate", PlannedDate.ToString("dd-MMM-yyyy"));
        cmd.Parameters.AddWithValue("@EntityType", EntityType.ToString());
        cmd.Parameters.AddWithValue("@EntityTypeID", EntityTypeId.Trim());
        cmd.Parameters.AddWithValue("@CreatedByID", Session["UserId"].ToString());
        cmd.Parameters.AddWithValue("@CreatedDateTime", DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
        cmd.ExecuteNonQuery();
        conn.Close();
    }

    /// <summary>
    /// Resets the modal for the newly selected day, refills it from that day's detail rows, sets
    /// the search mode to distributor/retailer, and enables or locks editing by date.
    /// </summary>
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        SetContextKey();
        #region default button 
        /* default button*/
        btnAdd.Enabled = true;
        btnRemove.Enabled = true;
        btnSave.Enabled = true;
        txtSearch.Text = "";
        hdfid.Value = "";
        lstDist.Items.Clear();
        lstOtherFields.ClearSelection();
        otherFields.Items.Clear();
        btnSave.Text = "Save";
        /* default button*/

        #endregion

        #region Get the selectedDate and CurrentDate convert as IN Month/Year
        DateTime Date1;
        DateTime Date2;
        // Parsing "MM-yyyy" text gives the first day of that month under the server's culture, so
        // Date1 and Date2 compare months only. For example, "03-2024" becomes 1 March 2024.
        Date1 = Convert.ToDateTime(Calendar1.TodaysDate.ToString("MM-yyyy"));
        Date2 = Convert.ToDateTime(Calendar1.SelectedDate.ToString("MM-yyyy"));
        #endregion

        #region Retrive  The Executive Details From MJPMaster and MJPMasterDetails For Dist and Ret and Other
        string conString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(conString);
        ds = new DataSet();
        string vdateCal = string.Empty;
        DateTime MonthOfCalendarpage;
        vdateCal = Calendar1.SelectedDate.ToString("dd") + "-" + Calendar1.SelectedDate.ToString("MMM") + "-" + Calendar1.SelectedDate.ToString("yyyy");
        MonthOfCalendarpage = Convert.ToDateTime(vdateCal);

        // Column 0 is EntityType and column 1 is EntityTypeID, which the loop below relies on when
        // it reads by position.
        strSqlQuery = "select m.EntityType,m.EntityTypeID from MJPMasterDetails m inner join MJPMaster n on m.MJPMasterId = n.Id  where PlannedDate='" + MonthOfCalendarpage.ToString("yyyy-MM-dd") + "' AND n.ExecutiveId ='" + ddlExecutive.SelectedValue.Replace("'", "''") + "'";
        ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
        int Cnt = ds.Tables[0].Rows.Count;
        if (Cnt > 0)
        {
            for (int i = 0; i < Cnt; i++)
            {
                string dictKey = ds.Tables[0].Rows[i][1].ToString();
                string dictType = ds.Tables[0].Rows[i][0].ToString();
                if (myDict.ContainsKey(dictKey))
                    myDict[dictKey] = myDict[dictKey] + "," + dictType;
                else
                    myDict.Add(dictKey, dictType);
            }
            #region Bind the MJP List Data

            // Rebuilds list entries in the same "Dist:… [id]" and "Ret:… [id]" shape that
            // SaveButton_Click parses. TrimStart('0') removes leading zeros, so "000123" is shown
            // as "[123]".
            foreach (KeyValuePair<string, string> item in myDict)
            {
                // This is a substring test on the joined codes, so a value such as "1,3" takes
                // both the type 1 and the type 3 branches.
                if (item.Value.Contains("1"))
                {
                    strSqlQuery = "select DistributorId,Distributor,ERPCode,AREA from PDistributor where DistributorId = " + item.Key;
                    ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                    string distData = "Dist:" + ds.Tables[0].Rows[0][1].ToString() + " - " + ds.Tables[0].Rows[0][3].ToString() + "(" + ds.Tables[0].Rows[0][2].ToString() + ") [" + ds.Tables[0].Rows[0][0].ToString().TrimStart('0') + "]";
                    lstDist.Items.Add(distData);
                }
                if (item.Value.Contains("2"))
                {
                    strSqlQuery = "select CustomerId,Party,ERPCode,AREA from PCustomer where CustomerId = " + item.Key;
                    ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                    string retData = "Ret:" + ds.Tables[0].Rows[0][1].ToString() + " - " + ds.Tables[0].Rows[0][3].ToString() + "(" + ds.Tables[0].Rows[0][2].ToString() + ") [" + ds.Tables[0].Rows[0][0].ToString().TrimStart('0') + "]";
                    lstDist.Items.Add(retData);
                }
                if (item.Value.Contains("3"))
                {
                    // For an activity, the returned Id is matched against lstOtherFields values so
                    // the activity is reselected and its name echoed in otherFields.
                    strSqlQuery = "select distinct Id,Name from SUBGROUPMASTER where groupid='FIELDACTIVITY' AND Id = " + item.Key + " order by name";
                    string dsSubgroupMaster = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                    foreach (ListItem mylistItem in lstOtherFields.Items)
                    {
                        if (mylistItem.Value == dsSubgroupMaster)
                        {
                            lstOtherFields.Items[lstOtherFields.Items.IndexOf(mylistItem)].Selected = true;
                            otherFields.Items.Add(mylistItem.Text);
                        }
                    }
                }
            }
            #endregion
            // Any detail row on this day switches the next save to Update mode.
            btnSave.Text = "Update";
        }
        #endregion

        #region Retrieve the Control Setting For Cut off Date
        //Get the select Control and date

        VisibleAndHideControl(0);
        // The cutoff setting is parsed as an integer below, so a non-numeric value throws here.
        strSqlQuery = "select Name from SETTINGS where id='MJPCutoff'";
        string cutoff = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        string selectdate;
        string CurrentDate;
        int selDt;
        int setDt;
        int currDt;
        selectdate = Calendar1.SelectedDate.ToString("dd");
        CurrentDate = Calendar1.TodaysDate.ToString("dd");
        selDt = Convert.ToInt32(selectdate);
        setDt = Convert.ToInt32(cutoff);
        currDt = Convert.ToInt32(CurrentDate);
        // A later month is editable. In the current month, only days after today are editable, and
        // only when the cutoff is 0. Past months are locked. For example, with today 10 March and
        // cutoff 0, 12 March is editable and 10 March is not; any other cutoff locks the whole
        // current month.
        if (Date2 > Date1 && Date2 != Date1.AddMonths(-1) && Date2 != Date1)
        {
            btnAdd.Enabled = true;
            btnRemove.Enabled = true;
            btnSave.Enabled = true;
        }
        else if (Date2 == Date1)
        {
            if (selDt > currDt && setDt == 0)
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
        #endregion

        // The modal opens whether or not editing is allowed; only the buttons reflect the rules
        // above.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "Pop", "openModal();", true);
        myModalLabel.Text = "<span style='color: black;'><b>" + ddlExecutive.SelectedItem + "'s Journey Plan for</span><span style='color: skyblue;'> " + Calendar1.SelectedDate.ToString("dd") + "-" + Calendar1.SelectedDate.ToString("MMM") + "-" + Calendar1.SelectedDate.ToString("yyyy") + "</b></span>";
    }
    /// <summary>
    /// Runs for each calendar cell. Days outside the shown month are blanked. Days inside it show a
    /// link with the day number followed by counts of distributors and retailers and the names of
    /// the planned activities.
    /// </summary>
    protected void Calendar1_DayRender(object sender, DayRenderEventArgs e)
    {
        SetContextKey();
        if (e.Day.IsOtherMonth)
        {
            // Day is in another month hence don't show date and do not assign  
            // link. Created just an empty control for such days.          
            e.Cell.Controls.Clear();
            e.Cell.Text = string.Empty;
        }



        if (!e.Day.IsOtherMonth)
        {
            // Calendardt is re-queried for every in-month cell, so one month view runs about
            // thirty queries.
            fillCalendarDt();
            int DistEntityTypeCnt = 0;
            int RetEntityTypeCnt = 0;
            string strValueOther = string.Empty;
            foreach (DataRow dr in Calendardt.Rows)
            {
                if (Convert.ToDateTime(e.Day.Date) == Convert.ToDateTime(dr["PlannedDate"]))
                {
                    if (dr["EntityType"].ToString() == "1")
                    {
                        DistEntityTypeCnt++;
                    }
                    if (dr["EntityType"].ToString() == "2")
                    {
                        RetEntityTypeCnt++;
                    }
                    if (dr["EntityType"].ToString() == "3")
                    {
                        // Ids are left-padded to 15 digits to match SUBGROUPMASTER ids, which
                        // SaveButton_Click1 writes in that form; for example "12" becomes
                        // "000000000000012".
                        strSqlQuery = "select distinct Name from SUBGROUPMASTER where id='" + dr["EntityTypeId"].ToString().PadLeft(15, '0') + "'";
                        string Id = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],strSqlQuery);
                        // The name is HTML-encoded because the cell text is emitted as raw markup.
                        strValueOther += HttpUtility.HtmlEncode(Id) + ",";
                    }
                }
            }
            string sb = string.Empty;
            if (DistEntityTypeCnt > 0)
            {
                sb += "Distributor :" + DistEntityTypeCnt + "<br />";
            }
            if (RetEntityTypeCnt > 0)
            {
                sb += "Retailer :" + RetEntityTypeCnt + "<br />";
            }
            if (strValueOther.Length > 0)
                sb = sb + strValueOther.TrimEnd(new[] { ',' }) + "<br />";

            // e.SelectUrl makes the day number post back a selection, which raises
            // Calendar1_SelectionChanged. A cell might read "Distributor :2<br />Retailer :1<br
            // />" followed by activity names.
            e.Cell.Text = "<a href = " + e.SelectUrl + ">" + e.Day.DayNumberText + "</a><br />" + sb;
        }

        // A cell that has child controls renders them instead of its Text, so the label below is
        // what actually shows the summary, in XSmall font.
        e.Cell.Height = Unit.Pixel(50);
        Literal l = new Literal();
        l.Text = "<br/>";
        e.Cell.Controls.Add(l);
        Label lbl = new Label();
        lbl.Text = e.Cell.Text;
        lbl.Font.Size = FontUnit.XSmall;
        e.Cell.Controls.Add(lbl);
    }
    /// <summary>
    /// Moves the calendar to the month chosen in ddlMonthYear. The value is cut at offset 4, the
    /// same cut the SQL display text uses, and "1-" is prepended to get the first day of that
    /// month.
    /// </summary>
    public void goButton_Click(object sender, EventArgs e)
    {
        string vdate = ddlMonthYear.SelectedValue;
        vdate = "1" + "-" + vdate.Substring(4);
        DateTime dt = Convert.ToDateTime(vdate);
        int vyear = Convert.ToInt32(dt.Year);
        int vmonth = Convert.ToInt32(dt.Month);
        Calendar1.VisibleDate = new DateTime(vyear, vmonth, 1);
        Label1.Text = "<span style='color: black;'>" + ddlExecutive.SelectedItem + "'s Journey Plan for</span><span style='color: skyblue;'> " + Calendar1.VisibleDate.ToString("MMMM") + " " + Calendar1.VisibleDate.ToString("yyyy") + "</span>";
        // Reloads the executive's rows so the cells of the new month show counts.
        fillCalendarDt();

    }
    /// <summary>
    /// In route mode, appends every customer on the route whose id is in hdfid. In other modes,
    /// adds the typed text as one entry.
    /// </summary>
    public void addButton_Click(object sender, EventArgs e)
    {
        string id = string.Empty;
        try
        {
            if (!string.IsNullOrEmpty(txtSearch.Text))
            {
                if (aceCname.ServiceMethod == "GetRouteName")
                {
                    id = hdfid.Value;
                    strSqlQuery = string.Empty;
                    // The replace/ltrim/replace chain strips leading zeros from CustomerId, so
                    // "000120" becomes "120", matching the form used in SelectionChanged.
                    strSqlQuery = "select distinct CustomerId as Id, 'Ret:'+ Party +' - '+ PCustomer.Area +' - ('+ ERPCode +') ['+ replace(ltrim(replace(CustomerId,'0',' ')),' ','0')+'] ' as Name from PCustomer where pcustomer.RouteId = '" + id.Replace("'", "''") + "'";
                    ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Route", strSqlQuery);
                    if (ds.Tables["Route"].Rows.Count > 0)
                    {
                        // AppendDataBoundItems keeps entries already in the list when the route's
                        // customers are bound.
                        lstDist.AppendDataBoundItems = true;
                        lstDist.DataSource = ds;
                        lstDist.DataValueField = "Id";
                        lstDist.DataTextField = "Name";
                        lstDist.DataBind();
                    }
                    txtSearch.Text = "";
                    hdfid.Value = "";
                    txtSearch.Focus();
                }

                else
                {
                    // The typed text is added as is. SaveButton_Click only keeps it if it starts
                    // with "Dist" or "Ret" and has a bracketed id.
                    lstDist.Items.Add(txtSearch.Text);
                    txtSearch.Focus();
                    txtSearch.Text = "";
                }
            }
        }
        catch (OdbcException ex1)
        {
            export.WriteToLog("MonthlyJourneyPlan.aspx.cs :addButton_Click()", ex1.ToString());
        }
    }
    public void removeButton_Click(object sender, EventArgs e)
    {
        // The loop runs backwards so removing an item does not shift the indexes still to be
        // visited.
        for (int i = lstDist.Items.Count - 1; i >= 0; i--)
        {
            if (lstDist.Items[i].Selected)
            {
                lstDist.Items.Remove(lstDist.Items[i]);
            }
        }
    }

    /// <summary>
    /// Clears all modal inputs and the day selection, then closes the modal without saving
    /// anything.
    /// </summary>
    public void CloseButton_Click(object sender, EventArgs e)
    {        
        txtSearch.Text = "";
        hdfid.Value = "";
        lstDist.Items.Clear();
        lstOtherFields.ClearSelection();
        otherFields.Items.Clear();
        ScriptManager.RegisterStartupScript(this, this.GetType(), "Pop", "closeModal();", true);
        Calendar1.SelectedDates.Clear();
    }
    public void CloseButton_Click1(object sender, EventArgs e)
    {
        Calendar1.SelectedDates.Clear();
    }
    /// <summary>
    /// Adds a new field activity to SUBGROUPMASTER and rebinds lstOtherFields so it can be picked
    /// at once.
    /// </summary>
    public void SaveButton_Click1(object sender, EventArgs e)
    {
        int intId = 0;
        string strid = string.Empty;
        string conString = string.Empty;
        // Takes the highest current Id. Ids are stored zero-padded, so for example
        // "000000000000041" converts to 41.
        strSqlQuery = "SELECT TOP(1) ID FROM SubgroupMaster ORDER BY 1 DESC";
        strid = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

        // The next id is the highest plus one, for example 42, which is stored padded as
        // "000000000000042".
        intId = Convert.ToInt32(strid) + 1;
        try
        {
            conString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(conString);

            query = "insert into SubgroupMaster(Id,GroupId,Name,Alias,IsDefault,ERPCode,LASTEDITDATE,InsertedDate)values(?,'FIELDACTIVITY',?,?,'0','','',?)";
            if (conn.State != ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Id", intId.ToString().PadLeft(15, '0'));
            cmd.Parameters.AddWithValue("@Name", txtName.Text);
            cmd.Parameters.AddWithValue("@Alias", txtAlias.Text);
            cmd.Parameters.AddWithValue("@InsertedDate", DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
            cmd.ExecuteNonQuery();
            /* populate the List  Items in Listbox*/
            strSqlQuery = "select distinct Id,Name from SUBGROUPMASTER where groupid='FIELDACTIVITY' order by name";
            DataSet dsSubgroupMaster = new DataSet();
            dsSubgroupMaster = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Pdate", strSqlQuery);
            lstOtherFields.DataSource = dsSubgroupMaster;
            lstOtherFields.DataTextField = "Name";
            lstOtherFields.DataValueField = "Id";
            lstOtherFields.DataBind();
        }
        catch (OdbcException ex1)
        {
            export.WriteToLog("MonthlyJourneyPlan.aspx.cs :SaveButton_Click()", ex1.ToString());
        }
        finally
        {
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// openModal1 is the client-side function that opens the second modal.
    /// </summary>
    public void addNewButton_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this, this.GetType(), "Pop", "openModal1();", true);
    }
    #region addRow
    /// <summary>
    /// Radio index 0 chooses distributor/retailer search; any other index chooses route search.
    /// </summary>
    protected void RadioButtonChanged(object sender, EventArgs e)
    {
        try
        {
            selectedIndex = (sender as RadioButtonList).SelectedIndex;
            VisibleAndHideControl(selectedIndex);
        }
        catch (OdbcException ex1)
        {
            export.WriteToLog("MonthlyJourneyPlan.aspx.cs :RadioButtonChanged()", ex1.ToString());
        }
    }
    /// <summary>
    /// Switches the autocomplete service method, which addButton_Click checks to decide how an
    /// entry is added. hdfid is cleared so an id picked in one mode is not reused in the other.
    /// </summary>
    private void VisibleAndHideControl(int selectedIndex)
    {
        try
        {
            hdfid.Value = "";
            if (selectedIndex == 0)
            {
                aceCname.ServiceMethod = "GetDistAndCustName";
                aceCname.ServicePath = "Customer_history.asmx";
                TextBoxWatermarkExtender1.WatermarkText = "Enter Distributor/Retailer Name";
            }
            else
            {
                aceCname.ServiceMethod = "GetRouteName";
                aceCname.ServicePath = "Customer_history.asmx";
                TextBoxWatermarkExtender1.WatermarkText = "Enter Route Name";
            }
        }
        catch (Exception ex2)
        {
            export.WriteToLog("MonthlyJourneyPlan.aspx.cs page, VisibleAndHideControl() function", ex2.Message);
        }
    }
    #endregion
}
