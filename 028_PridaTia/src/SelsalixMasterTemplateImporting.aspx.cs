/*
 * Serves a page for CSV templates of master data in two kinds, insert and update, which are told
 * apart by the IsUpdate flag in SelsalixTemplateMaster. Page_Load first checks the logged-in
 * user's rights through CONTROLMASTER and CONTROLACCESSRIGHTS and redirects when access is denied
 * or the check fails. On the first request it then binds the template lists. The insert download
 * writes one header-only CSV per checked template into a working folder and triggers a client-side
 * download. The insert import saves a DataTable that an earlier validation step left in session
 * under the keys isValidFile and dtCSVData, then clears both keys.
 */
using System.Data.SqlClient;
using System.Data;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using CL;
using System.IO;
using System.Text;
using System.Configuration;
using EspritLogging;
using System.Linq;
using PasswordPolicyCL;
using QuavoNixCL;
using Ionic.Zip;

namespace PridaTia
{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
    {
        OdbcDataAdapter da;
        string strAuditLogNewValue = "";
        // CL Variable Declaration
        string strMasterId, strDetailsValue, strSelectedMasterName, strSlabValues;
        int intDetailsRowCount = 0, intDetailsCount = 0, intSchemeSlabs = 0;
        /// <summary>
        /// Typed access to the request's profile, cast from Context.Profile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        #region "Auto generated code"

        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.ScriptManager Scriptmanager1;
        protected global::System.Web.UI.WebControls.Label lblHeading;
        protected global::System.Web.UI.WebControls.Label lblInsert;
        protected global::System.Web.UI.WebControls.CheckBoxList chkTemplates;
        protected global::System.Web.UI.WebControls.Button btnInsertDownload;
        protected global::System.Web.UI.WebControls.Label errCreateInsertLbl;
        protected global::System.Web.UI.WebControls.Label lblCreateInsertMessage;
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::AjaxControlToolkit.AccordionPane AccordionPane3;
        protected global::System.Web.UI.WebControls.Label lblSelectMaster;
        protected global::System.Web.UI.WebControls.RadioButtonList rblTemplates;
        protected global::System.Web.UI.WebControls.FileUpload fupImportCSV;
        protected global::System.Web.UI.WebControls.Button btnValidate;
        protected global::System.Web.UI.WebControls.Button btnImportInsertCSV;
        protected global::System.Web.UI.WebControls.Button btnDownloadIncorrectData;
        protected global::System.Web.UI.WebControls.Label errInsertLbl;
        protected global::System.Web.UI.WebControls.Label lblInsertMessage;
        protected global::System.Web.UI.WebControls.Panel InsertCSV;
        protected global::AjaxControlToolkit.AccordionPane AccordionPane1;
        protected global::System.Web.UI.WebControls.Label lblUpdateDownloadTemplate;
        protected global::System.Web.UI.WebControls.CheckBoxList chkUpdateDownloadTemplate;
        protected global::System.Web.UI.WebControls.Button btnUpdateDownloadTemplate;
        protected global::System.Web.UI.WebControls.Label errCreateUpdateLbl;
        protected global::System.Web.UI.WebControls.Label lblCreateUpdateMessage;
        protected global::System.Web.UI.WebControls.Panel Panel3;
        protected global::AjaxControlToolkit.AccordionPane AccordionPane4;
        protected global::System.Web.UI.WebControls.Label lblUpdateMaster;
        protected global::System.Web.UI.WebControls.RadioButtonList rblUpdateMaster;
        protected global::System.Web.UI.WebControls.CheckBox chkAllColumn;
        protected global::System.Web.UI.WebControls.CheckBoxList chkMasterColumn;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div1;
        protected global::System.Web.UI.WebControls.FileUpload fuUpdateTemplate;
        protected global::System.Web.UI.WebControls.Button btnValidateUpdateFile;
        protected global::System.Web.UI.WebControls.Button btnImportUpdateFile;
        protected global::System.Web.UI.WebControls.Button btnDownloadIncorrectUpdateData;
        protected global::System.Web.UI.WebControls.Label lblUpdateErrorMessage;
        protected global::System.Web.UI.WebControls.Label lblUpdateSuccessMessage;
        protected global::System.Web.UI.WebControls.Panel Panel2;
        protected global::AjaxControlToolkit.AccordionPane AccordionPane2;
        protected global::AjaxControlToolkit.Accordion MyAccordion;
        protected global::System.Web.UI.WebControls.Button btnHidden;
        protected global::System.Web.UI.WebControls.DataGrid dgIssueGrid;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        /// <summary>
        /// Typed access to the running application object, cast from Context.ApplicationInstance.
        /// </summary>
        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        #endregion

        /// <summary>
        /// Built at field creation, then replaced in Page_Load with a new connection from the same
        /// setting, so every handler uses the Page_Load instance.
        /// </summary>
        OdbcConnection conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
        System.Text.StringBuilder query = new System.Text.StringBuilder();
        System.Text.StringBuilder queryParam = new System.Text.StringBuilder();

        protected OdbcConnection conn;
        /// <summary>
        /// Runs during control initialization, before Page_Load performs its own access check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        protected OdbcConnection con;
        bool isUserAreamappingUpdate = false;
        /// <summary>
        /// Builds con and conn from the configured connection string, checks the user's rights on
        /// every request, and fills the template lists only on the first, non-postback request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            String strCnString = "";
            bool bAccessDenied = false;
            strCnString = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
            con = new OdbcConnection(strCnString);
            conn = new OdbcConnection(strCnString);
            // Added for checking the user access rights
            try
            {
                // Opened only for the access queries and closed again once they have run.
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                string strPath = HttpContext.Current.Request.FilePath;
                if ((conUrl.State == System.Data.ConnectionState.Closed))
                {
                    conUrl.Open();
                }
                strQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and " + "UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // CONTROLMASTER.Url is matched against the request path with every slash removed.
                // For example, "/app/SelsalixMasterTemplateImporting.aspx" is looked up as
                // "appSelsalixMasterTemplateImporting.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/", "");
                // Checks whether this page is registered in CONTROLMASTER at all, separately from
                // whether the user has been granted it.
                OdbcCommand cmIsValid = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmIsValid.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/", "");
                // Access is allowed when the user has a matching rights row, or when the page has
                // no CONTROLMASTER entry. Access is denied only for a registered page the user was
                // not granted.
                if ((cm.ExecuteScalar() != null) || (cmIsValid.ExecuteScalar() == null))
                {
                    exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :Page_Load() ", "User have access rights");
                }
                else
                {
                    exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :Page_Load() ", "User do not have access rights");
                    bAccessDenied = true;

                }
                conUrl.Close();
                exp.WriteToLog("UserDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure during the rights check sends the user to a login page:
                // DefaultOkta.aspx when IsOktaLogin is true, otherwise DynamicLogin.html.
                if (IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("UserDetails.aspx.cs :Page Load ", ex.ToString());
            }
            // A denied user is sent to Menu.aspx, and none of the list binding below runs.
            if (bAccessDenied)
            {
                Response.Redirect("Menu.aspx", true);
                return;
            }
            // Binding only on the first request lets ViewState keep the user's selections across
            // postbacks.
            if (!this.Page.IsPostBack)
            {
                // Adds a client-side onclick to chkAllColumn that calls the script function
                // checkColumns().
                chkAllColumn.Attributes.Add("onclick", "checkColumns();");
                lblInsertMessage.Text = "";
                lblUpdateSuccessMessage.Text = "";
                errInsertLbl.Text = "";
                // Insert templates are the visible rows with IsUpdate false. The same DataSet
                // feeds a checkbox list used for downloading and a radio list used for importing,
                // so both show the same id/Name pairs.
                strQuery = "select id,templatename as Name from SelsalixTemplateMaster  where Visible= ? and IsUpdate = ?";
                cm = new OdbcCommand(strQuery, odbcconn);
                cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = true;
                cm.Parameters.Add(new OdbcParameter("IsUpdate", OdbcType.Bit)).Value = false;

                GloballyDa = new OdbcDataAdapter(cm);
                DataSet ds = new DataSet();
                GloballyDa.Fill(ds);
                chkTemplates.DataSource = ds;
                chkTemplates.DataTextField = "Name";
                chkTemplates.DataValueField = "id";
                chkTemplates.DataBind();
                rblTemplates.DataSource = ds;
                rblTemplates.DataTextField = "Name";
                rblTemplates.DataValueField = "id";
                rblTemplates.DataBind();

                // Repeats the query with IsUpdate true to fill the update-side download list and
                // master selector.
                strQuery = "select id,templatename as Name from SelsalixTemplateMaster  where Visible= ? and IsUpdate = ?";
                cm = new OdbcCommand(strQuery, odbcconn);
                cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = true;
                cm.Parameters.Add(new OdbcParameter("IsUpdate", OdbcType.Bit)).Value = true;

                GloballyDa = new OdbcDataAdapter(cm);
                DataSet dsUpdate = new DataSet();
                GloballyDa.Fill(dsUpdate);

                chkUpdateDownloadTemplate.DataSource = dsUpdate;
                chkUpdateDownloadTemplate.DataTextField = "Name";
                chkUpdateDownloadTemplate.DataValueField = "id";
                chkUpdateDownloadTemplate.DataBind();
                rblUpdateMaster.DataSource = dsUpdate;
                rblUpdateMaster.DataTextField = "Name";
                rblUpdateMaster.DataValueField = "id";
                rblUpdateMaster.DataBind();
            }
        }
        #region "Tab1:Insert"





        #region "Button events"

        /// <summary>
        /// This Use to create CSV files based on selected templates 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnInsertDownload_Click(object sender, EventArgs e)
        {
            string strTemplateName = string.Empty;
            string strPath = string.Empty;
            string strHeader = string.Empty;

            lblCreateInsertMessage.Text = "";
            errCreateInsertLbl.Text = "";
            try
            {
                //Create directory if not exist
                if (!(System.IO.Directory.Exists(Server.MapPath(DirectoryName))))
                {
                    System.IO.Directory.CreateDirectory(Server.MapPath(DirectoryName));
                }
                System.IO.DirectoryInfo myDirectoryInfo = new System.IO.DirectoryInfo(Server.MapPath(DirectoryName + "\\"));
                // Deletes every file already in the folder, so after this loop it holds only the
                // templates written by this request.
                foreach (System.IO.FileInfo file in myDirectoryInfo.GetFiles("*.*"))
                {
                    System.IO.File.Delete(myDirectoryInfo + file.Name);
                }
                // Selected master templates
                foreach (ListItem chkItem in chkTemplates.Items)
                {
                    if (chkItem.Selected)
                    {
                        // Builds the file name from the session user name, the template text and a
                        // timestamp. For example, user "u1" and template "Product" give
                        // "u1_ImportProductInsertTemplate_<yyyyMMMddhhmmss>.csv", where MMM is the
                        // abbreviated month name and hh is the 12-hour clock hour.
                        strTemplateName = (string)Session["UserName"] + "_Import" + chkItem.Text + "InsertTemplate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                        strPath = Server.MapPath(DirectoryName + "\\" + strTemplateName);
                        strHeader = CreateHeader(chkItem.Value);
                        CreateCSVHeader(strHeader, strPath);
                    }
                }
                // This success text is set even when no template was checked and no file was
                // written.
                lblCreateInsertMessage.Text = "Insert template downloded succesfully.";
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :btnInsertDownload_Click()", ex.ToString());
                errCreateInsertLbl.Text = "Error while creating Master Insert template";
            }
            finally
            {
                // Registered in finally, so DownloadFiles() runs in the browser whether the CSV
                // creation succeeded or failed.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "rel", "DownloadFiles();", true);
            }
        }
        /// <summary>
        /// Imports the data that validation left in session for the template chosen in
        /// rblTemplates.
        /// </summary>
        protected void btnImportInsertCSV_Click(object sender, EventArgs e)
        {
            errInsertLbl.Text = "";
            lblInsertMessage.Text = "";

            bool bValidate = false;
            DataTable dtData = null;
            try
            {
                // Both session values may be absent. In that case bValidate stays false and the
                // handler only clears its labels and the session keys.
                if (Session["isValidFile"] != null)
                    bValidate = (bool)Session["isValidFile"];
                if (Session["dtCSVData"] != null)
                    dtData = (DataTable)Session["dtCSVData"];
                if (bValidate == true)
                {
                    // With no template selected, SelectedItem is null. The exception is caught
                    // below and shown as the generic import error.
                    strSelectedMasterName = rblTemplates.SelectedItem.ToString();
                    // SaveData receives the session DataTable and the selected template id. Its
                    // boolean result picks the success or error message.
                    Boolean bSave = SaveData(dtData, rblTemplates.SelectedValue);
                    if (bSave == true)
                    {
                        // Appends whatever strErrorMsg holds after SaveData to the success text.
                        lblInsertMessage.Text = "File Imported Succesfully. " + strErrorMsg;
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
                // Clears the validated data and disables the import button whatever the outcome,
                // so each validated file can be imported at most once before it is validated
                // again.
                Session["isValidFile"] = null;
                Session["dtCSVData"] = null;
                btnImportInsertCSV.Enabled = false;
            }

        }



        #endregion







        #region "Functions"

        /// <summary>
        /// Loads every row of SelsalixMasterRelation into a DataTable. It returns an empty table
        /// when the query yields no result set. Fill opens and closes conUrl itself, since
        /// Page_Load leaves that connection closed.
        /// </summary>
        private DataTable CreateRelations()
        {
            DataTable dtRelations = new DataTable();
            strQuery = "select * from SelsalixMasterRelation";
            cm = new OdbcCommand(strQuery, conUrl);
            GloballyDa = new OdbcDataAdapter(cm);
            DataSet ds = new DataSet();
            GloballyDa.Fill(ds);
            if (ds.Tables.Count > 0)
            {
                dtRelations = ds.Tables[0];
            }
            return dtRelations;

        }
        #endregion
        #endregion
    }
}
