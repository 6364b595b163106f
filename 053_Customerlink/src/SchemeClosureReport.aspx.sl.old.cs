/*
 * Runs a scheme closure report page. First load fills the division, distributor, scheme, region
 * and state filters with SQL scoped by the session's area and login ids. Postback handlers
 * re-query dependent lists: regions narrow states; states or regions narrow distributors; dates,
 * division and the active flag narrow schemes. Go sends the filters to a stored procedure over
 * ODBC, keeps the DataSet and column count in Session, and binds the paged grid, whose header
 * groups Group_Sub columns under one cell. Paging and export reuse that session copy, so a run
 * must come first; export writes an HTML table or an Excel workbook to a temp file, streams it and
 * deletes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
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
using System.Runtime.InteropServices;

/// <summary>
/// Page instances live for one request, so plain fields start over on each postback. The report
/// DataSet, its column count and the criteria text cross postbacks through Session and ViewState
/// instead.
/// </summary>
public class SchemeClosureReport : System.Web.UI.Page
{
    /// <summary>
    /// Controls declared in the markup. The three navigators page dgReportGrid and stay hidden
    /// until a run whose bound page has rows.
    /// </summary>
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label lblDivision;
    protected System.Web.UI.WebControls.DropDownList ddlDivision;
    protected System.Web.UI.WebControls.Label lblFromDate;
    protected System.Web.UI.WebControls.TextBox txtFromDt;
    protected AjaxControlToolkit.CalendarExtender CE1;
    protected System.Web.UI.WebControls.Label lblToDate;
    protected System.Web.UI.WebControls.TextBox txtToDt;
    protected AjaxControlToolkit.CalendarExtender CE2;
    protected System.Web.UI.WebControls.Label lblActive;
    protected System.Web.UI.WebControls.DropDownList ddlActive;
    protected System.Web.UI.WebControls.Label lblRegion;
    protected System.Web.UI.WebControls.CheckBox chkAllRegion;
    protected System.Web.UI.WebControls.CheckBoxList chkRegion;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divRegion;
    protected System.Web.UI.WebControls.Label lblState;
    protected System.Web.UI.WebControls.CheckBox chkAllState;
    protected System.Web.UI.WebControls.CheckBoxList chkState;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divState;
    protected System.Web.UI.WebControls.Label lblScheme;
    protected System.Web.UI.WebControls.CheckBox chkAllScheme;
    protected System.Web.UI.WebControls.CheckBoxList chkScheme;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divScheme;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.CheckBox chkAllInvoice;
    protected System.Web.UI.WebControls.Label lblError;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Button btnExport;
    protected System.Web.UI.WebControls.DataGrid dgReportGrid;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// genobj runs the lookup queries and hands back DataSets or single values. exp writes the
    /// error and report logs, and areaObj writes the audit entry after each run.
    /// </summary>
    GenClass genobj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    OdbcConnection OdbcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cmdOdbc = new OdbcCommand();
    System.Collections.ArrayList header = new System.Collections.ArrayList();
    String defaultUOM = string.Empty;
    String colGroup = "";
    DateTime date = System.DateTime.Now;
    /// <summary>
    /// Area level names read from AreaLevelSequence through the settings table. They are spliced
    /// into column names, so a level named X makes the lists read XID and X from AreaLevelMaster.
    /// Each method re-reads them because the fields reset per request.
    /// </summary>
    string stateLevelName = string.Empty, stateRegionName = string.Empty;
    /// <summary>
    /// Scratch SQL text shared by every fill method. Each one overwrites it, and FillSchemeData and
    /// FillDistributor write it to the log when their query fails.
    /// </summary>
    String query = String.Empty;
    /// <summary>
    /// Set by Go around the procedure call and grid binding; the elapsed time goes into the report
    /// log line.
    /// </summary>
    DateTime dtSpExecutionStartTime = System.DateTime.Now;
    DateTime dtSpExecutionEndTime = System.DateTime.Now;
    TimeSpan TStimeDiff = default(TimeSpan);
    /// <summary>
    /// Dates are parsed on every request, before any event handler runs, so btnGo_Click can compare
    /// them. The lists are filled only on the first load.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {       
        String strConn = ConfigurationSettings.AppSettings["ConnectionString"];      
        // Dates are parsed on every request so btnGo_Click can compare them. Text that cannot be
        // parsed leaves the date at its default value.
        if (txtFromDt.Text != "" && txtToDt.Text != "")
        {
            DateTime.TryParse(txtFromDt.Text, out dtFromDate);
            DateTime.TryParse(txtToDt.Text, out dtToDate);
        }
        if (!IsPostBack)
        {
            try
            {
                // Label texts are set before the list fills below, because FillCombo and
                // FillDistributor build their All entries from these labels.
                lblDivision.Text = genobj.getLabelName("DIVISION");
                lblDistributor.Text = genobj.getLabelName("DISTRIBUTOR");
                FillCombo();
                // Runs after FillCombo so it sees the freshly bound division list at index 0 and
                // adds no division filter.
                FillSchemeData();                                
                query = "";
                this.navigatorSetting(false);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SchemeClosureReport.aspx.cs :!IsPostBack ", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Fills the distributor list first, then the division, scheme, region and state lists, each
    /// from its own query. An exception in any step is logged, and the lists after it are not
    /// refilled.
    /// </summary>
    private void FillCombo()
    {
        DataSet ds = new DataSet();
        try
        {
            FillDistributor();

            query = "select distinct DIVISIONID,division from pitem where DIVISIONID <> '' and division is not null ";
            // Extra item criteria kept in Session are appended with AND. Double quotes in that
            // text become single quotes so it can carry SQL string literals.
            if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
            {
                query = query + " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
            }
            query += " order by division";
            ds = genobj.FillCombo (ConfigurationSettings.AppSettings["ConnectionString"], "Division", query);
            ddlDivision.DataSource = ds.Tables["Division"];
            ddlDivision.DataTextField = "division";
            ddlDivision.DataValueField = "DIVISIONID";
            ddlDivision.DataBind();

            Session["ErrorPosition"] = "After binding ddlDivision";
            // Index 0 becomes the All entry, made from the label minus its last two characters; Go
            // treats SelectedIndex 0 as no division filter. A label shorter than two characters
            // throws here.
            ddlDivision.Items.Insert(0, "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));

     
            ds.Dispose();
           
            //Fill Scheme
            query = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + EscapeQuotes(Session["UserAreaID"]) + "')) or schemearea in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeQuotes(Session["LoginId"]) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) ORDER BY name";
            // This scheme list takes schemes whose area is above the user's area or under any area
            // mapped to the login. On first load and on reset, FillSchemeData rebinds it straight
            // after with the date, active and division filters.
            ds = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            chkScheme.DataSource = ds.Tables[0];
            chkScheme.DataTextField = "Name";
            chkScheme.DataValueField = "Id";
            chkScheme.DataBind();            
            //End
            //Fill Region
            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceRegion')";
            // Returns the level name configured for the region level; the next query uses it as a
            // column prefix.
            stateRegionName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            // Example: with a level name of Zone this reads ZoneID as ID and Zone as NAME,
            // skipping rows without an id and sorting by name.
            query = "select distinct " + stateRegionName + "ID as ID," + stateRegionName + " as NAME from AreaLevelMaster where " + stateRegionName + "ID is not null order by " + stateRegionName + "";
            ds = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", query);
            chkRegion.DataSource = ds.Tables[0];
            chkRegion.DataTextField = "Name";
            chkRegion.DataValueField = "Id";
            chkRegion.DataBind();
            //End
            //Fill State
            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceState')";
            // Same pattern for the state level, whose name prefixes the state columns.
            stateLevelName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            query = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName + "";
            ds = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", query);
            chkState.DataSource = ds.Tables[0];
            chkState.DataTextField = "Name";
            chkState.DataValueField = "Id";
            chkState.DataBind();
            //End

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport.aspx.cs:In FillCombo() Function", ex.ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote so a session value stays inside a SQL string literal, e.g. ab'c
    /// becomes ab''c. A null value gives an empty string.
    /// </summary>
    private static string EscapeQuotes(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    /// <summary>
    /// Returns the text before the first underscore, so Q1_Qty gives Q1. With no underscore, or one
    /// at position 0 as in _Qty, it returns an empty string.
    /// </summary>
    public static string FirstString(string s)
    {
        int length = s.Length;
        int index = s.IndexOf("_");
        if (index > 0)
        {
            return s.Substring(0, index);
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// Returns the text after the first underscore: Q1_Qty gives Qty, and A_B_C gives B_C. With no
    /// underscore, or one at position 0, it returns an empty string.
    /// </summary>
    public static string LastString(string s)
    {
        int length = s.Length;
        int index = s.IndexOf("_");
        if (index > 0)
        {
            index = index + 1;
            return s.Substring(index);
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// Checks that both dates are filled and in order, then runs the report from the first page.
    /// </summary>
    protected void btnGo_Click(object sender, System.EventArgs e)
    {
        try
        {
            lblError.Text = String.Empty;

            if (txtFromDt.Text != "" && txtToDt.Text != "")
            {
                // Compares the values Page_Load parsed on this request. A From date that failed to
                // parse stays at DateTime.MinValue and so passes this comparison against any To
                // date.
                if (dtFromDate <= dtToDate)
                {
                    // Resets paging so a new result opens on its first page; an old index could
                    // point past the end of a smaller result.
                    dgReportGrid.CurrentPageIndex = 0;
                    Go();
                    
                    // Go hides the navigators; they are shown again here only when the bound page
                    // has at least one row.
                    if (dgReportGrid.Items.Count > 0)
                    {
                        navigatorSetting(true);
                    }
                    else
                    {
                        navigatorSetting(false);
                    }

                    // Export reads Session["ReportData"], which a successful run has just stored.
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
    /// Clears the grid and both dates, hides the navigators and refills every list. With the dates
    /// empty, FillSchemeData adds no date filters, so the scheme list widens to the user's areas
    /// plus the remaining active and division filters.
    /// </summary>
    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        try
        {
            lblError.Text = "";
            dgReportGrid.DataSource = null;
            dgReportGrid.DataBind();
            btnExport.Enabled = false;
            txtFromDt.Text = string.Empty;
            txtToDt.Text = String.Empty;           
            this.navigatorSetting(false);
            this.FillCombo();           
            FillSchemeData();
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
    /// Swaps the header row's rendering for NewRenderMethod; data rows render normally.
    /// </summary>
    protected void dgReportGrid_ItemCreated(object sender, DataGridItemEventArgs e)
    {
        ListItemType itemtype = e.Item.ItemType;
        if (itemtype == ListItemType.Header)
        {
            e.Item.SetRenderMethodDelegate(new RenderMethod(NewRenderMethod));
        }
    }
    /// <summary>
    /// Draws the grid header as two rows. Cells whose text holds an underscore are grouped by the
    /// part before it: the first row gets one cell per group with a colspan, and the second row
    /// gets the part after the underscore. Other cells get rowspan 2. Example: headers Scheme,
    /// Q1_Qty, Q1_Value, Amount give a first row of Scheme (rowspan 2), Q1 (colspan 2) and Amount
    /// (rowspan 2), and a second row with Qty and Value under Q1. Errors are logged.
    /// </summary>
    private void NewRenderMethod(HtmlTextWriter writer, System.Web.UI.Control ctl)
    {
        try
        {
            ArrayList Header1 = new ArrayList();
            ArrayList Header2 = new ArrayList();
            ArrayList Header3 = new ArrayList();

            Dictionary<int, string> HowToSol = new Dictionary<int, string>();

            int counter = 0;
            int j = ctl.Controls.Count;
            string tempBody1 = "";
            bool cnt = false;

            // First pass: Header1 gathers distinct group prefixes and Header2 distinct full header
            // texts. HowToSol maps the column index of each first-seen underscored header to its
            // text, for use in the second row.
            for (int i = 0; i <= ctl.Controls.Count - 1; i++)
            {
                TableCell Cell = (TableCell)ctl.Controls[i];
                if (Cell.Text.Contains("_"))
                {

                    bool fst = true;
                    bool snd = true;
                    string firsthead = FirstString(Cell.Text);
                    string secondhead = Cell.Text;

                    if (Header1.Count > 0)
                    {
                        for (int k = 0; k < Header1.Count; k++)
                        {
                            String value = (String)Header1[k];

                            if (value == firsthead)
                            {
                                fst = false;

                            }
                        }
                        if (fst == true)
                        {
                            Header1.Add(FirstString(Cell.Text));
                        }

                    }
                    else if (Header1.Count == 0)
                    {
                        Header1.Add(FirstString(Cell.Text));
                    }
                    if (Header2.Count > 0)
                    {

                        for (int l = 0; l < Header2.Count; l++)
                        {
                            String value = (String)Header2[l];

                            if (value == secondhead)
                            {
                                snd = false;

                            }
                        }
                        if (snd == true)
                        {
                            Header2.Add(secondhead);
                            // For a repeated full header text, HowToSol keeps only the first
                            // column index, so the repeat gets an empty cell in the second row.
                            HowToSol.Add(i, secondhead);
                        }

                    }
                    else if (Header2.Count == 0)
                    {
                        Header2.Add(secondhead);

                        HowToSol.Add(i, secondhead);
                    }
                }

            }
            // Second pass writes the first row. cnt ends true exactly when the cell text holds
            // none of the group prefixes, and only such cells are rendered, with rowspan 2.
            for (int i = 0; i <= ctl.Controls.Count - 1; i++)
            {
                TableCell Cell = (TableCell)ctl.Controls[i];
                cnt = true;
                //Checking Header 1 colums contains in Header cell
                for (int j1 = 0; j1 < Header1.Count; j1++)
                {
                    string TempHead = Header1[j1].ToString();
                    if (Cell.Text.Contains(TempHead) == false)
                    {
                        if (tempBody1.Length > 0)
                        {
                            if (Cell.Text.Contains(tempBody1))
                            {
                                cnt = false;

                            }
                            else if (Cell.Text.Contains(TempHead))
                            {
                                cnt = false;

                            }
                            else
                            {
                                cnt = true;

                            }
                        }

                        else
                        {
                            cnt = true;

                        }
                    }
                    else
                    {
                        // The cell belongs to group TempHead. Only the first cell of a run of that
                        // group writes the group cell, and its colspan counts the Header2 texts
                        // containing the prefix: 2 for Q1 in the example. tempBody1 then marks the
                        // group as current, so the following Q1 cells write nothing.
                        cnt = false;
                        if (tempBody1 != TempHead)
                        {
                            //Counting Colposn for (2)Header1=>Regions span name colspan
                            for (int m = 0; m < Header2.Count; m++)
                            {
                                string hdcnt = Header2[m].ToString();
                                if (hdcnt.Contains(TempHead))
                                {
                                    counter++;
                                }
                            }
                            tempBody1 = TempHead;
                            string cell = "<TD colspan=\"" + counter + "\"class=\"ReportHeader DataGridFixedHeader\" align=\"center\">" + Header1[j1].ToString() + "</TD>";
                            counter = 0;
                            writer.Write(cell);
                            break;
                        }
                    }
                }
                if (cnt == true)
                {
                    // Non-grouped cells span both header rows, since the second row carries only
                    // sub-names.
                    Cell.Attributes.Add("rowspan", "2");
                    Cell.RenderControl(writer);
                }
            }

            j = j - Header2.Count;

            // Second row: one cell per column. It holds the text after the first underscore for
            // columns listed in HowToSol and is empty otherwise, so Scheme and Amount in the
            // example get empty cells here.
            writer.RenderBeginTag("TR");
            writer.Write("<TR>\n");

            string test1 = "";
            for (int i = 1; i <= ctl.Controls.Count; i++)
            {
                test1 = "";
                if (HowToSol.TryGetValue(i - 1, out test1))
                {
                    // IndexOf('_') + 1 skips past the underscore, so Q1_Value shows as Value.
                    writer.Write("<TD  class=\"ReportHeader DataGridFixedHeader\" align=\"Center\">" + test1.Substring(test1.IndexOf('_') + 1) + "</TD>\n");
                }
                else
                {
                    writer.Write("<TD class=\"ReportHeader DataGridFixedHeader\" align=\"center\"></TD>");
                }
            }
            writer.Write("</TR>\n");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport.aspx.cs :NewRenderMethod() ", ex.ToString());
        }
    }

    /// <summary>
    /// Collects the filters, calls the report procedure, stores and binds the result, then writes
    /// the audit and report log entries. Any failure is logged and shown as a generic message in
    /// lblError.
    /// </summary>
    private void Go()
    {

        DataSet dsReport = new DataSet();

        OdbcConnection sqlCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string states = string.Empty;
        string regions = string.Empty;
        string schemes = string.Empty;
        query = string.Empty;
        string filtercriteria = string.Empty;
        string chkCriteria = string.Empty;
        string divId = string.Empty, distId = string.Empty;
        string showAllInvoice = "0";

        try
        {
            //Assigning Value to CriteriaFilter
            filtercriteria += "From Date : " + txtFromDt.Text + " To Date : " + txtToDt.Text + " ";
            //----------Check Box List to String

            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceState')";
            stateLevelName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceRegion')";
            stateRegionName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            // Selected region ids become a quoted list for the procedure: R1 and R2 give 'R1','R2'
            // once the trailing comma is cut. chkCriteria gathers their display names for the
            // criteria text.
            foreach (ListItem item in chkRegion.Items)
            {
                if (item.Selected)
                {
                    regions = regions + "'" + item.Value + "',";
                    chkCriteria = chkCriteria + item.Text + ",";
                }
            }
            // A length above 1 means at least one region was picked. The criteria text says All
            // when the All box is ticked and lists the names otherwise; with nothing picked,
            // regions stays empty and no region text is added.
            if (regions.Length > 1)
            {
                regions = regions.Substring(0, regions.Length - 1);
                if (chkAllRegion.Checked)
                {
                    filtercriteria += " Region:All";
                }
                else
                {
                    filtercriteria = filtercriteria + " Region:" + chkCriteria.Substring(0, chkCriteria.Length - 1);
                }
                chkCriteria = "";
            }


            foreach (ListItem item in chkState.Items)
            {
                if (item.Selected)
                {
                    states = states + "'" + item.Value + "',";
                    chkCriteria = chkCriteria + item.Text + ",";
                }
            }
            // States follow the same rules. chkCriteria is empty at this point, so it collects
            // only state names.
            if (states.Length > 1)
            {
                states = states.Substring(0, states.Length - 1);
                if (chkAllState.Checked)
                {
                    filtercriteria += " State:All";
                }
                else
                {
                    filtercriteria = filtercriteria + " State:" + chkCriteria.Substring(0, chkCriteria.Length - 1);
                }
                chkCriteria = "";
            }

            foreach (ListItem item in chkScheme.Items)
            {
                if (item.Selected)
                {
                    schemes = schemes + "'" + item.Value + "',";
                    // Scheme names are joined with semicolons in the criteria text, while the id
                    // list still uses commas.
                    chkCriteria = chkCriteria + item.Text + ";";
                }
            }
            if (schemes.Length > 1)
            {
                schemes = schemes.Substring(0, schemes.Length - 1);
                if (chkAllScheme.Checked)
                {
                    filtercriteria += " Scheme:All";
                }
                else
                {
                    filtercriteria = filtercriteria + " Scheme:" + chkCriteria.Substring(0, chkCriteria.Length - 1);
                }
                chkCriteria = "";
            }
            //----------End
          
            filtercriteria = filtercriteria + " " + lblDistributor.Text + " " + ddlDistributor.SelectedItem.Text + " ";
            // The selected item texts go into the criteria text even when they are the All
            // entries.
            filtercriteria += " " + lblDivision.Text + " " + ddlDivision.SelectedItem.Text + " ";

            // Index 0 is the All entry and is sent as an empty string instead of an id.
            if (ddlDistributor.SelectedIndex > 0)
            {
                distId = ddlDistributor.SelectedValue;
            }
            else
            {
                distId = "";
            }

            if (ddlDivision.SelectedIndex > 0)
            {
                divId = ddlDivision.SelectedValue;
            }
            else
            {
                divId = "";
            }
            // ShowAllInvoice is sent as the text 1 or 0; the same checkbox later picks the export
            // format in btnExport.
            if (chkAllInvoice.Checked)
            {
                showAllInvoice = "1";
                filtercriteria += " Show All Invoice = true";
            }
            else
            {
                showAllInvoice = "0";
            }

            // ddlActive values 1 and 2 add wording to the criteria and any other value adds none;
            // the value itself is always sent as the last parameter.
            if (ddlActive.SelectedValue == "1")
            {
                filtercriteria += " Active Scheme";
            }
            else if (ddlActive.SelectedValue == "2")
            {
                filtercriteria += " InActive Scheme";
            }

            // Kept in ViewState so btnExport can print the same criteria on a later postback.
            ViewState["strCriteria"] =filtercriteria;
           
            //----------End
            query = @"SET QUOTED_IDENTIFIER OFF exec prInvoiceWiseSchemeClosureReport ?,?,?,?,?,?,?,?,?,?";
            // ODBC binds parameters by position to the ? markers, so the AddWithValue calls must
            // stay in this order; their names play no part in matching. The dates are sent as the
            // raw textbox text.
            OdbcDataAdapter sqlAdap = new OdbcDataAdapter(query, sqlCon);
            // A timeout of 0 lets the procedure run without a time limit.
            sqlAdap.SelectCommand.CommandTimeout = 0;
            sqlAdap.SelectCommand.Parameters.AddWithValue("@UserId", Session["UserId"].ToString());
            sqlAdap.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
            sqlAdap.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDt.Text);
            sqlAdap.SelectCommand.Parameters.AddWithValue("@Regions", regions);
            sqlAdap.SelectCommand.Parameters.AddWithValue("@States", states);
            sqlAdap.SelectCommand.Parameters.AddWithValue("@Schemes", schemes);
            sqlAdap.SelectCommand.Parameters.AddWithValue("@DistributorId", distId);
            sqlAdap.SelectCommand.Parameters.AddWithValue("@DivisionId", divId);
            sqlAdap.SelectCommand.Parameters.AddWithValue("@ShowAllInvoice", showAllInvoice);
            sqlAdap.SelectCommand.Parameters.AddWithValue("@Active", ddlActive.SelectedValue);
            Session["ErrorPosition"] = "After EXEC prInvoiceWiseSchemeClosureReport";
            dtSpExecutionStartTime = DateTime.Now;
            // Fill opens and closes sqlCon itself when it is closed, so the finally block below
            // only acts on a connection left open.
            sqlAdap.Fill(dsReport);
            // Stored for paging and export. Tables[0] throws if the procedure returned no result
            // set, which lands in the catch.
            Session["ReportData"] = dsReport;
            Session["ColNo"] = dsReport.Tables[0].Columns.Count;
            BindData(dsReport);
            this.navigatorSetting(false);
            // The end time is taken after binding, so the logged duration covers the procedure
            // call plus grid binding.
            dtSpExecutionEndTime = DateTime.Now;
            TimeSpan TStimeDiff = dtSpExecutionEndTime - dtSpExecutionStartTime;
            // The audit entry carries the session id, the user id and the criteria text.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((String)Session["UserId"]), "Scheme Closure Report : " + filtercriteria, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));  
            // Report log line of quoted fields: report name, user name, run time, three empty
            // fields, criteria, start, end and current times, the duration as
            // hours:minutes:seconds without padding (e.g. 0:2:5), and the procedure call text.
            string strContent ="\"Scheme Closure Report\",\"" + (string)Session["UserName"] + "\",\"" + DateTime.Now + "\",\"" + string.Empty + "\",\"" + string.Empty + "\",\"" + string.Empty + "\",\"" + filtercriteria + "\",\"" + dtSpExecutionStartTime.ToString("T") + "\",\"" + dtSpExecutionEndTime.ToString("T") + "\",\"" + System.DateTime.Now.ToString("T") + "\",\"" + TStimeDiff.Hours + ":" + TStimeDiff.Minutes + ":" + TStimeDiff.Seconds + "\",\"" + query + "\" ";
            exp.WriteToReportLog(strContent);

        }
        catch (Exception ex)
        {

            exp.WriteToLog("SchemeClosureReport.aspx.cs :Go()Method", ex.ToString());
            // The user sees only this generic message; the details go to the log.
            lblError.Text = "Error while generating report.Please contact Administrator.";
        }
        finally
        {
            if (sqlCon.State == ConnectionState.Open)
            {
                sqlCon.Close();
            }
        }
    }

    /// <summary>
    /// Binds the DataSet to the grid, then puts a 15x15 flag image into any cell whose text is
    /// exactly D. A TableCell with child controls renders those instead of its Text, so the image
    /// takes the place of the letter. Errors are logged and shown as the generic message.
    /// </summary>
    private void BindData(DataSet ds)
    {
        try
        {
            dgReportGrid.DataSource = ds;
            dgReportGrid.DataBind();

            System.Web.UI.WebControls.Image imgDayOrVal = null;

          
            for (int i = 0; i < dgReportGrid.Items.Count; i++)
            {
                for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                {
                    if (dgReportGrid.Items[i].Cells[j].Text == "D")
                    {
                        imgDayOrVal = new System.Web.UI.WebControls.Image();
                        imgDayOrVal.ImageUrl = this.ResolveUrl("images/redFlagNew.jpg");
                        imgDayOrVal.Width = 15;
                        imgDayOrVal.Height = 15;
                        dgReportGrid.Items[i].Cells[j].Controls.Add(imgDayOrVal);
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
    /// Shows or hides all three navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// Each navigator passes the target page index as its CommandArgument. The handler rebinds from
    /// the session copy and refreshes ColNo, and it needs a prior run in this session because the
    /// session value is cast and used directly.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        dsReports = (DataSet)Session["ReportData"];
        Colno = dsReports.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        BindData(dsReports);

    }
    /// <summary>
    /// Same steps as dgLeftNav_Command for the centre navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        dsReports = (DataSet)Session["ReportData"];
        Colno = dsReports.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        BindData(dsReports);

    }
    /// <summary>
    /// Same steps as dgLeftNav_Command for the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        dsReports = (DataSet)Session["ReportData"];
        Colno = dsReports.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        BindData(dsReports);

    }

    /// <summary>
    /// Fields for the paging and export paths: the dates parsed in Page_Load, dsReports reloaded
    /// from Session, and the excel* style strings that fetchExcelCss sets before the HTML export
    /// uses them.
    /// </summary>
    private DateTime dtFromDate;
    private DateTime dtToDate;
    private DataSet dsReports;
    int Colno;
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;

    /// <summary>
    /// Rebinds the grid from the session copy, then writes the file to the temp folder, streams it
    /// back and deletes it. Reaching here without a report run leaves Session["ReportData"] null and the export
    /// fails.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        dsReports = (DataSet)Session["ReportData"];
        dgReportGrid.DataSource = dsReports;
        dgReportGrid.DataBind();
        Session["ErrorLocation"] = "Error in SchemeClosureReport.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            // ColNo is unboxed as an int; Go and the paging handlers set it.
            int iColumnNumber = (int)(Session["ColNo"]);
            Export oExport = new Export();

            // The file name joins the user name, the report name and a yyyyMMMddhhmmss timestamp
            // (abbreviated month name, 12-hour clock).
            string sFileName = (string)Session["UserName"] + "SchemeClosureReport" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string Header = "Scheme Closure Report";
            string strBrHeader = "";
            string strFinal = string.Empty;
            string path = string.Empty;
            string strCriteria = "FOR THE PERIOD " + txtFromDt.Text + " TO " + txtToDt.Text;

            strCriteria = strCriteria + " Generated on " + DateTime.Now;

            // Creates the Reports folder, but the file path below is in the temp folder and so is
            // not inside that folder.
            bool isExists = System.IO.Directory.Exists(Server.MapPath("Reports\\"));

            if (!isExists)
                System.IO.Directory.CreateDirectory(Server.MapPath("Reports\\"));

            path = Path.Combine(Path.GetTempPath(), sFileName);

            // A leftover file with the same name is removed first, because the HTML branch appends
            // to the file.
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);


            // Runs with show-all-invoice ticked export an HTML table that Excel opens as .xls.
            // Other runs build a workbook through Excel interop, with a sales rep dropdown column.
            if (chkAllInvoice.Checked)
            {
                StringWriter stw = new StringWriter();
                HtmlTextWriter htextw = new HtmlTextWriter(stw);
                strBrHeader = Export_Master_ExcelSchemeClosureReport(ConfigurationSettings.AppSettings["CompName"], Header, (string)ViewState["strCriteria"], strCriteria, "", (DataSet)Session["ReportData"], true, true);
                // AppendText creates the file, and the whole HTML goes out as one line.
                StreamWriter sw = System.IO.File.AppendText(path);
                sw.WriteLine(strBrHeader);
                sw.Close();
            }
            else
            {
                ExportSchemeClosureReportToExcel(sFileName, Header, (string)ViewState["strCriteria"], strCriteria, "", (DataSet)Session["ReportData"], path);
            }

            // The response is cleared so only the file bytes go out, and the temp file is deleted
            // once read. Response.End stops the page by throwing ThreadAbortException, which the
            // catch below logs before it is rethrown.
            HttpResponse response = HttpContext.Current.Response;
            response.ClearContent();
            response.Clear();
            response.ContentType = "application/xls";
            response.AddHeader("Content-Disposition", "attachment; filename=" + sFileName + ";");
            response.BinaryWrite(System.IO.File.ReadAllBytes(path));
            System.IO.File.Delete(path);
            response.Flush();
            Response.End();

     
        }
      

        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Builds the export as an HTML table string. A title table holds the report title, then, when
    /// isColumnHeader is set, rows for Control, WC and Criteria. A bordered table follows, with a
    /// two-row header grouping Group_Sub columns and one row per data row. btnExport passes both
    /// flags true, with Control, WC and Criteria set to the stored criteria, the period line and an
    /// empty string. Errors are logged.
    /// </summary>
    public string Export_Master_ExcelSchemeClosureReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno)
    {

        // Must run first, because the excel* style fields it sets appear in the tags below.
        fetchExcelCss();
        System.Collections.ArrayList Header1 = new System.Collections.ArrayList();
        System.Collections.ArrayList Header2 = new System.Collections.ArrayList();
        StringBuilder sb = null;
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "SchemeClosureReport, Export_Master_ExcelSchemeClosureReport Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_Master_ExcelSchemeClosureReport, Begin";
        String tempHead = "";
        string Head = string.Empty;
        int height = 0, tempHt = 0;


        try
        {

            // Gathers the distinct group prefixes and the distinct full names of underscored
            // columns into Header1 and Header2.
            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                String test = oDS.Tables[0].Columns[i].ColumnName.ToString();

                if (test.Contains("_"))
                {
                    Boolean fst = true;
                    Boolean snd = true;
                    string firsthead = FirstString(test);
                    string secondhead = test;

                    if (Header1.Count > 0)
                    {
                        for (int k = 0; k < Header1.Count; k++)
                        {
                            String value = (String)Header1[k];

                            if (value == firsthead)
                            {
                                fst = false;

                            }
                        }
                        if (fst == true)
                        {
                            Header1.Add(firsthead);
                        }

                    }
                    else if (Header1.Count == 0)
                    {
                        Header1.Add(firsthead);
                    }
                    if (Header2.Count > 0)
                    {

                        for (int l = 0; l < Header2.Count; l++)
                        {
                            String value = (String)Header2[l];

                            if (value == secondhead)
                            {
                                snd = false;

                            }
                        }
                        if (snd == true)
                        {
                            Header2.Add(secondhead);

                        }

                    }
                    else if (Header2.Count == 0)
                    {
                        Header2.Add(secondhead);

                    }
                }

            }
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();
            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // Opens the outer table, then a title table whose first cell spans every column;
                // the title row is closed inside the loop when isColumnHeader is set.
                sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "");
                for (int ia = 0; ia < oDS.Tables.Count; ia++)
                {
                    int rowCount = oDS.Tables[ia].Columns.Count;
                    // rowCount holds the column count of the table and sets the colspan of each
                    // title row.
                    if (isColumnHeader)
                    {
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + rowCount + " style=" + excelMainHeader.ToString() + ">" + Control + "");
                        sb.Append("</TD></tr>");

                        sb.Append("<tr><TD colspan=" + rowCount + " style=" + excelTitle.ToString() + ">" + WC + "");
                        sb.Append("</TD></tr>");

                        sb.Append("<tr><TD colspan=" + rowCount + " style=" + excelTitle.ToString() + ">" + Criteria + "");
                        sb.Append("</TD></tr>");
                        sb.Append("</table>");
                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        // First header row: plain columns span two rows, and a run of columns
                        // sharing a prefix gets one cell whose colspan counts the run. The next
                        // column's name decides when a run ends. Example: for Scheme, Q1_Qty,
                        // Q1_Value, Amount, Q1_Qty sets tempHead to Q1 and tempHt to 1; at
                        // Q1_Value the next name, Amount, has no underscore, so tempHt becomes 2
                        // and a Q1 cell with colspan 2 is written.
                        for (int i = 0; i < oDS.Tables[0].Columns.Count; i++)
                        {
                            CName = oDS.Tables[0].Columns[i].ColumnName.ToString().Trim();
                            if (CName.IndexOf("_") == -1)
                            {
                                sb.Append("<td rowspan = 2 style=" + excelHeader.ToString() + "> " + CName + "</td>  ");
                            }
                            else
                            {
                                String tempcounter = oDS.Tables[0].Columns[i + 1].ColumnName.ToString().Trim();
                                if (tempHt == 0)
                                {
                                    if (CName.IndexOf("_") > 0)
                                    {
                                        tempHead = CName.Substring(0, CName.IndexOf("_"));
                                    }
                                    tempHt++;
                                }
                                else
                                {
                                    if (tempcounter.IndexOf("_") == -1)
                                    {
                                        height = 1;
                                        tempHt++;
                                    }
                                    else if (tempcounter.Substring(0, tempcounter.IndexOf("_")) == tempHead)
                                    {
                                        tempHt++;
                                    }
                                    else
                                    {
                                        height = 1;
                                        tempHt++;
                                    }
                                }
                                if (height == 1)
                                {
                                    sb.Append("<td align=\"center\" colspan = " + tempHt + " style=" + excelHeader.ToString() + "> " + tempHead + "</td>  ");
                                    tempHt = 0;
                                    height = 0;
                                }

                            }
                        }
                        sb.Append("</tr>");

                        // Second header row: the part after the first underscore of each grouped
                        // column, in column order, beneath its group cell.
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int i = 0; i < oDS.Tables[0].Columns.Count; i++)
                        {
                            CName = oDS.Tables[0].Columns[i].ColumnName.ToString().Trim();

                            if (CName.IndexOf("_") > 0)
                            {
                                sb.Append("<td style=" + excelHeader.ToString() + "> " + CName.Substring(CName.IndexOf("_") + 1) + "</td>  ");
                            }
                        }
                        sb.Append("</tr>");


                    }
                    // Data rows. blnfound stops a row's remaining cells once a GRANDTOTAL or
                    // AVAILABILITY value is met, in the modes that check for it.
                    for (int j = 0; j <= oDS.Tables[ia].Rows.Count - 1; j++)
                    {
                        bool blnfound = false;
                        sb.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int i = 0; i <= oDS.Tables[ia].Columns.Count - 1; i++)
                        {
                            if (!blnfound)
                            {
                                Boolean blnNum = IsNumeric(oDS.Tables[ia].Rows[j][i].ToString());
                                string item_name = "";
                                // item_name is looked up only for titles containing SALES SUMMARY,
                                // using the column named in Session; for this report's title it
                                // stays empty.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string subtotalColName = (string)HttpContext.Current.Session["SalesSubTotal"];
                                    if (subtotalColName == null || subtotalColName == "")
                                    {
                                        item_name = "";
                                    }
                                    else
                                    {
                                        item_name = oDS.Tables[ia].Rows[j][subtotalColName].ToString();
                                    }
                                }
                                string itemcheck = oDS.Tables[ia].Rows[j][i].ToString();
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // With both flags set, a cell whose own text is SUBTOTAL
                                        // or GRANDTOTAL gets the total style, and the other cells
                                        // of that row use the plain layout.
                                        if (item_name == "SUBTOTAL" || itemcheck == "SUBTOTAL" || itemcheck == "GRANDTOTAL")
                                        {
                                            if (blnNum)
                                            {
                                                if (oDS.Tables[ia].Rows[j][i].ToString().Contains("."))
                                                {
                                                    sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[ia].Rows[j][i].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    // Whole numbers drop the two-decimal number format
                                                    // from the total style, so 12 is not shown as 12.00;
                                                    // values with a dot keep it.
                                                    sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[ia].Rows[j][i].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {

                                                // Text totals switch right alignment to left.
                                                sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[ia].Rows[j][i].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            if (blnNum)
                                            {
                                                if (oDS.Tables[ia].Rows[j][i].ToString().Contains("."))
                                                {
                                                    sb.Append("<td >" + oDS.Tables[ia].Rows[j][i].ToString() + "</td>");
                                                }
                                                else
                                                {

                                                    sb.Append("<td >" + oDS.Tables[ia].Rows[j][i].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // Text holding a colon is written whole when the
                                                // colon is at position 14 or 15, or when no :{
                                                // appears. Otherwise only the part after the first
                                                // colon is written: ab:{x} gives {x}.
                                                if (oDS.Tables[ia].Rows[j][i].ToString().IndexOf(":") >= 0)
                                                {
                                                    if (oDS.Tables[ia].Rows[j][i].ToString().IndexOf(":") != 14 && oDS.Tables[ia].Rows[j][i].ToString().IndexOf(":") != 15)
                                                    {
                                                        if (!oDS.Tables[ia].Rows[j][i].ToString().Contains(":{"))
                                                        {
                                                            sb.Append("<td align=left>" + oDS.Tables[ia].Rows[j][i].ToString().ToString() + "</td>");
                                                        }
                                                        else
                                                        {
                                                            sb.Append("<td align=left>" + oDS.Tables[ia].Rows[j][i].ToString().Substring(oDS.Tables[ia].Rows[j][i].ToString().IndexOf(":") + 1) + "</td>");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[ia].Rows[j][i].ToString().ToString() + "</td>");
                                                    }

                                                }
                                                else if (oDS.Tables[ia].Rows[j][i].ToString().IndexOf("}") >= 0)
                                                {
                                                    // Text with a } but no colon keeps what follows the
                                                    // first }, so {x}abc gives abc.
                                                    sb.Append("<td align=left>" + oDS.Tables[ia].Rows[j][i].ToString().Substring(oDS.Tables[ia].Rows[j][i].ToString().IndexOf("}") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[ia].Rows[j][i].ToString().ToString() + "</td>");
                                                }

                                            }
                                        }
                                    }
                                }

                                // Modes btnExport does not use: without a column header, the
                                // GRANDTOTAL column is skipped and a GRANDTOTAL or AVAILABILITY
                                // value ends the row; without isSrno, the SL column is skipped.
                                if (isSrno && (!isColumnHeader))
                                {
                                    if (oDS.Tables[ia].Columns[i].ColumnName != "GRANDTOTAL")
                                    {

                                        string val = oDS.Tables[ia].Rows[j][i].ToString();
                                        if (val == "GRANDTOTAL" || val == "AVAILABILITY")
                                        {
                                            blnfound = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[ia].Rows[j][i].ToString() + "</td>");
                                        }
                                    }
                                }
                                if (isSrno == false)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (oDS.Tables[ia].Columns[i].ColumnName != "SL")
                                        {
                                            sb.Append("<td >" + oDS.Tables[ia].Rows[j][i].ToString() + "</td>");
                                        }
                                    }
                                }
                                if (isSrno == false && (!isColumnHeader))
                                {
                                    if (oDS.Tables[ia].Columns[i].ColumnName != "SL" && oDS.Tables[ia].Columns[i].ColumnName != "GRANDTOTAL")
                                    {
                                        string val = oDS.Tables[ia].Rows[j][i].ToString();
                                        if (val == "GRANDTOTAL" || val == "AVAILABILITY")
                                        {
                                            blnfound = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[ia].Rows[j][i].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                        }
                        sb.Append("</tr>");
                    }
                }
                sb.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport Export Excel Function", ex.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Reads six style strings from Session and wraps each in double quotes for use as an attribute
    /// value; a missing entry yields an empty quoted value.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }

    /// <summary>
    /// True when the text parses as an int or, failing that, as a double under the current culture.
    /// 12 and 1.5 count as numeric; an empty string and abc do not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isNum;
        int n;
        isNum = int.TryParse(NDays, out n);
        if (!isNum)
        {
            double n2;
            isNum = double.TryParse(NDays, out n2);
        }
        return isNum;
    }

    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        string regions = string.Empty;

        foreach (ListItem item in chkRegion.Items)
        {
            if (item.Selected)
            {
                regions = regions + "'" + item.Value + "',";
            }
        }
    }

    /// <summary>
    /// Ticks or clears every scheme to match the All box; the scheme list is not re-queried.
    /// </summary>
    protected void chkAllScheme_CheckedChanged(object sender, EventArgs e)
    {

        bool selectOrDeselect = chkAllScheme.Checked;

        foreach (ListItem li in chkScheme.Items)
        {
            li.Selected = selectOrDeselect;
        }

    }

    /// <summary>
    /// Ticks or clears every region, then reloads the states. The first rebind loads all states,
    /// but FillStateData replaces it at once with the states in the ticked regions, so earlier
    /// state ticks are lost. The distributor list is not refreshed here.
    /// </summary>
    protected void chkAlRegion_CheckedChanged(object sender, EventArgs e)
    {
        bool selectOrDeselect = chkAllRegion.Checked;

        foreach (ListItem li in chkRegion.Items)
        {
            li.Selected = selectOrDeselect;
        }
        chkState.DataSource = null;
        chkState.DataBind();
        query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceState')";
        stateLevelName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
        query = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName + "";
        DataSet ds = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", query);
        chkState.DataSource = ds.Tables[0];
        chkState.DataTextField = "Name";
        chkState.DataValueField = "Id";
        chkState.DataBind();
        FillStateData();
    }

    /// <summary>
    /// Clears the grid so it shows no result for old filters and ticks or clears every state. It
    /// then refills distributors for the ticked states, or, when all are cleared, for the ticked
    /// regions or the user's areas.
    /// </summary>
    protected void chkAllState_CheckedChanged(object sender, EventArgs e)
    {

        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();

        bool selectOrDeselect = chkAllState.Checked;

        foreach (ListItem li in chkState.Items)
        {
            li.Selected = selectOrDeselect;
        }
        FillDistributor();
    }

    /// <summary>
    /// Refills the states for the ticked regions before the distributors. The rebind clears all
    /// state ticks, so FillDistributor then filters by region.
    /// </summary>
    protected void chkRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();

        FillStateData();
        FillDistributor();

    }

    /// <summary>
    /// Rebinds the state list to states whose region id is among the ticked regions, or to all
    /// states when none is ticked.
    /// </summary>
    private void FillStateData()
    {        
        query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceState')";
        stateLevelName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

        query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceRegion')";
        stateRegionName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

        String regions = string.Empty;

        chkState.DataSource = null;
        chkState.DataBind();

        foreach (ListItem item in chkRegion.Items)
        {
            if (item.Selected)
            {
                // Quotes are doubled before the value enters the IN list; R1 and R2 give 'R1','R2'
                // once the trailing comma is cut.
                regions = regions + "'" + item.Value.Replace("'", "''") + "',";
            }
        }

        DataSet ds;

        if (regions != "")
        {
            query = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null and "+ stateRegionName + "ID in(" + regions.Substring(0,(regions.Length-1)) + ") order by " + stateLevelName + "";
        }
        else
        {
            query = "select distinct " + stateLevelName + "ID as ID," + stateLevelName + " as NAME from AreaLevelMaster where " + stateLevelName + "ID is not null order by " + stateLevelName + "";
        }
        ds = genobj.FillCombo (ConfigurationSettings.AppSettings["ConnectionString"], "State", query);
        chkState.DataSource = ds.Tables[0];
        chkState.DataTextField = "Name";
        chkState.DataValueField = "Id";
        chkState.DataBind();
    }
   
    /// <summary>
    /// Rebinds the scheme list from SCHEMEMASTER by joining conditions that each end in AND: the
    /// user's area scope, the From and To dates when given, the active flag and the division. The
    /// last AND is cut before the query is wrapped. Failures log both the error and the query.
    /// </summary>
    private void FillSchemeData()
    {
        DataSet ds = new DataSet();

        string fromDate = string.Empty;
        string toDate = string.Empty;
        string scheme = string.Empty;
        string active = string.Empty;

        try
        {
            // Area scope: schemes whose area is above the session area or under any area mapped to
            // the login id. This clause is always present.
            query = " schemearea in(select areacode as Areaid from fnGetUserAreaParent('" + EscapeQuotes(Session["UserAreaID"]) + "') " +
                    " union SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeQuotes(Session["LoginId"]) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') and ";

            if (txtFromDt.Text.Trim() != "")
            {
                // Keeps schemes starting on or after the From date or running across it; the date
                // text is compared as entered.
                query += " (FromDate >='" + txtFromDt.Text.Trim().Replace("'", "''") + "' or '" + txtFromDt.Text.Trim().Replace("'", "''") + "' between FromDate and ToDate) and ";
            }

            if (txtToDt.Text.Trim() != "")
            {
                // Keeps schemes ending on or before the To date or running across it.
                query += " (ToDate <='" + txtToDt.Text.Trim().Replace("'", "''") + "' or '" + txtToDt.Text.Trim().Replace("'", "''") + "' between FromDate and ToDate) and ";
            }

            // An ddlActive value of 1 keeps Active = '1' and 2 keeps Active = '0'; any other value
            // adds no condition.
            if (ddlActive.SelectedValue == "1")
            {
                query += " Active ='1' and ";
            }
            else if (ddlActive.SelectedValue == "2")
            {
                query += " Active ='0' and ";
            }

            if (ddlDivision.SelectedIndex > 0)
            {
                // Division filter: each ITEM row of schemedetails holds a comma-separated item
                // list in ControlValue. That list is cast to XML with one M node per item, split
                // with nodes(), cut to 100 characters, stripped of quotes and matched to pitem
                // rows of the selected division. Example: 'I1','I2' becomes
                // <M>'I1'</M><M>'I2'</M>, giving item ids I1 and I2.
                query += " id in(select Scheme.schemeid from pitem," 
                    + " (SELECT A.[schemeid], REPLACE(Split.a.value('.', 'VARCHAR(100)'), '''', '') AS schemeItemId  FROM "
                    + " (SELECT [schemeid],CAST ('<M>' + REPLACE(ControlValue, ',', '</M><M>') + '</M>' AS XML) AS String FROM "
                    + " schemedetails where controlid ='ITEM') AS A CROSS APPLY String.nodes ('/M') AS Split(a)) as Scheme";
                query= query + " where pitem.itemid = Scheme.schemeItemId and pitem.divisionid='" + ddlDivision.SelectedValue.Replace("'", "''") + "') and ";              
            }

            if (query.Length > 0)
            {
                // Cutting the last four characters removes "and " from the trailing " and ",
                // leaving a space before Order by. The area clause keeps the query non-empty, so
                // this branch always runs.
                query = query.Substring(0, (query.Length-4));
                query = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where " + query + " Order by Name";
            }
            else
            {
                query = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER Order by Name";
                query += "Order by Name";
            }
            ds = genobj.FillCombo (ConfigurationSettings.AppSettings["ConnectionString"], "Scheme", query);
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
    /// A new From date changes which schemes match, so the scheme list is rebuilt and the grid and
    /// error text are cleared.
    /// </summary>
    protected void txtFromDt_TextChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        FillSchemeData();
        lblError.Text = string.Empty;
    }
    /// <summary>
    /// Same as the From date handler, for the To date.
    /// </summary>
    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        FillSchemeData();
        lblError.Text = string.Empty;
    }
  
    /// <summary>
    /// Rebinds the distributor list to distributors whose area lies under the ticked states, else
    /// under the ticked regions, else under the areas mapped to the login id, then adds the All
    /// entry. Failures log the error and the query.
    /// </summary>
    private void FillDistributor()
    {       

        DataSet ds = new DataSet();
        string regions = string.Empty;
        string states = string.Empty;
        string filterregion = string.Empty;
        string filterstates = string.Empty;

        try
        {
            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceState')";
            stateLevelName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            query = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='AreaUserRelevanceRegion')";
            stateRegionName = genobj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            foreach (ListItem item in chkRegion.Items)
            {
                if (item.Selected)
                {
                    regions = regions + "'" + item.Value + "',";
                    // Each ticked region adds one subquery followed by union; regions itself only
                    // records whether anything was ticked.
                    filterregion = filterregion + "select Areaid from dbo.AreaParentList where AreaParentId like '%" + item.Value.Replace("'", "''") + "%' union ";
                }
            }

            foreach (ListItem item in chkState.Items)
            {
                if (item.Selected)
                {
                    states = states + "'" + item.Value + "',";
                    filterstates = filterstates + "select Areaid from dbo.AreaParentList where AreaParentId like '%" + item.Value.Replace("'", "''") + "%' union ";
                }
            }
            query = "";
            query = "select distinct distributorid as id,distributor as contactperson from pdistributor where  ";
            // States take precedence, so once any state is ticked the regions are ignored.
            if (states != "")
            {
                if (filterstates.Length > 6)
                {
                    // Removes the last six characters, the word union and its following space,
                    // from the text that ends in " union ".
                    filterstates = filterstates.Substring(0, filterstates.Length - 6);
                    query = query + " areaid in(" + filterstates + ") ";
                }
            }
            else if (regions != "")
            {
                if (filterregion.Length > 6)
                {
                    filterregion = filterregion.Substring(0, filterregion.Length - 6);
                    query = query + " areaid in(" + filterregion + ") ";
                }
            }
            else
            {
                // With nothing ticked, distributors are limited to areas under any area mapped to
                // the login id; AreaParentId is matched as a substring with LIKE.
                query = query + " areaid in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeQuotes(Session["LoginId"]) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') " ;
            }
            query += " order by distributor";
            ds = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", query);
            ddlDistributor.DataSource = ds.Tables["DistributorMaster"];
            ddlDistributor.DataTextField = "ContactPerson";
            ddlDistributor.DataValueField = "Id";
            ddlDistributor.DataBind();

            Session["ErrorPosition"] = "After binding ddlDistributor";
            // Index 0 becomes the All entry, made from the label minus its last two characters; Go
            // sends an empty distributor id for it.
            ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

            ds.Dispose();
        }
       
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport FillDistributor Function", ex.ToString());
            exp.WriteToLog("SchemeClosureReport FillDistributor Function,query", query);
        }
        //---------End
    }
    
    /// <summary>
    /// Builds an Excel workbook through COM interop and saves it to filename. The Report sheet gets
    /// four merged title rows, a two-row grouped header, the data rows and a last column with a
    /// sales rep dropdown; a hidden, protected Data sheet feeds that dropdown. Errors are logged,
    /// and the finally blocks close Excel and release its COM objects.
    /// </summary>
    private void ExportSchemeClosureReportToExcel(string fileName, string ReportTitle, string Control, string WC, string Criteria, DataSet dsData, string filename)
    {
        Excel.Application excel = null;
        Excel.Workbook workbook = null;
        Excel.Worksheet worksheet = null;
        Excel.Worksheet tempWorksheet = null;
        Excel.Range Rng = null;
        string from = string.Empty;
        string to = string.Empty;
        int i = 1;
        // Zero-based index of the last column, which gets no values and carries the dropdown.
        int columncount = dsData.Tables[0].Columns.Count - 1;
        int n = 0;
        string query = string.Empty;
        string header = string.Empty;
        int tempSpan = 0, tempHt=0;
        int height = 0, fromCol = 0, cols = 0;
        string tempHead = string.Empty;
        string Head = string.Empty;
        string strSalesRep=string.Empty;
        System.Drawing.ColorConverter c = new System.Drawing.ColorConverter();

        try
        {
            excel = new Excel.Application();
            workbook = excel.Workbooks.Add(Type.Missing);
            // worksheet is still null here, so the new workbook's active sheet is used and renamed
            // Report.
            if (worksheet != null)
            {
                worksheet = (Excel.Worksheet)workbook.Worksheets.Add(Type.Missing, worksheet, Type.Missing, Type.Missing);
            }
            else
            {
                worksheet = (Excel.Worksheet)workbook.ActiveSheet;
            }

            //Adding Worksheet1 (Report)
            worksheet.Name = "Report";

            // The Data sheet goes after Report and holds the dropdown's source list.
            tempWorksheet = (Excel.Worksheet)workbook.Worksheets.Add(Type.Missing, worksheet, Type.Missing, Type.Missing);
            tempWorksheet.Name = "Data";

            // Each AreaUserRelevance row fills Data columns A to D with a running number, region
            // id, state id and sales rep name. n ends at the row count and sets the dropdown range
            // D1:Dn.
            query = "select RegionId,StateId,SalesRepName from AreaUserRelevance order by SalesRepName";
            DataSet ds = genobj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);

            if (ds.Tables.Count > 0)
            {
                for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                {
                    n = j + 1;
                    Rng = tempWorksheet.get_Range("A" + n.ToString(), "A" + n.ToString());
                    Rng.Value2 = n.ToString();
                    Rng = tempWorksheet.get_Range("B" + n.ToString(), "B" + n.ToString());
                    Rng.Value2 = ds.Tables[0].Rows[j][0].ToString();
                    Rng = tempWorksheet.get_Range("C" + n.ToString(), "C" + n.ToString());
                    Rng.Value2 = ds.Tables[0].Rows[j][1].ToString();
                    Rng = tempWorksheet.get_Range("D" + n.ToString(), "D" + n.ToString());
                    Rng.Value2 = ds.Tables[0].Rows[j][2].ToString();
                    strSalesRep = strSalesRep + ds.Tables[0].Rows[j][2].ToString() + ",";
                }
            }

            strSalesRep = strSalesRep.Substring(0, strSalesRep.Length - 1);


            //Adding Header
            from = "A" + i;
            // Title rows 1 to 4 are merged from column A to the last column and hold, in turn, the
            // title, Control, WC and Criteria. ConvertToColumnName turns the last index into
            // letters, so 4 gives E.
            to = ConvertToColumnName((dsData.Tables[0].Columns.Count - 1)) + i;
            Rng = worksheet.get_Range(from, to);
            Rng.Merge(false);
            Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            Rng.Value2 = ReportTitle;

            Rng.Font.Name = "Verdana";
            Rng.Font.Size = "10";
            Rng.Font.Bold = true;
            i++;

            from = "A" + i;
            to = ConvertToColumnName((dsData.Tables[0].Columns.Count - 1)) + i;
            Rng = worksheet.get_Range(from, to);
            Rng.Merge(false);
            Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            Rng.Value2 = Control;
            
            Rng.Font.Name = "Verdana";
            Rng.Font.Size = "10";
            Rng.Font.Bold = true;
            i++;

            from = "A" + i;
            to = ConvertToColumnName((dsData.Tables[0].Columns.Count - 1)) + i;
            Rng = worksheet.get_Range(from, to);
            Rng.Merge(false);
            Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            Rng.Value2 = WC;
        
            Rng.Font.Name = "Verdana";
            Rng.Font.Size = "10";
            Rng.Font.Bold = true;
            i++;


            from = "A" + i;
            to = ConvertToColumnName((dsData.Tables[0].Columns.Count - 1)) + i;
            Rng = worksheet.get_Range(from, to);
            Rng.Merge(false);
            Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            Rng.Value2 = Criteria;
           
            Rng.Font.Name = "Verdana";
            Rng.Font.Size = "10";
            Rng.Font.Bold = true;
            i++;

            // Header rows 5 and 6, with i at 5 here. Plain columns are merged over both rows, and
            // the last column also gets width 50 when it is plain.
            for (int j = 0; j < dsData.Tables[0].Columns.Count; j++)
            {
                string testCol = dsData.Tables[0].Columns[j].ColumnName.ToString().Trim();

                if (testCol.IndexOf("_") == -1)
                {
                    from = ConvertToColumnName(j) + i;
                    to = ConvertToColumnName(j) + (i + 1);
                    Rng = worksheet.get_Range(from, to);
                    Rng.Merge(false);
                    Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    Rng.Value2 = testCol;

                    Rng.Font.Name = "Verdana";
                    Rng.Font.Size = "10";
                    Rng.Font.Bold = true;
                    Rng.Font.Color = ColorTranslator.ToOle(Color.White);
                    // Header cells use white bold Verdana text on a solid fill color with
                    // continuous borders.
                    Rng.Interior.Color = ColorTranslator.ToOle((Color)c.ConvertFromString("#249FDB"));
                    Rng.Cells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;

                    if (columncount == j)
                    {
                        Rng.EntireColumn.ColumnWidth = 50;
                    }


                }
                else
                {                  
                    // Grouped columns: fromCol marks where a run of one prefix starts. When the
                    // next name has no underscore or a different prefix, the group cell is merged
                    // from fromCol to this column in row 5, and this column's sub-name goes in row
                    // 6. Example: Scheme, Q1_Qty, Q1_Value, Rep merges B5:C5 as Q1, with Qty in B6
                    // and Value in C6.
                    string tempcounter = dsData.Tables[0].Columns[j + 1].ColumnName.ToString().Trim();
                    if (tempHt == 0)
                    {                        
                        fromCol = j;
                        if (testCol.IndexOf("_") > 0)
                        {
                            tempHead = testCol.Substring(0, testCol.IndexOf("_"));
                        }
                        tempHt++;
                    }
                    else
                    {
                        if (tempcounter.IndexOf("_") == -1)
                        {
                            height = 1;
                        }
                        else if (tempcounter.Substring(0, tempcounter.IndexOf("_")) == tempHead)
                        {
                            tempHt++;
                        }
                        else
                        {
                            height = 1;
                        }
                    }
                    // height flags that the current run ends at this column.
                    if (height == 1)
                    {
                        cols = j;
                        tempHt = 0;
                        height = 0;

                        from = ConvertToColumnName(fromCol) + i; ;
                        to = ConvertToColumnName(cols) + i;
                        Rng = worksheet.get_Range(from, to);
                        Rng.Merge(false);
                        Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        Rng.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        Rng.Value2 = tempHead;

                        Rng.Font.Name = "Verdana";
                        Rng.Font.Size = "10";
                        Rng.Font.Bold = true;
                        Rng.Font.Color = ColorTranslator.ToOle(Color.White);
                        Rng.Interior.Color = ColorTranslator.ToOle((Color)c.ConvertFromString("#249FDB"));
                        Rng.Cells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;

                        from = ConvertToColumnName(j) + (i + 1);
                        to = ConvertToColumnName(j) + (i + 1);
                        Rng = worksheet.get_Range(from, to);
                        Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        Rng.Value2 = testCol.Substring(testCol.IndexOf("_") + 1);
                        Rng.Font.Name = "Verdana";
                        Rng.Font.Size = "10";
                        Rng.Font.Bold = true;
                        Rng.Font.Color = ColorTranslator.ToOle(Color.White);
                        Rng.Interior.Color = ColorTranslator.ToOle((Color)c.ConvertFromString("#249FDB"));
                        Rng.Cells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;

                        //Adding Header for blank columns
                        if (testCol.IndexOf("_") == -1)
                        {
                            from = ConvertToColumnName(j) + i;
                            to = ConvertToColumnName(j) + (i + 1);
                            Rng = worksheet.get_Range(from, to);
                            Rng.Merge(false);
                            Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Rng.Value2 = testCol;

                            Rng.Font.Name = "Verdana";
                            Rng.Font.Size = "10";
                            Rng.Font.Bold = true;
                            Rng.Font.Color = ColorTranslator.ToOle(Color.White);
                            Rng.Interior.Color = ColorTranslator.ToOle((Color)c.ConvertFromString("#249FDB"));
                            Rng.Cells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                        }
                        else
                        {
                            // Keeps this column's prefix in tempHead; the next grouped column sets
                            // it again when it opens a new run.
                            tempHead = testCol.Substring(0, testCol.IndexOf("_"));
                        }
                    }
                    else
                    {                        

                        // Columns inside a run get only their sub-name, in row 6.
                        from = ConvertToColumnName(j) + (i + 1);
                        to = ConvertToColumnName(j) + (i + 1);
                        Rng = worksheet.get_Range(from, to);
                        Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        Rng.Value2 = testCol.Substring(testCol.IndexOf("_") + 1);
                        Rng.Font.Name = "Verdana";
                        Rng.Font.Size = "10";
                        Rng.Font.Bold = true;
                        Rng.Font.Color = ColorTranslator.ToOle(Color.White);
                        Rng.Interior.Color = ColorTranslator.ToOle((Color)c.ConvertFromString("#249FDB"));
                        Rng.Cells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                    }
                }
            }
            // Skips past both header rows, so data starts at row 7; j1 keeps that first data row
            // for the dropdown range.
            i++;
            i++;
            int j1 = i;
            //adding Values
            for (int j = 0; j < dsData.Tables[0].Rows.Count; j++)
            {
                for (int k = 0; k < dsData.Tables[0].Columns.Count; k++)
                {
                    from = ConvertToColumnName(k) + i;
                    Rng = worksheet.get_Range(from, from);
                    Rng.Font.Name = "Verdana";
                    Rng.Font.Size = "9";
                    // Values are written as text, and the last column stays blank for the
                    // dropdown.
                    if (columncount != k)
                    {
                        Rng.Value2 = dsData.Tables[0].Rows[j][k].ToString();
                    }
                }
                
                i++;
            }
            // List source formula pointing at column D of the Data sheet, e.g. ='Data'!$D$1:$D$3
            // for three sales reps.
            string strFindValSalesRep = "='" + tempWorksheet.Name + "'" + "!$D$1:$D$" + n;

            Rng = worksheet.get_Range(ConvertToColumnName(columncount) + j1, ConvertToColumnName(columncount) + (i - 1));
            // Validation covers the last column from the first to the last data row; any earlier
            // rule is removed before the list rule is added.
            Rng.Validation.Delete();
            //Add data validation rule
            Rng.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Excel.XlDVAlertStyle.xlValidAlertInformation, Excel.XlFormatConditionOperator.xlBetween, strFindValSalesRep, "");

            Rng.Copy(Type.Missing);
            Rng.Validation.IgnoreBlank = true;
            Rng.Validation.InCellDropdown = true;
            // With ShowError false, a value outside the list can be typed; the cells are unlocked
            // and widened to 50.
            Rng.Validation.ShowError = false;
            Rng.Locked = false;
            Rng.EntireColumn.ColumnWidth = 50;
            // The Data sheet is protected with the configured password and hidden, so the list
            // source is not edited in place.
            tempWorksheet.Protect(ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
            tempWorksheet.Visible = Excel.XlSheetVisibility.xlSheetHidden;
                   
            worksheet.Activate();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ExportSchemeClosureReportToExcel Function", ex.ToString());
        }
        finally
        {
            try
            {
                // Closing with SaveChanges true writes the workbook to filename; DisplayAlerts
                // false keeps Excel from prompting while it closes.
                if (workbook != null)
                    workbook.Close(true, filename, Type.Missing);           
                if (excel != null)
                {
                    excel.DisplayAlerts = false;
                    excel.Workbooks.Close();
                    excel.Quit();
                }
            }
            finally
            {
                // Releasing each COM reference and forcing a collection lets the Excel process
                // exit; this inner finally runs even when closing throws.
                ReleaseCom(Rng);
                ReleaseCom(tempWorksheet);
                ReleaseCom(worksheet);
                ReleaseCom(workbook);
                ReleaseCom(excel);
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
    }

    /// <summary>
    /// Releases the runtime callable wrapper when the object is a COM object; null and non-COM
    /// objects are ignored.
    /// </summary>
    private static void ReleaseCom(object o)
    {
        if (o != null && Marshal.IsComObject(o))
            Marshal.ReleaseComObject(o);
    }

    /// <summary>
    /// Alphabet used as the digit set for column letters.
    /// </summary>
    private const string _letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    /// <summary>
    /// Turns a zero-based column index into an Excel column name, counting in base 26 with each
    /// digit after the first shifted by one. 0 gives A and 25 gives Z. For 26, 26 % 26 = 0 gives A
    /// and 26 / 26 = 1; then 1 - 1 = 0 gives another A, so the result is AA. 52 gives BA.
    /// </summary>
    public string ConvertToColumnName(int value)
    {
        var sb = new StringBuilder();
        do
        {
            if (sb.Length > 0)
                value--;

            sb.Insert(0, _letters[value % _letters.Length]);
            value /= _letters.Length;
        }
        while (value > 0);
        return sb.ToString();
    }

    /// <summary>
    /// A state change clears the grid and narrows the distributors to the ticked states.
    /// </summary>
    protected void chkState_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();

        FillDistributor();
    }
    /// <summary>
    /// The active flag changes which schemes match, so the grid is cleared and the scheme list
    /// rebuilt.
    /// </summary>
    protected void ddlActive_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        FillSchemeData();
    }
    /// <summary>
    /// A new division narrows the schemes to those holding its items; the grid and error text are
    /// cleared.
    /// </summary>
    protected void ddlDivision_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        FillSchemeData();
        lblError.Text = string.Empty;
    }
}
