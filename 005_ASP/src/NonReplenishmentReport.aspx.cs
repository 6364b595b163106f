/*
 * Builds a non-replenishment report from a stored procedure, filtered by date range, executive,
 * area and outlet option, and shows it as an HTML table. btnGo_Click runs the query and stores
 * both the DataSet and an HTML criteria heading in the session. btnExport_Click reads both back to
 * write an Excel-style file, and btnClear_Click removes them, so nothing is exported after a
 * clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data;
using System.IO;
using System.Text;

public partial class NonReplenishmentReport : System.Web.UI.Page
{
    Export export = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Read once per page instance from appSettings and used by getUser, while btnGo_Click reads
    /// the same key again through ConfigurationSettings.
    /// </summary>
    string strConnetionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
    string strQuery = string.Empty;
    string strLoginId = string.Empty;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // On the first request the From date defaults to the first of the current month and the To
        // date to today. The day part comes from Day.ToString(), so it has no leading zero (for
        // example 1), and the month part comes from rep.getMonthInWords.
        DateTime dtToday = DateTime.Today;
        DateTime dtPreviousDate;

        Report rep = new Report();

        try
        {
            strLoginId = (string)Session["LoginId"];
            if (!Page.IsPostBack)
            {
               dtPreviousDate = new DateTime(dtToday.Year, dtToday.Month, 1);
               txtFromDate.Text = dtPreviousDate.Day.ToString() + "-" + rep.getMonthInWords(dtPreviousDate.Month) + "-" + dtPreviousDate.Year.ToString();
               txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                getUser();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("NonReplenishmentReport.aspx page, Page_Load function",ex.Message);
        }
    }  

    /// <summary>
    /// Doubles each single quote, so the value can sit inside a quoted SQL literal, and maps null
    /// to an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Fills the executive list with active users returned by fnGetUserChildren for the login,
    /// sorted by name. A placeholder goes in at index 0, so any SelectedIndex above 0 is a real
    /// executive.
    /// </summary>
    protected void getUser()
    {
        try
        {
            strQuery = "select UserId as Id,Name from PUSER inner join (select USERCODE from fnGetUserChildren('" + SqlText(strLoginId) + "')) as au on PUSER.UserId = au.USERCODE where IsActive = 1 order by Name";
            DataSet dataSet = genClass.ExecuteSQL(strConnetionString, strQuery);
            ddlExecutive.DataSource = dataSet;
            ddlExecutive.DataTextField = "Name";
            ddlExecutive.DataValueField = "ID";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select Executive");
            
        }
        catch (Exception ex)
        {
            export.WriteToLog("NonReplenishmentReport.aspx page, getUser function",ex.Message);
        }
    }

    /// <summary>
    /// Checks that both dates are present, then builds the criteria heading and runs
    /// prNonReplenishmentReport with its arguments in this order: login, executive id, area id,
    /// from date, to date, outlet option. With no executive chosen, strESP stays empty and the
    /// heading shows All.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strFromDate = String.Empty;
        string strToDate = String.Empty;
        string strESP = String.Empty;
        DataSet ds = new DataSet();
        string strSalesCriteria = "";

        lblReport.Text = "";
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;
           
            bool val = true;

            if (String.IsNullOrEmpty(strFromDate) || String.IsNullOrEmpty(strToDate))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
                val = false;
            }
            
            if (val)
            {
                strSalesCriteria += "<b>From Date:</b> " + strFromDate;
                strSalesCriteria += ", <b>To Date:</b> " + strToDate;
                lblErrorMsg.Text = string.Empty;

                string strEsp = string.Empty;
                strSalesCriteria += ", <b>Executive:</b>";
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strEsp = ddlExecutive.SelectedItem.Text;
                    strSalesCriteria = strSalesCriteria + "[" + strEsp + "]";
                    strESP = ddlExecutive.SelectedValue.ToString();
                }
                else
                {
                    strSalesCriteria += "All";
                }

                strEsp = string.Empty;
                strSalesCriteria += ", <b>Area:</b>";
                // The heading shows the area name, but the area id is what the procedure receives,
                // and the area test is made on the id box.
                if (!string.IsNullOrEmpty(txtAreaID.Text))
                {
                    strEsp = txtAreaName.Text;
                    strSalesCriteria += strEsp;
                }
                else
                {
                    strSalesCriteria += "All";
                }
               
               
                string strReportCriteria = strSalesCriteria;
                strEsp = string.Empty;

                strSalesCriteria = "<b>NonReplenishment Report</b><br>" + strSalesCriteria;
                strReportCriteria = "<b>NonReplenishment Report</b><br>" + strReportCriteria;

                // Every argument is passed as a quoted literal through SqlText, and the batch is
                // prefixed with set quoted_identifier off.
                string strsql1 = "set quoted_identifier off exec prNonReplenishmentReport '" + SqlText(strLoginId) + "','" + SqlText(strESP) + "','" + SqlText(txtAreaID.Text) + "','" + SqlText(strFromDate) + "','" + SqlText(strToDate) + "','" + SqlText(rbnOutlet.SelectedValue.ToString()) + "'";

                // The connection is never opened here, because Fill opens it and closes it again
                // when it finds it closed.
                OdbcDataAdapter ad1 = new OdbcDataAdapter(strsql1, con);
                // A CommandTimeout of zero places no time limit on the procedure.
                ad1.SelectCommand.CommandTimeout = 0;
                ad1.Fill(ds, "Data");
                // Stored even when it has no rows, and the export then writes only the heading and
                // column row.
                Session["dsNonReplenishmentReport"] = ds;

                if (ds.Tables[0].Rows.Count > 0)
                {
                    string strReport = ConvertDataTableToHTMLReport(ds.Tables[0]);
                    lblReport.Text = strReport;
                }
                else
                {
                    lblErrorMsg.Text = "No record found";
                }
                Session["NonReplenishmentReportCriteria"] = strSalesCriteria;

            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("NonReplenishmentReport.aspx page, btnGo_Click function", ex.Message);
        }
    }

    /// <summary>
    /// Resets the executive, area and outlet filters and clears the stored result and criteria, but
    /// leaves both dates unchanged.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        
        try
        {
           
                ddlExecutive.SelectedIndex = 0;
                txtAreaID.Text = string.Empty;
                txtAreaName.Text = string.Empty;
                // Assumes rbnOutlet has at least one item.
                rbnOutlet.Items[0].Selected = true;  
                Session["dsNonReplenishmentReport"] = null;
                lblErrorMsg.Text = string.Empty;
                lblReport.Text = string.Empty;
                Session["NonReplenishmentReportCriteria"] = null;
           
        }
        catch (Exception ex)
        {
            export.WriteToLog("NonReplenishmentReport.aspx page, btnClear_Click function", ex.Message);
        }
       
      
    }

    protected void btnExport_Click(object sender, ImageClickEventArgs e)
    {
        DataSet dsListDetails = (DataSet)this.Session["dsNonReplenishmentReport"];
        string strEsp = String.Empty;
        try
        {
            // With no stored result, for example after Clear or before any search, the export does
            // nothing.
            if (dsListDetails != null)
            {
                string strTableId = NonRepReportId.Value.ToString();
                string strReport = ConvertDataTableToHTML(dsListDetails.Tables[0], strTableId);

                string CurrentDateTime = "NonReplenishmentReport";

                string strPath = string.Empty;
                string strScriptCall = string.Empty;

                // strEsp is always empty here, so the name takes the form user__timestamp.xls.
                CurrentDateTime = (string)(this.Session["UserName"]) + "_" + strEsp + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                strPath = Server.MapPath(CurrentDateTime);

                if (File.Exists(strPath))
                {
                    File.Delete(strPath);
                }

                System.IO.StreamWriter objSW = System.IO.File.AppendText(strPath);
                objSW.WriteLine(strReport);
                objSW.Close();

                // Session["IsExcel"] must hold a value Convert.ToBoolean accepts, and SaveAsExcel
                // runs only when it is true.
                bool blnResult = Convert.ToBoolean(this.Session["IsExcel"].ToString());

                if (blnResult == true)
                {
                    genClass.SaveAsExcel(strPath);
                }

                strScriptCall = "<script language=JavaScript>window.open('" + CurrentDateTime + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", strScriptCall);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("LSAuditLogReport.aspx page, btnExport_Click function",(ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Builds the export table: one row holding the stored criteria HTML, then a styled header row,
    /// then one row per data row. Cells that parse as dates get a space after their text, and all
    /// other cells are written unchanged.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();
        string strCellText = string.Empty;
        string strColumnName = string.Empty;
        String strReportCriteria = string.Empty;
        int intColumnNumber = 0;

        if (this.Session["NonReplenishmentReportCriteria"] != null)
        {
            strReportCriteria = (string)Session["NonReplenishmentReportCriteria"];
        }

        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strHTMLBuilder.Append("<tr>" + strReportCriteria + "</tr>");

        strHTMLBuilder.Append("<tr>");
        for (int j = intColumnNumber; j < dt.Columns.Count; j++)
        {
            strColumnName = dt.Columns[j].ColumnName;
            if (strColumnName.Contains("{") && strColumnName.Contains("}"))
            {
                strColumnName = strColumnName.Remove(strColumnName.IndexOf('{'), strColumnName.IndexOf('}')+ 1);
            }
            strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + strColumnName + "</td>");
        }
        strHTMLBuilder.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strCellText = dt.Rows[i][j].ToString();

                DateTime userDate;
                if (DateTime.TryParse(strCellText.Trim(), out userDate))
                    strHTMLBuilder.Append("<td>" + strCellText + " </td>");
                else
                    strHTMLBuilder.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
            }
            strHTMLBuilder.Append("</tr>");
        }

        strHTMLBuilder.Append("</table>");

        return strHTMLBuilder.ToString();
    }

    /// <summary>
    /// Builds the on-screen table, with the TableHeader class on the header row and TableCell on
    /// every data row, writing each value as its ToString text.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();
      
        string strCellText = string.Empty;
        string strColumnName = string.Empty;

        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strHTMLBuilder.Append("<tr class=\"TableHeader\">");

        for (int j = 0; j < dt.Columns.Count; j++)
        {
            strColumnName = dt.Columns[j].ColumnName;
            if (strColumnName.Contains("{") && strColumnName.Contains("}"))
            {
                strColumnName = strColumnName.Remove(strColumnName.IndexOf('{'), strColumnName.IndexOf('}') + 1);
            }
            strHTMLBuilder.Append("<td>" + strColumnName + "</td>");
        }
        strHTMLBuilder.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr  class=\"TableCell\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strCellText = dt.Rows[i][j].ToString();
                strHTMLBuilder.Append("<td>" + strCellText + "</td>");
            }
            strHTMLBuilder.Append("</tr>");
        }

        strHTMLBuilder.Append("</table>");

        return strHTMLBuilder.ToString();
    }
    
}
