/*
 * Runs a distributor closing-stock validation report page. Page_Load first checks the user's
 * rights for this page's URL and sets isAccessDenied, which every event handler checks before
 * doing anything. On first load it fills the distributor list and criteria list. The user then
 * picks distributors and adds criteria/value pairs; btnGo builds a filter string, stores it under
 * a timestamp key, runs the prClosingStockValidation procedure and keeps the resulting DataSet in
 * session. The three export handlers and the favourites handler read that session state, so they
 * only produce output after a successful Go.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace pridaTia
{
    /// <summary>
    /// Handlers share state through session keys that earlier steps write: SelectedCriteria,
    /// CriteriaChanged, selectedDistributorIdsExec, ClosingStockReport, StockValidationDtTimeStamp
    /// and DistributorClosingStockValidationCriteria.
    /// </summary>
    public class DistributorClosingStockValidation : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager ScriptManager1;
        protected HiddenField DistributorClosingStockValidationId;
        protected ListBox ddlDistributorPlaceholder;
        protected DropDownList ddlHavingClause;
        protected DropDownList ddlCriteria;
        protected DropDownList ddlValue;
        protected ListBox lstCriteria;
        protected HiddenField hdfValueid;
        protected Button btnAddValue;
        protected Button btnRemoveValue;
        protected Button btnGo;
        protected Button btnClear;
        protected ImageButton btnExport;
        protected Button btnExportText;
        protected Button btnExportCsv;
        protected Button btnAddToFav;
        protected Label lblErrorMsg;
        protected DataGrid gvResults;
        protected HtmlForm validationform;

        /// <summary>
        /// Two separate Export instances are kept: exp is used only for logging in the access
        /// check, and export is used for logging and report output everywhere else.
        /// </summary>
        private Export export = new Export();
        private GenClass genClass = new GenClass();
        /// <summary>
        /// Read once when the page object is constructed, so each request builds it again from the
        /// AppSettings value.
        /// </summary>
        string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
        string strLoginId = string.Empty;
        string dtTimeStamp = string.Empty;
        /// <summary>
        /// insertStamp is a second GenClass used only to store the timestamp key and filter string
        /// in btnGo; genClass is used for list filling, scalar lookups and Excel saving.
        /// </summary>
        GenClass insertStamp = new GenClass();
        private Export exp = new Export();

        /// <summary>
        /// conUrl and cmdUrl are used only by the access check in Page_Load.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;

        /// <summary>
        /// Shared command field: the access check uses it first, btnGo later replaces it with a new
        /// command, and NewMethodInclause adds parameters to whatever command it holds at that
        /// moment.
        /// </summary>
        private OdbcCommand cm;

        /// <summary>
        /// Scratch SQL text reused by Page_Load and the fill methods; btnGo and
        /// getWhereClauseCriteria declare their own local query instead.
        /// </summary>
        private string query;
        /// <summary>
        /// Convert.ToBoolean returns false for a missing setting (null), so the non-Okta login page
        /// is used unless the setting says true.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Runs when the user control initialises, which is before the page's Load event, so the
        /// control's redirect logic acts before the rights check below.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Set only when the rights check fails. Postback event handlers run after Page_Load, so
        /// each one returns at once when this is true.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {


                // Opens its own connection for the rights check on every request, postbacks
                // included.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string strUrl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user has a CONTROLACCESSRIGHTS entry for the
                // CONTROLMASTER control whose Url matches this page.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The Url key is the request path with every slash removed. For example,
                // "/DistributorClosingStockValidation.aspx" becomes
                // "DistributorClosingStockValidation.aspx", and "/app/Page.aspx" becomes
                // "appPage.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                // Access is granted when the user has a rights row, or when the page has no
                // CONTROLMASTER entry at all. Access is refused only when the page is registered
                // and the user has no rights row for it.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                    exp.WriteToLog("DistributorClosingStockValidation.aspx.cs :Page_Load() ", "User have access rights");
                else
                {
                    exp.WriteToLog("DistributorClosingStockValidation.aspx.cs :Page_Load() ", "User do not have access rights");
                    // Redirect with false, followed by CompleteRequest, does not stop this page's
                    // own lifecycle, so handlers still run afterwards. That is why the
                    // isAccessDenied flag is needed.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
            }
            catch (Exception ex)
            {
                // Any failure in the rights check, including a database error or a missing
                // LoginId, sends the user to the login page chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("DistributorClosingStockValidation.aspx.cs :Page_Load()", ex.ToString());
            }
            try
            {

                strLoginId = (string)Session["LoginId"];

                // Convert.ToInt32 turns a missing RowCount into 0. Paging is switched off in both
                // branches; PageSize changes only when the stored count is positive.
                int rowCont = Convert.ToInt32(Session["RowCount"]);
                if (rowCont > 0)
                {
                    gvResults.AllowPaging = false;
                    gvResults.PageSize = rowCont;
                }
                else
                {
                    gvResults.AllowPaging = false;

                }

                // On first load only, this clears any report left from an earlier visit and fills
                // both selection lists. Postbacks keep the lists through view state.
                if (!this.Page.IsPostBack)
                {
                    Session["ClosingStockReport"] = null;
                    FetchDistributor();
                    FetchCriateria();

                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("DistributorClosingStockValidation.aspx.cs page, Paage_Load() function", ex.Message);
            }
        }
        /// <summary>
        /// Binds every distinct distributor to the list box, showing Distributor as text and
        /// storing DistributorId as the value. btnGo reads every selected item from this list.
        /// </summary>
        private void FetchDistributor()
        {
            try
            {

                // DISTINCT together with ORDER BY Distributor gives one entry per id/name pair,
                // sorted by name.
                query = "SELECT DISTINCT DistributorId as ID, Distributor as Name FROM PDistributor ORDER BY Distributor ASC";
                ddlDistributorPlaceholder.DataSource = genClass.FillCombo(strConnetionString, "PDistributor", query);
                ddlDistributorPlaceholder.DataTextField = "Name";
                ddlDistributorPlaceholder.DataValueField = "ID";
                ddlDistributorPlaceholder.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("DistributorClosingStockValidation.aspx.cs page, FetchDistributor() function", ex.Message);

            }
        }
        /// <summary>
        /// Fills the criteria drop-down with group IDs from DISTRIBUTORDETAILS and also keeps the
        /// raw DataSet in session. The list is bound only when at least one row comes back;
        /// otherwise it stays as it was.
        /// </summary>
        private void FetchCriateria()
        {
            try
            {
                // groupId is used as both value and text, so the selected value equals the shown
                // text, for example "AREA".
                query = "select distinct groupId as id, groupId as Name from DISTRIBUTORDETAILS";
                DataSet dsaFetchCriteria = genClass.FillCombo(strConnetionString, "", query);
                // Stored before the row check, so the session entry also holds an empty or null
                // result.
                Session["Criteria"] = dsaFetchCriteria;

                if (dsaFetchCriteria != null && dsaFetchCriteria.Tables.Count > 0 && dsaFetchCriteria.Tables[0].Rows.Count > 0)
                {
                    ddlCriteria.DataSource = dsaFetchCriteria.Tables[0];
                    ddlCriteria.DataTextField = "Name";
                    ddlCriteria.DataValueField = "id";
                    ddlCriteria.DataBind();
                    // The placeholder is inserted after DataBind so binding does not remove it.
                    // Its value is empty, and it is disabled and greyed so the user cannot pick it
                    // again.
                    ddlCriteria.Items.Insert(0, new ListItem("Select Criteria", ""));
                    ddlCriteria.Items[0].Attributes["disabled"] = "disabled";
                    ddlCriteria.Items[0].Attributes["style"] = "color: gray;";
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("DistributorClosingStockValidation.aspx.cs page, FetchCriateria() function", ex.Message);
            }
        }
        /// <summary>
        /// Reloads the value drop-down from SUBGROUPMASTER for the chosen group ID, leaving out
        /// rows named 'unknown'. It always ends by raising the CriteriaChanged flag.
        /// </summary>
        protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (!string.IsNullOrEmpty(ddlCriteria.SelectedValue))
            {
                string criteria = ddlCriteria.SelectedValue;
                // The group ID is passed as an ODBC positional parameter rather than joined into
                // the SQL text.
                query = "SELECT DISTINCT GroupId, Name FROM SUBGROUPMASTER WHERE Name <> 'unknown' AND GroupId = ?";
                try
                {
                    using (OdbcConnection conn = new OdbcConnection(strConnetionString))
                    {
                        conn.Open();
                        using (OdbcCommand cmd = new OdbcCommand(query, conn))
                        {
                            cmd.Parameters.Add(new OdbcParameter("GroupId", OdbcType.VarChar)).Value = criteria;
                            OdbcDataAdapter adapter = new OdbcDataAdapter(cmd);
                            DataTable dataTable = new DataTable();
                            adapter.Fill(dataTable);
                            // Cleared first so the no-row branch and the error branch each leave
                            // exactly one message item.
                            ddlValue.Items.Clear();
                            if (dataTable.Rows.Count > 0)
                            {
                                ddlValue.DataSource = dataTable;
                                ddlValue.DataTextField = "Name";
                                // Name serves as both text and value, so btnAddValue reads the
                                // subgroup name itself as ddlValue.Text.
                                ddlValue.DataValueField = "Name";
                                ddlValue.DataBind();
                                ddlValue.Items.Insert(0, new ListItem("Select Value", ""));
                            }
                            else
                            {
                                // The message item has an empty value, so btnAddValue rejects it
                                // through its empty-text test.
                                ddlValue.Items.Insert(0, new ListItem("No value found", ""));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    export.WriteToLog("Error fetching value based on criteria", ex.Message);
                    ddlValue.Items.Clear();
                    ddlValue.Items.Insert(0, new ListItem("Error fetching value", ""));
                }
            } 
            else
            {
                // An empty selection, such as the placeholder, resets the value list to a single
                // empty-valued prompt.
                ddlValue.Items.Clear();
                ddlValue.Items.Insert(0, new ListItem("Select Value", ""));
            }
            // Set on every path, including error and empty results. btnGo reads it to decide
            // whether to rebuild the report header.
            Session["CriteriaChanged"] = true;
        }
        /// <summary>
        /// Adds the current criteria/value pair both to the visible list and to the
        /// SelectedCriteria table in session, which btnGo later turns into the filter.
        /// </summary>
        protected void btnAddValue_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The placeholder items all have empty values, and DropDownList.Text returns the
            // selected value, so the empty test rejects them. For example, criteria "AREA" with
            // value "North" adds "AREA: North".
            if (ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.Text != "Select Value" && ddlValue.Text != "")
            {
                lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ": " + ddlValue.Text);
                // The table is created on first use and its three columns are added only when it
                // has none, so later clicks append rows to the same schema.
                DataTable selectedCriteria = Session["SelectedCriteria"] as DataTable ?? new DataTable();
                if (selectedCriteria.Columns.Count == 0)
                {
                    selectedCriteria.Columns.Add("GroupID", typeof(string));
                    selectedCriteria.Columns.Add("Name", typeof(string));
                    selectedCriteria.Columns.Add("id", typeof(string));
                }

                DataRow newRow = selectedCriteria.NewRow();
                // GroupID holds the criteria value, such as "AREA"; getWhereClauseCriteria uses it
                // to choose which lookup to run.
                newRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                newRow["Name"] = ddlCriteria.SelectedItem.Text + ": " + ddlValue.Text;
                // id comes from the hidden field filled on the client side, not from either
                // drop-down.
                newRow["id"] = hdfValueid.Value.ToString();
                selectedCriteria.Rows.Add(newRow);
                Session["SelectedCriteria"] = selectedCriteria;
                Session["CriteriaChanged"] = true;
            }
            // The remove button is enabled only while the visible list has at least one item.
            btnRemoveValue.Enabled = lstCriteria.Items.Count > 0;

        }
        /// <summary>
        /// Turns the criteria rows plus the comma-separated distributor IDs in session into a
        /// filter string of IN clauses. For each row whose GroupID is DISTRIBUTORTYPE,
        /// DISTRIBUTORGROUP, AREA or BRANCH, it looks up that attribute of the selected
        /// distributors. It then joins the de-duplicated values and finally adds the distributor
        /// IDs themselves. It returns an empty string when the DataSet is null, has no tables or
        /// has no rows.
        /// </summary>
        public string getWhereClauseCriteria(DataSet dataSet)
        {
            string whereClause = string.Empty;
            string strDisId = string.Empty;

            if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                DataTable dataTable = dataSet.Tables[0];
                List<string> distypeIDs = new List<string>();
                List<string> disgrpIDs = new List<string>();
                List<string> areaIDs = new List<string>();
                List<string> branchIDs = new List<string>();

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    string groupID = row.Field<string>("GroupID");
                    // Read inside the loop but the same on every pass; btnGo writes this key just
                    // before calling this method.
                    strDisId = (string)Session["selectedDistributorIdsExec"];
                    // Only rows with these four group IDs cause a lookup, and only when
                    // distributor IDs are present. Rows with any other GroupID add nothing to the
                    // result.
                    if (!string.IsNullOrEmpty(strDisId) && new[] { "DISTRIBUTORTYPE", "DISTRIBUTORGROUP", "AREA", "BRANCH" }.Contains(groupID))
                    {
                        string[] distributorIdsArray = strDisId.Split(',');
                        // groupID is one of the four names checked above, so the column is, for
                        // example, "AREAID". With IDs "D1,D2" the text becomes "SELECT AREAID FROM
                        // PDistributor WHERE DistributorId IN (?,?)".
                        string query = $"SELECT {groupID}ID FROM PDistributor WHERE DistributorId IN (";
                        query += string.Join(",", distributorIdsArray.Select(id => "?"));
                        query += ")";

                        using (OdbcConnection conn = new OdbcConnection(strConnetionString))
                        {
                            conn.Open();
                            using (OdbcCommand cmd = new OdbcCommand(query, conn))
                            {
                                foreach (string id in distributorIdsArray)
                                {
                                    // One trimmed value is added per ID, in the same order as the
                                    // placeholders, because ODBC binds parameters by position.
                                    cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = id.Trim();
                                }
                                using (OdbcDataReader reader = cmd.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        switch (groupID)
                                        {
                                            case "DISTRIBUTORTYPE":
                                                distypeIDs.Add(reader[groupID + "ID"].ToString().Trim());
                                                break;
                                            case "DISTRIBUTORGROUP":
                                                disgrpIDs.Add(reader[groupID + "ID"].ToString().Trim());
                                                break;
                                            case "AREA":
                                                // AREA and BRANCH are read by the fixed names
                                                // "AreaId" and "branchid"; the other two use groupID
                                                // + "ID".
                                                areaIDs.Add(reader["AreaId"].ToString().Trim());
                                                break;
                                            case "BRANCH":
                                                branchIDs.Add(reader["branchid"].ToString().Trim());
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Several distributors can share one area or type, and repeated criteria rows
                // repeat the lookup, so each list is reduced to unique values before it is quoted.
                distypeIDs = distypeIDs.Distinct().ToList();
                disgrpIDs = disgrpIDs.Distinct().ToList();
                areaIDs = areaIDs.Distinct().ToList();
                branchIDs = branchIDs.Distinct().ToList();

                if (distypeIDs.Count > 0)
                {
                    // Each non-empty list adds "Column IN (...)" followed by " AND ", ready for
                    // the next clause.
                    whereClause += "PDistributor.DistributorTypeId IN (";
                    whereClause += string.Join(", ", distypeIDs.Select(id => QuoteListValue(id)));
                    whereClause += ") AND ";
                }
                if (disgrpIDs.Count > 0)
                {
                    whereClause += "PDistributor.DistributorGroupId IN (";
                    whereClause += string.Join(", ", disgrpIDs.Select(id => QuoteListValue(id)));
                    whereClause += ") AND ";
                }
                if (areaIDs.Count > 0)
                {
                    whereClause += "PDistributor.AreaId IN (";
                    whereClause += string.Join(", ", areaIDs.Select(id => QuoteListValue(id)));
                    whereClause += ") AND ";
                }
                if (branchIDs.Count > 0)
                {
                    whereClause += "PDistributor.BranchId IN (";
                    whereClause += string.Join(", ", branchIDs.Select(id => QuoteListValue(id)));
                    whereClause += ") AND ";
                }

                // Without distributor IDs the lookups above never run, so all four lists are empty
                // and the result stays empty.
                if (!string.IsNullOrEmpty(strDisId))
                {
                    // Trailing commas and spaces are removed, so "D1,D2," becomes "D1,D2".
                    string trimmedString = strDisId.TrimEnd(',', ' ');

                    if (whereClause.EndsWith(" AND "))
                    {
                        // Removes the five characters of the last " AND " before the distributor
                        // clause is added. For example, with areas A1 and A2 and distributors D1
                        // and D2 the result is PDistributor.AreaId IN ("A1", "A2") AND
                        // PDistributor.DistributorID IN ("D1", "D2").
                        whereClause = whereClause.Substring(0, whereClause.Length - 5);
                    }

                    if (!string.IsNullOrEmpty(trimmedString))
                    {
                        if (!string.IsNullOrEmpty(whereClause))
                        {
                            whereClause += " AND ";
                        }
                        whereClause += "PDistributor.DistributorID IN (";
                        whereClause += string.Join(", ", trimmedString.Split(',').Select(id => QuoteListValue(id.Trim())));
                        whereClause += ")";
                    }
                }
            }
            return whereClause;
        }
        /// <summary>
        /// Wraps a value in double quotes and doubles any quote inside it. For example, ab"c
        /// becomes "ab""c", and null becomes "".
        /// </summary>
        private static string QuoteListValue(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
        /// <summary>
        /// Removes every selected item from the visible criteria list.
        /// </summary>
        protected void btnRemoveValue_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // ToList takes a snapshot first so that removing items does not change the collection
            // while it is being enumerated.
            foreach (var item in lstCriteria.Items.Cast<ListItem>().Where(item => item.Selected).ToList())
            {
                lstCriteria.Items.Remove(item);
            }
            btnRemoveValue.Enabled = lstCriteria.Items.Count > 0;
        }
       
        /// <summary>
        /// Runs the report. It resolves the selected distributor names for the header, copies the
        /// session criteria into a DataSet, builds the filter, stores it under a new timestamp key
        /// and calls the stored procedure. On success it binds the first result table, keeps the
        /// whole DataSet in session for export and, when criteria changed, saves the header text.
        /// Errors are written to the report log, not shown to the user.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            gvResults.DataSource = null;
            lblErrorMsg.Text = "";
            string whereClause = string.Empty;
            string validationSelection = string.Empty;
            StringBuilder query = new StringBuilder();
            StringBuilder queryParam = new StringBuilder();
            List<string> selectedDistributorNames = new List<string>();

            try
            {                
                // Nothing runs unless at least one distributor is selected; otherwise the message
                // at the end of the method is shown.
                if (ddlDistributorPlaceholder.Items.Cast<ListItem>().Any(i => i.Selected))
                {                  
                    string[] selectedValues = ddlDistributorPlaceholder.Items.Cast<ListItem>()
                    .Where(i => i.Selected)
                    .Select(i => i.Value)
                    .ToArray();

                    // Joined with plain commas, for example "D1,D2". This string goes both to
                    // getWhereClauseCriteria through session and to the procedure's
                    // @DistributorIds parameter.
                    string selectedDistributorId = string.Join(",", ddlDistributorPlaceholder.Items.Cast<ListItem>()
                    .Where(i => i.Selected)
                    .Select(i => i.Value));

                    Session["SelectedDistributorId"] = selectedValues;
                    Session["selectedDistributorIdsExec"] = selectedDistributorId;

                    // The shared cm field is given a new command here, and NewMethodInclause adds
                    // its parameters to cm, so that call must stay after this assignment.
                    using (cm = new OdbcCommand())
                    {

                        NewMethodInclause(queryParam, selectedValues, "DistributorId", OdbcType.VarChar);
                        query.AppendLine("SELECT Distributor FROM PDistributor WHERE DistributorId IN (");
                        // NewMethodInclause leaves a trailing comma. For three IDs, "?,?,?,"
                        // becomes "?,?,?".
                        query.AppendLine(queryParam.ToString().TrimEnd(','));
                        query.AppendLine(")");
                        using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                        {
                            cm.Connection = conn;
                            cm.CommandText = query.ToString();
                            conn.Open();
                            using (OdbcDataReader reader = cm.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    selectedDistributorNames.Add(reader["Distributor"].ToString());
                                }
                            }
                            conn.Close();
                        }
                        Session["SelectedDistributorNames"] = selectedDistributorNames;
                        validationSelection = "Selected Distributors: " + string.Join(", ", selectedDistributorNames);
                    }

                    // The table btnAddValue builds; it is null when no criterion was ever added,
                    // in which case the copy below is an empty table and the filter comes out
                    // empty.
                    DataTable criteriaDataTable = Session["SelectedCriteria"] as DataTable;

                    if (criteriaDataTable == null)
                    {
                        export.WriteToLog("btnGo_Click", "criteriaDataTable is null");
                    }

                    DataTable criteriaDataTableCopy = new DataTable();
                    if (criteriaDataTable != null)
                    {
                        // Clone copies only the schema and ImportRow copies each row. A copy is
                        // used because a DataTable can belong to only one DataSet, and adding the
                        // session table itself would tie it to this DataSet.
                        criteriaDataTableCopy = criteriaDataTable.Clone();
                        foreach (DataRow row in criteriaDataTable.Rows)
                        {
                            criteriaDataTableCopy.ImportRow(row);
                        }
                    }

                    DataSet ds = new DataSet();
                    ds.Tables.Add(criteriaDataTableCopy);
                    whereClause = getWhereClauseCriteria(ds);

                    // The key is UserId followed by the current date and time as digits, with the
                    // hour on a 12-hour clock. Later favourites and export steps find this run's
                    // data by this key.
                    string whereId = Session["UserId"].ToString() + DateTime.Now.ToString("yyyyMMddhhmmss");
                    Session["StockValidationDtTimeStamp"] = whereId;
                    Session["fvrowGrp" + whereId] = "";
                    Session["selection" + whereId] = "LoginUserID:" + strLoginId ;
                    string WhereID = whereId;
                    // Stores the filter string in the database under the same key that is passed
                    // to the procedure as @WhereId.
                    insertStamp.InsertTimeStamp(ConfigurationManager.AppSettings["ConnectionString"], whereId, whereClause);

                    DataSet dsList = new DataSet();
                    string havingClause = ddlHavingClause.SelectedValue;
                    string criteria = ddlCriteria.SelectedValue;

                    string val = ddlValue.SelectedValue;
                    export.WriteToLog("btnGo_Click", "Before ODBC Connection");
                    try
                    {
                        using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                        {
                            export.WriteToLog("btnGo_Click", "Inside ODBC Connection");
                            conn.Open();
                            // The procedure is called through text with positional ? markers, so
                            // the Add calls below must stay in the same order as @LoginId through
                            // @value.
                            string exeClosingStockValidation =
                                "Exec prClosingStockValidation @LoginId=?, @DistributorIds=?, @HavingClause=?, @WhereId=?, @Criteria=?, @value=?";

                            export.WriteToLog("btnGo_Click strLoginId", strLoginId);
                            export.WriteToLog("btnGo_Click selectedDistributorIdsExec", selectedDistributorId);
                            export.WriteToLog("btnGo_Click havingClause", havingClause);
                            export.WriteToLog("btnGo_Click WhereId", WhereID);
                            export.WriteToLog("btnGo_Click criteria", criteria);
                            export.WriteToLog("btnGo_Click value", val);
                            using (OdbcCommand exeCommand = new OdbcCommand(exeClosingStockValidation, conn))
                            {
                                exeCommand.CommandType = CommandType.Text;

                                exeCommand.Parameters.Add(new OdbcParameter("@LoginId", OdbcType.VarChar)).Value = strLoginId;
                                exeCommand.Parameters.Add(new OdbcParameter("@DistributorIds", OdbcType.VarChar)).Value = selectedDistributorId;
                                exeCommand.Parameters.Add(new OdbcParameter("@HavingClause", OdbcType.VarChar)).Value = havingClause;
                                exeCommand.Parameters.Add(new OdbcParameter("@WhereId", OdbcType.VarChar)).Value = WhereID;
                                exeCommand.Parameters.Add(new OdbcParameter("@Criteria", OdbcType.VarChar)).Value = criteria;
                                // Only the value is sent as NVarChar; all the other parameters are
                                // VarChar.
                                exeCommand.Parameters.Add(new OdbcParameter("@Value", OdbcType.NVarChar)).Value = val;
                                export.WriteToLog("btnGo_Click", "Before Execution");
                                // A timeout of 0 means the command waits as long as the procedure
                                // needs.
                                exeCommand.CommandTimeout = 0;
                                OdbcDataAdapter adapter = new OdbcDataAdapter(exeCommand);
                                adapter.Fill(dsList);
                                export.WriteToLog("btnGo_Click", "Before Execution");
                                if (dsList.Tables.Count > 0 && dsList.Tables[0].Rows.Count > 0)
                                {
                                    export.WriteToLog("btnGo_Click", "Data filled");
                                    btnAddToFav.Enabled = true;

                                    DataTable dtsNew = dsList.Tables[0];



                                    // The whole DataSet is kept in session; the export handlers
                                    // cast it back to DataSet and use its first table.
                                    Session["ClosingStockReport"] = dsList;

                                    DataTable existingData = Session["ClosingStockReport"] as DataTable;

                                    if (existingData == null)
                                    {
                                        existingData = dtsNew.Copy();
                                    }
                                    else
                                    {
                                        existingData.Merge(dtsNew);
                                    }

                                    gvResults.DataSource = existingData;
                                    gvResults.DataBind();
                                    export.WriteToLog("btnGo_Click", "Data Bind");

                                    // A running total kept in session across Go clicks; each
                                    // successful run adds its row count.
                                    int loadedDataCount = (Session["LoadedDataCount"] != null) ? (int)Session["LoadedDataCount"] : 0;
                                    loadedDataCount += dtsNew.Rows.Count;
                                    Session["LoadedDataCount"] = loadedDataCount;

                                    bool criteriaChanged = (bool?)Session["CriteriaChanged"] ?? false;

                                     
                                    // The header is rebuilt only after the criteria or their
                                    // values changed since the last successful run. Clearing the
                                    // flag afterwards keeps the previous header for later runs
                                    // with unchanged criteria.
                                    if (criteriaChanged)
                                    {
                                        // Empties the criteria table's rows once they have been
                                        // used for this run; the null-conditional covers the case
                                        // where no criteria were ever added.
                                        criteriaDataTable?.Clear();
                                        Session["CriteriaChanged"] = false;
                                        // Prefixes a bold title to the distributor names. The text
                                        // and HTML exports use this as their header.
                                        validationSelection = "<b>Distributor Closing Stock Validation Report</b><br>" + validationSelection;
                                        Session["DistributorClosingStockValidationCriteria"] = validationSelection;
                                    }
                                }
                                else if (dsList.Tables.Count == 0 || dsList.Tables[0].Rows.Count == 0)
                                {
                                    lblErrorMsg.Visible = true;
                                    lblErrorMsg.Text = "Data not found";
                                    lblErrorMsg.Font.Size = 10;
                                    export.WriteToReportLog("No data returned from the stored procedure.");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        export.WriteToReportLog("Error fetching value based on btnGo_Click: " + ex.Message);
                    }
                }                
                else
                {
                    // Shown when no distributor is selected; nothing else runs and session state
                    // is left unchanged.
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "Please select at least one distributor.";
                    lblErrorMsg.Font.Size = 9;
                }
            }
            catch (Exception ex)
            {
                export.WriteToReportLog("Error fetching value based on btnGo_Click: " + ex.Message);
            }
        }
        /// <summary>
        /// Moves the grid to the requested page and binds it again from the report stored in
        /// session.
        /// </summary>
        protected void gvResults_PageIndexChanged(Object source, DataGridPageChangedEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            gvResults.CurrentPageIndex = e.NewPageIndex;
            DataTable existingData = Session["ClosingStockReport"] as DataTable;
            if (existingData != null)
            {
                gvResults.DataSource = existingData;
                gvResults.DataBind();
            }
        }
        /// <summary>
        /// Resets the selections, the visible criteria list and the grid, and removes the saved
        /// header and report from session so the exports find no data.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            ddlDistributorPlaceholder.ClearSelection();
            ddlCriteria.ClearSelection();
            ddlHavingClause.ClearSelection();
            ddlValue.Text = string.Empty;
            lstCriteria.Items.Clear();
            gvResults.DataSource = null;
            gvResults.DataBind();
            Session["DistributorClosingStockValidationCriteria"] = null;
            Session["ClosingStockReport"] = null;

        }

        /// <summary>
        /// Streams the first report table as a CSV download, with the company name from settings as
        /// its header. When no report is in session it shows a message instead.
        /// </summary>
        protected void btnExportCsv_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            export.WriteToLog("DistributorClosingStockValidation.aspx.cs page ", " Inside btnExportCsv_Click() function");
            DataSet exportdataset = new DataSet();
            if (Session["ClosingStockReport"] != null)
            {
                export.WriteToLog("DistributorClosingStockValidation.aspx.cs page btnExportCsv_Click() function", " Session[ClosingStockReport] haing data  ");
                // When the session has no report, the empty DataSet created above fails the
                // table-count test and the message branch runs.
                exportdataset = (DataSet)Session["ClosingStockReport"];
            }
            string reportname = "Distributor Closing Stock Validation Report";
            try
            {
                if (exportdataset != null && exportdataset.Tables.Count > 0 && exportdataset.Tables[0].Rows.Count > 0)
                {
                    string filename = string.Format("{0}_{1}_{2}.xls", Session["UserName"], reportname, DateTime.Now.ToString("yyyyMMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture));
                    // Reads the company name from the settings row with Id COMPANYNAME and uses it
                    // as the report header line.
                    string reportheader = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where Id='COMPANYNAME'");
                    Response.Clear();
                    Response.Buffer = true;
                    Response.AddHeader("content-disposition", "attachment;filename=" + filename + ".csv");
                    Response.ContentType = "application/vnd.csv";
                    DataTable results = exportdataset.Tables[0];
                    string strFilenameValue = export.Export_to_CSV(reportheader, "Distributor Closing Stock Validation", "", "", "", results, true, true);
                    Response.Output.Write(strFilenameValue);
                    Response.Flush();
                    // Response.End stops the request after the CSV body, so no page markup is
                    // appended to the download.
                    Response.End();
                }
                else
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "No data available for Export as CSV";
                    lblErrorMsg.Font.Size = 9;
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("DistributorClosingStockValidation.aspx.cs page, btnExportCSV_Click() function", ex.Message);
            }
        }

        /// <summary>
        /// Streams the whole report DataSet as a text download, with the company name and the saved
        /// criteria header written above it.
        /// </summary>
        protected void btnExportText_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            export.WriteToLog("DistributorClosingStockValidation.aspx.cs page ", " Inside btnExportText_Click() function");
            DataSet exportdataset = new DataSet();
            if (Session["ClosingStockReport"] != null)
            {
                export.WriteToLog("DistributorClosingStockValidation.aspx.cs page btnExportText_Click() function", " Session[ClosingStockReport] haing data  ");
                exportdataset = (DataSet)Session["ClosingStockReport"];
            }
            string exportCriteria = string.Empty;
            string reportname = "Distributor Closing Stock Validation Report";
            try
            {
                if (exportdataset != null && exportdataset.Tables.Count > 0 && exportdataset.Tables[0].Rows.Count > 0)
                {
                    string filename = string.Format("{0}_{1}_{2}.xls", Session["UserName"], reportname, DateTime.Now.ToString("yyyyMMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture));
                    // The header is present only when an earlier Go run saw changed criteria;
                    // otherwise an empty criteria line is passed.
                    if (Session["DistributorClosingStockValidationCriteria"] != null)
                    {
                        exportCriteria = (string)Session["DistributorClosingStockValidationCriteria"];
                    }
                    string reportheader = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where Id='COMPANYNAME'");
                    Response.Clear();
                    Response.AddHeader("content-disposition", "attachment;filename=" + filename + ".txt");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.text";
                    string strFilenameValue = "";
                    strFilenameValue = export.Export_To_Text(reportheader, "Distributor Closing Stock Validation Report", "", "", exportCriteria, exportdataset, true, true);
                    Response.Write(strFilenameValue);
                    Response.End();
                }
                else
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "No data available for Export as text";
                    lblErrorMsg.Font.Size = 9;
                }

            }
            catch (Exception ex)
            {
                export.WriteToLog("DistributorClosingStockValidationReport.aspx page, btnExportTxt_Click() function", ex.Message);
            }
        }
        /// <summary>
        /// Writes the first report table as an HTML table into a .xls file beside the page,
        /// converts it to Excel when the session flag asks for it, and opens the file in a new
        /// window through a startup script.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            export.WriteToLog("DistributorClosingStockValidation.aspx.cs page ", " Inside btnExport_Click() function");
            DataSet exportdataset = new DataSet();
            if (Session["ClosingStockReport"] != null)
            {
                export.WriteToLog("DistributorClosingStockValidation.aspx.cs page btnExport_Click() function", " Session[ClosingStockReport] haing data  ");
                exportdataset = (DataSet)Session["ClosingStockReport"];
            }
            string reportname = string.Empty;
            try
            {
                if (exportdataset != null && exportdataset.Tables.Count > 0 && exportdataset.Tables[0].Rows.Count > 0)
                {
                    export.WriteToLog("DistributorClosingStockValidation.aspx.cs page btnExport_Click() function", " dsExportData haing data  ");
                    reportname = "Distributor Closing Stock Validation Report";
                    string reportId = DistributorClosingStockValidationId.Value.ToString();
                    string strHTMLContent = ConvertDataTableToHTML(exportdataset.Tables[0], reportId);
                    string strFileName = string.Empty;
                    string strPath = string.Empty;
                    string script = string.Empty;
                    // The file name joins the user name, report name and an invariant-culture
                    // timestamp, so each click usually creates a new file.
                    strFileName = string.Format("{0}_{1}_{2}.xls", Session["UserName"], reportname, DateTime.Now.ToString("yyyyMMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture));
                    export.WriteToLog("DistributorClosingStockValidation.aspx.cs page btnExport_Click() function", "  strFileName   " + strFileName);
                    strPath = Server.MapPath(strFileName);
                    // Any existing file is deleted first because AppendText would otherwise add to
                    // its contents.
                    if (System.IO.File.Exists(strPath))
                    {
                        System.IO.File.Delete(strPath);
                    }
                    System.IO.StreamWriter sw = System.IO.File.AppendText(strPath);
                    sw.WriteLine(strHTMLContent);
                    sw.Close();
                    bool bIsExcel = false;
                    export.WriteToLog("DistributorClosingStockValidation.aspx.cs page btnExport_Click() function", "  IsExcel   " + bIsExcel );
                    if (Session["IsExcel"] != null)
                    {
                        export.WriteToLog("DistributorClosingStockValidation.aspx.cs page btnExport_Click() function", "Inside  IsExcel   " + bIsExcel);
                        // IsExcel is parsed from its string form, so it must hold "True" or
                        // "False"; any other text throws and is caught by the handler's log.
                        bIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                        export.WriteToLog("DistributorClosingStockValidation.aspx.cs page btnExport_Click() function", "after  IsExcel   " + bIsExcel);
                    }
                    if (bIsExcel)
                    {
                        genClass.SaveAsExcel(strPath);
                    }
                    export.WriteToLog("DistributorClosingStockValidation.aspx.cs page btnExport_Click() function", "after  SaveAsExcel success   ");
                    // The window opens the saved file by its relative name, which resolves beside
                    // this page, where MapPath placed it.
                    script = "<script language=JavaScript>window.open('" + strFileName + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    // The script is registered only once per request under the "clientScript" key.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(GetType(), "clientScript", script);
                    }
                    export.WriteToLog("DistributorClosingStockValidation.aspx.cs page btnExport_Click() function", " function executed   ");
                }
                else
                {
                    lblErrorMsg.Visible = true;
                    lblErrorMsg.Text = "No data available for Export as Excel";
                    lblErrorMsg.Font.Size = 9;
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("DistributorClosingStockValidationReport.aspx page, btnExport_Click function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }
        /// <summary>
        /// Opens the add-to-favourites page in a popup for the latest Go run, passing that run's
        /// timestamp key as ID and a title stamped with the current time.
        /// </summary>
        public void btnAddToFav_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The key comes from the most recent Go run; without one, Convert.ToString yields an
            // empty string.
            dtTimeStamp = Convert.ToString(Session["StockValidationDtTimeStamp"]);
            string reportName = string.Empty;
            string controlId = "596";
            reportName = "Distributor Closing Stock Validation Report_" + System.DateTime.Now.ToString("yyyyMMMdd-hh-mm-ss");
            string strWinStyle = "AddFavouriteReport.aspx?ControlId=" + controlId + "&RptTitle=" + reportName + "&selection=''&ReportHead=''&ID=" + dtTimeStamp + "";

            string s = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + strWinStyle + "\";mywin.focus();</script>";
            // Writing the script directly to the response puts it ahead of the page markup, so the
            // browser opens the popup as soon as it receives the response.
            Response.Write(s);
        }
        /// <summary>
        /// Builds an HTML table with the saved criteria header in the first row, cleaned column
        /// names in bold on a coloured background, and each cell's text. btnExport writes this
        /// string into the .xls file.
        /// </summary>
        public string ConvertDataTableToHTML(DataTable dt, string reportId)
        {
            StringBuilder builder = new StringBuilder();
            string CellContext = string.Empty;
            string CellContextValue = string.Empty;
            string headerCriteria = string.Empty;
            int Count = 0;

            if (Session["DistributorClosingStockValidationCriteria"] != null)
            {
                headerCriteria = (string)Session["DistributorClosingStockValidationCriteria"];
            }

            builder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

            // The header string is placed directly inside a tr element without a td, so its
            // markup, including the b and br tags, appears as it is.
            builder.Append("<tr>" + headerCriteria + "</tr>");

            builder.Append("<tr>");
            for (int i = Count; i < dt.Columns.Count; i++)
            {
                CellContextValue = dt.Columns[i].ColumnName;

                if (CellContextValue.Contains("{") && CellContextValue.Contains("}"))
                {
                    // Remove's second argument is the index of '}' plus one, so a name starting
                    // with the brace has the whole prefix dropped. For example, "{1}Qty" gives
                    // Remove(0, 3), which leaves "Qty".
                    CellContextValue = CellContextValue.Remove(CellContextValue.IndexOf('{'), CellContextValue.IndexOf('}') + 1);
                }
                builder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + CellContextValue + "</td>");
            }
            builder.Append("</tr>");
            DateTime dateValue;
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                builder.Append("<tr>");
                for (int k = 0; k < dt.Columns.Count; k++)
                {
                    CellContext = dt.Rows[j][k].ToString();
                    // Cells that parse as dates under the invariant culture are written with a
                    // trailing space after the text; all other cells are written exactly as their
                    // string value.
                    if (DateTime.TryParse(CellContext, invariantCulture, System.Globalization.DateTimeStyles.None, out dateValue))
                    {
                        builder.Append("<td>" + CellContext + " </td>");
                    }
                    else
                    {
                        builder.Append("<td>" + dt.Rows[j][k].ToString() + "</td>");
                    }
                }
                builder.Append("</tr>");
            }
            builder.Append("</table>");

            return builder.ToString();
        }
        /// <summary>
        /// Same column-name cleanup and cell output as ConvertDataTableToHTML, but with no criteria
        /// row, no date test, and TableHeader and TableCell CSS classes in place of inline styles.
        /// </summary>
        public string ConvertDataTableToHTMLReport(DataTable dt)
        {
            StringBuilder builder = new StringBuilder();
            string CellContext = string.Empty;
            string CellContextValue = string.Empty;
            builder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            builder.Append("<tr class=\"TableHeader\">");
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                CellContextValue = dt.Columns[i].ColumnName;

                if (CellContextValue.Contains("{") && CellContextValue.Contains("}"))
                {
                    CellContextValue = CellContextValue.Remove(CellContextValue.IndexOf('{'), CellContextValue.IndexOf('}') + 1);
                }
                builder.Append("<td>" + CellContextValue + "</td>");
            }
            builder.Append("</tr>");
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                builder.Append("<tr  class=\"TableCell\">");
                for (int k = 0; k < dt.Columns.Count; k++)
                {
                    CellContext = dt.Rows[j][k].ToString();
                    builder.Append("<td>" + CellContext + "</td>");
                }
                builder.Append("</tr>");
            }
            builder.Append("</table>");
            return builder.ToString();
        }

   
        /// <summary>
        /// Appends one "?," per element and adds a matching parameter, named obj plus its index, to
        /// the cm field. For three values the builder gains "?,?,?," and parameters DistributorId0
        /// to DistributorId2. The caller trims the last comma, and cm must already hold the command
        /// that will run the query.
        /// </summary>
        private void NewMethodInclause(StringBuilder queryParam, object[] arr, string obj, OdbcType type)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                queryParam.Append("?,");
                cm.Parameters.Add(new OdbcParameter(obj + i.ToString(), type)).Value = arr[i];
            }
        }
    }
}
