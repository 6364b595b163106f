/*
 * Lists schemes for a chosen state, scheme name and month, and lets the user record an upload date
 * for each one. The state dropdown's columns come from a configured area level. The scheme-name
 * dropdown is built from schemes in that state whose end date falls in the chosen month. The grid
 * lists the matching schemes and locks rows that already have a date. On update, each unlocked row
 * with a date is written to SCHEMEMASTER and audited, then the grid is reloaded.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.Data;

public partial class SchemeUploadDate : System.Web.UI.Page
{
    /// <summary>
    /// Shared by fillDataGrid, which clears it and refills its SCHEMEMASTER table for the grid.
    /// </summary>
    DataSet oDS = new DataSet();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    String valuesAfterOperation = "";
    string strQuery = "";
    string strFromDate = "";
    string strToDate = "";

    string strLoginId;
    string strConn;
    /// <summary>
    /// Created on each load from the configured connection string; fillDataGrid and btnGetSPR_Click
    /// open and close it.
    /// </summary>
    OdbcConnection con;

    

    private void Page_Load(object sender, System.EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        con = new OdbcConnection(strConn.Trim());

        strLoginId = (string)Session["LoginId"];
     
        if (!this.Page.IsPostBack)
        {
            // The settings row pdistributorstate gives a sequence number, and its LevelName names
            // the area level whose columns are read below.
            strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";

            string percent;

             percent = objGen.ReturnScaler(strConn, strQuery);

            if (percent == "")
            {
                lblErrorMsg.Text = "Required settings are blank.";
            }
            else
            {
                lblState.Text = percent + " : ";

                // A level name L selects column LID as the ID and L as the NAME from
                // AreaLevelMaster. Rows with a null LID are skipped.
                strQuery = "select distinct " + percent + "ID as ID," + percent + " as NAME from AreaLevelMaster where " + percent + "ID is not null order by " + percent;

                DataSet oDS;
                oDS = objGen.FillCombo(strConn, "Satte", strQuery);
                ddlState.DataSource = oDS;
                ddlState.DataTextField = "NAME";
                ddlState.DataValueField = "ID";
                ddlState.DataBind();
                // The placeholder at index 0 means SelectedIndex > 0 indicates a real state.
                ddlState.Items.Insert(0, "Select State");
            }
                       
            strQuery = "select distinct Year from pdate order by Year";

            ddlYear.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlYear.DataTextField = "Year";
            ddlYear.DataValueField = "Year";
            ddlYear.DataBind();
            // Year and month default to the current date; month items use the month number as
            // value and the month name as text.
            ddlYear.SelectedValue = DateTime.Now.Year.ToString();

            strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";

            ddlMonth.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlMonth.DataTextField = "monthname";
            ddlMonth.DataValueField = "month";
            ddlMonth.DataBind();
            ddlMonth.SelectedValue = DateTime.Now.Month.ToString();


        }
    }

    void fillDataGrid()
    {

        Session["ErrorLocation"] = "SchemeUploadDate ASPX.CS, FillDataGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {

            oDS.Clear();

            con.Open();

            OdbcDataAdapter myCommand;

            String strMonthYear, strCurrDate, strFutureDate;

            // Builds "01-<month name>-<year>" from the selected texts. This is the start of the
            // month range, and its last day is the end.
            strMonthYear = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();

            DateTime lastDayOfMonth = LastDayOfMonthFromDateTime(DateTime.Parse(strMonthYear.ToString()));

            strCurrDate = lastDayOfMonth.ToString("yyyy-MM-dd");

            strQuery = "";

            // Matches schemes whose SchemeArea contains any area id listed under the selected
            // state and whose ToDate falls in the month. The part of the name before the first ';'
            // must equal the chosen scheme name, and only uploaded, non-group schemes are kept.
            strQuery = "Select SCHEMEMASTER.* from SCHEMEMASTER,(select Areaid from dbo.AreaParentList where AreaParentId like ('%' + ? + '%')) as Area where SchemeArea like '%' + Area.Areaid + '%' and ToDate >= '" + strMonthYear + "' and ToDate <= '" + strCurrDate + "' and case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end = ? and UploadFlag='true' and isnull(groupscheme,'false') <> 1";

            myCommand = new OdbcDataAdapter(strQuery, con);
            myCommand.SelectCommand.Parameters.AddWithValue("@AreaParentId", ddlState.SelectedValue);
            myCommand.SelectCommand.Parameters.AddWithValue("@Name", ddlSPR.SelectedValue);
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(oDS, "SCHEMEMASTER");

            myCommand.Dispose();
            oDS.AcceptChanges();
            con.Close();

            Session["ErrorPosition"] = "After Checking CheckBox";
            grdControl.DataSource = oDS.Tables["SCHEMEMASTER"];
            grdControl.DataBind();
            // Must run after DataBind, since it reads the text boxes the grid has just created.
            ShowFavCheckbox(grdControl);


        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeUploadDate ASPX.CS, FillDataGrid Function", ex.ToString());
        }

        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }

    }

    /// <summary>
    /// Only rows whose date box is enabled and not blank are written, so rows that already had a
    /// date stay unchanged. Each row has its own try, so one failed update is logged and the
    /// remaining rows are still processed.
    /// </summary>
    void iterateGrid()
    {
        Session["ErrorLocation"] = "SchemeUploadDate ASPX.CS, IterateGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcCommand myCommand;

        string strQry = string.Empty;
        string uploadedOn = string.Empty;
        string rowId = string.Empty;

        OdbcConnection scon = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].Trim());

        try
        {
            scon.Open();

            foreach (DataGridItem myItem in grdControl.Items)
            {

                TextBox txt = (TextBox)myItem.FindControl("txtValidatedOn");
                Label lblID = (Label)myItem.FindControl("lblID");

                strQry = string.Empty;

                if (txt.Enabled == true)
                {
                    // strQry is cleared for each row, so a blank or locked row sends no update.
                    if (txt.Text.Trim() != "")
                    {                     
                            strQry = "update schememaster set UploadedOn=?, UploadedByUser=? where id=?";
                            uploadedOn = txt.Text;
                            rowId = lblID.Text;
                            valuesAfterOperation = "After Inserted Record From SCHEMEMASTER With ControlId=" + lblID.Text; 
                    }
                }

                try
                {
                    if (strQry != string.Empty)
                    {

                        myCommand = new OdbcCommand(strQry, scon);
                        myCommand.Parameters.AddWithValue("@UploadedOn", uploadedOn);
                        // A missing LoginId is stored as an empty string.
                        myCommand.Parameters.AddWithValue("@UploadedByUser", strLoginId ?? string.Empty);
                        myCommand.Parameters.AddWithValue("@Id", rowId);
                        myCommand.ExecuteNonQuery();
                        // One audit entry is written per row that was updated.
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        myCommand.Dispose();
                    }

                }
                catch (OdbcException ex)
                {
                    exp.WriteToLog("SchemeUploadDate ASPX.CS, IterateGrid Function", ex.ToString());
                }

                Session["ErrorPosition"] = "After Insert Into SchemeUploadDate";

            }


            scon.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeUploadDate ASPX.CS, IterateGrid Function", ex.ToString());
        }
    }

    /// <summary>
    /// The grid is reloaded after saving, so newly dated rows come back locked.
    /// </summary>
    public void btnUpdate_Click(object sender, System.EventArgs e)
    {
        iterateGrid();
        fillDataGrid();
    }

    /// <summary>
    /// Moves to the first of the month, adds one month and steps back a day. For example, 15 Feb
    /// 2024 becomes 1 Feb, then 1 Mar, then 29 Feb 2024.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
        return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
    }


    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Index 0 is the "Select SPR" placeholder, so a scheme name must be chosen before the grid
        // is filled.
        if (ddlSPR.SelectedIndex > 0)
        {
            lblErrorMsg.Text = "";
            fillDataGrid();            
            btnUpdate.Enabled = true;
        }
        else
        {
            lblErrorMsg.Text = "Please select SPR.";
        }
    }

    /// <summary>
    /// Disables the date box on each grid row that already shows a date, so only blank rows can be
    /// edited.
    /// </summary>
    public void ShowFavCheckbox(DataGrid grdControl)
    {
        String strMonthYear, strCurrDate, msgStatus;

        strMonthYear = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();

        DateTime lastDayOfMonth = LastDayOfMonthFromDateTime(DateTime.Parse(strMonthYear.ToString()));

        strCurrDate = lastDayOfMonth.ToString("yyyy-MM-dd");

        strQuery = "Select * from SCHEMEMASTER Where ToDate >= '" + strMonthYear + "' and ToDate <= '" + strCurrDate + "' and isnull(groupscheme,'false') <> 1";

        msgStatus = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        for (int i = 0; i < grdControl.Items.Count; i++)
        {

            DataGridItem myItem = grdControl.Items[i];

            Label lblID = (Label)myItem.FindControl("lblName");
            TextBox txt = (TextBox)myItem.FindControl("txtValidatedOn");

            if (txt.Text != "" && txt != null)
            {
                txt.Enabled = false;
            }         
        }


    }

    protected void btnGetSPR_Click(object sender, EventArgs e)
    {
        String strMonthYear, strCurrDate;

        strMonthYear = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();

        DateTime lastDayOfMonth = LastDayOfMonthFromDateTime(DateTime.Parse(strMonthYear.ToString()));

        strCurrDate = lastDayOfMonth.ToString("yyyy-MM-dd");

        lblErrorMsg.Text = "";
        // Clears the grid so rows from an earlier scheme name are not shown with the new list.
        grdControl.DataSource = null;
        grdControl.DataBind();

        try
        {
            if (ddlState.SelectedIndex > 0)
            {
                con.Open();

                // Lists distinct scheme-name prefixes. SUBSTRING from 0 returns one character
                // fewer than its length, which keeps the part before the ';'. For example, "ABC;X"
                // has ';' at 4, and SUBSTRING(Name,0,4) gives "ABC".
                strQuery = "SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end as Name FROM SCHEMEMASTER,(select Areaid from dbo.AreaParentList where AreaParentId like ('%' + ? + '%')) as Area where SchemeArea like '%' + Area.Areaid + '%' and ToDate >= '" + strMonthYear + "' and ToDate <= '" + strCurrDate + "' and UploadFlag='true' and isnull(groupscheme,'false') <> 1 order by name";

                DataSet ds = new DataSet();

                OdbcDataAdapter da = new OdbcDataAdapter(strQuery, con);
                da.SelectCommand.Parameters.AddWithValue("@AreaParentId", ddlState.SelectedValue);

                da.SelectCommand.CommandTimeout = 0;

                da.Fill(ds);

                ddlSPR.DataSource = ds;
                ddlSPR.DataTextField = "Name";            ddlSPR.DataValueField = "Name";
                ddlSPR.DataBind();
                // The placeholder at index 0 is what btnGo_Click checks against.
                ddlSPR.Items.Insert(0, "Select SPR");
                con.Close();

            }
            else
            {
                lblErrorMsg.Text = "Please select State.";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeUploadDate ASPX.CS, btnGetSPR_Click Function", ex.ToString());
        }

    }
}
