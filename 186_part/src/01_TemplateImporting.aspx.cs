/*
 * Builds CSV exports of template data and sends them to the browser as one zip file. On first load
 * the grid lists each active template with its latest upload time, and each row's dropdown holds
 * that template's earlier upload times. btnTemplate_Click clears the CSVTemplate folder. For each
 * checked row it gets the column list from QueryResult and passes the date chosen in that row's
 * dropdown to ExportCSV as the cutoff, so only rows edited after that date are exported. After a
 * run that does not fail, it stores a new upload time and rebinds the dropdown. btnHidden_Click
 * then zips whatever files the folder holds into the response.
 */
using System.Web.UI;
using System.Web.SessionState;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Drawing;
using System.Web.Util;
using Ionic.Zip;
using System.Collections.Generic;
using System.Globalization;
public partial class TemplateImporting : System.Web.UI.Page
{
    #region Declaration

    /// <summary>
    /// Helper objects from elsewhere in the program; dmGen runs scalar queries against the DSN
    /// connection string and exp writes exceptions to the log.
    /// </summary>
    GenClass dmGen = new GenClass();
    Linking link = new Linking();
    //Create object for SqlConnection
    SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    /// <summary>
    /// Not referenced by any method on this page.
    /// </summary>
    OdbcCommand cmdItemInsertUpdate = new OdbcCommand();
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Filled in on every request by Page_Load; connString is the SQL connection string that
    /// QueryResult and ExportCSV open their own connections with.
    /// </summary>
    string connString, division, areaId, userId;
    /// <summary>
    /// Relative folder, resolved with Server.MapPath, that holds the generated CSV files between
    /// the export click and the zip download.
    /// </summary>
    string DirectoryName = @"CSVTemplate//";
    string strAreaId;
    string strAreaId1;

    /// <summary>
    /// Value of the TemplateUploadFTPOn setting; btnTemplate_Click only checks whether it equals
    /// "1".
    /// </summary>
    string strTemplateUploadFTPOn = string.Empty;
    #endregion

