/*
 * Builds in-memory tables for the distributor page that describe how related records are linked,
 * in what order their tables come, and what values a new supplier or party record gets.
 * CreateRelations returns parent/child column links for a template number. DefineSequence gives
 * each table in a DataSet an order number and adds the template's P table last. The two
 * CreateDefault methods seed rows shaped as TableName, ColumnName, GroupId, ControlName, OldValue,
 * NewValue and fill NewValue from the distributor's rows and from database lookups through dmGen.
 * The methods share no fields; the lookups all read the "ConnectionString" app setting.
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
using System.Data.SqlClient;


public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// Returns one row per link, naming the base table and column and the table and column that
    /// refer to it; the template number picks the set of links.
    /// </summary>
    private DataTable CreateRelations(string TemplateId)
    {
        DataTable dtRelation = new DataTable();
        dtRelation.Columns.Add("TemplateId");
        dtRelation.Columns.Add("BaseTable");
        dtRelation.Columns.Add("BaseTableColumn");
        dtRelation.Columns.Add("RefrenceTable");
        dtRelation.Columns.Add("ReferenceColumn");
        // The template is compared as a string, so "1" matches but " 1" or "01" falls through to
        // the last branch.
        if (TemplateId == "1")
        {
            dtRelation.Rows.Add("1", "UserMaster", "Id", "CustomerMaster", "UserId");
            dtRelation.Rows.Add("1", "CustomerMaster", "Id", "CustomerDetails", "CustomerId");
            dtRelation.Rows.Add("1", "CustomerMaster", "Id", "Pcustomer", "CustomerId");
            // Pcustomer gets two parents, CustomerMaster and UserMaster, so it has two link rows.
            dtRelation.Rows.Add("1", "UserMaster", "Id", "Pcustomer", "UserId");
        }
        else if (TemplateId == "2")
        {
            dtRelation.Rows.Add("2", "ItemMaster", "Id", "ItemDetails", "ItemId");
            dtRelation.Rows.Add("2", "ItemMaster", "Id", "ItemBPC", "ItemId");
            dtRelation.Rows.Add("2", "ItemMaster", "Id", "Pitem", "ItemId");
        }
        else
        {
            // Reached for any template other than "1" or "2", including null, and every row is
            // tagged "3" whatever value was passed.
            dtRelation.Rows.Add("3", "UserMaster", "Id", "DistributorMaster", "UserId");
            dtRelation.Rows.Add("3", "DistributorMaster", "Id", "DistributorDetails", "DistributorId");
            dtRelation.Rows.Add("3", "DistributorMaster", "Id", "Pdistributor", "DistributorId");
            dtRelation.Rows.Add("3", "UserMaster", "Id", "Pdistributor", "UserId");
        }
        return dtRelation;
    }
    /// <summary>
    /// Returns (SeqNo, TableName) rows that rank the DataSet's tables, with fixed numbers for known
    /// kinds and rising numbers for the rest.
    /// </summary>
    private DataTable DefineSequence(DataSet dsData, string TemplateId)
    {
        DataTable dtSequnce = new DataTable();
        dtSequnce.Columns.Add("SeqNo");
        dtSequnce.Columns.Add("TableName");
        string TableName = string.Empty;
        // Starts at 3 so the first unrecognised table gets 4. For tables UserMaster,
        // CustomerMaster, CustomerDetails and Notes with template "1", the rows are 1, 2, 3, 4 and
        // then Pcustomer at 5.
        int Seq = 3;
        for (int i = 0; i < dsData.Tables.Count; i++)
        {
            // Upper-casing makes the checks below ignore case, and the upper-cased name is what
            // goes into the result.
            TableName = dsData.Tables[i].TableName.ToUpper();
            if (TableName == "USERMASTER")
            {
                dtSequnce.Rows.Add("1", TableName);
            }
            else if (TableName == "CUSTOMERMASTER" || TableName == "DISTRIBUTORMASTER" || TableName == "SUPPLIERMASTER" || TableName == "ITEMMASTER")
            {
                // Fixed numbers can repeat: two master tables both get "2" and every DETAILS table
                // gets "3".
                dtSequnce.Rows.Add("2", TableName);
            }
            else if (TableName.Contains("DETAILS"))
            {
                // Checked only after the master names, so any other name containing DETAILS lands
                // here.
                dtSequnce.Rows.Add("3", TableName);
            }
            else
            {
                Seq++;
                dtSequnce.Rows.Add(Seq.ToString(), TableName);
            }
        }

        // The P table is added after the loop, so it always gets the highest number, and its name
        // keeps mixed case unlike the others. Templates other than "1", "2" and "3" get no P row.
        if (TemplateId == "1")
        {
            Seq++;
            dtSequnce.Rows.Add(Seq.ToString(), "Pcustomer");
        }
        else if (TemplateId == "2")
        {
            Seq++;
            dtSequnce.Rows.Add(Seq.ToString(), "Pitem");
        }
        else if (TemplateId == "3")
        {
            Seq++;
            dtSequnce.Rows.Add(Seq.ToString(), "Pdistributor");
        }
        return dtSequnce;
    }
    /// <summary>
    /// Builds seed rows for a new supplier and fills each NewValue from dtDistributorData. That
    /// table must have ColumnName, GroupId and NewValue columns, and it must have a row for each
    /// field copied below.
    /// </summary>
    private DataTable CreateDefaultSupplierData(DataTable dtDistributorData)
    {
        DataTable dtAllData = new DataTable();
        DataTable dt = new DataTable();
        string SqlText = string.Empty;
        string NewValue = string.Empty;
        string ColumnName = string.Empty;
        try
        {
            dt.Columns.Add("TableName");
            dt.Columns.Add("ColumnName");
            dt.Columns.Add("GroupId");
            dt.Columns.Add("ControlName");
            dt.Columns.Add("OldValue");
            dt.Columns.Add("NewValue");
            dt.Rows.Add("USERMASTER", "Name", "", "", "", "");
            dt.Rows.Add("USERMASTER", "Address", "", "", "", "");
            dt.Rows.Add("USERMASTER", "Pin", "", "", "", "");
            dt.Rows.Add("USERMASTER", "TelePhone", "", "", "", "");
            dt.Rows.Add("USERMASTER", "Fax", "", "", "", "");
            dt.Rows.Add("USERMASTER", "EmailId", "", "", "", "");
            dt.Rows.Add("USERMASTER", "ERPCode", "", "", "", "");
            dt.Rows.Add("USERMASTER", "IsActive", "", "", "", "1");
            dt.Rows.Add("SUPPLIERMASTER", "ContactPerson", "", "", "", "");
            dt.Rows.Add("SUPPLIERMASTER", "Transfer", "", "", "", "0");
            dt.Rows.Add("SUPPLIERMASTER", "Id", "", "", "", "0");
            dt.Rows.Add("SUPPLIERMASTER", "UserId", "", "", "", "");
            dt.Rows.Add("SUPPLIERMASTER", "Alias", "", "", "", "");
            dt.Rows.Add("SUPPLIERMASTER", "ExportCode", "", "", "", "");

            dt.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "BRANCH", "", "", "");
            dt.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "AREA", "", "", "");
            dt.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "CUSTOMERCLASS", "", "", "");
            dt.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "CUSTOMERCLASS2", "", "", "");
            dt.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "CUSTOMERGROUP", "", "", "");
            dt.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "LICENCETYPE", "", "", "");
            dt.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "OCTROIZONE", "", "", "");
            dt.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "CUSTOMERSEGMENT", "", "", "");
            dt.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "CUSTOMERSUBSEGMENT", "", "", "");

            // For each row, the branch is chosen by GroupId first and then by the upper-cased
            // column name, and the result overwrites NewValue.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                NewValue = string.Empty;
                ColumnName = dt.Rows[i]["ColumnName"].ToString().ToUpper();
                // FILLING BY SubGroupID
                if (dt.Rows[i]["GroupId"].ToString().ToUpper() != "")
                {
                    // AREA takes the distributor's area value and replaces it with the first
                    // areacode that fnGetTreeAreaChildren returns at arealevel 7.
                    if (dt.Rows[i]["GroupId"].ToString().ToUpper() == "AREA")
                    {
                        DataRow[] rows = dtDistributorData.Select("GroupId = 'AREA'");
                        NewValue = rows[0]["NewValue"].ToString();
                        // Single quotes in the area value are doubled so that it stays one SQL
                        // string literal.
                        NewValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                        "select top 1 areacode from fnGetTreeAreaChildren('" + NewValue.Trim().Replace("'", "''") + "') where convert(int,arealevel) = 7");
                    }
                    else if (dt.Rows[i]["GroupId"].ToString().ToUpper() == "BRANCH")
                    {
                        // BRANCH is copied from the distributor without a lookup.
                        DataRow[] rows = dtDistributorData.Select("GroupId = 'BRANCH'");
                        NewValue = rows[0]["NewValue"].ToString();
                    }
                    else
                    {
                        // Any other group gets the Id of its subgroup flagged isdefault = '1'. The
                        // query uses "top" only in the AREA case, so here the value comes from
                        // whatever ReturnScaler gives for this query.
                        SqlText = "select Id from subgroupmaster where groupid='" + dt.Rows[i]["GroupId"].ToString() + "' and isdefault ='1'";
                        NewValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], SqlText);
                    }
                }
                else if (ColumnName == "NAME")
                {
                    // The name is built from the distributor's Alias row, so an alias "D01" gives
                    // "NEWSUPPLIER_D01".
                    DataRow[] rows = dtDistributorData.Select("ColumnName = 'Alias'");
                    NewValue = rows[0]["NewValue"].ToString();
                    NewValue = "NEWSUPPLIER_" + NewValue;
                }
                else if (ColumnName == "ERPCODE")
                {
                    bool blnBlankErpCode = false;
                    // The BlankERPCode setting decides whether the ERP code is copied. An empty
                    // setting counts as false, so the distributor's code is copied.
                    SqlText = "select Name from settings where Id = 'BlankERPCode'";
                    string BlankErpCode = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], SqlText);
                    if (BlankErpCode.Trim() != "")
                    {
                        // Convert.ToBoolean accepts only "true" or "false", ignoring case. Any
                        // other text throws, and the catch below ends the loop.
                        blnBlankErpCode = Convert.ToBoolean(BlankErpCode.Trim());
                    }
                    if (blnBlankErpCode == false)
                    {
                        DataRow[] rows = dtDistributorData.Select("ColumnName = 'ERPCode'");
                        NewValue = rows[0]["NewValue"].ToString();
                    }
                    else
                    {
                        NewValue = "";
                    }
                }
                else if (ColumnName == "ADDRESS" || ColumnName == "PIN" || ColumnName == "TELEPHONE" || ColumnName == "FAX" || ColumnName == "EMAILID" ||
                    ColumnName == "CONTACTPERSON" || ColumnName == "ISACTIVE")
                {
                    // DataTable.Select compares strings without case by default, so the
                    // upper-cased "ADDRESS" matches a row stored as "Address". IsActive is in this
                    // list, so its seed "1" is replaced by the distributor's value.
                    DataRow[] rows = dtDistributorData.Select("ColumnName = '" + ColumnName + "'");
                    NewValue = rows[0]["NewValue"].ToString();
                }
                else
                {
                    // The remaining columns keep their seeds, for example Transfer "0", Id "0" and
                    // an empty UserId and Alias.
                    NewValue = dt.Rows[i]["NewValue"].ToString();
                }
                dt.Rows[i]["NewValue"] = NewValue;
            }
        }
        catch (Exception ex)
        {
            // If a Select finds no row, rows[0] throws. The exception is logged and the partly
            // filled table is still returned, so rows after the failing one keep their seed
            // values.
            exp.WriteToLog("DistributorDetails.aspx.cs :CreateDefaultData() ", ex.ToString());
        }
        return dt;
    }
    /// <summary>
    /// Does the same as the supplier builder for a new party, but with CUSTOMERMASTER,
    /// CUSTOMERDETAILS and CUSTOMERDIVISIONSALESMAN rows and the prefix "NEWPARTY_".
    /// </summary>
    private DataTable CreateDefaultPartyData(DataTable dtDistributorData)
    {
        DataTable dtAllData = new DataTable();
        DataTable dt = new DataTable();
        string SqlText = string.Empty;
        string NewValue = string.Empty;
        string ColumnName = string.Empty;
        try
        {
            dt.Columns.Add("TableName");
            dt.Columns.Add("ColumnName");
            dt.Columns.Add("GroupId");
            dt.Columns.Add("ControlName");
            dt.Columns.Add("OldValue");
            dt.Columns.Add("NewValue");
            dt.Rows.Add("USERMASTER", "Name", "", "", "", "");
            dt.Rows.Add("USERMASTER", "Address", "", "", "", "");
            dt.Rows.Add("USERMASTER", "Pin", "", "", "", "");
            dt.Rows.Add("USERMASTER", "TelePhone", "", "", "", "");
            dt.Rows.Add("USERMASTER", "Fax", "", "", "", "");
            dt.Rows.Add("USERMASTER", "EmailId", "", "", "", "");
            dt.Rows.Add("CUSTOMERMASTER", "ContactPerson", "", "", "", "");
            dt.Rows.Add("CUSTOMERMASTER", "LicenceNo", "", "", "", "");
            // VisitFrequency, Transfer and OnConsignmentSale have no branch below, so they keep
            // "0". IsActive's "1" is replaced from the distributor data.
            dt.Rows.Add("CUSTOMERMASTER", "VisitFrequency", "", "", "", "0");
            dt.Rows.Add("USERMASTER", "ERPCode", "", "", "", "");
            dt.Rows.Add("CUSTOMERMASTER", "Transfer", "", "", "", "0");
            dt.Rows.Add("USERMASTER", "IsActive", "", "", "", "1");
            dt.Rows.Add("CUSTOMERMASTER", "OnConsignmentSale", "", "", "", "0");
            dt.Rows.Add("CUSTOMERMASTER", "MDMID", "", "", "", "");

            dt.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "BRANCH", "", "", "");
            dt.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "AREA", "", "", "");
            dt.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS", "", "", "");
            dt.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS2", "", "", "");
            dt.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "CUSTOMERGROUP", "", "", "");
            dt.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "LICENCETYPE", "", "", "");
            dt.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "OCTROIZONE", "", "", "");
            dt.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSEGMENT", "", "", "");
            dt.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSUBSEGMENT", "", "", "");
            // These default-distributor, group-firm and division-salesman rows reach the final
            // else branch, so they keep their empty seeds.
            dt.Rows.Add("CUSTOMERMASTER", "DefaultDistributorId", "", "", "", "");
            dt.Rows.Add("CUSTOMERMASTER", "groupfirmid", "", "", "", "");
            dt.Rows.Add("CUSTOMERDIVISIONSALESMAN", "DivisionId", "", "", "", "");
            dt.Rows.Add("CUSTOMERDIVISIONSALESMAN", "UserId", "", "", "", "");
            dt.Rows.Add("CUSTOMERDIVISIONSALESMAN", "ParentIdList", "", "", "", "");
            dt.Rows.Add("CUSTOMERDIVISIONSALESMAN", "Salesman", "", "", "", "");
            dt.Rows.Add("CUSTOMERDIVISIONSALESMAN", "FromDate", "", "", "", "");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                NewValue = string.Empty;
                ColumnName = dt.Rows[i]["ColumnName"].ToString().ToUpper();
                // FILLING BY SubGroupID
                if (dt.Rows[i]["GroupId"].ToString().ToUpper() != "")
                {
                    // Uses the same AREA, BRANCH and default-subgroup rules as the supplier
                    // builder, applied to the CUSTOMERDETAILS rows.
                    if (dt.Rows[i]["GroupId"].ToString().ToUpper() == "AREA")
                    {
                        DataRow[] rows = dtDistributorData.Select("GroupId = 'AREA'");
                        NewValue = rows[0]["NewValue"].ToString();
                        NewValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                        "select top 1 areacode from fnGetTreeAreaChildren('" + NewValue.Trim().Replace("'", "''") + "') where convert(int,arealevel) = 7");
                    }
                    else if (dt.Rows[i]["GroupId"].ToString().ToUpper() == "BRANCH")
                    {
                        DataRow[] rows = dtDistributorData.Select("GroupId = 'BRANCH'");
                        NewValue = rows[0]["NewValue"].ToString();
                    }
                    else
                    {
                        SqlText = "select Id from subgroupmaster where groupid='" + dt.Rows[i]["GroupId"].ToString() + "' and isdefault ='1'";
                        NewValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], SqlText);
                    }
                }
                else if (ColumnName == "NAME")
                {
                    DataRow[] rows = dtDistributorData.Select("ColumnName = 'Alias'");
                    NewValue = rows[0]["NewValue"].ToString();
                    // An alias "D01" gives the name "NEWPARTY_D01". If dtDistributorData has no
                    // Alias row, rows[0] throws and filling stops here.
                    NewValue = "NEWPARTY_" + NewValue;
                }
                else if (ColumnName == "ERPCODE")
                {
                    bool blnBlankErpCode = false;
                    SqlText = "select Name from settings where Id = 'BlankERPCode'";
                    string BlankErpCode = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], SqlText);
                    if (BlankErpCode.Trim() != "")
                    {
                        blnBlankErpCode = Convert.ToBoolean(BlankErpCode.Trim());
                    }
                    // When BlankERPCode is true the party gets an empty ERP code. Otherwise the
                    // code comes from the distributor's ERPCode row.
                    if (blnBlankErpCode == false)
                    {
                        DataRow[] rows = dtDistributorData.Select("ColumnName = 'ERPCode'");
                        NewValue = rows[0]["NewValue"].ToString();
                    }
                    else
                    {
                        NewValue = "";
                    }
                }
                else if (ColumnName == "ADDRESS" || ColumnName == "PIN" || ColumnName == "TELEPHONE" || ColumnName == "FAX" || ColumnName == "EMAILID" ||
                    ColumnName == "CONTACTPERSON" || ColumnName == "ISACTIVE")
                {
                    // The upper-cased column name matches the distributor's rows because Select
                    // ignores case by default.
                    DataRow[] rows = dtDistributorData.Select("ColumnName = '" + ColumnName + "'");
                    NewValue = rows[0]["NewValue"].ToString();
                }
                else
                {
                    // LicenceNo, MDMID and the salesman columns keep their seeds here.
                    NewValue = dt.Rows[i]["NewValue"].ToString();
                }
                dt.Rows[i]["NewValue"] = NewValue;
            }
        }
        catch (Exception ex)
        {
            // The catch works as in the supplier builder: the error is logged and dt is returned
            // with every row from the failing one onward still unfilled.
            exp.WriteToLog("DistributorDetails.aspx.cs :CreateDefaultData() ", ex.ToString());
        }
        return dt;
    }
}
