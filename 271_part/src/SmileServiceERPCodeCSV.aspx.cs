/*
 * Imports a CSV of distributor ids and codes into the SmileServiceERPCodeMapping table. The click
 * handler saves the upload under the ManualExcelSheet folder and parses it with DataSetGet. For
 * each row it updates an existing mapping, inserts a new one when the distributor exists in
 * PDistributor, or otherwise lists the row in the grid as an error. Successful writes go to the
 * audit log through AddToAuditLog and failed writes to the Export log. Page_Load only sets up grid
 * paging on first load.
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
using System.IO;
using System.Data.OleDb;

public partial class SmileServiceERPCodeCSV : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    string strLoginId = string.Empty;
    /// <summary>
    /// These fields hold the current row's values during an import; each loop iteration overwrites
    /// them.
    /// </summary>
    string distributorId = string.Empty;
    string Query = string.Empty;
    string SmileServiceERPCode = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            lblMessage.Text = "";
            // Convert.ToInt32 turns a missing session value into 0, so without a RowCount the grid
            // shows all rows unpaged.
            int viewRows = Convert.ToInt32(Session["RowCount"]);
            if (viewRows > 0)
            {
                // View only the specified number of rows 
                gvSmileServiceERPCodeCSV.AllowPaging = true;
                gvSmileServiceERPCodeCSV.PageSize = viewRows;
            }
            else
            {
                // View all rows
                gvSmileServiceERPCodeCSV.AllowPaging = false;
            }
        
        }
           
    }
    /// <summary>
    /// Kept as a page field and reassigned by every update or insert, so it only reflects the last
    /// write.
    /// </summary>
    bool successFlag = false;
    protected void btnImportExcel_Click(object sender, EventArgs e)
    {
        // An empty file name means no file was chosen, so the handler stops before touching disk
        // or database.
        if (FileUpload1.PostedFile.FileName == "")
        {
            errLbl.Text = "Please select File for Upload";
            return;
        }
        else
        {
            errLbl.Text = "";
        }
        try
        {
            // Collects rows whose distributor id matches no distributor, so they can be shown
            // together in the grid after the loop.
            DataTable dtErrorData = new DataTable();
            DataColumn dtCol = new DataColumn("Id", typeof(string));
            dtErrorData.Columns.Add(dtCol);
            dtCol = new DataColumn("DistributorId", typeof(string));
            dtErrorData.Columns.Add(dtCol);
            dtCol = new DataColumn("SmileServiceERPCode", typeof(string));
            dtErrorData.Columns.Add(dtCol);
            // Only the file name part of the client path is kept, and the extension is forced to
            // .csv, so "codes.txt" is saved as "codes.csv".
            string fileName = Path.ChangeExtension(Path.GetFileName(FileUpload1.PostedFile.FileName), ".csv");
            string filepath = Server.MapPath("ManualExcelSheet") + "\\" + fileName;
            FileUpload1.PostedFile.SaveAs(filepath);
            // The first line of the file becomes the column names, so the loop reads fields by
            // position: 0 is the distributor id and 1 is the code.
            DataTable dtExcelData = DataSetGet(filepath, ',');
            lblMessage.Text = "";
            for (int i = 0; i <= dtExcelData.Rows.Count - 1; i++)
            {
                // Ids are left-padded with zeros to 15 characters before lookup, e.g. "12345"
                // becomes "000000000012345"; longer values are unchanged.
                distributorId = dtExcelData.Rows[i][0].ToString().PadLeft(15, '0');
                SmileServiceERPCode = dtExcelData.Rows[i][1].ToString();               
                Query = "";
                Query = "SELECT SmileServiceERPCode FROM dbo.SmileServiceERPCodeMapping WHERE DistributorId = '" + distributorId.ToString().Replace("'", "''") + "'";
                string Id = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                // A non-empty result is taken to mean a mapping already exists for this
                // distributor, so it is updated rather than inserted.
                if (Id.ToString() != "")
                {
                    Query = "";
                    Query = "update dbo.SmileServiceERPCodeMapping set SmileServiceERPCode = '" + SmileServiceERPCode.ToString().Replace("'", "''") + "' where  DistributorId = '" + distributorId.ToString().Replace("'", "''") + "'";
                    successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    if (successFlag == true)
                    {                                                
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "SmileServiceERPCodeCSV : DistributorId : " + distributorId.ToString() + ",SmileServiceERPCode : " + SmileServiceERPCode + " ", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        // Set by any successful row, so this message can appear alongside error
                        // rows from the same file.
                        lblMessage.Text = "File Imported Successfully";
                    }
                    else
                    {                      
                        exp.WriteToLog("SmileServiceERPCodeCSV Page", "Error while Updating SmileServiceERPCodeMapping");
                    }
                }
                else
                {
                    Query = "";
                    Query = "SELECT DistributorId FROM dbo.PDistributor WHERE DistributorId = '" + distributorId.ToString().Replace("'", "''") + "'";
                    string distributorid = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                    // A new mapping is only inserted when the padded id exists in PDistributor.
                    if (distributorid.ToString() != "")
                    {
                        Query = "";
                        // The insert has no column list, so it depends on the table's columns
                        // being distributor id then code.
                        Query = "Insert into dbo.SmileServiceERPCodeMapping values ('" + distributorId.ToString().Replace("'", "''") + "','" + SmileServiceERPCode.ToString().Replace("'", "''") + "')";
                        successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        if (successFlag == true)
                        {
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "DistributorDivisionMailLagDays : DistributorId : " + distributorId.ToString() + ",SmileServiceERPCode : " + SmileServiceERPCode + " ", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            lblMessage.Text = "File Imported Successfully";
                        }
                        else
                        {                            
                            exp.WriteToLog("SmileServiceERPCodeCSV page", "Error while Inserting dbo.SmileServiceERPCodeMapping");
                        }
                    }
                    else
                    {
                        DataRow dtErrorRow = dtErrorData.NewRow();
                        // The error grid shows the raw value from the file, not the zero-padded
                        // id.
                        dtErrorRow["DistributorId"] = dtExcelData.Rows[i][0].ToString();
                        dtErrorRow["SmileServiceERPCode"] = dtExcelData.Rows[i][1].ToString();
                        dtErrorData.Rows.Add(dtErrorRow);
                        dtErrorData.AcceptChanges();
                        // The grid is rebound after every error row, so after the loop it shows
                        // all of them.
                        gvSmileServiceERPCodeCSV.DataSource = dtErrorData;
                        gvSmileServiceERPCodeCSV.DataBind();
                        errLbl.Text = "Below entries does not exists.";
                    }                                    
                }
            }
        }
        catch (Exception err)        
        {
            exp.WriteToLog("SmileServiceERPCodeCSV page, btnImportExcel_click method", err.Message);
            errLbl.Text = "Error While Imporing File.";
        }
    }
    /// <summary>
    /// Splits each line on the separator without handling quotes. For an empty file, ReadLine
    /// returns null, so Split throws and the caller's catch reports the failure.
    /// </summary>
    private DataTable DataSetGet(string filename, char separatorChar)
    {
        using (var sr = new StreamReader(filename))
        {
            string rowValue = sr.ReadLine();
            string[] arrValues = null;
            arrValues = rowValue.Split(separatorChar);
            DataTable dtValues = new DataTable();
            foreach (string col in arrValues)
            {
               dtValues.Columns.Add(new DataColumn(col));
            }

            while (!sr.EndOfStream)
            {
                rowValue = sr.ReadLine();
                arrValues =  rowValue.Split(separatorChar);
                // Lines whose field count differs from the header are skipped silently; with a
                // two-column header, "12,A,B" gives three fields and is dropped.
                if (arrValues.Length == dtValues.Columns.Count)
                {
                   DataRow dr  = dtValues.NewRow();
                    dr.ItemArray = arrValues;
                    dtValues.Rows.Add(dr);
                }
            }
            return dtValues;
        }
    }
}
