/*
 * Produces a target-versus-achievement report by brand. On the first request it sets both dates to
 * today and lists the salesmen under the logged-in user. Generate runs a stored procedure for the
 * chosen salesman and date range, keeps the DataSet in Session["ds"], shows the HTML that Export
 * builds in Label1 and reveals the Excel button. The Excel button rebuilds the output from that
 * session DataSet, writes a file named from the user and a timestamp, and registers a script that
 * opens it in a new window.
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
using AjaxControlToolkit;
using System.Data.Odbc;

public partial class TargetVsAchivementBrandwise : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label lblFromDate;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected System.Web.UI.WebControls.Label lblSalesman;
    protected System.Web.UI.WebControls.DropDownList cmbSalesman;
    protected System.Web.UI.WebControls.Button btnGenerate;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    /// <summary>
    /// Shared by btnGenerate_Click; the adapter's Fill opens and closes it.
    /// </summary>
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    DataSet ds = new DataSet();
   
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
   
    private System.Data.Odbc.OdbcCommand cm;
    String strConn;

    int Oldds;
    int PageCount;
    String excelHtml = "";
    GenClass objGen = new GenClass();
    String strLoginId;
    String strSelDivision;
    string query;
    String connectionString;
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = ((string)(Session["LoginId"]));
        strSelDivision = ((string)(Session["SelDevision"]));  
        // Hidden on every request and shown only by btnGenerate_Click, so the button appears only
        // on the response to a Generate.
        btnExcel.Visible=false;

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection Conn = new OdbcConnection(connectionString);
      
        if (!IsPostBack)
        {
            // The date text is later passed to the procedure as typed, in this dd-MMM-yyyy form.
            txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            try
            {
                // Lists type '2' users among the login user's children from fnGetUserChildren. The
                // login id has its quotes doubled, and a null id becomes ''.
                query = "select name,id from usermaster where type='2' And id in ";
                query = query + "(select usercode from fnGetUserChildren ('" + (strLoginId ?? "").Replace("'", "''") + "'))";
                query = query + " ORDER BY Name";
                cmbSalesman.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "subgroupmaster");
                cmbSalesman.DataTextField = "Name";
                cmbSalesman.DataValueField = "id";
                cmbSalesman.DataBind();
                // Insert(int, string) gives the placeholder the same text and value, so an
                // unchanged choice sends "Select Salesman" as @Salesman.
                cmbSalesman.Items.Insert(0, "Select Salesman");
            }
            catch (System.Data.Odbc.OdbcException Ex)
            {
                // Only ODBC errors are caught here; any other exception propagates.
                exp.WriteToLog("TargetVsAchivementBradwise.aspx.cs :Page_Load()", Ex.ToString());
            }            
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
         ds = new DataSet();
         // The placeholders are positional: salesman, from date, to date, in the order the
         // parameters are added below.
         OdbcDataAdapter da = new OdbcDataAdapter("EXEC TargetVsAchivementBrandwise ?,?,?", con);
        da.SelectCommand.Parameters.AddWithValue("@Salesman", cmbSalesman.SelectedValue.ToString());
        da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
        da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
        da.SelectCommand.CommandTimeout = 0;
        // Records a progress marker in session ahead of the fill.
        Session["ErrorPosition"] = "After EXEC TargetVsAchivementBrandwise";
        da.Fill(ds);
        // btnExcel_Click reads this DataSet, so a Generate must come before an export.
        Session["ds"] = ds;
        excelHtml = exp.TargetVsAchivementBrandwise((string)Session["CompName"], "TargetVsAchivementBrandwise", "", "", "", ds, true, true);
        // The returned string is assigned to the label as markup.
        Label1.Text  = excelHtml;
        btnExcel.Visible = true;     

    }

    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        string excelFileName=string.Empty;
        string excelSheetFlieName = string.Empty;
        string ExcelFileExtension = string.Empty;

        Session["ErrorLocation"] = "Error in TargetVsAchivementBrandwise.aspx.cs :btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click";

        try
        {
            // A missing session value becomes "", leaving the file name ending in ".".
            ExcelFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name takes the form UserName_TargetVsAchivementBrandwise_timestamp.ext; the
            // timestamp uses a month abbreviation and the 12-hour "hh".
            excelFileName = (string)Session["UserName"] + "_TargetVsAchivementBrandwise_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExcelFileExtension;

            string ss = string.Empty;
            ss = exp.ExportToFLII_FLIII((string)Session["CompName"], "TargetVsAchivementBrandwise", "", "", "", (System.Data.DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // The file is mapped next to the page, so the relative name in the script below opens
            // that same file.
            excelSheetFlieName = Server.MapPath(excelFileName);
            exp.AddExcelObject(excelSheetFlieName, ss, ExcelFileExtension);
            /* ******************** Open Excel in new window ************** */
            string script = "<script language=JavaScript>window.open('" + excelFileName + "', 'TargetVsAchivementBrandwise','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" keeps the script from being registered twice in one response.
            if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
        }
        catch (System.Data.Odbc.OdbcException Ex)
        {
            // Only ODBC errors are logged; others propagate to the caller.
            exp.WriteToLog("btnExcel_Click()", Ex.ToString());
        }
    }
}
