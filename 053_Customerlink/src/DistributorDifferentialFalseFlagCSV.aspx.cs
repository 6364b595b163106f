/*
 * Clears the differential-import setting for every distributor listed in an uploaded
 * comma-separated file and shows each row with its result in a grid. Page_Load builds two ODBC
 * connections from the same connection string. In the click handler, con stays open across the
 * whole loop for name lookups, while conn is opened and closed around each row's update.
 * DataSetGet turns the saved file into a DataTable whose columns come from its header line. The
 * handler then appends two columns and fills them by position.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.IO;
using System.Data.SqlClient;
using System.Data.OleDb;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using AltaTec;

public class DistributorDifferentialFalseFlagCSV : System.Web.UI.Page
{
   #region Global Declaration
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    private String targetId = String.Empty;
    private string distId, itemCode, itemName, itemId, itemBPC;
    private string connectionString;
    private string tableName;
    private string fromDate;
    private string toDate;
    private string strItem;
    private string module;
    private bool successFlag;
    private OdbcCommand cmd;
    private OdbcDataReader dataReader;
    private bool QuantityInCase;
    private bool UnitFromVolume;
    private int UniqueItemID;
    private int OpeningStock;
    private OdbcConnection con;
    private OdbcConnection conn;
    private String distributorId = String.Empty;
    private String code = string.Empty;
    private string Query = string.Empty;
    String PeriodRejectedDiffPath = String.Empty;
    String oldTargetId = String.Empty;
    Addlink link = new Addlink();
    string strPrefix = "";
    string COMPANYALIAS = "";
    AltaTec.TextToDataTable objImportClass = new AltaTec.TextToDataTable();
    string strCommonDateFormat = "dd/MMM/yyyy";
    string strExcludeFiles = "";
    #endregion

    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager1;
    protected FileUpload FileUpload1;
    protected Button btnImportExcel;
    protected Label errLbl;
    protected Label lblMessage;
    protected HtmlGenericControl dvGrid;
    protected DataGrid gvDiffCutOffCSV;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
      

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection();
        con.ConnectionString = connectionString;

        conn = new OdbcConnection();
        conn.ConnectionString = connectionString;

        if (!Page.IsPostBack)
        {
            lblMessage.Text = ""; 
            

            

            // Convert.ToInt32 turns a missing session value into 0, so without a positive RowCount
            // the grid shows every row on one page.
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            if (RowCount > 0)
            {
                gvDiffCutOffCSV.AllowPaging = true;
                gvDiffCutOffCSV.PageSize = RowCount;
            }
            else
            {
                gvDiffCutOffCSV.AllowPaging = false;
            }
        }
    }

    /// <summary>
    /// The first line supplies the column names and each later line is split on the separator. A
    /// line whose field count differs from the header's is dropped without notice, so a comma
    /// inside a value loses that row. Values are neither trimmed nor unquoted.
    /// </summary>
    private System.Data.DataTable DataSetGet(string filename, char separatorChar)
    {
        StreamReader sr = new StreamReader(filename);
        string strLine = sr.ReadLine();
        string[] strArray;
        DataTable dt = new DataTable();
        foreach (string rowData in strLine.Split(separatorChar))
        {
            dt.Columns.Add(new DataColumn(rowData));
        }
        while (!sr.EndOfStream)
        {
            strLine = sr.ReadLine();
            strArray = strLine.Split(separatorChar);
            if (strArray.Length == dt.Columns.Count)
            {
                DataRow dr = dt.NewRow();
                dr.ItemArray = strArray;
                dt.Rows.Add(dr);
            }
        }
        sr.Close();
        sr.Dispose();
        return dt;
    }


    protected void btnImportExcel_click(Object sender, EventArgs e)
    {
        lblMessage.Text = "";
        errLbl.Text = "";
        

        if (FileUpload1.FileName != "")
        {
            try
            {
                con.Open();


                DataTable dtGrid = new DataTable();

                DataColumn colNew1 = new DataColumn("DistributorId", typeof(System.String));
                dtGrid.Columns.Add(colNew1);

                String strFilePath = Path.GetFileName(FileUpload1.PostedFile.FileName);
                // Whatever extension the upload had, the copy is saved as .csv under
                // ManualExcelSheet, so a later upload with the same base name overwrites it.
                String SavePath = Server.MapPath("ManualExcelSheet") + "\\" + Path.ChangeExtension(strFilePath, ".csv");
                FileUpload1.PostedFile.SaveAs(SavePath);
                DataTable objMasterDT = DataSetGet(SavePath, ',');

                    // The loop writes these two columns by index 1 and 2. That lands on them only
                    // when the file has a single id column; with more columns, the file's own
                    // second and third values are overwritten instead.
                    colNew1 = new DataColumn("Distributor", typeof(System.String));
                    objMasterDT.Columns.Add(colNew1);

                    colNew1 = new DataColumn("Message", typeof(System.String));
                    objMasterDT.Columns.Add(colNew1);

                    for (int m = 0; m <= objMasterDT.Rows.Count - 1; m++)
                    {

                        // Ids are left-padded with zeros to 15 characters, so "1234" becomes
                        // "000000000001234"; a value already 15 or more long is unchanged.
                        distributorId = objMasterDT.Rows[m][0].ToString().PadLeft(15, '0');

                        OdbcCommand cmd1 = new OdbcCommand("SELECT Distributor+'_'+erpcode FROM PDistributor WHERE DISTRIBUTORID = ?", con);
                        cmd1.Parameters.AddWithValue("@DistributorId", distributorId);
                        object obj = cmd1.ExecuteScalar();
                        // When no distributor matches, the Distributor cell stays empty, but the
                        // update below still runs for that id.
                        if ((obj != null) && (!Convert.IsDBNull(obj)))
                        {
                            objMasterDT.Rows[m][1] = obj.ToString();
                        }

                        conn.Open();
                        OdbcCommand cmd = new OdbcCommand();

                        cmd.CommandText = "update DistributorFileTypeSettings set IsDifferentialImport='false'," +
                            "DiffCutOffDate=NULL where  Distributorid=? ";
                        cmd.Parameters.AddWithValue("@DistributorId", distributorId);

                        cmd.Connection = conn;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        conn.Close();

                        // The message is written whatever number of rows the update affected,
                        // including none.
                        objMasterDT.Rows[m][2] = "Flag set to False and DiffCutOffDate set to NULL";

                    }



                    dtGrid.AcceptChanges();
                    gvDiffCutOffCSV.DataSource = objMasterDT;
                    gvDiffCutOffCSV.DataBind();

                con.Close();
            }
            catch (Exception exc)
            {
                // Rows handled before the failing one have already been updated. The grid is not
                // rebound, and the log names the id that was being processed.
                exp.WriteToLog("DistributorDifferentialFalseFlagCSV page, btnImportExcel_click method for dist " + distributorId, exc.Message);
                errLbl.Text = "Error While Imporing Excel Sheet.";
            }
        }
        else
        {
            errLbl.Text = "Select File";
        }

    }

    
}
