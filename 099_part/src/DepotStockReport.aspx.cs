/*
 * Builds a depot stock report for one distributor as on a chosen date, and exports it to a
 * spreadsheet file. On the first request Page_Load fills the distributor list, limited to the
 * user's areas. Generate runs a stored procedure, keeps the resulting DataSet in Session["ds"] and
 * shows it as HTML in Label1. Export builds the HTML again from that session DataSet, writes it to
 * a file beside the page and opens the file in a new browser window. Export therefore depends on
 * Generate having run earlier in the same session.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.IO;
using System.Configuration;
using System.Xml.Serialization;
using System.Xml.Schema;
using KeyValuePair;
using Microsoft.VisualBasic;
using CLImport;

public partial class DepotStockReport : System.Web.UI.Page
{
    /// <summary>
    /// A new connection is made on every request in Page_Load, and Page_Load closes it before any
    /// button handler runs.
    /// </summary>
    private OdbcConnection conn;
    String connectionString;
    String UserId;
    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    string excelHtml = "";
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    DateTime t;
    DateTime t1;

    private TestMailImport clImport = new CLImport.TestMailImport();
    /// <summary>
    /// Parsed from the settings row with id 'FIRSTMONTH' on every request.
    /// </summary>
    private int FirstMonth;


    /// <summary>
    /// Everything in the try block is skipped on any error, including the list binding, and that
    /// failure is logged and shown on the page.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        t = System.DateTime.Today;

        // The connection string is passed to FillCombo as text; the same setting also opens conn.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        // Both casts give null when the session key is missing; SqlQuote passes null through, and
        // the string concatenation then inserts nothing.
        this.UserId = (String)Session["UserId"];
        String AreaId = (String)Session["UserAreaID"];

        try
        {
            conn.Open();
            OdbcCommand cmdM = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            // Parse throws if the setting is missing or not numeric, and the catch then
            // skips the first-load setup.
            this.FirstMonth = int.Parse(cmdM.ExecuteScalar().ToString());

            // The list is built only on the first request, because view state restores its items
            // on postbacks.
            if (!this.Page.IsPostBack)
            {
                lblHeading.Text = cmGen.getPageHeading(Path.GetFileName(Request.Path), 0);
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");

                lblAsOnDt.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
                // SqlQuote doubles any single quotes so UserId stays inside its literal. The LIKE
                // keeps every row whose AreaParentId contains one of the user's mapped area ids as
                // a substring.
                ddlDistributor.DataSource = cmGen.FillCombo(connectionString, "UserMaster", "select DistributorId as Id,Distributor as Name from PDistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlQuote(UserId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%') and PDistributor.AREAID = AreaParentList.Areaid ORDER BY NAME");
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();
                // The placeholder drops the label's last two characters, so "Distributor :" gives
                // "Select Distributor". Its value is empty, and it sits at index 0. Substring
                // throws if the label is shorter than two characters.
                ListItem Item = new ListItem("Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2), "");
                ddlDistributor.Items.Insert(0, Item);
            }
            // This runs on every request, so the date box stays read-only in the browser after
            // postbacks too.
            this.lblAsOnDt.Attributes.Add("readonly", "readonly");

        }
        catch (Exception ex)
        {
            exp.WriteToLog("Page_Load()", ex.ToString());
            Label3.Text = "Unable to load the page data. Please try again later.";
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open) conn.Close();
        }

    }// Page_Load

    protected void btnGenerate_Click(System.Object sender, System.EventArgs e)
    {
        // Index 0 is the placeholder inserted in Page_Load.
        if (ddlDistributor.SelectedIndex != 0)
        {
            // An empty date does nothing and shows no message.
            if (this.lblAsOnDt.Text != "")
            {
                ds = new DataSet();
                // ODBC binds ? markers by position and ignores the parameter names, so the three
                // values must stay in this order.
                OdbcDataAdapter da = new OdbcDataAdapter("EXEC SP_DepotStockAsOn ?,?,?", conn);
                da.SelectCommand.Parameters.AddWithValue("@UserId", this.UserId ?? "");
                da.SelectCommand.Parameters.AddWithValue("@AsOnDate", this.lblAsOnDt.Text ?? "");
                da.SelectCommand.Parameters.AddWithValue("@DistributorId", this.ddlDistributor.SelectedValue ?? "");
                // A timeout of zero lets the procedure run with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC SP_DepotStockAsOn";
                // Fill opens the closed connection and closes it again when it is done.
                da.Fill(ds);
                // Kept so that a later postback can export the report without running the
                // procedure again.
                Session["ds"] = ds;

                excelHtml = exp.Export_Master_ExcelDepotStock((String)Session["CompName"], "", "DEPOT STOCK AS ON : " + this.lblAsOnDt.Text + " For " + this.ddlDistributor.SelectedItem.ToString(), "", "", ds, true, true);
                // Label1 shows the returned HTML as it is.
                Label1.Text = excelHtml;

                btnAddFavourite.Enabled = true;
                btnExportExcel.Enabled = true;
            }
        }
        else
        {
            Label3.Text = "Select Distributor";
        }

    }//btngenerate_click

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string ExFileName = string.Empty;
        string PhysicalPath = String.Empty;
        string strExt = string.Empty;
        Session["ErrorLocation"] = "Error in DepotStockreport.aspx.cs :Error in Exporting to Excel on btnExportToExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportToExcel_Click()";
        try
        {
            strExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            ExFileName = (String)Session["UserName"] + "DepotStockReport" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExt;
            String Query_Result = String.Empty;

            // The title argument differs from the one Generate uses. The data comes from
            // Session["ds"], not from the current list selection.
            Query_Result = exp.Export_Master_ExcelDepotStock((String)Session["CompName"], "Depot Stock Report", "DEPOT STOCK AS ON : " + this.lblAsOnDt.Text + " For " + this.ddlDistributor.SelectedItem.ToString(), "", "", (DataSet)Session["ds"], true, true);

            Session["ErrorPosition"] = "After calling btnExportToExcel_Click()";
            // MapPath resolves the bare file name against the page's folder, so the relative URL
            // in window.open points to the same file.
            PhysicalPath = Server.MapPath(ExFileName);

            exp.AddExcelObject(PhysicalPath, Query_Result, strExt);
            ;
            string strScript = "<script language=JavaScript>window.open('" + ExFileName + "','Depot Stock Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key allows at most one popup script in each response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);

            };
        }
        catch (OdbcException odbcEx)
        {
            // Only ODBC errors are caught here. Any other exception, including a missing session
            // DataSet, goes up to the page.
            exp.WriteToLog("btnExportExcel_Click()", odbcEx.ToString());
        }

    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {

    }//btnAddFavourite_Click 

    protected void btnReset_Click(object sender, EventArgs e)
    {
        // Reset restores the inputs only; Label1 and the enabled buttons stay as they were.
        this.ddlDistributor.SelectedIndex = 0;
        this.lblAsOnDt.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
    }//btnreset_click

    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {


    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a SQL string literal; null is returned
    /// as null.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }


}//End of Page....
