using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace CLImport
{
    /// <summary>
    /// Written from its callers (the import post process, ShowChart): draws the dashboard charts from the DASHBOARD
    /// rows (SerialNo 0 the graph type, 1 the title, then the items: Data and Value) as GIFs in the folder of
    /// settings DASHBOARDPATH. Drawing charts is a renderer's job: this draws a plain bar chart.
    /// </summary>
    public class DashBoard
    {
        private string mode;

        /// <summary>mode: "DashBoardThumbNail" (the welcome screen's images) or "ShowSingleGraph" (ShowChart's chosen items).</summary>
        public DashBoard(string mode)
        {
            this.mode = mode;
        }

        /// <summary>
        /// DashBoardThumbNail: every dashboard report (of userId and reportId when given) as USER-REPORT.gif.
        /// ShowSingleGraph: the items of userId's report reportId whose SerialNo is in the comma list items, as
        /// USER-REPORT-Temp.gif.
        /// </summary>
        public void GenerateCharts(string userId, string reportId, string items)
        {
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string path = new GenClass().ReturnScaler(connectionString, "select Name from settings where id='DASHBOARDPATH'");
            OdbcDataAdapter da = new OdbcDataAdapter("select UserId, ReportId, SerialNo, Data, Value from DASHBOARD where (? = '' or UserId = ?) and (? = '' or ReportId = ?) order by UserId, ReportId, SerialNo", connectionString);
            da.SelectCommand.Parameters.AddWithValue("@U1", userId);
            da.SelectCommand.Parameters.AddWithValue("@U2", userId);
            da.SelectCommand.Parameters.AddWithValue("@R1", reportId);
            da.SelectCommand.Parameters.AddWithValue("@R2", reportId);
            DataTable rows = new DataTable();
            da.Fill(rows);
            bool single = mode == "ShowSingleGraph";
            List<string> chosen = new List<string>(items.Split(','));
            foreach (DataRow report in rows.DefaultView.ToTable(true, "UserId", "ReportId").Rows)
            {
                string title = "";
                List<KeyValuePair<string, decimal>> bars = new List<KeyValuePair<string, decimal>>();
                foreach (DataRow row in rows.Select("UserId = '" + report["UserId"].ToString().Replace("'", "''") + "' and ReportId = '" + report["ReportId"].ToString().Replace("'", "''") + "'", "SerialNo"))
                {
                    int serialNo = Convert.ToInt32(row["SerialNo"]);
                    if (serialNo == 1)
                    {
                        title = row["Data"].ToString();
                    }
                    else if (serialNo > 1 && (!single || chosen.Contains(serialNo.ToString())))
                    {
                        bars.Add(new KeyValuePair<string, decimal>(row["Data"].ToString(), row["Value"] == DBNull.Value ? 0 : Convert.ToDecimal(row["Value"])));
                    }
                }
                using (FileStream file = File.Create(path + report["UserId"] + "-" + report["ReportId"] + (single ? "-Temp" : "") + ".gif"))
                {
                    DrawBars(title, bars).Save(file, ImageFormat.Gif);
                }
            }
        }

        /// <summary>The favourite report whose chart is drawn (277's AddFavouriteReport sets it before each user's chart).</summary>
        public string FavouriteID;

        /// <summary>
        /// The chart's rows as DataSetToChart leaves them, as the DASHBOARD rows take them: row 0 the graph type, row 1
        /// the title, then an item a row (column 0 its label, column 1 its value).
        /// </summary>
        public string[,] strDataValue;

        /// <summary>
        /// Written from its caller (277's AddFavouriteReport, a report's chart): the rows of the report's table as chart
        /// items, labelled by the column of the row control (the first column when it has none) and valued by the last
        /// column; drawn as USER-chart.gif in the DASHBOARDPATH folder.
        /// </summary>
        public void DataSetToChart(DataSet ds, string graphType, string title, string userId, string rowControl, string extra)
        {
            DataTable table = ds.Tables[0];
            int label = table.Columns.Contains(rowControl) ? table.Columns.IndexOf(rowControl) : 0;
            strDataValue = new string[table.Rows.Count + 2, 2];
            strDataValue[0, 0] = graphType;
            strDataValue[1, 0] = title;
            List<KeyValuePair<string, decimal>> bars = new List<KeyValuePair<string, decimal>>();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                object value = table.Rows[i][table.Columns.Count - 1];
                decimal number;
                strDataValue[i + 2, 0] = table.Rows[i][label].ToString();
                strDataValue[i + 2, 1] = decimal.TryParse(value.ToString(), out number) ? number.ToString() : "0";
                bars.Add(new KeyValuePair<string, decimal>(strDataValue[i + 2, 0], number));
            }
            string path = new GenClass().ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id='DASHBOARDPATH'");
            using (FileStream file = File.Create(path + userId + "-chart.gif"))
            {
                DrawBars(title, bars).Save(file, ImageFormat.Gif);
            }
        }

        private static Bitmap DrawBars(string title, List<KeyValuePair<string, decimal>> bars)
        {
            int width = Math.Max(350, 40 + 70 * bars.Count), height = 260, baseLine = 220;
            decimal max = 0;
            foreach (KeyValuePair<string, decimal> bar in bars)
            {
                max = Math.Max(max, bar.Value);
            }
            Bitmap image = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8))
            {
                g.Clear(Color.White);
                g.DrawString(title, font, Brushes.Black, 10, 5);
                int x = 30;
                foreach (KeyValuePair<string, decimal> bar in bars)
                {
                    int h = max > 0 ? (int)(bar.Value / max * 170) : 0;
                    g.FillRectangle(Brushes.SteelBlue, x, baseLine - h, 50, h);
                    g.DrawString(bar.Value.ToString(), font, Brushes.Black, x, baseLine - h - 14);
                    g.DrawString(bar.Key, font, Brushes.Black, x, baseLine + 4);
                    x += 70;
                }
                g.DrawLine(Pens.Black, 20, baseLine, width - 10, baseLine);
            }
            return image;
        }
    }
}
