/*
 * Code-behind for a popup page that shows one customer link, read from CUSTOMERLINK or CUSTOMERLOG
 * using the UniqueID and TableName query values, and lets the user relink it to another customer
 * or reset it. Page_Load checks page access and loads the link row. It also saves the editable
 * values into dtMasterInfo in ViewState and, on first load, fills the suggestion list and the
 * current-customer box. The Update and Delete handlers pass the fields Page_Load reloaded to
 * Update_CustomerLink or Delete_CustomerLink. These write a history row and change the link inside
 * an ODBC transaction, or hand the change to a stored procedure when the CustomerLink_BulkUpdate
 * setting is on. Each path ends with audit entries and a script that refreshes the opener window
 * and closes the popup.
 */
using System;
using System.Data;
using System.Web;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Configuration;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Globalization;


public partial class NewLink : System.Web.UI.Page
{
    /// <summary>
    /// Page controls matched to the markup by ID. CheckBoxList1 is declared as a RadioButtonList,
    /// so it holds one selected suggestion at a time. Update_CustomerLink looks it up, and the
    /// tracked controls, by these IDs through FindControl.
    /// </summary>
    protected UserControl_RedirectToLogin ucId;
    protected Label errLbl;
    protected Label lblCustCode;
    protected ScriptManager ScriptManager1;
    protected Label txtCode;
    protected Label lblCustName;
    protected Label txtName;
    protected Label lblLicenceType;
    protected Label txtLicenceType;
    protected Label lblLicenceNo;
    protected Label txtLicenceNo;
    protected Label lblArea;
    protected Label txtArea;
    protected Label lblPin;
    protected Label txtPinCode;
    protected Label lblAddress;
    protected Label txtAddress;
    protected Label lblFromDate;
    protected TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected TextBox txtInsertDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender3;
    protected Label lblToDate;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected Label lblAutoCustomer;
    protected TextBox txtCustomerCode;
    protected AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender2;
    protected HiddenField hdfCustomerid;
    protected Label lblRemark;
    protected TextBox txtRemark;
    protected Label lblSoundexCustomer;
    protected RadioButtonList CheckBoxList1;
    protected Button btUpdate;
    protected Button btDelete;
    protected Button btCancel;
    protected HtmlForm Form1;

    /// <summary>
    /// Per-request state. ASP.NET builds a new page object for each request, so these fields hold
    /// only what Page_Load sets during the same request. The Update and Delete handlers run after
    /// Page_Load and rely on it having reloaded distId, custCode, custId, the dates and strRemark
    /// from the database.
    /// </summary>
    private string strRemark = string.Empty;
    Addlink link = new Addlink();
    Export exp = new Export();
    OdbcConnection con;
    GenClass genObj = new GenClass();
    string connectionString;
    string strLoginId;
    string custCode;
    string custName;
    string custId;
    string liscType;
    string liscNo;
    string area;
    string distId;
    string PinCode;
    string Address;
    string strCustomer;
    string TableName;
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();
    private string Party;
    private string FromDate;
    private string ToDate;
    private string HasSales;
    private string IsLinkUpdated;
    private string strColumnName;
    private string controlName;
    private string UserId;
    private string LastEditDate;
    private string strOldVal;
    private string strNewVal;
    OdbcCommand cmd;
    System.Data.Odbc.OdbcDataReader dataReader;
    System.Data.Odbc.OdbcDataReader dataReader1;
    /// <summary>
    /// Change-tracking table with one row per tracked column: the database column, the control ID,
    /// the value loaded from the database and the value found at save time. Page_Load fills
    /// OldValue and stores the table in ViewState; Update_CustomerLink reads it back and fills
    /// NewValue.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    private int UniqueID;
    string FilterControlName = String.Empty;
    string FilterControlId = String.Empty;
    string strFromDate = String.Empty;
    string strToDate = String.Empty;
    string strInsertDate = String.Empty;
    string strNewValue = String.Empty;
    string strOldValue = String.Empty;
    string loginUserName = string.Empty;

    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    OdbcConnection conUrl;

    OdbcCommand cm;
    OdbcCommand cmdUrl;

    /// <summary>
    /// Chooses which login page the Page_Load error handler redirects to. Convert.ToBoolean returns
    /// false for a null string, so a missing key selects the HTML login page.
    /// </summary>
    public Boolean IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

    /// <summary>
    /// Set when Page_Load redirects a user who lacks rights to this page. btUpdate_Click and
    /// btDelete_Click check it, so no data change runs during that redirected request.
    /// </summary>
    private bool isAccessDenied;
    /// <summary>
    /// Runs on every request, first load and postbacks alike, before the button click handlers. It
    /// checks access, reads settings and the link row, rebuilds dtMasterInfo, and sets the labels
    /// and date strings that the handlers pass on. Only on first load does it fill the input
    /// controls and the suggestion list.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
        try
        {
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // The request path with every '/' removed is the key matched against
            // CONTROLMASTER.Url. So /NewLink.aspx is looked up as NewLink.aspx, and a path such as
            // /app/NewLink.aspx as appNewLink.aspx.
            string sysUrl = HttpContext.Current.Request.FilePath;
            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }

            // Returns a row only when the user has a CONTROLACCESSRIGHTS entry for the
            // CONTROLMASTER id registered for this URL. The second command only tells whether the
            // URL is registered at all.
            string sqlStr = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(sqlStr, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sysUrl.Replace("/", "");

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sysUrl.Replace("/", "");

            // Access is refused only when the page is registered in CONTROLMASTER and the user has
            // no rights row for it. A page with no CONTROLMASTER row stays open to every logged-in
            // user, because then both queries return null.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // Redirect with false does not end the request. The return below skips the rest of
                // Page_Load, and the page's handlers return at once; CompleteRequest only skips the
                // pipeline events that follow.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            // Reached only when access is allowed; the connection is closed before the rest of the
            // load opens its own connections.
            exp.WriteToLog("CustomerLink.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any exception raised during the access check sends the user to a login page chosen
            // by IsOktaLogin instead of continuing the load.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("CustomerLink.aspx.cs :Page Load ", ex.ToString());
        }

        // Column order matters: the Rows.Add calls below pass values by position as ColumnName,
        // ControlName, OldValue, NewValue, and NewValue starts empty until Update_CustomerLink
        // fills it.
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("ControlName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");
        strLoginId = (string)Session["LoginId"];

        var valueBulkUpdate = String.Empty;
        string strQry1 = "";
        // While the ISPOSTLINKRUNNING setting reads TRUE in any letter case, the Update and Delete
        // buttons are disabled and a message is shown. The rest of the page still loads so the
        // link can be viewed.
        strQry1 = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
        valueBulkUpdate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry1);
        if (valueBulkUpdate.ToUpper() == "TRUE")
        {
            btUpdate.Enabled = false;
            btDelete.Enabled = false;
            errLbl.Text = "Changing Link not allowed, PostLink is Running";
        }

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection();
        con.ConnectionString = connectionString;
        OdbcConnection con1 = new OdbcConnection();
        con1.ConnectionString = connectionString;
        Session["CustLinkPgIndex1"] = Session["CustLinkPgIndex"];
        try
        {
            // A non-numeric UniqueID ends Page_Load here with the error message, before the link
            // is read, so the labels and link fields stay unset for this request.
            UniqueID = Convert.ToInt32(Request.QueryString["UniqueID"].ToString());
        }
        catch (FormatException)
        {
            errLbl.Text = "ERPCODE and ItemCode are mismatched.";
            return;
        }

        // TableName decides which table is read here and written by the save and delete methods;
        // the code handles CUSTOMERLINK and CUSTOMERLOG.
        TableName = Request.QueryString["TableName"].ToString();
        FilterControlId = Request.QueryString["FilterControlId"].ToString();
        strQry1 = "select Name from settings where id='LinkFilter'";
        FilterControlName = genObj.ReturnScaler(connectionString, strQry1);
        // The filter narrows the customer autocomplete. An id containing 'Select' clears the
        // context key. Otherwise the key is the LinkFilter setting and the id joined by a colon,
        // so a setting Region with id 12 gives Region:12.
        if (FilterControlId.Contains("Select"))
        {
            FilterControlId = "";
            aceCname.ContextKey = "";
        }
        else
        {
            aceCname.ContextKey = FilterControlName + ":" + FilterControlId;
        }

