/*
 * Validates an uploaded master-data table against a stored template, row by row, and rewrites many
 * cells into their stored form as it goes. ValidateFile loads the template's column definitions
 * and validation flags from the database and checks the header. It then runs every validation row
 * of every template column against each data row, adding one four-field issue to dtIssue per
 * problem. Reference checks replace names or short ids with resolved or 15-digit padded ids.
 * Scheme checks then compare counts across columns using values that earlier columns left in
 * ViewState, so template Sequence order matters. Each finished row goes to a valid or invalid
 * clone, both kept in ViewState, and IsIdList screens the two id strings before any query text is
 * built from them.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Net.Sockets;
using System.Web.SessionState;
#endregion

public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Validation of file,column mismatch in the file,correct data values in file,mandatory columns present in the file,duplicate records present in file or not
    /// </summary>
    /// <param name="templateId"></param>
    /// <param name="dtData"></param>
    /// <returns></returns>
    private bool ValidateFile(string templateId, DataTable dtData, string strColumnNameId)
    {
        // Returns false when any issue row is recorded, including header mismatches and
        // exceptions, because every path that clears blValid also adds an issue and the final
        // count decides. It returns true only when the file produced no issue at all, so an empty
        // file with a matching header returns true. These three ViewState entries are reset once
        // per call, not per row. A value set while checking one row, such as the additional-rebate
        // flag, therefore stays set for every later row of the same file.
        ViewState["isAdditionalRebate"] = false;
        ViewState["IsGenerationOn"] = 0;
        ViewState["SlabCount"] = string.Empty;
        bool blValid = true;
        bool blFlag = true;
        // blFlag1 and blFlag4 are per-row marks, reset at the top of each row, saying that a
        // classification column and the customer column hold values. blFlag2 and blFlag3 are set
        // once from the template's base tables and choose the customer or the distributor area
        // rule further down.
        bool blFlag1 = false;
        bool blFlag2 = false;
        bool blFlag3 = false;
        bool blFlag4 = false;
        string strCID = string.Empty;
        string strValues = string.Empty;
        string strField1 = string.Empty;
        string strField2 = string.Empty;
        string strMsg = string.Empty;
        string strDListId = string.Empty;
        string strValueofDList = string.Empty;
        string strPCUSTOMER = string.Empty;
        string strIVigilid1 = string.Empty;
        // Names of the customer-link distributor, link code and link exception code columns, read
        // only for customer templates and used to pair codes with distributors.
        string strLinkDistributorColumn = string.Empty;
        string strLinkCodeColumn = string.Empty;
        string strLinkExceptionCodeColumn = string.Empty;

        // Replaced by the item list held in ViewState before it is read, so its initial length of
        // 20 sets no limit.
        string[] arrclassificationid = new string[20];

        string strValueofCID = string.Empty;

        // Trimmed text of the current cell. Some branches replace it with a looked-up id before
        // writing it back into dtData.
        string Finalstring = string.Empty;
        string AreaLevel = string.Empty;
        string areatree = string.Empty;

        // Holds the '|' parts of a FILESEQUENCE cell; their count is compared with the NoOfFiles
        // column.
        string[] aryTotalWeekDays = null;
        // Comma list of allowed file keywords, from the SelsalixInputFiles setting or the fixed
        // default.
        string dataFilePatch = string.Empty;
        string strGroupType = string.Empty;
        // First holds the template's primary column id, later reused to rebuild a cell from the
        // customer-link codes that were found.
        string Customerid = string.Empty;
        // Read from the LogSeparater setting. When a cell contains it, the cell is first split
        // into groups on it; otherwise '|' alone divides the values.
        string seperator = string.Empty;
        // Kept as text: an empty maxLength means no upper bound, and the length messages below
        // choose their wording from these strings.
        string minLength = "0";
        string maxLength = "0";

        // Every issue row is a four-string array in this column order: action label, 1-based row
        // number or "Header", column name, message.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        // When the file has no issues the grid is not bound again below, so this reset is what
        // leaves it empty.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        // j is the 1-based number of the current row and appears in every row issue. The catch
        // block also reports it, so an exception is tied to the row being checked, or to 0 if it
        // happened before the row loop.
        int i = 0, j = 0, s = 0;

        DataSet dsTemplate = new DataSet();
        DataSet dsValidations = new DataSet();
        // Both tables come from CloneTable over dtData. Each row that finishes checking is
        // imported into exactly one of them.
        DataTable dataTable = CloneTable(dtData);
        DataTable dataTable1 = CloneTable(dtData);
        // Allowed values per scheme column: every '|' part of the named column must be in the
        // comma list. A CashDiscountType cell "1|4" fails because 4 is not in 1,2,3.
        DataTable dtValidateDivision = new DataTable();
        dtValidateDivision.Columns.Add("SourceColumn");
        dtValidateDivision.Columns.Add("DependentColumn");
        DataRowCollection dtValidateDivisionRows = dtValidateDivision.Rows;
        dtValidateDivisionRows.Add(new object[] { "CashDiscountType", "1,2,3" });
        dtValidateDivisionRows.Add(new object[] { "SchemeApplicable", "1,2" });
        dtValidateDivisionRows.Add(new object[] { "SchemeBeneficiary", "1,2" });
        // Pairs of columns checked slot by slot: a gift or free item and its quantity must be both
        // filled or both empty in each '|' position.
        DataTable dtValidateItemglift = new DataTable();
        dtValidateItemglift.Columns.Add("SourceColumn");
        dtValidateItemglift.Columns.Add("DependentColumn");
        DataRowCollection dtValidateIteGliftRows = dtValidateItemglift.Rows;
        dtValidateIteGliftRows.Add(new object[] { "GiftId", "GiftQuantity" });
        dtValidateIteGliftRows.Add(new object[] { "FreeItemId", "FreeItemQuantity" });


        try
        {
            // Only digits may appear in templateId, and only digits, commas and spaces in the
            // column id list, because both are pasted straight into the query text below. A
            // failure throws, the catch turns it into an "Application Error" issue, and the method
            // returns false.
            if (!IsIdList(templateId, false) || !IsIdList(strColumnNameId, true))
            {
                throw new ArgumentException("Invalid template selection.");
            }
            // Stored before any check so that ViewState holds both tables even when an exception
            // skips the assignments at the end.
            ViewState["dtValidRecords"] = dataTable;
            ViewState["dtInvalidRecords"] = dataTable1;
            // CreateHeader returns the expected header names as one comma-separated string. Names
            // are compared by position after trimming and case-sensitively, so "Code,Name" against
            // a file headed "Code,Alias" adds one Header Mismatch for Alias. A count mismatch adds
            // a single issue with no column name. Either way, the rows are still checked.
            strValues = CreateHeader(templateId);
            string[] strTemplateFileColumns = strValues.Split(',');
            blValid = true;
            if (strTemplateFileColumns.Length == dtData.Columns.Count)
            {
                for (i = 0; i < dtData.Columns.Count; i++)
                {
                    if (dtData.Columns[i].ColumnName.Trim() != strTemplateFileColumns[i].ToString().Trim())
                    {
                        blValid = false;
                        dtIssue.Rows.Add(new string[] { "Insert", "Header", dtData.Columns[i].ColumnName, "Header Mismatch" });
                    }
                }
            }
            else
            {
                blValid = false;
                dtIssue.Rows.Add(new string[] { "Insert", "Header", "", "Header Mismatch" });
            }
            // An empty column list means every visible column of the template, in Sequence order.
            // That order drives the per-column loop and the cross-column checks after it.
            if (strColumnNameId == "")
            {
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and Visible=1 order by Sequence";
                dsTemplate = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                strQuery = "select * from SelsalixTemplateDetailsValidation where TemplateDetailsId in(select Id from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and Visible=1)";
                dsValidations = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            }
            else
            {
                // With a column selection, the template's primary column is always added. The list
                // arrives with a trailing comma: "12,15," becomes "12,15,9" when the primary id is
                // 9, and "12,15" when the template has no primary column.
                strQuery = "select id from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and Visible=1 and IsPrimary=1";
                Customerid = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (Customerid != "")
                {
                    strColumnNameId = strColumnNameId + Customerid;
                }
                else
                {
                    strColumnNameId = strColumnNameId.Substring(0, strColumnNameId.Length - 1);
                }
                // Both queries are limited to the selected ids, so validation rows of unselected
                // columns are never loaded and those columns are not checked.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and Visible=1 and id in(" + strColumnNameId + ") order by Sequence";
                dsTemplate = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                strQuery = "select * from SelsalixTemplateDetailsValidation where TemplateDetailsId in(select Id from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and Visible=1 and id in(" + strColumnNameId + "))";
                dsValidations = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            }

            // Counts come back as text, so they are compared with "0". For a user, customer or
            // distributor template, AreaLevel becomes the name of the AREA-group column, which
            // later selects the area branch of the reference check.
            strQuery = "select count(*) from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and BaseTable='UserMaster' and Visible=1";
            strValueofCID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (strValueofCID != "0")
            {
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and groupid='AREA'";
                AreaLevel = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            strQuery = "select count(*) from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and BaseTable='CustomerMaster' and Visible=1";
            strValueofCID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (strValueofCID != "0")
            {
                // Customer templates set blFlag2, which enables the customer area rule and the
                // link-code check, and record which file columns hold the link distributor and the
                // link codes.
                blFlag2 = true;
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and groupid='AREA'";
                AreaLevel = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTable='CUSTOMERLINK' and BaseTableColumn='DistributorId'";
                strLinkDistributorColumn = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTable='CUSTOMERLINK' and BaseTableColumn='Code'";
                strLinkCodeColumn = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // These SUPPLIERLINK lookups run after the CUSTOMERLINK ones. Their results are
                // not kept, so the CUSTOMERLINK column names stay for the link code check.
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTable='SUPPLIERLINK' and BaseTableColumn='DistributorId'";
                objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTable='SUPPLIERLINK' and BaseTableColumn='Code'";
                objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTable='CUSTOMERLINKEXCEPTION' and BaseTableColumn='DistributorId'";
                objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTable='CUSTOMERLINKEXCEPTION' and BaseTableColumn='Code'";
                strLinkExceptionCodeColumn = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            // Name of the file column mapped to SubGroupMaster.GroupId. The uniqueness check of a
            // SubGroupMaster column adds that column's value to the file search, so duplicates are
            // looked for only among rows with the same value there.
            strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTable='SubGroupMaster' and BaseTableColumn='GroupId'";
            strValueofDList = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // Both settings are read once per file. IsGenerationOn is compared with "1" in the
            // generation-rate check. The separator is also stored in ViewState.
            ViewState["IsGenerationOn"] = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='IsGeneration'");
            seperator = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='LogSeparater'");
            ViewState["LogSeparater"] = seperator;
            // Distributor templates are recognised only when the template master has IsUpdate = 0.
            // They set blFlag3, which enables the fnGetTreeAreaChildren area check.
            strQuery = "select count(*) from SelsalixTemplateDetails,SelsalixTemplateMaster where SelsalixTemplateDetails.TemplateMasterId = SelsalixTemplateMaster.Id and TemplateMasterId='" + templateId + "' and BaseTable='DistributorMaster' and SelsalixTemplateDetails.Visible=1 and IsUpdate = 0";
            strValueofCID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (strValueofCID != "0")
            {
                blFlag3 = true;
                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and groupid='AREA'";
                AreaLevel = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            // blValid, strMsg and the classification and customer marks are reset here, so each
            // row is judged on its own. The file-level result is decided after the loop from the
            // issue count.
            for (i = 0; i < dtData.Rows.Count; i++)
            {
                blValid = true;
                strMsg = "";
                blFlag1 = false;
                blFlag4 = false;
                j = i + 1;
                DataRow[] foundRows;
                // Templates with a CustomerDivisionSalesman column pair the USERID and DivisionId
                // columns, whose names are looked up again for every row. A division of ALL allows
                // one user only. Several '|' divisions need the same number of users, so "01|02"
                // with "U1" is reported. A single division with several users is not checked here.
                foundRows = dsTemplate.Tables[0].Select("BaseTable = 'CustomerDivisionSalesman'");
                if (foundRows.Length > 0)
                {
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTableColumn='USERID'";
                    string UserSeq = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTableColumn='DivisionId'";
                    string DivIDSeq = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    if (dtData.Rows[i][UserSeq].ToString().ToUpper().Trim() != "" && dtData.Rows[i][DivIDSeq].ToString().ToUpper().Trim() != "")
                    {

                        if (dtData.Rows[i][DivIDSeq].ToString().ToUpper().Trim() == "ALL")
                        {
                            string[] arruseId = dtData.Rows[i][UserSeq].ToString().Split('|');
                            if (arruseId.Length > 1)
                            {
                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), dtData.Columns[UserSeq].ColumnName, " must be Single Value as " + dtData.Columns[DivIDSeq].ColumnName + " value is ALL." });
                                blValid = false;
                            }
                        }
                        else if (dtData.Rows[i][DivIDSeq].ToString().ToUpper().Contains("|"))
                        {

                            string[] arrDivID = dtData.Rows[i][DivIDSeq].ToString().ToUpper().Split('|');

                            string[] arruseID = dtData.Rows[i][UserSeq].ToString().Split('|');

                            if (arrDivID.Length != arruseID.Length)
                            {

                                string columns = dtData.Columns[UserSeq].ColumnName + "," + dtData.Columns[DivIDSeq].ColumnName;

                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), columns, "Count of Values From " + columns + " should be same" });
                                blValid = false;
                            }

                        }
                    }
                    else
                    {
                        // Both cells must be filled; the issue is filed under the user column.
                        dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), dtData.Columns[UserSeq].ColumnName, " Please select both " + dtData.Columns[UserSeq].ColumnName + " and " + dtData.Columns[DivIDSeq].ColumnName + " Column." });
                        blValid = false;
                    }
                }
                // One pass per template column, in template order. Cells are read by the
                // template's ColumnName, so the file must contain every selected column.
                for (s = 0; s < dsTemplate.Tables[0].Rows.Count; s++)
                {
                    // The cell must hold a string. The cast throws on DBNull or any other type,
                    // which ends validation of the whole file through the catch block.
                    Finalstring = (string)dtData.Rows[i][dsTemplate.Tables[0].Rows[s]["ColumnName"].ToString()];
                    Finalstring = Finalstring.Trim();
                    // Every validation row attached to this template column runs the full set of
                    // checks below. A column with no validation row gets no check and no
                    // conversion at all.
                    DataRow[] dataRows1 = dsValidations.Tables[0].Select("TemplateDetailsId = '" + (int)dsTemplate.Tables[0].Rows[s][0] + "'");
                    for (int icount = 0; icount <= dataRows1.GetUpperBound(0); icount++)
                    {

                        DataTable dt;
                        DataTable dt1;
                        DataSet ds;
                        string RuleAR;
                        string SourceColumnName;
                        string RuleID;
                        string DependentColumnName;
                        string Value;
                        string RuleColumnName;
                        string RuleGroupId;
                        int Sequence;
                        int maxseq = 0;
                        string TargetValue;
                        // Trimmed copies of the template column's name, base table, base column,
                        // reference column, reference table and group. All but the base column are
                        // upper-cased. strCID keeps the value of the last column processed and is
                        // read again after this loop.
                        strValues = dsTemplate.Tables[0].Rows[s]["ColumnName"].ToString().Trim().ToUpper();
                        strCID = dsTemplate.Tables[0].Rows[s]["BaseTable"].ToString().Trim().ToUpper();
                        strField1 = dsTemplate.Tables[0].Rows[s]["BaseTableColumn"].ToString().Trim();
                        strField2 = dsTemplate.Tables[0].Rows[s]["ReferenceColumn"].ToString().Trim().ToUpper();
                        strDListId = dsTemplate.Tables[0].Rows[s]["ReferenceTable"].ToString().Trim().ToUpper();
                        strGroupType = dsTemplate.Tables[0].Rows[s]["GroupId"].ToString().Trim().ToUpper();
                        // A non-empty ninth field of the validation row enables the TemplateRules
                        // check. Both query results are reloaded for every cell that has it. The
                        // first table lists each rule's source column (the text after '.' in
                        // SourceControlID) with its allowed source and target values. The second
                        // lists every template column that carries a rule.
                        if (!string.IsNullOrEmpty(dataRows1[icount][8].ToString()))
                        {
                            blFlag = true;
                            blValid = true;
                            RuleID = "";
                            SourceColumnName = "";
                            TargetValue = "";
                            Sequence = 0;
                            string RuleNameinDataSTP = "";

                            strQuery = "   select RuleiD, Substring( TemplateRules.SourceControlID,CharIndex( '.',TemplateRules.SourceControlID)+1,LEN(TemplateRules.SourceControlID) )" +
                                " as SourceColumnValue ,SourceValue,TargetValue from TemplateRules ; select SelsalixTemplateDetailsValidation.RuleID, SelsalixTemplateDetails.* ";
                            strQuery += "  from SelsalixTemplateDetails,SelsalixTemplateDetailsValidation ";
                            strQuery += "  where SelsalixTemplateDetailsValidation.TemplateDetailsId=SelsalixTemplateDetails.ID  ";
                            strQuery += "  and SelsalixTemplateDetails.TemplateMasterId='" + templateId + "'  and RuleID is not Null order by RuleId";
                            ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "TempRule", strQuery);
                            dt = ds.Tables[0];
                            dt1 = ds.Tables[1];
                            Value = string.Empty;

                            // Rules are checked only when ViewState["IsUpdateModule"] is false.
                            // The entry must exist, because the unboxing cast throws on null.
                            if ((bool)ViewState["IsUpdateModule"] == false)
                            {
                                // Finds the rule rows that belong to the current column by
                                // comparing column names without regard to case.
                                for ( int kk = 0; kk < dt1.Rows.Count; ++kk)
                                {
                                    RuleColumnName = dt1.Rows[kk]["ColumnName"].ToString();
                                    maxseq = (int)dt1.Rows[kk]["Sequence"];
                                    if (strValues.ToUpper() == RuleColumnName.ToUpper())
                                    {
                                        RuleAR = dt1.Rows[kk]["RuleId"].ToString();
                                        RuleGroupId = dt1.Rows[kk]["GroupId"].ToString();
                                        Sequence = (int)dt1.Rows[kk]["Sequence"];
                                        // For each TemplateRules row, the source column is found
                                        // through its GroupId, and that column's value in this
                                        // data row becomes Value. The template must contain a
                                        // column with that GroupId, or drows2[0] throws.
                                        for (int ii = 0; ii < dt.Rows.Count; ii++)
                                        {
                                            
                                            RuleNameinDataSTP = dt.Rows[ii]["SourceColumnValue"].ToString();
                                            strQuery = "select ColumnName from SelsalixTemplateDetails where TemplateMasterId='" + templateId + "' and GroupId='" + RuleNameinDataSTP + "'";
                                            SourceColumnName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                            DataRow[] drows2 = dsTemplate.Tables[0].Select("TemplateMasterId='" + templateId + "' and GroupId='" + RuleNameinDataSTP + "'");
                                            DependentColumnName = drows2[0]["ReferenceColumn"].ToString();
                                            
                                            Value = (string)dtData.Rows[i][SourceColumnName];
                                            if (DependentColumnName.ToUpper() == "NAME" || DependentColumnName.ToUpper() == "ALIAS")
                                            {
                                                if (Sequence > maxseq)
                                                {

                                                    strQuery = " select ID from " + strDListId + " where " + strField2 + "='" + Finalstring.Replace("'", "''") + "'  ";
                                                    if (strField2.ToUpper() == "NAME")
                                                    {
                                                        strQuery = strQuery + " and GroupID='" + RuleGroupId + "' ";
                                                    }
                                                    Value = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                                }
                                            }
                                            // Target side: a name or alias is turned into the
                                            // reference table's ID, and NAME lookups also match
                                            // the rule's GroupID. Any other value is padded to 15
                                            // digits, so "123" becomes "000000000000123".
                                            if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS")
                                            {
                                                strQuery = " select ID from " + strDListId + " where " + strField2 + "='" + Finalstring.Replace("'", "''") + "'  ";
                                                if (strField2.ToUpper() == "NAME")
                                                {
                                                    strQuery = strQuery + " and GroupID='" + RuleGroupId + "' ";
                                                }
                                                TargetValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                                
                                            }
                                            else
                                            {
                                                TargetValue = Finalstring.PadLeft(15, '0');
                                            }
                                            // The filter puts Value and TargetValue in as quoted
                                            // text, so the DataTable expression reads them as
                                            // values, not as column names.
                                            DataRow[] drows1 = dt.Select(" SourceValue='" + (Value ?? string.Empty).Replace("'", "''") + "' and TargetValue='" + (TargetValue ?? string.Empty).Replace("'", "''") + "' and RuleID=" + RuleAR + "");
                                            // The first matching (Value, TargetValue, RuleID) row
                                            // ends the search. The ViewState flag carries the
                                            // outcome to the test after the loop.
                                            if (drows1.Length >= 1)
                                            {
                                                ViewState["isRecordPresentInTemplateRule"] = true;
                                                break;
                                            }
                                            else
                                            {
                                                ViewState["isRecordPresentInTemplateRule"] = false;
                                            }
                                        }
                                        // With no match, the issue lists the allowed targets for
                                        // this source value, joined into one comma string with FOR
                                        // XML PATH. SUBSTRING from position 0 keeps at most 14999
                                        // characters. For name or alias columns the message shows
                                        // the typed text instead of the looked-up id.
                                        if ((bool)ViewState["isRecordPresentInTemplateRule"] == false)
                                        {
                                            if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS")
                                            {
                                                strQuery = "SELECT SUBSTRING( (  select SubgroupMaster.Name+',' from SubgroupMaster,TemplateRules where SubgroupMaster.ID=TemplateRules.TargetValue  and  TemplateRules.RuleId=1 and TemplateRules.SourceValue='" + (Value ?? string.Empty).Replace("'", "''") + "'  FOR XML PATH('')),0,15000)";
                                                TargetValue = Finalstring;
                                            }
                                            else
                                            {
                                                strQuery = "SELECT SUBSTRING( (  select SubgroupMaster.ID+',' from SubgroupMaster,TemplateRules where SubgroupMaster.ID=TemplateRules.TargetValue  and  TemplateRules.RuleId=1 and TemplateRules.SourceValue='" + (Value ?? string.Empty).Replace("'", "''") + "'  FOR XML PATH('')),0,15000)";
                                            }
                                            RuleID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                            dtIssue.Rows.Add(new string[] { "Insert TemplateRules ", j.ToString(), strValues, "[" + TargetValue + "] is  not exists in  TemplateRules Table The values allowed are:'" + RuleID + "' " });
                                            blValid = false;
                                        }
                                    }
                                }
                            }
                        }

                        // PAN check for OUTLETS columns. Empty parts are skipped, and one issue is
                        // added for the cell when any part fails IsValidPanNo.
                        if (strCID == "OUTLETS" && strField1.ToUpper() == "PAN")
                        {
                            blFlag = true;
                            string[] sPant = new string[0];
                            if (Finalstring.Contains(seperator))
                            {
                                sPant = Finalstring.Split(new string[] { seperator }, StringSplitOptions.None);
                            }
                            else
                            {
                                sPant = Finalstring.Split('|');
                            }
                            foreach (string sPantId in sPant)
                            {
                                if (!string.IsNullOrEmpty(sPantId))
                                {
                                    // blFlag is ANDed across parts, so a single bad part is
                                    // enough, and the order of the && keeps IsValidPanNo running
                                    // for every part.
                                    blFlag = IsValidPanNo(sPantId) && blFlag;
                                }
                            }
                            if (!blFlag)
                            {
                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, "Number is not in Valid Format" });
                                blValid = false;
                            }
                        }
                        // Same splitting and AND logic for USERMASTER e-mail addresses, with each
                        // non-empty part going through IsValidEmailId.
                        if (strCID == "USERMASTER" && strField1.ToUpper() == "EMAILID")
                        {
                            blFlag = true;
                            string[] sPant = new string[0];
                            if (Finalstring.Contains(seperator))
                            {
                                sPant = Finalstring.Split(new string[] { seperator }, StringSplitOptions.None);
                            }
                            else
                            {
                                sPant = Finalstring.Split('|');
                            }
                            foreach (string sPantId in sPant)
                            {
                                if (!string.IsNullOrEmpty(sPantId))
                                {
                                    blFlag = IsValidEmailId(sPantId) && blFlag;
                                }
                            }
                            if (!blFlag)
                            {
                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, "EmailId is not in Valid Format" });
                                blValid = false;
                            }
                        }
                        // Second field: compulsory. The flag fields are read as text and parsed
                        // with Convert.ToBoolean, so they must read "True" or "False"; any other
                        // text throws into the catch block. Unlike the PAN and e-mail checks,
                        // empty parts are passed on too, so for "A||B" the middle part also
                        // reaches IsCompulsory.
                        if (!string.IsNullOrEmpty(dataRows1[icount][1].ToString()) && Convert.ToBoolean(dataRows1[icount][1].ToString()))
                        {
                            //check for Compulsory Records
                            blFlag = true;
                            string[] arrValues = new string[0];
                            if (Finalstring.Contains(seperator))
                            {
                                arrValues = Finalstring.Split(new string[] { seperator }, StringSplitOptions.None);
                            }
                            else
                            {
                                arrValues = Finalstring.Split('|');
                            }
                            foreach (string sSid in arrValues)
                            {
                                blFlag = IsCompulsory(sSid) && blFlag;
                            }    
                            if (!blFlag)
                            {
                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, "Blank Value" });
                                blValid = false;
                            }
                        }
                        // Third field: uniqueness. A false result from IsDuplicateInFile or
                        // IsDuplicateInDataBase is reported as a duplicate.
                        if (!string.IsNullOrEmpty(dataRows1[icount][2].ToString()) && Convert.ToBoolean(dataRows1[icount][2].ToString()))
                        {
                            //check for unique records
                            blFlag = true;
                            bool blFlaginDataBase = true;
                            if (dsTemplate.Tables[0].Rows[s]["BaseTable"].ToString().Trim().ToUpper() == "SUBGROUPMASTER")
                            {
                                // For SubGroupMaster columns the file column is taken by position
                                // s, not by name, so here the file's columns must be in template
                                // order.
                                blFlag = IsDuplicateInFile(Finalstring, dtData, dtData.Columns[s].ColumnName, " and "+ strValueofDList + "='" + (string)dtData.Rows[i][strValueofDList] + "'");
                                DataRow[] dr = dsTemplate.Tables[0].Select("ColumnName='" + dtData.Columns[s].ColumnName + "'");
                                blFlaginDataBase = IsDuplicateInDataBase(Finalstring, dr[icount]);
                            }
                            else
                            {
                                string[] arrValues = Finalstring.Split('|');
                                foreach(string sSId in arrValues)
                                blFlag = IsDuplicateInFile(sSId, dtData, dtData.Columns[dsTemplate.Tables[0].Rows[s]["ColumnName"].ToString()].ColumnName,"");
                            }
                            if (!blFlag)
                            {
                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " having value " + Finalstring + " is Duplicate in File" });
                                blValid = false;
                            }
                            // The database check runs unless the SubGroupMaster branch already
                            // found the value in the database. Both the file and the database
                            // message can appear for the same cell.
                            blFlag = true;
                            if (blFlaginDataBase)
                            {
                                blFlaginDataBase = IsDuplicateInDataBase(Finalstring, dsTemplate.Tables[0].Rows[s]);
                            }
                            
                            if (!blFlaginDataBase)
                            {
                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " having value " + Finalstring + " is Already exists in Database" });
                                blValid = false;
                            }
                        }
                        // Fourth field: 0/1 values, with each '|' part going through IsBit.
                        if (!string.IsNullOrEmpty(dataRows1[icount][3].ToString()) && Convert.ToBoolean(dataRows1[icount][3].ToString()))
                        {
                            //check for Bit
                            blFlag = true;
                            string[] arrValues = Finalstring.Split('|');
                            foreach (string sSid in arrValues)
                            {
                                blFlag = IsBit(sSid) && blFlag;
                            }
                            // An AdditionalRebate value of exactly "1" in SCHEMEMASTER sets the
                            // flag that the contribution-item check reads. The base-column name is
                            // compared case-sensitively here, and the flag is set whether or not
                            // the bit check passes.
                            if (strCID == "SCHEMEMASTER" && strField1== "AdditionalRebate" && Finalstring=="1")
                            {
                                ViewState["isAdditionalRebate"] = true;
                            }
                            if (!blFlag)
                            {
                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, "Incorrect Value(value should be 0 or 1)" });
                                blValid = false;
                            }
                        }
                        // Seventh field: numeric. Empty parts pass. Unlike the checks above, each
                        // failing part adds its own issue.
                        if (!string.IsNullOrEmpty(dataRows1[icount][6].ToString()) && Convert.ToBoolean(dataRows1[icount][6].ToString()))
                        {
                            //check for Numeric
                            blFlag = true;
                            string[] arrValues = Finalstring.Split('|');
                            // The part count of the SCHEMESLABS LiftingQuantity column is stored
                            // as an int and becomes the slab count that other slab columns must
                            // match after the column loop. For example, "10|20|30" sets 3.
                            if (strCID == "SCHEMESLABS" && strField1== "LiftingQuantity")
                            {
                                ViewState["SlabCount"] =arrValues.Length;
                            }
                            foreach (string sSid in arrValues)
                            {
                                blFlag = true;
                                if (sSid != "")
                                {
                                    blFlag = IsNumeric(sSid);
                                }
                                if (!blFlag)
                                {
                                    dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, "Incorrect Value,Value must be numeric." });
                                    blValid = false;
                                }
                            }
                            // Generation-rate values are rewritten with commas, so "5|7" becomes
                            // "5,7", because the generation check after the column loop splits
                            // this column on ','.
                            if (strCID == "SCHEMEDETAILS" && strField1 == "ControlValue" && strGroupType == "GENERATIONRATE")
                            {
                                Finalstring = Finalstring.Replace('|', ',');
                                dtData.Rows[i][strValues] = Finalstring;
                            }
                        }
                        // Eighth field: length limits, written as "min,max" or as a bare "max".
                        // Examples: "3,10" reports "in between 3 and 10", "4,4" reports "equal to
                        // 4", and "5," gives an empty max and reports "greater than or equal to
                        // 5".
                        if (!string.IsNullOrEmpty(dataRows1[icount][7].ToString()))
                        {

                            blFlag = true;
                            string[] arrValues = Finalstring.Split('|');
                            if (arrValues.Length > 0)
                            {
                                foreach (string sSid in arrValues)
                                {
                                    if (dataRows1[icount][7].ToString().Contains(','))
                                    {
                                        string[] ArrClmWidthText = dataRows1[icount][7].ToString().Split(',');
                                        minLength = ArrClmWidthText[0];
                                        maxLength = ArrClmWidthText[1];
                                    }
                                    else
                                    {
                                        // A bare max is treated as 0..max and written back to the
                                        // database as "0,max", keyed by the validation row's first
                                        // field, so later runs take the comma branch. The update
                                        // is issued once for every '|' part.
                                        minLength = "0";
                                        maxLength = dataRows1[icount][7].ToString();
                                        strQuery = "Update SelsalixTemplateDetailsValidation set ColumnWidth='0," + maxLength + "'where TemplateDetailsId='" + dataRows1[icount][0].ToString() + "'";
                                        objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    }
                                    blFlag = IsMinMaxWidth(sSid, minLength, maxLength);
                                    if (!blFlag)
                                    {
                                        if (maxLength == "")
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, "Incorrect Value,Length must be greater than or equal to " + minLength + " ." });
                                        }

                                        else if (maxLength == minLength)
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, "Incorrect Value,Length must be equal to " + minLength + " ." });
                                        }
                                        else
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, "Incorrect Value,Length must be in between " + minLength + " and " + maxLength + "." });
                                        }
                                        blValid = false;
                                    }
                                }
                            }
                        }

                        // Fifth field, when present and true, checks that each value exists in its
                        // reference and converts it to the stored id. An empty cell skips all of
                        // this. The branches are tried in order: division or user ids, area-tree
                        // parent, customer area, distributor area, link codes, scheme tables, then
                        // the general case.
                        if (!string.IsNullOrEmpty(dataRows1[icount][4].ToString()))
                        {
                            ViewState["pipeCountforItemID"] = 0;
                            string[] arrValues = new string[50];
                            if (Convert.ToBoolean(dataRows1[icount][4].ToString()))
                            {
                                blFlag = true;
                                if (Finalstring != string.Empty)
                                {

                                    //Validation against the Referenced Table with ID
                                    if (dsTemplate.Tables[0].Rows[s]["BaseTableColumn"].ToString().Trim().ToUpper() == "DIVISIONID" || dsTemplate.Tables[0].Rows[s]["BaseTableColumn"].ToString().Trim().ToUpper() == "USERID")
                                    {
                                        // ALL is kept as typed. Otherwise the cell is rebuilt from
                                        // its '|' parts. NAME, ALIAS or CODE references take the
                                        // id in ViewState["strValueIdToAdd"] as it stands right
                                        // after the existence check. Others are padded, so "12|34"
                                        // becomes "000000000000012|000000000000034".
                                        if (Finalstring.ToUpper() != "ALL")
                                        {
                                            arrValues = Finalstring.Split('|');
                                            if (arrValues.Length > 0)
                                            {
                                                dtData.Rows[i][strValues] = "";
                                                foreach (string sSid in arrValues)
                                                {
                                                    blFlag = IsIDExistsInDataBase(sSid, dsTemplate.Tables[0].Rows[s]);
                                                    if (!blFlag)
                                                    {
                                                        strValueofCID = sSid;
                                                        if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS")
                                                        {
                                                            strValueofCID = sSid;
                                                        }
                                                        else
                                                        {
                                                            strValueofCID = sSid.PadLeft(15, '0');
                                                        }
                                                        if (dsTemplate.Tables[0].Rows[s]["ReferenceTable"].ToString().Trim() != "")
                                                        {
                                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), dtData.Columns[s].ColumnName, dtData.Columns[s].ColumnName + " with Id " + strValueofCID + " is not present in " + dsTemplate.Tables[0].Rows[s]["ReferenceTable"].ToString().Trim() });
                                                        }
                                                        else
                                                        {
                                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " with Id " + strValueofCID + " is not present in " + dsTemplate.Tables[0].Rows[s]["BaseTable"].ToString().Trim() });
                                                        }
                                                        blValid = false;
                                                    }
                                                    else
                                                    {
                                                        // An empty part that passes the existence check adds
                                                        // nothing, so it leaves no empty slot.
                                                        if (sSid != "")
                                                        {
                                                            if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS" || strField2.ToUpper() == "CODE")
                                                            {
                                                                dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + (string)ViewState["strValueIdToAdd"] + "|";
                                                            }
                                                            else
                                                            {
                                                                dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + sSid.PadLeft(15, '0') + "|";
                                                            }
                                                        }
                                                    }
                                                }
                                                // If the row is already invalid, from this column or
                                                // any earlier one, the typed text is restored.
                                                // Otherwise the trailing '|' is dropped.
                                                if (!blValid)
                                                {
                                                    dtData.Rows[i][strValues] = Finalstring;
                                                }
                                                else
                                                {
                                                    if (dtData.Rows[i][strValues].ToString().EndsWith("|"))
                                                    {
                                                        dtData.Rows[i][strValues] = dtData.Rows[i][strValues].ToString().Substring(0, dtData.Rows[i][strValues].ToString().Length - 1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (dsTemplate.Tables[0].Rows[s]["BaseTable"].ToString().Trim().ToUpper() == "AREATREE" && dsTemplate.Tables[0].Rows[s]["BaseTableColumn"].ToString().Trim().ToUpper() == "PARENTID")
                                    {
                                        blFlag = IsIDExistsInDataBase(Finalstring, dsTemplate.Tables[0].Rows[s]);
                                        if (!blFlag)
                                        {
                                            strValueofCID = Finalstring;
                                            if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS")
                                            {
                                                strValueofCID = Finalstring;
                                            }
                                            else
                                            {
                                                strValueofCID = Finalstring.PadLeft(15, '0');
                                            }
                                            if (dsTemplate.Tables[0].Rows[s]["ReferenceTable"].ToString().Trim() != "")
                                            {
                                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), dtData.Columns[strValues].ColumnName, dtData.Columns[strValues].ColumnName + " with Id " + strValueofCID + " is not present in " + dsTemplate.Tables[0].Rows[s]["ReferenceTable"].ToString().Trim() });
                                            }
                                            else
                                            {
                                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " with Id " + strValueofCID + " is not present in " + dsTemplate.Tables[0].Rows[s]["BaseTable"].ToString().Trim() });
                                            }
                                            blValid = false;
                                        }
                                        else
                                        {
                                            if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS")
                                            {
                                                // Names and aliases are matched through
                                                // ArealevelMaster.Area, ids through areatree.areaid
                                                // after padding.
                                                strQuery = "select count(*) from ArealevelMaster,areatree Where ArealevelMaster.AREAID=areatree.AreaId  and areatree.levelid='0000000007'  and Area='" + Finalstring.Replace("'", "''") + "' ";
                                                strValueofCID = Finalstring;
                                            }
                                            else
                                            {
                                                strQuery = "select count(*) from areatree where areaid='" + Finalstring.PadLeft(15, '0').Replace("'", "''") + "' and levelid='0000000007'";
                                                strValueofCID = Finalstring.PadLeft(15, '0');
                                            }
                                            areatree = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                            if (areatree == "0")
                                            {
                                                if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS")
                                                {
                                                    dtData.Rows[i][strValues] = (string)ViewState["strValueIdToAdd"];
                                                }
                                                else
                                                {
                                                    dtData.Rows[i][strValues] = strValueofCID.PadLeft(15, '0');
                                                }

                                            }
                                            else
                                            {
                                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " with value " + strValueofCID + " should not an leaf node." });
                                                blValid = false;
                                            }
                                        }
                                    }
                                    else if (dsTemplate.Tables[0].Rows[s]["ColumnName"].ToString().Trim().ToUpper() == AreaLevel.ToUpper() && blFlag2 != false)
                                    {
                                        strValueofCID = Finalstring.PadLeft(15, '0');
                                        // A name or alias is first turned into its AreaId. An
                                        // unknown name leaves Finalstring empty and is reported
                                        // with the typed text kept in strValueofCID.
                                        if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS")
                                        {
                                            strValueofCID = Finalstring;
                                            strQuery = "select AreaId from arealevelmaster where Area='" + Finalstring.Replace("'", "''") + "'";
                                            Finalstring = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                        }
                                        areatree = string.Empty;
                                        if (Finalstring != "")
                                        {
                                            strQuery = "select count(*) from areatree where areaid='" + Finalstring.PadLeft(15, '0').Replace("'", "''") + "' and levelid='0000000007'";
                                            areatree = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                        }
                                        if ((Finalstring == "" || areatree == "0"))
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), dtData.Columns[strValues].ColumnName, dtData.Columns[strValues].ColumnName + " with value " + strValueofCID + " must be a leaf node." });
                                            blValid = false;
                                        }
                                        else
                                        {
                                            dtData.Rows[i][strValues] = Finalstring.PadLeft(15, '0');
                                        }
                                    }
                                    else if (dsTemplate.Tables[0].Rows[s]["ColumnName"].ToString().Trim().ToUpper() == AreaLevel.ToUpper() && blFlag3 != false)
                                    {
                                        strValueofCID = Finalstring.PadLeft(15, '0');
                                        blFlag = IsIDExistsInDataBase(Finalstring, dsTemplate.Tables[0].Rows[s]);
                                        if (blFlag)
                                        {
                                            strIVigilid1 = string.Empty;
                                            if (Finalstring != "")
                                            {
                                                strQuery = "select count(*) from fnGetTreeAreaChildren('" + Finalstring.PadLeft(15, '0').Replace("'", "''") + "') where convert(int,arealevel) = 7";
                                                strIVigilid1 = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                            }
                                            if ((Finalstring == "" || strIVigilid1 == "0"))
                                            {
                                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), dtData.Columns[strValues].ColumnName, dtData.Columns[strValues].ColumnName + " with value " + strValueofCID + " not having 7th level area." });
                                                blValid = false;
                                            }
                                            else
                                            {
                                                dtData.Rows[i][strValues] = Finalstring.PadLeft(15, '0');
                                            }
                                        }
                                        else
                                        {
                                            strValueofCID = Finalstring;
                                            if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS" || strField2.ToUpper() == "GROUPID")
                                            {
                                                strValueofCID = Finalstring;
                                            }
                                            else
                                            {
                                                strValueofCID = Finalstring.PadLeft(15, '0');
                                            }
                                            if (dsTemplate.Tables[0].Rows[s]["ReferenceTable"].ToString().Trim() != "")
                                            {
                                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " with value " + strValueofCID + " is not present in " + dsTemplate.Tables[0].Rows[s]["ReferenceTable"].ToString().Trim() });
                                            }
                                            else
                                            {
                                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " with Id " + strValueofCID + " is not present in " + dsTemplate.Tables[0].Rows[s]["BaseTable"].ToString().Trim() });
                                            }
                                            blValid = false;
                                        }
                                    }
                                    else
                                    {
                                        // Customer link code and link exception code columns. The
                                        // number of '|' codes must equal the number of values in
                                        // the link distributor column: two distributors with one
                                        // code is reported.
                                        if ((dsTemplate.Tables[0].Rows[s]["ColumnName"].ToString().Trim().ToUpper() == strLinkCodeColumn.ToUpper() || dsTemplate.Tables[0].Rows[s]["ColumnName"].ToString().Trim().ToUpper() == strLinkExceptionCodeColumn.ToUpper()) && blFlag2)
                                        {
                                            strPCUSTOMER = (string)dtData.Rows[i][strLinkDistributorColumn];

                                            string[] arrPCUSTOMER = strPCUSTOMER.Split('|');
                                            string[] arrGIVENCUSTOMERS = Finalstring.Split('|');
                                            if (arrPCUSTOMER.Length != arrGIVENCUSTOMERS.Length)
                                            {
                                                string columns = dtData.Columns[strLinkDistributorColumn].ColumnName + "," + strValues;

                                                dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), columns, "Count of Values From " + columns + " should be same" });
                                                blValid = false;
                                            }

                                            Customerid = string.Empty;

                                            // Each code must already exist in CustomerLink. The
                                            // cell is rebuilt from the codes found, so missing
                                            // codes drop out, and if none is found the typed text
                                            // stays.
                                            foreach (string sCustomerID in arrGIVENCUSTOMERS)
                                            {
                                                strQuery = "select count(Code) from CustomerLink where Code='" + sCustomerID.Replace("'", "''") + "' ";
                                                int CustomerValue = Convert.ToInt32(objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));
                                                if (CustomerValue == 0)
                                                {
                                                    dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " with value " + sCustomerID + "Not present in CustomerLink Table" });
                                                    blValid = false;
                                                }
                                                else
                                                {
                                                    Customerid = Customerid + sCustomerID + '|';
                                                    dtData.Rows[i][strValues] = Customerid;
                                                }
                                            }
                                            if (dtData.Rows[i][strValues].ToString().EndsWith("|"))
                                            {
                                                dtData.Rows[i][strValues] = dtData.Rows[i][strValues].ToString().Substring(0, dtData.Rows[i][strValues].ToString().Length - 1);
                                            }
                                        }
                                        else if (strCID == "SCHEMEDETAILS" || strCID == "SCHEMEMASTER" || strCID == "SCHEMESLABS")
                                        {
                                            string[] Controlids = null;
                                            int strSchemeDetailsCount = 0;
                                            string valueSeperator = "|";
                                            if (strCID != "SCHEMESLABS")
                                            {
                                                valueSeperator = ",";
                                            }
                                            if (Finalstring.Contains(seperator))
                                            {
                                                Controlids = Finalstring.Split(new string[] { seperator }, StringSplitOptions.None);
                                            }
                                            else
                                            {
                                                Controlids = Finalstring.Split('|');
                                            }
                                            if (Controlids.Length > 0)
                                            {
                                                strSchemeDetailsCount = 0;
                                                ViewState["PipeSeparetedId"] = "";
                                                // strSchemeDetailsCount counts parts, not groups. It
                                                // is 0 only before the first part, which is when the
                                                // cell is emptied.
                                                foreach (string sControlValue in Controlids)
                                                {
                                                    if (strSchemeDetailsCount == 0)
                                                    {
                                                        dtData.Rows[i][strValues] = string.Empty;
                                                    }
                                                    else
                                                    {
                                                        //successive insert of pipe(|) when ALL are are pipe(|) separated
                                                        if (Finalstring.Contains(seperator)&& dtData.Rows[i][strValues].ToString().Length > 0)
                                                        {
                                                            dtData.Rows[i][strValues] = dtData.Rows[i][strValues].ToString().Substring(0, dtData.Rows[i][strValues].ToString().Length - 1) + "|";
                                                        }
                                                    }
                                                    arrValues = sControlValue.Split('|');
                                                    foreach (string sSid in arrValues)
                                                    {
                                                        if (!string.IsNullOrEmpty(sSid))
                                                        {
                                                            blFlag = IsIDExistsInDataBase(sSid, dsTemplate.Tables[0].Rows[s]);
                                                            if (!blFlag)
                                                            {
                                                                strValueofCID = sSid;
                                                                if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS")
                                                                {
                                                                    strValueofCID = sSid;
                                                                }
                                                                else
                                                                {
                                                                    strValueofCID = sSid.PadLeft(15, '0');
                                                                }
                                                                if (strDListId != " ")
                                                                {
                                                                    dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " with value " + strValueofCID + " is not present in " + dsTemplate.Tables[0].Rows[s]["ReferenceTable"].ToString().Trim() });
                                                                }
                                                                else
                                                                {
                                                                    dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " with Id " + strValueofCID + " is not present in " + dsTemplate.Tables[0].Rows[s]["BaseTable"].ToString().Trim() });
                                                                }
                                                                blValid = false;
                                                            }                                                           
                                                            else if (strField1.ToUpper() == "CONTROLVALUE")
                                                            {                                                               
                                                                    dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + "''" + sSid.PadLeft(15, '0') + "''"+valueSeperator;
                                                                
                                                            }
                                                            else if (strField1.ToUpper() == "CONTROLID")
                                                            {                                                                
                                                                    dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + sSid + "|";
                                                                
                                                            }
                                                            else if (!string.IsNullOrEmpty(dataRows1[icount][6].ToString()) && Convert.ToBoolean(dataRows1[icount][6].ToString()))
                                                            {
                                                                dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + sSid + valueSeperator;
                                                            }
                                                            else
                                                            {
                                                                dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + sSid.PadLeft(15, '0') + valueSeperator;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // An empty GiftId or FreeItemId slab part still adds
                                                            // a separator. The slot count then stays equal to
                                                            // the slab count and to the quantity column compared
                                                            // after the loop. Other empty parts are dropped.
                                                            if (strCID == "SCHEMESLABS")
                                                            {
                                                                if (strField1.ToUpper() == "GIFTID" || strField1.ToUpper() == "FREEITEMID")
                                                                {
                                                                    dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + sSid + valueSeperator;
                                                                }
                                                            }
                                                        }
                                                        strSchemeDetailsCount++;
                                                    }
                                                }
                                            }
                                            // One trailing separator is removed. "5|" in a gift
                                            // column becomes "000000000000005||" and then
                                            // "000000000000005|", so the empty last slot survives
                                            // as a second part.
                                            string strVakue = dtData.Rows[i][strValues].ToString();
                                            if (strVakue.EndsWith(valueSeperator) || strVakue.EndsWith("|"))
                                            {
                                                strVakue = strVakue.Remove(strVakue.Length - 1);
                                                dtData.Rows[i][strValues] = strVakue;
                                            }

                                        }
                                        else
                                        {

                                            // General case: each '|' part must exist in the
                                            // reference. Valid parts become the id from
                                            // ViewState["strValueIdToAdd"] for NAME, ALIAS,
                                            // GROUPID or CODE references, or are padded to 15
                                            // digits otherwise.
                                            arrValues = Finalstring.Split('|');
                                            if (arrValues.Length > 0)
                                            {
                                                dtData.Rows[i][strValues] = "";
                                                foreach (string sSid in arrValues)
                                                {
                                                    blFlag = IsIDExistsInDataBase(sSid, dsTemplate.Tables[0].Rows[s]);
                                                    // Failed parts are reported by their typed or padded
                                                    // value and left out of the rebuilt cell. The
                                                    // remaining parts are kept, because this branch does
                                                    // not restore the typed text.
                                                    if (!blFlag)
                                                    {
                                                        strValueofCID = sSid;
                                                        if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS" || strField2.ToUpper() == "GROUPID" || strField2.ToUpper() == "CODE")
                                                        {
                                                            strValueofCID = sSid;
                                                        }
                                                        else
                                                        {
                                                            strValueofCID = sSid.PadLeft(15, '0');
                                                        }
                                                        if (dsTemplate.Tables[0].Rows[s]["ReferenceTable"].ToString().Trim() != "")
                                                        {
                                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " with value " + strValueofCID + " is not present in " + dsTemplate.Tables[0].Rows[s]["ReferenceTable"].ToString().Trim() });
                                                        }
                                                        else
                                                        {
                                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strValues + " with Id " + strValueofCID + " is not present in " + dsTemplate.Tables[0].Rows[s]["BaseTable"].ToString().Trim() });
                                                        }
                                                        blValid = false;
                                                    }
                                                    else
                                                    {
                                                        //New row part   
                                                        if (arrValues.Length > 1)
                                                        {
                                                            if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS" || strField2.ToUpper() == "GROUPID" || strField2.ToUpper() == "CODE")
                                                            {
                                                                dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + (string)ViewState["strValueIdToAdd"] + "|";
                                                            }
                                                            else
                                                            {
                                                                dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + sSid.PadLeft(15, '0') + "|";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (strField2.ToUpper() == "NAME" || strField2.ToUpper() == "ALIAS" || strField2.ToUpper() == "GROUPID" || strField2.ToUpper() == "CODE")
                                                            {
                                                                dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + (string)ViewState["strValueIdToAdd"] + "|";
                                                            }
                                                            else
                                                            {
                                                                dtData.Rows[i][strValues] = dtData.Rows[i][strValues] + sSid.PadLeft(15, '0') + "|";
                                                            }
                                                        }
                                                    }
                                                }
                                                // The trailing '|' left by the last appended part is
                                                // dropped.
                                                if (dtData.Rows[i][strValues].ToString().EndsWith("|"))
                                                {
                                                    dtData.Rows[i][strValues] = dtData.Rows[i][strValues].ToString().Substring(0, dtData.Rows[i][strValues].ToString().Length - 1);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        // The file sequence keywords come from the SelsalixInputFiles setting. If
                        // the setting is blank, a fixed default list is used.
                        if (strCID == "DISTRIBUTORFILETYPESETTINGS")
                        {
                            string strFileKeywords = string.Empty;
                            strQuery = "select Name from settings where id ='SelsalixInputFiles'";
                            dataFilePatch = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            if (dataFilePatch.Trim() == "")
                            {
                                dataFilePatch = "PRODUCT,RETAILER,SALE,PURCHASE,ADJUSTMENT";
                            }
                            // DATEFORMAT needs '-' or '/' and the letters d, M and y,
                            // case-sensitive. "dd-MM-yyyy" passes, while "DD/MM/YYYY" fails the
                            // second test, and both failures can be reported for one cell.
                            if (strField1.ToUpper() == "DATEFORMAT")
                            {
                                if (!Finalstring.Contains('-') && !Finalstring.Contains('/'))
                                {
                                    dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, "Invalid date separator,expected separators are - and /." });
                                    blValid = false;
                                }
                                if (!Finalstring.Contains('d') || !Finalstring.Contains('M') || !Finalstring.Contains('y'))
                                {
                                    dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, "Invalid date Format,expected date in dd,Month in MM or MMM and year in yy or yyyy" });
                                    blValid = false;
                                }
                            }
                            // FILESEQUENCE parts must each occur within the keyword list text.
                            // Unknown parts are gathered into a single issue. When all parts are
                            // known, the cell is rewritten comma-joined.
                            if (strField1.ToUpper() == "FILESEQUENCE")
                            {
                                aryTotalWeekDays = Finalstring.Split('|');
                                foreach (string st in aryTotalWeekDays)
                                {
                                    if (!dataFilePatch.Contains(st))
                                    {
                                        strFileKeywords = strFileKeywords + st + ",";
                                    }
                                }
                                if (strFileKeywords.Trim() == "")
                                {
                                    dtData.Rows[i][strValues] = Finalstring.Replace('|', ',');
                                }
                                else
                                {
                                    dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValues, strFileKeywords + " keywords for file are not valid." });
                                    blValid = false;
                                }
                                // The NoOfFiles column must hold the part count, so "PRODUCT|SALE"
                                // needs 2. A blank count is reported, and non-numeric text throws
                                // into the catch block.
                                strQuery = "select columnName from SelsalixTemplateDetails where TemplateMasterId=" + templateId + " and BaseTableColumn='NoOfFiles'";
                                string FileCountCol = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                string FileCount = dtData.Rows[i][FileCountCol].ToString();
                                if (FileCount != "")
                                {
                                    if (Convert.ToInt32(FileCount) != aryTotalWeekDays.Length)
                                    {
                                        dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), FileCountCol, FileCountCol + " does not match " + strValues + " value." });
                                        blValid = false;
                                    }
                                }
                                else
                                {
                                    dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), FileCountCol, FileCountCol + " Column should not blank." });
                                    blValid = false;
                                }

                            }
                        }
                        if (strCID == "DISTRIBUTORDIVISIONVERIFICATION" && strField1.ToUpper() == "VALIDATEDFROMDATE")
                        {
                            // The date is read by name. DataTable lookup ignores case when the
                            // name is unambiguous. The date is parsed with the current culture and
                            // written back as yyyy-MM-dd HH:mm:ss with the time set to 00:00:00.
                            // Text that cannot be parsed throws into the catch block.
                            DateTime validatedFrom = Convert.ToDateTime(dtData.Rows[i]["VALIDATEDFROMDATE"]);
                            string sql_Formatted_validatedFrom = validatedFrom.Date.ToString("yyyy-MM-dd HH:mm:ss");
                            dtData.Rows[i][strValues] = sql_Formatted_validatedFrom;
                        }
                    }
                    
                }
                // Cross-column scheme checks run once per row, after all columns. strCID still
                // holds the base table of the last column that had validation rows, so these
                // checks run only when that column belongs to a scheme table.
                if (strCID == "SCHEMEDETAILS" || strCID == "SCHEMEMASTER" || strCID == "SCHEMESLABS")
                {
                    DataRow[] foundRow1 = dsTemplate.Tables[0].Select("BaseTable = 'SchemeSlabs'");
                    DataRow[] foundRow2 = dsTemplate.Tables[0].Select("BaseTable = 'SchemeDetails'");
                    string strValueSchemeDetails = string.Empty;
                    string strValueSchemeSlabs = string.Empty;
                    string[] strControlIDs = null;
                    DataRow drSchemeSlabs = dtData.Rows[i];
                    string strValueControlID = string.Empty;
                    string strValueBaseTableColumn = string.Empty;
                    int Totalschemeslabscount = 0;
                    int Totalschemedetailscount = 0;

                    if (foundRow1 != null)
                    {
                        // Each SchemeSlabs column other than LiftingQuantity must have as many '|'
                        // parts as LiftingQuantity had. With a slab count of 3, "A|B" is reported.
                        for (int icount = 0; icount <= foundRow1.GetUpperBound(0); icount++)
                        {
                            strValueSchemeDetails = foundRow1[icount]["ColumnName"].ToString();
                            strValueControlID = foundRow1[icount]["ColumnName"].ToString();
                            if (strValueSchemeDetails != "LiftingQuantity")
                            {
                                // ViewState["SlabCount"] holds an int only after the numeric check
                                // has seen the LiftingQuantity column. While it is still the empty
                                // string set at the start, this cast throws.
                                Totalschemeslabscount = (int)(ViewState["SlabCount"]);
                                strValueSchemeSlabs = drSchemeSlabs[strValueControlID].ToString();
                                strControlIDs = strValueSchemeSlabs.Split('|');
                                Totalschemedetailscount = strControlIDs.Length;
                                if (Totalschemedetailscount != Totalschemeslabscount)
                                {
                                    dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueControlID, "Incorrect Number of '|' Separated values (value should be'" + Totalschemeslabscount + "' in count )" });
                                    blValid = false;
                                }
                            }
                        }
                    }

                    // For each gift or free-item pair, the source and dependent columns are split
                    // on '|'. When their counts agree they are compared slot by slot. "5||7"
                    // against "2|3|" reports the empty second gift slot, which has quantity 3, and
                    // the empty third quantity.
                    foreach (DataRow drow in dtValidateItemglift.Rows)
                    {
                        string valueToValid = drow["SourceColumn"].ToString();
                        string valueOfValid = drow["DependentColumn"].ToString();
                        string strValueControlID1 = string.Empty;
                        string strValueControlID2 = string.Empty;
                        string[] strControlID1 = null;
                        string[] strControlID2 = null;
                        DataRow[] dtRow = dsTemplate.Tables[0].Select("BaseTableColumn ='" + valueToValid + "'");
                        if (dtRow != null)
                        {
                            for (int icount = 0; icount <= dtRow.GetUpperBound(0); icount++)
                            {
                                strValueSchemeDetails = foundRow1[icount]["ColumnName"].ToString();
                                strValueControlID1= dtRow[icount]["ColumnName"].ToString();
                                strValueSchemeSlabs = dtData.Rows[i][strValueControlID1].ToString();
                                strControlID1 = strValueSchemeSlabs.Split('|');
                            }
                        }

                        DataRow[] dtRow1 = dsTemplate.Tables[0].Select("BaseTableColumn ='" + valueOfValid + "'");
                        if (dtRow1 != null)
                        {
                            for (int icount = 0; icount <= dtRow.GetUpperBound(0); icount++)
                            {

                                strValueSchemeDetails = foundRow1[icount]["ColumnName"].ToString();
                                strValueControlID2= dtRow1[icount]["ColumnName"].ToString();
                                strValueSchemeSlabs = dtData.Rows[i][strValueControlID2].ToString();
                                strControlID2 = strValueSchemeSlabs.Split('|');
                            }
                        }
                        // Nothing is compared when either column is absent from the template or
                        // the part counts differ.
                        if (strControlID1 != null && strControlID2 != null && strControlID1.Length == strControlID2.Length)
                        {
                            for (int t = 0; t < strControlID1.Length; t++)
                            {
                                for (int m = 0; m < strControlID2.Length; m++)
                                {
                                    if (t == m)
                                    {
                                        if (strControlID1[t].ToString() == "" && strControlID2[m].ToString() != "")
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueControlID1, "  if  ' " + strValueControlID1 + "    Values  are empty  then '" + strValueControlID2 + "' can not be Define " });
                                        }
                                        else if (strControlID2[m].ToString() == "" && strControlID1[t].ToString() != "")
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueControlID2, " '" + strValueControlID2 + "'Values can not be empty "});
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Each listed scheme column's '|' parts must all be among its allowed values.
                    // An empty cell splits into one empty part, which is in no list and is
                    // reported. A column absent from the template is skipped.
                    foreach (DataRow drow in dtValidateDivision.Rows)
                    {
                        string valueToValid = drow["SourceColumn"].ToString();
                        string valueOfValid = drow["DependentColumn"].ToString();
                        string divisionAdditionalscheme = string.Empty;
                        string[] strValidateDivision = null;
                       
                        string[] splitvalueOfValid = valueOfValid.Split(',');
                        DataRow[] dtRow = dsTemplate.Tables[0].Select("BaseTableColumn ='" + valueToValid + "'");
                        if (dtRow != null)
                        {
                            for (int icount = 0; icount <= dtRow.GetUpperBound(0); icount++)
                            {
                                strValueControlID = dtRow[icount]["ColumnName"].ToString();
                                divisionAdditionalscheme = dtRow[icount]["ColumnName"].ToString();
                                strValueSchemeSlabs = dtData.Rows[i][divisionAdditionalscheme].ToString();
                                strValidateDivision = strValueSchemeSlabs.Split('|');
                            }
                        }
                        // Except gives the parts not in the allowed list. One issue per column
                        // shows the whole list, for example "1,2" for SchemeApplicable.
                        string[] result=((strValidateDivision ?? new string[0]).Except(splitvalueOfValid).ToArray());
                        if(result.Length>0)
                        {
                            string array = string.Join(",", splitvalueOfValid);
                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueControlID, " '" + strValueControlID + "'values must be in between '" + array + "' "  });
                            blValid = false;
                        }
                    }

                    // SchemeDetails columns are walked in template order, and several checks read
                    // a value left by a column seen earlier in that walk. ITEM must come before
                    // CONTRIBUTIONITEM and GENERATIONRATE, and CONTROLID before the SubGroupMaster
                    // id column.
                    string strValueBaseTable = string.Empty;
                    if (foundRow2 != null)
                    {
                        string strItemIdValues = string.Empty;
                        string strItemIdColumn = string.Empty;
                        char itemSeperator = '|';
                        string seperatorfor0112 = string.Empty;
                        for (int icount = 0; icount <= foundRow2.GetUpperBound(0); icount++)
                        {
                            strValueBaseTableColumn = foundRow2[icount]["BaseTableColumn"].ToString();
                            strValueBaseTable = foundRow2[icount]["ColumnName"].ToString();
                            strField2 = foundRow2[icount]["ReferenceColumn"].ToString().Trim().ToUpper();
                            strDListId = foundRow2[icount]["ReferenceTable"].ToString().Trim().ToUpper();
                            strGroupType = foundRow2[icount]["GroupId"].ToString().Trim().ToUpper();
                            string[] sectionarray = null;
                            itemSeperator = '|';
                            // ControlValue cells are split on ',' because the scheme rebuild above
                            // joined them that way; generation rates were comma-joined by the
                            // numeric check and go to their own branch.
                            if (strValueBaseTableColumn.ToUpper() == "CONTROLVALUE" && strGroupType != "GENERATIONRATE")
                            {
                                itemSeperator = ',';
                                // The item list is kept in ViewState for the contribution and
                                // generation checks. pipeCountforItemID is one less than its
                                // count, so "A,B,C" stores 2.
                                if (strDListId == "PITEM" && strField2 == "ITEMID" && strGroupType == "ITEM")
                                {
                                    strItemIdValues = dtData.Rows[i][strValueBaseTable].ToString();
                                    strItemIdColumn = strValueBaseTable;
                                    sectionarray = strItemIdValues.Split(itemSeperator);
                                    ViewState["ItemIdToComapare"] = sectionarray;
                                    if (sectionarray.Length > 0)
                                    {
                                        ViewState["pipeCountforItemID"] = sectionarray.Length - 1;
                                    }
                                    else
                                    {
                                        ViewState["pipeCountforItemID"] = 0;
                                    }
                                }
                                else if (strDListId == "PITEM" && strField2 == "ITEMID" && strGroupType == "CONTRIBUTIONITEM")
                                {
                                    string strValueofDList2 = dtData.Rows[i][strValueBaseTable].ToString();
                                    // With additional rebate on, the contribution items must form
                                    // a proper subset of the item list. Items A,B,C allow A,C but
                                    // not A,B,C or A,D. Order and repeats do not matter, because
                                    // both sides become sets. A missing item list makes the
                                    // HashSet constructor throw.
                                    if ((bool)ViewState["isAdditionalRebate"] && !string.IsNullOrEmpty(Finalstring))
                                    {
                                        sectionarray = (string[])ViewState["ItemIdToComapare"];
                                        string strValueofDList3 = dtData.Rows[i][strValueBaseTable].ToString();
                                        string[] sectionarray2 = strValueofDList3.Split(itemSeperator);
                                        HashSet<string> Array1ToString = new HashSet<string>(sectionarray);
                                        HashSet<string> Array2ToString = new HashSet<string>(sectionarray2);
                                        bool result = Array2ToString.IsProperSubsetOf(Array1ToString);
                                        if (!result)
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueBaseTable, "'" + strValueBaseTable + "'   values should be from '" + strItemIdColumn + "' values " });
                                            blValid = false;
                                        }
                                    }
                                }
                                else if (strDListId == "SUBGROUPMASTER" && strField2 == "ID")
                                {
                                    int classificationCount = 0;
                                    if (dtData.Rows[i][strValueBaseTable].ToString().Contains(seperator))
                                    {
                                        string[] strcustomerClassificationId = dtData.Rows[i][strValueBaseTable].ToString().Split(new string[] { seperator }, StringSplitOptions.None);
                                        classificationCount = strcustomerClassificationId.Length;
                                        if (classificationCount != (int)ViewState["CustomerClassificationIDCount"])
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueBaseTable, "Incorrect Number of '|' Separated values " });
                                            blValid = false;
                                        }
                                        // A filled first group marks the row as having a
                                        // classification and adds this column to strMsg. It
                                        // conflicts with a customer value seen earlier in the
                                        // walk.
                                        if (classificationCount > 0 && !string.IsNullOrEmpty(strcustomerClassificationId[0]))
                                        {
                                            strMsg = strMsg + strValueBaseTable + " ";
                                            blFlag1 = true;
                                            if (blFlag1)
                                            {
                                                if (blFlag4)
                                                {
                                                    dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueBaseTable, "Either provide value for  " + strValueBaseTable + " column Or value for " + strMsg + "Column" });
                                                    blValid = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            blFlag1 = false;
                                        }
                                    }
                                }
                                else if (strDListId == "PCUSTOMER" && strField2 == "CUSTOMERID" && strGroupType == "CUSTOMER")
                                {
                                    if (string.IsNullOrEmpty(dtData.Rows[i][strValueBaseTable].ToString()))
                                    {
                                        blFlag4 = false;
                                    }
                                    else
                                    {
                                        blFlag4 = true;
                                    }
                                    if (blFlag4)
                                    {
                                        if (blFlag1)
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueBaseTable, "Either provide value for  " + strValueBaseTable + " column Or value for " + strMsg + "Column" });
                                            blValid = false;
                                        }
                                    }
                                }
                            }
                            else if (strValueBaseTableColumn.ToUpper() == "CONTROLID")
                            {
                                itemSeperator = '|';
                                sectionarray = dtData.Rows[i][strValueBaseTable].ToString().Split(itemSeperator);
                                ViewState["CustomerClassificationIDCount"] = sectionarray.Length;
                                if (sectionarray.Length > 0 && !string.IsNullOrEmpty(sectionarray[0].ToString()))
                                {
                                    strMsg = strMsg + strValueBaseTable + " ";
                                    blFlag1 = true;
                                    if (blFlag1)
                                    {
                                        if (blFlag4)
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueBaseTable, "Either provide value for  " + strValueBaseTable + " column Or value for " + strMsg + "Column" });
                                            blValid = false;

                                        }
                                    }
                                }
                                else
                                {
                                    blFlag1 = false;
                                }
                            }
                            else if (strValueBaseTableColumn.ToUpper() == "CONTROLVALUE" && strGroupType == "GENERATIONRATE")
                            {
                                seperatorfor0112 = (string)ViewState["IsGenerationOn"];
                                string[] arraygeneration = new string[0];
                                int genLenggth = 0;
                                if (seperatorfor0112 == "1")
                                {
                                    if (string.IsNullOrEmpty(dtData.Rows[i][strValueBaseTable].ToString()))
                                    {
                                        dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueBaseTable, " " + strValueBaseTable + " should be  define  if  isgeneration Id from Settings are ON " });
                                        blValid = false;
                                    }
                                    else
                                    {
                                        string strGetIsGeneration = dtData.Rows[i][strValueBaseTable].ToString();
                                        arraygeneration = strGetIsGeneration.Split(',');
                                        arrclassificationid = (string[])ViewState["ItemIdToComapare"];
                                        int strCustomerClassificationIDCount1 = arrclassificationid.Length;
                                        genLenggth = arraygeneration.Length;
                                        if (strCustomerClassificationIDCount1 != genLenggth)
                                        {
                                            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueBaseTable, "Incorrect Number of '|' Separated values" });
                                            blValid = false;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(dtData.Rows[i][strValueBaseTable].ToString()))
                                    {
                                        string strGetIsGeneration = dtData.Rows[i][strValueBaseTable].ToString();
                                        arraygeneration = strGetIsGeneration.Split(new string[] { "|" }, StringSplitOptions.None);
                                        genLenggth = arraygeneration.Length;
                                    }
                                    else
                                    {
                                        genLenggth = 0;
                                    }
                                    if (genLenggth > 0)
                                    {
                                        dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), strValueBaseTable, " " + strGroupType + " can not be define  if  isgeneration Id from Settings are OFF " });
                                        blValid = false;
                                    }
                                }
                            }

                        }
                       
                    }
                }
                // Rows go to the valid or invalid table with their cells as rewritten above, so
                // valid rows carry resolved or padded ids rather than the typed text.
                if (blValid)
                {
                    dataTable.ImportRow(dtData.Rows[i]);
                }
                else
                {
                    dataTable1.ImportRow(dtData.Rows[i]);
                }
            }

            // Any issue, from the header or any row, fails the file. The issues are bound to the
            // grid and passed to WriteToLog, and a file with no issues still logs one info row.
            if (dtIssue.Rows.Count > 0)
            {
                blValid = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
            else
            {
                dtIssue.Rows.Add(new string[] { "Insert", "", "", "Application Info : Valid File" });
                WriteToLog(dtIssue);
            }

            // The same two table instances stored at the start are stored again, now holding the
            // imported rows.
            ViewState["dtValidRecords"] = dataTable;
            ViewState["dtInvalidRecords"] = dataTable1;
        }
        catch (Exception ex)
        {
            // The message goes to the page's exception log and to dtIssue with the row number held
            // in j. Rows after the failing one are never checked, and the ViewState tables hold
            // only the rows imported before it.
            exp.WriteToLog("SelsalixMasterTemplateImporting page, ValidateFile", ex.Message);
            errInsertLbl.Text = "Error while Validating file";
            lblInsertMessage.Text = "";
            dtIssue.Rows.Add(new string[] { "Insert", j.ToString(), "", "Application Error : " + ex.Message });
            if (dtIssue.Rows.Count > 0)
            {
                blValid = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
        }
        return blValid;
    }

    /// <summary>
    /// True for a string of digits only, or, with allowSeparator, digits, commas and spaces such as
    /// "12, 15,". Null is rejected. A string with no characters passes, because All is true for an
    /// empty sequence.
    /// </summary>
    private static bool IsIdList(string value, bool allowSeparator)
    {
        return value != null && value.All(c => (c >= '0' && c <= '9') || (allowSeparator && (c == ',' || c == ' ')));
    }
}
