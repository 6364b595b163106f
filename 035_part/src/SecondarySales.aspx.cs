/*
 * Builds a secondary sales report page that runs the prSecondarySales stored procedure over ODBC
 * and shows the result as HTML in a label. The procedure gets either the current user and the date
 * typed into txtDt, or arguments replayed from a saved recent-report record. Page_Load fills the
 * date box. When a DisplayRecent query value is present, it loads the saved parameter string into
 * RecentReportParameter and then calls btnGenerate_Click directly. btnGenerate_Click picks the
 * arguments, fills oDS and hands it to gridbind, which renames some columns and colours numeric
 * cells. btnExcel_Click writes the label's HTML to an .xls file beside the page and opens it, so
 * it depends on a report having been generated first.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using AjaxControlToolkit;

public partial class SecondarySales : System.Web.UI.Page
{ 
    /// <summary>
    /// Filled by btnGenerate_Click and read by gridbind; a new page object is created for each
    /// request, so it starts empty every time.
    /// </summary>
    DataSet oDS = new DataSet();
    Export exp = new Export();

    /// <summary>
    /// Stays empty unless a command was built; btnGenerate_Click uses the empty value to skip the
    /// query when the date is invalid or the saved arguments fail to parse.
    /// </summary>
    String strCmd = "";
    

    Report rpt = new Report();           
   double currentvalue;
   GenClass objGen = new GenClass();
   
   String execStmt = "";
    String execStmtCriteria = "";

    /// <summary>
    /// Set only in Page_Load on a first load with DisplayRecent; on any later postback it is empty
    /// again, so Generate then uses the date box. When non-empty it also blanks the title in
    /// gridbind.
    /// </summary>
    string RecentReportParameter = "";
  protected void Page_Load(object sender, EventArgs e)
   {
       // The button disables itself to stop double submits; a disabled button does not submit, so
       // the script then raises the postback itself through the generated postback reference.
       btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
       btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());
       if (!Page.IsPostBack)
       {
           DateTime Ndate = DateTime.Today;           
           // The day is padded to two digits, so the default text is 11 characters long and
           // btnGenerate_Click checks it against the dd-MMM-yyyy format.
           txtDt.Text = Ndate.Day.ToString().PadLeft(2, '0') + "-" + rpt.getMonthInWords(Ndate.Month) + "-" + Ndate.Year.ToString();

           OdbcDataReader oRd;
           if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
           {
               // Only the text after the last underscore is looked up, so "abc_42" gives "42";
               // with no underscore LastIndexOf returns -1, and the whole value is used.
               oRd = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
               // If several rows come back the last one wins; if none, RecentReportParameter stays
               // empty and the report runs for today's date in txtDt.
               while (oRd.Read())
               {
                   lblRecentCriteria.Text = oRd["criteria"].ToString();
                   RecentReportParameter = oRd["parameter"].ToString();
               }
               oRd.Close();
               // Generates at once so the saved report shows without a click; it must follow the
               // reader loop because btnGenerate_Click reads RecentReportParameter.
               btnGenerate_Click(sender, e);
           }
           
       }

       }

 /// <summary>
 /// Produces one HTML string: a title row, then for each table in oDS a header row, one row per
 /// data row and a blank spacer row. Renaming columns here changes oDS itself.
 /// </summary>
 public string gridbind(DataSet oDS)
    {
        // Session values are wrapped in double quotes so they can drop straight into style and
        // color attributes.
        string HeaderString = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";       
        string TitleString = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        string TDString = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        string TotalString = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";

        string Title = "SecondarySales as on ";

        // DateTime.Parse throws on text it cannot read. In the recent path txtDt holds the date
        // set by Page_Load, so the date headings below use that date.
        DateTime Ndate = DateTime.Parse(txtDt.Text);
        DateTime currentdate = new DateTime(Ndate.Year, Ndate.Month, Ndate.Day);
        if (RecentReportParameter != "")
        {
            Title = "";
        }
        else
            Title = "SecondarySales as on " + Ndate.Day + "-" + Ndate.Month + "-" + Ndate.Year;

        StringBuilder stb = null;
        stb = new StringBuilder();
        bool FirstTime = true;
        bool nonGrid=true;

       
            Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            stb.Append("<table>");
            // The title cell spans the column count of the first table only.
            stb.Append("<table><tr align=center><TD align=center colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Book Antiqua\" color=" + HeaderString.ToString() + " size=\"3\">" + Title + "</FONT>");
            for (int i = 0; i < oDS.Tables.Count; i++)
            {

                if (FirstTime)
                {
                    stb.Append("</TD></tr></table>");
                    stb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                    stb.Append("<tr style="+HeaderString.ToString()+">");
                    for (int j = 0; j <= oDS.Tables[i].Columns.Count - 1; j++)
                    {

                        string csname = oDS.Tables[i].Columns[j].ColumnName.ToString();

                      

                        int idx = 0;

                        CLImport.TestMailImport ImportObject = new CLImport.TestMailImport();
                        string itemname = "";

                        if (!csname.Contains("-") || !csname.Contains("-"))
                       {
                                    if (itemname != null)
                                    {
                                        if (itemname.Contains("BRAND") || itemname.Contains("BRANDALIAS") || itemname.Contains("ITEMALIAS") || itemname.Contains("ITEM"))
                                        {
                                            if (csname.Contains("~"))
                                            {
                                                idx = csname.IndexOf("~");
                                                String text = csname.Substring(idx + 1);
                                                csname = text;
                                                oDS.Tables[i].Columns[j].ColumnName = text;
                                                oDS.Tables[i].AcceptChanges();
                                            }
                                        }

                                    }



                        }
                        // MTD is shown as "MTD%" and LYMTD as "LYMTD%".
                        if (csname == "MTD" || csname == "LYMTD")
                        {
                            csname = csname + "%";
                            oDS.Tables[i].Columns[j].ColumnName = csname;
                            oDS.Tables[i].AcceptChanges();

                        }
                        // Column names must be unique within a DataTable, so any rename here to a
                        // name already in the table throws.
                        if (csname == "CURRENTYEAR")
                        {
                            currentdate = new DateTime(Ndate.Year, Ndate.Month, Ndate.Day);
                            csname = currentdate.Day.ToString() + "-" + currentdate.Month.ToString() + "-" + currentdate.Year.ToString();
                            oDS.Tables[i].Columns[j].ColumnName = csname;
                            oDS.Tables[i].AcceptChanges();
                        }

                        // Same as CURRENTYEAR but with the year reduced by one, so the two
                        // headings differ only in the year.
                        if (csname == "PREVIOUSYEAR")
                        {
                            currentdate = new DateTime(Ndate.Year, Ndate.Month, Ndate.Day);
                            csname = currentdate.Day.ToString() + "-" + currentdate.Month.ToString() + "-" + (currentdate.Year - 1);
                            oDS.Tables[i].Columns[j].ColumnName = csname;
                            oDS.Tables[i].AcceptChanges();
                        }
                        // The DIST heading is shown as a single space.
                        if (csname == "DIST")
                        {
                            csname = " ";
                            oDS.Tables[i].Columns[j].ColumnName = csname;
                            oDS.Tables[i].AcceptChanges();
                        }

                        if (FirstTime)
                        {
                            if (nonGrid)
                            {
                                stb.Append("<td style=" + TDString.ToString() + "> " + oDS.Tables[i].Columns[j].ColumnName.ToString() + " </td>");
                            }
                        }
                        if (!FirstTime)
                        {
                            if (nonGrid)
                            {
                                if (oDS.Tables[i].Columns[j].ColumnName != "SL")
                                {
                                    stb.Append("<td style=" + TDString.ToString() + "> " + oDS.Tables[i].Columns[j].ColumnName.ToString() + " </td>");
                                }
                            }
                        }
                    }
                    stb.Append("</tr>");
                }

                for (int j = 0; j <= oDS.Tables[i].Rows.Count - 1; j++)
                {
                    // hasNumber is never set, so every cell of the row is written.
                    bool hasNumber = false;
                    stb.Append("<tr align=right style=\"background-color:#FFF;font-size:10px;\">");
                    
                    for (int k = 0; k <= oDS.Tables[i].Columns.Count - 1; k++)
                    {
                        if (!hasNumber)
                        {
                                // Cells are classified by their text; a DBNull value has empty
                                // text, so it goes left-aligned in black.
                                bool Val = IsNumeric(oDS.Tables[i].Rows[j][k].ToString());
                                if(Val)
                                {
                                    currentvalue = Double.Parse(oDS.Tables[i].Rows[j][k].ToString());
                                    // For "-12.5" the integer parse fails, the double parse
                                    // succeeds, and the value is below zero, so the cell is red.
                                    if (currentvalue < 0)
                                    {
                                        stb.Append("<td style=" + TDString.ToString() + " align=right ><font color='Red'>" + oDS.Tables[i].Rows[j][k].ToString() + "</font></td>");
                                    }
                                    else
                                        stb.Append("<td style=" + TDString.ToString() + " align=right ><font color='Black'>" + oDS.Tables[i].Rows[j][k].ToString() + "</font></td>");
                                }
                                else
                                    stb.Append("<td style=" + TDString.ToString() + " align=left ><font color='Black'>" + oDS.Tables[i].Rows[j][k].ToString() + "</font></td>");
                        }
                    }
                    stb.Append("</tr>");
                }
                // A spacer row separates consecutive tables.
                stb.Append("<tr style=\"Height:20px;\"><td></td></tr>");
            }
            
            
            stb.Append("</table>");

            Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            return (stb.ToString());
        }



        /// <summary>
        /// Reads a comma-separated list of single-quoted values, so "'abc' , 'it''s'" gives abc and
        /// it's. It returns null for empty text, a missing opening quote, an unterminated value,
        /// any separator other than a comma, or a trailing comma.
        /// </summary>
        private static string[] ParseQuotedArguments(string text)
        {
            System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
            int i = 0;
            while (true)
            {
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                if (i >= text.Length || text[i] != '\'') return null;
                i++;
                StringBuilder value = new StringBuilder();
                while (true)
                {
                    if (i >= text.Length) return null;
                    if (text[i] == '\'')
                    {
                        // A doubled quote inside a value stands for one quote character; a single
                        // quote ends the value.
                        if (i + 1 < text.Length && text[i + 1] == '\'')
                        {
                            value.Append('\'');
                            i += 2;
                            continue;
                        }
                        i++;
                        break;
                    }
                    value.Append(text[i]);
                    i++;
                }
                values.Add(value.ToString());
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                // Success happens only when the text ends right after a value and optional
                // whitespace.
                if (i == text.Length) return values.ToArray();
                if (text[i] != ',') return null;
                i++;
            }
        }

        /// <summary>
        /// Tries Int32 first, then double, both using the current culture. The double parse also
        /// allows group separators, so "1,000" fails as an integer but still counts as numeric
        /// where a comma is the group separator.
        /// </summary>
        private bool IsNumeric(string NDays)
        {
            bool isNum;
            Int32 Suma;
            isNum = Int32.TryParse(NDays, out Suma);
            if (!isNum)
            {
                double SumF;
                isNum = double.TryParse(NDays, out SumF);
            }
            return isNum;
        }

        
        #region btnExcel_Click
        protected void btnExcel_Click(object sender, EventArgs e)
        {
            // hh is a 12-hour clock, so the same time in the morning and afternoon gives the same
            // name. The delete below means the latest export replaces the earlier one.
            string name = (string)Session["UserName"] + "_Secondary_Sales_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

           
            string sPhysicalUploadPath = String.Empty;
            // MapPath resolves a relative name against the requesting page's folder, so the
            // relative URL in the script below reaches the same file.
            sPhysicalUploadPath = Server.MapPath(name);

            if (File.Exists(sPhysicalUploadPath))
            {
                //Delete File
                File.Delete(sPhysicalUploadPath);
            }
            
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            // Label text persists in view state across postbacks, so this holds the HTML last
            // built by gridbind, or nothing if no report was generated.
            String prgHTML1 = lblSecSalesReport.Text;
    
            // AppendText creates a new file here, since any earlier copy was deleted above.
            StreamWriter file1 = System.IO.File.AppendText(sPhysicalUploadPath);
            // The style defines a text class that Excel treats as text-formatted, written ahead of
            // the report HTML.
            String fstring1 = "<style>.text { mso-number-format:\\@; } </style>";
            file1.WriteLine(fstring1);
          
            file1.WriteLine(prgHTML1);
           
            file1.Close();

            //pop up a window with the saved Excel report
            String ScriptText = "<script language=JavaScript>window.open('" + name + "','SecondarySales','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key means the window script is registered at most once per request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", ScriptText);
            }
        }
        #endregion btnExcel_Click

        protected void btnGenerate_Click(object sender, EventArgs e)
        {
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection con = new OdbcConnection(connectionString);
            OdbcCommand cmd = new OdbcCommand();


            try
            {
                OdbcDataAdapter da = new OdbcDataAdapter();
                con.Open();

                if (RecentReportParameter != "")
                {
                    // Two saved values yield "exec prSecondarySales ?, ?". ODBC binds ? marks by
                    // position, so the order of values counts and the @P names do not.
                    string[] recentValues = ParseQuotedArguments(RecentReportParameter);
                    if (recentValues != null)
                    {
                        strCmd = "exec prSecondarySales " + String.Join(", ", Enumerable.Repeat("?", recentValues.Length));
                        for (int p = 0; p < recentValues.Length; p++)
                        {
                            cmd.Parameters.AddWithValue("@P" + p, recentValues[p]);
                        }
                        da = new OdbcDataAdapter(strCmd, con);
                    }
                }
                else
                {
                    bool valdate = true;
                    // Length 11 matches dd-MMM-yyyy; other lengths are checked as d-MMM-yyyy. An
                    // invalid date leaves strCmd empty, and the label is left unchanged.
                    if (txtDt.Text.Length == 11)
                    {
                        valdate = rpt.ValidateDate(txtDt.Text, "dd-MMM-yyyy");

                    }
                    else
                    {
                        valdate = rpt.ValidateDate(txtDt.Text, "d-MMM-yyyy");

                    }
                    if (valdate)
                    {



                        lblRecentCriteria.Text = "";

                        // The arguments are stored as a single-quoted comma-separated list, the
                        // shape ParseQuotedArguments reads back when the report is replayed.
                        execStmt = "'" + Session["UserId"].ToString() + "','" + txtDt.Text + "'";

                        execStmtCriteria = "DATE:" + txtDt.Text;

                        Session["ProcedureName"] = "prSecondarySales";

                        // These Session values must be present; a missing one throws here, and
                        // only OdbcException is caught below.
                        string SubmenuString = Session["SubMenu"].ToString();


                        // The run is recorded before the query, so it is saved even if the
                        // procedure then fails.
                        objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"],
                                                                      (string)Session["UserId"], DateTime.Now.ToString(),
                                                         objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0",
                                                         ((string)Session["ProcedureName"]) + "_" + SubmenuString, execStmt, execStmtCriteria, "");



                        //generate report
                        strCmd = "Exec prSecondarySales ?, ?";
                        // Parameters are added in the order of the ? marks they fill.
                        cmd.Parameters.AddWithValue("@UserId", Session["UserId"].ToString());
                        cmd.Parameters.AddWithValue("@Date", txtDt.Text);

                    }
                }
                if (strCmd != "")
                {
                    cmd.Connection = con;

                    cmd.CommandText = strCmd;
                    // Zero removes the command timeout, so a long-running procedure is waited for
                    // without limit.
                    cmd.CommandTimeout = 0;

                    // A fresh adapter uses the prepared command, which carries the connection,
                    // text and parameters.
                    da = new OdbcDataAdapter();
                    da.SelectCommand = cmd;

                    // Each result set the procedure returns becomes one table in oDS, in order,
                    // and gridbind renders them all.
                    da.Fill(oDS);
                   
                    string reportHtml = gridbind(oDS);
                    lblSecSalesReport.Text = reportHtml;
                    btnExcel.Enabled = true;
                }
            }
            catch (OdbcException Ex)
            {

                // Only ODBC errors are logged here; the label keeps whatever it held before.
                this.exp.WriteToLog("SecondarySales.aspx.cs :btnGenerate_Click()", Ex.ToString());
            }
            finally
            {

                // Closing in finally releases the connection whether or not the query or rendering
                // failed.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

            }
        }

}
