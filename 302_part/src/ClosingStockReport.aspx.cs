/*
 * Serves a closing-stock report page for the user's area. On first load it fills branch and
 * distributor drop-downs limited to the area id held in session, and changing the branch refills
 * the distributor list. The Go button builds a grouped SQL query with positional ODBC parameters,
 * against either the own-stock tables or the competition tables. It binds the result to a paged
 * grid and keeps the DataSet and a criteria text in session. The navigator commands rebind pages
 * from that stored DataSet without querying again. The Excel button turns the same DataSet into an
 * HTML table file beside the page, may have Excel resave it as a workbook, and opens it in a
 * browser window.
 */
#region [.NameSpaces.]

using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Drawing;
using System.Configuration.Provider;
using System.Web.Management;
using System.Web.Configuration;
using CLImport;

#region [Excel ]
using System.Runtime.InteropServices;
using System.Net.Mail;
#endregion

#region [For Image]
using System.Drawing.Imaging;
using System.Data.SqlClient;
using System.Drawing.Printing;
#endregion

#endregion [.NameSpaces.]

/// <summary>
/// Handlers share state only through session: btnGo_Click writes dsClosingStock and Criteria, and
/// paging, reset and export read or clear them. LoginId, UserAreaID, UserName, CompName, IsExcel
/// and the excel* style keys are only read here.
/// </summary>
public class ClosingStockReport : System.Web.UI.Page
{
    #region Controls

    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label lblBranch;
    protected System.Web.UI.WebControls.DropDownList ddlBranch;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlTableName;
    protected System.Web.UI.WebControls.CheckBox chkIncludeItemCode;
    protected System.Web.UI.WebControls.Label lblFromdate;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderFrom;
    protected System.Web.UI.WebControls.Label lblToDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderTo;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Label lblError;
    protected System.Web.UI.HtmlControls.HtmlTable tblClosingStock;
    protected System.Web.UI.WebControls.DataGrid dgClosingStockReport;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm frmClosingStock;

    #endregion

    #region Declaration

    /// <summary>
    /// genClass.FillCombo supplies the data source for both drop-downs, and export.WriteToLog
    /// receives every logged error and trace line in this page.
    /// </summary>
    GenClass genClass = new GenClass();
    Export export = new Export();

    /// <summary>
    /// Read from session on every request, so each handler has them; strUserAreaId scopes every
    /// query to areas whose AreaParentId contains it.
    /// </summary>
    String strLoginId = String.Empty;
    String strUserAreaId = String.Empty;

    /// <summary>
    /// Built by btnGo_Click as comma-ended "label: value," pairs and saved in Session["Criteria"].
    /// btnExcel_Click reloads it from session because page fields start empty on each request.
    /// </summary>
    String strCriteria = String.Empty;
    /// <summary>
    /// Read when the page object is constructed; Page_Load declares a local of the same name, and
    /// the other methods read AppSettings directly.
    /// </summary>
    String connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    #endregion

    #region [Paging.]
    /// <summary>
    /// Set from session in each navigator handler only to compute Session["Pages"]; like any page
    /// field they start at zero on each request.
    /// </summary>
    int Olds;
    int PageCount;

    #endregion

    #region " Generating Excel"

    /// <summary>
    /// Quoted style strings filled by fetchExcelCss and placed after "style=" by
    /// Export_Master_Excel, so fetchExcelCss must run before any markup is built.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;

    #endregion

    #region Page Load

    /// <summary>
    /// Reads the user's login and area from session on every request, but fills the drop-downs only
    /// on the first one.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection Conn = new OdbcConnection(connectionString);

        strLoginId = ((string)(Session["LoginId"]));
        strUserAreaId = ((string)(Session["UserAreaID"]));

