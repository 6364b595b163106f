/*
 * Runs SP_FactoryDispatch over ODBC when Display is clicked, binds the rows to a grid and stores
 * the DataSet and its column count in session. The Excel and Text exports read that session copy,
 * so they use the last displayed result. Handlers leave progress markers in Session ErrorLocation
 * and ErrorPosition and log ODBC errors through the Export object. Grid alignment reads the page's
 * ds field, so binding must follow Fill in the same request.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Data.Odbc;
using System.Web.UI.WebControls;
using System.Configuration;

public partial class FactoryDispatchEntry : System.Web.UI.Page
{
    DataSet ds = new DataSet();
    Export exp = new Export();
    GenClass objGen = new GenClass();

    #region "Page Load"

    private void Page_Load(object sender, System.EventArgs e)
    {
        Label6.Text = (string)Session["CompName"];
    }

    #endregion

    #region "btnDisplay_Click"

    private void btnDisplay_Click(object sender, System.EventArgs e)
    {

        try
        {
            Session["ErrorLocation"] = "FactoryDispatchEntry ASPX.CS, btnDisplay_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            OdbcConnection objConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcDataAdapter odba = new OdbcDataAdapter("EXEC SP_FactoryDispatch", objConn);
            // A timeout of zero lets the procedure run with no time limit.
            odba.SelectCommand.CommandTimeout = 0;
            odba.Fill(ds);
            Session["ErrorPosition"] = "After Filling DataSet";
            // The export buttons read this DataSet from session rather than the grid, so they show
            // the last displayed result; Excel exports nothing until Display has run once.
            Session["IndentReport"] = ds;
            // The Excel export reads this count back as its column argument.
            Session["ColNo"] = ds.Tables[0].Columns.Count;
            dgDispatchEntry.DataSource = ds;
            dgDispatchEntry.DataBind();
            Session["ErrorPosition"] = "After Binding DataGrid";
        }
        catch (OdbcException err)
        {
            // Only ODBC failures are caught here; any other exception leaves the handler.
            exp.WriteToLog("FactoryDispatchEntry ASPX.CS, btnDisplay_Click Event", err.ToString());
        }
    }

    #endregion

    #region "btnExcel_Click"

    private void btnExcel_Click(object sender, System.EventArgs e)
    {
        string strExcelPath = string.Empty;
        string strPhysicalExcelPath = string.Empty;
        string strFileExt = string.Empty;

        Session["ErrorLocation"] = "Error in FactoryDispatchEntry.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before btnExcel_Click()";

        try
        {
            // Nothing is exported until Display has stored ColNo in session.
            if (Session["ColNo"] == null)
            {
                return;
            }
            int intCols = (int)Session["ColNo"];
            // A missing extension setting becomes an empty string, giving a file name that ends in
            // a bare dot.
            strFileExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The timestamp has a four-digit year, abbreviated month name, day and twelve-hour
            // time, with no AM or PM marker.
            strExcelPath = ((string)Session["UserName"]) + "_FactoryDispatchEntry_" + Convert.ToString(Convert.ToDateTime(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExt;
            string filePath = string.Empty;
            filePath = exp.Export_to_Excel(dgDispatchEntry, intCols, Label6.Text, "Factory Dispatch Entry", "", "", "", (DataSet)Session["IndentReport"]);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // MapPath resolves this relative name against the page's folder, which is also where
            // the relative popup URL points.
            strPhysicalExcelPath = Server.MapPath(strExcelPath);
            exp.AddExcelObject(strPhysicalExcelPath, filePath, strFileExt);

            string strScript = "<script language=JavaScript>window.open('" + strExcelPath + "','Factory Dispatch Entry','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key keeps the popup script from being added twice in one response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("FactoryDispatchEntry.aspx.cs :btnExcel_Click()", err.ToString());
        }
    }

    #endregion

    #region "btnText_Click"

    private void btnText_Click(object sender, System.EventArgs e)
    {
        // Clearing drops page markup buffered so far, so the download holds only the exported
        // text.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=Factory Dispatch Entry.txt");
        Response.Charset = "";
        Response.ContentType = "application/vnd.text";

        string strOutput = "";
        // If Display has not run in this session, the session value is null and is passed on
        // unchanged.
        strOutput = exp.Export_To_Text(Label6.Text, "Factory Dispatch Entry", "", "", "", (DataSet)Session["IndentReport"], true, true);

        Response.Write(strOutput);
        // Ending the response stops the rest of the page from being rendered into the file.
        Response.End();
    }

    #endregion

    #region " Web Form Designer generated code "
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
        this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
        this.btnText.Click += new System.EventHandler(this.btnText_Click);
        this.dgDispatchEntry.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgDispatchEntry_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    #endregion

    private void dgDispatchEntry_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        // This runs for every item, header included; columns from index four onward are
        // right-aligned.
        for (int i = 4; i < ds.Tables[0].Columns.Count; i++)
        {
            e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;
        }
    }
}
