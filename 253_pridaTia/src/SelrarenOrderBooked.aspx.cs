/*
 * Serves an order-booking report page. Page_Load first checks the caller's rights to this page's
 * URL. When the page is registered but not granted, it redirects to the menu and sets
 * isAccessDenied, so each postback handler returns at once. On the first request it fills the
 * filter drop-downs (city, executive, distributor, route, collection type) from ODBC and SqlClient
 * queries scoped to the login id, which comes from the session or, when the query string carries
 * userid and password, from IsAuthorizedUser. btnView_Click turns the filters into a positional
 * call of prOrderBookingReport, binds the result to the grid and keeps it in Session for
 * Export_Click. It also stores the criteria, with the dates swapped for period tokens, under a
 * timestamped Session key that lnkBtnFavoutrite_Click reads later.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Linq;
using System.Data.Odbc;
using System.Web.Services;

namespace pridaTia
{
    public partial class SelrarenOrderBooked : System.Web.UI.Page
    {
        #region Variable Declaration

        /// <summary>
        /// Filled from Session["UserId"] in Page_Load and passed as the first argument of the
        /// report procedure. It is a different value from strLoginId, which scopes the drop-downs.
        /// </summary>
        private string strUserId = string.Empty;

        GenClass genClass = new GenClass();
        DataSet ds = new DataSet();
        Export exp = new Export();
        /// <summary>
        /// Month that starts the year for the year-to-date, previous-year and till-date period
        /// options in cmbOption_SelectedIndexChanged.
        /// </summary>
        int FirstMonth = 4;
        string isContain = "";
        string errorMsg = "";
        string usertype = string.Empty;
        string userarea = string.Empty;
        string username = string.Empty;
        string strUseAreaID = string.Empty;
        string strText = "";
        string strCriteria = string.Empty;
        string dtTimeStamp = string.Empty;
        GenClass objGen = new GenClass();
        /// <summary>
        /// The same "ConnectionString" setting feeds every ODBC connection on the page, while the
        /// SqlClient queries use the separate "SqlConnectionString" setting.
        /// </summary>
        private string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
        string query = string.Empty;
        /// <summary>
        /// Chooses which login page Page_Load sends the user to when its access check throws.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        protected void ucId_Init(object sender, EventArgs e)
        {
            // Runs at the control's Init, before Page_Load and its access check.
            ucId.Redirect();
        }
        private string strQuery = string.Empty;
        private string strLoginId;
        private SqlDataAdapter sqlDAdapter;
        private DataSet dSet;
        private SqlConnection sqlConn;
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;
        private OdbcCommand cm;

        #endregion

        /// <summary>
        /// Set only by Page_Load when access is refused. The redirect there does not end page
        /// processing, so every postback handler tests this flag and returns before doing any work.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            string absolutePath;
            try
            {
                // Access check: a fresh ODBC connection is opened just for the two lookups below
                // and closed on both exit paths.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                absolutePath = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a row only when the logged-in user has a CONTROLACCESSRIGHTS entry for
                // the control whose Url matches this page.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The URL key is the request path with every slash removed, so
                // "/app/SelrarenOrderBooked.aspx" is looked up as "appSelrarenOrderBooked.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = absolutePath.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = absolutePath.Replace("/", "");

                // Access is refused only when the user has no rights row and the page is
                // registered in CONTROLMASTER. A page with no CONTROLMASTER entry is open to
                // everyone.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false lets the page lifecycle continue, and CompleteRequest skips
                    // the rest of the pipeline, so the flag and the return stop this method and
                    // the handlers.
                    Response.Redirect("Menu.aspx", false);

                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();

                exp.WriteToLog("SelrarenOrderBooked.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check, such as a missing connection or an empty
                // session, sends the user back to a login page chosen by the Okta setting.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("SelrarenOrderBooked.aspx.cs :Page Load ", ex.ToString());
            }

            if (Session["UserId"] != null)
            {
                strUserId = Session["UserId"].ToString();
            }
            // Only created here, not opened. The SqlDataAdapter.Fill calls below open and close it
            // themselves.
            sqlConn = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);

            // Clears these two session entries on every load of this page.
            Session["UType"] = null;
            Session["USession"] = null;


            strText = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select ControlName from reportcontrolMaster where ControlId='DISTRIBUTOR'");

            OdbcConnection ConnUse = new OdbcConnection(strConnetionString);
            ConnUse.Open();
            // ConnUse stays open for the whole first-request block and is closed at the end of
            // Page_Load.
            if (!string.IsNullOrEmpty(strText))
            {
                lblDistributor.Text = strText + ":";
            }
            // When both userid and password are in the query string, IsAuthorizedUser sets
            // strLoginId from the database and the session value is ignored.
            if (Request.QueryString.AllKeys.Contains("password") && Request.QueryString.AllKeys.Contains("userid"))
            {
                IsAuthorizedUser();
            }
            else
            {
                strLoginId = ((string)Session["LoginId"]);
            }
            // The drop-downs and default dates are filled only on the first request. Postbacks
            // keep their items and selections through view state.
            if (!IsPostBack)
            {

                string levelname =
                    "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'CitySequence' and settings.name=AreaLevelsequence.seqno";
                string Level = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], levelname);
                // The column name comes from settings, so a level name of "City" yields "select
                // distinct CityId as Id,City as Name from arealevelmaster where City<>'' order by
                // City".
                string CitySQuery = "select distinct  " + Level + "Id as Id," + Level + " as Name from arealevelmaster where " + Level
                               + "<>'' order by " + Level;
                ddlCity.DataSource = objGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], CitySQuery); ;
                ddlCity.DataTextField = "Name";
                ddlCity.DataValueField = "ID";
                ddlCity.DataBind();
                // A string inserted at index 0 gets the same text as its value. This is why the
                // filters treat SelectedIndex 0 as "no filter".
                ddlCity.Items.Insert(0, "Select " + Level);

                // Looks up the logged-in user's area, which scopes the distributor list below. If
                // no row comes back, strUseAreaID stays empty.
                strQuery = "select AreaId from UserMaster where id=?";
                OdbcCommand cmTemp = new OdbcCommand(strQuery, ConnUse);
                cmTemp.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;

                object objAreaId = cmTemp.ExecuteScalar();


                if (objAreaId != null && objAreaId != DBNull.Value)
                {
                    strUseAreaID = objAreaId.ToString();
                }



                // Default period: the first day of the current month up to today, in the same
                // dd-MMM-yyyy form that the report call receives.
                txtFrmDate.Text = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, 1).ToString("dd-MMM-yyyy");
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                dSet = new DataSet();
                lblExecutive.Text = genClass.getLabelName("SALESMAN");
                lblRoute.Text = genClass.getLabelName("ROUTE");
                lblCustomer.Text = genClass.getLabelName("PARTY");
                // Lists the executives under the login id, as returned by fnGetUserChildren,
                // ordered by name.
                strQuery = "SELECT USERCODE,USERNAME from fnGetUserChildren(@LoginId) order by USERNAME";


                SqlCommand cmdExUser = new SqlCommand(strQuery, sqlConn);
                cmdExUser.Parameters.Add(new SqlParameter("@LoginId", SqlDbType.VarChar)).Value = strLoginId;

                sqlDAdapter = new SqlDataAdapter(cmdExUser);
                // A timeout of 0 lets the query run without limit.
                sqlDAdapter.SelectCommand.CommandTimeout = 0;

                sqlDAdapter.Fill(dSet);
                ddlExecutive.DataSource = dSet;
                ddlExecutive.DataTextField = "USERNAME";
                ddlExecutive.DataValueField = "USERCODE";
                ddlExecutive.DataBind();
                ddlExecutive.Items.Insert(0, "Select Executive");

                // AreaParentId is matched by substring: an area id "12" becomes the pattern
                // "%12%", which also matches ids such as "112". An empty area id gives "%%", which
                // matches every non-null AreaParentId.
                strQuery = "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like (?)) order by distributor ASC ";

                OdbcCommand cmdDistributorTest = new OdbcCommand(strQuery, ConnUse);
                ds = new DataSet();
                cmdDistributorTest.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = "%" + strUseAreaID + "%";

                OdbcDataAdapter da = new OdbcDataAdapter();
                da.SelectCommand = cmdDistributorTest;
                da.Fill(ds);

                ddlDistributor.DataSource = ds;
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "ID";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 1));

                DataSet dSetCollectionRpt = new DataSet();
                // Routes are limited to customers that fnGetCustomersOnly returns for the login
                // id, skipping blank route names.
                strQuery = "select distinct RouteName,RouteID from PCustomer where customerid in (select distinct customerid from fnGetCustomersOnly(@LoginId)) and RouteName <> '' order by RouteName";


                SqlCommand cmdTempTest = new SqlCommand(strQuery, sqlConn);
                cmdTempTest.Parameters.Add(new SqlParameter("@LoginId", SqlDbType.VarChar)).Value = strLoginId.ToString();


                sqlDAdapter = new SqlDataAdapter(cmdTempTest);
                sqlDAdapter.SelectCommand.CommandTimeout = 0;
                sqlDAdapter.Fill(dSetCollectionRpt);
                ddlRoute.DataSource = dSetCollectionRpt;
                ddlRoute.DataTextField = "RouteName";
                ddlRoute.DataValueField = "RouteID";
                ddlRoute.DataBind();
                ddlRoute.Items.Insert(0, "Select Route");

                // Adds a synthetic "All" row with Id -1 to the collection types, and a placeholder
                // is then inserted above it at index 0.
                string strType = "select Id,[Type] as Name from SelrarenPlusCollectionType union select -1 as Id,'All' as Name " +
                           "";
                DataSet dtType = objGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], strType); ;
                ddlCollectionType.DataSource = dtType;
                ddlCollectionType.DataTextField = "Name";
                ddlCollectionType.DataValueField = "ID";
                ddlCollectionType.DataBind();
                ddlCollectionType.Items.Insert(0, "Select CollectionType");
                // Initialises the autocomplete context key and disables Export until a report has
                // been viewed.
                SetContextKey();
            }
            ConnUse.Close();
        }

        /// <summary>
        /// Resolves the login from query-string credentials. The password is MD5-hashed with
        /// PasswordPolicyHelper before being compared with usermaster.password. Any exception is
        /// only logged.
        /// </summary>
        private void IsAuthorizedUser()
        {
            try
            {
                exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");
                string constrStr = ConfigurationManager.AppSettings["ConnectionString"].ToString();

                if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
                {
                    DataSet dsDetails = new DataSet();
                    string strSQ = "select id, Name, type, Areaid from usermaster where Login=? and password=?";
                    OdbcCommand cmdDetails = new OdbcCommand(strSQ, new OdbcConnection(constrStr));
                    cmdDetails.Parameters.Add(new OdbcParameter("Login", OdbcType.VarChar)).Value = Request.QueryString["userid"].ToString();
                    cmdDetails.Parameters.Add(new OdbcParameter("password", OdbcType.VarChar)).Value = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString());
                    OdbcDataAdapter daDetails = new OdbcDataAdapter(cmdDetails);
                    daDetails.Fill(dsDetails);
                    if (dsDetails != null)
                    {
                        // When several rows match, the fields keep the values of the last row.
                        // When none match, strLoginId is left unset and username, usertype and
                        // userarea stay empty.
                        for (int iRolePointsCount = 0; iRolePointsCount < dsDetails.Tables[0].Rows.Count; iRolePointsCount++)
                        {
                            strLoginId = dsDetails.Tables[0].Rows[iRolePointsCount]["id"].ToString();
                            username = dsDetails.Tables[0].Rows[iRolePointsCount]["Name"].ToString();
                            usertype = dsDetails.Tables[0].Rows[iRolePointsCount]["type"].ToString();
                            userarea = dsDetails.Tables[0].Rows[iRolePointsCount]["Areaid"].ToString();
                        }
                    }
                }

                exp.WriteToLog("IsAuthorizedUser", "End IsAuthorizedUser code");
                exp.WriteToLog("username", username);
                exp.WriteToLog("usertype", usertype);
                exp.WriteToLog("userarea", userarea);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
            }
        }


        /// <summary>
        /// Runs the report. The call is built with ODBC "?" placeholders only for the filters that
        /// are set, and unset filters become literal '' arguments. This keeps the number of
        /// placeholders equal to the number of queryParams entries, in the same order.
        /// </summary>
        protected void btnView_Click(object sender, EventArgs e)
        {
            // Skips everything when Page_Load refused access in this same request.
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                string strQuery = string.Empty;
                List<string> queryParams = new List<string>();

                // The first argument is always strUserId. Example with only an executive chosen:
                // "Exec prOrderBookingReport ?, ?,'',?,?,'','','','0',?,'0'" with parameters
                // strUserId, executive, from date, to date, collection type.
                strQuery = "Exec prOrderBookingReport ?, ";
                queryParams.Add(strUserId);

                lblErrorMsg.Text = "";

                var strUser = ""; var strPartyCode = ""; var strFrmDate = ""; var strToDate = ""; var strRouteId = "";
                var strDist = ""; var strCityId = ""; var strIsCSV = ""; var strColType = ""; var strIsparentindividual = "";

                // Index 0 is the "Select Executive" placeholder, so only a real choice adds a
                // parameter.
                if (ddlExecutive.SelectedIndex > 0)
                {
                    strQuery = strQuery + "?,";
                    queryParams.Add(ddlExecutive.SelectedValue);

                    strUser = ddlExecutive.SelectedValue;
                }
                else
                {
                    strQuery = strQuery + "'',";
                    strUser = "";
                }

                // The customer filter needs both the typed code and the hidden id. Clearing the
                // text box alone is enough to drop it.
                if (txtCustomerCode.Text != "" && hdfCustomerid.Value.ToString() != "")
                {
                    strQuery = strQuery + "?,";
                    queryParams.Add(hdfCustomerid.Value);
                    strPartyCode = hdfCustomerid.Value;


                }
                else
                {
                    strQuery = strQuery + "'',";
                    strPartyCode = "";
                }

                // Both dates are always passed as entered, as text in dd-MMM-yyyy form when set by
                // the period options.
                strQuery = strQuery + "?,?,";
                queryParams.Add(txtFrmDate.Text);
                queryParams.Add(txtToDate.Text);
                strFrmDate = txtFrmDate.Text;
                strToDate = txtToDate.Text;

                if (ddlRoute.SelectedIndex > 0)
                {
                    strQuery = strQuery + "?,";
                    queryParams.Add(ddlRoute.SelectedValue);

                    strRouteId = ddlRoute.SelectedValue;
                }
                else
                {
                    strQuery = strQuery + "'',";
                    strRouteId = "";
                }

                if (ddlDistributor.SelectedIndex > 0)
                {
                    strQuery = strQuery + "?,";
                    queryParams.Add(ddlDistributor.SelectedValue);

                    strDist = ddlDistributor.SelectedValue;
                }
                else
                {
                    strQuery = strQuery + "'',";
                    strDist = "";
                }

                if (ddlCity.SelectedIndex > 0)
                {
                    strQuery = strQuery + "?,";
                    queryParams.Add(ddlCity.SelectedValue);

                    strCityId = ddlCity.SelectedValue;
                }
                else
                {
                    strQuery = strQuery + "'',";
                    strCityId = "";
                }

                // IsCSV and IsParentIndividual are written as quoted literals '1' or '0', not as
                // parameters, so they add nothing to queryParams.
                if (chkIsCSV.Checked)
                {
                    strQuery = strQuery + "'" + 1 + "',";
                    strIsCSV = "1";


                }
                else
                {
                    strQuery = strQuery + "'0',";
                    strIsCSV = "0";
                }

                if (ddlCollectionType.SelectedIndex > 0)
                {
                    strQuery = strQuery + "?,";
                    queryParams.Add(ddlCollectionType.SelectedValue.ToString());

                    strColType = "'" + ddlCollectionType.SelectedValue.ToString() + "'";


                    // Collection type "2" is the single-date mode set up by
                    // ddlCollectionType_SelectedIndexChanged, where only the From box is enabled.
                    // It requires that box to be filled.
                    if (ddlCollectionType.SelectedValue == "2")
                    {
                        if (string.IsNullOrEmpty(txtFrmDate.Text))
                        {
                            lblErrorMsg.Text = "Please Select Date";
                            return;
                        }
                    }

                    if (chkIsParentIndividual.Checked)
                    {
                        strQuery = strQuery + "'" + 1 + "'";
                        strIsparentindividual = "1";
                    }
                    else
                    {
                        strQuery = strQuery + "'0'";
                        strIsparentindividual = "0";
                    }
                    // Human-readable criteria kept in ViewState and, after the date rewrite below,
                    // in Session for the favourites page. The "FromDate:", "ToDate:" and "Route"
                    // markers are what the Substring arithmetic below depends on.
                    strCriteria = "Executive:" + strUser + " CustomerCode:" + strPartyCode + " FromDate:" + txtFrmDate.Text + " ToDate:" + txtToDate.Text + " Route:" + strRouteId + " Distributor:" + strDist;
                    strCriteria = strCriteria + " City:" + strCityId + " IsCSV:" + strIsCSV + " CollectionType:" + strColType
                                  + " IsParentIndividual:" + strIsparentindividual;

                    // Removes any trailing comma. The string already ends with the quoted '0' or
                    // '1' literal added just above.
                    strQuery = strQuery.TrimEnd(',');

                    OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                    OdbcDataAdapter adap = new OdbcDataAdapter(strQuery, conn);
                    foreach (string paramValue in queryParams)
                    {
                        adap.SelectCommand.Parameters.Add(new OdbcParameter("", OdbcType.VarChar)).Value = paramValue;
                    }
                    adap.SelectCommand.CommandTimeout = 0;
                    // On a postback ds is the fresh DataSet from the field initializer, because
                    // Page_Load's distributor fill runs only on the first request.
                    adap.Fill(ds);

                    // Kept in Session so Export_Click can write the same rows without querying
                    // again.
                    Session["OrderBooked"] = ds;
                    dgOrderBooked.DataSource = ds;
                    dgOrderBooked.DataBind();
                    Export.Enabled = true;
                    ViewState["strCriteria"] = strCriteria;

                    // Each period option swaps the literal dates in strCriteria for tokens naming
                    // the relative period, so a saved favourite refers to the period rather than
                    // fixed dates.
                    if (cmbOption.SelectedIndex == 0)
                    {
                        string frm = "", to = "";
                        // The start skips the 9-character "FromDate:" label. The length subtracts
                        // that label and the following space: for "FromDate:ABC ToDate:", "ToDate"
                        // sits 13 characters after "FromDate:", so the length is 13 - 10 = 3,
                        // giving "ABC". The ToDate extraction does the same with its 7-character
                        // label.
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                      strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                      strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        // Replace changes every occurrence, so if the two dates are equal, the
                        // first Replace already turns both into the from token.
                        strCriteria = strCriteria.Replace(frm, "{frmn}").Replace(to, "{tomn}");
                    }

                    if (cmbOption.SelectedIndex == 1)
                    {
                        string frm = "", to = "";
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                     strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                     strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        strCriteria = strCriteria.Replace(frm, "{fryr}").Replace(to, "{toyr}");
                    }

                    if (cmbOption.SelectedIndex == 2)
                    {
                        string frm = "", to = "";
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                      strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                      strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        strCriteria = strCriteria.Replace(frm, "{frpmn}").Replace(to, "{topmn}");
                    }

                    if (cmbOption.SelectedIndex == 3)
                    {
                        string frm = "", to = "";
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                      strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                      strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        strCriteria = strCriteria.Replace(frm, "{frpyr}").Replace(to, "{topyr}");
                    }
                    if (cmbOption.SelectedIndex == 4)
                    {
                        string frm = "", to = "";
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                      strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                      strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        // Last N Days keeps only a from token and marks the to date with "{-}".
                        strCriteria = strCriteria.Replace(frm, "{frndt}").Replace(to, "{-}");
                    }

                    if (cmbOption.SelectedIndex == 5)
                    {
                        string frm = "", to = "";
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                      strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                      strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        strCriteria = strCriteria.Replace(frm, "{frwk}").Replace(to, "{towk}");
                    }
                    if (cmbOption.SelectedIndex == 6)
                    {
                        string frm = "", to = "";
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                      strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                      strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        strCriteria = strCriteria.Replace(frm, "{frpwk}").Replace(to, "{topwk}");
                    }
                    if (cmbOption.SelectedIndex == 7)
                    {
                        string frm = "", to = "";
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                      strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                      strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        // Options 7, 9 and 10 blank both dates to "{}" instead of storing a period
                        // token.
                        strCriteria = strCriteria.Replace(frm, "{}").Replace(to, "{}");
                    }
                    if (cmbOption.SelectedIndex == 8)
                    {
                        string frm = "", to = "";
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                      strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                      strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        // Yesterday uses the same token for both ends, matching the single day set
                        // by cmbOption_SelectedIndexChanged.
                        strCriteria = strCriteria.Replace(frm, "{yesterday}").Replace(to, "{yesterday}");
                    }
                    if (cmbOption.SelectedIndex == 9)
                    {
                        string frm = "", to = "";
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                      strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                      strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        strCriteria = strCriteria.Replace(frm, "{}").Replace(to, "{}");
                    }
                    if (cmbOption.SelectedIndex == 10)
                    {
                        string frm = "", to = "";
                        frm = strCriteria.Substring(strCriteria.IndexOf("FromDate:") + 9,
                                      strCriteria.IndexOf("ToDate") - strCriteria.IndexOf("FromDate:") - 10);
                        to = strCriteria.Substring(strCriteria.IndexOf("ToDate:") + 7,
                                      strCriteria.IndexOf("Route") - strCriteria.IndexOf("ToDate:") - 8);
                        strCriteria = strCriteria.Replace(frm, "{}").Replace(to, "{}");
                    }

                    // Stamp in yyyyMMMddhhmmss form with a 12-hour clock, prefixed by the user id.
                    // It makes the Session keys below unique for this view, and
                    // lnkBtnFavoutrite_Click finds them through Session["dtTimeStamp"].
                    string TimeStamp = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                    dtTimeStamp = (string)Session["UserId"] + TimeStamp;
                    Session["dtTimeStamp"] = dtTimeStamp;
                    // Stores the control id for this report under the stamped key, and the
                    // favourites link passes it on in its URL.
                    Session["ControlId" + dtTimeStamp] = "595";
                    lnkBtnFavoutrite.Visible = true;
                    Session["fvrowGrp" + dtTimeStamp] = "";
                    // The token-rewritten criteria are stored as the favourite's selection, and
                    // the favourite link is shown only once a report has run.
                    Session["selection" + dtTimeStamp] = strCriteria;
                }
                else
                {
                    lblErrorMsg.Text = "Please Select Collection Type For Report";
                }
            }
            catch (OdbcException Excep)
            {
                exp.WriteToLog("SelrarenOrderBooked.aspx.cs :btnView_Click()", Excep.ToString());
            }
        }

        /// <summary>
        /// Clears the grid and rebuilds the autocomplete context key from the current executive and
        /// route. Examples: executive "E1" with route "R5" gives "E1,R5"; no executive and no route
        /// gives "&lt;loginId&gt;,".
        /// </summary>
        private void SetContextKey()
        {
            dgOrderBooked.DataSource = null;
            dgOrderBooked.DataBind();

            string strcustomerkeyvalues = string.Empty;
            // Without a chosen executive the logged-in user's own id scopes the customer
            // suggestions.
            if (ddlExecutive.SelectedIndex > 0)
            {
                strcustomerkeyvalues = strcustomerkeyvalues + Convert.ToString(ddlExecutive.SelectedValue) + ",";
            }
            else
            {
                strcustomerkeyvalues = strcustomerkeyvalues + strLoginId + ",";
            }

            if (ddlRoute.SelectedIndex > 0)
            {
                strcustomerkeyvalues = strcustomerkeyvalues + Convert.ToString(ddlRoute.SelectedValue);
            }
            aceCname.ContextKey = strcustomerkeyvalues;
            // Export stays disabled until btnView_Click binds new data, because any filter change
            // here clears the grid.
            Export.Enabled = false;
        }

        /// <summary>
        /// Refreshes the autocomplete key and rebuilds the distributor list for the area of the
        /// newly chosen executive.
        /// </summary>
        protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            SetContextKey();
            OdbcConnection ConnUse = new OdbcConnection(strConnetionString);
            strQuery = "select AreaId from UserMaster where id= ?";
            ConnUse.Open();
            OdbcCommand cmTemp = new OdbcCommand(strQuery, ConnUse);
            // When the placeholder is chosen, SelectedValue is its text "Select Executive". No
            // user matches it, strUseAreaID stays empty, and the list below falls back to the "%%"
            // pattern.
            cmTemp.Parameters.Add(new OdbcParameter("", OdbcType.VarChar)).Value = ddlExecutive.SelectedValue;
            cmTemp.CommandTimeout = 0;
            object objAreaId = cmTemp.ExecuteScalar();
            if (objAreaId != null && objAreaId != DBNull.Value)
            {
                strUseAreaID = objAreaId.ToString();
            }
            // The same substring area match as in Page_Load, here reusing cmTemp with its
            // parameters cleared and new command text.
            strQuery =
                "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like (?)) order by distributor ASC ";

            cmTemp.Parameters.Clear();
            cmTemp.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = "%" + strUseAreaID + "%";

            ds = new DataSet();
            cmTemp.Connection = ConnUse;
            cmTemp.CommandText = strQuery;
            cmTemp.CommandTimeout = 0;

            OdbcDataAdapter da = new OdbcDataAdapter();
            da.SelectCommand = cmTemp;
            da.Fill(ds);
            ConnUse.Close();

            ddlDistributor.DataSource = ds;
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "ID";
            ddlDistributor.DataBind();
            // Rebinding clears any previous distributor choice and restores the placeholder at
            // index 0.
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 1));
        }

        protected void ddlRoute_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            SetContextKey();
        }

        /// <summary>
        /// Writes the last viewed report, taken from Session["OrderBooked"], to an .xls file in the
        /// page's folder and opens it in a new browser window through a startup script. Errors are
        /// only logged.
        /// </summary>
        protected void Export_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            string reportTitle = "Selraren Order Booked";
            exp.WriteToLog("Export_Click() Function :", reportTitle);
            string strData;
            string strNewCriteria = string.Empty;
            try
            {
                string sFileName = String.Empty;
                string sPath = String.Empty;
                string strFileName1 = (string)Session["UserName"];

                // File name: session user name + "_SelrarenOrderBooked_" + a second-resolution
                // stamp + ".xls". An existing file with the same name is deleted first so
                // AppendText starts from an empty file.
                sFileName = strFileName1 + "_SelrarenOrderBooked_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                sPath = Server.MapPath(sFileName);
                if (File.Exists(sPath))
                {
                    File.Delete(sPath);
                }
                // ddlExecutive.SelectedItem is concatenated as a ListItem, which renders its text,
                // so the placeholder shows as "Select Executive" when no executive is chosen.
                string strReportTile = "Generated for " + ddlExecutive.SelectedItem + ", Generated On " +
                                       DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
                string strselection = "Period: " + txtFrmDate.Text + " to " + txtToDate.Text;

                // The extra criteria line lists the customer only when the hidden id is set, and
                // the route only when one is chosen.
                if (hdfCustomerid.Value != "")
                {
                    strNewCriteria = lblCustomer.Text + " " + txtCustomerCode.Text;
                }

                if (ddlRoute.SelectedIndex > 0)
                {
                    strNewCriteria = strNewCriteria + " Route:" + ddlRoute.SelectedItem;
                }
                // Export_Master_Excel returns the whole document as one string, which is appended
                // to the new file in a single write.
                strData = exp.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], genClass.getPageHeading(Path.GetFileName(Request.Path), 1), strReportTile, strselection,
                          strNewCriteria, (DataSet)Session["OrderBooked"], true, true);
                StreamWriter w1 = File.AppendText(sPath);
                w1.WriteLine(strData);
                w1.Close();

                // Session["IsExcel"] must hold "True" or "False". When it is true, the written
                // file is converted with SaveAsExcel.
                bool IscsvExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (IscsvExcel)
                {
                    genClass.SaveAsExcel(sPath);
                }
                string Script = "<script language=JavaScript>window.open('" + sFileName + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // Registers the script at most once per response under the key "clientScript".
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", Script);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelrarenOrderBooked.aspx.cs :Export_Click()", ex.ToString());

            }
        }

        /// <summary>
        /// Puts the filters back to their first-load state: placeholders, the current-month dates,
        /// no customer text, an empty context key and an empty grid.
        /// </summary>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                ddlExecutive.SelectedIndex = 0;
                ddlRoute.SelectedIndex = 0;
                ddlDistributor.SelectedIndex = 0;
                ddlCity.SelectedIndex = 0;
                txtFrmDate.Text = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, 1).ToString("dd-MMM-yyyy");
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                // Emptying the customer text is enough to drop the customer filter in
                // btnView_Click, which also checks this box.
                txtCustomerCode.Text = string.Empty;
                aceCname.ContextKey = string.Empty;
                dgOrderBooked.DataSource = null;
                dgOrderBooked.DataBind();
                ddlCollectionType.SelectedIndex = 0;
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("SelrarenOrderBooked.aspx.cs :btnReset_Click()", Ex.ToString());
            }
        }

        /// <summary>
        /// Switches the date inputs between range mode and the single-date mode used by collection
        /// type "2".
        /// </summary>
        protected void ddlCollectionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            // In single-date mode only txtFrmDate stays enabled. btnView_Click then insists that
            // it is not empty.
            if (ddlCollectionType.SelectedValue == "2")
            {
                txtToDate.Enabled = false;
                lblFromDate.Text = "Date:";
            }
            else
            {

                txtToDate.Enabled = true;
                lblFromDate.Text = " From Date :";
            }
        }

        #region Image
        /// <summary>
        /// Page method called from the client with an id. It returns the relative URL of the image
        /// gallery for that order and writes the id and URL to the log.
        /// </summary>
        [WebMethod]
        public static string ShowImage(string strNewPartyId)
        {
            Export ZylemniOrderBooked = new Export();

            // If the id contains an underscore anywhere, its first character is dropped: "_123"
            // gives "123", and "A_1" gives "_1".
            if (strNewPartyId.Contains("_"))
            {
                strNewPartyId = strNewPartyId.Remove(0, 1);
            }
            ZylemniOrderBooked.WriteToLog(" SelrarenOrderBooked.aspx.cs :ShowImage(),  ID=" + strNewPartyId + " ", "ShowImage  ");
            string strContentData = "ImageGallary.aspx?OrderId=" + strNewPartyId;
            ZylemniOrderBooked.WriteToLog(" SelrarenOrderBooked.aspx.cs :ShowImage(),  Content =" + strContentData + " ", "ShowImage  ");
            return strContentData;
        }
        #endregion
        /// <summary>
        /// Handles the N-days box. For Last N Days (option 4) it sets the range to today minus N
        /// days through today. For option 7 it only checks that the day is between 1 and 31.
        /// </summary>
        protected void txtNDays_TextChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Example: N = 7 gives a From date 7 days before today and a To date of today, so the
            // range spans 8 calendar days.
            if (cmbOption.SelectedIndex == 4)
            {
                DateTime _Todt = DateTime.Today;

                if (!IsNumeric(txtNDays.Text))
                {
                    lblDateMessage.Text = "Enter Valid N Days.";
                }
                else
                {
                    TimeSpan _Tsn = new TimeSpan(Int32.Parse(txtNDays.Text), 0, 0, 0);
                    DateTime _PrevDt = _Todt.Subtract(_Tsn);
                    txtFrmDate.Text = _PrevDt.ToString("dd-MMM-yyyy");
                    txtToDate.Text = _Todt.ToString("dd-MMM-yyyy");
                }
            }

            // For an empty box under option 4, the "Enter Valid N Days." message set above is
            // replaced here by the blank-days message.
            if (txtNDays.Text == "")
            {
                errorMsg = "";
                isContain = "YES";
                lblDateMessage.Text = "";
                lblDateMessage.Text = "Days Cannot Be Blank";
                txtNDays.Focus();
                return;
            }

            // The upper bound of 31 is checked only for option 7, after the blank check has
            // already returned.
            if (cmbOption.SelectedIndex == 7)
            {
                if (!IsNumeric(txtNDays.Text) || Int32.Parse(txtNDays.Text) <= 0 || Int32.Parse(txtNDays.Text) > 31)
                {
                    errorMsg = "";
                    isContain = "YES";
                    lblDateMessage.Text = "";
                    lblDateMessage.Text = "Day Cannot be less than 0 and greater than 31";
                    txtNDays.Focus();
                    return;
                }
            }
            exp.WriteToLog(" SelrarenOrderBooked.aspx.cs :txtNDays_TextChanged()", isContain);
            exp.WriteToLog(" SelrarenOrderBooked.aspx.cs :txtNDays_TextChanged()", errorMsg);
        }
        /// <summary>
        /// True for anything Int32.TryParse accepts with its default style, including a leading
        /// sign such as "-5" and surrounding spaces.
        /// </summary>
        private bool IsNumeric(string NDays)
        {
            int i32Days;
            if (Int32.TryParse(NDays, out i32Days))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fills the From/To boxes for the chosen period option, and the same index order is used
        /// for the criteria tokens in btnView_Click. The N-days box is hidden and set to
        /// auto-postback first, and options 4 and 7 show it again.
        /// </summary>
        protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The Report helper supplies the month names used in several of the date strings
            // below.
            Report rpt = new Report();
            DateTime _Today = System.DateTime.Today;
            lblNDays.Visible = false;
            txtNDays.Visible = false;
            txtNDays.AutoPostBack = true;

            #region CurrentMonth
            if (cmbOption.SelectedIndex == 0)
            {
                txtFrmDate.Enabled = false;
                txtToDate.Enabled = false;
                DateTime _Frm = new DateTime(_Today.Year, _Today.Month, 1);
                // This form does not pad the day, so it yields "1-" plus the month word, unlike
                // the dd-MMM-yyyy strings elsewhere.
                txtFrmDate.Text = _Frm.Day + "-" + rpt.getMonthInWords(_Frm.Month) + "-" + _Frm.Year;
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            }
            #endregion

            #region YearToDate
            // Year to date: before month FirstMonth the year began in the previous calendar year.
            // Example: in month 2 of year Y, the From date is 01-(month 4)-(Y-1) and the To date
            // is today.
            if (cmbOption.SelectedIndex == 1)
            {
                txtFrmDate.Enabled = false;
                txtToDate.Enabled = false;
                DateTime _Frm = System.DateTime.Today;

                if (_Frm.Month < FirstMonth)
                {
                    txtFrmDate.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (_Frm.Year - 1);
                }
                else
                {
                    txtFrmDate.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (_Frm.Year);
                }

                txtToDate.Text = _Frm.Day + "-" + rpt.getMonthInWords(_Frm.Month) + "-" + _Frm.Year;
            }
            #endregion

            #region PreviousMonth
            if (cmbOption.SelectedIndex == 2)
            {
                txtFrmDate.Enabled = false;
                txtToDate.Enabled = false;
                DateTime _FrmTo = new DateTime(_Today.Year, _Today.Month, 1);
                // From is the 1st of the previous month, wrapping to month 12 of the previous year
                // when the current month is 1.
                txtFrmDate.Text = _FrmTo.Day + "-" + rpt.getMonthInWords((_FrmTo.Month == 1 ? 12 : _FrmTo.Month - 1)) + "-" + ((_FrmTo.Month == 1 ? Convert.ToString(_FrmTo.Year - 1) : (_FrmTo.Year).ToString()));
                // _FrmTo becomes the last day of the current month. Its month and year are then
                // mapped back to the previous month for the To date.
                _FrmTo = _FrmTo.AddMonths(1);
                _FrmTo = _FrmTo.AddDays(-1);
                // Example: in month 3 of year Y the To date is DaysInMonth(Y, 2) plus month 2 and
                // year Y. In month 1 it is 31 plus month 12 and year Y-1.
                txtToDate.Text = DateTime.DaysInMonth(_FrmTo.Year, (_FrmTo.Month == 1 ? 12 : _FrmTo.Month - 1)) + "-" + rpt.getMonthInWords((_FrmTo.Month == 1 ? 12 : _FrmTo.Month - 1)) + "-" + (_FrmTo.Month == 1 ? Convert.ToString(_FrmTo.Year - 1) : (_FrmTo.Year).ToString());
            }
            #endregion

            #region PreviousYear
            // Previous year: the full year before the current one. Example: in month 6 of year Y
            // the From date is 01-(month 4)-(Y-1) and the To date is 31-(month 3)-Y, the day
            // before month 4 of Y.
            if (cmbOption.SelectedIndex == 3)
            {
                txtFrmDate.Enabled = false;
                txtToDate.Enabled = false;
                DateTime _Frm = System.DateTime.Today;

                // Before month FirstMonth the current year began last calendar year, so the
                // previous one began two years back.
                if (_Frm.Month < FirstMonth)
                {
                    txtFrmDate.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (_Frm.Year - 1 - 1);
                }
                else
                {
                    txtFrmDate.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (_Frm.Year - 1);
                }

                // The To date is the day before the next start of the year, with one year
                // subtracted when printed. For month 2 of Y: the day before 01-(month 4)-Y is
                // 31-(month 3)-Y, printed as year Y-1.
                if (_Frm.Month < FirstMonth)
                {
                    DateTime _Frm1 = new DateTime(_Frm.Year, FirstMonth, 1);
                    TimeSpan _Tsn = new TimeSpan(24, 0, 0);
                    DateTime _PrevDt = _Frm1.Subtract(_Tsn);
                    txtToDate.Text = _PrevDt.Day + "-" + rpt.getMonthInWords(_PrevDt.Month) + "-" + (_PrevDt.Year - 1); ;
                }
                else
                {
                    DateTime _Frm1 = new DateTime((_Frm.Year + 1), FirstMonth, 1);
                    TimeSpan _Tsn = new TimeSpan(24, 0, 0);
                    DateTime _PrevDt = _Frm1.Subtract(_Tsn);
                    txtToDate.Text = _PrevDt.Day + "-" + rpt.getMonthInWords(_PrevDt.Month) + "-" + (_PrevDt.Year - 1);
                }
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            #endregion

            #region Last N Days
            // Last N Days: the dates are cleared and locked, and txtNDays_TextChanged fills them
            // once N is entered.
            if (cmbOption.SelectedIndex == 4)
            {
                txtFrmDate.Enabled = false;
                txtToDate.Enabled = false;
                txtFrmDate.Text = "";
                txtToDate.Text = "";
                lblNDays.Visible = true;
                txtNDays.Visible = true;
                txtNDays.Text = "";
                lblNDays.Text = "Last N Days";
            }
            #endregion

            #region CurrentWeek

            // Current week, Sunday through Saturday, since DayOfWeek counts Sunday as 0. Example:
            // on a Wednesday (3) it subtracts 3 days to reach Sunday and adds 3 to reach Saturday.
            if (cmbOption.SelectedIndex == 5)
            {
                txtFrmDate.Enabled = false;
                txtToDate.Enabled = false;
                DateTime CurrentDate = DateTime.Today;

                int DaysToSubtract = (int)CurrentDate.DayOfWeek;
                int DaysToAdd = 6 - (int)CurrentDate.DayOfWeek;

                DateTime weekStartDate = CurrentDate.Subtract(new TimeSpan(DaysToSubtract, 0, 0, 0));
                DateTime weekEndDate = CurrentDate.Add(new TimeSpan(DaysToAdd, 0, 0, 0));

                txtFrmDate.Text = weekStartDate.ToString("dd-MMM-yyyy");
                txtToDate.Text = weekEndDate.ToString("dd-MMM-yyyy");

            }
            #endregion
            #region PreviousWeek

            // Previous week: the Sunday seven days before this week's Sunday, through the Saturday
            // six days after it.
            if (cmbOption.SelectedIndex == 6)
            {
                txtFrmDate.Enabled = false;
                txtToDate.Enabled = false;
                DateTime CurrentDate = DateTime.Today;

                int DaysToSub = (int)CurrentDate.DayOfWeek;
                DateTime firstDay = CurrentDate.Subtract(new TimeSpan(DaysToSub, 0, 0, 0));
                DateTime FirstDayOfLastWeek = firstDay.Subtract(new TimeSpan(7, 0, 0, 0));
                DateTime LastDayOfLastWeek = FirstDayOfLastWeek.Add(new TimeSpan(6, 0, 0, 0));

                txtFrmDate.Text = FirstDayOfLastWeek.ToString("dd-MMM-yyyy");
                txtToDate.Text = LastDayOfLastWeek.ToString("dd-MMM-yyyy");
            }
            #endregion

            #region Last N Day

            // Day option: both dates become editable and empty, and the "Day" box is shown for a
            // value from 1 to 31.
            if (cmbOption.SelectedIndex == 7)
            {
                txtFrmDate.Enabled = true;
                txtToDate.Enabled = true;
                txtFrmDate.Text = "";
                txtToDate.Text = "";
                lblNDays.Visible = true;
                lblNDays.Text = "Day";
                txtNDays.Visible = true;
                txtNDays.Text = "";
                // Without auto-postback, the day box's TextChanged runs on the next postback
                // instead of on every edit.
                txtNDays.AutoPostBack = false;
            }

            #endregion

            #region Yesterday
            // Yesterday: both dates are set to today minus one day.
            if (cmbOption.SelectedIndex == 8)
            {
                txtFrmDate.Enabled = false;
                txtToDate.Enabled = false;
                txtFrmDate.Text = (System.DateTime.Today.AddDays(-1)).ToString("dd-MMM-yyyy");
                txtToDate.Text = (System.DateTime.Today.AddDays(-1)).ToString("dd-MMM-yyyy");

            }

            #endregion
            #region Between the Dates

            // Between the Dates: both boxes are cleared and left editable for manual entry.
            if (cmbOption.SelectedIndex == 9)
            {
                txtFrmDate.Enabled = true;
                txtToDate.Enabled = true;
                txtFrmDate.Text = "";
                txtToDate.Text = "";
            }

            #endregion
            #region till Date
            // Till Date fills the same range as year to date, but leaves both boxes editable and
            // logs today's date.
            if (cmbOption.SelectedIndex == 10)
            {
                txtFrmDate.Enabled = true;
                txtToDate.Enabled = true;
                DateTime _Frm = System.DateTime.Today;
                if (_Frm.Month < FirstMonth)
                {
                    txtFrmDate.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (_Frm.Year - 1);
                }
                else
                {
                    txtFrmDate.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (_Frm.Year);
                }

                txtToDate.Text = _Frm.Day + "-" + rpt.getMonthInWords(_Frm.Month) + "-" + _Frm.Year;

                lblNDays.Visible = false;
                txtNDays.Visible = false;

                exp.WriteToLog("cmbOption_SelectedIndexChanged() ", _Frm.ToString());
            }

            #endregion

        }

        /// <summary>
        /// Opens the add-favourite page in a new window for the most recent viewed report, using
        /// the stamp that btnView_Click stored in Session.
        /// </summary>
        protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            //To get Favourite Report
            dtTimeStamp = (string)Session["dtTimeStamp"];
            // The control id stored by btnView_Click under this stamp is read back here.
            string strControlId = (string)Session["ControlId" + dtTimeStamp];
            string reportTitle = "Selraren Order Booked";
            // The title is the report name followed directly by a second-resolution stamp, with no
            // separator.
            string strTitle = reportTitle + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            // ID carries the same stamp that keys the Session entries written by btnView_Click.
            string strUrl = "AddFavouriteReport.aspx?ControlId=" + strControlId + "&RptTitle=" + strTitle + " &selection=''&ReportHead=''&ID=" + dtTimeStamp + "";
            string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + strUrl + "\";mywin.focus();</script>";
            // Response.Write puts the script into the response ahead of the page's rendered
            // markup.
            Response.Write(strScript);
        }
    }
}
