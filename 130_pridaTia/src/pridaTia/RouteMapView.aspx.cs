/*
 * Code-behind for a route map page. On every request it first adds a maps script tag through
 * GenerateApiKey, then checks the session's LoginId against CONTROLMASTER and CONTROLACCESSRIGHTS,
 * sending a user who lacks the right to Menu.aspx. On the first request it fills the executive
 * dropdown from a temporary table of the login's child users and puts the current date in
 * txtToday. ConvertDataTabletoString passes the chosen executive and date to prRouteMapView. It
 * fills four count labels from the second result set and returns the first result set as a JSON
 * array of row objects. btnView_Click reruns that query and then has the browser call
 * initialize().
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Script.Serialization;
using System.Web;
using System.Web.UI.HtmlControls;

namespace pridaTia
{
    public partial class RouteMapView : System.Web.UI.Page
    {

        #region Declaration

        GenClass genClass = new GenClass();
        Export exp = new Export();
        OdbcCommand cm = new OdbcCommand();
        DataSet ds = new DataSet();
        string strLoginId;
        private SqlDataAdapter sqlDAdapter = null;
        private DataSet dSet = null;
        private SqlConnection sqlConn;
        OdbcCommand cmdUrl = null;
        OdbcConnection conUrl = null;

        /// <summary>
        /// Read once per page instance. A missing setting converts to false, while text other than
        /// true or false throws and stops the page from being built.
        /// </summary>
        readonly bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }
        protected new ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }
        /// <summary>
        /// Raised while ucId initialises, which happens before Page_Load, so the control's redirect
        /// check comes before the rights check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        #endregion

        /// <summary>
        /// Set only when the rights check below redirects to Menu.aspx. A new page object is built
        /// for each request, so it reflects only the current request's Page_Load.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {

            // Runs on every request, including postbacks, because a control added at run time is
            // not rebuilt on a postback. The returned key is not used here.
            GenerateApiKey();
            sqlConn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"]);
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // Removing every slash turns "/RouteMapView.aspx" into "RouteMapView.aspx", but it
                // also turns "/app/RouteMapView.aspx" into "appRouteMapView.aspx".
                // CONTROLMASTER.Url must be stored in this flattened form.
                string x = HttpContext.Current.Request.FilePath;

                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                string strCheckRights = string.Empty;
                // Returns a row only when the user has a rights entry for the page's Id. If
                // several CONTROLMASTER rows share the Url, only one of their Ids is checked.
                strCheckRights = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strCheckRights, conUrl);
                // The cast throws if the session value is not a string, and the catch block then
                // sends the user to the login page. A null value passes the cast.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = x.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = x.Replace("/", "");

                // A user is denied only when there is no rights row and the Url is listed in
                // CONTROLMASTER. A page with no CONTROLMASTER entry is open to any session.
                if (cm.ExecuteScalar() == null)
                {
                    if (cmdUrl.ExecuteScalar() != null)
                    {
                        // Passing false and completing the request avoids a thread abort, so the
                        // return below skips the rest of Page_Load.
                        Response.Redirect("Menu.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        isAccessDenied = true;
                        conUrl.Close();
                        return;
                    }
                }
                conUrl.Close();

                exp.WriteToLog("RouteMapView.aspx.cs :Page Load ", "");

            }
            catch (Exception es)
            {
                // Any failure in the check, such as the connection failing to open, goes to the
                // login page chosen by IsOktaLogin. Redirect with its default endResponse ends the
                // request at this point, so nothing after it in Page_Load runs.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("RouteMapView.aspx.cs :Page Load ", es.ToString());
            }

            // The dropdown is bound only on the first request, so a postback does not reset the
            // selected executive with a new DataBind.
            if (!IsPostBack)
            {

                strLoginId = (string)Session["LoginId"];

                // Code Added for Getting List of Executives for Dropdown based on the LoginId
                string strUserIds = string.Empty;
                string ConString = ConfigurationManager.AppSettings["ConnectionString"];

                OdbcConnection Odcon = new OdbcConnection(ConString);

                Odcon.Open();

          // The temporary table exists only on this connection. Filling it, selecting from it and
          // dropping it must therefore all use Odcon before it closes. The OBJECT_ID guard removes
          // any copy already present on the same connection.
          strUserIds = @" IF OBJECT_ID('tempdb..#UserIdsRouteMap') IS NOT NULL 
                     Drop TABLE #UserIdsRouteMap
                    CREATE TABLE #UserIdsRouteMap
                    (
                       UserCode varchar(15)
                    ) ";
                // The login id is placed in the SQL as a quoted literal with each quote doubled,
                // so O'Neil becomes 'O''Neil'. A null login becomes an empty string.
                strUserIds = strUserIds + " Insert into #UserIdsRouteMap exec prGetUserChildrenOnly '" + (strLoginId ?? string.Empty).Replace("'", "''") + "' ";
                
                OdbcCommand cm1 = new OdbcCommand(strUserIds, Odcon);
                cm1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                OdbcDataAdapter dap = new OdbcDataAdapter(cm1);
                dap.SelectCommand.CommandTimeout = 0;

                // A timeout of 0 means the command waits without limit.
                cm1.CommandTimeout = 0;
                cm1.ExecuteNonQuery();

                // The format gives a two-digit day, an abbreviated month name in the current
                // culture and a four-digit year. This text is later passed unchanged as @Date.
                txtToday.Text = DateTime.Now.ToString("dd-MMM-yyyy");

                dSet = new DataSet();

                strLoginId = (string)Session["LoginId"];

                lblExecutive.Text = genClass.getLabelName("SALESMAN");

                string query = string.Empty;

                      // Code Added for Getting List of Executives for Dropdown filtering based on loginid

                query = @"SELECT DISTINCT um.name, um.id
                               FROM usermaster um
                               INNER JOIN  #UserIdsRouteMap U on um.id = U.UserCode 
                               INNER JOIN MobileAppUserActivation mau ON U.UserCode = mau.UserId
                               WHERE um.type = '2'
                                 AND mau.IsActiveMobileUser = 1
                               ORDER BY um.name";

                OdbcCommand cmd = new OdbcCommand(query, Odcon);
                OdbcDataAdapter DAdapdate = new OdbcDataAdapter(cmd);
                DAdapdate.SelectCommand.CommandTimeout = 0;
                DAdapdate.Fill(dSet);



                 // Dropped explicitly before Odcon closes.
                 cmd = new OdbcCommand("DROP TABLE #UserIdsRouteMap", Odcon);
                 cmd.ExecuteNonQuery();
                 Odcon.Close();
              
                // The dropdown shows each user's name and stores the id as its value, which
                // ConvertDataTabletoString later sends as @UserId.
                ddlExecutive.DataSource = dSet;
                ddlExecutive.DataTextField = "name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();

                Page.Header.DataBind();


            }
        }

        /// <summary>
        /// Returns "[]" when the selected index is 0 or lower, and also when any step throws. In
        /// either case the count labels are left as they were.
        /// </summary>
        public string ConvertDataTabletoString()
        {
            string cs = System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"];
            ds = new System.Data.DataSet();
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(cs))
            {
                // Index 0 is treated as no executive chosen.
                if (ddlExecutive.SelectedIndex > 0)
                {
                    try
                    {
                   
                        exp.WriteToLog("RouteMapView.aspx.cs :ConvertDataTabletoString", "Inside If");

                        using (SqlCommand cmd = new SqlCommand("EXEC prRouteMapView @UserId, @Date", conn))
                        {
                            cmd.Parameters.AddWithValue("@UserId", ddlExecutive.SelectedValue.ToString());
                            // The date text from the box is sent as it is, so turning it into a
                            // date is left to the procedure.
                            cmd.Parameters.AddWithValue("@Date", txtToday.Text);

                            conn.Open();
                            sqlDAdapter = new SqlDataAdapter(cmd);
                            // Fill adds one DataTable for each result set. The code needs at least
                            // two, because reading Tables[1] throws otherwise and the method
                            // returns "[]".
                            sqlDAdapter.Fill(ds);

                            DataTable dt = ds.Tables[0];
                            DataTable dt1 = ds.Tables[1];
                            exp.WriteToLog("RouteMapView.aspx.cs :ConvertDataTabletoString", ds.Tables.Count.ToString());
                            exp.WriteToLog("RouteMapView.aspx.cs :ConvertDataTabletoString", ds.Tables[0].Rows.Count.ToString());
                            exp.WriteToLog("RouteMapView.aspx.cs :ConvertDataTabletoString", ds.Tables[0].Rows.Count.ToString());

                            // When the second result set is empty, the four labels keep their
                            // earlier text.
                            if (dt1.Rows.Count > 0)
                            {
                                lblProductive.Text = dt1.Rows[0]["ProductiveCalls"].ToString();
                            }

                            if (dt1.Rows.Count > 0)
                            {
                                lblUnproductive.Text = dt1.Rows[0]["UnProductiveCalls"].ToString();
                            }
                            if (dt1.Rows.Count > 0)
                            {
                                lblActivity.Text = dt1.Rows[0]["Activity"].ToString();
                            }
                            if (dt1.Rows.Count > 0)
                            {
                                lblTotal.Text = dt1.Rows[0]["TotalCalls"].ToString();
                            }

                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                            Dictionary<string, object> row;
                            // Each row becomes a dictionary keyed by column name. For example, two
                            // rows with columns A and B serialise to
                            // [{"A":…,"B":…},{"A":…,"B":…}].
                            foreach (DataRow dr in dt.Rows)
                            {
                                row = new Dictionary<string, object>();
                                foreach (DataColumn col in dt.Columns)
                                {
                                    row.Add(col.ColumnName, dr[col]);
                                }
                                rows.Add(row);
                            }
                            // If the output exceeds the serializer's MaxJsonLength, this throws
                            // and the catch block returns "[]".
                            return serializer.Serialize(rows);
                        }
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("Error in RouteMapView.aspx.cs :ConvertDataTabletoString", ex.ToString());
                        return "[]";
                    }
                }
                else
                {
                    exp.WriteToLog(" RouteMapView.aspx.cs :ConvertDataTabletoString", "Inside Else no data ");
                    return "[]";
                }
            }

        }

        /// <summary>
        /// Skipped when Page_Load denied access. The returned JSON is discarded here, so the call
        /// only refreshes the count labels.
        /// </summary>
        protected void btnView_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            this.ConvertDataTabletoString();
            // Call the client-side JS function to reload the map
            ScriptManager.RegisterStartupScript(this, this.GetType(), "reloadMap", "initialize();", true);
        }



        /// <summary>
        /// Reads the Name column of the SETTINGS row whose id is GoogleAPIKey and returns it, or an
        /// empty string when there is no row, the value is null or reading fails.
        /// </summary>
        public string GenerateApiKey()
        {
            string apiKey = "";
            try
            {
                // Fetch the API key from the database
                using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]))
                {
                    conn.Open();
                    string query = "SELECT Name FROM SETTINGS WHERE id = 'GoogleAPIKey'";
                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            // Read returns false when no row matches, which leaves the key empty
                            // and leads to the warning below.
                            if (reader.Read() && reader["Name"] != null && reader["Name"] != DBNull.Value)
                            {
                                apiKey = reader["Name"].ToString();
                            }
                        }
                    }
                }


                // If API key is found, dynamically add the script tag to the head
                if (!string.IsNullOrEmpty(apiKey))
                {
                    // The async and defer attributes stop the script download from blocking page
                    // parsing. The placeholder holds the tag, so it is rendered wherever
                    // scriptPlaceholder sits in the markup.
                    string scriptTag = "<script async defer src=\"https://maps.googleapis.com/maps/api/js?key=" + apiKey + "\"></script>";
                    scriptPlaceholder.Controls.Add(new LiteralControl(scriptTag));
                }
                else
                {
                    exp.WriteToLog("Warning", "Google API Key not found in SETTINGS table.");
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Error retrieving API key: ", ex.Message);
                // Returns whatever was read before the failure. A key read successfully is still
                // returned if adding the tag throws, even though no tag was added.
                return apiKey;
            }
            return apiKey;
        }
    }
}
