/*
 * Builds an audit log report. Salesman and module lists are loaded, then prAuditLogReport runs
 * with eight positional parameters taken from the filters. The result DataSet is kept in Session,
 * and a readable criteria string is kept in ViewState. Export writes the session DataSet to a file
 * as HTML or Excel content, comma-separated values or fixed-width text, then opens it in a popup.
 * The export button is enabled only after a successful search, and Reset disables it again.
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
using System.Data.Odbc;


public partial class SelsalixAuditLogReport : System.Web.UI.Page
{
       private GenClass objGen = new GenClass();
       private Export exp = new Export();
       /// <summary>
       /// Never opened directly; DataAdapter.Fill opens and closes a closed connection on its own.
       /// </summary>
       private OdbcConnection odbcConn;

       private string strLoginId = string.Empty;
       /// <summary>
       /// Filled from Session only during CSV and text export.
       /// </summary>
       DataSet ds = new DataSet();
       DataSet dsResult = new DataSet();
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)(Session["LoginId"]);
        string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        odbcConn = new System.Data.Odbc.OdbcConnection(strConn);
        if (!this.Page.IsPostBack)
        {
            // Both dates default to today in dd-MMM-yyyy form and reach the procedure as text.
            txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            lblSalesman.Text = objGen.getLabelName("SALESMAN");
            FillCombo();
        }
    }

    public void FillCombo()
    {
          
          try
          {

              // Lists only users returned by fnGetUserChildren for the logged-in id. A null login
              // becomes an empty string, and quotes are doubled before it is placed in the SQL.
              ddlSalesman.DataSource = objGen.FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where id in (select usercode from fnGetUserChildren ('" + (strLoginId ?? "").Replace("'", "''") + "')) ORDER BY NAME");

              ddlSalesman.DataTextField = "Name";
              ddlSalesman.DataValueField = "id";
              ddlSalesman.DataBind();
              // Drops the last two characters of the label text; a label of "Salesman :" gives
              // "Select Salesman". A label shorter than two characters throws, and the catch below
              // logs it.
              ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));

              ddlModules.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select Id,ModuleName as Name from AuditLogReportControl ORDER BY ModuleName");
              ddlModules.DataTextField = "Name";
              ddlModules.DataValueField = "id";
              ddlModules.DataBind();
              ddlModules.Items.Insert(0, "Select " + "Module");

          }
          catch (Exception ex)
          {
              exp.WriteToLog("SelsalixAuditLogReport.aspx.cs:In FillCombo() Function", ex.ToString());
          }
      }
    /// <summary>
    /// Runs the audit log procedure with the chosen filters, saves the rows in Session and the
    /// criteria text in ViewState, and enables export. On error it disables export and shows a
    /// message.
    /// </summary>
    protected void btSearch_Click(object sender, EventArgs e)
    {
        string StrSalesman = string.Empty;
        string StrModule = string.Empty;
        string StrModuleValue = string.Empty;
        string StrAction = string.Empty;
        string StrActionValue = string.Empty;
        string SearchCriteria = string.Empty;
        try
        {
            // Cleared first so a failed search leaves no earlier criteria behind.
            ViewState["ReportCriteria"] = "";
            dsResult = new DataSet();

            SearchCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text + "";
            // Throws if no report-as option is selected; the catch handles it.
            SearchCriteria = SearchCriteria + " Report As: " + rblReportAs.SelectedItem.Text.ToString();

            if (ddlSalesman.SelectedIndex > 0)
            {
                StrSalesman = ddlSalesman.SelectedItem.Value;
                SearchCriteria = SearchCriteria + lblSalesman.Text + ddlSalesman.SelectedItem.Text.ToString() + ",";

            }
            else
            {
                StrSalesman = "";
            }

            if (ddlModules.SelectedIndex > 0)
            {
                StrModule = ddlModules.SelectedItem.Value;
                SearchCriteria = SearchCriteria + " Module:" + ddlModules.SelectedItem.Text.ToString() + ",";
              
            }
            else
            {
                StrModule = "";
            }

            if (ddlAction.SelectedIndex > 0)
            {
                StrAction = ddlAction.SelectedItem.Value;
                SearchCriteria = SearchCriteria + " Ation:" + ddlAction.SelectedItem.Text.ToString() + ",";

            }
            else
            {
               StrAction = "";
            }

            if (txtSearchByKeyword.Text.Trim() != "")
            {
                SearchCriteria = SearchCriteria + " Search KeyWord:" + txtSearchByKeyword.Text.Trim();
            }



            // SET QUOTED_IDENTIFIER OFF runs in the same batch before the EXEC. Values bind to the
            // '?' markers in the order they are added, so that order must match the procedure.
            OdbcDataAdapter adap = new OdbcDataAdapter("SET QUOTED_IDENTIFIER OFF EXEC prAuditLogReport ?,?,?,?,?,?,?,?", odbcConn);
            // Uses Session["UserId"], not the LoginId used for the salesman list; null is sent as
            // an empty string.
            adap.SelectCommand.Parameters.AddWithValue("@UserId", (string)(Session["UserId"]) ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@Salesman", StrSalesman.ToString());
            adap.SelectCommand.Parameters.AddWithValue("@Module", StrModule.ToString());
            adap.SelectCommand.Parameters.AddWithValue("@Action", StrAction.ToString());
            adap.SelectCommand.Parameters.AddWithValue("@ReportAs", rblReportAs.SelectedValue.ToString());
            adap.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text.ToString());
            adap.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text.ToString());
            adap.SelectCommand.Parameters.AddWithValue("@Keyword", txtSearchByKeyword.Text.ToString());
            // No time limit for the procedure.
            adap.SelectCommand.CommandTimeout = 0;
            adap.Fill(dsResult);
            // Kept in Session rather than ViewState, so the export handler can read it on a later
            // postback.
            Session["dsAuditLog"] = dsResult;
            ViewState["ReportCriteria"] = SearchCriteria;

            // Export becomes possible only after a search succeeds.
            btnExcel.Enabled = true;
            lblErrorMsg.Text = "";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixAuditLogReport.aspx.cs:In btSearch_Click() Function", ex.ToString());
            btnExcel.Enabled = false;
            lblErrorMsg.Text = "Error while searching data.";
        }
    }
    /// <summary>
    /// Resets the filters and rebinds both dropdowns through FillCombo. The cached DataSet stays in
    /// Session, but export is disabled.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
        txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
        rblReportAs.SelectedIndex = 0;
        txtSearchByKeyword.Text = "";
        ddlAction.SelectedIndex = 0;
        btnExcel.Enabled = false;
        FillCombo();
    }

 
    /// <summary>
    /// Writes the cached audit data to a file in the format chosen in cmbFormat, then opens it in a
    /// popup. Any failure, including a missing cached DataSet, is logged and shown as an error
    /// message.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string strTitle = string.Empty;
        strTitle = (string)(ViewState["ReportCriteria"]);

        string strPath = string.Empty;
        string strheading = string.Empty;
        string ExportType = string.Empty;
        string pathSaveLocation = string.Empty;
        string strDelimeter = string.Empty;
        string ColumnList = string.Empty;
        string QueryColumnList = string.Empty;
        try
        {
            // Index 0 gives html, 1 xls, 2 csv and 3 txt; any other index leaves the extension
            // empty and writes no content.
            if (cmbFormat.SelectedIndex == 0)
            {
                ExportType = "html";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                ExportType = "xls";
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                ExportType = "csv";
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                ExportType = "txt";
            }
            // The hh pattern is a 12-hour clock, so runs twelve hours apart at the same clock
            // reading produce the same name.
            strPath = (string)(Session["UserName"]) + "_SelsalixAuditLogReport_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExportType;

            strheading = "Selsalix Audit Log Report";

            string strFilePath = string.Empty;

            strFilePath = Server.MapPath(strPath);
            // Needed for HTML and Excel, which append; the CSV and text writers overwrite anyway.
            if (System.IO.File.Exists(strFilePath))
            {
                System.IO.File.Delete(strFilePath);
            }

            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                System.IO.StringWriter strWr = new System.IO.StringWriter();
                HtmlTextWriter htmlWr = new HtmlTextWriter(strWr);
                

                // HTML and Excel share this content, built from the company name setting, heading,
                // criteria and cached DataSet.
                string data = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strheading, "", "", strTitle, (DataSet)(Session["dsAuditLog"]), true, true);

                System.IO.StreamWriter file = System.IO.File.AppendText(strFilePath);
                file.WriteLine(data);
                file.Close();


                // Excel additionally passes the file to SaveAsExcel, and only when
                // Session["IsExcel"] parses as true.
                if (cmbFormat.SelectedIndex == 1)
                {
                    bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (IsExcel)
                    {
                        objGen.SaveAsExcel(strFilePath);
                    }
                }
            }

            else if (cmbFormat.SelectedIndex == 2)
            {

                // A null session DataSet makes the table loop below throw, and the catch reports
                // an export error.
                ds = (DataSet)(Session["dsAuditLog"]);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(strFilePath, false);

                // Write heading
                strDelimeter = "";
                strDelimeter = strheading;
                sw.Write(strDelimeter);
                sw.Write(sw.NewLine);
                // Add Criteria
                strDelimeter = "";
                strDelimeter = (string)(ViewState["ReportCriteria"]);
                sw.Write(strDelimeter);
                sw.Write(sw.NewLine);

                // Every table in the DataSet is written as a header line of column names followed
                // by its rows.
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    strDelimeter = "";
                    for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                    {
                        strDelimeter = strDelimeter + ds.Tables[i].Columns[j].ColumnName + ",";

                    }
                    if (strDelimeter.Length > 0)
                    {
                        // Removes the trailing comma; columns A and B give "A,B," and then "A,B".
                        strDelimeter = strDelimeter.Substring(0, strDelimeter.Length - 1);
                        sw.Write(strDelimeter);
                        sw.Write(sw.NewLine);

                    }

                    //////For Data 

                    foreach (DataRow dr in ds.Tables[i].Rows)
                    {
                        strDelimeter = "";
                        for (int col = 0; col < ds.Tables[i].Columns.Count; col++)
                        {
                            // Each value is wrapped in double quotes, while header names are left
                            // unquoted.
                            strDelimeter = strDelimeter + "\"" + dr[col].ToString() + "\"" + ",";
                        }

                        if (strDelimeter.Length > 0)
                        {
                            strDelimeter = strDelimeter.Substring(0, strDelimeter.Length - 1);
                            sw.Write(strDelimeter);
                            sw.Write(sw.NewLine);

                        }
                    }
                 }
                sw.Close();
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                ds = (DataSet)(Session["dsAuditLog"]);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(strFilePath, false);

                // Write heading
                strDelimeter = "";
                strDelimeter = strheading;
                sw.Write(strDelimeter);
                sw.Write(sw.NewLine);
                // Add Criteria
                strDelimeter = "";
                strDelimeter = (string)(ViewState["ReportCriteria"]);
                sw.Write(strDelimeter);
                sw.Write(sw.NewLine);

                // A blank line separates the criteria from the tables.
                sw.Write(sw.NewLine);
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    DataTable dt = ds.Tables[i];
                    // Each width is the longest of the column name and its non-null values. A
                    // column named "Action" whose longest value has 9 characters gets width 9, so
                    // every cell is padded to 11.
                    int[] maxColWidth = new int[dt.Columns.Count];

                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        maxColWidth[j] = dt.Columns[j].ColumnName.Length;
                        foreach (DataRow row in dt.Rows)
                            if (!row.IsNull(j))
                            {
                                int strlen = row[j].ToString().Length;
                                if (strlen > maxColWidth[j])
                                    maxColWidth[j] = strlen;
                            }
                    }

                    //Write the Header Row
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        sw.Write(dt.Columns[j].ColumnName.PadRight(maxColWidth[j] + 2));
                    }
                    sw.WriteLine();

                    // Write All ROws
                    foreach (DataRow row in dt.Rows)
                    {

                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            if (!row.IsNull(j))
                                sw.Write(row[j].ToString().PadRight(maxColWidth[j] + 2));
                            else
                                sw.Write(new string(' ', maxColWidth[j] + 2));
                        }
                        sw.WriteLine();
                    }
                }
                sw.Close();
            }
            // Opens the exported file in a new window by its relative path.
            string scriptText = "<script language=JavaScript>window.open('" + strPath + "','SelsalixAuditLogReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", scriptText);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixAuditLogReport.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";

        }
    }
}
