/*
 * Builds a wall bay report page for one outlet and asset. It authenticates a caller from
 * query-string credentials or reuses the session login, runs the prWallBayReport_LIVE procedure
 * over ODBC, and turns its single wide result row into an outlet information table, a
 * month-by-month sales table for two years, and a line chart. DataShow does the reshaping and
 * parks tables in Session under "dtlist" and "dtmonthwiseSale"; DisplayDataOfphInformation,
 * DisplayDataSales and createSalesGraph read them back from there. createSalesGraph also needs
 * AssetAllocatedDate, which DataShow sets, so it must run after a successful DataShow. The chart
 * data makes a round trip through a hand-built JSON string (DataTableToJson, then
 * JsonStringToDataTable) before LineGraphJSON turns it into chart series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using System.Globalization;

public partial class SelrarenWallBayReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    string UserId = string.Empty;
    private string strLoginId;
    private SqlDataAdapter sqlDAdapter;
    private DataSet dSet;
    private SqlConnection sqlConn;
    GenClass genClass = new GenClass();
    DataSet ds = new DataSet();
    Export exp = new Export();

    string userid = string.Empty;
    string usertype = string.Empty;
    string userarea = string.Empty;
    string username = string.Empty;
    string strManagerName = string.Empty;
    string strAssetId = string.Empty;
    string strcustomerId = string.Empty;
    /// <summary>
    /// Reused for two different tables. DataShow fills it with name/value outlet rows.
    /// DisplayDataSales and DisplayDataOfphInformation each replace the reference with whichever
    /// table they read from Session.
    /// </summary>
    DataTable dtlist = new DataTable();
    /// <summary>
    /// Both settings are read each time a page instance is created, that is, on every request.
    /// </summary>
    string strApiUrl = ConfigurationSettings.AppSettings["SelsalixApiUrl"];
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Set by DataShow from the first result row's "Month Of Installation" and read by
    /// createSalesGraph. It stays empty when DataShow finds no rows or is not run.
    /// </summary>
    string AssetAllocatedDate = string.Empty;
    /// <summary>
    /// There are two entry paths. A request carrying userid, password, assetid and outletid is
    /// authenticated and, on first load only, shows the report and the chart. Any other request
    /// falls back to the LoginId already in Session and shows the tables without the chart.
    /// Postbacks on the query-string path render no report.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        // These two session entries are cleared on every load, whichever path follows.
        Session["UType"] = null;
        Session["USession"] = null;

        //Check for the Query String parameters to come in the request
        if (Request.QueryString.AllKeys.Contains("userid") &&
            Request.QueryString.AllKeys.Contains("password") && Request.QueryString.AllKeys.Contains("assetid") && Request.QueryString.AllKeys.Contains("outletid"))
        {
            if (IsAuthorizedUser() == true)
            {
                if (IsPostBack != true)
                {
                    // The chart row is shown before DataShow runs, and DataShow hides it again
                    // when no rows come back.
                    trgr.Visible = true;
                    // The chart is drawn only when DataShow found rows, because createSalesGraph
                    // needs AssetAllocatedDate and the "dtmonthwiseSale" table that DataShow
                    // leaves in Session.
                    bool result = DataShow();
                    if (result == true)
                    {
                        createSalesGraph();
                    }
                }
            }
            else
            {
                lblErrormsg.Text = "Not Authoriesed User. Please Contact to admin";
            }
        }
        else
        {
            // Without the four query keys no authentication happens here, so the report runs only
            // if an earlier request stored LoginId.
            strLoginId = (string)Session["LoginId"];
            if (!string.IsNullOrEmpty(strLoginId))
            {
                DataShow();
            }
        }

    }

    /// <summary>
    /// Runs the report procedure and reshapes its first row into session tables and page controls.
    /// It returns true only when the first result table has rows. An OdbcException is logged and
    /// yields false. Any other exception, such as a missing column or a too-short split, is not
    /// caught here and leaves the method.
    /// </summary>
    private bool DataShow()
    {
        bool result = false;

        string PreviousYear = string.Empty;
        string CurrentYear = string.Empty;
        string strMessage = string.Empty;

        string currentYearFormat = DateTime.Now.Year.ToString();

        try
        {
            string strSql = string.Empty;

            string allocatedDate = string.Empty;
            string AllocateAllocatedDate = string.Empty;

            DataTable dt = new DataTable();
            DataTable chartData = new DataTable();

            //Initialise The User id,Asset id Assigned Form The Query String
            userid = Request.QueryString["userid"] ?? string.Empty;
            strAssetId = Request.QueryString["assetid"] ?? string.Empty;
            strcustomerId = Request.QueryString["outletid"] ?? string.Empty;
            // Pads the outlet id on the left to 15 characters, so "4521" becomes
            // "000000000004521". Ids of 15 or more characters are left unchanged.
            strcustomerId = strcustomerId.PadLeft(15, '0');



            // The query-string userid read above is overwritten by the session LoginId, which
            // IsAuthorizedUser sets from usermaster.id. When Session has none, the parameter below
            // sends an empty string.
            userid = (string)Session["LoginId"];
            // ODBC binds ? markers by position, not by name, so the four AddWithValue calls below
            // must stay in this order: user id, year, customer id, asset id. The literal arguments
            // between the markers are passed exactly as written.
            strSql = " prWallBayReport_LIVE ?,'',?,25,'',?,?";

            exp.WriteToLog("Exec Stmt: " + strSql, null);
            OdbcConnection myODBCConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            OdbcDataAdapter myODBCDataAdapter = new OdbcDataAdapter(strSql, myODBCConnection);
            myODBCDataAdapter.SelectCommand.Parameters.AddWithValue("@userid", userid ?? string.Empty);
            // currentYearFormat is the four-digit year of the server clock.
            myODBCDataAdapter.SelectCommand.Parameters.AddWithValue("@year", currentYearFormat);
            myODBCDataAdapter.SelectCommand.Parameters.AddWithValue("@customerid", strcustomerId);
            myODBCDataAdapter.SelectCommand.Parameters.AddWithValue("@assetid", strAssetId);

            // Create and fill the DataSet.

            myODBCDataAdapter.SelectCommand.CommandTimeout = 0;
            // A CommandTimeout of 0 lets the procedure run with no time limit. Fill opens and
            // closes the connection itself and adds the results to the page-level DataSet.
            myODBCDataAdapter.Fill(ds);

            //Dt contains result of the procedure
            if (ds.Tables[0].Rows.Count > 0)
            {
                result = true;
                //Returned Data Kept in the Data Table named Dt
                dt = ds.Tables[0];

                DataTable dt1 = new DataTable();
                DataTable dt2 = new DataTable();
                DataTable dt3 = new DataTable();

                // Every single-value field here comes from the first result row only. Further rows
                // matter only to the distinct tables built below.
                AssetAllocatedDate = dt.Rows[0]["Month Of Installation"].ToString();


                //Dt1 Contains all data required for :Outlet Information
                dt1 = dt.DefaultView.ToTable(true,
                "Outlet Name", "Address", "City", "State", "Category-Platinum , Gold ,Silver", "S R Name", "Existing WOW Converted to Wall Bay-Y/N", "Discontinued WOW Converted to Wall Bay-Y/N", "New Wall Bay OL", "Wall Bay Description (THC/JB)", "Wall Bay Size -Sq Feet", "Asset Code", "Month Of Installation", "Total Monthly Payout");

                // dt1 keeps only the outlet information columns, as distinct rows. Its first row
                // feeds the name/value list below, so the order of names in ToTable fixes the
                // display order.
                DataRow drDisplayData = dt.Rows[0];

                // Shows the row's "Gr%" value as plain text, without formatting.
                Label1.Text = drDisplayData["Gr%"].ToString();

                // Each flag equal to YES, ignoring case, adds its label, and the trailing comma is
                // trimmed afterwards. Example: Volume YES, M.S YES, Image NO gives "Volume,M.S,"
                // and then "Volume,M.S". All flags NO give an empty string.
                string reasons = string.Empty;
                if (drDisplayData["Reasons For Wall Bay Installation_Volume"].ToString().ToUpper() == "YES")
                {
                    reasons += "Volume,";
                }
                if (drDisplayData["Reasons For Wall Bay Installation_M.S"].ToString().ToUpper() == "YES")
                {
                    reasons += "M.S,";
                }
                if (drDisplayData["Reasons For Wall Bay Installation_Image"].ToString().ToUpper() == "YES")
                {
                    reasons += "Image";
                }

                reasons = reasons.TrimEnd(',');

                //#######New Table To Display The month Wise Graph Start  ##########

                String[] columnNames = dt.Columns.Cast<DataColumn>()
                                    .Select(x => x.ColumnName)
                                    .ToArray();

                List<string> previousYear = new List<string>();
                List<string> currentYear = new List<string>();

                DataColumnCollection columns = dt.Columns;
                string strYearTobeSplitted = string.Empty;

                // Names of the columns containing "CUM" are joined, each followed by a space, so
                // the split below yields the words of those names in order.
                foreach (DataColumn Dc in columns)
                {
                    if (Dc.ColumnName.Contains("CUM"))
                    {
                        strYearTobeSplitted = strYearTobeSplitted + Dc.ColumnName + " ";
                    }
                }

                string[] strGraphBasedOnYear = strYearTobeSplitted.Split(' ');

                // Tokens 1 and 3 are taken, which requires each CUM column name to be two
                // space-separated words with the year second. Example: columns "CUM Y1" and "CUM
                // Y2" give "CUM Y1 CUM Y2 ", which splits into CUM, Y1, CUM, Y2 and an empty last
                // token, so PreviousYear is "Y1" and CurrentYear is "Y2". Fewer tokens throw
                // IndexOutOfRangeException, which the OdbcException handler does not catch.
                PreviousYear = strGraphBasedOnYear[1].ToString();
                CurrentYear = strGraphBasedOnYear[3].ToString();

                // A column joins a year's list when its name contains that year text and does not
                // contain "Projections". A name containing both years lands in both lists.
                for (int i = 0; i < columnNames.Length; i++)
                {
                    if (columnNames[i].ToString().Contains(PreviousYear) && !columnNames[i].ToString().Contains("Projections"))
                    {
                        previousYear.Add(columnNames[i].ToString());
                    }

                    if (columnNames[i].ToString().Contains(CurrentYear) && !columnNames[i].ToString().Contains("Projections"))
                    {
                        currentYear.Add(columnNames[i].ToString());
                    }
                }

                // dt2 and dt3 keep those columns in result-table order, and that order decides
                // which month label each value gets below.
                dt2 = dt.DefaultView.ToTable(true, previousYear.ToArray());
                dt3 = dt.DefaultView.ToTable(true, currentYear.ToArray());

                dtlist.Columns.Add("ColumnName");
                dtlist.Columns.Add("ColumnValue");
                dtlist.AcceptChanges();

                String[] arr1 = dt1.Columns.Cast<DataColumn>()
                             .Select(x => x.ColumnName).ToArray();

                DataRow dr = dt1.Rows[0];
                for (int i = 0; i < arr1.Length; i++)
                {
                    DataRow newRow = dtlist.NewRow();
                    newRow["ColumnName"] = arr1[i].ToString();
                    newRow["ColumnValue"] = dr.ItemArray[i].ToString();
                    dtlist.Rows.Add(newRow);
                    dtlist.AcceptChanges();
                }

                // Session holds this same DataTable instance. The reasons row added next is
                // therefore also present when DisplayDataOfphInformation reads "dtlist" back later
                // in this request.
                Session["dtlist"] = dtlist;

                DataRow drReasons = dtlist.NewRow();
                drReasons["ColumnName"] = "Reasons For Wall Bay Installation";
                drReasons["ColumnValue"] = reasons;
                dtlist.Rows.Add(drReasons);
                dtlist.AcceptChanges();

                // The outlet information table is rendered only when an asset id was given.
                if (!String.IsNullOrEmpty(strAssetId))
                {
                    DisplayDataOfphInformation();
                }

                //Day Month Graph Logic

                DataTable dtMonth = new DataTable();

                //Dt Month Intialize 2 Years
                dtMonth.Columns.Add("Year");
                // The two year columns are named by the year text itself, and later code indexes
                // rows by these names. The two years must differ, or the second Add throws
                // DuplicateNameException.
                dtMonth.Columns.Add(PreviousYear);
                dtMonth.Columns.Add(CurrentYear);
                dtMonth.AcceptChanges();

                // The first row repeats the column headings as data. DisplayDataSales styles row 0
                // as a header, and DataTableToJson skips it.
                DataRow dr1Header = dtMonth.NewRow();
                dr1Header["Year"] = "Year";
                dr1Header[PreviousYear] = PreviousYear;
                dr1Header[CurrentYear] = CurrentYear;
                dtMonth.Rows.Add(dr1Header);
                dtMonth.AcceptChanges();

                // Labels are matched by position to the previous year's columns, so that table may
                // have at most 14 columns. A fifteenth column would index past the end of this
                // array.
                string[] strMonths = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec", "Beam Sales", "Cum Sales" };


                //Initial Data Of Sales of Previous Year
                DataRow drPrevYear = dt2.Rows[0];
                DataRow drCurYear = dt3.Rows[0];

                // Creates one row per previous-year column, holding the month label and the
                // previous-year value. The current-year cell is filled by the matching loop
                // further down.
                for (int i = 0; i < drPrevYear.ItemArray.Length; i++)
                {
                    DataRow newRow = dtMonth.NewRow();
                    newRow["Year"] = strMonths[i].ToString();
                    newRow[PreviousYear] = drPrevYear.ItemArray[i].ToString();

                    dtMonth.Rows.Add(newRow);
                    dtMonth.AcceptChanges();

                }

                //Second YearData
                DataTable dtSecondTable = new DataTable();
                dtSecondTable.Columns.Add("ColumnName");
                dtSecondTable.Columns.Add("ColumnValue");
                dtSecondTable.AcceptChanges();

                String[] arr3 = dt3.Columns.Cast<DataColumn>()
                             .Select(x => x.ColumnName).ToArray();

                // dtSecondTable lists each current-year column as a name/value pair so it can be
                // searched by name.
                DataRow drYearData = dt3.Rows[0];
                for (int i = 0; i < arr3.Length; i++)
                {
                    DataRow newRow = dtSecondTable.NewRow();
                    newRow["ColumnName"] = arr3[i].ToString();
                    newRow["ColumnValue"] = drYearData.ItemArray[i].ToString();

                    dtSecondTable.Rows.Add(newRow);
                    dtSecondTable.AcceptChanges();
                }
                //Second YearData

                string strCumSales = "CUM" + CurrentYear;
                // For each dtMonth row, every current-year column whose name contains the row's
                // label fills that row's current-year cell, and a later match overwrites an
                // earlier one. For example, label "Jan" would match a column named "Jan Y2". The
                // second test copies the column whose name contains "CUM" followed directly by the
                // current year into the row that has a cell equal to "Cum Sales".
                foreach (DataRow dr3 in dtMonth.Rows)
                {
                    foreach (DataRow dr4 in dtSecondTable.Rows)
                    {
                        if (dr4["ColumnName"].ToString().Contains(dr3["Year"].ToString()))
                        {
                            dr3[CurrentYear] = dr4["ColumnValue"].ToString();
                            dtMonth.AcceptChanges();
                        }

                        if (dr4["ColumnName"].ToString().Contains(strCumSales))
                        {
                            if (dr3.ItemArray.Contains("Cum Sales"))
                            {
                                dr3[CurrentYear] = dr4["ColumnValue"].ToString();
                                dtMonth.AcceptChanges();
                            }
                        }
                    }
                }
                // Saved for DisplayDataSales just below and for createSalesGraph after DataShow
                // returns.
                Session["dtmonthwiseSale"] = dtMonth;
                //##########   ENDS #################

                DisplayDataSales(PreviousYear, CurrentYear);
            }
            else
            {
                // With no rows the chart row is hidden and result stays false, so Page_Load skips
                // the graph.
                lblErrormsg.Text = "Record not found.";
                trgr.Visible = false;
                exp.WriteToLog("Data not return from procedure", null);
            }
        }
        catch (OdbcException OdbcEx)
        {
            result = false;
            exp.WriteToLog(@"SelrarenWallBayReport.aspx.cs :PageLoad()", OdbcEx.ToString());
        }
        return result;
    }

    /// <summary>
    /// Renders the month table from Session as one table row per DataTable row, with three cells:
    /// label, previous year and current year. PrevYear and CurYear must be the column names used
    /// when the table was built, or indexing throws. Row 0 gets header styling, later value cells
    /// are right-aligned, and empty values show as "-".
    /// </summary>
    private void DisplayDataSales(string PrevYear, string CurYear)
    {
        // Replaces the dtlist field with the month table, so after this call dtlist no longer
        // refers to the outlet list.
        dtlist = (DataTable)Session["dtmonthwiseSale"];

        int count = 0;

        if (dtlist != null)
        {

            foreach (DataRow dr in dtlist.Rows)
            {
                TableRow row = new TableRow();
                TableCell tc = new TableCell();
                TableCell tc1 = new TableCell();
                TableCell tc2 = new TableCell();
                Label lblValue = new Label();
                Label lblValue1 = new Label();
                Label lblValue2 = new Label();

                string strUserName = dr["Year"].ToString();

                lblValue.Text = strUserName;
                lblValue.CssClass = "labelData";

                tc.Controls.Add(lblValue);

                row.Cells.Add(tc);
                tc.CssClass = "tblHeaderstyle";

                string strVisiblity = dr[(PrevYear)].ToString();

                if (!string.IsNullOrEmpty(strVisiblity))
                {
                    lblValue1.Text = strVisiblity;
                }
                else
                {
                    lblValue1.Text = "-";
                }

                lblValue1.CssClass = "labelData";

                tc1.Controls.Add(lblValue1);

                if (count == 0)
                {
                    tc1.CssClass = "tblHeaderstyle";
                }
                else
                {
                    tc1.CssClass = "tblstyle";
                    tc1.Style.Add("text-align", "right");
                }


                row.Cells.Add(tc1);

                string strVisiblity2 = dr[(CurYear)].ToString();

                if (!string.IsNullOrEmpty(strVisiblity2))
                {
                    lblValue2.Text = strVisiblity2;
                }
                else
                {
                    lblValue2.Text = "-";
                }

                lblValue2.CssClass = "labelData";

                tc2.Controls.Add(lblValue2);



                if (count == 0)
                {
                    tc2.CssClass = "tblHeaderstyle";
                }
                else
                {
                    tc2.CssClass = "tblstyle";
                    tc2.Style.Add("text-align", "right");
                }


                row.Cells.Add(tc2);

                tblSales.Rows.Add(row);

                LiteralControl LiteralRowSpace = new LiteralControl(@"<br />");

                count++;
            }
        }
    }
    /// <summary>
    /// Renders each name/value row of the "dtlist" session table as one cell: a "Name: " label
    /// followed by the value label. Rows keep their stored order, so the reasons row appears last.
    /// </summary>
    private void DisplayDataOfphInformation()
    {
        dtlist = (DataTable)Session["dtlist"];

        if (dtlist != null)
        {
            foreach (DataRow dr in dtlist.Rows)
            {
                TableRow row = new TableRow();
                TableCell tc = new TableCell();
                Label lblValue = new Label();
                Label lblValue1 = new Label();

                tc.Style.Add("padding", "0px;");

                string strColumnName = dr["ColumnName"].ToString() + ": ";

                lblValue.Text = strColumnName;
                lblValue.CssClass = "label";

                tc.Controls.Add(lblValue);

                lblValue1.Text = dr["ColumnValue"].ToString();

                lblValue1.CssClass = "labelData";

                tc.Controls.Add(lblValue1);

                row.Cells.Add(tc);

                tblInformation.Rows.Add(row);
                LiteralControl LiteralRowSpace = new LiteralControl(@"<br />");
            }
        }
    }

    /// <summary>
    /// Looks up usermaster by the query-string login and the password passed through
    /// PasswordPolicyHelper.MD5Hash. Returns true when at least one row matches. With several
    /// matches, the loop leaves LoginId, name, type and area from the last row. Any exception is
    /// logged and gives false, and Page_Load then shows the not-authorized message.
    /// </summary>
    private bool IsAuthorizedUser()
    {
        bool result = false;

        try
        {
            exp.WriteToLog(@"IsAuthorizedUser", @"Start IsAuthorizedUser code");

            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();

            string strSQL = string.Empty;
            string strYear = string.Empty;
            string strMonth = string.Empty;
            DataSet dSet = new DataSet();

            // If either key is missing, the method returns false without querying.
            if (Request.QueryString.AllKeys.Contains("userid") &&
                         Request.QueryString.AllKeys.Contains("password"))
            {
                strSQL = "select id, Name, type, Areaid from usermaster where Login=? and password=?";

                OdbcDataAdapter authAdapter = new OdbcDataAdapter(strSQL, new OdbcConnection(connectionString));
                authAdapter.SelectCommand.Parameters.AddWithValue("@Login", Request.QueryString["userid"].ToString());
                authAdapter.SelectCommand.Parameters.AddWithValue("@password", PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString()));
                authAdapter.Fill(dSet);

                if (dSet.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dSet.Tables[0].Rows.Count; i++)
                    {
                        strLoginId = dSet.Tables[0].Rows[i]["id"].ToString();

                        // DataShow later reads this LoginId as the procedure's user id. It also
                        // lets later requests that carry no query credentials load the report.
                        Session["LoginId"] = strLoginId;

                        username = dSet.Tables[0].Rows[i]["Name"].ToString();

                        usertype = dSet.Tables[0].Rows[i]["type"].ToString();

                        userarea = dSet.Tables[0].Rows[i]["Areaid"].ToString();

                        result = true;
                    }
                }
            }
            else
            {
                result = false;
            }
            
            exp.WriteToLog(@"IsAuthorizedUser", @"End IsAuthorizedUser code");

        }
        catch (Exception ex)
        {
            exp.WriteToLog(@"ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }
        return result;
    }

    /// <summary>
    /// Builds the chart script. It turns the installation date into JavaScript Date arguments,
    /// serialises the month table, renders the series with LineGraphJSON, and registers a startup
    /// call to LoadLineChart with the result wrapped in single quotes.
    /// </summary>
    protected void createSalesGraph()
    {
        string graph = string.Empty;
        string jsonResult = String.Empty;

        String strAllocatedDate = AssetAllocatedDate;

        var dateTimeFormat = new DateTimeFormatInfo();
        dateTimeFormat.ShortDatePattern = "dd-MM-yyyy";

        // The provider's short date pattern is dd-MM-yyyy, so day-first text parses as day, month,
        // year. Empty or unparsable text throws FormatException, and nothing in this method
        // catches it.
        DateTime dateValue = Convert.ToDateTime(strAllocatedDate.ToString(), dateTimeFormat);

        strAllocatedDate = dateValue.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);

        string monthValue = "";
        string[] parts = strAllocatedDate.Split('-');
        string finalValue = string.Empty;

        if (parts.Count() > 1)
        {
            // JavaScript Date months count from 0, so the month is reduced by one and padded.
            // Example: parts dd, 03, yyyy give value 2, monthValue "02" and finalValue "yyyy, 02,
            // dd".
            int value = Convert.ToInt32(parts[1]) - 1;

            monthValue = value.ToString().PadLeft(2, '0');

            finalValue = parts[2] + ", " + monthValue + ", " + parts[0];
        }

        DataTable dt = (DataTable)Session["dtmonthwiseSale"];
        jsonResult = DataTableToJson(dt);
        // parts[2] is the installation year and monthValue its zero-based month. LineGraphJSON
        // uses the pair to pick the point to highlight.
        graph = LineGraphJSON(jsonResult, finalValue, parts[2], monthValue);

        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "LoadLineChart", "LoadLineChart('" + graph + "');", true);

    }

    /// <summary>
    /// Groups the parsed points by their "name" value into one line series per distinct name and
    /// writes them as JavaScript object literals with backtick-quoted strings. Series j takes
    /// colour colorReferance[j]. A point gets a large green circle marker when its month matches
    /// month and its series name equals year, which marks the installation month on that year's
    /// line. Returns an empty string when there are no points.
    /// </summary>
    protected string LineGraphJSON(string json, string allocationDate, string year, string month)
    {
        string graph = string.Empty;
        string jStr = string.Empty;

        string[] colorReferance = new string[] { "Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple", "Black", "Red", "Green", "Blue", "Chocolate", "BlueViolet", "HotPink", "Indigo", "Teal", "MediumOrchid", "YellowGreen", "Violet", "LawnGreen", "Bisque", "LightBlue", "LightCoral", "LightCyan", "LightGoldenRodYellow", "LightGray", "LightGrey", "LightGreen", "LightPink", "LightSalmon", "LightSeaGreen", "LightSkyBlue", "LightSlateGray", "LightSlateGrey", "LightSteelBlue", "LightYellow", "Lime", "LimeGreen", "Linen", "Magenta", "Maroon", "MediumAquaMarine", "MediumBlue", "MediumOrchid", "MediumPurple" };

        string seriesMonth = string.Empty;
        DataTable dt = JsonStringToDataTable(json);

        DataView view = new DataView(dt);

        DataTable distinctValues = new DataTable();
        distinctValues = view.ToTable(true, "name");

        for (int j = 0; j < distinctValues.Rows.Count; j++)
        {
            string strGraphValue = distinctValues.Rows[j][0].ToString();
            string xValue = string.Empty;
            jStr = jStr + ",{type:`line`,name:`" + distinctValues.Rows[j][0] + "`,dataPoints:[";
            string strSec = string.Empty;
            // Select returns this series' rows in table order, which is the month order
            // DataTableToJson wrote.
            DataRow[] dr = dt.Select("name='" + distinctValues.Rows[j][0] + "'");

            if (dr != null)
            {
                string alloDate = "new Date(" + allocationDate + ")";

                foreach (DataRow drDt in dr)
                {
                    // ReturnDate gives every point the same year literal. Points of both series
                    // that share a month therefore share an x value, and the two lines overlay.
                    xValue = ReturnDate(drDt["x"].ToString(), drDt["name"].ToString());

                    seriesMonth = ReturnMonth(drDt["x"].ToString());

                    // Both sides are two-digit, zero-based month strings, so a plain string
                    // comparison is enough.
                    if (seriesMonth == month && year == strGraphValue)
                    {
                        strSec = strSec + ",{ x:" + xValue + ", y:" + drDt["y"] + ",markerColor:\"green\", markerType:\"circle\",markerSize: 15 }";
                    }
                    else
                    {
                        strSec = strSec + ",{ x:" + xValue + ", y:" + drDt["y"] + " }";
                    }
                }
            }
            if (!string.IsNullOrEmpty(strSec))
            {
                // Each point was written with a leading comma, so only the first comma is dropped.
                strSec = strSec.Substring(1);
            }

            jStr = jStr + strSec + "],lineColor:`" + colorReferance[j] + "`}";
        }

        if (!string.IsNullOrEmpty(jStr))
        {
            // Each series also starts with a comma; the first is dropped and the list is wrapped
            // in brackets.
            jStr = "[" + jStr.Substring(1) + "]";
        }
        return jStr;
    }

    /// <summary>
    /// Maps a three-letter month label, ignoring case, to a Date expression with a zero-based
    /// month, so "Mar" gives "new Date(2018, 02, 01)". Any other label, such as "Beam Sales",
    /// returns an empty string. Only month is used.
    /// </summary>
    protected string ReturnDate(string month, string year)
    {

        string[] current = month.Split('-');

        string currntDt = "new Date(2018";

        string strmonth = month.ToUpper();

        string asd = string.Empty;
        switch (strmonth)
        {
            case "JAN":
                asd = currntDt + ", 00, 01)";
                break;
            case "FEB":
                asd = currntDt + ", 01, 01)";
                break;
            case "MAR":
                asd = currntDt + ", 02, 01)";
                break;
            case "APR":
                asd = currntDt + ", 03, 01)";
                break;
            case "MAY":
                asd = currntDt + ", 04, 01)";
                break;
            case "JUN":
                asd = currntDt + ", 05, 01)";
                break;
            case "JUL":
                asd = currntDt + ", 06, 01)";
                break;
            case "AUG":
                asd = currntDt + ", 07, 01)";
                break;
            case "SEP":
                asd = currntDt + ", 08, 01)";
                break;
            case "OCT":
                asd = currntDt + ", 09, 01)";
                break;
            case "NOV":
                asd = currntDt + ", 10, 01)";
                break;
            case "DEC":
                asd = currntDt + ", 11, 01)";
                break;
        }
        return asd;

    }

    /// <summary>
    /// Parses the flat string that DataTableToJson produces, not general JSON. It drops the first
    /// character, removes every bracket, splits records on "},{" and fields on ",". Column names
    /// come from the first record only. Each record's fields are then written into rows, and a row
    /// is added once as many fields as there are columns have been set. Example:
    /// "[{"x":Jan,"y":120,"name":Y1},..." gives columns x, y and name and a row Jan, 120, Y1.
    /// </summary>
    public DataTable JsonStringToDataTable(string jsonString)
    {
        DataTable dt = new DataTable();

        jsonString = jsonString.Substring(1, jsonString.Length - 1);

        string[] jsonStringArray = Regex.Split(jsonString.Replace("[", "").Replace("]", ""), "},{");
        List<string> ColumnsName = new List<string>();

        foreach (string jSA in jsonStringArray)
        {
            string[] jsonStringData = Regex.Split(jSA.Replace("{", "").Replace("}", ""), ",");

            foreach (string ColumnsNameData in jsonStringData)
            {
                try
                {
                    string columnName = string.Empty;

                    if (ColumnsNameData.Contains("Table"))
                    {
                        columnName = ColumnsNameData.Trim();
                        columnName = columnName.Replace("\"", "");
                        columnName = columnName.Replace(Environment.NewLine, "");
                        columnName = columnName.Replace(" ", "");
                        // A piece containing "Table" loses its quotes, line breaks and spaces,
                        // then its first six characters, and its name ends at the first colon.
                        columnName = columnName.Substring(6);

                        int firstIndex = columnName.IndexOf(":");

                        columnName = columnName.Substring(0, firstIndex).Replace("\"", "");
                    }
                    else
                    {
                        int idx = ColumnsNameData.IndexOf(":");
                        // idx - 1 drops the character just before the colon, the closing quote of
                        // a key. For "x":Jan the colon sits at index 3, so Substring(0, 2) yields
                        // the opening quote and x, and the Replace removes the quote.
                        columnName = ColumnsNameData.Substring(0, idx - 1).Replace("\"", "");
                        columnName = columnName.Replace(Environment.NewLine, "").Trim();
                    }
                    if (!ColumnsName.Contains(columnName))
                    {
                        ColumnsName.Add(columnName);
                    }
                }
                catch (Exception ex)
                {
                    // A piece without a colon makes idx -1, so Substring throws; that error is
                    // rethrown with the piece text.
                    throw new Exception(string.Format("Error Parsing Column Name : {0}", ColumnsNameData));
                }
            }
            // Stops after the first record, so later records add no columns.
            break;
        }
        foreach (string AddColumnName in ColumnsName)
        {
            dt.Columns.Add(AddColumnName);
        }


        foreach (string jSAR in jsonStringArray)
        {
            string[] jsonStringRows = Regex.Split(jSAR.Replace("{", "").Replace("}", ""), ",");

            int maxColumns = dt.Columns.Count;
            int columToAdd = 0;

            DataRow nr = dt.NewRow();

            foreach (string rowData in jsonStringRows)
            {
                try
                {
                    string columnName = string.Empty;

                    string value = string.Empty;

                    if (rowData.Contains("Table"))
                    {
                        columnName = rowData.Trim();
                        columnName = columnName.Replace("\"", "");
                        columnName = columnName.Replace(Environment.NewLine, "");
                        columnName = columnName.Replace(" ", "");
                        columnName = columnName.Substring(6);

                        int firstIndex = columnName.IndexOf(":");

                        value = columnName.Substring(firstIndex + 1).Replace("\"", "");

                        columnName = columnName.Substring(0, firstIndex).Replace("\"", "");
                    }
                    else
                    {
                        int idx = rowData.IndexOf(":");
                        columnName = rowData.Substring(0, idx - 1).Replace("\"", "");
                        columnName = columnName.Replace(Environment.NewLine, "").Trim();

                        value = rowData.Substring(idx + 1).Replace("\"", "");
                        value = value.Replace(Environment.NewLine, "").Trim();
                    }

                    // A field that fails here, for example one naming an unknown column, is
                    // skipped without advancing columToAdd. The current row is then completed by
                    // the fields that follow, including fields from the next record.
                    nr[columnName] = value;

                    columToAdd = columToAdd + 1;

                    // A row is added only when the field count reaches the column count; leftover
                    // fields at the end form no row.
                    if (maxColumns == columToAdd)
                    {
                        dt.Rows.Add(nr);
                        dt.AcceptChanges();

                        columToAdd = 0;
                        nr = dt.NewRow();
                    }
                }
                catch (Exception ex)
                {

                }

            }
        }
        return dt;
    }


    /// <summary>
    /// Serialises the month table into the flat point list that JsonStringToDataTable reads back.
    /// Each month row gives two records, one per year column. x is the row's label, y is that
    /// column's value (empty becomes 0), and name is the column's name, the year. Values are
    /// written without quotes.
    /// </summary>
    public string DataTableToJson(DataTable dt)
    {
        string jsonChart = string.Empty;

        // Row 0 is the heading row, and the last two rows are skipped too. Example: a heading, 12
        // month rows, Beam Sales and Cum Sales make 15 rows, and the loop runs for i = 1 to 12,
        // the months only. With no iterations the string stays empty and Remove(-1) throws
        // ArgumentOutOfRangeException.
        for (int i = 1; i < dt.Rows.Count - 2; i++)
        {
            string x = dt.Rows[i][1].ToString();

            if (string.IsNullOrEmpty(x))
            {
                x = "0";
            }



            // Each month opens with "[", so brackets appear before every month.
            // JsonStringToDataTable removes all brackets, so they do not affect parsing.
            jsonChart = jsonChart + "[{\"x\":" + dt.Rows[i][0] + ",\"y\":" + x + ",\"name\":" + dt.Columns[1].ColumnName + "},";

            string y = dt.Rows[i][2].ToString();

            if (string.IsNullOrEmpty(y))
            {
                y = "0";
            }

            jsonChart = jsonChart + "{\"x\":" + dt.Rows[i][0] + ",\"y\":" + y + ",\"name\":" + dt.Columns[2].ColumnName + "},";
        }

        // Drops the final comma before the closing bracket is appended.
        jsonChart = jsonChart.Remove(jsonChart.Length - 1);

        jsonChart += "]";
        return jsonChart;
    }




    /// <summary>
    /// Gives the two-digit, zero-based month for a three-letter label: "JAN" gives "00" and "DEC"
    /// gives "11". Other labels give an empty string. The result has the same form as monthValue in
    /// createSalesGraph, so LineGraphJSON can compare the two as strings.
    /// </summary>
    protected string ReturnMonth(string month)
    {
        string year = string.Empty;

        string strmonth = month.ToUpper();

        switch (strmonth)
        {
            case "JAN":
                year = "00";
                break;
            case "FEB":
                year = "01";
                break;
            case "MAR":
                year = "02";
                break;
            case "APR":
                year = "03";
                break;
            case "MAY":
                year = "04";
                break;
            case "JUN":
                year = "05";
                break;
            case "JUL":
                year = "06";
                break;
            case "AUG":
                year = "07";
                break;
            case "SEP":
                year = "08";
                break;
            case "OCT":
                year = "09";
                break;
            case "NOV":
                year = "10";
                break;
            case "DEC":
                year = "11";
                break;
        }
        return year;
    }


}
