/*
 * Serves the page shown after login: it checks the session user, rewrites two per-user XML files
 * (the favourites tree and the role-access list), binds a distributor status list, and then shows
 * either a chosen favourite report or the user's dashboard. TextBox2 carries the selected
 * favourite id, and Page_Load uses it to choose between a preprocessed HTML report, an immediate
 * spreadsheet download for three specific control ids, or the option panel whose button runs the
 * report through TestMailImport. The connection opened in createNewXml is reused by Page_Load and
 * closed in OnUnload. Report data and file paths are kept in session under IndentReport and
 * FilePath so that later button clicks can export them.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Xml;
using prjGridNavigator;
using System.Net;
using System.Net.Mail;
using System.Data.SqlClient;
using System.Web.Profile;
using System.Web.SessionState;
using CLImport;
using System.IO;
using System.Text;

public partial class Welcome : System.Web.UI.Page, IRequiresSessionState
{
    #region :Controls
    protected System.Web.UI.WebControls.Label lblUserName;
    protected System.Web.UI.WebControls.Repeater rptRSS;
    protected System.Web.UI.WebControls.Label lblLinkedParties;
    protected System.Web.UI.WebControls.TextBox TextBox1;
    protected System.Web.UI.WebControls.TextBox TextBox2;
    protected System.Web.UI.WebControls.TextBox TextBox3;
    protected System.Web.UI.WebControls.Label lblTitle;
    protected System.Web.UI.WebControls.DropDownList cmbFormat;
    protected System.Web.UI.WebControls.Button btnExport;
    protected System.Web.UI.WebControls.DropDownList cmbOption;
    protected System.Web.UI.WebControls.Button btnGenFavourite;
    protected System.Web.UI.WebControls.TextBox txtNDays;
    protected System.Web.UI.WebControls.Button btnExportToExcel;
    protected System.Web.UI.WebControls.Label lblFromDate;
    protected System.Web.UI.WebControls.TextBox lblFromDt;
    protected System.Web.UI.WebControls.HyperLink linkFromDate;
    protected System.Web.UI.WebControls.Label lblToDate;
    protected System.Web.UI.WebControls.TextBox lblToDt;
    protected System.Web.UI.WebControls.HyperLink linkToDate;
    protected System.Web.UI.WebControls.Label lblDateMessage;
    protected System.Web.UI.WebControls.Panel Panel1;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Image imgDashBoard;
    protected System.Web.UI.WebControls.DataGrid dgReportGrid;
    protected System.Web.UI.HtmlControls.HtmlGenericControl thumbNail;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    #endregion
    #region :Object declaration
    /// <summary>
    /// Page-level state lives for one request only, because ASP.NET builds a new Welcome instance
    /// per request; values that must survive a postback go through Session or control state.
    /// </summary>
    int Oldds;
    int PageCount;    
    /// <summary>
    /// Static, so a single field is shared by every request in the application; it is used only to
    /// create an empty file and close it at once.
    /// </summary>
    static System.IO.FileStream writer;
    GenClass objGen = new GenClass();
    DataSet ds = new DataSet();
    /// <summary>
    /// Reassigned by Page_Load before createNewXml and again inside createRightsXML, so each XML
    /// method must finish with the writer before the next one replaces it.
    /// </summary>
    XmlTextWriter xmlWriter;
    OdbcDataReader rdrTree;
    /// <summary>
    /// Opened inside createNewXml and used by the rest of Page_Load on both first loads and
    /// postbacks; OnUnload closes it.
    /// </summary>
    OdbcConnection conn;
    OdbcCommand cmd;
    /// <summary>
    /// Holds the tree's root caption while createNewXml runs; Page_Load later reuses it for the
    /// unknown-party count, so that query must stay after createNewXml.
    /// </summary>
    string str2;
    AreaTree areaObj = new AreaTree();
    string UserId;
    string CompanyName;
    string strTitle;
    string strConn;
    int selectOption;
    GenClass cmGen = new GenClass();
    OdbcCommand parentcmd = new OdbcCommand();
    OdbcCommand parentcmd1 = new OdbcCommand();
    SqlCommand scmd = new SqlCommand();
    OdbcCommand objCmd = new OdbcCommand();
    OdbcCommand fetchCmd = new OdbcCommand();
    DataSet oDS = new DataSet();
    string strLoginId;
    Export exp = new Export();
    /// <summary>
    /// Starts as TextBox2's value, but the dashboard thumbnail loop can overwrite it with the last
    /// dashboard row's report id, which btnGenFavourite_Click then sees.
    /// </summary>
    string ReportId = "";
    string SerialNo = "";
    string Remarks = "";
    #endregion

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return Context.Profile as DefaultProfile; }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get { return Context.ApplicationInstance as ASP.global_asax; }
    }

    /// <summary>
    /// Runs before any button or change handler, so the control visibility it sets is the baseline
    /// those handlers adjust.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        // The export controls start hidden on every request; only the branches below that produce
        // exportable content turn them back on.
        btnExportToExcel.Visible = false;
        txtNDays.Visible = false;
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        str2 = "Favorites Report";
        String sql = "";
        cmbFormat.Visible = false;
        btnExport.Visible = false;
        // lblTitle still holds the title posted back from the previous response; keeping it in
        // strTitle before clearing the label lets btnExport_Click name its file after the report
        // the user was looking at.
        strTitle = lblTitle.Text;
        lblTitle.Text = "";

        // txtNDays was hidden a few lines above, so it is shown again whenever option index 5 or 8
        // is still selected on a postback.
        if (cmbOption.SelectedIndex == 5 || cmbOption.SelectedIndex == 8)
        {
            txtNDays.Visible = true;
        }


        // Without a user id in session nothing below can run; Response.Redirect with only a URL
        // ends the response, so execution stops here.
        if (Session["UserId"] == null)
        {
            Session.Abandon();
            Response.Redirect("DynamicLogin.html");
        }
        ReportId = TextBox2.Text;
        UserId = (String)Session["UserId"];
        // Each user gets their own favourites file, for example "treeimgs\7Favorites.XML" for user
        // id 7, resolved under the application root by MapPath.
        TextBox1.Text = "treeimgs\\" + UserId + "Favorites.XML";
        // Creates an empty file when none exists and releases the handle at once, so the
        // XmlTextWriter below can open the path.
        if (System.IO.File.Exists(HttpContext.Current.Server.MapPath(TextBox1.Text)) == false)
        {
            //create the file.
            writer = System.IO.File.Create(HttpContext.Current.Server.MapPath(TextBox1.Text));

            writer.Close();
        }
        // A null encoding makes XmlTextWriter write UTF-8; the writer truncates any previous
        // contents.
        xmlWriter = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox1.Text), null);
        #region :CreateXML
        // Must run before any other use of conn, because it is the step that opens the shared
        // connection.
        createNewXml(UserId);
        #endregion
        #region :CreateXML
        strLoginId = (String)Session["LoginId"];
        // Reuses the xmlWriter field for a second file, so it has to come after createNewXml has
        // closed its writer.
        createRightsXML();
        #endregion

        #region :RSS
        // Builds one status string per distributor, such as alias, area and last invoice date in
        // dd/mm/yyyy (SQL Server style 103), restricted to distributors whose users sit in the
        // areas of the logged-in user's children as returned by fngetuserchildren.
        OdbcDataAdapter da = new OdbcDataAdapter("SELECT (ALIAS + '-' + AREA + ' ' + convert(varchar(20), LASTINVOICEDATE, 103 ) + ',   ') AS DistStatus FROM VW_DISTRIBUTORMASTER where id in (select distributormaster.id from usermaster,distributormaster where distributormaster.userid=usermaster.id and usermaster.areaid in (select areaid from usermaster where id in (select usercode from fngetuserchildren(?)))) ORDER BY BRANCH,AREA,ID", conn);
        // ODBC binds "?" placeholders by position, not by the parameter name, so the order of
        // AddWithValue calls must match the order of the markers in the SQL.
        da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
        da.Fill(ds);
        rptRSS.DataSource = ds;
        rptRSS.DataBind();
        #endregion
        if (!IsPostBack)
        {
            // On first load the shared connection is replaced with a fresh one; on postbacks the
            // connection left open by createNewXml is used as it is.
            conn.Close();
            conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            // Counts customer links whose customer equals the NEWPARTY setting and whose
            // distributor-and-code pair occurs in sales; any count above zero shows the warning.
            cmd = new OdbcCommand("SELECT count(*) FROM VIEW_CUSTOMERLINK  where  customerId = (select name from settings where id='NEWPARTY') and  DistributorId+Code in (select DistributorId+CustomerCode from sales)", conn);
            str2 = cmd.ExecuteScalar().ToString();
            if (int.Parse(str2) > 0)
            {
                lblLinkedParties.Text = "Unknown Party Exist";
            }
            else
            {
                lblLinkedParties.Text = "";
            }


        // Save login IP address
        #region Audit Tiral Implimentation Start
        string ip = "";
        String SessionId = Session.SessionID;
        System.DateTime dt = System.DateTime.Now;
        String strHostName;
        strHostName = System.Net.Dns.GetHostName();

        IPHostEntry hostEntry = System.Net.Dns.GetHostByName(strHostName);

        foreach (IPAddress ipaddress in hostEntry.AddressList)
        {
            ip = ipaddress.ToString();
        }
        // The audit row stores the client's address as reported by the request.
        ip = Request.UserHostAddress;
            // The login time is taken from the database clock and formatted with style 120
            // (yyyy-mm-dd hh:mi:ss), not from the web server.
            String strAuditTrailQuery = "Insert into AuditTrail(SessionId,UserId,LoginDateTime,IPAddress)" +
                                        "values(?,?,convert(varchar,getdate(),120),?)";
            // ErrorPosition and ErrorLocation are breadcrumbs kept in session so an error page or
            // log can show how far the request got.
            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(strAuditTrailQuery, conn);
            cmd.Parameters.AddWithValue("@SessionId", SessionId ?? "");
            cmd.Parameters.AddWithValue("@UserId", (String)Session["UserId"] ?? "");
            cmd.Parameters.AddWithValue("@IPAddress", ip);
            cmd.ExecuteNonQuery();
            #endregion Audit Tiral Implimentation End

            // This is to save the login session information
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], SessionId, (String)Session["UserId"], "Viewed Application", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            try
            {
                Session["ErrorLocation"] = "Welcome ASPX.CS, Page_Load Event";
                Session["ErrorPosition"] = "Before Execute ROWCOUNT";
                DataSet odt = new DataSet();
                cmbFormat.SelectedIndex = 1;
                sql = "Select Name FROM SETTINGS where Id='ROWCOUNT'";
                odt = objGen.ROWCOUNT(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], sql);
                // Takes the first column of the first row; an empty result raises an exception
                // that the OdbcException handler below does not catch.
                Session["RowCount"] = odt.Tables[0].Rows[0].ItemArray.GetValue(0).ToString();
                Session["ErrorPosition"] = "After Execute ROWCOUNT";
                lblUserName.Text = (String)Session["UserName"];
                Session["ErrorPosition"] = "Before OdbcConnection";
                OdbcConnection dConn = new OdbcConnection(strConn);
                dConn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";

                OdbcCommand cmdCompanyName = new OdbcCommand();
                cmdCompanyName.Connection = dConn;
                cmdCompanyName.CommandText = "SELECT Name, Id FROM SETTINGS WHERE (Id = 'COMPANYNAME')";
                OdbcDataReader dr = cmdCompanyName.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader";

                // Only the first matching row is read; when its Name is null, CompanyName keeps
                // its previous value, which on a fresh page is null, and that value is still
                // copied to session.
                if (dr.Read())
                {
                    if (dr["Name"] != System.DBNull.Value)
                    {
                        CompanyName = dr["Name"].ToString();
                    }
                    Session["CompName"] = CompanyName;
                }
                dr.Close();
                dConn.Close();
                Session["ErrorPosition"] = "After Read Data";
            }
            catch (OdbcException oE)
            {
                exp.WriteToLog("Welcome ASPX.CS, Page_Load Event", oE.ToString());
            }
            int rc = Convert.ToInt32(Session["RowCount"]);
        }

        {
            // This block runs on every request, postbacks included. ReportId becomes part of a
            // file name, so it is accepted only when it is non-empty, at most 15 characters and
            // free of characters that are invalid in file names; anything else falls through to
            // the dashboard branch.
            if ((ReportId != "") && (ReportId.Length <= 15) && (ReportId.IndexOfAny(Path.GetInvalidFileNameChars()) < 0))
            {
                thumbNail.Visible = false;

                WebClient rp = new WebClient();
                cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
                String rpPath = cmd.ExecuteScalar().ToString();
                // For example, REPORTPATH plus report 12 and user 7 gives
                // "<REPORTPATH>12_7_PREPROCESSED.html"; the path is saved so
                // btnExportToExcel_Click can send the same file.
                String strFullPath = rpPath + ReportId + "_" + UserId + "_PREPROCESSED.html";
                Session["FilePath"] = strFullPath;
                OdbcCommand cmdProcess = new OdbcCommand("SELECT FAVOURITEID FROM FAVOURITEREPORTUSERS WHERE FAVOURITEID = ? AND USERID = ? AND ISPREPROCESSED = 1", conn);
                cmdProcess.Parameters.AddWithValue("@FavouriteId", ReportId);
                cmdProcess.Parameters.AddWithValue("@UserId", UserId ?? "");
                OdbcDataReader dr;
                dr = cmdProcess.ExecuteReader();
                // A single matching row is enough to treat the report as preprocessed for this
                // user.
                bool isPreprocessed = dr.Read();
                dr.Close();
                if (isPreprocessed)
                {
                    btnExportToExcel.Visible = true;
                    cmbOption.Visible = false;
                    btnGenFavourite.Visible = false;
                    Panel1.Visible = false;
                    Label1.Text = "";
                    lblTitle.Text = "";

                    if (System.IO.File.Exists(strFullPath))
                    {
                        // WebClient accepts a local file path here, and the bytes are decoded as
                        // UTF-8 and placed into Label1 as markup.
                        Byte[] pageData = rp.DownloadData(strFullPath);
                        UTF8Encoding utf8 = new UTF8Encoding();
                        Label1.Text = utf8.GetString(pageData);                       
                        // Returning skips the rest of Page_Load, but click handlers for this
                        // postback still run afterwards.
                        return;
                    }
                    else
                    {
                        Label1.Text = "The Requested File Not Generated";
                    }
                }
                else
                {
                    //if process is zero
                    cmd = new OdbcCommand("SELECT CONTROLID FROM FAVOURITEREPORT WHERE ID = ?", conn);
                    cmd.Parameters.AddWithValue("@Id", ReportId);
                    // The control id is compared as text, so a match depends on the exact string
                    // the scalar returns, including the decimal places.
                    String strControlId = cmd.ExecuteScalar().ToString();
                    if (strControlId == "506.000")
                    {
                        cmbOption.Visible = false;
                        Panel1.Visible = false;
                        lblToDate.Visible = false;
                        lblToDt.Visible = false;
                        linkToDate.Visible = false;
                        btnGenFavourite.Visible = false;
                        try
                        {
                            ds = new DataSet();
                            OdbcDataAdapter daStatus = new OdbcDataAdapter("EXEC prDistributorStatus ?", conn);
                            daStatus.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                            // A timeout of zero lets the stored procedure run with no time limit.
                            daStatus.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After EXEC prDistributorStatus";
                            daStatus.Fill(ds);
                            // Stored in session so a later export click can reuse the same result.
                            Session["IndentReport"] = ds;

                            String XLData = "";

                            Response.Clear();
                            Response.AddHeader("content-disposition", "attachment;filename=Distributor Status.xls");
                            Response.Charset = "";
                            Response.ContentType = "application/ms-excel";

                            XLData = exp.Export_Master_Excel("", "Distributor Status", "", "", "", ds, true, false);
                            Response.Write(XLData);
                            // Response.End stops the page by throwing ThreadAbortException, which
                            // the OdbcException handler does not catch, so the download is the
                            // whole response.
                            Response.End();
                        }
                        catch (OdbcException oE)
                        {
                            exp.WriteToLog("Welcome.aspx.cs :Page_Load()", oE.ToString());
                        }
                    }
                    else if (strControlId == "510.000")
                    {
                        cmbOption.Visible = false;
                        Panel1.Visible = false;
                        lblToDate.Visible = false;
                        lblToDt.Visible = false;
                        linkToDate.Visible = false;
                        btnGenFavourite.Visible = false;
                        try
                        {
                            ds = new DataSet();
                            // The number of distinct customers assigned to the user's children is
                            // placed in the report heading as the total universe.
                            cmd = new OdbcCommand("select count(distinct(customerid)) from customerdivisionsalesman where userid in(select usercode from fnGetUserChildren(?))", conn);
                            cmd.Parameters.AddWithValue("@UserId", UserId ?? "");
                            String strRetailers = cmd.ExecuteScalar().ToString();
                            OdbcDataAdapter daBrand = new OdbcDataAdapter("EXEC prBrandWiseAvailability ?,?", conn);
                            daBrand.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                            // Throws NullReferenceException when no division has been stored in
                            // session under SelDevision.
                            daBrand.SelectCommand.Parameters.AddWithValue("@Division", Session["SelDevision"].ToString());
                            daBrand.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After EXEC prBrandWiseAvailability";
                            daBrand.Fill(ds);
                            Session["IndentReport"] = ds;
                            String XLData = "";
                            Response.Clear();
                            Response.AddHeader("content-disposition", "attachment;filename=Brand Wise Availability.xls");
                            Response.Charset = "";
                            Response.ContentType = "application/ms-excel";
                            XLData = exp.Export_Master_Excel("", "Brand Wise Availability For " + Session["UserName"] + " Total Universe " + strRetailers, "", "", "", ds, true, false);
                            Response.Write(XLData);
                            Response.End();
                        }
                        catch (OdbcException oE)
                        {
                            exp.WriteToLog("Welcome.aspx.cs :Page_Load()", oE.ToString());
                        }
                    }
                    else if (strControlId == "508.000")
                    {
                        cmbOption.Visible = false;
                        Panel1.Visible = false;
                        lblToDate.Visible = false;
                        lblToDt.Visible = false;
                        linkToDate.Visible = false;
                        btnGenFavourite.Visible = false;
                        try
                        {
                            ds = new DataSet();
                            // row_number gives a running serial number in the same order as
                            // customer class, display order and licence type, and the join to
                            // areatree limits the rows to customers whose area is in that table.
                            OdbcDataAdapter daUniverse = new OdbcDataAdapter("SELECT SL=row_number() over (order by CUSTOMERCLASS,DISPLAYORDER,LICENCETYPE), NAME, AREA, LICENCETYPE, LICENCENO, CUSTOMERCLASS, ID AS CUSTID " +
                                                                                                    "FROM vw_customermaster,areatree " +
                                                                                                    "WHERE ID IN (SELECT CUSTOMERID FROM CUSTOMERDIVISIONSALESMAN WHERE USERID IN (SELECT USERCODE FROM FNGETUSERCHILDREN(?))) and vw_customermaster.areaid=areatree.areaid", conn);
                            daUniverse.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                            daUniverse.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After Query Executed";
                            daUniverse.Fill(ds);
                            Session["IndentReport"] = ds;

                            String XLData = "";
                            Response.Clear();
                            Response.AddHeader("content-disposition", "attachment;filename=TSE Universe Report.xls");
                            Response.Charset = "";
                            Response.ContentType = "application/ms-excel";

                            XLData = exp.Export_Master_Excel("", "TSE Universe Report", "", "", "", ds, true, true);
                            Response.Write(XLData);
                            Response.End();
                        }
                        catch (OdbcException oE)
                        {
                            exp.WriteToLog("Welcome.aspx.cs :Page_Load()", oE.ToString());
                        }
                    }
                    else
                    {
                        
                        // This control id shows the date panel without the To-date fields and
                        // without the option list; all other ids show the option list, with the
                        // panel only for option index 5 or 8.
                        if (strControlId == "503.000")
                        {
                            cmbOption.Visible = false;
                            Panel1.Visible = true;
                            lblToDate.Visible = false;
                            lblToDt.Visible = false;
                            linkToDate.Visible = false;
                        }
                        else
                        {
                            cmbOption.Visible = true;
                            lblToDt.Visible = true;
                            lblToDate.Visible = true;
                            if (cmbOption.SelectedIndex == 5)
                            {
                                Panel1.Visible = true;
                            }
                            else
                            {
                                Panel1.Visible = false;
                            }
                            // Index 8 also shows both calendar links, while index 5 hides them in
                            // cmbOption_SelectedIndexChanged because its dates are computed from
                            // txtNDays.
                            if (cmbOption.SelectedIndex == 8)
                            {
                                Panel1.Visible = true;
                                linkFromDate.Visible = true;
                                linkToDate.Visible = true;
                            }

                        }
                        // The generate button appears only in this branch and in no other branch
                        // of the report path, so the user has to pick an option before
                        // btnGenFavourite_Click runs the report.
                        btnGenFavourite.Visible = true;
                        Label1.Text = "";
                    }
                }


            }
            else
            {
                // The dashboard branch opens a separate connection for its settings and graph-type
                // lookups and closes it once hasTable is known.
                OdbcConnection conn1 = new OdbcConnection(strConn);
                conn1.Open();
                OdbcCommand myc = new OdbcCommand();
                cmbFormat.Visible = false;
                btnExport.Visible = false;

                string strDashpath = "";

                #region: Obtain DashBoardPath from Database Settings

                string sqlstmt = "select Name from settings where id='DASHBOARDPATH'";
                myc = new OdbcCommand(sqlstmt, conn1);
                OdbcDataReader myr = myc.ExecuteReader();
                // Only the last row's Name is kept when more than one DASHBOARDPATH row exists.
                while (myr.Read())
                {
                    strDashpath = myr["Name"].ToString();
                }

                cmd.Dispose();
                myr.Dispose();
                #endregion

                #region:Select to check if Table to be displayed or Chart

                sqlstmt = "select graphtype from favouritereportusers where graphtype='Table' and userid=?";
                myc = new OdbcCommand(sqlstmt, conn1);
                myc.Parameters.AddWithValue("@UserId", UserId ?? "");
                myr = myc.ExecuteReader();
                // Any favourite row for this user with graph type 'Table' switches the page to the
                // saved dashboard HTML instead of chart thumbnails.
                bool hasTable = myr.Read();
                myr.Close();
                conn1.Close();
                if (hasTable)
                {
                    //open Dashboard HTML
                    WebClient rp = new WebClient();
                    cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
                    String rpPath = cmd.ExecuteScalar().ToString();
                    // The dashboard file is named from the user id alone, for example
                    // "<REPORTPATH>7_DASHBOARDHTML.html" for user 7.
                    rpPath = rpPath + UserId + "_DASHBOARDHTML.html";
                    Session["FilePath"] = rpPath;
                    // When the file is missing, neither the HTML nor the thumbnails are shown,
                    // because the thumbnail code runs only when hasTable is false.
                    if (System.IO.File.Exists(rpPath))
                    {
                        btnExportToExcel.Visible = true;
                        cmbOption.Visible = false;
                        btnGenFavourite.Visible = false;
                        Panel1.Visible = false;
                        btnGenFavourite.Visible = false;
                        Label1.Text = "";
                        thumbNail.Visible = false;
                        lblTitle.Text = "";
                        Byte[] pageData = rp.DownloadData(rpPath);
                        UTF8Encoding utf8 = new UTF8Encoding();
                        Label1.Text = utf8.GetString(pageData);
                        return;
                    }
                }
                else
                {
                    cmd = new OdbcCommand("select isdashboard from favouritereportusers,dashboard where favouritereportusers.favouriteid=dashboard.remark and favouritereportusers.userid=?", conn);
                    cmd.Parameters.AddWithValue("@UserId", UserId ?? "");
                    OdbcDataReader chkDashboard = cmd.ExecuteReader();
                    while (chkDashboard.Read())
                    {
                        String strIsDash = chkDashboard["isdashboard"].ToString();
                        // The value is compared with the text "False", so any other text,
                        // including an empty string from a null column, counts as a dashboard.
                        if (strIsDash != "False")
                        {

                            #region :To display images with Link
                            // The table built here does not depend on the current chkDashboard
                            // row, so each qualifying row rebuilds the same markup and the last
                            // one is what thumbNail keeps.
                            String strHTML = "<TABLE>";

                            strHTML += "<TR>";
                            DataSet dsDash = new DataSet();
                            string[] strFileId = System.IO.Directory.GetFiles(strDashpath, UserId + "*" + ".gif");
                            // Passing a connection string instead of conn makes the adapter open
                            // and close its own connection for this fill.
                            da = new OdbcDataAdapter("SELECT REPORTID, SERIALNO, REMARK FROM DASHBOARD WHERE USERID =? AND SERIALNO=1 ORDER BY USERID,REPORTID,SERIALNO ", strConn);
                            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                            da.Fill(dsDash);
                            da.Dispose();
                            DataTable drLink = dsDash.Tables[0];
                            int n = 0;
                            foreach (DataRow chkDr in drLink.Rows)
                            {
                                // Assigning the page field rather than a local variable leaves the
                                // last row's report id in ReportId after the loop.
                                ReportId = chkDr[0].ToString();
                                SerialNo = chkDr[1].ToString();
                                Remarks = chkDr[2].ToString();
                                string strImagefile = strDashpath + UserId + "-" + ReportId + ".gif";
                                // Rows with no image file are skipped and do not advance n, so the
                                // layout counts only thumbnails that are actually shown.
                                if (System.IO.File.Exists(strImagefile))
                                {
                                    // A new row is started before the third and fifth thumbnails,
                                    // giving rows of 2, 2 and then all the rest; for example, 7
                                    // images are laid out as 2, 2 and 3.
                                    if (n == 2 || n == 4)
                                    {
                                        strHTML += "</TR><TR>";
                                    }
                                    // The report id is placed unquoted inside the script call, so
                                    // the client side receives it as a JavaScript literal; the
                                    // remark is HTML-encoded before it is shown as link text.
                                    strHTML += "<TD><a href='javascript:CallChartFunction(" + ReportId + ");' >" + HttpUtility.HtmlEncode(Remarks) + "</a></br><a class='thumbnail' href='" + strDashpath + UserId + "-" + ReportId + ".gif' rel ='lightbox'><IMG src='" + strDashpath + UserId + "-" + ReportId + ".gif' height='210px' width='350px' border='0' style='Z-INDEX: 101;'></a></TD>";
                                    n = n + 1;
                                }
                            }
                            strHTML += "</TR></TABLE>";
                            thumbNail.InnerHtml = strHTML;
                            #endregion
                        }
                    }
                    chkDashboard.Close();
                }
                #endregion
            }
        }
    }
    #region :CreateXML
    /// <summary>
    /// Writes the per-login role-access file: a root element with id 0 holding one roleaccess
    /// element per permitted control, each with only the control name.
    /// </summary>
    public void createRightsXML()
    {
        // The file is keyed by login id, not by user id, for example "treeimgs\abcRoleAccess.XML".
        TextBox3.Text = "treeimgs\\" + strLoginId + "RoleAccess.XML";
        if (System.IO.File.Exists(HttpContext.Current.Server.MapPath(TextBox3.Text)) == false)
        {
            //create the file.
            writer = System.IO.File.Create(HttpContext.Current.Server.MapPath(TextBox3.Text));

            writer.Close();
        }
        xmlWriter = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox3.Text), null);
        OdbcDataReader myData;

        string strMySQL;

        // This local strConn hides the field of the same name, so the field keeps the value
        // Page_Load gave it.
        string strConn = "";
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // Single quotes in the login id are doubled so that the value stays inside the SQL string
        // literal. Menu ids ending in ".00" and rows with selected = 1 are left out, and the rows
        // are ordered by menu id.
        strMySQL = "SELECT CONTROLMASTER.Name, CONTROLMASTER.Id, CONTROLMASTER.MenuId " +
                        "FROM CONTROLACCESSRIGHTS INNER JOIN  CONTROLMASTER " +
                        "ON CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id " +
                        "WHERE (CONTROLACCESSRIGHTS.UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') AND (CONTROLMASTER.MenuId NOT LIKE '%.00')  and isnull(selected,0)!=1 order by CONTROLMASTER.MenuId";

        // Closing the reader at the end is left to this method, after the writer has been closed.
        myData = cmGen.SearchRecord(strConn, strMySQL);
        xmlWriter.WriteStartDocument();
        xmlWriter.WriteWhitespace("\n");
        xmlWriter.WriteStartElement("root");
        xmlWriter.WriteAttributeString("id", "0");
        xmlWriter.WriteWhitespace("\n");

        while (myData.Read())
        {
            string title = myData["Name"].ToString();
            string id = myData["Id"].ToString();

            xmlWriter.WriteStartElement("roleaccess");
            xmlWriter.WriteWhitespace("\n");

            xmlWriter.WriteWhitespace("\t");
            xmlWriter.WriteStartElement("name");
            xmlWriter.WriteString(title);
            xmlWriter.WriteFullEndElement();
            xmlWriter.WriteWhitespace("\n");

            xmlWriter.WriteFullEndElement();
            xmlWriter.WriteWhitespace("\n");
        }
        xmlWriter.WriteFullEndElement();
        xmlWriter.WriteWhitespace("\n");
        xmlWriter.WriteEndDocument();

        xmlWriter.Close();
        myData.Close();
    }
    /// <summary>
    /// Writes the favourites tree: a tree root with id 0, one open item captioned by str2, and
    /// inside it one item per favourite report of the user that is not a dashboard entry, in
    /// display order. The item whose id equals TextBox2's text gets select="1" so the tree can show
    /// the current report as selected. It also opens the shared conn used by the rest of the page.
    /// Only OdbcException is caught and logged; any other error reaches the caller, and an error
    /// part-way leaves the XML file unfinished.
    /// </summary>
    public void createNewXml(String UserId)
    {
        string query = "";
        try
        {
            Session["ErrorLocation"] = "Welcome ASPX.CS, createNewXml Function";
            Session["ErrorPosition"] = "Before WriteStartDocument";
            xmlWriter.WriteStartDocument();
            Session["ErrorPosition"] = "After WriteStartDocument";
            xmlWriter.WriteWhitespace("\n");

            xmlWriter.WriteStartElement("tree");
            xmlWriter.WriteAttributeString("id", "0");
            xmlWriter.WriteWhitespace("\n");
            xmlWriter.WriteStartElement("item");
            // str2 is used for both the caption and the id of the top item, so Page_Load must set
            // it before calling this method.
            xmlWriter.WriteAttributeString("text", str2);
            xmlWriter.WriteAttributeString("id", str2);
            xmlWriter.WriteAttributeString("open", "1");

            xmlWriter.WriteWhitespace("\n");

            string cId = "";
            string title = "";
            query = "SELECT FavouriteReport.ReportTitle,FavouriteReport.Id FROM FAVOURITEREPORT, FavouriteReportUsers WHERE FAVOURITEREPORT.Id = FavouriteReportUsers.FavouriteId and FavouriteReportUsers.UserId = ? and FavouriteReportUsers.isdashboard <> 1 order by displayorder";
            Session["ErrorPosition"] = "Before OdbcConnection";

            conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@UserId", UserId ?? "");

            rdrTree = cmd.ExecuteReader();
            // A reference to the reader is also kept in session under readerFavourite; the reader
            // is closed a few lines below.
            Session["readerFavourite"] = rdrTree;

            Session["ErrorPosition"] = "After ExecuteNonQuery";
            while (rdrTree.Read())
            {
                title = rdrTree["ReportTitle"].ToString();
                cId = rdrTree["Id"].ToString();


                xmlWriter.WriteStartElement("item");
                xmlWriter.WriteAttributeString("text", title);
                xmlWriter.WriteAttributeString("id", cId);
                // An empty TextBox2 selects nothing, even when a report id is empty.
                if ((TextBox2.Text != "") && cId == TextBox2.Text)
                {
                    xmlWriter.WriteAttributeString("select", "1");
                }
                xmlWriter.WriteWhitespace("\t");
                xmlWriter.WriteFullEndElement();

                xmlWriter.WriteWhitespace("\n");
            }
            rdrTree.Close();
            Session["ErrorPosition"] = "After Writing Xml File";
            // Closes the top item first, then the tree root, matching the order in which they were
            // opened.
            xmlWriter.WriteFullEndElement();
            xmlWriter.WriteWhitespace("\n");

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();

            xmlWriter.Close();
            Session["ErrorPosition"] = "After Writing Xml Close";
        }
        catch (OdbcException oE)
        {
            exp.WriteToLog("Welcome ASPX.CS, createNewXml Function", oE.ToString());
        }
    }
    #endregion
    /// <summary>
    /// Closes the shared connection at the end of every request that opened it; the null check
    /// covers requests that stopped before createNewXml ran.
    /// </summary>
    override protected void OnUnload(EventArgs e)
    {
        if (conn != null)
            conn.Close();
        base.OnUnload(e);
    }
    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// Writes a status div and a looping script straight into the response and flushes it, so the
    /// browser shows the message while the server is still working. ShowWait adds one marker
    /// character per 100 ms tick, growing from 1 to 9 characters, and then starts again at 1
    /// because dts resets when it reaches dtmax.
    /// </summary>
    public static void PrintProgressBar() //displays progressbar
    {
        StringBuilder ProgressBarScript = new StringBuilder();
        //define the div to create
        ProgressBarScript.Append("<div id='updiv' style='Font-weight:bold;font-size:11pt;Left:320px;COLOR:black;font-family:verdana;Position:absolute;Top:140px;Text-Align:center;'>");
        ProgressBarScript.Append("&nbsp;<script> var up_div=document.getElementById('updiv');up_div.innerText='';</script>");

        //build the progress bar by adding characters in specific intervals
        ProgressBarScript.Append("<script language=javascript>");
        ProgressBarScript.Append("var dts=0; var dtmax=10;");
        ProgressBarScript.Append("function ShowWait(){var output;output='Please wait while uploading!';dts++;if(dts>=dtmax)dts=1;");
        ProgressBarScript.Append("for(var x=0;x < dts; x++){output+='\u007F';}up_div.innerText=output;up_div.style.color='red';}");
        ProgressBarScript.Append("function StartShowWait(){up_div.style.visibility='visible';ShowWait();window.setInterval('ShowWait()',100);}");
        ProgressBarScript.Append("StartShowWait();</script>");
        HttpContext.Current.Response.Write(ProgressBarScript.ToString());
        HttpContext.Current.Response.Flush();
    }

    /// <summary>
    /// Relies on the up_div variable defined by the script from PrintProgressBar; it hides the div
    /// and sends the browser back one page in its history.
    /// </summary>
    public static void ClearProgressBar() //to clear the progress bar 
    {
        StringBuilder ProgressBarScript = new StringBuilder();
        ProgressBarScript.Append("<script language='javascript'>");
        ProgressBarScript.Append("up_div.style.visibility='hidden';");
        ProgressBarScript.Append("history.go(-1)");
        ProgressBarScript.Append("</script>");
        HttpContext.Current.Response.Write(ProgressBarScript);
    }

    private void BindGrid()
    {

    }
    /// <summary>
    /// Exports the data left in session by the last report run; IndentReport can hold a DataTable
    /// from btnGenFavourite_Click or a DataSet from the other paths, so a table is wrapped into a
    /// DataSet first.
    /// </summary>
    protected void btnExport_Click(object sender, System.EventArgs e)
    {
        String strData = "";
        DataTable dSource = Session["IndentReport"] as DataTable;

        DataSet dSet = dSource != null ? objGen.DataTableToDataSet(dSource) : (DataSet)Session["IndentReport"];

        // The index selects the output format: 0 gives an HTML download, 1 writes a file on the
        // server and opens it in a new window, 2 gives CSV of the first table only, and 3 gives
        // plain text.
        if (cmbFormat.SelectedIndex == 0)
        {
            Response.Clear();

            Response.AddHeader("content-disposition", "attachment;filename=" + strTitle + ".html");
            Response.Charset = "";
            Response.ContentType = "application/html";

            strData = exp.Export_Master_Excel("" + (String)Session["CompName"] + "", strTitle, "", "", "", dSet, true, true);

            Response.Write(strData);
            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 1)
        {
            string sExcelFile = string.Empty;
            string sFileName = string.Empty;
            string strExcelFileExtension = string.Empty;
            strExcelFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name joins the user name, the report title, a timestamp and the extension
            // stored in session, for example "<user>_<title>_<timestamp>.xls"; the extension is
            // lower-cased first.
            sExcelFile = (String)Session["UserName"] + "_" + strTitle + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "."+ strExcelFileExtension;
            

            strData = exp.Export_Master_Excel("" + (String)Session["CompName"] + "", strTitle, "", "", "", dSet, true, true);
            Session["ErrorPosition"] = "After calling btnExport_Click()";
            sFileName = Server.MapPath(sExcelFile);
            // The file is written under the application root through MapPath, so the relative name
            // passed to window.open below resolves to the same file.
            exp.AddExcelObject(sFileName, strData, strExcelFileExtension);
            string Script1 = "<script language=JavaScript>window.open('" + sExcelFile + "', '" + strTitle + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" lets the open-window script be registered only once per
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script1);
            }
        }
        else if (cmbFormat.SelectedIndex == 2)
        {
            Response.Clear();

            Response.AddHeader("content-disposition", "attachment;filename=" + strTitle + ".csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.csv";

            strData = exp.Export_to_CSV("" + (String)Session["CompName"] + "", strTitle, "", "", "", dSet.Tables[0], true, true);
            Response.Write(strData);
            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 3)
        {
            Response.Clear();

            Response.AddHeader("content-disposition", "attachment;filename=" + strTitle + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";

            strData = exp.Export_To_Text("" + (String)Session["CompName"] + "", strTitle, "", "", "", dSet, true, true);
            Response.Write(strData);
            Response.End();

        }
    }
    /// <summary>
    /// Runs the selected favourite report through TestMailImport with the chosen option, day count
    /// and date range, and sends the result straight back as a spreadsheet attachment. The ReportId
    /// check has no file-name test here, and ReportId may hold a dashboard report id set by
    /// Page_Load instead of TextBox2's value.
    /// </summary>
    protected void btnGenFavourite_Click(object sender, System.EventArgs e)
    {
        if ((ReportId != "") && ReportId.Length <= 15)
        {
            imgDashBoard.Visible = false;
            cmbFormat.Visible = false;
            btnExport.Visible = false;
            Label1.Text = "";
            selectOption = cmbOption.SelectedIndex;
            TestMailImport execProcedure = new TestMailImport();
            Session["ErrorPosition"] = "Before ProcessData Call";
            // Throws NullReferenceException when no division is stored in session under
            // SelDevision.
            execProcedure.isDivision = Session["SelDevision"].ToString();
            execProcedure.processData("Dataset", UserId, ReportId, selectOption, txtNDays.Text, lblFromDt.Text, lblToDt.Text);
            Session["ErrorPosition"] = "After ProcessData Call";
            DataSet Dt_Set1 = new DataSet();
            // DataGrid2 takes priority when it is set; otherwise the single table in DataGrid1 is
            // stored as it is and converted to a DataSet for export.
            if (execProcedure.DataGrid2 != null)
            {
                Dt_Set1 = execProcedure.DataGrid2;

                Session["IndentReport"] = Dt_Set1;

            }
            else
            {
                DataTable Dt_Set = execProcedure.DataGrid1;
                Session["IndentReport"] = Dt_Set;
                Dt_Set1 = objGen.DataTableToDataSet(Dt_Set);
            }
            // The report title from the processing step becomes both the attachment name and the
            // sheet heading.
            lblTitle.Text = execProcedure.rptTitle;
            String strData = "";
            if (Dt_Set1 != null)
            {
                Response.Clear();

                Response.AddHeader("content-disposition", "attachment;filename=" + lblTitle.Text + ".xls");
                Response.Charset = "";
                Response.ContentType = "application/ms-excel";

                strData = exp.Export_Master_Excel("" + (String)Session["CompName"] + "", lblTitle.Text, "", "", "", Dt_Set1, true, true);
                Response.Write(strData);
                Response.End();
            }
        }
        else
        {
            cmbFormat.Visible = false;
            btnExport.Visible = false;

            // Without a usable report id, the only thing shown is the user's dashboard image under
            // the DASHBOARD folder, for example "DASHBOARD\DASHBOARD_7.Gif" for user 7, and only
            // when that file exists.
            String IpFilePath = @"DASHBOARD\DASHBOARD_" + UserId + ".Gif";
            if (System.IO.File.Exists(HttpContext.Current.Server.MapPath(IpFilePath)) == true)
            {
                imgDashBoard.Visible = true;
                imgDashBoard.ImageUrl = IpFilePath;
            }
        }
    }
    /// <summary>
    /// Index 5 shows the day-count box with empty, computed dates and no calendar links; index 8
    /// shows the day-count box and the panel with empty dates; index 9 shows the panel and clears
    /// the day count. Other indexes leave the controls as Page_Load set them.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        if (cmbOption.SelectedIndex == 5)
        {
            Panel1.Visible = true;
            lblFromDt.Text = "";
            lblToDt.Text = "";
            txtNDays.Visible = true;
            txtNDays.Text = "";
            linkFromDate.Visible = false;
            linkToDate.Visible = false;
        }
        if (cmbOption.SelectedIndex == 8)
        {
            txtNDays.Visible = true;
            txtNDays.Text = "";
            lblToDt.Text = "";
            lblFromDt.Text = "";
            Panel1.Visible = true;
        }
        if (cmbOption.SelectedIndex == 9)
        {
            Panel1.Visible = true;
            txtNDays.Text = "";
        }
    }

    /// <summary>
    /// Only option index 5 turns the typed day count into a range, from that many days before today
    /// up to today, both in dd-MMM-yyyy; for example, 7 gives a From date seven days back and today
    /// as the To date. Index 8 accepts the number but fills no dates here.
    /// </summary>
    protected void txtNDays_TextChanged(object sender, System.EventArgs e)
    {
        if ((cmbOption.SelectedIndex == 5) || (cmbOption.SelectedIndex == 8))
        {
            Report ReportObj = new Report();

            DateTime dtDate;
            dtDate = System.DateTime.Today;
            bool IsNo = IsNumeric(txtNDays.Text);
            if (IsNo == true)
            {
                if (cmbOption.SelectedIndex == 5)
                {
                    // A negative count, which int.TryParse accepts, moves the From date after
                    // today, and a very large count makes the TimeSpan or the subtraction throw.
                    TimeSpan dtDayDiff = new TimeSpan(int.Parse(txtNDays.Text), 00, 00, 00);
                    DateTime dtFromDate = dtDate.Subtract(dtDayDiff);
                    lblFromDt.Text = dtFromDate.ToString("dd-MMM-yyyy");
                    lblToDt.Text = dtDate.ToString("dd-MMM-yyyy"); 
                }
            }
            else
            {
                lblDateMessage.Text = "Enter Days In Number.";
            }
        }
    }

    /// <summary>
    /// Sends the file whose path Page_Load saved under FilePath as an .xls attachment; when the
    /// path is missing or the file no longer exists, the page is simply rendered again.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, System.EventArgs e)
    {
        Byte[] pageData;
        String strPageUrl = (String)Session["FilePath"];
        String sPageData = "";
        if (System.IO.File.Exists(strPageUrl))
        {
            WebClient rp = new WebClient();
            pageData = rp.DownloadData(strPageUrl);
            UTF8Encoding utf8 = new UTF8Encoding();
            sPageData = utf8.GetString(pageData);

            Response.Clear();

            Response.AddHeader("content-disposition", "attachment;filename=Report.xls");
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";

            Response.Write(sPageData);
            Response.End();
        }
    }

    /// <summary>
    /// True only for text that int.TryParse accepts, so leading signs are allowed, while decimals,
    /// empty text and values beyond the int range return false.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool check;
        int tempInt;
        check = int.TryParse(NDays, out tempInt);
        return check;
    }
}
