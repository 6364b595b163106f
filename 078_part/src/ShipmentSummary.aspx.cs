/*
 * Shows a shipment summary for one brand and exports it to Excel or to text. The first request
 * fills the brand drop-down from vw_BrandAlias. btnDisplay_Click runs SP_ShipmentSummary for the
 * chosen brand alias through FillAttendance, which stores the DataSet under
 * Session["IndentReport"] and its column count under Session["ColNo"]. Both export handlers read
 * those session values instead of querying again, so Display must run earlier in the session.
 * dgSummary_ItemDataBound right-aligns grid cells from the third column on, using the table kept
 * in DataGrid1.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;

public partial class ShipmentSummary : System.Web.UI.Page
{
    /// <summary>
    /// Read from the SqlConnectionString setting on every load. FillAttendance opens its own SQL
    /// connection through the data adapter.
    /// </summary>
    string connection;
    Order order = new Order();
    Export exp = new Export();
    /// <summary>
    /// Set by btnDisplay_Click before binding, so dgSummary_ItemDataBound can read its column count
    /// while binding runs in that same request.
    /// </summary>
    DataTable DataGrid1;

    private void Page_Load(object sender, EventArgs e)
    {
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Label6.Text = (string)Session["CompName"];
        if (Page.IsPostBack == false)
        {
            DropDownList1.DataSource = order.FillDropDown("SELECT BrandName,BrandAlias FROM vw_BrandAlias ORDER BY BrandName");
            DropDownList1.DataTextField = "BrandName";
            DropDownList1.DataValueField = "BrandAlias";
            DropDownList1.Enabled = true;
            DropDownList1.DataBind();
            DropDownList1.Items.Insert(0, "--Select--");
        }
    }

    /// <summary>
    /// Runs the given statement with no parameters.
    /// </summary>
    public DataTable GetMyAttendance(string strSP)
    {
        return FillAttendance(strSP);
    }

    private DataTable FillAttendance(string strSP, params SqlParameter[] parameters)
    {
        Session["ErrorLocation"] = "Error in MonthlyDataSample.aspx.cs :GetMyAttendance Function";
        Session["ErrorPosition"] = "Before EXEC stored proc";
        DataSet dataSet = new DataSet();
        try
        {
            SqlDataAdapter SqlDataAdapter1 = new SqlDataAdapter("EXEC " + strSP, connection);
            SqlDataAdapter1.SelectCommand.Parameters.AddRange(parameters);
            // A timeout of 0 lets the procedure run without a time limit.
            SqlDataAdapter1.SelectCommand.CommandTimeout = 0;
            SqlDataAdapter1.Fill(dataSet);
            Session["ErrorPosition"] = "After Fill()";
            Session["IndentReport"] = dataSet;
            Int32 ColNo = dataSet.Tables[0].Columns.Count;
            Session["ColNo"] = ColNo;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GetMyAttendance Function", ex.ToString());
        }
        return dataSet.Tables[0];
    }

    private void btnDisplay_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in MonthlyDataSample.aspx.cs :btnDisplay_Click";
        Session["ErrorPosition"] = "Before calling stored proceedure";
        try
        {
            DataGrid1 = new DataTable();
            // The brand alias is passed as a SqlParameter instead of being joined into the
            // statement text. The "--Select--" placeholder has that same text as its value.
            DataGrid1 = FillAttendance("SP_ShipmentSummary @BrandAlias", new SqlParameter("@BrandAlias", DropDownList1.SelectedValue.ToString()));
            dgSummary.DataSource = DataGrid1;
            dgSummary.DataBind();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnDisplay_Click()", ex.ToString());
        }
    }

    private void btnExcel_Click(object sender, EventArgs e)
    {
        string FilePath = string.Empty;
        string strFullFileName = string.Empty;
        string strFileType = string.Empty;
        Session["ErrorLocation"] = "Error in ShipmentSummary.aspx.cs :btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click";

        try
        {
            strFileType = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name joins the login id, the report name and a timestamp with month
            // abbreviation and 12-hour clock time, plus the extension from session. The page then
            // opens that file in a new window.
            FilePath = Session["LoginId"] + "_" + "ShipmentSummary" + "_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileType;
            // Unboxing fails here unless Display has stored ColNo earlier in the session.
            int ColNo = (int)Session["ColNo"];
            Export NewExport = new Export();
            string fileName = string.Empty;
            fileName = NewExport.Export_to_Excel(this.dgSummary, ColNo, Label6.Text, "Shipment Summary", "", "", "", (DataSet)Session["IndentReport"]);
            Session["ErrorPosition"] = "After calling Export()";
            strFullFileName = Server.MapPath(@FilePath);
            NewExport.AddExcelObject(strFullFileName, fileName, strFileType);
            string sScript;
            sScript = "<script language=JavaScript>window.open('" + FilePath;
            sScript += "', 'Shipment Summary','width=1010,height=710,top=0,left=0,";
            sScript += "toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registers the script only once per response under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", sScript);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnExcel_Click()", ex.ToString());
        }
    }

    private void btnText_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in MonthlyDataSample.aspx.cs :Error in Exporting to Excel on Button1_Click";
        Session["ErrorPosition"] = "Before calling Export()";
        try
        {
            Export NewExport = new Export();
            Response.Clear();
            // Sends the report as a download named "Shipment Summary.txt", built from the DataSet
            // saved by the last Display.
            Response.AddHeader("content-disposition", "attachment;filename=Shipment Summary.txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string output = "";
            output = NewExport.Export_To_Text(Label6.Text, "Shipment Summary", "", "", "", (DataSet)Session["IndentReport"], true, true);
            Response.Write(output);
            // Ends the response right after the text is written, so no page markup is added to the
            // download.
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Button1_Click()", ex.ToString());
        }
    }

    #region Web Form Designer generated code
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnDisplay.Click += new System.EventHandler(this.btnDisplay_Click);
        this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
        this.btnText.Click += new System.EventHandler(this.btnText_Click);
        this.dgSummary.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgSummary_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void dgSummary_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Starts at index 2, so the first two columns keep their default alignment and every later
        // column is right-aligned. The handler runs for each grid item, the header included.
        for (int i=2;i < DataGrid1.Columns.Count;i++)
        {
            e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;
        }
    }

    protected void btnDisplay_Click1(object sender, EventArgs e)
    {

    }
}
