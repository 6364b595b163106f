/*
 * Serves sales-dashboard charts as JSON text built from one sales table kept in the ASP.NET
 * session. getRegionwiseSales has to run first: it loads the table once per session through an
 * ODBC stored procedure, keeps it unchanged under "AtualData", and keeps a working copy under
 * "FinalData" that most other methods read through returnFinalData. The bar-chart methods filter
 * rows by month, Level1 and Level2, sum SalesValue per group, keep the top N groups and fold the
 * rest into "Others". N is read from a settings row on each call. Some bar methods write that
 * "Others" relabeling back into the working copy so later drill-down calls see it. The line-chart
 * methods sum the same rows per month and turn each month name into JavaScript Date constructor
 * text, and getSKUNamesUnderPerticularState saves its top-SKU list in the session for
 * getSKUinStatesperRegionforLinegraph.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Services;
using System.Web.UI;

/// <summary>
/// Summary description for DashboardChartService
/// </summary>
[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class DashboardChartService : System.Web.Services.WebService
{
    /// <summary>
    /// Static, so it is read from the "ConnectionString" app setting once per application domain.
    /// Each top-N method passes the same setting to ReturnScaler by reading AppSettings again
    /// instead of using this field.
    /// </summary>
    private static string constr = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
    /// <summary>
    /// Scratch table shared by several methods. getRegionwiseSales fills it from the stored
    /// procedure and stores this same object under both session keys; other methods later overwrite
    /// the field with filtered copies.
    /// </summary>
    public DataTable dtFinal = new DataTable();
    string myQuery = "";
    string strMonth = "";
    int rowCount;

    YearMonthSales yearMonthsalesObj = new YearMonthSales();
    /// <summary>
    /// Its ReturnScaler is called by every top-N method with the connection string and a settings
    /// query, and the result is passed through Convert.ToInt32 to give N.
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// DataTable.Select filter text built by concatenation. It starts empty, and getSKUwiseSale and
    /// getItemwiesSales rely on that empty start to add their first clause without a leading "and".
    /// </summary>
    string strCriteria = String.Empty;
    DataRow[] drResult;
    /// <summary>
    /// The 10 applies only until a method reads the GraphTopNRecords setting, and every method that
    /// ranks reads it before ranking.
    /// </summary>
    int graphTopNRecords = 10;
    public DashboardChartService()
    {
    }
    /// <summary>
    /// Builds the region bar chart for pmonth and prepares the session state the other methods
    /// depend on. It loads or resets the working table, ranks regions by the month's sales and
    /// relabels every region outside the top N as "Others" in the working table. It then regroups
    /// and returns one MothlySales per bar with its percent of the month total. Example with N = 2
    /// and region totals A 50, B 30, C 15, D 5: the bars are A 50, B 30 and Others 20.
    /// </summary>
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    [WebMethod(EnableSession = true)]
    public string getRegionwiseSales(string pmonth, string strLoginUserId, string strBrandId)
    {
        int count = 0;
        string str = string.Empty;
        DataTable dtFinalBack = new DataTable();

        List<string> graphlevel1Array = new List<string>();
        // Saved for getStatewiseSale, which charts this session month after relabeling instead of
        // its own month argument.
        Session["MothSelectedForChart"] = pmonth;
        // The stored procedure runs only when the session has no table yet. Later calls reuse the
        // cached rows, so changed source data shows only in a new session or after the key is
        // cleared.
        if (Session["FinalData"] == null)
        {
            using (OdbcConnection connection = new OdbcConnection(constr))
            {
                // ODBC binds "?" markers by position, so the two parameters below match the
                // procedure by the order they are added, not by their names. Null ids are sent as
                // empty strings.
                str = "exec sp_getAnalyticsData1 ?, ? ";
                OdbcCommand cmd = new OdbcCommand();
                cmd.CommandText = str;
                cmd.Parameters.AddWithValue("@LoginUserId", strLoginUserId ?? string.Empty);
                cmd.Parameters.AddWithValue("@BrandId", strBrandId ?? string.Empty);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Connection = connection;
                // A timeout of 0 lets the procedure run with no time limit.
                cmd.CommandTimeout = 0;
                connection.Open();
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                // Every method reads the result's first five columns by position as MonthName,
                // Level1, Level2, SKU and SalesValue, and the filters use those names, so the
                // procedure must return them in that order.
                da.Fill(dtFinal);

                // Both keys hold the same table object. returnFinalData always hands out copies,
                // so the relabeling done later never reaches "AtualData", which stays the
                // unchanged source.
                Session["FinalData"] = dtFinal;
                Session["AtualData"] = dtFinal;
            }
        }
        // Resets the working table to the unchanged data at the start of each region chart call.
        // This discards any "Others" labels left in the session by earlier state or region calls.
        if (Session["AtualData"] != null)
        {
            Session["FinalData"] = Session["AtualData"];
        }
        strCriteria = "MonthName='" + pmonth + "'";
        dtFinalBack = returnFinalData(pmonth, "", "");
        DataRow[] getMonthData = dtFinalBack.Select(strCriteria);
        // CP carries the month total from this first pass to the percentage calls at the end,
        // where it is the shared denominator.
        CalculatePercentageOfSales CP = new CalculatePercentageOfSales();

        //Calculations

        {
            IList<YearMonthSales> yearMonthArray = new List<YearMonthSales>();
            // Copies each row into YearMonthSales by column position. A DBNull SalesValue makes
            // Convert.ToDecimal throw, so the procedure must return a number in that column for
            // every row.
            foreach (DataRow row in getMonthData)
            {
                YearMonthSales YM = new YearMonthSales();
                YM.MonthName = row[0].ToString();
                YM.Level1 = row[1].ToString();
                YM.Level2 = row[2].ToString();
                YM.SKU = row[3].ToString();
                YM.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArray.Add(YM);
            }

            // Every row here belongs to pmonth, so this yields at most one group, and its sum
            // becomes the month total. With no rows the loop below never runs and
            // CP.OutofTotalSales stays 0.
            var gradBuget = from x in yearMonthArray.AsEnumerable()
                            group x by new { monthName = x.MonthName }
                                into g
                            select new { monthName = g.Key.monthName, totalSales = g.Sum(x => x.SalesValue) };



            foreach (var MG in gradBuget)
            {
                CP.OutofTotalSales = Convert.ToDouble(MG.totalSales);
            }


            List<MothlySales> monthWiseDetails = new List<MothlySales>();

            // newly added logic for showing only top N rows.
            IList<YearMonthSales> yearMonthArray2 = new List<YearMonthSales>();
            // Reads the just-reset working table directly, so the ranking below sees the real
            // region names, not "Others".
            dtFinal = (DataTable)Session["FinalData"];
            rowCount = dtFinal.Rows.Count;
            {

                DataTable dtFinalBack2 = returnFinalData(pmonth, "", "");
                rowCount = dtFinalBack2.Rows.Count;
                DataRow[] getMonthData2 = dtFinal.Select("MonthName='" + pmonth + "'");

                foreach (DataRow row in getMonthData2)
                {
                    YearMonthSales YM2 = new YearMonthSales();
                    YM2.MonthName = row[0].ToString();
                    YM2.Level1 = row[1].ToString();
                    YM2.Level2 = row[2].ToString();
                    YM2.SKU = row[3].ToString();
                    YM2.SalesValue = Convert.ToDecimal(row[4]);
                    yearMonthArray2.Add(YM2);
                }

                // Sums the month's sales per region. Sorting largest first makes the first N
                // entries the top regions.
                var grad2 = from x in yearMonthArray2.AsEnumerable()
                            group x by new { level1 = x.Level1 }
                                into g
                            select new { level1 = g.Key.level1, totalSales = g.Sum(x => x.SalesValue) };

                var sortedGrad2 = grad2.OrderByDescending(y => y.totalSales);

                // N is re-read on every call. If the value converts to 0, no region passes count <
                // N, the top list stays empty, and every region becomes "Others".
                graphTopNRecords = Convert.ToInt32(objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where id='GraphTopNRecords'"));
                // Keeps the first N names in descending order. OrderByDescending is stable, so
                // regions tied at the cut keep their grouping order.
                foreach (var vgrad2 in sortedGrad2)
                {
                    if (count < graphTopNRecords)
                    {
                        graphlevel1Array.Add(vgrad2.level1);
                    }
                    count++;
                }

                count = 0;

                #region Update global variable with 'Others'
                // newly added logic for updating global variable with 'Others' value for extra top records.
                dtFinalBack = returnFinalData("", "", "");

                // Relabels rows of every month, not only pmonth, using the top list ranked on
                // pmonth. The work is done on a copy, which is then stored as the new working
                // table, so drill-down calls see "Others" as a region name.
                foreach (DataRow dr in dtFinalBack.Rows)
                {
                    if (!graphlevel1Array.Contains(dr["Level1"].ToString()))
                    {
                        dr["Level1"] = "Others";
                    }
                }

                Session["FinalData"] = dtFinalBack;
                #endregion
                #region refresh local variable data

                // Regroups after relabeling so all regions outside the top N add into a single
                // "Others" bar. In the A/B/C/D example, C 15 and D 5 become Others 20.
                DataRow[] getMonthData3 = dtFinalBack.Select("MonthName='" + pmonth + "'");

                IList<YearMonthSales> yearMonthArray3 = new List<YearMonthSales>();
                foreach (DataRow row in getMonthData3)
                {
                    YearMonthSales YM3 = new YearMonthSales();
                    YM3.MonthName = row[0].ToString();
                    YM3.Level1 = row[1].ToString();
                    YM3.Level2 = row[2].ToString();
                    YM3.SKU = row[3].ToString();
                    YM3.SalesValue = Convert.ToDecimal(row[4]);
                    yearMonthArray3.Add(YM3);
                }

                var grad3 = from x in yearMonthArray3.AsEnumerable()
                            group x by new { level1 = x.Level1 }
                                into g
                            select new { level1 = g.Key.level1, totalSales = g.Sum(x => x.SalesValue) };

                var grad3_sorted = grad3.OrderByDescending(z => z.totalSales);

                foreach (var MG in grad3_sorted)
                {
                    MothlySales YM = new MothlySales();
                    YM.Region_Data = MG.level1;
                    YM.sales = Convert.ToDouble(MG.totalSales);
                    // Divides by the month total computed before relabeling. Relabeling moves rows
                    // between labels without changing their sum, so the bars add to about 100:
                    // with a total of 100 the example gives "50.00", "30.00" and "20.00".
                    YM.AcutualPercentage = PercentagePerState(pmonth, YM.Region_Data, "", YM.sales, CP.OutofTotalSales);
                    monthWiseDetails.Add(YM);
                }

                #endregion

                // The serialized text is returned as a string. With the JSON response format the
                // client therefore receives this text as a string value and has to parse it again.
                JavaScriptSerializer js = new JavaScriptSerializer();
                return js.Serialize(monthWiseDetails);
            }
        }
    }

    /// <summary>
    /// Returns a copy of the working table's rows that match every non-empty argument; empty
    /// arguments drop their clause. Example ("M", "R", ""): str becomes "  MonthName='M' And
    /// Level1='R' And ", and the trim drops the final "And ". With all three arguments empty the
    /// filter stays empty and Select returns every row. Session["FinalData"] must already hold a
    /// table, which only getRegionwiseSales loads.
    /// </summary>
    public DataTable returnFinalData(string strMonthLocal, string strLevel1Local, string strLevel2Local)
    {
        string str = string.Empty;
        string str1 = string.Empty;
        DataTable dtFinalBack = new DataTable();
        dtFinalBack = (DataTable)Session["FinalData"];
        if (!((string.IsNullOrEmpty(strMonthLocal) && (string.IsNullOrEmpty(strLevel1Local) && string.IsNullOrEmpty(strLevel2Local)))))
        {
            if (!(string.IsNullOrEmpty(strMonthLocal)))
            {
                str = str + "  MonthName='" + strMonthLocal + "'";
                str = str + " And ";
            }
            if (!(string.IsNullOrEmpty(strLevel1Local)))
            {
                str = str + "   Level1='" + strLevel1Local + "'";
                str = str + " And ";

            }
            if (!(string.IsNullOrEmpty(strLevel2Local)))
            {
                str = str + "   Level2='" + strLevel2Local + "'";
                str = str + " And ";

            }
            // Each clause ends with " And ". Cutting 4 characters removes "And " and leaves one
            // trailing space, which Select accepts.
            str = str.Substring(0, str.Length - 4);
        }
        DataRow[] drResultSum = dtFinalBack.Select(str);
        // Clone copies only the schema, and rows are added from ItemArray values. Changing the
        // returned rows therefore leaves the session table untouched until a caller stores the
        // copy back.
        DataTable summaryinputTable = dtFinalBack.Clone();
        foreach (DataRow dr1 in drResultSum)
        {
            summaryinputTable.Rows.Add(dr1.ItemArray);
        }
        return summaryinputTable;
    }



    /// <summary>
    /// Same filtering and copying as returnFinalData, but it reads "AtualData", the table as loaded
    /// by the stored procedure. Rows returned here never carry "Others" labels written by the chart
    /// methods.
    /// </summary>
    public DataTable returnActualData(string strMonthLocal, string strLevel1Local, string strLevel2Local)
{
    string str = string.Empty;
    string str1 = string.Empty;
    DataTable dtFinalBack = new DataTable();
    dtFinalBack = (DataTable)Session["AtualData"];
    if (!((string.IsNullOrEmpty(strMonthLocal) && (string.IsNullOrEmpty(strLevel1Local) && string.IsNullOrEmpty(strLevel2Local)))))
    {
        if (!(string.IsNullOrEmpty(strMonthLocal)))
        {
            str = str + "  MonthName='" + strMonthLocal + "'";
            str = str + " And ";
        }
        if (!(string.IsNullOrEmpty(strLevel1Local)))
        {
            str = str + "   Level1='" + strLevel1Local + "'";
            str = str + " And ";

        }
        if (!(string.IsNullOrEmpty(strLevel2Local)))
        {
            str = str + "   Level2='" + strLevel2Local + "'";
            str = str + " And ";

        }
        str = str.Substring(0, str.Length - 4);
    }
    DataRow[] drResultSum = dtFinalBack.Select(str);
    DataTable summaryinputTable = dtFinalBack.Clone();
    foreach (DataRow dr1 in drResultSum)
    {
        summaryinputTable.Rows.Add(dr1.ItemArray);
    }
    return summaryinputTable;
}


    ////////// ******** per region chart ******************.
    [WebMethod(EnableSession = true)]
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    public string getLevel1NamesunderCriteria(string pmonth)
    {
        // Lists region names for the month's legend. Regions are ranked by summed sales, the first
        // N are kept, and "Others" is appended when more than N regions exist. Example with N = 3
        // and five regions: the three largest names, then "Others". If getRegionwiseSales has
        // already relabeled the working table, "Others" is ranked here like any region.
        List<MothlySales> monthWiseDetails = new List<MothlySales>();
        IList<YearMonthSales> yearMonthArray2 = new List<YearMonthSales>();
        DataTable dtFinalBack2 = returnFinalData(pmonth, "", "");
        foreach (DataRow row in dtFinalBack2.Rows)
        {
            YearMonthSales YM2 = new YearMonthSales();
            YM2.MonthName = row[0].ToString();
            YM2.Level1 = row[1].ToString();
            YM2.Level2 = row[2].ToString();
            YM2.SKU = row[3].ToString();
            YM2.SalesValue = Convert.ToDecimal(row[4]);
            yearMonthArray2.Add(YM2);
        }

        var grad2 = from x in yearMonthArray2.AsEnumerable()
                    group x by new { level1 = x.Level1 }
                        into g
                    select new { level1 = g.Key.level1, totalSales = g.Sum(x => x.SalesValue) };

        var sortedGrad2 = grad2.OrderByDescending(y => y.totalSales);

        List<string> graphlevel1Array = new List<string>();
        string level1Others = "Others";
        graphTopNRecords = Convert.ToInt32(objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where id='GraphTopNRecords'"));
        int count = 0;
        foreach (var vgrad2 in sortedGrad2)
        {
            if (count < graphTopNRecords)
            {
                graphlevel1Array.Add(vgrad2.level1);
            }
            count++;
        }
        // After the loop count equals the number of region groups. "Others" is therefore added
        // only when at least one region fell outside the top N.
        if (count > graphTopNRecords)
        {
            graphlevel1Array.Add(level1Others);
        }
        JavaScriptSerializer js = new JavaScriptSerializer();
        return js.Serialize(graphlevel1Array);

    }

    /// <summary>
    /// Returns the top N Level2 names within one region for strMonth, in descending sales order, as
    /// objects with a StateName property. "Others" is appended when more states exist than N.
    /// Example with N = 2 and states S1 40, S2 35, S3 25: S1, S2, Others.
    /// </summary>
    [WebMethod(EnableSession = true)]
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    public string getStateNamesUnderPerticularRegion(string strMonth, string Region)
    {
        List<string> graphStatewisedata = new List<string>();

        List<ArrayofStates> ArrayStates = new List<ArrayofStates>();

        IList<YearMonthSales> yearMonthArray2 = new List<YearMonthSales>();

        DataTable dtFinalBack2 = returnFinalData(strMonth, Region, "");
        foreach (DataRow row in dtFinalBack2.Rows)
        {
            YearMonthSales YM2 = new YearMonthSales();
            YM2.MonthName = row[0].ToString();
            YM2.Level1 = row[1].ToString();
            YM2.Level2 = row[2].ToString();
            YM2.SKU = row[3].ToString();
            YM2.SalesValue = Convert.ToDecimal(row[4]);
            yearMonthArray2.Add(YM2);
        }

        // Grouping by MonthName as well only matters when strMonth is empty. In that case each
        // state forms one group per month, so the same name can appear more than once.
        var grad2 = from x in yearMonthArray2.AsEnumerable()
                    group x by new { level2 = x.Level2, MonthName = x.MonthName }
                        into g
                    select new { level2 = g.Key.level2, totalSales = g.Sum(x => x.SalesValue) };

        var sortedGrad2 = grad2.OrderByDescending(y => y.totalSales);
        graphTopNRecords = Convert.ToInt32(objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where id='GraphTopNRecords'"));
        int count = 0;
        foreach (var z in sortedGrad2)
        {
            if (count < graphTopNRecords)
            {
                ArrayofStates objStates = new ArrayofStates();
                objStates.StateName = z.level2;
                ArrayStates.Add(objStates);
                graphStatewisedata.Add(z.level2);
            }
            count++;
        }
        if (count > graphTopNRecords)
        {
            ArrayofStates objStates = new ArrayofStates();
            objStates.StateName = "Others";
            ArrayStates.Add(objStates);
            graphStatewisedata.Add("Others");
        }
        JavaScriptSerializer js = new JavaScriptSerializer();
        return js.Serialize(ArrayStates);
    }

    /// <summary>
    /// Ranks the SKUs sold in pMonth, optionally narrowed to a region and state, by summed sales.
    /// Returns the top N names, plus "Others" when more SKUs exist, as objects with
    /// StatewiseSKUName. The same names, including "Others", are saved for the SKU line chart.
    /// </summary>
    [WebMethod(EnableSession = true)]
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    public string getSKUNamesUnderPerticularState(string pMonth, string pRegion, string pState)
    {
        List<ArrayofSatatesAndSKU> ArrayStates2 = new List<ArrayofSatatesAndSKU>();
        // Takes all rows of the working table, so any "Others" labels written by earlier bar calls
        // take part in the filter.
        dtFinal = returnFinalData("", "", "");
        rowCount = dtFinal.Rows.Count;
        // The month clause is always present. An empty pMonth still adds MonthName='' instead of
        // dropping the clause, which is why the region and state clauses can start with "and".
        strCriteria = " MonthName='" + pMonth + "'";

        List<string> graphStatewiseSKUdata = new List<string>();
        using (OdbcConnection OdbcCon = new OdbcConnection(constr))
        {
            if (!(string.IsNullOrEmpty(pRegion)))
            {
                strCriteria = strCriteria + " and  LEVEL1='" + pRegion + "'";
            }
            if (!(string.IsNullOrEmpty(pState)))
            {
                strCriteria = strCriteria + " and  Level2='" + pState + "'";
            }

            drResult = dtFinal.Select(strCriteria);
            IList<YearMonthSales> yearMonthArray2 = new List<YearMonthSales>();
            foreach (DataRow row in drResult)
            {
                YearMonthSales YM2 = new YearMonthSales();
                YM2.MonthName = row[0].ToString();
                YM2.Level1 = row[1].ToString();
                YM2.Level2 = row[2].ToString();
                YM2.SKU = row[3].ToString();
                YM2.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArray2.Add(YM2);
            }
            // Sums sales per SKU. The totals move into ArrayofSatatesAndSKU as double so they can
            // be sorted by value.
            var grad2 = from x in yearMonthArray2.AsEnumerable()
                        group x by new { SKU = x.SKU }
                            into g
                        select new { SKU = g.Key.SKU, totalSales = g.Sum(x => x.SalesValue) };

            foreach (var vgrad2 in grad2)
            {
                ArrayofSatatesAndSKU objStates = new ArrayofSatatesAndSKU();
                objStates.StatewiseSKUName = vgrad2.SKU;
                objStates.SalesValue = Convert.ToDouble(vgrad2.totalSales);
                ArrayStates2.Add(objStates);
            }
            var sortedGrad2 = ArrayStates2.OrderByDescending(n => n.SalesValue);

            List<ArrayofSKU> ArrayStates3 = new List<ArrayofSKU>();
            graphTopNRecords = Convert.ToInt32(objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where id='GraphTopNRecords'"));
            int count = 0;
            double skuOthers = 0;
            // SKUs past the first N are added into skuOthers. Only the name list is returned, so
            // that sum does not appear in the output.
            foreach (var z in sortedGrad2)
            {
                if (count < graphTopNRecords)
                {
                    ArrayofSKU objStates = new ArrayofSKU();
                    objStates.StatewiseSKUName = z.StatewiseSKUName;
                    ArrayStates3.Add(objStates);
                    graphStatewiseSKUdata.Add(z.StatewiseSKUName);
                }
                else { skuOthers += Convert.ToDouble(z.SalesValue); }
                count++;
            }

            // Count() runs the sort again over the same list. More sorted entries than N means
            // some SKU was cut, so "Others" is appended.
            if (sortedGrad2.Count() > graphTopNRecords)
            {
                ArrayofSKU objStates = new ArrayofSKU();
                objStates.StatewiseSKUName = "Others";
                ArrayStates3.Add(objStates);
                graphStatewiseSKUdata.Add("Others");
            }
            // Overwritten on every call, so the SKU line chart uses the list from the latest SKU
            // legend request in this session.
            Session["TopTenSKU"] = graphStatewiseSKUdata;
            JavaScriptSerializer js = new JavaScriptSerializer();
            return js.Serialize(ArrayStates3);
        }
    }

    /// <summary>
    /// Builds the state bar chart for one region. It ranks Level2 values in that region for
    /// strMonth, relabels the rest as "Others" in the working table, then regroups and returns
    /// MothlySales with each bar's percent of the region's month total. An empty Region means all
    /// regions. Example with N = 2 and states S1 40, S2 35, S3 25: S1 "40.00", S2 "35.00", Others
    /// "25.00".
    /// </summary>
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    [WebMethod(EnableSession = true)]
    public string getStatewiseSale(string strMonth, string Region)
    {
        int count = 0;
        List<MothlySales> monthWiseDetails = new List<MothlySales>();
        CalculatePercentageOfSales CP = new CalculatePercentageOfSales();
        DataTable dtFinalBack = returnFinalData(strMonth, Region, "");
        rowCount = dtFinalBack.Rows.Count;
        IList<YearMonthSales> yearMonthArray = new List<YearMonthSales>();
        List<string> levelOTop = new List<string>();

        foreach (DataRow row in dtFinalBack.Rows)
        {
            YearMonthSales YM = new YearMonthSales();
            YM.MonthName = row[0].ToString();
            YM.Level1 = row[1].ToString();
            YM.Level2 = row[2].ToString();
            YM.SKU = row[3].ToString();
            YM.SalesValue = Convert.ToDecimal(row[4]);
            yearMonthArray.Add(YM);
        }

        // All rows share strMonth, so there is at most one group, and its sum becomes the
        // denominator for every bar. With no rows it stays 0.
        var gradBuget = from x in yearMonthArray.AsEnumerable()
                        group x by new { monthName = x.MonthName }
                            into g1
                        select new { monthName = g1.Key.monthName, totalSales = g1.Sum(x => x.SalesValue) };

        foreach (var g1 in gradBuget)
        {
            CP.OutofTotalSales = Convert.ToDouble(g1.totalSales);
        }

        // Adding MonthName to the key changes nothing here, because the rows already come from a
        // single month.
        var gradSorted = from x in yearMonthArray.AsEnumerable()
                         group x by new { level2 = x.Level2, monthName = x.MonthName }
                             into g
                         select new { level2 = g.Key.level2, totalSales = g.Sum(x => x.SalesValue) };



        var sortedGrad = gradSorted.OrderByDescending(y => y.totalSales);

        graphTopNRecords = Convert.ToInt32(objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where id='GraphTopNRecords'"));


        // Keeps the first N state names in descending order. A setting that converts to 0 leaves
        // the list empty, so every state in the region becomes "Others".
        foreach (var vSorted in sortedGrad)
        {

            if (count < graphTopNRecords)
            {
                levelOTop.Add(vSorted.level2);
            }
            count++;
        }

        // From here on the month comes from the value getRegionwiseSales stored, not from the
        // argument. If that key is missing, strMonth becomes null and returnFinalData filters by
        // region alone.
        strMonth = (string)Session["MothSelectedForChart"];
        #region Update global variable with 'Others'

        dtFinalBack = returnFinalData("", "", "");
        // Relabels states in every month, but only inside Region, or everywhere when Region is
        // empty. The names ranked on the earlier month are kept.
        foreach (DataRow dr in dtFinalBack.Rows)
        {
            if ((string.IsNullOrEmpty(Region) || dr["Level1"].ToString() == Region) && !levelOTop.Contains(dr["Level2"].ToString()))
            {
                dr["Level2"] = "Others";
            }
        }
        // Replaces the working table, so later SKU and line-chart calls see "Others" as a state.
        // The next getRegionwiseSales call resets it from "AtualData".
        Session["FinalData"] = dtFinalBack;

        // Binding data to graph.
        dtFinalBack = returnFinalData(strMonth, Region, "");

        IList<YearMonthSales> yearMonthArray2 = new List<YearMonthSales>();

        foreach (DataRow row in dtFinalBack.Rows)
        {
            YearMonthSales YM = new YearMonthSales();
            YM.MonthName = row[0].ToString();
            YM.Level1 = row[1].ToString();
            YM.Level2 = row[2].ToString();
            YM.SKU = row[3].ToString();
            YM.SalesValue = Convert.ToDecimal(row[4]);
            yearMonthArray2.Add(YM);
        }

        var grad2 = from x in yearMonthArray2.AsEnumerable()
                    group x by new { level2 = x.Level2, MonthName = x.MonthName }
                        into g
                    select new { level2 = g.Key.level2, totalSales = g.Sum(x => x.SalesValue) };

        // Regroups so all relabeled states add into one "Others" bar, sorted with the rest by
        // total.
        var sortedGrad2 = grad2.OrderByDescending(y => y.totalSales);

        foreach (var MG in sortedGrad2)
        {
            MothlySales YM = new MothlySales();
            YM.Region_Data = MG.level2;
            YM.sales = Convert.ToDouble(MG.totalSales);
            // PercentagePerState uses only the two numbers. The month, region and state passed
            // here do not change the result.
            YM.AcutualPercentage = PercentagePerState(strMonth, Region, YM.Region_Data, YM.sales, CP.OutofTotalSales);
            monthWiseDetails.Add(YM);
        }

        #endregion

        JavaScriptSerializer js = new JavaScriptSerializer();
        return js.Serialize(monthWiseDetails);
    }

    /// <summary>
    /// Returns the SKU bar chart for a month, optionally narrowed to a region and state. The top N
    /// SKUs by summed sales become bars with their percent of the filtered total, and the remaining
    /// SKUs are added into one "Others" bar. Example with N = 2 and SKU totals 50, 30, 15, 5: bars
    /// "50.00" and "30.00", then Others with 20 and "20.00".
    /// </summary>
    [WebMethod(EnableSession = true)]
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    public string getSKUwiseSale(string month, string Region, string state)
    {
        List<MothlySales> monthWiseDetails = new List<MothlySales>();
        DataTable dtFinalBack = returnFinalData(month, "", "");
        double skuOthers = 0;
        rowCount = dtFinalBack.Rows.Count;

        // strCriteria is still empty here, so the first clause needs no leading "and". With
        // neither Region nor state the filter stays empty and Select keeps all of the month's
        // rows.
        if (!(string.IsNullOrEmpty(Region)))
        {
            strCriteria = strCriteria + "   LEVEL1='" + Region + "'";
            if (!(string.IsNullOrEmpty(state)))
            {
                strCriteria = strCriteria + " and  Level2='" + state + "'";
            }
        }
        else
        {
            if (!(string.IsNullOrEmpty(state)))
            {
                strCriteria = strCriteria + "   Level2='" + state + "'";
            }
        }

        myQuery = myQuery + strCriteria;
        drResult = dtFinalBack.Select(strCriteria);

        IList<YearMonthSales> yearMonthArray = new List<YearMonthSales>();
        foreach (DataRow row in drResult)
        {
            YearMonthSales YM = new YearMonthSales();
            YM.MonthName = row[0].ToString();
            YM.Level1 = row[1].ToString();
            YM.Level2 = row[2].ToString();
            YM.SKU = row[3].ToString();
            YM.SalesValue = Convert.ToDecimal(row[4]);
            yearMonthArray.Add(YM);
        }
        var gradSorted = from x in yearMonthArray.AsEnumerable()
                         group x by new { SKU = x.SKU }
                             into g
                         select new { SKU = g.Key.SKU, totalSales = g.Sum(x => x.SalesValue) };



        var sortedGrad = gradSorted.OrderByDescending(y => y.totalSales);
        graphTopNRecords = Convert.ToInt32(objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where id='GraphTopNRecords'"));
        int count = 0;
        foreach (var vSorted in sortedGrad)
        {
            if (count < graphTopNRecords)
            {
                MothlySales YM = new MothlySales();
                YM.Region_Data = vSorted.SKU;
                YM.sales = Convert.ToDouble(vSorted.totalSales);
                // PercentagePerSKU refilters the working table with the same month, region and
                // state and divides by that total. It does this once per bar.
                YM.AcutualPercentage = PercentagePerSKU(month, Region, state, YM.Region_Data, YM.sales);
                monthWiseDetails.Add(YM);
            }
            else { skuOthers += Convert.ToDouble(vSorted.totalSales); }
            count++;
        }

        // skuOthers holds the sum of every SKU past the first N, so the Others bar carries their
        // combined sales and share.
        if (sortedGrad.Count() > graphTopNRecords)
        {
            MothlySales YM = new MothlySales();
            YM.Region_Data = "Others";
            YM.sales = skuOthers;
            YM.AcutualPercentage = PercentagePerSKU(month, Region, state, YM.Region_Data, YM.sales);
            monthWiseDetails.Add(YM);
        }
        JavaScriptSerializer js = new JavaScriptSerializer();
        return js.Serialize(monthWiseDetails);
    }
    /// <summary>
    /// Lists every Level2 value in the month, optionally inside one region, with its sales and its
    /// share of the filtered total. Unlike the ranked bar methods, it keeps all entries and adds no
    /// "Others".
    /// </summary>
    [WebMethod(EnableSession = true)]
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    public string getItemwiesSales(string pmonth, string region, string state)
    {
        List<MothlySales> monthWiseDetails = new List<MothlySales>();
        dtFinal = returnFinalData(pmonth, "", "");
        rowCount = dtFinal.Rows.Count;

        if (!(string.IsNullOrEmpty(region)))
        {
            // Region, when given, is the only clause, so strCriteria needs no "and". Without it
            // Select keeps every row of the month.
            strCriteria = strCriteria + "   Level1='" + region + "'";
        }
        drResult = dtFinal.Select(strCriteria);
        IList<YearMonthSales> yearMonthArray = new List<YearMonthSales>();
        foreach (DataRow row in drResult)
        {
            YearMonthSales YM = new YearMonthSales();
            YM.MonthName = row[0].ToString();
            YM.Level1 = row[1].ToString();
            YM.Level2 = row[2].ToString();
            YM.SKU = row[3].ToString();
            YM.SalesValue = Convert.ToDecimal(row[4]);
            yearMonthArray.Add(YM);
        }
        var gradSorted = from x in yearMonthArray.AsEnumerable()
                         group x by new { level2 = x.Level2 }
                             into g
                         select new { level2 = g.Key.level2, totalSales = g.Sum(x => x.SalesValue) };

        var sortedGrad = gradSorted.OrderByDescending(y => y.totalSales);

        // The sum of all groups equals the sum of all filtered rows, so the percentages add up to
        // about 100. An empty result returns an empty list.
        double totalSales = Convert.ToDouble(sortedGrad.Sum(y => y.totalSales));
        foreach (var vSorted in sortedGrad)
        {
            MothlySales YM = new MothlySales();
            YM.Region_Data = vSorted.level2;
            YM.sales = Convert.ToDouble(vSorted.totalSales);
            YM.AcutualPercentage = PercentagePerState(pmonth, region, YM.Region_Data, YM.sales, totalSales);
            monthWiseDetails.Add(YM);
        }
        JavaScriptSerializer js = new JavaScriptSerializer();
        return js.Serialize(monthWiseDetails);
    }

    /// <summary>
    /// Returns Level2 totals for the rows matching the given month, region and state, in grouping
    /// order, with each total's percent of their combined sum. The label goes into Sales_Data, not
    /// Region_Data. With no month given, each Level2 gets one entry per month.
    /// </summary>
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    [WebMethod(EnableSession = true)]
    public string saleswiseGraph(string pmonth, string pRegion, string pState)
    {
        List<MothlySales> monthWiseDetails = new List<MothlySales>();

        dtFinal = returnFinalData(pmonth, pRegion, pState);
        rowCount = dtFinal.Rows.Count;
        IList<YearMonthSales> yearMonthArray = new List<YearMonthSales>();
        foreach (DataRow row in dtFinal.Rows)
        {
            YearMonthSales YM = new YearMonthSales();
            YM.MonthName = row[0].ToString();
            YM.Level1 = row[1].ToString();
            YM.Level2 = row[2].ToString();
            YM.SKU = row[3].ToString();
            YM.SalesValue = Convert.ToDecimal(row[4]);
            yearMonthArray.Add(YM);
        }
        var gradSorted = from x in yearMonthArray.AsEnumerable()
                         group x by new { level2 = x.Level2, MonthName = x.MonthName }
                             into g
                         select new { level2 = g.Key.level2, totalSales = g.Sum(x => x.SalesValue) };

        double totalSales = Convert.ToDouble(gradSorted.Sum(y => y.totalSales));
        foreach (var vSorted in gradSorted)
        {
            MothlySales YM = new MothlySales();
            YM.Sales_Data = vSorted.level2;
            YM.sales = Convert.ToDouble(vSorted.totalSales);
            YM.AcutualPercentage = PercentagePerState(pmonth, pRegion, YM.Sales_Data, YM.sales, totalSales);
            monthWiseDetails.Add(YM);
        }
        JavaScriptSerializer js = new JavaScriptSerializer();
        return js.Serialize(monthWiseDetails);
    }

    /// <summary>
    /// Returns SalesPerLevelOneSelected as a percent of TotalSalesValue with two decimals in the
    /// current culture. Both branches compute the same value, so Month, Region and State do not
    /// affect the result. Example: 25 of 200 gives 12.5, returned as "12.50". A TotalSalesValue of
    /// 0 makes the double division give NaN or infinity, which is returned as that text. It is also
    /// exposed as a web method.
    /// </summary>
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    [WebMethod(EnableSession = true)]
    public string PercentagePerState(string Month, string Region, string State, double SalesPerLevelOneSelected, double TotalSalesValue)
    {
        double AcutualPercentage = 0;
        CalculatePercentageOfSales CP = new CalculatePercentageOfSales();
        string strCriteria = string.Empty;
        DataTable dtFilteredBack = new DataTable();
        strCriteria = "MonthName='" + Month + "'";

        if (State != "")
        {
            CP.AcutualPercentage = (SalesPerLevelOneSelected / TotalSalesValue) * 100;
            AcutualPercentage = CP.AcutualPercentage;
            return AcutualPercentage.ToString("F");
        }
        else
        {
            CP.AcutualPercentage = (SalesPerLevelOneSelected / TotalSalesValue) * 100;
            AcutualPercentage = CP.AcutualPercentage;
            return AcutualPercentage.ToString("F");
        }
    }

    /// <summary>
    /// Returns SalesPerAreaSelected as a percent of all sales in the working-table rows matching
    /// Month, Region and State, formatted with two decimals. The SKU argument does not enter the
    /// calculation. Example: 30 of a filtered total of 120 gives "25.00". A zero total gives NaN or
    /// infinity as text.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public string PercentagePerSKU(string Month, string Region, string State, string SKU, double SalesPerAreaSelected)
    {
        double TotalSalesPerArea = 0;
        double PercentagePerSKU = 0;
        // Each call filters the session table again, so getSKUwiseSale repeats this filter once
        // per bar.
        DataTable dtFilteredBack = returnFinalData(Month, Region, State);
        rowCount = dtFilteredBack.Rows.Count;
        string finPercentage = "";
        using (OdbcConnection OdbcCon = new OdbcConnection(constr))
        {
            IList<YearMonthSales> yearMonthArray = new List<YearMonthSales>();
            foreach (DataRow row in dtFilteredBack.Rows)
            {
                YearMonthSales YM = new YearMonthSales();
                YM.MonthName = row[0].ToString();
                YM.Level1 = row[1].ToString();
                YM.Level2 = row[2].ToString();
                YM.SKU = row[3].ToString();
                YM.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArray.Add(YM);
            }

            // Grouping by the sales value itself and then adding every group's sum gives the plain
            // total of SalesValue over the filtered rows. For example, rows 10, 10 and 5 form
            // groups of 20 and 5, for a total of 25.
            var gradSorted = from x in yearMonthArray.AsEnumerable()
                             group x by new { SKU = x.SalesValue }
                                 into g
                             select new { SKU = g.Sum(x => x.SalesValue) };
            List<double> total = new List<double>();
            foreach (var vSorted in gradSorted)
            {
                TotalSalesPerArea = Convert.ToDouble(vSorted.SKU);
                total.Add(TotalSalesPerArea);
            }

            TotalSalesPerArea = total.Sum(num => num);
            PercentagePerSKU = SalesPerAreaSelected / TotalSalesPerArea * 100;
            finPercentage = PercentagePerSKU.ToString("F");
            return finPercentage;
        }

    }
    /// <summary>
    /// Returns the monthly sales series for one state in one region across every month. When State
    /// is "Others" in any letter case, it returns the combined series of the region's states
    /// outside the top N. State must not be null because ToUpper is called on it.
    /// </summary>
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    [WebMethod(EnableSession = true)]
    public string getStatesinRegionforLinegraph(string State, string Region)
    {
        List<LineChartCreation> entityArray = new List<LineChartCreation>();
        List<LineChartCreation> btbPlan = new List<LineChartCreation>();
        IList<YearMonthSales> yearMonthArray = new List<YearMonthSales>();
        DataTable MonthlySalesLocal = returnFinalData("", Region, State);
        if (State.ToUpper() != "OTHERS")
        {
            foreach (DataRow row in MonthlySalesLocal.Rows)
            {
                YearMonthSales YM = new YearMonthSales();
                YM.MonthName = row[0].ToString();
                YM.Level1 = row[1].ToString();
                YM.Level2 = row[2].ToString();
                YM.SKU = row[3].ToString();
                YM.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArray.Add(YM);
            }
        }
        else
        {
            // The "Others" series is rebuilt from every month of the region, not from one month.
            MonthlySalesLocal = returnFinalData("", Region, "");
            rowCount = MonthlySalesLocal.Rows.Count;
            IList<YearMonthSales> yearMonthArrayOthersRegion = new List<YearMonthSales>();
            foreach (DataRow row in MonthlySalesLocal.Rows)
            {
                YearMonthSales YM = new YearMonthSales();
                YM.MonthName = row[0].ToString();
                YM.Level1 = row[1].ToString();
                YM.Level2 = row[2].ToString();
                YM.SKU = row[3].ToString();
                YM.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArrayOthersRegion.Add(YM);
            }

            // This ranking covers all months together, while the bar charts rank a single month.
            // The states counted as "Others" here can therefore differ from those in the bar
            // chart.
            var gradSortedOthersRegion = from x in yearMonthArrayOthersRegion.AsEnumerable()
                                         group x by new { level2 = x.Level2 }
                                             into g
                                         select new { level2 = g.Key.level2, totalSales = g.Sum(x => x.SalesValue) };

            var sortedGradOtherRegion = gradSortedOthersRegion.OrderByDescending(y => y.totalSales);

            List<string> distinctLevel1 = new List<string>();
            graphTopNRecords = Convert.ToInt32(objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where id='GraphTopNRecords'"));
            int count = 0;
            foreach (var vgrad2 in sortedGradOtherRegion)
            {
                if (count < graphTopNRecords)
                {
                    distinctLevel1.Add(vgrad2.level2);
                }
                count++;
            }

            // Field<string> requires Level2 to be a string column. Rows whose state is not in the
            // top list are summed under "Others".
            DataRow[] rows = MonthlySalesLocal.AsEnumerable()
                            .Where(x => !distinctLevel1.Contains(x.Field<string>("Level2")))
                            .ToArray();

            foreach (DataRow row in rows)
            {
                YearMonthSales YM = new YearMonthSales();
                YM.MonthName = row[0].ToString();
                YM.Level1 = row[1].ToString();
                YM.Level2 = "Others";
                YM.SKU = row[3].ToString();
                YM.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArray.Add(YM);
            }

        }

        // One point per MonthName, holding that month's summed sales.
        var getrecords = from x in yearMonthArray.AsEnumerable()
                         group x by new { monthName = x.MonthName }
                             into g
                         select new { monthName = g.Key.monthName, totalSales = g.Sum(x => x.SalesValue) };

        // This order does not decide the output; the text sort on x further down does.
        var sortedRecords = getrecords.OrderByDescending(y => y.monthName);

        foreach (var vgetrecords in sortedRecords)
        {
            LineChartCreation LC = new LineChartCreation();
            LC.x = vgetrecords.monthName;
            LC.y = vgetrecords.totalSales.ToString();

            // Expects MonthName to begin with a three-letter English month abbreviation, followed
            // by one separator character and the year. A name shorter than four characters makes
            // Substring throw.
            string substr = vgetrecords.monthName;
            substr = substr.Substring(0, 3);
            string datestr = vgetrecords.monthName;
            datestr = datestr.Substring(4);
            string conStr = "new Date(" + datestr;

            substr = substr.ToUpper();

            // Months are written zero-based and two digits wide, the form the JavaScript Date
            // constructor takes. A March name becomes "new Date(" + year + ", 02, 1)". A name with
            // any other prefix keeps the raw month name as x.
            switch (substr)
            {
                case "JAN":
                    LC.x = conStr + ", 00, 1)";
                    break;
                case "FEB":
                    LC.x = conStr + ", 01, 1)";
                    break;

                case "MAR":
                    LC.x = conStr + ", 02, 1)";
                    break;

                case "APR":
                    LC.x = conStr + ", 03, 1)";
                    break;
                case "MAY":
                    LC.x = conStr + ", 04, 1)";
                    break;
                case "JUN":
                    LC.x = conStr + ", 05, 1)";
                    break;

                case "JUL":
                    LC.x = conStr + ", 06, 1)";
                    break;

                case "AUG":
                    LC.x = conStr + ", 07, 1)";
                    break;

                case "SEP":
                    LC.x = conStr + ", 08, 1)";
                    break;

                case "OCT":
                    LC.x = conStr + ", 09, 1)";
                    break;

                case "NOV":
                    LC.x = conStr + ", 10, 1)";
                    break;

                case "DEC":
                    LC.x = conStr + ", 11, 1)";
                    break;


            }

            entityArray.Add(LC);

        }
        // Sorting the text puts later points first. All x values share the same prefix and use
        // zero-padded months, so the order follows year, then month, as long as the years have the
        // same number of digits.
        var sortedRecords1 = entityArray.OrderByDescending(n => n.x);
        foreach (var z in sortedRecords1)
        {
            LineChartCreation LC = new LineChartCreation();
            LC.x = z.x;
            LC.y = z.y;
            btbPlan.Add(LC);
        }
        JavaScriptSerializer js = new JavaScriptSerializer();
        return js.Serialize(btbPlan);
    }

    /// <summary>
    /// Returns the monthly series for one SKU within a region and state across every month. When
    /// Skuitem is "Others" in any case, it returns the combined series of every SKU not in the list
    /// saved by the last getSKUNamesUnderPerticularState call. Skuitem must not be null because
    /// ToUpper is called on it.
    /// </summary>
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    [WebMethod(EnableSession = true)]
    public string getSKUinStatesperRegionforLinegraph(string Region, string State, string Skuitem)
    {
        List<LineChartCreation> entityArray = new List<LineChartCreation>();
        List<LineChartCreation> btbPlan = new List<LineChartCreation>();
        strCriteria = "";

        List<string> TopSKU = new List<string>();
        // Without a saved list TopSKU stays empty, so the "Others" series covers every SKU in the
        // region and state.
        if (Session["TopTenSKU"] != null)
        {
            TopSKU = (List<string>)Session["TopTenSKU"];
        }

        DataTable MonthlySalesLocal = returnFinalData("", Region, State);
        rowCount = MonthlySalesLocal.Rows.Count;

        DataRow[] drResult = MonthlySalesLocal.Select(strCriteria);

        IList<YearMonthSales> yearMonthArray = new List<YearMonthSales>();

        if (Skuitem.ToUpper() != "OTHERS")
        {
            // An empty Skuitem leaves the filter empty, so the series then sums every SKU in the
            // region and state.
            if (!(string.IsNullOrEmpty(Skuitem)))
            {
                strCriteria = " SKU='" + Skuitem + "'";
            }
            drResult = MonthlySalesLocal.Select(strCriteria);
            foreach (DataRow row in drResult)
            {
                YearMonthSales YM = new YearMonthSales();
                YM.MonthName = row[0].ToString();
                YM.Level1 = row[1].ToString();
                YM.Level2 = row[2].ToString();
                YM.SKU = row[3].ToString();
                YM.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArray.Add(YM);
            }
        }
        else
        {

            strCriteria = "";

            // Field<string> requires SKU to be a string column. The saved list also holds the
            // label "Others", which only matters if a real SKU has that name.
            DataRow[] rows = MonthlySalesLocal.AsEnumerable()
                            .Where(x => !TopSKU.Contains(x.Field<string>("SKU")))
                            .ToArray();

            foreach (DataRow row in rows)
            {
                YearMonthSales YM = new YearMonthSales();
                YM.MonthName = row[0].ToString();
                YM.Level1 = row[1].ToString();
                YM.Level2 = row[2].ToString();
                YM.SKU = "Others";
                YM.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArray.Add(YM);
            }

        }

        var getrecords = from x in yearMonthArray.AsEnumerable()
                         group x by new { monthName = x.MonthName }
                             into g
                         select new { monthName = g.Key.monthName, totalSales = g.Sum(x => x.SalesValue) };

        var sortedRecords = getrecords.OrderByDescending(y => y.monthName);

        foreach (var vgetrecords in sortedRecords)
        {
            LineChartCreation LC = new LineChartCreation();
            LC.x = vgetrecords.monthName;
            LC.y = vgetrecords.totalSales.ToString();

            // Same month-to-Date formatting as getStatesinRegionforLinegraph: MonthName needs at
            // least four characters, and an unknown prefix leaves the raw name.
            string substr = vgetrecords.monthName;
            substr = substr.Substring(0, 3);
            string datestr = vgetrecords.monthName;
            datestr = datestr.Substring(4);
            string conStr = "new Date(" + datestr;

            substr = substr.ToUpper();

            switch (substr)
            {
                case "JAN":
                    LC.x = conStr + ", 00, 1)";
                    break;
                case "FEB":
                    LC.x = conStr + ", 01, 1)";
                    break;

                case "MAR":
                    LC.x = conStr + ", 02, 1)";
                    break;

                case "APR":
                    LC.x = conStr + ", 03, 1)";
                    break;
                case "MAY":
                    LC.x = conStr + ", 04, 1)";
                    break;
                case "JUN":
                    LC.x = conStr + ", 05, 1)";
                    break;

                case "JUL":
                    LC.x = conStr + ", 06, 1)";
                    break;

                case "AUG":
                    LC.x = conStr + ", 07, 1)";
                    break;

                case "SEP":
                    LC.x = conStr + ", 08, 1)";
                    break;

                case "OCT":
                    LC.x = conStr + ", 09, 1)";
                    break;

                case "NOV":
                    LC.x = conStr + ", 10, 1)";
                    break;

                case "DEC":
                    LC.x = conStr + ", 11, 1)";
                    break;


            }



            entityArray.Add(LC);

        }
        // The final order is this text sort of x, later points first.
        var sortedRecords1 = entityArray.OrderByDescending(n => n.x);
        foreach (var z in sortedRecords1)
        {
            LineChartCreation LC = new LineChartCreation();
            LC.x = z.x;
            LC.y = z.y;
            btbPlan.Add(LC);
        }
        JavaScriptSerializer js = new JavaScriptSerializer();
        return js.Serialize(btbPlan);
    }

    /// <summary>
    /// Returns the monthly sales series for one region across every month. When Region is "Others"
    /// in any case, it returns the rows of regions outside the top N ranked on Month's sales.
    /// Region must not be null because ToUpper is called on it.
    /// </summary>
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    [WebMethod(EnableSession = true)]
    public string GetRegionLineChartJSON(string Region, string Month)
    {
        string conStr = string.Empty;
        List<string> entityArray = new List<string>();
        List<LineChartCreation> entityArray2 = new List<LineChartCreation>();
        List<LineChartCreation> btbPlan = new List<LineChartCreation>();
        IList<YearMonthSales> yearMonthArray = new List<YearMonthSales>();

        if (Region.ToUpper() != "OTHERS")
        {
            DataTable dtFilteredBack_linechart = returnFinalData("", Region, "");
            foreach (DataRow row in dtFilteredBack_linechart.Rows)
            {
                YearMonthSales YM = new YearMonthSales();
                YM.MonthName = row[0].ToString();
                YM.Level1 = row[1].ToString();
                YM.Level2 = row[2].ToString();
                YM.SKU = row[3].ToString();
                YM.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArray.Add(YM);
            }
        }
        else
        {
            strCriteria = "";
            List<MothlySales> monthWiseDetails = new List<MothlySales>();
            IList<YearMonthSales> yearMonthArray2 = new List<YearMonthSales>();

            // In the "Others" branch the rows are limited to Month, or cover every month when
            // Month is empty. The top N regions are ranked on those same rows.
            DataTable dtFinalBack = returnFinalData(Month, "", "");

            foreach (DataRow row in dtFinalBack.Rows)
            {
                YearMonthSales YM2 = new YearMonthSales();
                YM2.MonthName = row[0].ToString();
                YM2.Level1 = row[1].ToString();
                YM2.Level2 = row[2].ToString();
                YM2.SKU = row[3].ToString();
                YM2.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArray2.Add(YM2);
            }

            var grad2 = from x in yearMonthArray2.AsEnumerable()
                        group x by new { level1 = x.Level1 }
                            into g
                        select new { level1 = g.Key.level1, totalSales = g.Sum(x => x.SalesValue) };

            var sortedGrad2 = grad2.OrderByDescending(y => y.totalSales);
            graphTopNRecords = Convert.ToInt32(objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where id='GraphTopNRecords'"));
            List<string> distinctLevel1 = new List<string>();
            int count = 0;
            foreach (var vgrad2 in sortedGrad2)
            {
                if (count < graphTopNRecords)
                {
                    distinctLevel1.Add(vgrad2.level1);
                }
                count++;
            }


            // Every row left after removing the top regions counts toward "Others". Rows the
            // working table already labels "Others" from getRegionwiseSales are included here
            // unless "Others" itself ranks in the top N.
            DataRow[] rows = dtFinalBack.AsEnumerable()
                            .Where(x => !distinctLevel1.Contains(x.Field<string>("Level1")))
                            .ToArray();


            foreach (DataRow row in rows)
            {
                YearMonthSales YM = new YearMonthSales();
                YM.MonthName = row[0].ToString();
                YM.Level1 = "Others";
                YM.Level2 = row[2].ToString();
                YM.SKU = row[3].ToString();
                YM.SalesValue = Convert.ToDecimal(row[4]);
                yearMonthArray.Add(YM);
            }

        }

        var getrecords = from x in yearMonthArray.AsEnumerable()
                         group x by new { monthName = x.MonthName }
                             into g
                         select new { monthName = g.Key.monthName, totalSales = g.Sum(x => x.SalesValue) };

        var sortedRecords = getrecords.OrderByDescending(y => y.monthName);

        foreach (var vgetrecords in sortedRecords)
        {
            LineChartCreation LC = new LineChartCreation();
            LC.x = vgetrecords.monthName;
            LC.y = vgetrecords.totalSales.ToString();
            // Same month-to-Date formatting as the other line-chart methods; names shorter than
            // four characters make Substring throw.
            string substr = vgetrecords.monthName;
            substr = substr.Substring(0, 3);
            string datestr = vgetrecords.monthName;
            datestr = datestr.Substring(4);
            conStr = "new Date(" + datestr;
            substr = substr.ToUpper();
            switch (substr)
            {
                case "JAN":
                    LC.x = conStr + ", 00, 1)";
                    break;
                case "FEB":
                    LC.x = conStr + ", 01, 1)";
                    break;

                case "MAR":
                    LC.x = conStr + ", 02, 1)";
                    break;

                case "APR":
                    LC.x = conStr + ", 03, 1)";
                    break;
                case "MAY":
                    LC.x = conStr + ", 04, 1)";
                    break;
                case "JUN":
                    LC.x = conStr + ", 05, 1)";
                    break;

                case "JUL":
                    LC.x = conStr + ", 06, 1)";
                    break;

                case "AUG":
                    LC.x = conStr + ", 07, 1)";
                    break;

                case "SEP":
                    LC.x = conStr + ", 08, 1)";
                    break;

                case "OCT":
                    LC.x = conStr + ", 09, 1)";
                    break;

                case "NOV":
                    LC.x = conStr + ", 10, 1)";
                    break;

                case "DEC":
                    LC.x = conStr + ", 11, 1)";
                    break;


            }



            entityArray2.Add(LC);

        }
        // The final order comes from this text sort of x, later points first.
        var sortedRecords1 = entityArray2.OrderByDescending(n => n.x);
        foreach (var z in sortedRecords1)
        {
            LineChartCreation LC = new LineChartCreation();
            LC.x = z.x;
            LC.y = z.y;
            btbPlan.Add(LC);
        }
        JavaScriptSerializer js = new JavaScriptSerializer();
        return js.Serialize(btbPlan);
    }
    /// <summary>
    /// Returns the region's sales summed per month for the rows matching Month and Region, in the
    /// same point format as the line charts. With Month given the result is at most one point; with
    /// Month empty it has one point per month. Region and Month follow returnFinalData's rule that
    /// an empty value drops its clause.
    /// </summary>
    [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
    [WebMethod(EnableSession = true)]
    public string GetRegionChartJSON(string Region, string Month)
    {
        string conStr = string.Empty;
        IList<YearMonthSales> yearMonthArray = new List<YearMonthSales>();
        DataTable dtFilteredBack_linechart = returnFinalData(Month, Region, "");
        List<LineChartCreation> entityArray = new List<LineChartCreation>();
        List<LineChartCreation> btbPlan = new List<LineChartCreation>();
        foreach (DataRow row in dtFilteredBack_linechart.Rows)
        {
            YearMonthSales YM = new YearMonthSales();
            YM.MonthName = row[0].ToString();
            YM.Level1 = row[1].ToString();
            YM.Level2 = row[2].ToString();
            YM.SKU = row[3].ToString();
            YM.SalesValue = Convert.ToDecimal(row[4]);
            yearMonthArray.Add(YM);
        }
        var getrecords = from x in yearMonthArray.AsEnumerable()
                         group x by new { monthName = x.MonthName }
                             into g
                         select new { monthName = g.Key.monthName, totalSales = g.Sum(x => x.SalesValue) };

        var sortedRecords = getrecords.OrderByDescending(y => y.monthName);

        foreach (var vgetrecords in sortedRecords)
        {
            LineChartCreation LC = new LineChartCreation();
            LC.x = vgetrecords.monthName;
            LC.y = vgetrecords.totalSales.ToString();
            string substr = vgetrecords.monthName;
            substr = substr.Substring(0, 3);
            string datestr = vgetrecords.monthName;
            datestr = datestr.Substring(4);
            conStr = "new Date(" + datestr;
            substr = substr.ToUpper();
            switch (substr)
            {
                case "JAN":
                    LC.x = conStr + ", 00, 1)";
                    break;
                case "FEB":
                    LC.x = conStr + ", 01, 1)";
                    break;

                case "MAR":
                    LC.x = conStr + ", 02, 1)";
                    break;

                case "APR":
                    LC.x = conStr + ", 03, 1)";
                    break;
                case "MAY":
                    LC.x = conStr + ", 04, 1)";
                    break;
                case "JUN":
                    LC.x = conStr + ", 05, 1)";
                    break;

                case "JUL":
                    LC.x = conStr + ", 06, 1)";
                    break;

                case "AUG":
                    LC.x = conStr + ", 07, 1)";
                    break;

                case "SEP":
                    LC.x = conStr + ", 08, 1)";
                    break;

                case "OCT":
                    LC.x = conStr + ", 09, 1)";
                    break;

                case "NOV":
                    LC.x = conStr + ", 10, 1)";
                    break;

                case "DEC":
                    LC.x = conStr + ", 11, 1)";
                    break;


            }


            entityArray.Add(LC);

        }
        var sortedRecords1 = entityArray.OrderByDescending(n => n.x);
        foreach (var z in sortedRecords1)
        {
            LineChartCreation LC = new LineChartCreation();
            LC.x = z.x;
            LC.y = z.y;
            btbPlan.Add(LC);
        }
        JavaScriptSerializer js = new JavaScriptSerializer();
        return js.Serialize(btbPlan);

    }


    /// <summary>
    /// One chart point as written by JavaScriptSerializer. x holds JavaScript Date constructor text
    /// or the raw month name; y holds the summed sales as text formatted in the current culture.
    /// </summary>
    public class LineChartCreation
    {
        public string x { get; set; }
        public string y { get; set; }


    }

    /// <summary>
    /// One name in the state legend returned by getStateNamesUnderPerticularRegion, serialized as
    /// an object with a StateName property.
    /// </summary>
    public class ArrayofStates
    {
        public string StateName { get; set; }

    }

    /// <summary>
    /// An SKU name with its summed sales as double. It is used to sort SKUs by value before the
    /// names are copied into ArrayofSKU.
    /// </summary>
    public class ArrayofSatatesAndSKU
    {
        public string StatewiseSKUName { get; set; }
        public double SalesValue { get; set; }
    }
    /// <summary>
    /// Name-only entry in the SKU legend. Its last entry may be "Others" when more SKUs existed
    /// than N.
    /// </summary>
    public class ArrayofSKU
    {
        public string StatewiseSKUName { get; set; }

    }
    /// <summary>
    /// One bar of a bar chart. The label is in Region_Data, except in saleswiseGraph, which sets
    /// Sales_Data; sales is the group total.
    /// </summary>
    public class MothlySales
    {
        public string Sales_Data { get; set; }
        /// <summary>
        /// A public field, which JavaScriptSerializer writes alongside the properties. It holds the
        /// two-decimal text returned by PercentagePerState or PercentagePerSKU.
        /// </summary>
        public string AcutualPercentage = "";
        public string Region_Data { get; set; }
        public double sales { get; set; }
        public double OutofTotalSales { get; set; }
    }


    /// <summary>
    /// OutofTotalSales holds a method's period total, the denominator shared by that method's
    /// percentage calls. AcutualPercentage is a scratch value inside PercentagePerState.
    /// </summary>
    public class CalculatePercentageOfSales
    {
        public string state_name { get; set; }
        public double sales { get; set; }
        public double OutofTotalSales { get; set; }
        public double AcutualPercentage;
    }

    /// <summary>
    /// Typed copy of one data row. Each method fills it from columns 0 to 4, so the table must list
    /// MonthName, Level1, Level2, SKU and SalesValue in that order. SalesValue stays decimal until
    /// a group sum is turned into double.
    /// </summary>
    public class YearMonthSales
    {
        public string MonthName { get; set; }
        public string Level1 { get; set; }

        public string Level2 { get; set; }
        public string SKU { get; set; }
        public decimal SalesValue { get; set; }
    }

}
