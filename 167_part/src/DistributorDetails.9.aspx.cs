/*
 * Builds the default field values for a new product tied to a distributor, as a DataTable of
 * change rows. The rows come from three places: lookups in the settings, subgroupmaster and
 * UOMMaster tables, fixed constants, and the NewValue of rows in the distributor's own change
 * table. The method first seeds ITEMMASTER column rows and ITEMDETAILS group rows, then makes one
 * pass that replaces NewValue row by row. The caller must pass a distributor table with
 * ColumnName/NewValue rows for Alias and IsActive, and for ERPCode unless the BlankERPCode setting
 * is true.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Web.Security;
using System.Security.Cryptography;
using System.Web.UI.HtmlControls;
public partial class DistributorDetails : System.Web.UI.Page
{
        /// <summary>
        /// Returns a table with the columns TableName, ColumnName, GroupId, ControlName, OldValue
        /// and NewValue, where ControlName and OldValue stay empty. Any failure in a lookup or a
        /// row selection is logged and rethrown wrapped, so the caller never receives a partly
        /// filled table.
        /// </summary>
        private DataTable CreateDefaultProductData(DataTable dtDistributorData)
        {
            DataTable ProductDefData = new DataTable();
            string sValue = string.Empty;
            DataRow[] drArray;
            DataRow[] drArrayAlias;
            DataRow[] drArrayActive;
            string msql = string.Empty;
            string sColumnName = string.Empty;
            bool blankERP = false;

            try
            {
                // Columns.Add with only a name creates string columns, so every value here,
                // numbers and flags included, is held and returned as text.
                ProductDefData.Columns.Add("TableName");
                ProductDefData.Columns.Add("ColumnName");
                ProductDefData.Columns.Add("GroupId");
                ProductDefData.Columns.Add("ControlName");
                ProductDefData.Columns.Add("OldValue");
                ProductDefData.Columns.Add("NewValue");

                // Most seeded NewValue literals are overwritten in the loop below. Only ExportCode
                // and StockNorm fall through to the final else branch, so only their seeds ("" and
                // "0") survive.
                ProductDefData.Rows.Add("ITEMMASTER", "Name", "", "", "", "");
                ProductDefData.Rows.Add("ITEMMASTER", "Volume", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "BottlePerCase", "", "", "", "1");
                ProductDefData.Rows.Add("ITEMMASTER", "Alias", "", "", "", "");
                ProductDefData.Rows.Add("ITEMMASTER", "ExportCode", "", "", "", "");
                ProductDefData.Rows.Add("ITEMMASTER", "SchemeBPC", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "ReportingQuantity", "", "", "", "");
                ProductDefData.Rows.Add("ITEMMASTER", "ErpCode", "", "", "", "");
                ProductDefData.Rows.Add("ITEMMASTER", "RateApplicability", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "IsActive", "", "", "", "1");
                ProductDefData.Rows.Add("ITEMMASTER", "TSMRelevance", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "IsDashboard", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "StockNorm", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "MRP", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "PTS", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "PTR", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "Rate", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "WeightInGrams", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "ReorderLevel", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "ReportingUOMID", "", "", "", "");
                ProductDefData.Rows.Add("ITEMMASTER", "NetRate", "", "", "", "0");
                ProductDefData.Rows.Add("ITEMMASTER", "CompanyId", "", "", "", "");

                // For these rows GroupId carries a group name rather than an id. The loop turns
                // each one into the Id of that group's default subgroup.
                ProductDefData.Rows.Add("ITEMDETAILS", "SubGroupId", "BRAND", "", "", "");
                ProductDefData.Rows.Add("ITEMDETAILS", "SubGroupId", "Flavour", "", "", "");
                ProductDefData.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemSize", "", "", "");
                ProductDefData.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemType", "", "", "");
                ProductDefData.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemClass", "", "", "");
                ProductDefData.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemGroup", "", "", "");
                ProductDefData.Rows.Add("ITEMDETAILS", "SubGroupId", "ItemSubGroup", "", "", "");

                // Rows are visited in the order seeded. Branch choice depends on a non-empty
                // GroupId first, then on the upper-cased ColumnName.
                for (int k = 0; k < ProductDefData.Rows.Count; k++)
                {
                    sValue = string.Empty;
                    sColumnName = ProductDefData.Rows[k]["ColumnName"].ToString().ToUpper();
                    // A non-empty GroupId is tested before any ColumnName check, so every
                    // ITEMDETAILS row takes this branch even though all of them share ColumnName
                    // SubGroupId.
                    if (ProductDefData.Rows[k]["GroupId"].ToString().ToUpper() != "")
                    {
                        // Single quotes in the group name are doubled so the value stays inside
                        // the SQL string literal.
                        msql = "select Id from subgroupmaster where groupid='" + ProductDefData.Rows[k]["GroupId"].ToString().Replace("'", "''") + "' and isdefault ='1'";
                        sValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], msql);
                    }
                    else if (sColumnName == "NAME")
                    {
                        // The product name is derived from the distributor alias. For example, an
                        // Alias NewValue of "D42" gives "NEWPRODUCT_D42". If no Alias row exists,
                        // indexing [0] throws and the catch below handles it.
                        drArray = dtDistributorData.Select("ColumnName = 'Alias'");
                        sValue = drArray[0]["NewValue"].ToString();
                        sValue = "NEWPRODUCT_" + sValue;
                    }
                    else if (sColumnName == "ERPCODE")
                    {
                        // Reset before reading the setting, so an empty setting value means ERP
                        // codes are not blanked.
                        blankERP = false;
                        msql = "select Name from settings where Id = 'BlankERPCode'";
                        string erp = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], msql);
                        // An empty setting leaves blankERP false. Otherwise Convert.ToBoolean
                        // accepts "true"/"false" in any case, and any other text throws a
                        // FormatException that the catch reports.
                        if (erp.Trim() != "")
                        {
                            blankERP = Convert.ToBoolean(erp.Trim());
                        }


                        if (blankERP)
                        {
                            sValue = "";
                        }
                        else
                        {
                            // Copies the distributor's ERPCode row value. This reuses the IsActive
                            // array variable, and a missing ERPCode row throws here.
                            drArrayActive = dtDistributorData.Select("ColumnName = 'ERPCode'");
                            sValue = drArrayActive[0]["NewValue"].ToString();
                        }
                    }
                    else if (sColumnName == "VOLUME")
                    {
                        // Volume, BottlePerCase, SchemeBPC, RateApplicability and
                        // ReportingQuantity each read the Name column of one keyed settings row,
                        // replacing the seeded literal.
                        msql = "select Name from settings where Id = 'UNKVOLUME'";
                       sValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], msql);
                    }
                    else if (sColumnName == "BOTTLEPERCASE")
                    {
                        msql = "select Name from settings where Id = 'UNKBPC'";
                        sValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], msql);
                    }
                    else if (sColumnName == "SCHEMEBPC")
                    {
                        msql = "select Name from settings where Id = 'UNKSCHEMEBPC'";
                        sValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], msql);
                    }
                    else if (sColumnName == "RATEAPPLICABILITY")
                    {
                        msql = "select Name from settings where Id = 'UNKRATEAPPLICABLE'";
                        sValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], msql);
                    }
                    else if (sColumnName == "REPORTINGQUANTITY")
                    {
                        msql = "select Name from settings where Id = 'UNKREPORTINGQTY'";
                        sValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], msql);
                    }
                    else if (sColumnName == "REPORTINGUOMID")
                    {
                        msql = "select ID,UOMDescription from UOMMaster where convtobase ='1'";
                        sValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], msql);
                    }
                    else if (sColumnName == "REORDERLEVEL" || sColumnName == "COMPANYID")
                    {
                        // Forces "1" for both columns, overriding the seeded "0" for ReorderLevel
                        // and "" for CompanyId.
                        sValue = "1";
                    }
                    else if (sColumnName == "MRP" || sColumnName == "PTS" || sColumnName == "PTR" || sColumnName == "RATE" || sColumnName == "WEIGHTINGRAMS" || sColumnName == "NETRATE")
                    {
                        // Repeats the seeded "0" explicitly, so these price and weight fields stay
                        // zero even if the seed rows change.
                        sValue = "0";
                    }
                    else if (sColumnName == "TSMRELEVANCE" || sColumnName == "ISDASHBOARD")
                    {
                        sValue = "0";
                    }
                    else if (sColumnName == "ALIAS")
                    {
                        // Alias is copied unchanged from the distributor row. The Name branch
                        // above reads the same row and adds a prefix to it.
                        drArrayAlias = dtDistributorData.Select("ColumnName = 'Alias'");
                        sValue = drArrayAlias[0]["NewValue"].ToString();
                    }
                    else if (sColumnName == "ISACTIVE")
                    {
                        // The product's active flag mirrors the distributor's IsActive NewValue
                        // instead of the seeded "1".
                        drArrayActive = dtDistributorData.Select("ColumnName = 'IsActive'");
                        sValue = drArrayActive[0]["NewValue"].ToString();
                    }
                    else
                    {
                        // Reached only by ExportCode and StockNorm, which keep their seeded
                        // values.
                        sValue = ProductDefData.Rows[k]["NewValue"].ToString();
                    }

                    // Writes into the same row being read. The loop never adds or removes rows, so
                    // index k stays aligned with Rows.Count.
                    ProductDefData.Rows[k]["NewValue"] = sValue;
                }

            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDefaultData() ", ex.ToString());
                throw new Exception("Error while creating Unknown Party for Distributor.", ex);
            }
            // Reached only when every row was resolved without an exception.
            return ProductDefData;


        }
}
