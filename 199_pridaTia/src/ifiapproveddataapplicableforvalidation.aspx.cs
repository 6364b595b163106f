/*
 * Code-behind for a page that lists records awaiting validation, lets the user choose an approve
 * or reject action with a remark for each grid row, saves those choices and downloads one record's
 * details as a tab-separated file. Page_Load first checks the session user's rights for this
 * page's URL against the control tables and sets isAccessDenied. The two button clicks, the grid
 * command and the dropdown change all check that flag before doing any work. Listing, refreshing
 * after a save, and exporting all call the same stored procedure and differ only in ActivityType
 * (1, 3 and 2). The save button starts hidden through a CSS class and is shown only when the list
 * returns rows.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Odbc;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Text;
using System.Drawing;

namespace pridaTia
{

    public partial class IFIApprovedDataApplicableForValidation : System.Web.UI.Page
    {
        /// <summary>
        /// Connection and commands used only by the access check in Page_Load; the grid and save
        /// methods open their own connections.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cm = new OdbcCommand();
        OdbcCommand cmdUrl;
        Export exp = new Export();
        /// <summary>
        /// Read when each page instance is built; a missing setting converts to false, and any
        /// value other than true or false throws a FormatException during construction.
        /// </summary>
        Boolean IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Handles the user control's Init event, which fires before the page's Load, so Redirect
        /// runs before the access check below.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Starts false for each request, because a new page instance is built every time. It is
        /// set only when Page_Load denies access, and the event handlers that run later in the same
        /// request read it.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the request path without the query string; removing every slash
                // gives the form stored in CONTROLMASTER.Url. For example,
                // "/IFIApprovedDataApplicableForValidation.aspx" becomes
                // "IFIApprovedDataApplicableForValidation.aspx", and "/app/x.aspx" becomes
                // "appx.aspx".
                string lcurl = HttpContext.Current.Request.FilePath;
                // A State of 0 is ConnectionState.Closed.
                if (conUrl.State == 0)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user has an access-rights entry for the control
                // registered under this URL; ExecuteScalar gives null when there is no row.
                string cmdstring = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(cmdstring, conUrl);
                // Throws an InvalidCastException if LoginId is stored as something other than a
                // string, which the catch below turns into a redirect to a login page.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = lcurl.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = lcurl.Replace("/", "");
                // Access is denied only when the URL is registered and the user has no right to
                // it. A URL missing from CONTROLMASTER makes cmdUrl return null, so the user is
                // let through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false plus CompleteRequest ends the request without aborting the
                    // thread. The return below skips the rest of Page_Load, including the
                    // IsPostBack block.
                    Response.Redirect("Menu.aspx", false);
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    // Redirect with false does not stop the page lifecycle, so postback event
                    // handlers still run after Page_Load. This flag is what makes them return
                    // early.
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                else
                {
                    exp.WriteToLog("IFIApprovedDataApplicableForValidation.aspx.cs :Page_Load() ", "User have access rights");
                }
                conUrl.Close();
                exp.WriteToLog("IFIApprovedDataApplicableForValidation.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check, such as a database error or a bad session
                // value, sends the user to a login page chosen by the Okta setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("IFIApprovedDataApplicableForValidation.aspx.cs :Page Load ", ex.ToString());
            }
            // Adds the hidden class only on the first load. The class stays across postbacks in
            // the control's view state until GetDistributorsForValidation removes it.
            if (!IsPostBack)
            {
                btnSave.CssClass += " hidden";
            }
        }

        protected void btnGetDistributors_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            GetDistributorsForValidation();
        }
        private void GetDistributorsForValidation()
        {
            // Clears any message left from an earlier action before the list is reloaded.
            lblMessage.Text = "";

            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            string query = "Exec PrIMP_GetDataApplicableForValidation @ActivityType = ?,@DistributorId = ?, @LogID = ?";
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                using (OdbcCommand cmd = new OdbcCommand(query, conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // ActivityType 1, with an empty distributor id and log id, fetches the full
                    // list that is bound to the grid.
                    cmd.Parameters.Add(new OdbcParameter("@ActivityType", OdbcType.SmallInt)).Value = 1;
                    cmd.Parameters.Add(new OdbcParameter("@DistributorId", OdbcType.VarChar, 10)).Value = string.Empty;
                    cmd.Parameters.Add(new OdbcParameter("@LogID", OdbcType.VarChar, 10)).Value = string.Empty;
                    try
                    {
                        conn.Open();
                        OdbcDataReader reader = cmd.ExecuteReader();
                        DataTable dataTable = new DataTable();

                        // Load reads every row and column from the reader into the table, so the
                        // grid gets whatever columns the procedure returns.
                        dataTable.Load(reader);

                        // Check the fetched records
                        if (dataTable.Rows.Count > 0)
                        {
                            GridView1.DataSource = dataTable;
                            GridView1.DataBind();
                            // Replace removes every " hidden" occurrence, including the one added
                            // in Page_Load, so the save button appears only once there is data to
                            // act on.
                            btnSave.CssClass = btnSave.CssClass.Replace(" hidden", "");
                        }
                        else
                        {
                            lblMessage.Text = "<span style='color: red;'>There is no record available for validation.</span>";
                            lblMessage.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged; the grid and message label keep whatever they
                        // showed before.
                        exp.WriteToLog("Error while saving data", ex.Message);
                    }
                }
            }
        }
        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Each data row falls into one of three groups: complete (action and remark both
                // set) is saved; partial (only one set) blocks the whole save; empty (neither set)
                // is ignored.
                bool hasUncheckedRows = false;
                bool hasCheckedRows = false;
                List<GridViewRow> rowsToSave = new List<GridViewRow>();

                foreach (GridViewRow row in GridView1.Rows)
                {
                    if (row.RowType == DataControlRowType.DataRow)
                    {
                        var ddlAction = (DropDownList)row.FindControl("ddlAction");
                        var txtRemark = (TextBox)row.FindControl("txtRemark");

                        if (ddlAction != null && txtRemark != null)
                        {
                            // The dropdown uses the literal string "NULL" as its no-action choice.
                            bool isActionSelected = ddlAction.SelectedValue != "NULL";
                            bool isRemarkEntered = !string.IsNullOrEmpty(txtRemark.Text.Trim());

                            if (isActionSelected && isRemarkEntered)
                            {
                                // Add to rowsToSave only if both Action and Remark are filled
                                rowsToSave.Add(row);
                                hasCheckedRows = true;
                                // Clears the GhostWhite highlight a row may have kept from an
                                // earlier attempt that was rejected.
                                row.BackColor = System.Drawing.Color.Transparent;
                            }
                            else if (isActionSelected || isRemarkEntered)
                            {
                                // Row is partially filled, so it has unchecked rows
                                hasUncheckedRows = true;
                                row.BackColor = System.Drawing.Color.GhostWhite;
                            }
                        }
                    }
                }
                // A single partial row stops the save, even when other rows are complete. For
                // example, row A Approved with a remark and row B Rejected without one saves
                // nothing: only B is highlighted, and A stays untouched until B is fixed or
                // cleared.
                if (hasUncheckedRows)
                {
                    lblMessage.Text = "Please select an action and fill in the remark for each row with partial data.";
                    lblMessage.Visible = true;
                    return;
                }
                else
                {
                    lblMessage.Visible = false;
                }
                // Save only those rows where both action and remark are provided
                if (hasCheckedRows)
                {
                    // Exceptions thrown while saving, including a failed insert, reach the catch
                    // below, so the success alert and the button hiding are skipped.
                    SaveValidationActionLog(rowsToSave);
                    // Hide the button
                    btnSave = (Button)sender;
                    // Hide the button by adding the 'hidden' class via simple string concatenation
                    btnSave.CssClass += " hidden";
                    // Simple JavaScript to show an alert
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "alert('Saved data successfully');", true);
                }
                else
                {
                    // Reached when every row is empty, meaning no action and no remark was entered
                    // anywhere.
                    lblMessage.Text = "Please select an action and fill in the remark for at least one row.";
                    lblMessage.Visible = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Error in btnSave_Click", ex.Message);
                lblMessage.Text = "Error while saving data";
                lblMessage.Visible = true;
            }
        }

        private void SaveValidationActionLog(List<GridViewRow> rowsToSave)
        {
            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            string insertQuery = "INSERT INTO IMP_ValidationActionLog (LogId, Action, UserId, Remark, InsertDateTime) VALUES (?, ?, ?, ?, ?)";
            // The LoginId session value must be an integer string. Otherwise this throws before
            // any row is saved, and the catch in btnSave_Click logs it and shows the error.
            int userId = Convert.ToInt32(Session["LoginId"]);

            // Case-insensitive lookup, so "approved" and "APPROVED" both map to 1; any other
            // dropdown value has no code and that row is skipped.
            var actionMapping = new Dictionary<string, short>(StringComparer.OrdinalIgnoreCase)
                {
                    {"Approved", 1},
                    {"Rejected", 2}
                };

            foreach (GridViewRow row in rowsToSave)
            {
                // The log id comes from the link button's text in the row; text that is not an
                // integer throws and ends the save in btnSave_Click.
                int logId = Convert.ToInt32(((LinkButton)row.FindControl("lnkLogId")).Text);
                string actionValue = ((DropDownList)row.FindControl("ddlAction")).SelectedValue;
                string remark = ((TextBox)row.FindControl("txtRemark")).Text;

                // Truncate to whole seconds
                DateTime insertDateTime = DateTime.Now;
                // Millisecond holds only the whole-millisecond part, so subtracting it removes the
                // milliseconds and keeps any ticks below one millisecond.
                insertDateTime = insertDateTime.AddMilliseconds(-insertDateTime.Millisecond);

                // Map actionValue to corresponding short value
                if (!actionMapping.TryGetValue(actionValue, out short actionCode))
                {
                    // Handle invalid action value
                    exp.WriteToLog("Invalid action value", actionValue);
                    continue; // Skip inserting this row
                }

                // Each row opens its own connection with no shared transaction. A failed insert is
                // logged and rethrown, which stops the loop, and earlier inserts stay saved.
                using (OdbcConnection conn = new OdbcConnection(connectionString))
                {
                    using (OdbcCommand cmd = new OdbcCommand(insertQuery, conn))
                    {
                        // ODBC binds parameters by position, so the order of these Add calls must
                        // match the order of the placeholders in insertQuery; the names are not
                        // used for matching.
                        cmd.Parameters.Add(new OdbcParameter("@LogId", OdbcType.Int)).Value = logId;
                        cmd.Parameters.Add(new OdbcParameter("@Action", OdbcType.SmallInt)).Value = actionCode;
                        cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.Int)).Value = userId;
                        cmd.Parameters.Add(new OdbcParameter("@Remark", OdbcType.VarChar)).Value = remark;
                        cmd.Parameters.Add(new OdbcParameter("@InsertDateTime", OdbcType.DateTime)).Value = insertDateTime;

                        try
                        {
                            conn.Open();
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("Error while saving data", ex.Message);
                            throw;
                        }
                    }
                }
            }
            // Runs only if no insert threw. It rebinds the grid so rows just saved drop out of the
            // list.
            GetDistributorsForValidationAfterSave();
        }

        private void GetDistributorsForValidationAfterSave()
        {
            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            string query = "Exec PrIMP_GetDataApplicableForValidation @ActivityType = ?,@DistributorId = ?, @LogID = ?";
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                using (OdbcCommand cmd = new OdbcCommand(query, conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // To get updated and remaining data to validate
                    cmd.Parameters.Add(new OdbcParameter("@ActivityType", OdbcType.SmallInt)).Value = 3;
                    cmd.Parameters.Add(new OdbcParameter("@DistributorId", OdbcType.VarChar, 10)).Value = string.Empty;
                    cmd.Parameters.Add(new OdbcParameter("@LogID", OdbcType.VarChar, 10)).Value = string.Empty;
                    try
                    {
                        conn.Open();
                        OdbcDataReader reader = cmd.ExecuteReader();
                        DataTable dataTable = new DataTable();

                        dataTable.Load(reader);
                        GridView1.DataSource = dataTable;
                        GridView1.DataBind();
                        btnSave.CssClass += " hidden";
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("Error while saving data", ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// The command argument comes from the clicked row's link and is passed on as the log id.
        /// </summary>
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (e.CommandName == "SelectLogId")
            {
                string logId = e.CommandArgument.ToString();
                // Stored so ExportToExcel can read it back as an integer for the file name, while
                // the query itself uses the string argument.
                Session["LogId"] = logId;
                ExportToExcel(logId);
            }
        }
        protected void ddlAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Get the DropDownList and find the corresponding Remark TextBox
                DropDownList ddlAction = (DropDownList)sender;
                // NamingContainer of a control inside a grid row is the row itself, which is how
                // the matching remark box is found.
                GridViewRow row = (GridViewRow)ddlAction.NamingContainer;
                TextBox txtRemark = (TextBox)row.FindControl("txtRemark");

                if (txtRemark == null)
                {
                    throw new InvalidOperationException("Remark TextBox not found in the GridView row.");
                }

                // Enable Remark only if "Action" selected is not "NULL"
                txtRemark.Enabled = ddlAction.SelectedValue != "NULL";
                btnSave = this.FindControl("btnSave") as Button;
                if (btnSave == null)
                {
                    throw new InvalidOperationException("Save Button not found on the page.");
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Error in Action changed", ex.Message);
            }
        }
        private void ExportToExcel(string logId)
        {
            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            string query = "Exec PrIMP_GetDataApplicableForValidation @ActivityType = ?,@DistributorId = ?, @LogID = ?";
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                using (OdbcCommand cmd = new OdbcCommand(query, conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // To get result data which require validation
                    cmd.Parameters.Add(new OdbcParameter("@ActivityType", OdbcType.SmallInt)).Value = 2;
                    cmd.Parameters.Add(new OdbcParameter("@DistributorId", OdbcType.VarChar, 10)).Value = string.Empty;
                    cmd.Parameters.Add(new OdbcParameter("@LogID", OdbcType.VarChar, 10)).Value = logId;
                    try
                    {
                        conn.Open();
                        using (OdbcDataReader reader = cmd.ExecuteReader())
                        {
                            System.Data.DataTable allDataTable = new DataTable(); // Table for all data
                            allDataTable.Load(reader);

                            // The full result is also kept in session state under Result.
                            Session["Result"] = allDataTable;

                            int LogId = Convert.ToInt32(Session["LogId"]);

                            // Create a file to write to
                            string fileName = Session["UserName"] + "_UserApprovalRequiredForLogId_" + LogId + "_" + DateTime.Now.ToString("yyyyMMMddhhmmss") + ".xls";
                            string filePath = Server.MapPath("~/App_Data/" + fileName);

                            // Ensure the directory exists
                            string directoryPath = Path.GetDirectoryName(filePath);
                            if (!Directory.Exists(directoryPath))
                            {
                                Directory.CreateDirectory(directoryPath);
                            }

                            using (StreamWriter sw = new StreamWriter(filePath))
                            {
                                StringBuilder sb = new StringBuilder();

                                // Write the header row
                                foreach (DataColumn column in allDataTable.Columns)
                                {
                                    // Each column is followed by a tab, so every line ends with a
                                    // trailing tab before the newline. The content is
                                    // tab-separated text sent with an Excel content type.
                                    sb.Append(column.ColumnName + "\t");
                                }
                                sb.Append(Environment.NewLine);

                                // Write data rows
                                foreach (DataRow row in allDataTable.Rows)
                                {
                                    foreach (var item in row.ItemArray)
                                    {
                                        // ToString on a DBNull value gives an empty string, so
                                        // null cells become empty fields.
                                        sb.Append(item.ToString() + "\t");
                                    }
                                    sb.Append(Environment.NewLine);
                                }

                                // Write to the file
                                sw.Write(sb.ToString());
                            }

                            // Send the file for download
                            Response.Clear();
                            Response.Buffer = true;
                            // The attachment header makes the browser download the response under
                            // the same name as the saved file.
                            Response.AddHeader("content-disposition", string.Format("attachment;filename={0}", fileName));
                            Response.Charset = "";
                            Response.ContentType = "application/vnd.ms-excel";
                            Response.WriteFile(filePath);
                            Response.Flush();
                            // Response.End ends the request by raising a ThreadAbortException. The
                            // catch below therefore also runs after a successful download, and the
                            // runtime raises the exception again once the catch block finishes.
                            Response.End();
                        }
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("Error while exporting data to Excel", ex.Message);
                    }
                }
            }
        }
    }
}
