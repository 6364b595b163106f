/*
 * Builds a dashboard page of charts and tables from a single stored-procedure call. On first load,
 * Page_Load reads the user id and a date filter from session, fills a DataSet through ODBC and
 * hands it to CreateDashboardGraph. CreateDashboardGraph walks the result tables in pairs: a table
 * naming the graph type, then a data table. Each data table is turned into either an HTML table
 * string or a chart series literal, and that string is passed to a client-side
 * CreateDashboardGraph function through a registered script block aimed at an element idGraph1,
 * idGraph2 and so on. Every method catches its own exceptions and logs them through the shared
 * Export instance; the string builders then return whatever they had built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;

public class BFTargetDashboardGraph : System.Web.UI.Page
{

    /// <summary>
    /// Shared logger written to by every catch block in the page.
    /// </summary>
    Export export = new Export();

    /// <summary>
    /// Created anew in Page_Load on every request; the data adapter opens and closes it itself
    /// during Fill.
    /// </summary>
    OdbcConnection odbcConn;
    string strUserAreaId = string.Empty;

    string strUserId = string.Empty;

    protected System.Web.UI.WebControls.Label lblCriteria;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    // Event       : On Page Load
    // Description : Show BF Target Dashboard
    protected void Page_Load(object sender, EventArgs e)
    {
        // Both session values may be null; the casts accept null, and the parameter values below
        // fall back to empty strings.
        strUserAreaId = (string)(Session["UserAreaID"]);
        strUserId = (string)(Session["UserID"]);
        string strDateTimeCondition = string.Empty;

        try
        {
            odbcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // Data is loaded and scripts are registered only on the initial request; on a postback
            // only the connection object is created.
            if (!this.IsPostBack)
            {
                strDateTimeCondition = (string)(Session["BFDashboardFilter"]);//id of date & Time filter
                string strCriteria = (string)(Session["BFDashboardCriteria"]);
                lblCriteria.Text = strCriteria;
                DataSet dsGraphData = new DataSet();
                // ODBC binds the '?' markers by position, so the two parameters below must be
                // added in this order, user id then date filter; the names passed to AddWithValue
                // are not matched against the query.
                OdbcDataAdapter da = new OdbcDataAdapter(@"set quoted_Identifier off exec prDashboardBFTargetGraphMTDYTD ?,?,'',''", odbcConn);
                da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? string.Empty);
                da.SelectCommand.Parameters.AddWithValue("@DateTimeCondition", strDateTimeCondition ?? string.Empty);
                // Zero removes the command timeout, so a slow procedure holds the request until it
                // returns.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(dsGraphData);
                CreateDashboardGraph(dsGraphData);
                // Its key differs from the per-graph keys, so this block is not dropped as a
                // duplicate registration.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "hideIcon", "<script language='javascript'>$(document).ready(function() {hideIcon();});</script>");
            }

        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, otherwise the exception's own;
            // the page still renders, without graph scripts.
            export.WriteToLog("Page_Load():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        finally
        {

        }
    }

    // Event        : Craete Dasboard graph

    protected void CreateDashboardGraph(DataSet dsGraphData)
    {
        // Numbers the data tables from 1; the number is used both in the script key and in the
        // target element id.
        int graphCount = default(int);
        string strgraphType = string.Empty;
        DataTable dtGraphData = new DataTable();
        try
        {

            // Result tables alternate: even indexes hold a one-cell type table and odd indexes
            // hold the data for that type. With four tables, 0 and 2 set the type, and 1 and 3
            // render into idGraph1 and idGraph2. An even table with no rows throws on Rows[0], and
            // the catch skips all remaining graphs.
            for (int i = 0; i < dsGraphData.Tables.Count; i++)
            {
                string strTitle = string.Empty;
                if (i % 2 == 0)
                {
                    strgraphType = dsGraphData.Tables[i].Rows[0][0].ToString();
                }
                else
                {
                    graphCount++;
                    // This is the same table object held by the DataSet, so removing a column
                    // below also changes the DataSet's copy.
                    dtGraphData = dsGraphData.Tables[i];
                    string strGraphJson = string.Empty;
                    if (dtGraphData.Rows.Count > 0)
                    {
                        // The title is taken from the first row, and the column is then dropped so
                        // it does not show up as a table column or reach the chart builders.
                        if (dsGraphData.Tables[i].Columns.Contains("GraphName"))
                        {
                            strTitle = Convert.ToString(dsGraphData.Tables[i].Rows[0]["GraphName"]);
                            dtGraphData.Columns.Remove("GraphName");
                        }
                    }
                    else
                    {
                        // An empty data table gets this title and is still passed to the converter
                        // for its type.
                        strTitle = "No Data Found";
                    }

                    // Type names are compared after ToUpper, so the stored value may be in any
                    // case.
                    if (strgraphType.ToUpper() == ("TABULAR"))
                    {
                        strGraphJson = ConvertDatatableToHtmlTable(dtGraphData);
                    }

                    if (strgraphType.ToUpper() == "MERGETABULAR")
                    {
                        strGraphJson = ConvertDatatableToHtmlTableForTwoInOneDiv(dtGraphData);
                    }

                    // TABULAR and MERGETABULAR are tested by separate ifs; for them nothing in
                    // this chain matches, so their HTML is kept. An unrecognised type leaves
                    // strGraphJson empty, but its script is still registered.
                    if (strgraphType.ToUpper() == "FREEZETABULAR")
                    {
                        strGraphJson = ConvertDatatableToHtmlTableFreezeHeader(dtGraphData);
                    }
                    else if (strgraphType.ToUpper() == "PIE")
                    {
                        strGraphJson = CreatePieGraphJSON(dtGraphData);
                    }
                    else if (strgraphType.ToUpper() == "LINE")
                    {
                        strGraphJson = CreateLineGraphJSON(dtGraphData);
                    }
                    else if (strgraphType.ToUpper() == "COLUMN")
                    {
                        strGraphJson = CreateClusteredColumnGraphJSON(dtGraphData);
                    }

                    // The key includes graphCount because ASP.NET keeps only one block per type
                    // and key. Each string argument is encoded for a single-quoted JavaScript
                    // literal, and the counter picks the element id, e.g. the second data table
                    // goes to idGraph2.
                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CreateDashboardGraph" + graphCount.ToString(), "<script language='javascript'>$(document).ready(function() {CreateDashboardGraph('" + HttpUtility.JavaScriptStringEncode(strGraphJson) + "','idGraph" + graphCount + "','" + HttpUtility.JavaScriptStringEncode(strgraphType.ToUpper()) + "','" + HttpUtility.JavaScriptStringEncode(strTitle) + "');});</script>");
                }
            }


        }
        catch (Exception ex)
        {
            export.WriteToLog("CreateDashboardGraph():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        finally
        {

        }
    }


    private static string EncodeTemplateLiteral(string value)
    {
        return HttpUtility.JavaScriptStringEncode(value).Replace("`", "\\u0060").Replace("$", "\\u0024");
    }

    /// <summary>
    /// True when the text parses as an int or, failing that, as a double under the current culture:
    /// "12" and "12.5" pass, while "" and "abc" fail. It is used only to choose right or left
    /// alignment.
    /// </summary>
    private bool IsNumeric(string NDays)
    {

        int Days;
        bool IsNum;
        IsNum = int.TryParse(NDays, out Days);
        if (!IsNum)
        {
            double Days1;
            IsNum = double.TryParse(NDays, out Days1);
        }
        return IsNum;
    }


    // Event       : Convert Datatable in to html table
    // Description : Convert Datatable in to html table

    protected string ConvertDatatableToHtmlTable(DataTable dt)
    {
        string strHtml = string.Empty;
        try
        {

            // Builds one full-width table with inline styles: a header row of encoded column
            // names, then one row per data row with HTML-encoded cell text. With no rows, only the
            // header row is produced.
            strHtml += "<table  style=\"border-collapse: collapse;width:100%;height: 90px;overflow-x:auto\"><tbody>";
            strHtml += "<tr>";
            //add header row
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strHtml += "<th style=\"color:#464444;font-weight:bold;text-align:left;font-size:12px;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif;background-color:#F7F9FB; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Columns[j].ColumnName) + "</th>";
            }
            strHtml += "</tr>";
            //add rows
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strHtml += "<tr>";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Numeric cells are right-aligned and all other cells left-aligned; the cell
                    // text itself is unchanged.
                    if (IsNumeric(dt.Rows[i][j].ToString()))
                    {
                        strHtml += "<td style=\" font-size:11px;\ttext-align:right;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + " </td>";
                    }
                    else
                    {
                        strHtml += "<td style=\" font-size:11px;\ttext-align:left;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + " </td>";
                    }
                }

                strHtml += "</tr>";

            }
            strHtml += "</tbody></table>";

        }
        catch (Exception ex)
        {
            // The log prefix names the calling method rather than this one.
            export.WriteToLog("CreateDashboardGraph():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        finally
        {

        }
        return strHtml;

    }

    protected string ConvertDatatableToHtmlTableForTwoInOneDiv(DataTable dt)
    {
        string strHtml = string.Empty;
        try
        {

            // Same markup as ConvertDatatableToHtmlTable, except the table is fixed at 200px wide
            // instead of 100%.
            strHtml += "<table  style=\"border-collapse: collapse;width:200px;height: 90px;overflow-x:auto\"><tbody>";
            strHtml += "<tr>";
            //add header row
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strHtml += "<th style=\"color:#464444;font-weight:bold;text-align:left;font-size:12px;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif;background-color:#F7F9FB; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Columns[j].ColumnName) + "</th>";
            }
            strHtml += "</tr>";
            //add rows
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strHtml += "<tr>";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (IsNumeric(dt.Rows[i][j].ToString()))
                    {
                        strHtml += "<td style=\" font-size:11px;\ttext-align:right;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + " </td>";
                    }
                    else
                    {
                        strHtml += "<td style=\" font-size:11px;\ttext-align:left;font-family:Cambria,Verdana,Arial,Helvetica,sans-serif; padding: 4px;\">" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + " </td>";
                    }
                }

                strHtml += "</tr>";

            }
            strHtml += "</tbody></table>";

        }
        catch (Exception ex)
        {
            export.WriteToLog("CreateDashboardGraph():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        finally
        {

        }
        return strHtml;

    }
    protected string ConvertDatatableToHtmlTableFreezeHeader(DataTable dt)
    {
        string strHtml = string.Empty;
        try
        {
            // Styling here comes from the CSS classes tableth, tabletd, tabletdNumeric and
            // fixedTableBody instead of inline styles; the header and footer rows are set to
            // display:block.
            strHtml += "<table style=\"border-collapse:collapse;width:103%;overflow-x:auto\">";
            strHtml += "<thead style=\"border: 1px solid gray;\" ><tr style=\"display: block; \" > ";
            
            //add header row
            for (int j = 0; j < dt.Columns.Count; j++)
            {
               
                    strHtml += "<th class=\"tableth\">" + HttpUtility.HtmlEncode(dt.Columns[j].ColumnName) + "</th>";
                

            }
            strHtml += "</tr></thead><tbody class=\"fixedTableBody\"> ";
            //add rows
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The last data row is written as a tfoot row instead of a body row. With 5 rows,
                // rows 0 to 3 go to the body and row 4 to the footer; a single-row table gets only
                // a footer.
                if (i == dt.Rows.Count - 1)
                {
                    strHtml += "<tfoot style=\"border: 1px solid gray;\"><tr style=\"display: block; \" >";
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        if (IsNumeric(dt.Rows[i][j].ToString()))
                        {
                            strHtml += "<td class=\"tabletdNumeric\">" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + " </td>";
                        }
                        else
                        {
                            strHtml += "<td class=\"tabletd\">" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + " </td>";
                        }
                    }

                    strHtml += "</tr></tfoot>";
                }

                else
                {
                    strHtml += "<tr>";
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        if (IsNumeric(dt.Rows[i][j].ToString()))
                        {
                            strHtml += "<td class=\"tabletdNumeric\">" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + " </td>";

                        }
                        else
                        {
                            strHtml += "<td class=\"tabletd\">" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + " </td>";
                        }
                    }
                    strHtml += "</tr>";
                }

            }
            strHtml += "</tbody></table>";

        }
        catch (Exception ex)
        {
            export.WriteToLog("CreateDashboardGraph():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        finally
        {

        }
        return strHtml;

    }
    // Event       : Create Line graph JSON

    protected string CreateLineGraphJSON(DataTable dt)
    {
        string strLineJson = string.Empty;
        // Series colours are handed out in list order and wrap back to the first entry once the
        // list is used up.
        string[] colors =
                         { 
                            "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo","Teal",
                            "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque","LightBlue",
                            "LightCoral","LightCyan","LightGoldenRodYellow","LightGray","LightGrey",
                            "LightGreen","LightPink","LightSalmon","LightSeaGreen","LightSkyBlue",
                            "LightSlateGray","LightSlateGrey","LightSteelBlue","LightYellow","Lime",
                            "LimeGreen","Linen","Magenta","Maroon","MediumAquaMarine","MediumBlue",
                            "MediumOrchid","MediumPurple","Black","Red","Green","Blue",
                            "Chocolate","BlueViolet","HotPink","Indigo","Teal",
                            "MediumOrchid","YellowGreen","Violet","LawnGreen","Bisque",
                            "LightBlue","LightCoral","LightCyan","LightGoldenRodYellow","LightGray",
                            "LightGrey","LightGreen","LightPink","LightSalmon","LightSeaGreen",
                            "LightSkyBlue","LightSlateGray","LightSlateGrey","LightSteelBlue","LightYellow",
                            "Lime","LimeGreen","Linen","Magenta","Maroon",
                            "MediumAquaMarine","MediumBlue","MediumOrchid","MediumPurple"
                         };
        int i = 0;
        int max = colors.Length;
        try
        {
            string strCourseName = string.Empty;
            int YearSequence = 0;
            // One series is built per distinct Name and YearSequence pair; the table must also
            // have Month, Year and Sale columns.
            DataView view = new DataView(dt);
            DataTable distinctValues = new DataTable();

            //Getting distinct Course from DataTable
            distinctValues = view.ToTable(true, "Name", "YearSequence");

            for (int index = 0; index < distinctValues.Rows.Count; index++)
            {

                strCourseName = distinctValues.Rows[index][0].ToString();
                // A null or non-numeric YearSequence throws here, and the catch returns the partly
                // built string.
                YearSequence = Convert.ToInt32(distinctValues.Rows[index][1]);

                // Rows with an empty name produce no series and use up no colour.
                if (!string.IsNullOrEmpty(strCourseName))
                {
                    // Resets the colour index once it reaches colors.Length, so the next series
                    // reuses colors[0].
                    if (i == max)
                    {
                        i = 0;
                    }
                    //Declaring variables to store temporary row details
                    string strDataPoints = string.Empty;
                    //Storing row of datatable on the basis of course name
                    DataRow[] drDp = dt.Select("name='" + strCourseName.Replace("'", "''") + "'");
                    //Creating Data series of each course name
                    strLineJson += ",{type:`line`,name:`" + EncodeTemplateLiteral(strCourseName) + "`";
                    // YearSequence 2 series are shown in the legend and YearSequence 1 series are
                    // drawn dashed; any other value gets neither setting.
                    if (YearSequence == 2)
                    {
                        strLineJson += ",showInLegend: true,indexLabelFontColor:`Black`";
                    }
                    if (YearSequence == 1)
                    {
                        strLineJson += ",lineDashType:`dash`,indexLabelFontColor:`Black`";
                    }

                    strLineJson += ",dataPoints:[";
                    //Storing points in data series
                    if (drDp != null)
                    {
                        foreach (DataRow Row in drDp)
                        {
                            string ModifiedReportingDate = string.Empty;
                            ModifiedReportingDate = ReturnDate(Row["Month"].ToString(), Row["Year"].ToString());
                            // Each point's x is a JavaScript new Date(...) expression from
                            // ReturnDate and its y is the raw Sale value, so the result is a
                            // JavaScript literal meant to be evaluated on the client, not strict
                            // JSON. Sale also appears, encoded, as the point label.
                            strDataPoints += ",{ x:" + ModifiedReportingDate + ", y:" + Row["Sale"] + ",indexLabel:`" + EncodeTemplateLiteral(Convert.ToString(Row["Sale"])) + "`}";
                        }
                    }
                    if (!string.IsNullOrEmpty(strDataPoints))
                    {
                        // Every point was written with a leading comma; dropping the first
                        // character removes the one before the first point.
                        strDataPoints = strDataPoints.Substring(1);
                    }
                    strLineJson += strDataPoints + "],color:`" + colors[i] + "`}";
                    i++;
                }
            }
            if (!string.IsNullOrEmpty(strLineJson))
            {
                // Each series also starts with a comma, removed here before wrapping in brackets;
                // with no series the result stays an empty string, not "[]".
                strLineJson = "[" + strLineJson.Substring(1) + "]";
            }

        }
        catch (Exception ex)
        {
            export.WriteToLog("LineGraphJSON():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        finally
        {

        }
        return strLineJson;
    }


    // Event       : Craete BarGraph
    // Description : Create BarGraph

    protected string CreateClusteredColumnGraphJSON(DataTable dt)
    {
        string strGraphJSON = string.Empty;
        string strBarJson2 = string.Empty;
        string strBarJson3 = string.Empty;
        string[] colors =
                         { 
                            "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo","Teal",
                            "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque","LightBlue",
                            "LightCoral","LightCyan","LightGoldenRodYellow","LightGray","LightGrey",
                            "LightGreen","LightPink","LightSalmon","LightSeaGreen","LightSkyBlue",
                            "LightSlateGray","LightSlateGrey","LightSteelBlue","LightYellow","Lime",
                            "LimeGreen","Linen","Magenta","Maroon","MediumAquaMarine","MediumBlue",
                            "MediumOrchid","MediumPurple","Black","Red","Green","Blue",
                            "Chocolate","BlueViolet","HotPink","Indigo","Teal",
                            "MediumOrchid","YellowGreen","Violet","LawnGreen","Bisque",
                            "LightBlue","LightCoral","LightCyan","LightGoldenRodYellow","LightGray",
                            "LightGrey","LightGreen","LightPink","LightSalmon","LightSeaGreen",
                            "LightSkyBlue","LightSlateGray","LightSlateGrey","LightSteelBlue","LightYellow",
                            "Lime","LimeGreen","Linen","Magenta","Maroon",
                            "MediumAquaMarine","MediumBlue","MediumOrchid","MediumPurple"
                         };

        try
        {
            // The columns at positions 1 and 2 become the two series, named after their headers in
            // square brackets. Every row adds one point to each series, labelled from its Name
            // column. A table with fewer than three columns throws, and an empty string is
            // returned.
            string strColumn1 = dt.Columns[1].ColumnName.ToString();
            string strColumn2 = dt.Columns[2].ColumnName.ToString();
            strBarJson2 = strBarJson2 + "{type: \"column\",name:\"[" + HttpUtility.JavaScriptStringEncode(strColumn1) + "]\",showInLegend: true,dataPoints: [";
            strBarJson3 = strBarJson3 + "{type: \"column\",name:\"[" + HttpUtility.JavaScriptStringEncode(strColumn2) + "]\",showInLegend: true,dataPoints: [";
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                strBarJson2 = strBarJson2 + "{ y:" + dt.Rows[j][strColumn1] + ", label:\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[j]["Name"].ToString()) + "\"},";
                strBarJson3 = strBarJson3 + "{ y:" + dt.Rows[j][strColumn2] + ", label:\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[j]["Name"].ToString()) + "\"},";
            }
            if (strBarJson2.EndsWith(","))
            {
                // This strips the trailing comma left by the last point. With zero rows there is
                // no comma, so nothing is stripped.
                strBarJson2 = strBarJson2.Substring(0, strBarJson2.Length - 1);
            }
            // The first series always takes colors[0] and the second colors[1].
            strBarJson2 = strBarJson2 + "],color:\"" + colors[0] + "\"}";

            if (strBarJson3.EndsWith(","))
            {
                strBarJson3 = strBarJson3.Substring(0, strBarJson3.Length - 1);
            }
            strBarJson3 = strBarJson3 + "],color:\"" + colors[1] + "\"}";

            // Both series are always emitted, even with zero rows, as two series with empty
            // dataPoints.
            strGraphJSON = "[" + strBarJson2 + "," + strBarJson3 + "]";

        }
        catch (Exception ex)
        {
            export.WriteToLog("ReturnClusteredColumnGraphJSON():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        finally
        {

        }
        return strGraphJSON;
    }

    // Event       : Return Report Date

    protected string ReturnDate(string month, string year)
    {
        // Returns a JavaScript Date constructor string for the first day of the month. Only the
        // text before the first '-' in month is read, and it must be 1 to 12 without a leading
        // zero. JavaScript months count from 0, so month "3" with year Y gives new Date(Y, 02, 1).
        // Any other month text leaves the result empty.
        string ModifiedReportingDate = string.Empty;

        try
        {
            //To separate Month and Year
            string[] ReportingMonth = month.Split('-');

            //Dynamic Addition Of Date
            string NewDate = "new Date(" + year;
            string strMonth = ReportingMonth[0].ToUpper();


            //Storing Date In Required Format
            switch (strMonth)
            {
                case "1":
                    ModifiedReportingDate = NewDate + ", 00, 1)";
                    break;
                case "2":
                    ModifiedReportingDate = NewDate + ", 01, 1)";
                    break;
                case "3":
                    ModifiedReportingDate = NewDate + ", 02, 1)";
                    break;
                case "4":
                    ModifiedReportingDate = NewDate + ", 03, 1)";
                    break;
                case "5":
                    ModifiedReportingDate = NewDate + ", 04, 1)";
                    break;
                case "6":
                    ModifiedReportingDate = NewDate + ",05, 1)";
                    break;
                case "7":
                    ModifiedReportingDate = NewDate + ", 06, 1)";
                    break;
                case "8":
                    ModifiedReportingDate = NewDate + ", 07, 1)";
                    break;
                case "9":
                    ModifiedReportingDate = NewDate + ", 08, 1)";
                    break;
                case "10":
                    ModifiedReportingDate = NewDate + ", 09, 1)";
                    break;
                case "11":
                    ModifiedReportingDate = NewDate + ", 10, 1)";
                    break;
                case "12":
                    ModifiedReportingDate = NewDate + ", 11, 1)";
                    break;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ReturnDate():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        finally
        {

        }
        return ModifiedReportingDate;
    }

    // Event       : Create Pie graph JSON.

    protected string CreatePieGraphJSON(DataTable dtPieData)
    {
        string strPieJson = string.Empty;
        try
        {
            // Expects y, name and p columns; y and p are inserted unquoted, while name is written
            // as an encoded, double-quoted string.
            if (dtPieData.Rows.Count > 0)
            {
                for (int i = 0; i < dtPieData.Rows.Count; i++)
                {
                    strPieJson += "{ y: " + dtPieData.Rows[i]["y"] + ", name: \"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(dtPieData.Rows[i]["name"])) + "\", p: " + dtPieData.Rows[i]["p"] + " },";
                }

            }
            if (!string.IsNullOrEmpty(strPieJson))
            {
                // Drops the trailing comma left by the last point before wrapping the points in
                // brackets.
                strPieJson = "[" + strPieJson.Substring(0, strPieJson.Length - 1) + "]";
            }
            else
            {
                // With no rows, the client receives an empty array instead of an empty string.
                strPieJson = "[]";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("CreatePieJSON():Exception ----  ", (ex.InnerException ?? ex).Message);
        }
        finally
        {

        }
        return strPieJson;
    }

}
