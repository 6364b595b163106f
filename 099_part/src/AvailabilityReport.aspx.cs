/*
 * Builds an availability report from the stored procedure prAvailabilityReport and lets the user
 * export it to a spreadsheet file. On first load, Page_Load fills a grid of licence types.
 * Checking a licence box recounts the matching active customers. btnGenerate_Click collects the
 * checked licence ids and the area id, runs the procedure, shows the rendered HTML in Label1, and
 * keeps the DataSet, its column count and a criteria string in Session for btnExportExcel_Click.
 * When the query string carries DisplayRecent, Page_Load reads a saved recent-report record into
 * RecentReportParameter and str5Lic and then calls btnGenerate_Click itself; a non-empty
 * RecentReportParameter is what sends Generate down its replay branch.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class AvailabilityReport : System.Web.UI.Page
{
    DataSet oDS = new DataSet();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    string execStmt = "";
    string execStmtCriteria = "";
    TextBox txtBox;
    string strConn;
    string strCmd;
    string strLicense;
    string strLoginId;
    string strAreaId;
    string rptCriteria;
    string strLicenceName;
    /// <summary>
    /// Filled only by the DisplayRecent replay in Page_Load. Each request gets a new page instance,
    /// so on any later postback this is "" again and Generate reads the form instead.
    /// </summary>
    string RecentReportParameter = "";
    string str5Lic = "";
    OdbcDataAdapter da;
    OdbcConnection con;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The generated postback call is appended so the form still posts after the button
            // disables itself, which stops a second click while the report runs.
            btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
            btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
            txtAreaName.Attributes.Add("readonly", "readonly");

            // May be null; the ODBC parameters below substitute string.Empty for it.
            strLoginId = (string)Session["UserId"];
            strConn = ConfigurationSettings.AppSettings["ConnectionString"];
            con = new OdbcConnection(strConn.Trim());

            if (!IsPostBack)
            {
                MyLnkButton.Text = cmGen.getLabelName("AREA");
                lblLicence.Text = cmGen.getLabelName("LICENCETYPE");
                con.Open();
                strAreaId = (string)Session["UserAreaID"];
                strCmd = "";

                strCmd = "Select Id,Name FROM SUBGROUPMASTER WHERE GroupId = 'LICENCETYPE' ORDER BY Name";

                da = new OdbcDataAdapter(strCmd, con);
                // A CommandTimeout of 0 means the command may run without any time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS, "LICENSE");
                da.Dispose();
                con.Close();
                grdLicense.DataSource = oDS.Tables["LICENSE"];
                grdLicense.DataBind();

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    OdbcDataReader dr;
                    // Only the text after the last underscore of DisplayRecent is used as the
                    // record key, so "x_42" looks up "42"; with no underscore, LastIndexOf gives
                    // -1 and the whole value is passed.
                    dr = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    try
                    {
                    // If several rows come back, the last one read wins.
                    while (dr.Read())
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                        // The saved parameter has the form built in btnGenerate_Click,
                        // "'login','area'_licences". It is split at its last underscore:
                        // "'u1','A9'_'L1','L2'" gives str5Lic "'L1','L2'" and leaves
                        // RecentReportParameter as "'u1','A9'".
                        str5Lic= RecentReportParameter.Substring(RecentReportParameter.LastIndexOf('_') + 1);
                        RecentReportParameter = RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf('_'));
                    }
                    }
                    finally
                    {
                        dr.Close();
                    }
                    // Runs the report during the first load, using the values just read.
                    btnGenerate_Click(sender, e);
                }
            }

        }
        catch (Exception ex)
        {
            // Any failure is only logged, and the page still renders.
            exp.WriteToLog("AvailabilityReport.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            // When the replay ran, btnGenerate_Click has replaced con with its own connection, so
            // this check looks at that one.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        strLicenceName = "";
        strLicense = "";
        string strTotalOutlets = "";
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // Each checked row adds its display text to the name list and its id, wrapped in
            // single quotes, to the id list. For ids L1 and L2 the id list becomes "'L1','L2',",
            // and the trailing comma is cut below.
            foreach (GridViewRow gr in grdLicense.Rows)
            {
                CheckBox cb = (CheckBox)gr.FindControl("chkboxLicense");
                txtBox = (TextBox)gr.FindControl("txtLicense");
                if (cb.Checked == true)
                {
                    strLicenceName = strLicenceName + cb.Text + ",";
                    strLicense = strLicense + "'" + txtBox.Text + "',";
                }
            }
            // With nothing checked, both strings stay "" and the trailing-comma trim is skipped.
            if (strLicense != "")
            {
                strLicenceName = strLicenceName.Substring(0, strLicenceName.Length - 1);
                strLicense = strLicense.Substring(0, strLicense.Length - 1);
            }
            // An empty area id is replaced by a fixed default, which is then used in the query,
            // the saved parameter and later licence counts.
            if (txtAreaID.Text == "")
                txtAreaID.Text = "000000000000001";
            rptCriteria = "AREA: " + txtAreaName.Text + " ,Licence Type: " + strLicenceName + " ";
            // Kept for btnExportExcel_Click, which prints it in the exported file.
            Session["rptCriteria"] = rptCriteria;

            con.Open();
            DataSet dsCust = new DataSet();
            OdbcDataAdapter daCust = new OdbcDataAdapter();
            if (RecentReportParameter!="")
            {
                // recentValues[0] is the login and recentValues[1] the area, both unquoted by
                // SplitRecentParameters.
                string[] recentValues = SplitRecentParameters(RecentReportParameter);
                daCust = new OdbcDataAdapter("SET QUOTED_IDENTIFIER OFF EXEC prAvailabilityReport ?,?,?", con);
                daCust.SelectCommand.Parameters.AddWithValue("@LoginId", recentValues[0]);
                // If the saved text had no "','" separator, the area is passed as empty.
                daCust.SelectCommand.Parameters.AddWithValue("@AreaId", recentValues.Length > 1 ? recentValues[1] : string.Empty);
                daCust.SelectCommand.Parameters.AddWithValue("@Licence", str5Lic);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // This layout is exactly what Page_Load splits at the last underscore when the
                // report is replayed.
                execStmt = "'" + strLoginId + "','" + txtAreaID.Text + "'_" + strLicense;
                execStmtCriteria = rptCriteria;
                Session["ProcedureName"] = "prAvailabilityReport";
                // If SubMenu is missing from Session, this throws and the catch below logs it, so
                // no report is shown.
                string submenu = Session["SubMenu"].ToString();
                // Records this run as a recent report under the procedure name plus submenu,
                // together with execStmt and the criteria, so it can be replayed through
                // DisplayRecent.
                cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + submenu, execStmt, execStmtCriteria, "");
                // ODBC placeholders are positional, so the three AddWithValue calls must stay in
                // login, area, licence order.
                daCust = new OdbcDataAdapter("SET QUOTED_IDENTIFIER OFF EXEC prAvailabilityReport ?,?,?", con);
                daCust.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                daCust.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);
                daCust.SelectCommand.Parameters.AddWithValue("@Licence", strLicense);
            }
            
            daCust.SelectCommand.CommandTimeout = 0;
            daCust.Fill(dsCust);
            string strdetailed;
            strdetailed = exp.Export_Master_ExcelAvailability(ConfigurationSettings.AppSettings["CompName"], "", "", "", "", dsCust,true,true);
            Label1.Text = strdetailed;
            // btnExportExcel_Click depends on these Session entries, so Generate must succeed
            // first.
            Session["DataSet"] = dsCust;
            Session["ColNo"] = dsCust.Tables[0].Columns.Count;
            btnExportExcel.Enabled = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AvailabilityReport.aspx.cs :btnGenerate_Click ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }
    /// <summary>
    /// Counts the active customers that have any checked licence type, are visible to the login
    /// through fnGetCustomersOnly, and have an area whose parent list matches the chosen area id.
    /// </summary>
    protected void chkboxLicense_CheckedChanged(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn.Trim());
        strLicense = "";
        List<string> licenceIds = new List<string>();
        try
        {
            foreach (GridViewRow gr in grdLicense.Rows)
            {
                CheckBox cb = (CheckBox)gr.FindControl("chkboxLicense");
                txtBox = (TextBox)gr.FindControl("txtLicense");
                if (cb.Checked == true)
                {
                    // Adds one "?" per checked licence. The id values are added as parameters
                    // later in the same order as the placeholders.
                    strLicense = strLicense + "?,";
                    licenceIds.Add(txtBox.Text);
                }
            }
            if (strLicense == "")
            {
                // With no licence checked, the count is set to 0 without querying.
                lblCount.Text = "0";
            }
            else
            {
                strLicense = strLicense.Substring(0, strLicense.Length - 1);
                OdbcCommand cmdLic;
                cmdLic = new OdbcCommand("select count(*) from pcustomer inner join AreaParentList on pcustomer.areaid = AreaParentList.Areaid inner join (select distinct customerid from fnGetCustomersOnly(?)) as Customers on Customers.Customerid = PCustomer.CustomerId where licencetypeid in(" + strLicense + ") and isactive='true' and AreaParentId like ?", con);
                // The order of the parameters must match the "?" order in the SQL: the login for
                // fnGetCustomersOnly first, then each licence id, then the area pattern.
                cmdLic.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                for (int i = 0; i < licenceIds.Count; i++)
                {
                    cmdLic.Parameters.AddWithValue("@Licence" + i, licenceIds[i]);
                }
                // The id is wrapped in % on both sides, so area "A9" matches any AreaParentId that
                // contains "A9".
                cmdLic.Parameters.AddWithValue("@AreaId", "%" + txtAreaID.Text + "%");
                con.Open();
                string strLic;
                // A null scalar converts to "", which leaves the label blank.
                strLic = Convert.ToString(cmdLic.ExecuteScalar());
                cmdLic.CommandTimeout = 0;
                lblCount.Text = strLic;

            }
        }
        catch (Exception)
        {
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        try
        {
            DataSet ds = (DataSet)Session["DataSet"];
            // If no report was generated in this session, the click does nothing.
            if (ds != null)
            {
                int ColNo = (int)Session["ColNo"];
                rptCriteria = (string)Session["rptCriteria"];
                string pgTitle = "Availability Report";
                string strExport = "";
                string extn = string.Empty;

                string exportTo = "AvailabilityReport";
                string fileFullPath = string.Empty;

                // The "N" format gives 32 hex digits with no dashes, so each export gets its own
                // file, and the Exists check below rarely finds one.
                exportTo = "AvailabilityReport_" + Guid.NewGuid().ToString("N") + ".xls";
                // MapPath resolves the bare name next to this page, which is why the popup can
                // open the same relative name.
                fileFullPath = Server.MapPath(exportTo);

                if (File.Exists(fileFullPath))
                    File.Delete(fileFullPath);


                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                StreamWriter vw;
                strExport = exp.Export_Master_ExcelAvailability(ConfigurationSettings.AppSettings["CompName"], pgTitle, "", "", rptCriteria, (DataSet)Session["DataSet"], true,true);

                // AppendText creates the file if it does not exist. The file was deleted above, so
                // it holds only this export.
                vw = File.AppendText(fileFullPath);
                vw.WriteLine(strExport);
                vw.Close();
                // A missing IsExcel entry makes ToString throw; the catch then logs it and no
                // popup opens.
                bool excel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (excel == true)
                {
                    cmGen.SaveAsExcel(fileFullPath);
                }

                string strScript = "<script language=JavaScript>window.open('" + exportTo + "','AvailabilityReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key "clientScript" keeps the popup script from being registered twice in one
                // response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AvailabilityReport.aspx.cs :btnExportExcel_Click ", ex.ToString());
        }
        finally
        {
            // On this postback, Page_Load creates con but never opens it, so this normally finds
            // it closed.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }
    /// <summary>
    /// Trims the text, strips one pair of outer quotes, and splits at the first "','" into at most
    /// two parts. "'u1','A9'" becomes "u1','A9", which splits to ["u1", "A9"]; because of the limit
    /// of 2, any further "','" stays inside the second part.
    /// </summary>
    private static string[] SplitRecentParameters(string parameters)
    {
        string value = parameters.Trim();
        if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'"))
            value = value.Substring(1, value.Length - 2);
        return value.Split(new[] { "','" }, 2, StringSplitOptions.None);
    }
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {

    }
}
