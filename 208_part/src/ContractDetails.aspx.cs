/*
 * Serves a pop-up page that adds, edits or deletes one Contract row, picked by the id query-string
 * value. On first load it binds the asset-type and user-group lists. Unless the id value is an
 * empty string, it then reads the contract over the shared ODBC connection and fills the customer,
 * asset type and dd-MM-yyyy dates. btnAdd_Click inserts a row, or builds an UPDATE of only the
 * changed columns, depending on whether btnAdd reads "Add" or "Update". Image names come from
 * Session["strImagesNames"], which UploadImages writes. A successful save and a cancel both click
 * btnSelectedRecord in the opener and close the window.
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
using System.Text.RegularExpressions;
using System.IO;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class ContractDetails : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    CustomerClass cmCust = new CustomerClass();
    Export exp = new Export();
    string msg = "";
    private bool loginStatus = false;
    private string strLoginId = string.Empty;
    string strConn;
    string strSqlConn;
    string strQuery = string.Empty;
    /// <summary>
    /// Comma-joined names of the images saved by UploadImages. The page object is recreated on each
    /// request, so this starts empty every time.
    /// </summary>
    string strImagesNames = string.Empty;
    /// <summary>
    /// Holds the asset-type query result, and is used only to check whether any row came back.
    /// </summary>
    DataTable dtAssetType = new DataTable();
    /// <summary>
    /// Shared by Page_Load and the update path of btnAdd_Click. Each opens it and closes it again
    /// in a finally block.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    string strCustomerId = string.Empty;
    string strAssetTypeId = string.Empty;
    /// <summary>
    /// Collects SET-clause items for the update; each item ends with a comma that is trimmed before
    /// the query runs.
    /// </summary>
    string strUpdateField = string.Empty;
    OdbcCommand cm;
    int id;
    static int maxAssetID;

    /// <summary>
    /// Doubles every single quote so a value can sit between quotes in a SQL literal, e.g. it's
    /// becomes it''s; null gives an empty string instead of throwing.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    private void Page_Load(object sender, System.EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = (string)Session["LoginId"];
        // Cleared on every request, postbacks included.
        Session["ColumnDetails"] = null;
        lblErrorMsg.Text = "";
        try
        {
            strLoginId = (string)Session["LoginId"];
            // Runs on every request, so the context key of aceCname follows whatever txtUser
            // currently holds, unless an event handler replaces it later.
            aceCname.ContextKey = txtUser.Text.ToString();
            if (!this.Page.IsPostBack)
            {
                // The lists are bound before the contract is read, so that setting
                // ddlAssetType.SelectedValue below finds the stored AssetTypeId among the bound
                // items.
                BindDropdown();
                // Only an id equal to the empty string leads to Add mode; any other value, a
                // missing one included, takes the load-for-update path.
                if( Request.QueryString["id"] != "" )
                {
                    con.Open();
                    cm = new OdbcCommand();
                    cm.Connection = con;
                    // ODBC fills the ? placeholder by position from the single added parameter, so
                    // the id is not spliced into the SQL text.
                    cm.CommandText = "select * from Contract Where Id = ? ";
                    cm.Parameters.AddWithValue("@Id", Request.QueryString["id"] ?? "");
                    OdbcDataReader dr = cm.ExecuteReader();
                    if (dr.Read())
                    {
                        if (dr["CustomerId"] != System.DBNull.Value)
                        {
                            // CustomerId is a usermaster id; the lookups chain from it to the
                            // user's Type, and then to the UserGroup of that type.
                            strQuery = "select Type from usermaster where id='" + SqlText(dr["CustomerId"].ToString()) + "'";
                            string strUserType = cmGen.ReturnScaler(strConn, strQuery);
                            strQuery = "select UserGroup from UserType where ID=" + strUserType;
                            string strUserGroup = cmGen.ReturnScaler(strConn, strQuery);
                            // The raw customer id is kept in hdfUserId because btnAdd_Click saves
                            // this hidden value, not the Party text shown in txtUser.
                            this.hdfUserId.Value = dr["CustomerId"].ToString();
                            strQuery = "select Party from pcustomer where customerId='" + SqlText(dr["CustomerId"].ToString()) + "'";
                            strCustomerId = cmGen.ReturnScaler(strConn, strQuery);
                            txtUser.Text = strCustomerId.ToString();                            
                        }
                        if (dr["AssetTypeId"] != System.DBNull.Value)
                        {
                            strAssetTypeId = dr["AssetTypeId"].ToString();
                            ddlAssetType.SelectedValue = strAssetTypeId.ToString();
                        }                        
                        if (dr["FromDate"] != System.DBNull.Value)
                        {
                            // The dates are shown as dd-MM-yyyy. btnAdd_Click formats the stored
                            // dates the same way to detect edits, so the two formats must stay
                            // identical.
                            txtFromDate.Text = Convert.ToDateTime(dr["FromDate"]).ToString("dd-MM-yyyy");
                        }
                        if (dr["ToDate"] != System.DBNull.Value)
                        {
                            txtToDate.Text = Convert.ToDateTime(dr["ToDate"]).ToString("dd-MM-yyyy");
                        }
                    }
                    dr.Close();
                    // The caption of btnAdd is the mode flag that btnAdd_Click tests.
                    lblMode.Text = "Update Contract :";
                    btnAdd.Text = "Update";
                }
                else
                {
                    btnDelete.Visible = false;
                    lblMode.Text = "Add: New Contract";
                    btnAdd.Text = "Add";
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged. The page still renders with whatever fields were filled
            // before the failure.
            exp.WriteToLog("ContractDetails.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            // Closes the shared connection even when the read failed or the id matched no row.
            if (con.State == ConnectionState.Open) con.Close();
        }
    }
    private void BindDropdown()
    {
        // Lists only asset types that appear in assettypeclassificationmapping. This first run of
        // the query only checks that such a mapping exists.
        strQuery = "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name";
        DataSet ds = cmGen.ExecuteSQL(strConn, strQuery);
        dtAssetType = ds.Tables[0];
        if (dtAssetType.Rows.Count > 0)
        {
            // FillCombo is given the same query, so the list is read a second time for binding.
            ddlAssetType.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQuery);
            ddlAssetType.DataValueField = "id";
            ddlAssetType.DataTextField = "Name";
            ddlAssetType.DataBind();
            // Validation rejects this placeholder at index 0 through its SelectedIndex < 1 test.
            ddlAssetType.Items.Insert(0, "Select Asset Type");
        }
        else
        {
            // In this case ddlAssetType is not bound, so no asset type can be chosen and
            // Validation will stop any save.
            lblErrorMsg.Text = "Asset Type and Classification not mapped. Please do Mapping First";
        }

        ddlAllocationFor.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct UserGroup from UserType order by UserGroup");
        ddlAllocationFor.DataTextField = "UserGroup";
        ddlAllocationFor.DataValueField = "UserGroup";
        ddlAllocationFor.DataBind();
        // A placeholder with an empty value, so no user group is chosen at first.
        ListItem item = new ListItem("Select User Type", "");
        ddlAllocationFor.Items.Insert(0, item);
    }
    protected void ddlAllocationFor_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        string strQuery = string.Empty;
        DataSet ds = new DataSet();
        string UserType = string.Empty;
        string strCondition = string.Empty;
        // Limits users to those that already have a row in AssetAllocation. It is appended to each
        // part of the query built below.
        strCondition = "  and usermaster.id in(select allocatedtoid from AssetAllocation)";
        try
        {
            // Counts whether user type 2 belongs to the group held in UserType. The result is also
            // kept in Session["AllocationUserCount"].
            strQuery = "select count(id) from UserType where UserGroup='" + UserType + "' and id =2";
            string jk = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            Session["AllocationUserCount"] = jk;
            // With a count of 0, users come from the group's types. Otherwise, the children of the
            // login user from fnGetUserChildren are combined with the users of the group's other
            // types.
            if (jk == "0")
            {
                strQuery = "select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + UserType + "')";
                if (!string.IsNullOrEmpty(strCondition))
                {
                    strQuery = strQuery + strCondition;
                }
            }
            else
            {
                strQuery = "select Id,Name from usermaster where id  in (select usercode from fnGetUserChildren ('" + strLoginId + "')) ";
                if (!string.IsNullOrEmpty(strCondition))
                {
                    strQuery = strQuery + strCondition;
                }
                strQuery = strQuery + " union select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + UserType + "' and id <> 2) ";
                if (!string.IsNullOrEmpty(strCondition))
                {
                    strQuery = strQuery + strCondition;
                }
            }
            strQuery = strQuery + "order by Name";
            // The selected group becomes the context key of aceCname. Page_Load runs first on a
            // postback, so this replaces the txtUser text set there.
            aceCname.ContextKey = ddlAllocationFor.SelectedItem.Value.ToString();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ddlAllocationFor_SelectedIndexChanged():Exception ----  ", ex.Message);
        }
    }
    protected void btnUpload_Click(object sender, EventArgs e)
    {
    }
    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {

    }
    #endregion
    /// <summary>
    /// Saves each non-empty posted image with an allowed extension under ~/Uploads with a fresh
    /// name. For example, Photo.JPG becomes 32 hex digits plus .jpg, so the client's file name is
    /// never part of the saved path.
    /// </summary>
    private void UploadImages()
    {
        // Walks every file in the request, not only the one in fuImageUpload.
        for (int i = 0; i < Request.Files.Count; i++)
        {
            HttpPostedFile postedFile = Request.Files[i];
            if (postedFile.ContentLength > 0)
            {
                string Extension = Path.GetExtension(postedFile.FileName).ToLowerInvariant();
                // Files whose lower-cased extension is not in this list are skipped without any
                // message.
                if (Array.IndexOf(new string[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }, Extension) < 0)
                {
                    continue;
                }
                string filename = Guid.NewGuid().ToString("N") + Extension;

                postedFile.SaveAs(Server.MapPath("~/Uploads/") + filename);
                // Each name is followed by a comma, so two files give "a,b," and the last comma is
                // cut below.
                strImagesNames = strImagesNames + filename.ToString() + ",";
            }            
        }
        // When no file was saved, the session value is left as it was, so names from an earlier
        // upload in this session stay in use.
        if (strImagesNames.Length > 0)
        {
            strImagesNames = strImagesNames.Substring(0, strImagesNames.Length - 1);
            Session["strImagesNames"] = strImagesNames;
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Logs the close before the scripts are written; logging failures are swallowed inside the
        // method.
        WriteToSelsalixAuditLog("Close Contract Details page");        
        // Clicks btnSelectedRecord on the opener page, then closes this pop-up.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
        Session.Remove("valuesBeforeOperation");
    }
    /// <summary>
    /// Checks the required fields in order and stops at the first gap, with its message in
    /// lblErrorMsg. The dates are checked only for presence, not for format or order.
    /// </summary>
    private bool Validation()
    {
        bool res = true;        
        Regex regEmail = new Regex(@"[^0-9]+");
        if (txtUser.Text.ToString() == "" && string.IsNullOrEmpty(txtUser.Text.ToString()))
        {
            lblErrorMsg.Text = "Please enter customer name";            
            return false;
        }
        if (ddlAssetType.SelectedIndex < 1)
        {
            lblErrorMsg.Text = "Please select Asset type";
            return false;
        }
        if (txtFromDate.Text.ToString() == "" && string.IsNullOrEmpty(txtFromDate.Text.ToString()))
        {
            lblErrorMsg.Text = "Please enter From date";            
            return false;
        }
        if (txtToDate.Text.ToString() == "" && string.IsNullOrEmpty(txtToDate.Text.ToString()))
        {
            lblErrorMsg.Text = "Please enter To date";
            return false;
        }        
        return res;
    }

    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQuery = string.Empty;

        try
        {
            // Builds a yyyyMM suffix from the database server's clock. A one-digit month is
            // padded: month 7 has LEN 1, so '0' + '7' yields 07.
            string yearOfMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // Audit rows go to one table per month. When this month's table is absent,
            // prCreateMonthWiseTables is run to create it before the insert.
            string strTableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearOfMonth + "'");
            if (strTableExists == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            // MasterId is the contract id from the query string and ControlName is the page file
            // name; the before and after values are left empty.
            strQuery = "insert into SelsalixAuditLog_" + yearOfMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + (string)Session["UserId"] + "','" + SqlText(Request.QueryString["Id"]) + "',getdate(),'" + SqlText(System.IO.Path.GetFileName(Request.Path)) + "','" + ChangeDescription + "','','','','" + (string)Session["IPAddress"] + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);            
        }
        catch (Exception ex)
        {
            // Failures are logged and swallowed, so the caller's close still goes ahead.
            exp.WriteToLog("ContractDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }
    private void ClearControls()
    {        
    }
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        bool res = false;
        string strQuery = string.Empty;
        
        // The upload runs before validation, so that Session["strImagesNames"] holds the new names
        // when the insert or update is built.
        if (fuImageUpload.HasFile)
        {
            UploadImages();
        }
        // The customer id comes from the hidden field set at load time, not from the text in
        // txtUser.
        strCustomerId = this.hdfUserId.Value.ToString();
        strAssetTypeId = ddlAssetType.SelectedValue.ToString();
        try
        {
            if(Validation())
            {
                // The mode comes from the button caption set in Page_Load.
                if (btnAdd.Text == "Add")
                {
                    if (Session["strImagesNames"] != null)
                    {
                        strImagesNames = Session["strImagesNames"].ToString();

                        strQuery = "insert into Contract (CustomerId,AssetTypeId,FromDate,ToDate,Images)" +
                            "values('" + SqlText(strCustomerId) + "','" + SqlText(strAssetTypeId) + "','" + SqlText(txtFromDate.Text.ToString()) + "','" + SqlText(txtToDate.Text.ToString()) + "','" + SqlText(strImagesNames) +"')";                                                
                    }
                    else
                    {
                        // Without uploaded images, the Images column gets a single space.
                        strQuery = "insert into Contract (CustomerId,AssetTypeId,FromDate,ToDate,Images)" +
                                "values('" + SqlText(strCustomerId) + "','" + SqlText(strAssetTypeId) + "','" + SqlText(txtFromDate.Text.ToString()) + "','" + SqlText(txtToDate.Text.ToString()) + "',' ')";
                    }
                    res = cmGen.ExecuteSQLQuery(strConn, strQuery);                        
                    if (res == true)
                    {
                        UploadImages();
                    }
                }
                else
                {
                    // Update mode rereads the stored row and adds a SET item only for each column
                    // whose stored value differs from the form.
                    strQuery = "update Contract set";
                    try
                    {                        
                        con.Open();
                        cm = new OdbcCommand();
                        cm.Connection = con;
                        cm.CommandText = "select * from Contract Where Id = ? ";
                        cm.Parameters.AddWithValue("@Id", Request.QueryString["id"] ?? "");
                        OdbcDataReader dr = cm.ExecuteReader();
                        
                        if (dr.Read())
                        {                                
                            // A column that is NULL in the stored row is not compared, so it is
                            // not included in the update.
                            if (dr["CustomerId"] != System.DBNull.Value)
                            {
                                if (dr["CustomerId"].ToString() != this.hdfUserId.Value.ToString())
                                {
                                    strUpdateField = " CustomerId='" + SqlText(this.hdfUserId.Value.ToString()) + "',";
                                }
                            }
                            if (dr["AssetTypeId"] != System.DBNull.Value)
                            {
                                if (dr["AssetTypeId"].ToString() != ddlAssetType.SelectedValue.ToString())
                                {
                                    strUpdateField = strUpdateField + " AssetTypeId='" + SqlText(ddlAssetType.SelectedValue.ToString()) + "',";
                                }
                            }
                            if (dr["FromDate"] != System.DBNull.Value)
                            {
                                // Compared as dd-MM-yyyy text, the same form Page_Load used to
                                // fill the boxes, so a date typed in another format counts as a
                                // change.
                                string Dt = Convert.ToDateTime(dr["FromDate"]).ToString("dd-MM-yyyy");
                                if (Dt != txtFromDate.Text.ToString())
                                {
                                    strUpdateField = strUpdateField + " FromDate='" + SqlText(txtFromDate.Text.ToString()) + "',";
                                }
                            }
                            if (dr["ToDate"] != System.DBNull.Value)
                            {
                                string Dt = Convert.ToDateTime(dr["ToDate"]).ToString("dd-MM-yyyy");
                                if (Dt != txtToDate.Text.ToString())
                                {
                                    strUpdateField = strUpdateField + " ToDate='" + SqlText(txtToDate.Text.ToString()) + "',";
                                }
                            }
                            // Images in the session replace the stored Images list rather than
                            // being added to it.
                            if (Session["strImagesNames"] != null)
                            {
                                strImagesNames = Session["strImagesNames"].ToString();
                                strUpdateField = strUpdateField + " Images='" + SqlText(strImagesNames.ToString()) + "',";
                            }
                        }
                        dr.Close();
                        // Drops the trailing comma. For example, with only ToDate changed the
                        // query becomes update Contract set ToDate='…' where Id='…'.
                        strUpdateField = strUpdateField.TrimEnd(new char[] { ',' });
                        strQuery = strQuery + strUpdateField + " where Id='" + SqlText(Request.QueryString["id"]) + "'";
                        res = cmGen.ExecuteSQLQuery(strConn, strQuery);
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("ContractDetails.aspx.cs :Update", ex.ToString());
                    }
                    finally
                    {
                        if (con.State == ConnectionState.Open) con.Close();
                    }
                }
            }
            // On success, the session image names are cleared so the next contract starts without
            // them, and the opener is refreshed before the pop-up closes. On failure the page
            // stays open.
            if (res == true)
            {
                Session["strImagesNames"] = null;
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(strScript);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ContractDetails.aspx.cs :btnAdd_Click ", ex.ToString());
        }
        finally
        {
            // Closes the shared connection whatever happened in the update path.
            if (con.State == ConnectionState.Open) con.Close();
        }
    }
    /// <summary>
    /// Deletes the row named by the id query value. On success it closes the window without
    /// clicking btnSelectedRecord in the opener, unlike save and cancel.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        bool res = false;        
        strQuery = "Delete Contract where Id='" + SqlText(Request.QueryString["id"]) + "'";
        res = cmGen.ExecuteSQLQuery(strConn, strQuery);
        if (res == true)
        {
            string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(strScript);
        }
    }
}
