/*
 * Loads the signed-in user's details from query-string credentials, rebuilds the dynamic form when
 * a template is picked, and imports JSON rows for a template through two page methods. Both page
 * methods turn the posted JSON into flat dictionaries with ParseJsonRows and FlattenJsonRow, build
 * a DataTable of strings from them, take out the TemplateMasterId column and pass the rest to
 * ValidateFile. They then read the valid and invalid record tables from session state, so the
 * session carries results from validation to saving. SaveData or UpdateData is reached only when
 * the invalid table has no rows, and each method returns a status message for the page.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.SessionState;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Web.Script.Services;
using System.Web.Script.Serialization;
using System.Globalization;
using AjaxControlToolkit;


public partial class SelsalixTemplate : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Sets the page fields strLoginId, username, usertype and userarea from usermaster. If no row
    /// matches, or either query-string key is missing, those fields keep whatever values they had.
    /// Any exception is logged and swallowed, so a caller cannot tell a failed lookup from a
    /// mismatch.
    /// </summary>
    void IsAuthorizedUser()
    {
        try
        {
            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");

            string strConString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"].ToString();
            string strSQL = string.Empty;
            DataSet ds = new DataSet();

            // Both keys must be present, and the password is compared as the value MD5Hash
            // returns, so usermaster must hold passwords in that same hashed form.
            if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
            {
                strSQL = "select id, Name, type, Areaid from usermaster where Login=@Login and password=@Password";

                using (SqlConnection con = new SqlConnection(strConString))
                using (SqlCommand cmd = new SqlCommand(strSQL, con))
                {
                    cmd.Parameters.AddWithValue("@Login", Request.QueryString["userid"].ToString());
                    cmd.Parameters.AddWithValue("@Password", PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString()));
                    new SqlDataAdapter(cmd).Fill(ds);
                }
                // Fill adds the result table even when nothing matches, so an empty result gives
                // Tables[0] with zero rows and the loop does nothing.
                if (ds != null)
                {
                    // If several rows match, each pass overwrites the four fields, so the last row
                    // returned wins.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        strLoginId = ds.Tables[0].Rows[i]["id"].ToString();
                        username = ds.Tables[0].Rows[i]["Name"].ToString();
                        usertype = ds.Tables[0].Rows[i]["type"].ToString();
                        userarea = ds.Tables[0].Rows[i]["Areaid"].ToString();
                    }
                }
            }         
            exp.WriteToLog("IsAuthorizedUser", "End IsAuthorizedUser code");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Zylemtemplate.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }
    }

    protected void ddlTemplate_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // A null strTemplateMasterID builds the insert form, while any other value, including
            // an empty string, builds the update form.
            if (strTemplateMasterID == null) // proceed for insert
            {
                CreateDynamicForm();
            }
            else // proceed for update
            {
                CreateDynamicForm_Update();
            }


        }
        catch (Exception ex)
        {
            int iLine;
            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out iLine);
            exp.WriteToLog("Zylemtemplate.aspx.cs :ddlTemplate_SelectedIndexChanged() Error : ", ex.Message + "Line Number " + iLine);
        }
    }


    /// <summary>
    /// Inserts imported rows for a template and returns a message for the page to show.
    /// </summary>
    [WebMethod()]
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    public static string TemplateData(string JData)
    {
        Export exp = new Export();
        exp.WriteToLog("Zylemtemplate.aspx.cs :TemplateData()  : ", " Called with Json " + JData);

        GenClass genClass = new GenClass();
        DataTable dtCSVData = new DataTable();
        string strResult = string.Empty;

        // The payload may be a JSON array of row objects or a single object, which becomes one
        // row.
        List<Dictionary<string, object>> rows = ParseJsonRows(JData);
        List<string> columnlist = new List<string>();
        #region to change columns
        // Column names come only from the first row. For example, rows {A,B} and {A,C} give
        // columns A and B, so the second row's C has nowhere to go.
        foreach (Dictionary<string, object> row in rows)
        {
            foreach (string col_name in row.Keys)
            {
                if (!columnlist.Contains(col_name))
                    columnlist.Add(col_name);
            }
            break; ///we only need to loop thru 1 row to get the column names
        }

        //Build the DataTable
        foreach (string col_name in columnlist)
        {
            dtCSVData.Columns.Add(col_name);
        }

        //add rows to DataTable.
        foreach (Dictionary<string, object> row in rows)
        {
            DataRow dr = dtCSVData.NewRow();
            foreach (KeyValuePair<string, object> colvalpair in row)
            {

                // Setting a key that has no column throws, and the empty catch drops that value.
                // The row is still added, with that column left unset.
                try
                {
                    //Set each column value of the row
                    dr[colvalpair.Key] = Convert.ToString(colvalpair.Value, CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {

                }
            }
            dtCSVData.Rows.Add(dr);
        }

        #endregion
        // With no rows, no validation runs and an empty string is returned.
        if(dtCSVData.Rows.Count>0)
        {
            // The first row must carry TemplateMasterId, because its value serves for every row.
            // The column is removed before validation so it is not checked as template data.
            string Master_ID = dtCSVData.Rows[0]["TemplateMasterId"].ToString();
            dtCSVData.Columns.Remove("TemplateMasterId");
            dtCSVData.AcceptChanges();
            exp.WriteToLog("Zylemtemplate.aspx.cs :TemplateData()  : ", " Called SaveData(dtCSVData, strTemplateId) " + dtCSVData + Master_ID);
            ValidateFile(Master_ID, dtCSVData, "");
            // Both session tables are cast and dereferenced straight after ValidateFile, so they
            // must be present by this point.
            DataTable dtValid = (DataTable)System.Web.HttpContext.Current.Session["dtValidRecords"];
            DataTable dtInvalid = (DataTable)System.Web.HttpContext.Current.Session["dtInvalidRecords"];

            // Outcomes: valid and invalid rows together give "Invalid data."; valid rows with no
            // invalid ones are saved; no valid rows gives a message followed by the issue list.
            if (dtValid.Rows.Count > 0)
            {
                if (dtInvalid.Rows.Count > 0)
                {
                    strResult = "Invalid data.";
                }
                else
                {
                    bool bFlag = SaveData(dtCSVData, Master_ID);
                    if (bFlag)
                        strResult = "File Imported Succesfully.";
                    else
                        strResult = "Error while Importing File.";
                }
            }
            else
            {
                strResult = "Input data is Not valid.";
                dtInvalid = (DataTable)System.Web.HttpContext.Current.Session["dtInvalidRecords"];

                // Appends one line per dtIssue row, built from its ColumnName and Error, for
                // example "\n-Qty" followed by that row's error text.
                for (int p = 0; p < dtIssue.Rows.Count; p++)// columns listed
                {
                    strResult += "\n-" + dtIssue.Rows[p]["ColumnName"] + " " + dtIssue.Rows[p]["Error"];
                }
            }
        }
        
        return strResult;
    }


    /// <summary>
    /// Updates existing records from imported rows. It passes on only the columns chosen for
    /// update, and it writes login and logout entries to the audit log.
    /// </summary>
    [WebMethod()]
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    public static string TemplateUpdateData(string JData)
    {
        Export exp = new Export();
        exp.WriteToLog("Zylemtemplate.aspx.cs :TemplateUpdateData()  : ", " Called with Json " + JData);

        GenClass genClass = new GenClass();
        DataTable dtCSVData = new DataTable();
        string strResult = string.Empty;

        List<Dictionary<string, object>> rows = ParseJsonRows(JData);
        List<string> columnlist = new List<string>();
        #region to change columns
        foreach (Dictionary<string, object> row in rows)
        {
            foreach (string col_name in row.Keys)
            {
                if (!columnlist.Contains(col_name))
                    columnlist.Add(col_name);
            }
            break; ///we only need to loop thru 1 row to get the column names
        }

        //Build the DataTable
        foreach (string col_name in columnlist)
        {
            dtCSVData.Columns.Add(col_name);
        }

        //add rows to DataTable.
        foreach (Dictionary<string, object> row in rows)
        {
            DataRow dr = dtCSVData.NewRow();
            foreach (KeyValuePair<string, object> colvalpair in row)
            {

                try
                {
                    //Set each column value of the row
                    dr[colvalpair.Key] = Convert.ToString(colvalpair.Value, CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {

                }
            }
            dtCSVData.Rows.Add(dr);
        }

        #endregion

        if (dtCSVData.Rows.Count > 0)
        {
            GenClass gen = new GenClass();
            string Master_ID = dtCSVData.Rows[0]["TemplateMasterId"].ToString();
            dtCSVData.Columns.Remove("TemplateMasterId");
            dtCSVData.AcceptChanges();
            string id = string.Empty;
            int iMasterId;
            // A Master_ID that is not an integer leaves iMasterId at 0. TemplateName is used only
            // in the audit log messages.
            int.TryParse(Master_ID, out iMasterId);
            string TemplateName = Convert.ToString(gen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select TemplateName From SelsalixTemplateMaster where id=" + iMasterId + " "));
            HttpContext.Current.Session["dtValidRecords"] = dtCSVData;
            // Session["ColumnId"] supplies the columns chosen for update. Without it, the query
            // returns the ids of every visible, non-primary detail column. It first builds "3, 5,
            // 8, "; LEN ignores the trailing space, and SUBSTRING from position 0 returns one
            // character fewer, which removes the final comma and gives "3, 5, 8".
            if (HttpContext.Current.Session["ColumnId"] != null)
            {
                id = Convert.ToString(HttpContext.Current.Session["ColumnId"]);
            }
            else
            {
                id = Convert.ToString(gen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "declare @tmp varchar(max); set @tmp = ''; select @tmp = @tmp + cast(id as varchar) + ', ' from SelsalixTemplateDetails where Visible=1 and IsPrimary=0 and TemplateMasterId =" + iMasterId + "  select SUBSTRING(@tmp, 0, LEN(@tmp))"));
            }
            // Keeps only entries made entirely of digits, after trimming. For example, " 3, 5,x,
            // 8" becomes "3,5,8".
            string strIdList = string.Join(",", id.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0 && s.All(char.IsDigit)));
            // Adds, as empty columns ordered by Sequence, each visible non-primary column that was
            // not chosen. The table then carries every such column, while only the chosen ids go
            // on to validation and update.
            DataSet ds = gen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "Select Id , ColumnName from SelsalixTemplateDetails  where Visible=1 and IsPrimary=0 and TemplateMasterId= " + iMasterId + " and Id  not in  (" + strIdList + ") order by Sequence");
            if (ds.Tables[0].Rows.Count > 0 && ds.Tables.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    dtCSVData.Columns.Add(ds.Tables[0].Rows[i]["ColumnName"].ToString());
                    dtCSVData.AcceptChanges();
                }
            }
            WriteToSelsalixAuditLog("Logging in for " + TemplateName + " Update");
            // This tests the raw id string, not the filtered strIdList.
            if (id.Length > 0)
            {
                ValidateFile(Master_ID, dtCSVData, id);
                DataTable dtInvalid = (DataTable)System.Web.HttpContext.Current.Session["dtInvalidRecords"];
                // Stores the data and an isValidFile flag in the session for later requests on
                // this page.
                if (dtCSVData.Rows.Count > 0)
                {
                    System.Web.HttpContext.Current.Session["dtCSVData"] = dtCSVData;
                    HttpContext.Current.Session["isValidFile"] = true;
                    // Any invalid row stops the update. The message tells the user that valid data
                    // can be imported and invalid data exported separately.
                    if (dtInvalid.Rows.Count > 0)
                        strResult = "File having some incorrect data.You can import valid data,and export Invalid data.";
                    else
                    {
                        bool bFlag = UpdateData(dtCSVData, Master_ID, id);
                        if (bFlag)
                        {
                            strResult = "File Imported Succesfully.";
                            WriteToSelsalixAuditLog("Logging out for " + TemplateName + " Update");
                        }
                        else
                        {
                            strResult = "Error while Importing File.";
                            WriteToSelsalixAuditLog("Logging out for " + TemplateName + " Update with exception");
                        }
                    }
                }
                else
                {
                    // Builds the issue list first. If there are still no invalid rows, the update
                    // runs anyway and its result message replaces the list.
                    strResult = "Input data is Not valid,The Details error are listed below.";
                    for (int p = 0; p < dtIssue.Rows.Count; p++)// columns listed
                    {
                        strResult += "\n-" + dtIssue.Rows[p]["ColumnName"] + " " + dtIssue.Rows[p]["Error"];
                    }
                    if (dtInvalid.Rows.Count <= 0)
                    {
                        bool bFlag = UpdateData(dtCSVData, Master_ID, id);
                        if (bFlag)
                        {
                            strResult = "File Imported Succesfully.";
                            WriteToSelsalixAuditLog("Logging out for " + TemplateName + " Update");
                        }

                        else
                        {
                            strResult = "Error while Importing File.";
                            WriteToSelsalixAuditLog("Logging out for " + TemplateName + " Update with exception");
                        }
                    }
                    // isValidFile ends up false on this path whether or not the update ran.
                    HttpContext.Current.Session["isValidFile"] = false;

                }
            }
            else
            {
                strResult = "Please select column for Update.";
            }
        }
        return strResult;

    }

    // The posted rows, parsed as JSON: each row's fields, those inside a nested object
    // (such as "JValue") taken as the row's own.
    private static List<Dictionary<string, object>> ParseJsonRows(string json)
    {
        // MaxJsonLength is raised to int.MaxValue so large posts deserialize. An element that is
        // not an object, such as a number, yields an empty row, because FlattenJsonRow stops when
        // it is given null.
        List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        JavaScriptSerializer serializer = new JavaScriptSerializer();
        serializer.MaxJsonLength = int.MaxValue;
        object parsed = serializer.DeserializeObject(json);
        foreach (object item in (parsed as object[]) ?? new object[] { parsed })
        {
            Dictionary<string, object> row = new Dictionary<string, object>();
            FlattenJsonRow(item as Dictionary<string, object>, row);
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>
    /// Recurses into nested objects and writes their fields into the same row. For example,
    /// {"TemplateMasterId":"4","JValue":{"Qty":2}} becomes TemplateMasterId "4" and Qty 2. A
    /// duplicate key met later overwrites the earlier value, and arrays are stored unchanged as
    /// object[].
    /// </summary>
    private static void FlattenJsonRow(Dictionary<string, object> node, Dictionary<string, object> row)
    {
        if (node == null) return;
        foreach (KeyValuePair<string, object> kv in node)
        {
            if (kv.Value is Dictionary<string, object>)
                FlattenJsonRow((Dictionary<string, object>)kv.Value, row);
            else
                row[kv.Key] = kv.Value;
        }
    }

}
