/*
 * Checks an uploaded DataTable against one import template and rewrites its cells into the stored
 * form the import expects. Template columns, their validation rows, setting values, template rules
 * and the headers of special columns (area, customer link code, subgroup group) are read first
 * over the page's ODBC connection conUrl. Each data row is then walked column by column in
 * template Sequence order, each validation row of a column runs its checks, and a block of
 * cross-column scheme checks closes the row. Page fields such as cm, strQuery, GloballyDa and
 * dtIssue and several ViewState keys carry values from one column to a later one, so template
 * order is part of the contract.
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
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Web.Configuration;
using System.Net.Mail;
using System.Collections.Generic;
using System.Linq;
namespace PridaTia
{
    public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
    {

        #region Validate file
        /// <summary>
        /// Validates the uploaded table against template templateId and returns true only when no
        /// issue row was recorded. An empty strColumnNameId means insert mode with all visible
        /// template columns. Otherwise it is a comma list of detail ids ending in ',', the update
        /// mode. Cells of dtData are rewritten in place to stored ids. The valid and invalid tables
        /// are left in ViewState, and issues are bound to dgIssueGrid and written to the log.
        /// </summary>
        private bool ValidateFile( string templateId, DataTable dtData, string strColumnNameId)
        {
            // These ViewState values persist across postbacks, so they are reset before any row
            // sets them. isAdditionalRebate and SlabCount are set by column checks and read by the
            // scheme block later in the same row.
            ViewState["isAdditionalRebate"] = false;
            // IsGenerationOn starts as the int 0, but the Misc step below replaces it with the
            // IsGeneration setting before any data row is read. The GENERATIONRATE check casts it
            // to string, so that replacement has to happen first. If a template lookup before it
            // throws, the catch block runs and the cast is never reached.
            ViewState["IsGenerationOn"] = 0;
            ViewState["SlabCount"] = string.Empty;
            // isValidFile holds three things in turn: the header result, then the result of the
            // current data row, then the final answer. With no data rows it keeps the header
            // result. Every statement that sets it to false also adds an issue row, so when the
            // issue table stays empty the method returns true.
            bool isValidFile = true;

            // isIdExists and isvalidTemplate are scratch results shared by all checks. Each check
            // sets isvalidTemplate back to true before it runs, so a failure in one check does not
            // leak into the next check's decision or message.
            bool isIdExists = true, isvalidTemplate = true;
            // isError and boolvalidEmail are template-level switches, set once before the row loop
            // and never cleared inside it. boolVan and boolCustomer record, within a single row,
            // whether a classification value or a customer value has been seen, and both are
            // cleared at the start of every row.
            bool isError = false, boolVan = false, boolvalidEmail=false, boolCustomer = false;

            // strColumnData is the trimmed text of the current cell. It is a local copy: checks
            // read it, and the cell in dtData changes only where a step writes a new value into
            // it.
            string strColumnData = string.Empty;
            string strColumnName = string.Empty;
            string strBaseTable = string.Empty;
            // strBaseTableColumn is trimmed but not upper-cased, unlike the other template values
            // read per column. Some tests upper-case it before comparing, while others compare it
            // exactly, for example with AdditionalRebate, LiftingQuantity and ControlValue, so
            // those template entries only match when spelled with that case.
            string strBaseTableColumn = string.Empty;
            string strReferenceColumn = string.Empty;
            string strReferenceTable = string.Empty;

            // strAreaLevelId is reused to hold the SelsalixInputFiles setting in the file type
            // check. strOnlyAreaLevel holds the level 7 count returned by the area tree parent
            // check.
            string strAreaLevelId = string.Empty;
            string strOnlyAreaLevel = string.Empty;
            // strAreaColumn stays empty unless the template has UserMaster, CustomerMaster or
            // create-mode DistributorMaster columns. The customer and distributor area branches
            // compare column names with it.
            string strAreaColumn = string.Empty;
            string strAddress4 = string.Empty;
            string strAddress5 = string.Empty;
            string strExceptionCode = string.Empty;
            string strSubGroupColumn = string.Empty;
            // strProvidedColumns collects, within one row, the headers of classification columns
            // that hold a value. It only feeds the message that reports a customer value given
            // together with them, and it is cleared at the start of every row.
            string strProvidedColumns = string.Empty;
            
            // strIdToImport is reused as the split result of whichever cell is being broken into
            // '|' parts. Each step assigns it before reading it.
            string[] strIdToImport;
            string strIdToAdd = string.Empty;
            string strValueDesc = string.Empty;
            string strPrimaryGroupId = string.Empty;
            string strIsGenerationOn =string.Empty;
            // The initial 20-element array is replaced by the ITEM list read from ViewState in the
            // GENERATIONRATE check, and only the length of that list is read.
            string[] pipeSpilt = new string[20];
            // strisInternal holds the LogSeparater setting loaded before the row loop. Multi-value
            // checks first test whether the cell contains it and split on it in preference to '|'.
            string strisInternal = string.Empty;


            // The width bounds are kept as strings because they are cut from the rule text and
            // handed on as read. Both are assigned again for every part before IsMinMaxWidth uses
            // them.
            string strMinWidth = "0";
            string strMaxWidth = "0";
            // Every issue row is added as Action, RowNo, ColumnName, Error in this order. RowNo is
            // "Header" for header issues and the 1-based data row number otherwise.
            dtIssue.Columns.Add("Action");
            dtIssue.Columns.Add("RowNo");
            dtIssue.Columns.Add("ColumnName");
            dtIssue.Columns.Add("Error");
            // The grid is cleared first because the success path never binds it. Without this,
            // issues shown by an earlier postback could stay visible after a file that now passes.
            dgIssueGrid.DataSource = null;
            dgIssueGrid.DataBind();

            int i = 0;
            int j = 0;
            // colNo is declared outside the try block because the catch block reads it to tag its
            // issue row with the data row that failed.
            int colNo = 0;
            DataSet dsDetails = new DataSet();
            // dsDetails.Tables[0] holds one row per template column and
            // dsDetailsValidation.Tables[0] one row per validation rule. The row loop joins them
            // by TemplateDetailsId for every cell.
            DataSet dsDetailsValidation = new DataSet();
            DataTable dtValid = CloneTable(dtData);
            // dtValid and dtInValid receive rows through ImportRow at the end of each data row,
            // one of the two per row depending on isValidFile.
            DataTable dtInValid = CloneTable(dtData);
            DataTable dt_GiftFreeItem = new DataTable();
            DataTable dt_depColumn = new DataTable();
            dt_depColumn.Columns.Add("SourceColumn");
            dt_depColumn.Columns.Add("DependentColumn");
            // Despite its title, DependentColumn in this table holds a comma list of allowed
            // values, not a column name. The scheme block splits it on ',' and compares each
            // uploaded part with it.
            DataRowCollection rows_depColumn = dt_depColumn.Rows;

            
            // Every '|' part of the column mapped to each source BaseTableColumn must be one of
            // the listed values. For example, "1|2" passes for SchemeApplicable and "3" does not.
            rows_depColumn.Add(new object[] { "CashDiscountType", "1,2,3" });
            rows_depColumn.Add(new object[] { "SchemeApplicable", "1,2" });
            rows_depColumn.Add(new object[] { "SchemeBeneficiary", "1,2" });
           

            dt_GiftFreeItem.Columns.Add("SourceColumn");
            dt_GiftFreeItem.Columns.Add("DependentColumn");
            // Here both values are BaseTableColumn names. The scheme block finds the upload header
            // for each by selecting template rows whose BaseTableColumn equals that name.
            DataRowCollection rows_GiftFreeItem = dt_GiftFreeItem.Rows;
            
            // Each source column is paired with its quantity column. At each '|' position both
            // must be blank or both filled.
            rows_GiftFreeItem.Add(new object[] {"GiftId", "GiftQuantity"});
            rows_GiftFreeItem.Add(new object[] { "FreeItemId",  "FreeItemQuantity" });

            

            // strHeaderCopy receives CreateHeader's comma-separated list of expected headers for
            // this template.
            string strHeaderCopy = string.Empty;
            try
            {
                // The tables are stored before any work. Because ViewState keeps these same
                // objects, rows imported before a failure are still in them when the catch block
                // runs.
                ViewState["dtValidRecords"] = dtValid;
                ViewState["dtInvalidRecords"] = dtInValid;

                // The header check is positional and case-sensitive, with surrounding spaces
                // trimmed. "Code, Name" matches "Code,Name", but "code" does not match "Code". A
                // different column count gives one issue with an empty column name instead of one
                // per column.
                strHeaderCopy = CreateHeader(templateId);
                // A template column name containing a comma splits into two entries here and shows
                // up as a column count mismatch.
                string[] strValiddt = strHeaderCopy.Split(',');
                #region check Sequence logic
                isValidFile = true;
                if (strValiddt.Length == dtData.Columns.Count)
                {
                    for (j = 0; j < dtData.Columns.Count; j++)
                    {
                        // Each mismatch adds its own issue under the uploaded header at that
                        // position, so two swapped columns give two issue rows, and the loop goes
                        // on to the end.
                        if (dtData.Columns[j].ColumnName.Trim() != strValiddt[j].ToString().Trim())
                        {
                            isValidFile = false;
                            dtIssue.Rows.Add("Insert", "Header", dtData.Columns[j].ColumnName, "Header Mismatch");
                        }
                    }
                }
                else
                {
                    isValidFile = false;
                    dtIssue.Rows.Add("Insert", "Header", "", "Header Mismatch");
  
                }
                #endregion

                #region DataRows Count
                // The connection opened here is closed after the try/catch on both paths, because
                // the catch block does not rethrow.
                if (conUrl.State != ConnectionState.Open) conUrl.Open();
                // An empty strColumnNameId selects insert mode. Any other value is treated as the
                // update list, which the else branch completes with the primary column id or trims
                // of its last character.
                if (strColumnNameId == "")
                {
                    // Insert mode loads visible columns in Sequence order. This order drives the
                    // per-cell loop, so columns that read ViewState set by another column must
                    // come after it.
                    strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId=? and Visible=? order by Sequence";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;
                    GloballyDa = new OdbcDataAdapter(cm);
                    dsDetails = new DataSet();
                    GloballyDa.Fill(dsDetails);

                    // The validation rows use the same TemplateMasterId and Visible filter through
                    // a subquery, so hidden template columns are neither read nor checked in the
                    // column loop.
                    strQuery = "select * from SelsalixTemplateDetailsValidation where TemplateDetailsId in(select Id from SelsalixTemplateDetails where TemplateMasterId=? and Visible=?)";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;
                    GloballyDa = new OdbcDataAdapter(cm);
                    dsDetailsValidation = new DataSet();
                    GloballyDa.Fill(dsDetailsValidation);
                }
                else//Updation case
                {
                    strQuery = @"select id from SelsalixTemplateDetails where TemplateMasterId=? and Visible=? and IsPrimary=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;
                    cm.Parameters.Add(new OdbcParameter("IsPrimary", OdbcType.Bit)).Value = 1;
                    // ExecuteScalar returns the first column of the first row, so with several
                    // primary columns only one id is added. When no row comes back,
                    // Convert.ToString turns the result into an empty string, which selects the
                    // trimming branch.
                    strPrimaryGroupId = Convert.ToString(cm.ExecuteScalar());

                    // The primary column id is appended to the caller's list. For example,
                    // "12,15," with primary 3 gives "12,15,3". With no primary column, the
                    // trailing comma is dropped, giving "12,15".
                    if (strPrimaryGroupId != "")
                        strColumnNameId += strPrimaryGroupId;
                    else
                        strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);

                    cm = new OdbcCommand();
                    // ODBC binds '?' markers by position. TemplateMasterId and Visible precede the
                    // IN list in the SQL text, so these two parameters must be added before any
                    // for the IN list.
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;

                    query = new StringBuilder();
                    queryParam = new StringBuilder();
                    NewMethodInclause(queryParam, strColumnNameId.Split(','), "id", OdbcType.Int);

                    query.AppendLine(" select * from SelsalixTemplateDetails where TemplateMasterId=? and Visible=? and id in(");
                    query.AppendLine(queryParam.ToString().TrimEnd((','))); query.AppendLine(") order by Sequence ");

                    cm.CommandText = query.ToString();
                    cm.Connection = conUrl;
                    GloballyDa = new OdbcDataAdapter(cm);
                    dsDetails = new DataSet();
                    GloballyDa.Fill(dsDetails);

                    // A fresh command starts with no parameters, so both fixed parameters and the
                    // IN list are added again in the same positional order before the validation
                    // query text is built.
                    cm = new OdbcCommand();
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;

                    query = new StringBuilder();
                    queryParam = new StringBuilder();
                    NewMethodInclause(queryParam, strColumnNameId.Split(','), "id", OdbcType.Int);

                    query.AppendLine(" select * from SelsalixTemplateDetailsValidation where TemplateDetailsId in(");
                    query.AppendLine(" select Id from SelsalixTemplateDetails where TemplateMasterId=? and Visible=? and id in(");
                    query.AppendLine(queryParam.ToString().TrimEnd((',')));
                    query.AppendLine(")) ");
                    cm.CommandText = query.ToString();
                    cm.Connection = conUrl;
                    GloballyDa = new OdbcDataAdapter(cm);
                    dsDetailsValidation = new DataSet();
                    GloballyDa.Fill(dsDetailsValidation);
                }
                #endregion

                #region Outlet Active
                strQuery = "select count(*) from SelsalixTemplateDetails where TemplateMasterId=? and BaseTable=? and Visible=?";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                cm.Parameters.Add(new OdbcParameter("BaseTable", OdbcType.VarChar)).Value = "UserMaster";
                cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.VarChar)).Value = 1;
                // The count comes back as text through Convert.ToString and is compared with "0",
                // so any number of visible UserMaster columns, one or many, triggers the AREA
                // column lookup.
                string userMaster = Convert.ToString(cm.ExecuteScalar());

                // A template with UserMaster columns needs the column whose GroupId is AREA. The
                // customer and distributor branches below look up the same column.
                if (userMaster != "0")
                {
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = "AREA";
                    strAreaColumn = Convert.ToString(cm.ExecuteScalar());
                }

                
                strQuery = "select count(*) from SelsalixTemplateDetails where TemplateMasterId=? and BaseTable=? and Visible=?";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                cm.Parameters.Add(new OdbcParameter("BaseTable", OdbcType.VarChar)).Value = "CustomerMaster";
                cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;
                string outletActive = Convert.ToString(cm.ExecuteScalar());
                #region  Customer Active
                if (outletActive != "0")
                {
                    // isError marks a template with CustomerMaster columns. It enables the
                    // customer area check and the CustomerLink code check in the row loop.
                    isError = true;
                    #region CustomerMaster
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = "AREA";
                    strAreaColumn = Convert.ToString(cm.ExecuteScalar());
                    #endregion
                    #region CustomerDistributor
                    // Each lookup in this region returns the upload header mapped to a given
                    // BaseTable and BaseTableColumn pair, or an empty string when the template has
                    // none.
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTable=? and BaseTableColumn=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTable", OdbcType.VarChar)).Value = "CUSTOMERLINK";
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "DistributorId";
                    // strAddress4 is the column mapped to CUSTOMERLINK.DistributorId, and
                    // strAddress5 the one mapped to CUSTOMERLINK.Code. Their '|' counts are
                    // compared with the link code columns.
                    strAddress4 = Convert.ToString(cm.ExecuteScalar());

                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTable=? and BaseTableColumn=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTable", OdbcType.VarChar)).Value = "CUSTOMERLINK";
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "Code";
                    strAddress5 = Convert.ToString(cm.ExecuteScalar());
                    #endregion
                    #region SupplierDistributor
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTable=? and BaseTableColumn=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTable", OdbcType.VarChar)).Value = "SUPPLIERLINK";
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "DistributorId";
                    Convert.ToString(cm.ExecuteScalar());

                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTable=? and BaseTableColumn=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTable", OdbcType.VarChar)).Value = "SUPPLIERLINK";
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "Code";
                    Convert.ToString(cm.ExecuteScalar());
                    #endregion
                    #region CustomerDistributorException
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTable=? and BaseTableColumn=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTable", OdbcType.VarChar)).Value = "CUSTOMERLINKEXCEPTION";
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "DistributorId";
                    Convert.ToString(cm.ExecuteScalar());

                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTable=? and BaseTableColumn=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTable", OdbcType.VarChar)).Value = "CUSTOMERLINKEXCEPTION";
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "Code";
                    // The CUSTOMERLINKEXCEPTION code column goes through the same CustomerLink
                    // count and existence check as the CustomerLink code column.
                    strExceptionCode = Convert.ToString(cm.ExecuteScalar());
                    #endregion
                }
                #endregion

                #region subgroup details
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTable=? and BaseTableColumn=?";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                cm.Parameters.Add(new OdbcParameter("BaseTable", OdbcType.VarChar)).Value = "SubGroupMaster";
                cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "GroupId";
                // This column holds the group that scopes duplicate checks for SubGroupMaster
                // names.
                strSubGroupColumn = Convert.ToString(cm.ExecuteScalar());
                #endregion
                #endregion

                #region Misc

                // IsGeneration is later compared with "1". LogSeparater becomes strisInternal, the
                // alternative separator for multi-value cells.
                ViewState["IsGenerationOn"] = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where Id='IsGeneration'");
                strisInternal = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where Id='LogSeparater'");
                ViewState["LogSeparater"] = strisInternal;


                // The join to SelsalixTemplateMaster limits this count to templates whose IsUpdate
                // flag is 0. An update template with DistributorMaster columns leaves
                // boolvalidEmail false, so its area column skips the level 7 check.
                strQuery = "select count(*) from SelsalixTemplateDetails,SelsalixTemplateMaster where SelsalixTemplateDetails.TemplateMasterId = SelsalixTemplateMaster.Id and TemplateMasterId=? and BaseTable=? and SelsalixTemplateDetails.Visible=? and IsUpdate = ?";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                cm.Parameters.Add(new OdbcParameter("BaseTable", OdbcType.VarChar)).Value = "DistributorMaster";
                cm.Parameters.Add(new OdbcParameter("Visible", OdbcType.Bit)).Value = 1;
                cm.Parameters.Add(new OdbcParameter("IsUpdate", OdbcType.Bit)).Value = 0;

                string distributorMaster = Convert.ToString(cm.ExecuteScalar());
                if (distributorMaster != "0")
                {
                    // boolvalidEmail marks a DistributorMaster create template (IsUpdate 0). It
                    // enables the distributor area check, which needs an area with level 7 below
                    // it.
                    boolvalidEmail = true;
                    #region CustomerMaster
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and groupid=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = "AREA";
                    strAreaColumn = Convert.ToString(cm.ExecuteScalar());
                    #endregion
                }
                #region checkerrors
                DataRow[] drResultsForDateChk;
                // When the template has CustomerDivisionSalesman columns, each row needs both the
                // user and division cells. ALL as the division allows only one user, so "ALL" with
                // "U1|U2" is reported. Several divisions need the same number of users, so "D1|D2"
                // with "U1" is reported.
                drResultsForDateChk = dsDetails.Tables[0].Select("BaseTable = 'CustomerDivisionSalesman'");

                string columnWithUserId = string.Empty;
                string columnWithDivisionId = string.Empty;
                if (drResultsForDateChk.Length > 0)
                {
                    // These lookups are not limited to visible columns or to the
                    // CustomerDivisionSalesman table; ExecuteScalar returns one column with the
                    // given BaseTableColumn. If either is missing, the empty header fails the cell
                    // read in the row loop and validation ends in the catch block.
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "USERID";
                    columnWithUserId = Convert.ToString(cm.ExecuteScalar());

                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "DivisionId";
                    columnWithDivisionId = Convert.ToString(cm.ExecuteScalar());
                }

                DataSet ds1 = new DataSet();
                // The first result set gives TemplateRules with SourceColumnValue cut after the
                // first '.', so "x.AREA" gives "AREA". CHARINDEX returns 0 when there is no '.',
                // which keeps the whole string. The second result set lists this template's
                // columns that carry a RuleID.
                string data = "select RuleiD, Substring( TemplateRules.SourceControlID,CharIndex( '.',TemplateRules.SourceControlID)+1,LEN(TemplateRules.SourceControlID) ) as SourceColumnValue ,SourceValue,TargetValue from TemplateRules ; select SelsalixTemplateDetailsValidation.RuleID, SelsalixTemplateDetails.* from SelsalixTemplateDetails,SelsalixTemplateDetailsValidation where SelsalixTemplateDetailsValidation.TemplateDetailsId=SelsalixTemplateDetails.ID and SelsalixTemplateDetails.TemplateMasterId=? and RuleID is not Null order by RuleId";

                // The batch has one '?' marker, in its second statement, so the single parameter
                // binds there. The first statement reads every TemplateRules row, not only rules
                // used by this template.
                OdbcCommand odbccmd=  new OdbcCommand(data, conUrl);
                odbccmd.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;

                OdbcDataAdapter da = new OdbcDataAdapter(odbccmd);
                // Fill gives ds1 one table per result set, Tables[0] for the rules and Tables[1]
                // for the rule-bearing columns, and the rule check reads them by those positions.
                da.Fill(ds1);

                // Maps each GroupId to its upload column, ignoring case. The first column in
                // template order wins for a repeated group. Rule checks use it to find the cell
                // holding a rule's source value.
                var columnDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (DataRow dr1 in dsDetails.Tables[0].Rows)
                {
                    string groupId = dr1["GroupId"].ToString().Trim();
                    string columnName = dr1["ColumnName"].ToString().Trim();
                    if (!string.IsNullOrEmpty(groupId) && !columnDict.ContainsKey(groupId))
                    {
                        columnDict[groupId] = columnName;
                    }
                }
                #endregion

                #endregion

                // Rows are processed in upload order and each row's cells are rewritten in place,
                // so dtData leaves this method holding stored ids for every row the loop reached.
                for (i = 0; i < dtData.Rows.Count; i++)
                {
                    // isValidFile is reset for every data row and only decides whether this row
                    // goes to the valid or the invalid table at the end of the loop. Header
                    // mismatches found before the loop never reach it. The method's result is
                    // settled after the loop from the issue count, so any issue row, from the
                    // header or from any data row, makes the method return false.
                    isValidFile = true;
                    strProvidedColumns = string.Empty;
                    // Cleared per row so that a row whose AdditionalRebate cell is "1" does not
                    // turn on the contribution item check for the next row.
                    ViewState["isAdditionalRebate"] = false;
                    boolVan = false;
                    boolCustomer = false;
                    // colNo is the 1-based data row number shown in the issue grid, not counting
                    // the header.
                    colNo = i + 1;
                    #region Bottom level
                    if (drResultsForDateChk.Length > 0)
                    {
                        // Both cells are upper-cased and trimmed only for the blank and ALL tests.
                        // The splits below use the raw text, so "all" in any case counts as ALL,
                        // and a user cell "U1|U2" with ALL is reported.
                        if (dtData.Rows[i][columnWithUserId].ToString().ToUpper().Trim() != "" && dtData.Rows[i][columnWithDivisionId].ToString().ToUpper().Trim() != "")
                        {
                            if (dtData.Rows[i][columnWithDivisionId].ToString().ToUpper().Trim() == "ALL")
                            {
                                string[] strSingleIdToImport = dtData.Rows[i][columnWithUserId].ToString().Split('|');
                                if (strSingleIdToImport.Length > 1)
                                {
                                    dtIssue.Rows.Add("Insert", colNo, dtData.Columns[columnWithUserId].ColumnName, " must be Single Value as " + dtData.Columns[columnWithDivisionId].ColumnName + " value is ALL.");
                                    isValidFile = false;
                                }
                            }
                            else if (dtData.Rows[i][columnWithDivisionId].ToString().ToUpper().Contains("|"))
                            {

                                // Reached only when the division cell contains '|'. A single
                                // division is not compared with the user count, so "D1" with
                                // "U1|U2" passes this check, while "D1|D2" with "U1|U2|U3" is
                                // reported.
                                string[] strSingleDivisionIdToImport = dtData.Rows[i][columnWithDivisionId].ToString().Split('|');
                                string[] strSingleUserIdToImport = dtData.Rows[i][columnWithUserId].ToString().Split('|');

                                if (strSingleDivisionIdToImport.Length != strSingleUserIdToImport.Length)
                                {
                                    string strColName = dtData.Columns[columnWithUserId].ColumnName + "," + dtData.Columns[columnWithDivisionId].ColumnName;
                                    dtIssue.Rows.Add("Insert", colNo, strColName, "Count of Values From " + strColName + " should be same");
                                    isValidFile = false;
                                }
                            }
                        }
                        else
                        {
                            
                            // When either cell is blank, the issue is filed under the user column,
                            // whichever of the two was missing.
                            dtIssue.Rows.Add("Insert", colNo, dtData.Columns[columnWithUserId].ColumnName, " Please select both " + dtData.Columns[columnWithUserId].ColumnName+ " and " + dtData.Columns[columnWithDivisionId].ColumnName+ " Column.");
                            isValidFile = false;
                        }
                    }
                    #endregion

                    // Template columns are taken in dsDetails order, which both loading queries
                    // sort by Sequence. The ViewState values and rewritten cells read by later
                    // columns depend on that order.
                    for (j = 0; j < dsDetails.Tables[0].Rows.Count; j++)
                    {
                        // Every template column must exist in the upload and hold a string. A
                        // missing column throws an ArgumentException, and a DBNull cell fails the
                        // (string) cast. Either one ends validation through the catch block.
                        strColumnData = (string)dtData.Rows[i][dsDetails.Tables[0].Rows[j]["ColumnName"].ToString()];
                        // Only the local copy is trimmed. The cell keeps its surrounding spaces
                        // unless a later step writes a new value into it, which matters for the
                        // rows copied to the invalid table.
                        strColumnData = strColumnData.Trim();                       
                        // Validation rows are read by position, not by name. [1] is the compulsory
                        // flag, [2] duplicate, [3] 0/1 flag, [4] id lookup, [6] numeric list, [7]
                        // width and [8] template rule, and [0] is written back as
                        // TemplateDetailsId by the width update. These positions follow the column
                        // order that select * returns for SelsalixTemplateDetailsValidation, so
                        // adding or reordering columns in that table changes which check runs.
                        // Column 0 of the detail row is cast to int and must be its Id.
                        DataRow[] dr = dsDetailsValidation.Tables[0].Select("TemplateDetailsId = '" + (int)dsDetails.Tables[0].Rows[j][0] + "'");

                        // A template column can have several validation rows, and every check
                        // below runs once for each of them.
                        for (int r = 0; r <= dr.GetUpperBound(0); r++)
                        {
                            strColumnName = dsDetails.Tables[0].Rows[j]["ColumnName"].ToString().Trim().ToUpper();
                            strBaseTable = dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim().ToUpper();
                            strBaseTableColumn = dsDetails.Tables[0].Rows[j]["BaseTableColumn"].ToString().Trim();
                            strReferenceColumn = dsDetails.Tables[0].Rows[j]["ReferenceColumn"].ToString().Trim().ToUpper();
                            strReferenceTable = dsDetails.Tables[0].Rows[j]["ReferenceTable"].ToString().Trim().ToUpper();
                            // strValueDesc holds the upper-cased GroupId at this point. It is
                            // reused later for other text in the file type check and reassigned in
                            // the scheme block.
                            strValueDesc = dsDetails.Tables[0].Rows[j]["GroupId"].ToString().Trim().ToUpper();

                            #region populate based on group column
                            // Template rules are checked only for columns whose validation row has
                            // column 8 set, and only outside the update module. ViewState
                            // IsUpdateModule must already hold a bool, or the cast throws.
                            if (!string.IsNullOrEmpty(dr[r][8].ToString()))
                            {
                                isvalidTemplate = true;
                                string getReturnStr = "";
                                string temp_Val = "";
                                int sequence = 0;

                                // Missing result sets fall back to empty tables, so no rule column
                                // is found and no rule is matched, instead of failing on a missing
                                // table index.
                                DataTable dt = ds1.Tables.Count > 0 ? ds1.Tables[0] : new DataTable();
                                DataTable headerTable = ds1.Tables.Count > 1 ? ds1.Tables[1] : new DataTable();

                                string srcValue = string.Empty;
                                string strSourceColumnValue = string.Empty;

                             if(!((bool)ViewState["IsUpdateModule"]))
                                {

                                    // The rule-bearing columns are scanned for the current column
                                    // by name, ignoring case. Only a column found there runs the
                                    // rule loop, using the RuleId and GroupId stored with it.
                                    for (int icol = 0; icol < headerTable.Rows.Count; icol++)
                                    {
                                        string hcolumnName = headerTable.Rows[icol]["ColumnName"].ToString();
                                        int hsequence = (int)headerTable.Rows[icol]["Sequence"];
                                        if (strColumnName.ToUpper() == hcolumnName.ToUpper())
                                        {
                                            string ruleId = headerTable.Rows[icol]["RuleId"].ToString();
                                            string headerGroup = headerTable.Rows[icol]["GroupId"].ToString();
                                            // sequence is the current column's Sequence. It
                                            // decides below whether a rule's source cell still
                                            // holds uploaded text that needs resolving.
                                            sequence = (int)headerTable.Rows[icol]["Sequence"];


                                            // Every TemplateRules row is tried until one matches,
                                            // and the loop stops at the first match. Each rule's
                                            // source group must belong to a template column,
                                            // because the lookup reads the first matching detail
                                            // row and the cell under the column named in
                                            // columnDict.
                                            string strValue = string.Empty;
                                            for (int k = 0; k < dt.Rows.Count; k++)
                                            {
                                                strSourceColumnValue = dt.Rows[k]["SourceColumnValue"].ToString();
                                                columnDict.TryGetValue(strSourceColumnValue, out srcValue);
                                                if (srcValue == null)
                                                {
                                                    srcValue = string.Empty;
                                                }
                                                // The source group is matched to a template column
                                                // by GroupId, ignoring case as DataTable filters do,
                                                // and only the first match supplies the reference
                                                // column, reference table and Sequence used below.
                                                DataRow[] dr1 = dsDetails.Tables[0].Select("TemplateMasterId='" + templateId + "' and GroupId='" + strSourceColumnValue + "'");
                                                string strRefColumn = dr1[0]["ReferenceColumn"].ToString();

                                                // The source cell is read from the upload under the
                                                // header found in columnDict, after any rewrite this
                                                // row has already applied to it.
                                                strValue = (string)dtData.Rows[i][srcValue];
                                                if (strRefColumn.ToUpper() == "NAME" || strRefColumn.ToUpper() == "ALIAS")
                                                {
                                                    #region Source Value
                                                    // A source column earlier in Sequence order may
                                                    // already have been rewritten to its stored id by
                                                    // this row's lookup step. A source column later in
                                                    // order still holds the uploaded name or alias, so
                                                    // only then is it resolved to ID here, with a
                                                    // GroupID filter added for NAME.
                                                    if ((int)dr1[0]["Sequence"] > sequence)
                                                    {
                                                        strQuery = " select ID from " + dr1[0]["ReferenceTable"].ToString().Trim() + " where " + strRefColumn + "= ? ";
                                                        cm = new OdbcCommand(strQuery, conUrl);
                                                        cm.Parameters.Add(new OdbcParameter(strRefColumn, OdbcType.NVarChar)).Value = strValue;
                                                        if (strRefColumn.ToUpper() == "NAME")
                                                        {
                                                            strQuery = strQuery + " and GroupID=? ";
                                                            cm.CommandText = strQuery;
                                                            cm.Parameters.Add(new OdbcParameter("GroupId", OdbcType.VarChar)).Value = dr1[0]["GroupId"].ToString();
                                                        }
                                                        strValue = Convert.ToString(cm.ExecuteScalar());

                                                    }
                                                    #endregion

                                                }

                                                // The current cell is resolved the same way through
                                                // the current column's own reference, using the
                                                // GroupId stored with the rule column for NAME
                                                // lookups. When nothing is found, Convert.ToString
                                                // leaves temp_Val empty and no rule can match.
                                                if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS")
                                                {
                                                    #region Target Value
                                                    strQuery = " select ID from " + strReferenceTable + " where " + strReferenceColumn + "= ?  ";
                                                    cm = new OdbcCommand(strQuery, conUrl);
                                                    cm.Parameters.Add(new OdbcParameter(strReferenceColumn, OdbcType.NVarChar)).Value = strColumnData;
                                                    if (strReferenceColumn.ToUpper() == "NAME")
                                                    {
                                                        strQuery = strQuery + " and GroupID=? ";
                                                        cm.CommandText = strQuery;
                                                        cm.Parameters.Add(new OdbcParameter("GroupId", OdbcType.VarChar)).Value = headerGroup;
                                                    }
                                                    temp_Val = Convert.ToString(cm.ExecuteScalar());
                                                    #endregion
                                                }
                                                else
                                                {
                                                    // Codes that are not resolved by NAME or ALIAS are
                                                    // compared as 15-character zero-padded ids, so "42"
                                                    // is compared as "000000000000042".
                                                    temp_Val = strColumnData.PadLeft(15, '0');
                                                }
                                                // A rule matches only on the exact pair of source
                                                // value and target value under this RuleID. Quotes
                                                // are doubled so that values containing a single
                                                // quote stay inside the filter literal.
                                                DataRow[] MATCHES = dt.Select(" SourceValue='" + strValue.Replace("'", "''") + "' and TargetValue='" + temp_Val.Replace("'", "''") + "' and RuleID=" + ruleId + "");
                                                if(MATCHES.Length >= 1)
                                                {
                                                    // The break leaves the flag true for this column.
                                                    // When no rule matches, the last rule tried leaves
                                                    // it false and the message block below runs.
                                                    ViewState["isRecordPresentInTemplateRule"] = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    ViewState["isRecordPresentInTemplateRule"] = false;
                                                }

                                              
                                            }
                                            #region Source Value
                                            // If no rule matched, the message lists what is
                                            // allowed: SubgroupMaster names or ids linked under
                                            // RuleId 1 to the source value, joined with ',' by FOR
                                            // XML PATH and cut at 15000 characters.
                                            if (!(bool)ViewState["isRecordPresentInTemplateRule"])
                                            {
                                                if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS")
                                                {

                                                    strQuery = @"SELECT SUBSTRING( (  select SubgroupMaster.Name+',' from SubgroupMaster,TemplateRules where SubgroupMaster.ID=TemplateRules.TargetValue  and  TemplateRules.RuleId=1 and TemplateRules.SourceValue=?  FOR XML PATH('')),0,15000)";
                                                    cm = new OdbcCommand(strQuery, conUrl);
                                                    cm.Parameters.Add(new OdbcParameter("SourceValue", OdbcType.VarChar)).Value = strValue;
                                                    // For NAME and ALIAS columns the message shows the
                                                    // uploaded text instead of the id looked up into
                                                    // temp_Val. For other columns it shows the padded
                                                    // code, such as "000000000000042" for 42.
                                                    temp_Val = strColumnData;

                                                }
                                                else
                                                {
                                                    // This variant lists SubgroupMaster ids instead of
                                                    // names, for columns whose reference is neither NAME
                                                    // nor ALIAS.
                                                    strQuery = @"SELECT SUBSTRING( (  select SubgroupMaster.ID+',' from SubgroupMaster,TemplateRules where SubgroupMaster.ID=TemplateRules.TargetValue  and  TemplateRules.RuleId=1 and TemplateRules.SourceValue=?  FOR XML PATH('')),0,15000)";
                                                    cm = new OdbcCommand(strQuery, conUrl);
                                                    cm.Parameters.Add(new OdbcParameter("SourceValue", OdbcType.VarChar)).Value = strValue;
                                                }
                                                getReturnStr = Convert.ToString(cm.ExecuteScalar());
                                                // These issues carry the Action text "Insert
                                                // TemplateRules " instead of "Insert", which sets
                                                // them apart in the grid and the log.
                                                dtIssue.Rows.Add("Insert TemplateRules ", colNo, strColumnName, "[" + temp_Val + "] is  not exists in  TemplateRules Table The values allowed are:'" + getReturnStr + "' ");
                                                isValidFile = false;
                                            }
                                            #endregion
                                        }
                                    }
                                }

                            }
                            #endregion
                            #region PAN NO Validation
                            // PAN is checked only on OUTLETS columns. Empty parts are skipped, so
                            // an empty cell passes here, and "A1||B2" tests only its two non-empty
                            // parts.
                            if (strBaseTable == "OUTLETS" && strBaseTableColumn.ToUpper() == "PAN")
                            {
                                isvalidTemplate = true;
                                string[] strPANNoToCheck = new string[0];
                                // Multi-value cells may be separated either by the LogSeparater
                                // setting or by '|'. The setting is preferred whenever it occurs
                                // in the cell, and the same choice is made for email, the
                                // compulsory check and scheme ids.
                                if (strColumnData.Contains(strisInternal))
                                    strPANNoToCheck = strColumnData.Split(new[] { strisInternal }, StringSplitOptions.None);
                                else
                                    strPANNoToCheck = strColumnData.Split('|');

                                foreach (string strPANNo1 in strPANNoToCheck)
                                {
                                    if (!string.IsNullOrEmpty(strPANNo1))
                                    {
                                        // The call comes before && isvalidTemplate, so
                                        // IsValidPanNo runs for every part even after one has
                                        // failed, and the flag ends false if any part failed.
                                        isvalidTemplate = IsValidPanNo(strPANNo1) && isvalidTemplate;
                                    }
                                }
                                if (!isvalidTemplate)
                                {
                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, "Number is not in Valid Format");
                                    isValidFile = false;
                                }
                            }
                            #endregion
                            #region Email Validation
                            if (strBaseTable == "USERMASTER" && strBaseTableColumn.ToUpper() == "EMAILID")
                            {
                                isvalidTemplate = true;
                                string[] strEmailIdToCheck = new string[0];
                                if (strColumnData.Contains(strisInternal))
                                    strEmailIdToCheck = strColumnData.Split(new[] { strisInternal }, StringSplitOptions.None);
                                else
                                    strEmailIdToCheck = strColumnData.Split('|');

                                // As with PAN, empty parts are skipped, so a blank EmailId cell
                                // passes this check and is left to the compulsory flag if the
                                // column has one.
                                foreach (string strEmailId1 in strEmailIdToCheck)
                                {
                                    if (!string.IsNullOrEmpty(strEmailId1))
                                    {
                                        isvalidTemplate = IsValidEmailId(strEmailId1) && isvalidTemplate;
                                    }
                                }
                                if (!isvalidTemplate)
                                {
                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, "EmailId is not in Valid Format");
                                    isValidFile = false;
                                }
                            }
                            #endregion
                            #region password validation
                            if (strBaseTable == "USERMASTER" && strBaseTableColumn.ToUpper() == "PASSWORD")
                            {
                                isvalidTemplate = true;
                                string strPassword = dtData.Rows[i]["Password"].ToString();
                                int intLength = strPassword.ToString().Length;
                                // The value is read from the upload column literally named
                                // Password, not from strColumnName. At most 25 characters are
                                // allowed, so 26 is reported.
                                if (intLength >= 26)
                                {
                                    isvalidTemplate = false;
                                }
                                if (!isvalidTemplate)
                                {
                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, "Password Length Should Be Less Than 26 Characters");
                                    isValidFile = false;
                                }
                            }
                            #endregion
                            #region Blank / NULL
                            // An empty flag skips the check. Any text other than True or False, in
                            // any case, makes Convert.ToBoolean throw a FormatException, which
                            // ends validation through the catch block. The same applies to the
                            // duplicate, 0/1 and lookup flags.
                            if (!string.IsNullOrEmpty(dr[r][1].ToString()) && (Convert.ToBoolean(dr[r][1].ToString())))
                            {
                                isvalidTemplate = true;
                                string[] strInputToCheckBlank = new string[0];
                                if (strColumnData.Contains(strisInternal))
                                    strInputToCheckBlank = strColumnData.Split(new[] { strisInternal }, StringSplitOptions.None);
                                else
                                    strInputToCheckBlank = strColumnData.Split('|');

                                // Unlike the PAN and email checks, empty parts are passed to
                                // IsCompulsory too, so each piece of "A||B", including the empty
                                // middle one, is judged on its own.
                                foreach (string strcheckblank in strInputToCheckBlank)
                                {
                                    isvalidTemplate = IsCompulsory(strcheckblank) && isvalidTemplate;
                                }
                                if (!isvalidTemplate)
                                {
                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, "Blank Value");
                                    isValidFile = false;
                                }
                            }
                            #endregion
                            #region Duplicate
                            if (!string.IsNullOrEmpty(dr[r][2].ToString()) && Convert.ToBoolean(dr[r][2].ToString()))
                            {
                                isvalidTemplate = true;
                                bool dataIsSave = true;

                                // SubGroupMaster names are checked for duplicates only among rows
                                // with the same value in the group column. The extra filter
                                // appended here restricts the file search to that group.
                                if (dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim().ToUpper() == "SUBGROUPMASTER")
                                {
                                    // The group value is read from the upload cell, and its quotes
                                    // are doubled before it goes into the extra filter text handed
                                    // to IsDuplicateInFile.
                                    isvalidTemplate = IsDuplicateInFile(strColumnData, dtData, dtData.Columns[j].ColumnName, " and " + strSubGroupColumn + "='" + ((string)dtData.Rows[i][strSubGroupColumn]).Replace("'", "''") + "'");
                                    DataRow[] dr2 = dsDetails.Tables[0].Select("ColumnName='" + dtData.Columns[j].ColumnName + "'");
                                    dataIsSave = IsDuplicateInDataBase(strColumnData, dr2[r]);                                  
                                }
                                else
                                {
                                    strIdToImport = strColumnData.Split('|');
                                    foreach (string strOutletId in strIdToImport)
                                    {
                                        isvalidTemplate = IsDuplicateInFile(strOutletId, dtData, dtData.Columns[dsDetails.Tables[0].Rows[j]["ColumnName"].ToString()].ColumnName, "");
                                    }
                                }
                                if (!isvalidTemplate)
                                {
                                    // One issue is added per failing validation row, and it quotes
                                    // the whole cell rather than the part that was duplicated.
                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " having value " + strColumnData + " is Duplicate in File");
                                    isValidFile = false;
                                }

                                isvalidTemplate = true;
                                // The database check runs only if the SubGroupMaster database
                                // check above passed. dataIsSave starts true, so for other tables
                                // it always runs.
                                if(dataIsSave)
                                {
                                    // The database duplicate check receives the whole trimmed
                                    // cell, not its '|' parts.
                                    dataIsSave = IsDuplicateInDataBase(strColumnData, dsDetails.Tables[0].Rows[j]);  
                                }
                              
                                if (!dataIsSave)
                                {
                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " having value " + strColumnData + " is Already exists in Database");
                                    isValidFile = false;
                                }
                            }
                            #endregion
                            #region Numeric
                            if (!string.IsNullOrEmpty(dr[r][3].ToString()) && Convert.ToBoolean(dr[r][3].ToString()))
                            {
                                isvalidTemplate = true;
                                string[] strInputToCheckBlank = new string[0];
                                strInputToCheckBlank = strColumnData.Split('|');
                                // Every '|' part, empty ones included, must pass IsBit. The call
                                // sits before && so every part is tested even after one has
                                // failed.
                                foreach (string strcheckNumeric in strInputToCheckBlank)
                                {
                                    isvalidTemplate = IsBit(strcheckNumeric) && isvalidTemplate;
                                }                             

                                // The additional rebate flag is set only when the whole cell is
                                // exactly "1". It enables the CONTRIBUTIONITEM subset check later
                                // in the row.
                                if (strBaseTable == "SCHEMEMASTER" && strBaseTableColumn == "AdditionalRebate" && strColumnData=="1")
                                {
                                    ViewState["isAdditionalRebate"] = true;
                                }

                                if (!isvalidTemplate)
                                {
                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, "Incorrect Value(value should be 0 or 1)");
                                    isValidFile = false;
                                }
                            }
                            #endregion

                            #region NUMERIC Data contains "|" value
                            if (!string.IsNullOrEmpty(dr[r][6].ToString()) && (Convert.ToBoolean(dr[r][6].ToString())))
                            {
                                isvalidTemplate = true;
                                string[] strInputToCheckBlank = new string[0];
                                strInputToCheckBlank = strColumnData.Split('|');
                                // The table name is upper-cased but LiftingQuantity is compared
                                // exactly, so the slab count is recorded only when the template
                                // spells the column that way.
                                if (strBaseTable== "SCHEMESLABS" && strBaseTableColumn == "LiftingQuantity")
                                {
                                    // SlabCount is the number of '|' parts in the LiftingQuantity
                                    // cell, empty parts included. For example, "10||30" gives 3.
                                    // The slab column check compares every other slab column with
                                    // it.
                                    ViewState["SlabCount"] = strInputToCheckBlank.Length;
                                }
                                foreach (string strcheckNumeric in strInputToCheckBlank)
                                {
                                    isvalidTemplate = true;                                   
                                    // Empty parts pass the numeric test, so "5||7" is accepted.
                                    // One issue row is added for each non-numeric part.
                                    if (strcheckNumeric != "")
                                    {
                                        isvalidTemplate = IsNumeric(strcheckNumeric);
                                    }

                                    if (!isvalidTemplate)
                                    {
                                        dtIssue.Rows.Add("Insert", colNo, strColumnName, "Incorrect Value,Value must be numeric.");
                                        isValidFile = false;
                                    }
                                }
                                if (strBaseTable == "SCHEMEDETAILS" && strBaseTableColumn == "ControlValue" && strValueDesc == "GENERATIONRATE")
                                {
                                    // GENERATIONRATE values are rewritten from '|' to ',' both in
                                    // the cell and in strColumnData. For example, "1|2|3" becomes
                                    // "1,2,3". Later checks on this cell, and the generation rate
                                    // count, therefore see commas.
                                    strColumnData = strColumnData.Replace('|', ',');
                                    dtData.Rows[i][strColumnName] = strColumnData;
                                }
                            }
                            #endregion

                            #region Min Max
                            // A width rule is either "min,max" or a single max. A single value is
                            // written back to SelsalixTemplateDetailsValidation as "0,max" while
                            // validating, so "10" is stored as "0,10". The in-memory rows are not
                            // refreshed, so the update repeats for every part and every row in
                            // this run.
                            if (!string.IsNullOrEmpty(dr[r][7].ToString()))
                            {
                                isvalidTemplate = true;
                                string[] strInputToCheckBlank = new string[0];
                                strInputToCheckBlank = strColumnData.Split('|');
                                if (strInputToCheckBlank.Length > 0)
                                {
                                    foreach (string strcheckNumeric in strInputToCheckBlank)
                                    {
                                        // The rule text is re-read for every part. With a comma
                                        // only the first two pieces are used, so "3," gives a
                                        // minimum of 3 and an empty maximum, which selects the
                                        // minimum-only message below.
                                        if (dr[r][7].ToString().Contains(','))
                                        {
                                            string[] arrayString = (dr[r][7].ToString().Split(','));
                                            strMinWidth = arrayString[0];
                                            strMaxWidth = arrayString[1];
                                        }
                                        else
                                        {
                                            strMinWidth = "0";
                                            strMaxWidth = dr[r][7].ToString();
                                            strQuery = "Update SelsalixTemplateDetailsValidation set ColumnWidth=? where TemplateDetailsId=?";
                                            OdbcCommand cmWidth = new OdbcCommand(strQuery, conUrl);
                                            cmWidth.Parameters.Add(new OdbcParameter("ColumnWidth", OdbcType.VarChar)).Value = "0," + strMaxWidth;
                                            cmWidth.Parameters.Add(new OdbcParameter("TemplateDetailsId", OdbcType.VarChar)).Value = dr[r][0].ToString();
                                            cmWidth.ExecuteNonQuery();
                                        }
                                        // Each '|' part is checked and reported on its own, so a
                                        // cell with two parts of the wrong length adds two issue
                                        // rows.
                                        isvalidTemplate = IsMinMaxWidth(strcheckNumeric, strMinWidth, strMaxWidth);
                                        if (!isvalidTemplate)
                                        {
                                            // Message choice depends on the rule. An empty max
                                            // means a minimum only. Equal bounds such as "5,5"
                                            // mean an exact length. Anything else is reported as a
                                            // range.
                                            if (strMaxWidth == "")
                                                dtIssue.Rows.Add("Insert", colNo, strColumnName, "Incorrect Value,Length must be greater than or equal to " + strMinWidth + " .");
                                            else if (strMaxWidth == strMinWidth)
                                                dtIssue.Rows.Add("Insert", colNo, strColumnName, "Incorrect Value,Length must be equal to " + strMinWidth + " .");
                                            else
                                                dtIssue.Rows.Add("Insert", colNo, strColumnName, "Incorrect Value,Length must be in between " + strMinWidth + " and " + strMaxWidth + ".");
                                            isValidFile = false;
                                        }
                                    }
                                }
                            }
                            #endregion                          

                            #region Numeric Data
                            if (!string.IsNullOrEmpty(dr[r][4].ToString()))
                            {
                                // The ITEM count kept in ViewState is cleared before each lookup
                                // column. The ITEM branch of the scheme block sets it again to the
                                // number of ITEM parts minus one.
                                ViewState["pipeCountforItemID"] = 0;
                                strIdToImport = new string[50];
                                if (Convert.ToBoolean(dr[r][4].ToString()))
                                {
                                    isvalidTemplate = true;
                                    // An empty cell skips every lookup and stays empty. Otherwise
                                    // exactly one branch runs, tried in this order: DivisionId or
                                    // UserId, AreaTree parent, customer area, distributor area,
                                    // CustomerLink code, scheme tables, and the generic lookup
                                    // last.
                                    if (strColumnData != string.Empty)
                                    {
                                        #region For DivisionIdLevelId
                                        // For DivisionId and UserId the literal ALL is kept
                                        // unchanged. Otherwise each '|' part is looked up and the
                                        // cell is rebuilt from stored ids. Codes are padded to 15
                                        // characters, so "42" becomes "000000000000042".
                                        if (dsDetails.Tables[0].Rows[j]["BaseTableColumn"].ToString().Trim().ToUpper() == "DIVISIONID" || dsDetails.Tables[0].Rows[j]["BaseTableColumn"].ToString().Trim().ToUpper() == "USERID")
                                        {
                                            if (!(strColumnData.ToUpper() == "ALL"))
                                            {
                                                strIdToImport = strColumnData.Split('|');
                                                
                                                if (strIdToImport.Length > 0)
                                                {
                                                    // The cell is emptied before the rebuild, so it ends
                                                    // up holding only the ids of parts that were found,
                                                    // unless the row failed and the uploaded text is put
                                                    // back below.
                                                    dtData.Rows[i][strColumnName] = "";
                                                    foreach (string strOutletId in strIdToImport)
                                                    {                                                       
                                                            // An empty part, as in "A||B", is still passed to
                                                            // the existence check. If the check accepts it, the
                                                            // else-if below skips it, so it adds nothing to the
                                                            // rebuilt cell.
                                                            isIdExists = IsIDExistsInDataBase(strOutletId, dsDetails.Tables[0].Rows[j]);
                                                        if (!isIdExists)
                                                        {
                                                            strIdToAdd = strOutletId;
                                                            if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS")
                                                            {
                                                                strIdToAdd = strOutletId;
                                                            }
                                                            else
                                                            {
                                                                strIdToAdd = strOutletId.PadLeft(15, '0');
                                                            }

                                                            // The message names the reference table when the
                                                            // template column has one, and the base table
                                                            // otherwise.
                                                            if (dsDetails.Tables[0].Rows[j]["ReferenceTable"].ToString().Trim() != "")
                                                                dtIssue.Rows.Add("Insert", colNo, dtData.Columns[j].ColumnName, dtData.Columns[j].ColumnName + " with Id " + strIdToAdd + " is not present in " + dsDetails.Tables[0].Rows[j]["ReferenceTable"].ToString().Trim());
                                                            else
                                                                dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " with Id " + strIdToAdd + " is not present in " + dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim());

                                                            isValidFile = false;                                                            
                                                        }
                                                        else if (strOutletId != "")
                                                        {
                                                            if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS" || strReferenceColumn.ToUpper() == "CODE")
                                                            {
                                                                // For NAME, ALIAS and CODE reference columns the id
                                                                // appended is ViewState strValueIdToAdd. It is read
                                                                // straight after the IsIDExistsInDataBase call for
                                                                // this part.
                                                                dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName] + (string)ViewState["strValueIdToAdd"] + "|";
                                                            }
                                                            else
                                                            {
                                                                dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName] + strOutletId.PadLeft(15, '0') + "|";
                                                            }
                                                        }
                                                    }
                                                    // If the row already failed, in this column or an
                                                    // earlier one, the uploaded text is put back, so the
                                                    // invalid table shows what the user sent. Otherwise
                                                    // the trailing '|' is dropped, so "A|B|" becomes
                                                    // "A|B".
                                                    if (!isValidFile)
                                                        dtData.Rows[i][strColumnName] = strColumnData;
                                                    else if (dtData.Rows[i][strColumnName].ToString().EndsWith("|"))
                                                        dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName].ToString().Substring(0, dtData.Rows[i][strColumnName].ToString().Length - 1);
                                                }
                                            }
                                        }
                                        #endregion
                                        #region  Area based  Validation
                                        else if (dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim().ToUpper() == "AREATREE" && dsDetails.Tables[0].Rows[j]["BaseTableColumn"].ToString().Trim().ToUpper() == "PARENTID")
                                        {
                                            // A parent area must exist and must not be at level 7.
                                            // The count below is "0" for an accepted parent, and
                                            // the cell is then rewritten to its stored id.
                                            isIdExists = IsIDExistsInDataBase(strColumnData, dsDetails.Tables[0].Rows[j]);

                                            if (!isIdExists)
                                            {
                                                strIdToAdd = strColumnData;
                                                if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS")
                                                {
                                                    strIdToAdd = strColumnData;
                                                }
                                                else
                                                {
                                                    strIdToAdd = strColumnData.PadLeft(15, '0');
                                                }
                                                if (dsDetails.Tables[0].Rows[j]["ReferenceTable"].ToString().Trim() != "")
                                                    dtIssue.Rows.Add("Insert", colNo, dtData.Columns[strColumnName].ColumnName, dtData.Columns[strColumnName].ColumnName + " with Id " + strIdToAdd + " is not present in " + dsDetails.Tables[0].Rows[j]["ReferenceTable"].ToString().Trim());
                                                else
                                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " with Id " + strIdToAdd + " is not present in " + dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim());
                                                isValidFile = false;
                                            }
                                            else
                                            {
                                                if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS")
                                                {
                                                    // For NAME and ALIAS the area is found by its name
                                                    // in ArealevelMaster and joined to its level 7 rows
                                                    // in the area tree. Codes are padded to 15
                                                    // characters and looked up directly.
                                                    strQuery = "select count(*) from ArealevelMaster,areatree Where ArealevelMaster.AREAID=areatree.AreaId  and areatree.levelid=?  and Area=? ";
                                                    cm = new OdbcCommand(strQuery, conUrl);                                                                                                         
                                                    cm.Parameters.Add(new OdbcParameter("levelid", OdbcType.VarChar)).Value = "0000000007";
                                                    cm.Parameters.Add(new OdbcParameter("Area", OdbcType.VarChar)).Value = strColumnData;
                                                    strIdToAdd = strColumnData;
                                                }
                                                else
                                                {
                                                    strQuery = "select count(*) from areatree where areaid=? and levelid=?";
                                                    cm = new OdbcCommand(strQuery, conUrl);
                                                    cm.Parameters.Add(new OdbcParameter("areaid", OdbcType.VarChar)).Value = strColumnData.PadLeft(15, '0');
                                                    cm.Parameters.Add(new OdbcParameter("levelid", OdbcType.VarChar)).Value = "0000000007";
                                                    strIdToAdd = strColumnData.PadLeft(15, '0');
                                                }
                                                strOnlyAreaLevel = Convert.ToString(cm.ExecuteScalar());

                                                if (strOnlyAreaLevel == "0")
                                                {
                                                    if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS")
                                                    {
                                                        // The stored id for a named parent is taken from
                                                        // ViewState strValueIdToAdd, read right after the
                                                        // existence check for this cell.
                                                        dtData.Rows[i][strColumnName] = (string)ViewState["strValueIdToAdd"];
                                                    }
                                                    else
                                                    {
                                                        dtData.Rows[i][strColumnName] = strIdToAdd.PadLeft(15, '0');
                                                    }
                                                }
                                                else
                                                {
                                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " with value " + strIdToAdd + " should not an leaf node.");
                                                    isValidFile = false;
                                                }
                                            }
                                        }
                                        else if (dsDetails.Tables[0].Rows[j]["ColumnName"].ToString().Trim().ToUpper() == strAreaColumn.ToUpper() && isError != false)
                                        {
                                            // The customer area must have a level 7 row in the
                                            // area tree. A name is first turned into its AreaId,
                                            // and an unknown name yields an empty id that is
                                            // reported as not a leaf, with the uploaded name kept
                                            // in strIdToAdd for the message. A code such as 42 is
                                            // shown as "000000000000042".
                                            strIdToAdd = strColumnData.PadLeft(15, '0');
                                            if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS")
                                            {
                                                strIdToAdd = strColumnData;
                                                strQuery = "select AreaId from arealevelmaster where Area=?";
                                                cm = new OdbcCommand(strQuery, conUrl);
                                                cm.Parameters.Add(new OdbcParameter("Area", OdbcType.VarChar)).Value = strColumnData;
                                                strColumnData = Convert.ToString(cm.ExecuteScalar());
                                            }

                                            string strWidth = string.Empty;
                                            if (strColumnData != "")
                                            {
                                                strQuery = "select count(*) from areatree where areaid=? and levelid=?";
                                                cm = new OdbcCommand(strQuery, conUrl);
                                                cm.Parameters.Add(new OdbcParameter("areaid", OdbcType.VarChar)).Value = strColumnData.PadLeft(15, '0');
                                                cm.Parameters.Add(new OdbcParameter("levelid", OdbcType.VarChar)).Value = "0000000007";
                                                strWidth = Convert.ToString(cm.ExecuteScalar());
                                            }
                                            // An unknown area or a count of "0" is reported. On
                                            // success the cell is replaced by the 15-character id,
                                            // so "42" is stored as "000000000000042".
                                            if (strColumnData == ""||  strWidth== "0")
                                            {
                                                dtIssue.Rows.Add("Insert", colNo, dtData.Columns[strColumnName].ColumnName, dtData.Columns[strColumnName].ColumnName + " with value " + strIdToAdd + " must be a leaf node.");
                                                isValidFile = false;
                                            }
                                            else
                                            {
                                                dtData.Rows[i][strColumnName] = strColumnData.PadLeft(15, '0');
                                            }
                                        }
                                        else if (dsDetails.Tables[0].Rows[j]["ColumnName"].ToString().Trim().ToUpper() == strAreaColumn.ToUpper() && boolvalidEmail != false)
                                        {
                                            // The distributor area must exist and have at least
                                            // one level 7 area beneath it, counted through
                                            // fnGetTreeAreaChildren on the padded code. strIdToAdd
                                            // holds the padded code for the message.
                                            strIdToAdd = strColumnData.PadLeft(15, '0');
                                            isIdExists = IsIDExistsInDataBase(strColumnData, dsDetails.Tables[0].Rows[j]);
                                            if (isIdExists)
                                            {
                                                string strColcount = string.Empty;
                                              
                                                if (strColumnData != "")
                                                {
                                                    strQuery = "select count(*) from fnGetTreeAreaChildren(?) where convert(int,arealevel) = ?";
                                                    cm = new OdbcCommand(strQuery, conUrl);
                                                    cm.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = strColumnData.PadLeft(15, '0');
                                                    cm.Parameters.Add(new OdbcParameter("arealevel", OdbcType.VarChar)).Value = "7";

                                                    strColcount = Convert.ToString(cm.ExecuteScalar());
                                                }
                                                if (strColumnData == ""||  strColcount== "0")
                                                {
                                                    dtIssue.Rows.Add("Insert", colNo, dtData.Columns[strColumnName].ColumnName, dtData.Columns[strColumnName].ColumnName + " with value " + strIdToAdd + " not having 7th level area.");
                                                    isValidFile = false;
                                                }
                                                else
                                                {
                                                    dtData.Rows[i][strColumnName] = strColumnData.PadLeft(15, '0');
                                                   
                                                }
                                                
                                            }
                                            else
                                            {
                                                strIdToAdd = strColumnData;
                                                // GROUPID is treated like NAME and ALIAS here, so
                                                // the message shows the uploaded text without
                                                // padding.
                                                if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS" || strReferenceColumn.ToUpper() == "GROUPID")
                                                {
                                                    strIdToAdd = strColumnData;
                                                }
                                                else
                                                {
                                                    strIdToAdd = strColumnData.PadLeft(15, '0');
                                                }
                                                if (dsDetails.Tables[0].Rows[j]["ReferenceTable"].ToString().Trim() != "")
                                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " with value " + strIdToAdd + " is not present in " + dsDetails.Tables[0].Rows[j]["ReferenceTable"].ToString().Trim());
                                                else
                                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " with Id " + strIdToAdd + " is not present in " + dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim());

                                                isValidFile = false;
                                            }
                                        }
                                        #endregion


                                        #region Customers and outlets Validation
                                        else if ((dsDetails.Tables[0].Rows[j]["ColumnName"].ToString().Trim().ToUpper() == strAddress5.ToUpper() || dsDetails.Tables[0].Rows[j]["ColumnName"].ToString().Trim().ToUpper() == strExceptionCode.ToUpper()) && isError)
                                        {
                                            // This branch runs for the CustomerLink code column or
                                            // the CUSTOMERLINKEXCEPTION code column, and only in
                                            // templates with CustomerMaster columns. arrayStytem
                                            // stays empty when neither partner column exists,
                                            // which skips the code check.
                                            string[] arrayStytem = new string[0];
                                            // Part counts are compared with the DistributorId
                                            // column when the template has one. Otherwise they are
                                            // compared with the CustomerLink code column, which
                                            // for that column itself compares the cell with its
                                            // own parts.
                                            if (strAddress4 != "")
                                            {
                                                // The partner cell is cast to string, so it must
                                                // hold text; a DBNull there ends validation through
                                                // the catch block.
                                                string UserMasterData = (string)dtData.Rows[i][strAddress4];
                                                strIdToImport = UserMasterData.Split('|');

                                                arrayStytem = strColumnData.Split('|');

                                                if (strIdToImport.Length != arrayStytem.Length)
                                                {
                                                    string strColName = dtData.Columns[strAddress4].ColumnName + "," + strColumnName;
                                                    dtIssue.Rows.Add("Insert", colNo, strColName, "Count of Values From " + strColName + " should be same");
                                                    isValidFile = false;

                                                }
                                            }
                                            else if (strAddress5 != "")
                                            {
                                                string customerDivision = (string)dtData.Rows[i][strAddress5];
                                                strIdToImport = customerDivision.Split('|');

                                                arrayStytem = strColumnData.Split('|');

                                                if (strIdToImport.Length != arrayStytem.Length)
                                                {
                                                    string strColName = dtData.Columns[strAddress5].ColumnName + "," + strColumnName;
                                                    dtIssue.Rows.Add("Insert", colNo, strColName, "Count of Values From " + strColName + " should be same");
                                                    isValidFile = false;

                                                }
                                            }
                                            string customerLink = string.Empty;
                                            if (arrayStytem.Length > 0)
                                            {
                                                // Every '|' part is looked up among CustomerLink
                                                // codes. Found parts are joined again, so "C1|X|C3"
                                                // with X unknown becomes "C1|C3". If no part is
                                                // found, the cell keeps its uploaded text.
                                                foreach (string strValue in arrayStytem)
                                                {
                                                    strQuery = "select count(Code) from CustomerLink where Code=? ";
                                                    cm = new OdbcCommand(strQuery, conUrl);
                                                    cm.Parameters.Add(new OdbcParameter("Code", OdbcType.VarChar)).Value = strValue;                                                       
                                                    int code = Convert.ToInt32(cm.ExecuteScalar());
                                                    if (code == 0)
                                                    {
                                                        dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " with value " + strValue + "Not present in CustomerLink Table");
                                                        isValidFile = false;
                                                    }
                                                    else
                                                    {
                                                        customerLink = customerLink + strValue + '|';
                                                        dtData.Rows[i][strColumnName] = customerLink;
                                                    }
                                                        
                                                }
                                                if(dtData.Rows[i][strColumnName].ToString().EndsWith("|"))
                                                    dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName].ToString().Substring(0, dtData.Rows[i][strColumnName].ToString().Length - 1);
                                            }
                                        }
                                        #endregion
                                        else if (dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim().ToUpper() == "SCHEMEDETAILS" || dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim().ToUpper() == "SCHEMEMASTER" || dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim().ToUpper() == "SCHEMESLABS")
                                        {
                                            #region SchemeMaster
                                            string[] stringceck = null;
                                            int pipeCount = 0;
                                            string pipeSeparted = "|";
                                            // SchemeSlabs cells keep '|' between accepted values.
                                            // SchemeMaster and SchemeDetails cells are rebuilt
                                            // with ','. The later GENERATIONRATE and ITEM checks
                                            // split on ',' because of this.
                                            if(dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim().ToUpper() != "SCHEMESLABS")           
                                            {
                                                pipeSeparted = ",";
                                            }

                                            // Values are first split on the LogSeparater setting
                                            // into groups, then each group on '|'. Taking S as
                                            // that setting, a ControlValue of "1|2" S "3" ends as
                                            // ''000000000000001'',''000000000000002''|''000000000000003''.
                                            // Items inside a group are joined by ',' (or '|' for
                                            // SchemeSlabs), and groups are joined by '|'.
                                            if (strColumnData.Contains(strisInternal))
                                                stringceck = strColumnData.Split(new[] { strisInternal }, StringSplitOptions.None);
                                            else
                                                stringceck = strColumnData.Split('|');                                            

                                            if (stringceck.Length > 0)
                                            {
                                                pipeCount = 0;
                                                ViewState["PipeSeparetedId"] = "";
                                                foreach (string stringceck1 in stringceck)
                                                {
                                                    // The first part clears the cell so the rebuild
                                                    // starts from nothing, and every later part appends
                                                    // to it.
                                                    if (pipeCount == 0)
                                                    {
                                                        dtData.Rows[i][strColumnName] = string.Empty;
                                                    }
                                                    else
                                                    {
                                                        // At a group boundary, the separator left by the
                                                        // previous group's last item is swapped for '|'.
                                                        // This only happens when the cell used the
                                                        // LogSeparater setting. pipeCount counts every part,
                                                        // empty ones included, so it only tells the first
                                                        // part from the rest.
                                                        if (strColumnData.Contains(strisInternal) && dtData.Rows[i][strColumnName].ToString().Length > 0)
                                                            dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName].ToString().Substring(0, dtData.Rows[i][strColumnName].ToString().Length - 1) + "|";
                                                    }

                                                    strIdToImport = stringceck1.Split('|');
                                                    foreach (string strgroupid in strIdToImport)
                                                    {
                                                        // Empty parts skip the lookup. Only SchemeSlabs gift
                                                        // and free item columns keep a slot for them, in the
                                                        // else branch below.
                                                        if (!string.IsNullOrEmpty(strgroupid))
                                                        {
                                                            isIdExists = IsIDExistsInDataBase(strgroupid, dsDetails.Tables[0].Rows[j]);
                                                            if (!isIdExists)
                                                            {

                                                                strIdToAdd = strgroupid;
                                                                if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS")
                                                                {
                                                                    strIdToAdd = strgroupid;
                                                                }
                                                                else
                                                                {
                                                                    strIdToAdd = strgroupid.PadLeft(15, '0');
                                                                }
                                                                if (strReferenceTable != " ")
                                                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " with value " + strIdToAdd + " is not present in " + dsDetails.Tables[0].Rows[j]["ReferenceTable"].ToString().Trim());
                                                                else
                                                                    dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " with Id " + strIdToAdd + " is not present in " + dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim());
                                                                isValidFile = false;
                                                            }
                                                            else if (strBaseTableColumn.ToUpper()=="CONTROLVALUE")
                                                            {
                                                                // ControlValue ids are padded to 15 characters and
                                                                // wrapped in doubled single quotes, so 42 becomes
                                                                // ''000000000000042'' followed by the separator. The
                                                                // ITEM and CONTRIBUTIONITEM comparisons further down
                                                                // compare these wrapped strings, not the raw codes.
                                                                dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName] + "'" + "'" + strgroupid.PadLeft(15, '0') + "'" + "'" + pipeSeparted;
                                                            }
                                                            else if (strBaseTableColumn.ToUpper() == "CONTROLID")
                                                            {
                                                                // ControlId values are kept unpadded and always
                                                                // joined with '|'. The CustomerClassificationIDCount
                                                                // taken from this cell counts '|' parts.
                                                                dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName] + strgroupid + "|" ;
                                                            }
                                                            else if (!string.IsNullOrEmpty(dr[r][6].ToString()) && Convert.ToBoolean(dr[r][6].ToString()))
                                                            {
                                                            // Columns flagged as numeric lists keep their plain
                                                            // value, for example a rate of 5 stays "5", instead
                                                            // of being padded as an id.
                                                            dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName] + strgroupid + pipeSeparted;
                                                            }
                                                            else
                                                            {
                                                                // Other ids are padded to 15 characters, so 7
                                                                // becomes "000000000000007", followed by ',' or '|'
                                                                // depending on the table.
                                                                dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName] + strgroupid.PadLeft(15, '0') + pipeSeparted;
                                                            }

                                                        }
                                                        else
                                                        {
                                                            if (dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim().ToUpper() == "SCHEMESLABS")
                                                            {
                                                                // For GiftId and FreeItemId an empty part still
                                                                // appends a separator, so "G1||G3" keeps three
                                                                // positions. The gift/free item pairing check
                                                                // compares these positions one by one with the
                                                                // quantity column.
                                                                if (strBaseTableColumn.ToUpper()== "GIFTID" || strBaseTableColumn.ToUpper() == "FREEITEMID")
                                                                {
                                                                    dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName] + strgroupid + pipeSeparted;
                                                                }
                                                            }
                                                        }
                                                        pipeCount++;
                                                    }
                                                }
                                            }
                                            string LastSpearator = dtData.Rows[i][strColumnName].ToString();

                                            // Only one trailing character is removed. It can be
                                            // the last ',' or '|' left by the rebuild loop.
                                            if (LastSpearator.EndsWith(pipeSeparted) || LastSpearator.EndsWith("|"))
                                            {
                                                LastSpearator= LastSpearator.Remove(LastSpearator.Length - 1);
                                                dtData.Rows[i][strColumnName] = LastSpearator;
                                            }
                                            #endregion
                                        }
                                        else
                                        {



                                            // Generic lookup. A single accepted part replaces the
                                            // cell, and several accepted parts are appended one by
                                            // one. For example, "7|8" becomes
                                            // "000000000000007|000000000000008" when the reference
                                            // column is not NAME, ALIAS, GROUPID or CODE.
                                            strIdToImport = strColumnData.Split('|');

                                            if (strIdToImport.Length > 0)
                                            {
                                                dtData.Rows[i][strColumnName] = "";
                                                foreach (string strOutletId in strIdToImport)
                                                {
                                                        // Each part, empty ones included, goes through the
                                                        // existence check before it is kept.
                                                        isIdExists = IsIDExistsInDataBase(strOutletId, dsDetails.Tables[0].Rows[j]);
                                                        if (!isIdExists)
                                                        {

                                                            strIdToAdd = strOutletId;
                                                            // GROUPID and CODE are listed here as well as NAME
                                                            // and ALIAS, so for those references the issue
                                                            // message shows the value as uploaded rather than
                                                            // padded.
                                                            if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS" || strReferenceColumn.ToUpper() == "GROUPID" || strReferenceColumn.ToUpper() == "CODE")
                                                            {
                                                                strIdToAdd = strOutletId;
                                                            }
                                                            else
                                                            {
                                                                strIdToAdd = strOutletId.PadLeft(15, '0');
                                                            }
                                                            if (dsDetails.Tables[0].Rows[j]["ReferenceTable"].ToString().Trim() != "")
                                                                dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " with value " + strIdToAdd + " is not present in " + dsDetails.Tables[0].Rows[j]["ReferenceTable"].ToString().Trim());
                                                            else
                                                                dtIssue.Rows.Add("Insert", colNo, strColumnName, strColumnName + " with Id " + strIdToAdd + " is not present in " + dsDetails.Tables[0].Rows[j]["BaseTable"].ToString().Trim());

                                                            isValidFile = false;
                                                        }
                                                        else
                                                        {
                                                            if (strIdToImport.Length > 1)
                                                            {
                                                                if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS" || strReferenceColumn.ToUpper() == "GROUPID" || strReferenceColumn.ToUpper() == "CODE")
                                                                {
                                                                    // For NAME, ALIAS, GROUPID and CODE references the
                                                                    // stored id comes from ViewState strValueIdToAdd,
                                                                    // read right after this part's existence check.
                                                                    // Other references are padded to 15 characters.
                                                                    dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName] + (string)ViewState["strValueIdToAdd"] + "|";
                                                                }
                                                                else
                                                                {
                                                                    dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName] + strOutletId.PadLeft(15, '0') + "|";
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (strReferenceColumn.ToUpper() == "NAME" || strReferenceColumn.ToUpper() == "ALIAS" || strReferenceColumn.ToUpper() == "GROUPID" || strReferenceColumn.ToUpper() == "CODE")
                                                                {
                                                                    dtData.Rows[i][strColumnName] = (string)ViewState["strValueIdToAdd"] + "|";
                                                                }
                                                                else
                                                                {
                                                                    dtData.Rows[i][strColumnName] = strOutletId.PadLeft(15, '0') + "|";
                                                                }
                                                            }
                                                        }
                                                }
                                                // The trailing '|' left by the last kept part is
                                                // dropped. A cell whose parts all failed stays empty
                                                // here, unlike the DivisionId and UserId branch,
                                                // which puts the uploaded text back.
                                                if (dtData.Rows[i][strColumnName].ToString().EndsWith("|"))
                                                    dtData.Rows[i][strColumnName] = dtData.Rows[i][strColumnName].ToString().Substring(0, dtData.Rows[i][strColumnName].ToString().Length - 1);
                                            }

                                        }
                                    }
                                }
                            }
                            #endregion

                            #region DistributorFileTypes
                            // This runs for every DistributorFileTypeSettings column, and the
                            // setting is read again each time. Only DateFormat and FileSequence
                            // columns are then checked.
                            if (strBaseTable == "DISTRIBUTORFILETYPESETTINGS")
                            {
                                // strValueDesc is cleared and reused to collect the keywords that
                                // are not accepted, each followed by a comma.
                                strValueDesc = string.Empty;
                                strQuery = "select Name from settings where id =?";
                                cm = new OdbcCommand(strQuery, conUrl);
                                cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = "SelsalixInputFiles";
                                strAreaLevelId = Convert.ToString(cm.ExecuteScalar());
                                // When the SelsalixInputFiles setting is blank, this fixed list of
                                // file keywords is used.
                                if (strAreaLevelId.Trim() == "")
                                    strAreaLevelId = "PRODUCT,RETAILER,SALE,PURCHASE,ADJUSTMENT";

                                // The DateFormat test is case-sensitive. "dd-MM-yyyy" passes,
                                // while "DD-MM-YYYY" is reported because it has no 'd' or 'y'. A
                                // format with neither '-' nor '/' gets its own issue row.
                                if (strBaseTableColumn.ToUpper() == "DATEFORMAT")
                                {
                                    if (!strColumnData.Contains('-') && !strColumnData.Contains('/'))
                                    {
                                        dtIssue.Rows.Add("Insert", colNo, strColumnName, "Invalid date separator,expected separators are - and /.");
                                        isValidFile = false;
                                    }
                                    if (!strColumnData.Contains("d") || !strColumnData.Contains("M") || !strColumnData.Contains("y"))
                                    {
                                        dtIssue.Rows.Add("Insert", colNo, strColumnName, "Invalid date Format,expected date in dd,Month in MM or MMM and year in yy or yyyy");
                                        isValidFile = false;
                                    }
                                }
                                if (strBaseTableColumn.ToUpper() == "FILESEQUENCE")
                                {
                                    // strIds counts every '|' part, empty ones included, and the
                                    // same count is compared with NoOfFiles below, so
                                    // "SALE||PRODUCT" needs a NoOfFiles of 3.
                                    string[] strIds = strColumnData.Split('|');
                                    foreach (string strId in strIds)
                                    {
                                        // A keyword passes when it appears anywhere in the comma
                                        // list as text. With the default list, "SAL" passes
                                        // because it is inside SALE, and an empty part passes as
                                        // well.
                                        if (!strAreaLevelId.Contains(strId))
                                        {
                                            strValueDesc = strValueDesc + strId + ",";
                                        }
                                    }
                                   
                                    // Only when every keyword is accepted is the cell rewritten
                                    // with commas, so "SALE|PRODUCT" becomes "SALE,PRODUCT".
                                    if (strValueDesc.Trim() == "")
                                    {
                                        dtData.Rows[i][strColumnName] = strColumnData.Replace('|', ',');
                                    }
                                    else
                                    {
                                        dtIssue.Rows.Add("Insert", colNo, strColumnName, strValueDesc + " keywords for file are not valid.");
                                        isValidFile = false;
                                    }

                                    #region Check no. of file count 
                                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=? and BaseTableColumn=?";
                                    cm = new OdbcCommand(strQuery, conUrl);
                                    cm.Parameters.Add(new OdbcParameter("TemplateMasterId", OdbcType.Int)).Value = templateId;
                                    cm.Parameters.Add(new OdbcParameter("BaseTableColumn", OdbcType.VarChar)).Value = "NoOfFiles";
                                    strValueDesc = Convert.ToString(cm.ExecuteScalar());

                                    // The NoOfFiles header is looked up for this template, and the
                                    // cell under it is read from the same row.
                                    string NoOfFiles = dtData.Rows[i][strValueDesc].ToString();
                                    if (NoOfFiles !="")
                                    {
                                        // The NoOfFiles column must equal the number of
                                        // FileSequence parts. A non-numeric value makes
                                        // Convert.ToInt32 throw a FormatException, which ends
                                        // validation through the catch block. strValueDesc is
                                        // reused here to hold that column's header.
                                        if (Convert.ToInt32(NoOfFiles) != strIds.Length)
                                        {
                                            dtIssue.Rows.Add("Insert", colNo, strValueDesc, strValueDesc + " does not match " + strColumnName + " value.");
                                            isValidFile = false;
                                        }
                                    }
                                    else
                                    {
                                        dtIssue.Rows.Add("Insert", colNo, strValueDesc, strValueDesc + " Column should not blank.");
                                        isValidFile = false;
                                    }
                                    #endregion
                                }


                            }
                            #endregion

                            #region DistributorDivisionVerfication
                            // The value is read from the upload column named VALIDATEDFROMDATE and
                            // parsed by Convert.ToDateTime with the current culture. It is written
                            // to strColumnName as year-month-day with a 00:00:00 time, and text
                            // that does not parse throws into the catch block.
                            if (strBaseTable == "DISTRIBUTORDIVISIONVERIFICATION" && strBaseTableColumn.ToUpper() == "VALIDATEDFROMDATE")
                            {

                                
                                DateTime dateFormat= Convert.ToDateTime(dtData.Rows[i]["VALIDATEDFROMDATE"]);
                                string strDateFormat = dateFormat.Date.ToString("yyyy-MM-dd HH:mm:ss");

                                dtData.Rows[i][strColumnName] = strDateFormat;

                            }
                            #endregion
                        }
                    }
                    // This block runs once per row, after every column of the row has been checked
                    // and rewritten, so it sees stored ids and converted separators rather than
                    // the uploaded text. strBaseTable still holds the upper-cased base table of
                    // the last template column that had validation rows, so the block runs when
                    // that column belongs to one of the three scheme tables.
                    if (strBaseTable == "SCHEMEDETAILS" || strBaseTable == "SCHEMEMASTER" || strBaseTable == "SCHEMESLABS")
                    {
                        // Both selections ignore case and return rows in the order they were
                        // filled, which is template Sequence order. The ITEM, ControlId and
                        // customer checks below depend on that order.
                        DataRow[] drSlabDetails = dsDetails.Tables[0].Select("BaseTable = 'SchemeSlabs'");
                        DataRow[] drSchemeDetails = dsDetails.Tables[0].Select("BaseTable = 'SchemeDetails'");
                        string strLiftingQty = string.Empty;
                        string strLiftingRate = string.Empty;
                        string[] strSlabLiftingQty = null;
                         // dtrVariable is the same DataRow as dtData.Rows[i], so reads through it
                         // see this row's rewritten values.
                         DataRow dtrVariable=dtData.Rows[i];
                        string strHeaderName = string.Empty;
                        string strHeaderValue = string.Empty;
                        int getSlabCount = 0;
                        int getActualSlabCount = 0;

                        #region SlabDependent
                        // Select returns an empty array, not null, when no column matches, so with
                        // no SchemeSlabs columns the loop below does nothing.
                        if (drSlabDetails != null)
                        {

                            for (int m = 0; m <= drSlabDetails.GetUpperBound(0); m++)
                            {
                                strLiftingQty = drSlabDetails[m]["ColumnName"].ToString();
                                strHeaderName = drSlabDetails[m]["ColumnName"].ToString();
                                if (strLiftingQty != "LiftingQuantity")
                                {
                                     // ViewState SlabCount becomes an int only after the numeric
                                     // list check has run on the SchemeSlabs LiftingQuantity
                                     // column in this request. Before that it holds the empty
                                     // string set at the start, and this cast throws into the
                                     // catch block. Every SchemeSlabs column whose header is not
                                     // literally LiftingQuantity must have the same number of '|'
                                     // parts. For example, LiftingQuantity "10|20|30" gives 3, so
                                     // a slab column "5|6" is reported.
                                     getSlabCount =  (int)ViewState["SlabCount"];
                                    // The slab cell is read after this row's rewrites. In a slab
                                    // column with the lookup flag, empty parts other than gift and
                                    // free item ones were dropped there and no longer count.
                                    strLiftingRate = dtrVariable[strHeaderName].ToString();
                                    strSlabLiftingQty = strLiftingRate.Split('|');
                                    getActualSlabCount = strSlabLiftingQty.Length;

                                    if (getActualSlabCount != getSlabCount)
                                    {
                                        dtIssue.Rows.Add("Insert", colNo, strHeaderName, "Incorrect Number of '|' Separated values (value should be'" + getSlabCount + "' in count )");
                                        isValidFile = false;
                                    }
                                }
                            }
                        }
                        #endregion


                        // Each pairing is checked position by position, and only when both columns
                        // split into the same number of parts. For example, GiftId "G1||G3" with
                        // GiftQuantity "2||" passes position 2, because both are blank, and is
                        // reported at position 3. These issue rows do not clear isValidFile, so
                        // the row still lands in the valid table, but the added issue makes the
                        // method return false.
                        foreach (DataRow schemeGiftFreeItem in dt_GiftFreeItem.Rows)
                        {
                            string stSourceSeparaterValue = schemeGiftFreeItem["SourceColumn"].ToString();
                            string stDependentSeparaterValue = schemeGiftFreeItem["DependentColumn"].ToString();
                            string strColumnNameSource = string.Empty;
                            string strColumnNameDepenedent = string.Empty;
                            string[] strSeperaterColumnVal = null;
                            string[] strSeperaterDepenedentColumnVal = null;
                            // If several template columns share this BaseTableColumn, the loop
                            // keeps the split of the last one.
                            DataRow[] drSchemeSeparatercolumn = dsDetails.Tables[0].Select("BaseTableColumn ='" + stSourceSeparaterValue + "'");
                            if (drSchemeSeparatercolumn != null)
                            {
                                for (int m = 0; m <= drSchemeSeparatercolumn.GetUpperBound(0); m++)
                                {
                                    strColumnName = drSlabDetails[m]["ColumnName"].ToString();
                                    strColumnNameSource = drSchemeSeparatercolumn[m]["ColumnName"].ToString();
                                    strHeaderValue = dtData.Rows[i][strColumnNameSource].ToString();
                                    strSeperaterColumnVal = strHeaderValue.Split('|');
                                }
                            }

                            DataRow[] drSchemeSeparatercolumn1 = dsDetails.Tables[0].Select("BaseTableColumn ='" + stDependentSeparaterValue + "'");
                            if (drSchemeSeparatercolumn1 != null)
                            {
                                for (int m = 0; m <= drSchemeSeparatercolumn1.GetUpperBound(0); m++)
                                {
                                    strColumnName = drSlabDetails[m]["ColumnName"].ToString();
                                    strColumnNameDepenedent = drSchemeSeparatercolumn1[m]["ColumnName"].ToString();
                                    string strHeaderValue1 = dtData.Rows[i][strColumnNameDepenedent].ToString();
                                    strSeperaterDepenedentColumnVal = strHeaderValue1.Split('|');
                                }
                            }
                            // The pairing is skipped when either column is missing from the
                            // template or when their part counts differ.
                            if (strSeperaterColumnVal != null && strSeperaterDepenedentColumnVal != null && strSeperaterColumnVal.Length == strSeperaterDepenedentColumnVal.Length)
                            {
                                for (int m = 0; m < strSeperaterColumnVal.Length; m++)
                                {
                                    for (int n = 0; n < strSeperaterDepenedentColumnVal.Length; n++)
                                    {
                                        if (m == n)
                                        {
                                            if (strSeperaterColumnVal[m].ToString() == "" && strSeperaterDepenedentColumnVal[n].ToString() != "")
                                            {
                                                dtIssue.Rows.Add("Insert", colNo, strColumnNameSource, "  if  ' " + strColumnNameSource + "    Values  are empty  then '" + strColumnNameDepenedent + "' can not be Define ");
                                            }
                                            else if (strSeperaterDepenedentColumnVal[n].ToString() == "" && strSeperaterColumnVal[m].ToString() != "")
                                            {
                                                dtIssue.Rows.Add("Insert", colNo, strColumnNameDepenedent," '" + strColumnNameDepenedent + "'Values can not be empty ");
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        foreach (DataRow cashAllowance in dt_depColumn.Rows)
                        {
                            string stSourceSeparaterValue = cashAllowance["SourceColumn"].ToString();
                            string stDependentSeparaterValue = cashAllowance["DependentColumn"].ToString();

                            string strSepValue = string.Empty;

                            string[] strdependantSeparaterColumnVal = null;
                            // The allowed list is split once per entry, and the comparison is
                            // exact text, so "01" is not accepted where "1" is.
                            string[] dependentSeparaterVal = stDependentSeparaterValue.Split(',');

                            DataRow[] drCashAlloseparatercolumn = dsDetails.Tables[0].Select("BaseTableColumn ='" + stSourceSeparaterValue + "'");
                            if (drCashAlloseparatercolumn != null)
                            {
                                for (int m = 0; m <= drCashAlloseparatercolumn.GetUpperBound(0); m++)
                                {                                    
                                    strHeaderName = drCashAlloseparatercolumn[m]["ColumnName"].ToString();
                                    strSepValue = drCashAlloseparatercolumn[m]["ColumnName"].ToString();
                                    strHeaderValue = dtData.Rows[i][strSepValue].ToString();
                                    strdependantSeparaterColumnVal = strHeaderValue.Split('|');
                                }
                            }

                            if (strdependantSeparaterColumnVal != null)
                            {
                                // LINQ Except gives the distinct uploaded parts that are not in
                                // the allowed list. For CashDiscountType "1|4" the difference is
                                // {"4"} and the cell is reported. An empty cell splits to a single
                                // "" and is reported too. The check is skipped only when the
                                // template has no column for that BaseTableColumn.
                                string[] difference = strdependantSeparaterColumnVal.Except(dependentSeparaterVal).ToArray();

                                if (difference.Length > 0)
                                {
                                    // The message lists the allowed values joined with ',', for
                                    // example '1,2,3' for CashDiscountType.
                                    string stValues = string.Join(",", dependentSeparaterVal);
                                    dtIssue.Rows.Add("Insert", colNo, strHeaderName, " '" + strHeaderName + "'values must be in between '" + stValues + "' ");

                                    isValidFile = false;
                                }
                            }
                        }

                        if (drSchemeDetails != null)
                        {
                            string strControlValue = string.Empty;
                            string strActualHeaderName = string.Empty;
                            // SchemeDetails columns are visited in template order. This loop
                            // reassigns the outer column variables, and the next row's column loop
                            // sets them again before they are read.
                            for (int m = 0; m <= drSchemeDetails.GetUpperBound(0); m++)
                            {
                                strBaseTableColumn = drSchemeDetails[m]["BaseTableColumn"].ToString();
                                strColumnName = drSchemeDetails[m]["ColumnName"].ToString();
                                strReferenceColumn = drSchemeDetails[m]["ReferenceColumn"].ToString().Trim().ToUpper();
                                strReferenceTable = drSchemeDetails[m]["ReferenceTable"].ToString().Trim().ToUpper();
                                strValueDesc = drSchemeDetails[m]["GroupId"].ToString().Trim().ToUpper();
                                string[] stringceck = null;

                                char seprator = '|';

                                // GENERATIONRATE ControlValue is excluded here because it is
                                // handled by its own branch below. Every other ControlValue is
                                // split on ',' to match the rebuild done in the lookup step.
                                if (strBaseTableColumn.ToUpper() == "CONTROLVALUE" && strValueDesc!="GENERATIONRATE")
                                {
                                    seprator = ',';

                                    // The ITEM list is stored in ViewState for the
                                    // CONTRIBUTIONITEM and GENERATIONRATE checks of the same row.
                                    // Those template columns must come after the ITEM column in
                                    // template order, or they read the list left by the previous
                                    // row.
                                    if(strReferenceTable == "PITEM" && strReferenceColumn == "ITEMID" && strValueDesc == "ITEM")
                                    {
                                        strControlValue = dtData.Rows[i][strColumnName].ToString();
                                        strActualHeaderName = strColumnName;
                                        // The ITEM cell at this point holds wrapped ids joined by
                                        // ',', so splitting on ',' gives one entry per item, for
                                        // example two entries for
                                        // ''000000000000001'',''000000000000002''.
                                        stringceck = strControlValue.Split(seprator);
                                        ViewState["ItemIdToComapare"] = stringceck;
                                        if (stringceck.Length>0)
                                            ViewState["pipeCountforItemID"] = stringceck.Length-1;
                                        else
                                            ViewState["pipeCountforItemID"] = 0;
                                    }

                                    else if (strReferenceTable == "PITEM" && strReferenceColumn == "ITEMID" && strValueDesc == "CONTRIBUTIONITEM")
                                    {
                                        string strextraControlValue = dtData.Rows[i][strColumnName].ToString();
                                        // The subset check runs only when this row's
                                        // AdditionalRebate cell was exactly "1" and the
                                        // contribution cell is not empty.
                                        if ((bool)ViewState["isAdditionalRebate"] && !string.IsNullOrEmpty(strextraControlValue))
                                        {
                                            stringceck = (string[])ViewState["ItemIdToComapare"];

                                            string stractualVal = dtData.Rows[i][strColumnName].ToString();
                                            string[] strContributionItems = stractualVal.Split(seprator);

                                            // Both sides are compared as the wrapped id strings
                                            // made by the ControlValue rewrite, so items only
                                            // match when both columns went through that rewrite.
                                            HashSet<string> oneSet = new HashSet<string>(stringceck);
                                            HashSet<string> anotherSet = new HashSet<string>(strContributionItems);
                                            
                                            // IsProperSubsetOf fails on equal sets. With items
                                            // {A,B,C}, contribution {A,B} passes, while {A,B,C}
                                            // and {D} are both reported.
                                            bool itemContains = anotherSet.IsProperSubsetOf(oneSet);
                                            if (!itemContains)
                                            {
                                                dtIssue.Rows.Add("Insert", colNo, strColumnName,"'"+ strColumnName + "'  "+ " values should be from '" + strActualHeaderName+ "' values ");
                                                isValidFile = false;
                                            }
                                        }
                                    }
                                    else if (strReferenceTable == "SUBGROUPMASTER" && strReferenceColumn == "ID")
                                    {

                                        // The subgroup column is checked only when its cell
                                        // contains the LogSeparater setting. Its group count must
                                        // equal the number of '|' parts in the ControlId column,
                                        // so the ControlId column must be processed earlier in
                                        // template order.
                                        int seprationCount = 0;
                                        if (dtData.Rows[i][strColumnName].ToString().Contains(strisInternal))
                                        {
                                            strControlValue = dtData.Rows[i][strColumnName].ToString();
                                            string[] stringseperation = strControlValue.Split(new[] { strisInternal }, StringSplitOptions.None);
                                            seprationCount = stringseperation.Length;
                                            if (seprationCount != (int)ViewState["CustomerClassificationIDCount"])
                                            {
                                                dtIssue.Rows.Add("Insert", colNo, strColumnName, "Incorrect Number of '|' Separated values ");
                                                isValidFile = false;
                                            }

                                            // A classification or subgroup value and a customer
                                            // value are mutually exclusive. Whichever of the two
                                            // columns is reached second reports the conflict,
                                            // listing the classification columns gathered so far
                                            // in strProvidedColumns.
                                            if (seprationCount > 0 && !string.IsNullOrEmpty(stringseperation[0]))
                                            {
                                                strProvidedColumns = strProvidedColumns + strColumnName + " ";
                                                boolVan = true;
                                                if (boolVan)
                                                {
                                                    if (boolCustomer)
                                                    {
                                                        dtIssue.Rows.Add("Insert", colNo, strColumnName, "Either provide value for  " + strColumnName + " column Or value for " + strProvidedColumns + "Column");
                                                        isValidFile = false;
                                                    }
                                                }
                                            }
                                            else
                                                boolVan = false;
                                        }

                                    }
                                    else if (strReferenceTable == "PCUSTOMER" && strReferenceColumn == "CUSTOMERID" && strValueDesc == "CUSTOMER")
                                    {
                                        // An empty customer cell clears boolCustomer, so a
                                        // customer column placed after the classification columns
                                        // conflicts only when it holds a value.
                                        if (string.IsNullOrEmpty(dtData.Rows[i][strColumnName].ToString()))
                                        {
                                            boolCustomer = false;
                                        }
                                        else
                                        {
                                            boolCustomer = true;
                                        }
                                        if (boolCustomer)
                                        {
                                            if (boolVan)
                                            {
                                                dtIssue.Rows.Add("Insert", colNo, strColumnName, "Either provide value for  " + strColumnName + " column Or value for " + strProvidedColumns + "Column");
                                                isValidFile = false;
                                            }
                                        }
                                    }
                                }
                                else if (strBaseTableColumn.ToUpper() == "CONTROLID")
                                {
                                    seprator = '|';
                                    string stractuarlVal = dtData.Rows[i][strColumnName].ToString();
                                    // ControlId cells were rebuilt with '|', so the part count
                                    // stored below is the number of classification ids. A cell
                                    // whose first part is empty, such as "|X", counts as no
                                    // classification for the exclusivity check.
                                    stringceck = stractuarlVal.Split(seprator);
                                    ViewState["CustomerClassificationIDCount"] = stringceck.Length;
                                    if (stringceck.Length> 0 && !string.IsNullOrEmpty(stringceck[0]))
                                    {
                                        strProvidedColumns = strProvidedColumns + strColumnName + " ";
                                        boolVan = true;
                                        if (boolVan)
                                        {
                                            if(boolCustomer)
                                            { 
                                            dtIssue.Rows.Add("Insert", colNo, strColumnName, "Either provide value for  " + strColumnName + " column Or value for " + strProvidedColumns + "Column");
                                            isValidFile = false;
                                            }
                                        }
                                    }
                                    else
                                        boolVan = false;
                                }
                                else if (strBaseTableColumn.ToUpper() == "CONTROLVALUE" && strValueDesc == "GENERATIONRATE")
                                {
                                    // IsGeneration is compared as the string "1". When it is on,
                                    // the value is required and its ',' parts must match the
                                    // number of ITEM parts. For example, three items need "a,b,c",
                                    // and a '|' in the upload was already turned into ',' by the
                                    // numeric list step. When the setting is off, any non-empty
                                    // value is reported.
                                    strIsGenerationOn = (string)ViewState["IsGenerationOn"];
                                    string[] splitControValue=new string[0];
                                    int noOfControlValue = 0;
                                    if (strIsGenerationOn == "1")
                                    {
                                        if (string.IsNullOrEmpty(dtData.Rows[i][strColumnName].ToString()))
                                        {
                                            dtIssue.Rows.Add("Insert", colNo, strColumnName, " " + strColumnName + " should be  define  if  isgeneration Id from Settings are ON ");
                                            isValidFile = false;
                                        }
                                        else
                                        {
                                            string stractuarlVal = dtData.Rows[i][strColumnName].ToString();
                                            splitControValue = stractuarlVal.Split(',');
                                            // The ITEM list comes from ViewState ItemIdToComapare.
                                            // With two items, a rate cell of "5,6" passes and "5"
                                            // is reported.
                                            pipeSpilt = (string[])ViewState["ItemIdToComapare"];
                                            int itemOption = pipeSpilt.Length;
                                            noOfControlValue = splitControValue.Length;
                                            if (itemOption != noOfControlValue)
                                            {
                                                dtIssue.Rows.Add("Insert", colNo, strColumnName, "Incorrect Number of '|' Separated values");
                                                isValidFile = false;
                                            }

                                        }                                  
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(dtData.Rows[i][strColumnName].ToString()))
                                        {
                                            string stractuarlVal = dtData.Rows[i][strColumnName].ToString();
                                            // When generation is off, any non-empty cell splits
                                            // into at least one part and is reported, whatever
                                            // separator it uses.
                                            splitControValue = stractuarlVal.Split('|');
                                            noOfControlValue = splitControValue.Length;
                                        }
                                        else
                                        {
                                            noOfControlValue = 0;
                                        }
                                        if (noOfControlValue > 0)
                                        {
                                            dtIssue.Rows.Add("Insert", colNo, strColumnName, " " + strValueDesc + " can not be define  if  isgeneration Id from Settings are OFF ");
                                            isValidFile = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // ImportRow copies the row with the values rewritten above, so valid rows
                    // carry stored ids rather than the uploaded codes.
                    if (isValidFile)
                    {
                        dtValid.ImportRow(dtData.Rows[i]);
                    }
                    else
                    {
                        dtInValid.ImportRow(dtData.Rows[i]);
                    }
                }

                // Any issue row, from the header, a data row or a pairing check, makes the method
                // return false. With none, a single info row is logged so every run leaves a log
                // entry.
                if (dtIssue.Rows.Count > 0)
                {
                    isValidFile = false;
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();
                    // WriteToLog receives the whole issue table, header and row issues together,
                    // once per run.
                    WriteToLog(dtIssue);
                }
                else
                {
                    // With no issues, the grid keeps the empty binding made at the start, and only
                    // the log receives this info row.
                    dtIssue.Rows.Add("Insert", "", "", "Application Info : Valid File");
                    WriteToLog(dtIssue);

                }
                ViewState["dtValidRecords"] = dtValid;
                ViewState["dtInvalidRecords"] = dtInValid;
            }
            catch (Exception ex)
            {
                // The exception message is added as an issue against the row being checked, or row
                // 0 if the failure came before the row loop. The row loop stops there, so later
                // rows reach neither the valid nor the invalid table.
                exp.WriteToLog("SelsalixMasterTemplateImporting page, ValidateFile", ex.Message);
                errInsertLbl.Text = "Error while Validating file";
                lblInsertMessage.Text = "";
                // The issue row carries only the exception message and the row number. The grid is
                // rebound so the user sees it together with the issues found before the failure.
                dtIssue.Rows.Add("Insert", colNo, "", "Application Error : " + ex.Message);
                if (dtIssue.Rows.Count > 0)
                {
                    isValidFile = false;
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();
                    WriteToLog(dtIssue);
                }
            }
            if (conUrl.State == ConnectionState.Open) conUrl.Close();

            // On the exception path isValidFile is false, so the caller treats the file as
            // invalid.
            return isValidFile;
        }
        #endregion



      
    }
}
