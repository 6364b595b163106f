/*
 * Lets a user pick a salesman, month, year and optional brand, runs the stored procedure
 * prWeeklyPlanReport with them, and shows the result in a grid or sends it as an Excel or CSV
 * download. Page_Load fills the drop-downs on the first request and, when a DisplayRecent query
 * value is present, reads a saved parameter list and calls btnGenerate_Click directly.
 * btnGenerate_Click passes each new run's criteria to genObj.InsertRecentReport as a quoted SQL
 * list, which ParseQuotedList later turns back into values for ODBC placeholders. Choosing a
 * salesman reloads the brand list and clears the grid, and both export handlers rerun the
 * procedure from the current drop-downs.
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
using System.IO;

public partial class WeeklyPlanReport :System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    string query;
    DataSet ds = new DataSet();

    OdbcConnection conn;
    string connectionString;
    OdbcDataAdapter da;
    /// <summary>
    /// Compared with each row's RowIndex in gvWeeklyPlan_RowDataBound. At -1, every row with an
    /// index of -1 or more passes to the formatting branch, and header rows have an index of -1.
    /// </summary>
    int colCountTwo = -1;
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only by Page_Load from a recent-report record and read by btnGenerate_Click, where a
    /// non-empty value takes precedence over the drop-downs. A new page instance serves each
    /// request, so on ordinary postbacks it is empty again.
    /// </summary>
    string RecentReportParameter = "";

    //Doubles single quotes so that a value can be placed inside a SQL string literal
    private static string SqlQuote(string value)
    {
        // For example, O'Brien becomes O''Brien. Null stays null, and when it is concatenated into
        // a query it adds nothing.
        return value == null ? null : value.Replace("'", "''");
    }

    //Reads a stored list of comma-separated SQL string literals back into its values
    private static string[] ParseQuotedList(string list)
    {
        // Expects quoted items separated by commas, with whitespace allowed around them. For
        // example, 'x', 'it''s' gives ["x", "it's"]. An empty string, an unquoted item, a missing
        // closing quote or a trailing comma all throw FormatException.
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        int i = 0;
        while (true)
        {
            while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
            if (i >= list.Length || list[i] != '\'')
                throw new FormatException("Invalid report parameter list.");
            i++;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            while (true)
            {
                if (i >= list.Length)
                    throw new FormatException("Invalid report parameter list.");
                if (list[i] == '\'')
                {
                    // Inside a literal, two quotes in a row stand for one quote character. A
                    // single quote ends the item.
                    if (i + 1 < list.Length && list[i + 1] == '\'')
                    {
                        sb.Append('\'');
                        i += 2;
                        continue;
                    }
                    i++;
                    break;
                }
                sb.Append(list[i]);
                i++;
            }
            values.Add(sb.ToString());
            while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
            // Reaching the end right after a closing quote is the only way the loop finishes
            // without an error.
            if (i >= list.Length) break;
            if (list[i] != ',')
                throw new FormatException("Invalid report parameter list.");
            i++;
        }
        return values.ToArray();
    }

    //Adds the report procedure's parameters in the order it expects them
    private void AddReportParameters(OdbcCommand command, string yearmonth, string brandid)
    {
        // ODBC binds "?" markers by position and ignores these names. The order of these calls
        // must therefore match the procedure's order: yearmonth, division, salesman, brand. A
        // missing session division is sent as an empty string.
        command.Parameters.AddWithValue("@yearmonth", yearmonth);
        command.Parameters.AddWithValue("@division", (string)Session["SelDevision"] ?? "");
        command.Parameters.AddWithValue("@tse", ddlTSE.SelectedValue ?? "");
        command.Parameters.AddWithValue("@brand", brandid ?? "");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A button disabled in its own onclick no longer submits the form. The generated postback
        // call is appended so the server click event still fires while double clicks are blocked.
        btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
        btnExportCSV.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportCSV, "").ToString());
        lblErrorMessage.Text = "";
        
        if (!Page.IsPostBack)
        {
            lblBrand.Text = genObj.getLabelName("BRAND");
            lblTSE.Text = genObj.getLabelName("SALESMAN"); 
    

            try
            {
                
                //Bind the Dropdowns
                query = "";
                // charindex > 0 keeps salesmen whose PARENTIDLIST contains the login id anywhere
                // in the text.
                query = "select distinct userid,salesman from customerdivisionsalesman where charindex('" + SqlQuote((string)Session["LoginId"]) + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0 order by salesman";
                ddlTSE.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlTSE.DataTextField = "salesman";
                ddlTSE.DataValueField = "userid";
                ddlTSE.DataBind();
                // Item 0 is a prompt, so the handlers treat SelectedIndex 0 as "nothing chosen".
                // The last two characters of the label text are cut off here; a label shorter than
                // two characters throws, and the catch below logs it.
                ddlTSE.Items.Insert(0, "Select " + lblTSE.Text.Substring(0,lblTSE.Text.Length-2));

                query = "";
                query = "select distinct month,monthName,MonthNameOrder from pdate order by MonthNameOrder";
                ddlMonth.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlMonth.DataTextField = "monthName";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                ddlMonth.Items.Insert(0, "Select Month");

                query = "";
                query = "select distinct year from pdate order by year";
                ddlYear.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlYear.DataTextField = "year";
                ddlYear.DataValueField = "year";
                ddlYear.DataBind();
                ddlYear.Items.Insert(0, "Select Year");

                //If method called from Recent Reports, to display the report
                if ((Request.QueryString["DisplayRecent"] != null) && (Request.QueryString["DisplayRecent"].ToString() != ""))
                {
                    // The record id is the text after the last underscore. With no underscore,
                    // LastIndexOf gives -1 and the whole value is used. If several rows come back,
                    // the last one's values win.
                    using (OdbcDataReader drReportRecord = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)))
                    while (drReportRecord.Read())
                    {
                        lblRecentCriteria.Text = drReportRecord["criteria"].ToString();
                        RecentReportParameter = drReportRecord["parameter"].ToString();
                    }

                    // Called directly so the RecentReportParameter just set on this same page
                    // instance is used instead of the empty drop-downs.
                    btnGenerate_Click(sender, e);
                }
            }

            catch (Exception ex)
            {
                exp.WriteToLog(" WeeklyPlanning.aspx.cs :Page_Load", ex.ToString());
            }
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        
        
        string yearmonth="";
        string brandid = "";
        string exestatement="";
        string expParam = "";
        DataTable dt = new DataTable();

          //Establishing Database connection
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // Created before the try block so the finally block can always check its state.
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        ds = new DataSet();        
        try
        {

            OdbcDataAdapter da = new OdbcDataAdapter();
           conn.Open();
            // Recent path: one "?" per saved value. For three values the statement ends in
            // "?,?,?", and the @p names are only labels.
            if (RecentReportParameter != "")
           {
               string[] recentValues = ParseQuotedList(RecentReportParameter);
               string placeholders = "";
               for (int p = 0; p < recentValues.Length; p++)
               {
                   placeholders += (p == 0 ? "?" : ",?");
               }
               exestatement = "EXEC [prWeeklyPlanReport] " + placeholders;
               da = new OdbcDataAdapter(exestatement, conn);
               for (int p = 0; p < recentValues.Length; p++)
               {
                   da.SelectCommand.Parameters.AddWithValue("@p" + p, recentValues[p]);
               }
           }
           else if ((ddlTSE.SelectedIndex != 0) && (ddlYear.SelectedIndex != 0) && (ddlMonth.SelectedIndex != 0 ))
           {
               // brandid stays empty when no brand is chosen and is sent to the procedure that
               // way.
               if (ddlBrand.SelectedIndex != 0)
               {
                   brandid =ddlBrand.SelectedValue;
               }
              
              
               // A month value of 3 is padded to 03, so the result is the year value, a hyphen,
               // then 03.
               yearmonth = ddlYear.SelectedValue.ToString()+"-"+ddlMonth.SelectedValue.PadLeft(2,'0');
               lblRecentCriteria.Text = "";

               // Stored in the same quoted-list form that ParseQuotedList reads back. The space
               // before one comma is allowed because the parser skips whitespace.
               execStmt = "'" + SqlQuote(yearmonth) + "','" + SqlQuote((string)Session["SelDevision"]) + "','" + SqlQuote(ddlTSE.SelectedValue) + "' ,'" + SqlQuote(brandid) + "'";
               // Readable criteria text saved with the recent report. Its division comes from
               // Session["Division"], not from the value passed to the procedure.
               execStmtCriteria = "MONTHYEAR:" + yearmonth + ", DIVISION:" + ((string)Session["Division"]) + ", TSM:" + ddlTSE.SelectedItem.ToString() + ", BRAND:" + brandid;
               Session["ProcedureName"] = "prWeeklyPlanReport";
               // If the SubMenu session value is missing, this throws, the exception is logged,
               // and the report is not run.
               string subReportMenu = Session["SubMenu"].ToString();
               genObj.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), genObj.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + subReportMenu, execStmt, execStmtCriteria, "");
               exestatement = "EXEC [prWeeklyPlanReport] ?,?,?,?";
               da = new OdbcDataAdapter(exestatement, conn);           
               AddReportParameters(da.SelectCommand, yearmonth, brandid);
           }
           else
           {
               // exestatement stays empty in this case, so the fill block below is skipped.
               lblErrorMessage.Text = lblTSE.Text.Substring(0,lblTSE.Text.Length-2) + ",Month or Year are not selected ";
           }

            // Passing query and Connection to Adapter.
            if (exestatement != "")
            {
                da.SelectCommand.CommandTimeout = 0; // Set it to 'No limit'
                Session["ErrorPosition"] = "After EXEC prWeeklyPlanReport";
                // The connection was opened above, so Fill uses it as it is, and the finally block
                // closes it.
                da.Fill(ds);

                Session["ds"] = ds;
                gvWeeklyPlan.DataSource = ds.Tables[0];
         
                gvWeeklyPlan.DataBind();
                
                // Exports are turned on only after a fill succeeds.
                btnExportExcel.Enabled = true;
                btnExportCSV.Enabled = true;
            }


        }


        catch (Exception ex)
        {
            // Errors are only logged. The user sees no message, because Page_Load cleared
            // lblErrorMessage.
            exp.WriteToLog(" WeeklyPlanReport.aspx.cs :btnGenerate_Click", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

   
    protected void gvWeeklyPlan_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        
        try
        {
            if (colCountTwo <= e.Row.RowIndex)
            {
                if ((e.Row.RowType == DataControlRowType.Header))
                {
                    // A header whose second cell reads BLANK gets no toggle image. Any other
                    // header gets a plus image that calls the client Toggle function with its row
                    // index.
                    if (e.Row.Cells[1].Text == "BLANK")
                    {
                        e.Row.Cells[0].Text = "";                        
                    }
                    else
                    {
                        e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + ",1);'  src='plus.gif' /></td></tr></table>";

                    }
                }
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    // GridView renders an empty cell as "&nbsp;". Rows with no value in the second
                    // column are hidden rather than removed, so the client toggle can show them.
                    if (e.Row.Cells[1].Text == "&nbsp;")
                    {
                        e.Row.Style["display"] = "none";
                    }
                    else if (e.Row.Cells[1].Text == "BLANK")
                    {
                        e.Row.Cells[0].Text = "";
                        e.Row.Cells[1].Text = "";
                        e.Row.BorderStyle = BorderStyle.None;
                    }
                    else if (e.Row.Cells[0].Text == "")
                    {
                        e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + ",1);'  src='plus.gif' /></td></tr></table>";
                    }
                }
            }
            else
            {
                // Rows that reach this branch are hidden and the counter moves up by one.
                colCountTwo = colCountTwo + 1;
                e.Row.Visible = false;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog(" WeeklyPlanning.aspx.cs :gvWeeklyPlan_RowDataBound", ex.ToString());
        }
    }


    
    //Exporting files to Excel

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {

        string yearmonth = "";
        string brandid = "";
        try
        {

            lblErrorMessage.Text = "";
            // Never opened here: Fill opens the closed connection itself and closes it again.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // The export reruns the procedure from the drop-downs only. A report opened from
            // Recent Reports, whose drop-downs are still on their prompts, ends in the error
            // message below.
            if ((ddlTSE.SelectedIndex != 0) && (ddlYear.SelectedIndex != 0) && (ddlMonth.SelectedIndex != 0))
            {
                if (ddlBrand.SelectedIndex != 0)
                {
                    brandid = ddlBrand.SelectedValue;
                }

                yearmonth = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.PadLeft(2, '0');
                ds = new DataSet();
                string execstatement = "EXEC [prWeeklyPlanReport] ?,?,?,?";
                da = new OdbcDataAdapter(execstatement, conn);
                AddReportParameters(da.SelectCommand, yearmonth, brandid);
                da.SelectCommand.CommandTimeout = 0; // Set it to 'No limit'
                Session["ErrorPosition"] = "After EXEC prWeeklyPlanReport";
                da.Fill(ds);
                // "MMM" gives the short month name and "hh" a 12-hour clock, so the name has
                // second resolution and is prefixed by the session user name.
                string filename =(string)Session["UserName"] + "_WeeklyPlanReport_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                Session["rptCriteria"] = "TSE: " + ddlTSE.SelectedItem.Text + " For " + ddlYear.SelectedItem.Text.ToString() + "-" + ddlMonth.SelectedItem.Text.ToString();
                
                Response.Clear();

                Response.AddHeader("content-disposition", "attachment;filename=" + filename);
                Response.Charset = "";
                Response.ContentType = "application/ms-excel";
                
                // The returned text is written as the whole response body under an Excel content
                // type.
                string excelContent = exp.Export_Master_Excel((string)Session["CompName"], "WeeklyPlanReport", "", "", (string)Session["rptCriteria"], ds, true, true);

                Response.Write(excelContent);
                // Response.End stops the request by raising ThreadAbortException. The catch below
                // therefore also runs and logs it after a successful download.
                Response.End();


            }
            else
            {
                // Unlike btnGenerate_Click, this message uses the fixed word TSE instead of the
                // label text.
                lblErrorMessage.Text = "TSE,Month or Year are not selected ";
            }


        }
        catch (Exception ex)
        {
            exp.WriteToLog(" WeeklyPlanning.aspx.cs :btnGenerate_Click", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }



    protected void ddlTSE_SelectedIndexChanged(object sender, EventArgs e)
    {
        query = "";

        // With an empty division, brands come from every division returned by fnGetCustomersOfUser
        // for the salesman. Otherwise they are also filtered on itemtypeid. This code is outside
        // any try block, so a null SelDevision throws to the page.
        if (Session["SelDevision"].ToString() == "")
                query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + SqlQuote(ddlTSE.SelectedValue) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brandsequence";
            else
                query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + SqlQuote(ddlTSE.SelectedValue) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId and itemtypeid ='" + SqlQuote(Session["SelDevision"].ToString()) + "' order by brandsequence";
        ddlBrand.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],"", query);
        ddlBrand.DataTextField = "brand";
        ddlBrand.DataValueField = "brandid";
        ddlBrand.DataBind();
        // The last two characters of the brand label are cut off here, as is done for the salesman
        // prompt.
        ddlBrand.Items.Insert(0, "Select "+ lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));


        // Clears results from the previous salesman so the grid never shows data that does not
        // match the new choice.
        gvWeeklyPlan.DataSource = null;
        gvWeeklyPlan.DataBind();

    }


    protected void btnExportCSV_Click(object sender, EventArgs e)
    {
        string yearmonth = "";
        string brandid = "";
        try
        {

            lblErrorMessage.Text = "";
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            if ((ddlTSE.SelectedIndex != 0) && (ddlYear.SelectedIndex != 0) && (ddlMonth.SelectedIndex != 0))
            {
                if (ddlBrand.SelectedIndex != 0)
                {
                    brandid = ddlBrand.SelectedValue;
                }

                yearmonth = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.PadLeft(2, '0');
                ds = new DataSet();
                da = new OdbcDataAdapter("EXEC [prWeeklyPlanReport] ?,?,?,?", conn);
                AddReportParameters(da.SelectCommand, yearmonth, brandid);
                da.SelectCommand.CommandTimeout = 0; // Set it to 'No limit'
                Session["ErrorPosition"] = "After EXEC prWeeklyPlanReport";
                da.Fill(ds);
                DataTable myDatatable = ds.Tables[0];

                int Colcount = ds.Tables[0].Columns.Count;              

                // Title, salesman and period texts are passed for the CSV header, and the returned
                // text becomes the response body.
                string str = exp.Export_to_CSV("", "Weekl Plan Report", "For " + ddlTSE.SelectedItem.Text.ToString(), " For " + ddlMonth.SelectedItem.Text.ToString() + " " + ddlYear.SelectedItem.Text.ToString(), "", myDatatable, true, false);
                // The file name is built from the displayed salesman, month and year texts, not
                // their values.
                string attachment = ddlTSE.SelectedItem.Text.ToString() + "_WeeklyPlanReport_For_" + ddlMonth.SelectedItem.Text.ToString() + "_" + ddlYear.SelectedItem.Text.ToString() + ".csv";

                Response.Clear();

                Response.AddHeader("content-disposition", "attachment;filename=" + attachment);
                Response.Charset = "";
                Response.ContentType = "application/vnd.text";
                Response.Write(str);
                // As in the Excel export, Response.End raises ThreadAbortException, so the catch
                // below logs a successful download too.
                Response.End();

            }
            else
            {
                lblErrorMessage.Text = "TSE,Month or Year are not selected ";
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog(" WeeklyPlanReport.aspx.cs :btnGenerate_Click", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
}
