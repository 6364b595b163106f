using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.Odbc;
using System.IO;
using CLImport;
using System.Net;
using System.Text;
using System.Drawing;
public class NewWelcomeFavourite : System.Web.UI.Page
{
    /// <summary>
    /// Server controls from the page markup; ASP.NET assigns each field whose name matches a
    /// control ID while building the page, so a field renamed without its markup ID stays null and
    /// its first use throws NullReferenceException.
    /// </summary>
    protected HtmlHead Head1;
    protected TextBox TextBox2;
    protected TextBox TextBox4;
    protected TextBox TextBox5;
    /// <summary>
    /// TextBox1, TextBox2, TextBox3, TextBox5 and TextBox7 serve as holders for the relative paths
    /// of the per-user brand, area, favourites, customer-class and role-access XML files, which
    /// Page_Load and the create methods set and Server.MapPath resolves; TextBox4 holds the
    /// favourite id that createNewXml marks as selected.
    /// </summary>
    protected TextBox TextBox1;
    protected TextBox TextBox3;
    protected TextBox TextBox6;
    protected TextBox TextBox7;
    protected Label lblDateMessage;
    protected System.Web.UI.WebControls.Image ImageGraph;
    protected Label lblTitle;
    protected Label lblErrorMessage;
    protected ScriptManager Scriptmanager2;
    protected Label lblPeriod;
    protected DropDownList cmbOption;
    protected Label lblNDays;
    protected TextBox txtNDays;
    protected Label lblFrom;
    /// <summary>
    /// Despite the lbl prefix, lblFromDt and lblToDt are text boxes holding the period as text; for
    /// several CONTROLID values btnGenerate_Click also loads lblToDt with extra criteria (a
    /// voucherdate where clause, underscore-joined SKU values, or a packwise filter) before passing
    /// it to processData.
    /// </summary>
    protected TextBox lblFromDt;
    protected Label lblTo;
    protected TextBox lblToDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected UpdatePanel Upl1date;
    protected HtmlGenericControl dateSelect;
    protected Label lblPkFromDate;
    protected TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender3;
    protected RadioButtonList RadioButtonList1;
    protected Label lblPkDivision;
    protected DropDownList ddlPkDivision;
    protected Label lblPkBrand;
    protected DropDownList ddlPkBrand;
    protected CheckBox chkNIM;
    protected Label lblPkItemClass;
    protected DropDownList ddlPkItemClass;
    protected Label lblPkFlavour;
    protected DropDownList ddlPkFlavour;
    protected Label lblSelectSKU;
    protected Label lblPkItemGroup;
    protected DropDownList ddlPkItemGroup;
    protected Label lblPkItemSize;
    protected DropDownList ddlPkItemSize;
    /// <summary>
    /// Lists the SKUs of the brand named in the saved criteria, each valued itemid_itemalias,
    /// followed by an All SKU entry valued 1; btnGenerate_Click reads it only for CONTROLID
    /// 519.000.
    /// </summary>
    protected RadioButtonList rbtlSKU;
    protected HtmlTableRow rowCalendar;
    /// <summary>
    /// btnGenerate_Click treats TreeView1 as the brand and item tree, TreeView3 as the
    /// customer-class tree and TreeView2 as the area tree; Page_Load points their XmlDataSource
    /// controls at the per-login XML files.
    /// </summary>
    protected TreeView TreeView1;
    protected XmlDataSource XmlDataSource1;
    protected HtmlGenericControl divBrand;
    protected UpdatePanel UpdatePanel1;
    protected HtmlTableCell tdBrand;
    protected TreeView TreeView3;
    protected XmlDataSource XmlDataSource3;
    protected HtmlGenericControl divCust;
    protected UpdatePanel UpdatePanel3;
    protected HtmlTableCell tdCust;
    protected TreeView TreeView2;
    protected XmlDataSource XmlDataSource2;
    protected HtmlGenericControl div1;
    protected UpdatePanel UpdatePanel2;
    protected HtmlTableCell tdArea;
    protected HtmlTable PeriodTable;
    protected HtmlGenericControl CriteriaEngine;
    protected Button btnExportToExcel;
    protected Label lblMonth;
    protected DropDownList ddlMonth;
    protected Label lblYear;
    protected DropDownList ddlYear;
    protected HtmlGenericControl MonthYear;
    protected Button btnGenerate;
    protected Button btnReset;
    protected HtmlTableCell Td1;
    protected HtmlTableRow Tr1;
    protected Label Label7;
    protected System.Web.UI.WebControls.Image Image1;
    protected Panel panelCriteria;
    protected HtmlGenericControl thumbNail;
    protected HtmlForm Form1;

    /// <summary>
    /// Scratch DataSet reassigned before each fill in Page_Load and the dropdown handlers; oDS is
    /// filled only by the CONTROLID 517.000 export.
    /// </summary>
    DataSet ds = new DataSet();
    DataSet oDS = new DataSet();
    WebClient webClient = new WebClient();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Move and rpt are separate Report instances: Move validates the period strings in
    /// btnGenerate_Click and rpt supplies month names for the period boxes; exp builds the Excel
    /// HTML and writes the error log, and areaObj writes the audit entry.
    /// </summary>
    Report Move = new Report();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    Report rpt = new Report();

    /// <summary>
    /// conn is recreated in Page_Load, btnGenerate_Click and createNewXml and closed in their
    /// finally blocks. createAreaXML and createCustClassXML run lookups on it and so depend on
    /// Page_Load having opened it first, while the dropdown handlers rely on DataAdapter.Fill
    /// opening and closing it.
    /// </summary>
    OdbcCommand cmd = new OdbcCommand();
    OdbcConnection conn;
    OdbcDataReader rdrTree;

    OdbcDataAdapter da;

    /// <summary>
    /// Each XmlTextWriter is created, written and closed inside a single create method; none is
    /// kept open between calls.
    /// </summary>
    XmlTextWriter xmlWriterArea;
    XmlTextWriter xmlWriter1;
    XmlTextWriter xmlWriterBrand;
    XmlTextWriter xmlWriterCustClass;
    XmlTextWriter xmlWriterRole;
    /// <summary>
    /// Period heading for the Excel export, set to Date Period : from To to when both period boxes
    /// are filled and cleared again for CONTROLID 510.000.
    /// </summary>
    string dateExcel = "";
    /// <summary>
    /// ReportId is the favourite report id taken from session and is overwritten per row while
    /// dashboard thumbnails are built; ReportId1 and SerialNo1 hold the first two columns of each
    /// prbrandsequence row in createBrandXML.
    /// </summary>
    string ReportId = "", SerialNo = "", Remarks = "";
    string ReportId1 = "", SerialNo1 = "";
    /// <summary>
    /// Filter fragments built by btnGenerate_Click. strWhereClause wraps each value in doubled
    /// single quotes, the SQL escape for a quote inside a quoted literal; strWhereClauseSingle
    /// holds the same filter with plain quotes, and processData receives both. The Excel strings
    /// collect a readable summary with br tags. The Caluse Octroi pair gathers the area subgroup
    /// list apart until it is merged at the end, and strWhereClauseBrandAvail keeps the customer
    /// part for the 510.000 count.
    /// </summary>
    string strWhereClause = "", strWhereClauseExcel = "", strWhereClauseExcelCust = "", strWhereClauseExcelArea = "", strWhereClauseExcelBrand = "", strWhereCaluseOctroi = "",
        strWhereCaluseOctroiSingle = "", strWhereClauseSingle = "", strWhereClauseBrandAvail="";
    /// <summary>
    /// Static, so one field is shared by every request in the application; each create method
    /// assigns it from File.Create and closes it at once, only to make the file exist or empty it.
    /// </summary>
    static FileStream writer;
    string strQuery = "";
    /// <summary>
    /// Month number from the FIRSTMONTH setting; the period options use it as the month a year-long
    /// period starts, and CONTROLID 520.000 uses it for the default from date.
    /// </summary>
    int FirstMonth;
    /// <summary>
    /// cmbOption index captured in btnGenerate_Click and passed to processData as the chosen period
    /// type.
    /// </summary>
    int selectOption;
    string strConn = "";
    /// <summary>
    /// Holds the text Favorites Report, which createNewXml writes as the text and id of its root
    /// item; on a first visit Page_Load also stores the IMPORTERROR setting value in it.
    /// </summary>
    string str2;
    string strLoginId;
    string UserId;
    string strAreaId;
    /// <summary>
    /// CONTROLID of the favourite report, text such as 506.000 compared as an exact string; it
    /// selects the layout in Page_Load and the export format in btnGenerate_Click.
    /// </summary>
    string ControlId = "";
    /// <summary>
    /// Query text run for CONTROLID 517.000 after the criteria column is unwrapped.
    /// </summary>
    string strCmd = "";
    /// <summary>
    /// t is today's date in Page_Load; t1 steps from the first to the last day of the current month
    /// for the default period.
    /// </summary>
    DateTime t;
    DateTime t1;

