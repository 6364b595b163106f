/*
 * Shows a two-level grid of distributor group figures, filtered by distributor, financial year and
 * unit, and exports the detail rows to a spreadsheet file. On first load it reads the user's type
 * and uses it to limit which distributors and units the filter lists offer. Then it runs
 * prDashboardDistributorGroupWiseSA, which returns two tables: table 0 fills the outer grid, and
 * table 1 fills each row's nested grid by matching Dealer. That DataSet is cached in
 * Session["dsGetDistributorGroup"], where row binding, paging and export read it back without
 * querying again. The Go button reruns the procedure with the chosen filters and replaces the
 * cache. Clear resets the filters and empties the grid.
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
using System.Data.SqlClient;
using System.Data;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public partial class ExpandCollapseGrid : System.Web.UI.Page
{
    /// <summary>
    /// Connection used only by BindGridview. It is opened and closed within each call, and
    /// btnGo_Click uses its own connection instead.
    /// </summary>
    private OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export export = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// A new page instance is built for each request, so this field and strUserType start empty on
    /// every postback. Handlers that need the user id read it again from Session.
    /// </summary>
    private string strUserId = string.Empty;
    private string strDistributorLabelName = string.Empty;
    string strSqlQuery = string.Empty;
    /// <summary>
    /// Adapter rebuilt for each procedure call; it keeps no state between requests.
    /// </summary>
    private OdbcDataAdapter da;
    DataSet dsData = new DataSet();
    DataTable dtData = new DataTable();
    string strUOMIds = string.Empty;
    bool IsHeader;
    string strUserType = string.Empty;
    /// <summary>
    /// Runs its setup only on the first request, because the lists keep their items and selections
    /// across postbacks through view state. If Session["UserId"] is missing, ToString throws, the
    /// catch logs the error and the page renders with empty lists.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                strUserId = Session["UserId"].ToString();
                if (!Page.IsPostBack)
                {
                    // The user type must be loaded before fillCombo, because fillCombo picks the
                    // distributor filter and the allowed units from it.
                    strSqlQuery = "Select Type from UserMaster where id='" + strUserId + "'";
                    strUserType = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                    fillCombo();
                    // The initial bind uses whichever year fillCombo selected first, with no
                    // distributor or unit chosen.
                    BindGridview();
                    DivExcel.Visible = true;
                    divDisCount.Visible = true;
                }
            }
        }
        catch(Exception ex)
        {
            export.WriteToLog("ExpandCollapseGrid: Page_Load()", (ex.InnerException ?? ex).Message);
        }
    }
    /// <summary>
    /// Fills the distributor, year and unit lists in that order, reusing strSqlQuery for each
    /// query. It must run after strUserType is set.
    /// </summary>
    private void fillCombo()
    {
        DataSet distributordt = new DataSet();
        strSqlQuery = @"select controlname from reportcontrolmaster where controlid='Distributor'";
        string lblDistributor = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        // The Distributor caption is kept in view state so it is available on later postbacks.
        ViewState["lblDistributor"] = lblDistributor;

        // Only distributors that have a row in DistributorDivisionVerification are listed, and
        // distinct removes the repeats that the join produces.
        strSqlQuery = @"select distinct cast(PDistributor.DistributorId as int) as DistributorId,Distributor from PDistributor,DistributorDivisionVerification where DistributorDivisionVerification.DistributorId=PDistributor.DistributorId";

        // Type 3 sees only the distributors whose Userid is this user. Types 7 and 8 see the
        // distributors linked to the user in DISTRIBUTORDIVISIONSALESMAN. Any other type gets the
        // full verified list.
        if (strUserType == "3")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.Userid = '" + strUserId + "'";
        }
        else
            if (strUserType == "7")
            {
                strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
            }
            else
                if (strUserType == "8")
                {
                    strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
                }
        strSqlQuery += " order by Distributor";
        distributordt = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strSqlQuery);
        lstDistributor.DataSource = distributordt;
        lstDistributor.DataTextField = "Distributor";
        lstDistributor.DataValueField = "DistributorId";
        lstDistributor.DataBind();

        // Lists only years with dates up to today, newest first, so index 0 is the latest year.
        // btnClear_Click relies on that ordering when it resets the selection.
        strSqlQuery = @"select distinct Fyear as FyearId,Fyear from Pdate where Date <= getdate() order by Fyear desc";
        distributordt = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "FYear", strSqlQuery);
        ddlYear.DataSource = distributordt;
        ddlYear.DataTextField = "Fyear";
        ddlYear.DataValueField = "FyearId";
        ddlYear.DataBind();

        // AllowedUOM is placed directly inside an IN list below, so it is expected to hold
        // comma-separated UOMMaster ids.
        var UOMID = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AllowedUOM from UserTypeWiseUOM where UserType= " + strUserType);
        if (!string.IsNullOrEmpty(UOMID))
        {
            // With an allowed list, the unit choices are limited to those ids.
            strSqlQuery = @"select UOMKey as Id,UOMDescription as Name from UOMMaster where id in (" + UOMID + ") ";
            genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select DefaultUOM from UserTypeWiseUOM where UserType= " + strUserType);
        }
        else
        {
            genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
            // Without an allowed list for this user type, every unit flagged IsQuantity is
            // offered.
            strSqlQuery = @"select UOMKey as Id,UOMDescription as Name from UOMMaster where IsQuantity=1";
        }
        distributordt = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMDescription", strSqlQuery);
        ddlUnit.DataSource = distributordt;
        ddlUnit.DataTextField = "Name";
        ddlUnit.DataValueField = "Id";
        ddlUnit.DataBind();
    }
    /// <summary>
    /// Writes the cached detail table as an HTML table to a file under the application root,
    /// optionally converts it, and opens it in a new browser window. It depends on a prior bind
    /// having filled the session cache.
    /// </summary>
    protected void btExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string strTableEjoin = string.Empty;
            string strWhereTitle = string.Empty;
            string Url = string.Empty;
            string strFilename = string.Empty;
            string _strSqlQry = string.Empty;
            string strOutletSubQry = string.Empty;
            string strItemSubQry = string.Empty;
            DataSet dsPrintData = null;
            string ExcelType = "xls";
            string sParam = string.Empty;
            strWhereTitle = (string)ViewState["strWhereTitle"];
            if (Session["dsGetDistributorGroup"] != null)
            {
                dsPrintData = (DataSet)Session["dsGetDistributorGroup"];
            }
            // The file name joins the session user name, a fixed label and a timestamp to the
            // second. The hh part uses the 12-hour clock.
            Url = (string)Session["UserName"] + "_" + "ExpandAndCollapseGrid" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExcelType;
            string Path = string.Empty;
            Path = Server.MapPath(Url);
            // Any existing file at this path is deleted first, because File.AppendText below would
            // otherwise add this export to its end.
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
            }

            System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
            HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);

            StreamWriter SWGeneral = default(StreamWriter);

            IsHeader = true;
            string strgvHeaderDetails;
            // Only table 1, the detail rows, is exported. If the session cache is empty,
            // dsPrintData is null, the call throws, and the catch only logs it, so no window
            // opens.
            strgvHeaderDetails = ConvertDataTableToHTML(dsPrintData.Tables[1]);
            SWGeneral = File.AppendText(Path);
            SWGeneral.WriteLine(strgvHeaderDetails);
            SWGeneral.Close();

            // A missing Session["IsExcel"] throws here and is logged. When the value is false, the
            // file stays as HTML with an .xls extension.
            bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (isExcel)
            {
                genClass.SaveAsExcel(Path);
            }
            string strPath = "<script language=JavaScript>window.open('" + Url + "','" + "ExpandCollapseGrid" + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" stops the window-opening script from being registered twice
            // in one response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", @strPath);
        }
        catch (Exception ex)
        {
            export.WriteToLog("ExpandCollapseGrid: btnExcel_Click()", (ex.InnerException ?? ex).Message);
        }
    }
    /// <summary>
    /// Produces one header row of column names followed by one row per data row, with cells in
    /// column order. Each cell is value.ToString(), so DBNull becomes an empty cell, and the text
    /// is written as is.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        builder.Append("<tr>");
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            builder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>");
        }
        builder.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            builder.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                builder.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
            }
            builder.Append("</tr>");
        }
        builder.Append("</table>");
        return builder.ToString();
    }
    /// <summary>
    /// Runs the procedure with the signed-in user, an empty distributor list and unit, and the
    /// selected year, then caches the result and binds the outer grid. The finally block closes the
    /// shared connection even when filling fails.
    /// </summary>
    protected void BindGridview()
    {
        DataSet ds = new DataSet();
        string strDistributorid = string.Empty;
        string strUOMDescription = string.Empty;
        string strSqlQry = string.Empty;
        string strYearId = string.Empty;
        try
        {
            // The connection is closed first so that Open does not throw if it was left open.
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
            odbcconn.Open();
            strYearId = ddlYear.SelectedValue;
            // ODBC binds ? markers by position, so the four AddWithValue calls must stay in this
            // order; their names are not used for matching.
            strSqlQry = "exec prDashboardDistributorGroupWiseSA ?,?,?,?";
            da = new OdbcDataAdapter(strSqlQry, odbcconn);
            da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
            da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorid);
            da.SelectCommand.Parameters.AddWithValue("@UOM", strUOMDescription);
            da.SelectCommand.Parameters.AddWithValue("@Year", strYearId);
            // A timeout of 0 lets the procedure run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            if (ds.Tables[0] == null || ds.Tables[0].Rows.Count == 0)
            {
                // The cache is cleared when there are no rows, so paging and export do not show
                // results from an earlier search.
                Session["dsGetDistributorGroup"] = null;
                gvCustomers.DataSource = null;
                gvCustomers.DataBind();
            }
            else
            {
                Session["dsGetDistributorGroup"] = ds;
                gvCustomers.DataSource = ds.Tables[0];
                gvCustomers.DataBind();
                lblDistCount.Style.Add("visibility", "visible");
                // The count is the number of detail rows in table 1, not the number of outer grid
                // rows.
                lblDistCount.Text = "Count of distributors: " + ds.Tables[1].Rows.Count;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ExpandCollapseGrid: BindGridview()", (ex.InnerException ?? ex).Message);
        }
        finally
        {
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
        }
    }
    /// <summary>
    /// Fires for each outer row while gvCustomers binds, and fills that row's nested gvOrders. It
    /// reads the cache, so the cache must be set before DataBind, as both bind paths do.
    /// </summary>
    protected void OnRowDataBound(Object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            string custId = e.Row.Cells[1].Text;
            DataSet ds = new DataSet();
            ds = (DataSet)Session["dsGetDistributorGroup"];
            // Cell 1 holds the Dealer text HTML-encoded, so it is decoded first. Apostrophes are
            // then doubled for DataTable.Select syntax, for example O'Neil becomes 'O''Neil'.
            string filter = "Dealer ='" + Server.HtmlDecode(custId).Replace("'", "''") + "'";
            // Removes any "amp;" left after one decode. For example, "A &amp;amp; B" decodes to "A
            // &amp; B" and becomes "A & B".
            filter = filter.Replace("amp;", "");
            GridView gvOrders = e.Row.FindControl("gvOrders") as GridView;
            // CopyToDataTable throws when no rows match, so every Dealer in table 0 needs at least
            // one matching row in table 1.
            gvOrders.DataSource = ds.Tables[1].Select(filter).CopyToDataTable();
            gvOrders.DataBind();
        }
    }
    /// <summary>
    /// Runs the same procedure as BindGridview, but with the selected distributors and unit, and on
    /// its own connection. It also updates the summary labels that show the chosen year, unit and
    /// distributor count.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        DataSet dsData = new DataSet();
        string strDistributorId = string.Empty;
        string strUOMDescription = string.Empty;
        string strQry = string.Empty;
        int count = 0;
        string tooltiptext = string.Empty;
        lblShowSelectedItem.Visible = true;
        lblYear.Text = ddlYear.SelectedItem.Text;
        lblUom.Text = ddlUnit.SelectedItem.Text;
        DivExcel.Visible = true;
        lblDistCount.Text = "";
        try
        {
            strUserId = Session["UserId"].ToString();
            // Returns to the first page so the new result does not open on a page index left over
            // from the previous search.
            gvCustomers.PageIndex = 0;
            strUOMDescription = ddlUnit.SelectedValue.ToString();
            string strYear = ddlYear.SelectedValue;
            // With nothing selected, the distributor summary labels are hidden and an empty id
            // list is sent.
            if (lstDistributor.SelectedItem == null)
            {
                lblT_Outlet.Visible = false;
                lblOutlet.Visible = false;
            }

            foreach (ListItem li in lstDistributor.Items)
            {
                if (li.Selected)
                {
                    lblT_Outlet.Visible = true;
                    lblOutlet.Visible = true;
                    strDistributorId = strDistributorId + li.Value + ",";
                    strDistributorId = strDistributorId + li.Value + ",";
                    count++;
                    // The label shows the running count of selected items, and the tooltip lists
                    // their names separated by commas.
                    lblOutlet.Text = count + " Selected";
                    tooltiptext = tooltiptext + li.Text + ",";
                    lblOutlet.ToolTip = tooltiptext.TrimEnd(',');
                }
            }
            // Removes the trailing comma left by the loop.
            if (strDistributorId.Length > 0)
                strDistributorId = strDistributorId.Substring(0, strDistributorId.Length - 1);


            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            strQry = "exec prDashboardDistributorGroupWiseSA ?,?,?,?";
            da = new OdbcDataAdapter(strQry, conn);
            da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
            da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
            da.SelectCommand.Parameters.AddWithValue("@UOM", strUOMDescription);
            da.SelectCommand.Parameters.AddWithValue("@Year", strYear);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dsData);
            // No rows clears the cache and the grid and shows "Data not found". Otherwise the new
            // DataSet replaces the cache before DataBind, because OnRowDataBound reads from it.
            if (dsData.Tables[0] == null || dsData.Tables[0].Rows.Count == 0)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Data not found";
                Session["dsGetDistributorGroup"] = null;
                gvCustomers.DataSource = null;
                gvCustomers.DataBind();
            }
            else
            {
                lblMessage.Visible = false;
                lblMessage.Text = "";
                Session["dsGetDistributorGroup"] = dsData;
                gvCustomers.DataSource = dsData.Tables[0];
                gvCustomers.DataBind();
                lblDistCount.Style.Add("visibility", "visible");
                lblDistCount.Text = "Count of distributors: " + dsData.Tables[1].Rows.Count;
            }
        }
        catch (Exception ex)
        {
            // The finally block below closes the connection again, so both paths leave it closed.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            export.WriteToLog("ExpandCollapseGrid: btnGo_Click()", (ex.InnerException ?? ex).Message);
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Resets every filter to its first item and empties the grid and labels. The session cache is
    /// left as it is.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        lstDistributor.ClearSelection();
        lblMessage.Visible = false;
        lblMessage.Text = "";
        ddlUnit.SelectedIndex = 0;
        gvCustomers.DataSource = null;
        gvCustomers.DataBind();
        lblMessage.Text = string.Empty;
        gvCustomers.PageIndex = 0;
        ddlYear.SelectedIndex = 0;
        ddlUnit.SelectedIndex = 0;
        lblOutlet.ToolTip = string.Empty;
        lblOutlet.Text = string.Empty;
        lblShowSelectedItem.Visible = false;
        DivExcel.Visible = false;
        lblDistCount.Text = string.Empty;
    }
    /// <summary>
    /// Rebinds from the cached DataSet without querying again. With no DataMember set, the GridView
    /// binds the first table, table 0. If the cache is empty, the grid is not rebound.
    /// </summary>
    protected void OnPageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
        gvCustomers.PageIndex = e.NewPageIndex;
        if (Session["dsGetDistributorGroup"] != null)
        {
            DataSet dsData = (DataSet)Session["dsGetDistributorGroup"];
            gvCustomers.DataSource = dsData;
            gvCustomers.DataBind();
        }
    }
}
