/*
 * Takes an uploaded CSV of default-distributor rows, checks it and sends it to the
 * prDefaultDistributor stored procedure as a table-valued parameter. Page_Load sets up the upload
 * button and clears the status label. btnInsert_Click resets the upload folder, saves the file
 * there, turns it into a string table through ReadCSVToTable, runs the procedure and shows the
 * text it returns in lblErrorMsg. DeleteDirectory clears the folder before each save and again
 * after the procedure call. Each method catches its own exceptions and logs them through
 * Export.WriteToLog.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;

public partial class DefaultDistributorCsv : System.Web.UI.Page
{
    #region Controls
    protected HtmlHead Head1;
    protected Label lblPath;
    protected FileUpload Uploader;
    protected Button btnInsert;
    protected Label lblErrorMsg;
    protected HtmlForm form1;
    #endregion

    #region Variable Declararion
    string strLoginId = string.Empty;
    string connectionString = string.Empty;
    GenClass objGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// btnInsert_Click overwrites this field with the mapped physical path. That works because each
    /// request gets a new page instance, so the field starts again from the app-relative value.
    /// </summary>
    string folderPath = "~/CsvFolder/";
    string filePath = "";
    string[] validFileTypes = { ".csv" };
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in DefaultDistributorCsv.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before connectionString";
            
            // In the browser the button disables itself on click and then posts back through the
            // generated postback call, because a disabled button would not submit the form by
            // itself. A second click therefore cannot send the file again.
            btnInsert.Attributes.Add("onclick", " this.disabled = true; " + ClientScript.GetPostBackEventReference(btnInsert, null)+";" );
            // Page_Load runs before the click handler on every postback, so any message from an
            // earlier upload is cleared before the new result is written.
            lblErrorMsg.Text = string.Empty;
            
            strLoginId = (string)Session["LoginId"];
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DefaultDistributorCsv.aspx.cs :Page_Load()", Ex.ToString());
        }
    }

    #region Default Distributor Upload
    protected void btnInsert_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in DefaultDistributorCsv.aspx.cs :btnInsert_Click()";
            Session["ErrorPosition"] = "Before Uploader.HasFile";

            if (Uploader.HasFile)
            {
                string baseFileName = Uploader.FileName.ToString();
                string fileExtn = System.IO.Path.GetExtension(Uploader.PostedFile.FileName);

                // The folder is reset on every upload that has a file, even before the extension
                // is checked. An existing folder is deleted with all its contents and then
                // recreated. If the delete fails it is only logged, and CreateDirectory does
                // nothing to a folder that still exists.
                folderPath = Server.MapPath(folderPath);
                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }
                else
                {
                    DeleteDirectory(folderPath);
                    System.IO.Directory.CreateDirectory(folderPath);
                }
                filePath = folderPath + baseFileName;

                Session["ErrorPosition"] = "Before isValid";
                var fileValid = validFileTypes.Contains(fileExtn);
                if (!fileValid)
                {
                    lblErrorMsg.ForeColor = System.Drawing.Color.Red;
                    lblErrorMsg.Text = "Invalid File. Please upload a File with extension " +
                                       string.Join(",", validFileTypes);
                }
                else
                {
                    Uploader.PostedFile.SaveAs(folderPath + baseFileName);

                    Session["ErrorPosition"] = "ReadCSVToTable";
                    DataTable dt = new DataTable();
                    // ReadCSVToTable returns null when reading fails. The next line then throws,
                    // and the outer catch shows the generic "Upload failed" message.
                    dt = ReadCSVToTable(filePath, "*");
                    // The table has columns only if some line split into exactly four fields. A
                    // file with no such line yields zero columns and gets the four-column message.
                    if (dt.Columns.Count == 4)
                    {

                        if (dt.Rows.Count > 0)
                        {
                            string connStr = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

                            using (SqlConnection conn = new SqlConnection(connStr))
                            {
                                SqlCommand cmd = new SqlCommand("prDefaultDistributor");
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.Connection = conn;
                                conn.Open();

                                // The scalar parameters are sent as null, and the rows go only
                                // through @tblDefaultDistributor as four string columns in table
                                // order.
                                cmd.Parameters.AddWithValue("@distributorId", DBNull.Value);
                                cmd.Parameters.AddWithValue("@fromDate", DBNull.Value);
                                cmd.Parameters.AddWithValue("@customerValues", DBNull.Value);
                                cmd.Parameters.AddWithValue("@itemValues", DBNull.Value);

                                SqlParameter tvpParam = new SqlParameter();
                                tvpParam.ParameterName = "@tblDefaultDistributor";
                                tvpParam.SqlDbType = SqlDbType.Structured;
                                tvpParam.Value = dt;
                                tvpParam.Direction = ParameterDirection.Input;
                                cmd.Parameters.Add(tvpParam);

                                cmd.CommandTimeout = 0;
                                // The status text is the first column of the first row. A null
                                // result becomes an empty string, which lacks the success phrase
                                // and is shown in red.
                                string strMessage = Convert.ToString(cmd.ExecuteScalar());
                                conn.Close();

                                if (strMessage.Contains("successfully!"))
                                {
                                    lblErrorMsg.Text = strMessage;
                                    lblErrorMsg.ForeColor = System.Drawing.Color.Green;
                                }
                                else
                                {
                                    lblErrorMsg.Text = strMessage;
                                    lblErrorMsg.ForeColor = System.Drawing.Color.Red;  
                                }
                            }

                            // The folder is only removed here. On the no-data and wrong-column
                            // branches the saved file stays until the next upload resets the
                            // folder.
                            DeleteDirectory(folderPath);
                        }
                        else
                        {
                            lblErrorMsg.Text = "Sorry no data in file!";
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = "Invalid File. File should contain 4 columns!";
                    }
                }
            }
            else
            {
                lblErrorMsg.ForeColor = System.Drawing.Color.Red;
                lblErrorMsg.Text = "Please select the file.";
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DefaultDistributorCsv.aspx.cs :btnInsert_Click()", Ex.ToString());
            lblErrorMsg.ForeColor = System.Drawing.Color.Red;
            lblErrorMsg.Text = "Upload failed. Please try again.";
        }
    }
    #endregion

    #region Delete Directory
    /// <summary>
    /// Removes a directory tree depth-first: files first, then each subdirectory by recursion, then
    /// the empty directory itself, because a non-recursive Directory.Delete fails on a non-empty
    /// directory. Any failure is logged and swallowed, and the rest of the tree stays.
    /// </summary>
    private void DeleteDirectory(string path)
    {
        try
        {
            Session["ErrorLocation"] = "Error in DefaultDistributorCsv.aspx.cs :DeleteDirectory()";
            foreach (string file in Directory.GetFiles(path))
            {
                File.Delete(file);
            }
            foreach (string subdirectory in Directory.GetDirectories(path))
            {
                DeleteDirectory(subdirectory);
            }
            Directory.Delete(path);
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DefaultDistributorCsv.aspx.cs :DeleteDirectory()", Ex.ToString());
        }
    }
    #endregion

    #region Read csv to DataTable
    /// <summary>
    /// The first line that splits into exactly four fields gives the column names, and every later
    /// four-field line becomes a row; all other lines are skipped. Returns null if anything throws,
    /// for example a header with a repeated name, which DataTable.Columns.Add rejects.
    /// </summary>
    private DataTable ReadCSVToTable(string path, string columnName)
    {
        DataTable tbl = null;
        DataTable dtCsv = new DataTable();
        try
        {
            DataTable newTbl = new DataTable();

            string nextLine = null;
            int columns = 0;
            using (StreamReader reader = File.OpenText(path))
            {
                while ((nextLine = reader.ReadLine()) != null)
                {
                    // RemoveEmptyEntries drops empty fields. So "A,,B,C,D" still gives four items,
                    // with the values shifted left, while "A,B,,D" gives three and is skipped.
                    var items = nextLine.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (items.Length == 4)
                    {
                        // columns stays zero until the header has been taken, so only the first
                        // four-field line supplies names. Quote marks in those names become spaces
                        // and are trimmed away.
                        if (columns == 0)
                        {
                            foreach (var item in items)
                            {
                                newTbl.Columns.Add(item.Replace('"', ' ').Trim());
                                columns++;
                            }
                        }
                        else
                        {
                            DataRow row = newTbl.NewRow();
                            row.ItemArray = items;
                            newTbl.Rows.Add(row);
                        }
                    }
                }
            }
            for (int i = 0; i < newTbl.Columns.Count; i++)
            {
                dtCsv.Columns.Add(newTbl.Columns[i].ColumnName, typeof(System.String));
            }
            for (int i = 0; i < newTbl.Rows.Count; i++)
            {
                DataRow dr = dtCsv.NewRow();

                for (int j = 0; j < newTbl.Columns.Count; j++)
                {
                    if (newTbl.Rows[i][j].ToString().Trim() != "")
                    {
                        // When not blank, the first three columns are trimmed and left-padded with
                        // zeros to 15 characters, so " 123 " becomes "000000000000123". Values of
                        // 15 or more characters are left unchanged.
                        if (j == 0 || j == 1 || j == 2)
                        {
                            dr[j] = newTbl.Rows[i][j].ToString().Trim().PadLeft(15, '0');
                            continue;
                        }
                    }
                    // Blank values in any column, and all values in the fourth column, are stored
                    // here as trimmed text. A non-blank fourth value then also has its quote marks
                    // turned into spaces and is trimmed again, so "\"North\"" ends as North.
                    dr[j] = newTbl.Rows[i][j].ToString().Trim();

                    if (newTbl.Rows[i][j].ToString().Trim() != "" && j == 3)
                    {
                        dr[j] = newTbl.Rows[i][j].ToString().Trim().Replace('"', ' ').Trim();
                    }
                }
                dtCsv.Rows.Add(dr);
            }

            tbl = dtCsv;
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DefaultDistributorCsv.aspx.cs :ReadCSVToTable()", Ex.ToString());
        }
        return tbl;
    }
    #endregion
}
