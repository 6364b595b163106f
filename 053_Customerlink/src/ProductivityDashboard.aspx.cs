/*
 * Builds the productivity dashboard report. On first load it fills the month, year, outlet type,
 * CDOS and ON/OFF filters. The Generate handler turns the filters into six arguments for the
 * prProductivityDashboard procedure and renders the result through Export into lblReport. It also
 * caches the DataSet in Session["ds"], where the Excel export reads it back instead of querying
 * again. A DisplayRecent query string makes Page_Load load a saved run and call the Generate
 * handler directly. That run's parameter text is split back into the same six arguments.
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
using System.Collections.Generic;
using System.Text;

public partial class ProductivityDashboard : System.Web.UI.Page
{
     /// <summary>
     /// One connection per page instance; btnSchemeDist_Click opens it and its finally block closes
     /// it.
     /// </summary>
     OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
     Export exp = new Export();
     GenClass genObj = new GenClass();
     GenClass cmGen = new GenClass();
     DataSet ds = new DataSet();
     string excelHtml = "";
     string strLoginId;
     GenClass objGen = new GenClass();
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Non-empty only during a first load that carries DisplayRecent, because fields start over on
    /// each request; later postbacks therefore build arguments from the controls.
    /// </summary>
    string RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        if (!Page.IsPostBack)
        {
            this.ddlOutletType.Items.Clear();
            this.ddlCDOS.Items.Clear();
            this.ddlOnOff.Items.Clear();
            ToDateFillMonth();
            // Month items are added in calendar order, so index 0 is Jan and today's month maps to
            // index month - 1.
            ddlMonth.SelectedIndex = DateTime.Today.Month - 1;

            query = "select distinct(YEAR) as year from PDate order by YEAR";
            dsYear = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Year", query);
            dtYear = dsYear.Tables["Year"];
            ddlYear.DataSource = dtYear;
            ddlYear.DataTextField = "year";
            ddlYear.DataValueField = "year";
            ddlYear.DataBind();
            // Assumes the current year is one of the years returned from PDate.
            ddlYear.SelectedValue = DateTime.Today.Year.ToString();


            // The id column has every '0' character removed before it becomes the item value.
            ddlOutletType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Name,replace(id,'0','') as id FROM SUBGROUPMASTER WHERE GROUPID= 'OUTLETTYPE'");
            ddlOutletType.DataTextField = "Name";
            ddlOutletType.DataValueField = "id";
            ddlOutletType.DataBind();
            // Placeholder items keep their text as their value; btnSchemeDist_Click detects "no
            // selection" by comparing this exact text.
            ddlOutletType.Items.Insert(0, "Select OutletType");

            ddlCDOS.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Name, id FROM SUBGROUPMASTER WHERE GROUPID= 'CUSTOMERCLASS2'");
            ddlCDOS.DataTextField = "Name";
            ddlCDOS.DataValueField = "id";
            ddlCDOS.DataBind();
            ddlCDOS.Items.Insert(0, "Select CDOS");
            // The procedure receives the selected index rather than the text: 0 for the
            // placeholder, 1 for ON, 2 for OFF.
            ddlOnOff.Items.Insert(0, "Select ON/OFF");
            ddlOnOff.Items.Insert(1, "ON");
            ddlOnOff.Items.Insert(2, "OFF");

            chkContract.Checked = false;
            lblRecentCriteria.Text = "";
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                OdbcDataReader myReader;
                // Only the text after the last '_' is passed as the record key, for example "x_42"
                // gives "42"; with no '_' the whole value is used, since LastIndexOf returns -1.
                myReader = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], (Request.QueryString["DisplayRecent"].ToString()).Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                try
                {
                    // If several rows come back, the last row's criteria and parameter win.
                    while (myReader.Read())
                    {
                        lblRecentCriteria.Text = myReader["criteria"].ToString();
                        RecentReportParameter = myReader["parameter"].ToString();
                    }
                }
                finally
                {
                    myReader.Close();
                }

                // Runs the report immediately on first load, using RecentReportParameter just
                // read.
                btnSchemeDist_Click(sender, e);
            }
        }
    }



    protected void btnSchemeDist_Click(object sender, EventArgs e)
    {        
       try
        {
            string strOutlet,strCDOS;
            int intContract;
            int intday;
            string strfromdate,strAccDate;
            DateTime today = DateTime.Today;
            // Caps today's day at the length of the selected month, for example the 31st with Feb
            // 2023 gives 28 and AccDate "2023-Feb-28". The month part is the item text, because
            // the items have no separate values.
            intday = Math.Min(today.Day, DateTime.DaysInMonth(Int32.Parse(ddlYear.SelectedValue.ToString()), ddlMonth.SelectedIndex + 1));
            // Despite its name, this collects the readable criteria text. For example, with no
            // outlet type, CDOS "A" and contracted checked, it becomes ", CDOS:A, CONTRACTED".
            strfromdate = "";
            strAccDate = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.ToString() +"-"+ intday;


            if (ddlOutletType.SelectedItem.ToString() == "Select OutletType")
            {
            // "0" is sent when no outlet type is chosen; CDOS uses an empty string instead.
            strOutlet = "0";
            }
            else
            {
                strOutlet = ddlOutletType.SelectedValue.ToString();
                
                strfromdate = strfromdate + " OUTLETTYPE:" + ddlOutletType.SelectedItem.ToString();
            }

            if (ddlCDOS.SelectedItem.ToString() == "Select CDOS")
            {
                strCDOS = "";
            }
            else
            { 
                strCDOS = ddlCDOS.SelectedValue.ToString();
                strfromdate = strfromdate + ", CDOS:" + ddlCDOS.SelectedItem.ToString();

            }

            if (chkContract.Checked)
            {
                intContract = 1;
                strfromdate = strfromdate + ", CONTRACTED";
            }
            else
            { 
                intContract=0;
            }

            
            ds = new DataSet();
            OdbcDataAdapter da = new OdbcDataAdapter();
            con.Open();


            if (RecentReportParameter != "")
            {
                string[] values = SplitReportParameter(RecentReportParameter);
                // Any other count raises FormatException, which the catch below logs; no report is
                // shown.
                if (values.Length != 6)
                {
                    throw new FormatException("Unexpected report parameter format.");
                }
                da = new OdbcDataAdapter("EXEC prProductivityDashboard ?,?,?,?,?,?", con);
                da.SelectCommand.Parameters.AddWithValue("@LoginId", values[0]);
                da.SelectCommand.Parameters.AddWithValue("@AccDate", values[1]);
                da.SelectCommand.Parameters.AddWithValue("@OutletType", values[2]);
                da.SelectCommand.Parameters.AddWithValue("@CDOS", values[3]);
                // Int32.Parse throws on non-numeric text, which ends in the same logged catch.
                da.SelectCommand.Parameters.AddWithValue("@OnOff", Int32.Parse(values[4]));
                da.SelectCommand.Parameters.AddWithValue("@Contract", Int32.Parse(values[5]));

            }
            else
            {
                lblRecentCriteria.Text = "";
                // Stores the arguments as text: strings are quoted with inner quotes doubled,
                // numbers are unquoted. For example login O'Neil gives
                // 'O''Neil','2024-Feb-29',0,'',1,0. This is the form SplitReportParameter reads
                // back.
                this.execStmt = "'" + (strLoginId ?? "").Replace("'", "''") + "','" + strAccDate.ToString().Replace("'", "''") + "'," + strOutlet.ToString() + ",'" + strCDOS.ToString().Replace("'", "''") + "'," + ddlOnOff.SelectedIndex.ToString() + "," + intContract;
                this.execStmtCriteria = strfromdate;
                Session["ProcedureName"] = "prProductivityDashboard";
                // Throws when SubMenu is not in session; then the catch logs it, and no run is
                // saved or shown.
                String SubMenu = Session["SubMenu"].ToString();
                // Saves this run, with its argument text and criteria, before the query executes.
                genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + SubMenu, this.execStmt, this.execStmtCriteria, "");

                da = new OdbcDataAdapter("EXEC prProductivityDashboard ?,?,?,?,?,?", con);
                da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                da.SelectCommand.Parameters.AddWithValue("@AccDate", strAccDate.ToString());
                da.SelectCommand.Parameters.AddWithValue("@OutletType", strOutlet.ToString());
                da.SelectCommand.Parameters.AddWithValue("@CDOS", strCDOS.ToString());
                da.SelectCommand.Parameters.AddWithValue("@OnOff", ddlOnOff.SelectedIndex);
                da.SelectCommand.Parameters.AddWithValue("@Contract", intContract);
            }
            // A timeout of 0 lets the procedure run without a time limit.
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prProductivityDashboard";

            da.Fill(ds);
            // TrendAnalysis writes the same session key, so the export uses whichever page filled
            // it last.
            Session["ds"] = ds;
            excelHtml = exp.Export_Productivity_Dashboard((string)Session["CompName"], "", "", "", "", ds, true, true);
            lblReport.Text = excelHtml;
            ExportToExcel.Enabled = true;
        }
        catch (Exception ex)
        {
            // Errors are only logged; the label and export button keep their previous state.
            exp.WriteToLog("ProductivityDashboard: Page_Load", ex.ToString());
        }
        finally
        {
            // Checked because an exception can occur before Open is reached.
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    DataSet dsYear;
    DataTable dtYear;
    string query;

    /// <summary>
    /// Splits a comma-separated argument string while respecting single-quoted values. A doubled
    /// quote inside quotes becomes one quote, and each value is trimmed. For example
    /// 'O''Neil','2024-Feb-29',0,'',1,0 yields O'Neil, 2024-Feb-29, 0, (empty), 1, 0. An empty
    /// input yields a single empty value.
    /// </summary>
    private static string[] SplitReportParameter(string parameter)
    {
        List<string> values = new List<string>();
        StringBuilder current = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < parameter.Length; i++)
        {
            char c = parameter[i];
            if (c == '\'')
            {
                // Only inside a quoted value does '' mean a literal quote; the second quote is
                // skipped by advancing i.
                if (quoted && i + 1 < parameter.Length && parameter[i + 1] == '\'')
                {
                    current.Append(c);
                    i++;
                }
                else
                {
                    quoted = !quoted;
                }
            }
            else if (c == ',' && !quoted)
            {
                values.Add(current.ToString().Trim());
                current.Length = 0;
            }
            else
            {
                current.Append(c);
            }
        }
        // Adds the value after the last comma; there is always at least one value.
        values.Add(current.ToString().Trim());
        return values.ToArray();
    }
   

    protected void ExportToExcel_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        string path = string.Empty;
        string strExcelExtension = string.Empty;
        Session["ErrorLocation"] = "Error in ProductivityDashboard.aspx.cs :ExportToExcel_Click()";
        Session["ErrorPosition"] = "Before ExportToExcel_Click()";
        try
        {
            strExcelExtension = System.Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name combines login, page name and a timestamp with a 12-hour hour (hh), so two
            // exports in the same second share a name.
            strFileName = (string)Session["LoginId"] + "_" + "ProductivityDashboard" + "_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExcelExtension;
            string excelHtml = "";
            // Rebuilds the HTML from the cached DataSet with a title, rather than reusing
            // lblReport's content.
            excelHtml = exp.Export_Productivity_Dashboard((string)Session["CompName"], "PRODUCTIVITY DASHBOARD", "", "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling Button2_Click()";
            // MapPath on a bare file name resolves against the current request's folder, which is
            // the same relative URL that window.open opens.
            path = Server.MapPath(strFileName);
            exp.AddExcelObject(path, excelHtml, strExcelExtension);
            string strNewWindow = "<script language=JavaScript>window.open('" + strFileName + "', 'PRODUCTIVITY DASHBOARD','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key check registers the pop-up script at most once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strNewWindow);
        }

        catch (Exception ex)
        {
            exp.WriteToLog("ProductivityDashboard.aspx.cs:In Export_Click ", ex.ToString());
        }
    }

   
    /// <summary>
    /// Items get text only, so each item's value equals its text, such as "Feb".
    /// </summary>
    private void ToDateFillMonth()
    {
        ddlMonth.Items.Clear();
        ddlMonth.Items.Add("Jan");
        ddlMonth.Items.Add("Feb");
        ddlMonth.Items.Add("Mar");
        ddlMonth.Items.Add("Apr");
        ddlMonth.Items.Add("May");
        ddlMonth.Items.Add("Jun");
        ddlMonth.Items.Add("Jul");
        ddlMonth.Items.Add("Aug");
        ddlMonth.Items.Add("Sep");
        ddlMonth.Items.Add("Oct");
        ddlMonth.Items.Add("Nov");
        ddlMonth.Items.Add("Dec");
    }
    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Hides the old report and disables export until the report is generated again for the new
        // month.
        lblReport.Text = "";
        ExportToExcel.Enabled = false;
    }
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        ExportToExcel.Enabled = false;
    }
}
