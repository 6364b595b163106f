/*
 * Serves a purchase order entry page. It lists the distributors visible to the logged-in user from
 * an ODBC database and loads order lines from a portal web API into two grids, grdLeft and
 * grdRight. On first load, Page_Load binds the distributor dropdown and then picks a mode from the
 * Command query value: Edit or Display call FillPoDetails to fetch an existing order, and anything
 * else calls FillGridView to fetch blank item lists. FillPoDetails stores the order's master id in
 * session, and BtnSubmitOrder_Click reads it back when saving an edit, so the edit flow depends on
 * that earlier call. Saving turns the grid rows into a PurchaseOrderMaster, posts it as JSON, then
 * redirects to the listing page. GetSchemeDetails is a static page method that fetches scheme rows
 * for one item without touching page state.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net.Security;
using System.Globalization;

public partial class PurchaseOrderEntry : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    /// <summary>
    /// The adapter and dataset are used only by the first-load distributor query; a page instance
    /// lives for one request, so they hold nothing between postbacks.
    /// </summary>
    System.Data.Odbc.OdbcDataAdapter daDist;
    DataSet oDS = new DataSet();
    /// <summary>
    /// This logger is shared by the instance methods; the static GetSchemeDetails cannot reach it.
    /// </summary>
    Export exp = new Export();
    string strCmd = "";
    /// <summary>
    /// Base address of the portal API, read once per page instance. Relative paths such as
    /// Distributor/SavePO are appended directly, so the setting must end with a path separator.
    /// </summary>
    string strApiUrl = System.Configuration.ConfigurationSettings.AppSettings["POPortalApiUrl"];
    /// <summary>
    /// Set only on the first load; postback handlers re-read the Command query value instead of
    /// relying on this field.
    /// </summary>
    string strCommandName = string.Empty;
    /// <summary>
    /// Runs its setup only on the first request; on postbacks the dropdown and grids keep their
    /// view state and the event handlers do the work.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcDataReader drReturn;
        OdbcCommand cmdItemCategory = new OdbcCommand();
        if (!Page.IsPostBack)
        {
            strCommandName = Request.QueryString["Command"] as string;
            string strPurchaseOrderNo = Request.QueryString["OrderNo"];
            string strLoginId = (string)Session["LoginId"];
            string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection oConnection = new OdbcConnection(strConnectionString);
            if (oConnection.State == ConnectionState.Closed)
            {
                oConnection.Open();
            }
            // The base query joins users to active distributors. One of three filters is then
            // appended by login type, and each has a single positional ? that the one parameter
            // below fills.
            strCmd = "SELECT DISTINCT DISTRIBUTORMASTER.Id, USERMASTER.Name NAME FROM USERMASTER,DISTRIBUTORDETAILS,DISTRIBUTORMASTER Where USERMASTER.Id = DISTRIBUTORMASTER.UserId and isactive = 1";
            // The unboxing cast throws if LoginType is missing from session or is not an int.
            int logintype = (int)HttpContext.Current.Session["LoginType"];
            // Login type 3 sees only the distributor rows whose userid equals the login id.
            if (logintype == 3)
            {
                strCmd = strCmd + " and userid= ?";
            }
            else if (logintype == 7)
            {
                // Login type 7 sees the distributors linked to the login through
                // DISTRIBUTORDIVISIONSALESMAN.
                strCmd = strCmd + " and DISTRIBUTORMASTER.Id in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= ?)";
            }
            else
            {
                // Any other type sees distributors whose AREA subgroup lies under one of the
                // user's mapped areas. The LIKE test is a substring match, so a mapped id N1
                // matches any AreaParentId whose text contains N1.
                strCmd = strCmd + " and DISTRIBUTORMASTER.Id = DISTRIBUTORDETAILS.DistributorId and DISTRIBUTORDETAILS.groupid='AREA' and DISTRIBUTORDETAILS.subgroupid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like ('%' + a.UserAreaId + '%'))";
            }
            strCmd += " Order by name";
            exp.WriteToLog("PurchaseOrderEntry.aspx.cs:Page_Load() Query: ", strCmd);
            daDist = new System.Data.Odbc.OdbcDataAdapter(strCmd, oConnection);
            // ODBC binds parameters by position, so the @LoginId name is ignored and only the
            // order matters. A missing session login id is sent as an empty string.
            daDist.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            oDS = new DataSet();
            daDist.Fill(oDS, "Distributor");
            ddlDistributor.DataSource = oDS.Tables["Distributor"];
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "Id";
            ddlDistributor.DataBind();

            // Only for this one login id, the dropdown is preselected with the distributor that
            // owns the order in the OrderNo query value. FillPoDetails later reads that selection
            // for this login, so this must run before the mode branch below.
            if (strLoginId == "000000000000001")
            {
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                string strGetDistributor = "select Distributor from PDistributor where DistributorId = (select DistributorId from PurchaseOrderMaster where OrderNumber = ?)";
                cmdItemCategory.Connection = oConnection;
                cmdItemCategory.CommandText = strGetDistributor;
                cmdItemCategory.Parameters.AddWithValue("@OrderNumber", strPurchaseOrderNo ?? string.Empty);
                drReturn = cmdItemCategory.ExecuteReader();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
                if (drReturn.Read())
                {
                    string strDistributor = drReturn[0].ToString();
                    // The match is by display text, not value. If no item has that text,
                    // IndexOf(null) gives -1, which clears the selection.
                    ddlDistributor.SelectedIndex = ddlDistributor.Items.IndexOf(ddlDistributor.Items.FindByText(strDistributor));
                }
                drReturn.Close();
            }
            oConnection.Close();

            // Today's date is the default; in Edit and Display modes FillPoDetails overwrites it
            // with the stored order date.
            string strCurrentDate = DateTime.Now.ToString("dd/MMM/yyyy");
            lblOrderDate.Text = strCurrentDate;
            // Edit shows the audit labels and hides Reset and the remark. Display also hides
            // Submit and shows the remark read-only. Any other Command value, including none, is
            // treated as a new order and loads the item lists.
            if (strCommandName == "Edit")
            {
                lblOrderDate.Visible = true;
                lblOrderNo.Visible = true;
                lblEditDate.Visible = true;
                lblApprovedDate.Visible = true;
                lblApprovedBy.Visible = true;
                EditedDate.Visible = true;
                ApprovedDate.Visible = true;
                ApprovedBy.Visible = true;
                OrderNo.Visible = true;
                btnReset.Visible = false;
                txtRemark.Visible = false;
                lblRemark.Visible = false;
                FillPoDetails(strPurchaseOrderNo);
            }
            else if (strCommandName == "Display")
            {
                lblOrderDate.Visible = true;
                lblOrderNo.Visible = true;
                lblEditDate.Visible = true;
                lblApprovedDate.Visible = true;
                lblApprovedBy.Visible = true;
                EditedDate.Visible = true;
                ApprovedDate.Visible = true;
                ApprovedBy.Visible = true;
                OrderNo.Visible = true;
                btnReset.Visible = false;
                BtnSubmitOrder.Visible = false;
                txtRemark.Visible = true;
                lblRemark.Visible = true;
                txtRemark.Enabled = false;
                FillPoDetails(strPurchaseOrderNo);
            }
            else
            {
                EditedDate.Visible = false;
                ApprovedDate.Visible = false;
                ApprovedBy.Visible = false;
                OrderNo.Visible = false;
                lblDistributorValue.Visible = false;
                txtRemark.Visible = false;
                lblRemark.Visible = false;
                FillGridView();
            }
        }
    }
    /// <summary>
    /// Loads one existing order from the API into the header labels and both grids, and totals its
    /// line values into lblOrderValue.
    /// </summary>
    public void FillPoDetails(string orderNo)
    {
        string strConnectionString1 = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection oConnection = new OdbcConnection(strConnectionString1);
        OdbcDataReader drReturn;
        OdbcCommand cmdItemCategory = new OdbcCommand();
        string dist = string.Empty;
        string strLoginId = (string)Session["LoginId"];
        // Every login except the hard-coded one resolves its distributor id from PDistributor by
        // user id; that login uses the dropdown value chosen in Page_Load. If no PDistributor row
        // exists, dist stays empty and is sent as an empty SubgroupId.
        if (strLoginId != "000000000000001")
        {
            oConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string strGetDistributor = "select DistributorId from PDistributor where UserId = ?";
            cmdItemCategory.Connection = oConnection;
            cmdItemCategory.CommandText = strGetDistributor;
            cmdItemCategory.Parameters.AddWithValue("@UserId", strLoginId ?? string.Empty);
            drReturn = cmdItemCategory.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (drReturn.Read())
            {
                dist = drReturn[0].ToString();
            }
            drReturn.Close();
            oConnection.Close();
        }
        else
        {
            dist = ddlDistributor.SelectedValue;
        }
        string output = string.Empty;
        // Both query values are URL-escaped, and a null order number is sent as empty.
        string Url = this.strApiUrl + "Distributor/FetchPOData?OrderNumber=" + Uri.EscapeDataString(orderNo ?? string.Empty) + "&SubgroupId=" + Uri.EscapeDataString(dist ?? string.Empty);
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
        request.Referer = Url;
        request.ContentType = "application/json";
        request.Method = "GET";
        request.KeepAlive = true;
        // This replaces the process-wide certificate callback. It accepts a server certificate
        // only when the TLS checks report no policy errors.
        System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object param0, System.Security.Cryptography.X509Certificates.X509Certificate param1, System.Security.Cryptography.X509Certificates.X509Chain param2, SslPolicyErrors param3)
        {
            return param3 == SslPolicyErrors.None;
        };
        // Only a WebException from the request is caught, and it is absorbed, leaving labels and
        // grids as they were. JSON, date or number parsing errors escape this method.
        try
        {
            // A null response stream is replaced by an empty one, which the emptiness check below
            // then skips.
            using (Stream responseStream = request.GetResponse().GetResponseStream() ?? Stream.Null)
            using (StreamReader readStream = new StreamReader(responseStream))
            {
                output = readStream.ReadToEnd();
                // Proceeds only on a non-empty body.
                if (!string.IsNullOrEmpty(output) || output != "")
                {
                    // The body is cut at every bracket rather than parsed whole. For a shape like
                    // {"m":[{A}],"l":[{B},{C}],"r":[{D}]} the pieces are {"m":, {A}, ,"l":,
                    // {B},{C}, ,"r":, {D} and }, so index 1 is the master object and indexes 3 and
                    // 5 are the two line lists. This holds only while the response has exactly
                    // this nesting and no bracket appears inside any value.
                    string[] separator = new string[] { "[", "]" };
                    var strSplitArr = output.Split(separator, StringSplitOptions.None);
                    var PoMaster = strSplitArr[1].ToString();
                    var JArray = "[" + strSplitArr[3].ToString() + "]";
                    var JArray2 = "[" + strSplitArr[5].ToString() + "]";
                    var strOrderDate = string.Empty;
                    var strEditDate = string.Empty;
                    var strApprovedDate = string.Empty;
                    // If the master text contains approvedByName, the richer approval type is
                    // used, which also carries the approver name, approval date and remark.
                    if (PoMaster.Contains("approvedByName"))
                    {
                        PurchaseOrderMasterApproval singleSolr = new PurchaseOrderMasterApproval();
                        JToken jsonToken = JToken.Parse(PoMaster);
                        singleSolr = jsonToken.ToObject<PurchaseOrderMasterApproval>();
                        strOrderDate = singleSolr.OrderDate;
                        strEditDate = singleSolr.LastEditDate;
                        strApprovedDate = singleSolr.ApprovedDateTime;
                        lblApprovedBy.Text = singleSolr.ApprovedByName;
                        // Stored in session for BtnSubmitOrder_Click, which reads it on the
                        // postback that saves an edit.
                        HttpContext.Current.Session["PurchaseOrderMasterId"] = singleSolr.Id;
                        lblOrderNo.Text = singleSolr.OrderNumber;
                        ddlDistributor.SelectedValue = singleSolr.DistributorId;
                        // Status 3 relabels the approval captions as rejection captions; other
                        // values keep the captions from the markup.
                        if (singleSolr.IsApproved == 3)
                        {
                            ApprovedBy.Text = "Rejected By-";
                            ApprovedDate.Text = "Rejected Date-";
                        }
                        txtRemark.Text = singleSolr.remark;
                    }
                    else
                    {
                        PurchaseOrderMaster singleSolr = new PurchaseOrderMaster();
                        JToken jsonToken = JToken.Parse(PoMaster);
                        singleSolr = jsonToken.ToObject<PurchaseOrderMaster>();
                        strOrderDate = singleSolr.OrderDate;
                        strEditDate = singleSolr.LastEditDate;
                        HttpContext.Current.Session["PurchaseOrderMasterId"] = singleSolr.Id;
                        lblOrderNo.Text = singleSolr.OrderNumber;
                        ddlDistributor.SelectedValue = singleSolr.DistributorId;
                        if (singleSolr.IsApproved == 3)
                        {
                            ApprovedBy.Text = "Rejected By-";
                            ApprovedDate.Text = "Rejected Date-";
                        }
                    }

                    var culture = new CultureInfo("en-US");
                    // Dates are parsed with en-US rules and converted to UTC when they carry an
                    // offset. The order date is required.
                    DateTime dtOrderDate = DateTime.Parse(strOrderDate, culture, DateTimeStyles.AdjustToUniversal);
                    DateTime dtEditDate = new DateTime();
                    // The edit and approval dates are optional; when either is empty, its label
                    // keeps the text it already had.
                    if (!string.IsNullOrEmpty(strEditDate))
                    {
                        dtEditDate = DateTime.Parse(strEditDate, culture, DateTimeStyles.AdjustToUniversal);
                    }
                    DateTime dtApproveDate = new DateTime();
                    if (!string.IsNullOrEmpty(strApprovedDate))
                    {
                        dtApproveDate = DateTime.Parse(strApprovedDate, culture, DateTimeStyles.AdjustToUniversal);
                    }
                    // A loaded order keeps its distributor, so the dropdown is locked.
                    ddlDistributor.Enabled = false;
                    lblOrderDate.Text = dtOrderDate.ToString("dd/MMM/yyyy");
                    if (!string.IsNullOrEmpty(strEditDate))
                    {
                        lblEditDate.Text = dtEditDate.ToString("dd/MMM/yyyy");
                    }
                    if (!string.IsNullOrEmpty(strApprovedDate))
                    {
                        lblApprovedDate.Text = dtApproveDate.ToString("dd/MMM/yyyy");
                    }
                    // Each bracket piece was rewrapped as a JSON array above and is now turned
                    // into a DataTable whose columns come from the object properties.
                    var dtPoDetails = (DataTable)JsonConvert.DeserializeObject(JArray, (typeof(DataTable)));
                    var dtPoDetails2 = (DataTable)JsonConvert.DeserializeObject(JArray2, (typeof(DataTable)));
                    grdLeft.DataSource = dtPoDetails;
                    grdLeft.DataBind();
                    grdRight.DataSource = dtPoDetails2;
                    grdRight.DataBind();
                    decimal totalOrderValue = new decimal(0);
                    // Re-read from the query string. Display mode makes every quantity box in both
                    // grids read-only.
                    strCommandName = Request.QueryString["Command"] as string;
                    // The order total is the sum of each row's lblValue across both grids. For
                    // left values 150.50, 0 and 20 and a right value of 12, it becomes 182.50.
                    // Convert.ToDecimal uses the server culture and throws on non-numeric text.
                    foreach (GridViewRow gRow in grdLeft.Rows)
                    {
                        if (strCommandName == "Display")
                        {
                            TextBox txtOrderQty = gRow.FindControl("TxtOrderQuantity") as TextBox;
                            txtOrderQty.ReadOnly = true;
                        }
                        Label lblValue = gRow.FindControl("lblValue") as Label;
                        decimal dValue = Convert.ToDecimal(lblValue.Text);
                        if (lblValue.Text != "0")
                        {
                            totalOrderValue += dValue;
                        }
                    }
                    foreach (GridViewRow gRow2 in grdRight.Rows)
                    {
                        Label lblValue2 = gRow2.FindControl("lblValue") as Label;
                        decimal dDReadOnlyalue2 = Convert.ToDecimal(lblValue2.Text);
                        if (strCommandName == "Display")
                        {
                            TextBox txtOrderQty = gRow2.FindControl("TxtOrderQuantity") as TextBox;
                            txtOrderQty.ReadOnly = true;
                        }
                        if (lblValue2.Text != "0")
                        {
                            totalOrderValue += dDReadOnlyalue2;
                        }
                    }
                    lblOrderValue.Text = totalOrderValue.ToString();
                }
            }
        }
        catch (WebException loginexception)
        {
            if (loginexception.Status == WebExceptionStatus.ProtocolError)
            {
                var resp = loginexception.Response as HttpWebResponse;
            }
        }

    }
    /// <summary>
    /// Returns the USERMASTER name of the active distributor whose DISTRIBUTORMASTER.Id equals the
    /// second argument. It reads only the first row and returns an empty string when no row is
    /// found, when the name is NULL, or when an ODBC error occurs, which is logged.
    /// </summary>
    public string GetName(string ConnectionString, string strLoginId)
    {
        string strModelType = string.Empty;
        OdbcConnection oOdbcCon = new OdbcConnection(ConnectionString);
        OdbcDataReader drReturn;
        OdbcCommand cmdModel = new OdbcCommand();
        try
        {
            oOdbcCon.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string strModelName = "SELECT distinct USERMASTER.Name NAME FROM USERMASTER,DISTRIBUTORDETAILS,DISTRIBUTORMASTER Where USERMASTER.Id = DISTRIBUTORMASTER.UserId and isactive = 1 and DISTRIBUTORMASTER.Id = ?";
            cmdModel.Connection = oOdbcCon;
            cmdModel.CommandText = strModelName;
            // The strLoginId argument is bound here as the distributor id.
            cmdModel.Parameters.AddWithValue("@DistributorId", strLoginId ?? string.Empty);
            drReturn = cmdModel.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (drReturn.Read())
            {
                if (drReturn[0] != DBNull.Value)
                {
                    strModelType = drReturn[0].ToString();
                }
                else
                {
                    strModelType = "";
                }
            }
        }
        catch (OdbcException exOdbc)
        {
            exp.WriteToLog("GenClass Class, GetNextID Function", exOdbc.ToString());
        }
        finally
        {
            // The connection is closed on every path, including after an ODBC error.
            if (oOdbcCon.State == ConnectionState.Open)
            {
                oOdbcCon.Close();
            }
        }
        cmdModel.Dispose();
        oOdbcCon.Close();
        return strModelType;
    }
    /// <summary>
    /// Fetches the item lists for the current distributor from the API and binds them to the two
    /// grids, for a new order or after a reset or distributor change.
    /// </summary>
    public void FillGridView()
    {
        string strConnectionString1 = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection oConnection = new OdbcConnection(strConnectionString1);
        OdbcDataReader drReturn;
        OdbcCommand cmdItemCategory = new OdbcCommand();
        var output = string.Empty;
        string distView = string.Empty;
        string strLoginId = (string)Session["LoginId"];
        // Resolves the distributor the same way as FillPoDetails: a PDistributor lookup by user id
        // for every login except the hard-coded one, which uses the dropdown value. For the other
        // logins, changing the dropdown does not change this request.
        if (strLoginId != "000000000000001")
        {
            oConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string strGetDistributor = "select DistributorId from PDistributor where UserId = ?";
            cmdItemCategory.Connection = oConnection;
            cmdItemCategory.CommandText = strGetDistributor;
            cmdItemCategory.Parameters.AddWithValue("@UserId", strLoginId ?? string.Empty);
            drReturn = cmdItemCategory.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (drReturn.Read())
            {
                distView = drReturn[0].ToString();
            }
            drReturn.Close();
            oConnection.Close();
        }
        else
        {
            distView = ddlDistributor.SelectedValue;
        }

        var Url = this.strApiUrl + "Distributor/FetchPOCategoryData?SubgroupId=" + Uri.EscapeDataString(distView ?? string.Empty);
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
        request.Referer = Url;
        request.ContentType = "application/json";
        request.Method = "GET";
        request.KeepAlive = true;
        System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object param0, System.Security.Cryptography.X509Certificates.X509Certificate param1, System.Security.Cryptography.X509Certificates.X509Chain param2, SslPolicyErrors param3)
        {
            return param3 == SslPolicyErrors.None;
        };
        // Only a WebException is caught. It leaves both grids unchanged, so on a first load they
        // stay unbound and empty.
        try
        {
            using (Stream responseStream = request.GetResponse().GetResponseStream() ?? Stream.Null)
            using (StreamReader readStream = new StreamReader(responseStream))
            {
                output = readStream.ReadToEnd();
                if (!string.IsNullOrEmpty(output) || output != "")
                {
                    // Uses the same bracket split as FillPoDetails, but this response holds two
                    // arrays and no master object, so pieces 1 and 3 are the left and right item
                    // lists.
                    string[] separator = new string[] { "[", "]" };
                    var strSplitArr = output.Split(separator, StringSplitOptions.None);
                    var JArray = "[" + strSplitArr[1].ToString() + "]";
                    var JArray2 = "[" + strSplitArr[3].ToString() + "]";
                    var dtPoDetails = (DataTable)JsonConvert.DeserializeObject(JArray, (typeof(DataTable)));
                    var dtPoDetails2 = (DataTable)JsonConvert.DeserializeObject(JArray2, (typeof(DataTable)));

                    grdLeft.DataSource = dtPoDetails;
                    grdLeft.DataBind();
                    grdRight.DataSource = dtPoDetails2;
                    grdRight.DataBind();
                }
            }
        }
        catch (WebException loginexception)
        {
            if (loginexception.Status == WebExceptionStatus.ProtocolError)
            {
                var resp = loginexception.Response as HttpWebResponse;
            }
        }

    }
    protected void grdLeft_RowDataBound(object sender, GridViewRowEventArgs e)
    {

    }
    protected void grdRight_RowDataBound(object sender, GridViewRowEventArgs e)
    {

    }
    /// <summary>
    /// Page method callable from client script with JSON. Being static, it reads no controls or
    /// session, only its three arguments and the API setting.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static List<ScheameDetails> GetSchemeDetails(string DistributorId, string ItemId, string OrderDate)
    {
        string strApiUrl = System.Configuration.ConfigurationSettings.AppSettings["POPortalApiUrl"];
        var output = string.Empty;
        // The order date text is parsed with the server's current culture and resent as
        // yyyy-MM-dd. The two ids are parsed as integers and re-emitted, so 007 is sent as 7, and
        // non-numeric input throws before any request is made.
        var strConvertOrderDate = Convert.ToDateTime(OrderDate);
        OrderDate = strConvertOrderDate.ToString("yyyy-MM-dd");
        var distId = Convert.ToInt32(DistributorId);
        DistributorId = distId.ToString();
        var itemId = Convert.ToInt32(ItemId);
        ItemId = itemId.ToString();
        // The normalized values need no escaping because they hold only digits and a dashed date.
        var Url = strApiUrl + "Distributor/FetchPOSchemeData?DistributorId=" + DistributorId + "&ItemId=" + ItemId + "&OrderDate=" + OrderDate;
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
        request.Referer = Url;
        request.ContentType = "application/json";
        request.Method = "GET";
        // Starts empty, so a failed call or an empty body returns an empty list rather than null.
        List<ScheameDetails> Schemes = new List<ScheameDetails>();
        request.KeepAlive = true;
        System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object param0, System.Security.Cryptography.X509Certificates.X509Certificate param1, System.Security.Cryptography.X509Certificates.X509Chain param2, SslPolicyErrors param3)
        {
            return param3 == SslPolicyErrors.None;
        };
        try
        {
            using (Stream responseStream = request.GetResponse().GetResponseStream() ?? Stream.Null)
            using (StreamReader readStream = new StreamReader(responseStream))
            {
                output = readStream.ReadToEnd();
                if (!string.IsNullOrEmpty(output) || output != "")
                {
                    // The body must be a JSON array of scheme objects for the list conversion to
                    // succeed.
                    JToken jsonToken = JToken.Parse(output);
                    Schemes = jsonToken.ToObject<List<ScheameDetails>>();
                }
            }

        }
        catch (WebException loginexception)
        {
            if (loginexception.Status == WebExceptionStatus.ProtocolError)
            {
                var resp = loginexception.Response as HttpWebResponse;
            }
        }
        return Schemes;

    }
    /// <summary>
    /// Builds a PurchaseOrderMaster from the header labels and every grid row with a non-zero
    /// quantity, then posts it to SavePO. On success it stores a message in session and redirects
    /// to the listing. Any exception while building or sending is logged and shown as a generic
    /// message on this page.
    /// </summary>
    protected void BtnSubmitOrder_Click(object sender, EventArgs e)
    {
        try
        {
            PurchaseOrderMaster orderMaster = new PurchaseOrderMaster();
            string strCommandName = Request.QueryString["Command"] as string;
            // An edit reuses the master id that FillPoDetails put in session on first load and
            // stamps the last-edit fields. A new order stamps the created fields instead. Both set
            // IsApproved to 1.
            if (strCommandName == "Edit")
            {
                orderMaster.PurchaseOrderDetails = new List<PurchaseOrderDetail>();
                // Throws if the session no longer holds PurchaseOrderMasterId; the catch below
                // then reports the generic save error.
                string PurcharseMasterId = HttpContext.Current.Session["PurchaseOrderMasterId"].ToString();
                orderMaster.Id = Convert.ToInt32(PurcharseMasterId);
                orderMaster.DistributorId = ddlDistributor.SelectedItem.Value;
                // The displayed date is parsed with the server culture and reformatted to
                // dd/MMM/yyyy, the format the label was written in.
                var dt = Convert.ToDateTime(lblOrderDate.Text);
                orderMaster.OrderDate = dt.ToString("dd/MMM/yyyy");
                orderMaster.OrderNumber = lblOrderNo.Text;
                orderMaster.CreatedDate = "";
                orderMaster.CreatedBy = "";
                orderMaster.LastEditDate = DateTime.Now.ToString("dd/MMM/yyyy");
                orderMaster.LastEditedBy = (string)Session["LoginId"];
                orderMaster.Isdelete = false;
                orderMaster.DeletedDate = "";
                orderMaster.DeletedBy = "";
                orderMaster.IsApproved = 1;
                orderMaster.NextApprovarId = "";
                orderMaster.IsLocked = false;
            }
            else
            {
                orderMaster.PurchaseOrderDetails = new List<PurchaseOrderDetail>();
                orderMaster.DistributorId = ddlDistributor.SelectedItem.Value;
                var dt = Convert.ToDateTime(lblOrderDate.Text);
                orderMaster.OrderDate = dt.ToString("dd/MMM/yyyy");
                orderMaster.OrderNumber = lblOrderNo.Text;
                orderMaster.CreatedDate = DateTime.Now.ToString("dd/MMM/yyyy");
                orderMaster.CreatedBy = (string)Session["LoginId"];
                orderMaster.LastEditDate = "";
                orderMaster.LastEditedBy = "";
                orderMaster.Isdelete = false;
                orderMaster.DeletedDate = "";
                orderMaster.DeletedBy = "";
                orderMaster.IsApproved = 1;
                orderMaster.NextApprovarId = "";
                orderMaster.IsLocked = false;
            }
            // Each row's value is its quantity times the unit price in lblCP, for example 3 ×
            // 12.50 = 37.50. The quantity must be a whole number, or Convert.ToInt32 throws and
            // the save stops. Rows whose quantity text is exactly 0 are left out.
            foreach (GridViewRow gvr in grdLeft.Rows)
            {
                HiddenField lblModelId = gvr.FindControl("lblModelId") as HiddenField;
                TextBox txtOrderQty = gvr.FindControl("TxtOrderQuantity") as TextBox;
                Label lblCP = gvr.FindControl("lblCP") as Label;
                var intOrderQty = Convert.ToInt32(txtOrderQty.Text);
                var decimalCP = Convert.ToDecimal(lblCP.Text);
                var totalvalue = intOrderQty * decimalCP;
                if (txtOrderQty.Text != "0")
                {
                    PurchaseOrderDetail purchaseOrderDetail = new PurchaseOrderDetail();
                    if (strCommandName == "Edit")
                    {
                        // In Edit mode each kept row carries its stored detail id from the hidden
                        // field; new orders send 0 for both ids.
                        HiddenField lblPurchaseOrderDetailsId = gvr.FindControl("lblPurchaseOrderDetailsId") as HiddenField;
                        int PODtlId = Convert.ToInt32(lblPurchaseOrderDetailsId.Value);
                        purchaseOrderDetail.Id = PODtlId;
                        var poMasterId = HttpContext.Current.Session["PurchaseOrderMasterId"].ToString();
                        purchaseOrderDetail.PurchaseOrderMasterId = Convert.ToInt32(poMasterId);
                    }
                    else
                    {
                        purchaseOrderDetail.Id = 0;
                        purchaseOrderDetail.PurchaseOrderMasterId = 0;
                    }
                    purchaseOrderDetail.ItemId = lblModelId.Value;
                    purchaseOrderDetail.OrderQuantity = txtOrderQty.Text;
                    purchaseOrderDetail.OrderValue = totalvalue.ToString();
                    orderMaster.PurchaseOrderDetails.Add(purchaseOrderDetail);
                }
            }
            // Follows the same rules as the left grid, and lines from both grids go into the one
            // detail list.
            foreach (GridViewRow gvr in grdRight.Rows)
            {
                HiddenField lblModelId = gvr.FindControl("lblModelId") as HiddenField;
                TextBox txtOrderQty = gvr.FindControl("TxtOrderQuantity") as TextBox;
                Label lblCP = gvr.FindControl("lblCP") as Label;
                var intOrderQty = Convert.ToInt32(txtOrderQty.Text);
                var decimalCP = Convert.ToDecimal(lblCP.Text);
                var totalvalue = intOrderQty * decimalCP;
                if (txtOrderQty.Text != "0")
                {
                    PurchaseOrderDetail orderDetail2 = new PurchaseOrderDetail();
                    if (strCommandName == "Edit")
                    {
                        HiddenField lblPurchaseOrderDetailsId = gvr.FindControl("lblPurchaseOrderDetailsId") as HiddenField;
                        int PODtlId = Convert.ToInt32(lblPurchaseOrderDetailsId.Value);
                        orderDetail2.Id = PODtlId;
                        var poMasterId = HttpContext.Current.Session["PurchaseOrderMasterId"].ToString();
                        orderDetail2.PurchaseOrderMasterId = Convert.ToInt32(poMasterId);
                    }
                    else
                    {
                        orderDetail2.Id = 0;
                        orderDetail2.PurchaseOrderMasterId = 0;
                    }
                    orderDetail2.ItemId = lblModelId.Value;
                    orderDetail2.OrderQuantity = txtOrderQty.Text;
                    orderDetail2.OrderValue = totalvalue.ToString();
                    orderMaster.PurchaseOrderDetails.Add(orderDetail2);
                }
            }

            // Nothing is posted when every quantity is 0; the user is asked to enter one instead.
            if (orderMaster.PurchaseOrderDetails.Count > 0)
            {
                var output = JsonConvert.SerializeObject(orderMaster);
                var Url = this.strApiUrl + "Distributor/SavePO";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Referer = Url;
                request.ContentType = "application/json";
                request.Method = "POST";
                request.KeepAlive = true;
                // The length is the character count, which matches the bytes written because the
                // ASCII writer emits one byte per character.
                request.ContentLength = output.Length;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object param0, System.Security.Cryptography.X509Certificates.X509Certificate param1, System.Security.Cryptography.X509Certificates.X509Chain param2, SslPolicyErrors param3)
                {
                    return param3 == SslPolicyErrors.None;
                };
                if (!string.IsNullOrEmpty(output))
                {
                    using (Stream stream = request.GetRequestStream())
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII))
                    {
                        writer.Write(output);
                    }
                }
                // The response body is read and discarded. A non-success status throws
                // WebException, which lands in the catch below and keeps the user on this page.
                using (Stream responseStream = request.GetResponse().GetResponseStream() ?? Stream.Null)
                using (StreamReader readStream = new StreamReader(responseStream))
                {
                    readStream.ReadToEnd();
                }
                // Flags the return to the listing page; the success message includes the order
                // number only for edits.
                Session["isBackClicked"] = true;
                if (strCommandName == "Edit")
                {
                    Session["SuccessMessage"] = "Purchase order " + lblOrderNo.Text + " saved successfully.";
                }
                else
                {
                    Session["SuccessMessage"] = "Purchase order saved successfully.";
                }
                Response.Redirect("PurchaseOrderEntryListing.aspx");
            }
            else
            {
                lblMessage.Text = "Please enter order quantity";
            }
        }


        catch (Exception Webex)
        {
            exp.WriteToLog("PurchaseOrderEntry page,  BtnSubmitOrder_Click", Webex.Message);
            lblMessage.Text = "Getting error while saving purchase order.";
        }
    }
    /// <summary>
    /// Returns to the listing without saving, setting the same isBackClicked flag that a successful
    /// save sets.
    /// </summary>
    protected void BtnBack_Click(object sender, EventArgs e)
    {
        Session["isBackClicked"] = true;
        Response.Redirect("PurchaseOrderEntryListing.aspx");
    }
    /// <summary>
    /// Reloads the item lists from the API, which discards any entered quantities, and clears the
    /// three scheme labels.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        FillGridView();
        lblSchemeName.Text = string.Empty;
        lblFromDate.Text = string.Empty;
        lblToDate.Text = string.Empty;
    }
    /// <summary>
    /// Reloads the item lists for the new selection; FillGridView decides which logins actually
    /// send the dropdown value.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        FillGridView();
    }
}
