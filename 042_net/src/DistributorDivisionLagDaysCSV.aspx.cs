/*
 * Imports a comma-separated file of division, distributor and lag-day values into the
 * DistributorDivisionMailLagDays table and lists the rows it could not import in a grid. The
 * button handler saves the upload to disk, reads it into a DataTable through DataSetGet, then
 * handles each row in turn. A row updates an existing division/distributor pair, or is inserted
 * when both ids exist in their master tables, or is otherwise set aside as missing data. Page_Load
 * must run first on each request because it caches the login id that inserts record.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;

public partial class DistributorDivisionLagDaysCSV : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Working values for the row being processed; each loop iteration overwrites them.
    /// </summary>
    string divisionId = string.Empty;
    string distributorId = string.Empty;
    string lagDays = string.Empty;
    private bool successFlag;
    string Query = string.Empty;
    string olddivisionId = string.Empty;
    string olddistributorId = string.Empty;
    /// <summary>
    /// Set from the session in Page_Load on every request, including postbacks, so the insert in
    /// the button handler can store it.
    /// </summary>
    private string strLoginId = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        if (!Page.IsPostBack)
        {
            lblMessage.Text = "";
            // Convert.ToInt32 turns a missing session value into 0, so paging stays off unless a
            // positive row count was stored.
            int rowCount = Convert.ToInt32(Session["RowCount"]);

            if (rowCount > 0)
            {
                gvDistDivLagDaysCSV.AllowPaging = true;
                gvDistDivLagDaysCSV.PageSize = rowCount;

            }
            else
            {
                gvDistDivLagDaysCSV.AllowPaging = false;
            }
        }
    }
    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null passes through unchanged.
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
    /// Treats the first line as column headers and every later line as a data row split on
    /// separatorChar. An empty file makes the first ReadLine null and the Split throw, and
    /// duplicate header names make Columns.Add throw; the caller's catch handles both.
    /// </summary>
    private DataTable DataSetGet(string filename, char separatorChar)
    {
        using (StreamReader sr = new StreamReader(filename))
        {
            string strValue = sr.ReadLine();
            string[] strData;
            //getting first column names
            strData = strValue.Split(separatorChar);

            //Initialize the dataset
            DataTable dt = new DataTable();
            DataRow dr;
            foreach (string s in strData)
            {
                //creating columns based on number of columns in our file
                dt.Columns.Add(new DataColumn(s));
            }
            while (!sr.EndOfStream)
            {
                //get the rest of the rows from the file
                strData = sr.ReadLine().Split(separatorChar);
                //make sure the number of fields match the number of columns
                if (strData.Length == dt.Columns.Count)
                {
                    dr = dt.NewRow();
                    dr.ItemArray = strData;
                    dt.Rows.Add(dr);
                }
            }
            //send the detail back to the caller
            return dt;
        }

    }
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        try
        {
            // Collects rows that could not be saved, with a reason column, for display after the
            // import.
            DataTable dtTemp = new DataTable();
            DataColumn dtColumn = new DataColumn("DivisionId", typeof(System.String));
            dtTemp.Columns.Add(dtColumn);
            dtColumn = new DataColumn("DistributorId", typeof(System.String));
            dtTemp.Columns.Add(dtColumn);
            dtColumn = new DataColumn("LagDays", typeof(System.String));
            dtTemp.Columns.Add(dtColumn);
            dtColumn = new DataColumn("MissingData", typeof(System.String));
            dtTemp.Columns.Add(dtColumn);

            // Keeps only the uploaded file's name and forces a .csv extension before saving it in
            // the ManualExcelSheet folder.
            String FileName = Path.ChangeExtension(Path.GetFileName(FileUpload1.PostedFile.FileName), ".csv");
            string FilePath = Server.MapPath("ManualExcelSheet") + '\\' + FileName;
            FileUpload1.PostedFile.SaveAs(FilePath);

            DataTable data = DataSetGet(FilePath, ',');

            // Columns are read by position, not by header name, so a file with fewer than three
            // columns throws and stops the import.
            for (int i = 0; i <= data.Rows.Count - 1; i++)
            {
                // Left-pads ids to 15 characters to match the stored key form, e.g. "123" becomes
                // "000000000000123"; longer values stay as they are.
                divisionId = data.Rows[i][0].ToString().PadLeft(15, '0');
                distributorId = data.Rows[i][1].ToString().PadLeft(15, '0');
                lagDays = data.Rows[i][2].ToString();
                Query = "";
                Query = "SELECT LagDays FROM dbo.DistributorDivisionMailLagDays WHERE DivisionId = '" + SqlText(divisionId) + "' AND DistributorId = '" + SqlText(distributorId) + "'";
                string Compare = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                // A non-empty result means the pair already has a row, so its lag days are
                // updated; otherwise the row is inserted only after both ids are validated.
                if (Compare.ToString() != "")
                {
                    Query = "";
                    Query = "update dbo.DistributorDivisionMailLagDays set LagDays = '" + SqlText(lagDays) + "' where DivisionId = '" + SqlText(divisionId) + "' AND DistributorId = '" + SqlText(distributorId) + "'";
                    successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    if (successFlag)
                    {
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "DistributorDivisionMailLagDays : divisionId : " + divisionId.ToString() + ",DistributorId : " + distributorId.ToString() + ",lagDays : " + lagDays + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                    else
                    {
                        exp.WriteToLog("DistributorDivisionMailLagDays ExcelSheet page, SaveData function", "Error while Inserting dbo.erpproductmapping");
                    }
                }
                else
                {
                    Query = "";
                    Query = "SELECT Id FROM dbo.subgroupmaster WHERE Groupid = 'Division' AND Id = '" + SqlText(divisionId) + "'";
                    string divCompare = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                    Query = "";
                    Query = "SELECT DistributorId FROM dbo.PDistributor WHERE DistributorId = '" + SqlText(distributorId) + "'";
                    string distCompare = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                    // Both the division (as a 'Division' subgroup) and the distributor must exist
                    // before a new row is written.
                    if (divCompare.ToString() != "" && distCompare.ToString() != "")
                    {
                        Query = "";
                        // The column-less insert depends on the table's column order: division,
                        // distributor, lag days, current date, login id.
                        Query = "Insert into dbo.DistributorDivisionMailLagDays values ('" + SqlText(divisionId) + "','" + SqlText(distributorId) + "','" + SqlText(lagDays) + "',getdate(),'" + SqlText(strLoginId) + "')";
                        successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        if (successFlag)
                        {
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "DistributorDivisionMailLagDays : divisionId : " + divisionId.ToString() + ",DistributorId : " + distributorId.ToString() + ",lagDays : " + lagDays + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }
                        else
                        {
                            exp.WriteToLog("DistributorDivisionMailLagDays ExcelSheet page, SaveData function", "Error while Inserting dbo.DistributorDivisionMailLagDays");
                        }
                    }
                    else
                    {
                        DataRow dRow = dtTemp.NewRow();
                        dRow["DivisionId"] = data.Rows[i][0].ToString();
                        dRow["DistributorId"] = data.Rows[i][1].ToString();
                        dRow["LagDays"] = data.Rows[i][2].ToString();
                        // When both ids are missing, the second check overwrites the first, so the
                        // row reports "Distributor Id".
                        if (divCompare.ToString() == "")
                        {
                            dRow["MissingData"] = "Division Id";
                        }
                        if (distCompare.ToString() == "")
                        {
                            dRow["MissingData"] = "Distributor Id";
                        }
                        dtTemp.Rows.Add(dRow);
                    }
                }
            }
            // The grid binds only the rejected rows; an empty table still shows the success
            // message.
            dtTemp.AcceptChanges();
            gvDistDivLagDaysCSV.DataSource = dtTemp;
            gvDistDivLagDaysCSV.DataBind();
            lblMessage.Text = "File Upload Successfully. Below entries done not exists.";
        }
        catch (Exception excep)
        {
            exp.WriteToLog("DistributorDivisionMailLagDays page, btnImportExcel_click method", excep.Message);
            errLbl.Text = "Error While Imporing Excel Sheet.";

        }

    }
}
