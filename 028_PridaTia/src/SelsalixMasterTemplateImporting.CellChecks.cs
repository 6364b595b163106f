/*
 * Reads an uploaded CSV into a DataTable, checks single cell values, builds the SQL that checks a
 * value against a master or reference table, builds INSERT statements for each data row, and
 * appends error rows to a text log. The database checks share the page's fields objGen, cm, conUrl
 * and GloballyDa. IsDuplicateInDataBase runs the text from CreateDuplicationValidationQuery, and
 * IsIDExistsInDataBase runs the text from CreateValidationQuery and leaves the ID it finds in
 * ViewState. Most methods catch their own exceptions, pass them to exp.WriteToLog and return a
 * default result rather than throwing.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using Ionic.Zip;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace PridaTia
{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
    {
        /// <summary>
        /// Reading the Csv data and saving to table
        /// </summary>
        /// <param name="path">Folder Path</param>
        /// <param name="fileName">File Name</param>
        /// <param name="columnName">Column Name</param>
        /// <returns></returns>
        private DataTable ReadCSVToTable(string path, string fileName, string columnName)
        {
            // Stays null unless the whole file is read, so any failure gives the caller null and
            // not a partial table.
            DataTable CSVTodt = null;

            try
            {
                DataTable dt = new DataTable();
                string line = null;
                int i = 0;
                // Each double-quoted run with no quote inside is passed to RemoveCommasInQuotes,
                // and the comma split below sees the text that comes back.
                string patternCSVComma = "\"([^\"]*)\"";
                // The folder and file name are joined with a backslash. A missing file throws
                // here, and the catch turns that into a null result.
                using (StreamReader sr = File.OpenText(path + "\\" + fileName))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        string newline = Regex.Replace(line, patternCSVComma, new MatchEvaluator(RemoveCommasInQuotes));
                        // StringSplitOptions.None keeps empty fields, so "A01,,5" gives three
                        // values. Split always returns at least one element, so the Length check
                        // passes even for an empty line.
                        string[] data = newline.Split(new string[] { "," }, System.StringSplitOptions.None);
                        if (data.Length > 0)
                        {
                            // i is 0 only while the first line is read. The header loop raises it
                            // once per column, so every later line is treated as data. For
                            // example, the header "Code, Name" gives the columns "Code" and "Name"
                            // and leaves i at 2.
                            if (i == 0)
                            {
                                foreach (string s in data)
                                {
                                    dt.Columns.Add(s.Trim());
                                    i++;
                                }
                            }
                            else
                            {
                                DataRow row = dt.NewRow();
                                for (int k = 0; k < data.Length; k++)
                                {
                                    data[k] = data[k].Trim();
                                }
                                // Values are placed by position. More fields than columns throws,
                                // and the whole read then returns null. Fewer fields leave the
                                // trailing columns at their defaults.
                                row.ItemArray = data;
                                dt.Rows.Add(row);
                            }
                        }
                    }
                }
                CSVTodt = dt;
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :ReadCSVToTable()", e.ToString());
            }
            return CSVTodt;
        }

        /// <summary>
        /// Writes file to log
        /// </summary>
        /// <param name="dt"></param>
        public void WriteToLog(DataTable dt)
        {
            // The log lives in the Log subfolder of the folder stored in the settings row with id
            // IMPORTPATH.
            string fn = "TemplateImportingErrorLog.txt";
            string datadetails = "", data = "";

            string path = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
            path = path + "\\Log\\";

            string path1 = path + fn;

            // The header line is written only when the file is new, so appended runs share one
            // header.
            if (!(File.Exists(path1)))
            {
                data = "Action,Row No,Column Name,Error";
            }

            // The second argument opens the file in append mode, so earlier runs are kept.
            StreamWriter logText = new StreamWriter(path1, true);

            if (data != "")
            {
                logText.Write(data);
                logText.Write(logText.NewLine);
            }
            // Each call adds a timestamp line, then one line per error row, then a blank line that
            // separates this run from the next.
            logText.Write(DateTime.Now.ToString());
            logText.Write(logText.NewLine);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                datadetails = string.Empty;
                // Only the first four columns are written, each trimmed and quoted, to match the
                // Action,Row No,Column Name,Error header. For example, the row (Insert, 3, Email,
                // Invalid) becomes "Insert","3","Email","Invalid". A table with fewer than four
                // columns throws here, and nothing in this method catches it.
                datadetails = "\"" + dt.Rows[i][0].ToString().Trim() + "\"" + "," + "\"" + dt.Rows[i][1].ToString().Trim() + "\"" + "," + "\"" + dt.Rows[i][2].ToString().Trim() + "\"" + "," + "\"" + dt.Rows[i][3].ToString().Trim() + "\"";
                logText.Write(datadetails);
                logText.Write(logText.NewLine);
            }
            logText.Write(logText.NewLine);
            logText.Close();
        }

        /// <summary>
        /// Pan no Validation
        /// </summary>
        /// <param name="value">Actual Value</param>
        /// <returns></returns>
        private bool IsValidPanNo(string value)
        {
            bool validate = true;
            string strDefPAn = string.Empty;
            // A value equal to the VALIDPINFORCUSTOMER setting is accepted at once. An empty
            // setting skips this shortcut.
            strDefPAn = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select name from settings where id ='VALIDPINFORCUSTOMER'");
            if (strDefPAn != "")
            {
                if (value == strDefPAn)
                {
                    validate = true;
                    return validate;
                }
            }
            // Only 10-character values are checked against the pattern, and any other length
            // returns true. Because the pattern is also exactly 10 characters long, a match must
            // cover the whole value: "ABCDE1234F" passes, while "ABCDE12345" and the lowercase
            // "abcde1234f" fail.
            if (value.Length == 10)
            {
                MatchCollection matches = Regex.Matches(value, @"[A-Z]{5}\d{4}[A-Z]{1}");
                if (matches.Count < 1)
                {
                    validate = false;
                }
            }
            return validate;
        }

        /// <summary>
        /// Emailid validation
        /// </summary>
        /// <param name="value">Actual Value</param>
        /// <returns></returns>
        private bool IsValidEmailId(string value)
        {
            bool validate = true;
            try
            {
                validate = Regex.IsMatch(value, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
            }
            catch (Exception)
            {
                validate = false;
            }
            return validate;
        }

        /// <summary>
        /// Compulsory Validation
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool IsCompulsory(string value)
        {
            bool validate = true;
            try
            {
                // Trim makes a value of only spaces count as empty.
                if (value.Trim() == "")
                {
                    validate = false;
                }
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsCompulsory()", e.ToString());
            }
            return validate;
        }

        /// <summary>
        /// Bit Validation
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool IsBit(string value)
        {

            bool validate = true;
            try
            {
                // Only the exact strings "0" and "1" pass, so " 1" or "true" fail.
                if ((value != "0") && (value != "1"))
                {
                    validate = false;
                }
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsBit()", e.ToString());
            }
            return validate;
        }

        /// <summary>
        /// Numeric Validation
        /// </summary>
        /// <param name="Expression">Actual Value</param>
        /// <returns></returns>
        private bool IsNumeric(object Expression)
        {
            // Boxed numeric types and Boolean pass without parsing. Anything else must parse as a
            // double, so "12.5" and " 7 " pass while "" and "abc" fail.
            if (Expression == null || Expression is DateTime)
                return false;

            if (Expression is Int16 || Expression is Int32 || Expression is Int64 || Expression is Decimal || Expression is Single || Expression is Double || Expression is Boolean)
                return true;
            try
            {
                if (Expression is string)
                    double.Parse(Expression as string);
                else
                    double.Parse(Expression.ToString());
                return true;
            }
            catch { } // just dismiss errors but return false
            return false;
        }

        /// <summary>
        /// Maximum Width Validaton
        /// </summary>
        /// <param name="value">Actual Value</param>
        /// <param name="length">Maximum length</param>
        /// <returns></returns>
        private bool IsMaxWidth(string value, int length)
        {
            bool validate = true;
            try
            {
                // The limit is inclusive. For example, "ABCDE" passes with length 5 and fails with
                // length 4.
                if (value.Length > length)
                {
                    validate = false;
                }
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsMaxWidth()", e.ToString());
            }
            return validate;
        }

        /// <summary>
        /// Minimum And Maximum width Validation
        /// </summary>
        /// <param name="value">Actual Value</param>
        /// <param name="minLength">Minimum Length</param>
        /// <param name="maxLength">Maximum Length</param>
        /// <returns></returns>
        private bool IsMinMaxWidth(string value, string minLength, string maxLength)
        {
            // The bounds arrive as strings. Both are inclusive, and a missing minimum gives false,
            // whatever the maximum is. For example, "ABC" with min "2" and max "5" is true, and
            // "ABC" with min "" and max "5" is false. A bound that is not a number throws, is
            // logged, and gives false.
            bool validate = false;
            try
            {
                if (maxLength == "" && minLength != "")
                {
                    if (value.Length >= Convert.ToInt32(minLength))
                    {
                        validate = true;
                    }
                }
                else if (maxLength != "" && minLength != "")
                {
                    if (value.Length >= Convert.ToInt32(minLength) && value.Length <= Convert.ToInt32(maxLength))
                    {
                        validate = true;
                    }
                }
                else
                {
                    validate = false;
                }
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsMinMaxWidth()", e.ToString());
            }
            return validate;
        }

        /// <summary>
        /// Duplication Validation which is present in the file
        /// </summary>
        /// <param name="value">Actual Value</param>
        /// <param name="dtData">Data to compare</param>
        /// <param name="columnName">Column Name</param>
        /// <param name="criteria">Where Condition in which duplication is allowed</param>
        /// <returns></returns>
        private bool IsDuplicateInFile(string value, DataTable dtData, string columnName, string criteria)
        {
            bool validate = true;
            try
            {
                // This builds a DataTable.Select filter. criteria is appended as it is, so it must
                // supply its own leading connector, such as " and Type = 'X'". If the filter fails
                // to parse, the exception is logged and the method returns true.
                DataRow[] matches = dtData.Select(columnName + " = '" + value + "' " + criteria + "");
                // The row that holds the value is itself in dtData, so one match is expected. For
                // example, three rows with Code 'A01' give three matches and the result false.
                if (matches.Length > 1)
                {
                    validate = false;
                }
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsDuplicateInFile()", e.ToString());
            }
            return validate;
        }

        /// <summary>
        /// Duplication Validation in the DataBase
        /// </summary>
        /// <param name="value">Actual Value</param>
        /// <param name="drValidation">Validation Data</param>
        /// <returns></returns>
        private bool IsDuplicateInDataBase(string value, DataRow drValidation)
        {
            bool validate = true;
            string query = string.Empty;
            try
            {
                // Any row returned by the duplication query means the value already exists. The
                // shared cm and GloballyDa fields are overwritten on each call.
                query = CreateDuplicationValidationQuery(drValidation, value);
                cm = new OdbcCommand(query, conUrl);
                GloballyDa = new OdbcDataAdapter(cm);
                DataSet ds = new DataSet();
                GloballyDa.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    validate = false;
                }
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsDuplicateInDataBase()", e.ToString());
            }
            return validate;
        }

        /// <summary>
        /// Existence in the DataBase before saving
        /// </summary>
        /// <param name="value">Actual Value</param>
        /// <param name="drTemplateDetails">Validation Data</param>
        /// <returns></returns>
        private bool IsIDExistsInDataBase(string value, DataRow drTemplateDetails)
        {
            bool validate = true;
            string query = string.Empty;
            try
            {
                // An empty query, which comes back when CreateValidationQuery throws, skips the
                // check and the method returns true.
                query = CreateValidationQuery(drTemplateDetails, value);
                if (query != "")
                {
                    cm = new OdbcCommand(query, conUrl);
                    // ExecuteScalar returns the first column of the first row. No row gives null,
                    // and Convert.ToString turns that into "". Unlike the adapter used in
                    // IsDuplicateInDataBase, ExecuteScalar needs conUrl to be open already.
                    string strValueIdToAdd = Convert.ToString(cm.ExecuteScalar());
                    // Each call overwrites this ViewState entry, so only the result of the last
                    // check survives, including "" when nothing was found.
                    ViewState["strValueIdToAdd"] = strValueIdToAdd;
                    if (strValueIdToAdd == "")
                    {
                        validate = false;
                    }
                    else
                    {
                        // This is the page's strQuery field, not the local of the same name in the
                        // query builders.
                        strQuery = "";
                    }
                }
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :IsIDExistsInDataBase()", e.ToString());
            }
            return validate;
        }

        /// <summary>
        /// This Method will build the query that checks the value of the refererce table column, or of the base table column when no reference is set
        /// </summary>
        /// <param name="drTemplateDetails">Details of the refernce table column which should be checked in master table</param>
        /// <param name="value">Value that needs to be checked</param>
        /// <returns></returns>
        private string CreateValidationQuery(DataRow drTemplateDetails, string value)
        {
            // This local hides the page field of the same name, so the field is never touched
            // here.
            string strQuery = string.Empty;
            // These reads sit outside the try, so a template row without these columns throws to
            // the caller.
            string strReferenceTable = drTemplateDetails["ReferenceTable"].ToString().Trim();
            string strReferenceColumn = drTemplateDetails["ReferenceColumn"].ToString().Trim();
            try
            {
                // Single quotes are doubled so the value can sit inside a SQL string literal. A
                // null value is left unchanged.
                if (value != null)
                {
                    value = value.Replace("'", "''");
                }
                // When both reference fields are set the value is looked up in the reference
                // table, otherwise in the base table.
                if (strReferenceTable != "" && strReferenceColumn != "")
                {
                    // For NAME, ALIAS and CODE the query returns the row's ID and not the matched
                    // text. For example, table Item, column Name, no criteria and the value "Bolt"
                    // give "select ID  from  Item  Where  Item.Name = 'Bolt'".
                    if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS" || strReferenceColumn.ToUpper() == "CODE")
                    {
                        strQuery = "select ID  from ";
                        strQuery = strQuery + " " + drTemplateDetails["ReferenceTable"].ToString() + " ";
                    }
                    else
                    {
                        strQuery = "select " + drTemplateDetails["ReferenceColumn"].ToString() + " from ";
                        strQuery = strQuery + " " + drTemplateDetails["ReferenceTable"].ToString() + " ";
                    }

                    // The criteria clause is placed right after the table name with "and" after
                    // it, so it must start with its own Where. When the clause is empty, a bare
                    // Where is added.
                    if (drTemplateDetails["CriteriaClause"].ToString().Trim() == "")
                    {
                        strQuery = strQuery + " Where ";
                    }
                    else
                    {
                        strQuery = strQuery + " " + drTemplateDetails["CriteriaClause"].ToString() + " and ";
                    }
                    #region MyRegion
                    // SUBGROUPMASTER.GROUPID is compared as it is, without the zero padding of the
                    // last branch.
                    if (strReferenceTable.ToUpper() == "SUBGROUPMASTER" && strReferenceColumn.ToUpper() == "GROUPID")
                    {
                        strQuery = strQuery + " " + strReferenceTable + "." + strReferenceColumn + " = '" + value + "'";
                    }
                    else if (strReferenceTable.ToUpper() == "GIFTMASTER" && strReferenceColumn.ToUpper() == "ID")
                    {
                        // For GIFTMASTER.ID the condition is added only when the value is
                        // non-empty.
                        if (!(string.IsNullOrEmpty(value)))
                        {
                            strQuery = strQuery + " " + drTemplateDetails["ReferenceTable"].ToString() + "." + drTemplateDetails["ReferenceColumn"].ToString() + " = '" + value + "'";
                        }
                    }
                    else if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS" || strReferenceColumn.ToUpper() == "CODE")
                    {
                        strQuery = strQuery + " " + drTemplateDetails["ReferenceTable"].ToString() + "." + drTemplateDetails["ReferenceColumn"].ToString() + " = '" + value + "'";
                    }
                    else
                    {
                        // Other columns compare against the value left-padded with zeros to 15
                        // characters. For example, "123" becomes "000000000000123", and values of
                        // 15 or more characters stay unchanged.
                        strQuery = strQuery + " " + drTemplateDetails["ReferenceTable"].ToString() + "." + drTemplateDetails["ReferenceColumn"].ToString() + " = '" + value.PadLeft(15, '0') + "'";
                    }
                    #endregion
                }
                else
                {
                    // The base-table branch selects the column itself, with no ID lookup, special
                    // cases or padding.
                    strQuery = "select " + drTemplateDetails["BaseTableColumn"].ToString() + " from ";
                    strQuery = strQuery + " " + drTemplateDetails["BaseTable"].ToString() + " ";

                    if (drTemplateDetails["CriteriaClause"].ToString().Trim() == "")
                    {
                        strQuery = strQuery + " Where ";
                    }
                    else
                    {
                        strQuery = strQuery + " " + drTemplateDetails["CriteriaClause"].ToString() + " and ";
                    }

                    strQuery = strQuery + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = '" + value + "'";
                }
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateValidationQuery()", e.ToString());
            }
            return strQuery;
        }


        /// <summary>
        /// This Method will check the duplication validation for base table according to criteria clause
        /// </summary>
        /// <param name="drTemplateDetails">Details of the base column column which should be checked in db</param>
        /// <param name="value">Value that needs to be checked</param>
        /// <returns></returns>
        private string CreateDuplicationValidationQuery(DataRow drTemplateDetails, string value)
        {
            string strQuery = string.Empty;
            string strBaseTable = drTemplateDetails["BaseTable"].ToString().Trim();
            string strBaseColumn = drTemplateDetails["BaseTableColumn"].ToString().Trim();
            try
            {
                if (value != null)
                {
                    value = value.Replace("'", "''");
                }
                // If either the base table or the base column is blank, the method returns "".
                if (strBaseTable != "" && strBaseColumn != "")
                {
                    // Only NAME and ALIAS return ID here. CODE selects its own column.
                    if (strBaseColumn.ToUpper() == "NAME" || strBaseColumn.ToUpper() == "ALIAS")
                    {
                        strQuery = "select ID  from ";
                        strQuery = strQuery + " " + drTemplateDetails["BaseTable"].ToString() + " ";
                    }
                    else
                    {
                        strQuery = "select " + drTemplateDetails["BaseTableColumn"].ToString() + " from ";
                        strQuery = strQuery + " " + drTemplateDetails["BaseTable"].ToString() + " ";
                    }

                    if (drTemplateDetails["CriteriaClause"].ToString().Trim() == "")
                    {
                        strQuery = strQuery + " Where ";
                    }
                    else
                    {
                        strQuery = strQuery + " " + drTemplateDetails["CriteriaClause"].ToString() + " and ";
                    }
                    #region MyRegion
                    if (strBaseTable.ToUpper() == "SUBGROUPMASTER" && strBaseColumn.ToUpper() == "GROUPID")
                    {
                        strQuery = strQuery + " " + strBaseTable + "." + strBaseColumn + " = '" + value + "'";
                    }
                    else if (strBaseTable.ToUpper() == "GIFTMASTER" && strBaseColumn.ToUpper() == "ID")
                    {
                        if (!(string.IsNullOrEmpty(value)))
                        {
                            strQuery = strQuery + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = '" + value + "'";
                        }
                    }
                    else if (strBaseColumn.ToUpper() == "NAME" || strBaseColumn.ToUpper() == "ALIAS" || strBaseColumn.ToUpper() == "ERPCODE")
                    {
                        strQuery = strQuery + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = '" + value + "'";
                    }
                    else
                    {
                        strQuery = strQuery + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = '" + value.PadLeft(15, '0') + "'";
                    }
                    #endregion
                }
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDuplicationValidationQuery()", e.ToString());
            }
            return strQuery;
        }


        /// <summary>
        /// This method will prepare the insert query for importing to temp
        /// </summary>
        /// <param name="dtTemplateDetails">Details which column details are to inserted</param>
        /// <param name="dtData">Values that needs to be inserted</param>
        /// <param name="TemplateId">TemplateId</param>
        /// <returns></returns>
        private DataTable CreateImportQuery(DataTable dtTemplateDetails, DataTable dtData, string TemplateId)
        {
            string strQuery = string.Empty;
            string strField = string.Empty;
            string strValue = string.Empty;
            string colName = string.Empty;
            string tableName = string.Empty;
            // Gets one row per data row and per base table, holding the TemplateId, the table name
            // and its INSERT text.
            DataTable dtRes = new DataTable();
            try
            {
                dtRes.Columns.Add("TemplateId");
                dtRes.Columns.Add("MasterName");
                dtRes.Columns.Add("Query");
                // The distinct BaseTable values decide which tables get a statement. The outer
                // loop over data rows groups the output by data row.
                DataTable dtTable = dtTemplateDetails.DefaultView.ToTable(true, "BaseTable");
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    for (int j = 0; j < dtTable.Rows.Count; j++)
                    {
                        strField = string.Empty;
                        strValue = string.Empty;
                        tableName = dtTable.Rows[j][0].ToString();
                        // These are the template rows that belong to this table. Their order sets
                        // the order of columns in the statement.
                        DataRow[] matches = dtTemplateDetails.Select("BaseTable = '" + tableName + "'");
                        if (matches.Length > 0)
                        {
                            if (tableName.ToUpper().Contains("DETAILS"))
                            {
                                foreach (DataRow dr in matches)
                                {
                                    // The third column of a template row names the column to read
                                    // from dtData. A missing name throws, and the rows built so
                                    // far are still returned.
                                    colName = dr[2].ToString();
                                    strField = strField + colName + ",";
                                    // Every value is written as a quoted string literal with its
                                    // quotes doubled, whatever the column's type.
                                    strValue = strValue + "'" + dtData.Rows[i][colName].ToString().Replace("'", "''") + "',";
                                }

                                // Drops the trailing comma. For example, Code A01 and Name O'Ring
                                // give "Insert into ItemMaster(Code,Name) values
                                // ('A01','O''Ring')".
                                strField = strField.Substring(0, strField.Length - 1);
                                strValue = strValue.Substring(0, strValue.Length - 1);
                                strQuery = "Insert into " + tableName + "(" + strField + ") values (" + strValue + ")";
                                dtRes.Rows.Add(TemplateId, tableName, strQuery);
                            }
                            else if (tableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN" || tableName.ToUpper() == "BRANCHDIVISIONITEM")
                            {

                            }
                            else
                            {
                                // Builds the statement the same way as the DETAILS branch. Only
                                // the two table names above get no statement.
                                foreach (DataRow dr in matches)
                                {
                                    colName = dr[2].ToString();
                                    strField = strField + colName + ",";
                                    strValue = strValue + "'" + dtData.Rows[i][colName].ToString().Replace("'", "''") + "',";
                                }
                                strField = strField.Substring(0, strField.Length - 1);
                                strValue = strValue.Substring(0, strValue.Length - 1);
                                strQuery = "Insert into " + tableName + "(" + strField + ") values (" + strValue + ")";
                                dtRes.Rows.Add(TemplateId, tableName, strQuery);
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateImportQuery()", e.ToString());
            }
            return dtRes;
        }
    }
}
