/*
 * Adds or edits one row of the ReportControlMaster table over ODBC, choosing the layout from the
 * Mode query value. Page_Load fills the form, and in Update mode it keeps the loaded values as
 * "old" audit rows in view state. It then reads a per-login role XML file and turns on the Save or
 * Update button when that file contains the matching text. btnSave_Click and btnUpdate_Click check
 * for a clashing ControlName, write the row and update the shared ReportControlMaster map. They
 * then hand old and new values to LogEntry, which writes a compact change string to a month-named
 * audit table, and finally script the popup to notify its opener and close.
 */
namespace ns_ReportControl
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Data.Odbc;
    using System.Data;
    using System.Xml;

    /// <summary>
    /// Summary description for ReportControlDetails.
    /// </summary>
    public partial class ReportControlDetails : Page
    {
        /// <summary>
        /// Helper whose FillCombo, ReturnScaler and ExecuteSQLQuery methods are each called here
        /// with the ConnectionString app setting, not with the page's own connection.
        /// </summary>
        private GenClass genObj = new GenClass();
        DataSet ds = new DataSet();
        DataSet ds1 = new DataSet();
        DataTable dataTable = new DataTable();
        DataTable newDataTable = new DataTable();
        private DataTable dtItem = new DataTable();
        DataTable dtCustArea = new DataTable();
        DataTable dtDistArea = new DataTable();
        DataTable dtAreaLevel = new DataTable();
        DataTable dtUsermst = new DataTable();
        /// <summary>
        /// Audit rows with TableName, ColumnName, OldValue and NewValue text columns. The field is
        /// rebuilt on every request, so Page_Load adds the columns each time, and btnUpdate_Click
        /// swaps it for the copy saved in view state.
        /// </summary>
        private DataTable dtMasterInfo = new DataTable();
        private DataTable dt = new DataTable();

        private string insertSql = "";
        string strQuery = "";
        string strIsAreaLevel = "";
        /// <summary>
        /// Receives exception text through WriteToLog in every catch block of this page.
        /// </summary>
        Export exp = new Export();

        #region Private Member

        /// <summary>
        /// Opened by Page_Load and reused by cmbControl_SelectedIndexChanged; the save and update
        /// handlers assign fresh connections to it, and each finally block closes whatever it holds
        /// at that moment.
        /// </summary>
        private OdbcConnection con;
        private string query;
        private DataSet dsCriteria;
        private DataTable dtCr;
        private bool isSelected;
        private string strOldValue,
                        strNewValue;
        private OdbcCommand cmd;
        /// <summary>
        /// Only the exact value "Update" selects the edit layout; any other value, or none, gives
        /// the add layout.
        /// </summary>
        string Mode;
        private OdbcCommand cmd1;
        private OdbcCommand cmd2;
        private OdbcDataReader rdr;
        string strLoginId;
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // The page object is new on each request, so these columns must be added every
                // time before any row is added.
                dtMasterInfo.Columns.Add("TableName");
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");

                cmbControl.Focus();

                // Used only to build the role file name; with no LoginId in session the
                // concatenation treats null as empty and the path becomes
                // "treeimgs\RoleAccess.XML".
                strLoginId = (string)Session["LoginId"];
                con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                Mode = Request.QueryString["Mode"];
                if (!Page.IsPostBack)
                {
                    // The SETTINGS row must exist: with no row ExecuteScalar returns null and the
                    // ToString call throws, which the OdbcException handler does not catch.
                    OdbcCommand getSelrarenApp = new OdbcCommand("select Name from SETTINGS where Id= 'SelrarenApp'",con);
                    string Display = getSelrarenApp.ExecuteScalar().ToString();
                   
                        // Only the text "false", in any case, unticks and locks the box; any other
                        // value leaves it to the user, and in Update mode the stored
                        // IsSelrarenOrder value can still set Checked below.
                        if (!string.IsNullOrEmpty(Display) && Display.ToUpper() == "FALSE")
                        {
                            chkIsSelrarenApp.Checked = false;
                            chkIsSelrarenApp.Enabled = false;
                        }

                    if (Mode == "Update")
                    {
                        btnSave.Visible = false;
                        btnUpdate.Visible = true;
                        txtControlId.Visible = false;
                        cmbControl.Visible = true;

                        // In Update mode the ControlName query value must be present, because
                        // ToString on a missing value throws here.
                        string abc = Request.QueryString["ControlName"].ToString();

                        // With an empty ControlName nothing is loaded, so the form shows the
                        // update layout with blank fields and no saved old values.
                        if (Request.QueryString["ControlName"] != "")
                        {
                            query = "";
                            query = "select ControlId,ControlName from reportcontrolmaster order by controlname";
                            // Fills the combo from every row of reportcontrolmaster, using the
                            // "Category" table name that the next lines read back.
                            ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
                            DataView dv = new DataView();
                            dv = ds.Tables["Category"].DefaultView;
                            dv.Sort = "ControlId";
                            cmbControl.DataSource = ds;
                            // The ControlId is the item text, and with DataValueField empty each
                            // ListItem's Value falls back to that text, so SelectedValue and
                            // SelectedItem.Text both carry the ControlId in the code that follows.
                            cmbControl.DataTextField = "ControlId";
                            cmbControl.DataValueField = "";
                            cmbControl.DataBind();
                            // Inserted after binding so the placeholder sits at index 0 and is
                            // what shows until the reader below sets SelectedValue.
                            cmbControl.Items.Insert(0, "Select A Group");


                            // Every matching row is read in turn, so with duplicate names the form
                            // shows the last one and dtMasterInfo gets eight rows per match, which
                            // shifts the positions btnUpdate_Click writes to.
                            strQuery = "select * from ReportControlMaster where ControlName = ?";
                            cmd1 = new OdbcCommand(strQuery, con);
                            cmd1.Parameters.AddWithValue("@ControlName", Request.QueryString["ControlName"]);
                            rdr = cmd1.ExecuteReader();

                            while (rdr.Read())
                            {
                                txtControlName.Text = rdr["ControlName"].ToString();
                                txtParameter.Text = rdr["Parameter"].ToString();
                                cmbControl.SelectedValue = rdr.GetValue(rdr.GetOrdinal("ControlId")).ToString();
                                // Boolean.Parse accepts "True" or "False" in any case; these three
                                // columns have no DBNull check, so a null value gives "" and a
                                // FormatException that the handler below does not catch.
                                chkApplicable.Checked = System.Boolean.Parse(rdr["IsApplicable"].ToString());
                                chkCriteria.Checked = System.Boolean.Parse(rdr["IsCriteria"].ToString());
                                txtRefColumn.Text = rdr["ReferenceColumn"].ToString();
                                chkIsInvCount.Checked = System.Boolean.Parse(rdr["IsInvCount"].ToString());
                                if (rdr["IsDateControl"] != DBNull.Value)
                                {
                                    chkIsDateControl.Checked = System.Boolean.Parse(rdr["IsDateControl"].ToString());
                                }
                                if (rdr["IsSelrarenOrder"] != DBNull.Value)
                                {
                                    chkIsSelrarenApp.Checked = System.Boolean.Parse(rdr["IsSelrarenOrder"].ToString());
                                }
                                //LogEntry
                                dtMasterInfo.Rows.Add("CompanyDetails", "ControlName", rdr["ControlName"].ToString(), "");
                                dtMasterInfo.Rows.Add("CompanyDetails", "IsApplicable", rdr["IsApplicable"].ToString(), "");
                                dtMasterInfo.Rows.Add("CompanyDetails", "Parameter", rdr["Parameter"].ToString(), "");
                                // Raw values go into string columns, so a bool becomes "True" or
                                // "False" and a DBNull stays null, which LogEntry later reads as
                                // empty text.
                                dtMasterInfo.Rows.Add("CompanyDetails", "IsCriteria", rdr["IsCriteria"], "");
                                dtMasterInfo.Rows.Add("CompanyDetails", "ReferenceColumn", rdr["ReferenceColumn"].ToString(), "");
                                dtMasterInfo.Rows.Add("CompanyDetails", "IsInvCount", rdr["IsInvCount"].ToString(), "");
                                dtMasterInfo.Rows.Add("CompanyDetails", "IsDateControl", rdr["IsDateControl"], "");
                                dtMasterInfo.Rows.Add("CompanyDetails", "IsSelrarenOrder", rdr["IsSelrarenOrder"], "");
                                // Saving the table in view state is what lets the later Update
                                // postback compare against the values as they were loaded.
                                ViewState["dtMasterInfo"] = dtMasterInfo;
                            }

                        }
                        lblTitle.Text = "Update";
                    }
                    else
                    {
                        btnSave.Visible = true;
                        btnUpdate.Visible = false;

                        txtControlId.Visible = true;
                        cmbControl.Visible = false;

                        lblTitle.Text = "Add";

                        // MyValidation runs in the browser first; a false return from the onclick
                        // cancels the Save postback.
                        btnSave.Attributes.Add("onclick", "return MyValidation()");
                    }
                }


                // The role file is read on every request, postbacks included, so button access is
                // decided again each time.
                XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // With the resolver set to null on both reader and document, no external DTDs or
                // entities are fetched while loading.
                reader.XmlResolver = null;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(reader);
                reader.Close();
                XmlNode myNode = doc.DocumentElement;
                AddWithChildren(myNode, 1); 
                // This loop only turns buttons on; if the file lacks the text, the button keeps
                // whatever Enabled state it already had.
                foreach (ListItem li in lbNodes.Items)
                {

                    // ListItem.ToString returns the item's Text, so the cases match the exact node
                    // text gathered by AddWithChildren.
                    switch (li.ToString())
                         {
                            case "Report Control Master - Add":
                                   btnSave.Enabled = true;
                                   break;
                            case "Report Control Master - Edit":
                                   btnUpdate.Enabled = true;
                                   break;

                        }
                }

                
            }
            catch (OdbcException odbcEx)
            {
                // Only ODBC errors are logged here; XML, parse or null errors propagate out of
                // Page_Load.
                exp.WriteToLog("ReportControlDetails.aspx.cs :Page_Load ", odbcEx.ToString());
            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }

        }

        /// <summary>
        /// Walks the tree depth-first and adds each node's non-null Value to lbNodes. Elements have
        /// a null Value, so only text-like nodes contribute: for
        /// &lt;a&gt;&lt;b&gt;X&lt;/b&gt;&lt;c&gt;Y&lt;/c&gt;&lt;/a&gt; the list gets "X" then "Y".
        /// intLevel grows with depth but does not affect what is added.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            string aa="";
            aa=xnod.Value;
            if (!(aa == null))
            
                {
                    aa = aa.ToString();
              
                lbNodes.Items.Add(aa);
                }
            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                // xnod.HasChildNodes will return true if there are child
                // nodess underneath the current node we're referencing.
                if (xnod.HasChildNodes == true)
                {
                    // We do have child nodes so let's walk them. The
                    // FirstChild will be the children under the current node
                    // we are referencing. While the current node has a 
                    // NextSibling we'll keep calling this method with the
                    // next sibling.
                    // This method is recursive because any time
                    // AddWithChildren is called, it will call itself
                    // if there are child nodes under the node that was
                    // passed as an argument.
                    XmlNode xnodDeeper;
                    xnodDeeper = xnod.FirstChild;
                    while(!(xnodDeeper == null))
                    {
                        AddWithChildren(xnodDeeper, intLevel + 1);
                        xnodDeeper = xnodDeeper.NextSibling;
                    }
                }
            }
        }


        /// <summary>
        /// Blocks the insert when any row already has this ControlName, whatever its id: val counts
        /// rows with the same name and id, val1 rows with the same name and another id. Example:
        /// with a row (Region, R1), entering (Region, R2) gives val 0 and val1 1, so it is refused.
        /// Entering (Area, R1) gives 0 and 0, so the insert goes ahead, and a repeated ControlId is
        /// then left to the table itself.
        /// </summary>
        protected void btnSave_Click(object sender, System.EventArgs e)
        {
            int val = 0;
            int val1 = 0;

            // isSelected mirrors chkApplicable; the insert below reads the checkbox directly.
            if (chkApplicable.Checked == true)
            {
                isSelected = true;
            }
            else
            {
                isSelected = false;
            }           

            try
            {
                // Writes a marker row to the audit table before any work is done.
                WriteToSelsalixAuditLog("Logging in for Report Control Master Add");
                strQuery = "select count(*) from ReportControlMaster where ControlName = ? And ControlId = ?";
                con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.AddWithValue("@ControlName", txtControlName.Text);
                cmd.Parameters.AddWithValue("@ControlId", txtControlId.Text);
                val = System.Int32.Parse(cmd.ExecuteScalar().ToString());

                strQuery = "select count(*) from ReportControlMaster where ControlName = ? AND ControlId <> ?";
                con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.AddWithValue("@ControlName", txtControlName.Text);
                cmd.Parameters.AddWithValue("@ControlId", txtControlId.Text);
                val1 = System.Int32.Parse(cmd.ExecuteScalar().ToString());

                if (val >= 1 || val1 >= 1)
                {
                    lblMessage.Text = "Item Already Exist.";
                    // Disables Save for this response only; no row is written on this path.
                    btnSave.Enabled = false;
                }
                else
                {

                    // Checkbox states are concatenated as 'True' or 'False' literals and
                    // IsAreaLevel is always 'false'. The four text fields go through ?
                    // placeholders, which ODBC binds by position, so the AddWithValue calls must
                    // stay in the order ControlName, ControlId, Parameter, ReferenceColumn; the @
                    // names play no part in matching.
                    insertSql = "insert into ReportControlMaster(ControlName,ControlId,IsApplicable,IsAreaLevel,Parameter,IsCriteria,ReferenceColumn,IsInvCount,IsDateControl,IsSelrarenOrder)"
                    + " values(?,?,'" + chkApplicable.Checked + "','false',?,'" + chkCriteria.Checked + "',"
                    + "?,'" + chkIsInvCount.Checked + "','" + chkIsDateControl.Checked +"','"+ chkIsSelrarenApp.Checked +"')";

                    con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                    con.Open();
                    cmd = new OdbcCommand(insertSql, con);
                    cmd.Parameters.AddWithValue("@ControlName", txtControlName.Text);
                    cmd.Parameters.AddWithValue("@ControlId", txtControlId.Text);
                    cmd.Parameters.AddWithValue("@Parameter", txtParameter.Text);
                    cmd.Parameters.AddWithValue("@ReferenceColumn", txtRefColumn.Text);
                    cmd.ExecuteNonQuery();
                    // Runs only after ExecuteNonQuery succeeds, so a failed insert leaves the
                    // in-memory map, keyed by ControlId, untouched.
                    ReportControlMaster.DicReportControlMaster.Add(txtControlId.Text, txtControlName.Text);
                    // Session marker recording how far the handler got.
                    Session["ErrorPosition"] = "After cmd.ExecuteNonQuery()";
                    lblMessage.Text = "Save Successful";
                    //LogEntry
                    dtMasterInfo.Rows.Add("CompanyDetails", "ControlName", "", txtControlName.Text);
                    dtMasterInfo.Rows.Add("CompanyDetails", "ControlId", "", txtControlId.Text);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsApplicable", "", chkApplicable.Checked);
                    dtMasterInfo.Rows.Add("CompanyDetails", "Parameter", "", txtParameter.Text);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsCriteria", "", chkCriteria.Checked);
                    dtMasterInfo.Rows.Add("CompanyDetails", "ReferenceColumn", "", txtRefColumn.Text);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsInvCount", "", chkIsInvCount.Checked);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsDateControl", "", chkIsDateControl.Checked);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsSelrarenOrder", "", chkIsSelrarenApp.Checked);
                    // LogEntry is passed an empty operation type and the new ControlId as the
                    // master id; rows were added with empty old values, so every field with a
                    // non-empty new value differs from its old value.
                    LogEntry(dtMasterInfo, txtControlId.Text, "");

                    WriteToSelsalixAuditLog("Logging out for Report Control Master Add");
                    // The first script clicks btnSearch in the opener window and the second closes
                    // this popup, so both need the page to have been opened from another window.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSearch').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                }
            }
            catch (OdbcException odbcEx)
            {
                exp.WriteToLog("ReportControlDetails.aspx.cs :btnSave ", odbcEx.ToString());
                WriteToSelsalixAuditLog("Logging out for Report Control Master Add with Exception");
            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }


        /// <summary>
        /// Only a name clash with another id blocks the update, and the ControlId from the combo is
        /// the key, so the id itself never changes. Example: with rows (R1, Region) and (R2, Area),
        /// renaming R1 to Area gives a count of 1 and is refused; renaming it to Zone gives 0 and
        /// the update runs.
        /// </summary>
        protected void btnUpdate_Click(object sender, System.EventArgs e)
        {
            try
            {

                WriteToSelsalixAuditLog("Logging in for Report Control Master Update");
                int val = 0;
                strQuery = "select count(*) from ReportControlMaster where ControlName = ? AND ControlId <> ?";
                con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.AddWithValue("@ControlName", txtControlName.Text);
                // The combo text is the ControlId; if the placeholder item is selected, its text
                // is used as the id and the UPDATE matches no row.
                cmd.Parameters.AddWithValue("@ControlId", cmbControl.SelectedItem.Text);
                val = System.Int32.Parse(cmd.ExecuteScalar().ToString());

                // This needs the table Page_Load stored on the first request; without it the value
                // is null and the row indexing below throws.
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                if (val >= 1)
                {
                    // Despite the question in the text, nothing is updated on this path; the user
                    // must change the name and submit again.
                    lblMessage.Text = "Item Already Exist, Do You Want to Update";
                    btnSave.Enabled = false;
                }
                else
                {
                    insertSql = "";
                    // Placeholders bind by position: ControlName, Parameter, ReferenceColumn, then
                    // ControlId in the WHERE clause, which is the order of the AddWithValue calls.
                    insertSql = "Update ReportControlMaster set ControlName = ?, isapplicable='" + chkApplicable.Checked + "', Parameter=?, IsCriteria='" + chkCriteria.Checked + "', ReferenceColumn=?, IsInvCount='" + chkIsInvCount.Checked + "',"
                       + "IsDateControl = '" + chkIsDateControl.Checked + "',IsSelrarenOrder = '"+chkIsSelrarenApp.Checked+"' where ControlId=?";
                    con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                    con.Open();
                    cmd = new OdbcCommand(insertSql, con);
                    cmd.Parameters.AddWithValue("@ControlName", txtControlName.Text);
                    cmd.Parameters.AddWithValue("@Parameter", txtParameter.Text);
                    cmd.Parameters.AddWithValue("@ReferenceColumn", txtRefColumn.Text);
                    cmd.Parameters.AddWithValue("@ControlId", cmbControl.SelectedItem.Text);
                    cmd.ExecuteNonQuery();
                    // Assigns the map entry for this ControlId so it shows the new name once the
                    // database update has succeeded.
                    ReportControlMaster.DicReportControlMaster[cmbControl.SelectedItem.Text] = txtControlName.Text;
                    Session["ErrorPosition"] = "After cmd.ExecuteNonQuery()";
                    lblMessage.Text = "Update Successful";
                    // Rows are addressed by position, so this mapping depends on the order in
                    // which Page_Load added the rows: ControlName, IsApplicable, Parameter,
                    // IsCriteria, ReferenceColumn, IsInvCount, IsDateControl, IsSelrarenOrder. If
                    // a row is added, removed or reordered there, it must change here too, or
                    // values get logged against the wrong column.
                    dtMasterInfo.Rows[0]["NewValue"] = txtControlName.Text;
                    dtMasterInfo.Rows[1]["NewValue"] = chkApplicable.Checked;
                    dtMasterInfo.Rows[2]["NewValue"] = txtParameter.Text;
                    dtMasterInfo.Rows[3]["NewValue"] = chkCriteria.Checked;
                    dtMasterInfo.Rows[4]["NewValue"] = txtRefColumn.Text;
                    dtMasterInfo.Rows[5]["NewValue"] = chkIsInvCount.Checked;
                    dtMasterInfo.Rows[6]["NewValue"] = chkIsDateControl.Checked;
                    dtMasterInfo.Rows[7]["NewValue"] = chkIsSelrarenApp.Checked;
                    // Only the columns whose trimmed old and new text differ end up in the audit
                    // strings.
                    LogEntry(dtMasterInfo, cmbControl.SelectedItem.Text, "");
                    WriteToSelsalixAuditLog("Logging out for Report Control Master Update");
                    // Clicks btnSelectedRecord in the opener, not btnSearch as Add does, then
                    // closes the popup.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                }
            }
            catch (OdbcException odbcEx)
            {
                exp.WriteToLog("ReportControlDetails.aspx.cs :btnUpdate ", odbcEx.ToString());
                WriteToSelsalixAuditLog("Logging out for Report Control Master Update with exception");
            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }


        protected void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closes the popup without writing anything or touching the opener.
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }

        /// <summary>
        /// Loads the row for the chosen ControlId into the form and enables Save only when that row
        /// has a non-empty ControlName. When no row matches, the text boxes are cleared and
        /// chkApplicable stays unticked, but chkCriteria keeps its previous state.
        /// </summary>
        protected void cmbControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                txtControlName.Text = "";
                chkApplicable.Checked = false;
                // This reuses the connection field, which Page_Load opens and closes, so it is
                // opened again here.
                if (con.State != System.Data.ConnectionState.Open)
                {
                    con.Open();
                }
                strQuery = "select * from ReportControlMaster where ControlId = ?";
                cmd1 = new OdbcCommand(strQuery, con);
                cmd1.Parameters.AddWithValue("@ControlId", cmbControl.SelectedItem.Text);
                rdr = cmd1.ExecuteReader();

                // Only the first matching row is read.
                if (rdr.Read())
                {
                    if (rdr["ControlName"].ToString() != "")
                    {
                        txtControlName.Text = rdr["ControlName"].ToString();
                    }
                    else
                    {
                        txtControlName.Text = "";
                    }

                    // The Parameter column is what fills txtParameter here.
                    if (rdr["Parameter"].ToString() != "")
                    {
                        txtParameter.Text = rdr["Parameter"].ToString();
                    }
                    else
                    {
                        txtParameter.Text = "";
                    }

                    // These parses have no DBNull check, so a null flag gives a FormatException
                    // that the ODBC handler does not catch.
                    chkApplicable.Checked = System.Boolean.Parse(rdr["IsApplicable"].ToString());
                    chkCriteria.Checked = System.Boolean.Parse(rdr["IsCriteria"].ToString());

                }
                else
                {
                    txtControlName.Text = "";
                    txtParameter.Text = "";
                }

                // Save follows the name field: an id with no row, or with an empty name, leaves
                // Save disabled.
                if (txtControlName.Text != "")
                {
                    btnSave.Enabled = true;
                }
                else
                {
                    btnSave.Enabled = false;
                }
            }
            catch (OdbcException odbcEx)
            {
                exp.WriteToLog("ReportControlDetails.aspx.cs :cmbControl_SelectedIndexChanged ", odbcEx.ToString());
            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }

        #region Logging

        /// <summary>
        /// Builds "ColumnName:value;" pairs, adds a prefix, and swaps the final ';' for ']'.
        /// Example for an update where ControlName goes from Region to Zone, IsCriteria from False
        /// to True, and the rest is unchanged: old becomes
        /// "CompanyDetails_U_[ControlName:Region;IsCriteria:False]" and new becomes
        /// "CompanyDetails_U_[ControlName:Zone;IsCriteria:True]".
        /// </summary>
        private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
        {
            strOldValue = "";
            strNewValue = "";

            // The branch comes from the Mode query value, not from the caller. Only an empty Mode
            // gives the Insert format; any other value, including a missing one, takes this
            // branch.
            if (Request.QueryString["Mode"] != "")
            {
                // An empty operation type means Update; any other value takes the else branch,
                // which records every old value under the D_ prefix and no new value.
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";

                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        // Values are compared as trimmed text, so a bool True and a stored "True"
                        // count as equal and are skipped.
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }

                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "CompanyDetails_U_[" + strOldValue;
                    }

                    if (!string.IsNullOrEmpty(strNewValue))
                    {
                        strNewValue = "CompanyDetails_U_[" + strNewValue;
                    }

                }
                else
                {
                    strNewValue = "";

                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                    }

                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "CompanyDetails_D_[" + strOldValue;
                    }
                }
            }
            else
            {
                strOperationType = "Insert";

                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                    }
                }

                if (!string.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = "CompanyDetails_I_[" + strNewValue;
                }
            }

            // Removes the trailing ';' left by the last pair and closes the bracket the prefix
            // opened.
            if (strOldValue.Length > 0)
            {
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                strOldValue += "]";
            }

            if (strNewValue.Length > 0)
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewValue += "]";
            }

            // When nothing changed, no audit row is written.
            if (string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
            {
                return;
            }

            // Uses the five-argument overload with an empty change description, so the row carries
            // the before and after strings instead.
            WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);

        }

        #endregion Logging

        #region Write To Selsalix Audit Log
        /// <summary>
        /// Inserts one audit row into the table for the given year-month suffix, with
        /// ChangeDateTime taken from the database server. The nine ? placeholders bind by position
        /// in column order, and null arguments are sent as empty strings. The ControlName column
        /// receives this page's file name from Request.Path. The using blocks dispose the
        /// connection even if the insert throws, and the exception goes back to the caller.
        /// </summary>
        private void InsertSelsalixAuditLog(string strDate, string MasterId, string ChangeDescription, string OperationType, string OldValue, string NewValue)
        {
            string SQLString = "insert into SelsalixAuditLog_" + strDate + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) "
                              + "values(?,?,getdate(),?,?,?,?,?,?,?)";
            using (OdbcConnection auditCon = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                auditCon.Open();
                using (OdbcCommand auditCmd = new OdbcCommand(SQLString, auditCon))
                {
                    auditCmd.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? "");
                    auditCmd.Parameters.AddWithValue("@MasterId", MasterId ?? "");
                    auditCmd.Parameters.AddWithValue("@ControlName", System.IO.Path.GetFileName(Request.Path) ?? "");
                    auditCmd.Parameters.AddWithValue("@ChangeDescription", ChangeDescription ?? "");
                    auditCmd.Parameters.AddWithValue("@OperationType", OperationType ?? "");
                    auditCmd.Parameters.AddWithValue("@BeforeValue", OldValue ?? "");
                    auditCmd.Parameters.AddWithValue("@AfterValue", NewValue ?? "");
                    auditCmd.Parameters.AddWithValue("@IpAddress", (string)Session["IPAddress"] ?? "");
                    auditCmd.Parameters.AddWithValue("@SessionId", Session.SessionID ?? "");
                    auditCmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Writes a marker row with no operation type or values, using the "ID" query value as the
        /// master id. Every exception is logged and swallowed, so a failed audit write never stops
        /// a save or update.
        /// </summary>
        private void WriteToSelsalixAuditLog(String ChangeDescription)
        {
            string SQLString = String.Empty;
            try
            {
                // The query returns a four-character year followed by a two-digit month; month 3
                // has length 1 and goes through LEFT('0' + '3', 2) to give "03", while month 11 is
                // used as is.
                string strDate = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string TableCount = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strDate + "'");

                // The monthly table is created through the stored procedure the first time it is
                // needed in a month. It must exist before InsertSelsalixAuditLog runs, because that
                // call names the table directly.
                if (TableCount == "0")
                {
                    SQLString = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], SQLString);
                }

                // A missing "ID" query value arrives as null and is stored as an empty MasterId by
                // InsertSelsalixAuditLog.
                InsertSelsalixAuditLog(strDate, Request.QueryString["ID"], ChangeDescription, "", "", "");
            }
            catch (Exception ex)
            {
                exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
            }
        }

        /// <summary>
        /// Same table check and creation as the marker overload, but it carries the master id,
        /// operation type and before and after strings built by LogEntry; its exceptions are also
        /// logged and swallowed.
        /// </summary>
        private void WriteToSelsalixAuditLog(String ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            string SQLString = string.Empty;
            try
            {
                string strDate = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string TableCount = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strDate + "'");

                // The monthly table has to exist before InsertSelsalixAuditLog names it directly.
                if (TableCount == "0")
                {
                    SQLString = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], SQLString);
                }

                InsertSelsalixAuditLog(strDate, MasterId, ChangeDescription, OperationType, OldValue, NewValue);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
            }
        }
        #endregion Write To Selsalix Audit Log
    }
}
