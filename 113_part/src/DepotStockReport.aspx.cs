/*
 * Reports depot stock for one distributor as of a chosen date. Page_Load opens the ODBC
 * connection, reads the FIRSTMONTH setting, and on the first request fills the heading, the
 * labels, today's date and the distributor list, which is limited to areas mapped to the session
 * user. btnGenerate_Click runs SP_DepotStockAsOn, keeps the result in Session["ds"] and shows the
 * markup built by Export in Label1. btnExportExcel_Click reads that session DataSet, so Generate
 * must run earlier in the same session. Export then gets a timestamped file path, and a startup
 * script opens that file in a new browser window.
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
using System.Data.Odbc;
using CLImport;
using System.IO;

public class DepotStockReport : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblHeading;
    protected Label lblDistributor;
    protected DropDownList ddlDistributor;
    protected Label lblStockOnDate;
    protected TextBox lblAsOnDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Button btnGenerate;
    protected Button btnExportExcel;
    protected Button btnReset;
    protected Label Label3;
    protected Label Label1;
    protected Button btnAddFavourite;
    protected HtmlForm Form1;

    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    string abc = "";
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();

    OdbcConnection conn;
    String connectionString;
    String UserId;
    DateTime t, t1;
    int FirstMonth;

    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. O'Hara
    /// becomes O''Hara; null stays null. The other page has the same helper.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        t = DateTime.Today;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        UserId = (string)Session["UserId"];
        try
        {
            conn.Open();
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            // If the settings row is missing, ExecuteScalar yields null and ToString throws, so
            // the catch below skips all remaining setup, including the readonly attribute.
            FirstMonth = int.Parse(cmd.ExecuteScalar().ToString());
            // Controls are filled only on the first request; on postbacks view state keeps their
            // values and the selected distributor.
            if (!IsPostBack)
            {
                lblHeading.Text = cmGen.getPageHeading(Path.GetFileName(Request.Path), 0);
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                lblAsOnDt.Text = DateTime.Today.ToString("dd-MMM-yyyy");
                // A distributor is listed when its area's AreaParentId contains, as a substring
                // through LIKE '%id%', any area id mapped to the user.
                ddlDistributor.DataSource = cmGen.FillCombo(connectionString, "UserMaster", "select DistributorId as Id,Distributor as Name from PDistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(UserId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%') and PDistributor.AREAID = AreaParentList.Areaid ORDER BY NAME");
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();

                // The prompt drops the last two characters of the label text, so a label of
                // "Distributor :" gives "Select Distributor". Its value is empty and it sits at
                // index 0, which btnGenerate_Click tests for.
                ListItem item = new ListItem("Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2), "");
                ddlDistributor.Items.Insert(0, item);
            }
            // Added on every request so the browser blocks typing in the date box while its posted
            // value is still read.
            lblAsOnDt.Attributes.Add("readonly", "readonly");
        }
        catch (Exception)
        {
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open) conn.Close();
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        if (ddlDistributor.SelectedIndex != 0)
        {
            if (lblAsOnDt.Text != "")
            {
                ds = new DataSet();
                // Arguments are the user id, the date text as shown (dd-MMM-yyyy) and the
                // distributor id, in that order.
                OdbcDataAdapter da = new OdbcDataAdapter("EXEC SP_DepotStockAsOn '" + SqlText(UserId) + "','" + SqlText(lblAsOnDt.Text) + "','" + SqlText(ddlDistributor.SelectedValue) + "'", conn);
                // Zero removes the time limit, so a slow procedure is never cut off by a timeout.
                da.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC SP_DepotStockAsOn";
                // Fill opens the connection that Page_Load closed and closes it again afterwards.
                da.Fill(ds);
                // Kept in session because page fields are rebuilt on each request, and the export
                // postback needs this result.
                Session["ds"] = ds;
                abc = exp.Export_Master_ExcelDepotStock((string)Session["CompName"], "", "DEPOT STOCK AS ON : " + lblAsOnDt.Text + " For " + ddlDistributor.SelectedItem.ToString() , "", "", ds, true, true);
                Label1.Text = abc;
                btnAddFavourite.Enabled = true;
                btnExportExcel.Enabled = true;
            }
        }
        else
        {
            // An empty date text, by contrast, makes the method return with no message.
            Label3.Text = "Select Distributor";
        }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string ExcelPath = string.Empty;
        string FileName = string.Empty;
        string Extension = string.Empty;
        Session["ErrorLocation"] = "Error in DepotStockreport.aspx.cs :Error in Exporting to Excel on btnExportToExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportToExcel_Click()";
        try
        {
            Extension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name is user name, page name and a yyyyMMMddhhmmss timestamp. hh is a 12-hour
            // hour with no AM/PM part.
            ExcelPath = (string)Session["UserName"] + "DepotStockReport" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + Extension;

            string StrFileShareMedia;
            // Rebuilds the markup from the session DataSet, this time with "Depot Stock Report" as
            // the second argument.
            StrFileShareMedia = exp.Export_Master_ExcelDepotStock((string)Session["CompName"], "Depot Stock Report", "DEPOT STOCK AS ON : " + lblAsOnDt.Text + " For " + ddlDistributor.SelectedItem.ToString(), "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling btnExportToExcel_Click()";
            // MapPath resolves the relative name against the page's folder, so window.open below
            // can use the same relative name.
            FileName = Server.MapPath(ExcelPath);
            exp.AddExcelObject(FileName, StrFileShareMedia, Extension);
            string strScript1 = "<script language=JavaScript>window.open('" + ExcelPath + "','Depot Stock Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key "clientScript" keeps the script from being registered twice in one
            // response.
            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript1);
            }
        }
        catch (OdbcException odcex)
        {
            // Only ODBC errors are logged here; any other exception leaves the handler.
            exp.WriteToLog("btnExportExcel_Click()", odcex.ToString());
        }
    }
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        // Index 0 is the "Select …" prompt item.
        ddlDistributor.SelectedIndex = 0;
        lblAsOnDt.Text = DateTime.Today.ToString("dd-MMM-yyyy");
    }
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
}
