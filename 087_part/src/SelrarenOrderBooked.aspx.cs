/*
 * Builds an order-booking report page for a logged-in user. The user's identity comes either from
 * query-string credentials checked by IsAuthorizedUser or from Session["LoginId"]. Without it, the
 * page redirects to the login page. The first load fills the city, executive, distributor and
 * route filters from queries scoped to that user, and SetContextKey passes the chosen executive
 * and route to the customer autocomplete. btnView_Click turns the filters into one
 * prOrderBookingReport call over ODBC, binds the grid and leaves the result and favourite keys in
 * Session. Export_Click and lnkBtnFavoutrite_Click read those Session entries, so View must run
 * earlier in the same session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
using System.Web.Services;


public class SelrarenOrderBooked : System.Web.UI.Page
{
    protected ScriptManager ScriptManager1;
    protected Label lblExecutive;
    protected DropDownList ddlExecutive;
    protected Label lblRoute;
    protected DropDownList ddlRoute;
    protected Label lblDistributor;
    protected DropDownList ddlDistributor;
    protected Label lblCollectionType;
    protected DropDownList ddlCollectionType;
    protected Label lblFromDate;
    protected TextBox txtFrmDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label lblToDate;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected Label Label1;
    protected DropDownList ddlCity;
    protected CheckBox chkIsCSV;
    protected CheckBox chkIsParentIndividual;
    protected Label lblCustomer;
    protected TextBox txtCustomerCode;
    protected AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected HiddenField hdfCustomerid;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected Button Button1;
    protected Button Export;
    protected Button btnReset;
    protected LinkButton lnkBtnFavoutrite;
    protected Label lblErrorMsg;
    protected DataGrid dgOrderBooked;
    protected HtmlForm form1;

    private string UserId = string.Empty;
    private GenClass genClass = new GenClass();
    /// <summary>
    /// Filled by btnView_Click and also put in Session["OrderBooked"], because a later Export
    /// postback gets a new page object and relies on the Session copy.
    /// </summary>
    private DataSet ds = new DataSet();
    private Export exp = new Export();
    string userid=string.Empty, usertype = string.Empty, userarea = string.Empty, username = string.Empty, strManagerName = string.Empty;
    string strUseAreaID = string.Empty;
    string strText = "";
    /// <summary>
    /// Set on every request by Page_Load, either from the matching usermaster row or from
    /// Session["LoginId"]; if it is still null or empty, the request is redirected.
    /// </summary>
    string strLoginId;
    string strCityLevel = string.Empty;
    SqlDataAdapter sqlDAdapter;
    DataSet dSet;
    string strCriteria = string.Empty;
    SqlConnection sqlConn;
    /// <summary>
    /// Session key suffix made of Session["UserId"] plus a time stamp; btnView_Click stores it in
    /// Session["dtTimeStamp"] so lnkBtnFavoutrite_Click can rebuild the same keys.
    /// </summary>
    string dtTimeStamp = string.Empty;
    GenClass objGen = new GenClass();

    /// <summary>
    /// Doubles every single quote so the value can sit inside a '...' SQL literal, and turns null
    /// into an empty string; for example O'Neil becomes O''Neil.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        Session["UType"] = null;
        Session["USession"] = null;

        // A colon is appended here because later code strips the last character of
        // lblDistributor.Text to build the distributor placeholder text.
        strText = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName from reportcontrolMaster where ControlId='DISTRIBUTOR'");
        if (!string.IsNullOrEmpty(strText))
        {
            lblDistributor.Text = strText + ":";
        }
        // Both keys must be present; IsAuthorizedUser then sets strLoginId only if a usermaster
        // row matches, so bad credentials leave it null and lead to the redirect below.
        if (Request.QueryString.AllKeys.Contains("password") && Request.QueryString.AllKeys.Contains("userid"))
        {
            IsAuthorizedUser();
        }
        else
        {
            strLoginId = (string)Session["LoginId"];   
        }
        if (string.IsNullOrEmpty(strLoginId))
        {
            Response.Redirect("DynamicLogin.html");
            return;
        }
        // The filter lists are bound only on the first load, so a user's selections are not
        // rebound away on postbacks.
        if (!IsPostBack)
        {
            // The level name returned here is used as a column-name prefix; if it were City, the
            // next query would select CityId as Id and City as Name.
            string strSequence = "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'CitySequence' and settings.name=AreaLevelsequence.seqno";
            string strCity = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSequence);
            strSequence = "select distinct  " + strCity + "Id as Id," + strCity + " as Name from arealevelmaster where " + strCity + "<>'' order by " + strCity;
            ddlCity.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strSequence);
            ddlCity.DataTextField = "Name";
            ddlCity.DataValueField = "ID";
            ddlCity.DataBind();
            // Index 0 is a placeholder; btnView_Click treats SelectedIndex 0 as no city filter and
            // sends ''.
            ddlCity.Items.Insert(0, "Select " + strCity);

            // The user's AreaId is matched with LIKE '%id%' against AreaParentId when the
            // distributors are listed.
            strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
            // Default range runs from the first of the current month to today, both in dd-MMM-yyyy
            // form.
            txtFrmDate.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            dSet = new DataSet();
            lblExecutive.Text = genClass.getLabelName("SALESMAN");
            lblRoute.Text = genClass.getLabelName("ROUTE");
            lblCustomer.Text = genClass.getLabelName("PARTY");

            // Drops the last two characters of the customer label, so the label must be at least
            // two characters long or Substring throws.
            TextBoxWatermarkExtender1.WatermarkText="Enter "+lblCustomer.Text.Substring(0,lblCustomer.Text.Length-2)+" Name (Minimum 3 character)";

            sqlDAdapter = new SqlDataAdapter("SELECT USERCODE,USERNAME from fnGetUserChildren('" + strLoginId + "') order by USERNAME", sqlConn);
            // A CommandTimeout of 0 lets the query run with no time limit.
            sqlDAdapter.SelectCommand.CommandTimeout = 0;
            sqlDAdapter.Fill(dSet);

            ddlExecutive.DataSource = dSet;
            ddlExecutive.DataTextField = "USERNAME";
            ddlExecutive.DataValueField = "USERCODE";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select Executive");

            ddlDistributor.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strUseAreaID + "%')) order by distributor ASC ");
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "ID";
            ddlDistributor.DataBind();
            // Removes the colon added at load to get the bare distributor caption for the
            // placeholder item.
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 1));

            DataSet dSetRoute = new DataSet();
            // Lists only non-empty route names of customers that fnGetCustomersOnly returns for
            // this login.
            sqlDAdapter = new SqlDataAdapter("select distinct RouteName,RouteID from PCustomer where customerid in (select distinct customerid from fnGetCustomersOnly('" + strLoginId + "')) and RouteName <> '' order by RouteName", sqlConn);
            sqlDAdapter.SelectCommand.CommandTimeout = 0;
            sqlDAdapter.Fill(dSetRoute);
            ddlRoute.DataSource = dSetRoute;
            ddlRoute.DataTextField = "RouteName";
            ddlRoute.DataValueField = "RouteID";
            ddlRoute.DataBind();
            ddlRoute.Items.Insert(0, "Select Route");
            // Nothing is selected yet, so the autocomplete context becomes the login id plus a
            // trailing comma, and Export stays disabled until a report is viewed.
            SetContextKey();   

        }
    }
    
    /// <summary>
    /// Looks up usermaster by the login name and the MD5Hash of the password, both quote-escaped.
    /// If several rows match, the last row's values are kept. Any exception is logged and
    /// swallowed, which leaves strLoginId unset, so Page_Load redirects.
    /// </summary>
    private void IsAuthorizedUser()
    {
        try
        {
            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");
            string conString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            DataSet dsUsertbl = new DataSet();


            if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
            {
                  
                string userMaster = string.Format("select id, Name, type, Areaid from usermaster where Login='{0}' and password='{1}'", SqlText(Request.QueryString["userid"].ToString()), SqlText(PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString())));
                dsUsertbl = genClass.ExecuteSQL(conString, userMaster);                
            

                // Only the DataSet is null-checked; Tables[0] is assumed to exist once it is
                // non-null.
                if(dsUsertbl!=null)
                for (int j = 0; j < dsUsertbl.Tables[0].Rows.Count; j++)
                {
                    strLoginId = dsUsertbl.Tables[0].Rows[j]["id"].ToString();
                    username = dsUsertbl.Tables[0].Rows[j]["Name"].ToString();
                    usertype = dsUsertbl.Tables[0].Rows[j]["type"].ToString();
                    userarea = dsUsertbl.Tables[0].Rows[j]["Areaid"].ToString();


                }
            }
            exp.WriteToLog("IsAuthorizedUser", "End IsAuthorizedUser code");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }
    }

    /// <summary>
    /// Builds ten positional arguments in this order: executive, customer id, from date, to date,
    /// route, distributor, city, IsCSV, collection type and parent-individual. A filter that is not
    /// chosen sends ''. With only a collection type chosen, the call reads Exec
    /// prOrderBookingReport '','','&lt;from&gt;','&lt;to&gt;','','','','0','&lt;type&gt;','0'.
    /// </summary>
    protected void btnView_Click(object sender, EventArgs e)
    {
        try
        {
            string pExecutive = string.Empty;
            string strValue1 = string.Empty;
            string strValue2 = string.Empty;
            string strValue3 = string.Empty;
            string strValue6 = string.Empty;
            string strValue7 = string.Empty;
            string strValue8 = string.Empty;
            string strValue9 = string.Empty;

            var strSQL = "Exec prOrderBookingReport ";
            lblErrorMsg.Text = "";

            if (ddlExecutive.SelectedIndex > 0)
            {
                strSQL = strSQL + "'" + SqlText(ddlExecutive.SelectedValue) + "',";
                pExecutive = ddlExecutive.SelectedValue;
            }
            else
            {
                strSQL = strSQL + "'',";
                pExecutive = "";
            }
            // The customer filter needs both the typed text and the hidden id from the
            // autocomplete; text typed without picking a suggestion is ignored.
            if (txtCustomerCode.Text != "" && hdfCustomerid.Value.ToString() != "")
            {
                strSQL = strSQL + "'" + SqlText(hdfCustomerid.Value) + "',";
                strValue1 = hdfCustomerid.Value;
            }
            else
            {
                strSQL = strSQL + "'',";
                strValue1 = "";
            }
            strSQL = strSQL + "'" + SqlText(txtFrmDate.Text) + "','" + SqlText(txtToDate.Text) + "',";
            if (ddlRoute.SelectedIndex > 0)
            {
                strSQL = strSQL + "'" + SqlText(ddlRoute.SelectedValue) + "',";
                strValue7 = ddlRoute.SelectedValue;
            }
            else
            {
                strSQL = strSQL + "'',";
                strValue7 = "";
            }

            if (ddlDistributor.SelectedIndex > 0)
            {
                strSQL = strSQL + "'" + SqlText(ddlDistributor.SelectedValue) + "',";
                strValue9 = ddlDistributor.SelectedValue;
            }
            else
            {
                strSQL = strSQL + "'',";
                strValue9 = "";
            }
            if (ddlCity.SelectedIndex > 0)
            {
                strSQL = strSQL + "'" + SqlText(ddlCity.SelectedValue) + "',";
                strValue8 = ddlCity.SelectedValue;
            }
            else
            {
                strSQL = strSQL + "'',";
                strValue8 = "";
            }


            if (chkIsCSV.Checked)
            {
                // String concatenation turns the number into the literal '1'.
                strSQL = strSQL + "'" + 1 + "',";
                strValue2 = "1";
            }
            else
            {
                strSQL = strSQL + "'0',";
                strValue2 = "0";
            }
            // The collection type is required. Returning here leaves the grid, Session and Export
            // state from the last view unchanged.
            if (ddlCollectionType.SelectedIndex > 0)
            {
                strSQL = strSQL + "'" + SqlText(ddlCollectionType.SelectedItem.ToString()) + "',";
                // The quotes are added only to the criteria text, not to the SQL.
                strValue6 = "'" + ddlCollectionType.SelectedItem + "'";
                // Index 3 is the single-date mode set up in
                // ddlCollectionType_SelectedIndexChanged, so only the from date is checked.
                if (ddlCollectionType.SelectedIndex == 3 && string.IsNullOrEmpty(txtFrmDate.Text))
                {
                    lblErrorMsg.Text = "Please Select Date";
                    return;
                }
            }
            else
            {
                lblErrorMsg.Text = "Please Select Collection Type For Report";
                return;
            }

            if (chkIsParentIndividual.Checked)
            {
                // The last argument gets no trailing comma, which closes the Exec argument list.
                strSQL = strSQL + "'" + 1 + "'";
                strValue3 = "1";
            }
            else
            {
                strSQL = strSQL + "'0'";
                strValue3 = "0";
            }
            // Readable summary of the filters, kept in ViewState and in Session under the
            // selection key for the favourites page.
            strCriteria = "Executive:" + pExecutive + " CustomerCode:" + strValue1 + " FromDate:" + txtFrmDate.Text + " ToDate:" + txtToDate.Text + " Route:" + strValue7 + " Distributor:" + strValue9;
            strCriteria = strCriteria + " City:" + strValue8 + " IsCSV:" + strValue2 + " CollectionType:" + strValue6 + " IsParentIndividual:" + strValue3 + "";
            strSQL = strSQL.TrimEnd(new Char[] { ',' });

            // The report runs over ODBC with ConnectionString, not through the SqlConnection used
            // for the dropdowns; Fill opens and closes the connection itself.
            OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcDataAdapter myCommand = new OdbcDataAdapter(strSQL, myConnection);
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(ds);
            Session["OrderBooked"] = ds;
            dgOrderBooked.DataSource = ds;
            dgOrderBooked.DataBind();
            Export.Enabled = true;
            ViewState["strCriteria"] = strCriteria;
            // The yyyyMMMddhhmmss stamp makes the Session keys below unique per view, with the
            // user id as prefix.
            var dt = System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            dtTimeStamp = System.Convert.ToString(Session["UserId"]) + dt;
            Session["dtTimeStamp"] = dtTimeStamp;
            Session["ControlId" + dtTimeStamp] = "588";
            // The favourite link becomes visible only after a successful view, when the keys it
            // reads exist.
            lnkBtnFavoutrite.Visible = true;
            Session["fvrowGrp" + dtTimeStamp] = "";
            Session["selection" + dtTimeStamp] = strCriteria;
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("SelrarenOrderBooked.aspx.cs :btnView_Click()", oe.ToString());
        }
    }

    /// <summary>
    /// Clears the grid and disables Export, because the filters changed and the bound data no
    /// longer matches them. The autocomplete context is "executive," or "loginId,", followed by the
    /// route id when a route is picked; executive E1 with route 7 gives "E1,7", and no route gives
    /// "E1,".
    /// </summary>
    private void SetContextKey()
    {
        dgOrderBooked.DataSource = null;
        dgOrderBooked.DataBind();
        string pContext = string.Empty;

        if (ddlExecutive.SelectedIndex > 0)
        {
            pContext = pContext + System.Convert.ToString(ddlExecutive.SelectedValue) + ",";
        }
        else
        {
            pContext = pContext + strLoginId + ",";
        }

        if (ddlRoute.SelectedIndex > 0)
        {
            pContext = pContext + System.Convert.ToString(ddlRoute.SelectedValue);
        }
        aceCname.ContextKey = pContext;
        Export.Enabled = false;
    }
 
    /// <summary>
    /// The distributor list is rebuilt for the selected executive's area with the same LIKE rule
    /// used at first load.
    /// </summary>
    protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
    {
        SetContextKey();

        strUseAreaID = strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + SqlText(ddlExecutive.SelectedValue) + "'");

        ddlDistributor.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strUseAreaID + "%')) order by distributor ASC ");
        ddlDistributor.DataTextField = "Name";
        ddlDistributor.DataValueField = "ID";
        ddlDistributor.DataBind();
        ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 1));
       

    }
    protected void ddlRoute_SelectedIndexChanged(object sender, EventArgs e)
    {
        SetContextKey();

    }
    /// <summary>
    /// Writes the markup returned by Export_Master_Excel for the last viewed DataSet to a .xls file
    /// in the page folder. The file name is the user name plus a time stamp. When
    /// Session["IsExcel"] is true, the file is passed to SaveAsExcel. A startup script then opens
    /// the file in a new window. Exceptions are logged and not rethrown.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        Export export = new Export();
        string mySheet = string.Empty;
        // This local shadows the field, so the export's criteria text lists only customer and
        // route, not the view's full criteria.
        string strCriteria = string.Empty;
        try
        {
            string strFile = string.Empty;
            string filename = string.Empty;
            string UserName = (string)Session["UserName"];
            string strFile1 = "_SelrarenOrderBooked_";
            strFile = (UserName + strFile1) + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            filename = Server.MapPath(strFile);
            // File.AppendText appends to an existing file, so a file of the same name is deleted
            // first to keep an older export from being added to.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            string strHeader;
            // With no executive chosen, this prints the placeholder item text.
            strHeader = "Generated for " + ddlExecutive.SelectedItem + ", Generated On " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            string strDateRange;
            strDateRange = "Period: " + txtFrmDate.Text + " to " + txtToDate.Text;
            if (hdfCustomerid.Value != "")
            {
                strCriteria = lblCustomer.Text + " " + txtCustomerCode.Text;
            }
            if (ddlRoute.SelectedIndex > 0)
            {
                strCriteria = strCriteria + " Route:" + ddlRoute.SelectedItem;
            }
           mySheet = export.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], genClass.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), strHeader, strDateRange, strCriteria, (DataSet)Session["OrderBooked"], true, true);                    
            StreamWriter strmWrite = File.AppendText(filename);
            strmWrite.WriteLine(mySheet);
            strmWrite.Close();
            bool isExcel;
            // Convert.ToBoolean on a missing Session value gives false, so the export then stays
            // as the written file.
            isExcel = System.Convert.ToBoolean(Session["IsExcel"]);
            if (isExcel)
            {
                genClass.SaveAsExcel(filename);
            }
            string str;
            str = "<script language=JavaScript>window.open('" + strFile + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered once per request under the clientScript key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelrarenOrderBooked.aspx.cs :Export_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Resets the filters and dates and clears the grid. Collection type, the checkboxes and
    /// hdfCustomerid keep their values, but View still ignores the old customer id because
    /// txtCustomerCode is now empty.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        try
        {
            ddlExecutive.SelectedIndex = 0;
            ddlRoute.SelectedIndex = 0;
            ddlDistributor.SelectedIndex = 0;
            ddlCity.SelectedIndex = 0;
            txtFrmDate.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            txtCustomerCode.Text = string.Empty;
            aceCname.ContextKey = string.Empty;
            dgOrderBooked.DataSource = null;
            dgOrderBooked.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelrarenOrderBooked.aspx.cs :btnReset_Click()", ex.ToString());
        }
    }
    protected void ddlCollectionType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Index 3 switches the page to one date: To Date is disabled and From Date is relabelled
        // Date.
        if (ddlCollectionType.SelectedIndex == 3)
        {
          
            txtToDate.Enabled = false;
            lblFromDate.Text = "Date:";
        }
        else
        {
            txtToDate.Enabled = true;
            lblFromDate .Text =" From Date :";
        }
    }

    /// <summary>
    /// Page method called from client script. If the id contains an underscore anywhere, the first
    /// character is removed, so _123 becomes 123 but 12_3 becomes 2_3. It returns the relative
    /// gallery URL and logs the id and the URL.
    /// </summary>
    [WebMethod()]
    public static string ShowImage(string strNewPartyId)
    {
        Export export = new Export();
        if (strNewPartyId.Contains("_"))
        {
            strNewPartyId = strNewPartyId.Remove(0, 1);
        }
        export.WriteToLog(" SelrarenOrderBooked.aspx.cs :ShowImage(),  ID=" + strNewPartyId + " ", "ShowImage  ");
        string strFormLoad = "ImageGallary.aspx?OrderId=" + strNewPartyId;
        export.WriteToLog(" SelrarenOrderBooked.aspx.cs :ShowImage(),  Content =" + strFormLoad + " ", "ShowImage  ");
        return strFormLoad;
    }
    /// <summary>
    /// Reads the time stamp saved by btnView_Click to find that view's ControlId. Response.Write
    /// emits the popup script ahead of the rendered page markup; the report title appends a new
    /// time stamp to the report name.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        dtTimeStamp = System.Convert.ToString(Session["dtTimeStamp"]);
        string ctrID = (string)Session["ControlId" + dtTimeStamp];
        string repName = "Selraren Order Booked";
        string rptTitle = repName + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        string OpenLink = "AddFavouriteReport.aspx?ControlId=" + ctrID + "&RptTitle=" + rptTitle + " &selection=''&ReportHead=''&ID=" + dtTimeStamp;
        string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + OpenLink + "\";mywin.focus();</script>";
        Response.Write(strScript);
    }
    
}
