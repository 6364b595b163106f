/*
 * Builds an availability report page. On first load it fills a grid of licence types from
 * SUBGROUPMASTER. If the query string carries a DisplayRecent value, it reloads a saved run's
 * criteria and parameters and generates the report straight away. Generating gathers the checked
 * licence rows into a quoted, comma-joined list, runs prAvailabilityReport through ODBC, renders
 * the result into Label1 and keeps the DataSet, column count and criteria text in session. Export
 * reads those session values back, writes the rendered HTML to a uniquely named .xls file under
 * the site and opens it in a popup window, while ticking a licence box refreshes a count of
 * matching active customers.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data.Sql;
using System.Data.SqlClient;

namespace CoreLog
{
    public class AvailabilityReport : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        /// <summary>
        /// Filled only on first load, to hold the LICENSE table that grdLicense is bound to.
        /// </summary>
        DataSet oDS = new DataSet();
        protected System.Web.UI.WebControls.LinkButton MyLnkButton;
        protected System.Web.UI.WebControls.TextBox txtAreaName;
        protected System.Web.UI.WebControls.Label lblLicence;
        protected System.Web.UI.WebControls.GridView grdLicense;
        protected System.Web.UI.WebControls.Label lblOutletUniverse;
        protected System.Web.UI.WebControls.Label lblCount;
        protected System.Web.UI.WebControls.Label lblRecentCriteria;
        protected System.Web.UI.WebControls.Button btnGenerate;
        protected System.Web.UI.WebControls.Button btnExportExcel;
        protected System.Web.UI.WebControls.Button btnAddFavourite;
        protected System.Web.UI.WebControls.TextBox txtAreaID;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        Export exp = new Export();
        GenClass cmGen = new GenClass();
        TextBox txtBox;
        
        string strConn;
        string strCmd;
        string strLicense;
        string strLoginId;
        string strAreaId;        
        string rptCriteria;
        string strLicenceName;
        OdbcDataAdapter da;
        OdbcConnection con;


        protected void Page_Load(object sender, EventArgs e)
        {

            try
            {

                // Disabling the button in the browser stops a second click from posting again
                // while the report runs; the appended postback reference still submits the click.
                btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
                btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());

                // The area name is shown read-only; the id the queries use comes from txtAreaID.
                txtAreaName.Attributes.Add("readonly", "readonly");

                strLoginId = (string)Session["UserId"];
                strConn = ConfigurationSettings.AppSettings["ConnectionString"];
                // Page fields do not survive between postbacks, so con is rebuilt on every
                // request; the finally block in btnExportExcel_Click relies on it being set here.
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
                    // A timeout of 0 makes the command wait without limit.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(oDS, "LICENSE");
                    da.Dispose();

                    con.Close();

                    grdLicense.DataSource = oDS.Tables["LICENSE"];
                    grdLicense.DataBind();

                    if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        // The DisplayRecent value is cut after its last underscore, so "x_42"
                        // passes "42" as the recent-record key.
                        using (OdbcDataReader myData = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)))
                        {
                            // If several rows come back, the values from the last row win.
                            while (myData.Read())
                            {
                                lblRecentCriteria.Text = myData["criteria"].ToString();
                                RecentReportParameter = myData["parameter"].ToString();
                                // The stored parameter is quoted login and area ids, an
                                // underscore, then the licence list, as execStmt is built in
                                // btnGenerate_Click; "'u1','A1'_'3','5'" gives str5Lic "'3','5'"
                                // and leaves "'u1','A1'" in RecentReportParameter.
                                str5Lic = RecentReportParameter.Substring(RecentReportParameter.LastIndexOf('_') + 1);
                                RecentReportParameter = RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf('_'));
                            }
                            myData.Close();
                        }
                        // RecentReportParameter is now non-empty, so the direct call runs the
                        // report from the recalled values.
                        btnGenerate_Click(sender, e);
                    }

                    
                }
            }
            catch (Exception Ex)
            {
                // Errors are logged and swallowed, so the page still renders with whatever was
                // bound.
                exp.WriteToLog("AvailabilityReport.aspx.cs :PageLoad ", Ex.ToString());
            }

            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }

       
        /// <summary>
        /// Runs the report either from recalled parameters or from the current selection; only the
        /// second path records a new recent-report entry.
        /// </summary>
        protected void btnGenerate_Click(object sender, System.EventArgs e)
        {
            strLicenceName = "";
            strLicense = "";
            
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            try
            {

                DataSet ds = new DataSet();
                // Each checked row adds its label to strLicenceName and its id, quoted with
                // embedded quotes doubled, to strLicense; ids 3 and 5 give "'3','5',".
                foreach (GridViewRow row in grdLicense.Rows)
                {
                    CheckBox chk = (CheckBox)row.FindControl("chkboxLicense");                  
                    txtBox = (TextBox)row.FindControl("txtLicense");

                    if (chk.Checked)
                    {
                        strLicenceName = strLicenceName + chk.Text + ",";
                        strLicense = strLicense + "'" + txtBox.Text.Replace("'", "''") + "',";
                    }
                   
                }

                
                // Both strings grow together, so both lose their trailing comma under the one
                // test; when nothing is checked, both stay empty.
                if (strLicense != "")
                {
                    strLicenceName = strLicenceName.Substring(0, strLicenceName.Length - 1);
                    strLicense = strLicense.Substring(0, strLicense.Length - 1);
                }

                // With no area picked, a fixed default area id is used.
                if (txtAreaID.Text == "")
                {
                    txtAreaID.Text = "000000000000001";
                }

                rptCriteria = "AREA: " + txtAreaName.Text + " ,Licence Type: " + strLicenceName + " "; 

                // btnExportExcel_Click reads this back as the report criteria header.
                Session["rptCriteria"] = rptCriteria;


                con.Open();

                OdbcDataAdapter da = new OdbcDataAdapter();
                // QUOTED_IDENTIFIER is set in the same batch ahead of the procedure; the three ?
                // markers are ODBC positional placeholders, filled in the order parameters are
                // added, not by the names given.
                OdbcCommand reportCmd = new OdbcCommand("SET QUOTED_IDENTIFIER OFF EXEC prAvailabilityReport ?, ?, ?", con);

                // RecentReportParameter is filled only by the DisplayRecent path in Page_Load on
                // this same request, because fields reset on each postback.
                if (RecentReportParameter != "")
                {
                    
                    // recentValues[0] and [1] are the login and area ids from the stored string;
                    // the licence list comes from str5Lic instead.
                    string[] recentValues = ParseQuotedValues(RecentReportParameter);
                    reportCmd.Parameters.AddWithValue("@LoginId", recentValues[0]);
                    reportCmd.Parameters.AddWithValue("@AreaId", recentValues[1]);
                    reportCmd.Parameters.AddWithValue("@Licence", str5Lic);
                    da = new OdbcDataAdapter(reportCmd);
                }
                else
                {

                lblRecentCriteria.Text = "";

                // This layout must match the split in Page_Load, which cuts at the last
                // underscore; changing it breaks recall of saved reports.
                execStmt = "'" + strLoginId + "','" + txtAreaID.Text.Replace("'", "''") + "'_" + strLicense ;
                execStmtCriteria = rptCriteria;
                Session["ProcedureName"] = "prAvailabilityReport";
                string strSubMenu = Session["SubMenu"].ToString();
                // The record key joins the procedure name with Session["SubMenu"]; if that session
                // value is absent, ToString throws and the catch skips the whole report.
                cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"].ToString() + "_" + strSubMenu, execStmt, execStmtCriteria, ""); 


                reportCmd.Parameters.AddWithValue("@LoginId", strLoginId);
                reportCmd.Parameters.AddWithValue("@AreaId", txtAreaID.Text);
                reportCmd.Parameters.AddWithValue("@Licence", strLicense);
                da = new OdbcDataAdapter(reportCmd);
            
                }
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                
                // The rendered report HTML goes straight into Label1; the same exporter is called
                // again with a title for the Excel file.
                Label1.Text= exp.Export_Master_ExcelAvailability(System.Configuration.ConfigurationSettings.AppSettings["CompName"], "", "", "", "", ds, true, true);
                // The DataSet and its column count stay in session for btnExportExcel_Click.
                Session["DataSet"] = ds;
                Session["ColNo"] = ds.Tables[0].Columns.Count;
                // Export is enabled only after a successful run, because an exception above skips
                // this line.
                btnExportExcel.Enabled = true;

                
                
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("AvailabilityReport.aspx.cs :btnGenerate_Click ", Ex.ToString());
            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }


        }

      

        /// <summary>
        /// Recounts active customers for the checked licence types within the chosen area each time
        /// a box changes; with none checked, the count is 0 and no query runs.
        /// </summary>
        protected void chkboxLicense_CheckedChanged(object sender, System.EventArgs e)
        {
            strConn = ConfigurationSettings.AppSettings["ConnectionString"];
            con = new OdbcConnection(strConn.Trim());
            strLicense = "";

            try
            {
                string strLicenseCount;

                //get selected Licence ids and formulate strLicense string
                foreach (GridViewRow row in grdLicense.Rows)
                {
                    CheckBox chk = (CheckBox)row.FindControl("chkboxLicense");
                    txtBox = (TextBox)row.FindControl("txtLicense");
                    if (chk.Checked)
                    {
                        strLicense = strLicense + "'" + txtBox.Text.Replace("'", "''") + "',";
                    }
                }

                OdbcCommand objCountCmd;

                if (strLicense == "")
                {
                    strLicenseCount = "0";
                }
                else
                {
                    // discard last ',' form strLicense
                    strLicense = strLicense.Substring(0, strLicense.Length - 1);

                    // Customers are kept when their AreaParentId contains txtAreaID as a substring
                    // and they appear in fnGetCustomersOnly for the login.
                    objCountCmd = new OdbcCommand("select count(*) from pcustomer inner join AreaParentList on pcustomer.areaid = AreaParentList.Areaid inner join (select distinct customerid from fnGetCustomersOnly('" + strLoginId +"')) as Customers on Customers.Customerid = PCustomer.CustomerId where licencetypeid in(" + strLicense + ") and isactive='true' and AreaParentId like '%" + txtAreaID.Text.Replace("'", "''") + "%'", con);

                    con.Open();
                    strLicenseCount = Convert.ToString(objCountCmd.ExecuteScalar());
                    objCountCmd.CommandTimeout = 0;
                }

                // If the query throws, this line is skipped and the empty catch leaves lblCount at
                // its previous value.
                lblCount.Text = strLicenseCount;

            }
            catch (Exception)
            {
            }

            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }

            }


        }


        /// <summary>
        /// Does nothing unless a report DataSet has been stored in this session.
        /// </summary>
        protected void btnExportExcel_Click(object sender, System.EventArgs e)
        {
            try
            {
                DataSet ds = (DataSet)Session["DataSet"];

                if (ds != null)
                {
                    int colno = (int)Session["ColNo"];                    
                    rptCriteria = (string)Session["rptCriteria"];
                    string title = "Availability Report";
                    string strExcel = "";
                    string strExelCustomer = string.Empty;
                    string strExcelTemplate = string.Empty;
                    // A new GUID per export gives each file its own name in the site folder.
                    string strFile = "AvailabilityReport_" + Guid.NewGuid().ToString("N") + ".xls";
                    strExcelTemplate = Server.MapPath(strFile);

                    if (System.IO.File.Exists(strExcelTemplate))
                    {
                        System.IO.File.Delete(strExcelTemplate);
                    }

                    //create a string writer
                    System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                    //create an htmltextwriter which uses the stringwriter
                    System.Web.UI.HtmlTextWriter htmlWrite = new System.Web.UI.HtmlTextWriter(stringWrite);

                    // Uses the same renderer as the on-screen report, this time with the title and
                    // the stored criteria.
                    strExcel = exp.Export_Master_ExcelAvailability(System.Configuration.ConfigurationSettings.AppSettings["CompName"], title, "", "", rptCriteria, (DataSet)Session["DataSet"], true, true);


                    // open the excel template file to write
                    System.IO.StreamWriter excelDoc = System.IO.File.AppendText(strExcelTemplate);
                    //write the report content to the excel template file
                    excelDoc.WriteLine(strExcel);

                    excelDoc.Close();

                    // Session["IsExcel"] must hold text that Convert.ToBoolean accepts; otherwise
                    // the catch logs the error and no popup is registered.
                    bool is_excel = Convert.ToBoolean(Session["IsExcel"].ToString());

                    if (is_excel)
                    {
                        cmGen.SaveAsExcel(strExcelTemplate);
                    }


                    //For Opening on Full Page
                    string popupScript2 = "<script language=JavaScript>" +
                    "window.open('" + strFile + "'" + "," + "'AvailabilityReport'" + "," + "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes'" +
                    ");" +
                     "</" + "script>";

                // The fixed key means at most one popup script is emitted per response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript2);
                    }
                }             

            }
            catch (Exception Ex)
            {
                exp.WriteToLog("AvailabilityReport.aspx.cs :btnExportExcel_Click ", Ex.ToString());
            }

            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }

            }

        }



        protected void btnAddFavourite_Click(object sender, EventArgs e)
        {

        } 

        /// <summary>
        /// Splits a comma-separated list of single-quoted values. A doubled quote inside quotes
        /// becomes one quote, commas inside quotes are kept as data, and other characters outside
        /// quotes are dropped; "'a''b','c'" gives ["a'b", "c"], and an empty string gives one empty
        /// entry.
        /// </summary>
        private static string[] ParseQuotedValues(string list)
        {
            System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
            System.Text.StringBuilder current = new System.Text.StringBuilder();
            bool inQuotes = false;
            for (int i = 0; i < list.Length; i++)
            {
                char c = list[i];
                if (inQuotes)
                {
                    if (c == '\'')
                    {
                        // Two quotes in a row inside a value are an escaped quote, so the second
                        // one is consumed here.
                        if (i + 1 < list.Length && list[i + 1] == '\'')
                        {
                            current.Append(c);
                            i++;
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        current.Append(c);
                    }
                }
                else if (c == '\'')
                {
                    inQuotes = true;
                }
                else if (c == ',')
                {
                    values.Add(current.ToString());
                    current.Length = 0;
                }
            }
            // The last value has no comma after it, so it is added once the loop ends.
            values.Add(current.ToString());
            return values.ToArray();
        }
        string execStmt = "";
        String execStmtCriteria = "";
        /// <summary>
        /// Empty unless the recall path in Page_Load sets it on this request; btnGenerate_Click
        /// branches on it.
        /// </summary>
        string RecentReportParameter = "";

        /// <summary>
        /// Holds the licence-list part of a recalled parameter string.
        /// </summary>
        string str5Lic = "";
        
    }
}
