/*
 * Lists rows of the MDMCustomer table in a grid, optionally limited to an activation-date range
 * typed into two text boxes. It also fills a drop-down with the values of one area level, whose
 * column name is itself read from the database. The first request binds both; after that, the
 * Generate button and grid paging run the grid query again through BindData. GetData is the shared
 * helper: it runs a text command on its own connection and returns the filled table. The grid
 * table is also kept in Session["dt"] and the drop-down table in Session["dtCr"].
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Configuration;

public partial class MDMCustomerReport : System.Web.UI.Page
{
   SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    string query = string.Empty;
    string strUserId = string.Empty, strAreaId = string.Empty;
    DataSet dsCriteria;
    DataTable dtCr;
    OdbcDataAdapter daCriteria;
    Export exp = new Export();
    Report Move = new Report();

	#region "Programmatic Codes"
	protected void Page_Load(object sender, EventArgs e)
	{
		// Data is loaded only on the first request; on postbacks the event handlers decide when
		// the grid is bound again.
		if (!Page.IsPostBack)
		{
			BindData();
            BindDDLData();
		}

    }

	/// <summary>
	/// The connection opened here is closed before this method returns, so each call gives its
	/// connection back to the pool.
	/// </summary>
	DataTable GetData(SqlCommand cmd)
	{
		DataTable dt = new DataTable();
        // GetData sets the command type and connection itself, so callers pass a command holding
        // only its text and parameters.
        using (SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]))
        {
            SqlDataAdapter sda = new SqlDataAdapter();
            cmd.CommandType = CommandType.Text;
            cmd.Connection = con;
            con.Open();
            sda.SelectCommand = cmd;
            sda.Fill(dt);
        }
		return dt;
    }
    #region "PROCEDURES"
    void BindData()
    {
        #region "Error Location"
        Session["ErrorLocation"] = "MDMCustomerReport.aspx.cs Class, BindData() Event";
        Session["ErrorPosition"] = "Before OdbcConnection";
        #endregion

        try
        {
            // The grid is emptied first, so if the query below throws, the page shows no rows and
            // the exception is only logged.
            gdvMDMCustomer.DataSource = null;
            gdvMDMCustomer.DataBind();
            DataTable Dt = new DataTable();

            query = string.Empty;
            bool isvalidfromdate = true;
            bool isvalidtodate = true;
            query = "SELECT ID,Name,Activation_Date__c,Address__c,Beat_Frequency_Beat_Frequency__c,Beat_Name__c,Channel_type__c,Cluster__c,Cluster_Code__c,Contract_type__c,Country_liquor_sold__c ,Depot_ID__c ,District__c ,Error_File__c,FASSI_Number__c,Geo_Location__c,Goegraphy_state__c,Group_Name__c,Group_Outlet__c,Location_Type__c,Micro_channel__c,Stock_List__c,Outlet_Contact_Person__c,O_L_Id__c,Outlet_License_Code__c,Outlet_License_Name__c,Outlet_Mobile__c,Perfect_Outlet__c,Pincode__c,Primary_Occasion__c,RH_Territory_Name__c ,RPC__c,RPC_Code__c,Sales_Office_Code__c,Secondary_Occasion__c,Smile_ID__c,Active__c,Team_Lead_Employee_ID__c,Outlet_timesolt_for_Visit__c,TL_Code__c,TL_Territory_Name__c,Town__c,TSE_Code__c,TSE_ID__c,TSE_Name__c,Market_Type__c,TORNEVIO_State_Sales_Office__c,TORNEVIO_Outlet_ID__c,CreatedBy,CreatedDate,LastEditedBy,LastEditDate FROM dbo.MDMCustomer ";
            // A date with a two-digit day has 11 characters (2 + 1 + 3 + 1 + 4), so it is checked
            // against "dd-MMM-yyyy". Any other length, such as a one-digit day of 10 characters or
            // an empty box, is checked against "d-MMM-yyyy".
            if (txtFromDt.Text.Length==11)
            {
                isvalidfromdate = Move.ValidateDate(txtFromDt.Text, "dd-MMM-yyyy");
            }
            else
            {

                isvalidfromdate = Move.ValidateDate(txtFromDt.Text, "d-MMM-yyyy");
            }
            if (txtToDt.Text.Length==11)
            {
                isvalidtodate = Move.ValidateDate(txtToDt.Text, "dd-MMM-yyyy");
            }
            else
            {

                isvalidtodate = Move.ValidateDate(txtToDt.Text, "d-MMM-yyyy");
            }
            // The filter depends on the from date first. A valid from and to date give an
            // inclusive range. A valid from date with an unusable to date limits the rows to the
            // from day alone. An unusable from date adds no WHERE clause, so every row is
            // returned. Both sides are cast to DATE, so the time of day is ignored.
            if (isvalidfromdate == true)
            {
                if (isvalidfromdate == true && isvalidtodate == true)
                {
                    query = query + " WHERE CAST(ACTIVATION_DATE__C as DATE)>= CAST(@FromDate AS DATE) AND CAST(ACTIVATION_DATE__C as DATE)<=CAST(@ToDate AS DATE)";
                }
                else
                {
                    query = query + " WHERE CAST(ACTIVATION_DATE__C as DATE)>= CAST(@FromDate AS DATE) AND CAST(ACTIVATION_DATE__C as DATE)<=CAST(@FromDate AS DATE)";
                }
            }

            SqlCommand cmd = new SqlCommand(query);
            // The box texts are sent as string parameters, not spliced into the SQL, and are
            // converted by CAST on the server. Both are always added, including when the query has
            // no WHERE clause.
            cmd.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
            cmd.Parameters.AddWithValue("@ToDate", txtToDt.Text);
            // A timeout of 0 lets the command wait without limit.
            cmd.CommandTimeout = 0;
            Dt = GetData(cmd);
            Session["dt"] = Dt;
            gdvMDMCustomer.DataSource = Dt;
            gdvMDMCustomer.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DailySalesReport.aspx.cs Class, SearchRecord() Event", ex.Message);
        }
    }


    void BindDDLData()
    {
        string strConnectionString1 = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string str;
        // The settings row 'pdistributorstate' gives a sequence number, and AreaLevelSequence maps
        // that number to the level name used as a column name below.
        string sqlStr = "select LevelName from AreaLevelSequence where SeqNo=(select Name from settings where id='pdistributorstate')";
        using (SqlConnection con = new SqlConnection(strConnectionString1))
        {
            con.Open();
            using (SqlCommand cmd = new SqlCommand(sqlStr, con)) {
                string str1 = cmd.ExecuteScalar().ToString();
                // Doubling each closing bracket keeps the level name inside the [ ] identifier
                // quotes, so a name a]b becomes [a]]b].
                string column = str1.Replace("]", "]]");
                // For a level name X, AreaLevelMaster must have the columns [XID] and [X]; they
                // become the value and text fields of the drop-down.
                str = "select DISTINCT [" + column + "ID],[" + column + "] from AreaLevelMaster";
                SqlCommand cmdCr = new SqlCommand(str);
                cmdCr.CommandTimeout = 0;
                dtCr = GetData(cmdCr);
                Session["dtCr"] = dtCr;
                ddlValue.DataSource = dtCr;
                ddlValue.DataTextField = str1;
                ddlValue.DataValueField = str1 + "ID";
                ddlValue.DataBind();
                // The placeholder is inserted after DataBind, because binding replaces any items
                // that were there before. It takes index 0 with the same text and value.
                ddlValue.Items.Insert(0, "Select Value");
            }
        }
            }
 #endregion            
	protected void gdvMDMCustomer_PageIndexChanging(object sender, GridViewPageEventArgs e)
	{
        // Setting the page index alone shows nothing new, since the grid has no data source on a
        // postback; BindData runs the query again so the new page can be rendered.
        gdvMDMCustomer.PageIndex = e.NewPageIndex;
		BindData();
    }
    #endregion

    protected void btnGenerate_Click(object sender, System.EventArgs e)
    {
        BindData();
    }
}
