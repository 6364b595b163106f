/*
 * Builds the HTML for a tabbed edit form for one record, driven by per-template column settings,
 * and places it in lblDiv.Text. CreateDynamicForm_Update first reads the template's visible column
 * rows, together with each column's SQL type, through ExecuteParameterizedQuery. It then fetches
 * the record's values with a second query and copies them into an added "Values" column. Finally
 * it groups the rows by TabName and writes one tab button and one panel per tab, picking each
 * control from the DataValues spec or from the column name and type. Along the way it sets the
 * shared Session["ColumnId"], ds, strQuery, strOPenTab and strCheckList for the rest of the page.
 */
using AjaxControlToolkit;
using prjGridNavigator;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;

public partial class SelsalixTemplate : System.Web.UI.Page
{
    /// <summary>
    /// Runs a parameterized query on the connection string stored under the "SqlConnectionString"
    /// app setting and returns the filled DataSet. The using blocks dispose the adapter, command
    /// and connection even when Fill throws, so the exception reaches the caller with nothing left
    /// open.
    /// </summary>
    private static DataSet ExecuteParameterizedQuery(string query, params SqlParameter[] parameters)
    {
        DataSet result = new DataSet();
        using (SqlConnection connection = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]))
        using (SqlCommand command = new SqlCommand(query, connection))
        using (SqlDataAdapter adapter = new SqlDataAdapter(command))
        {
            // A SqlParameter can belong to only one command's collection at a time, so callers
            // build new SqlParameter objects for each call instead of reusing them.
            command.Parameters.AddRange(parameters);
            // Fill opens the closed connection itself and closes it again afterwards. A select
            // that returns no rows still adds a table, so callers can read Tables[0] and check its
            // row count.
            adapter.Fill(result);
        }
        return result;
    }

    /// <summary>
    /// Reads strTemplateId, strPostedtableName and strTemplateMasterID, which must hold the
    /// template, table and record before the call. Every exception is caught and logged at the
    /// bottom, so a failure anywhere leaves lblDiv empty instead of reaching the page.
    /// </summary>
    private void CreateDynamicForm_Update()
    {
        try
        {
            // Cleared first because lblDiv is only assigned again when at least one tab exists. On
            // no rows or an exception, the label therefore shows nothing instead of a previous
            // form.
            lblDiv.Text = string.Empty;
            exp.WriteToLog("CreateDynamicForm_Update()", "Bind Controls For Update");
            // Joins the detail rows to INFORMATION_SCHEMA.COLUMNS on BaseTable and
            // BaseTableColumn, which adds COLUMN_NAME and the SQL type name in DATA_TYPE to each
            // visible row of the template. The IN subquery then drops any row whose ColumnName is
            // not a real column of the posted table.
            strQuery = @"Select SelsalixTemplateDetails.*,COLUMN_NAME,DATA_TYPE from INFORMATION_SCHEMA.COLUMNS,SelsalixTemplateDetails where 
            table_name = SelsalixTemplateDetails.BaseTable and COLUMN_NAME = BaseTableColumn  AND Visible=1 and  TemplateMasterId=@TemplateId"
                + " and ColumnName in (select Distinct COLUMN_NAME from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME=@TableName)";

            // A null template id or table name is sent as DBNull.Value. Under the usual ANSI null
            // handling '=' never matches NULL, so the result is simply empty.
            DataSet dstemplate = ExecuteParameterizedQuery(strQuery,
                new SqlParameter("@TemplateId", (object)strTemplateId ?? DBNull.Value),
                new SqlParameter("@TableName", (object)Convert.ToString(strPostedtableName) ?? DBNull.Value));

            // Comma-separated list of the column names to select, built in query order.
            String strColumnName = "";
            String strPrimaryColumn = "";
            string strHyperLinkColumn = "";
            // Start empty, so when the template has no rows dtTab has no rows and the whole
            // rendering block further down is skipped.
            DataView dvTab = new DataView();
            DataTable dtTab = new DataTable();

            if (dstemplate.Tables[0].Rows.Count > 0)
            {
                // Reset before the loop so ids from an earlier call do not pile up in the session
                // value.
                Session["ColumnId"] = null;
                for (int i = 0; i < dstemplate.Tables[0].Rows.Count; i++)
                {
                    // The condition on the next line holds for every i inside the loop, so each
                    // name gets a comma, e.g. "Name,City,". The TrimEnd(',') in the record query
                    // removes the final one.
                    strColumnName += dstemplate.Tables[0].Rows[i]["ColumnName"].ToString();
                    strColumnName += (i < dstemplate.Tables[0].Rows.Count) ? "," : string.Empty;

                    // Bit columns turn into the strings "True" or "False". If several rows are
                    // flagged as primary, the last one wins and becomes the WHERE column of the
                    // record query.
                    if (dstemplate.Tables[0].Rows[i]["IsPrimary"].ToString() == "True")
                    {
                        strPrimaryColumn = dstemplate.Tables[0].Rows[i]["ColumnName"].ToString();
                    }
                    else
                    {
                        // Session["ColumnId"] is an object, so += concatenates strings: starting
                        // from null, non-key rows with Id 5 and 8 give "5,8,". The key column's id
                        // is never added.
                        Session["ColumnId"] += dstemplate.Tables[0].Rows[i]["Id"].ToString() + ",";
                    }
                    if (dstemplate.Tables[0].Rows[i]["IsHyperLink"].ToString() == "True")
                    {
                        // Uses BaseTableColumn, not ColumnName. If several rows are hyperlinks,
                        // the last one is kept.
                        strHyperLinkColumn = dstemplate.Tables[0].Rows[i]["BaseTableColumn"].ToString();
                    }
                }
                // When no row is flagged primary, the hyperlink column becomes the key used to
                // look up the record.
                if (strPrimaryColumn == "" && strHyperLinkColumn != "")
                {
                    strPrimaryColumn = strHyperLinkColumn;
                }

                // Extra string column that carries each column's current value from the record
                // query into the rendering loop.
                dstemplate.Tables[0].Columns.Add("Values", typeof(string));
                // The DataView stays bound to the live table, so values written into "Values"
                // below still show up when the view is filtered per tab later.
                dvTab = dstemplate.Tables[0].DefaultView;
                dvTab.Sort = "TabName ASC";
                // Distinct, sorted tab names: rows with TabName "B", "A", "B" give "A", "B". This
                // order fixes the order of both the tab buttons and the panels.
                dtTab = dvTab.ToTable(true, "TabName");
            }

            // The column list and key column come from the template rows, and the table name is
            // wrapped in brackets with any ']' doubled. For columns Name and City on table
            // Customer keyed by Id, the query is "Select top(1)Name,City from [Customer] where
            // Id=@RecordId".
            strQuery = "Select top(1)" + strColumnName.TrimEnd(',') + " from [" + Convert.ToString(strPostedtableName).Replace("]", "]]") + "] where " + strPrimaryColumn + "=@RecordId";
            exp.WriteToLog("CreateDynamicForm_Update()", "Bind Controls For Update strQuery " + strQuery);
            // strTemplateMasterID is bound as the key value of the record to edit. top(1) means at
            // most one row comes back.
            DataSet dsValues = ExecuteParameterizedQuery(strQuery,
                new SqlParameter("@RecordId", (object)strTemplateMasterID ?? DBNull.Value));
            if (dsValues.Tables[0].Rows.Count > 0)
            {
                // With top(1) this outer loop runs zero or one time. When no row matches, every
                // "Values" cell stays null and renders as an empty string.
                for (int i = 0; i < dsValues.Tables[0].Rows.Count; i++)
                {
                    for (int j = 0; j < dsValues.Tables[0].Columns.Count; j++)
                    {
                    
                        for (int k = 0; k < dstemplate.Tables[0].Rows.Count; k++)
                        {
                            // Matches a result column to a template row by exact, case-sensitive
                            // name. The break means only the first template row with that
                            // ColumnName receives the value.
                            if (dsValues.Tables[0].Columns[j].ColumnName == dstemplate.Tables[0].Rows[k]["ColumnName"].ToString())
                            {
                                dstemplate.Tables[0].Rows[k]["Values"] = dsValues.Tables[0].Rows[i][j];
                                // Marks the edited rows as unchanged. Rendering reads the current
                                // values either way.
                                dstemplate.Tables[0].AcceptChanges();
                                break;
                            }
                        }
                    }
                }
            }

            StringBuilder sbResult = new StringBuilder();

            // Marker kept in session to show how far the method got.
            Session["ErrorPosition"] = "After getting ds from getDatasetForColumns()";
            if (dtTab.Rows.Count > 0)
            {

                DataTable mytable = dtTab;

                if (mytable.Rows.Count > 0)
                {
                    // Opens the tab strip: one button per distinct TabName, each calling the page
                    // script openTab with that name.
                    sbResult.Append("<div class='tab'>");
                    int tabCount = 0;
                    for (int i = 0; i < mytable.Rows.Count; i++)
                    {
                        // Only the first tab gets the id defaultOpen. strOPenTab holds script that
                        // clicks it, so the page can open the first tab when it loads.
                        if (tabCount == 0)
                        {
                            string openTab = "defaultOpen";
                            strOPenTab = "document.getElementById('" + openTab + "').click();";
                            sbResult.Append("<button type='button' class='tablinks' id='" + openTab + "' onclick=\"openTab(event, '" + mytable.Rows[i]["TabName"].ToString() + "')\">" + mytable.Rows[i]["TabName"].ToString() + "</button>");
                        }
                        else
                        {
                            // Other buttons get "1" in front of the tab name, so a button's id
                            // never equals the id of its panel, which is the bare tab name.
                            sbResult.Append("<button type='button' class='tablinks' id='1" + mytable.Rows[i]["TabName"].ToString() + "' onclick=\"openTab(event, '" + mytable.Rows[i]["TabName"].ToString() + "')\">" + mytable.Rows[i]["TabName"].ToString() + "</button>");
                        }
                        // After the loop tabCount equals the number of tabs. The panel loop uses
                        // it to find the last panel.
                        tabCount++;
                    }
                    sbResult.Append(" </div>");
                    exp.WriteToLog("CreateDynamicForm_Update()", "Bind Controls For Update Tab Created " + strQuery);

                    for (int k = 0; k < mytable.Rows.Count; k++)
                    {
                        // Narrows the view to one tab. ToTable copies those rows, Values included,
                        // into a new table in the shared ds field, which is replaced for each tab.
                        dvTab.RowFilter = "TabName = '" + dtTab.Rows[k]["TabName"].ToString() + "'";
                        ds = new DataSet();
                        ds.Tables.Add(dvTab.ToTable());

                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            // The panel's id is the tab name, which is the second argument openTab
                            // receives from the matching button.
                            sbResult.Append("<div id='" + mytable.Rows[k]["TabName"].ToString() + "' class='tabcontent'>");
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                string AllowFreeze = "";
                                string strColumnValue = "";
                                // Only an explicit "False" disables the control. A DBNull
                                // IsColumnEditable turns into "" and the control stays editable.
                                if (Convert.ToString(ds.Tables[0].Rows[i]["IsColumnEditable"]) == "False")
                                {
                                    AllowFreeze = "disabled";
                                }
                                // Convert.ToString turns a DBNull value into "", so a missing
                                // value renders as empty text.
                                if (Convert.ToString(ds.Tables[0].Rows[i]["Values"]) != null)
                                {
                                    strColumnValue = Convert.ToString(ds.Tables[0].Rows[i]["Values"]).Trim();
                                }
                                
                                // Option source for list-type controls. It is filled only by the
                                // brace-form DataValues branch below.
                                DataSet dstable = new DataSet();

                                // A column named ID, in any letter case, skips all the
                                // control-type logic and is rendered as a plain text box at the
                                // end.
                                if (!(Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]).ToUpper()).Equals("ID"))
                                {

                                    // "Data_Type" finds the DATA_TYPE column because DataTable
                                    // column lookup falls back to a case-insensitive match. The
                                    // value is the SQL type name such as int or nvarchar.
                                    String controlType = Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]);
                                    String strDataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);
                                    // Convert.ToInt32 throws on a DBNull Sequence, which sends the
                                    // whole form to the catch block.
                                    int strSequence = Convert.ToInt32(ds.Tables[0].Rows[i]["Sequence"]);

                                    if (controlType != null)
                                    {
                                        if (controlType.ToUpper().Contains("DATE"))
                                        {
                                            DateTime date = DateTime.Now;
                                            string dateInString = date.ToString("dd MMM yyyy");

                                            // A non-empty value that Convert.ToDateTime cannot
                                            // parse throws a FormatException here, which lands in
                                            // the catch and leaves the form unrendered.
                                            if (strColumnValue != "")
                                            {
                                                date = Convert.ToDateTime(strColumnValue);
                                                dateInString = date.ToString("dd MMM yyyy");
                                            }
                                        }
                                    }
                                    // DataValues comes in two forms. A brace-wrapped list of
                                    // bracketed fields picks the control code and its options. A
                                    // plain list separated by ':' or '|' gives the options
                                    // directly.
                                    if (!string.IsNullOrEmpty(strDataValues))
                                    {
                                        if (strDataValues.Contains('{'))
                                        {
                                            // Cuts off the first and last characters and splits on
                                            // "],[". "{[Dept.Id],[Name],[where
                                            // Active=1],[1],[],[]}" becomes "[Dept.Id", "Name",
                                            // "where Active=1", "1", "", "]", and the two replaces
                                            // below strip the stray brackets from the ends.
                                            strDataValues = strDataValues.Substring(1, strDataValues.Length - 2);
                                            string[] strDataValuesArray = strDataValues.Split(new string[] { "],[" }, StringSplitOptions.None);
                                            string[] strChecklst;
                                            string[] strRadiolst;
                                            if (strDataValuesArray.Length > 0)
                                            {
                                                strDataValuesArray[0] = strDataValuesArray[0].ToString().Replace("[", "");
                                                strDataValuesArray[strDataValuesArray.Length - 1] = strDataValuesArray[strDataValuesArray.Length - 1].ToString().Replace("]", "");
                                                // Field 0 is a table-qualified key column, field 1
                                                // the display column, field 2 text placed after the
                                                // table name, and field 3 the control code. When
                                                // field 0 is blank, the options come from field 5
                                                // instead.
                                                if (strDataValuesArray[0].ToString().Trim() != "")
                                                {
                                                    // The table name is the part of field 0 before its
                                                    // first '.'. The example above yields "select
                                                    // Dept.Id as ID,Name as NAME from Dept where
                                                    // Active=1 Order by Name". Field 0 without a '.'
                                                    // makes Substring throw, and the catch ends the
                                                    // form.
                                                    strQuery = "select " + strDataValuesArray[0].ToString() + " as ID," + strDataValuesArray[1].ToString() + " as NAME from " + strDataValuesArray[0].ToString().Substring(0, strDataValuesArray[0].ToString().IndexOf('.')) + " " + strDataValuesArray[2].ToString() + " Order by " + strDataValuesArray[1].ToString() + "";
                                                    // The literal token @UserId in field 2 is replaced
                                                    // by the session's UserId as a quoted string literal
                                                    // with each apostrophe doubled, so a value like
                                                    // O'Neil becomes 'O''Neil'.
                                                    strQuery = strQuery.Replace("@UserId", "'" + Convert.ToString((string)System.Web.HttpContext.Current.Session["UserId"]).Replace("'", "''") + "'");
                                                    // Uses the "ConnectionString" app setting, which is
                                                    // a different key from the one
                                                    // ExecuteParameterizedQuery reads. The ID and NAME
                                                    // aliases above name the columns the option loops
                                                    // read.
                                                    dstable = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                                }
                                                else if (strDataValuesArray[5].ToString().Trim() != "")
                                                {
                                                    strChecklst = strDataValuesArray[5].ToString().Trim().Split(':');
                                                    strRadiolst = strDataValuesArray[5].ToString().Trim().Split('|');

                                                    // ':' is tested before '|', so "A:B|C" gives the
                                                    // options "A" and "B|C". Each piece is used as both
                                                    // the option's ID and its NAME.
                                                    if (strChecklst.Length > 0 && strDataValuesArray[5].ToString().Trim().Contains(":"))
                                                    {
                                                        DataTable mytablebid = new DataTable();
                                                        mytablebid.Columns.Add("ID", typeof(string));
                                                        mytablebid.Columns.Add("NAME", typeof(string));
                                                        for (int x = 0; x < strChecklst.Length; x++)
                                                        {
                                                            mytablebid.Rows.Add(strChecklst[x].ToString(), strChecklst[x].ToString());
                                                        }
                                                        dstable.Tables.Add(mytablebid);
                                                    }
                                                    else if (strRadiolst.Length > 0 && strDataValuesArray[5].ToString().Trim().Contains("|"))
                                                    {
                                                        DataTable mytablebid = new DataTable();
                                                        mytablebid.Columns.Add("ID", typeof(string));
                                                        mytablebid.Columns.Add("NAME", typeof(string));
                                                        for (int x = 0; x < strRadiolst.Length; x++)
                                                        {
                                                            mytablebid.Rows.Add(strRadiolst[x].ToString(), strRadiolst[x].ToString());
                                                        }
                                                            dstable.Tables.Add(mytablebid);
                                                    }
                                                    
                                                }

                                                // Field 3 selects the control: 0 is a free input
                                                // chosen by name or type, 1 a single select, 2 a
                                                // multi select, 3 a checkbox, 4 a checkbox list, 5
                                                // radio buttons and 6 a read-only label. Any other
                                                // code behaves like 0, with a different date test.
                                                switch (strDataValuesArray[3].ToString())
                                                {
                                                    case "0":
                                                        if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                                        {
                                                            AllowFreeze = "disabled";
                                                        }
                                                        // The tests run in order: Password in the name, then
                                                        // Address in the name, then numeric SQL types. A
                                                        // column named BillingAddress of type int therefore
                                                        // gets a textarea, not a number box.
                                                        if (Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]).Contains("Password"))
                                                        {
                                                            sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + " </label><input type ='password' autocomplete='off'  class='form-control txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "'  value='" + strColumnValue + "'  " + AllowFreeze + "/></div>");
                                                        }
                                                        else if (ds.Tables[0].Rows[i]["ColumnName"].ToString().Contains("Address"))
                                                        {
                                                            sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><textarea type ='text' autocomplete='off' class='form-control txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "'  rows ='3'  " + AllowFreeze + " >" + strColumnValue + "</textarea> </div>");
                                                        }
                                                        else if (controlType.Contains("int") || controlType.Contains("decimal") || controlType.Contains("money") || controlType == "numeric" || controlType == "float" || controlType == "real")
                                                        {
                                                            sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><input type ='number' autocomplete='off' min='0'  class='form-control number' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "' required  onkeypress='return isNumberKeyDecimal(event, this);' " + AllowFreeze + " value='" + strColumnValue + "' /></div>");
                                                        }
                                                        else if (controlType.Contains("Date"))
                                                        {
                                                            DateTime date = DateTime.Now;
                                                            date = date.Date;
                                                            String strDate = date.ToString("dd/MMM/yyyy");
                                                            // This branch always shows today's date rather than
                                                            // the stored value. maxlength 11 matches the length
                                                            // of "dd/MMM/yyyy" with a three-letter month.
                                                            sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><input type ='text' autocomplete='off' class='form-control datepicker txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "' required maxlength='11' value='" + strDate.Replace("-", "/") + "' " + AllowFreeze + "  /></div>");
                                                        }
                                                        else
                                                        {
                                                            // The stored value is HTML-encoded here before it
                                                            // goes into the value attribute.
                                                            sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><input type ='text' autocomplete='off' class='form-control txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "'  " + AllowFreeze + " value='" + System.Web.HttpUtility.HtmlEncode(strColumnValue) + " ' /></div>");
                                                        }
                                                        break;
                                                    case "1":
                                                        // The first option, with value '0', is a "SELECT
                                                        // ..." prompt shown when nothing else matches.
                                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><select class='form-control combo' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' " + AllowFreeze + "><option value = '0'> SELECT " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</option>");
                                                        if (dstable.Tables.Count > 0 && dstable.Tables[0].Rows.Count > 0)
                                                        {
                                                            for (int j = 0; j < dstable.Tables[0].Rows.Count; j++)
                                                            {
                                                                string strSelected = "";
                                                                // Exact comparison against ID or Name, so a stored
                                                                // "3" selects the option whose ID is 3. "Name" finds
                                                                // the NAME column through the case-insensitive
                                                                // column lookup.
                                                                if (strColumnValue == dstable.Tables[0].Rows[j]["ID"].ToString() || strColumnValue == dstable.Tables[0].Rows[j]["Name"].ToString())
                                                                {
                                                                    strSelected = "selected";
                                                                }
                                                                sbResult.Append("<option value ='" + dstable.Tables[0].Rows[j]["ID"] + "' " + strSelected + "> " + dstable.Tables[0].Rows[j]["Name"] + " </option>");
                                                            }
                                                        }
                                                        sbResult.Append("</select></div>");
                                                        break;
                                                    case "2":
                                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><select class='form-control list' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' " + AllowFreeze + " multiple>");
                                                        // Reads dstable.Tables[0] directly, so this case
                                                        // expects the spec to have filled dstable above.
                                                        if (dstable.Tables[0].Rows.Count > 0)
                                                        {
                                                            for (int j = 0; j < dstable.Tables[0].Rows.Count; j++)
                                                            {
                                                                string strSelected = "";
                                                                // A substring test: a stored value such as "1,3"
                                                                // selects every option whose ID or Name appears
                                                                // anywhere in it.
                                                                if (strColumnValue.Contains(dstable.Tables[0].Rows[j]["ID"].ToString()) || strColumnValue.Contains(dstable.Tables[0].Rows[j]["Name"].ToString()))
                                                                {
                                                                    strSelected = "selected";
                                                                }
                                                                sbResult.Append("<option value ='" + dstable.Tables[0].Rows[j]["ID"] + "' title='" + dstable.Tables[0].Rows[j]["Name"] + "' " + strSelected + " > " + dstable.Tables[0].Rows[j]["Name"] + " </option>");
                                                            }
                                                        }
                                                        sbResult.Append("</select></div>");

                                                        break;
                                                    case "3":
                                                        string strChecked = "";
                                                        // A bit value turns into "True", so only a set bit
                                                        // renders the box checked.
                                                        if (strColumnValue == "True")
                                                        {
                                                            strChecked = "checked";
                                                        }
                                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label> <input type ='checkbox' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' class='chkbox' " + AllowFreeze + "  " + strChecked + "/></div>");
                                                        break;
                                                    case "4": //checkbox List
                                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><select class='3col active chkList' name='basic[]' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' " + AllowFreeze + " multiple>");
                                                        if (dstable.Tables[0].Rows.Count > 0)
                                                        {
                                                            for (int j = 0; j < dstable.Tables[0].Rows.Count; j++)
                                                            {
                                                                string strSelected = "";
                                                                // Same substring test as the multi select. The
                                                                // stored text can hold several chosen values.
                                                                if (strColumnValue.Contains(dstable.Tables[0].Rows[j]["ID"].ToString()) || strColumnValue.Contains(dstable.Tables[0].Rows[j]["Name"].ToString()))
                                                                {
                                                                    strSelected = "selected";
                                                                }
                                                                sbResult.Append("<option value ='" + dstable.Tables[0].Rows[j]["ID"] + "' " + strSelected + "> " + dstable.Tables[0].Rows[j]["Name"] + " </option>");
                                                            }
                                                        }
                                                        sbResult.Append("</select></div>");
                                                        // Script that turns every multi select with class
                                                        // chkList into a checkbox-list widget. It is the
                                                        // same string no matter how many such columns the
                                                        // form has.
                                                        strCheckList = "$('select[multiple].chkList').multiselect();";
                                                        break;
                                                    case "5": //Radio button
                                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + " </label>");
                                                        if (dstable.Tables[0].Rows.Count > 0)
                                                        {
                                                            for (int j = 0; j < dstable.Tables[0].Rows.Count; j++)
                                                            {
                                                                string strSelected = "";
                                                                if (strColumnValue == dstable.Tables[0].Rows[j]["ID"].ToString() || strColumnValue == dstable.Tables[0].Rows[j]["Name"].ToString())
                                                                {
                                                                    strSelected = "checked";
                                                                }
                                                                // Every radio of one column shares the column name
                                                                // as its name attribute, so the browser lets only
                                                                // one be checked. "Id" finds the ID column
                                                                // case-insensitively.
                                                                sbResult.Append("<input type ='radio'  class='rdio' name='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' value='" + dstable.Tables[0].Rows[j]["Id"].ToString() + "'  " + AllowFreeze + " " + strSelected + "> " + dstable.Tables[0].Rows[j]["Name"].ToString() + "");
                                                            }
                                                        }
                                                        sbResult.Append("</div>");
                                                        break;
                                                    case "6":
                                                        // Shows the stored value as text with no input, so
                                                        // nothing for this column is editable on the form.
                                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><label' class='form-control lbl' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "'>" + strColumnValue + "</label> </div>");
                                                        break;
                                                    default:
                                                        // Unlike case 0, the date test comes before the
                                                        // Address test and matches the lowercase "date", and
                                                        // the stored value is shown when present.
                                                        if (ds.Tables[0].Rows[i]["ColumnName"].ToString().ToUpper() == "ID")
                                                        {
                                                            AllowFreeze = "disabled";
                                                        }
                                                        if (Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]).Contains("Password"))
                                                        {
                                                            sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + " </label><input type ='password' autocomplete='off'  class='form-control txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "'  value='" + strColumnValue + "'  " + AllowFreeze + "/></div>");
                                                        }
                                                        else if (Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]).Contains("int") || Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]).Contains("decimal") || Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]).Contains("money") || Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]) == "numeric" || Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]) == "float" || Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]) == "real")
                                                        {
                                                            sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><input type ='number' autocomplete='off' min='0'  class='form-control number' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "' required  onkeypress='return isNumberKeyDecimal(event, this);' " + AllowFreeze + "  value='" + strColumnValue + "' /></div>");
                                                        }
                                                        else if (Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]).Contains("date"))
                                                        {
                                                            DateTime date = DateTime.Now;
                                                            date = date.Date;
                                                            String strDate = date.ToString("dd/MMM/yyyy");
                                                            // A stored value is reformatted through
                                                            // Convert.ToDateTime, and an empty one falls back to
                                                            // today. '/' in the format is the culture's date
                                                            // separator, so Replace("-", "/") makes cultures
                                                            // that use '-' still produce slashes.
                                                            sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><input type ='text' autocomplete='off' class='form-control datepicker txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "' required maxlength='11' value='" + (strColumnValue != "" ? Convert.ToDateTime(strColumnValue).ToString("dd/MMM/yyyy") : strDate).Replace("-", "/") + "' " + AllowFreeze + " /></div>");

                                                        }
                                                        else if (ds.Tables[0].Rows[i]["ColumnName"].ToString().Contains("Address"))
                                                        {
                                                            sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><textarea type ='text' autocomplete='off' class='form-control txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "'  rows ='3'  " + AllowFreeze + ">" + strColumnValue + "</textarea> </div>");
                                                        }
                                                        else
                                                        {
                                                            sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><input type ='text' autocomplete='off' class='form-control txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "'  " + AllowFreeze + " value='" + strColumnValue + "'/></div>");
                                                        }
                                                        break;

                                                }
                                            }
                                        }
                                        else
                                        {
                                            string[] strChecklst;
                                            string[] strRadiolst;
                                            // Plain list form: ':' gives a single select and '|'
                                            // gives a multi select. A value with neither separator
                                            // writes no markup for this column.
                                            strChecklst = strDataValues.Split(':');
                                            strRadiolst = strDataValues.Split('|');

                                            if (strChecklst.Length > 0 && strDataValues.Contains(":"))
                                            {
                                                DataTable mytablebid = new DataTable();
                                                mytablebid.Columns.Add("ID", typeof(string));
                                                mytablebid.Columns.Add("NAME", typeof(string));
                                                for (int x = 0; x < strChecklst.Length; x++)
                                                {
                                                    mytablebid.Rows.Add(strChecklst[x].ToString(), strChecklst[x].ToString());
                                                }
                                                sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><select class='form-control combo' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' " + AllowFreeze + "><option value = '0'> SELECT " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</option>");

                                                if (mytablebid.Rows.Count > 0)
                                                {
                                                    for (int j = 0; j < mytablebid.Rows.Count; j++)
                                                    {
                                                        string strSelected = "";
                                                        // Substring test even for this single select, so
                                                        // more than one option can get "selected" when one
                                                        // option's text is contained in another's.
                                                        if (strColumnValue.Contains(mytablebid.Rows[j]["ID"].ToString()) || strColumnValue.Contains(mytablebid.Rows[j]["Name"].ToString()))
                                                        {
                                                            strSelected = "selected";
                                                        }
                                                        sbResult.Append("<option value ='" + mytablebid.Rows[j]["ID"] + "' " + strSelected + "> " + mytablebid.Rows[j]["Name"] + " </option>");
                                                    }
                                                }
                                                sbResult.Append("</select></div>");
                                            }
                                            else if (strRadiolst.Length > 0 && strDataValues.Contains("|"))
                                            {
                                                DataTable mytablebid = new DataTable();
                                                mytablebid.Columns.Add("ID", typeof(string));
                                                mytablebid.Columns.Add("NAME", typeof(string));
                                                for (int x = 0; x < strRadiolst.Length; x++)
                                                {
                                                    mytablebid.Rows.Add(strRadiolst[x].ToString(), strRadiolst[x].ToString());
                                                }
                                                // The '|' form renders as a multi select with a
                                                // title on each option, matching the markup of
                                                // control code 2.
                                                sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><select class='form-control list' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' " + AllowFreeze + " multiple>");
                                                if (mytablebid.Rows.Count > 0)
                                                {
                                                    for (int j = 0; j < mytablebid.Rows.Count; j++)
                                                    {
                                                        string strSelected = "";
                                                        if (strColumnValue.Contains(mytablebid.Rows[j]["ID"].ToString()) || strColumnValue.Contains(mytablebid.Rows[j]["Name"].ToString()))
                                                        {
                                                            strSelected = "selected";
                                                        }
                                                        sbResult.Append("<option value ='" + mytablebid.Rows[j]["ID"] + "' title='" + mytablebid.Rows[j]["Name"] + "' " + strSelected + "> " + mytablebid.Rows[j]["Name"] + " </option>");
                                                    }
                                                }
                                                sbResult.Append("</select></div>");
                                            }
                                        }
                                    }
                                    else if (Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]).Contains("Password"))
                                    {
                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + " </label><input type ='password' autocomplete='off'  class='form-control txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "'  value='" + strColumnValue + "'  " + AllowFreeze + "/></div>");
                                    }
                                    else if (Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]).Contains("int") || Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]).Contains("decimal") || Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]).Contains("money") || Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]) == "numeric" || Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]) == "float" || Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]) == "real")
                                    {
                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><input type ='number' autocomplete='off' min='0'  class='form-control number' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "' required  onkeypress='return isNumberKeyDecimal(event, this);' " + AllowFreeze + "  value='" + strColumnValue + "' /></div>");
                                    }
                                    else if (Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]).Contains("date"))
                                    {
                                        DateTime date = DateTime.Now;
                                        date = date.Date;
                                        String strDate = date.ToString("dd/MMM/yyyy");
                                        // The same date handling as the default case: a stored
                                        // value is parsed and shown as dd/MMM/yyyy, otherwise
                                        // today's date is shown.
                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><input type ='text' autocomplete='off' class='form-control datepicker txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "' required maxlength='11' value='" + (strColumnValue != "" ? Convert.ToDateTime(strColumnValue).ToString("dd/MMM/yyyy") : strDate).Replace("-", "/") + "' " + AllowFreeze + " /></div>");

                                    }
                                    else if (ds.Tables[0].Rows[i]["ColumnName"].ToString().Contains("Address"))
                                    {
                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><textarea type ='text' autocomplete='off' class='form-control txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "'  rows ='3'  " + AllowFreeze + ">" + strColumnValue + "</textarea> </div>");
                                    }
                                    else
                                    {
                                        sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><input type ='text' autocomplete='off' class='form-control txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "'  " + AllowFreeze + " value='" + strColumnValue + "' /></div>");
                                    }
                                }
                                else
                                {
                                    // ID column: rendered as a plain text input. Only
                                    // IsColumnEditable can disable it.
                                    String strControlType = Convert.ToString(ds.Tables[0].Rows[i]["Data_Type"]);
                                    String strDataValues = Convert.ToString(ds.Tables[0].Rows[i]["DataValues"]);
                                    int strSequence = Convert.ToInt32(ds.Tables[0].Rows[i]["Sequence"]);
                                    sbResult.Append("<div class='form-group col-md-6'><label>" + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "</label><input type ='text' autocomplete='off' class='form-control txt' id='" + ds.Tables[0].Rows[i]["ColumnName"].ToString() + "' placeholder= 'Enter " + ds.Tables[0].Rows[i]["DisplayName"].ToString() + "'  " + AllowFreeze + " value='" + strColumnValue + " ' /></div>");

                                }
                            }
                            // tabCount equals the number of tabs, so only the last panel gets the
                            // Update and Reset buttons, which call the page scripts UpdateTemplate
                            // and ResetForm.
                            if (tabCount == k + 1)
                            {
                                sbResult.Append("<div class='form-group col-md-6'><label style='visibility:hidden;'>hide</label><br/><input type='button' name='Update' value='Update' onclick='UpdateTemplate();' id='btnUpdate' class='btnForGraph' />&nbsp&nbsp&nbsp <input type='button' name='Reset' value='Reset' onclick='ResetForm()' class='btnForGraph' /><img id='processing' style='visibility: hidden' src='images/ajax-loader%20(1).gif' /> </div>");
                            }
                            sbResult.Append("</div>");
                        }
                    }
                    exp.WriteToLog("CreateDynamicForm_Update()", "Controls  Created For Update  " + strQuery);
                }
                // Set only when at least one tab exists. Otherwise lblDiv keeps the empty text
                // from the start of the method.
                lblDiv.Text = sbResult.ToString();
            }
        }
        catch (Exception ex)
        {
            int linenumber;
            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out linenumber);
            exp.WriteToLog("SelsalixTemplate.aspx.cs:CreateDynamicForm_Update()", ex.ToString() + "Line Number " + linenumber);
        }
    }
}
