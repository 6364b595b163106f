/*
 * Lets a user choose how reporting cut-off dates apply: not at all, as one day of the month for
 * every dealer, or per dealer through a grid whose entries become rows in
 * AutoImposeCutOffDistributors. The choices are stored as text in the settings table under
 * ApplyReportingCutOff, GLOBALREPORTINGCUTOFFDAY, REPORTINGCUTOFFDATE and
 * AutoImposeReportingCutOffDate. Page_Load rebuilds the radio buttons from those settings on first
 * load, and the CheckedChanged handlers only show and hide rows and controls. btnUpdate_Click
 * writes the settings back. The dealer table bound to the grid is kept in session as
 * dtDistributorList, and AutoImposeRecord reads it on a later postback and matches it to grid rows
 * by position.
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
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.XPath;
using System.IO;
public partial class ReportingCutOffDate : System.Web.UI.Page
{
    bool loginStatus;

    string strConn, strSqlConn;
    OdbcCommand cm;
    string strLoginId;
    private GenClass cmGen = new GenClass();
    Export exp = new Export();
    string valuesBeforeOperation = "", valuesAfterOperation = "";
    string strQuery = string.Empty;
    string strName = string.Empty;
    /// <summary>
    /// Being static, masterId is one value shared by every request in the application, not one per
    /// page instance.
    /// </summary>
    public static int masterId;
    /// <summary>
    /// BindGrid uses this field connection, while Page_Load declares its own local con and cm that
    /// hide the fields.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    CustomerClass cmCust = new CustomerClass();
    DataTable dtDistributorList = new DataTable();
    bool IsActive, IsConSale;
    DataTable PPES;
    private void Page_Load(object sender, System.EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        OdbcConnection con = new OdbcConnection(strConn);
        OdbcCommand cm = new OdbcCommand();
        if (!Page.IsPostBack)
        {
            try
            {
                // Setting values come back as strings and go to Convert.ToBoolean, where a null
                // result counts as false. Text other than True or False throws FormatException,
                // which the empty catch below swallows, leaving the remaining controls as
                // rendered.
                strQuery = "select Name from settings where id='ApplyReportingCutOff'";
                strName = cmGen.ReturnScaler(strConn, strQuery);
                lblGlobalrep.Visible = Convert.ToBoolean(strName);
                rbtYesGlobalcutoff.Visible = Convert.ToBoolean(strName);
                rbtNoGlobalcutoff.Visible = Convert.ToBoolean(strName);

                rbtYes.Checked = Convert.ToBoolean(strName);
                // rbtYes mirrors ApplyReportingCutOff, and the global-day and date settings are
                // read only when it is set.
                if (rbtYes.Checked)
                {
                    strQuery = "select Name from settings where id='GLOBALREPORTINGCUTOFFDAY'";
                    strName = cmGen.ReturnScaler(strConn, strQuery);
                    strQuery = "select Name from settings where id='REPORTINGCUTOFFDATE'";
                    string date = cmGen.ReturnScaler(strConn, strQuery);

                    rbtYesGlobalcutoff.Checked = Convert.ToBoolean(strName);
                    if (Convert.ToBoolean(strName))
                    {
                        // The all-dealers controls appear only when a cut-off day is stored; with
                        // the global flag set but no day, they stay hidden.
                        if (!string.IsNullOrEmpty(date) && date != "")
                        {
                            trAllDealer.Visible = Convert.ToBoolean(strName);
                            lblAllDealers.Visible = Convert.ToBoolean(strName);
                            rbtYesAllDealers.Visible = Convert.ToBoolean(strName);
                            rbtNoAllDealers.Visible = Convert.ToBoolean(strName);
                            rbtYesAllDealers.Checked = Convert.ToBoolean(strName);

                            txtDayOfMonth.Visible = Convert.ToBoolean(strName);
                            txtDayOfMonth.Text = date;
                        }
                    }
                    else
                    {
                        // Without a global day, the per-dealer grid is shown with auto-impose
                        // preselected.
                        rbtNoGlobalcutoff.Checked = true;
                        trImposeAuto.Visible = true;
                        lblImposeAuto.Visible = true;
                        rbtYesImposeAuto.Visible = true;
                        rbtYesImposeAuto.Checked = true;
                        rbtNoImposeAuto.Visible = true;
                        divgvDealersInfo.Visible = true;
                        con.Open();
                        cm.Connection = con;
                        // The left join lists every user of Type 3 even without a saved cut-off,
                        // so DayOfMonthForCutOff is empty for those dealers.
                        strQuery = @"select Id,Name,DayOfMonthForCutOff from usermaster um left outer join AutoImposeCutOffDistributors AICD on um.Id=AICD.DistributorId where um.Type=3";
                        DataSet ds = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        gvDealersInfo.DataSource = ds;
                        gvDealersInfo.DataBind();
                        // Dealers that already have a saved day get a read-only box, so only blank
                        // rows can be filled. This matches AutoImposeRecord, which inserts only
                        // for dealers with no existing record.
                        foreach (GridViewRow row in gvDealersInfo.Rows)
                        {
                            TextBox txtDayofMonthTextBox = (TextBox)row.FindControl("grdtxtDayOfMonth");
                            if (!string.IsNullOrEmpty(txtDayofMonthTextBox.Text.ToString()) && txtDayofMonthTextBox.Text.ToString() != "")
                            {
                                txtDayofMonthTextBox.ReadOnly = true;
                            }
                        }
                        // The table is kept in session so a later postback can walk the same rows
                        // in AutoImposeRecord.
                        Session["dtDistributorList"] = ds.Tables[0];
                        con.Close();
                    }
                }

            }
            catch (Exception)
            {
                ;
            }
        }
    }
    /// <summary>
    /// Recursively adds the Value of a node and of its descendants to lbNodes, depth first in
    /// document order. Element nodes have a null Value and add nothing themselves, so the list
    /// holds the text and similar nodes, and intLevel grows by one for each level.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string text = xnod.Value;
        if (text != null)
        {
            text = text.ToString();
            lbNodes.Items.Add(text);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                XmlNode child;
                for (child = xnod.FirstChild; child != null; child = child.NextSibling)
                {
                    AddWithChildren(child, intLevel + 1);
                }
            }
        }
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
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
    #region Cancel
    /// <summary>
    /// Writes two window-close scripts into the response ahead of the page markup.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        string s = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(s);
    }
    #endregion
    #region WriteToSelsalixAuditLog - Function to Insert Audit log Information into AuditLog table.

    /// <summary>
    /// Appends one row to the current month's audit table, named SelsalixAuditLog_ followed by the
    /// year and two-digit month. Failures are written to the log through Export rather than thrown.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = string.Empty;

        try
        {
            // The database clock, not the web server's, picks the month. Single-digit months are
            // padded, so month 3 gives 03 and month 11 stays 11, making a six-character yyyyMM
            // suffix.
            string StrYear = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string tablecount = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + StrYear + "'");

            // ReturnScaler returns the count as text, hence the comparison with the string 0.
            // prCreateMonthWiseTables runs only when this month's table is missing, before the
            // insert that needs it.
            if (tablecount == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";

                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            // MasterId, OperationType, BeforeValue and AfterValue are written as empty strings.
            // UserId and IPAddress come from session, and ControlName is this page's file name.
            strSql = "insert into SelsalixAuditLog_" + StrYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + EscapeSql((string)Session["UserId"]) + "','',getdate(),'" + EscapeSql(Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','" + "','" + "','" + "','" + EscapeSql((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";

            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }

    }

    #endregion
    protected void rbtYes_CheckedChanged(object sender, EventArgs e)
    {

        lblGlobalrep.Visible = true;
        rbtYesGlobalcutoff.Visible = true;
        rbtNoGlobalcutoff.Visible = true;
        trGlobalrep.Visible = true;
    }
    /// <summary>
    /// Choosing a global day swaps the per-dealer controls for the all-dealers question.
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
    /// Hides the all-dealers question and day box and shows the auto-impose question. The question
    /// is left unchecked here, whereas rbtNoAllDealers_CheckedChanged checks it.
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
    /// BindGrid reloads the grid from the database and refreshes the session copy of the dealer
    /// table.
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
    /// Saves the radio-button tree. No cut-off writes False to all four settings. A global day for
    /// all dealers stores True and the day, and turns auto-impose off. Otherwise auto-impose is
    /// set, with AutoImposeRecord inserting per-dealer days, or it is turned off.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        if (rbtYes.Checked)
        {
            strQuery = "update settings set Name='" + rbtYes.Checked.ToString() + "' where id='ApplyReportingCutOff'";
            cmGen.ExecuteSQLStmt(strConn, strQuery);

            if (rbtYesGlobalcutoff.Checked)
            {
                if (rbtYesAllDealers.Checked)
                {
                    // A missing day returns before the close script, so lblErrorMsg can be seen;
                    // ApplyReportingCutOff has already been saved as True by then.
                    if (!string.IsNullOrEmpty(txtDayOfMonth.Text.ToString()))
                    {
                        strQuery = "update settings set Name='" + rbtYesGlobalcutoff.Checked.ToString() + "' where id='GLOBALREPORTINGCUTOFFDAY'";
                        cmGen.ExecuteSQLStmt(strConn, strQuery);
                        strQuery = "update settings set Name='" + EscapeSql(txtDayOfMonth.Text.ToString()) + "' where id='REPORTINGCUTOFFDATE'";
                        cmGen.ExecuteSQLStmt(strConn, strQuery);
                        strQuery = "update settings set Name='False' where id='AutoImposeReportingCutOffDate'";
                        cmGen.ExecuteSQLStmt(strConn, strQuery);
                    }
                    else
                    {
                        lblErrorMsg.Text = "Day of month not given";
                        return;
                    }
                }
                else
                {
                    // A global day not applied to all dealers turns auto-impose on and saves the
                    // per-dealer days.
                    strQuery = "update settings set Name='" + rbtYes.Checked.ToString() + "' where id='AutoImposeReportingCutOffDate'";
                    cmGen.ExecuteSQLStmt(strConn, strQuery);
                    AutoImposeRecord();
                }
            }
            else
            {
                strQuery = "update settings set Name='" + rbtYesGlobalcutoff.Checked.ToString() + "' where id='GLOBALREPORTINGCUTOFFDAY'";
                cmGen.ExecuteSQLStmt(strConn, strQuery);
                // With no global day, the stored day is emptied.
                strQuery = "update settings set Name='' where id='REPORTINGCUTOFFDATE'";
                cmGen.ExecuteSQLStmt(strConn, strQuery);

                if (rbtYesImposeAuto.Checked)
                {
                    strQuery = "update settings set Name='" + rbtYes.Checked.ToString() + "' where id='AutoImposeReportingCutOffDate'";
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
            strQuery = "update settings set Name='" + rbtYes.Checked.ToString() + "' where id='ApplyReportingCutOff'";
            cmGen.ExecuteSQLStmt(strConn, strQuery);
            // rbtYes is unchecked here, so each of these four settings, REPORTINGCUTOFFDATE
            // included, is set to the text False.
            strQuery = "update settings set Name='" + rbtYes.Checked.ToString() + "' where id='REPORTINGCUTOFFDATE'";
            cmGen.ExecuteSQLStmt(strConn, strQuery);
            strQuery = "update settings set Name='" + rbtYes.Checked.ToString() + "' where id='GLOBALREPORTINGCUTOFFDAY'";
            cmGen.ExecuteSQLStmt(strConn, strQuery);
            strQuery = "update settings set Name='" + rbtYes.Checked.ToString() + "' where id='AutoImposeReportingCutOffDate'";
            cmGen.ExecuteSQLStmt(strConn, strQuery);
        }
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    /// <summary>
    /// Pairs the session dealer table with the grid row by row, using count as the shared index,
    /// which relies on the grid having been bound from that same table in the same order. A row is
    /// inserted only for a dealer with no existing AutoImposeCutOffDistributors record and a
    /// non-empty day, and existing records are left unchanged.
    /// </summary>
    private void AutoImposeRecord()
    {
        dtDistributorList = (DataTable)Session["dtDistributorList"];

        int count = 0;

        foreach (DataRow drt in dtDistributorList.Rows)
        {
            TextBox txtgrdDayofMonth = gvDealersInfo.Rows[count].FindControl("grdtxtDayOfMonth") as TextBox;
            HiddenField hfdgrdDistId = gvDealersInfo.Rows[count].FindControl("hfDistId") as HiddenField;
            strQuery = "select * from AutoImposeCutOffDistributors where DistributorId='" + EscapeSql(hfdgrdDistId.Value.ToString()) + "'";
            bool isExists = cmGen.isRecordExists(strConn, strQuery);

            // count advances for every row, inserted or not, so the table and grid indexes stay in
            // step.
            count++;

            if (!isExists && !string.IsNullOrEmpty(txtgrdDayofMonth.Text.ToString()) && txtgrdDayofMonth.Text.ToString() != "")
            {
                // The session table and the box are updated as well, so the row looks saved in
                // both.
                drt["DayOfMonthForCutOff"] = txtgrdDayofMonth.Text.ToString();
                dtDistributorList.AcceptChanges();
                txtgrdDayofMonth.ReadOnly = true;
                strQuery = "insert into AutoImposeCutOffDistributors (DistributorId,DayOfMonthForCutOff,LastEditdate" +

                                                    ")values(" +
                                                     "'" + EscapeSql(drt["Id"].ToString()) + "'" +
                                                     ",'" + EscapeSql(txtgrdDayofMonth.Text.ToString()) + "'" +
                                                     ",'" + DateTime.Now.ToString("dd/MMM/yyyy") + "'" +
                                                     ")";
                cmGen.ExecuteSQLStmt(strConn, strQuery);
            }
        }
    }
    protected void gvDealersInfo_RowCommand(object sender, GridViewCommandEventArgs e)
    {
    }


    /// <summary>
    /// Hides every cut-off control, including the table rows that contain them.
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
    /// Reloads the dealers with their saved days into the grid and replaces the session copy used
    /// by AutoImposeRecord. The data comes through cmCust.Search with the configured connection
    /// string, while the field connection is only opened and closed around it.
    /// </summary>
    public void BindGrid()
    {
        con.Open();
        OdbcCommand cm = new OdbcCommand();
        cm.Connection = con;
        strQuery = @"select Id,Name,DayOfMonthForCutOff from usermaster um left outer join AutoImposeCutOffDistributors AICD on um.Id=AICD.DistributorId where  um.Type=3";
        DataSet ds = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        gvDealersInfo.DataSource = ds;
        gvDealersInfo.DataBind();
        Session["dtDistributorList"] = ds.Tables[0];
        con.Close();
    }
    /// <summary>
    /// The pattern matches any run of non-digits, so 15 passes and 1a or -3 sets the error. An
    /// empty box matches nothing and sets nothing, and the message is never cleared here.
    /// </summary>
    protected void grdtxtDayOfMonth_TextChanged(object sender, EventArgs e)
    {
        System.Text.RegularExpressions.Regex rateTest = new System.Text.RegularExpressions.Regex(@"[^0-9]+");

        // Falls back to a grid-level lookup when sender is not a TextBox.
        TextBox txtgrdCollection = (sender as TextBox) ?? (TextBox)gvDealersInfo.FindControl("grdtxtDayOfMonth");
        if (txtgrdCollection != null && rateTest.IsMatch(txtgrdCollection.Text.ToString()))
        {
            lblErrorMsg.Text = "Date must be numeric";
        }
    }

    /// <summary>
    /// Same quote doubling as elsewhere: every ' becomes '' and null stays null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
