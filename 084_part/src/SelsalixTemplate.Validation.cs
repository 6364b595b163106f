/*
 * Checks the rows of an uploaded template file against the column definitions in
 * SelsalixTemplateDetails and the per-column settings in SelsalixTemplateDetailsValidation. It
 * then sorts the rows into a valid and an invalid table, both kept in session. ValidateFile first
 * checks the ids with IsNumericIdList, then loads the column set and walks every row and each
 * column's validation rows in Sequence order, adding each problem as a row of dtIssue. Many checks
 * also rewrite the cell in dtData, mostly into zero-padded ids, so later checks in the same row
 * see the converted values. Cross-column state travels through local flags and session keys, so
 * the order of the template columns matters.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Web.UI.WebControls;

public partial class SelsalixTemplate : System.Web.UI.Page
{
    #region Validate File App Level
    /// <summary>
    /// Returns false when any issue row was recorded or an exception was caught, and true
    /// otherwise. That includes an empty dtData, where only a Valid File info row is logged.
    /// strColumnNameId is either empty, meaning every visible column, or a comma-terminated list of
    /// template detail ids. dtData is changed in place, and each of its rows is also copied into
    /// the valid or the invalid table.
    /// </summary>
    private static bool ValidateFile(string templateId, DataTable dtData, string strColumnNameId)
    {
        // genObj runs every query in this method against the ConnectionString app setting. e is
        // used only in the catch block.
        Export e = new Export();
        GenClass genObj = new GenClass();
        // Per-call session defaults. isAdditionalRebate is reset again at the start of each row,
        // but SlabCount is reset only here. A slab count stored while checking one row therefore
        // stays visible to later rows until another LiftingQuantity numeric check replaces it.
        HttpContext.Current.Session["isAdditionalRebate"] = false;
        // The int 0 set here is replaced by the string read from Settings before the row loop
        // starts. That replacement is what lets the later string cast of this key in the
        // GenerationRate check succeed.
        HttpContext.Current.Session["IsGenerationOn"] = 0;
        HttpContext.Current.Session["SlabCount"] = string.Empty;
        bool bValid = true;
        bool isValidRow = true;
        bool isCustomerCls = false;
        bool CustIDExist = false;
        bool isCCon = false;
        bool isSchemeProfilePresent = false;
        bool CustomerLevelPresent = false;
        int CustomerCLIDCount = 0;
        string curr_field_name;
        string prev_field_val;
        string curr_field_val;
        string ControlIdColVal;

        string sFieldName = string.Empty;
        string ColumnName = string.Empty;
        string sLinkCodeColumn = string.Empty;
        string sExceptionCodeColumn = string.Empty;
        string sGroupIdColumn = string.Empty;
        string sLogSeparator = string.Empty;
        string BaseTable = string.Empty;
        string ReferenceTable = string.Empty;
        string BaseTableColumn = string.Empty;
        string ReferenceColumn = string.Empty;
        string[] arrColumnWidth = new string[20];
        string allowedValues = string.Empty;
        string RecdCntAsperTable = string.Empty;
        string GrupIdValue = string.Empty;
        string sAreaColumnName = string.Empty;
        string sErrWrn = string.Empty;
        string strID = string.Empty;
        string items = string.Empty;
        string sInputFiles = string.Empty;
        // Kept as strings because they go straight to IsMinMaxWidth and into messages. Each width
        // check assigns both before use, so a value left from an earlier column is never what gets
        // compared.
        string MinW = "0";
        string MaxW = "0";

        // Holds a column-name pair joined by a comma, reused in the "Count of Values From"
        // messages.
        string msg_text = string.Empty;

        // dtIssue is replaced on every call, so issues from an earlier file never carry over. Its
        // columns are the action, the 1-based row number (empty for the final info row), the
        // column name and the message, and the whole table is passed to WriteToLog.
        dtIssue = new DataTable();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        int iIndex = 0;
        int iRowIndex = 0;
        int iCols = 0;
        DataSet dsColumns = new DataSet();
        DataSet dsValidations = new DataSet();
        // Both tables are built by CloneTable from dtData. Each receives whole rows through
        // ImportRow once a row is finished, so they get the row with every cell rewrite already
        // applied.
        DataTable dtValidRecords = CloneTable(dtData);
        DataTable dtInvalidRecords = CloneTable(dtData);
        DataTable dtRules = new DataTable();
        DataTable dtIfValueExists = new DataTable();
        // Maps a base column name to the only values its pipe parts may hold. The allowed values
        // are a comma list split later; for example, each part of CashDiscountType must be 1, 2 or
        // 3.
        dtIfValueExists.Columns.Add("SourceColumn");
        dtIfValueExists.Columns.Add("DependentColumn");
        #region
        DataRowCollection IfRows = dtIfValueExists.Rows;
        IfRows.Add("CashDiscountType", "1,2,3");
        IfRows.Add("SchemeApplicable", "1,2");
        IfRows.Add("SchemeBeneficiary", "1,2");


        // Pairs of slab columns compared position by position. Wherever the source column has a
        // value at a pipe position, the dependent column needs one too, and the reverse.
        dtRules.Columns.Add("SourceColumn");
        dtRules.Columns.Add("DependentColumn");
        DataRowCollection RuleRows = dtRules.Rows;
        RuleRows.Add("GiftId", "GiftQuantity");
        RuleRows.Add("FreeItemId", "FreeItemQuantity");

        #endregion
        string rulesValue;
        string s_Value;
        string rule_Controlid;

        try
        {
            // The same table instances are stored again at the end. ImportRow changes these
            // objects, so storing them now means the session already holds every row sorted so far
            // if an exception ends the loop early.
            HttpContext.Current.Session["dtValidRecords"] = dtValidRecords;
            HttpContext.Current.Session["dtInvalidRecords"] = dtInvalidRecords;

            // templateId must be a single integer, and strColumnNameId must be a comma list of
            // integers or empty, because both are concatenated into the SQL text below. Anything
            // else throws, reaches the catch block and makes the call return false.
            if (!IsNumericIdList(templateId, false) || !IsNumericIdList(strColumnNameId, true))
            {
                throw new ArgumentException("Template or column id is not valid.");
            }

            CreateHeader(templateId);
            bValid = true;
            // An empty column list selects every visible column of the template, ordered by
            // Sequence. That order is the order in which each row's cells are checked and
            // rewritten.
            if (strColumnNameId == "")
            {
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and Visible=1 order by Sequence";

                dsColumns = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                strQuery = "select * from SelsalixTemplateDetailsValidation where TemplateDetailsId in(select Id from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and Visible=1)";
                dsValidations = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            }
            else
            {
                // For a chosen subset, the template's primary column is added when one exists. The
                // list arrives with a trailing comma, so the primary id is appended directly:
                // '5,7,' with primary id 3 gives '5,7,3'. When there is no primary column, the
                // trailing comma is cut instead, giving '5,7'.
                strQuery = "select id from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and Visible=1 and IsPrimary=1";
                sErrWrn = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (sErrWrn != "")
                {
                    strColumnNameId = strColumnNameId + sErrWrn;
                }
                else
                {
                    strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
                }
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and Visible=1 and id in(" + strColumnNameId + ") order by Sequence";
                dsColumns = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                strQuery = "select * from SelsalixTemplateDetailsValidation where TemplateDetailsId in(select Id from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and Visible=1 and id in(" + strColumnNameId + "))";
                dsValidations = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            }

            // ReturnScaler's text result is compared with "0", so any non-zero count of UserMaster
            // columns makes the template's AREA column name available to the Id check.
            strQuery = "select count(*) from SelsalixTemplateDetails where TemplateMasterId='"
                        + templateId + "' and BaseTable='UserMaster' and Visible=1";
            sFieldName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (sFieldName != "0")
            {
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and groupid='AREA'";
                sAreaColumnName = genObj.ReturnScaler(
                    ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            strQuery = "select count(*) from SelsalixTemplateDetails where TemplateMasterId='"
                        + templateId + "' and BaseTable='CustomerMaster' and Visible=1";
            // A template that writes CustomerMaster turns on the customer branches of the Id
            // check. The area column must then pass the leaf test, and the link and exception code
            // columns are compared with the distributor column whose name is stored in ColumnName.
            sFieldName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (sFieldName != "0")
            {
                isCustomerCls = true;
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and groupid='AREA'";
                sAreaColumnName = genObj.ReturnScaler(
                    ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTable='CUSTOMERLINK' and BaseTableColumn='DistributorId'";
                ColumnName = genObj.ReturnScaler(
                    ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTable='CUSTOMERLINK' and BaseTableColumn='Code'";
                sLinkCodeColumn = genObj.ReturnScaler(
                    ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTable='CUSTOMERLINKEXCEPTION' and BaseTableColumn='Code'";
                sExceptionCodeColumn = genObj.ReturnScaler(
                        ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            // Names the column holding the subgroup GroupId. The duplicate check on SubgroupMaster
            // columns uses that cell to limit the in-file comparison to rows of the same group.
            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId="
                        + templateId + " and BaseTable='SubGroupMaster' and BaseTableColumn='GroupId'";
            sGroupIdColumn = genObj.ReturnScaler(
                            ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // Stored as text. The GenerationRate check later compares it with "1" to decide
            // whether that column is required or must stay empty.
            HttpContext.Current.Session["IsGenerationOn"] = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='IsGeneration'");

            // Group separator read from Settings. Several checks split a cell on it first and fall
            // back to pipes when the cell does not contain it.
            sLogSeparator = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='LogSeparater'");
            HttpContext.Current.Session["LogSeparater"] = sLogSeparator;
            // Counts DistributorMaster columns of an insert template (IsUpdate = 0). A non-zero
            // count sets isCCon, which sends the area column to the check on level-7 children
            // instead of the leaf test.
            strQuery = "select count(*) from SelsalixTemplateDetails,SelsalixTemplateMaster where SelsalixTemplateDetails.TemplateMasterId = SelsalixTemplateMaster.Id and TemplateMasterId='"
                       + templateId + "' and BaseTable='DistributorMaster' and SelsalixTemplateDetails.Visible=1 and IsUpdate = 0";
            sFieldName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (sFieldName != "0")
            {
                isCCon = true;
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and groupid='AREA'";
                sAreaColumnName = genObj.ReturnScaler(
                    ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            iIndex = 0;
            // One pass per data row. iRowIndex is the 1-based number written into every issue of
            // the row, and bValid gathers whether the row has any problem so it can be routed to
            // the right table.
            for (; iIndex < dtData.Rows.Count; iIndex++)
            {
                bValid = true;
                HttpContext.Current.Session["isAdditionalRebate"] = false;
                items = "";

                iRowIndex = iIndex + 1;
                // When the template writes CustomerDivisionSalesman rows, the USERID and
                // DivisionId columns are checked as a pair before the per-column checks. Their
                // column names are looked up again on every row.
                DataRow[] drUserIdColumn = dsColumns.Tables[0].Select("BaseTable = 'CustomerDivisionSalesman'");
                if (drUserIdColumn.Length > 0)
                {
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId="
                           + templateId + " and BaseTableColumn='USERID'";
                    ControlIdColVal = genObj.ReturnScaler(
                                        ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId="
                           + templateId + " and BaseTableColumn='DivisionId'";
                    rulesValue = genObj.ReturnScaler(
                                        ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    // Both cells must be filled. A division of ALL allows only one user. A pipe
                    // list of divisions needs the same number of users, so divisions 'D1|D2' with
                    // user 'U1' gives 2 against 1 and an issue. A single division with several
                    // users raises nothing here.
                    if (dtData.Rows[iIndex][ControlIdColVal].ToString().ToUpper().Trim() != "" && dtData.Rows[iIndex][rulesValue].ToString().ToUpper().Trim() != "")
                    {
                        if (dtData.Rows[iIndex][rulesValue].ToString().ToUpper().Trim() == "ALL")
                        {
                            string[] split_ = dtData.Rows[iIndex][ControlIdColVal].ToString().Split('|');
                            if (split_.Length > 1)
                            {
                                dtIssue.Rows.Add("Insert", iRowIndex,
                                    dtData.Columns[ControlIdColVal].ColumnName,
                                    " must be Single Value as " + dtData.Columns[rulesValue].ColumnName + " value is ALL.");
                                bValid = false;
                            }
                        }
                        else if (dtData.Rows[iIndex][rulesValue].ToString().ToUpper().Contains("|"))
                        {
                            string[] split2_ = dtData.Rows[iIndex][rulesValue].ToString().Split('|');
                            string[] split_ = dtData.Rows[iIndex][ControlIdColVal].ToString().Split('|');
                            if (split2_.Length != split_.Length)
                            {
                                msg_text = dtData.Columns[ControlIdColVal].ColumnName + "," + dtData.Columns[rulesValue].ColumnName;
                                dtIssue.Rows.Add("Insert", iRowIndex, msg_text,
                                    "Count of Values From " + msg_text + " should be same");
                                bValid = false;
                            }
                        }

                    }
                    else
                    {
                        // A missing value in either cell is reported once, under the user column's
                        // name.
                        dtIssue.Rows.Add("Insert", iRowIndex, dtData.Columns[ControlIdColVal].ColumnName, " Please select both " + dtData.Columns[ControlIdColVal].ColumnName + " and " + dtData.Columns[rulesValue].ColumnName + " Column.");
                        bValid = false;
                    }
                }
                // Walks the template columns in Sequence order. sFieldName is read and trimmed
                // once per column. A check that rewrites the cell does not change sFieldName
                // unless it assigns it, so the other validation rows of the column still see the
                // text as read.
                for (iCols = 0; iCols < dsColumns.Tables[0].Rows.Count; iCols++)
                {
                    // The cell is located by the template's ColumnName and cast to string, so
                    // dtData needs a string column for every selected template column.
                    sFieldName = (string)dtData.Rows[iIndex][dsColumns.Tables[0].Rows[iCols]["ColumnName"].ToString()];
                    sFieldName = sFieldName.Trim();

                    // Column 0 of the template row is its Id, matched against TemplateDetailsId. A
                    // column with no validation row gets no checks at all and leaves BaseTable and
                    // the other per-column values from the previous column.
                    DataRow[] drColumnValidations = dsValidations.Tables[0].Select("TemplateDetailsId = '"
                        + (int)dsColumns.Tables[0].Rows[iCols][0] + "'");
                    for (int iVRows = 0; iVRows <= drColumnValidations.GetUpperBound(0); iVRows++)
                    {

                        // These are recomputed for each validation row. The scheme block after the
                        // column loop reuses BaseTable, so that block runs only when the last
                        // column reaching this point belongs to a scheme table.
                        curr_field_name = dsColumns.Tables[0].Rows[iCols]["ColumnName"].ToString().Trim().ToUpper();
                        BaseTable = dsColumns.Tables[0].Rows[iCols]["BaseTable"].ToString().Trim().ToUpper();
                        BaseTableColumn = dsColumns.Tables[0].Rows[iCols]["BaseTableColumn"].ToString().Trim();
                        ReferenceColumn = dsColumns.Tables[0].Rows[iCols]["ReferenceColumn"].ToString().Trim().ToUpper();
                        ReferenceTable = dsColumns.Tables[0].Rows[iCols]["ReferenceTable"].ToString().Trim().ToUpper();
                        GrupIdValue = dsColumns.Tables[0].Rows[iCols]["GroupId"].ToString().Trim().ToUpper();

                        #region  Conditional Rule CheckCondition

                        // Column 8 of the validation row carries a rule setting. When it is set,
                        // the cell must match a TemplateRules pair whose source value comes from
                        // another column of the same row. Both rule tables are reloaded for every
                        // such validation row, and the whole check is skipped when the session
                        // marks an update module.
                        if (!string.IsNullOrEmpty(drColumnValidations[iVRows][8].ToString()))
                        {

                            isValidRow = true;
                            RecdCntAsperTable = "";
                            strID = "";
                            int currentSequence = 0;
                            // The first result set lists every rule, with SourceColumnValue taken
                            // as the text after the first dot of SourceControlID. The second lists
                            // the template columns tied to a rule, ordered by RuleId.
                            strQuery = @"   select RuleiD, Substring( TemplateRules.SourceControlID,CharIndex( '.',TemplateRules.SourceControlID)+1,LEN(TemplateRules.SourceControlID) ) as SourceColumnValue ,SourceValue,TargetValue from TemplateRules ; select SelsalixTemplateDetailsValidation.RuleID, SelsalixTemplateDetails.* ";
                            strQuery += @"  from SelsalixTemplateDetails,SelsalixTemplateDetailsValidation ";
                            strQuery += @"  where SelsalixTemplateDetailsValidation.TemplateDetailsId=SelsalixTemplateDetails.ID  ";
                            strQuery += @"  and SelsalixTemplateDetails.TemplateMasterId='" + templateId + "'  and RuleID is not Null order by RuleId";

                            DataSet ds_con_rule = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "TempRule", strQuery);
                            DataTable RuleDataTalbl = ds_con_rule.Tables[0];
                            DataTable SourceCName = ds_con_rule.Tables[1];
                            string targetControlId = string.Empty;
                            string sourceControlName = string.Empty;
                            string sControlID = string.Empty;
                            s_Value = string.Empty;
                            if (!((bool)(HttpContext.Current.Session["IsUpdateModule"])))
                            {
                                for (int i = 0; i < SourceCName.Rows.Count; i++)
                                {
                                    targetControlId = SourceCName.Rows[i]["ColumnName"].ToString();
                                    // Only rule columns whose ColumnName equals the current column
                                    // are used. For each of them, every rule row names its source
                                    // column through GroupId.
                                    if (curr_field_name.ToUpper() == targetControlId.ToUpper())
                                    {
                                        rule_Controlid = SourceCName.Rows[i]["RuleId"].ToString();
                                        string ruleGroupId = SourceCName.Rows[i]["GroupId"].ToString();
                                        currentSequence = (int)SourceCName.Rows[i]["Sequence"];
                                        for (int j = 0; j < RuleDataTalbl.Rows.Count; j++)
                                        {
                                            sControlID = RuleDataTalbl.Rows[j]["SourceColumnValue"].ToString();
                                            // sourceControlName is read from the database by
                                            // GroupId, while dr1 finds the same column in
                                            // dsColumns. dr1[0] requires the source column to be
                                            // among the selected columns.
                                            strQuery = "select ColumnName from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and GroupId='" + sControlID + "'";
                                            sourceControlName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                            DataRow[] dr1 = dsColumns.Tables[0].Select("TemplateMasterId='" + templateId + "' and GroupId='" + sControlID + "'");
                                            string sReferenceColumn = dr1[0]["ReferenceColumn"].ToString();
                                            s_Value = (string)dtData.Rows[iIndex][sourceControlName];

                                            // Columns are processed in Sequence order, and the Id
                                            // check rewrites NAME or ALIAS cells. A source column
                                            // with a higher Sequence than the current one still
                                            // holds its text here, so it is turned into an ID by
                                            // query. A column with a lower Sequence has already
                                            // been through that rewrite for this row.
                                            if (sReferenceColumn.ToUpper() == "NAME" || sReferenceColumn.ToUpper() == "ALIAS")
                                            {
                                                if ((int)dr1[0]["Sequence"] > currentSequence)
                                                {
                                                    strQuery = " select ID from "
                                                            + dr1[0]["ReferenceTable"].ToString().Trim()
                                                            + " where " + sReferenceColumn + "='" + s_Value.Replace("'", "''") + "'  ";
                                                    if (sReferenceColumn.ToUpper() == "NAME")
                                                    {
                                                        strQuery = strQuery + " and GroupID='" + dr1[0]["GroupId"].ToString() + "' ";
                                                    }
                                                    s_Value = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                                }
                                            }
                                            // The current value is brought into the same form as
                                            // TargetValue. It is either looked up by name or
                                            // alias, with NAME also filtered by the rule column's
                                            // GroupId, or padded to 15 digits, so '42' becomes
                                            // '000000000000042'.
                                            if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS")
                                            {

                                                strQuery = " select ID from "
                                                        + ReferenceTable
                                                        + " where " + ReferenceColumn + "='" + sFieldName.Replace("'", "''") + "'  ";
                                                if (ReferenceColumn.ToUpper() == "NAME")
                                                {
                                                    strQuery = strQuery + " and GroupID='" + ruleGroupId + "' ";
                                                }
                                                strID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                            }
                                            else
                                            {
                                                strID = sFieldName.PadLeft(15, '0');
                                            }

                                            // One rule row matching the source value, the target
                                            // value and the rule id sets the session flag and
                                            // stops the search over rule rows. A miss only sets
                                            // the flag to false, so after the loop the flag says
                                            // whether any row matched.
                                            if (RuleDataTalbl.Select(" SourceValue='" + s_Value.Replace("'", "''") + "' and TargetValue='" + strID.Replace("'", "''") + "' and RuleID=" + rule_Controlid + " ").Length >= 1)
                                            {
                                                #region Value Is Present In Template Rules
                                                HttpContext.Current.Session["isRecordPresentInTemplateRule"] = true;
                                                break;
                                                #endregion //Value Is Present In Template Rules
                                            }
                                            else
                                            {
                                                HttpContext.Current.Session["isRecordPresentInTemplateRule"] = false;

                                            }
                                        }
                                        // On a miss, the message lists the permitted
                                        // SubgroupMaster names, or IDs for columns not looked up
                                        // by name. These come from TemplateRules rows with RuleId
                                        // 1 and the same source value, joined with commas by FOR
                                        // XML PATH and cut by SUBSTRING.
                                        if (!(bool)(HttpContext.Current.Session["isRecordPresentInTemplateRule"]))
                                        {
                                            #region
                                            if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS")
                                            {
                                                strQuery = "SELECT SUBSTRING( (  select SubgroupMaster.Name+',' from SubgroupMaster,TemplateRules where SubgroupMaster.ID=TemplateRules.TargetValue  and  TemplateRules.RuleId=1 and TemplateRules.SourceValue='" + (s_Value ?? string.Empty).Replace("'", "''") + "'  FOR XML PATH('')),0,15000)";
                                                // For name-based columns the message shows the value
                                                // as typed rather than the looked-up ID.
                                                strID = sFieldName;
                                            }
                                            else
                                            {
                                                strQuery = "SELECT SUBSTRING( (  select SubgroupMaster.ID+',' from SubgroupMaster,TemplateRules where SubgroupMaster.ID=TemplateRules.TargetValue  and  TemplateRules.RuleId=1 and TemplateRules.SourceValue='" + (s_Value ?? string.Empty).Replace("'", "''") + "'  FOR XML PATH('')),0,15000)";
                                            }

                                            RecdCntAsperTable = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                                            dtIssue.Rows.Add("Insert TemplateRules ",
                                                iRowIndex, curr_field_name,
                                                "[" + strID + "] is  not exists in  TemplateRules Table The values allowed are:'"
                                                + RecdCntAsperTable + "' ");
                                            bValid = false;
                                            #endregion
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                        // OUTLET Pan Validation - START HERE.
                        if (BaseTable == "OUTLETS" && BaseTableColumn.ToUpper() == "PAN")
                        {
                            isValidRow = true;
                            string[] sArray = new string[0];
                            if (sFieldName.Contains(sLogSeparator))
                            {
                                sArray = sFieldName.Split(new string[] { sLogSeparator }, StringSplitOptions.None);
                            }
                            else
                            {
                                sArray = sFieldName.Split(Convert.ToChar("|"));
                            }
                            foreach (string strSplit in sArray)
                            {
                                if (!string.IsNullOrEmpty(strSplit))
                                {
                                    isValidRow = TemplateValidation.IsValidPanNo(strSplit);
                                }
                            }
                            if (!isValidRow)
                            {
                                dtIssue.Rows.Add("Insert", iRowIndex, curr_field_name, "Number is not in Valid Format");
                                bValid = false;
                            }
                        }
                        // OUTLET Pan Validation - END HERE.

                        // UserMaster EmailID Validation - START HERE
                        if (BaseTable == "USERMASTER" && BaseTableColumn.ToUpper() == "EMAILID")
                        {
                            isValidRow = true;
                            string[] sArray = new string[0];
                            if (sFieldName.Contains(sLogSeparator))
                            {
                                sArray = sFieldName.Split(new string[] { sLogSeparator }, StringSplitOptions.None);
                            }
                            else
                            {
                                sArray = sFieldName.Split(Convert.ToChar("|"));
                            }
                            foreach (string strSplit in sArray)
                            {
                                if (!string.IsNullOrEmpty(strSplit))
                                {
                                    isValidRow = TemplateValidation.IsValidEmailId(strSplit);
                                }
                            }
                            if (!isValidRow)
                            {
                                dtIssue.Rows.Add("Insert", iRowIndex,
                                    curr_field_name, "EmailId is not in Valid Format");
                                bValid = false;
                            }
                        }
                        // UserMaster EmailID Validation - END HERE

                        // Compulsory Check - START HERE.
                        if (!string.IsNullOrEmpty(drColumnValidations[iVRows][1].ToString()))
                        {
                            // Column 1 holds the compulsory flag as text parsed by
                            // Convert.ToBoolean. Every part is tested, including empty ones
                            // between separators, and the results are ANDed. One failing part
                            // therefore marks the whole cell as Blank Value.
                            bool isCompulsoryValid = Convert.ToBoolean(drColumnValidations[iVRows][1].ToString());
                            if (isCompulsoryValid)
                            {
                                isValidRow = true;
                                string[] sArray = new string[0];
                                if (sFieldName.Contains(sLogSeparator))
                                {
                                    sArray = sFieldName.Split(new string[] { sLogSeparator }, StringSplitOptions.None);
                                }
                                else
                                {
                                    sArray = sFieldName.Split(Convert.ToChar("|"));
                                }
                                foreach (string strSplit in sArray)
                                {
                                    isValidRow = TemplateValidation.IsCompulsory(strSplit) && isValidRow;
                                }
                                if (!isValidRow)
                                {
                                    dtIssue.Rows.Add("Insert", iRowIndex,
                                        curr_field_name, "Blank Value");
                                    bValid = false;
                                }
                            }
                        }
                        // Compulsory Check - END HERE.

                        // Duplicate Check - START HERE.
                        if (!string.IsNullOrEmpty(drColumnValidations[iVRows][2].ToString()))
                        {
                            // Column 2 turns on the duplicate checks, first within the file and
                            // then against the database. The in-file check names the dtData column
                            // by the position iCols, so dtData's columns must be in the same order
                            // as the template columns.
                            bool isDuplicate = Convert.ToBoolean(drColumnValidations[iVRows][2].ToString());
                            if (isDuplicate)
                            {
                                isValidRow = true;
                                bool isIdExists = true;
                                // A SubgroupMaster value is compared only with rows holding the
                                // same GroupId cell, using the extra filter text passed to
                                // IsDuplicateInFile. A first database check is then made with a
                                // template row picked by column name. Other columns test each pipe
                                // part in the file.
                                if (dsColumns.Tables[0].Rows[iCols]["BaseTable"].ToString().Trim().ToUpper() == "SUBGROUPMASTER")
                                {
                                    isValidRow = TemplateValidation.IsDuplicateInFile(sFieldName, dtData, dtData.Columns[iCols].ColumnName,
                                        " and " + sGroupIdColumn + "='" + ((string)dtData.Rows[iIndex][sGroupIdColumn]).Replace("'", "''") + "'");
                                    DataRow[] drDuplicateColumns = dsColumns.Tables[0].Select("ColumnName='" + dtData.Columns[iCols].ColumnName + "'");
                                    isIdExists = TemplateValidation.IsDuplicateInDataBase(sFieldName, drDuplicateColumns[iVRows]);
                                }
                                else
                                {
                                    string[] sArray = sFieldName.Split(Convert.ToChar("|"));
                                    foreach (string strSplit in sArray)
                                    {
                                        isValidRow = TemplateValidation.IsDuplicateInFile(strSplit, dtData,
                                        dtData.Columns[iCols].ColumnName, "");
                                    }
                                }
                                if (!isValidRow)
                                {
                                    dtIssue.Rows.Add("Insert", iRowIndex, curr_field_name,
                                       curr_field_name + " having value " + sFieldName + " is Duplicate in File");
                                    bValid = false;
                                }
                                // isIdExists starts true, so non-subgroup columns always reach
                                // this database check. For subgroup columns it runs only when the
                                // first database check passed. A false result is reported as a
                                // value already in the database.
                                isValidRow = true;
                                if (isIdExists)
                                {
                                    isIdExists = TemplateValidation.IsDuplicateInDataBase(sFieldName,
                                        dsColumns.Tables[0].Rows[iCols]);

                                }
                                if (!isIdExists)
                                {
                                    dtIssue.Rows.Add("Insert", iRowIndex, curr_field_name,
                                       curr_field_name + " having value " + sFieldName + " is Already exists in Database");
                                    bValid = false;
                                }
                            }
                        }
                        // Duplicate Check - END HERE.

                        // Bit Check - START HERE.
                        if (!string.IsNullOrEmpty(drColumnValidations[iVRows][3].ToString()))
                        {
                            // Column 3 turns on the bit check, and every pipe part must pass
                            // IsBit. A SchemeMaster AdditionalRebate cell equal to exactly "1"
                            // sets the per-row session flag that later enables the
                            // contribution-item subset check.
                            bool isBitValid = Convert.ToBoolean(drColumnValidations[iVRows][3].ToString());
                            if (isBitValid)
                            {
                                isValidRow = true;
                                string[] sArray = sFieldName.Split(Convert.ToChar("|"));
                                foreach (string strSplit in sArray)
                                {
                                    isValidRow = TemplateValidation.IsBit(strSplit) && isValidRow;
                                }
                                if (BaseTable == "SCHEMEMASTER" && BaseTableColumn == "AdditionalRebate" && sFieldName == "1")
                                {
                                    HttpContext.Current.Session["isAdditionalRebate"] = true;
                                }
                                if (!isValidRow)
                                {
                                    dtIssue.Rows.Add("Insert", iRowIndex, curr_field_name,
                                        "Incorrect Value(value should be 0 or 1)");
                                    bValid = false;
                                }
                            }
                        }
                        // Bit Check - END HERE.

                        // Numeric Check - START HERE.
                        if (!string.IsNullOrEmpty(drColumnValidations[iVRows][6].ToString()))
                        {
                            // Column 6 turns on the numeric check. Empty parts are allowed, and
                            // each failing part adds its own issue row, so 'a|b' gives two.
                            bool isNumericValid = Convert.ToBoolean(drColumnValidations[iVRows][6].ToString());
                            if (isNumericValid)
                            {
                                isValidRow = true;
                                string[] sArray = sFieldName.Split(Convert.ToChar("|"));
                                // The pipe count of the SchemeSlabs LiftingQuantity cell is stored
                                // as an int, so '10|20|30' stores 3. The slab block after the
                                // column loop compares every other slab column's part count with
                                // it.
                                if (BaseTable == "SCHEMESLABS" && BaseTableColumn == "LiftingQuantity")
                                {
                                    HttpContext.Current.Session["SlabCount"] = sArray.Length;

                                }
                                foreach (string strSplit in sArray)
                                {
                                    {
                                        isValidRow = true;
                                        if (strSplit != "")
                                        {
                                            isValidRow = TemplateValidation.IsNumeric(strSplit);
                                        }
                                    }
                                    if (!isValidRow)
                                    {
                                        dtIssue.Rows.Add("Insert", iRowIndex, curr_field_name,
                                            "Incorrect Value,Value must be numeric.");
                                        bValid = false;
                                    }
                                }
                                // A numeric GenerationRate cell is rewritten with commas, and
                                // sFieldName with it. Later checks of this column, and the
                                // GenerationRate count check that splits on commas, then see
                                // '1.5,2' instead of '1.5|2'.
                                if (BaseTable == "SCHEMEDETAILS" && BaseTableColumn == "ControlValue" && GrupIdValue == "GENERATIONRATE")
                                {
                                    sFieldName = sFieldName.Replace('|', ',');
                                    dtData.Rows[iIndex][curr_field_name] = sFieldName;
                                }
                            }
                        }
                        // Numeric Check - END HERE.

                        // Max and Min Width - START HERE.
                        if (!string.IsNullOrEmpty(drColumnValidations[iVRows][7].ToString()))
                        {
                            // Column 7 holds either 'min,max' or a single maximum, and the limits
                            // apply to each pipe part.
                            isValidRow = true;
                            string[] sArray = sFieldName.Split(Convert.ToChar("|"));
                            if (sArray.Length > 0)
                            {
                                foreach (string strSplit in sArray)
                                {
                                    // '2,10' gives MinW 2 and MaxW 10. A single '10' gives MinW 0
                                    // and MaxW 10 and writes '0,10' back for that
                                    // TemplateDetailsId. The loaded row is not refreshed, so
                                    // within this call that update is issued for every part
                                    // checked.
                                    if (drColumnValidations[iVRows][7].ToString().Contains(','))
                                    {
                                        arrColumnWidth = drColumnValidations[iVRows][7].ToString().Split(Convert.ToChar(","));
                                        MinW = arrColumnWidth[0];
                                        MaxW = arrColumnWidth[1];
                                    }

                                    else
                                    {
                                        MinW = "0";
                                        MaxW = drColumnValidations[iVRows][7].ToString();

                                        strQuery = "Update SelsalixTemplateDetailsValidation set ColumnWidth='0," + MaxW
                                                              + "'where TemplateDetailsId='" + drColumnValidations[iVRows][0].ToString() + "'";
                                        genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    }

                                    isValidRow = TemplateValidation.IsMinMaxWidth(strSplit, MinW, MaxW);
                                    if (!isValidRow)
                                    {
                                        // The message follows the limits. An empty maximum, as
                                        // from '3,', asks for at least MinW. Equal limits, as in
                                        // '5,5', ask for exactly that length. Otherwise a range is
                                        // reported.
                                        if (MaxW == "")
                                        {
                                            dtIssue.Rows.Add("Insert", iRowIndex,
                                            curr_field_name, "Incorrect Value,Length must be greater than or equal to " + MinW + " .");
                                        }
                                        else if (MaxW == MinW)
                                        {
                                            dtIssue.Rows.Add("Insert", iRowIndex,
                                            curr_field_name, "Incorrect Value,Length must be equal to " + MinW + " .");
                                        }
                                        else
                                        {
                                            dtIssue.Rows.Add("Insert", iRowIndex,
                                            curr_field_name, "Incorrect Value,Length must be in between " + MinW + " and " + MaxW + ".");
                                        }
                                        bValid = false;
                                    }
                                }
                            }
                        }
                        // Max and Min Width - END HERE.

                        //Validation on Id - START HERE.
                        if (!string.IsNullOrEmpty(drColumnValidations[iVRows][4].ToString()))
                        {
                            // Column 4 turns on the existence check. Besides reporting unknown
                            // values, each branch below rewrites the cell into stored form, mostly
                            // 15-digit zero-padded ids joined by pipes. The scheme checks after
                            // the column loop rely on that form. pipeCountforItemID is reset here.
                            HttpContext.Current.Session["pipeCountforItemID"] = 0;
                            // The fifty-slot array is only a placeholder. Every branch that reads
                            // sArray first assigns its own split result.
                            string[] sArray = new string[50];
                            if (Convert.ToBoolean(drColumnValidations[iVRows][4].ToString()))
                            {
                                isValidRow = true;
                                if (sFieldName != string.Empty)
                                {
                                    // DivisionId and UserId cells may hold ALL, which is left
                                    // untouched. Otherwise the cell is cleared and rebuilt from
                                    // the parts that exist, so '7|12' becomes
                                    // '000000000000007|000000000000012' when both ids exist.
                                    if (dsColumns.Tables[0].Rows[iCols]["BaseTableColumn"].ToString().Trim().ToUpper() == "DIVISIONID" || dsColumns.Tables[0].Rows[iCols]["BaseTableColumn"].ToString().Trim().ToUpper() == "USERID")
                                    {
                                        if (sFieldName.ToUpper() != "ALL")
                                        {
                                            sArray = sFieldName.Split(Convert.ToChar("|"));
                                            if (sArray.Length > 0)
                                            {
                                                dtData.Rows[iIndex][curr_field_name] = "";
                                                foreach (string strSplit in sArray)
                                                {
                                                    isValidRow = TemplateValidation.IsIDExistsInDataBase(strSplit, dsColumns.Tables[0].Rows[iCols]);
                                                    if (!isValidRow)
                                                    {
                                                        // An unknown part is reported as typed for NAME or
                                                        // ALIAS lookups and zero-padded otherwise. The
                                                        // column named in the message depends on whether the
                                                        // template column has a ReferenceTable.
                                                        strID = strSplit;
                                                        if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS")
                                                        {
                                                            strID = strSplit;
                                                        }
                                                        else
                                                        {
                                                            strID = strSplit.PadLeft(15, '0');
                                                        }
                                                        if (dsColumns.Tables[0].Rows[iCols]["ReferenceTable"].ToString().Trim() != "")
                                                        {
                                                            dtIssue.Rows.Add("Insert", iRowIndex,
                                                                dtData.Columns[iCols].ColumnName,
                                                                dtData.Columns[iCols].ColumnName + " with Id "
                                                                + strID + " is not present in "
                                                                + dsColumns.Tables[0].Rows[iCols]["ReferenceTable"].ToString().Trim());
                                                        }
                                                        else
                                                        {
                                                            dtIssue.Rows.Add("Insert", iRowIndex,
                                                                curr_field_name, curr_field_name + " with Id "
                                                                + strID + " is not present in "
                                                                + dsColumns.Tables[0].Rows[iCols]["BaseTable"].ToString().Trim());
                                                        }
                                                        bValid = false;
                                                    }
                                                    else if (strSplit != "")
                                                    {
                                                        // For name or alias columns, the appended text is
                                                        // whatever the session key strValueIdToAdd holds
                                                        // right after IsIDExistsInDataBase ran for this
                                                        // part. Other columns append the part padded to 15
                                                        // digits.
                                                        if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS")
                                                        {
                                                            dtData.Rows[iIndex][curr_field_name] = dtData.Rows[iIndex][curr_field_name] + (string)HttpContext.Current.Session["strValueIdToAdd"] + "|";
                                                        }
                                                        else
                                                        {
                                                            dtData.Rows[iIndex][curr_field_name] = dtData.Rows[iIndex][curr_field_name] + strSplit.PadLeft(15, '0') + "|";
                                                        }
                                                    }
                                                }
                                                // bValid covers the whole row, so a failure in this
                                                // or any earlier column of the row puts the original
                                                // text back. Otherwise the pipe left by the last
                                                // append is removed.
                                                if (!bValid)
                                                {
                                                    dtData.Rows[iIndex][curr_field_name] = sFieldName;
                                                }
                                                else if (dtData.Rows[iIndex][curr_field_name].ToString().EndsWith("|"))
                                                {
                                                    dtData.Rows[iIndex][curr_field_name] =
                                                        dtData.Rows[iIndex][curr_field_name].ToString().Substring
                                                        (0, dtData.Rows[iIndex][curr_field_name].ToString().Length - 1);
                                                }
                                            }
                                        }
                                    }
                                    else if (dsColumns.Tables[0].Rows[iCols]["BaseTable"].ToString().Trim().ToUpper() == "AREATREE" && dsColumns.Tables[0].Rows[iCols]["BaseTableColumn"].ToString().Trim().ToUpper() == "PARENTID")
                                    {
                                        // A parent area must exist and must give a zero count
                                        // against level id '0000000007'. A zero count rewrites the
                                        // cell into stored form; any other count is reported as a
                                        // leaf node. Name or alias values are counted through
                                        // ArealevelMaster by area name.
                                        isValidRow = TemplateValidation.IsIDExistsInDataBase(sFieldName, dsColumns.Tables[0].Rows[iCols]);
                                        if (!isValidRow)
                                        {
                                            strID = sFieldName;
                                            if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS")
                                            {
                                                strID = sFieldName;
                                            }
                                            else
                                            {
                                                strID = sFieldName.PadLeft(15, '0');
                                            }
                                            if (dsColumns.Tables[0].Rows[iCols]["ReferenceTable"].ToString().Trim() != "")
                                            {
                                                dtIssue.Rows.Add("Insert", iRowIndex,
                                                    dtData.Columns[curr_field_name].ColumnName,
                                                    dtData.Columns[curr_field_name].ColumnName + " with Id "
                                                    + strID + " is not present in "
                                                    + dsColumns.Tables[0].Rows[iCols]["ReferenceTable"].ToString().Trim());
                                            }
                                            else
                                            {
                                                dtIssue.Rows.Add("Insert", iRowIndex,
                                                    curr_field_name, curr_field_name + " with Id "
                                                    + strID + " is not present in "
                                                    + dsColumns.Tables[0].Rows[iCols]["BaseTable"].ToString().Trim());
                                            }
                                            bValid = false;
                                        }
                                        else
                                        {
                                            //Function to Check value is laf or not
                                            if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS")
                                            {
                                                strQuery = "select count(*) from ArealevelMaster,areatree Where ArealevelMaster.AREAID=areatree.AreaId  and areatree.levelid='0000000007'  and Area='" + sFieldName.Replace("'", "''") + "' ";
                                                strID = sFieldName;
                                            }
                                            else
                                            {
                                                strQuery = "select count(*) from areatree where areaid='" + sFieldName.PadLeft(15, '0').Replace("'", "''") + "' and levelid='0000000007'";
                                                strID = sFieldName.PadLeft(15, '0');
                                            }
                                            string sCustId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                            if (sCustId == "0")
                                            {
                                                if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS")
                                                {

                                                    // The stored form for a name-based parent is the
                                                    // session value set during the existence check
                                                    // above.
                                                    dtData.Rows[iIndex][curr_field_name] = (string)HttpContext.Current.Session["strValueIdToAdd"];


                                                }
                                                else
                                                {
                                                    dtData.Rows[iIndex][curr_field_name] = strID.PadLeft(15, '0');
                                                }


                                            }
                                            else
                                            {
                                                dtIssue.Rows.Add("Insert", iRowIndex,
                                                   curr_field_name,
                                                   curr_field_name + " with value " + strID + " should not an leaf node.");
                                                bValid = false;
                                            }
                                        }
                                    }
                                    else if (dsColumns.Tables[0].Rows[iCols]["ColumnName"].ToString().Trim().ToUpper() == sAreaColumnName.ToUpper() && isCustomerCls != false)
                                    {

                                        // For customer templates the area cell is turned into an
                                        // AreaId, by name through arealevelmaster when the column
                                        // is name based. It must then give a non-zero count in
                                        // areatree at level id '0000000007', after which the cell
                                        // is stored padded to 15 digits.
                                        strID = sFieldName.PadLeft(15, '0');

                                        if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS")
                                        {
                                            strID = sFieldName;
                                            strQuery = "select AreaId from arealevelmaster where Area='" + sFieldName.Replace("'", "''") + "'";
                                            // sFieldName is replaced by the looked-up id, so any
                                            // later validation row of this column works with the
                                            // id, or with an empty string when the name was not
                                            // found.
                                            sFieldName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                        }

                                        string RecdCntAsperPrimaryKey = string.Empty;
                                        if (sFieldName != "")
                                        {

                                            strQuery = "select count(*) from areatree where areaid='" + sFieldName.PadLeft(15, '0').Replace("'", "''")
                                                + "' and levelid='0000000007'";
                                            RecdCntAsperPrimaryKey = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                        }
                                        // An unknown area name leaves sFieldName empty and skips
                                        // the count query. That case and a zero count both produce
                                        // the "must be a leaf node" issue, which shows the value
                                        // as typed.
                                        if (sFieldName == "" || RecdCntAsperPrimaryKey == "0")
                                        {
                                            dtIssue.Rows.Add("Insert", iRowIndex,
                                                dtData.Columns[curr_field_name].ColumnName,
                                                dtData.Columns[curr_field_name].ColumnName + " with value " + strID
                                                + " must be a leaf node.");
                                            bValid = false;
                                        }
                                        else
                                        {
                                            dtData.Rows[iIndex][curr_field_name] = sFieldName.PadLeft(15, '0');
                                        }
                                    }
                                    else if (dsColumns.Tables[0].Rows[iCols]["ColumnName"].ToString().Trim().ToUpper() == sAreaColumnName.ToUpper() && isCCon != false)
                                    {
                                        // For distributor insert templates the area must exist,
                                        // and fnGetTreeAreaChildren must return at least one child
                                        // whose arealevel converts to 7; the message calls this a
                                        // 7th level area. On success the cell is stored padded to
                                        // 15 digits.
                                        strID = sFieldName.PadLeft(15, '0'); ;
                                        isValidRow = TemplateValidation.IsIDExistsInDataBase(sFieldName, dsColumns.Tables[0].Rows[iCols]);
                                        if (isValidRow)
                                        {
                                            string RecdCntAsperPrimaryKey = string.Empty;
                                            if (sFieldName != "")
                                            {

                                                strQuery = "select count(*) from fnGetTreeAreaChildren('" + sFieldName.PadLeft(15, '0').Replace("'", "''") + "') where convert(int,arealevel) = 7";
                                                RecdCntAsperPrimaryKey = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                            }
                                            if (sFieldName == "" || RecdCntAsperPrimaryKey == "0")
                                            {
                                                dtIssue.Rows.Add("Insert", iRowIndex,
                                                    dtData.Columns[curr_field_name].ColumnName,
                                                    dtData.Columns[curr_field_name].ColumnName + " with value " + strID
                                                    + " not having 7th level area.");
                                                bValid = false;
                                            }
                                            else
                                            {
                                                dtData.Rows[iIndex][curr_field_name] = sFieldName.PadLeft(15, '0');
                                            }
                                        }
                                        else
                                        {
                                            // A missing area is reported as typed when looked up
                                            // by name, alias or group id, and padded to 15 digits
                                            // otherwise.
                                            strID = sFieldName;
                                            if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS"
                                                || ReferenceColumn.ToUpper() == "GROUPID")
                                            {
                                                strID = sFieldName;
                                            }
                                            else
                                            {
                                                strID = sFieldName.PadLeft(15, '0');
                                            }
                                            if (dsColumns.Tables[0].Rows[iCols]["ReferenceTable"].ToString().Trim() != "")
                                            {
                                                dtIssue.Rows.Add("Insert", iRowIndex,
                                                    curr_field_name, curr_field_name + " with value "
                                                    + strID + " is not present in "
                                                    + dsColumns.Tables[0].Rows[iCols]["ReferenceTable"].ToString().Trim());
                                            }
                                            else
                                            {
                                                dtIssue.Rows.Add("Insert", iRowIndex,
                                                    curr_field_name,
                                                    curr_field_name + " with Id " + strID + " is not present in "
                                                    + dsColumns.Tables[0].Rows[iCols]["BaseTable"].ToString().Trim());
                                            }
                                            bValid = false;
                                        }
                                    }
                                    // Script For CustomerClassification
                                    else if ((dsColumns.Tables[0].Rows[iCols]["ColumnName"].ToString().Trim().ToUpper() == sLinkCodeColumn.ToUpper() || dsColumns.Tables[0].Rows[iCols]["ColumnName"].ToString().Trim().ToUpper() == sExceptionCodeColumn.ToUpper()) && isCustomerCls)
                                    {
                                        // Link and exception code cells must have as many pipe
                                        // parts as the distributor cell named by ColumnName, so
                                        // distributors 'D1|D2' with codes 'C1' is reported. Each
                                        // code is then looked up in CustomerLink by an exact Code
                                        // count.
                                        prev_field_val = (string)dtData.Rows[iIndex][ColumnName];
                                        string[] selectedref = prev_field_val.Split(Convert.ToChar("|"));
                                        string[] sSelectedControIdArr = sFieldName.Split(Convert.ToChar("|"));
                                        if (selectedref.Length != sSelectedControIdArr.Length)
                                        {
                                            msg_text = dtData.Columns[ColumnName].ColumnName + "," + curr_field_name;
                                            dtIssue.Rows.Add("Insert", iRowIndex, msg_text,
                                                "Count of Values From " + msg_text + " should be same");
                                            bValid = false;
                                        }
                                        // Only codes found in CustomerLink are rebuilt into the
                                        // cell: 'A|B' with B missing becomes 'A|' and then 'A'.
                                        // When no code is found, the cell keeps its original text,
                                        // because it is written only on a hit.
                                        curr_field_val = string.Empty;
                                        if (sSelectedControIdArr.Length > 0)
                                        {
                                            foreach (string stSelected in sSelectedControIdArr)
                                            {
                                                strQuery = "select count(Code) from CustomerLink where Code='" + stSelected.Replace("'", "''") + "' ";
                                                CustIDExist = Convert.ToInt32(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery)) == 0 ? false : true;
                                                if (!CustIDExist)
                                                {
                                                    dtIssue.Rows.Add("Insert", iRowIndex, curr_field_name, curr_field_name + " with value " + stSelected + "Not present in CustomerLink Table");
                                                    bValid = false;
                                                }
                                                else
                                                {
                                                    curr_field_val = curr_field_val + stSelected + "|";
                                                    dtData.Rows[iIndex][curr_field_name] = curr_field_val;
                                                }
                                            }
                                            if (dtData.Rows[iIndex][curr_field_name].ToString().EndsWith("|"))
                                                dtData.Rows[iIndex][curr_field_name] =
                                                 dtData.Rows[iIndex][curr_field_name].ToString().Substring
                                                   (0, dtData.Rows[iIndex][curr_field_name].ToString().Length - 1);
                                        }
                                    }
                                    else if (BaseTable == "SCHEMEDETAILS" || BaseTable == "SCHEMEMASTER" || BaseTable == "SCHEMESLABS")
                                    {
                                        // Scheme cells are rebuilt group by group. Groups come
                                        // from the group separator when the cell contains it;
                                        // otherwise each pipe part is its own group. Parts within
                                        // a group are joined with pipes for SchemeSlabs and with
                                        // commas for the other scheme tables.
                                        string[] sValueGroups = null;
                                        int itemscount = 0;
                                        string val_filter_type = "|";
                                        if (BaseTable != "SCHEMESLABS") { val_filter_type = ","; }
                                        if (sFieldName.Contains(sLogSeparator))
                                        {
                                            sValueGroups = sFieldName.Split(new string[] { sLogSeparator }, StringSplitOptions.None);
                                        }
                                        else
                                        {
                                            sValueGroups = sFieldName.Split(Convert.ToChar("|"));
                                        }
                                        if (sValueGroups.Length > 0)
                                        {
                                            itemscount = 0;
                                            HttpContext.Current.Session["PipeSeparetedId"] = "";
                                            foreach (string RecdCntAsperPrimaryKey in sValueGroups)
                                            {
                                                // The first group clears the cell. When groups come
                                                // from the group separator, each later group turns
                                                // the previous group's trailing joiner into a pipe,
                                                // so groups end up pipe-separated. With '#' as the
                                                // separator, ControlValue '5|9#3' gives
                                                // ''000000000000005'',''000000000000009''|''000000000000003''
                                                // after the final trim.
                                                if (itemscount == 0) { dtData.Rows[iIndex][curr_field_name] = string.Empty; }
                                                else if (sFieldName.Contains(sLogSeparator) && dtData.Rows[iIndex][curr_field_name].ToString().Length > 0) { dtData.Rows[iIndex][curr_field_name] = dtData.Rows[iIndex][curr_field_name].ToString().Substring(0, dtData.Rows[iIndex][curr_field_name].ToString().Length - 1) + "|"; }
                                                sArray = RecdCntAsperPrimaryKey.Split(Convert.ToChar("|"));
                                                foreach (string parts in sArray)
                                                {
                                                    if (String.IsNullOrEmpty(parts) == false)
                                                    {
                                                        // Empty parts skip the existence check entirely, and
                                                        // only SchemeSlabs gift and free-item columns keep a
                                                        // slot for them.
                                                        isValidRow = TemplateValidation.IsIDExistsInDataBase(parts, dsColumns.Tables[0].Rows[iCols]);
                                                        if (!isValidRow)
                                                        {
                                                            strID = parts;
                                                            if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS")
                                                            {
                                                                strID = parts;
                                                            }
                                                            else
                                                            {
                                                                strID = parts.PadLeft(15, '0');
                                                            }
                                                            if (ReferenceTable != " ")
                                                            {
                                                                dtIssue.Rows.Add("Insert",
                                                                iRowIndex,
                                                                    curr_field_name, curr_field_name + " with value "
                                                                    + strID + " is not present in "
                                                                    + dsColumns.Tables[0].Rows[iCols]["ReferenceTable"].ToString().Trim());
                                                            }
                                                            else
                                                            {
                                                                dtIssue.Rows.Add("Insert",
                                                                iRowIndex,
                                                                    curr_field_name,
                                                                    curr_field_name + " with Id " + strID + " is not present in "
                                                                    + dsColumns.Tables[0].Rows[iCols]["BaseTable"].ToString().Trim());

                                                            }
                                                            bValid = false;
                                                        }
                                                        else
                                                        {
                                                            // Accepted parts are stored by column kind.
                                                            // ControlValue is padded and wrapped in doubled
                                                            // single quotes; ControlId is kept as typed and
                                                            // followed by a pipe; numeric columns are kept as
                                                            // typed; the rest are padded to 15 digits. Without a
                                                            // group separator, ControlValue '5|9' becomes
                                                            // ''000000000000005'',''000000000000009''.
                                                            if (BaseTableColumn.ToUpper() == "CONTROLVALUE")
                                                            {
                                                                dtData.Rows[iIndex][curr_field_name] = dtData.Rows[iIndex][curr_field_name] + "''" + parts.PadLeft(15, '0') + "''" + val_filter_type;
                                                            }
                                                            else if (BaseTableColumn.ToUpper() == "CONTROLID")
                                                            {
                                                                dtData.Rows[iIndex][curr_field_name] = dtData.Rows[iIndex][curr_field_name] + parts + "|";
                                                            }
                                                            else if (Convert.ToBoolean(drColumnValidations[iVRows][6].ToString()))
                                                            {
                                                                dtData.Rows[iIndex][curr_field_name] = dtData.Rows[iIndex][curr_field_name] + parts + val_filter_type;
                                                            }
                                                            else
                                                            {
                                                                dtData.Rows[iIndex][curr_field_name] = dtData.Rows[iIndex][curr_field_name] + parts.PadLeft(15, '0') + val_filter_type;
                                                            }
                                                        }
                                                    }
                                                    else if (BaseTable == "SCHEMESLABS")
                                                    {
                                                        // Empty parts of SchemeSlabs GiftId or FreeItemId
                                                        // still add a joiner. This keeps each value at its
                                                        // slab position for the gift and free-item pair
                                                        // check after the column loop.
                                                        if (BaseTableColumn.ToUpper() == "GIFTID" || BaseTableColumn.ToUpper() == "FREEITEMID")
                                                        {
                                                            dtData.Rows[iIndex][curr_field_name] = dtData.Rows[iIndex][curr_field_name] + parts + val_filter_type;
                                                        }
                                                    }
                                                    itemscount = itemscount + 1;
                                                }
                                            }
                                        }

                                        // Only one trailing character is removed, whether it is
                                        // the table's joiner or a pipe.
                                        string varStrValue = dtData.Rows[iIndex][curr_field_name].ToString();

                                        if (varStrValue.EndsWith(val_filter_type) || varStrValue.EndsWith("|"))
                                        {
                                            varStrValue = varStrValue.Remove(varStrValue.Length - 1);
                                            dtData.Rows[iIndex][curr_field_name] = varStrValue;
                                        }
                                    }

                                    else
                                    {
                                        // Any other id column is rebuilt from the parts that
                                        // exist, each followed by a pipe that is trimmed at the
                                        // end. Unknown parts are reported and left out, so '3|99'
                                        // with 99 unknown becomes '000000000000003'. Unlike the
                                        // DivisionId branch, the original text is not restored.
                                        sArray = sFieldName.Split(Convert.ToChar("|"));
                                        if (sArray.Length > 0)
                                        {
                                            dtData.Rows[iIndex][curr_field_name] = "";
                                            foreach (string strSplit in sArray)
                                            {
                                                isValidRow = TemplateValidation.IsIDExistsInDataBase(strSplit, dsColumns.Tables[0].Rows[iCols]);

                                                if (!isValidRow)
                                                {

                                                    strID = strSplit;
                                                    if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS" || ReferenceColumn.ToUpper() == "GROUPID")
                                                    {
                                                        strID = strSplit;
                                                    }
                                                    else
                                                    {
                                                        strID = strSplit.PadLeft(15, '0');
                                                    }

                                                    if (dsColumns.Tables[0].Rows[iCols]["ReferenceTable"].ToString().Trim() != "")
                                                    {
                                                        dtIssue.Rows.Add("Insert",
                                                            iRowIndex,
                                                            curr_field_name, curr_field_name + " with value "
                                                            + strID + " is not present in "
                                                            + dsColumns.Tables[0].Rows[iCols]["ReferenceTable"].ToString().Trim());
                                                    }
                                                    else
                                                    {
                                                        dtIssue.Rows.Add("Insert",
                                                            iRowIndex,
                                                            curr_field_name,
                                                            curr_field_name + " with Id "
                                                            + strID + " is not present in "
                                                            + dsColumns.Tables[0].Rows[iCols]["BaseTable"].ToString().Trim());
                                                    }
                                                    bValid = false;
                                                }
                                                else
                                                {

                                                    if (sArray.Length > 1)
                                                    {
                                                        // Name, alias and group id columns store the session
                                                        // value left by the existence check, the same way as
                                                        // in the DivisionId branch.
                                                        if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS" || ReferenceColumn.ToUpper() == "GROUPID")
                                                        {
                                                            dtData.Rows[iIndex][curr_field_name] = dtData.Rows[iIndex][curr_field_name] + (string)HttpContext.Current.Session["strValueIdToAdd"] + "|";
                                                        }
                                                        else
                                                        {
                                                            dtData.Rows[iIndex][curr_field_name] = dtData.Rows[iIndex][curr_field_name] + strSplit.PadLeft(15, '0') + "|";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (ReferenceColumn.ToUpper() == "NAME" || ReferenceColumn.ToUpper() == "ALIAS" || ReferenceColumn.ToUpper() == "GROUPID")
                                                        {
                                                            dtData.Rows[iIndex][curr_field_name] = (string)HttpContext.Current.Session["strValueIdToAdd"] + "|";
                                                        }
                                                        else
                                                        {
                                                            dtData.Rows[iIndex][curr_field_name] = strSplit.PadLeft(15, '0') + "|";
                                                        }
                                                    }

                                                }
                                            }
                                            if (dtData.Rows[iIndex][curr_field_name].ToString().EndsWith("|"))
                                                dtData.Rows[iIndex][curr_field_name] =
                                                    dtData.Rows[iIndex][curr_field_name].ToString().Substring
                                                    (0, dtData.Rows[iIndex][curr_field_name].ToString().Length - 1);
                                        }
                                    }
                                }
                            }// Id Check
                        }
                        // DistributorFileTypeSettings Validation - START HERE.
                        if (BaseTable == "DISTRIBUTORFILETYPESETTINGS")
                        {
                            // The allowed file keywords are read from Settings for every
                            // validation row of these columns, with a built-in default list when
                            // the setting is blank.
                            allowedValues = string.Empty;
                            strQuery = "select Name from settings where id ='SelsalixInputFiles'";
                            sInputFiles = genObj.ReturnScaler(
                                        ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            if (sInputFiles.Trim() == "")
                            {
                                sInputFiles = "PRODUCT,RETAILER,SALE,PURCHASE,ADJUSTMENT";
                            }
                            //Selsalix Input Files
                            if (BaseTableColumn.ToUpper() == "DATEFORMAT")
                            {
                                //Script for Validation.
                                if (!sFieldName.Contains('-') && !sFieldName.Contains('/'))
                                {
                                    dtIssue.Rows.Add("Insert", iRowIndex,
                                        curr_field_name, "Invalid date separator,expected separators are - and /.");
                                    bValid = false;
                                }
                                if (!sFieldName.Contains('d') || !sFieldName.Contains('M') || !sFieldName.Contains('y'))
                                {
                                    dtIssue.Rows.Add("Insert", iRowIndex,
                                        curr_field_name, "Invalid date Format,expected date in dd,Month in MM or MMM and year in yy or yyyy");
                                    bValid = false;
                                }
                            }
                            if (BaseTableColumn.ToUpper() == "FILESEQUENCE")
                            {
                                //Script for Validation.
                                string[] sSplitArr = sFieldName.Split(Convert.ToChar("|"));
                                // Each pipe part is matched as a substring of the whole setting
                                // text, so a fragment contained in an allowed word is accepted.
                                // Unknown parts are gathered comma-separated for the message. When
                                // there are none, the cell is stored with commas instead of pipes.
                                foreach (string split_word in sSplitArr)
                                {
                                    if (!sInputFiles.Contains(split_word))
                                    {
                                        allowedValues = allowedValues + split_word + ",";
                                    }
                                }
                                if (allowedValues.Trim() == "")
                                {
                                    dtData.Rows[iIndex][curr_field_name] = sFieldName.Replace('|', ',');
                                }
                                else
                                {
                                    dtIssue.Rows.Add("Insert", iRowIndex, curr_field_name,
                                        allowedValues + " keywords for file are not valid.");
                                    bValid = false;
                                }
                                // The NoOfFiles cell must equal the number of pipe parts, so
                                // 'SALE|PURCHASE' needs 2. A blank count is reported. Non-numeric
                                // text makes Convert.ToInt32 throw, which ends the call through
                                // the catch block.
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId="
                                    + templateId + " and BaseTableColumn='NoOfFiles'";
                                var filesCol = genObj.ReturnScaler(
                                        ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                var filesVal = dtData.Rows[iIndex][filesCol].ToString();
                                if (filesVal != "")
                                {
                                    if (Convert.ToInt32(filesVal) != sSplitArr.Length)
                                    {
                                        dtIssue.Rows.Add("Insert", iRowIndex, filesCol,
                                            filesCol + " does not match " + curr_field_name + " value.");
                                        bValid = false;
                                    }
                                }
                                else
                                {
                                    dtIssue.Rows.Add("Insert", iRowIndex, filesCol,
                                            filesCol + " Column should not blank.");
                                    bValid = false;
                                }
                            }

                        }
                        // DistributorFileTypeSettings Validation - END HERE.
                    }
                }

                #region  Validate Values exists in Group table or not - SchemeDetails,SchemeMaster,SchemeSlabs
                // Cross-column scheme checks run once per row, after the column loop, on cells the
                // Id check has already rewritten.
                if (BaseTable == "SCHEMEDETAILS" || BaseTable == "SCHEMEMASTER" || BaseTable == "SCHEMESLABS")
                {
                    DataRow[] drSlabs = dsColumns.Tables[0].Select("BaseTable = 'SchemeSlabs'");
                    DataRow[] drDetails = dsColumns.Tables[0].Select("BaseTable = 'SchemeDetails'");
                    string curr_field_name_SchemeSlabsValue = string.Empty;
                    string curr_field_name_SchemeSlabsValue2 = string.Empty;
                    string[] SchemeSlabsValSplitArr = null;
                    DataRow row1 = dtData.Rows[iIndex];
                    string curr_field_name_SchemeSlabsValue4 = string.Empty;
                    string SchemeSlabsCol = string.Empty;
                    int TotalSchemeSlabsCount = 0;
                    int CurrSchemeSlabsCount = 0;
                    if (drSlabs != null)
                    {
                        // Every SchemeSlabs column except the one whose ColumnName is
                        // LiftingQuantity must have as many pipe parts as SlabCount, and the count
                        // is compared only when it holds an int. With SlabCount 3, '10|20' gives 2
                        // and an issue.
                        for (int k = 0; k <= drSlabs.GetUpperBound(0); k++)
                        {
                            curr_field_name_SchemeSlabsValue = drSlabs[k]["ColumnName"].ToString();
                            curr_field_name_SchemeSlabsValue4 = drSlabs[k]["ColumnName"].ToString();

                            if (curr_field_name_SchemeSlabsValue != "LiftingQuantity" && HttpContext.Current.Session["SlabCount"] is int)
                            {
                                TotalSchemeSlabsCount = (int)HttpContext.Current.Session["SlabCount"];
                                curr_field_name_SchemeSlabsValue2 = row1[curr_field_name_SchemeSlabsValue4].ToString();
                                SchemeSlabsValSplitArr = curr_field_name_SchemeSlabsValue2.Split(Convert.ToChar("|"));
                                CurrSchemeSlabsCount = SchemeSlabsValSplitArr.Length;
                                if (CurrSchemeSlabsCount != TotalSchemeSlabsCount)
                                {
                                    dtIssue.Rows.Add("Insert", iRowIndex,
                                           curr_field_name_SchemeSlabsValue4, "Incorrect Number of '|' Separated values (value should be'"
                                               + TotalSchemeSlabsCount + "' in count )");
                                    bValid = false;
                                }
                            }
                        }
                    }

                    // For each pair in dtRules, the source and dependent cells are split on pipes.
                    // When several template columns share a base column, the last match wins. The
                    // pair is compared only when both cells were found and have equal part counts.
                    foreach (DataRow dr in RuleRows)
                    {
                        string sourceColumn = dr["SourceColumn"].ToString();
                        string dependantColumn = dr["DependentColumn"].ToString();
                        string colSourceValue = string.Empty;
                        string colDependValue = string.Empty;
                        string curr_field_name_SchemeSlabsValue6 = string.Empty;
                        string[] SchemeSlabsValSplitArr2 = null;
                        string[] SchemeSlabsValSplitArr3 = null;

                        DataRow[] drColumnscolSourceValue = dsColumns.Tables[0].Select("BaseTableColumn ='" + sourceColumn + "'");
                        if (drColumnscolSourceValue != null)
                        {
                            for (int k = 0; k <= drColumnscolSourceValue.GetUpperBound(0); k++)
                            {
                                colSourceValue = drColumnscolSourceValue[k]["ColumnName"].ToString();
                                SchemeSlabsCol = drColumnscolSourceValue[k]["ColumnName"].ToString();
                                curr_field_name_SchemeSlabsValue6 = row1[SchemeSlabsCol].ToString();

                                SchemeSlabsValSplitArr2 = curr_field_name_SchemeSlabsValue6.Split(Convert.ToChar("|"));

                            }
                        }

                        DataRow[] drColumnscolDependValue = dsColumns.Tables[0].Select("BaseTableColumn ='" + dependantColumn + "'");
                        if (drColumnscolDependValue != null)
                        {
                            for (int k = 0; k <= drColumnscolDependValue.GetUpperBound(0); k++)
                            {
                                colDependValue = drColumnscolDependValue[k]["ColumnName"].ToString();
                                string curr_field_name_SchemeSlabsValue7 = row1[colDependValue].ToString();

                                SchemeSlabsValSplitArr3 = curr_field_name_SchemeSlabsValue7.Split(Convert.ToChar("|"));

                            }
                        }
                        if (SchemeSlabsValSplitArr2 != null && SchemeSlabsValSplitArr3 != null && SchemeSlabsValSplitArr2.Length == SchemeSlabsValSplitArr3.Length)
                        {
                            // Only positions where i equals l are acted on, so matching positions
                            // are compared. Gifts 'G1||G3' with quantities '2|5|' report position
                            // two for a quantity without a gift and position three for a gift
                            // without a quantity.
                            for (int i = 0; i < SchemeSlabsValSplitArr2.Length; i++)
                            {

                                for (int l = 0; l < SchemeSlabsValSplitArr3.Length; l++)
                                {

                                    if (i == l)
                                    {
                                        if (SchemeSlabsValSplitArr2[i].ToString() == "" && SchemeSlabsValSplitArr3[l].ToString() != "")
                                        {

                                            dtIssue.Rows.Add("Insert",
                                                  iRowIndex,
                                                  colSourceValue, "  if  ' " + colSourceValue + "    Values  are empty  then '" + colDependValue + "' can not be Define ");
                                            bValid = false;
                                        }


                                        else if (SchemeSlabsValSplitArr3[l].ToString() == "" && SchemeSlabsValSplitArr2[i].ToString() != "")
                                        {

                                            dtIssue.Rows.Add("Insert",
                                                  iRowIndex,
                                                  colDependValue, " '" + colDependValue + "'" + "Values can not be empty ");
                                            bValid = false;
                                        }

                                    }
                                }
                            }
                        }
                    }

                    // Each pipe part of the source cell must be one of the listed values. Except
                    // keeps the parts not in the list, so CashDiscountType '1|4' reports 4. An
                    // empty cell gives one empty part, which is reported too.
                    foreach (DataRow dr in dtIfValueExists.Rows)
                    {

                        string sourceColumn = dr["SourceColumn"].ToString();
                        string dependantColumn = dr["DependentColumn"].ToString();
                        string colSourceValue = string.Empty;
                        string[] SchemeSlabsValSplitArr2 = null;
                        string colname = string.Empty;
                        string[] sourcevalues = dependantColumn.Split(',');


                        DataRow[] drColumnscolSourceValue = dsColumns.Tables[0].Select("BaseTableColumn ='" + sourceColumn + "'");
                        if (drColumnscolSourceValue != null)
                        {
                            for (int k = 0; k <= drColumnscolSourceValue.GetUpperBound(0); k++)
                            {
                                colname = drColumnscolSourceValue[k]["ColumnName"].ToString();
                                colSourceValue = drColumnscolSourceValue[k]["ColumnName"].ToString();
                                string curr_field_name_SchemeDetailsValue2 = row1[colSourceValue].ToString();

                                SchemeSlabsValSplitArr2 = curr_field_name_SchemeDetailsValue2.Split(Convert.ToChar("|"));

                            }
                        }

                        var result = SchemeSlabsValSplitArr2.Except(sourcevalues).ToArray();

                        if (result.Length > 0)
                        {
                            var source = string.Join(",", sourcevalues);
                            dtIssue.Rows.Add("Insert",
                                              iRowIndex,
                                              colname, " '" + colname + "'values must be in between '" + source + "' ");
                            bValid = false;
                        }
                    }

                    string curr_field_name_SchemeSlabsValue5 = string.Empty;
                    if (drDetails != null)
                    {
                        string sItemColumn = string.Empty;

                        // SchemeDetails columns are read again in Sequence order. Several branches
                        // depend on values saved by earlier columns in this loop: the ITEM list in
                        // ItemIdToComapare, the ControlId count in CustomerClassificationIDCount,
                        // and the profile and customer flags. curr_field_name is reused here for
                        // the base column name.
                        for (int k = 0; k <= drDetails.GetUpperBound(0); k++)
                        {

                            curr_field_name = drDetails[k]["BaseTableColumn"].ToString();
                            curr_field_name_SchemeSlabsValue5 = drDetails[k]["ColumnName"].ToString();
                            ReferenceTable = drDetails[k]["ReferenceTable"].ToString().Trim().ToUpper();
                            GrupIdValue = drDetails[k]["GroupId"].ToString().Trim().ToUpper();
                            ReferenceColumn = drDetails[k]["ReferenceColumn"].ToString().Trim().ToUpper();
                            string[] ItemIdToComapare = null;

                            char ch_Splitter = '|';
                            // ControlValue cells other than GenerationRate were joined with commas
                            // by the Id check, so they are split on commas here.
                            if (curr_field_name.ToUpper() == "CONTROLVALUE" && GrupIdValue != "GENERATIONRATE")
                            {
                                ch_Splitter = ',';
                                // The item list is kept in session for the contribution subset
                                // check and the GenerationRate count check. pipeCountforItemID
                                // holds the count minus one, so three items give 2.
                                if (ReferenceTable == "PITEM" && ReferenceColumn == "ITEMID" && GrupIdValue == "ITEM")
                                {
                                    s_Value = row1[curr_field_name_SchemeSlabsValue5].ToString();
                                    sItemColumn = curr_field_name_SchemeSlabsValue5;
                                    string[] CCIDs = s_Value.Split(Convert.ToChar(ch_Splitter));
                                    HttpContext.Current.Session["ItemIdToComapare"] = CCIDs;
                                    if (CCIDs.Length > 0)
                                    {
                                        HttpContext.Current.Session["pipeCountforItemID"] = CCIDs.Length - 1;
                                    }
                                    else
                                    {
                                        HttpContext.Current.Session["pipeCountforItemID"] = 0;

                                    }
                                }
                                else if (ReferenceTable == "PITEM" && ReferenceColumn == "ITEMID" && GrupIdValue == "CONTRIBUTIONITEM")
                                {
                                    // When the additional rebate flag is set for this row, the
                                    // contribution items must be a proper subset of the item list.
                                    // Items A, B, C with contributions A, B pass, while A, B, C or
                                    // A, D are reported.
                                    if ((bool)HttpContext.Current.Session["isAdditionalRebate"] == true && !string.IsNullOrEmpty(row1[curr_field_name_SchemeSlabsValue5].ToString()))
                                    {
                                        ItemIdToComapare = (string[])HttpContext.Current.Session["ItemIdToComapare"];
                                        string sContributionIds = row1[curr_field_name_SchemeSlabsValue5].ToString();
                                        string[] CCodeGrpIds = sContributionIds.Split(Convert.ToChar(ch_Splitter));
                                        HashSet<string> CCIDsArray = new HashSet<string>(ItemIdToComapare);
                                        HashSet<string> CCCodeGrpIdsArray = new HashSet<string>(CCodeGrpIds);
                                        bool Resultexist = CCCodeGrpIdsArray.IsProperSubsetOf(CCIDsArray);

                                        if (!Resultexist)
                                        {
                                            dtIssue.Rows.Add("Insert",
                                                   iRowIndex,
                                                   curr_field_name_SchemeSlabsValue5, "'" + curr_field_name_SchemeSlabsValue5 + "'" + "   values should be from '" + sItemColumn + "' values ");
                                            bValid = false;
                                        }
                                    }
                                }
                                else if (ReferenceTable == "SUBGROUPMASTER" && ReferenceColumn == "ID")
                                {
                                    CustomerCLIDCount = 0;
                                    // Classification cells split by the group separator need as
                                    // many groups as the ControlId cell had pipe parts. That count
                                    // is read from the session value set when the ControlId column
                                    // was reached earlier in this loop.
                                    if (row1[curr_field_name_SchemeSlabsValue5].ToString().Contains(sLogSeparator))
                                    {

                                        string[] CCIDs = row1[curr_field_name_SchemeSlabsValue5].ToString().Split(new string[] { sLogSeparator }, StringSplitOptions.None);
                                        CustomerCLIDCount = CCIDs.Length;
                                        if (CustomerCLIDCount != (int)HttpContext.Current.Session["CustomerClassificationIDCount"])
                                        {
                                            dtIssue.Rows.Add("Insert",
                                                   iRowIndex,
                                                   curr_field_name_SchemeSlabsValue5,
                                                   "Incorrect Number of '|' Separated values ");
                                            bValid = false;
                                        }
                                        // A non-empty first group marks a scheme profile and adds
                                        // this column to items. If a customer value was already
                                        // seen, the either-or issue is added.
                                        if (CustomerCLIDCount > 0 && !String.IsNullOrEmpty(CCIDs[0]))
                                        {
                                            items = items + curr_field_name_SchemeSlabsValue5 + " ";
                                            isSchemeProfilePresent = true;
                                            if (isSchemeProfilePresent)
                                            {
                                                if (CustomerLevelPresent)
                                                {
                                                    dtIssue.Rows.Add("Insert",
                                                       iRowIndex,
                                                       curr_field_name_SchemeSlabsValue5,
                                                       "Either provide value for  "
                                                       + curr_field_name_SchemeSlabsValue5
                                                       + " column Or value for " + items + "Column");
                                                    bValid = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            isSchemeProfilePresent = false;
                                        }
                                    }
                                }
                                else if (ReferenceTable == "PCUSTOMER" && ReferenceColumn == "CUSTOMERID" && GrupIdValue == "CUSTOMER")
                                {

                                    // The customer column and the profile columns exclude each
                                    // other, and whichever is reached second adds the either-or
                                    // issue, naming the profile columns gathered in items. items
                                    // is reset at the start of each row, but neither flag is.
                                    if (string.IsNullOrEmpty(row1[curr_field_name_SchemeSlabsValue5].ToString()))
                                    {
                                        CustomerLevelPresent = false;
                                    }
                                    else
                                    {
                                        CustomerLevelPresent = true;
                                    }

                                    if (CustomerLevelPresent)
                                    {
                                        if (isSchemeProfilePresent)
                                        {
                                            dtIssue.Rows.Add("Insert",
                                               iRowIndex,
                                               curr_field_name_SchemeSlabsValue5,
                                               "Either provide value for  "
                                               + curr_field_name_SchemeSlabsValue5
                                               + " column Or value for " + items + "Column");
                                            bValid = false;
                                        }
                                    }
                                }

                            }

                            else if (curr_field_name.ToUpper() == "CONTROLID")
                            {
                                // The ControlId cell was stored with pipes by the Id check, and
                                // its part count goes to CustomerClassificationIDCount. An empty
                                // cell still gives a count of 1, because splitting an empty string
                                // yields one empty part.
                                ch_Splitter = '|';
                                s_Value = row1[curr_field_name_SchemeSlabsValue5].ToString();
                                string[] CCIDs = s_Value.Split(Convert.ToChar(ch_Splitter));
                                HttpContext.Current.Session["CustomerClassificationIDCount"] = CCIDs.Length;

                                if (CCIDs.Length > 0 && !String.IsNullOrEmpty(CCIDs[0]))
                                {
                                    items = items + curr_field_name_SchemeSlabsValue5 + " ";
                                    isSchemeProfilePresent = true;
                                    if (isSchemeProfilePresent)
                                    {
                                        if (CustomerLevelPresent)
                                        {
                                            dtIssue.Rows.Add("Insert",
                                               iRowIndex,
                                               curr_field_name_SchemeSlabsValue5,
                                               "Either provide value for  "
                                               + curr_field_name_SchemeSlabsValue5
                                               + " column Or value for " + items + "Column");
                                            bValid = false;
                                        }
                                    }
                                }
                                else
                                {
                                    isSchemeProfilePresent = false;
                                }
                            }

                            else if ((curr_field_name.ToUpper() == "CONTROLVALUE" && GrupIdValue == "GENERATIONRATE"))
                            {
                                // When IsGenerationOn equals "1", the GenerationRate cell is
                                // required, and its comma parts must match the item count, so
                                // three items need 'a,b,c'. Otherwise any value in the cell is
                                // reported.
                                msg_text = (string)HttpContext.Current.Session["IsGenerationOn"];
                                string[] CCIDs = new string[0];
                                int CCIDsLength = 0;

                                if (msg_text == "1")
                                {
                                    if (string.IsNullOrEmpty(row1[curr_field_name_SchemeSlabsValue5].ToString()))
                                    {
                                        dtIssue.Rows.Add("Insert",
                                                  iRowIndex,
                                                  curr_field_name_SchemeSlabsValue5, " " + curr_field_name_SchemeSlabsValue5 + " should be  define  if  isgeneration Id from Settings are ON ");
                                        bValid = false;

                                    }
                                    else
                                    {

                                        s_Value = row1[curr_field_name_SchemeSlabsValue5].ToString();
                                        CCIDs = s_Value.Split(Convert.ToChar(','));
                                        ItemIdToComapare = (string[])HttpContext.Current.Session["ItemIdToComapare"];
                                        int ControlvaluesLenth = ItemIdToComapare.Length;
                                        CCIDsLength = CCIDs.Length;
                                        if (ControlvaluesLenth != CCIDsLength)
                                        {
                                            dtIssue.Rows.Add("Insert",
                                               iRowIndex,
                                               curr_field_name_SchemeSlabsValue5,
                                               "Incorrect Number of '|' Separated values");
                                            bValid = false;
                                        }

                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(row1[curr_field_name_SchemeSlabsValue5].ToString()))
                                    {
                                        s_Value = row1[curr_field_name_SchemeSlabsValue5].ToString();
                                        CCIDs = s_Value.Split(Convert.ToChar('|'));
                                        CCIDsLength = CCIDs.Length;
                                    }
                                    else { CCIDsLength = 0; }

                                    if (CCIDsLength > 0)
                                    {
                                        dtIssue.Rows.Add("Insert",
                                          iRowIndex,
                                          curr_field_name_SchemeSlabsValue5,
                                          " " + GrupIdValue + " can not be define  if  isgeneration Id from Settings are OFF ");
                                        bValid = false;
                                    }
                                }

                            }
                        }
                    }
                }
                // The row goes, with its rewritten cells, to exactly one of the two tables.
                if (bValid)
                {
                    dtValidRecords.ImportRow(dtData.Rows[iIndex]);
                }
                else
                {
                    dtInvalidRecords.ImportRow(dtData.Rows[iIndex]);
                }
                #endregion
            }
            // The return value becomes false whenever any issue row exists. With no issues, an
            // info row is logged instead, so the log still records the file as valid.
            if (dtIssue.Rows.Count > 0)
            {
                bValid = false;
                WriteToLog(dtIssue);
            }
            else
            {
                dtIssue.Rows.Add("Insert", "", "", "Application Info : Valid File");
                WriteToLog(dtIssue);
            }
            // Stores the same instances that were placed in session before the row loop.
            HttpContext.Current.Session["dtValidRecords"] = dtValidRecords;
            HttpContext.Current.Session["dtInvalidRecords"] = dtInvalidRecords;
        }
        catch (Exception ex)
        {
            // Any exception, such as a failed conversion or a missing column, is logged through e.
            // It is also added to dtIssue with the row number reached, which is 0 when no row has
            // started, so the call returns false.
            e.WriteToLog("SelsalixTemplate page, ValidateFile", ex.Message);
            dtIssue.Rows.Add("Insert", iRowIndex, "", "Application Error : " + ex.Message);
            if (dtIssue.Rows.Count > 0)
            {
                bValid = false;
                WriteToLog(dtIssue);
            }
        }
        return bValid;
    }
    #endregion

    /// <summary>
    /// Checks an id or an id list before it is pasted into SQL text. Without allowList, the whole
    /// string must parse as a long after trimming: '12' passes, while '' and '12,13' fail. With
    /// allowList it is split on commas and blank parts are skipped: '5,7,' and '' pass, '5,x'
    /// fails. A null input returns allowList.
    /// </summary>
    private static bool IsNumericIdList(string ids, bool allowList)
    {
        if (ids == null)
        {
            return allowList;
        }
        string[] parts = allowList ? ids.Split(',') : new string[] { ids };
        foreach (string part in parts)
        {
            long id;
            // NumberStyles.Integer accepts a leading sign, so '-3' passes. InvariantCulture keeps
            // the parse independent of the server's culture.
            if ((!allowList || part.Trim() != "") && !long.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
            {
                return false;
            }
        }
        return true;
    }

}
