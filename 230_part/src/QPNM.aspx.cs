/*
 * Shows a month-to-date report for the date in txtDate and exports it as Excel or CSV. A Display
 * click turns the date into a month start and a till date and runs SP_QPNMFinal through
 * GetMyAttendance. It then binds the returned table to dgAttendance and right-aligns every column
 * after the first. The Excel export writes the already bound grid and needs the column count that
 * GetMyAttendance leaves in Session["ColNo"]. The CSV export runs the procedure again for the
 * current txtDate and writes rows straight from the table.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Text;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;


public partial class QPNM : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.Label Label6;		
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label lblDateDisp;
	protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.TextBox txtDate;
    protected System.Web.UI.WebControls.HyperLink linkDate;
    protected System.Web.UI.WebControls.Button btnDisplay;
    protected System.Web.UI.WebControls.Button Button2;
    protected System.Web.UI.WebControls.Button btnExportText;
    protected System.Web.UI.WebControls.DataGrid dgAttendance;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    Order order = new Order();
    int Colno;
        /// <summary>
        /// Set by btnDisplay_Click just before DataBind so that dgAttendance_ItemDataBound can read
        /// its column count. Like the other fields, it lives for one request only, because each
        /// request gets a new page object.
        /// </summary>
        DataTable DataGrid1 = new DataTable();
        Report Move=new Report();
        Export exp=new Export();
        int year,Remain,month;
        string connection;
        /// <summary>
        /// tillDate is the chosen day and fromDate is day 1 of the same month; btnDisplay_Click and
        /// createTextFile each recompute both from txtDate.
        /// </summary>
        DateTime tillDate,fromDate;

    private void Page_Load(object sender, System.EventArgs e)
    {
			Label6.Text =  (string)Session["CompName"];
			// Read on every request, postbacks included, because fields do not keep values between
			// requests and GetMyAttendance needs it.
			connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"]; 
			if (!Page.IsPostBack)
			{	

                // First load only: default to today, so a Display click without editing reports
                // the current month up to today.
                txtDate.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
				lblDateDisp.Text = "FOR THE MONTH OF " +System.DateTime.Today.ToString("MMM-yyyy")+" Till "+System.DateTime.Today.ToString("dd-MMM-yyyy");
			}
    }

    /// <summary>
    /// Runs the given procedure text with EXEC and returns the first result table. It also stores
    /// the column count in Colno and Session["ColNo"], which Button2_Click needs for the Excel
    /// layout. A SqlException is logged and not rethrown.
    /// </summary>
    public DataTable GetMyAttendance(string strSP)
    {
        DataSet Ds = new DataSet();

        Session["ErrorLocation"] = "Error in QPNM.aspx.cs :GetMyAttendance()";
        Session["ErrorPosition"] = "Before EXEC";

        try
        {
           
            SqlDataAdapter da = new SqlDataAdapter("EXEC " + strSP, connection);
            // A timeout of zero makes the command wait with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(Ds);
            Session["ErrorPosition"] = "After Fill()";
            Colno = Ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
        }

        catch (SqlException SQLExec)
        {
            exp.WriteToLog(" QPNM.aspx.cs :GetMyAttendance()", SQLExec.ToString());
        }

        return Ds.Tables[0];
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
        this.btnExportText.Click += new System.EventHandler(this.Button1_Click);
        this.dgAttendance.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgAttendance_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    
    private void btnDisplay_Click(object sender, System.EventArgs e)
    {

        Session["ErrorLocation"] = "Error in QPNM.aspx.cs :btnDisplay_Click()";
        Session["ErrorPosition"] = "Before Export()";

        try
        {
            // Convert.ToDateTime parses with the current culture; text that does not parse throws
            // FormatException, which the second catch logs, and the grid keeps its earlier data.
            DateTime  day = System.Convert.ToDateTime(txtDate.Text); // day varibale contain selected dt
            tillDate = new DateTime(day.Year, day.Month, day.Day); //tillDate vairable contain sel full dt
            // Example: a chosen day of 15 gives fromDate on day 1 and tillDate on day 15 of the
            // same month and year, so the report spans those 15 days.
            fromDate = new DateTime(day.Year, day.Month, 1);  //fromDate vaibale contain starting date of seld month dt
            lblDateDisp.Text = fromDate.ToString("yyyy-MM-dd");
            lblDateDisp.Text="FOR THE MONTH OF " +Move.getMonthInWords(day.Month)+"-"+day.Year+" Till "+day.Day+"-"+Move.getMonthInWords(day.Month)+"-"+day.Year;
            Session["ErrorPosition"] = "Before calling SP_QPNMFinal";
            DataGrid1=new DataTable();
            // The procedure gets the till date first and the month start second, each formatted
            // yyyy/MM/dd and quoted; createTextFile builds the same call.
            DataGrid1=  GetMyAttendance("SP_QPNMFinal'" + tillDate.ToString("yyyy/MM/dd") + "','" + fromDate.ToString("yyyy/MM/dd") + "'");
            dgAttendance.DataSource = DataGrid1;
            dgAttendance.DataBind();
        }

        catch (SqlException SQLExec)
        {
            exp.WriteToLog(" QPNM.aspx.cs :btnDisplay_Click()", SQLExec.ToString());
        }

        catch (FormatException FmtExec)
        {
            exp.WriteToLog(" QPNM.aspx.cs :btnDisplay_Click()", FmtExec.ToString());
        }

    }

    /// <summary>
    /// The Excel export needs ColNo from an earlier Display; without it, nothing is exported.
    /// </summary>
    private void Button2_Click(object sender, System.EventArgs e)
    {

        Session["ErrorLocation"] = "Error in QPNM.aspx.cs :Button2_Click()";
        Session["ErrorPosition"] = "Before Export()";

        try
        {
            if (Session["ColNo"] == null)
            {
                return;
            }
            // createTextFile also sets Session["ColNo"] through GetMyAttendance, so this holds the
            // count from whichever of the two ran last in the session.
            int Colno = (int)Session["ColNo"];
            Export objExport = new Export();
            // Clearing the response drops buffered page output so only the sheet is sent; the
            // header makes the browser save it as QPNM.xls.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=QPNM.xls");
            Response.Charset = "";
            Response.ContentType = "application/vnd.ms-excel";
            string outputExport = "";
            Session["ErrorPosition"] = "Before Export_to_Excel()";
            // The sheet is built from dgAttendance and the heading labels rather than by running
            // the procedure again.
            outputExport = objExport.Export_to_Excel(dgAttendance, Colno, "", Label6.Text, Label1.Text, lblDateDisp.Text, "", (DataSet)Session["IndentReport"]);

            Response.Write(outputExport);
            // Response.End stops processing here, so the page's own markup is not appended to the
            // file.
            Response.End();
        }

        catch (SqlException SQLExec)
        {
            exp.WriteToLog(" QPNM.aspx.cs :Button2_Click()", SQLExec.ToString());
        }

    }

    /// <summary>
    /// Wired to btnExportText in InitializeComponent; sends the text from createTextFile as a
    /// download named QPNM.csv.
    /// </summary>
    private void Button1_Click(object sender, System.EventArgs e)
    {

        Session["ErrorLocation"] = "Error in QPNM.aspx.cs :Button1_Click()";
        Session["ErrorPosition"] = "Before Export()";

        try
        {

            Export objExport = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=QPNM.csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string outputExport = "";
            Session["ErrorPosition"] = "Before createTextFile()";
            outputExport = createTextFile(Label6.Text, Label1.Text);

            Response.Write(outputExport);
            Response.End();
        }

        catch (SqlException SQLExec)
        {
            exp.WriteToLog(" QPNM.aspx.cs :Button2_Click()", SQLExec.ToString());
        }

    }

    /// <summary>
    /// Builds CSV text by running SP_QPNMFinal again for the date now in txtDate, independent of
    /// what the grid shows. The first row of the result is skipped. Each later row becomes one line
    /// ended by a newline, with its cells joined by commas.
    /// </summary>
    private string createTextFile(String CName, String ReportTitle)
    {
        Session["ErrorLocation"] = "Error in QPNM.aspx.cs :createTextFile()";
        Session["ErrorPosition"] = "Before Export()";
        StringBuilder strOutput = null;

        try
        {
            strOutput = new StringBuilder();


            DateTime day = System.Convert.ToDateTime(txtDate.Text);
            tillDate = new DateTime(day.Year, day.Month, day.Day);
            fromDate = new DateTime(day.Year, day.Month, 1);
            Session["ErrorPosition"] = "Before calling SP_QPNMFinal";
            DataTable dt = GetMyAttendance("SP_QPNMFinal'" + tillDate.ToString("yyyy/MM/dd") + "','" + fromDate.ToString("yyyy/MM/dd") + "'");
            int totalColumn = dt.Columns.Count;
            Session["ErrorPosition"] = "After calling SP_QPNMFinal";
            int rowcnt = 0;

            foreach (DataRow dr in dt.Rows)
            {
                if (rowcnt == 0)
                {
                    rowcnt = 1;
                }

                else
                {
                    for (int j = 0; j < totalColumn; j++)
                    {
                        // A DBNull cell writes nothing but still gets its separator, so with three
                        // columns a row of A, null, 5 gives A,,5.
                        if (!Convert.IsDBNull(dr[j]))
                        {
                            strOutput.Append(dr[j].ToString());
                            string str = dr[j].ToString();
                        }
                        if (j < (totalColumn - 1))
                        {
                            strOutput.Append(",");
                        }
                    }
                    strOutput.Append("\n");
                }
            }
        }

        catch (SqlException SQLExec)
        {
            exp.WriteToLog(" QPNM.aspx.cs :Button2_Click()", SQLExec.ToString());
        }

        catch (FormatException FmtExec)
        {
            exp.WriteToLog(" QPNM.aspx.cs :createTextFile()", FmtExec.ToString());
        }

        return strOutput.ToString();
    }

   /// <summary>
   /// For each item bound, including the header, sets cells 1 onward to right alignment and leaves
   /// cell 0 as it is; the loop bound is DataGrid1's column count.
   /// </summary>
   private void dgAttendance_ItemDataBound(object sender, DataGridItemEventArgs e)
   {
        for (int i = 1; i < DataGrid1.Columns.Count; i++)
        {
              e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;
        }
   }

   protected void btnExportText_Click(object sender, EventArgs e)
   {

   }
   protected void Button2_Click1(object sender, EventArgs e)
   {

   }
}
