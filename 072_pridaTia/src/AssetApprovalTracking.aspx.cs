/*
 * Runs a web page where users propose asset requests for an outlet, approvers approve, reject or
 * hold them, and anyone can search their progress, with all data read and written through ODBC
 * queries. Page_Load first checks the caller's rights to this URL and sets isAccessDenied, which
 * each event handler tests before doing anything. btnSubmit_Click inserts a proposal into
 * AssetApprovalMaster with the first approver found by GetNextAproverId. In the pending grid,
 * RowCommand stores the chosen row, step and command in ViewState, and Save then writes the
 * decision as an AssetApprovalDetails row and reloads the list. Attachment names pass through
 * ViewState between BindAttachmentGrid, Upload and SaveAttachment, and search results reach the
 * progress bars through ViewState and the static ProgressClick through Session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Configuration;
using System.IO;
using System.Web.Services;

namespace pridaTia
{
    public partial class AssetApprovalTracking : System.Web.UI.Page
    {
        /// <summary>
        /// Helper whose FillCombo returns a DataSet and whose ReturnScaler returns one value as a
        /// string; every call here passes the ConnectionString app setting and a complete SQL text.
        /// </summary>
        GenClass genObj = new GenClass();
        /// <summary>
        /// Scratch SQL text reused by most instance methods; each method assigns it right before
        /// running it, so after a call it only holds whichever query ran last.
        /// </summary>
        string strQuery = string.Empty;
        protected string strProcessFlowMasterId = string.Empty;
        string strLoginUserId = string.Empty;

        /// <summary>
        /// Match count from the last rule tested in GetNextAproverId, kept as text; "0" means the
        /// customer was outside that rule, and a missing result is also stored as "0".
        /// </summary>
        protected string strApprovalCustomerId = string.Empty;
        /// <summary>
        /// Replaced by a fresh DataSet each time BindAttachmentGrid reads stored attachment names
        /// from the database.
        /// </summary>
        protected DataSet dsAttachement = new DataSet();
        #region Declarations
        /// <summary>
        /// Read once per page instance from the same AppSettings key that many methods below read
        /// again directly, so both paths reach the same database.
        /// </summary>
        protected string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// Convert.ToBoolean on a missing key (null) yields false, so without the setting a failed
        /// access check sends the user to DynamicLogin.html instead of DefaultOkta.aspx.
        /// </summary>
        protected bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        #endregion Declarations

        /// <summary>
        /// Init runs before Load, so this redirect logic of the ucId control runs before the URL
        /// access check in Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Static, so one Export instance is shared by every request in the application; the static
        /// GetStepsDetails creates its own instead.
        /// </summary>
        static Export exp = new Export();
        private OdbcConnection conUrl = null;
        private OdbcCommand cm = null;
        private OdbcCommand cmdUrl = null;
        /// <summary>
        /// The ODBC connection, command and adapter fields below are reassigned inside each using
        /// block; after a block ends they point to disposed objects, so no method can rely on what
        /// another left in them.
        /// </summary>
        private OdbcCommand cmd = null;
        protected OdbcDataAdapter da = null;
        protected OdbcConnection con = null;
        /// <summary>
        /// Set only by Page_Load when the user lacks rights to this URL; because Load runs before
        /// postback event handlers, each handler returns at once when it is true.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs on every request: checks URL rights first, then seeds the session user from the
        /// query string, and on the first GET shows the pending list.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Separate connection used only for the access check; it is closed on both the
                // denied and allowed paths before the rest of Page_Load runs.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the virtual path of this page without the query string, which is
                // matched against CONTROLMASTER.Url below.
                string StrUrl = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the logged-in user has a CONTROLACCESSRIGHTS entry for
                // the first CONTROLMASTER control whose Url matches this page; no row means no
                // explicit right.
                string strCheckUserUrl = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strCheckUserUrl, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Every slash is removed, not only the leading one: "/AssetApprovalTracking.aspx"
                // becomes "AssetApprovalTracking.aspx", and "/app/Page.aspx" becomes
                // "appPage.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = StrUrl.Replace("/", "");

                string strUserUrl = "select Id from CONTROLMASTER where Url = ?";
                cmdUrl = new OdbcCommand(strUserUrl, conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = StrUrl.Replace("/", "");

                // Access is denied only when the user has no right and the page is registered in
                // CONTROLMASTER; a page with no CONTROLMASTER row is open to everyone.
                if (cm.ExecuteScalar() == null)
                {
                    if (cmdUrl.ExecuteScalar() != null)
                    {
                        exp.WriteToLog("AssetApprovalTracking.aspx.cs :Page Load ", "User do not have acces rights of DashBoardGraph.aspx.");
                        // Redirect with false does not end the request, and CompleteRequest only
                        // skips the later pipeline events; this page's own events still run, which
                        // is why isAccessDenied is set before returning.
                        Response.Redirect("Menu.aspx", false);
                        this.Context.ApplicationInstance.CompleteRequest();
                        isAccessDenied = true;
                        conUrl.Close();
                        return;
                    }
                    else
                    {
                        // No CONTROLMASTER row matched this URL, so the page has no access rule
                        // and the user is let through.
                        exp.WriteToLog("AssetApprovalTracking.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
                    }
                }
                else
                {
                    exp.WriteToLog("AssetApprovalTracking.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
                }
                conUrl.Close();

            }
            catch (Exception ex)
            {
                // Any exception during the access check, such as a failed database open, sends the
                // user to the login page chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");

                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("AssetApprovalTracking.aspx.cs :Page Load ", ex.ToString());
            }

            // Makes the browser call the client function UploadFile as soon as a file is chosen,
            // instead of waiting for a separate button.
            fuAttachment.Attributes["onchange"] = "UploadFile(this)";

            // A UserId in the query string only fills an empty session; it never replaces a user
            // who is already in the session.
            if (!string.IsNullOrEmpty((Context.Request.QueryString["UserId"])) && Session["UserId"] == null)
            {
                strLoginUserId = Context.Request.QueryString["UserId"].ToString();
                Session["UserId"] = strLoginUserId;
                exp.WriteToLog("AssetApprovalTracking.aspx page, Page_Load ", Request.QueryString["UserId"].ToString());
            }

            // When a single approval is opened by its ID, the propose and search tabs are hidden;
            // btnPendingAction_Click reads this same query-string value itself to filter the list.
            if (!string.IsNullOrEmpty((Context.Request.QueryString["AssetApproverId"])))
            {
                strAssetApproverId = Context.Request.QueryString["AssetApproverId"].ToString();
                exp.WriteToLog("AssetApprovalTracking.aspx page, Page_Load ", Request.QueryString["AssetApproverId"].ToString());
                btnPropose.Visible = false;
                btnSearch.Visible = false;
            }

            // Only the first GET fills the pending grid; postbacks keep the grid from view state
            // until a handler reloads it.
            if (!IsPostBack)
            {
                strLoginUserId = (string)Session["UserId"];
                btnPendingAction_Click(null, null);
            }
        }
        /// <summary>
        /// Writes a log line and nothing else; btnSearch_Click calls it when the search tab opens.
        /// </summary>
        void FillCombo()
        {
            try
            {
                exp.WriteToLog("AssetApprovalTracking.aspx page, FillCombo function", "");
            }
            catch (Exception e2)
            {
                exp.WriteToLog("AssetApprovalTracking.aspx page, FillCombo function", e2.Message);
            }
        }

        /// <summary>
        /// All rows of ProcessFlowApproval, the approver rules that GetNextAproverId filters by
        /// step ID and StepNo.
        /// </summary>
        protected DataSet dsProcessFlowApproval;
        protected DataSet dsAssets;

        protected string strProcessFlowDetailsID = string.Empty;
        protected string strSerialNo = string.Empty;
        protected string strApprovalWhereClause = string.Empty;
        protected string strCustomerId = string.Empty;

        protected string strAssetApproverId = string.Empty;
        protected string strUserId = string.Empty;
        protected string strApproverId = string.Empty;
        protected string strCustomerName = string.Empty;
        protected string strUserName = string.Empty;
        protected string strNextSerialNo = string.Empty;
        protected string NextProcessFlowDetailsID = string.Empty;

        protected string strTypeDescription = string.Empty;
        protected string strAssetId = string.Empty;
        protected string strAttachmentFileList = string.Empty;
        protected string strRemark = string.Empty;

        /// <summary>
        /// The next two fields and the flags below are filled during one Save or RowCommand
        /// postback and are not kept across requests.
        /// </summary>
        protected string strNextProcessFlowDetailsID;
        protected string ModalPopupCommand;
        protected string strContractId;
        protected string strContractExpiryIn;
        /// <summary>
        /// Outcome of the last detail insert or single update, true when ExecuteNonQuery reported
        /// at least one affected row.
        /// </summary>
        protected bool isSuccess;
        /// <summary>
        /// Outcome of the AssetApprovalMaster updates in Save; in the approve path it gates the
        /// detail insert only for the final-step update.
        /// </summary>
        protected bool isMasterSuccess;

        /// <summary>
        /// Shows the pending tab and fills grdPendingActions with the current step of each approval
        /// waiting on the session user, adding party name, proposer name and a type label to each
        /// row.
        /// </summary>
        protected void btnPendingAction_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            anchorPendingAction.Attributes.Add("class", "activeTab");
            anchorPropose.Attributes.Remove("class");
            anchorSearch.Attributes.Remove("class");

            divPending.Style.Remove("display");
            divPropose.Style.Add("display", "none");
            divSearch.Style.Add("display", "none");

            divProposeHeading.Style.Add("display", "none");
            divSearchHeading.Style.Add("display", "none");
            lblPendingIssueRecord.Text = string.Empty;

            // Clears the shared fields that the loop below and GetNextAproverId reuse, so nothing
            // from an earlier handler leaks into this listing.
            strProcessFlowDetailsID = string.Empty;
            strSerialNo = string.Empty;
            strApprovalWhereClause = string.Empty;
            strCustomerId = string.Empty;

            strAssetApproverId = string.Empty;
            strUserId = string.Empty;
            strApproverId = string.Empty;
            strCustomerName = string.Empty;
            strUserName = string.Empty;
            strNextSerialNo = string.Empty;
            NextProcessFlowDetailsID = string.Empty;

            strTypeDescription = string.Empty;

            int iSerialNo = 0;
            try
            {
                // With no UserId in the session this throws, and the catch at the end only logs
                // it, so the grid keeps whatever it showed before.
                string loginId = Session["UserId"].ToString();
                string assetApproverId = Request.QueryString["AssetApproverId"];

                // The first half lists each open proposal (IsApproved 0 or 3) as serial 1; the
                // second adds its approved (1) or on-hold (3) detail steps. Both halves keep only
                // approvals whose NextApproverId is the session user, so each approval appears
                // once per step taken.
                strQuery = @"
                                    SELECT AssetApproval.* 
                                    FROM 
                                    (
                                        SELECT ID, ProcessFlowDetailsID, '1' AS SerialNo, OutletId, 
                                               ProposerUserID AS UserID, Subject AS Remarks, NextApproverId AS ApproverId, 
                                               '0' AS IsApproved, Type, 
                                               REPLACE(CONVERT(CHAR(15), ProposedDate, 106), ' ', '-') AS ProposedDate, 
                                               IsApproved AS ApprovalStatus 
                                        FROM AssetApprovalMaster 
                                        WHERE IsApproved IN (0,3) AND NextApproverId = ?
                                        
                                        UNION 

                                        SELECT AssetApprovalId AS ID, AssetApprovalDetails.ProcessFlowDetailsID, SerialNo, 
                                               OutletId, UserID, Remarks, NextApproverId AS ApproverId, '0' AS IsApproved, 
                                               Type, REPLACE(CONVERT(CHAR(15), ApprovalDate, 106), ' ', '-') AS ProposedDate, 
                                               ApprovalStatus 
                                        FROM AssetApprovalDetails 
                                        JOIN AssetApprovalMaster 
                                        ON AssetApprovalDetails.AssetApprovalId = AssetApprovalMaster.ID 
                                        WHERE AssetApprovalMaster.IsApproved IN (0,3) 
                                        AND ApprovalStatus IN (1,3) 
                                        AND NextApproverId = ?
                                    ) AS AssetApproval";

                // Narrows the list to the approval opened through the query string; the third
                // parameter is added only in this case so the count of values matches the count of
                // placeholders.
                if (!string.IsNullOrEmpty(assetApproverId))
                {
                    strQuery += " WHERE AssetApproval.ID = ?";
                }

                using (con = new OdbcConnection(connectionString))
                using (cmd = new OdbcCommand(strQuery, con))
                {
                    // ODBC placeholders bind by position: the first two values fill the
                    // NextApproverId tests of the two union halves, in that order.
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = loginId;
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = loginId;
                    if (!string.IsNullOrEmpty(assetApproverId))
                    {
                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = assetApproverId;
                    }
                    da = new OdbcDataAdapter(cmd);
                    dsPendingList = new DataSet();
                    con.Open();
                    da.Fill(dsPendingList);
                    con.Close();
                    exp.WriteToLog("AssetApprovalTracking.aspx page, btnPendingAction_Click function Query", strQuery);
                }
                exp.WriteToLog("AssetApprovalTracking.aspx page, btnPendingAction_Click function Query", Convert.ToString(dsPendingList.Tables[0].Rows.Count));
                // Reloads the approver rules into the shared field; the listing itself does not
                // read them.
                strQuery = "Select * from ProcessFlowApproval";
                dsProcessFlowApproval = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

                // Tables[0] always exists after Fill, so an empty result falls to the else branch
                // and shows the no-data panel.
                if (dsPendingList != null && dsPendingList.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsPendingList.Tables[0].Rows.Count; i++)
                    {
                        strCustomerId = dsPendingList.Tables[0].Rows[i]["OutletId"].ToString();
                        strAssetApproverId = dsPendingList.Tables[0].Rows[i]["ID"].ToString();
                        strApproverId = dsPendingList.Tables[0].Rows[i]["ApproverId"].ToString();

                        strSerialNo = dsPendingList.Tables[0].Rows[i]["SerialNo"].ToString();
                        // An empty SerialNo leaves iSerialNo at the value from the previous row,
                        // or 0 for the first row.
                        if (strSerialNo.Length > 0)
                        {
                            iSerialNo = Convert.ToInt32(strSerialNo);
                        }

                        // A row is marked done ("1") when the same approval and outlet has a later
                        // step that is not on hold. Example: approval 7 with steps 1 and 2 marks
                        // step 1 done, so only step 2 stays "0" and is listed. Held steps (status
                        // 3) never count as later steps.
                        DataRow[] foundRowsResActionLog = dsPendingList.Tables[0].Select(
             "ID = '" + strAssetApproverId + "' AND OutletId = '" + strCustomerId +
             "' and ApprovalStatus <> '3' AND SerialNo > " + iSerialNo);
                        if (foundRowsResActionLog.Length > 0)
                        {
                            dsPendingList.Tables[0].Rows[i]["IsApproved"] = "1";
                        }
                    }
                    // Commits the IsApproved changes so the Select below sees plain current
                    // values.
                    dsPendingList.AcceptChanges();
                    // Keeps rows still marked "0" (or "3") whose approver is the session user; the
                    // SQL already limited this, and the loop above drops superseded steps.
                    DataRow[] results = dsPendingList.Tables[0].Select("(IsApproved = '0' OR IsApproved = '3') AND ApproverId = '" + (string)Session["UserId"] + "'");
                    if (results.Length > 0)
                    {
                        // CopyToDataTable makes a separate table, so the extra display columns
                        // added next do not touch dsPendingList.
                        DataTable dt = results.CopyToDataTable<DataRow>();

                        dt.Columns.Add("Party");
                        dt.Columns.Add("TypeDescription");
                        dt.Columns.Add("UserName");

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            strCustomerId = dt.Rows[i]["OutletId"].ToString();
                            // Blank outlets keep an empty Party cell; otherwise the name is shown
                            // as party with the city in brackets.
                            if (strCustomerId.Trim() != "")
                            {
                                strCustomerName = string.Empty;
                                strQuery = @"
                                                    SELECT party + ' (' + CITY + ')' 
                                                    FROM AreaLevelMaster 
                                                    JOIN PCustomer ON AreaLevelMaster.AREAID = PCustomer.AREAID 
                                                    WHERE customerid = ?";
                                using (con = new OdbcConnection(connectionString))
                                using (cmd = new OdbcCommand(strQuery, con))
                                {
                                    // Customer IDs are matched as 15-character zero-padded text:
                                    // "123" becomes "000000000000123".
                                    string paddedCustomerId = strCustomerId.Trim().PadLeft(15, '0');
                                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = paddedCustomerId;
                                    con.Open();
                                    object result = cmd.ExecuteScalar();
                                    if (result != null)
                                    {
                                        strCustomerName = result.ToString();
                                    }
                                }
                                dt.Rows[i]["Party"] = strCustomerName;
                            }

                            // The proposer's or last approver's user ID is padded the same way, to
                            // 15 characters, before the Puser name lookup.
                            strUserId = dt.Rows[i]["UserID"].ToString();
                            if (strUserId.Trim() != "")
                            {
                                strUserName = string.Empty;
                                strQuery = "SELECT Name FROM Puser WHERE UserId = ?";
                                using (con = new OdbcConnection(connectionString))
                                using (cmd = new OdbcCommand(strQuery, con))
                                {
                                    string paddedUserId = strUserId.Trim().PadLeft(15, '0');
                                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = paddedUserId;
                                    con.Open();
                                    object result = cmd.ExecuteScalar();
                                    if (result != null)
                                    {
                                        strUserName = result.ToString();
                                    }
                                }
                                dt.Rows[i]["UserName"] = strUserName;
                            }


                            // Type codes map to labels: 1 New Installation, 2 Deallocation, 3
                            // Contract Expired; any other code leaves TypeDescription empty for
                            // that row.
                            if (dt.Rows[i]["Type"].ToString() == "1")
                            {
                                dt.Rows[i]["TypeDescription"] = "New Installation";
                                strTypeDescription = "New Installation";
                            }

                            if (dt.Rows[i]["Type"].ToString() == "2")
                            {
                                dt.Rows[i]["TypeDescription"] = "Deallocation";
                                strTypeDescription = "Deallocation";
                            }

                            if (dt.Rows[i]["Type"].ToString() == "3")
                            {
                                dt.Rows[i]["TypeDescription"] = "Contract Expired";
                                strTypeDescription = "Contract Expired";
                            }

                            // On-hold rows get the suffix appended with no space, so a held
                            // Deallocation reads "Deallocation(On Hold)".
                            if (dt.Rows[i]["ApprovalStatus"].ToString() == "3")
                            {
                                dt.Rows[i]["TypeDescription"] = strTypeDescription + "(On Hold)";
                            }
                        }
                        dt.AcceptChanges();

                        grdPendingActions.DataSource = dt;
                        grdPendingActions.DataBind();

                        // divNDF is the no-data panel: hidden when rows are bound, shown both when
                        // nothing is pending for this user and when the query returns no rows.
                        divNDF.Style.Add("display", "none");
                    }
                    else
                    {
                        divNDF.Style.Remove("display");
                        grdPendingActions.DataSource = null;
                        grdPendingActions.DataBind();
                    }
                }
                else
                {
                    grdPendingActions.DataSource = null;
                    grdPendingActions.DataBind();
                    divNDF.Style.Remove("display");
                }
            }
            catch (Exception ex)
            {
                // Any failure in the listing is only logged; the tabs are already switched but the
                // grid may hold stale or no data.
                exp.WriteToLog("AssetApprovalTracking.aspx page, btnPendingAction_Click function", ex.Message);
            }
        }

        /// <summary>
        /// Switches to the propose tab, fills the process list and clears the proposal form.
        /// </summary>
        protected void btnPropose_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            anchorPendingAction.Attributes.Remove("class");
            anchorPropose.Attributes.Add("class", "activeTab");
            anchorSearch.Attributes.Remove("class");

            divPropose.Style.Remove("display");
            divPending.Style.Add("display", "none");
            divSearch.Style.Add("display", "none");

            divProposeHeading.Style.Remove("display");
            divSearchHeading.Style.Add("display", "none");

            strQuery = "SELECT ID,ProcessName FROM [ProcessFlowMaster]";
            DataSet ds = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

            ddlProcess.DataSource = ds;
            ddlProcess.DataTextField = "ProcessName";
            ddlProcess.DataValueField = "ID";
            ddlProcess.DataBind();
            // The placeholder at index 0 is what btnSubmit_Click tests against; with exactly one
            // process it is selected at index 1 so the user need not pick it.
            ddlProcess.Items.Insert(0, "Select Process");
            if (ds.Tables[0].Rows.Count == 1)
            {
                ddlProcess.SelectedIndex = 1;
            }
            // Clears outlet, remark and subject so a new proposal starts empty, then resets the
            // proposal type to its first entry.
            btnReset_Click(null, null);
            ddlProposalType.SelectedIndex = 0;
            divNDF.Style.Add("display", "none");
        }
        /// <summary>
        /// Switches to the search tab with an empty result grid and cleared filters; results appear
        /// only after btnSearchAsset_Click.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            anchorPendingAction.Attributes.Remove("class");
            anchorPropose.Attributes.Remove("class");
            anchorSearch.Attributes.Add("class", "activeTab");

            divPending.Style.Add("display", "none");
            divPropose.Style.Add("display", "none");

            divProposeHeading.Style.Add("display", "none");
            divSearchHeading.Style.Remove("display");

            grdSearch.DataSource = null;
            grdSearch.DataBind();

            FillCombo();

            btnResetSearch_Click(null, null);

            divNDF.Style.Add("display", "none");
        }
        /// <summary>
        /// Validates the proposal form and inserts one AssetApprovalMaster row with IsApproved 0,
        /// today's date, the session user as proposer and the approver of the next step as
        /// NextApproverId.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            strRemark = string.Empty;
            // Local copy hides the field of the same name, so this method does not change the
            // page-level strProcessFlowDetailsID.
            string strProcessFlowDetailsID = string.Empty;
            isSuccess = true;
            int iSucess = 0;

            strAssetId = string.Empty;
            string approvalId = string.Empty;

            try
            {
                lblMessage.Text = string.Empty;
                lblError.Text = string.Empty;

                // Checks run in order: a process, then an outlet from the auto-complete hidden
                // field, then an asset for deallocations, then a remark; the first failure sets
                // lblError and stops.
                if (ddlProcess.SelectedIndex > 0)
                {
                    if (hdfCustomerid.Value != "")
                    {
                        strCustomerId = hdfCustomerid.Value;
                        // Deallocation (type 2) must name an asset; index 0 is the "Select Asset"
                        // placeholder added by btnLoadAsset_Click.
                        if (ddlProposalType.SelectedValue == "2")
                        {
                            if (ddlAssetId.SelectedIndex == 0)
                            {
                                lblError.Text = "Please add Asset.";
                            }
                        }
                        // Works only because lblError was cleared at the start of this method; any
                        // text in it means a check above failed.
                        if (lblError.Text.Trim().Length == 0)
                        {
                            strRemark = txtProposerRemark.Text.Trim();
                            if (strRemark != "")
                            {
                                // Passing "1" makes GetNextAproverId look up step 2, so the
                                // proposal is routed to the approver of the first step after the
                                // proposal itself; it returns empty when no rule matches the
                                // outlet.
                                approvalId = GetNextAproverId("1", strCustomerId);
                                strProcessFlowDetailsID = string.Empty;

                                // The first step (SrNo 1) of the chosen process becomes the
                                // proposal's ProcessFlowDetailsID; if none exists the value stays
                                // empty.
                                strQuery = "SELECT ID FROM [ProcessFlowDetails] WHERE Processid = ? AND SrNo = 1";

                                using (con = new OdbcConnection(connectionString))
                                using (cmd = new OdbcCommand(strQuery, con))
                                {
                                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlProcess.SelectedValue;
                                    con.Open();
                                    object result = cmd.ExecuteScalar();
                                    if (result != null)
                                    {
                                        strProcessFlowDetailsID = result.ToString();
                                    }
                                }

                                // Deallocations, and contract-expiry proposals with a chosen
                                // asset, store AssetId; all other proposals use the insert without
                                // an AssetId column.
                                if (ddlProposalType.SelectedValue == "2" || (ddlProposalType.SelectedValue == "3" && ddlAssetId.SelectedIndex > 0))
                                {
                                    strQuery = @"
                                               INSERT INTO AssetApprovalMaster
                                               (OutletId, ProcessFlowDetailsID, ProposerUserID, ProposedDate, ProposerRemarks, IsApproved, ApproverRemarks, Type, Subject, AssetId, NextApproverId)
                                               VALUES (?, ?, ?, getdate(), ?, '0', '', ?, ?, ?, ?)";
                                    using (con = new OdbcConnection(connectionString))
                                    using (cmd = new OdbcCommand(strQuery, con))
                                    {
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strCustomerId;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = strProcessFlowDetailsID;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = Session["UserId"].ToString();
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.NVarChar)).Value = strRemark;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlProposalType.SelectedValue;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtSubject.Text;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = ddlAssetId.SelectedValue;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = approvalId;
                                        try
                                        {
                                            con.Open();
                                            iSucess = cmd.ExecuteNonQuery();
                                            isSuccess = iSucess > 0;
                                        }
                                        catch (Exception e2)
                                        {
                                            exp.WriteToLog("AssetApprovalTracking.aspx page, btnSubmit_Click function", e2.Message);
                                            isSuccess = false;
                                        }
                                    }
                                }
                                else
                                {
                                    strQuery = @"
                                                       INSERT INTO AssetApprovalMaster
                                                       (OutletId, ProcessFlowDetailsID, ProposerUserID, ProposedDate, ProposerRemarks, IsApproved, ApproverRemarks, Type, Subject, NextApproverId)
                                                       VALUES (?, ?, ?, getdate(), ?, '0', '', ?, ?, ?)";
                                    using (con = new OdbcConnection(connectionString))
                                    using (cmd = new OdbcCommand(strQuery, con))
                                    {
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strCustomerId;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strProcessFlowDetailsID;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = Session["UserId"].ToString();
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strRemark;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlProposalType.SelectedValue;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtSubject.Text;
                                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = approvalId;
                                        try
                                        {
                                            con.Open();
                                            iSucess = cmd.ExecuteNonQuery();
                                            isSuccess = iSucess > 0;
                                        }
                                        catch (Exception e2)
                                        {
                                            exp.WriteToLog("AssetApprovalTracking.aspx page, btnSubmit_Click function", e2.Message);
                                            isSuccess = false;
                                        }
                                    }
                                }
                                // On success the form is cleared and no confirmation text is set;
                                // on failure the form keeps its values so the user can retry.
                                if (isSuccess)
                                {
                                    lblMessage.Text = string.Empty;
                                    lblError.Text = string.Empty;
                                    txtCustomerID.Text = string.Empty;
                                    txtProposerRemark.Text = string.Empty;
                                    hdfCustomerid.Value = "";
                                    txtSubject.Text = string.Empty;
                                }
                                else
                                {
                                    lblError.Text = "Error while upadting record,please contact administrator.";
                                }
                            }
                            else
                            {
                                lblError.Text = "Please add Remark.";
                            }
                        }
                    }
                    else
                    {
                        lblError.Text = "Please select Outlet.";
                    }
                }
                else
                {
                    lblError.Text = "Please select Process.";
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetApprovalTracking.aspx page, btnSubmit_Click function", ex.Message);
            }
        }
        /// <summary>
        /// Clears the proposal form fields and both message labels; called directly by
        /// btnPropose_Click and btnProposeType_Click as well as by its button.
        /// </summary>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblMessage.Text = string.Empty;
            lblError.Text = string.Empty;
            txtCustomerID.Text = string.Empty;
            txtProposerRemark.Text = string.Empty;
            hdfCustomerid.Value = "";
            txtSubject.Text = string.Empty;
        }
        /// <summary>
        /// Holds the pending query result in btnPendingAction_Click and the search result in
        /// btnSearchAsset_Click; only the search result is also saved to ViewState and Session.
        /// </summary>
        protected DataSet dsPendingList;
        /// <summary>
        /// Runs prSearchAssetApprovalStage with the search filters and binds its first result table
        /// to grdSearch; the second table feeds the progress bars and the step pop-up.
        /// </summary>
        protected void btnSearchAsset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // The nine placeholders bind by position: session user, party, proposer, state,
                // city, from date, to date, contract expiry and type, in the order added below.
                strQuery = @"exec prSearchAssetApprovalStage ?, ?, ?, ?, ?, ?, ?, ?, ?";

                using (con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]))
                using (cmd = new OdbcCommand(strQuery, con))
                {

                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = Session["UserId"].ToString();

                    // Blank filters are sent as DBNull rather than empty strings, so the procedure
                    // receives a SQL NULL for every unused filter.
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value =
                     !string.IsNullOrEmpty(hdfAssetPartyId.Value) ?
                           (object)hdfAssetPartyId.Value : DBNull.Value;

                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value =
                    !string.IsNullOrEmpty(hdfProposerId.Value) ?
                          (object)hdfProposerId.Value : DBNull.Value;

                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value =
                    !string.IsNullOrEmpty(hdfStateId.Value) ?
                          (object)hdfStateId.Value : DBNull.Value;

                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value =
                    !string.IsNullOrEmpty(hdfCityId.Value) ?
                          (object)hdfCityId.Value : DBNull.Value;

                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value =
                      !string.IsNullOrEmpty(txtFromDate.Text.Trim()) ?
                            (object)txtFromDate.Text.Trim() : DBNull.Value;

                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value =
                      !string.IsNullOrEmpty(txtToDate.Text.Trim()) ?
                            (object)txtToDate.Text.Trim() : DBNull.Value;

                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value =
                     !string.IsNullOrEmpty(txtContractExpire.Text.Trim()) ?
                           (object)txtContractExpire.Text.Trim() : DBNull.Value;

                    // Index 0 of ddlType is its placeholder, so the type filter is sent only when
                    // a real type is chosen.
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = (ddlType.SelectedIndex > 0) ? (object)ddlType.SelectedValue : DBNull.Value;


                    da = new OdbcDataAdapter(cmd);
                    dsPendingList = new DataSet();
                    con.Open();
                    da.Fill(dsPendingList);
                    con.Close();

                    // At least two result tables are needed; with fewer, only a log line is
                    // written and the grid keeps the empty binding from the search tab.
                    if (dsPendingList.Tables.Count > 1)
                    {
                        // ViewState serves GetProgressBar during the DataBind just below; Session
                        // serves the static GetStepsDetails, which has no access to page
                        // ViewState.
                        ViewState["dsAssetSearchList"] = dsPendingList;
                        Session["dsAssetApproval"] = dsPendingList;

                        grdSearch.DataSource = dsPendingList.Tables[0];
                        grdSearch.DataBind();

                        if (dsPendingList.Tables[0].Rows.Count > 0)
                        {
                            divSearch.Style.Add("display", "block");
                        }
                    }
                    else
                    {
                        exp.WriteToLog("AssetApprovalTracking.aspx page, btnSearchAsset_Click function", "else condition");
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetApprovalTracking.aspx page, btnSearchAsset_Click function", ex.Message);
            }
        }
        /// <summary>
        /// Adds six list items to a row's progress control, marking steps before the row's highest
        /// serial number as done, that step as active and the rest as inactive.
        /// </summary>
        private void GetProgressBar(HtmlGenericControl tabs, string lblMaxSerialNo)
        {
            int Bar = 0;
            string id = string.Empty;
            try
            {
                DataSet dsprogress = (DataSet)ViewState["dsAssetSearchList"];
                // Bar is the row's highest serial number, so Bar 1 means only the proposal exists;
                // non-numeric text throws and is only logged, leaving the bar empty.
                Bar = Convert.ToInt32(lblMaxSerialNo);

                if (dsprogress.Tables[1].Rows.Count > 0)
                {
                    string clsDone = string.Empty;
                    string clsName = string.Empty;
                    string clsSpan = string.Empty;
                    string strStepAlias = string.Empty;

                    clsName = "name";
                    clsSpan = "step ";

                    // The bar always has six steps: the first three take their labels from
                    // ProcessFlowDetails SrNo 1 to 3, falling back to fixed text when the lookup
                    // is empty; the last three are fixed.
                    for (int i = 0; i < 6; i++)
                    {
                        if (i == 0)
                        {
                            strQuery = "select StepAlias from ProcessFlowDetails where SrNo =1";
                            strStepAlias = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                            if (strStepAlias == "")
                            {
                                strStepAlias = "Proposed";
                            }
                        }
                        else if (i == 1)
                        {
                            strQuery = "select StepAlias from ProcessFlowDetails where SrNo =2";
                            strStepAlias = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                            if (strStepAlias == "")
                            {
                                strStepAlias = "Approval 1";
                            }
                        }
                        else if (i == 2)
                        {
                            strQuery = "select StepAlias from ProcessFlowDetails where SrNo =3";
                            strStepAlias = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                            if (strStepAlias == "")
                            {
                                strStepAlias = "Approval 2";
                            }
                        }
                        else if (i == 3)
                        {
                            strStepAlias = "Contract Done";
                        }
                        else if (i == 4)
                        {
                            strStepAlias = "Asset Allocated";
                        }
                        else
                        {
                            strStepAlias = "Asset Installed";
                        }

                        // With Bar 3, steps 0 and 1 are "done", step 2 is "active" and steps 3 to
                        // 5 are "inactive". Done and active items read row i of the second search
                        // table for their Id and StepRemark tooltip.
                        if (i < (Bar - 1))
                        {
                            // The item Id joins the step row's ID and ProcessFlowDetailsID with an
                            // underscore, such as "12_4"; the remark is attribute-encoded before
                            // it becomes the title.
                            id = dsprogress.Tables[1].Rows[i]["ID"].ToString() + "_" + dsprogress.Tables[1].Rows[i]["ProcessFlowDetailsID"].ToString();
                            clsDone = "done";
                            tabs.Controls.Add(new LiteralControl("<li Id=" + id + " class=\"" + clsDone + "\"title=\"" + HttpUtility.HtmlAttributeEncode(dsprogress.Tables[1].Rows[i]["StepRemark"].ToString()) + "\"><span class=\"" + clsName + "\">" + strStepAlias + "</span><span class=\"" + clsSpan + "\"><span></span></span></li>"));
                        }
                        else if (i == Bar - 1)
                        {
                            id = dsprogress.Tables[1].Rows[i]["ID"].ToString() + "_" + dsprogress.Tables[1].Rows[i]["ProcessFlowDetailsID"].ToString();
                            clsDone = "active";
                            tabs.Controls.Add(new LiteralControl("<li Id=" + id + " class=\"" + clsDone + "\"title=\"" + HttpUtility.HtmlAttributeEncode(dsprogress.Tables[1].Rows[i]["StepRemark"].ToString()) + "\"><span class=\"" + clsName + "\">" + strStepAlias + "</span><span class=\"" + clsSpan + "\"><span></span></span></li>"));
                        }
                        else
                        {
                            clsDone = "inactive";
                            // Inactive items use the loop index as Id and an empty title, and do
                            // not read the second table.
                            tabs.Controls.Add(new LiteralControl("<li Id=" + i + " class=\"" + clsDone + "\"title=\"\"><span class=\"" + clsName + "\">" + strStepAlias + "</span><span class=\"" + clsSpan + "\"><span></span></span></li>"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetApprovalTracking.aspx page, GetProgressBar function", ex.Message);
            }
        }
       /// <summary>
       /// Clears every search filter text box with its hidden ID field, resets the type to its
       /// placeholder and empties the result grid.
       /// </summary>
       protected void btnResetSearch_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            txtAssetPartyName.Text = "";
            hdfAssetPartyId.Value = "";
            txtProposerId.Text = "";
            hdfProposerId.Value = "";
            txtState.Text = "";
            hdfStateId.Value = "";
            txtCity.Text = "";
            hdfCityId.Value = "";
            txtFromDate.Text = "";
            txtToDate.Text = "";
            txtContractExpire.Text = "";
            ddlType.SelectedIndex = 0;
            grdSearch.DataSource = null;
            grdSearch.DataBind();
        }
        /// <summary>
        /// Builds a Path/Name table of attachments for one step of the approval in
        /// ViewState["AssestApprovalID"], toggles the upload controls by isAccess and stores the
        /// table in ViewState for Upload.
        /// </summary>
        private DataTable BindAttachmentGrid(string ProcessFlowDetailsId, bool isAccess)
        {
            DataTable dtData = new DataTable();
            dtData.Columns.Add("Path");
            dtData.Columns.Add("Name");
            string strFiles = string.Empty;
            string strApprovalId = string.Empty;
            strAttachmentFileList = string.Empty;
            try
            {
                if (ViewState["AssestApprovalID"] != null)
                {
                    strApprovalId = (string)ViewState["AssestApprovalID"];
                }
                // The attachment folder is read from the settings table; each Path is this folder
                // plus the file name, with nothing added between them.
                strQuery = "select name from settings where id='AssetApprovalFilePath'";
                string strPath = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                // A list saved earlier by SaveAttachment wins over the database. Example:
                // "a.pdf,b.doc" gives two rows, Path folder+"a.pdf" and folder+"b.doc". An empty
                // saved list gives one row with an empty name.
                if (ViewState["strFileList"] != null)
                {
                    strAttachmentFileList = (string)ViewState["strFileList"];
                    string[] arrayofStrings = strAttachmentFileList.Split(',');
                    for (int i = 0; i < arrayofStrings.Length; i++)
                    {
                        dtData.Rows.Add(new object[] { strPath + arrayofStrings[i], arrayofStrings[i] });
                    }
                }
                else
                {
                    // With no saved list, names come from this step's AssetApprovalDetails rows;
                    // each Attachment value is itself a comma-separated list and is split the same
                    // way.
                    strAttachmentFileList = "";
                    strQuery = @"
                                        SELECT Attachment 
                                        FROM AssetApprovalDetails 
                                        WHERE ProcessFlowDetailsID = ? 
                                        AND Attachment <> '' 
                                        AND AssetApprovalId = ?";

                    using (con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]))
                    using (cmd = new OdbcCommand(strQuery, con))
                    {
                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ProcessFlowDetailsId;
                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strApprovalId;
                        da = new OdbcDataAdapter(cmd);
                        dsAttachement = new DataSet();
                        con.Open();
                        da.Fill(dsAttachement);
                        con.Close();
                    }


                    if (dsAttachement.Tables.Count > 0)
                    {
                        if (dsAttachement.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < dsAttachement.Tables[0].Rows.Count; i++)
                            {
                                strFiles = dsAttachement.Tables[0].Rows[i][0].ToString();
                                string[] arrayofStrings = strFiles.Split(',');
                                for (int j = 0; j < arrayofStrings.Length; j++)
                                {
                                    dtData.Rows.Add(new object[] { strPath + arrayofStrings[j], arrayofStrings[j] });
                                }
                            }
                        }
                    }
                }
                // Without access, the file picker and the grid's third column are hidden, so the
                // attachments can be listed but not changed.
                if (!isAccess)
                {
                    fuAttachment.Visible = false;
                    grDAttachment.Columns[2].Visible = false;
                }
                else
                {
                    fuAttachment.Visible = true;
                    grDAttachment.Columns[2].Visible = true;
                }
                // Stored so that Upload can append to the same table, with the same columns, on a
                // later postback.
                ViewState["dtAttachement"] = dtData;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetApprovalTracking page, BindAttachmentGrid function", ex.Message);
            }
            return dtData;
        }
        /// <summary>
        /// Saves the posted file to the attachment folder, adds it to the table in ViewState and
        /// reopens the attachment pop-up with the grid rebound.
        /// </summary>
        protected void Upload(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataTable dtAttachement = new DataTable();
            string strProcessFlowDetailsId = string.Empty;
            string strApprovalId = string.Empty;
            strQuery = "select name from settings where id='AssetApprovalFilePath'";
            string strPath = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
            if (ViewState["ProcessFlowDetailsID"] != null)
            {
                strProcessFlowDetailsId = (string)ViewState["ProcessFlowDetailsID"];
            }
            if (ViewState["AssestApprovalID"] != null)
            {
                strApprovalId = (string)ViewState["AssestApprovalID"];
            }
            // GetFileName drops any client-side folder part that some browsers send with the file
            // name.
            string strFileName = Path.GetFileName(fuAttachment.PostedFile.FileName);
            // Stored names carry the approval and step: approval 42, step 5 and "quote.pdf" give
            // "42_5_quote.pdf", so the same file name in different steps does not collide.
            strFileName = strApprovalId + "_" + strProcessFlowDetailsId + "_" + strFileName;
            fuAttachment.PostedFile.SaveAs(strPath + strFileName);
            // Reuses the table built by BindAttachmentGrid; a new table gets the same two columns
            // so rows added here bind the same way.
            if (ViewState["dtAttachement"] != null)
            {
                dtAttachement = (DataTable)ViewState["dtAttachement"];
            }
            else
            {
                dtAttachement.Columns.Add("Path");
                dtAttachement.Columns.Add("Name");
            }
            dtAttachement.Rows.Add(new object[] { strPath + strFileName, strFileName });
            ViewState["dtAttachement"] = dtAttachement;
            grDAttachment.DataSource = dtAttachement;
            grDAttachment.DataBind();
            // The postback closed the modal pop-up, so it is shown again to keep the user in the
            // attachment dialog.
            AttachmentPopup.Show();
        }

        /// <summary>
        /// Turns the attachment table into a comma-separated name list kept in ViewState for Save,
        /// and writes that list to an existing detail row when an approval is selected.
        /// </summary>
        protected void SaveAttachment(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataTable dtAttachement = new DataTable();
            string strAttachment = string.Empty;
            string strNextProcessFlowDetailsId = string.Empty;
            string strApprovalId = string.Empty;
            if (ViewState["ProcessFlowDetailsID"] != null)
            {
                strNextProcessFlowDetailsId = (string)ViewState["ProcessFlowDetailsID"];
            }
            if (ViewState["AssestApprovalID"] != null)
            {
                strApprovalId = (string)ViewState["AssestApprovalID"];
            }
            else
            {
                strApprovalId = "";
            }
            // Runs only when the button reads SAVE in any letter case; with any other button text
            // nothing is stored.
            if (btnSaveAttchment.Text.ToUpper() == "SAVE")
            {
                if (ViewState["dtAttachement"] != null)
                {
                    dtAttachement = (System.Data.DataTable)ViewState["dtAttachement"];
                }
                if (dtAttachement.Rows.Count > 0)
                {
                    // Each name is added with a leading comma and the first comma is cut off:
                    // names "a" and "b" give ",a,b" and then "a,b".
                    foreach (System.Data.DataRow dr in dtAttachement.Rows)
                    {
                        strAttachment = strAttachment + "," + Convert.ToString(dr["Name"]);
                    }
                    strAttachment = strAttachment.Substring(1);
                }
                else
                {
                    strAttachment = "";
                }
                // Save inserts this list as the Attachment of the detail row it writes, so
                // attachments chosen before approving reach the new step.
                ViewState["strFileList"] = strAttachment;
                // The update only changes a detail row that already exists for this approval and
                // step; when none exists it affects no rows, logs the failure text, and the list
                // waits in ViewState for Save.
                if (strApprovalId != "")
                {

                    strQuery = @"
                                       UPDATE AssetApprovalDetails 
                                       SET Attachment = ? 
                                       WHERE AssetApprovalId = ? 
                                       AND ProcessFlowDetailsID = ?";
                    isSuccess = false;

                    using (con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]))
                    {
                        using (cmd = new OdbcCommand(strQuery, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strAttachment;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strApprovalId;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strNextProcessFlowDetailsId;
                            con.Open();
                            int iSucess = cmd.ExecuteNonQuery();
                            con.Close();
                            isSuccess = iSucess > 0;
                        }
                    }

                    if (isSuccess)
                    {
                        exp.WriteToLog("AssetApprovalTracking.aspx page, SaveAttachment function", "Remark updated Successfully.");
                    }
                    else
                    {
                        exp.WriteToLog("AssetApprovalTracking.aspx page, SaveAttachment function", "Error while upadting Remark,please contact administrator.");
                    }
                }
            }
        }
        /// <summary>
        /// Sends one attachment to the browser as a download, but only when its path is exactly the
        /// configured attachment folder plus a plain file name.
        /// </summary>
        protected void Download_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // CommandArgument carries the full Path value of the grid row, folder included.
            string filePath = (sender as LinkButton).CommandArgument;
            strQuery = "select name from settings where id='AssetApprovalFilePath'";
            string strPath = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery) ?? string.Empty;
            string strFileName = Path.GetFileName(filePath ?? string.Empty);
            // Rejects empty names, "." and "..", and any path that is not the folder directly
            // followed by the bare file name, compared without regard to letter case; a rejection
            // is only logged.
            if (string.IsNullOrEmpty(strFileName) || strFileName == "." || strFileName == ".."
                || !string.Equals(filePath, strPath + strFileName, StringComparison.OrdinalIgnoreCase))
            {
                exp.WriteToLog("AssetApprovalTracking.aspx page, Download_Click function", "Requested file is not in the attachment folder.");
                return;
            }
            Response.ContentType = ContentType;
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(filePath));
            Response.WriteFile(filePath);
            // Ends the response after the file so no page markup is appended to the download.
            Response.End();
        }
        /// <summary>
        /// For each data row of the search grid, draws its progress bar from the row's highest
        /// serial number label.
        /// </summary>
        protected void grdSearch_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                HtmlGenericControl tabs = (HtmlGenericControl)e.Row.FindControl("tabs");
                Label lblMaxSerialNo = (Label)e.Row.FindControl("lblMaxSerialNo");
                GetProgressBar(tabs, lblMaxSerialNo.Text);
            }
        }

        /// <summary>
        /// Adapts the propose form to the chosen type: new installations search all outlets, other
        /// types pass "AssetAllocated" as the auto-complete context, and the asset list is shown
        /// only for types 2 and 3.
        /// </summary>
        protected void btnProposeType_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (ddlProposalType.SelectedValue == "1")
            {
                CustAutoCompleteExtender1.ContextKey = "";
            }
            else
            {
                CustAutoCompleteExtender1.ContextKey = "AssetAllocated";
            }
            if (ddlProposalType.SelectedValue == "2" || ddlProposalType.SelectedValue == "3")
            {
                ddlAssetId.Visible = true;
            }
            else
            {
                ddlAssetId.Visible = false;
            }
            btnReset_Click(null, null);
        }

        /// <summary>
        /// Static, so this DataSet is shared by every request and thread; GetFirstStepsDetails
        /// replaces it on each call.
        /// </summary>
        static DataSet ds = new DataSet();
        /// <summary>
        /// Returns the distinct OutletName, Subject, Remarks and ApprovalRemark rows of one
        /// approval from the second table of the last search held in Session.
        /// </summary>
        private static DataSet GetStepsDetails(string Id)
        {
            Export exp = new Export();
            DataSet ds = new DataSet();
            try
            {
                // Depends on btnSearchAsset_Click having stored a DataSet with at least two tables
                // in this session; without one the access below throws, is logged and rethrown.
                ds = (DataSet)HttpContext.Current.Session["dsAssetApproval"];

                DataSet dsStepsDetails = new DataSet();
                DataView dvD5 = new DataView(ds.Tables[1]);
                // The filter compares Id as a number without quotes, so a non-numeric Id makes the
                // filter throw.
                dvD5.RowFilter = "Id=" + Id;
                // ToTable with true drops duplicate rows over the four listed columns.
                dsStepsDetails.Tables.Add(dvD5.ToTable(true, new string[] { "OutletName","Subject", "Remarks", "ApprovalRemark" }));
                return dsStepsDetails;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetApprovalTracking.aspx page, GetStepsDetails function", ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Builds the step history of one approval, with the proposal as serial 1 and each detail
        /// step as its status text, and returns the first row as a JSON object.
        /// </summary>
        protected static string GetFirstStepsDetails(string Id)
        {
            ds = new DataSet();
            string strQuery = string.Empty;

            try
            {
                // Step 1: Construct the SQL Query
                strQuery = @"
                               SELECT 
                                   PCustomer.Party,
                                   ApprovalRemark + ' By ' + PUSER.Name + ' On ' + ProposedDate AS 'Subject',
                                   Remarks, 
                                   ApprovalRemark 
                               FROM 
                                   PCustomer, 
                                   PUSER, 
                                   (
                                       SELECT 
                                           ID, ProcessFlowDetailsID, '1' AS SerialNo, OutletId, 
                                           ProposerUserID AS UserID, Subject AS Remarks, '' AS ApproverId, 
                                           '0' AS IsApproved, Type, 
                                           REPLACE(CONVERT(CHAR(15), ProposedDate, 106), ' ', '-') AS ProposedDate, 
                                           'Proposed' AS ApprovalRemark  
                                       FROM AssetApprovalMaster 
                                       WHERE ID = ?
                                       
                                       UNION  
                                       
                                       SELECT 
                                           AssetApprovalId AS ID, AssetApprovalDetails.ProcessFlowDetailsID, SerialNo, 
                                           OutletId, UserID, Remarks, '' AS ApproverId, 
                                           ApprovalStatus AS IsApproved, Type, 
                                           REPLACE(CONVERT(CHAR(15), ApprovalDate, 106), ' ', '-') AS ProposedDate, 
                                           CASE 
                                               WHEN ApprovalStatus = 1 THEN 'Approved' 
                                               WHEN ApprovalStatus = 2 THEN 'Rejected' 
                                               WHEN ApprovalStatus = 3 THEN 'On Hold' 
                                               ELSE ApprovalStatus 
                                           END AS ApprovalRemark 
                                       FROM AssetApprovalDetails 
                                       JOIN AssetApprovalMaster ON AssetApprovalDetails.AssetApprovalId = AssetApprovalMaster.ID 
                                       WHERE AssetApprovalMaster.ID = ?
                                   ) AS AssetApproval 
                               WHERE 
                                   PCustomer.CustomerId = AssetApproval.OutletID 
                                   AND PUSER.UserId = AssetApproval.UserID 
                               ORDER BY SerialNo";

                // Step 2: Initialize Dataset and Connection
                ds = new DataSet();
                using (var con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    using (var cmd = new OdbcCommand(strQuery, con))
                    {
                        // The same Id fills both placeholders, one per half of the union.
                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = Id; // First parameter: Id
                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = Id; // Second parameter: Id

                        OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                        con.Open();
                        da.Fill(ds);
                        con.Close();
                    }
                }

                // Step 3: Populate Variables from Dataset
                string Party = string.Empty, Subject = string.Empty, Remarks = string.Empty, ApprovalRemark = string.Empty;
                jsonData = string.Empty;

                // Only the first row, the lowest SerialNo and normally the proposal, is read; with
                // no rows this index throws, and the exception is logged and rethrown.
                for (int i = 0; i < 1; i++) // Loop only for the first row
                {
                    Party = ds.Tables[0].Rows[i]["Party"].ToString();
                    Subject = ds.Tables[0].Rows[i]["Subject"].ToString();
                    Remarks = ds.Tables[0].Rows[i]["Remarks"].ToString();
                    ApprovalRemark = ds.Tables[0].Rows[i]["ApprovalRemark"].ToString();
                }

                // Step 4: Serialize Data into JSON
                var myData = new { Party, Subject, Remarks, ApprovalRemark };
                // The JSON has the keys Party, Subject, Remarks and ApprovalRemark, where Subject
                // reads like "Proposed By <name> On dd-mon-yyyy" from the query's date conversion.
                jsonData = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(myData);

                return jsonData;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetApprovalTracking.aspx.cs :Page Load ", ex.ToString());
                throw;
            }
        }


        /// <summary>
        /// Static, so it is shared across requests; GetFirstStepsDetails builds its result here
        /// before returning it.
        /// </summary>
        private static string jsonData = string.Empty;
        /// <summary>
        /// Page method that client script can call by name; it returns the step details of one
        /// approval as the XML text of a DataSet, using the search result in the caller's session.
        /// </summary>
        [WebMethod]
        public static string ProgressClick(string Id)
        {
            jsonData = string.Empty;
            string Stepxml = GetStepsDetails(Id).GetXml();
            return Stepxml;
        }
        /// <summary>
        /// Fills the labels inside each pending row's panel from the row's Party, UserName,
        /// ProposedDate, Remarks and TypeDescription values built by btnPendingAction_Click.
        /// </summary>
        protected void grdPendingActions_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Panel pnl = (Panel)e.Row.FindControl("pnlPendingApproval");
                DataRowView rowView = e.Row.DataItem as DataRowView;

                Label lblPartyName = (Label)pnl.FindControl("lblPartyName");
                lblPartyName.Text = rowView["Party"].ToString();

                Label lblProposedBy = (Label)pnl.FindControl("lblProposedBy");
                lblProposedBy.Text = "Proposed By " + rowView["UserName"].ToString() + " on " + rowView["ProposedDate"].ToString();

                Label lblRemark = (Label)pnl.FindControl("lblRemark");
                // The remark is HTML-encoded and wrapped in quote marks before display.
                lblRemark.Text = "\"" + HttpUtility.HtmlEncode(rowView["Remarks"].ToString()) + "\"";

                Label lblTypeDescription = (Label)pnl.FindControl("lblTypeDescription");
                lblTypeDescription.Text = rowView["TypeDescription"].ToString();

                exp.WriteToLog("AssetApprovalTracking.aspx page, grdPendingActions_RowDataBound", "");
            }
        }
        /// <summary>
        /// Handles the Approve, Reject, Hold and Attachment buttons of a pending row: finds the
        /// row's next step, records the approval in ViewState and opens the matching pop-up.
        /// </summary>
        protected void grdPendingActions_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            strMaxSrNo = string.Empty;
            isSuccess = false;
            strNextSerialNo = string.Empty;
            strNextProcessFlowDetailsID = string.Empty;
            strAttachmentFileList = string.Empty;
            // The saved attachment list is read here, but this handler only clears it below when
            // the approval changes; Save reads it again when writing.
            if (ViewState["strFileList"] != null)
            {
                strAttachmentFileList = (string)ViewState["strFileList"];
            }
            else
            {
                strAttachmentFileList = "";
            }
            if (e.CommandName != "")
            {
                // CommandArgument is the row index in the grid; a non-numeric value throws here.
                int index = Convert.ToInt32(e.CommandArgument.ToString());

                Label lblError = (Label)grdPendingActions.Rows[index].Cells[1].FindControl("lblError");
                lblError.Text = "";

                Label lblMessage = (Label)grdPendingActions.Rows[index].Cells[1].FindControl("lblMessage");
                lblMessage.Text = "";

                strProcessFlowMasterId = (string)ViewState["strProcessFlowMasterId"];
                strRemark = string.Empty;

                Label lblSerialNo = (Label)grdPendingActions.Rows[index].Cells[2].FindControl("lblSerialNo");
                Label lblApprovalId = (Label)grdPendingActions.Rows[index].Cells[2].FindControl("lblID");

                // The next step is the row's serial plus one: a row at serial 1 (the proposal) is
                // being decided as step 2.
                strNextSerialNo = Convert.ToString(Convert.ToInt32(lblSerialNo.Text) + 1);
                // The step ID is looked up by SrNo alone, not by process; when no row matches, the
                // ID stays empty.
                strQuery = "SELECT ID FROM ProcessFlowDetails WHERE SrNo = ?";
                strNextProcessFlowDetailsID = string.Empty;

                using (con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]))
                using (cmd = new OdbcCommand(strQuery, con))
                {
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = Convert.ToInt32(strNextSerialNo);
                    con.Open();
                    object result = cmd.ExecuteScalar();
                    con.Close();
                    if (result != null)
                    {
                        strNextProcessFlowDetailsID = result.ToString();
                    }
                }

                ViewState["ProcessFlowDetailsID"] = strNextProcessFlowDetailsID;
                // Switching to another approval discards the attachment list saved for the
                // previous one, so its files are not attached to the wrong record.
                if ((string)ViewState["AssestApprovalID"] != lblApprovalId.Text)
                {
                    ViewState["strFileList"] = null;
                }
                ViewState["AssestApprovalID"] = lblApprovalId.Text;
                // Approve, Reject and Hold only remember the command and row index and open the
                // remark pop-up; the change itself is written by Save.
                if (e.CommandName == "Approve")
                {
                    ViewState["ModalPopupParentControl"] = "grdPendingActions";
                    ViewState["ModalPopupCommand"] = e.CommandName;
                    ViewState["GridViewRowIndex"] = index;
                    ModalPopup1.Show();
                }
                else if (e.CommandName == "Reject")
                {
                    ViewState["ModalPopupParentControl"] = "grdPendingActions";
                    ViewState["ModalPopupCommand"] = e.CommandName;
                    ViewState["GridViewRowIndex"] = index;
                    ModalPopup1.Show();
                }
                else if (e.CommandName == "Hold")
                {
                    ViewState["ModalPopupParentControl"] = "grdPendingActions";
                    ViewState["ModalPopupCommand"] = e.CommandName;
                    ViewState["GridViewRowIndex"] = index;
                    ModalPopup1.Show();
                }
                else if (e.CommandName == "Attachment")
                {
                    bool isAccess = true;
                    ViewState["ProcessFlowDetailsID"] = strNextProcessFlowDetailsID;
                    ViewState["AssestApprovalID"] = lblApprovalId.Text;
                    isAccess = true;
                    DataTable dt = BindAttachmentGrid(strNextProcessFlowDetailsID, isAccess);
                    grDAttachment.DataSource = dt;
                    grDAttachment.DataBind();
                    AttachmentPopup.Show();
                }
            }
        }
        /// <summary>
        /// Writes the decision chosen in RowCommand for the remembered row: updates
        /// AssetApprovalMaster and inserts an AssetApprovalDetails row for the next step, then
        /// reloads the pending list.
        /// </summary>
        protected void Save(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            strMaxSrNo = string.Empty;
            isSuccess = false;
            strNextSerialNo = string.Empty;
            strNextProcessFlowDetailsID = string.Empty;
            strAttachmentFileList = string.Empty;
            ModalPopupCommand = string.Empty;
            int index = 0;
            string strApproverId = string.Empty;
            if (ViewState["ModalPopupCommand"] != null)
            {
                ModalPopupCommand = (string)ViewState["ModalPopupCommand"];
            }
            if (ViewState["strFileList"] != null)
            {
                strAttachmentFileList = (string)ViewState["strFileList"];
            }
            else
            {
                strAttachmentFileList = "";
            }
            // Without a stored index the first grid row is used; nothing happens at all unless a
            // command was stored.
            if (ViewState["GridViewRowIndex"] != null)
            {
                index = Convert.ToInt32((int)ViewState["GridViewRowIndex"]);
            }
            if (ModalPopupCommand != "")
            {
                Label lblError = (Label)grdPendingActions.Rows[index].Cells[1].FindControl("lblError");
                lblError.Text = "";
                Label lblMessage = (Label)grdPendingActions.Rows[index].Cells[1].FindControl("lblMessage");
                lblMessage.Text = "";

                strProcessFlowMasterId = (string)ViewState["strProcessFlowMasterId"];
                strRemark = string.Empty;

                Label lblSerialNo = (Label)grdPendingActions.Rows[index].Cells[2].FindControl("lblSerialNo");
                Label lblCustomerId = (Label)grdPendingActions.Rows[index].Cells[2].FindControl("lblCustomerId");

                strNextSerialNo = Convert.ToString(Convert.ToInt32(lblSerialNo.Text) + 1);
                // Because GetNextAproverId adds one again, a row at serial 1 decided as step 2
                // gets the approver of step 3 as the new NextApproverId.
                strApproverId = GetNextAproverId(strNextSerialNo, lblCustomerId.Text);
                strQuery = "SELECT ID FROM ProcessFlowDetails WHERE SrNo = ?";
                strNextProcessFlowDetailsID = string.Empty;

                using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                using (cmd = new OdbcCommand(strQuery, con))
                {
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = Convert.ToInt32(strNextSerialNo);
                    con.Open();
                    object result = cmd.ExecuteScalar();
                    con.Close();
                    if (result != null)
                    {
                        strNextProcessFlowDetailsID = result.ToString();
                    }
                }

                if (ModalPopupCommand == "Approve")
                {
                    int iSucess = 0;
                    Label lblApprovalId = (Label)grdPendingActions.Rows[index].Cells[2].FindControl("lblID");
                    string remark = txtRemark.Text.Trim();
                    // The last step number is taken from process 1's flow only, and it comes back
                    // as text.
                    strQuery = "SELECT max(SrNo) FROM [ProcessFlowDetails]  where ProcessId=1";
                    strMaxSrNo = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    if (remark.Trim() != "")
                    {
                        isMasterSuccess = true;
                        // When the step being approved is the last one (for example max SrNo "3"
                        // and next serial "3"), the master row is marked approved (1) with the
                        // remark, and only if that update succeeds does the method continue.
                        if (strMaxSrNo == strNextSerialNo)
                        {
                            strQuery = "UPDATE AssetApprovalMaster SET IsApproved = ?, ApproverRemarks = ? WHERE ID = ?";
                            isMasterSuccess = false;

                            using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                            using (cmd = new OdbcCommand(strQuery, con))
                            {
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = 1;
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = remark;
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = lblApprovalId.Text;
                                con.Open();
                                iSucess = cmd.ExecuteNonQuery();
                                con.Close();
                                isMasterSuccess = iSucess > 0;
                            }
                        }
                        if (isMasterSuccess)
                        {
                            // The next approver is written even when it is empty, which happens
                            // after the last step or when no rule matches the outlet.
                            strQuery = "UPDATE AssetApprovalMaster SET NextApproverId = ? WHERE ID = ?";
                            isMasterSuccess = false;

                            using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                            using (cmd = new OdbcCommand(strQuery, con))
                            {
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strApproverId;
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = lblApprovalId.Text;
                                con.Open();
                                iSucess = cmd.ExecuteNonQuery();
                                con.Close();
                                isMasterSuccess = iSucess > 0;
                            }

                            // Counts detail rows already written for this approval and step, for
                            // example an earlier Hold, so they can be flagged with IsDelete 1
                            // before the new decision is inserted.
                            string srNoCount = "0";
                            strQuery = "SELECT COUNT(*) FROM AssetApprovalDetails WHERE AssetApprovalId = ? AND SerialNo = ?";

                            using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                            using (cmd = new OdbcCommand(strQuery, con))
                            {
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = lblApprovalId.Text;
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strNextSerialNo;
                                con.Open();
                                srNoCount = cmd.ExecuteScalar().ToString();
                                con.Close();
                            }

                            if (srNoCount != "0")
                            {
                                strQuery = "UPDATE AssetApprovalDetails SET IsDelete = '1' WHERE AssetApprovalId = ? AND SerialNo = ?";
                                isMasterSuccess = false;

                                using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                                using (cmd = new OdbcCommand(strQuery, con))
                                {
                                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = lblApprovalId.Text;
                                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strNextSerialNo;
                                    con.Open();
                                    iSucess = cmd.ExecuteNonQuery();
                                    con.Close();
                                    isMasterSuccess = iSucess > 0;
                                }
                            }
                            // The approval step itself: status 1, the session user, the remark,
                            // the saved attachment list and the next step's ID. On success the
                            // pending list is rebuilt, so this row leaves the approver's list.
                            strQuery = @"
                                               INSERT INTO AssetApprovalDetails
                                               (AssetApprovalId, SerialNo, UserId, ApprovalDate, ApprovalStatus, Remarks, Attachment, ProcessFlowDetailsID)
                                               VALUES (?, ?, ?, getdate(), ?, ?, ?, ?)";
                            isSuccess = false;

                            using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                            using (cmd = new OdbcCommand(strQuery, con))
                            {
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = lblApprovalId.Text;
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strNextSerialNo;
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = Session["UserId"].ToString();
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = 1;
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = remark;
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strAttachmentFileList;
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strNextProcessFlowDetailsID;
                                con.Open();
                                iSucess = cmd.ExecuteNonQuery();
                                con.Close();
                                isSuccess = iSucess > 0;
                            }
                            if (isSuccess)
                            {
                                btnPendingAction_Click(null, null);
                            }
                            else
                            {
                                lblError.Text = "Error while upadting record,please contact administrator.";
                            }
                        }
                        else
                        {
                            lblError.Text = "Error while upadting record,please contact administrator.";
                        }
                    }
                    else
                    {
                        lblError.Text = "Please add Remark.";
                    }
                }
                else if (ModalPopupCommand == "Reject")
                {
                    int iSucess = 0;
                    Label lblApprovalId = (Label)grdPendingActions.Rows[index].Cells[2].FindControl("lblID");
                    string remark = txtRemark.Text.Trim();

                    if (remark.Trim() != "")
                    {
                        // Rejection sets the master status to 2 but leaves NextApproverId
                        // unchanged; status 2 drops the approval from every pending list, since
                        // those accept only 0 and 3.
                        strQuery = @"
                                            UPDATE AssetApprovalMaster 
                                            SET IsApproved = ?, ApproverRemarks = ? 
                                            WHERE ID = ?";
                        isMasterSuccess = false;

                        using (con = new OdbcConnection(connectionString))
                        using (cmd = new OdbcCommand(strQuery, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = 2;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = remark;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = lblApprovalId.Text;
                            con.Open();
                            iSucess = cmd.ExecuteNonQuery();
                            con.Close();
                            isMasterSuccess = iSucess > 0;
                        }

                        // The detail row is inserted whether or not the master update affected any
                        // row; only the insert result decides the message.
                        strQuery = @"
                                            INSERT INTO AssetApprovalDetails
                                            (AssetApprovalId, SerialNo, UserId, ApprovalDate, ApprovalStatus, Remarks, Attachment, ProcessFlowDetailsID)
                                            VALUES (?, ?, ?, getdate(), ?, ?, ?, ?)";
                        isSuccess = false;

                        using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                        using (cmd = new OdbcCommand(strQuery, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = lblApprovalId.Text;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = strNextSerialNo;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = Session["UserId"].ToString();
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = 2;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = remark;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strAttachmentFileList;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strNextProcessFlowDetailsID;
                            con.Open();
                            iSucess = cmd.ExecuteNonQuery();
                            con.Close();
                            isSuccess = iSucess > 0;
                        }

                        if (isSuccess)
                        {
                            btnPendingAction_Click(null, null);
                        }
                        else
                        {
                            lblError.Text = "Error while upadting record,please contact administrator.";
                        }
                    }
                    else
                    {
                        lblError.Text = "Please add Remark.";
                    }
                }
                else if (ModalPopupCommand == "Hold")
                {

                    int iSucess = 0;
                    Label lblApprovalId = (Label)grdPendingActions.Rows[index].Cells[2].FindControl("lblID");
                    string remark = txtRemark.Text.Trim();

                    if (remark.Trim() != "")
                    {
                        // Hold sets status 3, which still passes the pending filters (IsApproved 0
                        // or 3, ApprovalStatus 1 or 3), so the approval stays listed for the same
                        // approver.
                        strQuery = @"
                                            UPDATE AssetApprovalMaster 
                                            SET IsApproved = ?, ApproverRemarks = ? 
                                            WHERE ID = ?";
                        isMasterSuccess = false;

                        using (con = new OdbcConnection(connectionString))
                        using (cmd = new OdbcCommand(strQuery, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = 3;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = remark;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = lblApprovalId.Text;
                            con.Open();
                            iSucess = cmd.ExecuteNonQuery();
                            con.Close();
                            isMasterSuccess = iSucess > 0;
                        }

                        // The held step is recorded with status 3; a later Approve flags it with
                        // IsDelete 1 through the count check above.
                        strQuery = @"
                                            INSERT INTO AssetApprovalDetails 
                                            (AssetApprovalId, SerialNo, UserId, ApprovalDate, ApprovalStatus, Remarks, Attachment, ProcessFlowDetailsID) 
                                            VALUES (?, ?, ?, getdate(), ?, ?, ?, ?)";
                        isSuccess = false;

                        using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                        using (cmd = new OdbcCommand(strQuery, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = lblApprovalId.Text;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = Convert.ToInt32(strNextSerialNo);
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = Session["UserId"].ToString();
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = 3;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = remark;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strAttachmentFileList;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strNextProcessFlowDetailsID;
                            con.Open();
                            iSucess = cmd.ExecuteNonQuery();
                            con.Close();
                            isSuccess = iSucess > 0;
                        }

                        if (isSuccess)
                        {
                            btnPendingAction_Click(null, null);
                        }
                        else
                        {
                            lblError.Text = "Error while upadting record,please contact administrator.";
                        }
                    }
                    else
                    {
                        lblError.Text = "Please add Remark.";
                    }
                }
            }
        }
        /// <summary>
        /// For deallocation or contract-expiry proposals, fills ddlAssetId with the assets
        /// allocated to the selected outlet's user, behind a "Select Asset" placeholder.
        /// </summary>
        protected void btnLoadAsset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dsAssets = new DataSet();
            try
            {
                if (ddlProposalType.SelectedValue == "2" || ddlProposalType.SelectedValue == "3")
                {

                    strQuery = "SELECT UserId FROM Pcustomer WHERE CustomerId = ?";
                    strUserId = string.Empty;

                    using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                    using (cmd = new OdbcCommand(strQuery, con))
                    {
                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = hdfCustomerid.Value;
                        con.Open();
                        object result = cmd.ExecuteScalar();
                        con.Close();
                        if (result != null)
                        {
                            strUserId = result.ToString();
                        }
                    }

                    int iuserId = 0;
                    if (strUserId.Length > 0)
                    {
                        // A non-numeric UserId throws here and is only logged; with no UserId the
                        // asset list is left unchanged.
                        iuserId = Convert.ToInt32(strUserId);
                        strQuery = @"
                                            SELECT AssetId AS Id, assetmaster.AssetName AS Name
                                            FROM assetallocation
                                            JOIN assetmaster ON assetallocation.AssetId = assetmaster.ID
                                            WHERE assetallocation.AllocatedToId = ?";

                        dsAssets = new DataSet();

                        using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                        using (cmd = new OdbcCommand(strQuery, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = iuserId;
                            using (da = new OdbcDataAdapter(cmd))
                            {
                                con.Open();
                                da.Fill(dsAssets);
                                con.Close();
                            }
                        }

                        ddlAssetId.DataSource = dsAssets;
                        ddlAssetId.DataValueField = "Id";
                        ddlAssetId.DataTextField = "Name";
                        ddlAssetId.DataBind();

                        ddlAssetId.Items.Insert(0, "Select Asset");
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetApprovalTracking.aspx page, btnLoadAsset_Click function", ex.Message);
            }
        }
        /// <summary>
        /// For a contract-expiry proposal, shows how many days have passed since the contract of
        /// the chosen asset ended; for other types it hides that label.
        /// </summary>
        protected void ddlAssetId_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {

                if (ddlAssetId.SelectedIndex > 0)
                {
                    if (ddlProposalType.SelectedValue == "3")
                    {

                        strQuery = "SELECT UserId FROM Pcustomer WHERE CustomerId = ?";

                        using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                        using (cmd = new OdbcCommand(strQuery, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = hdfCustomerid.Value;
                            con.Open();
                            object result = cmd.ExecuteScalar();
                            con.Close();
                            strUserId = result != null ? result.ToString() : string.Empty;
                        }

                        int iuserId = 0;
                        if (strUserId.Length > 0)
                        {
                            iuserId = Convert.ToInt32(strUserId);
                            strQuery = @"
                                                SELECT ContractId 
                                                FROM assetallocation, assetmaster 
                                                WHERE assetallocation.AssetId = assetmaster.ID 
                                                AND assetallocation.AllocatedToId = ? 
                                                AND AssetId = ?";

                            using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                            using (cmd = new OdbcCommand(strQuery, con))
                            {
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = iuserId;
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlAssetId.SelectedValue;
                                con.Open();
                                object result = cmd.ExecuteScalar();
                                con.Close();
                                // The contract ID comes from the allocation of this asset to the
                                // outlet's user; when none is found it is empty and the next
                                // lookup finds no contract.
                                strContractId = result != null ? result.ToString() : string.Empty;
                            }

                            // DATEDIFF(dd, ToDate, getdate()) counts days from the contract end to
                            // today: positive once expired, negative before; a contract ending 10
                            // days ago gives 10. No contract gives "0".
                            strQuery = "SELECT DATEDIFF(dd, ToDate, getdate()) FROM contract WHERE Id = ?";

                            using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                            using (cmd = new OdbcCommand(strQuery, con))
                            {
                                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strContractId;
                                con.Open();
                                object result = cmd.ExecuteScalar();
                                con.Close();
                                strContractExpiryIn = result != null ? result.ToString() : "0";
                            }

                            lblExpiryIn.Visible = true;
                            lblExpiryIn.Text = strContractExpiryIn;
                        }
                    }
                    else
                    {
                        lblExpiryIn.Visible = false;
                    }
                }
                else
                {
                    // Choosing the placeholder only sets the error text; the expiry label keeps
                    // its last state.
                    lblError.Text = "Please select Asset.";
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetApprovalTracking.aspx page, ddlAssetId_SelectedIndexChanged function", ex.Message);
            }
        }
        /// <summary>
        /// Highest SrNo of process 1 as text, set by Save's approve path and cleared at the start
        /// of RowCommand and Save.
        /// </summary>
        protected string strMaxSrNo = string.Empty;
        /// <summary>
        /// Returns the approver ID of the step after strSerialNo for this customer, or an empty
        /// string when no rule matches or any query fails; failures are only logged.
        /// </summary>
        public string GetNextAproverId(string strSerialNo, string strCustomerId)
        {
            strApproverId = string.Empty;
            string strNextSerialNo = string.Empty;
            NextProcessFlowDetailsID = string.Empty;
            strApprovalWhereClause = string.Empty;

            try
            {
                strQuery = "Select * from ProcessFlowApproval";
                dsProcessFlowApproval = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

                // The target step is the given serial plus one: "1" looks up the rules of step 2.
                strNextSerialNo = Convert.ToString(Convert.ToInt32(strSerialNo) + 1);
                strQuery = "SELECT ID FROM ProcessFlowDetails WHERE SrNo = ?";
                using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                using (cmd = new OdbcCommand(strQuery, con))
                {
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.Int)).Value = strNextSerialNo;
                    con.Open();
                    object result = cmd.ExecuteScalar();
                    con.Close();
                    NextProcessFlowDetailsID = result != null ? result.ToString() : string.Empty;
                }

                // Keeps the rules that belong to that step's ProcessFlowDetails ID and whose
                // StepNo equals the target step number, both compared as quoted text.
                DataRow[] foundRowsResActionLog = dsProcessFlowApproval.Tables[0].Select("ProcessFlowDetailsID = '" + NextProcessFlowDetailsID + "' AND StepNo = '" + strNextSerialNo + "'");
                if (foundRowsResActionLog.Length > 0)
                {
                    foreach (DataRow row in foundRowsResActionLog)
                    {
                        // Each rule names an area column through ControlId: a ControlId of "X"
                        // gives the clause " XID = ? ", which is tested against the rule's
                        // ControlValue for this customer's area.
                        strApprovalWhereClause = " " + row["ControlId"].ToString() + "ID = ? ";
                        strQuery = "SELECT COUNT(CustomerId) FROM pcustomer, arealevelmaster WHERE pcustomer.AreaId = arealevelmaster.AreaId AND customerid = ? AND " + strApprovalWhereClause;

                        using (con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                        using (cmd = new OdbcCommand(strQuery, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strCustomerId;
                            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = row["ControlValue"].ToString();
                            con.Open();
                            object result = cmd.ExecuteScalar();
                            con.Close();
                            strApprovalCustomerId = result != null ? result.ToString() : "0";
                        }

                        // Every matching rule overwrites the result, so when several rules match,
                        // the last one in table order decides the approver.
                        if (strApprovalCustomerId != "0")
                        {
                            strApproverId = row["ApproverId"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AssetApprovalTracking.aspx page, GetNextAproverId function", ex.Message);
            }

            return strApproverId;
        }
    }
}
