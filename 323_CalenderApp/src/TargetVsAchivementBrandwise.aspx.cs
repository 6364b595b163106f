/*
 * Builds a brand-wise target versus achievement report for a salesman and a date range. On the
 * first load it fills the salesman list with users under the logged-in user. Generate runs the
 * TargetVsAchivementBrandwise procedure, keeps the result in Session["ds"] and shows the rendered
 * report. Excel reads that session copy back, writes a file next to the page and opens it in a new
 * window. Generate must therefore run before Excel, and the Excel button appears only on the
 * response that Generate returns.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class TargetVsAchivementBrandwise : System.Web.UI.Page
{
    #region Object Declarations
    /// <summary>
    /// Used only by the data adapter in btnGenerate_Click, which opens and closes it around Fill.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    DataSet ds = new DataSet();
    OdbcCommand cm;
    GenClass objGen = new GenClass();
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
    string query;
    String strConn;
    int Oldds;
    string connectionString;
    String abc = "";
    string strLoginId;
    string strSelDivision;
    int PageCount;
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strSelDivision = (string)Session["SelDevision"];
        // Hidden on every request, postbacks included, so only a Generate in the same round trip
        // makes it visible again.
        btnExcel.Visible = false;

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        new OdbcConnection(connectionString);
        if (!IsPostBack)
        {
            // Both date boxes default to today as day, three-letter month and four-digit year, the
            // text later passed to the procedure.
            txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");

            try
            {
                // Single quotes in the login id are doubled so it stays inside the SQL literal,
                // and a null login id becomes an empty string.
                query = "select name,id from usermaster where type='2' And id in (select usercode from fnGetUserChildren ('" + (strLoginId ?? "").Replace("'", "''") + "')) ORDER BY Name";
                cmbSalesman.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "subgroupmaster");
                cmbSalesman.DataTextField = "Name";
                cmbSalesman.DataValueField = "id";
                cmbSalesman.DataBind();
                // Inserted after binding, so it sits first and is selected by default; its value
                // equals its text, and that is what Generate sends if no salesman is picked.
                cmbSalesman.Items.Insert(0, "Select Salesman");
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("TargetVsAchivementBradwise.aspx.cs :Page_Load()", ex.ToString());
            }
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        ds = new DataSet();
        // ODBC binds the three ? markers by position, in the order the parameters are added below;
        // the @ names are not used for matching.
        OdbcDataAdapter da = new OdbcDataAdapter("EXEC TargetVsAchivementBrandwise ?,?,?", con);
        da.SelectCommand.Parameters.AddWithValue("@Salesman", cmbSalesman.SelectedValue.ToString());
        da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
        da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
        // A timeout of zero makes the command wait with no limit.
        da.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After EXEC TargetVsAchivementBrandwise";
        da.Fill(ds);
        // Kept in session so a later Excel postback exports the same rows without running the
        // procedure again.
        Session["ds"] = ds;
        abc = exp.TargetVsAchivementBrandwise((string)Session["CompName"], "TargetVsAchivementBrandwise", "", "", "", ds, true, true);
        Label1.Text = abc;
        btnExcel.Visible = true;
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        #region "ExcelOperation"
        string strExcelPath = string.Empty;
        string FileName = string.Empty, FileExtension = string.Empty;
        Session["ErrorLocation"] = "Error in TargetVsAchivementBrandwise.aspx.cs :btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click";
        try
        {
            FileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name joins the user name, the report name, a yyyyMMMddhhmmss stamp and the
            // session's extension; hh is a 12-hour clock.
            FileName = (string)Session["UserName"] + "_TargetVsAchivementBrandwise_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtension;
            string tableData = string.Empty;


            tableData = exp.ExportToFLII_FLIII((string)Session["CompName"], "TargetVsAchivementBrandwise", "", "", "", (DataSet)Session["ds"], true, true);

            Session["ErrorPosition"] = "After calling btnExcel_Click()";


            // MapPath resolves the bare file name against the page's folder, so the relative URL
            // in the window.open script points at the same file.
            strExcelPath = Server.MapPath(FileName);
            exp.AddExcelObject(strExcelPath, tableData, FileExtension);

            string str = "<script language=JavaScript>window.open('" + FileName + "', 'TargetVsAchivementBrandwise','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key is fixed, so at most one such script is added to a response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
            }

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnExcel_Click()", ex.ToString());
        }
        #endregion
    }

   
}