        // On postbacks the drop-downs keep their items and selection through view state, so
        // refilling them here would discard the user's choice.
        if (!Page.IsPostBack)
        {
            #region [Branch Dropdown..]

            // Distinct branches of distributors in areas whose AreaParentId contains the user's
            // area id; for example, area id A1 gives the pattern '%A1%'. EscapeSql keeps any quote
            // in the id inside the literal.
            ddlBranch.DataSource = genClass.FillCombo(connectionString, "", "select distinct branchid as Id,branch as Name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + EscapeSql(strUserAreaId) + "%')) order by Branch");
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();

            //to show default Select after the databind :START
            ListItem lst = new ListItem("Select Branch", "");
            // The placeholder sits at index 0 with an empty value: getDistributor reads index 0 as
            // no branch, and btnGo_Click reads the empty value as no branch filter.
            ddlBranch.Items.Insert(0, lst);

            #endregion [Branch Dropdown..]

            #region [Distributor Dropdown..]

            // Lists every distributor in the user's areas; the list narrows to one branch only
            // after getDistributor runs.
            ddlDistributor.DataSource = genClass.FillCombo(connectionString, "", "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + EscapeSql(strUserAreaId) + "%')) order by distributor ASC");
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();

            //to show default Select after the databind :START
            ListItem lsd = new ListItem("Select Distributor", "");
            // Same placeholder role for the distributor: its empty value adds no distributor
            // condition in btnGo_Click.
            ddlDistributor.Items.Insert(0, lsd);

            #endregion [Distributor Dropdown..]

            #region [NavigatorSetting]
            // Navigators stay hidden until a query returns rows.
            navigatorSetting(false);// false: dont show;
            #endregion [NavigatorSetting]

        }
    } 
    #endregion Page Load

    #region " SELECTION CHANGE"
    /// <summary>
    /// Handles branch changes by rebuilding the distributor list for the chosen branch.
    /// </summary>
    protected void ddlBranch_SelectedValueChange(Object sender, EventArgs e)
    {
        getDistributor();
    }

    /// <summary>
    /// Rebuilds the distributor drop-down: with a branch chosen it lists distinct distributors of
    /// that branch within the user's areas, otherwise all distinct distributors in those areas.
    /// </summary>
    protected void getDistributor()
    {
        string strWhereClause = string.Empty;
        string strsql = string.Empty;
        try
        {
            // Index 0 is the placeholder; any other index adds a BranchId condition, with the
            // value quoted through EscapeSql.
            if (ddlBranch.SelectedIndex != 0)
            {
                strWhereClause = strWhereClause + " where PDistributor.BranchId ='" + EscapeSql(ddlBranch.SelectedValue) + "'";
            }
            // The area condition is joined with "and" after the branch WHERE clause, or opens its
            // own WHERE when there is none, so both forms give one valid WHERE clause.
            if (strWhereClause != "")
            {
                strsql = "select distinct distributorid as id,distributor as name from PDistributor" + strWhereClause + " and AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + EscapeSql(strUserAreaId) + "%')) order by distributor ASC";
            }
            else
            {
                strsql = "select distinct distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + EscapeSql(strUserAreaId) + "%')) order by distributor ASC";
            }

            ddlDistributor.DataSource = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strsql);
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();

            // DataBind replaces the list's items, so the placeholder has to be inserted again
            // after each rebind.
            ListItem lsd = new ListItem("Select Distributor", "");
            ddlDistributor.Items.Insert(0, lsd);
        }
        catch (Exception ex)
        {
            // Errors are only logged, preferring the inner exception's message; nothing is shown
            // to the user.
            export.WriteToLog("ClosingStockReport: getDistributor()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }

    /// <summary>
    /// Doubles every single quote so the value stays inside the '...' literal it is placed in; for
    /// example, a'b becomes a''b. A null value comes back as null.
    /// </summary>
    private static string EscapeSql(string strValue)
    {
        return strValue == null ? null : strValue.Replace("'", "''");
    }
    #endregion " SELECTION CHANGE"

    #region Go Click

    /// <summary>
    /// Runs the report: it collects filters from the form, builds the query text and a matching
    /// ordered parameter list, fills a DataSet, binds page one of the grid and stores the DataSet
    /// and criteria text in session.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Starts a new result on page one, so an index left from an earlier, longer result is not
        // applied to it.
        dgClosingStockReport.CurrentPageIndex = 0;
        OdbcConnection cnn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        DataSet ds = new DataSet();

        String strQuery = String.Empty;
        String strToDate = string.Empty;
        String strFromDate = string.Empty;
        String strDistributorId = string.Empty;
        String strBranchName = string.Empty;
        String strBranchId = string.Empty;
        String strDistributorName = string.Empty;
        String strTableName = String.Empty;
        String strItemTableName = String.Empty;

        String strDistributorCategory = string.Empty;
        ArrayList alParams = new ArrayList();

        try
        {
            #region " GETTING VALUES "

                strDistributorId = ddlDistributor.SelectedValue;
                strBranchId = ddlBranch.SelectedValue;
                // ListItem.ToString returns the item's Text, so these hold the display names used
                // in the criteria text, while the selected values go into the query parameters.
                strBranchName = ddlBranch.SelectedItem.ToString();

                strFromDate = txtFromDate.Text.ToString();
                strToDate = txtToDate.Text.ToString();

                strDistributorName = ddlDistributor.SelectedItem.ToString();

            // Index 0 selects the own ClosingStock and PItem tables, and any other index selects
            // the competition tables. Table names come only from these literals, since they are
            // concatenated into the SQL.
            if (ddlTableName.SelectedIndex == 0)
            {
                strTableName = "ClosingStock";
                strItemTableName = "PItem";
            }
            else
            {
                strTableName = "CompetitionClosingStock";
                strItemTableName = "PItemCompetition";
            }

            // The checkbox adds ItemCode to both the select and the group-by lists, and it also
            // starts the criteria text.
            bool bIncludeItemCode;
            if (chkIncludeItemCode.Checked)
            {
                bIncludeItemCode = true;
                strCriteria = "Include Item Code: Yes,";
            }
            else
            {
                bIncludeItemCode = false;
                strCriteria = "Include Item Code: No,";
            }
                            // QUERY
                
            strQuery = "select " + strTableName + ".DistributorId,PDistributor.Distributor," + strTableName + ".ItemId," + strItemTableName + ".Item," + strItemTableName + ".ItemAlias,";
            if (bIncludeItemCode)
            {
                strQuery += "ItemCode,";
            }
            // Each row's ClosingStock is divided by bpc before summing per group; for example,
            // rows of 24 and 12 with bpc 12 sum to 3. The area condition holds the first ?
            // placeholder.
            strQuery += "ClosingAsOnDate,sum(ClosingStock/bpc) as ClosingStock,StockInTransit,TruckWaiting,InterDepotTranfer"
                     + " from " + strTableName + ",Pdistributor," + strItemTableName
                     + " where " + strTableName + ".distributorid=Pdistributor.distributorid and " + strItemTableName + ".ItemId=" + strTableName + ".itemid"
                     + " and PDistributor.AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ?)";
            // ODBC binds ? markers by position, so each alParams.Add must happen in the same order
            // its ? is appended. The % wrapping gives the same substring match as the drop-down
            // queries.
            alParams.Add("%" + strUserAreaId + "%");

                    // Empty values, from a placeholder or a blank text box, add nothing. Each
                    // filter appends its condition, its parameter and its criteria label together;
                    // for example, branch B1 and distributor D1 without item code give "Include
                    // Item Code: No,Branch: B1,Distributor: D1,".
                    if (!string.IsNullOrEmpty(strBranchId))
                    {
                        strQuery = strQuery + " and branchid=?";
                        alParams.Add(strBranchId);
                        strCriteria = strCriteria + "Branch: " + strBranchName + ",";
                    }
                    if (!string.IsNullOrEmpty(strDistributorId))
                    {
                        strQuery = strQuery + " and " + strTableName + ".distributorid=?";
                        alParams.Add(strDistributorId);
                        strCriteria = strCriteria + "Distributor: " + strDistributorName + ",";
                    }

                    // The dates go in as the typed text, and the database converts them for
                    // comparison; both bounds are inclusive.
                    if (!string.IsNullOrEmpty(strFromDate))
                      {
                          strQuery = strQuery + " and ClosingAsOnDate >=?";
                          alParams.Add(strFromDate);
                          strCriteria = strCriteria + "From Date: " + strFromDate + ",";
                      }
                    if (!string.IsNullOrEmpty(strToDate))
                      { 
                          strQuery = strQuery + " and ClosingAsOnDate <=?";
                          alParams.Add(strToDate);
                          strCriteria = strCriteria + "To Date: " + strToDate + ",";
                      }
                // Every non-aggregated select column is listed here; ItemCode is appended only
                // when it was selected, keeping the select and group-by lists in step.
                strQuery = strQuery + " group by " + strTableName + ".DistributorId,PDistributor.Distributor," + strTableName + ".ItemId," + strItemTableName + ".Item," + strItemTableName + ".ItemAlias,ClosingAsOnDate,StockInTransit,TruckWaiting,InterDepotTranfer ";
                if (bIncludeItemCode)
                {
                   strQuery += ",ItemCode ";  
                }
                // Rows come back sorted by item name from the chosen item table.
                strQuery = strQuery + "  order by " + strItemTableName + ".Item "; 
              
            #endregion

            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }

            // Only the SQL text with its ? markers is logged, not the parameter values.
            export.WriteToLog("ClosingStockReport: Query", strQuery);
            cnn.Open();
            
            // Parameters are added in the order collected; each is named "?" because ODBC matches
            // them by position, not by name.
            OdbcDataAdapter Adp = new OdbcDataAdapter(strQuery, cnn);
            foreach (object oParam in alParams)
            {
                Adp.SelectCommand.Parameters.AddWithValue("?", oParam);
            }
            // A timeout of 0 removes the time limit, so a wide date range waits until the database
            // finishes.
            Adp.SelectCommand.CommandTimeout = 0;
            Adp.Fill(ds);

            // The DataGrid pages through the DataSet's first table using its own page size.
            dgClosingStockReport.DataSource = ds;
            dgClosingStockReport.DataBind();
            // The criteria text is saved even when the query returns no rows.
            Session["Criteria"] = strCriteria;

             // Items.Count is the row count on the current page, so navigators show only when page
             // one has rows.
             if (dgClosingStockReport.Items.Count != 0)
              {
                  navigatorSetting(true);//true to display
              }
              else
              {
                  navigatorSetting(false);
              }

              // Keeping the DataSet lets the navigator handlers and the Excel export reuse this
              // result without running the query again.
              Session["dsClosingStock"] = ds;

              if (cnn.State == ConnectionState.Open)
              {
                  cnn.Close();
              }
        }
        catch (Exception ex)
        {
            // Any failure closes the connection and logs the inner exception's message when
            // present.
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            export.WriteToLog("ClosingStockReport: btnGo_Click()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
        finally
        {
            // Closing again here ensures the connection is closed on every path, success or
            // failure.
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
        }
    }

    /// <summary>
    /// Shows or hides the three navigator controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion

    #region Nav Events

    /// <summary>
    /// CommandArgument carries the target page index, and BindGrid rebinds the stored DataSet so
    /// the grid renders that page.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgClosingStockReport.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        BindGrid();

        // Stores the page index, the page count and the row count of the page just shown.
        Session["ClosingStockPgIndex"] = dgClosingStockReport.CurrentPageIndex;
        Session["ClosingStockPgCount"] = dgClosingStockReport.PageCount;
        Session["OldDataSet"] = dgClosingStockReport.Items.Count;

        PageCount = (Convert.ToInt32((Session["ClosingStockPgCount"]))); //init
        Olds = (Convert.ToInt32((Session["OldDataSet"])));
        // Pages is page count times rows on the current page: 5 pages showing 20 rows gives 100,
        // while a last page of 7 rows gives 35.
        Session["Pages"] = PageCount * Olds;

    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, for the centre navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgClosingStockReport.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        BindGrid();

        Session["ClosingStockPgIndex"] = dgClosingStockReport.CurrentPageIndex;
        Session["ClosingStockPgCount"] = dgClosingStockReport.PageCount;
        Session["OldDataSet"] = dgClosingStockReport.Items.Count;

        PageCount = (Convert.ToInt32((Session["ClosingStockPgCount"])));
        Olds = (Convert.ToInt32((Session["OldDataSet"])));
        Session["Pages"] = PageCount * Olds;

    }
    /// <summary>
    /// Same steps as dgLeftNav_Command, for the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgClosingStockReport.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        BindGrid();

        Session["ClosingStockPgIndex"] = dgClosingStockReport.CurrentPageIndex;
        Session["ClosingStockPgCount"] = dgClosingStockReport.PageCount;
        Session["OldDataSet"] = dgClosingStockReport.Items.Count;

        PageCount = (Convert.ToInt32((Session["ClosingStockPgCount"])));
        Olds = (Convert.ToInt32((Session["OldDataSet"])));
        Session["Pages"] = PageCount * Olds;

    }

    /// <summary>
    /// Rebinds the DataSet saved by btnGo_Click; callers set CurrentPageIndex first so the bind
    /// renders that page.
    /// </summary>
    private void BindGrid()
    {
        dgClosingStockReport.DataSource = (DataSet)Session["dsClosingStock"];
        dgClosingStockReport.DataBind();
    }

    #endregion

    #region ReSet

    /// <summary>
    /// Clears the stored result, the branch, distributor and date filters, the grid, the navigators
    /// and the item-code checkbox; ddlTableName keeps its selection.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        // With the stored DataSet gone, paging and export no longer see the previous result.
        Session["dsClosingStock"] = null;

        // Index 0 is each list's placeholder; the distributor list keeps the items from the last
        // branch change.
        ddlDistributor.SelectedIndex = 0;
        ddlBranch.SelectedIndex = 0;
        txtFromDate.Text = String.Empty;
        txtToDate.Text = String.Empty;

        // Binding null empties the grid.
        dgClosingStockReport.DataSource = null;
        dgClosingStockReport.DataBind();
        dgCenterNav.Visible = false;
        dgLeftNav.Visible = false;
        dgRightNav.Visible = false;
        chkIncludeItemCode.Checked = false;
    }
    #endregion

