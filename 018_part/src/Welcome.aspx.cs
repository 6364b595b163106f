/*
 * Drives the landing page shown after login. Page_Load checks the session and writes two per-user
 * XML files under treeimgs: first the favourites tree through createNewXml, then the role access
 * list through createRightsXML, with both sharing the xmlWriter field. It then binds a distributor
 * ticker, and on the first load it records an audit entry and caches the row count and company
 * name in session. The value in TextBox2 picks the path: a favourite report id shows a
 * preprocessed HTML file, streams one of three Excel downloads or prepares the period controls,
 * while no id builds the dashboard view. Report data reaches the button handlers of later requests
 * through Session["IndentReport"] and Session["FilePath"], and the conn field, opened in
 * createNewXml, is closed in OnUnload.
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
using System.Data.Odbc;
using CLASSLIB;
using System.IO;
using System.Xml;
using System.Text;
using System.Net;
using System.Data.SqlClient;
using CLImport;
using System.IO.Compression;

public partial class Welcome : System.Web.UI.Page
{
    #region Variables
    GenClass objGen = new GenClass();
    DataSet ds = new DataSet();
    AreaTree areaObj = new AreaTree();
    GenClass cmGen = new GenClass();
    OdbcCommand parentcmd = new OdbcCommand();
    OdbcCommand parentcmd1 = new OdbcCommand();
    SqlCommand scmd = new SqlCommand();
    OdbcCommand objCmd = new OdbcCommand();
    OdbcCommand fetchCmd = new OdbcCommand();
    DataSet oDS = new DataSet();
    Export exp = new Export();
    /// <summary>
    /// Static, so the field is shared by every instance of the page; it only holds the stream
    /// returned by File.Create long enough to close it.
    /// </summary>
    static FileStream writer;
    int Oldds;
    int PageCount;
    /// <summary>
    /// Reassigned by Page_Load and createRightsXML, so each XML file must be finished and closed
    /// before the next assignment.
    /// </summary>
    XmlTextWriter xmlWriter;
    OdbcDataReader rdrTree;
    /// <summary>
    /// Opened inside createNewXml, replaced by a fresh connection on first load, used by most later
    /// queries and closed in OnUnload.
    /// </summary>
    OdbcConnection conn;
    OdbcCommand cmd;
    /// <summary>
    /// Copied from TextBox2 on every request; Page_Load's dashboard loop may overwrite it before
    /// btnGenFavourite_Click reads it.
    /// </summary>
    string ReportId = "";
    string SerialNo = "";
    string Remarks = "";
    string str2, UserId;
    /// <summary>
    /// Captured from lblTitle before the label is cleared, and used by btnExport_Click to build
    /// download file names and headings.
    /// </summary>
    string CompanyName, strTitle;
    string strConn;
    int selectOption;
    string strLoginId;
    #endregion

    #region PageLoad event
    /// <summary>
    /// We deal with this event while loading page like Session Variables and it 
    /// loads all the Client Side Controls.
    /// </summary>

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Hidden by default on every request; only the preprocessed-file and dashboard-file
        // branches below turn the Excel button back on.
        btnExportToExcel.Visible = false;
        txtNDays.Visible = false;
        
        // AppSettings is a case-insensitive NameValueCollection, so this key and the
        // "ConnectionString" key used elsewhere read the same entry.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        // Must be set before createNewXml runs, which writes it as the text and id of the top tree
        // item; later reused to hold the unknown-party count.
        str2 = "Favorites Report";
        string SQLCMD = "";
        this.cmbFormat.Visible = false;
        this.btnExport.Visible = false;
        strTitle = lblTitle.Text;
        lblTitle.Text = "";
        if (cmbOption.SelectedIndex == 5|| cmbOption.SelectedIndex == 8 )
        {
            txtNDays.Visible = true;
        }
        // Without a UserId every later query has no user, so the session is dropped and the
        // browser is sent to the login page.
        if (Session["UserId"] == null)
        {
            Session.Abandon();
            Response.Redirect("DynamicLogin.html");
        }

        ReportId = TextBox2.Text;
        UserId = (String)Session["UserId"];
        // The relative path is per user; for UserId "42" it becomes "treeimgs\42Favorites.XML",
        // mapped under the application root below.
        TextBox1.Text = "treeimgs\\" + UserId + "Favorites.XML";
        if (!System.IO.File.Exists(HttpContext.Current.Server.MapPath(TextBox1.Text)))
        {
            writer = System.IO.File.Create(HttpContext.Current.Server.MapPath(TextBox1.Text));
            writer.Close();
        }

        // A null encoding makes XmlTextWriter write UTF-8 and leave the encoding attribute out of
        // the XML declaration.
        xmlWriter = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox1.Text), null);
        // Besides writing the tree, createNewXml opens conn, which the ticker query below needs,
        // so this call has to come first.
        createNewXml(UserId);
        strLoginId = (String)Session["LoginId"];
        // createRightsXML points xmlWriter at a second file, which works only because createNewXml
        // has already closed the favourites writer.
        createRightsXML();


        //Load the Marquee.
        OdbcDataAdapter da = new OdbcDataAdapter("SELECT (ALIAS + '-' + AREA + ' ' + convert(varchar(20), LASTINVOICEDATE, 103 ) + ',   ') AS DistStatus FROM VW_DISTRIBUTORMASTER where id in (select distributormaster.id from usermaster,distributormaster where distributormaster.userid=usermaster.id and usermaster.areaid in (select areaid from usermaster where id in (select usercode from fngetuserchildren(?)))) ORDER BY BRANCH,AREA,ID", conn);
        // ODBC binds the ? markers by position, so the parameter name is ignored and the order of
        // AddWithValue calls is what counts.
        da.SelectCommand.Parameters.AddWithValue("@UserId", UserId);
        // Each row is one string such as "ALIAS-AREA dd/mm/yyyy,   " (SQL Server style 103) for
        // distributors in the areas of the user's child users; it is bound on postbacks too.
        da.Fill(ds);
        rptRSS.DataSource = ds;
        rptRSS.DataBind();

        if (!IsPostBack)
        {
            // On first load the connection from createNewXml is closed and replaced by a new open
            // one, which the branches below share.
            conn.Close();
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();


            // Counts customer links whose customer is the name stored under NEWPARTY and whose
            // distributor id plus code, e.g. 'D1' + 'C7' = 'D1C7', appears among sales keys built
            // the same way.
            cmd = new OdbcCommand("SELECT count(*) FROM VIEW_CUSTOMERLINK  where  customerId = (select name from settings where id='NEWPARTY') and  DistributorId+Code in (select DistributorId+CustomerCode from sales)", conn);
            str2 = cmd.ExecuteScalar().ToString();
            if (int.Parse(str2) > 0)
            {
                this.lblLinkedParties.Text = "Unknown Party Exist";
            }
            else
            {
                this.lblLinkedParties.Text = "";
            }

            string ipaddress;
            ipaddress = "";
            string sessionId;
            sessionId = Session.SessionID;
            string loginDate = System.DateTime.Now.ToString();
            System.Net.IPHostEntry objhostentry;

            String strHostName = "";
            strHostName = System.Net.Dns.GetHostName();
            objhostentry = System.Net.Dns.GetHostByName(strHostName);
            foreach (System.Net.IPAddress objipaddress in objhostentry.AddressList)
            {
                ipaddress = objipaddress.ToString();
            }
            ipaddress = Request.UserHostAddress;
            // The login time comes from the database server's getdate(), formatted with style 120
            // as yyyy-mm-dd hh:mi:ss.
            string strSQL = "Insert into AuditTrail" + "(SessionId,UserId,LoginDateTime,IPAddress)" + "values" + "(?,?," + "convert(varchar,getdate(),120)" + ",?)";
            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(strSQL, conn);
            cmd.Parameters.AddWithValue("@SessionId", sessionId);
            cmd.Parameters.AddWithValue("@UserId", Session["UserId"]);
            cmd.Parameters.AddWithValue("@IPAddress", ipaddress);
            cmd.ExecuteNonQuery();

            //adding applion in auditlog file 
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], sessionId, Session["UserId"].ToString(), "Viewed Application", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            #region  For Load DropDown
            try
            {
                Session["ErrorLocation"] = "Welcome ASPX.CS, Page_Load Event";
                Session["ErrorPosition"] = "Before Execute ROWCOUNT";
                DataSet sDataset = new DataSet();
                cmbFormat.SelectedIndex = 1;              
               
                // The first column of the first row becomes Session["RowCount"]; an empty result
                // throws IndexOutOfRangeException, which the OdbcException handler does not catch.
                SQLCMD = "Select Name FROM SETTINGS where Id='ROWCOUNT'";
                sDataset = objGen.ROWCOUNT(ConfigurationSettings.AppSettings["ConnectionString"], SQLCMD);
                Session["RowCount"] = sDataset.Tables[0].Rows[0].ItemArray.GetValue(0).ToString();
                Session["ErrorPosition"] = "After Execute ROWCOUNT";
                lblUserName.Text = (String)Session["UserName"];
                Session["ErrorPosition"] = "Before OdbcConnection";
                OdbcConnection sqlConn = new OdbcConnection(strConn);
                sqlConn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                OdbcCommand sqlCmd = new OdbcCommand();
                sqlCmd.Connection = sqlConn;

                sqlCmd.CommandText = "SELECT Name, Id FROM SETTINGS WHERE (Id = 'COMPANYNAME')";
                OdbcDataReader DRTitle = sqlCmd.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader";
                // If the Name column is NULL, CompanyName keeps its prior value (null on a fresh
                // page) and that is what goes into Session["CompName"].
                if (DRTitle.Read())
                {
                    if (DRTitle["Name"] != System.DBNull.Value)
                    {
                        CompanyName = DRTitle["Name"].ToString();
                    }
                    Session["CompName"] = CompanyName;
                }
                DRTitle.Close();
                sqlConn.Close();
                Session["ErrorPosition"] = "After Read Data";               
            }

            catch (OdbcException ex)
            {
                exp.WriteToLog("Welcome ASPX.CS, Page_Load Event", ex.ToString());
            }
            int Count = Convert.ToInt32(Session["RowCount"]);
            #endregion
        }
		
        #region FavoriteReport.html

        // A report id must be non-empty and at most 15 characters; an empty or longer value falls
        // to the dashboard branch. btnGenFavourite_Click applies the same test.
        if (ReportId != "" && ReportId.Length <= 15)
        {
            thumbNail.Visible = false;
            WebClient Client = new WebClient();
            cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);

            string str = cmd.ExecuteScalar().ToString();

            // The setting is used as a prefix, so REPORTPATH "D:\Rep\" with report 12 and user 4
            // gives "D:\Rep\12_4_PREPROCESSED.html".
            str = str + @"" + ReportId + "_" + UserId + "_PREPROCESSED.html";

            // Stored so btnExportToExcel_Click can later send this same file as an Excel download.
            Session["FilePath"] = str;

            // Only whether a row exists matters: a flagged favourite for this user shows the
            // stored file instead of offering generation.
            OdbcCommand pcmd = new OdbcCommand("SELECT FAVOURITEID FROM FAVOURITEREPORTUSERS WHERE FAVOURITEID = ? AND USERID =? AND ISPREPROCESSED = 1", conn);
            pcmd.Parameters.AddWithValue("@FavouriteId", ReportId);
            pcmd.Parameters.AddWithValue("@UserId", UserId);
            OdbcDataReader p7 = pcmd.ExecuteReader();

            bool hasP7 = p7.Read();
            p7.Close();
            if (hasP7)
            {
                /// set export excel available
                btnExportToExcel.Visible = true;
                //end set export excel

                cmbOption.Visible = false;
                btnGenFavourite.Visible = false;
                Panel1.Visible = false;
               
                Label1.Text = "";
                lblTitle.Text = "";

                if (File.Exists(str))
                {
                    // WebClient reads the local path, the bytes are decoded as UTF-8, and Label1
                    // renders the text as HTML without encoding it.
                    Byte[] pagecontent = Client.DownloadData(str);


                    UTF8Encoding utf = new UTF8Encoding();

                    Label1.Text = utf.GetString(pagecontent);
                }
                else
                {
                    Label1.Text = "The Requested File Not Generated"; 
                }
            }
            else
            {
                // ExecuteScalar returns null when no FAVOURITEREPORT row matches, and the ToString
                // call then throws NullReferenceException.
                cmd = new OdbcCommand("SELECT CONTROLID FROM FAVOURITEREPORT WHERE ID = ?", conn);
                cmd.Parameters.AddWithValue("@Id", ReportId);
                string CId = cmd.ExecuteScalar().ToString();

                // The control id is compared as text with three decimals. Three ids stream a ready
                // Excel file; 503 and all others set up the period controls.
                if (CId == "506.000")
                {
                    cmbOption.Visible = false;
                    Panel1.Visible = false;
                    lblToDate.Visible = false;
                    lblToDt.Visible = false;
                    linkToDate.Visible = false;
                    btnGenFavourite.Visible = false;

                    try
                    {
                        DataSet LDS;
                        LDS = new DataSet();
                        OdbcDataAdapter LACmd = new OdbcDataAdapter("EXEC prDistributorStatus ?", conn);
                        LACmd.SelectCommand.Parameters.AddWithValue("@UserId", UserId);
                        // A timeout of 0 makes the command wait with no limit for the stored
                        // procedure.
                        LACmd.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prDistributorStatus";
                        LACmd.Fill(LDS);
                        // Kept in session so a later btnExport_Click can export the same DataSet
                        // in another format.
                        Session["IndentReport"] = LDS;
                        string ReportString = "";
                        Response.Clear();
                        Response.AddHeader("content-disposition", "attachment;filename=" + "Distributor Status.xls");
                        Response.Charset = "";
                        Response.ContentType = "application/ms-excel";
                        ReportString = exp.Export_Master_Excel("", "Distributor Status","", "", "", LDS, true, false);
                        Response.Write(ReportString);
                        // Response.End stops the page by throwing ThreadAbortException, which is
                        // not an OdbcException, so the catch below does not intercept it.
                        Response.End();
                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("Welcome.aspx.cs :Page_Load()", ex.ToString());
                    }

                }
                else if (CId == "510.000")
                {
                    cmbOption.Visible = false;
                    Panel1.Visible = false;
                    lblToDate.Visible = false;
                    lblToDt.Visible = false;
                    linkToDate.Visible = false;
                    btnGenFavourite.Visible = false;

                    try
                    {
                        DataSet LDS;
                        LDS = new DataSet();
                        // Counts the distinct customers assigned to the user's child users; the
                        // number is appended to the sheet title, e.g. "... Total Universe 120".
                        OdbcCommand popcmd = new OdbcCommand("select count(distinct(customerid)) from customerdivisionsalesman where userid in(select usercode from fnGetUserChildren(?))", conn);
                        popcmd.Parameters.AddWithValue("@UserId", UserId);
                        string Universe = popcmd.ExecuteScalar().ToString();

                        OdbcDataAdapter LACmd = new OdbcDataAdapter("EXEC prBrandWiseAvailability ?,?", conn);
                        LACmd.SelectCommand.Parameters.AddWithValue("@UserId", UserId);
                        // Session["SelDevision"] must already be set; if it is missing, ToString
                        // throws before the procedure runs.
                        LACmd.SelectCommand.Parameters.AddWithValue("@Division", Session["SelDevision"].ToString());
                        LACmd.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prBrandWiseAvailability";
                        LACmd.Fill(LDS);
                        Session["IndentReport"] = LDS;
                        string ReportString = "";
                        Response.Clear();
                        Response.AddHeader("content-disposition", "attachment;filename=" + "Brand Wise Availability.xls");
                        Response.Charset = "";
                        Response.ContentType = "application/ms-excel";
                        ReportString = exp.Export_Master_Excel("", "Brand Wise Availability For " + (String)Session["UserName"] + " Total Universe " + Universe, "", "", "", LDS, true, false);
                        Response.Write(ReportString);
                        Response.End();
                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("Welcome.aspx.cs :Page_Load()", ex.ToString());
                    }

                }
                else if (CId == "508.000")
                {
                    cmbOption.Visible = false;
                    Panel1.Visible = false;
                    lblToDate.Visible = false;
                    lblToDt.Visible = false;
                    linkToDate.Visible = false;
                    btnGenFavourite.Visible = false;

                    try
                    {
                        DataSet LDS;
                        LDS = new DataSet();
                        // row_number numbers the rows into the SL column in the order class,
                        // display order, licence type, and the join to areatree adds the area per
                        // customer.
                        OdbcDataAdapter LACmd = new OdbcDataAdapter("SELECT SL=row_number() over (order by CUSTOMERCLASS,DISPLAYORDER,LICENCETYPE), NAME, AREA, LICENCETYPE, LICENCENO, CUSTOMERCLASS, ID AS CUSTID FROM vw_customermaster,areatree WHERE ID IN (SELECT CUSTOMERID FROM CUSTOMERDIVISIONSALESMAN WHERE USERID IN (SELECT USERCODE FROM FNGETUSERCHILDREN(?))) and vw_customermaster.areaid=areatree.areaid", conn);
                        LACmd.SelectCommand.Parameters.AddWithValue("@UserId", UserId);
                        LACmd.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After Query Executed";
                        LACmd.Fill(LDS);
                        Session["IndentReport"] = LDS;
                        string ReportString = "";
                        Response.Clear();
                        Response.AddHeader("content-disposition", "attachment;filename=" + "TSE Universe Report.xls");
                        Response.Charset = "";
                        Response.ContentType = "application/ms-excel";
                        ReportString = exp.Export_Master_Excel("", "TSE Universe Report", "", "", "", LDS, true, true);

                        Response.Write(ReportString);
                        Response.End();

                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("Welcome.aspx.cs :Page_Load()", ex.ToString());
                    }

                }
                else
                {
                    // Control 503 shows the panel but neither the option drop-down nor the to-date
                    // controls.
                    if (CId == "503.000")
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

                        // Index 5 shows the panel; index 8 also shows it along with both date
                        // links, overriding the hide just above.
                        if (cmbOption.SelectedIndex == 5)
                        {
                            Panel1.Visible = true;
                        }
                        else
                        {
                            Panel1.Visible = false;
                        }

                        if (cmbOption.SelectedIndex == 8)
                        {
                            Panel1.Visible = true;
                            linkFromDate.Visible = true;
                            linkToDate.Visible = true;
                        }
                    }

                    // Any favourite that was neither preprocessed nor streamed is produced later
                    // by btnGenFavourite_Click, so its button is shown here.
                    this.btnGenFavourite.Visible = true;
                    Label1.Text = "";
                }
            }
        }
        else
        {
            // A separate connection is used for the dashboard lookups and closed once both readers
            // are done, leaving conn open for the queries after it.
            OdbcConnection dashConn = new OdbcConnection(strConn);
            dashConn.Open();
            OdbcCommand dashCmd = new OdbcCommand();
            String DashboardPath = "";
            string sqlcmd = "select Name from settings where id='DASHBOARDPATH'";
            dashCmd = new OdbcCommand(sqlcmd, dashConn);
            OdbcDataReader dr = dashCmd.ExecuteReader();
            // If several DASHBOARDPATH rows exist, the last one read wins; with none,
            // DashboardPath stays empty.
            while (dr.Read())
            {
                DashboardPath = dr["Name"].ToString();
            }


            cmd.Dispose();
            dr.Dispose();

            // Any favourite of this user with graph type 'Table' switches the page to one prebuilt
            // HTML dashboard instead of thumbnails.
            sqlcmd = "select graphtype from favouritereportusers where graphtype='Table' and userid=?";
            dashCmd = new OdbcCommand(sqlcmd, dashConn);
            dashCmd.Parameters.AddWithValue("@UserId", UserId);
            dr = dashCmd.ExecuteReader();
            bool hasTable = dr.Read();
            dr.Close();
            dashConn.Close();
            if (hasTable)
            {
                WebClient Client = new WebClient();
                cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);

                string strpath = cmd.ExecuteScalar().ToString();

                // For user 4 and REPORTPATH "D:\Rep\" the file is "D:\Rep\4_DASHBOARDHTML.html";
                // when it is missing nothing is shown.
                strpath = strpath + UserId + "_DASHBOARDHTML.html";

                Session["FilePath"] = strpath;


                if (File.Exists(strpath))
                {

                    //set show ready generated file available
                    btnExportToExcel.Visible = true;
                    //end
                    
                    cmbOption.Visible = false;
                    btnGenFavourite.Visible = false;
                    Panel1.Visible = false;

                    this.btnGenFavourite.Visible = false;
                    Label1.Text = "";
                    thumbNail.Visible = false;
                    lblTitle.Text = "";
                    Byte[] pagecontent = Client.DownloadData(strpath);
                    UTF8Encoding utf = new UTF8Encoding();
                    Label1.Text = utf.GetString(pagecontent);
                    // Returning here skips the thumbnail branch; the prebuilt file is the whole
                    // dashboard content.
                    return;
                }

            }
            else
            {
                // The join is not limited to this user; for every joined row whose isdashboard
                // text is not "False" the thumbnail table is rebuilt from the start, so the last
                // build is shown.
                cmd = new OdbcCommand("select isdashboard from favouritereportusers,dashboard where favouritereportusers.favouriteid=dashboard.remark", conn);
                OdbcDataReader dr2 = cmd.ExecuteReader();
                while (dr2.Read())
                {
                    string a = dr2["isdashboard"].ToString();
                    if (dr2["isdashboard"].ToString() != "False")
                    {
                        string rr = "<TABLE>";
                        rr += "<TR>";
                        DataSet dashds = new DataSet();
                        String[] jpgfiles = System.IO.Directory.GetFiles(DashboardPath, UserId + "*.gif"); ;
                        // Only this user's dashboard rows with SERIALNO 1 become thumbnails, taken
                        // in report id order.
                        da = new OdbcDataAdapter("SELECT REPORTID, SERIALNO, REMARK FROM DASHBOARD WHERE USERID =? AND SERIALNO=1 ORDER BY USERID,REPORTID,SERIALNO ", strConn);
                        da.SelectCommand.Parameters.AddWithValue("@UserId", this.UserId);
                        da.Fill(dashds);
                        da.Dispose();
                        DataTable dtable = dashds.Tables[0];
                        int rowno = 0;

                        foreach (DataRow row in dtable.Rows)
                        {


                            // These assignments overwrite the ReportId field read from TextBox2,
                            // so after this loop the field holds the last dashboard report id.
                            ReportId = row[0].ToString();
                            SerialNo = row[1].ToString();
                            Remarks = row[2].ToString();
                            string photoFileName = DashboardPath + UserId + "-" + ReportId + ".gif";
                            if (File.Exists(photoFileName))
                            {
                                // rowno counts only images that exist, and breaks come before the
                                // third and fifth, so seven images lay out as 2, 2 and then 3
                                // cells.
                                if (rowno == 2 || rowno == 4)
                                {
                                    rr += "</TR><TR>";
                                }
                                // Each cell holds the remark as a link that calls the client
                                // function CallChartFunction with the report id, above a 350 by
                                // 210 thumbnail that opens the full GIF.
                                rr += "<TD><a href='javascript:CallChartFunction(" + ReportId + ");' >" + Remarks + "</a></br><a class='thumbnail' href='" + DashboardPath + UserId + "-" + ReportId + ".gif' rel ='lightbox'><IMG src='" + DashboardPath + UserId + "-" + ReportId + ".gif' height='210px' width='350px' border='0' style='Z-INDEX: 101;'></a></TD>";
                                rowno++;
                            }
                        }
                        rr += "</TR></TABLE>";
                        thumbNail.InnerHtml = rr;
                    }

                }
                dr2.Close();
            }
        }
        #endregion

    }
    #endregion

    #region CreateRightsXML
    /// <summary>
    /// Writes the user's control access list to a per-login XML file; it must run after strLoginId
    /// is set in Page_Load.
    /// </summary>
    public void createRightsXML()
    {
        TextBox3.Text = "treeImgs\\" + strLoginId + "RoleAccess.XML";
        if (!System.IO.File.Exists(HttpContext.Current.Server.MapPath(TextBox3.Text)))
        {
            writer = System.IO.File.Create(HttpContext.Current.Server.MapPath(TextBox3.Text));
            writer.Close();
        }

        xmlWriter = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox3.Text), null);
      
       OdbcDataReader dr;
        string strQuery = "";
        string sqlConn = "";
        sqlConn = ConfigurationSettings.AppSettings["ConnectionString"];

        // The login id is embedded in the SQL text with single quotes doubled and null turned into
        // empty; MenuIds ending in ".00", such as "5.00", are left out while "5.01" stays.
        strQuery = "SELECT CONTROLMASTER.Name, CONTROLMASTER.Id, CONTROLMASTER.MenuId FROM CONTROLACCESSRIGHTS INNER JOIN  CONTROLMASTER ON CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id WHERE (CONTROLACCESSRIGHTS.UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') AND (CONTROLMASTER.MenuId NOT LIKE '%.00')  and isnull(selected,0)!=1 order by CONTROLMASTER.MenuId";
        dr = cmGen.SearchRecord(sqlConn, strQuery);
        
        //Start create Xml for RoleAccess  
        xmlWriter.WriteStartDocument();
        xmlWriter.WriteWhitespace("\n");
        xmlWriter.WriteStartElement("root");
        xmlWriter.WriteAttributeString("id", "0");
        xmlWriter.WriteWhitespace("\n");

        // Each right becomes a roleaccess element with a single name child, in MenuId order, under
        // a root element with id 0.
        while (dr.Read())
        {
            string name = dr["Name"].ToString();
            string id = dr["Id"].ToString();
            xmlWriter.WriteStartElement("roleaccess");
            xmlWriter.WriteWhitespace("\n");
            xmlWriter.WriteWhitespace("\t");

            xmlWriter.WriteStartElement("name");
            xmlWriter.WriteString(name);
            xmlWriter.WriteFullEndElement();

            xmlWriter.WriteWhitespace("\n");
            xmlWriter.WriteFullEndElement();
            xmlWriter.WriteWhitespace("\n");
        }

        xmlWriter.WriteFullEndElement();
        xmlWriter.WriteWhitespace("\n");

        xmlWriter.WriteEndDocument();
        xmlWriter.Close();
        dr.Close();
        //End create Xml for RoleAccess
    }
    #endregion

    #region createXml
    /// <summary>
    /// Writes a tree whose single top item, labelled with str2 and open, holds one child item per
    /// favourite of the user, in display order, leaving out dashboard favourites.
    /// </summary>
    public void createNewXml(string UserId)
    {
        string SQLCMD = "";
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
            xmlWriter.WriteAttributeString("text", str2);
            xmlWriter.WriteAttributeString("id", str2);
            xmlWriter.WriteAttributeString("open", "1");
            xmlWriter.WriteWhitespace("\n");

            string Title = "";
            string Id = "";

            SQLCMD = "SELECT FavouriteReport.ReportTitle,FavouriteReport.Id " 
            + "FROM FAVOURITEREPORT, FavouriteReportUsers WHERE FAVOURITEREPORT.Id = FavouriteReportUsers.FavouriteId "
            + "and FavouriteReportUsers.UserId = ? and FavouriteReportUsers.isdashboard <> 1 order by displayorder";

            Session["ErrorPosition"] = "Before OdbcConnection";
            // This connection stays open after the method returns; Page_Load keeps using it for
            // the ticker and, on postbacks, for the favourite queries.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cmd = new OdbcCommand(SQLCMD, conn);
            cmd.Parameters.AddWithValue("@UserId", UserId);
            rdrTree = cmd.ExecuteReader();
            Session["readerFavourite"] = rdrTree;
            Session["ErrorPosition"] = "After ExecuteNonQuery";
            while (rdrTree.Read())
            {
                Title = rdrTree["ReportTitle"].ToString();
                Id = rdrTree["Id"].ToString();
                xmlWriter.WriteStartElement("item");
                xmlWriter.WriteAttributeString("text", Title);
                xmlWriter.WriteAttributeString("id", Id);
                // The favourite whose id equals TextBox2 gets select="1", so the tree marks the
                // report that is currently open.
                if (TextBox2.Text != "" && Id == TextBox2.Text)
                {
                    xmlWriter.WriteAttributeString("select", "1");
                }

                xmlWriter.WriteWhitespace("\t");
                xmlWriter.WriteFullEndElement();
                xmlWriter.WriteWhitespace("\n");
            }

            rdrTree.Close();
            Session["ErrorPosition"] = "After Writing Xml File";
            // The first call closes the top item and the second closes the tree element before the
            // document is ended and the file closed.
            xmlWriter.WriteFullEndElement();
            xmlWriter.WriteWhitespace("\n");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();

            Session["ErrorPosition"] = "After Writing Xml Close";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Welcome ASPX.CS, createNewXml Function", ex.ToString());
        }

    }
    #endregion

    /// <summary>
    /// Closes the shared connection at the end of the page lifecycle, whichever branch opened or
    /// reused it.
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

    #region ProcessData()

    /// <summary>
    /// Writes a div and a script straight into the response and flushes it, so the browser shows an
    /// animated wait message before the rest of the page arrives.
    /// </summary>
    public static void PrintProgressBar()
    {

        StringBuilder str = new StringBuilder();
        str.Append("<div id='updiv' style='Font-weight:bold;font-size:11pt;Left:320px;COLOR:black;font-family:verdana;Position:absolute;Top:140px;Text-Align:center;'>");
        str.Append("&nbsp;<script> var up_div=document.getElementById('updiv');up_div.innerText='';</script>");

        str.Append("<script language=javascript>");
        // dts rises by one on each 100 ms tick and returns to 1 when it reaches dtmax, so the
        // message is followed by 1 to 9 marker characters in a loop.
        str.Append("var dts=0; var dtmax=10;");
        str.Append("function ShowWait(){var output;output='Please wait while uploading!';dts++;if(dts>=dtmax)dts=1;");
        str.Append("for(var x=0;x < dts; x++){output+='\u007F';}up_div.innerText=output;up_div.style.color='red';}");
        str.Append("function StartShowWait(){up_div.style.visibility='visible';ShowWait();window.setInterval('ShowWait()',100);}");
        str.Append("StartShowWait();</script>");
        HttpContext.Current.Response.Write(str.ToString());
        HttpContext.Current.Response.Flush();

    }

    /// <summary>
    /// Depends on the up_div variable created by PrintProgressBar's script earlier in the same
    /// response; it hides the message and sends the browser back one page.
    /// </summary>
    public static void ClearProgressBar()
    {

        StringBuilder str = new StringBuilder();

        str.Append("<script language='javascript'>");
        str.Append("up_div.style.visibility='hidden';");
        str.Append("history.go(-1)");
        str.Append("</script>");
        HttpContext.Current.Response.Write(str);

    }

    #endregion ProcessData()

    #region BindGrid
    private void BindGrid()
    {
    }
    #endregion BindGrid

    #region show dropdown after click on button
    /// <summary>
    /// this event handler for select dropdown based on selection it will call the data
    /// based on the user passing to it.
    /// </summary>
    protected void btnExport_Click(Object sender, EventArgs e)
    {
        string ReportString = "";
        DataTable LdsTable;
        // Session["IndentReport"] holds a DataTable or a DataSet depending on the request that
        // stored it, so a table is wrapped in a DataSet first.
        LdsTable = Session["IndentReport"] as DataTable;
        DataSet LDataSet = LdsTable != null ? objGen.DataTableToDataSet(LdsTable) : (DataSet)Session["IndentReport"];
        // Drop-down index 0 sends HTML, 1 saves an Excel file on the server and opens it, 2 sends
        // CSV and 3 sends text.
        if (cmbFormat.SelectedIndex == 0)
        {
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strTitle + ".html");
            Response.Charset = "";
            Response.ContentType = "application/html";
            ReportString = exp.Export_Master_Excel((String)Session["CompName"], strTitle, "", "", "", LDataSet, true, true);

            Response.Write(ReportString);
            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 1)
        {
            string excelpath = string.Empty;
            string filepath = string.Empty;
            string extn = string.Empty;

            extn = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The name joins user name, title and a timestamp in yyyyMMMddhhmmss format
            // (abbreviated month name, 12-hour clock), plus the lowercased extension from session.
            excelpath = (String)Session["UserName"] + "_" + strTitle + "_" + Convert.ToString(System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + extn;

            string datasourceData = String.Empty;
            datasourceData = exp.Export_Master_Excel((String)Session["CompName"], strTitle, "", "", "", LDataSet, true, true);
            Session["ErrorPosition"] = "After calling btnExport_Click()";

            filepath = Server.MapPath(excelpath);
            // The file is written under the server path, and the startup script below opens the
            // same relative name in a new window.
            exp.AddExcelObject(filepath, datasourceData,extn);

            string str = "<script language=JavaScript>window.open('" + excelpath + "', '" + strTitle + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The key "clientScript" is registered once per page, so only the first pop-up script
            // of a request is emitted.
            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                this.ClientScript.RegisterStartupScript(GetType(), "clientScript", str);

        }
        else if (cmbFormat.SelectedIndex == 2)
        {
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strTitle + ".csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.csv";
            // The CSV export receives only the first table of the DataSet; other tables are left
            // out.
            ReportString = exp.Export_to_CSV((String)Session["CompName"], strTitle, "", "", "", LDataSet.Tables[0], true, true);

            Response.Write(ReportString);
            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 3)
        {
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strTitle + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            ReportString = exp.Export_To_Text((String)Session["CompName"], strTitle, "", "", "", LDataSet, true, true);

            Response.Write(ReportString);
            Response.End();
        }
    }
    #endregion show dropdown after click on button

    #region Generate Method/Favourites
    /// <summary>
    /// this event handler generate a report based on favourites.
    /// </summary>
    protected void btnGenFavourite_Click(Object sender, System.EventArgs e)
    {
        // Uses the ReportId that Page_Load set from TextBox2 earlier in this request; a valid id
        // generates the report, anything else shows the dashboard image.
        if (ReportId != "" && ReportId.Length <= 15)
        {
            imgDashBoard.Visible = false;
            cmbFormat.Visible = false;
            btnExport.Visible = false;
            Label1.Text = "";
            selectOption = cmbOption.SelectedIndex;
            CLImport.TestMailImport TckrProjectSnap = new CLImport.TestMailImport();
            Session["ErrorPosition"] = "Before ProcessData Call";
            TckrProjectSnap.isDivision = Session["SelDevision"].ToString();
            // Passes the chosen period index, the N-days text and the from/to labels that
            // txtNDays_TextChanged fills, so the period controls must be set before the click.
            TckrProjectSnap.processData("Dataset", UserId, ReportId, selectOption, txtNDays.Text, lblFromDt.Text, lblToDt.Text);
            Session["ErrorPosition"] = "After ProcessData Call";
            DataSet ds = new DataSet();
            // DataGrid2 is used when present; otherwise DataGrid1 is stored as a DataTable, which
            // btnExport_Click later converts back.
            if (TckrProjectSnap.DataGrid2 != null)
            {
                ds = TckrProjectSnap.DataGrid2;
                Session["IndentReport"] = ds;
            }
            else
            {
                DataTable dt;
                dt = TckrProjectSnap.DataGrid1;
                Session["IndentReport"] = dt;
                 ds = objGen.DataTableToDataSet(dt);
            }
            
           
            lblTitle.Text = TckrProjectSnap.rptTitle;
            string ReportString = "";


            if (ds != null)
            {
                Response.Clear();
                // The download name comes from the report title, so a title "Sales" produces
                // "Sales.xls".
                Response.AddHeader("content-disposition", "attachment;filename=" + lblTitle.Text + ".xls");
                Response.Charset = "";
                Response.ContentType = "application/ms-excel";
                ReportString = exp.Export_Master_Excel((String)Session["CompName"], lblTitle.Text, "", "", "", ds, true, true);

                Response.Write(ReportString);
                Response.End();
            }
        }
        else
        {
            cmbFormat.Visible = false;
            btnExport.Visible = false;
            // A relative path such as "DASHBOARD\DASHBOARD_4.Gif" is checked on disk and then used
            // directly as the image URL.
            string photoFileName = "DASHBOARD\\" + "DASHBOARD_" + UserId + ".Gif";
            if (File.Exists(HttpContext.Current.Server.MapPath(photoFileName)))
            {
                imgDashBoard.Visible = true;
                imgDashBoard.ImageUrl = photoFileName;
            }
        }
    }

    /// <summary>
    /// this event handler clear values associated with the deselected Period.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, System.EventArgs e)
    {

        // Index 5 clears both dates and the days box and hides the date links; index 8 clears the
        // same fields but leaves the links alone.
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
        else if (cmbOption.SelectedIndex == 9)
        {
            Panel1.Visible = true;
            txtNDays.Text = "";
        }
    }

    /// <summary>
    /// this event handler fillinng date based on Number of Days Selected.
    /// </summary>
    protected void txtNDays_TextChanged(object sender, System.EventArgs e)
    {
        
        // Only indexes 5 and 8 react to the days box, and only index 5 turns a valid number into
        // dates.
        if (cmbOption.SelectedIndex == 5 || cmbOption.SelectedIndex == 8)
        {
            

            Report LReport = new Report();
            DateTime CurrentDateFrom = DateTime.Today;


            bool n = IsNumeric(txtNDays.Text);
            if (n == true)
            {

                if (cmbOption.SelectedIndex == 5)
                {



                    // With N = 30 the from date is thirty days before today and the to date is
                    // today; a negative N such as -5 moves the from date into the future.
                    TimeSpan ts = new TimeSpan(int.Parse(txtNDays.Text), 00, 00, 00);

                    DateTime LFromDate = CurrentDateFrom.Subtract(ts);
                    this.lblFromDt.Text = LFromDate.ToString("dd-MMM-yyyy");
                    this.lblToDt.Text = CurrentDateFrom.ToString("dd-MMM-yyyy");


                }

            }
            else
            {
                // The message is set only for non-numeric input and is not cleared here when a
                // later entry is valid.
                lblDateMessage.Text = "Enter Days In Number.";
            }

        }
    }

    protected void btnExportToExcel_Click(Object sender, EventArgs e)
    {
        Byte[] pagecontent;
        // The path was stored by Page_Load for a preprocessed favourite or the prebuilt dashboard;
        // a null or missing path means nothing is sent.
        string path = (String)Session["FilePath"];
        string str = "";
        if (File.Exists(path))
        {
            WebClient Client = new WebClient();
            pagecontent = Client.DownloadData(path);


            UTF8Encoding utf = new UTF8Encoding();

            str = utf.GetString(pagecontent);

            Response.Clear();
            // The HTML content is sent as an Excel attachment named Report.xls whatever report it
            // came from.
            Response.AddHeader("content-disposition", "attachment;filename=Report.xls");
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";

            Response.Write(str);
            Response.End();
        }
    }


    /// <summary>
    /// Accepts whatever int.TryParse accepts: " 12 " and "-3" pass, while "12.5", "" and values
    /// beyond the Int32 range fail.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        int LResult;
        bool n;
        n = int.TryParse(NDays, out LResult);
        return n;
    }
    #endregion generate favourites
}
