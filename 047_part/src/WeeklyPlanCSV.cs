/*
 * Exports and imports weekly-plan CSV files for one executive, month and year. On first load the
 * page fills the executive, year and month drop-downs. Each create handler writes a CSV into the
 * WeeklyPlanExcel folder and then streams it to the browser as an attachment. The import handler
 * saves the uploaded file into the same folder and chooses an importer by the file-name prefix the
 * exporters produce. Both importers rebuild user, month and year from the "Executive" and
 * "MonthYear" header lines the exporters write, so an edited file must keep those lines. The Date
 * field carries the projection date from the MonthYear line to the data rows that follow it.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.Odbc;
public class WeeklyPlanCSV : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label lblDistributor;
    protected DropDownList ddlExecutive;
    protected DropDownList ddlFinacialYear;
    protected DropDownList ddlMonthName;
    protected Label lblCreateMessage;
    protected Button btnCreateBrandExcel;
    protected Button btnCreatePartyExcel;
    protected Panel CreateExcel;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected FileUpload FileUpload1;
    protected Label lblMessage;
    protected Button btnImportExcel;
    protected ListBox lstImportMessage;
    protected Panel Panel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane2;
    protected AjaxControlToolkit.Accordion UserAccordion;
    protected HtmlForm Form1;

    /// <summary>
    /// genObj runs the page's queries; objGen only supplies label captions and the current year.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    private string strQuery = "";
    private string strConn = "";
    private string strLoginId = "";
    /// <summary>
    /// Only insertBrandMonthWeekProjection opens this connection, for its parameterised permission
    /// check, and it closes it again straight after the scalar read.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    private string fileName = "";
    /// <summary>
    /// Same folder name as the "WeeklyPlanExcel" literal used elsewhere, so exported files and
    /// uploaded files share one directory.
    /// </summary>
    string subPath = "WeeklyPlanExcel";
    DirectoryInfo dir;
    /// <summary>
    /// Set while reading a MonthYear line of an import and written into every row inserted after
    /// it; it holds the year, the two-digit month and the target day, joined by dashes.
    /// </summary>
    private string Date = "";

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. a'b becomes
    /// a''b; null is passed through unchanged.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Returns the text unchanged when it parses as an invariant-culture decimal, e.g. "12.5", and
    /// the bare word NULL otherwise, e.g. for "" or "abc", so the result can be spliced into SQL
    /// without quotes.
    /// </summary>
    private static string SqlNumber(string value)
    {
        decimal number;
        return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? value : "NULL";
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The login id limits the executive list to the children that fnGetUserChildren
            // returns for the signed-in user.
            strLoginId = (string)Session["LoginId"];
            strConn = ConfigurationManager.AppSettings["ConnectionString"];

            if (!Page.IsPostBack)
            {
                lblDistributor.Text = objGen.getLabelName("SALESMAN");
                // Each caption drops the last character of the configured label: a six-letter
                // label keeps its first five letters.
                btnCreateBrandExcel.Text = "Create " + objGen.getLabelName("BRAND").Substring(0, objGen.getLabelName("BRAND").Length - 1) + " CSV";
                btnCreatePartyExcel.Text = "Create " + objGen.getLabelName("PARTY").Substring(0, objGen.getLabelName("PARTY").Length - 1) + " CSV";

                strQuery = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + strLoginId + "'))  order by Name";
                ddlExecutive.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlExecutive.DataTextField = "Name";
                ddlExecutive.DataValueField = "Id";
                ddlExecutive.DataBind();

                strQuery = "select distinct Year from pdate order by Year";
                ddlFinacialYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlFinacialYear.DataTextField = "Year";
                ddlFinacialYear.DataValueField = "Year";
                ddlFinacialYear.DataBind();
                // Preselects the year of the pdate row whose date matches today in yyyyMMdd form.
                ddlFinacialYear.SelectedValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"select Year from pdate where date = '" + DateTime.Now.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'");

                // The list value is the month number that the exports write and the imports read
                // back; the list text is the month name, in monthnameorder order.
                strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonthName.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlMonthName.DataTextField = "monthname";
                ddlMonthName.DataValueField = "month";
                ddlMonthName.DataBind();
            }
        }
        catch (Exception errException)
        {
            exp.WriteToLog("DistributorProductContributionExcel page, In page load", errException.Message);
        }
        
        
    }
    protected void btnCreateBrandExcel_click(object sender, EventArgs e)
    {
        
        OdbcDataReader dr;
        // The name is built from the displayed executive name, month name and year, so exporting
        // the same selection again replaces the same file.
        string filename = "Brand_WeeklyPlanExcel_" + ddlExecutive.SelectedItem.Text + "_" + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text + ".csv";
        
        if (!System.IO.Directory.Exists(Server.MapPath("WeeklyPlanExcel")))
        {
            System.IO.Directory.CreateDirectory(Server.MapPath("WeeklyPlanExcel"));
        }

        string path = Server.MapPath("WeeklyPlanExcel" + "\\" + filename);
        try
        {
            bool exists = System.IO.Directory.Exists(@Server.MapPath(subPath));

            if (!exists)
                System.IO.Directory.CreateDirectory(Server.MapPath(subPath));


            dir = new DirectoryInfo(@Server.MapPath(subPath + "\\"));
            // Removes an earlier file with the same name before the new one is written.
            foreach (FileInfo fi in dir.GetFiles("*.*"))
            {
                fileName = fi.Name;
                if (fileName.ToString() == filename.ToString())
                {
                    System.IO.File.Delete(dir + fileName);
                }
            }
            


                // Layout: a blank line, the Executive line (id, marker, name), the MonthYear line,
                // the column header, then one row per brand; the importer finds these lines by
                // their marker words.
                StreamWriter sw = new StreamWriter(path, false);
                string linetowrite = string.Empty;
                string excelHeader = string.Empty;
                string strQuery = string.Empty;
                sw.Write(sw.NewLine);
                linetowrite = ddlExecutive.SelectedValue.ToString() + ",Executive," + ddlExecutive.SelectedItem.Text;
                sw.Write(linetowrite);
                sw.Write(sw.NewLine);

                // For month value 4, month name April and year 2024, this writes
                // "4,MonthYear,April_2024"; the importer keeps the text after the first underscore
                // as the year.
                linetowrite = ddlMonthName.SelectedValue.ToString() + ",MonthYear," + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text;
                sw.Write(linetowrite);
                sw.Write(sw.NewLine);

                linetowrite = "BRANDID,BRAND,WEEK 1,WEEK 2,WEEK 3,WEEK 4";
                sw.Write(linetowrite);
                sw.Write(sw.NewLine);

                // Lists every brand in the divisions of the executive's customers, left-joined to
                // any saved projection for that user, year and month, so brands without one still
                // appear with empty week cells.
                strQuery = "select pitem.BrandId,pitem.Brand,week1,week2,week3,week4,BRANDSEQUENCE from (select distinct BrandId, Brand, BRANDSEQUENCE from PItem where DivisionId in(select distinct DivisionId from fnGetCustomersOfUser('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "'))) as pitem left join (select BrandId,week1,week2,week3,week4 from BrandMonthWeekProjection  where UserId ='" + SqlText(ddlExecutive.SelectedValue.ToString()) + "' and year='" + SqlText(ddlFinacialYear.SelectedItem.Text) + "' and MONTH='" + SqlText(ddlMonthName.SelectedValue.ToString()) + "') as BrandMonthWeekProjection on pitem.brandid = BrandMonthWeekProjection.brandid order by BRANDSEQUENCE";

                dr = genObj.SearchRecord(strConn, strQuery);

                while (dr.Read())
                {
                    // Commas inside a brand name become underscores so each row keeps exactly six
                    // cells.
                    linetowrite = dr["BrandId"].ToString() + "," + dr["Brand"].ToString() .Replace(",","_")+ "," + dr["week1"].ToString() + "," + dr["week2"].ToString() + "," + dr["week3"].ToString() + "," + dr["week4"].ToString();
                    sw.Write(linetowrite);
                    sw.Write(sw.NewLine);
                    linetowrite = string.Empty;
                }
                dr.Close();

                sw.Close();
                lblCreateMessage.Text = "CSV Created Successfully";
            
        }
        catch (Exception errException)
        {
            lblCreateMessage.Text = "Error While Creating File";
            lblCreateMessage.ForeColor = System.Drawing.Color.Red;
            exp.WriteToLog("WeeklyPlanExcel page, create brand csv", errException.Message);
            return;
        }
        string excelPath = "WeeklyPlanExcel" + "\\" + filename;
        string name = Path.GetFileName(excelPath);
        // Sends the saved file as an attachment; Response.End stops the rest of the page, so the
        // response body holds only the CSV.
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + name);
        Response.ContentType = "application/csv";
        Response.WriteFile(excelPath);
        Response.End();
    }
     protected void btnCreatePartyExcel_click(object sender, EventArgs e)
    {
         
         OdbcDataReader dr;
        // The "Party" prefix is what the import handler later uses to send this file to
        // insertCustomerTarget.
        string filename = "Party_WeeklyPlanExcel_" + ddlExecutive.SelectedItem.Text + "_" + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text + ".csv";
        
        if (!System.IO.Directory.Exists(Server.MapPath("WeeklyPlanExcel")))
        {
            System.IO.Directory.CreateDirectory(Server.MapPath("WeeklyPlanExcel"));
        }

        string path = Server.MapPath("WeeklyPlanExcel" + "\\" + filename);

        try
        {
            bool exists = System.IO.Directory.Exists(@Server.MapPath(subPath));

            if (!exists)
                System.IO.Directory.CreateDirectory(Server.MapPath(subPath));


            dir = new DirectoryInfo(@Server.MapPath(subPath + "\\"));
            foreach (FileInfo fi in dir.GetFiles("*.*"))
            {
                fileName = fi.Name;
                if (fileName.ToString() == filename.ToString())
                {
                    System.IO.File.Delete(dir + fileName);
                }
            }

            StreamWriter sw = new StreamWriter(path, false);
            string linetowrite = string.Empty;
            string linetowrite1 = string.Empty;
            string excelHeader = string.Empty;
            string strQuery = string.Empty;
            
            sw.Write(sw.NewLine);
            linetowrite = ddlExecutive.SelectedValue.ToString() + ",Executive," + ddlExecutive.SelectedItem.Text;
            sw.Write(linetowrite);
            sw.Write(sw.NewLine);

            linetowrite = ddlMonthName.SelectedValue.ToString() + ",MonthYear," + ddlMonthName.SelectedItem.Text + "_" + ddlFinacialYear.SelectedItem.Text;
            sw.Write(linetowrite);
            sw.Write(sw.NewLine);

            // Two header lines are built in one pass over the brands. The PARTY line holds the
            // aliases and the BrandId line holds the ids, and both begin with two cells for
            // customer id and party name. For three brands they become ",PARTY,A,B,C" and
            // "BrandId,,1,2,3", and empty becomes ",,,".
            linetowrite = ",PARTY,";
            linetowrite1 = "BrandId,,";
            string empty = "";

            strQuery = "select distinct BrandId, BrandAlias, BRANDALIASSEQUENCE from PItem where DivisionId in (select DivisionId from fnGetCustomersOfUser('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "')) order by BRANDALIASSEQUENCE";

                dr = genObj.SearchRecord(strConn, strQuery);
                while (dr.Read())
                {
                    linetowrite = linetowrite + dr["BrandAlias"].ToString() + ",";
                    linetowrite1 = linetowrite1 + dr["BrandId"].ToString() + ",";
                    empty += ",";
                }
                dr.Close();
                // Drops the trailing comma; with no brands at all the lines are ",PARTY" and
                // "BrandId,".
                sw.Write(linetowrite.Substring(0, linetowrite.Length - 1));
                sw.Write(sw.NewLine);
                sw.Write(linetowrite1.Substring(0, linetowrite1.Length - 1));
                sw.Write(sw.NewLine);
                // The party label joins name, area, licence type and licence number with
                // underscores.
                strQuery = "select distinct CustomerId, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party  from PCustomer where CustomerId in (select CustomerId from fnGetCustomersOnly('" + SqlText(ddlExecutive.SelectedValue.ToString()) + "')) order by Party";

                dr = genObj.SearchRecord(strConn, strQuery);
                while (dr.Read())
                {
                    // Each customer row is its id, its label with commas replaced, then one blank
                    // cell per brand, so its cell count matches the two header lines.
                    linetowrite = dr["CustomerId"].ToString() + "," + dr["Party"].ToString() .Replace(",","_")+ empty;
                    sw.Write(linetowrite);
                    sw.Write(sw.NewLine);
                    linetowrite = string.Empty;
                }
                
                dr.Close();
                 sw.Close();
            lblCreateMessage.Text = "CSV Created Successfully";
            
        }
        catch (Exception errException)
        {
            lblCreateMessage.Text = "Error While Creating File";
            lblCreateMessage.ForeColor = System.Drawing.Color.Red;
            exp.WriteToLog("WeeklyPlanExcel page, create party csv", errException.Message);
            return;
        }
        // The file is sent the same way as the brand export, but with a text/csv content type.
        string Path = "WeeklyPlanExcel" + "\\" + filename;
        string name = System.IO.Path.GetFileName(Path);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;
        Response.AppendHeader("content-disposition", "attachment; filename=" + name);
        Response.ContentType = "text/csv";
        Response.WriteFile(Path);
        Response.End();
        
    }
     
     protected void btnImportExcel_click(object sender, EventArgs e)
    {
        // Clears messages from any earlier import before this one runs.
        lblMessage.Text = "";
        
        if (lstImportMessage.Items.Count > 0)
            lstImportMessage.Items.Clear();

        lstImportMessage.Visible = false;

        // Only the file-name part of the upload is kept, and the extension check ignores case, so
        // ".CSV" is also accepted.
        string filname = Path.GetFileName(FileUpload1.PostedFile.FileName);
        if (!string.Equals(Path.GetExtension(filname), ".csv", StringComparison.OrdinalIgnoreCase))
        {
            lblMessage.Text = "Please select a CSV file.";
            return;
        }

        // The upload is saved into the export folder and replaces any file there with the same
        // name.
        string path = Server.MapPath("WeeklyPlanExcel") + "\\" + filname;
        FileUpload1.PostedFile.SaveAs(path);

        // Names that start with neither prefix are saved, but nothing is imported and no message
        // is shown.
        if (filname.StartsWith("Party"))
        { insertCustomerTarget(path); }

       else  if (filname.StartsWith("Brand"))
        { insertBrandMonthWeekProjection(path); }




    }
     /// <summary>
     /// Stores weekly brand percentages from a brand CSV. Header lines set the user, month and
     /// date, and each brand row whose four weeks sum to exactly 100 is inserted, or updated if a
     /// row already exists. Rows with any other sum are listed on the page and written to the
     /// weekly-plan log.
     /// </summary>
     public void insertBrandMonthWeekProjection(string filename)
     {
         string userid = "";
         string mnth = "";
         string financialYear = "";
         string brandid = "";
         string exists = "0";
         string query = "";
         string user = "";
         int targetDays = 0;
        string Log = "";
        string txtLine = "";
        
         if (lstImportMessage.Items.Count > 0)
             lstImportMessage.Items.Clear();

         // A non-empty TARGETDAY setting fixes the day part of Date; otherwise the day is the
         // month's length.
         string settings = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM SETTINGS WHERE ID='TARGETDAY'");
         if (settings != "")
         {
             targetDays = int.Parse(settings);
         }

         try
         {

             // Lines are processed in file order and split on every comma, so the header lines
             // must come before the brand rows.
             string[] readFile = System.IO.File.ReadAllLines(filename);

             txtLine = string.Empty;

             if (readFile.Length > 0)
             {
                 for (int i = 0; i < readFile.Length; i++)
                 {
                     txtLine = readFile[i].ToString();
                     ArrayList xlarr = new ArrayList();

                     xlarr.AddRange(txtLine.Split(','));

                     // Lines are classified by substring, in this order: Executive, then
                     // MonthYear, then any other non-empty line without "BRAND", which is a data
                     // row. This order skips the column header.
                     if (txtLine != "" && txtLine.Contains("Executive"))
                     {
                         userid = xlarr[0].ToString();
                         // Ids are stored as 15 characters with leading zeros, e.g. "123" becomes
                         // twelve zeros followed by 123.
                         userid = userid.PadLeft(15, '0');
                         user = xlarr[2].ToString();
                         // Accepts the file only if its executive is a type-2 user under the
                         // signed-in user; otherwise the whole import stops with an error.
                         OdbcCommand cmdAllowed = new OdbcCommand("select count(*) from usermaster where usermaster.Type='2' and usermaster.id=? and usermaster.id in (select usercode from fnGetUserChildren(?))", con);
                         cmdAllowed.Parameters.AddWithValue("@UserId", userid);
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
                     else if (txtLine != "" && txtLine.Contains("MonthYear"))
                     {

                         mnth = xlarr[0].ToString();
                         financialYear = xlarr[2].ToString();
                         // From "April_2024" this keeps "2024".
                         financialYear = financialYear.Substring(financialYear.IndexOf("_") + 1);
                         if (targetDays == 0)
                         {
                             // For month 2 of 2024 this gives 29.
                             targetDays = DateTime.DaysInMonth(int.Parse(financialYear), int.Parse(mnth));
                         }
                         // With month 2 and target day 29, the string is the year followed by
                         // "-02-29".
                         Date = financialYear + "-" + mnth.PadLeft(2, '0') + "-" + targetDays;


                         Session["DateProj"] = Date;

                     }
                     else if (txtLine != "" && !txtLine.Contains("BRAND"))
                     {
                         brandid = xlarr[0].ToString().PadLeft(15, '0');

                         // A row with all four week cells empty is ignored. A "0" prefix turns an
                         // empty cell into 0 and leaves "25" as 25, and a non-numeric cell throws,
                         // which ends the import through the catch.
                         if (xlarr[2].ToString() != "" || xlarr[3].ToString() != "" || xlarr[4].ToString() != "" || xlarr[5].ToString() != "")
                         {
                             // Week values 25, 25, 25, 25 are saved. Values 30, 30, 30 with an
                             // empty fourth week add up to 90, so that row is reported instead.
                             if ( Convert.ToInt32("0" + xlarr[2].ToString()) + Convert.ToInt32("0" + xlarr[3].ToString()) + Convert.ToInt32("0" +xlarr[4].ToString()) +  Convert.ToInt32("0" + xlarr[5].ToString()) == 100)
                                {
                                    // Upsert keyed on user, brand, year and month: a count of 0
                                    // inserts a row, and any other count updates the four week
                                    // columns.
                                    query = "select count(*) from BrandMonthWeekProjection where userid ='" + SqlText(userid) + "' and brandid='" + SqlText(brandid) + "' and year='" + SqlText(financialYear) + "' and month ='" + SqlText(mnth) + "'";
                                    exists = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                                    if (exists == "0")
                                    {

                                        // The values are positional: user, brand, year, month,
                                        // date, then the four weeks, so they must follow the
                                        // table's column order.
                                        query = "insert into BrandMonthWeekProjection values('" + SqlText(userid) + "','" + SqlText(brandid) + "','" + SqlText(financialYear) + "','" + SqlText(mnth) + "','" + SqlText(Date) + "'," + Convert.ToInt32("0" + xlarr[2].ToString()) + "," + Convert.ToInt32("0" + xlarr[3].ToString()) + "," + Convert.ToInt32("0" + xlarr[4].ToString()) + "," + Convert.ToInt32("0" + xlarr[5].ToString()) + ")";
                                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                                    }
                                    else
                                    {
                                        query = "update BrandMonthWeekProjection set week1=" + Convert.ToInt32("0" + xlarr[2].ToString()) + ",week2=" + Convert.ToInt32("0" + xlarr[3].ToString()) + ",week3=" + Convert.ToInt32("0" + xlarr[4].ToString()) + ",week4=" + Convert.ToInt32("0" + xlarr[5].ToString()) + " where userid='" + SqlText(userid) + "' and brandid='" + SqlText(brandid) + "' and year='" + SqlText(financialYear) + "' and month='" + SqlText(mnth) + "'";
                                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                                    }

                                }
                                else
                                {
                                    // The rejected brand is shown on the page, and a log line
                                    // records the session user name, the time, the executive name
                                    // and the four values.
                                    lstImportMessage.Visible = true;
                                    lstImportMessage.Items.Add("Brand:" + xlarr[1].ToString() + ", Values:Week1:" + xlarr[2].ToString() + ",Week2:" + xlarr[3].ToString() + ",Week3:" + xlarr[4].ToString() + ",Week4:" + xlarr[5].ToString());
                                    Log = (string)Session["UserName"] + "," + System.DateTime.Now.ToString() + "," + user + "," + xlarr[1].ToString() + "," + xlarr[2].ToString() + "," + xlarr[3].ToString() + "," + xlarr[4].ToString() + "," + xlarr[5].ToString() + ",The Sum is less than 100";
                                    exp.WriteToWeeklyPlanLog(Log);
                                }
                         }
                     }
                 }
                 // Rows saved before a rejected row stay saved; the message only reports the
                 // rejected brands.
                 if (lstImportMessage.Items.Count > 0)
                 {
                     lblMessage.Text = "The following brands having sum not equal to 100";
                 }
                 else
                 {
                     lstImportMessage.Visible = false; ;
                     lblMessage.Text = "File imported successfully.";
                 }

             }
         }
         catch (Exception errException)
         {
             exp.WriteToLog("WeeklyPlanExcel page, import excel function", errException.Message);
             lstImportMessage.Visible = false; ;
             lblMessage.Text = "Error while importing file.";
         }
     }

 /// <summary>
 /// Loads a party CSV into an in-memory table and stores each filled cell as a type-3 customer
 /// target. The PARTY line sets the columns, the BrandId line becomes row 0, and each customer line
 /// becomes a later row.
 /// </summary>
 public void insertCustomerTarget(string filename)
    {
        string userid = "";
        string mnth = "";
        string financialYear = "";
        string exists = "0";
        string query = "";
        int targetDays = 0;
        try
        {           
            DataTable imptable = new DataTable();
            string settings = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM SETTINGS WHERE ID='TARGETDAY'");
            if (settings != "")
            {
                targetDays = int.Parse(settings);
            }

            string[] readFile = System.IO.File.ReadAllLines(filename);

            string txtLine = string.Empty;

            if (readFile.Length > 0)
            {
                for (int i = 0; i < readFile.Length; i++)
                {
                    txtLine = readFile[i].ToString();
                    ArrayList xlarr = new ArrayList();

                    xlarr.AddRange(txtLine.Split(','));

                    if (txtLine != "" && txtLine.Contains("Executive"))
                    {


                        userid = xlarr[0].ToString();
                        userid = userid.PadLeft(15, '0');

                   }
                    else if (txtLine != "" && txtLine.Contains("MonthYear"))
                    {

                        mnth = xlarr[0].ToString();
                        financialYear = xlarr[2].ToString();
                        financialYear = financialYear.Substring(financialYear.IndexOf("_") + 1);
                        if (targetDays == 0)
                        {
                            targetDays = DateTime.DaysInMonth(int.Parse(financialYear), int.Parse(mnth));
                        }
                        // Date is built the same way as in the brand import and stored in session
                        // as "DateProj".
                        Date = financialYear + "-" + mnth.PadLeft(2, '0') + "-" + targetDays;


                        Session["DateProj"] = Date;


                        // After Date is built, the calendar year is replaced by the fyear that
                        // pdate gives for this month and year, and the target queries below use
                        // that value.
                        financialYear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], " select distinct fyear from pdate WHERE Month ='" + SqlText(mnth) + "' and YEAR = '" + SqlText(financialYear) + "'");
                    }
                    else if (txtLine != "" && txtLine.Contains("PARTY"))
                    {
                        // Each cell of the PARTY line becomes a string column. Two brands with the
                        // same alias make Columns.Add throw, which ends with the error message.
                        for (int f = 0; f < xlarr.Count; f++)
                        {
                            DataColumn dc = new DataColumn(xlarr[f].ToString(), typeof(string));
                            imptable.Columns.Add(dc);

                        }
                    }
                    else if (txtLine != "" && txtLine.Contains("BrandId"))
                    {
                        // The BrandId line becomes row 0, which maps each column to its brand id.
                        DataRow dr = imptable.NewRow();
                        for (int f = 0; f < xlarr.Count; f++)
                        {
                            dr[f] = xlarr[f].ToString();
                        
                         }
                        
                        imptable.Rows.Add(dr);
                    }
                    else if (txtLine != "" && !txtLine.Contains("PARTY"))
                    {
                        // A customer row with more cells than there are columns throws when it is
                        // filled.
                        DataRow dr = imptable.NewRow();
                        for (int f = 0; f < xlarr.Count; f++)
                        {
                            dr[f] = xlarr[f].ToString();
                        }
                        imptable.Rows.Add(dr);

                    }
                }
            }

            // z starts at 1 to skip the brand-id row, and k starts at 2 to skip the customer-id
            // and party-name columns. Cell [z][k] is the quantity for the customer in row z and
            // the brand in Rows[0][k].
            for (int z = 1; z < imptable.Rows.Count; z++)
            {
                for (int k = 2; k < imptable.Columns.Count; k++)
                {



                    // Empty cells are skipped, so only cells filled in the file change any
                    // targets.
                    if (imptable.Rows[z][k].ToString() != "")
                    {
                        query = "select count(*) from customertarget where customerid='" + SqlText(imptable.Rows[z][0].ToString().PadLeft(15, '0')) + "' and brandid='" + SqlText(imptable.Rows[0][k].ToString().PadLeft(15, '0')) + "' and year ='" + SqlText(financialYear) + "' and month = '" + SqlText(mnth) + "' and targettype='3'";

                        exists = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        // A target is written only when the count query returns non-empty text.
                        if (exists != "")
                        {
                            // The first item of the brand is stored with a newly inserted target.
                            query = "select top 1 itemid from pitem where brandid ='" + SqlText(imptable.Rows[0][k].ToString().PadLeft(15, '0')) + "'";
                            string item = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

                            if (int.Parse(exists) > 0)
                            {
                                // A non-numeric quantity reaches the table as NULL through
                                // SqlNumber.
                                query = "update customertarget set quantity =" + SqlNumber(imptable.Rows[z][k].ToString()) + " where customerid='" + SqlText(imptable.Rows[z][0].ToString().PadLeft(15, '0')) + "' and brandid='" + SqlText(imptable.Rows[0][k].ToString().PadLeft(15, '0')) + "' and year ='" + SqlText(financialYear) + "' and month = '" + SqlText(mnth) + "' and targettype='3'";
                                genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            }
                            else
                            {
                                // The values are positional: customer, brand, fyear, unquoted
                                // month number, quantity, Date, item and target type 3.
                                query = "insert into customertarget values('" + SqlText(imptable.Rows[z][0].ToString().PadLeft(15, '0')) + "','" + SqlText(imptable.Rows[0][k].ToString().PadLeft(15, '0')) + "','" + SqlText(financialYear) + "'," + SqlNumber(mnth) + "," + SqlNumber(imptable.Rows[z][k].ToString()) + ",'" + SqlText(Date) + "','" + SqlText(item) + "','3')";
                                genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            }
                        }
                    }
                }
            }


            // Success is reported only after every cell is processed; a failure partway through
            // leaves the targets already written in place.
            lblMessage.Text = "File imported successfully.";
        }

        catch (Exception errException)
        {
            exp.WriteToLog("DistributorProductContributionExcel page, import excel function", errException.Message);
            lblMessage.Text = "Error while importing file.";
        }
    }
}
