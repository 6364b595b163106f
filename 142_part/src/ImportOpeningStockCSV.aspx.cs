/*
 * Imports opening stock from an uploaded CSV in two postbacks: validate first, then import. The
 * validate button saves the upload under a fresh name, parses it into a string table and checks it
 * against the database and itself. The check adds every problem to the shared dtIssue table, binds
 * it to the grid and logs it. If the file passes, the parsed table and a flag are kept in Session
 * and the import button is enabled. The import button sends that Session table to a stored
 * procedure, then clears the Session entries. Page_Load runs a per-user page access check first,
 * and every button handler stops early when that check denied access.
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
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Code-behind page; the protected control fields match the markup controls, and the private fields
/// below live only for one request because ASP.NET creates a new page instance per request.
/// </summary>
public class ImportOpeningStockCSV : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected UserControl_RedirectToLogin ucId;
    protected ScriptManager Scriptmanager1;
    protected Label lblHeading;
    protected Label lblInsert;
    protected Button btnInsertDownload;
    protected Label errCreateInsertLbl;
    protected Label lblCreateInsertMessage;
    protected Panel Panel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane3;
    protected FileUpload fupImportCSV;
    protected Label lblDate;
    protected TextBox txtDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label lblConsider;
    protected DropDownList ddlInvTP;
    protected Button btnValidate;
    protected Button btnImportInsertCSV;
    protected Label errInsertLbl;
    protected Label lblInsertMessage;
    protected Panel InsertCSV;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected AjaxControlToolkit.Accordion MyAccordion;
    protected DataGrid dgIssueGrid;
    protected HtmlForm Form1;

    /// <summary>
    /// Helper used here for single-value lookups on the ODBC connection string (settings reads in
    /// Page_Load and WriteToLog).
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Logger for exceptions and progress messages; the issue-table log written by WriteToLog is a
    /// separate file.
    /// </summary>
    Export exp = new Export();    
    /// <summary>
    /// Expected header, in order; ValidateFile compares the file's columns to it by position, and
    /// btnInsertDownload_Click writes it as the template's only line.
    /// </summary>
    private string csvHeading = "DistributorId,ItemId,UOM,Quantity";
    private string errMessage = "";
    /// <summary>
    /// Issue list shared by ValidateFile, ValidateSubgroup, IsNumeric and SaveData; each appends
    /// rows of Action, RowNo, ColumnName, Error. ValidateFile decides validity only from whether
    /// any row was added.
    /// </summary>
    private DataTable dtIssue = new DataTable();
    private string strDivisionIds = "";
    /// <summary>
    /// Picks the login page Page_Load redirects to when its access check throws; a missing setting
    /// reads as false.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

    /// <summary>
    /// Connection and commands used only by the access check in Page_Load.
    /// </summary>
    private OdbcConnection conUrl;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;
    /// <summary>
    /// Runs at the user control's Init, before Page_Load, so the redirect check in the control
    /// happens first.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    /// <summary>
    /// Set by Page_Load when it redirects for lack of rights; Redirect is called with false, so
    /// postback events still fire and each handler tests this flag first.
    /// </summary>
    private bool isAccessDenied;
    /// <summary>
    /// Checks page rights, clears the result labels, and on the first GET fills the stock-type
    /// list.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // The path with every slash removed is the key into CONTROLMASTER.Url, e.g.
            // "/app/ImportOpeningStockCSV.aspx" becomes "appImportOpeningStockCSV.aspx".
            string pagePath = HttpContext.Current.Request.FilePath;
            if (conUrl.State == ConnectionState.Closed) conUrl.Open();
            // Returns a row only when this login has a CONTROLACCESSRIGHTS entry for the first
            // CONTROLMASTER record with this Url.
            string strSQL = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strSQL, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pagePath.Replace("/", "");

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pagePath.Replace("/", "");
            // Access is denied only when the user has no right and the page is registered in
            // CONTROLMASTER; a page with no CONTROLMASTER row is open to everyone.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // Redirect without ending the thread plus CompleteRequest skips the rest of the
                // pipeline, but the page's own events still run, hence the flag set next.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            exp.WriteToLog("ImportOpeningStockCSV.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any failure in the check, including a missing Session login, sends the user to the
            // configured login page.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("ImportOpeningStockCSV.aspx.cs :Page Load ", ex.ToString());
        }
        lblInsertMessage.Text = "";
        errInsertLbl.Text = "";

        // On the first load the setting is read once; ViewState then keeps the list items across
        // postbacks.
        if (!Page.IsPostBack)
        {
            string[] subGroup = null;
            // The setting holds a comma-separated list of names, e.g. "A,B" gives items A with
            // value "0" and B with value "1".
            string DivId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'ConsiderReportDate'");
            string DivVal = DivId.ToString();

            subGroup = DivVal.Split(',');
            for (int i = 0; i < subGroup.Length; i++)
            {
                // The item value is its position; SaveData sends SelectedIndex, so the order in
                // the setting is what the stored procedure receives.
                ddlInvTP.Items.Add(new ListItem(subGroup[i], i.ToString()));
            }
        }
    }
    /// <summary>
    /// Validate step: saves the upload, parses it, runs ValidateFile, and on success stores the
    /// table and flag in Session for btnImportInsertCSV_Click.
    /// </summary>
    protected void btnValidateInsertCSV_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";
        // Clears a grid left from an earlier attempt; ValidateFile binds it again only when issues
        // exist.
        dgIssueGrid.DataSource = null;
        dgIssueGrid.DataBind();

        try
        {
            if (fupImportCSV.PostedFile.FileName != "")
            {
                if (txtDate.Text != "")
                {
                    // A GUID name in the ManualExcelSheet folder keeps uploads from different
                    // users or attempts from overwriting each other.
                    string filename = Guid.NewGuid().ToString("N") + ".csv";
                    string pathToCheck = Path.Combine(Server.MapPath("ManualExcelSheet"), filename);
                    fupImportCSV.PostedFile.SaveAs(pathToCheck);
                    DataSet ds = new DataSet();

                    // ReadCSVToTable returns null if parsing throws; ValidateFile then fails
                    // inside its try and reports an application error, so the file is rejected.
                    DataTable dtCSVData = ReadCSVToTable(Server.MapPath("ManualExcelSheet"), filename, "*");
                    bool isValidFile = ValidateFile(dtCSVData);
                    if (isValidFile)
                    {
                        // The validated table is kept in Session so the import postback works on
                        // what was checked rather than on a new upload.
                        Session["dtCSVData"] = dtCSVData;
                        Session["isValidFile"] = isValidFile;
                        // The import button is the only path to SaveData and is enabled only after
                        // a successful validation.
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
    /// Import step: needs the Session flag and table from a successful validation in the same
    /// session; without them it does nothing and shows no message.
    /// </summary>
    protected void btnImportInsertCSV_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }

        errInsertLbl.Text = "";
        lblInsertMessage.Text = "";

        bool isValidFile = false;
        DataTable dtCSVData = null;

        try
        {
            // Both Session entries are read independently; a missing flag leaves isValidFile false
            // and nothing is saved.
            if (Session["isValidFile"] != null)
            {
                isValidFile = (bool)Session["isValidFile"];
            }

            if (Session["dtCSVData"] != null)
            {
                dtCSVData = (DataTable)Session["dtCSVData"];
            }

            if (isValidFile)
            {
                // SaveData reports its own errors into dtIssue and the log; here only the result
                // picks the label.
                bool hasSaved = SaveData(dtCSVData);

                if (hasSaved)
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
            // Cleared whether the import succeeded, failed or threw, so every import needs a fresh
            // validation and a second click cannot import the same data twice.
            Session["isValidFile"] = null;
            Session["dtCSVData"] = null;
            btnImportInsertCSV.Enabled = false;
        }
    }
    /// <summary>
    /// Fills dtIssue and returns true only if no issue row was added. Checks run in this order:
    /// header, then row values, then duplicates. The grid is bound and the issue table logged
    /// either way.
    /// </summary>
    public bool ValidateFile(DataTable dtData)
    {
        bool IsValid = true;
        List<string> l = new List<string>();
        string str = "";
        // Columns are added on each call; within one request this method runs once, on a fresh
        // page instance.
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        string[] ColName = null;
        ColName = csvHeading.Split(',');

        try
        {
            // Compares each file column to the heading at the same position after trimming, e.g.
            // "ItemId,DistributorId,..." gives two "Header Mismatch" rows. A file with more than
            // four columns runs past the four names and is caught below as an application error.
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                if (dtData.Columns[i].ColumnName.Trim() != ColName[i].ToString().Trim())
                {
                    IsValid = false;
                    dtIssue.Rows.Add(new object[] { "Insert", "Header", dtData.Columns[i].ColumnName, "Header Mismatch" });

                }
            }

            DataView dview = new DataView(dtData);

            // Row numbers reported are 1-based data rows, so the header line is not counted.
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                try
                {
                    // Blank distributor values skip the lookup, because ValidateSubgroup only
                    // builds the PDistributor query for non-empty values; the return values are
                    // ignored and only the issue rows count.
                    ValidateSubgroup("Insert", dtData.Columns[0].ColumnName, "Distributor", "PDistributor", dtData.Rows[i][0].ToString().Trim(), false, (i + 1));
                    ValidateSubgroup("Insert", dtData.Columns[1].ColumnName, "ITEM", "ITEMMASTER", dtData.Rows[i][1].ToString().Trim(), false, (i + 1));
                    ValidateSubgroup("Insert", dtData.Columns[2].ColumnName, "UOM", "UOMMASTER", dtData.Rows[i][2].ToString().Trim(), false, (i + 1));
                    // Quantity must parse as a double; failures add an issue row with the row
                    // number.
                    IsNumeric(dtData.Rows[i][3].ToString().Trim(), (i + 1));
                }
                catch (Exception ex)
                {
                    dtIssue.Rows.Add(new object[] { "Insert", "", "", "Application Error : " + ex.Message });
                }
            }

            l.Clear();
            // Distinct over all four columns; fewer distinct rows than file rows means at least
            // one exact duplicate line.
            DataTable dtUniquevalue1 = dview.ToTable(true, "DistributorId", "ItemId", "UOM", "Quantity");

            // One message covers all exact duplicates and names no row.
            if (dtData.Rows.Count > dtUniquevalue1.Rows.Count)
            {

                IsValid = false;
                dtIssue.Rows.Add(new object[] { "Insert", "", "", "Duplicate Records in File" });
          
            }

            l.Clear();
            // Distinct (Distributor, Item) pairs, taken from the already de-duplicated rows.
            DataTable dtUniquevalue = dtUniquevalue1.DefaultView.ToTable(true, "DistributorId", "ItemId");
            
            // Distinct (Distributor, Item, UOM) triples; more triples than pairs means some pair
            // appears with more than one UOM.
            DataTable dtUniquevalue2 = dtUniquevalue1.DefaultView.ToTable(true, "DistributorId", "ItemId", "UOM");
            // E.g. rows (D1,I1,KG) and (D1,I1,BOX) give two triples but one pair. The loop keys
            // each triple by distributor plus item text and reports the second and later triples
            // for an already-seen key.
            if (dtUniquevalue2.Rows.Count > dtUniquevalue.Rows.Count)
            {
                IsValid = false;
                for (int i = 0; i < dtUniquevalue2.Rows.Count;i++ )
                {
                    str = "";
                    if (i == 0)
                    {
                        l.Add(dtUniquevalue2.Rows[i][0].ToString() + dtUniquevalue2.Rows[i][1].ToString());
                    }
                    else if (l.Contains(dtUniquevalue2.Rows[i][0].ToString() + dtUniquevalue2.Rows[i][1].ToString()))
                    {
                        for (int j = 0; j < dtUniquevalue2.Columns.Count; j++)
                        {
                            str = str + dtUniquevalue2.Rows[i][j].ToString() + ",";
                        }
                        dtIssue.Rows.Add(new object[] { "Insert", "", "UOM", "Duplicate UOM in File for same Distributor and Item at row -- " + str });
                    }
                    else
                    {
                        l.Add(dtUniquevalue2.Rows[i][0].ToString() + dtUniquevalue2.Rows[i][1].ToString());
                    }
                }
            }

            l.Clear();

            // More distinct full rows than triples means some (Distributor, Item, UOM) has more
            // than one quantity. These are reported the same way, keyed by the first three values;
            // the IsValid change for this case comes from the issue-count check below.
            if (dtUniquevalue1.Rows.Count > dtUniquevalue2.Rows.Count)
             {
                 for (int i = 0; i < dtUniquevalue1.Rows.Count; i++)
                 {
                     str = "";
                     if (i == 0)
                     {
                         l.Add(dtUniquevalue1.Rows[i][0].ToString() + dtUniquevalue1.Rows[i][1].ToString() + dtUniquevalue1.Rows[i][2].ToString());
                     }
                     else if (l.Contains(dtUniquevalue1.Rows[i][0].ToString() + dtUniquevalue1.Rows[i][1].ToString() + dtUniquevalue1.Rows[i][2].ToString()))
                     {
                         for (int j = 0; j < dtUniquevalue1.Columns.Count; j++)
                         {
                             str = str + dtUniquevalue1.Rows[i][j].ToString() + ",";
                         }
                         dtIssue.Rows.Add(new object[] { "Insert", "", "Quantity", "Duplicate Quantity for same Distributor,Item and UOM in File at row -- " + str });
                     }
                     else
                     {
                         l.Add(dtUniquevalue1.Rows[i][0].ToString() + dtUniquevalue1.Rows[i][1].ToString() + dtUniquevalue1.Rows[i][2].ToString());
                     }
                 }
             }


             // Every issue from any check, including lookup misses and non-numeric quantities that
             // never set IsValid themselves, makes the file invalid here.
             if (dtIssue.Rows.Count > 0)
             {
                 IsValid = false;
                 dgIssueGrid.DataSource = dtIssue;
                 dgIssueGrid.DataBind();
             

                 WriteToLog(dtIssue);
             }
             else
             {
                 // On success an info row is added so the log still records the validation; the
                 // grid is not bound in this case.
                 dtIssue.Rows.Add(new object[] { "Insert", "", "", "Application Info : Valid File" });

                 
                 WriteToLog(dtIssue);
             }
        }
        catch (Exception ex)
        {
            dtIssue.Rows.Add(new object[] { "Insert", "", "", "Application Error : " + ex.Message });
            if (dtIssue.Rows.Count > 0)
            {
                IsValid = false;
                dgIssueGrid.DataSource = dtIssue;
                dgIssueGrid.DataBind();
              
                WriteToLog(dtIssue);
            }
        }
        return IsValid;
    }

    /// <summary>
    /// Checks one cell against a master table and appends issue rows to dtIssue; the bool result
    /// mirrors those rows. For each table name at most one existence query is built. The ERPCode
    /// and UOM checks run after it as separate queries. ReturnScaler gives an empty string both for
    /// no row and for a failed query, and both read as "not present".
    /// </summary>
    public bool ValidateSubgroup(string strAction, string columnName, string SubGroup, string tableName, string value, bool isCompulsory, int rowNo)
    {
        string strSQL = "";
        string rValue = "";
        string rString = string.Empty;
        bool retValue = true;
        OdbcCommand cmd = new OdbcCommand();
        // Blank-value check only applies when isCompulsory; every call in ValidateFile passes
        // false.
        if (isCompulsory && value.Trim() == "")
        {
            dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), SubGroup, "Blank Value" });
            retValue = false;
        }
        // Flag-style columns (no lookup table) must be exactly "0" or "1".
        if (SubGroup != "" && tableName == "" && value != "0" && value != "1")
        {
            dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), SubGroup, "Incorrect Value(value should be 0 or 1)" });
            retValue = false;
        }

        if (tableName != "")
        {
            // For the DIVISION group the parameters are always added, but with value ALL strSQL
            // stays empty, so no query runs and ALL is accepted.
            if (tableName == ("SUBGROUPMASTER") && SubGroup == "DIVISION")
            {
                if (value.ToUpper() != "ALL")
                {
                    strSQL = "select id from SUBGROUPMASTER where Groupid = ? and Id = ?";
                }
                cmd.CommandText = strSQL;
                cmd.Parameters.Add(new OdbcParameter("Groupid", OdbcType.VarChar)).Value = SubGroup;
                cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = value.PadLeft(15, '0');
            }
            else if (tableName == ("SUBGROUPMASTER") && value.ToUpper() != "ALL")
            {
                strSQL = "select id from SUBGROUPMASTER where Groupid = ? and Id = ?";
                cmd.CommandText = strSQL;
                cmd.Parameters.Add(new OdbcParameter("Groupid", OdbcType.VarChar)).Value = SubGroup;  
                cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = value.PadLeft(15,'0');
            }
            else if (tableName == ("GroupFirmMaster") && value != "")
            {
                strSQL = "select id from GroupFirmMaster where id= ?";
                cmd.CommandText = strSQL;
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = value.PadLeft(15, '0');
            }
            else if (tableName == ("PDistributor") && value != "")
            {
                strSQL = "select distributorId from PDistributor where distributorId= ?";
                cmd.CommandText = strSQL;
                cmd.Parameters.Add(new OdbcParameter("distributorId", OdbcType.VarChar)).Value = value.PadLeft(15, '0');
            }
            else if (tableName == ("USERMASTER") && columnName != "ERPCode")
            {
                strSQL = "select id from USERMASTER where id=? and type =?";
                cmd.CommandText = strSQL;
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = value.PadLeft(15, '0');
                cmd.Parameters.Add(new OdbcParameter("type", OdbcType.VarChar)).Value = 2;
            }
            else if (tableName == ("CUSTOMERMASTER"))
            {
                strSQL = "select CustomerId as id from PCustomer where CustomerId= ?";
                cmd.CommandText = strSQL;
                cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = value.PadLeft(15, '0');
            }
            else if (tableName == ("ITEMMASTER"))
            {
                strSQL = "select ItemId as id from VW_PITEM where ItemId=?";
                cmd.CommandText = strSQL;
                cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = value.PadLeft(15, '0');
            }

            // Runs the one lookup chosen above; the cell is left-padded with zeros to 15
            // characters, e.g. "123" is looked up as "000000000000123".
            if (strSQL != "")
            {
                rValue = ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], cmd);
                // An empty result means no matching row, or a lookup that threw an ODBC error and
                // was logged.
                if (rValue == "")
                {
                    dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), columnName, SubGroup + " with Id " + value.PadLeft(15, '0') + " is not present in " + tableName });
                    retValue = false;
                }
                // A fresh command is needed because the one above already holds parameters, and
                // the later checks add their own.
                cmd = new OdbcCommand();
            }
            
            // For ERPCode the rule is inverted: a match on a type 4 user is an error, because the
            // code must not exist yet.
            if (tableName == ("USERMASTER") && columnName == "ERPCode" && value != "")
            {
                strSQL = "select id from USERMASTER where ERPCode= ? and type = ?";
                cmd.CommandText = strSQL;
                cmd.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = value.PadLeft(15, '0');
                cmd.Parameters.Add(new OdbcParameter("type", OdbcType.VarChar)).Value = 4;

                rValue = ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], cmd);
                if (rValue != "")
                {
                    dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), columnName, "ERPCode with value " + value.PadLeft(15, '0') + " is allready present in table " + tableName });
                    retValue = false;
                }
                cmd = new OdbcCommand();
            }

            // UOMs are matched by description as written, without padding. The ID found is then
            // used to check that a conversion exists.
            if (tableName == ("UOMMASTER"))
            {
                strSQL = "select ID from UOMMaster where UOMDescription=?";
                cmd.CommandText = strSQL;
                cmd.Parameters.Add(new OdbcParameter("UOMDescription", OdbcType.VarChar)).Value = value.Trim();
                if (strSQL != "")
                {
                    rValue = ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], cmd);

                    cmd = new OdbcCommand();
                    if (rValue == "")
                    {
                        dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), columnName, "UOM with Name " + value.Trim() + " not present in UOMMaster." });
                        retValue = false;
                    }
                    else  // CHECK CONVERSION FORMULA
                    {
                        // A UOM passes only if it has a non-zero ConvToBase or, failing that, a
                        // ConversionFormula; an empty result from either is reported.
                        strSQL = "select case when ConvToBase <> '0' then isnull(ConvToBase,'') else isnull(ConversionFormula,'') end from uommaster where id= ?";
                        cmd.CommandText = strSQL;
                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = rValue;
                        rString = ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], cmd);

                        if (rString == "")
                        {
                            dtIssue.Rows.Add(new object[] { strAction, rowNo.ToString(), columnName, "Conversion Formula for " + value.Trim() + " is not present in UOMMaster." });
                            retValue = false;
                        }
                    }
                }
            }

        }

        // Callers in this page ignore the result and rely on the issue rows in dtIssue.
        return retValue;
    }

    /// <summary>
    /// Parses the saved CSV by splitting each line on commas, with no quote handling; the first
    /// line supplies the column names. Values are trimmed, and the first two columns, when
    /// non-blank, are left-padded with zeros to 15 characters so they match the padded ids
    /// ValidateSubgroup looks up. Returns null if anything throws, after logging it. The columnName
    /// argument is not read.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string fileName, string columnName)
    {
        DataTable dtResult = null;
        DataTable dtResult1 = new DataTable();

        try
        {

            DataRow Row;
            DataTable dt = new DataTable();
            string line = null;
            int i = 0;
            // The path is joined with a backslash, so it assumes a Windows file system path from
            // Server.MapPath.
            using (StreamReader sr = File.OpenText(path + "\\" + fileName))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    // Split always yields at least one element, so every line, even an empty one,
                    // is handled below.
                    string[] words = line.Split(new string[] { "," }, StringSplitOptions.None);
                    if (words.Length > 0)
                    {

                        // i counts header fields and stays above zero after the first line, so
                        // only that line becomes columns.
                        if (i == 0)
                            foreach (string word in words)
                            {
                                dt.Columns.Add(word);
                                i++;
                            }
                        else
                        {
                            DataRow dr = dt.NewRow();
                            // Assigning ItemArray fails if a line has more fields than the header,
                            // which ends parsing and returns null. Shorter lines leave the
                            // remaining columns empty.
                            dr.ItemArray = words;
                            dt.Rows.Add(dr);
                        }
                    }
                }
            }

            i = 0;
         
            for (; i < dt.Columns.Count; i++)
            {
                dtResult1.Columns.Add(dt.Columns[i].ColumnName, System.Type.GetType("System.String"));
            }

            i = 0;

            for (; i < dt.Rows.Count; i++)
            {
                Row = dtResult1.NewRow();
               
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // E.g. distributor "  45 " becomes "000000000000045"; a blank id stays blank
                    // so the distributor blank check in ValidateSubgroup still applies.
                    if (dt.Rows[i][j].ToString().Trim() != "" && (j == 0 || j == 1))
                    {
                        Row[j] = dt.Rows[i][j].ToString().Trim().PadLeft(15, '0');
                    }
                    else
                    {
                        Row[j] = dt.Rows[i][j].ToString().Trim();
                    }
                }
                
                dtResult1.Rows.Add(Row);
            }
            dtResult = dtResult1;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportOpeningStockCSV.aspx.cs :ReadCSVToTable()", ex.ToString());
        }
        // Null only when an exception was caught above; a header-only file gives a table with no
        // rows.
        return dtResult;
    }


    /// <summary>
    /// Sends the whole validated table to the stored procedure in one call. Success is reported
    /// only when its first result set starts with "1". The outcome is written to dtIssue and
    /// logged.
    /// </summary>
    public bool SaveData(DataTable dtData)
    {
        bool IsValid = true;
        string sSQL = "";
        // dtIssue is cleared here because this runs on a separate postback after validation, with
        // a fresh, column-less table on this page instance.
        dtIssue.Rows.Clear();
        dtIssue.Columns.Add("Action");
        dtIssue.Columns.Add("RowNo");
        dtIssue.Columns.Add("ColumnName");
        dtIssue.Columns.Add("Error");
        List<string> l = new List<string>();
        SqlCommand cmd = new SqlCommand();

        DataSet ds = new DataSet();

        SqlConnection con1 = new SqlConnection();
        con1.ConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        try
        {
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "[dbo].[prImportOpeningStockCSV]";
            cmd.Connection = con1;
            SqlParameter Param = new SqlParameter();
            Param.ParameterName = "@Data";
            // Structured sends the DataTable as a table-valued parameter. The columns, all
            // strings, must match the table type the procedure expects, by position.
            Param.SqlDbType = SqlDbType.Structured;
            Param.Value = dtData;
            cmd.Parameters.Add(Param);
            // The date text is passed as entered; conversion is left to SQL Server.
            cmd.Parameters.AddWithValue("@Date", txtDate.Text);
            // SelectedIndex matches the list-item values built in Page_Load from the settings
            // list.
            cmd.Parameters.AddWithValue("@InvTP", ddlInvTP.SelectedIndex);
            cmd.Parameters.AddWithValue("@LoginUserId", (string)Session["LoginId"]);           
            // A timeout of zero lets the import run with no command time limit.
            cmd.CommandTimeout = 0;
            SqlDataAdapter adpt = new SqlDataAdapter();
            adpt.SelectCommand = cmd;      
            // Fill opens and closes the connection itself when it starts closed; the check in
            // finally covers the case where it is left open.
            adpt.Fill(ds);

            if (ds.Tables[0].Rows.Count > 0)
            {
                // Any other first value, or an empty first result set, is treated as a failed
                // import.
                if (ds.Tables[0].Rows[0][0].ToString() == "1")
                {
                    IsValid = true;
                    dtIssue.Rows.Add(new object[] { "Insert", "", "", "Application Info : File Imported succesfully." });
                }
                else
                {
                    IsValid = false;
                    dtIssue.Rows.Add(new object[] { "Insert", "", "", "Application Info : Error while Importing File." });
                }
            }
            else
            {
                IsValid = false;
                dtIssue.Rows.Add(new object[] { "Insert", "", "", "Application Info : Error while Importing File." });
            }
        }
        catch (Exception ex)
        {
            IsValid = false;
            dtIssue.Rows.Add(new object[] { "Save Data", "", "", "Application Error : " + ex.Message });
            dgIssueGrid.DataSource = dtIssue;
            dgIssueGrid.DataBind();
            exp.WriteToLog("ImportOpeningStockCSV page, SaveData", ex.Message);
            exp.WriteToLog("ImportOpeningStockCSV page, SaveData", sSQL);
        }

        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }

            // Always true by this point, because every branch above adds an info or error row.
            if (dtIssue.Rows.Count > 0)
            {
                WriteToLog(dtIssue);
            }
        }
        return IsValid;
    }

    /// <summary>
    /// Appends the issue table as quoted CSV lines, under a timestamp, to a log file in the Log
    /// folder of the IMPORTPATH setting. The column header line is written only when the file does
    /// not exist yet.
    /// </summary>
    public void WriteToLog(DataTable dt)
    {
        string sFileName = "ImportOpeningStockErrorLog.txt";
        string sData = "";
        string content = "";
        // The folder comes from the SETTINGS table; if that lookup returns empty, the path becomes
        // "\Log\ImportOpeningStockErrorLog.txt".
        string strFileName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'");
        strFileName = strFileName + "\\Log\\";
        String fileLocation = strFileName + sFileName;

        // The existence check runs before the writer is opened, because opening in append mode
        // creates the file.
        if ((System.IO.File.Exists(fileLocation) == false))
        {
            content = "Action,Row No,Column Name,Error";
        }
        StreamWriter sr = new StreamWriter(fileLocation, true);
        if (content != "")
        {
            sr.Write(content);
            sr.Write(sr.NewLine);
        }

        sr.Write(System.DateTime.Now.ToString());
        sr.Write(sr.NewLine);
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            sData = string.Empty;
            // Each of the four fields is trimmed and wrapped in double quotes, e.g.
            // "Insert","3","Quantity","x is Not a numeric value.".
            sData = "\"" + dt.Rows[i][0].ToString().Trim() + "\",\"" + dt.Rows[i][1].ToString().Trim() + "\",\"" + dt.Rows[i][2].ToString().Trim() + "\",\"" + dt.Rows[i][3].ToString().Trim() + "\"";
            sr.Write(sData);
            sr.Write(sr.NewLine);
        }
        // A blank line separates one run's block from the next.
        sr.Write(sr.NewLine);
        sr.Close();
    }

    /// <summary>
    /// Writes customer data inside the caller's connection and transaction. It updates a
    /// CUSTOMERDETAILS sub-group, or sets the salesman for one division or for all divisions. Any
    /// exception is logged and rethrown so the caller can roll back; otherwise it returns true.
    /// </summary>
    public bool ValidateCustomerDetailsEntry(string custId, string SubGroup, string tableName, string value, string divisionId, OdbcConnection con, OdbcTransaction trans)
    {
        // This local connection hides the page field of the same name. It reads the division list
        // outside the caller's transaction, while every write goes through con and trans.
        OdbcConnection conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            
            conUrl.Open();
            string sSQL = "";

            OdbcCommand cmd1;

            OdbcCommand cmd = new OdbcCommand();
            OdbcCommand cm = new OdbcCommand();

            string Customerid = "";
            bool retValue = true;

            if (tableName != "")
            {

                if (tableName == "CUSTOMERDETAILS")
                {
                    sSQL = "Update CUSTOMERDETAILS set SubGroupId =? where Groupid = ? and CustomerId= ?";
                    cmd1 = new OdbcCommand(sSQL, con);
                    cmd1.Parameters.Add(new OdbcParameter("SubGroupId", OdbcType.VarChar)).Value = value;
                    cmd1.Parameters.Add(new OdbcParameter("Groupid", OdbcType.VarChar)).Value = SubGroup;
                    cmd1.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = custId;
                    cmd1.Transaction = trans;
                    cmd1.ExecuteNonQuery();
                }

                if (tableName == "CUSTOMERDIVISIONSALESMAN")
                {
                    // Created with the caller's connection and transaction; both branches below
                    // set the real command text.
                    cmd = new OdbcCommand(sSQL, con);
                    cmd.Transaction = trans;
                    cmd.CommandTimeout = 0;

                    // With ALL, all of the customer's division rows are deleted, then one row per
                    // DIVISION sub-group is inserted with the same user.
                    if (divisionId.ToUpper() == "ALL")
                    {
                        sSQL = "Delete from CUSTOMERDIVISIONSALESMAN where CustomerId= ? ";
                        cmd.CommandText = sSQL;
                        cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = custId;
                        cmd.ExecuteNonQuery();

                          // The reader runs on the separate connection, so the inserts on con in
                          // the loop do not conflict with the open reader.
                          sSQL = "SELECT ID as DIVISIONID FROM SUBGROUPMASTER  where GroupId='DIVISION' ";
                          
                            cm = new OdbcCommand(sSQL,conUrl);
                            OdbcDataReader dr2 = cm.ExecuteReader();
                                while(dr2.Read())
                        {
                            sSQL = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId) values (?,?,?)";
                            cmd = new OdbcCommand(sSQL, con);
                            cmd.Transaction = trans;
                            cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = custId;
                            cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = dr2["DIVISIONID"].ToString();
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = value;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        sSQL = "select count(*) from CUSTOMERDIVISIONSALESMAN where Customerid = ? and DivisionId = ?";
                        
                        cmd.CommandText = sSQL;
                        cmd.Parameters.Add(new OdbcParameter("Customerid", OdbcType.VarChar)).Value = custId;
                        cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = divisionId;
                        // The count comes back as text, so "0" means no row yet for this customer
                        // and division.
                        Customerid = Convert.ToString(cmd.ExecuteScalar());
                        cmd = new OdbcCommand(sSQL, con);
                        cmd.Transaction = trans;

                        // A new insert or an update of the existing row keeps one salesman row per
                        // customer and division.
                        if (Customerid == "0")
                        {
                            sSQL = "insert into CUSTOMERDIVISIONSALESMAN (CustomerId, DivisionId, UserId) values (?,?,?)";
                            cmd.CommandText = sSQL;
                            cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = custId;
                            cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = divisionId;
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = value;
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            sSQL = "Update CUSTOMERDIVISIONSALESMAN set Userid=? where Customerid=? and divisionid=?";
                            cmd.CommandText = sSQL;
                            cmd.Parameters.Add(new OdbcParameter("Userid", OdbcType.VarChar)).Value = value;
                            cmd.Parameters.Add(new OdbcParameter("Customerid", OdbcType.VarChar)).Value = custId;
                            cmd.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = divisionId;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            return retValue;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportOpeningStockCSV.aspx.cs :ValidateCustomerDetailsEntry()", ex.ToString());
            // Rethrown after logging so a caller holding the transaction sees the failure.
            throw;
        }
        finally
        {
            if (conUrl.State == ConnectionState.Open)
            {
                conUrl.Close();
            }
        }
    }
    
    /// <summary>
    /// Writes a template CSV containing only the expected header, then opens it in a new browser
    /// window through a startup script.
    /// </summary>
    protected void btnInsertDownload_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string sFileName = string.Empty;
        string strFileName = string.Empty;
        string content = string.Empty;
        string javaScript = string.Empty;
        lblCreateInsertMessage.Text = "";
        errCreateInsertLbl.Text = "";
        try
        {
            // The name is made unique by user name and time, e.g.
            // "user_ImportOpeningStockTemplate_2-digit-year-free yyyyMMMddhhmmss.csv". MMM gives
            // the abbreviated month name and hh a 12-hour clock.
            sFileName = (string)Session["UserName"] + "_ImportOpeningStockTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            // MapPath with a bare file name resolves against the current request's folder, so the
            // file is served from the same URL folder that window.open uses.
            strFileName = Server.MapPath((sFileName));
            StreamWriter sw = new StreamWriter(strFileName, false);
            content = csvHeading;
           
            if (content.Length > 0)
            {
                sw.Write(content);
                sw.Write(sw.NewLine);
            }
            sw.Close();

            // The script opens the relative file name, which the browser resolves against this
            // page's URL.
            javaScript = "<script language=JavaScript>window.open('" + sFileName + "','ImportCustomerMasterInsertTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registered once per request under the "clientScript" key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", javaScript);
            }
            lblCreateInsertMessage.Text = "Opening Stock template downloded succesfully.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ImportOpeningStockCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
            errCreateInsertLbl.Text = "Error while creating Opening Stock template";
        }
    }
    
     /// <summary>
     /// Records a non-numeric quantity in dtIssue. Parsing follows the current culture, so "12.5"
     /// passes and "abc" does not; the caller ignores the result.
     /// </summary>
     private bool IsNumeric(string value, int rowNo)
    {
        double i = 0;
        bool TryParse = Double.TryParse(value, out i);
        if (!TryParse)
        {
            dtIssue.Rows.Add(new object[] { "Insert", rowNo.ToString(), "Quantity", value + " is Not a numeric value." });
        }
        return TryParse;
    }
     
     
     /// <summary>
     /// Runs one ODBC command on its own connection and returns the first column of the first row
     /// as text. It returns an empty string for no row, a database null, or an OdbcException, which
     /// is logged. Other exception types propagate.
     /// </summary>
     public string ReturnScaler(string connectionString, OdbcCommand cmd)
     {
         string strValue = "";
         OdbcConnection conUrl = new OdbcConnection(connectionString);
         try
         {
             // These Session entries record where the call was, before the connection is opened.
             HttpContext.Current.Session["ErrorLocation"] = "CompanyDetails Class, ReturnScaler Function";
             HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
             cmd.Connection = conUrl;
             conUrl.Open();
             cmd.CommandTimeout = 0;
             object objScalar = cmd.ExecuteScalar();
             // Null means no rows and DBNull means a null value; both leave the result empty,
             // which callers treat as "not found".
             if (objScalar != null && objScalar != DBNull.Value)
             {
                 strValue = objScalar.ToString();
             }
         }
         catch (OdbcException ex)
         {
             exp.WriteToLog("CompanyDetails Class, ReturnScaler Function", ex.ToString());
         }
         finally
         {
             if (conUrl.State == ConnectionState.Open)
             {
                 conUrl.Close();
             }
         }
         return strValue;
     }
     
}
