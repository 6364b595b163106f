/*
 * Turns the rows of an uploaded sheet into an in-memory DataSet with one DataTable per destination
 * database table, driven by the template's column-mapping rows. CreateImportData reads the
 * template's IsUpdate flag and, in update mode, may add synthetic UserMaster mapping rows for AREA
 * and BRANCH groups. It then walks every sheet row against every distinct base table, builds each
 * table's columns from the database schema, and fills rows by per-table rules such as expanding
 * pipe-separated cells. After each sheet row it adds derived ITEMBPC rows and, in insert mode, MDM
 * rows. ReturnTemplateScaler runs the single-value template lookups with the template id bound as
 * @TemplateId.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web.UI;
using System.Linq;
using System.Data;
using System.Web.UI.WebControls;
using CommonLib.BL;
using CommonLib.DL;
using CLMaster;
using PassWordPolicyCL;
using CLTransaction;
using System.Data.SqlClient;
using Excel = Microsoft.Office.Interop.Excel;
using GrdNav;

public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
{
    #region "CreateImportQuery"
    /// <summary>
    /// This method builds the import data set from the rows of the excel sheet.
    /// </summary>
    /// <returns></returns>
    private DataSet CreateImportData(DataTable dtTemplateDetails, DataTable dtData,string TemplateId)
    {
        string strBaseTablCol = string.Empty;
        string strBaseTab = string.Empty;
        string strRefCol = string.Empty;
        string straream = string.Empty;
        string strUserColumn = string.Empty;
        string strAreaButtonColumn = string.Empty;
        string strBranchButtonColumn = string.Empty;
        string strDivisionColumn = string.Empty;
        string strRouteColumn = string.Empty;
        string strSMILEERPCODEColumn = string.Empty;
        string strOutletColumn = string.Empty;
        string re_othercol = string.Empty;
        string re_othercol2 = string.Empty;
        string groupname = string.Empty;
        DataTable dtoutReq = new DataTable();
        DataSet dsimport = new DataSet();
        DataTable dtbasetable = new DataTable();
        string strval = string.Empty;
        // The ViewState entry is only cleared here. The local counter is what the SCHEMESLABS
        // branch reads, and it holds the slab table's row count from before the current sheet row.
        ViewState["PriviousRowCountSchemeSlabs"] = string.Empty;
        int PriviousRowCountSchemeSlabs = 0;

        // Holds the template's IsUpdate value as text, or an empty string when
        // ReturnTemplateScaler finds no row or a NULL. Every test below checks for an empty string
        // before calling Convert.ToBoolean, so an empty value takes neither the update-only
        // branches nor the insert-only branch.
        string strIsupdate = "";

        try
        {
            //Columns added to changed Dataset
            dtTemplateDetails.CaseSensitive = false;
            dtoutReq.Columns.Add("TemplateId");
            dtoutReq.Columns.Add("MasterName");
            dtoutReq.Columns.Add("Query");
            // The distinct BaseTable values, in order of first appearance, become the list of
            // destination tables. The inner loop visits each of them once per sheet row, so this
            // order decides which table is processed first.
            DataView dv = dtTemplateDetails.DefaultView;
            DataTable dt1 = dv.ToTable(true, "BaseTable");

            strQuery = "select IsUpdate from zylemtemplatemaster where id=@TemplateId"; 
            // strQuery is a shared field that is reused for every lookup in this method; each
            // assignment replaces the previous query text.
            strIsupdate = ReturnTemplateScaler(strQuery, TemplateId);

            // In update mode, sheet columns grouped as AREA or BRANCH also feed UserMaster, so
            // mapping rows for that table are created here when the template has none.
            if (strIsupdate != "" && Convert.ToBoolean(strIsupdate) == true)
            {
                // dtTemplateDetails is set to case-insensitive above, so GroupId values such as
                // 'area' or 'Branch' also match this filter.
                DataRow[] drsOutlet = dtTemplateDetails.Select("GroupId = 'AREA' OR GroupId = 'BRANCH'");
                if (drsOutlet.Length > 0)
                {
                    dt1.CaseSensitive = false;
                    // Only adds UserMaster when the template has no UserMaster base table of its
                    // own, so the table is never listed twice in dt1.
                    DataRow[] checkInit = dt1.Select("BaseTable = 'UserMaster'");
                    if (checkInit.Length == 0)
                    {
                        // Appending puts UserMaster last in dt1, so for every sheet row it is
                        // processed after all the template's own tables.
                        dt1.Rows.Add("UserMaster");
                        string colName = string.Empty;

                        foreach (DataRow dr in drsOutlet)
                        {
                            DataRow Row;
                            // Each AREA or BRANCH mapping row is cloned into a UserMaster row: the
                            // identifying columns are fixed here, and every other column is copied
                            // unchanged from the source row.
                            Row = dtTemplateDetails.NewRow();
                            Row["Id"] = "1";
                            Row["TemplateMasterId"] = TemplateId;
                            Row["BaseTable"] = "UserMaster";
                            // The filter above admits only AREA and BRANCH (ignoring case), so
                            // exactly one of these two assignments runs for each cloned row.
                            if (dr["GroupId"].ToString().ToUpper() == "AREA")
                            {
                                Row["BaseTableColumn"] = "AreaId";
                            }
                            else if (dr["GroupId"].ToString().ToUpper() == "BRANCH")
                            {
                                Row["BaseTableColumn"] = "BranchId";
                            }
                            foreach (DataColumn c in dtTemplateDetails.Columns)
                            {
                                colName = c.ColumnName;
                                // The four columns set explicitly above are skipped here so the
                                // copy loop cannot overwrite them.
                                if (colName != "Id" && colName != "TemplateMasterId" && colName != "BaseTable" && colName != "BaseTableColumn")
                                {
                                    Row[colName] = dr[colName].ToString();
                                }
                            }
                            // The new rows go into the caller's dtTemplateDetails table, so the
                            // later Select on BaseTable = 'USERMASTER' returns them like any other
                            // template row.
                            dtTemplateDetails.Rows.Add(Row);
                        }
                    }
                }
            }

            // The outer loop runs once per sheet row. Every output row built for row j gets SrNo j
            // + 1; for example, the third sheet row produces rows with SrNo "3" in every table.
            for (int j = 0; j < dtData.Rows.Count; j++)
            {
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    DataRow drBaseTable;

                    // The name is upper-cased and also becomes the DataTable name in dsimport,
                    // which is why later lookups use keys such as "ITEMMASTER" and "USERMASTER".
                    strBaseTab = dt1.Rows[i][0].ToString().ToUpper();
                    // The mapping rows for this table, ordered by Sequence. The match still works
                    // against mixed-case BaseTable values because dtTemplateDetails is
                    // case-insensitive.
                    DataRow[] Adrows = dtTemplateDetails.Select("BaseTable = '" + strBaseTab + "'", " Sequence ");

                    // The column list is fetched for every sheet row, but it is only used in the
                    // else branch below, when this table is first created in dsimport.
                    strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strBaseTab + "'";
                    DataSet dsChildColumns = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    // For USERMASTER, the code looks up which sheet columns carry the AREA and
                    // BRANCH values. The results stay in these variables across iterations, and
                    // USERAREAMAPPING also reads strAreaButtonColumn, so that table depends on
                    // USERMASTER having been processed earlier.
                    if (strBaseTab.ToUpper().Trim() == "USERMASTER")
                    {
                        strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=@TemplateId and groupid='AREA'";
                        strAreaButtonColumn = ReturnTemplateScaler(strQuery, TemplateId);
                        strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=@TemplateId and groupid='BRANCH'";
                        strBranchButtonColumn = ReturnTemplateScaler(strQuery, TemplateId);
                    }

                    // Reusing the existing table means rows from all sheet rows accumulate in a
                    // single DataTable per base table.
                    if (dsimport.Tables.Contains(strBaseTab))
                    {
                        dtbasetable = dsimport.Tables[strBaseTab];
                    }
                    else
                    {
                        dtbasetable = new DataTable();
                        dtbasetable.TableName = strBaseTab.ToString();

                        // Every generated table starts with TemplateId and SrNo, followed by the
                        // database columns, so each output row can be traced back to its template
                        // and sheet row.
                        dtbasetable.Columns.Add("TemplateId");
                        dtbasetable.Columns.Add("SrNo");
                        for (int ii = 0; ii < dsChildColumns.Tables[0].Rows.Count; ii++)
                        {
                            // Counts identity columns with this table and column name. A result of
                            // "0" means the column is not an identity column.
                            strQuery = "SELECT count(*) FROM sys.identity_columns WHERE OBJECT_NAME(object_id) = '" + strBaseTab + "' and name ='" + dsChildColumns.Tables[0].Rows[ii]["COLUMN_NAME"].ToString() + "'";
                            strval = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            // The three link tables always keep every column. For other tables,
                            // identity columns are kept only in update mode. For example, an
                            // identity Id column is left out when IsUpdate is false and included
                            // when it is true.
                            if (dtbasetable.TableName.ToUpper() != "CUSTOMERLINK" && dtbasetable.TableName.ToUpper() != "SUPPLIERLINK" && dtbasetable.TableName.ToUpper() != "CUSTOMERLINKEXCEPTION")
                            {
                                if (strval == "0")
                                    dtbasetable.Columns.Add(dsChildColumns.Tables[0].Rows[ii]["COLUMN_NAME"].ToString());
                                else
                                {
                                    if(strIsupdate != "" && Convert.ToBoolean(strIsupdate) == true)
                                    { 
                                        dtbasetable.Columns.Add(dsChildColumns.Tables[0].Rows[ii]["COLUMN_NAME"].ToString());
                                    }
                                }
                            }
                            else                            
                            dtbasetable.Columns.Add(dsChildColumns.Tables[0].Rows[ii]["COLUMN_NAME"].ToString());
                        }
                    }
                    // When the template has no mapping rows for this table, no rows are added, but
                    // the table is still placed in dsimport below.
                    if (Adrows.Length >= 1)
                    {
                        // Tables whose name contains DETAILS are handled here. SCHEMEDETAILS gets
                        // its own rules inside, and every other DETAILS table gets one output row
                        // per mapped field.
                        if (strBaseTab.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow dr in Adrows)
                            {
                                strBaseTablCol = dr["ReferenceTable"].ToString();
                                strRefCol = dr["ReferenceColumn"].ToString();
                                string strClause = dr["CriteriaClause"].ToString();
                                re_othercol = dr["BaseTableColumn"].ToString();
                                // Column index 2 of the template row holds the name of the sheet
                                // column to read. Every branch below uses this value to index
                                // dtData.
                                re_othercol2 = dr[2].ToString();
                                if (!strBaseTab.ToUpper().Contains("SCHEMEDETAILS"))
                                {
                                    // One output row is created for each mapping row, holding only
                                    // that field. For example, a template with three DETAILS
                                    // mappings yields three rows for each sheet row.
                                    drBaseTable = dtbasetable.NewRow();
                                    drBaseTable["TemplateId"] = TemplateId;
                                    drBaseTable["SrNo"] = (j + 1).ToString();

                                    // When the sheet has the mapped column, the cell value is used
                                    // along with the template's GroupId. Otherwise the template's
                                    // DefaultValue is used, and GroupId takes the index-2 value
                                    // instead.
                                    if (dtData.Columns.Contains(re_othercol2.ToString())) 
                                    {
                                        drBaseTable[re_othercol] = dtData.Rows[j][re_othercol2].ToString();
                                        drBaseTable["GroupId"] = dr["GroupId"].ToString();
                                    }
                                    else
                                    {
                                        drBaseTable[re_othercol] = dr["DefaultValue"].ToString();
                                        drBaseTable["GroupId"] = re_othercol2;
                                    }
                                    dtbasetable.Rows.Add(drBaseTable);
                                }
                                else
                                {
                                    // For SCHEMEDETAILS, a blank cell produces no row at all.
                                    if (dtData.Rows[j][re_othercol2].ToString().Trim() != "")
                                    {
                                        #region columnname
                                        strRefCol = dr["ReferenceColumn"].ToString();
                                        #endregion columnname

                                        strBaseTablCol = dr["ReferenceTable"].ToString();
                                        // For SUBGROUPMASTER references, only the mapping row
                                        // whose BaseTableColumn is CONTROLID drives the expansion.
                                        // The CONTROLVALUE mapping row of the same group adds
                                        // nothing by itself.
                                        if (strBaseTablCol.ToUpper() == "SUBGROUPMASTER")
                                        {
                                            if (re_othercol.ToUpper() == "CONTROLID")
                                            {
                                                groupname = dr["GroupId"].ToString();
                                                string[] arrControls = null;
                                                string[] arrControlValues = null;
                                                string strControlIds = string.Empty;
                                                string strControlValues = string.Empty;
                                                // Finds all mapping rows of the same table and
                                                // group, so the CONTROLID and CONTROLVALUE cells of
                                                // one sheet row can be read together.
                                                DataRow[] drs = dtTemplateDetails.Select("BaseTable = '" + strBaseTab + "' and GroupId= '" + groupname + "'", " Sequence ");

                                                foreach (DataRow dr1 in drs)
                                                {
                                                    strControlIds = dr1[2].ToString();
                                                    strControlValues = dr1["BaseTableColumn"].ToString();
                                                    if (strControlValues.ToUpper() == "CONTROLID")
                                                    {
                                                        arrControls = dtData.Rows[j][strControlIds].ToString().Split('|');
                                                    }
                                                    else if (strControlValues.ToUpper() == "CONTROLVALUE")
                                                    {
                                                        arrControlValues = dtData.Rows[j][strControlIds].ToString().Split('|');
                                                    }
                                                }

                                                // Ids and values are paired by position. For
                                                // example, ids "A|B" with values "1|2" produce two
                                                // rows, (A,1) and (B,2). The value cell needs at
                                                // least as many parts as the id cell; otherwise
                                                // indexing fails and the catch below returns null.
                                                for (int zz = 0; zz < arrControls.Length; zz++)
                                                {
                                                    drBaseTable = dtbasetable.NewRow();
                                                    drBaseTable["TemplateId"] = TemplateId;
                                                    drBaseTable["SrNo"] = (j + 1).ToString();
                                                    drBaseTable["ControlValue"] = arrControlValues[zz];
                                                    drBaseTable["ControlId"] = arrControls[zz];

                                                    dtbasetable.Rows.Add(drBaseTable);
                                                }

                                            }
                                        }
                                        else
                                        {
                                            // For other references, one row is written with the
                                            // cell value in the mapped column, and ControlId is
                                            // set to the template's GroupId.
                                            strBaseTablCol = dr["BaseTableColumn"].ToString();
                                            drBaseTable = dtbasetable.NewRow();
                                            drBaseTable["TemplateId"] = TemplateId;
                                            drBaseTable["SrNo"] = (j + 1).ToString();
                                            drBaseTable[strBaseTablCol] = dtData.Rows[j][re_othercol2].ToString(); ;
                                            drBaseTable["ControlId"] = dr["GroupId"].ToString();
                                            dtbasetable.Rows.Add(drBaseTable);
                                        }
                                    }
                                }
                            }
                        }
                        else if (strBaseTab.ToUpper().Trim() == "SCHEMESLABS")
                        {
                            string strPrevVal = "";
                            // Remembers how many slab rows earlier sheet rows already created, so
                            // positional writes below land in this sheet row's slabs only.
                            PriviousRowCountSchemeSlabs = dtbasetable.Rows.Count;
                            foreach (DataRow dr in Adrows)
                            {
                                strBaseTablCol = dr["BaseTableColumn"].ToString();
                                strRefCol = dr[2].ToString();
                                strPrevVal = dtData.Rows[j][strRefCol].ToString();
                                string[] strValues = strPrevVal.Split('|');
                                for (int i1 = 0; i1 < strValues.Length; i1++)
                                {
                                    string strBaseTablVal = strValues[i1].ToString();
                                    // The LiftingQuantity mapping creates the slab rows, one per
                                    // pipe-separated part, numbered Slab 1..n. Every other slab
                                    // column writes into those rows by position. That requires the
                                    // LiftingQuantity mapping to come first in Sequence order and
                                    // the other cells to have no more parts than LiftingQuantity.
                                    if (strBaseTablCol == "LiftingQuantity")
                                    {
                                        drBaseTable = dtbasetable.NewRow();
                                        drBaseTable["TemplateId"] = TemplateId;
                                        drBaseTable["SrNo"] = (j + 1).ToString();
                                        drBaseTable["Slab"] = (i1 + 1);
                                        if (strBaseTablVal != "")
                                        {
                                            drBaseTable[strBaseTablCol] = strBaseTablVal;
                                        }
                                        else
                                        {
                                            drBaseTable[strBaseTablCol] = dr["DefaultValue"].ToString();
                                        }
                                        dtbasetable.Rows.Add(drBaseTable);
                                    }
                                    else
                                    {
                                        if (strBaseTablVal.Trim() != "")
                                        {
                                            // For example, with 6 earlier rows and LiftingQuantity
                                            // "10|20|30", rows 6 to 7 to 8 hold slabs 1 to 3. A
                                            // second cell "5||9" then writes 5 to row 6, the
                                            // default to row 7 and 9 to row 8.
                                            dtbasetable.Rows[i1 + PriviousRowCountSchemeSlabs][strBaseTablCol] = strBaseTablVal;
                                        }
                                        else
                                        {
                                            dtbasetable.Rows[i1 + PriviousRowCountSchemeSlabs][strBaseTablCol] = dr["DefaultValue"].ToString();
                                        }
                                    }

                                }

                            }
                        }
                        else if (strBaseTab.ToUpper().Contains("CUSTOMERDIVISIONSALESMAN"))
                        {
                            // Finds which sheet columns carry the user and the division, and reads
                            // the configured default salesman. These drive the defaulting and the
                            // row expansion below.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=@TemplateId and BaseTableColumn='USERID'";
                            strUserColumn = ReturnTemplateScaler(strQuery, TemplateId);
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=@TemplateId and BaseTableColumn='DivisionId'";
                            strDivisionColumn = ReturnTemplateScaler(strQuery, TemplateId);
                            strQuery = "select Name from SETTINGS where id = 'DefaultSalesmanId'";
                            string strDefaultUserID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            // A blank user cell is filled with the default salesman, and a blank
                            // division with "ALL". Both writes change dtData itself, so later
                            // tables processed for the same sheet row see the filled values.
                            if (dtData.Rows[j][strUserColumn].ToString().ToUpper().Trim() == "")
                            {
                                dtData.Rows[j][strUserColumn] = strDefaultUserID;
                            }
                            if (dtData.Rows[j][strDivisionColumn].ToString().ToUpper().Trim() == "")
                            {
                                dtData.Rows[j][strDivisionColumn] = "ALL";
                            }

                            if (dtData.Rows[j][strUserColumn].ToString().ToUpper().Trim() != "" && dtData.Rows[j][strDivisionColumn].ToString().ToUpper().Trim() != "")
                            {
                                // "ALL" expands to one row per Division entry in subgroupmaster.
                                // For example, three divisions yield three rows for the same
                                // salesman, each with a different division id.
                                if (dtData.Rows[j][strDivisionColumn].ToString().ToUpper().Trim() == "ALL")
                                {
                                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=@TemplateId and BaseTableColumn='USERID'";
                                    strUserColumn = ReturnTemplateScaler(strQuery, TemplateId);
                                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=@TemplateId and BaseTableColumn='DivisionId'";
                                    strDivisionColumn = ReturnTemplateScaler(strQuery, TemplateId);

                                    strQuery = "select id from subgroupmaster where groupid='Division'";
                                    DataSet dsDivision = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                                    // Builds a comma-terminated list of UserCode values from
                                    // fnGetUserParent for this user. FOR XML PATH('') concatenates
                                    // the codes, and SUBSTRING limits the result to 4000
                                    // characters. Single quotes in the user id are doubled before
                                    // it is put into the query.
                                    strQuery = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + dtData.Rows[j][strUserColumn].ToString().ToUpper().Trim().Replace("'", "''") + "') FOR XML PATH('')),0,4000)";
                                    string parentIdList = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                    strQuery = "select Name from usermaster where id='" + dtData.Rows[j][strUserColumn].ToString().ToUpper().Trim().Replace("'", "''") + "'";
                                    string strsalName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                    for (int d = 0; d < dsDivision.Tables[0].Rows.Count; d++)
                                    {
                                        drBaseTable = dtbasetable.NewRow();
                                        drBaseTable["TemplateId"] = TemplateId;
                                        drBaseTable["SrNo"] = (j + 1).ToString();
                                        foreach (DataRow dr in Adrows)
                                        {
                                            re_othercol = dr["BaseTableColumn"].ToString();
                                            re_othercol2 = dr[2].ToString();
                                            // Inside the ALL expansion, hidden mappings take their
                                            // default, the division column takes the current
                                            // division id, and every other mapped column copies
                                            // the sheet cell.
                                            if (Convert.ToBoolean(dr["Visible"].ToString()) == false)
                                            {
                                                drBaseTable[re_othercol] = dr["DefaultValue"].ToString();
                                            }
                                            else
                                            {
                                                if (re_othercol2 == strDivisionColumn)
                                                {
                                                    drBaseTable[re_othercol] = dsDivision.Tables[0].Rows[d][0].ToString();
                                                }
                                                else
                                                {
                                                    drBaseTable[re_othercol] = dtData.Rows[j][re_othercol2].ToString();
                                                }
                                            }
                                        }
                                        drBaseTable["ParentIdList"] = parentIdList;
                                        drBaseTable["Salesman"] = strsalName;
                                        dtbasetable.Rows.Add(drBaseTable);
                                    }
                                }
                                else if (dtData.Rows[j][strDivisionColumn].ToString().ToUpper().Contains("|"))
                                {
                                    string[] divIds = dtData.Rows[j][strDivisionColumn].ToString().Split('|');
                                    string[] userIds = dtData.Rows[j][strUserColumn].ToString().Split('|');
                                    for (int d = 0; d < divIds.Length; d++)
                                    {
                                        drBaseTable = dtbasetable.NewRow();
                                        drBaseTable["TemplateId"] = TemplateId;
                                        drBaseTable["SrNo"] = (j + 1).ToString();
                                        foreach (DataRow dr in Adrows)
                                        {
                                            re_othercol = dr["BaseTableColumn"].ToString();
                                            re_othercol2 = dr[2].ToString();
                                            if (re_othercol2 == strDivisionColumn) { drBaseTable[re_othercol] = divIds[d].ToString(); }
                                            else if (re_othercol2 == strUserColumn) { drBaseTable[re_othercol] = userIds[d].ToString(); }
                                            else { drBaseTable[re_othercol] = dtData.Rows[j][re_othercol2].ToString(); }
                                        }
                                        dtbasetable.Rows.Add(drBaseTable);
                                    }
                                }
                                else
                                {
                                    // A single division gives exactly one row, copying every
                                    // mapped cell unchanged.
                                    drBaseTable = dtbasetable.NewRow();
                                    drBaseTable["TemplateId"] = TemplateId;
                                    drBaseTable["SrNo"] = (j + 1).ToString();
                                    foreach (DataRow dr in Adrows)
                                    {
                                        re_othercol = dr["BaseTableColumn"].ToString();
                                        re_othercol2 = dr[2].ToString();
                                        drBaseTable[re_othercol] = dtData.Rows[j][re_othercol2].ToString();
                                    }
                                    dtbasetable.Rows.Add(drBaseTable);
                                }
                            }
                            else if (dtData.Rows[j][strUserColumn].ToString().ToUpper().Trim() != "")
                            {
                                drBaseTable = dtbasetable.NewRow();
                                drBaseTable["TemplateId"] = TemplateId;
                                drBaseTable["SrNo"] = (j + 1).ToString();
                                foreach (DataRow dr in Adrows)
                                {
                                    re_othercol = dr["BaseTableColumn"].ToString();
                                    re_othercol2 = dr[2].ToString();
                                    drBaseTable[re_othercol] = dtData.Rows[j][re_othercol2].ToString(); ;
                                }
                                dtbasetable.Rows.Add(drBaseTable);
                            }
                        }
                        else if (strBaseTab.ToUpper().Contains("USERAREAMAPPING"))
                        {
                            // One row is created per pipe-separated area in the area column found
                            // during the USERMASTER pass. For example, "A1|A2|A3" gives three rows
                            // that differ only in the area column.
                            string[] areaIds = dtData.Rows[j][strAreaButtonColumn].ToString().Split('|');
                            for (int a = 0; a < areaIds.Length; a++)
                            {
                                drBaseTable = dtbasetable.NewRow();
                                drBaseTable["TemplateId"] = TemplateId;
                                drBaseTable["SrNo"] = (j + 1).ToString();
                                foreach (DataRow dr in Adrows)
                                {
                                    re_othercol = dr["BaseTableColumn"].ToString();
                                    re_othercol2 = dr[2].ToString();
                                    if (re_othercol2 == strAreaButtonColumn) { drBaseTable[re_othercol] = areaIds[a].ToString(); }                                    
                                    else { drBaseTable[re_othercol] = dtData.Rows[j][re_othercol2].ToString(); }
                                }
                                dtbasetable.Rows.Add(drBaseTable);
                            }
                        }

                        else if (strBaseTab.ToUpper().Contains("ROUTEOUTLETMASTER"))
                        {

                            // When an OutletId column is mapped, one row is created per
                            // pipe-separated outlet, and a blank cell gives none. Without that
                            // mapping, each non-blank mapped cell becomes its own row that holds
                            // only that one column.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=@TemplateId and BaseTableColumn='OutletId'";
                            strOutletColumn = ReturnTemplateScaler(strQuery, TemplateId);
                            if (strOutletColumn != "")
                            {
                                if (dtData.Rows[j][strOutletColumn].ToString().Trim() != "")
                                {
                                    string[] outletIds = dtData.Rows[j][strOutletColumn].ToString().Split('|');
                                    for (int o = 0; o < outletIds.Length; o++)
                                    {
                                        drBaseTable = dtbasetable.NewRow();
                                        drBaseTable["TemplateId"] = TemplateId;
                                        drBaseTable["SrNo"] = (j + 1).ToString();
                                        foreach (DataRow dr in Adrows)
                                        {
                                            re_othercol = dr["BaseTableColumn"].ToString();
                                            re_othercol2 = dr[2].ToString();
                                            if (re_othercol2 == strOutletColumn) { drBaseTable[re_othercol] = outletIds[o].ToString(); }
                                            else { drBaseTable[re_othercol] = dtData.Rows[j][re_othercol2].ToString(); }
                                        }
                                        dtbasetable.Rows.Add(drBaseTable);
                                    }
                                }
                            }
                            else
                            {
                                foreach (DataRow dr in Adrows)
                                {
                                    re_othercol2 = dr[2].ToString();
                                    if (dtData.Rows[j][re_othercol2].ToString().Trim() != "")
                                    {                                       
                                        drBaseTable = dtbasetable.NewRow();
                                        drBaseTable["TemplateId"] = TemplateId;
                                        drBaseTable["SrNo"] = (j + 1).ToString();
                                        re_othercol = dr["BaseTableColumn"].ToString();
                                        drBaseTable[re_othercol] = dtData.Rows[j][re_othercol2].ToString(); ;
                                        dtbasetable.Rows.Add(drBaseTable);
                                    }
                                }
                            }
                        }
                        else if (strBaseTab.ToUpper() == "ROUTEAREAMAPPING")
                        {
                            // Same expansion keyed on the RouteAreaId column. If that column is
                            // not mapped, the table receives no rows for this sheet row.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=@TemplateId and BaseTableColumn='RouteAreaId'";
                            strRouteColumn = ReturnTemplateScaler(strQuery, TemplateId);
                            if (strRouteColumn != "")
                            {
                                string[] outletIds = dtData.Rows[j][strRouteColumn].ToString().Split('|');
                                for (int o = 0; o < outletIds.Length; o++)
                                {
                                    drBaseTable = dtbasetable.NewRow();
                                    drBaseTable["TemplateId"] = TemplateId;
                                    drBaseTable["SrNo"] = (j + 1).ToString();
                                    foreach (DataRow dr in Adrows)
                                    {
                                        re_othercol = dr["BaseTableColumn"].ToString();
                                        re_othercol2 = dr[2].ToString();
                                        if (re_othercol2 == strRouteColumn) { drBaseTable[re_othercol] = outletIds[o].ToString(); }
                                        else { drBaseTable[re_othercol] = dtData.Rows[j][re_othercol2].ToString(); }
                                    }
                                    dtbasetable.Rows.Add(drBaseTable);
                                }
                            }
                        }
                        else if (strBaseTab.ToUpper() == "SMILESERVICEERPCODEMAPPING")
                        {
                            // This lookup has no column filter, so ExecuteScalar returns the
                            // columnName from the first row the query yields. That column's value
                            // is zero-padded to 15 characters; for example, "123" becomes
                            // "000000000000123".
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=@TemplateId";
                            strSMILEERPCODEColumn = ReturnTemplateScaler(strQuery, TemplateId);
                            if (strSMILEERPCODEColumn != "")
                            {
                                string SmileerpCode = dtData.Rows[j][strSMILEERPCODEColumn].ToString();
                                drBaseTable = dtbasetable.NewRow();
                                drBaseTable["TemplateId"] = TemplateId;
                                drBaseTable["SrNo"] = (j + 1).ToString();
                                foreach (DataRow dr in Adrows)
                                {
                                    re_othercol = dr["BaseTableColumn"].ToString();
                                    re_othercol2 = dr[2].ToString();
                                    if (re_othercol2 == strSMILEERPCODEColumn) { drBaseTable[re_othercol] = SmileerpCode.ToString().PadLeft(15, '0'); }
                                    else { drBaseTable[re_othercol] = dtData.Rows[j][re_othercol2].ToString(); }
                                }
                                dtbasetable.Rows.Add(drBaseTable);
                            }
                        }
                        else
                        {
                            // Default rule for all other tables: one row per sheet row. A hidden
                            // mapping or a blank cell takes the template's DefaultValue; otherwise
                            // the cell value is copied.
                            drBaseTable = dtbasetable.NewRow();
                            drBaseTable["TemplateId"] = TemplateId;
                            drBaseTable["SrNo"] = (j + 1).ToString();
                            foreach (DataRow dr in Adrows)
                            {
                                re_othercol = dr["BaseTableColumn"].ToString();
                                re_othercol2 = dr[2].ToString();
                                if (Convert.ToBoolean(dr["Visible"].ToString()) == false || dtData.Rows[j][re_othercol2].ToString().Trim() == "")
                                {
                                    drBaseTable[re_othercol] = dr["DefaultValue"].ToString();
                                }
                                else
                                {
                                    string strDirectColVal = dtData.Rows[j][re_othercol2].ToString();
                                    // Single quotes are doubled only in values that contain a
                                    // comma. For example, "a'b,c" becomes "a''b,c", while "a'b" is
                                    // copied unchanged.
                                    if (strDirectColVal.Contains(','))
                                    {
                                        strDirectColVal = strDirectColVal.Replace("'", "''");
                                    }
                                    drBaseTable[re_othercol] = strDirectColVal;
                                }
                                // ITEMBPC rows take their LevelId from the mapping's GroupId. The
                                // last mapping row processed sets the final value.
                                if (strBaseTab.ToUpper().Contains("ITEMBPC"))
                                    drBaseTable["LevelId"] = dr["GroupId"].ToString();

                            }
                            if (strBaseTab.ToUpper().Trim() == "USERMASTER")
                            {
                                if (strAreaButtonColumn != "")
                                {
                                    // Only the part before the first "|" is used, padded to 15
                                    // characters. For example, "12|34" gives "000000000000012".
                                    // This needs the USERMASTER table to have an AreaId column.
                                    if (dtData.Rows[j][strAreaButtonColumn].ToString().Contains("|") == true)
                                    {
                                        straream = dtData.Rows[j][strAreaButtonColumn].ToString();
                                        straream = straream.Substring(0, straream.IndexOf("|"));
                                        drBaseTable["AreaId"] = straream.PadLeft(15, '0');
                                    }
                                    else
                                        drBaseTable["AreaId"] = dtData.Rows[j][strAreaButtonColumn].ToString().PadLeft(15, '0');
                                }
                                if (strBranchButtonColumn != "")
                                {
                                    drBaseTable["BranchId"] = dtData.Rows[j][strBranchButtonColumn].ToString().PadLeft(15, '0');
                                }
                                // When Type is still blank, it is set from the first of
                                // CUSTOMERMASTER, DISTRIBUTORMASTER or SUPPLIERMASTER found in dt1
                                // order. If none of them is present, Type stays blank.
                                if (drBaseTable["Type"].ToString().Trim() == "")
                                {
                                    for (int i1 = 0; i1 < dt1.Rows.Count; i1++)
                                    {
                                        if (dt1.Rows[i1][0].ToString().ToUpper() == "CUSTOMERMASTER")
                                        {
                                            drBaseTable["Type"] = "4";
                                            break;
                                        }
                                        else if (dt1.Rows[i1][0].ToString().ToUpper() == "DISTRIBUTORMASTER")
                                        {
                                            drBaseTable["Type"] = "3";
                                            break;
                                        }
                                        else if (dt1.Rows[i1][0].ToString().ToUpper() == "SUPPLIERMASTER")
                                        {
                                            drBaseTable["Type"] = "5";
                                            break;
                                        }
                                    }
                                }
                            }
                            if (strBaseTab.ToUpper().Trim() == "ITEMMASTER")
                            {
                                // DisplayOrder is the database maximum plus one, or 1 when the
                                // query yields an empty string. For example, a maximum of 41 gives
                                // "42". The maximum is read from the database rather than from
                                // rows built here, so every ITEMMASTER row in one call gets the
                                // same value.
                                strQuery = "SELECT MAX(DISPLAYORDER) FROM ITEMMASTER";
                                string strDisplayOrderVal = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                int niDisplayOrderVal = 1;
                                if (strDisplayOrderVal != "")
                                {
                                    niDisplayOrderVal = Convert.ToInt32(strDisplayOrderVal);
                                    niDisplayOrderVal++;
                                }
                                else
                                {
                                    niDisplayOrderVal = 1;
                                }
                                drBaseTable["DisplayOrder"] = Convert.ToString(niDisplayOrderVal);
                            }
                            // AREATREE gets DisplayOrder the same way as ITEMMASTER. Its LevelId
                            // is the parent area's levelid plus one, padded to 10 characters; for
                            // example, a parent at level 2 gives "0000000003".
                            if (strBaseTab.ToUpper().Trim() == "AREATREE")
                            {
                                strQuery = "SELECT MAX(DISPLAYORDER) FROM AREATREE";
                                string strDisplayOrderVal = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                int niDisplayOrderVal = 1;
                                if (strDisplayOrderVal != "")
                                {
                                    niDisplayOrderVal = Convert.ToInt32(strDisplayOrderVal);
                                    niDisplayOrderVal++;
                                }
                                else
                                {
                                    niDisplayOrderVal = 1;
                                }
                                drBaseTable["DisplayOrder"] = Convert.ToString(niDisplayOrderVal);
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=@TemplateId and BaseTableColumn='ParentId'";
                                string ParentColumn = ReturnTemplateScaler(strQuery, TemplateId);
                                strQuery = "select levelid + 1 from areatree where areaid='" + dtData.Rows[j][ParentColumn].ToString().Replace("'", "''") + "'";
                                string levelId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                levelId = levelId.PadLeft(10, '0');
                                drBaseTable["LevelId"] = levelId;
                            }

                            if (strBaseTab.ToUpper().Trim() == "OUTLETS")
                            {
                                // Copies the sheet-mapped Outletclass and Outlettype values into
                                // the id columns, so both column pairs hold the same value.
                                drBaseTable["OutletClassificationId"] = drBaseTable["Outletclass"];
                                drBaseTable["OutletTypeId"] = drBaseTable["Outlettype"];
                            }

                            dtbasetable.Rows.Add(drBaseTable);
                        }
                    }

                    // Removing and re-adding the table keeps exactly one entry per table name. For
                    // a table that already exists, this puts the same instance back, now at the
                    // end of the Tables collection.
                    if (dsimport.Tables.Contains(strBaseTab)) { dsimport.Tables.Remove(strBaseTab); }
                    dsimport.Tables.Add(dtbasetable);
                }

                // Runs once per sheet row, after every base table, and derives bottle-per-case
                // rows from the ITEMMASTER row just built. It relies on ITEMMASTER holding exactly
                // one row per sheet row, so that Rows[j] is the current one.
                if (dsimport.Tables.Contains("ITEMMASTER"))
                {
                    // The loop below starts at 1 and stops before Count. For example, four UOM
                    // rows without a formula give levels 1, 2 and 3.
                    DataSet dsBottlePerCase = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");
                    if (dsimport.Tables.Contains("ITEMBPC"))
                    {
                        DataTable dtbpc = dsimport.Tables["ITEMBPC"];
                        DataRow[] dr = null;
                        dtbpc.CaseSensitive = false;
                        for (int i = 1; i < dsBottlePerCase.Tables[0].Rows.Count; i++)
                        {
                            // Levels the template already supplied for this sheet row are skipped,
                            // so explicit ITEMBPC rows are never duplicated.
                            dr = dtbpc.Select("LevelId = '" + i.ToString() + "' and SrNo ='" + (j + 1) + "'");
                            if (dr == null || dr.Length == 0)
                            {
                                DataRow drBaseTable = dtbpc.NewRow();
                                drBaseTable["TemplateId"] = TemplateId;
                                drBaseTable["SrNo"] = (j + 1).ToString();
                                drBaseTable["LevelId"] = i.ToString();
                                if (i == 1)
                                {
                                    // Level 1 gets BottlePerCase from the item row and is added
                                    // only when that value is non-empty. Higher levels always get
                                    // BPC "1".
                                    if (!string.IsNullOrEmpty(dsimport.Tables["ITEMMASTER"].Rows[j]["BottlePerCase"].ToString()))
                                    {
                                        drBaseTable["BPC"] = dsimport.Tables["ITEMMASTER"].Rows[j]["BottlePerCase"].ToString();
                                        dtbpc.Rows.Add(drBaseTable);
                                    }
                                }
                                else
                                {
                                    drBaseTable["BPC"] = "1";
                                    dtbpc.Rows.Add(drBaseTable);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The ITEMBPC table is generated only when no template row is marked
                        // IsPrimary 'True'. Once added, later sheet rows find ITEMBPC in dsimport
                        // and take the branch above instead.
                        DataRow[] drItemBPC = dtTemplateDetails.Select("IsPrimary = 'True'");
                        if (drItemBPC.Length == 0)
                        {

                            #region bpc entry
                            strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'ITEMBPC'";
                            DataSet dsItemBPCColumns = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                            DataTable dtbpc = new DataTable();
                            dtbpc.TableName = "ITEMBPC";
                            dtbpc.Columns.Add("TemplateId");
                            dtbpc.Columns.Add("SrNo");
                            // Unlike the base tables, every ITEMBPC schema column is added here,
                            // with no identity check.
                            for (int ii = 0; ii < dsItemBPCColumns.Tables[0].Rows.Count; ii++)
                            {
                                dtbpc.Columns.Add(dsItemBPCColumns.Tables[0].Rows[ii]["COLUMN_NAME"].ToString());
                            }
                            for (int i = 1; i < dsBottlePerCase.Tables[0].Rows.Count; i++)
                            {
                                DataRow drBaseTable = dtbpc.NewRow();
                                drBaseTable["TemplateId"] = TemplateId;
                                drBaseTable["SrNo"] = (j + 1).ToString();
                                drBaseTable["LevelId"] = i.ToString();
                                if (i == 1)
                                {
                                    drBaseTable["BPC"] = dsimport.Tables["ITEMMASTER"].Rows[j]["BottlePerCase"].ToString();
                                }
                                else
                                {
                                    drBaseTable["BPC"] = "1";
                                }
                                dtbpc.Rows.Add(drBaseTable);
                            }
                            dsimport.Tables.Add(dtbpc);
                            #endregion
                        }
                    }
                }

                // Insert mode only. When a customer import runs with the ISMDMAPPLICABLE setting
                // set to TRUE, an MDM row is added for each sheet row whose USERMASTER row
                // resolves to a branch that has a default MDMID.
                if (strIsupdate != "" && Convert.ToBoolean(strIsupdate) == false)
                {
                    if (dsimport.Tables.Contains("CUSTOMERMASTER"))
                    {
                        strQuery = "select name from settings where id ='ISMDMAPPLICABLE'";
                        string strval1 = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (strval1.ToUpper() == "TRUE")
                        {
                            // Assumes dsimport already holds a USERMASTER table and matches it by
                            // SrNo. The direct string cast needs BranchId to have been set,
                            // because a DBNull value throws and sends control to the catch.
                            DataTable dt = dsimport.Tables["USERMASTER"];
                            DataRow[] userRow = dt.Select("SrNo ='" + (j + 1) + "'");
                            if (userRow != null && userRow.Length > 0)
                            {
                                string branchid = (string)userRow[0]["BranchId"];
                                strQuery = "Select MDMID from BranchDefaultMDMID where BranchId='" + branchid.Replace("'", "''") + "'";
                                string mdmid = objGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strQuery);

                                if (!string.IsNullOrEmpty(mdmid))
                                {
                                    // The first sheet row that needs an MDM row creates the table
                                    // from the schema. Later rows append to the same table.
                                    if (dsimport.Tables.Contains("ZYLEMCUSTOMERMDMINTEGRATION"))
                                    {
                                        DataTable dt2 = dsimport.Tables["ZYLEMCUSTOMERMDMINTEGRATION"];
                                        dt2.CaseSensitive = false;
                                        DataRow drBaseTable1 = dt2.NewRow();
                                        drBaseTable1["TemplateId"] = TemplateId;
                                        drBaseTable1["SrNo"] = (j + 1).ToString();
                                        drBaseTable1["MDMID"] = mdmid;
                                        dt2.Rows.Add(drBaseTable1);
                                    }
                                    else
                                    {
                                        strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'ZYLEMCUSTOMERMDMINTEGRATION'";
                                        DataSet dsItemBPCColumns = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                        DataTable dt2 = new DataTable();
                                        dt2.TableName = "ZYLEMCUSTOMERMDMINTEGRATION";
                                        dt2.Columns.Add("TemplateId");
                                        dt2.Columns.Add("SrNo");
                                        // As with base tables in insert mode, identity columns are
                                        // left out of the generated MDM table.
                                        for (int ii = 0; ii < dsItemBPCColumns.Tables[0].Rows.Count; ii++)
                                        {
                                            strQuery = "SELECT count(*) FROM sys.identity_columns WHERE OBJECT_NAME(object_id) = 'ZYLEMCUSTOMERMDMINTEGRATION' and name ='" + dsItemBPCColumns.Tables[0].Rows[ii]["COLUMN_NAME"].ToString() + "'";
                                            strval = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                            if (strval == "0")
                                                dt2.Columns.Add(dsItemBPCColumns.Tables[0].Rows[ii]["COLUMN_NAME"].ToString());
                                        }
                                        DataRow drBaseTable1 = dt2.NewRow();
                                        drBaseTable1["TemplateId"] = TemplateId;
                                        drBaseTable1["SrNo"] = (j + 1).ToString();
                                        drBaseTable1["MDMID"] = mdmid;
                                        dt2.Rows.Add(drBaseTable1);
                                        dsimport.Tables.Add(dt2);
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
            // Any failure is logged, and the method returns null instead of a partial data set, so
            // callers must treat null as a failed import build.
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateImportQuery()", ex.ToString());
            dsimport = null;
        }
        return dsimport;
    }

    private static string ReturnTemplateScaler(string query, string templateId)
    {
        using (SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (SqlCommand cmd = new SqlCommand(query, con))
        {
            // AddWithValue infers the parameter type from the .NET string, so the id is sent as an
            // nvarchar value.
            cmd.Parameters.AddWithValue("@TemplateId", (object)templateId ?? DBNull.Value);
            con.Open();
            object result = cmd.ExecuteScalar();
            // ExecuteScalar gives null when no row comes back and DBNull for a NULL column. Both
            // become an empty string, which callers test with != "".
            return (result == null || result == DBNull.Value) ? string.Empty : result.ToString();
        }
    }
    #endregion
}
