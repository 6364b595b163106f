/*
 * Imports customer class rows from an uploaded .xls workbook into the ImportCustomerClass table.
 * The file is saved under the CustomerClass folder and opened through an Excel OLE DB connection,
 * and the distributor id is cut from its file name. Each data row of Sheet1 becomes one INSERT,
 * and all of them run in one ODBC transaction committed after the last row. Errors appear in
 * lblErrorMsg, and nested finally blocks close both connections.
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
using System.IO;

public class ImportCustomerClass : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label Label1;
    protected FileUpload FileUpload1;
    protected Button btnExcelToDB;
    protected Label lblErrorMsg;
    protected HtmlForm form1;

    private OdbcConnection conn;
    private string connectionString;
    /// <summary>
    /// Created unopened on every request; btnExcelToDB_Click opens it only after the sheet passes
    /// the column check.
    /// </summary>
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
        string connectionString = "";
        string DistributorId = "";

        string filename = Path.GetFileName(FileUpload1.PostedFile.FileName);
        string filepath = Server.MapPath("CustomerClass") + "\\" + filename;        
        OleDbExcel.OleDbConnection conXLS = new OleDbExcel.OleDbConnection();
        try
        {
            // A file not ending in .xls, in any letter case, returns without being saved or any
            // message shown. The outer finally still runs but finds both connections closed.
            if (!string.Equals(Path.GetExtension(filename), ".xls", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            FileUpload1.PostedFile.SaveAs(filepath);
            if (filepath != "")
            {
                int filextension = filepath.LastIndexOf(".");
                // Takes the four characters from the last dot. After the check above these are
                // always ".xls", so this block is entered.
                string split = filepath.Substring(filextension,4);  
                if (split.Equals(".xls", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // HDR=No returns the header as an ordinary first row, which the firstrow
                        // flag below reads but does not insert. IMEX=1 reads mixed-type columns as
                        // text.
                        connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filepath + ";Extended Properties=\"Excel 8.0;HDR=No;IMEX=1\";";
                        conXLS.ConnectionString = connectionString;
                        conXLS.Open();

                        int beginindex = filepath.LastIndexOf("_");
                        int endindex = filepath.LastIndexOf(".");
                        int lengthindex = (beginindex + 1);
                        int strlength = (endindex - lengthindex);
                        // The id is the text between the last underscore and the last dot of the
                        // saved path. Example: ...\Cust_ABC000000000012.xls gives ABC000000000012,
                        // length 15. With no underscore the start is 0 and the whole path before
                        // the dot is taken, which fails the length check.
                        DistributorId = filepath.Substring(lengthindex, strlength);

                        if (DistributorId.Length != 15)
                        {
                            lblErrorMsg.Text = "Invalid DistributorId in Filename";
                        }

                        else
                        {
                            OleDbExcel.OleDbCommand cmdreadheader = new OleDbExcel.OleDbCommand("SELECT TOP 1 * FROM [Sheet1$]", conXLS);
                            OleDbExcel.OleDbDataReader drreadheader = cmdreadheader.ExecuteReader();

                            // Only the width of the first row is checked. At least 14 columns are
                            // needed because the insert reads columns 0 to 13, and any further
                            // columns are ignored.
                            if (drreadheader.FieldCount >= 14)
                            {
                                bool firstrow = false;
                                conn.Open();
                                OdbcTransaction trans = conn.BeginTransaction();
                                OleDbExcel.OleDbCommand cmd = new OleDbExcel.OleDbCommand("SELECT * FROM [Sheet1$]", conXLS);
                                OleDbExcel.OleDbDataReader dr = cmd.ExecuteReader();
                                while (dr.Read())
                                {
                                    // 25 target columns are filled from 14 sheet columns. Every Id
                                    // column except DISTRIBUTORID and CustomerId gets an empty
                                    // string, written as the '' placed before its name value.
                                    string insertquery = "INSERT INTO ImportCustomerClass ([DISTRIBUTORID],[CustomerId],[Name],[AreaId],[Area],[LicenceTypeId],[LicenceType],[LicenceNo],[Sales],[BeatId],[Beat],[DBSRId],[DBSR],[CustomerClassId],[CustomerClass],[CDOSId],[CDOS],[CustomerGroupId],[CustomerGroup],[FirmNameId],[FirmName] ,[OctroiZoneId],[OctroiZone],[TSMId],[TSM]) values (";
                                    insertquery += "'" + DistributorId.Replace("'", "''") + "',";
                                    // Column 0 is left-padded with zeros to 15 characters: 123
                                    // becomes 000000000000123, and longer values stay unchanged.
                                    // Each value has its quotes doubled so it stays inside its SQL
                                    // literal.
                                    insertquery += "'" + dr.GetValue(0).ToString().PadLeft(15, '0').Replace("'", "''") + "',";
                                    insertquery += "'" + dr.GetValue(1).ToString().Replace("'", "''") + "',";
                                    insertquery += "'','" + dr.GetValue(2).ToString().Replace("'", "''") + "',"; // Area
                                    insertquery += "'','" + dr.GetValue(3).ToString().Replace("'", "''") + "',"; //LicenceType
                                    insertquery += "'" + dr.GetValue(4).ToString().Replace("'", "''") + "',";
                                    insertquery += "'" + dr.GetValue(5).ToString().Replace("'", "''") + "',"; //sales
                                    // Sheet columns 6 to 13 fill the eight pairs from BeatId to
                                    // TSM, each as an empty id followed by the cell text.
                                    for (int i = 6; i < 14; ++i)
                                    {
                                        insertquery += "'','" + dr.GetValue(i).ToString().Replace("'", "''") + "',"; 
                                    }
                                    // Drops the comma left after the last value, then closes the
                                    // value list.
                                    insertquery = insertquery.Substring(0, insertquery.Length - 1) + ")";

                                    if (firstrow)
                                    {
                                        OdbcCommand odcmd = new OdbcCommand(insertquery, conn, trans);
                                        odcmd.ExecuteNonQuery();
                                    }
                                    firstrow = true;

                                    insertquery = "";
                                }
                                // Reached only when every insert succeeded. An exception in any
                                // insert jumps to the catch and skips the commit.
                                trans.Commit();
                            }
                            else
                            {
                                lblErrorMsg.Text = "Please Check Column Name or No Of COlumn";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        lblErrorMsg.Text = ex.Message;
                    }

                    finally
                    {
                        if (conXLS.State == System.Data.ConnectionState.Open)
                        {
                            conXLS.Close();
                        }
                        if (conn.State == System.Data.ConnectionState.Open)
                        {
                            conn.Close();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            lblErrorMsg.Text = ex.Message;
        }
        finally
        {
            if (conXLS.State == System.Data.ConnectionState.Open)
            {
                conXLS.Close();
            }
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
}
