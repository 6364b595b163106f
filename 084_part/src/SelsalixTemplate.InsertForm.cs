/*
 * Builds the HTML for a tabbed data-entry form from template metadata and puts it into lblDiv.
 * CreateDynamicForm reads the visible columns of the template chosen in ddlTemplate, joined with
 * their SQL Server types from INFORMATION_SCHEMA.COLUMNS, and groups them by TabName into one tab
 * button and one content div per tab. Each column's control is picked from its DataValues
 * descriptor, then its SQL type, then its column name; option lists come either from a built query
 * or from a literal list. HtmlValue and ScriptValue encode each metadata value before it is placed
 * in markup or inline script. Along the way the method writes the class fields ds, strQuery,
 * strOPenTab and strCheckList.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Text;
using System.Net.Mail;
using System.Net.Configuration;
using System.Security.Cryptography;
using System.Web.UI.WebControls.WebParts;


public partial class SelsalixTemplate : System.Web.UI.Page
{
    /// <summary>
    /// Works in two query stages: one query for the whole template, used only to find the tab
    /// names, then one query per tab to build that tab's controls. The HTML is collected in a
    /// StringBuilder and given to lblDiv only at the very end. Any exception is logged and
    /// swallowed, so a failure leaves lblDiv with whatever text it already had and never shows a
    /// half-built form.
    /// </summary>
    private void CreateDynamicForm()
    {
        // Holds the option rows for the current column. It is replaced with a fresh DataSet for
        // every row at the start of the row loop, so a column with no option source never reuses
        // the previous column's options.
        DataSet dsCombo = new DataSet();
        try
        {
            StringBuilder strDynamicForm = new StringBuilder();
            // The join keeps a detail row only when its BaseTable and BaseTableColumn match a real
            // table_name and COLUMN_NAME, so a detail naming a missing column is silently dropped.
            // DATA_TYPE is SQL Server's lowercase type name, which the case-sensitive Contains
            // checks below rely on. Single quotes in the selected value are doubled so it stays
            // one string literal. The result goes into the shared ds field.
            ds = genClass.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT SelsalixTemplateDetails.*,DATA_TYPE,SelsalixTemplateMaster.IsUpdate FROM INFORMATION_SCHEMA.COLUMNS ,SelsalixTemplateDetails,SelsalixTemplateMaster WHERE table_name = SelsalixTemplateDetails.BaseTable and COLUMN_NAME = BaseTableColumn and SelsalixTemplateDetails.TemplateMasterId = SelsalixTemplateMaster.Id and selsalixTemplateDetails.Visible = 1 and TemplateMasterId ='" + ddlTemplate.SelectedValue.Replace("'", "''") + "'  order by Sequence Asc");
            exp.WriteToLog("CreateDynamicForm()", "Bind Controls For Insert");
            // Records a progress marker in session state before the metadata is processed.
            Session["ErrorPosition"] = "After getting ds from getDatasetForColumns()";
            // If the template has no visible, schema-matched columns, nothing below runs and
            // lblDiv is left unchanged.
            if ((ds != null && ds.Tables.Count > 0) && ds.Tables[0].Rows.Count > 0)
            {
                DataView dv = ds.Tables[0].DefaultView;
                // Distinct TabName values, taken from rows already sorted by Sequence. Every tab
                // gets one button and, at most, one content div.
                DataTable dtTabNames = (dv.ToTable(true, new string[] { "TabName" }));
                if ((dtTabNames.Rows.Count > 0))
                {
                    strDynamicForm.Append("<div class='tab'>");
                    // Counts the tab buttons written. After this loop it equals the number of
                    // tabs, and the last-tab check further down depends on that.
                    int chk = 0;
                    for (int intRow = 0; intRow < dtTabNames.Rows.Count; intRow++)
                    {
                        // Only the first tab button gets the fixed id 'defaultOpen'.
                        if (chk == 0)
                        {
                            string defaultOpen = "defaultOpen";
                            // Stores script that clicks the first tab button, so that tab is open
                            // when the script runs.
                            strOPenTab = "document.getElementById('" + defaultOpen + "').click();";
                            // The tab name is script-encoded for the openTab argument inside the
                            // onclick attribute, and HTML-encoded for the button text.
                            strDynamicForm.Append("<button type='button' class='tablinks' id='" + defaultOpen + "' onclick=\"openTab(event, '" + ScriptValue(dtTabNames.Rows[intRow]["TabName"]) + "')\">" + HtmlValue(dtTabNames.Rows[intRow]["TabName"]) + "</button>");
                        }
                        else
                        {
                            // Prefixing the tab name with '1' keeps this button's id different
                            // from the tab's content div, whose id is the bare tab name.
                            strDynamicForm.Append("<button type='button' class='tablinks' id='1" + HtmlValue(dtTabNames.Rows[intRow]["TabName"]) + "' onclick=\"openTab(event, '" + ScriptValue(dtTabNames.Rows[intRow]["TabName"]) + "')\">" + HtmlValue(dtTabNames.Rows[intRow]["TabName"]) + "</button>");
                        }
                        chk = chk + 1;
                    }
                    strDynamicForm.Append(" </div>");
                    {
                        exp.WriteToLog("CreateDynamicForm()", "Tab Created  for Insert");

                        for (int i = 0; i < dtTabNames.Rows.Count; i++)
                        {
                            // Same query as before, narrowed to one tab, so this tab's controls
                            // keep Sequence order. This overwrites the shared ds field, so once
                            // the method ends ds holds only the last tab's rows.
                            ds = genClass.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT SelsalixTemplateDetails.*,DATA_TYPE,SelsalixTemplateMaster.IsUpdate FROM INFORMATION_SCHEMA.COLUMNS ,SelsalixTemplateDetails,SelsalixTemplateMaster WHERE table_name = SelsalixTemplateDetails.BaseTable and COLUMN_NAME = BaseTableColumn and SelsalixTemplateDetails.TemplateMasterId = SelsalixTemplateMaster.Id and selsalixTemplateDetails.Visible = 1 and TemplateMasterId ='" + ddlTemplate.SelectedValue.Replace("'", "''") + "' and TabName='" + dtTabNames.Rows[i]["TabName"].ToString().Replace("'", "''") + "' order by Sequence Asc");
                            // A tab with no rows here gets no content div, even though its button
                            // was already written.
                            if ((ds != null && ds.Tables.Count > 0) && ds.Tables[0].Rows.Count > 0)
                            {
                                // The div id is the tab name, which matches the value the tab
                                // button passes to openTab.
                                strDynamicForm.Append("<div id='" + HtmlValue(dtTabNames.Rows[i]["TabName"]) + "' class='tabcontent'>");

                                for (int Row = 0; Row < ds.Tables[0].Rows.Count; Row++)
                                {
                                    string strIsEditable = "";
                                    // A bit column comes back as a bool whose string form is
                                    // "False". A null reads as an empty string, so a null flag
                                    // leaves the control editable.
                                    if (Convert.ToString(ds.Tables[0].Rows[Row]["IsColumnEditable"]) == "False")
                                    {
                                        strIsEditable = "disabled";

                                    }
                                    dsCombo = new DataSet();
                                    // Exact, case-sensitive match: only a column named exactly
                                    // "ID" becomes the hidden field below. A column named "Id" or
                                    // "id" goes on and is disabled in the switch instead.
                                    if (!Convert.ToString(ds.Tables[0].Rows[Row]["ColumnName"]).Equals("ID"))
                                    {
                                        string strFormControlType = Convert.ToString(ds.Tables[0].Rows[Row]["Data_Type"]);
                                        string strDataSource = Convert.ToString(ds.Tables[0].Rows[Row]["DataValues"]);
                                        int intSequence = Convert.ToInt32(ds.Tables[0].Rows[Row]["Sequence"]);

                                        if ((strFormControlType != null) && (strFormControlType.ToUpper().Contains("DATE")))
                                        {

                                            DateTime now = DateTime.Now;
                                            string curdate = now.ToString("dd MMM yyyy");
                                        }
                                        // An empty DataValues skips straight to the control chosen
                                        // by name and SQL type at the end of this chain.
                                        if ((!string.IsNullOrEmpty(strDataSource)))
                                        {
                                            // A "{" anywhere selects the bracketed descriptor
                                            // form. The parsing below assumes the first and last
                                            // characters are the braces.
                                            if ((strDataSource.Contains("{")))
                                            {

                                                // Drops the first and last characters.
                                                strDataSource = strDataSource.Substring(1, strDataSource.Length - 2);
                                                // For example, "{[Dept.Id],[Name],[],[1],[],[]}" is
                                                // stripped to "[Dept.Id],[Name],[],[1],[],[]".
                                                // Splitting that on "],[" gives six segments:
                                                // "[Dept.Id", "Name", "", "1", "", "]".
                                                string[] segments = strDataSource.Split(new string[] { "],[" }, StringSplitOptions.None);
                                                if (segments.Length > 0)
                                                {
                                                    // Removes the leftover bracket from the first
                                                    // segment and the closing bracket from the last one.
                                                    // In the example these become "Dept.Id" and "".
                                                    segments[0] = segments[0].ToString().Replace("[", "");
                                                    segments[segments.Length - 1] = segments[segments.Length - 1].ToString().Replace("]", "");

                                                    // A non-blank first segment means the options come
                                                    // from a query. Otherwise the sixth segment must
                                                    // hold a literal list. Either way, segments 1 to 3
                                                    // must exist because they are read later.
                                                    if ((segments[0].ToString().Trim() != "") && (segments[0].ToString().Trim() != null))
                                                    {
                                                        // The table name is the text before the first '.' in
                                                        // segment 0, so segment 0 must contain a dot.
                                                        // Segment 2 goes between the table name and Order
                                                        // by, for example a where clause, or nothing. In the
                                                        // example this gives "select Dept.Id as ID,Name as
                                                        // NAME from Dept  Order by Name".
                                                        strQuery = "select " + segments[0].ToString() + " as ID," + segments[1].ToString() + " as NAME from " + segments[0].ToString().Substring(0, segments[0].ToString().IndexOf('.')) + " " + segments[2].ToString() + " Order by " + segments[1].ToString();
                                                        // The first table of the result must have ID and
                                                        // NAME columns, which the query's aliases provide.
                                                        // The switch reads dsCombo.Tables[0].
                                                        dsCombo = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                                                    }
                                                    else if ((segments[5].ToString().Trim() != "") && (segments[5].ToString().Trim() != null))
                                                    {
                                                        // Literal options in segment 5. If both separators
                                                        // appear, the ':' split is used.
                                                        string[] value = segments[5].ToString().Trim().Split(':');
                                                        string[] value2 = segments[5].ToString().Trim().Split('|');

                                                        // Split always returns at least one element, so the
                                                        // Contains test is what actually decides whether
                                                        // this separator is present.
                                                        if ((value.Length > 0) && ((segments[5].ToString().Trim().Contains(":"))))
                                                        {
                                                            DataTable table = new DataTable();
                                                            table.Columns.Add("ID", typeof(string));
                                                            table.Columns.Add("NAME", typeof(string));
                                                            for (int k = 0; k < value.Length; k++)
                                                            {
                                                                // Each literal is both the option value and its
                                                                // text. For example, "Yes:No" gives two rows, (Yes,
                                                                // Yes) and (No, No).
                                                                table.Rows.Add(value[k].ToString(), value[k].ToString());
                                                            }
                                                            dsCombo.Tables.Add(table);
                                                        }
                                                        else if ((value2.Length > 0) && ((segments[5].ToString().Trim().Contains("|"))))
                                                        {
                                                            DataTable table = new DataTable();
                                                            table.Columns.Add("ID", typeof(string));
                                                            table.Columns.Add("NAME", typeof(string));
                                                            for (int k = 0; k < value2.Length; k++)
                                                            {
                                                                table.Rows.Add(value2[k].ToString(), value2[k].ToString());
                                                            }
                                                            dsCombo.Tables.Add(table);
                                                        }

                                                    }
                                                    // Segment 3 is the control-kind code. Any code other
                                                    // than 0 to 6 takes the default branch. Cases 1, 2,
                                                    // 4 and 5 read dsCombo.Tables[0], so they need
                                                    // either a query or a literal list that contains a
                                                    // separator.
                                                    switch (segments[3].ToString())
                                                    {
                                                        case "0":
                                                            // Catches "Id" and other casings that passed the
                                                            // exact-match "ID" test above, and makes them
                                                            // read-only.
                                                            if ((ds.Tables[0].Rows[Row]["ColumnName"].ToString().ToUpper() == "ID"))
                                                            {
                                                                strIsEditable = "disabled";
                                                            }
                                                            // The name checks come first, so a column whose name
                                                            // contains "Password" gets a password box whatever
                                                            // its SQL type.
                                                            if (Convert.ToString(ds.Tables[0].Rows[Row]["ColumnName"]).Contains("Password"))
                                                            {
                                                                // The value is a single space, not empty.
                                                                strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + " </label><input type ='password' autocomplete='off'  class='form-control txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "'  value=' '  " + strIsEditable + "/></div>");
                                                            }
                                                            else if ((ds.Tables[0].Rows[Row]["ColumnName"].ToString().Contains("Address")))
                                                            {
                                                                // In case 0, the Address check comes before the
                                                                // numeric and date checks. An "Address" column of
                                                                // int type therefore gets a textarea here, but a
                                                                // number box in the default branch.
                                                                strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><textarea type ='text' autocomplete='off' class='form-control txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "'  rows ='3'  " + strIsEditable + "></textarea> </div>");
                                                            }
                                                            else if ((strFormControlType.Contains("int")) || (strFormControlType.Contains("decimal")) || (strFormControlType.Contains("money")) || (strFormControlType == "numeric") || (strFormControlType == "float") || (strFormControlType == "real"))
                                                            {
                                                                // Uses a number input with min 0 and a keypress
                                                                // handler. The column is marked required.
                                                                strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><input type ='number' autocomplete='off' min='0'  class='form-control number' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "' required  onkeypress='return isNumberKeyDecimal(event, this);' " + strIsEditable + " /></div>");
                                                            }
                                                            else if (strFormControlType.Contains("date"))
                                                            {
                                                                // The default value is today's date, with the time
                                                                // dropped.
                                                                System.DateTime today = System.DateTime.Now;

                                                                System.DateTime thisYear = today.Date;
                                                                // In a .NET custom format, "/" is the culture's date
                                                                // separator, so some cultures produce "-". The
                                                                // Replace below forces "/". An English month name
                                                                // gives 2+1+3+1+4 = 11 characters, which matches
                                                                // maxlength 11.
                                                                string strCurDate = thisYear.ToString("dd/MMM/yyyy");
                                                                strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><input type ='text' autocomplete='off' class='form-control datepicker txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "' required maxlength='11' value='" + strCurDate.Replace("-", "/") + "' " + strIsEditable + "  /></div>");
                                                            }
                                                            else
                                                            {
                                                                // Any other case-0 column gets a plain text box.
                                                                strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><input type ='text' autocomplete='off' class='form-control txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "'  " + strIsEditable + " /></div>");
                                                            }
                                                            break;
                                                        case "1":
                                                            // Case 1 is a single-choice dropdown. Its first
                                                            // option has value '0' and reads "SELECT
                                                            // <DisplayName>", so '0' means no choice was made.
                                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><select class='form-control combo' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' " + strIsEditable + "><option value = '0'> SELECT " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</option>");
                                                            // Throws if no option table was built. The catch
                                                            // then logs the error, and the whole form is not
                                                            // shown.
                                                            if (dsCombo.Tables[0].Rows.Count > 0)
                                                            {
                                                                for (int j = 0; j < dsCombo.Tables[0].Rows.Count; j++)
                                                                {
                                                                    // The "Name" lookup finds the "NAME" column because
                                                                    // DataRow column lookup falls back to a
                                                                    // case-insensitive match.
                                                                    strDynamicForm.Append("<option value ='" + HtmlValue(dsCombo.Tables[0].Rows[j]["ID"]) + "'> " + HtmlValue(dsCombo.Tables[0].Rows[j]["Name"]) + " </option>");
                                                                }
                                                            }
                                                            strDynamicForm.Append("</select></div>");
                                                            break;

                                                        case "2":
                                                            // Case 2 is a multi-select list. It has no
                                                            // placeholder option, and each option repeats its
                                                            // text as a title tooltip.
                                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><select class='form-control list' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' " + strIsEditable + " multiple>");
                                                            if (dsCombo.Tables[0].Rows.Count > 0)
                                                            {
                                                                for (int j = 0; j < dsCombo.Tables[0].Rows.Count; j++)
                                                                {
                                                                    strDynamicForm.Append("<option value ='" + HtmlValue(dsCombo.Tables[0].Rows[j]["ID"]) + "' " + "title='" + HtmlValue(dsCombo.Tables[0].Rows[j]["Name"]) + "'" + "> " + HtmlValue(dsCombo.Tables[0].Rows[j]["Name"]) + " </option>");
                                                                }
                                                            }

                                                            strDynamicForm.Append("</select></div>");

                                                            break;

                                                        case "3":
                                                            // Case 3 is a checkbox. It ignores any options built
                                                            // for the column.
                                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label> <input type ='checkbox' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' class='chkbox' " + strIsEditable + " /></div>");
                                                            break;
                                                        case "4":
                                                            // Case 4 is a multi-select carrying the chkList
                                                            // class, which the script stored below turns into a
                                                            // multiselect widget.
                                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><select class='3col active chkList' name='basic[]' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' " + strIsEditable + " multiple>");
                                                            if (dsCombo.Tables[0].Rows.Count > 0)
                                                            {
                                                                for (int j = 0; j < dsCombo.Tables[0].Rows.Count; j++)
                                                                {
                                                                    strDynamicForm.Append("<option value ='" + HtmlValue(dsCombo.Tables[0].Rows[j]["ID"]) + "'> " + HtmlValue(dsCombo.Tables[0].Rows[j]["Name"]) + " </option>");
                                                                }
                                                            }
                                                            strDynamicForm.Append("</select></div>");
                                                            // Set when any case-4 column appears. It is the same
                                                            // string whether there are one or many such columns.
                                                            strCheckList = "$('select[multiple].chkList').multiselect();";
                                                            break;
                                                        case "5":
                                                            // Case 5 is a radio group: one radio per option row,
                                                            // all sharing the column name as their group name.
                                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + " </label>");
                                                            if (dsCombo.Tables[0].Rows.Count > 0)
                                                            {
                                                                for (int j = 0; j < dsCombo.Tables[0].Rows.Count; j++)
                                                                {
                                                                    // Reads the "Id" column, which resolves to the "ID"
                                                                    // column by the same case-insensitive lookup.
                                                                    strDynamicForm.Append("<input type ='radio'  class='rdio'  name='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' value='" + HtmlValue(dsCombo.Tables[0].Rows[j]["Id"]) + "'  " + strIsEditable + "> " + HtmlValue(dsCombo.Tables[0].Rows[j]["Name"]) + "");
                                                                }
                                                            }
                                                            strDynamicForm.Append("</div>");
                                                            break;
                                                        case "6":
                                                            // Case 6 shows a label with the column's id in place
                                                            // of an input.
                                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><label' class='form-control lbl' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' /></div>");
                                                            break;
                                                        // Same controls as case 0, but the numeric and date
                                                        // checks come before the Address check.
                                                        default:
                                                            if ((ds.Tables[0].Rows[Row]["ColumnName"].ToString().ToUpper() == "ID"))
                                                            {
                                                                strIsEditable = "disabled";
                                                            }
                                                            if (Convert.ToString(ds.Tables[0].Rows[Row]["ColumnName"]).Contains("Password"))
                                                            {
                                                                strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + " </label><input type ='password' autocomplete='off'  class='form-control txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "'  value=' '  " + strIsEditable + "/></div>");
                                                            }
                                                            else if ((strFormControlType.Contains("int")) || (strFormControlType.Contains("decimal")) || (strFormControlType.Contains("money")) || (strFormControlType == "numeric") || (strFormControlType == "float") || (strFormControlType == "real"))
                                                            {
                                                                strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><input type ='number' autocomplete='off' min='0'  class='form-control number' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "' required  onkeypress='return isNumberKeyDecimal(event, this);' " + strIsEditable + " /></div>");
                                                            }
                                                            else if (strFormControlType.Contains("date"))
                                                            {
                                                                System.DateTime today = System.DateTime.Now;

                                                                System.DateTime thisYear = today.Date;
                                                                string strCurDate = thisYear.ToString("dd/MMM/yyyy");
                                                                strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><input type ='text' autocomplete='off' class='form-control datepicker txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "' required maxlength='11' value='" + strCurDate.Replace("-", "/") + "' " + strIsEditable + " /></div>");
                                                            }
                                                            else if ((ds.Tables[0].Rows[Row]["ColumnName"].ToString().Contains("Address")))
                                                            {
                                                                strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><textarea type ='text' autocomplete='off' class='form-control txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "'  rows ='3'  " + strIsEditable + "></textarea> </div>");
                                                            }
                                                            else
                                                            {
                                                                strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><input type ='text' autocomplete='off' class='form-control txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "'  " + strIsEditable + " /></div>");
                                                            }
                                                            break;
                                                    }
                                                }
                                            }
                                            else
                                            {

                                                // The descriptor has no braces, so DataValues itself
                                                // is the literal list. A value with neither ':' nor
                                                // '|' produces no control at all for this column.
                                                string[] colonItems = strDataSource.Split(':');
                                                string[] value = (strDataSource.Split('|'));

                                                // A ':'-separated list becomes a single-choice
                                                // dropdown with the '0' placeholder. For example,
                                                // "Open:Closed" gives two options.
                                                if ((colonItems.Length > 0) && ((strDataSource.Contains(":"))))
                                                {
                                                    DataTable table = new DataTable();
                                                    table.Columns.Add("ID", typeof(string));
                                                    table.Columns.Add("NAME", typeof(string));
                                                    for (int k = 0; k < colonItems.Length; k++)
                                                    {
                                                        table.Rows.Add(colonItems[k].ToString(), colonItems[k].ToString());
                                                    }
                                                    // Same markup as case 1, built from the local table
                                                    // instead of dsCombo.
                                                    strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><select class='form-control combo' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' " + strIsEditable + "><option value = '0'> SELECT " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</option>");
                                                    if ((table.Rows.Count > 0))
                                                    {
                                                        for (int j = 0; j < table.Rows.Count; j++)
                                                        {
                                                            strDynamicForm.Append("<option value ='" + HtmlValue(table.Rows[j]["ID"]) + "'> " + HtmlValue(table.Rows[j]["Name"]) + " </option>");
                                                        }
                                                    }
                                                    strDynamicForm.Append("</select></div>");
                                                }
                                                else if ((value.Length > 0) && ((strDataSource.Contains("|"))))
                                                {
                                                    DataTable table = new DataTable();
                                                    table.Columns.Add("ID", typeof(string));
                                                    table.Columns.Add("NAME", typeof(string));
                                                    for (int k = 0; k < value.Length; k++)
                                                    {
                                                        table.Rows.Add(value[k].ToString(), value[k].ToString());
                                                    }
                                                    // Same markup as case 2, built from the local table.
                                                    strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><select class='form-control list' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' " + strIsEditable + " multiple>");

                                                    if ((table.Rows.Count > 0))
                                                    {
                                                        for (int j = 0; j < table.Rows.Count; j++)
                                                        {
                                                            strDynamicForm.Append("<option value ='" + HtmlValue(table.Rows[j]["ID"]) + "' " + "title='" + HtmlValue(table.Rows[j]["Name"]) + "'" + "> " + HtmlValue(table.Rows[j]["Name"]) + " </option>");
                                                        }
                                                    }

                                                    strDynamicForm.Append("</select></div>");
                                                }
                                            }
                                        }
                                        else if (Convert.ToString(ds.Tables[0].Rows[Row]["ColumnName"]).Contains("Password"))
                                        {
                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + " </label><input type ='password' autocomplete='off'  class='form-control txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "'  value=' '  " + strIsEditable + "/></div>");
                                        }
                                        else if ((Convert.ToString(ds.Tables[0].Rows[Row]["Data_Type"]).Contains("int")) || (Convert.ToString(ds.Tables[0].Rows[Row]["Data_Type"]).Contains("decimal")) || (Convert.ToString(ds.Tables[0].Rows[Row]["Data_Type"]).Contains("money")) || (Convert.ToString(ds.Tables[0].Rows[Row]["Data_Type"]) == "numeric") || (Convert.ToString(ds.Tables[0].Rows[Row]["Data_Type"]) == "float") || (Convert.ToString(ds.Tables[0].Rows[Row]["Data_Type"]) == "real"))
                                        {
                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><input type ='number' autocomplete='off' min='0'  class='form-control number' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "' required  onkeypress='return isNumberKeyDecimal(event, this);' " + strIsEditable + " /></div>");
                                        }
                                        else if (Convert.ToString(ds.Tables[0].Rows[Row]["Data_Type"]).Contains("date"))
                                        {
                                            System.DateTime today = System.DateTime.Now;

                                            System.DateTime thisYear = today.Date;
                                            string strCurDate = thisYear.ToString("dd/MMM/yyyy");
                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><input type ='text' autocomplete='off' class='form-control datepicker txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "' required maxlength='11' value='" + strCurDate.Replace("-", "/") + "' " + strIsEditable + " /></div>");
                                        }
                                        else if ((ds.Tables[0].Rows[Row]["ColumnName"].ToString().Contains("Address")))
                                        {
                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><textarea type ='text' autocomplete='off' class='form-control txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "'  rows ='3'  " + strIsEditable + "></textarea> </div>");
                                        }
                                        else
                                        {
                                            strDynamicForm.Append("<div class='form-group col-md-6'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><input type ='text' autocomplete='off' class='form-control txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' placeholder= 'Enter " + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "'  " + strIsEditable + " /></div>");
                                        }
                                    }
                                    else
                                    {
                                        // The exact "ID" column becomes a hidden input with value
                                        // 0. Its wrapper uses visibility:hidden, which keeps its
                                        // grid slot but shows nothing.
                                        strDynamicForm.Append("<div class='form-group col-md-6' style='visibility:hidden;'><label>" + HtmlValue(ds.Tables[0].Rows[Row]["DisplayName"]) + "</label><input type ='hidden' autocomplete='off' class='txt' id='" + HtmlValue(ds.Tables[0].Rows[Row]["ColumnName"]) + "' value='0' /></div>");
                                    }
                                }
                                // True only for the last tab, because chk holds the tab count. So
                                // the Save and Reset buttons appear only in the last tab, and only
                                // if that tab returned rows.
                                if (chk == i + 1)
                                {
                                    strDynamicForm.Append("<div class='form-group col-md-6' ><label style='visibility:hidden;'>hide</label><br/><input type='button' name='Save' value='Save' onclick='Sumbmit();' id='btnSubmit' class='btnForGraph' />&nbsp&nbsp&nbsp <input type='button' name='Reset' value='Reset' onclick='ResetForm()' class='btnForGraph' />  <img id='processing' style='visibility: hidden' src='images/ajax-loader%20(1).gif' />  </div>");
                                }
                                // Closes the tab's content div.
                                strDynamicForm.Append("</div>");
                            }
                        }
                        exp.WriteToLog("CreateDynamicForm()", "Controls Created  for Insert");
                    }
                }

                // Reached only when the template query returned rows. On an exception, control
                // jumps to the catch before this line.
                lblDiv.Text = strDynamicForm.ToString();
            }
        }
        catch (Exception ex)
        {
            // Takes the text after the last space in the stack trace, which is the line number
            // only when debug symbols are present. Without them the parse fails and the line
            // number is logged as 0.
            int strLine;
            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out strLine);
            // The exception is only logged. The page carries on without a form, and the log entry
            // uses the tag shown here.
            exp.WriteToLog("EditTracker.aspx.cs:CreateDynamicForm()", ex.ToString() + " Line Number " + strLine + "");

        }
    }

    /// <summary>
    /// Converts the value to a string and HTML-encodes it, so quotes and angle brackets cannot
    /// break out of attributes or text. A null or DBNull value renders as an empty string.
    /// </summary>
    private static string HtmlValue(object value)
    {
        return HttpUtility.HtmlEncode(Convert.ToString(value));
    }

    /// <summary>
    /// The value sits inside a JavaScript string inside an HTML attribute. It is first escaped for
    /// the script string, then HTML-encoded, because the browser decodes the attribute before it
    /// runs the script.
    /// </summary>
    private static string ScriptValue(object value)
    {
        return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(Convert.ToString(value)));
    }

}
