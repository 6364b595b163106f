/*
 * Static checks for template values, each returning true when the value passes. The format checks
 * (PAN number, e-mail, compulsory, bit, numeric, length) look only at the string. The duplicate
 * and existence checks build SQL from a DataRow of template settings (BaseTable, BaseTableColumn,
 * ReferenceTable, ReferenceColumn, CriteriaClause). They run it through GenClass against the
 * ConnectionString app setting. IsIDExistsInDataBase also stores the id it finds in session under
 * strValueIdToAdd, where other code can read it. Most checks catch exceptions and return whatever
 * result they held at that point.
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
using System.Text.RegularExpressions;

public static class TemplateValidation
{
    public static bool IsValidPanNo(string value)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        bool retValue = true;
        string PanNo = string.Empty;
        // A settings row holds one value that is accepted with no format check when it equals the
        // input exactly. An empty setting turns this bypass off.
        PanNo = gen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id ='VALIDPINFORCUSTOMER'");
        if (PanNo != "" && value == PanNo)
        {
            retValue = true;
        }
        else
        {
            // The pattern is tested only for 10-character values, where five capitals, four digits
            // and one capital fill the whole string. For example, "ABCDE1234F" passes and
            // "ABCDE12345" fails.
            if (value.Length == 10)
            {
                MatchCollection match = Regex.Matches(value, @"[A-Z]{5}\d{4}[A-Z]{1}");
                if (match.Count < 1)
                {
                    retValue = false;
                }
            }
        }
        return retValue;
    }
    public static bool IsValidEmailId(string value)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        bool retValue = true;
        try
        {
            retValue = Regex.IsMatch(value,
@"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
RegexOptions.IgnoreCase);
        }
        catch (Exception)
        {
            retValue = false;
        }
        return retValue;
    }
    #region TEMPLATE VALIDATIIONS
    public static bool IsCompulsory(string value)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        bool retValue = true;
        try
        {
            // Trim makes a whitespace-only value count as empty.
            if (value.Trim() == "")
            {
                retValue = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate.aspx.cs :IsCompulsory()", ex.ToString());
        }
        return retValue;
    }
    public static bool IsBit(string value)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        bool retValue = true;
        try
        {
            // This is an exact text match: "0" and "1" pass, while " 1", "01" or "true" fail.
            if (value != "0" && value != "1")
            {
                retValue = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate.aspx.cs :IsBit()", ex.ToString());
        }
        return retValue;
    }
    public static bool IsNumeric(object Expression)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        if (Expression == null || Expression is DateTime)
            return false;
        // Numeric primitives and Boolean are accepted by type alone, without parsing.
        if (Expression is Int16 || Expression is Int32 || Expression is Int64 || Expression is Decimal || Expression is Single || Expression is Double || Expression is Boolean)
            return true;
        try
        {
            // Other values are judged by Double.Parse under the current culture. "12.5" passes,
            // while "abc" throws and the empty catch turns that into false.
            if (Expression is string)
                Double.Parse(Expression as string);
            else
                Double.Parse(Expression.ToString());
            return true;
        }
        catch { } // just dismiss errors but return false
        return false;
    }
    public static bool IsMinMaxWidth(string value, string minLength, string maxLength)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        bool retValue = false;
        try
        {
            // minLength is required and maxLength is optional. With "abcd", min "2" and max "3",
            // the length 4 exceeds 3, so the result is false. Two blank limits also give false.
            // Non-numeric limits throw FormatException, which is logged and leaves the result
            // false.
            if (maxLength == "" && minLength != "")
            {
                if (value.Length >= Convert.ToInt32(minLength))
                {
                    retValue = true;
                }
            }
            else if (maxLength != "" && minLength != "")
            {
                if ((value.Length >= Convert.ToInt32(minLength)) && (value.Length <= Convert.ToInt32(maxLength)))
                {
                    retValue = true;
                }
            }
            else
            {
                retValue = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate.aspx.cs :IsMinMaxWidth()", ex.ToString());
        }
        return retValue;
    }
    public static bool IsDuplicateInFile(string value, DataTable dtData, string columnName, string criteria)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        bool retValue = true;
        try
        {
            // The filter also counts the value's own row, so more than one match means a repeat. A
            // non-empty criteria string is appended right after the quoted value, so it must begin
            // with a connector such as "and".
            DataRow[] drRows = dtData.Select(columnName + " = '" + EscapeQuotes(value) + "' " + criteria);
            if (drRows.Length > 1)
            {
                retValue = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate.aspx.cs :IsDuplicateInFile()", ex.ToString());
        }
        return retValue;
    }
    public static bool IsDuplicateInDataBase(string value, DataRow drValidation)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        bool retValue = true;
        string Query = string.Empty;
        try
        {
            Query = CreateDuplicationValidationQuery(drValidation, value);
            DataSet ds = gen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            // Any returned row counts as a duplicate already stored.
            if (ds.Tables[0].Rows.Count > 0)
            {
                retValue = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate.aspx.cs :IsDuplicateInDataBase()", ex.ToString());
        }
        return retValue;
    }
    public static bool IsIDExistsInDataBase(string value, DataRow drTemplateDetails)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        bool retValue = true;
        string Query = string.Empty;
        try
        {
            Query = CreateValidationQuery(drTemplateDetails, value);
            if (Query != "")
            {
                // An empty result is treated as not found. The result, found or empty, is written
                // to session whenever a query was built.
                string ID = gen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                HttpContext.Current.Session["strValueIdToAdd"] = ID;
                if (ID == "")
                {
                    retValue = false;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate.aspx.cs :IsIDExistsInDataBase()", ex.ToString());
        }
        return retValue;
    }
    public static string CreateValidationQuery(DataRow drTemplateDetails, string value)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        string Query = string.Empty;
        string strRefTable = drTemplateDetails["ReferenceTable"].ToString().Trim();
        string strRefColumn = drTemplateDetails["ReferenceColumn"].ToString().Trim();
        try
        {
            if (strRefTable != "" && strRefColumn != "")
            {
                // For NAME or ALIAS lookups the row's ID is selected instead of the matched
                // column, so the caller gets the key rather than the text it passed in.
                if (strRefColumn.ToUpper() == "NAME" || strRefColumn.ToUpper() == "ALIAS")
                {
                    Query = "select ID  from ";
                    Query = Query + " " + drTemplateDetails["ReferenceTable"].ToString() + " ";
                }
                else
                {
                    Query = "select " + drTemplateDetails["ReferenceColumn"].ToString() + " from ";
                    Query = Query + " " + drTemplateDetails["ReferenceTable"].ToString() + " ";
                }
                // A non-empty CriteriaClause goes right after the table name and is followed by
                // "and", so it must start with "where". For example, "where IsActive='true'" gives
                // a query shaped like "select ID from T where IsActive='true' and T.Name = 'x'".
                if (drTemplateDetails["CriteriaClause"].ToString().Trim() == "")
                {
                    Query = Query + " Where ";
                }
                else
                {
                    Query = Query + " " + drTemplateDetails["CriteriaClause"].ToString() + " and ";
                }
                if (strRefTable.ToUpper() == "SUBGROUPMASTER" && strRefColumn.ToUpper() == "GROUPID")
                {
                    Query = Query + " " + strRefTable + "." + strRefColumn + " = '" + EscapeQuotes(value) + "'";
                }
                else if (strRefTable.ToUpper() == "GIFTMASTER" && strRefColumn.ToUpper() == "ID")
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        Query = Query + " " + drTemplateDetails["ReferenceTable"].ToString() + "." + drTemplateDetails["ReferenceColumn"].ToString() + " = '" + EscapeQuotes(value) + "'";
                    }
                }
                else if (strRefColumn.ToUpper() == "NAME" || strRefColumn.ToUpper() == "ALIAS")
                {
                    Query = Query + " " + drTemplateDetails["ReferenceTable"].ToString() + "." + drTemplateDetails["ReferenceColumn"].ToString() + " = '" + EscapeQuotes(value) + "'";
                }
                else
                {
                    // Other columns are compared after the value is padded with leading zeros to
                    // 15 characters, so "42" becomes "000000000000042". Values of 15 or more
                    // characters are unchanged.
                    Query = Query + " " + drTemplateDetails["ReferenceTable"].ToString() + "." + drTemplateDetails["ReferenceColumn"].ToString() + " = '" + EscapeQuotes(value.PadLeft(15, '0')) + "'";
                }

            }
            else
            {
                // When there is no reference table or column, the value is looked up, unpadded, in
                // the template's own base table and column.
                Query = "select " + drTemplateDetails["BaseTableColumn"].ToString() + " from ";
                Query = Query + " " + drTemplateDetails["BaseTable"].ToString() + " ";
                if (drTemplateDetails["CriteriaClause"].ToString().Trim() == "")
                {
                    Query = Query + " Where ";
                }
                else
                {
                    Query = Query + " " + drTemplateDetails["CriteriaClause"].ToString() + " and ";
                }
                Query = Query + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = '" + EscapeQuotes(value) + "'";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate.aspx.cs :CreateValidationQuery()", ex.ToString());
        }
        return Query;
    }
    public static string CreateDuplicationValidationQuery(DataRow drTemplateDetails, string value)
    {
        Export exp = new Export();
        GenClass gen = new GenClass();
        string Query = string.Empty;
        // This builds the same shape of query as CreateValidationQuery but always against
        // BaseTable and BaseTableColumn. ERPCODE joins NAME and ALIAS as columns compared without
        // padding. When the base table or column is blank, the result is an empty string.
        string strRefTable = drTemplateDetails["BaseTable"].ToString().Trim();
        string strRefColumn = drTemplateDetails["BaseTableColumn"].ToString().Trim();
        try
        {
            if (strRefTable != "" && strRefColumn != "")
            {
                if (strRefColumn.ToUpper() == "NAME" || strRefColumn.ToUpper() == "ALIAS")
                {
                    Query = "select ID  from ";
                    Query = Query + " " + drTemplateDetails["BaseTable"].ToString() + " ";
                }
                else
                {
                    Query = "select " + drTemplateDetails["BaseTableColumn"].ToString() + " from ";
                    Query = Query + " " + drTemplateDetails["BaseTable"].ToString() + " ";
                }
                if (drTemplateDetails["CriteriaClause"].ToString().Trim() == "")
                {
                    Query = Query + " Where ";
                }
                else
                {
                    Query = Query + " " + drTemplateDetails["CriteriaClause"].ToString() + " and ";
                }
                if (strRefTable.ToUpper() == "SUBGROUPMASTER" && strRefColumn.ToUpper() == "GROUPID")
                {
                    Query = Query + " " + strRefTable + "." + strRefColumn + " = '" + EscapeQuotes(value) + "'";
                }
                else if (strRefTable.ToUpper() == "GIFTMASTER" && strRefColumn.ToUpper() == "ID")
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        Query = Query + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = '" + EscapeQuotes(value) + "'";
                    }
                }
                else if (strRefColumn.ToUpper() == "NAME" || strRefColumn.ToUpper() == "ALIAS" || strRefColumn.ToUpper() == "ERPCODE")
                {
                    Query = Query + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = '" + EscapeQuotes(value) + "'";
                }
                else
                {
                    Query = Query + " " + drTemplateDetails["BaseTable"].ToString() + "." + drTemplateDetails["BaseTableColumn"].ToString() + " = '" + EscapeQuotes(value.PadLeft(15, '0')) + "'";
                }

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate.aspx.cs :CreateDuplicationValidationQuery()", ex.ToString());
        }
        return Query;
    }
    private static string EscapeQuotes(string value)
    {
        // Each single quote is doubled so the value stays inside its SQL literal, so O'Neil
        // becomes O''Neil. A null value is returned as null.
        return value == null ? null : value.Replace("'", "''");
    }
  
}
#endregion
