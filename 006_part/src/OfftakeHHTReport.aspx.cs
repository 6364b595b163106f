/*
 * Builds a weekly plan report from the stored procedure prWeeklyPlanReport for a chosen salesman,
 * month, year and optional brand. On first load it fills the salesman, month and year dropdowns,
 * each with a placeholder at index 0 that the selection checks rely on. Choosing a salesman loads
 * its brands. Generate runs the procedure into a grid and records the criteria as a recent report;
 * a request carrying DisplayRecent instead replays a saved parameter string through the same
 * handler. The Excel and CSV exports re-run the procedure from the current dropdowns and write the
 * result straight to the response.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;

public partial class WeeklyPlanReport : System.Web.UI.Page
{
    #region "Class Level Variable decleration here"

    /// <summary>
    /// Shared helper for label lookups, combo data, recent-report records and page headings; every
    /// handler calls it.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Logs caught exceptions and renders the Excel and CSV export strings.
    /// </summary>
    Export exp = new Export();
    DataSet ds = new DataSet();
    /// <summary>
    /// Compared with each row's RowIndex in gvWeeklyPlan_RowDataBound; it starts at -1, the
    /// RowIndex of the header row.
    /// </summary>
    private int colCountTwo = -1;
    private String query = "";
    /// <summary>
    /// Set by each generate or export handler before CreateWeeklyPlanAdapter binds its command to
    /// it.
    /// </summary>
    private OdbcConnection conn;
    private String connectionString;
    private OdbcDataAdapter da;
    private String execStmt = "";
    private String execStmtCriteria = "";
    /// <summary>
    /// Holds a saved argument list only within the request in which Page_Load reads it, because
    /// page fields start fresh on every request; btnGenerate_Click then uses it in place of the
    /// dropdowns.
    /// </summary>
    private String RecentReportParameter = "";
    
    #endregion

    #region "Page load event is called here"

    protected void Page_Load(object sender, EventArgs e)
    {
        #region "Disable the buttons after seding the request"

        // A browser does not submit a disabled button, so after disabling it the script raises the
        // postback itself through the generated postback reference.
        btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
        btnExportCSV.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportCSV, "").ToString());

        #endregion

        // Clears any message left from the previous request; later handlers set it again only when
        // a check fails.
        lblErrorMessage.Text = "";

        // The dropdowns are bound only on the first request and are restored from view state
        // afterwards, so their selections survive postbacks.
        if (!Page.IsPostBack)
        {
            #region "Set item and distributor label for view"

            lblBrand.Text = genObj.getLabelName("BRAND");
            lblTSE.Text = genObj.getLabelName("SALESMAN");
           
            #endregion            

            try
            {
                #region "Fill all combo of page"

                //Fill User Combo here
                query = "";
                // Limits the list to salesmen whose PARENTIDLIST contains the login id; charindex
                // returns 0 when the id is absent.
                query = "select distinct userid,salesman from customerdivisionsalesman where charindex('" + EscapeLiteral((String)Session["LoginId"]) + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0 order by salesman";

                ddlTSE.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlTSE.DataTextField = "salesman";
                ddlTSE.DataValueField = "userid";
                ddlTSE.DataBind();
                // Drops the last two characters of the label text, so a label "Brand :" would give
                // "Brand"; the placeholder sits at index 0, which is why the handlers treat
                // SelectedIndex 0 as "nothing chosen".
                ddlTSE.Items.Insert(0, "Select " + lblTSE.Text.Substring(0, lblTSE.Text.Length - 2));

                //Fill Month Combo here
                query = "";
                query = "select distinct month,monthName,MonthNameOrder from pdate order by MonthNameOrder";

                ddlMonth.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlMonth.DataTextField = "monthName";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                ddlMonth.Items.Insert(0, "Select Month");
                                                                
                //Fill Year Combo here
                query = "";
                query = "select distinct year from pdate order by year";

                ddlYear.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlYear.DataTextField = "year";
                ddlYear.DataValueField = "year";
                ddlYear.DataBind();
                ddlYear.Items.Insert(0, "Select Year");

                #endregion

                #region "If come from recent report section then set all required value"

                // A request from the recent-report list carries DisplayRecent; its text after the
                // last underscore identifies the saved record.
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // Substring starts after the last '_', so "abc_42" gives "42"; with no
                    // underscore LastIndexOf returns -1 and the whole value is used.
                    using (OdbcDataReader oReader = genObj.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)))
                    while (oReader.Read())
                    {
                        lblRecentCriteria.Text = oReader["criteria"].ToString();
                        RecentReportParameter = oReader["parameter"].ToString();
                    }
                    // Called directly so the saved parameters run without a click; the freshly
                    // bound dropdowns still show their placeholders at this point.
                    btnGenerate_Click(sender, e);
                }

                #endregion
            }
            catch (Exception ex)
            {
                exp.WriteToLog(" WeeklyPlanning.aspx.cs :Page_Load", ex.ToString());
            }
        }
    }

    #endregion

    #region "Button generate event is called here"

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        String dMonth = "";
        String Brand = "";
        String query = "";

        // conn is created before the try block, so the finally block can always test its state.
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        ds = new DataSet();
        try
        {

            #region "Fill report's gridview"

            // Starts as an empty adapter and is replaced in either branch; if neither branch sets
            // query, nothing is filled.
            OdbcDataAdapter da = new OdbcDataAdapter();
            conn.Open();
            // A saved argument list takes priority over the dropdowns.
            if (RecentReportParameter != "")
            {
                query = "exec prWeeklyPlanReport " + RecentReportParameter;
                da = new OdbcDataAdapter(query, conn);
            }
            else
            {
                // Salesman, year and month must each be off their placeholder; brand is optional.
                if (ddlTSE.SelectedIndex != 0 && ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
                {
                    // If the brand list was never bound, SelectedIndex is -1 and SelectedValue is
                    // an empty string, so Brand stays empty.
                    if (ddlBrand.SelectedIndex != 0)
                    {
                        Brand = ddlBrand.SelectedValue;
                    }

                    // The month value is padded to two digits, so a month value of "3" yields year
                    // + "-03".
                    dMonth = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.PadLeft(2, '0');

                    lblRecentCriteria.Text = "";
                    
                    #region "This section is used in save the recent criteria, next time data are retrived from here quickly"


                    // Stored as a quoted, comma-separated argument list, the form the
                    // recent-report branch appends after the procedure name; embedded single
                    // quotes are doubled.
                    execStmt = "'" + EscapeLiteral(dMonth) + "','" + EscapeLiteral((String)Session["SelDevision"]) + "','" + EscapeLiteral(ddlTSE.SelectedValue) + "' ,'" + EscapeLiteral(Brand) + "'";
                    // Readable description of the criteria, stored alongside the argument list.
                    execStmtCriteria = "MONTHYEAR:" + dMonth + ", DIVISION:" + (String)Session["Division"] + ", TSM:" + ddlTSE.SelectedItem.ToString() + ", BRAND:" + Brand;
                    Session["ProcedureName"] = "prWeeklyPlanReport";

                    // ToString throws if SubMenu is missing from session; the catch below logs it
                    // and no grid is bound.
                    String sSubMenu = Session["SubMenu"].ToString();
                    // The recent entry is written before the procedure runs, so it is recorded
                    // whether or not the fill below succeeds.
                    genObj.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (String)Session["UserId"], System.DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (String)Session["ProcedureName"] + "_" + sSubMenu, this.execStmt, this.execStmtCriteria, "");

                    #endregion

                    da = CreateWeeklyPlanAdapter(dMonth, Brand);
                    // Copying the command text makes query non-empty, which is what lets the fill
                    // step run.
                    query = da.SelectCommand.CommandText;
                }
                else
                {
                    lblErrorMessage.Text = lblTSE.Text.Substring(0, lblTSE.Text.Length - 2) + ",Month or Year are not selected ";
                }
            }

            // query is empty only when the selection check failed, and then the grid is left as it
            // was.
            if (query != "")
            {
                // A timeout of 0 lets the procedure run with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                // Breadcrumb in session state showing how far the request got if a later step
                // fails.
                Session["ErrorPosition"] = "After EXEC prWeeklyPlanReport";
                da.Fill(ds);
                Session["ds"] = ds;
                gvWeeklyPlan.DataSource = ds.Tables[0];
                gvWeeklyPlan.DataBind();

                // The export buttons are enabled only after a successful fill and bind.
                btnExportExcel.Enabled = true;
                btnExportCSV.Enabled = true;
            }

            #endregion
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" WeeklyPlanReport.aspx.cs :btnGenerate_Click", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
                conn.Close();
        }
    }

    #endregion

    #region "Button export excel event is called here"

    /// <summary>
    /// Runs the procedure again from the current dropdowns rather than from the grid's data, then
    /// streams the result as an .xls download.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        String dMonth = "";
        String Brand = "";

        try
        {
            lblErrorMessage.Text = "";
            // CreateWeeklyPlanAdapter binds its command to this field; Fill opens and closes the
            // closed connection itself.
            conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            if (ddlTSE.SelectedIndex != 0 && ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
            {
                if (ddlBrand.SelectedIndex != 0)
                {
                    Brand = ddlBrand.SelectedValue;
                }

                dMonth = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.PadLeft(2, '0');
                
                ds = new DataSet();
                da = CreateWeeklyPlanAdapter(dMonth, Brand);
                da.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prWeeklyPlanReport";
                da.Fill(ds);

                String UserName = (string)Session["UserName"];
                // The timestamp uses an abbreviated month name and a 12-hour clock, so the file
                // name carries no AM/PM marker.
                String filename = UserName + "_WeeklyPlanReport_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                Session["rptCriteria"] = "TSE: " + ddlTSE.SelectedItem.Text + " For " + ddlYear.SelectedItem.Text + "-" + ddlMonth.SelectedItem.Text;
                
                // Clearing the response before the header keeps page markup out of the downloaded
                // file; Response.End stops the rest of the page from rendering.
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + filename);
                Response.Charset = "";
                Response.ContentType = "application/ms-excel";

                string sResult = exp.Export_Master_Excel((String)Session["CompName"],"WeeklyPlanReport", "", "", (string)Session["rptCriteria"], ds, true, true);

                Response.Write(sResult);
                Response.End();
            }
            else
            {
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
                conn.Close();
        }
    }

    #endregion
    
    #region "Gridview row data bound event is called here"

    /// <summary>
    /// Adds an expand image that calls the client script Toggle with the row index, and hides or
    /// blanks rows according to the text in cell 1.
    /// </summary>
    protected void gvWeeklyPlan_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        try
        {
            //Load Tree view
            if (colCountTwo <= e.Row.RowIndex)
            {
                if (e.Row.RowType == DataControlRowType.Header)
                {
                    // A header whose second cell reads "BLANK" gets an empty first cell instead of
                    // the image.
                    if (e.Row.Cells[1].Text == "BLANK")
                        e.Row.Cells[0].Text = "";
                    else
                        e.Row.Cells[0].Text = "<table><tr><td>" + "<img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + ",1);'  src='plus.gif' />" + "</td></tr></table>";
                }

                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    // Cells whose text is "&nbsp;" were empty in the data, and those rows are
                    // hidden rather than removed so row indexes used by Toggle stay aligned.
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
                    else
                    {
                        // The image is added only where the first cell is empty, so rows that
                        // already have text there keep it.
                        if (e.Row.Cells[0].Text == "")
                            e.Row.Cells[0].Text = "<table><tr><td>" + "<img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + ",1);'  src='plus.gif' />" + "</td></tr></table>";
                    }                        
                }
            }
            else
            {
                colCountTwo = colCountTwo + 1;
                e.Row.Visible = false;
            }            
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" WeeklyPlanning.aspx.cs :gvWeeklyPlan_RowDataBound", ex.ToString());
        }
    }

    #endregion

    #region "Dropdown TSE change event is called here"

    /// <summary>
    /// Reloads the brand list for the newly chosen salesman and clears the grid so no report for
    /// the previous salesman stays on screen.
    /// </summary>
    protected void ddlTSE_SelectedIndexChanged(object sender, EventArgs e)
    {
        query = "";
        // With no division in session the brands span every division of the salesman's customers;
        // otherwise they are restricted to that division's itemtypeid. ToString throws if
        // SelDevision is missing from session.
        if (Session["SelDevision"].ToString() == "")
        {
            query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + EscapeLiteral(ddlTSE.SelectedValue) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brandsequence";
        }
        else
        {
            query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + EscapeLiteral(ddlTSE.SelectedValue) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId and itemtypeid ='" + EscapeLiteral(Session["SelDevision"].ToString()) + "' order by brandsequence";
        }
        ddlBrand.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        ddlBrand.DataTextField = "brand";
        ddlBrand.DataValueField = "brandid";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
        gvWeeklyPlan.DataSource = null;
        gvWeeklyPlan.DataBind();
    }

    #endregion

    #region"Button export to CSV event is called here"

    /// <summary>
    /// Re-runs the procedure like the Excel export and streams the first result table as a CSV
    /// download named after the salesman, month and year.
    /// </summary>
    protected void btnExportCSV_Click(object sender, EventArgs e)
    {
        String dMonth = "";
        String Brand = "";

        try
        {
            lblErrorMessage.Text = "";
            conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            if (ddlTSE.SelectedIndex != 0 && ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
            {
                if (ddlBrand.SelectedIndex != 0)
                {
                    Brand = ddlBrand.SelectedValue;
                }

                dMonth = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.PadLeft(2, '0');
                
                ds = new DataSet();
                da = CreateWeeklyPlanAdapter(dMonth, Brand);
                da.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prWeeklyPlanReport";
                da.Fill(ds);

                DataTable dt = ds.Tables[0];

                string csv = exp.Export_to_CSV("", "Weekl Plan Report", "For " + ddlTSE.SelectedItem.Text.ToString(), " For " + ddlMonth.SelectedItem.Text.ToString() + " " + ddlYear.SelectedItem.Text.ToString(), "",dt, true, false);

                string fileName = ddlTSE.SelectedItem.Text.ToString() + "_WeeklyPlanReport_For_" + ddlMonth.SelectedItem.Text.ToString() + "_" + ddlYear.SelectedItem.Text.ToString() + ".csv";

                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
                Response.Charset = "";
                Response.ContentType = "application/vnd.text";

                Response.Write(csv);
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
                conn.Close();
        }
    }

    #endregion

    /// <summary>
    /// ODBC uses positional ? markers, so the parameter names are ignored and the order of the four
    /// Add calls must match the procedure's argument order; null values are sent as empty strings.
    /// </summary>
    private OdbcDataAdapter CreateWeeklyPlanAdapter(String dMonth, String brand)
    {
        OdbcCommand cmd = new OdbcCommand("EXEC [prWeeklyPlanReport] ?, ?, ?, ?", conn);
        cmd.Parameters.AddWithValue("@MonthYear", dMonth ?? "");
        cmd.Parameters.AddWithValue("@Division", (String)Session["SelDevision"] ?? "");
        cmd.Parameters.AddWithValue("@Salesman", ddlTSE.SelectedValue ?? "");
        cmd.Parameters.AddWithValue("@Brand", brand ?? "");
        return new OdbcDataAdapter(cmd);
    }

    /// <summary>
    /// Doubles single quotes so the value stays inside a quoted SQL literal, and turns null into an
    /// empty string; "a'b" becomes "a''b".
    /// </summary>
    private static String EscapeLiteral(String value)
    {
        return (value ?? "").Replace("'", "''");
    }
}
