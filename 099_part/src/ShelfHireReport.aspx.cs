/*
 * Produces a shelf hire report filtered by date range, region, state and user. On first load it
 * reads from Settings which area levels act as region and state, and keeps those column names in
 * ViewState for postbacks. It sets the dates to the first of the current month through today and
 * fills the three list boxes. Changing regions refills states limited to them. btnGo_Click runs
 * prShelfHireDetails and shows an encoded HTML table, keeping the DataSet and an HTML criteria
 * summary in Session. btnExport_Click writes those to an .xls file and opens it in a popup.
 */
using Ionic.Zip;
using System;
using System.Data;
using System.Configuration;
using System.Drawing;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.SqlClient;



public partial class ShelfHireReport : System.Web.UI.Page
{

    #region variable
    OdbcConnection connOdbc;
    OdbcCommand cmdOdbc;
    Export export = new Export();
    GenClass genClass = new GenClass();
    string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
    string strQuery = string.Empty;
    string strLoginId = string.Empty;
    string strRegion = string.Empty;
    string strState = string.Empty;
    string strSRName = string.Empty;
    /// <summary>
    /// Level names used as column names in AreaLevelMaster. They are set only on first load;
    /// postbacks read the ViewState copies, because these fields start empty on every request.
    /// </summary>
    string regionToGet = string.Empty;
    string districtToGet = string.Empty;
    private string strCon = ConfigurationManager.AppSettings["ConnectionString"];
    #endregion

    #region Page Events


    protected void Page_Load(object sender, EventArgs e)
    {
        DateTime dt = System.DateTime.Today;
        try
        {

            // Can be null; the procedure call substitutes string.Empty.
            strLoginId = ((string)Session["LoginId"]);
            DataTable dtDefaults = new DataTable();

            connOdbc = new OdbcConnection(strCon);

            if (!this.Page.IsPostBack)
            {
                strRegion = genClass.getLabelName("Region");
                strState = genClass.getLabelName("State");

                // Get Region and State settings

                //get area level relevance settings
                strQuery = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceRegion')";
                // The returned level name is used directly as a column name. For a level "Zone",
                // getRegion reads the columns Zone and ZoneID.
                regionToGet = genClass.ReturnScaler(strCon, strQuery);
                ViewState["regionToGet"] = regionToGet;

                strQuery = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceState')";
                districtToGet = genClass.ReturnScaler(strCon, strQuery);
                ViewState["districtToGet"] = districtToGet;

                DateTime currentDate = DateTime.Now;
                DateTime dt1 = new DateTime(currentDate.Year, currentDate.Month, 1);

                Report rr = new Report();
                
                // Gives the first of the current month as day-month word-year. The day has no
                // leading zero, unlike txtToDate, which uses dd-MMM-yyyy.
                txtFromDate.Text = dt1.Day.ToString() + '-' + rr.getMonthInWords(dt1.Month) + '-' + dt1.Year.ToString();
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");

                // Order matters: getRegion uses the field set above and getState reads the
                // ViewState set above. No region is selected yet, so getState lists every state.
                getRegion();
                getState();

                getUser();

            }
           

        }
        catch (Exception ex)
        {
            // Only the exception message is logged, not the stack trace.
            export.WriteToLog("ShelfHirereport.aspx page, Page_Load function", ex.Message);
        }
    }

