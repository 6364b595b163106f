/*
 * Lists the active templates with their upload history and, on request, exports each ticked
 * template's rows changed since a chosen date to a CSV file, then sends all such files to the
 * browser as one zip. Page_Load runs first on every request. It checks the caller's rights for
 * this page's Url and sets isAccessDenied, which each button handler tests before doing any work,
 * and it loads connString and the TemplateUploadFTPOn setting that later handlers read.
 * btnTemplate_Click empties the CSVTemplate folder, builds each template's column list with
 * QueryResult, writes its file through ExportCSV and records a TemplateUploading row.
 * btnHidden_Click then zips whatever files are in that folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Drawing;
using System.Data.Odbc;
using System.Configuration;
using Ionic.Zip;

namespace pridaTia
{
    public partial class TemplateImporting : System.Web.UI.Page
    {
        /// <summary>
        /// Reads single values such as settings by connection string and query text; ReturnScaler's
        /// result is used as a string.
        /// </summary>
        GenClass dmGen = new GenClass();
        Linking link = new Linking();
        protected void ucId_Init(object sender, EventArgs e)
        {
            // Runs during the control's Init stage, which comes before Page_Load.
            ucId.Redirect();
        }

        //Checking user is authenticate to use page

        private string connString;
        private string userId;
        /// <summary>
        /// Shared by ShowTemplateGrid and LoadTemplateUploading. Each of them closes it if it is
        /// still open before reopening it, so a connection left open by an earlier call does not
        /// make Open throw.
        /// </summary>
        private SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);
        /// <summary>
        /// ODBC connection and commands used only by the access check in Page_Load.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl, cm;
        Export exp = new Export();
        /// <summary>
        /// Relative folder where CSV files are written and from which the zip is built.
        /// strTemplateUploadFTPOn holds the TemplateUploadFTPOn setting, which is read again on
        /// every load.
        /// </summary>
        string DirectoryName = "CSVTemplate//", strTemplateUploadFTPOn = string.Empty;

        /// <summary>
        /// Chooses which login page the access-check failure path redirects to.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Per-request flag. Redirect(url, false) does not stop the page, so postback handlers
        /// still fire after Page_Load; they return early when this is true.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // A new ODBC connection from the ConnectionString setting is made on each request
                // and closed before Page_Load leaves the try block.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the virtual path of this page. After the slashes are removed,
                // "/TemplateImporting.aspx" becomes "TemplateImporting.aspx", which is the form
                // matched against CONTROLMASTER.Url.
                String url = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
              
                // Returns a row only when the session's LoginId holds an access right on the
                // CONTROLMASTER entry whose Url is this page.
                string query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
                // Denies access only when the page is registered in CONTROLMASTER and the user has
                // no right to it; a page with no CONTROLMASTER row passes the check.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // With endResponse false the thread is not aborted, and CompleteRequest skips
                    // the remaining pipeline stages after the page finishes; isAccessDenied makes
                    // the event handlers do nothing in the meantime.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("TemplateImporting.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the check, for example a failed connection, sends the user
                // to a login page chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("TemplateImporting.aspx.cs :Page Load ", ex.ToString());
            }

            // SQL Server string used by QueryResult, ExportCSV and the upload inserts. The ODBC
            // ConnectionString setting serves the access check and settings lookups.
            connString = ConfigurationManager.AppSettings["SqlConnectionString"];
            userId = (string)Session["UserId"];
           
            // Later compared with "1" in btnTemplate_Click to pick the special message for
            // template 7.
            strTemplateUploadFTPOn  = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],"select Name from Settings where Id='TemplateUploadFTPOn'");

            // The grid is bound only on the first request. Postbacks rely on view state to carry
            // the ticks and drop-down choices through to btnTemplate_Click.
            if (!Page.IsPostBack)
            {
                ShowTemplateGrid();
            }
        }

        //Show Template Grid
        private void ShowTemplateGrid()
        {
            // Unbinds any earlier data so that a rebind (for example from Reset) starts from an
            // empty grid.
            gdv.DataSource = null;
            gdv.DataBind();
            DataTable dt = new DataTable();
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            con.Open();
            var adapter = new SqlDataAdapter();

            // Gives each active template with its newest UploadDate. The left join keeps templates
            // never uploaded, and their UploadDate is null; a template uploaded on two dates shows
            // only the later one.
            string query1 = "select b.Id, b.TemplateName, a.UploadDate from (select Id, TemplateName from TemplateMaster where TemplateMaster.IsActive='true') b " +
                " left join (select templateMasterId, max(UploadDate) UploadDate from TemplateUploading " +
                " group by TemplateMasterId) a on a.TemplateMasterId = b.Id  ";
            SqlCommand cmddd1 = new SqlCommand(query1);
            cmddd1.CommandType = CommandType.Text;
            cmddd1.Connection = con;
            adapter.SelectCommand = cmddd1;
            adapter.Fill(dt);
            // The shared connection is closed before binding, because binding raises
            // gdv_RowDataBound, which reopens the same connection for every row.
            con.Close();

            // Binding fires gdv_RowDataBound once per data row, and that event fills the row's
            // date drop-down.
            gdv.DataSource = dt;
            gdv.DataBind();
        }
        /// <summary>
        /// Returns every upload date of one template, newest first. Because of this order the first
        /// drop-down item is the latest upload unless another item is selected.
        /// </summary>
        public DataTable LoadTemplateUploading(int templateMasterId)
        {
            DataTable dt = new DataTable();
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            con.Open();

            string sql = "select TemplateMasterId, UploadDate from TemplateUploading where TemplateMasterId = @TemplateMasterId " +
                " order by UploadDate desc";
            SqlCommand cmd = new SqlCommand(sql);
            cmd.CommandType = CommandType.Text;
            cmd.Connection = con;
            cmd.Parameters.AddWithValue("@TemplateMasterId", templateMasterId);
            SqlDataAdapter sda = new SqlDataAdapter(cmd);
            sda.Fill(dt);
            con.Close();
            return dt;
        }

        protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The row's first data key value, read as the template id.
                int TemplateMasterId = Convert.ToInt32(gdv.DataKeys[e.Row.RowIndex].Values[0]);

                // Text and value are both the UploadDate as converted to string. btnTemplate_Click
                // later parses that text back into the export cutoff.
                DropDownList ddlHeader = e.Row.FindControl("cmbUploadedDate") as DropDownList;
                ddlHeader.DataSource = LoadTemplateUploading(TemplateMasterId);
                ddlHeader.DataTextField = "UploadDate";
                ddlHeader.DataValueField = "UploadDate";
                ddlHeader.DataBind();

                // lblUploadDate shows the row's newest UploadDate. The drop-down item with the
                // same value is selected, so by default the cutoff is the latest upload.
                string value = (e.Row.FindControl("lblUploadDate") as Label).Text;
                if (!string.IsNullOrEmpty(value))
                {
                    ddlHeader.Items.FindByValue(value).Selected = true;
                }
            }
        }

        //Template Button Click
        protected void btnTemplate_Click(object sender, EventArgs e)
        {
            // Does nothing when Page_Load has already redirected an unauthorised user.
            if (isAccessDenied)
            {
                return;
            }
            string TemplateId = string.Empty;
            string TemplateName = string.Empty;
            try
            {
                string queryField = string.Empty;
                DateTime dtLastDownload = DateTime.Now;
                int intResult = 1;

                errLabel.Text = "";

                // Makes sure the folder exists and removes leftover CSV files, so the later zip
                // holds only this click's exports.
                if (!System.IO.Directory.Exists(Server.MapPath(DirectoryName)))
                {
                    System.IO.Directory.CreateDirectory(Server.MapPath(DirectoryName));
                }
                DirectoryInfo MyDir = new DirectoryInfo(Server.MapPath(DirectoryName + "\\"));
                foreach (FileInfo file in MyDir.GetFiles("*.csv"))
                {
                    // MyDir turns into the path it was built from, which ends in a separator, so
                    // appending the name gives the full file path.
                    File.Delete(MyDir + file.Name);
                }
              

                // Only rows whose chkSelect box is ticked are exported. Each ticked row is handled
                // on its own, in grid order.
                foreach (GridViewRow grv in gdv.Rows)
                {
                    CheckBox checkbox = (CheckBox)grv.FindControl("chkSelect");
                    if (checkbox != null && checkbox.Checked)
                    {
                        // Kept as a string; it is compared with "7" below and passed on as text to
                        // ExportCSV.
                        TemplateId = gdv.DataKeys[grv.RowIndex].Value.ToString();
                        queryField = QueryResult(Convert.ToInt32(TemplateId.ToString()));
                        Label lbl = grv.FindControl("lblTemplateName") as Label;
                        TemplateName = lbl.Text;
                        DropDownList ddlUploadFile = grv.FindControl("cmbUploadedDate") as DropDownList;
                        // The cutoff is the selected upload date. A blank selection leaves
                        // DateTime.MinValue, which ExportCSV sends on as its earliest date.
                        dtLastDownload = DateTime.MinValue;
                        if (ddlUploadFile.SelectedItem.Text.Trim() != "")
                        {
                            dtLastDownload = Convert.ToDateTime(ddlUploadFile.SelectedItem.Text);
                        }
                        else
                        {
                            dtLastDownload = DateTime.MinValue;
                        }
                      
                        // ExportCSV returns 0 when an error occurred, 1 when a file was written
                        // and 2 when no rows were newer than the cutoff.
                        intResult = ExportCSV(TemplateId, queryField, TemplateName, dtLastDownload);
                        Label lblMessage = grv.FindControl("lblMessage") as Label;
                        lblMessage.Text = "";
                        if (intResult == 0)
                        {
                            lblMessage.Text = "Error while creating File.";
                            lblMessage.ForeColor = System.Drawing.Color.Red;
                        }
                        else if (intResult == 1)
                        {
                            lblMessage.Text = "Data Download Success.";
                            lblMessage.ForeColor = System.Drawing.Color.Green;
                        }
                        else if (intResult == 2)
                        {
                            lblMessage.Text = "No Latest Update.";
                            lblMessage.ForeColor = System.Drawing.Color.Blue;
                        }
                        // After a successful export, or one with no new rows, a TemplateUploading
                        // row stamped with the server's getdate() is added. The drop-down is then
                        // rebound, so its first and newest item becomes the cutoff for the next
                        // export from this page.
                        if (intResult != 0)
                        {
                            // Template 7 with the setting at "1" only gets a different message.
                            // Both branches run the same insert, and both read the
                            // SqlConnectionString setting, one directly and one through
                            // connString.
                            if (TemplateId == "7" && strTemplateUploadFTPOn == "1")
                            {
                                lblMessage.Text = "This is an report and shall not be used for upload";
                                lblMessage.ForeColor = System.Drawing.Color.Blue;

                                // The values are positional, so the insert depends on
                                // TemplateUploading's column order: template id, then upload date.
                                String sql = "insert into TemplateUploading values( @TemplateId ,getdate())";
                                
                                String connectionString = ConfigurationManager.AppSettings["SqlConnectionString"];
                                using (SqlConnection con = new SqlConnection(connectionString))
                                {
                                    try
                                    {
                                        if (con.State == ConnectionState.Open)
                                        {
                                            con.Close();
                                        }
                                        con.Open();
                                        using (SqlCommand cmd = new SqlCommand(sql, con))
                                        {
                                            cmd.Parameters.AddWithValue("@TemplateId", TemplateId);
                                            cmd.ExecuteNonQuery();
                                        }
                                    }
                                    catch (Exception err1)
                                    {
                                        // Insert failures are only logged, so the row message set
                                        // above still stands.
                                        exp.WriteToLog("TemplateImporting.aspx.cs :InsertIntoTemplateUploading ", err1.ToString());
                                    }
                                    finally
                                    {
                                        if (con.State == ConnectionState.Open)
                                        {
                                            con.Close();
                                        }
                                    }
                                }

                                // Rebinding picks up the new row, which comes first in the
                                // newest-first order.
                                ddlUploadFile.DataSource = LoadTemplateUploading(Convert.ToInt32(TemplateId));
                                ddlUploadFile.DataTextField = "UploadDate";
                                ddlUploadFile.DataValueField = "UploadDate";
                                ddlUploadFile.DataBind();

                            }
                            else
                            {
                                // Same positional insert as above, run on connString.
                                String sql = "insert into TemplateUploading values(@TemplateId ,getdate())";
                              
                                using (SqlConnection con = new SqlConnection(connString))
                                {
                                    try
                                    {
                                        if (con.State == ConnectionState.Open)
                                        {
                                            con.Close();
                                        }
                                        con.Open();
                                        using (SqlCommand cmd = new SqlCommand(sql, con))
                                        {
                                            cmd.Parameters.AddWithValue("@TemplateId", TemplateId);
                                            cmd.ExecuteNonQuery();
                                        }
                                    }
                                    catch (Exception err1)
                                    {
                                        // Logged only; the success or "No Latest Update" message
                                        // stays on the row.
                                        exp.WriteToLog("TemplateImporting.aspx.cs :InsertIntoTemplateUploading ", err1.ToString());
                                    }
                                    finally
                                    {
                                        if (con.State == ConnectionState.Open)
                                        {
                                            con.Close();
                                        }
                                    }
                                }

                                // Rebinding puts the just-inserted time first, so it becomes the
                                // next cutoff.
                                ddlUploadFile.DataSource = LoadTemplateUploading(Convert.ToInt32(TemplateId));
                                ddlUploadFile.DataTextField = "UploadDate";
                                ddlUploadFile.DataValueField = "UploadDate";
                                ddlUploadFile.DataBind();


                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors from any row end the loop and are logged. Rows already processed keep
                // their files and messages.
                exp.WriteToLog("TemplateImporting.aspx.cs :btnTemplate_Click ", ex.ToString());
            }
            finally
            {
                // Runs in finally, so the page always asks the client to call DownloadFiles(),
                // even after an error; the download then takes whatever files were written.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "rel", "DownloadFiles();", true);
            }
        }

        /// <summary>
        /// Runs an arbitrary SQL text as a non-query on a fresh connection and logs any failure
        /// instead of throwing.
        /// </summary>
        private void InsertIntoTemplateUploading(string sql)
        {
            String connectionString = ConfigurationManager.AppSettings["SqlConnectionString"];
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, con))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex1)
                {
                    exp.WriteToLog("TemplateImporting.aspx.cs :InsertIntoTemplateUploading ", ex1.ToString());
                }
                finally
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }           

        }

        //Query Result
        private string QueryResult(int Id)
        {
            string queryString = string.Empty;
            // STUFF over FOR XML PATH('') joins "ColumnName as ColumnNameAlias" for each detail
            // row in Sequence order and removes the leading comma. For example, the rows (Code,
            // CustCode) and (Name, CustName) give "Code as CustCode,Name as CustName".
            string strSqlQuery = "SELECT STUFF((select ',' + ColumnName +' as '+ ColumnNameAlias from TemplateDetails " +
                "where TemplateMasterId in( " +
                "@Id ) order by Sequence FOR XML PATH('')),1,1,'') ";

            //Execute The Query
            using (SqlConnection conn = new SqlConnection(connString))
            {
                try
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(strSqlQuery, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@Id", Id);
                        // Convert.ToString turns a null or DBNull scalar into "", so a template
                        // with no detail rows yields an empty column list.
                        queryString = Convert.ToString(cmd.ExecuteScalar());
                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("TemplatingImporting.aspx.cs :QueryResult ", ex.ToString());
                }
                finally
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
            }

            // Returns "" when the query failed, because the failure is only logged.
            return queryString;
        }

        //Export Only LastUpdated Records To CSV file
        private int ExportCSV(string templateId, string queryField, string GroupId,DateTime dtLastDownload)
        {
            // GroupId receives the template name from btnTemplate_Click. It names the file, so
            // template "AREA" writes CSVTemplate\AREA.csv, and for templates 1 and 2 it also fills
            // @GroupId.
            string file_name = GroupId + ".csv";
            string filepath = Server.MapPath(DirectoryName + file_name);
            string cmdString = string.Empty;
            int result = 1;

            DirectoryInfo MyDir = new DirectoryInfo(Server.MapPath(DirectoryName + "\\"));
            // Removes an earlier file of the same name so it is not left over if this export
            // writes nothing.
            foreach (FileInfo file in MyDir.GetFiles("*.*"))
            {
                if (file.Name == file_name.ToString())
                {
                    File.Delete(MyDir + file.Name);
                }
            }
            using (SqlConnection con23 = new SqlConnection(connString))
            {               
                try
                {
                    
                    String connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                    String strQuery  ="select name from settings where id='TemplateCustomerFilterClause'";

                    // Text from Settings that the template 7 query appends unchanged after its
                    // route join.
                    String strname = dmGen.ReturnScaler(connectionString, strQuery);

                    // The query is picked by template id. Any id not listed leaves cmdString
                    // empty; Fill then throws and the method returns 0. Every query keeps only
                    // rows whose LASTEDITDATE is strictly after the cutoff.
                    if (templateId.ToString() == "1" || templateId.ToString() == "2")
                    {                        
                        cmdString = "select " + queryField + " from SUBGROUPMASTER where GroupId = @GroupId and SUBGROUPMASTER.LASTEDITDATE > @LastEditDate";
                    }

                    if (templateId.ToString() == "5")
                    {
                        // Template 5 joins users of Type 1, 2 or 6 with their area name from the
                        // AREA subgroup and with their organization parent's name.
                        cmdString = "select " + queryField + " from USERMASTER, (select Id, Name from SUBGROUPMASTER where GroupId = 'AREA') a, ORGANIZATIONTREE, " +
                            " (select distinct ORGANIZATIONTREE.ParentId, USERMASTER.Name from ORGANIZATIONTREE inner join USERMASTER on Type in('1','2','6') " +
                            " and USERMASTER.Id = ORGANIZATIONTREE.ParentId) b  " +
                            " where Type in('1','2','6') and a.Id = AreaId and ORGANIZATIONTREE.UserId = USERMASTER.Id " +
                            " and b.ParentId = ORGANIZATIONTREE.ParentId  and USERMASTER.LASTEDITDATE > @LastEditDate";
                    }

                    if (templateId.ToString() == "6")
                    {
                        cmdString = "select " + queryField + " from PDistributor, USERMASTER where PDistributor.UserId = USERMASTER.Id " +
                        " and PDistributor.LASTEDITDATE >  @LastEditDate";
                    }
                 

                    if (templateId.ToString() == "7")
                    {
                        string strWhere = string.Empty;
                        // ddlActive "1" keeps active customers, "2" keeps inactive ones, and any
                        // other value adds no filter.
                        if (ddlActive.SelectedValue == "1")
                        {
                            strWhere = " and pcustomer.Isactive ='1' ";
                        }
                        else if (ddlActive.SelectedValue == "2")
                        {
                            strWhere = " and pcustomer.Isactive ='0' ";
                        }

                        // strWhere begins and ends with a space, so splicing it between
                        // "RouteOutletMaster.RouteId " and "and ..." keeps the SQL text well
                        // formed.
                        cmdString = "Select distinct " + queryField + " from PCustomer left join PDistributor PD on pcustomer.DefaultDistributorId = PD.Distributorid, USERMASTER as UM, Usermaster CM, AreaLevelMaster, " +
                        " Outlets,RouteMaster, RouteOutletMaster, CUSTOMERDIVISIONSALESMAN CD, " +
                        " (select Id, Name from subgroupmaster where groupid = 'OUTLETCLASS') OC, " +
                        " (select Id, Name from subgroupmaster where groupid = 'OUTLETTYPE') OT where PCustomer.UserId = CM.Id " +
                        " and cd.CustomerId = PCustomer.CustomerId " +
                        " and CD.UserId = UM.Id and OC.Id = Outlets.OutletClassificationId and cast(OT.Id as int) = Outlets.OutletTypeId " +
                        "and PCustomer.AREAID = AreaLevelMaster.AREAID  and Outlets.CustomerId = PCustomer.CustomerId " + 
                        "and RouteMaster.Id = RouteOutletMaster.RouteId " + strWhere +
                        "and RouteOutletMaster.OutletId = PCustomer.CustomerId " + strname +
                        " and PCustomer.LASTEDITDATE > @LastEditDate";
                    }
                 
                    if (templateId.ToString() == "10")
                    {
                        // Template 10 is built the same way as template 7, but its extra clause
                        // comes from TemplateMaster.WhereClause for Id 10 instead of the settings
                        // row.
                        string stroutlet = dmGen.ReturnScaler(connectionString, "select WhereClause from templatemaster where Id=10");
                        string strWhere = string.Empty;
                        if (ddlActive.SelectedValue == "1")
                        {
                            strWhere = " and pcustomer.Isactive ='1' ";
                        }
                        else if (ddlActive.SelectedValue == "2")
                        {
                            strWhere = " and pcustomer.Isactive ='0' ";
                        }

                        cmdString = "Select distinct " + queryField + " from PCustomer left join PDistributor PD on pcustomer.DefaultDistributorId = PD.Distributorid, USERMASTER as UM, Usermaster CM, AreaLevelMaster, " +
                        " Outlets,RouteMaster, RouteOutletMaster, CUSTOMERDIVISIONSALESMAN CD, " +
                        " (select Id, Name from subgroupmaster where groupid = 'OUTLETCLASS') OC, " +
                        " (select Id, Name from subgroupmaster where groupid = 'OUTLETTYPE') OT where PCustomer.UserId = CM.Id " +
                        " and cd.CustomerId = PCustomer.CustomerId " +
                        " and CD.UserId = UM.Id and OC.Id = Outlets.OutletClassificationId and cast(OT.Id as int) = Outlets.OutletTypeId " +
                        "and PCustomer.AREAID = AreaLevelMaster.AREAID  and Outlets.CustomerId = PCustomer.CustomerId " +
                        "and RouteMaster.Id = RouteOutletMaster.RouteId " + strWhere +
                        "and RouteOutletMaster.OutletId = PCustomer.CustomerId " + stroutlet +
                        " and PCustomer.LASTEDITDATE > @LastEditDate";
                    }

                    SqlCommand cmd = new SqlCommand(cmdString);
                    using (SqlDataAdapter sda = new SqlDataAdapter())
                    {
                        cmd.Connection = con23;
                        sda.SelectCommand = cmd;
                        // A timeout of 0 lets the export query run with no time limit.
                        cmd.CommandTimeout = 0;
                        if (templateId.ToString() == "1" || templateId.ToString() == "2")
                        {
                            cmd.Parameters.AddWithValue("@GroupId", GroupId);
                        }
                        // The cutoff is sent as text in the ISO form, which SQL Server reads the same
                        // under any language; DateTime.MinValue becomes "0001-01-01T00:00:00", which
                        // lies outside the datetime range and makes the query fail instead of
                        // exporting everything.
                        cmd.Parameters.AddWithValue("@LastEditDate", dtLastDownload.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

                        using (DataTable dt = new DataTable())
                        {
                            sda.Fill(dt);
                            // An empty result writes no file and returns 2, so the zip step leaves
                            // this template out.
                            if (dt.Rows.Count > 0)
                            {
                                // The file is overwritten at the mapped path; the earlier loop has
                                // already deleted any file of the same name.
                                StreamWriter sw = new StreamWriter(filepath);
                                StringBuilder sb = new StringBuilder();

                                foreach (DataColumn dc in dt.Columns)
                                {
                                    // The header line holds the quoted result column names, which
                                    // are the aliases from QueryResult, each followed by a comma.
                                    sb.Append("\"" + dc.ColumnName + "\"" + ",");
                                }
                                sb.Append("\r\n");
                                foreach (DataRow dr in dt.Rows)
                                {
                                    foreach (DataColumn dc in dt.Columns)
                                    {
                                        // Every value is quoted and its commas become semicolons,
                                        // so "A, B" is written as "A; B" followed by a comma. Each
                                        // line ends with a trailing comma and CRLF.
                                        sb.Append("\"" + dr[dc.ColumnName].ToString().Replace(",", ";") + "\"" + ",");
                                    }
                                    sb.Append("\r\n");
                                }
                                sw.Write(sb);
                              
                                sw.Close();
                                result = 1;
                            }
                            else
                            {
                                result = 2;// No Latest Update
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    exp.WriteToLog("TemplatingImporting.aspx.cs :ExportCSV() ", ex.ToString());
                    // Any failure, including an empty cmdString or a bad column list, is logged
                    // and reported as 0.
                    result = 0;
                }
                finally
                {
                    if (con23.State == ConnectionState.Open)
                    {
                        con23.Close();
                    }
                }
                return result;
            }
        }
        private void DownloadFiles()
        {
            // Passes null sender and args; btnHidden_Click does not read them.
            btnHidden_Click(null, null);


        }
        /// <summary>
        /// Zips every file in the CSV folder into a "Files" folder inside the archive and streams
        /// it as an attachment. When the folder is empty it only shows a message.
        /// </summary>
        protected void btnHidden_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Takes every file in the folder, not only CSV files, so the zip holds whatever
                // btnTemplate_Click left there.
                String[] filePaths = Directory.GetFiles(Server.MapPath("~/" + DirectoryName));
                List<String> files = new List<String>();

                foreach (string path in filePaths)
                {
                    files.Add(path);
                }
                if (files.Count > 0)
                {
                    errLabel.Text = "File Downloaded successfully.";
                    errLabel.ForeColor = System.Drawing.Color.Blue;

                    using (ZipFile zip = new ZipFile())
                    {
                        zip.AlternateEncodingUsage = ZipOption.Always;
                        zip.AddDirectoryByName("Files");
                        foreach (string file in files)
                        {
                            zip.AddFile(file, "Files");
                        }
                        // Clears the output buffered so far, so the response holds only the zip
                        // bytes.
                        Response.Clear();
                        // The name carries the server's current time in dd-MMM-yyyy-HHmmss form,
                        // so downloads made in different seconds get different names.
                        string zipName = String.Format("Zip_{0}.zip", DateTime.Now.ToString("dd-MMM-yyyy-HHmmss"));
                        Response.ContentType = "application/zip";
                        Response.AddHeader("content-disposition", "attachment; filename=" + zipName);
                        zip.Save(Response.OutputStream);
                        Response.Flush();
                        // Ends the response, so no page markup is written after the archive.
                        Response.End();
                    }
                    foreach (string file in filePaths)
                    {
                        File.Delete(file);
                    }
                }
                else
                {
                    // Shown when no template produced a file, for example when every ticked
                    // template had no rows newer than its cutoff.
                    errLabel.Text = "No Latest Data to Download.";
                    errLabel.ForeColor = System.Drawing.Color.Blue;
                }


            }
            catch (Exception ex)
            {
                // Zip or response failures are logged and shown in red on errLabel.
                exp.WriteToLog("TemplatingImporting.aspx.cs :btnHidden_Click() ", ex.ToString());
                errLabel.Text = "Error While Download.";
                errLabel.ForeColor = System.Drawing.Color.Red;
            }
        }

        //Reset Template
        protected void btnReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            errLabel.Text = string.Empty;
            // Rebinds the grid from the database, which clears the ticks, row messages and
            // drop-down choices back to each template's latest upload.
            ShowTemplateGrid();
        }

       
       
      
    }
}
