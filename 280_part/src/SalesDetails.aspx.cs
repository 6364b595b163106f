/*
 * Produces a sales-details report for a date range, salesman, stockist and area, shown as an HTML
 * table and exportable to a file. Page_Load opens a page-wide ODBC connection on every request and
 * reads the fiscal year's first month. On first load it also fills the salesman and stockist lists
 * and sets the range to the current month up to today. OnUnload closes that connection.
 * btnGenerate_Click runs prSalesDetails, keeps the DataSet in session and renders it through
 * Export_Master_ExcelMonthWiseSales. btnExportExcel_Click renders the stored DataSet again to a
 * file, so an export depends on an earlier Generate in the same session.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class SalesDetails : System.Web.UI.Page
{
    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    string excelHtml = "";
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    OdbcConnection conn;
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    string connectionString;
    string UserId;
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    Target smTarget = new Target();
    Linking supplierLink = new Linking();
    /// <summary>
    /// t is today, set on every load; t1 is reused as a working date by Page_Load and
    /// btnReset_Click.
    /// </summary>
    DateTime t,t1;
    /// <summary>
    /// Month number at which the fiscal year starts. btnReset_Click builds dates from it, so it
    /// must be 1 to 12.
    /// </summary>
    int FirstMonth;
    protected void Page_Load(object sender, EventArgs e)
    {
        t = DateTime.Today;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        UserId = (string)Session["UserId"];
        // The connection stays open for the whole request and is closed in OnUnload, so every
        // handler below can use it as is.
        conn.Open();

        OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
        // int.Parse throws if the setting's name value is not an integer.
        FirstMonth = Int32.Parse(cmd.ExecuteScalar().ToString());

        if (!Page.IsPostBack)
        {
            lblHeading.Text = cmGen.getPageHeading(Path.GetFileName(Request.Path), 0);
            // Lists type-2 users among those returned by fnGetUserChildren for the logged-in user;
            // a missing LoginId is passed as an empty string.
            OdbcDataAdapter daSalesMan = new OdbcDataAdapter("select id,name from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) ORDER BY name", conn);
            daSalesMan.SelectCommand.Parameters.AddWithValue("@LoginId", (string)Session["LoginId"] ?? "");
            DataSet dsSalesMan = new DataSet();
            daSalesMan.Fill(dsSalesMan, "UserMaster");
            daSalesMan.Dispose();
            ddlSalesMan.DataSource = dsSalesMan.Tables["UserMaster"];
            ddlSalesMan.DataTextField = "Name";
            ddlSalesMan.DataValueField = "id";
            ddlSalesMan.DataBind();
            ddlSalesMan.Items.Insert(0, "Select SalesMan");
            ddlSalesMan.SelectedIndex = 0;
            cmbDistributor.DataSource = supplierLink.FillDistributor(connectionString, "DistributorMaster", "", "distributordetails", "distributorid", (string)Session["LoginId"]);
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "Id";
            cmbDistributor.DataBind();
            ListItem itemStock = new ListItem("Select Stockiest", "");
            cmbDistributor.Items.Insert(0, itemStock);

            t1 = new DateTime(t.Year, t.Month, 1);

            lblFromDt.Text = t1.ToString("dd-MMM-yyyy");
            lblToDt.Text = DateTime.Today.ToString("dd-MMM-yyyy");
        }
        // Applied on every request, so the date boxes stay read-only after postbacks as well.
        lblFromDt.Attributes.Add("readonly", "readonly");
        lblToDt.Attributes.Add("readonly", "readonly");

    }
    protected override void OnUnload(EventArgs e)
    {
        if (conn != null)
        {
            conn.Close();
        }
        base.OnUnload(e);
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {

        if (lblFromDt.Text != "" && lblToDt.Text != "")
        {
            ds = new DataSet();
            OdbcDataAdapter da;
            // With no salesman chosen, the session UserId is sent instead, or an empty string if
            // it is absent.
            if (ddlSalesMan.SelectedIndex == 0)
            {
                da = new OdbcDataAdapter("EXEC prSalesDetails ?,?,?,?,?", conn);
                da.SelectCommand.Parameters.AddWithValue("@SalesMan", UserId ?? "");
            }
            else
            {

                da = new OdbcDataAdapter("EXEC prSalesDetails ?,?,?,?,?", conn);
                da.SelectCommand.Parameters.AddWithValue("@SalesMan", ddlSalesMan.SelectedValue.ToString());

            }
            // The remaining values follow the order of the five ? markers: distributor, from date,
            // to date, area id.
            da.SelectCommand.Parameters.AddWithValue("@Distributor", cmbDistributor.SelectedValue.ToString());
            da.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
            da.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
            da.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);

            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prSalesDetails";
            da.Fill(ds);
            // Stored under two keys; btnExportExcel_Click reads the dsSet copy.
            Session["ds"] = ds;
            Session["dsSet"] = ds;
            excelHtml = Export_Master_ExcelMonthWiseSales((string)Session["CompName"], "Sales Details", "For the period " + lblFromDt.Text + " to " + lblToDt.Text, "", "", ds, true, true);
            Label1.Text = excelHtml;
            btnAddFavourite.Enabled = true;

            btnExportExcel.Enabled = true;

        }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // The GUID in N format adds 32 hex digits, so each export names a new file.
        string rptName = "SalesDetails_" + Guid.NewGuid().ToString("N") + ".xls";
        string test= "";
        string strHead0 = string.Empty;
        string saveFileName = "";
        // The file is written under the page's folder on the server, and the browser later opens
        // it by its relative name.
        saveFileName = Server.MapPath(rptName);
        System.IO.StringWriter tw = new System.IO.StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(tw);       
        // Rebuilds the HTML from the session copy of the last generated DataSet. The current date
        // labels feed only the period caption, not the data.
        test = Export_Master_ExcelMonthWiseSales((string)Session["CompName"], "Sales Details", "For the period " + lblFromDt.Text + " to " + lblToDt.Text, "", "", (DataSet)Session["dsSet"], true, true);

        System.IO.StreamWriter sw = System.IO.File.AppendText(saveFileName);
        sw.WriteLine(test);
        sw.Close();       

        // Session IsExcel must be present and hold a boolean string; when it is true, the written
        // file is handed to genObj.SaveAsExcel.
        Boolean exportToExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (exportToExcel == true)
        {
            genObj.SaveAsExcel(saveFileName);
        }
        string script = "<script language=JavaScript>window.open('" + rptName + "','SalesDetails','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The fixed key lets only one window-opening script register per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Builds the report as one HTML string. It starts with a title block spanning the column count
    /// of Tables[0], then writes two header rows per table, then body rows from Tables[0] only.
    /// Session ErrorLocation and ErrorPosition are updated along the way as progress markers.
    /// </summary>
    public string Export_Master_ExcelMonthWiseSales(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        StringBuilder str = null;
        
        string colname = "";

        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter tw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);

            str = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            str.Append("<table>");
            str.Append("<table><tr align=center><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Book Antiqua\" color=\"Navy\" size=\"4\">" + ReportTitle + "</FONT>");
            str.Append("</tr><tr><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Book Antiqua\" color=\"Magenta\" size=\"2\">" + Control + "</FONT></td></tr>");
            str.Append("<tr><TD></td></tr>");
            str.Append("</table><table border=\"1\" cellspacing=\"0\" bordercolor=\"#CC9966\">");
            // Tables are visited from last to first, and each adds its own pair of header rows.
            for (int k = oDS.Tables.Count - 1; k > -1; k--)
            {
                int colCnt = oDS.Tables[k].Columns.Count;
                // The first header row holds the first four column names, then one two-wide cell
                // for every second column from index 4, labelled with the text before the hyphen.
                // For example, Jan-Qty and Jan-Value give a single Jan cell. Such names must
                // contain a hyphen, or Substring throws when IndexOf returns -1. The last column's
                // name closes the row.
                if (isColumnHeader == true)
                {
                    str.Append("<tr style=\"background-color:#CCCCCC;font-weight:bold;\">");
                    str.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[k].Columns[0].ColumnName.ToString() + "</FONT></TD>");
                    str.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[k].Columns[1].ColumnName.ToString() + "</FONT></TD>");
                    str.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[k].Columns[2].ColumnName.ToString() + "</FONT></TD>");
                    str.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[k].Columns[3].ColumnName.ToString() + "</FONT></TD>");
                    // For Dates 
                    for (int i = 4; i <= (oDS.Tables[k].Columns.Count) - 1; i = i + 2)
                    {
                        colname = oDS.Tables[k].Columns[i].ColumnName.ToString();
                        if (colname.Contains("REMARKS") == false)
                        {
                            colname = colname.Substring(0, colname.IndexOf("-"));
                            str.Append("<TD align='center' colspan='2'><FONT face=\"Book Antiqua\" size=\"2\">" + colname + "</FONT></TD>");
                        }
                    }
                    //For Remarks
                    str.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[k].Columns[(oDS.Tables[k].Columns.Count) - 1].ColumnName.ToString() + "</FONT></TD>");
                }
                // The second header row holds four blank cells, then the text after the hyphen for
                // each non-REMARKS column from index 4, so Jan-Qty and Jan-Value give Qty and
                // Value. A name with no hyphen appears whole here, because -1 + 1 starts at 0.
                if (isColumnHeader == true)
                {
                    str.Append("</tr><tr style=\"background-color:#CCCCCC;font-weight:bold;\">");
                    str.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\"></FONT></TD>");
                    str.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\"></FONT></TD>");
                    str.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\"></FONT></TD>");
                    str.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\"></FONT></TD>");
                    // For Dates 
                    for (int i = 4; i <= (oDS.Tables[k].Columns.Count) - 1; i++)
                    {
                        colname = oDS.Tables[k].Columns[i].ColumnName.ToString();
                        if (colname.Contains("REMARKS") == false)
                        {
                            colname = colname.Substring((colname.IndexOf("-") + 1));
                            str.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + colname + "</FONT></TD>");
                        }
                    }
                }
            }
            str.Append("</tr>");
            // Body rows come from Tables[0] only.
            for (int i = 0; i <= oDS.Tables[0].Rows.Count - 1; i++)
            {
                Boolean isTotal=false;
                str.Append("<tr align=right>");
                for (int j = 0; j <= oDS.Tables[0].Columns.Count - 1; j++)
                {
                    if (isTotal==false)
                    {
                        Boolean isNum = IsNumeric(oDS.Tables[0].Rows[i][j].ToString());
                        string Name = oDS.Tables[0].Rows[i][1].ToString();
                        // Cells are written only when isSrno and isColumnHeader are both true;
                        // otherwise each data row is an empty tr.
                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                // Rows whose second column contains TOTAL are shaded grey and
                                // bold. In all rows, numeric cells align right and other cells
                                // left.
                                if (Name.Contains("TOTAL"))
                                {
                                    if (isNum)
                                    {
                                        str.Append("<td align=right bgcolor='#CCCCCC'><b>" + oDS.Tables[0].Rows[i][j].ToString() + "</b></td>");
                                    }
                                    else
                                    {
                                        str.Append("<td align=left  bgcolor='#CCCCCC'><b>" + oDS.Tables[0].Rows[i][j].ToString() + "</b></td>");
                                    }
                                }
                                else
                                {
                                    if (isNum)
                                    {
                                        str.Append("<td align=right>" + oDS.Tables[0].Rows[i][j].ToString() + "</td>");
                                    }
                                    else
                                    {
                                        str.Append("<td align=left>" + oDS.Tables[0].Rows[i][j].ToString() + "</td>");
                                    }
                                }
                            }
                        }
                    }
                }
                str.Append("</tr>");
            }
            str.Append("</table>");
        }
        catch (OdbcException)
        {
        }

        // Only OdbcException is caught and ignored; other exceptions, such as a header name
        // without a hyphen, reach the caller.
        return str.ToString();

    }
    /// <summary>
    /// Returns true when the text parses as an int, or failing that as a double in the current
    /// culture. For example, "12" and "12.5" count as numeric, while "abc" and "" do not.
    /// </summary>
    private Boolean IsNumeric(string NDays)
    {
        Boolean isInt = false;
        int iDays = 0;
        isInt = int.TryParse(NDays, out iDays);
        if (isInt == false)
        {
            Double dNDays = 0.0;
            isInt = Double.TryParse(NDays, out dNDays);
        }
        return isInt;
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        // Clears the filters and sets the range to the fiscal year before the current one,
        // starting on day 1 of FirstMonth.
        cmbDistributor.SelectedIndex = 0;
        ddlSalesMan.SelectedIndex = 0;
        txtAreaID.Text = "";
        txtAreaName.Text = "";
        Label1.Text = "";
        t1 = DateTime.Today;
        // Before FirstMonth, the current fiscal year began last calendar year, so the previous one
        // starts two years back. With FirstMonth 4, 15 Feb 2024 gives 01-(month 4 name)-2022 and
        // 15 Jun 2024 gives 01-(month 4 name)-2023.
        if (t1.Month < FirstMonth)
        {
            lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + ((t1.Year - 1) - 1);
        }
        else
        {
            lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
        }
        // The end is the day before the first of FirstMonth, printed with its year minus one and
        // no zero padding on the day. With FirstMonth 4, 15 Feb 2024 gives 31-(month 3 name)-2023.
        // On 15 Jun 2024, 1 Apr 2025 minus a day gives 31 Mar 2025, printed with 2024.
        if (t1.Month < FirstMonth)
        {
            DateTime firm = new DateTime(t1.Year, FirstMonth, 1);
            // Subtracting 24 hours from midnight lands on midnight of the previous day.
            TimeSpan tsFirst = new TimeSpan(24, 0, 0);
            DateTime lastDay = firm.Subtract(tsFirst); 
            lblToDt.Text = lastDay.Day + "-" + rpt.getMonthInWords(lastDay.Month) + "-" + (lastDay.Year - 1) ;
        }
        else
        {
            DateTime firm = new DateTime(t1.Year+1, FirstMonth, 1);
            TimeSpan tsFirst = new TimeSpan(24, 0, 0);
            DateTime lastDay = firm.Subtract(tsFirst);
            
            lblToDt.Text = lastDay.Day + "-" + rpt.getMonthInWords(lastDay.Month) + "-" + (lastDay.Year-1) ;

        }
    }

}