    #region Generate Excel
    /// <summary>
    /// Exports the stored result. It writes an HTML table built by Export_Master_Excel into a .xls
    /// file in the page's folder, lets SaveAsExcel convert it when IsExcel is true, and then opens
    /// the file in a browser window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        DataSet dsNew = new DataSet();
        String FName = String.Empty;
        string strHeader = String.Empty;
        string sPath = String.Empty;
        string ReportTitle = String.Empty;
        string Compname = String.Empty;
        string strTextFile = String.Empty;

        try
        {
            // The name joins the session user name, fixed text, a timestamp in yyyyMMMddhhmmss
            // format (three-letter month, 12-hour clock) and .xls. Round-tripping Now through a
            // string drops fractions of a second.
            FName = ((string)(Session["UserName"])) + "_ClosingStockReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            ReportTitle = "Closing Stock Report";
            // MapPath on a bare name places the file in the page's folder, which is why the
            // startup script can open it by that bare name as a relative URL.
            sPath = Server.MapPath(FName);
            dsNew = ((DataSet)(Session["dsClosingStock"]));

            Compname = ((string)(Session["CompName"]));
            // The criteria are reloaded from session because the field was reset for this request.
            strCriteria = ((string)(Session["Criteria"]));

            strTextFile = String.Empty;

            // Deleting any existing file first means AppendText below starts a new file rather
            // than adding to an old one with the same name.
            if (File.Exists(sPath))
            {
                File.Delete(sPath);
            }

            StringWriter stw = new StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);

