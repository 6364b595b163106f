/*
 * Builds a distributor weekly secondary-sales report page backed by an ODBC database. On the first
 * request, Page_Load fills the distributor and year lists, and choosing a year then fills the
 * month list. btnGenerate_Click turns the chosen month into a first-of-month date string, stored
 * in the date field, and runs a stored procedure. It passes the result sets to gridbind, which
 * renders them as an HTML table string kept in a label. btnExcel_Click writes that label's HTML to
 * an .xls file on the server and opens it in a pop-up window.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CLImport;

public partial class DistributorWeeklyTracker : System.Web.UI.Page
{

    /// <summary>
    /// Holds the current time each time the year or month lists are built; it is not kept between
    /// requests.
    /// </summary>
    System.DateTime dt;
    /// <summary>
    /// A new DataSet is created for every request. Page_Load replaces it on the first load, and on
    /// a Generate postback it starts empty and receives only the stored procedure's result sets.
    /// </summary>
    DataSet oDS = new DataSet();
    OdbcDataAdapter daDist;
    Export exp = new Export();
    String strCmd = "";
    /// <summary>
    /// Holds the value of the numeric cell gridbind is currently rendering, used only to pick the
    /// cell's colour.
    /// </summary>
    double currentvalue;
    GenClass cmGen = new GenClass();
    Report rpt = new Report();
    /// <summary>
    /// Set by btnGenerate_Click before it calls gridbind, which parses it, so gridbind must not run
    /// before the date is built.
    /// </summary>
    string date;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The lists are built only on the first request; postbacks rely on view state to keep
        // their items and selections.
        if (!this.Page.IsPostBack)
        {
            lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
            string connectionString, yearMnt;
            String strearId = (string)Session["LoginId"];
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection oCon = new OdbcConnection(connectionString);
            OdbcCommand oCmd = new OdbcCommand();
            if (oCon.State == System.Data.ConnectionState.Closed)
            {
                oCon.Open();
            }

            OdbcCommand cm = new OdbcCommand("select AreaId from UserMaster where id=?", oCon);
            cm.Parameters.AddWithValue("@id", (object)strearId ?? DBNull.Value);
            String strArea;
            strArea = (String)cm.ExecuteScalar();

            // The earliest financial-year start year becomes the first year offered in the year
            // list.
            strCmd = "select year(min(fromdate)) from financialyear";
            oCmd.Connection = oCon;
            oCmd.CommandText = strCmd;
            oCmd.CommandTimeout = 0;
            int Year1 = Convert.ToInt32(oCmd.ExecuteScalar());
            // The adapter below opens the closed connection itself for Fill and closes it again
            // afterwards.
            oCon.Close();

            // Lists distributors in every area whose AreaParentId contains one of the user's
            // mapped area ids as a substring. Inactive distributors get " (CLOSED)" appended, so
            // closed ones stay selectable but are marked.
            strCmd = "SELECT CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name,DISTRIBUTORID AS ID FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ORDER BY DISTRIBUTOR";
            daDist = new OdbcDataAdapter(strCmd, oCon);
            // The single ? placeholder is bound by position, so this one parameter fills the user
            // id in the subquery.
            daDist.SelectCommand.Parameters.AddWithValue("@UserId", (object)(string)Session["LoginId"] ?? DBNull.Value);
            oDS = new System.Data.DataSet();
            daDist.Fill(oDS, "Distributor");
            ddlDistributor.DataSource = oDS.Tables["Distributor"].DefaultView;
            ddlDistributor.DataTextField = "name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();

            dt = System.DateTime.Now;

            int Year2 = dt.Year;

            int i = 1;

            ddlYear.Items.Insert(0, "Select Year");

            // Example: if the earliest year is 2019 and the current year is 2024, the items are
            // "Select Year" at index 0 and then 2019 through 2024 at indices 1 to 6.
            for (int Year = Year1; Year <= Year2; Year++)
            {

                ddlYear.Items.Insert(i, Year.ToString());

                i = i + 1;

            }
            ddlMonth.Items.Insert(0, "Select month");
            // The month list stays disabled until a year is chosen, because the months offered
            // depend on the year.
            ddlMonth.Enabled = false;
            // The placeholder is inserted after DataBind, otherwise binding would clear it; it
            // sits at index 0 with no matching id.
            ddlDistributor.Items.Insert(0, "Select Distributor");

        }
    }
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        ddlMonth.Enabled = true;
        // The list is rebuilt on every year change so months from a previously chosen year do not
        // remain.
        ddlMonth.Items.Clear();
        ddlMonth.Items.Insert(0, "Select month");
        // The placeholder "Select Year" is not a number, so no months are offered for it.
        if (ddlYear.SelectedIndex <= 0)
        {
            ddlMonth.Enabled = false;
            return;
        }
        int Year = Convert.ToInt32(ddlYear.SelectedItem.Text);

        dt = System.DateTime.Now;

        int Month2 = 12;

        // For the current year, only months up to today's month are offered. Example: in May, the
        // list runs from January to May.
        if (Year == dt.Year)
        {
            Month2 = dt.Month;
        }
        for (int i = 1; i <= Month2; i++)
        {
            // Each month sits at the index equal to its number, because the placeholder occupies
            // index 0.
            if (i == 1)
                ddlMonth.Items.Insert(i, "January");
            else if (i == 2)
                ddlMonth.Items.Insert(i, "February");
            else if (i == 3)
                ddlMonth.Items.Insert(i, "March");
            else if (i == 4)
                ddlMonth.Items.Insert(i, "April");
            else if (i == 5)
                ddlMonth.Items.Insert(i, "May");
            else if (i == 6)
                ddlMonth.Items.Insert(i, "June");
            else if (i == 7)
                ddlMonth.Items.Insert(i, "July");
            else if (i == 8)
                ddlMonth.Items.Insert(i, "August");
            else if (i == 9)
                ddlMonth.Items.Insert(i, "September");
            else if (i == 10)
                ddlMonth.Items.Insert(i, "October");
            else if (i == 11)
                ddlMonth.Items.Insert(i, "November");
            else if (i == 12)
                ddlMonth.Items.Insert(i, "December");
        }
    }
    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string connectionString, yearMnt;
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection oCon = new OdbcConnection(connectionString);
        OdbcCommand oCmd = new OdbcCommand();
        try
        {
           
            // Builds a string such as "01-Jan-2024" from the day "01", the first three letters of
            // the month name and the year text.
            date = "01" + "-" + ddlMonth.SelectedItem.Text.Substring(0, 3) + "-" + ddlYear.SelectedItem.Text;
            bool status = true;
            // An 11-character string matches the two-digit day pattern; any other length is
            // checked against the one-digit day pattern.
            if (date.Length == 11)
            {
                status = rpt.ValidateDate(date, "dd-MMM-yyyy");
            }
            else
            {
                status = rpt.ValidateDate(date, "d-MMM-yyyy");
            }
            if (status)
            {
                // ODBC binds ? placeholders by position, so the three parameters below must be
                // added in this order: user, distributor, date.
                strCmd = "Exec [prDistributorWeeklyTracker] ?,?,?";

                oCmd.Connection = oCon;
                oCmd.CommandText = strCmd;
                oCmd.CommandTimeout = 0;
                // This reads Session["UserId"], while Page_Load uses Session["LoginId"]; ToString
                // throws a NullReferenceException if the value is absent.
                oCmd.Parameters.AddWithValue("@UserId", Session["UserId"].ToString());
                oCmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                oCmd.Parameters.AddWithValue("@Date", date);
                OdbcDataAdapter da = new OdbcDataAdapter();
                da.SelectCommand = oCmd;
                // Each result set the procedure returns becomes its own table in oDS, and gridbind
                // renders them one after another.
                da.Fill(oDS);


                string strdsVrec = gridbind(oDS);
                lblDistrictReport.Text = strdsVrec;
                // Export is enabled only after a report exists, because btnExcel_Click writes out
                // whatever the label holds.
                btnExcel.Enabled = true;
            }
        }

        catch (OdbcException odbcEx)
        {
            // Only ODBC errors are caught and logged; other exceptions propagate, and the finally
            // block still closes the connection.
            exp.WriteToLog("DistributorWeeklyTracker.aspx.cs :btnGenerate_Click()", odbcEx.ToString());
        }
        finally
        {
            if (oCon.State == ConnectionState.Open)
            {
                oCon.Close();
            }
        }
    }

    private bool IsNumeric(string NDays)
    {
        // checks if string is number
        bool isNumber;
        int var;
        // Tries an integer parse first, then a double parse, both using the current culture. For
        // example, "12" and "-3.5" count as numbers, while "" and "N/A" do not.
        isNumber = int.TryParse(NDays, out var);
        if (!isNumber)
        {
            double var2;
            isNumber = double.TryParse(NDays, out var2);
        }
        return isNumber;
    }

    public string gridbind(DataSet oDS)
    {
        string text = "DISTRIBUTOR WEEKLY SECONDARY TRACKER";
        DateTime dtFrom = DateTime.Parse(date);
        DateTime dtTo = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day);
        StringBuilder sbTable = null;
        sbTable = new StringBuilder();
        Boolean flagHeadAppend = true;
        Boolean FirstTime = true;
        // Records a progress marker in session so an error can be traced to the step where it
        // happened.
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
        sbTable.Append("<table>");
        // The title cell spans as many columns as the first result table has.
        sbTable.Append("<table><tr align=center><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Book Antiqua\" color=\"Navy\" size=\"3\">" + text + "</FONT>");
        for (int semportRow = 0; semportRow < oDS.Tables.Count; semportRow++)
        {
            int Irow = oDS.Tables[semportRow].Columns.Count;
            // flagHeadAppend is never set to false, so every result table gets its own header
            // block.
            if (flagHeadAppend == true)
            {
                sbTable.Append("</TD></tr></table>");
                sbTable.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                sbTable.Append("<tr style=\"color:#FFF;background-color:#03668D;font-weight:bold;text-align:left;font-size: 10px;\">");
                // The distributor row spans 1+5+12+1+2 = 21 columns, the same as the week row
                // below: 2 rowspan cells, plus 4 weeks of 3 cells plus one percentage cell each,
                // plus 3 total cells. This assumes each result table has BRANDS, TARGET and 19
                // further columns.
                sbTable.Append("<td colspan=\"1\" style=\"font-family:Verdana;font-size:10pt;align=center;\"> DIST : </td>");
                sbTable.Append("<td colspan=\"5\" style=\"font-family:Verdana;font-size:10pt;align=center;\"> " + HttpUtility.HtmlEncode(ddlDistributor.SelectedItem.Text) + " </td>");
                sbTable.Append("<td colspan=\"12\" style=\"font-family:Verdana;font-size:10pt;align=center;\"> </td>");
                sbTable.Append("<td style=\"font-family:Verdana;font-size:10pt;align=center;\"> MONTH : </td>");
                sbTable.Append("<td colspan=\"2\" style=\"font-family:Verdana;font-size:10pt;align=center;\"> " + HttpUtility.HtmlEncode(ddlMonth.SelectedItem.Text.Substring(0, 3) + " " + ddlYear.SelectedItem.Text) + " </td>");
                sbTable.Append("</tr>");
                sbTable.Append("<tr style=\"color:#FFF;background-color:#03668D;font-weight:bold;text-align:left;font-size: 10px;\">");
                sbTable.Append("<td rowspan=\"2\" align=\"center\" style=\"font-family:Verdana;font-size:10pt;align=center;\"> BRANDS </td>");
                sbTable.Append("<td rowspan=\"2\" align=\"center\" style=\"font-family:Verdana;font-size:10pt;align=center;\"> MNTH.TARGET </td>");
                sbTable.Append("<td colspan=\"3\" align=\"center\" style=\"font-family:Verdana;font-size:10pt;align=center;\"> WEEK1 </td>");
                sbTable.Append("<td align=\"center\" style=\"font-family:Verdana;font-size:10pt;align=center;\"> 20% </td>");
                sbTable.Append("<td colspan=\"3\" align=\"center\" style=\"font-family:Verdana;font-size:10pt;align=center;\"> WEEK2 </td>");
                sbTable.Append("<td align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=center;\"> 30% </td>");
                sbTable.Append("<td colspan=\"3\" align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=center;\"> WEEK3 </td>");
                sbTable.Append("<td align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=center;\"> 25% </td>");
                sbTable.Append("<td colspan=\"3\" align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=center;\"> WEEK4 </td>");
                sbTable.Append("<td align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=center;\"> 25% </td>");
                 sbTable.Append("<td colspan=\"2\" align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=center;\"> TOTAL </td>");
                 sbTable.Append("<td align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=center;\"> 100% </td>");
                sbTable.Append("</tr>");
                sbTable.Append("<tr style=\"color:#FFF;background-color:#03668D;font-weight:bold;text-align:left;font-size: 10px;\">");
                for (int coumn = 0; coumn <= oDS.Tables[semportRow].Columns.Count - 1; coumn++)
                {

                    // BRANDS and TARGET are skipped here because the rowspan=2 BRANDS and
                    // MNTH.TARGET cells above already cover them. The name is HTML-encoded before
                    // comparing, which leaves these plain names unchanged.
                    string Header = HttpUtility.HtmlEncode(oDS.Tables[semportRow].Columns[coumn].ColumnName.ToString()); TestMailImport Ds=new TestMailImport(); if (!(Header == "TARGET") && !(Header == "BRANDS"))
                    {
                                // The checks run in order, so a name containing both "25%" and
                                // "~3" is shown as "%ACH". Example: "QTY~2" is shown as "QTY"
                                // under the WEEK2 group.
                                if (Header.Contains("20%") || Header.Contains("30%") || Header.Contains("25%"))
                        {
                            Header = "%ACH";
                            sbTable.Append("<td width=\"200px\"  align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=right;\"> " + Header + " </td>");
                        }
                        else if (Header.Contains("~1"))
                        {
                            Header = Header.Replace("~1", "");
                            sbTable.Append("<td width=\"200px\"  align=\"center\" style=\"font-family:Verdana;font-size:10pt;align=right;\"> " + Header + " </td>");
                        }
                        else if (Header.Contains("~2"))
                        {
                            Header = Header.Replace("~2", "");
                            sbTable.Append("<td width=\"200px\"  align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=right;\"> " + Header + " </td>");
                        }
                        else if (Header.Contains("~3"))
                        {
                            Header = Header.Replace("~3", "");
                            sbTable.Append("<td width=\"200px\"  align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=right;\"> " + Header + " </td>");
                        }
                        else if (Header.Contains("~4"))
                        {
                            Header = Header.Replace("~4", "");
                            sbTable.Append("<td width=\"200px\"  align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=right;\"> " + Header + " </td>");
                        }
                        else if (Header == "100%")
                        {
                            Header = "%ACH";
                            sbTable.Append("<td width=\"200px\"  align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=right;\"> " + Header + " </td>");
                        }
                        else if (Header.Contains("TOTAL"))
                        {
                            Header = Header.Replace("TOTAL","");
                            sbTable.Append("<td width=\"200px\"  align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=right;\"> " + Header + " </td>");
                        }                        
                        else if (FirstTime && flagHeadAppend != false)
                        {
                            sbTable.Append("<td  align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=right;\"> " + HttpUtility.HtmlEncode(oDS.Tables[semportRow].Columns[coumn].ColumnName.ToString()) + " </td>");
                        }
                        else if (!FirstTime)
                        {
                            if (flagHeadAppend && oDS.Tables[semportRow].Columns[coumn].ColumnName != "SL")
                            {
                                sbTable.Append("<td  align=\"center\"  style=\"font-family:Verdana;font-size:10pt;align=right;\"> " + HttpUtility.HtmlEncode(oDS.Tables[semportRow].Columns[coumn].ColumnName.ToString()) + " </td>");
                            }
                        }
                    }
                }
                sbTable.Append("</tr>");
            }
            for (int i = 0; i <= oDS.Tables[semportRow].Rows.Count - 1; i++)
            {
                // firstcol is never set to true, so every column of every row is rendered.
                Boolean firstcol = false;
                sbTable.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                for (int j = 0; j <= oDS.Tables[semportRow].Columns.Count - 1; j++)
                {
                    if (!firstcol)
                    {
                        // Numeric text is right-aligned and drawn red when negative. For example,
                        // "-12.5" becomes a red cell, "40" a black one, and non-numeric text a
                        // left-aligned black cell.
                        bool IsNum = IsNumeric(oDS.Tables[semportRow].Rows[i][j].ToString());
                        if (IsNum)
                        {
                            currentvalue = Double.Parse(oDS.Tables[semportRow].Rows[i][j].ToString());
                            if (currentvalue < 0)
                            {
                                sbTable.Append("<td align=right ><font color='Red'>" + HttpUtility.HtmlEncode(oDS.Tables[semportRow].Rows[i][j].ToString()) + "</font></td>");
                            }
                            else
                            {
                                sbTable.Append("<td align=right ><font color='Black'>" + HttpUtility.HtmlEncode(oDS.Tables[semportRow].Rows[i][j].ToString()) + "</font></td>");
                            }
                        }
                        else
                        {
                            sbTable.Append("<td align=left ><font color='Black'>" + HttpUtility.HtmlEncode(oDS.Tables[semportRow].Rows[i][j].ToString()) + "</font></td>");
                        }
                    }
                }
                sbTable.Append("</tr>");
            }
            // A blank spacer row separates the tables of consecutive result sets.
            sbTable.Append("<tr style=\"Height:20px;\"><td></td></tr>");
        }
        sbTable.Append("</table>");
        HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        return sbTable.ToString();
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // The name combines the session user name with a timestamp that uses a month abbreviation
        // and a 12-hour hour, so two exports in the same second by the same user map to the same
        // file.
        String fileName = (string)Session["UserName"] + "_DistributorWeeklySecondaryTracker_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        String Path = String.Empty;
        // MapPath resolves the bare file name relative to the current page's folder, so the file
        // is created where the browser can later open it by that same relative name.
        Path = Server.MapPath(fileName);
        if (File.Exists(Path))
        {
            // A leftover file with the same name is removed so that AppendText below starts from
            // an empty file.
            File.Delete(Path);
        }

        StringWriter sw = new StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(sw);

        // The report HTML comes from the label, which keeps its text across postbacks through view
        // state. If Generate has not run in this page's lifetime, the label holds no report.
        String gridData = lblDistrictReport.Text;

        StreamWriter fileWriter = File.AppendText(Path);
        // Defines a CSS class that Excel reads as a text number format; the file is HTML that
        // Excel opens because of the .xls extension.
        String tableHTML = "<style>.text { mso-number-format:\\@; } </style>";
        fileWriter.WriteLine(tableHTML);

        fileWriter.WriteLine(gridData);

        fileWriter.Close();

        String strpop = "<script language=JavaScript>window.open('" + fileName + "','SecondarySales','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Uses a fixed key so the pop-up script is registered at most once per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strpop);
        }
    }
}
