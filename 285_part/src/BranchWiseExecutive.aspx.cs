/*
 * Lists users filtered by status in a grid and lets an operator clear a user's device ID through a
 * remote HTTP API. On first load, Page_Load fills the status drop-down and reads the log folder
 * from the Settings table into ViewState. btnGo_Click runs a stored procedure for the chosen
 * status and binds the result, which is also kept in Session["ds"] for StoreGridDataOnPageIndex to
 * merge checkbox changes into Session["GridPageData"]. Row buttons call ClearDeviceIdFromZMP, and
 * ActivateDeactivateUser and ClearDeviceIDFromClientDB write user state straight into client
 * tables by string-built SQL. Every helper reports failures through WriteToLog rather than
 * throwing.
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
using System.Xml;
using System.Text;
using System.IO;
using System.Net;
using System.Data.Odbc;
using System.Linq;
using Newtonsoft.Json;


public partial class BranchWiseExecutive : System.Web.UI.Page
{

    string strQuery = string.Empty;
    string strConn = string.Empty;
    GenClass cmGen = new GenClass();
    CustomerClass cmCust = new CustomerClass();
    Export exp = new Export();
    string clientID = string.Empty;
    /// <summary>
    /// Convert.ToBoolean of a missing key (null) yields false, so logging of requests and responses
    /// is off unless the setting is present; a value other than "True" or "False" throws when the
    /// page object is created.
    /// </summary>
    bool isDebugModeOn = Convert.ToBoolean(ConfigurationSettings.AppSettings["IsDebugModeOn"]);
    string logFilePath = string.Empty;
    string logFile = string.Empty;
    int Oldds = 0;
    int PageCount = 0;
    string strLoginId;


    private void Page_Load(object sender, EventArgs e)
    {
        this.strConn = ConfigurationSettings.AppSettings["connectionstring"];

        // A button disabled in script does not post back on its own, so the explicit postback
        // reference is appended after disabling it; this blocks a second click while the first
        // request is running.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());


        // Cleared on every request, so a message shows only for the postback that set it.
        lblMessage.Text = "";
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            getUserSelectionType();


            // A fresh page view starts with no carried-over per-page checkbox selections.
            Session["GridPageData"] = null;


            // Must run on first load so ViewState holds the log folder before any handler calls
            // WriteToLog; otherwise WriteToLog queries the database again.
            ExportDataFromSettings();
        }
        // The file name is built from the session login ID, so a missing or null LoginId points at
        // a different file and Load fails.
        XmlTextReader r = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        r.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument myXmlDocument = new XmlDocument();
        myXmlDocument.Load(r);
        r.Close();
        XmlElement root = myXmlDocument.DocumentElement;

        Response.Buffer = true;
        // Setting the expiry a day in the past, together with zero expiry and no-cache, keeps the
        // browser from showing a stale copy of the grid on back navigation.
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    private void getUserSelectionType()
    {
        try
        {
            DataTable dtItem = new DataTable();
            dtItem.Columns.Add("Id", typeof(int));
            dtItem.Columns.Add("Name", typeof(string));
            // Ids 1 to 3 become the option values and are passed unchanged as the status argument
            // of the stored procedure in btnGo_Click.
            dtItem.Rows.Add(1, "All Users");
            dtItem.Rows.Add(2, "Active Users");
            dtItem.Rows.Add(3, "InActive Users");
            dtItem.AcceptChanges();

            DataSet ds = new DataSet();
            ds.Tables.Add(dtItem);
            this.ddlStatus.DataSource = ds;
            this.ddlStatus.DataTextField = "Name";
            this.ddlStatus.DataValueField = "id";
            this.ddlStatus.DataBind();
            // The placeholder sits at index 0, which is why btnGo_Click and Validation treat
            // SelectedIndex 0 as "nothing chosen".
            this.ddlStatus.Items.Insert(0, "Select Users");
        }

        catch (Exception ex)
        {

            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster.aspx.cs page, getCustomerSegment() function", ex.Message);
        }
    }

    protected override void OnInit(EventArgs e)
    {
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

    #region GetData

    public void btnGo_Click(object sender, EventArgs e)
    {
        // Both session entries are dropped before a new query so merges from a previous result set
        // cannot mix with the new one.
        Session["ds"] = null;
        Session["GridPageData"] = null;

        clientID = (string)this.ViewState["ClientID"];
        if (ddlStatus.SelectedIndex > 0)
        {
            // The login ID goes through SqlText, so a login of ab'c is sent as 'ab''c'; the status
            // is the option value 1, 2 or 3, followed by an empty string and 0.
            strQuery = "Exec prFetchZMPUserActivation '" + SqlText(strLoginId) + "'," + ddlStatus.SelectedValue.ToString() + ",'',0 ";

            BindGrid(strQuery);
        }
        else
        {
            lblMessage.Text = "Please select status";
            lblMessage.ForeColor = System.Drawing.Color.Red;
        }
    }

    #endregion GetData



    public void navigatorSetting(bool bVal)
    {
    }

    public void BindGrid(string query)
    {
        try
        {

            // StoreGridDataOnPageIndex later casts this data source back to DataSet, so it relies
            // on ExecuteSQL returning one.
            dgAllExecutives.DataSource = cmGen.ExecuteSQL(strConn, query);
            dgAllExecutives.DataBind();

            Session["ds"] = dgAllExecutives.DataSource;
        }
        catch (Exception ex)
        {
            // The rethrown exception is not caught by btnGo_Click, so a failed query reaches the
            // page's error handling instead of lblMessage.
            throw ex;
        }

    }

    public void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    private void btnReset_Click(object sender, EventArgs e)
    {
        dgAllExecutives.DataSource = null;
        dgAllExecutives.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// Posts the serialized argument to the ActivateDeactivateUser endpoint and returns "Success"
    /// when any response body comes back, or an empty string when the request throws; the raw
    /// response only appears in the debug log.
    /// </summary>
    public string putIsActiveDeactiveData(Object JSONResults)
    {
        string strResponse = string.Empty;
        string strQuotationID = string.Empty;
        using (var client = new WebClient())
        {
            try
            {
                string baseAddress = System.Configuration.ConfigurationSettings.AppSettings["SelrarenApiUrl"];
                string controller = "ActivateDeactivateUser";
                string url = baseAddress + controller;


                if (isDebugModeOn)
                {
                    WriteToLog("putIsActiveDeactiveData() URL : ", url.ToString());
                }


                client.Headers["content-type"] = "application/json";

                byte[] bytes = Encoding.Default.GetBytes(JsonConvert.SerializeObject(JSONResults, Newtonsoft.Json.Formatting.Indented));

                if (isDebugModeOn)
                {
                    WriteToLog("putIsActiveDeactiveData() Request JSON : ", JSONResults.ToString());
                }

                // The body sent is JSONResults.ToString(), so the argument must already be a JSON
                // string or an object whose ToString yields JSON; HTTP error statuses surface as a
                // WebException handled below.
                strResponse = client.UploadString(url, "post", JSONResults.ToString());

                if (isDebugModeOn)
                {
                    WriteToLog("putIsActiveDeactiveData() Result JSON : ", strResponse.ToString());
                }
                if (strResponse != null)
                {

                    strQuotationID = strResponse.ToString();

                    strQuotationID = "Success";
                }
                return strQuotationID;
            }
            catch (Exception ex)
            {
                WriteToLog("putIsActiveDeactiveData() Error Message : ", ex.Message + ", Response : " + strResponse);
            }
            return strQuotationID;
        }
    }

    /// <summary>
    /// Returns the Name column of the Settings row whose Id matches, or an empty string when there
    /// is no row, the Name is null or empty, or the lookup throws.
    /// </summary>
    protected string GetSettingsData(string Id)
    {
        string strExtraFullDay = string.Empty;
        try
        {
            DataSet dsexpsettings = new DataSet();

            dsexpsettings = cmGen.LoadfromDB(strConn, "Settings", "Where Id='" + SqlText(Id) + "'");


            // Tables[0] is read as soon as the DataSet is non-null, so a DataSet with no tables
            // raises an exception that the catch turns into an empty result.
            if (dsexpsettings != null && dsexpsettings.Tables[0].Rows.Count > 0 && dsexpsettings.Tables[0].Rows[0]["Name"] != null && !string.IsNullOrEmpty(dsexpsettings.Tables[0].Rows[0]["Name"].ToString()))
            {
                strExtraFullDay = dsexpsettings.Tables[0].Rows[0]["Name"].ToString();

            }
            return strExtraFullDay;
        }
        catch (Exception ex)
        {
            WriteToLog("GetSettingsData() Error Message : ", ex.Message + ", Where Id= : " + Id);

        }
        return strExtraFullDay;
    }

    protected void btnClearDeviceId_Click(object sender, EventArgs e)
    {
        Control ctrl = (Control)sender;
        // Only row-level buttons pass this test; their NamingContainer is the GridViewRow, which
        // the cast below needs.
        if (ctrl.ID != "btnClearDeviceId")
        {
            GridViewRow grv1 = (GridViewRow)ctrl.NamingContainer;
            CheckBox chkIsActive = (CheckBox)grv1.FindControl("chkIsActive");
            Label lblExecutiveName = (Label)grv1.FindControl("lblExecutiveName");
            HiddenField hdnId = (HiddenField)grv1.FindControl("hdfid");
            Button btnClearDeviceId = (Button)grv1.FindControl("btnClear");

            string Name = lblExecutiveName.Text.ToString();

            long userId;
            // Nothing happens unless the row's checkbox is ticked and the hidden ID parses as a
            // long, so an unticked row gives no message at all.
            if (chkIsActive != null && chkIsActive.Checked && long.TryParse(hdnId.Value, out userId))
            {
                string strJSON = string.Empty;
                strJSON = JsonConvert.SerializeObject(new { UserId = userId });
                string ReceivedResponse = ClearDeviceIdFromZMP(strJSON);
                // The API returns the ID as a JSON string: a body of "42" with quotes becomes 42
                // after the quotes are turned into spaces and trimmed, and success is shown only
                // if it equals the hidden value exactly.
                ReceivedResponse = ReceivedResponse.Replace('"', ' ').Trim();
                if (hdnId.Value.ToString().Equals(ReceivedResponse))
                {

                    lblMessage.ForeColor = System.Drawing.Color.Green;
                    lblMessage.Text = "DeviceId cleared  successfuly";

                }
            }
        }
    }

    public void ExportDataFromSettings()
    {
        OdbcConnection conn;
        string strconn = "";
        // AppSettings keys are case-insensitive, so this reads the same entry as the
        // connectionstring key used in Page_Load.
        strconn = ConfigurationSettings.AppSettings["ConnectionString"];
        string catalog = ConfigurationSettings.AppSettings["SqlConnectionString"];
        conn = new OdbcConnection(strconn);
        try
        {
            conn.Open();
            OdbcCommand cmd = new OdbcCommand("select name from settings where id=" + "'REPORTPATH'", conn);
            cmd.ExecuteScalar().ToString();

            cmd = new OdbcCommand("select name from settings where id=" + "'IMPORTPATH'", conn);
            // With IMPORTPATH set to D:\Data the log folder becomes D:\Data\Log\, and WriteToLog
            // appends the file name directly to it.
            logFilePath = cmd.ExecuteScalar().ToString();

            logFilePath = logFilePath + @"\Log\";
            this.ViewState["logFilePath"] = logFilePath.ToString();




        }
        catch (OdbcException sqlex)
        {
            // Only ODBC errors are caught here; any other exception, such as one from a missing
            // settings row, propagates to the caller.
            exp.WriteToLog("Export Class, Export Constructor", sqlex.ToString());

        }
        finally
        {
            // The connection is closed in finally so it is released even when a query fails.
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }


    public void WriteToLog(string FunctionName, string message)
    {
        // One file per day, stamped with today's date in yyyyMMdd form, so entries on the same day
        // append to the same file.
        logFile = "log_SelrarenBranh_ReportsAndMail_" + System.DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";


        string ErrLocation = (string)HttpContext.Current.Session["ErrorLocation"];
        string ErrPosition = (string)HttpContext.Current.Session["ErrorPosition"];



        // ViewState carries the folder across postbacks; without it the folder is read from the
        // database again on each call.
        if (this.ViewState["logFilePath"] != null)
        {
            logFilePath = this.ViewState["logFilePath"].ToString();

        }
        else
        {
            ExportDataFromSettings();
        }

        // CreateDirectory does nothing if the folder exists, and it runs before the try, so a
        // failure here is not swallowed.
        Directory.CreateDirectory(logFilePath);

        FileStream fileStream;
        TextWriter writer;

        try
        {
            if (!File.Exists(logFilePath + logFile))
            {
                fileStream = File.Create(logFilePath + logFile);
                fileStream.Close();
            }



            // Opened in append mode; each entry is a blank line, a dashed separator, the
            // timestamp, then "function ### message".
            writer = new StreamWriter(logFilePath + logFile, true);
            writer.WriteLine(" ");
            writer.WriteLine(" ------------------------------------------- ");
            writer.WriteLine(DateTime.Now);
            writer.WriteLine(FunctionName + " ### " + message);
            writer.Close();
        }
        catch (Exception exp)
        {
            // Write failures are swallowed so that logging cannot break the page's own handling.
            string strErr = exp.Message;
        }



    }

    /// <summary>
    /// POSTs the given JSON to the ClearDeviceID endpoint and returns the raw response body, or an
    /// empty string if any step throws.
    /// </summary>
    public string ClearDeviceIdFromZMP(string JSONResults)
    {
        string strRetVal = string.Empty;
        try
        {

            string baseAddress = System.Configuration.ConfigurationSettings.AppSettings["SelrarenPlusApiUrl"];
            string controller = "api/Data/ClearDeviceID";
            string url = baseAddress + controller;

            if (isDebugModeOn)
            {
                WriteToLog("ClearDeviceIdFromZMP() baseAddress URL  : ", url);
            }

            // Create a request for the URL.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));
            request.Accept = "application/json";
            request.ContentType = "application/json";
            request.Method = "POST";

            String parsedContent = JSONResults.ToString();


            if (isDebugModeOn)
            {
                WriteToLog("ClearDeviceIdFromZMP() parsedContent  Request PUT JSON  : ", parsedContent);
            }

            // ASCII encoding turns non-ASCII characters into '?', which is harmless for the
            // numeric UserId body built in btnClearDeviceId_Click.
            ASCIIEncoding encoding = new ASCIIEncoding();
            Byte[] bytes = encoding.GetBytes(parsedContent);

            Stream newStream = request.GetRequestStream();
            newStream.Write(bytes, 0, bytes.Length);
            newStream.Close();

            WebResponse response = request.GetResponse();
            string s = response.ToString();

            //received data to local
            Stream dataStream = response.GetResponseStream();
            StreamReader sr = new StreamReader(dataStream);
            string myResponse = sr.ReadToEnd();

            strRetVal = myResponse.ToString();


            if (isDebugModeOn)
            {
                WriteToLog("ClearDeviceIdFromZMP() parsedContent  Response JSON  : ", strRetVal);
            }

            return myResponse.ToString();
        }
        catch (Exception ex)
        {
            WriteToLog("ClearDeviceIdFromZMP() Error Message : ", ex.Message + ", Response : " + strRetVal);
        }
        return strRetVal;

    }

    /// <summary>
    /// Blanks the stored DeviceID and stamps LastEditDate for one user, but only when the incoming
    /// DeviceID is itself empty; any other value leaves the table untouched.
    /// </summary>
    public void ClearDeviceIDFromClientDB(ClientUserList clientUserList, string strConnectionString)
    {
        string strQuery = string.Empty;


        try
        {
            if (string.IsNullOrEmpty(clientUserList.DeviceID))
            {

                // UserID is an int, so Convert.ToString never yields an empty string and only the
                // ClientID check can stop the update.
                if (!string.IsNullOrEmpty(clientUserList.ClientID) &&
                             !string.IsNullOrEmpty(Convert.ToString(clientUserList.UserID)))
                {
                    strQuery = string.Empty;
                    string dtStartDateTime = string.Empty;
                    DateTime dtStartTime = Convert.ToDateTime(System.DateTime.Now);
                    dtStartDateTime = dtStartTime.ToString("yyyy-MM-dd HH:mm:ss");
                    strQuery = "update   selrarenclientuserlist   set  [DeviceID] ='{0}',[LastEditDate]='{4}' where  ClientID='{1}' and userid='{2}' and LoginID='{3}'";
                    // Placeholders are filled out of order: {0} is the empty device ID, {4} the
                    // timestamp, and {1} to {3} the ClientID, UserID and LoginID used in the WHERE
                    // clause.
                    strQuery = string.Format(strQuery, "", SqlText(clientUserList.ClientID), clientUserList.UserID, SqlText(clientUserList.LoginID), dtStartDateTime);


                    cmGen.ExecuteSQLQuery(strConnectionString, strQuery);


                }
            }
        }
        catch (Exception ex)
        {
            WriteToLog("ClearDeviceIDFromClientDB() Error Message : ", ex.Message + ", SQL Query : " + strQuery);
        }
    }
    /// <summary>
    /// Upserts the user into selrarenclientuserlist (insert if no row matches ClientID, UserID and
    /// LoginID, otherwise update IsActive), then updates IsActive in usermaster; an exception in
    /// the first part skips the usermaster update.
    /// </summary>
    public void ActivateDeactivateUser(ClientUserList clientUserList, string strConnectionString)
    {
        string strQuery = string.Empty;

        try
        {
            string strExists = "";

            if (!string.IsNullOrEmpty(clientUserList.ClientID) &&
                           !string.IsNullOrEmpty(Convert.ToString(clientUserList.UserID)))
            {
                strQuery = string.Empty;
                strQuery = "select 1 from  selrarenclientuserlist where ClientID='{0}' and userid='{1}' and LoginID='{2}'";


                strQuery = string.Format(strQuery, SqlText(clientUserList.ClientID), clientUserList.UserID, SqlText(clientUserList.LoginID));


                // An empty result means no matching row, which selects the insert branch below.
                strExists = cmGen.ReturnScaler(strConnectionString, strQuery);


                if (string.IsNullOrEmpty(strExists))
                {

                    strQuery = string.Empty;

                    string dtEndDateTime = string.Empty;
                    DateTime dtEndTime = Convert.ToDateTime(System.DateTime.Now);
                    dtEndDateTime = dtEndTime.ToString("yyyy-MM-dd HH:mm:ss");

                    strQuery = "Insert into selrarenclientuserlist(UserID,Name,LoginID,Password,DeviceID,ClientID,AreaID,IsActive,InsertedDate)Values({0},'{1}','{2}','{3}','{4}','{5}'," +
                                  "{6},'{7}','{8}')";

                    // IsActive is a byte, so it is formatted as a number, for example 1 becomes
                    // '1' in the insert; AreaID and UserID go in unquoted.
                    strQuery = string.Format(strQuery, clientUserList.UserID, SqlText(clientUserList.Name),
                    SqlText(clientUserList.LoginID), SqlText(clientUserList.Password),
                    SqlText(clientUserList.DeviceID), SqlText(clientUserList.ClientID), clientUserList.AreaID,
                    clientUserList.IsActive, dtEndDateTime);


                    cmGen.ExecuteSQLQuery(strConnectionString, strQuery);



                }
                else
                {
                    //Update IsActive Column in the client Mobile Table

                    string dtEndDateTime = string.Empty;
                    DateTime dtEndTime = Convert.ToDateTime(System.DateTime.Now);
                    dtEndDateTime = dtEndTime.ToString("yyyy-MM-dd HH:mm:ss");

                    strQuery = string.Empty;
                    strQuery = "update  selrarenclientuserlist set  [IsActive] ='{0}',[LastEditDate]='{4}' where  ClientID='{1}' and userid='{2}' and LoginID='{3}'";
                    strQuery = string.Format(strQuery, clientUserList.IsActive, SqlText(clientUserList.ClientID), clientUserList.UserID,
                    SqlText(clientUserList.LoginID), dtEndDateTime);


                    cmGen.ExecuteSQLQuery(strConnectionString, strQuery);

                }
            }
            //=========Web Table=========================================
            if (!string.IsNullOrEmpty(clientUserList.ClientID) &&
            !string.IsNullOrEmpty(Convert.ToString(clientUserList.UserID)))


            {
                string dtEndDateTime = string.Empty;
                DateTime dtEndTime = Convert.ToDateTime(System.DateTime.Now);
                dtEndDateTime = dtEndTime.ToString("yyyy-MM-dd HH:mm:ss");

                strQuery = string.Empty;
                // Here IsActive is unquoted and matched by Id and Login, unlike the quoted value
                // in the client table update.
                strQuery = "update  usermaster set  [IsActive] ={0},[LASTEDITDATE]='{3}' where  Id={1} and Login='{2}'";

                strQuery = string.Format(strQuery, clientUserList.IsActive, clientUserList.UserID,
                SqlText(clientUserList.LoginID), dtEndDateTime);

                cmGen.ExecuteSQLQuery(strConnectionString, strQuery);


            }

        }
        catch (Exception ex)
        {
            WriteToLog("ActivateDeactivateUser() Error Message : ", ex.Message);
        }
    }

    /// <summary>
    /// Doubles single quotes so a value stays inside its SQL string literal; null becomes an empty
    /// string.
    /// </summary>
    private static string SqlText(object value)
    {
        return value == null ? string.Empty : value.ToString().Replace("'", "''");
    }

    protected void ddlStatus_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    private bool Validation()
    {
        bool b = true;

        // Index 0 is the "Select Users" placeholder, so any index below 1 counts as no selection.
        if (ddlStatus.SelectedIndex < 1)
        {
            lblMessage.Text = "Please select status.";
            return false;
        }

        return b;
    }

    protected void btnStatus_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Merges the current grid page's checkboxes into session state: each row whose checkbox
    /// differs from the Selected value stored in Session["ds"] is added to Session["GridPageData"],
    /// and its third column in the stored table is set to false.
    /// </summary>
    public void StoreGridDataOnPageIndex()
    {
        DataTable dtPageData = new DataTable();
        // An existing table is reused, so rows accumulate across calls until btnGo_Click or a
        // first load resets it.
        if (Session["GridPageData"] != null)
            dtPageData = Session["GridPageData"] as DataTable;
        else
        {
            dtPageData.Columns.Add("ID", typeof(string));
            dtPageData.Columns.Add("Name", typeof(string));
            dtPageData.Columns.Add("IsActive", typeof(bool));
        }


        DataSet newCustomer = (DataSet)Session["ds"];
        foreach (GridViewRow grv in dgAllExecutives.Rows)
        {

            CheckBox chkIsActive = (CheckBox)grv.FindControl("chkIsActive");
            Label lblExecutiveName = (Label)grv.FindControl("lblExecutiveName");
            HiddenField hdnId = (HiddenField)grv.FindControl("hdfid");

            // A bool formats as 'True' or 'False', so a ticked row with ID 5 searches for ID = '5'
            // and Selected = 'True'; no match means the checkbox changed.
            DataRow[] row = newCustomer.Tables[0].Select("ID = '" + hdnId.Value + "'" + " and Selected = " + "'" + (chkIsActive.Checked) + "'");

            DataRow[] drNewGridRow = newCustomer.Tables[0].Select("ID = '" + hdnId.Value + "'");

            var countRow = row.Count();
            if (countRow == 0)
            {
                dtPageData.Rows.Add(hdnId.Value, lblExecutiveName.Text, chkIsActive.Checked);

                // drNewGridRow[0] assumes every grid row's ID is present in the stored table; an
                // absent ID throws here.
                int index = newCustomer.Tables[0].Rows.IndexOf(drNewGridRow[0]);

                newCustomer.Tables[0].Rows[index][2] = false;
                newCustomer.AcceptChanges();
            }
        }

        Session["GridPageData"] = dtPageData;
        Session["ds"] = newCustomer;
    }

    #region "Newly Added Class"
    /// <summary>
    /// Carries one user's fields into the insert and update statements of ActivateDeactivateUser
    /// and ClearDeviceIDFromClientDB.
    /// </summary>
    public class ClientUserList
    {


        public int UserID { get; set; }
        public string Name { get; set; }
        public string LoginID { get; set; }
        public string Password { get; set; }
        public string DeviceID { get; set; }
        public string ClientID { get; set; }
        public int AreaID { get; set; }
        /// <summary>
        /// Stored as a byte, so it formats as 0 or 1 when placed into the SQL text.
        /// </summary>
        public byte IsActive { get; set; }

    }
    /// <summary>
    /// Describes a JSON object holding a single "data" member; Newtonsoft matches property names
    /// without regard to case when deserializing.
    /// </summary>
    public class Container
    {
        public Data data { get; set; }
    }
    public class Data
    {
        public string strMsg { get; set; }
        public string erroeMsg { get; set; }
        public string statusCode { get; set; }
    }


    #endregion
}