            // WC and Criteria are passed empty and both flags true, so the header rows are written
            // and every cell takes the formatted path.
            strTextFile = Export_Master_Excel(Compname, ReportTitle, strCriteria, "", "", dsNew, true, true);

            // The file holds HTML markup under an .xls extension until SaveAsExcel converts it.
            StreamWriter sw = File.AppendText(sPath);
            sw.WriteLine(strTextFile);
            sw.Close();

            export.WriteToLog("ClosingStockReport: btnExcel_Click()", "Before SaveAsExcel");
            // Session IsExcel must hold text Convert.ToBoolean accepts, such as "True"; if the key
            // is missing, ToString on null throws, the catch logs it, and no window opens.
            if (Convert.ToBoolean(Session["IsExcel"].ToString()) == true)
            {
                SaveAsExcel(sPath);
            }
            export.WriteToLog("ClosingStockReport: btnExcel_Click()", "After SaveAsExcel");

            // The startup script opens the file in a new window. Registering it under the key
            // "clientScript" adds it at most once per request.
            string strExportScript = "<script language=JavaScript>window.open('" + FName + "','ClosingStockReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strExportScript);
            }

            export.WriteToLog("ClosingStockReport: btnExcel_Click()", "Download");

        }
        catch (Exception ex)
        {
            // Any failure in the export is logged, and the user gets no window.
            export.WriteToLog("ClosingStockReport: btnExcel_Click()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }

    }

    /// <summary>
    /// Opens the HTML file in Excel through COM and saves it to the same path in native workbook
    /// format, so the window opens a real workbook. Every failure is logged, not thrown.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        Excel.Application xlApp = null;
        Excel.Workbook xlWorkBook = null;
        OdbcConnection connection_machine = null;
        try
        {
            string localMachine = ConfigurationSettings.AppSettings["ConnectionString"];
            connection_machine = new OdbcConnection(localMachine);

            // This connection is closed in the finally block.
            connection_machine.Open();

            // The settings query runs before Excel starts. If no row matches, ExecuteScalar
            // returns null, ToString throws, and the catch logs it, so the file stays HTML.
            OdbcCommand cmd_machine = new OdbcCommand("select name from settings where id='IsExcelErrorDebug'", connection_machine);
            String IsExcelErrorDebug = cmd_machine.ExecuteScalar().ToString();



            xlApp = new Excel.Application();
            // New workbooks get a single sheet.
            xlApp.SheetsInNewWorkbook = 1;

            xlWorkBook = xlApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                             Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // Alerts are turned off so saving over the file's own path raises no prompt, which
            // nobody on the server could answer.
            xlApp.DisplayAlerts = false;
            export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel()", " Before Excel Saving");

            // xlWorkbookNormal writes the native workbook format; xlLocalSessionChanges settles
            // any save conflict in favour of this session's changes.
            xlWorkBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange,
                                         Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel()", " After Excel Saving");




            xlApp.DisplayAlerts = true;

            // Closes with save to the same path, then closes all workbooks, quits and releases
            // both COM objects so no Excel process is left running.
            xlWorkBook.Close(true, strFilePath, Type.Missing);

            //release the objects
            xlApp.Workbooks.Close();
            xlApp.Quit();
            Marshal.ReleaseComObject(xlWorkBook);
            Marshal.ReleaseComObject(xlApp);
            // Nulling xlApp makes the finally block skip its Excel cleanup after success, so
            // nothing is closed or released twice.
            xlApp = null;
        }
        catch (COMException excep)
        {
            // COM failures log the path with the stack trace and the message, and are not
            // rethrown.
            export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + excep.StackTrace.ToString());
            export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + excep.Message.ToString());
        }
        catch (Exception ex)
        {
            export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            export.WriteToLog(" ClosingStockReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
        finally
        {
            // The settings connection is closed on every path.
            if (connection_machine != null)
            {
                connection_machine.Close();
            }
            // Excel cleanup 
            if (xlApp != null)
            {
                // Reached only when the try failed before xlApp was nulled; these cleanup calls
                // can themselves throw, and such an exception leaves the method.
                if (xlWorkBook != null)
                {
                    xlWorkBook.Close(true, strFilePath, Type.Missing);
                    Marshal.ReleaseComObject(xlWorkBook);
                }

                xlApp.Workbooks.Close();
                xlApp.Quit();

                Marshal.ReleaseComObject(xlApp);
                xlApp = null;
            }
        }
    }
    #endregion

    #region " Export To Text Function "
    /// <summary>
    /// Builds the export markup for every table in oDS. For each table it writes heading rows
    /// (company, title, generation time, Control, WC and Criteria), then a bordered grid with one
    /// header row and one row per data row. isSrno and isColumnHeader choose which cell rules
    /// apply, and the result is the HTML text.
    /// </summary>
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        string strTxt = "";
        // The style fields must be loaded before the markup below reads them.
        fetchExcelCss();
        StringBuilder strb = null;

        // These session entries mark how far the export has got.
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "ClosingStockReport, Export To Text Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter stw = new StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);

            strb = new StringBuilder();

            // A DataSet with no tables produces an empty string.
            if (oDS.Tables.Count > 0)
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // Opens the outer tables and the company cell; its colspan comes from the first
                // table's column count, and the company name is HTML-encoded.
                strb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + HttpUtility.HtmlEncode(CName));
                for (int t = 0; t < oDS.Tables.Count; t++)
                {
                    int Cols = oDS.Tables[t].Columns.Count;
                    // Each table gets its own heading rows, each spanning all of that table's
                    // columns, and then opens the bordered grid.
                    if (isColumnHeader == true)
                    {
                        strb.Append("<tr><TD colspan=" + Cols + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                        strb.Append("</TD></tr>");
                        strb.Append("<tr><TD colspan=" + Cols + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString());
                        strb.Append("</TD></tr>");
                        strb.Append("<tr><TD colspan=" + Cols + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                        strb.Append("</TD></tr>");
                        strb.Append("<tr><TD colspan=" + Cols + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                        strb.Append("</TD></tr>");

                        strb.Append("<tr><TD colspan=" + Cols + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                        strb.Append("</TD></tr></table>");
                        strb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        strb.Append("<tr style=" + excelHeader.ToString() + ">");

                        //FOR Header
                        for (int CH = 0; CH <= oDS.Tables[t].Columns.Count - 1; CH++)
                        {
                            string strValue = oDS.Tables[t].Columns[CH].ColumnName.ToString();
                            int intPos = 0;
                            TestMailImport objNew = new TestMailImport();
                            string strNega = strTxt;
                            if (!(strValue.Contains("-")) || !(strValue.Contains("-")))
                            {
                                if (strNega != null)
                                {
                                    if (strNega.Contains("BRAND") || strNega.Contains("BRANDALIAS") || strNega.Contains("ITEMALIAS") || strNega.Contains("ITEM"))
                                    {
                                        if (strValue.Contains("~"))
                                        {
                                            intPos = strValue.IndexOf("~");
                                            string strOutput = strValue.Substring(intPos + 1);
                                            strValue = strOutput;
                                        }
                                    }
                                }
                            }
                            // With isSrno true, the header text is stripped of ":{...}" markers
                            // before it is written.
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    string temtxt = oDS.Tables[t].Columns[CH].ColumnName.ToString();
                                    int pos = 0;
                                    // Each ":{...}" segment up to the first "}" becomes "-", and a
                                    // leading "-" is dropped: "A:{x}B" becomes "A-B", and
                                    // ":{x}Qty" becomes "-Qty", then "Qty".
                                    if (temtxt.IndexOf(":{") >= 0)
                                    {
                                        string strRemoveTillBrFor = "";
                                        while (temtxt.IndexOf(":{") >= 0)
                                        {
                                            intPos = temtxt.IndexOf("}");
                                            pos = temtxt.IndexOf(":{");
                                            strRemoveTillBrFor = temtxt.Substring(pos, intPos + 1 - pos);
                                            temtxt = temtxt.Replace(strRemoveTillBrFor, "-");
                                            if (temtxt.IndexOf("-") == 0)
                                            {
                                                pos = temtxt.IndexOf("-");
                                                strRemoveTillBrFor = temtxt.Substring(pos + 1);
                                                temtxt = strRemoveTillBrFor;
                                            }
                                        }

                                        // Once the segments are gone, every remaining colon is
                                        // removed: "a:b" becomes "ab".
                                        while (temtxt.IndexOf(":") >= 0)
                                        {
                                            strRemoveTillBrFor = temtxt.Substring(temtxt.IndexOf(":"), 1);
                                            strRemoveTillBrFor = temtxt.Replace(strRemoveTillBrFor, "");
                                            temtxt = strRemoveTillBrFor;
                                        }
                                        strb.Append("<td> " + HttpUtility.HtmlEncode(temtxt) + " </td>");
                                    }
                                    else if (temtxt.ToString().Contains("}"))
                                    {
                                        // A name with "}" but no ":{" keeps the text from its
                                        // first "}" and drops the braces: "{x}Qty" becomes "Qty".
                                        string remtxt = temtxt.Substring(temtxt.IndexOf('}'), temtxt.Length - temtxt.IndexOf('}'));
                                        strb.Append("<td> " + HttpUtility.HtmlEncode(remtxt.ToString().Replace("}", "").Replace("{", "")) + " </td>");
                                    }
                                    else
                                    {
                                        // Plain names are encoded unchanged; every column of this
                                        // report's query takes this path.
                                        strb.Append("<td> " + HttpUtility.HtmlEncode(temtxt.ToString()) + " </td>");
                                    }

                                }

                            }

                            // With isSrno false, every column header except SL is written as is.
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && oDS.Tables[t].Columns[CH].ColumnName != "SL") //Added excluding SL
                                {
                                    strb.Append("<td> " + HttpUtility.HtmlEncode(oDS.Tables[t].Columns[CH].ColumnName.ToString()) + " </td>");
                                }
                            }

                        }
                        strb.Append("</tr>");
                    }

                    // Each DataRow becomes one tr. In the flag combinations that check for them,
                    // boolSkip stops the rest of the row once a GRANDTOTAL or AVAILABILITY cell
                    // appears.
                    for (int i = 0; i <= oDS.Tables[t].Rows.Count - 1; i++)
                    {
                        bool boolSkip = false;
                        strb.Append("<tr>");

                        for (int j = 0; j <= oDS.Tables[t].Columns.Count - 1; j++)
                        {

                            if (boolSkip == false)
                            {
                                bool isNumeric;
                                string strSubTotalAsCol;
                                // IsNumeric decides between the number and text formatting rules
                                // below.
                                isNumeric = IsNumeric(oDS.Tables[t].Rows[i][j].ToString());
                                strSubTotalAsCol = "";
                                // Only a title containing SALES SUMMARY reads the subtotal column
                                // name from session; "Closing Stock Report" does not, so
                                // strSubTotalAsCol stays empty here.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    strSubTotalAsCol = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                    if (strSubTotalAsCol == null || strSubTotalAsCol == "")
                                    {
                                        strSubTotalAsCol = "";
                                    }
                                    else
                                    {
                                        strSubTotalAsCol = oDS.Tables[t].Rows[i][strSubTotalAsCol].ToString();
                                    }

                                }

                                string str;
                                str = oDS.Tables[t].Rows[i][j].ToString();

                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        // Cells in subtotal and grand-total rows use the total
                                        // style.
                                        if ((strSubTotalAsCol == "SUBTOTAL") || str == "SUBTOTAL" || str == "GRANDTOTAL")
                                        {
                                            if (isNumeric == true)
                                            {
                                                if (oDS.Tables[t].Rows[i][j].ToString().Contains("."))
                                                {
                                                    strb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[t].Rows[i][j].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    // Whole numbers drop "mso-number-format:0\.00;" from
                                                    // the style, so Excel does not force two decimals on
                                                    // them; a value like 12.50 keeps it.
                                                    strb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[t].Rows[i][j].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // Text cells in total rows swap right alignment for
                                                // left in the total style.
                                                strb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[t].Rows[i][j].ToString()) + "</td>");
                                            }
                                        }
                                        else if (isNumeric == true)
                                        {
                                            if (oDS.Tables[t].Rows[i][j].ToString().Contains("."))
                                            {
                                                strb.Append("<td >" + oDS.Tables[t].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                strb.Append("<td >" + oDS.Tables[t].Rows[i][j].ToString() + "</td>");
                                            }

                                        }
                                        else if (oDS.Tables[t].Rows[i][j].ToString().IndexOf(":") >= 0)
                                        {
                                            // When the first colon is at index 14 or 15, the whole
                                            // text is kept. When it is elsewhere and the text
                                            // contains ":{", only the part after the first colon
                                            // is kept: "k:{v}" gives "{v}".
                                            if ((oDS.Tables[t].Rows[i][j].ToString().IndexOf(":") != 14) && (oDS.Tables[t].Rows[i][j].ToString().IndexOf(":") != 15))
                                            {
                                                if (!(oDS.Tables[t].Rows[i][j].ToString().Contains(":{")))
                                                {
                                                    strb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[t].Rows[i][j].ToString().ToString()) + "</td>");
                                                }
                                                else
                                                {
                                                    strb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[t].Rows[i][j].ToString().Substring(oDS.Tables[t].Rows[i][j].ToString().IndexOf(":") + 1)) + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                strb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[t].Rows[i][j].ToString().ToString()) + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[t].Rows[i][j].ToString().IndexOf("}") >= 0)
                                        {
                                            // Text with "}" keeps what follows the first "}":
                                            // "{x}abc" gives "abc".
                                            strb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[t].Rows[i][j].ToString().Substring(oDS.Tables[t].Rows[i][j].ToString().IndexOf("}") + 1)) + "</td>");
                                        }
                                        else
                                        {
                                            strb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[t].Rows[i][j].ToString().ToString()) + "</td>");
                                        }
                                    }
                                }

                                // With isSrno true and no column headers, cells are written plain,
                                // the GRANDTOTAL column is left out, and a GRANDTOTAL or
                                // AVAILABILITY value ends the row.
                                if (isSrno == true && isColumnHeader == false && oDS.Tables[t].Columns[j].ColumnName != ("GRANDTOTAL")) //Added excluding Grand total
                                {
                                    string strName = oDS.Tables[t].Rows[i][j].ToString();
                                    if (strName == "GRANDTOTAL" || strName == "AVAILABILITY")
                                    {
                                        boolSkip = true;
                                    }
                                    else
                                    {

                                        strb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[t].Rows[i][j].ToString()) + "</td>");
                                    }
                                }
                                // With isSrno false and column headers, every cell except those in
                                // the SL column is written encoded.
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true && oDS.Tables[t].Columns[j].ColumnName != "SL") //Added excluding SL
                                    {
                                        strb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[t].Rows[i][j].ToString()) + "</td>");
                                    }

                                }

                                // With both flags false, the SL and GRANDTOTAL columns are left
                                // out, and a GRANDTOTAL or AVAILABILITY value ends the row.
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == false && oDS.Tables[t].Columns[j].ColumnName != "SL" && oDS.Tables[t].Columns[j].ColumnName != ("GRANDTOTAL")) //Added excluding Grand total
                                    {
                                        string strName = oDS.Tables[t].Rows[i][j].ToString();
                                        if (strName == "GRANDTOTAL" || strName == "AVAILABILITY")
                                        {
                                            boolSkip = true;
                                        }
                                        else
                                        {

                                            strb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[t].Rows[i][j].ToString()) + "</td>");
                                        }

                                    }
                                }
                            }
                        }
                        strb.Append("</tr>");
                    }

                }
                // Closes the last open table after all tables are written.
                strb.Append("</table>");
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "ClosingStockReport, Export Master Excel Function, End";
            }
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught here; any other exception goes to the caller's catch.
            export.WriteToLog("ClosingStockReport Export_Master_Excel Function", ex.ToString());
        }

        // Returns whatever was built, which is empty when oDS has no tables.
        return strb.ToString();
    }

    /// <summary>
    /// Wraps each session style in double quotes so it can follow "style=" as an attribute value; a
    /// missing key gives an empty quoted pair, because null concatenates as empty text.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }

    /// <summary>
    /// Tries an int parse first, then a double parse under the current culture: "12" and "12.5"
    /// count as numeric, while "" and "abc" do not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool IsInt;
        int theInt;
        IsInt = int.TryParse(NDays, out theInt);
        if (!IsInt)
        {
            double theDouble;
            IsInt = double.TryParse(NDays, out theDouble);
        }
        return IsInt;
    }
    #endregion


}
