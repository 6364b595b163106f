/*
 * Shows a pending-order status report filtered by area, distributor and executive. On first load
 * the two dropdowns are filled, each with a placeholder at index 0. Generate runs a stored
 * procedure, renders its first result table as HTML into a label and keeps the DataSet in session.
 * Export rebuilds the same HTML from that session copy and writes it to an .xls file under the
 * app's path, which a startup script opens in a new window. Reset clears the filters and output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.IO;

public partial class SelrarenPendingOrderStatusReport : System.Web.UI.Page
{
    GenClass objClass = new GenClass();
    Export objExport = new Export();
    String strConnection = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    OdbcConnection odbcConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    DataSet dsReportData = new DataSet();
    String strQuery = String.Empty;
    int iColno;
    protected void Page_Load(object sender, EventArgs e)
    {
        String strDistributor = objClass.getLabelName("DISTRIBUTOR");
        string strSalesmanName = objClass.getLabelName("SALESMAN");
        String username = (string)Session["LoginId"];

        // Turns a label into one capital letter plus lower case and a trailing space, so
        // "DISTRIBUTOR" becomes "Distributor ".
        strDistributor = Char.ToUpper(strDistributor[0]) + strDistributor.Substring(1).ToLower() + " ";

        strSalesmanName = Char.ToUpper(strSalesmanName[0]) + strSalesmanName.Substring(1).ToLower() + " ";


        try
        {
            

            // Filling the lists only on first load keeps the user's selections across postbacks.
            if (!Page.IsPostBack)
            {
                strQuery = "select name,id from usermaster"
                           + " where type='2' and  id<>'' order by name";

                ddlExecutive.DataSource = objClass.FillCombo(strConnection, "SalesmanTbl", strQuery);
                ddlExecutive.DataTextField = "name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();
                // Substring drops the last two characters, which are the added space and the
                // label's final letter, so "Areas " would give "Area".
                ddlExecutive.Items.Insert(0, "Select " + strSalesmanName.Substring(0, strSalesmanName.Length - 2));

                strQuery = "select Distributor, DistributorId "
                            + " from PDistributor"
                            + " order by Distributor";
                ddlDistributor.DataSource = objClass.FillCombo(strConnection, "DistributorTable", strQuery);
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, "Select " + strDistributor.Substring(0, strDistributor.Length - 2));
            }
        }
        catch (Exception ex)
        {
            objExport.WriteToLog("SelrarenPendingOrderStatusReport.aspx.cs :Page_Load ", ex.ToString());
        }
    }

    protected  void AreaLinkBtn_Click(object sender, EventArgs e)
    {
        try
        {
            // Queues a client call to getAreaTree when the page renders; this handler does no
            // server lookup itself.
            ClientScript.RegisterStartupScript(this.GetType(), "alert", "getAreaTree();", true);
        }
        catch (OdbcException Err)
        {
            objExport.WriteToLog("SelsalixMiniVisitFrequencyComplianceReport.aspx.cs btnGetAreaTree_Click()", Err.ToString());
        }

    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            string strexeName = string.Empty;
            string strDistributorID = string.Empty;
            // Index 0 is the placeholder, so leaving it selected sends an empty string as that
            // filter.
            if (ddlExecutive.SelectedIndex > 0)
            {
                strexeName = ddlExecutive.SelectedValue.ToString();
            }

            if (ddlDistributor.SelectedIndex > 0)
            {
                strDistributorID = ddlDistributor.SelectedValue.ToString();
            }

            // ODBC binds "?" markers by position, so the three parameters must be added in the
            // procedure's order; the "@" names do not affect binding.
            strQuery = "EXEC [prGetSelrarenPendingOrderStatus] ?,?,?";
            dsReportData = new DataSet();

            OdbcDataAdapter odbcDataAdap = new OdbcDataAdapter(strQuery, odbcConnection);
            odbcDataAdap.SelectCommand.Parameters.AddWithValue("@AreaID", txtAreaID.Text);
            odbcDataAdap.SelectCommand.Parameters.AddWithValue("@DistributorID", strDistributorID);
            odbcDataAdap.SelectCommand.Parameters.AddWithValue("@ExecutiveID", strexeName);
            // A timeout of 0 lets the report run with no time limit.
            odbcDataAdap.SelectCommand.CommandTimeout = 0;
            odbcDataAdap.Fill(dsReportData);
            // If the procedure returns no result set, Tables[0] throws and the error is only
            // logged.
            if (dsReportData.Tables[0].Rows.Count > 0)
            {
                string reportTable = ConvertDataTableToHTMLReport(dsReportData.Tables[0]);
                lblReport.Text = reportTable;
                lblErrorMsg.Visible = false;
                lblErrorMsg.Text = "";
            }
            else
            {
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Data not found";
                lblErrorMsg.Font.Size = FontUnit.Point(10);
            }
            // Saved even when empty so a later export works from exactly this result rather than
            // running the query again.
            Session["ReportData"] = dsReportData;

        }
        catch (Exception ex)
        {
            objExport.WriteToLog("SelrarenPendingOrderStatusReport.aspx.cs :btnGenerate_Click ", ex.ToString());
        }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // Null when Generate has not run in this session; then export does nothing.
        DataSet dsReportData = (DataSet)Session["ReportData"];
        string script = string.Empty;
        try
        {
            if (dsReportData != null)
            {
                string reportTable = this.ConvertDataTableToHTMLReport(dsReportData.Tables[0]);
                string excelName = string.Empty;
                string fileName = string.Empty;
                // Names the file from the session user name, the report name and the current time,
                // so each export usually gets its own file.
                excelName = (String)Session["UserName"] + "_SelrarenPendingOrderStatus_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                fileName = Server.MapPath(excelName);
                if (File.Exists(fileName))
                {
                    // Deleting first makes AppendText below start an empty file instead of adding
                    // to an old one.
                    File.Delete(fileName);
                }
                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                StreamWriter stream;
                stream = File.AppendText(fileName);
                stream.WriteLine(reportTable);
                stream.Close();
                // Expects session "IsExcel" to hold a boolean string; if it is missing, ToString
                // throws and the export is only logged.
                bool bResult = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (bResult)
                {
                    objClass.SaveAsExcel(fileName);
                }
                // Opens the file by the same relative name that MapPath used to place it beside
                // the page.
                script = "<script language=JavaScript>window.open('" + excelName + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // Registering under a fixed key means only one such window script is emitted per
                // response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
                }
            }
        }
        catch (Exception ex)
        {
            objExport.WriteToLog("SelrarenPendingOrderStatusReport.aspx.cs :btnExportExcel_Click ", ex.ToString());
        }
    }
   
    protected void btnReset_Click(object sender, EventArgs e)
    {
        try
        {
            ddlDistributor.SelectedIndex = 0;
            ddlExecutive.SelectedIndex = 0;
            lblReport.Text = "";
            txtAreaName.Text = "";
            txtAreaID.Text = "";
            lblErrorMsg.Text = "";

        }
        catch (Exception ex)
        {
            objExport.WriteToLog("SelrarenPendingOrderStatusReport.aspx.cs :btnReset_Click ", ex.ToString());
        }
    }

    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        System.Text.StringBuilder htmlTable = new System.Text.StringBuilder();
        string columnValue = string.Empty;
        string columnName = string.Empty;
        // Opens the table with a single-pixel border and collapsed borders. Both the report label
        // and the export file reuse this markup.
        htmlTable.Append("<table class=" + "\"" + "table" + "\"" + "  " + "border=" + "\"" + "1" + "\"" + " " + "style=" + "\"" + "border-collapse" + ": " + "collapse;" + "\"" + ">");
        htmlTable.Append("<tr class=" + "\"" + "TableHeader" + "\"" + ">");
        for (int iColcount = 0; iColcount < dt.Columns.Count; iColcount++)
        {
            columnName = dt.Columns[iColcount].ColumnName;
            // Only the first "{" and the first "}" are used, so a name with several braced spans
            // keeps all spans after the first.
            if (columnName.Contains("{") && columnName.Contains("}"))
            {
                // Remove takes a start and a count; the count is the length of the braced span,
                // from "{" through "}". For "{x}Qty" it removes "{x}".
                columnName = columnName.Remove(columnName.IndexOf('{'), columnName.IndexOf('}') - columnName.IndexOf('{') + 1);
            }
            // HTML-encoding keeps characters such as "<" or "&" in names and values as text rather
            // than markup.
            htmlTable.Append("<td>" + HttpUtility.HtmlEncode(columnName) + "</td>");
        }
        htmlTable.Append("</tr>");

        for (int iRowcount = 0; iRowcount < dt.Rows.Count; iRowcount++)
        {
            htmlTable.Append("<tr  class=" + "\"" + "TableCell" + "\"" + ">");
                       
            for (int iColcount = 0; iColcount < dt.Columns.Count; iColcount++)
            {
               
                    // A database null converts to an empty string here, giving an empty cell.
                    columnValue = dt.Rows[iRowcount][iColcount].ToString();
                    htmlTable.Append("<td>" + HttpUtility.HtmlEncode(columnValue) + "</td>");
            }
            htmlTable.Append("</tr>");
        }
        htmlTable.Append("</table>");
        return htmlTable.ToString();
    }

}
