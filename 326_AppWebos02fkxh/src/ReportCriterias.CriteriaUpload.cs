/*
 * Drives the ReportCriterias page's criteria import and a few list and view handlers. An upload
 * saves or copies an .xlsx into ManualExcelSheet, SaveAsExcel re-saves it through Excel, and
 * ReadExcelToTable loads each sheet into a DataSet table named after it. btnUploadCriteria_Click
 * then resets the page, copies settings from the Controls sheet into page controls, replays the
 * add-button handlers in order-number order, and checks every Criteria row against
 * REPORTCONTROLMASTER and ddlCriteria. Finally it either generates the report or shows the
 * gathered errors. RemoveUnwantedCharacter separately strips brace and colon markers from a result
 * set's column names and cells, using the shared con.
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
using System.Text;
using System.IO;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;


public partial class ReportCriterias : System.Web.UI.Page
{
    /// <summary>
    /// Selecting in lstRows clears lstOrderBy, and the next handler does the reverse, so after a
    /// postback at most one of the two lists holds a selection.
    /// </summary>
    protected void lstRows_SelectedIndexChanged(object sender, EventArgs e)
    {
        lstOrderBy.SelectedIndex = -1;
    }
    protected void lstOrderBy_SelectedIndexChanged(object sender, EventArgs e)
    {
        lstRows.SelectedIndex = -1;
    }

    protected void btnSubTotalRemove_Click(object sender, EventArgs e)
    {
        // Does nothing without a selection; Remove takes out the first item whose text and value
        // both equal the selected one.
        if (lstSubTotalBy.SelectedIndex != -1)
        {
            lstSubTotalBy.Items.Remove(lstSubTotalBy.SelectedItem);
        }
    }

    protected void mvSales_ActiveViewChanged(object sender, EventArgs e)
    {
        // Only on switching to the second view (index 1) is the client-side seturl() registered to
        // run when the page loads; the "Scripturl" key keeps it to one registration per request.
        if (mvSales.ActiveViewIndex == 1)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "seturl()", true);
        }
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        mvSales.ActiveViewIndex = 0;
    }
    protected void ddlDataClause_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A RETURN data clause presets the having condition to "<0" and any other clause to ">0".
        // Setting SelectedIndex from code, as the upload does, does not raise this event, so the
        // upload relies on its Having Clause row instead.
        if (ddlDataClause.SelectedValue.ToString() == "RETURN")
        {
            txtHaving.Text = "<0";
        }
        else
        {
            txtHaving.Text = ">0";
        }

    }
    //If control name contaitns "{" or "}" than removing from datatable column name
    private void RemoveUnwantedCharacter(DataSet ds)
    {
        try
        {
            // The counts go into the class fields Colno and rowNo, which bound both loops below.
            Colno = ds.Tables[0].Columns.Count;
            rowNo = ds.Tables[0].Rows.Count;
            for (int Index1 = 0; Index1 < Colno; Index1++)
            {
                // The shared connection is opened on the first column and stays open for every
                // lookup; the finally block closes it.
                if (con.State == ConnectionState.Closed)
                    con.Open();
                string strName = "";
                strName = ds.Tables[0].Columns[Index1].ColumnName.ToString();
                int IntCase;
                int IntCount2 = 0;
                int IntCount = 0;
                //Fetch the ControlName  from the Controls master
                //This check has been added so that curly and colon bracket gets removed in the case of combined controls
                OdbcCommand cmd = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", con);
                // ODBC binds the ? placeholder by position, so the parameter's name plays no part;
                // the column's current name is looked up as a control id.
                cmd.Parameters.AddWithValue("@controlid", strName);
                string strcontrolname = (string)cmd.ExecuteScalar();
                if (strcontrolname != null)
                {
                    // The column takes the control's name when one is found, but strName still
                    // holds the old name, so any branch below that matches replaces this rename
                    // with a cleaned form of the original. A name that another column already has
                    // makes the ColumnName setter throw DuplicateNameException. That ends the
                    // whole pass in the catch, leaving later columns and all cells untouched.
                    ds.Tables[0].Columns[Index1].ColumnName = strcontrolname;
                }
                //Check if column name starts with {
                if (strName.StartsWith("{"))
                {
                    // Reached when the name starts with "{": the block up to the first "}" is cut
                    // out, so "{12}Region" gives "Region". Replace removes every copy of that
                    // block, not only the first.
                    string StrTemp = "";
                    IntCase = strName.IndexOf("}");
                    IntCount2 = strName.IndexOf("{");
                    StrTemp = strName.Substring(IntCount2, IntCase + 1 - IntCount2);
                    strName = strName.Replace(StrTemp, "");
                    ds.Tables[0].Columns[Index1].ColumnName = strName;
                }
                //Check if column name Has :{   
                if (strName.IndexOf(":{") > 0 && strName.LastIndexOf(":") == 0)
                {
                    IntCase = strName.IndexOf(":");
                    string Temp = strName.Substring(IntCase + 1);
                    strName = Temp;
                    Temp = strName.Replace(strName.Substring(strName.IndexOf(":{") + 1, 4), "");
                    strName = Temp;
                    ds.Tables[0].Columns[Index1].ColumnName = Temp;
                }
                else if (strName.IndexOf(":{") >= 0)
                {
                    // Each pass replaces the first ":{...}" block with "-" and drops a leading
                    // "-", so "A:{1}B" becomes "A-B" and ":{1}B" becomes "B".
                    string tempstr1 = "";
                    while (strName.IndexOf(":{") >= 0)
                    {
                        IntCase = strName.IndexOf("}");
                        IntCount = strName.IndexOf(":{");
                        tempstr1 = strName.Substring(IntCount, IntCase + 1 - IntCount);
                        strName = strName.Replace(tempstr1, "-");
                        if (strName.IndexOf("-") == 0)
                        {
                            IntCase = strName.IndexOf("-");
                            tempstr1 = strName.Substring(IntCase + 1);
                            strName = tempstr1;
                        }
                    }
                    // Replace strips every remaining ":" at once, so this loop ends after one
                    // pass.
                    while (strName.IndexOf(":") >= 0)
                    {
                        tempstr1 = strName.Substring(strName.IndexOf(":"), 1);
                        tempstr1 = strName.Replace(tempstr1, "");
                        strName = tempstr1;
                    }
                    ds.Tables[0].Columns[Index1].ColumnName = strName;
                }
                //Check if column name has  ":"

                else if (strName.IndexOf(":") >= 0)
                {
                    // Plain colons each become "-" and a single leading "-" is dropped, so
                    // "Region:Zone" gives "Region-Zone" and ":Zone" gives "Zone".
                    string tempstr2 = "";
                    while (strName.IndexOf(":") >= 0)
                    {
                        tempstr2 = strName.Substring(strName.IndexOf(":"), 1);
                        tempstr2 = strName.Replace(tempstr2, "-");
                        strName = tempstr2;
                    }
                    if (strName.IndexOf("-") == 0)
                    {
                        IntCase = strName.IndexOf("-");
                        tempstr2 = strName.Substring(IntCase + 1);
                        strName = tempstr2;
                    }
                    // tempstr2 equals strName on both paths by this point.
                    ds.Tables[0].Columns[Index1].ColumnName = tempstr2;
                }
            }

            // Any cell containing "{" keeps only the text after the first "}", so "{12}North"
            // gives "North". With no "}", IndexOf gives -1 and Substring(0) leaves the value
            // whole. Null cells read as empty and stay unchanged.
            for (int Index2 = 0; Index2 < rowNo; Index2++)
            {
                for (int Index3 = 0; Index3 < Colno; Index3++)
                {
                    //Replacing the data any control data inside {.. with blank space
                    string strChange = ds.Tables[0].Rows[Index2].ItemArray.GetValue(Index3).ToString();
                    if (strChange.IndexOf("{") >= 0)
                    {
                        int IntStart = strChange.IndexOf("}");
                        string TempStr = strChange.Substring(IntStart + 1);
                        strChange = TempStr;
                        ds.Tables[0].Rows[Index2][Index3] = strChange;
                    }
                }
            }
            // Session["ErrorPosition"] records how far the pass got; AcceptChanges then commits
            // the edited rows so they count as unchanged.
            Session["ErrorPosition"] = "Before AcceptChanges()";
            ds.Tables[0].AcceptChanges();
        }
        catch(Exception pe)
        {
            // Failures are only logged; the caller keeps the data set cleaned as far as the pass
            // got.
            exp.WriteToLog("SalesAnalysis.aspx.cs :RemoveUnwantedCharacter ", pe.ToString());
        }
        finally
        {
            // Closes the shared connection on every path, including after a failed lookup or
            // rename.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    protected void btnUploadCriteria_Click(object sender, EventArgs e)
    {
        // validfile gathers the outcome of every check, so all problems reach strError before the
        // final decision. bol and bol2 hold the two flags under the Output As row and decide
        // whether the report runs.
        bool validfile = true;
        bool bol = true;
        bool bol2 = false;
        string strControlName = string.Empty;
        string strControlValue = string.Empty;
        string strcontrol = string.Empty;
        string strvalue = string.Empty;
        string strquery = string.Empty;
        StringBuilder strError = new StringBuilder();
        int index = 0;
        string strFileName = string.Empty;

        string filepath = string.Empty;
        DataSet dsExceldataSet = new DataSet();
        lblDateMessage.Text = string.Empty;
        // Keyed by the order number from the sheet, so choices are replayed in ascending order
        // whatever their row order. A repeated number makes Add throw, and the import ends in the
        // outer catch.
        SortedDictionary<int, string> sdRows = new SortedDictionary<int, string>();
        SortedDictionary<int, string> sdCol = new SortedDictionary<int, string>();
        SortedDictionary<int, string> sdOrderBy = new SortedDictionary<int, string>();
        SortedDictionary<int, string> sdSubTotalBy = new SortedDictionary<int, string>();

        try
        {
            exp.WriteToLog("SalesAnalysis page, btnUploadCriteria_Click function", "Before Saving Excel to ManualExcelSheet");
            if (fuBrowseExcel.PostedFile != null)
            {
                // With a posted file, only a non-empty name with the .xlsx extension (in any case)
                // is saved, under its bare client file name. Any other extension leaves filepath
                // empty, and the import stops with the "select criteria file" message.
                if (fuBrowseExcel.PostedFile.FileName != "")
                {
                    strFileName = Path.GetFileName(fuBrowseExcel.PostedFile.FileName);
                    if (string.Equals(Path.GetExtension(strFileName), ".xlsx", StringComparison.OrdinalIgnoreCase))
                    {
                        filepath = Server.MapPath("ManualExcelSheet") + "\\" + strFileName;
                        fuBrowseExcel.PostedFile.SaveAs(filepath);
                    }
                }
            }
            else
            {
                // No posted file: the favourite's template, named from strFavId, is copied from
                // FavoriteExcelSheet over any file of the same name in ManualExcelSheet.
                strFileName = strFavId + "_SalesReport_ExcelTemplate.xlsx";
                filepath = Server.MapPath("ManualExcelSheet") + "\\" + strFileName;
                string sourceFile = Server.MapPath("FavoriteExcelSheet") + "\\" + strFileName;
                System.IO.File.Copy(sourceFile, filepath,true);
            }
       
            if (filepath != "")
            {
                // The code below expects the returned set to hold tables named Controls and
                // Criteria.
                dsExceldataSet = ReadExcelToTable(filepath); //Call function to get all excel sheet criteria return dataset

                if (dsExceldataSet.Tables.Count > 0)
                {
                    // btnReset_Click runs before anything from the file is applied; cmbOption goes
                    // to "8" and both date labels are enabled for the dates the file supplies.
                    btnReset_Click(null, null);
                    cmbOption.SelectedValue = "8";
                    lblFromDt.Enabled = true;
                    lblToDt.Enabled = true;
                    //Check the rows and column control are correct.
                    strError = strError.Append("Incorrect Input File : ");

                    // With HDR=NO every row is data, headers included. Each of F9 to F13 must hold
                    // one distinct value across the whole sheet, so a single entry in an otherwise
                    // uniform column makes two values and fails the file.
                    DataTable dtF9 = dsExceldataSet.Tables["Controls"].DefaultView.ToTable(true, "F9");
                    DataTable dtF10 = dsExceldataSet.Tables["Controls"].DefaultView.ToTable(true, "F10");
                    DataTable dtF11 = dsExceldataSet.Tables["Controls"].DefaultView.ToTable(true, "F11");
                    DataTable dtF12 = dsExceldataSet.Tables["Controls"].DefaultView.ToTable(true, "F12");
                    DataTable dtF13 = dsExceldataSet.Tables["Controls"].DefaultView.ToTable(true, "F13");
                    if (dtF9.Rows.Count > 1 || dtF10.Rows.Count > 1 || dtF11.Rows.Count > 1 || dtF12.Rows.Count > 1 || dtF13.Rows.Count > 1)
                    {
                        //Row OR Column Control Validation Fails
                        validfile = false;
                        strError = strError.Append("Row or Column Control Validation Fails.");
                    }

                    // Exactly two distinct values in F3, counted over all rows including the two
                    // the loop skips, are reported as no row control chosen; F8 is checked the
                    // same way for columns.
                    DataTable dtRow = dsExceldataSet.Tables["Controls"].DefaultView.ToTable(true, "F3");
                    if (dtRow.Rows.Count == 2)
                    {
                        strError = strError.Append("Select atleast one Row control.");
                        validfile = false;
                    }

                    DataTable dtCol = dsExceldataSet.Tables["Controls"].DefaultView.ToTable(true, "F8");
                    if (dtCol.Rows.Count == 2)
                    {
                        strError = strError.Append("Select atleast one Column control.");
                        validfile = false;
                    }

                    // Loop For Retrieving Values Of Excel Controls //
                    for (index = 2; index < dsExceldataSet.Tables["Controls"].Rows.Count; index++)
                    {
                        // Rows start at index 2. Columns 2, 3, 4 and 7 (F3, F4, F5, F8) hold order
                        // numbers for rows, order-by, sub-total and columns, and column 17 (F18)
                        // holds the list value to select. A blank or non-positive number skips
                        // that use; non-numeric text makes Convert.ToInt32 throw into the outer
                        // catch.
                        if (dsExceldataSet.Tables["Controls"].Rows[index][2].ToString().Trim() != string.Empty && Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][2].ToString()) > 0)
                        {
                            sdRows.Add(Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][2].ToString().Trim()), dsExceldataSet.Tables["Controls"].Rows[index][17].ToString().Trim());
                        }
                        if (dsExceldataSet.Tables["Controls"].Rows[index][3].ToString().Trim() != string.Empty && Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][3].ToString()) > 0)
                        {
                            sdOrderBy.Add(Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][3].ToString().Trim()), dsExceldataSet.Tables["Controls"].Rows[index][17].ToString().Trim());
                        }
                        if (dsExceldataSet.Tables["Controls"].Rows[index][4].ToString().Trim() != string.Empty && Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][4].ToString()) > 0)
                        {
                            sdSubTotalBy.Add(Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][4].ToString().Trim()), dsExceldataSet.Tables["Controls"].Rows[index][17].ToString().Trim());
                        }
                        if (dsExceldataSet.Tables["Controls"].Rows[index][7].ToString().Trim() != string.Empty && Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][7].ToString()) > 0)
                        {
                            sdCol.Add(Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][7].ToString().Trim()), dsExceldataSet.Tables["Controls"].Rows[index][17].ToString().Trim());
                        }

                        // Column 0 (F1) names the setting; for From Date and To Date, column 1
                        // (F2) carries the date text.
                        if (dsExceldataSet.Tables["Controls"].Rows[index][0].ToString().Trim() == "From Date")
                        {
                            lblFromDt.Text = dsExceldataSet.Tables["Controls"].Rows[index][1].ToString().Trim();
                        }

                        if (dsExceldataSet.Tables["Controls"].Rows[index][0].ToString().Trim() == "To Date")
                        {
                            lblToDt.Text = dsExceldataSet.Tables["Controls"].Rows[index][1].ToString().Trim();
                        }

                        if (dsExceldataSet.Tables["Controls"].Rows[index][0].ToString().Trim() == "Consider")
                        {
                            // Consider: F17 is one-based while the list values are zero-based, so
                            // 2 selects "1". The next row's F17 sets chkOrderBy, and ++index moves
                            // past that row so the loop does not treat it as a setting row.
                            int selval = Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][16].ToString().Trim()) - 1;
                            //Setting the selected value of transaction wise on ddlInvTP
                            ddlInvTP.SelectedValue = Convert.ToString(selval);
                            chkOrderBy.Checked = Convert.ToBoolean(dsExceldataSet.Tables["Controls"].Rows[++index][16].ToString().Trim().ToLower());
                        }

                        if (dsExceldataSet.Tables["Controls"].Rows[index][0].ToString().Trim() == "Output In")
                        {
                            ddlValueQty.SelectedValue = dsExceldataSet.Tables["Controls"].Rows[index][17].ToString().Trim();
                        }

                        if (dsExceldataSet.Tables["Controls"].Rows[index][0].ToString().Trim() == "Data Clause")
                        {
                            // Data Clause is one-based in the sheet and zero-based in
                            // SelectedIndex, so 1 picks the first clause.
                            int dindx =Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][16].ToString().Trim());
                            ddlDataClause.SelectedIndex = dindx-1;
                        }

                        if (dsExceldataSet.Tables["Controls"].Rows[index][0].ToString().Trim() == "Having Clause" && dsExceldataSet.Tables["Controls"].Rows[index][16].ToString().Trim() != "")
                        {
                            // Applied only when the sheet gives a value; otherwise txtHaving stays
                            // as it was.
                            txtHaving.Text = dsExceldataSet.Tables["Controls"].Rows[index][16].ToString().Trim();
                        }

                        if (dsExceldataSet.Tables["Controls"].Rows[index][0].ToString().Trim() == "Top Clause" && dsExceldataSet.Tables["Controls"].Rows[index][16].ToString().Trim() != "" && Convert.ToInt32(dsExceldataSet.Tables["Controls"].Rows[index][16].ToString().Trim()) > 0)
                        {
                            // Top Clause must be a positive number to reach TextBox7; blank or 0
                            // leaves the box as it was.
                            TextBox7.Text = dsExceldataSet.Tables["Controls"].Rows[index][16].ToString().Trim();
                        }

                        if (dsExceldataSet.Tables["Controls"].Rows[index][0].ToString().Trim() == "Transfer")
                        {
                            ddlTransfer.SelectedValue = dsExceldataSet.Tables["Controls"].Rows[index][16].ToString().Trim();
                        }

                        if (dsExceldataSet.Tables["Controls"].Rows[index][0].ToString().Trim() == "Active")
                        {
                            // Active is followed by three flag rows. The first two are consumed
                            // through ++index; the third is read at index + 1 without advancing,
                            // so the loop visits that row again next and checks its label.
                            // Convert.ToBoolean accepts only true or false text and throws on
                            // anything else.
                            ddlActive.SelectedValue = dsExceldataSet.Tables["Controls"].Rows[index][16].ToString().Trim();
                            chkAdditionalDetails.Checked = Convert.ToBoolean(dsExceldataSet.Tables["Controls"].Rows[++index][16].ToString().Trim().ToLower());
                            chkIncludeDateValidation.Checked = Convert.ToBoolean(dsExceldataSet.Tables["Controls"].Rows[++index][16].ToString().Trim().ToLower());
                            chkIncludePromotion.Checked = Convert.ToBoolean(dsExceldataSet.Tables["Controls"].Rows[index + 1][16].ToString().Trim().ToLower());
                        }

                        if (dsExceldataSet.Tables["Controls"].Rows[index][0].ToString().Trim() == "Output As")
                        {
                            // The two rows after Output As carry the flags; anything but FALSE (in
                            // any case, untrimmed) counts as true. The index is not advanced, so
                            // those rows are also visited as ordinary rows.
                            if (dsExceldataSet.Tables["Controls"].Rows[index + 1][16].ToString().ToUpper() == "FALSE")
                            {
                                bol = false;
                            }
                            else
                            {
                                bol = true;
                            }

                            if (dsExceldataSet.Tables["Controls"].Rows[index + 2][16].ToString().ToUpper() == "FALSE")
                            {
                                bol2 = false;
                            }
                            else
                            {
                                bol2 = true;
                            }
                        }
                    }
                    
                    // Added ROW and Columns for Display
                    foreach (KeyValuePair<int, string> pair in sdRows)
                    {
                        // Each choice is replayed through the same handler a user's click would
                        // run, in ascending order number. A value missing from lstGroup makes the
                        // SelectedValue assignment throw into the outer catch.
                        lstGroup.SelectedValue = pair.Value;
                        btnAddRows_Click(null, null);
                    }
                    foreach (KeyValuePair<int, string> pair in sdCol)
                    {
                        lstGroup.SelectedValue = pair.Value;
                        btnAddCol_Click(null, null);
                    }
                    foreach (KeyValuePair<int, string> pair in sdOrderBy)
                    {
                        // Order-by and sub-total choices are selected in lstRows, so they only
                        // work after the row loop above has filled it.
                        lstRows.SelectedValue = pair.Value;
                        btnOrderBy_Click(null, null);
                    }
                    foreach (KeyValuePair<int, string> pair in sdSubTotalBy)
                    {
                        lstRows.SelectedValue = pair.Value;
                        btnSubTotalBy_Click(null, null);
                    }

                    #region APPLY EXCEL CRITERIA ON SALES ANALYSIS

                    /////////Retrieve From and To Dates and Validate
                    bool FromDt = true, ToDt = true;
                    // Eleven characters matches dd-MMM-yyyy with a two-digit day; every other
                    // length is tried as d-MMM-yyyy.
                    if (lblFromDt.Text.Length == 11)
                    {
                        FromDt = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");

                    }
                    else
                    {
                        FromDt = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                    }

                    if (lblToDt.Text.Length == 11)
                    {
                        ToDt = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        ToDt = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                    }

                    if (FromDt == false || ToDt == false)
                    {
                        strError = strError.Append("Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                        validfile = false;
                    }
                    /////////End- Retrieve From and To Dates and Validate
                    dsExceldataSet.Tables["Criteria"].Columns.Add("Valid", Type.GetType("System.String")); // Add Column
                    dsExceldataSet.Tables["Criteria"].Columns.Add("ControlId", Type.GetType("System.String")); // Add Column
                    dsExceldataSet.Tables["Criteria"].Columns.Add("Name", Type.GetType("System.String")); // Add Column
                    dsExceldataSet.Tables["Criteria"].Columns.Add("RejectReason", Type.GetType("System.String"));

                    for (index = 1; index < dsExceldataSet.Tables["Criteria"].Rows.Count; index++)
                    {
                        // Criteria rows start at index 1; column 0 is the control name,
                        // upper-cased before the lookup, and column 1 is its value.
                        strControlName = dsExceldataSet.Tables["Criteria"].Rows[index][0].ToString().Trim().ToUpper();
                        strControlValue = dsExceldataSet.Tables["Criteria"].Rows[index][1].ToString().Trim();
                        // Single quotes are doubled so that a name like A'B stays inside one
                        // string literal.
                        strquery = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME='" + strControlName.Replace("'", "''") + "'";

                        // Get Value of Id from Controls master table
                        strcontrol = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strquery);

                        // An empty result means no control of that name. The row is marked and the
                        // file fails, but the loop goes on so every bad row is reported.
                        if (strcontrol == "")
                        {
                            dsExceldataSet.Tables["Criteria"].Rows[index]["Valid"] = "FALSE";
                            dsExceldataSet.Tables["Criteria"].Rows[index]["RejectReason"] = "Invalid Control Name";
                            strError = strError.Append("Invalid Control Name " + strControlName + " in Criteria Sheet.");
                            validfile = false;
                        }
                        else
                            if (ddlCriteria.Items.FindByValue(strcontrol) != null)
                            {

                                // The control id must also be one of ddlCriteria's values. An
                                // empty result from FindNameById rejects the value; otherwise the
                                // text is split at ':' into the value to store and the name to
                                // show, so "12:North" stores 12 and shows North. Anything after a
                                // second ':' is dropped.
                                strvalue = FindNameById(strcontrol, strControlValue);
                                if (strvalue != "")
                                {
                                    string[] s = strvalue.Split(':');
                                    strControlValue = s[0].ToString();
                                    strvalue = s[1].ToString();
                                    dsExceldataSet.Tables["Criteria"].Rows[index]["Valid"] = "TRUE";
                                    dsExceldataSet.Tables["Criteria"].Rows[index]["ControlId"] = strcontrol;
                                    dsExceldataSet.Tables["Criteria"].Rows[index]["Name"] = strvalue;

                                    // Added the record in critearea list
                                    lstCriteria.Items.Add(strControlName + ":  " + strvalue);

                                    // Added in session //
                                    dataTable = (DataTable)Session["grpList"];
                                    DataRow row = dataTable.NewRow();
                                    row["GroupID"] = strcontrol;
                                    row["Name"] = strControlName + ":  " + strvalue;
                                    row["id"] = strControlValue.Replace("'", "");
                                    dataTable.Rows.Add(row);
                                    Session["grpList"] = dataTable;

                                }
                                else
                                {
                                    dsExceldataSet.Tables["Criteria"].Rows[index]["Valid"] = "FALSE";
                                    dsExceldataSet.Tables["Criteria"].Rows[index]["RejectReason"] = "Invalid Control Value " + strControlName;
                                    strError = strError.Append("Invalid " + strControlName + ":" + strControlValue + " in Criteria Sheet.");
                                    validfile = false;
                                }
                            }
                            else
                            {
                                // A known control that ddlCriteria does not offer is rejected as
                                // well.
                                dsExceldataSet.Tables["Criteria"].Rows[index]["Valid"] = "FALSE";
                                dsExceldataSet.Tables["Criteria"].Rows[index]["RejectReason"] = "Invalid Criteria Control";
                                strError = strError.Append(strControlName + " control invalid in criteria");
                                validfile = false;
                            }
                    }
                    #endregion
                   


                    // Only a file that passed every check goes further; otherwise the gathered
                    // messages are shown and btnReset_Click runs again.
                    if (validfile == true)
                    {
                        exp.WriteToLog("SalesAnalysis page, btnUploadCriteria_Click function", "Valid file");
                        // The report runs only when the first Output As flag is not FALSE and the
                        // second is FALSE; a sheet without an Output As row keeps the defaults
                        // (true, false) and so runs it.
                        if (bol == true && bol2 == false)
                        {
                            btnGenrate_Click(null, null);
                        }

                    }
                    else
                    {
                        lblDateMessage.Text = strError.ToString();
                        btnReset_Click(null, null);

                    }

                }
            }
            else
            {
                // Reached when no path was set: a posted file with an empty name or without the
                // .xlsx extension.
                lblDateMessage.Text = "Please select criteria file.";
            }

        }
        catch (Exception ex)
        {
            // Any exception in the import, whether from the workbook, a conversion or a list
            // selection, ends here with only its message logged.
            exp.WriteToLog("Sales Analysis page, btnUploadCriteria_Click ", ex.Message);
            lblDateMessage.Text = "Error While importing Criteria file";
        }
    }

    // Retrun Excel SHeet Data in Dataset //

    private DataSet ReadExcelToTable(string path)
    {
        string query = string.Empty;
        DataSet ds = null;
        string SheetName;
        OleDbDataAdapter adap;
        DataSet excelSheets = new DataSet();


        // Runs before the try, so a failure here (already logged inside SaveAsExcel) reaches the
        // caller without a second log line.
        SaveAsExcel(path); //Save the Excel
        try
        {
            string extension = Path.GetExtension(path);

            string conn = string.Empty;

            OleDbConnectionStringBuilder connBuilder = new OleDbConnectionStringBuilder();
            connBuilder.Provider = "Microsoft.ACE.OLEDB.12.0";
            connBuilder.DataSource = path;
            // HDR=NO treats the first row as data and names the columns F1, F2 and so on, which
            // the caller relies on; IMEX=1 reads mixed-type columns as text.
            connBuilder["Extended Properties"] = "Excel 12.0 Xml;HDR=NO;IMEX=1";
            conn = connBuilder.ConnectionString;



            using (OleDbConnection connExcel = new OleDbConnection(conn))
            {

                if (connExcel.State == System.Data.ConnectionState.Open)
                {
                    connExcel.Close();
                }
                connExcel.Open();

                // The Tables schema filtered to type "Table" lists the worksheets; column 2 is
                // TABLE_NAME, a sheet name ending in "$".
                DataTable dtSchema = connExcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });

                for (int i = 0; i < dtSchema.Rows.Count; i++)
                {
                    SheetName = (string)dtSchema.Rows[i][2];//Gets Sheet Name
                    query = string.Format("SELECT * FROM [{0}]", SheetName);

                    // Each adapter opens its own connection from the string. Fill adds the sheet
                    // as a table named "Table", which is renamed at once (so "Controls$" becomes
                    // "Controls"). The next sheet's Fill therefore creates a new table instead of
                    // adding its rows to this one.
                    adap = new OleDbDataAdapter(query, conn);
                    adap.Fill(excelSheets);

                    //Renames the table Name to a WorkSheet Name
                    excelSheets.Tables[i].TableName = SheetName.Replace("$", "");
                }

                ds = excelSheets;

            }
        }
        catch (Exception ex)
        {
            // Logged and rethrown, so the import's catch shows its own error text.
            exp.WriteToLog("Sales Analysis page, ReadExcelToTable function", ex.Message);
            throw;
        }

        return ds;
    }

    /// <summary>
    /// Opens the workbook in a new Excel instance, makes its Data sheet visible and saves it back
    /// to the same path in the Open XML (.xlsx) format before the provider reads it.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        exp.WriteToLog("SalesAnalysis page, btnUploadCriteria_Click function,SaveAsExcel", "Inside SaveAsExcel");
        // Open the file as a Workbook //
        try
        {
            // Create a new Excel application and open the file. //
            Excel.Application excelApp = new Excel.Application();

            excelApp.SheetsInNewWorkbook = 1;

            Excel.Workbook FileWorkBook =
                excelApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // Alerts are off so that saving over the file just opened does not wait on Excel's
            // overwrite prompt; they are turned back on before closing.
            excelApp.DisplayAlerts = false;

            // Access the Data sheet, and use the Interop methods. 
            Excel.Worksheet workSheet =
                ((Excel.Worksheet)FileWorkBook.Sheets["Data"]);
            // Sheets["Data"] must exist; a workbook without that sheet throws here and the upload
            // fails.
            workSheet.Visible = Excel.XlSheetVisibility.xlSheetVisible;

            // Save the workbook.
            FileWorkBook.SaveAs(strFilePath,
                Excel.XlFileFormat.xlOpenXMLWorkbook,
                Type.Missing, Type.Missing, false, false,
                Excel.XlSaveAsAccessMode.xlNoChange,
                Excel.XlSaveConflictResolution.xlUserResolution,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            excelApp.DisplayAlerts = true;

            // Closing with SaveChanges true saves to the same path once more, before all workbooks
            // close and Excel quits.
            FileWorkBook.Close(true, strFilePath, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();
            exp.WriteToLog("SalesAnalysis page, btnUploadCriteria_Click function,SaveAsExcel", "After SaveAsExcel");          
          
        }
        catch (Exception ex)
        {
            // Logged and rethrown to ReadExcelToTable's caller.
            exp.WriteToLog("Sales Analysis page, SaveAsExcel function", ex.Message);
            throw;
        }

    }
}
