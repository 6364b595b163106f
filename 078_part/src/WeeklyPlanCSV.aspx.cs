/*
 * Builds weekly plan CSV files for an executive, month and year chosen on the page, and reads
 * edited copies back into the database. The two export handlers write a file into the
 * WeeklyPlanExcel folder and then stream it to the browser as an attachment. The import handler
 * saves the uploaded file in the same folder and passes it to one of two parsers, chosen by the
 * file name prefix. Both parsers rely on the header rows the exporters write: a row holding the
 * executive id and the word "Executive", then a "MonthYear" row holding the month number and
 * "MonthName_Year". The parsers share the Date field, which both set from the MonthYear row and
 * also store in Session["DateProj"].
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Collections;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;
using System.IO;

public partial class WeeklyPlanCSV : System.Web.UI.Page
{
    /// <summary>
    /// Two separate helper instances: genObj runs the queries and objGen looks up label names.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    String strQuery = "";
    String strConn = "";
    /// <summary>
    /// strLoginId and strConn are set again on every request, postbacks included, so the button
    /// handlers see the current session's login.
    /// </summary>
    string strLoginId = "";
    /// <summary>
    /// Used only by the executive permission check in the brand import, which opens and closes it
    /// around a single scalar query.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    /// <summary>
    /// dir and fileName are scratch state for the loop that deletes an older export with the same
    /// name.
    /// </summary>
    private DirectoryInfo dir;
    private string fileName = "";
    private String subPath = "WeeklyPlanExcel";
    /// <summary>
    /// Built from the MonthYear row during an import and used in the insert statements for later
    /// rows, so that row must come before the data rows.
    /// </summary>
    private String Date = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // May be null if the session has no login; it is concatenated into the executive query
            // and later passed to the permission check.
            strLoginId = (string)Session["LoginId"];
            strConn = ConfigurationManager.AppSettings["ConnectionString"];

            // Lists are bound only on the first request, so the user's selections survive
            // postbacks through view state.
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = objGen.getLabelName("SALESMAN");
                // Drops the last character of the configured label, so a label "Brands" gives
                // "Create Brand CSV". An empty label would make Substring throw, which the catch
                // below logs, and the lists after this line would stay unbound.
                btnCreateBrandExcel.Text = "Create " + objGen.getLabelName("BRAND").Substring(0, objGen.getLabelName("BRAND").Length - 1) + " CSV";
                btnCreatePartyExcel.Text = "Create " + objGen.getLabelName("PARTY").Substring(0, objGen.getLabelName("PARTY").Length - 1) + " CSV";


                // Offers only users of type '2' that fnGetUserChildren returns for the current
                // login.
                strQuery = "select usermaster.name, usermaster.id " +
                           "from usermaster where usermaster.Type='2' " +
                            "and usermaster.id in (select usercode from fnGetUserChildren('" + strLoginId + "'))  " +
                        "order by Name";
                ddlExecutive.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlExecutive.DataTextField = "Name";
                ddlExecutive.DataValueField = "Id";
                ddlExecutive.DataBind();

                strQuery = "select distinct Year from pdate order by Year";
                ddlFinacialYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlFinacialYear.DataTextField = "Year";
                ddlFinacialYear.DataValueField = "Year";
                ddlFinacialYear.DataBind();

                // Preselects the year of the pdate row matching today's date, formatted as
                // yyyyMMdd with the invariant culture.
                ddlFinacialYear.SelectedValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                    "select Year from pdate where date = '" + DateTime.Now.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'");

                // Each item's value is the month number and its text is the month name; items are
                // ordered by monthnameorder, not by month number.
                strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonthName.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlMonthName.DataTextField = "monthname";
                ddlMonthName.DataValueField = "month";
                ddlMonthName.DataBind();
            }
        }
        catch (Exception ax)
        {
            // Any failure is only logged, and the page renders with whatever was bound before it.
            exp.WriteToLog("DistributorProductContributionExcel page, In page load", ax.Message);
        }
    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, so O'Neil becomes
    /// O''Neil. Null is returned as null, which string concatenation turns into an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        if (value == null)
        {
            return null;
        }
        return value.Replace("'", "''");
    }
    /// <summary>
    /// Decides how a cell goes into an unquoted numeric slot. Null, empty, or any value that parses
    /// as an invariant-culture decimal comes back unchanged, so "12.5" stays 12.5. Anything else is
    /// quoted through SqlText, so abc becomes 'abc'.
    /// </summary>
    private static string SqlNumber(string value)
    {
        decimal number;
        if (String.IsNullOrEmpty(value) || decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
        {
            return value;
        }
        return "'" + SqlText(value) + "'";
    }
    protected void btnCreateBrandExcel_click(object sender, EventArgs e)
    {
        String fName = "";
        // The "Brand" prefix is what the import handler later uses to pick the brand parser; the
        // rest of the name comes from the selected item texts.
        fName = "Brand_WeeklyPlanExcel_" + ddlExecutive.SelectedItem.Text + "_" + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text + ".csv";

        if (!Directory.Exists(Server.MapPath("WeeklyPlanExcel")))
        {
            Directory.CreateDirectory(Server.MapPath("WeeklyPlanExcel"));
        }
        String OutputPath = Server.MapPath("WeeklyPlanExcel" + "\\" + fName);

        try
        {
            OdbcDataReader dr;

            bool exists = System.IO.Directory.Exists(Server.MapPath(subPath));

            if (!exists)
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(subPath));
            }

            dir = new DirectoryInfo(Server.MapPath(subPath + "\\"));
            // Removes an earlier export with the same name before the new file is written.
            foreach (FileInfo fi in dir.GetFiles("*.*"))
            {

                fileName = fi.Name;
                if (fileName.ToString() == fName.ToString())
                {
                    System.IO.File.Delete(dir + fileName);

                }
            }

            // append is false, so an existing file of this name is truncated.
            StreamWriter sw = new StreamWriter(OutputPath, false);
            String line = String.Empty;
            String query = String.Empty;
            String line1 = String.Empty;
            // The first line is empty; both parsers skip empty lines through their line != ""
            // checks.
            sw.Write(sw.NewLine);
            // Writes "id,Executive,name". The importer finds this row by the word Executive and
            // reads columns 0 and 2.
            line += ddlExecutive.SelectedValue.ToString() + ",Executive," + ddlExecutive.SelectedItem.Text;
            sw.Write(line); sw.Write(sw.NewLine); line = String.Empty;
            // Writes "month,MonthYear,MonthName_Year". The importer takes column 0 as the month
            // and the text after the first underscore in column 2 as the year.
            line += ddlMonthName.SelectedValue.ToString() + ",MonthYear," + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text;
            sw.Write(line); sw.Write(sw.NewLine); line = String.Empty;

            // This header contains "BRAND", so the brand import skips it and does not treat it as
            // a data row.
            line = "BRANDID,BRAND,WEEK 1,WEEK 2,WEEK 3,WEEK 4";
            sw.Write(line); sw.Write(sw.NewLine);


            line = "";


            // The left join lists every brand in the executive's divisions, even one with no saved
            // projection; its week cells are then empty. Rows are ordered by BRANDSEQUENCE.
            query = "select pitem.BrandId,pitem.Brand,week1,week2,week3,week4,BRANDSEQUENCE from (select distinct BrandId, Brand, BRANDSEQUENCE from PItem " +
                "where DivisionId in(select distinct DivisionId from fnGetCustomersOfUser('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "'))) as pitem left join " +
                "(select BrandId,week1,week2,week3,week4 from BrandMonthWeekProjection " +
                " where UserId ='" + SqlText(ddlExecutive.SelectedValue.ToString()) + "' and year='" + SqlText(ddlFinacialYear.SelectedItem.Text) + "' and MONTH='" + SqlText(ddlMonthName.SelectedValue.ToString()) + "') as BrandMonthWeekProjection" +
                " on pitem.brandid = BrandMonthWeekProjection.brandid order by BRANDSEQUENCE";
            dr = genObj.SearchRecord(strConn, query);
            while (dr.Read())
            {
                // Commas in the brand name become underscores, so each row still splits into
                // exactly six fields on import. Column 0 is the id and columns 2 to 5 are the
                // weeks.
                line = dr["BrandId"].ToString() + "," + dr["Brand"].ToString().Replace(",", "_") + "," + dr["week1"].ToString() + "," + dr["week2"].ToString() + "," + dr["week3"].ToString() + "," + dr["week4"].ToString();
                sw.Write(line); sw.Write(sw.NewLine); line = String.Empty;
            }
            dr.Close();

            sw.Close();
            lblCreateMessage.Text = "CSV Created Successfully";
        }
        catch (Exception ax)
        {
            // On failure the message turns red and the handler returns before the download
            // section, so no file is sent.
            lblCreateMessage.Text = "Error While Creating File";
            lblCreateMessage.ForeColor = System.Drawing.Color.Red;
            exp.WriteToLog("WeeklyPlanExcel page, create brand csv", ax.Message);
            return;
        }

        string Filename = "WeeklyPlanExcel" + "\\" + fName;
        // Strips the folder so the attachment header carries only the file name.
        string name = Path.GetFileName(Filename);

        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + name);
        Response.ContentType = "application/csv";
        Response.WriteFile(Filename);
        // Ends the response so the page's own markup is not appended after the CSV contents.
        Response.End();
    }
    protected void btnCreatePartyExcel_click(object sender, EventArgs e)
    {
        String fName = "";
        // The "Party" prefix routes the import to insertCustomerTarget.
        fName = "Party_WeeklyPlanExcel_" + ddlExecutive.SelectedItem.Text + "_" + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text + ".csv";

        if (!Directory.Exists(Server.MapPath("WeeklyPlanExcel")))
        {
            Directory.CreateDirectory(Server.MapPath("WeeklyPlanExcel"));
        }

        String OutputPath = Server.MapPath("WeeklyPlanExcel" + "\\" + fName);

        try
        {
            OdbcDataReader dr;

            bool exists = System.IO.Directory.Exists(Server.MapPath(subPath));

            if (!exists)
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(subPath));
            }

            dir = new DirectoryInfo(Server.MapPath(subPath + "\\"));
            foreach (FileInfo fi in dir.GetFiles("*.*"))
            {

                fileName = fi.Name;
                if (fileName.ToString() == fName.ToString())
                {
                    System.IO.File.Delete(dir + fileName);

                }
            }

            StreamWriter sw = new StreamWriter(OutputPath, false);
            String line = String.Empty;
            String line1 = String.Empty;
            String line2 = String.Empty;
            String query = String.Empty;
            sw.Write(sw.NewLine);
            line += ddlExecutive.SelectedValue.ToString() + ",Executive," + ddlExecutive.SelectedItem.Text;
            sw.Write(line); sw.Write(sw.NewLine); line = String.Empty;
            line += ddlMonthName.SelectedValue.ToString() + ",MonthYear," + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text;
            sw.Write(line); sw.Write(sw.NewLine); line = String.Empty;

            // The first two columns are kept for customer id and party name, and one column per
            // brand follows. Each brand adds a trailing comma to line and line1 and one comma to
            // line2, which later supplies the empty cells of each customer row.
            line = ",PARTY,";
            line1 = "BrandId,,";
            query = "select distinct BrandId, BrandAlias, BRANDALIASSEQUENCE from PItem " +
                "where DivisionId in " +
                "(select DivisionId from fnGetCustomersOfUser('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "')) order by BRANDALIASSEQUENCE";
            dr = genObj.SearchRecord(strConn, query);
            while (dr.Read())
            {
                line += dr["BrandAlias"].ToString() + ",";
                line1 += dr["BrandId"].ToString() + ",";
                line2 += ",";
            }
            dr.Close();
            // Removes the last trailing comma. For brands A and B with ids 1 and 2, this writes
            // ",PARTY,A,B" and then "BrandId,,1,2", and line2 is ",,". With no brands, the rows
            // become ",PARTY" and "BrandId,".
            sw.Write(line.Substring(0, line.Length - 1)); sw.Write(sw.NewLine); line = String.Empty;
            sw.Write(line1.Substring(0, line1.Length - 1)); sw.Write(sw.NewLine); line1 = String.Empty;


            // The party label joins Party, Area, LICENCETYPE and LICENCENO with underscores.
            query = "select distinct CustomerId, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party  from PCustomer " +
                "where CustomerId in (select CustomerId from fnGetCustomersOnly('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "')) order by Party";
            dr = genObj.SearchRecord(strConn, query);
            while (dr.Read())
            {
                // Each customer row is the id, the label with commas replaced, and then line2's
                // empty brand cells. With two brands, "cid,label,," splits into four fields,
                // matching the four columns of the header rows.
                line = dr["CustomerId"].ToString() + "," + dr["Party"].ToString().Replace(",", "_") + line2;
                sw.Write(line); sw.Write(sw.NewLine); line = String.Empty;
            }
            dr.Close();

            sw.Close();
            lblCreateMessage.Text = "CSV Created Successfully";
        }
        catch (Exception ax)
        {
            lblCreateMessage.Text = "Error While Creating File";
            lblCreateMessage.ForeColor = System.Drawing.Color.Red;
            exp.WriteToLog("WeeklyPlanExcel page, create party csv", ax.Message);
            return;
        }

        string Filename = "WeeklyPlanExcel" + "\\" + fName;
        string name = Path.GetFileName(Filename);

        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + name);
        Response.ContentType = "text/csv";
        Response.WriteFile(Filename);
        Response.End();
    }
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        // Clears messages left from a previous import before this one runs.
        if (lstImportMessage.Items.Count > 0)
        {
            lstImportMessage.Items.Clear();
        }
        lstImportMessage.Visible = false;

        // Only the file name part of the posted path is kept. The extension check ignores case, so
        // .CSV is accepted.
        string filename = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);
        if (!string.Equals(System.IO.Path.GetExtension(filename), ".csv", StringComparison.OrdinalIgnoreCase))
        {
            lblMessage.Text = "Please select a CSV file.";
            return;
        }
        // Saved into the export folder, replacing any file there with the same name.
        String newFileName = Server.MapPath("WeeklyPlanExcel") + "\\" + filename;
        FileUpload1.PostedFile.SaveAs(newFileName);

        // The prefix test is case-sensitive. A .csv whose name starts with neither prefix is saved
        // but not imported, and no message is set.
        if (filename.StartsWith("Party"))
        {
            insertCustomerTarget(newFileName);
        }
        else
            if (filename.StartsWith("Brand"))
        {
            insertBrandMonthWeekProjection(newFileName);
        }
    }
    /// <summary>
    /// Reads a brand weekly split file and stores each brand row whose four week percentages add up
    /// to exactly 100. Rows that do not add up are listed and logged.
    /// </summary>
    public void insertBrandMonthWeekProjection(string filename)
    {
        String userId = "";
        String year = "";
        String month = "";
        String brandId = "";
        String target = "0";
        String query = "";
        String executive = "";
        int noOfDays = 0;
        String StrLog = "";
        if (lstImportMessage.Items.Count > 0)
        {
            lstImportMessage.Items.Clear();
        }

        // A non-empty TARGETDAY setting fixes the day used in Date. Otherwise noOfDays stays 0 and
        // the last day of the month is used later.
        String td = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");

        if (td != "")
        {
            noOfDays = int.Parse(td);
        }

        try
        {
            string[] Lines = System.IO.File.ReadAllLines(filename);
            string line = string.Empty;


            if (Lines.Length > 0)
            {
                for (int i = 0; i < Lines.Length; i++)
                {
                    line = Lines[i].ToString();
                    ArrayList ar = new ArrayList();
                    ar.AddRange((line.Split(',')));


                    // Rows are told apart by substring. The Executive test runs first, then
                    // MonthYear, and any other non-empty row without "BRAND" counts as data.
                    if (line != "" && line.Contains("Executive"))
                    {
                        userId = ar[0].ToString();
                        // Pads the id with zeros to 15 characters, so "123" becomes
                        // "000000000000123".
                        userId = userId.PadLeft(15, '0');
                        executive = ar[2].ToString();
                        // ODBC parameters are positional '?' markers, so the executive id must be
                        // added before the login id. A count of 0 means the executive is not a
                        // type-2 user under this login, and the whole import stops. This row comes
                        // right after the blank first line, so nothing has been written yet.
                        OdbcCommand cmdAllowed = new OdbcCommand("select count(*) from usermaster where usermaster.Type='2' and usermaster.id=? and usermaster.id in (select usercode from fnGetUserChildren(?))", con);
                        cmdAllowed.Parameters.AddWithValue("@UserId", userId);
                        cmdAllowed.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                        con.Open();
                        string allowed = Convert.ToString(cmdAllowed.ExecuteScalar());
                        con.Close();
                        if (allowed == "0")
                        {
                            lstImportMessage.Visible = false;
                            lblMessage.Text = "Error while importing file.";
                            return;
                        }
                    }
                    else
                        if (line != "" && line.Contains("MonthYear"))
                    {
                        month = ar[0].ToString();
                        year = ar[2].ToString();
                        // Keeps the text after the first underscore of "MonthName_Year". With no
                        // underscore, IndexOf gives -1 and the whole text is kept.
                        year = year.Substring(year.IndexOf("_") + 1);

                        // Once noOfDays is nonzero it is not recomputed. Month 5 with 31 days
                        // gives Date "Year-05-31"; the month is padded to two digits but the day
                        // is not.
                        if (noOfDays == 0)
                        {
                            noOfDays = System.DateTime.DaysInMonth(int.Parse(year), int.Parse(month));
                        }
                        Date = year + "-" + month.PadLeft(2, '0') + "-" + noOfDays;
                        Session["DateProj"] = Date;
                    }
                    else
                        if (line != "" && !line.Contains("BRAND"))
                    {
                        // Brand ids are padded to 15 characters in the same way as user ids.
                        brandId = ar[0].ToString().PadLeft(15, '0');


                        // A row whose four week cells are all empty is skipped silently, and any
                        // saved projection for it is left unchanged.
                        if (ar[2].ToString() != "" || ar[3].ToString() != "" || ar[4].ToString() != "" || ar[5].ToString() != "")
                        {
                            // The "0" prefix makes an empty cell count as 0 ("" gives "0") and
                            // leaves digits unchanged ("25" gives "025", which is 25). A cell with
                            // a sign or a decimal point fails to parse and sends the import to the
                            // catch block. For example, 25,25,25,25 passes, while 30,30,30 with an
                            // empty fourth week sums to 90 and is rejected.
                            if (Convert.ToInt32("0" + ar[2].ToString()) +
                                Convert.ToInt32("0" + ar[3].ToString()) +
                                Convert.ToInt32("0" + ar[4].ToString()) +
                                Convert.ToInt32("0" + ar[5].ToString()) == 100)
                            {

                                // The existing row count for this user, brand, year and month
                                // decides between insert and update.
                                query = "select count(*) from BrandMonthWeekProjection where userid ='" + SqlText(userId) + "' and brandid='" + SqlText(brandId) + "' and year='" + SqlText(year) + "' and month ='" + SqlText(month) + "'";

                                target = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

                                if (target == "0")
                                {
                                    // Positional insert in the order user, brand, year, month,
                                    // Date, then the four weeks, so it depends on the table's
                                    // column order.
                                    query = "insert into BrandMonthWeekProjection values('" + SqlText(userId) + "','" + SqlText(brandId) + "','" + SqlText(year) + "','" + SqlText(month) + "','" + SqlText(Date) + "'," + Convert.ToInt32("0" + ar[2].ToString()) + "," + Convert.ToInt32("0" + ar[3].ToString()) + "," + Convert.ToInt32("0" + ar[4].ToString()) + "," + Convert.ToInt32("0" + ar[5].ToString()) + ")";
                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                                }
                                else
                                {
                                    // The update changes only the four weeks, so the stored date
                                    // keeps the value from the first insert.
                                    query = "update BrandMonthWeekProjection set week1=" + Convert.ToInt32("0" + ar[2].ToString()) + ",week2=" + Convert.ToInt32("0" + ar[3].ToString()) + ",week3=" + Convert.ToInt32("0" + ar[4].ToString()) + ",week4=" + Convert.ToInt32("0" + ar[5].ToString()) + " where userid='" + SqlText(userId) + "' and brandid='" + SqlText(brandId) + "' and year='" + SqlText(year) + "' and month='" + SqlText(month) + "'";
                                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                                }

                            }
                            else
                            {
                                lstImportMessage.Visible = true;
                                lstImportMessage.Items.Add("Brand:" + ar[1].ToString() + ", Values:Week1:" + ar[2].ToString() + ",Week2:" + ar[3].ToString() + ",Week3:" + ar[4].ToString() + ",Week4:" + ar[5].ToString());
                                // The log line records the session user name, the current time,
                                // the executive, the brand and the four raw cells.
                                StrLog = (string)Session["UserName"] + "," + DateTime.Now.ToString() + "," + executive + "," + ar[1].ToString() + "," + ar[2].ToString() + ","
                                    + ar[3].ToString() + "," + ar[4].ToString() + "," + ar[5].ToString() + "," + "The Sum is less than 100";
                                exp.WriteToWeeklyPlanLog(StrLog);
                            }
                        }
                    }


                }

                // Checked after the loop. Rows that passed were already saved even when others
                // were rejected.
                if (lstImportMessage.Items.Count > 0)
                {
                    lblMessage.Text = "The following brands having sum not equal to 100";
                }
                else
                {
                    lstImportMessage.Visible = false;
                    lblMessage.Text = "File imported successfully.";
                }
            }
        }
        catch (Exception ex)
        {
            // An exception stops the loop, but rows stored before it stay in the database.
            exp.WriteToLog("WeeklyPlanExcel page, import excel function", ex.Message);
            lstImportMessage.Visible = false;
            lblMessage.Text = "Error while importing file.";
        }
    }
    /// <summary>
    /// Rebuilds the party-by-brand grid in a DataTable and stores every non-empty cell as a
    /// quantity target of type '3'. The PARTY row defines the columns and the BrandId row becomes
    /// row 0, which holds the brand ids. Each customer row is then matched to those ids column by
    /// column.
    /// </summary>
    public void insertCustomerTarget(string filename)
    {
        String userId = "";
        String brandId = "";
        String year = "";
        String month = "";
        String target = "0";
        int noOfDays = 0;
        String query;
        String fyear;
        try
        {
            DataTable dtbl = new DataTable();

            String td = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");

            if (td != "")
            {
                noOfDays = int.Parse(td);
            }


            string[] Lines = System.IO.File.ReadAllLines(filename);
            string line = string.Empty;


            if (Lines.Length > 0)
            {
                for (int i = 0; i < Lines.Length; i++)
                {
                    line = Lines[i].ToString();
                    ArrayList ar = new ArrayList();
                    ar.AddRange((line.Split(',')));


                    if (line != "" && line.Contains("Executive"))
                    {
                        userId = ar[0].ToString();
                        userId = userId.PadLeft(15, '0');
                    }
                    else if (line != "" && line.Contains("MonthYear"))
                    {
                        month = ar[0].ToString();
                        year = ar[2].ToString();
                        year = year.Substring(year.IndexOf("_") + 1);

                       
                        // As in the brand import, the day comes from TARGETDAY or, failing that,
                        // from the month's length, and it is computed only once.
                        if (noOfDays == 0)
                        {
                            noOfDays = System.DateTime.DaysInMonth(int.Parse(year), int.Parse(month));
                        }
                        Date = year + "-" + month.PadLeft(2, '0') + "-" + noOfDays;
                        Session["DateProj"] = Date;

                        // Date is built from the calendar year before year is replaced here by the
                        // fyear that pdate gives for this month and calendar year. The targets
                        // below are keyed by that fyear value.
                        fyear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select distinct fyear from pdate WHERE Month ='" + SqlText(month) + "' and YEAR = '" + SqlText(year) + "'");
                        
                        year = fyear;
                    }
                    else
                        if (line != "" && line.Contains("PARTY"))
                    {

                        // create columns, but dont add any rows
                        for (int j = 0; j < ar.Count; j++)
                        {
                            // Each cell text becomes a string column name. The empty first cell
                            // gets a default name from the table. Two brands with the same alias
                            // would give a duplicate name, which DataTable rejects, so the import
                            // would end in the catch block.
                            DataColumn column = new DataColumn(ar[j].ToString(), typeof(string));
                            dtbl.Columns.Add(column);
                        }
                    }
                    else
                            if (line != "" && line.Contains("BrandId"))
                    {
                        // The BrandId row must come after the PARTY row, because NewRow needs the
                        // columns to exist already. Its cells hold the brand ids read through
                        // Rows[0].
                        DataRow row = dtbl.NewRow();

                        for (int k = 0; k < ar.Count; k++)
                        {
                            // A row with more cells than there are columns throws here and sends
                            // the import to the catch block.
                            row[k] = ar[k].ToString();
                        }


                        dtbl.Rows.Add(row);
                    }
                    else
                        if (line != "" && !line.Contains("PARTY"))
                    {
                        DataRow row1 = dtbl.NewRow();

                        for (int l = 0; l < ar.Count; l++)
                        {
                            row1[l] = ar[l].ToString();
                        }

                        dtbl.Rows.Add(row1);
                    }
                }
            }

            // m starts at 1 to skip the brand id row, and n starts at 2 to skip the customer id
            // and party label columns. Cell [m][0] holds the customer id and [0][n] holds the
            // brand id.
            for (int m = 1; m < dtbl.Rows.Count; m++)
            {
                for (int n = 2; n < dtbl.Columns.Count; n++)
                {
                    // Empty cells are skipped, so clearing a cell in the file leaves any stored
                    // target as it is.
                    if (dtbl.Rows[m][n].ToString() != "")
                    {
                        query = "select count(*) from customertarget where customerid='" + SqlText(dtbl.Rows[m][0].ToString().PadLeft(15, '0')) + "' and brandid='" + SqlText(dtbl.Rows[0][n].ToString().PadLeft(15, '0')) + "' and year ='" + SqlText(year) + "' and month = '" + SqlText(month) + "' and targettype='3'";
                        target = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

                        // An empty scalar result means nothing is written for this cell.
                        if (target != "")
                        {
                            // The value read here is an itemid from pitem for that brand, and it
                            // goes into the insert's seventh position.
                            query = "select top 1 itemid from pitem where brandid ='" + SqlText(dtbl.Rows[0][n].ToString().PadLeft(15, '0')) +"'";
                            brandId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

                            if (int.Parse(target) > 0)
                            {
                                // SqlNumber writes a numeric cell unquoted and puts any other text
                                // in quotes.
                                query = "update customertarget set quantity =" + SqlNumber(dtbl.Rows[m][n].ToString()) + " where customerid='" + SqlText(dtbl.Rows[m][0].ToString().PadLeft(15, '0')) + "'  and brandid='" + SqlText(dtbl.Rows[0][n].ToString().PadLeft(15, '0')) + "' and year ='" + SqlText(year) + "' and month = '" + SqlText(month) + "' and targettype='3'";
                                genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            }
                            else
                            {
                                // Positional insert in the order customer, brand, fyear, month
                                // (unquoted when numeric), quantity, Date, item id, then target
                                // type '3'.
                                query = "insert into customertarget values('" + SqlText(dtbl.Rows[m][0].ToString().PadLeft(15, '0')) + "','" + SqlText(dtbl.Rows[0][n].ToString().PadLeft(15, '0')) + "','" + SqlText(year) + "'," + SqlNumber(month) + "," + SqlNumber(dtbl.Rows[m][n].ToString()) + ",'" + SqlText(Date) + "','" + SqlText(brandId) + "','3')";
                                genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            }
                        }
                    }
                }
            }

            // This message is shown even when some cells were skipped as empty.
            lblMessage.Text = "File imported successfully.";
        }
        catch (Exception ex)
        {
            // Targets written before an exception stay stored, and only the error message is
            // shown.
            exp.WriteToLog("DistributorProductContributionExcel page, import excel function", ex.Message);
            lblMessage.Text = "Error while importing file.";
        }
    }
}
