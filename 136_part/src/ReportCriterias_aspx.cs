/*
 * Imports saved report criteria from an uploaded workbook and replays them onto the page's
 * selection controls. The upload handler saves the file under a random name. ReadExcelToTable has
 * SaveAsExcel rewrite it through Excel, then loads every sheet into a DataSet table named after
 * that sheet. The "Controls" sheet drives row, column, order-by and subtotal selections and the
 * option controls. The "Criteria" sheet is checked row by row against REPORTCONTROLMASTER and
 * FindNameById, and accepted entries are appended to the grpList table kept in Session. If no
 * check fails, the page generates or exports the report; otherwise it shows the collected messages
 * and resets, while RemoveUnwantedCharacter separately renames result columns for display.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;

public partial class ReportCriterias : System.Web.UI.Page
{
    private DataSet ds = new DataSet();
    private DataTable dtUserCust = new DataTable();
    private DataTable dtUserDiv = new DataTable();
    private string strSelDivision = "";
    private string strSelUserArea = "";
    private string strSelUserDivision = "";

    /// <summary>
    /// Runs the scalar lookups below against the ConnectionString app setting; an empty string
    /// result is treated as "not found" throughout.
    /// </summary>
    private GenClass genObj = new GenClass();
    private DataTable dt = new DataTable();
    /// <summary>
    /// Report instance used here only for date validation of the imported From and To dates.
    /// </summary>
    private Report Move = new Report();
    private AreaTree areaObj = new AreaTree();
    private string areaViewId = "";
    /// <summary>
    /// Working copy of the Session["grpList"] table while criteria rows are appended; it is written
    /// back to Session after each row.
    /// </summary>
    private DataTable dataTable = new DataTable();
    private DataTable newDataTable = new DataTable();

    private DataTable dtItem = new DataTable();
    private DataTable dtCustArea = new DataTable();
    private DataTable dtDistArea = new DataTable();
    private DataTable dtAreaLevel = new DataTable();
    private DataTable dtUsermst = new DataTable();
    private DataTable dtCustomermst = new DataTable();
    private DataTable dtDefaultDist = new DataTable();
    private DataTable dtFirmName = new DataTable();
    private DataTable dtArea = new DataTable();
    private DataTable dtCity = new DataTable();
    private DataTable dtDistrict = new DataTable();
    private DataTable dtCountry = new DataTable();
    private DataTable dtState = new DataTable();
    private DataTable dtSubzone = new DataTable();
    private DataTable dtZone = new DataTable();
    private DataTable dtManager = new DataTable();
    private DataTable dtDistGroup = new DataTable();
    private DataTable dtUOM = new DataTable();
    private DataTable dtDistBranch = new DataTable();
    private DataTable dtCustBranch = new DataTable();
    private DataTable dtSurgeon = new DataTable();
    private DataTable dtProductTree = new DataTable();
    private DataTable dtRoute = new DataTable();
    private DataTable dtDistERPCode = new DataTable();
    private DataTable dtDistERPCodeValid = new DataTable();
    private DataTable dtItemAlias = new DataTable();
    private DataTable dtDistValid = new DataTable();
    private DataTable dtDivisionValid = new DataTable();
    private DataTable dtYear = new DataTable();
    private DataTable dtMonth = new DataTable();
    private DataTable dtDay = new DataTable();

    private DataTable dtCompanyMaster = new DataTable();

    private GenClass insertStamp = new GenClass();

    private string tempRowGroup = "";
    private string tempColGroup = "";
    private string tempRowGroup1 = "";
    private string tempColGroup1 = "";
    /// <summary>
    /// Used for logging in every catch block of this page.
    /// </summary>
    private Export exp = new Export();

    string isContain = "";
    private string errorMsg = "";
    GenClass objGen = new GenClass();
    Report rpt = new Report();


    /// <summary>
    /// Renames the columns of the first table in place: first to the control name found in
    /// Reportcontrolmaster, then, when the original name carries "{...}" or ":" markers, to a
    /// cleaned form. Errors are logged and swallowed, so a failure leaves the columns processed so
    /// far renamed and the rest untouched.
    /// </summary>
    private void RemoveUnwantedCharacter(DataSet ds)
    {
        try
        {
            // Colno and rowNo are set from the first table only; other tables in the DataSet are
            // ignored.
            Colno = ds.Tables[0].Columns.Count;
            rowNo = ds.Tables[0].Rows.Count;
            string strColName = "";

            /*********************************************************************/
            for (int i = 0; i < Colno; i++)
            {
                // The shared connection is opened on the first pass only and stays open for the
                // rest of the loop; the finally block closes it.
                if (con.State.ToString() == "Closed")
                {
                    con.Open();
                }

                strColName = ds.Tables[0].Columns[i].ColumnName.ToString();
                int m1 = 0;
                int n1 = 0;
                // ODBC parameters are positional, so the "?" is bound by order and the
                // "@controlid" name has no effect.
                OdbcCommand cmd = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", con);
                cmd.Parameters.AddWithValue("@controlid", strColName);
                string strUpdColName = (string)cmd.ExecuteScalar();

                // ExecuteScalar gives null when no row matches, in which case the column keeps its
                // name for now.
                if (strUpdColName != null)
                {
                    ds.Tables[0].Columns[i].ColumnName = strUpdColName;
                }


                // The checks below test strColName, which still holds the original name, so any
                // rename they make replaces the Reportcontrolmaster name set just above.
                if (strColName.StartsWith("{"))
                {
                    string str = "";
                    m1 = strColName.IndexOf("}");
                    n1 = strColName.IndexOf("{");

                    // The text from the first "{" (position 0 here) through the first "}" is
                    // removed wherever it occurs, e.g. "{1}Sales" becomes "Sales".
                    str = strColName.Substring(n1, (m1 + 1) - n1);
                    strColName = strColName.Replace(str, "");
                    ds.Tables[0].Columns[i].ColumnName = strColName;
                }

                if ((strColName.IndexOf(":{") > 0) && (strColName.LastIndexOf(":") == 0))
                {
                    m1 = strColName.IndexOf(":");
                    string tempStr = strColName.Substring(m1 + 1);
                    strColName = tempStr;
                    tempStr = strColName.Replace(strColName.Substring(strColName.IndexOf(":{") + 1, 4), "");
                    strColName = tempStr;
                    ds.Tables[0].Columns[i].ColumnName = tempStr;
                }
                else
                    if (strColName.IndexOf(":{") >= 0)
                    {
                        string str = "";
                        while (strColName.IndexOf(":{") >= 0)
                        {
                            m1 = strColName.IndexOf("}");
                            n1 = strColName.IndexOf(":{");
                            str = strColName.Substring(n1, (m1 + 1) - n1);
                            strColName = strColName.Replace(str, "-");
                            // A name that began with the segment, such as ":{12}Val", would become
                            // "-Val", so the leading dash is dropped to give "Val".
                            if (strColName.IndexOf("-") == 0)
                            {
                                m1 = strColName.IndexOf("-");
                                str = strColName.Substring(m1 + 1);
                                strColName = str;
                            }
                        }
                        // Any colons left outside braces are removed, not dashed: "A:{1}B:C"
                        // becomes "A-B:C" after the first loop and "A-BC" here.
                        while (strColName.IndexOf(":") >= 0)
                        {
                            str = strColName.Substring(strColName.IndexOf(":"), 1);
                            str = strColName.Replace(str, "");
                            strColName = str;
                        }
                        ds.Tables[0].Columns[i].ColumnName = strColName;
                    }
                    else
                        if (strColName.IndexOf(":") >= 0)
                        {
                            string str = "";
                            while (strColName.IndexOf(":") >= 0)
                            {
                                str = strColName.Substring(strColName.IndexOf(":"), 1);
                                str = strColName.Replace(str, "-");
                                strColName = str;
                            }
                            // Only one leading dash is stripped, so ":Sales" ends as "Sales",
                            // while "::Sales" would end as "-Sales".
                            if (strColName.IndexOf("-") == 0)
                            {
                                m1 = strColName.IndexOf("-");
                                str = strColName.Substring(m1 + 1);
                                strColName = str;
                            }
                            // str equals strColName here in both paths, because the loop assigns
                            // str before copying it into strColName.
                            ds.Tables[0].Columns[i].ColumnName = str;
                        }
            }
            /********************************************************/
            Session["ErrorPosition"] = "Before AcceptChanges()";
            // Session["ErrorPosition"] records that the renaming loop finished before the changes
            // are committed.
            ds.Tables[0].AcceptChanges();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :RemoveUnwantedCharacter ", ex.ToString());
        }
        finally
        {
            // Runs whether or not the rename succeeded, so the connection opened in the loop is
            // not left open.
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }


    /// <summary>
    /// Loads a criteria workbook and applies it to the page in three passes: option and ordering
    /// rows from "Controls", replay of row, column, order and subtotal selections through the
    /// existing button handlers, then validation of every "Criteria" row. Messages accumulate in
    /// exMsg, and any exception, including a bad number, a duplicate sequence or a list value that
    /// is not present, ends in the generic import error label.
    /// </summary>
    protected void btnUploadCriteria_Click(object sender, EventArgs e)
    {
        bool validRowCol = true;
        bool validDetails = true;
        bool chkValue = false;
        string controlId = string.Empty;
        string ControlName = string.Empty;
        string controlValue = string.Empty;
        string controlValue_fullname = string.Empty;
        string ControlValueOnly = string.Empty;
        StringBuilder exMsg = new StringBuilder();
        int iIndex = 0;
        string fileNamecri = string.Empty;
        string destinationFile = string.Empty;
        DataSet dsCriteria = new DataSet();
        lblDateMessage.Text = string.Empty;

        // Sorted by the sequence number read from the sheet, so selections are replayed in
        // ascending order no matter which row they came from; Add throws on a repeated number, and
        // that exception reaches the catch.
        SortedDictionary<int, string> GroupId = new SortedDictionary<int, string>();
        SortedDictionary<int, string> orderColId = new SortedDictionary<int, string>();
        SortedDictionary<int, string> orderRowId = new SortedDictionary<int, string>();
        SortedDictionary<int, string> subtotalColId = new SortedDictionary<int, string>();

        try
        {
            if (fuBrowseExcel.PostedFile.FileName != "")
            {
                fileNamecri = Path.GetFileName(fuBrowseExcel.PostedFile.FileName);
                string fileExtension = Path.GetExtension(fileNamecri).ToLowerInvariant();
                // The extension is lowercased first, so ".XLSX" passes; any other type stops here
                // with the same message as an empty upload.
                if (fileExtension != ".xls" && fileExtension != ".xlsx" && fileExtension != ".xlsm" && fileExtension != ".xlsb")
                {
                    lblDateMessage.Text = "Please select criteria file.";
                    return;
                }
                // The "N" format gives 32 hex digits with no dashes, so each upload gets its own
                // file name and the user's file name is only used for its extension.
                destinationFile = Server.MapPath("ManualExcelSheet") + "\\" + Guid.NewGuid().ToString("N") + fileExtension;
                fuBrowseExcel.PostedFile.SaveAs(destinationFile);
                dsCriteria = ReadExcelToTable(destinationFile);
                if (dsCriteria.Tables.Count > 0)
                {
                    // The page is cleared before the imported settings are applied, so earlier
                    // selections do not mix with the file's.
                    btnReset_Click(null, null);
                    cmbOption.SelectedValue = "8";
                    lblFromDt.Enabled = true;
                    lblToDt.Enabled = true;
                    exMsg = exMsg.Append("Incorrect Input File : ");

                    //Check incorrect number row/col controls.
                    DataTable resCnt = dsCriteria.Tables["Controls"].DefaultView.ToTable(true, "F9");
                    DataTable rowCnt = dsCriteria.Tables["Controls"].DefaultView.ToTable(true, "F10");
                    DataTable dataCnt = dsCriteria.Tables["Controls"].DefaultView.ToTable(true, "F11");
                    DataTable cnfCnt = dsCriteria.Tables["Controls"].DefaultView.ToTable(true, "F12");
                    DataTable colCnt = dsCriteria.Tables["Controls"].DefaultView.ToTable(true, "F13");
                    // With HDR=NO the provider names columns F1, F2 and so on, and ToTable(true,
                    // ...) keeps distinct values, so each of F9 to F13 must hold a single value
                    // across all rows, header rows included.
                    if (resCnt.Rows.Count > 1 || rowCnt.Rows.Count > 1 || dataCnt.Rows.Count > 1 || cnfCnt.Rows.Count > 1 || colCnt.Rows.Count > 1)
                    {
                        validRowCol = false;
                        exMsg = exMsg.Append("Row or Column Control Validation Fails.");
                    }

                    DataTable rowValid = dsCriteria.Tables["Controls"].DefaultView.ToTable(true, "F3");
                    // Exactly two distinct values in F3 (or in F8 below) rejects the file with the
                    // "at least one" message.
                    if (rowValid.Rows.Count == 2)
                    {
                        exMsg = exMsg.Append("Select atleast one Row control.");
                        validRowCol = false;
                    }

                    DataTable colValid = dsCriteria.Tables["Controls"].DefaultView.ToTable(true, "F8");
                    if (colValid.Rows.Count == 2)
                    {
                        exMsg = exMsg.Append("Select atleast one Column control.");
                        validRowCol = false;
                    }
                    // Rows 0 and 1 are skipped because HDR=NO brings them in as data.
                    for (iIndex = 2; iIndex < dsCriteria.Tables["Controls"].Rows.Count; iIndex++)
                    {

                        // The Trim check only skips blank cells; a non-numeric cell makes
                        // Convert.ToInt32 throw. Column 17 holds the value later selected in the
                        // list boxes.
                        if (dsCriteria.Tables["Controls"].Rows[iIndex][2].ToString().Trim() != string.Empty && Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][2].ToString()) > 0)
                            GroupId.Add(Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][2].ToString().Trim()), dsCriteria.Tables["Controls"].Rows[iIndex][17].ToString().Trim());
                        if (dsCriteria.Tables["Controls"].Rows[iIndex][3].ToString().Trim() != string.Empty && Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][3].ToString()) > 0)
                            orderRowId.Add(Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][3].ToString().Trim()), dsCriteria.Tables["Controls"].Rows[iIndex][17].ToString().Trim());
                        if (dsCriteria.Tables["Controls"].Rows[iIndex][4].ToString().Trim() != string.Empty && Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][4].ToString()) > 0)
                            subtotalColId.Add(Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][4].ToString().Trim()), dsCriteria.Tables["Controls"].Rows[iIndex][17].ToString().Trim());
                        if (dsCriteria.Tables["Controls"].Rows[iIndex][7].ToString().Trim() != string.Empty && Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][7].ToString()) > 0)
                            orderColId.Add(Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][7].ToString().Trim()), dsCriteria.Tables["Controls"].Rows[iIndex][17].ToString().Trim());
                        if (dsCriteria.Tables["Controls"].Rows[iIndex][0].ToString().Trim() == "From Date")
                        {
                            lblFromDt.Text = dsCriteria.Tables["Controls"].Rows[iIndex][1].ToString().Trim();
                        }
                        if (dsCriteria.Tables["Controls"].Rows[iIndex][0].ToString().Trim() == "To Date")
                        {
                            lblToDt.Text = dsCriteria.Tables["Controls"].Rows[iIndex][1].ToString().Trim();
                        }

                        if (dsCriteria.Tables["Controls"].Rows[iIndex][0].ToString().Trim() == "Consider")
                        {
                            // The sheet value is stored one higher than the dropdown value, e.g. 3
                            // selects "2".
                            int tmpC = Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][16].ToString().Trim());
                            ddlInvTP.SelectedValue = Convert.ToString(tmpC - 1);
                            // The next row's column 16 must parse as "true" or "false" after
                            // lowercasing, and iIndex is advanced so that row is not read again as
                            // a label.
                            chkOrderBy.Checked = Convert.ToBoolean(dsCriteria.Tables["Controls"].Rows[iIndex + 1][16].ToString().Trim().ToLower());
                            iIndex++;
                        }

                        if (dsCriteria.Tables["Controls"].Rows[iIndex][0].ToString().Trim() == "Output In")
                            ddlValueQty.SelectedValue = dsCriteria.Tables["Controls"].Rows[iIndex][17].ToString().Trim();

                        if (dsCriteria.Tables["Controls"].Rows[iIndex][0].ToString().Trim() == "Data Clause")
                        {
                            int tmpC = Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][16].ToString().Trim());
                            // The value is treated as 1-based, so 1 selects the first item.
                            ddlDataClause.SelectedIndex = tmpC - 1;
                        }

                        if ((dsCriteria.Tables["Controls"].Rows[iIndex][0].ToString().Trim() == "Having Clause") && (dsCriteria.Tables["Controls"].Rows[iIndex][16].ToString().Trim() != ""))
                            txtHaving.Text = dsCriteria.Tables["Controls"].Rows[iIndex][16].ToString().Trim();
                        // Blank or non-positive values leave TextBox7 unchanged; a non-numeric
                        // value throws.
                        if ((dsCriteria.Tables["Controls"].Rows[iIndex][0].ToString().Trim() == "Top Clause") && (dsCriteria.Tables["Controls"].Rows[iIndex][16].ToString().Trim() != "") && (Convert.ToInt32(dsCriteria.Tables["Controls"].Rows[iIndex][16].ToString().Trim()) > 0))
                            TextBox7.Text = dsCriteria.Tables["Controls"].Rows[iIndex][16].ToString().Trim();

                        if (dsCriteria.Tables["Controls"].Rows[iIndex][0].ToString().Trim() == "Transfer")
                            ddlTransfer.SelectedValue = dsCriteria.Tables["Controls"].Rows[iIndex][16].ToString().Trim();

                        if (dsCriteria.Tables["Controls"].Rows[iIndex][0].ToString().Trim() == "Active")
                        {
                            ddlActive.SelectedValue = dsCriteria.Tables["Controls"].Rows[iIndex][16].ToString().Trim();
                            // Three following rows are read but iIndex moves on by only two, so
                            // the loop's own increment lands on the third of them and checks it as
                            // a label row too.
                            chkAdditionalDetails.Checked = Convert.ToBoolean(dsCriteria.Tables["Controls"].Rows[iIndex + 1][16].ToString().Trim().ToLower());
                            chkIncludeDateValidation.Checked = Convert.ToBoolean(dsCriteria.Tables["Controls"].Rows[iIndex + 2][16].ToString().Trim().ToLower());
                            chkIncludePromotion.Checked = Convert.ToBoolean(dsCriteria.Tables["Controls"].Rows[iIndex + 3][16].ToString().Trim().ToLower());
                            iIndex += 2;
                        }
                        if (dsCriteria.Tables["Controls"].Rows[iIndex][0].ToString().Trim() == "Output As")
                        {
                            // The two rows after "Output As" set the output flags; only a
                            // case-insensitive "FALSE" turns a flag off, and any other text turns
                            // it on.
                            if (dsCriteria.Tables["Controls"].Rows[iIndex + 1][16].ToString().ToUpper() == "FALSE")
                                validDetails = false;
                            else
                                validDetails = true;

                            if (dsCriteria.Tables["Controls"].Rows[iIndex + 2][16].ToString().ToUpper() == "FALSE")
                                chkValue = false;
                            else
                                chkValue = true;
                        }
                    }

                    // Rows and columns are added from lstGroup first; the order-by and subtotal
                    // passes then select from lstRows. Setting SelectedValue to a value the list
                    // lacks throws, which aborts the import.
                    foreach (KeyValuePair<int, string> kvp in GroupId)
                    {
                        lstGroup.SelectedValue = kvp.Value;
                        btnAddRows_Click(null, null);
                    }
                    foreach (KeyValuePair<int, string> kvp in orderColId)
                    {
                        lstGroup.SelectedValue = kvp.Value;
                        btnAddCol_Click(null, null);
                    }
                    foreach (KeyValuePair<int, string> kvp in orderRowId)
                    {
                        lstRows.SelectedValue = kvp.Value;
                        btnOrderBy_Click(null, null);
                    }
                    foreach (KeyValuePair<int, string> kvp in subtotalColId)
                    {
                        lstRows.SelectedValue = kvp.Value;
                        btnSubTotalBy_Click(null, null);
                    }
                    
					//Check Date format validation
                    bool validFrom = true;
                    bool validTo = true;

                    // A two-digit day gives 2+1+3+1+4 = 11 characters, so length 11 uses
                    // "dd-MMM-yyyy" and any other length is tried as "d-MMM-yyyy".
                    if (lblFromDt.Text.Length == 11)
                        validFrom = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                    else
                        validFrom = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");

                    if (lblToDt.Text.Length == 11)
                        validTo = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                    else
                        validTo = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                    if (!validFrom || !validTo)
                    {
                        exMsg = exMsg.Append("Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                        validRowCol = false;
                    }

                    // These columns are filled per row below with the validation outcome; they
                    // stay in memory and are not written back to the file.
                    dsCriteria.Tables["Criteria"].Columns.Add("Valid", typeof(string));
                    dsCriteria.Tables["Criteria"].Columns.Add("ControlId", typeof(string));
                    dsCriteria.Tables["Criteria"].Columns.Add("Name", typeof(string));
                    dsCriteria.Tables["Criteria"].Columns.Add("RejectReason", typeof(string));

                    // Row 0 is skipped because it is the header row under HDR=NO.
                    for (iIndex = 1; iIndex < dsCriteria.Tables["Criteria"].Rows.Count; iIndex++)
                    {
                        ControlName = dsCriteria.Tables["Criteria"].Rows[iIndex][0].ToString().Trim().ToUpper();
                        ControlValueOnly = dsCriteria.Tables["Criteria"].Rows[iIndex][1].ToString().Trim();
                        // Column 0 is uppercased and its quotes doubled before being matched
                        // against CONTROLNAME to get the control id.
                        string sSql = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME='" + ControlName.Replace("'", "''") + "'";
                        controlId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sSql);
                        if (controlId == "")
                        {
                            dsCriteria.Tables["Criteria"].Rows[iIndex]["Valid"] = "FALSE";
                            dsCriteria.Tables["Criteria"].Rows[iIndex]["RejectReason"] = "Invalid Control Name";
                            exMsg = exMsg.Append("Invalid Control Name " + ControlName + " in Criteria Sheet.");
                            validRowCol = false;
                        }
                        else
                            if (ddlCriteria.Items.FindByValue(controlId) != null)
                            {
                                // The control id, not the display name, is passed in; a non-empty
                                // result has the form "id:name".
                                controlValue_fullname = FindNameById(controlId, ControlValueOnly);

                                if (controlValue_fullname != "")
                                {
                                    // Only the first two pieces are used, e.g.
                                    // "000000000000042:North" gives id "000000000000042" and name
                                    // "North".
                                    string[] controlValues = controlValue_fullname.Split(':');
                                    ControlValueOnly = controlValues[0].ToString();
                                    controlValue_fullname = controlValues[1].ToString();
                                    dsCriteria.Tables["Criteria"].Rows[iIndex]["Valid"] = "TRUE";
                                    dsCriteria.Tables["Criteria"].Rows[iIndex]["ControlId"] = controlId;
                                    dsCriteria.Tables["Criteria"].Rows[iIndex]["Name"] = controlValue_fullname;
                                    lstCriteria.Items.Add(ControlName + ":  " + controlValue_fullname);
                                    // The Session table must already exist with GroupID, Name and
                                    // id columns; each accepted row is added and the table stored
                                    // back.
                                    dataTable = (DataTable)Session["grpList"];
                                    DataRow rw = dataTable.NewRow();
                                    rw["GroupID"] = controlId;
                                    rw["Name"] = ControlName + ":  " + controlValue_fullname;
                                    rw["id"] = ControlValueOnly.Replace("'", "");
                                    dataTable.Rows.Add(rw);
                                    Session["grpList"] = dataTable;
                                }
                                else
                                {
                                    dsCriteria.Tables["Criteria"].Rows[iIndex]["Valid"] = "FALSE";
                                    dsCriteria.Tables["Criteria"].Rows[iIndex]["RejectReason"] = "Invalid Control Value " + ControlName;
                                    exMsg = exMsg.Append("Invalid " + ControlName + ":" + ControlValueOnly + " in Criteria Sheet.");
                                    validRowCol = false;
                                }
                            }
                            else
                            {
                                dsCriteria.Tables["Criteria"].Rows[iIndex]["Valid"] = "FALSE";
                                dsCriteria.Tables["Criteria"].Rows[iIndex]["RejectReason"] = "Invalid Criteria Control";
                                exMsg = exMsg.Append(ControlName + " control invalid in criteria");
                                validRowCol = false;
                            }
                    }


                    // Generation runs only when the first output flag is on and the second off;
                    // export only when both are on; with the first flag off nothing runs even
                    // though the file was valid.
                    if (validRowCol)
                    {
                        if (validDetails && !chkValue)
                        {
                            btnGenrate_Click(null, null);
                        }
                        else if (validDetails)
                        {
                            if (chkValue)
                            {
                                btnExportExcel_Click(null, null);
                            }
                        }
                    }
                    else
                    {
                        // All failure messages are shown at once after the "Incorrect Input File :
                        // " prefix, and the page is reset so no partial import remains.
                        lblDateMessage.Text = exMsg.ToString();
                        btnReset_Click(null, null);
                    }
                }
            }
            else
            {
                lblDateMessage.Text = "Please select criteria file.";
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("Sales Analysis page, btnUploadCriteria_Click ", ex.Message);
            lblDateMessage.Text = "Error While importing Criteria file";
        }
    }

    /// <summary>
    /// Returns one table per sheet or named range, each named after it without "$", which is how
    /// the caller finds "Controls" and "Criteria". Errors are logged and rethrown.
    /// </summary>
    private DataSet ReadExcelToTable(string path)
    {
        string strConn = string.Empty;
        DataSet dsResult = null;
        string sheetName;
        string query;
        OleDbDataAdapter adapter;

        DataSet dsExcel = new DataSet();

        // Called before the try, so an error while resaving is not logged here and goes straight
        // to the caller's catch.
        SaveAsExcel(path);

        try
        {
            // HDR=NO keeps the first row as data and names columns F1, F2...; IMEX=1 reads
            // mixed-type columns as text.
            strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties='Excel 8.0;HDR=NO;IMEX=1';";
            

            OleDbConnection connection = new OleDbConnection(strConn);
            try
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                connection.Open();

                // Lists the workbook's tables, i.e. sheets such as "Controls$" plus any named
                // ranges.
                DataTable dt = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    sheetName = dt.Rows[i]["TABLE_NAME"].ToString();
                    query = string.Format("SELECT * FROM [{0}]", sheetName);
                    adapter = new OleDbDataAdapter(query, strConn);
                    // Fill without a table name writes into a table called "Table"; renaming it
                    // right after means the next Fill creates a new table at index i instead of
                    // appending to the previous sheet's rows.
                    adapter.Fill(dsExcel);

                    dsExcel.Tables[i].TableName = sheetName.Replace("$", "");
                }
                dsResult = dsExcel;
            }
            finally
            {
                // Only the schema connection is disposed here; each adapter opens and closes its
                // own connection from strConn.
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Sales Analysis page, ReadExcelToTable function", ex.Message);
            throw;
        }
        return dsResult;
    }

    /// <summary>
    /// Opens the uploaded file in Excel, makes the "Data" sheet visible and saves the workbook over
    /// the same path in the normal workbook format before quitting Excel.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        Excel.Application xlApp = new Excel.Application();
        xlApp.SheetsInNewWorkbook = 1;

        Excel.Workbook xlWorkBook = xlApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        // Alerts are off so that saving over the existing file does not wait on a prompt; they are
        // switched back on after the save.
        xlApp.DisplayAlerts = false;
        Excel.Worksheet xlWorkSheet;
        // The workbook must contain a sheet named "Data", or this lookup throws and the upload
        // fails.
        xlWorkSheet = (Excel.Worksheet)xlWorkBook.Sheets["Data"];

        xlWorkSheet.Visible = Excel.XlSheetVisibility.xlSheetVisible;

        // Overwrites strFilePath in place, so ReadExcelToTable reads the rewritten file from the
        // same path.
        xlWorkBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        xlApp.DisplayAlerts = true;
        xlWorkBook.Close(true, strFilePath, Type.Missing);
        xlApp.Workbooks.Close();
        xlApp.Quit();
    }

    /// <summary>
    /// Despite its name, ControlName receives the control id from REPORTCONTROLMASTER. It builds
    /// one lookup query per id and returns "normalisedValue:name", or an empty string when no
    /// branch matches or the query finds nothing. Errors are logged and rethrown.
    /// </summary>
    private string FindNameById(string ControlName, string ControlValue)
    {
        string conValue = string.Empty;
        string tmpControlVal = string.Empty;
        string strSql = string.Empty;
        // Single quotes are doubled for the SQL literal, while tmpControlVal keeps the raw value
        // for the returned id part.
        string sqlValue = ControlValue == null ? null : ControlValue.Replace("'", "''");
        try
        {
            if (ControlName == "AREA")
            {
                // Numeric ids are left-padded to 15 characters, e.g. "42" becomes
                // "000000000000042", both in the query and in the returned value.
                strSql = "select name from subgroupmaster where Id ='" + sqlValue.PadLeft(15, '0') + "' and GroupId='AREA'";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTAREA")
            {
                strSql = "select distinct Area from pdistributor where AreaId ='" + sqlValue.PadLeft(15, '0') + "'";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTAREA")
            {
                strSql = "select distinct Area from pcustomer where AreaId ='" + sqlValue.PadLeft(15, '0') + "'";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTBRANCH")
            {
                strSql = "select distinct Branch from pcustomer where BranchId ='" + sqlValue.PadLeft(15, '0') + "'";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "FIRMNAME")
            {
                strSql = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + sqlValue.PadLeft(15, '0') + "'";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "PARTY")
            {
                strSql = "select distinct PARTY from pcustomer where CustomerId ='" + sqlValue.PadLeft(15, '0') + "'";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTBRANCH")
            {
                strSql = "select distinct Branch from pdistributor where BranchId ='" + sqlValue.PadLeft(15, '0') + "'";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTRIBUTOR" || ControlName=="DEFAULTDISTRIBUTOR")
            {
                strSql = "select distributor from pdistributor where DistributorId ='" + sqlValue.PadLeft(15, '0') + "'";
                
                
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DEALERCODE")
            {
                // Code-style values such as ERP codes, aliases and UOM ids are matched and
                // returned as given, without padding.
                strSql = "select ERPCode from pdistributor where ERPCode ='" + sqlValue + "'";
                tmpControlVal = ControlValue;
            }
            else if (ControlName == "DISTRIBUTORGROUP")
            {
                strSql = "select distinct DistributorGroup from pdistributor where DistributorId ='" + sqlValue.PadLeft(15, '0') + "'";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEM")
            {
                strSql = "select item from pitem where ItemId ='" + sqlValue.PadLeft(15, '0') + "'";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEMERPCODE")
            {
                strSql = "select ERPCode from pitem where ERPCode ='" + sqlValue + "'"; 
                tmpControlVal = ControlValue;
            }
            else if (ControlName == "ITEMALIAS")
            {
                strSql = "select ItemAlias from pitem where ItemAlias ='" + sqlValue + "'";
                tmpControlVal = ControlValue;
            }
            
            else if (ControlName == "UOM")
            {
                strSql = "select UOMDescription from UOMMaster where Id ='" + sqlValue + "'";
                tmpControlVal = ControlValue;
            }
            else if (ControlName == "MANAGER")
            {
                // Matches characters 17 to 31 of PARENTIDLIST (SQL SUBSTRING is 1-based) against
                // the padded value.
                strSql = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)"
                        + " from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + sqlValue.PadLeft(15, '0') + "')";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SALESMAN")
            {
                strSql = "select distinct CUSTOMERDIVISIONSALESMAN.SALESMAN from CUSTOMERDIVISIONSALESMAN where userid ='" + sqlValue.PadLeft(15, '0') + "'";
                tmpControlVal = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SURGEON")
            {
                strSql = "select distinct SurgeonName from SURGEONMASTER where Id ='" + sqlValue + "'";
                tmpControlVal = ControlValue;
            }
            else if (ControlName == "ROUTE")
            {
                strSql = "select distinct RouteName from pcustomer where RouteId ='" + sqlValue + "'";
                tmpControlVal = ControlValue;
            }
            else if (ControlName == "YEAR")
            {
                strSql = "select distinct [year] from pdate where year ='" + sqlValue + "'";
                tmpControlVal = ControlValue;
            }
            else if (ControlName == "MONTH")
            {
                strSql = "select distinct [MonthName] from pdate where  [month] ='" + sqlValue + "'";
                tmpControlVal = ControlValue;
            }
            else if (ControlName == "DAY")
            {
                // Days are padded to two characters, e.g. "7" becomes "07".
                strSql = "select distinct [day] from pdate where [day] ='" + sqlValue.PadLeft(2, '0') + "'";
                tmpControlVal = ControlValue.PadLeft(2, '0');
            }
            else
            {
                // The id column is the control name plus "Id", e.g. BRAND is looked up by BRANDId
                // in Pitem.
                if (ControlName == "FLAVOUR" || ControlName == "ITEMGROUP" || ControlName == "BRAND" || ControlName == "ITEMTYPE" || ControlName == "ITEMCLASS" || ControlName == "ITEMSIZE"
                        || ControlName == "DIVISION")
                {
                    strSql = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + sqlValue.PadLeft(15, '0') + "'";
                    tmpControlVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "CUSTOMERCLASS" || ControlName == "CUSTOMERCLASS2" || ControlName == "CUSTOMERGROUP" || ControlName == "LICENCETYPE" || ControlName == "OCTROIZONE"
                            || ControlName == "BRANCH" || ControlName == "CUSTOMERSUBSEGMENT" || ControlName == "CUSTOMERSEGMENT")
                {
                    strSql = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + sqlValue.PadLeft(15, '0') + "'";
                    tmpControlVal = ControlValue.PadLeft(15, '0');
                }

                // FOR XML PATH('') joins the level names into one string such as "A,B,C,"; these
                // two lookups run for every id that reaches this branch.
                string tempProductLevel = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' " +
                    "FOR XML PATH('')),0,4000)");
                if (tempProductLevel != "")
                {
                    // The trailing comma is removed and the names are uppercased so they compare
                    // with the uppercase id.
                    tempProductLevel = tempProductLevel.Substring(0, tempProductLevel.Length - 1).ToUpper();
                    string[] prodCriteria = tempProductLevel.Split(',');
                    if (Array.IndexOf(prodCriteria, ControlName) >= 0)
                    {
                        strSql = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + sqlValue.PadLeft(15, '0') + "'";
                        tmpControlVal = ControlValue.PadLeft(15, '0');
                    }
                }
                // Checked after the product levels, so an id found in both lists ends up using the
                // arealevelmaster query.
                string tempAreaLevel = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' " +
                        "FOR XML PATH('')),0,4000)");
                if (tempAreaLevel != "")
                {
                    tempAreaLevel = tempAreaLevel.Substring(0, tempAreaLevel.Length - 1).ToUpper();
                    string[] geoCriteria = tempAreaLevel.Split(',');
                    if (Array.IndexOf(geoCriteria, ControlName) >= 0)
                    {
                        strSql = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + sqlValue.PadLeft(15, '0') + "'";
                        tmpControlVal = ControlValue.PadLeft(15, '0');
                    }
                }
            }
            // An id matching no branch leaves strSql empty, so no query runs and the method
            // returns an empty string.
            if (strSql.Trim() != "")
            {
                conValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql.Trim());
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis page, FindNameById function", ex.Message);
            throw;
        }

        // The normalised value is put first, e.g. "000000000000042:North", which the caller splits
        // on ':'.
        if (conValue != "")
        {
            conValue = tmpControlVal + ":" + conValue;
        }
        return conValue;
    }
}
