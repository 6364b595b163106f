/*
 * Loads report criteria from an Excel workbook into the WOD analysis page and then runs or exports
 * the report. btnUploadCriteria_Click takes either the uploaded workbook or a copy of the
 * favourite's template. ReadExcelToTable first re-saves that file through Excel automation in
 * SaveAsExcel, then reads every sheet into a DataSet over OLE DB. The handler then applies the
 * "Controls" sheet to the page's inputs and to its row, column, order-by and subtotal lists, using
 * the page's own click handlers. It checks each "Criteria" row against REPORTCONTROLMASTER and
 * FindNameById, and it triggers generation or export only when nothing failed.
 * RemoveUnwantedCharacter turns the raw column names of a result table into display names, and it
 * shares the con connection and the query field with the other methods here.
 */
using System;
using System.Data;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;

using System.Data.Odbc;
using System.Data.OleDb;
using System.Configuration;
using System.Collections.Generic;

namespace seldaVel
{
    public partial class WODAnalysis : System.Web.UI.Page
    {
         /// <summary>
         /// Renames every column of the first table to a display name in two steps. It first looks
         /// the raw name up as a controlid in Reportcontrolmaster and uses the controlname if a row
         /// is found. It then strips markup from the raw name: a leading {...} block is dropped,
         /// ":{...}" blocks become "-" and leftover colons are removed, or plain colons become "-".
         /// Those later steps start from the raw name, not from the looked-up control name, so when
         /// they apply they replace it.
         /// </summary>
         private void RemoveUnwantedCharacter(DataSet ds)
         {           
            // Any exception is logged and swallowed, so the caller carries on with the columns
            // renamed up to the one that failed.
            try
            {
                // Colno and rowNo are fields, not locals, so these counts stay set on the page
                // after the call.
                Colno = ds.Tables[0].Columns.Count;
                rowNo = ds.Tables[0].Rows.Count;
                // rowNo is only written to the log. The loop below works on columns alone.
                exp.WriteToLog("rowNo", Convert.ToString(rowNo));
                string chgString = "";

                for (int i = 0; i < Colno; i++)
                {
                    // The connection is opened inside the loop if it is closed, and the finally
                    // block closes it. So con is closed on return whatever its state was at the
                    // call.
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    // chgString keeps the raw column name for every check below, even after the
                    // column has been renamed to ControlName.
                    chgString = ds.Tables[0].Columns[i].ColumnName.ToString();

                    int no = 0;
                    int start = 0;              

                    //Check with Control table
                    query = "select controlname from Reportcontrolmaster where controlid= ?";
                    OdbcCommand OdbcCmd = new OdbcCommand(query, con);
                    // The raw column name goes in as a parameter value, so names holding quotes or
                    // braces need no escaping here.
                    OdbcCmd.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = chgString;                    
                    string ControlName = (string)OdbcCmd.ExecuteScalar();

                    // When no row matches, ExecuteScalar gives null and the column keeps its name
                    // unless a rule below renames it.
                    if (ControlName != null)
                    {
                        ds.Tables[0].Columns[i].ColumnName = ControlName;
                    }

                    // Example: "{12}Sales" gives a closing brace at 3 and a start of 0, so tt is
                    // Substring(0, 4) = "{12}" and the column becomes "Sales". Replace removes
                    // every copy of that block, not only the leading one.
                    if (chgString.StartsWith("{"))
                    {
                        string tt = "";
                        no = chgString.IndexOf("}");
                        start = chgString.IndexOf("{");
                        tt = chgString.Substring(start, no + 1 - start);
                        chgString = chgString.Replace(tt, "");                        
                        ds.Tables[0].Columns[i].ColumnName = chgString;
                    }

                    if (chgString.IndexOf(":{") > 0 && chgString.LastIndexOf(":") == 0)
                    {
                        int pos = chgString.IndexOf(":");
                        string first_part = chgString.Substring(pos + 1);
                        chgString = first_part;
                        first_part = chgString.Replace(chgString.Substring(chgString.IndexOf(":{")+1,4), "");
                        ds.Tables[0].Columns[i].ColumnName = first_part;
                    }
                    else if (chgString.IndexOf(":{") >= 0)
                    {
                        string Mystring = "";
                        // Each pass cuts the text from the first ":{" up to the first "}" and puts
                        // "-" in its place. Example: "Sales:{1}Qty:{2}" gives "Sales-Qty:{2}"
                        // after one pass and "Sales-Qty-" after the second.
                        while (chgString.IndexOf(":{") >= 0)
                        {
                            no = chgString.IndexOf("}");
                            start = chgString.IndexOf(":{");
                            Mystring = chgString.Substring(start, no + 1 - start);
                            // Replace swaps every copy of the cut block, so repeated identical
                            // blocks all go in the same pass.
                            chgString = chgString.Replace(Mystring, "-");

                            // A block at the very start leaves a leading "-", which is dropped.
                            // Example: ":{1}Sales" becomes "-Sales" and then "Sales".
                            if (chgString.IndexOf("-") == 0)
                            {
                                no = chgString.IndexOf("-");
                                Mystring = chgString.Substring(no + 1);
                                chgString = Mystring;
                            }
                        }
                        while (chgString.IndexOf(":") >= 0)
                        {
                            // Substring(IndexOf(":"), 1) is always ":", so the Replace removes
                            // every colon at once and this loop ends after one pass.
                            Mystring = chgString.Substring(chgString.IndexOf(":"), 1);
                            Mystring = chgString.Replace(Mystring, "");
                            chgString = Mystring;
                        }
                        ds.Tables[0].Columns[i].ColumnName = chgString;
                    }
                    else if (chgString.IndexOf(":") >= 0)
                    {
                        // In this branch the name has colons but no ":{". Example: "Region:Zone"
                        // becomes "Region-Zone", and ":Total" becomes "-Total" and then "Total".
                        string Mystring = "";
                        while (chgString.IndexOf(":") >= 0)
                        {
                            // As above, the Replace changes every colon in one call, so the loop
                            // runs only once.
                            Mystring = chgString.Substring(chgString.IndexOf(":"), 1);
                            Mystring = chgString.Replace(Mystring, "-");
                            chgString = Mystring;
                        }
                        if (chgString.IndexOf("-") == 0)
                        {
                            no = chgString.IndexOf("-");
                            // Mystring already holds the replaced text after the loop, so the
                            // rename below uses it whether or not a leading dash was cut here.
                            Mystring = chgString.Substring(no + 1);
                        }
                        ds.Tables[0].Columns[i].ColumnName = Mystring;
                    }                   
                }

                // Records how far the method got, under the same session key that the other
                // handlers set before risky steps.
                Session["ErrorPosition"]="Before AcceptChanges()";
                // The column renames take effect as soon as they are assigned. AcceptChanges only
                // commits pending row states of the first table.
                ds.Tables[0].AcceptChanges();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("WODAnalysis.aspx.cs :RemoveUnwantedCharacter ", ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }

         #region FavouriteExportImport
         /// <summary>
         /// Imports a saved criteria workbook and rebuilds the page from it. It gets the file,
         /// reads the "Controls" and "Criteria" sheets, and sets the filters, dates, options and
         /// lists. It then validates every criteria row and, if all checks pass, calls the generate
         /// or export handler. Failed checks are gathered into one message, and any exception shows
         /// a generic error.
         /// </summary>
         protected void btnUploadCriteria_Click(object sender, EventArgs e)
         {
             // When isAccessDenied is set, the handler returns before it touches any control or
             // file.
             if (isAccessDenied)
             {
                 return;
             }
             bool validFile = true;
             // With isOutputExcel true and isOutputExcelshow false by default, a Controls sheet
             // with no "Output As" row leads to btnGenrate_Click when the file is valid.
             bool isOutputExcel = true;
             bool isOutputExcelshow = false;
             string CriteriaName = string.Empty;
             string CriteriaValue = string.Empty;
             string SqlResult = string.Empty;
             string SqlResultId = string.Empty;

             StringBuilder errorMessage = new StringBuilder();

             int i = 0;
             string strfilepath = string.Empty;
             string strfilepathtocopy = string.Empty;
             lblDateMessage.Text = string.Empty;
           
             DataSet ds;
             // Each dictionary is keyed by the sequence number from the sheet, so iteration
             // follows ascending order. A repeated number makes Add throw ArgumentException, which
             // ends in the catch at the bottom.
             SortedDictionary<int, string> rows = new SortedDictionary<int, string>();
             SortedDictionary<int, string> cols = new SortedDictionary<int, string>();
             SortedDictionary<int, string> orderBy = new SortedDictionary<int, string>();
             SortedDictionary<int, string> subOrder = new SortedDictionary<int, string>();

             try {
                 // A null PostedFile means no file input was posted, and the favourite's template
                 // is used instead. A posted input with an empty name or another extension leaves
                 // strfilepathtocopy empty, which leads to "Please select criteria file."
                 if (fuBrowseExcel.PostedFile != null)
                 {
                     if (fuBrowseExcel.PostedFile.FileName != "")
                     {
                         //Checking file is available in savingpath
                         strfilepath = Path.GetFileName(fuBrowseExcel.PostedFile.FileName);
                         // The extension is lower-cased first, so ".XLSX" is accepted too.
                         string uploadExt = Path.GetExtension(strfilepath).ToLowerInvariant();
                         if (uploadExt == ".xlsx" || uploadExt == ".xls")
                         {
                             // Path.GetFileName removes any client-side folder from the name. The
                             // GUID prefix keeps two uploads with the same file name from
                             // overwriting each other in ManualExcelSheet.
                             strfilepathtocopy = Server.MapPath("ManualExcelSheet") + "\\" + Guid.NewGuid().ToString("N") + "_" + strfilepath;
                             fuBrowseExcel.PostedFile.SaveAs(strfilepathtocopy);
                         }
                     }
                 }
                 else
                 {
                     // The template name is built from strFavId. Copying with overwrite set
                     // replaces an earlier copy of the same name, and a missing source file throws
                     // into the catch.
                     strfilepath = strFavId + "_WODAnalysisReport_ExcelTemplate.xlsx";
                     strfilepathtocopy = Server.MapPath("ManualExcelSheet") + "\\" + strfilepath;
                     var sourcePath = Server.MapPath("FavoriteExcelSheet") + "\\" + strfilepath;

                     File.Copy(sourcePath, strfilepathtocopy, true);
                 }

                 if (strfilepathtocopy != "")
                 {
                     // The code below needs sheets named "Controls" and "Criteria". If one is
                     // missing, ds.Tables returns null and the first use throws into the catch.
                     ds = ReadExcelToTable(strfilepathtocopy);
                     if (ds.Tables.Count > 0)
                     {
                         btnReset_Click(null, null); //Reset page before set the criteria.

                         //Set page output show excel
                         cmbOption.SelectedValue = "8";
                         lblFromDt.Enabled = true;
                         lblToDt.Enabled = true;

                         // The prefix is added once, and each failure message is appended after it
                         // with no separator. The text is shown only when validFile ends up false.
                         errorMessage = errorMessage.Append("Incorrect Input File : ");
                         //check data format
                         #region Validation
                         DataTable dt1 = ds.Tables["Controls"].DefaultView.ToTable(true, new string[] { "F9" });

                         // ToTable(true, column) returns the distinct values of one column over
                         // all rows, the two rows the loop skips included, with blanks counted as
                         // one value. ACE names the columns F1, F2 and so on because of HDR=NO.
                         // Each of F9 through F13 must hold at most one distinct value, or the
                         // file fails.
                         DataTable dt2 = ds.Tables["Controls"].DefaultView.ToTable(true, new string[] { "F10" });

                         DataTable dt3 = ds.Tables["Controls"].DefaultView.ToTable(true, new string[] { "F11" });

                         DataTable dt4 = ds.Tables["Controls"].DefaultView.ToTable(true, new string[] { "F12" });

                         DataTable dt5 = ds.Tables["Controls"].DefaultView.ToTable(true, new string[] { "F13" });

                         if (dt1.Rows.Count > 1 || dt2.Rows.Count > 1 || dt3.Rows.Count > 1 || dt4.Rows.Count > 1 || dt5.Rows.Count > 1)
                         {
                             validFile = false;
                             errorMessage = errorMessage.Append("Row or Column Control Validation Fails.");
                         }

                         DataTable dt6 = ds.Tables["Controls"].DefaultView.ToTable(true, new string[] { "F3" });
                         // Exactly two distinct values in F3 over the whole sheet is taken to mean
                         // that no row control was chosen.
                         if (dt6.Rows.Count == 2)
                         {
                             errorMessage = errorMessage.Append("Select atleast one Row control.");
                             validFile = false;
                         }

                         DataTable dt7 = ds.Tables["Controls"].DefaultView.ToTable(true, new string[] { "F8" });
                         // The same rule for F8 decides that no column control was chosen.
                         if (dt7.Rows.Count == 2)
                         {
                             errorMessage = errorMessage.Append("Select atleast one Column control.");
                             validFile = false;
                         }

                         //Controls
                         i = 2;
                         // Rows 0 and 1 are skipped. Column index n is sheet column F(n+1): index
                         // 17 (F18) holds the value pushed into the lists, and index 16 (F17)
                         // holds the setting values read below.
                         for (; i < ds.Tables["Controls"].Rows.Count; i++)
                         {
                             // A blank or zero in F3 skips the row, and a non-numeric value throws
                             // FormatException into the catch. Example: F3 "2" with F18 "BRAND"
                             // stores rows[2] = "BRAND". Index 3 (F4) feeds orderBy, index 4 (F5)
                             // feeds subOrder and index 7 (F8) feeds cols in the same way.
                             if (ds.Tables["Controls"].Rows[i][2].ToString().Trim() != string.Empty && Convert.ToInt32(ds.Tables["Controls"].Rows[i][2].ToString()) > 0)  //F3 Index 2
                             {
                                 rows.Add(Convert.ToInt32(ds.Tables["Controls"].Rows[i][2].ToString().Trim()), ds.Tables["Controls"].Rows[i][17].ToString().Trim()); //F3 Index 2
                             }

                             if (ds.Tables["Controls"].Rows[i][3].ToString().Trim() != string.Empty && Convert.ToInt32(ds.Tables["Controls"].Rows[i][3].ToString()) > 0)  //F4 Index 3
                             {
                                 orderBy.Add(Convert.ToInt32(ds.Tables["Controls"].Rows[i][3].ToString().Trim()), ds.Tables["Controls"].Rows[i][17].ToString().Trim());
                             }

                             if (ds.Tables["Controls"].Rows[i][4].ToString().Trim() != string.Empty && Convert.ToInt32(ds.Tables["Controls"].Rows[i][4].ToString()) > 0)  //F5 Index 4
                             {
                                 subOrder.Add(Convert.ToInt32(ds.Tables["Controls"].Rows[i][4].ToString().Trim()), ds.Tables["Controls"].Rows[i][17].ToString().Trim());
                             }

                             if (ds.Tables["Controls"].Rows[i][7].ToString().Trim() != string.Empty && Convert.ToInt32(ds.Tables["Controls"].Rows[i][7].ToString()) > 0)  //F8 Index 7
                             {
                                 cols.Add(Convert.ToInt32(ds.Tables["Controls"].Rows[i][7].ToString().Trim()), ds.Tables["Controls"].Rows[i][17].ToString().Trim());
                             }

                             // The label in the first column picks the setting, and the dates come
                             // from the second column.
                             if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "From Date")
                             {
                                 lblFromDt.Text = ds.Tables["Controls"].Rows[i][1].ToString().Trim();
                             }
                             if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "To Date")
                             {
                                 lblToDt.Text = ds.Tables["Controls"].Rows[i][1].ToString().Trim();
                             }
                             if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Consider")
                             {
                                 // The stored value is one higher than the list value. Example:
                                 // F17 "2" selects "1" in ddlInvTP. The next row's F17 must be
                                 // "true" or "false" in any case, because Convert.ToBoolean throws
                                 // on other text.
                                 int invoicevyes = Convert.ToInt32(ds.Tables["Controls"].Rows[i][16].ToString().Trim());                                
                                 
                                 ddlInvTP.SelectedValue=Convert.ToString((invoicevyes-1));
                                 chkOrderBy.Checked = Convert.ToBoolean(ds.Tables["Controls"].Rows[i + 1][16].ToString().Trim().ToLower());
                                 // The checks below in this same pass then read the advanced row,
                                 // and the loop's own increment moves past it.
                                 i = i + 1;
                             }
                             if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Output In")
                             {
                                 ddlValueQty.SelectedValue = ds.Tables["Controls"].Rows[i][17].ToString().Trim();
                             }
                             if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Data Clause")
                             {
                                 int dataClauseEither = Convert.ToInt32(ds.Tables["Controls"].Rows[i][16].ToString().Trim());                                
                                 // The sheet value is 1-based, so 1 selects index 0.
                                 ddlDataClause.SelectedIndex =dataClauseEither-1;
                             }
                             if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Having Clause" && ds.Tables["Controls"].Rows[i][16].ToString().Trim() != "")
                             {
                                 txtHaving.Text = ds.Tables["Controls"].Rows[i][16].ToString().Trim();
                             }
                             // A Top Clause is copied only when it is a positive number, and blank
                             // or zero leaves TextBox7 unchanged.
                             if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Top Clause" && ds.Tables["Controls"].Rows[i][16].ToString().Trim() != "" && Convert.ToInt32(ds.Tables["Controls"].Rows[i][16].ToString().Trim()) > 0)
                             {
                                 TextBox7.Text = ds.Tables["Controls"].Rows[i][16].ToString().Trim();                                
                             }
                             if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Transfer")
                             {
                                 ddlTransfer.SelectedValue = ds.Tables["Controls"].Rows[i][16].ToString().Trim();
                             }
                             if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Active")
                             {
                                 ddlActive.SelectedValue = ds.Tables["Controls"].Rows[i][16].ToString().Trim();

                                 // The three rows after "Active" hold the flags for additional
                                 // details, date validation and promotion, in that order.
                                 chkAdditionalDetails.Checked = Convert.ToBoolean(ds.Tables["Controls"].Rows[i + 1][16].ToString().Trim().ToLower());
                                 chkIncludeDateValidation.Checked = Convert.ToBoolean(ds.Tables["Controls"].Rows[i + 2][16].ToString().Trim().ToLower());
                                 chkIncludePromotion.Checked = Convert.ToBoolean(ds.Tables["Controls"].Rows[i + 3][16].ToString().Trim().ToLower());

                                 // i moves by two although three rows were read. The "Output As"
                                 // check below in this pass reads row i+2, and the loop's
                                 // increment then lands on the row that held the promotion flag.
                                 i = i + 2;
                             }

                             if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Output As")
                             {
                                 // Only the exact text FALSE, in any case, clears a flag. Any
                                 // other text, blank included, sets it, and these two values are
                                 // not parsed as booleans.
                                 if (ds.Tables["Controls"].Rows[i + 1][16].ToString().ToUpper() == "FALSE")
                                 {
                                     isOutputExcel = false;
                                 }
                                 else
                                 { isOutputExcel = true; }

                                 if (ds.Tables["Controls"].Rows[i + 2][16].ToString().ToUpper() == "FALSE")
                                 {
                                     isOutputExcelshow = false;
                                 }
                                 else
                                 { isOutputExcelshow = true; }
                             }
                         }

                         //add row,col,orderby,subtotal
                         foreach (KeyValuePair<int, string> item in rows)
                         {
                             // Rows are added before columns, each in ascending sequence order, by
                             // selecting the value in lstGroup and calling the add handler.
                             // Setting SelectedValue to a value not in the list throws, which ends
                             // in the catch.
                             lstGroup.SelectedValue = item.Value;
                             btnAddRows_Click(null, null);
                         }

                         foreach (KeyValuePair<int, string> item in cols)
                         {
                             lstGroup.SelectedValue = item.Value;
                             btnAddCol_Click(null, null);
                         }

                         // The order-by and subtotal loops select from lstRows, not lstGroup, and
                         // they run only after the row and column loops.
                         foreach (KeyValuePair<int, string> item in orderBy)
                         {
                             lstRows.SelectedValue = item.Value;
                             btnOrderBy_Click(null, null);
                         }

                         foreach (KeyValuePair<int, string> item in subOrder)
                         {
                             lstRows.SelectedValue = item.Value;
                             btnSubTotalBy_Click(null, null);
                         }

                         //Criteria
                         {
                             bool dtValid = true;
                             bool dtValid2 = true;

                             // A two-digit day, a three-letter month and a four-digit year with
                             // two dashes make 2+1+3+1+4 = 11 characters. Any other length is
                             // checked against the single-digit day format.
                             if (lblFromDt.Text.Length == 11)
                             {
                                 dtValid = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                             }
                             else
                             {
                                 dtValid = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                             }

                             if (lblToDt.Text.Length == 11)
                             {
                                 dtValid2 = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                             }
                             else
                             {
                                 dtValid2 = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                             }

                             // A bad date marks the file invalid, but the criteria rows are still
                             // checked so that all errors are reported together.
                             if (!dtValid || !dtValid2)
                             {
                                 errorMessage = errorMessage.Append("Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                                 validFile = false;
                             }


                             // These columns record the outcome of each row: Valid is "TRUE" or
                             // "FALSE", ControlId and Name are set only on success, and
                             // RejectReason only on failure.
                             ds.Tables["Criteria"].Columns.Add("Valid", typeof(string));
                             ds.Tables["Criteria"].Columns.Add("ControlId", typeof(string));
                             ds.Tables["Criteria"].Columns.Add("Name", typeof(string));
                             ds.Tables["Criteria"].Columns.Add("RejectReason", typeof(string));

                             // Row 0 is skipped. The control name from the first column is
                             // upper-cased before the lookup, and the value comes from the second
                             // column.
                             i = 1;
                             for (; i < ds.Tables["Criteria"].Rows.Count; i++)
                             {
                                 CriteriaName = ds.Tables["Criteria"].Rows[i][0].ToString().Trim().ToUpper();
                                 CriteriaValue = ds.Tables["Criteria"].Rows[i][1].ToString().Trim();
                                 SqlResultId = string.Empty;

                                 query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME= ?";
                                 cmd1 = new OdbcCommand(query, con);
                                 cmd1.Parameters.Add(new OdbcParameter("CONTROLNAME", OdbcType.VarChar)).Value = CriteriaName;
                                 cmd1.CommandTimeout = 0;
                                 // A timeout of zero removes the time limit. No row gives null and
                                 // a NULL column gives DBNull, and both leave SqlResultId empty.
                                 object obj = cmd1.ExecuteScalar();

                                 if (obj != null && obj != System.DBNull.Value)
                                 {
                                     SqlResultId = obj.ToString();
                                 }

                                 if (SqlResultId == "")
                                 {
                                     ds.Tables["Criteria"].Rows[i]["Valid"] = "FALSE";
                                     ds.Tables["Criteria"].Rows[i]["RejectReason"] = "Invalid Control Name";

                                     errorMessage = errorMessage.Append("Invalid Control Name " + CriteriaName + " in Criteria Sheet.");
                                     validFile = false;
                                 }
                                 else if (ddlCriteria.Items.FindByValue(SqlResultId) != null)
                                 {
                                     // The control id must also be an item value in ddlCriteria.
                                     // FindNameById receives the id and the raw value, and it
                                     // returns "value:name" or an empty string.
                                     SqlResult = FindNameById(SqlResultId, CriteriaValue);

                                     if (SqlResult != "")
                                     {
                                         // The first part is the padded value and the second is
                                         // the name. A name that itself contains ':' keeps only
                                         // the text before its first colon.
                                         string[] strFindValue = SqlResult.Split(':');
                                         CriteriaValue = strFindValue[0].ToString();
                                         SqlResult = strFindValue[1].ToString();

                                         ds.Tables["Criteria"].Rows[i]["Valid"] = "TRUE";
                                         ds.Tables["Criteria"].Rows[i]["ControlId"] = SqlResultId;
                                         ds.Tables["Criteria"].Rows[i]["Name"] = SqlResult;

                                         lstCriteria.Items.Add(CriteriaName + ":  " + SqlResult);

                                         // Session["grpList"] must already hold a DataTable with
                                         // GroupID, Name and id columns, or this throws into the
                                         // catch. The row is appended and the table stored back,
                                         // with single quotes removed from the id.
                                         dataTable = (DataTable)Session["grpList"];
                                         DataRow drr = dataTable.NewRow();
                                         drr["GroupID"] = SqlResultId;
                                         drr["Name"] = CriteriaName + ":  " + SqlResult;
                                         drr["id"] = CriteriaValue.Replace("'", "");
                                         dataTable.Rows.Add(drr);
                                         Session["grpList"] = dataTable;
                                     }
                                     else
                                     {
                                         ds.Tables["Criteria"].Rows[i]["Valid"] = "FALSE";
                                         ds.Tables["Criteria"].Rows[i]["RejectReason"] = "Invalid Control Value " + CriteriaName;

                                         errorMessage = errorMessage.Append("Invalid " + CriteriaName + ":" + CriteriaValue + " in Criteria Sheet.");
                                         // A failure does not stop the loop, so the message names
                                         // every bad criteria row.
                                         validFile = false;
                                     }
                                 }
                                 else
                                 {
                                     ds.Tables["Criteria"].Rows[i]["Valid"] = "FALSE";
                                     ds.Tables["Criteria"].Rows[i]["RejectReason"] = "Invalid Criteria Control";

                                     errorMessage = errorMessage.Append(CriteriaName + " control invalid in criteria");
                                     validFile = false;
                                 }
                             }

                             // Outcomes: isOutputExcel set with isOutputExcelshow clear runs
                             // btnGenrate_Click, and both set runs btnExportExcel_Click. With
                             // isOutputExcel clear, neither runs and the page is left filled with
                             // the imported criteria.
                             if (validFile)
                             {
                                 if (isOutputExcel && !isOutputExcelshow)  //Output CSV
                                 {
                                     btnGenrate_Click(null, null);
                                 }
                                 else if (isOutputExcel) // Output XLSX
                                 {
                                     if (isOutputExcelshow)
                                     {
                                         btnExportExcel_Click(null, null);
                                     }
                                 }
                             }

                             //To Show Error Message
                             if (!validFile)
                             {
                                 // The gathered errors are shown and the page is reset, so partly
                                 // applied criteria do not stay selected.
                                 lblDateMessage.Text = errorMessage.ToString();
                                 btnReset_Click(null, null);
                             }

                         }
                         #endregion
                     }
                 }
                 else
                 {
                     // Reached when no file was saved: an upload with an empty name or with an
                     // extension other than .xls or .xlsx.
                     lblDateMessage.Text = "Please select criteria file.";
                 }
             }
             catch (Exception ex)
             {
                 // Only ex.Message is logged. Any failure above ends here, such as a missing
                 // sheet, a bad number, a duplicate sequence or a list value that is not present.
                 // Controls already set before the failure keep their values.
                 exp.WriteToLog("WOD Analysis page, btnUploadCriteria_Click ", ex.Message);
                 lblDateMessage.Text = "Error While importing Criteria file";
             }
         }

         /// <summary>
         /// Returns one DataTable per sheet of the workbook, each named after its sheet without
         /// "$". Errors are logged and rethrown to the caller.
         /// </summary>
         private DataSet ReadExcelToTable(string path)
         {
             string currFileExtension = string.Empty;

             DataSet full_ds = null;

             // The workbook is re-saved through Excel before OLE DB reads it. So it must contain a
             // "Data" sheet, and Excel must be available on the server for the read to start.
             SaveAsExcel(path);

             try
             {
                 currFileExtension = Path.GetExtension(path);

                 exp.WriteToLog("ReadExcelToTable Function. currFileExtension value :", currFileExtension);

                 //Connection String
                 string connection = string.Empty;

                 OleDbConnectionStringBuilder connBuilder = new OleDbConnectionStringBuilder();
                 connBuilder.Provider = "Microsoft.ACE.OLEDB.12.0";
                 connBuilder.DataSource = path;
                 // HDR=NO treats the first row as data and names the columns F1, F2 and so on.
                 // IMEX=1 reads columns of mixed type as text, which is why the sheet values are
                 // handled as strings.
                 connBuilder["Extended Properties"] = "Excel 12.0 Xml;HDR=NO;IMEX=1";
                 connection = connBuilder.ConnectionString;

                 OleDbConnection conn = new OleDbConnection(connection);

                 try
                 {
                     if (conn.State == System.Data.ConnectionState.Open)
                     {
                         conn.Close();
                     }


                     //Getting All Sheet Name
                     conn.Open();
                     // The restriction keeps only entries whose TABLE_TYPE is "Table". Index 2 of
                     // each schema row is TABLE_NAME, and worksheets there end in "$".
                     DataTable dt1 = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });

                     DataSet ds = new DataSet();

                     for (int i = 0; i < dt1.Rows.Count; i++)
                     {
                         string sheetName = dt1.Rows[i][2].ToString();
                         string sql = string.Format("SELECT * FROM [{0}]", sheetName);
                         // An adapter given a connection string opens its own connection for each
                         // sheet. The open conn is used only for the schema query.
                         OleDbDataAdapter sheetAdaptor = new OleDbDataAdapter(sql, connection);
                         // Fill without a table name fills the table named "Table". Renaming it
                         // straight after frees that name, so the next sheet gets a new table and
                         // Tables[i] is always the one just filled. Example: "Controls$" becomes
                         // "Controls".
                         sheetAdaptor.Fill(ds);

                         ds.Tables[i].TableName = sheetName.Replace("$", "");
                     }

                     full_ds = ds;
                 }
                 finally
                 {
                     // The connection is disposed whether or not reading the sheets succeeded.
                     if (conn != null)
                     {
                         conn.Dispose();
                     }
                 }
             }
             catch (Exception ex)
             {
                 // The error is rethrown after logging, so btnUploadCriteria_Click shows its
                 // generic import error.
                 exp.WriteToLog("WOD Analysis page, ReadExcelToTable function", ex.Message);
                 throw;
             }

