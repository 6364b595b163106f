/*
 * Code-behind for a popup page that adds, edits and deletes one row of the Contract table. On
 * first load Page_Load fills the asset-type and user-type drop-downs. When the query string
 * carries an id, it also reads that contract into the form and relabels btnAdd as Update, which
 * puts the page in update mode. btnAdd_Click branches on that button text: it either inserts a new
 * row, or reads the stored row again and builds an UPDATE that names only the columns whose values
 * differ. Uploaded image names pass from UploadImages to the save step through
 * Session["strImagesNames"], and after a successful save, cancel or delete the page writes script
 * that closes the window.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.IO;
using System.Net;
using System.Net.Mail;
using AjaxControlToolkit;

//Page used to add and edit Contract Master 

public partial class ContractDetails : System.Web.UI.Page
{
    #region "Global Variables"

    private bool loginStatus;
    private string strConn;
    private string strSqlConn;
    private OdbcCommand cm;

    /// <summary>
    /// Shared helper whose ReturnScaler, ExecuteSQL, FillCombo and ExecuteSQLQuery calls run every
    /// query on this page except the two reads of a single contract row, which go through con
    /// directly.
    /// </summary>
    private GenClass cmGen = new GenClass();
    private CustomerClass cmCust = new CustomerClass();
    private Export exp = new Export();

    private string msg = "";
    string strLoginId = string.Empty;
    string strQuery = string.Empty;

    /// <summary>
    /// Comma-separated list of stored file names built by UploadImages; a field lives only for one
    /// request, so the list is copied into Session["strImagesNames"] for the save step to read.
    /// </summary>
    string strImagesNames = string.Empty;

    private DataTable dtAssetType = new DataTable();
    /// <summary>
    /// Opened only inside Page_Load and the update branch of btnAdd_Click; each of those has a
    /// finally block that closes it if still open, so an exception during a read does not leave the
    /// connection open.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    private int id;
    static int maxAssetID;
    string strCustomerId = string.Empty;
    string strAssetTypeId = string.Empty;

    /// <summary>
    /// Collects the SET clauses of an update, each written with a trailing comma that is trimmed
    /// off before the statement runs.
    /// </summary>
    string strUpdateField = string.Empty;


    #endregion

    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null comes back as null, which string concatenation turns into an empty
    /// string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
  
    private void Page_Load(object sender, System.EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        this.strLoginId = (string)Session["LoginId"];
        Session["ColumnDetails"] = null;
        lblErrorMsg.Text = "";
        try
        {
            strLoginId = (string)Session["LoginId"];
            // Runs on every request, so aceCname's ContextKey follows the latest text in txtUser
            // before any event handler runs.
            aceCname.ContextKey = txtUser.Text.ToString();
            if (!this.Page.IsPostBack)
            {
                // A fresh visit drops image names left in the session by an earlier upload, so
                // they cannot be saved with this contract.
                Session["strImagesNames"] = null;
                BindDropdown();
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    con.Open();
                    OdbcDataReader objReader;
                    OdbcCommand cmdSelect = new OdbcCommand();
                    cmdSelect.Connection = con;
                    cmdSelect.CommandText = "select * from Contract Where Id = '" + SqlText(Request.QueryString["id"]) + "' ";
                    objReader = cmdSelect.ExecuteReader();

                    if (objReader.Read())
                    {
                        // Resolves the stored CustomerId to a display name: the user's Type leads
                        // to a UserGroup, and pcustomer's Party column supplies the text shown in
                        // txtUser, while the raw id is kept in hdfUserId for saving.
                        if (objReader["CustomerId"] != DBNull.Value)
                        {
                            strQuery = "select Type from usermaster where id='" + objReader["CustomerId"].ToString() + "'";
                            string StrTypeId = cmGen.ReturnScaler(strConn, strQuery);

                            strQuery = "select UserGroup from UserType where ID=" + StrTypeId;
                            string strUserGrp = cmGen.ReturnScaler(strConn, strQuery);

                            hdfUserId.Value = objReader["CustomerId"].ToString();
                            strQuery = "select Party from pcustomer where customerId='" + objReader["CustomerId"].ToString() + "'";
                            strCustomerId = cmGen.ReturnScaler(strConn, strQuery);
                            txtUser.Text = strCustomerId.ToString();
                        }
                        if (objReader["AssetTypeId"] != DBNull.Value)
                        {
                            strAssetTypeId = objReader["AssetTypeId"].ToString();
                            // Setting SelectedValue depends on BindDropdown having filled the list
                            // earlier in this same branch.
                            ddlAssetType.SelectedValue = strAssetTypeId.ToString();
                        }
                        if (objReader["FromDate"] != DBNull.Value)
                        {
                            // Dates are shown as dd-MM-yyyy; btnAdd_Click formats the stored dates
                            // the same way to detect edits, so the two formats must stay
                            // identical.
                            txtFromDate.Text = Convert.ToDateTime(objReader["FromDate"]).ToString("dd-MM-yyyy");
                        }
                        if (objReader["ToDate"] != DBNull.Value)
                        {
                            txtToDate.Text = Convert.ToDateTime(objReader["ToDate"]).ToString("dd-MM-yyyy");
                        }
                    }
                    objReader.Close();

                    // btnAdd_Click reads this button text to choose between insert and update, so
                    // the text doubles as the page mode.
                    lblMode.Text = "Update Contract :";
                    btnAdd.Text = "Update";
                }
                else
                {
                    // In add mode there is no stored row yet, so the delete button is hidden.
                    btnDelete.Visible = false;
                    lblMode.Text = "Add: New Contract";
                    btnAdd.Text = "Add";
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed; the page still renders with whatever fields were
            // set before the failure.
            exp.WriteToLog("ContractDetails.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Fills ddlAssetType with asset types that have at least one classification mapping, and
    /// ddlAllocationFor with the distinct user groups. The asset-type query runs twice: once
    /// through ExecuteSQL to count rows, and once through FillCombo to bind. Each list gets a
    /// placeholder at index 0, which is why Validation rejects a SelectedIndex below 1.
    /// </summary>
    private void BindDropdown()
    {
        strQuery = "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name";
        DataSet ds = cmGen.ExecuteSQL(strConn, strQuery);
        dtAssetType = ds.Tables[0];
        if (dtAssetType.Rows.Count > 0)
        {
            ddlAssetType.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQuery);
            ddlAssetType.DataValueField = "id";
            ddlAssetType.DataTextField = "Name";
            ddlAssetType.DataBind();
            ddlAssetType.Items.Insert(0, "Select Asset Type");
        }
        else
        {
            // With no mapped asset types the list stays empty with no placeholder, so
            // SelectedIndex is -1, which Validation also rejects.
            lblErrorMsg.Text = "Asset Type and Classification not mapped. Please do Mapping First";
        }

        ddlAllocationFor.DataSource = cmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct UserGroup from UserType order by UserGroup");
        ddlAllocationFor.DataTextField = "UserGroup";
        ddlAllocationFor.DataValueField = "UserGroup";
        ddlAllocationFor.DataBind();

        // Now Add the Parent Entry
        ListItem lst = new ListItem("Select User Type", "");
        ddlAllocationFor.Items.Insert(0, lst);
    }

    protected void ddlAllocationFor_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strQuery1 = string.Empty;
        DataSet ds = new DataSet();
        string struserGroup = string.Empty;
        string strDel = string.Empty;
        struserGroup = "";

        // Appended after each usermaster filter below, this limits results to users that appear as
        // allocatedtoid in AssetAllocation.
        strDel = "  and usermaster.id in(select allocatedtoid from AssetAllocation)";
        try
        {
            strQuery1 = "select count(id) from UserType where UserGroup='" + struserGroup + "' and id =2";
            string UserResult;
            UserResult = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery1);
            // The count of UserType rows with id 2 for the group is kept in the session under
            // AllocationUserCount.
            Session["AllocationUserCount"] = UserResult;

            // A zero count lists the group's users directly; otherwise the list is the children of
            // the logged-in user from fnGetUserChildren, united with the group's users whose type
            // id is not 2.
            if (UserResult == "0")
            {
                strQuery1 = "select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + struserGroup + "')";

                if (!string.IsNullOrEmpty(strDel))
                {
                    strQuery1 = strQuery1 + strDel;
                }
            }
            else
            {

                strQuery1 = "select Id,Name from usermaster where id  in (select usercode from fnGetUserChildren ('" + strLoginId + "')) ";

                if (!string.IsNullOrEmpty(strDel))
                {
                    strQuery1 = strQuery1 + strDel;
                }
                strQuery1 = strQuery1 + " union select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + struserGroup + "' and id <> 2) ";

                if (!string.IsNullOrEmpty(strDel))
                {
                    strQuery1 = strQuery1 + strDel;
                }

            }

            strQuery1 = strQuery1 + "order by Name";

            // The chosen user group becomes the autocomplete context key for this response;
            // Page_Load sets it back to txtUser's text at the start of the next request.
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
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///        Required method for Designer support - do not modify
    ///        the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {

    }
    #endregion


    /// <summary>
    /// Saves each posted, non-empty file whose lowercased extension is one of five image types
    /// under ~/Uploads with a fresh GUID name, so stored names cannot collide, and records the
    /// names. Example: a.JPG and b.png become two 32-hex-digit names ending in .jpg and .png,
    /// joined as "x.jpg,y.png" once the trailing comma is cut.
    /// </summary>
    private void UploadImages()
    {
        for (int i = 0; i < Request.Files.Count; i++)            
        {
            HttpPostedFile myFile = Request.Files[i];
            if (myFile.ContentLength > 0)
            {
                // Lowercasing makes the extension check case-insensitive, so .JPG is accepted as
                // .jpg.
                string Fileextension = Path.GetExtension(myFile.FileName).ToLowerInvariant();
                if (Array.IndexOf(new string[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }, Fileextension) < 0)
                {
                    continue;
                }
                string FileName = Guid.NewGuid().ToString("N") + Fileextension;
                // Save the uploaded file to the server
                myFile.SaveAs(Server.MapPath("~/Uploads/") + FileName);

                strImagesNames = strImagesNames + FileName.ToString() + ",";
            }
        }

        // The session is written only when at least one file was kept; with none, any earlier
        // session value stays in place.
        if (strImagesNames.Length > 0)
        {
            strImagesNames = strImagesNames.Substring(0, strImagesNames.Length - 1);
            Session["strImagesNames"] = strImagesNames;
        }
    }

    /// <summary>
    /// Logs the close, clicks btnSelectedRecord in the opener, closes the popup and drops the
    /// valuesBeforeOperation snapshot from the session.
    /// </summary>
    protected void btnCancel_Click(object sender, System.EventArgs e)
    {
        WriteToSelsalixAuditLog("Close Contract Details page");
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        string strjs = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strjs);
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Checks the required fields in order, stops at the first one that is empty, and puts that
    /// field's message in lblErrorMsg. Only presence is checked; date text goes to the save as
    /// typed.
    /// </summary>
    private bool Validation()
    {
        Boolean boolresult = true;
        Regex regex = new Regex("[^0-9]+");
        if (txtUser.Text.ToString() == "" && string.IsNullOrEmpty(txtUser.Text.ToString()))
        {
            lblErrorMsg.Text = "Please enter customer name";
            return false;
        }
        // Index 0 is the placeholder inserted by BindDropdown, and -1 means the list is empty.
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
        return boolresult;
    }

    /// <summary>
    /// Appends one row to a month-named audit table, creating that month's table through
    /// prCreateMonthWiseTables when INFORMATION_SCHEMA shows it is missing. The suffix is the
    /// four-digit year from the database clock followed by a zero-padded month, so month 3
    /// contributes 03.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string Sqlstr = string.Empty;
        try
        {
            string YearWithMonth = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string IsTableExists = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YearWithMonth + "'");
            if (IsTableExists == "0")
            {
                Sqlstr = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Sqlstr);
            }


            // OperationType, BeforeValue and AfterValue are written as empty strings; MasterId is
            // the page's Id query value and ControlName is this page's file name.
            Sqlstr = "insert into SelsalixAuditLog_" + YearWithMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('"
                + SqlText((string)Session["UserId"]) + "','"
                + SqlText(Request.QueryString["Id"]) + "',getdate(),'"
                + SqlText(System.IO.Path.GetFileName(Request.Path)) + "','"
                + SqlText(ChangeDescription) + "','','','','"
                + SqlText((string)Session["IPAddress"]) + "','"
                + this.Session.SessionID + "')";

            cmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Sqlstr);
        }
        catch (Exception ex)
        {
            // Failures are only logged, so a logging problem never stops the caller.
            exp.WriteToLog("ContractDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    private void ClearControls()
    {

    }

    /// <summary>
    /// Saves the form. In Add mode it inserts a Contract row; in Update mode it writes only the
    /// changed columns. The customer id comes from hdfUserId, not from the visible txtUser text. On
    /// success it clears the session image list, refreshes the opener and closes the popup;
    /// otherwise the page stays open.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        bool blnResult = false;
        // Files are written to disk and recorded in the session before validation runs.
        if (fuImageUpload.HasFile)
        {
            UploadImages();
        }
        strCustomerId = hdfUserId.Value.ToString();
        strAssetTypeId = ddlAssetType.SelectedValue.ToString();
        try
        {
            if (Validation())
            {
                if (btnAdd.Text == "Add")
                {
                    // Without uploaded images the Images column gets a single space rather than
                    // null.
                    if (Session["strImagesNames"] != null)
                    {
                        strImagesNames = Session["strImagesNames"].ToString();
                        strQuery = "insert into Contract (CustomerId,AssetTypeId,FromDate,ToDate,Images)" + "values('" + SqlText(strCustomerId) + "','" + SqlText(strAssetTypeId) + "','" + SqlText(txtFromDate.Text.ToString()) + "','" + SqlText(txtToDate.Text.ToString()) + "','" + SqlText(strImagesNames) + "')";
                    }
                    else
                    {
                        strQuery = "insert into Contract (CustomerId,AssetTypeId,FromDate,ToDate,Images)" + "values('" + SqlText(strCustomerId) + "','" + SqlText(strAssetTypeId) + "','" + SqlText(txtFromDate.Text.ToString()) + "','" + SqlText(txtToDate.Text.ToString()) + "',' ')";
                    }
                    blnResult = cmGen.ExecuteSQLQuery(strConn, strQuery);
                    if (blnResult)
                    {
                        UploadImages();
                    }
                }
                else
                {
                    strQuery = "update Contract set";
                    try
                    {
                        con.Open();
                        OdbcDataReader objReader;
                        OdbcCommand cmdSelect = new OdbcCommand();
                        cmdSelect.Connection = con;

                        cmdSelect.CommandText = "select * from Contract Where Id = '" + SqlText(Request.QueryString["id"]) + "' ";
                        objReader = cmdSelect.ExecuteReader();

                        // Each column is compared with its stored value and only differing ones
                        // are added; a column whose stored value is null is never compared, so
                        // this branch never sets it.
                        if (objReader.Read())
                        {
                            // strupdate field is for what field should be updated
                            if (objReader["CustomerId"] != DBNull.Value)
                            {
                                if (objReader["CustomerId"].ToString() != hdfUserId.Value.ToString())
                                {
                                    strUpdateField = " CustomerId='" + SqlText(hdfUserId.Value.ToString()) + "',";
                                }
                            }
                            if (objReader["AssetTypeId"] != DBNull.Value)
                            {
                                if (objReader["AssetTypeId"].ToString() != ddlAssetType.SelectedValue.ToString())
                                {
                                    strUpdateField = strUpdateField + " AssetTypeId='" + SqlText(ddlAssetType.SelectedValue.ToString()) + "',";
                                }
                            }
                            if (objReader["FromDate"] != DBNull.Value)
                            {
                                // The stored date is formatted the way Page_Load displayed it, so
                                // an untouched date matches the text box and adds no clause.
                                string FromDate = Convert.ToDateTime(objReader["FromDate"]).ToString("dd-MM-yyyy");
                                if (FromDate != txtFromDate.Text.ToString())
                                {
                                    strUpdateField = strUpdateField + " FromDate='" + SqlText(txtFromDate.Text.ToString()) + "',";
                                }
                            }
                            if (objReader["ToDate"] != DBNull.Value)
                            {
                                string ToDate = Convert.ToDateTime(objReader["ToDate"]).ToString("dd-MM-yyyy");
                                if (ToDate != txtToDate.Text.ToString())
                                {
                                    strUpdateField = strUpdateField + " ToDate='" + SqlText(txtToDate.Text.ToString()) + "',";
                                }
                            }
                            // Any image list in the session replaces the stored Images value
                            // outright instead of adding to it.
                            if (Session["strImagesNames"] != null)
                            {
                                strImagesNames = Session["strImagesNames"].ToString();
                                strUpdateField = strUpdateField + " Images='" + SqlText(strImagesNames.ToString()) + "',";
                            }
                        }

                        objReader.Close();

                        // Cuts the final comma so the SET list is valid SQL, e.g. "
                        // AssetTypeId='7'," becomes " AssetTypeId='7'".
                        strUpdateField = strUpdateField.TrimEnd(new char[1] { ',' });
                        strQuery = strQuery + strUpdateField + " where Id='" + SqlText(Request.QueryString["id"]) + "'";
                        blnResult = cmGen.ExecuteSQLQuery(strConn, strQuery);
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("ContractDetails.aspx.cs :Update", ex.ToString());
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
            // blnResult stays false when validation fails or the save throws, which keeps the
            // popup open so lblErrorMsg can be seen.
            if (blnResult)
            {
                Session["strImagesNames"] = null;
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                string strjs = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(strjs);
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("ContractDetails.aspx.cs :btnAdd_Click ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Deletes the contract named in the query string and closes the popup on success; unlike save
    /// and cancel, it does not click the opener's btnSelectedRecord.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        bool blnResult = false;
        strQuery = "Delete Contract where Id='" + SqlText(Request.QueryString["id"]) + "'";
        blnResult = cmGen.ExecuteSQLQuery(strConn, strQuery);
        if (blnResult)
        {
            string strjs = "<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(strjs);
        }
    }
}
