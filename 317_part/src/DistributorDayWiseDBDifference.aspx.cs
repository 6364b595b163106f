/*
 * Compares transaction records held in session under "dsDifferencialDBReport" (table 0) with
 * records parsed from backup text files for the distributor and file type given in the query
 * string. On first load it runs TextToDataTable.CompareDataTables in both argument orders and tags
 * the two results File and DB. It then shows a net difference link and a grid of per-day counts as
 * links. The two download handlers repeat the comparison, one for a single day and one for all
 * records. They pass the results to DownloadExcel, which writes HTML tables to a file under the
 * application root and opens it in a popup. ReadTransactionFile is shared by all three paths.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;
using System.Data.Odbc;
using AltaTec;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;


public partial class DistributorDayWiseDBDifference : System.Web.UI.Page
{
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// In this page exp is used only for WriteToLog; genClass supplies label text, scalar SQL
    /// lookups and the Excel conversion.
    /// </summary>
    Export exp = new Export();
    GenClass genClass = new GenClass();
    TextToDataTable txtToDt = new TextToDataTable();
    /// <summary>
    /// Both fields are set in Page_Load and set again in ReadTransactionFile, because a postback to
    /// a download handler gets a new page instance whose Page_Load skips the non-postback branch.
    /// </summary>
    string strDistributorCode = string.Empty;
    string strFileType = string.Empty;
    /// <summary>
    /// Used by genClass.ReturnScaler for the distributor name and the two SETTINGS lookups.
    /// </summary>
    string strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
    
    /// <summary>
    /// Builds the day-wise difference grid once, on first load; any exception is logged and the
    /// page renders with whatever was filled before the failure.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string strSpan = string.Empty;
        string strDistributor = string.Empty;
        DataSet dsTransactionData = new DataSet();
        DataTable dtTransactionData = new DataTable();
        DataTable dsTransactionFileData = new DataTable();
        DataTable dtFileDayWiseDifferenceData = new DataTable();

        // Both columns are untyped (string), so RecordCount can later be overwritten with anchor
        // markup and VoucherDate holds the formatted day text.
        dtFileDayWiseDifferenceData.Columns.Add("VoucherDate");
        dtFileDayWiseDifferenceData.Columns.Add("RecordCount");

        exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs :Page_Load()", "Page_Load");

        try
        {            
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = genClass.getLabelName("DISTRIBUTOR"); 

                // A missing ERPCode or FWHCFileType key makes ToString throw; the catch below logs
                // it and the grid stays empty.
                strDistributorCode = Request.QueryString["ERPCode"].ToString();
                strFileType = Request.QueryString["FWHCFileType"].ToString();

                txtFileType.Text = strFileType;
                // Doubling single quotes keeps an apostrophe in the code inside the SQL string
                // literal.
                strDistributor = genClass.ReturnScaler(strConn, "Select Distributor from PDistributor where ERPCode='" + strDistributorCode.Replace("'", "''") + "'");
                txtDistributor.Text = strDistributor;

                if (Session["dsDifferencialDBReport"] != null)
                    dsTransactionData = (DataSet)Session["dsDifferencialDBReport"];

                // If the session key is absent the DataSet has no tables, so Tables[0] throws and
                // the catch handles it.
                dtTransactionData = dsTransactionData.Tables[0];

                exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs :Page_Load()", "Read from session");

                // Clone copies only the schema, giving the file rows the same columns in the same
                // order, which ReadTransactionFile relies on when it fills fields by position.
                DataTable dtTransactionFile = dtTransactionData.Clone();

                // now lets read data from wholefile backup files
                dtTransactionFile = ReadTransactionFile(dtTransactionFile);

                exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs :Page_Load()", "Read from file");

                DataTable dtDifference_1 = txtToDt.CompareDataTables(dtTransactionFile, dtTransactionData);

                exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs :Page_Load()", "Compare");

                // Same comparison with the arguments swapped; the labels added below mark the
                // first result as File and this one as DB.
                DataTable dtDifference_2 = txtToDt.CompareDataTables(dtTransactionData, dtTransactionFile);

                exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs :Page_Load()", "Compare 1");

                DataColumn dc = new DataColumn("RecordType", typeof(System.String));
                dc.DefaultValue = "File";
                dtDifference_1.Columns.Add(dc);

                // A new DataColumn is needed because a column object can belong to only one table.
                dc = new DataColumn("RecordType", typeof(System.String));
                dc.DefaultValue = "DB";
                dtDifference_2.Columns.Add(dc);

                // Net figure is DB-tagged rows minus File-tagged rows, e.g. 5 and 3 give 2; equal
                // counts such as 3 and 3 show 0 even though rows differ on both sides.
                txtConsolidatedDifference.Text = "<a href='#'  onclick='downloadConsolidatedDifferentialExcel();'>" + (dtDifference_2.Rows.Count - dtDifference_1.Rows.Count) + "</a>";
                
                // After the merge, RecordType is the only way to tell which side a row came from.
                dtDifference_1.Merge(dtDifference_2);

                // day wise count
                DataView view = new DataView(dtDifference_1);
                DataTable distinctValues = view.ToTable(true, "VoucherDate");

                DataTable dtDistinctDates = new DataTable();
                // Typed as DateTime so the sort below orders days chronologically instead of as
                // text.
                dtDistinctDates.Columns.Add("VoucherDate", typeof(DateTime));

                for (int i = 0; i < distinctValues.Rows.Count; i++)
                        dtDistinctDates.Rows.Add(new object[] { Convert.ToDateTime(distinctValues.Rows[i][0]) });

                exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs :Page_Load()", "distinct dates");
                
                DataView viewDistinctDates = new DataView(dtDistinctDates);
                viewDistinctDates.Sort = "VoucherDate asc";
                dtDistinctDates = viewDistinctDates.ToTable();

                foreach (DataRow dr in dtDistinctDates.Rows)
                {
                    // Day text uses the dd/MMM/yyyy pattern with any hyphen turned into a slash,
                    // and the same text is stored in the result row and used as the link id.
                    DataRow[] drDayRecordsFromFile = dtDifference_1.Select("VoucherDate='" + Convert.ToDateTime(dr["VoucherDate"]).ToString("dd/MMM/yyyy").Replace("-", "/") + "' and RecordType='File'");
                    DataRow[] drDayRecordsFromDB = dtDifference_1.Select("VoucherDate='" + Convert.ToDateTime(dr["VoucherDate"]).ToString("dd/MMM/yyyy").Replace("-", "/") + "' and RecordType='DB'");
                    // Per-day figure follows the same DB-minus-File rule as the net count; days
                    // that net to zero are dropped at the next step.
                    int diffCount = drDayRecordsFromDB.Count() - drDayRecordsFromFile.Count();

                    if(diffCount != 0)
                        dtFileDayWiseDifferenceData.Rows.Add(new object[] { Convert.ToDateTime(dr["VoucherDate"]).ToString("dd/MMM/yyyy").Replace("-", "/"), drDayRecordsFromDB.Count() - drDayRecordsFromFile.Count() });
                }

                if (dtFileDayWiseDifferenceData.Rows.Count > 0)
                {
                    for (int i = 0; i < dtFileDayWiseDifferenceData.Rows.Count; i++)
                    {
                        // Each count becomes a link whose id is the day text, so the client
                        // handler can tell which day was clicked.
                        strSpan = "<a href='#' id='" + dtFileDayWiseDifferenceData.Rows[i][0].ToString() + "' runat='server' onclick='downloadDifferentialExcel(this);'>" + dtFileDayWiseDifferenceData.Rows[i][1].ToString() + "</a>";
                        dtFileDayWiseDifferenceData.Rows[i][1] = strSpan;
                    }

                    // The grid is bound only when at least one day has a non-zero difference.
                    dgDistributorDayWiseDBDifference.DataSource = dtFileDayWiseDifferenceData;
                    dgDistributorDayWiseDBDifference.DataBind();
                }                

                exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs :Page_Load()", "Success");
            }
        }
        catch(Exception ex)
        {
            exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs: Page_Load()", (ex.InnerException ?? ex).Message.ToString());
        }
      
    }
    
    /// <summary>
    /// Appends rows parsed from every backup file matching the company alias, distributor code and
    /// file type to the given table and returns that same table. The table must already have the
    /// session table's columns.
    /// </summary>
    protected DataTable ReadTransactionFile(DataTable dtFileDayWiseDifferenceData)
    {
    
        DataSet dsTransactionData = new DataSet();
        DataRow rNew;

        string fileName = string.Empty;
        string stringQuery = string.Empty;
        string backupPath = string.Empty;

        string companyCode = string.Empty;

        // get company's name alias
        stringQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'COMPANYALIAS'";
        // Both SETTINGS values are read on every call, so each handler picks up the current alias
        // and backup folder.
        companyCode = genClass.ReturnScaler(strConn, stringQuery);

        // get companies back up directory
        stringQuery = "SELECT NAME FROM SETTINGS WHERE ID = 'WholeFileBackupPath'";
        backupPath = genClass.ReturnScaler(strConn, stringQuery);

        strDistributorCode = Request.QueryString["ERPCode"].ToString();
        strFileType = Request.QueryString["FWHCFileType"].ToString();

        // build file name pattern
        fileName = companyCode + "_" + strDistributorCode + "_" + strFileType + ".*";
        DirectoryInfo dirInfo = new DirectoryInfo(backupPath);
        dirInfo = new DirectoryInfo(backupPath);

        // Get the matching files in the directory.
        FileInfo[] Files = dirInfo.GetFiles(fileName);
        foreach (FileInfo fi in Files)
        {
            fileName = backupPath + "\\" + fi.Name;

            string[] Lines = File.ReadAllLines(fileName);

            foreach (string sLine in Lines)
            {
                // Skips blank lines, lines of 25 characters or fewer after trimming, and any line
                // containing DATERANGE.
                if (sLine.Trim() != "" && sLine.Trim().Length > 25 && !sLine.Trim().Contains("DATERANGE"))
                {
                    // Splits only on commas followed by an even number of double quotes up to the
                    // line end, i.e. commas outside quotes: a,"b,c",d yields three fields.
                    string[] sColumn = Regex.Split(sLine, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");

                    rNew = dtFileDayWiseDifferenceData.NewRow();

                    for (int i = 0; i < sColumn.Count(); i++)
                    {
                        // Quotes are stripped and field i goes to column i. A line with more
                        // fields than columns throws; with fewer fields the remaining columns keep
                        // their defaults. A value that does not convert to the column's type
                        // throws.
                        rNew[dtFileDayWiseDifferenceData.Columns[i]] = sColumn[i].Replace("\"", "");
                    }
                    dtFileDayWiseDifferenceData.Rows.Add(rNew);
                }
            }
        }

        return dtFileDayWiseDifferenceData;
    }
    /// <summary>
    /// Handles a click on one day's link. It takes the chosen day from the hidden field
    /// daywiseDifferenceDataId and compares only that day's rows from the session table and from
    /// the backup files.
    /// </summary>
    public void DownloadDifferentialData(object sender, System.EventArgs e)
    {
        string connectionString = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        DataSet dsTransactionData = new DataSet();
        DataTable dtTransactionData = new DataTable();
        DataTable dtTransactionFile = new DataTable();
        DataTable dtRecordsMissingInDB = new DataTable();
        DataTable dtRecordsMissingInFile = new DataTable();

        try
        {
            string daywiseDifferenceDataIdValue = daywiseDifferenceDataId.Value;

            if (Session["dsDifferencialDBReport"] != null)
                dsTransactionData = (DataSet)Session["dsDifferencialDBReport"];

            // get transaction records from database for that day
            //There can be duplicate records
            DataRow[] drRecordsInDatabase = dsTransactionData.Tables[0].Select("VoucherDate='" + daywiseDifferenceDataIdValue + "'");

            // CopyToDataTable throws on an empty row set, so an empty clone with the same schema
            // is used when the day has no rows.
            if (drRecordsInDatabase != null && drRecordsInDatabase.Count() > 0)
                dtTransactionData = drRecordsInDatabase.CopyToDataTable();
            else
                dtTransactionData = dsTransactionData.Tables[0].Clone();



            dtTransactionFile = dsTransactionData.Tables[0].Clone();

            // get transaction records from backup file for that day
            dtTransactionFile = ReadTransactionFile(dtTransactionFile);
            
            // get transaction records from file for that day
            DataRow[] drRecordsInFile = dtTransactionFile.Select("VoucherDate='" + daywiseDifferenceDataIdValue + "'");

            // At this point this variable holds every file row for the day; it is reassigned two
            // steps below.
            if (drRecordsInFile != null && drRecordsInFile.Count() > 0)
                dtRecordsMissingInDB = drRecordsInFile.CopyToDataTable();
            else
                dtRecordsMissingInDB = dsTransactionData.Tables[0].Clone();

            // Must run before the next line, which overwrites dtRecordsMissingInDB with the
            // reverse comparison.
            dtRecordsMissingInFile = txtToDt.CompareDataTables(dtRecordsMissingInDB, dtTransactionData);
            
            //provide status, are there records missing in database or missing in file
            dtRecordsMissingInDB = txtToDt.CompareDataTables(dtTransactionData, dtRecordsMissingInDB);

            
            // display differentials in screen
            DownloadExcel(dtRecordsMissingInFile, dtRecordsMissingInDB);
        }
        catch (Exception exc)
        {
            exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs: DownloadDifferentialData()", (exc.InnerException ?? exc).Message.ToString());
        }

    }
    /// <summary>
    /// Same comparison as DownloadDifferentialData but over the whole session table with no day
    /// filter, matching the net figure shown on load.
    /// </summary>
    public void DownloadConsolidatedDifferentialData(object sender, System.EventArgs e)
    {
        DataTable dtRecordsMissingInDB = new DataTable();
        DataTable dtRecordsMissingInFile = new DataTable();
        DataTable dtTransactionFile = new DataTable();

        try
        {
            string connectionString = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
            DataSet dsTransactionData = new DataSet();
        
            if (Session["dsDifferencialDBReport"] != null)
                dsTransactionData = (DataSet)Session["dsDifferencialDBReport"];

            DataTable dtTransactionData = dsTransactionData.Tables[0];

            dtTransactionFile = dsTransactionData.Tables[0].Clone();

            // get transaction records from backup file for that day
            dtTransactionFile = ReadTransactionFile(dtTransactionFile);

            // records present in file but missing in database
            dtRecordsMissingInDB = txtToDt.CompareDataTables(dtTransactionFile, dtTransactionData);

            // records present in database but missing in file
            dtRecordsMissingInFile = txtToDt.CompareDataTables(dtTransactionData, dtTransactionFile);

            // display differentials in screen
            DownloadExcel(dtRecordsMissingInDB, dtRecordsMissingInFile);

        }
        catch (Exception exc)
        {
            exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs: DownloadDifferentialData()", (exc.InnerException ?? exc).Message.ToString());
        }
    
    }
    /// <summary>
    /// Adds a Status column to each non-empty table and renders the tables one after another as
    /// HTML. It writes the HTML to a per-user, time-stamped .xls path under the application root
    /// and optionally converts the file via genClass.SaveAsExcel. It then registers a startup
    /// script that opens the file in a popup window.
    /// </summary>
    protected void DownloadExcel(DataTable dtRecordsMissingInDB, DataTable dtRecordsMissingInFile)
    {
        string strHTML = string.Empty;
        string strHTMLTableRecordsMissingInDB = string.Empty;
        string strHTMLTableRecordsMissingInFile = string.Empty;

        try
        {
            // An empty table gets no Status column and contributes an empty string, so the output
            // can hold one, both or neither table.
            if (dtRecordsMissingInDB.Rows.Count > 0)
            {
                DataColumn dc = new DataColumn("Status", typeof(System.String));
                dc.DefaultValue = "Data missing in Database";
                dtRecordsMissingInDB.Columns.Add(dc);

                strHTMLTableRecordsMissingInDB = ConvertDataTableToHTML(dtRecordsMissingInDB);
            }

            if (dtRecordsMissingInFile.Rows.Count > 0)
            {
                DataColumn dc = new DataColumn("Status", typeof(System.String));
                dc.DefaultValue = "Data missing in File";
                dtRecordsMissingInFile.Columns.Add(dc);

                // The line breaks separate the second table from the first when both are present.
                strHTMLTableRecordsMissingInFile = "<br/><br/>" + ConvertDataTableToHTML(dtRecordsMissingInFile);
            }

            strHTML = strHTMLTableRecordsMissingInDB + strHTMLTableRecordsMissingInFile;

            string script = string.Empty;
            string app_path = string.Empty;
            string filePath = string.Empty;
            // Name combines the session user name with a timestamp down to seconds, e.g. user jo
            // gives jo_DistributorDBCompare_ followed by the timestamp and .xls.
            app_path = (string)Session["UserName"] + "_DistributorDBCompare_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            filePath = Server.MapPath(app_path);

            // Deleting first keeps AppendText from adding to an older file with the same name.
            if (File.Exists(filePath))
                File.Delete(filePath);

            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);

            StreamWriter writer = File.AppendText(filePath);
            writer.WriteLine(strHTML);

            writer.Close();

            // A missing IsExcel session value makes ToString throw, and the catch logs it after
            // the HTML file is already written.
            Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel == true)
                genClass.SaveAsExcel(filePath);

            // The popup opens the same relative path that was mapped to disk, so the file must
            // stay under the application root.
            script = "<script language=JavaScript>" +
                    "window.open('" + app_path + "','DistributorDBCompare','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" +
                    "</script>";

            // The fixed key means only one popup script is registered per request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDayWiseDBDifference.aspx.cs: DownloadExcel()", (ex.InnerException ?? ex).Message.ToString());
        }
    }

    /// <summary>
    /// Emits a header row of column names and then one row per data row, with cell values taken
    /// from ToString, so DBNull becomes an empty cell. A table with no rows yields an empty string
    /// with no header.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();

        if (dt.Rows.Count > 0)
        {

            int inti;

            strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            strHTMLBuilder.Append("<tr>");


            for (inti = 0; inti <= dt.Columns.Count - 1; inti++)
            {
                strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[inti].ColumnName + "</td>");
            }


            strHTMLBuilder.Append("</tr>");
            int rowCount = dt.Rows.Count;

            for (inti = 0; inti <= rowCount - 1; inti++)
            {

                strHTMLBuilder.Append("<tr>");

                for (int intj = 0; intj <= dt.Columns.Count - 1; intj++)
                {
                    strHTMLBuilder.Append("<td>" + dt.Rows[inti][intj].ToString() + "</td>");
                }
                strHTMLBuilder.Append("</tr>");
            }

            strHTMLBuilder.Append("</table>");
        }

        return strHTMLBuilder.ToString();
    }
}
