/*
 * Shows a product-wise target against achievement report for a date range, optionally narrowed to
 * a salesman, distributor and area. Every request opens conn and reads the financial-year start
 * month from settings; OnUnload closes conn. On the first load the page fills the salesman and
 * distributor lists and defaults the range to the current month so far. Generate runs
 * prProductWiseTargetVsAchievement, keeps the result in Session, and renders it through
 * Export_Master_ExcelMonthWiseSales into Label1. Export re-renders the stored result into a new
 * .xls file and opens it in a pop-up, so it needs a Generate earlier in the same session.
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
using System.IO;

using System.Data.Odbc;

using System.Text;

using CLImport;

public class ProductWiseTargetVsAchievement : System.Web.UI.Page
{
    /// <summary>
    /// Opened in Page_Load on every request, used by the report query, and closed in OnUnload.
    /// </summary>
    OdbcConnection conn ;
    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    String excelHtml = "";
    Report Move = new Report();
    string connectionString;
    DataSet ds1 = new DataSet();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    Target smTarget = new Target();
    
    Linking supplierLink = new Linking();
    string UserId;
    DateTime t, labelDate;
    /// <summary>
    /// Month number taken from the FIRSTMONTH setting; only the reset handler uses it, to work out
    /// financial-year bounds.
    /// </summary>
    int FirstMonth;

    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label Label2;
    protected DropDownList cmbDistributor;
    protected Label Label3;
    protected DropDownList ddlSalesMan;
    protected LinkButton MyLnkButton;
    protected TextBox txtAreaName;
    protected Label lblFrom;
    protected TextBox lblFromDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected Label lblTo;
    protected TextBox lblToDt;
    protected Button btnGenerate;
    protected Button btnExportExcel;
    protected Button btnReset;
    protected TextBox txtAreaID;
    protected Label Label1;
    protected Button btnAddFavourite;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        t = DateTime.Today;
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        UserId = (string)Session["UserId"];
        // This runs before the postback check, so every request, postbacks included, reads the
        // setting. int.Parse throws if the value is missing or not a whole number.
        conn.Open();
          OdbcCommand cmd2 = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
          FirstMonth = int.Parse(cmd2.ExecuteScalar().ToString());
        txtAreaName.Attributes.Add("readonly", "readonly");
        if (!Page.IsPostBack)
        {


            

           // Salesmen are users of type '2' below the logged-in user as returned by
           // fnGetUserChildren. The login id is built into the SQL text with its single quotes
           // doubled. The inserted item at index 0 stands for no salesman.
           ddlSalesMan.DataSource = smTarget.FillDropDown(connectionString, "UserMaster", "select id,name from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + ((string)Session["LoginId"] ?? "").Replace("'", "''") + "')) ORDER BY name");
           ddlSalesMan.DataTextField = "Name";
           ddlSalesMan.DataValueField = "id";
           ddlSalesMan.DataBind();
           ddlSalesMan.Items.Insert(0, "Select SalesMan");
           ddlSalesMan.SelectedIndex = 0;
							
            // The placeholder has an empty value, so with no distributor chosen the procedure
            // receives "" for @DistributorId.
            cmbDistributor.DataSource = supplierLink.FillDistributor(connectionString, "DistributorMaster", "", "distributordetails", "distributorid", (string)Session["LoginId"]);
           
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "Id";                        
            cmbDistributor.DataBind();
            ListItem lst1 = new ListItem("Select Stockiest", "");
            cmbDistributor.Items.Insert(0, lst1);

           
            
            
            // The default range runs from the first of the current month to today, e.g. on the
            // 17th it is the 1st to the 17th of that month, as dd-MMM-yyyy text.
            labelDate = new DateTime(t.Year, t.Month, 1);
            lblFromDt.Text = labelDate.ToString("dd-MMM-yyyy");
            lblToDt.Text = DateTime.Today.ToString("dd-MMM-yyyy");
        }

        // The dates are set read-only on every request, so the user changes them only through the
        // calendar extenders.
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
        // If either date is empty, the click does nothing and the earlier output stays.
        if (lblFromDt.Text != "" && lblToDt.Text != "")
        {
                ds = new DataSet();
                // The two branches differ only in @UserId: with the placeholder selected it is the
                // logged-in user (or "" when the session has none), otherwise the chosen
                // salesman's id.
                if (ddlSalesMan.SelectedIndex == 0)
                {
                
                    // ODBC binds ? markers by position, not by name, so the AddWithValue calls
                    // must stay in the procedure's parameter order.
                    OdbcDataAdapter dataAdapter = new OdbcDataAdapter("EXEC prProductWiseTargetVsAchievement ?,?,?,?,?", conn);
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", cmbDistributor.SelectedValue.ToString());
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);
					// A timeout of 0 waits for the procedure however long it runs.
					dataAdapter.SelectCommand.CommandTimeout = 0;
                    Session["ErrorPosition"] = "After EXEC prProductWiseTargetVsAchievement";
                    dataAdapter.Fill(ds);
                    // The same DataSet is stored under two keys; the export handler reads "dsSet".
                    Session["ds"] = ds;
                    Session["dsSet"] = ds;
                    excelHtml = Export_Master_ExcelMonthWiseSales(((string)Session["CompName"]), "ProductWise TargetVsAchievement", "For the period " + lblFromDt.Text + " to " + lblToDt.Text, "", "", ds,  true,true);
                    Label1.Text = excelHtml;
                }
                
				else
                {
                    OdbcDataAdapter dataAdapter = new OdbcDataAdapter("EXEC prProductWiseTargetVsAchievement ?,?,?,?,?", conn);
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@UserId", ddlSalesMan.SelectedValue.ToString());
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", cmbDistributor.SelectedValue.ToString());
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);
                    dataAdapter.SelectCommand.CommandTimeout = 0;
                    Session["ErrorPosition"] = "After EXEC prProductWiseTargetVsAchievement";
                    dataAdapter.Fill(ds);
                    Session["ds"] = ds;
                    Session["dsSet"] = ds;
                    excelHtml = Export_Master_ExcelMonthWiseSales(((string)Session["CompName"]), "ProductWise TargetVsAchievement", "For the period " + lblFromDt.Text + " to " + lblToDt.Text, "", "", ds,   true, true);
                    Label1.Text = excelHtml;
                        }
                // Export only becomes usable after a report has been generated.
                btnAddFavourite.Enabled = true;
                btnExportExcel.Enabled = true;
        }
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        
        // A GUID in the name gives each export its own file beside the page, so concurrent users
        // do not write into the same file.
        string relativePath = "ProductWiseTargetVsAchievement_" + Guid.NewGuid().ToString("N") + ".xls";
        string strTextToWrite = "";
        string pathToFolder = string.Empty;
        string tarGetPath = string.Empty;
        tarGetPath = Server.MapPath(relativePath);

        if (File.Exists(tarGetPath))
        {
            File.Delete(tarGetPath);
        }
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // The table is rebuilt from the DataSet saved by Generate, but the subtitle takes whatever
        // dates the text boxes hold now.
        strTextToWrite = Export_Master_ExcelMonthWiseSales(((string)Session["CompName"]), "ProductWise TargetVsAchievement", "For the period " + lblFromDt.Text + " to " + lblToDt.Text, "", "", (DataSet)Session["dsSet"],true, true);

        StreamWriter wr = File.AppendText(tarGetPath);

        wr.WriteLine(strTextToWrite);
        wr.Close();
        // Session["IsExcel"] must hold text that Convert.ToBoolean accepts, True or False; when
        // true, the written HTML file is passed to genObj.SaveAsExcel.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
        {
            genObj.SaveAsExcel(tarGetPath);
        }
        // The pop-up loads the written file through its page-relative name. Registration under one
        // key adds the script once per response.
        string strPopUp = "<script language=JavaScript>window.open('" + relativePath + "','ProductWiseTargetVsAchievement','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strPopUp);
        }
       
    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        
        


    }

    /// <summary>
    /// Builds the report as an HTML table: two title rows, two header rows per table, then the rows
    /// of table 0 only. Columns 0 to 2 are fixed. From column 3, names are expected as
    /// "group-part": the first header row shows the group and the second shows the part. For
    /// example, "Jan-Target" gives "Jan" over "Target". Every column from index 3 needs a hyphen,
    /// because Substring with IndexOf's -1 throws, and only OdbcException is caught.
    /// </summary>
    public string Export_Master_ExcelMonthWiseSales(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        StringBuilder strwrite = null;
        String strBal = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            strwrite = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            strwrite.Append("<table>");
            strwrite.Append("<table><tr align=center><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Book Antiqua\" color=\"Navy\" size=\"4\">" + ReportTitle + "</FONT>");
            strwrite.Append("</tr><tr><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Book Antiqua\" color=\"Magenta\" size=\"2\">" + Control + "</FONT></td></tr>");
            strwrite.Append("<tr><TD></td></tr>");
            strwrite.Append("</table><table border=\"1\" cellspacing=\"0\" bordercolor=\"#CC9966\">");

            int tableIndex = 0;
            int TableCounter = 0;
            // Tables are walked from last to first, and each adds its own pair of header rows, so
            // a single-table result gives exactly one pair.
            for (TableCounter = oDS.Tables.Count - 1; TableCounter > -1; TableCounter--)
            {
                if (isColumnHeader)
                {
                    strwrite.Append("<tr style=\"background-color:#CCCCCC;font-weight:bold;\">");
                    strwrite.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[TableCounter].Columns[0].ColumnName.ToString() + "</FONT></TD>");
                    strwrite.Append("<TD align='center' width='100px'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[TableCounter].Columns[1].ColumnName.ToString() + "</FONT></TD>");
                    strwrite.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + oDS.Tables[TableCounter].Columns[2].ColumnName.ToString() + "</FONT></TD>");
                    // The group header steps five columns at a time: a group name holding "AVG-"
                    // spans two cells and any other spans five.
                    for (int colHerCounter = 3; colHerCounter <= oDS.Tables[TableCounter].Columns.Count - 1; colHerCounter = colHerCounter + 5)
                    {
                        strBal = oDS.Tables[TableCounter].Columns[colHerCounter].ColumnName.ToString();
                        if (strBal.Contains("AVG-"))
                        {
                            strwrite.Append("<TD align='center' colspan='2'><FONT face=\"Book Antiqua\" size=\"2\">" + strBal.Substring(0, strBal.IndexOf("-")) + "</FONT></TD>");

                        }
                        else
                        {
                            strwrite.Append("<TD align='center' colspan='5'><FONT face=\"Book Antiqua\" size=\"2\">" + strBal.Substring(0, strBal.IndexOf("-")) + "</FONT></TD>");
                        }

                    }
                }
                if (isColumnHeader)
                {
                    strwrite.Append("</tr><tr style=\"background-color:#CCCCCC;font-weight:bold;\">");
                    strwrite.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\"></FONT></TD>");
                    strwrite.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\"></FONT></TD>");
                    strwrite.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\"></FONT></TD>");
                    for (int colHerCounter = 3; colHerCounter <= oDS.Tables[TableCounter].Columns.Count - 1; colHerCounter++)
                    {
                        strBal = oDS.Tables[TableCounter].Columns[colHerCounter].ColumnName.ToString();
                        strBal = strBal.Substring(strBal.IndexOf("-") + 1);
                        strwrite.Append("<TD align='center'><FONT face=\"Book Antiqua\" size=\"2\">" + strBal + "</FONT></TD>");
                    }
                }
            }
            // Closes the last header row opened above.
            strwrite.Append("</tr>");
            // The serial number advances only on non-total rows whose label in column 1 is
            // non-empty. For example, labels "A", "" and "B" number as 1, blank, 2.
            int intSno = 1;
            //Result Area
            for (int i = 0; i <= oDS.Tables[tableIndex].Rows.Count - 1; i++)
            {
                bool isBold = false;
                strwrite.Append("<tr align=right>");
                for (int colCounter = 0; colCounter <= oDS.Tables[tableIndex].Columns.Count - 1; colCounter++)
                {
                    if (!isBold)
                    {
                        Boolean isNumber = IsNumeric(oDS.Tables[tableIndex].Rows[i][colCounter].ToString());
                        // Column 1 is the row label, and a case-sensitive "TOTAL" in it marks a
                        // total row, drawn bold on grey. Column 0 on such a row is blanked when
                        // numeric.
                        string strAreaVal = oDS.Tables[tableIndex].Rows[i][1].ToString();
                        // Cells are written only when isSrno and isColumnHeader are both true;
                        // otherwise each row comes out as an empty <tr></tr>. This page always
                        // passes true for both.
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                if (strAreaVal.Contains("TOTAL"))
                                {
                                    if (isNumber)
                                    {
                                        if (colCounter == 0)
                                        {
                                            strwrite.Append("<td align=right bgcolor='#CCCCCC'><font color='white'><b>" + "" + "</b></font></td>");
                                        }
                                        else
                                        {
                                            strwrite.Append("<td align=right bgcolor='#CCCCCC'><b>" + HttpUtility.HtmlEncode(oDS.Tables[tableIndex].Rows[i][colCounter].ToString()) + "</b></td>");
                                        }
                                    }
                                    else
                                    {
                                        strwrite.Append("<td align=left  bgcolor='#CCCCCC'><b>" + HttpUtility.HtmlEncode(oDS.Tables[tableIndex].Rows[i][colCounter].ToString()) + "</b></td>");
                                    }
                                }
                                else if (colCounter == 0 && oDS.Tables[tableIndex].Rows[i][1].ToString() != "")
                                {
                                    strwrite.Append("<td align=right>" + intSno++ + "</td>");
                                }
                                else if (colCounter == 0 && oDS.Tables[tableIndex].Rows[i][1].ToString() == "")
                                {
                                    strwrite.Append("<td align=right>" + "" + "</td>");
                                }
                                else if (isNumber)
                                {
                                    strwrite.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[tableIndex].Rows[i][colCounter].ToString()) + "</td>");
                                }
                                else
                                {
                                    strwrite.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[tableIndex].Rows[i][colCounter].ToString()) + "</td>");
                                }
                            }
                        }

                    }
                }
                strwrite.Append("</tr>");
            }
            strwrite.Append("</table>");
        }
        catch (OdbcException)
        {
        }
        // After an OdbcException the partly built markup is still returned; any other exception
        // goes to the caller.
        return strwrite.ToString();
    }

    /// <summary>
    /// Tries int first and then double, using the current culture. "12" and "12.5" count as numbers
    /// and "" does not, and under a culture with comma grouping so does "1,234".
    /// </summary>
    private Boolean IsNumeric(string NDays)
    {
        Boolean isNumVal;
        int Num;
        isNumVal = int.TryParse(NDays, out Num);
        if (!isNumVal)
        {
            double Num1;
            isNumVal = double.TryParse(NDays, out Num1);
        }
        return isNumVal;
    }

    /// <summary>
    /// Clears the filters and output, then sets the range to the last completed financial year
    /// starting in FirstMonth. With FirstMonth 4 and today in month 2 of year Y, the range is
    /// 01-Apr-(Y-2) to 31-Mar-(Y-1). In month 6 of year Y it becomes 01-Apr-(Y-1) to 31-Mar-Y.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        cmbDistributor.SelectedIndex = 0;
        ddlSalesMan.  SelectedIndex=0;
        txtAreaID.Text = "";
        txtAreaName.Text = "";
        Label1.Text = "";
        labelDate = DateTime.Today;


        if (labelDate.Month < FirstMonth)
        {

            lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (labelDate.Year - 1 - 1);
        }
        else
        {
            lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (labelDate.Year - 1);
        }


        if (labelDate.Month < FirstMonth)
        {
            // The end date is the day before the next financial year starts, printed with its year
            // minus one, which yields the end of the year before the current one.
            DateTime nextFinancialYearStart = new DateTime(labelDate.Year, FirstMonth , 1);
            TimeSpan oneDay = new TimeSpan(24, 0, 0);
            DateTime financialYearEnd = nextFinancialYearStart.Subtract(oneDay);

            lblToDt.Text = financialYearEnd.Day + "-" + rpt.getMonthInWords(financialYearEnd.Month) + "-" + (financialYearEnd.Year-1);
        }
        else
        {
            // In this branch the current financial year started this calendar year, so the next
            // one starts in Y+1. Its previous day, shown with year minus one, ends the last
            // completed year.
            DateTime nextFinancialYearStart = new DateTime(labelDate.Year+1, FirstMonth, 1);
            TimeSpan oneDay = new TimeSpan(24, 0, 0);
            DateTime financialYearEnd = nextFinancialYearStart.Subtract(oneDay);

            lblToDt.Text = financialYearEnd.Day + "-" + rpt.getMonthInWords(financialYearEnd.Month) + "-" + (financialYearEnd.Year - 1);
        }
        
    }

    /// <summary>
    /// Opens the area-tree picker in a pop-up, passing the user's own area from Session and the
    /// area already chosen. Session["UserAreaID"] must be set, since ToString is called on it.
    /// Response.Write puts the script ahead of the page's own markup.
    /// </summary>
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        string popupUrl = "ViewAreaTreeImage.aspx?parentName=ProductWiseTargetVsAchievement&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(this.txtAreaID.Text) ;
        string strPopUp = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(popupUrl) + "';mywin.focus();</script>";
        Response.Write(strPopUp);

    }
}
