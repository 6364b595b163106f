/*
 * Builds a distributor's brand-wise year-to-date performance report as an HTML table, shows it on
 * the page, and can send it as an Excel download. On the first request, Page_Load fills the
 * distributor list and sets a default date. btnGenerate_Click runs the stored procedure, keeps the
 * DataSet in Session["ds"] and renders it through DistPerformanceYTD. btnExcel_Click renders that
 * stored DataSet again and streams it as an attachment. The Excel button is hidden on every load
 * and shown only after a generate, so a download relies on an earlier generate in the same
 * session. IsNumeric decides the alignment and styling of each cell.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Smile.net;
using System.Text;

public partial class DistributorsPerformanceYTD : System.Web.UI.Page
{
    /// <summary>
    /// Connection handed to the report adapter; the adapter opens and closes it around Fill, so
    /// nothing here opens it.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cm;

    /// <summary>
    /// Export helper, used here only for WriteToLog when an ODBC call fails.
    /// </summary>
    Export exp = new Export();

    GenClass objGen = new GenClass();
    string strConn;
    /// <summary>
    /// Result of the last generate; it is replaced on each generate click and also kept in
    /// Session["ds"] so the Excel click can re-render without querying again.
    /// </summary>
    DataSet ds = new DataSet();
    private int Oldds;
    private int PageCount;

    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
    string strLoginId;
    string query;
    string connectionString;
    string excelHtml = "";
    public string colGroup = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // Login id from session; when it is null the procedure receives an empty string instead
        // (see btnGenerate_Click).
        strLoginId = (string)Session["LoginId"];
        // Hidden on every request, postbacks included, so it stays visible only in the response to
        // a generate click, which turns it back on.
        btnExcel.Visible = false;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
         OdbcConnection DataConnection = new OdbcConnection(connectionString);
        if (!IsPostBack)
        {
            // Default to-date in dd-MMM-yyyy form; this text is passed unchanged to the procedure
            // as the date argument.
            txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");

            // Heading and label text come from GenClass lookups keyed by this page's file name and
            // by a label key.
            lblHeading.Text = objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0);
            lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");

            try
            {
                // Lists only users whose id appears as a userid in distributormaster, sorted by
                // name; the ID becomes the value sent to the procedure.
                query = "select ID,[NAME] from usermaster where id in (select userid from distributormaster) order by NAME";
                cmbDistributor.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "distributormaster");
                cmbDistributor.DataTextField = "NAME";
                cmbDistributor.DataValueField = "ID";
                cmbDistributor.DataBind();
            }

            catch (OdbcException ex)
            {
                // On an ODBC failure the error is logged and the page still renders, with an empty
                // distributor list and no message to the user.
                exp.WriteToLog("DistributorsPerformanceYTD.aspx.cs :Page_Load()", ex.ToString());
            }
    
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // A fresh DataSet each time, so tables from an earlier generate never mix into this
        // result.
        ds = new DataSet();

        OdbcDataAdapter objAdapt;
        // ODBC binds the ? markers by position, not by name, so the three AddWithValue calls below
        // must stay in login, distributor, date order; the last two procedure arguments are fixed
        // empty strings.
        objAdapt = new OdbcDataAdapter("EXEC prDistBrandWisePerformance ?,?,?,'',''", con);
        objAdapt.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
        objAdapt.SelectCommand.Parameters.AddWithValue("@DistributorId", cmbDistributor.SelectedValue.ToString());
        objAdapt.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
        // Zero means no command timeout, so a slow procedure holds the request until it finishes.
        objAdapt.SelectCommand.CommandTimeout = 0;
        {
            // Session breadcrumb recording how far the request got.
            Session["ErrorPosition"] = "After EXEC Distributors As On Performance YTD ";
            objAdapt.Fill(ds);
            // Kept for btnExcel_Click, which renders from this copy rather than rerunning the
            // procedure.
            Session["ds"] = ds;
           // The title quotes the distributor name and date and is HTML-encoded because it goes
           // straight into the markup; Control, WC and Criteria are empty, and true, true selects
           // the styled header and total-highlighting path.
           excelHtml = DistPerformanceYTD((String)Session["CompName"], HttpUtility.HtmlEncode("'" + cmbDistributor.SelectedItem.Text + "' DISTRIBUTORS PERFORMANCE YTD '" + txtToDate.Text + "'"), "", "", "", ds, true, true);
           // The generated HTML goes into the label as is, so the page shows the same table that
           // the Excel click exports.
           Label1.Text = excelHtml;

            btnExcel.Visible = true;
        }
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string suserId = (string)Session["UserName"];
        string strrptname = "_DistributorPerformanceYTD_";
        string fileName;
        DateTime d = DateTime.Now;
        DateTime pdate = DateTime.Parse(d.ToString());
        // The file name is user name, report tag and a yyyyMMMddhhmmss stamp (abbreviated month,
        // 12-hour clock), so two downloads by one user differ unless they fall in the same second.
        fileName = suserId + strrptname + Convert.ToString(pdate.ToString("yyyyMMMddhhmmss")) + ".xls";

        // Clear drops any page output buffered so far; the attachment disposition with the
        // ms-excel content type makes the browser save the HTML as an .xls file.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/ms-excel";
        {
            // Renders from the DataSet saved by the last generate, using the currently selected
            // distributor and the date text for the title.
            excelHtml = DistPerformanceYTD((String)Session["CompName"], HttpUtility.HtmlEncode("'" + cmbDistributor.SelectedItem.Text + "' DISTRIBUTORS PERFORMANCE YTD '" + txtToDate.Text + "'"), "", "", "", (DataSet)Session["ds"], true, true);

            Response.Write(excelHtml);
            // End stops the page here, so no normal page markup is appended after the table.
            Response.End();
        }
    }

    /// <summary>
    /// Renders every table of oDS into one HTML string. It writes a title table whose cell spans
    /// the first table's column count, then for each table an optional fixed two-row header and one
    /// tr per data row. Both callers in this page pass isColumnHeader and isSrno as true, so for
    /// them only the first cell branch below runs. CName is cleared and never written out.
    /// </summary>
    public string DistPerformanceYTD(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        StringBuilder tblExcel = null;
        CName = "";

        // Session breadcrumbs are updated as rendering proceeds, so the last value shows the stage
        // reached.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {
            StringWriter stw = new StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);

            tblExcel = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            tblExcel.Append("<table>");
            // The title cell is left open here and is closed by the header block below.
            tblExcel.Append("<table><tr align=center><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"Navy\" size=\"2\">" + ReportTitle + "</FONT>");

            for (int i = 0; i < oDS.Tables.Count; i++)
            {
                int totalColCount = oDS.Tables[i].Columns.Count;

                if (isColumnHeader)
                {
                    // Closes the title cell, writes the Control, WC and Criteria rows, each
                    // centered across all columns of this table, and ends the title table.
                    tblExcel.Append("</TD></tr>");
                    tblExcel.Append("<tr><TD align=center colspan=" + totalColCount + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"#191E55\" size=\"2\">" + Control + "</FONT>");
                    tblExcel.Append("</TD></tr>");
                    tblExcel.Append("<tr><TD align=center colspan=" + totalColCount + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"#191E55\" size=\"2\">" + WC + "</FONT>");
                    tblExcel.Append("</TD></tr>");
                    tblExcel.Append("<tr><TD align=center colspan=" + totalColCount + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"#191E55\" size=\"2\">" + Criteria + "</FONT>");
                    tblExcel.Append("</TD></tr></table>");



                    // Bordered data table with a fixed twelve-column header. BRAND and CMTH
                    // L.Y.SALE span both header rows, while FOR THE MONTH and CUMMULATIVE each
                    // span five sub-columns (TGT, ACH, ACH(%), LY FTM, %GRTH). The labels do not
                    // come from the DataSet, so the procedure's columns must arrive in this order
                    // for them to line up.
                    tblExcel.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                    tblExcel.Append("<tr style=\"color:#FFF;background-color:#03668D;font-weight:bold;text-align:left;font-size: 10px;\">");

                    tblExcel.Append("<td rowspan = \"2\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  BRAND</td>  ");
                    tblExcel.Append("<td colspan = \"5\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  FOR THE MONTH </td>  ");
                    tblExcel.Append("<td colspan = \"5\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  CUMMULATIVE</td>  ");
                    
                    tblExcel.Append("<td rowspan = \"2\" style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  CMTH L.Y.SALE</td>  ");
                    

                    
                    tblExcel.Append("</tr>");
                    tblExcel.Append("<tr style=\"color:#FFF;background-color:#03668D;font-weight:bold;text-align:left;font-size: 10px;\">");


                    tblExcel.Append("<td style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  TGT </td>  ");
                    tblExcel.Append("<td style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  ACH </td>  ");
                    tblExcel.Append("<td style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  ACH(%)</td>  ");
                    tblExcel.Append("<td style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  LY FTM</td>  ");
                    tblExcel.Append("<td style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  %GRTH</td>  ");
                    tblExcel.Append("<td style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  TGT </td>  ");
                    tblExcel.Append("<td style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  ACH </td>  ");
                    tblExcel.Append("<td style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  ACH(%)</td>  ");
                    tblExcel.Append("<td style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  LY FTM</td>  ");
                    tblExcel.Append("<td style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\">  %GRTH</td>  ");

                    tblExcel.Append("</tr>");
                }

                // One tr per data row, with cells written for each column in column order.
                for (int j = 0; j <= oDS.Tables[i].Rows.Count - 1; j++)
                {
                    // Set once a cell holds GRANDTOTAL or AVAILABILITY in the branches that check
                    // for it; the rest of that row's cells are then skipped. The true/true path
                    // never sets it.
                    bool end = false;
                    tblExcel.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");

                    for (int k = 0; k <= oDS.Tables[i].Columns.Count - 1; k++)
                    {


                        if (!end)
                        {
                            // DBNull renders as an empty string, which is not numeric, so null
                            // cells take the text branch.
                            bool IsNum = IsNumeric(oDS.Tables[i].Rows[j][k].ToString());
                            // Column 1 of the row, not column 0, decides whether the whole row is
                            // drawn as a subtotal or grand total row.
                            string colValues = oDS.Tables[i].Rows[j][1].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {

                                    // Total rows get every cell in bold white on a colored
                                    // background, with numeric cells right-aligned and text
                                    // left-aligned.
                                    if (colValues == "SUBTOTAL" || colValues == "GRANDTOTAL")
                                    {
                                        if (IsNum)
                                        {
                                            tblExcel.Append("<td align=right bgcolor='#78A1AB'><font color='white'><b>" + oDS.Tables[i].Rows[j][k].ToString() + "</b></font></td>");
                                        }

                                        else
                                            tblExcel.Append("<td align=left  bgcolor='#78A1AB'><font color='white'><b>" + oDS.Tables[i].Rows[j][k].ToString() + "</b></font></td>");

                                    }
                                    else
                                    {
                                        if (IsNum)
                                        {
                                            tblExcel.Append("<td align=right>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            // For text holding a colon, a first colon at index 14
                                            // or 15 keeps the value whole; otherwise everything up
                                            // to and including that colon is dropped, e.g.
                                            // "A:Brand" shows as "Brand".
                                            if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") >= 0)
                                            {
                                                if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 14 && oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 15)
                                                    tblExcel.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring(oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") + 1) + "</td>");
                                                else
                                                    tblExcel.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            }
                                            else if (oDS.Tables[i].Rows[j][k].ToString().IndexOf("}") >= 0)
                                            {
                                                // Text without a colon but with "}" loses everything
                                                // through the first "}", e.g. "{x}Name" becomes
                                                // "Name".
                                                tblExcel.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring(oDS.Tables[i].Rows[j][k].ToString().IndexOf("}") + 1) + "</td>");
                                            }
                                            else
                                                tblExcel.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                            // Branch for isSrno without a column header: every cell is
                            // right-aligned, a column named GRANDTOTAL is skipped, and a
                            // GRANDTOTAL or AVAILABILITY value ends the row.
                            if (isSrno && !isColumnHeader && oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string cellValue = oDS.Tables[i].Rows[j][k].ToString();
                                if (cellValue == "GRANDTOTAL" || cellValue == "AVAILABILITY")
                                    end = true;
                                else
                                     tblExcel.Append("<td align=right>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");


                            }
                            // Without isSrno the SL column is left out, and with isColumnHeader
                            // every other cell is written as is.
                            if (!isSrno)
                            {
                                if (isColumnHeader && oDS.Tables[i].Columns[k].ColumnName != "SL")
                                    tblExcel.Append("<td align=right>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                            }
                            // With neither flag, the SL and GRANDTOTAL columns are left out and a
                            // GRANDTOTAL or AVAILABILITY value ends the row.
                            if (!isSrno && !isColumnHeader && oDS.Tables[i].Columns[k].ColumnName != "SL" && oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                            {

                                string cellValue = oDS.Tables[i].Rows[j][k].ToString();
                                if (cellValue == "GRANDTOTAL" || cellValue == "AVAILABILITY")
                                    end = true;
                                else
                                   tblExcel.Append("<td align=right>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");

                            }
                        }

                    }



                    tblExcel.Append("</tr>");
                }

            }
            tblExcel.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

        }
        catch (OdbcException oErr)
        {
            // Only ODBC errors are caught and logged; any other exception propagates to the
            // caller.
            exp.WriteToLog("Export_Master_Excel Function", oErr.ToString());
        }

        return tblExcel.ToString();
    }

    /// <summary>
    /// True when the text parses as an int or, failing that, as a double in the current culture;
    /// empty text is false. E.g. "42" passes the int test, "12.5" fails it and then passes the
    /// double test, and "ACH" fails both.
    /// </summary>
    private bool IsNumeric(String NDays)
    {
        Boolean IsNumeric;

        int NVal;
        IsNumeric = int.TryParse(NDays, out NVal);
        if (!IsNumeric)
        {
            double NVal1;
            IsNumeric = double.TryParse(NDays, out NVal1);
        }

        return IsNumeric;
    }
}