             return full_ds;
         }

         /// <summary>
         /// Opens the file in a new Excel instance, makes the "Data" sheet visible and saves it in
         /// place in the format that matches its extension. The instance is always quit and its COM
         /// objects released, even when a step throws.
         /// </summary>
         public void SaveAsExcel(string strFilePath)
         {
             Excel.Application excel = new Excel.ApplicationClass();
             Excel.Workbook workbook = null;
             Excel.Worksheet sheet = null;

             try
             {
             excel.SheetsInNewWorkbook = 1;

             workbook = excel.Workbooks.Open(strFilePath, Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing,
                                                                                                       Type.Missing);

             // Alerts are turned off so that saving over the file's own path does not raise an
             // overwrite prompt.
             excel.DisplayAlerts = false;

             // A workbook without a sheet named "Data" makes this throw. The finally block still
             // closes Excel.
             sheet = (Excel.Worksheet)workbook.Sheets["Data"];

             sheet.Visible = Excel.XlSheetVisibility.xlSheetVisible;        

             // ".xls" is saved as xlWorkbookNormal and any other extension as xlOpenXMLWorkbook,
             // so the saved format matches the file name.
             workbook.SaveAs(strFilePath, Path.GetExtension(strFilePath).ToLowerInvariant() == ".xls" ? Excel.XlFileFormat.xlWorkbookNormal : Excel.XlFileFormat.xlOpenXMLWorkbook, Missing.Value, Missing.Value,
                                                   false, false, Excel.XlSaveAsAccessMode.xlNoChange,
                                                   Excel.XlSaveConflictResolution.xlLocalSessionChanges, Missing.Value, Missing.Value,
                                                    Missing.Value, Missing.Value);

             excel.DisplayAlerts = true;
             workbook.Close(true, strFilePath, Type.Missing);
             }
             finally
             {
                 // Cleanup quits Excel and then releases the sheet, workbook and application
                 // references in that order, so the Excel process started for this call can exit.
                 excel.DisplayAlerts = false;
                 excel.Workbooks.Close();
                 excel.Quit();
                 if (sheet != null && Marshal.IsComObject(sheet)) Marshal.ReleaseComObject(sheet);
                 if (workbook != null && Marshal.IsComObject(workbook)) Marshal.ReleaseComObject(workbook);
                 if (Marshal.IsComObject(excel)) Marshal.ReleaseComObject(excel);
             }
         }

