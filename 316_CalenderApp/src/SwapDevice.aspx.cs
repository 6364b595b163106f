/*
 * Exchanges either devices or users between two asset assignments and records both sides in
 * AssetActivityDetails. Page_Load fills ddlUserTo with users that have an 'Alloted' activity and
 * ddlDeviceTo with AssetMaster entries whose IMEI appears in the activity table. Both button
 * handlers take the "from" user and device from the first and second query-string values. Inside
 * one ReadCommitted transaction they insert an activity row and update AssetMaster for the "to"
 * side, then do the same for the "from" side, and commit only after all four commands succeed. A
 * failure inside the transaction rolls it back and is logged, while a failure before it is only
 * logged.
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
using System.Data.Odbc;

public partial class SwapDevice : System.Web.UI.Page
{
    #region Declaration
            /// <summary>
            /// Read once per page instance from the "ConnectionString" app setting; a missing key
            /// makes ToString throw during construction.
            /// </summary>
            string strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            string strCmmd = string.Empty;
            Export export = new Export();
            GenClass gen = new GenClass();
            /// <summary>
            /// IMEI of the device the "from" user holds, taken from the second query-string value.
            /// </summary>
            string strDeviceIdFrom = string.Empty;
            string strUserIdFrom = string.Empty;
            /// <summary>
            /// User on the other side of the swap: the owner of the chosen device in a device swap,
            /// or the selected user in a user swap.
            /// </summary>
            string struserIdTO = string.Empty;
            string strUserId = string.Empty;
            /// <summary>
            /// AssetMaster Id of the "from" user's asset row, written as AssetId in the "from"
            /// activity row.
            /// </summary>
            string strAssetMasterIdFrom = string.Empty;
            OdbcConnection odbcConn;
            OdbcCommand odbcCmd;
            string strCmmd1 = string.Empty;
            DataSet ds;
            string strDeviceIdTo = string.Empty;
            string strAssetMasterIdTo = string.Empty;
            /// <summary>
            /// ActivityMaster Id for 'Userswapped', converted to int and written as ActivityId in
            /// both user-swap activity rows.
            /// </summary>
            int UserSwapActivityId;
    #endregion
            protected void Page_Load(object sender, EventArgs e)
            {
                String strDeviceRegistered;
                // This lookup runs on every request, postbacks included, and lies outside the try,
                // so an exception here is not caught by the handler below.
                strDeviceRegistered = gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Alloted'");

                try
                {
                    if (!IsPostBack)
                    {
                        // The "UserName" query-string value is HTML-encoded before display, and
                        // both labels show it; a missing key makes ToString throw, which is
                        // logged.
                        lblUserFromName.Text = HttpUtility.HtmlEncode(Request.QueryString["UserName"].ToString());
                        LblDeviceFromName.Text = HttpUtility.HtmlEncode(Request.QueryString["UserName"].ToString());

                        ds = gen.FillCombo(strConnectionString, " ",
                                    "select AssetActivityDetails.UserId,usermaster.Name from AssetActivityDetails,usermaster " +
                                    "  where AssetActivityDetails.UserId=usermaster.id "+
                                     "  and   AssetActivityDetails.ActivityId="+ strDeviceRegistered +"  ");
                        ds.Clear();
                        // ddlUserTo is bound to the DataSet returned by this second call.
                        ds = gen.FillCombo(strConnectionString, " ",
                                   "select AssetActivityDetails.UserId,usermaster.Name from AssetActivityDetails,usermaster "+
                                    "  where AssetActivityDetails.UserId=usermaster.id "+
                                     "  and   AssetActivityDetails.ActivityId="+ strDeviceRegistered +"  ");
                        ddlUserTo.DataSource = ds.Tables[0];
                        ddlUserTo.DataTextField = "Name";
                        ddlUserTo.DataValueField = "UserId";
                        ddlUserTo.DataBind();
                        // Index 0 gets a placeholder built from the label text minus its last
                        // character, e.g. "User:" becomes "Select User"; the item's value is the
                        // same text, and an empty label makes Substring throw.
                        ddlUserTo.Items.Insert(0, "Select " + lblUserTo.Text.Substring(0, lblUserTo.Text.Length - 1));

                        ds.Clear();
                        // Only devices whose IMEI occurs in at least one activity row are offered.
                        ds = gen.FillCombo(strConnectionString, "", "select Imei,AssetName as Name from assetMaster where Imei  in(select distinct ImeiNO from AssetActivityDetails where ImeiNO  is not null) ");
                        ddlDeviceTo.DataSource = ds.Tables[0];
                        ddlDeviceTo.DataTextField = "Name";
                        ddlDeviceTo.DataValueField = "Imei";
                        ddlDeviceTo.DataBind();
                        // Same placeholder rule as ddlUserTo, built from LblDeviceTo.
                        ddlDeviceTo.Items.Insert(0, "Select " + LblDeviceTo.Text.Substring(0, LblDeviceTo.Text.Length - 1));
                    }
                }
                catch (Exception exc)
                {
                    export.WriteToLog("In TabContainer1_ActiveTabChanged of AssetActivityProvider page", exc.Message);
                }

            }
            protected void btnSwapDevice_Click(object sender, EventArgs e)
            {
                // The acting user's id is stored in every inserted row as LastEditedBYId; the cast
                // needs the session value to be a string or null.
                strUserId = (string)Session["UserId"];
                try
                {
                    // Query-string values are read by position, so the "from" user must come first
                    // and the "from" device IMEI second.
                    strUserIdFrom = Request.QueryString[0].ToString();
                    strDeviceIdFrom = Request.QueryString[1].ToString();
                    // If the placeholder item is still selected, its text is used as the IMEI.
                    strDeviceIdTo = ddlDeviceTo.SelectedItem.Value;
                    // The "to" user is whoever owns the chosen device in AssetMaster; single
                    // quotes are doubled to keep the value inside the SQL literal.
                    struserIdTO = gen.ReturnScaler(strConnectionString, "select UserId from AssetMaster where Imei='" + strDeviceIdTo.Replace("'", "''") + "'");



                    strAssetMasterIdFrom = gen.ReturnScaler(strConnectionString, "select ID from [AssetMaster] where UserId='" + strUserIdFrom.Replace("'", "''") + "'");
                    strAssetMasterIdTo = gen.ReturnScaler(strConnectionString, "select Id from AssetMaster where Imei='" + strDeviceIdTo.Replace("'", "''") + "'");
                    // A non-numeric result makes Convert.ToInt32 throw here, before any connection
                    // is opened, so nothing is written.
                    int DeviceSwapActivityId = Convert.ToInt32(gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Assetswap'"));
                    // The remarks cross-reference each other: with from-device A and to-device B,
                    // the "to" user's row reads "Exchanged with Device A " and the "from" user's
                    // row reads "Exchanged with Device B ".
                    string strRemark = "Exchanged with Device " + strDeviceIdFrom + " ";
                    string strRemark1 = "Exchanged with Device " + strDeviceIdTo + " ";

                    odbcConn = new OdbcConnection(strConnectionString);
                    odbcCmd = new OdbcCommand();
                    odbcCmd.Connection = odbcConn;
                    odbcConn.Open();
                    OdbcTransaction trans;
                    // All four statements share this transaction, so either both users' records
                    // change or neither does.
                    trans = odbcConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    try
                    {

                        // ODBC binds the "?" markers by position, so the AddWithValue calls must
                        // follow the column order here; the parameter names are not used for
                        // matching.
                        strCmmd = "insert into AssetActivityDetails(AssetId,UserId,ImeiNo,ActivityId,"
                           + "DateTime,LastEditedBYId,Remarks)values(?,?,?,?,getdate(),?,?)";
                        odbcCmd.CommandText = strCmmd;
                        odbcCmd.Parameters.Clear();
                        // The "to" side's row records the "to" user with the device they hold
                        // before the swap.
                        odbcCmd.Parameters.AddWithValue("AssetId", strAssetMasterIdTo);
                        odbcCmd.Parameters.AddWithValue("UserId", struserIdTO);
                        odbcCmd.Parameters.AddWithValue("ImeiNo", strDeviceIdTo);
                        odbcCmd.Parameters.AddWithValue("ActivityId", DeviceSwapActivityId);
                        odbcCmd.Parameters.AddWithValue("LastEditedBYId", strUserId);
                        odbcCmd.Parameters.AddWithValue("Remarks", strRemark);
                        odbcCmd.Transaction = trans;
                        odbcCmd.ExecuteNonQuery();
                        // Both updates match on userid rather than imei, so changing the first
                        // user's IMEI does not alter which row the second update finds.
                        strCmmd = "Update AssetMaster set imei=? where " +
                                    "   userid=?";
                        odbcCmd.CommandText = strCmmd;
                        odbcCmd.Parameters.Clear();
                        // The "to" user's AssetMaster rows take the "from" device's IMEI; every
                        // row with that userid is changed.
                        odbcCmd.Parameters.AddWithValue("imei", strDeviceIdFrom);
                        odbcCmd.Parameters.AddWithValue("userid", struserIdTO);
                        odbcCmd.Transaction = trans;
                        odbcCmd.ExecuteNonQuery();



                        strCmmd = "insert into AssetActivityDetails(AssetId,UserId,ImeiNo,ActivityId,"
                                + "DateTime,LastEditedBYId,Remarks)values(?,?,?,?,getdate(),?,?)";

                        odbcCmd.CommandText = strCmmd;
                        odbcCmd.Parameters.Clear();
                        // The "from" side's row records the "from" user with their device before
                        // the swap.
                        odbcCmd.Parameters.AddWithValue("AssetId", strAssetMasterIdFrom);
                        odbcCmd.Parameters.AddWithValue("UserId", strUserIdFrom);
                        odbcCmd.Parameters.AddWithValue("ImeiNo", strDeviceIdFrom);
                        odbcCmd.Parameters.AddWithValue("ActivityId", DeviceSwapActivityId);
                        odbcCmd.Parameters.AddWithValue("LastEditedBYId", strUserId);
                        odbcCmd.Parameters.AddWithValue("Remarks", strRemark1);
                        odbcCmd.Transaction = trans;
                        odbcCmd.ExecuteNonQuery();
                        strCmmd = "Update AssetMaster set imei=? where " +
                                    "   userid=?";
                        odbcCmd.CommandText = strCmmd;
                        odbcCmd.Parameters.Clear();
                        // The "from" user's rows take the "to" device's IMEI, completing the
                        // exchange.
                        odbcCmd.Parameters.AddWithValue("imei", strDeviceIdTo);
                        odbcCmd.Parameters.AddWithValue("userid", strUserIdFrom);
                        odbcCmd.Transaction = trans;
                        odbcCmd.ExecuteNonQuery();

                        lblerror.ForeColor = System.Drawing.Color.Green;
                        lblerror.Text = " Device Swap Successfully...";

                        trans.Commit();

                    }
                    catch (Exception exc)
                    {
                        // Rollback undoes every statement that ran before the failure in this
                        // transaction.
                        trans.Rollback();
                        export.WriteToLog("In btnUserSwap_Click of SwapDevice page Transaction Try catch", exc.Message);
                    }
                    finally
                    {
                        // The connection is closed after either commit or rollback.
                        odbcConn.Close();
                    }
                }
                catch (Exception exc)
                {
                    export.WriteToLog("In btnSwapDevice_Click of SwapDevice page", exc.Message);
                }
            }
            protected void btnUserSwap_Click(object sender, EventArgs e)
            {
                strUserId = (string)Session["UserId"];
                try
                {
                    strUserIdFrom = Request.QueryString[0].ToString();
                    // In a user swap, the "to" user comes from the dropdown instead of being
                    // derived from a device.
                    struserIdTO = ddlUserTo.SelectedItem.Value;
                    UserSwapActivityId = Convert.ToInt32(gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Userswapped'"));


                    // Later lines read ds.Tables["ImeiTo"], so the result has to come back under
                    // that table name.
                    strCmmd = "select Imei,ID from [AssetMaster] where UserId='" + struserIdTO.Replace("'", "''") + "' ";
                    ds = gen.FillCombo(strConnectionString, "ImeiTo", strCmmd);

                    strAssetMasterIdFrom = gen.ReturnScaler(strConnectionString, "select ID from [AssetMaster] where UserId='" + strUserIdFrom.Replace("'", "''") + "'");
                    // Only the first AssetMaster row of the "to" user is used; with no row,
                    // Rows[0] throws before the transaction starts and the exception is logged.
                    strAssetMasterIdTo = ds.Tables["ImeiTo"].Rows[0]["ID"].ToString();

                    strDeviceIdFrom = Request.QueryString[1].ToString();
                    // The cast needs Imei to be a string column; a DBNull value throws
                    // InvalidCastException.
                    strDeviceIdTo = (string)ds.Tables["ImeiTo"].Rows[0]["Imei"];

                    string strRemark = "Exchanged with User " + strUserIdFrom + " ";
                    string strRemark1 = "Exchanged with  User" + struserIdTO + " ";

                    odbcConn = new OdbcConnection(strConnectionString);
                    odbcCmd = new OdbcCommand();
                    odbcCmd.Connection = odbcConn;
                    odbcConn.Open();
                    OdbcTransaction trans;
                    trans = odbcConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    try
                    {

                        // The "to" side's row records the "to" user's own asset and device before
                        // ownership moves.
                        strCmmd = "insert into AssetActivityDetails(AssetId,UserId,ImeiNo,ActivityId,"
                            + "DateTime,LastEditedBYId,Remarks)values(?,?,?,?,getdate(),?,?)";
                        odbcCmd.CommandText = strCmmd;
                        odbcCmd.Parameters.Clear();
                        odbcCmd.Parameters.AddWithValue("AssetId", strAssetMasterIdTo);
                        odbcCmd.Parameters.AddWithValue("UserId", struserIdTO);
                        odbcCmd.Parameters.AddWithValue("ImeiNo", strDeviceIdTo);
                        odbcCmd.Parameters.AddWithValue("ActivityId", UserSwapActivityId);
                        odbcCmd.Parameters.AddWithValue("LastEditedBYId", strUserId);
                        odbcCmd.Parameters.AddWithValue("Remarks", strRemark);
                        odbcCmd.Transaction = trans;
                        odbcCmd.ExecuteNonQuery();
                        // These updates match on imei and change userid, so each device changes
                        // owner; the second update cannot hit the row changed here unless both
                        // IMEIs are equal.
                        strCmmd = "Update AssetMaster set userid=? where imei=?";
                        odbcCmd.CommandText = strCmmd;
                        odbcCmd.Parameters.Clear();
                        odbcCmd.Parameters.AddWithValue("userid", strUserIdFrom);
                        odbcCmd.Parameters.AddWithValue("imei", strDeviceIdTo);
                        // The command still carries the transaction assigned before the first
                        // insert, because the same OdbcCommand object is reused.
                        odbcCmd.ExecuteNonQuery();

                        strCmmd = "insert into AssetActivityDetails(AssetId,UserId,ImeiNo,ActivityId,"
                                + "DateTime,LastEditedBYId,Remarks)values(?,?,?,?,getdate(),?,?)";

                        odbcCmd.CommandText = strCmmd;
                        odbcCmd.Parameters.Clear();
                        // The "from" side's row records the "from" user with their own asset and
                        // device.
                        odbcCmd.Parameters.AddWithValue("AssetId", strAssetMasterIdFrom);
                        odbcCmd.Parameters.AddWithValue("UserId", strUserIdFrom);
                        odbcCmd.Parameters.AddWithValue("ImeiNo", strDeviceIdFrom);
                        odbcCmd.Parameters.AddWithValue("ActivityId", UserSwapActivityId);
                        odbcCmd.Parameters.AddWithValue("LastEditedBYId", strUserId);
                        odbcCmd.Parameters.AddWithValue("Remarks", strRemark1);
                        odbcCmd.ExecuteNonQuery();
                        strCmmd = "Update AssetMaster set userid=? where imei=?";
                        odbcCmd.CommandText = strCmmd;
                        odbcCmd.Parameters.Clear();
                        // The "from" device passes to the "to" user, completing the exchange of
                        // owners.
                        odbcCmd.Parameters.AddWithValue("userid", struserIdTO);
                        odbcCmd.Parameters.AddWithValue("imei", strDeviceIdFrom);
                        odbcCmd.ExecuteNonQuery();

                        lblerror.ForeColor = System.Drawing.Color.Green;
                        lblerror.Text = " User Swap Successfully...";

                        // Commit runs only after all four statements succeed; any exception before
                        // it leads to the rollback below.
                        trans.Commit();

                    }
                    catch (Exception exc)
                    {
                        trans.Rollback();
                        export.WriteToLog("In btnUserSwap_Click of SwapDevice page Transaction Try catch", exc.Message);
                    }
                    finally
                    {
                        odbcConn.Close();
                    }
                }
                catch (Exception exc)
                {
                    export.WriteToLog("In btnUserSwap_Click of SwapDevice page", exc.Message);
                }
            }
}
