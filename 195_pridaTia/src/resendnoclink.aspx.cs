/*
 * Handles two panels of one page: a bulk CSV upload that checks rows and then applies INSERT,
 * UPDATE or DELETE actions to the tracker_10 table over ODBC, and a resend panel that previews and
 * re-sends NOC links for up to 20 selected channel partners. Page_Load checks the user's rights
 * against CONTROLMASTER and CONTROLACCESSRIGHTS and sets isAccessDenied, which every button
 * handler checks before doing any work. The upload path has a required order: btnValidate_Click
 * saves the file and puts its path in session, then btnImport_Click reads that path and sends each
 * row through ProcessNOCRecord to InsertRecord, UpdateRecord or DeleteRecord. The resend path
 * relies on the quarter that SetNOCQuarterLabel keeps in ViewState and on the ECC codes already
 * sent in this session, which BindECCDropDown leaves out of the partner list. The session keys
 * UploadedCsvPath, ActionType and SentECCCodes carry state from one postback to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Security.Principal;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Data.Odbc;
using System.Text;
using NonObjectionCertificateCL;
using System.Drawing;

namespace pridaTia
{
    public partial class ResendNOCLink : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// The template download writes these 28 names as its header row, and the validation step
        /// needs every one of them in the uploaded header. That check ignores case, so "ecc code"
        /// is accepted. The names also act as dictionary keys in ProcessNOCRecord and as column
        /// names in the SQL built from those keys, so they have to match the tracker_10 column
        /// names.
        /// </summary>
        private readonly string[] csvColumns = new string[]
       {
           "ECC code",
            "BDI JDE Code",
            "Name of the RDS",
            "Region",
            "Business unit",
            "Registered email id of CP",
            "Claim Type",
            "Claim Coordinator",
            "CC ID",
            "sales coordinator",
            "ASM",
            "ASM ID",
            "BM",
            "BM ID",
            "RSM",
            "RSM ID",
            "NSM",
            "NSM ID",
            "RCM",
            "RCM ID",
            "Claim Coordinator email ID",
            "sales coordinator email id",
            "ASM email ID",
            "BM email ID",
            "RSM email ID",
            "NSM email ID",
            "RCM email ID",
            "ActionType"
       };
        /// <summary>
        /// Only the validation step uses these fields, to decide which cells an INSERT row must
        /// fill. Lookup goes through GetValueByHeader and ignores case, so "CC iD" finds the "CC
        /// ID" header. InsertRecord runs its own shorter check on four fields when the import
        /// happens.
        /// </summary>
        private readonly string[] insertRequiredFields = new string[]
        {
            "ECC code",
            "Name of the RDS",
            "Region",
            "Business unit",
            "Registered email id of CP",
            "Claim Type",
            "Claim Coordinator",
            "CC iD",
            "ActionType"
        };

        /// <summary>
        /// Validation requires these fields for an UPDATE row. UpdateRecord checks a different set
        /// at import time (ECC code, Region, Business unit, Claim Type), so a row can pass
        /// validation and still be skipped during import.
        /// </summary>
        private readonly string[] updateRequiredFields = new string[] { "ECC code", "Region", "RCM" };

        private readonly string[] deleteRequiredFields = new string[] { "ECC code" };

        /// <summary>
        /// The validation step upper-cases and trims the ActionType cell before comparing it with
        /// these values, so "insert " counts as INSERT.
        /// </summary>
        private readonly string[] validActionTypes = new string[] { "INSERT", "UPDATE", "DELETE" };

        /// <summary>
        /// A shared logger. WriteToLog takes a label and a message, and the page uses it for
        /// progress notes and for errors it catches.
        /// </summary>
        Export exp = new Export();

        /// <summary>
        /// Read once for each page instance. Convert.ToBoolean returns false when the setting is
        /// missing, and the value only decides which login page Page_Load redirects to after a
        /// failure.
        /// </summary>
        private bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);


        /// <summary>
        /// One grid row in gvErrorValidation. ValidateDataRows creates one for each failing CSV
        /// data row, copying that row's key cells so the user can find the line.
        /// </summary>
        public class ValidationError
        {
            public int RowNumber { get; set; }
            public string ECCcode { get; set; }
            public string NameoftheRDS { get; set; }
            public string Region { get; set; }
            public string Businessunit { get; set; }
            public string RegisteredemailidofCP { get; set; }
            public string ClaimType { get; set; }
            public string ClaimCoordinator { get; set; }
            public string CCiD { get; set; }
            public string ActionType { get; set; }
            /// <summary>
            /// Every problem found in the row, joined with "; ". ValidateDataRows adds a row to the
            /// result only when this is non-empty.
            /// </summary>
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// Runs when the user control initialises, which comes before the page's Load, so the
        /// control's Redirect happens ahead of the access check in Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Only Page_Load's access check uses these. It opens and closes the connection itself, on
        /// the denied path and on the allowed path.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;
        private OdbcCommand cm;
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)Context.Profile;
            }
        }
        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        /// <summary>
        /// Set by Page_Load when the user is redirected for lacking rights. A redirect with
        /// endResponse false lets the request carry on into the postback event handlers, so each
        /// button handler tests this flag and returns first.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs the access check, and on failure redirects to the login page. It then prepares the
        /// page: a first load clears old uploads and fills the controls, while a postback switches
        /// panels when one of the panel buttons raised it. Both cases finish by re-showing the
        /// active panel on the client.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string res, SQLQuery;
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

                // The request path with every "/" taken out is what this page is stored as in
                // CONTROLMASTER.Url. For example "/site/ResendNOCLink.aspx" becomes
                // "siteResendNOCLink.aspx".
                res = System.Web.HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the current user holds a right on the first
                // CONTROLMASTER entry for this URL. The two "?" placeholders are positional,
                // filled UserId first and Url second.
                SQLQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where " +
                                           "CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and " +
                                           "UserId = ? and " +
                                           "CONTROLACCESSRIGHTS.ControlId = " +
                                           "(select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(SQLQuery, conUrl);
                // ODBC binds parameters by position, so they must be added in the same order as
                // the "?" marks in the SQL. The parameter names are not used for binding.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = res.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = res.Replace("/", "");

                // Access is denied only when the page is registered in CONTROLMASTER and the user
                // has no matching right. A URL that is not registered at all falls through as
                // allowed.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false skips Response.End, and CompleteRequest cuts short the later
                    // pipeline. Page events still run, so the isAccessDenied flag set just after
                    // this is what stops the button handlers.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }

                conUrl.Close();
                exp.WriteToLog("ResendNOCLink.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure of the access check, such as a missing LoginId in session or a
                // database error, sends the user to the configured login page.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("ResendNOCLink.aspx.cs :Page Load ", ex.ToString());
            }
            {
                // Only a first GET request clears old uploads and fills the list, the quarter
                // label and the default panel. Postbacks rely on view state and on the handlers to
                // rebind.
                if (!IsPostBack)
                {
                    string directoryPath = Server.MapPath("~/ManualExcelsheet/");
                    // This folder also holds files saved by btnValidate_Click, so the clean-up
                    // affects uploads that were validated but never imported.
                    var csvFiles = Directory.GetFiles(directoryPath);

                    // Filter for files older than 1 hour.
                    var oldCsvFiles = csvFiles.Where(f => File.GetCreationTime(f) < DateTime.Now.AddHours(-1));

                    // Files whose creation time is more than one hour ago are deleted. A file that
                    // cannot be deleted, for example because it is locked, is logged and skipped
                    // so the page still loads.
                    foreach (string file in oldCsvFiles)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception fex)
                        {
                            // Log deletion errors without interrupting the main process.
                            exp.WriteToLog("", fex.Message);
                        }
                    }

                    // SetNOCQuarterLabel must run on the first load because it fills
                    // ViewState["NOCQtrMonth"], which btnPreview_Click and btnSendLink_Click read
                    // on later postbacks.
                    BindECCDropDown();
                    SetNOCQuarterLabel();
                    // Default panel
                    selectedPanel.Value = "nocDistBulkUpload";
                }
                else
                {
                    // postEventSourceID is the page's "__EVENTTARGET" form key. It holds the id of
                    // the control that raised a __doPostBack, and it is empty for an ordinary
                    // submit button.
                    string eventTarget = this.Request[postEventSourceID];
                    if (!string.IsNullOrEmpty(eventTarget))
                    {
                        // Check if the postback is from either button that triggers AJAX
                        if (eventTarget == "nocDistBulkUpload" || eventTarget == "resendNOC")
                        {
                            // Set the selected panel
                            selectedPanel.Value = eventTarget;
                            ResetPanelControls(eventTarget);
                        }
                    }
                }

                // The panel id goes through JavaScriptStringEncode before being placed inside the
                // quoted script argument. window.onload calls showPanel only after the page has
                // loaded, so the panel markup exists by then.
                string currentPanel = selectedPanel.Value;
                if (!string.IsNullOrEmpty(currentPanel))
                {
                    // Register script to show the correct panel
                    ClientScript.RegisterStartupScript(
                        this.GetType(),
                        "ActivatePanel",
                        string.Format("window.onload = function() {{ showPanel('{0}', null); }};", HttpUtility.JavaScriptStringEncode(currentPanel)),
                        true);
                } 
                // The preview grid is shown only while the resend panel is active, so switching to
                // the upload panel hides any preview that was bound earlier.
                gvSelectedPreview.Visible = selectedPanel.Value == "resendNOC";
            }
        }

        /// <summary>
        /// Clears the messages, grid, upload and selections of the panel that is being switched to.
        /// An id other than these two does nothing.
        /// </summary>
        protected void ResetPanelControls(string panelId)
        {
            // Reset controls specific to each panel
            if (panelId == "nocDistBulkUpload")
            {

                // Clear messages
                lblMessage.Text = "";

                // Clear validation gridview
                gvErrorValidation.DataSource = null;
                // Binding to null empties the grid's rows, so no rows from an earlier validation
                // stay visible.
                gvErrorValidation.DataBind();

                // Clear file upload
                fileUpload.Attributes.Clear();

                // Clear NOC template checkbox
                chkNocTemplate.Checked = false;

            }
            else if (panelId == "resendNOC")
            {

                // Clear messages
                lblResendMessage.Text = "";

                // Clear preview gridview
                gvSelectedPreview.DataSource = null;
                // It is hidden before being rebound. Page_Load sets visibility again afterwards
                // from the selected panel.
                gvSelectedPreview.Visible = false;
                gvSelectedPreview.DataBind();

                // Reset dropdown
                ddlLinkType.SelectedIndex = 0;

                // Unselect all items in listbox
                foreach (ListItem item in lstChannelPartner.Items)
                {
                    item.Selected = false;
                }
            }
        }

        /// <summary>
        /// Fills the partner list with distinct ECC code and RDS name pairs whose LastEditDate
        /// falls on today's date, ordered by name. Codes already sent in this session are left out.
        /// Errors are only logged, so a failure leaves the list as it was.
        /// </summary>
        private void BindECCDropDown()
        {
            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];

            try
            {

                // A half-open range from today's midnight up to, but not including, tomorrow's
                // midnight covers all of today. A row edited at 23:59 is included, and one edited
                // at 00:00 the next day is not.
                DateTime today = DateTime.Today;              // Midnight local time
                DateTime tomorrow = DateTime.Today.AddDays(1);

                // Build the query
                string query = @"
                       SELECT DISTINCT [ECC code] AS Id, [Name Of the RDS] AS Name 
                        FROM tracker_10 
                        WHERE LastEditDate >= ? AND LastEditDate < ?";

                // Get the list of ECC codes from the session
                List<string> eccCodesFromSession = Session["SentECCCodes"] as List<string>;

                // Add conditions dynamically if ECC codes are available
                if (eccCodesFromSession != null && eccCodesFromSession.Count > 0)
                {
                    // Dynamically build placeholders for the ECC codes
                    string[] placeholders = new string[eccCodesFromSession.Count];
                    // One "?" is added for each stored code. Three sent codes produce " AND [ECC
                    // code] NOT IN (?,?,?)", and each code is then bound as a value instead of
                    // being written into the SQL text.
                    for (int i = 0; i < eccCodesFromSession.Count; i++)
                    {
                        placeholders[i] = "?"; // Placeholders for Odbc parameters
                    }

                    // Append the NOT IN condition to the query
                    string eccCondition = " AND [ECC code] NOT IN (" + string.Join(",", placeholders) + ")";
                    query += eccCondition;
                }

                // Add ORDER BY clause
                query += " ORDER BY [Name Of the RDS]";

                // Use Odbc connection and command
                using (OdbcConnection conn = new OdbcConnection(connectionString))
                using (OdbcCommand cmd = new OdbcCommand(query, conn))
                {
                    // Add parameters for the LastEditDate condition
                    cmd.Parameters.Add(new OdbcParameter("LastEditDate", OdbcType.DateTime)).Value = today;
                    // These two date values must be added before the ECC codes because their "?"
                    // marks come first in the query text, and binding goes by position.
                    cmd.Parameters.Add(new OdbcParameter("LastEditDate", OdbcType.DateTime)).Value = tomorrow;

                    // Add parameters for ECC codes if available
                    if (eccCodesFromSession != null && eccCodesFromSession.Count > 0)
                    {
                        foreach (var eccCode in eccCodesFromSession)
                        {
                            cmd.Parameters.Add(new OdbcParameter("ECC", OdbcType.VarChar)).Value = eccCode; // Add each ECC code as a parameter
                        }
                    }

                    conn.Open();

                    // Fill the DataTable with query results
                    DataTable dt = new DataTable();
                    using (OdbcDataAdapter adapter = new OdbcDataAdapter(cmd))
                    {
                        adapter.Fill(dt);
                    }

                    // Check the current action type
                    string currentAction = string.Empty;
                    // This holds the ActionType of the last CSV row that ProcessNOCRecord handled.
                    // btnImport_Click calls this method before clearing it, so the last row
                    // imported decides whether the extra removal below runs.
                    if (Session["ActionType"] != null)
                    {
                        currentAction = Session["ActionType"].ToString().ToLower();
                    }

                    // Conditions to bypass deletion
                    bool shouldBypassDeletion = currentAction == "insert" || currentAction == "update";

                    // Exclude selected ECC codes from the dropdown if not bypassing deletion
                    List<string> sentEccCodes = Session["SentECCCodes"] as List<string>;
                    // The sent codes are removed from the table in memory as well, unless the last
                    // import action was INSERT or UPDATE. Single quotes are doubled so a code such
                    // as O'B does not break the DataTable.Select filter text.
                    if (sentEccCodes != null && sentEccCodes.Count > 0 && !shouldBypassDeletion)
                    {
                        foreach (var eccCode in sentEccCodes)
                        {
                            // Find rows with matching ECC codes
                            DataRow[] rowsToDelete = dt.Select("Id = '" + eccCode.Replace("'", "''") + "'");
                            foreach (var row in rowsToDelete)
                            {
                                dt.Rows.Remove(row);
                            }
                        }
                        // This commits the row removals so the DataTable no longer holds rows
                        // marked for deletion when it is bound.
                        dt.AcceptChanges();
                    }

                    // Bind the DataTable to the dropdown control
                    lstChannelPartner.DataSource = dt;
                    // A list item's value is the ECC code, which later handlers treat as the ERP
                    // code. The text shows the RDS name.
                    lstChannelPartner.DataValueField = "Id";
                    lstChannelPartner.DataTextField = "Name";
                    lstChannelPartner.DataBind();

                    // *** IMPORTANT: Re-initialize the multiselect after binding ***
                    // This will reset the multiselect UI to show the new options
                    System.Web.UI.ScriptManager.RegisterStartupScript(
                        this,
                        this.GetType(),
                        "ReinitMultiselect",
                        "setTimeout(function(){ initializeMultiselect(); }, 100);",
                        true);
                }
            }
            catch (Exception ex)
            {
                // Log the exception
                exp.WriteToLog("BindECCDropDown Error", ex.Message.ToString());
            }
        }

        /// <summary>
        /// Picks the quarter before the current month and fills the label, Session["NOCMonthYear"]
        /// and ViewState["NOCQtrMonth"] from it. For example, in November row 0 (OCT,NOV,DEC)
        /// matches, so ViewState gets "JUL,AUG,SEP" and the session gets "9-&lt;year&gt;-7,8,9". If
        /// no row contains the month abbreviation, none of the three is set.
        /// </summary>
        private void SetNOCQuarterLabel()
        {
            DataTable data = GetNOCQuarter();
            DateTime now = DateTime.Now;
            // Get the current month first day
            string currentMonth = now.ToString("MMM").ToUpper();
            string currentMonthFullName = now.ToString("MMMM");
            int currentYear = now.Year;
            // The abbreviation comes from the current culture's "MMM" format, upper-cased. It
            // matches only where that culture gives English names such as "NOV", because the Qtr
            // strings are English.
            if (data.Rows[0]["Qtr"].ToString().Contains(currentMonth))
            {
                lblNOC.Text = "Quarter 4 - " + currentMonthFullName + " " + currentYear;
                Session["NOCMonthYear"] = data.Rows[3]["QtrNo"] + "-" + currentYear + "-" + data.Rows[3]["QtrMonthNo"];
                ViewState["NOCQtrMonth"] = data.Rows[3]["Qtr"].ToString();
            }
            else if (data.Rows[1]["Qtr"].ToString().Contains(currentMonth))
            {
                // January to March belong to the quarter that ended in December of the previous
                // year, so the year used here is one less. In February the label reads "Quarter 1
                // - February <year-1>" and ViewState gets "OCT,NOV,DEC".
                lblNOC.Text = "Quarter 1 - " + currentMonthFullName + " " + (currentYear - 1);
                Session["NOCMonthYear"] = data.Rows[0]["QtrNo"] + "-" + (currentYear - 1) + "-" + data.Rows[0]["QtrMonthNo"];
                ViewState["NOCQtrMonth"] = data.Rows[0]["Qtr"].ToString();
            }
            else if (data.Rows[2]["Qtr"].ToString().Contains(currentMonth))
            {
                // In April to June the previous quarter is January to March of the same year,
                // taken from row 1.
                lblNOC.Text = "Quarter 2 - " + currentMonthFullName + " " + (currentYear);
                Session["NOCMonthYear"] = data.Rows[1]["QtrNo"] + "-" + currentYear + "-" + data.Rows[1]["QtrMonthNo"];
                ViewState["NOCQtrMonth"] = data.Rows[1]["Qtr"].ToString();
            }
            else if (data.Rows[3]["Qtr"].ToString().Contains(currentMonth))
            {
                // In July to September this branch uses row 2. The label shows that row's Name,
                // for example "Quarter 3 - JUN-<year>", and not the full month name the other
                // branches show.
                lblNOC.Text = "Quarter 3 - " + data.Rows[2]["Name"].ToString() + "-" + currentYear;
                Session["NOCMonthYear"] = data.Rows[2]["QtrNo"] + "-" + currentYear + "-" + data.Rows[2]["QtrMonthNo"];
                ViewState["NOCQtrMonth"] = data.Rows[2]["Qtr"].ToString();
            }

        }

        /// <summary>
        /// A fixed table of four quarters starting with October to December. Each row gives the
        /// short name of its closing month, a Q label, its three month abbreviations, the closing
        /// month number and the month numbers. SetNOCQuarterLabel depends on this row order.
        /// </summary>
        private DataTable GetNOCQuarter()
        {
            DataTable data = new DataTable
            {
                Columns = { "Name", "ID", "Qtr", "QtrNo", "QtrMonthNo" },
                Rows =
                            {
                    { "DEC", "Q1", "OCT,NOV,DEC", "12", "10,11,12" },
                    { "MAR", "Q2", "JAN,FEB,MAR", "3", "1,2,3" },
                    { "JUN", "Q3", "APR,MAY,JUN", "6", "4,5,6" },
                    { "SEP", "Q4", "JUL,AUG,SEP", "9", "7,8,9" }
                }
            };
            return data;
        }

        // Handle NOC template checkbox and download
        protected void btnDownloadTemplate_Click(object sender, EventArgs e)
        {
            // This return leaves the response untouched, so a denied user gets only the Menu.aspx
            // redirect already queued in Page_Load.
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // The template is produced only when the checkbox is ticked. Otherwise the user
                // sees a message asking them to tick it.
                if (chkNocTemplate.Checked)
                {
                    StringBuilder csvContent = new StringBuilder();

                    // Add header row
                    csvContent.AppendLine(string.Join(",", csvColumns));

                    // The timestamp in the name, such as
                    // NOC_Tracker_10_Template_yyyyMMdd_HHmmss.csv, gives each download its own
                    // file name.
                    string fileName = "NOC_Tracker_10_Template_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";

                    Response.Clear();
                    Response.ContentType = "text/csv";
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + fileName);
                    Response.Write(csvContent.ToString());
                    // Response.End stops the page so the page's HTML is not added after the CSV
                    // text. The body is only the header line of column names.
                    Response.End();
                }
                else
                {
                    lblMessage.Text = "Please check the NOC Template checkbox before downloading.";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                }
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Error downloading template: " + ex.Message;
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }
        // Validate uploaded file
        protected void btnValidate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Clear previous messages and grid
                lblMessage.Text = "";
                gvErrorValidation.DataSource = null;
                gvErrorValidation.DataBind();
                gvErrorValidation.Visible = false;

                // Every early return leaves the grid hidden and a red message showing. Nothing is
                // saved and no session path is stored.
                if (!fileUpload.HasFile)
                {
                    lblMessage.Text = "Please select a file to validate.";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                // Validation 1: Check if file is CSV format
                string fileExtension = Path.GetExtension(fileUpload.FileName).ToLower();
                // Only the extension is checked, ignoring case. A file named data.CSV is accepted
                // whatever its content is.
                if (fileExtension != ".csv")
                {
                    lblMessage.Text = "Please select a CSV file.";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                // Save file temporarily for validation
                string fileName = Path.GetFileName(fileUpload.PostedFile.FileName);
                // The file is saved under its own name in the folder that Page_Load clears after
                // an hour. A second upload with the same name overwrites the first.
                string path = Server.MapPath("~/ManualExcelsheet/" + fileName);

                // Save the file
                fileUpload.PostedFile.SaveAs(path);

                // Store the path in session
                Session["UploadedCsvPath"] = path;

                // The lines are read back from the saved copy. btnImport_Click later reads the
                // same file through Session["UploadedCsvPath"], so both steps see identical
                // content.
                string[] lines = File.ReadAllLines(path);

                // Read CSV file content
                using (StreamReader reader = new StreamReader(fileUpload.PostedFile.InputStream))
                {
                    reader.ReadToEnd();
                }

                // Validation 2: Check if file is not empty
                if (lines.Length < 2)
                {
                    lblMessage.Text = "CSV file must contain at least a header row and one data row.";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                // Validation 3: Parse and validate CSV headers
                string[] headers = ParseCsvLine(lines[0]);

                // Check if all required columns are present
                List<string> missingColumns = new List<string>();
                // Every one of the 28 template columns must appear in the header, ignoring case.
                // Extra columns are allowed. Any missing names are listed together in one message.
                foreach (string requiredCol in csvColumns)
                {
                    if (!headers.Contains(requiredCol, StringComparer.OrdinalIgnoreCase))
                    {
                        missingColumns.Add(requiredCol);
                    }
                }

                if (missingColumns.Count > 0)
                {
                    lblMessage.Text = "Missing required columns: " + string.Join(", ", missingColumns);
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                // Validation 4: Validate data rows
                List<ValidationError> validationErrors = ValidateDataRows(headers, lines);

                // Errors are per row. The file's path stays in session even when rows fail, so
                // btnImport_Click can still be run on it.
                if (validationErrors.Count > 0)
                {
                    gvErrorValidation.DataSource = validationErrors;
                    gvErrorValidation.DataBind();
                    gvErrorValidation.Visible = true;
                    lblMessage.Text = "Validation failed! Found " + validationErrors.Count + " error(s) in the data. Please review the errors below.";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                }
                else
                {
                    // The count is the number of lines after the header, including any blank lines
                    // in the file.
                    lblMessage.Text = "Validation successful! Found " + (lines.Length - 1) + " data rows ready for import.";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                }
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Error validating file: " + ex.Message;
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }
        /// <summary>
        /// Applies each data row of the file saved by btnValidate_Click. A row's failure is
        /// swallowed and does not stop the others. The message reports how many rows succeeded, and
        /// the file and session path are removed afterwards.
        /// </summary>
        protected void btnImport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Get the path from session
                string path = Session["UploadedCsvPath"] as string;

                // Without a validated upload, or once Page_Load's one-hour clean-up has deleted
                // the file, the import stops and asks the user to validate again.
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    lblMessage.Text = "No file available for import. Please validate again.";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                string[] lines = File.ReadAllLines(path);

                if (lines.Length < 2)
                {
                    lblMessage.Text = "The file does not contain data rows.";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                string[] headers = ParseCsvLine(lines[0]);
                int successfulInserts = 0;


                // The loop starts at 1 to skip the header. Each row opens its own connection
                // inside ProcessNOCRecord, so rows are committed one at a time, and a failure
                // part-way leaves earlier rows applied.
                for (int i = 1; i < lines.Length; i++)
                {
                    try
                    {
                        string[] values = ParseCsvLine(lines[i]);

                        // Call the ProcessNOCRecord method to handle the operation (INSERT, UPDATE, DELETE)
                        bool result = ProcessNOCRecord(headers, values);

                        // A successful INSERT, UPDATE or DELETE all count toward this total, even
                        // though the message calls them imported records.
                        if (result)
                        {
                            successfulInserts++;
                        }

                    }
                    catch (Exception)
                    {
                    }
                }

                // Only when no row at all succeeds does the red error show. Partial success shows
                // green with the number of rows that worked.
                if (successfulInserts > 0)
                {
                    lblMessage.Text = "Import completed successfully! " + successfulInserts + " records imported.";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                }
                else
                {
                    lblMessage.Text = "Error while Importing, Invalid Record";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                }

                // Delete the temporary file after import
                File.Delete(path);
                // The file and its session key are removed whatever the outcome, so importing
                // again needs a fresh upload and validation.
                Session.Remove("UploadedCsvPath");

                // Recalculate and update the list after import
                BindECCDropDown();  // Recalculate and update the list

                // Cleared only after BindECCDropDown, which reads the last row's action type while
                // it rebinds.
                Session["ActionType"] = null;
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Error importing file: " + ex.Message;
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }
        // Method to process each CSV record and determine action (INSERT, UPDATE, DELETE)
        private bool ProcessNOCRecord(string[] headers, string[] values)
        {
            try
            {
                // Parse CSV Data into a dictionary
                Dictionary<string, string> recordData = new Dictionary<string, string>();
                // Headers and cells are paired by position, up to the shorter of the two arrays.
                // Keys are the trimmed header text and are case-sensitive, and a repeated header
                // keeps the last value seen.
                for (int i = 0; i < headers.Length && i < values.Length; i++)
                {
                    recordData[headers[i].Trim()] = values[i].Trim();
                }

                // Check if Action Type exists and set Session
                string actionType = recordData.ContainsKey("ActionType") ? recordData["ActionType"].Trim().ToUpper() : "";
                // Overwritten for each row, so after the import loop this holds the last row's
                // action. BindECCDropDown reads it.
                Session["ActionType"] = actionType;

                // Get ECC code
                string eccCode = recordData.ContainsKey("ECC code") ? recordData["ECC code"] : "";

                // Process based on action type
                using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    // The action text is trimmed and upper-cased, so "delete" runs DeleteRecord.
                    // Any other value, including an empty one, is logged and returns false.
                    conn.Open();
                    bool result = false;

                    if (actionType == "INSERT")
                    {
                        result = InsertRecord(conn, recordData);
                    }
                    else if (actionType == "UPDATE")
                    {
                        result = UpdateRecord(conn, recordData, eccCode);
                    }
                    else if (actionType == "DELETE")
                    {
                        result = DeleteRecord(conn, recordData, eccCode);
                    }
                    else
                    {
                        exp.WriteToLog("Unknown operation: ", actionType);
                        result = false;
                    }

                    return result;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        // DML methods for tracker_10 table
        private bool InsertRecord(OdbcConnection conn, Dictionary<string, string> recordData)
        {
            // Inserts one row after checking four required fields and checking for an existing row
            // with the same ECC code, Region, RCM, Claim Type and Business unit. Any exception,
            // including one from the database, returns false.
            try
            {
                // First, validate that we have the minimal required fields
                string[] requiredFields = new string[] { "ECC code", "Region", "Business unit", "Claim Type" };
                foreach (string field in requiredFields)
                {
                    if (!recordData.ContainsKey(field) || string.IsNullOrWhiteSpace(recordData[field]))
                    {
                        exp.WriteToLog("Insert skipped", "Missing or empty required field: " + field);
                        return false;
                    }
                }

                // Show only non-null fields to be inserted
                List<string> columns = recordData.Keys
                    .Where(k => !string.IsNullOrWhiteSpace(k) && k != "Operation" && k != "ActionType")
                    .ToList();
                // These two columns are set by the server's GETDATE() in the VALUES list and take
                // no value from the CSV.
                columns.Add("LASTEDITDATE");
                columns.Add("INSERTEDDATE");

                // Check for duplicate before inserting
                string checkQuery = @"
                        SELECT COUNT(*) FROM tracker_10 
                        WHERE [ECC code] = ? AND [Region] = ? AND [RCM] = ? AND [Claim Type] = ? And [Business unit] = ?";

                // The duplicate check uses five key columns. A column missing from the file is
                // sent as DBNull. When a duplicate is found the label text is set, but
                // btnImport_Click later replaces it with its own summary.
                using (OdbcCommand checkCmd = new OdbcCommand(checkQuery, conn))
                {
                    checkCmd.Parameters.Add(new OdbcParameter("ECC", OdbcType.VarChar)).Value = recordData.ContainsKey("ECC code") ? recordData["ECC code"] : (object)DBNull.Value;
                    checkCmd.Parameters.Add(new OdbcParameter("Region", OdbcType.VarChar)).Value = recordData.ContainsKey("Region") ? recordData["Region"] : (object)DBNull.Value;
                    checkCmd.Parameters.Add(new OdbcParameter("RCM", OdbcType.VarChar)).Value = recordData.ContainsKey("RCM") ? recordData["RCM"] : (object)DBNull.Value;
                    checkCmd.Parameters.Add(new OdbcParameter("ClaimType", OdbcType.VarChar)).Value = recordData.ContainsKey("Claim Type") ? recordData["Claim Type"] : (object)DBNull.Value;
                    checkCmd.Parameters.Add(new OdbcParameter("Business unit", OdbcType.VarChar)).Value = recordData.ContainsKey("Business unit") ? recordData["Business unit"] : (object)DBNull.Value;

                    int count = Convert.ToInt32(checkCmd.ExecuteScalar());

                    if (count > 0)
                    {
                        lblMessage.Text = "Duplicate Record Found";
                        return false; // Skip insert if duplicate
                    }
                }

                // Generate column list dynamically
                string columnList = string.Join(", ", columns.Select(c => $"[{c.Replace("]", "]]")}]"));
                // For a file whose columns are ECC code and Region, the statement becomes INSERT
                // INTO tracker_10 ([ECC code], [Region], [LASTEDITDATE], [INSERTEDDATE]) VALUES
                // (?, ?, GETDATE(), GETDATE()).
                string valueList = string.Join(", ", columns.Select(c => c == "LASTEDITDATE" || c == "INSERTEDDATE" ? "GETDATE()" : "?"));

                // Build parameterized insert query
                string query = $"INSERT INTO tracker_10 ({columnList}) VALUES ({valueList})";

                using (OdbcCommand cmd = new OdbcCommand(query, conn))
                {
                    // Add parameters individually
                    foreach (string col in columns)
                    {
                        // A parameter is added for each entry in the column list, in list order.
                        // An empty cell is sent as DBNull, so it stores NULL and not an empty
                        // string.
                        string value = recordData.ContainsKey(col) ? recordData[col] : null;

                        cmd.Parameters.Add(new OdbcParameter()
                        {
                            Value = !string.IsNullOrEmpty(value) ? value : (object)DBNull.Value
                        });
                    }

                    int rowsAffected = cmd.ExecuteNonQuery();

                    return rowsAffected > 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Updates the tracker_10 rows that match ECC code, Region, Business Unit and Claim Type,
        /// setting LASTEDITDATE to GETDATE() and every other non-excluded CSV column to the row's
        /// value. It returns true only when at least one row changed. Errors are logged and return
        /// false.
        /// </summary>
        private bool UpdateRecord(OdbcConnection conn, Dictionary<string, string> recordData, string recordId)
        {
            try
            {
                // Validate required fields for WHERE clause
                string[] requiredFields = new string[] { "ECC code", "Region", "Business unit", "Claim Type" };
                // These four fields are the row's key in the WHERE clause, so a missing or blank
                // one skips the row instead of running an UPDATE with a partial key.
                foreach (string field in requiredFields)
                {
                    if (!recordData.ContainsKey(field) || string.IsNullOrWhiteSpace(recordData[field]))
                    {
                        exp.WriteToLog("Update skipped", "Missing or empty required field: " + field);
                        return false;
                    }
                }

                // Updatable columns = keys other than those used in WHERE clause and metadata
                List<string> columns = recordData.Keys
                    .Where(k => k != "ECC code" && k != "Region" && k != "Business Unit" && k != "Claim Type" && k != "Operation" && k != "ActionType" && k != "RCM")
                    .ToList();

                // The exclusion above compares keys exactly and with case, so a key is dropped
                // only when it matches one of those spellings letter for letter. If nothing is
                // left to set, the row is skipped and logged.
                if (columns.Count == 0)
                {
                    exp.WriteToLog("Update skipped", "No fields to update.");
                    return false;
                }

                // Build SET clause dynamically
                List<string> setClauses = new List<string>();
                // Doubling any "]" keeps a header such as a]b inside a single bracketed name,
                // [a]]b].
                foreach (string col in columns)
                {
                    setClauses.Add($"[{col.Replace("]", "]]")}] = ?");
                }

                string setClause = string.Join(", ", setClauses);

                // WHERE clause with required key fields
                string updateQuery = $"UPDATE tracker_10 SET [LASTEDITDATE] = GETDATE(), {setClause} WHERE [ECC code] = ? AND [Region] = ? AND [Business Unit] = ? AND [Claim Type] = ?";

                // The SET parameters are added first and the four WHERE values last, matching the
                // order of the "?" marks. Blank or whitespace cells set the column to NULL.
                using (OdbcCommand cmd = new OdbcCommand(updateQuery, conn))
                {
                    // Add SET parameters
                    foreach (string col in columns)
                    {
                        string value = recordData.ContainsKey(col) ? recordData[col] : null;

                        cmd.Parameters.Add(new OdbcParameter()
                        {
                            Value = !string.IsNullOrWhiteSpace(value) ? value : (object)DBNull.Value
                        });
                    }

                    // Add WHERE clause parameters
                    cmd.Parameters.Add(new OdbcParameter() { Value = recordData["ECC code"] }); // ECC code for WHERE clause
                    // These lookups use the exact key spellings. The required-field check above
                    // has already shown that each one is present.
                    cmd.Parameters.Add(new OdbcParameter() { Value = recordData["Region"] }); // Region for WHERE clause
                    cmd.Parameters.Add(new OdbcParameter() { Value = recordData["Business unit"] }); // Business Unit for WHERE clause
                    cmd.Parameters.Add(new OdbcParameter() { Value = recordData["Claim Type"] }); // Claim Type for WHERE clause

                    // Execute update
                    int rowsAffected = cmd.ExecuteNonQuery();

                    if (rowsAffected == 0)
                    {
                        exp.WriteToLog("Update attempted", "No matching row found for ECC code: " + recordData["ECC code"]);
                    }

                    // A row with no match counts as a failure, and the ECC code is written to the
                    // log.
                    return rowsAffected > 0;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Error updating record", ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Copies the matching tracker_10 rows into Tracker_10_History and then deletes them, in
        /// one transaction. It commits only when the delete removed at least one row, and any
        /// exception rolls back and returns false.
        /// </summary>
        private bool DeleteRecord(OdbcConnection conn, Dictionary<string, string> recordData, string recordId)
        {
            OdbcTransaction transaction = null;
            try
            {

                // Each non-empty key cell adds one condition. A row with ECC code E1, Region
                // North, an empty Business unit and Claim Type X gives " WHERE 1=1 AND [ECC code]
                // = ? AND [Region] = ? AND [Claim Type] = ?" with three parameters in that order.
                string whereClause = " WHERE 1=1"; // Start with true to build a dynamic WHERE clause
                List<OdbcParameter> parameters = new List<OdbcParameter>();

                // Append conditions dynamically based on the provided recordData
                if (recordData.ContainsKey("ECC code") && !string.IsNullOrWhiteSpace(recordData["ECC code"]))
                {
                    whereClause += " AND [ECC code] = ?";
                    parameters.Add(new OdbcParameter() { DbType = DbType.String, Value = recordData["ECC code"] });
                }

                if (recordData.ContainsKey("Region") && !string.IsNullOrWhiteSpace(recordData["Region"]))
                {
                    whereClause += " AND [Region] = ?";
                    parameters.Add(new OdbcParameter() { DbType = DbType.String, Value = recordData["Region"] });
                }

                if (recordData.ContainsKey("Business unit") && !string.IsNullOrWhiteSpace(recordData["Business unit"]))
                {
                    whereClause += " AND [Business unit] = ?";
                    parameters.Add(new OdbcParameter() { DbType = DbType.String, Value = recordData["Business unit"] });
                }

                if (recordData.ContainsKey("Claim Type") && !string.IsNullOrWhiteSpace(recordData["Claim Type"]))
                {
                    whereClause += " AND [Claim Type] = ?";
                    parameters.Add(new OdbcParameter() { DbType = DbType.String, Value = recordData["Claim Type"] });
                }

                // Abort if no valid delete conditions
                if (parameters.Count == 0)
                {
                    // Without any condition the WHERE clause would match the whole table, so the
                    // row is refused before a transaction starts.
                    return false;
                }
                // The archive and the delete share this transaction, so rows are never removed
                // from tracker_10 unless their copies are added to the history table too, or the
                // other way round.
                transaction = conn.BeginTransaction();

                // Step 1: Archive rows to the history table before deleting
                string archiveQuery = $@"
        INSERT INTO Tracker_10_History (
            [ECC code], [BDI JDE Code], [Name of the RDS], [Region], [Business unit],
            [Registered email id of CP], [Claim Type], [Claim Coordinator], [CC ID],
            [sales coordinator], [ASM], [ASM ID], [BM], [BM ID], [RSM], [RSM ID],
            [NSM], [NSM ID], [RCM], [RCM ID],
            [Claim Coordinator email ID], [sales coordinator email id], [ASM email ID],
            [BM email ID], [RSM email ID], [NSM email ID], [RCM email ID],
            [CREATIONDATE], [LASTEDITDATE],
            [INSERTEDDATE], [IsDelete]
        )
        SELECT 
            [ECC code], [BDI JDE Code], [Name of the RDS], [Region], [Business unit],
            [Registered email id of CP], [Claim Type], [Claim Coordinator], [CC ID],
            [sales coordinator], [ASM], [ASM ID], [BM], [BM ID], [RSM], [RSM ID],
            [NSM], [NSM ID], [RCM], [RCM ID],
            [Claim Coordinator email ID], [sales coordinator email id], [ASM email ID],
            [BM email ID], [RSM email ID], [NSM email ID], [RCM email ID],
            [CREATIONDATE], [LASTEDITDATE],
            GETDATE(), [IsDelete]
        FROM tracker_10" + whereClause;

                // The history copy takes all 27 data columns, CREATIONDATE, LASTEDITDATE and
                // IsDelete from the source row, and stores GETDATE() in INSERTEDDATE as the
                // archive time.
                using (OdbcCommand archiveCmd = new OdbcCommand(archiveQuery, conn, transaction))
                {
                    // Each command gets its own copies of the parameters, because an OdbcParameter
                    // can belong to only one parameter collection. Adding the same objects to a
                    // second command would throw.
                    archiveCmd.Parameters.AddRange(CloneParameters(parameters).ToArray());
                    archiveCmd.ExecuteNonQuery();
                }

                // Step 2: Perform the delete
                string deleteQuery = $"DELETE FROM tracker_10" + whereClause;

                using (OdbcCommand deleteCmd = new OdbcCommand(deleteQuery, conn, transaction))
                {
                    deleteCmd.Parameters.AddRange(CloneParameters(parameters).ToArray());

                    // The delete uses the same WHERE text and values as the archive step, so it
                    // removes exactly the rows that were just copied.
                    int rowsAffected = deleteCmd.ExecuteNonQuery();
                    if (rowsAffected > 0)
                    {
                        transaction.Commit();
                        return true;
                    }
                    else
                    {
                        // Rolling back when nothing was deleted also undoes the archive insert,
                        // which matched no rows either.
                        transaction.Rollback();
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                // An error from the rollback itself, for example when the connection is already
                // broken, is ignored so the method still returns false.
                try { if (transaction != null) transaction.Rollback(); } catch (Exception) { }
                return false;
            }
        }

        // Cloning ODBC parameters so they can be reused
        private List<OdbcParameter> CloneParameters(List<OdbcParameter> originalParams)
        {
            // Only DbType and Value are copied. The originals here carry no name or size, so
            // nothing else is needed.
            List<OdbcParameter> clonedParams = new List<OdbcParameter>();
            foreach (var p in originalParams)
            {
                var clone = new OdbcParameter()
                {
                    DbType = p.DbType,
                    Value = p.Value
                };
                clonedParams.Add(clone);
            }
            return clonedParams;
        }
        // Preview button click handler
        protected void btnPreview_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                //List to store selected channel partner Ids
                List<string> selectedChannelPartners = lstChannelPartner.Items.Cast<ListItem>()
                                                .Where(i => i.Selected)
                                                .Select(i => i.Value)
                                                .ToList();
                // The quarter key joins the title-cased last month of the stored quarter with
                // yesterday's year. "OCT,NOV,DEC" gives "Dec-" plus that year. If the label was
                // never set, the ViewState read throws and the catch shows the error.
                DateTime date = DateTime.Now.AddDays(-1);
                string rawQtr = ViewState["NOCQtrMonth"].ToString(); // e.g., "OCT,NOV,DEC"
                string lastMonth = rawQtr.Split(',').Last().Trim();   // "DEC"
                string NOCqtr = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(lastMonth.ToLower()) + "-" + date.Year;

                // Between 1 and 20 partners must be selected, and the same limits are checked
                // again in btnSendLink_Click.
                if (selectedChannelPartners.Count == 0)
                {
                    lblResendMessage.Text = "Please select at least one Channel Partner.";
                    lblResendMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                if (selectedChannelPartners.Count > 20)
                {
                    lblResendMessage.Text = "You can select up to 20 Channel Partners only.";
                    lblResendMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                // One placeholder per selected channel partner
                string selectedIds = string.Join(",", selectedChannelPartners.Select(id => "?"));

                string previewQuery = "";
                // Link type "1" previews the partners' tracker_10 rows. Type "2" previews their
                // NOC master and detail rows for the quarter where neither the claim coordinator
                // nor the approver has replied.
                if (ddlLinkType.SelectedValue == "1")
                {
                    // Query for NOC table
                    previewQuery = $@"SELECT [ID], [ECC code], [BDI JDE Code], [Name of the RDS], [Region], [Business unit], [Registered email id of CP], [Claim Type], [Claim Coordinator], [CC ID], [sales coordinator], [ASM], [ASM ID], [BM], [BM ID], [RSM], [RSM ID], [NSM], [NSM ID], [RCM], [RCM ID], [Claim Coordinator email ID], [sales coordinator email id], [ASM email ID], [BM email ID], [RSM email ID], [NSM email ID], [RCM email ID] FROM tracker_10 WHERE [ECC code] IN ({selectedIds})";

                }
                else if (ddlLinkType.SelectedValue == "2")
                {
                    // Query for NonObjectionCertificateMaster and NonObjectionCertificateDetails tables
                    previewQuery = $@"SELECT Distributor, nocm.ERPCode, Region, nocd.Business, ClaimStatus, ClaimMonth, ClaimYear, ClaimType, Party, ClaimAmount, DistributorRemarks, ASM_Name, ASM_EmailId, BM_Name, BM_EmailId, RSM_Name, RSM_EmailId, NSM_Name, NSM_EmailId, ClaimCoordinator, ClaimCoordinatorEmailId, RCM_Name, RCM_EmailId, NOC_Status, NOC_SendDatetime, NOC_SendDateTimeByDistributor, Amount, IsDistributorReplyNOC, NOC_Qtr FROM NonObjectionCertificateMaster nocm JOIN NonObjectionCertificateDetails nocd ON nocm.id = nocd.NOCMasterId WHERE nocm.ERPCode IN ({selectedIds}) AND NOC_Qtr = ? AND IsClaimCoordinatorReplyNOC = 0 AND IsApproverReplyNOC = 0";
                }

                DataTable dt = new DataTable();
                string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                using (OdbcConnection conn = new OdbcConnection(connectionString))
                {
                    conn.Open();
                    OdbcDataAdapter adapter = new OdbcDataAdapter(previewQuery, conn);
                    // The ECC codes are bound first, in selection order, to fill the IN list. Type
                    // "2" then adds the quarter last because its "?" comes after the IN list.
                    foreach (string id in selectedChannelPartners)
                    {
                        adapter.SelectCommand.Parameters.Add(new OdbcParameter("ECC", OdbcType.VarChar)).Value = id;
                    }
                    if (ddlLinkType.SelectedValue == "2")
                    {
                        adapter.SelectCommand.Parameters.Add(new OdbcParameter("NOC_Qtr", OdbcType.VarChar)).Value = NOCqtr;
                    }
                    adapter.Fill(dt);
                }

                // The grid's visibility is set by Page_Load from the active panel, so binding here
                // only supplies the rows.
                gvSelectedPreview.DataSource = dt;
                gvSelectedPreview.DataBind();
            }
            catch (Exception ex)
            {
                lblResendMessage.Text = "Error generating preview: " + ex.Message;
                lblResendMessage.ForeColor = System.Drawing.Color.Red;
            }
        }
        // Send Link button click handler
        protected void btnSendLink_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The same ConnectionString setting is used for the direct ODBC commands and for the
            // NonObjectionCertificate object.
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The quarter key is worked out as in btnPreview_Click, but before the try block, so a
            // missing ViewState value here is not handled by this method's catch.
            DateTime date = DateTime.Now.AddDays(-1);
            string rawQtr = ViewState["NOCQtrMonth"].ToString(); // e.g., "OCT,NOV,DEC"
            string lastMonth = rawQtr.Split(',').Last().Trim();   // "DEC"
            string NOCqtr = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(lastMonth.ToLower()) + "-" + date.Year;

            try
            {
                // The selection limits are checked with the selected indices before any codes are
                // collected.
                if (lstChannelPartner.GetSelectedIndices().Length == 0)
                {
                    lblResendMessage.Text = "Please select at least one Channel Partner.";
                    lblResendMessage.ForeColor = Color.Red;
                    return;
                }

                if (lstChannelPartner.GetSelectedIndices().Length > 20)
                {
                    lblResendMessage.Text = "You can select a maximum of 20 Channel Partners.";
                    lblResendMessage.ForeColor = Color.Red;
                    return;
                }

                List<string> selectedChannelPartners = new List<string>();
                foreach (ListItem item in lstChannelPartner.Items)
                {
                    if (item.Selected)
                        selectedChannelPartners.Add(item.Value);
                }
                // The codes are joined with commas and no spaces. Link type "1" sends them to the
                // stored procedure as one string, and link type "2" splits them again to build its
                // IN list.
                string selectedIds = String.Join(",", selectedChannelPartners.ToArray());

                // Variables for DB operations
                string query = string.Empty;
                string email = string.Empty;
                bool Val = false;
                // Build SQL query based on selected link type
                NonObjectionCertificateCL.NonObjectionCertificate obj = new NonObjectionCertificate(connectionString);
                try
                {
                    using (OdbcConnection conn = new OdbcConnection(connectionString))
                    {
                        conn.Open();

                        if (ddlLinkType.SelectedValue == "1")
                        {
                            // The procedure runs once for the whole comma-joined list before any
                            // mail goes out. If it fails, the catch below stops the method and
                            // sends nothing.
                            query = "Exec prMoveNOCHistoryData ?";
                            using (OdbcCommand cmd = new OdbcCommand(query, conn))
                            {
                                cmd.Parameters.Add(new OdbcParameter("ERPCodes", OdbcType.VarChar)).Value = selectedIds;
                                // A timeout of 0 makes the command wait as long as the procedure
                                // takes, without the default limit.
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                                exp.WriteToLog("ResendNOCLink ### After execute procedure", query);
                            }

                            // Both branches call SendPendingNOCMailToDistributor once for each
                            // selected code. The many-code branch trims each code first and logs
                            // it.
                            if (selectedChannelPartners.Count > 1)
                            {
                                foreach (string erpCode in selectedChannelPartners)
                                {
                                    exp.WriteToLog("ResendNOCLink ### Sending for ERPCode", erpCode);
                                    obj.SendPendingNOCMailToDistributor(erpCode.Trim());
                                }
                            }
                            else
                            {
                                string singleERPCode = selectedChannelPartners.FirstOrDefault();
                                exp.WriteToLog("ResendNOCLink ### Single ERPCode", singleERPCode);
                                obj.SendPendingNOCMailToDistributor(singleERPCode);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("Error in ResendNOCLink", ex.ToString());
                    lblResendMessage.Text = "Error while processing data, please contact admin.";
                    lblResendMessage.ForeColor = Color.Red;
                    return;
                }
                // Handle or log additional links
                try
                {
                    // Link type "2" sends a submission mail for every selected code together. It
                    // stops first if any of them already has both the approver and the claim
                    // coordinator reply flags set for the quarter.
                    if (ddlLinkType.SelectedValue == "2")
                    {
                        if (Session["LoginId"] != null)
                        {
                            email = (string)Session["LoginId"];
                        }
                        using (OdbcConnection conn = new OdbcConnection(connectionString))
                        {
                            conn.Open();

                            // Splitting the joined string gives back the selected codes in order,
                            // and one "?" is made for each, followed by a last "?" for the
                            // quarter.
                            string[] erpCodes = selectedIds.Split(',');
                            string[] placeholders = new string[erpCodes.Length];
                            for (int i = 0; i < erpCodes.Length; i++)
                            {
                                placeholders[i] = "?";
                            }
                            string filter = String.Join(",", placeholders);

                            string query1;
                            query1 = "SELECT COUNT(*) FROM NonObjectionCertificateMaster WHERE ERPCode IN (" + filter + ") AND IsApproverReplyNOC = 1 AND IsClaimCoordinatorReplyNOC = 1 AND NOC_Qtr = ? ";
                            using (OdbcCommand cmd = new OdbcCommand(query1, conn))
                            {
                                foreach (string erpCode in erpCodes)
                                {
                                    cmd.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = erpCode.Trim();
                                }
                                cmd.Parameters.Add(new OdbcParameter("NOC_Qtr", OdbcType.VarChar)).Value = NOCqtr;

                                int count = Convert.ToInt32(cmd.ExecuteScalar());
                                // If even one selected code has already been replied to, no mail
                                // is sent for any of them, and the codes are not added to the sent
                                // list.
                                if (count > 0)
                                {
                                    lblResendMessage.Text = "Already replied.";
                                    lblResendMessage.ForeColor = Color.Red;
                                    return;
                                }
                            }
                            NonObjectionCertificateCL.ReplyJSON replyJson;
                            replyJson = new ReplyJSON();
                            // ERPCode carries all selected codes as one comma-joined string.
                            // LoginId is empty when the session has no LoginId.
                            replyJson.ERPCode = selectedIds;
                            replyJson.ResponseType = 2;
                            replyJson.LoginId = email;

                            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - Called NonObjectionCertificate dll - ");

                            // The result is only written to the log. The success message below is
                            // shown whatever the call returns.
                            Val = obj.SendMailOnNOCSubmission(replyJson);

                            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - Value of  - " + Val);
                        }
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("Error in ResendNOCLink", ex.ToString());
                    lblResendMessage.Text = "Error while processing data, please contact admin.";
                    lblResendMessage.ForeColor = Color.Red;
                    return;
                }

                // This is reached after either link type finishes without an exception or an early
                // return.
                lblResendMessage.Text = "Link sent successfully.";
                lblResendMessage.ForeColor = Color.Green;

                // Update session and rebind dropdown
                if (Session["SentECCCodes"] == null)
                    Session["SentECCCodes"] = new List<string>();

                // Except leaves out codes already in the list, and it also collapses repeats
                // within the selection, so each code is stored only once. The list is created on
                // the first send in the session.
                List<string> sentIds = (List<string>)Session["SentECCCodes"];
                sentIds.AddRange(selectedChannelPartners.Except(sentIds));
                Session["SentECCCodes"] = sentIds;

                // The rebind leaves the codes just sent out of the partner list for the rest of
                // the session, unless the last import action stored in session was INSERT or
                // UPDATE, in which case only the SQL NOT IN condition filters them.
                BindECCDropDown();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("btnSendLink_Click Error:", ex.Message);
                lblResendMessage.Text = "An error occurred while sending the link.";
                lblResendMessage.ForeColor = Color.Red;
            }
        }
        // Validate data rows with specific function for each action type
        private List<ValidationError> ValidateDataRows(string[] headers, string[] lines)
        {
            // Checks each data row by its ActionType and returns one ValidationError for each row
            // with problems. An empty list means every row passed. No database access happens
            // here.
            List<ValidationError> errors = new List<ValidationError>();

            for (int i = 1; i < lines.Length; i++) // Start from 1 to skip header
            {
                string[] values = ParseCsvLine(lines[i]);
                // The key cells are copied into the error object before checking, so the grid
                // shows what the row held even when the cells are blank.
                ValidationError error = new ValidationError
                {
                    RowNumber = i + 1, // Line number in the file
                    ECCcode = GetValueByHeader(headers, values, "ECC code"),
                    NameoftheRDS = GetValueByHeader(headers, values, "Name of the RDS"),
                    Region = GetValueByHeader(headers, values, "Region"),
                    Businessunit = GetValueByHeader(headers, values, "Business unit"),
                    RegisteredemailidofCP = GetValueByHeader(headers, values, "Registered email id of CP"),
                    ClaimType = GetValueByHeader(headers, values, "Claim Type"),
                    ClaimCoordinator = GetValueByHeader(headers, values, "Claim Coordinator"),
                    CCiD = GetValueByHeader(headers, values, "CC iD"),
                    ActionType = GetValueByHeader(headers, values, "ActionType")

                };

                List<string> rowErrors = new List<string>();

                // Validate ActionType
                string actionType = GetValueByHeader(headers, values, "ActionType");
                // A missing ActionType header and an empty cell give the same message, because
                // GetValueByHeader returns "" for both.
                if (string.IsNullOrWhiteSpace(actionType))
                {
                    rowErrors.Add("ActionType is required");
                }
                else
                {
                    actionType = actionType.Trim().ToUpper();
                    // An unknown value is reported upper-cased and trimmed, for example "Found:
                    // 'ADD'".
                    if (!validActionTypes.Contains(actionType))
                    {
                        rowErrors.Add($"ActionType must be one of: {string.Join(", ", validActionTypes)}. Found: '{actionType}'");
                    }
                    else
                    {
                        // Validate based on ActionType
                        if (actionType == "INSERT")
                        {
                            // All missing INSERT fields are reported in one message, such as
                            // "Region, Claim Type are required for INSERT operation."
                            List<string> missingFields = ValidateRequiredFields(headers, values, insertRequiredFields);
                            if (missingFields.Count > 0)
                            {
                                rowErrors.Add($"{string.Join(", ", missingFields)} are required for INSERT operation.");
                            }
                        }
                        else if (actionType == "UPDATE")
                        {
                            List<string> missingFields = ValidateRequiredFields(headers, values, updateRequiredFields);
                            if (missingFields.Count > 0)
                            {
                                rowErrors.Add($"{string.Join(", ", missingFields)} are required for UPDATE operation.");
                            }
                        }
                        else if (actionType == "DELETE")
                        {
                            // DELETE rows use their own rule method, which adds its messages
                            // directly to rowErrors.
                            ValidateDeleteOperation(headers, values, rowErrors);
                        }
                    }
                }

                // A row with several problems becomes one entry whose messages are joined with ";
                // ".
                if (rowErrors.Count > 0)
                {
                    error.ErrorMessage = string.Join("; ", rowErrors);
                    errors.Add(error);
                }
            }

            return errors;
        }
        /// <summary>
        /// Returns the names of the listed fields whose cell is missing or blank, in the order the
        /// array lists them. An empty result means all are filled.
        /// </summary>
        private List<string> ValidateRequiredFields(string[] headers, string[] values, string[] requiredFields)
        {
            List<string> missingFields = new List<string>();

            foreach (string fieldName in requiredFields)
            {
                string value = GetValueByHeader(headers, values, fieldName);
                if (string.IsNullOrWhiteSpace(value))
                {
                    missingFields.Add(fieldName);
                }
            }

            return missingFields;
        }
        /// <summary>
        /// Adds messages to errors for a DELETE row. ECC code is required, and Region and RCM must
        /// be either both filled or both empty.
        /// </summary>
        private void ValidateDeleteOperation(string[] headers, string[] values, List<string> errors)
        {
            string ECCcode = GetValueByHeader(headers, values, "ECC code");
            string region = GetValueByHeader(headers, values, "Region");
            string rcm = GetValueByHeader(headers, values, "RCM");

            // For DELETE with ActionType=DELETE, ECCcode is always required
            if (string.IsNullOrWhiteSpace(ECCcode))
            {
                errors.Add("ECCcode is required for DELETE operation");
                return;
            }

            // Rule: If ECCcode is provided
            // - Either all three fields (ECCcode, region, rcm) must be provided, OR
            // - Only ECCcode should be provided (region and rcm should be empty)
            bool hasAllFields = !string.IsNullOrWhiteSpace(region) && !string.IsNullOrWhiteSpace(rcm);
            bool hasOnlyECC = string.IsNullOrWhiteSpace(region) && string.IsNullOrWhiteSpace(rcm);

            // Exactly one of Region and RCM is filled here, so only one of the two branches below
            // adds a message. Both branches add the same text, and the user gets it once.
            if (!hasAllFields && !hasOnlyECC)
            {
                if (string.IsNullOrWhiteSpace(region))
                    errors.Add("For specific record deletion, both Region and RCM must be provided along with ECCcode");

                if (string.IsNullOrWhiteSpace(rcm))
                    errors.Add("For specific record deletion, both Region and RCM must be provided along with ECCcode");
            }
        }
        // Helper method to get a value by its header name
        private string GetValueByHeader(string[] headers, string[] values, string headerName)
        {
            // Finds the first header equal to the name, ignoring case. It returns "" when the
            // header is missing or the row has fewer cells than that index, and otherwise the
            // trimmed cell.
            int index = Array.FindIndex(headers, h => h.Equals(headerName, StringComparison.OrdinalIgnoreCase));
            return (index >= 0 && index < values.Length) ? (values[index]?.Trim() ?? "") : "";
        }

        // Helper method to parse CSV line handling quotes and commas
        private string[] ParseCsvLine(string line)
        {
            // Splits one CSV line on commas outside double quotes and trims each field. For
            // a,"b,c", d the result is ["a", "b,c", "d"]. An empty line gives one empty field, and
            // a trailing comma adds an empty last field.
            List<string> values = new List<string>();
            bool inQuotes = false;
            StringBuilder currentField = new StringBuilder();

            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];

                // Each quote flips the quoted state and is not kept, so a doubled quote inside a
                // quoted field disappears instead of becoming a literal quote character.
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (c == ',' && !inQuotes)
                {
                    // Trimming happens after the quotes are removed, so spaces inside quotes at
                    // the edge of a field are trimmed as well.
                    values.Add(currentField.ToString().Trim());
                    currentField.Clear();
                }
                else
                {
                    currentField.Append(c);
                }
            }

            // Add the last field
            values.Add(currentField.ToString().Trim());

            return values.ToArray();
        }
    }
}
