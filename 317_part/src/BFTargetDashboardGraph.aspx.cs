/*
 * Builds a dashboard page of charts and tables from one stored-procedure call. On the first
 * request, Page_Load reads the user id and the dashboard filter and criteria from session, fills a
 * DataSet and passes it to CreateDashboardGraph. That method treats the tables as pairs: a type
 * table followed by a data table. Each data table is turned into an HTML table string or a
 * chart-data string by one of the converter methods. Each result is registered as a client script
 * that calls the JavaScript CreateDashboardGraph function with a numbered container id. Errors in
 * every method are written to the log through the shared Export instance rather than rethrown.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class BFTargetDashboardGraph : System.Web.UI.Page
{
    protected Label lblCriteria;
    protected HtmlForm form1;

    /// <summary>
    /// Shared logger used by every catch block in the class.
    /// </summary>
    Export export = new Export();

    private string strUserAreaId = string.Empty;
    private string strUserId = string.Empty;

    System.Data.Odbc.OdbcConnection odbcConn;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, including postbacks, but only used to build the query on the
        // first load.
        strUserAreaId = (string)Session["UserAreaID"];
        strUserId = (string)Session["UserID"];

        string strFilter = string.Empty;
        try
        {
            // The connection is created on each request; OdbcDataAdapter.Fill opens and closes it
            // itself.
            odbcConn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            if (!IsPostBack)
            {
                strFilter = (string)Session["BFDashboardFilter"];
                // Wraps the filter in double quotes and doubles any inner double quote. Because
                // the query starts with "set quoted_Identifier off", SQL Server reads
                // double-quoted text as a string literal, so a filter of a"b becomes the argument
                // "a""b".
                strFilter = "\"" + (strFilter ?? string.Empty).Replace("\"", "\"\"") + "\"";
                string strCriteria = (string)Session["BFDashboardCriteria"];

                lblCriteria.Text = strCriteria;

                System.Data.Odbc.OdbcDataAdapter da;
                System.Data.DataSet ds = new System.Data.DataSet();
                // Arguments are passed in order: the user id in single quotes with single quotes
                // doubled, then the double-quoted filter, then two empty strings. A null user id
                // becomes ''.
                da = new System.Data.Odbc.OdbcDataAdapter("set quoted_Identifier off exec prDashboardBFTargetGraphMTDYTD '" + (strUserId ?? string.Empty).Replace("'", "''") + "'," + strFilter + ",'',''", odbcConn);
                // A timeout of 0 lets the procedure run with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);

                // Graphs are registered before the hideIcon script, so their ready handlers are
                // added first.
                CreateDashboardGraph(ds);
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "hideIcon", "<script language='javascript'>$(document).ready(function() {hideIcon();});</script>");

               

            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("Page_Load():Exception ----  ", (ex.InnerException ?? ex).Message);
        }

    }


    protected void CreateDashboardGraph(DataSet dsGraphData)
    {
        int count = 0;
        string graphtype = string.Empty;
        DataTable Table = new DataTable();

        try
        {
            // Example: four tables give the types from tables 0 and 2 and the data from tables 1
            // and 3, drawn into idGraph1 and idGraph2.
            for (int i = 0; i < dsGraphData.Tables.Count; i++)
            {
                string graphName = string.Empty;
                if ((i % 2) == 0)
                {
                    // The type is read from the first cell of each even-indexed table and kept for
                    // the next data table. A type table with no rows throws here; the catch logs
                    // it, and the remaining graphs are not registered.
                    graphtype = dsGraphData.Tables[i].Rows[0][0].ToString();
                    continue;
                }
                // count numbers the graphs from 1 and is used both for the container id and for
                // the script key.
                count = count + 1;
                Table = dsGraphData.Tables[i];
                string strData = string.Empty;
                if (Table.Rows.Count > 0)
                {
                    if (dsGraphData.Tables[i].Columns.Contains("GraphName"))
                    {
                        graphName = Convert.ToString(dsGraphData.Tables[i].Rows[0]["GraphName"]);
                        // Removing GraphName keeps the title out of the rendered columns and chart
                        // data.
                        Table.Columns.Remove("GraphName");
                    }
                }
                else
                {
                    // An empty data table still produces a graph call, with this text as its
                    // title.
                    graphName = "No Data Found";
                }

                // The type is compared upper-cased, so "Pie" and "PIE" both match. An unknown type
                // leaves strData empty.
                if (graphtype.ToUpper() == "TABULAR")
                    strData = ConvertDatatableToHtmlTable(Table);

                if (graphtype.ToUpper() == "MERGETABULAR")
                    strData = ConvertDatatableToHtmlTableForTwoInOneDiv(Table);

                if (graphtype.ToUpper() == "FREEZETABULAR")
                    strData = ConvertDatatableToHtmlTableFreezeHeader(Table);
                else if (graphtype.ToUpper() == "PIE")
                    strData = CreatePieGraphJSON(Table);
                else if (graphtype.ToUpper() == "LINE")
                    strData = CreateLineGraphJSON(Table);
                else if (graphtype.ToUpper() == "COLUMN")
                    strData = CreateClusteredColumnGraphJSON(Table);
                // The key includes count because RegisterClientScriptBlock keeps only the first
                // block for a given type and key. Every value is passed through JsText, because it
                // is placed inside single-quoted JavaScript strings.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CreateDashboardGraph" + count.ToString(), "<script language='javascript'>$(document).ready(function() {CreateDashboardGraph('" + JsText(strData) + "','idGraph" + count + "','" + JsText(graphtype.ToUpper()) + "','" + JsText(graphName) + "');});</script>");
            }
            
        }
        catch (Exception ex)
        {
            export.WriteToLog("CreateDashboardGraph():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Encodes a value for a JavaScript string literal. It also escapes the backtick and the dollar
    /// sign, because CreateLineGraphJSON places text inside backtick template literals, where
    /// either one could end the literal or start an interpolation.
    /// </summary>
    private static string JsText(object value)
    {
        return HttpUtility.JavaScriptStringEncode(Convert.ToString(value)).Replace("`", "\\u0060").Replace("$", "\\u0024");
    }

    /// <summary>
    /// Returns true when the text parses as an int or, failing that, as a double. The parse uses
    /// the current culture's number format.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool postvVal = int.TryParse(NDays, out int result);
        if (postvVal == false)
            postvVal = double.TryParse(NDays, out double result1);
        return postvVal;
    }

    /// <summary>
    /// Renders a full-width table: one header row from the column names, then one row per data row.
    /// Numeric cells are right-aligned and the rest left-aligned. If an exception occurs, the
    /// markup built so far is returned.
    /// </summary>
    protected string ConvertDatatableToHtmlTable(DataTable dt)
    {
        string htmlTableString = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        string strHtmlTable = string.Empty;
        int i;

        try
        {
            strHtmlTable = "<table  style=\"border-collapse: collapse;width:100%;height: 90px;overflow-x:auto\">";
            strHtmlTable += "<tbody>";

            strHtmlTable += "<tr>";
            for (i = 0; i < dt.Columns.Count; i++)
            {
                strHtmlTable += "<th style=\"color:#464444;font-weight:bold;text-align:left;font-size:12px;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif;background-color:#F7F9FB; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Columns[i].ColumnName) + "</th>";
            }
            strHtmlTable += "</tr>";
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                strHtmlTable += "<tr>";
                for (int l = 0; l < dt.Columns.Count; l++)
                {
                    // Every cell value is HTML-encoded, so markup in the data is shown as text.
                    if (IsNumeric(dt.Rows[j][l].ToString()))
                        strHtmlTable += "<td style=\" font-size:11px;" + "\ttext-align:right;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[j][l].ToString()) + " </td>";
                    else
                        strHtmlTable += "<td style=\" font-size:11px;" + "\ttext-align:left;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[j][l].ToString()) + " </td>";
                }
                strHtmlTable += "</tr>";
            }
            strHtmlTable += "</tbody></table>";
        }
        catch (Exception ex)
        {

            export.WriteToLog("CreateDashboardGraph():Exception ----  ", (ex.InnerException ?? ex).Message);

        }
        return strHtmlTable;
    }

    /// <summary>
    /// Same output as ConvertDatatableToHtmlTable, except that the table is fixed at 200px wide.
    /// </summary>
    protected string ConvertDatatableToHtmlTableForTwoInOneDiv(DataTable dt)
    {
        string htmlTableString = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        string strHtmlTable = string.Empty;
        int i;

        try
        {
            strHtmlTable = "<table  style=\"border-collapse: collapse;width:200px;height: 90px;overflow-x:auto\">";
            strHtmlTable += "<tbody>";

            strHtmlTable += "<tr>";
            for (i = 0; i < dt.Columns.Count; i++)
            {
                strHtmlTable += "<th style=\"color:#464444;font-weight:bold;text-align:left;font-size:12px;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif;background-color:#F7F9FB; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Columns[i].ColumnName) + "</th>";
            }
            strHtmlTable += "</tr>";
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                strHtmlTable += "<tr>";
                for (int l = 0; l < dt.Columns.Count; l++)
                {
                    if (IsNumeric(dt.Rows[j][l].ToString()))
                        strHtmlTable += "<td style=\" font-size:11px;" + "\ttext-align:right;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[j][l].ToString()) + " </td>";
                    else
                        strHtmlTable += "<td style=\" font-size:11px;" + "\ttext-align:left;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[j][l].ToString()) + " </td>";
                }
                strHtmlTable += "</tr>";
            }
            strHtmlTable += "</tbody></table>";
        }
        catch (Exception ex)
        {

            export.WriteToLog("CreateDashboardGraph():Exception ----  ", (ex.InnerException ?? ex).Message);

        }
        return strHtmlTable;
    }

    /// <summary>
    /// Renders a table for a fixed-header layout. Column names go into thead, and the last data row
    /// goes into a tfoot. Styling comes from the tableth, tabletd and tabletdNumeric classes.
    /// </summary>
    protected string ConvertDatatableToHtmlTableFreezeHeader(DataTable dt)
    {
        string htmlTableString = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        string strHtmlTable = string.Empty;
        int i;

        try
        {
            strHtmlTable = "<table style=\"border-collapse:collapse;width:103%;overflow-x:auto\">";
            // The header row and the footer row use display:block, which lets the fixedTableBody
            // rows scroll between them.
            strHtmlTable += "<thead style=\"border: 1px solid gray;\" ><tr style=\"display: block; \" > ";
            for (i = 0; i < dt.Columns.Count; i++)
            {
                strHtmlTable += "<th class=\"tableth\">" + HttpUtility.HtmlEncode(dt.Columns[i].ColumnName) + "</th>";
            }
            strHtmlTable += "</tr></thead><tbody class=\"fixedTableBody\"> ";
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                // Example: with 5 rows, rows 1 to 4 are body rows and row 5 is written as the
                // footer. With 1 row, only the footer is written.
                if (j == (dt.Rows.Count - 1))
                {
                    strHtmlTable += "<tfoot style=\"border: 1px solid gray;\"><tr style=\"display: block; \" >";
                    for (int l = 0; l < dt.Columns.Count; l++)
                    {
                        if (IsNumeric(dt.Rows[j][l].ToString()))
                            strHtmlTable += "<td class=\"tabletdNumeric\">" + HttpUtility.HtmlEncode(dt.Rows[j][l].ToString()) + " </td>";
                        else
                            strHtmlTable += "<td class=\"tabletd\">" + HttpUtility.HtmlEncode(dt.Rows[j][l].ToString()) + " </td>";
                    }
                    strHtmlTable += "</tr></tfoot>";
                }
                else
                {
                    strHtmlTable += "<tr>";
                    for (int l = 0; l < dt.Columns.Count; l++)
                    {
                        if (IsNumeric(dt.Rows[j][l].ToString()))
                            strHtmlTable += "<td class=\"tabletdNumeric\">" + HttpUtility.HtmlEncode(dt.Rows[j][l].ToString()) + " </td>";
                        else
                            strHtmlTable += "<td class=\"tabletd\">" + HttpUtility.HtmlEncode(dt.Rows[j][l].ToString()) + " </td>";
                    }
                    strHtmlTable += "</tr>";
                }
            }
            strHtmlTable += "</tbody></table>";
        }
        catch (Exception ex)
        {
            export.WriteToLog("CreateDashboardGraph():Exception ----  ", (ex.InnerException ?? ex).Message);
        }

        return strHtmlTable;
    }
    /// <summary>
    /// Produces a JavaScript array of pie points from the columns y, name and p.
    /// </summary>
    protected string CreatePieGraphJSON(DataTable dtPieData)
    {
        string strPieJson = string.Empty;
        try
        {
           
            if (dtPieData.Rows.Count > 0)
            {
                for (var i = 0; i < dtPieData.Rows.Count; i++)
                {
                    // y and p are inserted unquoted, so they must hold numeric text. Only name is
                    // encoded and quoted. Two rows give [{ y: 10, name: "A", p: 40 },{ y: 15,
                    // name: "B", p: 60 }] once the trailing comma is cut.
                    strPieJson += "{ y: " + dtPieData.Rows[i]["y"] + ", name: \"" + JsText(dtPieData.Rows[i]["name"]) + "\", p: " + dtPieData.Rows[i]["p"] + " }" + ",";
                }
            }
            // With no rows the result is "[]", so the client always receives an array.
            if (!string.IsNullOrEmpty(strPieJson))
            {
                strPieJson = "[" + strPieJson.Substring(0, strPieJson.Length - 1) + "]";
            }
            else
            {
                strPieJson = "[]";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("CreatePieJSON():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        return strPieJson;
    }
    /// <summary>
    /// Produces a JavaScript array of line series. It uses the columns Name, YearSequence, Month,
    /// Year and Sale, with one series per distinct Name and YearSequence. String values are written
    /// as backtick literals. If no series is produced, the result is an empty string, not "[]".
    /// </summary>
    protected string CreateLineGraphJSON(DataTable dt)
    {
        string returnDataPointts = string.Empty;
        // Series take colours from this list in order. The index wraps to 0 after the last entry.
        string[] colorArry = new string[] { "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple", "Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple" };
        int ColorIndex = 0;
        int numberOfColorInArray = colorArry.Length;

        try
        {
            string name = string.Empty;
            int dashedLine = 0;

            DataTable uni = new DataTable();
            DataView view = new DataView(dt);
            // One series for each distinct Name and YearSequence pair. YearSequence 2 shows the
            // series in the legend and 1 draws it dashed. A name that appears with both values
            // gets a series for each, and each of them holds only the rows of its own YearSequence.
            uni = view.ToTable(true, new string[] { "Name", "YearSequence" });
            for (int i = 0; i < uni.Rows.Count; i++)
            {
                name = uni.Rows[i][0].ToString();
                dashedLine = Convert.ToInt32(uni.Rows[i][1]);
                if (!string.IsNullOrEmpty(name))
                {
                    // The wrap check comes before the colour is used, so the index stays within
                    // the array. Rows with an empty name are skipped without using up a colour.
                    if (ColorIndex == numberOfColorInArray)
                    {
                        ColorIndex = 0;
                    }
                    string returnDataPoint = string.Empty;
                    // Single quotes are doubled in both values because they are placed inside
                    // quoted DataTable.Select filter literals.
                    DataRow[] dr = dt.Select("name='" + name.ToString().Replace("'", "''") + "' AND YearSequence='" + Convert.ToString(uni.Rows[i][1]).Replace("'", "''") + "'");

                    // Each series starts with a comma, which is stripped once after the loop.
                    returnDataPointts = returnDataPointts + ",{type:`line`,name:`" + JsText(name) + "`";

                    // A YearSequence other than 1 or 2 gets neither the legend nor the dash
                    // setting.
                    if (dashedLine == 2)
                    {
                        returnDataPointts += ",showInLegend: true,indexLabelFontColor:`Black`";
                    }
                    if (dashedLine == 1)
                    {
                        returnDataPointts += ",lineDashType:`dash`,indexLabelFontColor:`Black`";
                    }

                    returnDataPointts += ",dataPoints:[";


                    if (dr != null)
                    {
                        string monthDate;
                        foreach (DataRow drPoint in dr)
                        {
                            monthDate = string.Empty;
                            // x is a JavaScript Date expression built by ReturnDate. Sale is
                            // inserted raw as y and encoded as the point label.
                            monthDate = ReturnDate(drPoint["Month"].ToString(), drPoint["Year"].ToString());
                            returnDataPoint = returnDataPoint + ",{ x:" + monthDate + ", y:" + drPoint["Sale"] + ",indexLabel:`" + JsText(drPoint["Sale"]) + "`}";
                        }

                    }
                    // Drops the comma before the first point. With no matching rows, dataPoints
                    // stays empty.
                    if (!string.IsNullOrEmpty(returnDataPoint))
                    {
                        returnDataPoint = returnDataPoint.Substring(1);
                    }
                    // Example series: {type:`line`,name:`A`,showInLegend:
                    // true,indexLabelFontColor:`Black`,dataPoints:[{ x:new Date(Y, 00, 1),
                    // y:5,indexLabel:`5`}],color:`Green`}.
                    returnDataPointts += returnDataPoint + "],color:`" + colorArry[ColorIndex] + "`}";
                    ColorIndex++;
                }
            }
            if (!string.IsNullOrEmpty(returnDataPointts))
            {
                // Substring(1) removes the leading comma of the first series.
                returnDataPointts = "[" + returnDataPointts.Substring(1) + "]";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("LineGraphJSON():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        return returnDataPointts;
    }
    /// <summary>
    /// Produces two column series, taken from the table's second and third columns. Each row gives
    /// one point in each series, labelled from the Name column. A table with fewer than three
    /// columns throws, and the empty string is returned after logging.
    /// </summary>
    protected string CreateClusteredColumnGraphJSON(DataTable dt)
    {
        string clusteredColumnJson = string.Empty;
        string columnJson1 = string.Empty;
        string columnJson2 = string.Empty;
        string[] colorArry = new string[] { "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple", "Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple" };
        try
        {
            // Column names are used both as series names (in square brackets) and to look up each
            // row's value.
            string column1 = dt.Columns[1].ColumnName.ToString();
            string column2 = dt.Columns[2].ColumnName.ToString();
            columnJson1 = columnJson1 + "{type: \"column\"," +
                "name:\"[" + JsText(column1) + "]\"," +
                "showInLegend: true," +
                "dataPoints: [";
            columnJson2 = columnJson2 + "{type: \"column\"," +
               "name:\"[" + JsText(column2) + "]\"," +
               "showInLegend: true," +
               "dataPoints: [";

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Values go in unquoted, so these columns must hold numeric text.
                columnJson1 = columnJson1 + "{ y:" + dt.Rows[i][column1] + ", label:\"" + JsText(dt.Rows[i]["Name"].ToString()) + "\"},";
                columnJson2 = columnJson2 + "{ y:" + dt.Rows[i][column2] + ", label:\"" + JsText(dt.Rows[i]["Name"].ToString()) + "\"},";
            }
            if (columnJson1.EndsWith(","))
            {
                // Strips the last point's comma. With no rows there is no trailing comma, so the
                // "[" of dataPoints is kept.
                columnJson1 = columnJson1.Substring(0, columnJson1.Length - 1);
            }
            // The two series always take the first two colours of the list.
            columnJson1 = columnJson1 + "],color:\"" + colorArry[0] + "\"}";

            if (columnJson2.EndsWith(","))
            {
                columnJson2 = columnJson2.Substring(0, columnJson2.Length - 1);
            }
            columnJson2 = columnJson2 + "],color:\"" + colorArry[1] + "\"}";
            clusteredColumnJson = "[" + columnJson1 + "," + columnJson2 + "]";
        }
        catch (Exception ex)
        {
            export.WriteToLog("ReturnClusteredColumnGraphJSON():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        return clusteredColumnJson;
    }

    /// <summary>
    /// Converts a month and year into a JavaScript Date expression for the first of that month.
    /// Only the text before the first '-' in month is used, and it must be 1 to 12 without a
    /// leading zero. JavaScript months are zero-based, so "3" with year Y gives "new Date(Y, 02,
    /// 1)".
    /// </summary>
    protected string ReturnDate(string month, string year)
    {
        string date = string.Empty;
        try
        {
            // A month with no '-' gives a single-element array, so the whole value is matched.
            string[] months = month.Split('-');
            string tmp = "new Date(" + year;
            string currentMonth = months[0].ToUpper();
            switch (currentMonth)
            {
                case "1":
                    date = tmp + ", 00, 1)";
                    break;
                case "2":
                    date = tmp + ", 01, 1)";
                    break;
                case "3":
                    date = tmp + ", 02, 1)";
                    break;
                case "4":
                    date = tmp + ", 03, 1)";
                    break;
                case "5":
                    date = tmp + ", 04, 1)";
                    break;
                case "6":
                    date = tmp + ",05, 1)";
                    break;
                case "7":
                    date = tmp + ", 06, 1)";
                    break;
                case "8":
                    date = tmp + ", 07, 1)";
                    break;
                case "9":
                    date = tmp + ", 08, 1)";
                    break;
                case "10":
                    date = tmp + ", 09, 1)";
                    break;
                case "11":
                    date = tmp + ", 10, 1)";
                    break;
                case "12":
                    date = tmp + ", 11, 1)";
                    break;
                // Any other month value, such as "03", leaves the result empty, and the point's x
                // is then written with no value.
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ReturnDate():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        return date;
    }

}
