/*
 * Builds a quarter-by-quarter comparison between the current year and the year before, computed by
 * a stored procedure over ODBC. Page_Load opens one ODBC connection per request and reads the
 * starting month from the settings table. On first load it fills the quarter list with four
 * three-month spans, and fills the party and item lists, each headed by "All". btnGenerate_Click
 * turns the chosen span back into month numbers and derives the two date ranges. It passes them,
 * with the selected item and party, to FillReport, which fills a DataSet, records it and its
 * column count in session and returns the first table for the grid.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;

public partial class GrowthCompare : System.Web.UI.Page
{
    /// <summary>
    /// Opened in Page_Load and shared by FillReport and GetMyAttendance within the same request;
    /// OnUnload disposes it.
    /// </summary>
    OdbcConnection con;
    GenClass genObj = new GenClass();
    DataTable dtCr;
    string query;
    Export exp = new Export();
    DataSet dsCriteria;
    /// <summary>
    /// Month number (1-12) that starts the first quarter, read from settings on every request; the
    /// quarter loop reuses it and NextMonth as running cursors.
    /// </summary>
    int FirstMonth;
    int NextMonth;
    DataTable DataGrid1;
    string connection;
    /// <summary>
    /// Previous-year (L) and current-year (C) quarter bounds as dd-MMM-yyyy strings, set in
    /// btnGenerate_Click just before the procedure call.
    /// </summary>
    string LFromDate="";
    string LToDate="";
    string CFromDate="";
    string CToDate="";

    protected void Page_Load(object sender, EventArgs e)
    {
        connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // A timeout of 0 makes Open wait without limit.
        con.ConnectionTimeout = 0;
        con.Open();

        OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
       
        // The settings value must parse as an integer; a missing row or a non-number throws here
        // before any list is filled.
        FirstMonth = int.Parse(cmd.ExecuteScalar().ToString());
        // A quarter spans FirstMonth to FirstMonth+2, e.g. 4 gives Apr-Jun.
        NextMonth = FirstMonth + 2;
        if (!Page.IsPostBack)
        {
            // The blank entry at index 0 is what btnGenerate_Click rejects as no quarter chosen.
            ddlQuarter.Items.Insert(0, "");

            // Each pass adds one span and advances both cursors by three; with FirstMonth 4 the
            // list is Apr-Jun, Jul-Sep, Oct-Dec, then Jan-Mar from the wrap branch.
            for (int i = 1; i <= 4; i++)
            {
                if (NextMonth <= 12)
                {
                    ddlQuarter.Items.Insert(i, getMonth(FirstMonth) + "-" + getMonth(NextMonth));
                }
                else
                {

                    // The span crosses year end: NextMonth-2 recovers its start, and 12 minus the
                    // start gives the end month in the next year when the start is 11 (Nov-Jan);
                    // starts of 12 and 13 give 0 and -1, handled below.
                    FirstMonth = NextMonth - 2;
                    NextMonth = 12 - FirstMonth;

                    if (NextMonth == 0)
                    {
                        // Start 12: 12-12=0, so the end becomes 2, giving Dec-Feb.
                        NextMonth = NextMonth + 2;

                    }
                    if (NextMonth == -1)
                    {
                        // Start 13 means the cursor has passed December entirely: 12-13=-1, so the
                        // span restarts at 1 and 3, giving Jan-Mar.
                        FirstMonth = NextMonth + 2;
                        NextMonth = FirstMonth + 2;

                    }
                    ddlQuarter.Items.Insert(i, getMonth(FirstMonth) + "-" + getMonth(NextMonth));
                    if (NextMonth == 12)
                    {
                        FirstMonth = 0;
                        NextMonth = 0;
                    }

                }
                // Advance to the next span from the values just used, e.g. after Jan-Mar the
                // cursors become 4 and 6.
                FirstMonth = NextMonth + 1;
                NextMonth = NextMonth + 3;
            }       
                    query="select usermaster.name, customermaster.id from usermaster,customermaster where customermaster.userid=usermaster.id and usermaster.Type='4' order by Name";
                   
      
            dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
            dtCr = dsCriteria.Tables["Criteria"];
            // The item step below writes the same key, so after first load this session entry
            // holds the item table.
            Session["dtCra"] = dtCr;

            ddlParty.DataSource = dtCr;

            ddlParty.DataTextField = "Name";
            ddlParty.DataValueField = "Id";
            ddlParty.DataBind();
            // Inserted after binding so it sits at index 0; its value is the text All, which is
            // what reaches the procedure when it is selected.
            ddlParty.Items.Insert(0, "All");


            query = "";
            query ="select Name,Id from ItemMaster order by name";


           dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ITEM", query);
            dtCr = dsCriteria.Tables["ITEM"];
            Session["dtCra"] = dtCr;
            ddlItem.DataSource = dtCr;

            ddlItem.DataTextField = "Name";
            ddlItem.DataValueField = "Id";

            ddlItem.DataBind();
            ddlItem.Items.Insert(0, "All");
        }
    }
    
    protected override void OnUnload(EventArgs e)
    {
        // The connection lives for one request only and goes back to the pool here.
        if (con != null)
        {
            con.Dispose();
        }
        base.OnUnload(e);
    }

    protected void btnExit_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Maps 1-12 to a three-letter name; any other number gives an empty string.
    /// </summary>
    public String getMonth(int month)
    {
        String monthAct = "";
        switch (month)
        {
            case 1: monthAct = "Jan"; break;
            case 2: monthAct = "Feb"; break;
            case 3: monthAct = "Mar"; break;
            case 4: monthAct = "Apr"; break;
            case 5: monthAct = "May"; break;
            case 6: monthAct = "Jun"; break;
            case 7: monthAct = "Jul"; break;
            case 8: monthAct = "Aug"; break;
            case 9: monthAct = "Sep"; break;
            case 10: monthAct = "Oct"; break;
            case 11: monthAct = "Nov"; break;
            case 12: monthAct = "Dec"; break;
        }
        return monthAct;

    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
       
        // The selected text is a span such as Apr-Jun, or empty for the placeholder.
        if (ddlQuarter.SelectedItem.ToString() == "")
        {
            lblMessage.Text = "Select Quarter First";
            return;
        }
        else
        {  lblMessage.Text = "";

            string month = ddlQuarter.SelectedItem.ToString();
            // Span text is always a three-letter month, a dash and a three-letter month, so
            // characters 0-2 and 4-6 are the two names.
            string firstMonth=month.Substring(0,3);
            string lastMonth=month.Substring(4,3).ToString();

            DateTime lastDate;
            DateTime dtt = DateTime.Today;
            // The quarter starts on the 1st of its first month in the current year; three months
            // later minus one day is its last day, e.g. Apr gives 1 April to 30 June, and a Nov
            // start ends in January of the next year.
            DateTime fromDate = new DateTime(dtt.Year, getMonthInt(firstMonth), 1);
            CFromDate= fromDate.ToString("dd-MMM-yyyy");
             lastDate = fromDate.AddMonths(3);
            TimeSpan ts = new TimeSpan(24,0,0 );
           DateTime todate = lastDate.Subtract(ts);
           CToDate = todate.ToString("dd-MMM-yyyy");

           // The same span one year earlier gives the comparison period.
           DateTime LastsFromDate = new DateTime(DateTime.Today.Year-1, getMonthInt(firstMonth), 1);
           LFromDate = LastsFromDate.ToString("dd-MMM-yyyy");
           DateTime LastlastDate = LastsFromDate.AddMonths(3);
           TimeSpan ts1 = new TimeSpan(24, 0, 0);
           DateTime LasttodDate = LastlastDate.Subtract(ts1);
           LToDate = LasttodDate.ToString("dd-MMM-yyyy");

           Session["ErrorLocation"] = "Error in MonthlyDataSample.aspx.cs :btnDisplay_Click";
           Session["ErrorPosition"] = "Before calling stored proceedure";
           try 
           { 
              DataGrid1 = new DataTable();
               // ODBC call escape syntax with six positional placeholders; parameters bind in the
               // order they are added, so the Add calls below must follow the procedure's
               // parameter order and their names are not used for matching.
               OdbcCommand spCmd = new OdbcCommand("{call SP_OutletComparision(?, ?, ?, ?, ?, ?)}", con);
               spCmd.CommandType = CommandType.StoredProcedure;
               spCmd.Parameters.AddWithValue("@CFromDate", CFromDate);
               spCmd.Parameters.AddWithValue("@CToDate", CToDate);
               spCmd.Parameters.AddWithValue("@LFromDate", LFromDate);
               spCmd.Parameters.AddWithValue("@LToDate", LToDate);
               // Item and party send the selected Id, or All when the first entry is chosen.
               spCmd.Parameters.AddWithValue("@Item", ddlItem.SelectedValue.ToString());
               spCmd.Parameters.AddWithValue("@Party", ddlParty.SelectedValue.ToString());
               DataGrid1 = FillReport(spCmd);
               gridComparision.DataSource = DataGrid1;
               gridComparision.DataBind();
           } 
           catch (OdbcException exc) 
           {
               // Only ODBC errors are caught; they are logged and the grid keeps whatever it last
               // showed.
               exp.WriteToLog("btnDisplay_Click()", exc.ToString());
           }
               

        }

    }
    public DataTable GetMyAttendance(string strSP)
    {
        // The command text is EXEC followed by the given string, run on the shared connection.
        return FillReport(new OdbcCommand("EXEC " + strSP, con));
    }

    private DataTable FillReport(OdbcCommand selectCmd)
    {
       
        DataSet ds = new DataSet();
        Session["ErrorLocation"] = "Error in MonthlyDataSample.aspx.cs :GetMyAttendance Function";
        Session["ErrorPosition"] = "Before EXEC stored proc";
       

        try
        {
            OdbcDataAdapter da = new OdbcDataAdapter(selectCmd);
            // 0 lets the procedure run without a time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            Session["ErrorPosition"] = "After Fill()";
            // Kept in session so later requests can reach the result set and its column count.
            Session["IndentReport"] = ds;
            int globalColNo = ds.Tables[0].Columns.Count;
            Session["ColNo"] = globalColNo;

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GetMyAttendance Function", ex.ToString());
        }

        // Only the first result set is returned.
        return ds.Tables[0];
    }
    protected void ddlQuarter_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Inverse of getMonth; any other text gives 0.
    /// </summary>
    public int getMonthInt(string month)
    {
        int monthAct = 0;
        switch (month)
        {
            case "Jan": monthAct = 1; break;
            case "Feb": monthAct = 2; break;
            case "Mar": monthAct = 3; break;
            case "Apr": monthAct = 4; break;
            case "May": monthAct = 5; break;
            case "Jun": monthAct = 6; break;
            case "Jul": monthAct = 7; break;
            case "Aug": monthAct = 8; break;
            case "Sep": monthAct = 9; break;
            case "Oct": monthAct = 10; break;
            case "Nov": monthAct = 11; break;
            case "Dec": monthAct = 12; break;
        }
        return monthAct;

    }
}
