/*
 * Builds in-memory DataTables that drive record creation from a distributor's edited data.
 * CreateRelations and DefineSequence are keyed by a template id string. They describe which
 * master, detail and P-tables link to each other, and in what order the tables come. The two
 * CreateDefault methods each start from a fixed list of target table and column rows. They fill
 * each row's NewValue from the distributor rows passed in, from a scalar query through
 * dmGen.ReturnScaler, or from the literal default in the list. Both read the distributor table
 * with DataTable.Select filters on GroupId and ColumnName, so that table must have both columns.
 * Failures are logged through exp.WriteToLog, and the partly filled table is still returned.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.OleDb;

public partial class DistributorDetails : System.Web.UI.Page, IRequiresSessionState
{
    #region FUNCTIONS


    /// <summary>
    /// Returns one row per link, meaning BaseTable.BaseTableColumn is referenced by
    /// RefrenceTable.ReferenceColumn. Readers must use the column names exactly as added here,
    /// including the RefrenceTable spelling. TemplateId "1" yields four customer links and "2"
    /// yields three item links. Any other value, including null or empty, falls to the else branch
    /// and yields the four distributor links tagged "3".
    /// </summary>
    private DataTable CreateRelations(string TemplateId)
    {
        DataTable dtRelations = new DataTable();
        dtRelations.Columns.Add("TemplateId");
        dtRelations.Columns.Add("BaseTable");
        dtRelations.Columns.Add("BaseTableColumn");
        dtRelations.Columns.Add("RefrenceTable");
        dtRelations.Columns.Add("ReferenceColumn");

        // The comparison is ordinal and case-sensitive, so an id like " 1" or "01" takes the else
        // branch.
        if (TemplateId == "1")
        {
            dtRelations.Rows.Add(new object[] { "1", "UserMaster", "Id", "CustomerMaster", "UserId" });
            dtRelations.Rows.Add(new object[] { "1", "CustomerMaster", "Id", "CustomerDetails", "CustomerId" });
            dtRelations.Rows.Add(new object[] { "1", "CustomerMaster", "Id", "Pcustomer", "CustomerId" });
            dtRelations.Rows.Add(new object[] { "1", "UserMaster", "Id", "Pcustomer", "UserId" });

        }
        else if (TemplateId == "2")
        {
            dtRelations.Rows.Add(new object[] { "2", "ItemMaster", "Id", "ItemDetails", "ItemId" });
            dtRelations.Rows.Add(new object[] { "2", "ItemMaster", "Id", "ItemBPC", "ItemId" });
            dtRelations.Rows.Add(new object[] { "2", "ItemMaster", "Id", "Pitem", "ItemId" });


        }
        else
        {
            dtRelations.Rows.Add(new object[] { "3", "UserMaster", "Id", "DistributorMaster", "UserId" });
            dtRelations.Rows.Add(new object[] { "3", "DistributorMaster", "Id", "DistributorDetails", "DistributorId" });
            dtRelations.Rows.Add(new object[] { "3", "DistributorMaster", "Id", "Pdistributor", "DistributorId" });
            dtRelations.Rows.Add(new object[] { "3", "UserMaster", "Id", "Pdistributor", "UserId" });
        }
        return dtRelations;

    }
    /// <summary>
    /// Gives every table in dsData a SeqNo. UserMaster gets 1, the four named master tables get 2,
    /// and any name containing DETAILS gets 3. Every other table gets the next number from 4
    /// upward, in dataset order. The template's P-table is then appended last. Example: tables
    /// UserMaster, CustomerMaster, CustomerDetails and Extra with TemplateId "1" give 1, 2, 3, 4
    /// for Extra and 5 for Pcustomer.
    /// </summary>
    private DataTable DefineSequence(DataSet dsData, string TemplateId)
    {
        DataTable dtSequence = new DataTable();
        // Both columns are added without a type, so they hold strings and any sort on SeqNo
        // compares text.
        dtSequence.Columns.Add("SeqNo");
        dtSequence.Columns.Add("TableName");
        string TableName = string.Empty;
        // Starts at 3 so that the first unclassified table, after the increment below, gets 4,
        // just past the fixed slots 1 to 3.
        int newSequence = 3;
        for (int i = 0; i < dsData.Tables.Count; i++)
        {
            // Upper-cased before matching and stored that way, whereas the P-table names added
            // below keep their mixed case.
            TableName = dsData.Tables[i].TableName.ToUpper();
            if (TableName == "USERMASTER")
            {
                dtSequence.Rows.Add(new object[] { "1", TableName });
            }
            else if (TableName == "CUSTOMERMASTER" || TableName == "DISTRIBUTORMASTER" || TableName == "SUPPLIERMASTER" || TableName == "ITEMMASTER")
            {
                dtSequence.Rows.Add(new object[] { "2", TableName });
            }
            else if (TableName.Contains("DETAILS"))
            {
                dtSequence.Rows.Add(new object[] { "3", TableName });
            }
            else
            {
                newSequence++;
                dtSequence.Rows.Add(new object[] { newSequence.ToString(), TableName });
            }
        }
        // Unlike CreateRelations, an id other than "1", "2" or "3" adds no P-table row here.
        if (TemplateId == "1")
        {
            newSequence++;
            dtSequence.Rows.Add(new object[] { newSequence.ToString(), "Pcustomer" });

        }
        else if (TemplateId == "2")
        {
            newSequence++;
            dtSequence.Rows.Add(new object[] { newSequence.ToString(), "Pitem" });
        }
        else if (TemplateId == "3")
        {
            newSequence++;
            dtSequence.Rows.Add(new object[] { newSequence.ToString(), "Pdistributor" });
        }
        return dtSequence;

    }
    /// <summary>
    /// Produces the default column values for a new supplier record across USERMASTER,
    /// SUPPLIERMASTER and SUPPLIERDETAILS. It uses the same six-column layout as the distributor
    /// rows it reads. Each listed row is visited once, in list order. Its NewValue is replaced by
    /// whatever the matching branch below resolves.
    /// </summary>
    private DataTable CreateDefaultSupplierData(DataTable dtDistributorData)
    {
        DataTable distributorData = new DataTable();
        DataTable tableDefaultData = new DataTable();
        string CommandText = string.Empty;
        string colValue = string.Empty;
        string colName = string.Empty;

        try
        {
            tableDefaultData.Columns.Add("TableName");
            tableDefaultData.Columns.Add("ColumnName");
            tableDefaultData.Columns.Add("GroupId");
            tableDefaultData.Columns.Add("ControlName");
            tableDefaultData.Columns.Add("OldValue");
            tableDefaultData.Columns.Add("NewValue");
            // A non-empty last field is a literal default. Transfer and Id keep "0" through the
            // final else. IsActive's "1" is replaced, because ISACTIVE is one of the columns
            // copied from the distributor rows.
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "Name", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "Address", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "Pin", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "Fax", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "", "", "1" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERMASTER", "ContactPerson", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERMASTER", "Transfer", "", "", "", "0" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERMASTER", "Id", "", "", "", "0" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERMASTER", "UserId", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERMASTER", "Alias", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERMASTER", "ExportCode", "", "", "", "" });
            // Rows with a GroupId are resolved per group rather than per column name. All of them
            // share ColumnName SubGroupId and differ only in GroupId.
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "BRANCH", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "AREA", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "CUSTOMERCLASS", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "CUSTOMERCLASS2", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "CUSTOMERGROUP", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "LICENCETYPE", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "OCTROIZONE", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "CUSTOMERSEGMENT", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "SUPPLIERDETAILS", "SubGroupId", "CUSTOMERSUBSEGMENT", "", "", "" });
            for (int j = 0; j < tableDefaultData.Rows.Count; j++)
            {
                colValue = string.Empty;
                colName = tableDefaultData.Rows[j]["ColumnName"].ToString().ToUpper();
                // A non-blank GroupId takes precedence, so these rows never reach the column-name
                // branches.
                if (tableDefaultData.Rows[j]["GroupId"].ToString().ToUpper() != "")
                {
                    if (tableDefaultData.Rows[j]["GroupId"].ToString().ToUpper() == "AREA")
                    {
                        DataRow[] dr;
                        // Takes the first matching distributor row. If Select finds none, dr[0]
                        // throws, and the catch below ends the loop with the remaining rows
                        // unresolved.
                        dr = dtDistributorData.Select("GroupId = 'AREA'");
                        colValue = dr[0]["NewValue"].ToString();
                        // The distributor's area value is passed to fnGetTreeAreaChildren, and the
                        // query takes one areacode whose arealevel is 7. Single quotes are doubled
                        // so the value stays inside the SQL string literal.
                        colValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 areacode from fnGetTreeAreaChildren('" + colValue.Trim().Replace("'", "''") + "') where convert(int,arealevel) = 7");
                    }
                    else if (tableDefaultData.Rows[j]["GroupId"].ToString().ToUpper() == "BRANCH")
                    {
                        DataRow[] dr;
                        dr = dtDistributorData.Select("GroupId = 'BRANCH'");
                        // The branch value is copied from the distributor rows unchanged, with no
                        // lookup.
                        colValue = dr[0]["NewValue"].ToString();
                    }
                    else
                    {
                        // For any other group, the query picks the subgroup flagged isdefault =
                        // '1'. The group id comes from the fixed list above, not from the
                        // distributor rows.
                        CommandText = "select Id from subgroupmaster where groupid='" + tableDefaultData.Rows[j]["GroupId"].ToString() + "' and isdefault ='1'";
                        colValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], CommandText);
                    }
                }
                else if (colName == "NAME")
                {
                    DataRow[] dr;
                    // The supplier name is built from the distributor's Alias value. For example,
                    // Alias "D042" becomes "NEWSUPPLIER_D042".
                    dr = dtDistributorData.Select("ColumnName = 'Alias'");
                    colValue = dr[0]["NewValue"].ToString();
                    colValue = "NEWSUPPLIER_" + colValue;
                }
                else if (colName == "ERPCODE")
                {
                    bool IsBlankERPCode = false;
                    // A blank setting leaves the flag false. A non-blank setting must read True or
                    // False in any case, or Convert.ToBoolean throws a FormatException that the
                    // catch below absorbs.
                    CommandText = "select Name from settings where Id = 'BlankERPCode'";
                    string BlankERPCodeStatus = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], CommandText);
                    if (BlankERPCodeStatus.Trim() != "")
                    {
                        IsBlankERPCode = Convert.ToBoolean(BlankERPCodeStatus.Trim());
                    }

                    // When the setting is true, ERPCode is left blank instead of being copied from
                    // the distributor.
                    if (IsBlankERPCode)
                        colValue = "";
                    else
                    {
                        DataRow[] dr;
                        dr = dtDistributorData.Select("ColumnName = 'ERPCode'");
                        colValue = dr[0]["NewValue"].ToString();
                    }

                }
                else if (colName == "ADDRESS" || colName == "PIN" || colName == "TELEPHONE" || colName == "FAX" || colName == "EMAILID" || colName == "CONTACTPERSON" || colName == "ISACTIVE")
                {
                    DataRow[] dr;
                    // colName is already upper-cased, for example "EMAILID". DataTable.Select
                    // compares strings case-insensitively unless CaseSensitive is set, so it still
                    // matches a row stored as "EmailId".
                    dr = dtDistributorData.Select("ColumnName = '" + colName + "'");
                    colValue = dr[0]["NewValue"].ToString();
                }

                else
                {
                    // Columns with no branch of their own, such as UserId, Alias and ExportCode,
                    // keep the literal from the list.
                    colValue = tableDefaultData.Rows[j]["NewValue"].ToString();
                }
                // The result is written back into the same row, so the returned table holds
                // resolved values in place of the list defaults.
                tableDefaultData.Rows[j]["NewValue"] = colValue;
            }




        }
        catch (Exception ex)
        {
            // The exception is not rethrown. The caller gets the table with rows before the
            // failure resolved and later rows still holding their list literals.
            exp.WriteToLog("DistributorDetails.aspx.cs :CreateDefaultData() ", ex.ToString());
        }
        return tableDefaultData;
    }
    /// <summary>
    /// Runs the same resolution loop as CreateDefaultSupplierData, but for a new party across
    /// USERMASTER, CUSTOMERMASTER and CUSTOMERDETAILS. Names get the "NEWPARTY_" prefix. The list
    /// also has extra customer columns, most of which fall through to the final else.
    /// </summary>
    private DataTable CreateDefaultPartyData(DataTable dtDistributorData)
    {
        DataTable distributorData = new DataTable();
        DataTable tableDefaultData = new DataTable();
        string CommandText = string.Empty;
        string colValue = string.Empty;
        string colName = string.Empty;

        try
        {
            tableDefaultData.Columns.Add("TableName");
            tableDefaultData.Columns.Add("ColumnName");
            tableDefaultData.Columns.Add("GroupId");
            tableDefaultData.Columns.Add("ControlName");
            tableDefaultData.Columns.Add("OldValue");
            tableDefaultData.Columns.Add("NewValue");
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "Name", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "Address", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "Pin", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "Fax", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERMASTER", "ContactPerson", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERMASTER", "LicenceNo", "", "", "", "" });
            // VisitFrequency, Transfer and OnConsignmentSale keep "0", while LicenceNo and MDMID
            // stay empty through the final else.
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERMASTER", "VisitFrequency", "", "", "", "0" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERMASTER", "Transfer", "", "", "", "0" });
            tableDefaultData.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "", "", "1" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERMASTER", "OnConsignmentSale", "", "", "", "0" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERMASTER", "MDMID", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "BRANCH", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "AREA", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS2", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERGROUP", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "LICENCETYPE", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "OCTROIZONE", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSEGMENT", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSUBSEGMENT", "", "", "" });
            // Neither DefaultDistributorId nor groupfirmid has a branch below, so both leave with
            // an empty NewValue.
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERMASTER", "DefaultDistributorId", "", "", "", "" });
            tableDefaultData.Rows.Add(new object[] { "CUSTOMERMASTER", "groupfirmid", "", "", "", "" });
            for (int j = 0; j < tableDefaultData.Rows.Count; j++)
            {
                colValue = string.Empty;
                colName = tableDefaultData.Rows[j]["ColumnName"].ToString().ToUpper();
                if (tableDefaultData.Rows[j]["GroupId"].ToString().ToUpper() != "")
                {
                    if (tableDefaultData.Rows[j]["GroupId"].ToString().ToUpper() == "AREA")
                    {
                        DataRow[] dr;
                        // This needs a distributor row with GroupId AREA. Without one, the index
                        // throws and the loop stops at this row.
                        dr = dtDistributorData.Select("GroupId = 'AREA'");
                        colValue = dr[0]["NewValue"].ToString();
                        // The AREA lookup is the same as in the supplier builder: the first
                        // level-7 areacode under the distributor's area, with quotes doubled.
                        colValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select top 1 areacode from fnGetTreeAreaChildren('" + colValue.Trim().Replace("'", "''") + "') where convert(int,arealevel) = 7");
                    }
                    else if (tableDefaultData.Rows[j]["GroupId"].ToString().ToUpper() == "BRANCH")
                    {
                        DataRow[] dr;
                        dr = dtDistributorData.Select("GroupId = 'BRANCH'");
                        colValue = dr[0]["NewValue"].ToString();
                    }
                    else
                    {
                        // Uses the subgroup marked default for this group id, taken from the fixed
                        // list above.
                        CommandText = "select Id from subgroupmaster where groupid='" + tableDefaultData.Rows[j]["GroupId"].ToString() + "' and isdefault ='1'";
                        colValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], CommandText);
                    }
                }
                else if (colName == "NAME")
                {
                    DataRow[] dr;
                    dr = dtDistributorData.Select("ColumnName = 'Alias'");
                    colValue = dr[0]["NewValue"].ToString();
                    // For example, Alias "D042" becomes "NEWPARTY_D042".
                    colValue = "NEWPARTY_" + colValue;
                }
                else if (colName == "ERPCODE")
                {
                    bool IsBlankERPCode = false;
                    CommandText = "select Name from settings where Id = 'BlankERPCode'";
                    string BlankERPCodeStatus = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], CommandText);
                    if (BlankERPCodeStatus.Trim() != "")
                    {
                        // The setting must be blank, True or False. Any other text throws, and the
                        // catch below absorbs it.
                        IsBlankERPCode = Convert.ToBoolean(BlankERPCodeStatus.Trim());
                    }

                    if (IsBlankERPCode)
                        colValue = "";
                    else
                    {
                        DataRow[] dr;
                        dr = dtDistributorData.Select("ColumnName = 'ERPCode'");
                        colValue = dr[0]["NewValue"].ToString();
                    }

                }
                else if (colName == "ADDRESS" || colName == "PIN" || colName == "TELEPHONE" || colName == "FAX" || colName == "EMAILID" || colName == "CONTACTPERSON" || colName == "ISACTIVE")
                {
                    DataRow[] dr;
                    // Matches case-insensitively under DataTable's default CaseSensitive setting,
                    // and takes the first match.
                    dr = dtDistributorData.Select("ColumnName = '" + colName + "'");
                    colValue = dr[0]["NewValue"].ToString();
                }

                else
                {
                    colValue = tableDefaultData.Rows[j]["NewValue"].ToString();
                }
                // Each resolved value replaces the literal in its own row before the next row is
                // processed.
                tableDefaultData.Rows[j]["NewValue"] = colValue;
            }




        }
        catch (Exception ex)
        {
            // This logs under the same label as the supplier builder and returns the partly
            // resolved table instead of rethrowing.
            exp.WriteToLog("DistributorDetails.aspx.cs :CreateDefaultData() ", ex.ToString());
        }
        return tableDefaultData;
    }
    #endregion
}
