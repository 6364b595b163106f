/*
 * A page for choosing distributors and starting a bulk import through a stored procedure, with the
 * Settings row 'BlockImportingProcess' acting as a shared busy flag. Page_Load first checks the
 * user's right to this URL over ODBC, and a denial sets isAccessDenied so that both button
 * handlers return at once. A search fills two grids from the same list procedure with different
 * status codes. Start importing gathers ticked IDs, sets the flag to "1", runs the import
 * procedure, resets the flag to "0" and rebinds the grids. Row binding, the status label and the
 * start handler all read the flag and disable the inputs while it is "1".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Profile;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Drawing;
using System.Collections.Generic;
using ASP;


namespace pridaTia
{
    /// <summary>
    /// Code-behind for the bulk import page; it also implements IRequiresSessionState, so
    /// Session["LoginId"] can be read in Page_Load.
    /// </summary>
    public class IFIBulkImport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField HiddenField1;
        
        protected global::System.Web.UI.WebControls.HiddenField isDistSelected;
        
        protected global::System.Web.UI.WebControls.TextBox txtSearch;
        
        protected global::System.Web.UI.WebControls.Button btnGetDetails;
        
        protected global::System.Web.UI.WebControls.Button btnStartImporting;
        
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox chkShowGridView1;
        
        protected global::System.Web.UI.WebControls.Label lblImportingStatus;
        
        protected global::System.Web.UI.UpdatePanel updatePanelImportingStatus;
        
        protected global::System.Web.UI.WebControls.Label lblDataNotFound;
        
        protected global::System.Web.UI.WebControls.Panel panelHeading1;
        
        protected global::System.Web.UI.WebControls.GridView gridView;
        
        protected global::System.Web.UI.WebControls.Panel gridPanel;
        
        protected global::System.Web.UI.WebControls.Panel panelHeading2;
        
        protected global::System.Web.UI.WebControls.GridView gridView1;
        
        protected global::System.Web.UI.WebControls.Panel gridPanel1;
        
        
        
        /// <summary>
        /// Typed access to the request's profile; the cast throws if Context.Profile is of another
        /// type.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Typed access to the running application object, cast in the same way as Profile.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        /// <summary>
        /// Handler for the ucId control's Init event, which ASP.NET raises before the page's Load
        /// event and so before Page_Load runs.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e) {
            ucId.Redirect();
        }

        private string strLoginId;
        /// <summary>
        /// Logger used by every catch block and by Page_Load through WriteToLog(label, detail).
        /// </summary>
        Export exp = new Export();

        /// <summary>
        /// SqlClient connection string used by all data and flag queries; the access check in
        /// Page_Load uses the separate "ConnectionString" setting with ODBC.
        /// </summary>
        private string strConnectionString =
        System.Configuration.ConfigurationManager.AppSettings["ConnectionString1"];

        /// <summary>
        /// Filled by btnGetDetails_Click from the DistributorId column of the first list, and read
        /// by btnStartImporting_Click when select-all is ticked.
        /// </summary>
        private List<string> searchedDistributorIds = new List<string>();

        private List<string> selectedDistributors = new List<string>();

        /// <summary>
        /// Chooses the login page used on a failed access check; a missing setting converts to
        /// false, and text other than true or false throws while the page object is built.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        private OdbcConnection conUrl;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;
        /// <summary>
        /// Set when the user lacks rights to this page, so that the click handlers skip their work
        /// for the rest of the request.
        /// </summary>
        private bool isAccessDenied;
        #region used for apply accessibility of page in core setting
        /// <summary>
        /// Checks access and then prepares the first render. A failure in the check sends the user
        /// to the login page chosen by IsOktaLogin.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // ODBC connection for the two access queries, opened here and closed once both
                // have run.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath has its slashes stripped below before being matched to
                // CONTROLMASTER.Url, so "/IFIBulkImport.aspx" is compared as "IFIBulkImport.aspx".
                string strUrlCm = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user has an access-rights entry for the first
                // control registered with this URL.
                string strQueryCm = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(strQueryCm, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];

                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = (strUrlCm.Replace("/", ""));

                string strQueryUrl = "select Id from CONTROLMASTER where Url = ?";
                cmdUrl = new OdbcCommand(strQueryUrl, conUrl);

                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = (strUrlCm.Replace("/", ""));

                // Access is denied only when the page is registered in CONTROLMASTER and the user
                // has no rights to it; an unregistered page stays open to everyone. ExecuteScalar
                // gives null when a query returns no row.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false does not end the thread, so CompleteRequest skips the
                    // remaining pipeline, and the flag stops the click handlers that still run in
                    // this request.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                }
                conUrl.Close();
                exp.WriteToLog("CustomerLink.aspx.cs :Page Load ", "");
            }
            catch (Exception err)
            {
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("CustomerLink.aspx.cs :Page Load ", err.ToString());
            }

            #region actual work done in page load 
            // This part runs even after an access denial above, because that redirect lets the
            // request continue.
            strLoginId = (string)Session["LoginId"];
            if (!IsPostBack)
            {
                // Runs before the flag check below and may enable the start button when importing
                // is not blocked and isDistSelected is not "0".
                UpdateImportingStatusLabel();
                string importingStatusQuery = "SELECT Name FROM Settings WHERE id = 'BlockImportingProcess'";
                string importingStatus = GetImportingStatus(importingStatusQuery);

                // The flag value "1" means an import is running; the grid rows are disabled so
                // nothing can be ticked.
                if (importingStatus == "1")
                {
                    btnStartImporting.Enabled = false;
                    foreach (GridViewRow row in gridView.Rows)
                    {
                        CheckBox checkBox = (CheckBox)row.FindControl("checkbox");
                        checkBox.Enabled = false;
                    }

                }
                // Leaves the start button disabled on first load, whatever the status call above
                // set, until a later postback enables it.
                btnStartImporting.Enabled = false;
            }
            #endregion
        }
        #endregion
        #region using for getting data
        /// <summary>
        /// Loads both distributor lists, either for the distributor found by the search text or for
        /// all distributors when the box is empty, and shows or hides the grids and messages to
        /// match.
        /// </summary>
        protected void btnGetDetails_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Text is trimmed, so a box holding only spaces counts as empty and lists all
                // distributors.
                string searchQuery = txtSearch.Text.Trim();
                DataTable dataTable = null;
                DataTable dataTable1 = null;


                if (!string.IsNullOrEmpty(searchQuery))
                {
                    // HiddenField1 is read by gridView_RowDataBound while DataBind runs below, so
                    // it must be set first; a value of "1" disables the select-all header box
                    // during a search.
                    HiddenField1.Value = "1";


                    // Only one ID is used even when the prefix matches several distributors; an
                    // empty result leaves both tables null, which shows "Data not found".
                    string distributorId = GetDistributorId(searchQuery);

                    if (!string.IsNullOrEmpty(distributorId))
                    {
                        dataTable = GetDataFromDatabase(distributorId);
                        dataTable1 = GetDataFromDatabase2(distributorId);
                    }
                }
                else
                {
                    HiddenField1.Value = "0";

                    // With no search, the default empty distributorId is passed so the procedure
                    // receives an empty string.
                    dataTable = GetDataFromDatabase();
                    dataTable1 = GetDataFromDatabase2();

                }



                // Check if dataTable has rows

                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    gridView.DataSource = dataTable;
                    gridView.DataBind();

                    // Field<int> throws if the DistributorId column is not an integer; the IDs are
                    // kept as strings for the import call.
                    searchedDistributorIds = dataTable.AsEnumerable().Select(row => row.Field<int>("DistributorId").ToString()).ToList();

                    gridPanel.Visible = true;
                    panelHeading1.Visible = true;
                    lblDataNotFound.Visible = false;
                    // isDistSelected tells UpdateImportingStatusLabel whether the start button may
                    // be enabled.
                    isDistSelected.Value = "1";
                }
                else
                {
                    gridPanel.Visible = false;
                    panelHeading1.Visible = false;
                    lblDataNotFound.Text = "Data not found";
                    btnStartImporting.Enabled = false;
                    isDistSelected.Value = "0";
                    lblDataNotFound.ForeColor = Color.Red;

                    lblDataNotFound.Visible = true;
                }

                // If the first list has rows and the second is empty, the button is disabled in
                // the else branch and then enabled again by UpdateImportingStatusLabel at the end
                // of this method, unless importing is blocked.
                if (dataTable1 != null && dataTable1.Rows.Count > 0)
                {
                    gridView1.DataSource = dataTable1;
                    gridView1.DataBind();
                    // The second grid is bound whatever the checkbox says, but it is shown only
                    // when chkShowGridView1 is ticked.
                    gridPanel1.Visible = chkShowGridView1.Checked;

                    panelHeading2.Visible = chkShowGridView1.Checked;

                    lblDataNotFound.Visible = false;
                    // UpdateImportingStatusLabel enables the button only when isDistSelected is
                    // not "0". An empty second list leaves it as the first list set it.
                    isDistSelected.Value = "1";
                }
                else
                {
                    // Hide gridPanel

                    gridPanel1.Visible = false;
                    // The second heading stays visible with the "Data not found" message even when
                    // there are no rows.
                    panelHeading2.Visible = true;
                    lblDataNotFound.Text = "Data not found";
                    btnStartImporting.Enabled = false;
                    lblDataNotFound.ForeColor = Color.Red;

                    // Show the error message

                    lblDataNotFound.Visible = true;
                }

                if (!chkShowGridView1.Checked)
                {
                    gridPanel1.Visible = false;
                }
                // Runs last so that the busy flag has the final say on the start button after both
                // branches above.
                UpdateImportingStatusLabel();

            }
            catch (Exception ex)
            {


                ShowErrorMessage("An error occurred while retrieving data from the database.");
                exp.WriteToLog("IFIBulkImport.aspx.cs: In btnGetDetails_Click(): ", ex.ToString());
                // The message is set before the exception is rethrown to the caller.
                throw; // Rethrow the exception to be caught in a higher level if needed
            }
        }

        #endregion
        #region importing action when done on button click

        /// <summary>
        /// Collects the chosen distributor IDs from the first grid and starts the import, unless
        /// the busy flag is set or more than five rows are ticked by hand.
        /// </summary>
        protected void btnStartImporting_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Never changes, so the start button always ends disabled after a run or a
                // rejected choice.
                bool isButtonEnabled = false;

                string statusQuery = "SELECT Name FROM Settings WHERE id = 'BlockImportingProcess'";
                string status = GetImportingStatus(statusQuery);
                // A run that is already in progress blocks this one; the grid and button are
                // disabled instead of the import starting.
                if (status == "1")
                {
                    ShowErrorMessage("Importing is Running...Please Try again after some time!!!");

                    foreach (GridViewRow row in gridView.Rows)
                    {
                        CheckBox checkBox = (CheckBox)row.FindControl("checkbox");
                        checkBox.Enabled = false;
                    }
                    // Disable the button and the grid
                    btnStartImporting.Enabled = false;
                    gridView.Enabled = false;

                }
                else
                {
                    // Without a header row there is no select-all box to read, so nothing is
                    // imported.
                    if (gridView.HeaderRow == null)
                    {
                        return;
                    }
                    List<string> distributorIds = new List<string>();

                    if (searchedDistributorIds.Count > 0)
                    {
                        // A select-all box that is ticked but disabled is treated as unticked, and
                        // only rows ticked one by one are collected.
                        CheckBox chkSelectAllHeader = (CheckBox)gridView.HeaderRow.FindControl("chkSelectAll");

                        if (chkSelectAllHeader.Checked && chkSelectAllHeader.Enabled)
                        {
                            distributorIds.AddRange(searchedDistributorIds);
                        }
                        else
                        {
                            foreach (GridViewRow row in gridView.Rows)
                            {
                                CheckBox checkBox = (CheckBox)row.FindControl("checkbox");

                                if (checkBox.Checked && checkBox.Enabled)
                                {
                                    // Reads the row's key from DataKeys by RowIndex, which counts
                                    // from the top of the current page; this needs DataKeyNames
                                    // set on the grid.
                                    string distributorId = gridView.DataKeys[row.RowIndex].Value.ToString();
                                    distributorIds.Add(distributorId);

                                }
                            }
                        }

                    }
                    else
                    {
                        CheckBox chkSelectAllHeader = (CheckBox)gridView.HeaderRow.FindControl("chkSelectAll");

                        if (chkSelectAllHeader.Checked && chkSelectAllHeader.Enabled)
                        {
                            // Select-all here collects every row on the current page only, not
                            // rows on other pages.
                            foreach (GridViewRow row in gridView.Rows)
                            {

                                string distributorId = gridView.DataKeys[row.RowIndex].Value.ToString();
                                distributorIds.Add(distributorId);
                            }
                        }
                        else
                        {
                            foreach (GridViewRow row in gridView.Rows)
                            {
                                CheckBox checkBox = (CheckBox)row.FindControl("checkbox");

                                if (checkBox.Checked && checkBox.Enabled)
                                {
                                    string distributorId = gridView.DataKeys[row.RowIndex].Value.ToString();
                                    distributorIds.Add(distributorId);

                                }
                            }
                        }
                    }


                    if (distributorIds.Count > 0)
                    {
                        CheckBox chkSelectAllHeader = (CheckBox)gridView.HeaderRow.FindControl("chkSelectAll");

                        // With select-all ticked, the five-row limit is skipped and
                        // ExecuteImportingFlow sends an empty ID string, which the procedure
                        // receives in place of a list.
                        if (chkSelectAllHeader.Checked)
                        {
                            // Execute the importing flow for all records

                            ExecuteImportingFlow(distributorIds);
                        }
                        else
                        {
                            // Example: six rows ticked by hand gives a count of 6, so the message
                            // is shown and no import runs; five or fewer go ahead.
                            if (distributorIds.Count > 5)
                            {
                                // Show error message: Maximum 5 records can be selected

                                ShowErrorMessage("Maximum 5 distributors can be selected at a time");

                                // Disable the button

                                btnStartImporting.Enabled = false;

                            }
                            else
                            {
                                // Execute the importing flow with the distributor IDs

                                ExecuteImportingFlow(distributorIds);
                            }
                        }

                        // Disable the button

                        btnStartImporting.Enabled = isButtonEnabled;

                        // Enable the grid
                        gridView.Enabled = true;


                    }
                }

            }
            catch (Exception ex)
            {
                // Errors rethrown from ExecuteImportingFlow land here as well, so this message
                // replaces the one set there.
                ShowErrorMessage("An error occurred while starting the importing process.");
                exp.WriteToLog("IFIBulkImport.aspx.cs: In btnStartImporting_Click(): ", ex.ToString());
                throw; // Rethrow the exception to be caught in a higher level if needed
            }
        }
        #endregion


        #region code for getting disttributor id on search
        /// <summary>
        /// Returns the first DistributorId whose name or ERP code starts with the search text, or
        /// an empty string when nothing matches. For example, "AB" matches "ABC Traders" and the
        /// code "AB12".
        /// </summary>
        private string GetDistributorId(string searchQuery)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(strConnectionString))
                {
                    string query = "SELECT DistributorId FROM PDistributor WHERE Distributor LIKE @SearchQuery + '%' OR ERPCode LIKE @SearchQuery + '%'";
                    SqlCommand command = new SqlCommand(query, connection);
                    command.Parameters.AddWithValue("@SearchQuery", searchQuery);
                    // A timeout of 0 makes the command wait without limit.
                    command.CommandTimeout = 0;
                    connection.Open();
                    object result = command.ExecuteScalar();
                    // ExecuteScalar returns only the first column of the first row, so with
                    // several matches the order chosen by the database decides which ID wins.
                    return result != null ? result.ToString() : string.Empty;
                }
            }
            catch (Exception ex)
            {
                // error logged;
                exp.WriteToLog("IFIBulkImport.aspx.cs: In GetDistributorId(): ", ex.ToString());


                throw new Exception("An error occurred while retrieving the distributor ID.", ex);

            }
        }
        #endregion

        #region code for getting data when didnt search any distributor to onload
        /// <summary>
        /// Loads the first list by calling PrIMP_GetDistributorsListForImport with status "1"; an
        /// empty distributorId is passed as an empty string, not as a NULL parameter.
        /// </summary>
        private DataTable GetDataFromDatabase(string distributorId = "")
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(strConnectionString))
                {
                    SqlCommand command = new SqlCommand("PrIMP_GetDistributorsListForImport", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@Status", "1");
                    command.Parameters.AddWithValue("@DistributorId", distributorId);
                    command.CommandTimeout = 0;
                    connection.Open();
                    SqlDataReader dataReader = command.ExecuteReader();
                    DataTable dataTable = new DataTable();
                    // DataTable.Load reads every row before the reader and connection are closed.
                    dataTable.Load(dataReader);
                    dataReader.Close();
                    return dataTable;
                }
            }
            catch (Exception ex)
            {
                // error logged;
                exp.WriteToLog("IFIBulkImport.aspx.cs: In GetDataFromDatabase() : ", ex.ToString());


                throw new Exception("An error occurred while retrieving data from the database.", ex);

            }
        }
        /// <summary>
        /// Same procedure as GetDataFromDatabase but with status "4"; this fills the second,
        /// optional grid.
        /// </summary>
        private DataTable GetDataFromDatabase2(string distributorId = "")
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(strConnectionString))
                {
                    SqlCommand command = new SqlCommand("PrIMP_GetDistributorsListForImport", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@Status", "4");
                    command.Parameters.AddWithValue("@DistributorId", distributorId);
                    command.CommandTimeout = 0;
                    connection.Open();
                    SqlDataReader dataReader = command.ExecuteReader();
                    DataTable dataTable = new DataTable();
                    dataTable.Load(dataReader);
                    dataReader.Close();
                    return dataTable;
                }
            }
            catch (Exception ex)
            {
                // error logged;
                exp.WriteToLog("IFIBulkImport.aspx.cs: In GetDataFromDatabase2() : ", ex.ToString());


                throw new Exception("An error occurred while retrieving data from the database.", ex);

            }
        }

        #endregion
        #region used for updating importing status and showing
        /// <summary>
        /// Shows the busy message and disables the start button while the flag is "1". Otherwise it
        /// hides the message and enables the button, provided the first list was not found empty.
        /// </summary>
        private void UpdateImportingStatusLabel()
        {
            try
            {
                string statusQuery = "SELECT Name FROM Settings WHERE id = 'BlockImportingProcess'";
                string status = GetImportingStatus(statusQuery);

                if (status == "1")
                {
                    lblImportingStatus.Text = "Importing is Running...Please Try again after some time!!!";
                    btnStartImporting.Enabled = false;
                    lblImportingStatus.Visible = true;
                }
                else
                {
                    lblImportingStatus.Text = "";
                    // isDistSelected is "0" only after a search whose first list was empty; any
                    // other value, including its first-load value, lets the button enable.
                    if(isDistSelected.Value != "0")
                    {
                        btnStartImporting.Enabled = true;
                    }
                    lblImportingStatus.Visible = false;
                }


                // Forces the status UpdatePanel to re-render during an asynchronous postback.
                updatePanelImportingStatus.Update();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("An error occurred while updating the importing status.");
                exp.WriteToLog("IFIBulkImport.aspx.cs: In UpdateImportingStatusLabel(): ", ex.ToString());
                throw; // Rethrow the exception to be caught in a higher level if needed
            }
        }
        #endregion

        #region logic for showing importing status internally
        /// <summary>
        /// Runs the given scalar query and returns its value as text. Both a missing row and a NULL
        /// value come back as an empty string, since DBNull converts to "".
        /// </summary>
        private string GetImportingStatus(string query)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(strConnectionString))
                {
                    SqlCommand command = new SqlCommand(query, connection);
                    command.CommandTimeout = 0;
                    connection.Open();
                    object result = command.ExecuteScalar();


                    // Callers compare the result with "1" and "0", so any other value, empty
                    // included, counts as not busy.
                    return result != null ? result.ToString() : string.Empty;



                }
            }
            catch (Exception ex)
            {
                // error logged;
                exp.WriteToLog("IFIBulkImport.aspx.cs: In GetImportingStatus(): ", ex.ToString());


                throw new Exception("An error occurred while retrieving the importing status.", ex);

            }
        }
        #endregion



        #region update status in settings table

        /// <summary>
        /// Writes the busy flag, "1" before an import and "0" after it. If no Settings row with
        /// that id exists, nothing is written and no error is raised.
        /// </summary>
        private void UpdateImportingStatus(string status)
        {
            try
            {
                string updateQuery = "UPDATE Settings SET Name = @Status WHERE id = 'BlockImportingProcess'";
                using (SqlConnection connection = new SqlConnection(strConnectionString))
                {
                    SqlCommand command = new SqlCommand(updateQuery, connection);
                    command.Parameters.AddWithValue("@Status", status);
                    command.CommandTimeout = 0;
                    connection.Open();
                    command.ExecuteNonQuery();
                }

                // Update the importing status panel
                updatePanelImportingStatus.Update();
            }
            catch (Exception ex)
            {
                // error logged;
                exp.WriteToLog("IFIBulkImport.aspx.cs: In UpdateImportingStatus(): ", ex.ToString());


                throw new Exception("An error occurred while updating the importing status.", ex);

            }
        }
        #endregion

        #region activating importing flow
        /// <summary>
        /// Runs the import procedure once for the chosen distributors and keeps the busy flag set
        /// to "1" for the whole call. The flag is reset to "0" both on success and in the catch
        /// block, so a failed run does not leave importing blocked.
        /// </summary>
        private void ExecuteImportingFlow(List<string> distributorIds)
        {
            try
            {


                // Update the importing status
                UpdateImportingStatus("1");
                updatePanelImportingStatus.Update();

                // An empty or null list skips the procedure but still resets the flag and
                // refreshes the page below.
                if (distributorIds != null && distributorIds.Count > 0)
                {
                    CheckBox chkSelectAllHeader = (CheckBox)gridView.HeaderRow.FindControl("chkSelectAll");

                    // The header box is read again here. When it is ticked, the list is ignored
                    // and an empty string goes to the procedure instead of IDs.
                    if (chkSelectAllHeader.Checked)
                    {
                        // Execute the stored procedure with an empty string for all records
                        string distributorIdsString = ""; // Empty string for all records
                        string storedProcedureName = "PrIMP_IMP00_ExecuteWinAltaTecingFlow";

                        using (SqlConnection connection = new SqlConnection(strConnectionString))
                        {
                            SqlCommand command = new SqlCommand(storedProcedureName, connection);
                            command.CommandType = CommandType.StoredProcedure;
                            command.Parameters.AddWithValue("@DistributorId", distributorIdsString);
                            command.Parameters.AddWithValue("@LoginId", strLoginId);
                            command.CommandTimeout = 0;
                            connection.Open();
                            command.ExecuteNonQuery();
                        }
                    }
                    else
                    {

                        // IDs are joined with commas only, so ["12","7"] is sent as "12,7".
                        string distributorIdsString = string.Join(",", distributorIds);


                        distributorIds.AddRange(selectedDistributors);

                        // Execute the stored procedure with the distributor IDs
                        string storedProcedureName = "PrIMP_IMP00_ExecuteWinAltaTecingFlow ";

                        using (SqlConnection connection = new SqlConnection(strConnectionString))
                        {
                            SqlCommand command = new SqlCommand(storedProcedureName, connection);
                            command.CommandType = CommandType.StoredProcedure;
                            command.Parameters.AddWithValue("@DistributorId", distributorIdsString);
                            command.Parameters.AddWithValue("@LoginId", strLoginId);
                            command.CommandTimeout = 0;
                            connection.Open();
                            command.ExecuteNonQuery();
                        }
                    }
                }

                // Reset only after ExecuteNonQuery returns, and with a timeout of 0 that call can
                // wait as long as the procedure runs.
                UpdateImportingStatus("0");
                updatePanelImportingStatus.Update();


                // Hide the icon

                ScriptManager.RegisterStartupScript(this, this.GetType(), "HideIconScript", "HideIcon();", true);

                // Run code after the stored procedure + flow is completed

                btnGetDetails_Click(null, null);

                string importingStatusQuery = "SELECT Name FROM Settings WHERE id = 'BlockImportingProcess'";
                string importingStatus = GetImportingStatus(importingStatusQuery);
                // The flag is read again and the success message appears only if it is still "0";
                // another run started in the meantime would suppress it.
                if (importingStatus == "0")
                {
                    ShowErrorMessage("Importing completed successfully");
                }

            }
            catch (Exception ex)
            {
                // error logged;
                exp.WriteToLog("IFIBulkImport.aspx.cs: In ExecuteImportingFlow()", ex.ToString());
                ShowErrorMessage("An error occurred while executing the importing flow.");
                // Update the importing status

                UpdateImportingStatus("0");
                updatePanelImportingStatus.Update();

                // The flag has already been reset, and the exception is rethrown to
                // btnStartImporting_Click.
                throw; // Rethrow the exception to be caught in a higher level if needed
            }
        }
        #endregion

        /// <summary>
        /// Success and error messages share one label; only the exact success text turns it green,
        /// and any other text is shown in red.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            lblDataNotFound.Text = message; // Set the error message text
            lblDataNotFound.Visible = true; // Show the error message
            if (lblDataNotFound.Text == "Importing completed successfully")
            {
                lblDataNotFound.ForeColor = Color.Green;
            }
            else
            {
                lblDataNotFound.ForeColor = Color.Red;
            }
        }
        #region Paging of the distributor grid
        /// <summary>
        /// Moves to the new page and then reruns the search handler, which rebinds both grids with
        /// the current search text.
        /// </summary>
        protected void gridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gridView.PageIndex = e.NewPageIndex;
            // Perform any necessary operations to update the GridView's data source
            btnGetDetails_Click(sender, e);
        }
        #endregion


        /// <summary>
        /// Sets up the checkboxes on each row as the grid binds, and locks them while an import is
        /// running. The flag is read from the database on every call, so each bound row, header
        /// included, costs one query.
        /// </summary>
        protected void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            string importingStatusQuery = "SELECT Name FROM Settings WHERE id = 'BlockImportingProcess'";
            string importingStatus = GetImportingStatus(importingStatusQuery);
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The row template must contain a control with the ID "checkbox", or the
                // Attributes line below throws.
                CheckBox checkBox = (CheckBox)e.Row.FindControl("checkbox");


                // Attach client-side event handler
                checkBox.Attributes["onclick"] = "checkSelectAll(this);";
                

                if (importingStatus == "1")
                {
                    checkBox.Enabled = false;
                   
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox chkSelectAllHeader = (CheckBox)e.Row.FindControl("chkSelectAll");

                if (chkSelectAllHeader != null)
                {
                    // The header box calls toggleCheckboxes on the client to tick or clear the row
                    // boxes.
                    chkSelectAllHeader.Attributes["onclick"] = "toggleCheckboxes(this);";

                    // During a search (HiddenField1 "1") select-all is disabled, which sends
                    // btnStartImporting_Click down its per-row path.
                    if (HiddenField1.Value == "1")
                    {
                        chkSelectAllHeader.Enabled = false;
                    }
                    else
                    {
                        chkSelectAllHeader.Enabled = true;
                    }
                }

                // A running import overrides the search rule above and disables select-all in both
                // cases.
                if (importingStatus == "1")
                {
                    if (chkSelectAllHeader != null)
                    {
                        chkSelectAllHeader.Enabled = false;
                    }

                }
            }
        }

    }
}
