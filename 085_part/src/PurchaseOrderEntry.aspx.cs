/*
 * Builds and submits purchase orders on a web form. On first load it fills the distributor list
 * from the ODBC database according to the session's login type. It then either loads an existing
 * order (Command=Edit or Display in the query string) or the blank item catalogue, both fetched as
 * JSON from the REST API at the POPortalApiUrl setting. Distributor, billing and shipping details
 * come from SQL, while the item grids and scheme data come from API responses turned into
 * DataTables or typed lists. FillPoDetails stores the order's master id in session, and the Edit
 * path of the submit handler reads it back, so an edit must begin with a first-time load of this
 * page. Submitting collects every non-zero grid quantity into a PurchaseOrderMaster, posts it as
 * JSON and redirects to the listing page.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Web.UI.HtmlControls;
using System.Web.Services;

public partial class PurchaseOrderEntry : System.Web.UI.Page
{
    /// <summary>
    /// Shared adapter, rebuilt by Page_Load and FillGridView for each distributor or shipping query
    /// rather than reused with its old command.
    /// </summary>
    OdbcDataAdapter daDist;
    GenClass objGen = new GenClass(); DataSet oDS = new DataSet();
    Export exp = new Export();
    string strCmd = "";
    /// <summary>
    /// Base address of the order API, read when the page instance is created; relative paths such
    /// as "Distributor/SavePO" are appended directly, so the setting has to end with a path
    /// separator.
    /// </summary>
    string strApiUrl = ConfigurationSettings.AppSettings["POPortalApiUrl"];
    /// <summary>
    /// Holds the query-string command only for the current request, because ASP.NET creates a new
    /// page instance for every request and field values are not carried across postbacks.
    /// </summary>
    string strCommandName = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcDataReader dr;
        OdbcCommand cmd = new OdbcCommand();

        // Everything below runs only on the first GET; on postbacks the dropdowns and grids keep
        // their contents through view state, and the button and dropdown handlers run after this
        // method.
        if (!Page.IsPostBack)
        {
            strCommandName = Request.QueryString["Command"];
            string orderNo = Request.QueryString["OrderNo"];
            string LoginId = (string)Session["LoginId"];

            string ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection conn = new OdbcConnection(ConnectionString);
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            strCmd = "SELECT DISTINCT DISTRIBUTORMASTER.Id, USERMASTER.Name NAME FROM USERMASTER,DISTRIBUTORDETAILS,DISTRIBUTORMASTER Where USERMASTER.Id = DISTRIBUTORMASTER.UserId and isactive = 1";
            // Unboxing with a cast, so a session without LoginType throws here instead of falling
            // through to the area-based branch.
            int intLoginType = (int)Session["LoginType"];
            if (intLoginType == 3)
            {
                // ODBC uses positional "?" placeholders, so every branch below must end up with
                // exactly one placeholder, matching the single LoginId parameter added after the
                // query is built.
                strCmd = strCmd + " and userid= ?";
            }
            else if (intLoginType == 7)
            {
                // This login type sees only the distributors linked to the user in
                // DISTRIBUTORDIVISIONSALESMAN.
                strCmd = strCmd + " and DISTRIBUTORMASTER.Id in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= ?)";
            }
            else
            {
                // Any other login type sees distributors whose AREA subgroup appears under one of
                // the user's mapped areas. The match is a LIKE substring test of the user's area
                // id inside AreaParentId.
                strCmd = strCmd + " and DISTRIBUTORMASTER.Id = DISTRIBUTORDETAILS.DistributorId and DISTRIBUTORDETAILS.groupid='AREA' and DISTRIBUTORDETAILS.subgroupid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like ('%' + a.UserAreaId + '%'))";
            }
            strCmd += " Order by name";
            exp.WriteToLog("PurchaseOrderEntry.aspx.cs:Page_Load() Query: ", strCmd);
            daDist = new OdbcDataAdapter(strCmd, conn);
            // The parameter name is ignored by ODBC and only its position counts; a null login id
            // is bound as an empty string, which matches no user.
            daDist.SelectCommand.Parameters.Add(new System.Data.Odbc.OdbcParameter("LoginId", System.Data.Odbc.OdbcType.VarChar)).Value = LoginId ?? string.Empty;
            oDS = new DataSet();
            daDist.Fill(oDS, "Distributor");
            ddlDistributor.DataSource = oDS.Tables["Distributor"];
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "Id";
            ddlDistributor.DataBind();
            int ShippingToCount = 0;
            // Only this exact login id preselects the distributor that owns the requested order.
            // Other logins keep the first item of their own filtered list.
            if (LoginId == "000000000000001")
            {
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                string sqlStringDistributor = "select Distributor from PDistributor where DistributorId = (select DistributorId from PurchaseOrderMaster where OrderNumber = ?)";
                cmd.Connection = conn;
                cmd.CommandText = sqlStringDistributor;
                cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("OrderNumber", System.Data.Odbc.OdbcType.VarChar)).Value = orderNo ?? string.Empty;
                dr = cmd.ExecuteReader();
                string Distributor = string.Empty;
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
                if (dr.Read())
                {
                    Distributor = dr[0].ToString();
                    // If no item has that text, FindByText yields null and IndexOf returns -1, so
                    // the list is left with no item selected.
                    ddlDistributor.SelectedIndex = ddlDistributor.Items.IndexOf(ddlDistributor.Items.FindByText(Distributor));
                }
                dr.Close();
            }
            // Shipping and billing data are loaded here only when an order number was passed,
            // which is the case for Edit and Display.
            if (!(string.IsNullOrEmpty(orderNo)) && orderNo != "")
            {

                System.Data.Odbc.OdbcCommand cmdDist = new System.Data.Odbc.OdbcCommand();
                // GetShippingTo returns the count as text. "1" limits shipping to the distributor
                // itself; any other value, including an empty string after a database error, lists
                // every distributor in the same DISTRIBUTORGROUPID.
                string key = GetShippingTo(ConfigurationSettings.AppSettings["ConnectionString"], ddlDistributor.SelectedValue);
                if (key == "1")
                {
                    cmdDist.CommandText = "select DistributorId,ERPCode from PDistributor where  DistributorId=?";
                    cmdDist.Parameters.Add(new System.Data.Odbc.OdbcParameter("DistributorId", System.Data.Odbc.OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                }
                else
                {
                    cmdDist.CommandText = "select DistributorId,ERPCode from PDistributor where DISTRIBUTORGROUPID =(select DISTRIBUTORGROUPID from PDistributor where DistributorId = ?)";
                    cmdDist.Parameters.Add(new System.Data.Odbc.OdbcParameter("DistributorId", System.Data.Odbc.OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                }
                daDist = new OdbcDataAdapter(cmdDist);
                daDist.SelectCommand.Connection = conn;
                oDS = new DataSet();
                daDist.Fill(oDS, "Distributor");
                ddlShippingTo.DataSource = oDS.Tables["Distributor"];
                ddlShippingTo.DataTextField = "ERPCode";
                ddlShippingTo.DataValueField = "DistributorId";
                ddlShippingTo.DataBind();
                ShippingToCount = ddlShippingTo.Items.Count;
                // With two or more addresses a "0" placeholder is put first so the user has to
                // choose. A single address stays selected as it is.
                if (ShippingToCount > 1)
                {
                    ddlShippingTo.Items.Insert(0, new ListItem("Select ShippingTo", "0"));
                    ddlShippingTo.SelectedIndex = 0;
                }

                cmd = new System.Data.Odbc.OdbcCommand("select Erpcode from PDistributor where DistributorId = (select DistributorId from PurchaseOrderMaster where OrderNumber = ?)", conn);
                cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("OrderNumber", System.Data.Odbc.OdbcType.VarChar)).Value = orderNo;
                try
                {
                    // ExecuteScalar returns null when the order has no matching distributor, and
                    // the resulting ToString failure is caught below to leave the billing label
                    // blank.
                    string BillingTo = cmd.ExecuteScalar().ToString();
                    lblBillingTo.Text = BillingTo;
                }
                catch (Exception)
                {
                    lblBillingTo.Text = "";

                }
            }
            conn.Close();
            // Today's date as the default order date; FillPoDetails overwrites it with the stored
            // date for Edit and Display. BtnSubmitOrder_Click later parses this text back.
            string strDate = DateTime.Now.ToString("dd/MMM/yyyy");
            lblOrderDate.Text = strDate;
            // Edit shows the order's history labels and hides Reset and Remark. Display also hides
            // Submit and shows the remark read-only. Any other command starts a new order from the
            // catalogue.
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
                FillPoDetails(orderNo);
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
                FillPoDetails(orderNo);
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
    /// Loads one saved order from the API into the header labels and both item grids, and computes
    /// the total order value from the grid rows. For Display it also makes the quantity boxes
    /// read-only.
    /// </summary>
    public void FillPoDetails(string orderNo)
    {
        System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcDataReader dr;
        OdbcCommand cmd = new OdbcCommand();
        string distributorId = string.Empty;
        string LoginId = (string)Session["LoginId"];
        // The distributor id sent to the API comes from the user's own PDistributor row. The
        // special login instead uses the dropdown value that Page_Load preselected for this order.
        if (LoginId != "000000000000001")
        {
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string sqlString = "select DistributorId from PDistributor where UserId = ?";
            cmd.Connection = conn;
            cmd.CommandText = sqlString;
            cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = LoginId ?? string.Empty;
            dr = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";

            if (dr.Read())
            {
                distributorId = dr[0].ToString();
            }
            dr.Close();
            conn.Close();
        }
        else
        {
            distributorId = ddlDistributor.SelectedValue;
        }

        string responseData = string.Empty;
        // Both values are URL-escaped, and a null is sent as an empty value rather than left out.
        string apiUrl = strApiUrl + "Distributor/FetchPOData?OrderNumber=" + Uri.EscapeDataString(orderNo ?? string.Empty) + "&SubgroupId=" + Uri.EscapeDataString(distributorId ?? string.Empty) + "";
        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(apiUrl);
        webRequest.Referer = apiUrl;
        webRequest.ContentType = "application/json";
        webRequest.Method = "GET";
        webRequest.KeepAlive = true;
        try
        {
            WebResponse webResponse = webRequest.GetResponse();
            using (Stream webStream = webResponse.GetResponseStream() ?? Stream.Null)
            {
                using (StreamReader responseReader = new StreamReader(webStream))
                {
                    responseData = responseReader.ReadToEnd();
                    // Parsed before the emptiness check, so an empty or non-JSON body throws a
                    // JsonReaderException, which the WebException handler below does not catch.
                    JToken jsonArray = JToken.Parse(responseData);
                    if (!string.IsNullOrEmpty(responseData) || responseData != "")
                    {
                        string[] resultStringArray = new string[] { "[", "]" };
                        // Splitting on "[" and "]" makes piece 1 the text inside the first
                        // bracketed array, which is read as the single master object. This holds
                        // only while the master record itself contains no square brackets.
                        string[] dataArray = responseData.Split(resultStringArray, StringSplitOptions.None);
                        string strMasterData = dataArray[1].ToString();
                        string strLeftData = "[" + dataArray[3].ToString() + "]";
                        string strRightData = "[" + dataArray[5].ToString() + "]";
                        var strMasterArray = jsonArray["master"].ToString();
                        var strLeftArray = jsonArray["left"].ToString();
                        var strRightArray = jsonArray["right"].ToString();
                        string strOrderDate = string.Empty;
                        string strLastEditDate = string.Empty;
                        string strApprovedDate = string.Empty;
                        // The master JSON is bound to PurchaseOrderMasterApproval only when it
                        // carries an approvedByName field; only that class supplies the approver,
                        // approval date and remark.
                        if (strMasterData.Contains("approvedByName"))
                        {
                            PurchaseOrderMasterApproval PoMasterClass = new PurchaseOrderMasterApproval();
                            var strPomasterData = JToken.Parse(strMasterData);
                            PoMasterClass = strPomasterData.ToObject<PurchaseOrderMasterApproval>();
                            strOrderDate = PoMasterClass.OrderDate;
                            strLastEditDate = PoMasterClass.LastEditDate;
                            strApprovedDate = PoMasterClass.ApprovedDateTime;
                            lblApprovedBy.Text = PoMasterClass.ApprovedByName;
                            // Saved for BtnSubmitOrder_Click, which reads this session value back
                            // as the master id when it saves an edit.
                            HttpContext.Current.Session["PurchaseOrderMasterId"] = PoMasterClass.Id;
                            lblOrderNo.Text = PoMasterClass.OrderNumber;
                            ddlDistributor.SelectedValue = PoMasterClass.DistributorId;
                            // When IsApproved equals 3, the captions switch to rejection wording,
                            // while the same labels still show the approver name and date.
                            if (PoMasterClass.IsApproved == 3)
                            {
                                ApprovedBy.Text = "Rejected By-";
                                ApprovedDate.Text = "Rejected Date-";
                            }
                            txtRemark.Text = PoMasterClass.Remark;
                        }
                        else
                        {
                            PurchaseOrderMaster PoMasterClass = new PurchaseOrderMaster();
                            var strPomasterData = JToken.Parse(strMasterData);
                            PoMasterClass = strPomasterData.ToObject<PurchaseOrderMaster>();
                            strOrderDate = PoMasterClass.OrderDate;
                            strLastEditDate = PoMasterClass.LastEditDate;
                            HttpContext.Current.Session["PurchaseOrderMasterId"] = PoMasterClass.Id;
                            lblOrderNo.Text = PoMasterClass.OrderNumber;
                            ddlDistributor.SelectedValue = PoMasterClass.DistributorId;
                            if (PoMasterClass.IsApproved == 3)
                            {
                                ApprovedBy.Text = "Rejected By-";
                                ApprovedDate.Text = "Rejected Date-";
                            }
                        }
                        System.Globalization.CultureInfo en_US = new System.Globalization.CultureInfo("en-US");

                        // All dates are parsed with en-US rules. AdjustToUniversal converts a
                        // value carrying an offset to UTC and leaves other values as they are.
                        DateTime dtOrderDate = DateTime.Parse(strOrderDate, en_US, System.Globalization.DateTimeStyles.AdjustToUniversal);
                        // The default DateTime is never shown, because the labels below are
                        // written only under the same non-empty checks.
                        DateTime dtLastEditDate = new DateTime();
                        if (!string.IsNullOrEmpty(strLastEditDate))
                        {
                            dtLastEditDate = DateTime.Parse(strLastEditDate, en_US, System.Globalization.DateTimeStyles.AdjustToUniversal);
                        }
                        DateTime dtApprovedDate = new DateTime();
                        if (!string.IsNullOrEmpty(strApprovedDate))
                        {
                            dtApprovedDate = DateTime.Parse(strApprovedDate, en_US, System.Globalization.DateTimeStyles.AdjustToUniversal);
                        }


                        // The distributor cannot be changed on a saved order, which also keeps the
                        // DistributorId sent on submit equal to the stored one.
                        ddlDistributor.Enabled = false;


                        lblOrderDate.Text = dtOrderDate.ToString("dd/MMM/yyyy");
                        if (!string.IsNullOrEmpty(strLastEditDate))
                        {
                            lblEditDate.Text = dtLastEditDate.ToString("dd/MMM/yyyy");
                        }
                        if (!string.IsNullOrEmpty(strApprovedDate))
                        {
                            lblApprovedDate.Text = dtApprovedDate.ToString("dd/MMM/yyyy");
                        }
                        System.Data.DataTable LeftData = (System.Data.DataTable)Newtonsoft.Json.JsonConvert.DeserializeObject(strLeftArray, (typeof(System.Data.DataTable)));
                        System.Data.DataTable RightData = (System.Data.DataTable)Newtonsoft.Json.JsonConvert.DeserializeObject(strRightArray, (typeof(System.Data.DataTable)));
                        grdLeft.DataSource = LeftData;
                        grdLeft.DataBind();
                        grdRight.DataSource = RightData;
                        grdRight.DataBind();
                        decimal OrderValue = new decimal();
                        strCommandName = Request.QueryString["Command"];
                        // The total is the sum of every row's lblValue from both grids; for
                        // example, rows of 120.50, 0 and 79.50 give 200.00. A label that is not a
                        // number makes Convert.ToDecimal throw.
                        foreach (GridViewRow row in grdLeft.Rows)
                        {
                            if (strCommandName == "Display")
                            {
                                TextBox TxtOrderQuantity1 = (TextBox)(row.FindControl("TxtOrderQuantity"));
                                TxtOrderQuantity1.ReadOnly = true;
                            }
                            Label lblValue = (Label)(row.FindControl("lblValue"));
                            decimal value1 = Convert.ToDecimal(lblValue.Text);
                            if (lblValue.Text != "0")
                            {
                                OrderValue += value1;
                            }
                        }
                        foreach (GridViewRow row in grdRight.Rows)
                        {
                            Label lblValue = (Label)(row.FindControl("lblValue"));
                            decimal value1 = Convert.ToDecimal(lblValue.Text);
                            if (strCommandName == "Display")
                            {
                                TextBox TxtOrderQuantity1 = (TextBox)(row.FindControl("TxtOrderQuantity"));
                                TxtOrderQuantity1.ReadOnly = true;
                            }
                            if (lblValue.Text != "0")
                            {
                                OrderValue += value1;
                            }
                        }
                        lblOrderValue.Text = OrderValue.ToString();

                    }
                }
            }
        }
        catch (WebException ex)
        {
            // A protocol error (a non-success HTTP status) and other web failures are absorbed
            // here, leaving the grids unbound and the labels at their defaults.
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
            }
        }
    }
    /// <summary>
    /// Returns the active user name for a distributor id, or an empty string when there is no row,
    /// the name is NULL or the query fails.
    /// </summary>
    public string GetName(string ConnectionString, string strLoginId)
    {
        string value = string.Empty;
        OdbcConnection conn = new OdbcConnection(ConnectionString);
        OdbcCommand cmd = new OdbcCommand();
        try
        {
            conn.Open();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string sqlString = "SELECT distinct USERMASTER.Name NAME FROM USERMASTER,DISTRIBUTORDETAILS,DISTRIBUTORMASTER Where USERMASTER.Id = DISTRIBUTORMASTER.UserId and isactive = 1 and DISTRIBUTORMASTER.Id = ?";
            cmd.Connection = conn;
            cmd.CommandText = sqlString;
            cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("DistributorId", System.Data.Odbc.OdbcType.VarChar)).Value = strLoginId ?? string.Empty;

            OdbcDataReader dr = cmd.ExecuteReader();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (dr.Read())
            {
                if (dr[0] != System.DBNull.Value)
                {
                    value = dr[0].ToString();
                }
                else
                {
                    value = "";
                }
            }
        }
        catch (OdbcException e)
        {
            // Query failures are logged and leave value empty, so the caller cannot tell an error
            // from a missing row.
            exp.WriteToLog("GenClass Class, GetNextID Function", e.ToString());
        }
        finally
        {
            // The finally block closes the connection even after an exception; the repeated Close
            // afterwards has no effect on a closed connection.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        cmd.Dispose();
        conn.Close();
        return value;
    }
    /// <summary>
    /// Reloads the catalogue for a new order. It finds the distributor, sets the billing label and
    /// shipping choices from the database, then binds both grids from the API's category data.
    /// </summary>
    public void FillGridView()
    {
        System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcDataReader dr;
        OdbcCommand cmd = new OdbcCommand();
        OdbcCommand SecondCmd = new OdbcCommand();
        OdbcCommand cmdShippingTo = new OdbcCommand();
        string responseData = string.Empty;
        string ditributorId = string.Empty;
        string LoginId = (string)Session["LoginId"];
        // The connection opened in this branch stays open and is reused by the check below instead
        // of being reopened.
        if (LoginId != "000000000000001")
        {
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string sqlString = "select DistributorId from PDistributor where UserId = ?";
            cmd.Connection = conn;
            cmd.CommandText = sqlString;
            cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = LoginId ?? string.Empty;
            dr = cmd.ExecuteReader();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";

            if (dr.Read())
            {
                ditributorId = dr[0].ToString();
            }
            dr.Close();
        }
        else
        {
            ditributorId = ddlDistributor.SelectedValue;
        }
        // With no distributor id, the billing label and shipping list are left as they were, and
        // the API is still called with an empty SubgroupId.
        if (!string.IsNullOrEmpty(ditributorId))
        {
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            SecondCmd.Connection = conn;
            SecondCmd = new System.Data.Odbc.OdbcCommand("select ERPCode from PDistributor where DistributorId=?", conn);
            SecondCmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("DistributorId", System.Data.Odbc.OdbcType.VarChar)).Value = ditributorId;
            // A distributor id with no PDistributor row makes ExecuteScalar return null, and the
            // ToString call then throws out of this method.
            string BillingTo = SecondCmd.ExecuteScalar().ToString();
            lblBillingTo.Text = BillingTo;
            int ShippingToCount = 0;
            // GetShippingTo uses its own connection, so this one stays open for the shipping query
            // that follows.
            string key = GetShippingTo(ConfigurationSettings.AppSettings["ConnectionString"], ditributorId);
            if (key == "1")
            {
                cmdShippingTo.CommandText = "select DistributorId,ERPCode from PDistributor where  DistributorId=?";
                cmdShippingTo.Parameters.Add(new System.Data.Odbc.OdbcParameter("DistributorId", System.Data.Odbc.OdbcType.VarChar)).Value = ditributorId;
            }
            else
            {
                cmdShippingTo.CommandText = "select DistributorId,ERPCode from PDistributor where DISTRIBUTORGROUPID =(select DISTRIBUTORGROUPID from PDistributor where DistributorId = ?)";
                cmdShippingTo.Parameters.Add(new System.Data.Odbc.OdbcParameter("DistributorId", System.Data.Odbc.OdbcType.VarChar)).Value = ditributorId;
            }
            daDist = new OdbcDataAdapter(cmdShippingTo);
            daDist.SelectCommand.Connection = conn;
            oDS = new DataSet();
            daDist.Fill(oDS, "Distributor");
            ddlShippingTo.DataSource = oDS.Tables["Distributor"];
            ddlShippingTo.DataTextField = "ERPCode";
            ddlShippingTo.DataValueField = "DistributorId";
            ddlShippingTo.DataBind();
            ShippingToCount = ddlShippingTo.Items.Count;
            if (ShippingToCount > 1)
            {
                ddlShippingTo.Items.Insert(0, new ListItem("Select ShippingTo", "0"));
                ddlShippingTo.SelectedIndex = 0;
            }
        }
        conn.Close();
        string apiUrl = strApiUrl + "Distributor/FetchPOCategoryData?SubgroupId=" + Uri.EscapeDataString(ditributorId ?? string.Empty) + "";

        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(apiUrl);
        webRequest.Referer = apiUrl;
        webRequest.ContentType = "application/json";
        webRequest.Method = "GET";
        webRequest.KeepAlive = true;
        try
        {
            WebResponse webResponse = webRequest.GetResponse();
            using (Stream webStream = webResponse.GetResponseStream() ?? Stream.Null)
            {
                using (StreamReader responseReader = new StreamReader(webStream))
                {
                    responseData = responseReader.ReadToEnd();
                    if (!string.IsNullOrEmpty(responseData) || responseData != "")
                    {
                        // The body is cut at the text "right", which relies on the key order and
                        // compact formatting. For {"left":[...],"right":[...]}, part 0 becomes
                        // {"left":[...],", which is then trimmed to [...] by starting at "[" and
                        // dropping the trailing two characters ,". Part 1 is ":[...]}, which
                        // becomes [...] by starting at "[" and dropping the closing brace.
                        string[] resultStringArray = new string[] { "right" };
                        string[] dataArray = responseData.Split(resultStringArray, StringSplitOptions.None);
                        dataArray[0] = dataArray[0].Substring(dataArray[0].IndexOf("["));
                        dataArray[0] = dataArray[0].Substring(0, dataArray[0].Length - 2);
                        dataArray[1] = dataArray[1].Substring(dataArray[1].IndexOf("["));
                        dataArray[1] = dataArray[1].Substring(0, dataArray[1].Length - 1);
                        string JsonResultDataLeft = dataArray[0].ToString();
                        string JsonResultDataRight = dataArray[1].ToString();
                        System.Data.DataTable LeftData = (System.Data.DataTable)Newtonsoft.Json.JsonConvert.DeserializeObject(JsonResultDataLeft, (typeof(System.Data.DataTable)));
                        System.Data.DataTable RightData = (System.Data.DataTable)Newtonsoft.Json.JsonConvert.DeserializeObject(JsonResultDataRight, (typeof(System.Data.DataTable)));
                        grdLeft.DataSource = LeftData;
                        grdLeft.DataBind();
                        grdRight.DataSource = RightData;
                        grdRight.DataBind();

                    }
                }
            }
        }
        catch (WebException ex)
        {
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
            }
        }
    }
    protected void grdLeft_RowDataBound(Object sender, GridViewRowEventArgs e)
    {
    }
    protected void grdRight_RowDataBound(Object sender, GridViewRowEventArgs e)
    {
    }

    /// <summary>
    /// A static page method that client script can call directly. It returns the schemes the API
    /// reports for a distributor, an item and an order date.
    /// </summary>
    [WebMethod]
    public static List<ScheameDetails> GetSchemeDetails(string DistributorId, string ItemId, string OrderDate)
    {
        var strOrderApiUrl = ConfigurationSettings.AppSettings["POPortalApiUrl"];
        string responseData = string.Empty;
        // OrderDate is parsed with the server's current culture and resent as yyyy-MM-dd. An
        // unparsable string throws before any request is made.
        DateTime dtOrderDate = Convert.ToDateTime(OrderDate);
        OrderDate = dtOrderDate.ToString("yyyy-MM-dd");
        // Round-tripping the ids through int rejects non-numeric input with a FormatException and
        // sends them without leading zeros, so "007" is sent as 7.
        int intDistributorId = Convert.ToInt32(DistributorId);
        DistributorId = intDistributorId.ToString();
        int intItemId = Convert.ToInt32(ItemId);
        ItemId = intItemId.ToString();
        string apiUrl = strOrderApiUrl + "Distributor/FetchPOSchemeData?DistributorId=" + DistributorId + "&ItemId=" + ItemId + "&OrderDate=" + OrderDate + "";
        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(apiUrl);
        webRequest.Referer = apiUrl;
        webRequest.ContentType = "application/json";
        webRequest.Method = "GET";
        List<ScheameDetails> result = new List<ScheameDetails>();
        webRequest.KeepAlive = true;
        try
        {
            WebResponse webResponse = webRequest.GetResponse();
            using (Stream webStream = webResponse.GetResponseStream() ?? Stream.Null)
            {
                using (StreamReader responseReader = new StreamReader(webStream))
                {
                    responseData = responseReader.ReadToEnd();
                    if (!string.IsNullOrEmpty(responseData) || responseData != "")
                    {
                        var jsonArray = JToken.Parse(responseData);
                        result = jsonArray.ToObject<List<ScheameDetails>>();
                    }
                }
            }
        }
        catch (WebException ex)
        {
            // On any web failure the method returns the empty list created above, so the caller
            // receives no schemes instead of an error.
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
            }
        }
        return result;
    }
    /// <summary>
    /// Builds the order from the form and both grids, posts it to SavePO, and on success redirects
    /// to the listing page. Any exception on the way is logged and shown as a generic save error.
    /// </summary>
    protected void BtnSubmitOrder_Click(object sender, EventArgs e)
    {
        try
        {
            PurchaseOrderMaster objPurchaseOrderMaster = new PurchaseOrderMaster();
            string strCommandName = Request.QueryString["Command"];
            // Edit reuses the master id that FillPoDetails saved in session and stamps the
            // last-edit fields. A new order leaves Id at its default and stamps the created
            // fields. Both paths reset IsApproved to 1 and use the distributor as BillingTo.
            if (strCommandName == "Edit")
            {
                objPurchaseOrderMaster.PurchaseOrderDetails = new List<PurchaseOrderDetail>();
                // Throws if the session no longer holds the id, for example after the session
                // expires; the outer catch then shows the save error.
                string intPurchaseOrderMasterId = HttpContext.Current.Session["PurchaseOrderMasterId"].ToString();
                objPurchaseOrderMaster.Id = Convert.ToInt32(intPurchaseOrderMasterId);
                objPurchaseOrderMaster.DistributorId = ddlDistributor.SelectedItem.Value;
                // Reads back the date text written by Page_Load or FillPoDetails in dd/MMM/yyyy
                // form and reformats it the same way.
                DateTime dtOrderDate = Convert.ToDateTime(lblOrderDate.Text);
                objPurchaseOrderMaster.OrderDate = dtOrderDate.ToString("dd/MMM/yyyy");
                objPurchaseOrderMaster.OrderNumber = lblOrderNo.Text;
                objPurchaseOrderMaster.CreatedDate = "";
                objPurchaseOrderMaster.CreatedBy = "";
                objPurchaseOrderMaster.LastEditDate = System.DateTime.Now.ToString("dd/MMM/yyyy");
                objPurchaseOrderMaster.LastEditedBy = (string)Session["LoginId"];
                objPurchaseOrderMaster.Isdelete = false;
                objPurchaseOrderMaster.DeletedDate = "";
                objPurchaseOrderMaster.DeletedBy = "";
                objPurchaseOrderMaster.IsApproved = 1;
                objPurchaseOrderMaster.NextApprovarId = "";
                objPurchaseOrderMaster.IsLocked = false;
                objPurchaseOrderMaster.BillingTo = ddlDistributor.SelectedItem.Value;
                // When the shipping list holds the "Select ShippingTo" placeholder and nothing
                // else was chosen, the value "0" is sent.
                objPurchaseOrderMaster.ShippingTo = ddlShippingTo.SelectedItem.Value;
            }
            else
            {
                objPurchaseOrderMaster.PurchaseOrderDetails = new List<PurchaseOrderDetail>();
                objPurchaseOrderMaster.DistributorId = ddlDistributor.SelectedItem.Value;
                DateTime dtOrderDate = Convert.ToDateTime(lblOrderDate.Text);
                objPurchaseOrderMaster.OrderDate = dtOrderDate.ToString("dd/MMM/yyyy");
                objPurchaseOrderMaster.OrderNumber = lblOrderNo.Text;
                objPurchaseOrderMaster.CreatedDate = System.DateTime.Now.ToString("dd/MMM/yyyy");
                objPurchaseOrderMaster.CreatedBy = (string)Session["LoginId"];
                objPurchaseOrderMaster.LastEditDate = "";
                objPurchaseOrderMaster.LastEditedBy = "";
                objPurchaseOrderMaster.Isdelete = false;
                objPurchaseOrderMaster.DeletedDate = "";
                objPurchaseOrderMaster.DeletedBy = "";
                objPurchaseOrderMaster.IsApproved = 1;
                objPurchaseOrderMaster.NextApprovarId = "";
                objPurchaseOrderMaster.IsLocked = false;
                objPurchaseOrderMaster.BillingTo = ddlDistributor.SelectedItem.Value;
                objPurchaseOrderMaster.ShippingTo = ddlShippingTo.SelectedItem.Value;
            }
            foreach (GridViewRow row in grdLeft.Rows)
            {
                HiddenField lblModelId = (HiddenField)(row.FindControl("lblModelId"));
                TextBox TxtOrderQuantity = (TextBox)(row.FindControl("TxtOrderQuantity"));
                Label lblCP = (Label)(row.FindControl("lblCP"));
                // Quantity is parsed before the zero test, so an empty or non-numeric box throws
                // and aborts the whole save; for example, 3 at a CP of 12.50 gives an OrderValue
                // of 37.50.
                int OrderQuantity = Convert.ToInt32(TxtOrderQuantity.Text);
                decimal CP = Convert.ToDecimal(lblCP.Text);
                decimal OrderValue = OrderQuantity * CP;
                // Only rows whose text is not exactly "0" become detail lines.
                if (TxtOrderQuantity.Text != "0")
                {
                    PurchaseOrderDetail objPurchaseOrderDetail = new PurchaseOrderDetail();
                    if (strCommandName == "Edit")
                    {
                        // Edited lines keep their stored detail id from the row's hidden field and
                        // are tied to the master id kept in session. New lines send 0 for both.
                        HiddenField lblPurchaseOrderDetailsId = (HiddenField)(row.FindControl("lblPurchaseOrderDetailsId"));
                        int PurchaseOrderDetailId = Convert.ToInt32(lblPurchaseOrderDetailsId.Value);
                        objPurchaseOrderDetail.Id = PurchaseOrderDetailId;
                        string intPurchaseOrderMasterId = HttpContext.Current.Session["PurchaseOrderMasterId"].ToString();
                        objPurchaseOrderDetail.PurchaseOrderMasterId = Convert.ToInt32(intPurchaseOrderMasterId);
                    }
                    else
                    {
                        objPurchaseOrderDetail.Id = 0;
                        objPurchaseOrderDetail.PurchaseOrderMasterId = 0;
                    }

                    objPurchaseOrderDetail.ItemId = lblModelId.Value;
                    objPurchaseOrderDetail.OrderQuantity = TxtOrderQuantity.Text;
                    objPurchaseOrderDetail.OrderValue = OrderValue.ToString();

                    objPurchaseOrderMaster.PurchaseOrderDetails.Add(objPurchaseOrderDetail);
                }
            }
            foreach (GridViewRow row in grdRight.Rows)
            {
                HiddenField lblModelId1 = (HiddenField)(row.FindControl("lblModelId"));
                TextBox TxtOrderQuantity = (TextBox)(row.FindControl("TxtOrderQuantity"));
                Label lblCP = (Label)(row.FindControl("lblCP"));
                int OrderQuantity = Convert.ToInt32(TxtOrderQuantity.Text);
                decimal CP = Convert.ToDecimal(lblCP.Text);
                decimal OrderValue = OrderQuantity * CP;
                if (TxtOrderQuantity.Text != "0")
                {
                    PurchaseOrderDetail objPurchaseOrderDetail = new PurchaseOrderDetail();
                    if (strCommandName == "Edit")
                    {
                        HiddenField lblPurchaseOrderDetailsId = (HiddenField)(row.FindControl("lblPurchaseOrderDetailsId"));
                        int PurchaseOrderDetailId = Convert.ToInt32(lblPurchaseOrderDetailsId.Value);
                        objPurchaseOrderDetail.Id = PurchaseOrderDetailId;
                        string intPurchaseOrderMasterId = HttpContext.Current.Session["PurchaseOrderMasterId"].ToString();
                        objPurchaseOrderDetail.PurchaseOrderMasterId = Convert.ToInt32(intPurchaseOrderMasterId);

                    }
                    else
                    {
                        objPurchaseOrderDetail.Id = 0;
                        objPurchaseOrderDetail.PurchaseOrderMasterId = 0;
                    }
                    objPurchaseOrderDetail.ItemId = lblModelId1.Value;
                    objPurchaseOrderDetail.OrderQuantity = TxtOrderQuantity.Text;
                    objPurchaseOrderDetail.OrderValue = OrderValue.ToString();

                    objPurchaseOrderMaster.PurchaseOrderDetails.Add(objPurchaseOrderDetail);
                }
            }
            // With no non-zero quantity nothing is posted, and the user is asked to enter one.
            if (objPurchaseOrderMaster.PurchaseOrderDetails.Count > 0)
            {
                string output = Newtonsoft.Json.JsonConvert.SerializeObject(objPurchaseOrderMaster);
                string apiUrl = strApiUrl + "Distributor/SavePO";
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(apiUrl);
                webRequest.Referer = apiUrl;
                webRequest.ContentType = "application/json";
                webRequest.Method = "POST";
                webRequest.KeepAlive = true;
                // The length is counted in characters. That matches the bytes written because
                // ASCII encoding writes one byte per character and replaces non-ASCII characters
                // with "?".
                webRequest.ContentLength = output.Length;
                if (!string.IsNullOrEmpty(output))
                {
                    using (Stream stream = webRequest.GetRequestStream())
                    using (StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.ASCII))
                    {
                        writer.Write(output);
                    }
                }

                // The response body is read and then ignored. A non-success status throws a
                // WebException, which the outer catch turns into the error message.
                WebResponse webResponse = webRequest.GetResponse();

                using (Stream webStream = webResponse.GetResponseStream() ?? Stream.Null)
                {

                    using (StreamReader responseReader = new StreamReader(webStream))
                    {
                        responseReader.ReadToEnd();
                    }
                }
                // Set before redirecting, the same as the Back button, so the listing page
                // receives it in session on both paths.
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
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderEntry page,  BtnSubmitOrder_Click", ex.Message);
            lblMessage.Text = "Getting error while saving purchase order.";
        }
    }
    /// <summary>
    /// Leaves without saving, marking the session the same way a successful save does.
    /// </summary>
    protected void BtnBack_Click(object sender, EventArgs e)
    {
        Session["isBackClicked"] = true;
        Response.Redirect("PurchaseOrderEntryListing.aspx");
    }
    /// <summary>
    /// Rebinds both grids from the catalogue, which discards any quantities entered, and clears the
    /// scheme labels filled elsewhere on the page.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        FillGridView();
        lblSchemeName.Text = string.Empty;
        lblFromDate.Text = string.Empty;
        lblToDate.Text = string.Empty;
    }
    /// <summary>
    /// FillGridView reads ddlDistributor only for the special login, so for other users this reload
    /// still uses their own distributor.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {

        FillGridView();

    }

    /// <summary>
    /// Reloading also rebinds the shipping list, so the chosen shipping entry is replaced by the
    /// freshly bound items.
    /// </summary>
    protected void ddlShippingTo_SelectedIndexChanged(object sender, EventArgs e)
    {

        FillGridView();

    }
    /// <summary>
    /// Counts how many default subgroups (IsDefault = 1) match the distributor's group and returns
    /// the count as text, so "1" or "0" is expected. On an ODBC error it logs and returns an empty
    /// string.
    /// </summary>
    public string GetShippingTo(string ConnectionString, string strDistributorId)
    {
        string value = string.Empty;
        System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(ConnectionString);
        System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand();
        System.Data.Odbc.OdbcCommand cmdShippingTo = new System.Data.Odbc.OdbcCommand();
        try
        {
            conn.Open();

            cmd.Connection = conn;
            cmd = new System.Data.Odbc.OdbcCommand("select count(*) from SUBGROUPMASTER where Id in (select DISTRIBUTORGROUPID from PDistributor where DistributorId = ?) and IsDefault = 1", conn);
            cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("DistributorId", System.Data.Odbc.OdbcType.VarChar)).Value = strDistributorId;
            value = cmd.ExecuteScalar().ToString();
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("PurchaseOrderEntry, GetShippingTo Function", e.ToString());
        }
        return value;
    }
}
