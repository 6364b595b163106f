/*
 * Lets a user post transaction data into history for chosen distributors, either over a month
 * range (historical mode) or up to a cutoff month (physical mode, for one shared month or a month
 * per distributor). Page_Load fills the area or branch list, the distributor list and the
 * month/year pickers, and sets historical mode as the default. The radio-button handlers switch
 * which pickers are visible. In multiple-cutoff mode, btnLoadCutOffDist fills a grid whose
 * RowDataBound gives each distributor its own month dropdown. btSubmit_Click turns the selections
 * into one call to prPostHistoricalTransData and reads a "1" in its first cell as success. Every
 * method writes its SQL into the shared strQuery field.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ExportDetailsRDLC;
using System.Data.Odbc;

public class HistoricalDataPosting : System.Web.UI.Page
{
    protected Label lblState;
    protected ListBox chkState;
    protected Label lblDistributor;
    protected ListBox chkDistributor;
    protected RadioButtonList rblPosting;
    protected RadioButtonList rblCutOff;
    protected Button btnLoadCutOffDist;
    protected Label lblFromMonthYear;
    protected DropDownList ddlFromMonth;
    protected DropDownList ddlFromYear;
    protected Label lblToMonthYear;
    protected DropDownList ddlToMonth;
    protected DropDownList ddlToYear;
    protected GridView grdHistoricalDataPosting;
    protected Label lblInfo;
    protected Label lblerror;
    protected Label lblMessage;
    protected Button btSubmit;
    protected Button btReset;
    protected HtmlForm form1;
    private OdbcConnection conn;

    /// <summary>
    /// Per-request helpers and scratch state: strQuery is reused by every method, so each one
    /// overwrites it before use, and btSubmit_Click clears it before deciding whether anything is
    /// to be posted.
    /// </summary>
    Export exp = new Export();
    string strQuery = string.Empty;
    GenClass genObj = new GenClass();
    string connectionString = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, including postbacks, because the event handlers that run after
        // Page_Load use it.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // UserId is refreshed from Session on each request and embedded, quote-escaped, in the
        // area-privilege and posting SQL.
        UserId = (string)(Session["UserId"]);
        try
        {
            // Set outside the postback check because messages on later postbacks are built from
            // this label's text.
            lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");          
            if (!this.Page.IsPostBack)
            {
                // Drops the last two characters of the label text so the distributor label can sit
                // inside a sentence; the same trimming is used in the "Please select" messages.
                lblInfo.Text = "Note:Posting will take time as per number of months and " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + ".";
                // Runs before chkState is bound below, so no area or branch is selected yet and
                // the list is filtered only by the user's area privileges.
                LoadDistributor();
                // Historical mode is the default; calling the handler directly with null arguments
                // applies the matching visibility and clears the grid.
                rblPosting.SelectedValue = "2";
                rblPosting_SelectedIndexChanged(null, null);
                lblerror.Text = "";
                lblMessage.Text = "";

                // The 'pdistributorstate' setting gives a sequence number, and its LevelName
                // becomes a column prefix: if Value is X, the query below reads XID as ID and X as
                // NAME from AreaLevelMaster.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string Value = genObj.ReturnScaler(connectionString, strQuery);

                // When no level name is configured, chkState is left unbound and its label
                // unchanged.
                if (Value != "")
                {
                    strQuery = "select Name from settings where id='LinkFilter'";
                    string LinkFilterValue = genObj.ReturnScaler(connectionString, strQuery);

                    // An empty or "STATE" LinkFilter lists area-level values; any other value
                    // lists the distinct branches of pdistributor instead. LoadDistributor makes
                    // the same choice, so the selected IDs match the column it filters on.
                    if (LinkFilterValue == "" || LinkFilterValue == "STATE")
                    {
                        lblState.Text = Value + " : ";

                        strQuery = "select distinct " + Value + "ID as ID," + Value + " as NAME from AreaLevelMaster where " + Value + "ID is not null order by " + Value + "";
                        DataSet State = genObj.FillCombo(connectionString, "State", strQuery);

                        chkState.DataSource = State;
                        chkState.DataTextField = "NAME";
                        chkState.DataValueField = "ID";
                        chkState.DataBind();
                    }
                    else
                    {
                        lblState.Text = "Branch : ";

                        strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                        DataSet Branch = genObj.FillCombo(connectionString, "Branch", strQuery);

                        chkState.DataSource = Branch;
                        chkState.DataTextField = "NAME";
                        chkState.DataValueField = "ID";
                        chkState.DataBind();
                    }
                }

                // Both year pickers share one DataSet of the distinct years in pdate.
                strQuery = "select distinct Year from pdate order by Year";

                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                ddlFromYear.DataSource = ds;
                ddlFromYear.DataTextField = "Year";
                ddlFromYear.DataValueField = "Year";
                ddlFromYear.DataBind();
                // Defaults point at last month, the latest month that can be posted. In January,
                // AddMonths(-1) gives December of the previous year, so year and month stay
                // consistent.
                ddlFromYear.SelectedValue = DateTime.Now.AddMonths(-1).Year.ToString();

                ddlToYear.DataSource = ds;
                ddlToYear.DataTextField = "Year";
                ddlToYear.DataValueField = "Year";
                ddlToYear.DataBind();
                ddlToYear.SelectedValue = DateTime.Now.AddMonths(-1).Year.ToString();

                strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                DataSet fromds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                ddlFromMonth.DataSource = fromds;
                ddlFromMonth.DataTextField = "monthname";
                ddlFromMonth.DataValueField = "month";
                ddlFromMonth.DataBind();
                // Month values are pdate's month numbers, which the submit code converts to int;
                // the displayed text is monthname, which is what goes into the date strings sent
                // to the procedure.
                ddlFromMonth.SelectedValue = DateTime.Now.AddMonths(-1).Month.ToString();

                ddlToMonth.DataSource = fromds;
                ddlToMonth.DataTextField = "monthname";
                ddlToMonth.DataValueField = "month";
                ddlToMonth.DataBind();
                ddlToMonth.SelectedValue = DateTime.Now.AddMonths(-1).Month.ToString();
            }
        }
        catch (OdbcException TReqDt)
        {
            exp.WriteToLog("HistoricalDataPosting.aspx.cs:In Page_Load() Function", TReqDt.ToString());
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can be placed inside a single-quoted SQL literal; null is
    /// returned unchanged.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    #region Distributor Send
    /// <summary>
    /// To load Distributor
    /// </summary>
    private void LoadDistributor()
    {
        // Rebinds chkDistributor from the current area or branch selection. Each entry shows the
        // distributor name, its ERP code and, if one exists, its latest cutoff date.
        try
        {
            string strdistributor = string.Empty;
            string txtValue = string.Empty;

            foreach (ListItem li in chkState.Items)
            {
                if (li.Selected)
                {
                    // Builds a quoted list for an SQL IN clause; for selected values 3 and 7 it
                    // becomes "'3','7',", and the trailing comma is trimmed below.
                    strdistributor = strdistributor + "'" + SqlEscape(li.Value) + "',";
                    txtValue = txtValue + li.Text + ",";
                }
            }

            if (strdistributor.Trim().Length > 0)
            {
                strdistributor = strdistributor.TrimEnd(',');
                txtValue = txtValue.TrimEnd(',');
            }
            // The left join keeps distributors that have no cutoff rows. max(CutOffDate) is shown
            // in CONVERT style 106 with its spaces replaced by hyphens, and the bracket is omitted
            // when there is no cutoff.
            string strDist = "select Pdistributor.distributorid,distributor + ' (' + pdistributor.ERPCode +')' + case when max(CutOffDate) is null then '' else ' (' + cast(isnull(REPLACE(CONVERT(CHAR(11), max(CutOffDate), 106),' ','-'),'') as varchar) + ')' end as distributor" +
                        " from pdistributor " +
                        " left join HistoricalCutOffDate on Pdistributor.DistributorId =  HistoricalCutOffDate.DistributorId ";
            #region Area Wise Privilege
            // With areas or branches selected, the filter column follows the LinkFilter setting,
            // as in Page_Load. Every branch also limits rows to areas whose AreaParentId contains
            // one of the user's mapped UserAreaIds, using a LIKE substring match.
            if (strdistributor.Length > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string LinkFilterValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (LinkFilterValue == "" || LinkFilterValue == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";

                    string Value = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    if (Value != "")
                    {
                        strDist = strDist + " where pdistributor." + Value + "ID in(" + strdistributor + ") and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlEscape(UserId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                    }
                }
                else
                {
                    strDist = strDist + " where pdistributor.BranchID in(" + strdistributor + ") and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlEscape(UserId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                }
            }
            else
            {
                strDist = strDist + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlEscape(UserId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
            }
            #endregion
            // Appends the active-only condition to the WHERE clause built above. The grouping is
            // what lets max(CutOffDate) return one latest cutoff per distributor.
            strDist = strDist + " and IsActive = 1 group by Pdistributor.DistributorId,Distributor,pdistributor.ERPCode order by distributor";

            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strDist);

            chkDistributor.DataSource = ds;
            chkDistributor.DataTextField = "distributor";
            chkDistributor.DataValueField = "distributorId";
            chkDistributor.DataBind();
        }
        catch (OdbcException TReqDt)
        {
            exp.WriteToLog("HistoricalDataPosting.aspx.cs:In LoadDistributor() Function", TReqDt.ToString());
        }
    }
    #endregion

    #region chkState_SelectedIndexChanged
    /// <summary>
    /// To load Distributor by state
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void chkState_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Clears old feedback before the distributor list is rebuilt for the new area selection.
        lblerror.Text = string.Empty;
        lblMessage.Text=string.Empty;
        LoadDistributor();
    }
    #endregion
    #region rblPosting_SelectedIndexChanged
    /// <summary>
    /// To load Posting option (Physical and Historical) of Radio button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void rblPosting_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblerror.Text = string.Empty;
        lblMessage.Text = string.Empty;
        // "1" is physical posting: the cutoff-mode radio list is shown, and its handler then
        // decides which pickers appear.
        if (rblPosting.SelectedValue == "1")
        {
            //Physical
            rblCutOff.Visible = true;
            rblCutOff_SelectedIndexChanged(null, null);
        }
        else if (rblPosting.SelectedValue == "2")
        {
            //Historical
            ddlFromMonth.Visible = true;
            ddlToMonth.Visible = true;  
            ddlFromYear.Visible = true;
            ddlToYear.Visible = true; 

            rblCutOff.Visible = false;

            lblFromMonthYear.Visible = true;
            lblToMonthYear.Visible = true;
            btnLoadCutOffDist.Visible = false;

            // Clearing the grid keeps rows from the multiple-cutoff mode from being read by
            // btSubmit_Click after the mode changes.
            grdHistoricalDataPosting.DataSource = null;
            grdHistoricalDataPosting.DataBind();
        }
    }
    #endregion
    #region Cutoffdate Single / Multiple
    /// <summary>
    /// To load Posting option(Single/Multiple) of Radio button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void rblCutOff_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblerror.Text = string.Empty;
        lblMessage.Text = string.Empty;
        // Single cutoff: only the To month/year is shown, because physical posting runs up to one
        // month shared by every selected distributor.
        if (rblCutOff.SelectedValue == "1")
        {
            //Single
            ddlFromMonth.Visible = false;
            ddlToMonth.Visible = true; 
            ddlFromYear.Visible = false;
            ddlToYear.Visible = true;
            lblFromMonthYear.Visible = false;
            lblToMonthYear.Visible = true;
            btnLoadCutOffDist.Visible = false;

            grdHistoricalDataPosting.DataSource = null;
            grdHistoricalDataPosting.DataBind();
        }
        else if (rblCutOff.SelectedValue == "2")
        {
            //Multiple
            ddlFromMonth.Visible = false;
            ddlToMonth.Visible = false;
            ddlFromYear.Visible = false;
            ddlToYear.Visible = false;
            lblFromMonthYear.Visible = false;
            lblToMonthYear.Visible = false;
            btnLoadCutOffDist.Visible = true;

            grdHistoricalDataPosting.DataSource = null;
            grdHistoricalDataPosting.DataBind();
        }
    }
    #endregion

    #region MultipleCutOftList
    /// <summary>
    /// To load Multiple Cut off Date with Distributor.
    /// </summary>
    private void LoadMultipleCutOffList()
    {
        // Binds the grid with one row per selected distributor and its latest cutoff date;
        // grdHistoricalDataPosting_RowDataBound then fills each row's month list.
        try
        {
            string strdistributor = string.Empty;
            string txtValue = string.Empty;

            foreach (ListItem li in chkDistributor.Items)
            {
                if (li.Selected)
                {
                    strdistributor = strdistributor + "'" + SqlEscape(li.Value) + "',";
                    txtValue = txtValue + li.Text + ",";
                }
            }
            if (strdistributor.Length > 0)
            {
                // Removes the trailing comma, so "'4','9'," becomes "'4','9'" for the IN clause.
                strdistributor = strdistributor.Substring(0, strdistributor.Length - 1);
                    strQuery = "Select Pdistributor.DistributorId,Distributor + ' (' + pdistributor.ERPCode +')' as Distributor,max(CutOffDate) as CutOffDate " +
                                     " from Pdistributor left join HistoricalCutOffDate on Pdistributor.DistributorId =  HistoricalCutOffDate.DistributorId where Pdistributor.DistributorId in(" + strdistributor + ")";

                    strQuery = strQuery + " group by Pdistributor.DistributorId,Distributor,pdistributor.ERPCode order by distributor";

                DataSet dsOrg = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strQuery);

                grdHistoricalDataPosting.DataSource = dsOrg;
                grdHistoricalDataPosting.DataBind();
            }
            else
            {
                // With nothing selected, the grid is left as it was and only the prompt is shown.
                lblerror.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + "";
            }
        }
        catch (OdbcException TReqDt)
        {
            exp.WriteToLog("HistoricalDataPosting.aspx.cs:In LoadMultipleCutOffList() Function", TReqDt.ToString());
        }
    }
    #endregion

    #region Historical Posting
    /// <summary>
    /// To Post data in History Data Tables
    /// </summary>
    protected void btSubmit_Click(object sender, EventArgs e)
    {
        string strdistributor = string.Empty;
        string txtValue = string.Empty;
        string strMonth = string.Empty;
        lblerror.Text = "";
        lblMessage.Text = "";
        foreach (ListItem li in chkDistributor.Items)
        {
            if (li.Selected)
            {
                // Distributor IDs are converted to int and sent unquoted, and the trailing comma
                // is kept; for IDs 4 and 9 the procedure receives "4,9,". A value that is not
                // numeric throws FormatException here.
                strdistributor = strdistributor + Convert.ToInt32(li.Value) + ",";

                txtValue = txtValue + li.Text + ",";
            }
        }


        if (strdistributor.Length > 0)
        {
            strQuery = string.Empty;
            lblerror.Text = "";
            if (rblPosting.SelectedValue == "1")
            {
                //Physical Posting-Check
                if (rblCutOff.SelectedValue == "1")
                {
                    //Physical Posting-Single Distributor
                    DateTime dtInputDate=new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    // iTemp is the last day of the chosen month, giving the end of the range; for
                    // a February in a leap year it is 29.
                    DateTime dtSelectedDate = new DateTime(Convert.ToInt32(ddlToYear.SelectedValue), Convert.ToInt32(ddlToMonth.SelectedValue), 1);
                    int iTemp = System.DateTime.DaysInMonth(Convert.ToInt32(ddlToYear.SelectedValue), Convert.ToInt32(ddlToMonth.SelectedValue));
                    // Rejects the current month and later ones by comparing first-of-month dates;
                    // only completed months can be posted.
                    if (dtSelectedDate >= dtInputDate)
                    {
                        lblerror.Text = "Selected month-year is greater than Current month.Note:Historical Data will be posted till last month.";
                    }
                    else
                    {
                        // With quoted_identifier off, SQL Server reads double-quoted text as a
                        // string literal, which is how the comma list is passed. The third
                        // argument '1' marks physical posting, and the range runs from
                        // "01-<monthname>-<year>" to "<last day>-<monthname>-<year>".
                        strQuery = "set quoted_identifier off exec prPostHistoricalTransData '" + SqlEscape(UserId) + "',\"" + strdistributor + "\",'1','01-" + ddlToMonth.SelectedItem.Text + "-" + ddlToYear.SelectedItem.Text + "','" + iTemp.ToString() + "-" + ddlToMonth.SelectedItem.Text + "-" + ddlToYear.SelectedItem.Text + "',''";
                    }
                }
                else if (rblCutOff.SelectedValue == "2")
                {
                    //Physical Posting-Multiple Distributor
                    strdistributor = "";
                    strMonth = "";

                    // Reads the grid built by LoadMultipleCutOffList. Rows whose month dropdown
                    // has no selected value are skipped, so the distributor and month lists stay
                    // aligned position by position.
                    foreach (GridViewRow gr in grdHistoricalDataPosting.Rows)
                    {
                        Label lblDistributorId = (Label)gr.FindControl("lblDistributorId");
                        DropDownList ddlMonths = (DropDownList)gr.FindControl("ddlMonths");

                        if (ddlMonths.SelectedValue != "")
                        {
                            strdistributor = strdistributor + Convert.ToInt32(lblDistributorId.Text) + ",";
                            strMonth = strMonth + ddlMonths.SelectedValue + ",";
                        }
                    }

                    if (strdistributor.Length > 0)
                    {
                        // Start and end dates are left empty; the per-distributor "MonthName-Year"
                        // values go in the last argument, in the same order as the IDs.
                        strQuery = "set quoted_identifier off exec prPostHistoricalTransData '" + SqlEscape(UserId) + "',\"" + strdistributor + "\",'1','','',\"" + strMonth + "\"";
                    }
                }
            }
            else if (rblPosting.SelectedValue == "2")
            {
                //Historical Posting
                //Startdate and enddate
                DateTime from = new DateTime(Convert.ToInt32(ddlFromYear.SelectedValue), Convert.ToInt32(ddlFromMonth.SelectedValue), 1);
                DateTime to = new DateTime(Convert.ToInt32(ddlToYear.SelectedValue), Convert.ToInt32(ddlToMonth.SelectedValue), 1);

                //Input Date Check
                DateTime dtInputDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                DateTime dtSelectedDate = new DateTime(Convert.ToInt32(ddlToYear.SelectedValue), Convert.ToInt32(ddlToMonth.SelectedValue), 1);

                int iTemp = System.DateTime.DaysInMonth(Convert.ToInt32(ddlToYear.SelectedValue), Convert.ToInt32(ddlToMonth.SelectedValue));

                // Only the To month is checked against the current month; the From month cannot be
                // later, since from <= to is required first.
                if (from <= to)
                {
                    if (dtSelectedDate >= dtInputDate)
                    {
                        lblerror.Text = "Selected month-year is greater than Current month.Note:Historical Data will be posted till last month.";
                    }
                    else
                    {
                        // '0' marks historical posting. The range starts on the 1st of the From
                        // month and ends on the last day of the To month.
                        strQuery = "set quoted_identifier off exec prPostHistoricalTransData '" + SqlEscape(UserId) + "',\"" + strdistributor + "\",'0','01-" + ddlFromMonth.SelectedItem.Text + "-" + ddlFromYear.SelectedItem.Text + "','" + iTemp.ToString() + "-" + ddlToMonth.SelectedItem.Text + "-" + ddlToYear.SelectedItem.Text + "',''";
                    }
                }
                else
                {
                    lblerror.Text = "To Month year must be greater than from month year.";
                }
            }

            // strQuery stays empty when validation failed or no grid row had a month selected.
            if (strQuery.Length > 0)
            {
                DataSet Ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (Ds.Tables[0].Rows.Count > 0)
                {
                    // The procedure reports success as "1" in the first column of its first row;
                    // anything else, or an empty result, is shown as an error.
                    if (Ds.Tables[0].Rows[0][0].ToString() == "1")
                    {
                        lblerror.Text = "";
                        lblMessage.Text = "Posting of data is successful.";
                        // Rebinding refreshes the cutoff dates shown beside each distributor after
                        // a successful post.
                        LoadDistributor();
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
                // Keeps a validation message already set above instead of replacing it with the
                // generic one.
                if (lblerror.Text == "")
                {
                    lblerror.Text = "No data to post.";
                }
            }
        }
        else
        {
            lblerror.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + "";
        }
    }
    #endregion

    #region Historical Reset
    protected void btReset_Click(object sender, EventArgs e)
    {       
        // Clears the area selection before reloading, so the distributor list falls back to
        // privilege-only filtering, and the page returns to historical mode as on first load.
        chkState.ClearSelection();
        LoadDistributor();
        rblPosting.SelectedValue = "2";
        rblPosting_SelectedIndexChanged(null, null);
        lblerror.Text = "";
        lblMessage.Text = "";
    }
    #endregion

    /// <summary>
    /// Assigned from Session in Page_Load; the default empty string applies only until then.
    /// </summary>
    private string UserId = string.Empty;

    /// <summary>
    /// Fills each grid row's month dropdown with the months that can still be posted for that
    /// distributor. Dropdown values are "MonthName-Year" strings, which btSubmit_Click passes to
    /// the procedure unchanged.
    /// </summary>
    protected void grdHistoricalDataPosting_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string mindate = string.Empty;
        string CurrentMonth = string.Empty;
        // Last month as "MonthName-Year", used as the default selection. It is queried on every
        // RowDataBound call, header and footer rows included.
        CurrentMonth = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct MonthName +'-' + cast(Year as varchar) as CurrentMonthYear from pdate where month=month(DATEADD(month, -1, GETDATE())) and year = year(DATEADD(month, -1, GETDATE()))");

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Label lblDistributorId = (Label)e.Row.FindControl("lblDistributorId");
            Label lblCutOffDate = (Label)e.Row.FindControl("lblCutOffDate");
            DropDownList ddlMonths = (DropDownList)e.Row.FindControl("ddlMonths");
            // These row-level labels hide the page's own lblMessage and lblerror, so the messages
            // below appear inside the grid row.
            Label lblMessage = (Label)e.Row.FindControl("lblMessage");
            Label lblError = (Label)e.Row.FindControl("lblError");


            // No cutoff yet: the earliest possible month comes from the distributor's oldest sales
            // or purchase voucher date. The day after that date is formatted dd-Mon-yyyy.
            if (lblCutOffDate.Text.Trim() == "")
            {
                strQuery = "select REPLACE(CONVERT(CHAR(11), dateadd(day,1,min(a.mindate)), 106),' ','-') from (select min(voucherdate) as mindate from sales where distributorid='" + SqlEscape(lblDistributorId.Text) + "' union select min(voucherdate) as mindate from purchases where distributorid='" + SqlEscape(lblDistributorId.Text) + "') as a ";

                mindate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (mindate.Trim() != "")
                {

                    // Lists pdate months from that date up to one month before now, ordered by
                    // MonthYear.
                    strQuery = "select distinct MonthName +'-' + cast(Year as varchar) as CurrentMonthYear,MonthYear from pdate where date >='" + SqlEscape(mindate) + "' and date < DATEADD(month, -1, GETDATE()) order by MonthYear";
                    DataSet dsOrg = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    ddlMonths.DataSource = dsOrg;
                    ddlMonths.DataTextField = "CurrentMonthYear";
                    ddlMonths.DataValueField = "CurrentMonthYear";
                    ddlMonths.DataBind();
                    // Preselects last month only if it is in the list; otherwise the dropdown
                    // keeps its first item.
                    if (ddlMonths.Items.FindByValue(CurrentMonth) != null)
                        ddlMonths.SelectedValue = CurrentMonth;

                    // Convert.ToDateTime parses the dd-Mon-yyyy string returned above before it is
                    // reformatted for display.
                    lblMessage.Text = "Transaction minimum date is " + Convert.ToDateTime(mindate).ToString("dd/MMM/yyyy") + ".";
                }
                else
                {
                    lblError.Text = "Data not available in transaction table.";
                }
            }
            else
            {
                // With a cutoff, offers months after the cutoff month and before the current
                // month. The comparison is by year and month together.
                strQuery = "select distinct MonthName +'-' + cast(Year as varchar) as CurrentMonthYear,MonthYear from pdate where date >='" + SqlEscape(lblCutOffDate.Text.Trim()) + "' and date < getdate() and (Year * 12 + month) < (year(getdate()) * 12 + month(getdate())) and (Year * 12 + month) > (year('" + SqlEscape(lblCutOffDate.Text.Trim()) + "') * 12 + month('" + SqlEscape(lblCutOffDate.Text.Trim()) + "')) order by MonthYear";
                DataSet dsOrg = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // When no month is newer than the cutoff, ddlMonths is not rebound. btSubmit_Click
                // then skips the row if its selected value is empty.
                if (dsOrg.Tables[0].Rows.Count > 0)
                {
                    ddlMonths.DataSource = dsOrg;
                    ddlMonths.DataTextField = "CurrentMonthYear";
                    ddlMonths.DataValueField = "CurrentMonthYear";
                    ddlMonths.DataBind();
                }

                // The cutoff label text, bound from max(CutOffDate), is parsed and shown as the
                // date up to which data has already been posted.
                lblMessage.Text = "Data is posted till " + System.Convert.ToDateTime(lblCutOffDate.Text.Trim()).ToString("dd/MMM/yyyy") + ".";
            }
        }
    }

    protected void btnLoadCutOffDist_Click(object sender, EventArgs e)
    {
        lblerror.Text = string.Empty;
        lblMessage.Text = string.Empty;
        // Acts only in physical posting with multiple cutoffs, the one mode in which the
        // per-distributor grid is used.
        if (rblPosting.SelectedValue == "1" && rblCutOff.SelectedValue == "2")
        {
            lblerror.Text = "";
            LoadMultipleCutOffList();    
        }
        
    }
}