    /// <summary>
    /// Has no try block, so a failure here surfaces in Page_Load's catch. Page_Load is its only
    /// caller.
    /// </summary>
    protected void getRegion()
    {

         // Lists each distinct region id and name pair whose name is not blank, ordered by name.
         strQuery = "select distinct " + regionToGet  +"ID as ID," + regionToGet + " as Name "
+" from AreaLevelMaster where " + regionToGet  + " <> '' order by " + regionToGet;

            DataSet ds = new DataSet();

            ds = genClass.FillDictionary(strCon, strQuery);

            lstRegion.DataSource = ds;
            lstRegion.DataValueField = "ID";
            lstRegion.DataTextField = "Name";
            lstRegion.DataBind();


    }
    protected void getState()
    {
        string SelectedRegions = string.Empty;

        try
        {
            // The ViewState copies are read because the fields are empty on postback. If the keys
            // are missing, ToString throws and the failure is logged.
            string getDistrict = ViewState["districtToGet"].ToString();
            string getRegion = ViewState["regionToGet"].ToString();

            // Selected region ids become a quoted list, for example "'R1','R2'".
            foreach (ListItem li in lstRegion.Items)
            {
                if (li.Selected == true)
                {
                    SelectedRegions = SelectedRegions + "'" + li.Value + "',";

                }
            }
            
            if (!string.IsNullOrEmpty(SelectedRegions))
            {
                SelectedRegions = SelectedRegions.Substring(0, SelectedRegions.Length - 1);
            }
                //get states
            if (string.IsNullOrEmpty(SelectedRegions))
            {
                strQuery = "select distinct " + getDistrict + "ID as ID," + getDistrict + " as Name"
                    + " from AreaLevelMaster where " + getDistrict + " <> '' order by " + getDistrict;
            }
            else
            {
                // The region id column is named from the level name plus "ID", for example ZoneID.
                strQuery = "select distinct " + getDistrict + "ID as ID," + getDistrict + " as Name"
                + " from AreaLevelMaster where " + getDistrict + " <> ''" +
                   " and "+ getRegion + "ID in (" + SelectedRegions + ")" +
                " order by " + getDistrict;
            }
            

            DataSet ds = new DataSet();

            ds = genClass.FillDictionary(strCon, strQuery);

            lstState.DataSource = ds;
            lstState.DataValueField = "ID";
            lstState.DataTextField = "Name";
            lstState.DataBind();

        }
        catch (Exception ex)
        {
            export.WriteToLog("ShelfHireReport.aspx page, getState function", ex.Message);
        }
    }

    protected void getUser()
    {

        try
        {
            // ID and display text are the same SRName, so the selected values passed to the
            // procedure are the names themselves.
            strQuery = "select distinct SRName as ID,SRName as Name from ShelfHire where SRName <> '' order by SRName";

            DataSet ds = new DataSet();

            ds = genClass.FillDictionary(strCon, strQuery);

            lstUser.DataSource = ds;
            lstUser.DataValueField = "ID";
            lstUser.DataTextField = "Name";
            lstUser.DataBind();

        }
        catch (Exception ex)
        {
            export.WriteToLog("ShelfHireReport.aspx page, getUser function", ex.Message);
        }


    }

    /// <summary>
    /// Rebinding lstState replaces its items, so any states selected before this change are
    /// dropped.
    /// </summary>
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {

        getState();

    }
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {

    }



    protected void btnGo_Click(object sender, EventArgs e)
    {

        string region = string.Empty;
        string state = string.Empty;
        string user = string.Empty;
        string fromdate = string.Empty;
        string todate = string.Empty;

        DataSet dsResult = new DataSet();
        string reportcriteria = string.Empty;
        string selectedValues = string.Empty;

        string spDates = string.Empty;

        lblReport.Text = "";

        // Fill opens this closed connection itself and closes it again when done.
        OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            
            fromdate = txtFromDate.Text;
            todate = txtToDate.Text;

            Boolean validationPass = true;
            // Only emptiness is checked here; the date text is passed to the procedure as typed.
            if((string.IsNullOrEmpty(fromdate)) || (string.IsNullOrEmpty(todate)))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
                validationPass = false;
            }
             
