/*
 * Builds, in memory, the rows an import will post: one DataTable per target table, named by the
 * upper-cased target name and holding TemplateId, SrNo and that target's own columns. It first
 * reads whether the template is in update mode and may add a UserMaster or USERAREAMAPPING target.
 * It then reads column schemas, identity columns, display order maxima and several sheet column
 * names through conUrl, using the shared fields cm, strQuery and GloballyDa. For each sheet row it
 * walks every target and applies the rule chosen by the target's name, then fills missing ITEMBPC
 * levels and, in insert mode, MDM rows. SrNo links all rows made from one sheet row, and any
 * exception is logged and turns the result into null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Text;
using System.Configuration;



namespace PridaTia
{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
    {
        /// <summary>
        /// Builds one DataTable per target table from the sheet rows, using the template's column
        /// mappings, defaults and derived keys. Every table starts with TemplateId and SrNo.
        /// Returns null when any step throws, after the error is logged.
        /// </summary>
        private DataSet CreateImportData(System.Data.DataTable dtTemplateDetails, System.Data.DataTable dtData, string TemplateId)
        {

            string strColumns = string.Empty;
            string strValues = string.Empty;
            // Working value for the UserMaster area step, where the part of the area cell before
            // the first pipe is cut out.
            string Id = string.Empty;

            // These hold values of the template detail row being handled. Each branch assigns them
            // before reading them, so they carry nothing meaningful from one target to the next.
            string ReferenceTable = string.Empty;
            string ReferenceColumn = string.Empty;
            string BaseTable = string.Empty;
            string BaseTableColumn = string.Empty;
            // Sheet column names found through template lookups further down. Each stays empty
            // when its lookup is skipped or finds no row, and several branches test them for
            // emptiness before using them.
            string AreaColumnName = string.Empty;
            string BranchColumnName = string.Empty;
            string UserIdColumn = string.Empty;
            string DivisionColumn = string.Empty;
            DataTable dtFinalTable = new System.Data.DataTable();//To hold distinct table's name

            // The result. Its tables are keyed by the upper-cased target name, so later lookups
            // such as ITEMMASTER, USERMASTER and CUSTOMERMASTER depend on that spelling.
            DataSet dsFinal = new DataSet(); //Final output will hold master table with detail table

            // Refers to the table of the target currently handled. The inner loop repoints it for
            // every target, so the branches below always write into the table for the current
            // BaseTable.
            DataTable dtFinal = new System.Data.DataTable();

            string ReferenceColumnData = string.Empty;
            // Clears the slab row marker kept in page state before a new build.
            ViewState["PriviousRowCountSchemeSlabs"] = string.Empty;

            // Base offset for scheme slab rows. The SCHEMESLABS branch resets it from the table's
            // row count for each sheet row.
            int iRowCount = 0;
            // IsUpdate text of the template. Each mode check guards against empty and then parses
            // with Convert.ToBoolean, which accepts only True or False in any letter case. A
            // stored text such as 1 would therefore throw and end the build with null.
            String sOriginalIsUpdate = "";
            string OutletColumnName = string.Empty;
            string routeAreaColumnName = string.Empty;
            string smileserviceerpcolumnname = string.Empty;
            // Page-level flag that picks the update-mode USERAREAMAPPING branch. Resetting it here
            // keeps a value from an earlier build from carrying over into this one.
            isUserAreamappingUpdate = false;


            // Everything below runs inside one try. A failure at any lookup or row step ends the
            // whole build instead of skipping only the row or table concerned.
            try
            {
                //Use to get Reference table wise column and data from import into temp table source
                dtTemplateDetails.CaseSensitive = false;

                dtFinalTable.Columns.Add("TemplateId");
                dtFinalTable.Columns.Add("MasterName");
                dtFinalTable.Columns.Add("Query");

                // The distinct list keeps the BaseTable spelling found in the template. Every
                // later comparison upper-cases it first.
                DataView view = dtTemplateDetails.DefaultView;
                // One row per distinct target table named in the template. Its order sets the
                // order tables are built in for each sheet row.
                DataTable dtMasterTable = view.ToTable(true, new string[] { "BaseTable" });
                // Database server date and time, read once per import with select getdate().
                DateTime currentDate = Convert.ToDateTime(objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select getdate()"));

                // This and the later ODBC commands run on conUrl without opening it, so the caller
                // has to leave it open. ExecuteScalar on a closed connection throws, and the build
                // then returns null.
                strQuery = "select IsUpdate from zylemtemplatemaster where id= ?";
                cm = new OdbcCommand(strQuery, conUrl);
                // The TemplateId text is bound as an ODBC Int, so it has to be numeric text for
                // the command to run.
                cm.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = TemplateId;
                // A missing template row gives null and a NULL IsUpdate gives DBNull.
                // Convert.ToString turns both into an empty string, which the check below treats
                // as not update mode.
                sOriginalIsUpdate = Convert.ToString(cm.ExecuteScalar());
                // An empty IsUpdate is treated as insert mode here.
                if (sOriginalIsUpdate != "" && (Convert.ToBoolean(sOriginalIsUpdate)) == true)
                {
                    // When the template maps AREA or BRANCH groups, user area data has to be
                    // produced. Either UserMaster is added with synthetic mappings, or a
                    // USERAREAMAPPING pseudo table is added.
                    DataRow[] arrAreaBranch = dtTemplateDetails.Select("GroupId = 'AREA' OR GroupId = 'BRANCH'");

                    // With no AREA or BRANCH mapping nothing is added here, and UserMaster or
                    // USERAREAMAPPING are built only when the template names them itself.
                    if (arrAreaBranch.Length > 0)
                    {
                        // Turning off case sensitivity lets the filter match UserMaster however
                        // the template spells it, for example USERMASTER or usermaster.
                        dtMasterTable.CaseSensitive = false;
                        DataRow[] arrUserMasterRow = dtMasterTable.Select("BaseTable = 'UserMaster'");

                        if (arrUserMasterRow.Length == 0)
                        {
                            // Adding the name to the target list makes the row loop build a
                            // USERMASTER table from the synthetic mappings created next. It is
                            // appended after every table from the template.
                            dtMasterTable.Rows.Add("UserMaster");
                            string sColName = string.Empty;

                            // Select returned an array snapshot, so rows added to
                            // dtTemplateDetails inside this loop are not visited again. Each AREA
                            // or BRANCH column is copied into a synthetic UserMaster mapping that
                            // targets AreaId or BranchId. All other fields are copied from the
                            // source row.
                            foreach (DataRow dr in arrAreaBranch)
                            {
                                // NewRow takes the template table's schema, so the copy loop below
                                // can fill every remaining column by name.
                                DataRow newRow = dtTemplateDetails.NewRow();

                                // The synthetic mapping rows get Id 1 and the current template id.
                                // They are added only to the in-memory dtTemplateDetails.
                                newRow["Id"] = "1";
                                newRow["TemplateMasterId"] = TemplateId;
                                newRow["BaseTable"] = "UserMaster";

                                // dtTemplateDetails.CaseSensitive was set false, so the Select
                                // above matched any letter case of AREA or BRANCH. Upper-casing
                                // here picks the target column the same way.
                                if (dr["GroupId"].ToString().ToUpper() == "AREA")
                                {
                                    newRow["BaseTableColumn"] = "AreaId";
                                }
                                else if (dr["GroupId"].ToString().ToUpper() == "BRANCH")
                                {
                                    newRow["BaseTableColumn"] = "BranchId";
                                }

                                // Copying the sheet column name together with Sequence, Visible
                                // and DefaultValue makes the synthetic AreaId or BranchId mapping
                                // read the same sheet cell as the original AREA or BRANCH mapping.
                                foreach (DataColumn dc in dtTemplateDetails.Columns)
                                {
                                    sColName = dc.ColumnName;

                                    if (sColName != "Id" && sColName != "TemplateMasterId" && sColName != "BaseTable" && sColName != "BaseTableColumn")
                                    {
                                        // Values are copied as text, and a DBNull source value
                                        // becomes an empty string.
                                        newRow[sColName] = dr[sColName].ToString();
                                    }
                                }

                                // From here on the row loop's Select for USERMASTER finds these
                                // rows, because BaseTable is compared without regard to case.
                                dtTemplateDetails.Rows.Add(newRow);
                            }
                        }


                        // arrUserMasterRow was taken before UserMaster could be added above.
                        // USERAREAMAPPING is therefore added only when the template already maps
                        // UserMaster, and never in the same pass that synthesizes it.
                        if (arrUserMasterRow.Length >= 1)
                        {
                            // dtMasterTable has a single BaseTable column, so index 0 is the table
                            // name. The pseudo table ends up last in the target list, after every
                            // table from the template.
                            DataRow newUserAreaMappingRow = dtMasterTable.NewRow();

                            newUserAreaMappingRow[0] = "USERAREAMAPPING";
                            dtMasterTable.Rows.Add(newUserAreaMappingRow);
                            // Update mode. The USERAREAMAPPING rows built later take UserId from
                            // the sheet's Id column, padded to 15 digits.
                            isUserAreamappingUpdate = true;

                        }

                    }
                }
                else if (rblTemplates.SelectedItem.ToString().ToUpper() == "USERMASTER")
                {

                    // Reached for templates not in update mode, including an empty IsUpdate, when
                    // the selected list item's text is UserMaster in any letter case. The steps
                    // repeat the update-mode expansion above.
                    DataRow[] arrAreaBranch = dtTemplateDetails.Select("GroupId = 'AREA' OR GroupId = 'BRANCH'");

                    if (arrAreaBranch.Length > 0)
                    {
                        // Same case-insensitive check as in update mode. Only a template with no
                        // UserMaster mapping of its own gets the synthetic ones.
                        dtMasterTable.CaseSensitive = false;
                        DataRow[] arrUserMasterRow = dtMasterTable.Select("BaseTable = 'UserMaster'");
                        if (arrUserMasterRow.Length == 0)
                        {
                            // Same synthetic UserMaster target as above, appended after the
                            // template's own tables.
                            dtMasterTable.Rows.Add("UserMaster");
                            string sColName = string.Empty;

                            foreach (DataRow dr in arrAreaBranch)
                            {
                                DataRow newRow = dtTemplateDetails.NewRow();

                                // As above, the synthetic rows take Id 1, the current template and
                                // the UserMaster target. AREA maps to AreaId and BRANCH to
                                // BranchId.
                                newRow["Id"] = "1";
                                newRow["TemplateMasterId"] = TemplateId;
                                newRow["BaseTable"] = "UserMaster";

                                if (dr["GroupId"].ToString().ToUpper() == "AREA")
                                {
                                    newRow["BaseTableColumn"] = "AreaId";
                                }
                                else if (dr["GroupId"].ToString().ToUpper() == "BRANCH")
                                {
                                    newRow["BaseTableColumn"] = "BranchId";
                                }

                                // Every other template field is copied from the source mapping,
                                // including the sheet column name, Sequence, Visible and
                                // DefaultValue.
                                foreach (DataColumn dc in dtTemplateDetails.Columns)
                                {
                                    sColName = dc.ColumnName;

                                    if (sColName != "Id" && sColName != "TemplateMasterId" && sColName != "BaseTable" && sColName != "BaseTableColumn")
                                    {
                                        newRow[sColName] = dr[sColName].ToString();
                                    }
                                }

                                dtTemplateDetails.Rows.Add(newRow);
                            }
                        }


                        // As in update mode, the pseudo table is added only when the template
                        // already maps UserMaster. It is never added in the same pass that
                        // synthesizes UserMaster.
                        if (arrUserMasterRow.Length >= 1)
                        {
                            DataRow newUserAreaMappingRow = dtMasterTable.NewRow();

                            newUserAreaMappingRow[0] = "USERAREAMAPPING";
                            dtMasterTable.Rows.Add(newUserAreaMappingRow);
                            // Insert mode. The USERAREAMAPPING rows built later leave UserId
                            // empty.
                            isUserAreamappingUpdate = false;

                        }

                    }
                }

                // Column lists are cached per upper-cased table name, so each table's schema is
                // read once per import.
                Dictionary<string, DataTable> tableSchemes = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);

                // One schema read per distinct target. The upper-cased name is both the cache key
                // and the query value, so finding the table relies on a case-insensitive database
                // collation.
                for (int i = 0; i < dtMasterTable.Rows.Count; i++)
                {
                    string tableName = dtMasterTable.Rows[i][0].ToString().ToUpper();
                    if (!tableSchemes.ContainsKey(tableName))
                    {
                        cm = new OdbcCommand("SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = ?", conUrl);
                        cm.Parameters.Add(new OdbcParameter("TABLE_NAME", OdbcType.NVarChar)).Value = tableName;
                        DataTable schemaTable = new DataTable();
                        // An unknown table fills an empty schema. Its output table then has only
                        // TemplateId and SrNo, and writing any mapped column into it throws.
                        new OdbcDataAdapter(cm).Fill(schemaTable);
                        tableSchemes[tableName] = schemaTable;
                    }
                }


                // The same list test is used for each optional lookup below, so each query runs
                // only when its target is part of this import.
                bool isUsermaster = dtMasterTable.AsEnumerable()
                    .Any(r => r[0].ToString().ToUpper().Trim() == "USERMASTER");
                if (isUsermaster)
                {
                    // These sheet column names drive UserMaster AreaId/BranchId and
                    // USERAREAMAPPING. Each lookup is empty when the template has no such group.
                    cm = new OdbcCommand("select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?", conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                    cm.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = "AREA";
                    // ExecuteScalar returns the first row's value. With more than one AREA column
                    // only one name is used, and with none the name is empty.
                    AreaColumnName = Convert.ToString(cm.ExecuteScalar());
                    cm = new OdbcCommand("select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?", conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                    cm.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = "BRANCH";
                    // BranchColumnName stays empty without a BRANCH mapping, and UserMaster rows
                    // then get no BranchId from the sheet.
                    BranchColumnName = Convert.ToString(cm.ExecuteScalar());
                }
                // Value of the DefaultSalesmanId setting. It is written into blank user cells for
                // CUSTOMERDIVISIONSALESMAN.
                string parentIdList = "";
                // Holds the Division subgroup ids. Its first table is filled only when a
                // CUSTOMERDIVISIONSALESMAN target is present.
                DataSet ds = new DataSet();
                // Contains is used rather than equality, so any target whose name includes
                // CUSTOMERDIVISIONSALESMAN triggers these lookups.
                bool hasCustomerDivisionSalesman = dtMasterTable.AsEnumerable()
            .Any(r => r[0].ToString().ToUpper().Contains("CUSTOMERDIVISIONSALESMAN"));
                if (hasCustomerDivisionSalesman)
                {
                    cm = new OdbcCommand("select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?", conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "USERID";
                    // Sheet column mapped to USERID. The CUSTOMERDIVISIONSALESMAN branch indexes
                    // the sheet row with it directly, so such a template has to map this column.
                    UserIdColumn = Convert.ToString(cm.ExecuteScalar());

                    cm = new OdbcCommand("select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?", conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "DivisionId";
                    // Sheet column mapped to DivisionId. Each template column is compared against
                    // it to decide where the division value goes.
                    DivisionColumn = Convert.ToString(cm.ExecuteScalar());

                    cm = new OdbcCommand("select Name from SETTINGS where id=?", conUrl);
                    cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = "DefaultSalesmanId";
                    // An empty setting leaves blank user cells blank after the fill-in step.
                    parentIdList = Convert.ToString(cm.ExecuteScalar());

                    cm = new OdbcCommand("select id from subgroupmaster where groupid=?", conUrl);
                    cm.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = "Division";
                    GloballyDa = new OdbcDataAdapter(cm);
                    // The Division ids loaded here drive the "ALL" expansion for
                    // CUSTOMERDIVISIONSALESMAN.
                    GloballyDa.Fill(ds);
                }
                // Dictionaries for caching
                Dictionary<string, string> parentDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // Case-insensitive caches keyed by user code, one for the parent list and one for
                // the salesman name. Each entry is filled on first use.
                Dictionary<string, string> salesmanDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                // Contains matches any target whose name includes ROUTEOUTLETMASTER, while the
                // next two tests require an exact name.
                if (dtMasterTable.AsEnumerable()
                .Any(r => r[0].ToString().ToUpper().Contains("ROUTEOUTLETMASTER")))
                {
                    cm = new OdbcCommand("select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?", conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "OutletId";
                    // When this is empty, route outlets are built one row per non-blank mapped
                    // cell.
                    OutletColumnName = Convert.ToString(cm.ExecuteScalar());
                }
                if (dtMasterTable.AsEnumerable()
            .Any(r => r[0].ToString().ToUpper() == "ROUTEAREAMAPPING"))
                {
                    cm = new OdbcCommand("select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?"
                        , conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "RouteAreaId";
                    // Sheet column mapped to RouteAreaId. When it is empty, ROUTEAREAMAPPING adds
                    // no rows at all.
                    routeAreaColumnName = Convert.ToString(cm.ExecuteScalar());

                }

                if (dtMasterTable.AsEnumerable()
                .Any(r => r[0].ToString().ToUpper() == "SMILESERVICEERPCODEMAPPING"))
                {
                    // This lookup filters only by template, so ExecuteScalar returns the column
                    // name from whichever row the query yields first.
                    cm = new OdbcCommand("select columnName from SelsalixTemplateDetails where TemplateMasterId=?"
                        , conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                    // When the name is empty, SMILESERVICEERPCODEMAPPING adds no rows.
                    smileserviceerpcolumnname = Convert.ToString(cm.ExecuteScalar());

                }


                // Starting display order for imported items. It stays 1 unless ITEMMASTER is a
                // target.
                int iItembpClevelid = 1;
                if (dtMasterTable.AsEnumerable()
                    .Any(r => r[0].ToString().ToUpper() == "ITEMMASTER"))
                {
                    // The maximum covers the whole ItemMaster table, not only items tied to this
                    // template.
                    cm = new OdbcCommand("SELECT MAX(DISPLAYORDER) FROM ITEMMASTER", conUrl);
                    string maxDisplayOrderstr1 = Convert.ToString(cm.ExecuteScalar());
                    // New items continue after the current maximum display order. A maximum of 120
                    // gives 121, 122, and so on for the imported items. An empty table starts at
                    // 1.
                    iItembpClevelid = string.IsNullOrEmpty(maxDisplayOrderstr1)
                        ? 1
                        : Convert.ToInt32(maxDisplayOrderstr1) + 1;
                }
                // Starting display order for imported area tree rows. It stays 1 unless AREATREE
                // is a target.
                int iDisplayOrder = 1;
                // Sheet column mapped to ParentId. The AREATREE step indexes the sheet row with
                // it, so an AREATREE template has to map ParentId.
                string areatreeparentid = "";
                // Cache of padded level ids, keyed by parent area id without regard to case.
                Dictionary<string, string> levelidDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (dtMasterTable.AsEnumerable()
                   .Any(r => r[0].ToString().ToUpper() == "AREATREE"))
                {
                    cm = new OdbcCommand("SELECT MAX(DISPLAYORDER) FROM AREATREE", conUrl);
                    string maxDisplayOrderstr = Convert.ToString(cm.ExecuteScalar());
                    // Area tree display order follows the same rule as items: current maximum + 1,
                    // or 1 on an empty table.
                    iDisplayOrder = string.IsNullOrEmpty(maxDisplayOrderstr) ? 1 : Convert.ToInt32(maxDisplayOrderstr) + 1;


                    cm = new OdbcCommand("select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?", conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = TemplateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "ParentId";
                    areatreeparentid = Convert.ToString(cm.ExecuteScalar());
                }

                // Compared to TRUE without regard to case. Any other value, including empty, adds
                // no MDM rows.
                string ismdmapplicable = "";
                // Cache of default MDM ids keyed by branch id, so each branch is queried once per
                // import.
                Dictionary<string, string> mdmDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // The MDM setting is read only for insert-mode templates that include
                // CustomerMaster.
                if (sOriginalIsUpdate != "" && (Convert.ToBoolean(sOriginalIsUpdate)) == false)
                {

                    if (dtMasterTable.AsEnumerable()
                        .Any(r => r[0].ToString().ToUpper() == "CUSTOMERMASTER"))
                    {
                        cm = new OdbcCommand("select name from settings where id=?", conUrl);
                        cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = "ISMDMAPPLICABLE";
                        ismdmapplicable = Convert.ToString(cm.ExecuteScalar());
                    }
                }


                // UOM levels read below. Its first table exists only when ITEMMASTER is a target.
                // The ITEMBPC step reads it only when dsFinal has an ITEMMASTER table, and that
                // table comes only from such a target.
                DataSet dsLevel = new DataSet();
                if (dtMasterTable.AsEnumerable()
                       .Any(r => r[0].ToString().ToUpper() == "ITEMMASTER"))
                {
                    // UOM levels without a formula, ordered by id. Their count sets how many
                    // ITEMBPC levels are filled.
                    cm = new OdbcCommand("select * from UOMMaster where formula is null order by id", conUrl);
                    GloballyDa = new OdbcDataAdapter(cm);
                    GloballyDa.Fill(dsLevel);
                }

                // ITEMBPC schema. It is filled at most once and reused for every later sheet row
                // that needs it.
                DataTable schemaItemBpc = new DataTable();
                bool hasItemSchema = false;
                // Keys of the form TABLE|COLUMN with both parts upper-cased. The set also compares
                // them without regard to case.
                HashSet<string> identityColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // An empty target list skips the identity query, which would otherwise get an
                // empty IN list.
                if (dtMasterTable.Rows.Count > 0)
                {
                    StringBuilder tableNamesList = new StringBuilder();
                    foreach (DataRow row in dtMasterTable.Rows)
                    {
                        // Commas go only between names, so for targets A and B the list reads
                        // 'A','B'.
                        if (tableNamesList.Length > 0) tableNamesList.Append(",");
                        // Table names are built into the IN list as literals, so each embedded
                        // quote is doubled.
                        tableNamesList.Append("'").Append(row[0].ToString().Replace("'", "''")).Append("'");
                    }

                    // Query to see if those tables have an IDENTITY column
                    cm = new OdbcCommand($"SELECT UPPER(OBJECT_NAME(object_id)) AS TableName, UPPER(name) AS ColumnName FROM sys.identity_columns WHERE UPPER(OBJECT_NAME(object_id)) IN ({tableNamesList})", conUrl);

                    DataTable identityData = new DataTable();
                    new OdbcDataAdapter(cm).Fill(identityData);

                    // Store "TABLENAME|COLUMNNAME" in memory
                    foreach (DataRow row in identityData.Rows)
                    {
                        // A table without identity columns adds no key, so every one of its
                        // columns is treated as non-identity.
                        identityColumns.Add(row["TableName"].ToString() + "|" + row["ColumnName"].ToString());
                    }
                }

                // Outer loop over sheet rows, inner loop over target tables. Every output row
                // carries SrNo = sheet row + 1, which ties rows from different tables back to one
                // sheet row and is matched on later for ITEMBPC and MDM rows.
                for (int i1 = 0; i1 < dtData.Rows.Count; i1++)
                {
                    // Targets run in dtMasterTable order, so for each sheet row the template's
                    // tables come first and any added UserMaster or USERAREAMAPPING target comes
                    // last. Values the CUSTOMERDIVISIONSALESMAN step writes back into the sheet
                    // reach only targets handled after it.
                    for (int i = 0; i < dtMasterTable.Rows.Count; i++) // I.e a. Master name.
                    {
                        // Upper-casing gives the dsFinal table name. The Select that follows still
                        // finds mixed-case template names because dtTemplateDetails.CaseSensitive
                        // was set false.
                        BaseTable = dtMasterTable.Rows[i][0].ToString().ToUpper();

                        // Template columns for this table in Sequence order. Slab handling depends
                        // on this order.
                        DataRow[] rRowCount = dtTemplateDetails.Select("BaseTable = '" + BaseTable + "'", " Sequence ");
                        // A target with no cached schema gets an empty one and so an output table
                        // with only TemplateId and SrNo.
                        DataTable schemaTable = tableSchemes.ContainsKey(BaseTable)
                            ? tableSchemes[BaseTable]
                            : new DataTable();

                        // Tables are created on the first sheet row and reused for later rows, so
                        // all rows of one target accumulate in one table.
                        if (dsFinal.Tables.Contains(BaseTable))
                        {
                            dtFinal = dsFinal.Tables[BaseTable];
                        }
                        else
                        {
                            // Columns are added without a type, so every value in the output,
                            // numbers included, is held as text.
                            dtFinal = new System.Data.DataTable();
                            dtFinal.TableName = BaseTable;
                            dtFinal.Columns.Add("TemplateId");
                            dtFinal.Columns.Add("SrNo");

                            for (int j = 0; j < schemaTable.Rows.Count; j++)
                            {

                                // Identity columns are looked up with the upper-case key
                                // "TABLE|COLUMN". In insert mode they are left out so the database
                                // assigns them. In update mode they are kept so existing keys can
                                // be supplied. The three link tables always keep every column.
                                String isIdentity = identityColumns.Contains(BaseTable + "|" + schemaTable.Rows[j]["COLUMN_NAME"].ToString().ToUpper()) ? "1" : "0";
                                if (dtFinal.TableName.ToUpper() != "CUSTOMERLINK" && dtFinal.TableName.ToUpper() != "SUPPLIERLINK" && dtFinal.TableName.ToUpper() != "CUSTOMERLINKEXCEPTION")
                                {
                                    if (isIdentity == "0")
                                    {
                                        dtFinal.Columns.Add(schemaTable.Rows[j]["COLUMN_NAME"].ToString());
                                    }
                                    else if (sOriginalIsUpdate != "" && (Convert.ToBoolean(sOriginalIsUpdate)) == true)
                                    {

                                        dtFinal.Columns.Add(schemaTable.Rows[j]["COLUMN_NAME"].ToString());
                                    }
                                }
                                else
                                {
                                    dtFinal.Columns.Add(schemaTable.Rows[j]["COLUMN_NAME"].ToString());

                                }


                            }
                        }

                        // With no template columns for a target, only the two USERAREAMAPPING
                        // branches at the end can add rows. Any other such target keeps an empty
                        // table.
                        if (rRowCount.Length >= 1) //To get reference column name and data from dtTemplateDetails
                        {

                            // Detail tables receive one output row per mapped column rather than
                            // one row per sheet row. When the sheet has no such column, the
                            // template DefaultValue is used and the mapping name goes into
                            // GroupId.
                            if (BaseTable.ToUpper().Contains("DETAILS"))
                            {
                                // Each mapped template column of a DETAILS target is handled on
                                // its own, in Sequence order.
                                for (int iCounter = 0; iCounter < rRowCount.Length; iCounter++)
                                {
                                    ReferenceTable = rRowCount[iCounter]["ReferenceTable"].ToString();
                                    ReferenceColumn = rRowCount[iCounter]["ReferenceColumn"].ToString();
                                    string CriteriaClause = rRowCount[iCounter]["CriteriaClause"].ToString();
                                    BaseTableColumn = rRowCount[iCounter]["BaseTableColumn"].ToString();
                                    // Column index 2 of a template detail row holds the sheet
                                    // column name. It is used to index dtData.
                                    ReferenceColumnData = rRowCount[iCounter][2].ToString();

                                    // Every DETAILS target except scheme details takes the simple
                                    // path of one row per mapped column.
                                    if (!BaseTable.ToUpper().Contains("SCHEMEDETAILS"))
                                    {
                                        DataRow drFinal = dtFinal.NewRow();

                                        drFinal["TemplateId"] = TemplateId;
                                        drFinal["SrNo"] = (i1 + 1).ToString();

                                        if (dtData.Columns.Contains(ReferenceColumnData.ToString()))
                                        {
                                            // The target needs the mapped column and a GroupId
                                            // column. An unknown name makes the DataRow indexer
                                            // throw, which ends the build with null.
                                            drFinal[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                            drFinal["GroupId"] = rRowCount[iCounter]["GroupId"].ToString();
                                        }
                                        else
                                        {
                                            drFinal[BaseTableColumn] = rRowCount[iCounter]["DefaultValue"].ToString();
                                            drFinal["GroupId"] = ReferenceColumnData;
                                        }
                                        dtFinal.Rows.Add(drFinal);
                                    }
                                    else
                                    {
                                        // To check whether import has controlId columns only then exceute the controlid query

                                        if (dtData.Rows[i1][ReferenceColumnData].ToString().Trim() != "")
                                        {
                                            // Reference table and column are read again for the
                                            // scheme details branch. Blank sheet cells add no row
                                            // here.
                                            ReferenceColumn = rRowCount[iCounter]["ReferenceColumn"].ToString();

                                            ReferenceTable = rRowCount[iCounter]["ReferenceTable"].ToString();

                                            // Only a SUBGROUPMASTER reference with a CONTROLID
                                            // target builds paired rows. A SUBGROUPMASTER
                                            // reference to any other column adds nothing by
                                            // itself.
                                            if (ReferenceTable.ToUpper() == "SUBGROUPMASTER")
                                            {
                                                if (BaseTableColumn.ToUpper() == "CONTROLID")
                                                {
                                                    // The template GroupId ties the CONTROLID column to
                                                    // its matching CONTROLVALUE column.
                                                    string SchemeDetailsKey = rRowCount[iCounter]["GroupId"].ToString();
                                                    string[] ControlIdArray = null;
                                                    string[] ControlvalueArray = null;
                                                    DataRow[] drSchemeBasedOnKey;
                                                    string ControlidferenceColumn = string.Empty;
                                                    string ControlidBaseTableColumn = string.Empty;
                                                    // Pulls every template column in the same GroupId
                                                    // for this scheme table, so the CONTROLID and
                                                    // CONTROLVALUE cells of one group are read together.
                                                    drSchemeBasedOnKey = dtTemplateDetails.Select("BaseTable = '" + BaseTable + "' and GroupId= '" + SchemeDetailsKey + "'", " Sequence ");
                                                    foreach (DataRow drControlIdRow in drSchemeBasedOnKey)
                                                    {
                                                        ControlidferenceColumn = drControlIdRow[2].ToString();
                                                        ControlidBaseTableColumn = drControlIdRow["BaseTableColumn"].ToString();
                                                        if (ControlidBaseTableColumn.ToUpper() == "CONTROLID")
                                                        {
                                                            // A single id without a pipe gives a one-entry
                                                            // array, so one row is produced.
                                                            ControlIdArray = dtData.Rows[i1][ControlidferenceColumn].ToString().Split('|');
                                                        }
                                                        else if (ControlidBaseTableColumn.ToUpper() == "CONTROLVALUE")
                                                        {
                                                            ControlvalueArray = dtData.Rows[i1][ControlidferenceColumn].ToString().Split('|');
                                                        }

                                                    }
                                                    // Ids and values are paired by position, so "A|B"
                                                    // with "1|2" gives the rows (A,1) and (B,2). The
                                                    // group needs both a CONTROLID and a CONTROLVALUE
                                                    // mapping, and the value list needs at least as many
                                                    // entries as the id list.
                                                    for (int j = 0; j < ControlIdArray.Length; j++)
                                                    {
                                                        // Besides the keys, paired rows set only
                                                        // ControlValue and ControlId.
                                                        DataRow ctlIdRow = dtFinal.NewRow();
                                                        ctlIdRow["TemplateId"] = TemplateId;
                                                        ctlIdRow["SrNo"] = (i1 + 1).ToString();
                                                        ctlIdRow["ControlValue"] = ControlvalueArray[j];
                                                        ctlIdRow["ControlId"] = ControlIdArray[j];
                                                        dtFinal.Rows.Add(ctlIdRow);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Other references give one row per non-blank cell,
                                                // with the sheet value in the mapped column.
                                                DataRow drFinalData = dtFinal.NewRow();

                                                drFinalData["TemplateId"] = TemplateId;
                                                drFinalData["SrNo"] = (i1 + 1).ToString();
                                                drFinalData[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                                // For non-subgroup scheme details, the template
                                                // GroupId is stored as the ControlId.
                                                drFinalData["ControlId"] = rRowCount[iCounter]["GroupId"].ToString();


                                                dtFinal.Rows.Add(drFinalData);

                                            }
                                        }

                                    }
                                }
                            }
                            else if (BaseTable.ToUpper().Trim().ToUpper() == "SCHEMESLABS")
                            {

                                // Raw pipe list from the sheet cell of the current slab column.
                                string clmValues = "";
                                // Row count before this sheet row's slabs are added. The other
                                // slab columns use it as the base offset, so their values land on
                                // this row's slabs and not on earlier ones.
                                iRowCount = dtFinal.Rows.Count;

                                // Columns come in Sequence order, and that order decides whether
                                // slab rows already exist when a non-LiftingQuantity column is
                                // written.
                                for (int j = 0; j < rRowCount.Length; j++)
                                {

                                    BaseTableColumn = rRowCount[j]["BaseTableColumn"].ToString();

                                    ReferenceColumnData = rRowCount[j][2].ToString();

                                    clmValues = dtData.Rows[i1][ReferenceColumnData].ToString();  //Each column values(index values)

                                    // A cell without pipes gives one entry, and a blank cell gives
                                    // one empty entry that falls back to DefaultValue.
                                    string[] strclmValues = clmValues.Split('|');

                                    for (int idx = 0; idx < strclmValues.Length; idx++)
                                    {
                                        string cp = strclmValues[idx].ToString();

                                        // Only LiftingQuantity creates slab rows. Each pipe entry
                                        // becomes one slab numbered from 1, so "10|20|30" gives
                                        // slabs 1, 2 and 3. Columns are walked in Sequence order,
                                        // so LiftingQuantity has to come before every other slab
                                        // column or those columns have no rows to write into.
                                        if (BaseTableColumn == "LiftingQuantity")
                                        {
                                            DataRow drFinal = dtFinal.NewRow();

                                            drFinal["TemplateId"] = TemplateId;
                                            drFinal["SrNo"] = (i1 + 1).ToString();

                                            // Slab is stored as text like every other value, so
                                            // the third entry gives "3".
                                            drFinal["Slab"] = idx + 1;

                                            if (cp != "")
                                            {
                                                drFinal[BaseTableColumn] = cp;
                                            }
                                            else
                                            {
                                                drFinal[BaseTableColumn] = rRowCount[j]["DefaultValue"].ToString();
                                            }
                                            dtFinal.Rows.Add(drFinal);
                                        }
                                        else
                                        {

                                            if (cp.Trim() != "")
                                            {
                                                // Slab columns other than LiftingQuantity are
                                                // matched to rows by position in their pipe list.
                                                // Entry idx goes to row iRowCount + idx, and a blank
                                                // entry takes the template DefaultValue. A list
                                                // needs no more entries than the slab rows created
                                                // for this sheet row.
                                                dtFinal.Rows[idx + iRowCount][BaseTableColumn] = cp;
                                            }
                                            else
                                            {
                                                // Blank entries take this slab column's
                                                // DefaultValue, so "5||7" fills the second slab from
                                                // the template.
                                                dtFinal.Rows[idx + iRowCount][BaseTableColumn] = rRowCount[j]["DefaultValue"].ToString();
                                            }


                                        }

                                    }
                                }

                            }
                            else if (BaseTable.ToUpper().Contains("CUSTOMERDIVISIONSALESMAN"))
                            {

                                // UserIdColumn must name a sheet column. An empty name makes the
                                // indexer throw and the build return null.
                                if (dtData.Rows[i1][UserIdColumn].ToString().ToUpper().Trim() == "")
                                {
                                    // A blank user is replaced by the DefaultSalesmanId setting
                                    // and a blank division by "ALL". Both are written back into
                                    // the sheet data, so any table processed later for this row
                                    // sees the filled values.
                                    dtData.Rows[i1][UserIdColumn] = parentIdList;
                                }
                                if (dtData.Rows[i1][DivisionColumn].ToString().ToUpper().Trim() == "")
                                {
                                    dtData.Rows[i1][DivisionColumn] = "ALL";
                                }
                                if (dtData.Rows[i1][UserIdColumn].ToString().ToUpper().Trim() != "" &&
                                   dtData.Rows[i1][DivisionColumn].ToString().ToUpper().Trim() != "")
                                {

                                    // The comparison is trimmed and ignores case, so all or " All
                                    // " also expand.
                                    if (dtData.Rows[i1][DivisionColumn].ToString().ToUpper().Trim() == "ALL")
                                    {
                                        // "ALL" expands to one output row per subgroupmaster
                                        // Division id. Each row gets the division id in the mapped
                                        // division column.
                                        DataSet dsUnderUsers = ds;
                                        // The upper-cased code is the cache key and the value
                                        // passed to the parent and salesman queries.
                                        string unusercode = dtData.Rows[i1][UserIdColumn].ToString().ToUpper().Trim();
                                        if (!parentDict.TryGetValue(unusercode, out string userParentIdList))
                                        {
                                            // FOR XML PATH concatenates the user's parent codes,
                                            // each followed by a comma, into one string such as
                                            // "U1,U2,". SUBSTRING caps the length. The result is
                                            // cached per user code so each user is queried once
                                            // per import.
                                            cm = new OdbcCommand("select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)", conUrl);
                                            cm.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = unusercode;
                                            userParentIdList = Convert.ToString(cm.ExecuteScalar());
                                            parentDict[unusercode] = userParentIdList;
                                        }

                                        // The salesman name is also cached per user code.
                                        if (!salesmanDict.TryGetValue(unusercode, out string salesman))
                                        {
                                            cm = new OdbcCommand("select Name from usermaster where id=?", conUrl);
                                            cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = unusercode;
                                            salesman = Convert.ToString(cm.ExecuteScalar());
                                            salesmanDict[unusercode] = salesman;
                                        }
                                        // With three Division ids, one sheet row becomes three
                                        // rows that share SrNo, user, parent list and salesman.
                                        for (int rowcounter = 0; rowcounter < dsUnderUsers.Tables[0].Rows.Count; rowcounter++)
                                        {
                                            DataRow drFinal = dtFinal.NewRow();
                                            drFinal["TemplateId"] = TemplateId;
                                            drFinal["SrNo"] = (i1 + 1).ToString();

                                            foreach (DataRow rsColumnRow in rRowCount)
                                            {
                                                BaseTableColumn = rsColumnRow["BaseTableColumn"].ToString();

                                                ReferenceColumnData = rsColumnRow[2].ToString();

                                                // A hidden template column always takes its
                                                // DefaultValue, even when the sheet has a value.
                                                if (!System.Convert.ToBoolean(rsColumnRow["Visible"].ToString()))
                                                {
                                                    // defaultValue even if column present in sheet
                                                    drFinal[BaseTableColumn] = rsColumnRow["DefaultValue"].ToString();
                                                }
                                                else if (ReferenceColumnData == DivisionColumn)
                                                {
                                                    // Use DivisionId from dsUnderUsers
                                                    drFinal[BaseTableColumn] = dsUnderUsers.Tables[0].Rows[rowcounter][0].ToString();
                                                }
                                                else
                                                {
                                                    // default from sheet
                                                    drFinal[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                                }
                                            }


                                            // ParentIdList and Salesman are set on every expanded
                                            // row, so the target schema needs both columns.
                                            drFinal["ParentIdList"] = userParentIdList;
                                            drFinal["Salesman"] = salesman;
                                            dtFinal.Rows.Add(drFinal);
                                        }
                                    }
                                    else
                                    {
                                        // Pipe-separated divisions are paired by position with
                                        // pipe-separated user ids. "D1|D2" with "U1|U2" gives two
                                        // rows. The user list needs at least as many entries as
                                        // the division list.
                                        if (dtData.Rows[i1][DivisionColumn].ToString().ToUpper().Contains("|"))
                                        {
                                            string[] divisionArray;

                                            divisionArray = dtData.Rows[i1][DivisionColumn].ToString().Split('|');

                                            string[] dUserIdArray;

                                            dUserIdArray = dtData.Rows[i1][UserIdColumn].ToString().Split('|');

                                            // The loop runs over divisions, so extra user entries
                                            // are ignored. "D1|D2" with "U1|U2|U3" gives two rows.
                                            for (int rowcounter = 0; rowcounter < divisionArray.Length; rowcounter++)
                                            {
                                                DataRow drFinal = dtFinal.NewRow();
                                                drFinal["TemplateId"] = TemplateId;
                                                drFinal["SrNo"] = (i1 + 1).ToString();

                                                foreach (DataRow rsColumnRow in rRowCount)
                                                {
                                                    BaseTableColumn = rsColumnRow["BaseTableColumn"].ToString();

                                                    ReferenceColumnData = rsColumnRow[2].ToString();

                                                    if (ReferenceColumnData == DivisionColumn)
                                                    {
                                                        drFinal[BaseTableColumn] = divisionArray[rowcounter].ToString();

                                                    }
                                                    else if (ReferenceColumnData == UserIdColumn)
                                                    {
                                                        drFinal[BaseTableColumn] = dUserIdArray[rowcounter].ToString();
                                                    }
                                                    else
                                                    {
                                                        // Other mapped columns repeat the whole sheet cell
                                                        // on every row.
                                                        drFinal[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                                    }

                                                }
                                                dtFinal.Rows.Add(drFinal);
                                            }
                                        }
                                        else
                                        {
                                            // A single division gives one row copied straight from
                                            // the sheet, including any user filled in above.
                                            DataRow drFinal = dtFinal.NewRow();
                                            drFinal["TemplateId"] = TemplateId;
                                            drFinal["SrNo"] = (i1 + 1).ToString();

                                            foreach (DataRow rsColumnRow in rRowCount)
                                            {
                                                BaseTableColumn = rsColumnRow["BaseTableColumn"].ToString();

                                                ReferenceColumnData = rsColumnRow[2].ToString();

                                                drFinal[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                            }
                                            dtFinal.Rows.Add(drFinal);

                                        }
                                    }

                                }
                                else if (dtData.Rows[i1][UserIdColumn].ToString().ToUpper().Trim() != "")
                                {
                                    DataRow drFinal = dtFinal.NewRow();
                                    drFinal["TemplateId"] = TemplateId;
                                    drFinal["SrNo"] = (i1 + 1).ToString();

                                    foreach (DataRow rsColumnRow in rRowCount)
                                    {
                                        BaseTableColumn = rsColumnRow["BaseTableColumn"].ToString();

                                        ReferenceColumnData = rsColumnRow[2].ToString();

                                        drFinal[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                    }
                                    dtFinal.Rows.Add(drFinal);
                                }

                            }
                            else if (BaseTable.ToUpper().Contains("USERAREAMAPPING"))
                            {
                                // One user area mapping row per pipe entry in the area cell, for
                                // example "A1|A2" gives two rows. The other columns repeat the
                                // sheet values.
                                string useraresstr = dtData.Rows[i1][AreaColumnName].ToString();

                                string[] isArrayData;

                                isArrayData = useraresstr.Split('|');

                                for (int rowcounter = 0; rowcounter < isArrayData.Length; rowcounter++)
                                {

                                    DataRow drFinal = dtFinal.NewRow();

                                    drFinal["TemplateId"] = TemplateId;
                                    drFinal["SrNo"] = (i1 + 1).ToString();

                                    foreach (DataRow rsColumnRow in rRowCount)
                                    {
                                        BaseTableColumn = rsColumnRow["BaseTableColumn"].ToString();

                                        ReferenceColumnData = rsColumnRow[2].ToString();

                                        // Only the area column is split. With area "A1|A2" both
                                        // rows carry the same values in every other column.
                                        if (ReferenceColumnData == AreaColumnName)
                                        {
                                            drFinal[BaseTableColumn] = isArrayData[rowcounter].ToString();
                                        }
                                        else
                                        {
                                            drFinal[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                        }
                                    }

                                    dtFinal.Rows.Add(drFinal);

                                }

                            }
                            else if (BaseTable.ToUpper().Contains("ROUTEOUTLETMASTER"))
                            {
                                if (OutletColumnName != "")
                                {
                                    // A non-empty outlet cell adds one row per '|'-separated
                                    // outlet, or one row for a single outlet.
                                    if (dtData.Rows[i1][OutletColumnName].ToString().Trim() != "")
                                    {

                                        string[] OutletArray;

                                        // "O1|O2|O3" gives three rows, each with one outlet and
                                        // the other mapped cells repeated.
                                        OutletArray = dtData.Rows[i1][OutletColumnName].ToString().Split('|');

                                        for (int rowcounter = 0; rowcounter < OutletArray.Length; rowcounter++)
                                        {
                                            DataRow drFinal = dtFinal.NewRow();
                                            drFinal["TemplateId"] = TemplateId;
                                            drFinal["SrNo"] = (i1 + 1).ToString();

                                            foreach (DataRow rsColumnRow in rRowCount)
                                            {
                                                BaseTableColumn = rsColumnRow["BaseTableColumn"].ToString();

                                                ReferenceColumnData = rsColumnRow[2].ToString();

                                                if (ReferenceColumnData == OutletColumnName)
                                                {
                                                    drFinal[BaseTableColumn] = OutletArray[rowcounter].ToString();

                                                }
                                                else
                                                {
                                                    drFinal[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                                }

                                            }
                                            dtFinal.Rows.Add(drFinal);
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (DataRow rsColumnRow in rRowCount)
                                    {
                                        ReferenceColumnData = rsColumnRow[2].ToString();
                                        if (dtData.Rows[i1][ReferenceColumnData].ToString().Trim() != "")
                                        {
                                            DataRow drFinal = dtFinal.NewRow();
                                            drFinal["TemplateId"] = TemplateId;
                                            drFinal["SrNo"] = (i1 + 1).ToString();
                                            BaseTableColumn = rsColumnRow["BaseTableColumn"].ToString();
                                            drFinal[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                            dtFinal.Rows.Add(drFinal);
                                        }
                                    }
                                }

                            }
                            else if (BaseTable.ToUpper() == "ROUTEAREAMAPPING")
                            {
                                if (routeAreaColumnName != "")
                                {
                                    // One route area row per pipe entry in the mapped area cell.
                                    string useraresstr = dtData.Rows[i1][routeAreaColumnName].ToString();

                                    string[] isArrayData;

                                    // A blank cell still splits into one empty entry, so it gives
                                    // one row with an empty area value.
                                    isArrayData = useraresstr.Split('|');

                                    for (int rowcounter = 0; rowcounter < isArrayData.Length; rowcounter++)
                                    {

                                        DataRow drFinal = dtFinal.NewRow();

                                        drFinal["TemplateId"] = TemplateId;
                                        drFinal["SrNo"] = (i1 + 1).ToString();

                                        foreach (DataRow rsColumnRow in rRowCount)
                                        {
                                            BaseTableColumn = rsColumnRow["BaseTableColumn"].ToString();

                                            ReferenceColumnData = rsColumnRow[2].ToString();

                                            if (ReferenceColumnData == routeAreaColumnName)
                                            {
                                                drFinal[BaseTableColumn] = isArrayData[rowcounter].ToString();

                                            }
                                            else
                                            {
                                                drFinal[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                            }
                                        }

                                        dtFinal.Rows.Add(drFinal);

                                    }

                                }
                            }
                            else if (BaseTable.ToUpper() == "SMILESERVICEERPCODEMAPPING")
                            {
                                if (smileserviceerpcolumnname != "")
                                {
                                    string smileserviceerpstr = dtData.Rows[i1][smileserviceerpcolumnname].ToString();

                                    DataRow drFinal = dtFinal.NewRow();

                                    drFinal["TemplateId"] = TemplateId;
                                    drFinal["SrNo"] = (i1 + 1).ToString();

                                    // Every other mapped column is copied as is. Only the ERP code
                                    // column is padded.
                                    foreach (DataRow rsColumnRow in rRowCount)
                                    {
                                        BaseTableColumn = rsColumnRow["BaseTableColumn"].ToString();

                                        ReferenceColumnData = rsColumnRow[2].ToString();

                                        if (ReferenceColumnData == smileserviceerpcolumnname)
                                        {
                                            // The code is left-padded to 15 characters, so "123"
                                            // becomes "000000000000123".
                                            drFinal[BaseTableColumn] = smileserviceerpstr.ToString().PadLeft(15, '0');

                                        }
                                        else
                                        {
                                            drFinal[BaseTableColumn] = dtData.Rows[i1][ReferenceColumnData].ToString();
                                        }
                                    }

                                    dtFinal.Rows.Add(drFinal);


                                }
                            }
                            else
                            {
                                // Default path for any other target: exactly one row per sheet
                                // row, filled from all of the target's template columns.
                                DataRow drFinal = dtFinal.NewRow();

                                drFinal["TemplateId"] = TemplateId;
                                drFinal["SrNo"] = (i1 + 1).ToString();

                                string paddedValue = string.Empty;




                                foreach (DataRow rsColumnRow in rRowCount)
                                {
                                    BaseTableColumn = rsColumnRow["BaseTableColumn"].ToString();

                                    ReferenceColumnData = rsColumnRow[2].ToString();

                                    // Hidden columns and blank cells both take the template
                                    // DefaultValue.
                                    if (!System.Convert.ToBoolean(rsColumnRow["Visible"].ToString()) || dtData.Rows[i1][ReferenceColumnData].ToString().Trim() == "")
                                    {
                                        drFinal[BaseTableColumn] = rsColumnRow["DefaultValue"].ToString();
                                    }
                                    else
                                    {
                                        string val = dtData.Rows[i1][ReferenceColumnData].ToString();

                                        // escape single quotes
                                        if (val.Contains(","))
                                        {
                                            val = val.Replace("'", "''");
                                        }

                                        drFinal[BaseTableColumn] = val;
                                    }

                                    // LevelId is set again for each template column, so in an
                                    // ITEMBPC row the last column in Sequence order decides it.
                                    if (BaseTable.ToUpper().Contains("ITEMBPC"))
                                    {
                                        // ITEMBPC rows take their level from the template column's
                                        // GroupId.
                                        drFinal["LevelId"] = rsColumnRow["GroupId"].ToString();
                                    }

                                }

                                // The steps below add derived values to the single row built
                                // above, before it is added to the table.
                                if (BaseTable.ToUpper().Trim() == "USERMASTER")
                                {
                                    // Area and branch cells are padded to 15 digits, so "7" gives
                                    // "000000000000007" and a blank branch cell gives fifteen
                                    // zeros.
                                    if (AreaColumnName != "")
                                    {


                                        // Only the first area of a pipe list goes to UserMaster.
                                        // "12|34" gives AreaId "000000000000012". The full list
                                        // goes to USERAREAMAPPING.
                                        if (dtData.Rows[i1][AreaColumnName].ToString().Contains("|"))
                                        {
                                            Id = dtData.Rows[i1][AreaColumnName].ToString();
                                            // A cell starting with a pipe, such as "|34", leaves
                                            // an empty string, which pads to fifteen zeros.
                                            Id = Id.Substring(0, Id.IndexOf("|"));
                                            drFinal["AreaId"] = (Id).PadLeft(15, '0');

                                        }
                                        else
                                        {
                                            drFinal["AreaId"] = (dtData.Rows[i1][AreaColumnName].ToString()).PadLeft(15, '0');
                                        }
                                    }
                                    if (BranchColumnName != "")
                                    {
                                        drFinal["BranchId"] = (dtData.Rows[i1][BranchColumnName].ToString()).PadLeft(15, '0');
                                    }
                                    // A blank Type is set from the first matching table in
                                    // template order: CUSTOMERMASTER gives 4, DISTRIBUTORMASTER
                                    // gives 3 and SUPPLIERMASTER gives 5.
                                    if (drFinal["Type"].ToString().Trim() == "")
                                    {
                                        // Only the first of those three tables in the target list
                                        // counts. With none of them present, Type stays blank.
                                        for (int rwCnt = 0; rwCnt < dtMasterTable.Rows.Count; rwCnt++)
                                        {
                                            if (dtMasterTable.Rows[rwCnt][0].ToString().ToUpper() == "CUSTOMERMASTER")
                                            {
                                                drFinal["Type"] = "4";
                                                break;
                                            }
                                            else if (dtMasterTable.Rows[rwCnt][0].ToString().ToUpper() == "DISTRIBUTORMASTER")
                                            {
                                                drFinal["Type"] = "3";
                                                break;
                                            }
                                            else if (dtMasterTable.Rows[rwCnt][0].ToString().ToUpper() == "SUPPLIERMASTER")
                                            {
                                                drFinal["Type"] = "5";
                                                break;
                                            }
                                        }
                                    }
                                }

                                // The ITEMMASTER target needs a DisplayOrder column, and any
                                // template value for it is overwritten.
                                if (BaseTable.ToUpper().Trim() == "ITEMMASTER")
                                {
                                    // Post-increment, so each imported item gets the next display
                                    // order in sheet order.
                                    drFinal["DisplayOrder"] = Convert.ToString(iItembpClevelid++);
                                }

                                // Template values for DisplayOrder and LevelId are overwritten
                                // here as well.
                                if (BaseTable.ToUpper().Trim() == "AREATREE")
                                {
                                    // With a stored maximum of 40, the first imported area gets 41
                                    // and the next one 42.
                                    drFinal["DisplayOrder"] = Convert.ToString(iDisplayOrder++);

                                    // The level is the parent's level + 1, padded to 10 digits, so
                                    // a parent at level 2 gives "0000000003". It is cached per
                                    // parent. An unknown parent yields an empty scalar, which pads
                                    // to "0000000000".
                                    string areatreeparentid1 = dtData.Rows[i1][areatreeparentid].ToString();
                                    if (!levelidDict.TryGetValue(areatreeparentid1, out string levelid))
                                    {
                                        cm = new OdbcCommand("select levelid + 1 from areatree where areaid=?", conUrl);
                                        cm.Parameters.Add(new OdbcParameter("areaid", OdbcType.VarChar)).Value = areatreeparentid1;
                                        levelid = Convert.ToString(cm.ExecuteScalar()).PadLeft(10, '0');
                                        levelidDict[areatreeparentid1] = levelid;
                                    }
                                    drFinal["LevelId"] = levelid;
                                }

                                // The OUTLETS schema needs both the source columns and the id
                                // columns.
                                if (BaseTable.ToUpper().Trim() == "OUTLETS")
                                {
                                    // Outlet class and type values are copied into their id
                                    // columns, so both columns carry the same sheet value.
                                    drFinal["OutletClassificationId"] = drFinal["Outletclass"];
                                    drFinal["OutletTypeId"] = drFinal["Outlettype"];
                                }

                                // Runs when not in update mode, which here includes an empty
                                // IsUpdate. Update-mode imports keep the ID the sheet gave.
                                if (BaseTable.ToUpper().Trim() == "GROUPFIRMMASTER" && (sOriginalIsUpdate == "" || (Convert.ToBoolean(sOriginalIsUpdate)) == false))
                                {
                                    long lngMaxGroupFirmID = 0;
                                    string groupFirmID = string.Empty;

                                    // dtFinal is the GROUPFIRMMASTER table here. Its rows come
                                    // from earlier sheet rows of this import, and the row being
                                    // built is not in it yet.
                                    if (dtFinal.Rows.Count > 0)
                                    {
                                        // ID is an untyped string column, so MAX compares text.
                                        // The IDs written here are always 15-digit zero-padded,
                                        // which keeps text order equal to numeric order. For
                                        // example, "000000000000009" sorts below
                                        // "000000000000010".
                                        var maxID = dtFinal.Compute("MAX(ID)", string.Empty);

                                        if (maxID != DBNull.Value && maxID != null)
                                        {
                                            lngMaxGroupFirmID = Convert.ToInt64(maxID);
                                        }
                                    }
                                    else
                                    {
                                        // Only the first generated row reads the current table
                                        // maximum. Later rows continue from the IDs already
                                        // generated in this import.
                                        strQuery = "SELECT MAX(ID) FROM GROUPFIRMMASTER";
                                        cm = new OdbcCommand(strQuery, conUrl);

                                        var result = cm.ExecuteScalar();

                                        if (result != null && result != DBNull.Value)
                                        {
                                            groupFirmID = Convert.ToString(result);
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(groupFirmID))
                                    {
                                        lngMaxGroupFirmID = Convert.ToInt64(groupFirmID);
                                    }

                                    // An empty table gives 0 before the increment, so the first
                                    // firm gets "000000000000001".
                                    lngMaxGroupFirmID++;

                                    // A result of zero or below restarts at 1.
                                    if (lngMaxGroupFirmID <= 0)
                                    {
                                        lngMaxGroupFirmID = 1;
                                    }

                                    // D15 pads to 15 digits. A stored maximum of 41 gives
                                    // "000000000000042" for the next firm.
                                    string paddedGroupFirmID = lngMaxGroupFirmID.ToString("D15");
                                    drFinal["ID"] = paddedGroupFirmID;
                                }

                                // Runs only when IsUpdate is non-empty and False. An empty
                                // IsUpdate leaves TRACKER_6 IDs as the sheet gave them.
                                if (sOriginalIsUpdate != "" && (Convert.ToBoolean(sOriginalIsUpdate)) == false && BaseTable.ToUpper().Trim() == "TRACKER_6")
                                {

                                    int lngMaxGroupFirmID = 0;
                                    string strGroupFirmID = string.Empty;

                                    // Earlier rows of this import set the base. With two sheet
                                    // rows and a stored maximum of 7, the IDs become "8" and then
                                    // "9", without padding.
                                    if (dtFinal.Rows.Count > 0)
                                    {
                                        // Each earlier ID has to parse as an int, which holds for
                                        // the IDs written by this step.
                                        object maxID = dtFinal.AsEnumerable().Max(r => Convert.ToInt32(r["ID"]));

                                        if (maxID != DBNull.Value)
                                        {

                                            lngMaxGroupFirmID = Convert.ToInt32(maxID);
                                        }
                                    }
                                    else
                                    {
                                        strQuery = "SELECT MAX(ID) FROM TRACKER_6";
                                        cm = new OdbcCommand(strQuery, conUrl);
                                        // An empty table gives an empty string, so the first ID
                                        // becomes 1.
                                        strGroupFirmID = Convert.ToString(cm.ExecuteScalar());
                                    }

                                    if (strGroupFirmID != "")
                                    {
                                        lngMaxGroupFirmID = Convert.ToInt32(strGroupFirmID);
                                        lngMaxGroupFirmID += 1;
                                    }
                                    else
                                    {
                                        // Reached when rows already exist or the table is empty.
                                        // Either way the value is raised by one, giving 8 after an
                                        // in-table maximum of 7 and 1 after an empty table.
                                        if (lngMaxGroupFirmID.ToString() != "")
                                        {

                                            lngMaxGroupFirmID += 1;
                                        }
                                        else
                                        {
                                            lngMaxGroupFirmID = 1;
                                        }
                                    }
                                    drFinal["ID"] = Convert.ToString(lngMaxGroupFirmID);

                                }

                                // The row is added only after every derived value is set.
                                dtFinal.Rows.Add(drFinal);

                            }
                        }
                        else if (isUserAreamappingUpdate == true && (BaseTable.ToUpper().Contains("USERAREAMAPPING")))
                        {
                            // Reached when USERAREAMAPPING has no template columns of its own.
                            // Rows are built from the area column alone, with one row per pipe
                            // entry and ids padded to 15 digits.
                            string useraresstr = dtData.Rows[i1][AreaColumnName].ToString();

                            string[] isArrayData;

                            // A blank area cell still gives one row, with UserAreaId of fifteen
                            // zeros.
                            isArrayData = useraresstr.Split('|');

                            for (int rowcounter = 0; rowcounter < isArrayData.Length; rowcounter++)
                            {

                                DataRow drFinal = dtFinal.NewRow();

                                drFinal["TemplateId"] = TemplateId;
                                drFinal["SrNo"] = (i1 + 1).ToString();
                                // The sheet needs an Id column. "42" becomes "000000000000042".
                                drFinal["UserId"] = (dtData.Rows[i1]["Id"].ToString()).PadLeft(15, '0');

                                string ColumnData2 = isArrayData[rowcounter].ToString();
                                drFinal["UserAreaId"] = (ColumnData2).PadLeft(15, '0');

                                dtFinal.Rows.Add(drFinal);

                            }
                        }
                        else if (isUserAreamappingUpdate == false && (BaseTable.ToUpper().Contains("USERAREAMAPPING")))
                        {
                            // Insert mode builds rows the same way, one per pipe entry, but leaves
                            // UserId empty.
                            string useraresstr = dtData.Rows[i1][AreaColumnName].ToString();

                            string[] isArrayData;

                            isArrayData = useraresstr.Split('|');

                            for (int rowcounter = 0; rowcounter < isArrayData.Length; rowcounter++)
                            {

                                DataRow drFinal = dtFinal.NewRow();

                                drFinal["TemplateId"] = TemplateId;
                                drFinal["SrNo"] = (i1 + 1).ToString();
                                drFinal["UserId"] = "";

                                string ColumnData2 = isArrayData[rowcounter].ToString();
                                drFinal["UserAreaId"] = (ColumnData2).PadLeft(15, '0');

                                dtFinal.Rows.Add(drFinal);

                            }
                        }

                        // When the table already existed, dtFinal is that same object. A DataTable
                        // can belong to only one DataSet at a time, so it is removed and then
                        // re-added rather than added twice.
                        if (dsFinal.Tables.Contains(BaseTable))
                        {
                            dsFinal.Tables.Remove(BaseTable);
                        }

                        // Remove-and-add moves the table to the end of dsFinal.Tables. After each
                        // sheet row the targets therefore sit in dtMasterTable order behind tables
                        // added elsewhere, such as a generated ITEMBPC or MDM table.
                        dsFinal.Tables.Add(dtFinal);
                    }

                    // Runs once per sheet row, after every target has been handled for that row,
                    // so ITEMMASTER already holds this row's entry.
                    if (dsFinal.Tables.Contains("ITEMMASTER")) //with master table with detail table
                    {

                        if (dsFinal.Tables.Contains("ITEMBPC"))
                        {
                            var df1 = dsFinal.Tables["ITEMBPC"];
                            df1.CaseSensitive = false;
                            // Levels run from 1 to the UOM row count minus one. With 4 UOM rows,
                            // levels 1, 2 and 3 are ensured for this sheet row. Level 1 takes
                            // BottlePerCase from this row's ItemMaster entry and the other levels
                            // take 1.
                            for (int j = 1; j < dsLevel.Tables[0].Rows.Count; j++)
                            {
                                // SrNo and LevelId are text, so the filter compares strings. A
                                // template level written as "01" does not match 1, and a default
                                // level 1 row is then added beside it.
                                DataRow[] drPriCol = df1.Select("LevelId = '" + j.ToString() + "' and SrNo ='" + (i1 + 1) + "'");
                                // Levels the template already filled for this SrNo are left as
                                // they are. Only missing levels get default rows.
                                if (drPriCol == null || drPriCol.Length == 0)
                                {
                                    DataRow row = df1.NewRow();

                                    row["TemplateId"] = TemplateId;
                                    row["SrNo"] = (i1 + 1).ToString();
                                    row["LevelId"] = j.ToString();
                                    if (j == 1)
                                    {

                                        // ItemMaster rows are read by the sheet row index, which
                                        // relies on exactly one ItemMaster row per sheet row. A
                                        // blank BottlePerCase leaves level 1 without a row.
                                        if (!string.IsNullOrEmpty(dsFinal.Tables["ITEMMASTER"].Rows[i1]["BottlePerCase"].ToString()))
                                        {
                                            row["BPC"] = dsFinal.Tables["ITEMMASTER"].Rows[i1]["BottlePerCase"].ToString();
                                            df1.Rows.Add(row);
                                        }
                                    }
                                    else
                                    {
                                        row["BPC"] = "1";
                                        df1.Rows.Add(row);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no primary columns in the template, the whole ITEMBPC table is
                            // built here. Once it is added, later sheet rows take the branch
                            // above.
                            DataRow[] iPricolumns = dtTemplateDetails.Select("IsPrimary = 'True'");
                            // With primary columns but no ITEMBPC table, no ITEMBPC rows are
                            // built.
                            if (iPricolumns.Length == 0)
                            {
                                if (!hasItemSchema)
                                {
                                    cm = new OdbcCommand("SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = ?", conUrl);
                                    cm.Parameters.Add(new OdbcParameter("TABLE_NAME", OdbcType.NVarChar)).Value = "ITEMBPC";
                                    new OdbcDataAdapter(cm).Fill(schemaItemBpc);
                                    hasItemSchema = true;
                                }

                                // The ITEMBPC schema is fetched only once and reused on later
                                // sheet rows.
                                DataTable bpdTle = new System.Data.DataTable();
                                bpdTle.TableName = "ITEMBPC";
                                bpdTle.Columns.Add("TemplateId");
                                bpdTle.Columns.Add("SrNo");
                                for (int j = 0; j < schemaItemBpc.Rows.Count; j++)
                                {
                                    bpdTle.Columns.Add(schemaItemBpc.Rows[j]["COLUMN_NAME"].ToString());
                                }
                                // In this branch level 1 is added even when BottlePerCase is
                                // blank, with an empty BPC.
                                for (int j = 1; j < dsLevel.Tables[0].Rows.Count; j++)
                                {
                                    DataRow row = bpdTle.NewRow();
                                    row["TemplateId"] = TemplateId;
                                    row["SrNo"] = (i1 + 1).ToString();
                                    row["LevelId"] = j.ToString();
                                    if (j == 1)
                                    {
                                        row["BPC"] = dsFinal.Tables["ITEMMASTER"].Rows[i1]["BottlePerCase"].ToString();
                                    }
                                    else
                                    {
                                        row["BPC"] = "1";
                                    }
                                    bpdTle.Rows.Add(row);
                                }
                                // Once the table is added, later sheet rows find ITEMBPC and take
                                // the branch above.
                                dsFinal.Tables.Add(bpdTle);
                            }

                        }

                    }


                    // MDM rows are added only in insert mode, when CustomerMaster is imported and
                    // the setting is TRUE. This needs a USERMASTER table whose row with the same
                    // SrNo carries the BranchId.
                    if ((sOriginalIsUpdate != "" && (Convert.ToBoolean(sOriginalIsUpdate)) == false) && (dsFinal.Tables.Contains("CUSTOMERMASTER")))
                    {


                        if (ismdmapplicable.ToUpper() == "TRUE")
                        {
                            // The filter compares SrNo as text, for example SrNo = '3' for the
                            // third sheet row.
                            DataRow[] drUserR = dsFinal.Tables["USERMASTER"].Select("SrNo ='" + (i1 + 1) + "'");
                            {
                                if (drUserR != null && drUserR.Length > 0)
                                {
                                    // The cast needs BranchId to hold text. A value that was never
                                    // set is DBNull and makes the cast throw.
                                    string userbranchid = (string)drUserR[0]["BranchId"];
                                    string defaultMid;

                                    // The default MDMID is cached per branch. A branch with no
                                    // configured MDMID adds no row.
                                    if (!mdmDict.TryGetValue(userbranchid, out defaultMid))
                                    {
                                        cm = new OdbcCommand("Select MDMID from BranchDefaultMDMID where BranchId=?", conUrl);
                                        cm.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = userbranchid;
                                        defaultMid = Convert.ToString(cm.ExecuteScalar());
                                        mdmDict[userbranchid] = defaultMid;
                                    }
                                    if (!string.IsNullOrEmpty(defaultMid))
                                    {
                                        // Later sheet rows append to the existing integration
                                        // table.
                                        if (dsFinal.Tables.Contains("ZYLEMCUSTOMERMDMINTEGRATION"))
                                        {
                                            var df2 = dsFinal.Tables["ZYLEMCUSTOMERMDMINTEGRATION"];
                                            df2.CaseSensitive = false;
                                            // Only TemplateId, SrNo and MDMID are set. Other
                                            // columns stay null.
                                            DataRow drFinalTable1 = df2.NewRow();

                                            drFinalTable1["TemplateId"] = TemplateId;
                                            drFinalTable1["SrNo"] = (i1 + 1).ToString();
                                            drFinalTable1["MDMID"] = defaultMid;
                                            df2.Rows.Add(drFinalTable1);
                                        }
                                        else
                                        {
                                            // The integration table is created the first time it
                                            // is needed. Identity columns are left out, checked
                                            // one column at a time.
                                            strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = ?";
                                            cm = new OdbcCommand(strQuery, conUrl);
                                            cm.Parameters.Add(new OdbcParameter("TABLE_NAME", OdbcType.NVarChar)).Value = "ZYLEMCUSTOMERMDMINTEGRATION";
                                            GloballyDa = new OdbcDataAdapter(cm);
                                            DataSet dsBpc = new DataSet();
                                            GloballyDa.Fill(dsBpc);
                                            DataTable bpcTle = new System.Data.DataTable();
                                            bpcTle.TableName = "ZYLEMCUSTOMERMDMINTEGRATION";
                                            bpcTle.Columns.Add("TemplateId");
                                            bpcTle.Columns.Add("SrNo");
                                            for (int j = 0; j < dsBpc.Tables[0].Rows.Count; j++)
                                            {
                                                // Condition as Id column is Auto Generated
                                                strQuery = "SELECT count(*) FROM sys.identity_columns WHERE OBJECT_NAME(object_id) = ? and name = ?";
                                                cm = new OdbcCommand(strQuery, conUrl);
                                                // ODBC binds by position, so the names given here do
                                                // not matter. The first value is the table and the
                                                // second is the column.
                                                cm.Parameters.Add(new OdbcParameter("OBJECT_NAME(object_id)", OdbcType.NVarChar)).Value = "ZYLEMCUSTOMERMDMINTEGRATION";
                                                cm.Parameters.Add(new OdbcParameter("name", OdbcType.NVarChar)).Value = dsBpc.Tables[0].Rows[j]["COLUMN_NAME"].ToString();
                                                string isIdentityColumn = Convert.ToString(cm.ExecuteScalar()); //If there is Identity and No value
                                                if (isIdentityColumn == "0")
                                                {
                                                    bpcTle.Columns.Add(dsBpc.Tables[0].Rows[j]["COLUMN_NAME"].ToString());
                                                }
                                            }
                                            DataRow drBpc = bpcTle.NewRow();
                                            drBpc["TemplateId"] = TemplateId;
                                            drBpc["SrNo"] = (i1 + 1).ToString();
                                            drBpc["MDMID"] = defaultMid;

                                            bpcTle.Rows.Add(drBpc);
                                            // The new table joins dsFinal, so the next matching
                                            // sheet row takes the append branch.
                                            dsFinal.Tables.Add(bpcTle);
                                        }
                                    }
                                }

                            }

                        }
                    }


                }

            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, goes to the log.
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateImportData()", ex.ToString());
                // Any failure discards the partial result. Callers receive null instead of an
                // incomplete dataset.
                dsFinal = null;
            }
            // Callers have to check for null before posting the result.
            return dsFinal;
        }
    }
}
