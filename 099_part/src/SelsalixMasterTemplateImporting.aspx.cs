/*
 * Lets a user download header-only CSV templates for master tables and import a validated CSV into
 * one chosen master. On first load it binds template lists from SelsalixTemplateMaster: rows with
 * IsUpdate = 0 feed the insert controls and rows with IsUpdate = 1 feed the update controls.
 * Download clears the template folder, writes one CSV per checked template, and then registers a
 * client script that fetches the files. Import reads a validity flag and a DataTable from session,
 * saves them through SaveData, and then clears both.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using CLImport;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Transactions;



public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
{
    private OdbcDataAdapter da = null;
    /// <summary>
    /// ASP.NET builds a new page instance for each request, so these fields last one request only;
    /// values needed across postbacks are kept in Session.
    /// </summary>
    string strSelectedMasterName;
    string strAuditLogNewValue;
    string strMasterId;
    string strDetailsValue;
    string strSlabValues;

    int intDetailsRowCount;
    int intDetailsCount;
    int intSchemeSlabs;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Binding only on the first load keeps the user's selections, which view state restores on
        // postback.
        if (!(Page.IsPostBack))
        {
            chkAllColumn.Attributes["onclick"] = "checkColumns();";
            lblInsertMessage.Text = "";
            lblUpdateSuccessMessage.Text = "";
            errInsertLbl.Text = "";
            //Insert

            strQuery = "select id,templatename as Name from SelsalixTemplateMaster  where Visible= 1 and IsUpdate = 0";
            // The same DataSet feeds a checkbox list, which allows several templates to be
            // downloaded at once, and a radio list, which picks the single master to import into.
            DataSet dsMaster = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            chkTemplates.DataSource = dsMaster;
            chkTemplates.DataTextField = "Name";
            chkTemplates.DataValueField = "id";
            chkTemplates.DataBind();

            rblTemplates.DataSource = dsMaster;
            rblTemplates.DataTextField = "Name";
            rblTemplates.DataValueField = "id";
            rblTemplates.DataBind();


            //Update
            strQuery = "select id,templatename as Name from SelsalixTemplateMaster  where Visible= 1 and IsUpdate = 1";
            DataSet dsAllMaster = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            chkUpdateDownloadTemplate.DataSource = dsAllMaster;
            chkUpdateDownloadTemplate.DataTextField = "Name";
            chkUpdateDownloadTemplate.DataValueField = "id";
            chkUpdateDownloadTemplate.DataBind();

            rblUpdateMaster.DataSource = dsAllMaster;
            rblUpdateMaster.DataTextField = "Name";
            rblUpdateMaster.DataValueField = "id";
            rblUpdateMaster.DataBind();

        }

    }

    

    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {

        string strFilename = string.Empty;
        string strFilepath = string.Empty;
        string strCSVHeaders = string.Empty;
        string strIncorrectID = string.Empty;

        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";
        try
        {
            if (!Directory.Exists(Server.MapPath(DirectoryName)))
            {
                Directory.CreateDirectory(Server.MapPath(DirectoryName));
            }

            // Deleting earlier files leaves the folder holding only the templates made by this
            // click.
            DirectoryInfo di = new DirectoryInfo(Server.MapPath(DirectoryName + "\\"));         // Delete all file in directory

            foreach (FileInfo file in di.GetFiles("*.*"))
            {
                File.Delete(di + file.Name);
            }

            foreach (ListItem li in chkTemplates.Items)
            {
                if (li.Selected)
                {
                    // The stamp uses an abbreviated month name (MMM) and a 12-hour clock (hh), so
                    // the result is user name, "_Import", template text, "InsertTemplate_", the
                    // stamp and ".csv".
                    strFilename = (string)(Session["UserName"]) + "_Import" + li.Text + "InsertTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                    strFilepath = Server.MapPath(DirectoryName + "\\" + strFilename);

                    strCSVHeaders = CreateHeader(li.Value);

                    CreateCSVHeader(strCSVHeaders, strFilepath);
                }
            }

            lblCreateInsertMessage.Text = "Insert template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Master Insert template";
        }
        finally
        {
            // This sits in finally, so the download script is registered even when building a
            // template fails.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "rel", "DownloadFiles();", true);
        }
    }

    

    protected void btnImportInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        Boolean isValidStructure = false;
        DataTable dtCSV = null;
        try
        {
            // When either session entry is missing, isValidStructure stays false, nothing is saved
            // and no message is shown.
            if (Session["isValidFile"] != null)
            {
                isValidStructure = (Boolean)(Session["isValidFile"]);
            }

            if (Session["dtCSVData"] != null)
            {
                dtCSV = (DataTable)(Session["dtCSVData"]);
            }

            if (isValidStructure)
            {
                // The chosen master's display name is stored before SaveData runs.
                strSelectedMasterName = rblTemplates.SelectedItem.ToString();

                Boolean isSaved = SaveData(dtCSV, rblTemplates.SelectedValue);

                if (isSaved)
                {
                    lblInsertMessage.Text = "File Imported Succesfully.";
                    errInsertLbl.Text = "";
                }
                else
                {
                    errInsertLbl.Text = "Error while Importing File.";
                    lblInsertMessage.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
        finally
        {
            // Clearing the session data and disabling the button means the same upload cannot be
            // saved twice; importing needs a fresh validated file.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }   
    

    /// <summary>
    /// Returns every row of SelsalixMasterRelation, or an empty DataTable when the query gives back
    /// no table.
    /// </summary>
    private DataTable CreateRelations()
    {
        DataTable dtCSVTableNames = new DataTable();
        strQuery = "select * from SelsalixMasterRelation";
        DataSet dsRelationMaster = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        if (dsRelationMaster.Tables.Count > 0)
        { dtCSVTableNames = dsRelationMaster.Tables[0]; }
        return dtCSVTableNames;
    }

}