         /// <summary>
         /// Maps a control id (passed as ControlName) to a lookup query and checks the value
         /// against it. It returns "paddedValue:name" when a name is found and an empty string
         /// otherwise.
         /// </summary>
         private string FindNameById(string ControlName, string ControlValue)
         {
             string Name = string.Empty;
             string SqlValue = string.Empty;
             // query is a field shared with the other methods here. It is cleared because the
             // check at the end reads it to decide whether any branch matched.
             query = string.Empty;

             try
             {
                 // Most ids are stored as 15-character codes, so the value is left-padded with
                 // zeros. For example, "123" becomes "000000000000123", and values of 15
                 // characters or more are unchanged.
                 if (ControlName == "AREA")
                 {
                     query = "select name from subgroupmaster where Id = ? and GroupId='AREA'";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }

                 else if (ControlName == "DISTAREA")
                 {
                     query = "select distinct Area from pdistributor where AreaId = ?";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }

                 else if (ControlName == "CUSTAREA")
                 {
                     query = "select distinct Area from pcustomer where AreaId = ?";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }

                 else if (ControlName == "CUSTBRANCH")
                 {
                     query = "select distinct Branch from pcustomer where BranchId = ?";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }

                 else if (ControlName == "FIRMNAME")
                 {
                     query = "select distinct FIRMNAME from pcustomer where GroupFirmId = ?";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }

                 else if (ControlName == "PARTY")
                 {
                     query = "select distinct PARTY from pcustomer where CustomerId = ?";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }

                 else if (ControlName == "DISTBRANCH")
                 {
                     query = "select distinct Branch from pdistributor where BranchId = ?";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }

                 else if (ControlName == "DISTRIBUTOR" || ControlName == "DEFAULTDISTRIBUTOR")
                 {
                     query = "select distributor from pdistributor where DistributorId = ?";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }
                 else if (ControlName == "DEALERCODE")
                 {
                     // DEALERCODE, ITEMERPCODE and ITEMALIAS look the value up in the same column
                     // they return. So they only confirm that it exists, and they return it
                     // unpadded.
                     query = "select ERPCode from pdistributor where ERPCode = ?";
                     SqlValue = ControlValue;
                 }
                 else if (ControlName == "DISTRIBUTORGROUP")
                 {
                     query = "select distinct DistributorGroup from pdistributor where DistributorId = ?";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }

                 else if (ControlName == "ITEM")
                 {
                     query = "select item from pitem where ItemId = ?";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }
                 else if (ControlName == "ITEMERPCODE")
                 {
                     query = "select ERPCode from pitem where ERPCode = ?";
                     SqlValue = ControlValue;
                 }
                 else if (ControlName == "ITEMALIAS")
                 {
                     query = "select ItemAlias from pitem where ItemAlias = ?";
                     SqlValue = ControlValue;
                 }
                 else if (ControlName == "UOM")
                 {
                     query = "select UOMDescription from UOMMaster where Id = ?";
                     SqlValue = ControlValue;
                 }
                 else if (ControlName == "MANAGER")
                 {
                     // Compares the 15 characters starting at position 17 of PARENTIDLIST with the
                     // padded value.
                     query = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)= ?)";
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }

