/*
 * Turns spreadsheet-style import rows into a DataSet of staging tables, one per base table named
 * in a template's column mappings. For every row of dtData and every distinct base table, it
 * builds or reuses a DataTable whose columns are TemplateId, SrNo and the table's database
 * columns, then adds one or more rows by rules keyed on the table name. Mapping tables fan
 * '|'-separated cells out into several rows, scheme slabs line up pieces by position, and plain
 * masters get one row filled with defaults and derived fields. After each data row, ITEMBPC level
 * rows and MDM integration rows are added from the tables already built, and SrNo (the one-based
 * data row number) ties rows across tables. The method reads the class-level strTemplateMasterID,
 * writes the class-level strQuery, and returns null after logging if anything throws.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class SelsalixTemplate : System.Web.UI.Page
{
    /// <summary>
    /// Returns the staging DataSet, whose table names are the upper-cased base table names.
    /// dtTemplateDetails must have BaseTable, BaseTableColumn, GroupId, Sequence, Visible,
    /// DefaultValue, ReferenceTable and IsPrimary, with the dtData column name at index 2. It is
    /// changed in place: it is made case-insensitive, and in master-id mode it gains UserMaster
    /// rows. dtData cells are looked up by those names, so a mapping to a column dtData lacks
    /// throws and ends in a null result.
    /// </summary>
    private static DataSet CreateImportData(DataTable dtTemplateDetails, DataTable dtData, String TemplateId)
    {
        String strBaseTable = String.Empty;
        String strBaseTableColumns = String.Empty;
        String strColumn = String.Empty;
        String strBranchColumn = String.Empty;
        String strAreaColumn = String.Empty;
        String strUserIdColumn = String.Empty;
        String strDivisionIdColumn = String.Empty;
        String strOutletIdColumn = String.Empty;
        String strRouteAreaIdColumn = String.Empty;
        
        GenClass objGen = new GenClass();
        Export objExport = new Export();
        DataTable dtDuplicateTable = new DataTable();
        // Collects one table per base table across all data rows; this is the value returned.
        DataSet dstempset = new DataSet();
        DataTable dtbase = new DataTable();
        String ColumnName = String.Empty;

        // Clears this session entry on every call. It runs before the try block, so it needs a
        // live HTTP request, and a failure here reaches the caller instead of the log.
        HttpContext.Current.Session["PriviousRowCountSchemeSlabs"] = String.Empty;


        int PreviousRowCount = 0;
        String DESIGNATIONENABLED = "";
        String strGroupId = string.Empty;
        String strBaseTableColumn = string.Empty;
        try
        {

            // Lets the Select filters below match BaseTable and GroupId values in any case, which
            // matters because base table names are upper-cased before they go into filters.
            dtTemplateDetails.CaseSensitive = false;

            //For Duplicate Table
            dtDuplicateTable.Columns.Add("TemplateId");
            dtDuplicateTable.Columns.Add("MasterName");
            dtDuplicateTable.Columns.Add("Query");

            //For actual DataTable
            DataView view1 = dtTemplateDetails.DefaultView;
            // Distinct base tables in first-seen order of the template rows. This order sets the
            // processing order for each data row and which of CUSTOMERMASTER, DISTRIBUTORMASTER or
            // SUPPLIERMASTER decides a user's Type.
            DataTable dtbase1 = view1.ToTable(true, "BaseTable");

            // A non-empty class-level strTemplateMasterID turns on master-id mode. That mode adds
            // UserMaster area and branch mappings, keeps identity columns in the staging schemas
            // and skips the MDM step.
            if (!String.IsNullOrEmpty(strTemplateMasterID))
            {
                DESIGNATIONENABLED = "True";
            }
            if (DESIGNATIONENABLED != "" && Convert.ToBoolean(DESIGNATIONENABLED))
            {

                // Template rows grouped as AREA or BRANCH are the ones whose values must also land
                // on UserMaster.
                DataRow[] dtTDB = dtTemplateDetails.Select("GroupId = 'AREA' OR GroupId = 'BRANCH'");

                if (dtTDB.Length > 0)
                {
                    dtbase1.CaseSensitive = false;
                    // Runs only when the template has no UserMaster mapping of its own; otherwise
                    // the existing UserMaster mappings are used unchanged.
                    DataRow[] dtn = dtbase1.Select("BaseTable = 'UserMaster'");
                    if (dtn.Length == 0)
                    {
                        // Added to the distinct list too, first, so the loop below visits
                        // UserMaster (and looks up its area column) before the other tables.
                        DataRow drUserMaster = dtbase1.NewRow();
                        drUserMaster[0] = "UserMaster";
                        dtbase1.Rows.InsertAt(drUserMaster, 0);
                        string columnName = string.Empty;
                        foreach (DataRow dr in dtTDB)
                        {
                            // Clones each AREA or BRANCH mapping into a UserMaster mapping. Id,
                            // TemplateMasterId, BaseTable and BaseTableColumn are set here, and
                            // every other column, including the data-column name at index 2 and
                            // Sequence, is copied, so the clone reads the same spreadsheet column.
                            DataRow drTDB = dtTemplateDetails.NewRow();
                            drTDB["Id"] = "1";
                            drTDB["TemplateMasterId"] = TemplateId;
                            drTDB["BaseTable"] = "UserMaster";
                            // Because of the filter above, GroupId here is AREA or BRANCH in some
                            // casing, so BaseTableColumn is always set to one of the two.
                            if (dr["GroupId"].ToString().ToUpper() == "AREA")
                            {
                                drTDB["BaseTableColumn"] = "AreaId";
                            }
                            else if (dr["GroupId"].ToString().ToUpper() == "BRANCH")
                            {
                                drTDB["BaseTableColumn"] = "BranchId";
                            }
                            
                            foreach (DataColumn dc in dtTemplateDetails.Columns)
                            {
                                columnName = dc.ColumnName;
                                if (columnName != "Id" && columnName != "TemplateMasterId" && columnName != "BaseTable" && columnName != "BaseTableColumn")
                                {
                                    drTDB[columnName] = dr[columnName].ToString();
                                }
                            }
                            // Appending to dtTemplateDetails does not change dtTDB, which is an
                            // array returned by Select before the loop.
                            dtTemplateDetails.Rows.Add(drTDB);
                        }
                    }
                }
            }


            // Outer loop over data rows; k + 1 becomes SrNo on every staged row, so sheet row 3 is
            // SrNo 3 in every table.
            for (int k = 0; k < dtData.Rows.Count; k++)
            {
                for (int j = 0; j < dtbase1.Rows.Count; j++)
                {

                    // Upper-cased here, so every later name test and the DataSet table name use
                    // the upper-case form.
                    strBaseTable = dtbase1.Rows[j][0].ToString().ToUpper();

                    // Mappings for this table, sorted by Sequence. Branches below rely on this
                    // order; for example, SCHEMESLABS needs the LiftingQuantity mapping before the
                    // columns that fill its rows.
                    DataRow[] dr = dtTemplateDetails.Select("BaseTable = '" + strBaseTable + "'", " Sequence ");

                    // Determin Column Data Type
                    strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strBaseTable.Replace("'", "''") + "'";
                    // Column metadata for the base table, fetched again for each data row. Only
                    // its COLUMN_NAME values are used, to build the staging schema the first time
                    // this table is met.
                    DataSet dsColumndata = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    // Area and branch data-column names come from the stored template, not from
                    // dtTemplateDetails. They stay in these locals for later tables such as
                    // USERAREAMAPPING, in this and later data rows.
                    if (strBaseTable.ToUpper().Trim() == "USERMASTER")
                    {
                        strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId.Replace("'", "''") + "' and groupid='AREA'";
                        strAreaColumn = Convert.ToString(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));

                        strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId.Replace("'", "''") + "' and groupid='BRANCH'";
                        strBranchColumn = Convert.ToString(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));
                    }

                    // From the second data row on, the table built earlier is reused, so all rows
                    // of one base table collect in a single DataTable.
                    if (dstempset.Tables.Contains(strBaseTable))
                    {
                        dtDuplicateTable = dstempset.Tables[strBaseTable];
                    }
                    else
                    {
                        // First sight of this base table: TemplateId and SrNo come first, then the
                        // database columns in INFORMATION_SCHEMA order.
                        dtDuplicateTable = new DataTable();
                        dtDuplicateTable.TableName = strBaseTable;
                        dtDuplicateTable.Columns.Add("TemplateId");
                        dtDuplicateTable.Columns.Add("SrNo");
                        //For actual DataTable

                        for (int l = 0; l < dsColumndata.Tables[0].Rows.Count; l++)
                        {
                            #region
                            //Determin Column is identity or not
                            strQuery = "SELECT count(*) FROM sys.identity_columns WHERE OBJECT_NAME(object_id) = " +
                                        "'" + strBaseTable.Replace("'", "''") + "'" + " and name " +
                                        "=" + "'" + dsColumndata.Tables[0].Rows[l]["COLUMN_NAME"].ToString().Replace("'", "''") + "'";
                            // The text result is compared with "0" below; a count of 0 from
                            // sys.identity_columns means the column is not an identity column.
                            ColumnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            // CUSTOMERLINK and CUSTOMERLINKEXCEPTION take every database column,
                            // identity or not.
                            if (dtDuplicateTable.TableName.ToUpper() != "CUSTOMERLINK" && dtDuplicateTable.TableName.ToUpper() != "CUSTOMERLINKEXCEPTION")
                            {
                                if (ColumnName == "0")//if it is not a identity column
                                {
                                    dtDuplicateTable.Columns.Add(dsColumndata.Tables[0].Rows[l]["COLUMN_NAME"].ToString());

                                }
                                else if (DESIGNATIONENABLED != "" && Convert.ToBoolean(DESIGNATIONENABLED))
                                {
                                    // Identity columns are kept only in master-id mode; in the
                                    // other mode they are left out of the staging table.
                                    dtDuplicateTable.Columns.Add(dsColumndata.Tables[0].Rows[l]["COLUMN_NAME"].ToString());
                                }
                            }
                            else
                            {
                                dtDuplicateTable.Columns.Add(dsColumndata.Tables[0].Rows[l]["COLUMN_NAME"].ToString());
                            }
                            #endregion
                        }

                    }



                    #region foreach column
                    // With no mappings for this table no row is added, but the empty table is
                    // still registered in the DataSet below.
                    if (dr.Length >= 1)
                    {
                        // Any name containing DETAILS, SCHEMEDETAILS included, is handled here and
                        // never reaches the later branches.
                        if (strBaseTable.ToUpper().Contains("DETAILS"))
                        {
                            #region Supply Location Details & Grade Details etc
                            foreach (DataRow dr2 in dr)
                            {
                                dr2["ReferenceTable"].ToString();
                                dr2["ReferenceColumn"].ToString();
                                dr2["CriteriaClause"].ToString();
                                strBaseTableColumn = Convert.ToString(dr2["BaseTableColumn"]);
                                // Index 2 of a template row holds the dtData column name; the
                                // other branches compare it with columnName values read from the
                                // stored template.
                                strGroupId = Convert.ToString(dr2[2]);
                                if (!strBaseTable.ToUpper().Contains("SCHEMEDETAILS"))
                                {
                                    // Other DETAILS tables get one staged row per mapping per data
                                    // row, each holding just that mapping's value; blank cells are
                                    // still staged.
                                    DataRow drNewRow = dtDuplicateTable.NewRow();
                                    drNewRow["TemplateId"] = TemplateId;
                                    drNewRow["SrNo"] = k + 1;
                                    // The mapped column gets the raw cell text, and GroupId
                                    // records which mapping produced it, so the staging table
                                    // needs a GroupId column.
                                    drNewRow[strBaseTableColumn] = dtData.Rows[k][strGroupId].ToString();
                                    drNewRow["GroupId"] = dr2["GroupId"].ToString();
                                    dtDuplicateTable.Rows.Add(drNewRow);
                                }
                                else
                                {

                                    // For SCHEMEDETAILS a blank cell stages nothing.
                                    if (dtData.Rows[k][strGroupId].ToString().Trim() != "")
                                    {
                                        dr2["ReferenceColumn"].ToString();
                                        String strReferenceTable = Convert.ToString(dr2["ReferenceTable"]);

                                        if (strReferenceTable.ToUpper() == "SUBGROUPMASTER")
                                        {
                                            // Only the CONTROLID mapping of a SUBGROUPMASTER group
                                            // starts the expansion. The group's CONTROLVALUE
                                            // mapping is read inside it and adds no rows of its
                                            // own.
                                            if (strBaseTableColumn.ToUpper() == "CONTROLID")
                                            {
                                                string strGroupid = dr2["GroupId"].ToString();
                                                String[] strControlId = null, strControlValue = null;
                                                string strbaseColumnBAse = string.Empty, strbaseColumn = string.Empty;
                                                // Finds the ControlId and ControlValue mappings that
                                                // share this GroupId, so their cells can be split
                                                // together.
                                                DataRow[] drBase = dtTemplateDetails.Select("BaseTable = '" + strBaseTable + "' and GroupId= '" + strGroupid + "'", " Sequence ");
                                                foreach (DataRow drSUb in drBase)
                                                {
                                                    strbaseColumnBAse = drSUb[2].ToString();
                                                    strbaseColumn = drSUb["BaseTableColumn"].ToString();
                                                    if (strbaseColumn.ToUpper() == "CONTROLID")
                                                    {
                                                        strControlId = dtData.Rows[k][strbaseColumnBAse].ToString().Split('|');
                                                    }
                                                    else if (strbaseColumn.ToUpper() == "CONTROLVALUE")
                                                    {
                                                        strControlValue = dtData.Rows[k][strbaseColumnBAse].ToString().Split('|');
                                                    }
                                                }
                                                // Pairs pieces by position: ControlId cell "A|B"
                                                // with ControlValue cell "1|2" gives rows (A,1) and
                                                // (B,2). The ControlValue cell needs at least as
                                                // many pieces as the ControlId cell.
                                                for (int i = 0; i < strControlId.Length; i++)
                                                {
                                                    DataRow drNewRow1 = dtDuplicateTable.NewRow();
                                                    drNewRow1["TemplateId"] = TemplateId;
                                                    drNewRow1["SrNo"] = k + 1;
                                                    drNewRow1["ControlValue"] = strControlValue[i];
                                                    drNewRow1["ControlId"] = strControlId[i];
                                                    dtDuplicateTable.Rows.Add(drNewRow1);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Any other SCHEMEDETAILS mapping stages one row whose
                                            // ControlId is the mapping's GroupId.
                                            DataRow drNewRow1 = dtDuplicateTable.NewRow();
                                            drNewRow1["TemplateId"] = TemplateId;
                                            drNewRow1["SrNo"] = k + 1;
                                            drNewRow1[strBaseTableColumn] = dtData.Rows[k][strGroupId].ToString();
                                            drNewRow1["ControlId"] = dr2["GroupId"].ToString();
                                            dtDuplicateTable.Rows.Add(drNewRow1);
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                        else if (strBaseTable.ToUpper().Trim().ToUpper() == "SCHEMESLABS")
                        {
                            #region Scheme Slabs

                            String strExcelData = "";

                            // Rows already staged for earlier data rows. The non-LiftingQuantity
                            // pieces of this data row are written at PreviousRowCount plus the
                            // piece index.
                            PreviousRowCount = dtDuplicateTable.Rows.Count;

                            foreach (DataRow dr2 in dr)
                            {
                                strBaseTableColumns = dr2["BaseTableColumn"].ToString();
                                strColumn = dr2[2].ToString();
                                strExcelData = dtData.Rows[k][strColumn].ToString();

                                // A cell "100|200|300" gives three pieces, one per slab; a cell
                                // without '|' gives one.
                                String[] strMultiData = strExcelData.Split('|');
                                for (int l = 0; l < strMultiData.Length; l++)
                                {
                                    String strData = strMultiData[l].ToString();
                                    // Exact, case-sensitive match. The LiftingQuantity mapping
                                    // creates the slab rows and must come first by Sequence, since
                                    // the other mappings only fill rows that already exist.
                                    if (strBaseTableColumns == "LiftingQuantity")
                                    {
                                        #region Add New Rows

                                        DataRow drNewRow = dtDuplicateTable.NewRow();
                                        drNewRow["TemplateId"] = TemplateId;
                                        drNewRow["SrNo"] = k + 1;

                                        // Slab is the one-based piece position, so "100|200|300"
                                        // yields slabs 1, 2 and 3 for this SrNo.
                                        drNewRow["Slab"] = (l + 1);

                                        // A blank piece creates no row.
                                        if (strData != "")
                                        {
                                            drNewRow[strBaseTableColumns] = strData;
                                            dtDuplicateTable.Rows.Add(drNewRow);
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        #region Add new ref Rows
                                        if (strData.Trim() != "")
                                        {
                                            // Piece l goes to the l-th row added for this data
                                            // row. With 5 rows from earlier data rows and pieces
                                            // "x|y|z", rows at index 5, 6 and 7 get x, y and z. A
                                            // cell with more pieces than slab rows throws, and the
                                            // whole result becomes null.
                                            dtDuplicateTable.Rows[(l + PreviousRowCount)][strBaseTableColumns] = strData;
                                        }
                                        else
                                        {
                                            // Blank pieces fall back to the mapping's DefaultValue
                                            // instead of leaving the column empty.
                                            dtDuplicateTable.Rows[(l + PreviousRowCount)][strBaseTableColumns] = dr2["DefaultValue"].ToString();
                                        }

                                        #endregion
                                    }

                                }
                            }
                            #endregion
                        }
                        else if (strBaseTable.ToUpper().Contains("CUSTOMERDIVISIONSALESMAN"))
                        {
                            #region CustomerDivisionSalesMan

                            // Names of the dtData columns mapped to USERID and DivisionId in the
                            // stored template. Both are needed to choose among the cases below.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId.Replace("'", "''") + "' and BaseTableColumn='USERID'";
                            strUserIdColumn = Convert.ToString(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));

                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId.Replace("'", "''") + "' and BaseTableColumn='DivisionId'";
                            strDivisionIdColumn = Convert.ToString(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));
                            // When both user and division are present, the division value decides
                            // how many rows are staged: ALL, a '|' list or a single value.
                            if (dtData.Rows[k][strUserIdColumn].ToString().ToUpper().Trim() != "" && dtData.Rows[k][strDivisionIdColumn].ToString().ToUpper().Trim() != "")
                            {
                                if (dtData.Rows[k][strDivisionIdColumn].ToString().ToUpper().Trim() == "ALL")
                                {
                                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId.Replace("'", "''") + "' and BaseTableColumn='USERID'";
                                    strUserIdColumn = Convert.ToString(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));

                                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId.Replace("'", "''") + "' and BaseTableColumn='DivisionId'";
                                    strDivisionIdColumn = Convert.ToString(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));

                                    // ALL expands to every Division id in the sub-group master,
                                    // with one staged row each.
                                    strQuery = "select id from subgroupmaster where groupid='Division'";
                                    DataSet dsDivi = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                                    // Builds one comma-joined list of the user codes returned by
                                    // fnGetUserParent for this user, using FOR XML PATH and
                                    // shortened by SUBSTRING. Every division row of this user gets
                                    // the same list.
                                    strQuery = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + dtData.Rows[k][strUserIdColumn].ToString().ToUpper().Trim().Replace("'", "''") + "') FOR XML PATH('')),0,4000)";
                                    string ParentId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    strQuery = "select Name from usermaster where id='" + dtData.Rows[k][strUserIdColumn].ToString().ToUpper().Trim().Replace("'", "''") + "'";
                                    string strSalesManName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    for (int l = 0; l < dsDivi.Tables[0].Rows.Count; l++)
                                    {

                                        DataRow drNewRow = dtDuplicateTable.NewRow();
                                        drNewRow["TemplateId"] = TemplateId;
                                        drNewRow["SrNo"] = k + 1;
                                        foreach (DataRow dr2 in dr)
                                        {
                                            strBaseTableColumn = dr2["BaseTableColumn"].ToString();
                                            strColumn = dr2[2].ToString();
                                            // Hidden mappings take DefaultValue, the division
                                            // mapping takes the current division id, and the rest
                                            // copy the cell.
                                            if (Convert.ToBoolean(dr2["Visible"].ToString()) == false)
                                            {
                                                drNewRow[strBaseTableColumn] = dr2["DefaultValue"].ToString();
                                            }
                                            else if (strColumn == strDivisionIdColumn)
                                            {
                                                // Row l of dsDivi supplies the division id for this
                                                // copy of the row.
                                                drNewRow[strBaseTableColumn] = dsDivi.Tables[0].Rows[l][0].ToString();
                                            }
                                            else
                                            {
                                                drNewRow[strBaseTableColumn] = dtData.Rows[k][strColumn].ToString();
                                            }
                                        }
                                        // Only the ALL case fills ParentIdList and Salesman, so
                                        // the staging table must have those columns.
                                        drNewRow["ParentIdList"] = ParentId;
                                        drNewRow["Salesman"] = strSalesManName;
                                        dtDuplicateTable.Rows.Add(drNewRow);

                                    }
                                }
                                else if (dtData.Rows[k][strDivisionIdColumn].ToString().ToUpper().Contains("|"))
                                {
                                    // User and division cells are split together: users "U1|U2"
                                    // with divisions "D1|D2" stage (U1,D1) and (U2,D2). The user
                                    // cell needs at least as many pieces as the division cell.
                                    String[] strSplitDivisionId = dtData.Rows[k][strDivisionIdColumn].ToString().Split('|');
                                    String[] strSplitDiviSionMan = dtData.Rows[k][strUserIdColumn].ToString().Split('|');
                                    for (int l = 0; l < strSplitDivisionId.Length; l++)
                                    {
                                        DataRow drNewRow = dtDuplicateTable.NewRow();
                                        drNewRow["TemplateId"] = TemplateId;
                                        drNewRow["SrNo"] = k + 1;
                                        foreach (DataRow dr2 in dr)
                                        {
                                            strBaseTableColumn = dr2["BaseTableColumn"].ToString();
                                            strColumn = dr2[2].ToString();
                                            if (strColumn == strDivisionIdColumn)
                                            {
                                                drNewRow[strBaseTableColumn] = strSplitDivisionId[l].ToString();
                                            }
                                            else if (strColumn == strUserIdColumn)
                                            {
                                                drNewRow[strBaseTableColumn] = strSplitDiviSionMan[l].ToString();
                                            }
                                            else
                                            {
                                                drNewRow[strBaseTableColumn] = dtData.Rows[k][strColumn].ToString();

                                            }
                                        }
                                        dtDuplicateTable.Rows.Add(drNewRow);
                                    }
                                }
                                else
                                {
                                    // A single division value stages one row that copies every
                                    // mapped cell unchanged.
                                    DataRow drNewRow = dtDuplicateTable.NewRow();
                                    drNewRow["TemplateId"] = TemplateId;
                                    drNewRow["SrNo"] = k + 1;
                                    foreach (DataRow dr2 in dr)
                                    {
                                        strBaseTableColumn = dr2["BaseTableColumn"].ToString();
                                        strColumn = dr2[2].ToString();
                                        drNewRow[strBaseTableColumn] = dtData.Rows[k][strColumn].ToString();
                                    }
                                    dtDuplicateTable.Rows.Add(drNewRow);
                                }
                            }
                            else if (dtData.Rows[k][strUserIdColumn].ToString().ToUpper().Trim() != "")
                            {

                                // A user with no division still stages one row; with an empty user
                                // cell nothing is staged for this table.
                                DataRow drNewRow = dtDuplicateTable.NewRow();
                                drNewRow["TemplateId"] = TemplateId;
                                drNewRow["SrNo"] = k + 1;
                                foreach (DataRow dr2 in dr)
                                {
                                    strBaseTableColumn = dr2["BaseTableColumn"].ToString();
                                    strColumn = dr2[2].ToString();
                                    drNewRow[strBaseTableColumn] = dtData.Rows[k][strColumn].ToString();
                                }
                                dtDuplicateTable.Rows.Add(drNewRow);
                            }
                            #endregion
                        }

                        else if (strBaseTable.ToUpper().Contains("USERAREAMAPPING"))
                        {
                            // Uses strAreaColumn from the USERMASTER step, so UserMaster must be
                            // handled earlier in this or a previous data row. Each '|' piece of
                            // the area cell becomes its own row.
                            String[] strDetails = dtData.Rows[k][strAreaColumn].ToString().Split('|');
                            for (int m = 0; m < strDetails.Length; m++)
                            {
                                DataRow drNewRow = dtDuplicateTable.NewRow();
                                drNewRow["TemplateId"] = TemplateId;
                                drNewRow["SrNo"] = k + 1;

                                foreach (DataRow dr2 in dr)
                                {
                                    strBaseTableColumn = dr2["BaseTableColumn"].ToString();
                                    strColumn = dr2[2].ToString();
                                    // Only the area mapping takes the piece; all other mappings
                                    // repeat the full cell on every row.
                                    if (strColumn == strAreaColumn)
                                    {
                                        drNewRow[strBaseTableColumn] = strDetails[m].ToString();
                                    }
                                    else
                                    {
                                        drNewRow[strBaseTableColumn] = dtData.Rows[k][strColumn].ToString();
                                    }
                                }
                                dtDuplicateTable.Rows.Add(drNewRow);
                            }
                        }
                        else if (strBaseTable.ToUpper().Contains("ROUTEOUTLETMASTER"))
                        {
                            // Looks up which dtData column maps to OutletId. That choice decides
                            // between the per-outlet fan-out and the per-mapping rows below.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId.Replace("'", "''") + "' and BaseTableColumn='OutletId'";
                            strOutletIdColumn = Convert.ToString(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));
                            // With an OutletId mapping, a non-empty cell adds one row per
                            // '|'-separated outlet, or one row for a single outlet.
                            if (strOutletIdColumn != "")
                            {
                                if (dtData.Rows[k][strOutletIdColumn].ToString().Trim() != "")
                                {
                                    // "O1|O2" stages two rows, each with the other mapped cells
                                    // repeated.
                                    String[] strSplitDivisionId = dtData.Rows[k][strOutletIdColumn].ToString().Split('|');
                                    for (int l = 0; l < strSplitDivisionId.Length; l++)
                                    {
                                        DataRow drNewRow = dtDuplicateTable.NewRow();
                                        drNewRow["TemplateId"] = TemplateId;
                                        drNewRow["SrNo"] = k + 1;
                                        foreach (DataRow dr2 in dr)
                                        {
                                            strBaseTableColumn = dr2["BaseTableColumn"].ToString();
                                            strColumn = dr2[2].ToString();
                                            if (strColumn == strOutletIdColumn)
                                            {
                                                drNewRow[strBaseTableColumn] = strSplitDivisionId[l].ToString();
                                            }
                                            else
                                            {
                                                drNewRow[strBaseTableColumn] = dtData.Rows[k][strColumn].ToString();

                                            }
                                        }
                                        dtDuplicateTable.Rows.Add(drNewRow);
                                    }
                                }
                            }
                            else
                            {
                                // Without an OutletId mapping, each mapping with a non-blank cell
                                // stages its own row holding only that one value, not one combined
                                // row.
                                foreach (DataRow dr2 in dr)
                                {
                                    strColumn = dr2[2].ToString();
                                    if (dtData.Rows[k][strColumn].ToString().Trim() != "")
                                    {
                                        DataRow drNewRow = dtDuplicateTable.NewRow();
                                        drNewRow["TemplateId"] = TemplateId;
                                        drNewRow["SrNo"] = k + 1;
                                        strBaseTableColumn = dr2["BaseTableColumn"].ToString();
                                        drNewRow[strBaseTableColumn] = dtData.Rows[k][strColumn].ToString();
                                        dtDuplicateTable.Rows.Add(drNewRow);
                                    }
                                }
                            }
                        }
                        else if (strBaseTable.ToUpper() == "ROUTEAREAMAPPING")
                        {
                            // Exact name match, unlike the Contains tests above. Without a
                            // RouteAreaId mapping nothing is staged for this table.
                            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId.Replace("'", "''") + "' and BaseTableColumn='RouteAreaId'";
                            strRouteAreaIdColumn = Convert.ToString(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));
                            if (strRouteAreaIdColumn != "")
                            {
                                // Split returns at least one piece, so an empty cell still stages
                                // one row with an empty route area, while "R1|R2" stages two rows.
                                String[] strSplitDivisionId = dtData.Rows[k][strRouteAreaIdColumn].ToString().Split('|');
                                for (int l = 0; l < strSplitDivisionId.Length; l++)
                                {
                                    DataRow drNewRow = dtDuplicateTable.NewRow();
                                    drNewRow["TemplateId"] = TemplateId;
                                    drNewRow["SrNo"] = k + 1;
                                    foreach (DataRow dr2 in dr)
                                    {
                                        strBaseTableColumn = dr2["BaseTableColumn"].ToString();
                                        strColumn = dr2[2].ToString();
                                        if (strColumn == strRouteAreaIdColumn)
                                        {
                                            drNewRow[strBaseTableColumn] = strSplitDivisionId[l].ToString();
                                        }
                                        else
                                        {
                                            drNewRow[strBaseTableColumn] = dtData.Rows[k][strColumn].ToString();

                                        }
                                    }
                                    dtDuplicateTable.Rows.Add(drNewRow);
                                }
                            }
                        }
                        else // --> All the remaining
                        {
                            // Every other table gets one row per data row, built from all its
                            // mappings.
                            DataRow drNewRow = dtDuplicateTable.NewRow();
                            drNewRow["TemplateId"] = TemplateId;
                            drNewRow["SrNo"] = k + 1;
                            foreach (DataRow dr2 in dr)
                            {
                                strBaseTableColumn = dr2["BaseTableColumn"].ToString();
                                strColumn = dr2[2].ToString();
                                // Hidden mappings and blank cells both take DefaultValue. Visible
                                // must hold text that Convert.ToBoolean accepts, or the conversion
                                // throws.
                                if (Convert.ToBoolean(dr2["Visible"].ToString()) == false || dtData.Rows[k][strColumn].ToString().Trim() == "")
                                {
                                    drNewRow[strBaseTableColumn] = dr2["DefaultValue"].ToString();
                                }
                                else
                                {
                                    string stringValue = dtData.Rows[k][strColumn].ToString();
                                    // Single quotes are doubled only when the value also contains
                                    // a comma; a value with a quote but no comma is stored
                                    // unchanged.
                                    if (stringValue.Contains(','))
                                    {
                                        stringValue = stringValue.Replace("'", "''");
                                    }
                                    drNewRow[strBaseTableColumn] = stringValue;
                                }
                                // For ITEMBPC tables every mapping overwrites LevelId with its
                                // GroupId, so the last mapping by Sequence wins.
                                if (strBaseTable.ToUpper().Contains("ITEMBPC"))
                                {
                                    drNewRow["LevelId"] = dr2["GroupId"].ToString();
                                }
                            }

                            // UserMaster gets area and branch ids from the looked-up data columns,
                            // overwriting any values mapped above.
                            if (strBaseTable.ToUpper().Trim() == "USERMASTER")
                            {
                                if (strAreaColumn != "")
                                {
                                    if (dtData.Rows[k][strAreaColumn].ToString().Contains("|"))
                                    {
                                        //if multiple values exist take the first one alone
                                        strColumn = dtData.Rows[k][strAreaColumn].ToString();
                                        // Keeps the text before the first '|': "123|456" becomes
                                        // "123", then "000000000000123" after padding to 15
                                        // characters. Values already 15 or longer are not padded.
                                        strColumn = strColumn.Substring(0, strColumn.IndexOf("|"));
                                        drNewRow["AreaId"] = strColumn.PadLeft(15, '0');
                                    }
                                    else
                                    {
                                        drNewRow["AreaId"] = dtData.Rows[k][strAreaColumn].ToString().PadLeft(15, '0');
                                    }
                                }
                                if (strBranchColumn != "")
                                {
                                    // Branch ids get the same 15-character zero padding; the MDM
                                    // step below later reads this padded value.
                                    drNewRow["BranchId"] = dtData.Rows[k][strBranchColumn].ToString().PadLeft(15, '0');
                                }


                                // An empty Type is set from the first matching base table in
                                // dtbase1 order: CUSTOMERMASTER gives 4, DISTRIBUTORMASTER 3 and
                                // SUPPLIERMASTER 5. With none of them present, Type stays empty.
                                if (drNewRow["Type"].ToString().Trim() == "")
                                {
                                    for (int l = 0; l < dtbase1.Rows.Count; l++)
                                    {
                                        if (dtbase1.Rows[l][0].ToString().ToUpper() == "CUSTOMERMASTER")
                                        {
                                            drNewRow["Type"] = "4";
                                            break;
                                        }
                                        else if (dtbase1.Rows[l][0].ToString().ToUpper() == "DISTRIBUTORMASTER")
                                        {
                                            drNewRow["Type"] = "3";
                                            break;
                                        }
                                        else if (dtbase1.Rows[l][0].ToString().ToUpper() == "SUPPLIERMASTER")
                                        {
                                            drNewRow["Type"] = "5";
                                            break;
                                        }
                                    }
                                }
                            }

                            // DisplayOrder is the stored maximum plus one, or 1 when the query
                            // returns empty; a stored maximum of 41 gives "42".
                            if (strBaseTable.ToUpper().Trim() == "ITEMMASTER")
                            {
                                strQuery = "SELECT MAX(DISPLAYORDER) FROM ITEMMASTER";
                                string strDisplayOrder = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                int intDisplayOrder = 1;
                                if (strDisplayOrder != "")
                                {
                                    intDisplayOrder = Convert.ToInt32(strDisplayOrder);
                                    intDisplayOrder = intDisplayOrder + 1;
                                }
                                else
                                {
                                    intDisplayOrder = 1;
                                }
                                drNewRow["DisplayOrder"] = Convert.ToString(intDisplayOrder);
                            }
                            if (strBaseTable.ToUpper().Trim() == "AREATREE")
                            {
                                // Same DisplayOrder rule as ITEMMASTER, read from AREATREE.
                                strQuery = "SELECT MAX(DISPLAYORDER) FROM AREATREE";
                                string strDisplayOrder = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                int intDisplayOrder = 1;
                                if (strDisplayOrder != "")
                                {
                                    intDisplayOrder = Convert.ToInt32(strDisplayOrder);
                                    intDisplayOrder = intDisplayOrder + 1;
                                }
                                else
                                {
                                    intDisplayOrder = 1;
                                }
                                drNewRow["DisplayOrder"] = Convert.ToString(intDisplayOrder);

                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId='" + TemplateId.Replace("'", "''") + "' and BaseTableColumn='ParentId'";
                                // The parent area is found through the data column mapped to
                                // ParentId in the stored template.
                                strColumn = Convert.ToString(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));

                                strQuery = "select levelid + 1 from areatree where areaid='" + dtData.Rows[k][strColumn].ToString().Replace("'", "''") + "'";
                                string strLevelId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                // LevelId is the parent's level plus one, padded to ten digits: a
                                // parent at level 2 gives "0000000003".
                                strLevelId = strLevelId.PadLeft(10, '0');
                                drNewRow["LevelId"] = strLevelId;
                            }
                            if (strBaseTable.ToUpper().Trim() == "OUTLETS")
                            {
                                // Outlets keep the mapped class and type values and also copy them
                                // into the id columns.
                                drNewRow["OutletClassificationId"] = drNewRow["Outletclass"];
                                drNewRow["OutletTypeId"] = drNewRow["Outlettype"];
                            }


                            dtDuplicateTable.Rows.Add(drNewRow);
                        }
                    }
                    // Removing and re-adding keeps exactly one table per name in the DataSet,
                    // whether the table is new or reused. Add alone would throw, because a table
                    // with that name, or this very table, is already there.
                    if (dstempset.Tables.Contains(strBaseTable))
                    {
                        dstempset.Tables.Remove(strBaseTable);
                    }
                    dstempset.Tables.Add(dtDuplicateTable);
                    #endregion
                }

                // After all base tables for this data row, items get one ITEMBPC row per
                // unit-of-measure level.
                if (dstempset.Tables.Contains("ITEMMASTER"))
                {
                    // Units without a formula, ordered by id. The loops start at 1, so four such
                    // units give levels 1, 2 and 3.
                    DataSet dsUOM = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");

                    if (dstempset.Tables.Contains("ITEMBPC"))
                    {
                        DataTable dtItemBPC = dstempset.Tables["ITEMBPC"];
                        dtItemBPC.CaseSensitive = false;
                        for (int l = 1; l < dsUOM.Tables[0].Rows.Count; l++)
                        {
                            // Levels already staged for this SrNo, for example from a mapped
                            // ITEMBPC column, are not added again.
                            DataRow[] lineOfLevelID = dtItemBPC.Select("LevelId = '" + l + "' and SrNo ='" + (k + 1) + "'");
                            if (lineOfLevelID == null || lineOfLevelID.Length == 0)
                            {
                                DataRow drNewRow1 = dtItemBPC.NewRow();
                                drNewRow1["TemplateId"] = TemplateId;
                                drNewRow1["SrNo"] = k + 1;
                                drNewRow1["LevelId"] = l.ToString();
                                if (l == 1)
                                {
                                    // Level 1 takes BottlePerCase from the item row at index k,
                                    // which relies on ITEMMASTER holding one row per data row, as
                                    // the single-row branch above produces. Higher levels get 1.
                                    drNewRow1["BPC"] = dstempset.Tables["ITEMMASTER"].Rows[k]["BottlePerCase"].ToString();
                                }
                                else
                                {
                                    drNewRow1["BPC"] = "1";
                                }
                                dtItemBPC.Rows.Add(drNewRow1);
                            }

                        }

                    }
                    else
                    {
                        // Without an ITEMBPC table, one is created here only when no template row
                        // is marked IsPrimary.
                        DataRow[] dr = dtTemplateDetails.Select("IsPrimary = 'True'");
                        if (dr.Length == 0)
                        {
                            strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'ITEMBPC'";
                            DataSet dsColumndata = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                            dtDuplicateTable = new DataTable();
                            dtDuplicateTable.TableName = "ITEMBPC";
                            dtDuplicateTable.Columns.Add("TemplateId");
                            dtDuplicateTable.Columns.Add("SrNo");
                            //For actual DataTable

                            for (int l = 0; l < dsColumndata.Tables[0].Rows.Count; l++)
                            {
                                // Unlike the main schema build, identity columns are not filtered
                                // out here.
                                dtDuplicateTable.Columns.Add(dsColumndata.Tables[0].Rows[l]["COLUMN_NAME"].ToString());
                            }

                            for (int l = 1; l < dsUOM.Tables[0].Rows.Count; l++)
                            {
                                DataRow drNewRow1 = dtDuplicateTable.NewRow();
                                drNewRow1["TemplateId"] = TemplateId;
                                drNewRow1["SrNo"] = k + 1;
                                drNewRow1["LevelId"] = l.ToString();
                                if (l == 1)
                                {
                                    drNewRow1["BPC"] = dstempset.Tables["ITEMMASTER"].Rows[k]["BottlePerCase"].ToString();
                                }
                                else
                                {
                                    drNewRow1["BPC"] = "1";
                                }
                                dtDuplicateTable.Rows.Add(drNewRow1);
                            }
                            // Added once; for later data rows the branch above finds the table and
                            // fills in missing levels.
                            dstempset.Tables.Add(dtDuplicateTable);
                        }

                    }
                }
                // Runs only for inserts (DESIGNATIONENABLED empty or false: no master id), and only
                // when ISMDMAPPLICABLE in settings is "TRUE".
                if ((DESIGNATIONENABLED == "" || !Convert.ToBoolean(DESIGNATIONENABLED)) && dstempset.Tables.Contains("CUSTOMERMASTER"))
                {
                    strQuery = "select name from settings where id ='ISMDMAPPLICABLE'";
                    // The setting is read again for each data row, and any casing of TRUE enables
                    // it.
                    string strValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strValue.ToUpper() == "TRUE")
                    {
                        // The customer's branch comes from the UserMaster row with the same SrNo,
                        // so USERMASTER must be staged. Its BranchId is already padded to 15
                        // characters.
                        DataRow[] dta = dstempset.Tables["USERMASTER"].Select("SrNo =" + "'" + (k + 1).ToString() + "'");
                        if (dta != null && dta.Length > 0)
                        {
                            string Branchid = (string)dta[0]["BranchId"];
                            strQuery = "Select MDMID from BranchDefaultMDMID where BranchId=" + "'" + Branchid.Replace("'", "''") + "'";
                            // A branch without a default MDMID stages no integration row.
                            string MDMId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], strQuery);
                            if (!string.IsNullOrEmpty(MDMId))
                            {
                                if (dstempset.Tables.Contains("ZYLEMCUSTOMERMDMINTEGRATION"))
                                {

                                    // The table already exists, so only one row for this SrNo is
                                    // added, holding the branch's MDMID.
                                    DataTable customerMDMIntegrationtable = dstempset.Tables["ZYLEMCUSTOMERMDMINTEGRATION"];
                                    customerMDMIntegrationtable.CaseSensitive = false;
                                    DataRow customerdatarow = customerMDMIntegrationtable.NewRow();
                                    customerdatarow["TemplateId"] = TemplateId;
                                    customerdatarow["SrNo"] = k + 1;
                                    customerdatarow["MDMID"] = MDMId;
                                    customerMDMIntegrationtable.Rows.Add(customerdatarow);

                                }

                                else
                                {
                                    // First MDM row: the table is built from the database schema,
                                    // then the row is added.
                                    strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'ZYLEMCUSTOMERMDMINTEGRATION'";
                                    DataSet dsColumndata = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                    DataTable customerMDMIntegrationtable = new DataTable();
                                    customerMDMIntegrationtable.TableName = "ZYLEMCUSTOMERMDMINTEGRATION";
                                    customerMDMIntegrationtable.Columns.Add("TemplateId");
                                    customerMDMIntegrationtable.Columns.Add("SrNo");
                                    for (int customercoulms = 0; customercoulms < dsColumndata.Tables[0].Rows.Count; customercoulms++)
                                    {
                                        strQuery = "SELECT count(*) FROM sys.identity_columns WHERE OBJECT_NAME(object_id) = " +
                                       "'ZYLEMCUSTOMERMDMINTEGRATION'" + " and name " +
                                       "=" + "'" + dsColumndata.Tables[0].Rows[customercoulms]["COLUMN_NAME"].ToString().Replace("'", "''") + "'";
                                        ColumnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                        // Only non-identity columns go into the integration table,
                                        // the same rule the main schema build uses outside
                                        // master-id mode.
                                        if (ColumnName == "0")
                                        {
                                            customerMDMIntegrationtable.Columns.Add(dsColumndata.Tables[0].Rows[customercoulms]["COLUMN_NAME"].ToString());
                                        }
                                    }
                                    DataRow customerdatarow = customerMDMIntegrationtable.NewRow();
                                    customerdatarow["TemplateId"] = TemplateId;
                                    customerdatarow["SrNo"] = k + 1;
                                    customerdatarow["MDMID"] = MDMId;
                                    customerMDMIntegrationtable.Rows.Add(customerdatarow);
                                    dstempset.Tables.Add(customerMDMIntegrationtable);
                                }


                            }
                        }
                    }

                }

            }
        }
        catch (Exception ex)
        {
            // Takes the text after the last space in the stack trace as the line number; if that
            // text is not numeric, 0 is logged as the line number.
            int ErrorLine;
            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out ErrorLine);
            objExport.WriteToLog("SelsalixTemplate.aspx.cs :CreateImportQuery()", ex.ToString()
                            + " strQuery " + strQuery
                            + " Line Number " + ErrorLine);
            // Any exception discards every staged table; the caller receives null, and the details
            // appear only in the log.
            dstempset = null;
        }
        // Returned after every data row and base table has been processed.
        return dstempset;
    }
}
