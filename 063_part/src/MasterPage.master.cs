/*
 * Master page shared by the site's pages. On each load it shows the logo or the company name
 * according to the LOGO setting, and it marks responses as not cacheable. On the first load it
 * also fills the division drop-down, the search watermark and the RSS list from session data. Its
 * handlers redirect home, log the user out, switch the session division, export unknown-party
 * links to an .xls file and open customer history. State passes between requests through Session
 * keys such as UserId, UserName, LoginId, CompName, SelDevision and Division.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.Odbc;
using AjaxControlToolkit;
using System.Web.Security;


public partial class MasterPage : System.Web.UI.MasterPage
{
    OdbcCommand cmd = new OdbcCommand();
    DataSet ds = new DataSet();
    OdbcDataAdapter da;
    string UserId;
    string str2;
    string companyLogo = "";
    string strCustName;
    OdbcDataReader rdr;
    OdbcConnection conn;
    string strLoginId;
    string strConn;
    string updateSql;
    string strNewParty;

    Export exp = new Export();
    GenClass cmGen = new GenClass();

    OdbcCommand cm = new OdbcCommand();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Stores the current theme in the session so other code can read it from there.
        Session["Theme"] = this.Page.Theme;

        UserId = (string)Session["UserId"];

        lblLoginUname.Text = (string)Session["UserName"];

        strLoginId = (string)Session["LoginId"];

        strConn = ConfigurationSettings.AppSettings["ConnectionString"];

        OdbcConnection logoConn = new OdbcConnection(strConn.Trim());

        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "changewidth();", true);

        companyLogo = "";

        if (logoConn.State == ConnectionState.Open)
            logoConn.Close();
        logoConn.Open();
        // The SETTINGS row with Id 'LOGO' picks the header. "LOGO" shows the logo image and "NAME"
        // shows the company name from the session. For any other value, neither control is made
        // visible here. This block is outside the try, so a database error here is not logged by
        // this method.
        cm = new OdbcCommand("SELECT Name FROM SETTINGS WHERE (Id = 'LOGO')", logoConn);
        if (cm.ExecuteScalar() != null)
        {
            Object myObj = cm.ExecuteScalar();
            companyLogo = myObj.ToString();
        }

        if (companyLogo == "LOGO")
        {
            Company_logo.Visible = true;
        }
        else if (companyLogo == "NAME")
        {
            lblLogo.Visible = true;
            lblLogo.Text = (string)Session["CompName"];
        }
        cm.Dispose();
        logoConn.Close();

        try
        {

            if (!IsPostBack)
            {
                strCustName = cmGen.getLabelName("PARTY");

                // Cuts the last two characters from the party label and appends " History". A
                // label shorter than two characters makes Substring throw, and the catch below
                // logs it.
                TextBoxWatermarkExtender1.WatermarkText = strCustName.Substring(0, strCustName.Length - 2) + " History";
                dltRSS.DataSource = (DataSet)Session["dsDistStatus"];
                dltRSS.DataBind();

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();

                string strLastLop = (string)Session["LastLoginTime"];
                string strLastIP = (string)Session["LastLoginIP"];

                ddlItemType.DataSource = (DataSet)Session["dsItemtype"];
                ddlItemType.DataTextField = "Name";
                ddlItemType.DataValueField = "id";
                ddlItemType.DataBind();
                // Inserts "All" at the top after binding. ddlItemType_SelectedIndexChanged stores
                // "All" as an empty SelDevision, meaning no division filter.
                ddlItemType.Items.Insert(0, "All");
                ddlItemType.SelectedValue = (string)Session["SelDevision"];

                // Pressing a key in the history box calls doClick with the search button's client
                // id, passing the key event along.
                txtHistory.Attributes.Add("onKeyPress", "doClick('" + btnCust_Search.ClientID + "',event)");
            }

            // Registered on every request, so the client-side g_isPostBack flag is set on each
            // form submit.
            Page.RegisterOnSubmitStatement("OnSubmitScript", "g_isPostBack = true;");
        }

        catch (Exception ex)
        {
            exp.WriteToLog("Espirit.master.CS, Page_load Event", ex.ToString());
        }

        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            // A past absolute expiry, zero Expires and no-cache keep browsers from showing a
            // cached copy of pages that use this master.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
    }

    protected void btnHome_Click(object sender, EventArgs e)
    {
        Response.Redirect("DashBoard_NewDesign.aspx");
    }

    /// <summary>
    /// Uses strConn, which Page_Load assigns in the same request. It marks the user logged out in
    /// UserMaster, skipping type '1' users, and stamps the logout time on the AuditTrail row for
    /// this session ID. Both updates read session values, so they must run before Session.Abandon.
    /// Response.Redirect ends the request with a ThreadAbortException, which the OdbcException
    /// catch does not handle, but the finally block still closes the connection.
    /// </summary>
    public void logoutUser()
    {
        try
        {
            Session["ErrorLocation"] = "Header ASPX.CS LogoutUser Function";
            Session["ErrorPosition"] = "Before OdbcConnection";

            conn = new OdbcConnection(strConn);
            conn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            updateSql = "Update UserMaster set LoginStatus = '0' where Id=? and Name=? and type <> '1'";

            cmd = new OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@Id", Convert.ToString(Session["UserId"]));
            cmd.Parameters.AddWithValue("@Name", Convert.ToString(Session["UserName"]));
            cmd.ExecuteNonQuery();

            string strSessionId = Session.SessionID;

            updateSql = "Update AuditTrail set LogoutDateTime=convert(varchar,getdate(),120) where SessionId=?";
            cmd = new OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@SessionId", strSessionId);
            cmd.ExecuteNonQuery();

            Session["ErrorPosition"] = "After ExecuteNonQuery";

            Session.Abandon();

            string newWin = "UserLogin.aspx";
            Response.Redirect(newWin);
        }
        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog("Header ASPX.CS LogoutUser Function", OdbcEx.ToString()); 
        }
        finally
        {
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    protected void ddlItemType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlItemType.SelectedItem.Text == "All")
        {
            Session["SelDevision"] = "";
            Session["Division"] = ddlItemType.SelectedItem.Text;
        }
        else
        {
            Session["SelDevision"] = ddlItemType.SelectedItem.Value;
            Session["Division"] = ddlItemType.SelectedItem.Text;
        }
    }

    /// <summary>
    /// Exports the customer links whose customerId equals the NEWPARTY setting and whose
    /// DistributorId+Code appears in sales. The export goes to an .xls file in the application
    /// folder, and a startup script opens it in a new window.
    /// </summary>
    protected void lnkBtnUnknownParty_Click(object sender, EventArgs e)
    {
        OdbcConnection conn;
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        conn.Open();
        ds = new DataSet();

        OdbcCommand partyCmd = new OdbcCommand("select name from settings where id='NEWPARTY'", conn);
        // A CommandTimeout of 0 lets both queries run with no time limit.
        partyCmd.CommandTimeout = 0;
        strNewParty = partyCmd.ExecuteScalar().ToString();
        OdbcDataAdapter partyAdapter = new OdbcDataAdapter("SELECT NAME AS DISTRIBUTONAME, CUSTOMER AS PARTYNAME,LICENCETYPE,LICENCENO,  ' ' AS FIRMNAME, '  ' AS CUSTOMERCLASS, '   ' AS EXECUTIVE FROM VIEW_CUSTOMERLINK  where "
                                                + " customerId = ? and  DistributorId+Code in (select DistributorId+CustomerCode from sales) ORDER BY NAME", conn);
        partyAdapter.SelectCommand.Parameters.AddWithValue("@CustomerId", strNewParty);
        partyAdapter.SelectCommand.CommandTimeout = 0;
        partyAdapter.Fill(ds);
        conn.Close();

        string txrpt = exp.Export_Master_Excel((string)Session["CompName"], "Unknown Party Exists", "", "", "", ds, true, true);


        string CurrentFile = ""; string filname = ""; string FileToCreate = "";
        // The file name is the user name, "_UnknownPartyExists_" and a timestamp using a 12-hour
        // clock (hh). Any older file with the same name is deleted first, so AppendText starts an
        // empty file.
        FileToCreate = (string)Session["UserName"] + "_UnknownPartyExists_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        filname = Server.MapPath(FileToCreate);

        if (File.Exists(filname))
            File.Delete(filname);

        StreamWriter WriteEloc = File.AppendText(filname);
        WriteEloc.WriteLine(txrpt);
        WriteEloc.Close();
        string newWin = "<script language=JavaScript>window.open('" + FileToCreate + "');</script>";


        if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", newWin);
    }

    /// <summary>
    /// Saves the typed search text in the session and opens customer history for the id held in
    /// HiddenId.
    /// </summary>
    protected void btnCust_Search_Click(object sender, ImageClickEventArgs e)
    {
        string strCustId = HiddenId.Value.ToString();
        Session["CustomerNameMaster"] = txtHistory.Text.ToString();
        string newWin = "";
        newWin = "CustomerHistory.aspx?CustID=" + strCustId;
        Response.Redirect(newWin);
    }
}