            if (validationPass == true)
            {
                reportcriteria = reportcriteria + "<b>From Date:</b> " + fromdate;
                reportcriteria = reportcriteria + ", <b>To Date:</b> " + todate;
                lblErrorMsg.Text = string.Empty;

                // Region	
                selectedValues = string.Empty;
                reportcriteria = reportcriteria + ", <b>Region:</b>";
                foreach (ListItem prod in lstRegion.Items)
                {
                    if (prod.Selected == true)
                    {
                        region = region + "'" + prod.Value + "',";
                        selectedValues = selectedValues + prod.Text + ",";

                    }
                }

                // Selected values go into region as a quoted list and their texts into the
                // criteria. R1/North and R2/South give "'R1','R2'" and "[North,South],"; with none
                // selected the criteria says "All," and region stays "".
                if (region.Length > 0)
                {

                    region = region.Substring(0, region.Length - 1);
                    selectedValues = selectedValues.Substring(0, selectedValues.Length - 1);
                    reportcriteria = reportcriteria + "[" + selectedValues + "],";
                }
                else
                {
                    reportcriteria = reportcriteria + "All,";
                }
                selectedValues = string.Empty;

                //State
                reportcriteria = reportcriteria + ", <b>State:</b>";
                foreach (ListItem prod in lstState.Items)
                {
                    if (prod.Selected == true)
                    {
                        state = state + "'" + prod.Value + "',";
                        selectedValues = selectedValues + prod.Text + ",";
                    }
                }

                if (state.Length > 0)
                {

                    state = state.Substring(0, state.Length - 1);
                    selectedValues = selectedValues.Substring(0, selectedValues.Length - 1);
                    reportcriteria = reportcriteria + "[" + selectedValues + "],";
                }
                else
                {
                    reportcriteria = reportcriteria + "All,";
                }


                //User
                selectedValues = string.Empty;
                // Selected users go only into the procedure parameter; they are not added to the
                // criteria text.
                foreach (ListItem prod in lstUser.Items)
                {
                    if (prod.Selected == true)
                    {
                        user = user + "'" + prod.Value + "',";
                        selectedValues = selectedValues + prod.Text + ",";
                    }
                }

                if (user.Length > 0)
                {

                    user = user.Substring(0, user.Length - 1);
                    selectedValues = selectedValues.Substring(0, selectedValues.Length - 1);
                }

                selectedValues = string.Empty;


                SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"]);



                // The criteria is HTML and is later placed directly into the export's first row.
                reportcriteria = "<b>Shelf Hire Report</b><br>" + reportcriteria;

                // ODBC placeholders are positional, so the six parameters below must stay in this
                // order.
                string stmt = "set quoted_identifier off exec prShelfHireDetails ?,?,?,?,?,?";


                OdbcDataAdapter da = new OdbcDataAdapter(stmt, conn);
                da.SelectCommand.CommandTimeout = 0;
                da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                // Region, state and user are passed as quoted comma lists, or "" when nothing is
                // selected.
                da.SelectCommand.Parameters.AddWithValue("@Region", region);
                da.SelectCommand.Parameters.AddWithValue("@State", state);
                da.SelectCommand.Parameters.AddWithValue("@User", user);
                da.SelectCommand.Parameters.AddWithValue("@FromDate", fromdate);
                da.SelectCommand.Parameters.AddWithValue("@ToDate", todate);
                da.Fill(dsResult, "Data");


                // btnExport_Click reads this DataSet, so Go must run before Export.
                Session["dsShelfHireReport"] = dsResult;

                // Tables[0] is the "Data" table filled above.
                string htmlOutput = ConvertDataTableToHTMLReport(dsResult.Tables[0]);

                lblReport.Text = htmlOutput;

                Session["ShelfHireReportCriteria"] = reportcriteria;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ShelfHireReport.aspx page, btnGo_Click function", ex.Message);
        }

    }
    protected void btnClear_Click(object sender, EventArgs e)
    {
        lstRegion.ClearSelection();
        lstUser.ClearSelection();
        lstState.ClearSelection();

        // Clearing the dates means a later Go stops at the "Please select date" message until
        // dates are entered again.
        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;

        Session["dsShelfHireReport"] = null;

        lblErrorMsg.Text = string.Empty;
        lblReport.Text = string.Empty;

        Session["ShelfHireReportCriteria"] = null;


    }

    /// <summary>
    /// Writes one header row from the column names and one row per data row. Cell values are
    /// HTML-encoded; headers are not.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();
        string colHeading = string.Empty;
        string strColValue = string.Empty;

        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strHTMLBuilder.Append("<tr class=\"TableHeader\">");

        //Write Coloumns
        for (int i = 0; i < dt.Columns.Count; i++)
        {
            colHeading = dt.Columns[i].ColumnName;
            if (colHeading.Contains("{") && colHeading.Contains("}"))
            {
                // Removes IndexOf('}') + 1 characters starting at the '{'. For a heading that
                // begins with the brace block, such as "{1}Qty", that removes exactly "{1}" and
                // leaves "Qty".
                colHeading = colHeading.Remove(colHeading.IndexOf('{'), colHeading.IndexOf('}') + 1);
            }

            strHTMLBuilder.Append("<td>" + colHeading + "</td>");
        }

        strHTMLBuilder.Append("</tr>");



        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr  class=\"TableCell\">");

            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strColValue = dt.Rows[i][j].ToString();

                strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(strColValue) + "</td>");
            }

            strHTMLBuilder.Append("</tr>");
        }
        

        strHTMLBuilder.Append("</table>");

        return strHTMLBuilder.ToString();

    }




    protected void btnExport_Click(object sender, EventArgs e)
    {

        // Null until Go succeeds in this session, or after Clear; in that case the click does
        // nothing.
        DataSet ds = (DataSet)Session["dsShelfHireReport"];

        string extn = string.Empty;


        try
        {


            if (ds != null)
            {
                string reportName = ShelfHireReportId.Value.ToString();

                string htmlOutput = ConvertDataTableToHTML(ds.Tables[0], reportName);

                string exportTo = "ShelfHireReport";

                string fileFullPath = string.Empty;
                string strScript = string.Empty;

                // The name is the session UserName, an underscore, the empty extn, another
                // underscore and a timestamp in yyyyMMMddhhmmss. hh is the 12-hour clock, so
                // morning and evening exports at the same clock time map to the same name.
                exportTo = Session["UserName"] + "_" + extn + "_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + ".xls";

                fileFullPath = Server.MapPath(exportTo);

                // A same-named earlier export, from the same user and timestamp, is deleted so the
                // append below starts a fresh file.
                if (File.Exists(fileFullPath))
                    File.Delete(fileFullPath);


                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                StreamWriter vw;

                vw = File.AppendText(fileFullPath);

                vw.WriteLine(htmlOutput);
                vw.Close();


                // A missing IsExcel entry makes ToString throw; the catch then logs it and no
                // popup opens.
                bool excel = Convert.ToBoolean(Session["IsExcel"].ToString());

                if (excel == true)
                {
                    genClass.SaveAsExcel(fileFullPath);
                }

                strScript = "<script language=JavaScript>window.open('" + exportTo + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // The key "clientScript" keeps the popup script from being registered twice in one
                // response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }

            }
        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, and otherwise the exception's
            // own message.
            export.WriteToLog("ShelfHireReport.aspx page, btnExport_Click function", (ex.InnerException ?? ex).Message);
        }


    }
    /// <summary>
    /// Builds the export table: a first row holding the Session criteria HTML as-is, a styled
    /// header row, then the data rows. Unlike ConvertDataTableToHTMLReport, cell values are written
    /// without HTML encoding.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();
        string colHeading = string.Empty;
        string strColValue = string.Empty;
        string reportCriteria = string.Empty;
        // Starts at 0, so the header loop covers every column.
        int leftColumnCount = 0;

        if (Session["ShelfHireReportCriteria"] != null)
        {
            reportCriteria = (string)Session["ShelfHireReportCriteria"];
        }

        
        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strHTMLBuilder.Append("<tr>" + reportCriteria + "</tr>");


        strHTMLBuilder.Append("<tr>");

        // add column names as header to the html string.
        for (int i = leftColumnCount; i < dt.Columns.Count; i++)
        {
            colHeading = dt.Columns[i].ColumnName;
            if (colHeading.Contains("{") && colHeading.Contains("}"))
            {
                // For a heading that begins with its brace block, such as "{1}Qty", this leaves
                // "Qty", the same as the on-screen table.
                colHeading = colHeading.Remove(colHeading.IndexOf('{'), colHeading.IndexOf('}') + 1);
            }
            strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + colHeading + "</td>");
           
        }

        strHTMLBuilder.Append("</tr>");



        //add rows in the rpeort
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr>");

            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strColValue = dt.Rows[i][j].ToString();
                //test for date
                DateTime result;

                // A value that parses as a date is written unchanged with a trailing space; any
                // other value is written unchanged.
                if (DateTime.TryParse(strColValue.Trim(), out result))
                {
                    strHTMLBuilder.Append("<td>" + strColValue + " </td>");
                }
                else
                {
                    strHTMLBuilder.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
                }
            }

            strHTMLBuilder.Append("</tr>");
        }
        //Close tags.

        strHTMLBuilder.Append("</table>");

        return strHTMLBuilder.ToString();

    }




    #endregion






}