    /// <summary>
    /// Runs on every request, postbacks included, so the session keys it reads must be set before
    /// the page is used. A missing ItemClassificationCriteria throws here, because ToString is
    /// called on null.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string DsnConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        connString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Double quotes in the stored criteria are turned into single quotes.
        division = Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
        userId = (string)Session["UserId"];
        strAreaId = (string)Session["UserAreaID"];
        strAreaId1 = (string)Session["UserAreaID"];
        areaId = link.GetAreaId(DsnConnectionString, userId);
        // Read on every request, so a change to the setting takes effect on the next click without
        // a restart.
        strTemplateUploadFTPOn = dmGen.ReturnScaler(DsnConnectionString, "select Name from Settings where Id='TemplateUploadFTPOn'");
        // The grid is bound only on first load; on postbacks its rows, checkboxes and dropdown
        // selections come back from view state, which btnTemplate_Click depends on.
        if (!Page.IsPostBack)
        {
            ShowTemplateGrid();
        }
    }



    /// <summary>
    /// Rebinds the grid with one row per active template. Because of the left join, a template that
    /// was never uploaded still appears, with a null UploadDate.
    /// </summary>
    private void ShowTemplateGrid()
    {
        gdv.DataSource = null;
        gdv.DataBind();
        DataTable dtblGrid = new DataTable();
        // The page-level connection may have been left open, so it is closed first to let Open
        // succeed.
        if (con.State == ConnectionState.Open) con.Close();
        con.Open();
        SqlDataAdapter adpt = new SqlDataAdapter();
        // The inner query takes the newest UploadDate per TemplateMasterId. For example, a
        // template uploaded three times shows only its latest time in the grid.
        string sqlQuery = "select b.Id, b.TemplateName, a.UploadDate from " +
            "(select Id, TemplateName from TemplateMaster where TemplateMaster.IsActive='true') b " +
            " left join (select templateMasterId, max(UploadDate) UploadDate from TemplateUploading " +
            " group by TemplateMasterId) a on a.TemplateMasterId = b.Id  ";

        SqlCommand cmd = new SqlCommand(sqlQuery);
        cmd.CommandType = CommandType.Text;
        cmd.Connection = con;

        adpt.SelectCommand = cmd;
        adpt.Fill(dtblGrid);
        con.Close();
        gdv.DataSource = dtblGrid;
        gdv.DataBind();
    }

    /// <summary>
    /// Returns every upload time for one template, newest first. Both the row binding and the
    /// post-export rebind use it, so after DataBind the dropdown's first and default item is the
    /// newest upload.
    /// </summary>
    public DataTable LoadTemplateUploading(int templateMasterId)
    {
        DataTable ds = new DataTable();
        if (con.State == ConnectionState.Open) con.Close();
        con.Open();
        // The id is an int, so only digits can be concatenated into the text.
        string sqlQuery = "select TemplateMasterId, UploadDate from TemplateUploading " +
            "where TemplateMasterId = " + templateMasterId + " order by UploadDate desc";

        SqlCommand cmd = new SqlCommand(sqlQuery);
        cmd.CommandType = CommandType.Text;
        cmd.Connection = con;
        SqlDataAdapter adpt = new SqlDataAdapter(cmd);
        adpt.Fill(ds);
        con.Close();
        return ds;
    }

    /// <summary>
    /// Fills each data row's dropdown while the grid binds; header and footer rows are skipped by
    /// the RowType check.
    /// </summary>
    protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        DataRowView rowView = (DataRowView)e.Row.DataItem;
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Despite its name, this holds the row's first data key value, which is used as the
            // template id to look up uploads.
            int RowIndex = Convert.ToInt32(gdv.DataKeys[e.Row.RowIndex].Values[0]);
            var cmbUplDate = e.Row.FindControl("cmbUploadedDate") as DropDownList;
            cmbUplDate.DataSource = LoadTemplateUploading(RowIndex);
            cmbUplDate.DataTextField = "UploadDate";
            cmbUplDate.DataValueField = "UploadDate";
            cmbUplDate.DataBind();

            // The label carries the row's latest UploadDate. When it is empty (the template was
            // never uploaded), no item is forced as selected.
            string UploadDate = (e.Row.FindControl("lblUploadDate") as Label).Text;
            if (!string.IsNullOrEmpty(UploadDate))
            {
                // Selects the dropdown item whose value text equals the label text exactly, so
                // both must be formatted the same way.
                cmbUplDate.Items.FindByValue(UploadDate).Selected = true;
            }
        }
    }

    protected void btnTemplate_Click(object sender, EventArgs e)
    {
        string SelectedTemplateMasterId = string.Empty;
        string SelectedTemplateName = string.Empty;

        try
        {
            string SelectedQuerFieldList = string.Empty;

            DateTime LatestDate = System.DateTime.Now;
            int blnFinish = 1;
            errLabel.Text = "";

            // Creates the export folder on first use so that GetFiles below does not fail.
            if (!Directory.Exists(Server.MapPath(DirectoryName)))
            {
                Directory.CreateDirectory(Server.MapPath(DirectoryName));
            }

            // Deletes CSV files left from an earlier run before any new ones are written, so the
            // later zip holds only this run's exports.
            DirectoryInfo di = new DirectoryInfo(Server.MapPath(DirectoryName + @"\"));
            foreach (FileInfo file in di.GetFiles("*.csv"))
            {
                File.Delete(di + file.Name);
            }

            // Only checked rows are exported, one at a time, in grid order.
            foreach (GridViewRow grdRow in gdv.Rows)
            {
                CheckBox chSelect = (CheckBox)grdRow.FindControl("chkSelect");
                if (chSelect != null && chSelect.Checked == true)
                {
                    // DataKeys Value is the row's first key, the same template id that
                    // gdv_RowDataBound read.
                    SelectedTemplateMasterId = gdv.DataKeys[grdRow.RowIndex].Value.ToString();

                    //Pass TemplateMasterId to Get Data fron TemplateDetails
                    SelectedQuerFieldList = QueryResult(Convert.ToInt32(SelectedTemplateMasterId.ToString()));

                    //Get Template Name
                    Label lblTemplateName = grdRow.FindControl("lblTemplateName") as Label;
                    // The template name becomes the CSV file name and, for templates 1 and 2, the
                    // GroupId filter.
                    SelectedTemplateName = lblTemplateName.Text;

                    var cmbUplDate = grdRow.FindControl("cmbUploadedDate") as DropDownList;
                    // The cutoff defaults to DateTime.MinValue, so when the dropdown text is blank
                    // every row passes the LASTEDITDATE comparison and a full export is made.
                    LatestDate = Convert.ToDateTime(System.DateTime.MinValue);
                    if (cmbUplDate.SelectedItem.Text.Trim() != "")
                    {
                        // Otherwise the chosen upload time is parsed with the server culture, so
                        // its text must be in a format Convert.ToDateTime accepts.
                        LatestDate = Convert.ToDateTime(cmbUplDate.SelectedItem.Text);
                    }
                    else
                    {
                        LatestDate = Convert.ToDateTime(System.DateTime.MinValue);
                    }
                    // The return code is 0 for a failure, 1 for a written file and 2 for a query
                    // that found no rows after the cutoff.
                    blnFinish = ExportCSV(SelectedTemplateMasterId, SelectedQuerFieldList, SelectedTemplateName, LatestDate);

                    Label lblMessage = grdRow.FindControl("lblMessage") as Label;
                    lblMessage.Text = "";

                    if (blnFinish == 0)
                    {
                        lblMessage.Text = "Error while creating File.";
                        lblMessage.ForeColor = Color.Red;
                    }
                    else if (blnFinish == 1)
                    {
                        lblMessage.Text = "Data Download Success.";
                        lblMessage.ForeColor = Color.Green;
                    }
                    else if (blnFinish == 2)
                    {
                        lblMessage.Text = "No Latest Update.";
                        lblMessage.ForeColor = Color.Blue;
                    }

                    // The new upload time is stored both when a file was written and when nothing
                    // had changed, so the next run's default cutoff moves forward in either case.
                    if (blnFinish != 0)
                    {
                        // Template 7 with the FTP setting on gets a different message but the same
                        // upload record and dropdown rebind as every other template.
                        if (SelectedTemplateMasterId == "7" && strTemplateUploadFTPOn == "1")
                        {
                            lblMessage.Text = "This is an report and shall not be used for upload";
                            lblMessage.ForeColor = Color.Blue;

                            // getdate() stamps the database server's current time, and the rebind
                            // makes that new time the dropdown's selected first entry.
                            InsertIntoTemplateUploading("insert into TemplateUploading values('" + SelectedTemplateMasterId + "',getdate())");
                            cmbUplDate.DataSource = LoadTemplateUploading(Convert.ToInt32(SelectedTemplateMasterId));
                            cmbUplDate.DataTextField = "UploadDate";
                            cmbUplDate.DataValueField = "UploadDate";
                            cmbUplDate.DataBind();
                        }
                        else
                        {
                            InsertIntoTemplateUploading("insert into TemplateUploading values('" + SelectedTemplateMasterId + "',getdate())");
                            cmbUplDate.DataSource = LoadTemplateUploading(Convert.ToInt32(SelectedTemplateMasterId));
                            cmbUplDate.DataTextField = "UploadDate";
                            cmbUplDate.DataValueField = "UploadDate";
                            cmbUplDate.DataBind();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // An exception ends the loop, so checked rows after the failing one are not exported,
            // but files already written stay in the folder.
            exp.WriteToLog("TemplateImporting.aspx.cs :btnTemplate_Click ", ex.ToString());
        }
        finally
        {
            // Runs even after an exception, so the client-side DownloadFiles function is called
            // after every click.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "rel", "DownloadFiles();", true);
        }
    }
    #region InsertIntoTemplateUploading
    /// <summary>
    /// Runs one statement on its own connection. Errors are logged and not rethrown, so the caller
    /// still rebinds the dropdown when the insert fails.
    /// </summary>
    void InsertIntoTemplateUploading(string sql)
    {
        string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            try
            {
                if (conn.State == ConnectionState.Open) conn.Close();
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("TemplateImporting.aspx.cs :InsertIntoTemplateUploading ", ex.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
    }
    #endregion

    #region Query Result

    /// <summary>
    /// FOR XML PATH('') joins the template's rows into one string, each part beginning with a comma
    /// and ordered by Sequence. STUFF then removes the first character. For example, ",Code as
    /// ItemCode,Name as ItemName" becomes "Code as ItemCode,Name as ItemName".
    /// </summary>
    private string QueryResult(int Id)
    {
        string resultList = string.Empty;
        string query = @"SELECT STUFF((select ',' + ColumnName +' as '+ ColumnNameAlias" +
                                       " from TemplateDetails where TemplateMasterId in(" + Id + ") order by Sequence FOR XML PATH('')),1,1,'') ";

        using (SqlConnection conn = new SqlConnection(connString))
        {
            try
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.CommandType = CommandType.Text;
                    // With no detail rows the scalar is DBNull and Convert.ToString turns it into
                    // an empty string. On an exception the initial empty string is returned
                    // instead.
                    resultList = Convert.ToString(cmd.ExecuteScalar());
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("TemplatingImporting.aspx.cs :QueryResult ", ex.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        return resultList;
    }
    #endregion

    #region for exporting in csv file

    /// <summary>
    /// Runs the query for one template and writes its result as a CSV file named after the
    /// template, the GroupId parameter. The template id chooses the source tables. Any id other
    /// than 1, 2, 5, 6, 7 or 10 leaves sqlQuery empty, the fill throws, and 0 is returned.
    /// </summary>
    private int ExportCSV(string templateId, string queryField, string GroupId, DateTime dtLastDownload)
    {
        string fileName = GroupId + ".csv";
        string filepath = Server.MapPath(DirectoryName + fileName);
        int returnValue = 1;
        string DictValue = string.Empty;

        DirectoryInfo di = new DirectoryInfo(Server.MapPath(DirectoryName + @"\"));

        // Deletes an existing file with the same name so that the file written below starts empty.
        foreach (FileInfo file in di.GetFiles("*.*"))
        {
            if (file.Name == fileName.ToString())
            {
                File.Delete(di + file.Name);
            }
        }

        string sqlQuery = string.Empty;
        string PopClause = string.Empty;

        using (SqlConnection connProduct = new SqlConnection(connString))
        {
            try
            {
                // This settings clause is appended only to the template 7 query; template 10 uses
                // its own clause from templatemaster.
                string CustomerFilterClause = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='TemplateCustomerFilterClause'");
                if (templateId.ToString() == "1" || templateId.ToString() == "2")
                {
                    // The cutoff is written as a yyyy-MM-ddTHH:mm:ss literal with the invariant
                    // culture, so SQL Server reads it the same way whatever the web server's
                    // culture is.
                    sqlQuery = "select " + queryField + " from SUBGROUPMASTER where GroupId = @GroupId and SUBGROUPMASTER.LASTEDITDATE > '" + dtLastDownload.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                }
                if (templateId.ToString() == "5")
                {
                    sqlQuery = "select " + queryField + " from USERMASTER, (select Id, Name from SUBGROUPMASTER where GroupId = 'AREA') a, " +
                        "ORGANIZATIONTREE,  (select distinct ORGANIZATIONTREE.ParentId, USERMASTER.Name from ORGANIZATIONTREE inner join USERMASTER " +
                        "on Type in('1','2','6')  and USERMASTER.Id = ORGANIZATIONTREE.ParentId) b  " +
                        "where Type in('1','2','6') and a.Id = AreaId and ORGANIZATIONTREE.UserId = USERMASTER.Id and b.ParentId = ORGANIZATIONTREE.ParentId " +
                        " and USERMASTER.LASTEDITDATE > '" + dtLastDownload.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                }

                if (templateId.ToString() == "6")
                {
                    sqlQuery = "select " + queryField + " from PDistributor, USERMASTER where PDistributor.UserId = USERMASTER.Id and PDistributor.LASTEDITDATE > '" + dtLastDownload.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                }

                if (templateId.ToString() == "7")
                {

                    // ddlActive value "1" keeps active customers, "2" keeps inactive ones, and any
                    // other value adds no filter.
                    if (ddlActive.SelectedValue == "1")
                        DictValue = " and pcustomer.Isactive ='1' ";
                    else if (ddlActive.SelectedValue == "2")
                        DictValue = " and pcustomer.Isactive ='0' ";



                    sqlQuery = "Select " +
                    "distinct " + queryField +
                     " from PCustomer left join PDistributor PD on pcustomer.DefaultDistributorId = PD.Distributorid, " +
                     "USERMASTER as UM, " +
                      "Usermaster CM, AreaLevelMaster, Outlets,RouteMaster, RouteOutletMaster, " +
                      "CUSTOMERDIVISIONSALESMAN CD,  " +
                      "(select Id, Name from subgroupmaster where groupid = 'OUTLETCLASS') OC, " +
                      "(select Id, Name from subgroupmaster where groupid = 'OUTLETTYPE') OT where PCustomer.UserId = CM.Id " +
                      "and cd.CustomerId = PCustomer.CustomerId and CD.UserId = UM.Id and OC.Id = Outlets.OutletClassificationId " +
                      "and OT.Id = Outlets.OutletTypeId " +
                      "and PCustomer.AREAID = AreaLevelMaster.AREAID  " +
                      "and Outlets.CustomerId = PCustomer.CustomerId and RouteMaster.Id = RouteOutletMaster.RouteId " + DictValue + "and RouteOutletMaster.OutletId = PCustomer.CustomerId " + CustomerFilterClause + " and PCustomer.LASTEDITDATE > '" + dtLastDownload.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "'";


                }
                if (templateId.ToString() == "10")
                {
                    // Template 10 runs the same customer query as template 7, but its extra filter
                    // is the WhereClause stored on template row 10.
                    PopClause = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select WhereClause from templatemaster where Id=10");
                    if (ddlActive.SelectedValue == "1")
                        DictValue = " and pcustomer.Isactive ='1' ";
                    else if (ddlActive.SelectedValue == "2")
                        DictValue = " and pcustomer.Isactive ='0' ";

                    sqlQuery = "Select " +
                    "distinct " + queryField +
                     " from PCustomer left join PDistributor PD on pcustomer.DefaultDistributorId = PD.Distributorid, " +
                     "USERMASTER as UM, " +
                      "Usermaster CM, AreaLevelMaster, Outlets,RouteMaster, RouteOutletMaster, " +
                      "CUSTOMERDIVISIONSALESMAN CD,  " +
                      "(select Id, Name from subgroupmaster where groupid = 'OUTLETCLASS') OC, " +
                      "(select Id, Name from subgroupmaster where groupid = 'OUTLETTYPE') OT where PCustomer.UserId = CM.Id " +
                      "and cd.CustomerId = PCustomer.CustomerId and CD.UserId = UM.Id and OC.Id = Outlets.OutletClassificationId " +
                      "and OT.Id = Outlets.OutletTypeId " +
                      "and PCustomer.AREAID = AreaLevelMaster.AREAID  " +
                      "and Outlets.CustomerId = PCustomer.CustomerId and RouteMaster.Id = RouteOutletMaster.RouteId " + DictValue + "and RouteOutletMaster.OutletId = PCustomer.CustomerId " + PopClause + " and PCustomer.LASTEDITDATE > '" + dtLastDownload.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                }

                using (SqlCommand cmdProduct = new SqlCommand(sqlQuery))
                {
                    using (SqlDataAdapter sdaProduct = new SqlDataAdapter())
                    {
                        cmdProduct.Connection = connProduct;
                        sdaProduct.SelectCommand = cmdProduct;
                        // A timeout of 0 lets the query run without a time limit.
                        cmdProduct.CommandTimeout = 0;
                        // Added for every template, but only the queries for ids 1 and 2 refer to
                        // @GroupId.
                        cmdProduct.Parameters.AddWithValue("@GroupId", GroupId);

                        using (DataTable dt = new DataTable())
                        {
                            sdaProduct.Fill(dt);
                            // A query that returns no rows writes no file and returns 2, so the
                            // zip contains only templates that have changes.
                            if (dt.Rows.Count > 0)
                            {
                                StreamWriter sw1;
                                sw1 = new StreamWriter(filepath);

                                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                                foreach (DataColumn dc in dt.Columns)
                                {
                                    // The header row uses the result's column names, which are the
                                    // aliases built by QueryResult.
                                    sb.Append("\"" + dc.ColumnName + "\",");
                                }
                                sb.Append("\r\n");
                                foreach (DataRow dr in dt.Rows)
                                {
                                    foreach (DataColumn dc in dt.Columns)
                                    {
                                        // Every value is quoted, commas inside it become
                                        // semicolons, and each line, header included, ends with a
                                        // trailing comma before CRLF. For example, the value A,B
                                        // is written as "A;B",
                                        sb.Append("\"" + dr[dc.ColumnName].ToString().Replace(",", ";") + "\",");
                                    }

                                    sb.Append("\r\n");
                                }

                                sw1.Write(sb);
                                sw1.Close();
                                returnValue = 1;
                            }
                            else
                            {
                                returnValue = 2; //No Latest Update.
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("TemplatingImporting.aspx.cs :ExportCSV() ", ex.ToString());
                // Any failure while querying or writing makes the caller show the error message
                // for that row.
                returnValue = 0;
            }
            finally
            {
                if (connProduct.State == ConnectionState.Open) connProduct.Close();
            }

        }
        return returnValue;
    }

    #endregion

    #region DownloadFiles()

    /// <summary>
    /// Runs the zip download on the server; btnHidden_Click does not read its sender or event
    /// arguments, so nulls are passed.
    /// </summary>
    private void DownloadFiles()
    {
        btnHidden_Click(null, null);
    }

    #endregion

    /// <summary>
    /// Streams every file in the export folder, not only CSVs, as one zip attachment. Inside the
    /// archive the files sit in a "Files" folder.
    /// </summary>
    protected void btnHidden_Click(object sender, EventArgs e)
    {
        try
        {
            // The same folder that btnTemplate_Click fills, resolved from the application root.
            string[] files = Directory.GetFiles(Server.MapPath("~/" + DirectoryName));

            List<string> Files = new List<string>();
            foreach (string file in files)
            {
                Files.Add(file);
            }

            // An empty folder means the last export produced no files, so only a message is shown.
            if (Files.Count > 0)
            {
                errLabel.Text = "File Downloaded successfully.";
                errLabel.ForeColor = Color.Blue;

                using (ZipFile zip = new ZipFile())
                {
                    // Entry names use an alternate encoding only when they cannot be stored in the
                    // default one.
                    zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                    zip.AddDirectoryByName("Files");
                    foreach (string filePath in Files)
                    {
                        zip.AddFile(filePath, "Files");
                    }

                    Response.Clear();
                    // The archive name has a time stamp such as Zip_dd-MMM-yyyy-HHmmss.zip, so
                    // repeated downloads get different names.
                    string zipName = String.Format("Zip_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));
                    Response.ContentType = "application/zip";
                    Response.AddHeader("content-disposition", "attachment; filename=" + zipName);
                    zip.Save(Response.OutputStream);
                    Response.Flush();
                    // The zip is written straight to the output stream and the response is ended.
                    Response.End();

                }

                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
            else
            {
                errLabel.Text = "No Latest Data to Download.";
                errLabel.ForeColor = Color.Blue;
            }
        }
        catch (Exception ex)
        {
            // Failures while listing, zipping or streaming are logged and reported in errLabel.
            exp.WriteToLog("TemplatingImporting.aspx.cs :btnHidden_Click() ", ex.ToString());
            errLabel.Text = "Error While Download.";
            errLabel.ForeColor = Color.Red;
        }

    }

    /// <summary>
    /// Clears the status message and rebinds the grid, which also reloads every row's upload dates.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        errLabel.Text = string.Empty;
        ShowTemplateGrid();
    }
}
