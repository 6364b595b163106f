/*
 * Builds a review screen for proposed pairings between customer link records and customer log
 * records, and sends the rows the user keeps to a stored procedure. On the first request,
 * Page_Load reads the pairings table from session under "dtOneToOneLinkCust". It adds a checked
 * flag and a serial number, saves the result as "dtApproved" and renders it through
 * LinkedCustLogDetails into a label. CustomerApproveDetails later changes the flag of one row in
 * that session table, and btnUpdate_Click sends the flagged rows to the database, so both depend
 * on Page_Load having stored "dtApproved" first. Throughout, the session keys "ErrorLocation" and
 * "ErrorPosition" are overwritten as progress markers, and each step is also logged through
 * Export.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data.SqlClient;
using System.IO;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Web.Services;

public class CustomerLinkAndLogMappingAuto : System.Web.UI.Page
{
    protected ScriptManager ScriptManager1;
    protected Label lblErrorMsg;
    protected Label lblTable;
    protected Button btnUpdate;
    protected HtmlForm frmCustLinkAndLog;
    OdbcConnection conn;
    /// <summary>
    /// Used only for logging: WriteToLog takes a location string and a message, which is empty for
    /// progress entries and holds the exception message in catch blocks.
    /// </summary>
    Export export = new Export();
    DataTable dtLinkedData = new DataTable();
    /// <summary>
    /// A new page instance handles each request, so this field does not survive between requests;
    /// btnUpdate_Click therefore reads the user id from session again.
    /// </summary>
    string strUserId = string.Empty;
    string connectionString = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {

            // The table is built and rendered only on the first request; postbacks such as the
            // update button skip this block entirely.
            if (!this.Page.IsPostBack)
            {
                // If "UserId" is absent from session, ToString throws, the catch below only logs
                // it, and the page shows neither a table nor a message.
                strUserId = Session["UserId"].ToString();
                conn = new OdbcConnection(connectionString);

                HttpContext.Current.Session["ErrorLocation"] = "CustomerLinkAndLogMappingAuto , Page_Load Function";
                HttpContext.Current.Session["ErrorPosition"] = "befor datatable from Session dtOneToOneLinkCust 33 , Begin";
                export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In Page_Load() 34", "");
                // A missing session entry yields null and leads to the "No data found" branch; an
                // entry of another type throws InvalidCastException, which is caught and logged.
                dtLinkedData = (DataTable)Session["dtOneToOneLinkCust"];
                HttpContext.Current.Session["ErrorLocation"] = "CustomerLinkAndLogMappingAuto , Page_Load Function";
                HttpContext.Current.Session["ErrorPosition"] = "After datatable from Session dtOneToOneLinkCust 38 , Begin";
                export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In Page_Load() 40", "");
                if (dtLinkedData != null && dtLinkedData.Rows.Count>0)
                {
                    HttpContext.Current.Session["ErrorLocation"] = "CustomerLinkAndLogMappingAuto , Page_Load ()";
                    HttpContext.Current.Session["ErrorPosition"] = "After datatable dtLinkedData have record 43, Begin";
                    export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In Page_Load() if condition 46", "");
                    DataTable dtApprovetable = new DataTable();
                    
                    // CustomerApproveDetails turns a SrNo back into a row index by subtracting 1,
                    // so with seed 1 and step 1 the third row gets SrNo 3 and is found again at
                    // index 2.
                    DataColumn dcSrNo = new DataColumn();
                    dcSrNo.ColumnName = "SrNo";
                    dcSrNo.DataType = typeof(int);
                    dcSrNo.AutoIncrement = true;
                    dcSrNo.AutoIncrementSeed = 1;
                    dcSrNo.AutoIncrementStep = 1;

                    // The default of 1 marks every merged row as approved, which matches the
                    // checkbox being rendered already checked for each row.
                    dtApprovetable.Columns.Add("IsChecked",typeof(int));
                    dtApprovetable.Columns["IsChecked"].DefaultValue = 1;
                    dtApprovetable.Columns.Add(dcSrNo);

                    // Merge adds the source columns after IsChecked and SrNo and copies the source
                    // rows in; rows that do not supply IsChecked or SrNo get the default and the
                    // next auto-increment value.
                    dtApprovetable.Merge(dtLinkedData);
                    dtApprovetable.AcceptChanges();
                    // Moving the two added columns to positions 18 and 19 shifts the source
                    // columns back to positions 0 through 17, which LinkedCustLogDetails reads by
                    // index. This needs at least 20 columns, so the source table must have at
                    // least 18; otherwise SetOrdinal throws and the error is only logged.
                    dtApprovetable.Columns["SrNo"].SetOrdinal(18);
                    dtApprovetable.Columns["IsChecked"].SetOrdinal(19);
                    dtApprovetable.AcceptChanges();
                    // Stored before rendering because the web method and the update button both
                    // work on this same table object.
                    Session["dtApproved"] = dtApprovetable;
                    string htmlTable = LinkedCustLogDetails("Customer log", dtApprovetable, true, true);
                    lblTable.Text = htmlTable;
                }

                else
                {
                    HttpContext.Current.Session["ErrorLocation"] = "CustomerLinkAndLogMappingAuto , Page_Load ()  part";
                    HttpContext.Current.Session["ErrorPosition"] = "After datatable dtLinkedData have not record else condition , Begin";
                    export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In Page_Load() 86", "");
                    lblErrorMsg.Text = "No data found";
                }
            }
        }
        catch (Exception err)
        {
            export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In Page_Load() Function", (err.InnerException ?? err).Message.ToString());

        }
    }

    /// <summary>
    /// Returns the table as an HTML string. It writes a four-cell header, then for each row a
    /// serial number cell, a nested block of customer link values, a nested block of customer log
    /// values and a checkbox. Cell values are read mostly by column position, so the layout depends
    /// on the column order Page_Load sets up. When the table is null, has no rows or has only one
    /// column, the result is an empty string.
    /// </summary>
    public string LinkedCustLogDetails(string ReportTitle, DataTable oDS, bool isColumnHeader, bool isSrno)
    {

        ArrayList al = new ArrayList();
        ArrayList all;
        StringBuilder sb = null;
        string strRowHeader = string.Empty;
        string strHeader = string.Empty;
        HttpContext.Current.Session["ErrorLocation"] = "CustomerLinkAndLogMappingAuto , LinkedCustLogDetails Function";
        HttpContext.Current.Session["ErrorPosition"] = "LinkedCustLogDetails, Begin";
        export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In Page_Load() 107", "");
        string strColumn = string.Empty;
        string value = string.Empty;
        DataTable dt = new DataTable();

        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new StringBuilder();

            if (sb.Length > 0)
            {
                sb.Append("<br/>");
            }
            dt = oDS;
            if (dt != null && dt.Rows.Count > 0 && dt.Columns.Count > 1)
            {
                HttpContext.Current.Session["ErrorPosition"] = "LinkedCustLogDetails Function, After StringBuilder Object";
                export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In Page_Load() After StringBuilder Object 142", "");

                int columnCount = dt.Columns.Count;
                #region HeardColumn

                if (isColumnHeader)
                {
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    // The four header cells line up with the four cells written per data row:
                    // serial number, link block, log block, and an unlabelled cell above the
                    // checkboxes.
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == 0)
                        {
                            sb.Append("<td  style='padding:5px'>SrNo </td>");
                        }
                        if (i == 1)
                        {
                            strHeader = "Customer Link";
                            sb.Append("<td  style='padding:5px'> " + strHeader + "</td>  ");
                        }
                        if (i == 2)
                        {
                            strHeader = "Customer Log";
                            sb.Append("<td  style='padding:5px'> " + strHeader + "</td>  ");
                        }
                        if (i == 3)
                        {
                            sb.Append("<td  style='padding:5px'> </td>");
                        }
                    }
                    sb.Append("</tr>");
                }
                #endregion
                strRowHeader = String.Empty;
                strColumn = string.Empty;
                string strValue = string.Empty;
                HttpContext.Current.Session["ErrorPosition"] = "LinkedCustLogDetails Function, After StringBuilder Object";
                export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In Page_Load() After Header printed 264", "");
                #region DataPrintingSection

                //For each row get all the columns from dt and append to sb
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    // The row id counts from 0, while the SrNo shown in the next cell counts from
                    // 1.
                    sb.Append(@"<tr id='row" + i + @"' class='TableCell'>");

                    // SrNo is read by name rather than by position, so it does not depend on where
                    // SetOrdinal placed it.
                    int intSrNo = Convert.ToInt32(dt.Rows[i]["SrNo"].ToString());
                    sb.Append("<td style='padding:5px' align='left'>" + intSrNo + " </td>");

                    // The customer link block shows source columns 13, 10, 14 and 15 in that
                    // order; each value is HTML-encoded before being inserted into the markup.
                    strValue = HttpUtility.HtmlEncode(dt.Rows[i][13].ToString());
                    sb.Append("<td style='padding:2px' valign='top'><table id='tblCustLink' cellspacing='0' cellpadding='3' style='z-index: '-1'; position: 'relative';'><tr style='font-weight: bold;color: black;font-family:Helvetica,Arial,sans-serif;font-size: 12px;'>" + "<td style='padding:2px;font-weight:bold;font-size:14px' align='left'>" + strValue + "</td></tr>");

                    strValue = HttpUtility.HtmlEncode(dt.Rows[i][10].ToString());
                    sb.Append("<tr>" + "<td style='padding:2px;font-weight:bold;font-size:12px;color:#8b0000' align='left'>" + strValue + "</td></tr>");

                    strValue = HttpUtility.HtmlEncode(dt.Rows[i][14].ToString());
                    sb.Append("<tr>" + "<td style='padding:2px;font-weight:bold;font-size:12px;' align='left'>" + strValue + "</td></tr>");

                    strValue = HttpUtility.HtmlEncode(dt.Rows[i][15].ToString());
                    sb.Append("<tr>" + "<td style='padding:2px;font-weight:bold;font-size:12px;' align='left'>" + strValue + "</td></tr><tr></tr><tr></tr></table></td>");

                    // The customer log block shows columns 2, 3 and 10, then 4. It then pairs 5
                    // with 6 and 7 with 8 on shared lines separated by non-breaking spaces. Column
                    // 10 appears in both blocks in the same dark red style.
                    strValue = HttpUtility.HtmlEncode(dt.Rows[i][2].ToString());
                    sb.Append("<td style='padding:2px' align='left'><table id='tblCustLog' cellspacing='0' cellpadding='3' style='z-index: '-1'; position: 'relative';'>" + "<tr style='font-weight: bold;color: black;font-family:Helvetica,Arial,sans-serif;font-size: 12px;'><td style='padding:2px;font-weight:bold;font-size:14px' align='left'>" + strValue + "</td></tr>");

                    strValue = HttpUtility.HtmlEncode(dt.Rows[i][3].ToString());
                    sb.Append("<tr>" + "<td style='padding:2px;font-weight:bold;font-size:12px;color:#007eff' align='left'>" + strValue + "</td></tr>");

                    strValue = HttpUtility.HtmlEncode(dt.Rows[i][10].ToString());
                    sb.Append("<tr>" + "<td style='padding:2px;font-weight:bold;font-size:12px;color:#8b0000' align='left'>" + strValue + "</td></tr>");

                    strValue = HttpUtility.HtmlEncode(dt.Rows[i][4].ToString());
                    sb.Append("<tr>" + "<td style='padding:2px;font-size:12px' align='left'>" + strValue + "</td></tr>");

                    string strAdd2 = HttpUtility.HtmlEncode(dt.Rows[i][5].ToString());
                    string strFax = HttpUtility.HtmlEncode(dt.Rows[i][6].ToString());
                    sb.Append("<tr>" + "<td style='padding:2px;font-size:12px' align='left'>" + strAdd2 + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + strFax + "</td></tr>");

                    string strEmail = HttpUtility.HtmlEncode(dt.Rows[i][7].ToString());
                    strValue = HttpUtility.HtmlEncode(dt.Rows[i][8].ToString());
                    sb.Append("<tr>" + "<td style='padding:2px;font-size:12px' align='left'>" + strEmail + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + strValue + "</td></tr></table></td>");

                    // The checkbox carries the row's SrNo as both its id suffix and its value, and
                    // passes itself to handleClick. It starts checked to agree with the IsChecked
                    // default of 1.
                    sb.Append("<td style='padding:5px' align='left'>" + "<input type='checkbox' id='chk" + HttpUtility.HtmlAttributeEncode(dt.Rows[i]["SrNo"].ToString()) + "' onclick='handleClick(this);' value= '" + HttpUtility.HtmlAttributeEncode(dt.Rows[i]["SrNo"].ToString()) + "' checked> </td>");

                    sb.Append("</tr>");
                    // A blank shaded row spanning all four columns follows each data row as a
                    // visual separator.
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    sb.Append("<td  style='padding:5px' align='center' colspan = 4> </td>  ");
                    sb.Append("</tr>");
                }
                sb.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                HttpContext.Current.Session["ErrorLocation"] = "CustomerLinkAndLogMappingAuto , LinkedCustLogDetails Function";
                HttpContext.Current.Session["ErrorPosition"] = "After html table printed, Begin";
                export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In Page_Load() 315", "");

                #endregion
            }
            else
            {
                HttpContext.Current.Session["ErrorLocation"] = "CustomerLinkAndLogMappingAuto , LinkedCustLogDetails Function";
                HttpContext.Current.Session["ErrorPosition"] = "dt is null else condition, Begin";
                export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In Page_Load() 324", "");
            }

        }
        catch (Exception err)
        {
            // After an exception the method still returns whatever markup was appended before the
            // failure, which may be an unclosed table.
            export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In LinkedCustLogDetails() 318", (err.InnerException ?? err).Message.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Sets IsChecked for one row of the session table "dtApproved", found by serial number. For
    /// example, srno "3" with chkstate "0" sets row index 2 to 0, so btnUpdate_Click later leaves
    /// that row out. The method always returns an empty string, whether or not it succeeds.
    /// </summary>
    [WebMethod]
    public static string CustomerApproveDetails(string srno, string chkstate)
    {
        int sr = 0;
        DataTable dt = (DataTable)HttpContext.Current.Session["dtApproved"];
        try
        {
            sr = Convert.ToInt32(srno) - 1;
            // A missing session table, a non-numeric argument or a serial number beyond the row
            // count throws inside the try, and the exception is swallowed, so the flag simply
            // stays unchanged.
            if (dt.Rows.Count > 0)
            {
                dt.Rows[sr]["IsChecked"] = Convert.ToInt32(chkstate);
            }
            dt.AcceptChanges();
            // Writes back the same object that was read, so the change made above is already
            // visible through the session entry.
            HttpContext.Current.Session["dtApproved"] = dt;
            return "";
        }
        catch (Exception e)
        {
            return "";
        }
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        DataTable dtApprovetable = new DataTable();
        // Read again here because the field value set during the first request does not survive to
        // this postback.
        strUserId = Session["UserId"].ToString();
        SqlCommand cmd = new SqlCommand();
        DataSet ds = new DataSet();
        try
        {
            dtApprovetable = (DataTable)Session["dtApproved"];
            // Only rows still flagged 1 are sent; rows unchecked through CustomerApproveDetails
            // drop out here.
            DataRow[] rows = dtApprovetable.Select("IsChecked = 1");
            // CopyToDataTable throws InvalidOperationException when no rows are checked. The catch
            // then only logs it, so nothing is sent and the window stays open.
            DataTable dtApprove = rows.CopyToDataTable();
            for (int i = 0; i < dtApprove.Columns.Count; i++)
            {
                // Column names are compared in upper case, so differences in letter case still
                // match the four kept columns. After each removal, i is stepped back so the column
                // that slides into slot i is also tested; for columns [A, B, IsChecked], A and B
                // are both removed at index 0.
                if (dtApprove.Columns[i].ColumnName.ToString().ToUpper() != "ISCHECKED" && dtApprove.Columns[i].ColumnName.ToString().ToUpper() != "CUSTOMER LOG_TARGETID" && dtApprove.Columns[i].ColumnName.ToString().ToUpper() != "CUSTOMER LINK_CUSTOMERCODE" && dtApprove.Columns[i].ColumnName.ToString().ToUpper() != "CUSTOMER LINK_DISTRIBUTORID")
                {
                    dtApprove.Columns.RemoveAt(i);
                    i--;
                }
            }
            dtApprove.AcceptChanges();
            // The resulting order is distributor id, customer code, target id, then IsChecked. A
            // structured parameter is matched to its table type by column position, so this order
            // matters.
            dtApprove.Columns["Customer Link_DistributorId"].SetOrdinal(0);
            dtApprove.Columns["Customer Link_CustomerCode"].SetOrdinal(1);
            dtApprove.Columns["Customer log_TargetId"].SetOrdinal(2);

            if (dtApprove.Rows.Count > 0)
            {
                SqlConnection sqlCon = new SqlConnection();
                sqlCon.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[prImportCustomerLink]";
                cmd.Connection = sqlCon;
                SqlParameter sqlparameter = new SqlParameter();
                sqlparameter.ParameterName = "@Data";
                sqlparameter.SqlDbType = SqlDbType.Structured;
                sqlparameter.Value = dtApprove;
                cmd.Parameters.Add(sqlparameter);
                cmd.Parameters.AddWithValue("@UserId", strUserId);
                // A timeout of 0 lets the procedure run with no time limit.
                cmd.CommandTimeout = 0;
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                // Fill opens the connection itself and closes it again afterwards, so no explicit
                // Open or Close call appears here.
                adapter.Fill(ds);
                // An empty first result set from the procedure produces the "No data found"
                // message.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    lblErrorMsg.Text = "No data found";
                }
                else if (ds != null)
                {
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {

                    }
                }
                else
                {
                    lblErrorMsg.Text = "Error While Generating Report";
                }
            }
            // The window-close script is registered after any procedure call, including when the
            // message above was set. It is skipped only when an exception reaches the catch block.
            ClientScript.RegisterStartupScript(typeof(Page), "closePage", "window.close();", true);
        }
        catch (Exception err)
        {
            export.WriteToLog("CustomerLinkAndLogMappingAuto.aspx.cs:In btnUpdate_Click() Function", (err.InnerException ?? err).Message.ToString());

        }
    }
}
