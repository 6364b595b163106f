/*
 * Builds SQL text and in-memory tables for the template page. The quoting helpers turn raw values
 * into SQL string literals. CreateRelations and DefineSequence load master relations and rank
 * tables by load order. Two builders make default "unknown" party or product rows from a source
 * template's data. getOldValues reads current database values, and CreateSelsalixAuditLogEntries
 * pairs them with new values and writes one audit entry per master key; its dtOldValues input must
 * have getOldValues' MasterId, ColumnId, ColumnName and ColumnValue columns.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;
using Excel = Microsoft.Office.Interop.Excel;

public partial class SelsalixTemplate : System.Web.UI.Page
{

    /// <summary>
    /// Doubles every single quote so the value can sit inside a SQL string literal, e.g. O'Neil
    /// becomes O''Neil; null is returned unchanged.
    /// </summary>
    private static string EscapeQuotes(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Trims, escapes and wraps the value in single quotes, so "  A'B " becomes 'A''B' and null
    /// becomes an empty literal ''.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return "'" + EscapeQuotes(value == null ? string.Empty : value.Trim()) + "'";
    }

    /// <summary>
    /// Turns a comma-separated id string into a list of quoted literals for an IN clause, e.g. "3,
    /// 7" becomes '3','7'. An empty entry such as the middle of "3,,7" becomes ''. Null or empty
    /// input is returned as is, leaving the IN list empty.
    /// </summary>
    private static string QuoteIdList(string ids)
    {
        if (string.IsNullOrEmpty(ids))
        {
            return ids;
        }
        string[] parts = ids.Split(',');
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = QuoteLiteral(parts[i]);
        }
        return string.Join(",", parts);
    }

    /// <summary>
    /// Loads every SelsalixMasterRelation row; when the DataSet has no tables the result is an
    /// empty table with no columns.
    /// </summary>
    private static DataTable CreateRelations()
    {
        GenClass objGen = new GenClass();
        DataTable dtRelation = new DataTable();
        string strSQL = "select * from SelsalixMasterRelation";

        // Writing to the shared strQuery member means any later reader of strQuery sees this text
        // until the next query overwrites it.
        strQuery = strSQL;
        DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        if (ds.Tables.Count > 0)
        {
            dtRelation = ds.Tables[0];
        }

        return dtRelation;
    }

    /// <summary>
    /// Ranks each table of dsData for loading. USERMASTER gets 1, the six listed masters get 2, and
    /// any name containing DETAILS gets 3. All other tables get 4, 5, 6 and so on in the order they
    /// appear. Example: ITEMMASTER, PRICELIST, ITEMDETAILS, STOCK gives 2, 4, 3, 5. Names are
    /// stored upper-cased, and SeqNo holds strings because the column has no data type set.
    /// </summary>
    private static DataTable DefineSequence(DataSet dsData)
    {
        DataTable dtSequence = new DataTable();
        dtSequence.Columns.Add("SeqNo");
        dtSequence.Columns.Add("TableName");
        string strName = string.Empty;
        // Starts at 3 so the first unlisted table gets 4, after the fixed ranks.
        int intSeqCount = 3;
        for (int i = 0; i < dsData.Tables.Count; i++)
        {
            strName = dsData.Tables[i].TableName.ToUpper();
            if (strName == "USERMASTER")
            {
                dtSequence.Rows.Add("1", strName);
            }
            else if (strName == "CUSTOMERMASTER" || strName == "DISTRIBUTORMASTER" || strName == "SUPPLIERMASTER" || strName == "ITEMMASTER" || strName == "SCHEMEMASTER" || strName == "ROUTEMASTER")
            {
                dtSequence.Rows.Add("2", strName);
            }
            else if (strName.Contains("DETAILS"))
            {
                dtSequence.Rows.Add("3", strName);
            }
            else
            {
                intSeqCount++;
                dtSequence.Rows.Add(Convert.ToString(intSeqCount), strName);
            }
        }

        return dtSequence;
    }

    /// <summary>
    /// Makes one output row per dtData row, with one column per detail row of TemplateId taken in
    /// Sequence order. Cell values come from the source template's data, database lookups or the
    /// detail's DefaultValue. Source values are found by asking SourceTemplateId's details which of
    /// its columns carries the same GroupId or BaseTableColumn, then reading that column of the
    /// current dtData row.
    /// </summary>
    private static DataTable CreateDefaultPartyData(string TemplateId, DataTable dtData, string SourceTemplateId)
    {
        DataTable dtFinalData = new DataTable();
        string strValue = string.Empty;
        string strAreaCodeColumnName = string.Empty;
        string strBranchCodeColumnName = string.Empty;
        string strAliasName = string.Empty;
        string strBaseTableColumn = string.Empty;
        string strERPCodeName = string.Empty;
        string strPrimaryKeyValue = string.Empty;
        GenClass objGen = new GenClass();
        Export objExp = new Export();

        try
        {
            // Target template's column list; its order sets both the output column order and the
            // order of the inner loop below.
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = " + QuoteLiteral(TemplateId) + "  order by Sequence";
            DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Two detail rows with the same columnname make Columns.Add throw, which the catch
                // below logs and wraps.
                dtFinalData.Columns.Add(ds.Tables[0].Rows[i]["columnname"].ToString());
            }

            for (int row = 0; row < dtData.Rows.Count; row++)
            {
                DataRow drow = dtFinalData.NewRow();

                // Walks the same detail rows again, so each detail row decides the value of the
                // column it created.
                for (int column = 0; column < ds.Tables[0].Rows.Count; column++)
                {
                    strValue = string.Empty;
                    // Upper-cased once so the comparisons below ignore case.
                    strBaseTableColumn = ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper();

                    //Area
                    if (ds.Tables[0].Rows[column]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                    {
                        if (ds.Tables[0].Rows[column]["GroupId"].ToString().ToUpper() == "AREA")
                        {
                            // Finds which source column holds the area, reads it from the current
                            // row, then replaces it with the first level-7 area code returned by
                            // fnGetTreeAreaChildren for that trimmed, escaped value.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + QuoteLiteral(SourceTemplateId) + " and groupid='AREA'";
                            strAreaCodeColumnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            // If the looked-up column name is not a column of dtData, the DataRow
                            // indexer throws and the catch block handles it.
                            strValue = dtData.Rows[row][strAreaCodeColumnName].ToString();
                            strValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 areacode from fnGetTreeAreaChildren('" + EscapeQuotes(strValue.Trim()) + "') where convert(int,arealevel) = 7");
                        }
                        else
                            //Branch
                            if (ds.Tables[0].Rows[column]["GroupId"].ToString().ToUpper() == "BRANCH")
                        {
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + QuoteLiteral(SourceTemplateId) + " and groupid='BRANCH'";
                            strBranchCodeColumnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            // Branch value is copied from the source row without any lookup.
                            strValue = dtData.Rows[row][strBranchCodeColumnName].ToString();
                        }
                        else
                        {
                            // Any other group gets the Id of the subgroup marked isdefault = 1 for
                            // that GroupId.
                            strQuery = "select Id from subgroupmaster where groupid='" + ds.Tables[0].Rows[column]["GroupId"].ToString() + "' and isdefault ='1'";
                            strValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        }
                    }
                    //Default Alias and ERP code must be unique
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                    {
                        // Name is built from the source alias, so alias D001 gives NEWPARTY_D001.
                        strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + QuoteLiteral(SourceTemplateId) + " and BaseTableColumn='Alias'";
                        strAliasName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        strValue = dtData.Rows[row][strAliasName].ToString();
                        strValue = "NEWPARTY_" + strValue;
                    }

                    //Default Alias and ERP code must be unique
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "ERPCODE")
                    {
                        bool ISBlankERP = false;
                        // The BlankERPCode setting is read again for every row. Blank or
                        // whitespace leaves it false. Otherwise Convert.ToBoolean accepts True or
                        // False in any case and throws on other text.
                        strQuery = "select Name from settings where Id = 'BlankERPCode'";
                        string strBlankERP = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (strBlankERP.Trim() != "")
                        {
                            ISBlankERP = Convert.ToBoolean(strBlankERP.Trim());
                        }
                        if (ISBlankERP == true)
                        {
                            strValue = "";
                        }
                        else
                        {
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + QuoteLiteral(SourceTemplateId) + " and BaseTableColumn='ERPCode'";
                            strERPCodeName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            strValue = dtData.Rows[row][strERPCodeName].ToString();
                            // Prefix marks the code, e.g. source ERP code 4471 becomes UNK4471.
                            strValue = "UNK" + strValue;
                        }

                    }
                    else if (strBaseTableColumn == "ADDRESS" || strBaseTableColumn == "PIN" || strBaseTableColumn == "TELEPHONE" || strBaseTableColumn == "FAX" || strBaseTableColumn == "EMAILID" || strBaseTableColumn == "CONTACTPERSON" || strBaseTableColumn == "ISACTIVE")
                    {
                        // The upper-cased name, e.g. ADDRESS, is what goes into the query as the
                        // BaseTableColumn to match.
                        strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + QuoteLiteral(SourceTemplateId) + " and BaseTableColumn='" + strBaseTableColumn + "'";
                        strERPCodeName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        strValue = dtData.Rows[row][strERPCodeName].ToString();
                    }
                    else if (ds.Tables[0].Rows[column]["DefaultValue"].ToString() == null)
                    {
                        strValue = "";
                    }
                    else
                    {
                        // A DBNull DefaultValue turns into an empty string through ToString.
                        strValue = ds.Tables[0].Rows[column]["DefaultValue"].ToString();
                    }

                    drow[ds.Tables[0].Rows[column]["columnname"].ToString()] = strValue;
                }
                dtFinalData.Rows.Add(drow);
            }
        }
        catch (Exception ex)
        {
            // Logs the template id and full exception text, then rethrows wrapped so callers get
            // this message with the original as InnerException.
            objExp.WriteToLog("SelsalixTemplate.aspx.cs :CreateDefaultData() for templateId:" + TemplateId, ex.ToString());
            throw new Exception("Error while creating Unknown Party for Distributor.", ex);
        }

        return dtFinalData;
    }

    /// <summary>
    /// Same row-per-source-row shape as the party builder, with product rules. Subgroup columns
    /// always take the group's default subgroup Id. Name gets NEWPRODUCT_ before the source alias,
    /// and ERP code is copied without a prefix. Volume, bottles per case, scheme BPC, rate
    /// applicability and reporting quantity come from UNK settings. REORDERLEVEL and COMPANYID are
    /// 1, and price, weight, TSMRELEVANCE and ISDASHBOARD fields are 0. ALIAS and ISACTIVE are
    /// copied from the source row.
    /// </summary>
    private static DataTable CreateDefaultProductData(string TemplateId, DataTable dtData, string SourceTemplateId)
    {
        DataTable dtFinalData = new DataTable();
        GenClass objGen = new GenClass();
        Export objExp = new Export();
        string strValue = string.Empty;
        string strAreaCodeColumnName = string.Empty;
        string strBranchCodeColumnName = string.Empty;
        string strAliasName = string.Empty;
        string strBaseTableColumn = string.Empty;
        string strERPCodeName = string.Empty;
        try
        {
            // Target template columns in Sequence order; they define both the output columns and
            // the inner loop order.
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId = " + QuoteLiteral(TemplateId) + "  order by Sequence";
            DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                dtFinalData.Columns.Add(ds.Tables[0].Rows[i]["columnname"].ToString());
            }

            for (int row = 0; row < dtData.Rows.Count; row++)
            {
                DataRow drow = dtFinalData.NewRow();

                for (int column = 0; column < ds.Tables[0].Rows.Count; column++)
                {
                    strValue = string.Empty;
                    strBaseTableColumn = ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper();

                    //Group
                    if (ds.Tables[0].Rows[column]["ReferenceTable"].ToString().ToUpper() == "SUBGROUPMASTER")
                    {
                        // Unlike the party builder, there is no AREA or BRANCH handling here:
                        // every group uses its isdefault = 1 subgroup Id.
                        strQuery = "select Id from subgroupmaster where groupid='" + ds.Tables[0].Rows[column]["GroupId"].ToString() + "' and isdefault ='1'";
                        strValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }
                    //Default Alias and ERP code must be unique
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "NAME")
                    {
                        strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + QuoteLiteral(SourceTemplateId) + " and BaseTableColumn='Alias'";
                        strAliasName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        // Reads the source alias, so alias P10 gives the name NEWPRODUCT_P10.
                        strValue = dtData.Rows[row][strAliasName].ToString();
                        strValue = "NEWPRODUCT_" + strValue;
                    }
                    //Default Alias and ERP code must be unique
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "ERPCODE")
                    {
                        bool ISBlankERP = false;
                        strQuery = "select Name from settings where Id = 'BlankERPCode'";
                        // Read again for every row. Blank keeps false, and any text other than
                        // True or False makes Convert.ToBoolean throw.
                        string strBlankERP = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (strBlankERP.Trim() != "")
                        {
                            ISBlankERP = Convert.ToBoolean(strBlankERP.Trim());
                        }
                        if (ISBlankERP == true)
                        {
                            strValue = "";
                        }
                        else
                        {
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + QuoteLiteral(SourceTemplateId) + " and BaseTableColumn='ERPCode'";
                            strERPCodeName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            // ERP code is copied unchanged, without the UNK prefix the party
                            // builder adds.
                            strValue = dtData.Rows[row][strERPCodeName].ToString();
                        }
                    }
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "VOLUME")
                    {
                        // Each of these settings lookups runs once per row, since they sit inside
                        // the row loop.
                        strQuery = "select Name from settings where Id = 'UNKVOLUME'";
                        strValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "BOTTLEPERCASE")
                    {
                        strQuery = "select Name from settings where Id = 'UNKBPC'";
                        strValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "SCHEMEBPC")
                    {
                        strQuery = "select Name from settings where Id = 'UNKSCHEMEBPC'";
                        strValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "RATEAPPLICABILITY")
                    {
                        strQuery = "select Name from settings where Id = 'UNKRATEAPPLICABLE'";
                        strValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "REPORTINGQUANTITY")
                    {
                        strQuery = "select Name from settings where Id = 'UNKREPORTINGQTY'";
                        strValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "REPORTINGUOMID")
                    {
                        // Takes the reporting unit from the UOMMaster row flagged convtobase = 1.
                        strQuery = "select ID,UOMDescription from UOMMaster where convtobase ='1'";
                        strValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "REORDERLEVEL" || ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "COMPANYID")
                    {
                        // Reorder level and company id are fixed at 1 regardless of the template
                        // default.
                        strValue = "1";
                    }
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "MRP" || ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "PTS" || ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "PTR" || ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "RATE" || ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "WEIGHTINGRAMS" || ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "NETRATE")
                    {
                        // Price and weight fields start at zero.
                        strValue = "0";
                    }
                    else if (ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "TSMRELEVANCE" || ds.Tables[0].Rows[column]["BaseTableColumn"].ToString().ToUpper() == "ISDASHBOARD")
                    {
                        strValue = "0";
                    }
                    else if (strBaseTableColumn == "ALIAS" || strBaseTableColumn == "ISACTIVE")
                    {
                        // ALIAS is copied unchanged here, while the NAME column above gets the
                        // prefix, so the alias and name differ only by NEWPRODUCT_.
                        strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + QuoteLiteral(SourceTemplateId) + " and BaseTableColumn='" + strBaseTableColumn + "'";
                        strERPCodeName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        strValue = dtData.Rows[row][strERPCodeName].ToString();

                    }
                    else if (ds.Tables[0].Rows[column]["DefaultValue"].ToString() == null || ds.Tables[0].Rows[column]["DefaultValue"].ToString() == "")
                    {
                        strValue = "";
                    }
                    else
                    {
                        strValue = ds.Tables[0].Rows[column]["DefaultValue"].ToString();
                    }

                    drow[ds.Tables[0].Rows[column]["columnname"].ToString()] = strValue;
                }
                dtFinalData.Rows.Add(drow);
            }
        }
        catch (Exception ex)
        {
            // Logged and rethrown wrapped, so the caller sees this message with the original
            // exception inside.
            objExp.WriteToLog("SelsalixTemplate.aspx.cs :CreateDefaultData() for templateId:" + TemplateId, ex.ToString());
            throw new Exception("Error while creating Unknown Party for Distributor.", ex);
        }

        return dtFinalData;
    }

    /// <summary>
    /// For each dtTemplate row, whose first column holds a master key, and each detail id in
    /// strColumnNameId, reads the value now stored in the database. It also reads the key of the
    /// row that holds that value. Each pair gives a row of MasterId, ColumnId, ColumnName and
    /// ColumnValue. Details whose BaseTable appears as a reference table in SelsalixMasterRelation
    /// are read through a join to the master table; others are read straight from their own table
    /// by the key column.
    /// </summary>
    protected static DataTable getOldValues(DataTable dtTemplate, string TemplateId, string strColumnNameId)
    {

        string strBaseTable = string.Empty;
        string strBaseTableColumn = string.Empty;
        string strRefTableColumn = string.Empty;
        string strPrimaryKeyValue = string.Empty;
        string strReturnValue = string.Empty;
        string strColumnValue = string.Empty;
        string strKeyColumnName = string.Empty;
        string stDetailColName = string.Empty;
        string strGroupId = string.Empty;
        string strColumncaption = string.Empty;
        GenClass obgGen = new GenClass();
        DataTable dtColumns = new DataTable();
        DataTable dtGroupColumns = new DataTable();
        DataSet dsGrpColumns = new DataSet();
        DataTable dtOldValue = new DataTable();
        dtOldValue.Columns.Add("MasterId");
        dtOldValue.Columns.Add("ColumnId");
        dtOldValue.Columns.Add("ColumnName");
        dtOldValue.Columns.Add("ColumnValue");
        string strMasterPrimaryKey = string.Empty;

        // The key column name is the basetablecolumn of the template's visible primary detail.
        // Both the join filter and the direct filter use it.
        strQuery = "select basetablecolumn from SelsalixTemplateDetails where TemplateMasterId='" + EscapeQuotes(TemplateId) + "' and Visible=1 and IsPrimary=1";
        strKeyColumnName = obgGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);


        strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + EscapeQuotes(TemplateId) + "' and Visible=1 and IsPrimary=1";
        DataSet dsPrimaryColumns = obgGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

        if (dsPrimaryColumns.Tables.Count > 0)
        {
            dtGroupColumns = dsPrimaryColumns.Tables[0];
        }

        // Expects a trailing separator and drops the last character, so "12,15," becomes "12,15".
        if (strColumnNameId.Length > 0)
        {
            strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
        }


        strQuery = "select * from SelsalixMasterRelation where templateid=" + QuoteLiteral(TemplateId);
        DataSet ds = obgGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

        if (ds.Tables.Count > 0)
        {
            dtColumns = ds.Tables[0];
        }

        // The detail ids are quoted through QuoteIdList before being placed in the IN list.
        strQuery = "select * from SelsalixTemplateDetails where id in(" + QuoteIdList(strColumnNameId) + ")";

        DataSet dsPramary = obgGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        for (int i = 0; i < dtTemplate.Rows.Count; i++)
        {
            strMasterPrimaryKey = dtTemplate.Rows[i][0].ToString();

            for (int j = 0; j < dsPramary.Tables[0].Rows.Count; j++)
            {
                // Finds the relation whose refrencetable (spelled as in the data) equals this
                // detail's BaseTable; only the first match is used.
                DataRow[] drRelation = dtColumns.Select("refrencetable='" + dsPramary.Tables[0].Rows[j]["BaseTable"] + "'");
                if (drRelation.Length > 0)
                {
                    strBaseTable = drRelation[0]["BaseTable"].ToString();
                    strBaseTableColumn = drRelation[0]["BaseTableColumn"].ToString();
                    strRefTableColumn = drRelation[0]["ReferenceColumn"].ToString();
                    strColumncaption = dsPramary.Tables[0].Rows[j]["BaseTableColumn"].ToString();

                    // Builds a join. Example: detail CustomerDetails.Phone, relation BaseTable
                    // CustomerMaster, BaseTableColumn Id, ReferenceColumn CustomerId, key column
                    // Code, key C1. That gives: select Phone from CustomerDetails,CustomerMaster
                    // where CustomerMaster.Id=CustomerDetails.CustomerId and
                    // CustomerMaster.Code='C1'.
                    strQuery = "select " + dsPramary.Tables[0].Rows[j]["BaseTableColumn"] + " from " + dsPramary.Tables[0].Rows[j]["BaseTable"];
                    strQuery = strQuery + "," + strBaseTable + " where " + strBaseTable + "." + strBaseTableColumn + "=" + dsPramary.Tables[0].Rows[j]["BaseTable"] + "." + strRefTableColumn;
                    strQuery = strQuery + " and " + strBaseTable + "." + strKeyColumnName + "='" + EscapeQuotes(strMasterPrimaryKey) + "'";
                    // The detail's CriteriaClause is appended only when the related table name
                    // contains DETAILS but not SCHEMEDETAILS. Its lower-case "where" becomes "and"
                    // so it extends the existing condition.
                    if (!string.IsNullOrEmpty(dsPramary.Tables[0].Rows[j]["CriteriaClause"].ToString()))
                    {
                        if (strBaseTable.ToUpper().Contains("DETAILS") && !strBaseTable.ToUpper().Contains("SCHEMEDETAILS"))
                        {
                            strQuery = strQuery + "  " + dsPramary.Tables[0].Rows[j]["CriteriaClause"].ToString().Replace("where", "and");
                            stDetailColName = dsPramary.Tables[0].Rows[j]["ColumnName"].ToString();
                        }
                    }
                }
                else
                {
                    // With no relation, the detail's own table is filtered directly by the key
                    // column.
                    strQuery = "select " + dsPramary.Tables[0].Rows[j]["BaseTableColumn"] + " from " + dsPramary.Tables[0].Rows[j]["BaseTable"];
                    strQuery = strQuery + " where " + strKeyColumnName + "='" + EscapeQuotes(strMasterPrimaryKey) + "'";
                }
                strColumnValue = obgGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (drRelation.Length > 0)
                {
                    // Repeats the same join and criteria but selects the detail table's reference
                    // column. By the join condition this equals the master's BaseTableColumn
                    // value, and it is stored as ColumnId.
                    strQuery = "select " + dsPramary.Tables[0].Rows[j]["BaseTable"] + "." + strRefTableColumn + " from " + dsPramary.Tables[0].Rows[j]["BaseTable"];
                    strQuery = strQuery + "," + strBaseTable + " where " + strBaseTable + "." + strBaseTableColumn + "=" + dsPramary.Tables[0].Rows[j]["BaseTable"] + "." + strRefTableColumn;
                    strQuery = strQuery + " and " + strBaseTable + "." + strKeyColumnName + "='" + EscapeQuotes(strMasterPrimaryKey) + "'";
                    if (!string.IsNullOrEmpty(dsPramary.Tables[0].Rows[j]["CriteriaClause"].ToString()))
                    {
                        if (strBaseTable.ToUpper().Contains("DETAILS") && !strBaseTable.ToUpper().Contains("SCHEMEDETAILS"))
                        {
                            strQuery = strQuery + "  " + dsPramary.Tables[0].Rows[j]["CriteriaClause"].ToString().Replace("where", "and");
                            stDetailColName = dsPramary.Tables[0].Rows[j]["ColumnName"].ToString();
                        }
                    }

                    strPrimaryKeyValue = obgGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                }
                else
                {
                    // Without a relation the ColumnId is just the master key.
                    strPrimaryKeyValue = strMasterPrimaryKey;
                }
                // For the USERAREAMAPPING table, an exact case-sensitive match, the old value is
                // recorded as empty.
                if(dsPramary.Tables[0].Rows[j]["BaseTable"].ToString()=="USERAREAMAPPING"){
                    strColumnValue = "";
                }
                // One row per pair of master row and detail id, so 3 master rows and 4 ids give 12
                // rows.
                dtOldValue.Rows.Add(strMasterPrimaryKey, strPrimaryKeyValue, dsPramary.Tables[0].Rows[j]["ColumnName"].ToString(), strColumnValue);
            }

        }

        return dtOldValue;
    }

    /// <summary>
    /// Works in two passes. The first copies old values into dtNewValues, which must have
    /// PrimaryKeyValue, TableName, ColumnName, NewValue and OldValue columns with the key, table,
    /// column and new value at positions 1 to 4. The second builds one old and one new change
    /// string per distinct MasterId and writes them as a single Update audit entry.
    /// </summary>
    private static void CreateSelsalixAuditLogEntries(DataTable dtNewValues, DataTable dtOldValues)
    {
        string tablename = string.Empty;
        string strColumnName = string.Empty;
        string strPrimaryKeyValue = string.Empty;
        string strNewValue = string.Empty;
        string strOldValue = string.Empty;
        string strConcatNewValue = string.Empty;
        string strConcatOldValue = string.Empty;
        string strTableName = string.Empty;


        for (int k = 0; k < dtNewValues.Rows.Count; k++)
        {
            strPrimaryKeyValue = dtNewValues.Rows[k][1].ToString();
            tablename = dtNewValues.Rows[k][2].ToString();
            strColumnName = dtNewValues.Rows[k][3].ToString();
            strNewValue = dtNewValues.Rows[k][4].ToString();
            // Matches a new value to its old value by ColumnId and column name, both escaped
            // because they sit inside DataTable.Select literals.
            DataRow[] drs = dtOldValues.Select("ColumnId='" + EscapeQuotes(strPrimaryKeyValue) + "' and columnname='" + EscapeQuotes(strColumnName) + "'");
            if (drs.Length > 0)
            {
                strOldValue = drs[0]["ColumnValue"].ToString();
                dtNewValues.Rows[k]["OldValue"] = strOldValue;
                strPrimaryKeyValue = drs[0]["MasterId"].ToString();
                // The key is replaced with the MasterId so the second pass, which filters on
                // MasterId, finds this row. Rows with no old match keep their original key.
                dtNewValues.Rows[k][1] = strPrimaryKeyValue;
            }

        }

        // Distinct master keys taken from the old values; each becomes one audit entry.
        DataTable dtdist = new DataView(dtOldValues).ToTable(true, "MasterId");
        strConcatNewValue = strConcatOldValue = "";
        for (int i = 0; i < dtdist.Rows.Count; i++)
        {
            strPrimaryKeyValue = dtdist.Rows[i][0].ToString();
            // Rows come back in table order. A table that reappears after another table opens a
            // new section.
            DataRow[] dr = dtNewValues.Select("PrimaryKeyValue='" + EscapeQuotes(strPrimaryKeyValue) + "'");
            foreach (DataRow dr1 in dr)
            {
                strNewValue = dr1["NewValue"].ToString();
                strOldValue = dr1["OldValue"].ToString();
                tablename = dr1["TableName"].ToString();
                strColumnName = dr1["ColumnName"].ToString();
                // A new table opens a "Table_U_[" section, and earlier sections are closed with "]
                // <>". Example for key C1: CustomerMaster Name A to B, Phone unchanged, then
                // CustomerDetails City X to Y. The new string is CustomerMaster_U_[Name:B]
                // <>CustomerDetails_U_[City:Y], and the old string mirrors it with A and X.
                if (strTableName != tablename)
                {
                    if (!string.IsNullOrEmpty(strConcatNewValue))
                    {
                        strConcatNewValue += "] <>";
                        strConcatOldValue += "] <>";
                    }
                    strConcatNewValue += tablename + "_U_[";
                    strConcatOldValue += tablename + "_U_[";
                    // Only changed columns are written. If a section's first column is unchanged,
                    // the next changed one is added with its leading comma, giving
                    // Table_U_[,Phone:9.
                    if (strNewValue != strOldValue)
                    {
                        strConcatNewValue += strColumnName + ":" + strNewValue;
                        strConcatOldValue += strColumnName + ":" + strOldValue;
                    }

                }
                else
                {
                    if (strNewValue != strOldValue)
                    {
                        strConcatNewValue += "," + strColumnName + ":" + strNewValue;
                        strConcatOldValue += "," + strColumnName + ":" + strOldValue;
                    }
                }
                strTableName = tablename;
            }
            // Closes the last section. When nothing changed, each section is left as empty
            // brackets but the entry is still written.
            strConcatNewValue += "]";
            strConcatOldValue += "]";
            WriteToSelsalixAuditLog("", strPrimaryKeyValue, strConcatOldValue, strConcatNewValue, "Update");
            // Reset so the next master key starts with empty strings and no current table.
            strConcatNewValue = string.Empty;
            strConcatOldValue = string.Empty;
            strTableName = string.Empty;
        }

    }
}
