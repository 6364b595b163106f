/*
 * Lets a user validate schemes for a chosen state, SPR name and month. Page_Load fills the state,
 * year and month lists; btnGetSPR_Click then lists scheme name prefixes for the state and month,
 * and btnGo_Click shows that SPR's unvalidated schemes in grdControl and its validated ones in
 * grdValidatedScheme. Checking or unchecking rows and pressing update stamps or clears ValidatedOn
 * per row, writes an audit entry, and reloads both grids. Every query bounds schemes by ToDate
 * within the selected month, matches area through AreaParentList on the state id, and excludes
 * group schemes.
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

public partial class frmValidateScheme : System.Web.UI.Page
{
    /// <summary>
    /// Filled by fillDataGrid with the unvalidated schemes, and cleared there before each fill so
    /// rows do not build up across calls.
    /// </summary>
    DataSet oDS = new DataSet();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    AreaTree areaObj = new AreaTree();

    string strLoginId;
    string strUserId;
    string valuesAfterOperation = "";
    string strConn;
    string strQuery = "";
    string strFromDate = "";
    string strToDate = "";


    /// <summary>
    /// Shared by fillDataGrid and btnGetSPR_Click; iterateGrid opens its own connection.
    /// </summary>
    OdbcConnection con;

    private void Page_Load(object sender, EventArgs e)
    {

        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn.Trim());

        // The login id is recorded as ValidatedByUser when a scheme is validated; the user id goes
        // to the audit log.
        strLoginId = (string)Session["LoginId"];
        strUserId = (string)Session["UserId"]; 
        
        if (!this.Page.IsPostBack)
        {
            // The pdistributorstate setting holds a sequence number, and the matching level name
            // becomes both the label and the column prefix below.
            strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
            string pdistributorstate = objGen.ReturnScaler(strConn, strQuery);
            if (pdistributorstate == "")
            {
                lblErrorMsg.Text = "Required settings are blank.";
            }
            else
            {
                lblState.Text = pdistributorstate + " : ";
                // If the level name is Zone, this reads ZoneID as ID and Zone as NAME from
                // AreaLevelMaster, skipping rows with no ZoneID.
                strQuery = "select distinct " + pdistributorstate + "ID as ID," + pdistributorstate + " as NAME from AreaLevelMaster where " + pdistributorstate + "ID is not null order by " + pdistributorstate + "";
                DataSet oDS;
                oDS = objGen.FillCombo(strConn, "State", strQuery);
                ddlState.DataSource = oDS;
                ddlState.DataTextField = "NAME";
                ddlState.DataValueField = "ID";
                ddlState.DataBind();
                // Index 0 is this placeholder, which is why btnGetSPR_Click requires SelectedIndex
                // > 0.
                ddlState.Items.Insert(0, "Select State");
            }


            strQuery = "select distinct Year from pdate order by Year";
            ddlYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlYear.DataTextField = "Year";
            ddlYear.DataValueField = "Year";
            ddlYear.DataBind();
            ddlYear.SelectedValue = DateTime.Now.Year.ToString();

            strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
            ddlMonth.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlMonth.DataTextField = "monthname";
            ddlMonth.DataValueField = "month";
            ddlMonth.DataBind();
            // The month value is the month number without padding, for example 3 for March, so it
            // must match pdate's month column to preselect.
            ddlMonth.SelectedValue = DateTime.Now.Month.ToString();

        }
    }

    private void fillDataGrid()
    {
        Session["ErrorLocation"] = "SCHEMEMASTER ASPX.CS, FillDataGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";

        DataSet oDS1 = new DataSet();
        try
        {
            oDS.Clear();
            con.Open();
          
            OdbcDataAdapter odpData;
            // Built from the displayed month name and year, for example "01-March-2024", and
            // parsed with DateTime.Parse to find the month's last day, here 2024-03-31.
            string strFromDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            DateTime LastDate = LastDayOfMonthFromDateTime(DateTime.Parse(strFromDate.ToString()));
            string strToDate = LastDate.ToString("yyyy-MM-dd");
            
            string strFetchDetails = "";

            // The CASE keeps the part of the name before the first ';': for "ABC;2" charindex is 4
            // and SUBSTRING(Name,0,4) yields "ABC", which is compared to the SPR. Parameters bind
            // by position, state first, then SPR.
            strFetchDetails = "Select SCHEMEMASTER.* from SCHEMEMASTER where exists (select 1 from dbo.AreaParentList where AreaParentId like ('%' + ? + '%') and SchemeArea like '%' + Areaid + '%') and ToDate >= '" + strFromDate + "' and ToDate <= '" + strToDate + "' and case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end = ? and ValidatedOn is Null and isnull(groupscheme,'false') <> 1";

            odpData = new OdbcDataAdapter(strFetchDetails, con);
            odpData.SelectCommand.CommandTimeout = 0;
            odpData.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue);
            odpData.SelectCommand.Parameters.AddWithValue("@SPR", ddlSPR.SelectedValue);
            odpData.Fill(oDS, "SCHEMEMASTER");
            odpData.Dispose();
            oDS.AcceptChanges();


            // Same filter but ValidatedOn is not null, returning only names for the read-only list
            // of schemes already validated.
            strFetchDetails = "Select Name as ValidatedScheme from SCHEMEMASTER where exists (select 1 from dbo.AreaParentList where AreaParentId like ('%' + ? + '%') and SchemeArea like '%' + Areaid + '%') and ToDate >= '" + strFromDate + "' and ToDate <= '" + strToDate + "' and case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end = ? and ValidatedOn is not Null and isnull(groupscheme,'false') <> 1";

            odpData = new OdbcDataAdapter(strFetchDetails, con);
            odpData.SelectCommand.CommandTimeout = 0;
            odpData.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue);
            odpData.SelectCommand.Parameters.AddWithValue("@SPR", ddlSPR.SelectedValue);
            odpData.Fill(oDS1, "SCHEMEMASTER");
            odpData.Dispose();
            oDS1.AcceptChanges();


            con.Close();
            Session["ErrorPosition"] = "After Checking CheckBox";

            grdControl.DataSource = oDS.Tables["SCHEMEMASTER"];
            grdControl.DataBind();

            grdValidatedScheme.DataSource = oDS1;
            grdValidatedScheme.DataBind();

            // Runs after binding, because it reads the controls created for each bound row.
            ShowFavCheckbox(grdControl);
        }
        catch (OdbcException odbcExp)
        {
            exp.WriteToLog("ValidateScheme ASPX.CS, FillDataGrid Function", odbcExp.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    private void iterateGrid()
    {
        Session["ErrorLocation"] = "ValidateScheme ASPX.CS, IterateGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcCommand objCmd;
        string strActivity;
        bool validate;

        // A local connection that hides the field, so this method does not depend on the field's
        // state.
        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        try
        {
            con.Open();
            foreach (DataGridItem dgItem in grdControl.Items)
            {
                CheckBox chkBox = (CheckBox)dgItem.FindControl("chkbox");
                Label lblLabel = (Label)dgItem.FindControl("lblID");
                validate = chkBox.Checked == true;
                if (validate)
                {
                    // The ValidatedOn is null condition keeps the first validation time and user
                    // when an already validated row is saved again.
                    strActivity = "update schememaster set ValidatedOn=getdate(), ValidatedByUser=? where id=? and ValidatedOn is null";
                    
                    valuesAfterOperation = "After Inserted Record From SCHEMEMASTER With ControlId=" + lblLabel.Text;
                }
                else
                {
                    // Unchecked rows are cleared unconditionally, turning a validated scheme back
                    // to unvalidated.
                    strActivity = "update schememaster set ValidatedOn=NULL, ValidatedByUser=NULL where id=? ";
                    valuesAfterOperation = "After Inserted Record From SCHEMEMASTER With ControlId=" + lblLabel.Text;
                }

                // A failure is caught per row, so one bad row is logged and the loop goes on with
                // the rest.
                try
                {

                    objCmd = new OdbcCommand(strActivity, con);
                    // The login id parameter is added first because ODBC binds ? markers by
                    // position, and ValidatedByUser comes before id.
                    if (validate)
                    {
                        objCmd.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                    }
                    objCmd.Parameters.AddWithValue("@Id", lblLabel.Text);
                    objCmd.ExecuteNonQuery();
                    // The audit entry is written only after the update succeeds; a failed update
                    // skips it.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    objCmd.Dispose();
                }
                catch (OdbcException odbcExp)
                {
                    exp.WriteToLog("ValidateScheme ASPX.CS, IterateGrid Function", odbcExp.ToString());
                }
                Session["ErrorPosition"] = "After Insert Into SCHEMEMASTER in ValidateScheme page";
            }
            con.Close();
        }
        catch (OdbcException odbcExp)
        {
            exp.WriteToLog("ValidateScheme ASPX.CS, IterateGrid Function", odbcExp.ToString());
        }
    }

    /// <summary>
    /// Saves first, then reloads, so newly validated schemes move from grdControl to
    /// grdValidatedScheme.
    /// </summary>
    public void btnUpdate_Click(object sender, EventArgs e)
    {
        iterateGrid();
        fillDataGrid();
    }

    /// <summary>
    /// Goes to the first of the month, adds a month, and subtracts a day; 2024-02-10 gives
    /// 2024-02-01, then 2024-03-01, then 2024-02-29.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
        return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Index 0 is the "Select SPR" placeholder, so a real SPR must be chosen.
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

    public void ShowFavCheckbox(DataGrid grdControl)
    {
        Label lblValidatedOn;
        CheckBox chkBox;
        string strFromDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
        DateTime LastDate = LastDayOfMonthFromDateTime(DateTime.Parse(strFromDate.ToString()));
        string strToDate = LastDate.ToString("yyyy-MM-dd");

        string strCountOfRecord = "Select * from SCHEMEMASTER Where ToDate >= '" + strFromDate + "' and ToDate <= '" + strToDate + "' and isnull(groupscheme,'false') <> 1";
        string mRecordCount = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strCountOfRecord);

        // Checks the box for rows whose ValidatedOn label has text; it never unchecks, so other
        // rows keep their current state.
        for (int i = 0; i < grdControl.Items.Count; i++)
        {
            DataGridItem item = grdControl.Items[i];
            lblValidatedOn = (Label)item.FindControl("lblValidatedOn");
            chkBox = (CheckBox)item.FindControl("chkbox");
            if (lblValidatedOn != null && lblValidatedOn.Text != "")
            {
                chkBox.Checked = true;
            }
        }

    }

    protected void btnGetSPR_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        // Both grids are emptied first so results for a previous state or SPR are not left on
        // screen.
        grdControl.DataSource = null;
        grdControl.DataBind();
        grdValidatedScheme.DataSource = null;
        grdValidatedScheme.DataBind();
        try
        {
            if (ddlState.SelectedIndex > 0)
            {
                con.Open();
                string strFromDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
                DateTime LastDate = LastDayOfMonthFromDateTime(DateTime.Parse(strFromDate.ToString()));
                string strToDate = LastDate.ToString("yyyy-MM-dd");

                // Lists each distinct name prefix before ';' among the state's schemes ending in
                // the selected month; these prefixes are the SPR values fillDataGrid matches.
                strQuery = "SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end as Name FROM SCHEMEMASTER,(select Areaid from dbo.AreaParentList where AreaParentId like ('%' + ? + '%')) as Area where SchemeArea like '%' + Area.Areaid + '%' and ToDate >= '" + strFromDate + "' and ToDate <= '" + strToDate + "' and isnull(groupscheme,'false') <> 1 order by name";
                DataSet dsSPR = new DataSet();
                OdbcDataAdapter da = new OdbcDataAdapter(strQuery, con);
                da.SelectCommand.CommandTimeout = 0;
                da.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue);
                da.Fill(dsSPR);
                ddlSPR.DataSource = dsSPR;
                ddlSPR.DataTextField = "Name";
                ddlSPR.DataValueField = "Name";
                ddlSPR.DataBind();
                // The placeholder at index 0 is what btnGo_Click checks against.
                ddlSPR.Items.Insert(0, "Select SPR");
            }
            else
            {
                lblErrorMsg.Text = "Please select State.";
                // The finally block still runs, but the connection was never opened here, so it
                // does nothing.
                return;
            }
        }
        catch (OdbcException odbcExp)
        {
            exp.WriteToLog("ValidateScheme ASPX.CS, btnGetSPR_Click Function", odbcExp.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }
    protected void chkAll_CheckedChanged(object sender, EventArgs e)
    {
        foreach (DataGridItem  dgItem in grdControl.Items)
        {
            CheckBox chkBox = (CheckBox)dgItem.FindControl("chkbox");
            // Every row takes the header box's state; the change is saved only when update is
            // pressed.
            chkBox.Checked = chkAll.Checked;
        }

    }
    
}
