/*
 * Shows the 9 LTR shipment summary for the current month up to today, produced by SP_9LtrShipment
 * through SqlClient. Page_Load derives today's day, month and year and the month's day count.
 * btnDisplay_Click passes these values to GetMyAttendance, which fills a DataSet, keeps it and its
 * column count in session and returns the first table for dgAttendance. The grid's ItemDataBound
 * handler right-aligns the value columns. Button2_Click exports to Excel from the session copy, so
 * a display must come first. Button1_Click reruns the procedure through createTextFile and streams
 * the rows as a CSV attachment.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Text;
using System.Configuration;

/// <summary>
/// 9 LTR Shipment Summary report
/// </summary>
public partial class _9LTRSummary: System.Web.UI.Page
{
    protected Header Header1;
    protected System.Web.UI.WebControls.Label Label6;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label Label4;
    protected System.Web.UI.WebControls.DropDownList ddlbToDateYear;
    protected System.Web.UI.WebControls.DropDownList ddlbToDateMonth;
    protected System.Web.UI.WebControls.DropDownList ddlbToDateDay;
    protected System.Web.UI.WebControls.Label lblDate;
    protected System.Web.UI.WebControls.Button btnDisplay;
    protected System.Web.UI.WebControls.Button Button2;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.WebControls.DataGrid dgAttendance;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    protected Label Label2;

    /// <summary>
    /// Column count of the last result, mirrored into Session["ColNo"] for the Excel export.
    /// </summary>
    private int Colno;
    /// <summary>
    /// Days in the current month, sent as the fourth procedure argument.
    /// </summary>
    private int daysInMonth;
    private int day;
    private int year;
    private int Remain;
    private int month;
    DateTime tillDate;
    DateTime fromDate;
    Export exp = new Export();
    string connection;
    /// <summary>
    /// Table last bound to dgAttendance; dgAttendance_ItemDataBound reads its column count, so it
    /// must be assigned before DataBind runs.
    /// </summary>
    DataTable DataGrid1;


    /// <summary>
    /// Typed access to the profile object of the current request.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }

    /// <summary>
    /// Typed access to the running application instance, cast to the application class.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }
    private void Page_Load(object sender, System.EventArgs e)
    {
        // The company name from session also heads both exports.
        Label6.Text = (string)Session["CompName"];
        connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        year = System.DateTime.Today.Year;
        day = System.DateTime.Today.Day;
        month = System.DateTime.Today.Month;

        // February gets 29 days when the year divides by 4 and 28 otherwise; other months use
        // fixed counts, e.g. month 4 gives 30.
        Remain = year % 4;
        if (Remain == 0 && month == 2)
        {
            daysInMonth = 29;
        }
        if (Remain != 0 && month == 2)
        {
            daysInMonth = 28;
        }
        if (month == 1 || month == 3 || month == 5 || month == 7 ||
            month == 8 || month == 10 || month == 12)
        {
            daysInMonth = 31;
        }
        if (month == 4 || month == 6 || month == 9 || month == 11)
        {
            daysInMonth = 30;
        }

        if (!Page.IsPostBack)
        {
            ToDateFillYear();
            ToDateFillMonth();
            ToDateFillDay();
            
            lblDate.Text = "FOR THE MONTH OF " + System.DateTime.Today.ToString("MMM-yyyy") + " Till " + System.DateTime.Today.ToString("dd-MMM-yyyy");
   
        }

    }

    public DataTable GetMyAttendance(string strSP)
    {
        DataSet ds = new DataSet();
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :GetMyAttendance Function";
        Session["ErrorPosition"] = "Before EXEC stored proc";

        try
        {
            // Runs EXEC plus the given text on a new SqlClient connection built from the
            // SqlConnectionString setting; a timeout of 0 removes the limit on the procedure.
            SqlDataAdapter da = new SqlDataAdapter("EXEC " + strSP, connection);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            // The whole DataSet is kept for Button2_Click's Excel export.
            Session["ds"] = ds;
            Session["ErrorPosition"] = "After EXEC stored proc";
            Colno = ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GetMyAttendance()", ex.ToString());
        }

        // Only the first result set is returned.
        return ds.Tables[0];
    }
    private void ToDateFillYear()
    {
    }
    private void ToDateFillMonth()
    {
    }
    private void ToDateFillDay()
    {  
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        // Attaches the click, data-bound and Load handlers before the base initialisation runs.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnDisplay.Click += new System.EventHandler(this.btnDisplay_Click);
        this.Button2.Click += new System.EventHandler(this.Button2_Click);
        this.Button1.Click += new System.EventHandler(this.Button1_Click);
        this.dgAttendance.ItemDataBound += new DataGridItemEventHandler(dgAttendance_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void btnDisplay_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :btnDisplay_Click";
        Session["ErrorPosition"] = "Before calling stored proceedure";
        try 
        {

            lblDate.Text = "FOR THE MONTH OF " + DateTime.Today.ToString("MMM-yyyy") + " Till " + DateTime.Today.ToString("dd-MMM-yyyy");
           

            DataGrid1 = new DataTable();

            // Arguments are today's day, month and year and the month's length, e.g. on the 15th
            // of April the text is SP_9LtrShipment 15,4,year,30.
            DataGrid1 = GetMyAttendance("SP_9LtrShipment " + day + "," + month + "," + year + "," + daysInMonth);
            
            HttpContext.Current.Session["ErrorPosition"] = "After calling stored proceedure";
            dgAttendance.DataSource = DataGrid1;
            dgAttendance.DataBind();

            Session["ErrorPosition"] = "After DataBind()";

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnDisplay_Click()", ex.ToString());
        }
    }

    private void Button2_Click(object sender, System.EventArgs e)
    {
        string myexcelfile = string.Empty;
        string newer = string.Empty;
        string filestore = string.Empty;
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :Error in Exporting to Excel on Button2_Click";
        Session["ErrorPosition"] = "Before calling Export()";
        try 
        {
            // The extension comes from session, lower-cased, and is used both in the file name and
            // by AddExcelObject.
            filestore = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // Login id, report name, a timestamp to the second and the extension, so repeat
            // exports by one user get distinct names; hh is the 12-hour clock.
            myexcelfile = (string)Session["LoginId"] + "9LTRShipmentSummary" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + filestore;

            // Both values come from the last GetMyAttendance call in this session, so Display must
            // have run first; otherwise the int cast of a missing value throws.
            int ColNo = (int)Session["ColNo"];
            DataSet ds1 = (DataSet)Session["ds"];
            string ServerLocation = string.Empty;
            ServerLocation = exp.Export_to_Excel(dgAttendance, ColNo, Label6.Text, Label1.Text, lblDate.Text, "", "", ds1);
            Session["ErrorPosition"] = "After calling Button2_Click()";
            // Maps the relative name to a server path beside the page, so the browser can open the
            // file by that same relative name.
            newer = Server.MapPath(myexcelfile);

            exp.AddExcelObject(newer, ServerLocation, filestore);
            string openurl = "<script language=JavaScript>window.open('" + myexcelfile + "','9LTRShipmentSummary','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The key keeps the open-window script from being registered twice in one response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", openurl);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Button2_Click()", ex.ToString());
        }
    }

    private void Button1_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :Error in Exporting to Excel on Button1_Click";
        Session["ErrorPosition"] = "Before calling Export()";
        try 
        {
            // Clears buffered page output so the response carries only the CSV text; Response.End
            // then stops the rest of the page from rendering.
            Response.Clear();
            Session["ErrorPosition"] = "After calling Export()";
            Response.AddHeader("content-disposition", "attachment;filename=9LTRShipmentSummary.csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            Session["ErrorPosition"] = "Before calling createTextFile()";
            String attachment = "";
            attachment = createTextFile(Label6.Text, "9 LTR Shipment Summary");
            Session["ErrorPosition"] = "After calling createTextFile()";
            Response.Write(attachment);
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnDisplay_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Reruns the procedure instead of reading the session copy, so the CSV reflects the data at
    /// download time.
    /// </summary>
    private string createTextFile(string CName, string ReportTitle)
    {
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :Error in creating Text File";
        Session["ErrorPosition"] = "Before callingStored Proceedure";
        StringBuilder sb = null;
        try 
        {
            sb = new StringBuilder();
            DataTable myDataTable1 = GetMyAttendance("SP_9LtrShipment " + day + "," + month + "," + year + "," + daysInMonth);
            Session["ErrorPosition"] = "After callingStored Proceedure";
            int colCount = myDataTable1.Columns.Count;
            int flag = 0;
            // flag marks the first row, which is skipped and writes nothing.
            foreach (DataRow dtRow in myDataTable1.Rows)
            {
                if (flag == 0)
                {
                    Session["ErrorPosition"] = "if condition when flag is 0";
                    flag = 1;
                }

                else
                {
                    // Column 0 is left out; a null writes nothing but keeps its comma, e.g. four
                    // columns with a null in column 2 yield value1,,value3.
                    for (int j = 1; j < colCount; j++)
                    {
                        if (!Convert.IsDBNull(dtRow[j]))
                        {
                            Session["ErrorPosition"] = "Else part : Before Append";
                            sb.Append(dtRow[j].ToString());
                            string temp = dtRow[j].ToString();
                            Session["ErrorPosition"] = "Else part : Before Append";
                        }
                        if (j < colCount - 1)
                        {
                            sb.Append(",");
                        }

                    }
                    sb.Append("\n");
                }

            }
            
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnDisplay_Click()", ex.ToString());
        }
        return sb.ToString();
    }



    private void dgAttendance_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :Error in dgAttendance_ItemDataBound()";
        Session["ErrorPosition"] = "Before for Loop";
        try 
        {

            // Columns 0 and 1 keep default alignment; from index 2 on, cells in every grid item,
            // header included, are right-aligned.
            for (int i = 2; i < DataGrid1.Columns.Count; i++)
            {
                HttpContext.Current.Session["ErrorPosition"] = "In for Loop";
                e.Item.Cells[i].HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right;
            }
             Session["ErrorPosition"] = "After for Loop";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnDisplay_Click()", ex.ToString());
        }
    }
}