    /// <summary>
    /// Parsed from the CRITERIAENGINE setting; when false no tree XML files are prepared and
    /// btnGenerate_Click builds no filter, so processData receives empty criteria.
    /// </summary>
    bool CriteEngine;
    /// <summary>
    /// Parsed from the IsExcel session value on each load; btnGenerate_Click reads the session
    /// value again itself before calling SaveAsExcel.
    /// </summary>
    bool IsExcel;
    /// <summary>
    /// Handles every request, first visit and postback alike. It loads identity and report id from
    /// session, reads settings over two connections, prepares tree XML files and fills first-visit
    /// lists, then lays the page out by preprocessed status and CONTROLID, or builds the dashboard
    /// when the id is empty. Postback events run after it and rely on the ControlId, FirstMonth,
    /// CriteEngine and conn values set here. Only OdbcException is caught and logged; any other
    /// exception leaves the method once finally has closed both connections.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The date message and Excel button are reset on every request; only the dashboard table
        // view turns the button back on.
        lblDateMessage.Text = "";
        btnExportToExcel.Visible = false;
        tdBrand.Visible = true;
        // Declared outside try so finally can test it; it stays null if the failure comes before
        // it is created.
        OdbcConnection cNn = null;
        try
        {
            // Session values are cast to string, so a missing entry gives null rather than an
            // error, and string concatenation into the queries below turns that null into empty
            // text.
            UserId = (string)Session["UserId"];
            if (Request.QueryString["id"] != null)
            {
                ReportId = Request.QueryString["id"].ToString();
            }
            if (Request.QueryString["Name"] != null)
            {
                lblTitle.Text = Request.QueryString["Name"].ToString();
            }
            // ReportId and the title shown come from the dashboardReport and dashboardReportName
            // session entries; the branches below test ReportId against the empty string and a
            // 15-character limit.
            ReportId = (string)Session["dashboardReport"];
            lblTitle.Text = (string)Session["dashboardReportName"];
            // Favourites XML path for createNewXml, named by user id, while the three tree files
            // below are named by login id.
            TextBox3.Text = "treeimgs\\" + UserId + "Favorites.XML";
            str2 = "Favorites Report";
            string strFilt = "";
            // strConn and conn both come from the ConnectionString app setting; conn serves report
            // data and the XML builders, and cNn serves the settings lookups.
            strConn = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            strLoginId = (string)Session["LoginId"];
            strAreaId = (string)Session["UserAreaID"];
            t = DateTime.Today;
            cNn = new OdbcConnection(strConn.Trim());
            cNn.Open();
            conn.Open();
            OdbcCommand myCommand = new OdbcCommand("select name from settings where id='CRITERIAENGINE'", cNn);
            // bool.Parse accepts only true or false in any letter case, so any other setting value
            // throws FormatException, which the OdbcException handler does not catch; a missing
            // settings row makes ExecuteScalar return null and ToString throw.
            CriteEngine = bool.Parse(myCommand.ExecuteScalar().ToString());
            // Same parse on the IsExcel session value; a missing entry throws
            // NullReferenceException before any layout work.
            IsExcel = bool.Parse(Session["IsExcel"].ToString());
            cmd = new OdbcCommand("SELECT CONTROLID FROM FAVOURITEREPORT WHERE ID = '" + ReportId + "'", conn);
            // ExecuteScalar returns null when no FAVOURITEREPORT row has this id, and ToString
            // then throws, so the id must exist for the page to load.
            ControlId = cmd.ExecuteScalar().ToString();
            myCommand = new OdbcCommand("select name from settings where id='FIRSTMONTH'", cNn);
            // int.Parse needs FIRSTMONTH to be a plain integer; cmbOption_SelectedIndexChanged
            // builds DateTime values from it, so values outside 1 to 12 throw
            // ArgumentOutOfRangeException there.
            FirstMonth = int.Parse(myCommand.ExecuteScalar().ToString());
            if (ReportId != "")
            {
                // ReportTitle is stored only when a report id is present; the dashboard path
                // leaves any earlier value in session.
                Session["ReportTitle"] = lblTitle.Text;
            }

            // The three tree file names are built from the login id, so each login has its own
            // brand, customer-class and area files under treeImgs.
            TextBox5.Text = "treeImgs\\" + strLoginId + "CustClass.XML";
            TextBox1.Text = "treeImgs\\" + strLoginId + "Brand.XML";
            TextBox2.Text = "treeImgs\\" + strLoginId + "Area.XML";

            // The area and customer-class files are generated only when missing, so once written
            // they are reused on every later visit until the file is deleted; DataFile is assigned
            // on every request, postbacks included.
            if (CriteEngine)
            {
                if (!File.Exists(HttpContext.Current.Server.MapPath(TextBox2.Text)))
                    createAreaXML();
                if (!File.Exists(HttpContext.Current.Server.MapPath(TextBox5.Text)))
                    createCustClassXML();
                XmlDataSource2.DataFile = TextBox2.Text;
                XmlDataSource3.DataFile = TextBox5.Text;
                XmlDataSource1.DataFile = TextBox1.Text;
            }

            // First-visit work: rebuild the brand file, check the import flag, and fill the year
            // list, SKU list and packwise dropdowns; on postback none of these controls is
            // refilled here.
            if (!Page.IsPostBack)
            {
                // Unlike the other two files, the brand file is rebuilt on every first visit; both
                // branches end in createBrandXML, which creates the file afresh.
                if (CriteEngine)
                {
                    if (File.Exists(HttpContext.Current.Server.MapPath(TextBox1.Text)))
                    {
                        File.Delete(HttpContext.Current.Server.MapPath(TextBox1.Text));
                        createBrandXML();
                    }
                    else
                        createBrandXML();
                }
                try
                {
                    Session["ErrorLocation"] = "Welcome ASPX.CS, Page_Load Event";
                    Session["ErrorPosition"] = "Before Execute ROWCOUNT";
                    DataSet ds = new DataSet();
                    Session["ErrorPosition"] = "After Execute ROWCOUNT";
                    Session["ErrorPosition"] = "Before OdbcConnection";
                }
                catch (OdbcException ex)
                {
                    exp.WriteToLog("Welcome ASPX.CS, Page_Load Event", ex.ToString());
                }
                // An IMPORTERROR setting value of exactly 0 shows the import warning; any other
                // value clears it.
                cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID='IMPORTERROR'", conn);
                cmd.CommandTimeout = 0;
                str2 = cmd.ExecuteScalar().ToString();
                if (str2 == "0")
                {
                    lblErrorMessage.Text = "Error Occured While Importing";
                }
                else
                {
                    lblErrorMessage.Text = "";
                }

                // The year list holds each distinct year of sales.voucherdate in ascending order,
                // year as both text and value; CONTROLID 511.000 and 513.000 read it in
                // btnGenerate_Click.
                ds = new DataSet();
                da = new OdbcDataAdapter("select distinct year(voucherdate) as voucherdate from sales order by voucherdate", conn);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                ddlYear.DataSource = ds;
                ddlYear.DataTextField = "voucherdate";
                ddlYear.DataValueField = "voucherdate";
                ddlYear.DataBind();
                // Reads the criteria string saved with the favourite, the same text
                // btnGenerate_Click splits again for CONTROLID 519.000.
                strQuery = "Select criteria From favouriteReport Where Id = '" + ReportId + "'";
                OdbcCommand cmdCriteria = new OdbcCommand(strQuery, conn);
                OdbcDataReader dr = cmdCriteria.ExecuteReader();
                dr.Read();
                string tempC = dr["criteria"].ToString();
                dr.Close();
                // The period text is appended as one more underscore field before splitting; for
                // example criteria a_b with an empty lblToDt becomes a_b_ and splits into three
                // parts, the last one empty.
                tempC = tempC + "_" + lblToDt.Text;
                string[] ArrCriteria = new string[18];
                ArrCriteria = tempC.Split('_');
                // Only criteria with at least 14 parts fill the SKU list; part 10 is matched
                // against pitem.brandalias to choose the brand's items.
                if (ArrCriteria.Length >= 14)
                {
                    OdbcCommand cmd1 = new OdbcCommand("select distinct itemid +'_'+ itemalias as itemid,item from pitem where brandalias ='" + ArrCriteria[10] + "'", conn);
                    OdbcDataReader item = cmd1.ExecuteReader();
                    while (item.Read())
                    {
                        // Text is the item name and value is itemid and itemalias joined by an
                        // underscore in the query, so each value later splits into two criteria
                        // fields.
                        ListItem li = new ListItem();
                        li.Text =item["item"].ToString();
                        li.Value = item["itemid"].ToString();
                        rbtlSKU.Items.Add(li);
                    }
                    item.Close();
                    // All SKU, valued 1, is added after the brand's items and the first entry is
                    // preselected; when the brand has no items, All SKU is that first entry.
                    ListItem li1 = new ListItem();
                    li1.Text = "All SKU";
                    li1.Value = "1";  
                    rbtlSKU.Items.Add(li1);
                    rbtlSKU.Items[0].Selected = true;
                
                }
                // Only CONTROLID 520.000 needs the packwise dropdowns. Each list gets a
                // placeholder at index 0, which btnGenerate_Click treats as no filter by testing
                // SelectedIndex greater than 0.
                if (ControlId == "520.000")
                {
                    ds = new DataSet();
                    da = new OdbcDataAdapter("select distinct DIVISIONID,DIVISION from pitem", conn);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    ddlPkDivision.DataSource = ds;
                    ddlPkDivision.DataTextField = "DIVISION";
                    ddlPkDivision.DataValueField = "DIVISIONID";
                    ddlPkDivision.DataBind();
                    ddlPkDivision.Items.Insert(0, "Select Division");
                    ddlPkDivision.SelectedIndex = 0;

                    ds = new DataSet();
                    da = new OdbcDataAdapter("select distinct BRANDid,BRAND from pitem order by BRAND", conn);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    ddlPkBrand.DataSource = ds;
                    ddlPkBrand.DataTextField = "BRAND";
                    ddlPkBrand.DataValueField = "BRANDid";
                    ddlPkBrand.DataBind();
                    ddlPkBrand.Items.Insert(0, "Select Brand");
                    ddlPkBrand.SelectedIndex = 0;

                    ds = new DataSet();
                    da = new OdbcDataAdapter("select distinct FLAVOURID,FLAVOUR from pitem order by FLAVOUR", conn);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    ddlPkFlavour.DataSource = ds;
                    ddlPkFlavour.DataTextField = "FLAVOUR";
                    ddlPkFlavour.DataValueField = "FLAVOURID";
                    ddlPkFlavour.DataBind();
                    ddlPkFlavour.Items.Insert(0, "Select Flavour");
                    ddlPkFlavour.SelectedIndex = 0;

                    ds = new DataSet();
                    da = new OdbcDataAdapter("select distinct ITEMCLASSID,ITEMCLASS from pitem order by ITEMCLASS", conn);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    ddlPkItemClass.DataSource = ds;
                    ddlPkItemClass.DataTextField = "ITEMCLASS";
                    ddlPkItemClass.DataValueField = "ITEMCLASSID";
                    ddlPkItemClass.DataBind();
                    ddlPkItemClass.Items.Insert(0, "Select ItemClass");
                    ddlPkItemClass.SelectedIndex = 0;

                    ds = new DataSet();
                    da = new OdbcDataAdapter("select distinct ITEMGroupID,ITEMGroup from pitem order by ITEMGroup", conn);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    ddlPkItemGroup.DataSource = ds;
                    ddlPkItemGroup.DataTextField = "ITEMGroup";
                    ddlPkItemGroup.DataValueField = "ITEMGroupID";
                    ddlPkItemGroup.DataBind();
                    ddlPkItemGroup.Items.Insert(0, "Select ItemGroup");
                    ddlPkItemGroup.SelectedIndex = 0;

                    ds = new DataSet();
                    // Sizes are ordered by their sequence column, which is also selected because
                    // SELECT DISTINCT requires ORDER BY columns to appear in the select list.
                    da = new OdbcDataAdapter("select distinct ITEMSizeID,ITEMSize,ITEMSizesequence from pitem order by ITEMSizesequence", conn);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    ddlPkItemSize.DataSource = ds;
                    ddlPkItemSize.DataTextField = "ITEMSize";
                    ddlPkItemSize.DataValueField = "ITEMSizeID";
                    ddlPkItemSize.DataBind();
                    ddlPkItemSize.Items.Insert(0, "Select ItemSize");
                    ddlPkItemSize.SelectedIndex = 0;
                }
            }
            // Month and year pickers start hidden on every request; only CONTROLID 511.000 and
            // 513.000 turn them on.
            MonthYear.Visible = false;
            if (ReportId != "")
            {
                // A non-empty id longer than 15 characters gets no layout here; the outer else
                // handles only the empty id.
                if(ReportId != "" && ReportId.Length <= 15)
                {
                    panelCriteria.Visible = true;
                    // These two report ids never take a period: the picker is hidden and both
                    // period boxes emptied, so btnGenerate_Click runs processData on the branch
                    // without date validation.
                    if (ReportId == "000000000000009" || ReportId == "000000000000003")
                    {
                        dateSelect.Visible = false;
                        lblFromDt.Text = "";
                        lblToDt.Text = "";
                    }
                    else
                        if (!this.Page.IsPostBack)
                        {
                            dateSelect.Visible = true;
                            // On first visit with option 0 the period defaults to the current
                            // month: t1 starts on day 1, moves one month on and one day back to
                            // the month's last day, and DaysInMonth supplies that day, 29 for
                            // month 2 of a leap year.
                            if (cmbOption.SelectedIndex == 0)
                            {
                                t1 = new DateTime(t.Year, t.Month, 1);
                                lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                                t1 = t1.AddMonths(1);
                                t1 = t1.AddDays(-1);
                                lblToDt.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                            }
                        }
                    // Label7 is cleared and the buttons shown by default; the preprocessed and
                    // immediate-export branches below hide them again.
                    Label7.Text = "";
                    if (CriteEngine)
                        CriteriaEngine.Visible = true;
                    btnGenerate.Visible = true;
                    btnReset.Visible = true;
                    WebClient webClient = new WebClient();
                    // REPORTPATH is the folder of preprocessed HTML files; it is replaced by
                    // DASHBOARDPATH when the favourite has a graph type.
                    cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
                    string filePath = cmd.ExecuteScalar().ToString();
                    // A FAVOURITEREPORTUSERS row for this favourite and user with ISPREPROCESSED =
                    // 1 means the report is shown from a file produced earlier instead of being
                    // run now.
                    strQuery = "SELECT FAVOURITEID FROM FAVOURITEREPORTUSERS WHERE FAVOURITEID = '" + ReportId + "'" +
                                " AND USERID ='" + UserId + "' AND ISPREPROCESSED = 1";
                    myCommand = new OdbcCommand(strQuery, conn);
                    OdbcDataReader DR1 = myCommand.ExecuteReader();
                    if (DR1.Read())
                    {
                        // This Code is For PreProcessed Reports
                        strQuery = "SELECT GraphType FROM FAVOURITEREPORTUSERS WHERE FAVOURITEID = '" + ReportId + "'" +
                                " AND USERID ='" + UserId + "' AND ISPREPROCESSED = 1";
                        // A non-empty GraphType selects the chart image UserId_ReportId.gif under
                        // DASHBOARDPATH; an empty one selects ReportId_UserId_PREPROCESSED.html
                        // under REPORTPATH, with the two ids in the opposite order.
                        myCommand = new OdbcCommand(strQuery, cNn);
                        String Remarks = myCommand.ExecuteScalar().ToString();
                        if (Remarks != "")
                        {
                            cmd = new OdbcCommand("select name from settings where id='DASHBOARDPATH'", cNn);
                            filePath = cmd.ExecuteScalar().ToString();
                            filePath = filePath + UserId + "_" + ReportId + ".gif";
                        }
                        else
                        {
                            filePath = filePath + ReportId + "_" + UserId + "_PREPROCESSED.html";
                        }
                        // btnExportToExcel_Click later reads this path from session.
                        Session["FilePath"] = filePath;
                        cmbOption.Visible = false;
                        Label7.Text = "";
                        lblTitle.Text = "";
                        // The path is tested as a local file; when it exists the criteria controls
                        // are hidden and the image or HTML replaces them, otherwise only a message
                        // is shown.
                        if (File.Exists(filePath))
                        {
                            if (Remarks != "")
                            {
                                // The chart image replaces the whole criteria area; its URL is the
                                // file path built from DASHBOARDPATH.
                                CriteriaEngine.Visible = false;
                                btnGenerate.Visible = false;
                                btnReset.Visible = false;
                                dateSelect.Visible = false;
                                ImageGraph.Visible = true;
                                ImageGraph.ImageUrl = filePath;
                            }
                            else
                            {
                                CriteriaEngine.Visible = false;
                                btnGenerate.Visible = false;
                                btnReset.Visible = false;
                                dateSelect.Visible = false;
                                // WebClient reads the local file through a file URI; the bytes are
                                // decoded as UTF-8 and wrapped in a table element before going
                                // into Label7 as HTML.
                                byte[] pagecontent = webClient.DownloadData(filePath);
                                UTF8Encoding objUTF8 = new UTF8Encoding();
                                Label7.Text = "<table>"+objUTF8.GetString(pagecontent) + "</table>";
                            }
                        }
                        else
                        {
                            CriteriaEngine.Visible = false;
                            btnGenerate.Visible = false;
                            btnReset.Visible = false;
                            Label7.Text = "The Requested File Not Generated";
                        }
                    }
                    else
                    {
                        // Reports not preprocessed: the period picker shows except for the two ids
                        // that take no period, and the CONTROLID chain below adjusts the layout or
                        // produces an export at once.
                        if (ReportId == "000000000000009" || ReportId == "000000000000003")
                        {
                            dateSelect.Visible = false;
                        }
                        else
                        {
                            dateSelect.Visible = true;
                        }
                        cmd = new OdbcCommand("SELECT CONTROLID FROM FAVOURITEREPORT WHERE ID = '" + ReportId + "'", conn);
                        ControlId = cmd.ExecuteScalar().ToString();
                        // CONTROLID 506.000 produces its export during Page_Load, on first visit
                        // and on every postback: it runs prDistributorStatus for the user, keeps
                        // the DataSet in session as IndentReport and writes the Excel HTML to a
                        // file in the site root.
                        if (ControlId == "506.000")
                        {
                            cmbOption.Visible = false;
                            lblToDt.Visible = false;
                            try {
                                ds = new DataSet();
                                da = new OdbcDataAdapter("EXEC prDistributorStatus '" + UserId + "'", conn);
                                da.SelectCommand.CommandTimeout = 0;
                                Session["ErrorPosition"] = "After EXEC prDistributorStatus";
                                da.Fill(ds);
                                Session["IndentReport"] = ds;
                                // Temp Excel
                                String FileName1 = (string)Session["UserName"] + "_" + "DistributorStatus" + "_";
                                DateTime ChkDt1 = System.DateTime.Now; ChkDt1 = DateTime.Parse(ChkDt1.ToString()); FileName1 = FileName1 + System.Convert.ToString(ChkDt1.ToString("yyyyMMMddhhmmss")) + ".xls";
                                String strAbstractTable1 = "";
                                String strSummaryAbstract1 = String.Empty;
                                String filepath1 = String.Empty;
                                filepath1 = Server.MapPath(FileName1);
                                // A file with the same name is deleted first because
                                // File.AppendText adds to an existing file, which would otherwise
                                // end up holding two tables.
                                if (File.Exists(filepath1))
                                    File.Delete(filepath1);

                                StringWriter swr1 = new StringWriter();
                                HtmlTextWriter htr1 = new HtmlTextWriter(swr1);
                                // This report passes false as the last Export_Master_Excel flag,
                                // where the other immediate exports pass true.
                                strAbstractTable1 = exp.Export_Master_Excel("", "Distributor Status", "", "", "", ds, true, false);


                                StreamWriter wr1 = File.AppendText(filepath1);
                                wr1.WriteLine(strAbstractTable1);
                                wr1.Close();

                                // The startup script opens the file by its site-relative name; the
                                // clientScript key registers once per response, so a later attempt
                                // to register under the same key is skipped.
                                string fp1 = "<script language=JavaScript>window.open('" + FileName1 + "');</script>";
                                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                                {
                                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fp1);
                                }
                            }
                            catch (OdbcException ex) { exp.WriteToLog("Welcome.aspx.cs :Page_Load()", ex.ToString()); }
                        }
                        else if (ControlId == "508.000")
                        {
                            cmbOption.Visible = false;
                            dateSelect.Visible = false;
                            CriteriaEngine.Visible = false;
                            btnReset.Visible = false;
                            btnGenerate.Visible = false;
                            lblToDt.Visible = false;
                            try
                            {
                                ds = new DataSet();
                                da = new OdbcDataAdapter("SELECT SL=row_number() over (order by party), party, AREA, LICENCETYPE AS LICTYPE, LICENCENO AS LICNO, CUSTOMERCLASS,CustomerId AS CUSTID FROM PCustomer inner join (select distinct customerid as CId from fnGetCustomersOnly('" + UserId + "')) as Customers on PCustomer.CustomerId = Customers.CId", conn);
                                da.SelectCommand.CommandTimeout = 0;
                                Session["ErrorPosition"] = "After Query Executed";
                                da.Fill(ds);
                                Session["IndentReport"] = ds;
                                // Temp Excel
                                String FileName1 = (string)Session["UserName"] + "_"  + "TSEUniverseReport" + "_";
                                DateTime ChkDt1 = System.DateTime.Now; ChkDt1 = DateTime.Parse(ChkDt1.ToString()); FileName1 = FileName1 + System.Convert.ToString(ChkDt1.ToString("yyyyMMMddhhmmss")) + ".xls";
                                String strAbstractTable1 = "";
                                String strSummaryAbstract1 = String.Empty;
                                String filepath1 = String.Empty;
                                filepath1 = Server.MapPath(FileName1);
                                if (File.Exists(filepath1))
                                    File.Delete(filepath1);

                                StringWriter swr1 = new StringWriter();
                                HtmlTextWriter htr1 = new HtmlTextWriter(swr1);
                                strAbstractTable1 = exp.Export_Master_Excel("", "TSE Universe Report", "", "", "", ds, true, true);

                                StreamWriter wr1 = File.AppendText(filepath1);
                                wr1.WriteLine(strAbstractTable1);
                                wr1.Close();

                                string fp1 = "<script language=JavaScript>window.open('" + FileName1 + "');</script>";
                                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                                {
                                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fp1);
                                }
                            }
                            catch (OdbcException ex) { exp.WriteToLog("Welcome.aspx.cs :Page_Load()", ex.ToString()); }
                        }
                        else if (ControlId == "510.000")
                        {
                            dateSelect.Visible = false;
                            lblFromDt.Text = "";
                            lblToDt.Text = "";
                        }
                        else if (ControlId == "511.000")
                        {
                            CriteriaEngine.Visible = false;
                            btnGenerate.Visible = true;
                            btnReset.Visible = false;
                            MonthYear.Visible = true;
                            lblFromDt.Text = "";
                            lblToDt.Text = "";
                            dateSelect.Visible = false;
                        }
                        else if (ControlId == "513.000")
                        {
                            dateSelect.Visible = false;
                            CriteriaEngine.Visible = false;
                            btnGenerate.Visible = true;
                            btnReset.Visible = false;
                            MonthYear.Visible = true;
                            lblFromDt.Text = "";
                            lblToDt.Text = "";
                        }
                        else if (ControlId == "515.000")
                        {
                            dateSelect.Visible = false;
                            tdBrand.Visible = false;
                            lblFromDt.Text = "";
                            lblToDt.Text = "";
                            divBrand.Visible = false;
                        }
                        else if (ControlId == "516.000")
                        {
                            dateSelect.Visible = false;
                            tdBrand.Visible = false;
                            lblFromDt.Text = "";
                            lblToDt.Text = "";
                            divBrand.Visible = false;
                        }
                        else if (ControlId == "519.000")
                        {
                            dateSelect.Visible = false;
                            tdBrand.Visible = false;       
                            tdArea.Visible = false;
                            tdCust.Visible = false;    
                            lblFromDt.Text = "";
                            divBrand.Visible = false;
                            lblToDt.Text = "";
                            RadioButtonList1.Visible = true;
                            lblSelectSKU.Visible = true;

                            chkNIM.Visible = false;
                            rbtlSKU.Visible = true;
                        }
                        else if (ControlId == "520.000")
                        {
                            dateSelect.Visible = false;                    
                            divBrand.Visible = false;
                            tdBrand.Visible = false;
                            tdArea.Visible = false;
                            tdCust.Visible = false;
                            lblFromDt.Text = "";
                            lblToDt.Text = "";
                            chkNIM.Visible = false;
                            txtFromDate.Visible = true;
                            string fromDateText = "01-0" + FirstMonth.ToString() + "-" + DateTime.Today.Year;
                            txtFromDate.Text = DateTime.Parse(fromDateText).ToString("dd-MMM-yyyy"); 
                            lblPkFromDate.Visible = true;
                            ddlPkItemClass.Visible = true;
                            ddlPkFlavour.Visible = true;
                            ddlPkDivision.Visible = true;
                            ddlPkBrand.Visible = true;
                            ddlPkItemSize.Visible = true;
                            ddlPkItemGroup.Visible = true;
                            lblPkBrand.Visible = true;
                            lblPkDivision.Visible = true;
                            lblPkFlavour.Visible = true;
                            lblPkItemClass.Visible = true;
                            lblPkItemSize.Visible = true;
                            lblPkItemGroup.Visible = true;
                        }
                        else if (ControlId == "514.000")
                        {
                            cmbOption.Visible = false;
                            CriteriaEngine.Visible = false;
                            btnReset.Visible = false;
                            btnGenerate.Visible = false;
                            lblToDt.Visible = false;
                            try
                            {
                                ds = new DataSet();
                                da = new OdbcDataAdapter("EXEC prInstitutionVendorList '" + UserId + "'", conn);
                                da.SelectCommand.CommandTimeout = 0;
                                Session["ErrorPosition"] = "After EXEC prInstitutionVendorList";
                                da.Fill(ds);
                                Session["IndentReport"] = ds;
                                // Temp Excel
                                String FileName1 = (string)Session["UserName"] + "_" + "InstitutionVendorList" + "_";
                                DateTime ChkDt1 = System.DateTime.Now; ChkDt1 = DateTime.Parse(ChkDt1.ToString()); FileName1 = FileName1 + System.Convert.ToString(ChkDt1.ToString("yyyyMMMddhhmmss")) + ".xls";
                                String strAbstractTable1 = "";
                                String strSummaryAbstract1 = String.Empty;
                                String filepath1 = String.Empty;
                                filepath1 = Server.MapPath(FileName1);
                                if (File.Exists(filepath1))
                                    File.Delete(filepath1);

                                StringWriter swr1 = new StringWriter();
                                HtmlTextWriter htr1 = new HtmlTextWriter(swr1);
                                strAbstractTable1 = exp.Export_Master_Excel("", "Institution Vendor List", "", "", "", ds, true, true);

                                StreamWriter wr1 = File.AppendText(filepath1);
                                wr1.WriteLine(strAbstractTable1);
                                wr1.Close();

                                string fp1 = "<script language=JavaScript>window.open('" + FileName1 + "');</script>";
                                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                                {
                                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fp1);
                                }
                            }
                            catch (OdbcException ex) { exp.WriteToLog("Welcome.aspx.cs :Page_Load()", ex.ToString()); }
                        }

                        else if (ControlId == "517.000")
                        {
                            OdbcCommand objCmd = new OdbcCommand("select * from favouritereport where id='" + ReportId + "'", conn);
                            String criteria = "";
                            OdbcDataReader objDR = objCmd.ExecuteReader();
                            while (objDR.Read())
                            {
                                criteria = objDR["criteria"].ToString();
                            }
                            cmd.Dispose();
                            objDR.Dispose();
                            // Substring(1, Length - 2) needs at least two characters; a shorter
                            // criteria value throws ArgumentOutOfRangeException.
                            criteria = criteria.Substring(1, criteria.Length - 2);
                            criteria = criteria.Replace("\"", "'");
                            strCmd = criteria;
                            myCommand = new OdbcCommand(criteria, conn);
                            myCommand.CommandTimeout = 0;
                            OdbcDataAdapter da = new OdbcDataAdapter();
                            da.SelectCommand = myCommand;
                            da.Fill(oDS);
                            String FileName = (string)Session["UserName"] + "_" + "AvailabilityAnalysis" + "_";
                            DateTime ChkDt = System.DateTime.Now; ChkDt = DateTime.Parse(ChkDt.ToString()); FileName = FileName + System.Convert.ToString(ChkDt.ToString("yyyyMMMddhhmmss")) + ".xls";
                            // Response.End stops the request by throwing ThreadAbortException,
                            // which the OdbcException handler does not catch; the finally block
                            // still closes both connections.
                            Response.Clear();
                            Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
                            Response.Charset = "";
                            Response.ContentType = "application/ms-excel";
                            String str = exp.Export_Master_Excel((string)Session["CompName"], strFilt, "", "", "", oDS, true, true);
                            Response.Write(str);
                            Response.End();
                        }
                        else if (ControlId == "525.000")
                        {
                            cmbOption.Visible = false;
                            CriteriaEngine.Visible = false;
                            btnReset.Visible = false;
                            btnGenerate.Visible = false;
                            lblToDt.Visible = false;
                            dateSelect.Visible = false;
                            try
                            {
                                ds = new DataSet();
                                da = new OdbcDataAdapter("EXEC prKFUHNKOutletWise '" + UserId + "'", conn);
                                da.SelectCommand.CommandTimeout = 0;
                                Session["ErrorPosition"] = "After EXEC prKFUHNKOutletWise";
                                da.Fill(ds);
                                Session["IndentReport"] = ds;
                                // Temp Excel
                                String FileName1 = (string)Session["UserId"] + "_"+ "KFUHNKOutletWise" + "_";
                                DateTime ChkDt1 = System.DateTime.Now; ChkDt1 = DateTime.Parse(ChkDt1.ToString()); FileName1 = FileName1 + System.Convert.ToString(ChkDt1.ToString("yyyyMMMddhhmmss")) + ".xls";
                                String strAbstractTable1 = "";
                                String strSummaryAbstract1 = String.Empty;
                                String filepath1 = String.Empty;
                                filepath1 = Server.MapPath(FileName1);
                                if (File.Exists(filepath1))
                                    File.Delete(filepath1);

                                StringWriter swr1 = new StringWriter();
                                HtmlTextWriter htr1 = new HtmlTextWriter(swr1);
                                strAbstractTable1 = exp.Export_Master_Excel("", "KFUHNK Outlet Wise", "For Current Financial Year", "", "", ds, true, true);

                                StreamWriter wr1 = File.AppendText(filepath1);
                                wr1.WriteLine(strAbstractTable1);
                                wr1.Close();

                                string fp1 = "<script language=JavaScript>window.open('" + FileName1 + "');</script>";
                                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                                {
                                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fp1);
                                }
                            }
                            catch (OdbcException ex) { exp.WriteToLog("NewWelcomeFavourite.aspx.cs :Page_Load()", ex.ToString()); }
                        }
                        else if (ControlId == "526.000")
                        {
                            cmbOption.Visible = false;
                            CriteriaEngine.Visible = false;
                            btnReset.Visible = false;
                            btnGenerate.Visible = false;
                            lblToDt.Visible = false;
                            dateSelect.Visible = false;
                            try
                            {
                                ds = new DataSet();
                                da = new OdbcDataAdapter("EXEC prKFUHNKExecutiveWise '" + UserId + "'", conn);
                                da.SelectCommand.CommandTimeout = 0;
                                Session["ErrorPosition"] = "After EXEC prKFUHNKExecutiveWise";
                                da.Fill(ds);
                                Session["IndentReport"] = ds;
                                // Temp Excel
                                String FileName1 = (string)Session["UserId"] + "_"+ "prKFUHNKExecutiveWise" + "_";
                                DateTime ChkDt1 = System.DateTime.Now; ChkDt1 = DateTime.Parse(ChkDt1.ToString()); FileName1 = FileName1 + System.Convert.ToString(ChkDt1.ToString("yyyyMMMddhhmmss")) + ".xls";
                                String strAbstractTable1 = "";
                                String strSummaryAbstract1 = String.Empty;
                                String filepath1 = String.Empty;
                                filepath1 = Server.MapPath(FileName1);
                                if (File.Exists(filepath1))
                                    File.Delete(filepath1);

                                StringWriter swr1 = new StringWriter();
                                HtmlTextWriter htr1 = new HtmlTextWriter(swr1);
                                strAbstractTable1 = exp.Export_KFUHNKExecutiveWise("", "KFUHNK ExecutiveWise", "For Current Financial Year", "", "", ds, true, true);

                                StreamWriter wr1 = File.AppendText(filepath1);
                                wr1.WriteLine(strAbstractTable1);
                                wr1.Close();

                                string fp1 = "<script language=JavaScript>window.open('" + FileName1 + "');</script>";
                                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                                {
                                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fp1);
                                }
                            }
                            catch (OdbcException ex) { exp.WriteToLog("NewWelcomeFavourite.aspx.cs :Page_Load()", ex.ToString()); }
                        }
                        else if (ControlId == "527.000")
                        {
                            lblToDt.Text = "";
                            if (!IsPostBack)
                            {
                                cmbOption.Visible = false;
                                CriteriaEngine.Visible = false;
                                btnReset.Visible = false;                                
                                lblTo.Visible = false;
                                lblToDt.Visible = false;
                                lblPeriod.Visible = false;
                                txtNDays.Visible = true;
                                lblNDays.Visible = true;
                                lblFromDt.Text = DateTime.Today.ToString("dd/MMM/yyyy");
                            }
                        }
                        else if (ControlId != "506.000")
                        {
                            divBrand.Visible = true;
                            if (ControlId == "503.000")
                            {
                                cmbOption.Visible = false;
                                lblToDt.Visible = false;
                            }
                            else
                            {
                                cmbOption.Visible = true;
                                lblToDt.Visible = true;
                                // Index 8 of cmbOption is From Date - To Date, which keeps the
                                // criteria panel visible.
                                if (cmbOption.SelectedIndex == 8)
                                {
                                    panelCriteria.Visible = true;
                                }
                            }
                            Label7.Text = "";

                        }
                    }
                }

            }
            else
            {
                OdbcConnection objConn = new OdbcConnection(strConn);
                objConn.Open();
                OdbcCommand objCmd = new OdbcCommand();
                String filePath = "";
                strQuery = "select Name from settings where id='DASHBOARDPATH'";
                objCmd = new OdbcCommand(strQuery, objConn);
                OdbcDataReader objDR = objCmd.ExecuteReader();
                // The last DASHBOARDPATH row read wins; with no row the path stays empty.
                while (objDR.Read())
                {
                    filePath = objDR["Name"].ToString();
                }
                cmd.Dispose();
                objDR.Dispose();
                // One Table favourite anywhere in the user's list is enough to switch the whole
                // dashboard to the HTML view.
                strQuery = "select graphtype from favouritereportusers where graphtype='Table' and userid='"+UserId+"'";
                objCmd = new OdbcCommand(strQuery, objConn);
                objDR = objCmd.ExecuteReader();

                if (objDR.Read())
                {
                    CriteriaEngine.Visible = false;
                    btnGenerate.Visible = false;
                    btnReset.Visible = false;
                    WebClient webClient = new WebClient();
                    cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
                    string filePath1 = cmd.ExecuteScalar().ToString();
                    filePath1 = filePath1 +UserId+ "_DASHBOARDHTML.html";
                    Session["FilePath"] = filePath1;
                    if (File.Exists(filePath1))
                    {
                        btnExportToExcel.Visible = true;
                        cmbOption.Visible = false;
                        Label7.Text = "";
                        lblTitle.Text = "";
                        byte[] pagecontent = webClient.DownloadData(filePath1);
                        UTF8Encoding objUTF8 = new UTF8Encoding();
                        Label7.Text = objUTF8.GetString(pagecontent);
                    }
                }
                else
                {
                    String ChartImagePath;
                    ChartImagePath = "<TABLE>";
                    ChartImagePath = ChartImagePath + "<TR>";
                    DataSet DS1 = new DataSet();
                    String[] dirs1 = Directory.GetFiles(filePath, UserId + "*" + ".gif");
                    // Only serial 1 of each of the user's dashboard reports is shown, ordered by
                    // report id.
                    OdbcDataAdapter DA1 = new OdbcDataAdapter("SELECT REPORTID, SERIALNO, REMARK FROM DASHBOARD WHERE USERID ='" + UserId + "' AND SERIALNO=1 ORDER BY USERID,REPORTID,SERIALNO ", strConn);
                    DA1.SelectCommand.CommandTimeout = 0;
                    DA1.Fill(DS1);
                    DA1.Dispose();

                    DataTable DataTable1 = DS1.Tables[0];
                    int k = 0;
                    // A cell is added only when UserId-ReportId.gif exists, with a hyphen unlike
                    // the underscore of the preprocessed image. k counts added cells and a new row
                    // starts before the third and fifth, so seven images lay out as rows of 2, 2
                    // and 3, and every image after the fourth stays on the third row.
                    foreach (DataRow dr in DataTable1.Rows)
                    {
                        ReportId = dr[0].ToString();
                        SerialNo = dr[1].ToString();
                        Remarks = dr[2].ToString();
                        string filePath1 = filePath + UserId + "-" + ReportId + ".gif";
                        if (File.Exists(filePath1))
                        {
                            if (k == 2 || k == 4)
                            {
                                ChartImagePath = ChartImagePath + "</TR>";
                                ChartImagePath = ChartImagePath + "<TR>";
                            }
                            // The remark text is HTML-encoded before going into the link; the
                            // image source and lightbox link use the DASHBOARDPATH file path
                            // directly.
                            ChartImagePath = ChartImagePath + "<TD><a href='javascript:CallChartFunction(C:\\\\ZalbeNo 2005\\\\DASHBOARD\\\\000000000000001-1.gif);' >" + HttpUtility.HtmlEncode(Remarks) + "</a></br>" +
                                "<a class='thumbnail' href='" + filePath + UserId + "-" + ReportId + ".gif' rel ='lightbox'>" +
                                "<IMG src='" + filePath + UserId + "-" + ReportId + ".gif' height='210px' width='350px' border='0' ></a></TD>";
                            k = k + 1;
                        }
                    }
                    ChartImagePath = ChartImagePath + "</TR></TABLE>";
                    thumbNail.InnerHtml = ChartImagePath;
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" NewWelcomeFavourite.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            //To close the database connection
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            if (cNn != null && cNn.State == ConnectionState.Open)
            {
                cNn.Close();
            }
        }

    }
    /// <summary>
    /// InitializeComponent attaches Page_Load to the Load event before base.OnInit raises Init.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
    /// <summary>
    /// Runs after Page_Load on the postback. With the criteria engine on, it walks the checked
    /// nodes of TreeView1, TreeView3 and TreeView2 in that order, each stage appending to the same
    /// pair of clauses, then merges the area list with or without the NIM subgroup. It then adjusts
    /// the period text for special CONTROLIDs, runs processData, writes the chosen Excel layout to
    /// a timestamped file, opens it, and records the criteria summary in the audit log.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {

        // LevelRTF gains one closing parenthesis for each fnGetCustomersOnly group opened in the
        // area stage and LevelITF one for each area subgroup value added; with NIM checked, both
        // empty means the area list is dropped.
        String LevelRTF = "";
        String LevelITF = "";

        // A fresh connection replaces the one Page_Load closed; finally closes it again.
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        
        try
        {
            conn.Open();
            
            // p counts checked children of the current node; it is reset after each item node that
            // has children and again before the area stage.
            int p = 0;

            if (CriteEngine)
            {
                // CONTROLID 501.000 gets column names qualified with PItem and PCustomer; the else
                // branch repeats the same steps with unqualified CustomerId.
                if (ControlId == "501.000")
                {
                    // The item list opens only when something is checked; the trailing comma of
                    // the last value is later replaced by the closing parenthesis.
                    if (TreeView1.CheckedNodes.Count != 0)
                    {
                        strWhereClause = strWhereClause + " and PItem.itemId in (";
                        strWhereClauseSingle = strWhereClauseSingle + " and PItem.itemId in (";
                    }
                    // A checked node whose children are all checked is summarised by its own name
                    // as Brand, otherwise its children are listed as Items. If any child is
                    // checked only those are added, if none is all are, and a checked leaf adds
                    // its own value. Checking brand B and its item I1 out of I1 and I2 adds I1
                    // once: B contributes it and the later I1 node fails the Contains test.
                    foreach (TreeNode nod1 in TreeView1.CheckedNodes)
                    {
                        string ItmNode1 = nod1.Text;
                        string ItmValue1 = nod1.Value;
                        TreeNodeCollection ItmNodeCollection = nod1.ChildNodes;
                        int cnt2 = ItmNodeCollection.Count;

                        bool singleBrand = false;
                        for (int i = 0; i < cnt2; i++)
                        {
                            if (ItmNodeCollection[i].Checked)
                            {
                                p = p + 1;
                            }
                        }
                        if (cnt2 == p && cnt2 != 0)
                        {
                            strWhereClauseExcelBrand = " Brand : " + ItmNode1;
                            singleBrand = true;
                        }
                        else if (cnt2 != 0)
                            strWhereClauseExcelBrand = " Items : ";

                        // A checked node with the text Brand selects every brand: both clauses are
                        // emptied, the summary becomes All Brands and the loop stops.
                        if (ItmNode1 != "Brand")
                        {
                            bool chk = nod1.Checked;
                            for (int i = 0; i < cnt2; i++)
                            {
                                if (p > 0)
                                {
                                    if (ItmNodeCollection[i].Checked)
                                    {
                                        if (!strWhereClause.Contains(ItmNodeCollection[i].Value))
                                            strWhereClause = strWhereClause + "''" + ItmNodeCollection[i].Value + "'',";
                                        if (!singleBrand)
                                            strWhereClauseExcelBrand = strWhereClauseExcelBrand + ItmNodeCollection[i].Text + ", ";
                                        if (!strWhereClauseSingle.Contains(ItmNodeCollection[i].Value))
                                            strWhereClauseSingle = strWhereClauseSingle + "'" + ItmNodeCollection[i].Value + "',";
                                    }
                                }
                                else
                                {
                                    if (!strWhereClause.Contains(ItmNodeCollection[i].Value))
                                        strWhereClause = strWhereClause + "''" + ItmNodeCollection[i].Value + "'',";
                                    if (!singleBrand)
                                        strWhereClauseExcelBrand = strWhereClauseExcelBrand + ItmNodeCollection[i].Text + ",";
                                    if (!strWhereClauseSingle.Contains(ItmNodeCollection[i].Value))
                                        strWhereClauseSingle = strWhereClauseSingle + "'" + ItmNodeCollection[i].Value + "',";
                                }
                            }
                            if (cnt2 == 0 && p == 0)
                            {
                                if (!strWhereClause.Contains(ItmValue1))
                                    strWhereClause = strWhereClause + "''" + ItmValue1 + "'',";
                                if (!strWhereClauseSingle.Contains(ItmValue1))
                                    strWhereClauseSingle = strWhereClauseSingle + "'" + ItmValue1 + "',";
                            }
                        }
                        else
                        {
                            strWhereClause = "";
                            strWhereClauseSingle = "";
                            strWhereClauseExcel = "All Brands";
                            break;
                        }
                        // Only nodes with children flush their line into the summary and reset p;
                        // leaf nodes leave the line open.
                        if (cnt2 != 0)
                        {
                            strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelBrand + "</br>";
                            strWhereClauseExcelBrand = "";
                            p = 0;
                        }
                    }

                    // Replaces the trailing comma with the closing parenthesis; in the example
                    // above the single-quote clause ends as and PItem.itemId in ('I1').
                    if (strWhereClause != "" && TreeView1.CheckedNodes.Count != 0)
                        strWhereClause = strWhereClause.Remove(strWhereClause.Length - 1, 1) + ")";
                    if (strWhereClauseSingle != "" && TreeView1.CheckedNodes.Count != 0)
                        strWhereClauseSingle = strWhereClauseSingle.Remove(strWhereClauseSingle.Length - 1, 1) + ")";
                    // ASM[0] and ASM[1] hold the ASMRETAIL and ASMINSTITUTION setting values,
                    // compared below with the group a checked node belongs to.
                    string[] ASM = new string[2];
                    OdbcCommand objSM = new OdbcCommand("select Name from settings where id = 'ASMRETAIL'", conn);
                    ASM[0] = objSM.ExecuteScalar().ToString();
                    objSM = new OdbcCommand("select Name from settings where id = 'ASMINSTITUTION'", conn);
                    ASM[1] = objSM.ExecuteScalar().ToString();

                    // strNode keeps the group of the last checked node and carries it from this
                    // customer stage into the area stage; cnt counts checked children and is not
                    // reset between nodes.
                    string strNode = "";
                    int cnt = 0;
                    if (TreeView3.CheckedNodes.Count != 0)
                    {

                        // Customer classes go into a CustomerDetails subquery that opens two
                        // parentheses, closed together after the loop.
                        strWhereClause = strWhereClause + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (";
                        strWhereClauseExcelCust = "</br> CustomerClass (";
                        strWhereClauseSingle = strWhereClauseSingle + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (";

                    }
                    foreach (TreeNode nod3 in TreeView3.CheckedNodes)
                    {
                        string csNode = nod3.Text;
                        string csValue = nod3.Value;
                        TreeNodeCollection csNodeCollection = nod3.ChildNodes;
                        int cnt1 = csNodeCollection.Count;

                        // A leaf at depth 2 or deeper takes its parent's value as its group; a
                        // node with children uses its own value, except the text Mumbai, which
                        // clears it.
                        if (cnt1 == 0)
                        {
                            if (nod3.Depth >= 2)
                            {
                                strNode = nod3.Parent.Value;
                            }
                        }
                        else if (cnt1 > 0)
                        {
                            if (csNode == "Mumbai")
                            {
                                strNode = "";
                            }
                            else
                            {
                                strNode = nod3.Value;
                            }
                        }

                        // Checked children, or all children when none is checked, are added with
                        // the same Contains test as the item stage, and their text joins the
                        // summary; a checked leaf with nothing counted adds its own value.
                        if (csNode != "CustomerClass")
                        {
                            bool chk = nod3.Checked;

                            for (int i = 0; i < cnt1; i++)
                            {
                                if (csNodeCollection[i].Checked)
                                {
                                    cnt = cnt + 1;
                                }
                            }
                            for (int i = 0; i < cnt1; i++)
                            {
                                if (cnt > 0)
                                {
                                    if (csNodeCollection[i].Checked)
                                    {
                                        if (!strWhereClause.Contains(csNodeCollection[i].Value))
                                        {
                                            strWhereClause = strWhereClause + "''" + csNodeCollection[i].Value + "'',";
                                            strWhereClauseExcelCust = strWhereClauseExcelCust + csNodeCollection[i].Text + ", ";
                                        }
                                        if (!strWhereClauseSingle.Contains(csNodeCollection[i].Value))
                                            strWhereClauseSingle = strWhereClauseSingle + "'" + csNodeCollection[i].Value + "',";
                                    }
                                }
                                else
                                {
                                    if (!strWhereClause.Contains(csNodeCollection[i].Value))
                                    {
                                        strWhereClause = strWhereClause + "''" + csNodeCollection[i].Value + "'',";
                                        strWhereClauseExcelCust = strWhereClauseExcelCust + csNodeCollection[i].Text + ", ";
                                    }
                                    if (!strWhereClauseSingle.Contains(csNodeCollection[i].Value))
                                        strWhereClauseSingle = strWhereClauseSingle + "'" + csNodeCollection[i].Value + "',";
                                }
                            }
                            if (cnt1 == 0 && cnt == 0)
                            {
                                if (!strWhereClause.Contains(csValue))
                                    strWhereClause = strWhereClause + "''" + csValue + "'',";
                                if (!strWhereClauseSingle.Contains(csValue))
                                    strWhereClauseSingle = strWhereClauseSingle + "'" + csValue + "',";
                                strWhereClauseExcelCust = strWhereClauseExcelCust + csNode + ", ";
                            }
                        }
                        else
                        {
                            // A checked root named CustomerClass selects every class: the customer
                            // subquery is cut off at its IndexOf, keeping any item filter in
                            // front, or the clause is emptied when there is no item filter, and
                            // the loop stops.
                            if (!strWhereClause.Contains("PItem.itemId in"))
                                strWhereClause = "";
                            else
                            {
                                int index = strWhereClause.IndexOf("and PCustomer.CustomerId in");
                                strWhereClause = strWhereClause.Remove(index);
                            }
                            if(!strWhereClauseSingle.Contains("PItem.itemId in")){
                                strWhereClauseSingle = "";
                                break;
                            }
                            int indexS = strWhereClauseSingle.IndexOf("and PCustomer.CustomerId in");
                            strWhereClauseSingle = strWhereClauseSingle.Remove(indexS);
                            break;
                        }

                        // When every child of a group is checked, the summary is rewritten to name
                        // that class.
                        if (cnt1 == cnt && cnt1 != 0)
                        {
                            strWhereClauseExcelCust = "<br /> Customer Class : " + csNode + strWhereClauseExcelCust + ")";
                        }
                    }
                    strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelCust;
                    // Replaces the trailing comma with the two parentheses that close the class
                    // list and its subquery; the Contains test skips this when the customer part
                    // was cut off.
                    if (strWhereClause != "" && TreeView3.CheckedNodes.Count != 0)
                    {
                        if (strWhereClause.Contains("PCustomer.CustomerId"))
                        {
                            strWhereClause = strWhereClause.Remove(strWhereClause.Length - 1, 1) + "))";
                        }
                    }
                    if (strWhereClauseSingle != "" && TreeView3.CheckedNodes.Count != 0)
                    {
                        if (strWhereClauseSingle.Contains("PCustomer.CustomerId"))
                        {
                            strWhereClauseSingle = strWhereClauseSingle.Remove(strWhereClauseSingle.Length - 1, 1) + "))";
                        }
                    }
                    // When the last group seen is the retail or institution value, customers are
                    // also limited to fnGetCustomersOnly of that value, unless the value already
                    // appears in the clause.
                    if (strNode == ASM[0])
                    {
                        if (!strWhereClause.Contains(strNode))
                            strWhereClause = strWhereClause + " and PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[0] + "''))";
                        if (!strWhereClauseSingle.Contains(strNode))
                            strWhereClauseSingle = strWhereClauseSingle + " and PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[0] + "'))";
                    }
                    if (strNode == ASM[1])
                    {
                        if (!strWhereClause.Contains(strNode))
                            strWhereClause = strWhereClause + " and PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[1] + "''))";
                        if (!strWhereClauseSingle.Contains(strNode))
                            strWhereClauseSingle = strWhereClauseSingle + " and PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[1] + "'))";
                    }
                    p = 0;
                    // Checked areas append a bare and, which the branches below complete with
                    // fnGetCustomersOnly groups each followed by or, and open the subgroup list in
                    // the Octroi pair.
                    if (TreeView2.CheckedNodes.Count != 0)
                    {
                        strWhereClause = strWhereClause + " and";
                        strWhereClauseSingle = strWhereClauseSingle + " and";
                        strWhereClauseExcelArea = "<br /> Area : ";

                        strWhereCaluseOctroi = strWhereCaluseOctroi + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (";
                        strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (";

                    }
                    // With no area checked, the summary says Area : Mumbai and the Octroi pair
                    // excludes customers of the NIM subgroup; its subquery is left unclosed until
                    // the final merge adds the parentheses.
                    if (TreeView2.CheckedNodes.Count == 0)
                    {
                        OdbcCommand objNIM = new OdbcCommand("select name from settings where id = 'NIM'", conn);
                        string strNIM = objNIM.ExecuteScalar().ToString();
                        strWhereClauseExcelArea = "<br /> Area : Mumbai";
                        strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelArea;
                        strWhereCaluseOctroi = strWhereCaluseOctroi + " and PCustomer.CustomerId not in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (''" + strNIM + "'')";
                        strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + " and PCustomer.CustomerId not in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in ('" + strNIM + "')";
                    }
                    // Each checked area node first resolves its group: a leaf at depth 2 or deeper
                    // takes its grandparent's value, a node with children its parent's value, and
                    // nodes named Mumbai or Area clear it. The checked-child counting of the item
                    // stage then picks a Zone summary or a Subzone list.
                    foreach (TreeNode nod2 in TreeView2.CheckedNodes)
                    {
                        string ItmNode1 = nod2.Text;
                        string ItmValue1 = nod2.Value;
                        TreeNodeCollection ItmNodeCollection = nod2.ChildNodes;
                        int cnt2 = ItmNodeCollection.Count;

                        if (cnt2 == 0)
                        {
                            if (nod2.Depth >= 2)
                            {
                                strNode = nod2.Parent.Parent.Value;
                            }
                        }
                        else if (cnt2 > 0)
                        {

                            if (ItmNode1 == "Mumbai")
                            {
                                strNode = "";
                            }
                            else if (ItmNode1 == "Area")
                            {
                                strNode = "";
                            }
                            else
                            {
                                strNode = nod2.Parent.Value;
                            }
                        }

                        bool singleZone = false;
                        for (int i = 0; i < cnt2; i++)
                        {
                            if (ItmNodeCollection[i].Checked)
                            {
                                p = p + 1;
                            }
                        }
                        if (cnt2 == p && cnt2 != 0)
                        {
                            strWhereClauseExcelArea = "<br /> Zone : " + ItmNode1;
                            singleZone = true;
                        }
                        else if (cnt2 != 0)
                            strWhereClauseExcelArea = " Subzone : ";
                        // Every node except Mumbai adds values below; a checked Mumbai node goes
                        // to the else branch instead.
                        if (ItmNode1 != "Mumbai")
                        {
                            bool chk = nod2.Checked;
                            // Children of the retail group first add one fnGetCustomersOnly group
                            // for ASM[0] followed by or, counted in LevelRTF. Child values then go
                            // into the Octroi list, each counted in LevelITF, except under the
                            // node named Area, where the list is dropped and the summary becomes
                            // Mumbai And NIM.
                            for (int i = 0; i < cnt2; i++)
                            {
                                if (p > 0)
                                {
                                    if (ItmNodeCollection[i].Checked)
                                    {
                                        if (strNode == ASM[0])
                                        {
                                            if (!strWhereClause.Contains(strNode))
                                            {
                                                strWhereClause = strWhereClause + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[0] + "'') or ";
                                                LevelRTF = LevelRTF + ")";
                                            }
                                            if (!strWhereClauseSingle.Contains(strNode))
                                            {
                                                strWhereClauseSingle = strWhereClauseSingle + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[0] + "') or ";
                                            }
                                        }
                                        if (ItmNode1 != "Area")
                                        {
                                            strWhereCaluseOctroi = strWhereCaluseOctroi + "''" + ItmNodeCollection[i].Value + "'',";
                                            strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + "'" + ItmNodeCollection[i].Value + "',";
                                            LevelITF = LevelITF + ")";
                                        }
                                        if (ItmNode1 == "Area")
                                        {
                                            strWhereCaluseOctroi = "";
                                            strWhereCaluseOctroiSingle = "";
                                            strWhereClauseExcelArea = "<br /> Area : Mumbai And NIM";
                                            if (!strWhereClauseExcel.Contains("<br /> Area : Mumbai And NIM"))
                                                strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelArea;
                                        }
                                        if (!singleZone)
                                            strWhereClauseExcelArea = strWhereClauseExcelArea + ItmNodeCollection[i].Text + ", ";
                                    }
                                }

                                else
                                {
                                    if (strNode == ASM[0])
                                    {
                                        if (!strWhereClause.Contains(strNode))
                                        {
                                            strWhereClause = strWhereClause + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[0] + "'') or ";
                                            LevelRTF = LevelRTF + ")";
                                        }
                                        if (!strWhereClauseSingle.Contains(strNode))
                                        {
                                            strWhereClauseSingle = strWhereClauseSingle + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[0] + "') or ";
                                        }
                                    }
                                    strWhereCaluseOctroi = strWhereCaluseOctroi + "''" + ItmNodeCollection[i].Value + "'',";
                                    if (!singleZone)
                                        strWhereClauseExcelArea = strWhereClauseExcelArea + ItmNodeCollection[i].Text + ", ";
                                    strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + "'" + ItmNodeCollection[i].Value + "',";
                                    LevelITF = LevelITF + ")";
                                }
                            }
                            // A checked leaf other than Retail adds its own value to the Octroi
                            // list; under Mumbai it also adds the institution group, otherwise the
                            // retail group and, when the institution value is already present, the
                            // institution group too.
                            if (cnt2 == 0 && p == 0)
                            {
                                if (ItmNode1 != "Retail")
                                {
                                    if (strNode == "Mumbai")
                                    {
                                        strWhereCaluseOctroi = strWhereCaluseOctroi + "''" + ItmValue1 + "'',";
                                        strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + "'" + ItmValue1 + "',";
                                        LevelITF = LevelITF + ")";
                                        if (!singleZone)
                                            strWhereClauseExcelArea = strWhereClauseExcelArea + ItmNode1 + ", ";
                                        if (!strWhereClause.Contains(ASM[1]))
                                        {
                                            strWhereClause = strWhereClause + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[1] + "'') or ";
                                            LevelRTF = LevelRTF + ")";
                                        }
                                        if (!strWhereClauseSingle.Contains(ASM[1]))
                                        {
                                            strWhereClauseSingle = strWhereClauseSingle + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[1] + "') or ";
                                        }
                                    }
                                    else
                                    {
                                        strWhereCaluseOctroi = strWhereCaluseOctroi + "''" + ItmValue1 + "'',";
                                        strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + "'" + ItmValue1 + "',";
                                        LevelITF = LevelITF + ")";
                                        if (!singleZone)
                                            strWhereClauseExcelArea = strWhereClauseExcelArea + ItmNode1 + ", ";
                                        if (!strWhereClause.Contains(ASM[1]))
                                        {
                                            strWhereClause = strWhereClause + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[0] + "'') or ";
                                            LevelRTF = LevelRTF + ")";
                                        }
                                        if (!strWhereClauseSingle.Contains(ASM[1]))
                                        {
                                            strWhereClauseSingle = strWhereClauseSingle + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[0] + "') or ";
                                        }
                                        if (strWhereClause.Contains(ASM[1]))
                                        {
                                            strWhereClause = strWhereClause + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[1] + "'') or ";
                                            LevelRTF = LevelRTF + ")";
                                        }
                                        if (strWhereClauseSingle.Contains(ASM[1]))
                                        {
                                            strWhereClauseSingle = strWhereClauseSingle + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[1] + "') or ";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A node with children, or a leaf already counted, under Mumbai
                                // adds only the institution group and its summary text.
                                if (strNode == "Mumbai")
                                {
                                    if (!singleZone)
                                        strWhereClauseExcelArea = "," + strWhereClauseExcelArea + ItmNode1 + ", ";
                                    if (!strWhereClause.Contains(ASM[1]))
                                    {
                                        strWhereClause = strWhereClause + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[1] + "'') or ";
                                        LevelRTF = LevelRTF + ")";
                                    }
                                    if (!strWhereClauseSingle.Contains(ASM[1]))
                                    {
                                        strWhereClauseSingle = strWhereClauseSingle + " PCustomer.CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[1] + "') or ";
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A checked Mumbai node resets clauses that hold no item or customer
                            // filter, drops an Octroi pair that still holds its opening text,
                            // defaults the summary to Area : Mumbai and stops the loop.
                            if (!strWhereClause.Contains("PItem.itemId in") && !strWhereClause.Contains("PCustomer.CustomerId in"))
                                strWhereClause = "";
                            if (!strWhereClauseSingle.Contains("PItem.itemId in") && !strWhereClauseSingle.Contains("PCustomer.CustomerId in"))
                                strWhereClauseSingle = "";

                            if (strWhereCaluseOctroi.Contains(" and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (") && strWhereCaluseOctroiSingle.Contains(" and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in ("))
                            {
                                strWhereCaluseOctroi = "";
                                strWhereCaluseOctroiSingle = "";
                            }
                            if (strWhereClauseExcelArea == "")
                            {
                                strWhereClauseExcelArea = "<br /> Area : Mumbai";
                                strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelArea;
                            }

                            break;
                        }

                        // A leaf that is not a whole zone flushes its summary text after each
                        // node.
                        if (cnt2 == 0)
                        {
                            if (!singleZone)
                            {
                                strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelArea;
                                strWhereClauseExcelArea = "";
                            }
                        }
                    }

                    // With NIM checked, the NIM subgroup joins the area list: its trailing comma
                    // becomes ,''NIM'' plus two closing parentheses, and the list is dropped when
                    // no group or value was counted. The merge then removes the last three
                    // characters of the main clause, the dangling and or or, where needed.
                    if (chkNIM.Checked)
                    {
                        cmd = new OdbcCommand("select Name from settings where id = 'NIM'", conn);
                        string strNIM = cmd.ExecuteScalar().ToString();
                        if (strWhereCaluseOctroi == "")
                        {
                            strWhereCaluseOctroi = "";
                            strWhereCaluseOctroiSingle = "";
                        }
                        else if (strWhereCaluseOctroi != "")
                        {
                            if (LevelRTF != "" || LevelITF != "")
                            {
                                strWhereCaluseOctroi = strWhereCaluseOctroi.Remove(strWhereCaluseOctroi.Length - 1, 1) + ",''" + strNIM + "''))";
                                strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle.Remove(strWhereCaluseOctroiSingle.Length - 1, 1) + ",'" + strNIM + "'))";
                            }
                            if (LevelRTF == "" && LevelITF == "")
                            {
                                strWhereCaluseOctroi = "";
                                strWhereCaluseOctroiSingle = "";
                            }
                        }
                        if (strWhereClause != "")
                        {
                            // Length - 3 > 1 means more than four characters; the bare and
                            // appended above is exactly four, so a clause holding only it is
                            // replaced by the area list.
                            if (strWhereClause.Length - 3 > 1)
                            {
                                if (strWhereCaluseOctroi != "" && strWhereCaluseOctroiSingle != "")
                                {
                                    strWhereClause = strWhereClause.Remove(strWhereClause.Length - 3, 3) + ")" + strWhereCaluseOctroi;
                                    strWhereClauseSingle = strWhereClauseSingle.Remove(strWhereClauseSingle.Length - 3, 3) + ")" + strWhereCaluseOctroiSingle;
                                }
                                else if (strWhereClause.EndsWith("and") || strWhereClause.EndsWith("or"))
                                {
                                    strWhereClause = strWhereClause.Remove(strWhereClause.Length - 3, 3) + strWhereCaluseOctroi;
                                    strWhereClauseSingle = strWhereClauseSingle.Remove(strWhereClauseSingle.Length - 3, 3) + strWhereCaluseOctroiSingle;
                                }
                                else
                                {
                                    strWhereClause = strWhereClause + strWhereCaluseOctroi;
                                    strWhereClauseSingle = strWhereClauseSingle + strWhereCaluseOctroiSingle;
                                }
                            }
                            else
                            {
                                strWhereClause = strWhereCaluseOctroi;
                                strWhereClauseSingle = strWhereCaluseOctroiSingle;
                            }
                        }
                        else
                        {
                            strWhereClause = strWhereCaluseOctroi;
                            strWhereClauseSingle = strWhereCaluseOctroiSingle;
                        }
                    }
                    else
                    {
                        // Without NIM, the last three characters decide whether a dangling and or
                        // or is removed before the area list is attached.
                        if (strWhereClause != "" && !strWhereClause.Substring(strWhereClause.Length - 3, 3).Contains("and") && strWhereClause != "" && !strWhereClause.Substring(strWhereClause.Length - 3, 3).Contains("or"))
                        {
                            // The open fnGetCustomersOnly groups are closed by LevelRTF and the
                            // area list's last character replaced by two parentheses. With no area
                            // checked, an item clause gets and PCustomer.CustomerId not in (select
                            // ... in (''NIM'')): the exclusion loses its last parenthesis and
                            // gains two, leaving both parentheses it opened closed.
                            if (strWhereCaluseOctroi != "" && strWhereClause != "")
                                strWhereClause = strWhereClause + LevelRTF + strWhereCaluseOctroi.Remove(strWhereCaluseOctroi.Length - 1, 1) + ")" + ")";
                            if (strWhereCaluseOctroiSingle != "" && strWhereClauseSingle != "")
                                strWhereClauseSingle = strWhereClauseSingle + LevelRTF + strWhereCaluseOctroiSingle.Remove(strWhereCaluseOctroiSingle.Length - 1, 1) + ")" + ")";
                        }
                        else
                        {
                            if (strWhereCaluseOctroi != "" && strWhereClause != "")
                                strWhereClause = strWhereClause.Remove(strWhereClause.Length - 3, 3) + LevelRTF + strWhereCaluseOctroi.Remove(strWhereCaluseOctroi.Length - 1, 1) + ")" + ")";
                            if (strWhereCaluseOctroiSingle != "" && strWhereClauseSingle != "")
                                strWhereClauseSingle = strWhereClauseSingle.Remove(strWhereClauseSingle.Length - 3, 3) + LevelRTF + strWhereCaluseOctroiSingle.Remove(strWhereCaluseOctroiSingle.Length - 1, 1) + ")" + ")";
                        }
                        // An empty clause takes the area list plus one parenthesis, which yields
                        // the same closing as the example above.
                        if (strWhereCaluseOctroi != "" && strWhereClause == "")
                            strWhereClause = strWhereCaluseOctroi + ")";
                        if (strWhereCaluseOctroiSingle != "" && strWhereClauseSingle == "")
                            strWhereClauseSingle = strWhereCaluseOctroiSingle + ")";
                    }
                }
                else
                {
                    // Every CONTROLID other than 501.000 repeats those steps with unqualified
                    // CustomerId; its fnGetCustomersOnly groups close their own two parentheses
                    // before or, and LevelRTF is cleared before the merge without NIM.
                    if (TreeView1.CheckedNodes.Count != 0)
                    {
                        strWhereClause = strWhereClause + " and PItem.itemId in (";
                        strWhereClauseSingle = strWhereClauseSingle + " and PItem.itemId in (";
                    }
                    foreach (TreeNode nod1 in TreeView1.CheckedNodes)
                    {
                        string ItmNode1 = nod1.Text;
                        string ItmValue1 = nod1.Value;
                        TreeNodeCollection ItmNodeCollection = nod1.ChildNodes;
                        int cnt2 = ItmNodeCollection.Count;

                        bool singleBrand = false;
                        for (int i = 0; i < cnt2; i++)
                        {
                            if (ItmNodeCollection[i].Checked)
                            {
                                p = p + 1;
                            }
                        }
                        if (cnt2 == p && cnt2 != 0)
                        {
                            strWhereClauseExcelBrand = " Brand : " + ItmNode1;
                            singleBrand = true;
                        }
                        else if (cnt2 != 0)
                            strWhereClauseExcelBrand = " Items : ";

                        if (ItmNode1 != "Brand")
                        {
                            bool chk = nod1.Checked;
                            for (int i = 0; i < cnt2; i++)
                            {
                                if (p > 0)
                                {
                                    if (ItmNodeCollection[i].Checked)
                                    {
                                        if (!strWhereClause.Contains(ItmNodeCollection[i].Value))
                                            strWhereClause = strWhereClause + "''" + ItmNodeCollection[i].Value + "'',";
                                        if (!singleBrand)
                                            strWhereClauseExcelBrand = strWhereClauseExcelBrand + ItmNodeCollection[i].Text + ", ";
                                        if (!strWhereClauseSingle.Contains(ItmNodeCollection[i].Value))
                                            strWhereClauseSingle = strWhereClauseSingle + "'" + ItmNodeCollection[i].Value + "',";
                                    }
                                }
                                else
                                {
                                    if (!strWhereClause.Contains(ItmNodeCollection[i].Value))
                                        strWhereClause = strWhereClause + "''" + ItmNodeCollection[i].Value + "'',";
                                    if (!singleBrand)
                                        strWhereClauseExcelBrand = strWhereClauseExcelBrand + ItmNodeCollection[i].Text + ",";
                                    if (!strWhereClauseSingle.Contains(ItmNodeCollection[i].Value))
                                        strWhereClauseSingle = strWhereClauseSingle + "'" + ItmNodeCollection[i].Value + "',";
                                }
                            }
                            if (cnt2 == 0 && p == 0)
                            {
                                if (!strWhereClause.Contains(ItmValue1))
                                    strWhereClause = strWhereClause + "''" + ItmValue1 + "'',";
                                if (!strWhereClauseSingle.Contains(ItmValue1))
                                    strWhereClauseSingle = strWhereClauseSingle + "'" + ItmValue1 + "',";
                            }
                        }
                        else
                        {
                            strWhereClause = "";
                            strWhereClauseSingle = "";
                            strWhereClauseExcel = "All Brands";
                            break;
                        }
                        if (cnt2 != 0)
                        {
                            strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelBrand + "</br>";
                            strWhereClauseExcelBrand = "";
                            p = 0;
                        }
                    }

                    if (strWhereClause != "" && TreeView1.CheckedNodes.Count != 0)
                        strWhereClause = strWhereClause.Remove(strWhereClause.Length - 1, 1) + ")";
                    if (strWhereClauseSingle != "" && TreeView1.CheckedNodes.Count != 0)
                        strWhereClauseSingle = strWhereClauseSingle.Remove(strWhereClauseSingle.Length - 1, 1) + ")";
                    string[] ASM = new string[2];
                    OdbcCommand objSM = new OdbcCommand("select Name from settings where id = 'ASMRETAIL'", conn);
                    ASM[0] = objSM.ExecuteScalar().ToString();
                    objSM = new OdbcCommand("select Name from settings where id = 'ASMINSTITUTION'", conn);
                    ASM[1] = objSM.ExecuteScalar().ToString();

                    string strNode = "";
                    int cnt = 0;
                    if (TreeView3.CheckedNodes.Count != 0)
                    {

                        // Same class subquery without the PCustomer prefix; the Remove below looks
                        // for and CustomerId in, so both texts must change together.
                        strWhereClause = strWhereClause + " and CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (";
                        strWhereClauseExcelCust = "</br> CustomerClass (";
                        strWhereClauseSingle = strWhereClauseSingle + " and CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (";
                    }
                    foreach (TreeNode nod3 in TreeView3.CheckedNodes)
                    {
                        string csNode = nod3.Text;
                        string csValue = nod3.Value;
                        TreeNodeCollection csNodeCollection = nod3.ChildNodes;
                        int cnt1 = csNodeCollection.Count;

                        if (cnt1 == 0)
                        {
                            if (nod3.Depth >= 2)
                            {
                                strNode = nod3.Parent.Value;
                            }
                        }
                        else if (cnt1 > 0)
                        {
                            if (csNode == "Mumbai")
                            {
                                strNode = "";
                            }
                            else
                            {
                                strNode = nod3.Value;
                            }
                        }

                        if (csNode != "CustomerClass")
                        {
                            bool chk = nod3.Checked;

                            for (int i = 0; i < cnt1; i++)
                            {
                                if (csNodeCollection[i].Checked)
                                {
                                    cnt = cnt + 1;
                                }
                            }
                            for (int i = 0; i < cnt1; i++)
                            {
                                if (cnt > 0)
                                {
                                    if (csNodeCollection[i].Checked)
                                    {
                                        if (!strWhereClause.Contains(csNodeCollection[i].Value))
                                        {
                                            strWhereClause = strWhereClause + "''" + csNodeCollection[i].Value + "'',";
                                            strWhereClauseExcelCust = strWhereClauseExcelCust + csNodeCollection[i].Text + ", ";
                                        }
                                        if (!strWhereClauseSingle.Contains(csNodeCollection[i].Value))
                                            strWhereClauseSingle = strWhereClauseSingle + "'" + csNodeCollection[i].Value + "',";
                                    }
                                }
                                else
                                {
                                    if (!strWhereClause.Contains(csNodeCollection[i].Value))
                                    {
                                        strWhereClause = strWhereClause + "''" + csNodeCollection[i].Value + "'',";
                                        strWhereClauseExcelCust = strWhereClauseExcelCust + csNodeCollection[i].Text + ", ";
                                    }
                                    if (!strWhereClauseSingle.Contains(csNodeCollection[i].Value))
                                        strWhereClauseSingle = strWhereClauseSingle + "'" + csNodeCollection[i].Value + "',";
                                }
                            }
                            if (cnt1 == 0 && cnt == 0)
                            {
                                if (!strWhereClause.Contains(csValue))
                                    strWhereClause = strWhereClause + "''" + csValue + "'',";
                                if (!strWhereClauseSingle.Contains(csValue))
                                    strWhereClauseSingle = strWhereClauseSingle + "'" + csValue + "',";
                                strWhereClauseExcelCust = strWhereClauseExcelCust + csNode + ", ";
                            }
                        }
                        else
                        {
                            if (!strWhereClause.Contains("PItem.itemId in"))
                                strWhereClause = "";
                            else
                            {
                                int index = strWhereClause.IndexOf("and CustomerId in");
                                strWhereClause = strWhereClause.Remove(index);
                            }
                            // Unlike the 501.000 branch, this tests for itemId in without the
                            // PItem prefix.
                            if(!strWhereClauseSingle.Contains("itemId in")){
                                strWhereClauseSingle = "";
                                break;
                            }
                            int indexS = strWhereClauseSingle.IndexOf("and CustomerId in");
                            strWhereClauseSingle = strWhereClauseSingle.Remove(indexS);
                            break;
                        }

                        if (cnt1 == cnt && cnt1 != 0)
                        {
                            strWhereClauseExcelCust = "<br /> Customer Class : " + csNode + strWhereClauseExcelCust + ")";
                        }
                    }
                    strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelCust;
                    if (strWhereClause != "" && TreeView3.CheckedNodes.Count != 0)
                    {
                        if (strWhereClause.Contains("CustomerId"))
                        {
                            strWhereClause = strWhereClause.Remove(strWhereClause.Length - 1, 1) + "))";
                        }
                    }
                    if (strWhereClauseSingle != "" && TreeView3.CheckedNodes.Count != 0)
                    {
                        if (strWhereClauseSingle.Contains("CustomerId"))
                        {
                            strWhereClauseSingle = strWhereClauseSingle.Remove(strWhereClauseSingle.Length - 1, 1) + "))";
                        }
                    }

                    if (strNode == ASM[0])
                    {
                        if (!strWhereClause.Contains(strNode))
                            strWhereClause = strWhereClause + " and CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[0] + "''))";
                        if (!strWhereClauseSingle.Contains(strNode))
                            strWhereClauseSingle = strWhereClauseSingle + " and CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[0] + "'))";
                    }
                    if (strNode == ASM[1])
                    {
                        if (!strWhereClause.Contains(strNode))
                            strWhereClause = strWhereClause + " and CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[1] + "''))";
                        if (!strWhereClauseSingle.Contains(strNode))
                            strWhereClauseSingle = strWhereClauseSingle + " and CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[1] + "'))";
                    }
                    p = 0;
                    if (TreeView2.CheckedNodes.Count != 0)
                    {
                        strWhereClause = strWhereClause + " and";
                        strWhereClauseSingle = strWhereClauseSingle + " and";
                        strWhereClauseExcelArea = "<br /> Area : ";

                        strWhereCaluseOctroi = strWhereCaluseOctroi + " and CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (";
                        strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + " and CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (";

                    }
                    if (TreeView2.CheckedNodes.Count == 0)
                    {
                        OdbcCommand objNIM = new OdbcCommand("select name from settings where id = 'NIM'", conn);
                        string strNIM = objNIM.ExecuteScalar().ToString();
                        strWhereClauseExcelArea = "<br /> Area : Mumbai";
                        strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelArea;
                        strWhereCaluseOctroi = strWhereCaluseOctroi + " and CustomerId not in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (''" + strNIM + "'')";
                        strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + " and CustomerId not in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in ('" + strNIM + "')";
                    }
                    foreach (TreeNode nod2 in TreeView2.CheckedNodes)
                    {
                        string ItmNode1 = nod2.Text;
                        string ItmValue1 = nod2.Value;
                        TreeNodeCollection ItmNodeCollection = nod2.ChildNodes;
                        int cnt2 = ItmNodeCollection.Count;

                        if (cnt2 == 0)
                        {
                            if (nod2.Depth >= 2)
                            {
                                strNode = nod2.Parent.Parent.Value;
                            }
                        }
                        else if (cnt2 > 0)
                        {

                            if (ItmNode1 == "Mumbai")
                            {
                                strNode = "";
                            }
                            else if (ItmNode1 == "Area")
                            {
                                strNode = "";
                            }
                            else
                            {
                                strNode = nod2.Parent.Value;
                            }
                        }

                        bool singleZone = false;
                        for (int i = 0; i < cnt2; i++)
                        {
                            if (ItmNodeCollection[i].Checked)
                            {
                                p = p + 1;
                            }
                        }
                        if (cnt2 == p && cnt2 != 0)
                        {
                            strWhereClauseExcelArea = "<br /> Zone : " + ItmNode1;
                            singleZone = true;
                        }
                        else if (cnt2 != 0)
                            strWhereClauseExcelArea = " Subzone : ";
                        if (ItmNode1 != "Mumbai")
                        {
                            bool chk = nod2.Checked;
                            for (int i = 0; i < cnt2; i++)
                            {
                                if (p > 0)
                                {
                                    if (ItmNodeCollection[i].Checked)
                                    {
                                        if (strNode == ASM[0])
                                        {
                                            if (!strWhereClause.Contains(strNode))
                                            {
                                                strWhereClause = strWhereClause + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[0] + "'')) or ";
                                                LevelRTF = LevelRTF + ")";
                                            }
                                            if (!strWhereClauseSingle.Contains(strNode))
                                            {
                                                strWhereClauseSingle = strWhereClauseSingle + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[0] + "')) or ";
                                            }
                                        }
                                        if (ItmNode1 != "Area")
                                        {
                                            strWhereCaluseOctroi = strWhereCaluseOctroi + "''" + ItmNodeCollection[i].Value + "'',";
                                            strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + "'" + ItmNodeCollection[i].Value + "',";
                                            LevelITF = LevelITF + ")";
                                        }
                                        if (ItmNode1 == "Area")
                                        {
                                            strWhereCaluseOctroi = "";
                                            strWhereCaluseOctroiSingle = "";
                                            strWhereClauseExcelArea = "<br /> Area : Mumbai And NIM";
                                            if (!strWhereClauseExcel.Contains("<br /> Area : Mumbai And NIM"))
                                                strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelArea;
                                        }
                                        if (!singleZone)
                                            strWhereClauseExcelArea = strWhereClauseExcelArea + ItmNodeCollection[i].Text + ", ";
                                    }
                                }

                                else
                                {
                                    if (strNode == ASM[0])
                                    {
                                        if (!strWhereClause.Contains(strNode))
                                        {
                                            strWhereClause = strWhereClause + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[0] + "'')) or ";
                                            LevelRTF = LevelRTF + ")";
                                        }
                                        if (!strWhereClauseSingle.Contains(strNode))
                                        {
                                            strWhereClauseSingle = strWhereClauseSingle + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[0] + "')) or ";
                                        }
                                    }
                                    strWhereCaluseOctroi = strWhereCaluseOctroi + "''" + ItmNodeCollection[i].Value + "'',";
                                    if (!singleZone)
                                        strWhereClauseExcelArea = strWhereClauseExcelArea + ItmNodeCollection[i].Text + ", ";
                                    strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + "'" + ItmNodeCollection[i].Value + "',";
                                    LevelITF = LevelITF + ")";
                                }
                            }
                            if (cnt2 == 0 && p == 0)
                            {
                                if (ItmNode1 != "Retail")
                                {
                                    if (strNode == "Mumbai")
                                    {
                                        strWhereCaluseOctroi = strWhereCaluseOctroi + "''" + ItmValue1 + "'',";
                                        strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + "'" + ItmValue1 + "',";
                                        LevelITF = LevelITF + ")";
                                        if (!singleZone)
                                            strWhereClauseExcelArea = strWhereClauseExcelArea + ItmNode1 + ", ";
                                        if (!strWhereClause.Contains(ASM[1]))
                                        {
                                            strWhereClause = strWhereClause + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[1] + "'')) or ";
                                            LevelRTF = LevelRTF + ")";
                                        }
                                        if (!strWhereClauseSingle.Contains(ASM[1]))
                                        {
                                            strWhereClauseSingle = strWhereClauseSingle + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[1] + "')) or ";
                                        }
                                    }
                                    else
                                    {
                                        strWhereCaluseOctroi = strWhereCaluseOctroi + "''" + ItmValue1 + "'',";
                                        strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle + "'" + ItmValue1 + "',";
                                        LevelITF = LevelITF + ")";
                                        if (!singleZone)
                                            strWhereClauseExcelArea = strWhereClauseExcelArea + ItmNode1 + ", ";
                                        if (!strWhereClause.Contains(ASM[1]))
                                        {
                                            strWhereClause = strWhereClause + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[0] + "'')) or ";
                                            LevelRTF = LevelRTF + ")";
                                        }
                                        if (!strWhereClauseSingle.Contains(ASM[1]))
                                        {
                                            strWhereClauseSingle = strWhereClauseSingle + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[0] + "')) or ";
                                        }
                                        if (strWhereClause.Contains(ASM[1]))
                                        {
                                            strWhereClause = strWhereClause + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[1] + "'')) or ";
                                            LevelRTF = LevelRTF + ")";
                                        }
                                        if (strWhereClauseSingle.Contains(ASM[1]))
                                        {
                                            strWhereClauseSingle = strWhereClauseSingle + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[1] + "')) or ";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (strNode == "Mumbai")
                                {
                                    if (!singleZone)
                                        strWhereClauseExcelArea = "," + strWhereClauseExcelArea + ItmNode1 + ", ";
                                    if (!strWhereClause.Contains(ASM[1]))
                                    {
                                        strWhereClause = strWhereClause + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly(''" + ASM[1] + "'')) or ";
                                        LevelRTF = LevelRTF + ")";
                                    }
                                    if (!strWhereClauseSingle.Contains(ASM[1]))
                                    {
                                        strWhereClauseSingle = strWhereClauseSingle + " CustomerId in (select distinct CustomerId from fnGetCustomersOnly('" + ASM[1] + "')) or ";
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (strWhereClause.Contains("itemId in")== false && strWhereClause.Contains("CustomerId in") == false)
                                strWhereClause = "";
                            if (strWhereClauseSingle.Contains("itemId in") == false && strWhereClauseSingle.Contains("CustomerId in") == false)
                                strWhereClauseSingle = "";

                            if (strWhereCaluseOctroi.Contains(" and CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in (") && strWhereCaluseOctroiSingle.Contains(" and CustomerId in (select CustomerId from CustomerDetails Where CustomerDetails.SubGroupId in ("))
                            {
                                strWhereCaluseOctroi = "";
                                strWhereCaluseOctroiSingle = "";
                            }
                            if (strWhereClauseExcelArea == "")
                            {
                                strWhereClauseExcelArea = "<br /> Area : Mumbai";
                                strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelArea;
                            }

                            break;
                        }

                        if (cnt2 == 0)
                        {
                            if (!singleZone)
                            {
                                strWhereClauseExcel = strWhereClauseExcel + strWhereClauseExcelArea;
                                strWhereClauseExcelArea = "";
                            }
                        }
                    }

                    if (chkNIM.Checked)
                    {
                        cmd = new OdbcCommand("select Name from settings where id = 'NIM'", conn);
                        string strNIM = cmd.ExecuteScalar().ToString();
                        if (strWhereCaluseOctroi == "")
                        {
                            strWhereCaluseOctroi = "";
                            strWhereCaluseOctroiSingle = "";
                        }
                        else if (strWhereCaluseOctroi != "")
                        {
                            if (LevelRTF != "" || LevelITF != "")
                            {
                                strWhereCaluseOctroi = strWhereCaluseOctroi.Remove(strWhereCaluseOctroi.Length - 1, 1) + ",''" + strNIM + "''))";
                                strWhereCaluseOctroiSingle = strWhereCaluseOctroiSingle.Remove(strWhereCaluseOctroiSingle.Length - 1, 1) + ",'" + strNIM + "'))";
                            }
                            if (LevelRTF == "" && LevelITF == "")
                            {
                                strWhereCaluseOctroi = "";
                                strWhereCaluseOctroiSingle = "";
                            }
                        }
                        if (strWhereClause != "" )
                        {
                            if (strWhereClause.Length - 3 > 1)
                            {
                                if (strWhereCaluseOctroi != "" && strWhereCaluseOctroiSingle != "")
                                {
                                    strWhereClause = strWhereClause.Remove(strWhereClause.Length - 3, 3) + ")" + strWhereCaluseOctroi;
                                    strWhereClauseSingle = strWhereClauseSingle.Remove(strWhereClauseSingle.Length - 3, 3) + ")" + strWhereCaluseOctroiSingle;
                                }else if (strWhereClause.EndsWith("and") || strWhereClause.EndsWith("or"))
                                {
                                    strWhereClause = strWhereClause.Remove(strWhereClause.Length - 3, 3) + strWhereCaluseOctroi;
                                    strWhereClauseSingle = strWhereClauseSingle.Remove(strWhereClauseSingle.Length - 3, 3) + strWhereCaluseOctroiSingle;
                                }
                                else
                                {
                                    strWhereClause = strWhereClause + strWhereCaluseOctroi;
                                    strWhereClauseSingle = strWhereClauseSingle + strWhereCaluseOctroiSingle;
                                }
                            }
                            else
                            {
                                strWhereClause = strWhereCaluseOctroi;
                                strWhereClauseSingle = strWhereCaluseOctroiSingle;
                            }
                        }
                        else
                        {
                            strWhereClause = strWhereCaluseOctroi;
                            strWhereClauseSingle = strWhereCaluseOctroiSingle;
                        }
                    }
                    else
                    {
                        // Groups here are already closed where they are written, so LevelRTF is
                        // cleared and adds nothing to the merge.
                        LevelRTF = "";
                        if (strWhereClause != "" && !strWhereClause.Substring(strWhereClause.Length - 3, 3).Contains("and") && strWhereClause != "" && !strWhereClause.Substring(strWhereClause.Length - 3, 3).Contains("or"))
                        {
                            if (strWhereCaluseOctroi != "" && strWhereClause != "")
                                strWhereClause = strWhereClause + LevelRTF + strWhereCaluseOctroi.Remove(strWhereCaluseOctroi.Length - 1, 1) + ")" + ")";
                            if (strWhereCaluseOctroiSingle != "" && strWhereClauseSingle != "")
                                strWhereClauseSingle = strWhereClauseSingle + LevelRTF + strWhereCaluseOctroiSingle.Remove(strWhereCaluseOctroiSingle.Length - 1, 1) + ")" + ")";
                        }
                        else
                        {
                            if (strWhereCaluseOctroi != "" && strWhereClause != "")
                                strWhereClause = strWhereClause.Remove(strWhereClause.Length - 3, 3) + LevelRTF + strWhereCaluseOctroi.Remove(strWhereCaluseOctroi.Length - 1, 1) + ")" + ")";
                            if (strWhereCaluseOctroiSingle != "" && strWhereClauseSingle != "")
                                strWhereClauseSingle = strWhereClauseSingle.Remove(strWhereClauseSingle.Length - 3, 3) + LevelRTF + strWhereCaluseOctroiSingle.Remove(strWhereCaluseOctroiSingle.Length - 1, 1) + ")" + ")";
                        }
                        if (strWhereCaluseOctroi != "" && strWhereClause == "")
                            strWhereClause = strWhereCaluseOctroi + ")";
                        if (strWhereCaluseOctroiSingle != "" && strWhereClauseSingle == "")
                            strWhereClauseSingle = strWhereCaluseOctroiSingle + ")";
                    }
                }
            }


            // The report runs only for a non-empty id of at most 15 characters; without the
            // criteria engine both clauses stay empty.
            if (ReportId != "" && ReportId.Length <= 15)
            {
                selectOption = cmbOption.SelectedIndex;
                TestMailImport objClass = new TestMailImport();
                Session["ErrorPosition"] = "Before ProcessData Call";
                // SelDevision must be in session; ToString on a missing entry throws
                // NullReferenceException.
                objClass.isDivision = Session["SelDevision"].ToString();
                objClass.isDivisionSingle = Session["SelDevision"].ToString();
                objClass.isCriteria = strWhereClause;
                objClass.isCriteriaSingle = strWhereClauseSingle;

                // Keeps the single-quote clause from its customer filter onward, so the 510.000
                // universe count is limited by customer and area but not by item.
                if (strWhereClauseSingle != "" && strWhereClauseSingle.Contains("ItemId"))
                {
                    strWhereClauseBrandAvail = strWhereClauseSingle.Substring(strWhereClauseSingle.IndexOf("and PCustomer.CustomerId"));
                }
                // CONTROLID 513.000 ends the period on the last day of the chosen month when the
                // year or the month is earlier than today's, otherwise on today's day; month 2 of
                // a leap year gives day 29. The text is year, month and day from the dropdown
                // values.
                if (ControlId == "513.000")
                {
                    if ((int.Parse(ddlYear.SelectedValue) < (DateTime.Today).Year) || (int.Parse(ddlMonth.SelectedValue) < (DateTime.Today).Month))
                    {
                        lblToDt.Text = ddlYear.SelectedValue + "-" + ddlMonth.SelectedValue + "-" + DateTime.DaysInMonth(int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue));
                    }
                    else
                    {
                        lblToDt.Text = ddlYear.SelectedValue + "-" + ddlMonth.SelectedValue + "-" + DateTime.Today.Day;
                    }
                }
                // CONTROLID 511.000 passes the whole month as a voucherdate where clause in
                // lblToDt, from day 01 to DaysInMonth, for example day 30 for month 4.
                if (ControlId == "511.000")
                {
                    lblToDt.Text = "where voucherdate >='" + ddlYear.SelectedValue + "-" + ddlMonth.SelectedValue + "-" + "01' and voucherdate <='" + ddlYear.SelectedValue + "-" + ddlMonth.SelectedValue + "-" + DateTime.DaysInMonth(int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue)) + "' ";
                }
                // CONTROLID 519.000 appends, underscore-joined, the chosen SKU value, a second SKU
                // value, the RadioButtonList1 value and 1 for All SKU or 0 otherwise. The chosen
                // SKU always comes first: index 0 pairs with item 1, index 1 with item 0, and any
                // later index with item 0.
                if (ControlId == "519.000")
                {
                    if (rbtlSKU.SelectedItem.Text == "All SKU")
                    {
                        lblToDt.Text = lblToDt.Text + rbtlSKU.Items[0].Value + "_" + rbtlSKU.Items[1].Value + "_" + RadioButtonList1.SelectedValue.ToString() + "_1";
                    }
                    else
                    {
                        if (rbtlSKU.SelectedIndex == 0)
                        {
                            lblToDt.Text = lblToDt.Text + rbtlSKU.Items[0].Value + "_" + rbtlSKU.Items[1].Value + "_" + RadioButtonList1.SelectedValue.ToString() + "_0";
                        }
                        if (rbtlSKU.SelectedIndex == 1)
                        {
                            lblToDt.Text = lblToDt.Text + rbtlSKU.Items[1].Value + "_" + rbtlSKU.Items[0].Value + "_" + RadioButtonList1.SelectedValue.ToString() + "_0";
                        }
                        if (rbtlSKU.SelectedIndex >= 2)
                        {
                            lblToDt.Text = lblToDt.Text + rbtlSKU.SelectedValue.ToString() + "_" + rbtlSKU.Items[0].Value + "_" + RadioButtonList1.SelectedValue.ToString() + "_0";
                        } 
                    }
               }
                // CONTROLID 520.000 packs the from date, the last day of the previous month and a
                // where clause into lblToDt, separated by underscores.
                if (ControlId == "520.000")
                {
                    lblToDt.Text = DateTime.Parse(txtFromDate.Text).ToString("dd-MMM-yyyy");
                    // Day 1 of the current month minus one day is the previous month's last day,
                    // for example day 31 of month 12 when the current month is 1.
                    DateTime curr = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    DateTime lastDt = curr.AddDays(-1);
                    lblToDt.Text = lblToDt.Text + "_" + lastDt.ToString("dd-MMM-yyyy");
                    lblToDt.Text = lblToDt.Text + "_where ";
                    if (ddlPkDivision.SelectedIndex > 0)
                    {
                        // Each dropdown past its placeholder adds a condition ending in and,
                        // quotes doubled by QuoteLiteral; the last four characters are then cut,
                        // so with only brand B chosen the text ends _where  brandid= 'B' with the
                        // final and removed.
                        lblToDt.Text = lblToDt.Text + " DivisionId='" + QuoteLiteral(ddlPkDivision.SelectedValue.ToString()) + "' and ";
                    }
                    if (ddlPkBrand.SelectedIndex > 0)
                    {
                        lblToDt.Text = lblToDt.Text + " brandid= '" + QuoteLiteral(ddlPkBrand.SelectedValue.ToString()) + "' and ";
                    }
                    if (ddlPkFlavour.SelectedIndex > 0)
                    {
                        lblToDt.Text = lblToDt.Text + " Flavourid= '" + QuoteLiteral(ddlPkFlavour.SelectedValue.ToString()) + "' and ";
                    }
                    if (ddlPkItemClass.SelectedIndex > 0)
                    {
                        lblToDt.Text = lblToDt.Text + " ItemClassid= '" + QuoteLiteral(ddlPkItemClass.SelectedValue.ToString()) + "' and ";
                    }
                    if (ddlPkItemGroup.SelectedIndex > 0)
                    {
                        lblToDt.Text = lblToDt.Text + " ItemGroupid= '" + QuoteLiteral(ddlPkItemGroup.SelectedValue.ToString()) + "' and ";
                    }
                    if (ddlPkItemSize.SelectedIndex > 0)
                    {
                        lblToDt.Text = lblToDt.Text + " ItemSizeid= '" + QuoteLiteral(ddlPkItemSize.SelectedValue.ToString()) + "' and ";
                    }
                    lblToDt.Text = lblToDt.Text.Substring(0, lblToDt.Text.Length - 4);

                }

                // With both boxes filled, each date is validated by length: 11 characters, two day
                // digits, dash, three month letters, dash and four year digits, selects
                // dd-MMM-yyyy, and any other length d-MMM-yyyy.
                if (lblFromDt.Text != "" && lblToDt.Text != "")
                {
                    bool isValidFrom = true, isValidTo = true;
                    if (lblFromDt.Text.Length == 11)
                    {
                        isValidFrom = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        isValidFrom = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                    }
                    if (lblToDt.Text.Length == 11)
                    {
                        isValidTo = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        isValidTo = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                    }
                    if (isValidFrom && isValidTo != false)
                    {
                        // processData runs the report; DataGrid2 is used when set, otherwise
                        // DataGrid1 is wrapped into a DataSet, and whichever is chosen is kept in
                        // session as IndentReport.
                        objClass.processData("Dataset", UserId, ReportId, selectOption, txtNDays.Text, lblFromDt.Text, lblToDt.Text);
                        objClass.pubReportId = ReportId;
                        Session["ErrorPosition"] = "After ProcessData Call";
                        DataSet ds = new DataSet();
                        if (objClass.DataGrid2 != null)
                        {
                            ds = objClass.DataGrid2;
                            Session["IndentReport"] = ds;
                        }
                        else
                        {
                            DataTable dt = objClass.DataGrid1;
                            Session["IndentReport"] = dt;
                            ds = objGen.DataTableToDataSet(dt);
                        }
                        lblTitle.Text = objClass.rptTitle;
                        String strAbstractTable = "";
                        string tit = "";
                        // The column grouping returned by processData is handed to the exporter
                        // before any export call.
                        exp.colGroup = objClass.colGrpTemp;
                        if (ds != null)
                        {
                            // The file name starts with the user name and the title returned by
                            // processData, so that title becomes part of a file name in the site
                            // root.
                            string FileName = (string)Session["UserName"] + "_" + lblTitle.Text + "_";
                            DateTime ChkDt = System.DateTime.Now; ChkDt = DateTime.Parse(ChkDt.ToString()); FileName = FileName + System.Convert.ToString(ChkDt.ToString("yyyyMMMddhhmmss")) + ".xls";
                            String strFilt = lblTitle.Text;
                            String strSummaryAbstract = String.Empty;
                            String filepath = String.Empty;
                            filepath = Server.MapPath(FileName);
                            if (File.Exists(filepath))
                                File.Delete(filepath);

                            StringWriter swr = new StringWriter();
                            HtmlTextWriter htr = new HtmlTextWriter(swr);
                            if (lblFromDt.Text != "" && lblToDt.Text != "")
                                dateExcel = "Date Period : " + lblFromDt.Text + " To " + lblToDt.Text;

                            // CONTROLID 510.000 counts distinct customers from fnGetCustomersOnly
                            // for the user, filtered by the customer part of the criteria, shows
                            // it as Total Universe in the heading and drops the period line.
                            if (ControlId == "510.000")
                            {
                                cmd = new OdbcCommand("select count(distinct customerid) from fnGetCustomersOnly('" + UserId + "') " + strWhereClauseBrandAvail, conn);
                                cmd.CommandTimeout = 0;
                                string TSECount = cmd.ExecuteScalar().ToString();
                                lblTitle.Text = lblTitle.Text + " For Executive - " + (string)Session["UserName"];
                                tit = " Total Universe (" + TSECount + ")";
                                dateExcel = "";
                            }
                            if (ControlId == "511.000")
                            {
                                // CONTROLID 511.000 uses its own layout without heading lines or
                                // criteria summary.
                                strAbstractTable = exp.Export_Excel_AreaJumping((string)Session["CompName"], lblTitle.Text, "", "", "", ds, true, true);
                            }
                            else
                            {
                                strAbstractTable = exp.Export_Master_Excel((string)Session["CompName"], lblTitle.Text, tit + " " + dateExcel, strWhereClauseExcel, "", ds, true, true);
                            }
                            StreamWriter wr = File.AppendText(filepath);
                            wr.WriteLine(strAbstractTable);
                            wr.Close();

                            // When the IsExcel session value is true, the written HTML file is
                            // passed to SaveAsExcel.
                            bool flag = Convert.ToBoolean(Session["IsExcel"].ToString());
                            if (flag)
                            {
                                objGen.SaveAsExcel(filepath);
                            }
                            // The opened name is everything before the first dot of FileName plus
                            // .xls.
                            string fp = "<script language=JavaScript>window.open('" + FileName.Substring(0, FileName.IndexOf('.')) + ".xls');</script>";
                            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                            {
                                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fp);
                            }
                        }

                    }
                    else
                    {
                        // Either date failed validation, so no report runs on this postback.
                        lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                    }
                }
                else if (lblFrom.Text != "" && txtNDays.Text != "")
                {
                    if (ControlId == "527.000")
                    {
                        ds = new DataSet();
                        da = new OdbcDataAdapter("EXEC prDistributorFileUploadStatus ?,?,?", conn);
                        da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                        // The from date is parsed with the server culture and sent as dd/MMM/yyyy
                        // text.
                        da.SelectCommand.Parameters.AddWithValue("@FromDate", DateTime.Parse(lblFromDt.Text).ToString("dd/MMM/yyyy"));
                        da.SelectCommand.Parameters.AddWithValue("@NDays", txtNDays.Text);
                        da.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prDistributorFileUploadStatus";
                        da.Fill(ds);
                        Session["IndentReport"] = ds;
                        // Temp Excel
                        String FileName1 = (string)Session["UserId"] + "_" + "DistributorFileUploadStatus" + "_";
                        DateTime ChkDt1 = System.DateTime.Now; ChkDt1 = DateTime.Parse(ChkDt1.ToString()); FileName1 = FileName1 + System.Convert.ToString(ChkDt1.ToString("yyyyMMMddhhmmss")) + ".xls";
                        String strAbstractTable1 = "";
                        String strSummaryAbstract1 = String.Empty;
                        String filepath1 = String.Empty;
                        filepath1 = Server.MapPath(FileName1);
                        if (File.Exists(filepath1))
                            File.Delete(filepath1);

                        StringWriter swr1 = new StringWriter();
                        HtmlTextWriter htr1 = new HtmlTextWriter(swr1);

                        strAbstractTable1 = exp.DistributorFileUploadStatus_Excel(ds,(string)Session["UserName"]);

                        StreamWriter wr1 = File.AppendText(filepath1);
                        wr1.WriteLine(strAbstractTable1);
                        wr1.Close();

                        string fp1 = "<script language=JavaScript>window.open('" + FileName1 + "');</script>";
                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                        {
                            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fp1);
                        }
                    }
                }
                else
                {
                    string fp = "";
                    objClass.processData("Dataset", UserId, ReportId, selectOption, txtNDays.Text, lblFromDt.Text, lblToDt.Text);
                    objClass.pubReportId = ReportId;
                    Session["ErrorPosition"] = "After ProcessData Call";
                    DataSet ds = new DataSet();
                    if (objClass.DataGrid2 != null)
                    {
                        ds = objClass.DataGrid2;
                        Session["IndentReport"] = ds;
                    }
                    else
                    {
                        DataTable dt = objClass.DataGrid1;
                        Session["IndentReport"] = dt;
                        ds = objGen.DataTableToDataSet(dt);
                    }
                    lblTitle.Text = objClass.rptTitle;
                    String strAbstractTable = "";
                    string tit = "";
                    exp.colGroup = objClass.colGrpTemp;
                    if (ds != null)
                    {
                        string FileName = (string)Session["UserName"] + "_" + lblTitle.Text + "_";
                        DateTime ChkDt = System.DateTime.Now; ChkDt = DateTime.Parse(ChkDt.ToString()); FileName = FileName + System.Convert.ToString(ChkDt.ToString("yyyyMMMddhhmmss")) + ".xls";
                        String strFilt = lblTitle.Text;
                        String strSummaryAbstract = String.Empty;
                        String filepath = String.Empty;
                        filepath = Server.MapPath(FileName);
                        if (File.Exists(filepath))
                            File.Delete(filepath);

                        // exp.filepath is set to the same file before the export call; for 519.000
                        // this method then writes nothing to the file itself.
                        exp.filepath = filepath;
                        StringWriter swr = new StringWriter();
                        HtmlTextWriter htr = new HtmlTextWriter(swr);
                        if (lblFromDt.Text != "" && lblToDt.Text != "")
                            dateExcel = "Date Pariod : " + lblFromDt.Text + " To " + lblToDt.Text;

                        if (ControlId == "510.000")
                        {
                            cmd = new OdbcCommand("select count(distinct customerid) from fnGetCustomersOnly('" + UserId + "') " + strWhereClauseBrandAvail, conn);
                            cmd.CommandTimeout = 0;
                            string TSECount = cmd.ExecuteScalar().ToString();
                            lblTitle.Text = lblTitle.Text + " For Executive - " + (string)Session["UserName"];
                            tit = " Total Universe (" + TSECount + ")";
                            dateExcel = "";
                        }
                        if (ControlId == "511.000")
                        {
                            strAbstractTable = exp.Export_Excel_AreaJumping((string)Session["CompName"], lblTitle.Text, "", "", "", ds, true, true);
                        }
                        else if (ControlId == "515.000")
                        {
                            strAbstractTable = exp.Export_Master_ExcelKFUTracking((string)Session["CompName"], lblTitle.Text, dateExcel, strWhereClauseExcel, "", ds, true, true);
                        }
                        else if (ControlId == "516.000")
                        {
                            strAbstractTable = exp.Export_Master_ExcelKFUTrackingPara((string)Session["CompName"], lblTitle.Text, dateExcel, strWhereClauseExcel, "", ds, true, true);
                        }
                        else if (ControlId == "519.000")
                        {
                            // CONTROLID 519.000 splits the criteria again with the SKU suffix
                            // added and reads parts by position: 7 and 8, and 11 and 12, are dates
                            // for the two year ranges in the headings, 14 and 16 item ids, 15 an
                            // item alias and 2 an item id whose brand is named. Each lookup calls
                            // ToString on ExecuteScalar, so a missing pitem row throws.
                            string strQuery1 = "Select criteria From favouriteReport Where Id = '" + ReportId + "'";
                            OdbcCommand myCommand = new OdbcCommand(strQuery1, conn);
                            OdbcDataReader dr1 = myCommand.ExecuteReader();
                            dr1.Read();
                            string tempC = dr1["criteria"].ToString();
                            dr1.Close();
                            tempC = tempC + "_" + lblToDt.Text;
                            string[] ArrCriteria = new string[18];
                            ArrCriteria = tempC.Split('_');
                            int columnCount = ds.Tables[0].Columns.Count;
                            // Convert.ToDateTime parses these parts with the server culture; only
                            // their years reach the headings.
                            DateTime FLprd = System.Convert.ToDateTime(ArrCriteria[7]);
                            DateTime FLprdTo = System.Convert.ToDateTime(ArrCriteria[8]);
                            
                            DateTime prdFrom = System.Convert.ToDateTime(ArrCriteria[11]);
                            DateTime prdTo = System.Convert.ToDateTime(ArrCriteria[12]);

                            OdbcCommand cmdPrdt = new OdbcCommand("select item from pitem where itemalias  = '" + ArrCriteria[15] + "'", conn);
                            cmdPrdt.CommandTimeout = 0;
                            string prdItem = cmdPrdt.ExecuteScalar().ToString();
                            
                            cmdPrdt = new OdbcCommand("select Brandalias +' ' + itemsize from pitem where itemid  = '" + ArrCriteria[14] + "'", conn);
                            cmdPrdt.CommandTimeout = 0;
                            string prdItemRptg = cmdPrdt.ExecuteScalar().ToString();
                            
                            cmdPrdt = new OdbcCommand("select Brandalias +' ' + itemsize from pitem where itemid  = '" + ArrCriteria[16] + "'", conn);
                            cmdPrdt.CommandTimeout = 0;
                            string prdItemBaseYR = cmdPrdt.ExecuteScalar().ToString();

                            cmdPrdt = new OdbcCommand("select Brand from pitem where itemid  = '" + ArrCriteria[2] + "'", conn);
                            cmdPrdt.CommandTimeout = 0;
                            string acBrd = cmdPrdt.ExecuteScalar().ToString();

                            // All SKU passes the brand name, no base-year item and the column
                            // count minus 17; a single SKU passes its item name, the base-year
                            // item and the column count minus 19.
                            if (rbtlSKU.SelectedItem.Text == "All SKU")
                            {
                                strAbstractTable = exp.Export_Master_ExcelProductLaunching((string)Session["CompName"], "New Brand Launching Report", "", "", "", ds, true, true, ArrCriteria[1] + " " + prdFrom.Year.ToString() + "-" + prdTo.Year.ToString(), acBrd+" Actual Secondary Sale " + FLprd.Year.ToString() + "-" + FLprdTo.Year.ToString(), columnCount - 17, (int)System.Convert.ToInt16(RadioButtonList1.SelectedValue.ToString()), prdItemRptg, "", ArrCriteria[3], ArrCriteria[5]);
                            }
                            else
                            {
                                strAbstractTable = exp.Export_Master_ExcelProductLaunching((string)Session["CompName"], "New Brand Launching Report", "", "", "", ds, true, true, ArrCriteria[1] + " " + prdFrom.Year.ToString() + "-" + prdTo.Year.ToString(), prdItem + " Actual Secondary Sale " + FLprd.Year.ToString() + "-" + FLprdTo.Year.ToString(), columnCount - 19, (int)System.Convert.ToInt16(RadioButtonList1.SelectedValue.ToString()), prdItemRptg, prdItemBaseYR, ArrCriteria[3], ArrCriteria[5]);

                            }


                        }
                        else if (ControlId == "520.000")
                        {
                            strAbstractTable = exp.Export_Master_ExcelPackwiseAvailability((string)Session["CompName"], "Packwise Availability", "", "", "", ds, true, true);
                        }
                        else
                        {
                            strAbstractTable = exp.Export_Master_Excel((string)Session["CompName"], lblTitle.Text, tit + " " + dateExcel, strWhereClauseExcel, "", ds, true, true);
                        }
                        if (ControlId != "519.000")
                        {
                            StreamWriter wr = File.AppendText(filepath);
                            wr.WriteLine(strAbstractTable);
                            wr.Close();
                        }
                        // Same IsExcel conversion as the dated branch, read from session at this
                        // point.
                        bool flag = Convert.ToBoolean(Session["IsExcel"].ToString());
                        if (flag)
                        {
                            objGen.SaveAsExcel(filepath);
                        }
                        // Log entries before and after registering the script record how far the
                        // request got.
                        HttpContext.Current.Session["ErrorLocation"] = "window.open";
                        HttpContext.Current.Session["ErrorPosition"] = "";
                        exp.WriteToLog("window.open", "");
                        fp = "<script language=JavaScript>window.open('" + FileName + "');</script>";
                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                        {
                            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fp);
                        }
                        HttpContext.Current.Session["ErrorLocation"] = "after window.open";
                        HttpContext.Current.Session["ErrorPosition"] = "";
                        exp.WriteToLog("after window.open", "");
                    }
                }

                // The audit entry carries the session id, the user id, the summary with br tags
                // turned into spaces, and the current time as MM/dd/yyyy HH:mm:ss; it is written
                // only when the report id passed the check above.
                string SQL = Session.SessionID;

                strWhereClauseExcel = strWhereClauseExcel.Replace("</br>", " ");
                strWhereClauseExcel = strWhereClauseExcel.Replace("<br />", " ");
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], SQL, (string)Session["UserId"], "Favourite Report Generated By Taking Criterias Like: " + strWhereClauseExcel, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" NewWelcomeFavourite.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            //To close the database connection
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Shows the criteria panel again.
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        panelCriteria.Visible = true;
    }
    protected void chkboxBrand_CheckedChanged(object sender, EventArgs e)
    {

    }
    protected void grdBrand_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void grdBrand_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
    {

    }
    /// <summary>
    /// Validates the N days box. For option 4, Last N Days, a whole number N gives the period today
    /// minus N days to today as dd-MMM-yyyy; N of 7 covers eight calendar days counting both ends.
    /// The blank test comes after, so a blank box under option 4 first gets the invalid message,
    /// which is then replaced by Days Cannot Be Blank.
    /// </summary>
    protected void txtNDays_TextChanged(object sender, EventArgs e)
    {
        Report objReport = new Report();
        DateTime t = DateTime.Today;
        if (cmbOption.SelectedIndex == 4)
        {
            bool isValidNDays = IsNumeric(txtNDays.Text);
            if (isValidNDays == false)
            {
                // Only this message sets the red colour; later messages keep whatever colour the
                // label has.
                lblDateMessage.ForeColor = Color.Red;
                lblDateMessage.Text = "Enter Valid N Days.";
            }
            else
            {
                TimeSpan ts = new TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
                DateTime FRWK = t.Subtract(ts);
                lblFromDt.Text = FRWK.ToString("dd-MMM-yyyy");
                lblToDt.Text = t.ToString("dd-MMM-yyyy");
            }
        }
        if (txtNDays.Text == "")
        {
            lblDateMessage.Text = "";
            lblDateMessage.Text = "Days Cannot Be Blank";
            txtNDays.Focus();
            return;
        }
        // Option 8 accepts 1 to 31; int.Parse here throws FormatException on text that is not a
        // whole number.
        if (cmbOption.SelectedIndex == 8)
        {
            if (int.Parse(txtNDays.Text) <= 0 || int.Parse(txtNDays.Text) > 31)
            {
                lblDateMessage.Text = "";
                lblDateMessage.Text = "Day Cannot be less than 0 and greater than 31";
                txtNDays.Focus();
                return;
            }
        }
        else if(cmbOption.SelectedIndex == 8)
        {
            if (int.Parse(txtNDays.Text) < 0)
            {
                lblDateMessage.Text = "";
                lblDateMessage.Text = "Day Cannot be less than 0 ";
                txtNDays.Focus();
                return;
            }
        }
    }
    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, for example a'b
    /// becomes a''b; null becomes the empty string.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return (value ?? "").Replace("'", "''");
    }
    /// <summary>
    /// True when the text parses as a 32-bit integer under the current culture, so 12 and -3 pass
    /// while 1.5, an empty string and values above 2147483647 fail.
    /// </summary>
    bool IsNumeric(string NDays)
    {
        bool result;
        int dResult;
        result = int.TryParse(NDays, out dResult);
        return result;
    }
    /// <summary>
    /// Fills the period boxes for the chosen option from today's date and FirstMonth. Options 0 to
    /// 7 disable the boxes so the computed period cannot be edited, and option 8 enables them
    /// prefilled with the current financial year. The N days box is hidden first and only options 4
    /// and 7 show it again.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        DateTime t = DateTime.Today;
        lblNDays.Visible = false;
        txtNDays.Visible = false;
        if (cmbOption.SelectedIndex == 0)//Current Month To Date
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime FDT = new DateTime(t.Year, t.Month, 1);
            lblFromDt.Text = FDT.Day + "-" + rpt.getMonthInWords(FDT.Month) + "-" + FDT.Year;
            FDT = FDT.AddMonths(1);
            FDT = FDT.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(FDT.Year, FDT.Month) + "-" + rpt.getMonthInWords(FDT.Month) + "-" + FDT.Year;
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Current financial year: it began in the previous calendar year while today's month is
        // before FirstMonth. With FirstMonth 4 and today in month 2, it runs from 01 of month 4
        // last year to the day before 1 of month 4 this year, day 31 of month 3; in month 5 it
        // runs from 01 of month 4 this year to day 31 of month 3 next year.
        if (cmbOption.SelectedIndex == 1)//Current Financial Year To Date
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            t = DateTime.Today;
            if (t.Month < FirstMonth)

                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + (t.Year - 1);
            else
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + t.Year;

            if (t.Month < FirstMonth)
            {
                DateTime LDT = new DateTime(t.Year, FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 0, 0);
                DateTime LDT1 = LDT.Subtract(ts);
                lblToDt.Text = LDT1.Day + "-" + rpt.getMonthInWords(LDT1.Month) + "-" + LDT1.Year;
            }
            else
            {
                DateTime LDT = new DateTime(t.Year + 1, FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 0, 0);
                DateTime LDT1 = LDT.Subtract(ts);
                lblToDt.Text = LDT1.Day + "-" + rpt.getMonthInWords(LDT1.Month) + "-" + LDT1.Year;
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Previous month: month 1 wraps to month 12 of the previous year, and DaysInMonth gives
        // the last day, 29 when the current month is 3 in a leap year.
        if (cmbOption.SelectedIndex == 2)//Previous Month
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime FDT = new DateTime(t.Year, t.Month, 1);
            lblFromDt.Text = FDT.Day + "-" + rpt.getMonthInWords(FDT.Month == 1 ? 12 : FDT.Month - 1) + "-" + (FDT.Month == 1 ? Convert.ToString(FDT.Year - 1) : FDT.Year.ToString());
            FDT = FDT.AddMonths(1);
            FDT = FDT.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(FDT.Year, FDT.Month == 1 ? 12 : FDT.Month - 1) + "-" + rpt.getMonthInWords(FDT.Month == 1 ? 12 : FDT.Month - 1) + "-" +
                (FDT.Month == 1 ? Convert.ToString(FDT.Year - 1) : FDT.Year.ToString());
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Previous financial year: option 1's bounds moved back one year; with FirstMonth 4 and
        // today in month 2, from 01 of month 4 two years ago to day 31 of month 3 last year.
        if (cmbOption.SelectedIndex == 3)//Previous Financial Year
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            t = DateTime.Today;
            if (t.Month < FirstMonth)
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + ((t.Year - 1) - 1);
            else
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + ((t.Year) - 1);

            if (t.Month < FirstMonth)
            {
                DateTime LDT = new DateTime(t.Year, FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 0, 0);
                DateTime LDT1 = LDT.Subtract(ts);
                lblToDt.Text = LDT1.Day + "-" + rpt.getMonthInWords(LDT1.Month) + "-" + (LDT1.Year - 1);
            }
            else
            {
                DateTime LDT = new DateTime(t.Year + 1, FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 0, 0);
                DateTime LDT1 = LDT.Subtract(ts);
                lblToDt.Text = LDT1.Day + "-" + rpt.getMonthInWords(LDT1.Month) + "-" + (LDT1.Year - 1);
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Last N Days empties the period and waits for txtNDays_TextChanged to compute it.
        if (cmbOption.SelectedIndex == 4)//Last N Days
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            lblFromDt.Text = "";
            lblToDt.Text = "";
            lblNDays.Visible = true;
            txtNDays.Visible = true;
            txtNDays.Text = "";
            lblNDays.Text = "Last N Days";
        }
        // Current week runs Sunday to Saturday because DayOfWeek counts Sunday as 0; on a
        // Wednesday, value 3, it goes back three days and forward three.
        if (cmbOption.SelectedIndex == 5)//Current Week
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            t = DateTime.Today;
            int dayOfWeek = (int)t.DayOfWeek;
            int restDayOfWeek = 6 - (int)t.DayOfWeek;
            DateTime FRWK = t.Subtract(new TimeSpan(dayOfWeek, 0, 0, 0));
            DateTime TOWK = t.Add(new TimeSpan(restDayOfWeek, 0, 0, 0));
            lblFromDt.Text = FRWK.ToString("dd-MMM-yyyy");
            lblToDt.Text = TOWK.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Last week starts on the current week's Sunday minus 7 days and ends 6 days later, so it
        // always covers the previous Sunday to Saturday; TOWK1 holds the start and FRWK1 the end.
        if (cmbOption.SelectedIndex == 6)//Last Week
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            t = DateTime.Today;
            int dayOfWeek = (int)t.DayOfWeek;
            DayOfWeek daynow = t.DayOfWeek;
            DateTime Mon = t.Subtract(new TimeSpan(dayOfWeek, 0, 0, 0));
            DateTime TOWK1 = Mon.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime FRWK1 = TOWK1.Add(new TimeSpan(6, 0, 0, 0));
            lblFromDt.Text = TOWK1.ToString("dd-MMM-yyyy");
            lblToDt.Text = FRWK1.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Date Wise empties the period and shows a Day box instead.
        if (cmbOption.SelectedIndex == 7)//Date Wise
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            lblFromDt.Text = "";
            lblToDt.Text = "";
            lblNDays.Visible = true;
            lblNDays.Text = "Day";
            txtNDays.Visible = true;
            txtNDays.Text = "";
        }
        // From Date - To Date leaves the boxes editable and prefills them with the current
        // financial year exactly as option 1 computes it.
        if (cmbOption.SelectedIndex == 8)//From Date - To Date
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            t = DateTime.Today;
            if (t.Month < FirstMonth)
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + (t.Year - 1);
            else
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + t.Year;

            if (t.Month < FirstMonth)
            {
                DateTime LDT = new DateTime(t.Year, FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 0, 0);
                DateTime LDT1 = LDT.Subtract(ts);
                lblToDt.Text = LDT1.Day + "-" + rpt.getMonthInWords(LDT1.Month) + "-" + LDT1.Year;
            }
            else
            {
                DateTime LDT = new DateTime(t.Year + 1, FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 0, 0);
                DateTime LDT1 = LDT.Subtract(ts);
                lblToDt.Text = LDT1.Day + "-" + rpt.getMonthInWords(LDT1.Month) + "-" + LDT1.Year;
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
    }
    protected void lblFromDt_TextChanged(object sender, EventArgs e)
    {

    }
    protected void lblToDt_TextChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Writes the per-login area tree file for TreeView2. An empty file is created first, so even
    /// when nothing follows Page_Load finds the file and does not call this again. The user's
    /// branch id picks which pair of retail and institution settings fills ASM, the user's area
    /// decides the level, and only levels 1 to 7 produce content. Lookups run on conn, which
    /// Page_Load must have opened.
    /// </summary>
    public void createAreaXML()
    {
        TextBox2.Text = "treeImgs\\" + strLoginId + "Area.XML";
        XmlDataSource2.DataFile = TextBox2.Text;

        if (!File.Exists(HttpContext.Current.Server.MapPath(TextBox2.Text)))
        {
            writer = File.Create(HttpContext.Current.Server.MapPath(TextBox2.Text));
            writer.Close();
        }
        OdbcDataReader rdr;
        string strQuery = "";
        string strConn = "";
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        string areaId = "";
        string strLevelId = "";
        string ItmText = "";
        string ItmRName = "";

        string NIM = "";
        string CusCls = "''";
        string[] ASM = new string[2];
        OdbcCommand objSM = new OdbcCommand("select BranchId from Usermaster where id = '" + strLoginId + "'",conn);
        string BranchName = objSM.ExecuteScalar().ToString();
        // For branch ids other than the two tested, ASM keeps null entries, which the queries
        // below turn into empty text.
        if (BranchName == "000000000000002")
        {
            objSM = new OdbcCommand("select Name from settings where id = 'ASMRETAIL'", conn);
            // ExecuteScalar runs twice per setting, once to test for a missing row and once to
            // read the value.
            if (objSM.ExecuteScalar() != null)
            {
                ASM[0] = objSM.ExecuteScalar().ToString();
            }
            objSM = new OdbcCommand("select Name from settings where id = 'ASMINSTITUTION'", conn);
            if (objSM.ExecuteScalar() != null)
            {
                ASM[1] = objSM.ExecuteScalar().ToString();
            }
        }
        else if (BranchName == "000000000000481")
        {
            objSM = new OdbcCommand("select Name from settings where id = 'PASMRETAIL'", conn);
            if (objSM.ExecuteScalar() != null)
            {
                ASM[0] = objSM.ExecuteScalar().ToString();
            }
            objSM = new OdbcCommand("select Name from settings where id = 'PASMINSTITUTION'", conn);
            if (objSM.ExecuteScalar() != null)
            {
                ASM[1] = objSM.ExecuteScalar().ToString();
            }
        }
        objSM = new OdbcCommand("select name from settings where id = 'AREAIDFORXML'", conn);
        if (objSM.ExecuteScalar() != null)
        {
            ItmText = objSM.ExecuteScalar().ToString();
        }

        objSM = new OdbcCommand("select Name from settings where id = 'NIM'", conn);
        if (objSM.ExecuteScalar() != null)
        {
            NIM = objSM.ExecuteScalar().ToString();
        }

        // OTHERSMUMBAI is a single subgroup id, quoted below to leave it out of the subzones.
        objSM = new OdbcCommand("select Name from settings where id = 'OTHERSMUMBAI'", conn);
        if (objSM.ExecuteScalar() != null)
        {
            ItmRName = objSM.ExecuteScalar().ToString();
        }

        // INSTITUTIONID goes unquoted into a not in list, so it must hold quoted ids separated by
        // commas; the default '' matches nothing.
        objSM = new OdbcCommand("select Name from settings where id = 'INSTITUTIONID'", conn);
        if (objSM.ExecuteScalar() != null)
        {
            CusCls = objSM.ExecuteScalar().ToString();
        }

        if (strLoginId != "" || strLoginId != null)
        {
            objSM = new OdbcCommand("select areaid from usermaster where id = '" + strLoginId + "'", conn);
            areaId = objSM.ExecuteScalar().ToString();
        }
        // Area id 000000000000001 takes its level from the AREALEVEL1ID setting and any other area
        // reads levelid from areatree; when the area id is empty the level stays empty and
        // int.Parse below throws.
        if (areaId != "")
        {
            if (areaId == "000000000000001")
            {
                OdbcCommand objSM1 = new OdbcCommand("select name from settings where id = 'AREALEVEL1ID'", conn);
                strLevelId = objSM1.ExecuteScalar().ToString();
            }
            else
            {
                OdbcCommand objSM2 = new OdbcCommand("select levelid from areatree where areaid = '" + areaId + "'", conn);
                strLevelId = objSM2.ExecuteScalar().ToString();
            }
        }
        if (int.Parse(strLevelId) >= 1 && int.Parse(strLevelId) <= 7)
        {
            // Layout: the Area root holds a RelInst named Mumbai containing Retail, with one
            // Subzone per zone and an OctroiZone leaf per zone entry, then a RelInst named
            // Institution with one Area1 leaf per octroi subgroup; NIM subgroups follow as RelInst
            // siblings of Mumbai.
            xmlWriterArea = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox2.Text), null);
            xmlWriterArea.WriteStartDocument();
            xmlWriterArea.WriteWhitespace("\n");
            xmlWriterArea.WriteStartElement("Area");
            xmlWriterArea.WriteAttributeString("value", "0");
            xmlWriterArea.WriteWhitespace("\n");
            xmlWriterArea.WriteStartElement("RelInst");
            xmlWriterArea.WriteAttributeString("name", "Mumbai");
            xmlWriterArea.WriteAttributeString("value", ItmText);
            xmlWriterArea.WriteAttributeString("parentid", "0");
            xmlWriterArea.WriteWhitespace("\n");

            xmlWriterArea.WriteStartElement("Area1");
            xmlWriterArea.WriteAttributeString("name", "Retail");
            xmlWriterArea.WriteAttributeString("value", ASM[0]);
            xmlWriterArea.WriteAttributeString("parentid", ItmText);
            xmlWriterArea.WriteWhitespace("\n");
            // For that area id the zones come from all customers served by ASM[0]'s user children;
            // for other areas they are also limited to areas whose parent list contains one of the
            // user's mapped areas.
            if (areaId == "000000000000001")
            {
                strQuery = "select * from subgroupmaster where id not in ('" + ItmRName + "') and id in (select distinct zoneid from AREALEVELMASTER where areaid in " +
                            "(select subgroupid from customerdetails where groupid='AREA' AND customerid in " +
                            "(select CustomerId from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren('" + ASM[0] + "')))) )";
            }
            else
            {
                strQuery = "select * from subgroupmaster where id not in ('" + ItmRName + "') and id in (select distinct zoneid from AREALEVELMASTER where areaid in (select subgroupid from customerdetails where groupid='AREA' AND SUBGROUPID in (select AREAID from areaparentlist,(select userareaid from UserAreaMapping where UserId ='" + UserId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') and customerid in (select CustomerId from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren('" + ASM[0] + "')))) )";
            }
            rdr = objGen.SearchRecord(strConn, strQuery);
            while (rdr.Read())
            {
                string aName = rdr["Name"].ToString();
                string aValue = rdr["Id"].ToString();
                xmlWriterArea.WriteStartElement("Subzone");
                xmlWriterArea.WriteAttributeString("name", aName);
                xmlWriterArea.WriteAttributeString("value", aValue);
                xmlWriterArea.WriteAttributeString("parentid", ASM[0]);
                xmlWriterArea.WriteWhitespace("\n");
                xmlWriterArea.WriteWhitespace("\t");
                // Octroi zones under a subzone are looked up two areatree levels below it, leaving
                // out the INSTITUTIONID list and keeping customers served by ASM[0]'s user
                // children.
                strQuery = "select distinct octroizoneid,octroizone from vw_customermaster where octroizoneid not in (" + CusCls + ") and areaid in (select areaid from areatree where parentid in (select areaid from areatree where parentid='" + aValue + "')) and id in (select CustomerId from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren('" + ASM[0] + "')))";
                OdbcDataReader rdr1 = objGen.SearchRecord(strConn, strQuery);
                while (rdr1.Read())
                {
                    string aName1 = rdr1["octroizone"].ToString();
                    string aValue1 = rdr1["octroizoneid"].ToString();
                    xmlWriterArea.WriteStartElement("OctroiZone");
                    xmlWriterArea.WriteAttributeString("name", aName1);
                    xmlWriterArea.WriteAttributeString("value", aValue1);
                    xmlWriterArea.WriteAttributeString("parentid", aValue);
                    xmlWriterArea.WriteString(aName1);
                    xmlWriterArea.WriteFullEndElement();
                    xmlWriterArea.WriteWhitespace("\n");
                }
                xmlWriterArea.WriteFullEndElement();
                xmlWriterArea.WriteWhitespace("\n");
            }
            xmlWriterArea.WriteFullEndElement();
            xmlWriterArea.WriteWhitespace("\n");

            xmlWriterArea.WriteWhitespace("\n");
            xmlWriterArea.WriteStartElement("RelInst");
            xmlWriterArea.WriteAttributeString("name", "Institution");
            xmlWriterArea.WriteAttributeString("value", ASM[1]);
            xmlWriterArea.WriteAttributeString("parentid", ItmText);
            xmlWriterArea.WriteWhitespace("\n");
            // Institution children are octroi subgroups having customers served both by ASM[1]'s
            // user children and by the login's own.
            strQuery = "select Id,Name from subgroupmaster where id in (select subgroupid from customerdetails where groupid='OCTROIZONE' and customerid in (select CustomerId from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren('" + ASM[1] + "')))) and id in (select subgroupid from customerdetails where groupid='OCTROIZONE' and customerid in (select CustomerId from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren('" + strLoginId + "'))))";
            rdr = objGen.SearchRecord(strConn, strQuery);
            while (rdr.Read())
            {
                string aName = rdr["Name"].ToString();
                string aValue = rdr["Id"].ToString();
                xmlWriterArea.WriteStartElement("Area1");
                xmlWriterArea.WriteAttributeString("name", aName);
                xmlWriterArea.WriteAttributeString("value", aValue);
                xmlWriterArea.WriteAttributeString("parentid", ASM[1]);
                xmlWriterArea.WriteString(aName);
                xmlWriterArea.WriteWhitespace("\n");
                xmlWriterArea.WriteWhitespace("\t");
                xmlWriterArea.WriteFullEndElement();
                xmlWriterArea.WriteWhitespace("\n");
            }
            xmlWriterArea.WriteFullEndElement();
            xmlWriterArea.WriteWhitespace("\n");

            xmlWriterArea.WriteFullEndElement();
            xmlWriterArea.WriteWhitespace("\n");

            // NIM is quoted as a single id, so each matching subgroup becomes one RelInst at root
            // level.
            strQuery = "select * from subgroupmaster where id in ('" + NIM + "')";
            rdr = objGen.SearchRecord(strConn, strQuery);
            while (rdr.Read())
            {
                string aName = rdr["Name"].ToString();
                string aValue = rdr["Id"].ToString();
                xmlWriterArea.WriteWhitespace("\n");
                xmlWriterArea.WriteStartElement("RelInst");
                xmlWriterArea.WriteAttributeString("name", aName);
                xmlWriterArea.WriteAttributeString("value", aValue);
                xmlWriterArea.WriteAttributeString("parentid", "Area");
                xmlWriterArea.WriteWhitespace("\n");
                xmlWriterArea.WriteFullEndElement();
                xmlWriterArea.WriteWhitespace("\n");
            }
            xmlWriterArea.WriteFullEndElement();
            xmlWriterArea.WriteWhitespace("\n");
            xmlWriterArea.WriteEndDocument();
            xmlWriterArea.Close();
        }
    }
    /// <summary>
    /// Writes the login's RoleAccess.XML: a root with one roleaccess element per granted control
    /// whose MenuId does not end in .00 and whose selected flag is not 1, in MenuId order, each
    /// holding a name element with the control name.
    /// </summary>
    public void createRightsXML()
    {

        TextBox7.Text = "treeImgs\\" + strLoginId + "RoleAccess.XML";

        if (!File.Exists(HttpContext.Current.Server.MapPath(TextBox7.Text)))
        {
            writer = File.Create(HttpContext.Current.Server.MapPath(TextBox7.Text));
            writer.Close();
        }
        xmlWriterRole = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox7.Text), null);
        OdbcDataReader rdr;
        string strQuery = "";
        string strConn = "";

        strConn = ConfigurationSettings.AppSettings["ConnectionString"];

        strQuery = "SELECT CONTROLMASTER.Name, CONTROLMASTER.Id, CONTROLMASTER.MenuId " +
                        "FROM CONTROLACCESSRIGHTS INNER JOIN " +
                        " CONTROLMASTER ON CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id " +
                        "WHERE (CONTROLACCESSRIGHTS.UserId = '" + strLoginId + "') AND (CONTROLMASTER.MenuId NOT LIKE '%.00') " +
                          " and isnull(selected,0)!=1 order by CONTROLMASTER.MenuId";

        rdr = objGen.SearchRecord(strConn, strQuery);
        xmlWriterRole.WriteStartDocument();
        xmlWriterRole.WriteWhitespace("\n");
        xmlWriterRole.WriteStartElement("root");
        xmlWriterRole.WriteAttributeString("id", "0");
        xmlWriterRole.WriteWhitespace("\n");
        while (rdr.Read())
        {
            string aName = rdr["Name"].ToString();
            string aValue = rdr["Id"].ToString();
            xmlWriterRole.WriteStartElement("roleaccess");
            xmlWriterRole.WriteWhitespace("\n");
            xmlWriterRole.WriteWhitespace("\t");
            xmlWriterRole.WriteStartElement("name");
            xmlWriterRole.WriteString(aName);
            xmlWriterRole.WriteFullEndElement();
            xmlWriterRole.WriteWhitespace("\n");
            xmlWriterRole.WriteFullEndElement();
            xmlWriterRole.WriteWhitespace("\n");
        }
        xmlWriterRole.WriteFullEndElement();
        xmlWriterRole.WriteWhitespace("\n");
        xmlWriterRole.WriteEndDocument();
        xmlWriterRole.Close();
    }
    /// <summary>
    /// Rebuilds the per-login brand file for TreeView1 on its own connection. Brand order comes
    /// from prbrandsequence, whose first column is the brand id; items come from pitem, filtered by
    /// the SelDevision session value. Each brand becomes a Brand1 element with Item children in
    /// ITEMSEQUENCE order, and items listed in the DRAUGHTBEER setting go under a Draught Beer
    /// SubBrand instead.
    /// </summary>
    public void createBrandXML()
    {
        TextBox1.Text = "treeImgs\\" + strLoginId + "Brand.XML";
        XmlDataSource1.DataFile = TextBox1.Text;

        // File.Create empties any existing file before the writer opens it.
        writer = File.Create(HttpContext.Current.Server.MapPath(TextBox1.Text));
        writer.Close();
        xmlWriterBrand = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox1.Text), null);

        DataSet ds = new DataSet();
        string strConn = "";
        string ItmText = "";

        strConn = ConfigurationSettings.AppSettings["ConnectionString"];


        OdbcConnection dbConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        dbConnection.Open();
        OdbcCommand dbCOmmand = new OdbcCommand();
        dbCOmmand.Connection = dbConnection;
        dbCOmmand.CommandText = "exec prbrandsequence";
        dbCOmmand.CommandTimeout = 0;
        dbCOmmand.ExecuteNonQuery();

        OdbcDataAdapter da = new OdbcDataAdapter();
        da.SelectCommand = dbCOmmand;
        da.Fill(ds);
        DataTable myTable = ds.Tables[0];

        dbCOmmand = new OdbcCommand("select name from settings where id = 'DRAUGHTBEER'");
        dbCOmmand.Connection = dbConnection;
        if (dbCOmmand.ExecuteScalar() != null)
        {
            ItmText = dbCOmmand.ExecuteScalar().ToString();
        }

        xmlWriterBrand.WriteStartDocument();
        xmlWriterBrand.WriteWhitespace("\n");
        xmlWriterBrand.WriteStartElement("Brand");
        xmlWriterBrand.WriteAttributeString("value", "0");
        xmlWriterBrand.WriteWhitespace("\n");
        
        ds = new DataSet();
        // A null SelDevision fails the first test and passes the second, and concatenating null
        // adds nothing, so the filter becomes itemtypeid=''.
        if ((string)Session["SelDevision"] == "")
        {
            dbCOmmand.CommandText = "select itemid, item, brandid, brand,brandalias, itemsequence from Pitem";
        }
        if ((string)Session["SelDevision"] != "")
        {
            dbCOmmand.CommandText = "select itemid, item, brandid, brand,brandalias, itemsequence from Pitem where itemtypeid='" + Session["SelDevision"] + "'";
        }

        dbCOmmand.CommandTimeout = 0;
        dbCOmmand.ExecuteNonQuery();
        da = new OdbcDataAdapter();
        da.SelectCommand = dbCOmmand;
        da.Fill(ds);
        DataTable dtBrand = ds.Tables[0];

        string filterExpression;
        string sortExpression;
        foreach (DataRow dr in myTable.Rows)
        {
            ReportId1 = dr[0].ToString();
            SerialNo1 = dr[1].ToString();
            filterExpression = "";
            filterExpression = "BRANDID = '" + ReportId1 + "'";
            sortExpression = null;
            // A distinct view over brand, brandid and brandalias gives one row per combination, so
            // a brand id with two names or aliases writes two Brand1 elements.
            DataView dvw = new DataView(ds.Tables[0], filterExpression, sortExpression, DataViewRowState.CurrentRows);

            DataTable _dt = dvw.ToTable("Intermediate", true, "brand", "brandid", "brandalias");
            for (int j = 0; j < _dt.Rows.Count; j++)
            {
                string ItmRName = _dt.Rows[j]["Brand"].ToString();
                string ItmValueN = _dt.Rows[j]["BrandId"].ToString();
                string strNCode = _dt.Rows[j]["BrandAlias"].ToString();

                xmlWriterBrand.WriteStartElement("Brand1");
                xmlWriterBrand.WriteAttributeString("name", ItmRName);
                xmlWriterBrand.WriteAttributeString("value", ItmValueN);
                xmlWriterBrand.WriteWhitespace("\n");
                xmlWriterBrand.WriteWhitespace("\t");
                filterExpression = "";
                // DRAUGHTBEER goes into a DataView filter, so it must be a comma-separated list of
                // quoted ids; those items are left out here and grouped under the SubBrand below.
                filterExpression = "BRANDID = '" + ItmValueN + "' and itemid not in (" + ItmText + ")";
                sortExpression = "ITEMSEQUENCE";
                DataView dvwInner = new DataView(ds.Tables[0], filterExpression, sortExpression, DataViewRowState.CurrentRows);
                DataTable _dtInner = dvwInner.ToTable("Intermediate", true);
                for (int k = 0; k < _dtInner.Rows.Count; k++)
                {
                    string ItmText1 = _dtInner.Rows[k]["Item"].ToString();
                    string ItmValue1 = _dtInner.Rows[k]["ItemId"].ToString();
                    xmlWriterBrand.WriteStartElement("Item");
                    xmlWriterBrand.WriteAttributeString("value", ItmValue1);
                    xmlWriterBrand.WriteAttributeString("parentid", ItmValueN);
                    xmlWriterBrand.WriteString(ItmText1);
                    xmlWriterBrand.WriteFullEndElement();
                    xmlWriterBrand.WriteWhitespace("\n");
                }
                if (ItmText != "")
                {
                    filterExpression = "";
                    filterExpression = "BRANDID = '" + ItmValueN + "' and itemid in (" + ItmText + ")";
                    sortExpression = "ITEMSEQUENCE";
                    DataView dvwIl = new DataView(ds.Tables[0], filterExpression, sortExpression, DataViewRowState.CurrentRows);
                    DataTable _dtl = dvwIl.ToTable("Intermediate", true);
                    // The Draught Beer group is written only when the brand has at least one
                    // listed item.
                    if (_dtl.Rows.Count > 0)
                    {
                        xmlWriterBrand.WriteStartElement("SubBrand");
                        xmlWriterBrand.WriteAttributeString("name", "Draught Beer");
                        xmlWriterBrand.WriteAttributeString("value", "Draught Beer");
                        xmlWriterBrand.WriteAttributeString("parentid", ItmValueN);
                        xmlWriterBrand.WriteWhitespace("\n");
                        xmlWriterBrand.WriteWhitespace("\t");
                        for (int cnt = 0; cnt < _dtl.Rows.Count; cnt++)
                        {
                            string ItmText1 = _dtl.Rows[cnt]["Item"].ToString();
                            string ItmValue1 = _dtl.Rows[cnt]["ItemId"].ToString();
                            xmlWriterBrand.WriteStartElement("Item");
                            xmlWriterBrand.WriteAttributeString("value", ItmValue1);
                            xmlWriterBrand.WriteAttributeString("parentid", "Draught Beer");
                            xmlWriterBrand.WriteString(ItmText1);
                            xmlWriterBrand.WriteFullEndElement();
                            xmlWriterBrand.WriteWhitespace("\n");

                        }
                        xmlWriterBrand.WriteFullEndElement();
                        xmlWriterBrand.WriteWhitespace("\n");
                    }
                }
                xmlWriterBrand.WriteFullEndElement();
                xmlWriterBrand.WriteWhitespace("\n");

            }

        }
        xmlWriterBrand.WriteFullEndElement();
        xmlWriterBrand.WriteWhitespace("\n");
        xmlWriterBrand.WriteEndDocument();
        xmlWriterBrand.Close();
        dbConnection.Close();
    }
    /// <summary>
    /// Writes the per-login customer-class file for TreeView3. Under the CustomerClass root it
    /// writes Off Premise, On Premise and Institution groups, plus Temporary only when
    /// OTHERCUSTCLASS is non-empty, each followed by the classes with customers served by both the
    /// group's and the login's user children. OFFLICENCE licence types split Off Premise from On
    /// Premise, INSTITUTIONID octroi zones split On Premise from Institution, and OTHERCUSTCLASS
    /// classes are left out of all three.
    /// </summary>
    public void createCustClassXML()
    {

        string CusCls = "''";
        TextBox5.Text = "treeImgs\\" + strLoginId + "CustClass.XML";
        XmlDataSource3.DataFile = TextBox5.Text;

        if (!File.Exists(HttpContext.Current.Server.MapPath(TextBox5.Text)))
        {
            writer = File.Create(HttpContext.Current.Server.MapPath(TextBox5.Text));
            writer.Close();
        }
        xmlWriterCustClass = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox5.Text), null);
        string strQuery = "";
        string strConn = "";
        string[] ASM = new string[4];

        strConn = ConfigurationSettings.AppSettings["ConnectionString"];

        OdbcDataReader rdr, rdr1;
        OdbcCommand objSM = new OdbcCommand("select Name from settings where id = 'ASMRETAIL'", conn);
        // ASM[0] and ASM[1] both take the ASMRETAIL value, so the Off Premise and On Premise
        // groups share it.
        ASM[0] = objSM.ExecuteScalar().ToString();
        ASM[1] = objSM.ExecuteScalar().ToString();
        objSM = new OdbcCommand("select Name from settings where id = 'ASMINSTITUTION'", conn);
        ASM[2] = objSM.ExecuteScalar().ToString();
        ASM[3] = "000000000000001";

        string OFFLic = "";

        strQuery = "select Name from settings where id = 'OFFLICENCE'";
        rdr1 = objGen.SearchRecord(strConn, strQuery);
        while (rdr1.Read())
        {
            OFFLic = rdr1["Name"].ToString();
        }

        string CusCls2 = "";
        OdbcCommand objSM1 = new OdbcCommand("select Name from settings where id = 'OTHERCUSTCLASS'", conn);
        object obj = objSM1.ExecuteScalar();
        // Both a missing row and a database null leave the default.
        if (obj != null && obj != DBNull.Value)
        {
            CusCls2 = obj.ToString();
        }

        objSM1 = new OdbcCommand("select Name from settings where id = 'INSTITUTIONID'", conn);
        obj = objSM1.ExecuteScalar();
        if (obj != null && obj != DBNull.Value)
        {
            CusCls = obj.ToString();
        }

        string[] CusCls1 = new string[] { "Off Premise", "On Premise", "Institution", "Temporary" };

        xmlWriterCustClass.WriteStartDocument();
        xmlWriterCustClass.WriteWhitespace("\n");
        xmlWriterCustClass.WriteStartElement("CustomerClass");
        xmlWriterCustClass.WriteAttributeString("value", "0");
        xmlWriterCustClass.WriteWhitespace("\n");
        // The Temporary group, when written, gets its value from OTHERCUSTCLASS, runs no class
        // query and is left open; WriteEndDocument closes it along with the root.
        for (int j = 0; j < 4; j++)
        {
            {
                if (j < 3)
                {

                    xmlWriterCustClass.WriteStartElement("Customer1");
                    xmlWriterCustClass.WriteAttributeString("name", CusCls1[j]);
                    xmlWriterCustClass.WriteAttributeString("value", ASM[j]);
                    xmlWriterCustClass.WriteWhitespace("\n");
                }
                else if (CusCls2 != "")
                {

                    xmlWriterCustClass.WriteStartElement("Customer1");
                    xmlWriterCustClass.WriteAttributeString("name", CusCls1[j]);
                    xmlWriterCustClass.WriteAttributeString("value", CusCls2);
                    xmlWriterCustClass.WriteWhitespace("\n");
                }

                if (CusCls1[j].ToString() == "Off Premise")
                {
                    rdr = null;
                    strQuery = "select id,Name,alias from subgroupmaster where id in (select distinct subgroupid from customerdetails where groupid='CUSTOMERCLASS' and customerid in (select CustomerId from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren('" + ASM[j] + "')) and userid in (select usercode from fnGetUserChildren('" + strLoginId + "'))))";
                    if (OFFLic != "")
                    {
                        // OFFLICENCE is placed unquoted into an in list, so it must hold quoted
                        // licence type ids; when empty the list becomes ('') and matches nothing.
                        strQuery += "and id in (select distinct customerclassid from vw_customermaster where licencetypeid in (" + OFFLic + "))";
                    }
                    else {
                        strQuery += "and id in (select distinct customerclassid from vw_customermaster where licencetypeid in (''))";
                    }
                    if (CusCls2 != "")
                    {
                        strQuery = strQuery + "and id not in (" + CusCls2 + ")";
                    }
                    else
                    {
                        strQuery += "and id not in ('')";
                    }
                    rdr = objGen.SearchRecord(strConn, strQuery);
                    while (rdr.Read())
                    {
                        string aName = rdr["Name"].ToString();
                        string aValue = rdr["Id"].ToString();
                        string aCode = rdr["alias"].ToString();

                        xmlWriterCustClass.WriteStartElement("CustClass");
                        xmlWriterCustClass.WriteAttributeString("parentid", aName);
                        xmlWriterCustClass.WriteAttributeString("value", aValue);
                        xmlWriterCustClass.WriteString(aName);
                        xmlWriterCustClass.WriteFullEndElement();
                        xmlWriterCustClass.WriteWhitespace("\n");
                    }
                    xmlWriterCustClass.WriteFullEndElement();
                    xmlWriterCustClass.WriteWhitespace("\n");
                }

                if (CusCls1[j].ToString() == "On Premise")
                {
                    rdr = null;
                    strQuery = "select id,Name,alias from subgroupmaster where id in (select distinct subgroupid from customerdetails where groupid='CUSTOMERCLASS' and customerid in (select CustomerId from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren('" + ASM[j] + "')) and userid in (select usercode from fnGetUserChildren('" + strLoginId + "'))))";
                    if (OFFLic != "")
                    {
                        strQuery += "and id not in (select distinct customerclassid from vw_customermaster where licencetypeid in (" + OFFLic + "))";
                    }
                    else
                    {
                        strQuery += "and id not in (select distinct customerclassid from vw_customermaster where licencetypeid in (''))";
                    }
                    if (CusCls2 != "")
                    {
                        strQuery = strQuery + "and id not in (" + CusCls2 + ")";
                    }
                    else
                    {
                        strQuery += "and id not in ('')";
                    }

                    // On Premise keeps only classes with customers outside the INSTITUTIONID
                    // octroi zones; Institution below keeps those inside them.
                    strQuery = strQuery + " and id in (select distinct customerclassid from vw_customermaster where octroizoneid not in (" + CusCls + ") )";
                    rdr = objGen.SearchRecord(strConn, strQuery);
                    while (rdr.Read())
                    {
                        string aName = rdr["Name"].ToString();
                        string aValue = rdr["Id"].ToString();
                        string aCode = rdr["alias"].ToString();

                        xmlWriterCustClass.WriteStartElement("CustClass");
                        xmlWriterCustClass.WriteAttributeString("parentid", aName);
                        xmlWriterCustClass.WriteAttributeString("value", aValue);
                        xmlWriterCustClass.WriteString(aName);
                        xmlWriterCustClass.WriteFullEndElement();
                        xmlWriterCustClass.WriteWhitespace("\n");
                    }
                    xmlWriterCustClass.WriteFullEndElement();
                    xmlWriterCustClass.WriteWhitespace("\n");
                }

                if (CusCls1[j] == "Institution")
                {
                    rdr = null;
                    strQuery = "select id,Name,alias from subgroupmaster where id in (select distinct subgroupid from customerdetails where groupid='CUSTOMERCLASS' and customerid in (select CustomerId from customerdivisionsalesman where userid in (select usercode from fnGetUserChildren('" + ASM[j] + "')) and userid in (select usercode from fnGetUserChildren('" + strLoginId + "'))))";
                    if (CusCls2 != "")
                    {
                        strQuery = strQuery + " and id not in (" + CusCls2 + ")";
                    }
                    else
                    {
                        strQuery += " and id not in ('')";
                    }
                    strQuery = strQuery + " and id in (select distinct customerclassid from vw_customermaster where octroizoneid in (" + CusCls + ") )";
                    rdr = objGen.SearchRecord(strConn, strQuery);
                    while (rdr.Read())
                    {
                        string aName = rdr["Name"].ToString();
                        string aValue = rdr["Id"].ToString();
                        string aCode = rdr["alias"].ToString();
                        xmlWriterCustClass.WriteStartElement("CustClass");
                        xmlWriterCustClass.WriteAttributeString("parentid", aName);
                        xmlWriterCustClass.WriteAttributeString("value", aValue);
                        xmlWriterCustClass.WriteString(aName);
                        xmlWriterCustClass.WriteFullEndElement();
                        xmlWriterCustClass.WriteWhitespace("\n");
                    }
                    xmlWriterCustClass.WriteFullEndElement();
                    xmlWriterCustClass.WriteWhitespace("\n");
                }
            }
        }
        xmlWriterCustClass.WriteEndDocument();
        xmlWriterCustClass.Close();
    }
    /// <summary>
    /// Writes the favourites tree at TextBox3's path: a tree root holding one open item whose text
    /// and id are str2, with one item per favourite of the given user whose graph type is not
    /// Table, in displayorder; the favourite whose id equals TextBox4 gets select=1. The open
    /// reader is also stored in session as readerFavourite.
    /// </summary>
    public void createNewXml(string UserId)
    {
        xmlWriter1 = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox3.Text), null);

        string strQuery = "";
        try
        {
            Session["ErrorLocation"] = "Welcome ASPX.CS, createNewXml Function";
            Session["ErrorPosition"] = "Before WriteStartDocument";
            xmlWriter1.WriteStartDocument();
            Session["ErrorPosition"] = "After WriteStartDocument";
            xmlWriter1.WriteWhitespace("\n");
            xmlWriter1.WriteStartElement("tree");
            xmlWriter1.WriteAttributeString("id", "0");
            xmlWriter1.WriteWhitespace("\n");
            xmlWriter1.WriteStartElement("item");
            xmlWriter1.WriteAttributeString("text", str2);
            xmlWriter1.WriteAttributeString("id", str2);
            xmlWriter1.WriteAttributeString("open", "1");
            xmlWriter1.WriteWhitespace("\n");

            string strText = "";
            string strValue = "";
            strQuery = "SELECT FavouriteReport.ReportTitle,FavouriteReport.Id FROM FAVOURITEREPORT, FavouriteReportUsers WHERE " +
                            "FAVOURITEREPORT.Id = FavouriteReportUsers.FavouriteId and FavouriteReportUsers.UserId = '" + UserId + "' and FavouriteReportUsers.graphtype <> 'Table' order by displayorder";
            Session["ErrorPosition"] = "Before OdbcConnection";

            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";

            cmd = new OdbcCommand(strQuery, conn);
            rdrTree = cmd.ExecuteReader();
            Session["readerFavourite"] = rdrTree;
            Session["ErrorPosition"] = "After ExecuteNonQuery";
            
            while (rdrTree.Read())
            {
                strText = rdrTree["ReportTitle"].ToString();
                strValue = rdrTree["Id"].ToString();
                
                xmlWriter1.WriteStartElement("item");
                xmlWriter1.WriteAttributeString("text", strText);
                xmlWriter1.WriteAttributeString("id", strValue);
                if (TextBox4.Text != "")
                {
                    if (strValue == TextBox4.Text)
                    {
                        xmlWriter1.WriteAttributeString("select","1");
                    }
                }
                xmlWriter1.WriteWhitespace("\t");
                xmlWriter1.WriteFullEndElement();
                xmlWriter1.WriteWhitespace("\n");
            }
            Session["ErrorPosition"] = "After Writing Xml File";
            xmlWriter1.WriteFullEndElement();
            xmlWriter1.WriteWhitespace("\n");
            // WriteFullEndElement above closes the str2 item and WriteEndElement closes the tree
            // root.
            xmlWriter1.WriteEndElement();
            xmlWriter1.WriteEndDocument();
            xmlWriter1.Close();
            Session["ErrorPosition"] = "After Writing Xml Close";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Welcome ASPX.CS, createNewXml Function", ex.ToString());
        }
        finally
        {
            //To close the database connection
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    protected void TreeView3_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
    {

    }
    /// <summary>
    /// Sets Checked on the node and every descendant, depth first, children before the node itself.
    /// </summary>
    private void ChangeChecked(TreeNode node, bool check)
    {
        if (node.ChildNodes.Count > 0)
        {
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                ChangeChecked(node.ChildNodes[i], check);
            }
        }
        node.Checked = check;
    }
    protected void TreeView1_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
    {

    }
    protected void TreeView2_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
    {
    }
    /// <summary>
    /// Sends the file saved in session as FilePath back as an Excel attachment named with the user
    /// name, Report and a timestamp. The text is read through WebClient as UTF-8 and written with
    /// the Excel content type, and Response.End stops the page; when the file is missing the
    /// postback renders normally.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string filePath = (string)Session["FilePath"];
        string pagecontent = "";
        if (File.Exists(filePath))
        {
            // Temp Excel
            String FileName1 = (string)Session["UserName"] + "_" + "Report" + "_";
            DateTime ChkDt1 = System.DateTime.Now; ChkDt1 = DateTime.Parse(ChkDt1.ToString()); FileName1 = FileName1 + System.Convert.ToString(ChkDt1.ToString("yyyyMMMddhhmmss")) + ".xls";
            WebClient webClient1 = new WebClient();
            byte[] pagecontent1 = webClient1.DownloadData(filePath);
            UTF8Encoding objUTF81 = new UTF8Encoding();
            pagecontent = objUTF81.GetString(pagecontent1);
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + FileName1);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";
            Response.Write(pagecontent);
            Response.End();
        }
    }
    /// <summary>
    /// Unchecks every node of the three trees and resets the period option to index 0 with empty
    /// boxes; setting SelectedIndex from code does not raise cmbOption_SelectedIndexChanged, so the
    /// current-month period is not refilled.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        foreach (TreeNode nd5 in TreeView1.Nodes)
        {
            ChangeChecked(nd5, false);
        }
        foreach (TreeNode nd5 in TreeView2.Nodes)
        {
            ChangeChecked(nd5, false);
        }
        foreach (TreeNode nd5 in TreeView3.Nodes)
        {
            ChangeChecked(nd5, false);
        }
        cmbOption.SelectedIndex = 0;
        lblFromDt.Text = "";
        lblToDt.Text = "";
        txtNDays.Text = "";
    }

    protected void lnkBtnUnknownParty_Click(object sender, EventArgs e)
    {
    }
    protected void btnDisplay_Click(object sender, EventArgs e)
    {
    }

    protected void lblFromDt_TextChanged1(object sender, EventArgs e)
    {
    }
    protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
    {
    }
    protected void TreeView1_SelectedNodeChanged1(object sender, EventArgs e)
    {
    }
    protected void TreeView1_SelectedNodeChanged2(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Narrows the packwise lists to the chosen division. At the placeholder only the brand list is
    /// rebound to every brand and the other lists stay as they were; otherwise brand, flavour, item
    /// class, item group and size are each reloaded for that division through a positional ?
    /// parameter, and each gets its placeholder back at index 0. Page_Load's finally closed conn,
    /// and Fill opens and closes it itself.
    /// </summary>
    protected void ddlPkDivision_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlPkDivision.SelectedIndex == 0)
        {
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct BRANDid,BRAND from pitem  order by BRAND", conn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkBrand.DataSource = ds;
            ddlPkBrand.DataTextField = "BRAND";
            ddlPkBrand.DataValueField = "BRANDid";
            ddlPkBrand.DataBind();
            ddlPkBrand.Items.Insert(0, "Select Brand");
        }
        else
        {
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct BRANDid,BRAND from pitem WHERE DIVISIONID = ?  order by BRAND", conn);
            da.SelectCommand.Parameters.AddWithValue("@DivisionId", ddlPkDivision.SelectedValue.ToString());
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkBrand.DataSource = ds;
            ddlPkBrand.DataTextField = "BRAND";
            ddlPkBrand.DataValueField = "BRANDid";
            ddlPkBrand.DataBind();
            ddlPkBrand.Items.Insert(0, "Select Brand");
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct FLAVOURID,FLAVOUR from pitem WHERE DIVISIONID = ?  order by FLAVOUR", conn);
            da.SelectCommand.Parameters.AddWithValue("@DivisionId", ddlPkDivision.SelectedValue.ToString());
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkFlavour.DataSource = ds;
            ddlPkFlavour.DataTextField = "FLAVOUR";
            ddlPkFlavour.DataValueField = "FLAVOURID";
            ddlPkFlavour.DataBind();

            ddlPkFlavour.Items.Insert(0, "Select Flavour");
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct ITEMCLASSID,ITEMCLASS from pitem WHERE DIVISIONID = ? order by ITEMCLASS ", conn);
            da.SelectCommand.Parameters.AddWithValue("@DivisionId", ddlPkDivision.SelectedValue.ToString());
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkItemClass.DataSource = ds;
            ddlPkItemClass.DataTextField = "ITEMCLASS";
            ddlPkItemClass.DataValueField = "ITEMCLASSID";
            ddlPkItemClass.DataBind();
            ddlPkItemClass.Items.Insert(0, "Select ItemClass");
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct ITEMGroupID,ITEMGroup from pitem WHERE DIVISIONID = ? order by ITEMGroup ", conn);
            da.SelectCommand.Parameters.AddWithValue("@DivisionId", ddlPkDivision.SelectedValue.ToString());
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkItemGroup.DataSource = ds;
            ddlPkItemGroup.DataTextField = "ITEMGroup";
            ddlPkItemGroup.DataValueField = "ITEMGroupID";
            ddlPkItemGroup.DataBind();
            ddlPkItemGroup.Items.Insert(0, "Select ItemGroup");
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct ITEMSizeID,ITEMSize,ITEMSizesequence from pitem WHERE DIVISIONID = ? order by ITEMSizesequence", conn);
            da.SelectCommand.Parameters.AddWithValue("@DivisionId", ddlPkDivision.SelectedValue.ToString());
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkItemSize.DataSource = ds;
            ddlPkItemSize.DataTextField = "ITEMSize";
            ddlPkItemSize.DataValueField = "ITEMSizeID";
            ddlPkItemSize.DataBind();
            ddlPkItemSize.Items.Insert(0, "Select ItemSize");
        }

    }
    /// <summary>
    /// Same pattern keyed by brand: the placeholder reloads flavour, item class, item group and
    /// size with every value, and a chosen brand narrows them by BRANDID alone, without the chosen
    /// division.
    /// </summary>
    protected void ddlPkBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlPkBrand.SelectedIndex == 0)
        {
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct FLAVOURID,FLAVOUR from pitem order by FLAVOUR", conn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkFlavour.DataSource = ds;
            ddlPkFlavour.DataTextField = "FLAVOUR";
            ddlPkFlavour.DataValueField = "FLAVOURID";
            ddlPkFlavour.DataBind();
            ddlPkFlavour.Items.Insert(0, "Select Flavour");
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct ITEMCLASSID,ITEMCLASS from pitem order by ITEMCLASS", conn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkItemClass.DataSource = ds;
            ddlPkItemClass.DataTextField = "ITEMCLASS";
            ddlPkItemClass.DataValueField = "ITEMCLASSID";
            ddlPkItemClass.DataBind();
            ddlPkItemClass.Items.Insert(0, "Select ItemClass");
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct ITEMGroupID,ITEMGroup from pitem order by ITEMGroup", conn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkItemGroup.DataSource = ds;
            ddlPkItemGroup.DataTextField = "ITEMGroup";
            ddlPkItemGroup.DataValueField = "ITEMGroupID";
            ddlPkItemGroup.DataBind();
            ddlPkItemGroup.Items.Insert(0, "Select ItemGroup");
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct ITEMSizeID,ITEMSize,ITEMSizesequence from pitem order by ITEMSizesequence", conn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkItemSize.DataSource = ds;
            ddlPkItemSize.DataTextField = "ITEMSize";
            ddlPkItemSize.DataValueField = "ITEMSizeID";
            ddlPkItemSize.DataBind();
            ddlPkItemSize.Items.Insert(0, "Select ItemSize");
        }
        else
        {
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct FLAVOURID,FLAVOUR from pitem WHERE BRANDID=?  order by FLAVOUR", conn);
            da.SelectCommand.Parameters.AddWithValue("@BrandId", ddlPkBrand.SelectedValue.ToString());
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkFlavour.DataSource = ds;
            ddlPkFlavour.DataTextField = "FLAVOUR";
            ddlPkFlavour.DataValueField = "FLAVOURID";
            ddlPkFlavour.DataBind();

            ddlPkFlavour.Items.Insert(0, "Select Flavour");
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct ITEMCLASSID,ITEMCLASS from pitem WHERE BRANDID=?  order by ITEMCLASS", conn);
            da.SelectCommand.Parameters.AddWithValue("@BrandId", ddlPkBrand.SelectedValue.ToString());
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkItemClass.DataSource = ds;
            ddlPkItemClass.DataTextField = "ITEMCLASS";
            ddlPkItemClass.DataValueField = "ITEMCLASSID";
            ddlPkItemClass.DataBind();
            ddlPkItemClass.Items.Insert(0, "Select ItemClass");
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct ITEMGroupID,ITEMGroup from pitem WHERE BRANDID=? order by ITEMGroup", conn);
            da.SelectCommand.Parameters.AddWithValue("@BrandId", ddlPkBrand.SelectedValue.ToString());
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkItemGroup.DataSource = ds;
            ddlPkItemGroup.DataTextField = "ITEMGroup";
            ddlPkItemGroup.DataValueField = "ITEMGroupID";
            ddlPkItemGroup.DataBind();
            ddlPkItemGroup.Items.Insert(0, "Select ItemGroup");
            ds = new DataSet();
            da = new OdbcDataAdapter("select distinct ITEMSizeID,ITEMSize,ITEMSizesequence from pitem WHERE BRANDID=? order by ITEMSizesequence", conn);
            da.SelectCommand.Parameters.AddWithValue("@BrandId", ddlPkBrand.SelectedValue.ToString());
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlPkItemSize.DataSource = ds;
            ddlPkItemSize.DataTextField = "ITEMSize";
            ddlPkItemSize.DataValueField = "ITEMSizeID";
            ddlPkItemSize.DataBind();
            ddlPkItemSize.Items.Insert(0, "Select ItemSize");
        }
    }
}
