/*
 * Imports a CSV file of scheme exceptions, in which each row holds a scheme id, a control id and a
 * control value. The uploaded file is saved under ManualExcelSheet and parsed by DataSetGet. Each
 * row's control is checked against PCustomer when the control id is CUSTOMER, or against
 * subgroupmaster otherwise, and a non-empty scheme id is checked against schememaster. Rows that
 * pass are deleted and then inserted into SCHEMEEXECPTIONCUSTOMER, with an audit log entry. Rows
 * that fail are collected with a MissingData reason, stored in Session["ds"] and shown in the
 * grid. The three navigator controls page through that stored table, with the page size taken from
 * Session["RowCount"].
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
using System.Data.OleDb;
using System.IO;
using System.Data.SqlClient;
using System.Data.Odbc;

public class SchemeExceptionCustomerCSV : System.Web.UI.Page
{
    #region Controls

    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager1;
    protected FileUpload FileUpload1;
    protected Button btnImportExcel;
    protected Label errLbl;
    protected Label lblMessage;
    protected Panel Panel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane2;
    protected AjaxControlToolkit.Accordion MyAccordion;
    protected HtmlGenericControl dvGrid;
    protected DataGrid gvSchemeExcepCustCSV;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected HtmlForm Form1;
    #endregion

    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// These fields hold the current CSV row's values and lookup results while the import loop
    /// runs.
    /// </summary>
    string controlValue = string.Empty;
    string schemeId = string.Empty;
    string controlId = string.Empty;
    string strSql = string.Empty;
    string oldTargetId = string.Empty;
    bool successFlag = false;
    /// <summary>
    /// Oldds and PageCount are scratch values the navigator handlers use to compute
    /// Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;

    #region Page Events
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            lblMessage.Text = "";

            // The navigators stay hidden until an import leaves rows to show.
            navigatorSetting(false);

            // Convert.ToInt32 turns a missing RowCount into 0, which switches paging off. A
            // positive count becomes the page size.
            int rownumber = Convert.ToInt32(Session["RowCount"]);
            if (rownumber > 0)
            {
                gvSchemeExcepCustCSV.AllowPaging = true;
                gvSchemeExcepCustCSV.PageSize = rownumber;
            }
            else
            {
                gvSchemeExcepCustCSV.AllowPaging = false;

            } 
        }

    }

    /// <summary>
    /// The navigator handlers are attached on every request, before base.OnInit, so their Command
    /// events fire on postbacks.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        dgLeftNav.Command += new CommandEventHandler(dgLeftNav_Command);
        dgCenterNav.Command += new CommandEventHandler(dgCenterNav_Command);
        dgRightNav.Command += new CommandEventHandler(dgRightNav_Command);
    }
        #endregion

    #region User Defined Functions
    DataTable DataSetGet(string filename, char separatorChar)
    {
        StreamReader sr = new StreamReader(filename);
        string line = sr.ReadLine();
        string[] value = line.Split(separatorChar);
        DataTable dt = new DataTable();
        DataRow row;
        foreach (string dc in value)
        {
            dt.Columns.Add(new DataColumn(dc));
        }

        while (!sr.EndOfStream)
        {
            value = sr.ReadLine().Split(separatorChar);
            if (value.Length == dt.Columns.Count)
            {
                row = dt.NewRow();
                row.ItemArray = value;
                dt.Rows.Add(row);
            }
        }
        sr.Close();
        return dt;
    }    
    #endregion

    #region CSV Functions
    protected void btnImportExcel_click(object sender,EventArgs e)
    {
        errLbl.Text = "";
        lblMessage.Text = "";
        try
        {
            // dt collects only the rows that fail validation, each with its reason, for display.
            DataTable dt = new DataTable();
            DataColumn dcolumn = new DataColumn("SchemeId", typeof(System.String));
            dt.Columns.Add(dcolumn);

            dcolumn = new DataColumn("ControlId", typeof(System.String));
            dt.Columns.Add(dcolumn);

            dcolumn = new DataColumn("ControlValue", typeof(System.String));
            dt.Columns.Add(dcolumn);

            dcolumn = new DataColumn("MissingData", typeof(System.String));
            dt.Columns.Add(dcolumn);

            // GetFileName strips any client path. The extension test ignores case, so DATA.CSV is
            // accepted.
            string filepath = Path.GetFileName(FileUpload1.PostedFile.FileName);
            if (!string.Equals(Path.GetExtension(filepath), ".csv", StringComparison.OrdinalIgnoreCase))
            {
                errLbl.Text = "Please select a CSV file.";
                return;
            }
           

            // The file is saved beside the page under ManualExcelSheet, replacing any earlier
            // upload with the same name.
            string fullpath = Server.MapPath("ManualExcelSheet") + "\\" + filepath;

            FileUpload1.PostedFile.SaveAs(fullpath);
            DataTable ds = DataSetGet(fullpath, ',');
            string flag =""; 
            string flag1 = "";
            string getSchemeId = "";
            // Columns are read by position 0, 1 and 2, so header names do not matter, but a file
            // with fewer than three columns throws into the catch.
            for (int i = 0; i <= ds.Rows.Count - 1; i++)
            {
                
                
                schemeId = ds.Rows[i][0].ToString();
                controlId = ds.Rows[i][1].ToString();
                controlValue = ds.Rows[i][2].ToString();


                // The control value is left-padded with zeros to 15 characters before lookup, so
                // 123 becomes 000000000000123. Only one of flag and flag1 is filled for a row.
                if (controlId != "CUSTOMER")
                {
                    strSql = "";
                    strSql = "SELECT GROUPID FROM dbo.subgroupmaster WHERE Groupid = '" + controlId.Replace("'", "''") + "' AND Id = '" + controlValue.PadLeft(15, '0').Replace("'", "''") + "'";
                    flag = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                }
                else
                {
                    strSql = "";
                    strSql = "SELECT Party FROM dbo.PCustomer WHERE CustomerID = '" + controlValue.PadLeft(15, '0').Replace("'", "''") + "'";
                    flag1 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                }

                // When a scheme id is present it must exist in schememaster as its padded form. An
                // empty scheme id goes to the else-if branch further down.
                if (schemeId != "")
                {
                    strSql = "";
                    strSql = "SELECT ID FROM dbo.schememaster WHERE ID = '" + schemeId.PadLeft(15, '0').Replace("'", "''") + "'";
                    getSchemeId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

                    if (flag != "" || flag1 != "")
                    {

                        // The scheme id is padded before the delete and insert, so the stored
                        // value matches schememaster's ID.
                        if (getSchemeId != "")
                        {
                            if (schemeId != "")
                            {
                                schemeId = schemeId.PadLeft(15, '0');
                            }

                            // Deleting the same scheme, control and value first keeps one row per
                            // combination, so importing the same file twice does not create
                            // duplicates.
                            strSql = "DELETE FROM SCHEMEEXECPTIONCUSTOMER WHERE SchemeId='" + schemeId.Replace("'", "''") + "' and controlId='" + controlId.Replace("'", "''") + "' and ControlValue='" + controlValue.PadLeft(15, '0').Replace("'", "''") + "'";
                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                            strSql = "Insert Into SCHEMEEXECPTIONCUSTOMER Values ('" + schemeId.Replace("'", "''") + "','" + controlId.Replace("'", "''") + "','" + controlValue.PadLeft(15,'0').Replace("'", "''") + "')";
                            // Only the insert's result is checked. A failure is logged, and the
                            // row is not added to the rejected list.
                            successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

                            if (successFlag == true)
                            {
                                // The audit text uses the padded scheme id but the raw control
                                // value, and the time is formatted MM/dd/yyyy HH:mm:ss.
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), "SCHEMEEXECPTIONCUSTOMERCSV : SchemeId : " + schemeId + ",ControlId : " + controlId + ",ControlValue : " + controlValue + "", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            }
                            else
                            {
                                exp.WriteToLog("SCHEMEEXECPTIONCUSTOMERCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.SCHEMEEXECPTIONCUSTOMERCSV");
                            }
                        }
                        else
                        {
                            // Reached when the control is valid but the scheme is unknown.
                            // MissingData starts as DBNull, which concatenates as an empty string,
                            // so the reason becomes "Invalid SchemeId".
                            DataRow dr = dt.NewRow();
                            dr["SchemeId"] = ds.Rows[i][0].ToString();
                            dr["ControlId"] = ds.Rows[i][1].ToString();
                            dr["ControlValue"] = ds.Rows[i][2].ToString();
                            if (getSchemeId == "")
                            {
                                dr["MissingData"] = dr["MissingData"] + "Invalid SchemeId";
                            }

                            if (flag.ToString() == "" && flag1.ToString() == "")
                            {
                                dr["MissingData"] = "Invalid ControlId or ControlValue";
                            }
                            dt.Rows.Add(dr);

                        }

                    }
                    else
                    {
                        // Reached when the control lookup found nothing. The reason names only the
                        // control, even if the scheme is also unknown.
                        DataRow dr = dt.NewRow();
                        dr["SchemeId"] = ds.Rows[i][0].ToString();
                        dr["ControlId"] = ds.Rows[i][1].ToString();
                        dr["ControlValue"] = ds.Rows[i][2].ToString();
                        if (flag.ToString() == "" && flag1.ToString() == "")
                        {
                            dr["MissingData"] = "Invalid ControlId or ControlValue";
                        }
                   
                        dt.Rows.Add(dr);

                    }
                }
                else if (flag != "" || flag1 != "")
                {
                    strSql = "DELETE FROM SCHEMEEXECPTIONCUSTOMER WHERE SchemeId='" + schemeId.Replace("'", "''") + "' and controlId='" + controlId.Replace("'", "''") + "' and ControlValue='" + controlValue.PadLeft(15, '0').Replace("'", "''") + "'";
                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                    strSql = "Insert Into SCHEMEEXECPTIONCUSTOMER Values ('" + schemeId.Replace("'", "''") + "','" + controlId.Replace("'", "''") + "','" + controlValue.PadLeft(15, '0').Replace("'", "''") + "')";
                    successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

                    if (successFlag == true)
                    {
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), "SCHEMEEXECPTIONCUSTOMERCSV : SchemeId : " + schemeId + ",ControlId : " + controlId + ",ControlValue : " + controlValue + "", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                    else
                    {
                        exp.WriteToLog("SCHEMEEXECPTIONCUSTOMERCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.SCHEMEEXECPTIONCUSTOMERCSV");
                    }
                    
                   
                   
                }
                else
                {
                    // Both the scheme id and the control are missing or invalid. The reason text
                    // here lacks the word "Invalid".
                    DataRow dr = dt.NewRow();
                    dr["SchemeId"] = ds.Rows[i][0].ToString();
                    dr["ControlId"] = ds.Rows[i][1].ToString();
                    dr["ControlValue"] = ds.Rows[i][2].ToString();
                    if (flag.ToString() == "" && flag1.ToString() == "")
                    {
                        dr["MissingData"] = "ControlId or ControlValue";
                    }
                    
                    dt.Rows.Add(dr);

                }
               
                // The lookups are reset for each row. Otherwise a CUSTOMER row that follows a
                // valid group row would still see flag set and be accepted.
                flag = "";
                flag1 = "";
                getSchemeId = "";
            }

            dt.AcceptChanges();
            // The rejected rows are kept in the session so the navigator handlers can rebind the
            // grid on later postbacks.
            Session["ds"] = dt;
            gvSchemeExcepCustCSV.DataSource = dt;
            gvSchemeExcepCustCSV.DataBind();
            // Items.Count is the number of rows on the current page, so the navigators appear only
            // when something was rejected.
            if (gvSchemeExcepCustCSV.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // This message is shown after every import that completes, even when no rows were
            // rejected.
            lblMessage.Text = "File Upload Successfully. Below entries does not exists.";

        }
        catch (Exception ex)
        {
            // Only the exception message is logged, and the user sees a generic error.
            exp.WriteToLog("OfflineEntry page, btnImportExcel_click method", ex.Message);
            errLbl.Text = "Error While Imporing Excel Sheet.";
        }
    
    }

    /// <summary>
    /// Rebinds from the session table rather than reading the file again.
    /// </summary>
    private void BindGrid()
    {
        gvSchemeExcepCustCSV.DataSource = (DataTable)Session["ds"];
        gvSchemeExcepCustCSV.DataBind();
    }

    #endregion 

    #region Navigator button events
    /// <summary>
    /// CommandArgument is unboxed straight to int, so the navigator must supply a boxed int. The
    /// page index is set before BindGrid, so the requested page is the one rendered.
    /// </summary>
    private void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        /* Get the page index from command argument */
        gvSchemeExcepCustCSV.CurrentPageIndex = (int)e.CommandArgument;


        BindGrid();

        /* Get the session of page index and page count */
        Session["DistMasterPgIndex"] = gvSchemeExcepCustCSV.CurrentPageIndex;
        Session["DistMasterPgCount"] = gvSchemeExcepCustCSV.PageCount;
        Session["OldDataSet"] = gvSchemeExcepCustCSV.Items.Count;

        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the item count of the page just shown. Four pages with 10
        // items give 40, while a last page holding 3 items gives 12.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Does the same as the left navigator's handler.
    /// </summary>
    private void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        /* Get the page index from command argument */
        gvSchemeExcepCustCSV.CurrentPageIndex = (int)e.CommandArgument;

       
        BindGrid();

        /* Get the session of page index and page count */
        Session["DistMasterPgIndex"] = gvSchemeExcepCustCSV.CurrentPageIndex;
        Session["DistMasterPgCount"] = gvSchemeExcepCustCSV.PageCount;
        Session["OldDataSet"] = gvSchemeExcepCustCSV.Items.Count;

        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Does the same as the left navigator's handler.
    /// </summary>
    private void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        /* Get the page index from command argument */
        gvSchemeExcepCustCSV.CurrentPageIndex = (int)e.CommandArgument;

        
        BindGrid();

        /* Get the session of page index and page count */
        Session["DistMasterPgIndex"] = gvSchemeExcepCustCSV.CurrentPageIndex;
        Session["DistMasterPgCount"] = gvSchemeExcepCustCSV.PageCount;
        Session["OldDataSet"] = gvSchemeExcepCustCSV.Items.Count;

        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    #endregion

    #region Navigator Functions
    /// <summary>
    /// Shows or hides the three navigators together.
    /// </summary>
    private void navigatorSetting(Boolean bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    #endregion
}
