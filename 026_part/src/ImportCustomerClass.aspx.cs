/*
 * Imports customer-class rows from an uploaded .xls workbook into the ImportCustomerClass table.
 * The upload is saved under the CustomerClass folder and read through the Jet OLE DB provider.
 * Each row of Sheet1 after the first becomes one parameterised INSERT on an ODBC transaction,
 * which is committed only after the whole sheet has been read. The distributor id does not come
 * from the sheet; it is cut from the file name. Problems are reported through lblErrorMsg, and the
 * finally block closes whichever connections are open on every path.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.OleDb;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
public partial class ImportCustomerClass : System.Web.UI.Page
{
    
    /// <summary>
    /// Page_Load creates this on every request, and btnExcelToDB_Click relies on that.
    /// </summary>
    OdbcConnection conn;
    string connectionString;
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        if (!IsPostBack)
        {
            lblErrorMsg.Text = "";
        }
    }
    protected void btnExcelToDB_Click(object sender, EventArgs e)
    {
        string conStr;
        string DistributorId;
        string sheetName;
        // Only the file-name part of the client path is kept, so any client folder names in the
        // upload are dropped.
        sheetName = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string serverFileName = Server.MapPath("CustomerClass") + "\\" + sheetName;
        OleDbConnection excelConnection = new OleDbConnection();
        OdbcTransaction trans = null;
        try
        {
            conn.Open();
            // The transaction opens before the file checks, so an early return leaves it
            // uncommitted and the finally block only closes the connection.
            trans = conn.BeginTransaction();
            if (serverFileName != "")
            {
                string extension = Path.GetExtension(sheetName);
                // The comparison is case-sensitive, so only a lowercase .xls extension is
                // imported; any other file does nothing.
                if (extension.Equals(".xls"))
                {
                    FileUpload1.PostedFile.SaveAs(serverFileName);

                    // HDR=No returns the header row as data, which TopHead later skips; IMEX=1
                    // reads mixed-type columns as text.
                    conStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + serverFileName + ";Extended Properties=\"Excel 8.0;HDR=No;IMEX=1\";";
                    excelConnection.ConnectionString = conStr;
                    excelConnection.Open();
                    // The id is the text between the last underscore and the last dot of the full
                    // saved path; for example, "Sales_ABCDE1234567890.xls" gives
                    // "ABCDE1234567890", which is exactly the 15 characters required.
                    int x = serverFileName.LastIndexOf("_");
                    int y = serverFileName.LastIndexOf(".");
                    int x1 = x + 1;
                    int y1 = y - x1;
                   
                    DistributorId = serverFileName.Substring(x1,y1);
                    if (DistributorId.Length !=  15)
                    {
                        lblErrorMsg.Text = "Invalid DistributorId in Filename";
                        return;
                    }

                    string cols = "CUSTOMERID, NAME, AREA, LICENCETYPE, LICENCENO, SALES, BEAT, DBSR, CUSTOMERCLASS, CDOS, CUSTOMERGROUP, FIRMNAME, OCTROIZONE, TSM";
                    string[] mycols = cols.Split(',');

                    // A one-row read only checks that the sheet has at least 14 columns; any extra
                    // columns are ignored.
                    OleDbCommand command = new OleDbCommand("SELECT TOP 1 * FROM [Sheet1$]", excelConnection);
                    OleDbDataReader dr = command.ExecuteReader();
                    if (dr.FieldCount >= 14)
                    {
                        bool TopHead = false;
                        command = new OleDbCommand("SELECT * FROM [Sheet1$]", excelConnection);
                        dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            // Each sheet column maps to a pair of target columns, 25 in all; the
                            // Id columns receive an empty literal and the name columns take the
                            // sheet value.
                            string query = "INSERT INTO " + "ImportCustomerClass" + " ([DISTRIBUTORID],[CustomerId],[Name],[AreaId],[Area],[LicenceTypeId],[LicenceType],[LicenceNo],[Sales],[BeatId],[Beat],[DBSRId],[DBSR],[CustomerClassId],[CustomerClass],[CDOSId],[CDOS],[CustomerGroupId],[CustomerGroup],[FirmNameId],[FirmName] ,[OctroiZoneId],[OctroiZone],[TSMId],[TSM]) values (";
                            List<string> values = new List<string>();

                            query += "?,"; values.Add(DistributorId);
                            // Customer ids are left-padded with zeros to 15 characters, so "4711"
                            // becomes "000000000004711".
                            query += "?,"; values.Add(dr.GetValue(0).ToString().PadLeft(15,'0'));
                            query += "?,"; values.Add(dr.GetValue(1).ToString());

                            query += "'',?,"; values.Add(dr.GetValue(2).ToString());
                            query += "'',?,"; values.Add(dr.GetValue(3).ToString());
                            query += "?,"; values.Add(dr.GetValue(4).ToString());
                            query += "?,"; values.Add(dr.GetValue(5).ToString());
                            // Sheet columns 6 to 13, beat through TSM, each get an empty Id
                            // literal before their value.
                            for (int cnt = 6; cnt < 14; cnt++)
                            {
                                query += "'',?,"; values.Add(dr.GetValue(cnt).ToString());
                            }

                            // This drops the trailing comma left after the last placeholder and
                            // closes the VALUES list.
                            query = query.Substring(0, query.Length - 1) + ")";
                            // Because of HDR=No the first row read is the header, so its statement
                            // is built but never run.
                            if (TopHead == true)
                            {
                                OdbcCommand cmd = new OdbcCommand(query, conn, trans);
                                foreach (string value in values)
                                {
                                    // ODBC parameters are positional, so they are added in the
                                    // same order as the 15 ? markers.
                                    cmd.Parameters.AddWithValue("?", value);
                                }
                                cmd.ExecuteNonQuery();

                            }
                            TopHead = true;
                            query = "";
                        }
                        // The commit runs only after every row has been inserted; an exception
                        // from any insert skips it.
                        trans.Commit();
                    }
                    else
                    {
                        lblErrorMsg.Text = "Please Check Column Name or No Of COlumn";
                        return;
                    }
                    

                    //SheetName only one sheet available
                }
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is shown; no success text is ever set.
            lblErrorMsg.Text = ex.Message;
        }
        finally
        {
            if (excelConnection.State == ConnectionState.Open)
                excelConnection.Close();
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
}
