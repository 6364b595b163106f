/*
 * Builds the packwise availability report by calling the stored procedure SP_PackwiseAvailability.
 * Page_Load looks up the user's area and first-month setting, and on first load fills default
 * dates and the executive list. When the query string carries DisplayRecent, Page_Load loads a
 * saved parameter list and calls btnGenerate_Click itself, which replays that list through
 * ParseSqlLiterals instead of reading the dropdowns. Generation stores its DataSet in
 * Session["ds"], and btnExportToExcel_Click writes that same DataSet to a file, so an export needs
 * an earlier generate in the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Web.Security;

public partial class PackwiseAvailabilityReport : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    /// <summary>
    /// One connection shared by every handler; each handler opens it and closes it again in its
    /// finally block or at its end.
    /// </summary>
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    String strSelDivision = "";
    String strQuery = "";
    DataSet ds = new DataSet();
    String excelHtml = "";
    Export exp = new Export();
    OdbcCommand cm;
    String strLoginId, strAreaId, strFirstMonth;
    String ControlId = "";
    String fvClause = "";
    String execStmt = "";
    String execStmtCriteria = "";
    /// <summary>
    /// Fields are rebuilt on every request, so this is non-empty only when Page_Load has just read
    /// a recent report in the same request; on a normal postback btnGenerate_Click takes the
    /// dropdown branch.
    /// </summary>
    String RecentReportParameter = "";
     
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
           
            // The button disables itself on the client, then posts back through the generated
            // event reference, because a disabled submit button would not post back on its own;
            // this blocks double submission.
            btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnGenerate, "").ToString());
            btnExportToExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnExportToExcel, "").ToString());
            btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnAddFavourite, "").ToString());


            strLoginId = (string)Session["LoginId"];
            con.Open();

            OdbcCommand c = new OdbcCommand("select AreaId from UserMaster where id=?", con);
            // A missing login id is sent as an empty string rather than null.
            c.Parameters.AddWithValue("@id", strLoginId ?? "");
            strAreaId = (string)c.ExecuteScalar();
            
            c = new OdbcCommand("select Name from Settings where id='FIRSTMONTH'", con);
            strFirstMonth = (string)c.ExecuteScalar();

            con.Close();

            if (!Page.IsPostBack)
            {
                lblBrand.Text = dmGen.getLabelName("BRAND");
                lblExecutive.Text = dmGen.getLabelName("SALESMAN");
                lblCustClass.Text = dmGen.getLabelName("CUSTOMERCLASS");

                Int16 fromyr = Convert.ToInt16(System.DateTime.Now.Year - 1);

                // PadLeft turns a month setting of "4" into "04", so the start date becomes
                // "01-04-" followed by last year's number.
                txtFromDt.Text = "01-" + strFirstMonth.PadLeft(2,'0') + "-" + fromyr;

                // The first day of this month minus one day is the last day of the previous month,
                // which also handles month lengths and leap years.
                DateTime lastDayOfPrevMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddDays(-1);
                txtToDt.Text = lastDayOfPrevMonth.ToString("dd-MMM-yyyy");

                OdbcDataAdapter adapterUser = new OdbcDataAdapter("select upper(NAME) as Name,Id  from UserMaster where id in(select usercode from fngetuserchildren(?)) and type in(1,2) order by Name", con);
                adapterUser.SelectCommand.Parameters.AddWithValue("@loginId", strLoginId ?? "");
                adapterUser.SelectCommand.CommandTimeout = 0;
                adapterUser.Fill(ds);
                ddlUser.DataSource = ds;
                ddlUser.DataTextField = "Name";
                ddlUser.DataValueField = "Id";
                ddlUser.DataBind();
                // The prompt is the executive label minus its last two characters;
                // btnGenerate_Click compares the selected text against this same string to detect
                // that no executive was chosen.
                ddlUser.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The record key is the text after the last underscore of DisplayRecent; with
                    // no underscore, LastIndexOf gives -1 and the whole value is used.
                    using (OdbcDataReader dr = dmGen.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (Request.QueryString["DisplayRecent"].ToString()).Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)))
                    {
                        // If several rows come back, the last row's criteria and parameters win.
                        while (dr.Read())
                        {
                            lblRecentCriteria.Text = dr["criteria"].ToString();
                            RecentReportParameter = dr["parameter"].ToString();
                        }
                    }
                    btnGenerate_Click(sender, e);

                }

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PackwiseAvailabilityReport.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMessage.Text = "";
            OdbcDataAdapter adapter = new OdbcDataAdapter();
            con.Open();

            String sqlCmd = "";

            // Replay branch: one positional placeholder per saved value, so six values give "exec
            // SP_PackwiseAvailability ?,?,?,?,?,?". ODBC binds by position, so the "@p" names only
            // need to be distinct.
            if (RecentReportParameter != "")
            {
                List<string> recentValues = ParseSqlLiterals(RecentReportParameter);
                sqlCmd = "exec SP_PackwiseAvailability " + string.Join(",", Enumerable.Repeat("?", recentValues.Count));
                adapter = new OdbcDataAdapter(sqlCmd, con);
                for (int k = 0; k < recentValues.Count; k++)
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@p" + k, recentValues[k]);
                }
            }
            else
            {
                // Only a real executive selection builds a query; otherwise sqlCmd stays empty and
                // only the error label is set.
                if (ddlUser.SelectedItem.ToString() != ("Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2)))
                {
                    execStmtCriteria = "EXECUTIVE:" + ddlUser.SelectedItem.ToString();

                    string strBrand = "";
                    string strCustClass = "";
                    // Index 0 is the "All" item added in ddlUser_SelectedIndexChanged; in that
                    // case an empty string is sent for the brand.
                    if (ddlBrand.SelectedIndex != 0)
                    {
                        strBrand = ddlBrand.SelectedValue.ToString();
                        execStmtCriteria = execStmtCriteria + ", BRAND:" + ddlBrand.SelectedItem.ToString();
                    }
                    if (ddlCustClass.SelectedIndex != 0)
                    {
                        strCustClass = ddlCustClass.SelectedValue.ToString();
                        execStmtCriteria = execStmtCriteria + ", CUSTOMERCLASS:" + ddlCustClass.SelectedItem.ToString();
                    }

                    lblRecentCriteria.Text = "";

                    // Quoted, comma-separated copy of the six arguments, in the same order as the
                    // parameters below, with quotes doubled. It is saved as the recent report's
                    // parameter and later read back by ParseSqlLiterals.
                    execStmt = "'" + SqlLiteral(ddlUser.SelectedValue.ToString()) + "','" + SqlLiteral(txtFromDt.Text) + "','" + SqlLiteral(txtToDt.Text) + "','','" + SqlLiteral(strBrand) + "','" + SqlLiteral(strCustClass) + "'";
                    execStmtCriteria = execStmtCriteria + ", FROMDATE:" + txtFromDt.Text + ", TODATE" + txtToDt.Text;

                    Session["ProcedureName"] = "SP_PackwiseAvailability";
                    string strType = Session["SubMenu"].ToString();
                    // The saved entry's key is the procedure name, an underscore, then the current
                    // submenu value.
                    dmGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), dmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strType, execStmt, execStmtCriteria, "");

                    // The order here must match execStmt, including the empty fourth argument, so
                    // that a replayed report makes the same call.
                    sqlCmd = "EXEC SP_PackwiseAvailability ?,?,?,?,?,?";
                    adapter = new OdbcDataAdapter(sqlCmd, con);
                    adapter.SelectCommand.Parameters.AddWithValue("@user", ddlUser.SelectedValue.ToString());
                    adapter.SelectCommand.Parameters.AddWithValue("@fromDate", txtFromDt.Text ?? "");
                    adapter.SelectCommand.Parameters.AddWithValue("@toDate", txtToDt.Text ?? "");
                    adapter.SelectCommand.Parameters.AddWithValue("@empty", "");
                    adapter.SelectCommand.Parameters.AddWithValue("@brand", strBrand);
                    adapter.SelectCommand.Parameters.AddWithValue("@custClass", strCustClass);
                }
                else
                {
                    lblErrorMessage.Text = "Please select valid " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2) + ".";
                }
            }

            // Runs only when one of the branches above prepared a command.
            if (sqlCmd != "")
            {
                Session["ErrorPosition"] = "After EXEC SP_PackwiseAvailability ";
                ds = new DataSet();
                adapter.SelectCommand.CommandTimeout = 0;
                adapter.Fill(ds);
                // Kept in session so the export handler can reuse the result without querying
                // again.
                Session["ds"] = ds;
                Int32 j = (ds.Tables[0].Columns).Count;
                DateTime opFromDate = Convert.ToDateTime(txtFromDt.Text);
                DateTime opToDate = Convert.ToDateTime(txtToDt.Text);

                // Renders the result as HTML into the page label with blank heading fields; the
                // export call passes the report title instead.
                excelHtml = exp.Export_Master_ExcelPackwiseAvailability((string)Session["CompName"], "", "", "", "", ds, true, true);
                lblDataGrid.Text = excelHtml;
                btnExportToExcel.Visible = true;
                btnAddFavourite.Enabled = true;
                btnExportToExcel.Enabled = true;
            }
            con.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PackwiseAvailabilityReport.aspx.cs :btnGenerate() ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string strWebFileName = string.Empty;
        string strPhysicalPath = string.Empty;
        string strFileExtension = string.Empty;
        String strHTML = String.Empty;
        String strScript = String.Empty;
        Session["ErrorLocation"] = "Error in PackwiaseavailabilityReport.aspx.cs :btnExportToExcel_Click()";

        Session["ErrorPosition"] = "Before btnExportToExcel_Click()";
        try
        {

            strFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name joins the user id, the report name and a timestamp, so exports from
            // different users or at different times get different names.
            strWebFileName = ((string)Session["UserId"] + "_PackwiseAvailability_" + Convert.ToString(System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExtension);

            strHTML = String.Empty;

            // Reads Session["ds"] from the last generate; the title is filled in here, unlike the
            // on-screen render.
            strHTML = exp.Export_Master_ExcelPackwiseAvailability((string)Session["CompName"], "Packwise Availability Report", "", "", "", (DataSet)Session["ds"], true, true);

            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // MapPath resolves the bare file name relative to the current request path, so the
            // file is written beside the page and the same relative name opens it in the browser
            // below.
            strPhysicalPath = Server.MapPath(strWebFileName);

            exp.AddExcelObject(strPhysicalPath, strHTML, strFileExtension);


            strScript = "<script language=JavaScript>window.open('" + strWebFileName + "', 'Packwise Availability Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The script is registered only once per request under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PackwiaseavailabilityReport.aspx.cs :btnExportToExcel_Click()", ex.ToString());
        }
    }
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        ControlId = "520";

        // The favourite page is opened in a popup with the fixed control id and the current
        // contents of fvClause.
        string gotopage = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=&selection=" + fvClause + "&ReportHead=&ID=";
        String myStr = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + gotopage + "\";mywin.focus();</script>";
        // The script is written straight into the response output rather than registered as a
        // startup script.
        Response.Write(myStr);
    }
    protected void ddlUser_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strsql = "";
        string Userid = "";

        // Index 0 is the "Select" prompt, so the session's own UserId is used when no executive is
        // chosen.
        if (ddlUser.SelectedIndex > 0)
        {
            Userid = ddlUser.SelectedValue.ToString();
        }
        else
        {
            Userid = (string)Session["UserId"];
        }

        // The user id is placed inside a quoted SQL literal, so SqlLiteral doubles its quotes.
        // Classes are limited to customers returned for that user.
        strsql = "select distinct customerclassid, customerclass from pcustomer ,(select distinct customerid as CustId from fnGetCustomersOnly('" + SqlLiteral(Userid) + "')) as Customers where PCustomer.CustomerId = Customers.CustId order by customerclass";
        ddlCustClass.DataSource = dmGen.SearchRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strsql);
        ddlCustClass.DataTextField = "customerclass";
        ddlCustClass.DataValueField = "customerclassid";
        ddlCustClass.DataBind();
        // This "All" item sits at index 0, which btnGenerate_Click treats as no class filter.
        ddlCustClass.Items.Insert(0, "All " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2));


        // Brands are limited to the items whose division appears among the divisions returned for
        // the user.
        strsql = "select distinct brandid, brand from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + SqlLiteral(Userid) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brand";
        ddlBrand.DataSource = dmGen.SearchRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strsql);
        ddlBrand.DataTextField = "brand";
        ddlBrand.DataValueField = "brandid";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "All " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside '...'; for example a'b becomes a''b,
    /// and null becomes an empty string.
    /// </summary>
    private static string SqlLiteral(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
    /// <summary>
    /// Reverses the quoting used for execStmt: it reads a list of single-quoted values separated by
    /// commas, with optional whitespace around them. For example, 'a''b', 'c' gives ["a'b", "c"].
    /// Any other input throws FormatException, which btnGenerate_Click catches and logs.
    /// </summary>
    private static List<string> ParseSqlLiterals(string list)
    {
        List<string> values = new List<string>();
        int i = 0;
        while (true)
        {
            while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
            // Every value must start with a quote, so an empty or blank list is rejected, not
            // returned as an empty list.
            if (i >= list.Length || list[i] != '\'') throw new FormatException("Invalid report parameter list.");
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            i++;
            while (true)
            {
                // Running out of input before the closing quote means the value was never closed.
                if (i >= list.Length) throw new FormatException("Invalid report parameter list.");
                if (list[i] == '\'')
                {
                    // Two quotes in a row stand for one literal quote and do not end the value.
                    if (i + 1 < list.Length && list[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                    i++;
                    break;
                }
                sb.Append(list[i]);
                i++;
            }
            values.Add(sb.ToString());
            while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
            // Reaching the end right after a value is the only way the method returns.
            if (i >= list.Length) return values;
            // Anything other than a comma between values is rejected.
            if (list[i] != ',') throw new FormatException("Invalid report parameter list.");
            i++;
        }
    }
}
