/*
 * Shows a grid of customer master records, optionally limited to an activation-date window typed
 * into two text boxes, and fills a drop-down with the values of one configured area level. On the
 * first request Page_Load runs BindData and then BindDDLData. After that, the generate button and
 * grid paging call BindData again, so each page change re-runs the query. Both queries go through
 * GetData, which opens its own connection per call. The grid's table and the drop-down's table are
 * also kept in session under "dt" and "dtCr".
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;

public partial class MDMCustomerReport : System.Web.UI.Page
{
    private SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    private DataSet dsCriteria;
    private DataTable dtCr;
    private OdbcDataAdapter daCriteria;
    private string query = string.Empty;
    private string strUserId = string.Empty;
    private string strAreaId = string.Empty;
    private Export exp = new Export();
    private Report Move = new Report();
   

    protected void Page_Load(object sender, EventArgs e)
    {
        
        // Binding only on the first request keeps postback handlers from being preceded by an
        // extra query; they call BindData themselves when they need fresh rows.
        if (!Page.IsPostBack)
        {
            
            BindData();
            BindDDLData();
        }
       
    }
    /// <summary>
    /// Opens a new connection per call and closes it before returning; the caller passes a command without
    /// a connection.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]))
        {
            SqlDataAdapter da = new SqlDataAdapter();

            cmd.CommandType = CommandType.Text;
            cmd.Connection = con;
            con.Open();

            da.SelectCommand = cmd;
            da.Fill(dt);
        }
        return dt;
    }

    private void BindData()
    {
        Session["ErrorLocation"] = "MDMCustomerReport.aspx.cs Class, BindData() Event";
        Session["ErrorPosition"] = "Before OdbcConnection";
        
        DataTable dt = new DataTable();
        try
        {

            // The grid is emptied first, so if the query throws and the catch below runs, no rows
            // from the earlier binding remain.
            gdvMDMCustomer.DataSource = null;
            gdvMDMCustomer.DataBind();
            string strConnectinString = ConfigurationSettings.AppSettings["SqlConnectionString"];

            query = string.Empty;
            bool region = true;
            bool regio = true;
            query = "SELECT ID,Name,Activation_Date__c,Address__c,Beat_Frequency_Beat_Frequency__c,Beat_Name__c,Channel_type__c,Cluster__c,Cluster_Code__c,Contract_type__c,Country_liquor_sold__c ,Depot_ID__c ,District__c ,Error_File__c,FASSI_Number__c,Geo_Location__c,Goegraphy_state__c,Group_Name__c,Group_Outlet__c,Location_Type__c,Micro_channel__c,Stock_List__c,Outlet_Contact_Person__c,O_L_Id__c,Outlet_License_Code__c,Outlet_License_Name__c,Outlet_Mobile__c,Perfect_Outlet__c,Pincode__c,Primary_Occasion__c,RH_Territory_Name__c ,RPC__c,RPC_Code__c,Sales_Office_Code__c,Secondary_Occasion__c,Smile_ID__c,Active__c,Team_Lead_Employee_ID__c,Outlet_timesolt_for_Visit__c,TL_Code__c,TL_Territory_Name__c,Town__c,TSE_Code__c,TSE_ID__c,TSE_Name__c,Market_Type__c,TORNEVIO_State_Sales_Office__c,TORNEVIO_Outlet_ID__c,CreatedBy,CreatedDate,LastEditedBy,LastEditDate FROM dbo.MDMCustomer ";




            // Eleven characters means a two-digit day (2+1+3+1+4), so the zero-padded pattern is
            // used. Any other length, including an empty box, is checked against the
            // single-digit-day pattern.
            if (txtFromDt.Text.Length == 11)
            {

                region = Move.ValidateDate(txtFromDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                region = Move.ValidateDate(txtFromDt.Text, "d-MMM-yyyy");
            }
            if (txtToDt.Text.Length == 11)
            {

                regio = Move.ValidateDate(txtToDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                regio = Move.ValidateDate(txtToDt.Text, "d-MMM-yyyy");
            }

            // If the from-date fails validation, no filter is added and every row is returned.
            // With a valid from-date, a valid to-date gives an inclusive range. An invalid to-date
            // narrows the result to that single day, because @FromDt then sits on both sides.
            if (region == true)
            {
                if (region == true && regio != false)
                {
                    query = query + " WHERE CAST(ACTIVATION_DATE__C as DATE)>= CAST(@FromDt AS DATE) AND CAST(ACTIVATION_DATE__C as DATE)<=CAST(@ToDt AS DATE)";

                }
                else
                {
                    query = query + " WHERE CAST(ACTIVATION_DATE__C as DATE)>= CAST(@FromDt AS DATE) AND CAST(ACTIVATION_DATE__C as DATE)<=CAST(@FromDt AS DATE)";

                }
            }
            SqlCommand cmd = new SqlCommand(query);
            // Both parameters are added even when the query has no WHERE clause or does not use
            // @ToDt. The box text is sent as-is, and the SQL CAST turns it into a DATE.
            cmd.Parameters.AddWithValue("@FromDt", txtFromDt.Text);
            cmd.Parameters.AddWithValue("@ToDt", txtToDt.Text);
            // A CommandTimeout of 0 lets the command run with no time limit.
            cmd.CommandTimeout = 0;
            dt = GetData(cmd);
            // The same table that is bound to the grid is also kept in session under "dt".
            Session["dt"] = dt;
            gdvMDMCustomer.DataSource = dt;
            gdvMDMCustomer.DataBind();
            int row =gdvMDMCustomer.Rows.Count;

        }
        catch (Exception exc)
        {
            exp.WriteToLog("DailySalesReport.aspx.cs Class, SearchRecord() Event", exc.Message);
        }
    }

    private void BindDDLData()
    {

        string strConnectinString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string query1 = string.Empty; 

        // The nested query chooses a level name from AreaLevelSequence by the sequence number
        // stored in the settings row with id 'pdistributorstate'. That name then serves as a
        // column name.
        string state = "select LevelName from AreaLevelSequence where SeqNo=(select Name from settings where id='pdistributorstate')";
        using (SqlConnection conn = new SqlConnection(strConnectinString))
        {
            conn.Open();
            using (SqlCommand cmd = new SqlCommand(state, conn))
            {
                string str = cmd.ExecuteScalar().ToString();
                // Doubling ']' keeps the name inside its square-bracket delimiters. For a level
                // name of State, the query selects [StateID] and [State], and those same names
                // become the drop-down's text and value fields.
                string strColumn = str.Replace("]", "]]");
                query1 = "select DISTINCT [" + strColumn + "ID],[" + strColumn + "] from AreaLevelMaster";

                // cmd4 is created without a connection; GetData gives it a new one, separate from
                // conn.
                SqlCommand cmd4 = new SqlCommand(query1);
                cmd.CommandTimeout = 0;
                dtCr = GetData(cmd4);
                Session["dtCr"] = dtCr;
                ddlValue.DataSource = dtCr;
                ddlValue.DataTextField = str;
                ddlValue.DataValueField = str+"ID";
                ddlValue.DataBind();
                // The prompt is inserted after DataBind so that the binding does not clear it, and
                // it sits at index 0, ahead of the bound values.
                ddlValue.Items.Insert(0, "Select Value");



            }
        }




    }
    /// <summary>
    /// Setting the new index and then re-running BindData moves the grid to the requested page. The
    /// query and date filter run again on each page change.
    /// </summary>
    protected void gdvMDMCustomer_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {

        gdvMDMCustomer.PageIndex = e.NewPageIndex;
        BindData();

    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {

        BindData();
    }
}
