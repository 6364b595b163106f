/// <summary>
/// Loads item master data from uploaded comma-separated files and hands out blank template files
/// for them. The insert path spans two postbacks: the validate handler parses the upload with
/// ReadCSVToTable, checks it against the header CreateHeaderRow builds from UOMMaster and
/// GroupApplicability rows, and parks the table in Session; the import handler then passes that
/// table to SaveData, which writes all rows in one transaction. The update and sequence paths parse
/// with GetDataTabletFromCSVFile and apply group and display-order changes in a transaction shared
/// with their helpers. Problems collect in dtIssue, which is bound to dgIssueGrid and appended to a
/// log file by WriteToLog.
/// </summary>
public class ImportItemMasterCSV : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    /// <summary>
    /// The lookups below read its result sets by position, as Tables[0] and Rows[i][0], so the
    /// column order of each query matters.
    /// </summary>
    private GenClass genObj = new GenClass();
    private Export exp = new Export();
    /// <summary>
    /// Comma-joined expected header. CreateHeaderRow rebuilds it from the database before each use,
    /// so it follows the current UOMMaster and GroupApplicability rows.
    /// </summary>
    private string csvHeading = string.Empty;
    private string errMessage = "";
    /// <summary>
    /// Issue rows of action, row number, column name and error, shared by ValidateFile,
    /// ValidateSubgroup, SaveData and the update handler. A new page object is created for each
    /// request, so the table starts with no columns and the first of those methods to run adds
    /// them; adding the same column name twice in one request throws a DuplicateNameException.
    /// </summary>
    private System.Data.DataTable dtIssue = new System.Data.DataTable();
    private string strDivisionIds = "";
    private System.Data.Odbc.OdbcConnection odbcConn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager Scriptmanager1;
    protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.Label lblInsert;
    protected System.Web.UI.WebControls.Button btnInsertDownload;
    protected System.Web.UI.WebControls.Label lblUpdate;
    protected System.Web.UI.WebControls.Button btnUpdateTemplate;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.Button btnUpdateSeqTemplate;
    protected System.Web.UI.WebControls.Label errCreateInsertLbl;
    protected System.Web.UI.WebControls.Label lblCreateInsertMessage;
    protected System.Web.UI.WebControls.Panel Panel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane3;
    protected System.Web.UI.WebControls.FileUpload fupImportCSV;
    protected System.Web.UI.WebControls.Button btnValidate;
    protected System.Web.UI.WebControls.Button btnImportInsertCSV;
    protected System.Web.UI.WebControls.Label errInsertLbl;
    protected System.Web.UI.WebControls.Label lblInsertMessage;
    protected System.Web.UI.WebControls.Panel InsertCSV;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnImportUpdateCSV;
    protected System.Web.UI.WebControls.Label errUpdateLbl;
    protected System.Web.UI.WebControls.Label lblUpdateMessage;
    protected System.Web.UI.WebControls.Panel UpdateCSV;
    protected AjaxControlToolkit.AccordionPane AccordionPane2;
    protected System.Web.UI.WebControls.FileUpload FileUpload2;
    protected System.Web.UI.WebControls.Button btnUpdateItemSequence;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.Panel Panel2;
    protected AjaxControlToolkit.AccordionPane AccordionPane4;
    protected AjaxControlToolkit.Accordion MyAccordion;
    protected System.Web.UI.WebControls.DataGrid dgIssueGrid;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    /// <summary>
    /// Runs before any click handler on every request, postbacks included, so each message label
    /// starts blank and only the handler that runs sets text.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        lblInsertMessage.Text = "";
        lblUpdateMessage.Text = "";
        errInsertLbl.Text = "";
        errUpdateLbl.Text = "";
    }

    /// <summary>
    /// First step of the insert path. Only when validation passes are the parsed table and a true
    /// flag put in Session and the import button enabled; a failed validation disables the button
    /// and shows the issue grid.
    /// </summary>
    protected void btnValidateInsertCSV_Click(object sender, System.EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        // Unbinding the grid first keeps issues from an earlier validation off the page;
        // ValidateFile rebinds it only when it finds issues.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        try
        {
            // With no file chosen nothing is saved or parsed, and all labels stay blank.
            if (fupImportCSV.PostedFile.FileName != "")
            {
                string strFileName = GetUploadFileName(fupImportCSV.PostedFile.FileName);
                // The saved name comes from GetUploadFileName, so a later upload with the same
                // name overwrites this copy in the ManualExcelSheet folder.
                string strExcelSheetPath = Server.MapPath("ManualExcelSheet") + "\\" + strFileName;

                fupImportCSV.PostedFile.SaveAs(strExcelSheetPath);
                System.Data.DataSet ds = new System.Data.DataSet();
                System.Data.DataTable dtData = new System.Data.DataTable();

                // ReadCSVToTable returns null when the file cannot be parsed; ValidateFile then
                // fails on the null table inside its own try and records an Application Error row,
                // so the outcome is an invalid file rather than an exception here.
                dtData = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), strFileName, "*");

                // The result is false whenever dtIssue received any row, even when no single check
                // cleared the flag itself.
                bool isValidFile = ValidateFile(dtData);

                if (isValidFile)
                {
                    // Both keys are held until btnImportInsertCSV_Click reads them, and that
                    // handler clears them in its finally block.
                    Session["dtCSVData"] = dtData;
                    Session["isValidFile"] = isValidFile;
                    btnImportInsertCSV.Enabled = true;
                    lblInsertMessage.Text = "CSV File is valid file.";
                    errInsertLbl.Text = "";
                }
                else
                {
                    btnImportInsertCSV.Enabled = false;

                    errInsertLbl.Text = "CSV File is Not valid,The Details error are listed below.";
                    lblInsertMessage.Text = "";
                }
            }
        }
        catch (System.Exception ex)
        {
            // Catches failures outside ValidateFile, such as the file save, and shows only a
            // generic error.
            exp.WriteToLog("ImportItemMasterCSV page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";

        }
    }

    /// <summary>
    /// Second step of the insert path. It writes nothing unless Session holds a true flag from a
    /// successful validation in this session; with a missing or false flag the click ends with no
    /// message at all.
    /// </summary>
    protected void btnImportInsertCSV_Click(object sender, System.EventArgs e)
    {
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        bool isValidFile = false;
        System.Data.DataTable dtCSVData = null;
        try
        {
            if (Session["isValidFile"] != null)
            {
                isValidFile = (bool)Session["isValidFile"];
            }

            if (Session["dtCSVData"] != null)
            {
                dtCSVData = (System.Data.DataTable)Session["dtCSVData"];
            }

            if (isValidFile)
            {
                // SaveData returns false when it caught an exception and rolled back; its issue
                // rows are then already bound to the grid.
                bool isDataSaved = SaveData(dtCSVData);
                if (isDataSaved)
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
        catch (System.Exception ex)
        {
            exp.WriteToLog("ImportItemMasterCSV page, btnImportInsertCSV_Click", ex.Message);
            errInsertLbl.Text = "Error while Importing CSV File";
            lblInsertMessage.Text = "";
        }
        finally
        {
            // Clearing both keys and disabling the button in finally means each import, whether it
            // succeeded or not, needs a fresh validation first.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }

    /// <summary>
    /// Returns true only when no issue row was recorded: the final decision counts dtIssue rows,
    /// and the return value of each ValidateSubgroup call is not read. Checks run in this order:
    /// header names by position, duplicate ERPCode, per-row cell checks, then duplicate Srno. Any
    /// issue binds the grid and writes the log; a clean file logs a single info row.
    /// </summary>
    public bool ValidateFile(System.Data.DataTable dtData)
    {
        bool isValidFile = true;
        System.Collections.Generic.List<string> IdList = new System.Collections.Generic.List<string>();
        string msg = "";

        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        // Rebuilt here so the expected header matches the same database rows that the per-row loop
        // below queries again.
        csvHeading = CreateHeaderRow();
        string[] expectedHeadings = csvHeading.Split(',');

        try
        {
            //Header Validation
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                // Each file column is compared by position with the expected heading, after
                // trimming. A file with more columns than the template goes past the end of expectedHeadings
                // and throws. That is caught below and reported as an application error.
                if (dtData.Columns[i].ColumnName.Trim() != expectedHeadings[i].ToString().Trim())
                {
                    isValidFile = false;
                    dtIssue.Rows.Add("Insert", "Header", dtData.Columns[i].ColumnName, "Header Mismatch");
                }
            }
            
            //Srno and ERPCode Validation
            System.Data.DataView view = new System.Data.DataView(dtData);
            // Compares distinct Srno and ERPCode pairs with distinct ERPCode values: more pairs
            // than codes means one code sits under two serial numbers. Rows (1,A),(2,A),(3,B) give
            // three pairs against two codes and are flagged; when only one distinct code exists,
            // as in (1,A),(2,A), the check is skipped.
            System.Data.DataTable distinctSriERP = view.ToTable(true, "Srno", "ERPCode");
            System.Data.DataTable distinctERP = view.ToTable(true, "ERPCode");
            if (distinctERP.Rows.Count > 1)
            {
                if (distinctSriERP.Rows.Count > distinctERP.Rows.Count)
                {
                    isValidFile = false;
                    dtIssue.Rows.Add("Insert", "ERPCode", "ERPCode", "Duplicate ERPCode in File");
                }
            }

            //For Blank record Validation
            int k = 1;
            // k walks the columns left to right, starting at 1 to skip Srno, and each call below
            // advances it by one, so the order and count of calls must match CreateHeaderRow
            // exactly. With U UOMMaster rows (U at least 1) and G groups, k ends at 3 + (U-1) + 21
            // + G + 1, the header's column count; with U = 3 and G = 2 that is 29.
            for (int rowCount = 0; rowCount < dtData.Rows.Count; rowCount++)
            {
                k = 1;
                // A failure inside one row, such as k running past the last column of a file with
                // fewer columns than expected, records one Application Error row and the loop
                // moves on to the next row.
                try
                {
                    // With no SubGroup and no table name only the blank and numeric checks apply;
                    // rowCount + 1 reports the first data line as row 1.
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), true, false, (rowCount + 1)); k++; //Name
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), true, true, (rowCount + 1)); k++;  //volume
                    // Same query as CreateHeaderRow, repeated for each row, so the number of
                    // conversion columns checked matches the number the header names while the
                    // table is unchanged.
                    string _sql = "select * from UOMMaster where formula is null order by id";
                    System.Data.DataSet dsUOMMaster = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", _sql);

                    if (dsUOMMaster.Tables[0].Rows.Count > 0)
                    {
                        // One conversion column a unit after the first, as CreateHeaderRow heads them.
                        // When UOMMaster has rows, no BottlePerCase column is expected.
                        for (int i = 1; i < dsUOMMaster.Tables[0].Rows.Count; i++)
                        {
                            // With three UOMMaster rows, i takes the values 1 and 2, so two
                            // compulsory numeric conversion columns are checked and k moves from 3
                            // to 5.
                            ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), true, true, (rowCount + 1)); k++; //uommaster
                        }
                    }
                    else
                    {
                        ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), true, true, (rowCount + 1)); k++; //BottlePerCase
                    }
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), true, false, (rowCount + 1)); k++; //Alias
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, false, (rowCount + 1)); k++; //ExportCode 
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //DisplayOrder
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //SchemeBPC
                    // A SubGroup with no table name marks a flag column; being compulsory,
                    // RATEAPPLICABILITY and IsActive must be exactly 0 or 1, so a blank cell
                    // yields both a Blank Value and an Incorrect Value row.
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "RATEAPPLICABILITY", "", dtData.Rows[rowCount][k].ToString().Trim(), true, false, (rowCount + 1)); k++; //RATEAPPLICABILITY
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "IsActive", "", dtData.Rows[rowCount][k].ToString().Trim(), true, false, (rowCount + 1)); k++; //IsActive
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), true, false, (rowCount + 1)); k++; //ERPCODE  
                    // TSMRelevance is not compulsory, and ValidateSubgroup runs its 0-or-1 test
                    // only for compulsory columns, so any value passes here; the same holds for
                    // IsDashboard below.
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "TSMRelevance", "", dtData.Rows[rowCount][k].ToString().Trim(), false, false, (rowCount + 1)); k++; //TSMRelevance
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //ReportingQuantity
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //StockNorm 
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //MRP
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //PTS,
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //PTR
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //Rate
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //WeightInGrams
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //ReorderLevel
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "IsDashboard", "", dtData.Rows[rowCount][k].ToString().Trim(), false, false, (rowCount + 1)); k++; //IsDashboard
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), true, true, (rowCount + 1)); k++; //ReportingUOMID
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "", "", dtData.Rows[rowCount][k].ToString().Trim(), false, true, (rowCount + 1)); k++; //NetRate
                    // Database lookups in ValidateSubgroup also run only for compulsory columns,
                    // and HierarchyID is neither compulsory nor numeric, so it passes whatever it
                    // holds.
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "PRODUCTHIERARCHY", "SUBGROUPMASTER", dtData.Rows[rowCount][k].ToString().Trim(), false, false, (rowCount + 1)); k++; //HierarchyID
                    // CompanyID must be present, numeric and found in CompanyMaster by its exact
                    // text, with no zero padding for the lookup.
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "CompanyID", "COMPANYMASTER", dtData.Rows[rowCount][k].ToString().Trim(), true, true, (rowCount + 1)); k++; //CompanyID

                    //Dynamic Group Validation
                    _sql = "select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in('ITEM','DISTRIBUTOR','BRANCH','DISTRIBUTORGROUP','ITEMALIAS','UOM','DEALERCODE','MINOR','MAJOR','SUBFRANCHISE','FRANCHISE','GROUPDESCREPTION','BUSINESSGROUP','BRANDALIAS','DISTBRANCH') order by GroupId";
                    // Same GroupApplicability query and order as CreateHeaderRow, so column k
                    // lines up with group i. The GroupId is passed as SubGroup, but with
                    // isCompulsory false no lookup or flag test runs.
                    System.Data.DataSet dsGroupMaster = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", _sql);
                    for (int i = 0; i < dsGroupMaster.Tables[0].Rows.Count; i++)
                    {
                        ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, dsGroupMaster.Tables[0].Rows[i][0].ToString(), "SUBGROUPMASTER", dtData.Rows[rowCount][k].ToString().Trim(), false, false, (rowCount + 1)); k++; //SubGroup
                    }
                    //branch
                    ValidateSubgroup("Insert", dtData.Columns[k].ColumnName, "BRANCH", "SUBGROUPMASTER", dtData.Rows[rowCount][k].ToString().Trim(), false, false, (rowCount + 1)); k++; //BranchId
                }
                catch (System.Exception ex)
                {
                    // The row number is left empty here, so only the exception message identifies
                    // the failure.
                    dtIssue.Rows.Add("Insert", "", "", "Application Error : " + ex.Message);
                }
            }
            //Duplicate Srno
            System.Data.DataTable view1 = view.ToTable(true, csvHeading.Split(','));
            System.Data.DataTable DuplicateSrNo = view1.DefaultView.ToTable(true, "Srno");
            if (view1.Rows.Count > DuplicateSrNo.Rows.Count)
            {
                // Column 0 of view1 is Srno, the header's first name. The first row with a given
                // Srno is remembered in IdList; each later one is reported with all its values
                // joined by commas.
                for (int i = 0; i < view1.Rows.Count; i++)
                {
                    msg = "";
                    if (i == 0)
                    {
                        IdList.Add(view1.Rows[0][0].ToString());
                    }
                    else if (IdList.Contains(view1.Rows[i][0].ToString()))
                    {
                        for (int j = 0; j < view1.Columns.Count; j++)
                        {
                            msg = msg + view1.Rows[i][j].ToString() + ",";
                        }

                        dtIssue.Rows.Add("Insert", "", "SrNo", "Duplicate Serial Number in File at row -- " + msg);
                    }
                    else
                    {
                        IdList.Add(view1.Rows[i][0].ToString());
                    }
                }
            }
            // Deciding by issue count means every recorded row, including Application Error rows
            // from the row loop, makes the file invalid.
            if (dtIssue.Rows.Count > 0)
            {
                isValidFile = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
            else
            {
                // Added only after the count test, so it marks the log entry of a clean file and
                // is not shown in the grid.
                dtIssue.Rows.Add("Insert", "", "", "Application Info : Valid File");
                WriteToLog(dtIssue);
            }
        }
        catch (System.Exception ex)
        {
            // Reached when the header loop indexes past the expected names, when dtData is null,
            // or when view.ToTable cannot find a named column such as Srno.
            dtIssue.Rows.Add("Insert", "", "", "Application Error : " + ex.Message);
            if (dtIssue.Rows.Count > 0)
            {
                isValidFile = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
                WriteToLog(dtIssue);
            }
        }

        return isValidFile;
    }

    /// <summary>
    /// Checks one cell, appends an issue row to dtIssue for each failing check and returns false if
    /// any failed. The checks are not exclusive, so one cell can add several rows. SubGroup without
    /// a table name marks a 0/1 flag column, and a table name asks for an existence lookup. Blank,
    /// numeric and flag problems record SubGroup as the column, so plain columns show an empty
    /// column name, while failed lookups record columnName.
    /// </summary>
    public bool ValidateSubgroup(string strAction, string columnName, string SubGroup, string tableName, string value, bool isCompulsory, bool isNumeric, int rowNo)
    {
        string strSql = "";
        string strScalar = "";
        bool isValid = true;
        double dbValue = 0;

        if (isCompulsory && value.Trim().Equals(""))
        {
            dtIssue.Rows.Add(strAction, rowNo, SubGroup, "Blank Value");
            isValid = false;
        }

        // Blank cells skip the numeric test, so optional numeric columns may be empty. Parsing
        // uses double.TryParse with the server's current culture: 12.5 passes where the decimal
        // separator is a dot, and abc fails.
        if (isNumeric)
        {
            if (value.Trim() != "")
            {
                if (!System.Double.TryParse(value, out dbValue))
                {
                    dtIssue.Rows.Add(strAction, rowNo, SubGroup, "Not Numeric Value.");
                    isValid = false;
                }
            }
        }

        // Compares the raw value with 0 and 1; callers pass trimmed text, so 1 passes while yes,
        // true or a blank cell do not.
        if (SubGroup != "" && tableName == "")
        {
            if (isCompulsory)
            {
                if ((!value.Equals("0")) && (!value.Equals("1")))
                {
                    dtIssue.Rows.Add(strAction, rowNo, SubGroup, "Incorrect Value(value should be 0 or 1)");
                    isValid = false;
                }
            }
        }

        // Lookups run only for compulsory columns and build at most one query; strSql stays empty,
        // and no lookup runs, when a SUBGROUPMASTER value is ALL in any letter case.
        if (tableName != "")
        {
            if (isCompulsory)
            {
                //subgrouo
                if (tableName == "SUBGROUPMASTER" && SubGroup == "DIVISION")
                {
                    if (value.ToUpper() != "ALL")
                    {
                        // Ids are compared left-padded with zeros to 15 characters, so 42 is
                        // looked up as 000000000000042; single quotes are doubled to keep the
                        // value inside the SQL string literal.
                        strSql = "select id from SUBGROUPMASTER where Groupid = '" + SubGroup.Replace("'", "''") + "' and Id ='" + value.PadLeft(15, '0').Replace("'", "''") + "'";
                    }
                }
                else if (tableName == "SUBGROUPMASTER" && value.ToUpper() != "ALL")
                {
                    strSql = "select id from SUBGROUPMASTER where Groupid = '" + SubGroup.Replace("'", "''") + "' and Id ='" + value.PadLeft(15, '0').Replace("'", "''") + "'";
                }
                else if (tableName == "ITEMMASTER")
                {
                    // Item ids are matched as given; in the update path GetDataTabletFromCSVFile
                    // has already padded them to 15 characters.
                    strSql = "select id from ITEMMASTER where id='" + value.Replace("'", "''") + "'";
                }
                else if (tableName == "COMPANYMASTER")
                {
                    strSql = "select id from CompanyMaster where id='" + value.Replace("'", "''") + "'";
                }

                if (strSql != "")
                {
                    strScalar = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                    // An empty scalar result is taken as no matching row. The message shows the
                    // value padded to 15 characters, whichever table was searched.
                    if (strScalar == "")
                    {
                        dtIssue.Rows.Add(strAction, rowNo, columnName, SubGroup + " with Id " + value.PadLeft(15, '0') + " is not present in " + tableName);
                        isValid = false;
                    }
                }
            }
        }

        return isValid;
    }

    /// <summary>
    /// Reads the whole file at once: the first line gives the column names, and each later line is
    /// split on every comma, with no handling of quoted fields. Non-empty cells at positions 10 to
    /// 18 are left-padded with zeros to 15 characters. A line with fewer cells than the header
    /// throws; the error is logged and the rows read so far are returned.
    /// </summary>
    protected System.Data.DataTable GetImportDataTabletFromCSVFile(string csv_file_path)
    {
        System.Data.DataTable csvData = new System.Data.DataTable();
        try
        {
            string[] cells;

            string[] lines = System.IO.File.ReadAllLines(csv_file_path);
            cells = lines[0].Split(',');

            int Fieldcount = cells.GetLength(0);

            for (int i = 0; i < Fieldcount; i++)
            {
                csvData.Columns.Add(cells[i].ToString(), typeof(string));
            }

            System.Data.DataRow csvRow;

            for (int i = 1; i < lines.GetLength(0); i++)
            {
                cells = lines[i].Split(',');
                csvRow = csvData.NewRow();
                for (int j = 0; j < Fieldcount; j++)
                {
                    if (cells[j].ToString() != "" && (j >= 10 && j <= 18))
                    {
                        csvRow[j] = cells[j].PadLeft(15, '0');
                    }
                    else
                    {
                        csvRow[j] = cells[j];
                    }
                }
                csvData.Rows.Add(csvRow);
            }
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex.ToString());
        }

        return csvData;
    }

    /// <summary>
    /// Parses the file in two passes: the first builds an untyped table from the raw split lines,
    /// the second copies it into string columns with every cell trimmed and padded where needed.
    /// Any failure is logged and the method returns null instead of a partial table.
    /// </summary>
    private System.Data.DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        System.Data.DataTable dataTable = null;
        System.Data.DataTable dtTemp = new System.Data.DataTable();
        try
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            string line = null;
            int i = 0;

            using (System.IO.StreamReader sr = System.IO.File.OpenText(path + "\\" + fileName))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    // Splits on every comma with no quote handling, so a quoted field holding a
                    // comma spreads over two columns. A data line with fewer cells leaves its last
                    // columns without a value, which later reads as blank; a line with more cells
                    // than the header makes the ItemArray assignment throw.
                    string[] data = line.Split(new string[] { "," }, System.StringSplitOptions.None);
                    if (data.Length > 0)
                    {
                        // After the first line i holds the column count, so only that line is
                        // treated as the header.
                        if (i == 0)
                        {
                            foreach (string item in data)
                            {
                                dt.Columns.Add(item);
                                i = i + 1;
                            }
                        }
                        else
                        {
                            System.Data.DataRow row = dt.NewRow();
                            row.ItemArray = data;
                            dt.Rows.Add(row);
                        }
                    }
                }
            }

            i = 0;

            for (i = 0; i < dt.Columns.Count; i++)
            {
                dtTemp.Columns.Add(dt.Columns[i].ColumnName, typeof(string));
            }

            for (i = 0; i < dt.Rows.Count; i++)
            {
                System.Data.DataRow csvRow = dtTemp.NewRow();

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (dt.Rows[i][j].ToString().Trim() != "")
                    {
                        // Non-empty cells at positions 10 to 18 and 23 are padded with zeros to 15
                        // characters, so a cell holding 7 with spaces around it becomes
                        // 000000000000007. Which header names sit at these positions depends on
                        // the number of UOMMaster rows, since the conversion columns come before
                        // them.
                        if ((j == 10 || j == 11 || j == 12 || j == 13 || j == 14 || j == 15 || j == 16 || j == 17 || j == 18 || j == 23))
                        {
                            csvRow[j] = dt.Rows[i][j].ToString().Trim().PadLeft(15, '0');
                        }
                        else
                        {
                            csvRow[j] = dt.Rows[i][j].ToString().Trim();
                        }
                    }
                    else
                    {
                        csvRow[j] = dt.Rows[i][j].ToString().Trim();
                    }
                }
                dtTemp.Rows.Add(csvRow);
            }

            dataTable = dtTemp;
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :ReadCSVToTable()", ex.ToString());
        }

        return dataTable;
    }

    /// <summary>
    /// Drops any client-side folder from the posted name and appends .csv unless the extension
    /// already is .csv in any letter case: items.txt becomes items.txt.csv, while Items.CSV stays
    /// as it is.
    /// </summary>
    private string GetUploadFileName(string postedFileName)
    {
        string fileName = System.IO.Path.GetFileName(postedFileName);
        if (!string.Equals(System.IO.Path.GetExtension(fileName), ".csv", System.StringComparison.OrdinalIgnoreCase))
        {
            fileName = fileName + ".csv";
        }
        return fileName;
    }

    /// <summary>
    /// ODBC binds the ? markers by position, not by name, so values must be given in the order the
    /// markers appear in the command text. Earlier parameters are cleared so one command can be
    /// reused, and a null value is sent as an empty string.
    /// </summary>
    private void SetParameters(System.Data.Odbc.OdbcCommand cmd, params string[] values)
    {
        cmd.Parameters.Clear();
        for (int i = 0; i < values.Length; i++)
        {
            cmd.Parameters.AddWithValue("@p" + i, values[i] ?? "");
        }
    }

    /// <summary>
    /// Writes every distinct item row in one transaction: an audit row, an ItemMaster row, seven
    /// ItemDetails rows and, for each division and salesman pair, a customerdivisionsalesman row
    /// with its own audit row. Values are taken by fixed positions in dtItem, whose columns follow
    /// CreateHeaderRow's order. After commit it clears PItem and runs prPostItemMaster. Returns
    /// false when any step threw; progress markers and errors in dtIssue are appended to the log
    /// file either way.
    /// </summary>
    public bool SaveData(System.Data.DataTable dtData)
    {
        bool isDataSaved = true;
        string strSql = "";
        string itemId = "";
        string userId = "";
        string strLog = "";
        System.Collections.Generic.List<string> IdList = new System.Collections.Generic.List<string>();

        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        System.Data.Odbc.OdbcCommand sqlCmd = new System.Data.Odbc.OdbcCommand();
        System.Data.Odbc.OdbcTransaction sqlTran = null;
        System.Data.Odbc.OdbcConnection sqlConn = new System.Data.Odbc.OdbcConnection();
        sqlConn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        csvHeading = CreateHeaderRow();
        string[] arrcsvHeading = csvHeading.Split(',');
        // arrAction holds every header name except the last, BranchId, so rows that differ only in
        // BranchId become one item row in dtItem.
        string[] arrAction = new string[arrcsvHeading.Length - 1];

        try
        {
            //branch
            System.Data.DataSet ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select Id from SUBGROUPMASTER where GroupId='DIVISION'");
            System.Data.DataView view = new System.Data.DataView(dtData);
            System.Array.Copy(arrcsvHeading, arrAction, arrcsvHeading.Length - 1);
            System.Data.DataTable dtItem = view.ToTable(true, arrAction);
            // Reading Srno, DivisionId and SalesmanId by name throws if the file has no such
            // columns, which the catch below turns into a failed save.
            System.Data.DataTable dtDivisionSalesman = view.ToTable(true, "Srno", "DivisionId", "SalesmanId");
            // Built from the same view and then emptied, so the expanded rows get the same three
            // columns.
            System.Data.DataTable dtDivisionSalesmanForItem = view.ToTable(true, "Srno", "DivisionId", "SalesmanId");
            dtDivisionSalesmanForItem.Clear();

            // ALL in the division column, in any letter case, expands to one row per DIVISION id,
            // while other values give one row each; division and salesman ids from the file are
            // padded with zeros to 15 characters. With three DIVISION ids, Srno 5 with ALL yields
            // three rows.
            for (int i = 0; i < dtDivisionSalesman.Rows.Count; i++)
            {
                if (dtDivisionSalesman.Rows[i][1].ToString().Trim().ToUpper() == "ALL")
                {
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                    {
                        dtDivisionSalesmanForItem.Rows.Add(dtDivisionSalesman.Rows[i][0].ToString(), ds.Tables[0].Rows[j][0].ToString(), dtDivisionSalesman.Rows[i][2].ToString().Trim().PadLeft(15, '0'));
                    }
                }
                if (dtDivisionSalesman.Rows[i][1].ToString().Trim().ToUpper() != "ALL")
                {
                    dtDivisionSalesmanForItem.Rows.Add(dtDivisionSalesman.Rows[i][0].ToString(), dtDivisionSalesman.Rows[i][1].ToString().Trim().PadLeft(15, '0'), dtDivisionSalesman.Rows[i][2].ToString().Trim().PadLeft(15, '0'));
                }
            }

            strSql = "select MAX(ID) from USERMASTER";
            // The values GetIntID returns for the two MAX queries seed the ids given to the first
            // row.
            int userIntMaxValue = genObj.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
            strSql = "select MAX(ID) from ItemMaster";
            int itemIntMaxValue = genObj.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
            dtIssue.Rows.Add("Save Data", "", "", "After calculating ItemId and UserId.");

            sqlConn.Open();
            // The command's Connection and Transaction are set once and reused for every
            // statement, so all inserts belong to this ReadUncommitted transaction.
            sqlTran = sqlConn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            sqlCmd.Connection = sqlConn;
            sqlCmd.Transaction = sqlTran;

            for (int rowCount = 0; rowCount < dtItem.Rows.Count; rowCount++)
            {
                // Both ids are padded to 15 characters; with a seed of 120 the first row gets
                // 000000000000120 and the next row 000000000000121.
                userId = userIntMaxValue.ToString().PadLeft(15, '0');
                itemId = itemIntMaxValue.ToString().PadLeft(15, '0');

                strLog = "Import Item Master CSV UserMaster Entry : Inserted new record in UserMaster with Id:" + userId + ",Name : " + dtItem.Rows[rowCount][1].ToString().Trim() + ",Address: " + dtItem.Rows[rowCount][2].ToString().Trim() + " and ERPCode: " + dtItem.Rows[rowCount][8].ToString().Trim();
                strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                sqlCmd.CommandText = strSql;
                // A missing UserId in Session is sent as an empty string by SetParameters.
                SetParameters(sqlCmd, Session.SessionID, (string)Session["UserId"], strLog);
                sqlCmd.ExecuteNonQuery();

                // Eight bound values plus a literal empty string in the fifth place; the insert
                // names no columns, so the values must follow ItemMaster's column order.
                strSql = "Insert Into ItemMaster Values(?,?,?,?,'',?, ?,?,?)";
                sqlCmd.CommandText = strSql;
                SetParameters(sqlCmd, itemId, dtItem.Rows[rowCount][7].ToString().Trim(), userId, dtItem.Rows[rowCount][20].ToString().Trim(), dtItem.Rows[rowCount][9].ToString().Trim(), dtItem.Rows[rowCount][18].ToString().Trim(), dtItem.Rows[rowCount][11].ToString().Trim(), dtItem.Rows[rowCount][21].ToString().Trim());
                sqlCmd.ExecuteNonQuery();

                strLog = "Import Item Master CSV ItemMaster Entry : Inserted new record in ItemMaster with Id:" + itemId + ",LicNo : " + dtItem.Rows[rowCount][9].ToString().Trim();
                strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                sqlCmd.CommandText = strSql;
                SetParameters(sqlCmd, Session.SessionID, (string)Session["UserId"], strLog);
                sqlCmd.ExecuteNonQuery();

                //volume and site
                strSql = "Insert Into ItemDetails Values(?,'BRANCH',?)";
                sqlCmd.CommandText = strSql;
                SetParameters(sqlCmd, itemId, dtItem.Rows[rowCount][13].ToString().Trim());
                sqlCmd.ExecuteNonQuery();

                strSql = "Insert Into ItemDetails Values(?,'AREA',?)";
                sqlCmd.CommandText = strSql;
                SetParameters(sqlCmd, itemId, dtItem.Rows[rowCount][12].ToString().Trim());
                sqlCmd.ExecuteNonQuery();

                strSql = "Insert Into ItemDetails Values(?,'CUSTOMERCLASS',?)";
                sqlCmd.CommandText = strSql;
                SetParameters(sqlCmd, itemId, dtItem.Rows[rowCount][14].ToString().Trim());
                sqlCmd.ExecuteNonQuery();

                strSql = "Insert Into ItemDetails Values(?,'CUSTOMERCLASS2',?)";
                sqlCmd.CommandText = strSql;
                SetParameters(sqlCmd, itemId, dtItem.Rows[rowCount][15].ToString().Trim());
                sqlCmd.ExecuteNonQuery();

                strSql = "Insert Into ItemDetails Values(?,'CUSTOMERGROUP',?)";
                sqlCmd.CommandText = strSql;
                SetParameters(sqlCmd, itemId, dtItem.Rows[rowCount][16].ToString().Trim());
                sqlCmd.ExecuteNonQuery();

                strSql = "Insert Into ItemDetails Values(?,'LICENCETYPE',?)";
                sqlCmd.CommandText = strSql;
                SetParameters(sqlCmd, itemId, dtItem.Rows[rowCount][10].ToString().Trim());
                sqlCmd.ExecuteNonQuery();

                strSql = "Insert Into ItemDetails Values(?,'OCTROIZONE',?)";
                sqlCmd.CommandText = strSql;
                SetParameters(sqlCmd, itemId, dtItem.Rows[rowCount][17].ToString().Trim());
                sqlCmd.ExecuteNonQuery();

                //division and salesman
                System.Data.DataRow[] rowsDS = dtDivisionSalesmanForItem.Select("SrNo = '" + dtItem.Rows[rowCount][0].ToString().Trim().Replace("'", "''") + "'");
                for (int i = 0; i < rowsDS.Length; i++)
                {
                    // The new item id goes into CustomerId, with one row and one audit entry for
                    // each division and salesman pair.
                    strSql = "Insert Into customerdivisionsalesman(CustomerId,DivisionId,UserId) Values(?,?,?)";
                    sqlCmd.CommandText = strSql;
                    SetParameters(sqlCmd, itemId, rowsDS[i][1].ToString().Trim(), rowsDS[i][2].ToString().Trim());
                    sqlCmd.ExecuteNonQuery();

                    strLog = "Import Item Master CSV customerdivisionsalesman Entry : Inserted new record in customerdivisionsalesman with CustomerId:" + itemId + ",DivisionId : " + rowsDS[i][1].ToString().Trim() + ",SalesmanId : " + rowsDS[i][2].ToString().Trim();
                    strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                    sqlCmd.CommandText = strSql;
                    SetParameters(sqlCmd, Session.SessionID, (string)Session["UserId"], strLog);
                    sqlCmd.ExecuteNonQuery();
                }

                // Advanced only after a row's inserts succeed; a failure anywhere rolls the whole
                // batch back.
                userIntMaxValue = userIntMaxValue + 1;
                itemIntMaxValue = itemIntMaxValue + 1;
            }

            if (isDataSaved)
            {
                // Committed before PItem is cleared and prPostItemMaster runs; those two commands
                // use the open connection outside the transaction with CommandTimeout 0, meaning
                // no time limit, so a rollback does not undo their work.
                sqlTran.Commit();
                dtIssue.Rows.Add("Save Data", "", "", "After saving data to usermaster and ItemMaster.");

                strSql = "Delete from PItem";
                System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand(strSql, sqlConn); cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                strSql = "exec prPostItemMaster";
                cmd = new System.Data.Odbc.OdbcCommand(strSql, sqlConn); cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();
                dtIssue.Rows.Add("Save Data", "", "", "After recreating PItem.");
            }
            else
            {
                if (sqlTran != null)
                {
                    sqlTran.Rollback();
                }
            }
        }
        catch (System.Exception ex)
        {
            // An exception from any row rolls back every insert made so far; the last SQL text is
            // logged to show which statement failed.
            isDataSaved = false;
            if (sqlTran != null)
            {
                sqlTran.Rollback();
            }
            dtIssue.Rows.Add("Save Data", "", "", "Application Error : " + ex.Message);
            dgIssueGrid.DataSource = dtIssue;
            dgIssueGrid.DataBind();
            exp.WriteToLog("ImportItemMasterCSV page, SaveData", ex.Message);
            exp.WriteToLog("ImportItemMasterCSV page, SaveData", strSql);
        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
            {
                sqlConn.Close();
            }
            if (dtIssue.Rows.Count > 0)
            {
                WriteToLog(dtIssue);
            }
        }

        return isDataSaved;
    }

    /// <summary>
    /// Appends dtIssue to ImportItemMasterErrorLog.txt in a Log folder under the IMPORTPATH
    /// setting. A new file first gets the header line; each call then writes a timestamp line, one
    /// line per issue with four double-quoted fields such as "Insert","3","","Blank Value", and a
    /// closing blank line.
    /// </summary>
    public void WriteToLog(System.Data.DataTable dt)
    {
        string strFileName = "ImportItemMasterErrorLog.txt";
        string strLogMessage = "";

        string import_path = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        import_path = import_path + "\\Log\\";

        string strPath = import_path + strFileName;
        string strFirstLine = "";

        if (!System.IO.File.Exists(strPath))
        {
            strFirstLine = "Action,Row No,Column Name,Error";
        }

        System.IO.StreamWriter sw = new System.IO.StreamWriter(strPath, true);

        if (strFirstLine != "")
        {
            sw.Write(strFirstLine);
            sw.Write(sw.NewLine);
        }

        sw.Write(System.DateTime.Now.ToString());

        sw.Write(sw.NewLine);

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strLogMessage = string.Empty;
            strLogMessage = "\"" + dt.Rows[i][0].ToString().Trim() + "\",\"" + dt.Rows[i][1].ToString().Trim() + "\",\"" + dt.Rows[i][2].ToString().Trim() + "\",\"" + dt.Rows[i][3].ToString().Trim() + "\"";
            sw.Write(strLogMessage);
            sw.Write(sw.NewLine);
        }
        sw.Write(sw.NewLine);

        sw.Close();
    }


    /// <summary>
    /// Update path: the file's rows, read by position as item id, group, target, branch and display
    /// order, are all checked before anything is written. Writes happen only when no issue row was
    /// recorded, all inside one transaction on conn. Row numbers in issues are the zero-based loop
    /// index, so the first data line shows as 0.
    /// </summary>
    protected void btnImportUpdateCSV_click(object sender, System.EventArgs e)
    {
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNumber");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");

        dtIssue.AcceptChanges();

        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        System.Data.Odbc.OdbcConnection conn;
        System.Data.Odbc.OdbcCommand cmd;
        System.Data.Odbc.OdbcTransaction trans;
        string strSql = "";
        conn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        conn.Open();
        // The transaction starts before the file is read and is passed to every helper, so all
        // updates commit or roll back together.
        trans = conn.BeginTransaction();

        try
        {
            if (FileUpload1.HasFile)
            {
                string serverPath = Server.MapPath("ManualExcelSheet");
                string uploadFileName = GetUploadFileName(FileUpload1.FileName);
                FileUpload1.SaveAs(serverPath + "\\" + uploadFileName);
                string m_filename = serverPath + "\\" + uploadFileName;

                // GetDataTabletFromCSVFile pads ids to 15 characters, lowercases the column names
                // and rethrows parse errors into the catch below.
                System.Data.DataTable dt = GetDataTabletFromCSVFile(m_filename);
                bool isValid = false;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The item id must exist in ITEMMASTER; the group value is passed as SubGroup,
                    // which only feeds the message text.
                    ValidateSubgroup("Update", dt.Columns[0].ColumnName, dt.Rows[i][1].ToString(), "ITEMMASTER", dt.Rows[i][0].ToString().Trim(), true, false, i);  //itemid

                    // For any group other than DIVISION, the target must exist in SUBGROUPMASTER
                    // under that group.
                    if (dt.Rows[i][1].ToString().ToUpper() != "DIVISION")
                    {
                        ValidateSubgroup("Update", dt.Columns[2].ColumnName, dt.Rows[i][1].ToString(), "SUBGROUPMASTER", dt.Rows[i][2].ToString().Trim(), true, false, i);  //targetid
                    }

                    // For DIVISION, a target of ALL skips the lookup, and a non-empty branch must
                    // exist under the BRANCH group.
                    if (dt.Rows[i][1].ToString().ToUpper() == "DIVISION")
                    {
                        ValidateSubgroup("Update", dt.Columns[2].ColumnName, dt.Rows[i][1].ToString(), "SUBGROUPMASTER", dt.Rows[i][2].ToString().Trim(), true, false, i);  //targetid
                        if (dt.Rows[i][3].ToString().ToUpper() != "")
                        {
                            ValidateSubgroup("Update", dt.Columns[3].ColumnName, "BRANCH", "SUBGROUPMASTER", dt.Rows[i][3].ToString().Trim(), true, false, i);  //branchId
                        }
                    }
                }

                // Any issue leaves isValid false, so the else branch below rolls back a
                // transaction that holds no writes yet.
                if (dtIssue.Rows.Count > 0)
                {
                    errUpdateLbl.Text = "File Not Valid";
                    dgIssueGrid.DataSource = dtIssue;
                    dgIssueGrid.DataBind();
                    WriteToLog(dtIssue);
                }
                else
                {
                    // isValid is overwritten by each helper call, and both helpers return true or
                    // throw, so it is true whenever at least one row was applied; a header-only
                    // file leaves it false and shows File Not Valid.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i][1].ToString().ToUpper() != "DIVISION")
                        {
                            isValid = ValidateItemDetailsEntry(dt.Rows[i][0].ToString(), dt.Rows[i][1].ToString().ToUpper(), "ItemDetails", dt.Rows[i][2].ToString(), "", conn, trans);
                        }

                        if (dt.Rows[i][1].ToString().ToUpper() == "DIVISION")
                        {
                            isValid = ValidateItemDetailsEntry(dt.Rows[i][0].ToString(), dt.Rows[i][1].ToString().ToUpper(), "BRANCHDIVISIONITEM", dt.Rows[i][2].ToString(), dt.Rows[i][3].ToString(), conn, trans);
                        }

                        // The display order changes only when the fifth column has text, and after
                        // the group update for the same row.
                        if (!string.IsNullOrEmpty(dt.Rows[i][4].ToString()))
                        {
                            isValid = UpdateDiplayorder(dt.Rows[i][0].ToString(), dt.Rows[i][4].ToString(), conn, trans);
                        }
                    }
                }

                if (isValid)
                {
                    // Commit comes first; clearing PItem and PItemCompetition and running
                    // prPostItemMaster then happen outside the transaction with no time limit.
                    trans.Commit();
                    cmd = new System.Data.Odbc.OdbcCommand(strSql, conn);
                    cmd.CommandText = "Delete from PItem";
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "Delete from PItemCompetition";
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();

                    cmd = new System.Data.Odbc.OdbcCommand(strSql, conn);
                    cmd.CommandText = "exec prPostItemMaster";
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();

                    lblUpdateMessage.Text = "Updated Successfully";
                    errUpdateLbl.Text = "";
                }
                else
                {
                    errUpdateLbl.Text = "File Not Valid";
                    lblUpdateMessage.Text = "";

                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            // An exception is logged, rolls back and leaves both labels blank, since Page_Load
            // cleared them; a failing rollback is logged as well.
            exp.WriteToLog("UpdateItemMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex.ToString());

            try
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
            }
            catch (System.Exception e2)
            {
                exp.WriteToLog("UpdateItemMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", e2.ToString());
            }
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Parser for the update and sequence files: header names become lowercase column names, while
    /// templete keeps them as typed so a display order column is found in any letter case. Column 1
    /// is never padded; any other cell is left-padded with zeros to 15 characters unless empty,
    /// ALL, or in the display order column, so 42 becomes 000000000000042 while ALL and 7 under
    /// displayOrder stay. A short line throws, and the error is logged and rethrown.
    /// </summary>
    protected System.Data.DataTable GetDataTabletFromCSVFile(string csv_file_path)
    {
        System.Data.DataTable csvData = new System.Data.DataTable();
        try
        {
            string[] cells;
            string[] templete;

            string[] lines = System.IO.File.ReadAllLines(csv_file_path);
            cells = lines[0].Split(',');
            templete = lines[0].Split(',');

            int Fieldcount = cells.GetLength(0);

            for (int i = 0; i < Fieldcount; i++)
            {
                csvData.Columns.Add(cells[i].ToLower(), typeof(string));
            }

            System.Data.DataRow csvRow;

            for (int i = 1; i < lines.GetLength(0); i++)
            {
                cells = lines[i].Split(',');
                csvRow = csvData.NewRow();
                for (int j = 0; j < Fieldcount; j++)
                {
                    if (j != 1)
                    {
                        if (cells[j].ToString() != "" && cells[j].ToString().ToUpper() != "ALL" && templete[j].ToString().ToUpper() != "DISPLAYORDER")
                        {
                            csvRow[j] = cells[j].PadLeft(15, '0');
                        }
                        else
                        {
                            csvRow[j] = cells[j];
                        }
                    }
                    else
                    {
                        csvRow[j] = cells[j];
                    }
                }
                csvData.Rows.Add(csvRow);
            }
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("UpdateItemMasterCSV.aspx.cs :GetDataTabletFromCSVFile()", ex.ToString());
            throw;
        }

        return csvData;
    }

    /// <summary>
    /// Writes one group assignment for an item through con inside the caller's transaction and
    /// returns true, or logs and rethrows. For ItemDetails it updates the existing row of the item
    /// and group, so a missing row stays missing. For BRANCHDIVISIONITEM it counts rows of the item
    /// and branch: a count of 0 inserts one, and anything else, including an unreadable count,
    /// updates the division.
    /// </summary>
    public bool ValidateItemDetailsEntry(string ItemId, string SubGroup, string tableName, string value, string BranchId, System.Data.Odbc.OdbcConnection con, System.Data.Odbc.OdbcTransaction trans)
    {
        System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            conn.Open();
            System.Data.Odbc.OdbcCommand cmd;
            string strSql = "";
            string strCount = "";
            bool isValid = true;

            if (tableName != "")
            {
                if ((tableName == "ItemDetails"))
                {
                    strSql = "Update ItemDetails set SubGroupId =? where Groupid = ? and ItemId=?";
                    cmd = new System.Data.Odbc.OdbcCommand(strSql, con);
                    cmd.Transaction = trans;
                    SetParameters(cmd, value, SubGroup, ItemId);
                    cmd.ExecuteNonQuery();
                }

                if (tableName == "BRANCHDIVISIONITEM")
                {
                    cmd = new System.Data.Odbc.OdbcCommand(strSql, con);
                    cmd.Transaction = trans;
                    cmd.CommandTimeout = 0;
                    strSql = "select count(*) from BRANCHDIVISIONITEM where ItemId = ? and BranchId = ?";
                    cmd.CommandText = strSql;
                    SetParameters(cmd, ItemId, BranchId);
                    object objCount = cmd.ExecuteScalar();
                    if (objCount != null && objCount != System.DBNull.Value)
                    {
                        strCount = objCount.ToString();
                    }


                    if (strCount == "0")
                    {
                        strSql = "insert into BRANCHDIVISIONITEM (BranchId,ItemId,DivisionId) values (?,?,?)";
                        cmd.CommandText = strSql;
                        SetParameters(cmd, BranchId, ItemId, value);
                        cmd.ExecuteNonQuery();
                    }

                    else
                    {
                        strSql = "Update BRANCHDIVISIONITEM set DivisionId=? where ItemId=? and BranchId=?";
                        cmd.CommandText = strSql;
                        SetParameters(cmd, value, ItemId, BranchId);
                        cmd.ExecuteNonQuery();
                    }
                }

            }
            return isValid;
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("UpdateItemMasterCSV.aspx.cs :ValidateItemDetailsEntry()", ex.ToString());
            throw;
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Moves one item to a new display order and shifts the items between its old and new place by
    /// one. When the orders are not exactly 1 to N, checked as the distinct count and the maximum
    /// both equalling the item count, every item is first renumbered 1 to N by display order and
    /// then name.
    /// </summary>
    public bool UpdateDiplayorder(string itemId, string displayOrder, System.Data.Odbc.OdbcConnection con, System.Data.Odbc.OdbcTransaction trans)
    {
        System.Data.Odbc.OdbcCommand sqlCmd = null;
        bool isValid = true;

        try
        {
            string strSql = string.Empty;
            string dbItemCount = string.Empty;
            string dbDisplayOrder = string.Empty;
            string dbMaxDisplayOrder = string.Empty;
            string dbPrevDisplayOrderbaseOnItemId = string.Empty;

            strSql = "select count(*) from itemmaster";
            sqlCmd = new System.Data.Odbc.OdbcCommand(strSql, con);
            sqlCmd.CommandTimeout = 0;
            sqlCmd.Transaction = trans;
            object objCount = sqlCmd.ExecuteScalar();
            if (objCount != null && objCount != System.DBNull.Value)
            {
                dbItemCount = objCount.ToString();
            }

            strSql = "select count(distinct displayorder) from itemmaster";
            sqlCmd = new System.Data.Odbc.OdbcCommand(strSql, con);
            sqlCmd.CommandTimeout = 0;
            sqlCmd.Transaction = trans;
            object objdisplayOrder = sqlCmd.ExecuteScalar();
            if (objdisplayOrder != null && objdisplayOrder != System.DBNull.Value)
            {
                dbDisplayOrder = objdisplayOrder.ToString();
            }

            strSql = "select max(displayorder) from  itemmaster";
            sqlCmd = new System.Data.Odbc.OdbcCommand(strSql, con);
            sqlCmd.CommandTimeout = 0;
            sqlCmd.Transaction = trans;
            object objmaxdisplayOrder = sqlCmd.ExecuteScalar();
            if (objmaxdisplayOrder != null && objmaxdisplayOrder != System.DBNull.Value)
            {
                dbMaxDisplayOrder = objmaxdisplayOrder.ToString();
            }

            // A missing item or a null order leaves this value empty, and Convert.ToInt32 below
            // then throws, which is logged and rethrown.
            strSql = "Select displayorder from itemmaster where id=?";
            sqlCmd = new System.Data.Odbc.OdbcCommand(strSql, con);
            sqlCmd.CommandTimeout = 0;
            sqlCmd.Transaction = trans;
            SetParameters(sqlCmd, itemId);
            object objdisplayorderForItemId = sqlCmd.ExecuteScalar();
            if (objdisplayorderForItemId != null && objdisplayorderForItemId != System.DBNull.Value)
            {
                dbPrevDisplayOrderbaseOnItemId = objdisplayorderForItemId.ToString();
            }

            // For orders 1, 2, 2, 4 across four items the distinct count is 3, so renumbering runs
            // and gives 1, 2, 3, 4, with the tie broken by name.
            if (dbItemCount != dbDisplayOrder || (dbItemCount != dbMaxDisplayOrder))
            {
                strSql = "With cte As( SELECT displayorder,name,ROW_NUMBER() OVER (ORDER BY displayorder,name) AS RN FROM Itemmaster ) UPDATE cte SET displayorder=RN";

                sqlCmd = new System.Data.Odbc.OdbcCommand(strSql, con);
                sqlCmd.CommandTimeout = 0;
                sqlCmd.Transaction = trans;
                sqlCmd.ExecuteNonQuery();

            }

            // The item takes its new order first; the shift below excludes it by id.
            strSql = "update Itemmaster set displayorder=? where id=?";
            sqlCmd = new System.Data.Odbc.OdbcCommand(strSql, con);
            sqlCmd.CommandTimeout = 0;
            sqlCmd.Transaction = trans;
            SetParameters(sqlCmd, displayOrder, itemId);
            sqlCmd.ExecuteNonQuery();
            string[] shiftValues;
            // Moving later shifts the old-to-new range down, moving earlier shifts the new-to-old
            // range up; shiftValues lists id, upper bound and lower bound to match the markers.
            // With orders 1 to 5, moving the item at 2 to 4 turns the items at 3 and 4 into 2 and
            // 3, and moving it back turns those at 2 and 3 into 3 and 4. Equal orders take the
            // second branch and change nothing in a gapless sequence.
            if (System.Convert.ToInt32(displayOrder) > System.Convert.ToInt32(dbPrevDisplayOrderbaseOnItemId))
            {
                strSql = "update Itemmaster set displayorder=displayorder - 1 where id <> ? and displayorder <= ? and displayorder >= ?";
                shiftValues = new string[] { itemId, displayOrder, dbPrevDisplayOrderbaseOnItemId };
            }
            else
            {
                strSql = "update Itemmaster set displayorder=displayorder + 1 where id <> ? and displayorder <= ? and displayorder >= ?";
                shiftValues = new string[] { itemId, dbPrevDisplayOrderbaseOnItemId, displayOrder };
            }
            sqlCmd = new System.Data.Odbc.OdbcCommand(strSql, con);
            sqlCmd.CommandTimeout = 0;
            sqlCmd.Transaction = trans;
            SetParameters(sqlCmd, shiftValues);
            sqlCmd.ExecuteNonQuery();

            return isValid;
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("UpdateDiplayorder.aspx.cs :ValidateItemDetailsEntry()", ex.ToString());
            isValid = false;
            throw;
        }
    }

    /// <summary>
    /// Builds the insert header: Srno, Name, Volume, one Conversion To column for each UOMMaster
    /// row after the first, named from that row's second field, or BottlePerCase when there are
    /// none, then 21 fixed names, one column per applicable group in GroupId order, and BranchId
    /// last. With three UOMMaster rows and two groups that gives 29 names. Query errors are logged
    /// and rethrown.
    /// </summary>
    private string CreateHeaderRow()
    {
        string csvHeading = string.Empty;
        System.Data.Odbc.OdbcConnection odbcConn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            csvHeading = "Srno,Name,Volume,";
            string _sql = "select * from UOMMaster where formula is null order by id";
            System.Data.DataSet dsUOMMaster = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", _sql);

            if (dsUOMMaster.Tables[0].Rows.Count > 0)
            {
                for (int i = 1; i < dsUOMMaster.Tables[0].Rows.Count; i++)
                {
                    csvHeading = csvHeading + "Conversion To " + dsUOMMaster.Tables[0].Rows[i][1].ToString() + ",";
                }
            }
            else
            {
                csvHeading = csvHeading + "BottlePerCase,";
            }

            csvHeading = csvHeading + "Alias,ExportCode,DisplayOrder,SchemeBPC,RATEAPPLICABILITY,IsActive,ERPCODE,TSMRelevance,ReportingQuantity,StockNorm,MRP,PTS,PTR,Rate,WeightInGrams,ReorderLevel,IsDashboard,ReportingUOMID,NetRate,HierarchyID,CompanyID,";

            //Dynamic Group
            _sql = "select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in('ITEM','DISTRIBUTOR','BRANCH','DISTRIBUTORGROUP','ITEMALIAS','UOM','DEALERCODE','MINOR','MAJOR','SUBFRANCHISE','FRANCHISE','GROUPDESCREPTION','BUSINESSGROUP','BRANDALIAS','DISTBRANCH') order by GroupId";
            System.Data.DataSet dsGroupMaster = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", _sql);

            for (int i = 0; i < dsGroupMaster.Tables[0].Rows.Count; i++)
            {
                csvHeading = csvHeading + dsGroupMaster.Tables[0].Rows[i][0].ToString() + ",";
            }
            csvHeading = csvHeading + "BranchId";
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :CreateHeaderRow()", ex.ToString());
            throw;
        }
        finally
        {
            if (odbcConn.State == System.Data.ConnectionState.Open)
            {
                odbcConn.Close();
            }
        }
        return csvHeading;
    }

    /// <summary>
    /// Writes a header-only insert template into the page folder, named from the session UserName,
    /// the template kind and a timestamp, then registers a startup script that opens it in a new
    /// window. The script key is shared by the three download handlers and registered at most once
    /// per response.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, System.EventArgs e)
    {
        string sFilename = string.Empty;
        string path = string.Empty;
        string hpath = string.Empty;
        string strScript = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";
        try
        {
            sFilename = (string)Session["UserName"] + "_ImportItemMasterInsertTemplate_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            path = Server.MapPath(sFilename);
            hpath = sFilename;

            System.IO.StreamWriter sw = new System.IO.StreamWriter(path, false);


            // Uses the same CreateHeaderRow as validation, so a template downloaded now passes the
            // header check while UOMMaster and GroupApplicability stay unchanged.
            csvHeading = CreateHeaderRow();
            string strHeader = csvHeading;

            if (strHeader.Length > 0)
            {
                sw.Write(strHeader);
                sw.Write(sw.NewLine);
            }

            sw.Close();
            strScript = "<script language=JavaScript>window.open('" + hpath + "','ImportItemMasterInsertTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
            }

            lblCreateInsertMessage.Text = "Item Master Insert template downloded succesfully.";

        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Master Insert template";
        }

    }

    protected void btnUpdateTemplate_Click(object sender, System.EventArgs e)
    {
        string sFilename = string.Empty;
        string path = string.Empty;
        string hpath = string.Empty;
        string strScript = string.Empty;
        
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {
            sFilename = (string)Session["UserName"] + "_ImportItemMasterUpdateTemplate_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            path = Server.MapPath(sFilename);
            hpath = sFilename;

            System.IO.StreamWriter sw = new System.IO.StreamWriter(path, false);

            // The five names match the positions btnImportUpdateCSV_click reads: item id, group,
            // target, branch and display order.
            string strHeader = "itemid,groupid,targetid,branchid,displayOrder";

            if (strHeader.Length > 0)
            {
                sw.Write(strHeader);
                sw.Write(sw.NewLine);
            }

            sw.Close();
            strScript = "<script language=JavaScript>window.open('" + hpath + "','ImportItemMasterUpdateTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
            }

            lblCreateInsertMessage.Text = "Item Master Update template downloded succesfully.";
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :btnUpdateTemplate_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Master Update template";
        }
    }

    protected void btnUpdateSeqTemplateDownload_Click(object sender, System.EventArgs e)
    {
        string sFilename = string.Empty;
        string path = string.Empty;
        string hpath = string.Empty;
        string strScript = string.Empty;

        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";

        try
        {
            sFilename = (string)Session["UserName"] + "_ImportItemMasterSequenceTemplate_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            path = Server.MapPath(sFilename);
            hpath = sFilename;

            System.IO.StreamWriter sw = new System.IO.StreamWriter(path, false);

            // Two columns, item id and display order, as btnUpdateItemSequence_Click reads them by
            // position.
            string strHeader = "itemid,displayOrder";

            if (strHeader.Length > 0)
            {
                sw.Write(strHeader);
                sw.Write(sw.NewLine);
            }

            sw.Close();
            strScript = "<script language=JavaScript>window.open('" + hpath + "','ImportItemMasterSequenceTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
            }

            lblCreateInsertMessage.Text = "Item Master Sequence template downloded succesfully.";
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :btnUpdateTemplate_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Item Master Sequence template";
        }
    }

    /// <summary>
    /// Applies the sequence file row by row through UpdateDiplayorder in one transaction, so each
    /// move sees the moves before it. Commit needs at least one applied row; no file or a
    /// header-only file rolls back and shows File Not Valid through the update labels, and any
    /// exception rolls back and is logged with no message.
    /// </summary>
    protected void btnUpdateItemSequence_Click(object sender, System.EventArgs e)
    {
        System.Data.Odbc.OdbcConnection conn;
        System.Data.Odbc.OdbcCommand cmd;
        System.Data.Odbc.OdbcTransaction trans;
        string strSql = string.Empty;
        bool isValid = false;
        conn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        conn.Open();
        trans = conn.BeginTransaction();

        try
        {
            if (FileUpload2.HasFile)
            {
                string serverPath = Server.MapPath("ManualExcelSheet");
                string uploadFileName = GetUploadFileName(FileUpload2.FileName);
                FileUpload2.SaveAs(serverPath + "\\" + uploadFileName);
                string m_filename = serverPath + "\\" + uploadFileName;

                // Column 0 is padded to 15 characters, while column 1, the display order, is never
                // padded.
                System.Data.DataTable dt = GetDataTabletFromCSVFile(m_filename);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    isValid = UpdateDiplayorder(dt.Rows[i][0].ToString(), dt.Rows[i][1].ToString(), conn, trans);
                }
            }

            if (isValid)
            {
                // Commit comes before PItem and PItemCompetition are cleared and prPostItemMaster
                // runs, so those steps sit outside the transaction.
                trans.Commit();
                strSql = "Delete from PItem";
                cmd = new System.Data.Odbc.OdbcCommand(strSql, conn);
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                strSql = "Delete from PItemCompetition";
                cmd = new System.Data.Odbc.OdbcCommand(strSql, conn);
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                strSql = "exec prPostItemMaster";
                cmd = new System.Data.Odbc.OdbcCommand(strSql, conn);
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                lblUpdateMessage.Text = "Updated Successfully";
                errUpdateLbl.Text = "";
            }
            else
            {
                errUpdateLbl.Text = "File Not Valid";
                lblUpdateMessage.Text = "";

                if (trans != null)
                {
                    trans.Rollback();
                }
            }
        }
        catch (System.Exception ex)
        {
            if (trans != null)
            {
                trans.Rollback();
            }
            exp.WriteToLog("ImportItemMasterCSV.aspx.cs :CreateHeaderRow()", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
}
