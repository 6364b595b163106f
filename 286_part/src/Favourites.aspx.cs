/*
 * Shows the current user's saved favourite reports in a pageable grid and opens a popup to export
 * them. The reports come from an XML file, not the database. Every request first reads the file's
 * folder from the settings table over ODBC. btnSearch_Click loads FavouriteReport.xml from that
 * folder, deletes the rows that fail the user and title filter, binds the rest and stores the
 * table in session. The three navigator handlers only change the page index and rebind from that
 * session table, so a search has to run first in the session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Smile.net;

public partial class Favourites : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label Label1;
    protected TextBox txtName;
    protected Button btnSearch;
    protected Button btnReset;
    protected Button btnCallSalesAnalysis;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid grdFavourite;
    protected HtmlForm Form1;

    GenClass genClass = new GenClass();
    Export exp = new Export();
    private string connectionString;
    private OdbcConnection conn;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgRightNav;
    /// <summary>
    /// Created fresh on every request, so a search adds its one table to an empty set before
    /// storing it as Session["ds"].
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Folder that holds FavouriteReport.xml. It is filled from the SAPLMAILERPATH settings row on
    /// every load.
    /// </summary>
    string strTORVOLORMailerPath = "";
    private string UserId;
    private int PageCount;
    private int Oldds;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on postbacks too: ASP.NET calls Page_Load before the click handlers, and
        // btnSearch_Click needs strTORVOLORMailerPath already set.
        connectionString =
            ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        UserId = (string)Session["UserId"];
        OdbcCommand cmd = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", conn);
        conn.Open();
        try
        {
            strTORVOLORMailerPath = cmd.ExecuteScalar().ToString();
        }
        finally
        {
            // Closing in finally frees the connection even when the settings query throws.
            conn.Close();
        }
        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            int intRowCount;
            // A missing session value converts to 0, which turns paging off; a value of 10 gives
            // pages of 10 rows. This is set only on first load because the grid keeps these
            // properties in view state across postbacks.
            intRowCount = Convert.ToInt32(Session["RowCount"]);
            if (intRowCount > 0)
            {
                grdFavourite.AllowPaging = true;
                grdFavourite.PageSize = intRowCount;
            }
            else
            {
                grdFavourite.AllowPaging = false;
            }
        }
    }
    
    # region grdFavourite

    protected void btnSearch_Click(object sender, EventArgs e)
    {
        Export objExport = new Export();
        Session["ErrorLocation"] = "Error in Favourite.aspx.cs:" +
          "In btnSearch_Click()";
        Session["ErrorPosition"] = "Before binding of the Branch DataGrid()";
        try
        {
            // The columns are declared before ReadXml so the file's data loads into these names,
            // which the filter below and the grid both use.
            DataTable src = new DataTable("FAVOURITEREPORT");
            src.Columns.Add("Id");
            src.Columns.Add("ControlId");
            src.Columns.Add("UserId");
            src.Columns.Add("ReportTitle");
            src.Columns.Add("Criteria");
            src.Columns.Add("Format");
            src.Columns.Add("Action");
            src.Columns.Add("Frequency");
            src.Columns.Add("ExecutedOn");
            src.Columns.Add("Executeperuser");
            src.Columns.Add("IsCompanyDashboard");
            src.Columns.Add("SendMailAs");
            src.Columns.Add("DayFrequency");
            src.Columns.Add("SendAt");
            src.Columns.Add("TimeFrequency");
            src.ReadXml(strTORVOLORMailerPath + "//FavouriteReport.xml");
            // Builds the filter for the rows to throw away: any other user's row, or any row whose
            // title lacks the search text. For user u1 and text Sales, a u1 row titled Monthly
            // Sales matches neither condition and is kept. A u2 row is deleted whatever its title.
            // With the box empty, only the user condition applies.
            string Query = "USERID <> '" + EscapeFilterValue(UserId) + "' ";
            if (txtName.Text != "")
            {
                Query = Query + " or REPORTTITLE not like '%" + EscapeLikeValue(txtName.Text) + "%'";
            }

            // Delete only marks the rows. AcceptChanges then removes them, so the table put in
            // session holds just the kept rows.
            DataRow[] deleteR = src.Select(Query);
            foreach (DataRow r in deleteR)
            {
                r.Delete();
            }
            src.AcceptChanges();
            connectionString =
              ConfigurationSettings.AppSettings["ConnectionString"];

            // Going back to the first page stops a shorter new result from leaving the grid on a
            // page index past its last page, which the DataGrid rejects when binding.
            grdFavourite.CurrentPageIndex = 0;

            grdFavourite.DataSource = src;
            grdFavourite.DataBind();
            Session["ErrorPosition"] =
              "After binding of the Branch DataGrid()";
              // The navigators appear only when the first page has rows, so an empty result hides
              // them.
              if (grdFavourite.Items.Count != 0)
              {
                  navigatorSetting(true);
              }
              else
              {
                  navigatorSetting(false);
              }
              // The filtered table is kept in session so the navigator handlers can rebind it
              // without rereading the XML file, and as Session["ds"], the rows ExportForm.aspx exports.
              Session["dtFav"] = src;
              ds.Tables.Add(src);
              Session["ds"] = ds;
              DataTable dtFav = (DataTable)Session["dtFav"];

        }
        catch (OdbcException ex)
        {
            objExport.WriteToLog("Favourite btnSearch_Click Function", ex.ToString());
        }
    }

    /// <summary>
    /// Doubles every single quote so the value stays inside the quoted literal of a DataTable
    /// filter. O'Brien becomes O''Brien, and null becomes empty, giving USERID &lt;&gt; ''.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Quotes the text first, then wraps each LIKE wildcard or bracket in brackets so it matches
    /// literally. 50%* becomes 50[%][*], and a quote becomes two quotes.
    /// </summary>
    private static string EscapeLikeValue(string value)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in EscapeFilterValue(value))
        {
            if (c == '*' || c == '%' || c == '[' || c == ']')
            {
                sb.Append('[').Append(c).Append(']');
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        
    }
    /// <summary>
    /// Shows or hides all three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        
        // The navigator supplies a boxed int page index. BindGrid rebinds from Session["dtFav"],
        // so the index must fall within that table's page count.
        grdFavourite.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["FavReportPgIndex"] = grdFavourite.CurrentPageIndex;
        Session["FavReportPgCount"] = grdFavourite.PageCount;
        Session["OldDataSet"] = grdFavourite.Items.Count;

        // This handler takes its page count from Session["FavReportMasterPgCount"], while the
        // centre and right handlers use Session["FavReportPgCount"], which they have just written.
        PageCount = Convert.ToInt32(Session["FavReportMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Page count times rows on the current page: 4 pages with 10 rows showing gives 40.
        Session["Pages"] = PageCount * Oldds;
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same sequence as the left navigator, except the page count is the grid's own, saved just
        // above.
        grdFavourite.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["FavReportPgIndex"] = grdFavourite.CurrentPageIndex;
        Session["FavReportPgCount"] = grdFavourite.PageCount;
        Session["OldDataSet"] = grdFavourite.Items.Count;

        PageCount = Convert.ToInt32(Session["FavReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // Same sequence as the centre navigator.
        grdFavourite.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["FavReportPgIndex"] = grdFavourite.CurrentPageIndex;
        Session["FavReportPgCount"] = grdFavourite.PageCount;
        Session["OldDataSet"] = grdFavourite.Items.Count;

        PageCount = Convert.ToInt32(Session["FavReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void BindGrid()
    {
        // Rebinds from the table the last search saved. The page index must already be set,
        // because DataBind renders the page the grid is on.
        grdFavourite.DataSource = (DataTable)Session["dtFav"];
        grdFavourite.DataBind();


    }
    
    protected void Export_Click(object sender, EventArgs e)
    {

        string filename = string.Empty;
        string contentType = string.Empty;
        string reportHead = string.Empty;

        Session["ErrorLocation"] = "Error in Favourites.aspx.cs :" +
          "Error in Exporting to Excel on Export_Click";
        Session["ErrorPosition"] = "Before calling Export_Click()";
        string extens = string.Empty;
        try
        {
            
            extens = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
           filename = (string)(Session["UserName"]) + "_" + "FavouriteReport" + "_" +
                Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + "." + extens;
            filename = "FavouriteReport.xls";
            reportHead = "Favourite Report";
            contentType = "ms-excel";
            // Query string that tells ExportForm.aspx the file name, report heading and content
            // type to use for the Excel export.
            string strScript = "ExportForm.aspx?" +
              "filename=" + filename + "&ReportHead=" + reportHead +
              "&ConType=" + contentType;
            // The script opens a small popup window named san and then points it at
            // ExportForm.aspx, so the export downloads outside this page.
            string strFinalScript = "<Script language=javascript>"
             + "mywin=window.open(\"\",\"san\",\"status=no,width=200,"
             + "height=100,left=300,top=300\");"
             + "mywin.location.href=\"" + strScript + "\";"
             + "mywin.focus();"
             + "</script>";

            // Written straight into the response, so the script reaches the browser ahead of the
            // page markup and runs when it loads.
            Response.Write(strFinalScript);

            
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("Favourite Export_Click Function", oe.ToString());
        }




    }
    protected void Text_Click(object sender, EventArgs e)
    {
        // Same popup as Export_Click, but it asks ExportForm.aspx for a text file.
        string filename = "FavouriteReport.txt";
        string reportHead = "Favourite Report";
        string contentType = "text";
        string fstrScript = "ExportForm.aspx?" +
          "filename=" + filename + "&ReportHead=" + reportHead +
          "&ConType=" + contentType;
        string fstrFinalScript = "<Script language=javascript>"
         + "mywin=window.open(\"\",\"san\",\"status=no,width=200,"
         + "height=100,left=300,top=300\");"
         + "mywin.location.href=\"" + fstrScript + "\";"
         + "mywin.focus();"
         + "</script>";
        Response.Write(fstrFinalScript);
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        // Empties the grid and hides the navigators. Session["dtFav"] is left as it was.
        txtName.Text = "";
        grdFavourite.DataSource = null;
        grdFavourite.DataBind();
        navigatorSetting(false);
    }
    protected void btnCallSalesAnalysis_Click(object sender, EventArgs e)
    {
        // Logs before the redirect to SalesAnalysis.aspx.
        exp.WriteToLog("Favourite.aspx btnCallSalesAnalysis_Click Function Before redirect to SalesAnalysis.aspx","");
        Response.Redirect("SalesAnalysis.aspx");
        exp.WriteToLog("Favourite.aspx btnCallSalesAnalysis_Click Function After redirect to SalesAnalysis.aspx", "");
    }
    #endregion
}
