/*
 * Imports customer rows from an uploaded Excel sheet into the ImportCustomerClass table over ODBC.
 * Page_Load opens the shared ODBC connection on every request. The button handler saves an .xls
 * upload, takes a distributor id from the file name, and reads Sheet1 through an OLE DB
 * connection. It then inserts one parameterised row per data row using the shared connection. Both
 * connections are closed when the handler ends.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Data.OleDb;
using System.IO;
using System.Data.SqlClient;


public partial class ImportCustomerClass : System.Web.UI.Page
{
    /// <summary>
    /// Opened in Page_Load and used by btnExcelToDB_Click for every insert, so a postback relies on
    /// Page_Load having run first.
    /// </summary>
    private OdbcConnection conn = null;   
    private string connectionString; 
    protected void Page_Load(object sender, EventArgs e)
    {    
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        conn.Open();

        if (!IsPostBack)
        {
            
            lblErrorMsg.Text = "";
        }
    }

    /// <summary>
    /// Closes the shared connection at page unload if one was created, covering requests where the
    /// button handler did not close it.
    /// </summary>
    private void Page_Unload(object sender, EventArgs e)
    {
        if (conn != null)
        {
            conn.Close();
        }
    }

    /// <summary>
    /// Files whose extension is not .xls are skipped without setting any message.
    /// </summary>
    protected void btnExcelToDB_Click(object sender, EventArgs e)
    {
        string ConStr = "", CreditorId = "";
        string fileName = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string savePath = Server.MapPath("CustomerClass") + "" + "\\" + fileName;

        OleDbConnection ExcelConn = new OleDbConnection();

        try
        {
            if (savePath != "")
            {
                string extension = Path.GetExtension(fileName);

                if (extension.Equals(".xls", StringComparison.OrdinalIgnoreCase))
                {
                    FileUpload1.PostedFile.SaveAs(savePath);
                    ConStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + savePath + ";Extended Properties=\"Excel 8.0;HDR=No;IMEX=1\";";
                    ExcelConn.ConnectionString = ConStr;
                    ExcelConn.Open();
                    // The distributor id is the text between the last '_' and the last '.', e.g.
                    // "Import_000000000012345.xls" gives "000000000012345".
                    int cnt = savePath.LastIndexOf("_")+1;
                    int ndx = savePath.LastIndexOf(".");
                    int len = ndx - cnt;
                    CreditorId = savePath.Substring(cnt, len);

                    // Returning here still runs the finally block, so both connections are closed.
                    if (CreditorId.Length !=15)
                    {     
                        lblErrorMsg.Text = "Invalid DistributorId in Filename";
                        return;
                    }

                    string createtext = "CUSTOMERID, NAME, AREA, LICENCETYPE, LICENCENO, SALES, BEAT, DBSR, CUSTOMERCLASS, CDOS, CUSTOMERGROUP, FIRMNAME, OCTROIZONE, TSM";
                    string[] createlist = createtext.Split(',');

                    OleDbCommand chk = new OleDbCommand("SELECT TOP 1 * FROM [Sheet1$]", ExcelConn);
                    OleDbDataReader dr = chk.ExecuteReader();

                    // At least 14 columns are needed because the insert below reads fields 0 to
                    // 13.
                    if (dr.FieldCount >= 14)
                    {
                        Boolean firstRow = false;
                        
                        OleDbCommand selectinfobalances = new OleDbCommand("SELECT * FROM [Sheet1$]", ExcelConn);
                        dr = selectinfobalances.ExecuteReader();
                        while (dr.Read())
                        {
                            OdbcCommand cmdinfo = new OdbcCommand();
                            // Each "?" placeholder is bound by position, so parameters must be
                            // added in the same order as the placeholders. The 14 sheet columns
                            // plus the distributor id fill 25 target columns, with every Id column
                            // except CustomerId set to an empty literal.
                            string insert = "INSERT INTO ImportCustomerClass ([DISTRIBUTORID],[CustomerId],[Name],[AreaId],[Area],[LicenceTypeId],[LicenceType],[LicenceNo],[Sales],[BeatId],[Beat],[DBSRId],[DBSR],[CustomerClassId],[CustomerClass],[CDOSId],[CDOS],[CustomerGroupId],[CustomerGroup],[FirmNameId],[FirmName] ,[OctroiZoneId],[OctroiZone],[TSMId],[TSM]) values (";
                            insert += "?,";
                            cmdinfo.Parameters.AddWithValue("DistributorId", CreditorId);
                            
                            insert += "?,";
                            // Customer ids are left-padded with zeros to 15 characters, e.g. "123"
                            // becomes "000000000000123".
                            cmdinfo.Parameters.AddWithValue("CustomerId", dr.GetValue(0).ToString().PadLeft(15,'0'));
                            insert += "?,";
                            cmdinfo.Parameters.AddWithValue("Name", dr.GetValue(1).ToString());
                            insert += "'',?,";
                            cmdinfo.Parameters.AddWithValue("Area", dr.GetValue(2).ToString());

                            insert += "'',?,";
                            cmdinfo.Parameters.AddWithValue("LicenceType", dr.GetValue(3).ToString());

                            insert += "?,";
                            cmdinfo.Parameters.AddWithValue("LicenceNo", dr.GetValue(4).ToString());
                            insert += "?,";
                            cmdinfo.Parameters.AddWithValue("Sales", dr.GetValue(5).ToString());
                            // Columns 6–13 map to the Beat through TSM pairs, each preceded by an
                            // empty Id literal.
                            for(int j=6;j<14;j++)
                            { 
                               insert += "'',?,";
                               cmdinfo.Parameters.AddWithValue("Column" + j, dr.GetValue(j).ToString());
                            }
                           
                            // Drops the trailing comma left by the last "?," before closing the
                            // value list.
                            insert = insert.Substring(0, insert.Length - 1) + ")";

                            // With HDR=No the header row comes back as data, so the first row read
                            // is skipped and only the rows after it are inserted.
                            if (firstRow == true)
                            {
                                cmdinfo.CommandText = insert;
                                cmdinfo.Connection = conn;
                               cmdinfo.ExecuteNonQuery();

                            }
                            firstRow = true;
                            insert = "";
                        }

                     }
                     else
                     {
                         lblErrorMsg.Text = "Please Check Column Name or No Of COlumn";
                     }
                   }
               }
        }
        catch (Exception ex)
        {
            // Any failure in saving, reading or inserting is shown to the user. Rows already
            // inserted stay in the table.
            lblErrorMsg.Text = ex.Message;
         }
        finally
        {
            if (ExcelConn.State == ConnectionState.Open)
            {
                ExcelConn.Close();
            }
            
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
}
