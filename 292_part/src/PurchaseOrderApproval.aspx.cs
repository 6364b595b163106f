/*
 * Drives a web page where a user views one purchase order and approves or rejects it through a
 * remote HTTP API whose base address comes from the "POPortalApiUrl" app setting. On first load,
 * Page_Load reads the distributor from an ODBC database with GetName and then calls FillPoDetails,
 * which fetches the order, fills the labels and two grids, and totals the line values.
 * FillPoDetails stores the order's Id in session, and the approve and reject handlers later post
 * that Id back to the API. GetSchemeDetails is a static page method for client-side calls.
 * GetDocuments streams scheme or price-list files to the browser as one zip archive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net; 
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data.Odbc;
using System.Data;
using System.Configuration;
using System.Web.Services;
using System.Text;
using System.Globalization;
using Ionic.Zip;

public partial class PurchaseOrderApproval : System.Web.UI.Page
{
    protected Label lblDistributor;
    protected HiddenField hfDistributorId;
    protected Label lblDistributorValue;
    protected HiddenField hfPriceListId;
    protected HiddenField lblSchemeId;
    protected Label SchemeName;
    protected Label lblSchemeName;
    protected Label lblImageScheme;
    protected ImageButton ImageScheme;
    protected Label lblImagePriceList;
    protected ImageButton ImagePriceList;
    protected Label FromDate;
    protected Label lblFromDate;
    protected Label ToDate;
    protected Label lblToDate;
    protected Panel Panel1;
    protected Label OrderDate;
    protected Label lblOrderDate;
    protected Label OrderNo;
    protected Label lblOrderNo;
    protected Label EditedDate;
    protected Label lblEditDate;
    protected Label ApprovedDate;
    protected Label lblApprovedDate;
    protected Label ApprovedBy;
    protected Label lblApprovedBy;
    protected GridView grdLeft;
    protected GridView grdRight;
    protected Label lblOrder;
    protected Label lblOrderValue;
    protected Button BtnApprove;
    protected Button BtnReject;
    protected Button BtnBack;
    protected TextBox txtRemark;
    protected Label lblMessage;
    protected HtmlForm form1;
    private GenClass objGen = new GenClass();
    private DataSet oDS = new DataSet();
    private Export exp = new Export();
    private string strCmd = "";
    private OdbcDataAdapter daDist;
    /// <summary>
    /// Read once per page instance. Endpoint paths such as "Approval/FetchPOData" are appended
    /// straight onto this value, so it must end with a path separator.
    /// </summary>
    private string strApiUrl = ConfigurationSettings.AppSettings["POPortalApiUrl"];
    /// <summary>
    /// Set from the "Command" query value in Page_Load. With the value "Display", the page is
    /// read-only.
    /// </summary>
    private string strCommandName = string.Empty;

    /// <summary>
    /// Does its work only on the first GET, not on postbacks, so button clicks keep the controls'
    /// view state and do not refetch the order. Any exception is logged and the page renders with
    /// whatever was filled so far.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                strCommandName = Request.QueryString["Command"];
                string strOrderNo = Request.QueryString["OrderNo"];
                
                // GetName returns "id,name", or an empty string when no row matches. With an empty
                // result, Split yields one element and index 1 throws. That jumps to the catch, so
                // FillPoDetails is never called.
                string objDist = GetName(strOrderNo);
                string[] myStringArray = objDist.Split(',');
                hfDistributorId.Value = myStringArray[0].ToString();
                lblDistributorValue.Text = myStringArray[1].ToString();
                // Saved in session because FillPoDetails reads the distributor name back from
                // there and rewrites the label with it.
                HttpContext.Current.Session["DistributorName"] = myStringArray[1].ToString();
                // Placeholder value. FillPoDetails overwrites it with the order's own date once
                // the fetch succeeds.
                string strDate = DateTime.Now.ToString("dd/MMM/yyyy");
                lblOrderDate.Text = strDate;
                
                // Display mode hides both action buttons and locks the remark box. The order is
                // still loaded and shown.
                if(strCommandName =="Display")
                {                    
                    BtnApprove.Visible = false;
                    BtnReject.Visible = false;
                    txtRemark.Enabled = false;
                }

                FillPoDetails(strOrderNo);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderApproval.aspx.cs:Page_Load()", ex.ToString());
        }
    }

    /// <summary>
    /// Calls the API for one order and fills the page from the response. Only WebException is
    /// caught here; parse, format or null errors propagate to the caller, and Page_Load logs them.
    /// </summary>
    public void FillPoDetails(string orderNo)
    {
        string strPurchageOrder = string.Empty;
        string url = strApiUrl + "Approval/FetchPOData?OrderNumber=" + orderNo;

        HttpWebRequest request = HttpWebRequest.Create(url) as HttpWebRequest;
        request.Referer = url;
        request.ContentType = "application/json";
        request.Method = "GET";
        request.KeepAlive = true;
        // Replaces the process-wide certificate callback with one that accepts a server
        // certificate only when there are no SSL policy errors. Because it is global, it affects
        // every request in the application.
        System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback
        (
            delegate (object requestSender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors) { return policyErrors == SslPolicyErrors.None; }
        );


        try
        {
            WebResponse response = request.GetResponse();
            // A null response stream is swapped for Stream.Null, so the reader yields an empty
            // string instead of throwing.
            using (Stream stream = response.GetResponseStream() ?? Stream.Null)
            using (StreamReader reader = new StreamReader(stream))
            {
                strPurchageOrder = reader.ReadToEnd();
                if (!String.IsNullOrEmpty(strPurchageOrder) || strPurchageOrder != "")
                {
                    // The body is treated as three bracketed JSON sections. For "[A],[B],[C]",
                    // splitting on '[' and ']' gives "", "A", ",", "B", ",", "C", "", so index 1
                    // is the master record and indexes 3 and 5 are the two line-item arrays. Any
                    // other bracket character in the payload would shift these indexes.
                    string[] arrayvalue = { "[", "]" };
                    string[] arr = strPurchageOrder.Split(arrayvalue, StringSplitOptions.None);
                    string strData1 = arr[1].ToString();
                    // The split removed the brackets, so they are added back to make valid JSON
                    // arrays for the DataTable conversion below.
                    string strData2 = "[" + arr[3].ToString() + "]";
                    string strData3 = "[" + arr[5].ToString() + "]";

                    string OrderDate = string.Empty;
                    string LastEditDate = string.Empty;
                    string ApprovedDateTime = string.Empty;

                    // The master type is chosen by a text search: the presence of "approvedByName"
                    // selects the richer type, which also carries the approver name and approval
                    // time. Without it, the approval date stays empty and the approved-by label is
                    // left unset.
                    if (strData1.Contains("approvedByName"))
                    {
                        PurchaseOrderMasterApproval _myData = new PurchaseOrderMasterApproval();
                        JToken myJToken = JToken.Parse(strData1);
                        _myData = myJToken.ToObject<PurchaseOrderMasterApproval>();

                        OrderDate = _myData.OrderDate;
                        LastEditDate = _myData.LastEditDate;
                        ApprovedDateTime = _myData.ApprovedDateTime;

                        lblApprovedBy.Text = _myData.ApprovedByName;
                        HttpContext.Current.Session["PurchaseOrderMasterId"] = _myData.Id;
                        lblOrderNo.Text = _myData.OrderNumber;
                        // When IsApproved is 3, the approval captions are relabelled to rejection
                        // wording. The values underneath are the same fields.
                        if (_myData.IsApproved == 3)
                        {
                            ApprovedBy.Text = "Rejected By-";
                            ApprovedDate.Text = "Rejected Date-";
                        }
                        txtRemark.Text = _myData.Remark;
                    }
                    else
                    {
                        PurchaseOrderMaster _myData = new PurchaseOrderMaster();
                        JToken myJToken = JToken.Parse(strData1);
                        _myData = myJToken.ToObject<PurchaseOrderMaster>();

                        OrderDate = _myData.OrderDate;
                        LastEditDate = _myData.LastEditDate;
                        HttpContext.Current.Session["PurchaseOrderMasterId"] = _myData.Id;
                        lblOrderNo.Text = _myData.OrderNumber;
                        if (_myData.IsApproved == 3)
                        {
                            ApprovedBy.Text = "Rejected By-";
                            ApprovedDate.Text = "Rejected Date-";
                        }
                        txtRemark.Text = _myData.Remark;
                    }
                    
                    // Dates are parsed with en-US rules and converted to UTC. The edit and
                    // approval dates are parsed only when present, so their default DateTime
                    // values are never displayed.
                    CultureInfo provider = new CultureInfo("en-US");
                    DateTime resOrder = DateTime.Parse(OrderDate, provider, DateTimeStyles.AdjustToUniversal);
                    DateTime resApprovedDateTime = new DateTime();
                    if (!string.IsNullOrEmpty(ApprovedDateTime))
                    {
                        resApprovedDateTime = DateTime.Parse(ApprovedDateTime, provider, DateTimeStyles.AdjustToUniversal);
                    }
                    DateTime resLastEditDate = new DateTime();
                    if (!string.IsNullOrEmpty(LastEditDate))
                    {
                        resLastEditDate = DateTime.Parse(LastEditDate, provider, DateTimeStyles.AdjustToUniversal);
                    }


                    lblDistributorValue.Text = HttpContext.Current.Session["DistributorName"].ToString();
                    lblOrderDate.Text = resOrder.ToString("dd/MMM/yyyy");
                    if (!string.IsNullOrEmpty(LastEditDate))
                    {
                        lblEditDate.Text = resLastEditDate.ToString("dd/MMM/yyyy");
                    }
                    if (!string.IsNullOrEmpty(ApprovedDateTime))
                    {
                        lblApprovedDate.Text = resApprovedDateTime.ToString("dd/MMM/yyyy");
                    }

                    // Json.NET builds the DataTable columns from the first object's properties.
                    // The grid templates must contain controls named TxtOrderQuantity and
                    // lblValue, because the loops below use FindControl to find them.
                    DataTable dtLeft = (DataTable)JsonConvert.DeserializeObject(strData2, (typeof(DataTable)));
                    DataTable dtRight = (DataTable)JsonConvert.DeserializeObject(strData3, (typeof(DataTable)));

                    grdLeft.DataSource = dtLeft;
                    grdLeft.DataBind();

                    grdRight.DataSource = dtRight;
                    grdRight.DataBind();

                    decimal TotalValue = new decimal(0);

                    strCommandName = Request.QueryString["Command"];

                    // Sums the value labels across both grids and makes every quantity box
                    // read-only. Convert.ToDecimal runs before the "0" check, so a non-numeric
                    // label throws even though it would not be added. Example: left rows 100.50
                    // and 0 plus a right row of 20 give a total of 120.50.
                    foreach (GridViewRow row in grdLeft.Rows)
                    {
                        TextBox TxtOrderQuantity = row.FindControl("TxtOrderQuantity") as TextBox;
                        TxtOrderQuantity.ReadOnly = true;
                        Label lblValue = row.FindControl("lblValue") as Label;
                        decimal Value = Convert.ToDecimal(lblValue.Text);
                        if (lblValue.Text != "0")
                        {
                            TotalValue += Value;
                        }
                    }

                    foreach (GridViewRow row in grdRight.Rows)
                    {
                        Label lblValue = row.FindControl("lblValue") as Label;
                        decimal Value = Convert.ToDecimal(lblValue.Text);
                        TextBox TxtOrderQuantity = row.FindControl("TxtOrderQuantity") as TextBox;
                        TxtOrderQuantity.ReadOnly = true;

                        if (lblValue.Text != "0")
                        {
                            TotalValue += Value;
                        }
                    }

                    lblOrderValue.Text = TotalValue.ToString();
                }
            }
        }
        catch (WebException ex)
        {
            exp.WriteToLog("PurchaseOrderApproval.aspx.cs:fillPodetails()", ex.ToString());
        }
    }
    /// <summary>
    /// Looks up the distributor for an order number through a subquery and returns
    /// "ID,Distributor". It returns an empty string when no row matches, when the ID is null, or
    /// when an OdbcException is caught and logged.
    /// </summary>
    public string GetName(string orderNo)
    {
        string conStr = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection myConnection = new OdbcConnection(conStr);
        string strVal = string.Empty;
        OdbcDataReader myReader;
        OdbcCommand myCommand = new OdbcCommand();
        try
        {
            myConnection.Open();
            // Breadcrumbs stored in session that record how far the database call got.
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string strSql = "select ID, Distributor from PDistributor where id =(select DistributorId from PurchaseOrderMaster where OrderNumber=?)";
            exp.WriteToLog("PurchaseOrderApproval.aspx.cs:Page_Load() Query: ", strSql);
            myCommand.Connection = myConnection;
            myCommand.CommandText = strSql;
            // ODBC uses the positional '?' placeholder, so only the order of parameters matters,
            // not their names. A null order number is sent as an empty string.
            myCommand.Parameters.AddWithValue("OrderNumber", (object)orderNo ?? string.Empty);
            myReader = myCommand.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (myReader.Read())
            {
                if (myReader[0] != DBNull.Value)
                {
                    strVal = myReader[0].ToString() + "," + myReader[1].ToString();
                }
                else
                {
                    strVal = "";
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GenClass Class, GetNextID Function", ex.ToString());
        }
        finally
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
        myCommand.Dispose();
        myConnection.Close();
        return strVal;
    }

    /// <summary>
    /// Page method for client-side calls. Because it is static, it has no access to page controls
    /// and receives everything as strings. It returns an empty list when the body is empty or a
    /// WebException occurs.
    /// </summary>
    [WebMethod]
    public static List<ScheameDetails> GetSchemeDetails(string DistributorId, string ItemId, string OrderDate, string PriceListId)
    {
        string Mode = HttpContext.Current.Request.QueryString["Command"];

        string url = ConfigurationSettings.AppSettings["POPortalApiUrl"];
        string strPOSchemes = string.Empty;
        // Normalises the inputs before building the query. The date becomes yyyy-MM-dd using the
        // server culture's parsing rules. The two ids go through int, so a non-numeric or
        // out-of-range value throws instead of reaching the URL. PriceListId is passed through
        // unchanged.
        DateTime myOrderDate = Convert.ToDateTime(OrderDate);
        OrderDate = myOrderDate.ToString("yyyy-MM-dd");
        string castResponse = string.Empty;

        int id = Convert.ToInt32(DistributorId);
        DistributorId = id.ToString();
        int stylematerialid = Convert.ToInt32(ItemId);
        ItemId = stylematerialid.ToString();

        string url2 = url + "Approval/FetchPOSchemeData?DistributorId=" + DistributorId + "&ItemId=" + ItemId + "&OrderDate=" + OrderDate + "&PriceListId=" + PriceListId;
        HttpWebRequest request = HttpWebRequest.Create(url2) as HttpWebRequest;
        request.Referer = url2;
        request.ContentType = "application/json";
        request.Method = "GET";
        List<ScheameDetails> _myData = new List<ScheameDetails>();
        request.KeepAlive = true;
        System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback
        (
            delegate (object requestSender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors) { return policyErrors == SslPolicyErrors.None; }
        );
        try
        {
            WebResponse response = request.GetResponse();
            using (Stream stream = response.GetResponseStream() ?? Stream.Null)
            using (StreamReader reader = new StreamReader(stream))
            {
                strPOSchemes = reader.ReadToEnd();
                if (!String.IsNullOrEmpty(strPOSchemes) || strPOSchemes != "")
                {
                    JToken myJArray = JToken.Parse(strPOSchemes);
                    _myData = myJArray.ToObject<List<ScheameDetails>>();
                }
            }
        }
        catch (WebException ex)
        {
            // Protocol errors are caught and the empty list is returned, with nothing logged.
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                var response = ex.Response as HttpWebResponse;
            }
        }

        return _myData;
    }
    /// <summary>
    /// The "isBackClicked" flag is set for the listing page. The approve and reject paths set it as
    /// well.
    /// </summary>
    protected void BtnBack_Click(object sender, EventArgs e)
    {
        Session["isBackClicked"] = true;
        Response.Redirect("PurchaseOrderApprovalListing.aspx");
    }
    /// <summary>
    /// Posts an approval record to the API and then redirects to the listing with a success message
    /// in session. The order Id comes from session, set earlier by FillPoDetails. If it is missing,
    /// the ToString call throws and the error message is shown instead.
    /// </summary>
    protected void BtnApprove_Click(object sender, EventArgs e)
    {
        try
        {
            string myHostName = System.Net.Dns.GetHostName();
            // The address recorded is the first address of the web server's own host, not the
            // browser's.
            string myIp = System.Net.Dns.GetHostByName(myHostName).AddressList[0].ToString();
            string strOrderNo = Request.QueryString["OrderNo"];

            string url = strApiUrl + "Approval/ApprovePO";

            PurchaseOrderApprovalDetails myPurchaseOrderApprovalDetails = new PurchaseOrderApprovalDetails();
            myPurchaseOrderApprovalDetails.DistributorOrderMasterId = HttpContext.Current.Session["PurchaseOrderMasterId"].ToString();
            myPurchaseOrderApprovalDetails.DistributorHierachyMappingId = "";
            myPurchaseOrderApprovalDetails.ApprovalStepId = "";
            // ApprovalStatus true marks approval. The reject handler sends false to a different
            // endpoint. Both leave the step, mapping and date fields empty.
            myPurchaseOrderApprovalDetails.ApprovalStatus = true;
            myPurchaseOrderApprovalDetails.Remark = txtRemark.Text;
            myPurchaseOrderApprovalDetails.ApprovedDateTime = "";
            myPurchaseOrderApprovalDetails.ApproverIpAddress = myIp;
            myPurchaseOrderApprovalDetails.ApprovedBy = (string)Session["LoginId"];
            var strData = JsonConvert.SerializeObject(myPurchaseOrderApprovalDetails);

            string castResponse = string.Empty;

            HttpWebRequest request = HttpWebRequest.Create(url) as HttpWebRequest;
            request.Referer = url;
            request.ContentType = "application/json";
            request.Method = "POST";
            request.KeepAlive = true;
            // ContentLength is set from the character count. The body is then written with ASCII
            // encoding, which emits one byte per character.
            request.ContentLength = strData.Length;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback
            (
                delegate (object requestSender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors) { return policyErrors == SslPolicyErrors.None; }
            );
            if (!String.IsNullOrEmpty(strData))
            {
                using (var stream = request.GetRequestStream())
                {
                    using (var streamWriter = new StreamWriter(stream, Encoding.ASCII))
                    {
                        streamWriter.Write(strData);
                    }
                }
            }

            WebResponse response = request.GetResponse();
            using (Stream stream = response.GetResponseStream() ?? Stream.Null)
            using (StreamReader reader = new StreamReader(stream))
            {
                // The response body is read but not inspected. Any reply without an error status
                // counts as success.
                castResponse = reader.ReadToEnd();
            }
            Session["isBackClicked"] = true;
            Session["SuccessMessage"] = "Purchase order "+ strOrderNo + " approved successfully.";
            Response.Redirect("PurchaseOrderApprovalListing.aspx");


        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderApproval,  BtnApprove_Click", ex.Message);
            lblMessage.Text = "Getting error while approving purchase order.";
        }



    }
    /// <summary>
    /// Same flow as approval, but it posts to RejectPO with ApprovalStatus false. It requires a
    /// remark that is not blank after trimming; otherwise it only shows a prompt. The untrimmed
    /// text is what gets sent.
    /// </summary>
    protected void BtnReject_Click(object sender, EventArgs e)
    {
        try
        {
            string strOrderNo = Request.QueryString["OrderNo"];
            string remark1 = string.Empty;
            remark1 = txtRemark.Text;
            remark1 = remark1.Trim();

            if (!string.IsNullOrEmpty(remark1) && remark1 !="")
            {
                string myHostName = System.Net.Dns.GetHostName();
                string myIp = System.Net.Dns.GetHostByName(myHostName).AddressList[0].ToString();
                string url = strApiUrl + "Approval/RejectPO";

                PurchaseOrderApprovalDetails myPurchaseOrderApprovalDetails = new PurchaseOrderApprovalDetails();
                myPurchaseOrderApprovalDetails.DistributorOrderMasterId = HttpContext.Current.Session["PurchaseOrderMasterId"].ToString();
                myPurchaseOrderApprovalDetails.DistributorHierachyMappingId = "";
                myPurchaseOrderApprovalDetails.ApprovalStepId = "";
                myPurchaseOrderApprovalDetails.ApprovalStatus = false;
                myPurchaseOrderApprovalDetails.Remark = txtRemark.Text;
                myPurchaseOrderApprovalDetails.ApprovedDateTime = "";
                myPurchaseOrderApprovalDetails.ApproverIpAddress = myIp;
                myPurchaseOrderApprovalDetails.ApprovedBy = (string)Session["LoginId"];

                var strData = JsonConvert.SerializeObject(myPurchaseOrderApprovalDetails);

                string castResponse = string.Empty;

                HttpWebRequest request = HttpWebRequest.Create(url) as HttpWebRequest;
                request.Referer = url;
                request.ContentType = "application/json";
                request.Method = "POST";
                request.KeepAlive = true;
                request.ContentLength = strData.Length;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback
                (
                    delegate (object requestSender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors) { return policyErrors == SslPolicyErrors.None; }
                );
                if (!String.IsNullOrEmpty(strData))
                {
                    using (var stream = request.GetRequestStream())
                    {
                        using (var streamWriter = new StreamWriter(stream, Encoding.ASCII))
                        {
                            streamWriter.Write(strData);
                        }
                    }
                }

                WebResponse response = request.GetResponse();
                using (Stream stream = response.GetResponseStream() ?? Stream.Null)
                using (StreamReader reader = new StreamReader(stream))
                {
                    castResponse = reader.ReadToEnd();
                }
                Session["isBackClicked"] = true;
                Session["SuccessMessage"] = "Purchase order " + strOrderNo + " rejected successfully.";

                Response.Redirect("PurchaseOrderApprovalListing.aspx");
            }
            else
            {
                lblMessage.Text = "Please enter remark";
            }
            
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderApproval page,  BtnReject_Click", ex.Message);
            lblMessage.Text = "Getting error while rejecting purchase order.";
        }


    }
    /// <summary>
    /// Asks the API for a comma-separated file list and a base path, then zips those files from
    /// that path and writes the zip as the HTTP response. Callers pass exactly one non-empty id. If
    /// both are set, the price-list URL wins because it is assigned second. If neither is set, the
    /// empty URL throws and is logged.
    /// </summary>
    public void GetDocuments(string schemeId, string priceListId)
    {
        try
        {
            string url = ConfigurationSettings.AppSettings["POPortalApiUrl"];
            string strPOSchemes = string.Empty;

            string fileName = string.Empty;
            string url2 = string.Empty;
            string fileValue = string.Empty;
            string castResponse = string.Empty;

            

            if (!string.IsNullOrEmpty(schemeId))
            {
                 url2 = url + "Approval/DownloadSchemeFile?SchemeId=" + schemeId;
                fileValue = "Scheme";
            }
            if(!string.IsNullOrEmpty(priceListId))
            {
                url2 = url + "Approval/DownloadPriceListFile?PriceListId=" + priceListId;
                fileValue = "PriceList";
            }

            HttpWebRequest request = HttpWebRequest.Create(url2) as HttpWebRequest;
            request.Referer = url2;
            request.ContentType = "application/json";
            request.Method = "GET";
            Document _myFileData = new Document();
            request.KeepAlive = true;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback
            (
                delegate (object requestSender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors) { return policyErrors == SslPolicyErrors.None; }
            );

            WebResponse response = request.GetResponse();
            using (Stream stream = response.GetResponseStream() ?? Stream.Null)
            using (StreamReader reader = new StreamReader(stream))
            {
                strPOSchemes = reader.ReadToEnd();
                if (!String.IsNullOrEmpty(strPOSchemes) || strPOSchemes != "")
                {
                    JToken myJArray = JToken.Parse(strPOSchemes);
                    _myFileData = myJArray.ToObject<Document>();
                }
            }
            if (!string.IsNullOrEmpty(_myFileData.FileName))
            {
                string[] strArray;
                strArray = _myFileData.FileName.Split(',');
                // Empty entries from leading, trailing or doubled commas are dropped. For example,
                // "a.pdf,,b.pdf," yields two files.
                strArray = strArray.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                string strFile = "";
                string Filename = "";
               
                    HttpContext CurrentContext = HttpContext.Current;
                    using (ZipFile zipFile = new ZipFile())
                    {
                        foreach (string strFileName in strArray)
                        {
                        if (!string.IsNullOrEmpty(strFileName))
                        {
                            if (!string.IsNullOrEmpty(schemeId))
                            {
                                // Files are stored on disk with the id and an underscore prefixed
                                // to their names, under a subfolder of the returned Path. The
                                // empty directory argument puts each entry at the root of the
                                // archive. AddFile reads from the web server's file system, so
                                // Path must be reachable from there.
                                Filename = schemeId + "_" + strFileName;
                                zipFile.AddFile(_myFileData.Path + "/PurchaseOrderSchemeDetailsDocuments/" + Filename, "");
                            }
                            if (!string.IsNullOrEmpty(priceListId))
                            {
                                Filename = priceListId + "_" + strFileName;
                                zipFile.AddFile(_myFileData.Path + "/PriceListDocuments/" + Filename, "");
                            }

                        }
                    }
                        // The download name is the file kind plus a timestamp in yyyyMMMddhhmmss
                        // form. The hh part uses a 12-hour clock.
                        strFile = string.Format("{0}.zip", fileValue + '_' + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")));
                        CurrentContext.Response.ContentType = "application/zip";
                        // Clears any page output and headers already buffered, so only the zip
                        // bytes and the attachment header reach the browser.
                        CurrentContext.Response.ClearContent();
                        CurrentContext.Response.ClearHeaders();
                        CurrentContext.Response.AddHeader("content-disposition", "attachment; filename=" + strFile);
                        zipFile.Save(CurrentContext.Response.OutputStream);
                        CurrentContext.Response.Flush();
                    }
               }
            }

        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderApproval ,  GetDocuments()", ex.Message);
        }
    }
    /// <summary>
    /// The scheme id comes from a hidden field, so it must be filled in the rendered page before
    /// this click.
    /// </summary>
    protected void ImageScheme_Click(object sender, ImageClickEventArgs e)
    {
        GetDocuments(lblSchemeId.Value,"");
    }
    protected void ImagePriceList_Click(object sender, ImageClickEventArgs e)
    {
        GetDocuments("",hfPriceListId.Value);
    }
}
