/*
 * Code-behind for a dashboard page. On every request it checks the session login, reads display
 * settings, rebuilds one accordion pane per dashboard report of the user, and lays out tile
 * buttons for company dashboards. On the first load it can also run a recent or favourite report
 * named in the query string and show the result. Page_Load must run before the other handlers: it
 * sets the connections, the tile size and the dynamic controls they rely on. Later requests get
 * the report id, data set, title, display mode and pane map through session keys, and each button
 * handler reruns a report or reads these back to render, export or navigate.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using AjaxControlToolkit;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Net;
using System.Text;
using Image = System.Web.UI.WebControls.Image;


public partial class DashBoard_NewDesign : System.Web.UI.Page
{
    /// <summary>
    /// Holds the tile rows; CreateDynamicButton clears and refills it on each call so repeated
    /// calls in one request do not pile up rows.
    /// </summary>
    DataTable dt = new DataTable();
    /// <summary>
    /// Shared work table for recent, favourite and tile lookups; several paths clear it after use
    /// because later fills in the same request add to whatever rows remain.
    /// </summary>
    DataTable dt1 = new DataTable();
    /// <summary>
    /// Receives the menu lookup in the tile click handlers; its row count picks the branch those
    /// handlers take.
    /// </summary>
    DataTable dt2 = new DataTable();
    DataSet ds = new DataSet();
    string dashboard = "";
    string UserId = "";
    /// <summary>
    /// Helper used for label names, scalar queries, data-table conversion and Excel saving.
    /// </summary>
    GenClass objGen = new GenClass();
    Report Move = new Report();
    Export exp = new Export();
    string defaultTileSize = "";

    /// <summary>
    /// Report runner: processData or processDataRecent fills DataGrid1 or DataGrid2, rptTitle and
    /// colGrpTemp, which the callers then read.
    /// </summary>
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    string strRecentId = string.Empty;
    string strFavoriteId = string.Empty;
    string strAreaId = string.Empty;
    string strLoginId = string.Empty;
    /// <summary>
    /// conn serves settings lookups and every handler, which close and reopen it before each fill;
    /// con1 only carries the data reader over the dashboard reports, because conn keeps issuing
    /// commands while that reader is open.
    /// </summary>
    SqlConnection conn, con1;
    /// <summary>
    /// Tile size from the DefaultTileSize setting split on commas: element 0 is used as the button
    /// height and element 1 as its width.
    /// </summary>
    string[] strSize;
    /// <summary>
    /// Date-range code from 0 to 8, picked from placeholders in a report's criteria and passed to
    /// the report runner; 8 is the fallback when nothing matches.
    /// </summary>
    int selection;
    string isApplyPasswordPolicyOn = "0";
    string nDays = "";
    /// <summary>
    /// Display mode read from the favourite's SendMailAs column: "2" only shows the panel, "0"
    /// renders the export inline, any other value opens it through btnExportToExcel_Click.
    /// </summary>
    string strShowDashbordAs = String.Empty;
    string lblParty;
    string lblItem;
    bool IsCriteriaEngine;
    private static string prevPage = string.Empty;
    /// <summary>
    /// Runs on every request, postbacks included, so the accordion panes and tiles built here exist
    /// before any postback event handler looks them up.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Resets the menu state kept in session so the dashboard starts without a menu selection.
        Session["MasterMenu"] = null;
        Session["MenuHierarchy"] = null;
        Session["CurrentPage"] = "dashboard";
        if (Session["LoginId"] == null)
        {
            // This overload ends the response, so nothing below runs for a request without a
            // login.
            Response.Redirect("DynamicLogin.html");
        }
        else
        {
            UserId = Session["LoginId"].ToString();

            strAreaId = (string)Session["UserAreaID"];
            strLoginId = (string)Session["LoginId"];
            // Unboxing cast: the session value must be a boxed int, or this line throws
            // InvalidCastException.
            int iLoginType = (int)Session["LoginType"];
            con1 = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
            conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
            try
            {
            conn.Open();
            SqlCommand cmdSize = new SqlCommand("select name from settings where id='DefaultTileSize'", conn);
            // Assumes the settings row exists; with no row ExecuteScalar returns null and the
            // ToString call throws, which leaves the page through the finally block.
            defaultTileSize = cmdSize.ExecuteScalar().ToString();
            strSize = defaultTileSize.Split(',');
            lblParty = objGen.getLabelName("PARTY");
            lblItem = objGen.getLabelName("ITEM");
            // Drops the last two characters of the configured label, so a seven-character label
            // keeps five; a label shorter than two characters makes Substring throw.
            lnkBtnUnknownParty.Text = "Unknown " + lblParty.Substring(0, lblParty.Length - 2) + " Exists";
            lnkBtnUnknownItem.Text = "Unknown " + lblItem.Substring(0, lblItem.Length - 2) + " Exists";

            cmdSize = new SqlCommand("select name from settings where id='CRITERIAENGINE'", conn);
            // bool.Parse accepts only "true" or "false" in any casing and throws on any other
            // stored text.
            IsCriteriaEngine = bool.Parse(cmdSize.ExecuteScalar().ToString());


            SqlCommand cmrepPath = new SqlCommand("select name from settings where id='REPORTPATH'", conn);
            string repPath = cmrepPath.ExecuteScalar().ToString();
            // The unknown-party and unknown-item links are checked only for login types 0 and 1;
            // every other type gets closebar() and the links keep their default visibility.
            if (iLoginType == 1 || iLoginType == 0)
            {
                SqlCommand cmduparty;
                cmduparty = new SqlCommand("select name from settings where id='UNKPARTYEXISTS'", conn);
                // Zero means no time limit for this settings query.
                cmduparty.CommandTimeout = 0;
                string upFlag = cmduparty.ExecuteScalar().ToString();
                if (upFlag == "0")
                {
                    lnkBtnUnknownParty.Visible = false;
                }

                cmduparty = new SqlCommand("select name from settings where id='UNKITEMEXISTS'", conn);
                cmduparty.CommandTimeout = 0;
                string uiFlag = cmduparty.ExecuteScalar().ToString();
                if (uiFlag == "0")
                {
                    lnkBtnUnknownItem.Visible = false;
                }

                // The bar is closed only when both flags are "0"; if either kind of unknown record
                // exists it is shown.
                if (upFlag == "0" && uiFlag == "0")
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptReg", "closebar();", true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptReg", "showUnknownbar();", true);
                }
            }
            else
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptReg", "closebar();", true);
            }

            // RecentId and FavoriteId are read on every request, but only the first load acts on
            // them; btnGenerate_Click later checks strRecentId to pick the recent or favourite
            // runner.
            if ((Request.QueryString["RecentId"] != null))
            {
                strRecentId = Request.QueryString["RecentId"].ToString();
            }
            if ((Request.QueryString["FavoriteId"] != null))
            {
                strFavoriteId = Request.QueryString["FavoriteId"].ToString();
            }

            string CustId = "";
            if (Request.QueryString["CustID"] != null)
            {
                CustId = Request.QueryString["CustID"].ToString();
            }
            string strCustomerURL = "";
            // A customer id other than empty or "0" hides the report panel and loads the customer
            // history page through the client go() function, with the id URL-encoded and the whole
            // URL encoded again for a JavaScript string.
            if (CustId != "0" && CustId != "")
            {
                strCustomerURL = "CustomerHistory.aspx?CustID=" + HttpUtility.UrlEncode(CustId);
                panelDashboard2.Visible = false;
                UserAccordion1.SelectedIndex = 0;
                ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptRegistration", "go('" + HttpUtility.JavaScriptStringEncode(strCustomerURL) + "');", true);
            }
            // The label text is copied before being cleared.
            string strreporttitle = lblDashBoard2.Text;
            lblDashBoard2.Text = "";
            panelDashboard2.Visible = false;
            lblPanelHeader.Text = "";
            int Noofreport = 0;
            string[] str;
            int accPanelHeight = 0;


            con1.Open();

            // Reads every dashboard report of the user in display order; the order has to match
            // the top 1 query below so that the first row here becomes pane 1 with control
            // reporttitle1 or imgTitle1.
            string strSqlQuery = "select ID, controlid, reporttitle, criteria, favouritereportusers.userid as userid,favouritereportusers.graphtype from favouritereport, favouritereportusers ";
            strSqlQuery += " where favouritereport.id=favouritereportusers.favouriteid  ";
            strSqlQuery += " and favouritereportusers.isdashboard = 1 and favouritereportusers.userid=@UserId order by displayorder";

            SqlCommand cmd = new SqlCommand(strSqlQuery, con1);
            cmd.Parameters.AddWithValue("@UserId", UserId);

            SqlDataReader dr = cmd.ExecuteReader();
            // Maps the 1-based report number, as text, to "title|file|controlId|TABLE or GRAPH";
            // it is stored in session and UserAccordion1_ItemCommand splits it on '|' to fill the
            // pane the user opens.
            Dictionary<string, string> dicDashboardFile = new Dictionary<string, string>();
            while (dr.Read())
            {
                Noofreport = Noofreport + 1;
                string filepath = "";
                // TABLE reports get a Label filled later with stored HTML, and every other graph
                // type gets an Image; both sit in a 500 by 380 pixel panel inside a pane with ID
                // acc plus the report number.
                if (dr["graphtype"].ToString().ToUpper() == "TABLE")
                {
                    AccordionPane panel = new AccordionPane();
                    LinkButton header = new LinkButton();
                    header.Text = dr["reporttitle"].ToString();
                    panel.HeaderContainer.Controls.Add(header);
                    header.Attributes.Add("runat", "server");
                    header.Attributes.Add("OnClick", "LinkButton1_Click");

                    Label lblTitle = new Label();
                    lblTitle.Attributes.Add("runat", "server");
                    lblTitle.ID = "reporttitle" + Noofreport.ToString();
                    // The table file path joins the REPORTPATH setting directly to the name, for
                    // example user U and report 7 give REPORTPATH + "U_7_DASHBOARDHTML.html".
                    filepath = repPath + UserId + "_" + dr["ID"].ToString() + "_DASHBOARDHTML.html";
                    Session["FilePath"] = repPath;
                    // Dictionary.Add throws on a duplicate key, but the key is the running
                    // counter, so each row gets a new one.
                    dicDashboardFile.Add(Noofreport.ToString(), dr["reporttitle"].ToString() + "|" + filepath + "|reporttitle" + Noofreport.ToString() + "|TABLE");
                    Panel panelcontent = new Panel();
                    panelcontent.Height = Unit.Pixel(380);
                    panelcontent.Width = Unit.Pixel(500);
                    panelcontent.Controls.Add(lblTitle);

                    panel.ID = "acc" + Noofreport.ToString();
                    panel.ContentContainer.Controls.Add(panelcontent);
                    UserAccordion1.Panes.Add(panel);
                }
                else
                {
                    AccordionPane panel1 = new AccordionPane();
                    LinkButton header1 = new LinkButton();
                    header1.Text = dr["reporttitle"].ToString();
                    panel1.HeaderContainer.Controls.Add(header1);
                    header1.Attributes.Add("runat", "server");
                    header1.Attributes.Add("OnClick", "LinkButton1_Click");
                    Image imgTitle = new Image();
                    imgTitle.Attributes.Add("runat", "server");
                    imgTitle.ID = "imgTitle" + Noofreport.ToString();

                    // The DASHBOARDPATH setting is read for each graph row, but the stored entry
                    // keeps only the file name; the image URL is later built from the DashBoard
                    // folder.
                    SqlCommand cmDashBoardPath = new SqlCommand("select name from settings where id='DASHBOARDPATH'", conn);
                    string DashBoardPath = cmDashBoardPath.ExecuteScalar().ToString();
                    // Graph entries keep just "user_id.gif", for example "U_7.gif".
                    filepath = UserId + "_" + dr["ID"].ToString() + ".gif";
                    dicDashboardFile.Add(Noofreport.ToString(), dr["reporttitle"].ToString() + "|" + filepath + "|imgTitle" + Noofreport.ToString() + "|GRAPH");
                    Panel panelcontent = new Panel();
                    panelcontent.Height = Unit.Pixel(380);
                    panelcontent.Width = Unit.Pixel(500);
                    panelcontent.Controls.Add(imgTitle);
                    panel1.ID = "acc" + Noofreport.ToString();
                    panel1.ContentContainer.Controls.Add(panelcontent);
                    UserAccordion1.Panes.Add(panel1);
                }
            }

            // The password button, the first report and query-string reports are handled only on
            // the first load, not on postbacks.
            if (IsPostBack == false)
            {
                // The count is 1 when the ApplyPasswordPolicy row has the name 'true', otherwise
                // 0, which then enables or disables btnEdit on the master page.
                object status = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"].ToString(),
                    "select count(1) from settings where id='ApplyPasswordPolicy' and name='true'");
                isApplyPasswordPolicyOn = status.ToString();

                if (isApplyPasswordPolicyOn == "1")
                {
                    exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, Page_Load", "ApplyPasswordPolicy is true");
                    // FindControl returns null when the master page has no btnEdit, and the next
                    // line would then throw.
                    Button btnPopPassword = (Button)Master.FindControl("btnEdit") as Button;
                    btnPopPassword.Enabled = true;
                    exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, Page_Load", "btnEdit.Enabled = true;");
                }
                else
                {
                    exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, Page_Load", "ApplyPasswordPolicy is false");
                    Button btnPopPassword = (Button)Master.FindControl("btnEdit") as Button;
                    btnPopPassword.Enabled = false;
                    exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, Page_Load", "btnEdit.Enabled = false;");
                }

                int dashboardSize = 1;

                // The content height shrinks by two pixels per report, so five reports give 392 -
                // 10 = 382 pixels; it is applied only when a first report exists.
                dashboardSize = 392 - (Noofreport * 2);


                divPanelDashboard2.Style.Add("height", "392px");
                // Returns one "file|type" string for the first dashboard report, for example
                // "U_7_DASHBOARDHTML.html|Table" or "U_7.gif|Bar"; it joins the same tables with
                // the same order as the reader above.
                SqlCommand cmd1 = new SqlCommand("select case when a.GraphType='Table' then userid+'_'+id+'_DASHBOARDHTML.html|'+graphtype else userid+'_'+id+'.gif|'+GraphType end from (select top 1 ID, controlid, reporttitle, criteria, favouritereportusers.userid as userid,favouritereportusers.graphtype from favouritereport, favouritereportusers ", conn);
                cmd1.CommandText += " where favouritereport.id=favouritereportusers.favouriteid  ";
                cmd1.CommandText += " and favouritereportusers.isdashboard = 1 and favouritereportusers.userid=@UserId order by displayorder) as a";
                cmd1.Parameters.AddWithValue("@UserId", UserId);
                object obj = cmd1.ExecuteScalar();
                string imgname = "";

                // The scalar is fetched a second time here; when no report exists, imgname stays
                // empty, Split gives one element, and the length check below skips all rendering.
                if (obj != null)
                {
                    imgname = cmd1.ExecuteScalar().ToString();
                }
                string[] FilenameDisplay = imgname.Split('|');

                if (FilenameDisplay.Length > 1)
                {
                    if (FilenameDisplay[1].ToString().ToUpper() == "TABLE")
                    {
                        WebClient webClient = new WebClient();
                        // Unlike the dictionary entries, this path puts a backslash between
                        // REPORTPATH and the file name.
                        string fileName = repPath + "\\" + FilenameDisplay[0];
                        Session["FilePath"] = fileName;
                        if (System.IO.File.Exists(fileName))
                        {

                            // Reads the saved HTML file and decodes it as UTF-8 into the first
                            // pane's label; if the file is missing, the label stays empty.
                            byte[] requestHTML = webClient.DownloadData(fileName);
                            UTF8Encoding objUTF8 = new UTF8Encoding();

                            Label lblTitle = new Label();
                            // Works only because the reader loop named the first table pane's
                            // label reporttitle1; a first report that is a graph uses imgTitle1
                            // instead.
                            lblTitle = (Label)UserAccordion1.FindControl("reporttitle1");
                            lblTitle.Text = objUTF8.GetString(requestHTML);
                        }
                    }
                    else
                    {
                        string imgname1 = FilenameDisplay[0];
                        Session["FilePath"] = imgname1;
                        Image imgchart = new Image();
                        imgchart = (Image)UserAccordion1.FindControl("imgTitle1");
                        // Graph images are served from the DashBoard folder under the application
                        // root.
                        imgchart.ImageUrl = "~//DashBoard//" + imgname1;
                        imgchart.Visible = true;
                    }
                    divPanelDashboard2.Style.Add("height", dashboardSize.ToString() + "px");
                }

                // Opens pane 1 by default; the report branches below switch to pane 0 when they
                // show a result there.
                UserAccordion1.SelectedIndex = 1;

                if (strRecentId != "")
                {
                    // For ControlId '0.000' the SQL adds "_" and the id to the procedure name, for
                    // example procedure P with id 12 gives "P_12", which is passed on to
                    // AdvancedOptions.
                    SqlCommand cmdSelection = new SqlCommand("select id, Criteria, ControlId, ProcedureName, Parameter, ReportTitle," +
                    "case when ControlId='0.000' then ProcedureName+'_'+cast(id as varchar) else ProcedureName end as ProcedureNameFinal" +
                    " from RecentReport where UserId=@LoginId and Id = @RecentId", conn);
                    cmdSelection.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
                    cmdSelection.Parameters.AddWithValue("@RecentId", strRecentId);
                    cmdSelection.CommandTimeout = 30;

                    SqlDataAdapter sda = new SqlDataAdapter();
                    sda.SelectCommand = cmdSelection;
                    // The connection is closed and reopened before the fill, a pattern repeated
                    // throughout this page.
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    sda.Fill(dt1);
                    // An unknown or foreign RecentId gives no rows and the page loads with nothing
                    // rendered.
                    if (dt1.Rows.Count > 0)
                    {
                    Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
                    // Report-based recent entries are run here; entries with ControlId '0.000' go
                    // to the advanced options page instead.
                    if (dt1.Rows[0]["ControlId"].ToString() != "0.000")
                    {
                        string strCriteria = dt1.Rows[0]["Criteria"].ToString();
                        // Checks the placeholders in a fixed order and the first match wins, so
                        // criteria holding both {frmn} and {fryr} get code 0; only the last
                        // resort, 8, applies when nothing matches.
                        if (strCriteria.Contains("{frmn}") == true)
                        {
                            selection = 0;
                        }
                        else if (strCriteria.Contains("{fryr}") == true)
                        {
                            selection = 1;
                        }
                        else if (strCriteria.Contains("{frpmn}") == true)
                        {
                            selection = 2;
                        }
                        else if (strCriteria.Contains("{frpyr}") == true)
                        {
                            selection = 3;
                        }
                        else if (strCriteria.Contains("{frndt}") == true)
                        {
                            selection = 4;
                        }
                        else if (strCriteria.Contains("{frwk}") == true)
                        {
                            selection = 5;
                        }
                        else if (strCriteria.Contains("{frpwk}") == true)
                        {
                            selection = 6;
                        }
                        else if (strCriteria.Contains("day(voucherdate)") == true)
                        {
                            selection = 7;
                        }
                        else
                        {
                            selection = 8;
                        }

                        // Runs the recent report with the chosen date code and the current date
                        // boxes; the result is read from the runner's DataGrid2, or DataGrid1 when
                        // DataGrid2 is null.
                        clImport.processDataRecent("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, "", txtFromDate.Text, txtToDate.Text);

                        clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
                        Session["ErrorPosition"] = "After ProcessData Call";
                        DataSet grdset = new DataSet();

                        if (clImport.DataGrid2 != null)
                        {
                            grdset = clImport.DataGrid2;
                        }
                        else
                        {
                            DataTable grd = clImport.DataGrid1;
                            // A single table result is wrapped into a DataSet so the export code
                            // always gets a DataSet.
                            grdset = objGen.DataTableToDataSet(grd);

                        }
                        // Saved so btnExportToExcel_Click on a later postback can export the same
                        // data without running the report again.
                        Session["ds"] = grdset;
                        Session["rptTitle"] = clImport.rptTitle;

                        lblPanelHeader.Text = clImport.rptTitle;
                        string imageName = "";
                        string excelExportPath = "";
                        string txtHTML = "";
                        string txtReportTitle = "";

                        // Column grouping from the runner is handed to the exporter before the
                        // export call.
                        exp.colGroup = clImport.colGrpTemp;

                        if (grdset != null)
                        {
                            // The name is the user name plus a "yyyyMMMddhhmmss" stamp: four-digit
                            // year, abbreviated month name, day, then hour on the 12-hour clock,
                            // minutes and seconds.
                            string sFileName = (string)Session["UserName"] + "_Dashboard_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";
                            string rptTitle = string.Empty;
                            string exportPath = string.Empty;

                            // MapPath places the file under the application root; an existing file
                            // with that name is deleted first.
                            exportPath = Server.MapPath(sFileName);
                            if (System.IO.File.Exists(exportPath))
                            {
                                System.IO.File.Delete(exportPath);
                            }

                            StringWriter stw = new StringWriter();
                            HtmlTextWriter htextw = new HtmlTextWriter(stw);

                            if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
                            {
                                txtReportTitle = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
                            }

                            // The text returned by the exporter is rendered straight into
                            // lblDashBoard2, which makes panel 0 show the report.
                            imageName = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", "" + ' ' + txtReportTitle, "", "", grdset, true, true);
                            lblDashBoard2.Text = imageName;
                            panelDashboard2.Visible = true;

                            UserAccordion1.SelectedIndex = 0;

                        }

                    }
                    else
                    {
                        string strProceureName = dt1.Rows[0]["ProcedureNameFinal"].ToString();
                        // Passing false lets the request continue, so the rest of Page_Load,
                        // including the tile rebuild, still runs before the redirect is sent.
                        Response.Redirect("AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=35&DisplayRecent=" + strProceureName, false);
                    }
                    }
                }


                if (strFavoriteId != "")
                {
                    // Looks up the favourite among non-company dashboards the user has rights to;
                    // the MenuId expression pads the favourite id to two digits only when it is
                    // shorter, so id 7 gives '05.07.00' and id 123 gives '05.123.00'.
                    SqlCommand cmdSelection = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,SendMailAs from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS "
                    + "where  CONTROLACCESSRIGHTS.UserId=@LoginId and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  "
                    + "and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00' and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' and  CONTROLMASTER.Id = @FavoriteId + '.000' and isnull(selected,0)!=1 ", conn);
                    cmdSelection.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
                    cmdSelection.Parameters.AddWithValue("@FavoriteId", strFavoriteId);
                    cmdSelection.CommandTimeout = 30;

                    SqlDataAdapter sda = new SqlDataAdapter();
                    sda.SelectCommand = cmdSelection;
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    sda.Fill(dt1);
                    // Assumes the lookup returned a row; an empty result makes Rows[0] throw.
                    Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
                    Session["dashboardReportName"] = dt1.Rows[0]["Name"].ToString();
                   
                    strShowDashbordAs = dt1.Rows[0]["SendMailAs"].ToString();
                    // Stored in session so btnExportToExcel_Click can read the display mode on
                    // this request or a later one.
                    Session["strShowDashbordAs"] = strShowDashbordAs;
                    // With the criteria engine setting on, the favourite is not run here; the user
                    // is sent to the advanced options page instead.
                    if (IsCriteriaEngine == false)
                    {
                        string strCriteria = dt1.Rows[0]["Url"].ToString();
                        if (strCriteria.Contains("{frmn}") == true)
                        {
                            selection = 0;
                        }
                        else if (strCriteria.Contains("{fryr}") == true)
                        {
                            selection = 1;
                        }
                        else if (strCriteria.Contains("{frpmn}") == true)
                        {
                            selection = 2;
                        }
                        else if (strCriteria.Contains("{frpyr}") == true)
                        {
                            selection = 3;
                        }
                        else if (strCriteria.Contains("{frndt") == true)
                        {
                            selection = 4;
                            // nDays is cut from ten characters past the first ">={" up to the
                            // first "}"; if "}" comes before that point the length goes negative
                            // and Substring throws.
                            int iStart = strCriteria.IndexOf(">={", 0, strCriteria.Length);
                            int iEnd = strCriteria.IndexOf("}", 0, strCriteria.Length);
                            nDays = strCriteria.Substring(iStart + 10, iEnd - (iStart + 10));
                        }
                        else if (strCriteria.Contains("{frwk}") == true)
                        {
                            selection = 5;
                        }
                        else if (strCriteria.Contains("{frpwk}") == true)
                        {
                            selection = 6;
                        }
                        else if (strCriteria.Contains("day(voucherdate)") == true)
                        {
                            selection = 7;
                            // nDays is the text between the first ")<=" and the first "ORDER",
                            // matched case-sensitively; criteria without "ORDER" make Substring
                            // throw.
                            int iStart1 = strCriteria.IndexOf(")<=", 0, strCriteria.Length);
                            int iEnd1 = strCriteria.IndexOf("ORDER", 0, strCriteria.Length);
                            nDays = strCriteria.Substring(iStart1 + 3, iEnd1 - (iStart1 + 3));
                        }
                        else
                        {
                            selection = 8;
                        }
                        // Mode "2" skips running the report and only shows the panel on pane 0.
                        if (strShowDashbordAs != "2")
                        {
                            clImport.processData("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, nDays, txtFromDate.Text, txtToDate.Text);
                            clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
                            Session["ErrorPosition"] = "After ProcessData Call";
                            DataSet grdset = new DataSet();

                            if (clImport.DataGrid2 != null)
                            {
                                grdset = clImport.DataGrid2;
                            }
                            else
                            {
                                DataTable grd = clImport.DataGrid1;
                                grdset = objGen.DataTableToDataSet(grd);

                            }
                            Session["ds"] = grdset;
                            Session["rptTitle"] = clImport.rptTitle;

                            lblPanelHeader.Text = clImport.rptTitle;
                            string imageName = "";
                            string excelExportPath = "";
                            string txtHTML = "";
                            string txtReportTitle = "";

                            exp.colGroup = clImport.colGrpTemp;

                            if (grdset != null)
                            {
                                // Mode "0" renders inline like the recent path; any other mode
                                // hands the session data to btnExportToExcel_Click, which opens
                                // the file in a new window.
                                if (strShowDashbordAs == "0")
                                {
                                    string sFileName = (string)Session["UserName"] + "_Dashboard_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";
                                    string rptTitle = string.Empty;
                                    string exportPath = string.Empty;

                                    exportPath = Server.MapPath(sFileName);
                                    if (System.IO.File.Exists(exportPath))
                                    {
                                        System.IO.File.Delete(exportPath);
                                    }


                                    StringWriter stw = new StringWriter();
                                    HtmlTextWriter htextw = new HtmlTextWriter(stw);

                                    if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
                                    {
                                        txtReportTitle = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
                                    }

                                    imageName = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", "" + ' ' + txtReportTitle, "", "", grdset, true, true);
                                    lblDashBoard2.Text = imageName;
                                    panelDashboard2.Visible = true;

                                    UserAccordion1.SelectedIndex = 0;
                                }
                                else
                                {
                                    // Passing null for sender and args works because that handler
                                    // uses neither.
                                    btnExportToExcel_Click(null, null);
                                }
                            }
                        }
                        else
                        {
                            panelDashboard2.Visible = true;
                            UserAccordion1.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        Response.Redirect("AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=35&DisplayRecent=NewWelcome_600_", false);

                    }
                }

            }
            // Stored after the loop so UserAccordion1_ItemCommand on the next postback can map a
            // selected pane to its file.
            Session["DicDashboardFile"] = dicDashboardFile;

            // Tiles are rebuilt on every request so their Click events can be raised after a
            // postback.
            CreateDynamicButton();
            }
            finally
            {
            // Closes both connections whether loading succeeded or threw; later handlers reopen
            // conn on their own.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
            }
        }

    }

    /// <summary>
    /// Builds one tile button per company dashboard favourite the user may access, sized from
    /// strSize and coloured from TILE_COLOR, and widens the inner container to fit them in one row.
    /// </summary>
    private void CreateDynamicButton()
    {
        // The field table is reused across calls, so old rows are cleared before refilling.
        dt.Rows.Clear();

        panelButton.Visible = false;

        string strQuery = "select CONTROLMASTER.Id, FAVOURITEREPORT.ReportTitle as Name, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,CONTROLMASTER.Alias as Alias from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS "
        + "where  CONTROLACCESSRIGHTS.UserId=@LoginId and ";

        strQuery += " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId ";

        // Here the favourite id is always cut to its last two digits, so id 7 gives '05.07.00' and
        // id 123 gives '05.23.00'.
        strQuery += "  and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) + '.00'  ";

        strQuery += "  and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='true' and isnull(selected,0)!=1";

        strQuery += " union select CONTROLMASTER.Id, FAVOURITEREPORT.ReportTitle as Name, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,CONTROLMASTER.Alias as Alias from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS "
        + "where  CONTROLACCESSRIGHTS.UserId=@LoginId and ";

        strQuery += " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId ";

        strQuery += "  and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) + '.00'  ";

        strQuery += "  and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='true' and isnull(selected,0)!=1";


        // Uses conn, which Page_Load creates; calling this before Page_Load has set conn would
        // fail.
        SqlCommand cmd = new SqlCommand(strQuery, conn);
        cmd.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
        cmd.CommandTimeout = 30;
        SqlDataAdapter fill = new SqlDataAdapter();
        fill.SelectCommand = cmd;
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        fill.Fill(dt);
        // Earlier tiles are removed so a rebuild after a click does not duplicate buttons.
        panelButton.Controls.Clear();
        int Width = 0;

        inner1.Style["width"] = Width.ToString() + "px";

        for (int i = 0; i < dt.Rows.Count; i++)
        {

            string strId = dt.Rows[i]["Id"].ToString();
            string str = dt.Rows[i]["TILE_COLOR"].ToString();
            string strParentId = dt.Rows[i]["Main_Menu_Id"].ToString();
            // TILE_COLOR must hold at least three comma-separated integers from 0 to 255; fewer
            // parts throw IndexOutOfRange, and out-of-range values make Color.FromArgb throw.
            string[] c = str.Split(',');
            Button btnM = new Button();
            // Both int.Parse calls need DefaultTileSize to hold two integers, height first and
            // then width.
            btnM.Height = int.Parse(strSize[0]);
            btnM.Width = int.Parse(strSize[1]);
            // Tiles with no parent menu get the "Btn-" prefix and the rest get "MenuBtn-";
            // DynamicButton_Click uses the word "Menu" in the ID to pick its query.
            if (strParentId == "0" || strParentId == "")
            {
                btnM.ID = "Btn-" + strId.ToString();
            }
            else
            {
                btnM.ID = "MenuBtn-" + strId.ToString();
            }
            btnM.Text = dt.Rows[i]["Alias"].ToString();
            btnM.CssClass = "TileButton";
            btnM.BackColor = System.Drawing.Color.FromArgb(Int32.Parse(c[0]), Int32.Parse(c[1]), int.Parse(c[2]));
            btnM.ToolTip = dt.Rows[i]["Name"].ToString();
            btnM.Attributes.Add("onMouseOver", "this.className='hooverTileButton'");
            btnM.Attributes.Add("onMouseOut", "this.className='staticTileButton'");
            btnM.Attributes.Add("onclick", "this.style.text-decoration: none;this.style.background-color: '#0000FF';");
            // Rebuilding the same IDs on every request lets ASP.NET route a postback from this
            // button to DynamicButton_Click.
            btnM.Click += new EventHandler(DynamicButton_Click);
            btnM.Attributes.Add("onclick", "showPopup()");
            // Each tile is wrapped in a div with class panelRecent through literal markup around
            // the button.
            panelButton.Controls.Add(new LiteralControl("<div class=\" panelRecent\" >"));
            panelButton.Controls.Add(btnM);
            panelButton.Controls.Add(new LiteralControl("</div>"));
            // Each tile adds its width plus a 20-pixel gap, so three tiles 150 pixels wide give 3
            // × 170 = 510 pixels.
            Width = Width + int.Parse(strSize[1]) + 20;

        }

        inner1.Style["width"] = Width + "px";
        inner1.Style["height"] = int.Parse(strSize[0]).ToString() + "px";
        panelButton.Visible = true;
    }


    private void DynamicButton_MouseHover(object sender, EventArgs e)
    {
        Button btn = sender as Button;
        btn.BackColor = Color.Pink;
    }

    /// <summary>
    /// Handles a tile click: the menu lookup goes into dt2; with no rows the tile's favourite is
    /// run and shown, otherwise the user is sent to a menu page.
    /// </summary>
    private void DynamicButton_Click(object sender, EventArgs e)
    {
        panelButton.Controls.Clear();
        Button btn = sender as Button;
        string s = btn.ID.ToString();
        // Takes the part of the ID after the first '-' and cuts it at the first '.', so
        // "MenuBtn-12.000" becomes "12"; an ID without '.' makes Remove throw.
        s = btn.ID.ToString().Substring((btn.ID.ToString().IndexOf('-') + 1));
        s = s.Remove(s.IndexOf("."));
        Session["btnId"] = s;
        string str = "";
        // "MenuBtn-" tiles look up their own control row; plain "Btn-" tiles look up child entries
        // without a URL under that main menu id.
        if (btn.ID.ToString().Contains("Menu"))
        {
            str = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS "
                + " where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Id = @ButtonId + '.000' and CONTROLACCESSRIGHTS.UserId=@LoginId and isnull(selected,0)!=1 order by MenuId ";

        }
        else
        {
            str = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS "
           + " where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Main_Menu_Id = @ButtonId"
           + " and CONTROLACCESSRIGHTS.UserId=@LoginId"
           + "  and (Url is NULL or Url = '') and isnull(selected,0)!=1  order by MenuId ";

        }

        SqlCommand cmd = new SqlCommand(str, conn);
        cmd.Parameters.AddWithValue("@ButtonId", s);
        cmd.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
        cmd.CommandTimeout = 30;
        SqlDataAdapter fill = new SqlDataAdapter();
        fill.SelectCommand = cmd;
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        fill.Fill(dt2);

        SqlCommand cmd1 = null;

        // No menu row means the tile stands for a company dashboard favourite, which is run and
        // rendered inline.
        if (dt2.Rows.Count == 0)
        {
            string strquery = "select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS "
           + "where  CONTROLACCESSRIGHTS.UserId=@LoginId and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) + '.00' and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='true' and  CONTROLMASTER.Id = @ButtonId + '.000'  and isnull(selected,0)!=1 ";
            cmd1 = new SqlCommand(strquery, conn);
            cmd1.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
            cmd1.Parameters.AddWithValue("@ButtonId", s);
            cmd1.CommandTimeout = 30;
            SqlDataAdapter fill1 = new SqlDataAdapter();
            fill1.SelectCommand = cmd1;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();

            }
            conn.Open();

            fill1.Fill(dt1);

            // Saved so btnGenerate_Click can rerun this report later with a custom date range.
            Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();


            string strCriteria = dt1.Rows[0]["Url"].ToString();
            if (strCriteria.Contains("{frmn}") == true)
            {
                selection = 0;
            }
            else if (strCriteria.Contains("{fryr}") == true)
            {
                selection = 1;
            }
            else if (strCriteria.Contains("{frpmn}") == true)
            {
                selection = 2;
            }
            else if (strCriteria.Contains("{frpyr}") == true)
            {
                selection = 3;
            }
            else if (strCriteria.Contains("{frndt") == true)
            {
                selection = 4;
                int iStart = strCriteria.IndexOf(">={", 0, strCriteria.Length);
                int iEnd = strCriteria.IndexOf("}", 0, strCriteria.Length);
                nDays = strCriteria.Substring(iStart + 10, iEnd - (iStart + 10));
            }
            else if (strCriteria.Contains("{frwk}") == true)
            {
                selection = 5;
            }
            else if (strCriteria.Contains("{frpwk}") == true)
            {
                selection = 6;
            }
            else if (strCriteria.Contains("day(voucherdate)") == true)
            {
                selection = 7;
                int iStart1 = strCriteria.IndexOf(")<=", 0, strCriteria.Length);
                int iEnd1 = strCriteria.IndexOf("ORDER", 0, strCriteria.Length);
                // This path starts nDays four characters after ")<=", unlike the Page_Load
                // favourite path, which starts it three characters after.
                nDays = strCriteria.Substring(iStart1 + 4, iEnd1 - (iStart1 + 4));
            }
            else
            {
                selection = 8;
            }


            // A two-digit day gives an 11-character date (2 + 1 + 3 + 1 + 4) checked with
            // "dd-MMM-yyyy"; any other length is checked with "d-MMM-yyyy".
            if (txtFromDate.Text.Length == 11)
            {
                Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
            }
            else
            {
                Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
            }
            if (txtToDate.Text.Length == 11)
            {
                Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
            }
            else
            {
                Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
            }
            clImport.processData("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, nDays, txtFromDate.Text, txtToDate.Text);
            clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
            Session["ErrorPosition"] = "After ProcessData Call";
            DataSet grdset = new DataSet();
            if (clImport.DataGrid2 != null)
            {
                grdset = clImport.DataGrid2;
            }
            else
            {
                DataTable grd = clImport.DataGrid1;
                grdset = objGen.DataTableToDataSet(grd);

            }
            Session["ds"] = grdset;
            lblPanelHeader.Text = clImport.rptTitle;
            string imageName = "";
            string excelExportPath = "";
            string txtHTML = "";
            string txtReportTitle = "";
            exp.colGroup = clImport.colGrpTemp;

            if (grdset != null)
            {
                string sFileName = (string)Session["UserName"] + "_Dashboard_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";
                string rptTitle = string.Empty;
                string exportPath = string.Empty;

                exportPath = Server.MapPath(sFileName);
                if (System.IO.File.Exists(exportPath))
                {
                    System.IO.File.Delete(exportPath);
                }

                StringWriter stw = new StringWriter();
                HtmlTextWriter htextw = new HtmlTextWriter(stw);


                if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
                {
                    txtReportTitle = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
                }
                imageName = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", "" + ' ' + txtReportTitle, "", "", grdset, true, true);
                lblDashBoard2.Text = imageName;
                panelDashboard2.Visible = true;

                UserAccordion1.SelectedIndex = 0;

            }
            // The shared tables are emptied before tiles are rebuilt, so the next fill starts from
            // no rows.
            dt1.Rows.Clear();
            dt2.Rows.Clear();
            CreateDynamicButton();

        }
        else
        {

            // A menu tile loads the URL of its control row into the page through the client go()
            // function; any other tile redirects to the advanced options page with its main menu
            // id.
            if (btn.ID.ToString().Contains("Menu"))
            {

                string strurl1 = "";
                strurl1 = (string)dt2.Rows[0]["Url"].ToString();
                panelDashboard2.Visible = false;

                lblPanelHeader.Text = dt2.Rows[0]["Name"].ToString();
                UserAccordion1.SelectedIndex = 0;
                // Remembers the chosen submenu id for later requests.
                Session["SubMenu"] = s;
                ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptRegistration", "go('" + HttpUtility.JavaScriptStringEncode(strurl1) + "');", true);
                CreateDynamicButton();
            }
            else
            {
                Response.Redirect("AdvancedOptions.aspx?MenuId=" + s + "&Menu=" + btn.Text + "" + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString(), false);
            }
        }
        // Closes the connection on each branch of this handler.
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }

    }

    /// <summary>
    /// Looks up the MENU_MASTER row whose id is everything after the first '-' in the button ID,
    /// for this login, and redirects to its FORM_URL; Rows[0] throws if no active row with access
    /// rights matches.
    /// </summary>
    private void DynamicButton_Click123(object sender, EventArgs e)
    {
        panelButton.Controls.Clear();
        Button btn = sender as Button;

        SqlCommand cmd;
        {
            if (dt2.Rows.Count == 0)
            {
                cmd = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE, MENU_TEXT, FORM_URL FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@LoginId AND MENU_MASTER.MENU_ID = @MenuId", conn);
            }
            else
            {
                cmd = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE, MENU_TEXT, FORM_URL FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@LoginId AND MENU_MASTER.MENU_ID = @MenuId", conn);
            }

            cmd.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
            cmd.Parameters.AddWithValue("@MenuId", btn.ID.ToString().Substring(btn.ID.ToString().IndexOf('-') + 1));
            cmd.CommandTimeout = 30;
            SqlDataAdapter fill = new SqlDataAdapter();
            fill.SelectCommand = cmd;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();

            // Cleared first because fills add to existing rows and Rows[0] must be this lookup's
            // result.
            dt1.Rows.Clear();
            fill.Fill(dt1);
            string strUrl = dt1.Rows[0]["FORM_URL"].ToString();
            Response.Redirect(strUrl, false);
        }
        dt1.Rows.Clear();

        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
    }

    /// <summary>
    /// Reruns the session's current dashboard report with the typed date range, using date code 8,
    /// and shows the result, an empty-data message or an error message on pane 0.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // Requires a report chosen earlier in the session; without it the session value is null
        // and ToString throws.
        dashboard = Session["dashboardReport"].ToString();
        // This local runner is a new instance, separate from the field used in Page_Load.
        CLImport.TestMailImport clImport = new CLImport.TestMailImport();
        bool bFromDate = true;
        bool bToDate = true;
        if (txtFromDate.Text.Length == 11)
        {
            bFromDate = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            bFromDate = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
        }
        if (txtToDate.Text.Length == 11)
        {
            bToDate = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            bToDate = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
        }

        // Nothing is run unless both dates pass validation; the tiles are still rebuilt below.
        if (bFromDate == true)
        {
            if (bToDate == true)
            {
                // strRecentId comes from this request's query string, so a page opened from a
                // recent entry keeps using the recent runner on postback.
                if (strRecentId != "")
                {
                    clImport.processDataRecent("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
                }
                else
                {
                    clImport.processData("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
                }

                clImport.pubReportId = dashboard;
                Session["ErrorPosition"] = "After ProcessData Call";
                DataSet grdset = new DataSet();

                if (clImport.DataGrid2 != null)
                {
                    grdset = clImport.DataGrid2;
                }
                else
                {
                    DataTable grd = clImport.DataGrid1;
                    grdset = objGen.DataTableToDataSet(grd);

                }
                Session["ds"] = grdset;
                lblPanelHeader.Text = clImport.rptTitle;
                string imageName = "";
                string excelExportPath = "";
                string txtHTML = "";
                string txtReportTitle = "";

                exp.colGroup = clImport.colGrpTemp;

                if (grdset != null)
                {
                    // A DataSet with no tables is reported as "No Data Exist" instead of being
                    // exported.
                    if (grdset.Tables.Count > 0)
                    {
                        string sFileName = (string)Session["UserName"] + "_Dashboard_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";
                        string rptTitle = string.Empty;
                        string exportPath = string.Empty;

                        exportPath = Server.MapPath(sFileName);
                        if (System.IO.File.Exists(exportPath))
                        {
                            System.IO.File.Delete(exportPath);
                        }

                        StringWriter stw = new StringWriter();
                        HtmlTextWriter htextw = new HtmlTextWriter(stw);


                        if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
                        {
                            txtReportTitle = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
                        }

                        imageName = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", "" + ' ' + txtReportTitle, "", "", grdset, true, true);
                        lblDashBoard2.Text = imageName;
                        panelDashboard2.Visible = true;

                        UserAccordion1.SelectedIndex = 0;

                    }

                    else
                    {
                        lblDashBoard2.Text = "No Data Exist";
                        lblDashBoard2.CssClass = "lblReportTitle";
                        panelDashboard2.Visible = true;

                        UserAccordion1.SelectedIndex = 0;
                    }
                }
                else
                {
                    lblDashBoard2.Text = "Error while processing report.Please contact Admin.";
                    lblDashBoard2.CssClass = "lblReportTitle";
                    panelDashboard2.Visible = true;

                    UserAccordion1.SelectedIndex = 0;
                }
            }
        }
        dt1.Rows.Clear();
        dt2.Rows.Clear();
        CreateDynamicButton();
    }

    /// <summary>
    /// Exports unknown-party records to a spreadsheet file under the application root and opens it
    /// in a new browser window.
    /// </summary>
    protected void lnkBtnUnknownParty_Click(object sender, EventArgs e)
    {
        string exportPath = string.Empty;
        string exportCompPath = string.Empty;
        string imageName = "";
        string txtHTML = "";
        string txtReportTitle = "";
        OdbcConnection odbndw = new OdbcConnection();
        try
        {
            StreamWriter writer;
            odbndw = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            odbndw.Open();
            ds = new DataSet();

            // ODBC binds parameters by the position of '?', so the login id added below fills the
            // single placeholder whatever name it carries.
            OdbcDataAdapter odbdw = new OdbcDataAdapter("select Distributor, NAME,LICENCETYPE,LICENCENO, ' ' AS FIRMNAME, ' ' AS CUSTOMERCLASS, ' ' AS EXECUTIVE from CUSTOMERLINK,PDistributor, (select distinct CustomerId as CustomerId from fnGetCustomersOnly(?)) as ValidCustID where CUSTOMERLINK.DistributorId = PDistributor.DistributorId and customerlink.hassales = 1 and targetid = unkcustomerid and ValidCustID.CustomerId = unkcustomerid ORDER BY Distributor, NAME", odbndw);
            odbdw.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
            odbdw.SelectCommand.CommandTimeout = 0;
            odbdw.Fill(ds);
            odbndw.Close();
            // The list title drops the label's last two characters, the same way as the link text
            // in Page_Load.
            imageName = exp.Export_Master_Excel((string)Session["CompName"], "Unknown " + lblParty.Substring(0, lblParty.Length - 2) + " List", "", "", "", ds, true, true);

            string sFileName = "";
            string rptTitle = string.Empty;
            string strhref;

            sFileName = (string)Session["UserName"] + "_Unknown" + lblParty.Substring(0, lblParty.Length - 2) + "Exists_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";

            exportPath = Server.MapPath(sFileName);
            if (System.IO.File.Exists(exportPath))
            {
                System.IO.File.Delete(exportPath);
            }

            // AppendText creates the file, since any existing copy was just deleted, and writes
            // the exporter's text as the whole file body.
            writer = System.IO.File.AppendText(exportPath);
            writer.WriteLine(imageName);
            writer.Close();

            // The browser opens the file by a path relative to the page, which matches the root
            // folder MapPath used for saving.
            strhref = "<script language=JavaScript>window.open('" + sFileName + "');</script>";
            // The key "clientScript" is registered at most once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strhref);
            }
        }
        catch (OdbcException exShpT)
        {
            exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, lnkBtnUnknownParty_Click", exShpT.ToString());
        }
        finally
        {
            // Closes the ODBC connection whether the export succeeded or failed.
            if (odbndw.State == ConnectionState.Open)
            {
                odbndw.Close();
            }
        }
    }

    /// <summary>
    /// Same flow as the party export, for unknown items instead of parties.
    /// </summary>
    protected void lnkBtnUnknownItem_Click(object sender, EventArgs e)
    {
        string exportPath = string.Empty;
        string exportCompPath = string.Empty;
        string imageName = "";
        string txtHTML = "";
        string txtReportTitle = "";
        OdbcConnection odbndw = new OdbcConnection();
        try
        {
            StreamWriter writer;
            odbndw = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            odbndw.Open();
            ds = new DataSet();

            // Keeps only distributors whose area is in the AreaParentList rows whose AreaParentId
            // contains the user's area id, matched with LIKE; the login id fills the single '?'.
            OdbcDataAdapter odbdw = new OdbcDataAdapter("select Distributor, NAME, BottlePerCase as BPC, OpeningStock from ITEMLINK,PDistributor where ITEMLINK.DistributorId = PDistributor.DistributorId and ITEMLINK.hassales = 1 and targetid = unkitemid and PDistributor.AREAID in (select AREAID from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like ('%' + a.UserAreaId + '%') ORDER BY Distributor, NAME", odbndw);
            odbdw.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId);
            odbdw.SelectCommand.CommandTimeout = 0;
            odbdw.Fill(ds);
            odbndw.Close();
            imageName = exp.Export_Master_Excel((string)Session["CompName"], "Unknown " + lblItem.Substring(0, lblItem.Length - 2) + " List", "", "", "", ds, true, true);

            string sFileName = "";
            string rptTitle = string.Empty;
            string strhref;

            sFileName = (string)Session["UserName"] + "_Unknown" + lblItem.Substring(0, lblItem.Length - 2) + "Exists_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";

            exportPath = Server.MapPath(sFileName);
            if (System.IO.File.Exists(exportPath))
            {
                System.IO.File.Delete(exportPath);
            }

            writer = System.IO.File.AppendText(exportPath);
            writer.WriteLine(imageName);
            writer.Close();

            strhref = "<script language=JavaScript>window.open('" + sFileName + "');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strhref);
            }
        }
        catch (OdbcException exShpT)
        {
            exp.WriteToLog("DashBoard_NewDesign.ASPX.CS, lnkBtnUnknownItem_Click", exShpT.ToString());
        }
        finally
        {
            if (odbndw.State == ConnectionState.Open)
            {
                odbndw.Close();
            }
        }
    }

    /// <summary>
    /// Resolves a favourite-menu button in three steps: child entries without a URL, then any
    /// children, then the control itself by id plus ".000"; the last step loads that URL on the
    /// page, the others redirect to the advanced options page.
    /// </summary>
    private void DynamicButtonFavMenu_Click(object sender, EventArgs e)
    {
        try
        {
            string str1 = "";
            panelButton.Controls.Clear();
            string s = "";
            string[] arr;
            Button btn = sender as Button;

            if (btn != null)
            {
                btn = sender as Button;
                s = btn.ID.ToString();
                s = btn.ID.ToString().Substring((btn.ID.ToString().IndexOf('-') + 1));
                // Same parsing as DynamicButton_Click: the text between the first '-' and the
                // first '.' of the button ID.
                s = s.Remove(s.IndexOf("."));
            }
            else if (str1 != "")
            {
                arr = str1.Split('_');
                s = arr[arr.Length - 2];
            }

            Session["btnId"] = s;
            string str = "";


            str = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS "
              + " where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and (Url is NULL or Url = '') and Main_Menu_Id=@ButtonId";
            str += "  and CONTROLACCESSRIGHTS.UserId=@LoginId   and isnull(selected,0)!=1  order by menuid ";



            SqlCommand cmd = new SqlCommand(str, conn);
            cmd.Parameters.AddWithValue("@ButtonId", s);
            cmd.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
            cmd.CommandTimeout = 30;

            SqlDataAdapter sda = new SqlDataAdapter();
            sda.SelectCommand = cmd;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            // A non-empty result goes straight to the redirect at the end with the first row's
            // main menu id.
            sda.Fill(dt2);

            if (dt2.Rows.Count == 0)
            {

                str = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS "
              + " where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId   and Main_Menu_Id=@ButtonId";
                str += "  and CONTROLACCESSRIGHTS.UserId=@LoginId  and isnull(selected,0)!=1  order by menuid ";


                SqlCommand cmd1 = new SqlCommand(str, conn);
                cmd1.Parameters.AddWithValue("@ButtonId", s);
                cmd1.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
                cmd1.CommandTimeout = 30;

                SqlDataAdapter sda1 = new SqlDataAdapter();
                sda1.SelectCommand = cmd1;
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                sda1.Fill(dt1);
                if (dt1.Rows.Count == 0)
                {
                    str = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS "
              + " where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId   and Id=@ButtonId + '.000'";
                    str += "  and CONTROLACCESSRIGHTS.UserId=@LoginId   and isnull(selected,0)!=1  order by menuid ";


                    cmd1 = new SqlCommand(str, conn);
                    cmd1.Parameters.AddWithValue("@ButtonId", s);
                    cmd1.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
                    cmd1.CommandTimeout = 30;

                    sda1 = new SqlDataAdapter();
                    sda1.SelectCommand = cmd1;
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    sda1.Fill(dt1);
                    string path = "";

                    // The DisplayRecent query value is appended only when str1 is not empty;
                    // otherwise the plain URL is also kept in session.
                    if (str1 != "")
                    {
                        path = dt1.Rows[0]["url"].ToString() + "?DisplayRecent=" + Request.QueryString["DisplayRecent"].ToString();
                    }
                    else
                    {
                        path = dt1.Rows[0]["url"].ToString();
                        Session["URL"] = path;
                    }
                    Session["SubMenu"] = s;
                    // Tiles are rebuilt before the script is registered because the controls of
                    // panelButton were cleared at the start.
                    CreateDynamicButton();
                    dt1.Rows.Clear();
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptRegistration", "go('" + HttpUtility.JavaScriptStringEncode(path) + "');", true);
                }
                else
                {
                    // Reads the main menu id from dt1, which holds the rows of the second lookup
                    // on this path.
                    Response.Redirect("AdvancedOptions.aspx?MenuId=" + s + "&Menu=" + btn.Text + "" + "&MainMenuId=" + dt1.Rows[0]["Main_Menu_Id"].ToString(), false);
                }
            }
            else
            {


                Response.Redirect("AdvancedOptions.aspx?MenuId=" + s + "&Menu=" + btn.Text + "" + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString(), false);

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AdvancedOptions.aspx.cs :DynamicButton_Click ", ex.ToString());
        }
        finally
        {

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Writes the session's last report data to a timestamped spreadsheet file, opens it in a sized
    /// popup window, and for display mode "0" also shows it inline on pane 0.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        // Reads data, display mode and title from session, so it works on a later postback as well
        // as when Page_Load calls it directly.
        DataSet grdset = (DataSet)Session["ds"];
        strShowDashbordAs = (string)Session["strShowDashbordAs"];

        // This local exporter is a separate instance, so colGroup set on the field elsewhere does
        // not reach this export.
        Export exp = new Export();
        string imageName = "";
        string rptTitle = "";
        string txtReportTitle = "";
        rptTitle = (string)Session["rptTitle"];

        string sFileName = (string)Session["UserName"] + "_Dashboard_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";
        string exportPath = string.Empty;

        exportPath = Server.MapPath(sFileName);
        if (System.IO.File.Exists(exportPath))
        {
            System.IO.File.Delete(exportPath);
        }

        StringWriter stw = new StringWriter();
        HtmlTextWriter htextw = new HtmlTextWriter(stw);

        if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
        {
            txtReportTitle = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
        }

        imageName = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", rptTitle, txtReportTitle, "", grdset, true, true);
        StreamWriter writer = System.IO.File.AppendText(exportPath);
        writer.WriteLine(imageName);
        writer.Close();
        // Session "IsExcel" must be present and hold text that Convert.ToBoolean accepts, such as
        // "True" or "False"; a missing value makes ToString throw.
        bool IsDownloadExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsDownloadExcel)
        {
            // With the flag on, the written file is also passed through SaveAsExcel.
            objGen.SaveAsExcel(exportPath);
        }

        string strhref = "<script language=JavaScript>window.open('" + sFileName + "','DashBordReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(GetType(), "clientScript", strhref);
        }
        if (strShowDashbordAs == "0")
        {
            lblDashBoard2.Text = imageName;
            panelDashboard2.Visible = true;

            UserAccordion1.SelectedIndex = 0;

        }
    }
    /// <summary>
    /// Fills a dashboard pane when it is opened, using the map Page_Load stored in session: the
    /// selected index as text is the key, and its entry gives the file, the target control ID and
    /// whether to load HTML or an image.
    /// </summary>
    protected void UserAccordion1_ItemCommand(object sender, CommandEventArgs e)
    {
        string index = UserAccordion1.SelectedIndex.ToString();
        Dictionary<string, string> dicDashboardFile = new Dictionary<string, string>();
        dicDashboardFile = (Dictionary<string, string>)Session["DicDashboardFile"];
        
        // Index -1 means no pane is open and 0 is the report panel, neither of which has an entry;
        // the keys start at "1" like the report counter in Page_Load.
        if (index != "-1" && index != "0")
        {
            // An index with no entry throws KeyNotFoundException, as does a missing map in
            // session, through a null reference.
            string str = dicDashboardFile[index];
            string[] Filename = str.Split('|');
            if (Filename[3].ToString() == "TABLE")
            {
                WebClient webClient = new WebClient();
                // Table entries already hold the full path built from REPORTPATH, so the file is
                // read as stored.
                string fileName = Filename[1];
                Session["FilePath"] = fileName;
                if (System.IO.File.Exists(fileName))
                {

                    byte[] requestHTML = webClient.DownloadData(fileName);
                    UTF8Encoding objUTF8 = new UTF8Encoding();

                    Label lblTitle = new Label();
                    // Finds the label by the ID Page_Load gave it, for example "reporttitle3" for
                    // the third report.
                    lblTitle = (Label)UserAccordion1.FindControl(Filename[2].ToString());
                    lblTitle.Text = objUTF8.GetString(requestHTML);
                }
            }
            else
            {
                string imgname1 = Filename[1];
                Session["FilePath"] = imgname1;
                Image imgchart = new Image();
                imgchart = (Image)UserAccordion1.FindControl(Filename[2].ToString());
                // Graph entries store only the file name, which is resolved under the DashBoard
                // folder just as on the first load.
                imgchart.ImageUrl = "~//DashBoard//" + imgname1;
                imgchart.Visible = true;
            }
        }
    }

}
