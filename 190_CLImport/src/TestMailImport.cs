using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CLImport
{
    /// <summary>
    /// Runs a favourite (FAVOURITEREPORT) or recent (RecentReport) report of a user for a period and
    /// keeps the result for the dashboard screens (DataGrid1 for one table, DataGrid2 for several,
    /// rptTitle, colGrpTemp), gives the period dates of the period options, and writes the log.
    /// </summary>
    public partial class TestMailImport
    {
        public DataTable DataGrid1;
        public DataSet DataGrid2;
        public string rptTitle = "";
        public string colGrpTemp = "";
        public string pubReportId = "";
        public string isDivision = "";
        // 260's NewWelcomeFavourite: the item type chosen at login, and the criteria engine's filter
        // (" and PItem.itemId in ('..')" ...) quoted for a literal (isCriteria) and as it is (isCriteriaSingle).
        public string isDivisionSingle = "", isCriteria = "", isCriteriaSingle = "";
        public string currentMonthFromDate = "", currentMonthToDate = "", currentYearFromDate = "", currentYearToDate = "";
        public string PreviousFromMonth = "", PreviousToMonth = "", PreviousFromYear = "", PreviousToYear = "";
        public string CurrentWeekFrom = "", CurrentWeekTo = "", PreviousWeekFrom = "", PreviousWeekTo = "";
        // Made on first use: Export itself holds a TestMailImport.
        private Export exp;

        /// <summary>Appends to the same daily log as Export (settings IMPORTPATH + \Log\).</summary>
        public void WriteToLog(string FunctionName, string message)
        {
            if (exp == null)
            {
                exp = new Export();
            }
            exp.WriteToLog(FunctionName, message);
        }

        /// <summary>
        /// Runs favourite report reportId. selection is the period option: 0 current month,
        /// 1 current year, 2 previous month, 3 previous year, 4 last nDays days, 5 current week,
        /// 6 previous week, 7 fromDate to toDate up to day nDays of the month, 8 fromDate to toDate
        /// (7 and 8 keep the saved dates when fromDate or toDate is empty).
        /// </summary>
        public void processData(string outputType, string userId, string reportId, int selection, string nDays, string fromDate, string toDate)
        {
            runReport("select ReportTitle, Criteria from FAVOURITEREPORT where Id = ?", userId, reportId, selection, nDays, fromDate, toDate);
        }

        /// <summary>As processData, for the recent report reportId.</summary>
        public void processDataRecent(string outputType, string userId, string reportId, int selection, string nDays, string fromDate, string toDate)
        {
            runReport("select ReportTitle, Criteria from RecentReport where Id = ?", userId, reportId, selection, nDays, fromDate, toDate);
        }

        /// <summary>
        /// The saved criteria is the sales analysis selection ("ROW:.. COL:.. WHERE:.. ORDER:.. ..."):
        /// its WHERE gets the period's dates, is stored in STOREDPROCEDUREWHERECLAUSE and
        /// prSalesAnalysis runs with the other values, as the sales analysis screen runs it.
        /// </summary>
        private void runReport(string query, string userId, string reportId, int selection, string nDays, string fromDate, string toDate)
        {
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection conn = new OdbcConnection(connectionString);
            try
            {
                conn.Open();
                DataTable report = new DataTable();
                OdbcDataAdapter da = new OdbcDataAdapter(query, conn);
                da.SelectCommand.Parameters.AddWithValue("@Id", reportId);
                da.Fill(report);
                rptTitle = report.Rows[0]["ReportTitle"].ToString();

                string[] parts = Regex.Split(report.Rows[0]["Criteria"].ToString(), "(ROW|COL|WHERE|ORDERBY|ORDER|HAVING|DATA|INVTP|TOPCLAUSE|SUBTOTAL|VALUEQTY|SALESMAN|TRANSFER|ACTIVE|ADDDETAILS|INCLUDEVALIDATION|INCLUDEPROMOTION|SALEDATAFOR|DATABASE):");
                Dictionary<string, string> tag = new Dictionary<string, string>();
                for (int i = 1; i + 1 < parts.Length; i += 2)
                {
                    tag[parts[i]] = parts[i + 1].Trim();
                }
                if (!tag.ContainsKey("ROW"))
                {
                    WriteToLog("TestMailImport, runReport", "Report " + reportId + " has no sales analysis criteria");
                    return;
                }
                Func<string, string> tagValue = k => tag.ContainsKey(k) ? tag[k] : "";

                string where = tagValue("WHERE");
                string from = fromDate, to = toDate;
                switch (selection)
                {
                    case 0: getCurrentMonth(); from = currentMonthFromDate; to = currentMonthToDate; break;
                    case 1: getCurrentYear(); from = currentYearFromDate; to = currentYearToDate; break;
                    case 2: getPreviousMonth(); from = PreviousFromMonth; to = PreviousToMonth; break;
                    case 3: getPreviousYear(); from = PreviousFromYear; to = PreviousToYear; break;
                    case 4:
                        if (string.IsNullOrEmpty(nDays))
                        {
                            nDays = Regex.Match(where, @"\{frndt,\s*-?(\d+)").Groups[1].Value;
                        }
                        from = formatDate(DateTime.Today.AddDays(-int.Parse(nDays)));
                        to = formatDate(DateTime.Today);
                        break;
                    case 5: getCurrentWeek(); from = CurrentWeekFrom; to = CurrentWeekTo; break;
                    case 6: getPreviousWeek(); from = PreviousWeekFrom; to = PreviousWeekTo; break;
                }
                if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(to))
                {
                    // A date placeholder ({frmn}, {frndt,-7 } ...) or a saved "date" after VoucherDate/ChalanDate.
                    where = Regex.Replace(where, @"((?:VoucherDate|ChalanDate)\s*>=\s*)(""[^""]*""|\{[^}]*\})", "${1}\"" + from + "\"", RegexOptions.IgnoreCase);
                    where = Regex.Replace(where, @"((?:VoucherDate|ChalanDate)\s*<=\s*)(""[^""]*""|\{[^}]*\})", "${1}\"" + to + "\"", RegexOptions.IgnoreCase);
                    if (selection < 7)
                    {
                        rptTitle = rptTitle + " For " + from + " To " + to;
                    }
                }
                if (selection == 7 && !string.IsNullOrEmpty(nDays))
                {
                    where = Regex.Replace(where, @"(day\(voucherdate\)\s*<=\s*)\d+", "${1}" + int.Parse(nDays), RegexOptions.IgnoreCase);
                }

                where = where + isCriteriaSingle;

                GenClass gen = new GenClass();
                string whereId = userId + DateTime.Now.ToString("yyyyMMMddhhmmss");
                gen.InsertTimeStamp(connectionString, whereId, where);
                string includePromotion = gen.ReturnScaler(connectionString, "select Name from SETTINGS where Id= 'IncludePromotionTrue'");

                OdbcCommand cmd = new OdbcCommand("exec prSalesAnalysis ?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?", conn);
                cmd.CommandTimeout = 0;
                tag["WHEREID"] = whereId;
                tag["USERID"] = userId;
                foreach (string k in new string[] { "ROW", "COL", "WHEREID", "ORDER", "HAVING", "DATA", "USERID", "INVTP", "TOPCLAUSE", "SUBTOTAL", "ORDERBY", "VALUEQTY", "SALESMAN", "TRANSFER", "ACTIVE" })
                {
                    cmd.Parameters.AddWithValue("@" + k, tagValue(k));
                }
                cmd.Parameters.AddWithValue("@ADDDETAILS", tagValue("ADDDETAILS") == "True");
                cmd.Parameters.AddWithValue("@INCLUDEVALIDATION", tagValue("INCLUDEVALIDATION") == "True");
                cmd.Parameters.AddWithValue("@INCLUDEPROMOTION", includePromotion == "" ? tagValue("INCLUDEPROMOTION") == "True" : bool.Parse(includePromotion.ToLower()));
                cmd.Parameters.AddWithValue("@SALEDATAFOR", tagValue("SALEDATAFOR"));
                cmd.Parameters.AddWithValue("@FROMRPT", tagValue("DATABASE") == "1");
                cmd.Parameters.AddWithValue("@AREAFILTERIDS", "");

                DataSet ds = new DataSet();
                new OdbcDataAdapter(cmd).Fill(ds);
                if (ds.Tables.Count > 0)
                {
                    gen.RemoveUnwantedCharacterInReports(connectionString, ds);
                }
                colGrpTemp = tagValue("COL");
                if (ds.Tables.Count > 1)
                {
                    DataGrid2 = ds;
                }
                else if (ds.Tables.Count == 1)
                {
                    DataGrid1 = ds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                WriteToLog("TestMailImport, runReport (" + reportId + ")", ex.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        public void getCurrentMonth()
        {
            DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            currentMonthFromDate = formatDate(first);
            currentMonthToDate = formatDate(first.AddMonths(1).AddDays(-1));
        }

        public void getPreviousMonth()
        {
            DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
            PreviousFromMonth = formatDate(first);
            PreviousToMonth = formatDate(first.AddMonths(1).AddDays(-1));
        }

        /// <summary>The financial year starts in the month of settings FIRSTMONTH (1-12).</summary>
        public void getCurrentYear()
        {
            DateTime first = yearStart();
            currentYearFromDate = formatDate(first);
            currentYearToDate = formatDate(first.AddYears(1).AddDays(-1));
        }

        public void getPreviousYear()
        {
            DateTime first = yearStart().AddYears(-1);
            PreviousFromYear = formatDate(first);
            PreviousToYear = formatDate(first.AddYears(1).AddDays(-1));
        }

        /// <summary>Weeks run Sunday to Saturday.</summary>
        public void getCurrentWeek()
        {
            DateTime first = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
            CurrentWeekFrom = formatDate(first);
            CurrentWeekTo = formatDate(first.AddDays(6));
        }

        public void getPreviousWeek()
        {
            DateTime first = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek - 7);
            PreviousWeekFrom = formatDate(first);
            PreviousWeekTo = formatDate(first.AddDays(6));
        }

        /// <summary>
        /// Queues the mail that gives a user their login and password: a Mail entry appended to PendingMail.xml in
        /// the mailer's folder (setting SAPLMAILERPATH), the queue that the mailer sends and PendingEmailxml lists.
        /// False when there is no address or the queue can't be written.
        /// </summary>
        public bool sendMailAboutPassword(string emailId, string password, string name, string login)
        {
            try
            {
                if (string.IsNullOrEmpty(emailId))
                {
                    return false;
                }
                string path = new GenClass().ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='SAPLMAILERPATH'") + "PendingMail.xml";
                XDocument queue = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("PendingMail"));
                queue.Root.Add(new XElement("Mail",
                    new XElement("ID", DateTime.Now.ToString("yyyyMMddHHmmssfff")),
                    new XElement("ScheduledDateTime", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")),
                    new XElement("MailFrom", ""),
                    new XElement("MailTo", emailId),
                    new XElement("MailCC", ""),
                    new XElement("MailBCC", ""),
                    new XElement("MailBodyFormat", "Html"),
                    new XElement("MailImportance", ""),
                    new XElement("MailSubjet", "Login details"),
                    new XElement("MailBody", "Dear " + name + ",<br/>Your login is " + login + " and your password is " + password + "."),
                    new XElement("MailAs", ""),
                    new XElement("MailAttachmentsPath", ""),
                    new XElement("SentOn", ""),
                    new XElement("ZipAttachement", "")));
                queue.Save(path);
                return true;
            }
            catch (Exception ex)
            {
                WriteToLog("TestMailImport.sendMailAboutPassword", ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Runs the favourite reports queued in the post table (PostFavouriteReportMaster, which prPostFavouriteReport
        /// fills): each row not yet executed runs its script, its result is written as an outputType sheet to settings
        /// REPORTPATH + the row's Outputfilename, and the row is marked executed with the time. The post process
        /// passes "Excel" and the other values empty.
        /// </summary>
        public void processDataUsingPostTable(string outputType, string userId, string reportId, string nDays, string fromDate, string toDate)
        {
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            GenClass gen = new GenClass();
            string reportPath = gen.ReturnScaler(connectionString, "select name from settings where id='REPORTPATH'");
            DataTable pending = new DataTable();
            new OdbcDataAdapter("select Id, script, Outputfilename from PostFavouriteReportMaster where isnull(Executed, 0) = 0 order by cdate, Id", connectionString).Fill(pending);
            foreach (DataRow row in pending.Rows)
            {
                try
                {
                    DataSet ds = new DataSet();
                    OdbcDataAdapter da = new OdbcDataAdapter(row["script"].ToString(), connectionString);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    string fileName = row["Outputfilename"].ToString();
                    Export export = new Export();
                    File.WriteAllText(reportPath + fileName, export.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], Path.GetFileNameWithoutExtension(fileName), "", "", "", ds, true, true));
                    OdbcConnection conn = new OdbcConnection(connectionString);
                    conn.Open();
                    OdbcCommand cmd = new OdbcCommand("update PostFavouriteReportMaster set Executed = 1, ExecutedOn = getdate() where Id = ?", conn);
                    cmd.Parameters.AddWithValue("@Id", row["Id"].ToString());
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    WriteToLog("TestMailImport, processDataUsingPostTable (" + row["Id"] + ")", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Fills DASHBOARD with the favourite reports that users keep on their dashboard (FavouriteReportUsers with
        /// IsDashboard set): each runs for its saved period and goes in under the user's report number (the one it
        /// had, else the next): SerialNo 0 the graph type, 1 the title, then a row a result line (its first column as
        /// Data, its last as Value); Remark holds the favourite's Id, which the welcome screen joins on.
        /// dtFav and dtFavUsers are the favourites as the mailer's files hold them; when not given, the tables are read.
        /// </summary>
        public void InsertDashBoard(DataTable dtFav, DataTable dtFavUsers)
        {
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (dtFavUsers == null)
            {
                dtFavUsers = new DataTable();
                new OdbcDataAdapter("select FavouriteId, UserId, IsDashBoard as IsDashboard, GraphType from FavouriteReportUsers", connectionString).Fill(dtFavUsers);
            }
            OdbcConnection conn = new OdbcConnection(connectionString);
            try
            {
                conn.Open();
                foreach (DataRow fav in dtFavUsers.Rows)
                {
                    string isDashboard = fav["IsDashboard"].ToString();
                    if (!isDashboard.Equals("true", StringComparison.OrdinalIgnoreCase) && isDashboard != "1")
                    {
                        continue;
                    }
                    string favId = fav["FavouriteId"].ToString(), user = fav["UserId"].ToString();
                    DataGrid1 = null;
                    DataGrid2 = null;
                    processData("Excel", user, favId, 8, "", "", "");
                    DataTable result = DataGrid1 ?? (DataGrid2 != null ? DataGrid2.Tables[0] : null);
                    if (result == null)
                    {
                        continue;
                    }
                    OdbcCommand cmd = new OdbcCommand("select isnull(max(ReportId), (select isnull(max(cast(ReportId as int)), 0) + 1 from DASHBOARD where UserId = ?)) from DASHBOARD where UserId = ? and Remark = ?", conn);
                    cmd.Parameters.AddWithValue("@U1", user);
                    cmd.Parameters.AddWithValue("@U2", user);
                    cmd.Parameters.AddWithValue("@Remark", favId);
                    string reportNo = cmd.ExecuteScalar().ToString();
                    cmd = new OdbcCommand("delete from DASHBOARD where UserId = ? and Remark = ?", conn);
                    cmd.Parameters.AddWithValue("@U", user);
                    cmd.Parameters.AddWithValue("@Remark", favId);
                    cmd.ExecuteNonQuery();
                    List<object[]> items = new List<object[]>();
                    items.Add(new object[] { fav["GraphType"].ToString(), 0m });
                    items.Add(new object[] { rptTitle, 0m });
                    foreach (DataRow line in result.Rows)
                    {
                        decimal value;
                        decimal.TryParse(line[result.Columns.Count - 1].ToString(), out value);
                        items.Add(new object[] { line[0].ToString(), value });
                    }
                    for (int serialNo = 0; serialNo < items.Count; serialNo++)
                    {
                        cmd = new OdbcCommand("insert into DASHBOARD (UserId, FavouriteId, ReportId, SerialNo, Data, Value, Remark) values (?, ?, ?, ?, ?, ?, ?)", conn);
                        cmd.Parameters.AddWithValue("@UserId", user);
                        cmd.Parameters.AddWithValue("@FavouriteId", favId);
                        cmd.Parameters.AddWithValue("@ReportId", reportNo);
                        cmd.Parameters.AddWithValue("@SerialNo", serialNo);
                        cmd.Parameters.AddWithValue("@Data", items[serialNo][0]);
                        cmd.Parameters.AddWithValue("@Value", items[serialNo][1]);
                        cmd.Parameters.AddWithValue("@Remark", favId);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// The criteria engine's area tree of each user, treeImgs\USERArea.XML: the areas of the customers of the users
        /// under them, as the favourite screens read it (an Area root, an Area1 element an area).
        /// </summary>
        public void createAreaXML()
        {
            createTreeXML("Area.XML", "Area", "Area1", "AREA");
        }

        /// <summary>As createAreaXML, the customer classes: treeImgs\USERCustClass.XML (CustomerClass, Customer1).</summary>
        public void createCustClassXML()
        {
            createTreeXML("CustClass.XML", "CustomerClass", "Customer1", "CUSTOMERCLASS");
        }

        private void createTreeXML(string fileName, string root, string element, string groupId)
        {
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            DataTable users = new DataTable();
            new OdbcDataAdapter("select Id from UserMaster", connectionString).Fill(users);
            foreach (DataRow user in users.Rows)
            {
                OdbcDataAdapter da = new OdbcDataAdapter("select Id, Name from SubGroupMaster where GroupId = ? and Id in (select SubGroupId from CustomerDetails where GroupId = ? and CustomerId in " +
                    "(select CustomerId from CustomerDivisionSalesman where UserId in (select UserCode from fnGetUserChildren(?)))) order by Name", connectionString);
                da.SelectCommand.Parameters.AddWithValue("@G1", groupId);
                da.SelectCommand.Parameters.AddWithValue("@G2", groupId);
                da.SelectCommand.Parameters.AddWithValue("@User", user["Id"].ToString());
                DataTable nodes = new DataTable();
                da.Fill(nodes);
                XElement tree = new XElement(root, new XAttribute("value", "0"));
                foreach (DataRow node in nodes.Rows)
                {
                    tree.Add(new XElement(element, new XAttribute("name", node["Name"].ToString()), new XAttribute("value", node["Id"].ToString()), new XAttribute("parentid", "0"), node["Name"].ToString()));
                }
                new XDocument(tree).Save(System.Web.HttpContext.Current.Server.MapPath("treeImgs\\" + user["Id"] + fileName));
            }
        }

        /// <summary>
        /// Writes the executive wise daily achievement (ds's first table: a row an executive and day, with Executive, Date
        /// and Achievement, as prExecutiveWiseDailyAchievementReport gives) turned into a row an executive, a column a day
        /// (dd-MMM) and a Total, as an Excel sheet to settings REPORTPATH + FileName.
        /// </summary>
        public void ExportPivoteExcelExecutiveWiseDailyAchievement(string CName, string FileName, string ReportTitle, string Control, string Criteria, DataSet ds, bool isColumnHeader, bool isSrno)
        {
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string reportPath = new GenClass().ReturnScaler(connectionString, "select name from settings where id='REPORTPATH'");
            DataTable pivot = new DataTable();
            pivot.Columns.Add("Executive");
            Dictionary<string, DataRow> rows = new Dictionary<string, DataRow>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string day = Convert.ToDateTime(row["Date"]).ToString("dd-MMM", CultureInfo.InvariantCulture);
                if (!pivot.Columns.Contains(day))
                {
                    pivot.Columns.Add(day, typeof(decimal));
                }
                string executive = row["Executive"].ToString();
                if (!rows.ContainsKey(executive))
                {
                    rows[executive] = pivot.NewRow();
                    rows[executive]["Executive"] = executive;
                    pivot.Rows.Add(rows[executive]);
                }
                rows[executive][day] = Convert.ToDecimal(row["Achievement"]);
            }
            pivot.Columns.Add("Total", typeof(decimal));
            foreach (DataRow row in pivot.Rows)
            {
                decimal total = 0;
                for (int c = 1; c < pivot.Columns.Count - 1; c++)
                {
                    total += row[c] == DBNull.Value ? 0 : (decimal)row[c];
                }
                row["Total"] = total;
            }
            DataSet output = new DataSet();
            output.Tables.Add(pivot);
            File.WriteAllText(reportPath + FileName, new Export().Export_Master_Excel(CName, ReportTitle, Control, "", Criteria, output, isColumnHeader, isSrno));
        }

        private DateTime yearStart()
        {
            int firstMonth = int.Parse(new GenClass().ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='FIRSTMONTH'"));
            DateTime today = DateTime.Today;
            return new DateTime(today.Month < firstMonth ? today.Year - 1 : today.Year, firstMonth, 1);
        }

        private static string formatDate(DateTime date)
        {
            return date.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
        }
    }
}
