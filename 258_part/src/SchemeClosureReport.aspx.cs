/*
 * Builds a scheme closure report page. The user sets a date range, regions, states, schemes, a
 * distributor, a division and an active flag, and a stored procedure returns the report. The
 * result is shown in a paged DataGrid and can be exported to Excel. The filter lists cascade:
 * region changes rebuild the state and distributor lists, state changes rebuild distributors, and
 * date, division or active changes rebuild the scheme list. Go stores the result DataSet in
 * Session["ReportData"], so paging and export reuse it without running the procedure again.
 * Columns named "Group_Sub" are split into a group header row and a sub-header row, in the grid,
 * the HTML export and the interop workbook alike.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using System.Drawing;
using System.Text;
using Smile;
using Smile.net;
using System.Collections.Generic;

public partial class SchemeClosureReport : System.Web.UI.Page
{
    /// <summary>
    /// Runs every lookup on this page: label text through getLabelName, list data through FillCombo
    /// and single values through ReturnScaler.
    /// </summary>
    GenClass genobj = new GenClass();
    /// <summary>
    /// Writes the error log, through WriteToLog, and the report timing record, through
    /// WriteToReportLog.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Used only in Go, to write the audit log entry for each report run.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    OdbcConnection OdbcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cmdOdbc = new OdbcCommand();
    //ReportHeader
    ArrayList header = new ArrayList();
    string defaultUOM = string.Empty;
    string colGroup = "";
    DateTime date = System.DateTime.Now;
    /// <summary>
    /// Holds the area level name configured as "state", which is also the column-name prefix in
    /// AreaLevelMaster. Page fields start empty on every request, so each method that needs it
    /// reads it again from the database first.
    /// </summary>
    private string stateLevelName = string.Empty;
    /// <summary>
    /// Holds the area level name configured as "region". Like stateLevelName, it is read again
    /// before each use because it is not kept between requests.
    /// </summary>
    private string stateRegionName = string.Empty;
    /// <summary>
    /// Scratch SQL text that almost every method overwrites. FillSchemeData and FillDistributor
    /// write its last value to the log when they fail.
    /// </summary>
    string query = string.Empty;
    /// <summary>
    /// dtSpExecutionStartTime, dtSpExecutionEndTime and TStimeDiff are set in Go and only feed the
    /// report timing log record.
    /// </summary>
    private DateTime dtSpExecutionStartTime = System.DateTime.Now;
    private DateTime dtSpExecutionEndTime = System.DateTime.Now;
    private TimeSpan TStimeDiff = new TimeSpan();
    /// <summary>
    /// dtFromDate and dtToDate are parsed from the text boxes in Page_Load on every request, so
    /// btnGo_Click can compare them. If the text does not parse, the value is DateTime.MinValue.
    /// </summary>
    private DateTime dtFromDate;
    private DateTime dtToDate;

    #region "Grid Custome Property"
    /// <summary>
    /// The alphabet ConvertToColumnName uses as base-26 digits to turn a zero-based column index
    /// into Excel column letters.
    /// </summary>
    const string _letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    #endregion
    #region " Protected Methods "

    protected void Page_Load(object sender, EventArgs e)
    {
        string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        
        // Parsing runs on postbacks too, before the click handlers, because the DateTime fields
        // are not kept between requests and btnGo_Click depends on them.
        if (txtFromDt.Text != "" && txtToDt.Text != "")
        {
            DateTime.TryParse(txtFromDt.Text, out dtFromDate);
            DateTime.TryParse(txtToDt.Text, out dtToDate);
        }
        // The labels and filter lists are built only on the first request. Later requests work
        // with the items already bound to the controls.
        if (!IsPostBack)
        {
            try
            {
                // The labels are set before FillCombo because FillCombo and FillDistributor build
                // their leading "All ..." entries from the label text.
                lblDivision.Text = genobj.getLabelName("DIVISION");
                lblDistributor.Text = genobj.getLabelName("DISTRIBUTOR");
                FillCombo();
                // FillSchemeData runs after FillCombo and rebinds chkScheme, so its filtered
                // scheme list replaces the unfiltered one FillCombo bound.
                FillSchemeData();
                query = "";
                // The pager controls stay hidden until a report run returns rows.
                navigatorSetting(false);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SchemeClosureReport.aspx.cs :!IsPostBack ", ex.ToString());
            }
        }
    }
    #region "FillCombo()"
    /// <summary>
    /// Fills the distributor dropdown, the division dropdown and the scheme, region and state
    /// checklists in turn. An exception stops at the first failing list and is only logged, so the
    /// lists after it stay unbound.
    /// </summary>
    private void FillCombo()
    {
        DataSet dsCombo = new DataSet();

        try
        {

            // No region or state is selected yet, so FillDistributor falls back to the
            // distributors under the areas mapped to the logged-in user.
            FillDistributor();

            query = "select distinct DIVISIONID,division from pitem where DIVISIONID <> '' and division is not null ";
            // An optional session criterion is appended as an extra WHERE condition. Double quotes
            // in it become single quotes so its string literals use SQL quoting.
            if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
            {
                query = query + " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
            }
            query = query + " order by division";
            dsCombo = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Division", query);
            ddlDivision.DataSource = dsCombo.Tables["Division"];
            ddlDivision.DataTextField = "division";
            ddlDivision.DataValueField = "DIVISIONID";
            ddlDivision.DataBind();
            Session["ErrorPosition"] = "After binding ddlDivision";
            // Adds the "no filter" entry at index 0. Go reads SelectedIndex 0 as "no division".
            // The label loses its last two characters: a label "Division :" gives "All Division".
            // A label shorter than two characters throws, and the catch below logs it.
            ddlDivision.Items.Insert(0, "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));
            dsCombo.Dispose();

            // Limits schemes to those whose area is among the parents of the user's area, or lies
            // under any area mapped to the login in UserAreaMapping. AreaParentId is matched with
            // LIKE '%id%', which is a substring match.
            query = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where " +
               "(schemearea in(select areacode from fnGetUserAreaParent('" + Session["UserAreaID"] + "')) or schemearea in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) " +
               "ORDER BY name";
            dsCombo = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            chkScheme.DataSource = dsCombo.Tables[0];
            chkScheme.DataTextField = "Name";
            chkScheme.DataValueField = "Id";
            chkScheme.DataBind();


            // Looks up the configured region level name and uses it as a column prefix. For a
            // level named "Zone", the next query selects ZoneID as ID and Zone as NAME from
            // AreaLevelMaster.
            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceRegion')";
            stateRegionName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            // The level name is concatenated straight into the SQL as an identifier, so it must be
            // a valid column-name stem in AreaLevelMaster.
            query = "select distinct " + stateRegionName + "ID as ID," + stateRegionName + " as NAME from AreaLevelMaster where " + stateRegionName + "ID is not null order by " + stateRegionName;


            dsCombo = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", query);
            chkRegion.DataSource = dsCombo.Tables[0];
            chkRegion.DataTextField = "Name";
            chkRegion.DataValueField = "Id";
            chkRegion.DataBind();
            // Same pattern for the state level. Its list is unfiltered here, while FillStateData
            // later limits it to the selected regions.
            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceState')";
            stateLevelName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            query = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName;


            dsCombo = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", query);
            chkState.DataSource = dsCombo.Tables[0];
            chkState.DataTextField = "Name";
            chkState.DataValueField = "Id";
            chkState.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport.aspx.cs:In FillCombo() Function", ex.ToString());
        }
    }
    #endregion
    #region "dgReportGrid - ItemDataBound()"


    /// <summary>
    /// Returns the text before the first underscore, for example "Inv_Qty" gives "Inv". It returns
    /// "" when there is no underscore or when the underscore is the first character, because index
    /// 0 fails the &gt; 0 test.
    /// </summary>
    public static string FirstString(string s)
    {

        int n = s.Length;
        int index = s.IndexOf("_");
        if (index > 0)
        { return (s.Substring(0, index)); }
        return "";
    }
    /// <summary>
    /// Returns the text after the first underscore, for example "Inv_Qty" gives "Qty". It returns
    /// "" when there is no underscore or it is the first character.
    /// </summary>
    public static string LastString(string s)
    {
        int n = s.Length;
        int index = s.IndexOf("_");
        if (index > 0)
            return (s.Substring(index = index + 1));
        return "";
    }
    /// <summary>
    /// Validates the date range, runs the report from page 0 and then sets the pager and export
    /// button from the outcome. The dates are compared as the DateTime values Page_Load parsed, not
    /// as text.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            lblError.Text = string.Empty;
            if (txtFromDt.Text != "" && txtToDt.Text != "")
            {
                // A date text that did not parse is DateTime.MinValue here. So an unreadable From
                // date always passes this check, and an unreadable To date fails it unless From
                // also failed.
                if (dtFromDate <= dtToDate)
                {
                    // Paging is reset first, so a shorter new result does not leave the grid on a
                    // page index past its last page.
                    dgReportGrid.CurrentPageIndex = 0;
                    Go();
                    // Go itself hides the pager. This check runs after Go, so it decides the final
                    // state: the pager shows only when the current page has rows.
                    if (dgReportGrid.Items.Count > 0)
                    {
                        navigatorSetting(true);
                    }
                    else
                    {
                        navigatorSetting(false);
                    }
                    // Export is enabled even when Go caught an error or returned no rows.
                    // btnExport_Click then works from whatever Session["ReportData"] holds.
                    btnExport.Enabled = true;

                }
                else
                {
                    lblError.Text = "From Date can not be greater than To Date";
                }
            }
            else
            {
                lblError.Text = "Please Select Date Criteria.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport.aspx.cs :btnGo_Click ", ex.ToString());
        }
    }

    /// <summary>
    /// Returns the page to its first-load state. The dates are cleared before FillSchemeData runs,
    /// so the rebuilt scheme list carries no date conditions.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        try
        {
            lblError.Text = "";
            dgReportGrid.DataSource = null;
            dgReportGrid.DataBind();
            btnExport.Enabled = false;
            txtFromDt.Text = string.Empty;
            txtToDt.Text = string.Empty;
            navigatorSetting(false);
            FillCombo();
            FillSchemeData();
            // The "all" boxes are only unticked. The checklist items come out unselected anyway,
            // because FillCombo and FillSchemeData rebind them.
            chkAllRegion.Checked = false;
            chkAllScheme.Checked = false;
            chkAllState.Checked = false;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport.aspx.cs :btnReset_Click ", ex.ToString());
        }
    }
    /// <summary>
    /// Only the header row gets the custom renderer. Item and footer rows render normally.
    /// </summary>
    protected void dgReportGrid_ItemCreated(object sender, DataGridItemEventArgs e)
    {
        ListItemType type = e.Item.ItemType;
        if (type == ListItemType.Header)
        {
            e.Item.SetRenderMethodDelegate(NewRenderMethod);
        }
    }
    /// <summary>
    /// Draws the grid header as two rows. Pass one collects the distinct group prefixes
    /// (arrFirstHeader) and the distinct full underscored header texts (arrSecondHeader), and maps
    /// each of those cell indexes to its text in dictForSecondrow. Pass two writes one spanning
    /// cell per group the first time a cell of that group appears, and renders each other cell with
    /// rowspan 2. Finally a second row carries the sub-header text. Matching uses Contains, so it
    /// is substring based, not prefix based.
    /// </summary>
    private void NewRenderMethod(HtmlTextWriter writer, Control ctl)
    {
        try
        {
            // first create disctinct array list of first underscored text
            ArrayList arrFirstHeader = new ArrayList();
            ArrayList arrSecondHeader = new ArrayList();
            ArrayList UniqueArrayList = new ArrayList();
            Dictionary<int, string> dictForSecondrow = new Dictionary<int, string>();
            int colspan = 0;
            int controlcount = ctl.Controls.Count;
            string strHeader = "";
            bool blnMerge = false;
            for (int i = 0; i <= ctl.Controls.Count - 1; i++)
            {
                TableCell headerCell = ((TableCell)ctl.Controls[i]);
                // Only headers that contain an underscore take part in grouping. Plain headers are
                // handled in pass two by rendering them with rowspan 2.
                if (headerCell.Text.Contains("_"))
                {
                    bool canBeAdd = true;
                    bool canBeAddsecondrow = true;
                    string strFirstString = FirstString(headerCell.Text);
                    string SecondString = headerCell.Text;
                    // A linear scan keeps the group list distinct in first-seen order. For the
                    // headers "Scheme, Inv_Qty, Inv_Amt, Disc_Amt", arrFirstHeader becomes [Inv,
                    // Disc].
                    if (arrFirstHeader.Count > 0)
                    {
                        for (int h = 0; h < arrFirstHeader.Count; h++)
                        {
                            string strCheckFirst = (string)arrFirstHeader[h];
                            if (strCheckFirst == strFirstString)
                            { canBeAdd = false; }
                        }
                        if (canBeAdd) { arrFirstHeader.Add(FirstString(headerCell.Text)); }
                    }
                    else if (arrFirstHeader.Count == 0)
                    {
                        arrFirstHeader.Add(FirstString(headerCell.Text));
                    }
                    // Same dedup for the full header texts. The dictionary key is the cell index,
                    // which the second-row loop uses to place sub-headers. In the example, the map
                    // is {1: Inv_Qty, 2: Inv_Amt, 3: Disc_Amt}.
                    if (arrSecondHeader.Count > 0)
                    {
                        for (int h = 0; h < arrSecondHeader.Count; h++)
                        {
                            string strCheckSecond = (string)arrSecondHeader[h];
                            if (strCheckSecond == SecondString)
                            { canBeAddsecondrow = false; }
                        }
                        if (canBeAddsecondrow)
                        {
                            arrSecondHeader.Add(SecondString);
                            dictForSecondrow.Add(i, SecondString);
                        }
                    }
                    else if (arrSecondHeader.Count == 0)
                    {
                        arrSecondHeader.Add(SecondString);
                        dictForSecondrow.Add(i, SecondString);
                    }
                }
            }
            int j;
            for (int i = 0; i <= ctl.Controls.Count - 1; i++)
            {
                TableCell headerCell = ((TableCell)ctl.Controls[i]);
                // blnMerge decides whether this cell is rendered as it is with rowspan 2. The
                // value left by the last group checked wins, unless a group cell was written and
                // the loop broke.
                blnMerge = true;
                for (j = 0; j < arrFirstHeader.Count; j++)
                {
                    string strColheader = arrFirstHeader[j].ToString();
                    // next add the first row of headers
                    if (!headerCell.Text.Contains(strColheader))
                    {
                        if (strHeader.Length > 0)
                        {
                            if (headerCell.Text.Contains(strHeader))
                            {
                                blnMerge = false;
                            }
                            else if (headerCell.Text.Contains(strColheader))
                            {
                                blnMerge = false;
                            }
                            else
                            {
                                blnMerge = true;
                            }
                        }
                        else
                        {
                            blnMerge = true;
                        }
                    }
                    else
                    {
                        blnMerge = false;

                        // A group cell is written only when the group changes. The colspan counts
                        // the collected header texts that contain the group: "Inv" gives 2 and
                        // "Disc" gives 1. The break stops the search once this cell's group is
                        // written.
                        if (strHeader != strColheader)
                        {
                            for (int s = 0; s < arrSecondHeader.Count; s++)
                            {
                                string strSecondcolumn = (string)arrSecondHeader[s];
                                if (strSecondcolumn.Contains(strColheader))
                                {
                                    colspan += 1;
                                }
                            }
                            strHeader = strColheader;
                            string strFirstHeader = "<TD colspan=\"" + colspan + "\"" + "class=\"ReportHeader DataGridFixedHeader\" align=\"center\">" + arrFirstHeader[j].ToString() + "</TD>"; ;
                            // The count is reset so the next group starts from zero.
                            colspan = 0;
                            writer.Write(strFirstHeader);
                            break;
                        }
                    }
                }

                if (blnMerge)
                {
                    // a "HeaderCell" has no text - let grid write it normally - but set "rowspan=2"
                    headerCell.Attributes.Add("rowspan", "2");
                    headerCell.RenderControl(writer);
                }

            }//end of for loop

            // Next we create a second placeholder row
            controlcount = controlcount - arrSecondHeader.Count;

            writer.RenderBeginTag("TR");
            // we write out in line <TR> - since we've already rendered a <TR> in the above - 
            // doing this inline nets us one more <TR> - which makes everything line up. - S
            writer.Write("<TR>\n");

            //write second row of header
            string tryHeader = "";
            // Writes one cell for every original header cell. The loop counts from 1, so the
            // lookup uses i - 1 to match the zero-based indexes stored in pass one. Cells that are
            // not grouped get an empty placeholder.
            for (int i = 1; i <= ctl.Controls.Count; i++)
            {
                tryHeader = "";

                if (dictForSecondrow.TryGetValue(i - 1, out tryHeader))
                {
                    // Shows the text after the first underscore, so "Inv_Qty" shows "Qty".
                    writer.Write("<TD  class=\"ReportHeader DataGridFixedHeader\" align=\"Center\">" + tryHeader.Substring(tryHeader.IndexOf('_') + 1) + "</TD>\n");
                }
                else
                {
                    writer.Write("<TD class=\"ReportHeader DataGridFixedHeader\" align=\"center\"></TD>");
                }

            }//end of for loop
            writer.Write("</TR>\n");


        }
        catch (Exception ex)
        {
            // If an error stops rendering partway, whatever was already written to the header
            // stays, and the error is only logged.
            exp.WriteToLog("SchemeClosureReport.aspx.cs :NewRenderMethod() ", ex.ToString());
        }
    }
    #endregion
    #endregion
    #region " Public Methods "
    #region "Go()"
    /// <summary>
    /// Builds a readable criteria text and quoted value lists from the filters, then runs the
    /// report procedure. It stores and binds the result, then writes an audit entry and a timing
    /// record. The connection is created locally; the OdbcConn field is not used here.
    /// </summary>
    private void Go()
    {
        DataSet grdDataset = new DataSet();

        OdbcConnection ODBCConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        String Region = string.Empty;
        String State = string.Empty;
        String Scheme = string.Empty;
        query = string.Empty;
        string DistributorId = string.Empty;
        string Criteria = string.Empty;
        string FilterCriteria = string.Empty;
        string DiscountType = string.Empty;
        string ShowAllInvoice = "0";
        try
        {
            // Criteria is shown to nobody directly. It goes into ViewState for the export headers,
            // into the audit log action text and into the timing record.
            Criteria = Criteria + "From Date : " + txtFromDt.Text + " To Date : " + txtToDt.Text + " ";

            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceState')";
            stateLevelName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceRegion')";
            stateRegionName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            // Selected region values are joined as quoted items. Values 5 and 7 give "'5','7',",
            // and the trailing comma is cut below to give "'5','7'". With nothing selected, an
            // empty string is passed to the procedure.
            foreach (ListItem list in chkRegion.Items)
            {
                if (list.Selected)
                {
                    Region = Region + "'" + list.Value + "',";
                    FilterCriteria = FilterCriteria + list.Text + ",";
                }
            }
            // The length is above 1 only when at least one item was selected. The criteria text
            // says "All" when the all-box is ticked, and otherwise lists the selected names.
            if (Region.Length > 1)
            {
                Region = Region.Substring(0, Region.Length - 1);
                if (chkAllRegion.Checked)
                {
                    Criteria = Criteria + " Region:All";
                }
                else
                {
                    Criteria = Criteria + " Region:" + FilterCriteria.Substring(0, FilterCriteria.Length - 1);
                }
                FilterCriteria = "";
            }
            // The state list is built the same way as the region list. FilterCriteria was reset
            // above, so it holds only state names.
            foreach (ListItem list in chkState.Items)
            {
                if (list.Selected)
                {
                    State = State + "'" + list.Value + "',";
                    FilterCriteria = FilterCriteria + list.Text + ",";
                }
            }
            if (State.Length > 1)
            {
                State = State.Substring(0, State.Length - 1);
                if (chkAllState.Checked)
                {
                    Criteria = Criteria + " State:All";
                }
                else
                {
                    Criteria = Criteria + " State:" + FilterCriteria.Substring(0, FilterCriteria.Length - 1);
                }
                FilterCriteria = "";
            }
            // The scheme list is built the same way, but the display names are joined with ";"
            // rather than ",".
            foreach (ListItem list in chkScheme.Items)
            {
                if (list.Selected)
                {
                    Scheme = Scheme + "'" + list.Value + "',";
                    FilterCriteria = FilterCriteria + list.Text + ";";
                }
            }
            if (Scheme.Length > 1)
            {
                Scheme = Scheme.Substring(0, Scheme.Length - 1);
                if (chkAllScheme.Checked)
                {
                    Criteria = Criteria + " Scheme:All";
                }
                else
                {
                    Criteria = Criteria + " Scheme:" + FilterCriteria.Substring(0, FilterCriteria.Length - 1);
                }
                FilterCriteria = "";
            }
            // When nothing is chosen, the selected text is the inserted "All ..." entry, so the
            // criteria text still shows the choice.
            Criteria = Criteria + " " + lblDistributor.Text + " " + ddlDistributor.SelectedItem.Text + " ";
            Criteria = Criteria + " " + lblDivision.Text + " " + ddlDivision.SelectedItem.Text + " ";
            // Index 0 is the inserted "All" entry, which has no real id, so it is sent as an empty
            // string.
            if (ddlDistributor.SelectedIndex > 0) { DistributorId = ddlDistributor.SelectedValue; }
            else { DistributorId = ""; }
            // The division id is sent as the procedure's DiscountType argument.
            if (ddlDivision.SelectedIndex > 0) { DiscountType = ddlDivision.SelectedValue; }
            else { DiscountType = ""; }
            // The "1" or "0" flag goes to the procedure. The same checkbox, read again at export
            // time, also decides which export path btnExport_Click takes.
            if (chkAllInvoice.Checked) { ShowAllInvoice = "1"; Criteria = Criteria + " Show All Invoice = true"; }
            else { ShowAllInvoice = "0"; }

            // Only the values "1" and "2" add text to the criteria. The raw selected value is
            // still passed as the last argument.
            if (ddlActive.SelectedValue == "1")
                Criteria += " Active Scheme";
            else if (ddlActive.SelectedValue == "2")
                Criteria += " InActive Scheme";

            // Kept in ViewState so a later export postback can print the same criteria that
            // produced the data.
            ViewState["strCriteria"] = Criteria;


            // ODBC binds "?" markers by position. The names given to AddWithValue are not matched,
            // so the order of the ten Add calls below must follow the procedure's parameter order.
            query = "SET QUOTED_IDENTIFIER OFF exec prInvoiceWiseSchemeClosureReport ?,?,?,?,?,?,?,?,?,?";

            OdbcDataAdapter da = new OdbcDataAdapter(query, ODBCConn);
            // The date texts are passed exactly as typed, not as the parsed DateTime values.
            da.SelectCommand.Parameters.AddWithValue("@UserId", Session["UserId"].ToString());
            da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
            da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDt.Text);
            da.SelectCommand.Parameters.AddWithValue("@Region", Region);
            da.SelectCommand.Parameters.AddWithValue("@State", State);
            da.SelectCommand.Parameters.AddWithValue("@Scheme", Scheme);
            da.SelectCommand.Parameters.AddWithValue("@DistributorId", DistributorId);
            da.SelectCommand.Parameters.AddWithValue("@DiscountType", DiscountType);
            da.SelectCommand.Parameters.AddWithValue("@ShowAllInvoice", ShowAllInvoice);
            da.SelectCommand.Parameters.AddWithValue("@Active", ddlActive.SelectedValue);

            #region PvtReport
            // A CommandTimeout of 0 removes the time limit, so a long-running report is not cut
            // off.
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prInvoiceWiseSchemeClosureReport";
            // Timing starts just before Fill and ends after binding, so the measured span includes
            // the grid binding as well as the query.
            dtSpExecutionStartTime = System.DateTime.Now;
            // DataAdapter.Fill opens the closed connection and closes it again when done. The
            // finally block below only covers the case where it is left open.
            da.Fill(grdDataset);
            // Session["ReportData"] is the one copy that paging and export rebind from. ColNo is
            // read back as the column count in btnExport_Click.
            Session["ReportData"] = grdDataset;
            Session["ColNo"] = grdDataset.Tables[0].Columns.Count;
            BindData(grdDataset);
            // Hides the pager. btnGo_Click shows it again afterwards when the grid has rows.
            navigatorSetting(false);
            dtSpExecutionEndTime = System.DateTime.Now;

            // Example: a start of 10:00:05 and an end of 10:01:20 give 0:1:15 in the record, with
            // no zero padding and no days part.
            TStimeDiff = dtSpExecutionEndTime - dtSpExecutionStartTime;
            AreaTree areaObjectForAddToAuditlog = areaObj;
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string SessionId = Session.SessionID;
            string UserId = (string)Session["UserId"];
            // The audit entry records the report name plus the full criteria text, with a
            // month/day/year 24-hour timestamp.
            string Actiontype = "Scheme Closure Report : " + Criteria;
            areaObjectForAddToAuditlog.AddToAuditLog(connectionString, SessionId, UserId, Actiontype, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


            // To Write Report Execution TimeIntoFile . 
            string strDetails = "\"Scheme Closure Report\",\"" + (string)Session["UserName"] + "\",\"" + System.DateTime.Now + "\",\"" + string.Empty + "\",\"" + string.Empty + "\",\"" + string.Empty + "\",\"" + Criteria + "\",\"" +
                 dtSpExecutionStartTime.ToString("T") + "\",\"" + dtSpExecutionEndTime.ToString("T") + "\",\"" + System.DateTime.Now.ToString("T") + "\",\"" +
                 string.Format("{0}:{1}:{2}", TStimeDiff.Hours, TStimeDiff.Minutes, TStimeDiff.Seconds) + "\",\"" + query + "\" ";
            // The record is a row of quoted, comma-separated values: report name, user name, the
            // current time, three empty fields, the criteria, the start, end and current times,
            // the duration and the procedure call text.
            exp.WriteToReportLog(strDetails);

            #endregion

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport.aspx.cs :Go()Method", ex.ToString());
            // The user sees a generic message, and the details go only to the log.
            lblError.Text = "Error while generating report.Please contact Administrator.";
        }
        finally
        {
            // Closes the connection only if it is still open. A connection that Fill opened and
            // closed needs nothing here.
            if (ODBCConn.State == ConnectionState.Open)
            {
                ODBCConn.Close();
            }
        }
    }
    #endregion
    #endregion
    #region "Bind Data"
    private void BindData(DataSet ds)
    {
        try
        {
            dgReportGrid.DataSource = ds;
            dgReportGrid.DataBind();
            System.Web.UI.WebControls.Image flag = null;
            // DataGrid.Items holds only the rows of the current page, so paging handlers must call
            // this again to flag the newly shown rows.
            for (int i = 0; i < dgReportGrid.Items.Count; i++)
            {
                for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                {
                    if (dgReportGrid.Items[i].Cells[j].Text == "D")
                    {
                        flag = new System.Web.UI.WebControls.Image();
                        flag.ImageUrl = this.ResolveUrl("images/redFlagNew.jpg");
                        flag.Width = Unit.Pixel(15);
                        flag.Height = Unit.Pixel(15);
                        dgReportGrid.Items[i].Cells[j].Controls.Add(flag);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport.aspx.cs :BindData()Method", ex.ToString());
            lblError.Text = "Error while generating report.Please contact Administrator.";
        }
    }
    /// <summary>
    /// Shows or hides the three pager controls together, so they never get out of step.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion
    #region "ExportExcel()"
    /// <summary>
    /// Each pager handler sets the page index from its command argument and rebinds from
    /// Session["ReportData"], so it does not run the procedure again. All three handlers do the
    /// same thing.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;

        dsReports = (DataSet)Session["ReportData"];
        Colno = dsReports.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        BindData(dsReports);
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;

        dsReports = (DataSet)Session["ReportData"];
        Colno = dsReports.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        BindData(dsReports);
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;

        dsReports = (DataSet)Session["ReportData"];
        Colno = dsReports.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        BindData(dsReports);
    }
    /// <summary>
    /// Rebinds the grid from the stored data, writes the export to a temp file and then streams
    /// that file to the browser as an attachment. The file name is the user name plus the report
    /// name plus a stamp of year, abbreviated month name, day, 12-hour hour, minutes and seconds.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        dsReports = ((DataSet)Session["ReportData"]);
        dgReportGrid.DataSource = dsReports;
        dgReportGrid.DataBind();
        Session["ErrorLocation"] = "Error in SchemeClosureReport.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";

        try
        {
            int colCnt = (int)Session["ColNo"];
            Export obj = new Export();

            string attachment = (string)Session["UserName"] + "SchemeClosureReport" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string ReportTitle = "Scheme Closure Report";
            string Control = "";
            string FilterCriteria = string.Empty;
            string path = string.Empty;
            string CriteriaHeader = "FOR THE PERIOD " + txtFromDt.Text + " TO " + txtToDt.Text;
            string WC = " Generated on " + DateTime.Now;
            // The Reports folder under the site is created if it is missing, while the export file
            // itself goes to the system temp folder.
            bool b = Directory.Exists(Server.MapPath("Reports\\"));
            if (b == false)
            {
                Directory.CreateDirectory(Server.MapPath("Reports\\"));
            }
            path = Path.Combine(Path.GetTempPath(), attachment);
            // An old file with the same name is removed first, because the HTML path appends to
            // the file instead of overwriting it.
            if (File.Exists(path)) { File.Delete(path); }

            // The all-invoice checkbox as it stands at export time picks the format. When it is
            // ticked, an HTML table is written as text. Otherwise a real workbook is built through
            // Excel interop and saved to path.
            if (chkAllInvoice.Checked)
            {
                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                // Both flags are true here, so the builder writes the title and header rows and
                // formats the rows through its SUBTOTAL/GRANDTOTAL branch.
                string strData = Export_Master_ExcelSchemeClosureReport(ConfigurationSettings.AppSettings["CompName"], ReportTitle, (string)ViewState["strCriteria"],
                    CriteriaHeader + WC, "", (DataSet)Session["ReportData"], true, true);//2010-05-12 for PostBack issue
                StreamWriter sw = File.AppendText(path);
                sw.WriteLine(strData);
                sw.Close();
            }


            else
            {
                // The workbook is saved to path, the last argument, when
                // ExportSchemeClosureReportToExcel closes it in its finally block.
                ExportSchemeClosureReportToExcel(attachment, ReportTitle, (string)ViewState["strCriteria"], CriteriaHeader + WC, "", (DataSet)Session["ReportData"], path);
            }


            // The response is cleared so that no page markup is mixed with the file bytes. The
            // temp file is read fully into the response and deleted before the response is flushed
            // and ended.
            HttpResponse response = HttpContext.Current.Response;
            response.ClearContent();
            response.Clear();
            response.ContentType = "application/xls";
            response.AddHeader("Content-Disposition", "attachment; filename=" + attachment + ";");
            response.BinaryWrite(File.ReadAllBytes(path));
            File.Delete(path);
            response.Flush();
            Response.End();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Builds an HTML table string that Excel can open. It starts with a title block, then a
    /// two-row grouped column header and then one row per data row, with cell styles taken from
    /// session through fetchExcelCss. The isSrno and isColumnHeader flags pick which of four
    /// row-formatting branches write cells.
    /// </summary>
    public string Export_Master_ExcelSchemeClosureReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // The style fields must be loaded before any markup uses them.
        fetchExcelCss();

        // first create disctinct array list of first underscored text
        ArrayList arrFirstHeader = new ArrayList();
        ArrayList arrSecondHeader = new ArrayList();

        StringBuilder strBuilder = null;

        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "SchemeClosureReport, Export_Master_ExcelSchemeClosureReport Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_Master_ExcelSchemeClosureReport, Begin";

        string strHeader = "";
        string str = string.Empty;
        int colspan = 0;
        int flag = 0;
        try
        {

            // Collects the distinct group prefixes and full underscored column names, in the same
            // way NewRenderMethod does for the grid header.
            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                string headerCell = oDS.Tables[0].Columns[i].ColumnName.ToString();
                if (headerCell.Contains("_"))
                {
                    bool canBeAdd = true;
                    bool canBeAddsecondrow = true;
                    string strFirstString = FirstString(headerCell);
                    string strSecondString = headerCell;

                    if (arrFirstHeader.Count > 0)
                    {
                        for (int h = 0; h < arrFirstHeader.Count; h++)
                        {
                            string strCheckFirst = (string)arrFirstHeader[h];
                            if (strCheckFirst == strFirstString)
                            { canBeAdd = false; }
                        }
                        if (canBeAdd) { arrFirstHeader.Add(strFirstString); }
                    }
                    else if (arrFirstHeader.Count == 0)
                    {
                        arrFirstHeader.Add(strFirstString);
                    }

                    if (arrSecondHeader.Count > 0)
                    {
                        for (int h = 0; h < arrSecondHeader.Count; h++)
                        {
                            string strCheckSecond = (string)arrSecondHeader[h];
                            if (strCheckSecond == strSecondString)
                            { canBeAddsecondrow = false; }
                        }
                        if (canBeAddsecondrow) { arrSecondHeader.Add(strSecondString); }
                    }
                    else if (arrSecondHeader.Count == 0)
                    {
                        arrSecondHeader.Add(strSecondString);
                    }
                }

            }

            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            strBuilder = new StringBuilder();

            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // The title cell spans every column of the first table. Its closing tags are
                // appended only inside the isColumnHeader branch below.
                strBuilder.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

                for (int k = 0; k < oDS.Tables.Count; k++)
                {
                    int colCnt = oDS.Tables[k].Columns.Count;
                    if (isColumnHeader == true)
                    {
                        strBuilder.Append("</TD></tr>");
                        strBuilder.Append("<tr><TD colspan=" + colCnt + " style=" + excelMainHeader.ToString() + ">" + Control);
                        strBuilder.Append("</TD></tr>");
                        strBuilder.Append("<tr><TD colspan=" + colCnt + " style=" + excelTitle.ToString() + ">" + WC);
                        strBuilder.Append("</TD></tr>");
                        strBuilder.Append("<tr><TD colspan=" + colCnt + " style=" + excelTitle.ToString() + ">" + Criteria);
                        strBuilder.Append("</TD></tr></table>");
                        strBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                        // Writes the group row. A column without an underscore spans two rows.
                        // Underscored columns add to colspan until the next column's prefix
                        // differs or it has no underscore, and then the group cell is written.
                        // Example: "Scheme, Inv_Qty, Inv_Amt, Disc_Qty, Disc_Amt, Note" gives
                        // Scheme (rowspan 2), Inv (colspan 2), Disc (colspan 2) and Note (rowspan
                        // 2).
                        strBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                        {
                            CName = oDS.Tables[0].Columns[j].ColumnName.ToString().Trim();
                            if (CName.IndexOf("_") == -1)
                            {
                                strBuilder.Append("<td rowspan = 2 style=" + excelHeader.ToString() + "> " + CName + "</td>  ");
                            }
                            else
                            {
                                // Each underscored column looks ahead one column to decide whether
                                // its group ends here.
                                str = oDS.Tables[0].Columns[(j + 1)].ColumnName.ToString().Trim();
                                if (colspan == 0)
                                {
                                    if (CName.IndexOf("_") > 0)
                                    {
                                        strHeader = CName.Substring(0, CName.IndexOf("_"));

                                    }
                                    colspan++;
                                }
                                else
                                {
                                    if (str.IndexOf("_") == -1 || str.Substring(0, str.IndexOf("_")) != strHeader)
                                    {
                                        flag = 1;
                                        colspan++;
                                    }
                                    else
                                    {
                                        colspan++;
                                    }
                                }

                                // The group cell is written and the counters reset once the end of
                                // the group is found.
                                if (flag == 1)
                                {
                                    strBuilder.Append("<td align=\"center\" colspan = " + colspan + " style=" + excelHeader.ToString() + "> " + strHeader + "</td>  ");
                                    colspan = 0;
                                    flag = 0;
                                }
                            }
                        }
                        strBuilder.Append("</tr>");
                        strBuilder.Append("<tr style=" + excelHeader.ToString() + ">");

                        // Writes the sub-header row with the text after the first underscore of
                        // each grouped column, such as "Qty" and "Amt". Plain columns are left out
                        // because their cells already span both rows.
                        for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                        {
                            CName = oDS.Tables[0].Columns[j].ColumnName.ToString().Trim();

                            if (CName.IndexOf("_") > 0)
                            {
                                strBuilder.Append("<td style=" + excelHeader.ToString() + "> " + CName.Substring(CName.IndexOf("_") + 1) + "</td>  ");
                            }
                        }

                        strBuilder.Append("</tr>");
                    }
                    // Each data row is one table row. flg, once set, stops all remaining cells of
                    // that row from being written.
                    for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                    {
                        bool flg = false;// to set GRAND TOTAL  & AVAILABILITY
                        strBuilder.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                        {
                            if (flg == false)//to set GRAND TOTAL  & AVAILABILITY
                            {
                                bool isNumCol = IsNumeric(oDS.Tables[k].Rows[i][j].ToString());
                                string strvalue = "";


                                // The title test is case-sensitive. For this page's title "Scheme
                                // Closure Report" it does not match, so strvalue stays "" and only
                                // the cell's own text can mark a total row.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string strSubTotalColName = (string)HttpContext.Current.Session["SalesSubTotal"];
                                    if (strSubTotalColName == null || strSubTotalColName == "")
                                        strvalue = "";
                                    else
                                        strvalue = oDS.Tables[k].Rows[i][strSubTotalColName].ToString();
                                }
                                string style = oDS.Tables[k].Rows[i][j].ToString();

                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        // Total cells use the total style. Decimals keep it as it
                                        // is. Integers have the 0.00 number format removed so they
                                        // do not gain decimals. Text cells switch the style from
                                        // right to left alignment.
                                        if (strvalue == "SUBTOTAL" || style == "SUBTOTAL" || style == "GRANDTOTAL")//for (30-09-2010)
                                        {
                                            if (isNumCol == true)
                                            {
                                                if (oDS.Tables[k].Rows[i][j].ToString().Contains("."))
                                                    strBuilder.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                                else//for Int value
                                                    strBuilder.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                                strBuilder.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");

                                        }
                                        else
                                        {
                                            if (isNumCol == true)
                                            {
                                                if (oDS.Tables[k].Rows[i][j].ToString().Contains("."))
                                                    strBuilder.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>"); // 2010-05-12 for pending reconsilaiton number format
                                                else//for Int value
                                                    strBuilder.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                // Text containing ":" is written whole unless the
                                                // colon is not at index 14 or 15 and the text
                                                // contains ":{", in which case everything up to and
                                                // including the first colon is dropped.
                                                if (oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") >= 0)
                                                {
                                                    if (oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[k].Rows[i][j].ToString().IndexOf(":") != 15)
                                                    {
                                                        if (!(oDS.Tables[k].Rows[i][j].ToString().Contains(":{"))){
                                                        strBuilder.Append("<td align=left>" + (oDS.Tables[k].Rows[i][j].ToString()).ToString() + "</td>");}
                                                        else{
                                                            strBuilder.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().Substring((oDS.Tables[k].Rows[i][j].ToString().IndexOf(":")+1)) + "</td>");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        strBuilder.Append("<td align=left>" + (oDS.Tables[k].Rows[i][j].ToString()).ToString() + "</td>");
                                                    }
                                                }
                                                else if (oDS.Tables[k].Rows[i][j].ToString().IndexOf("}") >= 0)
                                                {
                                                    strBuilder.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().Substring((oDS.Tables[k].Rows[i][j].ToString().IndexOf("}") + 1)) + "</td>");
                                                }
                                                else
                                                {
                                                    strBuilder.Append("<td align=left>" + (oDS.Tables[k].Rows[i][j].ToString()).ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }
                                // In the branches where isColumnHeader is false, a cell whose
                                // value is GRANDTOTAL or AVAILABILITY sets flg and drops itself
                                // and the rest of its row. A column named GRANDTOTAL is always
                                // skipped.
                                if (isSrno == true && isColumnHeader == false)
                                {
                                    if (oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        string strGrandTotal = oDS.Tables[k].Rows[i][j].ToString();//for Group Value contains GrandTotal String(08-06-2012)
                                        if (strGrandTotal == "GRANDTOTAL" || strGrandTotal == "AVAILABILITY")
                                        {
                                            flg = true;
                                        }
                                        else
                                        {

                                            strBuilder.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                }
                                // Without serial numbers, a column named SL is left out of the
                                // output.
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        if (oDS.Tables[k].Columns[j].ColumnName != "SL")
                                            strBuilder.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                    }
                                }
                                if (isSrno == false && isColumnHeader == false)
                                {
                                    if (oDS.Tables[k].Columns[j].ColumnName != "SL" && oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        string strGrandTotal = oDS.Tables[k].Rows[i][j].ToString();//for Group Value contains GrandTotal String(08-06-2012)
                                        if (strGrandTotal == "GRANDTOTAL" || strGrandTotal == "AVAILABILITY")
                                        {
                                            flg = true;
                                        }
                                        else
                                        {
                                            strBuilder.Append("<td >" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                        }

                        strBuilder.Append("</tr>");
                    }
                }
                //Closing the Table
                strBuilder.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport Export Excel Function", ex.ToString());
        }

        // Returns the markup built so far. If an error was caught, that is the partial table up to
        // the failure.
        return strBuilder.ToString();
    }
    /// <summary>
    /// Wraps each style string from session in double quotes so it can be used directly as an
    /// attribute value. A missing session value becomes an empty quoted string, because
    /// concatenating null adds nothing.
    /// </summary>
    void fetchExcelCss()
    {
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    /// <summary>
    /// Returns true when the text parses as an int or, failing that, as a double in the current
    /// culture. For example, "12" and "12.50" are true and "ABC" is false.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        int intColumnvalue;
        bool result = int.TryParse(NDays, out intColumnvalue);
        if (result == false)
        {
            double doubColumnvalue;
            result = double.TryParse(NDays, out doubColumnvalue);
        }
        return result;
    }
    /// <summary>
    /// Quoted style attribute values set by fetchExcelCss and used only while
    /// Export_Master_ExcelSchemeClosureReport builds its markup.
    /// </summary>
    string excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader, excelTable;
    #endregion
    /// <summary>
    /// Per-request holders for the session DataSet and its column count in the pager and export
    /// handlers.
    /// </summary>
    DataSet dsReports;
    int Colno;

    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strRegion = string.Empty;

        foreach (ListItem list in chkRegion.Items)
        {
            if (list.Selected)
            {
                strRegion = strRegion + "'" + list.Value + "',";
            }
        }
    }
    /// <summary>
    /// Selects or clears every scheme item to match the "all schemes" box.
    /// </summary>
    protected void chkAllScheme_CheckedChanged(object sender, EventArgs e)
    {
        bool isChecked = chkAllScheme.Checked;
        foreach (ListItem list in chkScheme.Items)
        {
            list.Selected = isChecked;
        }
    }
    /// <summary>
    /// Sets every region to the box's state, rebinds the state list unfiltered and then calls
    /// FillStateData. That later call decides the final state list, limited to the selected regions
    /// or unfiltered when none are selected. Distributors are not refreshed here.
    /// </summary>
    protected void chkAlRegion_CheckedChanged(object sender, EventArgs e)
    {
        bool isChecked = chkAllRegion.Checked;
        foreach (ListItem list in chkRegion.Items)
        {
            list.Selected = isChecked;
        }
        chkState.DataSource = null;
        chkState.DataBind();
        query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceState')";
        stateLevelName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

        query = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName;


        DataSet ds = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", query);
        chkState.DataSource = ds.Tables[0];
        chkState.DataTextField = "Name";
        chkState.DataValueField = "Id";
        chkState.DataBind();
        FillStateData();

    }
    /// <summary>
    /// Clears the shown report, sets every state to the box's state and rebuilds the distributor
    /// list from the new state selection.
    /// </summary>
    protected void chkAllState_CheckedChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        bool isChecked = chkAllState.Checked;
        foreach (ListItem list in chkState.Items)
        {
            list.Selected = isChecked;
        }
        FillDistributor();
    }
    /// <summary>
    /// FillStateData rebinds chkState, which clears any state selection. So the FillDistributor
    /// call after it filters by region only. Swapping the two calls would build distributors from
    /// the old state selection.
    /// </summary>
    protected void chkRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        FillStateData();
        FillDistributor();
    }
    /// <summary>
    /// Rebuilds the state checklist, limited to the selected regions. With a region level "Zone"
    /// and a state level "Circle", selecting 5 and 7 gives "... CircleID as ID, Circle as NAME ...
    /// and ZoneID in('5','7') order by Circle". With no region selected, all states are listed.
    /// </summary>
    private void FillStateData()
    {
        query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceState')";
        stateLevelName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
        query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceRegion')";
        stateRegionName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

        string strRegion = string.Empty;
        // The state list is cleared before the regions are read. Only chkState is rebound, so the
        // region selection survives.
        chkState.DataSource = null;
        chkState.DataBind();
        foreach (ListItem list in chkRegion.Items)
        {
            if (list.Selected)
            {
                strRegion = strRegion + "'" + list.Value + "',";
            }
        }

        // The trailing comma of the quoted list is cut inside the IN clause.
        if (strRegion != "")
        {
            query = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null and " + stateRegionName + "ID in(" + strRegion.Substring(0, strRegion.Length - 1) + ") order by " + stateLevelName;
        }
        else
        {
            query = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName;

        }
        DataSet ds = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", query);
        chkState.DataSource = ds.Tables[0];
        chkState.DataTextField = "Name";
        chkState.DataValueField = "Id";
        chkState.DataBind();
    }
    /// <summary>
    /// Builds the WHERE clause of the scheme list from the user's areas, the date range, the active
    /// flag and the division. Each piece ends with " and ", and the last four characters are cut
    /// before the SELECT is wrapped around the clause. Errors are logged together with the query
    /// text.
    /// </summary>
    private void FillSchemeData()
    {
        DataSet ds = new DataSet();
        string strState = string.Empty;
        string strRegion = string.Empty;
        string strDistributor = string.Empty;
        string strDiscountType = string.Empty;

        try
        {
            // The user-area clause always comes first, so the clause is never empty when the trim
            // below runs.
            query = " schemearea in(select areacode as Areaid from fnGetUserAreaParent('" + Session["UserAreaID"] + "') union SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') and ";

            // Keeps schemes that start on or after the From date or whose FromDate–ToDate span
            // contains it. Single quotes in the typed text are doubled to stay inside the SQL
            // literal.
            if (txtFromDt.Text.Trim() != "")
            {
                string fromDate = txtFromDt.Text.Trim().Replace("'", "''");
                query = query + " (FromDate >='" + fromDate + "' or '" + fromDate + "' between FromDate and ToDate) and ";
            }
            // Keeps schemes that end on or before the To date or whose span contains it. Quotes
            // are doubled in the same way.
            if (txtToDt.Text.Trim() != "")
            {
                string toDate = txtToDt.Text.Trim().Replace("'", "''");
                query = query + " (ToDate <='" + toDate + "' or '" + toDate + "' between FromDate and ToDate) and ";
            }

            if (ddlActive.SelectedValue == "1")
                query += " Active ='1' and ";
            else if (ddlActive.SelectedValue == "2")
                query += " Active ='0' and ";


            // Keeps schemes that have an ITEM detail naming an item of the chosen division. The
            // comma-separated ControlValue becomes XML nodes and quotes are stripped: "'A1','B2'"
            // becomes <M>'A1'</M><M>'B2'</M> and then the rows A1 and B2, which are joined to
            // pitem.itemid.
            if (ddlDivision.SelectedIndex > 0)
            {
                query = query + " id in(select Scheme.schemeid from pitem,";
                query = query + " (SELECT A.[schemeid], REPLACE(Split.a.value('.', 'VARCHAR(100)'), '''', '') AS schemeItemId  FROM  (SELECT [schemeid],CAST ('<M>' + REPLACE(ControlValue, ',', '</M><M>') + '</M>' AS XML) AS String FROM  schemedetails where controlid ='ITEM') AS A CROSS APPLY String.nodes ('/M') AS Split(a)) as Scheme";

                query = query + " where pitem.itemid = Scheme.schemeItemId and pitem.divisionid='" + ddlDivision.SelectedValue.Replace("'", "''") + "') and ";
            }
            if (query.Length > 0)
            {
                // Removes "and " from the trailing " and ", leaving one space before " Order by
                // Name".
                query = query.Substring(0, query.Length - 4);
                query = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where " + query + " Order by Name";
            }
            else
            {
                query = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER Order by Name";
                query = query + "Order by Name";
            }
            ds = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Scheme", query);
            chkScheme.DataSource = ds.Tables[0];
            chkScheme.DataTextField = "Name";
            chkScheme.DataValueField = "Id";
            chkScheme.DataBind();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport FillSchemeData Function", ex.ToString());
            exp.WriteToLog("SchemeClosureReport FillSchemeData Function,query", query);

        }
    }
    /// <summary>
    /// Changing either date clears the shown report and rebuilds the scheme list for the new range.
    /// </summary>
    protected void txtFromDt_TextChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        FillSchemeData();
        lblError.Text = string.Empty;
    }
    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        FillSchemeData();
        lblError.Text = string.Empty;
    }
    /// <summary>
    /// Rebuilds the distributor dropdown. Selected states take priority over selected regions, and
    /// with neither, the user's mapped areas are used. Each selected value becomes a subquery of
    /// the area ids whose parent list contains it, and the subqueries are joined with " union "
    /// into an areaid IN filter.
    /// </summary>
    private void FillDistributor()
    {
        DataSet dsDistributor = new DataSet();
        string strRegion = string.Empty;
        string strState = string.Empty;
        string strSREmpid = string.Empty;
        string strArea = string.Empty;
        try
        {

            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceState')";
            stateLevelName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceRegion')";
            stateRegionName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            foreach (ListItem list in chkRegion.Items)
            {
                if (list.Selected)
                {
                    strRegion = strRegion + "'" + list.Value + "',";
                    // Example: region value 12 adds "select Areaid from dbo.AreaParentList where
                    // AreaParentId like '%12%' union ". LIKE with wildcards on both sides matches
                    // the value anywhere in AreaParentId.
                    strArea = strArea + "select Areaid from dbo.AreaParentList where AreaParentId like '%" + list.Value + "%' union ";
                }
            }
            foreach (ListItem list in chkState.Items)
            {
                if (list.Selected)
                {
                    strState = strState + "'" + list.Value + "',";
                    strSREmpid = strSREmpid + "select Areaid from dbo.AreaParentList where AreaParentId like '%" + list.Value + "%' union ";
                }
            }
            query = "";
            query = "select distinct distributorid as id,distributor as contactperson from pdistributor where  ";
            // When states are selected the region list is ignored, because states are the finer
            // filter.
            if (strState != "")
            {
                // Removes the last six characters, "union ", and guards against a list too short
                // to hold one subquery.
                if (strSREmpid.Length > 6)
                {
                    strSREmpid = strSREmpid.Substring(0, strSREmpid.Length - 6);
                    query = query + " areaid in(" + strSREmpid + ") ";
                }
            }
            else if (strRegion != "")
            {
                if (strArea.Length > 6)
                {
                    strArea = strArea.Substring(0, strArea.Length - 6);
                    query = query + " areaid in(" + strArea + ") ";
                }
            }
            else
            {
                query = query + " areaid in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ";
            }
            query = query + " order by distributor";
            dsDistributor = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", query);
            ddlDistributor.DataSource = dsDistributor.Tables["DistributorMaster"];
            ddlDistributor.DataTextField = "ContactPerson";
            ddlDistributor.DataValueField = "Id";
            ddlDistributor.DataBind();
            Session["ErrorPosition"] = "After binding ddlDistributor";
            // Adds the "All ..." entry at index 0 with the same label-trimming rule as the
            // division list. Go sends an empty distributor id for it.
            ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            dsDistributor.Dispose();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport FillDistributor Function", ex.ToString());
            exp.WriteToLog("SchemeClosureReport FillDistributor Function,query", query);
        }
    }
    /// <summary>
    /// Builds a two-sheet workbook through Excel interop and saves it to filename when closing.
    /// "Report" holds four merged banner rows, a grouped two-row header and the data. The last
    /// column is left empty and given a dropdown list drawn from a hidden, protected "Data" sheet
    /// that is filled from AreaUserRelevance. fileName is not used inside.
    /// </summary>
    private void ExportSchemeClosureReportToExcel(string fileName, string ReportTitle, string Control, string WC, string Criteria, DataSet dsData, string filename)
    {
        Excel.Application excelapp = new Excel.ApplicationClass();
        Excel.Workbook xlWorkbook = null;
        Excel.Worksheet worksheet1 = null;
        Excel.Worksheet worksheet2 = null;
        Excel.Range range;
        string startCell;
        string endCell;
        int p = 1;
        // col is the zero-based index of the last report column. That column gets width 50, no
        // data values and the dropdown validation.
        int col = dsData.Tables[0].Columns.Count - 1;
        int j = 0; string strHeader = string.Empty;
        int headerCount = 0;
        int flag = 0;
        string strHeader1 = ""; string strHeader2 = "";
        int colspan1 = 0; int colspan2 = 0;
        string strRegions = string.Empty;
        ColorConverter colorConverter = new ColorConverter();
        

        try
        {
            xlWorkbook = excelapp.Workbooks.Add(Type.Missing);
            // worksheet1 is still null at this point, so the new workbook's active sheet becomes
            // the report sheet.
            if (worksheet1 != null)
            {
                worksheet1 = xlWorkbook.Worksheets.Add(Type.Missing, worksheet1, Type.Missing, Type.Missing) as Excel.Worksheet;
            }
            else { worksheet1 = xlWorkbook.ActiveSheet as Excel.Worksheet; }
            worksheet1.Name = "Report";

            worksheet2 = xlWorkbook.Worksheets.Add(Type.Missing, worksheet1, Type.Missing, Type.Missing) as Excel.Worksheet;
            worksheet2.Name = "Data";
            // Fills the Data sheet: row number in A, RegionId in B, StateId in C and SalesRepName
            // in D. After the loop, j holds the last filled row, which the validation formula
            // uses.
            query = "select RegionId,StateId,SalesRepName from AreaUserRelevance order by SalesRepName";
            DataSet ds = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);
            if (ds.Tables.Count > 0)
            {
                for (int ui = 0; ui < ds.Tables[0].Rows.Count; ui++)
                {
                    j = ui + 1;
                    range = worksheet2.get_Range("A" + j.ToString(), "A" + j.ToString());
                    range.Value2 = j.ToString();
                    range = worksheet2.get_Range("B" + j.ToString(), "B" + j.ToString());
                    range.Value2 = ds.Tables[0].Rows[ui][0].ToString();
                    range = worksheet2.get_Range("C" + j.ToString(), "C" + j.ToString());
                    range.Value2 = ds.Tables[0].Rows[ui][1].ToString();
                    range = worksheet2.get_Range("D" + j.ToString(), "D" + j.ToString());
                    range.Value2 = ds.Tables[0].Rows[ui][2].ToString();
                    strRegions = strRegions + ds.Tables[0].Rows[ui][2].ToString() + ",";
                }
            }
            strRegions = strRegions.Substring(0, strRegions.Length - 1);
            // Each banner row is merged from A to the last column's letter. For 12 columns the
            // range runs to ConvertToColumnName(11), which is "L".
            startCell = "A" + p.ToString();
            endCell = ConvertToColumnName(dsData.Tables[0].Columns.Count - 1) + p.ToString();
            range = worksheet1.get_Range(startCell, endCell);
            range.Merge(Type.Missing);
            range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            range.Value2 = ReportTitle;
            range.Font.Name = "Verdana";
            range.Font.Size = "10";
            range.Font.Bold = true;
            p = p + 1;

            startCell = "A" + p.ToString();
            endCell = ConvertToColumnName(dsData.Tables[0].Columns.Count - 1) + p.ToString();
            range = worksheet1.get_Range(startCell, endCell);
            range.Merge(Type.Missing);
            range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            range.Value2 = Control;
            range.Font.Name = "Verdana";
            range.Font.Size = "10";
            range.Font.Bold = true;

            p = p + 1;
            startCell = "A" + p.ToString();
            endCell = ConvertToColumnName(dsData.Tables[0].Columns.Count - 1) + p.ToString();
            range = worksheet1.get_Range(startCell, endCell);
            range.Merge(Type.Missing);
            range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            range.Value2 = WC;
            range.Font.Name = "Verdana";
            range.Font.Size = "10";
            range.Font.Bold = true;

            p = p + 1;
            startCell = "A" + p.ToString();

            endCell = ConvertToColumnName(dsData.Tables[0].Columns.Count - 1) + p.ToString();
            range = worksheet1.get_Range(startCell, endCell);
            range.Merge(Type.Missing);
            range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            range.Value2 = Criteria;
            range.Font.Name = "Verdana";
            range.Font.Size = "10";
            range.Font.Bold = true;

            p = p + 1;

            // Header pass. A plain column is merged across the two header rows. An underscored
            // column writes its sub-label in the lower row, and the last column of a group also
            // merges the upper row from the group's first column. Example: "Scheme, Inv_Qty,
            // Inv_Amt, Disc_Qty, Disc_Amt, Note" gives A merged, B:C "Inv" over "Qty"/"Amt", D:E
            // "Disc" over "Qty"/"Amt", and F merged.
            for (int ui = 0; ui < dsData.Tables[0].Columns.Count; ui++)
            {
                strHeader1 = dsData.Tables[0].Columns[ui].ColumnName.ToString().Trim();
                if (strHeader1.IndexOf("_") == -1)
                {
                    startCell = ConvertToColumnName(ui) + p.ToString();
                    endCell = ConvertToColumnName(ui) + (p + 1);
                    range = worksheet1.get_Range(startCell, endCell);
                    range.Merge(Type.Missing);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    range.Value2 = strHeader1;
                    range.Font.Name = "Verdana";
                    range.Font.Size = "10";
                    range.Font.Bold = true;
                    range.Font.Color = ColorTranslator.ToOle(Color.White);
                    range.Interior.Color = ColorTranslator.ToOle((Color)colorConverter.ConvertFromString("#249FDB"));
                    range.Cells.Borders.LineStyle = 1;
                    if (col == ui)
                    {
                        range.EntireColumn.ColumnWidth = 50;
                    }
                }
                else
                {
                    // Each underscored column reads the next column's name to decide whether its
                    // group ends here.
                    strHeader2 = dsData.Tables[0].Columns[(ui + 1)].ColumnName.ToString().Trim();
                    // headerCount 0 marks the first column of a new group: its index becomes the
                    // merge start and its prefix the group name.
                    if (headerCount == 0)
                    {
                        colspan1 = ui;
                        if (strHeader1.IndexOf("_") > 0) { strHeader = strHeader1.Substring(0, strHeader1.IndexOf("_")); }
                        headerCount++;
                    }
                    else
                    {
                        if (strHeader2.IndexOf("_") == -1 || strHeader2.Substring(0, strHeader2.IndexOf("_")) != strHeader)
                        {
                            flag = 1;
                        }
                        else
                        {
                            headerCount++;
                        }
                    }

                    // At the end of a group, the upper cells from colspan1 to this column are
                    // merged under the group name and the counters are reset, so the next
                    // underscored column starts a new group.
                    if (flag == 1)
                    {
                        colspan2 = ui;
                        headerCount = 0;
                        flag = 0;

                        startCell = ConvertToColumnName(colspan1) + p.ToString();
                        endCell = ConvertToColumnName(colspan2) + p.ToString();
                        range = worksheet1.get_Range(startCell, endCell);
                        range.Merge(Type.Missing);
                        range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        range.Value2 = strHeader;
                        range.Font.Name = "Verdana";
                        range.Font.Size = "10";
                        range.Font.Bold = true;
                        range.Font.Color = ColorTranslator.ToOle(Color.White);
                        range.Interior.Color = ColorTranslator.ToOle((Color)colorConverter.ConvertFromString("#249FDB"));
                        range.Cells.Borders.LineStyle = 1;

                        startCell = ConvertToColumnName(ui) + (p + 1);
                        endCell = ConvertToColumnName(ui) + (p + 1);
                        range = worksheet1.get_Range(startCell, endCell);
                        range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        range.Value2 = strHeader1.Substring(strHeader1.IndexOf("_") + 1);
                        range.Font.Name = "Verdana";
                        range.Font.Size = "10";
                        range.Font.Bold = true;
                        range.Font.Color = ColorTranslator.ToOle(Color.White);
                        range.Interior.Color = ColorTranslator.ToOle((Color)colorConverter.ConvertFromString("#249FDB"));
                        range.Cells.Borders.LineStyle = 1;

                        if (strHeader1.IndexOf("_") == -1)
                        {
                            startCell = ConvertToColumnName(ui) + p.ToString();
                            endCell = ConvertToColumnName(ui) + (p + 1);
                            range = worksheet1.get_Range(startCell, endCell);
                            range.Merge(Type.Missing);
                            range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            range.Value2 = strHeader1;
                            range.Font.Name = "Verdana";
                            range.Font.Size = "10";
                            range.Font.Bold = true;
                            range.Font.Color = ColorTranslator.ToOle(Color.White);
                            range.Interior.Color = ColorTranslator.ToOle((Color)colorConverter.ConvertFromString("#249FDB"));
                            range.Cells.Borders.LineStyle = 1;
                        }
                        else
                            strHeader = strHeader1.Substring(0, strHeader1.IndexOf("_"));
                    }
                    else
                    {
                        startCell = ConvertToColumnName(ui) + (p + 1);
                        endCell = ConvertToColumnName(ui) + (p + 1);
                        range = worksheet1.get_Range(startCell, endCell);
                        range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        range.Value2 = strHeader1.Substring(strHeader1.IndexOf("_") + 1);
                        range.Font.Name = "Verdana";
                        range.Font.Size = "10";
                        range.Font.Bold = true;
                        range.Font.Color = ColorTranslator.ToOle(Color.White);
                        range.Interior.Color = ColorTranslator.ToOle((Color)colorConverter.ConvertFromString("#249FDB"));
                        range.Cells.Borders.LineStyle = 1;
                    }
                }
            }

            // Moves past the two header rows. k keeps the first data row for the validation range.
            p = p + 1;
            p = p + 1;

            int k = p;
            for (int x = 0; x < dsData.Tables[0].Rows.Count; x++)
            {
                for (int y = 0; y < dsData.Tables[0].Columns.Count; y++)
                {
                    startCell = ConvertToColumnName(y) + p.ToString();
                    range = worksheet1.get_Range(startCell, startCell);
                    range.Font.Name = "Verdana";
                    range.Font.Size = "9";
                    // The last column's values are not written, which leaves those cells blank for
                    // the dropdown choice.
                    if (col != y)//for visible subtotal value =GroupName
                    {
                        range.Value2 = dsData.Tables[0].Rows[x][y].ToString();
                    }
                }
                p = p + 1;
            }

            // Points the list at Data!D1 to D(j). With 40 lookup rows, this gives
            // ='Data'!$D$1:$D$40.
            string formula = "='" + worksheet2.Name + "'!$D$1:$D$" + j;
            // The validation covers the last column from the first data row k to the last row
            // written, p - 1.
            range = worksheet1.get_Range(ConvertToColumnName(col) + k.ToString(), ConvertToColumnName(col) + (p - 1).ToString());
            range.Validation.Delete();
            range.Validation.Add(Excel.XlDVType.xlValidateList, Excel.XlDVAlertStyle.xlValidAlertInformation, Excel.XlFormatConditionOperator.xlBetween, formula, "");
            range.Copy();
            range.Validation.IgnoreBlank = true;
            range.Validation.InCellDropdown = true;
            range.Validation.ShowError = false;
            // The validated cells are unlocked so they stay editable.
            range.Locked = false;
            range.EntireColumn.ColumnWidth = 50;

            // The lookup sheet is protected with the configured password and hidden, so it serves
            // only as the dropdown source.
            worksheet2.Protect(System.Configuration.ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            worksheet2.Visible = Excel.XlSheetVisibility.xlSheetHidden;
            worksheet1.Activate();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ExportSchemeClosureReportToExcel Function", ex.ToString());
        }
        finally
        {
            // The workbook is saved to filename on close. Alerts are turned off before the
            // remaining workbooks close and Excel quits. The COM references to the sheets,
            // workbook and application are then released.
            if (xlWorkbook != null)
                xlWorkbook.Close(true, filename, Type.Missing);
            excelapp.DisplayAlerts = false;
            excelapp.Workbooks.Close();
            excelapp.Quit();
            foreach (object o in new object[] { worksheet2, worksheet1, xlWorkbook, excelapp })
                if (o != null && System.Runtime.InteropServices.Marshal.IsComObject(o))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
        }
    }
    /// <summary>
    /// Turns a zero-based column index into Excel letters as bijective base 26. After the first
    /// digit, value is decremented before each further digit. Examples: 0 gives "A", 25 gives "Z",
    /// 26 gives "AA" (0→A, then 1→0→A), 27 gives "AB", 701 gives "ZZ" and 702 gives "AAA".
    /// </summary>
    public string ConvertToColumnName(int value)
    {
        StringBuilder sb = new StringBuilder();
        do
        {
            if (sb.Length > 0)
            {
                value--;
            }
            sb.Insert(0, _letters[value % _letters.Length]);
            value /= _letters.Length;
        } while (value > 0);

        return sb.ToString();
    }
    /// <summary>
    /// A state change clears the shown report and rebuilds distributors for the new state
    /// selection.
    /// </summary>
    protected void chkState_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        FillDistributor();
    }
    /// <summary>
    /// A change to the active filter clears the report and rebuilds the scheme list, since
    /// FillSchemeData adds an Active condition for the values "1" and "2".
    /// </summary>
    protected void ddlActive_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        FillSchemeData();
    }
    /// <summary>
    /// A division change clears the report and rebuilds the scheme list to the schemes holding that
    /// division's items.
    /// </summary>
    protected void ddlDivision_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        FillSchemeData();
        lblError.Text = string.Empty;
    }
}
