/*
 * Builds a table of default values for a new product record from a distributor's data. Each row
 * names a target table and column, plus an optional group. The rows are seeded with preset values.
 * Each row's NewValue is then resolved from one of four sources: the default subgroup of its
 * group, a settings lookup, a value copied from the distributor table, or a fixed constant. The
 * method relies on the class members strQuery, strCon, dmGen and exp, and it overwrites strQuery.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class DistributorDetails : System.Web.UI.Page
    {
        private DataTable CreateDefaultProductData(DataTable dtDistributorData)
        {
            // Each row describes one target field; ControlName and OldValue are added but never
            // filled here and stay empty.
            DataTable dtDefaultProduct = new DataTable();
            string strControlValue = String.Empty;
            string strDefaultData = String.Empty;
            string strDefaultData3 = String.Empty;
            // strQuery is a shared class field, so it is cleared here and then reassigned by each
            // branch that runs a query.
            strQuery = String.Empty;
            try
            {
                dtDefaultProduct.Columns.Add("TableName");
                dtDefaultProduct.Columns.Add("ColumnName");
                dtDefaultProduct.Columns.Add("GroupId");
                dtDefaultProduct.Columns.Add("ControlName");
                dtDefaultProduct.Columns.Add("OldValue");
                dtDefaultProduct.Columns.Add("NewValue");

                // The last argument of each row is a preset NewValue. The loop below replaces most
                // presets; only columns that reach the final else branch, such as StockNorm, keep
                // theirs.
                DataRowCollection drDefaultData = dtDefaultProduct.Rows;
                drDefaultData.Add("ITEMMASTER", "Name", "", "", "", "");
                drDefaultData.Add("ITEMMASTER", "Volume", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "BottlePerCase", "", "", "", "1");
                drDefaultData.Add("ITEMMASTER", "Alias", "", "", "", "");
                drDefaultData.Add("ITEMMASTER", "ExportCode", "", "", "", "");
                drDefaultData.Add("ITEMMASTER", "SchemeBPC", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "ReportingQuantity", "", "", "", "");
                drDefaultData.Add("ITEMMASTER", "ErpCode", "", "", "", "");
                drDefaultData.Add("ITEMMASTER", "RateApplicability", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "IsActive", "", "", "", "1");
                drDefaultData.Add("ITEMMASTER", "TSMRelevance", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "IsDashboard", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "StockNorm", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "MRP", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "PTS", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "PTR", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "Rate", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "WeightInGrams", "", "", "", "0");

                drDefaultData.Add("ITEMMASTER", "ReorderLevel", "", "", "", "0");

                drDefaultData.Add("ITEMMASTER", "ReportingUOMID", "", "", "", "");

                drDefaultData.Add("ITEMMASTER", "NetRate", "", "", "", "0");
                drDefaultData.Add("ITEMMASTER", "CompanyId", "", "", "", "");



                // for subgroup

                drDefaultData.Add("ITEMDETAILS", "SubGroupId", "BRAND", "", "", "");
                drDefaultData.Add("ITEMDETAILS", "SubGroupId", "Flavour", "", "", "");
                drDefaultData.Add("ITEMDETAILS", "SubGroupId", "ItemSize", "", "", "");
                drDefaultData.Add("ITEMDETAILS", "SubGroupId", "ItemType", "", "", "");
                drDefaultData.Add("ITEMDETAILS", "SubGroupId", "ItemClass", "", "", "");
                drDefaultData.Add("ITEMDETAILS", "SubGroupId", "ItemGroup", "", "", "");
                drDefaultData.Add("ITEMDETAILS", "SubGroupId", "ItemSubGroup", "", "", "");

                for (int i = 0; i < dtDefaultProduct.Rows.Count; i++)
                {
                    strDefaultData = String.Empty;
                    // Column names are upper-cased before comparison, so WeightInGrams is matched
                    // as WEIGHTINGRAMS below.
                    strControlValue = dtDefaultProduct.Rows[i]["ColumnName"].ToString().ToUpper();

                    // based on grouptype get the id of default data present in subgroupmaster
                    if ((dtDefaultProduct.Rows[i]["GroupId"].ToString().ToUpper()) != "")
                    {
                        // A new ODBC connection is opened for each grouped row, which means seven
                        // opens for the seven ITEMDETAILS rows.
                        strCon = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
                        OdbcConnection Conn = new OdbcConnection();
                        OdbcCommand odcmd = new OdbcCommand();
                        Conn = new OdbcConnection(strCon);
                        Conn.Open();
                        strQuery = "select Id from subgroupmaster where groupid= ? and isdefault = ?";
                        odcmd = new OdbcCommand(strQuery, Conn);
                        // The group name is bound through a positional ODBC parameter, matched to
                        // the first ? by order rather than by name.
                        odcmd.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = dtDefaultProduct.Rows[i]["GroupId"].ToString();
                        odcmd.Parameters.Add(new OdbcParameter("isdefault", OdbcType.VarChar)).Value = "1";

                        // A CommandTimeout of 0 means the command waits with no time limit.
                        odcmd.CommandTimeout = 0;
                        object objDefaultSubGroupId = odcmd.ExecuteScalar();
                        // If no default subgroup exists for the group, ExecuteScalar gives null or
                        // DBNull, and NewValue ends up as an empty string.
                        if (objDefaultSubGroupId != null && (objDefaultSubGroupId != DBNull.Value))
                        {
                            strDefaultData = objDefaultSubGroupId.ToString();
                        }
                        if (Conn.State == ConnectionState.Open)
                        {
                            Conn.Close();
                        }
                    }
                    else if (strControlValue == "NAME")
                    {
                        // Select(...)[0] requires that the distributor table contain an Alias row.
                        // If it does not, indexing throws and the error is wrapped by the catch
                        // below. Example: an Alias of ABC gives the Name NEWPRODUCT_ABC.
                        strDefaultData = (dtDistributorData.Select("ColumnName = 'Alias'"))[0]["NewValue"].ToString();
                        strDefaultData = "NEWPRODUCT_" + strDefaultData;
                    }
                    else if (strControlValue == "ERPCODE")
                    {

                        // The ERP code is left blank only when the BlankERPCode setting parses as
                        // true. An empty or whitespace setting keeps the flag false, so the
                        // distributor's ERPCode is copied.
                        bool bBlankErpCode = false;

                        strQuery = "select Name from settings where Id = 'BlankERPCode'";
                        strDefaultData3 = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                        if (strDefaultData3.Trim() != "")
                        {
                            // Convert.ToBoolean accepts only true or false, in any letter case.
                            // Any other non-blank text throws a FormatException, which ends up in
                            // the catch.
                            bBlankErpCode = Convert.ToBoolean(strDefaultData3.Trim());
                        }

                        if (bBlankErpCode)
                        {
                            strDefaultData = "";
                        }
                        else
                        {
                            strDefaultData = (dtDistributorData.Select("ColumnName = 'ERPCode'"))[0]["NewValue"].ToString();
                        }

                    }
                    else if (strControlValue == "VOLUME")
                    {
                        strQuery = "select Name from settings where Id = 'UNKVOLUME'";
                        // The settings lookup result replaces the preset 0. Whatever text
                        // dmGen.ReturnScaler gives is stored as is.
                        strDefaultData = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (strControlValue == "BOTTLEPERCASE")
                    {
                        strQuery = "select Name from settings where Id = 'UNKBPC'";
                        strDefaultData = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (strControlValue == "SCHEMEBPC")
                    {
                        strQuery = "select Name from settings where Id = 'UNKSCHEMEBPC'";
                        strDefaultData = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (strControlValue == "RATEAPPLICABILITY")
                    {
                        strQuery = "select Name from settings where Id = 'UNKRATEAPPLICABLE'";
                        strDefaultData = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (strControlValue == "REPORTINGQUANTITY")
                    {
                        strQuery = "select Name from settings where Id = 'UNKREPORTINGQTY'";
                        strDefaultData = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (strControlValue == "REPORTINGUOMID")
                    {
                        // This query selects two columns, ID and UOMDescription. The stored value
                        // is whatever ReturnScaler takes from that result.
                        strQuery = "select ID,UOMDescription from UOMMaster where convtobase ='1'";
                        strDefaultData = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    }
                    else if (strControlValue == "REORDERLEVEL" || strControlValue == "COMPANYID")
                    {
                        // This branch overrides ReorderLevel's preset of 0 with 1. CompanyId,
                        // preset empty, also becomes 1.
                        strDefaultData = "1";
                    }
                    else if (strControlValue == "MRP" || strControlValue == "PTS" || strControlValue == "PTR" ||
                        strControlValue == "RATE" || strControlValue == "WEIGHTINGRAMS" || strControlValue == "NETRATE")
                    {
                        // These columns are forced to 0 regardless of their presets, which are
                        // already 0.
                        strDefaultData = "0";

                    }
                    else if (strControlValue == "TSMRELEVANCE" || strControlValue == "ISDASHBOARD")
                    {
                        strDefaultData = "0";
                    }
                    else if (strControlValue == "ALIAS")
                    {
                        // Alias is copied unchanged from the distributor data, while Name uses the
                        // same value with the NEWPRODUCT_ prefix.
                        strDefaultData = (dtDistributorData.Select("ColumnName = 'Alias'"))[0]["NewValue"].ToString();
                    }
                    else if (strControlValue == "ISACTIVE")
                    {
                        // IsActive replaces its preset of 1 with the distributor's own IsActive
                        // value, and that row must exist.
                        strDefaultData = (dtDistributorData.Select("ColumnName = 'IsActive'"))[0]["NewValue"].ToString();
                    }
                    else
                    {
                        // Any column without a dedicated branch, such as StockNorm, ExportCode or
                        // IsDashboard's siblings not listed above, keeps its seeded value.
                        strDefaultData = dtDefaultProduct.Rows[i]["NewValue"].ToString();
                    }
                    // The resolved value is written back into the same row, so the table returned
                    // is the seeded table with NewValue filled in.
                    dtDefaultProduct.Rows[i]["NewValue"] = strDefaultData;
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged with its full exception text, including query errors,
                // missing distributor rows and boolean parsing.
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDefaultData() ", ex.ToString());
                // The failure is rethrown as a general exception that keeps the original as
                // InnerException. Callers therefore never receive a partly filled table.
                throw new Exception("Error while creating Unknown Party for Distributor.", ex);
            }
            return dtDefaultProduct;
        }
    }
}
