/*
 * Lets a user pick a state, month and year, list the scheme names uploaded for that state in that
 * month, load the matching uploaded scheme rows into a grid, and revert the ticked rows by
 * clearing their upload flag. The flow is: Page_Load fills the state, year and month lists;
 * btnGetSPR_Click fills the SPR list; btnGo_Click binds the grid; btnUpdate_Click reverts rows and
 * rebinds. The month range is always built the same way from the month and year lists, and the
 * connection made in Page_Load is reused by the grid and SPR queries.
 */
using System;
using System.Web;
using System.Data;
using System.Data.Odbc;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Configuration;

public partial class SchemeRevert : System.Web.UI.Page
{
    /// <summary>
    /// Holds the grid rows between fillDataGrid's fill and bind; Page_Load declares its own local
    /// of the same name, so its state data never lands here.
    /// </summary>
    DataSet oDS = new DataSet();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    string valuesAfterOperation = "";
    string strQuery = "";    
    string strLoginId;
    string strConn;
    /// <summary>
    /// Built fresh on every request in Page_Load, so each handler that opens it must close it
    /// before the request ends.
    /// </summary>
    OdbcConnection con;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn.Trim());
        strLoginId = (string)this.Session["LoginId"];
        if (!(Page.IsPostBack))
        {
            // The settings row gives a sequence number, which selects the area level whose name is
            // then used as a column prefix.
            strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
            string strValue = objGen.ReturnScaler(strConn, strQuery);
            if (strValue == "")
            {
                lblErrorMsg.Text = "Required settings are blank.";
            }
            else
            {
                lblState.Text = strValue + " : ";
                // The level name is spliced into column names: a level named State would give
                // StateID as ID and State as NAME from AreaLevelMaster.
                strQuery = "select distinct " + strValue + "ID as ID," + strValue + " as NAME " +
                                       "from AreaLevelMaster where " + strValue + "ID is not null order by " + strValue;
                DataSet oDS = objGen.FillCombo(strConn, "State", strQuery);
                ddlState.DataSource = oDS;
                ddlState.DataTextField = "NAME";
                ddlState.DataValueField = "ID";
                ddlState.DataBind();
                // Index 0 is a prompt item, which is why btnGetSPR_Click treats SelectedIndex 0 as
                // no state chosen.
                ddlState.Items.Insert(0, "Select State");
            }

            strQuery = "select distinct Year from pdate order by Year";
            ddlYear.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlYear.DataTextField = "Year";
            ddlYear.DataValueField = "Year";
            ddlYear.DataBind();
            // Year and month default to the current date on first load only; postbacks keep the
            // user's choice.
            ddlYear.SelectedValue = DateTime.Now.Year.ToString();
            strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
            ddlMonth.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlMonth.DataTextField = "monthname";
            ddlMonth.DataValueField = "month";
            ddlMonth.DataBind();
            ddlMonth.SelectedValue = DateTime.Now.Month.ToString();
        }
    }
    /// <summary>
    /// Loads uploaded, non-group schemes for the chosen state, month and SPR name into the grid,
    /// then locks rows already marked uploaded.
    /// </summary>
    private void fillDataGrid()
    {
        Session["ErrorLocation"] = "SchemeRevert ASPX.CS, FillDataGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";

        try
        {
            oDS.Clear();
            con.Open();
            OdbcDataAdapter odACM;
            // ListItem.ToString returns the item text, so this is the month's display name, not
            // its number, joined with the year and parsed below.
            string firstday = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            DateTime dtFirstDateOfMonth = LastDayOfMonthFromDateTime(DateTime.Parse(firstday.ToString()));
            String lastday = dtFirstDateOfMonth.ToString("yyyy-MM-dd");

            // The state id is matched as a substring of AreaParentId, and each resulting area id
            // as a substring of SchemeArea; the name test compares only the text before the first
            // semicolon, so a name such as ABC;X is matched as ABC.
            strQuery = "Select SCHEMEMASTER.*,case when CONVERT(DATE, UploadedOn) = '1900-01-01' then '' else cast(UploadedOn as varchar) End as UploadedOnNew from SCHEMEMASTER,(select Areaid from dbo.AreaParentList " +
                      "where AreaParentId like ('%' + ? + '%')) as Area where SchemeArea like '%' + Area.Areaid + '%' and ToDate >= ? and ToDate <= ?" +
                      " and case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end = ?" +
                      " and UploadFlag='true' and isnull(groupscheme,'false') <> 1";

            odACM = new OdbcDataAdapter(strQuery, con);
            // ODBC binds the question marks by position, so these names are ignored and the adding
            // order must match the order of the placeholders in the query.
            odACM.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue);
            odACM.SelectCommand.Parameters.AddWithValue("@FromDate", firstday);
            odACM.SelectCommand.Parameters.AddWithValue("@ToDate", lastday);
            odACM.SelectCommand.Parameters.AddWithValue("@SPR", ddlSPR.SelectedValue);
            // A timeout of zero lets the fill run with no time limit.
            odACM.SelectCommand.CommandTimeout = 0;
            odACM.Fill(oDS, "SCHEMEMASTER");
            odACM.Dispose();
            oDS.AcceptChanges();
            con.Close();

            Session["ErrorPosition"] = "After Checking CheckBox In SchemeRevert Page";
            grdControl.DataSource = oDS.Tables["SCHEMEMASTER"];
            grdControl.DataBind();
            ShowFavCheckbox(grdControl);
        }
        catch (OdbcException OdbcExp)
        {
            exp.WriteToLog("SchemeRevert ASPX.CS, FillDataGrid Function", OdbcExp.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Reverts every ticked and enabled grid row: sets UploadFlag to false, clears the validation
    /// fields, appends a revert note to the remarks and writes an audit entry.
    /// </summary>
    private void iterateGrid()
    {
        Session["ErrorLocation"] = "SchemeRevert ASPX.CS, IterateGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcCommand odCMD;
        string strUpdateStatements = string.Empty;
        OdbcConnection odCON;
        string hidremarks = string.Empty;

        odCON = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        try
        {
            odCON.Open();
            foreach (DataGridItem dgi in grdControl.Items)
            {
                CheckBox chkbox = (CheckBox)dgi.FindControl("chkbox");
                Label lblControlID = (Label)dgi.FindControl("lblID");
                Label lblremarks = (Label)dgi.FindControl("lblRemarks");
                hidremarks = lblremarks.Text;
                // Reset per row so an unticked row issues no update.
                strUpdateStatements = string.Empty;

                // Rows locked by ShowFavCheckbox are disabled, so they are skipped here even
                // though they show as ticked.
                if (chkbox.Checked == true && chkbox.Enabled ==true)
                {
                    if (hidremarks.Trim() == string.Empty)
                    {
                        // New remark entries are joined to existing ones with a pipe, e.g. an
                        // existing remark Old becomes Old|Reverted,ByUser:... with the date as
                        // dd/MMM/yyyy.
                        hidremarks = "Reverted,ByUser:" + Session["UserId"] + ",OnDate:" + DateTime.Now.ToString("dd/MMM/yyyy");
                    }
                    else
                    {
                        hidremarks = hidremarks + "|" + "Reverted,ByUser:" + Session["UserId"] + ",OnDate:" + DateTime.Now.ToString("dd/MMM/yyyy"); ;
                    }
                    strUpdateStatements = "update schememaster set UploadFlag='false',Remarks =?,ValidatedOn=NULL,ValidatedByUser=NULL where id=? ";
                    valuesAfterOperation = "After Inserted Record From SCHEMEMASTER With ControlId=" + lblControlID.Text;
                }

                // Each row has its own try, so an ODBC error on one row is logged and the loop
                // continues with the next.
                try
                {
                    if (strUpdateStatements.Trim() != string.Empty)
                    {
                        odCMD = new OdbcCommand(strUpdateStatements, odCON);
                        odCMD.Parameters.AddWithValue("@Remarks", hidremarks);
                        odCMD.Parameters.AddWithValue("@ID", lblControlID.Text);
                        odCMD.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                           (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        odCMD.Dispose();
                        Session["ErrorPosition"] = "After Update UploadFlag and remarks in SCHEMEMASTER";
                    }


                }
                catch (OdbcException OdbcExp)
                {
                    exp.WriteToLog("SchemeRevert ASPX.CS, IterateGrid Function", OdbcExp.ToString());
                }
            }
            odCON.Close();
            
            Session["ErrorPosition"] = "After Update SCHEMEMASTER in SchemeRevert Page.";
            
        }
        catch (OdbcException OdbcExp)
        {
            exp.WriteToLog("SchemeRevert ASPX.CS, IterateGrid Function", OdbcExp.ToString());
        }
    }
    /// <summary>
    /// Rebinding after the revert drops the reverted rows, since the grid query only returns rows
    /// whose UploadFlag is true.
    /// </summary>
    public void btnUpdate_Click(Object sender, EventArgs e)
    {
        iterateGrid();
        fillDataGrid();
    }
    /// <summary>
    /// Builds the first of the month, adds a month and steps back a day: 15 Feb 2024 becomes 1 Feb,
    /// then 1 Mar, then 29 Feb 2024.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        var firstDayOfMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
        return firstDayOfMonth.AddMonths(1).AddDays(-1);
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Index 0 is the Select SPR prompt, so a real SPR must be chosen before the grid loads and
        // the update button is enabled.
        if (ddlSPR.SelectedIndex > 0)
        {
            lblErrorMsg.Text = "";
            fillDataGrid();
            btnUpdate.Enabled = true;
            chkAll.Visible = true;
        }
        else
        {
            lblErrorMsg.Text = "Please select SPR.";
        }

    }
    /// <summary>
    /// Ticks and disables the checkbox of each row whose uploaded-on label has text, and leaves the
    /// other rows enabled for selection.
    /// </summary>
    public void ShowFavCheckbox(DataGrid grdControl)
    {
        Label lblUploadedOn;
        CheckBox chkSelect;
        string firstday = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
        DateTime dtFirstDateOfMonth = LastDayOfMonthFromDateTime(DateTime.Parse(firstday.ToString()));
        String lastday = dtFirstDateOfMonth.ToString("yyyy-MM-dd");
        string strQuery;
        strQuery = "Select * from SCHEMEMASTER Where ToDate >= '" + firstday + "' and ToDate <= '" + lastday + "' and isnull(groupscheme,'false') <> 1";
        objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        for (int i = 0; i < grdControl.Items.Count; i++)
        {
            DataGridItem item = grdControl.Items[i];
            lblUploadedOn = (Label)item.FindControl("lblUploadedOn");
            chkSelect = (CheckBox)item.FindControl("chkbox");

            if (lblUploadedOn.Text != "" && lblUploadedOn != null)
            {
                chkSelect.Checked = true;
                chkSelect.Enabled = false;
            }
            else
            {
                chkSelect.Enabled = true;
            }
        }
    }

    protected void btnGetSPR_Click(object sender, EventArgs e)
    {
        // The same month range as the grid query, so the SPR list matches what fillDataGrid can
        // return.
        string firstday = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
        DateTime dtFirstDateOfMonth = LastDayOfMonthFromDateTime(DateTime.Parse(firstday.ToString()));
        String lastday = dtFirstDateOfMonth.ToString("yyyy-MM-dd");
        lblErrorMsg.Text = "";
        // The grid is emptied first so rows from an earlier state or SPR cannot be reverted
        // against a new selection.
        grdControl.DataSource = null;
        grdControl.DataBind();
        DataSet dsSprstate;
        OdbcDataAdapter odSA;
        try
        {
            if (ddlState.SelectedIndex > 0)
            {
                con.Open();

                // Lists distinct scheme names cut at the first semicolon, for the same state,
                // month, upload and group filters the grid query uses.
                strQuery = "SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end as Name FROM SCHEMEMASTER,(select Areaid from dbo.AreaParentList " +
                             "where AreaParentId like ('%' + ? + '%')) as Area where SchemeArea like '%' + Area.Areaid + '%' and ToDate >= ? and ToDate <= ?" +
                             " and UploadFlag='true' and isnull(groupscheme,'false') <> 1 order by name";

                dsSprstate = new DataSet();
                odSA = new OdbcDataAdapter(strQuery, con);
                odSA.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue);
                odSA.SelectCommand.Parameters.AddWithValue("@FromDate", firstday);
                odSA.SelectCommand.Parameters.AddWithValue("@ToDate", lastday);
                odSA.SelectCommand.CommandTimeout = 0;
                odSA.Fill(dsSprstate);
                ddlSPR.DataSource = dsSprstate;
                ddlSPR.DataTextField = "Name";
                ddlSPR.DataValueField = "Name";
                ddlSPR.DataBind();
                // Index 0 is the prompt checked by btnGo_Click.
                ddlSPR.Items.Insert(0, "Select SPR");
                con.Close();
            }
            else
            {
                lblErrorMsg.Text = "Please select State.";
            }
        }
        catch (OdbcException OdbcExp)
        {
            exp.WriteToLog("SchemeRevert ASPX.CS, btnGetSPR_Click Function", OdbcExp.ToString());
        }
    }

    /// <summary>
    /// Copies the select-all state only to rows whose uploaded-on label is empty, leaving the
    /// locked rows ticked.
    /// </summary>
    protected void chkAll_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chkSelect;
        Label lblUploadedOn;
        foreach (DataGridItem item in grdControl.Items)
        {
            chkSelect = (CheckBox)item.FindControl("chkbox");
            lblUploadedOn = (Label)item.FindControl("lblUploadedOn");
            if (lblUploadedOn.Text == "")
                chkSelect.Checked = chkAll.Checked;
        }
    }
}
