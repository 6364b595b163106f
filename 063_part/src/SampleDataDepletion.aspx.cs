/*
 * Report page for sample data depletion over one month. The user picks a brand, month and year,
 * and the page runs SP_SampleDataDepletion for the first-to-last-day range. The result can be
 * shown in a grid, exported to an Excel file, or sent as a CSV download. DaysInMonth must run
 * before each date range is built, because the range end comes from the daysInMonth field. The
 * Excel export depends on Session["ColNo"] being set by an earlier query.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Text;
using System.Configuration; 
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Excel = Microsoft.Office.Interop.Excel; 
 
public partial class SampleDataDepletion : System.Web.UI.Page
{
    #region "Declaration"
    /// <summary>
    /// Colno and Session["ColNo"] hold the column count of the last result. Remain holds year % 4
    /// for the February check.
    /// </summary>
    private int Colno, Remain;
    int daysInMonth,year;

    string connection;

    DateTime tillDate = new DateTime();
    DateTime fromDate = new DateTime();

    Export exp = new Export();
    Order order = new Order(); 
    GenClass dmGen = new GenClass();
    /// <summary>
    /// Holds the result bound to dgAttendance. dgAttendance_ItemDataBound reads its column count,
    /// so it must be set before DataBind.
    /// </summary>
    DataTable DataGrid1 = new DataTable();
    #endregion 
         


    private void Page_Load(object sender, System.EventArgs e)
    {
        Label6.Text = (string)Session["CompName"];

        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        if (!Page.IsPostBack)
        {
            ToDateFillYear();
            ToDateFillMonth();
            // Month items are added in calendar order, so index + 1 is the month number. That
            // mapping is used again in DaysInMonth and in the date-range code.
            ddlbToDateMonth.SelectedIndex = DateTime.Now.Month - 1;
            ddlbToDateYear.SelectedValue = DateTime.Now.Year.ToString();

            ddlBrand.DataSource = dmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRAND' order by name");
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "Alias";
            ddlBrand.DataBind();
            // Placeholder at index 0. It has no separate value, so if it stays selected its text
            // is passed as the brand.
            ddlBrand.Items.Insert(0, "Select Alias");
            lblDateDisp.Text = "FOR THE MONTH OF " + DateTime.Today.ToString("MMM-yyyy");
        }
    }

    /// <summary>
    /// Runs "EXEC " plus the given text through SqlClient with no timeout and returns the first
    /// table. It also records the column count in Session["ColNo"], which Button2_Click needs
    /// before it can export.
    /// </summary>
    public DataTable GetMyAttendance(string strSP)
    {
        Session["ErrorLocation"] = "Error in SampleDataDepletion.aspx.cs :GetMyAttendance()";
        Session["ErrorPosition"] = "Before EXEC";

        DataSet DataSet = new DataSet();
        try
        {
            SqlDataAdapter DataAdapter = new SqlDataAdapter("EXEC " + strSP, connection);

            DataAdapter.SelectCommand.CommandTimeout = 0;
            DataAdapter.Fill(DataSet);

            Session["ErrorPosition"] = "After Fill()";

            Colno = DataSet.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
        }
        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog(" SampleDataDepletion.aspx.cs :GetMyAttendance()", OdbcEx.ToString());
        }
        return DataSet.Tables[0];
    }


    private void ToDateFillYear()
    {
        ddlbToDateYear.Items.Add("2005");
        ddlbToDateYear.Items.Add("2006");
        ddlbToDateYear.Items.Add("2007");
        ddlbToDateYear.Items.Add("2008");
        ddlbToDateYear.Items.Add("2009");
    }

    private void ToDateFillMonth()
    {
        ddlbToDateMonth.Items.Clear();
        ddlbToDateMonth.Items.Add("Jan");
        ddlbToDateMonth.Items.Add("Feb");
        ddlbToDateMonth.Items.Add("Mar");
        ddlbToDateMonth.Items.Add("Apr");
        ddlbToDateMonth.Items.Add("May");
        ddlbToDateMonth.Items.Add("June");
        ddlbToDateMonth.Items.Add("July");
        ddlbToDateMonth.Items.Add("Aug");
        ddlbToDateMonth.Items.Add("Sep");
        ddlbToDateMonth.Items.Add("Oct");
        ddlbToDateMonth.Items.Add("Nov");
        ddlbToDateMonth.Items.Add("Dec");
    }

    protected override void OnInit(EventArgs e)
    {
        // Handlers are wired before base.OnInit, so they are in place before the Load event fires.
        InitializeComponent();
        base.OnInit(e);
    }


    private void InitializeComponent()
    {
        this.btnDisplay.Click += new System.EventHandler(this.btnDisplay_Click);
        this.Button2.Click += new System.EventHandler(this.Button2_Click);
        this.btnExportText.Click += new System.EventHandler(this.btnExportText_Click);
        this.dgAttendance.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgAttendance_ItemDataBound);
        this.dgAttendance.SelectedIndexChanged += new System.EventHandler(this.dgAttendance_SelectedIndexChanged);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    private void btnDisplay_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SampleDataDepletion.aspx.cs :btnDisplay_Click()";
        Session["ErrorPosition"] = "Before EXEC SP_SampleDataDepletion";
        try
        {
            DaysInMonth();
            // Builds the range from day 1 to daysInMonth. For example, June gives index 5, month 6
            // and days 1 to 30.
            fromDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, 1);
            tillDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, daysInMonth);
            lblDateDisp.Text = "FOR THE MONTH OF " + fromDate.ToString("MMM-yyyy");

            DataGrid1 = new DataTable();
            // Arguments are passed as the brand, the till date and then the from date, in
            // yyyy/MM/dd form. Quotes in the brand are doubled so the value stays inside its
            // string literal.
            DataGrid1 = GetMyAttendance("SP_SampleDataDepletion'" + ddlBrand.SelectedValue.Replace("'", "''") + "','" + tillDate.ToString("yyyy/MM/dd") + "','" + fromDate.ToString("yyyy/MM/dd") + "'");

            dgAttendance.DataSource = DataGrid1;
            dgAttendance.DataBind();

            Session["ErrorPosition"] = "After DataBind() ";
        }
        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog(" SampleDataDepletion.aspx.cs :btnDisplay_Click()", OdbcEx.ToString());
        }
    }

    /// <summary>
    /// Sets daysInMonth from the selected month and year. February gets 29 when year % 4 is 0 and
    /// 28 otherwise: 2008 % 4 = 0 gives 29, and 2009 % 4 = 1 gives 28. The switch then sets 31 or
    /// 30 for the other months and leaves February's value unchanged.
    /// </summary>
    public void  DaysInMonth()
    {
        int month = 0;
        month = ddlbToDateMonth.SelectedIndex + 1;
        year = int.Parse(ddlbToDateYear.SelectedValue);

        Remain = year % 4;

        if (Remain == 0 && month == 2)
        {
            daysInMonth = 29;
        }

        if (Remain != 0 && month == 2)
        {
            daysInMonth = 28;
        }

        switch (month)
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 8:
            case 10:
            case 12:
                daysInMonth = 31;
                  break;
            case 4:
            case 6:
            case 9:
            case 11:
                daysInMonth = 30;
                break;
        }
    } 

    private void Button2_Click(object sender, System.EventArgs e)
    {
        string CurrentFile, FileToCreate, strExtn;  
        // Nothing is exported until a query has stored the column count in the session.
        if (Session["ColNo"] == null)
            return;
        int Cols = (int)Session["ColNo"];
        Session["ErrorLocation"] = "Error in SampleDataDepletion.aspx.cs :Button2_Click()";
        Session["ErrorPosition"] = "Before Button2_Click()";
        try
        {
            strExtn = "";
            FileToCreate = "";
            CurrentFile = "";

            // The file extension comes from the session setting, in lower case, and is also passed
            // to AddExcelObject, which writes the file.
            strExtn = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            FileToCreate = (string)Session["UserName"] + "_SampleDataDepletion_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExtn;

            CurrentFile = "";
            CurrentFile = exp.Export_to_Excel(dgAttendance, Cols, "", Label6.Text, Label1.Text, lblDateDisp.Text, "", (DataSet)Session["IndentReport"]);

            Session["ErrorPosition"] = "After calling Button2_Click()";

            string filname = Server.MapPath(FileToCreate);
            exp.AddExcelObject(filname, CurrentFile, strExtn);

            string newWin;

            // Opens the created file in a pop-up. The same "clientScript" key is registered at
            // most once per request.
            newWin = "<script language=JavaScript>window.open('" + FileToCreate + "', 'SampleDataDepletion','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", newWin);
        }
        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog(" SampleDataDepletion.aspx.cs :Button2_Click()", OdbcEx.ToString());
        }
    }

    private void btnExportText_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SampleDataDepletion.aspx.cs :btnExportText_Click()";
        Session["ErrorPosition"] = "Before createTextFile()";
        try
        { 
            // Clears any buffered output and sends only the CSV as an attachment. Response.End
            // stops the page from rendering after it.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=SampleDataDepletion.csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text"; 

            string strReport = "";
            strReport = createTextFile(Label6.Text, Label1.Text);
            Response.Write(strReport);
            Response.End();
        }
        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog(" SampleDataDepletion.aspx.cs :btnExportText_Click()", OdbcEx.ToString());
        }
    }

    /// <summary>
    /// Runs the procedure again with the current selections, independent of the grid, and writes
    /// each row as comma-separated values with a "\n" line end. A NULL value gives an empty field
    /// between its commas, and no header row is written. The local DataGrid1 hides the field, so
    /// the table used by dgAttendance_ItemDataBound is not changed.
    /// </summary>
    private string createTextFile(string CName, string ReportTitle)
    {
        Session["ErrorLocation"] = "Error in SampleDataDepletion.aspx.cs :createTextFile()";
        Session["ErrorPosition"] = "Before DaysInMonth()";

        StringBuilder sb = new StringBuilder();
        try
        { 
            DaysInMonth();
            fromDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, 1);
            tillDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, daysInMonth); 

            DataTable DataGrid1 = new DataTable();
            DataGrid1 = GetMyAttendance("SP_SampleDataDepletion'" + ddlBrand.SelectedValue.Replace("'", "''") + "','" + tillDate.ToString("yyyy/MM/dd") + "','" + fromDate.ToString("yyyy/MM/dd") + "'");

            int iColCount = DataGrid1.Columns.Count;
            int row1stDataIndex = 0;
            Session["ErrorPosition"] = "After calling SP_SampleDataDepletion";

            foreach (DataRow dr in DataGrid1.Rows)
            { 
                {
                    #region
                    for (int i = 0; i < iColCount; i++)
                    {
                        if (!Convert.IsDBNull(dr[i]))
                        {
                            sb.Append(dr[i].ToString());
                            dr[i].ToString(); 
                        }
                        if (i < iColCount - 1)
                        {
                            sb.Append(",");
                        }

                    }

                    sb.Append("\n");
                    #endregion
                }
            }
        }
        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog(" SampleDataDepletion.aspx.cs :btnDisplay_Click()", OdbcEx.ToString());
        }
        return sb.ToString();
    }
    #region "Template Design"///////////////////////////////////////////
    private void dgAttendance_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Right-aligns every cell after the first one. With 5 result columns, cells 1 to 4 are aligned
    /// right. When DataGrid1 has no columns, the loop does not run.
    /// </summary>
    private void dgAttendance_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        for (int i = 1; i < DataGrid1.Columns.Count; i++)
            e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;
    }
    #endregion
}
