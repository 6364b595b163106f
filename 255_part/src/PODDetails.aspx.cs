/*
 * Stores uploaded documents against one invoice or claim and lets users view or remove them; the
 * record is picked out by an underscore-separated Key in the query string. Page_Load re-reads the
 * query string on every request. On first load it also reads the approval flag, the base file URL
 * from SETTINGS and the existing rows, and binds them into the dgInvoice and dgPO grids. Uploads
 * save files under ~/PODImage or ~/PODPOImage and add PODMaster/PODDetails or
 * POD_PONumber/POD_PONumberDetails rows, with POD_PONumberLink joining a POD master row to a PO
 * row. State between postbacks travels through Session (lstPODDetailsId, dtImage, the base URL)
 * and ViewState (IsApproved, PONumbers, PODMasterId, dtPOImage).
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;


public partial class PODDetails : System.Web.UI.Page
{
    private string ConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
    GenClass genClass = new GenClass();
    Export export = new Export();
    string strLoginId = string.Empty;
    string strMasterData = string.Empty;
    string strQuerystringvalue = string.Empty;
    string strType = string.Empty;
    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    string strQuery = string.Empty;
    string strProclaimZURL = string.Empty;
    string Baseurl = string.Empty;
    string btnId = string.Empty;
    string strUniqueId = string.Empty;
    /// <summary>
    /// Comma-separated extension list kept as a plain string; any membership test against it is a
    /// substring test, so the spaces after some commas become part of the text searched.
    /// </summary>
    string strImageFormats = ".jpg,.jpeg,.jpe,.jif,.jfif,.jfi,.png,.webp,.raw, .arw, .cr2, .nrw, .k25," +
                               ".bmp, .dib,.heif, .heic,.pdf,.eps";
    string strUniqueKey = string.Empty;
    string strPODType = string.Empty;
    string strDocNumber = string.Empty;
    string voucherDate = string.Empty;
    string strDistId = string.Empty;
    string strCustId = string.Empty;
    string strMasterId = string.Empty;
    string strErrorMsg = string.Empty;
    string strRestrictedfile = ".doc,.docx,.txt,.xls,.xlsx,.mp3,.wav,.aac,.flac,.wma,.ogg,.mp4,.avi,.mkv,.mov,.wmv,.flv,.m4v,.3gp";
    /// <summary>
    /// Extension filter used by both upload handlers through String.Contains on the lower-cased
    /// extension: ".PNG" becomes ".png" and passes, while ".docx" is not found and is rejected.
    /// </summary>
    string strAllowedFileType = ".pdf,.png,.jpg,.jpeg";
    string strMsg = string.Empty;
    string strSelsalixMISLoginURL = string.Empty;
    DataTable dtDistPOD = new DataTable();
    DataSet dsDistPOD = new DataSet();
    /// <summary>
    /// Starts false on each request because page fields are rebuilt per request; Page_Load saves it
    /// to ViewState and the delete handlers read it back from there before deciding whether to
    /// return early.
    /// </summary>
    bool IsApproved;
    /// <summary>
    /// One connection shared by every query on the page; each method opens and closes it itself.
    /// Opening an already open SqlConnection throws, so a method must close it before calling
    /// another method that opens it. SaveExistingPO_Click checks State before opening.
    /// </summary>
    SqlConnection sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    string strUploadType = string.Empty;
    string strAPIUrl = ConfigurationSettings.AppSettings["ProClaimzApiUrl"];
    string strCustomerid = string.Empty;
    string strCustomer = string.Empty;
    string strVoucherNumber = string.Empty;
    string strClaimName = string.Empty;
    string strDistributorId = string.Empty;
    string strVoucherDate = string.Empty;
    string strPODMasterId = string.Empty;
    string strPODImageFolderPath = string.Empty;
    /// <summary>
    /// Holds the PO numbers already linked to this document as a quoted, comma-terminated list such
    /// as 'A','B', which fillPOGrid(int, int, string) later extends and splits.
    /// </summary>
    string strPONumbers = string.Empty;
    /// <summary>
    /// Plain property bag with a type code, distributor, date range and upload type; no shown
    /// method reads or fills it.
    /// </summary>
    public class InvoiceClaimDetails
    {
        public int Type { get; set; }
        public string DistributorId { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string UploadedType { get; set; }
    }
    protected void Page_Init(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Runs on every request, so the query-string parse and label text are rebuilt on each
    /// postback, as the event handlers depend on them. A missing Key, FilterControlId, Customerid
    /// or Customer value makes ToString throw. The catch then logs the error and the rest of the
    /// method, including first-load binding, is skipped.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strLoginId = (string)Session["LoginId"];
            strUniqueKey = Request.QueryString["Key"].ToString();
            strType = Request.QueryString["FilterControlId"].ToString();
            strCustomerid = Request.QueryString["Customerid"].ToString();
            strCustomer = Request.QueryString["Customer"].ToString();
            // Key segments split on '_' are read by position: 0 POD type, 1 document number, 2
            // document date, 3 distributor id, 4 customer id. For a Key of "T_1001_D_42_7", the
            // distributor is "42", the document number "1001" and the type "T".
            strDistributorId = strUniqueKey.Split('_')[3].ToString();
            // The date segment is parsed with the server's culture and reformatted as dd-MMM-yyyy
            // for display. Some queries receive this formatted value and others the raw segment,
            // so SQL Server must be able to convert both forms to the DocumentDate column type.
            var myval = Convert.ToDateTime(strUniqueKey.Split('_')[2].ToString());
            strVoucherDate = myval.ToString("dd-MMM-yyyy");
            lblCustomer.Text = HttpUtility.HtmlEncode(strCustomer);
            lblCustomer.Font.Size = 14;
            strVoucherNumber = strUniqueKey.Split('_')[1].ToString();
            // FilterControlId "TRUE" selects invoice wording. Any other value reads the claim name
            // from the VoucherNumber query key, and that key must then be present or ToString
            // throws.
            if (strType.ToUpper() == "TRUE")
            {
                lblInvoice.Text = "Invoice : " + HttpUtility.HtmlEncode(strVoucherNumber);
                lblInvoice.Font.Size = 13;
            }
            else
            {
                strClaimName = Request.QueryString["VoucherNumber"].ToString();
                lblInvoice.Text = "Claim : " + HttpUtility.HtmlEncode(strClaimName);
                lblInvoice.Font.Size = 13;
            }
            lblInvoiceDate.Text = " Date :" + strVoucherDate;
            lblInvoiceDate.Font.Size = 13;
            if (!IsPostBack)
            {
                // This test looks for "FALSE" while the label test above looks for "TRUE". A value
                // that is neither gets the claim label but the invoice-style controls: the PO
                // number box stays and the PO file upload is hidden.
                if (strType.ToUpper() == "FALSE")
                {
                    txtPONumber.Visible = false;
                    btnPONumber.Visible =false;
                    // In claim mode the PO number is not typed in; btnUploadPO_Click replaces it
                    // with the whole Key when the type is SALESCLM.
                    btnUploadPO.Text = "PO Upload";
                }
                else
                {
                    FileUploadPO.Visible = false;
                    btnUploadPO.Visible = false;
                }
                txtOther1.Style.Add("display", "none");
                podImage.Visible = false;
                poImage.Visible = false;
                // Must run before any preview handler, because they read the base URL from Session
                // and throw on a missing value.
                GetSelsalixMISLoginURL();
                if (Request.QueryString["Key"] != null && Request.QueryString["Key"] != String.Empty)
                {
                    strMasterData = Request.QueryString["Key"];
                }
                // Reaching this point already required a non-empty Key, since the parse above
                // would have thrown otherwise.
                if (!string.IsNullOrEmpty(strMasterData))
                {
                    dgInvoice.Visible = false;
                    dgPO.Visible = false;
                    // TOP 1 with Isnull turns a null approval into 0. When no master/detail row
                    // matches, ExecuteScalar returns null, the branch below is skipped and
                    // IsApproved stays false.
                    strQuery = "select top 1 Isnull(IsApproved,0) as Apd from PODMaster,PODDetails where PODMaster.Id=PODDetails.PODMasterId and DistributorId = @DistributorId and CustomerId = @CustomerId" +
" and DocumentNumber = @DocumentNumber and DocumentDate = @DocumentDate and PODType = @PODType";
                    sqlConn.Open();
                    SqlCommand sqlCmd1 = new SqlCommand(strQuery, sqlConn);
                    sqlCmd1.Parameters.AddWithValue("@DistributorId", strDistributorId);
                    sqlCmd1.Parameters.AddWithValue("@CustomerId", strCustomerid);
                    sqlCmd1.Parameters.AddWithValue("@DocumentNumber", strVoucherNumber);
                    sqlCmd1.Parameters.AddWithValue("@DocumentDate", strUniqueKey.Split('_')[2].ToString());
                    sqlCmd1.Parameters.AddWithValue("@PODType", strUniqueKey.Split('_')[0].ToString());
                    sqlCmd1.CommandTimeout = 0;
                    if (sqlCmd1.ExecuteScalar() != null)
                    {
                        IsApproved = Convert.ToBoolean(sqlCmd1.ExecuteScalar());
                    }
                    sqlConn.Close();
                    // Persisted so that later postbacks can refuse deletes on an approved document
                    // without querying again.
                    ViewState["IsApproved"] = IsApproved;
                    DataSet oDs = new DataSet();
                    DataTable oDt = new DataTable();
                    oDt = fillPODGrid();
                    // fillPODGrid returns an empty table both when no rows exist and when the
                    // query fails, so either case leaves dgInvoice and dgPO hidden.
                    if (oDt.Rows.Count > 0)
                    {
                        Session["dtImage"] = oDt;
                        dgInvoice.Visible = true;
                        dgInvoice.DataSource = oDt;
                        dgInvoice.DataBind();
                        int popodMasterId = 0;
                        // A result of 0 means no PODMaster row matches the current Key and
                        // customer, or the lookup failed.
                        popodMasterId = getPODMasterId();
                        if (popodMasterId == 0)
                        {
                            dgPO.Visible = false;
                            dgPO.DataSource = null;
                            dgPO.DataBind();
                        }
                        else
                        {
                            DataTable oPODT = new DataTable();
                            oPODT = fillPOGrid(popodMasterId);
                            if(oPODT.Rows.Count > 0)
                            {
                                // Builds the quoted list from every PO row: PO numbers A and B
                                // give 'A','B', with a trailing comma that fillPOGrid(int, int,
                                // string) removes before splitting.
                                for (int i = 0; i < oPODT.Rows.Count; i++)
                                {
                                    strPONumbers = strPONumbers + "'" + oPODT.Rows[i]["PONumber"].ToString() + "',";
                                }
                                // ViewState keeps this list across postbacks, so PO numbers found
                                // here are still included when a later PO search rebinds dgPO.
                                ViewState["PONumbers"] = strPONumbers;
                                dgPO.Visible = true;
                                dgPO.DataSource = oPODT;
                                dgPO.DataBind();
                            }
                            txtPONumber.Text = "";
                            txtPONumber.Focus();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :Page_Load()", ex.ToString());
        }
    }
    /// <summary>
    /// Looks up the PODMaster id for the current distributor, document number, raw date segment,
    /// type and customer. Returns 0 when there is no match or when the query throws, because the
    /// catch only logs.
    /// </summary>
    private int getPODMasterId()
    {
        int popodMasterId = 0;
        try
        {
            strQuery = "Select id from PODMaster where DistributorId = @DistributorId and DocumentNumber = @DocumentNumber and DocumentDate = @DocumentDate and PODType = @PODType and CustomerId = @CustomerId ";
            sqlConn.Open();
            SqlCommand sqlCmd = new SqlCommand(strQuery, sqlConn);
            sqlCmd.Parameters.AddWithValue("@DistributorId", strDistributorId);
            sqlCmd.Parameters.AddWithValue("@DocumentNumber", strVoucherNumber);
            sqlCmd.Parameters.AddWithValue("@DocumentDate", strUniqueKey.Split('_')[2].ToString());
            sqlCmd.Parameters.AddWithValue("@PODType", strUniqueKey.Split('_')[0].ToString());
            sqlCmd.Parameters.AddWithValue("@CustomerId", strCustomerid);
            sqlCmd.CommandTimeout = 0;
            // ExecuteScalar is run once for the null test and again for the value, so the query
            // executes twice when a row exists.
            if (sqlCmd.ExecuteScalar() != null)
            {
                popodMasterId = Convert.ToInt32(sqlCmd.ExecuteScalar());
            }
            sqlConn.Close();
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :getPODMasterId()", ex.ToString());
        }
        return popodMasterId;
    }
    /// <summary>
    /// Returns PO file rows whose PO is linked through POD_PONumberLink to the given master id;
    /// DISTINCT removes duplicates the three-way join can produce. The method returns a column-less
    /// empty table when nothing matches or an error occurs, so callers test only Rows.Count.
    /// </summary>
    private DataTable fillPOGrid(int intPODId)
    {
        DataSet oDs = new DataSet();
        DataTable oDt = new DataTable();
        try
        {
            strQuery = "select Distinct POD_PONumberDetails.Id,POD_PONumberDetails.PODPOnumberId, DocumentName as Image,PONumber from POD_PONumber,POD_PONumberLink,POD_PONumberDetails where POD_PONumber.Id = POD_PONumberLink.PODPONumberId and POD_PONumber.Id=POD_PONumberDetails.PODPONumberId and PODMasterId = '"+ intPODId +"'";
            sqlConn.Open();
            oDs = new DataSet();
            oDt = new DataTable();
            SqlDataAdapter sqlda = new SqlDataAdapter(strQuery, sqlConn);
            sqlda.Fill(oDs);
            sqlConn.Close();
            if (oDs.Tables[0].Rows.Count > 0)
            {
                oDt = oDs.Tables[0];
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :fillPOGrid()", ex.ToString());
        }
        return oDt;
    }
    /// <summary>
    /// Reads every detail file of the current document, turning the IsInvoice, IsPOD and IsOther
    /// bits into Yes/No text for the grid. This is the same query that SaveButton_Click and
    /// btnUpload_Click run inline when they rebind dgInvoice.
    /// </summary>
    private DataTable fillPODGrid()
    {
        DataSet oDs = new DataSet();
        DataTable oDt = new DataTable();
        try
        {
            strQuery = "select PODDetails.Id,PODDetails.PODMasterId, DocumentName as Image, case when IsInvoice = 1 then 'Yes' else 'No' end as Invoice,case when IsPOD = 1 then 'Yes' else 'No' end as POD,case when IsOther = 1 then 'Yes' else 'No' end as Other,Remarks from PODMaster,PODDetails where PODMaster.Id=PODDetails.PODMasterId and DistributorId = @DistributorId and CustomerId = @CustomerId and DocumentNumber = @DocumentNumber and DocumentDate = @DocumentDate and PODType = @PODType";
            sqlConn.Open();
            SqlCommand sqlCmd = new SqlCommand(strQuery, sqlConn);
            sqlCmd.Parameters.AddWithValue("@DistributorId", strDistributorId);
            sqlCmd.Parameters.AddWithValue("@CustomerId", strCustomerid);
            sqlCmd.Parameters.AddWithValue("@DocumentNumber", strVoucherNumber);
            sqlCmd.Parameters.AddWithValue("@DocumentDate", strUniqueKey.Split('_')[2].ToString());
            sqlCmd.Parameters.AddWithValue("@PODType", strUniqueKey.Split('_')[0].ToString());
            SqlDataAdapter sqlda = new SqlDataAdapter(sqlCmd);
            sqlda.Fill(oDs);
            sqlConn.Close();
            if (oDs.Tables[0].Rows.Count > 0)
            {
                oDt = oDs.Tables[0];
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :fillPODGrid()", ex.ToString());
        }
        return oDt;
    }
    /// <summary>
    /// Reads the base URL from the SETTINGS row whose Id equals the key literal, adds a trailing
    /// slash when missing, and stores it in Session for the preview code. If the row is absent or
    /// null, the stored value becomes "/", so preview URLs start at the site root.
    /// </summary>
    private void GetSelsalixMISLoginURL()
    {
        try
        {
            sqlConn.Open();
            SqlParameter oParam = new SqlParameter("@Id", SqlDbType.VarChar, 200);
            oParam.Value = "SelsalixMISLoginURL";
            strQuery = "select Name from SETTINGS where Id=@SelsalixMISLoginURL";
            // The parameter actually bound is @SelsalixMISLoginURL added below; the oParam object
            // built above is never attached to this command.
            using (SqlCommand sqlCommand = new SqlCommand(strQuery, sqlConn))
            {
                sqlCommand.Parameters.AddWithValue("@SelsalixMISLoginURL", "SelsalixMISLoginURL");
                sqlCommand.CommandTimeout = 0;
                object selsalixUrlValue = sqlCommand.ExecuteScalar();
                if (selsalixUrlValue != null && selsalixUrlValue != DBNull.Value)
                {
                    strSelsalixMISLoginURL = selsalixUrlValue.ToString();
                }
            }
            sqlConn.Close();

            if (!strSelsalixMISLoginURL.EndsWith("/"))
            {
                strSelsalixMISLoginURL += "/";
            }
            Session["SelsalixMISLoginURL"] = strSelsalixMISLoginURL;
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :GetSelsalixMISLoginURL()", ex.ToString());
        }
    }
    private void DynamicButton_Click(object sender, EventArgs e)
    {

    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        ClientScript.RegisterStartupScript(this.GetType(), "Button_Alert", "alert('Button clicked!');", true);
    }
    /// <summary>
    /// Repeats Page_Load's query-string parse without touching labels; btnPONumber_Click calls it
    /// to refill fields it cleared first. Any missing key or short Key is logged and leaves the
    /// remaining fields empty.
    /// </summary>
    private void GetDataFromQueryString()
    {
        try
        {
            strLoginId = (string)Session["LoginId"];
            strUniqueKey = Request.QueryString["Key"].ToString();
            strType = Request.QueryString["FilterControlId"].ToString();
            strCustomerid = Request.QueryString["Customerid"].ToString();
            strCustomer = Request.QueryString["Customer"].ToString();
            strDistributorId = strUniqueKey.Split('_')[3].ToString();
            var myval = Convert.ToDateTime(strUniqueKey.Split('_')[2].ToString());
            strVoucherDate = myval.ToString("dd-MMM-yyyy");
            strVoucherNumber = strUniqueKey.Split('_')[1].ToString();
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :GetDataFromQueryString()", ex.ToString());
        }
    }
    /// <summary>
    /// Base64-decodes the input and TripleDES-decrypts it in ECB mode with PKCS7 padding, using a
    /// key taken from the literal below. With useHashing the key is the 16-byte MD5 of the
    /// literal's UTF-8 bytes; otherwise the raw UTF-8 bytes are used. Any exception, such as bad
    /// Base64, a key length TripleDES rejects or a padding mismatch, is logged and an empty string
    /// is returned.
    /// </summary>
    public string Decrypt(string cipherString, bool useHashing)
    {
        try
        {
            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            System.Configuration.AppSettingsReader settingsReader = new AppSettingsReader();
            string key = "PODDetails";

            if (useHashing)
            {
                using (MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider())
                {
                    keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                    hashmd5.Clear();
                }
            }
            else
            {
                keyArray = UTF8Encoding.UTF8.GetBytes(key);
            }

            using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
            {
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform cTransform = tdes.CreateDecryptor())
                {
                    byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                    tdes.Clear();
                    string result = UTF8Encoding.UTF8.GetString(resultArray);
                    return result;
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs Decrypt", ex.ToString());
            return String.Empty;
        }
    }
    /// <summary>
    /// Second step after btnUpload_Click for non-SALESCLM invoice uploads: it applies the chosen
    /// document-type checkboxes and remark to the detail rows whose ids are in
    /// Session["lstPODDetailsId"]. If that session entry is absent, nothing happens and no message
    /// is shown.
    /// </summary>
    protected void SaveButton_Click(object sender, EventArgs e)
    {
        List<int> lstDetailsId = new List<int>();
        try
        {
            strMsg = string.Empty;
            if (Session["lstPODDetailsId"] != null)
            {
                lstDetailsId = (List<int>)Session["lstPODDetailsId"];
                // With no type chosen, the rows just uploaded are removed from the database rather
                // than kept untyped, and the user is told to choose a type.
                if (chkInvoice.Checked == false && ChkPOD.Checked == false && ChkOther.Checked == false)
                {
                    DeletedPODFromDB();
                    strMsg = "Please select document type";
                    myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                    return;
                }
                // Other requires a remark; an empty remark removes the uploaded rows in the same
                // way as choosing no type.
                if (ChkOther.Checked == true)
                {
                    if (string.IsNullOrEmpty(txtOther1.Value.ToString()))
                    {
                        DeletedPODFromDB();
                        strMsg = "Please enter remark";
                        myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                        return;
                    }
                }
                strQuery = string.Empty;
                sqlConn.Open();
                foreach (int invId in lstDetailsId)
                {
                    // Builds one batch with an UPDATE per id, all sharing the single @Remarks
                    // parameter. Ids 5 and 6 give two statements. The bool values are written as
                    // 'True'/'False', which SQL Server converts to bit. An empty id list leaves
                    // the command text empty, so ExecuteNonQuery throws and the catch logs it.
                    strQuery = String.Concat(strQuery, "Update PODDetails set IsInvoice = '" + chkInvoice.Checked + "',IsPOD = '" + ChkPOD.Checked + "', IsOther = '" + ChkOther.Checked + "',Remarks = @Remarks where id = '" + invId + "';");
                }
                SqlCommand sqlCmd = new SqlCommand(strQuery, sqlConn);
                sqlCmd.Parameters.AddWithValue("@Remarks", txtOther1.Value ?? string.Empty);
                sqlCmd.CommandTimeout = 0;
                sqlCmd.ExecuteNonQuery();
                sqlCmd.Dispose();
                sqlConn.Close();
                // Checkboxes and the remark box are reset so the next upload starts with no type
                // selected.
                chkInvoice.Checked = false;
                ChkPOD.Checked = false;
                ChkOther.Checked = false;
                txtOther1.Value = string.Empty;
                txtOther1.Style.Add("display", "none");
                strMsg = "File Successfully Uploaded. Please enter PO number";
                myActivity.Attributes["style"] = "color:green; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                strQuery = "select PODDetails.Id,PODDetails.PODMasterId, DocumentName as Image, case when IsInvoice = 1 then 'Yes' else 'No' end as Invoice,case when IsPOD = 1 then 'Yes' else 'No' end as POD,case when IsOther = 1 then 'Yes' else 'No' end as Other,Remarks from PODMaster,PODDetails where PODMaster.Id=PODDetails.PODMasterId and DistributorId = @DistributorId and CustomerId = @CustomerId and DocumentNumber = @DocumentNumber and DocumentDate = @DocumentDate and PODType = @PODType";
                sqlConn.Open();
                DataSet oDs = new DataSet();
                DataTable oDt = new DataTable();
                sqlCmd = new SqlCommand(strQuery, sqlConn);
                sqlCmd.Parameters.AddWithValue("@DistributorId", strDistributorId);
                sqlCmd.Parameters.AddWithValue("@CustomerId", strCustomerid);
                sqlCmd.Parameters.AddWithValue("@DocumentNumber", strVoucherNumber);
                sqlCmd.Parameters.AddWithValue("@DocumentDate", strUniqueKey.Split('_')[2].ToString());
                sqlCmd.Parameters.AddWithValue("@PODType", strUniqueKey.Split('_')[0].ToString());
                SqlDataAdapter sqlda = new SqlDataAdapter(sqlCmd);
                sqlda.Fill(oDs);
                sqlConn.Close();
                if (oDs.Tables[0].Rows.Count > 0)
                {
                    oDt = oDs.Tables[0];
                }
                // Session["dtImage"] is refreshed together with the grid so both hold the same
                // rows.
                Session["dtImage"] = oDt;
                // Populate the GridView and make it visible
                dgInvoice.Visible = true;
                dgInvoice.DataSource = oDt;
                dgInvoice.DataBind(); txtPONumber.Focus();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :SaveButton_Click() event ", ex.ToString());
        }
    }
    /// <summary>
    /// Removes the detail rows listed in Session["lstPODDetailsId"], looking up their master
    /// through the first id. First() throws on an empty list, and a missing session entry throws on
    /// null; in both cases the catch logs and nothing is deleted.
    /// </summary>
    private void DeletedPODFromDB()
    {
        List<int> strDetailsId = new List<int>();
        string strPODMasterId = string.Empty;
        int intPORecCounts = -1;
        try
        {
            strDetailsId = (List<int>)Session["lstPODDetailsId"];
            strQuery = string.Empty;
            sqlConn.Open();
            int strDetailId = strDetailsId.First();
            strQuery = "Select PODMasterId from PODDetails where id = '"+ strDetailId + "'";
            SqlCommand pCmd = new SqlCommand(strQuery, sqlConn);
            pCmd.CommandTimeout = 0;
            if (pCmd.ExecuteScalar() != null)
            {
                strPODMasterId = Convert.ToString(pCmd.ExecuteScalar());
            }
            if (string.IsNullOrEmpty(strPODMasterId) == false)
            {
                strQuery = string.Empty;
                // The detail count is taken before the detail rows below are deleted, so the
                // master is removed here only when it has no detail rows at the moment of this
                // query.
                strQuery = "Select Count(*) from PODDetails where PODMasterId = '" + strPODMasterId + "'";
                pCmd = new SqlCommand(strQuery, sqlConn);
                pCmd.CommandTimeout = 0;
                intPORecCounts = Convert.ToInt32(pCmd.ExecuteScalar());
                if (intPORecCounts == 0)
                {
                    strQuery = "Delete from PODMaster where id = '" + strPODMasterId + "'";
                    pCmd = new SqlCommand(strQuery, sqlConn);
                    pCmd.CommandTimeout = 0;
                    pCmd.ExecuteNonQuery();
                }
            }
            strQuery = string.Empty;
            // Each id becomes its own DELETE statement in one batch, so ids 5 and 6 run as two
            // statements in a single ExecuteNonQuery call.
            foreach (int detailsId in strDetailsId)
            {
                strQuery = String.Concat(strQuery, "Delete from PODDetails where id = '" + detailsId + "';");
            }
            pCmd = new SqlCommand(strQuery, sqlConn);
            pCmd.CommandTimeout = 0;
            pCmd.ExecuteNonQuery();
            pCmd.Dispose();
            sqlConn.Close();
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :DeletedPODFromDB() method ", ex.ToString());
        }
    }
    /// <summary>
    /// Returns, as a string, the PODMaster id of the first detail row in
    /// Session["lstPODDetailsId"]. Returns an empty string when no row matches or any step throws.
    /// </summary>
    private string GetPODMasterId()
    {
        List<int> strDetailsId = new List<int>();
        string strPODMasterId = string.Empty;
        try
        {
            strDetailsId = (List<int>)Session["lstPODDetailsId"];
            strQuery = string.Empty;
            sqlConn.Open();
            int strDetailId = strDetailsId.First();
            strQuery = "Select PODMasterId from PODDetails where id = '" + strDetailId + "'";
            SqlCommand pCmd = new SqlCommand(strQuery, sqlConn);
            pCmd.CommandTimeout = 0;
            if (pCmd.ExecuteScalar() != null)
            {
                strPODMasterId = Convert.ToString(pCmd.ExecuteScalar());
            }
            pCmd.Dispose();
            sqlConn.Close();
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :DeletedPOFromDB() method ", ex.ToString());
        }
        return strPODMasterId;
    }
    /// <summary>
    /// Uploads one or more files for the current invoice or claim. It finds or creates the
    /// PODMaster row, saves each file under ~/PODImage and inserts a PODDetails row per file inside
    /// one transaction. It then either asks the client for the document type (finished by
    /// SaveButton_Click) or rebinds the grid at once.
    /// </summary>
    protected void btnUpload_Click(object sender, EventArgs e)
    {
        List<int> lstPODDetailsId = new List<int>();
        int POUploadedId = 0;
        strPODImageFolderPath = string.Empty;
        string strImgName = string.Empty;
        string fileName = string.Empty;
        bool isPassed = true;
        strPODType = string.Empty;
        strDistId = string.Empty;
        strCustId = string.Empty;
        strMasterId = string.Empty;
        strErrorMsg = string.Empty;
        strRestrictedfile = ".doc,.docx,.txt,.xls,.xlsx,.mp3,.wav,.aac,.flac,.wma,.ogg,.mp4,.avi,.mkv,.mov,.wmv,.flv,.m4v,.3gp";
        int masterIdPODId = 0;
        int deleteIdPODId = 0;
        SqlTransaction trans = null;
        try
        {
            string[] strArry;
            // RemoveEmptyEntries drops empty segments, so a Key with an empty part has its later
            // fields moved to lower indices. A Key with fewer than five non-empty parts throws on
            // strArry[4].
            strArry = strUniqueKey.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            strPODType = strArry[0].ToString();
            strDocNumber = strArry[1].ToString();
            voucherDate = strArry[2].ToString();
            strDistId = strArry[3].ToString();
            strCustId = strArry[4].ToString();
            sqlConn.Open();
            SqlParameter oParam = new SqlParameter("@Id", SqlDbType.VarChar, 200);
            oParam.Value = "SelsalixMISLoginURL";
            strQuery = "select Name from SETTINGS where Id=@SelsalixMISLoginURL";
            using (SqlCommand sqlCommand = new SqlCommand(strQuery, sqlConn))
            {
                sqlCommand.Parameters.AddWithValue("@SelsalixMISLoginURL", "SelsalixMISLoginURL");
                sqlCommand.CommandTimeout = 0;
                object selsalixUrlValue = sqlCommand.ExecuteScalar();
                if (selsalixUrlValue != null && selsalixUrlValue != DBNull.Value)
                {
                    strSelsalixMISLoginURL = selsalixUrlValue.ToString();
                }
            }
            sqlConn.Close();

            if (!strSelsalixMISLoginURL.EndsWith("/"))
            {
                strSelsalixMISLoginURL += "/";
            }
            // This URL prefix is stored in each row's DocumentPath column; the physical save
            // location is the separate MapPath folder below.
            strSelsalixMISLoginURL = strSelsalixMISLoginURL + "PODImage/";
            strPODImageFolderPath = System.Web.HttpContext.Current.Server.MapPath("~/PODImage");
            bool exists = System.IO.Directory.Exists(strPODImageFolderPath);
            // The folder is created on demand, so a first upload works on a fresh deployment.
            if (!exists)
            System.IO.Directory.CreateDirectory(strPODImageFolderPath);
            strMsg = string.Empty;
            if (fuPODImage.HasFile)
            {
                // All files are checked before anything is written, so one disallowed file stops
                // the whole batch. For a.pdf and b.docx the message reads "b.docx files are not
                // allowed".
                foreach (HttpPostedFile postedFile in fuPODImage.PostedFiles)
                {
                    fileName = string.Empty;
                    fileName = Path.GetExtension(postedFile.FileName);
                    if (strAllowedFileType.Contains(fileName.ToLower()) == false)
                    {
                        strErrorMsg = strErrorMsg + postedFile.FileName + ",";
                    }
                }
                if (!string.IsNullOrEmpty(strErrorMsg))
                {
                    // Drops the trailing comma left by the accumulation loop above.
                    strErrorMsg = strErrorMsg.Remove(strErrorMsg.Length - 1);
                    strMsg = strErrorMsg + " files are not allowed";
                    myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                    return;
                }
                strQuery = string.Empty;
                sqlConn.Open();
                trans = sqlConn.BeginTransaction();
                // isPassed is set true at the top and only cleared inside this block, so the
                // find-or-create runs once per click.
                if (isPassed)
                {
                    masterIdPODId = 0;
                    deleteIdPODId = 0;
                    strQuery = string.Empty;
                    // The lookup matches on the query-string customer and the dd-MMM-yyyy date,
                    // and is enlisted in the transaction so that a new master and its details
                    // commit or roll back together.
                    strQuery = "Select id from PODMaster where DistributorId = @DistributorId and CustomerId = @CustomerId and DocumentNumber = @DocumentNumber and DocumentDate = @DocumentDate and PODType = @PODType ";
                    SqlCommand mmCmd = new SqlCommand(strQuery, sqlConn);
                    mmCmd.Parameters.AddWithValue("@DistributorId", strDistributorId);
                    mmCmd.Parameters.AddWithValue("@CustomerId", strCustomerid);
                    mmCmd.Parameters.AddWithValue("@DocumentNumber", strDocNumber);
                    mmCmd.Parameters.AddWithValue("@DocumentDate", strVoucherDate);
                    mmCmd.Parameters.AddWithValue("@PODType", strPODType);
                    mmCmd.Transaction = trans;
                    mmCmd.CommandTimeout = 0;
                    if (mmCmd.ExecuteScalar() != null)
                    {
                        masterIdPODId = Convert.ToInt32(mmCmd.ExecuteScalar());
                        strMasterData = masterIdPODId.ToString();
                    }
                    if (masterIdPODId == 0)
                    {
                        // The insert takes its CustomerId from the Key's fifth segment, and
                        // scope_identity returns the new id, which becomes strMasterData.
                        strQuery = "Insert into PODMaster(DistributorId,CustomerId,DocumentNumber,DocumentDate,PODType,InsertedDate,InsertedById) Values(@DistributorId,@CustomerId,@DocumentNumber,@DocumentDate,@PODType,GetDate(),@InsertedById);select scope_identity()";
                        mmCmd = new SqlCommand(strQuery, sqlConn);
                        mmCmd.Parameters.AddWithValue("@DistributorId", strDistributorId);
                        mmCmd.Parameters.AddWithValue("@CustomerId", strCustId);
                        mmCmd.Parameters.AddWithValue("@DocumentNumber", strDocNumber);
                        mmCmd.Parameters.AddWithValue("@DocumentDate", strVoucherDate);
                        mmCmd.Parameters.AddWithValue("@PODType", strPODType);
                        mmCmd.Parameters.AddWithValue("@InsertedById", strLoginId ?? string.Empty);
                        mmCmd.Transaction = trans;
                        mmCmd.CommandTimeout = 0;
                        strMasterData = mmCmd.ExecuteScalar().ToString();
                        mmCmd.Dispose();
                    }
                    isPassed = false;
                }
                strQuery = string.Empty;
                foreach (HttpPostedFile postedFile in fuPODImage.PostedFiles)
                {
                    // A per-click counter starting at 1 keeps names unique when files in one batch
                    // share an original name.
                    deleteIdPODId++;
                    // Saved name is distributor id, master id, sequence, date as yyyyMMdd and the
                    // original file name, joined by '_'. Distributor 42, master 15 and a first
                    // file scan.pdf give "42_15_1_<yyyyMMdd>_scan.pdf". A distributor id that is
                    // not numeric throws in Convert.ToInt64.
                    strImgName = Convert.ToInt64(strDistributorId) + "_" + strMasterData + "_" + deleteIdPODId + "_"+ Convert.ToDateTime(strVoucherDate).ToString("yyyyMMdd") +"_"+Path.GetFileName(postedFile.FileName) + "";
                    // Apostrophes are stripped from the final name before it is used as a path and
                    // stored as DocumentName.
                    strImgName = strImgName.Replace("'", "");
                    postedFile.SaveAs(strPODImageFolderPath + "//" + strImgName);
                    // For types other than SALESCLM with a customer segment, the current checkbox
                    // values are stored. SALESCLM uploads, and any other case, are fixed as
                    // Invoice and POD with no remark.
                    if (strPODType.ToUpper() != "SALESCLM" && string.IsNullOrEmpty(strArry[4]) == false)
                    {
                        strQuery = "Insert into PODDetails(PODMasterId,DocumentName,DocumentPath,IsInvoice,IsPOD,IsOther,Remarks) Values(@PODMasterId,@DocumentName,@DocumentPath,'" + chkInvoice.Checked + "','" + ChkPOD.Checked + "','" + ChkOther.Checked + "',@Remarks);select scope_identity()";
                    }
                    else
                    {
                        strQuery = "Insert into PODDetails(PODMasterId,DocumentName,DocumentPath,IsInvoice,IsPOD,IsOther,Remarks) Values(@PODMasterId,@DocumentName,@DocumentPath,'1','1','0','');select scope_identity()";
                    }
                    SqlCommand detCmd = new SqlCommand(strQuery, sqlConn);
                    detCmd.Parameters.AddWithValue("@PODMasterId", strMasterData);
                    detCmd.Parameters.AddWithValue("@DocumentName", strImgName);
                    detCmd.Parameters.AddWithValue("@DocumentPath", strSelsalixMISLoginURL);
                    detCmd.Parameters.AddWithValue("@Remarks", txtOther1.Value ?? string.Empty);
                    detCmd.Transaction = trans;
                    detCmd.CommandTimeout = 0;
                    // The new detail id is collected so that SaveButton_Click, or
                    // DeletedPODFromDB, can act on exactly this batch.
                    POUploadedId = Convert.ToInt32(detCmd.ExecuteScalar().ToString());
                    detCmd.Dispose();
                    lstPODDetailsId.Add(POUploadedId);
                }
                // Committed only after every file's row is inserted; an exception in any iteration
                // reaches the catch, which rolls back all rows of the batch.
                trans.Commit();
                sqlConn.Close();
                // Replaces any earlier list, so SaveButton_Click applies only to the most recent
                // upload.
                Session["lstPODDetailsId"] = lstPODDetailsId;
                if (strPODType.ToUpper() != "SALESCLM" && string.IsNullOrEmpty(strArry[4]) == false)
                {
                    strMsg = string.Empty;
                    // Calls the client function myFunction1 and does not rebind the grid, which
                    // happens after SaveButton_Click records the type.
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction1('" + strMsg + "');", true);
                }
                else
                {
                    strMsg = "File Successfully Uploaded. Please enter PO number";
                    myActivity.Attributes["style"] = "color:green; font-weight:bold;";
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                    // Same select as fillPODGrid, run inline to show the SALESCLM upload
                    // immediately.
                    strQuery = "select PODDetails.Id,PODDetails.PODMasterId, DocumentName as Image, case when IsInvoice = 1 then 'Yes' else 'No' end as Invoice,case when IsPOD = 1 then 'Yes' else 'No' end as POD,case when IsOther = 1 then 'Yes' else 'No' end as Other,Remarks from PODMaster,PODDetails where PODMaster.Id=PODDetails.PODMasterId and DistributorId = @DistributorId and CustomerId = @CustomerId and DocumentNumber = @DocumentNumber and DocumentDate = @DocumentDate and PODType = @PODType";
                    sqlConn.Open();
                    DataSet oDs = new DataSet();
                    DataTable oDt = new DataTable();
                    SqlCommand selCmd = new SqlCommand(strQuery, sqlConn);
                    selCmd.Parameters.AddWithValue("@DistributorId", strDistributorId);
                    selCmd.Parameters.AddWithValue("@CustomerId", strCustomerid);
                    selCmd.Parameters.AddWithValue("@DocumentNumber", strVoucherNumber);
                    selCmd.Parameters.AddWithValue("@DocumentDate", strUniqueKey.Split('_')[2].ToString());
                    selCmd.Parameters.AddWithValue("@PODType", strUniqueKey.Split('_')[0].ToString());
                    SqlDataAdapter sqlda = new SqlDataAdapter(selCmd);
                    sqlda.Fill(oDs);
                    sqlConn.Close();
                    if (oDs.Tables[0].Rows.Count > 0)
                    {
                        oDt = oDs.Tables[0];
                    }
                    Session["dtImage"] = oDt;
                    // Populate the GridView and make it visible
                    dgInvoice.Visible = true;
                    dgInvoice.DataSource = oDt;
                    dgInvoice.DataBind(); txtPONumber.Focus();
                }
            }
            else
            {
                // Reached when the control posted no file.
                strMsg = "Please Select File and Upload Again";
                myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :btnUpload_Click() event", ex.ToString());
            if (trans != null)
            {
                trans.Rollback();
            }
        }
    }
    /// <summary>
    /// Looks up a typed PO number for the current distributor and customer. When it exists and this
    /// document already has a PODMaster row, the PO's first file is previewed, and the master id
    /// and PO rows are parked in ViewState for SaveExistingPO_Click.
    /// </summary>
    protected void btnPONumber_Click(object sender, EventArgs e)
    {
        strMsg = string.Empty;
        strPODType = string.Empty;
        voucherDate = string.Empty;
        strDistId = string.Empty;
        strCustId = string.Empty;
        strMasterId = string.Empty;
        strErrorMsg = string.Empty;
        strType = string.Empty;
        strPODMasterId = string.Empty;
        try
        {
            // The type is read here and again by GetDataFromQueryString, which also restores
            // strType, cleared above.
            strPODType = strUniqueKey.Split(new char[] { '_' })[0].ToString();
            GetDataFromQueryString();
            if (string.IsNullOrEmpty(txtPONumber.Text))
            {
                strMsg = "Please select PO Number";
                myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                return;
            }
            // The PO upload controls are shown before the existence check, so after "PO number not
            // exist." the user can still upload files for a new PO.
            FileUploadPO.Visible = true;
            btnUploadPO.Visible = true;
            int cntPO = 0;
            sqlConn.Open();
            strQuery = "Select count(*) from POD_PONumber where DistributorId = @DistributorId and CustomerId = @CustomerId and PONumber = @PONumber ";
            SqlCommand sqlCmd1 = new SqlCommand(strQuery, sqlConn);
            sqlCmd1.Parameters.AddWithValue("@DistributorId", strDistributorId);
            sqlCmd1.Parameters.AddWithValue("@CustomerId", strCustomerid);
            sqlCmd1.Parameters.AddWithValue("@PONumber", txtPONumber.Text);
            sqlCmd1.CommandTimeout = 0;
            if (sqlCmd1.ExecuteScalar() != null)
            {
                cntPO = Convert.ToInt32(sqlCmd1.ExecuteScalar());
                strMasterData = cntPO.ToString();
            }
            sqlConn.Close();
            if (cntPO == 0)
            {
                strMsg = "PO number not exist.";
                myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
            }
            else
            {
                cntPO = 0;
                // The master lookup passes the dd-MMM-yyyy formatted date as DocumentDate.
                strQuery = "Select id from PODMaster where DistributorId = @DistributorId and DocumentNumber = @DocumentNumber and DocumentDate = @DocumentDate and PODType = @PODType and CustomerId = @CustomerId ";
                sqlConn.Open();
                SqlCommand sqlCmd = new SqlCommand(strQuery, sqlConn);
                sqlCmd.Parameters.AddWithValue("@DistributorId", strDistributorId);
                sqlCmd.Parameters.AddWithValue("@DocumentNumber", strVoucherNumber);
                sqlCmd.Parameters.AddWithValue("@DocumentDate", strVoucherDate);
                sqlCmd.Parameters.AddWithValue("@PODType", strUniqueKey.Split('_')[0].ToString());
                sqlCmd.Parameters.AddWithValue("@CustomerId", strCustomerid);
                sqlCmd.CommandTimeout = 0;
                if (sqlCmd.ExecuteScalar() != null)
                {
                    cntPO = Convert.ToInt32(sqlCmd.ExecuteScalar());
                    strPODMasterId = cntPO.ToString();
                }
                sqlConn.Close();
                if (cntPO == 0)
                {
                    strMsg = "Please first upload POD";
                    myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                    return;
                }
                DataTable oDt = new DataTable();
                // This call also adds the typed PO to ViewState["PONumbers"], so the table holds
                // every accumulated PO, not just this one.
                oDt = fillPOGrid(Convert.ToInt32(strDistributorId), Convert.ToInt32(strCustomerid), txtPONumber.Text);
                // DataTable.Select escapes a quote by doubling it, so AB'1 becomes PONumber =
                // 'AB''1'.
                string strExpression = "PONumber = '" + txtPONumber.Text.Replace("'", "''") + "'";
                DataRow[] result = oDt.Select(strExpression);
                // Clone copies only the schema; the loop imports the matching rows, giving a table
                // of this PO's files.
                DataTable dtPOImage = oDt.Clone();
                foreach (DataRow dr in result)
                {
                    dtPOImage.ImportRow(dr);
                }
                strMsg = ShowExistingPOInPreview(dtPOImage);
                // SaveExistingPO_Click reads and then removes these two entries, so its Save works
                // only after a successful search in this same page.
                this.ViewState["PODMasterId"] = strPODMasterId;
                this.ViewState["dtPOImage"] = oDt;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :btnPONumber_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Previews the first row's file from the PO folder URL. Non-PDF files are also put in
    /// ImgExistingPO, and myFunction2 receives the name, full URL and upper-cased extension.
    /// Returns the file name, or an empty string when the table is empty or an error occurs.
    /// </summary>
    private string ShowExistingPOInPreview(DataTable dtPOImage)
    {
        string strImage = string.Empty;
        string baseUrl = string.Empty;
        string fileExtension = string.Empty;
        string strImageUrl = string.Empty;
        try
        {
            if (dtPOImage.Rows.Count > 0)
            {
                ImgExistingPO.Visible = true;
                strImage = dtPOImage.Rows[0]["Image"].ToString();
                // Throws if the session entry set by GetSelsalixMISLoginURL is missing; the catch
                // then logs and no preview appears.
                baseUrl = Session["SelsalixMISLoginURL"].ToString();

                if (!string.IsNullOrEmpty(strImage))
                {
                    fileExtension = Path.GetExtension(baseUrl + "PODPOImage/" + strImage);
                    lblPOImageName.Text = strImage;
                    if (fileExtension.ToUpper() != ".PDF")
                    {
                        ImgExistingPO.ImageUrl = string.Empty;
                        ImgExistingPO.ImageUrl = baseUrl + "PODPOImage/" + strImage;
                    }
                    strImageUrl = baseUrl + "PODPOImage/" + strImage;
                    fileExtension = fileExtension.ToUpper();
                    lblConfirmation.Text = "Do you want to link this existing PO with this invoice";
                    lblConfirmation.Attributes["style"] = "color:green; font-weight:bold;";
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "Pop", "myFunction2('" + strImage + "','" + strImageUrl + "','" + fileExtension + "');", true);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :ShowExistingPOInPreview()", ex.ToString());
        }
        return strImage;
    }
    /// <summary>
    /// Adds the given PO number to the ViewState list, then returns the files of every distinct PO
    /// in that list for the given distributor and customer. Because the list only grows across
    /// postbacks, dgPO shows all POs seen so far on this page.
    /// </summary>
    private DataTable fillPOGrid(int intDistId , int intCustId, string strPONumber)
    {
        DataSet oDs = new DataSet();
        DataTable oDt = new DataTable();
        try
        {
            if (ViewState["PONumbers"] != null)
            {
                // ViewState "'A'," plus PO B becomes "'A','B',".
                ViewState["PONumbers"] = ViewState["PONumbers"].ToString() + "'" + strPONumber + "',";
            }
            else
            {
                ViewState["PONumbers"] = "'" + strPONumber + "',";
            }
            strPONumbers = ViewState["PONumbers"].ToString();
            // Removes the trailing comma; the list is never empty here, because this method has
            // just appended one entry.
            strPONumbers = strPONumbers.Remove((strPONumbers.Length - 1), 1);
            if (!string.IsNullOrEmpty(strPONumbers))
            {
                string[] strPONumberList = strPONumbers.Split(',');
                // Distinct removes repeats: "'A','B','A'" splits to three items and keeps 'A' and
                // 'B'.
                string[] distinctPONumbers = strPONumberList.Distinct().ToArray();
                string distinctWords = string.Empty;
                for (int i = 0; i < distinctPONumbers.Length; i++)
                {
                    // Builds one placeholder per PO, for example "@PONumber0,@PONumber1" for two
                    // POs, to fill the IN list.
                    distinctWords = distinctWords + (i > 0 ? "," : "") + "@PONumber" + i;
                }
                strQuery = "select Distinct POD_PONumberDetails.Id,POD_PONumberDetails.PODPOnumberId, DocumentName as Image,PONumber from POD_PONumber,POD_PONumberDetails where POD_PONumber.Id=POD_PONumberDetails.PODPONumberId and POD_PONumber.DistributorId = '" + intDistId + "' and POD_PONumber.CustomerId = '" + intCustId + "' and POD_PONumber.PONumber in (" + distinctWords + ") ";
                sqlConn.Open();
                oDs = new DataSet();
                oDt = new DataTable();
                SqlCommand sqlCmd = new SqlCommand(strQuery, sqlConn);
                for (int i = 0; i < distinctPONumbers.Length; i++)
                {
                    string poNumber = distinctPONumbers[i];
                    // Quotes added when the list was built are stripped, so 'A' is bound as A.
                    if (poNumber.Length >= 2 && poNumber.StartsWith("'") && poNumber.EndsWith("'"))
                    {
                        poNumber = poNumber.Substring(1, poNumber.Length - 2);
                    }
                    sqlCmd.Parameters.AddWithValue("@PONumber" + i, poNumber);
                }
                SqlDataAdapter sqlda = new SqlDataAdapter(sqlCmd);
                sqlda.Fill(oDs);
                // Writes the query text to the log on every successful call; the PO values are not
                // included because they are bound as parameters.
                export.WriteToLog("PODDetails.aspx.cs :fillPOGrid() -Info ", strQuery);
                sqlConn.Close();
                if (oDs.Tables[0].Rows.Count > 0)
                {
                    oDt = oDs.Tables[0];
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :fillPOGrid() - " + strQuery, ex.ToString());
        }
        return oDt;
    }
    /// <summary>
    /// Clears the status message and closes the modal through the client function closeModal.
    /// </summary>
    public void CloseButton_Click(object sender, EventArgs e)
    {
        myActivity.Text = string.Empty;
        ScriptManager.RegisterStartupScript(this, this.GetType(), "Pop", "closeModal();", true);
    }
    /// <summary>
    /// Deletes every detail row, and its file under ~/PODImage, whose document name matches the
    /// part of hdnFileName before '|', matched on distributor, document number, type and raw date.
    /// The success message appears only when at least one row was found.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        DataTable oDt = new DataTable();
        string imageName = string.Empty, imagePath = string.Empty;
        try
        {
            imageName = hdnFileName.Value.ToString(); //strPODId,DocumentName
            string[] strArry;
            strArry = imageName.Split(new char[] { '|' });
            imageName = strArry[0];
            strArry = strUniqueKey.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            strPODType = strArry[0].ToString();
            strDocNumber = strArry[1].ToString();
            voucherDate = strArry[2].ToString();
            strDistId = strArry[3].ToString();
            strCustId = strArry[4].ToString();
            strQuery = string.Empty;
            strQuery = "select PODDetails.* from PODMaster,PODDetails where PODMaster.Id = PODDetails.PODMasterId and DistributorId = @DistId and DocumentNumber = @DOCNum and PODType = @PODType and DocumentDate = @DocDate and DocumentName = @DocName";
            sqlConn.Open();
            SqlCommand sqlCmd = new SqlCommand(strQuery, sqlConn);
            // Convert.ToInt32 throws for a distributor segment that is not numeric; the catch logs
            // it and nothing is deleted.
            sqlCmd.Parameters.AddWithValue("@DistId", Convert.ToInt32(strDistId));
            sqlCmd.Parameters.AddWithValue("@DOCNum", strDocNumber);
            sqlCmd.Parameters.AddWithValue("@PODType", strPODType);
            sqlCmd.Parameters.AddWithValue("@DocDate", voucherDate);
            sqlCmd.Parameters.AddWithValue("@DocName", imageName ?? string.Empty);
            sqlCmd.CommandTimeout = 0;
            using (SqlDataAdapter sqlda = new SqlDataAdapter(sqlCmd))
            {
                sqlda.Fill(oDt);
            }
            sqlConn.Close();
            if (oDt.Rows.Count > 0)
            {
                for (int i = 0; i < oDt.Rows.Count; i++)
                {
                    imageName = string.Empty; imagePath = string.Empty;
                    imageName = oDt.Rows[i]["DocumentName"].ToString();
                    // Files are located by DocumentName alone inside ~/PODImage, the folder
                    // btnUpload_Click saves to.
                    imagePath = System.Web.HttpContext.Current.Server.MapPath("~/PODImage");
                    imagePath = System.IO.Path.Combine(imagePath, imageName);
                    FileInfo file = new FileInfo(imagePath);
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                    strQuery = string.Empty;
                    strQuery = "Delete from PODDetails where Id = '" + oDt.Rows[i]["Id"].ToString() + "'";
                    sqlConn.Open();
                    sqlCmd = new SqlCommand(strQuery, sqlConn);
                    sqlCmd.CommandTimeout = 0;
                    sqlCmd.ExecuteNonQuery();
                    sqlConn.Close();
                }
                strMsg = "File deleted successfully";
                myActivity.Attributes["style"] = "color:green; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :btnDelete_Click() Error", ex.ToString());
        }
    }
    /// <summary>
    /// Handles declining the suggested existing PO: clears the preview name and the typed PO
    /// number, then closes the second modal.
    /// </summary>
    public void btnNoPO_Click(object sender, EventArgs e)
    {
        lblPOImageName.Text = string.Empty;
        txtPONumber.Text = string.Empty;
        txtPONumber.Focus();
        ScriptManager.RegisterStartupScript(this, this.GetType(), "Pop", "closeModal2();", true);
    }
    /// <summary>
    /// Links the existing PO found by btnPONumber_Click to this document's PODMaster row, inserting
    /// a POD_PONumberLink row or refreshing its InsertedDate. It then shows the PO rows carried in
    /// ViewState. It does nothing unless both ViewState entries are present.
    /// </summary>
    public void SaveExistingPO_Click(object sender, EventArgs e)
    {
        int chkCnt = 0;
        string strPoImgName = string.Empty;
        string propodMasterId = this.ViewState["PODMasterId"] as string;
        DataTable oPODT = this.ViewState["dtPOImage"] as DataTable;
        try
        {
            if (oPODT != null && oPODT.Rows.Count > 0 && !string.IsNullOrEmpty(propodMasterId))
            {
                // The PO id is the second '_' segment of the previewed file name.
                // btnUploadPO_Click names files distributor_POId_seq_name, so "42_9_1_po.pdf"
                // gives 9.
                strPoImgName = lblPOImageName.Text.Trim().ToString().Split('_')[1];
                strQuery = "Select count(*) from POD_PONumberLink where PODMasterId = @PODMasterId and PODPONumberId = @PODPONumberId";
                if (sqlConn.State == ConnectionState.Closed)
                {
                    sqlConn.Open();
                }
                SqlCommand mmCmd = new SqlCommand(strQuery, sqlConn);
                mmCmd.Parameters.AddWithValue("@PODMasterId", propodMasterId);
                mmCmd.Parameters.AddWithValue("@PODPONumberId", strPoImgName);
                mmCmd.CommandTimeout = 0;
                if (mmCmd.ExecuteScalar() != null)
                {
                    chkCnt = Convert.ToInt32(mmCmd.ExecuteScalar());
                }
                if (chkCnt == 0)
                {
                    strQuery = "Insert into POD_PONumberLink(PODMasterId,PODPONumberId,InsertedDate,InsertedById) Values(@PODMasterId,@PODPONumberId,GetDate(),@InsertedById)";
                }
                else
                {
                    // The existing count query is kept in front of the UPDATE, so ExecuteNonQuery
                    // runs both statements; only the UPDATE changes data.
                    strQuery = string.Concat(strQuery, " Update POD_PONumberLink set InsertedDate = GetDate() where PODMasterId = @PODMasterId and PODPONumberId = @PODPONumberId");
                }
                mmCmd = new SqlCommand(strQuery, sqlConn);
                mmCmd.Parameters.AddWithValue("@PODMasterId", propodMasterId);
                mmCmd.Parameters.AddWithValue("@PODPONumberId", strPoImgName);
                mmCmd.Parameters.AddWithValue("@InsertedById", strLoginId ?? string.Empty);
                mmCmd.CommandTimeout = 0;
                mmCmd.ExecuteNonQuery();
                mmCmd.Dispose();
                sqlConn.Close();
                if (oPODT.Rows.Count > 0)
                {
                    dgPO.Visible = true;
                    // Binds the full accumulated PO table from btnPONumber_Click, not only the PO
                    // just linked.
                    dgPO.DataSource = oPODT;
                    dgPO.DataBind();
                }
                txtPONumber.Text = "";
                txtPONumber.Focus();
                strMsg = "File Successfully Uploaded";
                myActivity.Attributes["style"] = "color:green; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :SaveExistingPO_Click() event", ex.ToString());
        }
        finally
        {
            // Cleared even on failure, so a repeated click needs a fresh PO search.
            this.ViewState.Remove("PODMasterId");
            this.ViewState.Remove("dtPOImage");
        }
    }
    /// <summary>
    /// Uploads files for a PO typed by the user, or for the whole Key on SALESCLM. The document
    /// must already have a PODMaster row. Inside one transaction it finds or creates the
    /// POD_PONumber row, stores each file, and links the PO to the master, then rebinds dgPO with
    /// every accumulated PO.
    /// </summary>
    protected void btnUploadPO_Click(object sender, EventArgs e)
    {
        string strPOImageFolderPath = string.Empty;
        string strImgName = string.Empty;
        string fileName = string.Empty;
        bool isPassed = true;
        strPODMasterId = string.Empty;
        strPODType = string.Empty;
        strDistId = string.Empty;
        strCustId = string.Empty;
        strMasterId = string.Empty;
        strErrorMsg = string.Empty;
        strRestrictedfile = ".doc,.docx,.txt,.xls,.xlsx,.mp3,.wav,.aac,.flac,.wma,.ogg,.mp4,.avi,.mkv,.mov,.wmv,.flv,.m4v,.3gp";
        int poMasterCounts = 0;
        int masterIdPOId = 0;
        SqlTransaction trans = null;
        try
        {
            string[] strArry;
            strArry = strUniqueKey.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            strPODType = strArry[0].ToString();
            strDocNumber = strArry[1].ToString();
            voucherDate = strArry[2].ToString();
            strDistId = strArry[3].ToString();
            strCustId = strArry[4].ToString();
            if (strPODType.ToUpper() == "SALESCLM")
            {
                // For SALESCLM the full Key serves as the PO number, so the empty-PO check below
                // passes for these claims.
                txtPONumber.Text = strUniqueKey;
            }
            poMasterCounts = 0;
            // This check uses the raw date segment and runs before the transaction is opened, so
            // trans is still null and the command runs on its own.
            strQuery = "Select id from PODMaster where DistributorId = @DistributorId and DocumentNumber = @DocumentNumber and DocumentDate = @DocumentDate and PODType = @PODType and CustomerId = @CustomerId ";
            sqlConn.Open();
            SqlCommand mmCmd = new SqlCommand(strQuery, sqlConn);
            mmCmd.Parameters.AddWithValue("@DistributorId", strDistributorId);
            mmCmd.Parameters.AddWithValue("@DocumentNumber", strDocNumber);
            mmCmd.Parameters.AddWithValue("@DocumentDate", voucherDate);
            mmCmd.Parameters.AddWithValue("@PODType", strPODType);
            mmCmd.Parameters.AddWithValue("@CustomerId", strCustomerid);
            mmCmd.Transaction = trans;
            mmCmd.CommandTimeout = 0;
            if (mmCmd.ExecuteScalar() != null)
            {
                poMasterCounts = Convert.ToInt32(mmCmd.ExecuteScalar());
                strPODMasterId = poMasterCounts.ToString();
            }
            sqlConn.Close();
            if (poMasterCounts == 0)
            {
                strMsg = "Please first upload POD";
                myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                return;
            }
            if (string.IsNullOrEmpty(txtPONumber.Text))
            {
                strMsg = "Please select PO Number";
                myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                return;
            }
            sqlConn.Open();
            SqlParameter oParam = new SqlParameter("@Id", SqlDbType.VarChar, 200);
            oParam.Value = "SelsalixMISLoginURL";
            strQuery = "select Name from SETTINGS where Id=@SelsalixMISLoginURL";
            using (SqlCommand sqlCommand = new SqlCommand(strQuery, sqlConn))
            {
                sqlCommand.Parameters.AddWithValue("@SelsalixMISLoginURL", "SelsalixMISLoginURL");
                sqlCommand.CommandTimeout = 0;
                object selsalixUrlValue = sqlCommand.ExecuteScalar();
                if (selsalixUrlValue != null && selsalixUrlValue != DBNull.Value)
                {
                    strSelsalixMISLoginURL = selsalixUrlValue.ToString();
                }
            }
            sqlConn.Close();
            if (!strSelsalixMISLoginURL.EndsWith("/"))
            {
                strSelsalixMISLoginURL += "/";
            }
            strSelsalixMISLoginURL = strSelsalixMISLoginURL + "PODPOImage/";
            // PO files go in a separate folder, ~/PODPOImage, which the PO preview and delete
            // handlers also use.
            strPOImageFolderPath = Server.MapPath("~/PODPOImage");
            bool exists = System.IO.Directory.Exists(strPOImageFolderPath);
            if (!exists)
            System.IO.Directory.CreateDirectory(strPOImageFolderPath);
            strMsg = string.Empty;
            if (FileUploadPO.HasFile)
            {
                foreach (HttpPostedFile postedFile in FileUploadPO.PostedFiles)
                {
                    fileName = string.Empty;
                    fileName = Path.GetExtension(postedFile.FileName);
                    if (strAllowedFileType.Contains(fileName.ToLower()) == false)
                    {
                        strErrorMsg = strErrorMsg + postedFile.FileName + ",";
                    }
                }
                if (!string.IsNullOrEmpty(strErrorMsg))
                {
                    strErrorMsg = strErrorMsg.Remove(strErrorMsg.Length - 1);
                    strMsg = strErrorMsg + " files are not allowed";
                    myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                    return;
                }
                strQuery = string.Empty;
                sqlConn.Open();
                trans = sqlConn.BeginTransaction();
                if (isPassed)
                {
                    masterIdPOId = 0;
                    // Find-or-create of the PO row, keyed on distributor, customer and PO number,
                    // in the same transaction as its files.
                    strQuery = "Select Id from POD_PONumber where DistributorId = @DistributorId and CustomerId = @CustomerId and PONumber = @PONumber ";
                    SqlCommand mmCmd1 = new SqlCommand(strQuery, sqlConn);
                    mmCmd1.Parameters.AddWithValue("@DistributorId", strDistributorId);
                    mmCmd1.Parameters.AddWithValue("@CustomerId", strCustomerid);
                    mmCmd1.Parameters.AddWithValue("@PONumber", txtPONumber.Text);
                    mmCmd1.Transaction = trans;
                    mmCmd1.CommandTimeout = 0;
                    if (mmCmd1.ExecuteScalar() != null)
                    {
                        masterIdPOId = Convert.ToInt32(mmCmd1.ExecuteScalar());
                        strMasterData = masterIdPOId.ToString();
                    }
                    if (masterIdPOId == 0)
                    {
                        strQuery = "Insert into POD_PONumber(DistributorId,CustomerId,PONumber,InsertedDate,InsertedById) Values(@DistributorId,@CustomerId,@PONumber,GetDate(),@InsertedById);select scope_identity()";
                        mmCmd1 = new SqlCommand(strQuery, sqlConn);
                        mmCmd1.Parameters.AddWithValue("@DistributorId", strDistributorId);
                        mmCmd1.Parameters.AddWithValue("@CustomerId", strCustomerid);
                        mmCmd1.Parameters.AddWithValue("@PONumber", txtPONumber.Text);
                        mmCmd1.Parameters.AddWithValue("@InsertedById", strLoginId ?? string.Empty);
                        mmCmd1.Transaction = trans;
                        mmCmd1.CommandTimeout = 0;
                        strMasterData = mmCmd1.ExecuteScalar().ToString();
                        mmCmd1.Dispose();
                    }
                    isPassed = false;
                }
                strQuery = string.Empty;
                int fileNCnt = 0;
                foreach (HttpPostedFile postedFile in FileUploadPO.PostedFiles)
                {
                    fileNCnt++;
                    strQuery = string.Empty;
                    // Named distributor_POId_sequence_originalName with no date part.
                    // SaveExistingPO_Click later recovers the PO id from the second segment.
                    strImgName = Convert.ToInt64(strDistributorId) + "_" + strMasterData + "_" + fileNCnt + "_" + Path.GetFileName(postedFile.FileName) + "";
                    strImgName = strImgName.Replace("'", "");
                    postedFile.SaveAs(strPOImageFolderPath + "//" + strImgName);
                    strQuery = "Insert into POD_PONumberDetails(PODPONumberId,DocumentName,DocumentPath) Values(@PODPONumberId,@DocumentName,@DocumentPath);";
                    SqlCommand detCmd = new SqlCommand(strQuery, sqlConn);
                    detCmd.Parameters.AddWithValue("@PODPONumberId", strMasterData);
                    detCmd.Parameters.AddWithValue("@DocumentName", strImgName);
                    detCmd.Parameters.AddWithValue("@DocumentPath", strSelsalixMISLoginURL);
                    detCmd.Transaction = trans;
                    detCmd.CommandTimeout = 0;
                    detCmd.ExecuteNonQuery();
                    detCmd.Dispose();
                }
                poMasterCounts = 0;
                // Counts any existing link between this master and PO, then inserts one or
                // refreshes its InsertedDate, so repeated uploads never add a second link row.
                strQuery = "Select count(*) from POD_PONumberLink where PODMasterId = @PODMasterId and PODPONumberId = @PODPONumberId";
                mmCmd = new SqlCommand(strQuery, sqlConn);
                mmCmd.Parameters.AddWithValue("@PODMasterId", strPODMasterId);
                mmCmd.Parameters.AddWithValue("@PODPONumberId", strMasterData);
                mmCmd.Transaction = trans;
                mmCmd.CommandTimeout = 0;
                if (mmCmd.ExecuteScalar() != null)
                {
                    poMasterCounts = Convert.ToInt32(mmCmd.ExecuteScalar());
                }
                if (poMasterCounts == 0)
                {
                    strQuery = "Insert into POD_PONumberLink(PODMasterId,PODPONumberId,InsertedDate,InsertedById) Values(@PODMasterId,@PODPONumberId,GetDate(),@InsertedById)";
                }
                else
                {
                    strQuery = string.Concat(strQuery, " Update POD_PONumberLink set InsertedDate = GetDate() where PODMasterId = @PODMasterId and PODPONumberId = @PODPONumberId");
                }
                mmCmd = new SqlCommand(strQuery, sqlConn);
                mmCmd.Parameters.AddWithValue("@PODMasterId", strPODMasterId);
                mmCmd.Parameters.AddWithValue("@PODPONumberId", strMasterData);
                mmCmd.Parameters.AddWithValue("@InsertedById", strLoginId ?? string.Empty);
                mmCmd.Transaction = trans;
                mmCmd.CommandTimeout = 0;
                mmCmd.ExecuteNonQuery();
                mmCmd.Dispose();
                // Commit covers the PO row, its file rows and the link; the catch rolls all of
                // them back if any step fails.
                trans.Commit();
                sqlConn.Close();
                DataTable oDt = new DataTable();
                // The rebind uses the accumulating PO list, so earlier PO numbers from this page
                // stay visible.
                oDt = fillPOGrid(Convert.ToInt32(strDistributorId), Convert.ToInt32(strCustomerid),txtPONumber.Text);
                if (oDt.Rows.Count > 0)
                {
                    dgPO.DataSource = null;
                    // Populate the GridView and make it visible
                    dgPO.Visible = true;
                    dgPO.DataSource = oDt;
                    dgPO.DataBind();
                }
                txtPONumber.Text = "";
                txtPONumber.Focus();
                strMsg = "File Successfully Uploaded";
                myActivity.Attributes["style"] = "color:green; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
            }
            else
            {
                strMsg = "Please Select File and Upload Again";
                myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :btnUploadPO_Click() event", ex.ToString());
            if (trans != null)
            {
                trans.Rollback();
            }
        }
    }
    /// <summary>
    /// Previews the document in the clicked row of dgInvoice. A PDF goes into an iframe added to
    /// divImage; any other file is shown through podImage. The control is added at run time, so it
    /// is not rebuilt on the next postback and the iframe disappears then.
    /// </summary>
    protected void ImgBtnSearch_Click(object sender, ImageClickEventArgs e)
    {
        Control control = (Control)sender;
        // The image button sits inside a grid row, so its NamingContainer is the GridViewRow whose
        // LinkProducts label holds the file name.
        GridViewRow gvrow = (GridViewRow)control.NamingContainer;
        string strFileName = string.Empty;
        string baseUrl = string.Empty;
        string fileExtension = string.Empty;
        Label LinkProducts = (Label)(gvrow.FindControl("LinkProducts"));
        try
        {
            podImage.Visible = true;
            strFileName = LinkProducts.Text;
            baseUrl = Session["SelsalixMISLoginURL"].ToString();
            if (!string.IsNullOrEmpty(strFileName))
            {
                fileExtension = Path.GetExtension(baseUrl + "PODImage/" + strFileName);
                if (fileExtension.ToUpper() == ".PDF")
                {
                    podImage.ImageUrl = string.Empty;
                    podImage.Visible = false;
                    var div = new HtmlGenericControl("DIV");
                    div.ID = "createDiv";
                    HtmlIframe oFrame = new HtmlIframe();
                    oFrame.Src = baseUrl + "PODImage/" + strFileName;
                    oFrame.Style.Add("width", "95%");
                    oFrame.Style.Add("height", "250px");
                    div.Controls.Add(oFrame);
                    // Adding the iframe to divImage moves it there from the local div, so the
                    // iframe appears directly inside divImage.
                    divImage.Controls.Add(oFrame);
                }
                else
                {
                    podImage.ImageUrl = baseUrl + "PODImage/" + strFileName;
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :ImgBtnSearch_Click() event", ex.ToString());
        }
    }
    /// <summary>
    /// Same preview flow as ImgBtnSearch_Click for dgPO rows, reading poLinkProducts and the
    /// PODPOImage URL, with a fixed-width iframe placed in divPoImage.
    /// </summary>
    protected void ImgBtnSearchPO_Click(object sender, ImageClickEventArgs e)
    {
        Control control = (Control)sender;
        GridViewRow gvrow = (GridViewRow)control.NamingContainer;
        string strFileName = string.Empty;
        string baseUrl = string.Empty;
        string fileExtension = string.Empty;
        
        Label LinkProducts = (Label)(gvrow.FindControl("poLinkProducts"));
        try
        {
            poImage.Visible = true;   
            strFileName = LinkProducts.Text;
            baseUrl = Session["SelsalixMISLoginURL"].ToString();
            if (!string.IsNullOrEmpty(strFileName))
            {
                fileExtension = Path.GetExtension(baseUrl + "PODPOImage/" + strFileName);
                if (fileExtension.ToUpper() == ".PDF")
                {
                    poImage.ImageUrl = string.Empty;
                    poImage.Visible = false;
                    var div = new HtmlGenericControl("DIV");
                    div.ID = "createDiv1";
                    HtmlIframe oFrame = new HtmlIframe();
                    oFrame.Src = baseUrl + "PODPOImage/" + strFileName;
                    oFrame.Style.Add("width", "580PX");
                    oFrame.Style.Add("height", "250px");
                    div.Controls.Add(oFrame);
                    divPoImage.Controls.Add(oFrame);
                }
                else
                {
                    poImage.ImageUrl = baseUrl + "PODPOImage/" + strFileName;
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :ImgBtnSearchPO_Click() Event", ex.ToString());
        }
    }
    /// <summary>
    /// Deletes one file row from dgInvoice unless the document is approved, in which case it
    /// returns without a message. Removing the last detail row of a master also deletes the master,
    /// its PO links, and any PO rows and PO files linked to no other master. The file under
    /// ~/PODImage is then removed and dgInvoice is rebound.
    /// </summary>
    protected void btnDeletePOD_Click(object sender, EventArgs e)
    {
        Control control = (Control)sender;
        GridViewRow gvrow = (GridViewRow)control.NamingContainer;
        string strPodImageId = string.Empty, strPodImage = string.Empty;
        string strPODMasterId = string.Empty;
        int podRecCount = -1, podMasterCount = -1;
        int podLinkMastCount = -1;
        List<int> lstPOIds = new List<int>();
        Label lblPODId = (Label)(gvrow.FindControl("lblPODId"));
        Label lblPODMasterId = (Label)(gvrow.FindControl("lblPODMasterId"));
        Label LinkProducts = (Label)(gvrow.FindControl("LinkProducts"));
        try
        {
            if (ViewState["IsApproved"] != null)
            {
                // ViewState restores the approval state read on first load, because the field has
                // been reset to false on this request.
                IsApproved = Convert.ToBoolean(ViewState["IsApproved"]);
            }
            if (IsApproved)
            {
                return;
            }
            strPodImageId = lblPODId.Text.ToString();
            strPODMasterId = lblPODMasterId.Text.ToString();
            strPodImage = LinkProducts.Text.ToString();
            strQuery = string.Empty;
            strQuery = "Select Count(*) from PODDetails where PODMasterId = @PODMasterId";
            sqlConn.Open();
            SqlCommand ppCmd = new SqlCommand(strQuery, sqlConn);
            ppCmd.Parameters.AddWithValue("@PODMasterId", strPODMasterId);
            ppCmd.CommandTimeout = 0;
            podRecCount = Convert.ToInt32(ppCmd.ExecuteScalar());
            strQuery = string.Empty;
            strQuery = "Select Count(*) from PODMaster where id = @PODMasterId";
            ppCmd = new SqlCommand(strQuery, sqlConn);
            ppCmd.Parameters.AddWithValue("@PODMasterId", strPODMasterId);
            ppCmd.CommandTimeout = 0;
            podMasterCount = Convert.ToInt32(ppCmd.ExecuteScalar());
            sqlConn.Close();
            // A single existing master with at most one detail row means this file is the last
            // one, so the whole master is removed instead of just the row.
            if (podMasterCount == 1 && podRecCount <= 1)
            {
                sqlConn.Open();
                strQuery = string.Empty;
                strQuery = "Select Count(*) from POD_PONumberLink where PODMasterId = @PODMasterId";
                ppCmd = new SqlCommand(strQuery, sqlConn);
                ppCmd.Parameters.AddWithValue("@PODMasterId", strPODMasterId);
                ppCmd.CommandTimeout = 0;
                podLinkMastCount = Convert.ToInt32(ppCmd.ExecuteScalar());
                if (podLinkMastCount > 0)
                {
                    strQuery = string.Empty;
                    // Picks the POs linked to this master and to no other master; PO rows shared
                    // with another master are kept.
                    strQuery = "Select Distinct PODPONumberId from POD_PONumberLink where PODMasterId = @PODMasterId and not exists (Select 1 from POD_PONumberLink l2 where l2.PODPONumberId = POD_PONumberLink.PODPONumberId and l2.PODMasterId <> @PODMasterId)";
                    ppCmd = new SqlCommand(strQuery, sqlConn);
                    ppCmd.Parameters.AddWithValue("@PODMasterId", strPODMasterId);
                    ppCmd.CommandTimeout = 0;
                    using (SqlDataReader poReader = ppCmd.ExecuteReader())
                    {
                        while (poReader.Read())
                        {
                            lstPOIds.Add(Convert.ToInt32(poReader[0]));
                        }
                    }
                }
                sqlConn.Close();
                // Get connection string from web.config
                string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
                // A separate connection holds the transaction, so the detail rows, master, links
                // and exclusive PO rows are deleted together or not at all.
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    // Start transaction
                    SqlTransaction transaction = connection.BeginTransaction();
                    SqlCommand sqlDelCmd = connection.CreateCommand();
                    sqlDelCmd.Transaction = transaction; // Assign transaction to the command
                    SqlCommand sqlDelPodCmd = connection.CreateCommand();
                    sqlDelPodCmd.Transaction = transaction;
                    try
                    {
                        // Detail rows are deleted before the master row, and for each exclusive PO
                        // its file rows before the PO row itself.
                        sqlDelCmd.CommandText = "DELETE FROM PODDetails WHERE PODMasterId = @PODMasterId";
                        sqlDelCmd.Parameters.AddWithValue("@PODMasterId", strPODMasterId);
                        sqlDelPodCmd.CommandText = "DELETE FROM PODMaster WHERE Id = @Condition";
                        sqlDelPodCmd.Parameters.AddWithValue("@Condition", strPODMasterId);
                        sqlDelCmd.ExecuteNonQuery();
                        sqlDelPodCmd.ExecuteNonQuery();
                        if (podLinkMastCount > 0)
                        {
                            SqlCommand delPOLinkCmd = connection.CreateCommand();
                            delPOLinkCmd.Transaction = transaction;
                            delPOLinkCmd.CommandText = "DELETE FROM POD_PONumberLink WHERE PODMasterId = @Condition";
                            delPOLinkCmd.Parameters.AddWithValue("@Condition", strPODMasterId);

                            delPOLinkCmd.ExecuteNonQuery();
                            foreach (int poId in lstPOIds)
                            {
                                SqlCommand delPOLinkDetCmd = connection.CreateCommand();
                                delPOLinkDetCmd.Transaction = transaction;
                                delPOLinkDetCmd.CommandText = "DELETE FROM POD_PONumberDetails WHERE PODPONumberId = @PODPONumberId";
                                delPOLinkDetCmd.Parameters.AddWithValue("@PODPONumberId", poId);

                                SqlCommand delPOLinkDet1Cmd = connection.CreateCommand();
                                delPOLinkDet1Cmd.Transaction = transaction;
                                delPOLinkDet1Cmd.CommandText = "DELETE FROM POD_PONumber WHERE Id = @POId";
                                delPOLinkDet1Cmd.Parameters.AddWithValue("@POId", poId);

                                delPOLinkDetCmd.ExecuteNonQuery();
                                delPOLinkDet1Cmd.ExecuteNonQuery();
                            }

                            dgPO.DataSource = null;
                            dgPO.DataBind();
                            dgPO.Visible = false;
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        export.WriteToLog("PODDetails.aspx.cs :btnDeletePOD_Click() Event ", "ERROR - Transaction failed. Rolling back.");
                        export.WriteToLog("PODDetails.aspx.cs :btnDeletePOD_Click() Event ", ex.ToString());
                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception ex1)
                        {
                            export.WriteToLog("PODDetails.aspx.cs :btnDeletePOD_Click() Event ", "Rollback failed: " + ex1.ToString());
                        }
                        // On a failed transaction the method returns before the file is deleted
                        // and the grid is rebound, so the disk and the display stay as they were.
                        return;
                    }
                }
            }
            else
            {
                strQuery = string.Empty;
                // Not the last file, so only this detail row is removed and the master and its PO
                // links remain.
                strQuery = "Delete from PODDetails where Id = @Id";
                sqlConn.Open();
                ppCmd = new SqlCommand(strQuery, sqlConn);
                ppCmd.Parameters.AddWithValue("@Id", strPodImageId);
                ppCmd.CommandTimeout = 0;
                ppCmd.ExecuteNonQuery();
                sqlConn.Close();
            }
            strPODImageFolderPath = System.Web.HttpContext.Current.Server.MapPath("~/PODImage");
            string filePath = System.IO.Path.Combine(strPODImageFolderPath, strPodImage);
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            // The grid is rebound from the database, and the grid is hidden when the last file has
            // been removed.
            DataTable oDt = fillPODGrid();
            if (oDt.Rows.Count > 0)
            {
                Session["dtImage"] = oDt;
                dgInvoice.Visible = true;
                dgInvoice.DataSource = null;
                dgInvoice.DataSource = oDt;
                dgInvoice.DataBind();
            }
            else
            {
                Session["dtImage"] = oDt;
                dgInvoice.Visible = false;
                dgInvoice.DataSource = null;
                dgInvoice.DataBind();
            }
            strMsg = "File deleted successfully";
            myActivity.ForeColor = Color.Green;
            myActivity.Attributes["style"] = "color:green; font-weight:bold;";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :btnDeletePOD_Click() Event ", ex.ToString());
        }
    }
    /// <summary>
    /// Deletes one PO file row from dgPO unless the document is approved. It refuses when the PO is
    /// linked to any other master. When the removed file was the PO's last, it also deletes the
    /// POD_PONumber row and this master's link before removing the file from ~/PODPOImage and
    /// rebinding.
    /// </summary>
    protected void btnDeletePO_Click(object sender, EventArgs e)
    {
        Control control = (Control)sender;
        GridViewRow gvrow = (GridViewRow)control.NamingContainer;
        string strPodImageId = string.Empty, strPOImg = string.Empty;
        string strPONumberId = string.Empty;
        int intPODMasterId = 0;
        int intPORecCounts = -1;
        Label lblPODId = (Label)(gvrow.FindControl("lblPOId"));
        Label LinkProducts = (Label)(gvrow.FindControl("poLinkProducts"));
        try
        {
            if (ViewState["IsApproved"] != null)
            {
                IsApproved = Convert.ToBoolean(ViewState["IsApproved"]);
            }
            if (IsApproved)
            {
                return;
            }
            export.WriteToLog("PODDetails.aspx.cs :btnDeletePO_Click() Event INFO ", "**Delete PO File Start**");
            // The current document's master id is needed to tell links to this master from links
            // to other masters.
            intPODMasterId = getPODMasterId();
            strPodImageId = lblPODId.Text.ToString();
            strPOImg = LinkProducts.Text.ToString();
            export.WriteToLog("PODDetails.aspx.cs :btnDeletePO_Click() Event INFO ", "Value of podMasterId-" + intPODMasterId + ",strIdPO - " + strPodImageId + ", strPOImage - " + strPOImg);
            strQuery = string.Empty;
            sqlConn.Open();
            strQuery = "Select PODPONumberId from POD_PONumberDetails where id = @Id";
            export.WriteToLog("PODDetails.aspx.cs :btnDeletePO_Click() Event INFO ", "Get value of PODPONumberId - " + strQuery);
            SqlCommand ppCmd = new SqlCommand(strQuery, sqlConn);
            ppCmd.Parameters.AddWithValue("@Id", strPodImageId);
            ppCmd.CommandTimeout = 0;
            if (ppCmd.ExecuteScalar() != null)
            {
                strPONumberId = Convert.ToString(ppCmd.ExecuteScalar());
            }
            strQuery = string.Empty;
            // If the details lookup returned nothing, strPONumberId is empty, this query cannot
            // run, and the catch logs it with nothing deleted.
            strQuery = "Select Count(*) from POD_PONumberLink where PODPONumberId = " + strPONumberId + " and PODMasterId <> " + intPODMasterId;
            ppCmd = new SqlCommand(strQuery, sqlConn);
            ppCmd.CommandTimeout = 0;
            intPORecCounts = Convert.ToInt32(ppCmd.ExecuteScalar());
            export.WriteToLog("PODDetails.aspx.cs :btnDeletePO_Click() Event INFO ", "Get count of record - " + intPORecCounts + " strQuery - " + strQuery);
            if (intPORecCounts == 0)
            {
                strQuery = string.Empty;
                strQuery = "Delete from POD_PONumberDetails where Id = @Id";
                export.WriteToLog("PODDetails.aspx.cs :btnDeletePO_Click() Event INFO ", " in if (intPORecCounts == 0) condition  strQuery - " + strQuery);
                ppCmd = new SqlCommand(strQuery, sqlConn);
                ppCmd.Parameters.AddWithValue("@Id", strPodImageId);
                ppCmd.CommandTimeout = 0;
                ppCmd.ExecuteNonQuery();
                strQuery = string.Empty;
                // Counts the PO's other files; zero means the file just removed was its last.
                strQuery = "Select Count(*) from POD_PONumberDetails where PODPONumberId = '" + strPONumberId + "' and Id <> @Id";
                export.WriteToLog("PODDetails.aspx.cs :btnDeletePO_Click() Event INFO ", " in if (intPORecCounts == 0) condition  strQuery - " + strQuery);
                ppCmd = new SqlCommand(strQuery, sqlConn);
                ppCmd.Parameters.AddWithValue("@Id", strPodImageId);
                ppCmd.CommandTimeout = 0;
                int intPORecords = Convert.ToInt32(ppCmd.ExecuteScalar());
                if (intPORecords == 0)
                {
                    strQuery = string.Empty;
                    // The PO row and its link are removed only after its last file has gone; a PO
                    // that still has files stays linked.
                    strQuery = "Delete from POD_PONumber where Id = " + strPONumberId;
                    export.WriteToLog("PODDetails.aspx.cs :btnDeletePO_Click() Event INFO ", " in if (intPORecCounts == 0) condition  strQuery - " + strQuery);
                    ppCmd = new SqlCommand(strQuery, sqlConn);
                    ppCmd.CommandTimeout = 0;
                    ppCmd.ExecuteNonQuery();
                    strQuery = string.Empty;
                    strQuery = "Delete from POD_PONumberLink where PODMasterId = " + intPODMasterId + " and PODPONumberId = " + strPONumberId;
                    export.WriteToLog("PODDetails.aspx.cs :btnDeletePO_Click() Event INFO ", " in if (intPORecCounts == 0) condition  strQuery - " + strQuery);
                    ppCmd = new SqlCommand(strQuery, sqlConn);
                    ppCmd.CommandTimeout = 0;
                    ppCmd.ExecuteNonQuery();
                }
                sqlConn.Close();
                strPODImageFolderPath = System.Web.HttpContext.Current.Server.MapPath("~/PODPOImage");
                string filePath = System.IO.Path.Combine(strPODImageFolderPath, strPOImg);
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
                strMsg = "File deleted successfully";
                myActivity.Attributes["style"] = "color:green; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
                DataTable oPODT = new DataTable();
                int popodMasterId = 0;
                // Rebinds from the master's links through fillPOGrid(int), which ignores the
                // accumulated ViewState PO list.
                popodMasterId = getPODMasterId();
                oPODT = fillPOGrid(popodMasterId);
                if (oPODT.Rows.Count > 0)
                {
                    dgPO.DataSource = null;
                    // Populate the GridView and make it visible
                    dgPO.Visible = true;
                    dgPO.DataSource = oPODT;
                    dgPO.DataBind();
                }
                else
                {
                    dgPO.Visible = false;
                    dgPO.DataSource = null;
                    dgPO.DataBind();
                }
            }
            else
            {
                // Shown when the PO is linked to any other master; in that case no row or file is
                // deleted.
                strMsg = "The PO number is already associated with another invoice, and therefore, it cannot be deleted.";
                myActivity.Attributes["style"] = "color:red; font-weight:bold;";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "myButtonScript", "myFunction('" + strMsg + "');", true);
            }
            export.WriteToLog("PODDetails.aspx.cs :btnDeletePO_Click() Event ", "**End**");
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :btnDeletePO_Click() Event", ex.ToString());
        }
    }
    protected void btnPageClose_Click(object sender, EventArgs e)
    {
        try
        {
            // The startup script closes the browser window after the postback response loads.
            string script = "<script>window.close();</script>";
            ClientScript.RegisterStartupScript(this.GetType(), "CloseWindow", script);
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODDetails.aspx.cs :btnPageClose_Click() Event", ex.ToString());
        }
    }
}