                 else if (ControlName == "SALESMAN")
                 {
                     query = "select distinct CUSTOMERDIVISIONSALESMAN.SALESMAN from CUSTOMERDIVISIONSALESMAN where userid = ?"; ;
                     SqlValue = ControlValue.PadLeft(15, '0');
                 }

                 else if (ControlName == "SURGEON")
                 {
                     query = "select distinct SurgeonName from SURGEONMASTER where Id = ?";
                     SqlValue = ControlValue;
                 }

                 else if (ControlName == "ROUTE")
                 {
                     query = "select distinct RouteName from pcustomer where RouteId = ?";
                     SqlValue = ControlValue;
                 }

                 else if (ControlName == "YEAR")
                 {
                     query = "select distinct [year] from pdate where year = ?";
                     SqlValue = ControlValue;
                 }

                 else if (ControlName == "MONTH")
                 {
                     query = "select distinct [MonthName] from pdate where  [month] = ?";
                     SqlValue = ControlValue;
                 }

                 else if (ControlName == "DAY")
                 {
                     query = "select distinct [day] from pdate where [day] = ?";
                     // Days are padded to two digits, so "7" becomes "07".
                     SqlValue = ControlValue.PadLeft(2, '0');
                 }

                 else
                 {
                     // The column name is built from the id, so "BRAND" reads column BRANDId. The
                     // id enters the SQL text only after it has matched one of these fixed names
                     // or a level name from the sequence tables, and the value always goes in as a
                     // parameter.
                     if (ControlName == "FLAVOUR" || ControlName == "ITEMGROUP" || ControlName == "BRAND" || ControlName == "ITEMTYPE"
                         || ControlName == "ITEMCLASS" || ControlName == "ITEMSIZE" || ControlName == "DIVISION")
                     {
                         query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id = ?";
                         SqlValue = ControlValue.PadLeft(15, '0');
                     }

                     if (ControlName == "CUSTOMERCLASS" || ControlName == "CUSTOMERCLASS2" || ControlName == "CUSTOMERGROUP" || ControlName == "LICENCETYPE" || ControlName == "OCTROIZONE"
                         || ControlName == "BRANCH" || ControlName == "CUSTOMERSUBSEGMENT" || ControlName == "CUSTOMERSEGMENT")
                     {
                         query = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id = ?";
                         SqlValue = ControlValue.PadLeft(15, '0');
                     }

                     // FOR XML PATH('') joins the level names into one text such as
                     // "BRAND,FLAVOUR,", and SUBSTRING caps it at 4000 characters. This query and
                     // the area one below run on every call that reaches this branch.
                     string priductSequence = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");

                     if (priductSequence != "")
                     {
                         // Dropping the last character removes the trailing comma, so
                         // "BRAND,FLAVOUR," becomes "BRAND,FLAVOUR". It is upper-cased because
                         // Array.IndexOf matches exactly and the ids are upper case.
                         priductSequence = priductSequence.Substring(0, priductSequence.Length - 1).ToUpper();

                         string[] ItemVar = priductSequence.Split(',');

                         if (Array.IndexOf(ItemVar, ControlName) >= 0)
                         {
                             query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id = ?";
                             SqlValue = ControlValue.PadLeft(15, '0');
                         }
                     }

                     // The area levels are checked last, so an id that also appears in an earlier
                     // list ends with the arealevelmaster query.
                     string areaSequence = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");

                     if (areaSequence != "")
                     {
                         areaSequence = areaSequence.Substring(0, areaSequence.Length - 1).ToUpper();

                         string[] AreaVar = areaSequence.Split(',');

                         if (Array.IndexOf(AreaVar, ControlName) >= 0)
                         {
                             query = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id = ?";
                             SqlValue = ControlValue.PadLeft(15, '0');
                         }
                     }
                 }

                 // With no query, Name stays empty and the caller reports an invalid value. con is
                 // opened here if closed, and it is not closed in this method.
                 if (query.Trim() != "")
                 {
                     if (con.State == ConnectionState.Closed)
                     {
                         con.Open();
                     }
                     OdbcCommand nameCmd = new OdbcCommand(query.Trim(), con);
                     nameCmd.Parameters.Add(new OdbcParameter("value", OdbcType.VarChar)).Value = SqlValue;
                     object nameObj = nameCmd.ExecuteScalar();
                     // No row and a NULL value both give an empty name.
                     Name = (nameObj != null && nameObj != System.DBNull.Value) ? nameObj.ToString() : string.Empty;
                 }

             }
             catch (Exception ex)
             {
                 exp.WriteToLog("WODAnalysis page, FindNameById function", ex.Message);
                 // Lookup errors are logged and rethrown, so the upload handler shows its generic
                 // error.
                 throw;
             }

             if (Name != "")
             {
                 // Example: id ITEM with value "123" and name "Soap" returns
                 // "000000000000123:Soap". The caller splits this on ':' to get back the padded id
                 // and the name.
                 Name = SqlValue + ":" + Name;
             }

             return Name;
         }
         #endregion

    }
}
