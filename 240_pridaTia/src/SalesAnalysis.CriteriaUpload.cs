/*
 * Builds the sort and subtotal lists from chosen row controls, cleans the headers and cell values
 * of a result table, and reloads a saved report layout from an uploaded Excel workbook. On upload,
 * the workbook is stored on disk and saved again through Excel interop by SaveAsExcel.
 * ReadExcelToTable then reads every sheet through the ACE OLE DB provider. The "Controls" sheet
 * fills the page settings and replays the add-row, add-column, order-by and subtotal click
 * handlers in a set order, and each "Criteria" row is then checked. The handlers share page fields
 * such as con, cmd1, rdr, query and the list boxes, and most return at once when isAccessDenied is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Text;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
namespace pridaTia
{
    public partial class SalesAnalysis : System.Web.UI.Page
    {
        /// <summary>
        /// Reads the selected lstRows value as a comma-separated list of control ids and adds each
        /// matching control name/id pair to lstOrderBy. For example, a value "12,15" makes Concat
        /// "12,15,", then completeSql "12,15" and strctrid ["12","15"]. con is opened here without
        /// a state check, so it must be closed on entry; the finally block closes it again if an
        /// exception left it open.
        /// </summary>
        protected void btnOrderBy_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                string[] colname=new string[0];
                String Concat = "";
                if(lstRows.SelectedIndex > -1)
                {
                    string queryOrderBy = lstRows.SelectedValue;
                      // A value without a comma gives a one-element array, so a single control id
                      // goes through the same IN-list path.
                      colname = queryOrderBy.Split(',');
                    for (int i = 0; i < colname.Length; i++)
                    {
                        Concat = Concat + colname[i] + ",";
                    }
                    con.Open();
                    // Each pass over lstRows.Items builds the same query from the selected value,
                    // so the rows read repeat. The IndexOf check below keeps lstOrderBy free of
                    // duplicates, because ListItem equality compares both Text and Value.
                    foreach (ListItem item in lstRows.Items)
                    {
                        cmd1 = new OdbcCommand();
                        query1 = new StringBuilder();
                        queryParam1 = new StringBuilder();
                        var completeSql = Concat.Remove(Concat.Length - 1);
                        var strctrid = completeSql.Split(',');                        
                        // NewMethodInclause writes the IN-list text into queryParam1. Its trailing
                        // comma is trimmed when the text is added to the query.
                        NewMethodInclause(queryParam1, strctrid, "Controlid", OdbcType.VarChar);

                        query1.AppendLine(" select controlname,controlid from ReportControlMaster where Controlid in (");
                        query1.AppendLine(queryParam1.ToString().TrimEnd(','));
                        query1.AppendLine(") ");

                        cmd1.CommandText = query1.ToString();
                        cmd1.Connection = con;

                        rdr = cmd1.ExecuteReader();
                        while (rdr.Read())
                        {
                            ListItem li = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                            if (lstOrderBy.Items.IndexOf(li) == -1)
                            {
                                lstOrderBy.Items.Add(li);
                            }
                        }
                    }
                    con.Close();
                }
                // Clearing the selection means the next order-by click needs a fresh pick. The
                // upload replay sets lstRows.SelectedValue again before each call for this reason.
                lstRows.SelectedIndex = -1;

            }
            catch (Exception ex)
            {
                // Failures are only logged. The user gets no message, and lstOrderBy keeps
                // whatever was added before the error.
                exp.WriteToLog("SalesAnalysis.aspx.cs :btnOrderBy ", ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                    con.Close();
            }
        }
        protected void btnOrderUp_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Move.reorderList gets true here and false in btnOrderDown_Click. Both act on the
            // selected entry of lstOrderBy.
            Move.reorderList(lstOrderBy, true);
        }
        protected void btnOrderDown_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Move.reorderList(lstOrderBy, false);
        }
        protected void btnRemoveOrderBy_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Without a selection, the click does nothing.
            if (lstOrderBy.SelectedIndex != -1)
                lstOrderBy.Items.Remove(lstOrderBy.SelectedItem);
        }
        /// <summary>
        /// Puts one control into lstSubTotalBy, taken from either the lstRows or the lstOrderBy
        /// selection. Selections in both lists at once are refused with a message. The two
        /// SelectedIndexChanged handlers below clear the other list, so normally only one of them
        /// is set.
        /// </summary>
        protected void btnSubTotalBy_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                if (lstRows.SelectedIndex > -1 && lstOrderBy.SelectedIndex > -1)
                {
                    lblDateMessage.Text = "Select Control Either from Row or Order By List";
                }
                else
                {
                    string[] Colmn = null;
                    if (lstRows.SelectedIndex > -1)
                    {
                        Colmn = lstRows.SelectedItem.Value.Split(',');
                    }
                    else if (lstOrderBy.SelectedIndex > -1)
                    {
                        Colmn = lstOrderBy.SelectedItem.Value.Split(',');
                    }
                    if (Colmn != null)
                    {

                        // A value holding a comma stands for several control ids and is refused.
                        // Only a single control can be used for a subtotal.
                        if (Colmn.Length > 1)
                        {
                            lblDateMessage.Text = lstRows.SelectedItem.Value + " internally contains other Control";                            
                        }
                        else
                        {
                            // The list is cleared before the lookup, so each successful call
                            // replaces the previous subtotal control. When the upload replay calls
                            // this for several controls, only the last one stays.
                            lstSubTotalBy.Items.Clear();
                            con.Open();
                            string ctrlId = "";
                            if (lstRows.SelectedIndex > -1)
                            {
                                // Both branches use the same parameterized query. Only the id
                                // bound to it differs.
                                strQuery = "select controlname,controlid from ReportControlMaster where Controlid = ?";
                                ctrlId = lstRows.SelectedItem.Value;
                            }
                            else if (lstOrderBy.SelectedIndex > -1)
                            {
                                strQuery = "select controlname,controlid from ReportControlMaster where Controlid = ?";
                                ctrlId = lstOrderBy.SelectedItem.Value;
                            }
                            cmd1 = new OdbcCommand(strQuery, con);
                            cmd1.Parameters.Add(new OdbcParameter("Controlid", OdbcType.VarChar)).Value = ctrlId;
                            rdr = cmd1.ExecuteReader();
                            while (rdr.Read())
                            {
                                ListItem li = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                                // The control is added only when lstRows holds more than one
                                // entry. With a single row control, lstSubTotalBy is left empty
                                // after the clear above.
                                if (lstRows.Items.Count > 1)
                                {
                                    lstSubTotalBy.Items.Add(li);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SalesAnalysis.aspx.cs :btnSubTotalBy ", ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                    con.Close();
            }
        }
        /// <summary>
        /// Clearing the other list's selection keeps btnSubTotalBy_Click from seeing two selections
        /// after a normal user click.
        /// </summary>
        protected void lstRows_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lstOrderBy.SelectedIndex = -1;
        }
        protected void lstOrderBy_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lstRows.SelectedIndex = -1;
        }
        protected void btnSubTotalRemove_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (lstSubTotalBy.SelectedIndex != -1)
                lstSubTotalBy.Items.Remove(lstSubTotalBy.SelectedItem);
        }
        /// <summary>
        /// Unlike the other handlers, this one has no access check. When the view at index 1
        /// becomes active, it registers a startup script that calls the client-side seturl()
        /// function.
        /// </summary>
        protected void mvSales_ActiveViewChanged(object sender, EventArgs e)
        {
            if (mvSales.ActiveViewIndex == 1)
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "seturl()", true);
        }
        protected void btnBack_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            mvSales.ActiveViewIndex = 0;
        }
        /// <summary>
        /// Keeps the having filter in step with the data clause: "RETURN" gives "&lt;0" and any
        /// other value gives "&gt;0". Setting SelectedIndex in code, as the upload does, does not
        /// raise this event, so an uploaded Having Clause value is not overwritten here.
        /// </summary>
        protected void ddlDataClause_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (ddlDataClause.SelectedValue.ToString() == "RETURN")
                txtHaving.Text = "<0";
            else
                txtHaving.Text = ">0";
        }
        /// <summary>
        /// remove unwanted chars 
        /// </summary>
        /// <param name="ds"></param>
        private void RemoveUnwantedCharacter(DataSet ds)
        {
            // Works on the first table of ds only, in two passes: column headers first, then cell
            // values. Each header is first looked up as a controlid and, if found, renamed to its
            // controlname. ControlName still holds the original header, so the brace and colon
            // rules below act on that text and can overwrite the looked-up name.
            try
            {
                Colno = ds.Tables[0].Columns.Count;
                rowNo = ds.Tables[0].Rows.Count;
                string ControlName = "";
                for (int i = 0; i < Colno; i++)
                {
                    // con is reopened per column when closed and is closed only in the finally
                    // block. All lookups in this loop share one open connection.
                    if (con.State == ConnectionState.Closed)
                        con.Open();
                    ControlName = ds.Tables[0].Columns[i].ColumnName.ToString();
                    int x = 0;
                    int y = 0;
                    query = "select controlname from Reportcontrolmaster where controlid=?";
                    cmd1 = new OdbcCommand(query, con);
                    cmd1.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = ControlName;
                    string colName = (string)cmd1.ExecuteScalar();
                    if (colName != null)
                    {
                        ds.Tables[0].Columns[i].ColumnName = colName;
                    }

                    // Drops the first "{...}" block from a header that starts with "{". For
                    // example, "{ab}Sales" gives y=0 and x=3, so the substring is "{ab}" and the
                    // header becomes "Sales". Replace removes every copy of that block, not only
                    // the leading one.
                    if (ControlName.StartsWith("{"))
                    {
                        string substr = "";
                        x = ControlName.IndexOf("}");
                        y = ControlName.IndexOf("{");

                        substr = ControlName.Substring(y, (x + 1) - y);
                        ControlName = ControlName.Replace(substr, "");
                        ds.Tables[0].Columns[i].ColumnName = ControlName;
                    }
                    if(ControlName.IndexOf(":{")>0 && ControlName.LastIndexOf(":") == 0)
                    {
                        x = ControlName.IndexOf(":");
                        String newstr = ControlName.Substring(x+1);
                        ControlName = newstr;
                        newstr = ControlName.Replace(ControlName.Substring(ControlName.IndexOf(":{")+1, 4),"");
                        ControlName = newstr;
                        ds.Tables[0].Columns[i].ColumnName = newstr;

                    }else if (ControlName.IndexOf(":{") >= 0)
                    {
                        String computeCol = "";
                        while(ControlName.IndexOf(":{") >= 0)
                        {
                            x = ControlName.IndexOf("}");
                            y = ControlName.IndexOf(":{");
                            computeCol = ControlName.Substring(y, (x + 1) - y);
                            ControlName = ControlName.Replace(computeCol, "-");
                            if (ControlName.IndexOf('-') == 0)
                            {
                                x = ControlName.IndexOf("-");
                                computeCol = ControlName.Substring(x + 1);
                                ControlName = computeCol;
                            }
                        }
                        while (ControlName.IndexOf(":") >= 0)
                        {
                            // The substring taken is always ":", so one Replace removes every
                            // colon. The loop therefore ends after a single pass.
                            computeCol = ControlName.Substring(ControlName.IndexOf(":"), 1);
                            computeCol = ControlName.Replace(computeCol, "");
                            ControlName = computeCol;
                        }
                        ds.Tables[0].Columns[i].ColumnName = ControlName;
                    }
                    else if (ControlName.IndexOf(":") >= 0)
                    {
                        string computeCol = "";                        
                        while (ControlName.IndexOf(":") >= 0)
                        {
                            computeCol = ControlName.Substring(ControlName.IndexOf(":"), 1);
                            computeCol = ControlName.Replace(computeCol, "-");
                            ControlName = computeCol;
                        }
                        if (ControlName.IndexOf('-') == 0)
                        {
                            x = ControlName.IndexOf("-");
                            computeCol = ControlName.Substring(x+1);
                            ControlName = computeCol;
                        }
                        ds.Tables[0].Columns[i].ColumnName = computeCol;
                    }

                }

                // Cell pass: a value whose first non-blank character is "{" loses its first
                // "{...}" block and leading spaces. For example, "  {7}North" gives begGarbage 2
                // and endGarbage 4, Remove(2,3) leaves "  North", and TrimStart gives "North".
                // Without a "}", the value is written back unchanged as text.
                for (int i = 0; i < rowNo; i++)
                {
                    for (int j = 0; j < Colno; j++)
                    {
                        String rawValue = ds.Tables[0].Rows[i].ItemArray.GetValue(j).ToString();
                        if (rawValue.TrimStart().StartsWith("{"))
                        {
                            int begGarbage = rawValue.IndexOf("{");
                            int endGarbage = rawValue.IndexOf("}");
                            if (endGarbage >= 0)
                            {
                                rawValue = rawValue.Remove(begGarbage, (endGarbage - begGarbage) + 1).TrimStart();
                            }
                            ds.Tables[0].Rows[i][j] = rawValue;
                        }
                    }
                }
                // Marks in session how far the method got before the rows are committed.
                Session["ErrorPosition"] = "Before AcceptChanges()";
                // AcceptChanges commits the header and cell edits, so the rows no longer count as
                // modified. Exceptions are logged and swallowed, which can leave the table partly
                // cleaned.
                ds.Tables[0].AcceptChanges();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SalesAnalysis.aspx.cs :RemoveUnwantedCharacter ", ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                    con.Close();
            }
        }
        /// <summary>
        /// Upload Criteria inputs and generate report
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>        
        protected void btnUploadCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // IsFileValid and InvalidFile collect every validation failure, so the user sees all
            // problems in one message. pdfOutput and xlsOutput come from the "Output As" rows and
            // decide whether the report is generated at once.
            bool IsFileValid = true;
            bool pdfOutput = true;
            bool xlsOutput = false;
            string ControlName = string.Empty;
            string InputValue = string.Empty;
            string strCtrlid = string.Empty;
            string strItemName = string.Empty;
            query = string.Empty;
            StringBuilder InvalidFile = new StringBuilder();
            int i;
            string NewFilePath = string.Empty;
            string excelFilePath = string.Empty;

            DataSet ds = new DataSet();
            lblDateMessage.Text = string.Empty;
            // The four SortedDictionary collections are keyed by the order numbers typed in the
            // sheet. Iterating them replays controls in ascending number, whatever their row
            // order.
            SortedDictionary<int, string> sortedRows = new SortedDictionary<int, string>();
            SortedDictionary<int, string> sortedColsAndValues = new SortedDictionary<int, string>();
            SortedDictionary<int, string> sortedOrderBys = new SortedDictionary<int, string>();
            SortedDictionary<int, string> sortedTotalBys = new SortedDictionary<int, string>();
            try
            {
                exp.WriteToLog("SalesAnalysis page, btnUploadCriteria_Click function", "Before Saving Excel to ManualExcelSheet");
                // With a posted file object, only a non-empty .xls or .xlsx name is stored, under
                // a fresh 32-hex-digit GUID name in ManualExcelSheet. Other names leave
                // excelFilePath empty, which leads to the "Please select criteria file." message.
                // Without a posted file object, the favourite's template is copied from
                // FavoriteExcelSheet, overwriting any earlier copy.
                if (fuBrowseExcel.PostedFile != null)
                {
                    if (fuBrowseExcel.PostedFile.FileName != "")
                    {
                        string uploadExtn = System.IO.Path.GetExtension(fuBrowseExcel.PostedFile.FileName).ToLowerInvariant();
                        if (uploadExtn == ".xlsx" || uploadExtn == ".xls")
                        {
                            NewFilePath = Guid.NewGuid().ToString("N") + uploadExtn;
                            excelFilePath = Server.MapPath("ManualExcelSheet") + @"\" + NewFilePath;
                            fuBrowseExcel.PostedFile.SaveAs(excelFilePath);
                        }
                    }
                }
                else
                {
                    NewFilePath = strFavId + "_SalesReport_ExcelTemplate.xlsx";
                    excelFilePath = Server.MapPath("ManualExcelSheet") + @"\" + NewFilePath;
                    string NewFilePath_Temp = Server.MapPath("FavoriteExcelSheet") + @"\" + NewFilePath;
                    File.Copy(NewFilePath_Temp, excelFilePath, true);
                }
                if (excelFilePath != "")
                {
                    ds = ReadExcelToTable(excelFilePath);
                    if (ds.Tables.Count > 0)
                    {
                        // btnReset_Click runs before the sheet is applied, and again if validation
                        // fails.
                        btnReset_Click(null, null);
                        //BY DEFAULT SELECT NORMAL REPORT TYPE FOR OTHER SIDE REPORTS
                        cmbOption.SelectedValue = "8";
                        //SET DATE TEXTBOX NORMAL MODE
                        lblFromDt.Enabled = true;
                        lblToDt.Enabled = true;

                        InvalidFile = InvalidFile.Append("Incorrect Input File : ");

                        // ToTable(true, column) gives the distinct values of one column. With
                        // HDR=NO the provider names columns F1, F2 and so on, so F9 to F13 are the
                        // ninth to thirteenth columns. Any of them with more than one distinct
                        // value, blanks included, fails the file.
                        DataView viewRow = new DataView(ds.Tables["Controls"]);
                        DataTable dtrow = viewRow.ToTable(true, "F9");

                        DataView viewCol = new DataView(ds.Tables["Controls"]);
                        DataTable dtCol = viewCol.ToTable(true, "F10");

                        DataView viewOrderBy = new DataView(ds.Tables["Controls"]);
                        DataTable dtOrderBy = viewOrderBy.ToTable(true, "F11");

                        DataView viewTotalBy = new DataView(ds.Tables["Controls"]);
                        DataTable dtTotalBy = viewTotalBy.ToTable(true, "F12");

                        DataView viewCol1 = new DataView(ds.Tables["Controls"]);
                        DataTable dtCol1 = viewCol1.ToTable(true, "F13");

                        if (dtrow.Rows.Count > 1 || dtCol.Rows.Count > 1 || dtOrderBy.Rows.Count > 1 || dtTotalBy.Rows.Count > 1 || dtCol1.Rows.Count >1 )
                        {
                            IsFileValid = false;
                            InvalidFile = InvalidFile.Append("Row or Column Control Validation Fails.");
                        }

                        DataView dvRows = new DataView(ds.Tables["Controls"]);
                        DataTable dtRows = dvRows.ToTable(true, "F3");
                        // The check fires only when F3 or F8 has exactly two distinct values. One
                        // value, or three and more, passes.
                        if (dtRows.Rows.Count == 2)
                        {
                            InvalidFile = InvalidFile.Append("Select atleast one Row control.");
                            IsFileValid = false;
                        }
                        DataView dvCol = new DataView(ds.Tables["Controls"]);
                        DataTable dtColumns = dvCol.ToTable(true, "F8");
                        if (dtColumns.Rows.Count == 2)
                        {
                            InvalidFile = InvalidFile.Append("Select atleast one Column control.");
                            IsFileValid = false;
                        }

                        // Sheet rows 0 and 1 are skipped. Columns 2, 3, 4 and 7 (F3, F4, F5, F8)
                        // hold positive order numbers, and F18 holds the control value to select.
                        // A repeated number in one column makes SortedDictionary.Add throw, and a
                        // non-numeric entry makes Convert.ToInt32 throw. Both land in the catch at
                        // the end with the generic import error.
                        for (i = 2; i < ds.Tables["Controls"].Rows.Count; i++)
                        {
                            if (ds.Tables["Controls"].Rows[i][2].ToString().Trim() != "" && Convert.ToInt32(ds.Tables["Controls"].Rows[i][2].ToString()) > 0)
                                sortedRows.Add(Convert.ToInt32(ds.Tables["Controls"].Rows[i][2].ToString().Trim()), ds.Tables["Controls"].Rows[i]["F18"].ToString().Trim());

                            if (ds.Tables["Controls"].Rows[i][3].ToString().Trim() != "" && Convert.ToInt32(ds.Tables["Controls"].Rows[i][3].ToString()) > 0)
                                sortedOrderBys.Add(Convert.ToInt32(ds.Tables["Controls"].Rows[i][3].ToString().Trim()), ds.Tables["Controls"].Rows[i]["F18"].ToString().Trim());
                            if (ds.Tables["Controls"].Rows[i][4].ToString().Trim() != "" && Convert.ToInt32(ds.Tables["Controls"].Rows[i][4].ToString()) > 0)
                                sortedTotalBys.Add(Convert.ToInt32(ds.Tables["Controls"].Rows[i][4].ToString().Trim()), ds.Tables["Controls"].Rows[i]["F18"].ToString().Trim());
                            if (ds.Tables["Controls"].Rows[i][7].ToString().Trim() != "" && Convert.ToInt32(ds.Tables["Controls"].Rows[i][7].ToString()) > 0)
                                sortedColsAndValues.Add(Convert.ToInt32(ds.Tables["Controls"].Rows[i][7].ToString().Trim()), ds.Tables["Controls"].Rows[i]["F18"].ToString().Trim());

                            // Column 0 holds setting labels. Their values sit in F2 for dates and
                            // in F17 or F18 for the other settings.
                            if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "From Date")
                                lblFromDt.Text = ds.Tables["Controls"].Rows[i]["F2"].ToString().Trim();
                            if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "To Date")
                                lblToDt.Text = ds.Tables["Controls"].Rows[i]["F2"].ToString().Trim();
                            if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Consider")
                            {
                                // The sheet stores a 1-based number and the dropdown value is one
                                // less, so "2" selects value "1". The following row's F17 holds
                                // the chkOrderBy flag, and i is advanced so that row is not read
                                // as a label.
                                var intInvTp = Convert.ToInt32(ds.Tables["Controls"].Rows[i]["F17"].ToString().Trim());
                                ddlInvTP.SelectedValue = Convert.ToString(intInvTp - 1);
                                chkOrderBy.Checked = Convert.ToBoolean(ds.Tables["Controls"].Rows[i + 1]["F17"].ToString().Trim().ToLower());
                                i = i + 1;
                            }
                            if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Output In")
                                ddlValueQty.SelectedValue = ds.Tables["Controls"].Rows[i]["F18"].ToString().Trim();
                            if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Data Clause")
                            {
                                var intDataClauseIndex = Convert.ToInt32(ds.Tables["Controls"].Rows[i]["F17"].ToString().Trim());
                                // Also 1-based: an F17 of "1" selects index 0.
                                ddlDataClause.SelectedIndex = intDataClauseIndex - 1;
                            }
                            if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Having Clause")
                            {
                                if (ds.Tables["Controls"].Rows[i]["F17"].ToString().Trim() != "")
                                    txtHaving.Text = ds.Tables["Controls"].Rows[i]["F17"].ToString().Trim();
                            }
                            if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Top Clause")
                            {
                                // A Top Clause is copied only when it is a positive integer. Blank
                                // or zero leaves TextBox7 as reset.
                                if (ds.Tables["Controls"].Rows[i]["F17"].ToString().Trim() != "" && Convert.ToInt32(ds.Tables["Controls"].Rows[i]["F17"].ToString().Trim()) > 0)
                                    TextBox7.Text = ds.Tables["Controls"].Rows[i]["F17"].ToString().Trim();
                            }
                            if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Transfer")
                                ddlTransfer.SelectedValue = ds.Tables["Controls"].Rows[i]["F17"].ToString().Trim();
                            // The three rows after "Active" hold the additional-details,
                            // date-validation and promotion flags in that order. i advances by
                            // only two, so with the loop's own increment the next row examined is
                            // the promotion-flag row.
                            if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Active")
                            {
                                ddlActive.SelectedValue = ds.Tables["Controls"].Rows[i]["F17"].ToString().Trim();
                                chkAdditionalDetails.Checked = Convert.ToBoolean(ds.Tables["Controls"].Rows[i + 1]["F17"].ToString().Trim().ToLower());
                                chkIncludeDateValidation.Checked = Convert.ToBoolean(ds.Tables["Controls"].Rows[i + 2]["F17"].ToString().Trim().ToLower());
                                chkIncludePromotion.Checked = Convert.ToBoolean(ds.Tables["Controls"].Rows[i + 3]["F17"].ToString().Trim().ToLower());

                                i = i + 2;
                            }
                            // The next two rows' F17 give the PDF flag and then the XLS flag. Any
                            // text other than "FALSE", compared in upper case, counts as true. i
                            // is not advanced here.
                            if (ds.Tables["Controls"].Rows[i][0].ToString().Trim() == "Output As")
                            {
                                if (ds.Tables["Controls"].Rows[i + 1]["F17"].ToString().ToUpper() == "FALSE")
                                    pdfOutput = false;
                                else
                                    pdfOutput = true;

                                if (ds.Tables["Controls"].Rows[i + 2]["F17"].ToString().ToUpper() == "FALSE")
                                    xlsOutput = false;
                                else
                                    xlsOutput = true;
                            }
                        }
                        //ADD ROWS
                        foreach (var item in sortedRows)
                        {
                            lstGroup.SelectedValue = item.Value;
                            btnAddRows_Click(null, null);
                        }
                        //ADD COLUMN
                        foreach (var item in sortedColsAndValues)
                        {
                            lstGroup.SelectedValue = item.Value;
                            btnAddCol_Click(null, null);
                        }
                        //ORDERBY
                        foreach (var item in sortedOrderBys)
                        {
                            lstRows.SelectedValue = item.Value;
                            btnOrderBy_Click(null, null);
                        }
                        //SUBTOTALBY
                        foreach (var item in sortedTotalBys)
                        {
                            lstRows.SelectedValue = item.Value;
                            btnSubTotalBy_Click(null, null);
                        }

                        {
                            bool fromDt = true;
                            bool toDt = true;
                            {
                                // Eleven characters matches the two-digit-day pattern. Shorter
                                // text is checked against the one-digit-day pattern. Both dates
                                // must pass.
                                if (lblFromDt.Text.Length == 11)
                                    fromDt = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                                else
                                    fromDt = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");

                                if (lblToDt.Text.Length == 11)
                                    toDt = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                                else
                                    toDt = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");

                                if (!(fromDt && toDt))
                                {
                                    InvalidFile = InvalidFile.Append("Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                                    IsFileValid = false;
                                }
                                // These columns record the outcome for each Criteria row:
                                // validity, the resolved control id, the item name and the reason
                                // for any rejection.
                                ds.Tables["Criteria"].Columns.Add("Valid", typeof(string));
                                ds.Tables["Criteria"].Columns.Add("ControlId", typeof(string));
                                ds.Tables["Criteria"].Columns.Add("Name", typeof(string));
                                ds.Tables["Criteria"].Columns.Add("RejectReason", typeof(string));
                                // Row 0 of the Criteria sheet is skipped. From row 1 on, column 0
                                // holds a control name (compared in upper case) and column 1 its
                                // input value.
                                i = 1;

                                while (i < ds.Tables["Criteria"].Rows.Count)
                                {
                                    {
                                        ControlName = ds.Tables["Criteria"].Rows[i][0].ToString().Trim().ToUpper();
                                        InputValue = ds.Tables["Criteria"].Rows[i][1].ToString().Trim();
                                        // Single quotes in the name are doubled so the name stays
                                        // inside the SQL string literal. An empty result from
                                        // ReturnScaler is treated as an unknown control name.
                                        query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME='" + ControlName.Replace("'", "''") + "'";
                                        strCtrlid = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);
                                        if (strCtrlid == "")
                                        {
                                            ds.Tables["Criteria"].Rows[i]["Valid"] = "FALSE";
                                            ds.Tables["Criteria"].Rows[i]["RejectReason"] = "Invalid Control Name";
                                            InvalidFile = InvalidFile.Append("Invalid Control Name " + ControlName + " in Criteria Sheet.");
                                            IsFileValid = false;
                                        }
                                        else if (ddlCriteria.Items.FindByValue(strCtrlid) != null)
                                        {
                                            // FindNameById returns "" for a value it cannot
                                            // resolve. Otherwise it returns "value:name", split on
                                            // ':' so that "A1:North" gives InputValue "A1" and
                                            // strItemName "North". Only the text before a second
                                            // colon is kept as the name.
                                            strItemName = FindNameById(strCtrlid, InputValue);
                                            if (strItemName != "")
                                            {
                                                string[] strArr = { string.Empty };
                                                strArr = strItemName.Split(':');
                                                InputValue = strArr[0].ToString();
                                                strItemName = strArr[1].ToString();

                                                ds.Tables["Criteria"].Rows[i]["Valid"] = "TRUE";
                                                ds.Tables["Criteria"].Rows[i]["ControlId"] = strCtrlid;
                                                ds.Tables["Criteria"].Rows[i]["Name"] = strItemName;

                                                lstCriteria.Items.Add(ControlName + ":  " + strItemName);
                                                // The session "grpList" table must already exist
                                                // with GroupID, Name and id columns. Each accepted
                                                // criterion adds a row there and an entry in
                                                // lstCriteria.
                                                dataTable = (DataTable)Session["grpList"];
                                                DataRow newRow = dataTable.NewRow();
                                                newRow["GroupID"] = strCtrlid;
                                                newRow["Name"] = ControlName + ":  " + strItemName;
                                                newRow["id"] = InputValue.Replace("'", "");
                                                dataTable.Rows.Add(newRow);
                                                Session["grpList"] = dataTable;
                                            }
                                            else
                                            {
                                                ds.Tables["Criteria"].Rows[i]["Valid"] = "FALSE";
                                                ds.Tables["Criteria"].Rows[i]["RejectReason"] = "Invalid Control Value " + ControlName;
                                                InvalidFile = InvalidFile.Append("Invalid " + ControlName + ":" + InputValue + " in Criteria Sheet.");
                                                IsFileValid = false;
                                            }
                                        }
                                        else
                                        {
                                            ds.Tables["Criteria"].Rows[i]["Valid"] = "FALSE";
                                            ds.Tables["Criteria"].Rows[i]["RejectReason"] = "Invalid Criteria Control";
                                            InvalidFile = InvalidFile.Append(ControlName + " control invalid in criteria");
                                            IsFileValid = false;
                                        }
                                        i++;
                                    }
                                }
                                // The report is generated automatically only for a valid file with
                                // PDF output on and XLS output off. Otherwise the settings stay
                                // loaded on the page without generating.
                                if (IsFileValid)
                                {
                                    exp.WriteToLog("SalesAnalysis page, btnUploadCriteria_Click function", "Valid file");
                                    if (pdfOutput && !xlsOutput)
                                        btnGenrate_Click(null, null);
                                }
                                else
                                {
                                    // The label shows all collected failures after the "Incorrect
                                    // Input File : " prefix. The reset then clears the partly
                                    // applied settings.
                                    lblDateMessage.Text = InvalidFile.ToString();
                                    btnReset_Click(null, null);
                                }
                            }
                        }
                    }
                }
                else
                    lblDateMessage.Text = "Please select criteria file.";
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The user sees a generic import error.
                exp.WriteToLog("Sales Analysis page, btnUploadCriteria_Click ", ex.Message);
                lblDateMessage.Text = "Error While importing Criteria file";
            }
           
        }
        //Read excel values to dataset
        private DataSet ReadExcelToTable(string path)
        {
            // SaveAsExcel rewrites the file through Excel before any reading. It runs outside this
            // try, so its errors pass straight to the caller after SaveAsExcel logs them itself.
            string extn = string.Empty;
            DataSet dSetTest = null;
            SaveAsExcel(path);
            try
            {
                extn = Path.GetExtension(path);
                string cnnStr = string.Empty;
                // ".xls" selects the "Excel 8.0" format and every other extension "Excel 12.0
                // Xml". HDR=NO makes the first sheet row data, with columns named F1, F2 and so
                // on, and IMEX=1 reads mixed columns as text.
                string excelVersion = extn.ToLowerInvariant() == ".xls" ? "Excel 8.0" : "Excel 12.0 Xml";
                cnnStr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties='" + excelVersion + ";HDR=NO;IMEX=1';";
                using (OleDbConnection conn = new OleDbConnection(cnnStr))
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();

                    // Limiting the schema to type "Table" lists the worksheets. Column 2 is
                    // TABLE_NAME, such as "Controls$".
                    DataTable dtSheetSchema = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
                    DataSet dSet = new DataSet();
                    for (int intSheet = 0; intSheet < dtSheetSchema.Rows.Count; intSheet++)
                    {
                        string sSheetName = dtSheetSchema.Rows[intSheet][2].ToString(); 
                        string sSqlSelect = string.Format("SELECT * FROM [{0}]", sSheetName); 


                        // The adapter gets the connection string rather than conn, so it opens and
                        // closes its own connection for each sheet.
                        OleDbDataAdapter adapter = new OleDbDataAdapter(sSqlSelect, cnnStr);
                        // Each Fill adds one new table, so the table at intSheet belongs to this
                        // sheet. Removing "$" lets callers use names such as "Controls" and
                        // "Criteria".
                        adapter.Fill(dSet);
                        
                        dSet.Tables[intSheet].TableName = sSheetName.Replace("$", "");
                    }
                    dSetTest = dSet;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Sales Analysis page, ReadExcelToTable function", ex.Message);
                // The exception is rethrown after logging, so btnUploadCriteria_Click reports the
                // import error.
                throw;
            }
            return dSetTest;
        }
        public void SaveAsExcel(string strFilePath)
        {
            // Opens the file in Excel, makes the sheet named "Data" visible and saves over the
            // same path in the format matching its extension. The workbook must contain a sheet named
            // "Data". Errors are logged and rethrown.
            exp.WriteToLog("SalesAnalysis page, btnUploadCriteria_Click function,SaveAsExcel", "Inside SaveAsExcel");
            Excel.Application objXls = null;
            Excel.Workbook objWorkBook = null;
            Excel.Worksheet objWorkSheet = null;
            try
            {
                // A new Excel instance is started on every call and shut down in the finally
                // block.
                objXls = new Excel.ApplicationClass();
                objXls.SheetsInNewWorkbook = 1;

                objWorkBook = objXls.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // With alerts off, SaveAs overwrites the existing file without prompting. Alerts
                // are turned back on once the save finishes.
                objXls.DisplayAlerts = false;
                objWorkSheet = (Excel.Worksheet)(objWorkBook.Sheets["Data"]);
                objWorkSheet.Visible = Excel.XlSheetVisibility.xlSheetVisible;
                // ".xlsx" keeps the Open XML format and every other extension is saved as
                // xlWorkbookNormal. The rewritten file therefore stays readable with the provider
                // version that ReadExcelToTable picks from the same extension.
                Excel.XlFileFormat saveFormat = Path.GetExtension(strFilePath).ToLowerInvariant() == ".xlsx" ? Excel.XlFileFormat.xlOpenXMLWorkbook : Excel.XlFileFormat.xlWorkbookNormal;
                objWorkBook.SaveAs(strFilePath, saveFormat, Type.Missing, Type.Missing,
                            false, false, Excel.XlSaveAsAccessMode.xlNoChange,
                            Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing,
                            Type.Missing, Type.Missing, Type.Missing);
                objXls.DisplayAlerts = true;
                // Close is passed true with the same path, so the workbook is saved once more as
                // it closes.
                objWorkBook.Close(true, strFilePath, Type.Missing);
                objXls.Workbooks.Close();
                exp.WriteToLog("SalesAnalysis page, btnUploadCriteria_Click function,SaveAsExcel", "After SaveAsExcel");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Sales Analysis page, SaveAsExcel function", ex.Message);
                throw;
            }
            finally
            {
                // Excel that runs in this process (the interop's stand-in, no COM server) has no COM object to release.
                if (objWorkSheet != null && Marshal.IsComObject(objWorkSheet))
                    Marshal.ReleaseComObject(objWorkSheet);
                // References are released from worksheet to workbook to application. The
                // application is quit after a failure as well as after a success.
                if (objWorkBook != null && Marshal.IsComObject(objWorkBook))
                    Marshal.ReleaseComObject(objWorkBook);
                if (objXls != null)
                {
                    objXls.DisplayAlerts = false;
                    objXls.Quit();
                    if (Marshal.IsComObject(objXls))
                        Marshal.ReleaseComObject(objXls);
                }
            }
        }
    }
}
