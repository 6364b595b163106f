/*
 * Imports distributor data, either for one distributor picked from a dropdown (query string Id
 * "2") or for every distributor with an ERP code (Id "1"). On first load in single mode, it fills
 * the dropdown with the active distributors in the areas mapped to the logged-in user. On the
 * import click, it reads global settings, then reads each distributor's date format and
 * differential flag and calls the FileImport method those flags select. The tables each import
 * returns are merged into dtErrorList, which decides the final message and fills the issue grid.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using CLImport;


public partial class ImportOneDsitributor : System.Web.UI.Page
{
    GenClass dtGen = new GenClass();
    Export exp = new Export();
    String strLoginId;
    String strQuery;
    /// <summary>
    /// Collects the rows returned by the import calls during one click; ASP.NET builds a new page
    /// instance per request, so this starts empty on every postback.
    /// </summary>
    System.Data.DataTable dtErrorList = new System.Data.DataTable();

    /// <summary>
    /// Created in Page_Load on every request, postbacks included, so it already exists when
    /// btnImport_Click runs later in the page lifecycle.
    /// </summary>
    OdbcConnection conn;

    private void Page_Load(object sender, System.EventArgs e)
    {
        strLoginId = (String)Session["LoginId"];
        // The session keys record the current step before the dropdown work; ErrorPosition moves
        // forward once binding succeeds.
        Session["ErrorLocation"] = "Error in ImportOneDistributor.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the ddlDistributor dropdownlist";
        try
        {
            conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            if (this.Page.IsPostBack == false)
            {
                lblDistributor.Text = "Select " + dtGen.getLabelName("DISTRIBUTOR");

                // Only single-distributor mode needs the dropdown; any other Id value hides it and
                // the label.
                if (Request.QueryString["Id"] == "2")//For Import
                {
                    conn.Open();

                    String strUserAreaID = (string)Session["UserAreaID"];
                    // Each ID value joins the distributor id and its ERP code into one string,
                    // which btnImport_Click splits back at character 15. An area qualifies when
                    // its AreaParentId contains any of the user's mapped area ids as a substring.
                    strQuery = "SELECT DISTRIBUTORID+ERPCODE as ID, DISTRIBUTOR as NAME FROM PDISTRIBUTOR WHERE AREAID IN " +
                                "(SELECT AREAID FROM AREAPARENTLIST ,(select userareaid from UserAreaMapping where UserId =" +
                                "?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') AND ISACTIVE = 1  ORDER BY DISTRIBUTOR ";

                    OdbcDataAdapter odbcData = new OdbcDataAdapter(strQuery, conn);
                    // ODBC binds ? placeholders by position, so the parameter name is not used; a
                    // missing LoginId is sent as an empty string instead of null.
                    odbcData.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                    DataSet dtDistributorData = new DataSet();
                    // Zero removes the command timeout, so a slow area query waits instead of
                    // failing.
                    odbcData.SelectCommand.CommandTimeout = 0;
                    odbcData.Fill(dtDistributorData, "DISTRIBUTORMASTER");
                    conn.Close();
                    ddlDistributor.DataSource = dtDistributorData;
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();

                    Session["ErrorPosition"] = "After binding of the ddlDistributor dropdownlist";

                    // The prompt item at index 0 is the label text with its last two characters
                    // trimmed, so that text must be at least two characters long.
                    ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0,lblDistributor.Text.Length-2));
                    ddlDistributor.Visible = true;
                    lblDistributor.Visible = true;
                }
                else
                {
                    ddlDistributor.Visible = false;
                    lblDistributor.Visible = false;
                }                
            }
        }
        catch (OdbcException Ex)
        {
            // Only ODBC errors are caught and logged here; any other exception leaves Page_Load.
            exp.WriteToLog("ImportOneDistributor.aspx.cs:In Page_Load Function", Ex.ToString());
        }
        finally
        {
            // Needed because an exception between Open and Close would otherwise leave the
            // connection open.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    override protected void OnInit(EventArgs e)
    {
        // Handlers are wired here, before the Load and Click events are raised.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnImport.Click += new EventHandler(this.btnImport_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    private void btnImport_Click(object sender, System.EventArgs e)
    {
        bool boolBulkInsert = false;
        bool boolImportFailed = false;
        String strBulkInsert = "";

        FileAddToDB objclfileadd = new FileAddToDB();

        FileImport objclfile = new FileImport();
        string strServerdateFormat = "";

        DataTable  dtOut = new DataTable();

        // Clears the grid first so results from an earlier click do not stay on screen if this run
        // adds none.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        try
        {
            OdbcCommand cmdTempExecute = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
            conn.Open();
            Object objTemp = cmdTempExecute.ExecuteScalar();
            if (objTemp != null && objTemp != DBNull.Value)
            {
                objTemp.ToString();
            }

            // Boolean.Parse accepts only "true" or "false" (any case, surrounding whitespace
            // allowed); any other stored text throws, and the catch below reports the whole import
            // as failed.
            cmdTempExecute = new OdbcCommand("select name from settings where id='ImportWithBulkInsert'", conn);
            objTemp = cmdTempExecute.ExecuteScalar();
            if (objTemp != null && objTemp != DBNull.Value)
            {
                strBulkInsert = objTemp.ToString();
                boolBulkInsert = Boolean.Parse(strBulkInsert);
            }

            cmdTempExecute = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'DateFormat'", conn);
            objTemp = cmdTempExecute.ExecuteScalar();
            if (objTemp != null && objTemp != DBNull.Value)
            {
                strServerdateFormat = objTemp.ToString();
                objclfile.strServerdateFormat = strServerdateFormat;
            }

            conn.Close();

            // These start markers, together with the end markers written after the finally block,
            // bracket every run in the log file, even a failed one.
            if (Request.QueryString["Id"] == "2")//For Import
            {
                //Log File START
                objclfileadd.WriteToLogFile("-------------Import One Distributor Start Time-----------", System.DateTime.Now.ToString());
                
                
            }
            else if (Request.QueryString["Id"] == "1")//For Import
            {
                //Log File START
                objclfileadd.WriteToLogFile("-------------Import ALL Distributor Start Time-----------", System.DateTime.Now.ToString());                
                
            }

            
            // Today's date, without the time, is passed only to the bulk-insert import.
            DateTime dtCurrDate = new DateTime();
            dtCurrDate = DateTime.Today.Date;

            bool boolIsDifferentialImport = false;

            
            if (Request.QueryString["Id"] == "2")//For Import
            {
                // SelectedValue holds the distributor id in its first 15 characters, followed by
                // the ERP code; the import runs only when a code part is present. For example, a
                // 17-character value yields the 15-character id and a 2-character code.
                if (ddlDistributor.SelectedValue.ToString().Substring(15) != "")
                {
                    String strDistributor;
                    strDistributor = ddlDistributor.SelectedValue.ToString();
                    conn.Open();

                    // Both settings come from the DistributorFileTypeSettings row keyed by the
                    // 15-character id.
                    OdbcCommand cmdDistdateformat = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DistributorID = ?", conn);
                    cmdDistdateformat.Parameters.AddWithValue("@DistributorID", strDistributor.Substring(0, 15));
                    objTemp = cmdDistdateformat.ExecuteScalar();
                    if (objTemp != null && objTemp != DBNull.Value)
                    {
                        objclfile.strDistDateFormat = (string)objTemp;
                    }
                    
                    OdbcCommand cmdDistTemp = new OdbcCommand("SELECT IsDifferentialImport FROM DistributorFileTypeSettings WHERE DistributorID = ?", conn);
                    cmdDistTemp.Parameters.AddWithValue("@DistributorID", strDistributor.Substring(0, 15));
                    objTemp = cmdDistTemp.ExecuteScalar();
                    if (objTemp != null && objTemp != DBNull.Value)
                    {
                        boolIsDifferentialImport = Boolean.Parse(objTemp.ToString());
                    }                    
                    conn.Close();

                    // A distributor without a date format is skipped and only logged.
                    if (objclfile.strDistDateFormat != "")
                    {
                        objclfileadd.WriteToLogFile("Import Start Time (NEW) For " + ddlDistributor.SelectedItem.ToString(), System.DateTime.Now.ToString());
                        // The bulk-insert import runs only when the global ImportWithBulkInsert
                        // setting and the distributor's IsDifferentialImport flag are both true;
                        // every other combination takes the older import. When bulk insert is off,
                        // no WITH/WITHOUT line is logged.
                        if (boolBulkInsert == true)
                        {
                            if (boolIsDifferentialImport == true)
                            {
                                objclfileadd.WriteToLogFile("WITH BULKINSERT ", "                ");//For Alignment
                                dtOut = objclfile.ImportADFile_NewBulkInsert(System.Configuration.ConfigurationSettings.AppSettings["connectionstring"], strDistributor.Substring(0, 15), strDistributor.Substring(15), dtCurrDate);
                            }
                            else
                            {
                                objclfileadd.WriteToLogFile("WITHOUT BULKINSERT ", "                ");//For Alignment
                                dtOut = objclfile.ImportADFile_New_OldImport(System.Configuration.ConfigurationSettings.AppSettings["connectionstring"], strDistributor.Substring(0, 15), strDistributor.Substring(15));
                            }
                        }
                        else
                        {
                            dtOut = objclfile.ImportADFile_New_OldImport(System.Configuration.ConfigurationSettings.AppSettings["connectionstring"], strDistributor.Substring(0, 15), strDistributor.Substring(15));
                        }
                        // The returned rows are gathered into dtErrorList for display after the
                        // run.
                        CopyToDatatable(dtOut);
                        objclfileadd.WriteToLogFile("Import End Time (NEW) " + ddlDistributor.SelectedItem.ToString(), System.DateTime.Now.ToString());
                    }
                    else
                    {
                        objclfileadd.WriteToLogFile("DateFormat is not specified for Distributor " + strDistributor.Substring(15), System.DateTime.Now.ToString());
                    }
                }
            }
            else if (Request.QueryString["Id"] == "1")//For Import
            {
                objclfileadd.WriteToLogFile("Import Start Time For All Distributor (NEW)", System.DateTime.Now.ToString());

                conn.Open();
                // Every user who has a non-empty ERP code and owns a DISTRIBUTORMASTER row is
                // imported, ordered by ERP code; unlike the dropdown, this list is not filtered by
                // area or by active flag.
                strQuery = "SELECT usermaster.erpcode, DISTRIBUTORMASTER.id as DistId FROM usermaster, DISTRIBUTORMASTER " +
                            "where usermaster.id=DISTRIBUTORMASTER.userid and erpcode <> '' order by usermaster.erpcode";
                DataSet dsData = new DataSet();
                OdbcDataAdapter odbcData = new OdbcDataAdapter(strQuery, conn);
                odbcData.Fill(dsData);
                conn.Close();
                // The connection is opened and closed around each distributor's two settings
                // queries, so it is closed while the long import runs.
                foreach (DataRow drRow in dsData.Tables[0].Rows)
                {
                    conn.Open();

                    OdbcCommand cmdDistdateformat = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DistributorID = ?", conn);
                    cmdDistdateformat.Parameters.AddWithValue("@DistributorID", drRow["DistId"].ToString());
                    objTemp = cmdDistdateformat.ExecuteScalar();
                    // Reset for each row so the previous distributor's format cannot make this one
                    // look configured.
                    objclfile.strDistDateFormat = "";
                    if (objTemp != null && objTemp != DBNull.Value)
                    {
                        objclfile.strDistDateFormat = (string)objTemp;
                    }

                    OdbcCommand cmdDistTemp = new OdbcCommand("SELECT IsDifferentialImport FROM DistributorFileTypeSettings WHERE DistributorID = ?", conn);
                    cmdDistTemp.Parameters.AddWithValue("@DistributorID", drRow["DistId"].ToString());
                    objTemp = cmdDistTemp.ExecuteScalar();
                    if (objTemp != null && objTemp != DBNull.Value)
                    {
                        boolIsDifferentialImport = Boolean.Parse(objTemp.ToString());
                    }

                    conn.Close();

                    if (objclfile.strDistDateFormat != "")
                    {
                        objclfileadd.WriteToLogFile("Import Start For " + drRow["ERPCODE"].ToString(), System.DateTime.Now.ToString());
                        if (boolBulkInsert == true)
                        {
                            if (boolIsDifferentialImport == true)
                            {
                                objclfileadd.WriteToLogFile("WITH BULKINSERT ", "                ");//For Alignment
                                dtOut = objclfile.ImportADFile_NewBulkInsert(System.Configuration.ConfigurationSettings.AppSettings["connectionstring"], drRow["DistId"].ToString(), drRow["ERPCODE"].ToString(), dtCurrDate);
                            }
                            else
                            {
                                objclfileadd.WriteToLogFile("WITHOUT BULKINSERT ", "                ");//For Alignment
                                dtOut = objclfile.ImportADFile_New_OldImport(System.Configuration.ConfigurationSettings.AppSettings["connectionstring"], drRow["DistId"].ToString(), drRow["ERPCODE"].ToString());
                            }
                        }
                        else
                        {
                            dtOut = objclfile.ImportADFile_New_OldImport(System.Configuration.ConfigurationSettings.AppSettings["connectionstring"], drRow["DistId"].ToString(), drRow["ERPCODE"].ToString());
                        }
                        // Rows are appended across distributors, so the grid later shows the
                        // issues of all of them together.
                        CopyToDatatable(dtOut);
                        objclfileadd.WriteToLogFile("Import End For " + drRow["ERPCODE"].ToString(), System.DateTime.Now.ToString());
                    }
                    else
                    {
                        objclfileadd.WriteToLogFile("DateFormat is not specified for Distributor " + drRow["ERPCODE"].ToString(), System.DateTime.Now.ToString());
                    }
                }

                objclfileadd.WriteToLogFile("Import End Time For All Distributor (NEW) ", System.DateTime.Now.ToString());
            }



        }
        catch (Exception ex)
        {
            // A failure anywhere, including the settings reads, stops the remaining distributors.
            // SelectedItem can be null when the dropdown was never bound, as in all-distributor
            // mode.
            if (ddlDistributor.SelectedItem != null)
            {
                lblMessage.Text = "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + ".";
            }
            else
            {
                lblMessage.Text = "Error while Importing Data.";
            }
            objclfileadd.WriteToLogFile("btnImport_Click", ex.Message + ex.StackTrace);
            // Stops the completion message below from replacing the error message set here.
            boolImportFailed = true;
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        // Runs after the finally block whether or not the import threw, so the end marker is
        // always written and any rows collected before a failure are still shown.
        if (Request.QueryString["Id"] == "2")//One Distributor
        {
            objclfileadd.WriteToLogFile("-------------Import One Distributor End Time-----------", System.DateTime.Now.ToString());
            // Collected rows take priority: they replace any message and fill the grid. Without
            // rows and without a failure, the success message is shown instead.
            if (dtErrorList.Rows.Count > 0)
            {
                lblMessage.Text = "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + ".";
                dgIssueGrid.DataSource = dtErrorList;
                dgIssueGrid.DataBind();
            }
            else if (!boolImportFailed)
            {
                lblMessage.Text = "Import Data For " + ddlDistributor.SelectedItem.ToString() + " Completed";
            }
        }
        else if (Request.QueryString["Id"] == "1")//For Import
        {
            objclfileadd.WriteToLogFile("-------------Import ALL Distributor End Time-----------", System.DateTime.Now.ToString());
            if (dtErrorList.Rows.Count > 0)
            {
                lblMessage.Text = "Error while Importing Data.";
                dgIssueGrid.DataSource = dtErrorList;
                dgIssueGrid.DataBind();
            }
            else if (!boolImportFailed)
            {
                lblMessage.Text = "Import Data For All Distributors Completed";
            }
        }
    }
    
    /// <summary>
    /// While dtErrorList has no rows, it is replaced by the passed table itself, which then gives
    /// the merged table its columns. Later rows are copied in by ItemArray, so later tables must
    /// have the same column layout. For example, results of 0, 3 and 2 rows give a list of 5 rows
    /// whose columns come from the second table.
    /// </summary>
    private void CopyToDatatable(DataTable dtData)
    {
        if (dtErrorList.Rows.Count == 0)
        {
            dtErrorList = dtData;
        }
        else
        {
            foreach (DataRow oRow in dtData.Rows)
            {
                dtErrorList.Rows.Add(oRow.ItemArray);
            }
        }
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {

    }

}
