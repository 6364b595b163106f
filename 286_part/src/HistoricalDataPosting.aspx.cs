/*
 * Lets a user pick distributors, optionally narrowed by state or branch, and run the stored
 * procedure prPostHistoricalTransData for a month range or for per-distributor cut-off months.
 * Page_Load binds the state/branch, distributor, year and month lists on the first request and
 * starts in posting mode "2". The radio-button handlers only toggle which date controls and grid
 * show. In cut-off mode "2", btnLoadCutOffDist_Click fills the grid through
 * LoadMultipleCutOffList, and RowDataBound builds each row's month list. btSubmit_Click builds the
 * procedure call from the drop-downs or the grid rows, runs it and reads the first returned cell
 * as the outcome; the methods share strQuery as scratch SQL text.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
public partial class HistoricalDataPosting : System.Web.UI.Page
{
    #region Global Variable
    Export exp = new Export();
    GenClass genObj = new GenClass();
    /// <summary>
    /// Scratch SQL text shared by every method, each of which overwrites it; btSubmit_Click clears
    /// it before choosing a mode and then treats an empty value as "nothing to run".
    /// </summary>
    string strQuery = string.Empty;
    string connectionString = "";
    /// <summary>
    /// Filled in Page_Load with single quotes doubled, so it can be placed inside quoted SQL
    /// literals.
    /// </summary>
    string UserId = string.Empty;
    #endregion

    #region Page Load
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, so the event handlers that fire later in the
        // page life cycle see these values.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        UserId = Convert.ToString(Session["UserId"]).Replace("'", "''");
        try
        {
                // Messages elsewhere drop the last two characters of this label, so the text must
                // be at least two characters long or Substring throws.
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                if (!this.Page.IsPostBack)
                {
                    lblInfo.Text = "Note:Posting will take time as per number of months and "
                       + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + ".";
                    // chkState is only bound further down, so this first load gets no state filter
                    // and is limited just by the user's area mapping.
                    LoadDistributor();
                    rblPosting.SelectedValue = "2";
                    // The handler is called directly with null arguments to apply the month-range
                    // layout; it never reads sender or e.
                    rblPosting_SelectedIndexChanged(null, null);
                    lblerror.Text = "";
                    lblMessage.Text = "";

                    //########### To bind Distributor State ComboBox #####################
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    // The returned level name is used as a column prefix: a value L makes the
                    // query below read columns LID and L from AreaLevelMaster.
                    string Temp = genObj.ReturnScaler(connectionString, strQuery);
                    if (Temp != "")
                    {
                        strQuery = "select Name from settings where id='LinkFilter'";
                        string Temp1 = genObj.ReturnScaler(connectionString, strQuery);
                        // An empty LinkFilter, or STATE, filters by area level; any other value
                        // switches the list to branches. LoadDistributor repeats this same test so
                        // the column it filters on matches this list.
                        if (Temp1 == "" || Temp1 == "STATE")
                        {
                            lblState.Text = Temp + " : ";
                            strQuery = "select distinct " + Temp + "ID as ID," + Temp + " as NAME from AreaLevelMaster where " + Temp + "ID is not null order by " + Temp;
                            DataSet dsTemp1 = genObj.FillCombo(connectionString, "State", strQuery);
                            chkState.DataSource = dsTemp1;
                            chkState.DataTextField = "NAME"; chkState.DataValueField = "ID"; chkState.DataBind();
                        }
                        else
                        {
                            lblState.Text = "Branch : ";
                            strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                            DataSet dsTemp1 = genObj.FillCombo(connectionString, "Branch", strQuery);
                            chkState.DataSource = dsTemp1; 
                            chkState.DataTextField = "NAME"; chkState.DataValueField = "ID"; chkState.DataBind();
                        }
                    }
                    //########### To bind Distributor State ComboBox #####################

                    strQuery = "select distinct Year from pdate order by Year";
                    // One DataSet feeds both year lists, so the From and To choices are always the
                    // same set of years.
                    DataSet dsYear = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlFromYear.DataSource = dsYear;
                    ddlFromYear.DataTextField = "Year";
                    ddlFromYear.DataValueField = "Year";
                    ddlFromYear.DataBind();
                    // AddMonths(-1) preselects last month, so in January the previous year and
                    // month 12 are chosen. That value must exist in pdate, because setting
                    // SelectedValue to a value not in the list throws.
                    ddlFromYear.SelectedValue = DateTime.Now.AddMonths(-1).Year.ToString();
                    ddlToYear.DataSource = dsYear;
                    ddlToYear.DataTextField = "Year";
                    ddlToYear.DataValueField = "Year";
                    ddlToYear.DataBind();
                    ddlToYear.SelectedValue = DateTime.Now.AddMonths(-1).Year.ToString();
                    strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                    DataSet dsMonth = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlFromMonth.DataSource = dsMonth;
                    ddlFromMonth.DataTextField = "monthname";
                    ddlFromMonth.DataValueField = "month";
                    ddlFromMonth.DataBind();
                    // Month.ToString() has no leading zero (for example "3"), so it only matches
                    // if the month column is bound in that same form.
                    ddlFromMonth.SelectedValue = DateTime.Now.AddMonths(-1).Month.ToString();
                    ddlToMonth.DataSource = dsMonth;
                    ddlToMonth.DataTextField = "monthname";
                    ddlToMonth.DataValueField = "month";
                    ddlToMonth.DataBind();
                    ddlToMonth.SelectedValue = DateTime.Now.AddMonths(-1).Month.ToString();
                }
            }
            catch (System.Data.Odbc.OdbcException ex)
            {
                  // Only ODBC exceptions are logged here; any other exception leaves the method.
                  exp.WriteToLog("HistoricalDataPosting.aspx.cs:In Page_Load() Function", ex.ToString());
                  
           }
    }
    #endregion

    #region Load Distributor by Area
    /// <summary>
    /// Rebinds chkDistributor with active distributors in the user's mapped areas, narrowed to any
    /// checked state/branch items. Each entry shows the name, the ERPCode and, when present, the
    /// latest cut-off date.
    /// </summary>
    private void LoadDistributor()
    {
        string strQry = string.Empty;
        string StateValue = string.Empty; string StateName = string.Empty;
        try
        {
            foreach (ListItem lst in chkState.Items)
            {
                if (lst.Selected)
                {
                    // Builds a quoted list such as 'A','B', with a trailing comma that is trimmed
                    // below only when something was selected.
                    StateValue = StateValue + "'" + lst.Value.Replace("'", "''") + "',";
                    StateName = StateName + lst.Text + ",";
                }
            }

            if (StateValue.Trim().Length > 0)
            {
                StateValue = StateValue.TrimEnd(',');
                StateName = StateName.TrimEnd(',');
            }
            // The left join keeps distributors with no cut-off rows, which get no date suffix.
            // CONVERT style 106 gives day, month abbreviation and year, and REPLACE turns its
            // spaces into hyphens.
            strQry = "select Pdistributor.distributorid,distributor + ' (' + pdistributor.ERPCode +')' + case when max(CutOffDate) is null then '' else ' (' + cast(isnull(REPLACE(CONVERT(CHAR(11), max(CutOffDate), 106),' ','-'),'') as varchar) + ')' end as distributor from pdistributor  left join HistoricalCutOffDate on Pdistributor.DistributorId =  HistoricalCutOffDate.DistributorId "; 
            if (StateValue.Length > 0)
            {
                string Temp, Temp1;
                strQuery = "select Name from settings where id='LinkFilter'";
                Temp = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (Temp == "" || Temp == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    Temp1 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (Temp1 != "")
                    {
                        // An area qualifies when its AreaParentId text contains any of the user's
                        // UserAreaId values as a substring, because of the LIKE '%…%' match.
                        strQry += " where pdistributor."+Temp1+ "ID in(" + StateValue + ") and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + UserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                    }
                }
                else
                {
                    strQry += " where pdistributor.BranchID in(" + StateValue + ") and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + UserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                }
            }
            else
            {
                strQry += " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + UserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
            }
            // Grouping is needed because max(CutOffDate) folds several cut-off rows into one line
            // per distributor.
            strQry += " and IsActive = 1 group by Pdistributor.DistributorId,Distributor,pdistributor.ERPCode order by distributor";
            DataSet dsTemp1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strQry);
            chkDistributor.DataSource = dsTemp1; chkDistributor.DataTextField = "distributor"; chkDistributor.DataValueField = "distributorId"; chkDistributor.DataBind();
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("HistoricalDataPosting.aspx.cs:In LoadDistributor() Function", ex.ToString());
        }
    }
    #endregion

    #region Index Changed
    /// <summary>
    /// Rebinding replaces every distributor item, so ticks made earlier in that list are lost.
    /// </summary>
    protected void chkState_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblerror.Text = string.Empty;
        lblMessage.Text = string.Empty;
        LoadDistributor();
    }
    /// <summary>
    /// Value "1" shows the cut-off choice and leaves the layout to rblCutOff's handler. Value "2"
    /// shows both From and To pickers, hides the load button and empties the grid. Any other value
    /// leaves visibility as it was.
    /// </summary>
    protected void rblPosting_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblerror.Text = string.Empty;
        lblMessage.Text = string.Empty;
        if (rblPosting.SelectedValue == "1")
        {
            rblCutOff.Visible = true;
            rblCutOff_SelectedIndexChanged(null, null);
        }
        else if (rblPosting.SelectedValue == "2")
        {
            ddlFromMonth.Visible = true; ddlToMonth.Visible = true; ddlFromYear.Visible = true; ddlToYear.Visible = true;
            rblCutOff.Visible = false; lblFromMonthYear.Visible = true; lblToMonthYear.Visible = true;
            btnLoadCutOffDist.Visible = false;
            grdHistoricalDataPosting.DataSource = null;
            grdHistoricalDataPosting.DataBind();
        }
    }
    /// <summary>
    /// Value "1" shows only the To month and year. Value "2" hides every picker and shows the load
    /// button. Both empty the grid, so rows from an earlier load cannot be submitted.
    /// </summary>
    protected void rblCutOff_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblerror.Text = string.Empty;
        lblMessage.Text = string.Empty;
        if (rblCutOff.SelectedValue == "1")
        {
            ddlFromMonth.Visible = false; ddlToMonth.Visible = true; ddlFromYear.Visible = false; ddlToYear.Visible = true;
            lblFromMonthYear.Visible = false; lblToMonthYear.Visible = true;
            btnLoadCutOffDist.Visible = false;
            grdHistoricalDataPosting.DataSource = null;
            grdHistoricalDataPosting.DataBind();
        }
        else if (rblCutOff.SelectedValue == "2")
        {
            ddlFromMonth.Visible = false; ddlToMonth.Visible = false; ddlFromYear.Visible = false; ddlToYear.Visible = false;
            lblFromMonthYear.Visible = false; lblToMonthYear.Visible = false;
            btnLoadCutOffDist.Visible = true;
            grdHistoricalDataPosting.DataSource = null;
            grdHistoricalDataPosting.DataBind();
        }
    }
    #endregion

    #region Load Multiple Distributor
    /// <summary>
    /// Binds the grid to the checked distributors, each with its latest cut-off date. Binding
    /// raises RowDataBound once per row, and that handler builds each row's month list.
    /// </summary>
    private void LoadMultipleCutOffList()
    {
        try
        {
            string Query = string.Empty;
            string DistName = string.Empty;
            foreach (ListItem lst in this.chkDistributor.Items)
            {
                if (lst.Selected)
                {
                    Query = Query + "'" + lst.Value.Replace("'", "''") + "',";
                    DistName = DistName + lst.Text + ",";
                }
            }
            if (Query.Length > 0)
            {
                // Drops the trailing comma, turning 'A','B', into 'A','B'.
                Query = Query.Substring(0, Query.Length - 1);

                strQuery = "Select Pdistributor.DistributorId,Distributor + ' (' + pdistributor.ERPCode +')' as Distributor,max(CutOffDate) as CutOffDate" +
                            "  from Pdistributor left join HistoricalCutOffDate on Pdistributor.DistributorId =  HistoricalCutOffDate.DistributorId where Pdistributor.DistributorId in(" + Query + ")";

                strQuery += " group by Pdistributor.DistributorId,Distributor,pdistributor.ERPCode order by distributor";
                DataSet dsTemp1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strQuery);
                grdHistoricalDataPosting.DataSource = dsTemp1;
                grdHistoricalDataPosting.DataBind();
            }
            else
            {
                lblerror.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
            }
        }
        catch (System.Data.Odbc.OdbcException ex)
        {
            exp.WriteToLog("HistoricalDataPosting.aspx.cs:In LoadMultipleCutOffList() Function", ex.ToString());
        }
    }
    #endregion

    #region Button Click
    /// <summary>
    /// Collects the checked distributors and builds the procedure call for the active mode.
    /// Validation failures leave strQuery empty and set lblerror instead. The result is judged by
    /// the first cell of the first returned table.
    /// </summary>
    protected void btSubmit_Click(object sender, EventArgs e)
    {
        string DistId = string.Empty; string DistName = string.Empty; string cutOffDates = string.Empty;
        lblerror.Text = ""; lblMessage.Text = "";
         
        foreach (ListItem lst in chkDistributor.Items)
        {
            if (lst.Selected)
            {
                // Convert.ToInt32 throws on a non-numeric value; the ids go in unquoted, with a
                // trailing comma kept, for example "12,15,".
                DistId = DistId + Convert.ToInt32(lst.Value) + ",";
                DistName = DistName + lst.Text + ",";
            }
        }
        if (DistId.Length > 0)
        {
            strQuery = string.Empty;
            lblerror.Text = "";
            if (rblPosting.SelectedValue == "1")
            {
                if (rblCutOff.SelectedValue == "1")
                {
                    // Both dates are pinned to day 1, so the comparison works on whole months.
                    DateTime CurDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 01);
                    DateTime ToDate = new DateTime(Convert.ToInt32(ddlToYear.SelectedValue), Convert.ToInt32(ddlToMonth.SelectedValue), 01);
                    int LastDay = DateTime.DaysInMonth(Convert.ToInt32(ddlToYear.SelectedValue), Convert.ToInt32(ddlToMonth.SelectedValue));
                    // Rejects the current or a later month: if it is now March, choosing March
                    // fails while February is accepted.
                    if (ToDate >= CurDate)
                    {
                        lblerror.Text = "Selected month-year is greater than Current month.Note:Historical Data will be posted till last month.";
                    }
                    else
                    {
                        // With quoted_identifier off, double-quoted text is a string literal,
                        // which lets the id list be passed in double quotes. Dates use the month
                        // name from SelectedItem.Text, and LastDay comes from DaysInMonth:
                        // February gives 28, or 29 in a leap year.
                        strQuery = "set quoted_identifier off exec prPostHistoricalTransData '" + UserId + "',\"" + DistId + "\",'1','01-" + ddlToMonth.SelectedItem.Text + "-" + ddlToYear.SelectedItem.Text + "','" + LastDay + "-" + ddlToMonth.SelectedItem.Text + "-" + ddlToYear.SelectedItem.Text + "',''";
                    }
                }
                else if (rblCutOff.SelectedValue == "2")
                {
                    // In per-row mode the checkbox list only controls entry into this branch; the
                    // ids are rebuilt from the grid rows.
                    DistId = string.Empty;
                    cutOffDates = string.Empty;

                    foreach (GridViewRow dgi in grdHistoricalDataPosting.Rows)
                    {
                        Label lbl = (Label)dgi.FindControl("lblDistributorId");
                        DropDownList ddlMonths = (DropDownList)dgi.FindControl("ddlMonths");

                        // Rows with no month selected are skipped, so DistId and cutOffDates stay
                        // aligned by position.
                        if (ddlMonths.SelectedValue != "")
                        {
                            DistId = DistId + Convert.ToInt32(lbl.Text) + ",";
                            // Double quotes are doubled because the list sits inside a
                            // double-quoted literal.
                            cutOffDates = cutOffDates + ddlMonths.SelectedValue.Replace("\"", "\"\"") + ",";
                        }
                    }

                    if (DistId.Length > 0)
                    {
                        // The from and to arguments are empty here; the months travel in the last
                        // argument, in the same order as the ids.
                        strQuery = "set quoted_identifier off exec prPostHistoricalTransData '" + UserId + "',\"" + DistId + "\",'1','','',\"" + cutOffDates + "\"";
                    }
                }
            }
            else if (rblPosting.SelectedValue == "2")
            {
                DateTime FromDate = new DateTime(Convert.ToInt32(ddlFromYear.SelectedValue), Convert.ToInt32(ddlFromMonth.SelectedValue), 01);
                DateTime ToDate = new DateTime(Convert.ToInt32(ddlToYear.SelectedValue), Convert.ToInt32(ddlToMonth.SelectedValue), 01);

                DateTime CurDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 01);
                DateTime CurrentToDate = new DateTime(Convert.ToInt32(ddlToYear.SelectedValue), Convert.ToInt32(ddlToMonth.SelectedValue), 01);

                int LastDay = DateTime.DaysInMonth(Convert.ToInt32(ddlToYear.SelectedValue), Convert.ToInt32(ddlToMonth.SelectedValue));
                // Fails when the From month comes after the To month, for example From in May and
                // To in April of the same year.
                if (FromDate <= ToDate)
                {
                    if (CurrentToDate >= CurDate)
                    {
                        lblerror.Text = "Selected month-year is greater than Current month.Note:Historical Data will be posted till last month.";
                    }
                    else
                    {
                        // The range starts on day 1 of the From month and ends on the last day of
                        // the To month.
                        strQuery = "set quoted_identifier off exec prPostHistoricalTransData '" + UserId + "',\"" + DistId + "\",'0','01-" + ddlFromMonth.SelectedItem.Text + "-" + ddlFromYear.SelectedItem.Text + "','" + LastDay + "-" + ddlToMonth.SelectedItem.Text + "-" + ddlToYear.SelectedItem.Text + "',''";
                    }
                }
                else
                {
                    lblerror.Text = "To Month year must be greater than from month year.";
                }
            }
            // An empty query means a validation branch failed or no grid row had a month; an error
            // text that is already set is kept, and only otherwise does "No data to post." appear.
            if (strQuery.Length > 0)
            {
                DataSet result = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (result.Tables[0].Rows.Count > 0)
                {
                    // A first cell of "1" means success; any other value, or no rows at all, is
                    // reported as an error.
                    if (result.Tables[0].Rows[0][0].ToString() == "1")
                    {
                        lblerror.Text = "";
                        // On success the distributor list is rebound below, so its appended
                        // cut-off dates show the new posting.
                        lblMessage.Text = "Posting of data is successful.";

                        //------------------------------------------------
                        LoadDistributor();
                        //------------------------------------------------
                    }
                    else
                    {
                        lblerror.Text = "Error while Posting data.";
                        lblMessage.Text = "";
                    }
                }
                else
                {
                    lblerror.Text = "Error while Posting data.";
                    lblMessage.Text = "";
                }
            }
            else
            {
                if (lblerror.Text == "")
                {
                    lblerror.Text = "No data to post.";
                }
            }
        }
        else
        {
            lblerror.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
        }
    }
    /// <summary>
    /// Clearing the state selection first makes LoadDistributor rebuild the unfiltered list; the
    /// page then returns to the month-range layout.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        chkState.ClearSelection();
        LoadDistributor();
        rblPosting.SelectedValue = "2";
        rblPosting_SelectedIndexChanged(null, null);
        lblerror.Text = "";
        lblMessage.Text = "";
    }

    #endregion

    #region Grid Events
    /// <summary>
    /// Fills each data row's month list from pdate. A row with no cut-off date starts the day after
    /// its earliest sales or purchase voucher and ends before one month ago. A row with a cut-off
    /// date lists the months after the cut-off month and before the current month.
    /// </summary>
    protected void grdHistoricalDataPosting_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string StrMonth = string.Empty; DataSet dsTemp2;
        String strMonth = string.Empty;
        // Runs for every row, header and footer included, before the row-type check. It yields
        // last month as "MonthName-Year", the same format as the list items, so it can be
        // preselected.
        strMonth = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct MonthName +'-' + cast(Year as varchar) as CurrentMonthYear from pdate where month=month(DATEADD(month, -1, GETDATE())) and year = year(DATEADD(month, -1, GETDATE()))");

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Label lblDistributorId = ((Label)e.Row.FindControl("lblDistributorId"));
            Label lblCutOffdate = ((Label)e.Row.FindControl("lblCutOffDate"));
            DropDownList ddlMonths = ((DropDownList)e.Row.FindControl("ddlMonths"));
            Label lblMess = ((Label)e.Row.FindControl("lblMessage"));
            Label errorLabel = ((Label)e.Row.FindControl("lblError"));
            if (lblCutOffdate.Text.Trim() == "")
            {
                // Takes the earlier of the first sales and first purchase voucher dates and adds
                // one day. When neither table has rows, the check below expects an empty string.
                strQuery = "select REPLACE(CONVERT(CHAR(11), dateadd(day,1,min(a.mindate)), 106),' ','-') from (select min(voucherdate) as mindate from sales where distributorid='" + lblDistributorId.Text + "' union select min(voucherdate) as mindate from purchases where distributorid='" + lblDistributorId.Text + "') as a ";
                StrMonth = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (StrMonth.Trim() != "")
                {
                    // The upper bound DATEADD(month, -1, GETDATE()) keeps the current month out of
                    // the list.
                    strQuery = "select distinct MonthName +'-' + cast(Year as varchar) as CurrentMonthYear,MonthYear from pdate where date >='" + StrMonth + "' and date < DATEADD(month, -1, GETDATE()) order by MonthYear";
                    dsTemp2 = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    ddlMonths.DataSource = dsTemp2;
                    ddlMonths.DataTextField = "CurrentMonthYear"; ddlMonths.DataValueField = "CurrentMonthYear"; ddlMonths.DataBind();
                    if (ddlMonths.Items.FindByValue(strMonth) != null) ddlMonths.SelectedValue = strMonth;
                    // Convert.ToDateTime parses the hyphenated day-month-year text under the
                    // current culture.
                    lblMess.Text = "Transaction minimum date is " + Convert.ToDateTime(StrMonth).ToString("dd/MMM/yyyy") + ".";
                }
                else
                {
                    errorLabel.Text = "Data not available in transaction table.";
                }
            }
            else
            {
                // Year * 12 + month turns each month into one number so comparisons cross year
                // ends. A cut-off in December of year Y gives Y*12+12, and the following January
                // gives Y*12+13, so that January is listed.
                strQuery = "select distinct MonthName +'-' + cast(Year as varchar) as CurrentMonthYear,MonthYear from pdate where date >='" + lblCutOffdate.Text.Trim() + "' and date < getdate() and (Year * 12 + month) < (year(getdate()) * 12 + month(getdate())) and (Year * 12 + month) > (year('" + lblCutOffdate.Text.Trim() + "') * 12 + month('" + lblCutOffdate.Text.Trim() + "')) order by MonthYear";
                dsTemp2 = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // When no month lies after the cut-off, the list is left unbound and
                // btSubmit_Click skips the row because nothing is selected.
                if (dsTemp2.Tables[0].Rows.Count > 0)
                {
                    ddlMonths.DataSource = dsTemp2;
                    ddlMonths.DataTextField = "CurrentMonthYear"; ddlMonths.DataValueField = "CurrentMonthYear"; ddlMonths.DataBind();
                }
                lblMess.Text = "Data is posted till " + Convert.ToDateTime(lblCutOffdate.Text.Trim()).ToString("dd/MMM/yyyy") + ".";
            }
        }
    }
    #endregion

    /// <summary>
    /// Acts only in posting mode "1" with cut-off "2", the only combination in which this button is
    /// made visible.
    /// </summary>
    protected void btnLoadCutOffDist_Click(object sender, EventArgs e)
    {
        lblerror.Text = string.Empty;
        lblMessage.Text = string.Empty;
        if (rblPosting.SelectedValue == "1" && rblCutOff.SelectedValue == "2")
        {
            lblerror.Text = "";
            LoadMultipleCutOffList();
        }
    }
}
