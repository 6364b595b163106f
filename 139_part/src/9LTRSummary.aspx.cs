/*
 * Shows a daily 9LTR shipment summary for the current month. It runs SP_9LtrShipment with today's
 * day, month, year and number of days in the month, then offers the result as a grid, as an Excel
 * file opened in a popup, or as a CSV download. Page_Load recomputes those four date fields on
 * every request, so each button sends the same arguments on a given day. GetMyAttendance is the
 * one path to the database; it returns the first table and also leaves the DataSet and its column
 * count in session, where the Excel export reuses them. Each handler records ErrorLocation and
 * ErrorPosition in session as it goes and logs OdbcException through Export.WriteToLog.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Text;
using System.Web.Profile;
public class _9LTRSummary : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected Label Label6;
    protected Label Label1;
    protected Label Label4;
    protected DropDownList ddlbToDateYear;
    protected DropDownList ddlbToDateMonth;
    protected DropDownList ddlbToDateDay;
    protected Label lblDate;
    protected Button btnDisplay;
    protected Button Button2;
    protected Button Button1;
    protected DataGrid dgAttendance;
    protected HtmlForm Form1;
    protected Label Label2;

    /// <summary>
    /// Page fields last for one request only; Page_Load and the handlers refill them, and nothing
    /// here carries them across postbacks.
    /// </summary>
    int Colno, daysInMonth, day, year, Remain, month;
    DateTime tillDate, fromDate;
    string connection = "";
    /// <summary>
    /// Holds the table bound to dgAttendance in the current request; dgAttendance_ItemDataBound
    /// reads its column count.
    /// </summary>
    DataTable DataGrid1;



    Export exp = new Export();

    private void Page_Load(object sender, EventArgs e)
    {
        Label6.Text = (string)Session["CompName"];
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        // These are set outside the IsPostBack check so that button handlers running on a postback
        // also get today's values.
        year = DateTime.Today.Year;
        day = DateTime.Today.Day;
        month = DateTime.Today.Month;
        // Any year divisible by 4 gives February 29 days, e.g. 2024 % 4 = 0 gives 29 and 2023 % 4
        // = 3 gives 28; the other months get 31 or 30 from the two lists below, so exactly one
        // branch sets daysInMonth.
        Remain = year % 4;

        if (Remain == 0 && month == 2)
        {
            daysInMonth = 29;

        }
        if (Remain != 0 && month == 2)
        {
            daysInMonth = 28;

        }

        if (month == 1 || month == 3 || month == 5 || month == 7 || month == 8 || month == 10 || month == 12)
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

            // The heading uses today's date in the current culture, e.g. on 15 March 2024 it reads
            // "FOR THE MONTH OF Mar-2024 Till 15-Mar-2024".
            lblDate.Text = "FOR THE MONTH OF " + DateTime.Today.ToString("MMM-yyyy") + " Till " + DateTime.Today.ToString("dd-MMM-yyyy");


        }
    }
    /// <summary>
    /// Runs "EXEC " followed by strSP as SQL text, so strSP must carry the procedure name and its
    /// comma-separated arguments. A CommandTimeout of 0 lets the call wait without limit. The first
    /// result table is returned, and its column count is also stored in session as ColNo.
    /// </summary>
    public DataTable GetMyAttendance(string strSP)
    {
        DataSet dlblattendance = new DataSet();
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :GetMyAttendance Function";
        Session["ErrorPosition"] = "Before EXEC stored proc";
        try
        {
            SqlDataAdapter sdadlblattendance = new SqlDataAdapter("EXEC " + strSP, connection);
            sdadlblattendance.SelectCommand.CommandTimeout = 0;
            sdadlblattendance.Fill(dlblattendance);
            // The Excel export later reads this DataSet and its column count from session, and
            // runs the procedure itself when they are not there yet.
            Session["ds"] = dlblattendance;
            Session["ErrorPosition"] = "After EXEC stored proc";
            Colno = dlblattendance.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
        }
        catch (System.Data.Odbc.OdbcException err)
        {
            exp.WriteToLog("GetMyAttendance()", err.ToString());
        }
        return (dlblattendance.Tables[0]);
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
        this.btnDisplay.Click += new System.EventHandler(this.btnDisplay_Click);
        this.Button2.Click += new System.EventHandler(this.Button2_Click);
        this.Button1.Click += new System.EventHandler(this.Button1_Click);
        this.dgAttendance.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgAttendance_ItemDataBound);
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



            // The arguments are today's day, month, year and days in month, e.g. on 15 March 2024
            // the text is "SP_9LtrShipment 15,3,2024,31".
            DataGrid1 = GetMyAttendance("SP_9LtrShipment " + day + "," + month + "," + year + "," + daysInMonth);
            HttpContext.Current.Session["ErrorPosition"] = "After calling stored proceedure";

            // DataGrid1 is assigned before DataBind because ItemDataBound, which DataBind raises,
            // reads DataGrid1's column count.
            dgAttendance.DataSource = DataGrid1;
            dgAttendance.DataBind();
            Session["ErrorPosition"] = "After DataBind()";
        }
        catch (System.Data.Odbc.OdbcException err)
        {
            exp.WriteToLog("btnDisplay_Click()", err.ToString());
        }
    }

    /// <summary>
    /// Builds an Excel copy of the report as a file beside the page and opens it in a new browser
    /// window through a startup script.
    /// </summary>
    private void Button2_Click(object sender, System.EventArgs e)
    {
        String excelFilename = string.Empty;
        String xlsDocPhysicalPath = string.Empty;
        String excelFileType = string.Empty;

        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :Error in Exporting to Excel on Button2_Click";
        Session["ErrorPosition"] = "Before calling Export()";

        try
        {
            excelFileType = (Convert.ToString(Session["ExcelFileExtension"])).ToLower();


            // Name = LoginId + "9LTRShipmentSummary" + a 12-hour timestamp + "." + the lower-cased
            // extension from session; e.g. login "u1" with "XLS" at 3:15:02 pm on 15 Mar 2024
            // gives "u19LTRShipmentSummary2024Mar15031502.xls". Parsing the text of DateTime.Now
            // back drops fractions of a second.
            excelFilename = ((string)Session["LoginId"]) + "9LTRShipmentSummary" + (Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + "." + excelFileType;
            // ColNo is set only by GetMyAttendance, so the grid is filled here if it was never
            // displayed in this session.
            if (Session["ColNo"] == null)
            {
                DataGrid1 = GetMyAttendance("SP_9LtrShipment " + day + "," + month + "," + year + "," + daysInMonth);
                dgAttendance.DataSource = DataGrid1;
                dgAttendance.DataBind();
            }
            // When ColNo was already in session, Colno and ds come from the last GetMyAttendance
            // call in this session, which may belong to an earlier request.
            int Colno = (int)Session["ColNo"];
            DataSet ds = (DataSet)Session["ds"];
            string strHTML = "";
            // Export_to_Excel receives the grid, the column count, the company and heading labels
            // and the DataSet, and returns the HTML text that AddExcelObject is given below.
            strHTML = exp.Export_to_Excel(dgAttendance, Colno, Label6.Text, Label1.Text, lblDate.Text, "", "", ds);


            Session["ErrorPosition"] = "After calling Button2_Click()";
            // MapPath resolves the bare file name against the page's folder, so the same relative
            // name also works as the popup URL.
            xlsDocPhysicalPath = Server.MapPath(excelFilename);
            exp.AddExcelObject(xlsDocPhysicalPath, strHTML, excelFileType);

            String strPopUpWin = "<script language=JavaScript>window.open('" + excelFilename + "','9LTRShipmentSummary','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The check stops a second copy of the popup script from being registered on the same
            // page under the "clientScript" key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strPopUpWin);


        }
        catch (System.Data.Odbc.OdbcException err)
        {
            exp.WriteToLog("Button2_Click()", err.ToString());
        }

    }

    /// <summary>
    /// Sends the report as a CSV attachment: Clear drops any output already buffered, and End stops
    /// the page so that no page markup follows the CSV text.
    /// </summary>
    private void Button1_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :Error in Exporting to Excel on Button1_Click";
        Session["ErrorPosition"] = "Before calling Export()";

        try
        {
            Response.Clear();
            Session["ErrorPosition"] = "After calling Export()";

            Response.AddHeader("content-disposition", "attachment;filename=9LTRShipmentSummary.csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";

            Session["ErrorPosition"] = "Before calling createTextFile()";
            string breadCrumpText = ""; ;
            // createTextFile runs the stored procedure again instead of reading the bound grid.
            breadCrumpText = createTextFile(Label6.Text, "9 LTR Shipment Summary");
            Session["ErrorPosition"] = "After calling createTextFile()";

            Response.Write(breadCrumpText);
            Response.End();
        }
        catch (System.Data.Odbc.OdbcException err)
        {
            exp.WriteToLog("btnDisplay_Click()", err.ToString());
        }
    }

    /// <summary>
    /// Runs the procedure again and writes each row as one line. Column 0 is skipped, columns 1
    /// through the last are joined with commas, a DBNull leaves its field empty, and no header row
    /// is written. For example, the row [7, "A", DBNull, 5] becomes "A,,5" followed by "\n". The
    /// call to GetMyAttendance also replaces the DataSet and ColNo held in session.
    /// </summary>
    private string createTextFile(string CName, string ReportTitle)
    {
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :Error in creating Text File";
        Session["ErrorPosition"] = "Before callingStored Proceedure";

        StringBuilder strBldTxt = null;
        try
        {
            strBldTxt = new StringBuilder();
            DataTable dtbl = GetMyAttendance("SP_9LtrShipment " + day + "," + month + "," + year + "," + daysInMonth);
            Session["ErrorPosition"] = "After callingStored Proceedure";
            //Get Columns Of Table
            int iCnt = dtbl.Columns.Count;


            int flag = 0;

            //Prepare strBdlTxt   
            foreach (DataRow dRow in dtbl.Rows)
            {
                {
                    for (int i = 1; i < iCnt; i++)
                    {
                        if (!Convert.IsDBNull(dRow[i]))
                        {
                            Session["ErrorPosition"] = "Else part : Before Append";
                            strBldTxt.Append(dRow[i].ToString());
                            dRow[i].ToString();
                            Session["ErrorPosition"] = "Else part : Before Append";
                        }

                        //If it is last element dont append "," at the last element position
                        if (i != iCnt - 1)
                        {
                            strBldTxt.Append(",");
                        }

                    }
                    strBldTxt.Append("\n");
                }
            }

        }
        catch (System.Data.Odbc.OdbcException err)
        {
            exp.WriteToLog("btnDisplay_Click()", err.ToString());
        }

        return (strBldTxt.ToString());
    }

    /// <summary>
    /// Runs for every grid item, including the header, and right-aligns cells from index 2 up to
    /// DataGrid1's column count; the first two cells keep the default alignment.
    /// </summary>
    private void dgAttendance_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :Error in dgAttendance_ItemDataBound()";
        Session["ErrorPosition"] = "Before for Loop";
        try
        {
            for (int i = 2; i < DataGrid1.Columns.Count; i++)
            {
                HttpContext.Current.Session["ErrorPosition"] = "In for Loop";
                e.Item.Cells[i].HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right;
            }
            Session["ErrorPosition"] = "After for Loop";
        }
        catch (System.Data.Odbc.OdbcException err)
        {
            exp.WriteToLog("btnDisplay_Click()", err.ToString());
        }

    }
}
