/*
 * Shows customer master records from the SQL Server table dbo.MDMCustomer in a paged grid,
 * optionally filtered by activation date, and fills a drop-down from an area level table. On the
 * first request Page_Load runs BindData and BindDDLData; later postbacks from the Generate button
 * or a grid page change run BindData again using the current date text boxes. Both binding methods
 * pass their SqlCommand to GetData, which attaches a fresh connection. BindData keeps its result
 * in session state under "dt", and BindDDLData keeps its list under "dtCr".
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


public partial class MDMCustomerReport : System.Web.UI.Page
{
    SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    string query = string.Empty;
    private DataSet dsCriteria;
    private DataTable dtCr;
    private OdbcDataAdapter daCriteria;
    String strUserId = String.Empty;
    String strAreaId = String.Empty;

    Export exp = new Export();

    Report Move = new Report();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Controls keep their state across postbacks, so the first request is the only one that
        // binds here; the button and paging handlers rebind after that.
        if (!Page.IsPostBack)
        {
            BindData();
            BindDDLData();
        }
    }
    /// <summary>
    /// The caller builds the command without a connection; each call opens its own connection and
    /// disposes of it once the fill ends.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]))
        using (SqlDataAdapter sda = new SqlDataAdapter())
        {
            cmd.CommandType = CommandType.Text;
            cmd.Connection = con;
            con.Open();
            sda.SelectCommand = cmd;
            sda.Fill(dt);
        }
        return dt;
    }
    //***********************Function for Bind Data ********************************//
    private void BindData()
    {
        // Session keys record where the page was working, in case a later error handler reads
        // them.
        Session["ErrorLocation"] = "MDMCustomerReport.aspx.cs Class, BindData() Event";
        Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {

            gdvMDMCustomer.DataSource = null;
            gdvMDMCustomer.DataBind();
            DataTable dt = new DataTable();
           
            query = string.Empty;
            bool fromdt = true;
            bool todt = true;

            query = "SELECT ID,Name,Activation_Date__c,Address__c,Beat_Frequency_Beat_Frequency__c,Beat_Name__c,Channel_type__c,Cluster__c,Cluster_Code__c,Contract_type__c,Country_liquor_sold__c ,Depot_ID__c ,District__c ,Error_File__c,FASSI_Number__c,Geo_Location__c,Goegraphy_state__c,Group_Name__c,Group_Outlet__c,Location_Type__c,Micro_channel__c,Stock_List__c,Outlet_Contact_Person__c,O_L_Id__c,Outlet_License_Code__c,Outlet_License_Name__c,Outlet_Mobile__c,Perfect_Outlet__c,Pincode__c,Primary_Occasion__c,RH_Territory_Name__c ,RPC__c,RPC_Code__c,Sales_Office_Code__c,Secondary_Occasion__c,Smile_ID__c,Active__c,Team_Lead_Employee_ID__c,Outlet_timesolt_for_Visit__c,TL_Code__c,TL_Territory_Name__c,Town__c,TSE_Code__c,TSE_ID__c,TSE_Name__c,Market_Type__c,TORNEVIO_State_Sales_Office__c,TORNEVIO_Outlet_ID__c,CreatedBy,CreatedDate,LastEditedBy,LastEditDate FROM dbo.MDMCustomer ";

            // The text length picks the pattern: an 11-character value, with a two-digit day, is
            // checked as "dd-MMM-yyyy", and any other length as "d-MMM-yyyy".
            if (txtFromDt.Text.Length == 11)
            {
                fromdt = Move.ValidateDate(txtFromDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                fromdt = Move.ValidateDate(txtFromDt.Text, "d-MMM-yyyy");
            }
            if (txtToDt.Text.Length == 11)
            {
                todt = Move.ValidateDate(txtToDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                todt = Move.ValidateDate(txtToDt.Text, "d-MMM-yyyy");
            }
            // With a valid From and To date, the range is From to To. With only From valid, both
            // bounds use @FromDt, so the filter keeps that one day. When From is not valid, no
            // WHERE clause is added and every row is returned.
            if (fromdt)
            {
                if (fromdt && todt != false)
                {

                    query = query + " WHERE CAST(ACTIVATION_DATE__C as DATE)>= CAST(@FromDt AS DATE) AND CAST(ACTIVATION_DATE__C as DATE)<=CAST(@ToDt AS DATE)";
                }
                else
                {
                    query = query + " WHERE CAST(ACTIVATION_DATE__C as DATE)>= CAST(@FromDt AS DATE) AND CAST(ACTIVATION_DATE__C as DATE)<=CAST(@FromDt AS DATE)";
                }


            }

            SqlCommand cmd = new SqlCommand(query);
            // Zero removes the command time limit, so a large unfiltered read is not cut off.
            cmd.CommandTimeout = 0;
            // Parameters are added under the same tests that added them to the query text, so each
            // placeholder in the SQL has a value.
            if (fromdt)
            {
                cmd.Parameters.AddWithValue("@FromDt", txtFromDt.Text);
                if (todt)
                {
                    cmd.Parameters.AddWithValue("@ToDt", txtToDt.Text);
                }
            }
            {
                dt = GetData(cmd);
            }
            Session["dt"] = dt;

          
            gdvMDMCustomer.DataSource = dt;
            gdvMDMCustomer.DataBind();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DailySalesReport.aspx.cs Class, SearchRecord() Event", ex.Message);
        }
    }

    private void BindDDLData()
    {
        string conString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string strQuery = string.Empty;
        // The nested lookup turns a setting into an area level name, and that name becomes the
        // column names of the next query.
        string strValueFilterQuery = "select LevelName from AreaLevelSequence where SeqNo=(select Name from settings where id='pdistributorstate')";
        using (SqlConnection con = new SqlConnection(conString))
        {
            con.Open();
            using (SqlCommand cmd = new SqlCommand(strValueFilterQuery, con))
            {
                string strValueFilter = cmd.ExecuteScalar().ToString();
                // The level name can't be sent as a parameter, so it is bracket-quoted. For a
                // level "Zone", the query selects distinct [ZoneID] and [Zone].
                strQuery = "select DISTINCT " + QuoteIdentifier(strValueFilter + "ID") + "," + QuoteIdentifier(strValueFilter) + " from AreaLevelMaster";
                SqlCommand mcmd = new SqlCommand(strQuery);
                mcmd.CommandTimeout = 0;
                dtCr = GetData(mcmd);
                Session["dtCr"] = dtCr;

                ddlValue.DataSource = dtCr;
                ddlValue.DataTextField = strValueFilter;
                ddlValue.DataValueField = strValueFilter + "ID";
                ddlValue.DataBind();
                // The placeholder is put at index 0 after DataBind, so the rebind does not remove
                // it.
                ddlValue.Items.Insert(0, "Select Value");
            }
        }
    }

    private static string QuoteIdentifier(string name)
    {
        // Doubling each closing bracket keeps the name inside one identifier. For example, "a]b"
        // becomes "[a]]b]".
        return "[" + name.Replace("]", "]]") + "]";
    }
    
    protected void gdvMDMCustomer_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        gdvMDMCustomer.PageIndex = e.NewPageIndex;
        // The query runs again with the current date text boxes, then the grid binds at the new
        // page index.
        BindData();
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        BindData();
    }
}
