/*
 * Serves a distributor stock re-order report page. On first load it checks the caller's access to
 * the page URL, reads settings and fills the distributor, UOM and invoice-date lists; on Generate
 * it runs the prDistReOrderLevelReport procedure with the chosen criteria. The result DataSet is
 * kept in Session under dsDistReorderReport, and both the grid navigators and the Excel export
 * read it from there, so they depend on Generate having run earlier in the session. Generate also
 * copies its criteria into Session and ViewState for the export heading and the favourite link. A
 * DisplayRecent query value replays a stored parameter string straight into Generate, and the
 * isAccessDenied flag set by Page_Load makes the guarded handlers return at once.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using AjaxControlToolkit;
using System.Data.SqlClient;
using Smile.net;
using System.Data.Odbc;
using System.IO;
using System.Collections.Generic;

namespace pridaTia
{
    /// <summary>
    /// Implements IRequiresSessionState so the Session reads and writes used by every handler here
    /// are available during the request.
    /// </summary>
    public class DistributorReOrderReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected LinkButton MyLnkButton;
        protected TextBox txtAreaName;
        protected TextBox TextBox1;
        protected Label lblDistributor;
        protected ScriptManager ScriptManager1;
        protected ListBox lstDistributor;
        protected Label lblFrom;
        protected TextBox lblFromDt;
        protected CalendarExtender CalendarExtender1;
        protected DropDownList ddlInvTP;
        protected Label Label1;
        protected DropDownList ddlUOM;
        protected Label lblStockNorm;
        protected TextBox txtStockNorm;
        protected CheckBox chkShowAllProducts;
        protected Button btnGenerate;
        protected Button btnExportExcel;
        protected Button btnReset;
        protected Button btnAddFavourite;
        protected TextBox txtAreaID;
        protected Label lblRecentCriteria;
        protected Label lblReport;
        protected Button btnGetDistributor;
        protected DataGrid dgDistReorderReport;
        protected DataGridNavigator dgLeftNav;
        protected DataGridNavigator dgCenterNav;
        protected DataGridNavigator dgRightNav;
        protected HtmlForm Form1;

        /// <summary>
        /// Init handler of the ucId user control; all it does is call that control's Redirect
        /// method.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        protected DataSet oDS = new DataSet();

        protected DataSet ds = new DataSet();
        /// <summary>
        /// Overwritten in Page_Load with the UOMColumns setting; btnGenerate_Click resets it and
        /// fills it only when a UOM other than the first list item is selected.
        /// </summary>
        protected string strUOM = "";
        protected Report Move = new Report();
        GenClass genObj = new GenClass();
        AreaTree areaObj = new AreaTree();
        protected DataSet ds1 = new DataSet();
        protected Report rpt = new Report();
        /// <summary>
        /// Shared connection that Page_Load and btnGenerate_Click open and close in turn;
        /// btnGetDistributor_Click reassigns it to a new connection inside a using block.
        /// </summary>
        OdbcConnection conn;
        string connectionString;
        Export exp = new Export();
        GenClass cmGen = new GenClass();
        protected string UserId; protected string mySession; protected string abc;
        DateTime t;
        DateTime today;
        protected string strFilePath = string.Empty;
        protected int FirstMonth;
        OdbcCommand cmd;
        protected string execStmt;
        protected string execStmtCriteria;
        protected string strQuery;
        protected string fileName;
        protected string strFileName;
        /// <summary>
        /// Non-empty only when Page_Load loaded a recent report from DisplayRecent in the same
        /// request; btnGenerate_Click then uses it instead of the on-screen criteria.
        /// </summary>
        private string RecentReportParameter = "";
        /// <summary>
        /// Read once per page instance; it chooses which login page the access-check failure path
        /// redirects to.
        /// </summary>
        protected bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        OdbcConnection conUrl;
        OdbcCommand cm;
        OdbcCommand cmdUrl;

        int Olds; int PageCount;
        /// <summary>
        /// Typed wrappers that cast the request's Profile and application instance to the concrete
        /// generated types.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }
        protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)Context.ApplicationInstance; }
        }
        protected CLImport.TestMailImport clImport = new CLImport.TestMailImport();
        /// <summary>
        /// Set only when the access check denies the user; each handler that tests it returns
        /// before doing any work, because the redirect uses endResponse false and the page
        /// lifecycle still runs.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Looks up CONTROLMASTER using the request path with every slash removed, e.g.
                // "/app/DistributorReOrderReport.aspx" becomes "appDistributorReOrderReport.aspx".
                // Access is granted if the user has a CONTROLACCESSRIGHTS row for that control, or
                // if the path is not registered in CONTROLMASTER at all.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string url = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                string urlVal = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(urlVal, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
                // The first scalar is non-null when a rights row exists; the second is null when
                // the URL has no CONTROLMASTER entry, so unregistered pages are open to everyone.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("DistributorReOrderReport.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
                }
                else
                {
                    exp.WriteToLog("DistributorReOrderReport.aspx.cs :Page Load ", "User do not have acces rights of DashBoardGraph.aspx.");
                    // Redirect without ending the response, then CompleteRequest to skip the
                    // remaining pipeline; the flag and the early return keep this request from
                    // loading data.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
            }
            catch (Exception ex)
            {
                // Any exception in the access check, such as a failed connection, sends the user
                // to the login page matching the IsOktaLogin setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("DistributorReOrderReport.aspx.cs :Page Load ", ex.ToString());
            }

            t = System.DateTime.Today;
            mySession = Session.SessionID.ToString();
            connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            try
            {
                UserId = (string)Session["UserId"];
                conn.Open();
                // Each setting is read with ExecuteScalar().ToString(); a missing row throws, the
                // outer catch logs it, and all initial list binding below is skipped.
                cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
                // FIRSTMONTH must parse as an integer, otherwise int.Parse throws into the same
                // catch.
                FirstMonth = int.Parse(cmd.ExecuteScalar().ToString());
                cmd = new OdbcCommand("select name from settings where id='StockNormFrom'", conn);
                String StockNorm = cmd.ExecuteScalar().ToString();
                cmd = new OdbcCommand("select name from settings where id='StockNormDefaultDays'", conn);
                String StockNormDefaultDays = cmd.ExecuteScalar().ToString();
                cmd = new OdbcCommand("select name from settings where id='UOMColumns'", conn);
                strUOM = cmd.ExecuteScalar().ToString();
                cmd = new OdbcCommand("select name from settings where id='DefaultUOM'", conn);
                String DefaultUOM = cmd.ExecuteScalar().ToString();
                // The lists are filled only on the first GET; on postbacks their items and
                // selections come back from view state.
                if (!Page.IsPostBack)
                {
                    lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                    // Lists distributors whose area has a parent path containing any area mapped
                    // to the logged-in user. Inactive distributors get " (CLOSED)" appended to
                    // their name, and the ID column becomes the list value.
                    string fillComboStmt = @"
                                    SELECT DISTRIBUTORID AS ID, 
                                           CASE 
                                               WHEN isActive = 1 THEN DISTRIBUTOR 
                                               WHEN isActive = 0 THEN RTRIM(DISTRIBUTOR) + ' (CLOSED)' 
                                           END AS Name 
                                    FROM PDISTRIBUTOR 
                                    WHERE AREAID IN (
                                        SELECT AreaId 
                                        FROM AreaParentList, 
                                             (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = ?) AS usermultiarea 
                                        WHERE AreaParentId LIKE ('%' + usermultiarea.UserAreaId + '%')
                                    ) 
                                    ORDER BY DISTRIBUTOR";
                    cmd = new OdbcCommand(fillComboStmt, conn);
                    cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar) { Value = Session["LoginId"].ToString() });
                    OdbcDataAdapter dAdapter = new OdbcDataAdapter(cmd);
                    DataTable dTable = new DataTable();
                    dAdapter.Fill(dTable);
                    lstDistributor.DataSource = dTable;
                    lstDistributor.DataTextField = "Name";
                    lstDistributor.DataValueField = "ID";
                    lstDistributor.DataBind();



                    // UOM list restricted to quantity units; the DefaultUOM setting is then
                    // preselected, and SelectedValue throws if that Id is not among the bound
                    // items.
                    ddlUOM.DataSource = cmGen.FillCombo(connectionString, "Settings", "select distinct Id,UOMDescription  as Name from UOMMaster where IsQuantity=1 order by UOMDescription");
                    ddlUOM.DataTextField = "Name";
                    ddlUOM.DataValueField = "Id";
                    ddlUOM.DataBind();
                    ddlUOM.SelectedValue = DefaultUOM;
                    // The report date defaults to today on first load.
                    lblFromDt.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
                    string[] strValue = null;
                    // ConsiderReportDate holds a comma-separated list of captions; each becomes an
                    // item whose value is its position, e.g. "A,B" gives items A/0 and B/1.
                    // Generate passes that position as an integer.
                    cmd = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", conn);
                    String RptVal = cmd.ExecuteScalar().ToString();
                    string P1value = RptVal.ToString();
                    strValue = P1value.Split(',');
                    for (int i = 0; i < strValue.Length; i++)
                    {
                        ddlInvTP.Items.Add(new ListItem(strValue[i], i.ToString()));
                    }

                    // The stock-norm box is shown and prefilled with StockNormDefaultDays only
                    // when StockNormFrom equals "R".
                    if (StockNorm == "R")
                    {
                        txtStockNorm.Text = StockNormDefaultDays;
                        txtStockNorm.Visible = true;
                        lblStockNorm.Visible = true;
                    }
                    // Replays a saved report: the id is the text after the last underscore, e.g.
                    // "x_y_42" gives "42". If several rows come back, the last one's criteria and
                    // parameter win. Generate is then called directly, so the grid is filled on
                    // this first request.
                    if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        OdbcDataReader dr = genObj.SearchRecentRecord(ConfigurationManager.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                        while (dr.Read())
                        {
                            lblRecentCriteria.Text = dr["criteria"].ToString(); RecentReportParameter = dr["parameter"].ToString();
                        }
                        btnGenerate_Click(sender, e);
                    }
                    // Pagers stay hidden until a Generate binds rows; in the replay case this call
                    // comes after Generate and hides them again.
                    navigatorSetting(false);
                }
                // Makes the date box read-only in the browser on every request, including
                // postbacks.
                lblFromDt.Attributes.Add("readonly", "readonly");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorReOrderReport.aspx.cs :Page_Load ", ex.ToString());
            }
            finally
            {
                // The connection is closed on every path, so later handlers must reopen it.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Runs the report with the on-screen criteria, or with RecentReportParameter when a replay
        /// set it. It fills the grid, caches the DataSet in Session for paging and export, and
        /// records the criteria.
        /// </summary>
        protected void btnGenerate_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string distributor = string.Empty;
            string strdistributor = string.Empty;
            string strUOMID = string.Empty;
            strUOM = string.Empty;
            string strSN = string.Empty;
            try
            {
                // Starts every new result at the first grid page.
                dgDistReorderReport.CurrentPageIndex = 0;
                if (conn.State == ConnectionState.Closed)
                { conn.Open(); }
                string strFromDt = lblFromDt.Text;


                this.ViewState["FromDate"] = lblFromDt.Text;
                // Index 0 is treated as no UOM: strUOMID stays empty and is passed to the
                // procedure as an empty string.
                if (ddlUOM.SelectedIndex > 0)
                {
                    strUOMID = ddlUOM.SelectedValue.ToString();
                    strUOM = ddlUOM.SelectedItem.ToString();
                }

                // An empty stock norm is sent as "0".
                strSN = txtStockNorm.Text;
                if (String.IsNullOrEmpty(strSN))
                {
                    strSN = "0";
                }

                // Nothing runs, and no grid or Session values change, when the date box is empty.
                if (strFromDt != "")
                {

                    ds = new DataSet();
                    // Builds parallel comma-separated lists of the selected distributor ids and
                    // names, then strips the trailing comma. For example, selecting ids 12 and 15
                    // gives "12,15". With no selection both stay empty, and the empty id list is
                    // still sent.
                    foreach (ListItem item in lstDistributor.Items)
                    {
                        if (item.Selected)
                        {
                            distributor = distributor + item.Value + "," ;
                            strdistributor = strdistributor + item.Text + ",";
                        }

                    }
                    if (distributor.Length > 0)
                    {
                        distributor = distributor.Substring(0, distributor.Length - 1);
                        strdistributor = strdistributor.Substring(0, strdistributor.Length - 1);
                    }
                    distributor = distributor.ToString();

                    // The replay string has the form "'v0','v1',...,'v6'": the outer quotes are
                    // trimmed and it is split on "','" into seven parts. Part 5 must convert to a
                    // boolean and part 6 to an integer. With fewer than seven parts the indexing
                    // throws into the catch.
                    if (RecentReportParameter != "")
                    {
                        // The replay path uses ODBC call syntax as a stored procedure and does not
                        // add another recent-report record.
                        strQuery = "{ call prDistReOrderLevelReport(?, ?, ?, ?, ?, ?, ?) }";
                        cmd = new OdbcCommand(strQuery, conn);
                        cmd.CommandType = CommandType.StoredProcedure;
                        string[] strSplitArr = RecentReportParameter.Trim('\'').Split(new string[] { "','" }, StringSplitOptions.None);
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = strSplitArr[0].Trim() });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = strSplitArr[1].Trim() });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = strSplitArr[2].Trim() });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = strSplitArr[3].Trim() });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = strSplitArr[4].Trim() });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.Bit, Value = Convert.ToBoolean(strSplitArr[5].Trim()) });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.Int, Value = Convert.ToInt32(strSplitArr[6].Trim()) });
                    }
                    else
                    {
                        // Records this run as a recent report. The criteria string is built in the
                        // quoted "','" format that the replay branch above splits, in the same
                        // seven-value order as the parameters bound below.
                        Session["ProcedureName"] = "prDistReOrderLevelReport";
                        // Session["SubMenu"] must be set; otherwise ToString throws and the report
                        // is not run.
                        string pageHeading = Session["SubMenu"].ToString();
                        execStmt = "'" + (string)Session["UserID"] + "','" + distributor.ToString().Replace("\"", "''") +
                                     "','" + strFromDt + "','" + strSN + "','" + strUOMID + "','" + chkShowAllProducts.Checked + "','" + ddlInvTP.SelectedIndex + "'";

                        // Human-readable version of the criteria, with quotes stripped from the
                        // distributor ids.
                        execStmtCriteria = "DISTRIBUTOR:" + distributor.ToString().Replace("'", "").Replace("\"", "") + ", ASONDATE:" + strFromDt + ", STOCKNORM:" + strSN + ", UOM:" + strUOMID + ", ShowAllProducts:" + chkShowAllProducts.Checked + ", InvTpDate:" + ddlInvTP.SelectedItem;
                        genObj.InsertRecentReport(ConfigurationManager.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), genObj.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + pageHeading, execStmt, execStmtCriteria, "");

                        // Positional ODBC parameters: the seven values below must stay in the
                        // procedure's argument order (user, distributors, date, stock norm, UOM,
                        // show-all flag, invoice date index).
                        strQuery = "set quoted_identifier off EXEC prDistReOrderLevelReport ?, ?, ?, ?, ?, ?, ?";
                        cmd = new OdbcCommand(strQuery, conn);

                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = (string)Session["UserID"] });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = distributor });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = strFromDt });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = strSN });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = strUOMID });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.Bit, Value = chkShowAllProducts.Checked });
                        cmd.Parameters.Add(new OdbcParameter { OdbcType = OdbcType.Int, Value = ddlInvTP.SelectedIndex });

                    }

                    // The last-run criteria are kept so that btnAddFavourite_Click and the export
                    // can describe the report later without reading the controls again.
                    Session["Distributor"] = distributor;
                    this.ViewState["DistributorNames"] = strdistributor;
                    Session["ASONDATE"] = strFromDt;
                    Session["STOCKNORM"] = txtStockNorm.Text;
                    Session["UOM"] = strUOMID;
                    Session["ShowAllProducts"] = chkShowAllProducts.Checked.ToString();
                    Session["InvoiceTpDate"] = ddlInvTP.SelectedIndex.ToString();

                    OdbcDataAdapter sqlDA = new OdbcDataAdapter(cmd);
                    // A timeout of 0 lets the procedure run without a command time limit.
                    sqlDA.SelectCommand.CommandTimeout = 0;
                    Session["ErrorPosition"] = "After EXEC prDistReOrderLevelReport";
                    sqlDA.Fill(ds);
                    // Paging and export rebind from this cached copy instead of running the
                    // procedure again.
                    Session["dsDistReorderReport"] = ds;
                    dgDistReorderReport.DataSource = ds;
                    dgDistReorderReport.DataBind();

                    // Items.Count is the number of rows on the current page, so the pagers appear
                    // whenever at least one row was returned.
                    if (dgDistReorderReport.Items.Count != 0)
                    {
                        navigatorSetting(true);
                    }
                    else
                    {
                        navigatorSetting(false);
                    }

                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Generated DistReOrderLevelReport Report.", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // Export and favourite become usable only after a run reaches this point; any
                    // exception before it is only logged.
                    btnAddFavourite.Enabled = true;
                    btnExportExcel.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorReOrderReport.aspx.cs :btnGenerate ", ex.ToString());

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
        /// Writes the cached report as an .xls file under the application root and opens it in a
        /// new browser window. It needs the Session DataSet and the ViewState date and names left
        /// by a Generate on this page.
        /// </summary>
        protected void btnExportExcel_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string fileName1 = (string)this.ViewState["FromDate"];
            fileName = "DistributorReOrderLevel.xls"; abc = "";

            strFileName = string.Empty;
            strFilePath = string.Empty;

            // The file name combines the Session user name with a yyyyMMMddhhmmss timestamp; hh is
            // a 12-hour clock, so morning and evening runs at the same clock time get the same
            // name, and any existing file of that name is deleted first.
            fileName = (string)Session["UserName"] + "_DistReOrderLevelReport_" +
                         System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strFilePath = Server.MapPath(fileName);
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }

            // Export_Master_Excel receives the company name, a title with the generated date, and
            // a UOM and distributor line; it returns the text that is appended to the file.
            abc = exp.Export_Master_Excel((string)Session["CompName"], "Stock Re-Order Status as on  " + fileName1, " UOM: " + ddlUOM.SelectedItem + " Distributor: " + (string)this.ViewState["DistributorNames"], "", "", (DataSet)Session["dsDistReorderReport"], true, true);
            StreamWriter sw = File.AppendText(strFilePath);
            sw.WriteLine(abc);
            sw.Close();
            // Session["IsExcel"] must be present, since ToString is called on it; when it is true
            // the written file is additionally passed to SaveAsExcel.
            bool isexcl = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (isexcl)
            {
                genObj.SaveAsExcel(strFilePath);
            }


            // The file name is JavaScript-encoded before it is placed in the window.open call; the
            // script is registered once per request under the "clientScript" key.
            string strScript1 = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(fileName) + "','DistributorReOrderLevel','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript1);
            }


        }



        /// <summary>
        /// Opens AddFavouriteReport.aspx in a pop-up with a title and a selection summary built
        /// from the Session criteria of the last Generate. Session["Distributor"] and
        /// Session["STOCKNORM"] must exist, or ToString throws.
        /// </summary>
        protected void btnAddFavourite_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string str;

            string ControlId = "529";
            DateTime dt = DateTime.Now;
            DateTime dt1 = DateTime.Parse(dt.ToString());
            // The title gets a yyyyMMMddhhmmss timestamp appended so repeated favourites have
            // distinct titles except within the same second.
            string RptTitle = ("Stock Re-Order Status" + System.Convert.ToString(dt1.ToString("yyyyMMMddhhmmss")));
            String selection = " DISTRIBITORID:" + Session["Distributor"].ToString() + " ASONDATE:" + (string)Session["ASONDATE"] + " STOCKNORM:" + Session["STOCKNORM"].ToString() + " UOM:" + (string)Session["UOM"] + " ShowAllProducts:" + (string)Session["ShowAllProducts"] + " InvoiceTpDate:" + (string)Session["InvoiceTpDate"];
            // Quotes are removed from the selection and every query value is URL-encoded; the
            // whole URL is then JavaScript-encoded for the inline script.
            string url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + HttpUtility.UrlEncode(RptTitle) + "&selection=" + HttpUtility.UrlEncode(selection.Replace("'", "").Replace("\"", "")) + "&ReportHead=" + "&ID=";
            str = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + HttpUtility.JavaScriptStringEncode(url) + "\";mywin.focus();</script>";
            // Response.Write emits the script ahead of the rendered page markup.
            Response.Write(str);
        }
        /// <summary>
        /// Restores the criteria controls and empties the grid; the Session DataSet, the stored
        /// criteria and the pager visibility are left unchanged.
        /// </summary>
        protected void btnReset_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lstDistributor.ClearSelection();
            txtAreaID.Text = "";
            // Sets the date to the Sunday of the previous week: DayOfWeek counts from Sunday = 0,
            // so on a Wednesday (3) today minus 3 days is this week's Sunday, and minus 7 more is
            // last week's Sunday.
            today = System.DateTime.Today;
            int dayOfWeek = (int)today.DayOfWeek;
            DateTime strtPreWeek = today.Subtract(new TimeSpan(dayOfWeek, 0, 0, 0));
            strtPreWeek = strtPreWeek.Subtract(new TimeSpan(7, 0, 0, 0));
            lblFromDt.Text = strtPreWeek.ToString("dd-MMM-yyyy");

            chkShowAllProducts.Checked = false;
            ddlInvTP.SelectedIndex = 0;
            ddlUOM.SelectedIndex = 0;
            lblReport.Text = string.Empty;
            txtAreaName.Text = string.Empty;
            dgDistReorderReport.DataSource = null;
            dgDistReorderReport.DataBind();
        }

        /// <summary>
        /// Clears the label and grid so results never show next to a changed distributor choice.
        /// </summary>
        protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
        {
            lblReport.Text = ""; dgDistReorderReport.DataSource = null;
            dgDistReorderReport.DataBind();
        }

        /// <summary>
        /// Same clearing for a UOM change, after the access check.
        /// </summary>
        protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblReport.Text = ""; dgDistReorderReport.DataSource = null;
            dgDistReorderReport.DataBind();
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :ddlUOM_SelectedIndexChanged ", "");
        }

        /// <summary>
        /// Registers a startup script under the "alert" key that calls the client-side getAreaTree
        /// function when the page renders.
        /// </summary>
        protected void MyLnkButton_Click(object sender, EventArgs e)
        {
            ClientScript.RegisterStartupScript(this.GetType(), "alert", "getAreaTree();", true);
        }

        /// <summary>
        /// Refills the distributor list with distributors whose area path matches any area id typed
        /// in txtAreaID and that also fall within the user's mapped areas.
        /// </summary>
        protected void btnGetDistributor_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string areaId = txtAreaID.Text;
            // Each comma-separated id becomes one "%id%" LIKE parameter. For example, "4, 9" gives
            // "%4%" and "%9%", joined as "AreaParentId Like ? OR AreaParentId Like ?". Empty
            // entries are dropped.
            string[] values = areaId.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            List<string> questionMarks = new List<string>();
            List<OdbcParameter> parameters = new List<OdbcParameter>();

            for (int i = 0; i < values.Length; i++)
            {
                questionMarks.Add("?");
                parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = "%" + values[i].Trim() + "%" });
            }

            // Handle the case when there are no valid values
            if (parameters.Count == 0)
            {
                questionMarks.Add("?");
                parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = "%%"});
            }
            // The login id is added last because ODBC markers are positional and the UserId marker
            // comes after all the LIKE markers in the query text.
            parameters.Add(new OdbcParameter { OdbcType = OdbcType.VarChar, Value = Session["LoginId"].ToString() });

            strQuery = "SELECT DistributorId AS Id, Distributor AS Name FROM pdistributor WHERE areaid IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId Like " + string.Join(" OR AreaParentId Like ", questionMarks) + ") AND areaid IN (SELECT AreaId FROM AreaParentList, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = ?) AS usermultiarea WHERE AreaParentId LIKE ('%' + usermultiarea.UserAreaId + '%')) ORDER BY Distributor";

            DataSet ds = new DataSet();

            // This reassigns the shared conn and cmd fields; the using blocks dispose them when
            // the block ends.
            using (conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {
                conn.Open();
                using (cmd = new OdbcCommand(strQuery, conn))
                {
                    foreach (OdbcParameter parameter in parameters)
                    {
                        cmd.Parameters.Add(parameter);
                    }

                    using (OdbcDataAdapter sda = new OdbcDataAdapter(cmd))
                    {
                        sda.Fill(ds);
                    }
                }
            }

            // Rebinding replaces the earlier items and drops any selection; inactive distributors
            // are not marked as closed in this query.
            lstDistributor.DataSource = ds;
            lstDistributor.DataTextField = "Name";
            lstDistributor.DataValueField = "Id";
            lstDistributor.DataBind();
        }

        /// <summary>
        /// Shows or hides the three pager controls together.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }
        /// <summary>
        /// The three navigator handlers differ only in their log text. Each requires
        /// CommandArgument to be a boxed int page index, rebinds from the Session DataSet, and
        /// stores page state in Session.
        /// </summary>
        protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            dgDistReorderReport.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["DistReorderPgIndex"] = dgDistReorderReport.CurrentPageIndex;
            Session["DistReorderPgCount"] = dgDistReorderReport.PageCount;
            // OldDataSet is the row count of the page now shown, so Pages is page count times that
            // count. For example, 5 pages of 20 rows give 100, but 5 pages viewed on a last page
            // of 7 rows give 35.
            Session["OldDataSet"] = dgDistReorderReport.Items.Count;
            PageCount = Convert.ToInt32(Session["DistReorderPgCount"]);
            Olds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Olds;
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :dgLeftNav_Command ", ""); ;

        }
        protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgDistReorderReport.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["DistReorderPgIndex"] = dgDistReorderReport.CurrentPageIndex;
            Session["DistReorderPgCount"] = dgDistReorderReport.PageCount;
            Session["OldDataSet"] = dgDistReorderReport.Items.Count;
            PageCount = Convert.ToInt32(Session["DistReorderPgCount"]);
            Olds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Olds;
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :dgCenterNav_Command ", ""); ;
        }
        protected void dgRightNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgDistReorderReport.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["DistReorderPgIndex"] = dgDistReorderReport.CurrentPageIndex;
            Session["DistReorderPgCount"] = dgDistReorderReport.PageCount;
            Session["OldDataSet"] = dgDistReorderReport.Items.Count;
            PageCount = Convert.ToInt32(Session["DistReorderPgCount"]);
            Olds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Olds;
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :dgRightNav_Command ", ""); ;
        }
        /// <summary>
        /// Rebinds the grid from the cached Session DataSet instead of running the procedure again.
        /// If Generate has not run in this session, the source is null and the grid binds empty.
        /// </summary>
        private void BindGrid()
        {
            dgDistReorderReport.DataSource = (DataSet)Session["dsDistReorderReport"];
            dgDistReorderReport.DataBind();
        }

    }
}
