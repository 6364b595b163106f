/*
 * Runs distributor data imports from a web page while holding a database-wide lock kept in the
 * SETTINGS row 'BlockImportingProcess', where '1' means an import is running and '0' means free.
 * Page_Load creates the ODBC connection on every request; on first load it reads or seeds the lock
 * row and, when the query string Id is '2', fills the distributors visible to the logged-in user.
 * btnImport_Click reuses that connection, rechecks the lock and sets it to '1', reads the import
 * settings, then imports the selected distributor (Id '2') or every distributor with an ERP code
 * (Id '1'). Results gather in dtErrorList through CopyToDatatable, and finally resets the lock to
 * '0' before the outcome is shown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using CLImport;
   

public class ImportOneDsitributor : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Button btnImport;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.DataGrid dgIssueGrid;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    #region Local variable

    /// <summary>
    /// Supplies the display label for the distributor term used in the dropdown caption.
    /// </summary>
    private GenClass dtGen = new GenClass();
    /// <summary>
    /// Used only to log ODBC failures raised during Page_Load.
    /// </summary>
    private Export exp = new Export();
    private string strLoginId;
    private string strQuery;
    /// <summary>
    /// Created anew in every Page_Load, postbacks included; btnImport_Click runs after Load in the
    /// page lifecycle and reuses it, so the click handler depends on Page_Load having run first.
    /// </summary>
    private OdbcConnection conn;
    /// <summary>
    /// Collects the rows returned by each import call within one click; it starts empty on every
    /// request, so results never carry over between clicks.
    /// </summary>
    private DataTable dtErrorList = new DataTable();
    /// <summary>
    /// Holds the lock value read from SETTINGS for this request; it is empty until a read succeeds,
    /// and only the exact value '0' lets an import start.
    /// </summary>
    String strIMPORTINGPROCESS = String.Empty;

    #endregion
    #region Page Load
    private void Page_Load(object sender, System.EventArgs e)
    {
        // The login id feeds the distributor query parameter; a missing session value is null and
        // is sent as DBNull.
        strLoginId = (string)Session["LoginId"];
        // ErrorLocation and ErrorPosition are session breadcrumbs; ErrorPosition is advanced once
        // the dropdown is bound, so a failure can be placed before or after that step.
        Session["ErrorLocation"] = "Error in ImportOneDistributor.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the ddlDistributor dropdownlist";

         try
         {
             conn = new OdbcConnection();
             conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

             // Settings and the distributor list load only on the first request; on postback the
             // dropdown is not rebound, so the user's selection is what the click handler reads.
             if (!this.Page.IsPostBack)
            {
                 OdbcCommand DBCommand = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'BlockImportingProcess'", conn);
                 conn.Open();
                 Object objResult = DBCommand.ExecuteScalar();
                 // ExecuteScalar yields null when no row matches and DBNull when the column is
                 // null; either case seeds the row with '0' so later reads and the UPDATE
                 // statements in btnImport_Click find it.
                 if (objResult != null && objResult != System.DBNull.Value)
                 {
                     strIMPORTINGPROCESS = objResult.ToString();
                 }
                 else
                 {
                     strQuery = string.Empty;
                     strQuery = string.Format("insert into SETTINGS(Id,Name,SettingType,Remark) values('{0}','{1}','{2}','{3}')", "BlockImportingProcess", "0", "Importing", "");
                     OdbcCommand insertSettingData = new OdbcCommand(strQuery, conn);
                     insertSettingData.ExecuteNonQuery();
                     strIMPORTINGPROCESS = "0";
                 }
                 
                 // '1' means another import holds the lock, so the distributor list is not loaded
                 // at all.
                 if (strIMPORTINGPROCESS == "1")
                 {
                     lblMessage.Text = "Importing Running, Can not import files now ";
                     lblMessage.ForeColor = Color.Red;
                     lblMessage.Font.Size = 10;
                 }
                 else
                 {
                     lblDistributor.Text = "Select " + dtGen.getLabelName("DISTRIBUTOR");
                     // Id '2' is single-distributor mode and needs the dropdown; any other value
                     // hides it, leaving nothing selected for the click handler.
                     if (Request.QueryString["Id"] == "2")
                     {
                         string strLvl = (string)Session["UserAreaID"];

                         // Lists active distributors whose AREAID falls under any area mapped to
                         // the user, matching when the mapped area id occurs anywhere inside
                         // AreaParentId. ID joins DISTRIBUTORID and ERPCODE into one value, which
                         // btnImport_Click splits at character 15.
                         strQuery = "SELECT DISTRIBUTORID+ERPCODE as ID, DISTRIBUTOR as NAME FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AREAID FROM AREAPARENTLIST ,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') AND ISACTIVE = 1  ORDER BY DISTRIBUTOR ";
                         OdbcDataAdapter objPAreaAdapter = new OdbcDataAdapter(strQuery, conn);
                         // ODBC binds ? markers by position, so the parameter name plays no part
                         // in matching.
                         objPAreaAdapter.SelectCommand.Parameters.AddWithValue("@UserId", (object)strLoginId ?? DBNull.Value);
                         DataSet objPAreaDataSet = new DataSet();
                         // A timeout of zero lets the query run without a time limit.
                         objPAreaAdapter.SelectCommand.CommandTimeout = 0;
                         objPAreaAdapter.Fill(objPAreaDataSet, "DISTRIBUTORMASTER");
                         ddlDistributor.DataSource = objPAreaDataSet;
                         ddlDistributor.DataTextField = "Name";
                         ddlDistributor.DataValueField = "ID";
                         ddlDistributor.DataBind();
                         Session["ErrorPosition"] = "After binding of the ddlDistributor dropdownlist";
                         // The prompt item reuses the caption minus its last two characters, so a
                         // caption 'Select X :' becomes the item 'Select X'; its value is that
                         // same text.
                         ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                         ddlDistributor.Visible = true;
                         lblDistributor.Visible = true;
                     }
                     else
                     {
                         ddlDistributor.Visible = false;
                         lblDistributor.Visible = false;
                     }
                }
                conn.Close();
            }
         }
         catch (OdbcException ex)
         {
             // Only ODBC failures are caught and logged; any other exception leaves the method,
             // with finally still closing the connection.
             exp.WriteToLog("ImportOneDistributor.aspx.cs:In Page_Load Function", ex.ToString());
         }
         finally
         {
             if (conn.State == ConnectionState.Open)
                 conn.Close();
         }
    }
    #endregion

    #region Web Form Designer generated code
    
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }
	
	/// <summary>
	///		Required method for Designer support - do not modify
	///		the contents of this method with the code editor.
	/// </summary>
    private void InitializeComponent()
    {
        this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Checks the lock, takes it, reads global settings, runs the imports for the chosen mode,
    /// releases the lock in finally and then reports the result.
    /// </summary>
    private void btnImport_Click(object sender, System.EventArgs e)
    {
        #region Variable

        // Set from the ImportWithBulkInsert setting; it only permits bulk insert, since a
        // distributor must also have IsDifferentialImport true to use it.
        bool bolSpeedLogic = false;
        // Set only in the catch, so the success message is not written over the error message.
        bool bolImportFailed = false;
        string strSpeedLogic = "";
        FileAddToDB objFileAddToDB = new FileAddToDB();
        FileImport objFileImport = new FileImport();
        string strDateFormat = "";
        DataTable dtResult = new DataTable();

        #endregion

        // Clears the results of an earlier click so only this run's rows are displayed.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        OdbcCommand DBCommand = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'BlockImportingProcess'", conn);
        conn.Open();
        Object objResult = DBCommand.ExecuteScalar();
        if (objResult != null && objResult != System.DBNull.Value)
        {
            strIMPORTINGPROCESS = objResult.ToString();
        }
        // If the lock row is missing here the field stays empty and the click is refused with the
        // running message, just as when it reads '1'.
        if (strIMPORTINGPROCESS == "0")
        {
            try
            {
                // The remark records who took the lock, as the login id followed by '|' and the
                // page name.
                string strAppend = (string)Session["LoginId"]+"|Importing From ImportOneDistributor.aspx page";
                OdbcCommand insertLoginData = new OdbcCommand("UPDATE SETTINGS SET NAME='1', Remark = ?  where id='BlockImportingProcess'", conn);
                insertLoginData.Parameters.AddWithValue("@Remark", strAppend);
                insertLoginData.ExecuteNonQuery();
                DBCommand = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
                objResult = DBCommand.ExecuteScalar();
                if (objResult != null && objResult != System.DBNull.Value)
                {
                    objResult.ToString();
                }

                DBCommand = new OdbcCommand("select name from settings where id='ImportWithBulkInsert'", conn);
                objResult = DBCommand.ExecuteScalar();
                if (objResult != null && objResult != System.DBNull.Value)
                {
                    strSpeedLogic = objResult.ToString();
                    // bool.Parse accepts only True or False in any letter case; other text throws,
                    // which the catch turns into a failed import while finally still releases the
                    // lock.
                    bolSpeedLogic = bool.Parse (strSpeedLogic);
                }
                DBCommand = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'DateFormat'", conn);
                objResult = DBCommand.ExecuteScalar();

                if (objResult != null && objResult != System.DBNull.Value)
                {
                    strDateFormat = objResult.ToString();
                    // The server date format goes to the importer; when the setting is absent the
                    // property is left untouched.
                    objFileImport.strServerdateFormat = strDateFormat;
                }
                // Closed before the import calls, which receive the connection string rather than
                // this connection.
                conn.Close();

                if (Request.QueryString["Id"] == "2") //For Single Distributor
                    objFileAddToDB.WriteToLogFile("-------------Import One Distributor Start Time-----------", System.DateTime.Now.ToString());
                else if (Request.QueryString["Id"] == "1")
                    objFileAddToDB.WriteToLogFile("-------------Import ALL Distributor Start Time-----------", System.DateTime.Now.ToString());

                // The task date is today at midnight and is passed only to the bulk-insert import.
                DateTime dtTask = new DateTime();
                dtTask = System.DateTime.Today.Date;

                bool bolDiff = false;

                if (Request.QueryString["Id"] == "2")
                {
                    // The selected value is DISTRIBUTORID followed by ERPCODE, and the first 15
                    // characters are the distributor id; for 'D00000000000001E77' the id is
                    // 'D00000000000001' and the ERP code 'E77'. Import runs only when an ERP code
                    // follows.
                    if ((ddlDistributor.SelectedValue.ToString().Substring(15)) != "")
                    {
                        string strtemp = ddlDistributor.SelectedValue.ToString();
                        conn.Open();
                        DBCommand = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DistributorID = ?", conn);
                        DBCommand.Parameters.AddWithValue("@DistributorID", strtemp.Substring(0, 15));
                        objResult = DBCommand.ExecuteScalar();

                        if (objResult != null && objResult != System.DBNull.Value)
                        {
                            objFileImport.strDistDateFormat = (string)objResult;
                        }
                        // IsDifferentialImport must read as True or False for bool.Parse; a
                        // missing row leaves bolDiff false.
                        DBCommand = new OdbcCommand("SELECT IsDifferentialImport FROM DistributorFileTypeSettings WHERE DistributorID = ?", conn);
                        DBCommand.Parameters.AddWithValue("@DistributorID", strtemp.Substring(0, 15));
                        objResult = DBCommand.ExecuteScalar();
                        if (objResult != null && objResult != System.DBNull.Value)
                        {
                            bolDiff = bool.Parse(objResult.ToString());
                        }

                        conn.Close();
                        // A distributor without a DateFormat setting gets no import call; only the
                        // skip is logged.
                        if (objFileImport.strDistDateFormat != "")
                        {
                            objFileAddToDB.WriteToLogFile("Import Start Time (NEW) For " + ddlDistributor.SelectedItem.ToString(), System.DateTime.Now.ToString());

                            // Bulk insert is used only when both the global setting and the
                            // distributor's differential flag are true; every other combination
                            // uses ImportADFile_New_OldImport, and only the bulk path receives the
                            // task date.
                            if (bolSpeedLogic)
                            {
                                if (bolDiff)
                                {
                                    objFileAddToDB.WriteToLogFile("WITH BULKINSERT ", "                ");
                                    dtResult = objFileImport.ImportADFile_NewBulkInsert(ConfigurationSettings.AppSettings["connectionstring"], strtemp.Substring(0, 15), strtemp.Substring(15), dtTask);
                                }
                                else
                                {
                                    objFileAddToDB.WriteToLogFile("WITHOUT BULKINSERT ", "                ");
                                    dtResult = objFileImport.ImportADFile_New_OldImport(ConfigurationSettings.AppSettings["connectionstring"], strtemp.Substring(0, 15), strtemp.Substring(15));
                                }
                            }
                            else
                            {
                                dtResult = objFileImport.ImportADFile_New_OldImport(ConfigurationSettings.AppSettings["connectionstring"], strtemp.Substring(0, 15), strtemp.Substring(15));
                            }
                            // Each returned table is merged into dtErrorList, whose row count
                            // later decides between the issue grid and the success message.
                            CopyToDatatable(dtResult);
                            objFileAddToDB.WriteToLogFile("Import End Time (NEW) " + ddlDistributor.SelectedItem.ToString(), System.DateTime.Now.ToString());
                        }
                        else
                        {
                            objFileAddToDB.WriteToLogFile("DateFormat is not specified for Distributor " + ddlDistributor.SelectedValue.ToString().Substring(15), System.DateTime.Now.ToString());
                        }
                    }
                }
                else if (Request.QueryString["Id"] == "1")
                {
                    objFileAddToDB.WriteToLogFile("Import Start Time For All Distributor (NEW)", System.DateTime.Now.ToString());
                    conn.Open();
                    // Every distributor linked to a user with a non-empty ERP code is imported in
                    // ERP code order; the list is read in full and the connection closed before
                    // the loop starts.
                    strQuery = "SELECT usermaster.erpcode, DISTRIBUTORMASTER.id as DistId FROM usermaster, DISTRIBUTORMASTER where usermaster.id=DISTRIBUTORMASTER.userid and erpcode <> '' order by usermaster.erpcode";

                    DataSet dsdistributor = new DataSet();

                    OdbcDataAdapter objAdapter = new OdbcDataAdapter(strQuery, conn);
                    objAdapter.Fill(dsdistributor);
                    conn.Close();

                    foreach (DataRow dr in dsdistributor.Tables[0].Rows)
                    {
                        // Reopened per distributor and closed again before the import call.
                        conn.Open();
                        // Date format and differential flag are reset per row so a distributor
                        // without settings does not inherit those of the previous one.
                        objFileImport.strDistDateFormat = "";
                        bolDiff = false;
                        DBCommand = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DistributorID = ?", conn);
                        DBCommand.Parameters.AddWithValue("@DistributorID", dr["DistId"].ToString());
                        objResult = DBCommand.ExecuteScalar();

                        if (objResult != null && objResult != System.DBNull.Value)
                        {
                            objFileImport.strDistDateFormat = (string)objResult;
                        }
                        DBCommand = new OdbcCommand("SELECT IsDifferentialImport FROM DistributorFileTypeSettings WHERE DistributorID = ?", conn);
                        DBCommand.Parameters.AddWithValue("@DistributorID", dr["DistId"].ToString());
                        objResult = DBCommand.ExecuteScalar();
                        if (objResult != null && objResult != System.DBNull.Value)
                        {
                            bolDiff = bool.Parse(objResult.ToString());
                        }
                        conn.Close();
                        if (objFileImport.strDistDateFormat != "")
                        {
                            objFileAddToDB.WriteToLogFile("Import Start For " + dr["ERPCODE"].ToString(), System.DateTime.Now.ToString());

                            if (bolSpeedLogic)
                            {
                                if (bolDiff)
                                {
                                    objFileAddToDB.WriteToLogFile("WITH BULKINSERT ", "                ");
                                    dtResult = objFileImport.ImportADFile_NewBulkInsert(ConfigurationSettings.AppSettings["connectionstring"], dr["DistId"].ToString(), dr["ERPCODE"].ToString(), dtTask);
                                }
                                else
                                {
                                    objFileAddToDB.WriteToLogFile("WITHOUT BULKINSERT ", "                ");
                                    dtResult = objFileImport.ImportADFile_New_OldImport(ConfigurationSettings.AppSettings["connectionstring"], dr["DistId"].ToString(), dr["ERPCODE"].ToString());
                                }
                            }
                            else
                            {
                                dtResult = objFileImport.ImportADFile_New_OldImport(ConfigurationSettings.AppSettings["connectionstring"], dr["DistId"].ToString(), dr["ERPCODE"].ToString());
                            }
                            // Results from all distributors accumulate in the one dtErrorList, so
                            // the grid shows their combined rows.
                            CopyToDatatable(dtResult);
                            objFileAddToDB.WriteToLogFile("Import End For " + dr["ERPCODE"].ToString(), System.DateTime.Now.ToString());
                        }
                        else
                        {
                            objFileAddToDB.WriteToLogFile("DateFormat is not specified for Distributor " + dr["ERPCODE"].ToString(), System.DateTime.Now.ToString());
                        }
                    }
                    objFileAddToDB.WriteToLogFile("Import End Time For All Distributor (NEW) ", System.DateTime.Now.ToString());
                }

            }
            catch (Exception ex)
            {
                // In all-distributors mode the dropdown is never bound, so SelectedItem is null
                // and the generic message is used.
                bolImportFailed = true;
                lblMessage.Text = ddlDistributor.SelectedItem != null ? "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + "." : "Error while Importing Data.";
                objFileAddToDB.WriteToLogFile("btnImport_Click", ex.Message + ex.StackTrace);
            }
            finally
            {
                // The lock is reset to '0' whether the imports finished or threw; the connection
                // may be open or closed depending on where a failure happened, so it is opened
                // only if needed.
                if (conn.State != ConnectionState.Open)
                    conn.Open();
                OdbcCommand updateLoginData = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='BlockImportingProcess'", conn);
                updateLoginData.ExecuteNonQuery();
                conn.Close();

                if (conn.State == ConnectionState.Open)
                    conn.Close();
            }

            if (Request.QueryString["Id"] == "2")
            {
                objFileAddToDB.WriteToLogFile("-------------Import One Distributor End Time-----------", System.DateTime.Now.ToString());

                // Rows in dtErrorList override the success text and are shown in the grid; when an
                // exception was caught and no rows came back, the catch message stays.
                if (dtErrorList.Rows.Count > 0)
                {
                    lblMessage.Text = "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + ".";
                    dgIssueGrid.DataSource = dtErrorList;
                    dgIssueGrid.DataBind();
                }
                else if (!bolImportFailed)
                {
                    lblMessage.Text = "Import Data For " + ddlDistributor.SelectedItem.ToString() + " Completed";
                }

            }
            else if (Request.QueryString["Id"] == "1")
            {
                objFileAddToDB.WriteToLogFile("-------------Import ALL Distributor End Time-----------", System.DateTime.Now.ToString());
                if (dtErrorList.Rows.Count > 0)
                {
                    lblMessage.Text = "Error while Importing Data.";
                    dgIssueGrid.DataSource = dtErrorList;
                    dgIssueGrid.DataBind();
                }
                else if (!bolImportFailed)
                {
                    lblMessage.Text = "Import Data For All Distributors Completed";
                }
            }

        }
        else
        {
            lblMessage.Text = "Importing Running, Can not import files now ";
            lblMessage.ForeColor = Color.Red;
            lblMessage.Font.Size = 10;
        }
    }
    /// <summary>
    /// Merges one import result into dtErrorList. While the list is empty the result table itself
    /// is adopted, defining the columns; later results are appended through ItemArray, which relies
    /// on the same column order. Example: a first result of 3 rows is adopted and a second of 2 is
    /// appended, giving 5; a first result of 0 rows is adopted but replaced by the next, as the
    /// count is still 0.
    /// </summary>
    private void CopyToDatatable(DataTable dtData)
    {
        if (dtErrorList.Rows.Count == 0)
        {
            this.dtErrorList = dtData;
        }
        else
        {
           foreach (DataRow dr in dtData.Rows)
            {
                dtErrorList.Rows.Add(dr.ItemArray);
            }
        }
    }
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
    }


}
