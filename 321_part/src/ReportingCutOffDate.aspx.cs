/*
 * Lets a user configure a reporting cut-off and stores the choices as text rows in a settings
 * table. On the first request, Page_Load reads those rows to set the radio buttons and show or
 * hide the sections that go with them. The CheckedChanged handlers only toggle visibility and, for
 * the per-distributor paths, rebind the distributor grid. btnUpdate_Click writes the choices back
 * as "True"/"False" strings. It may also call AutoImposeRecord, which needs the distributor
 * DataTable that Page_Load or BindGrid put in Session to match the grid row for row.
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
using System.Xml;
using System.Text.RegularExpressions;

public partial class ReportingCutOffDate : System.Web.UI.Page
{
    /// <summary>
    /// Runs the scalar reads, record-existence checks and statement executions against the database
    /// for the whole page.
    /// </summary>
    GenClass cmGen = new GenClass();
    Export exp = new Export();
    String valuesBeforeOperation = "";
    String valuesAfterOperation = "";
    private bool loginStatus;
    private string strQuery = string.Empty;
    string strConn = string.Empty;
    string strSqlConn = string.Empty;
    string strName = string.Empty;
    OdbcCommand cm = null;
    string strLoginId = string.Empty;
    /// <summary>
    /// Built from the ConnectionString setting when the page object is created; BindGrid opens and
    /// closes it around each rebind.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    CustomerClass cmCust = new CustomerClass();
    /// <summary>
    /// Replaced from Session inside AutoImposeRecord, so its initial empty table is not what gets
    /// iterated.
    /// </summary>
    DataTable dtDistributorList = new DataTable();
    public static int masterId = 0;
    bool IsActive;

    bool IsConSale;
    DataTable PPES;
    private void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];

        OdbcConnection conn = new OdbcConnection(strConn);
        OdbcCommand cmd = new OdbcCommand();

        // Settings are read only on the first request; on postbacks the controls keep their state
        // from view state and the handlers.
        if (!Page.IsPostBack)
        {
            try
            {
                strQuery = "select Name from settings where id='ApplyReportingCutOff'";
                strName = cmGen.ReturnScaler(strConn, strQuery);

                // Convert.ToBoolean accepts "True"/"False" in any case and returns false for null,
                // but throws FormatException for empty or other text. That exception lands in the
                // empty catch, leaving the remaining controls as the markup defines them.
                lblGlobalrep.Visible = Convert.ToBoolean(strName);
                rbtYesGlobalcutoff.Visible = Convert.ToBoolean(strName);
                rbtNoGlobalcutoff.Visible = Convert.ToBoolean(strName);
                rbtYes.Checked = Convert.ToBoolean(strName);

                if(rbtYes.Checked)
                {
                    strQuery = "select Name from settings where id='GLOBALREPORTINGCUTOFFDAY'";
                    strName = cmGen.ReturnScaler(strConn, strQuery);

                    strQuery = "select Name from settings where id='REPORTINGCUTOFFDATE'";
                    string strName1 = cmGen.ReturnScaler(strConn, strQuery);

                    // The global cut-off day flag decides between the single all-dealer day and
                    // the per-distributor grid.
                    rbtYesGlobalcutoff.Checked = Convert.ToBoolean(strName);
                    

                    if (Convert.ToBoolean(strName))
                    {
                        // The all-dealer day controls are shown only when a REPORTINGCUTOFFDATE
                        // value is stored; with none, the global branch shows nothing further.
                        if(!string.IsNullOrEmpty(strName1) && strName1!="")
                        {
                            trAllDealer.Visible = Convert.ToBoolean(strName);
                            lblAllDealers.Visible = Convert.ToBoolean(strName);
                            rbtYesAllDealers.Visible = Convert.ToBoolean(strName);
                            rbtNoAllDealers.Visible = Convert.ToBoolean(strName);
                            rbtYesAllDealers.Checked = Convert.ToBoolean(strName);

                            txtDayOfMonth.Visible = Convert.ToBoolean(strName);
                            txtDayOfMonth.Text = strName1;
                        }                      
                    }
                    else
                    {    
                        // With no global day, the auto-impose section opens with "yes" preselected
                        // and the grid is loaded.
                        rbtNoGlobalcutoff.Checked = true;

                        trImposeAuto.Visible = true;
                        lblImposeAuto.Visible = true;
                        rbtYesImposeAuto.Visible = true;
                        rbtYesImposeAuto.Checked = true;
                        rbtNoImposeAuto.Visible = true;
                        divgvDealersInfo.Visible = true;

                        conn.Open();
                        cmd.Connection = conn;

                        // The left outer join lists every Type=3 user even without a saved day;
                        // such rows get a null DayOfMonthForCutOff and an empty text box.
                        strQuery = "select Id,Name,DayOfMonthForCutOff from usermaster um left outer join AutoImposeCutOffDistributors AICD on um.Id=AICD.DistributorId where um.Type=3";
                        DataSet ds = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        gvDealersInfo.DataSource = ds;
                        gvDealersInfo.DataBind();

                        // Rows that already have a saved day are made read-only, since
                        // AutoImposeRecord only inserts new distributor rows and never updates
                        // existing ones.
                        foreach(GridViewRow gvRow in gvDealersInfo.Rows)
                        {
                            TextBox txtGridDayCutOut = (TextBox)gvRow.FindControl("grdtxtDayOfMonth");

                            if(!string.IsNullOrEmpty(txtGridDayCutOut.Text.ToString()) && txtGridDayCutOut.Text.ToString()!="")
                            {
                                txtGridDayCutOut.ReadOnly = true;
                            }

                            
                        }

                        // Kept so a later postback's AutoImposeRecord can pair each data row with
                        // the grid row at the same index.
                        Session["dtDistributorList"] = ds.Tables[0];
                        conn.Close();
                    }
                }
            }   
            catch (Exception ex)
            {

            }
        }
    }

    /// <summary>
    /// Walks an XML tree depth first, adding each node's Value to lbNodes. Element nodes have a
    /// null Value, so only nodes such as text, CDATA or comments add items. Recursion descends only
    /// through elements, following FirstChild and then NextSibling, and intLevel grows by one per
    /// depth.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string str = new string(' ', 2 * intLevel);
        XmlNode xndChild;
        string childValue = xnod.Value;
        if (childValue != null)
        {
            lbNodes.Items.Add(childValue);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap xnamemap = xnod.Attributes;

            foreach (XmlNode n in xnamemap)
            {
                string strAttrnNam = n.Name;
                string strAttrValue = n.Value;
            }

            if (xnod.HasChildNodes)
            {
                xndChild = xnod.FirstChild;
                while (xndChild != null)
                {
                    AddWithChildren(xndChild, intLevel + 1);
                    xndChild = xndChild.NextSibling;
                }
            }
        }
    }
    #region Web Form Designer generated code

    /// <summary>
    /// InitializeComponent attaches the Cancel click and Page_Load handlers before base.OnInit
    /// raises Init and the later Load event.
    /// </summary>
    protected override void OnInit(EventArgs e)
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
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    #endregion

    /// <summary>
    /// Closes the browser window by writing a close script into the response; the script is written
    /// twice.
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        string script = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(script);
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, e.g.
    /// O'Neil becomes O''Neil. Null stays null and so adds nothing when concatenated.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Appends one row to a month-partitioned audit table. Any failure is written to the export log
    /// and never reaches the caller.
    /// </summary>
    void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQueryLog = string.Empty;
        try
        {
            // Builds a year-plus-two-digit-month suffix: month 3 has length 1, so LEFT('0' + '3',
            // 2) gives '03', while month 11 is used as is.
            string MonthYear = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strCount = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + MonthYear + "'");
            // When that month's table is missing, the stored procedure is run to create it before
            // the insert.
            if (strCount == "0")
            {
                strQueryLog = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQueryLog);
            }
            strQueryLog = "insert into SelsalixAuditLog_" + MonthYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlEscape((string)Session["UserId"]) + "','',getdate(),'" + SqlEscape(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlEscape(ChangeDescription) + "','','','','" + SqlEscape((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQueryLog);
        }
        catch(Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }
    /// <summary>
    /// Reveals the global cut-off question row and its two options.
    /// </summary>
    protected void rbtYes_CheckedChanged(object sender, EventArgs e)
    {
        lblGlobalrep.Visible = true;
        rbtYesGlobalcutoff.Visible = true;
        rbtNoGlobalcutoff.Visible = true;
        trGlobalrep.Visible = true;
    }
    /// <summary>
    /// The single all-dealer path: the all-dealer question appears while the auto-impose section
    /// and the grid are hidden.
    /// </summary>
    protected void rbtYesGlobalcutoff_CheckedChanged(object sender, EventArgs e)
    {             
        trAllDealer.Visible = true;
        lblAllDealers.Visible = true;
        rbtYesAllDealers.Visible = true;
        rbtNoAllDealers.Visible = true;

        trImposeAuto.Visible = false;
        lblImposeAuto.Visible = false;
        rbtYesImposeAuto.Visible = false;
        rbtNoImposeAuto.Visible = false;

        divgvDealersInfo.Visible = false;
    }
    /// <summary>
    /// The per-distributor path: all-dealer and day controls are hidden and auto-impose is offered.
    /// Unlike Page_Load and rbtNoAllDealers_CheckedChanged, this handler clears rbtYesImposeAuto
    /// rather than selecting it.
    /// </summary>
    protected void rbtNoGlobalcutoff_CheckedChanged(object sender, EventArgs e)
    {        
        lblAllDealers.Visible = false;
        rbtYesAllDealers.Visible = false;
        rbtNoAllDealers.Visible = false;        

        lblDayOfMonth.Visible = false;
        txtDayOfMonth.Visible = false;

        trAllDealer.Visible = false;

        trImposeAuto.Visible = true;
        lblImposeAuto.Visible = true;
        rbtYesImposeAuto.Visible = true;
        rbtNoImposeAuto.Visible = true;
        rbtYesImposeAuto.Checked = false;        
    }
    /// <summary>
    /// Declining the all-dealer day switches to the auto-impose section with "yes" selected and
    /// reloads the grid with current saved days.
    /// </summary>
    protected void rbtNoAllDealers_CheckedChanged(object sender, EventArgs e)
    {
        lblDayOfMonth.Visible = false;
        txtDayOfMonth.Visible = false;

        trImposeAuto.Visible = true;
        lblImposeAuto.Visible = true;
        rbtYesImposeAuto.Visible = true;
        rbtYesImposeAuto.Checked = true;
        rbtNoImposeAuto.Visible = true;
        divgvDealersInfo.Visible = true;

        BindGrid();
    }
    /// <summary>
    /// Choosing one day for all dealers shows the day box and hides the grid and the auto-impose
    /// section.
    /// </summary>
    protected void rbtYesAllDealers_CheckedChanged(object sender, EventArgs e)
    {          
        divgvDealersInfo.Visible = false;
        lblDayOfMonth.Visible = true;
        txtDayOfMonth.Visible = true;

        lblImposeAuto.Visible = false;
        rbtYesImposeAuto.Visible = false;
        rbtNoImposeAuto.Visible = false;
        trImposeAuto.Visible = false;
    }
    /// <summary>
    /// Both auto-impose answers hide the single day box and show a freshly bound grid.
    /// </summary>
    protected void rbtYesImposeAuto_CheckedChanged(object sender, EventArgs e)
    {            
        lblDayOfMonth.Visible = false;
        txtDayOfMonth.Visible = false;
        divgvDealersInfo.Visible = true;
        BindGrid();        
    }
    protected void rbtNoImposeAuto_CheckedChanged(object sender, EventArgs e)
    {        
        lblDayOfMonth.Visible = false;
        txtDayOfMonth.Visible = false;
        divgvDealersInfo.Visible = true;
        BindGrid();
    }
    /// <summary>
    /// Booleans are concatenated through bool.ToString, so settings receive "True" or "False", the
    /// form Page_Load reads back. With cut-off off, all four settings become 'False', including
    /// REPORTINGCUTOFFDATE. The all-dealer path needs a day and stores it, switching auto-impose
    /// off. The other global path sets auto-impose on and records grid days without touching
    /// GLOBALREPORTINGCUTOFFDAY. Without a global day, the stored date is cleared and auto-impose
    /// follows rbtYesImposeAuto.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        if (rbtYes.Checked == true)
        {
            strQuery = "update settings set Name='" + rbtYes.Checked + "' where id='ApplyReportingCutOff'";
            cmGen.ExecuteSQLStmt(strConn, strQuery);
            if (rbtYesGlobalcutoff.Checked == true)
            {
                if(rbtYesAllDealers.Checked == true)
                {
                    if(!string.IsNullOrEmpty(txtDayOfMonth.Text.ToString()))
                    {
                        strQuery = "update settings set Name='" + rbtYesGlobalcutoff.Checked + "' where id='GLOBALREPORTINGCUTOFFDAY'";
                        cmGen.ExecuteSQLStmt(strConn, strQuery);

                        strQuery = "update settings set Name='" + SqlEscape(txtDayOfMonth.Text.ToString()) + "' where id='REPORTINGCUTOFFDATE'";
                        cmGen.ExecuteSQLStmt(strConn, strQuery);

                        strQuery = "update settings set Name='False' where id='AutoImposeReportingCutOffDate'";
                        cmGen.ExecuteSQLStmt(strConn, strQuery);
                    }
                    else
                    {
                        // ApplyReportingCutOff has already been saved as True at this point; the
                        // early return keeps the window open so the message stays visible.
                        lblErrorMsg.Text = "Day of month not given";
                        return;
                    }  
                }
                else
                {
                    // rbtYes.Checked is true inside this branch, so this stores 'True'.
                    strQuery = "update settings set Name='" + rbtYes.Checked + "' where id='AutoImposeReportingCutOffDate'";
                    cmGen.ExecuteSQLStmt(strConn, strQuery);

                    AutoImposeRecord();
                }
            }
            else
            {
                strQuery = "update settings set Name='" + rbtYesGlobalcutoff.Checked + "' where id='GLOBALREPORTINGCUTOFFDAY'";
                cmGen.ExecuteSQLStmt(strConn, strQuery);

                strQuery = "update settings set Name='' where id='REPORTINGCUTOFFDATE'";
                cmGen.ExecuteSQLStmt(strConn, strQuery);

                if(rbtYesImposeAuto.Checked==true)
                {
                    strQuery = "update settings set Name='" + rbtYes.Checked + "' where id='AutoImposeReportingCutOffDate'";
                    cmGen.ExecuteSQLStmt(strConn, strQuery);

                    AutoImposeRecord();                   
                }                
                else
                {
                    strQuery = "update settings set Name='False' where id='AutoImposeReportingCutOffDate'";
                    cmGen.ExecuteSQLStmt(strConn, strQuery);
                }
            }            
        }
        else
        {
            strQuery = "update settings set Name='" + rbtYes.Checked + "' where id='ApplyReportingCutOff'";
            cmGen.ExecuteSQLStmt(strConn, strQuery);

            strQuery = "update settings set Name='" + rbtYes.Checked + "' where id='REPORTINGCUTOFFDATE'";
            cmGen.ExecuteSQLStmt(strConn, strQuery);

            strQuery = "update settings set Name='" + rbtYes.Checked + "' where id='GLOBALREPORTINGCUTOFFDAY'";
            cmGen.ExecuteSQLStmt(strConn, strQuery);

            strQuery = "update settings set Name='" + rbtYes.Checked + "' where id='AutoImposeReportingCutOffDate'";
            cmGen.ExecuteSQLStmt(strConn, strQuery);
        }

        // Reached by every path except the missing-day return.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Pairs the i-th row of the Session table with the i-th grid row, so both must come from the
    /// same query in the same order. If the Session entry is absent, the foreach throws
    /// NullReferenceException. Only distributors with no existing AutoImposeCutOffDistributors row
    /// and a non-empty day box are inserted; that box is then locked.
    /// </summary>
    private void AutoImposeRecord()
    {
        dtDistributorList = (DataTable)Session["dtDistributorList"];
        int gvrownum = gvDealersInfo.Rows.Count;
        int gRowCount = 0;
        TextBox txtGriDay;
        HiddenField hfDistribID;
        bool recordExists;

        foreach (DataRow gvRow in dtDistributorList.Rows)
        {
            txtGriDay = gvDealersInfo.Rows[gRowCount].FindControl("grdtxtDayOfMonth") as TextBox;
            hfDistribID = gvDealersInfo.Rows[gRowCount].FindControl("hfDistId") as HiddenField;

            strQuery = "select * from AutoImposeCutOffDistributors where DistributorId='" + SqlEscape(hfDistribID.Value.ToString()) + "'";
            recordExists = cmGen.isRecordExists(strConn, strQuery);
            // The index advances before the insert test so skipped rows still keep the table and
            // grid aligned.
            gRowCount++;

            if (recordExists == false && (!string.IsNullOrEmpty(txtGriDay.Text.ToString()) && txtGriDay.Text.ToString()!=""))
            {
                gvRow["DayOfMonthForCutOff"] = txtGriDay.Text.ToString();
                // Copies the entered day into the table and marks the row unchanged.
                dtDistributorList.AcceptChanges();
                txtGriDay.ReadOnly = true;

                // LastEditdate is formatted with the current culture's abbreviated month name and
                // date separator.
                strQuery = "insert into AutoImposeCutOffDistributors (DistributorId,DayOfMonthForCutOff,LastEditdate)"
                            + "values('" + SqlEscape(gvRow["Id"].ToString()) + "','" + SqlEscape(txtGriDay.Text.ToString()) + "','" + DateTime.Now.ToString("dd/MMM/yyyy") + "')";
                cmGen.ExecuteSQLStmt(strConn, strQuery);
            }
        }        
    }
    protected void gvDealersInfo_RowCommand(object sender, GridViewCommandEventArgs e)
    {        
        int rowCount = gvDealersInfo.Rows.Count;        
    }    
    /// <summary>
    /// Turning the cut-off off hides every dependent row, label, option and the day box.
    /// </summary>
    protected void rbtNo_CheckedChanged(object sender, EventArgs e)
    {        
        lblGlobalrep.Visible = false;
        rbtYesGlobalcutoff.Visible = false;
        rbtNoGlobalcutoff.Visible = false;
        
        lblDayOfMonth.Visible = false;
        txtDayOfMonth.Visible = false;
        
        lblAllDealers.Visible = false;
        rbtYesAllDealers.Visible = false;
        rbtNoAllDealers.Visible = false;
        
        lblImposeAuto.Visible = false;
        rbtYesImposeAuto.Visible = false;
        rbtNoImposeAuto.Visible = false;

        trAllDealer.Visible = false;
        trImposeAuto.Visible = false;

        trGlobalrep.Visible = false;
    }    

    /// <summary>
    /// Runs the same distributor query as Page_Load, binds it, and replaces the Session table that
    /// AutoImposeRecord reads on the next save.
    /// </summary>
    public void BindGrid()
    {
        con.Open();

        OdbcCommand cmd = new OdbcCommand();
        cmd.Connection = con;

        strQuery = "select Id,Name,DayOfMonthForCutOff from usermaster um left outer join AutoImposeCutOffDistributors AICD on um.Id=AICD.DistributorId where  um.Type=3";
        DataSet ds = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        gvDealersInfo.DataSource = ds;
        gvDealersInfo.DataBind();
        Session["dtDistributorList"] = ds.Tables[0];
        con.Close();        
    }
    /// <summary>
    /// "[^0-9]+" matches any run of non-digits: "1a" sets the error, while "15" or an empty box
    /// does not. The message is only set here, never cleared. When the sender is not a TextBox, the
    /// grid is searched for the box instead.
    /// </summary>
    protected void grdtxtDayOfMonth_TextChanged(object sender, EventArgs e)
    {
        Regex regex = new Regex("[^0-9]+");
        TextBox txtGridDayOfMonth = (sender as TextBox) ?? (TextBox)gvDealersInfo.FindControl("grdtxtDayOfMonth");

        if (txtGridDayOfMonth != null && regex.IsMatch(txtGridDayOfMonth.Text.ToString()))
        {
            lblErrorMsg.Text = "Date must be numeric";
        }
    }
}
