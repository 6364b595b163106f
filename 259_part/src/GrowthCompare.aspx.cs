/*
 * Builds a report comparing one quarter of the current year with the same quarter of the previous
 * year, for a chosen item and party. Page_Load opens an ODBC connection on every request and reads
 * the first month of the financial year from the settings table. On the first request it also
 * fills the quarter, party and item dropdowns. btnGenerate_Click turns the chosen quarter into two
 * date ranges, builds a stored-procedure call string and passes it to GetMyAttendance, which runs
 * it on the shared connection and binds the first result table to the grid. Page_Unload disposes
 * the connection.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class GrowthCompare : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    /// <summary>
    /// Opened in Page_Load on every request, used by GetMyAttendance while a button handler runs,
    /// and disposed in Page_Unload.
    /// </summary>
    OdbcConnection con;
    DataTable dtCr;
    string query;
    DataSet dsCriteria;
    Export exp = new Export();
    /// <summary>
    /// These hold the start and end month numbers (1–12) of the quarter currently being added to
    /// the dropdown.
    /// </summary>
    int FirstMonth;
    int NextMonth;
    DataTable DataGrid1;
    string connection;
    /// <summary>
    /// These hold the start and end dates of the previous-year quarter (L) and the current-year
    /// quarter (C), as "dd-MMM-yyyy" text passed to the stored procedure.
    /// </summary>
    string LFromDate;
    string LToDate;
    string CFromDate;
    string CToDate;


    protected void Page_Load(object sender, EventArgs e)
    {
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        con.ConnectionTimeout = 0;
        con.Open();

        OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);

        // The settings row with id FIRSTMONTH stores the month number in its name column, and it
        // must parse as an integer.
        FirstMonth = int.Parse(cmd.ExecuteScalar().ToString());
        NextMonth = FirstMonth + 2;

        if (!Page.IsPostBack)
        {
            ddlQuarter.Items.Insert(0, "");
            // Builds four "Mon-Mon" entries starting from the first month. For FIRSTMONTH 4 this
            // gives Apr-Jun, Jul-Sep and Oct-Dec, and FirstMonth and NextMonth then become 13 and
            // 15.
            for (int i = 1; i <= 4; i++)
            {
                if (NextMonth <= 12)
                {
                    ddlQuarter.Items.Insert(i, getMonth(FirstMonth) + "-" + getMonth(NextMonth));
                }
                else
                {
                    // Handles the quarter that runs past December. With 13 and 15, FirstMonth
                    // becomes 13 and NextMonth becomes 12-13 = -1, which resets them to 1 and 3,
                    // so the fourth entry is Jan-Mar.
                    FirstMonth = NextMonth - 2;
                    NextMonth = 12 - FirstMonth;
                    if (NextMonth == 0)
                        NextMonth += 2;
                    if (NextMonth == -1)
                    {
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


                // Moves on to the next three-month block: the start becomes one past the previous
                // end, and the end moves forward by three.
                FirstMonth = NextMonth + 1;
                NextMonth = NextMonth + 3;
            }

            // The party list contains users of Type '4' joined to their customer ids, and "All" is
            // inserted at index 0 of each list after binding.
            query = "select usermaster.name, customermaster.id from usermaster,customermaster where customermaster.userid=usermaster.id and usermaster.Type='4' order by Name";
            dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
            dtCr = dsCriteria.Tables["Criteria"];
            Session["dtCra"] = dtCr;
            ddlParty.DataSource = dtCr;
            ddlParty.DataTextField = "Name";
            ddlParty.DataValueField = "Id";
            ddlParty.DataBind();
            ddlParty.Items.Insert(0, "All");

            query = "";
            query = "select Name,Id from ItemMaster order by name";
            dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ITEM", query);
            dtCr = dsCriteria.Tables["ITEM"];
            // This overwrites the party table stored under the same session key a few lines above,
            // so only the item table stays in session.
            Session["dtCra"] = dtCr;
            ddlItem.DataSource = dtCr;
            ddlItem.DataTextField = "Name";
            ddlItem.DataValueField = "Id";
            ddlItem.DataBind();
            ddlItem.Items.Insert(0, "All");
           
        }
    }
    protected void Page_Unload(object sender, EventArgs e)
    {
        if (con != null)
            con.Dispose();
    }
    protected void btnExit_Click(object sender, EventArgs e)
    {
        
    }
    /// <summary>
    /// Turns a month number into its three-letter English name; any value outside 1–12 gives an
    /// empty string.
    /// </summary>
    public string getMonth(int month)
    {
        string MonthName="";
        int Month = month;
        switch (Month)
        {
            case 1:
                MonthName = "Jan";
                break;
            case 2:
                MonthName = "Feb";
                break;
            case 3:
                MonthName = "Mar";
                break;
            case 4:
                MonthName = "Apr";
                break;
            case 5:
                MonthName = "May";
                break;
            case 6:
                MonthName = "Jun";
                break;
            case 7:
                MonthName = "Jul";
                break;
            case 8:
                MonthName = "Aug";
                break;
            case 9:
                MonthName = "Sep";
                break;
            case 10:
                MonthName = "Oct";
                break;
            case 11:
                MonthName = "Nov";
                break;
            case 12:
                MonthName = "Dec";
                break;
            default:
                break;
        }
        return MonthName;
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // Index 0 of the quarter list is the blank entry inserted in Page_Load, so choosing it
        // stops generation.
        if (ddlQuarter.SelectedItem.ToString() == "")
        {
            lblMessage.Text = "Select Quarter First";
            return;
        }
        else
        {
            lblMessage.Text = "";
        }
        string Quart ;
        Quart= ddlQuarter.SelectedItem.ToString();
        // Each quarter entry has the form "Mon-Mon", so the first three characters are the
        // starting month.
        string MonthNamee=Quart.Substring(0,3);
        string MonthName1 = Quart.Substring(4,3);
        // Both ranges start on the first day of the starting month and end one day before three
        // months later. For "Apr-Jun" this gives 01-Apr to 30-Jun, in the current year and in the
        // previous year.
        System.DateTime firstDay = new System.DateTime(System.DateTime.Today.Year, getMonthInt(MonthNamee), 1);
        CFromDate = firstDay.ToString("dd-MMM-yyyy");
        System.DateTime nextQuarter = firstDay.AddMonths(3);
        System.TimeSpan headstart = new System.TimeSpan(24, 0, 0);
        System.DateTime HowLong = nextQuarter.Subtract(headstart);
        CToDate = HowLong.ToString("dd-MMM-yyyy");
        System.DateTime firstDay1 = new System.DateTime(System.DateTime.Today.Year - 1, getMonthInt(MonthNamee), 1);
        LFromDate = firstDay1.ToString("dd-MMM-yyyy");
        System.DateTime nextQuarter1 = firstDay1.AddMonths(3);
        System.TimeSpan headstart1 = new System.TimeSpan(24, 0, 0);
        System.DateTime HowLong1 = nextQuarter1.Subtract(headstart1);
        LToDate = HowLong1.ToString("dd-MMM-yyyy");  
        Session["ErrorLocation"] = "Error in MonthlyDataSample.aspx.cs :btnDisplay_Click";
        Session["ErrorPosition"] = "Before calling stored proceedure";
        try
        {
            DataGrid1 = new DataTable();

            // The arguments are passed in this order: current range, previous range, item id and
            // party id. Single quotes are doubled in the dropdown values before they are placed
            // inside the quoted call text.
            DataGrid1 = GetMyAttendance("SP_OutletComparision '" + CFromDate + "','" + CToDate + "','" + LFromDate + "','" + LToDate + "','" + ddlItem.SelectedValue.ToString().Replace("'", "''") + "','" + ddlParty.SelectedValue.ToString().Replace("'", "''") + "'");
            gridComparision.DataSource = DataGrid1;
            gridComparision.DataBind();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnDisplay_Click()", ex.ToString());
        }
    }
    public DataTable GetMyAttendance(string strSP)
    {
        Session["ErrorLocation"] = "Error in MonthlyDataSample.aspx.cs :GetMyAttendance Function";
        Session["ErrorPosition"] = "Before EXEC stored proc";
        DataSet myDataSet = new DataSet();

        try
        {   
            // The call string is prefixed with EXEC and run on the connection opened in Page_Load.
            // The command timeout of 0 removes the time limit.
            System.Data.Odbc.OdbcDataAdapter da = new System.Data.Odbc.OdbcDataAdapter("EXEC " + strSP, con);

            da.SelectCommand.CommandTimeout = 0;
            da.Fill(myDataSet);
            Session["ErrorPosition"] = "After Fill()";
            // Stores the whole result set and its first table's column count in session for other
            // pages to read.
            Session["IndentReport"] = myDataSet;
            int oo = myDataSet.Tables[0].Columns.Count;
            Session["ColNo"] = oo;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GetMyAttendance Function", ex.ToString());
        }
        return (myDataSet.Tables[0]);
    }
    protected void ddlQuarter_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// The reverse of getMonth: turns a three-letter, case-sensitive month name into 1–12, and
    /// returns 0 for anything else.
    /// </summary>
    public int getMonthInt(string month)
    {
        int MonthName = 0;
        string Month = month;
        switch (Month)
        {
            case "Jan":
                MonthName = 1;
                break;
            case "Feb":
                MonthName = 2;
                break;
            case "Mar":
                MonthName = 3;
                break;
            case "Apr":
                MonthName = 4;
                break;
            case "May":
                MonthName = 5;
                break;
            case "Jun":
                MonthName = 6;
                break;
            case "Jul":
                MonthName = 7;
                break;
            case "Aug":
                MonthName = 8;
                break;
            case "Sep":
                MonthName = 9;
                break;
            case "Oct":
                MonthName = 10;
                break;
            case "Nov":
                MonthName = 11;
                break;
            case "Dec":
                MonthName = 12;
                break;
            default:
                break;
        }
        return MonthName;
    }
}
