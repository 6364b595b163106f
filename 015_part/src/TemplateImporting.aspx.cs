/*
 * Lists the active export templates with their upload history, writes the checked ones as CSV
 * files and sends the folder to the browser as one zip. Page_Load reads session values and the
 * TemplateUploadFTPOn setting on every request and binds the grid only on first load; each row's
 * date list comes from LoadTemplateUploading. btnTemplate_Click empties the CSV folder, builds
 * each checked template's column list with QueryResult and calls ExportCSV with the date chosen in
 * that row as the edit cutoff. Exports that do not fail are normally recorded in
 * TemplateUploading, so that time becomes a cutoff choice later; btnHidden_Click zips and streams
 * the folder.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using System.Data.Odbc;
using System.Drawing;

public partial class TemplateImporting : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    Linking link = new Linking();
    /// <summary>
    /// Shared by ShowTemplateGrid and LoadTemplateUploading; the grid's DataBind raises
    /// RowDataBound, which calls LoadTemplateUploading while this connection is still open, which
    /// is why each method closes it if open before opening it again.
    /// </summary>
    SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    OdbcCommand cmdItemInsertUpdate = new OdbcCommand();
    private AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Folder, mapped relative to this page, holding the generated CSV files between the export and
    /// the zip download.
    /// </summary>
    string DirectoryName = "CSVTemplate//";
    /// <summary>
    /// Settings value read on every request; when it is "1", template 7 is treated as a report and
    /// no upload is recorded for it.
    /// </summary>
    string strTemplateUploadFTPOn = string.Empty;
    string connString; string division; string areaId; string userId; string strAreaId; string strAreaId1;
    protected void Page_Load(object sender, EventArgs e)
    {
        string constr = ConfigurationSettings.AppSettings["ConnectionString"];
        connString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Session["ItemClassificationCriteria"] must exist or ToString throws; double quotes in it
        // are swapped for single quotes.
        division = Session["ItemClassificationCriteria"].ToString();
        division = division.Replace("\"", "'");
        userId = ((string)Session["UserId"]);
        strAreaId = ((string)Session["UserAreaID"]);
        strAreaId1 = ((string)Session["UserAreaID"]);
        areaId = link.GetAreaId(constr, userId);
        strTemplateUploadFTPOn = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='TemplateUploadFTPOn'");
        // Binding only on first load lets checkbox ticks and dropdown selections survive postbacks
        // through view state, which btnTemplate_Click reads.
        if (!Page.IsPostBack)
        {
            ShowTemplateGrid();
        }

    }

    /// <summary>
    /// Binds one grid row per TemplateMaster entry with IsActive 'true', joined to its latest
    /// UploadDate; the left join gives NULL for a template that was never uploaded.
    /// </summary>
    private void ShowTemplateGrid()
    {
        // Clearing the binding first empties the grid even if the query below throws.
        gdv.DataSource = null;
        gdv.DataBind();
        DataTable dtTransaction = new DataTable();
        if (con.State == ConnectionState.Open) con.Close();
        con.Open();
        SqlDataAdapter da = new SqlDataAdapter();
        string SqlQuery = "select b.Id, b.TemplateName, a.UploadDate from (select Id, TemplateName from TemplateMaster where TemplateMaster.IsActive='true') b" +
                            " left join (select templateMasterId, max(UploadDate) UploadDate from TemplateUploading " +
                            " group by TemplateMasterId) a on a.TemplateMasterId = b.Id " +
                            " ";


        SqlCommand cmd1 = new SqlCommand(SqlQuery);
        cmd1.CommandType = CommandType.Text;
        cmd1.Connection = con;
        da.SelectCommand = cmd1;
        da.Fill(dtTransaction);
        gdv.DataSource = dtTransaction;
        gdv.DataBind();
    }

    /// <summary>
    /// Returns every recorded upload time for one template, newest first, so the first item in the
    /// dropdown is the latest upload.
    /// </summary>
    public DataTable LoadTemplateUploading(int templateMasterId)
    {
        DataTable dtTransaction = new DataTable();
        if (con.State == ConnectionState.Open) con.Close();
        con.Open();
        string SqlQuery = "select TemplateMasterId, UploadDate from TemplateUploading where TemplateMasterId = " + templateMasterId + " order by UploadDate desc";
        SqlCommand cmd1 = new SqlCommand(SqlQuery);
        cmd1.CommandType = CommandType.Text;
        cmd1.Connection = con;
        SqlDataAdapter da = new SqlDataAdapter(cmd1);
        da.Fill(dtTransaction);
        con.Close();
        return dtTransaction;
    }

    /// <summary>
    /// For each data row, fills cmbUploadedDate with that template's upload history and selects the
    /// entry whose value matches the row's lblUploadDate, the latest date from the grid query.
    /// </summary>
    protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
    {

        DataRowView drv = e.Row.DataItem as DataRowView;

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // The first data key value is the template Id from the grid query.
            int id = Convert.ToInt32(gdv.DataKeys[e.Row.RowIndex].Values[0]);

            DropDownList cmbUploadedDate = e.Row.FindControl("cmbUploadedDate") as DropDownList;
            cmbUploadedDate.DataSource = LoadTemplateUploading(id);
            cmbUploadedDate.DataTextField = "UploadDate";
            cmbUploadedDate.DataValueField = "UploadDate";
            cmbUploadedDate.DataBind();
            string uploadDate = (e.Row.FindControl("lblUploadDate") as Label).Text;
            // A never-uploaded template has an empty label, so nothing is preselected.
            if (!string.IsNullOrEmpty(uploadDate))
            {
                cmbUploadedDate.Items.FindByValue(uploadDate).Selected = true;
            }
        }


    }
    /// <summary>
    /// Exports every checked template to its own CSV file, shows a per-row status and records the
    /// upload time, then asks the browser to fetch the files.
    /// </summary>
    protected void btnTemplate_Click(object sender, EventArgs e)
    {
        string id = string.Empty;
        string GroupId = string.Empty;
        try
        {
            string qryResult = string.Empty;
            DateTime fileLastDownloadTime = DateTime.Now;
            int isDownload = 1;
            errLabel.Text = "";
            if (!Directory.Exists(Server.MapPath(DirectoryName)))
            {
                Directory.CreateDirectory(Server.MapPath(DirectoryName));
            }
            // Delete All Files in Export CSV Directory
            DirectoryInfo directoryInfo = new DirectoryInfo(Server.MapPath(DirectoryName + "\\"));
            // Removes the previous run's CSVs so the later zip holds only files written in this
            // click.
            foreach (FileInfo file in directoryInfo.GetFiles("*.csv")) File.Delete(directoryInfo.ToString() + file.Name);

            foreach (GridViewRow row in gdv.Rows)
            {
                CheckBox chk = (CheckBox)row.FindControl("chkSelect");
                if (chk != null && chk.Checked)
                {
                    id = gdv.DataKeys[row.RowIndex].Value.ToString();
                    qryResult = QueryResult(Convert.ToInt32(id.ToString()));
                    Label lblTemplateName = row.FindControl("lblTemplateName") as Label;
                    // The template name serves as the CSV file name and as the @GroupId value that
                    // templates 1 and 2 filter on.
                    GroupId = lblTemplateName.Text;
                    DropDownList cmbUploadedDate = row.FindControl("cmbUploadedDate") as DropDownList;
                    // A blank selection keeps the cutoff at DateTime.MinValue, so every row passes
                    // the LASTEDITDATE test; otherwise only rows edited after the chosen upload
                    // time are exported.
                    fileLastDownloadTime = DateTime.MinValue;
                    if (cmbUploadedDate.SelectedItem.Text.Trim() != "")
                    {
                        fileLastDownloadTime = Convert.ToDateTime(cmbUploadedDate.SelectedItem.Text);
                    }
                    else
                    {
                        fileLastDownloadTime = DateTime.MinValue;
                    }
                    // ExportCSV returns 0 on error, 1 when a file was written and 2 when no row
                    // passed the cutoff and no file was written.
                    isDownload = ExportCSV(id, qryResult, GroupId, fileLastDownloadTime);
                    Label lblMessage = row.FindControl("lblMessage") as Label;
                    lblMessage.Text = "";
                    if (isDownload == 0)
                    {
                        lblMessage.Text = "Error while creating File.";
                        lblMessage.ForeColor = Color.Red;
                    }
                    else if (isDownload == 1)
                    {
                        lblMessage.Text = "Data Download Success.";
                        lblMessage.ForeColor = Color.Green;
                    }
                    else if (isDownload == 2)
                    {
                        lblMessage.Text = "No Latest Update.";
                        lblMessage.ForeColor = Color.Blue;
                    }
                    // Both 1 and 2 record a new upload time, so an export with no new rows still
                    // adds a later cutoff to the list.
                    if (isDownload != 0)
                    {
                        // Template id 7 with the setting at "1" gets the report message instead,
                        // and no upload row is inserted for it.
                        if (id == "7" && strTemplateUploadFTPOn == "1")
                        {
                            lblMessage.Text = "This is an report and shall not be used for upload";
                            lblMessage.ForeColor = Color.Blue;
                        }
                        else
                        {
                            // getdate() stamps the database server's time; the dropdown is then
                            // rebound so the new time appears in it.
                            InsertIntoTemplateUploading("insert into TemplateUploading values('" + id + "',getdate())");
                            cmbUploadedDate.DataSource = LoadTemplateUploading(Convert.ToInt32(id));
                            cmbUploadedDate.DataTextField = "UploadDate";
                            cmbUploadedDate.DataValueField = "UploadDate";
                            cmbUploadedDate.DataBind();
                        }
                    }
                }
            }

        }

        catch (Exception er)
        {
            exp.WriteToLog("TemplateImporting.aspx.cs :btnTemplate_Click ", er.ToString());
        }
        finally
        {
            // Placed in finally so the client-side DownloadFiles function is called after every
            // click, even when an export failed.
            Page.ClientScript.RegisterStartupScript(GetType(), "rel", "DownloadFiles();", true);
        }
    }
    /// <summary>
    /// Executes the given statement on its own connection; failures are logged and not passed on,
    /// so the export loop carries on with the next row.
    /// </summary>
    private void InsertIntoTemplateUploading(string sql)
    {
        string connString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        using (SqlConnection conn = new SqlConnection(connString))
        {
            try
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception exp)
            {
                this.exp.WriteToLog("TemplateImporting.aspx.cs :InsertIntoTemplateUploading ", exp.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }


        }


    }
    /// <summary>
    /// Builds the select list for a template from its TemplateDetails rows, or returns an empty
    /// string on error.
    /// </summary>
    private string QueryResult(int Id)
    {
        string qryresult = string.Empty;
        // FOR XML PATH('') joins ",Column as Alias" pieces in Sequence order and STUFF strips the
        // first character, e.g. rows (Code, CustCode) and (Name, CustName) give "Code as
        // CustCode,Name as CustName".
        var storedProcName = "SELECT STUFF((select ',' + ColumnName +' as '+ ColumnNameAlias from TemplateDetails where TemplateMasterId in(" + Id + ") order by Sequence FOR XML PATH('')),1,1,'') ";
        using (var conn = new SqlConnection(this.connString))
        {

            try
            {
                conn.Open();
                using (var sqlCmd = new SqlCommand(storedProcName, conn))
                {
                    sqlCmd.CommandType = CommandType.Text;
                    // With no detail rows the query returns NULL, and Convert.ToString turns that
                    // DBNull into an empty string.
                    qryresult = Convert.ToString(sqlCmd.ExecuteScalar());
                }
                conn.Close();
            }
            catch (Exception exp)
            {
                this.exp.WriteToLog("TemplatingImporting.aspx.cs :QueryResult ", exp.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        return qryresult;
    }

    /// <summary>
    /// Runs the template's export query with the given select list and writes the rows to
    /// GroupId.csv; returns 0 on error, 1 when a file was written and 2 when no rows came back.
    /// </summary>
    private int ExportCSV(string templateId, string queryField, string GroupId, DateTime dtLastDownload)
    {
        string filename = GroupId + ".csv";
        string path = Server.MapPath(DirectoryName + filename);
        int isDownload = 1;
        string customerFilter = string.Empty;

        // An older file of the same name is removed first so a run with no rows leaves no stale
        // file behind.
        DirectoryInfo dir = new DirectoryInfo(Server.MapPath(DirectoryName + "\\"));
        foreach (FileInfo file in dir.GetFiles("*.*"))
        {
            if (file.Name == filename.ToString())
            {
                File.Delete(dir.ToString() + file.Name);
            }
        }
        var storedProcName = string.Empty;
        using (var conn = new SqlConnection(this.connString))
        {
            try
            {
                // The TemplateCustomerFilterClause setting is appended as-is to the customer
                // query's WHERE clause, so it is expected to start with an operator such as and.
                string custFilter = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='TemplateCustomerFilterClause'");

                if (templateId.ToString() == "1" || templateId.ToString() == "2")
                {
                    // Templates 1 and 2 read SUBGROUPMASTER rows for the group named after the
                    // template; the cutoff is written as dd-MMM-yyyy HH:mm:ss tt text for SQL
                    // Server to compare with LASTEDITDATE.
                    storedProcName = "select " + queryField + " from SUBGROUPMASTER where GroupId = @GroupId and SUBGROUPMASTER.LASTEDITDATE > '" + dtLastDownload.ToString("dd-MMM-yyyy HH:mm:ss tt") + "'";
                }
                if (templateId.ToString() == "5")
                {
                    storedProcName = "select " + queryField
                    + " from USERMASTER, (select Id, Name from SUBGROUPMASTER where GroupId = 'AREA') a, ORGANIZATIONTREE, "
                    + " (select distinct ORGANIZATIONTREE.ParentId, USERMASTER.Name from ORGANIZATIONTREE inner join USERMASTER on Type in('1','2','6') "
                    + " and USERMASTER.Id = ORGANIZATIONTREE.ParentId) b "
                    + " where Type in('1','2','6') and a.Id = AreaId and ORGANIZATIONTREE.UserId = USERMASTER.Id and b.ParentId = ORGANIZATIONTREE.ParentId "
                    + " and USERMASTER.LASTEDITDATE > '" + dtLastDownload.ToString("dd-MMM-yyyy HH:mm:ss tt") + "'";
                }

                if (templateId.ToString() == "6")
                {
                    storedProcName = "select " + queryField + " from PDistributor, USERMASTER where PDistributor.UserId = USERMASTER.Id and PDistributor.LASTEDITDATE > '" + dtLastDownload.ToString("dd-MMM-yyyy HH:mm:ss tt") + "'";
                }

                // Template 7 only sets the active filter and then falls through to the customer
                // query below: ddlActive "1" keeps active customers, "2" inactive ones, any other
                // value keeps both.
                if (templateId.ToString() == "7")
                {
                    if (ddlActive.SelectedValue == "1")
                        customerFilter = " and pcustomer.Isactive ='1' ";
                    else if (ddlActive.SelectedValue == "2")
                        customerFilter = " and pcustomer.Isactive ='0' ";

                }
                // Every template id other than 1, 2, 5 and 6, for example "3" or "7", gets the
                // customer export query.
                if (string.IsNullOrEmpty(storedProcName))
                {
                    storedProcName = "Select distinct " + queryField + " from PCustomer left join PDistributor PD on pcustomer.DefaultDistributorId = PD.Distributorid, "
                                + " USERMASTER as UM, Usermaster CM, AreaLevelMaster, Outlets,RouteMaster, RouteOutletMaster, CUSTOMERDIVISIONSALESMAN CD, "
                                + " (select Id, Name from subgroupmaster where groupid = 'OUTLETCLASS') OC, (select Id, Name from subgroupmaster where groupid = 'OUTLETTYPE') OT "
                                + " where PCustomer.UserId = CM.Id and cd.CustomerId = PCustomer.CustomerId and CD.UserId = UM.Id and OC.Id = Outlets.OutletClassificationId and OT.Id = Outlets.OutletTypeId and PCustomer.AREAID = AreaLevelMaster.AREAID "
                                + " " + customerFilter + "  and Outlets.CustomerId = PCustomer.CustomerId and RouteMaster.Id = RouteOutletMaster.RouteId "
                                + "and RouteOutletMaster.OutletId = PCustomer.CustomerId " + custFilter + " and PCustomer.LASTEDITDATE > '" + dtLastDownload.ToString("dd-MMM-yyyy HH:mm:ss tt") + "'";
                }

                using (var cmd = new SqlCommand(storedProcName))
                {
                    // @GroupId is always added, but only the queries for templates 1 and 2 refer
                    // to it.
                    cmd.Parameters.AddWithValue("@GroupId", GroupId);
                    using (SqlDataAdapter sda = new SqlDataAdapter())
                    {
                        cmd.Connection = conn;
                        sda.SelectCommand = cmd;
                        // A timeout of 0 lets large exports run without a time limit.
                        cmd.CommandTimeout = 0;
                        using (DataTable dt = new DataTable())
                        {
                            sda.Fill(dt);
                            if (dt.Rows.Count > 0)
                            {
                                StreamWriter writer = new StreamWriter(path);
                                StringBuilder sb = new StringBuilder();
                                foreach (DataColumn column in dt.Columns)
                                {
                                    // Every header and value is quoted and followed by a comma, so
                                    // each line ends with a trailing comma before the CRLF.
                                    sb.Append("\"" + column.ColumnName + "\",");
                                }
                                sb.Append("\r\n");
                                foreach (DataRow row in dt.Rows)
                                {
                                    foreach (DataColumn column in dt.Columns)
                                    {
                                        // Commas inside values become semicolons, e.g. "Main St,
                                        // Block 4" is written as "Main St; Block 4".
                                        sb.Append("\"" + row[column.ColumnName].ToString().Replace(",", ";") + "\",");
                                    }
                                    sb.Append("\r\n");
                                }
                                writer.Write(sb);
                                writer.Close();
                                isDownload = 1;

                            }
                            else
                            {
                                isDownload = 2;
                            }
                        }
                    }
                }
            }

            catch (Exception exp)
            {
                this.exp.WriteToLog("TemplatingImporting.aspx.cs :ExportCSV() ", exp.ToString());
                // Any failure, including query or file errors, reports 0 so the row shows the
                // error message and no upload is recorded.
                isDownload = 0;
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }


            }
            return isDownload;
        }


    }
    /// <summary>
    /// Calls btnHidden_Click with null sender and arguments; the handler uses neither.
    /// </summary>
    private void DownloadFiles()
    {
        btnHidden_Click(null, null);

    }

    /// <summary>
    /// Zips every file left in the CSV folder and sends it as an attachment, or shows a message
    /// when the folder is empty.
    /// </summary>
    protected void btnHidden_Click(object sender, EventArgs e)
    {
        try
        {
            string[] files = Directory.GetFiles(Server.MapPath("~/" + DirectoryName));

            List<string> fList = new List<string>();
            foreach (string path1 in files)
            {
                fList.Add(path1);
            }
            // An empty folder means no template produced rows in the last export.
            if (fList.Count > 0)
            {
                errLabel.Text = "File Downloaded successfully.";
                errLabel.ForeColor = System.Drawing.Color.Blue;
                using (ZipFile zip = new ZipFile())
                {
                    // DotNetZip then uses the alternate encoding for an entry name only when its
                    // default encoding cannot represent it.
                    zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                    // All CSV files go into a Files folder inside the zip.
                    zip.AddDirectoryByName("Files");
                    foreach (string filePath in fList)
                    {
                        zip.AddFile(filePath, "Files");
                    }
                    Response.Clear();
                    // The timestamp in the name gives each download a different file name.
                    string zipname = String.Format("Zip_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));
                    Response.ContentType = "application/zip";
                    Response.AddHeader("content-disposition", "attachment; filename=" + zipname);
                    // The archive is written straight to the response, and Response.End stops the
                    // page from rendering anything after it, so the zip is the whole response.
                    zip.Save(Response.OutputStream);
                    Response.Flush();
                    Response.End();
                }
                foreach (string path1 in files)
                {
                    File.Delete(path1);
                }
            }
            else
            {
                errLabel.Text = "No Latest Data to Download.";
                errLabel.ForeColor = System.Drawing.Color.Blue;
            }

        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("TemplatingImporting.aspx.cs :btnHidden_Click() ", exp.ToString());
            errLabel.Text = "Error While Download.";
            errLabel.ForeColor = Color.Red;
        }
    }
    /// <summary>
    /// Clears the status text and rebinds the grid from the database, which also resets the
    /// checkboxes and date selections.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        errLabel.Text = string.Empty;
        ShowTemplateGrid();
    }
}
