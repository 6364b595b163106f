/*
 * Backs a page whose button runs the import post-processing steps in order. It reads path and
 * switch settings from the settings table, makes sure the report folder exists, then runs the
 * import library's post-table processing, dashboard insert, optional area and customer-class XML
 * builds and chart generation, logging a timestamp after each step. An exception stops the
 * remaining steps, shows a generic message and logs the details. createPostFavouriteXML loads
 * favourite-report and favourite-user data into tables, sends them to a stored procedure as
 * table-valued parameters and writes the result to XML in the mailer folder; ToDataTable turns the
 * typed lists it reads into DataTables.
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
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Data.Odbc;
using CLImport;
using Excel1 = Microsoft.Office.Interop.Excel;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Reflection;
public partial class ImportPostProcess : System.Web.UI.Page
{
    Export exp = new Export();
    string ConString;
    public string Criteria = "", UserId = "";

    public string SendMail;
    private bool isMailReport;
    private string rptPath = "";
    private string logFilePath = "";
    private string AppPath;
    GenClass objGen = new GenClass();
    string xmlFilePath = "";
    string strSAPLMailerPath = "";
    ImportXmlData objImpXml = new ImportXmlData();
    FileAddToDB objFileAddToDB = new FileAddToDB();
    private bool CriteEngine = false;
    /// <summary>
    /// Favourite tables shared between createPostFavouriteXML, which fills them, and
    /// btnPostLink_Click, which hands dtFav and dtFavUSers to InsertDashBoard.
    /// </summary>
    private DataTable dtFav;
    private DataTable dtFavUSers;
    private DataTable dtPostFav;
    protected void Page_Load(object sender, EventArgs e)
    {

        ConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
    }

    protected void btnPostLink_Click(object sender, EventArgs e)
    {
        CLImport.TestMailImport c = new CLImport.TestMailImport();
        ConString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection con = new OdbcConnection(ConString);
        try
        {
            exp.WriteToLog("--------Import Post Process from UI Start-------", DateTime.Now.ToString());
            lblErrorMessage.Text = "";
            lblMessage.Text = "";
            con.Open();
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", con);
            // A missing setting row makes ExecuteScalar return null and ToString throw, which ends
            // the run in the catch below.
            rptPath = cmd.ExecuteScalar().ToString();
            cmd = new OdbcCommand("select name from settings where id='IMPORTPATH'", con);
            logFilePath = cmd.ExecuteScalar().ToString();
            // The log folder is the Log subfolder of the import path.
            logFilePath += @"\Log";
            cmd = new OdbcCommand("select name from settings where id='MAILREPORTS'", con);
            OdbcDataReader dr = cmd.ExecuteReader();
            // With no MAILREPORTS row, the column read below throws and the catch handles it.
            dr.Read();
            SendMail = dr["NAME"].ToString();
            // bool.Parse accepts only True or False text in any case, so any other setting value
            // stops the run here.
            isMailReport = bool.Parse(SendMail);
            dr.Close();
            OdbcCommand cmdCriEngine = new OdbcCommand("select name from settings where id='CRITERIAENGINE'", con);
            CriteEngine = bool.Parse(cmdCriEngine.ExecuteScalar().ToString());
            // Makes sure the REPORTPATH folder exists before the processing steps run.
            if (!Directory.Exists(rptPath))
            {
                Directory.CreateDirectory(rptPath);
            }
            
            // The steps run strictly in this order; an exception in one skips all later ones.
            c.processDataUsingPostTable("Excel", "", "", "", "", "");
            exp.WriteToLog("Completed processDataUsingPostTable ", DateTime.Now.ToString());
                        
            CLImport.DashBoard dash = new CLImport.DashBoard("DashBoardThumbNail");

            // Passes the favourite tables as this page instance holds them; only
            // createPostFavouriteXML assigns them.
            c.InsertDashBoard(dtFav, dtFavUSers);
            exp.WriteToLog("Completed InsertDashBoard ", DateTime.Now.ToString());
            // Area and customer-class XML are rebuilt only when the CRITERIAENGINE setting is
            // True.
            if (CriteEngine)
            {
                c.createAreaXML();
                exp.WriteToLog("Completed createAreaXML ", DateTime.Now.ToString());
                c.createCustClassXML();
                exp.WriteToLog("Completed createCustClassXML ", DateTime.Now.ToString());
            }
            dash.GenerateCharts("", "", "");
            exp.WriteToLog("Completed GenerateCharts ", DateTime.Now.ToString());
            lblMessage.Text = "Import Post Process completed.";
            exp.WriteToLog("--------Import Post Process from UI END-------", DateTime.Now.ToString());
        }
        catch (Exception ex)
        {
            lblErrorMessage.Text = "Error while executing Post Process";
            exp.WriteToLog("ImportPostProcess.aspx.cs :Page_Load()", ex.ToString());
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
    /// Builds a table named after T, with one column per public instance property and one row per
    /// item, copying property values by reflection. An empty list gives the columns and no rows.
    /// Columns are added without a type, so they take the DataTable default string type.
    /// </summary>
    public DataTable ToDataTable<T>(List<T> items)
    {
        DataTable dataTable = new DataTable(typeof(T).Name);
        //Get all the properties
        PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (PropertyInfo prop in Props)
        {
            //Setting column names as Property names
            dataTable.Columns.Add(prop.Name);
        }
        foreach (T item in items)
        {
            var values = new object[Props.Length];
            for (int i = 0; i < Props.Length; i++)
            {
                //inserting property values to datatable rows
                values[i] = Props[i].GetValue(item, null);
            }
            dataTable.Rows.Add(values);
        }
        return dataTable;
    }

    /// <summary>
    /// Loads favourite reports and their users into dtFav and dtFavUSers, sends both to
    /// dbo.prPostFavouriteReport, and saves the returned rows to PostFavouriteReportsExec.xml in
    /// the folder named by the SAPLMAILERPATH setting. Errors go to the favourite log file instead
    /// of being thrown. The method returns whatever dtPostFav holds, which after a failed procedure
    /// call is the empty column-only table built below.
    /// </summary>
    public DataTable createPostFavouriteXML()
    {
        OdbcConnection con = null;
        try
        {
            ConString = ConfigurationSettings.AppSettings["ConnectionString"];
            con = new OdbcConnection(ConString);
            // The command is first bound to the first connection object, then rebound to the
            // reassigned con that gets opened.
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", con);
            con = new OdbcConnection(ConString);
            cmd.Connection = con;
            con.Open();
            strSAPLMailerPath = cmd.ExecuteScalar().ToString();
            dtFav = new DataTable();
            dtFav.Columns.Add("Id");
            dtFav.Columns.Add("ControlId");
            dtFav.Columns.Add("UserId");
            dtFav.Columns.Add("ReportTitle");
            dtFav.Columns.Add("Criteria");
            dtFav.Columns.Add("Format");
            dtFav.Columns.Add("Action");
            dtFav.Columns.Add("Frequency");
            dtFav.Columns.Add("ExecutedOn");
            dtFav.Columns.Add("Executeperuser");
            dtFav.Columns.Add("IsCompanyDashboard");
            dtFav.Columns.Add("SendMailAs");
            dtFav.Columns.Add("DayFrequency");
            dtFav.Columns.Add("SendAt");
            dtFav.Columns.Add("TimeFrequency");
            dtFav.Columns.Add("StartEndTime");
            dtFav.Columns.Add("CriteriaControlValue");
            List<ImportXmlData.FavouriteReport> lstFav = new List<ImportXmlData.FavouriteReport>();
            lstFav = objImpXml.ReadToFavouriteReportXml();
            // The table built from the list replaces the one with the column list above.
            dtFav = ToDataTable<ImportXmlData.FavouriteReport>(lstFav);

            // FavouriteReport.xml from the mailer folder is then read into that same table.
            dtFav.ReadXml(strSAPLMailerPath + "//FavouriteReport.xml");

            dtFavUSers = new DataTable();
            dtFavUSers.Columns.Add("FavouriteId");
            dtFavUSers.Columns.Add("UserId");
            dtFavUSers.Columns.Add("IsDashboard");
            dtFavUSers.Columns.Add("GraphType");
            dtFavUSers.Columns.Add("IsPreProcessed");
            dtFavUSers.Columns.Add("DisplayOrder");

            List<ImportXmlData.FavouriteReportUsers> lstFavUser = new List<ImportXmlData.FavouriteReportUsers>();
            lstFavUser = objImpXml.ReadToFavouriteReportUsersXml();
            dtFavUSers = ToDataTable<ImportXmlData.FavouriteReportUsers>(lstFavUser);
            dtFavUSers.ReadXml(strSAPLMailerPath + "//FavouriteReportUsers.xml");
            dtPostFav = new DataTable("POSTFAVOURITEREPORTS");
            dtPostFav.Columns.Add("Id");
            dtPostFav.Columns.Add("cdate");
            dtPostFav.Columns.Add("script");
            dtPostFav.Columns.Add("format");
            dtPostFav.Columns.Add("Executed");
            dtPostFav.Columns.Add("ExecutedOn");
            dtPostFav.Columns.Add("Outputfilename");
            dtPostFav.Columns.Add("mailto");
            dtPostFav.Columns.Add("copyfileto");
            dtPostFav.Columns.Add("SendMailAs");
            dtPostFav.Columns.Add("ControlId");

            // Writes the still-empty table to PostFavouriteReports.xml before the procedure runs,
            // so that file holds no rows.
            dtPostFav.WriteXml(strSAPLMailerPath + "//PostFavouriteReports.xml");
            SqlConnection cn = null;
            SqlCommand cmdPost;
            DataSet ds = new DataSet();
            string sPage = "";
            sPage = ConfigurationSettings.AppSettings["SQLConnectionString"].ToString();

            try
            {
                cn = new SqlConnection(sPage);
                cmdPost = new SqlCommand("dbo.prPostFavouriteReport", cn);
                cmdPost.CommandTimeout = 0;
                cmdPost.CommandText = "dbo.prPostFavouriteReport";
                cmdPost.CommandType = CommandType.StoredProcedure;

                objFileAddToDB.WriteToFavLogFile("executeSalesStoredProcedure", "Before Setting Store Procedure Parameter");

                // Structured parameters send each DataTable as a table-valued parameter, so dtFav
                // and dtFavUSers must match the columns of the procedure's table types.
                cmdPost.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Fav", System.Data.SqlDbType.Structured, 2000, ParameterDirection.Input.ToString()));
                cmdPost.Parameters["@Fav"].Value = dtFav;
                cmdPost.Parameters.Add(new System.Data.SqlClient.SqlParameter("@FavUsers", System.Data.SqlDbType.Structured, 2000, ParameterDirection.Input.ToString()));
                cmdPost.Parameters["@FavUsers"].Value = dtFavUSers;
                cn.Open();
                cmdPost.CommandTimeout = 0;
                objFileAddToDB.WriteToFavLogFile("executeSalesStoredProcedure", "After Executing Store Procedure For User ");

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmdPost;
                da.SelectCommand.CommandTimeout = 0;
                // Fill runs the procedure on the open connection; its first result set becomes
                // dtPostFav.
                da.Fill(ds, "POSTFAVOURITEREPORTS");

                dtPostFav = ds.Tables[0];
                // This file is written only on success, so a failed call leaves any earlier
                // PostFavouriteReportsExec.xml untouched.
                dtPostFav.WriteXml(strSAPLMailerPath + "//PostFavouriteReportsExec.xml");
            }
            catch (Exception ex)
            {
                objFileAddToDB.WriteToFavLogFile("Error While Creating Favourite Xml  ", ex.Message +
                ex.StackTrace);
            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
                if (cn != null && cn.State == System.Data.ConnectionState.Open)
                {
                    cn.Close();
                }
            }
        }
        catch (Exception ex)
        {
            if (con != null && con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            objFileAddToDB.WriteToFavLogFile("createPostFavouriteXML", ex.Message.ToString() + " " + (ex.InnerException != null ? ex.InnerException.ToString() : ""));
        }
        return dtPostFav;
    }
}
