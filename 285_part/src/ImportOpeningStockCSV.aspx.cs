/*
 * Imports opening stock quantities from an uploaded CSV over two postbacks. The validate button
 * saves the upload, loads it into a string table and checks it; only a table that passes is kept
 * in Session for the import button to send to a stored procedure. Every check outcome is collected
 * as a row in the shared dtIssue table, which is bound to dgIssueGrid and appended to a text log
 * by WriteToLog. Distributor and item ids are zero-padded to 15 characters when read, and
 * ValidateSubgroup pads the same way, so file values and database ids compare in one form. A
 * download button writes a header-only template with the expected column order.
 */
using ImportMTR05;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data;
using System.Data.Sql;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Configuration;

public partial class ImportOpeningStockCSV : System.Web.UI.Page
{
    /// <summary>
    /// Used for every single-value query on this page: the option list setting, the master-table
    /// lookups and the log folder path.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Writes exception text to the application log. This is separate from this class's own
    /// WriteToLog, which writes the issue table.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Expected header, in this order. ValidateFile compares each uploaded column name against it
    /// by position, and the download button writes it as the template.
    /// </summary>
    String csvHeading = "DistributorId,ItemId,UOM,Quantity";
    String errMessage = "";
    /// <summary>
    /// Issue rows with the columns Action, RowNo, ColumnName and Error, filled by ValidateFile,
    /// ValidateSubgroup, IsNumeric and SaveData. Each request gets a new page instance, so the
    /// table starts with no columns and the method that runs first adds them.
    /// </summary>
    System.Data.DataTable dtIssue = new System.Data.DataTable();
    string strDivisionIds = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Messages are cleared on every request, so only the outcome of the current click is
        // shown.
        lblInsertMessage.Text = "";
        errInsertLbl.Text = "";

        
            // The list is built only on first load, so a postback does not rebuild it over the
            // user's choice.
            if (!(this.Page.IsPostBack))
            {
                string[] arraystr = null;

                // The setting's Name holds a comma-separated list of options, and each option's
                // value is its position, e.g. "A,B" gives A=0 and B=1. SaveData sends
                // SelectedIndex, which therefore matches these values.
                string strjointnames = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'ConsiderReportDate'");
                arraystr = strjointnames.ToString().Split(',');
                for (int i = 0; i < arraystr.Length; i++)
                {
                    ddlInvTP.Items.Add(new ListItem(arraystr[i], i.ToString()));


                }

            }
      

    }
    /// <summary>
    /// First step of the import. It checks that a file and a date are given, saves the upload under
    /// ManualExcelSheet with a random name, and reads and validates it. Only when the file passes
    /// does it keep the table in Session and enable the import button.
    /// </summary>
    protected void btnValidateInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        // Clears the grid left over from an earlier validation. ValidateFile binds it again if it
        // finds problems.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();
        try
        {
            if (fupImportCSV.PostedFile.FileName != "")
            {
                // The date is only required here; SaveData reads txtDate again at import time.
                if (txtDate.Text != "")
                {
                    // A GUID name keeps concurrent uploads from overwriting each other in the
                    // shared folder.
                    string fileName = Guid.NewGuid().ToString("N") + ".csv";
                    string path = Server.MapPath("ManualExcelSheet") + "\\" + fileName;
                    fupImportCSV.PostedFile.SaveAs(path);
                    System.Data.DataSet sheetInfoSet = new System.Data.DataSet();
                    // ReadCSVToTable returns null if reading fails. ValidateFile then hits the
                    // null inside its own try and records an application error, so the file counts
                    // as invalid.
                    System.Data.DataTable dtData = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), fileName, "*");
                    bool blnflag = ValidateFile(dtData);
                    if (blnflag)
                    {
                        // Both Session values are read back by btnImportInsertCSV_Click in a later
                        // request. The import button stays disabled until this point.
                        Session["dtCSVData"] = dtData;
                        Session["isValidFile"] = blnflag;
                        btnImportInsertCSV.Enabled = true;
                        lblInsertMessage.Text = "CSV File is valid file.";
                        errInsertLbl.Text = "";
                    }
                    else
                    {
                        // The detailed reasons are already shown in dgIssueGrid, which
                        // ValidateFile bound.
                        btnImportInsertCSV.Enabled = false;
                        errInsertLbl.Text = "CSV File is Not valid,The Details error are listed below.";
                        lblInsertMessage.Text = "";

                    }
                }
                else
                {
                    errInsertLbl.Text = "Please select Date.";
                }
            }
            else
            {
                errInsertLbl.Text = "Please select file for import.";
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportOpeningStockCSV page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }



    }
    /// <summary>
    /// Second step: imports the table that validation left in Session. Without a successful
    /// validation first, the flag is false and nothing is saved or shown.
    /// </summary>
    protected void btnImportInsertCSV_Click(object sender, EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        bool blnIsValid = false;
        System.Data.DataTable dtData = null;
        try
        {
            // Session entries may be missing, e.g. after a session timeout, so each is read only
            // when present.
            if (Session["isValidFile"] != null)
            {
                blnIsValid = (bool)Session["isValidFile"];
            }
            if (Session["dtCSVData"] != null)
            {
                dtData = (System.Data.DataTable)Session["dtCSVData"];
            }

            if (blnIsValid)
            {
                // SaveData reads txtDate and ddlInvTP from this postback, so a date changed after
                // validation is the one imported.
                bool blnflag = SaveData(dtData);
                if (blnflag)
                {
                    lblInsertMessage.Text = "CSV File Imported Succesfully.";
                    errInsertLbl.Text = "";
                }
                else
                {
                    errInsertLbl.Text = "Error while Importing File.";
                    lblInsertMessage.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportOpeningStockCSV page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
        finally
        {
            // Because this runs in finally, every import attempt, successful or not, needs a new
            // validation before the button is enabled again.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }

    /// <summary>
    /// Checks the header, then each row's ids, UOM and quantity, then duplicates across rows. Every
    /// problem becomes a dtIssue row, and any issue row makes the result false. Row-level errors
    /// never stop the loop; an exception outside them becomes a single application error row.
    /// </summary>
    public bool ValidateFile(System.Data.DataTable dtData)
    {
        bool blnFlag = true;
        List<String> lstRecord = new List<string>();
        String strrecord = "";
        // Columns are added here because dtIssue starts with none on each request. Adding them a
        // second time in the same request would throw.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        string[] headerColumns = csvHeading.Split(',');
        try
        {
            // Column names are compared by position against csvHeading, so a reordered header
            // fails even when the names are right. The loop runs over the file's columns, so a
            // file with more than four columns raises an index error that ends in the outer catch.
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                if (dtData.Columns[i].ColumnName.Trim() != headerColumns[i].ToString().Trim())
                {
                    blnFlag = false;
                    dtIssue.Rows.Add("Insert", "Header", dtData.Columns[i].ColumnName, "Header Mismatch");
                }
            }
            DataView view = new DataView(dtData);
            // Row numbers count data lines from 1, so row 1 is the first line after the header.
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                // ValidateSubgroup and IsNumeric record their own problems in dtIssue. Their
                // return values are not used; the final issue count decides the result.
                try
                {
                    // Ids are not compulsory here. A blank distributor builds no query and so is
                    // not reported, while a blank item is padded to fifteen zeros and looked up.
                    ValidateSubgroup("Insert", dtData.Columns[0].ColumnName, "Distributor", "PDistributor", dtData.Rows[i][0].ToString().Trim(), false, (i + 1));

                    ValidateSubgroup("Insert", dtData.Columns[1].ColumnName, "ITEM", "ITEMMASTER", dtData.Rows[i][1].ToString().Trim(), false, (i + 1));
                    ValidateSubgroup("Insert", dtData.Columns[2].ColumnName, "UOM", "UOMMASTER", dtData.Rows[i][2].ToString().Trim(), false, (i + 1));
                    // Quantity is the fourth column. A short line leaves it blank, which fails the
                    // numeric check.
                    IsNumeric(dtData.Rows[i][3].ToString().Trim(), (i + 1));
                }
                catch (Exception ex)
                {
                    // An error on one row, such as a failed lookup, is recorded and the next row
                    // is still checked.
                    dtIssue.Rows.Add("Insert", "", "", "Application Error : " + ex.Message);
                }
            }
            lstRecord.Clear();
            // Takes the distinct rows over all four columns; fewer rows than the file means some
            // line appears twice exactly. Example: 3 rows with two identical give 2 distinct rows,
            // and 3 > 2 flags duplicates. Later checks use this distinct table, so exact copies
            // are not reported again. The fixed column names also make a file with a different
            // header throw here.
            DataTable table = view.ToTable(true, new[] { "DistributorId", "ItemId", "UOM", "Quantity" });
            if (dtData.Rows.Count > table.Rows.Count)
            {
                blnFlag = false;
                dtIssue.Rows.Add("Insert", "", "", "Duplicate Records in File");
            }
            lstRecord.Clear();
            // Two projections of the distinct rows. More (distributor, item, UOM) combinations
            // than (distributor, item) pairs means some pair has more than one UOM.
            DataTable dtDistItem = table.DefaultView.ToTable(true, new[] { "DistributorId", "ItemId" });
            DataTable dtDistItemUOM = table.DefaultView.ToTable(true, new[] { "DistributorId", "ItemId", "UOM" });
            if(dtDistItemUOM.Rows.Count> dtDistItem.Rows.Count)
            {
                blnFlag = false;
                // Reports every combination after the first for each pair. Example: (D1,I1,KG)
                // then (D1,I1,BOX) keeps key D1I1 from the first row and reports "D1,I1,BOX,".
                // Keys join the two ids without a separator; ReadCSVToTable pads non-blank ids to
                // 15 characters, which keeps the joined key unambiguous for ids up to that length.
                for(int r=0; r< dtDistItemUOM.Rows.Count;r++)
                {
                    strrecord = "";
                    if (r == 0)
                    {
                        lstRecord.Add(dtDistItemUOM.Rows[r][0].ToString() + dtDistItemUOM.Rows[r][1].ToString());
                    }
                    else
                    {
                        if (lstRecord.Contains(dtDistItemUOM.Rows[r][0].ToString() + dtDistItemUOM.Rows[r][1].ToString()))
                        {
                            for (int c = 0; c < dtDistItemUOM.Columns.Count; c++)
                            {
                                strrecord = strrecord + dtDistItemUOM.Rows[r][c].ToString() + ",";
                            }
                            dtIssue.Rows.Add("Insert", "", "UOM", "Duplicate UOM in File for same Distributor and Item at row -- " + strrecord + "");
                        }
                        else
                        {
                            lstRecord.Add(dtDistItemUOM.Rows[r][0].ToString() + dtDistItemUOM.Rows[r][1].ToString());
                        }
                    }
                }

            }
            lstRecord.Clear();
            
            // More distinct four-column rows than (distributor, item, UOM) combinations means one
            // combination carries different quantities. This branch sets no flag itself; the issue
            // rows it adds make the final count check fail.
            if (table.Rows.Count > dtDistItemUOM.Rows.Count)
            {
                for (int r = 0; r < table.Rows.Count; r++)
                {
                    strrecord = "";
                    if (r == 0)
                    {
                        lstRecord.Add(table.Rows[r][0].ToString() + table.Rows[r][1].ToString() + table.Rows[r][2].ToString());
                    }
                    else
                    {
                        if (lstRecord.Contains(table.Rows[r][0].ToString() + table.Rows[r][1].ToString() + table.Rows[r][2].ToString()))
                        {
                            for (int c = 0; c < table.Columns.Count; c++)
                            {
                                strrecord = strrecord + table.Rows[r][c].ToString() + ",";
                            }
                            dtIssue.Rows.Add("Insert", "", "Quantity", "Duplicate Quantity for same Distributor,Item and UOM in File at row -- " + strrecord + "");
                        }
                        else
                        {
                            lstRecord.Add(table.Rows[r][0].ToString() + table.Rows[r][1].ToString() + table.Rows[r][2].ToString());
                        }
                    }
                }

            }

            // This is the final decision: any recorded issue, including one from the per-row
            // checks, makes the file invalid and shows the grid.
            if (dtIssue.Rows.Count > 0)
            {
                blnFlag = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
            else
            {
                // The info row is added after the count check, so it only marks a passing file in
                // the log.
                dtIssue.Rows.Add("Insert", "", "", "Application Info : Valid File");
                WriteToLog(dtIssue);
            }

        }
        catch (Exception ex)
        {
            dtIssue.Rows.Add("Insert", "", "", "Application Error : " + ex.Message);
            if (dtIssue.Rows.Count > 0)
            {
                blnFlag = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }

        }

        return blnFlag;

    }
    /// <summary>
    /// Checks one value, either against a master table chosen by tableName or, when tableName is
    /// empty, against 0/1. Each problem is added to dtIssue with the row number and makes the
    /// result false. Id lookups pad the value to 15 characters with zeros, e.g. "42" is searched as
    /// "000000000000042".
    /// </summary>
    public bool ValidateSubgroup(string strAction, string columnName, string SubGroup, string tableName, string value, bool isCompulsory, int rowNo)
    {
        string strSearch = "";
        string code = "";
        string value1 = string.Empty;
        bool blnFlag = true;
        // Single quotes are doubled because values are placed inside quoted SQL literals.
        string safeValue = value == null ? null : value.Replace("'", "''");

        if (isCompulsory && value.Trim() == "")
        {
            dtIssue.Rows.Add(strAction, rowNo.ToString(), SubGroup, "Blank Value");
            blnFlag = false;
        }
        // With a subgroup but no table, the value is treated as a flag that must be exactly "0" or
        // "1".
        if (SubGroup != "" && tableName == "" && value != "0" && value != "1")
        {
            dtIssue.Rows.Add(strAction, rowNo.ToString(), SubGroup, "Incorrect Value(value should be 0 or 1)");
            blnFlag = false;
        }

        if (tableName != "")
        {
            // For DIVISION, as for the other subgroups, "ALL" in any case needs no lookup and is
            // accepted.
            if (tableName == "SUBGROUPMASTER" && SubGroup == "DIVISION")
            {
                if (value.ToUpper() != "ALL")
                {
                    strSearch = "select id from SUBGROUPMASTER where Groupid = '" + SubGroup + "' and Id ='" + safeValue.PadLeft(15, '0') + "'";
                }
            }
            else if (tableName == "SUBGROUPMASTER" && value.ToUpper() != "ALL")
            {
                strSearch = "select id from SUBGROUPMASTER where Groupid = '" + SubGroup + "' and Id ='" + safeValue.PadLeft(15, '0') + "'";
            }
            else if (tableName == "GroupFirmMaster" && value != "")
            {
                strSearch = "select id from GroupFirmMaster where id='" + safeValue.PadLeft(15, '0') + "'";
            }
            else if (tableName == "PDistributor" && value != "")
            {
                strSearch = "select distributorId from PDistributor where distributorId='" + safeValue.PadLeft(15, '0') + "'";
            }
            else if (tableName == "USERMASTER" && columnName != "ERPCode")
            {
                strSearch = "select id from USERMASTER where id='" + safeValue.PadLeft(15, '0') + "' and type ='2'";
            }
            else if (tableName == "CUSTOMERMASTER")
            {
                strSearch = "select CustomerId as id from PCustomer where CustomerId='" + safeValue.PadLeft(15, '0') + "'";
            }
            else if (tableName == "ITEMMASTER")
            {
                strSearch = "select ItemId as id from VW_PITEM where ItemId='" + safeValue.PadLeft(15, '0') + "'";
            }

            if (strSearch != "")
            {
                code = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);
                // An empty result from ReturnScaler is taken to mean no match.
                if (code == "")
                {

                    dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + value.PadLeft(15, '0') + " is not present in " + tableName);
                    blnFlag = false;
                }
            }

            // For ERPCode the check is inverted: finding an existing type 4 user with that code is
            // the error.
            if (tableName == "USERMASTER" && columnName == "ERPCode" && value != "")
            {
                strSearch = "select id from USERMASTER where ERPCode='" + safeValue.PadLeft(15, '0') + "' and type = '4'";
                code = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);
                if (code != "")
                {
                    dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, "ERPCode with value " + value.PadLeft(15, '0') + " is allready present in table " + tableName);
                    blnFlag = false;
                }
            }
            if (tableName == "UOMMASTER")
            {
                // UOM is matched by description, trimmed but not padded, unlike the id lookups.
                strSearch = "select ID from UOMMaster where UOMDescription='" + safeValue.Trim() + "'";
                if(strSearch!="")
                {
                    code = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);
                    if (code == "")
                    {

                        dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, "UOM with Name " + value.Trim() + " not present in UOMMaster.");
                        blnFlag = false;
                    }
                    else
                    {
                       
                        // ConvToBase is used when it is neither '0' nor NULL; otherwise
                        // ConversionFormula is used. A NULL ConvToBase makes the comparison
                        // unknown, so the else branch returns the formula. An empty result either
                        // way means the UOM has no conversion, which is reported.
                        strSearch = "select case when ConvToBase <> '0' then isnull(ConvToBase,'') else isnull(ConversionFormula,'') end from uommaster where id='" + code + "'";
                        value1 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSearch);
                        if (value1 == "")
                        {
                            dtIssue.Rows.Add(strAction, rowNo.ToString(), columnName, "Conversion Formula for " + value.Trim() + " is not present in UOMMaster.");
                            blnFlag = false;
                        }
                    }
                }
               
            }
          
        }


        return blnFlag;
    }
    /// <summary>
    /// Reads the CSV line by line, splitting on every comma with no quote handling. The first line
    /// gives the column names and the rest become rows, which are then copied into an all-string
    /// table with trimmed values. Any exception is logged and null is returned.
    /// </summary>
    private System.Data.DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {

        System.Data.DataTable dtRef = null;
        System.Data.DataTable values = new System.Data.DataTable();
        try
        {
            System.Data.DataRow valueRow;
            System.Data.DataTable dtTable = new System.Data.DataTable();
            string ValueString = null;
            int i = 0;

            using (StreamReader reader = File.OpenText(path + "\\" + fileName))
            {
                while ((ValueString = reader.ReadLine()) != null)
                {
                    // Split always returns at least one element, so every line passes the length
                    // check. An empty data line becomes a row with a blank first field.
                    String[] Values = ValueString.Split(new[] { ",", }, StringSplitOptions.None);
                    if (Values.Length > 0)
                    {
                        // i counts header columns, so after the first line it is above zero and
                        // all later lines are treated as data.
                        if (i == 0)
                        {
                            foreach (String header in Values)
                            {
                                dtTable.Columns.Add(header);
                                i++;
                            }
                        }
                        else
                        {
                            valueRow = dtTable.NewRow();
                            // A line with more fields than the header makes this assignment throw,
                            // which ends the read and returns null. A line with fewer fields
                            // leaves the remaining columns empty.
                            valueRow.ItemArray = Values;
                            dtTable.Rows.Add(valueRow);
                        }
                    }
                }

            }
            i = 0;
            for (i = 0; i < dtTable.Columns.Count; i++)
            {
                values.Columns.Add(dtTable.Columns[i].ColumnName, typeof(System.String));
            }
            i = 0;
            for (i = 0; i < dtTable.Rows.Count; i++)
            {
                valueRow = values.NewRow();
                for (int j = 0; j < dtTable.Columns.Count; j++)
                {
                    if (dtTable.Rows[i][j].ToString().Trim() != "")
                    {
                        // The first two columns, distributor and item, are zero-padded to 15
                        // characters, e.g. "123" becomes "000000000000123", so they match the
                        // padded ids used in lookups. Blank values stay blank.
                        if (j == 0 || j == 1)
                        {
                            valueRow[j] = dtTable.Rows[i][j].ToString().Trim().PadLeft(15, '0');
                        }
                        else
                        {
                            valueRow[j] = dtTable.Rows[i][j].ToString().Trim();
                        }
                    }
                    else
                    {
                        valueRow[j] = dtTable.Rows[i][j].ToString().Trim();
                    }
                }
                values.Rows.Add(valueRow);
            }
            dtRef = values;
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("ImportOpeningStockCSV.aspx.cs :ReadCSVToTable()", Ex.ToString());
        }
        return dtRef;
    }
    /// <summary>
    /// Sends the validated table to prImportOpeningStockCSV together with the date, the selected
    /// option index and the login id. It reports success only when the first cell of the first
    /// result set is "1".
    /// </summary>
    public bool SaveData(System.Data.DataTable dtData)
    {
        bool blnflag = true;
        string errMessage = "";


        // Columns are added here because the import click runs in its own request, where
        // ValidateFile has not added them.
        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        List<String> lstRecord = new List<string>();

        System.Data.SqlClient.SqlCommand sqlcmd = new SqlCommand();
        System.Data.DataSet dsApprovalMain = new System.Data.DataSet();
        System.Data.SqlClient.SqlConnection sqlconn = new SqlConnection();

        sqlconn.ConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        try
        {


            sqlcmd.CommandType = System.Data.CommandType.StoredProcedure;
            sqlcmd.CommandText = "[dbo].[prImportOpeningStockCSV]";
            sqlcmd.Connection = sqlconn;

            SqlParameter paramProc = new SqlParameter();
            paramProc.ParameterName = "@Data";
            // A structured parameter sends the whole DataTable as a table-valued parameter. SQL
            // Server maps its columns to the procedure's table type by position, so the
            // four-column order from the file matters.
            paramProc.SqlDbType = SqlDbType.Structured;
            paramProc.Value = dtData;
            sqlcmd.Parameters.Add(paramProc);
            // The date is sent as the raw text box string, so the server does the conversion.
            sqlcmd.Parameters.AddWithValue("@Date", txtDate.Text);
            // SelectedIndex equals the value Page_Load gave each option.
            sqlcmd.Parameters.AddWithValue("@InvTP", ddlInvTP.SelectedIndex);
            sqlcmd.Parameters.AddWithValue("@LoginUserId", (String)Session["LoginId"]);
           
            // Zero removes the command time limit, so a large file cannot time out here.
            sqlcmd.CommandTimeout = 0;

            SqlDataAdapter sqlDa = new SqlDataAdapter();
            sqlDa.SelectCommand = sqlcmd;
            // Fill opens and closes the connection itself when it starts closed, so the finally
            // check normally finds it closed.
            sqlDa.Fill(dsApprovalMain);

            // If the procedure returns no result set, Tables[0] throws and the catch reports the
            // failure.
            if (dsApprovalMain.Tables[0].Rows.Count > 0)
            {
                if (dsApprovalMain.Tables[0].Rows[0][0].ToString() == "1")
                {
                    blnflag = true;
                    dtIssue.Rows.Add("Insert", "", "", "Application Info : File Imported succesfully.");
                }
                else
                {
                    blnflag = false;
                    dtIssue.Rows.Add("Insert", "", "", "Application Info : Error while Importing File.");
                }
            }
            else
            {
                blnflag = false;
                dtIssue.Rows.Add("Insert", "", "", "Application Info : Error while Importing File.");
            }

        }
        catch (Exception ex)
        {
            blnflag = false;
            dtIssue.Rows.Add("Save Data", "", "", "Application Error : " + ex.Message);
            dgIssueGrid.DataSource = dtIssue;
            dgIssueGrid.DataBind();
            exp.WriteToLog("ImportOpeningStockCSV page, SaveData", ex.Message);
            exp.WriteToLog("ImportOpeningStockCSV page, SaveData", errMessage);

        }
        finally
        {
            if (sqlconn.State == System.Data.ConnectionState.Open)
            {
                sqlconn.Close();
            }
            // Every path adds at least one row, so each outcome is logged.
            if (dtIssue.Rows.Count > 0)
            {
                WriteToLog(dtIssue);
            }
        }

        return blnflag;
    }
    /// <summary>
    /// Appends an issue table to ImportOpeningStockErrorLog.txt in the Log subfolder of the
    /// IMPORTPATH setting. It writes the CSV header only when the file is new, then a timestamp
    /// line, one quoted line per row and a blank line. The table must have at least four columns.
    /// </summary>
    public void WriteToLog(System.Data.DataTable dt)
    {

        string strFileName = "ImportOpeningStockErrorLog.txt";
        string strRow = "";
        string strHeader = "";
        string logpath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");

        // "Log\\" is appended directly, so IMPORTPATH is expected to end with a path separator.
        logpath = logpath + "Log\\";
        string filePath = logpath + strFileName;
        if (!File.Exists(filePath))
        {
            //Header.
            strHeader = "Action,Row No,Column Name,Error";
        }
        // true opens the file in append mode, so each call adds a block to the same file.
        StreamWriter sw = new StreamWriter(filePath, true);

        if (strHeader != "")
        {
            sw.Write(strHeader);
            sw.Write(sw.NewLine);
        }
        sw.Write(System.DateTime.Now.ToString());
        sw.Write(sw.NewLine);
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strRow = string.Empty;
            strRow = "\"" + dt.Rows[i][0].ToString().Trim() + "\"" + "," + "\"" + dt.Rows[i][1].ToString().Trim() + "\"" + "," + "\"" + dt.Rows[i][2].ToString().Trim() + "\"" + "," +
                "\"" + dt.Rows[i][3].ToString().Trim() + "\"";
            sw.Write(strRow);
            sw.Write(sw.NewLine);
        }
        sw.Write(sw.NewLine);
        sw.Close();
    }
    /// <summary>
    /// Writes customer detail or division-salesman rows through the caller's connection and
    /// transaction. It runs no checks of its own, and returns true unless a statement fails; then
    /// it logs the error and rethrows to the caller.
    /// </summary>
    public bool ValidateCustomerDetailsEntry(string custId, string SubGroup, string tableName, string value, string divisionId, OdbcConnection con, OdbcTransaction trans)
    {

        // A second connection is used for reading divisions, so that reader runs outside the
        // caller's transaction while the writes use con.
        OdbcConnection looconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {



            looconn.Open();
            OdbcCommand cmd;
            OdbcCommand cmd1;

            string strquery = "";
            string DivisionSalesManCount = "";
            bool blnflag = true;

            if (tableName != "")
            {
                if (tableName == "CUSTOMERDETAILS")
                {
                    // ODBC parameters are positional: each ? binds in the order values are added,
                    // and the names are labels only.
                    strquery = "Update CUSTOMERDETAILS set SubGroupId = ? where Groupid = ? and CustomerId = ?";
                    cmd = new OdbcCommand(strquery, con);
                    cmd.Transaction = trans;
                    cmd.Parameters.AddWithValue("@SubGroupId", value ?? "");
                    cmd.Parameters.AddWithValue("@GroupId", SubGroup ?? "");
                    cmd.Parameters.AddWithValue("@CustomerId", custId ?? "");
                    cmd.ExecuteNonQuery();
                }

                if (tableName == "CUSTOMERDIVISIONSALESMAN")
                {

                    //value=userId
                    cmd = new OdbcCommand(strquery, con);
                    cmd.Transaction = trans;
                    cmd.CommandTimeout = 0;

                    // For "ALL" the customer's rows are replaced: all are deleted, then one row
                    // per DIVISION subgroup is inserted with the same user.
                    if (divisionId.ToUpper() == "ALL")
                    {
                        strquery = "Delete from CUSTOMERDIVISIONSALESMAN where CustomerId = ? ";
                        cmd.CommandText = strquery;
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@CustomerId", custId ?? "");
                        cmd.ExecuteNonQuery();

                        strquery = "SELECT ID as DIVISIONID FROM SUBGROUPMASTER  where GroupId='DIVISION' ";
                        cmd1 = new OdbcCommand(strquery, looconn);
                        OdbcDataReader dr = cmd1.ExecuteReader();
                        while (dr.Read())
                        {

                            strquery = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId) values (?, ?, ?)";

                            cmd.CommandText = strquery;
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@CustomerId", custId ?? "");
                            cmd.Parameters.AddWithValue("@DivisionId", dr["DIVISIONID"].ToString());
                            cmd.Parameters.AddWithValue("@UserId", value ?? "");
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                         // For a single division this is an upsert: a zero count inserts the pair,
                         // and any other count updates the user on the existing rows.
                         strquery = "select count(*) from CUSTOMERDIVISIONSALESMAN where Customerid = ? and DivisionId = ?";
                        cmd.CommandText = strquery;
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@CustomerId", custId ?? "");
                        cmd.Parameters.AddWithValue("@DivisionId", divisionId);
                        object result = cmd.ExecuteScalar();
                        if (result != null && result != DBNull.Value)
                            DivisionSalesManCount = result.ToString();

                        if (DivisionSalesManCount == "0")
                        {

                            strquery = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId) values (?, ?, ?)";
                            cmd.CommandText = strquery;
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@CustomerId", custId ?? "");
                            cmd.Parameters.AddWithValue("@DivisionId", divisionId);
                            cmd.Parameters.AddWithValue("@UserId", value ?? "");
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            strquery = "Update CUSTOMERDIVISIONSALESMAN set Userid = ? where Customerid = ? and divisionid = ?";
                            cmd.CommandText = strquery;
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@UserId", value ?? "");
                            cmd.Parameters.AddWithValue("@CustomerId", custId ?? "");
                            cmd.Parameters.AddWithValue("@DivisionId", divisionId);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            return blnflag;
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("ImportOpeningStockCSV.aspx.cs :ValidateCustomerDetailsEntry()", Ex.ToString());
            throw;
        }
        finally
        {
            if (looconn.State == System.Data.ConnectionState.Open)
            {
                looconn.Close();
            }

        }
    }
    /// <summary>
    /// Writes a template CSV containing only csvHeading to the site root, named from the session
    /// user name and the current time. A startup script then opens it in a new browser window.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        string filenameExcel = string.Empty;
        string filenameTXT = string.Empty;
        string strbuild = string.Empty;
        string clientscript = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";
        try
        {
            // MMM gives the abbreviated month name and hh the hour on a 12-hour clock.
            filenameExcel = (string)Session["UserName"] + "_ImportOpeningStockTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            filenameTXT = Server.MapPath(filenameExcel);
            StreamWriter w = new StreamWriter(filenameTXT, false);
            strbuild = csvHeading;
            if (strbuild.Length > 0)
            {
                w.Write(strbuild);
                w.Write(w.NewLine);
            }
            w.Close();
            clientscript = "<script language=JavaScript>window.open('" + filenameExcel + "','ImportCustomerMasterInsertTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered at most once per request, under the key clientScript.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", clientscript);
            }
            lblCreateInsertMessage.Text = "Opening Stock template downloded succesfully.";
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("ImportOpeningStockCSV.aspx.cs :btnInsertDownload_Click()", Ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Opening Stock template";
        }



    }
    /// <summary>
    /// Records a Quantity error for the row when the text does not parse as a double under the
    /// current culture; blank text fails too. Example: "12.5" passes and "12a" is reported.
    /// </summary>
    private bool IsNumeric(string value, int rowNo)
    {
        double num = 0;
        bool isNum = double.TryParse(value, out num);
        if (!isNum)
        {
            dtIssue.Rows.Add("Insert", rowNo.ToString(), "Quantity", value + " is Not a numeric value.");
        }
        return isNum;
    }
}