        try
        {
            con.Open();
            // The user's display name from USERMASTER is kept in loginUserName for the EditedBy
            // value that Update_CustomerLink writes to DistMasterMappingRequestCustomer. A failed
            // lookup is only logged and leaves it empty.
            string query = "SELECT name FROM USERMASTER WHERE id = ?";
            using (OdbcCommand command = new OdbcCommand(query, con))
            {
                command.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;

                object result = command.ExecuteScalar();

                if (result != null)
                {
                    loginUserName = result.ToString();
                }
            }
            con.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());
        }

        {
            // A separate connection for the remark lookup, which runs while dataReader is still
            // open on con.
            OdbcConnection conForRef = new OdbcConnection();
            conForRef.ConnectionString = connectionString;
            try
            {

                con.Open();
                con1.Open();

                cmd = new OdbcCommand();
                cmd.Connection = con;
                // CustomerLink_BulkUpdate is read as a flag. A trimmed '1' is true and '0' false.
                // Other text goes through bool.TryParse, so 'True' or 'false' work in any case,
                // and anything else, null or empty stays false. Update_CustomerLink and
                // Delete_CustomerLink parse the setting the same way.
                string rawValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'CustomerLink_BulkUpdate'");

                bool strItemLinkBulkUpdates = false;

                if (!string.IsNullOrEmpty(rawValue))
                {
                    rawValue = rawValue.Trim();

                    if (rawValue == "1")
                    {
                        strItemLinkBulkUpdates = true;
                    }
                    else if (rawValue == "0")
                    {
                        strItemLinkBulkUpdates = false;
                    }
                    else
                    {
                        bool.TryParse(rawValue, out strItemLinkBulkUpdates);
                    }
                }

                // With bulk mode on, the CUSTOMERLINK row is read with its FromDate column
                // whatever TableName says. Otherwise TableName picks the table, and CUSTOMERLINK's
                // InsertDate and CUSTOMERLOG's LicenceNumber are aliased so the reader below finds
                // the same column names. Any other TableName leaves the command with no text, so
                // ExecuteReader throws into the outer catch.
                if (strItemLinkBulkUpdates)
                {
                    cmd.CommandText = "SELECT DistributorId, Code, Name, CUSTOMERLINK.LicenceType, CUSTOMERLINK.LicenceNo, TargetId, Area, CUSTOMERLINK.Pincode, CUSTOMERLINK.Address, FromDate, ToDate, HasSales,IsLinkUpdated,CUSTOMERLINK.UserId,CUSTOMERLINK.LastEditDate FROM CUSTOMERLINK,PCUSTOMER WHERE CUSTOMERID = TARGETID AND CUSTOMERLINK.ID = ?";
                    cmd.Parameters.Add(new OdbcParameter("CUSTOMERLINK.ID", OdbcType.Numeric)).Value = UniqueID;
                }
                else if (TableName == "CUSTOMERLINK")
                {
                    cmd.CommandText = "SELECT DistributorId, Code, Name, CUSTOMERLINK.LicenceType, CUSTOMERLINK.LicenceNo, TargetId, Area, CUSTOMERLINK.Pincode, CUSTOMERLINK.Address, CustomerLink.InsertDate as FromDate, ToDate, HasSales,IsLinkUpdated,CUSTOMERLINK.UserId,CUSTOMERLINK.LastEditDate FROM CUSTOMERLINK,PCUSTOMER WHERE CUSTOMERID = TARGETID AND CUSTOMERLINK.ID = ?";
                    cmd.Parameters.Add(new OdbcParameter("CUSTOMERLINK.ID", OdbcType.Numeric)).Value = UniqueID;
                }
                else if (TableName == "CUSTOMERLOG")
                {
                    cmd.CommandText = "SELECT DistributorId, Code, Name, CUSTOMERLOG.LicenceType, CUSTOMERLOG.LicenceNumber as LicenceNo, TargetId, Area, CUSTOMERLOG.Pincode, CUSTOMERLOG.Address, CUSTOMERLOG.FromDate, CUSTOMERLOG.ToDate,HasSales,IsLinkUpdated,CUSTOMERLOG.UserId,CUSTOMERLOG.LastEditDate FROM CUSTOMERLOG, PCUSTOMER WHERE CUSTOMERID = TARGETID AND CUSTOMERLOG.ID = ?";
                    cmd.Parameters.Add(new OdbcParameter("CUSTOMERLOG.ID", OdbcType.Numeric)).Value = UniqueID;
                }


                dataReader = cmd.ExecuteReader();
                exp.WriteToLog("Query on page Load -- >", strQry1);
                exp.WriteToLog("UniqueID on page Load -- >", UniqueID.ToString());
                // Without a matching row nothing below runs, and the page shows empty labels and
                // fields.
                if (dataReader.Read())
                {
                    OdbcCommand remarkCommand = new OdbcCommand();
                    conForRef.Open();
                    remarkCommand.Connection = conForRef;
                    remarkCommand.CommandText = "Select Remarks from CustomerLinkRemark where CustomerLinkId = ?";
                    remarkCommand.Parameters.Add(new OdbcParameter("CustomerLinkId", OdbcType.Numeric)).Value = UniqueID;


                    dataReader1 = remarkCommand.ExecuteReader();
                    // Only the first CustomerLinkRemark row for the link is used; with none,
                    // strRemark stays empty.
                    if (dataReader1.Read())
                    {
                        strRemark = dataReader1["Remarks"].ToString();
                    }

                    distId = dataReader["DistributorId"].ToString();
                    custCode = dataReader["Code"].ToString();
                    custName = dataReader["Name"].ToString();
                    liscType = dataReader["LicenceType"].ToString();
                    liscNo = dataReader["LicenceNo"].ToString();
                    custId = dataReader["TargetId"].ToString();
                    area = dataReader["Area"].ToString();
                    PinCode = dataReader["PinCode"].ToString();
                    Address = dataReader["Address"].ToString();
                    FromDate = dataReader["FromDate"].ToString();
                    ToDate = dataReader["ToDate"].ToString();
                    HasSales = dataReader["HasSales"].ToString();
                    IsLinkUpdated = dataReader["IsLinkUpdated"].ToString();
                    UserId = dataReader["UserId"].ToString();
                    LastEditDate = dataReader["LastEditDate"].ToString();
                    // The reader is closed here because later commands in this method reuse con.
                    dataReader.Close();

                    // Each row records a value as loaded. Empty values are not tracked, so a date
                    // or remark that was blank in the database never appears as a change in the
                    // audit text.
                    if (!string.IsNullOrEmpty(custId))
                    {
                        dtMasterInfo.Rows.Add("TargetId", "hdfCustomerid", custId, "");
                    }

                    if (TableName == "CUSTOMERLOG" || TableName == "CUSTOMERLINK")
                    {
                        lblToDate.Visible = true;
                        txtToDate.Visible = true;
                        txtFromDate.Visible = true;
                        txtInsertDate.Visible = false;

                        if (!string.IsNullOrEmpty(FromDate))
                        {
                            dtMasterInfo.Rows.Add("FromDate", "txtFromDate", FromDate, "");
                        }

                        if (!string.IsNullOrEmpty(ToDate))
                        {
                            dtMasterInfo.Rows.Add("ToDate", "txtToDate", ToDate, "");
                        }
                    }

                    if (!string.IsNullOrEmpty(strRemark))
                    {
                        dtMasterInfo.Rows.Add("Remark", "txtRemark", strRemark, "");
                    }

                    // Rewritten on every load, postbacks included. Update_CustomerLink therefore
                    // compares against what the database held when the button was clicked, not
                    // when the page first opened.
                    this.ViewState["dtMasterInfo"] = dtMasterInfo;
                    txtCode.Text = custCode;
                    txtName.Text = custName;
                    txtArea.Text = area;
                    txtLicenceNo.Text = liscNo;
                    txtLicenceType.Text = liscType;
                    txtPinCode.Text = PinCode;
                    txtAddress.Text = Address;

                    // On a postback these read the posted text box values, which is how the dates
                    // the user typed reach btUpdate_Click. On first load the boxes are still empty
                    // here, because they are filled further down. If either date box has text and
                    // the to-date is blank, strToDate becomes today's date as yyyy-MM-dd.
                    strInsertDate = txtInsertDate.Text;
                    if (!string.IsNullOrEmpty(txtFromDate.Text) || !string.IsNullOrEmpty(txtToDate.Text))
                    {
                        strFromDate = txtFromDate.Text;
                        strToDate = (txtToDate.Text == "") ? strToDate = DateTime.Now.ToString("yyyy-MM-dd") : txtToDate.Text;
                    }

                    strCustomer = genObj.getLabelName("PARTY");

                    // The PARTY label loses its last two characters before ' Code :' or ' Name :'
                    // is added, so a label of 'Party :' gives 'Party Code :' and 'Party Name :'.
                    lblCustCode.Text = strCustomer.Substring(0, strCustomer.Length - 2) + " Code :";
                    lblCustName.Text = strCustomer.Substring(0, strCustomer.Length - 2) + " Name :";
                    lblSoundexCustomer.Text = strCustomer;
                    lblAutoCustomer.Text = strCustomer;
                    lblLicenceType.Text = genObj.getLabelName("LICENCETYPE");
                    lblLicenceNo.Text = genObj.getLabelName("LICENCENO");
                    lblArea.Text = genObj.getLabelName("AREA");

                    // Session copy of the link before any change. The Update and Delete handlers
                    // append the after-values to it for the audit log written through areaObj.
                    Session["valuesBeforeOperation"] = "BEFORE CHANGES IN CUSTOMERLINK Record with Distributorid=" + distId + ", CustCode=" + custCode + ", CustomerName=" + custName + ", CustomerId=" + custId + ",LicenceType=" + liscType + ", Licence No=" + liscNo + ", Area=" + area + ", PinCode=" + PinCode + ", Address=" + Address + ",Remark=" + strRemark;

                    // Controls are filled only on first load, so a postback keeps what the user
                    // typed or picked.
                    if (!IsPostBack)
                    {
                        txtInsertDate.Text = FromDate;
                        txtFromDate.Text = FromDate;
                        txtToDate.Text = ToDate;
                        txtRemark.Text = strRemark;

                        // Top_Suggestions holds comma-separated id|confidence pairs. When it is
                        // empty or null the suggestion list stays empty.
                        string sqlSuggestion = "SELECT Top_Suggestions FROM Customerlink WHERE ID = ?";

                        if (con.State == ConnectionState.Closed || con.State == ConnectionState.Broken)
                        {
                            con.Open();
                        }
                        cmd = new OdbcCommand(sqlSuggestion, con);
                        cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = UniqueID;
                        string topSuggestions = Convert.ToString(cmd.ExecuteScalar());
                        if (!string.IsNullOrEmpty(topSuggestions))
                        {
                            sqlSuggestion = "select targetid from CUSTOMERLINK where Id =  ?";
                            if (con.State == ConnectionState.Closed || con.State == ConnectionState.Broken)
                            {
                                con.Open();
                            }

                            OdbcCommand custIdCmd = new OdbcCommand(sqlSuggestion, con);
                            custIdCmd.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = UniqueID;

                            custIdCmd.ExecuteScalar();

                            // Each pair is split on '|'. For '101|87.5,202|60' the ids are 101 and
                            // 202 and the confidences 87.5 and 60. A pair with no '|', or with a
                            // number that fails to parse, gets confidence 0. The lambda fills the
                            // two lists as a side effect and returns one '(?, ?)' per pair.
                            string[] suggestionsArray = topSuggestions.Split(',');
                            List<string> suggestionIds = new List<string>();
                            List<double> suggestionConfidences = new List<double>();
                            var formattedValues = suggestionsArray.Select(x =>
                            {
                                var parts = x.Split('|');
                                string aiId = parts[0].Trim();
                                string confidenceLevel = parts.Length > 1 ? parts[1].Trim() : "0";
                                double confidence;
                                double.TryParse(confidenceLevel, NumberStyles.Float, CultureInfo.InvariantCulture, out confidence);
                                suggestionIds.Add(aiId);
                                suggestionConfidences.Add(confidence);
                                return "(?, ?)";
                            });


                            // Select is lazy, so the two lists are filled only now, while
                            // string.Join enumerates it; the example yields '(?, ?),(?, ?)'.
                            // Enumerating formattedValues a second time would add every pair to
                            // the lists again.
                            string valuesClause = string.Join(",", formattedValues);

                            // Turns the pairs into an inline table and joins it to CustomerLink
                            // and PCUSTOMER by numeric customer id, dropping suggested ids that no
                            // link targets. Several links can point to one customer, so ROW_NUMBER
                            // per suggested id keeps one row each. Rows return highest confidence
                            // first, with text 'party - area - type - number | 87.5%' and the
                            // customer id.
                            string sqlForCheck = $@"
        WITH AISuggestions AS (
            SELECT v.AiId, v.SuggestionConfidence
            FROM (VALUES {valuesClause}) AS v(AiId, SuggestionConfidence)
        ),
        CTE AS (
            SELECT 
                RTRIM(P.party) + ' - ' + ISNULL(P.area,'') + ' - ' + ISNULL(P.licencetype,'') + ' - ' + ISNULL(P.licenceno,'')
        + ' | ' + CAST(A.SuggestionConfidence AS VARCHAR(50)) + '%' AS Details,
                C.TargetId AS ID,
                A.SuggestionConfidence AS ConfidenceLevel,
                ROW_NUMBER() OVER (PARTITION BY A.AiId ORDER BY A.SuggestionConfidence DESC) AS RN
            FROM CustomerLink C
            INNER JOIN PCUSTOMER P ON C.TargetId = P.customerid
            INNER JOIN AISuggestions A ON CAST(P.customerid AS INT) = CAST(A.AiId AS INT)
            
        )
        SELECT Details, ID, ConfidenceLevel FROM CTE WHERE RN = 1 ORDER BY ConfidenceLevel DESC";

                            cmd = new OdbcCommand(sqlForCheck, con);
                            // ODBC binds '?' markers by position, not by name. So the parameters
                            // are added as id then confidence for each pair, in the same order the
                            // placeholders were generated.
                            for (int s = 0; s < suggestionIds.Count; s++)
                            {
                                cmd.Parameters.Add(new OdbcParameter("AiId" + s, OdbcType.VarChar)).Value = suggestionIds[s];
                                cmd.Parameters.Add(new OdbcParameter("SuggestionConfidence" + s, OdbcType.Double)).Value = suggestionConfidences[s];
                            }
                            OdbcDataAdapter adapter = new OdbcDataAdapter(cmd);
                            DataTable dt = new DataTable();
                            adapter.Fill(dt);
                            // The list shows Details and carries the customer id as each item's
                            // value, which btUpdate_Click reads as SelectedValue.
                            CheckBoxList1.DataSource = dt;
                            CheckBoxList1.DataTextField = "Details";
                            CheckBoxList1.DataValueField = "id";
                            CheckBoxList1.DataBind();
                        }

                        Session["CustId"] = custId;
                        if (custId != null && custId != "")
                        {
                            // The hidden field starts with the current target id. It is the
                            // tracked TargetId control, and btUpdate_Click falls back to it when
                            // no suggestion is picked.
                            hdfCustomerid.Value = custId;

                            OdbcCommand cmdCustomer = new OdbcCommand();
                            cmdCustomer.Connection = con1;

                            {
                                try
                                {
                                    string SearchCmd1 = string.Empty;
                                    string sqlufp = string.Empty;
                                    string targetId = string.Empty;
                                    string top_suggestions = string.Empty;
                                    string targetId_ai = string.Empty;

                                    bool toggleState = false;

                                    // The session value rbnbtnTypeValue must be exactly the string
                                    // 'true' to select the first query; null or any other text
                                    // selects the second.
                                    if (Session["rbnbtnTypeValue"] != null)
                                    {
                                        toggleState = Convert.ToString(Session["rbnbtnTypeValue"]) == "true";
                                    }

                                    SearchCmd1 = "select targetid,targetId_ai, Top_Suggestions  from CustomerLink where Id =  ?";
                                    cmdCustomer = new OdbcCommand(SearchCmd1, con);
                                    cmdCustomer.Parameters.Add(new OdbcParameter("UniqueId", OdbcType.VarChar)).Value = UniqueID;

                                    using (OdbcDataReader reader = cmdCustomer.ExecuteReader())
                                    {
                                        if (reader.Read())
                                        {
                                            targetId = reader["TargetId"] != DBNull.Value ? Convert.ToString(reader["TargetId"]) : string.Empty;
                                            targetId_ai = reader["targetId_ai"] != DBNull.Value ? Convert.ToString(reader["targetId_ai"]) : string.Empty;
                                            top_suggestions = reader["Top_Suggestions"] != DBNull.Value ? Convert.ToString(reader["Top_Suggestions"]) : string.Empty;
                                        }
                                    }

                                    // Both queries return the customer display text: the party
                                    // name, with ' (CLOSED)' when inactive, then area, licence
                                    // type and licence number. The first looks up by the link's
                                    // TargetId and this link's Id. The second uses targetId_ai and
                                    // skips parties whose trimmed name contains newparty.
                                    if (toggleState)
                                    {
                                        sqlufp = "SELECT DISTINCT LTRIM(RTRIM(CASE WHEN P.isActive = 1 " +
                                                 "THEN RTRIM(P.Party) " +
                                                 "     ELSE RTRIM(P.Party) + ' (CLOSED)' " +
                                                 "END + ' ' + ISNULL(P.Area,'') + ' ' + ISNULL(P.LicenceType,'') + ' ' + ISNULL(P.LicenceNo,'')))  " +
                                                 "AS Name FROM CustomerLink C INNER JOIN PCUSTOMER P ON C.TargetId = CAST(P.CustomerId AS  Varchar(50))  " +
                                                 "WHERE P.CustomerId = ? AND C.Id = ? ";
                                    }
                                    else
                                    {
                                        sqlufp = "SELECT DISTINCT LTRIM(RTRIM(CASE WHEN P.isActive = 1 " +
                                                 "THEN RTRIM(P.Party) " +
                                                 "     ELSE RTRIM(P.Party) + ' (CLOSED)' " +
                                                 "END + ' ' + ISNULL(P.Area,'') + ' ' + ISNULL(P.LicenceType,'') + ' ' + ISNULL(P.LicenceNo,'')))  " +
                                                 "AS Name FROM CustomerLink C INNER JOIN PCUSTOMER P ON C.TargetId = CAST(P.CustomerId AS  Varchar(50))  " +
                                                 "WHERE C.TargetId = ?  AND LTRIM(RTRIM(P.Party)) NOT LIKE '%newparty%'";
                                    }

                                    cmdCustomer = new OdbcCommand(sqlufp, con);

                                    if (toggleState)
                                    {
                                        cmdCustomer.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = targetId;
                                        cmdCustomer.Parameters.Add(new OdbcParameter("UniqueId", OdbcType.VarChar)).Value = UniqueID;
                                    }
                                    else
                                    {
                                        // targetId_ai is left-padded with zeros to 15 characters
                                        // before it is compared with C.TargetId, so 4521 is sent
                                        // as 000000000004521 and an empty value as fifteen zeros.
                                        var paddedTargetId = targetId_ai.ToString().PadLeft(15, '0');

                                        OdbcParameter param = new OdbcParameter("TargetId", OdbcType.VarChar, 15)
                                        {
                                            Value = paddedTargetId
                                        };
                                        cmdCustomer.Parameters.Add(param);

                                    }

                                    cmdCustomer.CommandText = sqlufp;
                                    // Only the first row's text is shown, and no row gives an
                                    // empty box. Errors in this block are logged, and the rest of
                                    // the page still renders.
                                    txtCustomerCode.Text = Convert.ToString(cmdCustomer.ExecuteScalar());
                                }
                                catch (Exception ex)
                                {
                                    exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());
                                }
                                finally
                                {
                                    if (con.State == ConnectionState.Open)
                                        con.Close();
                                    if (con1.State == ConnectionState.Open)
                                        con1.Close();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                    con.Close();
                if (con1.State == ConnectionState.Open)
                    con1.Close();
                if (conForRef.State == ConnectionState.Open)
                    conForRef.Close();
            }
        }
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
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Writes a script that closes the browser window. Response.Write sends it ahead of the page
    /// markup, and the page still renders after it.
    /// </summary>
    private void Close()
    {
        string script = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(script);
    }

    /// <summary>
    /// Picks the new customer id: the selected suggestion if there is one, otherwise the hidden
    /// field. With neither, nothing is saved and no closing script is written. The CustomerId query
    /// value is passed on as the old target id.
    /// </summary>
    private void btUpdate_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        strOldVal = "";
        strNewVal = "";
        String PageName = Request.QueryString["PageName"];
        string customerId = Request.QueryString["CustomerId"];
        string protalCustomerId = CheckBoxList1.SelectedValue.ToString();
        if (protalCustomerId != "")
        {
            // These locals hide the fields of the same name and take the label text, which
            // Page_Load set from the database in this request.
            string liscNo = txtLicenceNo.Text;
            string liscType = txtLicenceType.Text;
            if (custName == "")
            {
                custName = txtName.Text;
            }
            // An OdbcException inside Update_CustomerLink is caught there, so this audit entry and
            // the closing script still run after a rolled-back update.
            Update_CustomerLink(distId, custCode, protalCustomerId, liscNo, liscType, custName, PinCode, Address, connectionString, customerId, TableName, UniqueID, strLoginId, strFromDate, strToDate, strInsertDate, strRemark);
            valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER Distributorid=" + distId + ", CustCode=" + custCode + ", CustomerName=" + custName + ", CustomerId=" + protalCustomerId + ", LicenceType=" + liscType + ", Licence No=" + liscNo + ", Area=" + area + ", PinCode=" + PinCode + ", Address=" + Address + ", Remark=" + strRemark;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            // The opener is refreshed by clicking its btnGo button when the caller is
            // DistMasterMapping.aspx, or btnSelectedRecord otherwise; the popup then closes
            // itself.
            if (PageName == "DistMasterMapping.aspx")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
            }
            else
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }


        }
        else if (hdfCustomerid.Value != "")
        {
            protalCustomerId = hdfCustomerid.Value;
            string liscNo = txtLicenceNo.Text;
            string liscType = txtLicenceType.Text;
            if (custName == "")
            {
                custName = txtName.Text;
            }
            Update_CustomerLink(distId, custCode, protalCustomerId, liscNo, liscType, custName, PinCode, Address, connectionString, customerId, TableName, UniqueID, strLoginId, strFromDate, strToDate, strInsertDate, strRemark);
            // This path records the autocomplete box text as the customer name, not the name
            // label.
            valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER updated Record From Distributorid=" + distId + ",CustCode=" + custCode + ",CustomerName=" + txtCustomerCode.Text + ",CustomerId=" + protalCustomerId + ",LicenceType=" + liscType + ",Licence No=" + liscNo + ",Area=" + area + ",PinCode=" + PinCode + ",Address=" + Address + " ,Remark=" + strRemark;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            if (PageName == "DistMasterMapping.aspx")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
            }
            else
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
    }

    /// <summary>
    /// Relinks the row to custId. Reads run before the transaction opens; the history, link and
    /// remark writes then share oTrans and commit together. FromDate and ToDate here are the
    /// parameters, fed from strFromDate and strToDate, not the fields of the same name.
    /// </summary>
    public void Update_CustomerLink(string distId, string custCode, string custId, string licNo, string licTyp, string custName, string PinCode, string Address, string connectionString, string OldTargetId, string TableName, int UniqueID, string strLoginId, string FromDate, string ToDate, string insrtdate, string remark)
    {
        WriteToSelsalixAuditLog("Log in into " + TableName + " update.");
        // Taken from ViewState as Page_Load stored it earlier in this same request.
        dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
        // ErrorLocation and ErrorPosition are session breadcrumbs updated as the method advances,
        // so the last step reached remains in session after a failure.
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Update_CustomerLink Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcTransaction oTrans = null;
        string sql = "";
        OdbcConnection con = null;
        OdbcCommand cmd = null;
        int rowCount = 0;
        int CountRemarkRow = 0;
        con = new OdbcConnection(connectionString);
        string test = string.Empty;
        string Party = string.Empty;
        var strQa = (DataTable)Session["SharedDataTable"];
        var pageName = Request.QueryString["PageName"];
        try
        {
            con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
             // The new customer's party name is read for the name column of the
             // DistMasterMappingRequestCustomer update further down.
             test = "select party from PCustomer where CustomerId=?";
             OdbcCommand partyCmd = new OdbcCommand(test, con);
             partyCmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = custId;
             Party = partyCmd.ExecuteScalar().ToString();
            if (TableName == "CUSTOMERLINK")
            {
                // rowCount counts links with this code and distributor in the chosen table. Zero
                // makes the method skip the link and remark changes and set an error message
                // instead.
                sql = "select count(*) from customerlink where code=? and distributorid=?";
                cmd = new OdbcCommand(sql, con);
                cmd.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = custCode;
                cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                rowCount = (int)cmd.ExecuteScalar();
            }
            if (TableName == "CUSTOMERLOG")
            {
                sql = "select count(*) from customerlog where code=? and distributorid=?";
                cmd = new OdbcCommand(sql, con);
                cmd.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = custCode;
                cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                rowCount = (int)cmd.ExecuteScalar();
            }
            // The count decides below whether the remark is inserted or updated.
            sql = "select count(*) from customerLinkRemark where CustomerLinkId=?";
            cmd = new OdbcCommand(sql, con);
            cmd.Parameters.Add(new OdbcParameter("CustomerLinkId", OdbcType.VarChar)).Value = UniqueID;
            CountRemarkRow = (int)cmd.ExecuteScalar();

            // Check for existence of CustomerLinkRemark table.
            sql = "SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'CustomerLinkRemark'";
            cmd = new OdbcCommand(sql, con);
            int tableExists = (int)cmd.ExecuteScalar();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
            // The transaction starts after the reads. Every later command on con is created with
            // oTrans, because ADO.NET rejects commands without it while a transaction is pending
            // on the connection.
            oTrans = con.BeginTransaction();
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

            int i;
            // Fills NewValue for each tracked control. For the hidden TargetId field a changed
            // value wins. If it is unchanged a picked suggestion is used, so old 500, hidden 500
            // and suggestion 812 give 812. A TextBox gives its text and a DropDownList its
            // selected value. A control not found leaves NewValue empty.
            for (i = 0; i < dtMasterInfo.Rows.Count; i++)
            {
                strColumnName = dtMasterInfo.Rows[i]["ColumnName"].ToString();
                controlName = dtMasterInfo.Rows[i]["ControlName"].ToString();

                Control ctrl = this.FindControl(controlName);

                if (ctrl != null)
                {
                    if (ctrl is HiddenField)
                    {
                        HiddenField hiddenField = (HiddenField)ctrl;

                        if (dtMasterInfo.Rows[i]["OldValue"].ToString() != hiddenField.Value)
                        {
                            dtMasterInfo.Rows[i]["NewValue"] = hiddenField.Value;
                        }
                        else
                        {
                            Control ctrl2 = this.FindControl("CheckBoxList1");

                            if (ctrl2 is RadioButtonList)
                            {
                                RadioButtonList rdblaccno = (RadioButtonList)ctrl2;
                                if (!string.IsNullOrEmpty(rdblaccno.SelectedValue))
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = rdblaccno.SelectedValue;
                                }
                                else
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = hiddenField.Value;
                                }
                            }
                        }
                    }
                    else if (ctrl is TextBox)
                    {
                        TextBox textBox = (TextBox)ctrl;
                        dtMasterInfo.Rows[i]["NewValue"] = textBox.Text;
                    }
                    else if (ctrl is DropDownList)
                    {
                        DropDownList dropDownList = (DropDownList)ctrl;
                        dtMasterInfo.Rows[i]["NewValue"] = dropDownList.SelectedValue;
                    }
                }
            }

            // Logging changes.
            for (i = 0; i < dtMasterInfo.Rows.Count; i++)
            {
                var oldVal = dtMasterInfo.Rows[i]["OldValue"].ToString();
                var newVal = dtMasterInfo.Rows[i]["NewValue"].ToString();
                if (oldVal != newVal)
                {
                    strOldValue += dtMasterInfo.Rows[i]["ColumnName"].ToString() + ":" + oldVal + ";";
                    strNewValue += dtMasterInfo.Rows[i]["ColumnName"].ToString() + ":" + newVal + ";";
                }
            }
            if (!String.IsNullOrEmpty(strOldValue))
            {
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                strOldVal = TableName + "_U_[" + strOldValue + "]";
            }
            if (!String.IsNullOrEmpty(strNewValue))
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewVal = TableName + "_U_[" + strNewValue + "]";
            }


            // Copies the row as it is now into customerLinkHistory before changing it, inside the
            // transaction, so a rollback removes the copy too. For CUSTOMERLINK the InsertDate is
            // stored as FromDate and ToDate as null.
            if (TableName == "CUSTOMERLINK")
            {
                sql = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLink',InsertDate,null,getdate() from customerlink where id= ?";
                cmd = new OdbcCommand(sql, con, oTrans);
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = UniqueID;
                cmd.ExecuteNonQuery();

            }
            else if (TableName == "CUSTOMERLOG")
            {
                sql = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLog',FromDate,ToDate,getdate() from customerlog where id= ?";
                cmd = new OdbcCommand(sql, con, oTrans);
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = UniqueID;
                cmd.ExecuteNonQuery();
            }

            HttpContext.Current.Session["ErrorPosition"] = "After Insert customerLinkHistory";

            // A missing link still commits the history insert above; only the error message is
            // set.
            if (rowCount == 0)
            {
                sql = string.Empty;
                sql = "select Distributor from PDistributor where Distributorid= ?";
                cmd = new OdbcCommand(sql, con, oTrans);
                cmd.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.Int)).Value = distId;
                string tCustDist = Convert.ToString(cmd.ExecuteScalar());

                cmd = new OdbcCommand(sql, con, oTrans);
                cmd.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.Int)).Value = distId;
                cmd.ExecuteNonQuery();
                errLbl.Text = "Record not found in retailer link table of Distributor = '" + tCustDist + "' and Code = '" + custCode + "'";
            }
            else
            {
                // Fetch setting value from database
                string rawBulkUpdate = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'CustomerLink_BulkUpdate'");
                // UniqueID and TableName are read again from the query string and replace the
                // values passed in.
                UniqueID = Convert.ToInt32(Request.QueryString["UniqueID"].ToString());
                // Normalize and parse to bool
                bool strItemLinkBulk = false;

                if (!string.IsNullOrEmpty(rawBulkUpdate))
                {
                    rawBulkUpdate = rawBulkUpdate.Trim();

                    if (rawBulkUpdate == "1")
                    {
                        strItemLinkBulk = true;
                    }
                    else if (rawBulkUpdate == "0")
                    {
                        strItemLinkBulk = false;
                    }
                    else
                    {
                        bool.TryParse(rawBulkUpdate, out strItemLinkBulk); // Handles "True", "False", etc.
                    }
                }

                TableName = Request.QueryString["TableName"].ToString();
                // Check setting value
                exp.WriteToLog("Value of strItemLinkBulkUpdate:", strItemLinkBulk.ToString());
                // Bulk mode hands the change to a stored procedure on a separate SqlClient
                // connection, outside oTrans. A later rollback does not undo it. Its own failures
                // are logged and roll back oTrans, skipping the remark write and commit below.
                if (strItemLinkBulk)
                {
                    string systemIPAddress = HttpContext.Current.Request.UserHostAddress;
                    exp.WriteToLog("System IP:", systemIPAddress);
                    try
                    {
                        // The table-valued parameter carries one row for this link with IsDelete
                        // 0. Its columns map to dbo.table_IMP_BulkUpdate_CustomerLink by position,
                        // so their order must follow that type. The remark sent is the one
                        // Page_Load loaded, not the text box.
                        DataTable dt = new DataTable();
                        dt.Columns.Add("DistributorId", typeof(string));
                        dt.Columns.Add("Code", typeof(string));
                        dt.Columns.Add("TargetId", typeof(string));
                        dt.Columns.Add("GroupId", typeof(string));
                        dt.Columns.Add("SubGroupId", typeof(string));
                        dt.Columns.Add("UniqueId", typeof(decimal));
                        dt.Columns.Add("TableName", typeof(string));
                        dt.Columns.Add("FromDate", typeof(string));
                        dt.Columns.Add("ToDate", typeof(string));
                        dt.Columns.Add("Remark", typeof(string));
                        dt.Columns.Add("IsDelete", typeof(string));

                        DataRow row = dt.NewRow();
                        row["DistributorId"] = distId;
                        row["Code"] = custCode;
                        row["TargetId"] = custId;
                        row["GroupId"] = string.Empty;
                        row["SubGroupId"] = string.Empty;
                        row["UniqueId"] = UniqueID;
                        row["TableName"] = TableName;
                        row["FromDate"] = FromDate;
                        row["ToDate"] = ToDate;
                        row["Remark"] = strRemark;
                        row["IsDelete"] = "0";
                        dt.Rows.Add(row);
                        dt.AcceptChanges();

                        string bulkConString = ConfigurationManager.AppSettings["SqlConnectionString"];
                        using (SqlConnection SqlConn = new SqlConnection(bulkConString))
                        {
                            SqlConn.Open();
                            using (SqlCommand sqlStp = new SqlCommand("[dbo].[PrIMP_BulkUpdate_CustomerLink]", SqlConn))
                            {
                                sqlStp.CommandType = CommandType.StoredProcedure;
                                sqlStp.CommandTimeout = 300;
                                // Add parameters
                                SqlParameter dataParam = new SqlParameter
                                {
                                    ParameterName = "@Data",
                                    SqlDbType = SqlDbType.Structured,
                                    TypeName = "dbo.table_IMP_BulkUpdate_CustomerLink",
                                    Value = dt
                                };
                                sqlStp.Parameters.Add(dataParam);


                                sqlStp.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar, 15)).Value = (string)Session["LoginId"];
                                sqlStp.Parameters.Add(new SqlParameter("@UpdatedThrough", SqlDbType.VarChar, 30)).Value = "CustomerLink";
                                sqlStp.Parameters.Add(new SqlParameter("@SystemIP", SqlDbType.VarChar, 50)).Value = systemIPAddress;

                                // Execute and log
                                sqlStp.ExecuteNonQuery();
                                exp.WriteToLog("Parameter added for @Data", dt.Rows.Count.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("", ex.ToString());
                        WriteToSelsalixAuditLog("", distId + ":" + custCode, strOldVal, strNewVal, "Update_Error");
                        WriteToSelsalixAuditLog("Log out for " + TableName + " with Error.");
                        oTrans.Rollback();
                        return;
                    }
                }
                else
                {
                    // A DistMasterMapping.aspx request takes this branch even when TableName is
                    // CUSTOMERLOG, because the page check is part of the first condition. The
                    // update sets IsLinkUpdated and stamps InsertDate and LastEditDate with the
                    // server time.
                    if (TableName == "CUSTOMERLINK" || pageName == "DistMasterMapping.aspx")
                    {
                        exp.WriteToLog("Before Execution TargetId ---->", custId.ToString());
                        exp.WriteToLog("Before Execution OldTargetId ---->", OldTargetId.ToString());
                        exp.WriteToLog("Before Execution IsLinkUpdated ---->", "true");
                        exp.WriteToLog("Before Execution UserId ---->", strLoginId.ToString());
                        exp.WriteToLog("Before Execution InsertDate ---->", insrtdate.ToString());
                        sql = "update customerlink set TargetId=?,OldTargetId=?,IsLinkUpdated=?,UserId=?, InsertDate = getdate() ,LastEditDate=getdate() where ID = ?";
                        cmd = new OdbcCommand(sql, con, oTrans);
                        cmd.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = custId;
                        cmd.Parameters.Add(new OdbcParameter("OldTargetId", OdbcType.VarChar)).Value = OldTargetId;
                        cmd.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = true;
                        cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                        cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = UniqueID;
                        exp.WriteToLog("TargetId ---->", custId.ToString());
                        exp.WriteToLog("OldTargetId ---->", OldTargetId.ToString());
                        exp.WriteToLog("IsLinkUpdated ---->", "true");
                        exp.WriteToLog("UserId ---->", strLoginId.ToString());
                        exp.WriteToLog("InsertDate ---->", insrtdate.ToString());
                        cmd.ExecuteNonQuery();

                        if (pageName == "DistMasterMapping.aspx")
                        {
                            // EditedBy is the user name and login id joined by '|'. This update
                            // runs on the page's own connection, outside oTrans, so a later
                            // rollback does not undo it. The query string Id must be numeric for
                            // Convert.ToInt32.
                            string editedBy = loginUserName + "|" + strLoginId;
                            int id = Convert.ToInt32(Request.QueryString["Id"].ToString());

                            string sqlCommand = "UPDATE DistMasterMappingRequestCustomer SET SelsalixCode = ?, SelsalixName = ?, EditedBy = ?, LastEditDatetime = GETDATE(), status = 1 WHERE id = ?";

                            using (OdbcCommand updateCommand = new OdbcCommand(sqlCommand, this.con))
                            {
                                updateCommand.Parameters.Add(new OdbcParameter("SelsalixCode", OdbcType.VarChar)).Value = custId;
                                updateCommand.Parameters.Add(new OdbcParameter("SelsalixName", OdbcType.VarChar)).Value = Party;
                                updateCommand.Parameters.Add(new OdbcParameter("EditedBy", OdbcType.VarChar)).Value = editedBy;
                                updateCommand.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = id;

                                this.con.Open();
                                updateCommand.ExecuteNonQuery();
                                this.con.Close();
                            }
                        }
                    }
                    else if (TableName == "CUSTOMERLOG")
                    {
                        // The date strings are parsed with the server's current culture before
                        // being bound as DateTime.
                        DateTime fromDates = Convert.ToDateTime(FromDate);
                        DateTime toDates = Convert.ToDateTime(ToDate);
                        sql = "update customerlog set TargetId=?,IsLinkUpdated='true',UserId=?, FromDate = ?, ToDate = ?, LastEditDate=getdate() where ID = ?";

                        cmd = new OdbcCommand(sql, con, oTrans);
                        cmd.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = custId;
                        cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                        cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.DateTime)).Value = fromDates;
                        cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.DateTime)).Value = toDates;
                        cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Int)).Value = UniqueID;
                        cmd.ExecuteNonQuery();

                        if (pageName == "DistMasterMapping.aspx")
                        {
                            string editedBy = loginUserName + "|" + strLoginId;
                            int id = Convert.ToInt32(Request.QueryString["Id"].ToString());

                            string sqlCommand = "UPDATE DistMasterMappingRequestCustomer SET SelsalixCode = ?, SelsalixName = ?, EditedBy = ?, LastEditDatetime = GETDATE(), status = 1 WHERE id = ?";

                            using (OdbcCommand updateCommand = new OdbcCommand(sqlCommand, this.con))
                            {
                                updateCommand.Parameters.Add(new OdbcParameter("SelsalixCode", OdbcType.VarChar)).Value = custId;
                                updateCommand.Parameters.Add(new OdbcParameter("SelsalixName", OdbcType.VarChar)).Value = Party;
                                updateCommand.Parameters.Add(new OdbcParameter("EditedBy", OdbcType.VarChar)).Value = editedBy;
                                updateCommand.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = id;

                                this.con.Open();
                                updateCommand.ExecuteNonQuery();
                                this.con.Close();
                            }
                        }
                    }
                }
                // The remark saved is the text box value. It is inserted when the link had no
                // remark row and updated otherwise, in the same transaction.
                if (CountRemarkRow == 0)
                {
                    sql = "Insert into CustomerLinkRemark(CustomerLinkId,Remarks)values(?,?)";
                    cmd = new OdbcCommand(sql, con, oTrans);
                    cmd.Parameters.Add(new OdbcParameter("CustomerLinkId", OdbcType.Numeric)).Value = UniqueID;
                    cmd.Parameters.Add(new OdbcParameter("Remarks", OdbcType.VarChar)).Value = txtRemark.Text;
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    sql = string.Empty;
                    sql = "Update CustomerLinkRemark  set Remarks = ? where CustomerLinkId = ?";
                    cmd = new OdbcCommand(sql, con, oTrans);
                    cmd.Parameters.Add(new OdbcParameter("Remarks", OdbcType.VarChar)).Value = txtRemark.Text;
                    cmd.Parameters.Add(new OdbcParameter("CustomerLinkId", OdbcType.Numeric)).Value = UniqueID;
                    cmd.ExecuteNonQuery();
                }
            }

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            // Audit entries are written only after the commit, each on its own connection. The
            // Update entry is skipped when no tracked value changed.
            oTrans.Commit();

            if (!string.IsNullOrEmpty(strOldVal) || !string.IsNullOrEmpty(strNewVal))
            {
                WriteToSelsalixAuditLog("", distId + ":" + custCode, strOldVal, strNewVal, "Update");
            }
            WriteToSelsalixAuditLog("Log out for " + TableName + " update.");
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is handled here. It is logged, error audit entries are written
            // and the transaction is rolled back if it had started. Other exception types leave
            // the method to the caller.
            ex.Message.ToString();
            exp.WriteToLog("NewLink Class, Update_CustomerLink Function", ex.Message.ToString());
            WriteToSelsalixAuditLog("", distId + ":" + custCode, strOldVal, strNewVal, "Update_Error");
            WriteToSelsalixAuditLog("Log out for " + TableName + " with Error.");
            if (oTrans != null)
                oTrans.Rollback();
        }
        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
        }
    }

    /// <summary>
    /// Resets the link to its distributor's unkcustomerid. The reset and its audit run only when
    /// the hidden customer field has a value, but the closing script is written either way.
    /// </summary>
    private void btDelete_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        strOldVal = "";
        strNewVal = "";
        string customerId = Request.QueryString["CustomerId"];
        String PageName = Request.QueryString["PageName"];
        if (hdfCustomerid.Value != "")
        {
            string protalCustomerId = string.Empty;
            string sqlForCheck = string.Empty;
            // The distributor's unkcustomerid, the id the link is reset to, is looked up here only
            // for the audit text. A failed lookup is logged and leaves it empty.
            sqlForCheck = "select unkcustomerid from pdistributor where distributorid=?";
            try
            {
                using (OdbcConnection checkCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
                using (OdbcCommand checkCmd = new OdbcCommand(sqlForCheck, checkCon))
                {
                    checkCmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId ?? string.Empty;
                    checkCon.Open();
                    protalCustomerId = Convert.ToString(checkCmd.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("NewLink.aspx.cs, btDelete_Click Event", ex.ToString());
            }
            WriteToSelsalixAuditLog("Log in for Customer Link Delete");
            Delete_CustomerLink(distId, txtCode.Text, connectionString, customerId, TableName, UniqueID);
            // Audit values use the D marker, for example CUSTOMERLINK_D_[TargetId:500] before and
            // the unkcustomerid after. The Delete entry is written even if Delete_CustomerLink
            // rolled back.
            strOldVal = TableName + "_D_[TargetId:" + customerId + "]";
            strNewVal = TableName + "_D_[TargetId:" + protalCustomerId + "]";
            WriteToSelsalixAuditLog("", distId + ":" + txtCode.Text, strOldVal, strNewVal, "Delete");
            WriteToSelsalixAuditLog("Log out for Customer Link Delete");
            valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER Deleted Record From Link ";
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


        }
        if (PageName == "DistMasterMapping.aspx")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
        }
        else
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
    }
    /// <summary>
    /// Writes a marker entry, such as the log-in and log-out lines around a save or delete, with an
    /// empty operation type and empty before and after values. MasterId is the query string Id.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string sqlCommand = string.Empty;
        try
        {
            // The suffix is the year plus a two-digit month, so month 3 gives "YYYY03" and the
            // table SelsalixAuditLog_YYYY03. If this month's table is missing,
            // prCreateMonthWiseTables creates it before the insert.
            string tableCheck = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // The count comes back as text, so only the exact string 0 leads to table creation.
            string tableCount = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + tableCheck + "'");
            if (tableCount == "0")
            {
                sqlCommand = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sqlCommand);
            }
            sqlCommand = "insert into SelsalixAuditLog_" + tableCheck + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,getdate(),?,?,'','','',?,?)";
            // Six values for the six markers, in column order: user, master id, page file name
            // such as NewLink.aspx, description, IP address and session id.
            ExecuteAuditInsert(sqlCommand, (string)Session["UserId"], Request.QueryString["Id"], Path.GetFileName(Request.Path), ChangeDescription, (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception writeException)
        {
            exp.WriteToLog("NewLink ASPX.CS, WriteToSelsalixAuditLog function", writeException.ToString());
        }
    }
    /// <summary>
    /// Writes a change entry into the current month's audit table.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription,string MasterId,string OldValue,string NewValue,string OperationType)
    {
        string sqlCommand = string.Empty;
        try
        {
            string tableCheck = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string tableCount = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + tableCheck + "'");
            if (tableCount == "0")
            {
                sqlCommand = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sqlCommand);
            }
            // Nine values fill the nine markers in column order. Callers pass an empty
            // description, distId and code joined by ':' as MasterId, and Update, Update_Error or
            // Delete as the operation type.
            sqlCommand = "insert into SelsalixAuditLog_" + tableCheck + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,getdate(),?,?,?,?,?,?,?)";
            ExecuteAuditInsert(sqlCommand, (string)Session["UserId"], MasterId, Path.GetFileName(Request.Path), ChangeDescription, OperationType, OldValue, NewValue, (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception exWriteToSelsalixAuditLog)
        {
            exp.WriteToLog("NewLink ASPX.CS, WriteToSelsalixAuditLog with Value function", exWriteToSelsalixAuditLog.ToString());
        }
    }

    /// <summary>
    /// Binds each value as VarChar in order, since ODBC matches '?' by position, and turns a null
    /// value into an empty string. It opens and disposes its own connection, so audit writes never
    /// join the caller's transaction. Its exceptions go up to the calling audit writer's catch.
    /// </summary>
    private void ExecuteAuditInsert(string sqlCommand, params string[] values)
    {
        using (OdbcConnection auditCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand auditCmd = new OdbcCommand(sqlCommand, auditCon))
        {
            for (int p = 0; p < values.Length; p++)
            {
                auditCmd.Parameters.Add(new OdbcParameter("p" + p, OdbcType.VarChar)).Value = values[p] ?? string.Empty;
            }
            auditCon.Open();
            auditCmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Resets the link's target inside one transaction, after copying the row to
    /// customerLinkHistory. Unlike Update_CustomerLink it takes no dates or new target. The bulk
    /// row uses the page fields custId, FromDate, ToDate and strRemark loaded by Page_Load. With no
    /// existence check, an unknown id changes no link row.
    /// </summary>
    public void Delete_CustomerLink(string distId, string custCode, string connectionString, string OldTargetId, string TableName, int UniqueID)
    {
        string sql = "";
        OdbcCommand cmd = null;

        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Delete_CustomerLink Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection con = new OdbcConnection(connectionString);
        OdbcTransaction oTrans = null;

        string pageName = Request.QueryString["PageName"];
        try
        {
            con.Open();
            oTrans = con.BeginTransaction();

            if (TableName == "CUSTOMERLINK")
            {
                sql = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLink',InsertDate,null,getdate() from customerlink where id= ?";
                cmd = new OdbcCommand(sql, con, oTrans);
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.Numeric)).Value = UniqueID;
                cmd.ExecuteNonQuery();
            }
            else if (TableName == "CUSTOMERLOG")
            {
                sql = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLog',FromDate,ToDate,getdate() from customerlog where id= ?";
                cmd = new OdbcCommand(sql, con, oTrans);
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = UniqueID;
                cmd.ExecuteNonQuery();
            }

            HttpContext.Current.Session["ErrorPosition"] = "After Insert customerLinkHistory";
            // The bulk setting is read through genObj on another connection, outside the
            // transaction.
            string rawData = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'CustomerLink_BulkUpdate'");

            bool strItemLinkBulkUpdate = false;

            if (!string.IsNullOrEmpty(rawData))
            {
                rawData = rawData.Trim();

                if (rawData == "1")
                {
                    strItemLinkBulkUpdate = true;
                }
                else if (rawData == "0")
                {
                    strItemLinkBulkUpdate = false;
                }
                else
                {
                    bool.TryParse(rawData, out strItemLinkBulkUpdate);
                }
            }
            exp.WriteToLog("Value of strItemLinkBulkUpdate:", strItemLinkBulkUpdate.ToString());
            // Bulk mode sends one row with IsDelete 1 to the same stored procedure on a separate
            // SqlClient connection, outside oTrans. A failure there is logged and rolls back the
            // history insert.
            if (strItemLinkBulkUpdate)
            {
                string systemIPAddress = HttpContext.Current.Request.UserHostAddress;
                exp.WriteToLog("System IP:", systemIPAddress);
                try
                {
                    DataTable dt = new DataTable();
                    dt.Columns.Add("DistributorId", typeof(string));
                    dt.Columns.Add("Code", typeof(string));
                    dt.Columns.Add("TargetId", typeof(string));
                    dt.Columns.Add("GroupId", typeof(string));
                    dt.Columns.Add("SubGroupId", typeof(string));
                    dt.Columns.Add("UniqueId", typeof(decimal));
                    dt.Columns.Add("TableName", typeof(string));
                    dt.Columns.Add("FromDate", typeof(string));
                    dt.Columns.Add("ToDate", typeof(string));
                    dt.Columns.Add("Remark", typeof(string));
                    dt.Columns.Add("IsDelete", typeof(string));

                    DataRow row = dt.NewRow();
                    row["DistributorId"] = distId;
                    row["Code"] = custCode;
                    row["TargetId"] = custId;
                    row["GroupId"] = string.Empty;
                    row["SubGroupId"] = string.Empty;
                    row["UniqueId"] = UniqueID;
                    row["TableName"] = TableName;
                    row["FromDate"] = FromDate;
                    row["ToDate"] = ToDate;
                    row["Remark"] = strRemark;
                    row["IsDelete"] = "1";
                    dt.Rows.Add(row);
                    dt.AcceptChanges();

                    string bulkConString = ConfigurationManager.AppSettings["SqlConnectionString"];
                    using (SqlConnection con1= new SqlConnection(bulkConString))
                    {
                        con1.Open();
                        using (SqlCommand sqlStp = new SqlCommand("[dbo].[PrIMP_BulkUpdate_CustomerLink]",con1))
                        {
                            sqlStp.CommandType = CommandType.StoredProcedure;
                            sqlStp.CommandTimeout = 300;

                            // Add parameters
                            SqlParameter dataParam = new SqlParameter
                            {
                                ParameterName = "@Data",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = "dbo.table_IMP_BulkUpdate_CustomerLink",
                                Value = dt
                            };
                            sqlStp.Parameters.Add(dataParam);

                            sqlStp.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar, 15)).Value = (string)Session["LoginId"];
                            sqlStp.Parameters.Add(new SqlParameter("@UpdatedThrough", SqlDbType.VarChar, 30)).Value = "CustomerLink";
                            sqlStp.Parameters.Add(new SqlParameter("@SystemIP", SqlDbType.VarChar, 50)).Value = systemIPAddress;

                            // Execute and log
                            sqlStp.ExecuteNonQuery();
                            exp.WriteToLog("Parameter added for @Data", dt.Rows.Count.ToString());
                        }
                     }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("", ex.ToString());
                    oTrans.Rollback();
                    return;
                }
            }
            else
            {
                if (TableName == "CUSTOMERLINK")
                {
                    // The UPDATE with FROM takes unkcustomerid from the link's own distributor.
                    // The previous target goes to OldTargetId, and IsLinkUpdated is set.
                    sql = "update customerlink set targetid = unkcustomerid, OldTargetId =?,IsLinkUpdated=? from pdistributor,customerlink where pdistributor.distributorid = customerlink.distributorid and customerlink.id= ?";
                    cmd = new OdbcCommand(sql, con, oTrans);
                    cmd.Parameters.Add(new OdbcParameter("OldTargetId", OdbcType.VarChar)).Value = OldTargetId;
                    cmd.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = "true";
                    cmd.Parameters.Add(new OdbcParameter("customerlink.id", OdbcType.Numeric)).Value = UniqueID;
                    cmd.ExecuteNonQuery();
                    if (pageName == "DistMasterMapping.aspx")
                    {
                        int id = Convert.ToInt32(Request.QueryString["Id"].ToString());

                        // The mapping request row is cleared and set to status 0 on the page
                        // connection, outside oTrans, so a rollback does not restore it.
                        string updateQuery = "UPDATE DistMasterMappingRequestCustomer SET SelsalixCode = '', SelsalixName = '', EditedBy = '', LastEditDatetime = GETDATE(), status = 0 WHERE id = ?";

                        using (OdbcCommand updateCommand = new OdbcCommand(updateQuery, this.con))
                        {
                            updateCommand.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = id;

                            this.con.Open();
                            updateCommand.ExecuteNonQuery();
                            this.con.Close();
                        }
                    }
                }
                else if (TableName == "CUSTOMERLOG")
                {
                    // The CUSTOMERLOG reset changes only the target and IsLinkUpdated; it keeps no
                    // OldTargetId.
                    sql = "update customerlog set targetid =unkcustomerid,IsLinkUpdated=? from pdistributor,customerlog where pdistributor.distributorid = customerlog.distributorid and customerlog.id= ?";
                    cmd = new OdbcCommand(sql, con, oTrans);
                    cmd.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = "true";
                    cmd.Parameters.Add(new OdbcParameter("customerlog.id", OdbcType.Int)).Value = UniqueID;
                    cmd.ExecuteNonQuery();

                    if (pageName == "DistMasterMapping.aspx")
                    {
                        int id = Convert.ToInt32(Request.QueryString["Id"].ToString());

                        string updateQuery = "UPDATE DistMasterMappingRequestCustomer SET SelsalixCode = '', SelsalixName = '', EditedBy = '', LastEditDatetime = GETDATE(), status = 0 WHERE id = ?";

                        using (OdbcCommand updateCommand = new OdbcCommand(updateQuery, this.con))
                        {
                            updateCommand.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = id;

                            this.con.Open();
                            updateCommand.ExecuteNonQuery();
                            this.con.Close();
                        }
                    }
                }
            }
            oTrans.Commit();
            con.Close();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For Delete Sales";
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught and rolled back; other exceptions leave the method
            // after the finally block closes the connection.
            oTrans.Rollback();
            exp.WriteToLog("AddLink Class, Delete_CustomerLink Function", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
        }
    }
}
