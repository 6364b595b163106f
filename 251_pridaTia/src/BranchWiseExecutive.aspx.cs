/*
 * Shows executives filtered by an active or inactive status choice, and also holds helpers that
 * clear a user's device id or change activation, both through HTTP APIs and through SQL on a
 * client database. Page_Load first checks access: if the page URL is registered in CONTROLMASTER
 * but not granted to the session's login id, it sets accessDenied and redirects to Menu.aspx.
 * btnGo_Click checks accessDenied before it queries. On the first request the page fills the
 * status list and loads the log folder into ViewState, and WriteToLog reuses it from there.
 * btnGo_Click keeps its bound DataSet in Session["ds"], and StoreGridDataOnPageIndex compares the
 * grid's check boxes with that DataSet, collecting the changed rows in Session["GridPageData"].
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Net;
using System.Xml;
using System.Drawing;
using Newtonsoft.Json;
using System.Text;

namespace pridaTia
{
    public class BranchWiseExecutive : System.Web.UI.Page
    {
        /// <summary>
        /// User control whose Redirect method is called from its own Init event, which runs before
        /// Page_Load.
        /// </summary>
        protected UserControl_RedirectToLogin ucId;
        protected DropDownList ddlStatus;
        protected Button btnGo;
        protected Label lblMessage;
        protected HiddenField hdnFieldIsAll;
        protected GridView dgAllExecutives;
        protected HtmlGenericControl idFilters;
        protected HtmlForm form1;

        /// <summary>
        /// Copied from Session["LoginId"] on every load; btnGo_Click passes it as the first stored
        /// procedure parameter.
        /// </summary>
        private string strLoginId;
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;
        private OdbcCommand cm;
        /// <summary>
        /// Set only when the access check in Page_Load fails. A page object is created for each
        /// request, so the flag starts false every time.
        /// </summary>
        private bool accessDenied;

        /// <summary>
        /// Shared by btnGo_Click, ClearDeviceIDFromClientDB and ActivateDeactivateUser. The last
        /// two put its current text into their error log entries, so the statement that failed is
        /// recorded.
        /// </summary>
        string strQuery = string.Empty;
        String strConn = string.Empty;
        GenClass cmGen = new GenClass();
        Export exp = new Export();
        string clientID = string.Empty;
        /// <summary>
        /// Convert.ToBoolean returns false for a missing key, so debug logging stays off unless the
        /// setting is present and true.
        /// </summary>
        bool isDebugModeOn = Convert.ToBoolean(ConfigurationManager.AppSettings["IsDebugModeOn"]);
        /// <summary>
        /// Filled by ExportDataFromSettings and cached in ViewState["logFilePath"]; WriteToLog
        /// reads it back from there on later postbacks.
        /// </summary>
        string logFilePath = string.Empty;
        string logFile = string.Empty;
        string query = string.Empty;
        /// <summary>
        /// Also false when the key is missing; it only picks which login page the failure path of
        /// Page_Load redirects to.
        /// </summary>
        private bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected void ucId_Init(object sender, EventArgs e)
        {
            this.ucId.Redirect();
        }

        private void Page_Load(object sender, EventArgs e)
        {
            string URL;
            try
            {
                // This connection is used only for the access check below.
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                URL = HttpContext.Current.Request.Url.AbsolutePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the login id holds an access right for the control
                // registered to this page's URL. The URL is AbsolutePath with every slash removed:
                // "/BranchWiseExecutive.aspx" becomes "BranchWiseExecutive.aspx", and
                // "/app/BranchWiseExecutive.aspx" becomes "appBranchWiseExecutive.aspx".
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)(Session["LoginId"]);
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = URL.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = URL.Replace("/", "");
                // Access is denied only when the page is registered (cmdUrl finds an Id) and the
                // user has no matching right; a page missing from CONTROLMASTER is let through.
                // Redirect with false plus CompleteRequest throws no abort, so the rest of this
                // method and any postback handler still run, which is why btnGo_Click also tests
                // accessDenied.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    accessDenied = true;
                    Response.Redirect("Menu.aspx", false); this.Context.ApplicationInstance.CompleteRequest();
                }
                conUrl.Close();
                exp.WriteToLog("BranchWiseExecutive.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the check, such as a database error, sends the user to one of
                // two login pages chosen by the login-mode setting.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("BranchWiseExecutive.aspx.cs :Page Load ", ex.ToString());
            }

            // appSettings keys are matched without regard to case, so this reads the same
            // connection setting as the access check above.
            strConn = ConfigurationManager.AppSettings["connectionstring"];
            // Disables the button in the browser to stop a double submit. The explicit postback
            // call is needed because a button disabled in its own click handler no longer submits
            // itself.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());

            lblMessage.Text = "";
            strLoginId = (string)Session["LoginId"];

            // First request only: fills the status list, drops any stored selections and caches
            // the log folder for WriteToLog.
            if (!IsPostBack)
            {
                getUserSelectionType();
                Session["GridPageData"] = null;
                string strSettingsId = string.Empty;
                strSettingsId = "SelrarenClientID";
                exp.WriteToLog("strSettingsId", strSettingsId);
                ExportDataFromSettings();
            }

            // Loads a per-user XML file under treeimgs named from the login id. This is outside
            // the try block, so a missing or malformed file raises an exception from Page_Load.
            XmlTextReader readertree = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + @"RoleAccess.XML"));
            readertree.WhitespaceHandling = WhitespaceHandling.None;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(readertree);
            readertree.Close();
            _ = xmldoc.DocumentElement;
            // The absolute expiry is set in the past, the relative expiry to zero and
            // Cache-Control to no-cache, so browsers keep no copy of the page.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }

        /// <summary>
        /// Binds three fixed statuses with Ids 1 to 3 and inserts a "Select Users" placeholder at
        /// index 0. btnGo_Click and Validation treat index 0 as "nothing chosen", and the selected
        /// Id goes to the stored procedure as text, e.g. "Active Users" gives "2".
        /// </summary>
        private void getUserSelectionType()
        {
            try
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("Id", typeof(Int32));
                dt.Columns.Add("Name", typeof(string));
                dt.Rows.Add(1, "All Users");
                dt.Rows.Add(2, "Active Users");
                dt.Rows.Add(3, "InActive Users");
                dt.AcceptChanges();

                var ds = new DataSet();
                ds.Tables.Add(dt);
                ddlStatus.DataSource = ds;
                ddlStatus.DataTextField = "Name";
                ddlStatus.DataValueField = "id";
                ddlStatus.DataBind();
                ddlStatus.Items.Insert(0, "Select Users");
            }
            catch(Exception ex)
            {
                exp.WriteToLog("SelsalixMiniPlusUserActivationMaster.aspx.cs page, getCustomerSegment() function", ex.Message);
            }
        }
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {

        }

        public void btnGo_Click(object sender, EventArgs e)
        {
            // A denied request still reaches this handler after its redirect, so it must stop
            // here.
            if (accessDenied)
                return;
            // Clears the previous result set and any collected check box changes, so a new search
            // starts fresh.
            Session["ds"] = null;
            Session["GridPageData"] = null;
            clientID = (string)this.ViewState["ClientID"];
            OdbcConnection objCon = new OdbcConnection(strConn);
            System.Data.DataSet DS = new System.Data.DataSet();
            try
            {
                if (objCon.State != ConnectionState.Open)
                    objCon.Open();

                // Index 0 is the placeholder, so only a real status choice runs the query.
                if (ddlStatus.SelectedIndex > 0)
                {
                    // The two ODBC placeholders are positional: they are bound in the order added,
                    // login id first, then status value. The empty string and 0 are literal
                    // arguments.
                    strQuery = "Exec prFetchZMPUserActivation ?,?,'',0 ";
                    OdbcCommand cmd = new OdbcCommand(strQuery, objCon);
                    cmd.Parameters.Add(new OdbcParameter("",OdbcType.VarChar)).Value = strLoginId;
                    cmd.Parameters.Add(new OdbcParameter("", OdbcType.VarChar)).Value = ddlStatus.SelectedValue.ToString();
                    WriteToLog("BranchWiseExecutive.aspx.cs btnGo_Click() Info Message : ", strQuery);

                    // A timeout of 0 means the command waits without limit for the procedure.
                    cmd.CommandTimeout = 0;
                    OdbcDataAdapter dap = new OdbcDataAdapter();
                    dap.SelectCommand = cmd;
                    dap.Fill(DS);
                    dgAllExecutives.DataSource = DS;
                    dgAllExecutives.DataBind();

                    #region :Added for Saving selected as Session

                    // Keeps the DataSet so later postbacks can compare grid rows with it without
                    // running the procedure again.
                    Session["ds"] = dgAllExecutives.DataSource;

                    #endregion
                }
                else
                {
                    lblMessage.Text = "Please select status";
                    lblMessage.ForeColor = Color.Red;
                }
            }
            finally
            {
                if (objCon.State == ConnectionState.Open)
                    objCon.Close();
            }
        }

        public void navigatorSetting(bool bVal)
        {

        }

        /// <summary>
        /// Binds the grid to the rows that cmGen.ExecuteSQL returns for the given text and stores
        /// them in Session["ds"] like btnGo_Click does. On an exception it logs and leaves the grid
        /// and session as they were.
        /// </summary>
        public void BindGrid(string query)
        {
            try
            {
                dgAllExecutives.DataSource = cmGen.ExecuteSQL(strConn, query);
                dgAllExecutives.DataBind();

                #region :Added for Saving selected as Session

                Session["ds"] = dgAllExecutives.DataSource;

                #endregion
            }
            catch (Exception ex)
            {
                exp.WriteToLog("BindGrid", ex.ToString());
            }
        }

        public void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
       
        /// <summary>
        /// Empties the grid only; Session["ds"] and Session["GridPageData"] keep their contents.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {
            dgAllExecutives.DataSource = null;
            dgAllExecutives.DataBind();
            navigatorSetting(false);
        }

        /// <summary>
        /// Posts to the SelrarenApiUrl setting with "ActivateDeactivateUser" appended by plain
        /// concatenation, so the base must end with a slash. It returns "Success" when a response
        /// string comes back, and an empty string otherwise or after a logged exception.
        /// </summary>
        public string putIsActiveDeactiveData(object JSONResults)
        {
            string returnval = string.Empty;
            string response = string.Empty;
            using (var webClient = new System.Net.WebClient())
            {
                try
                {
                    string strURL = ConfigurationManager.AppSettings["SelrarenApiUrl"];
                    string APIName = "ActivateDeactivateUser";
                    string baseAddress = strURL + APIName;
                    if (isDebugModeOn)
                        WriteToLog("putIsActiveDeactiveData() URL : ", baseAddress.ToString());

                    webClient.Headers["content-type"] = "application/json";

                    byte[] postArray = System.Text.Encoding.Default.GetBytes(JsonConvert.SerializeObject(JSONResults, Newtonsoft.Json.Formatting.Indented));
                    exp.WriteToLog("reqString", postArray.ToString());
                    if (isDebugModeOn)
                        WriteToLog("putIsActiveDeactiveData() Request JSON : ", JSONResults.ToString());
                    // The body is JSONResults.ToString(), so a string argument is sent exactly as
                    // given and should already be JSON.
                    string responseArray = webClient.UploadString(baseAddress, "post", JSONResults.ToString());
                    if (isDebugModeOn)
                        WriteToLog("putIsActiveDeactiveData() Result JSON : ", responseArray.ToString());
                    if (responseArray != null)
                    {
                        response = responseArray.ToString();
                        returnval = "Success";
                    }

                    return returnval;

                }
                catch (Exception ex)
                {
                    WriteToLog("putIsActiveDeactiveData() Error Message : ", ex.Message + ", Response : " + response);
                }
                return returnval;
            }
        }
        /// <summary>
        /// Returns the Name of the Settings row with the given Id. It returns an empty string when
        /// no row matches, the name is blank, or an exception is logged. Single quotes in the Id
        /// are doubled before they go into the filter.
        /// </summary>
        protected string GetSettingsData(string Id)
        {
            string strName = string.Empty;
            try
            {
                DataSet ds = new DataSet();
                ds = cmGen.LoadfromDB(strConn, "Settings", "Where Id='" + EscapeSql(Id) + "'");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    if (ds.Tables[0].Rows[0]["Name"] != null && !string.IsNullOrEmpty(ds.Tables[0].Rows[0]["Name"].ToString()))
                        strName = ds.Tables[0].Rows[0]["Name"].ToString();
                }
                return strName;
            }
            catch (Exception Ex)
            {
                WriteToLog("GetSettingsData() Error Message : ", Ex.Message + ", Where Id= : " + Id);
            }
            return strName;
        }

        /// <summary>
        /// Several buttons can share this handler. The one with ID btnClearDeviceId does nothing; a
        /// button inside a grid row finds its row through NamingContainer and reads that row's
        /// controls.
        /// </summary>
        protected void btnClearDeviceId_Click(object sender, EventArgs e)
        {
            Control btn = (Control)sender;
            if (btn.ID != "btnClearDeviceId")
            {
                GridViewRow rowItem = (GridViewRow)btn.NamingContainer;
                CheckBox IsActiveCHK = (CheckBox)rowItem.FindControl("chkIsActive");
                Label Name = (Label)rowItem.FindControl("lblExecutiveName");
                HiddenField hdfid = (HiddenField)rowItem.FindControl("hdfid");
                Button clear = (Button)rowItem.FindControl("btnClear");

                string strName = Name.Text.ToString();
                exp.WriteToLog("Inside btnClearDeviceId_Click", clear.ToString());
                exp.WriteToLog("Inside btnClearDeviceId_Click", strName.ToString());
                if (IsActiveCHK != null)
                {
                    // Only rows whose IsActive check box is ticked send a request.
                    if (IsActiveCHK.Checked)
                    {
                        string JSONString = string.Empty;
                        long userId;
                        // The hidden field must hold an integer; anything else is logged and the
                        // click ends with no request and no message.
                        if (!long.TryParse(hdfid.Value.ToString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out userId))
                        {
                            WriteToLog("btnClearDeviceId_Click() Error Message : ", "Invalid UserId");
                            return;
                        }
                        // Produces a body such as {"UserId":123}.
                        JSONString = JsonConvert.SerializeObject(new { UserId = userId });
                        string clearDeviceIdStatus = ClearDeviceIdFromZMP(JSONString);
                        // Double quotes become spaces and Trim drops those at the ends, so a
                        // response of "123" in quotes becomes 123. Success is shown only when that
                        // text equals the hidden field value exactly.
                        clearDeviceIdStatus = clearDeviceIdStatus.Replace('"', ' ').Trim();
                        if (hdfid.Value.ToString().Equals(clearDeviceIdStatus))
                        {
                            lblMessage.ForeColor = Color.Green;
                            lblMessage.Text = "DeviceId cleared  successfuly";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the IMPORTPATH setting and appends a Log folder. For example, "D:\Import" becomes
        /// "D:\Import\Log\", which goes into logFilePath and ViewState. Only OdbcException is
        /// caught; a missing row makes ExecuteScalar return null, and the ToString call on it
        /// throws past this method.
        /// </summary>
        public void ExportDataFromSettings()
        {
            OdbcConnection con;
            string constr = "";
            constr = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            string sqlconstr = ConfigurationManager.AppSettings["SqlConnectionString"];
            // Logs only whether the setting exists, never its value.
            exp.WriteToLog("SqlConnectionString", string.IsNullOrEmpty(sqlconstr) ? "not set" : "set");
            con = new OdbcConnection(constr);

            try
            {
                con.Open();
                OdbcCommand cmd = new OdbcCommand("select name from settings where id='REPORTPATH'", con);
                cmd.ExecuteScalar().ToString();
                cmd = new OdbcCommand("select name from settings where id='IMPORTPATH'", con);
                logFilePath = cmd.ExecuteScalar().ToString();
                logFilePath += "\\Log\\";
                ViewState["logFilePath"] = logFilePath;
            }
            catch (OdbcException odbcEx)
            {
                exp.WriteToLog("Export Class, Export Constructor", odbcEx.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                    con.Close();
            }
        }
        /// <summary>
        /// Appends one entry to the daily file: a blank line, a dashed separator, the current time,
        /// then the function name and message joined by " ### ". The folder comes from ViewState or
        /// is reloaded from settings when ViewState has none. Errors while writing the file are
        /// caught and dropped.
        /// </summary>
        public void WriteToLog(string FunctionName, string message)
        {
            // One log file is used per day, named with the date as yyyyMMdd, for example
            // log_SelrarenBranh_ReportsAndMail_20240105.txt.
            logFile = "log_SelrarenBranh_ReportsAndMail_" + DateTime.Now.Date.ToString("yyyyMMdd")+ ".txt";
            string strErrorLocation = (string)System.Web.HttpContext.Current.Session["ErrorLocation"];
            string strErrorPosition = (string)System.Web.HttpContext.Current.Session["ErrorPosition"];
            
            exp.WriteToLog("WriteToLog ErrorLocation", strErrorLocation.ToString());
            exp.WriteToLog("WriteToLog ErrorPosition", strErrorPosition.ToString());

            if (ViewState["logFilePath"] != null)
                logFilePath = ViewState["logFilePath"].ToString();
            else
                ExportDataFromSettings();

            Directory.CreateDirectory(logFilePath); //This will not create a directory if it already exists
            try
            {
                if (!File.Exists(logFilePath + logFile))
                {
                    var createFile = File.Create(logFilePath + logFile);
                    createFile.Close();
                }
                TextWriter objstreamwriter = new StreamWriter(logFilePath + logFile, true);
                objstreamwriter.WriteLine(" ");
                objstreamwriter.WriteLine(" ------------------------------------------- ");
                objstreamwriter.WriteLine(DateTime.Now);
                objstreamwriter.WriteLine(FunctionName + " ### " + message);
                objstreamwriter.Close();
            }
            catch (Exception ex)
            {
                string mssg = ex.Message;
            }
        }

        /// <summary>
        /// Row shape that ClearDeviceIDFromClientDB and ActivateDeactivateUser write into
        /// selrarenclientuserlist; IsActive is a byte and is formatted into SQL as a number.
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
            public byte IsActive { get; set; }
        }
        /// <summary>
        /// POSTs the JSON text to the SelrarenPlusApiUrl setting plus "api/Data/ClearDeviceID" and
        /// returns the response body. After a logged exception it returns whatever body text was
        /// captured, which is empty if the failure came before the body was read.
        /// </summary>
        public string ClearDeviceIdFromZMP(string JSONResults)
        {
            string returnval = string.Empty;
            string response = string.Empty;
            try
            {
                string strURL = ConfigurationManager.AppSettings["SelrarenPlusApiUrl"];
                string APIName = "api/Data/ClearDeviceID";
                string baseAddress = strURL + APIName;
                if (isDebugModeOn)
                    WriteToLog("ClearDeviceIdFromZMP() baseAddress URL  : ", baseAddress);
                HttpWebRequest http = (HttpWebRequest)WebRequest.Create(new Uri(baseAddress));
                http.Accept = "application/json";
                http.ContentType = "application/json";
                http.Method = "POST";
                string parsedContent = JSONResults.ToString();
                if (isDebugModeOn)
                    WriteToLog("ClearDeviceIdFromZMP() parsedContent  Request PUT JSON  : ", parsedContent);
                // ASCIIEncoding replaces any character outside ASCII with a question mark before
                // sending.
                ASCIIEncoding encoding = new ASCIIEncoding();
                Byte[] bytes = encoding.GetBytes(parsedContent);

                Stream newStream = http.GetRequestStream();
                newStream.Write(bytes, 0, bytes.Length);
                newStream.Close();

                var response1 = http.GetResponse();
                returnval = response1.ToString();
                exp.WriteToLog("strResponse", returnval);
                var stream = response1.GetResponseStream();
                var sr = new StreamReader(stream);
                var content = sr.ReadToEnd();
                response = content.ToString();
                if (isDebugModeOn)
                    WriteToLog("ClearDeviceIdFromZMP() parsedContent  Response JSON  : ", response);
                return content.ToString();
            }
            catch (Exception Ex)
            {
                WriteToLog("ClearDeviceIdFromZMP() Error Message : ", Ex.Message + ", Response : " + response);
            }
            return response;
        }
        public void ClearDeviceIDFromClientDB(ClientUserList clientUserList, string strConnectionString)
        {
            strQuery = string.Empty;
            try
            {
                // Runs only when DeviceID is empty and ClientID is present. Convert.ToString of an
                // int is never empty, so the UserID test always passes.
                if (string.IsNullOrEmpty(clientUserList.DeviceID) && !string.IsNullOrEmpty(clientUserList.ClientID) && !string.IsNullOrEmpty(Convert.ToString(clientUserList.UserID)))
                {
                    strQuery = string.Empty;
                    string strEditDate = Convert.ToDateTime(DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
                    strQuery = "update   selrarenclientuserlist   set  [DeviceID] ='{0}',[LastEditDate]='{4}' where  ClientID='{1}' and userid='{2}' and LoginID='{3}'";
                    // Formatting null into {0} gives an empty string, so DeviceID is set to '' and
                    // LastEditDate to the current time as yyyy-MM-dd HH:mm:ss.
                    strQuery = string.Format(strQuery, null, EscapeSql(clientUserList.ClientID), clientUserList.UserID, EscapeSql(clientUserList.LoginID), strEditDate);
                    cmGen.ExecuteSQLQuery(strConnectionString, strQuery);
                }
            }
            catch (Exception Ex)
            {
                WriteToLog("ClearDeviceIDFromClientDB() Error Message : ", Ex.Message + ", SQL Query : " + strQuery);
            }
        }
        /// <summary>
        /// Requires a ClientID; the UserID test always passes because an int never converts to an
        /// empty string. The method inserts the user into selrarenclientuserlist if no row matches
        /// ClientID, userid and LoginID, and otherwise updates IsActive there. In both cases it
        /// then sets IsActive in usermaster for the same Id and login.
        /// </summary>
        public void ActivateDeactivateUser(ClientUserList clientUserList, string strConnectionString)
        {
            strQuery = string.Empty;
            try
            {
                string clientUserCount = "";
                if (!string.IsNullOrEmpty(clientUserList.ClientID) && !string.IsNullOrEmpty(Convert.ToString(clientUserList.UserID)))
                {
                    strQuery = string.Empty;
                    strQuery = "select 1 from  selrarenclientuserlist where ClientID='{0}' and userid='{1}' and LoginID='{2}'";
                    strQuery = string.Format(strQuery, EscapeSql(clientUserList.ClientID), clientUserList.UserID, EscapeSql(clientUserList.LoginID));
                    // An empty result from this existence query is taken to mean no row exists,
                    // and that chooses the insert branch.
                    clientUserCount = cmGen.ReturnScaler(strConnectionString, strQuery);
                    //if selrarenclientuserlist doesnot contain respective user same user is inserted
                    if (string.IsNullOrEmpty(clientUserCount))
                    {
                        strQuery = string.Empty;
                        int areaID = 0;
                        if (clientUserList.AreaID == 0)
                            areaID = 0;
                        else
                            areaID = clientUserList.AreaID;
                        exp.WriteToLog("areaID", areaID.ToString());
                        string strInsertDate = Convert.ToDateTime(DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
                        // Text values are quoted and have their quotes doubled; UserID, AreaID and
                        // the numeric placeholders go in unescaped because they are numbers.
                        // IsActive 1 is written as '1'.
                        strQuery = "Insert into selrarenclientuserlist(UserID,Name,LoginID,Password,DeviceID,ClientID,AreaID,IsActive,InsertedDate)Values({0},'{1}','{2}','{3}','{4}','{5}',{6},'{7}','{8}')";
                        strQuery = string.Format(strQuery, clientUserList.UserID, EscapeSql(clientUserList.Name), EscapeSql(clientUserList.LoginID), EscapeSql(clientUserList.Password), EscapeSql(clientUserList.DeviceID), EscapeSql(clientUserList.ClientID), clientUserList.AreaID, clientUserList.IsActive, strInsertDate);

                        cmGen.ExecuteSQLQuery(strConnectionString, strQuery);

                    }
                    else if (!string.IsNullOrEmpty(clientUserCount))
                    {
                        string strEditDate = Convert.ToDateTime(DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
                        strQuery = string.Empty;
                        strQuery = "update  selrarenclientuserlist set  [IsActive] ='{0}',[LastEditDate]='{4}' where  ClientID='{1}' and userid='{2}' and LoginID='{3}'";
                        strQuery = string.Format(strQuery, clientUserList.IsActive, EscapeSql(clientUserList.ClientID), clientUserList.UserID, EscapeSql(clientUserList.LoginID), strEditDate);
                        cmGen.ExecuteSQLQuery(strConnectionString, strQuery);
                    }
                    string strEditDate1 = Convert.ToDateTime(DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
                    strQuery = string.Empty;
                    // IsActive is unquoted here, e.g. IsActive 0 for UserID 42 gives "[IsActive]
                    // =0 ... where Id=42".
                    strQuery = "update  usermaster set  [IsActive] ={0},[LASTEDITDATE]='{3}' where  Id={1} and Login='{2}'";
                    strQuery = string.Format(strQuery, clientUserList.IsActive, clientUserList.UserID, EscapeSql(clientUserList.LoginID), strEditDate1);
                    cmGen.ExecuteSQLQuery(strConnectionString, strQuery);

                }
                }
            catch (Exception Ex)
            {
                WriteToLog("ActivateDeactivateUser() Error Message : ", Ex.Message + ", SQL Query : " + strQuery);
            }
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside its SQL literal: O'Neil becomes
        /// O''Neil. Null stays null, and string.Format then renders it as empty.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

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
        protected void ddlStatus_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns false and sets a message when the placeholder (index 0) is selected; any real
        /// status returns true.
        /// </summary>
        private bool Validation()
        {
            bool blnSuccess = true;
            if (ddlStatus.SelectedIndex < 1)
            {
                lblMessage.Text = "Please select status.";
                return false;
            }
            return blnSuccess;
        }
        protected void btnStatus_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Collects rows whose check box no longer matches the stored state. It adds to the table
        /// already in Session["GridPageData"], or creates an empty table with ID, Name and IsActive
        /// columns. It requires Session["ds"] from btnGo_Click or BindGrid, with ID and Selected
        /// columns in its first table.
        /// </summary>
        public void StoreGridDataOnPageIndex()
        {
            DataTable SelectedUserDT = new DataTable();
            if (Session["GridPageData"] != null)
            {
                SelectedUserDT = Session["GridPageData"] as DataTable;
            }
            else
            {
                SelectedUserDT.Columns.Add("ID", typeof(string));
                SelectedUserDT.Columns.Add("Name", typeof(string));
                SelectedUserDT.Columns.Add("IsActive", typeof(bool));
            }

            DataSet ds = (DataSet)Session["ds"];
            
            foreach (GridViewRow gvrow in dgAllExecutives.Rows)
            {
                CheckBox isActiveCHK = (CheckBox)gvrow.FindControl("chkIsActive");
                Label Name = (Label)gvrow.FindControl("lblExecutiveName");
                HiddenField hdfid = (HiddenField)gvrow.FindControl("hdfid");

                // The check box state is formatted as "True" or "False", so a match means Selected
                // still equals the box. ActiveResult finds the same ID whatever its Selected
                // value.
                DataRow[] result = ds.Tables[0].Select("ID = '" + hdfid.Value + "' and Selected = '" + isActiveCHK.Checked + "'");
                DataRow[] ActiveResult = ds.Tables[0].Select("ID = '" + hdfid.Value + "'");
                long iCount = result.LongCount();

                // No match means the user changed the box. For example, ID 17 stored with Selected
                // False and now checked adds ("17", name, true), then sets column 2 of that stored
                // row to false and accepts the change. The ID must exist in the DataSet, or
                // ActiveResult[0] throws.
                if (iCount == 0)
                {
                    SelectedUserDT.Rows.Add(hdfid.Value, Name.Text, isActiveCHK.Checked);
                    int iRowIndex = ds.Tables[0].Rows.IndexOf(ActiveResult[0]);
                    ds.Tables[0].Rows[iRowIndex][2] = false;
                    ds.AcceptChanges();
                }
            }
            // Both tables go back into session, so collected rows carry over to the next grid
            // page.
            Session["GridPageData"] = SelectedUserDT;
            Session["ds"] = ds;
            var dsexport = new System.Data.DataSet();
        }
    }
}
