/*
 * Shows matched pairs of linked item and log item records as an HTML table with editable flags,
 * keeps the user's edits in a session DataTable, and sends the checked rows to a database
 * procedure. Page_Load builds that table under Session["dtApproved"], either from a session table
 * or from a stored SQL query, and numbers the rows through SrNo. LinkedItemLogDetails then renders
 * it. Each static web method reloads the same session table, maps the incoming srno to row index
 * srno minus 1, changes one cell and stores the table back. CreateItemCsv and UpdateItemCsv read
 * only rows whose IsChecked is 1: the first writes them to a spreadsheet file, and the second
 * passes a distinct subset to a stored procedure and writes it to a CSV file. Failures are caught
 * and logged through Export.WriteToLog, so callers see an empty string or partial output rather
 * than an exception.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Text;
using Ionic.Zip;
using System.Data.SqlClient;
using CLImport;
using System.Web.Services;

public partial class ItemLinkAndLogMappingAuto : System.Web.UI.Page
{
    #region Variables Declaration
    GenClass genObj = new GenClass();
    /// <summary>
    /// Logger used by Page_Load and LinkedItemLogDetails; the static web methods cannot reach
    /// instance fields and create their own Export.
    /// </summary>
    Export export = new Export();
    OdbcConnection conn;
    /// <summary>
    /// Rows to display, filled in Page_Load from Session["dtOneToOneLinkCust"] or from the result
    /// of Session["Query"].
    /// </summary>
    DataTable dtLinkedData = new DataTable();
    string strUserId = string.Empty;
    /// <summary>
    /// Read from AppSettings on every request, postbacks included, before the first-load check.
    /// </summary>
    string ConnectionString = string.Empty;
    #endregion

    #region Page Load
    /// <summary>
    /// Builds the session table and markup only on the first request; a postback only reads the
    /// connection setting.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {

            //check if page is not post back
            if (!this.Page.IsPostBack)
            {
                // Throws when Session["UserId"] is missing; the catch below only logs, so the page
                // then shows neither the table nor the no-data message.
                strUserId = Session["UserId"].ToString();               

                #region create connection
                conn = new OdbcConnection(ConnectionString);
                #endregion

                // ErrorLocation and ErrorPosition are breadcrumbs kept in session and overwritten
                // at each stage, so after a failure they name the last stage reached.
                Session["ErrorLocation"] = "ItemLinkAndLogMappingAuto , Page_Load Function";
                Session["ErrorPosition"] = "befor datatable from Session dtOneToOneLinkItem 38 , Begin";
                export.WriteToLog("ItemLinkAndLogMappingAuto.aspx.cs:In Page_Load() 39", "");

                // The cast yields null when the session key is absent, which leads to the no-data
                // branch unless a query is pending.
                dtLinkedData = (DataTable)Session["dtOneToOneLinkCust"];

                // A pending query takes priority: its first result table replaces the table taken
                // from session.
                if (Session["Query"] != null)
                {
                    string strSql = Session["Query"].ToString();
                    #region create connection
                    conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                    #endregion
                    DataSet ds = new DataSet();
                    OdbcDataAdapter da = new OdbcDataAdapter(strSql, conn);
                    // Zero removes the command time limit, so a slow query holds the request until
                    // it finishes.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);

                    dtLinkedData = ds.Tables[0];
                    // Cleared so the stored query runs once; a later first load falls back to
                    // Session["dtOneToOneLinkCust"].
                    Session["Query"] = null;
                }

                Session["ErrorLocation"] = "ItemLinkAndLogMappingAuto , Page_Load Function";
                Session["ErrorPosition"] = "After datatable from Session dtOneToOneLinkItem  , Begin";
                export.WriteToLog("ItemLinkAndLogMappingAuto.aspx.cs:In Page_Load()", "");

                // A null or empty table shows "No data found" and leaves Session["dtApproved"] as
                // it was.
                if (dtLinkedData != null && dtLinkedData.Rows.Count > 0)
                {
                    Session["ErrorLocation"] = "ItemLinkAndLogMappingAuto , Page_Load ()";
                    Session["ErrorPosition"] = "After datatable dtLinkedData have record 43, Begin";
                    export.WriteToLog("ItemLinkAndLogMappingAuto.aspx.cs:In Page_Load() if condition 46", "");

                    DataTable dtApproved = new DataTable();

                    // SrNo numbers rows 1, 2, 3… in merge order, and every web method turns it
                    // back into a row index by subtracting 1, so row order must not change after
                    // this point.
                    DataColumn dc = new DataColumn();
                    dc.ColumnName = "SrNo";
                    dc.DataType = typeof(Int32);
                    dc.AutoIncrement = true;
                    dc.AutoIncrementSeed = 1;
                    dc.AutoIncrementStep = 1;

                    // The default of 1 makes every row start selected for CreateItemCsv and
                    // UpdateItemCsv.
                    dtApproved.Columns.Add("IsChecked", typeof(System.Int32));
                    //using Default value property to make all check-boxes in grid to be checked
                    dtApproved.Columns["IsChecked"].DefaultValue = 1;
                    dtApproved.Columns.Add(dc);
                    // Merge appends the source columns after IsChecked and SrNo. Each new row gets
                    // IsChecked from the default and SrNo from the counter.
                    dtApproved.Merge(dtLinkedData);
                    dtApproved.AcceptChanges();
                    // After both moves, source columns 0 to 16 keep their positions, SrNo sits at
                    // 17, source column 17 at 18 and IsChecked at 19. Later source columns shift
                    // by two, so index 22 read in LinkedItemLogDetails is source column 20.
                    // SetOrdinal(18) needs at least 19 columns, otherwise it throws and the catch
                    // logs it.
                    dtApproved.Columns["SrNo"].SetOrdinal(18);
                    dtApproved.Columns["IsChecked"].SetOrdinal(19);
                    dtApproved.AcceptChanges();

                    // Shared store for every later web-method call in this session; each call
                    // edits this table.
                    Session["dtApproved"] = dtApproved;
                    string HtmlTable = LinkedItemLogDetails("Item log", dtApproved, true, true);
                    // Label text is emitted as given, so the generated string appears as table
                    // markup.
                    lblTable.Text = HtmlTable;          
                }
                else
                {
                    Session["ErrorLocation"] = "ItemLinkAndLogMappingAuto , Page_Load ()  part";
                    Session["ErrorPosition"] = "After datatable dtLinkedData have not record else condition , Begin";
                    export.WriteToLog("ItemLinkAndLogMappingAuto.aspx.cs:In Page_Load() 95", "");
                    lblErrorMsg.Text = "No data found";
                }

            }
        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, otherwise the exception's own
            // message.
            export.WriteToLog("ItemLinkAndLogMappingAuto.aspx.cs:In Page_Load() Function", (ex.InnerException ?? ex).Message.ToString());
        }
    }
    #endregion

    #region LinkedItemLogDetails
    /// <summary>
    /// Builds an HTML table with a header row and, for each data row, a link-side block with
    /// editable inputs, a read-only log-side block, a selection checkbox and a spacer row. Returns
    /// an empty string when dt is null, has no rows or has fewer than two columns. Cells are read
    /// both by name and by position, so dt must have the column layout Page_Load produces.
    /// </summary>
    public string LinkedItemLogDetails(string ReportTitle, DataTable oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList columnTotal = new ArrayList();
        ArrayList columnWidth = new ArrayList();
        StringBuilder sb = null;
        string strHeaderValue = string.Empty;
        Session["ErrorLocation"] = "ItemLinkAndLogMappingAuto , LinkedItemLogDetails Function";
        Session["ErrorPosition"] = "LinkedItemLogDetails, Begin";
        export.WriteToLog("ItemLinkAndLogMappingAuto.aspx.cs:In Page_Load() 107", "");

        DataTable dt = new DataTable();
        try
        {
            System.IO.StringWriter srWriter = new System.IO.StringWriter();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(srWriter);
            sb = new StringBuilder();
            if (sb.Length > 0)
            {
                sb.Append("<br/>");
            }
            dt = oDS;
            // The else branch only records a breadcrumb and returns the empty builder.
            if (dt != null && dt.Rows.Count > 0 && dt.Columns.Count > 1)
            {
                Session["ErrorPosition"] = "LinkedItemLogDetails Function, After StringBuilder Object";
                export.WriteToLog("ItemLinkAndLogMappingAuto.aspx.cs:In Page_Load() After StringBuilder Object 142", "");
                int count = dt.Columns.Count;


                if (isColumnHeader)
                {
                    sb.Append("<table Id='tbl' border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";width: \"100%\";'>");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    // The four header cells line up with the four cells each data row emits: SrNo,
                    // link block, log block and selection checkbox.
                    for (int i = 0; i < 4; i++)
                    {

                        if (i == 0)
                        {
                            sb.Append("<td  style='padding:5px'>SrNo </td>");
                        }
                        if (i == 1)
                        {
                            strHeaderValue = "Item Link";
                            sb.Append("<td  style='padding:5px'> " + strHeaderValue + "</td>  ");
                        }
                        if (i == 2)
                        {


                            strHeaderValue = "Item Log";
                            sb.Append("<td  style='padding:5px'> " + strHeaderValue + "</td>  ");
                        }
                        if (i == 3)
                        {
                            sb.Append("<td  style='padding:5px'> </td>");
                        }
                    }

                    sb.Append("</tr>");
                }
                string Value1 = string.Empty;
                string Value2 = string.Empty;
                string Value3 = string.Empty;
                Session["ErrorPosition"] = "LinkedItemLogDetails Function, After StringBuilder Object";
                export.WriteToLog("ItemLinkAndLogMappingAuto.aspx.cs:In Page_Load() After Header printed 250", "");
                // Each SrNo is written into element ids such as chk3 or txtInsertDate3 and into
                // checkbox values, which the client handlers pass back as srno.
                for (int j = 0; j <= dt.Rows.Count - 1; j++)
                {
                    sb.Append("<tr id='row" + j + "' class='TableCell'>");

                    int srno = Convert.ToInt32(dt.Rows[j]["SrNo"].ToString());

                    sb.Append("<td style='padding:5px;align:left'>" + srno + " </td>");
                    // Name and code cells are HTML-encoded so that markup characters in item data
                    // display as text.
                    Value1 = HttpUtility.HtmlEncode(dt.Rows[j][10].ToString());
                    sb.Append("<td style='padding:2px; valign=top'><table id='tblItemLink' class='tblItemLink' cellspacing='0' cellpadding='3' style='z-index: '-1'; position: 'relative'; width:'100%''><tr><td style='padding:2px;font-weight:bold;font-size:12px; align:left'><label style='Visibility:hidden'><br/> </td></tr><tr><td style='padding:2px;font-weight:bold;font-size:12px; align:left'><label style='Visibility:hidden'><br/> </td></tr><tr style='font-weight: bold;color: black;font-family:Helvetica,Arial,sans-serif;font-size: 12px;color:#007eff;'><td style='padding:2px;font-weight:bold;font-size:14px;color:#007eff align:left'> Link Item Name: " + Value1 + "</td></tr>");

                    Value1 = HttpUtility.HtmlEncode(dt.Rows[j][9].ToString());
                    sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:14px;color:#8b0000;align:left'> Link Item Code: " + Value1 + "</td></tr>");

                    Value1 = dt.Rows[j][11].ToString();
                    // The date box is read-only and carries the datepicker class; its change
                    // handler receives the row's SrNo.
                    sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:12px;align:left'>Inserted Date : <input name ='txtInsertDate" + dt.Rows[j]["SrNo"].ToString() + "' type ='text' value ='" + Value1 + "' id ='txtInsertDate" + dt.Rows[j]["SrNo"].ToString() + "' class='datepicker' placeholder='Insert Date' autocomplete='off' style='z-index: 99; position: relative; top: 0px; left: 0px; Width:100px' readonly onchange='handleInsertDateChange(" + dt.Rows[j]["SrNo"].ToString() + ");' /></td></tr>");

                    sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:12px; align:left'><label style='Visibility:hidden'> </td><td></td></tr>");

                    Value1 = dt.Rows[j][13].ToString();
                    sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:12px; align:left' >  Match Percentage: " + Value1 + "</td></tr>");

                    Value1 = dt.Rows[j][22].ToString();
                    sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:12px; align :left' >  Item ID: " + Value1 + "</td></tr>");


                    // Flags are compared with TRUE case-insensitively, so any other text,
                    // including empty, renders unchecked. ItemQtyDetails and ItemVolumeDetails
                    // write back TRUE or FALSE in this same form.
                    string strQtyInCase = dt.Rows[j]["Item Link_QuantityInCase"].ToString();

                    if (strQtyInCase.ToUpper() == "TRUE")
                    {
                        strQtyInCase = "checked";
                    }
                    else
                    {
                        strQtyInCase = "";
                    }


                    string strUnitFromVolume = dt.Rows[j]["Item Link_UnitFromVolume"].ToString();

                    if (strUnitFromVolume.ToUpper() == "TRUE")
                    {
                        strUnitFromVolume = "checked";
                    }
                    else
                    {
                        strUnitFromVolume = "";
                    }


                    Value1 = dt.Rows[j]["Item Link_DealerEndConversion"].ToString();


                    // Link-side checkboxes are editable; their values carry SrNo, and each calls
                    // its own click handler.
                    sb.Append("<tr><td style='padding:2px;font-size:12px align:left'> Quantity In Case: <input type='checkbox' " + strQtyInCase + "  id='chkQtyInCase" + dt.Rows[j]["SrNo"].ToString() + "' value= '" + dt.Rows[j]["SrNo"].ToString() + "' onclick='handleChkClick(this);' /> &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; Unit From Volume: <input type='checkbox'   id='chkUnitFromVolume" + dt.Rows[j]["SrNo"].ToString() + "' value= '" + dt.Rows[j]["SrNo"].ToString() + "' " + strUnitFromVolume + " onclick='handleVolumeChkClick(this);' /> </td></tr>");
                    // Number input with a minimum of 0 and a step of 0.01; every input event calls
                    // its handler with SrNo.
                    sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'> Dealer End Conversion : <input type='number' step='0.01' min='0' id='txtDealerEndConversion" + dt.Rows[j]["SrNo"].ToString() + "' value='" + Value1 + "' style='width:60px;' oninput='handleDealerEndConversionChange(" + dt.Rows[j]["SrNo"].ToString() + ");'/></td></tr>");
                    sb.Append("<tr></tr><tr></tr></table></td>");


                    sb.Append("<td style='padding:2px' align:'left'><table id='tblItemLog' class='tblItemLog' cellspacing='0' cellpadding='3' style='z-index: '-1'; position:'relative';width:'100%''><tr style='font-weight: bold;color: black;font-family:Helvetica,Arial,sans-serif;font-size: 12px;'><td style='padding:2px;font-weight:bold;font-size:14px;align:left'></td></tr>");
                    Value2 = HttpUtility.HtmlEncode(dt.Rows[j][2].ToString());
                    sb.Append("<tr><td style='padding:2px;font-size:14px;font-weight:bold;align:left'> Selsalix Item Name: " + Value2 + "</td></tr>");


                    Value2 = HttpUtility.HtmlEncode(dt.Rows[j][3].ToString());
                    sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:14px;color:#007eff; align:left'> Log Item Name: " + Value2 + "</td></tr>");

                    Value2 = HttpUtility.HtmlEncode(dt.Rows[j][1].ToString());
                    sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:14px;color:#8b0000;align:left'> Log Item Code: " + Value2 + "</td></tr>");

                    Value2 = dt.Rows[j][8].ToString();
                    sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:12px; align:left'> Distributor Id: " + Value2 + "</td></tr>");

                    Value2 = dt.Rows[j][5].ToString();
                    string FromDate = dt.Rows[j][4].ToString();

                    string toDate = dt.Rows[j][5].ToString();
                    // Columns 4 and 5 supply the from and to dates, shown on one line.
                    sb.Append("<tr><td style='padding:2px;font-size:12px; align:left'> From Date: " + FromDate + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; To Date: " + toDate + "</td></tr>");

                    Value2 = dt.Rows[j][6].ToString();
                    sb.Append("<tr><td style='padding:2px;font-size:12px; align:left'> Target Id: " + Value2 + "</td></tr>");

                    string strQtyInCaseItemLog = dt.Rows[j]["Item Log_QuantityInCase"].ToString();
                    string strUnitFromVolumeItemLog = dt.Rows[j]["Item Log_UnitFromVolume"].ToString();
                    Value2 = dt.Rows[j]["Item Log_DealerEndConversion"].ToString();

                    if (strQtyInCaseItemLog.ToUpper() == "TRUE")
                    {
                        strQtyInCaseItemLog = "checked";
                    }
                    else
                    {
                        strQtyInCaseItemLog = "";
                    }


                    if (strUnitFromVolumeItemLog.ToUpper() == "TRUE")
                    {
                        strUnitFromVolumeItemLog = "checked";
                    }
                    else
                    {
                        strUnitFromVolumeItemLog = "";
                    }

                    // Log-side flags are rendered disabled, so only the link-side values can be
                    // changed on screen.
                    sb.Append("<tr><td style='padding:2px;font-size:12px; align:left'> Quantity In Case: <input type='checkbox'  " + strQtyInCaseItemLog + " id='LogchkQtyInCase" + dt.Rows[j]["SrNo"].ToString() + "' value= '" + dt.Rows[j]["SrNo"].ToString() + "'  disabled/> &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp; Unit From Volume: <input type='checkbox'  " + strUnitFromVolumeItemLog + " id='LogchkUnitFromVolume" + dt.Rows[j]["SrNo"].ToString() + "' value= '" + dt.Rows[j]["SrNo"].ToString() + "'  disabled /></td></tr>");
                    sb.Append("<tr><td style='padding:2px;font-size:12px; align:left'> Dealer End Conversion: " + Value2 + "</td></tr></table></td>");



                    // The selection box starts checked only when columns 1, 2 and 3 are all
                    // non-empty. This initial state comes from those cells, not from IsChecked,
                    // which Page_Load sets to 1 for every row.
                    if (dt.Rows[j][1].ToString() != "" && dt.Rows[j][2].ToString() != "" && dt.Rows[j][3].ToString() != "")

                    {
                        sb.Append("<td style='padding:5px; align:left'><input type='checkbox' id='chk" + dt.Rows[j]["SrNo"].ToString() + "' onclick='handleClick(this);' value= '" + dt.Rows[j]["SrNo"].ToString() + "' checked class='Mychk'> </td>");

                    }
                    else
                    {
                        sb.Append("<td style='padding:5px; align:left'><input type='checkbox' id='chk" + dt.Rows[j]["SrNo"].ToString() + "' onclick='handleClick(this);' value= '" + dt.Rows[j]["SrNo"].ToString() + "' class='Mychk'> </td>");

                    }
                    sb.Append("</tr>");

                    // A blank row spanning all four columns separates consecutive records.
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    sb.Append("<td  style='padding:5px' align='center' colspan = 4> </td>  ");
                    sb.Append("</tr>");
                }

                sb.Append("</table>");
                Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                Session["ErrorLocation"] = "ItemLinkAndLogMappingAuto , LinkedItemLogDetails Function";
                Session["ErrorPosition"] = "After html table printed, Begin";
                export.WriteToLog("ItemLinkAndLogMappingAuto.aspx.cs:In Page_Load() 315", "");


            }
            else
            {
                Session["ErrorLocation"] = "ItemLinkAndLogMappingAuto , LinkedItemLogDetails Function";
                Session["ErrorPosition"] = "dt is null else condition, Begin";
            }
        }
        catch (Exception e1)
        {
            // Takes the text after the last space of the stack trace as the line number to log.
            int line = Convert.ToInt32(e1.StackTrace.Substring(e1.StackTrace.LastIndexOf(' ')));
            export.WriteToLog("ItemLinkAndLogMappingAuto.aspx.cs:In LinkedItemLogDetails() 318", (e1.InnerException ?? e1).Message.ToString() + " Line Number : " + line);
        }
        // After an exception, returns whatever markup was appended before it, possibly without the
        // closing table tag.
        return sb.ToString();
    }
    #endregion

    #region ItemApproveDetails

    /// <summary>
    /// Records the selection checkbox by setting IsChecked of row srno minus 1 to chkstate as an
    /// integer. For example, srno 3 with chkstate 0 clears row 2 and drops it from later export and
    /// update. A non-numeric argument, a srno outside 1 to the row count, or a missing session
    /// table is caught and logged, and the table keeps its values.
    /// </summary>
    [WebMethod]
    public static string ItemApproveDetails(string srno, string chkstate)
    {
        int LstnId = 0;
        DataTable dtApproved = (DataTable)HttpContext.Current.Session["dtApproved"];
        Export expObject = new Export();
        try
        {
            LstnId = Convert.ToInt32(srno) - 1;

            if (dtApproved.Rows.Count > 0)
            {
                dtApproved.Rows[LstnId]["IsChecked"] = Convert.ToInt32(chkstate);
            }

            dtApproved.AcceptChanges();
            HttpContext.Current.Session["dtApproved"] = dtApproved;

            return "";
        }
        catch (Exception exfile)
        {
            int line = Convert.ToInt32(exfile.StackTrace.Substring(exfile.StackTrace.LastIndexOf(' ')));
            expObject.WriteToLog("ItemApproveDetails()  :", exfile.Message + " Line Number : " + line);
            return "";
        }

    }
    #endregion

    #region CreateItemCsv
    /// <summary>
    /// Writes the rows whose IsChecked is 1 to an .xls file beside the page, located via
    /// Server.MapPath, and returns the file name, or an empty string on any failure.
    /// Export_Master_Excel produces the text written into the file. When Session["IsExcel"] is
    /// true, GenClass.SaveAsExcel then processes the written file.
    /// </summary>
    [WebMethod]
    [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
    public static string CreateItemCsv(string ItemLink)
    {
        Export expObject1 = new Export();
        try
        {
            expObject1.WriteToLog("ItemLinkAndLogMappingAuto  :CreateItemCsv  Click", "Start Export to Excel");
            string result = "";
            string fileName = string.Empty;
            string HtmlPath = string.Empty;
            string script1 = string.Empty;
            DataTable dt = (DataTable)HttpContext.Current.Session["dtApproved"];

            EnumerableRowCollection<DataRow> queryFilerData =
               from item in dt.AsEnumerable()
               where item.Field<int>("IsChecked") == 1
               select item;

            // CopyToDataTable throws when no row is checked, so an empty selection ends in the
            // catch and returns an empty string.
            dt = queryFilerData.CopyToDataTable();
            #region html to excel
            if (HttpContext.Current.Session["dtApproved"] != null)
            {
                // The name joins the user name, fixed text and the current time to the second. An
                // existing file with that name is deleted first so the append below starts from an
                // empty file.
                fileName = (string)HttpContext.Current.Session["UserName"] + "_ItemLinkAuto_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                HtmlPath = HttpContext.Current.Server.MapPath(fileName);
                if (File.Exists(HtmlPath))
                {
                    File.Delete(HtmlPath);
                }

                StringWriter srWriter = new StringWriter();
                HtmlTextWriter htmlWriter = new HtmlTextWriter(srWriter);

                DataSet OutletLinkDS = new DataSet();
                // CopyToDataTable returns a table that belongs to no DataSet, which is what lets
                // it be added here.
                OutletLinkDS.Tables.Add(dt);

                // Passes the company name from settings, the title Log, three empty strings, the
                // checked rows and two true flags; the returned string is written to the file
                // unchanged.
                result = expObject1.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Log", "", "", "", OutletLinkDS, true, true);

                StreamWriter writer = File.AppendText(HtmlPath);
                // Append text to the file
                writer.WriteLine(result);
                writer.Close();

                // Throws when Session["IsExcel"] is missing or not a boolean; the catch then
                // returns an empty string even though the file has already been written.
                bool isExcel = Convert.ToBoolean(HttpContext.Current.Session["IsExcel"].ToString());
                GenClass genObj = new GenClass();
                if (isExcel == true)
                {
                    genObj.SaveAsExcel(HtmlPath);
                }

                // The script is registered on the current handler at most once per request, under
                // the key clientScript.
                script1 = "<script language=JavaScript>window.open('" + fileName + "','ItemLinkAndMappingAuto','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                System.Web.UI.Page apage2 = (System.Web.UI.Page)HttpContext.Current.CurrentHandler;

                if (!apage2.ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    apage2.ClientScript.RegisterStartupScript(HttpContext.Current.GetType(), "clientScript", script1);
                }


            }
            #endregion                    


            // A non-empty result is a name relative to the page's folder; an empty string means
            // failure.
            return fileName;
        }
        catch (Exception exfile)
        {
            int line = Convert.ToInt32(exfile.StackTrace.Substring(exfile.StackTrace.LastIndexOf(' ')));
            expObject1.WriteToLog("ItemLinkAndLogMappingAuto  :Export to Excel Click", exfile.Message + " Line Number : " + line);
            return "";
        }
    }
    #endregion
    #region ItemQtyDetails

    /// <summary>
    /// Sets the link-side quantity-in-case flag of row srno minus 1 to the text TRUE when chkstate
    /// is 1, and to FALSE for any other integer. This is the form LinkedItemLogDetails and
    /// UpdateItemCsv read. Non-numeric input, a missing table or a missing row is logged, and the
    /// method returns an empty string.
    /// </summary>
    [WebMethod]
    public static string ItemQtyDetails(string srno, string chkstate)
    {
        int lstid = 0;
        Export expObject = new Export();

        try
        {
            DataTable dt = (DataTable)HttpContext.Current.Session["dtApproved"];

            lstid = Convert.ToInt32(srno) - 1;
            string qtyincase = "FALSE";

            if (Convert.ToInt32(chkstate) == 1)
            {
                qtyincase = "TRUE";
            }
            if (dt.Rows.Count > 0)
            {
                dt.Rows[lstid]["Item Link_QuantityInCase"] = qtyincase;
            }

            dt.AcceptChanges();
            HttpContext.Current.Session["dtApproved"] = dt;

            return "";
        }
        catch (Exception exfile)
        {
            int line = Convert.ToInt32(exfile.StackTrace.Substring(exfile.StackTrace.LastIndexOf(' ')));
            expObject.WriteToLog("ItemLinkAndLogMappingAuto  :Chk ItemQtyDetails Click", exfile.Message + " Line Number : " + line);
            return "";
        }

    }
    #endregion

    #region ItemVolumeDetails

    /// <summary>
    /// Works like ItemQtyDetails but for the unit-from-volume flag. For example, srno 2 with
    /// chkstate 1 stores TRUE in row 1 and chkstate 0 stores FALSE.
    /// </summary>
    [WebMethod]
    public static string ItemVolumeDetails(string srno, string chkstate)
    {
        int lstid = 0;
        Export expObject = new Export();

        try
        {
            DataTable dt = (DataTable)HttpContext.Current.Session["dtApproved"];
            lstid = Convert.ToInt32(srno) - 1;
            string Volume = "FALSE";

            if (Convert.ToInt32(chkstate) == 1)
            {
                Volume = "TRUE";
            }
            if (dt.Rows.Count > 0)
            {
                dt.Rows[lstid]["Item Link_UnitFromVolume"] = Volume;
            }
            dt.AcceptChanges();
            HttpContext.Current.Session["dtApproved"] = dt;
            return "";
        }
        catch (Exception exfile)
        {
            int line = Convert.ToInt32(exfile.StackTrace.Substring(exfile.StackTrace.LastIndexOf(' ')));
            expObject.WriteToLog("ItemLinkAndLogMappingAuto  :Chk ItemVolumeDetails Click", exfile.Message + " Line Number : " + line);
            return "";
        }

    }
    #endregion

    #region UpdateItemCsv

    /// <summary>
    /// Sends the checked rows to the prImportItemLinkCSV stored procedure, writes the same rows to
    /// a CSV file and returns the procedure's status message. A Settings row with id
    /// LinkingInProcess acts as a lock: the work runs only when it reads 0, sets it to 1 and resets
    /// it to 0 after success or failure. A failure, or a lock value other than 0, returns an empty
    /// string.
    /// </summary>
    [WebMethod]
    [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
    public static string UpdateItemCsv(string ItemLink)
    {
        Export expObject1 = new Export();
        try
        {
            var currentpage = (System.Web.UI.Page)HttpContext.Current.CurrentHandler;

            expObject1.WriteToLog("ItemLinkAndLogMappingAuto  :UpdateItemCsv  Click", "Start Update Item");
            string fileName = string.Empty;
            string HtmlPath = string.Empty;
            string Message = string.Empty;

            DataTable dt = (DataTable)HttpContext.Current.Session["dtApproved"];

            // As in CreateItemCsv, having no checked row makes CopyToDataTable throw, and the
            // method returns an empty string before the lock is read.
            EnumerableRowCollection<DataRow> queryFilerData =
               from item in dt.AsEnumerable()
               where item.Field<int>("IsChecked") == 1
               select item;
            dt = queryFilerData.CopyToDataTable();

            DataView DTview = new DataView(dt);
            // Passing true keeps one row per distinct combination of these eight columns, so
            // checked rows differing only in other columns are sent once.
            DataTable UpdatedData = DTview.ToTable(true, "Item Link_DistributorID", "Item Link_ItemCode", "Item Log_TargetID", "Item Link_QuantityInCase", "Item Link_UnitFromVolume", "Item Link_DealerEndConversion", "Item Link_Itemid", "TableName");

            // The renamed columns serve as both the table-parameter data and the CSV header; for
            // example, Item Link_ItemCode is written as Code.
            UpdatedData.Columns["Item Link_DistributorID"].ColumnName = "DistributorId";
            UpdatedData.Columns["Item Link_ItemCode"].ColumnName = "Code";
            UpdatedData.Columns["Item Log_TargetID"].ColumnName = "TargetId";

            UpdatedData.Columns["Item Link_QuantityInCase"].ColumnName = "QuantityInCase";
            UpdatedData.Columns["Item Link_UnitFromVolume"].ColumnName = "UnitFromVolume";
            UpdatedData.Columns["Item Link_DealerEndConversion"].ColumnName = "DealerEndConversion";
            UpdatedData.Columns["Item Link_Itemid"].ColumnName = "UniqueId";
            UpdatedData.Columns["TableName"].ColumnName = "TableName";

            if (HttpContext.Current.Session["dtApproved"] != null)
            {
                expObject1.WriteToLog("ItemLinkAndLogMappingAuto  :UpdateItemCsv  Click", "Item Updating  start");
                string result = "";

                SqlConnection sqlConnection = new SqlConnection();
                sqlConnection.ConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
                SqlCommand sqlCommand = new SqlCommand();
                DataSet ds = new DataSet();
                DataTable dt1 = new DataTable();
                GenClass objDAL = new GenClass();
                // The scalar is compared with 0 as text; any other value, such as 1 while a run is
                // in progress, skips the import.
                if (objDAL.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='LinkingInProcess'") == "0")
                {
                    string strSql = string.Empty;
                    try
                    {
                        // Set before any work, so a request arriving meanwhile reads 1 and skips.
                        objDAL.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1' where id='LinkingInProcess'");

                        if (UpdatedData.Rows.Count == 0)
                        {
                            expObject1.WriteToLog("ItemLinkAndLogMappingAuto ", "No valid data to import.");
                            Message = "No valid data to import.";
                        }
                        else
                        {
                            expObject1.WriteToLog("ItemLinkAndLogMappingAuto ", "Calling prImportItemLinkCSV Procedure");

                            sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                            sqlCommand.CommandText = "[dbo].[prImportItemLinkCSV]";
                            sqlCommand.Connection = sqlConnection;
                            SqlParameter tvpParam = new SqlParameter();
                            tvpParam.ParameterName = "@Data";
                            // Structured sends the DataTable as a table-valued parameter, whose
                            // columns are matched to the server table type by position, so the
                            // column order above matters.
                            tvpParam.SqlDbType = System.Data.SqlDbType.Structured;
                            tvpParam.Value = UpdatedData;
                            sqlCommand.Parameters.Add(tvpParam);
                            sqlCommand.Parameters.AddWithValue("@UserId", (string)HttpContext.Current.Session["UserId"]);
                            sqlCommand.Parameters.AddWithValue("@IpAddress", (string)HttpContext.Current.Session["IPAddress"]);
                            sqlCommand.Parameters.AddWithValue("@SessionId", HttpContext.Current.Session.SessionID);
                            // Zero removes the time limit on the procedure call.
                            sqlCommand.CommandTimeout = 0;
                            var adapter = new SqlDataAdapter { SelectCommand = sqlCommand };
                            // Fill opens and closes the connection itself and collects every
                            // result set the procedure returns into ds.
                            adapter.Fill(ds);

                            if (ds.Tables.Count > 0)
                            {
                                // With more than one result set, UpdateStatus and ErrorInfo from
                                // the first row of the last set are joined with a space. With
                                // exactly one set the message is Success, and with none it stays
                                // empty.
                                if (ds.Tables.Count > 1)
                                {
                                    dt1 = ds.Tables[ds.Tables.Count - 1];
                                    Message = Convert.ToString(dt1.Rows[0]["UpdateStatus"]) + " " + Convert.ToString(dt1.Rows[0]["ErrorInfo"]);
                                    expObject1.WriteToLog("ItemLinkAndLogMappingAuto  :UpdateItemCsv  Click", ds.Tables.Count + " " + Message);
                                }
                                else
                                {
                                    dt1 = ds.Tables[0];
                                    Message = "Success";
                                    expObject1.WriteToLog("ItemLinkAndLogMappingAuto  :UpdateItemCsv  Click", ds.Tables.Count + " " + Message);
                                }
                            }
                            // Timestamped like the file in CreateItemCsv but with a .csv
                            // extension; the caller receives Message, not this name.
                            fileName = (string)HttpContext.Current.Session["UserName"] + "_ItemLinkAutoCSV_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                            HtmlPath = HttpContext.Current.Server.MapPath(fileName);
                            if (File.Exists(HtmlPath))
                            {
                                File.Delete(HtmlPath);
                            }
                            StreamWriter sw = new StreamWriter(HtmlPath, false);

                            // The header line is the column names joined by commas, without
                            // quotes.
                            for (int i = 0; i < UpdatedData.Columns.Count; i++)
                            {
                                sw.Write(UpdatedData.Columns[i]);

                                if (i < UpdatedData.Columns.Count - 1)
                                {
                                    sw.Write(",");
                                }
                            }

                            sw.Write(sw.NewLine);

                            foreach (DataRow dr in UpdatedData.Rows)
                            {
                                for (int i = 0; i < UpdatedData.Columns.Count; i++)
                                {
                                    // A DBNull cell writes nothing between its commas; other
                                    // values are wrapped in double quotes.
                                    if (!Convert.IsDBNull(dr[i]))
                                    {
                                        string value = dr[i].ToString();
                                        if (value.Contains(','))
                                        {
                                            // A value containing a comma is quoted twice, so a,b
                                            // is written as ""a,b"", while ab is written as "ab".
                                            value = String.Format("\"{0}\"", value);
                                            sw.Write('"' + value + '"');
                                        }
                                        else
                                        {
                                            sw.Write('"' + dr[i].ToString() + '"');
                                        }
                                    }
                                    if (i < UpdatedData.Columns.Count - 1)
                                    {
                                        sw.Write(",");
                                    }
                                }
                                sw.Write(sw.NewLine);
                            }
                            sw.Close();
                            expObject1.WriteToLog("ItemLinkAndLogMappingAuto  :UpdateItemCsv  Click", "csv File Created.");
                            
                        }
                        // On the normal path the lock is released here and Message is returned.
                        objDAL.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                        result = Message;
                        return result;
                    }
                    catch (Exception ex2)
                    {
                        // On failure the lock is reset and the error logged; execution then
                        // continues to the final return of an empty string.
                        objDAL.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                        expObject1.WriteToLog("ItemLinkAndMappingAuto page, UpdateItemCsv method", ex2.Message);
                    }
                    finally
                    {
                        // Fill closes the connection it opened, so this acts only if the
                        // connection was left open.
                        if (sqlConnection.State == ConnectionState.Open)
                        {
                            sqlConnection.Close();
                        }
                    }
                }
                else
                {
                    expObject1.WriteToLog("ItemLinkAndMappingAuto page, UpdateItemCsv method", "Linking in progress, please try after some time.");
                }
                expObject1.WriteToLog("ItemLinkAndLogMappingAuto  :UpdateItemCsv  Click", "Item Updated.");
            }
            return "";
        }
        catch (Exception exfile)
        {
            int line = Convert.ToInt32(exfile.StackTrace.Substring(exfile.StackTrace.LastIndexOf(' ')));
            expObject1.WriteToLog("ItemLinkAndLogMappingAuto  :UpdateItemCsv Click", exfile.Message + " Line Number : " + line);
            return "";
        }
    }
    #endregion

    #region LinkDealerEndConversion

    /// <summary>
    /// Stores the text passed as chkstate, without any numeric conversion, as the link-side dealer
    /// end conversion of row srno minus 1. Non-numeric srno, a missing table or an out-of-range row
    /// is logged and returns an empty string.
    /// </summary>
    [WebMethod]
    public static string LinkDealerEndConversion(string srno, string chkstate)
    {
        int lstid = 0;
        Export expObject = new Export();

        try
        {
            DataTable dt = (DataTable)HttpContext.Current.Session["dtApproved"];

            lstid = Convert.ToInt32(srno) - 1;

         


            if (dt.Rows.Count > 0)
            {
                dt.Rows[lstid]["Item Link_DealerEndConversion"] = chkstate;
            }

            dt.AcceptChanges();
            HttpContext.Current.Session["dtApproved"] = dt;

            return "";
        }
        catch (Exception exfile)
        {
            int line = Convert.ToInt32(exfile.StackTrace.Substring(exfile.StackTrace.LastIndexOf(' ')));
            expObject.WriteToLog("ItemLinkAndLogMappingAuto  :Chk ItemVolumeDetails Click", exfile.Message + " Line Number : " + line);
            return "";
        }

    }
    #endregion

    #region LinkInsertedDate
    /// <summary>
    /// Accepts a new insert date for row srno minus 1 only when it equals, as text, that row's Item
    /// Log_ToDate value, and then stores it in Item Link_InsertDate. Either way it returns the
    /// row's log to-date text, so a caller that sent a different date gets the to-date back and
    /// nothing changes. An empty table returns an empty string.
    /// </summary>
    [WebMethod]
    public static string LinkInsertedDate(string srno, string chkstate)
    {
        int lstid = 0;
        Export expObject = new Export();

        try
        {
            DataTable dt = (DataTable)HttpContext.Current.Session["dtApproved"];
            lstid = Convert.ToInt32(srno) - 1;
            string retVal = "";

            if (dt.Rows.Count > 0)
            {
                // Convert.ToString gives an empty string for DBNull, so a row without a to-date
                // accepts only an empty date.
                retVal = Convert.ToString(dt.Rows[lstid]["Item Log_ToDate"]);

                if (retVal == chkstate)
                {
                    dt.Rows[lstid]["Item Link_InsertDate"] = chkstate;

                    retVal = chkstate;
                }
            }

            dt.AcceptChanges();
            HttpContext.Current.Session["dtApproved"] = dt;

            return retVal;
        }
        catch (Exception exfile)
        {
            int line = Convert.ToInt32(exfile.StackTrace.Substring(exfile.StackTrace.LastIndexOf(' ')));
            expObject.WriteToLog("ItemLinkAuto  : LinkInsertedDate Click", exfile.Message + " Line Number : " + line);
            return "";
        }

    }
    #endregion
}
