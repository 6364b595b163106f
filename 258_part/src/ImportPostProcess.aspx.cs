/*
 * Runs the post-import steps when a button is clicked, and builds favourite-report tables for a
 * stored procedure. The click handler opens one ODBC connection and reads paths and flags from the
 * settings table. It then calls the import library in sequence: post-table processing, dashboard
 * insert, area and customer-class XML when the criteria-engine flag is set, and chart generation.
 * createPostFavouriteXML fills the dtFav and dtFavUSers fields from the library's XML readers and
 * files, sends them to a stored procedure, and keeps the procedure's result in dtPostFav. The
 * click handler passes dtFav and dtFavUSers as they stand on the page instance.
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
using CLImport;
using System.Reflection;
using System.Collections.Generic;
using System.Data.SqlClient;


public partial class ImportPostProcess : System.Web.UI.Page
{
    Export exp = new Export();

    public string Criteria = "";
    public string UserId = "";

    /// <summary>
    /// Raw text of the MAILREPORTS setting; isMailReport holds its parsed boolean.
    /// </summary>
    public string SendMail;
    private bool isMailReport;

    private string rptPath = "";
    private string logFilePath = "";

    GenClass objGen = new GenClass();

    private string ConString;

    private string AppPath;

    private string xmlFilePath = "";

    string strTORVOLORMailerPath = "";

    /// <summary>
    /// Parsed CRITERIAENGINE setting; when true, the click handler also builds the area and
    /// customer-class XML.
    /// </summary>
    private bool CriteEngine;

    ImportXmlData objImpXml = new ImportXmlData();
    private DataTable dtFav;
    private DataTable dtFavUSers;
    private DataTable dtPostFav;
    CLImport.FileAddToDB objFileAddToDb = new CLImport.FileAddToDB();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Only the SQL client string is stored on load; both methods below overwrite ConString
        // with the ODBC string before they use it.
        ConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
    }

    protected void btnPostLink_Click(object sender, EventArgs e)
    {
        
        TestMailImport objMailImp = new TestMailImport();

        ConString = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection objODBC = new OdbcConnection(ConString);
        
        try
        {
            exp.WriteToLog("--------Import Post Process from UI Start-------", DateTime.Now.ToString());
            lblErrorMessage.Text = "";
            lblMessage.Text = "";

            objODBC.Open();
            //Report Path
            OdbcCommand cmdrptpath = new OdbcCommand("select name from settings where id='REPORTPATH'", objODBC);
            // ExecuteScalar returns null when no settings row matches, so ToString throws and the
            // catch below reports the failure.
            rptPath = cmdrptpath.ExecuteScalar().ToString();

            OdbcCommand cmdlogfilepath = new OdbcCommand("select name from settings where id='IMPORTPATH'", objODBC);
            logFilePath = cmdlogfilepath.ExecuteScalar().ToString();
            // The log folder sits under the import path; for example, "C:\Imports" becomes
            // "C:\Imports\Log".
            logFilePath += "\\Log";

            //Mail Reports
            OdbcCommand cmdmail = new OdbcCommand("select name from settings where id='MAILREPORTS'", objODBC);

            // Only the first row is read; if the query returns no row, Read returns false and the
            // column lookup throws into the catch.
            OdbcDataReader mREader = cmdmail.ExecuteReader();
            mREader.Read();
            SendMail = mREader["NAME"].ToString();
            // bool.Parse accepts only "True" or "False" in any letter case, so a value such as "1"
            // or "yes" throws FormatException and ends the run.
            isMailReport = bool.Parse(SendMail);
            mREader.Close();

            //Criteria Engine
            OdbcCommand cmdcriteengine = new OdbcCommand("select name from settings where id='CRITERIAENGINE'", objODBC);
            CriteEngine = bool.Parse(cmdcriteengine.ExecuteScalar().ToString());

            // CreateDirectory also creates any missing parent folders of the report path.
            if (!Directory.Exists(rptPath))
            {
                Directory.CreateDirectory(rptPath);
            }
          
            objMailImp.processDataUsingPostTable("Excel", "", "", "", "", "");
            exp.WriteToLog("Completed processDataUsingPostTable ", DateTime.Now.ToString());

            // The dashboard object is created here but used only after the optional XML steps.
            CLImport.DashBoard objDash = new CLImport.DashBoard("DashBoardThumbNail");
            // Passes the fields set by createPostFavouriteXML, holding whatever they contain on
            // this page instance.
            objMailImp.InsertDashBoard(dtFav, dtFavUSers);
            exp.WriteToLog("Completed InsertDashBoard ", DateTime.Now.ToString());

            if (CriteEngine == true)
            {
                objMailImp.createAreaXML();
                exp.WriteToLog("Completed createAreaXML ", DateTime.Now.ToString());
                objMailImp.createCustClassXML();
                exp.WriteToLog("Completed createCustClassXML ", DateTime.Now.ToString());
            }
            // Charts are generated whether or not the criteria-engine steps ran.
            objDash.GenerateCharts("", "", "");

            exp.WriteToLog("Completed GenerateCharts ", DateTime.Now.ToString());

            lblMessage.Text = "Import Post Process completed.";

            exp.WriteToLog("--------Import Post Process from UI END-------", DateTime.Now.ToString());


        }
        catch (Exception err)
        {
            // Any exception skips the remaining steps, though steps already finished are not
            // undone; lblMessage stays empty because it was cleared at the start.
            lblErrorMessage.Text = "Error while executing Post Process";
            exp.WriteToLog("ImportPostProcess.aspx.cs :Page_Load()", err.ToString());
        }
        finally
        {
            // The State check also covers the case where Open itself failed and the connection
            // never opened.
            if (objODBC.State == System.Data.ConnectionState.Open)
                objODBC.Close();
        }
      
    }



    /// <summary>
    /// Builds a table named after T, with one column per public instance property and one row per
    /// item, filled by reflection in property order. For example, two items of a type with
    /// properties A and B give columns A and B and two rows. An empty list gives the columns but no
    /// rows.
    /// </summary>
    public DataTable ToDataTable<T>(List<T> items)
    {
        DataTable dataTable = new DataTable(typeof(T).Name);
        //Get all the properties

        PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (PropertyInfo prop in Props)
        {
            // Columns added by name alone are string-typed, so values such as an int 5 are stored
            // as "5".
            dataTable.Columns.Add(prop.Name);
        }
        //Populate the table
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
    /// Reads the mailer path from settings, builds the favourite and favourite-user tables, and
    /// runs dbo.prPostFavouriteReport with them as table parameters. The procedure's result is
    /// written to PostFavouriteReportsExec.xml and returned.
    /// </summary>
    public DataTable createPostFavouriteXML()
    {
        OdbcConnection objODBC = null;
        try
        {
            ConString = ConfigurationSettings.AppSettings["ConnectionString"];
            objODBC = new OdbcConnection(ConString);
            // The command is later bound to the connection that is actually opened.
            OdbcCommand cmdsaplmailerfilepath = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", objODBC);                      
            objODBC = new OdbcConnection(ConString);
            objODBC.Open();
            cmdsaplmailerfilepath.Connection = objODBC;
            strTORVOLORMailerPath = cmdsaplmailerfilepath.ExecuteScalar().ToString();
             // These columns are replaced when ToDataTable assigns a new table built from the
             // FavouriteReport properties.
             dtFav = new DataTable();
            dtFav.Columns.Add("Id", System.Type.GetType("System.String"));
            dtFav.Columns.Add("ControlId", System.Type.GetType("System.String"));
            dtFav.Columns.Add("UserId", System.Type.GetType("System.String"));
            dtFav.Columns.Add("ReportTitle", System.Type.GetType("System.String"));
            dtFav.Columns.Add("Criteria", System.Type.GetType("System.String"));
            dtFav.Columns.Add("Format", System.Type.GetType("System.String"));
            dtFav.Columns.Add("Action", System.Type.GetType("System.String"));
            dtFav.Columns.Add("Frequency", System.Type.GetType("System.String"));
            dtFav.Columns.Add("ExecutedOn", System.Type.GetType("System.String"));
            dtFav.Columns.Add("Executeperuser", System.Type.GetType("System.String"));
            dtFav.Columns.Add("IsCompanyDashboard", System.Type.GetType("System.String"));
            dtFav.Columns.Add("SendMailAs", System.Type.GetType("System.String"));
            dtFav.Columns.Add("DayFrequency", System.Type.GetType("System.String"));
            dtFav.Columns.Add("SendAt", System.Type.GetType("System.String"));
            dtFav.Columns.Add("TimeFrequency", System.Type.GetType("System.String"));
            dtFav.Columns.Add("StartEndTime", System.Type.GetType("System.String"));
            dtFav.Columns.Add("CriteriaControlValue", System.Type.GetType("System.String"));


            List<ImportXmlData.FavouriteReport> fr = new List<ImportXmlData.FavouriteReport>();
            fr = objImpXml.ReadToFavouriteReportXml();
            dtFav = ToDataTable(fr);
            // Loads the data in FavouriteReport.xml into the table just built from the reader's
            // list.
            dtFav.ReadXml(strTORVOLORMailerPath + "//FavouriteReport.xml");

            dtFavUSers = new DataTable();
            dtFavUSers.Columns.Add("FavouriteId", System.Type.GetType("System.String"));
            dtFavUSers.Columns.Add("UserId", System.Type.GetType("System.String"));
            dtFavUSers.Columns.Add("IsDashboard", System.Type.GetType("System.String"));
            dtFavUSers.Columns.Add("GraphType", System.Type.GetType("System.String"));
            dtFavUSers.Columns.Add("IsPreProcessed", System.Type.GetType("System.String"));
            dtFavUSers.Columns.Add("DisplayOrder", System.Type.GetType("System.String"));

            List<ImportXmlData.FavouriteReportUsers> reportUsers = new List<ImportXmlData.FavouriteReportUsers>();
            reportUsers = objImpXml.ReadToFavouriteReportUsersXml();
            dtFavUSers = ToDataTable(reportUsers);
            dtFavUSers.ReadXml(strTORVOLORMailerPath + "//FavouriteReportUsers.xml");


          
           
            // The table name matches the name that Fill uses further down.
            dtPostFav = new DataTable("POSTFAVOURITEREPORTS");
            dtPostFav.Columns.Add("Id", System.Type.GetType("System.String"));
            dtPostFav.Columns.Add("cdate", System.Type.GetType("System.String"));
            dtPostFav.Columns.Add("script", System.Type.GetType("System.String"));
            dtPostFav.Columns.Add("format", System.Type.GetType("System.String"));
            dtPostFav.Columns.Add("Executed", System.Type.GetType("System.String"));
            dtPostFav.Columns.Add("ExecutedOn", System.Type.GetType("System.String"));
            dtPostFav.Columns.Add("Outputfilename", System.Type.GetType("System.String"));
            dtPostFav.Columns.Add("mailto", System.Type.GetType("System.String"));
            dtPostFav.Columns.Add("copyfileto", System.Type.GetType("System.String"));
            dtPostFav.Columns.Add("SendMailAs", System.Type.GetType("System.String"));
            dtPostFav.Columns.Add("ControlId", System.Type.GetType("System.String"));
            // At this point the table has no rows, so PostFavouriteReports.xml is written with no
            // data rows before the procedure runs.
            dtPostFav.WriteXml(strTORVOLORMailerPath + "//PostFavouriteReports.xml");

            SqlConnection myConnection = null;
            SqlCommand myCommand;
            DataSet objDataSet = new DataSet();
            string ConnectionString = "";
            ConnectionString = ConfigurationSettings.AppSettings["SQLConnectionString"].ToString();
            try
            {
                myConnection = new SqlConnection(ConnectionString);
                myCommand = new SqlCommand("dbo.prPostFavouriteReport", myConnection);
                // A timeout of zero makes the command wait without limit; the adapter's command is
                // the same object and gets the same setting below.
                myCommand.CommandTimeout = 0;
                myCommand.CommandText = "dbo.prPostFavouriteReport";
                myCommand.CommandType = CommandType.StoredProcedure;
                objFileAddToDb.WriteToFavLogFile("executeSalesStoredProcedure", "Before Setting Store Procedure Parameter");
                // Structured parameters send each DataTable as a table-valued parameter, so its
                // columns must line up with the procedure's table type.
                myCommand.Parameters.Add(new SqlParameter("@Fav",
                                                   SqlDbType.Structured, 2000, ParameterDirection.Input.ToString()));
                myCommand.Parameters["@Fav"].Value = dtFav;
                myCommand.Parameters.Add(new SqlParameter("@FavUsers",
                                                  SqlDbType.Structured, 2000, ParameterDirection.Input.ToString()));
                myCommand.Parameters["@FavUsers"].Value = dtFavUSers;

                myConnection.Open();
                myCommand.CommandTimeout = 0;

                objFileAddToDb.WriteToFavLogFile("executeSalesStoredProcedure", "After Executing Store Procedure For User ");

                SqlDataAdapter sqlAdapt = new SqlDataAdapter();
                sqlAdapt.SelectCommand = myCommand;
                sqlAdapt.SelectCommand.CommandTimeout = 0;
                // Fill runs the procedure on the already open connection and leaves that
                // connection open, so the finally block closes it.
                sqlAdapt.Fill(objDataSet, "POSTFAVOURITEREPORTS");
                // The first result set replaces the empty dtPostFav defined above.
                dtPostFav = objDataSet.Tables[0];
                dtPostFav.WriteXml(strTORVOLORMailerPath + "//PostFavouriteReportsExec.xml");


            }
            catch (Exception ex)
            {
                // Errors in the procedure step are logged and not rethrown, so dtPostFav stays the
                // empty table and PostFavouriteReportsExec.xml is not written.
                objFileAddToDb.WriteToFavLogFile("Error While Creating Favourite Xml  ", ex.Message + ex.StackTrace);
              
            }
            finally
            {
                if (objODBC.State == System.Data.ConnectionState.Open)
                    objODBC.Close();
                if (myConnection != null && myConnection.State == System.Data.ConnectionState.Open)
                    myConnection.Close();
            }
           
           

        }
       
       
        catch (Exception ex)
        {
            // This catch handles failures before the procedure step, such as a missing settings
            // row or an unreadable XML file.
            if (objODBC != null && objODBC.State == System.Data.ConnectionState.Open)
                objODBC.Close();
            objFileAddToDb.WriteToFavLogFile("createPostFavouriteXML", ex.Message.ToString() + " " + Convert.ToString(ex.InnerException));
        }
        // Returns the procedure's result on success, or the empty table if only the procedure step
        // failed. If the failure came earlier, it returns whatever dtPostFav held before, which is
        // null on a fresh page.
        return dtPostFav;
    }

}
