/*
 * Builds a detail page for one asset whose id comes from the Id query-string value. On each load
 * it pulls asset details, allocation history and sales figures from a web API as JSON. A
 * hand-written parser turns each reply into a DataTable, which is rendered as an HTML table, a
 * GridView and a client-side line chart. The details call stores the allocated date in session
 * before the chart code reads it, so the load order matters. Grid rows with attachments get
 * generated buttons whose IDs carry the row's values; clicking one looks up file names in the
 * database and streams them as a zip.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net;
using System.IO;
using Ionic.Zip;

public partial class Asset360 : System.Web.UI.Page
{
    /// <summary>
    /// Database helper used here for a scalar lookup and a SQL query against connectionString.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Used here only for writing log entries.
    /// </summary>
    Export export = new Export();
    string strLoginId = string.Empty;
    string strUserAreaId = string.Empty;
    string strQuery = string.Empty;
    string strImagesNames = string.Empty;
    /// <summary>
    /// Set from the query string in Page_Load and read later by the gallery button and the zip file
    /// name; click handlers run after Page_Load, so it is filled by then.
    /// </summary>
    string strAssetId = string.Empty;
    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Base address of the web API; endpoint names and query strings are appended to it directly,
    /// so it must end where a path segment can follow.
    /// </summary>
    string strApiUrl = System.Configuration.ConfigurationSettings.AppSettings["SelsalixApiUrl"];
    /// <summary>
    /// Written by each RowDataBound call and overwritten by the attachment button handler with the
    /// value carried in the button ID before zipping.
    /// </summary>
    string strContractId = string.Empty;

    /// <summary>
    /// Shared by the details and history loaders; each replaces it with its own API result, so it
    /// holds the history table after Page_Load.
    /// </summary>
    DataTable dt = new DataTable();
    private string JsonString = string.Empty;
    private int Oldds;
    private int PageCount;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included; a missing Id throws here before anything
        // loads.
        strAssetId = Request.QueryString["Id"].ToString();

        // Details must load before the graph because they put the allocated date into session,
        // which createSalesGraph reads to pick the highlighted point.
        CallgetAssetDetails(strAssetId);
        ShowAssetImage(strAssetId);
        // Rebinding the grid on each request also recreates the attachment buttons in
        // RowDataBound, so their ServerClick handler exists when a postback click is raised.
        CallgetAssetAllocationHistory(strAssetId);

        createSalesGraph(strAssetId);
    }

    /// <summary>
    /// Shows the thumbnail whose file name is the asset id plus any extension; with several matches
    /// the last one enumerated wins, and with none the image control keeps its markup settings.
    /// </summary>
    private void ShowAssetImage(string strAssetId)
    {
        string path = string.Empty;
        path = Server.MapPath("~/UploadAssetImages/thumbnail/");

        DirectoryInfo dir = new DirectoryInfo(path);
        FileInfo[] dirfiles = dir.GetFiles().ToArray();

        foreach (FileInfo f in dirfiles)
        {
            var fileExtension = System.IO.Path.GetExtension(f.Name);
            // Example: asset 42 and file 42.png give 42.png, a match; 420.png gives 42.png and
            // does not match.
            var strNameChecking = strAssetId + fileExtension;
            if (strNameChecking.Equals(f.Name))
            {
                imgUpload.ImageUrl = "~/UploadAssetImages/thumbnail/" + f.Name;
                imgUpload.Visible = true;
            }
        }
    }
    /// <summary>
    /// Fetches the asset's fields and lays them out as label/value cell pairs, eight cells per
    /// table row, in tblAssetDetails.
    /// </summary>
    private void CallgetAssetDetails(string strAssetId)
    {
        string strUrl = string.Empty;

        strUrl = strApiUrl + "getAssetDetails?AssetId=" + strAssetId;

        // Cleared first so a reply with no rows leaves no date from an earlier request for the
        // graph.
        Session["AssetAllocatedDate"] = string.Empty;

        using (WebClient client = new WebClient())
        {
            client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
            client.BaseAddress = strUrl;

            string json = client.DownloadString(strUrl);

            dt = JsonStringToDataTable(json);
        }

        if (dt != null)
        {
            int columnCount = 0;
            int cellcount = 1;
            int rowcount = 1;

            int tableFieldCount = 8;
            int tableRowCount = 0;

            string CaptionData = string.Empty;

            string colCaption = "Label";
            string strRowColor = "Even";

            // Cell budget is two cells per column minus three. With 10 columns this is 17;
            // rowcount starts at 1, so the break fires at 17 after 16 cells, which is a label and
            // a value for the 8 columns from index 2 to 9.
            columnCount = (dt.Columns.Count) * 2;

            columnCount = columnCount - 3;

            // With 10 columns this gives 10 / 3 + 1 = 4 rows.
            tableRowCount = dt.Columns.Count / 3; // Each Coloum Will have 3 cells
            tableRowCount = tableRowCount + 1;

            // Captions start at index 2, so the first two columns are not laid out in the table.
            int colCapitionCount = 2;

            foreach (DataRow row in dt.Rows)
            {
                // With several rows, the last row's allocated date is the one left in session.
                Session["AssetAllocatedDate"] = (row["Allocated Date"]).ToString();

                lblAssetType.Text = row["Type"].ToString() + " (" + row["Number"].ToString() + ")";

                for (int i = 0; i < tableRowCount; i++)
                {
                    // 1. Create a new row
                    var rowTbl = new TableRow();

                    for (int j = 0; j < tableFieldCount; j++)
                    {
                        // 2. Create a new cell
                        TableCell cellTbl = new TableCell();

                        if (cellcount == 3 || cellcount == 6)
                        {
                            cellTbl.CssClass = "auto-style2";
                            rowTbl.Cells.Add(cellTbl);
                        }
                        else
                        {
                            if (rowcount >= columnCount)
                            {
                                break;
                            }

                            Label lblContent = new Label();

                            // colCaption alternates: a label cell shows the column caption, the
                            // next cell shows that column's value, and only then does the caption
                            // index advance.
                            if (colCaption == "Label")
                            {
                                CaptionData = dt.Columns[colCapitionCount].Caption;

                                // Captions containing (rps) are shown with the rupee sign instead.
                                lblContent.Text = CaptionData.ToString().Replace("(rps)", "(₹)");

                                lblContent.CssClass = "label";
                                lblContent.Style.Add("float", "right");

                                cellTbl.Controls.Add(lblContent);
                                rowTbl.Cells.Add(cellTbl);

                                colCaption = "Data";
                            }
                            else
                            {
                                // Backticks in values are shown as apostrophes.
                                lblContent.Text = row[CaptionData].ToString().Replace("`", "'");
                                lblContent.CssClass = "labelData";

                                cellTbl.Controls.Add(lblContent);
                                rowTbl.Cells.Add(cellTbl);
                                colCaption = "Label";
                                colCapitionCount++;
                            }

                            rowcount++;
                        }
                    }
                    // Striping: the first row keeps the default look and every second row gets the
                    // trbackcolor class and a light background.
                    if (strRowColor == "Even")
                    {
                        strRowColor = "Odd";
                    }
                    else
                    {
                        strRowColor = "Even";
                        rowTbl.CssClass = "trbackcolor";
                        rowTbl.Style.Add("background-color", "#FFFBF0");
                    }

                    tblAssetDetails.Rows.Add(rowTbl);

                    cellcount = 1;
                }
            }
        }
    }

    /// <summary>
    /// Binds allocation history to the grid; RowDataBound then hides data cells 5 and 6 and turns
    /// cell 4 into an attachment button or a blank.
    /// </summary>
    private void CallgetAssetAllocationHistory(string strAssetId)
    {
        string strUrl = string.Empty;

        strUrl = strApiUrl + "getAssetAllocationHistory?Id=" + strAssetId;

        using (WebClient client = new WebClient())
        {
            client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
            client.BaseAddress = strUrl;

            string json = client.DownloadString(strUrl);

            dt = JsonStringToDataTable(json);

            gvAssetAllocationHistory.DataSource = dt;
            gvAssetAllocationHistory.DataBind();

            // HeaderRow is only available after DataBind, so these lines must follow it; header
            // cells 4 to 6 are hidden to match the data cells.
            gvAssetAllocationHistory.HeaderRow.Cells[4].Visible = false;
            gvAssetAllocationHistory.HeaderRow.Cells[5].Visible = false;
            gvAssetAllocationHistory.HeaderRow.Cells[6].Visible = false;

        }
    }
    /// <summary>
    /// Downloads sales figures, builds the chart series text and registers a script that calls
    /// LoadLineChart with the series and the allocation period once the document is ready.
    /// </summary>
    protected void createSalesGraph(string strAssetId)
    {
        string jsonString = string.Empty;
        string jsonData = string.Empty;
        string strUrl = string.Empty;

        strUrl = strApiUrl + "getSales?AssetId=" + strAssetId;

        using (WebClient client = new WebClient())
        {
            client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
            client.BaseAddress = strUrl;

            jsonString = client.DownloadString(strUrl);

            string strPeriod = (string)Session["AssetAllocatedDate"];

            System.Globalization.DateTimeFormatInfo dateInfo = new System.Globalization.DateTimeFormatInfo();
            // Parses the session date with a day-month-year short pattern; anything unparseable
            // becomes empty, which leaves the allocation period empty too.
            dateInfo.ShortDatePattern = "dd-MM-yyyy";

            DateTime convertedDate;

            if (DateTime.TryParse(strPeriod, dateInfo, System.Globalization.DateTimeStyles.None, out convertedDate))
                strPeriod = convertedDate.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
            else
                strPeriod = string.Empty;

            string strAllocatedPeriod = "";

            var strMonth = strPeriod.Split('-');

            string strAllocationPeriod = String.Empty;

            if (strMonth.Count() > 1)
            {
                // Month is made zero-based to match JavaScript Date months and ReturnMonth.
                // Example: 15-03-2019 splits into 15, 03, 2019, giving 02 and the period 2019, 02,
                // 15.
                var indexMonth = Convert.ToInt32(strMonth[1]) - 1;
                strAllocatedPeriod = indexMonth.ToString().PadLeft(2, '0');
                strAllocationPeriod = strMonth[2] + ", " + strAllocatedPeriod + ", " + strMonth[0];
            }


            // The year and zero-based month decide which point LineGraphJSON marks; the year is
            // compared with each series name.
            jsonData = LineGraphJSON(jsonString, strAllocationPeriod, strMonth.Count() > 2 ? strMonth[2] : string.Empty, strAllocatedPeriod);

            ClientScriptManager cs = Page.ClientScript;
            Type cstype = this.GetType();

            string cstext1 = "LoadLineChart";

            // The fixed key means the block is registered once per page; the series text sits
            // inside single quotes, and LineGraphJSON writes its own quoting with backticks and
            // double quotes instead.
            cs.RegisterClientScriptBlock(cstype, cstext1, "<script language='javascript'>$(document).ready(function() {LoadLineChart('" + jsonData + "','" + strAllocationPeriod + "');});</script>");
        }
    }

    /// <summary>
    /// Builds one line series per distinct name value, each holding that name's points in table
    /// order, and returns them as a bracketed JavaScript array literal; keys are unquoted and x
    /// values are new Date(...) expressions, so the text is not strict JSON.
    /// </summary>
    protected string LineGraphJSON(string json, string allocationDate, string year, string month)
    {
        string jsonData = string.Empty;

        // Colors are picked by position: series index ii uses colors[ii], so there can be no more
        // series than entries here.
        string[] colors = {"Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet" , "HotPink" , "Indigo" , "Teal" , "MediumOrchid", "YellowGreen", "Violet", "LawnGreen" , "Bisque" , "LightBlue" , "LightCoral" , "LightCyan" , "LightGoldenRodYellow" , "LightGray",
                            "LightGrey" , "LightGreen", "LightPink" , "LightSalmon" , "LightSeaGreen" , "LightSkyBlue" , "LightSlateGray" , "LightSlateGrey" , "LightSteelBlue" , "LightYellow" , "Lime" , "LimeGreen" , "Linen" , "Magenta" , "Maroon" , "MediumAquaMarine" , "MediumBlue" , 
            "MediumOrchid" , "MediumPurple", "Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet" , "HotPink" , "Indigo" , "Teal" , "MediumOrchid", "YellowGreen", "Violet", "LawnGreen" , "Bisque" , "LightBlue" , "LightCoral" , "LightCyan" , "LightGoldenRodYellow" , "LightGray",
                            "LightGrey" , "LightGreen", "LightPink" , "LightSalmon" , "LightSeaGreen" , "LightSkyBlue" , "LightSlateGray" , "LightSlateGrey" , "LightSteelBlue" , "LightYellow" , "Lime" , "LimeGreen" , "Linen" , "Magenta" , "Maroon" , "MediumAquaMarine" , "MediumBlue" , 
            "MediumOrchid" , "MediumPurple"};

        string strCurrentMonth = string.Empty;

        DataTable dt = JsonStringToDataTable(json);

        DataView dvPartNo = new DataView(dt);

        //Getting unique names
        DataTable dtPartNo = new DataTable();
        // ToTable with distinct set to true keeps one row per name, in first-seen order.
        dtPartNo = dvPartNo.ToTable(true, new string[] { "name" });

        //Loop each line
        for (int ii = 0; ii < dtPartNo.Rows.Count; ii++)
        {
            string nameValue = dtPartNo.Rows[ii][0].ToString();

            // Each series starts with a comma that is stripped once at the end. Example: name 2019
            // with a Mar point of 5 gives {type:`line`,name:`2019`,dataPoints:[{ x:new Date(2018,
            // 02, 01), y:5 }],lineColor:`Black`}.
            jsonData = jsonData + ",{type:`line`,name:`" + dtPartNo.Rows[ii][0] + "`,dataPoints:[";

            string strInputData = string.Empty;

            //Getting all record of one line by name
            DataRow[] drow = dt.Select("name='" + dtPartNo.Rows[ii][0] + "'");

            if (drow != null)
            {
                //Looping record of one line
                foreach (DataRow row in drow)
                {
                    //Convert Date to JS Date Formate like:  new Date(2018, 01, 01)

                    var strData = ReturnDate(row["x"].ToString(), row["name"].ToString());

                    strCurrentMonth = ReturnMonth(row["x"].ToString());

                    // A point gets a large green marker when its month matches the allocation
                    // month and the series name equals the allocation year.
                    if ((strCurrentMonth == month) && (year == nameValue))
                    {
                        strInputData = strInputData + ",{ x:" + strData + ", y:" + row["y"] + ",markerColor:\"green\", markerType:\"circle\",markerSize: 15 }";
                    }
                    else
                    {
                        strInputData = strInputData + ",{ x:" + strData + ", y:" + row["y"] + " }";
                    }
                }

                //Rempving unnecessary comma at the starting of 
                if (!string.IsNullOrEmpty(strInputData))
                {
                    strInputData = strInputData.Substring(1);
                }

                //Sum of all records of one line
                jsonData = jsonData + strInputData + "],lineColor:`" + colors[ii] + "`}";
            }
        }

        //Rempving unnecessary comma at the starting of Final json
        if (!string.IsNullOrEmpty(jsonData))
        {
            // With no names the result stays an empty string rather than [].
            jsonData = "[" + jsonData.Substring(1) + "]";
        }

        return jsonData;
    }

    /// <summary>
    /// Turns a three-letter month in any case into a JavaScript Date on the first of that month in
    /// 2018, with zero-based months, so every series shares one January to December axis; an
    /// unknown month yields an empty string.
    /// </summary>
    protected string ReturnDate(string month, string year)
    {
        string newDate = "new Date(2018";

        string strMonthInput = month.ToUpper();

        string strRetDate = string.Empty;

        switch (strMonthInput)
        {
            case "JAN":
                strRetDate = (newDate + ", 00, 01)");
                break;

            case "FEB":
                strRetDate = (newDate + ", 01, 01)");
                break;

            case "MAR":
                strRetDate = (newDate + ", 02, 01)");
                break;

            case "APR":
                strRetDate = (newDate + ", 03, 01)");
                break;

            case "MAY":
                strRetDate = (newDate + ", 04, 01)");
                break;

            case "JUN":
                strRetDate = (newDate + ", 05, 01)");
                break;

            case "JUL":
                strRetDate = (newDate + ", 06, 01)");
                break;

            case "AUG":
                strRetDate = (newDate + ", 07, 01)");
                break;

            case "SEP":
                strRetDate = (newDate + ", 08, 01)");
                break;

            case "OCT":
                strRetDate = (newDate + ", 09, 01)");
                break;

            case "NOV":
                strRetDate = (newDate + ", 10, 01)");
                break;

            case "DEC":
                strRetDate = (newDate + ", 11, 01)");
                break;
        }

        return (strRetDate);
    }

    /// <summary>
    /// Parses a flat JSON array of objects by string splitting: the first object supplies the
    /// column names, every value is stored as text, and each object becomes a row. Example:
    /// [{"name":"2019","x":"Jan","y":10}] gives columns name, x and y and one row 2019, Jan, 10.
    /// </summary>
    public DataTable JsonStringToDataTable(string jsonString)
    {
        string doubleQuotes = "\"";

        DataTable dt = new DataTable();

        // Drops the first character; all square brackets are then removed, so brackets inside
        // values are lost as well.
        jsonString = jsonString.Substring(1, (jsonString.Length - 1));

        string[] jsonStringArray =
        System.Text.RegularExpressions.Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");

        List<string> ColumnsName = new List<string>();


        foreach (string jSA in jsonStringArray)
        {
            string jsRow = jSA;
            jsRow = jSA.Replace("{", "").Replace("}", "");

            // Fields are split on a comma followed by a quote, so a comma inside a value stays in
            // the field unless a quote follows it.
            string[] colFileds = jsRow.Split(new string[] { "," + doubleQuotes }, StringSplitOptions.None);

            foreach (string colString in colFileds)
            {
                try
                {
                    string col = string.Empty;

                    // Handles a DataSet-style wrapper where the first field reads Table: followed
                    // by the first real field; the six characters of Table: are cut off before the
                    // name is taken.
                    if (colString.Trim().Replace("\"", "").Replace(Environment.NewLine, "").Replace(" ", "").StartsWith("Table:", StringComparison.Ordinal))
                    {
                        col = colString.Trim();

                        int t = 0;
                        col = col.Replace("\"", "");
                        col = col.Replace(Environment.NewLine, "");
                        col = col.Replace(" ", "");

                        col = col.Substring(6, (col.Length - 6));
                        t = col.IndexOf(":");
                        col = col.Substring(0, t).Replace("\"", "");
                    }
                    else
                    {
                        int indexColon = colString.IndexOf(":");
                        // The name ends one character before the colon, which drops its closing
                        // quote: "name":"2019" gives name.
                        col = colString.Substring(0, indexColon - 1).Replace("\"", "");
                        col = col.Replace(Environment.NewLine, "").Trim();
                    }

                    if (!ColumnsName.Contains(col))
                    {
                        ColumnsName.Add(col);
                    }
                }
                catch (Exception)
                {
                    // Any failure reading a name, such as a field with no colon, stops the parse
                    // with the offending text.
                    throw new Exception(string.Format("Error Parsing Column Name : {0}", colString));
                }
            }

            // Only the first object is read for names, so keys missing there never become columns.
            break;
        }

        foreach (string columnname in ColumnsName)
        {
            // Columns are added without a type, so they hold strings.
            dt.Columns.Add(columnname);
        }

        foreach (string jSA in jsonStringArray)
        {
            string jsRow = jSA;
            jsRow = jSA.Replace("{", "").Replace("}", "");

            string[] colFileds = jsRow.Split(new string[] { "," + doubleQuotes }, StringSplitOptions.None);

            int columnCount = 0;
            DataRow nr;
            nr = dt.NewRow();

            foreach (string colString in colFileds)
            {
                try
                {

                    string col = string.Empty;
                    string objValue = string.Empty;

                    if (colString.Trim().Replace("\"", "").Replace(Environment.NewLine, "").Replace(" ", "").StartsWith("Table:", StringComparison.Ordinal))
                    {
                        objValue = colString.Trim();

                        int t = 0;
                        objValue = objValue.Replace("\"", "");
                        objValue = objValue.Replace(Environment.NewLine, "");
                        objValue = objValue.Replace(" ", "");

                        objValue = objValue.Substring(6, (objValue.Length - 6));
                        t = objValue.IndexOf(":");
                        col = objValue.Substring(0, t).Replace("\"", "");

                        objValue = objValue.Substring(t + 1, (objValue.Length - t - 1)).Replace("\"", "");
                    }
                    else
                    {
                        int indexColon = colString.IndexOf(":");
                        col = colString.Substring(0, indexColon - 1).Replace("\"", "");
                        col = col.Replace(Environment.NewLine, "").Trim();

                        // The value is everything after the first colon with all quotes removed,
                        // so a colon inside a value stays in it.
                        objValue = (colString.Substring(indexColon + 1, colString.Length - indexColon - 1)).Replace("\"", "");

                        objValue = objValue.Replace(Environment.NewLine, "").Trim();
                    }

                    // A name that is not a column throws here and the field is skipped by the
                    // empty catch.
                    nr[col] = objValue;

                    columnCount = columnCount + 1;


                    // A row is added once the number of stored fields equals the column count; the
                    // counter and row restart for each object, so an object that stores fewer
                    // fields than there are columns adds no row.
                    if (dt.Columns.Count == columnCount)
                    {
                        dt.Rows.Add(nr);
                        dt.AcceptChanges();
                        columnCount = 0;
                        nr = dt.NewRow();
                    }
                }
                catch (Exception)
                {
                }

            }
        }

        return dt;
    }

    protected void LinkButton1_Click(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Opens the QR-code page for this asset in a 400 by 270 pop-up by writing a script straight
    /// into the response ahead of the page markup.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        string myScript = string.Empty;

        strAssetId = Request.QueryString["Id"].ToString();

        // The id is URL-encoded for the query string, and the whole URL is then escaped for the
        // JavaScript string literal.
        myScript = HttpUtility.JavaScriptStringEncode("QRCodeGenerate.aspx?&AssetId=" + HttpUtility.UrlEncode(strAssetId));

        string strscript = "<Script language=javascript>mywin=window.open('','_blank','status=no," + "location=center,scrollbars=1,top=200,left=200,width=400,height=270');" +
            "mywin.location.href='" + myScript + "';" + "mywin.focus()</script>";
        Response.Write(strscript);
    }
    /// <summary>
    /// Saves every non-empty posted file with an image extension into UploadAssetImages under its
    /// own file name, replacing any file of the same name, and stores the saved names
    /// comma-separated in session.
    /// </summary>
    protected void Upload(object sender, EventArgs e)
    {
        for (int i = 0; i < Request.Files.Count; i++)
        {
            HttpPostedFile postedFile = Request.Files[i];
            if (postedFile.ContentLength > 0)
            {
                string fileName = Path.GetFileName(postedFile.FileName);

                var fileExtension = Path.GetExtension(postedFile.FileName);

                // The extension check is case-insensitive; other files are skipped without notice.
                if (fileExtension.ToLower() == ".gif" || fileExtension.ToLower() == ".jpg" || fileExtension.ToLower() == ".jpeg" || fileExtension.ToLower() == ".png"
                    || fileExtension.ToLower() == ".pjpeg" || fileExtension.ToLower() == ".x - png")
                {
                    postedFile.SaveAs(Server.MapPath("~/UploadAssetImages/") + fileName);
                    strImagesNames = strImagesNames + fileName.ToString() + ",";
                }
            }
        }

        if (strImagesNames.Length > 0)
        {
            // Removes the trailing comma: a.png,b.jpg, becomes a.png,b.jpg.
            strImagesNames = strImagesNames.Substring(0, strImagesNames.Length - 1);
            Session["strImagesNames"] = strImagesNames;
        }

    }
    /// <summary>
    /// Opens the gallery for the asset in a 1200 by 600 pop-up; strAssetId is already set because
    /// Page_Load runs before click handlers.
    /// </summary>
    protected void ImageBtnGallary_Click(object sender, ImageClickEventArgs e)
    {
        string myScript = string.Empty;

        myScript = HttpUtility.JavaScriptStringEncode("ImageGallary.aspx?AssetId=" + HttpUtility.UrlEncode(strAssetId));

        string strscript = "<Script language=javascript>mywin=window.open('','_blank','status=no,"
         + "location=center,scrollbars=1,top=40,left=70,width=1200,height=600,resizable=no');" +
           "mywin.location.href='" + myScript + "';" + "mywin.focus()</script>";

        Response.Write(strscript);
    }
    /// <summary>
    /// Runs for every grid row, header included, so cell text is read before the row type is
    /// checked; only data rows are changed.
    /// </summary>
    protected void gvAssetAllocationHistory_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string strContractTerminated = string.Empty;
        string strContractAllocatedDate = string.Empty;
        string strContractTerminatedDate = string.Empty;

        strContractTerminated = e.Row.Cells[5].Text;
        strContractId = e.Row.Cells[6].Text;
        strContractAllocatedDate = e.Row.Cells[2].Text;
        // GridView renders empty cells as &nbsp;; removing it lets an empty terminated date become
        // the ToDate marker, which GetFileName reads as an open allocation.
        strContractTerminatedDate = e.Row.Cells[3].Text.Replace("&nbsp;", "");

        if (string.IsNullOrEmpty(strContractTerminatedDate))
        {
            strContractTerminatedDate = "ToDate";
        }

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Cells[5].Visible = false;
            e.Row.Cells[6].Visible = false;

            if (e.Row.Cells[4].Text == "true")
            {
                HtmlButton dynamicButton = new HtmlButton();
                // The ID packs the row's values with ~ separators for dynamicButton_Click, which
                // splits them back by position; a value containing ~ would shift the later fields.
                dynamicButton.ID = "Btn~" + strContractTerminated + "~" + strContractAllocatedDate + "~" + strContractTerminatedDate + "~" + strContractId;
                // Page_Load's rebind rebuilds this button on each request, which lets ASP.NET find
                // it and raise this handler on postback.
                dynamicButton.ServerClick += new EventHandler(dynamicButton_Click);
                dynamicButton.Attributes.Add("class", "btn btn-link");
                dynamicButton.InnerHtml = "<i class=\"glyphicon glyphicon-paperclip\"></i>";
                e.Row.Cells[4].Controls.Add(dynamicButton);
            }
            else
            {
                e.Row.Cells[4].Text = "";
            }
        }

    }

    /// <summary>
    /// Recovers the row values from the button ID, finds the matching contract file names and sends
    /// those files as a zip download.
    /// </summary>
    protected void dynamicButton_Click(object sender, EventArgs e)
    {
        HtmlButton button = (sender as HtmlButton);

        string id = button.ID.ToString();

        string[] names = id.Split('~');

        // names[0] is the Btn prefix; the cell 5 value at index 1 is passed to GetFileName as its
        // customerId.
        var strAssetTerminated = names[1];
        string strAssetAllocatedDate = names[2];
        string strAssetTerminatedDate = names[3];
        strContractId = names[4];

        DataSet ds = GetFileName(strAssetAllocatedDate, strAssetTerminatedDate, strAssetTerminated);

        // The folder holding the files is read from the settings table.
        string strQuery = "select Name from settings where id='AssetApprovalFilePath'";

        var strUploadPath = genClass.ReturnScaler(connectionString, strQuery);

        DirectoryInfo strSourceFileName = new DirectoryInfo(strUploadPath);

        try
        {
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Only the first matching contract row is used; its first column holds
                // comma-separated file names.
                var strFileNames = ds.Tables[0].Rows[0][0].ToString();

                string[] files = strFileNames.Split(',');

                export.WriteToLog("strUploadPath", strUploadPath);

                Zip(files, strUploadPath, strContractId);
            }
        }
        catch (Exception ex)
        {
            ex.ToString();
        }


    }
    /// <summary>
    /// Queries contract images for the given customerId and the session asset type, where FromDate
    /// is on or before the allocation date and, for an ended allocation, ToDate is on or before the
    /// end date.
    /// </summary>
    private DataSet GetFileName(string allocateFromDate, string allocateToDate, string customerId)
    {
        // Session AssetTypeId must be present here; ToString throws if it is missing.
        var strAssetType = Session["AssetTypeId"].ToString().Replace("'", "''");
        string strQuery = string.Empty;

        DataSet ds;

        // Single quotes are doubled so each value stays inside its SQL string literal.
        customerId = (customerId ?? string.Empty).Replace("'", "''");
        allocateFromDate = (allocateFromDate ?? string.Empty).Replace("'", "''");

        // ToDate is the marker RowDataBound sets for an empty terminated date; in that case no
        // ToDate condition applies.
        if (allocateToDate == "ToDate")
        {
            strQuery = " select Images from contract where CustomerId='" + customerId + "' and AssetTypeId='" + strAssetType + "' and '" + allocateFromDate + "'>=FromDate";
        }
        else
        {
            allocateToDate = (allocateToDate ?? string.Empty).Replace("'", "''");
            strQuery = " select Images from contract where CustomerId='" + customerId + "' and AssetTypeId='" + strAssetType + "' and '" + allocateFromDate + "'>=FromDate  and '" + allocateToDate + "' >= ToDate";

        }

        ds = genClass.ExecuteSQL(connectionString, strQuery);
        return ds;
    }


    /// <summary>
    /// Streams a zip of the given files to the response as an attachment and ends the request;
    /// returns the download name, or an empty string after logging the error; strdownloadPath is
    /// only written to the log.
    /// </summary>
    public string Zip(string[] files, string strpath, string contractId)
    {
        string strFileName = "";
        string strdownloadPath = System.Web.HttpContext.Current.Server.MapPath("~/").ToString();
        strdownloadPath = strdownloadPath + @"Download\";
        export.WriteToLog("strPathNew", strdownloadPath);

        try
        {
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                foreach (var file in files)
                {
                    // Each file is read from strpath joined with a slash and stored at the archive
                    // root.
                    zip.AddFile(strpath + '/' + file, "");
                }

                // Name pattern: Contract, the contract id, _Asset, the asset id, an underscore and
                // a timestamp, then .zip.
                strFileName = string.Format("{0}.zip", "Contract" + contractId + "_Asset" + strAssetId + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")));
                Response.ContentType = "application/zip";
                // Clearing content and headers drops anything already buffered, so only the zip is
                // sent.
                Response.ClearContent();
                Response.ClearHeaders();
                Response.AddHeader("content-disposition", "attachment; filename=" + strFileName);
                zip.Save(Response.OutputStream);

                Response.Flush();
                // SuppressContent and CompleteRequest keep the page markup from being appended
                // after the zip and skip the rest of the pipeline.
                Response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                export.WriteToLog("strPathNew", strdownloadPath + strFileName);
            }
        }
        catch (Exception ex)
        {
            strFileName = "";
            export.WriteToLog("Zip", ex.Message);
        }


        return strFileName;
    }

    /// <summary>
    /// Maps a three-letter month in any case to a zero-based two-digit string matching the month
    /// built in createSalesGraph, so MAR gives 02; unknown text gives an empty string.
    /// </summary>
    protected string ReturnMonth(string month)
    {
        string strRetMonth = string.Empty;

        string strMonthInput = month.ToUpper();

        switch (strMonthInput)
        {
            case "JAN":
                strRetMonth = ("00");
                break;

            case "FEB":
                strRetMonth = ("01");
                break;

            case "MAR":
                strRetMonth = ("02");
                break;

            case "APR":
                strRetMonth = ("03");
                break;

            case "MAY":
                strRetMonth = ("04");
                break;

            case "JUN":
                strRetMonth = ("05");
                break;

            case "JUL":
                strRetMonth = ("06");
                break;

            case "AUG":
                strRetMonth = ("07");
                break;

            case "SEP":
                strRetMonth = ("08");
                break;

            case "OCT":
                strRetMonth = ("09");
                break;

            case "NOV":
                strRetMonth = ("10");
                break;

            case "DEC":
                strRetMonth = ("11");
                break;
        }

        return (strRetMonth);
    }

}
