/*
 * Swaps either devices or users between two asset records. The query string gives the source user
 * id at position 0 and the source device IMEI at position 1. The load fills a target-user list
 * with users who have an "Alloted" activity, and a target-device list with assets whose IMEI
 * appears in the activity details. Each swap button first looks up the ids it needs. It then
 * writes two AssetActivityDetails history rows and two AssetMaster updates in one ODBC
 * transaction, which commits only if all four succeed. Failures are logged, not shown.
 */
using System;
using System.Data; using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public partial class SwapDevice : System.Web.UI.Page
{
    
    /// <summary>
    /// Field initializers run each time the page object is built, so the connection string is read
    /// on every request.
    /// </summary>
    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    string strCmmd = string.Empty;

    GenClass gen = new GenClass();
    Export export = new Export();
    /// <summary>
    /// Shared with AddParameter; each click handler creates the connection and command before
    /// adding any parameters.
    /// </summary>
    OdbcConnection odbcConn;
    OdbcCommand odbcCmd;
    DataSet ds;
    


    string strDeviceIdFrom = string.Empty;
    string strUserIdFrom = string.Empty;
    string struserIdTO = string.Empty;
    string strUserId = string.Empty;
    string strAssetMasterIdFrom = string.Empty;
    
    /// <summary>
    /// new int() is 0; btnUserSwap_Click sets it from ActivityMaster before use.
    /// </summary>
    int UserSwapActivityId = new int();
    string strCmmd1 = string.Empty;
    string strDeviceIdTo = string.Empty;
    string strAssetMasterIdTo = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {

        string assignedActivityId = "";
        // This lookup sits outside the try, so a failure here is not caught by the handler below.
        // Its result is placed straight into both list queries.
        assignedActivityId = gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Alloted'");


        try
        {
            if (!Page.IsPostBack)
            {
                // A missing UserName makes ToString throw, and the catch below logs it. The value
                // is HTML-encoded before it is shown.
                lblUserFromName.Text = HttpUtility.HtmlEncode(Request.QueryString["UserName"].ToString());
                LblDeviceFromName.Text = HttpUtility.HtmlEncode(Request.QueryString["UserName"].ToString());

                ds = gen.FillCombo(strConnectionString, " ", "select AssetActivityDetails.UserId,usermaster.Name from AssetActivityDetails,usermaster  " +
                                                             " where AssetActivityDetails.UserId=usermaster.id " +
                                                              "  and   AssetActivityDetails.ActivityId=" + assignedActivityId + "  ");

                ds.Clear();

                // Target users are those with an activity row whose ActivityId is the "Alloted"
                // id; one user may appear more than once.
                ds = gen.FillCombo(strConnectionString, " ", "select AssetActivityDetails.UserId,usermaster.Name from AssetActivityDetails,usermaster  " +
                                                               " where AssetActivityDetails.UserId=usermaster.id " +
                                                                "  and   AssetActivityDetails.ActivityId=" + assignedActivityId + "  ");

                ddlUserTo.DataSource = ds.Tables[0];
                ddlUserTo.DataTextField = "Name";
                ddlUserTo.DataValueField = "UserId";
                ddlUserTo.DataBind();
                // The placeholder text comes from the label minus its last character, so "User:"
                // becomes "Select User". An empty label makes Substring throw.
                ddlUserTo.Items.Insert(0, "Select " + (lblUserTo.Text.Substring(0, lblUserTo.Text.Length - 1)));

                ds.Clear();


                // Offers only assets whose IMEI appears in at least one non-null ImeiNO activity
                // row.
                ds = gen.FillCombo(strConnectionString, "", "select Imei,Name from assetMaster where Imei  in(select distinct ImeiNO from AssetActivityDetails where ImeiNO  is not null) ");
                ddlDeviceTo.DataSource = ds.Tables[0];
                ddlDeviceTo.DataTextField = "Name";
                ddlDeviceTo.DataValueField = "Imei";
                ddlDeviceTo.DataBind();
                ddlDeviceTo.Items.Insert(0, "Select " + (LblDeviceTo.Text.Substring(0, LblDeviceTo.Text.Length - 1)));
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("In TabContainer1_ActiveTabChanged of AssetActivityProvider page", ex.Message);
        }
    }

    /// <summary>
    /// ODBC parameters bind by position to the "?" marks, so the call order must follow the SQL
    /// column order. The names passed in are not used for matching. A null value is sent as an
    /// empty string.
    /// </summary>
    private void AddParameter(string name, object value)
    {
        odbcCmd.Parameters.AddWithValue(name, value ?? string.Empty);
    }

    /// <summary>
    /// Device swap: the target device comes from the list, and its owner, looked up by IMEI,
    /// becomes the target user. The source user and device come from the query string by position,
    /// so that order matters.
    /// </summary>
    protected void btnSwapDevice_Click(object sender, EventArgs e)
    {
        strUserId = (String)Session["UserId"];
        try
        {
            strUserIdFrom = Request.QueryString[0].ToString();
            strDeviceIdFrom = Request.QueryString[1].ToString();
            // With the placeholder selected, the value is the placeholder text itself, since
            // Items.Insert(0, text) uses the text as the value.
            strDeviceIdTo = ddlDeviceTo.SelectedItem.Value;
            struserIdTO = gen.ReturnScaler(strConnectionString, "select UserId from AssetMaster where Imei='" + strDeviceIdTo.Replace("'", "''") + "'");

            strAssetMasterIdFrom = gen.ReturnScaler(strConnectionString, "select ID from [AssetMaster] where UserId='" + strUserIdFrom.Replace("'", "''") + "'");
            strAssetMasterIdTo = gen.ReturnScaler(strConnectionString, "select Id from AssetMaster where Imei='" + strDeviceIdTo.Replace("'", "''") + "'");
            // A missing or non-numeric activity id makes Convert.ToInt32 throw, which is handled
            // by the outer catch.
            int DeviceSwapActivityId = Convert.ToInt32(gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Assetswap'"));

            // Each remark names the other side's device: DeviceActivity1 names the source device
            // and is written on the target's history row.
            string DeviceActivity1 = "Exchanged with Device " + strDeviceIdFrom + " ";
            string DeviceActivity2 = "Exchanged with Device " + strDeviceIdTo + " ";

            odbcConn = new OdbcConnection(strConnectionString);
            odbcCmd = new OdbcCommand();
            odbcCmd.Connection = odbcConn;
            odbcConn.Open();
            // Every command below is attached to this transaction, so the two inserts and two
            // updates commit or roll back together.
            OdbcTransaction myTrans = odbcConn.BeginTransaction(IsolationLevel.ReadCommitted);

            try
            {
                // History row for the target asset, recording the exchange with the source device.
                strCmmd = "insert into AssetActivityDetails(AssetId,UserId,ImeiNo,ActivityId,DateTime,LastEditedBYId,Remarks)values(?,?,?,?,getdate(),?,?)";
                odbcCmd.CommandText = strCmmd;
                odbcCmd.Transaction = myTrans;
                odbcCmd.Parameters.Clear();
                AddParameter("AssetId", strAssetMasterIdTo);
                AddParameter("UserId", struserIdTO);
                AddParameter("ImeiNo", strDeviceIdTo);
                AddParameter("ActivityId", DeviceSwapActivityId);
                AddParameter("LastEditedBYId", strUserId);
                AddParameter("Remarks", DeviceActivity1);
                odbcCmd.ExecuteNonQuery();

                // The updates are keyed by user id, so their order does not matter. If user A has
                // IMEI 111 and user B has 222, this step gives B's asset 111.
                strCmmd = "Update AssetMaster set imei=? where    userid=?";
                odbcCmd.CommandText = strCmmd;
                odbcCmd.Transaction = myTrans;
                odbcCmd.Parameters.Clear();
                AddParameter("imei", strDeviceIdFrom);
                AddParameter("userid", struserIdTO);
                odbcCmd.ExecuteNonQuery();

                // History row for the source asset, recording the exchange with the target device.
                strCmmd = "insert into AssetActivityDetails(AssetId,UserId,ImeiNo,ActivityId,DateTime,LastEditedBYId,Remarks)values(?,?,?,?,getdate(),?,?)";
                odbcCmd.CommandText = strCmmd;
                odbcCmd.Transaction = myTrans;
                odbcCmd.Parameters.Clear();
                AddParameter("AssetId", strAssetMasterIdFrom);
                AddParameter("UserId", strUserIdFrom);
                AddParameter("ImeiNo", strDeviceIdFrom);
                AddParameter("ActivityId", DeviceSwapActivityId);
                AddParameter("LastEditedBYId", strUserId);
                AddParameter("Remarks", DeviceActivity2);
                odbcCmd.ExecuteNonQuery();

                // Finishes the example: A's asset gets 222.
                strCmmd = "Update AssetMaster set imei=? where    userid=?";
                odbcCmd.CommandText = strCmmd;
                odbcCmd.Transaction = myTrans;
                odbcCmd.Parameters.Clear();
                AddParameter("imei", strDeviceIdTo);
                AddParameter("userid", strUserIdFrom);
                odbcCmd.ExecuteNonQuery();

                // The success text is set inside the try, before Commit.
                lblerror.ForeColor = System.Drawing.Color.Green;
                lblerror.Text = " Device Swap Successfully...";
                myTrans.Commit();
            }
            catch (Exception ee)
            {
                // Any failed statement undoes all four writes; the finally block closes the
                // connection either way.
                myTrans.Rollback();
                export.WriteToLog("In btnUserSwap_Click of SwapDevice page Transaction Try catch", ee.Message);
            }
            finally
            {
                odbcConn.Close();
            }
        }

        catch (Exception ex)
        {
            export.WriteToLog("In btnSwapDevice_Click of SwapDevice page", ex.Message);
        }
    }


    /// <summary>
    /// User swap: the target user comes from the list. The target's device IMEI and asset id are
    /// read from the first AssetMaster row for that user. The source device again comes from
    /// query-string position 1.
    /// </summary>
    protected void btnUserSwap_Click(object sender, EventArgs e)
    {
        strUserId = (String)Session["UserId"];
        try
        {
            strUserIdFrom = Request.QueryString[0].ToString();
            struserIdTO = ddlUserTo.SelectedItem.Value;
            UserSwapActivityId = Convert.ToInt32(gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Userswapped'"));

            strCmmd = "select Imei,ID from [AssetMaster] where UserId='" + struserIdTO.Replace("'", "''") + "' ";


            DataSet dstoImei=gen.FillCombo(strConnectionString, "ImeiTo", strCmmd);
            strAssetMasterIdFrom = gen.ReturnScaler(strConnectionString, "select ID from [AssetMaster] where UserId='" + strUserIdFrom.Replace("'", "''") + "'");
            // Rows[0] throws when the target user has no asset row; the outer catch only logs it.
            strAssetMasterIdTo = dstoImei.Tables["ImeiTo"].Rows[0]["ID"].ToString();
            strDeviceIdFrom = Request.QueryString[1].ToString();
            strDeviceIdTo = (string)dstoImei.Tables["ImeiTo"].Rows[0]["Imei"];

            // UserActivity1 names the source user and goes on the target's history row;
            // UserActivity2 is the reverse.
            string UserActivity1 = "Exchanged with User " + strUserIdFrom + " ";
            string UserActivity2 = "Exchanged with  User" + struserIdTO + " ";

            odbcConn = new OdbcConnection(strConnectionString);
            odbcCmd = new OdbcCommand();
            odbcCmd.Connection = odbcConn;
            odbcConn.Open();
            OdbcTransaction myTrans = odbcConn.BeginTransaction(IsolationLevel.ReadCommitted);

            try
            {
                strCmmd = "insert into AssetActivityDetails(AssetId,UserId,ImeiNo,ActivityId,DateTime,LastEditedBYId,Remarks)values(?,?,?,?,getdate(),?,?)";
                odbcCmd.CommandText = strCmmd;
                odbcCmd.Transaction = myTrans;
                odbcCmd.Parameters.Clear();
                AddParameter("AssetId", strAssetMasterIdTo);
                AddParameter("UserId", struserIdTO);
                AddParameter("ImeiNo", strDeviceIdTo);
                AddParameter("ActivityId", UserSwapActivityId);
                AddParameter("LastEditedBYId", strUserId);
                AddParameter("Remarks", UserActivity1);

                odbcCmd.ExecuteNonQuery();

                // The command keeps the transaction set before the first insert, so statements
                // that do not assign it again still run inside it.
                strCmmd = "Update AssetMaster set userid=? where imei=?";
                odbcCmd.CommandText = strCmmd;
                odbcCmd.Parameters.Clear();
                AddParameter("userid", strUserIdFrom);
                // The updates are keyed by IMEI. If device 222 belongs to B and 111 to A, this
                // step moves 222 to A.
                AddParameter("imei", strDeviceIdTo);
                odbcCmd.ExecuteNonQuery();


                strCmmd = "insert into AssetActivityDetails(AssetId,UserId,ImeiNo,ActivityId,DateTime,LastEditedBYId,Remarks)values(?,?,?,?,getdate(),?,?)";
                odbcCmd.CommandText = strCmmd;
                odbcCmd.Parameters.Clear();
                AddParameter("AssetId", strAssetMasterIdFrom);
                AddParameter("UserId", strUserIdFrom);
                AddParameter("ImeiNo", strDeviceIdFrom);
                AddParameter("ActivityId", UserSwapActivityId);
                AddParameter("LastEditedBYId", strUserId);
                AddParameter("Remarks", UserActivity2);
                odbcCmd.ExecuteNonQuery();

                // Finishes the exchange: device 111 moves to B.
                strCmmd = "Update AssetMaster set userid=? where imei=?";
                odbcCmd.CommandText = strCmmd;
                odbcCmd.Parameters.Clear();
                AddParameter("userid", struserIdTO);
                AddParameter("imei", strDeviceIdFrom);
                odbcCmd.ExecuteNonQuery();


                lblerror.ForeColor = System.Drawing.Color.Green;
                lblerror.Text = " User Swap Successfully...";

                myTrans.Commit();
            }
            catch (Exception ee)
            {
                // Rolls back all four writes, so neither user keeps a half-done swap.
                myTrans.Rollback();
                export.WriteToLog("In btnUserSwap_Click of SwapDevice page Transaction Try catch", ee.Message);
            }
            finally
            {
                odbcConn.Close();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("In btnUserSwap_Click of SwapDevice page", ex.Message);
        }
    }
}
