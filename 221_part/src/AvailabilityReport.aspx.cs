/*
 * Builds an availability report from the prAvailabilityReport procedure for one area and a set of
 * licence types, shows a customer count whenever a licence box changes, and exports the cached
 * result to a file. Page_Load fills the licence grid on the first request and, when a
 * DisplayRecent key is given, loads a saved run and replays it through btnGenerate_Click.
 * btnGenerate_Click collects the checked licence ids, runs the procedure, and leaves the DataSet,
 * its column count and the criteria text in Session. btnExportExcel_Click reads those Session
 * values, so it produces a file only after a generate in the same session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using DataAccess_Net;

public partial class AvailabilityReport : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    private TextBox txtBox = null;
    private string strConn;
    private string strCmd;
    private string strLicense;
    private string strLoginId;
    private string strAreaId;
    private string rptCriteria;
    private string strLicenceName;
    private DataSet oDS = new DataSet();
    private OdbcDataAdapter da;
    private OdbcConnection con;
    /// <summary>
    /// execStmt is the parameter text saved with a recent-report record, and RecentReportParameter
    /// and str5Lic hold its two halves when a saved run is replayed. The page object is rebuilt on
    /// every request, so these start empty on each postback and the replay branch in
    /// btnGenerate_Click runs only when Page_Load calls it.
    /// </summary>
    string execStmt = "", execStmtCriteria = "";
    string RecentReportParameter = "";
    string str5Lic = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Disabling the button in the browser blocks a second submit while a long report runs;
            // the postback reference makes the click still reach the server, since a disabled
            // button would not post itself.
            btnGenerate.Attributes.Add("onclick", "this.disabled=true;" +
                this.ClientScript.GetPostBackEventReference(this.btnGenerate, "").ToString());
            btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" +
                this.ClientScript.GetPostBackEventReference(this.btnExportExcel, "").ToString());

            txtAreaName.Attributes.Add("readonly", "readonly");
            strLoginId = (string)Session["UserId"];
            strConn = ConfigurationSettings.AppSettings["ConnectionString"];
            // con is created on every request, postbacks included, so the finally blocks here and
            // in btnExportExcel_Click can test its state without a null check.
            con = new OdbcConnection(strConn.Trim());
            if (!IsPostBack)
            {
                MyLnkButton.Text = cmGen.getLabelName("AREA");
                lblLicence.Text = cmGen.getLabelName("LICENCETYPE");

                con.Open();
                strAreaId = (string)Session["UserAreaID"];
                strCmd = "";
                strCmd = "Select Id,Name FROM SUBGROUPMASTER WHERE GroupId = 'LICENCETYPE' ORDER BY Name";
                da = new OdbcDataAdapter(@strCmd, con);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(oDS, "LICENSE");
                da.Dispose();
                con.Close();

                grdLicense.DataSource = oDS.Tables["LICENSE"];
                grdLicense.DataBind();

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The record key is the text after the last underscore of DisplayRecent; with
                    // no underscore LastIndexOf gives -1 and Substring(0) passes the whole value.
                    OdbcDataReader dr = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // With several matching rows the last one read wins; with none, both fields
                    // stay empty and btnGenerate_Click takes the fresh path.
                    while (dr.Read())
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                        // The stored text has the shape execStmt is built with below, so splitting
                        // at the last underscore turns 'u1','7'_'3','5' into str5Lic = '3','5' and
                        // RecentReportParameter = 'u1','7'. A text with no underscore makes the
                        // second Substring throw, and the catch logs it.
                        str5Lic = RecentReportParameter.Substring(RecentReportParameter.LastIndexOf('_') + 1);
                        RecentReportParameter = RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf('_'));

                    }
                    dr.Close();

                    btnGenerate_Click(sender, e);

                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AvailabilityReport.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open) con.Close();
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        strLicenceName = "";
        strLicense = "";
        string strExportFilePath = "";
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            DataSet ds = new DataSet();
            // Each checked row adds its label to the caption and its id, in single quotes, to
            // strLicense; ids 3 and 5 give '3','5' once the trailing comma is cut. With nothing
            // checked both stay empty and the procedure receives an empty licence list.
            foreach (GridViewRow row in grdLicense.Rows)
            {
                CheckBox chkboxLicense = (CheckBox)row.FindControl("chkboxLicense");
                txtBox = (TextBox)row.FindControl("txtLicense");
                if (chkboxLicense.Checked)
                {
                    strLicenceName = strLicenceName + chkboxLicense.Text + ",";

                    strLicense = strLicense + "'" + txtBox.Text + "',";
                }
            }
            if (strLicense != "")
            {
                strLicenceName = strLicenceName.Substring(0, strLicenceName.Length - 1);
                strLicense = strLicense.Substring(0, strLicense.Length - 1);
            }
            // A blank area id falls back to this fixed id, which is also what gets stored with the
            // recent record.
            if (txtAreaID.Text == "") { txtAreaID.Text = "000000000000001"; }

            rptCriteria = "AREA: " + txtAreaName.Text + " ,Licence Type: " + strLicenceName + " ";
            Session["rptCriteria"] = rptCriteria;
            con.Open();
            OdbcDataAdapter da = new OdbcDataAdapter();
            if (RecentReportParameter != "")
            {
                string[] recentValues = SplitRecentParameter(RecentReportParameter);
                // ODBC binds parameters by position, so the AddWithValue order must match the
                // three question marks; the names are only labels. The replay sends the saved
                // login id rather than the current user's, and str5Lic in the same quoted form
                // that strLicense has.
                da = new OdbcDataAdapter("SET QUOTED_IDENTIFIER OFF EXEC prAvailabilityReport ?,?,?", con);
                da.SelectCommand.Parameters.AddWithValue("@LoginId", recentValues[0]);
                da.SelectCommand.Parameters.AddWithValue("@AreaId", recentValues[1]);
                da.SelectCommand.Parameters.AddWithValue("@LicenseType", str5Lic);

            }
            else
            {
                lblRecentCriteria.Text = "";

                // Login and area go in as a quoted pair, then an underscore, then the licence
                // list, which is the layout Page_Load and SplitRecentParameter take apart on
                // replay.
                execStmt = "'" + strLoginId + "','" + txtAreaID.Text + "'_" + strLicense;
                execStmtCriteria = rptCriteria;
                Session["ProcedureName"] = "prAvailabilityReport";

                string strProjectTitle = Session["SubMenu"].ToString();
                // InsertRecentReport runs before the query, so it happens even when the query
                // below fails; a missing SubMenu value throws first, and then neither runs.
                cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + strProjectTitle, execStmt, execStmtCriteria, "");

                da = new OdbcDataAdapter("SET QUOTED_IDENTIFIER OFF EXEC prAvailabilityReport ?,?,?", con);
                da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                da.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);
                da.SelectCommand.Parameters.AddWithValue("@LicenseType", strLicense);
            }

            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            // The returned string is shown in Label1; btnExportExcel_Click makes the same call
            // with a title and criteria and writes its result to the file.
            strExportFilePath = exp.Export_Master_ExcelAvailability(ConfigurationSettings.AppSettings["CompName"], "", "", "", "", ds, true, true);
            Label1.Text = strExportFilePath;
            Session["DataSet"] = ds;
            // ds.Tables[0] throws if the procedure returned no result set, and then the export
            // button stays as it was.
            Session["ColNo"] = ds.Tables[0].Columns.Count;
            btnExportExcel.Enabled = true;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AvailabilityReport.aspx.cs :btnGenerate_Click ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open) con.Close();
        }
    }

    /// <summary>
    /// Splits a text like 'u1','7' at its first quote-comma-quote: separator is 3, so the first
    /// value is Substring(1, 2) = u1 and the second is Substring(6, 8 - 3 - 4) = 7. The checks keep
    /// both lengths from going negative, so 'a',' ends right after the separator and throws
    /// FormatException; null is treated as empty and also throws.
    /// </summary>
    private static string[] SplitRecentParameter(string parameter)
    {
        string value = (parameter ?? string.Empty).Trim();
        int separator = value.IndexOf("','");
        if (value.Length < 2 || !value.StartsWith("'") || !value.EndsWith("'") || separator < 1 || separator + 3 > value.Length - 1)
            throw new FormatException("Unexpected recent report parameter format.");
        return new[] { value.Substring(1, separator - 1), value.Substring(separator + 3, value.Length - separator - 4) };
    }

    /// <summary>
    /// Counts active customers whose licence type is among the checked ones, whose AreaParentId
    /// contains the area id and who appear in fnGetCustomersOnly for the current login, then shows
    /// the count in lblCount; with nothing checked it shows 0 without querying.
    /// </summary>
    protected void chkboxLicense_CheckedChanged(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn.Trim());

        strLicense = "";
        List<string> licenseIds = new List<string>();
        try
        {
            #region License
            foreach (GridViewRow row in grdLicense.Rows)
            {
                CheckBox chkboxLicense = (CheckBox)row.FindControl("chkboxLicense");
                txtBox = (TextBox)row.FindControl("txtLicense");
                if (chkboxLicense.Checked)
                {
                    strLicense = strLicense + "'" + txtBox.Text + "',";
                    licenseIds.Add(txtBox.Text);
                }
            }

            string rowCount;
            if (strLicense == "")
            { rowCount = "0"; }
            else
            {
                strLicense = strLicense.Substring(0, strLicense.Length - 1);
                // One placeholder per checked id keeps the ids as parameters: two ids give ?,?
                // inside IN(...).
                string licensePlaceholders = string.Join(",", licenseIds.ConvertAll(id => "?").ToArray());
                OdbcCommand cmd = new OdbcCommand("select count(*) from pcustomer inner join AreaParentList on pcustomer.areaid = AreaParentList.Areaid inner join (select distinct customerid from fnGetCustomersOnly(?)) as Customers on Customers.Customerid = PCustomer.CustomerId where licencetypeid in(" + licensePlaceholders + ") and isactive='true' and AreaParentId like ?", con);
                // Values are added in the order the question marks appear: login for
                // fnGetCustomersOnly, then each licence id, then the area pattern.
                cmd.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                foreach (string licenseId in licenseIds)
                    cmd.Parameters.AddWithValue("@LicenseId", licenseId);
                // The surrounding % signs let LIKE match any AreaParentId that contains the id
                // anywhere.
                cmd.Parameters.AddWithValue("@AreaId", "%" + txtAreaID.Text + "%");
                con.Open();

                rowCount = Convert.ToString(cmd.ExecuteScalar());
                cmd.CommandTimeout = 0;

            }
            lblCount.Text = rowCount;
            #endregion
        }
        catch (Exception ex)
        {
        }
        finally
        {
            if (con.State == ConnectionState.Open) con.Close();
        }
    }
    /// <summary>
    /// Writes the cached report to AvailabilityReport_<new GUID>.xls in this folder, one file an
    /// export, and an existing copy is deleted first so AppendText starts empty.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        try
        {
            DataSet oDS = (DataSet)Session["DataSet"];
            if (oDS != null)
            {
                int noColls = (int)Session["ColNo"];
                rptCriteria = (string)Session["rptCriteria"];
                string mailbody = "Availability Report";
                string strDosDatePath;
                string strSaveFilePath = "";
                string strExportFilePath = "";
                string strTodayDate = ""; string strToOrgCat = string.Empty;
                string strPath = string.Empty;
                string strFile = "AvailabilityReport_" + Guid.NewGuid().ToString("N") + ".xls";
                strPath = Server.MapPath(strFile);
                if (File.Exists(strPath))
                    File.Delete(strPath);

                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                // Unlike the call in btnGenerate_Click, this one passes the report title and the
                // saved criteria, and its result is the line written to the file.
                strExportFilePath = exp.Export_Master_ExcelAvailability(ConfigurationSettings.AppSettings["CompName"], mailbody, "", "", rptCriteria, (DataSet)Session["DataSet"], true, true);
                StreamWriter strm;
                strm = File.AppendText(strPath);
                strm.WriteLine(strExportFilePath);
                strm.Close();

                // Session IsExcel decides whether SaveAsExcel also runs on the written file; a
                // missing value throws on ToString and the catch logs it.
                Boolean blIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

                if (blIsExcel == true)
                    cmGen.SaveAsExcel(strPath);


                // The script opens the new file in a named window, and the fixed key means only
                // one such script is added per response.
                string msg = "<script language=JavaScript>window.open('" + strFile + "','AvailabilityReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", msg);
                }

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AvailabilityReport.aspx.cs :btnExportExcel_Click ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open) con.Close();
        }
    }
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
    }
}
