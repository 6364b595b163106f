/*
 * Builds a dashboard page of charts and tables from one stored-procedure call whose result sets
 * alternate between a one-cell display type and the data that type describes. Page_Load runs the
 * query on the first request and hands the DataSet to CreateDashboardGraph. That method walks the
 * tables in pairs and sends each data table to a matching builder: one of three HTML table
 * writers, or a pie, line or column series builder that emits JavaScript object-literal text. Each
 * result goes to a client-side CreateDashboardGraph function, with a numbered element id, through
 * a registered script block. Apart from IsNumeric and JsText, each method catches its own
 * exceptions and logs them through the Export instance.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.Odbc;

public partial class BFTargetDashboardGraph : System.Web.UI.Page
{
    /// <summary>
    /// Used here only for WriteToLog, which receives a label and the inner exception's message when
    /// there is one, otherwise the exception's own message.
    /// </summary>
    Export export = new Export();

    /// <summary>
    /// Created on each load from the ConnectionString app setting and never opened explicitly;
    /// OdbcDataAdapter.Fill opens a closed connection for the call and closes it again.
    /// </summary>
    private OdbcConnection odbcConn;

    string strUserAreaId = string.Empty;
    /// <summary>
    /// Session user id, sent as the first positional query parameter; a missing value is sent as an
    /// empty string.
    /// </summary>
    string strUserId = string.Empty;

    #region Page Event

    protected void Page_Load(object sender, EventArgs e)
    {
        strUserAreaId = (string)HttpContext.Current.Session["UserAreaID"];
        strUserId = (string)HttpContext.Current.Session["UserID"];
        string strFrequency = string.Empty;
        try
        {
            odbcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            
            // All work happens on the first request only, so a postback emits no graph scripts.
            if (!this.IsPostBack)
            {
                strFrequency = (string)HttpContext.Current.Session["BFDashboardFilter"];

                string strdashboardcriBFria = (string)HttpContext.Current.Session["BFDashboardCriteria"];
                lblCriteria.Text = strdashboardcriBFria;

                OdbcDataAdapter da;
                DataSet ds = new DataSet();
                // ODBC binds '?' markers by position, not by the names given below, so the two
                // AddWithValue calls must stay in this order: user id first, frequency second. The
                // two trailing procedure arguments are passed as empty literals.
                da = new OdbcDataAdapter("set quoted_Identifier off exec prDashboardBFTargetGraphMTDYTD ?,?,'',''", odbcConn);
                da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? string.Empty);
                da.SelectCommand.Parameters.AddWithValue("@Frequency", strFrequency ?? string.Empty);
                // Zero removes the command time limit, so a slow procedure holds the request
                // instead of timing out.
                da.SelectCommand.CommandTimeout = 0;
                // Each result set becomes one DataTable in the order returned, and
                // CreateDashboardGraph depends on that order.
                da.Fill(ds);
                CreateDashboardGraph(ds);

                // Registered after the per-graph blocks, so its ready handler is queued after
                // theirs; if anything above throws, the catch skips this line.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "hideIcon", "<script language='javascript'>$(document).ready(function() {hideIcon();});</script>"); //Hide loading icon

            }

        }
        catch (Exception ex)
        {

            // The exception is logged and not rethrown, so the page still renders, only without
            // graph scripts.
            export.WriteToLog("Page_Load():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);

        }

    }
    #endregion

    #region Methods
    /// <summary>
    /// Create Dashboard Graph
    /// </summary>
    /// <param name="dsGraphData">DataSet object containing graph data</param>
    protected void CreateDashboardGraph(DataSet dsGraphData)
    {
        // Counts the data tables seen so far, starting at 1 for the first, and names the target
        // element: idGraph1, idGraph2 and so on.
        int iGraphTableIndex = 0;

        string strHtmlData = string.Empty;
        DataTable dtGraphTable = new DataTable();
        try
        {
            // Tables are read in pairs. With four tables, table 0 holds "PIE", table 1 is drawn as
            // a pie into idGraph1, table 2 holds "LINE", and table 3 is drawn as a line chart into
            // idGraph2. With an odd table count, the last marker is read but never used.
            for (int iIndex = 0; iIndex < dsGraphData.Tables.Count; iIndex++)
            {
                string graphName = string.Empty;
                //Check whether table index is zero or any even number
                if (iIndex % 2 == 0)
                {
                    // The marker is the first cell of the first row. An even table with no rows
                    // throws here, and the catch below then ends the whole loop, so later graphs
                    // are not drawn.
                    strHtmlData = dsGraphData.Tables[iIndex].Rows[0][0].ToString();
                                        
                }
                else
                {
                    //Increment graph data table index
                    iGraphTableIndex++;

                    //Initalize graph table
                    dtGraphTable = dsGraphData.Tables[iIndex];

                    // Stays empty when the marker matches none of the types below, and the client
                    // is then called with an empty data string.
                    string strGraphJSON = string.Empty;

                    //Check rows count
                    if (dtGraphTable.Rows.Count > 0)
                    {

                        //graph name from Stored procedure
                        if (dsGraphData.Tables[iIndex].Columns.Contains("GraphName"))
                        {
                            // The title comes from the first row. The column is then dropped so it
                            // does not appear as a table column or chart field; Remove changes the
                            // table inside the DataSet itself.
                            graphName = Convert.ToString(dsGraphData.Tables[iIndex].Rows[0]["GraphName"]);
                            dtGraphTable.Columns.Remove("GraphName");                           

                        }
                    }
                           else
                            {
                                // An empty table still gets a client call, with this text as its
                                // title and whatever the chosen builder returns for no rows.
                                graphName= "No Data Found";
                            }

                    //Check if graph requirement is Tabular or Pie or Line
                    if (strHtmlData.ToUpper() == "TABULAR")
                    {
                        //Convert datatable to string of Html table
                        strGraphJSON = ConvertDatatableToHtmlTable(dtGraphTable);
                    }

                    // Each test compares the upper-cased marker, so "pie" and "Pie" both match.
                    if (strHtmlData.ToUpper() == "MERGETABULAR")
                    {
                        //Convert datatable to string of Html table
                        strGraphJSON = ConvertDatatableToHtmlTableForTwoInOneDiv(dtGraphTable);
                    }

                    // This test heads an else-if chain separate from the two ifs above. A TABULAR
                    // or MERGETABULAR marker still runs through the chain, but nothing in it can
                    // match.
                    if (strHtmlData.ToUpper() == "FREEZETABULAR")
                    {
                        //Convert datatable to string of Html table function must have freeze header
                        strGraphJSON = ConvertDatatableToHtmlTableFreezeHeader(dtGraphTable);
                    }
                    else if (strHtmlData.ToUpper() == "PIE")
                    {
                        //Create JSON string from pie data
                        strGraphJSON = CreatePieGraphJSON(dtGraphTable);
                    }
                    else if (strHtmlData.ToUpper() == "LINE")
                    {
                        //Created JSON string from Line Data
                        strGraphJSON = CreateLineGraphJSON(dtGraphTable);       
                    }

                    else if (strHtmlData.ToUpper() == "COLUMN")
                    {
                        //Created JSON string from Column Data
                        strGraphJSON = CreateClusteredColumnGraphJSON(dtGraphTable);
                    }
                    

                    //Call javascript with parameter
                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CreateDashboardGraph" + iGraphTableIndex.ToString(), "<script language='javascript'>$(document).ready(function() {CreateDashboardGraph('" + HttpUtility.JavaScriptStringEncode(strGraphJSON) + "','" + "idGraph" + iGraphTableIndex + "','" + HttpUtility.JavaScriptStringEncode(strHtmlData.ToUpper()) + "','" + HttpUtility.JavaScriptStringEncode(graphName) + "');});</script>");
                }
            }
            
        }
        catch (Exception ex)
        {
            // An exception ends the loop, so tables after the failing one get no script, while
            // blocks already registered stay on the page.
            export.WriteToLog("CreateDashboardGraph():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);

        }
    }

    /// <summary>
    /// Decides cell alignment in the HTML tables. Text counts as numeric if it parses as an int or,
    /// failing that, as a double under the current culture. "12" and "12.5" are numeric; "abc" and
    /// an empty string, which is what a DBNull cell gives, are not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool bRes;
        int iRes;
        bRes = int.TryParse(NDays, out iRes);

        if (!bRes)
        {
            double dRes;
            bRes = double.TryParse(NDays, out dRes);
        }

        return bRes;

    }

    private static string JsText(string value)
    {
        return HttpUtility.JavaScriptStringEncode(value ?? string.Empty).Replace("`", "\\u0060").Replace("$", "\\u0024");
    }
    /// <summary>
    /// Convert datatable to Html table
    /// </summary>
    /// <param name="dt">Datatable to convert</param>
    /// <returns>Html table string</returns>
    protected string ConvertDatatableToHtmlTable(DataTable dt)
    {
        string quotedStr = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        string returnStr = string.Empty;
        try
        {

            // Markup is built by concatenation: one header row from the column names, then one row
            // per DataRow. Names and values pass through HtmlEncode, so markup inside the data
            // shows as text.
            returnStr = returnStr + "<table  style=\"border-collapse: collapse;width:100%;height: 90px;overflow-x:auto\"><tbody>";

            returnStr = returnStr + "<tr>";

            //add all the column names in header row
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                returnStr = returnStr + "<th style=\"color:#464444;font-weight:bold;text-align:left;font-size:12px;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif;background-color:#F7F9FB; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Columns[i].ColumnName) + "</th>";
            }

            returnStr = returnStr + "</tr>";

            //fill the row with datatable values
            for (int row = 0; row < dt.Rows.Count; row++)
            {

                returnStr = returnStr + "<tr>";

                for (int col = 0; col < dt.Columns.Count; col++)
                {
                    // Numeric-looking cells are right-aligned and the rest left-aligned; each
                    // cell's text is followed by a space inside the td.
                    if (IsNumeric(dt.Rows[row][col].ToString()))
                    {
                        returnStr = returnStr + "<td style=\" font-size:11px;\ttext-align:right;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[row][col].ToString()) + " </td>";


                    }
                    else
                    {
                        returnStr = returnStr + "<td style=\" font-size:11px;\ttext-align:left;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[row][col].ToString()) + " </td>";
                    }
                }

                returnStr = returnStr + "</tr>";
            }
            returnStr = returnStr + "</tbody></table>";
        }

        catch (Exception ex)
        {
            export.WriteToLog("CreateDashboardGraph():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
        // On an exception, the markup built so far is returned, possibly without its closing tags.
        return returnStr;
    }

    /// <summary>
    /// Produces the same markup as ConvertDatatableToHtmlTable except that the table is fixed at
    /// 200px wide instead of 100%; a change to the cell rules has to be made in both to keep them
    /// alike.
    /// </summary>
    protected string ConvertDatatableToHtmlTableForTwoInOneDiv(DataTable dt)
    {
        string quotedStr = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        string returnStr = string.Empty;
        try
        {

            returnStr = returnStr + "<table  style=\"border-collapse: collapse;width:200px;height: 90px;overflow-x:auto\"><tbody>";

            returnStr = returnStr + "<tr>";

            //add all the column names in header row
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                returnStr = returnStr + "<th style=\"color:#464444;font-weight:bold;text-align:left;font-size:12px;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif;background-color:#F7F9FB; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Columns[i].ColumnName) + "</th>";
            }

            returnStr = returnStr + "</tr>";

            //fill the row with datatable values
            for (int row = 0; row < dt.Rows.Count; row++)
            {

                returnStr = returnStr + "<tr>";

                for (int col = 0; col < dt.Columns.Count; col++)
                {
                    if (IsNumeric(dt.Rows[row][col].ToString()))
                    {
                        returnStr = returnStr + "<td style=\" font-size:11px;\ttext-align:right;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[row][col].ToString()) + " </td>";


                    }
                    else
                    {
                        returnStr = returnStr + "<td style=\" font-size:11px;\ttext-align:left;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[row][col].ToString()) + " </td>";
                    }
                }

                returnStr = returnStr + "</tr>";
            }
            returnStr = returnStr + "</tbody></table>";
        }

        catch (Exception ex)
        {
            export.WriteToLog("CreateDashboardGraph():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
        return returnStr;
    }
    
    
    protected string ConvertDatatableToHtmlTableFreezeHeader(DataTable dt)
    {
        string quotedStr = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        string returnStr = string.Empty;
        try
        {

            // Styling here comes from CSS classes (tableth, tabletdNumeric, tabletd,
            // fixedTableBody) rather than inline styles. The header and footer rows are set to
            // display block.
            returnStr = returnStr + "<table style=\"border-collapse:collapse;width:103%;overflow-x:auto\">";
            returnStr = returnStr + "<thead style=\"border: 1px solid gray;\" ><tr style=\"display: block; \" > ";

            //add all the column names in thead
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                returnStr = returnStr + "<th class=\"tableth\">" + HttpUtility.HtmlEncode(dt.Columns[i].ColumnName) + "</th>";

            }

            returnStr = returnStr + "</tr></thead>";
            returnStr = returnStr + "<tbody class=\"fixedTableBody\"> ";

            //fill the row with datatable values
            for (int row = 0; row < dt.Rows.Count; row++)
            {

                // The last row goes to the footer instead of the body. With one row, that row is
                // the footer and the body stays empty; with zero rows, only the header is written.
                if (row == dt.Rows.Count-1)
                {
                    returnStr = returnStr + "<tfoot style=\"border: 1px solid gray;\"><tr style=\"display: block; \" >";
                    for (int col = 0; col < dt.Columns.Count; col++)
                    {
                        if (IsNumeric(dt.Rows[row][col].ToString()))
                        {
                            returnStr = returnStr + "<td class=\"tabletdNumeric\">" + HttpUtility.HtmlEncode(dt.Rows[row][col].ToString()) + " </td>";

                        }
                        else
                        {
                            returnStr = returnStr + "<td class=\"tabletd\">" + HttpUtility.HtmlEncode(dt.Rows[row][col].ToString()) + " </td>";
                        }
                    }
                    returnStr = returnStr + "</tr></tfoot>";
                }
                else
                {
                    returnStr = returnStr + "<tr>";
                    for (int col = 0; col < dt.Columns.Count; col++)
                    {
                        if (IsNumeric(dt.Rows[row][col].ToString()))
                        {
                            returnStr = returnStr + "<td class=\"tabletdNumeric\">" + HttpUtility.HtmlEncode(dt.Rows[row][col].ToString()) + " </td>";

                        }
                        else
                        {
                            returnStr = returnStr + "<td class=\"tabletd\">" + HttpUtility.HtmlEncode(dt.Rows[row][col].ToString()) + " </td>";
                        }
                    }
                    returnStr = returnStr + "</tr>";
                }
                

                
            }
            returnStr = returnStr + "</tbody></table>";
        }

        catch (Exception ex)
        {
            export.WriteToLog("CreateDashboardGraph():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
        return returnStr;
    }
    
    /// <summary>
    /// Create Pie json data
    /// </summary>
    /// <param name="dtPieData">Data table containing data</param>
    /// <returns>JSON string</returns>
    protected string CreatePieGraphJSON(DataTable dtPieData)
    {
        string strPieJSON = string.Empty;

        try
        {
            if (dtPieData.Rows.Count > 0)
            {
                //create json from datatable
                for (int row = 0; row < dtPieData.Rows.Count; row++)
                {
                    // y and p are inserted unquoted, so they must be numeric text for the client
                    // to read them as numbers; only name is escaped, through JsText. The keys are
                    // unquoted, which is JavaScript object syntax rather than strict JSON.
                    strPieJSON += "{ y: " + dtPieData.Rows[row]["y"] + ", name: \"" + JsText(Convert.ToString(dtPieData.Rows[row]["name"])) + "\", p: " + dtPieData.Rows[row]["p"] + " },";
                }
            }

            // Drops the trailing comma and wraps the list in brackets. Rows (40, North, 60) and
            // (60, South, 40) give [{ y: 40, name: "North", p: 60 },{ y: 60, name: "South", p: 40
            // }]; no rows give [].
            if (!string.IsNullOrEmpty(strPieJSON))
                strPieJSON = "[" + strPieJSON.Substring(0, strPieJSON.Length - 1) + "]";
            else
                strPieJSON = "[]";

        }
        catch (Exception ex)
        {
            // A missing y, name or p column lands here, and the text built so far is returned
            // without its brackets.
            export.WriteToLog("CreatePieJSON():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);

        }
        return strPieJSON;


    }
    /// <summary>
    /// Builds one line series per distinct non-empty Name and YearSequence pair, with one point per
    /// matching row, placed by month and year and valued by Sale.
    /// </summary>
    protected string CreateLineGraphJSON(DataTable dt)
    {
       string returnStr = string.Empty;
       // Colors are taken in series order. Names repeat within the list, so two series can share a
       // color even before the index wraps.
       string[] colors = { "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen" , "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple", "Black", "Red","Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen" , "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple"};
       // Advances only when a series is written, so skipped empty names do not use up a color.
       int iColorIndex=0;
       int iColorArrayLength= colors.Length;
            try
            {           

            string strItemName = string.Empty;
            int strTotalYear = 0;
            DataView v = new DataView(dt);
            DataTable tblGetDistinctName = new DataTable();

            // ToTable with distinct true keeps one row per Name and YearSequence pair, so a name
            // with two year sequences becomes two series.
            tblGetDistinctName = v.ToTable(true, "Name", "YearSequence");

            for (int reader = 0; reader < tblGetDistinctName.Rows.Count; reader++)
            {
                strItemName = tblGetDistinctName.Rows[reader][0].ToString();
                // YearSequence must convert to an int; a DBNull value throws and ends the method
                // through the catch.
                strTotalYear = Convert.ToInt32(tblGetDistinctName.Rows[reader][1]);

                if (!string.IsNullOrEmpty(strItemName))
                {
                    // Resets to 0 once the index reaches the array length, so colors repeat in the
                    // same order.
                    if (iColorIndex == iColorArrayLength)
                    {
                        iColorIndex = 0;
                    }
                    string strItemData = string.Empty;
                    DataRow[] foundRows;
                    // Single quotes are doubled so a name such as O'Neil filters correctly. The
                    // filter matches on name and on this series' YearSequence.
                    foundRows = dt.Select("name='" + strItemName.Replace("'", "''") + "' AND YearSequence='" + Convert.ToString(tblGetDistinctName.Rows[reader][1]).Replace("'", "''") + "'");

                    // Series text uses backticks as quotes, which is why JsText's extra escaping
                    // matters. Each series starts with a comma that is stripped at the end.
                    returnStr = returnStr + ",{type:`line`,name:`" + JsText(strItemName) + "`";
                    // YearSequence 2 gets a legend entry and 1 gets a dashed line; any other value
                    // gets neither setting.
                    if (strTotalYear == 2)
                    {
                        returnStr = returnStr + ",showInLegend: true,indexLabelFontColor:`Black`";
                    }
                    if (strTotalYear == 1)
                    {
                        returnStr = returnStr + ",lineDashType:`dash`,indexLabelFontColor:`Black`";
                    }
                    returnStr = returnStr + ",dataPoints:[";

                    if (foundRows != null)
                    {
                        foreach (DataRow foundRow in foundRows)
                        {
                            string FromDatesArray = string.Empty;
                            // ReturnDate turns the month and year into Date constructor text; if
                            // it returns an empty string, x has no value in the output.
                            FromDatesArray = ReturnDate(foundRow["Month"].ToString(), foundRow["Year"].ToString());
                            // Sale goes in raw as y and escaped as the label text. Month "3" with
                            // Sale 120 gives { x:new Date(<year>, 02, 1), y:120,indexLabel:`120`}.
                            strItemData = strItemData + "," + "{ x:" + FromDatesArray + ", y:" + foundRow["Sale"] + ",indexLabel:`" + JsText(Convert.ToString(foundRow["Sale"])) + "`}";
                            

                        }
                    }
                    //remove , from the begining 
                    if (!string.IsNullOrEmpty(strItemData))                    
                       strItemData = strItemData.Substring(1);
                    
                    // Closes the series. For one name with YearSequence 2 the text is
                    // ,{type:`line`,name:`North`,showInLegend:
                    // true,indexLabelFontColor:`Black`,dataPoints:[...],color:`Green`}.
                    returnStr = returnStr + strItemData + "],color:`" + colors[iColorIndex] + "`}";
                    iColorIndex++;
                }

              }
                // Removes the first series' leading comma and wraps the list in brackets. With no
                // series the result stays an empty string, not [].
                if (!string.IsNullOrEmpty(returnStr))
                    returnStr = "[" + returnStr.Substring(1) + "]";
            }
            catch (Exception ex)
            {
                // A missing Name, YearSequence, Month, Year or Sale column lands here, and the
                // partial text is returned without its outer brackets.
                export.WriteToLog("LineGraphJSON():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        
       
        return returnStr;
    }

    /// <summary>
    /// Builds exactly two column series, from the second and third columns, with one point per row
    /// labelled by the Name column.
    /// </summary>
    protected string CreateClusteredColumnGraphJSON(DataTable dt)
    {

        string strItemName = string.Empty;
        string wGroupName = string.Empty;

        string returnStr = string.Empty;
        string strFirstYearJSONArray = string.Empty;
        string strSecondYearJSONArray = string.Empty;
        string[] colors = { "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen" , "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple", "Black", "Red","Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen" , "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple"};
        try
        {

            // The table needs at least three columns. With fewer, the index throws, and the catch
            // leaves the result an empty string.
            string strColumn2 = dt.Columns[1].ColumnName.ToString(); ;
            string strColumn3 = dt.Columns[2].ColumnName.ToString(); ;

            // Column names become the series names, wrapped in square brackets inside the quotes.
            strFirstYearJSONArray = strFirstYearJSONArray + "{type: \"column\",name:\"[" + JsText(strColumn2) + "]\",showInLegend: true,dataPoints: [";
            strSecondYearJSONArray = strSecondYearJSONArray + "{type: \"column\",name:\"[" + JsText(strColumn3) + "]\",showInLegend: true,dataPoints: [";
            


            for (int reader = 0; reader < dt.Rows.Count; reader++)
            {
                // Values go in raw as y. With columns Name, Prev and Curr, a row (North, 10, 12)
                // adds { y:10, label:"North"} to the first series and { y:12, label:"North"} to
                // the second.
                strFirstYearJSONArray = strFirstYearJSONArray + "{ y:" + dt.Rows[reader][strColumn2] + ", label:\"" + JsText(dt.Rows[reader]["Name"].ToString()) + "\"},";
                strSecondYearJSONArray = strSecondYearJSONArray + "{ y:" + dt.Rows[reader][strColumn3] + ", label:\"" + JsText(dt.Rows[reader]["Name"].ToString()) + "\"},";


            }
            // This strips the trailing comma after the last point. With no rows there is none,
            // and the "[" that opens the points array stays.
            if (strFirstYearJSONArray.EndsWith(","))
                strFirstYearJSONArray = strFirstYearJSONArray.Substring(0, strFirstYearJSONArray.Length - 1);
            // The two series take the first two colors of the list, Green and Blue, whatever the
            // data.
            strFirstYearJSONArray = strFirstYearJSONArray + "],color:\"" + colors[0] + "\"}";

            if (strSecondYearJSONArray.EndsWith(","))
                strSecondYearJSONArray = strSecondYearJSONArray.Substring(0, strSecondYearJSONArray.Length - 1);
            strSecondYearJSONArray = strSecondYearJSONArray + "],color:\"" + colors[1] + "\"}";

            // Joins both series into one array; with no rows each series still has an empty
            // dataPoints list.
            returnStr = "[" + strFirstYearJSONArray + "," + strSecondYearJSONArray + "]";

        }
        catch (Exception ex)
        {
            export.WriteToLog("ReturnClusteredColumnGraphJSON():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }

        return returnStr;
    }
    /// <summary>
    /// Turns a month value whose text before the first hyphen is a month number into Date
    /// constructor text for the first day of that month. JavaScript months count from zero, so "3"
    /// maps to 02.
    /// </summary>
    protected string ReturnDate(string month, string year)
    {
        string strDate = string.Empty;
        try
        {
            // Split returns at least one element, so strArrMonth[0] exists even without a hyphen;
            // a null month throws and is logged.
            string[] strArrMonth = month.Split('-');

            string strNewDate = "new Date(" + year;

            string MonthCheck = strArrMonth[0].ToUpper();
          

            // Only the exact strings "1" to "12" match. "03", " 3" or a month name fall through,
            // and an empty string is returned; "1" with year Y gives new Date(Y, 00, 1).
            switch (MonthCheck)
            {
                case "1":
                   strDate = strNewDate + ", " + "00" + ", " + "1)";
                    break;

                case "2":
                    strDate = strNewDate + ", " + "01" + ", " + "1)";
                    break;

                case "3":
                    strDate = strNewDate + ", " + "02" + ", " + "1)";
                    break;

                case "4":
                    strDate = strNewDate + ", " + "03" + ", " + "1)";
                    break;

                case "5":
                    strDate = strNewDate + ", " + "04" + ", " + "1)";
                    break;

                case "6":
                    strDate = strNewDate + "," + "05" + ", " + "1)";
                    break;

                case "7":
                    strDate = strNewDate + ", " + "06" + ", " + "1)";
                    break;

                case "8":
                    strDate = strNewDate + ", " + "07" + ", " + "1)";
                    break;

                case "9":
                    strDate = strNewDate + ", " + "08" + ", " + "1)";
                    break;

                case "10":
                    strDate = strNewDate + ", " + "09" + ", " + "1)";
                    break;

                case "11":
                    strDate = strNewDate + ", " + "10" + ", " + "1)";
                    break;

                case "12":
                   strDate = strNewDate + ", " + "11" + ", " + "1)";
                    break;

            }
 
        }
        catch (Exception ex)
        {
            export.WriteToLog("ReturnDate():Exception ----  ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);

        }

        return strDate;
    }
    #endregion
}
