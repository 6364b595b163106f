/*
 * Runs a pop-up page that maps asset types to asset classifications and saves the mappings through
 * ODBC. Page_Load checks the user's rights to this page's URL and redirects to Menu.aspx if access
 * is denied. It then reads the user's RoleAccess XML to enable the Add, Edit and Delete buttons.
 * Choosing an asset type loads the classifications not yet mapped to it. Add New queues the chosen
 * pair in a DataTable held in Session["AssetTypeTable"], which dgBrand shows. btAdd inserts each
 * queued row into AssetTypeClassificationMapping, writes audit rows through
 * WriteToSelsalixAuditLog and then closes the browser window.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class AssetTypecClassificationInfo : System.Web.UI.Page
    {
        /// <summary>
        /// Typed view of the request's profile; the cast throws at run time if Context.Profile is
        /// not a DefaultProfile.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Typed view of the running application object, cast the same way as Profile.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        /// <summary>
        /// genClass fills the asset type list, while cmGen, a second instance, runs the audit-log
        /// scalar queries and commands.
        /// </summary>
        GenClass genClass = new GenClass();
        /// <summary>
        /// Page_Load and every catch block log through exp.WriteToLog, passing a location string
        /// and the detail text.
        /// </summary>
        Export exp = new Export();

        /// <summary>
        /// TypeId from the query string, or "" when it is absent; a non-empty value puts the page
        /// in edit mode for the permission and Delete-button checks.
        /// </summary>
        private string Id;
        private string ValueId;
        private string strLoginId;
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;
        private OdbcCommand cm;
        /// <summary>
        /// Holds the last insert statement run by btAdd_Click, which is also copied into that row's
        /// audit description.
        /// </summary>
        string strQuery = string.Empty;
        GenClass cmGen = new GenClass();
        /// <summary>
        /// Filled only on a first load in edit mode and then kept in
        /// Session["valuesBeforeOperation"] until the window closes.
        /// </summary>
        string valuesBeforeOperation = "";
        /// <summary>
        /// Convert.ToBoolean returns false for a missing setting, so the catch in Page_Load then
        /// redirects to DynamicLogin.html; text other than true or false throws while the page
        /// object is built.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        #region "Events"


        /// <summary>
        /// Runs during ucId's Init, which comes before the page's Load event.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only in Page_Load's denial branch; each postback handler below tests it first
        /// because control events still fire after the redirect is queued.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // One connection serves both access queries and is closed on the denied path and
                // the allowed path alike.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string CurrentURL = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                    conUrl.Open();

                // Yields a CONTROLMASTER row only when UserId holds a CONTROLACCESSRIGHTS row for
                // the first control whose Url matches this page.
                string strConURL = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(strConURL, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Every slash is removed, not just the leading one: a file path of "/Pages/X.aspx"
                // is compared as "PagesX.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = CurrentURL.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = CurrentURL.Replace("/", "");

                // Access is denied only when the page is registered in CONTROLMASTER and the user
                // has no rights row; a page with no CONTROLMASTER row passes this check for any
                // user.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false and calling CompleteRequest skips the rest of the pipeline
                    // without a thread abort; the return below skips the remainder of Page_Load,
                    // and the page's handlers return at once.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("AssetTypecClassificationInfo.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                if (IsOktaLogin)
                    Response.Redirect("DefaultOkta.aspx");
                else
                    Response.Redirect("DynamicLogin.html");
                exp.WriteToLog("AssetTypecClassificationInfo.aspx.cs :Page Load ", ex.ToString());
            }

            // ValueId may stay null because no default is given, unlike Id.
            Id = Request.QueryString["TypeId"] ?? "";
            ValueId = Request.QueryString["ValueId"];
            lblErrorMsg.Text = "";
            strLoginId = (string)Session["LoginId"];
            // The queue table is created only on the first load, so the postback handlers cast
            // Session["AssetTypeTable"] on the assumption that this ran earlier in the same
            // session.
            if (!IsPostBack)
            {
                ddlAssetType.Focus();
                BindComboData(Id, ValueId);
                if (Id != "")
                {
                    valuesBeforeOperation = "Before Changes In AssetTypeClassification Record with Name=";
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;
                }
                else
                {
                    this.btDelete.Visible = false;
                }
                DataTable dt = new DataTable();
                dt.Columns.Add("AssetTypeId");
                dt.Columns.Add("AssetType");
                dt.Columns.Add("ClassificationId");
                dt.Columns.Add("Classification");
                Session["AssetTypeTable"] = dt;
                dgBrand.DataSource = dt;
                dgBrand.DataBind();
            }

            // The role file is chosen by login id, e.g. id "abc" reads treeimgs\abcRoleAccess.XML;
            // a null XmlResolver stops the reader from fetching external DTDs or entities.
            XmlTextReader xtr = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));
            xtr.WhitespaceHandling = WhitespaceHandling.None;
            xtr.XmlResolver = null;
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(xtr);
            xtr.Close();
            XmlNode parentNode = xdoc.DocumentElement;
            // AddWithChildren copies the text of every node into lbNodes, and the switch below
            // matches those strings exactly.
            AddWithChildren(parentNode, 1);
            foreach (ListItem item in lbNodes.Items)
            {
                // The Add right enables btAdd only in new mode and the Edit right enables the same
                // button only in edit mode; otherwise the buttons keep the Enabled state set in
                // the markup.
                switch (item.ToString())
                {
                    case "AssetTypeClassificationMapping - Add":
                        if (Id == "")
                        {
                            btAdd.Enabled = true;
                        }
                        break;

                    case "AssetTypeClassificationMapping - Edit":
                        if (Id != "")
                        {
                            btAdd.Enabled = true;
                        }
                        break;

                    case "AssetTypeClassificationMapping - Delete":
                        if (Id != "")
                            btDelete.Enabled = true;
                        break;
                }
            }
            // A past absolute expiry, zero Expires and no-cache together stop the browser from
            // showing a stored copy of the page.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        /// <summary>
        /// Binds ddlAssetType to the ASSETTYPE subgroups and puts a placeholder item at index 0 of
        /// both lists, so index 0 means "nothing chosen" in Validation and AddNewRow.
        /// </summary>
        private void BindComboData(string strTypeId, string strClassificationId)
        {
            this.ddlAssetType.DataSource = genClass.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "SELECT ID,NAME FROM SUBGROUPMASTER WHERE GROUPID = 'ASSETTYPE'");
           
            this.ddlAssetType.DataTextField  = "Name";
            this.ddlAssetType.DataValueField = "id";
            this.ddlAssetType.DataBind();

            // The label text loses its last two characters: for a 12-character label only the
            // first 10 follow "Select ".
            ddlAssetType.Items.Insert(0, "Select " + lblAssetType.Text.Substring(0, lblAssetType.Text.Length - 2));
            ddlClassification.Items.Insert(0, "Select " + lblAssetType.Text.Substring(0, lblAssetType.Text.Length - 2));
        }
       
        private void AddNewRow()
        {
            // Repeats the selection checks of btnAddNew_Click and moves focus to the first list
            // still on its placeholder.
            if (Session["AssetTypeTable"] != null && (DataTable)Session["AssetTypeTable"] != null)
            {
                if (ddlAssetType.SelectedIndex > 0)
                {
                    if (ddlClassification.SelectedIndex > 0)
                    {
                        DataTable dt = (DataTable)Session["AssetTypeTable"];
                        DataRowCollection dr = dt.Rows;
                        // Ids are left-padded to 15 digits, e.g. "42" becomes "000000000000042";
                        // the duplicate test in btnAddNew_Click pads the same way so that the two
                        // values compare equal.
                        dr.Add(new object[] { ddlAssetType.SelectedValue.ToString().PadLeft(15, '0'), ddlAssetType.SelectedItem, ddlClassification.SelectedValue.ToString().PadLeft(15, '0'), ddlClassification.SelectedItem });
                        
                        // Marks the new row as unchanged; the table holds only the pending queue
                        // and is never sent to an adapter.
                        dt.AcceptChanges();
                        dgBrand.DataSource = dt;
                        dgBrand.DataBind();
                        Session["AssetTypeTable"] = dt;
                        
                    }
                    else
                    {
                        ddlClassification.Focus();
                    }
                }
                else
                {
                    ddlAssetType.Focus();
                }
            }
            // Both lists return to their placeholders after every attempt, whether or not a row
            // was added.
            ddlAssetType.SelectedIndex=0;
            ddlClassification.SelectedIndex = 0;
        }

        /// <summary>
        /// Walks the XML depth-first in document order. Element nodes have a null Value, so only
        /// text-like nodes such as text, CDATA and comments reach lbNodes. Attributes are not child
        /// nodes and are never visited.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            XmlNode xnodWorking;
            if (xnod.Value != null)
            {
                lbNodes.Items.Add(xnod.Value);
            }

            if (xnod.NodeType == XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {
                    xnodWorking = xnod.FirstChild;

                    while ((xnodWorking != null))
                    {
                        AddWithChildren(xnodWorking, intLevel + 1);
                        xnodWorking = xnodWorking.NextSibling;
                    }
                }
            }
        }

        #endregion

        protected void dgBrand_DeleteCommand(object source, DataGridCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
           
        }

        /// <summary>
        /// Reloads ddlClassification each time the asset type changes, so its choices always match
        /// the current asset type.
        /// </summary>
        protected void ddlAssetType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection OdbcCon = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            try
            {
                // Leaves out classifications already saved for this asset type; pairs queued but
                // not yet saved are caught by btnAddNew_Click instead.
                string strQuery = "select Id,Name from subgroupmaster where groupid like '%ASSETCLASSIFICATION%' and id not in(select cast(AssetClassificationId as int) from AssetTypeClassificationMapping where AssetTypeId = ?)";
                OdbcCon.Open();
                OdbcCommand OdbcCmd = new OdbcCommand(strQuery, OdbcCon);
                // A timeout of 0 lets the command wait without limit.
                OdbcCmd.CommandTimeout = 0;
                OdbcCmd.Parameters.AddWithValue("?", ddlAssetType.SelectedValue);

                OdbcDataAdapter OdbcDa = new OdbcDataAdapter(OdbcCmd);
                DataSet ds = new DataSet();
                OdbcDa.Fill(ds);

                ddlClassification.DataSource = ds;
                ddlClassification.DataTextField = "Name";
                ddlClassification.DataValueField = "id";
                ddlClassification.DataBind();

                // DataBind replaces the list items, so the placeholder must be inserted again
                // afterwards for index 0 to keep its meaning.
                ddlClassification.Items.Insert(0, "Select " + lblAssetType.Text.Substring(0, lblAssetType.Text.Length - 2));
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetTypecClassificationInfo.aspx.cs :ddlAssetType_SelectedIndexChanged ", ex.ToString());
            }
            finally
            {
                if (OdbcCon.State == ConnectionState.Open)
                {
                    OdbcCon.Close();
                }
            }
        }

        /// <summary>
        /// Reports only the first unmet check in lblErrorMsg, asset type before classification.
        /// </summary>
        private bool Validation()
        {
            if (ddlAssetType.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Asset type not selected!!";
                return false;
            }
            if (ddlClassification.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Asset Classification not selected!!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Queues the chosen pair unless it is already in the session table, and shows the grid and
        /// the save and cancel buttons once something is queued.
        /// </summary>
        protected void btnAddNew_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataTable dt = (DataTable)Session["AssetTypeTable"];
            bool isvalid = true;
          
            if (Validation())
            {
                // The loop looks only at pending rows; pairs already saved in the database are
                // kept out of ddlClassification by its query.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr["AssetTypeId"].ToString() == ddlAssetType.SelectedValue.ToString().PadLeft(15, '0') && dr["ClassificationId"].ToString() == ddlClassification.SelectedValue.ToString().PadLeft(15, '0'))
                        {
                            lblErrorMsg.Text="This record already inserted";
                            isvalid = false;
                            break;
                        }

                    }
                    if (isvalid == true)
                    {
                        dgBrand.Visible = true;
                        btAdd.Visible = true;
                        btCancel.Visible = true;

                        AddNewRow();
                    }
                }
                else
                {
                    dgBrand.Visible = true;
                    btAdd.Visible = true;
                    btCancel.Visible = true;

                    AddNewRow();
                }
            }
        }

        /// <summary>
        /// Writes a close entry to the audit log, then sends script that closes the browser window
        /// and drops the saved before-values.
        /// </summary>
        protected void btCancel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            WriteToSelsalixAuditLog("Close Asset Details page");
            string strscript = @"<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(strscript);
            Session.Remove("valuesBeforeOperation");
        }

        /// <summary>
        /// Saves every queued pair, one insert per row, and closes the window if no exception
        /// occurs.
        /// </summary>
        protected void btAdd_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            OdbcCommand OdbCmd;
            bool isSave = true;
            string strLbCode = string.Empty;
            
            DataTable dt = (DataTable)Session["AssetTypeTable"];
            if(dt.Rows.Count > 0 )
            {
                try
                {
                    // dt.Select() returns an array of the rows, so removing each saved row from
                    // dt.Rows inside the loop does not disturb the iteration.
                    foreach (DataRow dr in dt.Select())
                    {
                        // Looks up the classification's display name, which is stored as the
                        // mapping's LabelName.
                        string strQueryLable = "Select Name from SUBGROUPMASTER where Id = ?";
                        //open connection
                        conn.Open();
                        OdbCmd = new OdbcCommand(strQueryLable, conn);
                        OdbCmd.CommandTimeout = 0;
                        OdbCmd.Parameters.AddWithValue("?", dr["ClassificationId"].ToString());
                        object lblName = OdbCmd.ExecuteScalar();
                        if (lblName != null)
                        {
                            strLbCode = lblName.ToString();
                        }
                        // The connection is closed after each statement and reopened for the next
                        // one, so no connection stays open across the loop.
                        conn.Close();
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }

                      
                            //query define
                            strQuery = "insert into AssetTypeClassificationMapping(AssetTypeId,AssetClassificationId,LabelName,DataType)" +
                                        "values( ?,?,?,'varchar(1000)')";
                            // Each mapping is stored with the fixed DataType 'varchar(1000)'; only
                            // the two ids and the label come from the row.
                            OdbCmd = new OdbcCommand(strQuery, conn);
                            OdbCmd.CommandTimeout = 0;
                            OdbCmd.Parameters.AddWithValue("?", dr["AssetTypeId"].ToString());
                            OdbCmd.Parameters.AddWithValue("?", dr["ClassificationId"].ToString());
                            OdbCmd.Parameters.AddWithValue("?", strLbCode);
                            //Execute
                            OdbCmd.ExecuteNonQuery();
                            conn.Close();
                            // The audit text carries the SQL with its ? placeholders, not the
                            // values that were inserted.
                            WriteToSelsalixAuditLog("insert record into AssetTypeClassificationMapping" + strQuery);
                            dt.Rows.Remove(dr);
                       
                    }

                }
                catch (Exception ex)
                {
                    // There is no transaction, so rows inserted before the failing one stay saved;
                    // they have left the list. On failure the window stays open with the unsaved rows.
                    isSave = false;
                    exp.WriteToLog("AssetTypecClassificationInfo.aspx.cs :btAdd_Click ", ex.ToString());
                    lblErrorMsg.Text = "Some records could not be saved.";
                    dgBrand.DataSource = dt;
                    dgBrand.DataBind();
                }
                finally
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
            }
            // isSave is also true when the queue was empty, so the window closes without saving
            // anything.
            if (isSave)
            {
                WriteToSelsalixAuditLog("Close Asset Details page");
                string strscript = @"<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(strscript);
                Session.Remove("valuesBeforeOperation");
           }
        }
        /// <summary>
        /// Audit rows go to a table per month named SelsalixAuditLog_ followed by the year and a
        /// two-digit month, e.g. month 7 gives the suffix "07". The table is created by
        /// prCreateMonthWiseTables the first time a month has no table yet.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            OdbcCommand OdbCmd;
            string Query = string.Empty;
            try
            {
               
                //Query to check table is available or not
                string strMonth = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                // ReturnScaler gives the count back as text, so a missing table shows up as the
                // string "0".
                string Count = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strMonth + "'");

                if (Count == "0")
                {
                    //To Create New Audit Log
                    Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], Query);
                }

                //query for write to selsalix audit log
                Query = "insert into SelsalixAuditLog_" + strMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values" +
                        "(?,?,getdate(),?,?,?,?,?,?,?)";

                //open connection
                conn.Open();
                // Nine placeholders follow the column list, with ChangeDateTime taken from
                // getdate(); the parameters below must be added in that same column order.
                OdbCmd = new OdbcCommand(Query, conn);
                OdbCmd.CommandTimeout = 0;
                OdbCmd.Parameters.AddWithValue("?", strLoginId);
                OdbCmd.Parameters.AddWithValue("?", Request.QueryString["Id"]);
                OdbCmd.Parameters.AddWithValue("?", Path.GetFileName(Request.Path));
                OdbCmd.Parameters.AddWithValue("?", ChangeDescription);
                // OperationType, BeforeValue and AfterValue are always written as empty strings by
                // this method.
                OdbCmd.Parameters.AddWithValue("?", "");
                OdbCmd.Parameters.AddWithValue("?", "");
                OdbCmd.Parameters.AddWithValue("?", "");
                OdbCmd.Parameters.AddWithValue("?", (string)Session["IPAddress"]);
                OdbCmd.Parameters.AddWithValue("?", Session.SessionID);
                OdbCmd.ExecuteNonQuery();

                cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], Query);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed audit write never stops the save or close
                // action that called it.
                exp.WriteToLog("AssetDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
            }
            finally
            {
                // Close does nothing harmful on a connection that never opened, which can happen
                // when an earlier query throws.
                conn.Close();
            }
        }
    }
}
