/*
 * Builds the in-memory tables that describe how template data is written: a parent/child key map
 * per template, an insert order for the tables of a DataSet, and default supplier or party rows
 * whose values are drawn from a passed-in data table. CreateRelations and DefineSequence both
 * switch on the same TemplateId strings "1", "2" and "3", but they treat other values differently.
 * Both default-data builders follow one pattern: they declare rows with a starting NewValue, then
 * walk those rows once and replace each NewValue from the input table, the settings table or a
 * database lookup. Along the way they overwrite the class fields strQuery and strCon.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using AjaxControlToolkit;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

namespace pridaTia
{
    public partial class DistributorDetails : System.Web.UI.Page, IRequiresSessionState
    {
        /// <summary>
        /// Returns one row per key link, naming a base table and column and the referencing table
        /// and column. The rows are fixed per template. Every row's TemplateId column repeats the
        /// branch it came from.
        /// </summary>
        private DataTable CreateRelations(string TemplateId)
        {
            DataTable dtRelations = new DataTable();

            // All five columns are added untyped, so they are string columns and each value is
            // stored as text.
            dtRelations.Columns.Add("TemplateId");
            dtRelations.Columns.Add("BaseTable");
            dtRelations.Columns.Add("BaseTableColumn");
            dtRelations.Columns.Add("RefrenceTable");
            dtRelations.Columns.Add("ReferenceColumn");

            // The comparison is exact and ordinal, so " 1" or a null TemplateId does not match
            // here.
            if (TemplateId == "1") //Customer 
            {
                dtRelations.Rows.Add("1", "UserMaster", "Id", "CustomerMaster", "UserId");
                dtRelations.Rows.Add("1", "CustomerMaster", "Id", "CustomerDetails", "CustomerId");
                dtRelations.Rows.Add("1", "CustomerMaster", "Id", "Pcustomer", "CustomerId");
                dtRelations.Rows.Add("1", "UserMaster", "Id", "Pcustomer", "UserId");
            }
            else if (TemplateId == "2")  //Product
            {
                dtRelations.Rows.Add("2", "ItemMaster", "Id", "ItemDetails", "ItemId");
                dtRelations.Rows.Add("2", "ItemMaster", "Id", "ItemBPC", "ItemId");
                dtRelations.Rows.Add("2", "ItemMaster", "Id", "Pitem", "ItemId");
            }
            else
            {
                // Any TemplateId other than "1" or "2" lands here, including null or "4", and gets
                // the template "3" links. UserMaster feeds both Pdistributor and UserAreaMapping.
                dtRelations.Rows.Add("3", "UserMaster", "Id", "DistributorMaster", "UserId");
                dtRelations.Rows.Add("3", "DistributorMaster", "Id", "DistributorDetails", "DistributorId");
                dtRelations.Rows.Add("3", "DistributorMaster", "Id", "Pdistributor", "DistributorId");
                dtRelations.Rows.Add("3", "UserMaster", "Id", "Pdistributor", "UserId");
                dtRelations.Rows.Add("3", "UserMaster", "Id", "UserAreaMapping", "UserId");
            }
            return dtRelations;
        }

        /// <summary>
        /// Gives each table in dsData an order number as text. UserMaster gets "1", the four master
        /// tables get "2", any name containing DETAILS gets "3", and every other table gets the
        /// next number after 3. The template's P-table is then appended with the number after that.
        /// Example: UserMaster, DistributorMaster, DistributorDetails and UserAreaMapping with
        /// TemplateId "3" give 1, 2, 3, 4 and then 5 for Pdistributor.
        /// </summary>
        private DataTable DefineSequence(DataSet dsData, string TemplateId)
        {
            DataTable dtSequence = new DataTable();
            dtSequence.Columns.Add("SeqNo");
            dtSequence.Columns.Add("TableName");

            // SeqNo starts at 3 so the first table outside the three fixed groups gets 4. Several
            // tables can share "2" or "3", but the tables numbered from 4 upward each get their
            // own number.
            string CurrentTableName = string.Empty;

            //1,2 or 3
            int SeqNo = 3;

            for (int i = 0; i <= dsData.Tables.Count - 1; i++)
            {

                // Names are uppercased before matching, so the stored TableName is uppercase too,
                // while the appended P-table name keeps its mixed case.
                CurrentTableName = dsData.Tables[i].TableName.ToUpper();
                if (CurrentTableName == "USERMASTER")
                {
                    dtSequence.Rows.Add("1", CurrentTableName);
                }
                else if (CurrentTableName == "CUSTOMERMASTER" || CurrentTableName == "DISTRIBUTORMASTER" || CurrentTableName == "SUPPLIERMASTER" || CurrentTableName == "ITEMMASTER")
                {
                    dtSequence.Rows.Add("2", CurrentTableName);
                }
                else if (CurrentTableName.Contains("DETAILS"))
                {
                    // The substring check runs only after the master names fail, so a name such as
                    // CUSTOMERDETAILS gets "3" unless an earlier branch claimed it.
                    dtSequence.Rows.Add("3", CurrentTableName);
                }
                else
                {
                    // Increment before adding, so numbering continues from 4 in the order the
                    // tables appear in dsData.
                    SeqNo++;
                    dtSequence.Rows.Add(SeqNo.ToString(), CurrentTableName);
                }
            }

            // Unlike CreateRelations, only the exact values "1", "2" and "3" add a P-table row
            // here; any other TemplateId adds none.
            if (TemplateId == "1")
            {
                SeqNo++;
                dtSequence.Rows.Add(SeqNo.ToString(), "Pcustomer");
            }
            else if (TemplateId == "2")
            {
                SeqNo++;
                dtSequence.Rows.Add(SeqNo.ToString(), "Pitem");
            }
            else if (TemplateId == "3")
            {
                SeqNo++;
                dtSequence.Rows.Add(SeqNo.ToString(), "Pdistributor");
            }

            return dtSequence;
        }

        /// <summary>
        /// Returns TableName/ColumnName/GroupId/ControlName/OldValue/NewValue rows for a supplier
        /// record, with NewValue filled from dtDistributorData or the database. ControlName and
        /// OldValue stay empty in every row. If any step throws, the exception is logged and the
        /// table is returned with only the rows before the failing one resolved.
        /// </summary>
        private DataTable CreateDefaultSupplierData(DataTable dtDistributorData)
        {
            DataTable dtFinalData = new DataTable();
            // strQuery is class state, not a local, and it is overwritten here and again in the
            // loop.
            strQuery = string.Empty;
            string Id = string.Empty;
            string ColumnName = string.Empty;


            try
            {
                dtFinalData.Columns.Add("TableName");
                dtFinalData.Columns.Add("ColumnName");
                dtFinalData.Columns.Add("GroupId");
                dtFinalData.Columns.Add("ControlName");
                dtFinalData.Columns.Add("OldValue");
                dtFinalData.Columns.Add("NewValue");

                //USERMASTER
                dtFinalData.Rows.Add("USERMASTER", "Name", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "Address", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "Pin", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "TelePhone", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "Fax", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "EmailId", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "ERPCode", "", "", "", "");
                // Rows given a NewValue here keep it only when the loop's else branch runs.
                // IsActive is listed in the mapping branch, so its "1" is replaced by the input
                // table's value.
                dtFinalData.Rows.Add("USERMASTER", "IsActive", "", "", "", "1");

                //SUPPLIERMASTER
                dtFinalData.Rows.Add("SUPPLIERMASTER", "ContactPerson", "", "", "", "");
                // Transfer and Id fall to the loop's else branch, so their literal defaults "0"
                // are written back unchanged.
                dtFinalData.Rows.Add("SUPPLIERMASTER", "Transfer", "", "", "", "0");


                dtFinalData.Rows.Add("SUPPLIERMASTER", "Id", "", "", "", "0");
                // UserId and the rows after it match no named branch, so they stay empty strings.
                dtFinalData.Rows.Add("SUPPLIERMASTER", "UserId", "", "", "", "");

                dtFinalData.Rows.Add("SUPPLIERMASTER", "Alias", "", "", "", "");
                dtFinalData.Rows.Add("SUPPLIERMASTER", "ExportCode", "", "", "", "");

                //Needed Field
                dtFinalData.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "BRANCH", "", "", "");
                // A non-empty GroupId marks a sub-group row. The loop fills these by group rather
                // than by column name, so all nine can share the column name SubGroupId.
                dtFinalData.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "AREA", "", "", "");
                dtFinalData.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "CUSTOMERCLASS", "", "", "");
                dtFinalData.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "CUSTOMERCLASS2", "", "", "");
                dtFinalData.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "CUSTOMERGROUP", "", "", "");
                dtFinalData.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "LICENCETYPE", "", "", "");
                dtFinalData.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "OCTROIZONE", "", "", "");
                dtFinalData.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "CUSTOMERSEGMENT", "", "", "");
                dtFinalData.Rows.Add("SUPPLIERDETAILS", "SubGroupId", "CUSTOMERSUBSEGMENT", "", "", "");

                // Each pass computes Id for one row and writes it back as NewValue, so rows are
                // resolved strictly in the order they were added.
                for (int i = 0; i <= dtFinalData.Rows.Count - 1; i++)
                {
                    Id = string.Empty;
                    // The name is uppercased so the branch tests below can compare against
                    // uppercase literals whatever the row's casing.
                    ColumnName = dtFinalData.Rows[i]["ColumnName"].ToString().ToUpper();

                    //Handling the sub group information
                    if (dtFinalData.Rows[i]["GroupId"].ToString().ToUpper() != "")
                    {
                        if (dtFinalData.Rows[i]["GroupId"].ToString().ToUpper() == "AREA")
                        {
                            // Takes the first input row whose GroupId is AREA. If none exists,
                            // indexing [0] throws and the outer catch stops the loop.
                            DataRow[] dtrGroup = dtDistributorData.Select("GroupId = 'AREA'");
                            Id = dtrGroup[0]["NewValue"].ToString();
                            // The input value is trimmed and its single quotes doubled before it
                            // is placed inside the quoted argument of fnGetTreeAreaChildren. Only
                            // the first areacode at arealevel 7 is kept as the AREA value.
                            Id = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select top 1 areacode from fnGetTreeAreaChildren('" + Id.Trim().Replace("'", "''") + "') where convert(int,arealevel) = 7");
                        }
                        else if (dtFinalData.Rows[i]["GroupId"].ToString().ToUpper() == "BRANCH")
                        {
                            // BRANCH is copied straight from the input table with no database
                            // lookup.
                            DataRow[] dtrGroup = dtDistributorData.Select("GroupId = 'BRANCH'");
                            Id = dtrGroup[0]["NewValue"].ToString();
                        }
                        else
                        {
                            // Every remaining group opens its own ODBC connection, so the seven
                            // such rows cost seven connect, query and close rounds.
                            strCon = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
                            OdbcConnection cnCommon = new OdbcConnection();
                            OdbcCommand cmdCommon = new OdbcCommand();

                            cnCommon = new OdbcConnection(strCon);
                            cnCommon.Open();

                            // The two ? placeholders are bound by position in the order the
                            // parameters are added below, not by their names.
                            strQuery = "select Id from subgroupmaster where groupid= ? and isdefault = ?";
                            cmdCommon = new OdbcCommand(strQuery, cnCommon);
                            cmdCommon.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = dtFinalData.Rows[i]["GroupId"].ToString();
                            cmdCommon.Parameters.Add(new OdbcParameter("isdefault", OdbcType.VarChar)).Value = "1";
                            // A timeout of 0 lets the query wait without limit.
                            cmdCommon.CommandTimeout = 0;

                            object resultA = cmdCommon.ExecuteScalar();
                            // If no default sub-group exists, ExecuteScalar gives null or DBNull
                            // and Id stays empty, so NewValue becomes an empty string.
                            if (resultA != null && resultA != DBNull.Value)
                            {
                                Id = resultA.ToString();
                            }

                            // The close happens only when ExecuteScalar returns. An exception from
                            // Open or ExecuteScalar jumps to the outer catch before this line.
                            if (cnCommon.State == ConnectionState.Open)
                            {
                                cnCommon.Close();
                            }
                        }
                    }
                    else if (ColumnName == "NAME")
                    {
                        // The name is built from the input's Alias value with a fixed prefix.
                        // Example: an Alias of ABC gives NEWSUPPLIER_ABC.
                        DataRow[] dtrName = dtDistributorData.Select("ColumnName = 'Alias'");
                        Id = dtrName[0]["NewValue"].ToString();
                        Id = "NEWSUPPLIER_" + Id;
                    }
                    else if (ColumnName == "ERPCODE")
                    {
                        bool BlankERPCode = false;
                        // A settings row decides whether the ERP code is left blank or copied from
                        // the input.
                        strQuery = "select Name from settings where Id = 'BlankERPCode'";

                        string BlankERPCodeSetting = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                        // An empty setting leaves BlankERPCode false. Text that is neither true
                        // nor false, in any casing, makes Convert.ToBoolean throw into the outer
                        // catch.
                        if (BlankERPCodeSetting.Trim() != "")
                        {
                            BlankERPCode = Convert.ToBoolean(BlankERPCodeSetting.Trim());
                        }

                        if (BlankERPCode)
                        {
                            Id = "";
                        }
                        else
                        {
                            DataRow[] dtrERPCode = dtDistributorData.Select("ColumnName = 'ERPCode'");
                            Id = dtrERPCode[0]["NewValue"].ToString();
                        }
                    }
                    else if (ColumnName == "ADDRESS" || ColumnName == "PIN" || ColumnName == "TELEPHONE" || ColumnName == "FAX" || ColumnName == "EMAILID" || ColumnName == "CONTACTPERSON" || ColumnName == "ISACTIVE")
                    {
                        // ColumnName is the uppercased form, such as ADDRESS. It matches the
                        // input's mixed-case names only when that table compares text
                        // case-insensitively, which is the DataTable default.
                        DataRow[] dtrMapping = dtDistributorData.Select("ColumnName = '" + ColumnName + "'");
                        Id = dtrMapping[0]["NewValue"].ToString();
                    }
                    else
                    {
                        // Rows that name no branch keep the NewValue they were created with.
                        Id = dtFinalData.Rows[i]["NewValue"].ToString();
                    }
                    // Every row is written back on each pass, so a branch that found nothing sets
                    // NewValue to an empty string.
                    dtFinalData.Rows[i]["NewValue"] = Id;
                }
            }
            catch (Exception ex)
            {
                // Logging here means a failure returns a partly resolved table instead of throwing
                // to the caller.
                exp.WriteToLog("DistributorDetails.aspx.cs :CreateDefaultData() ", ex.ToString());
            }

            return dtFinalData;
        }

        /// <summary>
        /// Builds the same kind of table for a party record, using CUSTOMER tables and a NEWPARTY_
        /// name prefix. It adds extra columns with literal or empty defaults, and the resolving
        /// loop and its failure behaviour match the supplier version.
        /// </summary>
        private DataTable CreateDefaultPartyData(DataTable dtDistributorData)
        {
            DataTable dtFinalData = new DataTable();
            strQuery = string.Empty;
            string Id = string.Empty;
            string ColumnName = string.Empty;


            try
            {
                dtFinalData.Columns.Add("TableName");
                dtFinalData.Columns.Add("ColumnName");
                dtFinalData.Columns.Add("GroupId");
                dtFinalData.Columns.Add("ControlName");
                dtFinalData.Columns.Add("OldValue");
                dtFinalData.Columns.Add("NewValue");

                //USERMASTER
                dtFinalData.Rows.Add("USERMASTER", "Name", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "Address", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "Pin", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "TelePhone", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "Fax", "", "", "", "");
                dtFinalData.Rows.Add("USERMASTER", "EmailId", "", "", "", "");

                //CUSTOMERMASTER
                dtFinalData.Rows.Add("CUSTOMERMASTER", "ContactPerson", "", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERMASTER", "LicenceNo", "", "", "", "");
                // VisitFrequency, Transfer and OnConsignmentSale reach the loop's else branch, so
                // their "0" defaults pass through. IsActive's "1" is replaced from the input
                // table.
                dtFinalData.Rows.Add("CUSTOMERMASTER", "VisitFrequency", "", "", "", "0");

                //USERMASTER
                dtFinalData.Rows.Add("USERMASTER", "ERPCode", "", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERMASTER", "Transfer", "", "", "", "0");
                dtFinalData.Rows.Add("USERMASTER", "IsActive", "", "", "", "1");
                dtFinalData.Rows.Add("CUSTOMERMASTER", "OnConsignmentSale", "", "", "", "0");


                // MDMID and LicenceNo match no branch, so they stay empty.
                dtFinalData.Rows.Add("CUSTOMERMASTER", "MDMID", "", "", "", "");

                //Needed Field
                dtFinalData.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "BRANCH", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "AREA", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "CUSTOMERCLASS2", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "CUSTOMERGROUP", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "LICENCETYPE", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "OCTROIZONE", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSEGMENT", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDETAILS", "SubGroupId", "CUSTOMERSUBSEGMENT", "", "", "");

                //Define Multilevel Distributor
                dtFinalData.Rows.Add("CUSTOMERMASTER", "DefaultDistributorId", "", "", "", "");
                // These rows and the CUSTOMERDIVISIONSALESMAN rows below match no branch either,
                // so each is returned with an empty NewValue.
                dtFinalData.Rows.Add("CUSTOMERMASTER", "groupfirmid", "", "", "", "");

                //Define Division & Salesman
                dtFinalData.Rows.Add("CUSTOMERDIVISIONSALESMAN", "DivisionId", "", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDIVISIONSALESMAN", "UserId", "", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDIVISIONSALESMAN", "ParentIdList", "", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDIVISIONSALESMAN", "Salesman", "", "", "", "");
                dtFinalData.Rows.Add("CUSTOMERDIVISIONSALESMAN", "FromDate", "", "", "", "");


                // Same resolution loop as the supplier builder: the sub-group branches run first,
                // then the column-name branches, then the pass-through default.
                for (int i = 0; i <= dtFinalData.Rows.Count - 1; i++)
                {
                    Id = string.Empty;
                    ColumnName = dtFinalData.Rows[i]["ColumnName"].ToString().ToUpper();

                    //Handling the sub group information
                    if (dtFinalData.Rows[i]["GroupId"].ToString().ToUpper() != "")
                    {
                        if (dtFinalData.Rows[i]["GroupId"].ToString().ToUpper() == "AREA")
                        {
                            DataRow[] dtrGroup = dtDistributorData.Select("GroupId = 'AREA'");
                            Id = dtrGroup[0]["NewValue"].ToString();
                            // As for suppliers, the AREA value becomes the first level-7 areacode
                            // from fnGetTreeAreaChildren for the input's AREA value.
                            Id = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select top 1 areacode from fnGetTreeAreaChildren('" + Id.Trim().Replace("'", "''") + "') where convert(int,arealevel) = 7");
                        }
                        else if (dtFinalData.Rows[i]["GroupId"].ToString().ToUpper() == "BRANCH")
                        {
                            DataRow[] dtrGroup = dtDistributorData.Select("GroupId = 'BRANCH'");
                            Id = dtrGroup[0]["NewValue"].ToString();
                        }
                        else
                        {
                            // Each non-AREA, non-BRANCH group opens a separate connection, so the
                            // CUSTOMERDETAILS rows cost seven connections here too.
                            strCon = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
                            OdbcConnection cnCommon = new OdbcConnection();
                            OdbcCommand cmdCommon = new OdbcCommand();

                            cnCommon = new OdbcConnection(strCon);
                            cnCommon.Open();

                            strQuery = "select Id from subgroupmaster where groupid= ? and isdefault = ?";
                            cmdCommon = new OdbcCommand(strQuery, cnCommon);
                            cmdCommon.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = dtFinalData.Rows[i]["GroupId"].ToString();
                            cmdCommon.Parameters.Add(new OdbcParameter("isdefault", OdbcType.VarChar)).Value = "1";
                            cmdCommon.CommandTimeout = 0;

                            object resultA = cmdCommon.ExecuteScalar();
                            if (resultA != null && resultA != DBNull.Value)
                            {
                                Id = resultA.ToString();
                            }

                            if (cnCommon.State == ConnectionState.Open)
                            {
                                cnCommon.Close();
                            }
                        }
                    }
                    else if (ColumnName == "NAME")
                    {
                        DataRow[] dtrName = dtDistributorData.Select("ColumnName = 'Alias'");
                        Id = dtrName[0]["NewValue"].ToString();
                        // Example: an Alias of XYZ produces the party name NEWPARTY_XYZ.
                        Id = "NEWPARTY_" + Id;
                    }
                    else if (ColumnName == "ERPCODE")
                    {
                        bool BlankERPCode = false;
                        strQuery = "select Name from settings where Id = 'BlankERPCode'";

                        string BlankERPCodeSetting = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                        if (BlankERPCodeSetting.Trim() != "")
                        {
                            // Accepts only true or false in any casing. Other text throws, and the
                            // catch below ends resolution at this row.
                            BlankERPCode = Convert.ToBoolean(BlankERPCodeSetting.Trim());
                        }

                        if (BlankERPCode)
                        {
                            Id = "";
                        }
                        else
                        {
                            DataRow[] dtrERPCode = dtDistributorData.Select("ColumnName = 'ERPCode'");
                            Id = dtrERPCode[0]["NewValue"].ToString();
                        }
                    }
                    else if (ColumnName == "ADDRESS" || ColumnName == "PIN" || ColumnName == "TELEPHONE" || ColumnName == "FAX" || ColumnName == "EMAILID" || ColumnName == "CONTACTPERSON" || ColumnName == "ISACTIVE")
                    {
                        // A missing column name in the input table makes [0] throw, which stops
                        // the loop at this row.
                        DataRow[] dtrMapping = dtDistributorData.Select("ColumnName = '" + ColumnName + "'");
                        Id = dtrMapping[0]["NewValue"].ToString();
                    }
                    else
                    {
                        Id = dtFinalData.Rows[i]["NewValue"].ToString();
                    }
                    // Writing Id back replaces the row's starting NewValue, even when a lookup
                    // returned nothing.
                    dtFinalData.Rows[i]["NewValue"] = Id;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and swallowed, so the caller cannot tell a partial table
                // from a complete one.
                exp.WriteToLog("DistributorDetails.aspx.cs :CreateDefaultData() ", ex.ToString());
            }

            // The table is returned even after an exception, holding every declared row but only
            // those before the failure resolved.
            return dtFinalData;
        }


    }
}
