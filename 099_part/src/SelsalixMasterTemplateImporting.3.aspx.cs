/*
 * Imports master records from CSV files on a web page. A file is read into a table of trimmed
 * string columns, and single cell values are checked by small predicate methods. Reference and
 * duplicate checks are built as SQL text and run through objGen against the AppSettings connection
 * string, and each data row is finally turned into INSERT statements per target table. Most
 * predicates catch their own exceptions, log them through exp.WriteToLog and return a fixed
 * default, so a failed lookup reads as a pass or a fail depending on the method. Error rows of
 * four columns are appended by WriteToLog to a CSV log under the import folder named in the
 * settings table.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;

public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
{
    /// <summary>
    /// Doubles each single quote so a value can sit inside a '...' literal in SQL or in a
    /// DataTable.Select filter; for example O'Neil becomes O''Neil. Null passes through as null.
    /// </summary>
    private static string EscapeQuotes(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Reads the CSV at path\fileName into a table whose column names come from the first line and
    /// whose cells are all trimmed strings. Returns null, after logging, if anything throws: a
    /// missing file, a repeated header name, or a data line with more fields than the header. The
    /// columnName parameter is not read.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        // Stays null unless every step below completes, so callers get either the full table or
        // null.
        DataTable dt = null;
        DataTable dt1 = new DataTable();

        try
        {

            DataRow dr;
            DataTable dtGrid = new DataTable();
            String csv_data = null;
            int iCount = 0;

            using (System.IO.StreamReader objReader = System.IO.File.OpenText(path + "\\" + fileName))
            {
                #region Gridview
                while ((csv_data = objReader.ReadLine()) != null)
                {
                    // Splits only on commas followed by an even number of double quotes up to the
                    // end of the line, that is, commas outside quoted fields. For example
                    // a,"b,c",d gives a | "b,c" | d, and the surrounding quotes stay in the field
                    // text.
                    string[] strCol = Regex.Split(csv_data, @",(?=(?:[^""]*""[^""]*"")*[^""]*$)");

                    if (strCol.Length > 0)
                    {
                        // iCount starts at 0, so only the first line is treated as the header; it
                        // is incremented once per header field and is nonzero afterwards.
                        if (iCount == 0)
                        {
                            foreach (string s in strCol)
                            {
                                dtGrid.Columns.Add(s);
                                iCount = iCount + 1;
                            }
                        }
                        else
                        {
                            DataRow drGrid = dtGrid.NewRow();
                            // Assigning ItemArray with fewer fields than columns leaves the
                            // remaining cells at their defaults; more fields than columns throws,
                            // and the whole read ends in the catch.
                            drGrid.ItemArray = strCol;
                            dtGrid.Rows.Add(drGrid);
                        }
                    }
                }
                #endregion Gridview1
            }

            #region CopyColumns
            iCount = 0;
            // Copies the column names into a second table typed as string, then copies every cell
            // trimmed; a cell left at its default becomes an empty string through ToString.
            for (iCount = 0; iCount < dtGrid.Columns.Count; iCount++)
            {
                dt1.Columns.Add(dtGrid.Columns[iCount].ColumnName, typeof(string));
            }
            #endregion CopyColumns

            iCount = 0;

            for (iCount = 0; iCount < dtGrid.Rows.Count; iCount++)
            {
                dr = dt1.NewRow();
                for (int j = 0; j < dtGrid.Columns.Count; j++)
                {
                    dr[j] = dtGrid.Rows[iCount][j].ToString().Trim();
                }
                dt1.Rows.Add(dr);
            }

            dt = dt1;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :ReadCSVToTable()", ex.ToString());
        }

        return dt;
    }

    /// <summary>
    /// Appends a batch of error rows to TemplateImportingErrorLog.txt in the Log folder under the
    /// path stored in the settings row IMPORTPATH. The header line is written only when the file
    /// does not exist yet. Each batch starts with the current date and time and ends with a blank
    /// line. Every row needs at least four columns, and exceptions here are not caught.
    /// </summary>
    public void WriteToLog(DataTable dt)
    {
        string logFileName = "TemplateImportingErrorLog.txt";
        string logText = "";
        string WriteText = "";
        string directoryPath = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString(), "select name from settings where id='IMPORTPATH'");

        // The Log folder is not created here; the StreamWriter below throws if it does not exist.
        directoryPath += @"\Log\";

        string accFileName = directoryPath + logFileName;
        if (!System.IO.File.Exists(accFileName))
        {
            WriteText = "Action,Row No,Column Name,Error";
        }
        // Opened in append mode so earlier batches are kept.
        System.IO.StreamWriter sw = new System.IO.StreamWriter(accFileName, true);
        if (WriteText != "")
        {
            sw.Write(WriteText);
            sw.Write(sw.NewLine);
        }
        sw.Write(DateTime.Now.ToString());
        sw.Write(sw.NewLine);
        for (int j = 0; j < dt.Rows.Count; j++)
        {
            logText = string.Empty;
            // Writes the first four cells trimmed and wrapped in double quotes, matching the
            // Action, Row No, Column Name, Error header; for example
            // "Insert","3","Email","Invalid".
            logText = "\"" + dt.Rows[j][0].ToString().Trim() + "\",\"" + dt.Rows[j][1].ToString().Trim() + "\",\"" + dt.Rows[j][2].ToString().Trim() + "\",\"" + dt.Rows[j][3].ToString().Trim() + "\"";
            sw.Write(logText);
            sw.Write(sw.NewLine);
        }
        sw.Write(sw.NewLine);
        sw.Close();
    }

    /// <summary>
    /// Returns true when the value equals the non-empty setting VALIDPINFORCUSTOMER, or when it is
    /// not exactly 10 characters long. A 10-character value must match five uppercase letters, four
    /// digits and one uppercase letter. Each call runs a settings query, and a null value throws to
    /// the caller.
    /// </summary>
    private bool IsValidPanNo(string value)
    {
        bool flag = true;
        string strSettings = string.Empty;

        strSettings = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString(), "select name from settings where id ='VALIDPINFORCUSTOMER'");

        if (strSettings != "" && value == strSettings)
        {
            flag = true;
        }
        else if (value.Length == 10)
        {
            // The length is fixed at 10 and the pattern is 10 characters wide, so a match covers
            // the whole value: ABCDE1234F passes, while abcde1234f and ABCD12345F fail.
            MatchCollection mc = Regex.Matches(value, @"[A-Z]{5}\d{4}[A-Z]{1}");
            if (mc.Count < 1)
            {
                flag = false;
            }
        }

        return flag;
    }

    private bool IsValidEmailId(string value)
    {
        bool flag = true;
        try
        {
            flag = System.Text.RegularExpressions.Regex.IsMatch(value, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
                          System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        catch (Exception)
        {
            flag = false;
        }
        return flag;
    }

    /// <summary>
    /// False only for an empty or whitespace-only value; a null value throws, is logged, and the
    /// method returns true.
    /// </summary>
    private bool IsCompulsory(string value)
    {
        bool flag = true;
        try
        {
            if (value.Trim() == "")
            {
                flag = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsCompulsory()", ex.ToString());
        }

        return flag;
    }

    /// <summary>
    /// Accepts exactly "0" or "1"; " 1", "true" and null all return false, since comparing a string
    /// with null does not throw.
    /// </summary>
    private bool IsBit(string value)
    {
        bool flag = true;
        try
        {
            if (value != "0" && value != "1")
            {
                flag = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsBit()", ex.ToString());
        }

        return flag;
    }

    /// <summary>
    /// Null and DateTime are never numeric, while boxed numeric types and Boolean always are.
    /// Anything else is numeric when Double.Parse accepts its text under the current culture, which
    /// allows surrounding spaces, a sign, thousands separators and exponents. So " 1,000 " and
    /// "1e3" pass, while "" and "12a" fail.
    /// </summary>
    private bool IsNumeric(object Expression)
    {
        if (Expression == null || Expression is DateTime)
            return false;

        if (Expression is Int16 || Expression is Int32 || Expression is Int64 || Expression is Decimal || Expression is Single || Expression is Double || Expression is Boolean)
            return true;

        try
        {
            if (Expression is string)
                Double.Parse(Expression as string);
            else
                Double.Parse(Expression.ToString());

            return true;
        }
        catch { } // just dismiss errors but return false        
        return false;
    }

    /// <summary>
    /// False when value is longer than length; a value of equal length passes. A null value is
    /// logged and returns true.
    /// </summary>
    private bool IsMaxWidth(string value, int length)
    {
        bool flag = true;
        try
        {
            if (value.Length > length)
            {
                flag = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsMaxWidth()", ex.ToString());
        }

        return flag;
    }

    /// <summary>
    /// Needs minLength: with maxLength empty it checks only the lower bound, with both set it
    /// checks an inclusive range, and with minLength empty it returns false. For example "ABC" with
    /// min "2" and max "5" passes, and with min "4" and no max it fails. Non-numeric bounds throw a
    /// FormatException, which is logged, and the method returns false.
    /// </summary>
    private bool IsMinMaxWidth(string value, string minLength, string maxLength)
    {
        bool flag = false;
        try
        {

            if (maxLength == "" && minLength != "")
            {
                if (value.Length >= Convert.ToInt32(minLength))
                {
                    flag = true;
                }
            }
            else if (maxLength != "" && minLength != "")
            {
                if (value.Length >= Convert.ToInt32(minLength) && value.Length <= Convert.ToInt32(maxLength))
                {
                    flag = true;
                }
            }
            else
            {
                flag = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsMinMaxWidth()", ex.ToString());
        }

        return flag;
    }

    /// <summary>
    /// Returns false when more than one row of dtData holds this value in columnName, since the row
    /// being checked is itself one of the matches. criteria is appended verbatim to the filter, so
    /// it must be empty or start with a connector such as "and ...". Filter errors are logged and
    /// the value counts as not duplicated.
    /// </summary>
    private bool IsDuplicateInFile(string value, DataTable dtData, string columnName, string criteria)
    {
        bool flag = true;
        try
        {
            DataRow[] drSelected = dtData.Select(columnName.ToString() + " = " + "'" + EscapeQuotes(value) + "' " + criteria);
            if (drSelected.Length > 1)
            {
                flag = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsDuplicateInFile()", ex.ToString());
        }
        return flag;
    }

    /// <summary>
    /// Runs the query from CreateDuplicationValidationQuery and returns false when any row comes
    /// back, meaning the value already exists in the target table. Any exception is logged and the
    /// method returns true.
    /// </summary>
    private bool IsDuplicateInDataBase(string value, DataRow drValidation)
    {
        bool flag = true;
        DataSet ds = new DataSet();
        string strQuery = string.Empty;

        try
        {
            strQuery = CreateDuplicationValidationQuery(drValidation, value);
            ds = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString(), "", strQuery.ToString());
            if (ds.Tables[0].Rows.Count > 0)
            {
                flag = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsDuplicateInDataBase()", ex.ToString());
        }
        return flag;
    }

    /// <summary>
    /// Returns true when no lookup query can be built or when the lookup returns a non-empty value,
    /// and false when it returns an empty string. The returned value is stored in ViewState under
    /// strValueIdToAdd, overwriting the previous call's result, so later steps of the page can use
    /// the ID that was found.
    /// </summary>
    private bool IsIDExistsInDataBase(string value, DataRow drTemplateDetails)
    {
        bool flag = true;
        string strQuery = string.Empty;

        try
        {
            strQuery = CreateValidationQuery(drTemplateDetails, value);
            if (strQuery != "")
            {
                string strReturnValue = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString(), strQuery);
                this.ViewState["strValueIdToAdd"] = strReturnValue;
                if (strReturnValue == "")
                {
                    flag = false;
                }
                else
                {
                    // This clears the page field strQuery, not the local variable of the same name
                    // declared above.
                    this.strQuery = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsIDExistsInDataBase()", ex.ToString());
        }

        return flag;
    }

    /// <summary>
    /// Builds a single-value lookup. With ReferenceTable and ReferenceColumn set it queries the
    /// reference table; otherwise it falls back to BaseTable and BaseTableColumn with no padding.
    /// Those two columns are read before the try, so a template row lacking them throws to the
    /// caller.
    /// </summary>
    private string CreateValidationQuery(DataRow drTemplateDetails, string value)
    {
        string strSQL = string.Empty;
        string strReferenceTable = drTemplateDetails["ReferenceTable"].ToString().Trim();
        string strReferenceColumn = drTemplateDetails["ReferenceColumn"].ToString().Trim();

        try
        {
            if (strReferenceTable != "" && strReferenceColumn != "")
            {
                // Name, Alias and Code columns are looked up to translate the value into the row's
                // ID; any other reference column selects itself, so the query only confirms that
                // the value exists.
                if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS" || strReferenceColumn.ToUpper() == "CODE")
                    strSQL = "select ID  from ";
                else
                    strSQL = "select " + drTemplateDetails["ReferenceColumn"].ToString() + " from ";

                strSQL = strSQL + " " + drTemplateDetails["ReferenceTable"].ToString() + " ";
                // CriteriaClause is placed right after the table name and followed by "and", so it
                // must begin with its own WHERE clause; when it is empty a plain Where is added.
                if (drTemplateDetails["CriteriaClause"].ToString().Trim() == "")
                {
                    strSQL += " Where ";
                }
                else
                {
                    strSQL = strSQL + " " + drTemplateDetails["CriteriaClause"].ToString() + " and ";
                }
                if (strReferenceTable.ToUpper() == "SUBGROUPMASTER"  && strReferenceColumn.ToUpper() == "GROUPID")
                {
                    strSQL = strSQL + " " + strReferenceTable + "." + strReferenceColumn + " = " + "'" + EscapeQuotes(value) + "'";
                }
                else if (strReferenceTable.ToUpper() == "GIFTMASTER" && strReferenceColumn.ToUpper() == "ID")
                {
                    if (!string.IsNullOrEmpty(value))
                        strSQL = strSQL + " " + drTemplateDetails["ReferenceTable"].ToString() + "." + drTemplateDetails["ReferenceColumn"].ToString() + " = " + "'" + EscapeQuotes(value) + "'";
                }
                else if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS" || strReferenceColumn.ToUpper() == "CODE")
                {
                    // Example for ReferenceTable AreaMaster, ReferenceColumn Name, no criteria and
                    // value Alpha: select ID  from  AreaMaster  Where  AreaMaster.Name = 'Alpha'.
                    strSQL = strSQL + " " + drTemplateDetails["ReferenceTable"].ToString() + "." + drTemplateDetails["ReferenceColumn"].ToString() + " = " + "'" + EscapeQuotes(value) + "'";
                }
                else
                {
                    // Other columns are compared after left-padding the value with zeros to 15
                    // characters: 123 becomes 000000000000123, and a value of 15 or more
                    // characters is unchanged.
                    strSQL = strSQL + " " + drTemplateDetails["ReferenceTable"].ToString() + "." + drTemplateDetails["ReferenceColumn"].ToString() + " = " + "'" + EscapeQuotes(value.PadLeft(15, '0')) + "'";
                }
            }
            else
            {
                strSQL = "select " + drTemplateDetails["BaseTableColumn"].ToString() + " from ";
                strSQL = strSQL + " " + drTemplateDetails["BaseTable"].ToString() + " ";
                if (drTemplateDetails["CriteriaClause"].ToString().Trim() == "")
                {
                    strSQL += " Where ";
                }
                else
                {
                    strSQL = strSQL + " " + drTemplateDetails["CriteriaClause"].ToString() + " and ";
                }
                strSQL = strSQL + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = " + "'" + EscapeQuotes(value) + "'";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateValidationQuery()", ex.ToString());
        }

        return strSQL;
    }

    /// <summary>
    /// Builds the existence query for the target table from BaseTable and BaseTableColumn, using
    /// the same layout as CreateValidationQuery, and returns an empty string when either is blank.
    /// Unlike the lookup query, CODE is padded here while ERPCODE is compared as given.
    /// </summary>
    private string CreateDuplicationValidationQuery(DataRow drTemplateDetails, string value)
    {
        string strSQL = string.Empty;
        string strReferenceTable = drTemplateDetails["BaseTable"].ToString().Trim();
        string strReferenceColumn = drTemplateDetails["BaseTableColumn"].ToString().Trim();

        try
        {
            if (strReferenceTable != "" && strReferenceColumn != "")
            {
                // Name and Alias select ID and any other column selects itself;
                // IsDuplicateInDataBase only checks whether rows come back.
                if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS")
                    strSQL = "select ID  from ";
                else
                    strSQL = "select " + drTemplateDetails["BaseTableColumn"].ToString() + " from ";

                strSQL = strSQL + " " + drTemplateDetails["BaseTable"].ToString() + " ";
                if (drTemplateDetails["CriteriaClause"].ToString().Trim() == "")
                {
                    strSQL += " Where ";
                }
                else
                {
                    strSQL = strSQL + " " + drTemplateDetails["CriteriaClause"].ToString() + " and ";
                }
                if (strReferenceTable.ToUpper() == "SUBGROUPMASTER" && strReferenceColumn.ToUpper() == "GROUPID")
                {
                    strSQL = strSQL + " " + strReferenceTable + "." + strReferenceColumn + " = " + "'" + EscapeQuotes(value) + "'";
                }
                else if (strReferenceTable.ToUpper() == "GIFTMASTER" && strReferenceColumn.ToUpper() == "ID")
                {
                    if (!string.IsNullOrEmpty(value))
                        strSQL = strSQL + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = " + "'" + EscapeQuotes(value) + "'";
                }
                else if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS" || strReferenceColumn.ToUpper() == "ERPCODE")
                {
                    strSQL = strSQL + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = " + "'" + EscapeQuotes(value) + "'";
                }
                else
                {
                    // Zero-pads to 15 characters as in CreateValidationQuery; for example 42
                    // becomes 000000000000042.
                    strSQL = strSQL + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = " + "'" + EscapeQuotes(value.PadLeft(15, '0')) + "'";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDuplicationValidationQuery()", ex.ToString());
        }

        return strSQL;
    }

    /// <summary>
    /// Produces one INSERT per pair of data row and target table, ordered by row and then by table,
    /// with tables in the order they first appear in the template. Each output row is tagged with
    /// TemplateId and the table name. On an exception the rows built so far are returned and the
    /// error is logged.
    /// </summary>
    private DataTable CreateImportQuery(DataTable dtTemplateDetails, DataTable dtData, string TemplateId)
    {
        string strSQL = string.Empty;
        string strInsertFields = string.Empty;
        string strValue = string.Empty;
        string strColumnName = string.Empty;
        string strBaseTable = string.Empty;
        DataTable dtSQL = new DataTable();

        try
        {
            dtSQL.Columns.Add("TemplateId");
            dtSQL.Columns.Add("MasterName");
            dtSQL.Columns.Add("Query");
            // One row per distinct BaseTable value.
            DataTable DistinctTable = dtTemplateDetails.DefaultView.ToTable(true, new string[] { "BaseTable" });

            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                for (int k = 0; k < DistinctTable.Rows.Count; k++)
                {
                    strBaseTable = DistinctTable.Rows[k][0].ToString();
                    strInsertFields = string.Empty;
                    strValue = string.Empty;
                    DataRow[] drTemplateDetails = dtTemplateDetails.Select("BaseTable = '" + strBaseTable + "'");
                    if (drTemplateDetails.Length > 0)
                    {
                        // Tables whose name contains DETAILS and ordinary tables produce the same
                        // INSERT; CUSTOMERDIVISIONSALESMAN and BRANCHDIVISIONITEM produce none
                        // here.
                        if (strBaseTable.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow drTemp in drTemplateDetails)
                            {
                                // Template column 2 names both the target column and the CSV
                                // column the value is read from, so every mapped column must exist
                                // in dtData or the loop throws.
                                strColumnName = drTemp[2].ToString();
                                strInsertFields = strInsertFields + strColumnName + ",";
                                // Every value is inserted as a quoted string literal, leaving
                                // conversion to the column type to the database. For example,
                                // template columns Name and Code for ItemMaster and a data row
                                // A'B, 7 give Insert into ItemMaster(Name,Code) values
                                // ('A''B','7').
                                strValue = strValue + "'" + EscapeQuotes(dtData.Rows[i][strColumnName].ToString()) + "',";
                            }
                            // Drops the trailing comma left by the loop; the Length > 0 check
                            // above ensures at least one column was added.
                            strInsertFields = strInsertFields.Substring(0, strInsertFields.Length - 1);
                            strValue = strValue.Substring(0, strValue.Length - 1);
                            strSQL = "Insert into " + strBaseTable + "(" + strInsertFields + ") values (" + strValue + ")";
                            dtSQL.Rows.Add(TemplateId, strBaseTable, strSQL);
                        }
                        else if (strBaseTable.ToUpper() != "CUSTOMERDIVISIONSALESMAN" && strBaseTable.ToUpper() != "BRANCHDIVISIONITEM")
                        {
                            foreach (DataRow drTemp in drTemplateDetails)
                            {
                                strColumnName = drTemp[2].ToString();
                                strInsertFields = strInsertFields + strColumnName + ",";
                                strValue = strValue + "'" + EscapeQuotes(dtData.Rows[i][strColumnName].ToString()) + "',";
                            }
                            strInsertFields = strInsertFields.Substring(0, strInsertFields.Length - 1);
                            strValue = strValue.Substring(0, strValue.Length - 1);
                            strSQL = "Insert into " + strBaseTable + "(" + strInsertFields + ") values (" + strValue + ")";
                            dtSQL.Rows.Add(TemplateId, strBaseTable, strSQL);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateImportQuery()", ex.ToString());
        }

        return dtSQL;
    }
}
