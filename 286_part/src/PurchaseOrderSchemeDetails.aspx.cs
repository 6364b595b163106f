/*
 * Adds, updates and deletes a purchase order scheme record through a remote JSON API, and keeps
 * the scheme's supporting documents in a folder on disk. Page_Load reads the "Id" query parameter,
 * fills the distributor and item lists, and in edit mode loads the record through GetJSON. On an
 * edit postback it first copies the posted form into dtMasterInfo, because reloading the record
 * overwrites the controls. btnSave_Click then validates and either posts a new scheme or calls
 * Update, and on success writes script that refreshes the opener's btnGo and closes the window.
 * Document names are kept comma-separated in the SupportingDocument column and stored on disk as
 * "<id>_<name>". Fields are rebuilt on every request, so state between postbacks lives only in the
 * query string, hidden fields, control state and Session.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using System.Net.Mail;
using System.Net;
using System.Text.RegularExpressions;
using System.IO;
using System.Net.Security;
using Newtonsoft.Json;
using System.Text;
using System.Security.Cryptography.X509Certificates;


public partial class PurchaseOrderSchemeDetails : System.Web.UI.Page
{
    /// <summary>
    /// Opened in Page_Load; the shown database work goes through genObj with the connection string
    /// instead of this connection.
    /// </summary>
    OdbcConnection conn;

    private Export exp = new Export();
    /// <summary>
    /// Read from Session["UserId"] on each load and sent as CreatedBy, EditedBy or DeletedBy in the
    /// API requests.
    /// </summary>
    private string UserId = string.Empty;
    private GenClass genObj = new GenClass();
    private AreaTree areaObj = new AreaTree();

    string strConn = string.Empty;
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    string Url = string.Empty;

    /// <summary>
    /// Record id from the "Id" query parameter; it stays 0 when the parameter is absent or empty,
    /// which selects add mode on first load. It is also the prefix of stored file names and the key
    /// in the direct SQL queries.
    /// </summary>
    int Id;

    int TrackerId;

    /// <summary>
    /// In add mode this is the next ID value of PurchaseOrderSchemeMaster; in edit mode Page_Load
    /// sets it to Id. SaveFilesToFolder uses it as the file-name prefix, so new uploads for an
    /// existing record share that record's prefix.
    /// </summary>
    int nextId;
    /// <summary>
    /// Set only when the query string carries a non-empty Id; it selects which source
    /// IsFormValidate checks.
    /// </summary>
    Boolean isEdit;
    Boolean isAddNew;

    /// <summary>
    /// Used only to parse the dates returned by the API, which are read in day-before-month order.
    /// </summary>
    CultureInfo culture = new CultureInfo("es-ES");
    /// <summary>
    /// One-row copy of the posted form, built in Page_Load only on edit postbacks. IsFormValidate
    /// (edit branch), the update branch of btnSave_Click and Update all read Rows[0], so they
    /// depend on that step having run.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Assigned in btnSave_Click from the from-date box.
    /// </summary>
    string strValidatedFromDate;


    /// <summary>
    /// Runs before any button handler, so the handlers see nextId, Id, isEdit and dtMasterInfo as
    /// prepared here.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Any exception is logged and the rest of the load is skipped. The onclick script disables
        // the save button and then calls the postback reference itself, because a button disabled
        // in its own click handler would no longer submit the form.
        try
        {
            //Disable Button after one click            
            btnSave.Attributes.Add("onclick", "this.disabled=true;" +
            ClientScript.GetPostBackEventReference(btnSave, "").ToString());

            // These Session keys are overwritten step by step through the page to record the
            // current method and position.
            Session["ErrorPosition"] = "Before OdbcConnection";
            Session["ErrorLocation"] = "PurchaseOrderSchemeDetails.aspx.cs, Page_Load Event";

            // Null when the session has no user id; the value is passed to the API unchanged.
            UserId = Session["UserId"] as String;

            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            strConn = ConfigurationSettings.AppSettings["ConnectionString"];

            conn.Open();

            // Computed on every request, but it is kept only in add mode. Both edit paths replace
            // it with Id.
            nextId = genObj.GetNextID(strConn, string.Format("PurchaseOrderSchemeMaster", ""), "ID");

            // Captions for the distributor and item labels come from getLabelName rather than
            // fixed text.
            string strDistributor = genObj.getLabelName("DISTRIBUTOR"); 
            string strModel = genObj.getLabelName("ITEM");

            lblDistributor.Text = strDistributor;
            lblProduct.Text = strModel;

            lblErrorMessage.Text = "";

            // A present but empty "Id" (for example "?Id=") leaves Id at 0 and isEdit false, the
            // same as a missing parameter.
            if (!String.IsNullOrEmpty(Request.QueryString["Id"]))
            {
                // A non-numeric value throws here, and the outer catch logs it and skips
                // everything below.
                Id = Convert.ToInt32(Request.QueryString["Id"]);
                isEdit = true;
                lblHeadMode.Text = "Update:  ";
            }

            // First request: fill the lists and, when editing, load the stored values into the
            // controls.
            if (Page.IsPostBack == false)
            {
                // Id 0 covers add mode and also an explicit "Id=0", which sets isEdit but still
                // takes this branch.
                if (Id == 0)
                {
                    FillCombo();
                    btnDelete.Visible = false;
                    isAddNew = true;
                    lblHeadMode.Text = "Add: New ";
                    btnSave.Text = "Save";
                }
                else if (isEdit)
                {
                    // New uploads for an existing scheme are saved under the scheme's own id.
                    nextId = Id;
                    FillCombo();
                    FillEditDetails(Id);
                    btnSave.Text = "Update";
                }

            }
            else
            {
                // In add mode a postback keeps the control values as posted. In edit mode the
                // posted values must be copied before FillEditDetails runs, because it writes the
                // stored record back into the text boxes.
                if (isEdit)
                {
                    nextId = Id;
                    // Selections are read before FillEditDetails. SetDropDownValues changes them
                    // only when nothing is selected, so a posted selection survives.
                    string strProductIds = GetProductDropDownValues();
                    string strDistributorIds = GetDistributorDropDownValues();
                    string existingFiles = getfiles();
                    // Column names differ from the API keys ("Benefit" versus "Benefits",
                    // "Distributor" versus "DistributorId"); Update maps them back.
                    dtMasterInfo.Columns.Add("SchemeName");
                    dtMasterInfo.Columns.Add("FromDate");
                    dtMasterInfo.Columns.Add("ToDate");
                    dtMasterInfo.Columns.Add("Distributor");
                    dtMasterInfo.Columns.Add("Item");

                    dtMasterInfo.Columns.Add("SchemeRule");
                    dtMasterInfo.Columns.Add("Benefit");
                    dtMasterInfo.Columns.Add("Remark");
                    dtMasterInfo.Columns.Add("SupportingDocument");

                    // Values must stay in the same order as the columns added above. Item and
                    // distributor ids are stored without leading zeros, and the file list merges
                    // new and stored names through getfiles.
                    dtMasterInfo.Rows.Add(txtSchemeName.Text, cboFromDate.Text, cboToDate.Text, strDistributorIds,
                                          strProductIds, txtSchemeRule.Text, txtSchemeBenefit.Text, txtRemarks.Text, existingFiles);
                    // This also re-creates the dynamic download and delete link buttons. They must
                    // exist again on the postback for their Click handlers to be raised.
                    FillEditDetails(Id);
                }

            }
        }
        catch (Exception ex)
        {
            // Errors are only logged; the page still renders with whatever state was reached.
            exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:Page_Load()", ex.ToString());
        }
    }

    /// <summary>
    /// Saves the scheme: add mode posts the form controls, edit mode goes through Update with the
    /// dtMasterInfo snapshot.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        bool isactive = false;
        string productIds = string.Empty;
        string strDistributorIds = string.Empty;
        // Runs before validation: files the user marked for removal are renamed on disk and
        // dropped from the stored list, whatever the outcome of the save.
        Delete();
        if (IsFormValidate())
        {
            // In edit mode these boxes were refilled by FillEditDetails during Page_Load, so they
            // hold the stored dates; the posted dates are in dtMasterInfo. These conversions sit
            // outside the try below.
            DateTime fromaDate = Convert.ToDateTime(cboFromDate.Text);
            DateTime toDate = Convert.ToDateTime(cboToDate.Text);

            try
            {
                // The insert branch runs only when the "Id" parameter is present with an empty
                // value. A missing parameter gives null here and falls to the update branch.
                if (Request.QueryString["Id"] == "")
                {
                    isactive = true;
                    string idval = Request.QueryString["Id"];
                }
                if (cboFromDate.Text.Length >= 0)
                {
                    strValidatedFromDate = cboFromDate.Text;
                }
                else
                {
                    strValidatedFromDate = System.DateTime.Now.ToString("dd-MMM-yyyy");
                }

                // The audit entry is written before the length and date checks, so it is recorded
                // even when the save is refused below.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                                     Session.SessionID,
                                     Session["UserId"] as String,
                                     Session["valuesBeforeOperation"] as String, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                if (isactive)
                {
                    // Checks run in order, and the first one that fails sets the message and stops
                    // the save. Each text field is limited to 255 characters.
                    if (txtRemarks.Text.Length > 255)
                    {
                        lblErrorMessage.Text = "Scheme Remarks Text is too Long ";
                    }
                    else if (txtSchemeBenefit.Text.Length > 255)
                    {
                        lblErrorMessage.Text = "Scheme Benefit Text is too Long ";
                    }
                    else if (txtSchemeRule.Text.Length > 255)
                    {

                        lblErrorMessage.Text = "Scheme Rule Text is too Long ";
                    }
                    else if (toDate < fromaDate)
                    {
                        lblErrorMessage.Text = "To date should not be less than from date";
                    }
                    else
                    {
                        // Comma-joined selected ids with leading zeros removed, for example
                        // "000000000000042" becomes "42".
                        productIds = GetProductDropDownValues();
                        strDistributorIds = GetDistributorDropDownValues();
                        DataTable dtWhereExists = new DataTable();
                        string strSchemeName = txtSchemeName.Text;
                        string strFromDate = cboFromDate.Text;
                        string strToDate = cboToDate.Text;
                        // Unlike Update, this request sends no "id" and uses CreatedBy.
                        // SupportingDocument is the raw comma list from hdnFiles.
                        Dictionary<string, object> PostObject = new Dictionary<string, object>();
                        PostObject.Add("SchemeName", strSchemeName);
                        PostObject.Add("FromDate", strFromDate);
                        PostObject.Add("ToDate", strToDate);
                        PostObject.Add("DistributorId", strDistributorIds);
                        PostObject.Add("ItemId", productIds);
                        PostObject.Add("SchemeRule", txtSchemeRule.Text);
                        PostObject.Add("Benefits", txtSchemeBenefit.Text);
                        PostObject.Add("Remark", txtRemarks.Text);
                        PostObject.Add("SupportingDocument", hdnFiles.Value);
                        PostObject.Add("CreatedBy", UserId);
                        // The path is appended straight to the configured value, so that value
                        // must end with a slash.
                        string completeUploadApiUrl = ConfigurationSettings.AppSettings["POPortalApiUrl"];
                        var json = JsonConvert.SerializeObject(PostObject);
                        completeUploadApiUrl += "Scheme/POSaveSchemeDetails";
                        // PostJson returns an empty string on any request failure, which the final
                        // else branch below reports.
                        var responseString = PostJson(completeUploadApiUrl, json);
                        completeUploadApiUrl = "";
                        exp.WriteToLog("PurchaseOrderSchemeListing: btnSave_Click(): JSON Response: ", responseString);
                        // The outcome is read only from the response text: the success phrase, any
                        // other non-empty reply (shown as a duplicate name), or an empty reply.
                        if (responseString.Contains("Data Inserted Successfully"))
                        {
                            // Files are written only after the API confirms the insert, under the
                            // nextId prefix computed in Page_Load.
                            SaveFilesToFolder();
                            // Clicks btnGo in the window that opened this page, then closes this
                            // window.
                            Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnGo').click(); }</script>");
                            closeCurrentPage();
                        }
                        else if (responseString != "")
                        {
                            // Every non-empty reply without the success phrase gets this message,
                            // whatever the API actually said.
                            lblErrorMessage.Text = "Scheme Name With " + txtSchemeName.Text + " Already Exist";
                        }
                        else
                        {
                            lblErrorMessage.Text = "Error while inserting Data";
                        }

                    }
                }
                else
                {
                    // Edit mode checks the posted values kept in dtMasterInfo, because the
                    // controls now hold the stored record.
                    if (dtMasterInfo.Rows[0]["Remark"].ToString().Length > 255)
                    {
                        lblErrorMessage.Text = "Scheme Remarks Text is too Long ";
                    }
                    else if (dtMasterInfo.Rows[0]["Benefit"].ToString().Length > 255)
                    {

                        lblErrorMessage.Text = "Scheme Benefit Text is too Long ";
                    }
                    else if (dtMasterInfo.Rows[0]["SchemeRule"].ToString().Length > 255)
                    {
                        lblErrorMessage.Text = "Scheme Rule Text is too Long ";
                    }
                    else if (toDate < fromaDate)
                    {
                        lblErrorMessage.Text = "To date should not be less than from date";
                    }
                    else
                    {
                        // Files are saved here and again by Update on success. SaveFilesToFolder
                        // deletes a same-named file before writing, so the second save replaces
                        // the first.
                        SaveFilesToFolder();
                        exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:Update()", "Update()");
                        Update();
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:btnSave_Click()", ex.ToString());
            }

        }
    }

    /// <summary>
    /// Posts the edited scheme from dtMasterInfo to the same save endpoint as the insert, adding
    /// the record id. Page_Load must have filled dtMasterInfo in its edit postback branch.
    /// </summary>
    protected void Update()
    {
        try
        {
            // New names from hdnFiles come first, followed by the names still stored after
            // Delete() removed the marked ones.
            string existingFiles = getfiles();
            Id = Convert.ToInt32(Request.QueryString["Id"]);

            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                                     Session.SessionID,
                                     Session["UserId"] as String,
                                     Session["valuesBeforeOperation"] as String, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Dictionary<string, object> PostObject = new Dictionary<string, object>();
                // The update request carries "id" and EditedBy, where the insert carries CreatedBy
                // and no id.
                PostObject.Add("id", Id);
                PostObject.Add("SchemeName", dtMasterInfo.Rows[0]["SchemeName"].ToString());
                // Dates are sent as the posted text, which IsFormValidate has matched against the
                // dd-MMM-yyyy pattern.
                PostObject.Add("FromDate", dtMasterInfo.Rows[0]["FromDate"]);
                PostObject.Add("ToDate", dtMasterInfo.Rows[0]["ToDate"]);
                PostObject.Add("DistributorId", dtMasterInfo.Rows[0]["Distributor"]);
                PostObject.Add("ItemId", dtMasterInfo.Rows[0]["Item"]);
                PostObject.Add("SchemeRule", dtMasterInfo.Rows[0]["SchemeRule"]);
                PostObject.Add("Benefits", dtMasterInfo.Rows[0]["Benefit"]);
                PostObject.Add("Remark", dtMasterInfo.Rows[0]["Remark"]);
                // The merged list from getfiles replaces the snapshot's SupportingDocument value.
                PostObject.Add("SupportingDocument", existingFiles);
                PostObject.Add("EditedBy", UserId);
                var json = JsonConvert.SerializeObject(PostObject);
                string completeUploadApiUrl = ConfigurationSettings.AppSettings["POPortalApiUrl"];
                completeUploadApiUrl += "Scheme/POSaveSchemeDetails";
                var responseString = PostJson(completeUploadApiUrl, json);
                exp.WriteToLog("PurchaseOrderSchemeListing: btnSave_Click(): JSON Response: ", responseString);
                // As with inserts, success is recognised only by this phrase. Any other non-empty
                // reply is reported as a duplicate name, and an empty reply as a failed request.
                if (responseString.Contains("Data Updated Successfully"))
                {
                    SaveFilesToFolder();
                    // The alert script is written first, so it shows before the opener is
                    // refreshed and this window closes.
                    Response.Write("<script language='javascript' type='text/javascript'> {alert('Data Updated SuccessFully'); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnGo').click(); }</script>");
                    closeCurrentPage();
                }
                else if (responseString != "")
                {
                    lblErrorMessage.Text = "Scheme Name is already Exist ";
                }
                else
                {
                    lblErrorMessage.Text = "Error While Updating Please Check.";
                }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:Update()", ex.ToString());
        }
    }

    /// <summary>
    /// Returns true only when every required value is present. On the first failure it sets
    /// lblErrorMessage, focuses the matching control and returns false.
    /// </summary>
    private bool IsFormValidate()
    {
        bool returnvalue = false;
        lblErrorMessage.Text = "";
        // Accepts day, three-letter English month with an initial capital, and four-digit year,
        // for example dd-MMM-yyyy with a one- or two-digit day. It checks shape only: day 00, or
        // day 31 in any month, still matches.
        Regex rx = new Regex(@"^(([0-9])|([0-2][0-9])|([3][0-1]))-(Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)-\d{4}$");
        // Edit mode validates the dtMasterInfo snapshot, because Page_Load has already refilled
        // the controls from the stored record.
        if (isEdit)
        {
            if (string.IsNullOrWhiteSpace(dtMasterInfo.Rows[0]["SchemeName"].ToString()))
            {
                lblErrorMessage.Text = "Please Enter valid Scheme Name";
                txtSchemeName.Focus();
            }
            else if (string.IsNullOrWhiteSpace(dtMasterInfo.Rows[0]["FromDate"].ToString()) || !rx.IsMatch(dtMasterInfo.Rows[0]["FromDate"].ToString()))
            {
                lblErrorMessage.Text = "Please select valid FromDate.";
                cboFromDate.Focus();
            }
            else if (string.IsNullOrWhiteSpace(dtMasterInfo.Rows[0]["ToDate"].ToString()) || !rx.IsMatch(dtMasterInfo.Rows[0]["ToDate"].ToString()))
            {
                lblErrorMessage.Text = "Please select  valid ToDate.";
                cboToDate.Focus();
            }
            else if (string.IsNullOrWhiteSpace(dtMasterInfo.Rows[0]["SchemeRule"].ToString()))
            {
                lblErrorMessage.Text = "Please Enter SchemeRule";
                txtSchemeRule.Focus();
            }
            else if (string.IsNullOrWhiteSpace(dtMasterInfo.Rows[0]["Benefit"].ToString()))
            {
                lblErrorMessage.Text = "Please Enter Scheme Benefits.";
                txtSchemeBenefit.Focus();
            }
            else if (string.IsNullOrWhiteSpace(cboDistributor.Text) || cboDistributor.SelectedIndex < 0 || (dtMasterInfo.Rows[0]["Distributor"].ToString() == ""))
            {
                // In edit mode the distributor check also requires the snapshot's id list to be
                // non-empty, not just a control value.
                lblErrorMessage.Text = "Please select Distributor.";
                cboDistributor.Focus();
            }
            else if (string.IsNullOrWhiteSpace(cboProduct.Text) || cboProduct.SelectedIndex < 0 || (dtMasterInfo.Rows[0]["Item"].ToString() == ""))
            {
                lblErrorMessage.Text = "Please select Model.";
                cboProduct.Focus();
            }
            else
            {
                returnvalue = true;
            }
        }
        else
        {
            // Add mode validates the controls directly; there is no snapshot on this path.
            if (string.IsNullOrWhiteSpace(txtSchemeName.Text))
            {
                lblErrorMessage.Text = "Please Enter valid Scheme Name";
                txtSchemeName.Focus();
            }
            else if (string.IsNullOrWhiteSpace(cboFromDate.Text) || !rx.IsMatch(cboFromDate.Text))
            {
                lblErrorMessage.Text = "Please select valid FromDate.";
                cboFromDate.Focus();
            }
            else if (string.IsNullOrWhiteSpace(cboToDate.Text) || !rx.IsMatch(cboToDate.Text))
            {
                lblErrorMessage.Text = "Please select  valid ToDate.";
                cboToDate.Focus();
            }
            else if (string.IsNullOrWhiteSpace(txtSchemeRule.Text))
            {
                lblErrorMessage.Text = "Please Enter SchemeRule";
                txtSchemeRule.Focus();
            }
            else if (string.IsNullOrWhiteSpace(txtSchemeBenefit.Text))
            {
                lblErrorMessage.Text = "Please Enter Scheme Benefits.";
                txtSchemeBenefit.Focus();
            }
           
            else if (string.IsNullOrWhiteSpace(cboDistributor.Text) || cboDistributor.SelectedIndex < 0)
            {
                lblErrorMessage.Text = "Please select Distributor.";
                cboDistributor.Focus();
            }
            else if (string.IsNullOrWhiteSpace(cboProduct.Text) || cboProduct.SelectedIndex < 0)
            {
                lblErrorMessage.Text = "Please select Model.";
                cboProduct.Focus();
            }
            else
            {
                returnvalue = true;
            }
        }
        // False unless the last else was reached.
        return returnvalue;
    }

    /// <summary>
    /// Returns the stored SupportingDocument list for Id, with any names from hdnFiles placed in
    /// front. Both callers wrap it in a try.
    /// </summary>
    protected string getfiles()
    {
        string xmlString = string.Empty;
        string stringvar = string.Empty;
        string existingFiles = string.Empty;
        Session["ErrorLocation"] = "PurchaseOrderSchemeDetails.aspx.cs, getFiles()";
        DataSet dsVoucherOtherMaster = new DataSet();
        stringvar = string.Format("SELECT SupportingDocument from PurchaseOrderSchemeMaster Where Id ={0}", Id);
        Session["ErrorPosition"] = "Before executing query";
        dsVoucherOtherMaster = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], stringvar);
        // Needs a row for Id; with none, Rows[0] throws and the caller's catch logs it.
        String existingfiles = Convert.ToString(dsVoucherOtherMaster.Tables[0].Rows[0]["SupportingDocument"]);
        string[] arrayExistingfile = existingfiles.Split(',');
        // Rebuilds the stored list with a comma after every entry, for example "a.pdf,b.pdf"
        // becomes "a.pdf,b.pdf,", and the last comma is cut below.
        for (int idx = 0; idx < arrayExistingfile.Count(); idx++)
        {
            existingFiles = existingFiles + arrayExistingfile[idx] + ",";
        }

        // With hdnFiles "c.pdf" and stored "a.pdf,b.pdf" the result is "c.pdf,a.pdf,b.pdf". With
        // an empty stored value the loop yields ",", so the result is "c.pdf,".
        if (hdnFiles.Value != "")
        {
            xmlString = hdnFiles.Value + "," + existingFiles.Substring(0, existingFiles.Length - 1);
        }
        else
        {
            xmlString = existingFiles.Substring(0, existingFiles.Length - 1);
        }
        return xmlString;
    }

    /// <summary>
    /// Processes the names collected in hdfExistedFiles by LinkButtonDelete_Click: each file found
    /// on disk is renamed, and then its name is removed from the database list.
    /// </summary>
    protected void Delete()
    {
        string strSelectedFiles = string.Empty;
        // Comma-separated display names, without the id prefix. An empty value splits into one
        // empty name, which normally matches no file.
        strSelectedFiles = hdfExistedFiles.Value;

        string[] FilesToDelete = strSelectedFiles.Split(',');
        for (int i = 0; i < FilesToDelete.Length; i++)
        {
            string filePath = GetImportPath();

            filePath = filePath + "PurchaseOrderSchemeDetailsDocuments" + "\\";
            // Files are stored as "<Id>_<name>" in the documents folder under the import path.
            string deletingFile = Id + "_" + FilesToDelete[i];
            string objpara = filePath + deletingFile;
            FileInfo filepath = new FileInfo(objpara);
            // Names with no file on disk are skipped, and their database entries are left
            // untouched as well.
            if (filepath.Exists)
            {

                string justFileName = Path.GetFileName(FilesToDelete[i]);
                // The file is renamed, not erased. For example, Id 12 and "a.pdf" become
                // "12_deleted" plus the day-month-year stamp plus "a.pdf" in the same folder.
                string destPath = filePath + Id + "_deleted" + DateTime.Now.ToString("ddMMyyyy") + justFileName;
                filepath.MoveTo(destPath);
                // Removal from the stored list happens only after a successful rename.
                DeleteFile(justFileName);
            }
        }
    }

    /// <summary>
    /// Removes every entry equal to FileName from the stored SupportingDocument list of Id and
    /// writes the list back. Errors are logged, not raised.
    /// </summary>
    protected void DeleteFile(string FileName)
    {
        try
        {
            DataSet dsVoucherOtherMaster = new DataSet();
            string existingFiles = string.Empty;
            string stringvar = string.Empty;
            Session["ErrorLocation"] = "PurchaseOrderSchemeDetails.aspx.cs, DeleteFile()";
            dsVoucherOtherMaster = new DataSet();
            stringvar = string.Format("SELECT  SupportingDocument from PurchaseOrderSchemeMaster Where Id ={0}", Id);
            Session["ErrorPosition"] = "Before executing query";
            dsVoucherOtherMaster = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], stringvar);
            String existingfiles = Convert.ToString(dsVoucherOtherMaster.Tables[0].Rows[0]["SupportingDocument"]);
            string[] arrayExistingfile = existingfiles.Split(',');
            for (int idx = 0; idx < arrayExistingfile.Count(); idx++)
            {
                // An exact, case-sensitive comparison. A stored "a.pdf,b.pdf" with FileName
                // "a.pdf" leaves "b.pdf,".
                if (arrayExistingfile[idx] != FileName)
                {
                    existingFiles = existingFiles + arrayExistingfile[idx] + ",";
                }
            }
            if (existingFiles != null)
            {
                if (existingFiles.Length > 0)
                {
                    // Trims the trailing comma. When every entry was removed, an empty string is
                    // stored.
                    existingFiles = existingFiles.Substring(0, existingFiles.Length - 1);
                }
                // Single quotes in the list are doubled so the value stays inside the SQL string
                // literal.
                stringvar = string.Format("UPDATE PurchaseOrderSchemeMaster SET [SupportingDocument]='{0}'Where Id={1} ", existingFiles.Replace("'", "''"), Id);
                Session["ErrorPosition"] = "Before executing query";
                genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], stringvar);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:DeleteFile()", ex.ToString());
        }
    }

    /// <summary>
    /// Writes script that closes the browser window this page is running in.
    /// </summary>
    protected void closeCurrentPage()
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Writes each name in hdnFiles into the documents folder as "&lt;nextId&gt;_&lt;name&gt;",
    /// creating the folder first if needed.
    /// </summary>
    protected void SaveFilesToFolder()
    {
        string selectedFiles = hdnFiles.Value;
        string filePath = GetImportPath();
        string justFileName = string.Empty;
        // The import path from SETTINGS plus a fixed subfolder. An empty path, after a lookup
        // failure, makes this a relative path.
        filePath = filePath + "PurchaseOrderSchemeDetailsDocuments" + "\\";
        
        bool bFileExist = false;
        if (!Directory.Exists(filePath))
        {
            Directory.CreateDirectory(filePath);
        }

        string[] Files = selectedFiles.Split(',');

        // Proceeds when the upload control has files or the hidden field lists names; otherwise it
        // only shows a message.
        if (btnUploadFile.HasFiles || selectedFiles !="")
        {
            for (int i = 0; i < Files.Length; i++)
            {
                // nextId is the new id in add mode and the record's Id in edit mode, so the prefix
                // matches what Delete and the download handler look for.
                string savingFile = nextId + "_" + Files[i];
                string objpara = filePath + savingFile;

                string[] fileEntries = Directory.GetFiles(filePath);
                // Any existing file with exactly this name is deleted first, so the save below
                // replaces it.
                foreach (string fileName in fileEntries)
                {
                    justFileName = Path.GetFileName(fileName);
                    if (justFileName == savingFile)
                    {
                        File.Delete(fileName);
                        bFileExist = false;
                    }
                    else
                        bFileExist = false;

                }
                if (!bFileExist)
                {
                    FileInfo filepath = new FileInfo(objpara);
                    // SaveAs writes the upload control's posted file content under the computed
                    // name.
                    btnUploadFile.SaveAs(objpara);
                }
                else
                {
                    lblErrorMessage.Text = "Files Already Exist";
                }
            }
        }
        else
        {
            // Shown when there is neither a posted file nor a listed name.
            lblErrorMessage.Text = "Please Choose Files To Upload";
        }
    }

    /// <summary>
    /// Reads the IMPORTPATH value from SETTINGS. Callers append the folder name directly, so the
    /// stored path must end with a separator.
    /// </summary>
    protected string GetImportPath()
    {
        string StrResult = string.Empty;

        string strMySql = string.Empty;
        try
        {
            Session["ErrorLocation"] = "PurchaseOrderSchemeDetails.aspx.cs, GetImportPath()";
            // Fixed query with no user input, read as a single value through ReturnScaler.
            strMySql = string.Format(@"SELECT Name from SETTINGS Where Id ='IMPORTPATH'");
            Session["ErrorPosition"] = "Before executing query";
            StrResult = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strMySql);

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:In GetImportPath() Function:Update ", ex.ToString());
            lblErrorMessage.Text = "Error While Getting Path.";
        }
        // Empty when the lookup failed with an ODBC error; other exception types are not caught
        // here.
        return StrResult;
    }

    /// <summary>
    /// Builds a comma list of the selected item values with leading zeros removed; it returns ""
    /// when nothing is selected. SetDropDownValues reverses this by padding to 15 characters.
    /// </summary>
    protected string GetProductDropDownValues()
    {
        string strSelectedValues = string.Empty;
        string strChops = string.Empty;
        string strResult = string.Empty;

        foreach (ListItem item in cboProduct.Items)
        {
            int intCount = 0;
            if (item.Selected)
            {
                // Items are multi-selectable, so every selected entry is visited, not just the
                // first.
                strSelectedValues = item.Value.ToString();
                char[] chops = new char[strSelectedValues.Length];
                chops = strSelectedValues.ToCharArray();
                // Counts leading '0' characters and keeps the rest from the first other character,
                // so "000000000000042" gives "42".
                foreach (char Valid in chops)
                {
                    if (Valid == '0')
                    {
                        intCount++;
                    }
                    else
                    {
                        strChops = strSelectedValues.Substring(intCount);
                        break;
                    }
                }

                // A value made only of zeros never reaches the Substring, so strChops still holds
                // the previous item's result, or "" for the first.
                strResult = strResult + strChops + ",";
            }
        }
        // Removes the final comma, so "42,7," becomes "42,7".
        if (strResult != "")
        {
            strResult = strResult.Substring(0, strResult.Length - 1);
        }
        return strResult;

    }
    /// <summary>
    /// Same zero-stripping and joining as GetProductDropDownValues, applied to the distributor
    /// list.
    /// </summary>
    protected string GetDistributorDropDownValues()
    {
        string strSelectedValues = string.Empty;
        string strChops = string.Empty;
        string strResult = string.Empty;
        foreach (ListItem item in cboDistributor.Items)
        {
            int intCount = 0;
            if (item.Selected)
            {
                strSelectedValues = item.Value.ToString();
                char[] chops = new char[strSelectedValues.Length];
                chops = strSelectedValues.ToCharArray();
                foreach (char Valid in chops)
                {
                    if (Valid == '0')
                    {
                        intCount++;
                    }
                    else
                    {
                        strChops = strSelectedValues.Substring(intCount);
                        break;
                    }

                }
                strResult = strResult + strChops + ",";
            }

        }

        if (strResult != "")
        {
            strResult = strResult.Substring(0, strResult.Length - 1);
        }
        return strResult;
    }
    /// <summary>
    /// Binds both lists to their active rows, ordered by name, with the id columns as values.
    /// Page_Load calls it only on first load; later requests keep the items through control state.
    /// </summary>
    private void FillCombo()
    {
        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :FillCombo()";
        Session["ErrorPosition"] = "Before fillCombo()";
        try
        {
            // SetDropDownValues looks items up by ids padded to 15 characters, so the id values
            // bound here must come back in that form for selection to work.
            cboDistributor.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",
                "select DistributorId,Distributor from dbo.PDistributor where IsActive=1 order by Distributor");
            cboProduct.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",
              "select ItemId,Item from dbo.PItem where IsActive=1 order by Item");
            cboDistributor.DataTextField = "Distributor";
            cboDistributor.DataValueField = "DistributorId";
            cboDistributor.DataBind();
            cboProduct.DataTextField = "Item";
            cboProduct.DataValueField = "ItemId";
            cboProduct.DataBind();

        }
        catch (Exception Ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:FillCombo()", Ex.ToString());

        }
    }

    /// <summary>
    /// Loads one scheme through the API and writes it into the controls, link buttons and list
    /// selections. Page_Load calls it on the first edit load and again on every edit postback.
    /// </summary>
    protected void FillEditDetails(int Id)
    {
        DataTable goDTResult = new DataTable();

        string completeDownLoadApiUrl = ConfigurationSettings.AppSettings["POPortalApiUrl"];
        // The id is appended to the query string of the configured API base.
        completeDownLoadApiUrl = completeDownLoadApiUrl + "Scheme/POSchemeDetails?id=" + Id;
        string strOut = GetJSON(completeDownLoadApiUrl);
        exp.WriteToLog("PurchaseOrderSchemeListing: btnGo_Click(): JSON Response: ", strOut);
        // Parsing and the date reads happen before the try, so a bad or empty reply raises to
        // Page_Load, which logs it.
        goDTResult = JsonConvert.DeserializeObject<DataTable>(strOut);
        // Dates from the API are parsed day-first with the es-ES culture.
        DateTime fromdate = DateTime.Parse(Convert.ToString(goDTResult.Rows[0]["FromDate"]), culture);
        DateTime todate = DateTime.Parse(Convert.ToString(goDTResult.Rows[0]["ToDate"]), culture);
        // The raw API table is kept in Session under this key.
        Session["dtPurchaseOrderSchemeListing"] = goDTResult;
        try
        {
            txtSchemeName.Text = Convert.ToString(goDTResult.Rows[0]["SchemeName"]);
            txtRemarks.Text = Convert.ToString(goDTResult.Rows[0]["Remark"]);
            txtSchemeBenefit.Text = Convert.ToString(goDTResult.Rows[0]["Benefits"]);
            txtSchemeRule.Text = Convert.ToString(goDTResult.Rows[0]["SchemeRule"]);            
            // Written back in dd-MMM-yyyy so the values match the validation pattern. Month names
            // come from the request's current culture, not es-ES.
            cboFromDate.Text = fromdate.ToString("dd-MMM-yyyy");
            cboToDate.Text = todate.ToString("dd-MMM-yyyy");
            string databaseFiles = Convert.ToString(goDTResult.Rows[0]["SupportingDocument"]);
            string distributorIds = Convert.ToString(goDTResult.Rows[0]["DistributorId"]);
            string productIds = Convert.ToString(goDTResult.Rows[0]["ItemId"]);
            // Link buttons are created first, then the product and distributor selections. If a
            // product id is missing from the list, the exception skips the distributor step.
            CreateHyperLinkControls(databaseFiles);
            SetDropDownValues(productIds);

            SetDropDownValuesDistributor(distributorIds);
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:FillEditDetails()", Ex.ToString());
        }
    }

    /// <summary>
    /// For each stored name, adds a download link showing the name and a delete link showing an
    /// icon, both into the SelectedFiles container. An empty list adds nothing.
    /// </summary>
    public void CreateHyperLinkControls(string databaseFiles)
    {
        try
        {
            if (databaseFiles != "")
            {
                // The buttons are rebuilt from the same stored list on every edit request, so
                // their IDs stay the same between the render and the postback.
                string[] fileNames = databaseFiles.Split(',');
                for (int i = 0; i < fileNames.Length; i++)
                {
                    LinkButton linkbtnDownload = new LinkButton();
                    // The index suffix pairs each download link with its delete link;
                    // LinkButtonDelete_Click depends on this.
                    linkbtnDownload.ID = "linkbtnDownload" + i.ToString();
                    linkbtnDownload.Text = fileNames[i].ToString();
                    linkbtnDownload.Attributes.Add("runat", "server");
                    linkbtnDownload.Click += new EventHandler(LinkbtnDownload_Click);
                    SelectedFiles.Controls.Add(linkbtnDownload);

                    LinkButton linkButtonDelete = new LinkButton();
                    // Same index as the matching download link, for example "linkButtonDelete2"
                    // pairs with "linkbtnDownload2".
                    linkButtonDelete.ID = "linkButtonDelete" + i.ToString();
                    linkButtonDelete.Text = "<img src='delete.png' height='14' width='14'></img></br>";
                    linkButtonDelete.Attributes.Add("runat", "server");
                    linkButtonDelete.Click += new EventHandler(LinkButtonDelete_Click);
                    SelectedFiles.Controls.Add(linkButtonDelete);

                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:CreateHyperLinkControls()", ex.ToString());
        }
    }

    /// <summary>
    /// Selects the products named in a comma list of unpadded ids, but only when no product is
    /// selected yet. This keeps the user's posted selection on postback.
    /// </summary>
    protected void SetDropDownValues(string productId)
    {
        // SelectedValue is empty when nothing is selected, so its character count is 0 only in
        // that case.
        if (cboProduct.SelectedValue.Count() == 0)
        {
            string[] productIds = productId.Split(',');
            foreach (string product in productIds)
            {
                // Restores the 15-character zero-padded form, for example "42" becomes
                // "000000000000042". An id not in the list gives null from FindByValue and throws.
                var pValue = product.PadLeft(15, '0');
                cboProduct.Items.FindByValue(pValue).Selected = true;
            }
        }
    }
    /// <summary>
    /// Same as SetDropDownValues, for the distributor list.
    /// </summary>
    protected void SetDropDownValuesDistributor(string Distributor)
    {
        if (cboDistributor.SelectedValue.Count() == 0)
        {
            string[] distributorIds = Distributor.Split(',');
            foreach (string dis in distributorIds)
            {
                var pValue = dis.PadLeft(15, '0');
                cboDistributor.Items.FindByValue(pValue).Selected = true;
            }
        }
    }
    /// <summary>
    /// Marks one stored file for removal: its name is added to hdfExistedFiles and both links are
    /// hidden. The actual rename happens in Delete() during the next save.
    /// </summary>
    private void LinkButtonDelete_Click(object sender, EventArgs e)
    {
        LinkButton lnkButton = (LinkButton)sender;

        string controlId = lnkButton.ID;
        // Strips the fixed prefix to get the index, so "linkButtonDelete3" gives "3".
        string controlNo = controlId.Substring("linkButtonDelete".Length);
        LinkButton linkbtnDownload = (LinkButton)form1.FindControl("linkbtnDownload" + controlNo);
        // Keeps hdfExistedFiles as a plain comma list with no leading comma.
        if (hdfExistedFiles.Value == "")
        {
            hdfExistedFiles.Value += linkbtnDownload.Text;
        }
        else
        {
            hdfExistedFiles.Value += "," + linkbtnDownload.Text;
        }
        // Hiding the links does not remove them; they are re-created on the next edit postback.
        lnkButton.Visible = false;

        linkbtnDownload.Visible = false;
    }

    /// <summary>
    /// Streams a stored document to the browser as a download, under its display name without the
    /// id prefix.
    /// </summary>
    private void LinkbtnDownload_Click(object sender, EventArgs e)
    {
        LinkButton lnkButton = (LinkButton)sender;
        string controlId = lnkButton.CommandArgument;

        // The on-disk name is "<Id>_<display name>", matching how SaveFilesToFolder wrote it in
        // edit mode.
        string downloadingFile = Id + "_" + lnkButton.Text;

        string filePath = GetImportPath();

        filePath = filePath + "PurchaseOrderSchemeDetailsDocuments" + "\\";

        string objpara = filePath + downloadingFile;
        FileInfo filepath = new FileInfo(objpara);
        if (filepath.Exists)
        {
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            // The attachment filename is the display name, so the id prefix is hidden from the
            // user.
            Response.AddHeader("Content-Disposition", "attachment; filename=" + lnkButton.Text);
            Response.WriteFile(objpara);
            // Response.End stops the rest of the page from being rendered into the file.
            Response.End();
        }
        else
        {
            lblErrorMessage.Text = "File not exist in current folder";
        }
    }

    /// <summary>
    /// Returns the DistributorFilePath setting as a DataSet, or an empty DataSet if the query
    /// throws.
    /// </summary>
    protected DataSet GetDistributorFilePath()
    {
        string stringvar = string.Empty;
        DataSet dsVoucherOtherMaster = new DataSet();
        try
        {
            Session["ErrorLocation"] = "PurchaseOrderSchemeDetails.aspx.cs, GetDistributorFilePath()";
            dsVoucherOtherMaster = new DataSet();
            stringvar = string.Format("SELECT Name from SETTINGS Where Id ='DistributorFilePath'");
            Session["ErrorPosition"] = "Before executing query";
            dsVoucherOtherMaster = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], stringvar);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:GetDistributorFilePath()", ex.ToString());

        }
        return dsVoucherOtherMaster;

    }

    /// <summary>
    /// Returns the scheme's columns for the given id straight from the table, or an empty DataSet
    /// after a logged error.
    /// </summary>
    protected DataSet getDatasetForColumns(int id)
    {
        string stringvar = string.Empty;
        DataSet dsVoucherOtherMaster = new DataSet();
        try
        {
            Session["ErrorLocation"] = "PurchaseOrderSchemeDetails.aspx.cs, getDatasetForColumns()";
            dsVoucherOtherMaster = new DataSet();
            stringvar = string.Format("SELECT SchemeName,FromDate,ToDate,DistributorId,ItemId,SchemeRule,Benefits,Remark,SupportingDocument FROM DBO.PurchaseOrderSchemeMaster  where Id={0} ", id);
            Session["ErrorPosition"] = "Before executing query";
            dsVoucherOtherMaster = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], stringvar);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:getDatasetForColumns()", ex.ToString());

        }
        return dsVoucherOtherMaster;
    }

    /// <summary>
    /// Asks the API to delete the current scheme. On confirmation it saves any listed files,
    /// refreshes the opener and closes the window.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        string stringvar = string.Empty;
        try
        {
            // The body carries only Id, DeletedBy and an IsDelete flag.
            Dictionary<string, object> PostObject = new Dictionary<string, object>();
            PostObject.Add("Id", Id);
            PostObject.Add("DeletedBy", UserId);
            PostObject.Add("IsDelete", true);
            var json = JsonConvert.SerializeObject(PostObject);
            string completeUploadApiUrl = ConfigurationSettings.AppSettings["POPortalApiUrl"];
            completeUploadApiUrl += "Scheme/PODeleteSchemeDetails";
            var responseString = PostJson(completeUploadApiUrl, json);
            exp.WriteToLog("PurchaseOrderSchemeListing: btnSave_Click(): JSON Response: ", responseString);
            // Success is recognised only by this phrase in the reply.
            if (responseString.Contains("Data Deleted Successfully"))
            {
                // Files listed in hdnFiles are still saved under nextId after the delete succeeds.
                SaveFilesToFolder();
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnGo').click(); }</script>");
                closeCurrentPage();
            }
            else
            {
                lblErrorMessage.Text = "Error while inserting Data";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeDetails.aspx.cs:btnDelete_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Renames every file in the documents folder whose name contains "&lt;Id&gt;_", using the same
    /// "_deleted" plus date stamp as Delete().
    /// </summary>
    protected void DeleteFilesFromFolder()
    {
        DataSet dsPath = new DataSet();
        dsPath = GetDistributorFilePath();
        string filePath = GetImportPath();
        filePath = filePath + "PurchaseOrderSchemeDetailsDocuments" + "\\";
        string justFileName;
        string[] Files = Directory.GetFiles(filePath);
        FileInfo fPath;
        foreach (string fileName in Files)
        {
            fPath = new FileInfo(fileName);
            justFileName = Path.GetFileName(fileName);
            // The match is a substring test, not a prefix test.
            if (justFileName.Contains(Id + "_"))
            {
                string destPath = filePath + "\\" + Id + "_deleted" + DateTime.Now.ToString("ddMMyyyy") + justFileName;
                fPath.MoveTo(destPath);
            }
        }
    }

    /// <summary>
    /// Closes the window without posting anything to the API.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
    }





    /// <summary>
    /// POSTs a JSON body and returns the reply text. It returns "" on any failure, which callers
    /// treat as an error.
    /// </summary>
    public string PostJson(string completeAPIUrl, string json)
    {
        string result = string.Empty;
        try
        {
            // Referer is set to the request URL itself.
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(completeAPIUrl);
            httpWebRequest.Referer = completeAPIUrl;
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            httpWebRequest.KeepAlive = true;
            // The body is written as ASCII, one byte per character, so the character count equals
            // the byte count. Characters outside ASCII are sent as '?'.
            httpWebRequest.ContentLength = json.Length;
            if (!string.IsNullOrEmpty(json))
            {
                using (var streamWriter = httpWebRequest.GetRequestStream())
                {
                    // The StreamWriter must be disposed, flushing the body, before GetResponse is
                    // called.
                    using (var streamWriter1 = new StreamWriter(streamWriter, Encoding.ASCII))
                    {
                        streamWriter1.Write(json);
                    }
                }
            }
            try
            {
                WebResponse webResponse = httpWebRequest.GetResponse();
                using (Stream responseStream = webResponse.GetResponseStream() ?? Stream.Null)
                using (var reader = new StreamReader(responseStream))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                // HTTP error statuses are logged only when a response object is attached; other
                // WebExceptions leave result empty without a log entry.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null)
                    {
                        exp.WriteToLog("PurchaseOrderSchemeListingAPI.aspx.cs:Postjson()", ex.ToString());
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeListingAPI.aspx.cs:PostJson()", ex.ToString());
        }
        // Empty unless a reply was read successfully.
        return result;
    }

    /// <summary>
    /// GETs the URL and returns the reply text, or "" when the request fails.
    /// </summary>
    public string GetJSON(string completeAPIUrl)
    {
        string result = string.Empty;
        try
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(completeAPIUrl);
            httpWebRequest.Referer = completeAPIUrl;
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.KeepAlive = true;
            try
            {
                WebResponse webResponse = httpWebRequest.GetResponse();
                using (Stream responseStream = webResponse.GetResponseStream() ?? Stream.Null)
                using (var reader = new StreamReader(responseStream))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                // Protocol errors are caught without logging, so an HTTP error reply just yields
                // an empty string.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = ex.Response as HttpWebResponse;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeListing.aspx.cs:GetJSON()", ex.ToString());
        }
        // FillEditDetails deserializes this value directly, so an empty result fails there.
        return result;
    }
}
