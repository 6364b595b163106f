/*
 * Builds a product-wise target versus achievement report: it runs the stored procedure
 * prProductWiseTargetVsAchievement over ODBC and renders the returned DataSet as an HTML table.
 * Page_Load opens a connection on every request, reads the FIRSTMONTH setting, and on first load
 * fills the salesman and stockiest lists and sets the default dates. Generate stores the DataSet
 * in Session and shows the HTML in Label1. Export rebuilds the same HTML from Session["dsSet"],
 * writes it to a uniquely named .xls file and opens that file in a popup. OnUnload closes the
 * connection that Page_Load opened.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Web.Configuration;


public partial class ProductWiseTargetVsAchievement : System.Web.UI.Page
{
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
    Target smTarget = new Target();
    Linking supplierLink = new Linking();

    private OdbcConnection conn;
    private string connectionString;
    private string UserId;

    DateTime t, t1;
    int FirstMonth;

    /// <summary>
    /// Runs on every request, postbacks included, because each request gets a new page instance
    /// with fresh fields. The connection and FirstMonth must be set here before any click handler
    /// uses them.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        t = System.DateTime.Today;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        UserId = (string)Session["UserId"];
        conn.Open();
        OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
        // The FIRSTMONTH setting must hold an integer month, since btnReset_Click passes it to the
        // DateTime constructor, where it must be between 1 and 12. A null or non-numeric value
        // throws here.
        FirstMonth = int.Parse(cmd.ExecuteScalar().ToString());
        this.txtAreaName.Attributes.Add("readonly", "readonly");
        if (!Page.IsPostBack)
        {
            // The login id is placed inside the SQL text with single quotes doubled, so a quote in
            // it cannot end the string literal.
            ddlSalesMan.DataSource = smTarget.FillDropDown(connectionString, "UserMaster", "select id,name from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + ((string)Session["LoginId"] ?? "").Replace("'", "''") + "')) ORDER BY name");
            ddlSalesMan.DataTextField = "Name";
            ddlSalesMan.DataValueField = "id";
            ddlSalesMan.DataBind();
            ddlSalesMan.Items.Insert(0, "Select SalesMan");
            ddlSalesMan.SelectedIndex = 0;
            cmbDistributor.DataSource = supplierLink.FillDistributor(connectionString, "DistributorMaster", "", "distributordetails", "distributorid", (string)Session["LoginId"]);
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "Id";
            cmbDistributor.DataBind();
            // The placeholder's value is empty, so when no stockiest is picked, SelectedValue
            // sends an empty DistributorId to the procedure.
            ListItem item = new ListItem("Select Stockiest", "");
            cmbDistributor.Items.Insert(0, item);

            // The default range runs from the first day of the current month to today.
            t1 = new System.DateTime(t.Year, t.Month, 1);
            lblFromDt.Text = t1.ToString("dd-MMM-yyyy");
            lblToDt.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
        }
        lblFromDt.Attributes.Add("readonly", "readonly");
        lblToDt.Attributes.Add("readonly", "readonly");
    }
    /// <summary>
    /// Closes the connection that Page_Load opened, once the page has finished processing the
    /// request.
    /// </summary>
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
        // A report is built only when both date boxes hold text. The boxes are readonly and are
        // filled by the calendar extenders.
        if (lblFromDt.Text != "" && lblToDt.Text != "")
        {
            ds = new DataSet(); 
            OdbcDataAdapter da;
            // Index 0 is the "Select SalesMan" placeholder, so the logged-in user's id is sent in
            // place of a salesman id.
            if (ddlSalesMan.SelectedIndex == 0)
            {
                da = new OdbcDataAdapter("EXEC prProductWiseTargetVsAchievement ?,?,?,?,?", conn);
                // ODBC binds parameters by position, not by name. The five AddWithValue calls must
                // stay in the same order as the five ? markers: user, distributor, from, to, area.
                da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            }
            else
            {
                da = new OdbcDataAdapter("EXEC prProductWiseTargetVsAchievement ?,?,?,?,?", conn);
                da.SelectCommand.Parameters.AddWithValue("@UserId", ddlSalesMan.SelectedValue.ToString());
            }
            da.SelectCommand.Parameters.AddWithValue("@DistributorId", cmbDistributor.SelectedValue.ToString());
            da.SelectCommand.Parameters.AddWithValue("@FromDt", lblFromDt.Text);
            da.SelectCommand.Parameters.AddWithValue("@ToDt", lblToDt.Text);
            da.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);
            // A timeout of 0 lets the procedure run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prProductWiseTargetVsAchievement";
            da.Fill(ds);
            // Session["dsSet"] is the copy that btnExportExcel_Click reads, so Generate must run
            // before Export.
            Session["ds"] = ds;
            Session["dsSet"] = ds;
            abc = Export_Master_ExcelMonthWiseSales((string)Session["CompName"], "ProductWise TargetVsAchievement", "For the period " + HttpUtility.HtmlEncode(lblFromDt.Text) + " to " + HttpUtility.HtmlEncode(lblToDt.Text), "", "", ds, true, true);
            Label1.Text = abc;

            btnAddFavourite.Enabled = true;
            btnExportExcel.Enabled = true;
        }
    }
    /// <summary>
    /// Writes the report HTML into a file in the page's own folder and then asks the browser to
    /// open it. The GUID in the file name keeps concurrent exports from overwriting each other.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strFileName = "ProductWiseTargetVsAchievement_" + Guid.NewGuid().ToString("N") + ".xls";
        string strHTML = "";
        string strScript = string.Empty;
        string fileNameWithPath = string.Empty;

        fileNameWithPath = Server.MapPath(strFileName);

        if (File.Exists(fileNameWithPath))
        {
            File.Delete(fileNameWithPath);
        }

        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        strHTML = Export_Master_ExcelMonthWiseSales((string)Session["CompName"], "ProductWise TargetVsAchievement", "For the period " + HttpUtility.HtmlEncode(lblFromDt.Text) + " to " + HttpUtility.HtmlEncode(lblToDt.Text), "", "", (DataSet)Session["dsSet"], true, true);
        StreamWriter wrtr = File.AppendText(fileNameWithPath);
        wrtr.WriteLine(strHTML);
        wrtr.Close();

        // Session["IsExcel"] must be set to text that Convert.ToBoolean accepts, such as "True" or
        // "False". If it is missing, ToString throws.
        bool IsExcelVar = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (IsExcelVar == true)
        {
            genObj.SaveAsExcel(fileNameWithPath);
        }
        string strOpenWindow = "<script language=JavaScript>window.open('" + strFileName + "','ProductWiseTargetVsAchievement','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The popup script is registered at most once per response under the key "clientScript".
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(GetType(), "clientScript", strOpenWindow);
        }
    }


    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Builds the report as HTML: a title block, two header rows built from column names, then one
    /// row per data row. Table 0 supplies the data rows, and the title's colspan also comes from
    /// table 0's column count.
    /// </summary>
    public string Export_Master_ExcelMonthWiseSales(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        StringBuilder sb = null;
        string hd = "";

        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            sb.Append("<table>");
            sb.Append("<table><tr align=center><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Book Antiqua\" color=\"Navy\" size=\"4\">" + ReportTitle + "</FONT>");
            sb.Append("</tr><tr><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Book Antiqua\" color=\"Magenta\" size=\"2\">" + Control + "</FONT></td></tr>");
            sb.Append("<tr><TD></td></tr>");
            sb.Append("</table><table border=\"1\" cellspacing=\"0\" bordercolor=\"#CC9966\">");

            int dataTable = 0;
            // Tables are walked from last to first, and each table adds its own two header rows.
            // With a single result table, this gives one pair of header rows.
            for (int i = oDS.Tables.Count - 1; i > -1; i--)
            {
                int NoOfRows = oDS.Tables[i].Columns.Count;


                if (isColumnHeader == true)
                {
                    sb.Append("<tr style=\"background-color:#CCCCCC;font-weight:bold;\">");


                    // Columns 0 to 2 are fixed leading columns. Every column from index 3 on must
                    // have a name containing "-", or Substring gets a length of -1 and throws.
                    sb.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[i].Columns[0].ColumnName.ToString() + "</FONT></TD>");
                    sb.Append("<TD align='center' width='100px'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[i].Columns[1].ColumnName.ToString() + "</FONT></TD>");
                    sb.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[i].Columns[2].ColumnName.ToString() + "</FONT></TD>");
                    // The first header row takes one name every five columns, starting at index 3,
                    // and prints the text before its first "-". A name containing "AVG-" spans two
                    // cells; any other spans five. For example, a column named X-Y at index 3
                    // prints X over five cells.
                    for ( int j = 3; j <= oDS.Tables[i].Columns.Count-1;j=j+5)
                    {
                        hd = oDS.Tables[i].Columns[j].ColumnName.ToString();
                        
                        if (hd.Contains("AVG-"))
                            sb.Append("<TD align='center' colspan='2'><FONT face=\"Book Antiqua\" size=\"2\">" + hd.Substring(0,hd.IndexOf("-")) + "</FONT></TD>");
                        else
                            sb.Append("<TD align='center' colspan='5'><FONT face=\"Book Antiqua\" size=\"2\">" + hd.Substring(0, hd.IndexOf("-")) + "</FONT></TD>");
                    }

                }
                

                if (isColumnHeader == true)
                {
                    sb.Append("</tr><tr style=\"background-color:#CCCCCC;font-weight:bold;\">");


                    sb.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\"></FONT></TD>");
                    sb.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\"></FONT></TD>");
                    sb.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\"></FONT></TD>");
                    // The second header row prints, for each column from index 3, the text after
                    // its first "-". So X-Y shows Y, below X from the first row.
                    for (int k = 3; k <= oDS.Tables[i].Columns.Count-1; k++)
                    {
                        hd = oDS.Tables[i].Columns[k].ColumnName.ToString();
                        hd = hd.Substring(hd.IndexOf("-") + 1);
                        sb.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + hd + "</FONT></TD>");
                    }                        
                }
            }

            // Closes the last header row before the data rows begin.
            sb.Append("</tr>");
            int J = 1;
            for (int j = 0; j <= oDS.Tables[dataTable].Rows.Count - 1; j++)
            {
                bool isBold = false;
                sb.Append("<tr align=right>");

                for (int k = 0; k <= oDS.Tables[dataTable].Columns.Count - 1; k++)
                {
                    if (!isBold)
                    {
                        bool IsNumericColumn = IsNumeric(oDS.Tables[dataTable].Rows[j][k].ToString());
                        // Column 1 of the row controls the layout: text containing "TOTAL" marks a
                        // grey bold total row, and empty text marks a row without a serial number.
                        string qqqq = oDS.Tables[dataTable].Rows[j][1].ToString();
                        // Rows are written only when isSrno and isColumnHeader are both true; both
                        // callers on this page pass true.
                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                if (qqqq.Contains("TOTAL"))
                                {
                                    if (IsNumericColumn)
                                    {
                                        // In a total row, column 0 is left blank even when it
                                        // holds a number.
                                        if (k == 0)
                                        {
                                            sb.Append("<td align=right bgcolor='#CCCCCC'><font color='white'><b></b></font></td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=right bgcolor='#CCCCCC'><b>" + HttpUtility.HtmlEncode(oDS.Tables[dataTable].Rows[j][k].ToString()) + "</b></td>");
                                        }
                                    }
                                    else
                                    {
                                        sb.Append("<td align=left  bgcolor='#CCCCCC'><b>" + HttpUtility.HtmlEncode(oDS.Tables[dataTable].Rows[j][k].ToString()) + "</b></td>");
                                    }
                                }
                                else
                                {
                                    // In ordinary rows, column 0 shows the running serial J
                                    // instead of its stored value. J advances only for rows whose
                                    // column 1 is not empty, so blank rows do not use up a number.
                                    if ((k == 0) && (oDS.Tables[dataTable].Rows[j][1].ToString() != ""))
                                    {
                                        sb.Append("<td align=right>" + J++ + "</td>");
                                    }
                                    else if ((k == 0) && (oDS.Tables[dataTable].Rows[j][1].ToString() == ""))
                                    {
                                        sb.Append("<td align=right>" + "</td>");
                                    }
                                    else
                                    {
                                        // Cells that parse as numbers are right-aligned and all
                                        // others left-aligned. Every cell value is HTML-encoded.
                                        if (IsNumericColumn)
                                        {
                                            sb.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[dataTable].Rows[j][k].ToString()) + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[dataTable].Rows[j][k].ToString()) + "</td>");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                sb.Append("</tr>");
            }

            sb.Append("</table>");
        }
        catch (OdbcException)
        {
        }

        return sb.ToString();
    }
    /// <summary>
    /// Tries int first, then double with the current culture, so "12", "12.5" and "-3" count as
    /// numeric but "" and "n/a" do not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isNum;
        int retNum;
        isNum = int.TryParse(NDays, out retNum);
        if (!isNum)
        {
            double Amt;
            isNum = double.TryParse(NDays, out Amt);
        }
        return isNum;
    }
    /// <summary>
    /// Clears all filters and the report, then sets the date range from FirstMonth, the month the
    /// period starts in.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        cmbDistributor.SelectedIndex = 0;
        ddlSalesMan.SelectedIndex = 0;
        txtAreaID.Text = "";
        txtAreaName.Text = "";
        Label1.Text = "";
        t1 = System.DateTime.Today;
        // The From year depends on whether the current month is before FirstMonth. Before it, the
        // year is the current year minus 2; otherwise, it is the current year minus 1.
        if (t1.Month < FirstMonth)
        {
            lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1 - 1);
        }
        else
        {
            lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
        }
        if (t1.Month < FirstMonth)
        {
            // Subtracting 24 hours from the first day of FirstMonth gives the last day of the
            // month before it. With FirstMonth 4, that is day 31 of month 3, which covers both 30-
            // and 31-day months.
            System.DateTime rd = new System.DateTime(t1.Year, FirstMonth, 1);
            // create a TimeSpan object which corresponds to 24 hourse
            System.TimeSpan ts = new System.TimeSpan(24, 0, 0);
            System.DateTime rdMonth = rd.Subtract(ts);
            lblToDt.Text = rdMonth.Day + "-" + rpt.getMonthInWords(rdMonth.Month) + "-" + (rdMonth.Year - 1);
        }
        else
        {
            // Here the base date is in the following year. The printed year is then lowered by
            // one, just as in the other branch.
            System.DateTime rd = new System.DateTime(t1.Year + 1, FirstMonth, 1);
            // create a TimeSpan object which corresponds to 24 hourse
            System.TimeSpan ts = new System.TimeSpan(24, 0, 0);
            System.DateTime rdMonth = rd.Subtract(ts);
            lblToDt.Text = rdMonth.Day + "-" + rpt.getMonthInWords(rdMonth.Month) + "-" + (rdMonth.Year - 1);
        }
    }
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // The area id values are URL-encoded into the query string, and the whole path is then
        // JavaScript-string-encoded for the inline script. Session["UserAreaID"] must be set, or
        // ToString throws.
        string viewAreaPath = "ViewAreaTreeImage.aspx?parentName=" + "ProductWiseTargetVsAchievement" + "&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(this.txtAreaID.Text);
        string strScript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(viewAreaPath) + "';mywin.focus();</script>";
        // Response.Write places the script ahead of the page markup, so the popup opens as soon as
        // the response loads.
        Response.Write(strScript);
    }
}
