/*
 * Serves a page that imports distributor data files, either for one distributor picked from a list
 * (query string Id=2) or for every distributor with an ERP code (Id=1). Page_Load first checks the
 * user's right to this page's URL, then on the first visit reads or creates the SETTINGS row
 * BlockImportingProcess and fills the distributor list. btnImport_Click uses that row as a shared
 * lock: it sets it to 1, reads global and per-distributor settings, calls the FileImport methods
 * and resets the lock in a finally block. Error rows returned by each import are merged by
 * CopyToDatatable and shown in the grid. The click handler relies on Page_Load running first in
 * the same request to create the connection and set the access flag.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CLImport;

public class ImportOneDsitributor : System.Web.UI.Page, IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected UserControl_RedirectToLogin ucId;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Button btnImport;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.DataGrid dgIssueGrid;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    string strLoginId;
    string strQuery;
    OdbcConnection conn;
    OdbcCommand odbc;
    /// <summary>
    /// Collects the error rows returned by every import in one click; CopyToDatatable fills it and
    /// the grid at the end of btnImport_Click shows it.
    /// </summary>
    DataTable dtErrorList = new DataTable();
    GenClass dtGen = new GenClass();
    Export exp = new Export();
    OdbcConnection conUrl;
    OdbcCommand cm;
    OdbcCommand cmdUrl;
    /// <summary>
    /// Holds the BlockImportingProcess value for the current request only: "0" means free, "1"
    /// means an import is running. It starts empty on every request, including postbacks.
    /// </summary>
    private string strIMPORTINGPROCESS = string.Empty;
    /// <summary>
    /// Convert.ToBoolean returns false for a missing key, so login failures go to DynamicLogin.html
    /// unless the setting is present and true.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

    /// <summary>
    /// Typed view of the current request's profile, hiding the base Page member.
    /// </summary>
    protected new DefaultProfile Profile
    {
        get { return ((DefaultProfile)(HttpContext.Current.Profile)); }
    }

    /// <summary>
    /// Typed view of the current application instance, hiding the base Page member.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get { return ((ASP.global_asax)(HttpContext.Current.ApplicationInstance)); }
    }

    protected void ucId_Init(object sender, System.EventArgs e)
    {
        ucId.Redirect();
    }

    /// <summary>
    /// Set by Page_Load when the user lacks the right to this page. btnImport_Click checks it first
    /// because Page_Load returns before it creates conn, and the redirect at 73 does not stop
    /// postback events.
    /// </summary>
    private bool isAccessDenied;
    private void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            // Uses its own connection for the access check, separate from conn, which the import
            // code uses.
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            String url = System.Web.HttpContext.Current.Request.FilePath;
            if (conUrl.State == System.Data.ConnectionState.Closed)
            {
                conUrl.Open();
            }
            // Returns a row only when CONTROLACCESSRIGHTS links this user to the control whose Url
            // matches the page; top 1 picks one control if several share the same Url.
            string strAccessQuery = @"select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strAccessQuery, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // Every slash is removed, so a FilePath such as /app/ImportOneDsitributor.aspx is
            // matched as appImportOneDsitributor.aspx.
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
            // ExecuteScalar returns null when no row matches. The user is sent away only when the
            // page is registered in CONTROLMASTER and has no rights row; an unregistered page is
            // open to every logged-in user.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // Passing false does not end the response, so the rest of the page life cycle
                // still runs.
                Response.Redirect("Menu.aspx", false);
                // CompleteRequest does not stop this method, so the return below ends it for a
                // user who was redirected.
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                // Marks the request so the click handler ignores a postback from a user without
                // rights.
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            exp.WriteToLog("ImportOneDsitributor.aspx.cs :Page Load ", "");
        }
        catch (Exception Ex)
        {
            // Any failure in the access check, such as a missing session login or an unavailable
            // database, sends the user to the login page chosen by IsOktaLogin.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("ImportOneDsitributor.aspx.cs :Page Load ", Convert.ToString(Ex));
        }
        strLoginId = (string)Session["LoginId"];
        Session["ErrorLocation"] = "Error in ImportOneDistributor.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the ddlDistributor dropdownlist";
        try
        {
            // Created on every request, postbacks included, because btnImport_Click runs after
            // Page_Load and opens this same field.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            if (!Page.IsPostBack)
            {
                OdbcCommand cmdImportSetting = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'BlockImportingProcess'", conn);
                conn.Open();
                object ob1Result = cmdImportSetting.ExecuteScalar();

                // When the row exists its value is used. Otherwise the insert below seeds it with
                // "0" so later reads and the update in the click handler find a row.
                if (ob1Result != null && ob1Result != DBNull.Value)
                {
                    strIMPORTINGPROCESS = ob1Result.ToString();
                }
                else
                {
                    strQuery = string.Empty;
                    strQuery = string.Format("insert into SETTINGS(Id,Name,SettingType,Remark) values('{0}','{1}','{2}','{3}')", "BlockImportingProcess", "0", "Importing", "");
                    OdbcCommand odbcInsert = new OdbcCommand(strQuery, conn);
                    odbcInsert.ExecuteNonQuery();

                    strIMPORTINGPROCESS = "0";
                }

                // Returning inside the try still runs the finally block, which closes the
                // connection.
                if (strIMPORTINGPROCESS == "1") //if importing process is running then dont allow to import data 
                {
                    lblMessage.Text = "Importing Running, Can not import files now ";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    lblMessage.Font.Size = 10;
                    return;
                }

                lblDistributor.Text = "Select " + dtGen.getLabelName("DISTRIBUTOR");
                // Only mode 2 needs the dropdown; in every other mode it and its label are hidden.
                if (Request.QueryString["Id"] == "2")
                {
                    string strLoginAreaId = (string)Session["UserAreaID"];
                    // Lists active distributors whose area appears anywhere in an AREAPARENTLIST
                    // parent string that contains one of the user's mapped areas (LIKE with % on
                    // both sides). ID joins the distributor ID and the ERP code into one value,
                    // which the click handler splits after 15 characters.
                    strQuery = @"SELECT DISTRIBUTORID+ERPCODE as ID, DISTRIBUTOR as NAME FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AREAID FROM AREAPARENTLIST ,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') AND ISACTIVE = 1  ORDER BY DISTRIBUTOR ";

                    odbc = new OdbcCommand(strQuery);
                    odbc.Connection = conn;
                    odbc.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                    OdbcDataAdapter sa = new OdbcDataAdapter(odbc);

                    DataSet DS = new DataSet();
                    // A timeout of 0 lets the query run without a time limit.
                    sa.SelectCommand.CommandTimeout = 0;
                    sa.Fill(DS, "DISTRIBUTORMASTER");
                    ddlDistributor.DataSource = DS;
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    Session["ErrorPosition"] = "After binding of the ddlDistributor dropdownlist";
                    // Adds a first item built from the label text with its last two characters cut
                    // off. Insert with a string gives the item a value equal to its text, so the
                    // click handler applies Substring(15) to that text when this item is selected.
                    ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                    ddlDistributor.Visible = true;
                    lblDistributor.Visible = true;
                }
                else
                {
                    ddlDistributor.Visible = false;
                    lblDistributor.Visible = false;
                }
                conn.Close();
            }
        }
        catch (OdbcException exo)
        {
            exp.WriteToLog("ImportOneDistributor.aspx.cs:In Page_Load Function", exo.ToString());
        }
        finally
        {
            // Closes the connection if an OdbcException left it open. Other exceptions are not
            // caught here and pass on after this runs.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Handlers are wired before base.OnInit so that Load and Click are attached for the rest of
    /// the life cycle.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Reads the lock, and when it is free takes it, loads settings, runs the imports for mode 2 or
    /// mode 1, always resets the lock, and then reports the result in lblMessage and the grid.
    /// </summary>
    private void btnImport_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        bool bolbulkimport = false;
        bool bolImportFailed = false;
        string strbulk = "";
        FileAddToDB obFAToDB = new FileAddToDB();
        FileImport obImport = new FileImport();
        string dateformat = "";
        DataTable dtTemp = new DataTable();
        string strLog = string.Empty;
        // Clears any grid output from an earlier request before the import starts.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        OdbcCommand cmdImportSetting = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'BlockImportingProcess'", conn);
        conn.Open();
        object ob1Result = cmdImportSetting.ExecuteScalar();
        // If the row is missing, strIMPORTINGPROCESS stays empty on a postback, so the check below
        // fails and the click is refused with the running message.
        if (ob1Result != null && ob1Result != DBNull.Value)
        {
            strIMPORTINGPROCESS = ob1Result.ToString();
        }
        if (strIMPORTINGPROCESS == "0")//not in use
        {
            try
            {
                strLog = ((string)Session["LoginId"]) + "|" + "Importing From ImportOneDistributor.aspx page";
                // Takes the lock and records in Remark who holds it as loginId|page text. Another
                // click that reads "1" is refused until the finally block resets it.
                OdbcCommand cmdImportsetting1 = new OdbcCommand("UPDATE SETTINGS SET NAME='1', Remark =?  where id='BlockImportingProcess'", conn);
                cmdImportsetting1.Parameters.Add(new OdbcParameter("Remark", OdbcType.VarChar)).Value = strLog;
                cmdImportsetting1.ExecuteNonQuery();

                cmdImportSetting = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'", conn);
                object obResult = cmdImportSetting.ExecuteScalar();
                if (obResult != null && obResult != DBNull.Value)
                {
                    string strCompanyalias = obResult.ToString();
                }

                cmdImportSetting = new OdbcCommand("select name from settings where id='ImportWithBulkInsert'", conn);
                obResult = cmdImportSetting.ExecuteScalar();
                if (obResult != null && obResult != DBNull.Value)
                {
                    strbulk = obResult.ToString();
                    // bool.Parse accepts only True or False, in any case; other text throws, and
                    // the catch below marks the whole import as failed.
                    bolbulkimport = bool.Parse(strbulk);
                }

                cmdImportSetting = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'DateFormat'", conn);
                obResult = cmdImportSetting.ExecuteScalar();
                if (obResult != null && obResult != DBNull.Value)
                {
                    dateformat = obResult.ToString();
                    // The server date format is handed to the importer before any file is read.
                    obImport.strServerdateFormat = dateformat;
                }
                // Closed before the long-running imports, which receive the connection string
                // rather than this connection.
                conn.Close();
                if (Request.QueryString["Id"] == "2")
                {
                    obFAToDB.WriteToLogFile("-------------Import One Distributor Start Time-----------", System.DateTime.Now.ToString());
                }
                else if (Request.QueryString["Id"] == "1")
                {
                    obFAToDB.WriteToLogFile("-------------Import ALL Distributor Start Time-----------", System.DateTime.Now.ToString());
                }
                DateTime todaysDate = new DateTime();
                // Today's date at midnight is passed only to the bulk insert import.
                todaysDate = System.DateTime.Today.Date;

                bool IsdifferntailImport = false;

                if (Request.QueryString["Id"] == "2")
                {
                    // The dropdown value is the 15-character distributor ID followed by the ERP
                    // code. For example, D00000000000012ERP7 splits into D00000000000012 and ERP7.
                    // A value of exactly 15 characters gives an empty code, and nothing is
                    // imported.
                    if (ddlDistributor.SelectedValue.ToString().Substring(15) != "")
                    {
                        string strDistributorid = ddlDistributor.SelectedValue.ToString();
                        conn.Open();
                        OdbcCommand cmdImportSetting1 = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DistributorID = ?", conn);
                        cmdImportSetting1.Parameters.Add(new OdbcParameter("DistributorID", OdbcType.VarChar)).Value = strDistributorid.Substring(0, 15);
                        object objresult = cmdImportSetting1.ExecuteScalar();
                        if (objresult != null && objresult != DBNull.Value)
                        {
                            obImport.strDistDateFormat = (string)objresult;
                        }
                        cmdImportSetting1 = new OdbcCommand("SELECT IsDifferentialImport FROM DistributorFileTypeSettings WHERE DistributorID = ?", conn);
                        cmdImportSetting1.Parameters.Add(new OdbcParameter("DistributorID", OdbcType.VarChar)).Value = strDistributorid.Substring(0, 15);
                        objresult = cmdImportSetting1.ExecuteScalar();
                        if (objresult != null && objresult != DBNull.Value)
                        {
                            IsdifferntailImport = bool.Parse(objresult.ToString());
                        }
                        conn.Close();
                        // A distributor is imported only when its settings row supplied a date
                        // format; otherwise only a log line is written.
                        if (obImport.strDistDateFormat != "")
                        {
                            obFAToDB.WriteToLogFile("Import Start Time (NEW) For " + ddlDistributor.SelectedItem.ToString(), System.DateTime.Now.ToString());
                            // The bulk insert import runs only when both the global
                            // ImportWithBulkInsert and the distributor's IsDifferentialImport are
                            // true. Bulk on with differential off, and bulk off, both use the old
                            // import, though only the first writes the WITHOUT BULKINSERT log
                            // line.
                            if (bolbulkimport==true)
                            {
                                if(IsdifferntailImport==true)
                                {
                                    obFAToDB.WriteToLogFile("WITH BULKINSERT ", "                ");
                                    dtTemp = obImport.ImportADFile_NewBulkInsert(ConfigurationSettings.AppSettings["connectionstring"], strDistributorid.Substring(0, 15), strDistributorid.Substring(15), todaysDate);
                                }
                                else
                                {
                                    obFAToDB.WriteToLogFile("WITHOUT BULKINSERT ", "                ");
                                    dtTemp = obImport.ImportADFile_New_OldImport(ConfigurationSettings.AppSettings["connectionstring"], strDistributorid.Substring(0, 15), strDistributorid.Substring(15));
                                }
                            }
                            else
                            {
                                dtTemp = obImport.ImportADFile_New_OldImport(ConfigurationSettings.AppSettings["connectionstring"], strDistributorid.Substring(0, 15), strDistributorid.Substring(15));
                            }
                            // Adds this distributor's returned error rows to dtErrorList.
                            CopyToDatatable(dtTemp);
                            obFAToDB.WriteToLogFile("Import End Time (NEW) " + ddlDistributor.SelectedItem.ToString(), System.DateTime.Now.ToString());
                        }
                        else
                        {
                            obFAToDB.WriteToLogFile("DateFormat is not specified for Distributor " + strDistributorid.Substring(15), System.DateTime.Now.ToString());
                        }
                    }
                }
                else if (Request.QueryString["Id"] == "1")
                {
                    obFAToDB.WriteToLogFile("Import Start Time For All Distributor (NEW)", System.DateTime.Now.ToString());
                    conn.Open();
                    // Selects every distributor whose user has an ERP code. The <> '' test also
                    // leaves out NULL codes. DistId is used as the settings key and ERPCODE as the
                    // code passed to the importer.
                    strQuery = "SELECT usermaster.erpcode, DISTRIBUTORMASTER.id as DistId FROM usermaster, DISTRIBUTORMASTER where usermaster.id=DISTRIBUTORMASTER.userid and erpcode <> '' order by usermaster.erpcode";
                    DataSet dsImport = new DataSet();
                    OdbcDataAdapter adpt = new OdbcDataAdapter(strQuery, conn);
                    adpt.Fill(dsImport);
                    conn.Close();

                    foreach (DataRow dr in dsImport.Tables[0].Rows)
                    {
                        // The connection is opened and closed for each distributor, so it stays
                        // closed while that distributor's import runs.
                        conn.Open();
                        obImport.strDistDateFormat = "";
                        IsdifferntailImport = false;
                        OdbcCommand cmdImportSetting1 = new OdbcCommand("SELECT DateFormat FROM DistributorFileTypeSettings WHERE DistributorID =?", conn);
                        cmdImportSetting1.Parameters.Add(new OdbcParameter("DistributorID", OdbcType.VarChar)).Value = dr["DistId"].ToString();
                        object objresult = cmdImportSetting1.ExecuteScalar();
                        // The date format and differential flag are cleared for each
                        // distributor, so one without a settings row is skipped instead of taking
                        // the previous distributor's.
                        if (objresult != null && objresult != DBNull.Value)
                        {
                            obImport.strDistDateFormat = (string)objresult;
                        }

                        cmdImportSetting1 = new OdbcCommand("SELECT IsDifferentialImport FROM DistributorFileTypeSettings WHERE DistributorID =  ?", conn);
                        cmdImportSetting1.Parameters.Add(new OdbcParameter("DistributorID", OdbcType.VarChar)).Value = dr["DistId"].ToString();
                        objresult = cmdImportSetting1.ExecuteScalar();
                        if (objresult != null && objresult != DBNull.Value)
                        {
                            IsdifferntailImport = bool.Parse(objresult.ToString());
                        }
                        conn.Close();
                        if (obImport.strDistDateFormat != "")
                        {
                            obFAToDB.WriteToLogFile("Import Start For " + dr["ERPCODE"].ToString(), System.DateTime.Now.ToString());
                            if (bolbulkimport==true)
                            {
                                if(IsdifferntailImport==true)
                                {
                                    obFAToDB.WriteToLogFile("WITH BULKINSERT ", "                ");
                                    dtTemp = obImport.ImportADFile_NewBulkInsert(ConfigurationSettings.AppSettings["connectionstring"], dr["DistId"].ToString(), dr["ERPCODE"].ToString(), todaysDate);
                                }
                                else
                                {
                                    obFAToDB.WriteToLogFile("WITHOUT BULKINSERT ", "                ");
                                    dtTemp = obImport.ImportADFile_New_OldImport(ConfigurationSettings.AppSettings["connectionstring"], dr["DistId"].ToString(), dr["ERPCODE"].ToString());
                                }
                            }
                            else
                            {
                                dtTemp = obImport.ImportADFile_New_OldImport(ConfigurationSettings.AppSettings["connectionstring"], dr["DistId"].ToString(), dr["ERPCODE"].ToString());
                            }
                            // Error rows from each distributor are added to dtErrorList, so the
                            // grid shows all of them together.
                            CopyToDatatable(dtTemp);
                            obFAToDB.WriteToLogFile("Import End For " + dr["ERPCODE"].ToString(), System.DateTime.Now.ToString());
                        }
                        else
                        {
                            obFAToDB.WriteToLogFile("DateFormat is not specified for Distributor " + dr["ERPCODE"].ToString(), System.DateTime.Now.ToString());
                        }
                    }
                    obFAToDB.WriteToLogFile("Import End Time For All Distributor (NEW) ", System.DateTime.Now.ToString());
                }
            }
            catch (Exception Ex)
            {
                // The completed message below is not written over this one.
                bolImportFailed = true;
                lblMessage.Text = ddlDistributor.SelectedItem != null ? "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + "." : "Error while Importing Data.";
                obFAToDB.WriteToLogFile("btnImport_Click", Ex.Message + Ex.StackTrace);
            }
            finally
            {
                // Reopens the connection if needed so the lock is reset to "0" whether the import
                // finished, failed or stopped partway.
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();
                OdbcCommand cmdImportsetting1 = new OdbcCommand("UPDATE SETTINGS SET NAME='0' where id='BlockImportingProcess'", conn);
                cmdImportsetting1.ExecuteNonQuery();
                conn.Close();

                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }

            // Reporting runs after the lock is released. Error rows in dtErrorList take priority;
            // the completed text is shown only when there were none and no exception occurred.
            if (Request.QueryString["Id"] == "2")
            {
                obFAToDB.WriteToLogFile("-------------Import One Distributor End Time-----------", System.DateTime.Now.ToString());

                if (dtErrorList.Rows.Count > 0)
                {
                    lblMessage.Text = "Error while Importing Data For " + ddlDistributor.SelectedItem.ToString() + ".";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    dgIssueGrid.DataSource = dtErrorList;
                    dgIssueGrid.DataBind();
                }
                else if (!bolImportFailed)
                {
                    lblMessage.Text = "Import Data For " + ddlDistributor.SelectedItem.ToString() + " Completed";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                }
            }
            else if (Request.QueryString["Id"] == "1")
            {
                obFAToDB.WriteToLogFile("-------------Import ALL Distributor End Time-----------", System.DateTime.Now.ToString());
                if (dtErrorList.Rows.Count > 0)
                {
                    // In all-distributors mode the grid can hold rows from several distributors.
                    lblMessage.Text = "Error while Importing Data.";
                    dgIssueGrid.DataSource = dtErrorList;
                    dgIssueGrid.DataBind();
                }
                else if (!bolImportFailed)
                {
                    lblMessage.Text = "Import Data For All Distributors Completed";
                }
                lblMessage.ForeColor = System.Drawing.Color.Green;
            }
        }
        else
        {
            // Reached when the lock is held; the connection opened for the read at 205 is closed
            // here.
            conn.Close();
            lblMessage.Text = "Importing Running, Can not import files now ";
            lblMessage.ForeColor = System.Drawing.Color.Red;
            lblMessage.Font.Size = 10;
        }
    }

    /// <summary>
    /// Merges one import's error table into dtErrorList. While dtErrorList has no rows, the
    /// incoming table replaces it by reference, so an empty first result is replaced again by the
    /// next one. After that, rows are appended by ItemArray, which matches values to columns by
    /// position, so every result must share the first table's column order.
    /// </summary>
    private void CopyToDatatable(DataTable dtData)
    {
        if (dtErrorList.Rows.Count == 0)
        {
            dtErrorList = dtData;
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
