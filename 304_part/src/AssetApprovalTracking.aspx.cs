/*
 * Runs an asset approval workflow page with three tabs: the current user's pending approvals, a
 * form to propose a new request, and a search grid with a per-request progress bar. Page_Load
 * takes the user from the query string into Session, and btnPendingAction_Click builds the pending
 * list from AssetApprovalMaster and AssetApprovalDetails. Approve, Reject and Hold go through
 * grdPendingActions_RowCommand, which stores the command, row index and step in ViewState, and
 * then through Save, which writes the records and rebuilds the list. Attachments are saved under a
 * folder read from the settings table and tracked in the ViewState keys dtAttachement and
 * strFileList. The strQuery field is shared scratch space that every method overwrites.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Web.Script.Serialization;

public partial class AssetApprovalTracking : System.Web.UI.Page
{
    /// <summary>
    /// Every database call goes through this helper. This page reads FillCombo and ExecuteSQL
    /// results as DataSets, ReturnScaler results as a single string compared against "" or "0", and
    /// ExecuteSQLQuery results as a success flag.
    /// </summary>
    GenClass genObj = new GenClass();

    /// <summary>
    /// Used here only through WriteToLog, which takes a context label and a message. Every catch
    /// block in this page that doesn't rethrow logs this way and then carries on.
    /// </summary>
    Export exp = new Export();

    /// <summary>
    /// Shared query buffer that each handler overwrites. GetNextAproverId also overwrites it, so
    /// btnSubmit_Click and Save call that method before building their own query, never in the
    /// middle of building one.
    /// </summary>
    string strQuery = String.Empty;

    /// <summary>
    /// Filled from the ViewState key strProcessFlowMasterId in grdPendingActions_RowCommand and
    /// Save.
    /// </summary>
    string strProcessFlowMasterId = String.Empty;

    /// <summary>
    /// Set from the query string or the Session on load. The queries themselves read
    /// Session["UserId"] directly rather than this field.
    /// </summary>
    string strLoginUserId = String.Empty;

    /// <summary>
    /// Set when the page is opened with an AssetApproverId query value. The pending query reads
    /// that value from Request.QueryString itself.
    /// </summary>
    string strAssetApproverId = String.Empty;

    /// <summary>
    /// Doubles every single quote so a value can sit inside a '...' literal in the concatenated SQL
    /// and in DataTable/DataView filter expressions, where the same doubling applies. For example,
    /// O'Neil becomes O''Neil, and null becomes an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs on every request: it wires the upload control, adopts the user id, applies
    /// single-request mode, and on the first load only fills the pending tab.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Changing the file input calls the client script function UploadFile with the input
        // element.
        fuAttachment.Attributes["onchange"] = "UploadFile(this)";

        // The query-string user is adopted only while the Session has no user, so a later request
        // carrying a different UserId does not replace an existing session user.
        if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["UserId"]) && Session["UserId"] == null)
        {
            strLoginUserId = HttpContext.Current.Request.QueryString["UserId"].ToString();
            Session["UserId"] = strLoginUserId;

            exp.WriteToLog("AssetApprovalTracking.aspx page, Page_Load ", Request.QueryString["UserId"].ToString());
        }

        // Single-request mode: hides the Propose and Search tab buttons. btnPendingAction_Click
        // also restricts both halves of its query to this ID.
        if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["AssetApproverId"]))
        {
            strAssetApproverId = HttpContext.Current.Request.QueryString["AssetApproverId"].ToString();                        
            exp.WriteToLog("AssetApprovalTracking.aspx page, Page_Load ", Request.QueryString["AssetApproverId"].ToString());

            btnPropose.Visible = false;
            btnSearch.Visible = false;
        }

        // Postbacks skip this, because the grids keep their rows through view state. The pending
        // tab handler is invoked directly with null arguments.
        if (!IsPostBack)
        {
            strLoginUserId = (string)Session["UserId"];
            btnPendingAction_Click(null, null);           
        }
    }

    private void FillCombo()
    {
       
    }


    /// <summary>
    /// Shows the pending tab and binds grdPendingActions with the open requests whose next approver
    /// is the session user. Candidate rows come from a union of proposal rows and step rows; rows
    /// superseded by a later step of the same request are dropped, and the rest get Party, UserName
    /// and TypeDescription. Save calls this again after each successful action to refresh the list.
    /// </summary>
    protected void btnPendingAction_Click(object sender, EventArgs e)
    {
        anchorPendingAction.Attributes.Add("class", "activeTab");
        anchorPropose.Attributes.Remove("class");
        anchorSearch.Attributes.Remove("class");

        divPending.Style.Remove("display");
        divPropose.Style.Add("display", "none");
        divSearch.Style.Add("display", "none");
        divProposeHeading.Style.Add("display", "none");
        divSearchHeading.Style.Add("display", "none");

        lblPendingIssueRecord.Text = string.Empty;

        DataSet dsCustomerId = new DataSet();
        string strSerialNo = string.Empty;
        string strCustomerId = string.Empty;
        string strAssetApprovalID = string.Empty;
        string strApproverId = string.Empty;
        string strPartyName = string.Empty;
        string strUserId = string.Empty;
        string strUserName = string.Empty;
        string strTypeDescription = string.Empty;
        int intSerialNo = 0; 

        try
        {
            // Proposal half: each open master row (IsApproved 0 or 3) gets SerialNo '1' and a
            // constant IsApproved '0', which serves below as a working "still current" flag. The
            // master's real status moves into ApprovalStatus. Dates use style 106 with spaces
            // replaced by dashes.
            this.strQuery = "select AssetApproval.* from " +
                "(select ID,ProcessFlowDetailsID,'1' as SerialNo,OutletId,ProposerUserID as UserID,Subject as Remarks,NextApproverId as ApproverId,'0' as IsApproved," +
                "Type,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as ProposedDate ,IsApproved as ApprovalStatus" +
                " from AssetApprovalMaster where IsApproved in(0,3) and NextApproverId='" + SqlText((string)Session["UserId"]) + "'  ";

            if (!string.IsNullOrEmpty(Request.QueryString["AssetApproverId"]))
            {
                strQuery = strQuery + " and AssetApprovalMaster.ID = '" + SqlText(Request.QueryString["AssetApproverId"].ToString()) + "'";
            }

            // Step half: recorded steps with status 1 (approved) or 3 (on hold) whose master
            // request is still open and names the session user as next approver. ApprovalDate is
            // exposed as ProposedDate so both halves share column names.
            strQuery = strQuery + " union " +
                "select AssetApprovalId as ID,AssetApprovalDetails.ProcessFlowDetailsID,SerialNo,OutletId,UserID,Remarks,NextApproverId as ApproverId,'0' as IsApproved," +
                "Type,REPLACE(CONVERT(CHAR(15), ApprovalDate, 106),' ','-') as ProposedDate,ApprovalStatus" +
                " from AssetApprovalDetails,AssetApprovalMaster where AssetApprovalDetails.AssetApprovalId = AssetApprovalMaster.ID " +
                " and AssetApprovalMaster.IsApproved in(0,3) and ApprovalStatus in(1,3) and NextApproverId='" + SqlText((string)Session["UserId"]) + "'";

            if (!string.IsNullOrEmpty(Request.QueryString["AssetApproverId"]))
            {
                strQuery = strQuery + " and AssetApprovalMaster.ID = '" + SqlText(Request.QueryString["AssetApproverId"].ToString()) + "'";
            }
            
            // Closes the derived table AssetApproval so the outer select returns every column of
            // the union.
            strQuery = strQuery + ") as AssetApproval";
            exp.WriteToLog("AssetApprovalTracking.aspx page, btnPendingAction_Click function Query", strQuery);

            dsCustomerId = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            exp.WriteToLog("AssetApprovalTracking.aspx page, btnPendingAction_Click function Query", Convert.ToString(dsCustomerId.Tables[0].Rows.Count));

            strQuery = "Select * from ProcessFlowApproval";
            DataSet dsProcessFlowApproval = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            if (dsCustomerId != null && dsCustomerId.Tables[0].Rows.Count > 0)
            {
                // Marks a row as superseded (IsApproved "1") when the same request and outlet has
                // a row with a higher SerialNo that is not on hold. Example: request 7 has the
                // proposal row (SerialNo 1) and an approved step (SerialNo 2). Row 1 finds row 2
                // and is flagged; row 2 finds nothing, so only the latest step stays listed. Rows
                // with ApprovalStatus 3 never supersede earlier rows.
                for (int Index = 0; Index < dsCustomerId.Tables[0].Rows.Count; Index++)
                {
                    strCustomerId = dsCustomerId.Tables[0].Rows[Index]["OutletId"].ToString();
                    strAssetApprovalID = dsCustomerId.Tables[0].Rows[Index]["ID"].ToString();
                    strApproverId = dsCustomerId.Tables[0].Rows[Index]["ApproverId"].ToString();

                    strSerialNo = dsCustomerId.Tables[0].Rows[Index]["SerialNo"].ToString();
                    if (strSerialNo.Length > 0)
                    {
                        intSerialNo = Convert.ToInt32(strSerialNo);
                    }

                    DataRow[] drSrNo = dsCustomerId.Tables[0].Select("ID = '" + strAssetApprovalID + "' AND OutletId = '" + strCustomerId + "' and ApprovalStatus <> '3' AND SerialNo > " + intSerialNo);

                    if (drSrNo.Length > 0)
                    {
                        dsCustomerId.Tables[0].Rows[Index]["IsApproved"] = "1";
                    }
                }
                
                dsCustomerId.AcceptChanges();
                // Keeps the rows not flagged as superseded that are still assigned to the session
                // user. The user id passes through SqlText because it is embedded in a filter
                // literal.
                DataRow[] drNextApprover = dsCustomerId.Tables[0].Select("(IsApproved = '0' OR IsApproved = '3') AND ApproverId = '" + SqlText((string)Session["UserId"]) + "'");
                if (drNextApprover.Length > 0)
                {
                    // CopyToDataTable throws on an empty row array, which is why this runs only
                    // inside the Length check.
                    DataTable dtCustomer = drNextApprover.CopyToDataTable();
                    // Display columns filled per row below and read back by
                    // grdPendingActions_RowDataBound.
                    dtCustomer.Columns.Add("Party");
                    dtCustomer.Columns.Add("TypeDescription");
                    dtCustomer.Columns.Add("UserName");

                    for (int Index = 0; Index < dtCustomer.Rows.Count; Index++)
                    {
                        strCustomerId = dtCustomer.Rows[Index]["OutletId"].ToString();
                        if (strCustomerId.Trim() != "")
                        {
                            // Customer ids are looked up left-padded with zeros to 15 characters,
                            // so "123" becomes "000000000000123". The party name comes back as
                            // "party (city)".
                            strQuery = "select party +' (' + CITY +')' from AreaLevelMaster,PCustomer where AreaLevelMaster.AREAID = PCustomer.AREAID and customerid='" + strCustomerId.Trim().PadLeft(15, '0') + "'";
                            strPartyName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            dtCustomer.Rows[Index]["Party"] = strPartyName;
                        }

                        strUserId = dtCustomer.Rows[Index]["UserID"].ToString();
                        if (strUserId.Trim() != "")
                        {
                            // User ids are padded to 15 characters the same way before the name
                            // lookup.
                            strQuery = "select Name from Puser where UserId='" + strUserId.Trim().PadLeft(15,'0') + "'";
                            strUserName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            dtCustomer.Rows[Index]["UserName"] = strUserName;
                        }

                        // Type codes map to descriptions: 1 New Installation, 2 Deallocation, 3
                        // Contract Expired. Any other code leaves TypeDescription empty.
                        if (dtCustomer.Rows[Index]["Type"].ToString() == "1")
                        {
                            dtCustomer.Rows[Index]["TypeDescription"] = "New Installation";
                            strTypeDescription = "New Installation";
                        }

                        if (dtCustomer.Rows[Index]["Type"].ToString() == "2")
                        {
                            dtCustomer.Rows[Index]["TypeDescription"] = "Deallocation";
                            strTypeDescription = "Deallocation";
                        }

                        if (dtCustomer.Rows[Index]["Type"].ToString() == "3")
                        {
                            dtCustomer.Rows[Index]["TypeDescription"] = "Contract Expired";
                            strTypeDescription = "Contract Expired";
                        }

                        // Status 3 is on hold. The suffix is appended without a space, giving
                        // "Deallocation(On Hold)".
                        if (dtCustomer.Rows[Index]["ApprovalStatus"].ToString() == "3")
                        {
                            dtCustomer.Rows[Index]["TypeDescription"] = strTypeDescription + "(On Hold)";
                        }
                    }
                    dtCustomer.AcceptChanges();
           
                    // Binding raises grdPendingActions_RowDataBound once per row, which copies
                    // these columns into the row's labels.
                    grdPendingActions.DataSource = dtCustomer;
                    grdPendingActions.DataBind();
                    divNDF.Style.Add("display", "none");
                }
                else
                {
                    // divNDF is shown whenever nothing is pending, and hidden when the grid has
                    // rows.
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
            // Errors are only logged, so the grid keeps whatever it last showed.
            exp.WriteToLog("AssetApprovalTracking.aspx page, btnPendingAction_Click function", ex.Message);
        }       
    }

    /// <summary>
    /// Switches to the propose tab, reloads the process list with a "Select Process" prompt at
    /// index 0, then clears the form and resets the proposal type to its first entry.
    /// </summary>
    protected void btnPropose_Click(object sender, EventArgs e)
    {
        anchorPendingAction.Attributes.Remove("class");
        anchorPropose.Attributes.Add("class", "activeTab");
        anchorSearch.Attributes.Remove("class");

        divPropose.Style.Remove("display");
        divPending.Style.Add("display", "none");
        divSearch.Style.Add("display", "none");
        divProposeHeading.Style.Remove("display");
        divSearchHeading.Style.Add("display", "none");

        strQuery = "SELECT ID,ProcessName FROM [ProcessFlowMaster]";
        DataSet dsProcess = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        ddlProcess.DataSource = dsProcess;
        ddlProcess.DataTextField = "ProcessName";
        ddlProcess.DataValueField = "ID";
        ddlProcess.DataBind();
        ddlProcess.Items.Insert(0, "Select Process");

        // With exactly one process, index 1 is that process, because the prompt occupies index 0.
        if (dsProcess.Tables[0].Rows.Count == 1)
        {
            ddlProcess.SelectedIndex = 1;
        }

        btnReset_Click(null, null);
        ddlProposalType.SelectedIndex = 0;
        divNDF.Style.Add("display", "none");
    }

    /// <summary>
    /// Switches to the search tab and clears the previous results and filters. divSearch itself is
    /// only shown by btnSearchAsset_Click once a search returns rows.
    /// </summary>
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        anchorPendingAction.Attributes.Remove("class");
        anchorPropose.Attributes.Remove("class");
        anchorSearch.Attributes.Add("class", "activeTab");

        divPending.Style.Add("display", "none");
        divPropose.Style.Add("display", "none");
        divSearchHeading.Style.Remove("display");
        divProposeHeading.Style.Add("display", "none");

        grdSearch.DataSource = null;
        grdSearch.DataBind();

        FillCombo();
        btnResetSearch_Click(null, null);
        divNDF.Style.Add("display", "none");
    }

    /// <summary>
    /// Validates in order that a process is selected, an outlet is chosen, an asset is chosen for
    /// type "2", and a remark is given. Each failure sets lblError and stops there. On success it
    /// inserts an AssetApprovalMaster row with IsApproved '0', the current date and the approver
    /// for step 2, then clears the form. Exceptions are only logged.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        string strRemark = string.Empty;
        string strProcessFlowDetailsId = string.Empty;
        bool bolResult = true;
        string strApproverId = string.Empty;

        try
        {
            lblMessage.Text = string.Empty;
            lblError.Text = string.Empty;

            if (ddlProcess.SelectedIndex > 0)
            {
                if (hdfCustomerid.Value != "")
                {
                    string strCustomerId = hdfCustomerid.Value;

                    // Proposal type "2" needs a chosen asset; index 0 of ddlAssetId is the "Select
                    // Asset" prompt.
                    if (ddlProposalType.SelectedValue == "2" && ddlAssetId.SelectedIndex == 0)
                    {
                        lblError.Text = "Please add Asset.";
                    }

                    // Continues only if the asset check above left lblError empty.
                    if (lblError.Text.Trim().Length == 0)
                    {
                        strRemark = txtProposerRemark.Text.Trim();

                        if (strRemark != "")
                        {
                            // GetNextAproverId adds one to the serial it receives, so "1" gives
                            // the approver configured for step 2. The call comes before strQuery
                            // is built because it overwrites that field.
                            strApproverId = GetNextAproverId("1", strCustomerId);

                            // ID of step 1 of the selected process, stored on the master row as
                            // ProcessFlowDetailsID.
                            strQuery = "SELECT ID FROM [ProcessFlowDetails] where Processid='" + ddlProcess.SelectedValue + "' and SrNo=1";
                            strProcessFlowDetailsId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                            // Only type "2" stores an AssetId. The other types insert without that
                            // column.
                            if (ddlProposalType.SelectedValue == "2")
                            {
                                strQuery = "insert into AssetApprovalMaster(OutletId,ProcessFlowDetailsID,ProposerUserID,ProposedDate,ProposerRemarks,IsApproved,ApproverRemarks,Type,Subject,AssetId,NextApproverId)";
                                this.strQuery = this.strQuery + " values('" + SqlText(strCustomerId) + "','" + strProcessFlowDetailsId + "','" + SqlText((string)Session["UserId"]) + "',getdate(),'" + SqlText(strRemark) + "','0','','" + ddlProposalType.SelectedValue + "','" + SqlText(txtSubject.Text) + "','" + ddlAssetId.SelectedValue + "','" + strApproverId + "')";
                            }
                            else
                            {
                                strQuery = "insert into AssetApprovalMaster(OutletId,ProcessFlowDetailsID,ProposerUserID,ProposedDate,ProposerRemarks,IsApproved,ApproverRemarks,Type,Subject,NextApproverId)";
                                this.strQuery = this.strQuery + " values('" + SqlText(strCustomerId) + "','" + strProcessFlowDetailsId + "','" + SqlText((string)Session["UserId"]) + "',getdate(),'" + SqlText(strRemark) + "','0','','" + ddlProposalType.SelectedValue + "','" + SqlText(txtSubject.Text) + "','" + strApproverId + "')";
                            }

                            // A false result shows the contact-administrator message and leaves
                            // the form filled so the user can retry.
                            bolResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            if (bolResult)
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
    /// Clears the proposal text fields and the hidden outlet id. The process and type dropdowns are
    /// left as they are.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lblMessage.Text = string.Empty;
        lblError.Text = string.Empty;
        txtCustomerID.Text = string.Empty;
        txtProposerRemark.Text = string.Empty;
        hdfCustomerid.Value = "";
        txtSubject.Text = string.Empty;
    }

    /// <summary>
    /// Runs the stored procedure prSearchAssetApprovalStage with nine positional string arguments:
    /// user, party, proposer, state, city, from date, to date, contract expiry and type. An empty
    /// filter is passed as ''. Example: only city 12 chosen gives exec prSearchAssetApprovalStage
    /// 'u','','','','12','','','',''.
    /// </summary>
    protected void btnSearchAsset_Click(object sender, EventArgs e)
    {
        try
        {
            strQuery = "exec prSearchAssetApprovalStage '" + SqlText((string)Session["UserId"]) + "',";

            if (hdfAssetPartyId.Value != "")
            {
                strQuery = strQuery + "'" + SqlText(hdfAssetPartyId.Value) + "',";
            }
            else
            {
                strQuery = strQuery + "'',";
            }

            if (hdfProposerId.Value != "")
            {
                strQuery = strQuery + "'" + SqlText(hdfProposerId.Value) + "',";
            }
            else
            {
                strQuery = strQuery + "'',";
            }

            if (hdfStateId.Value != "")
            {
                strQuery = strQuery + "'" + SqlText(hdfStateId.Value) + "',";
            }
            else
            {
                strQuery = strQuery + "'',";
            }

            if (hdfCityId.Value != "")
            {
                strQuery = strQuery + "'" + SqlText(hdfCityId.Value) + "',";
            }
            else
            {
                strQuery = strQuery + "'',";
            }

            if (txtFromDate.Text.Trim() != "")
            {
                strQuery = strQuery + "'" + SqlText(txtFromDate.Text.Trim()) + "',";
            }
            else
            {
                strQuery = strQuery + "'',";
            }

            if (txtToDate.Text.Trim() != "")
            {
                strQuery = strQuery + "'" + SqlText(txtToDate.Text.Trim()) + "',";
            }
            else
            {
                strQuery = strQuery + "'',";
            }

            if (txtContractExpire.Text.Trim() != "")
            {
                strQuery = strQuery + "'" + SqlText(txtContractExpire.Text.Trim()) + "',";
            }
            else
            {
                strQuery = strQuery + "'',";
            }

            // Index 0 of ddlType means no type filter. This is the last argument, so it has no
            // trailing comma.
            if (ddlType.SelectedIndex > 0)
            {
                strQuery = strQuery + "'" + ddlType.SelectedValue + "'";
            }
            else
            {
                strQuery = strQuery + "''";
            }

            DataSet dsAssetSearchList = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            // Results are used only when the procedure returns at least two tables. Table 0 feeds
            // the grid; table 1 holds step rows read by GetProgressBar and GetStepsDetails. The
            // data goes into ViewState before DataBind because grdSearch_RowDataBound reads it
            // during binding. It also goes into Session because the static web method has no page
            // instance and cannot reach ViewState.
            if (dsAssetSearchList.Tables.Count > 1)
            {
                this.ViewState["dsAssetSearchList"] = dsAssetSearchList;
                Session["dsAssetApproval"] = dsAssetSearchList;

                grdSearch.DataSource = dsAssetSearchList.Tables[0];
                grdSearch.DataBind();
                // With zero rows, divSearch stays hidden as btnSearch_Click left it.
                if (dsAssetSearchList.Tables[0].Rows.Count > 0)
                {
                    divSearch.Style.Add("display", "block");
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalTracking.aspx page, btnSearchAsset_Click function", ex.Message);
        }
    }

    /// <summary>
    /// Renders six li steps into the row's tabs list. Steps before position Count-1 are "done", the
    /// one at Count-1 is "active", and the rest are "inactive". Example with Count 3: steps 0 and 1
    /// are done, step 2 is active, and steps 3 to 5 are inactive. Done and active steps read
    /// Tables[1] rows by position i, so that table needs at least Count rows. Errors are rethrown
    /// to the binding call in btnSearchAsset_Click, whose catch logs them.
    /// </summary>
    private void GetProgressBar(HtmlGenericControl tabs, string lblMaxSerialNo)
    {
        int Count = 0;
        string strProcessFlowDetailsId = string.Empty;

        try
        {
            DataSet dsSearchSteps = ((DataSet)this.ViewState["dsAssetSearchList"]);
            // lblMaxSerialNo text must be numeric; Convert.ToInt32 throws otherwise.
            Count = Convert.ToInt32(lblMaxSerialNo);

            if (dsSearchSteps.Tables[1].Rows.Count > 0)
            {
                string strProcessFlowStatus = string.Empty;
                string className = string.Empty;
                string strStepClass = string.Empty;
                string strStepName = string.Empty;

                className = "name";
                strStepClass = "step ";

                // The first three labels come from the StepAlias of SrNo 1 to 3, with a fixed
                // fallback when the alias is empty. These queries run again for every grid row.
                // The last three labels are fixed.
                for (int i = 0; i < 6; i++)
                {
                    if (i == 0)
                    {
                        strQuery = "select StepAlias from ProcessFlowDetails where SrNo =1";
                        strStepName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (strStepName == "")
                        {
                            strStepName = "Proposed";
                        }
                    }
                    else if (i == 1)
                    {
                        strQuery = "select StepAlias from ProcessFlowDetails where SrNo =2";
                        strStepName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (strStepName == "")
                        {
                            strStepName = "Approval 1";
                        }
                    }
                    else if (i == 2)
                    {
                        strQuery = "select StepAlias from ProcessFlowDetails where SrNo =3";
                        strStepName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (strStepName == "")
                        {
                            strStepName = "Approval 2";
                        }
                    }
                    else if (i == 3)
                    {
                        strStepName = "Contract Done";
                    }
                    else if (i == 4)
                    {
                        strStepName = "Asset Allocated";
                    }
                    else
                    {
                        strStepName = "Asset Installed";
                    }

                    if (i < (Count - 1))
                    {
                        // The li id joins the step row's ID and ProcessFlowDetailsID with an
                        // underscore. The tooltip is its StepRemark, attribute-encoded.
                        strProcessFlowDetailsId = dsSearchSteps.Tables[1].Rows[i]["ID"].ToString() + "_" + dsSearchSteps.Tables[1].Rows[i]["ProcessFlowDetailsID"].ToString();
                        strProcessFlowStatus = "done";
                        tabs.Controls.Add(new LiteralControl("<li Id=" + strProcessFlowDetailsId + " class=\"" + strProcessFlowStatus + "\"" + "title=\"" + HttpUtility.HtmlAttributeEncode(dsSearchSteps.Tables[1].Rows[i]["StepRemark"].ToString()) + "\"><span class=\"" + className + "\">" + strStepName + "</span><span class=\"" + strStepClass + "\"><span></span></span></li>"));
                    }
                    else if (i == (Count - 1))
                    {
                        strProcessFlowDetailsId = dsSearchSteps.Tables[1].Rows[i]["ID"].ToString() + "_" + dsSearchSteps.Tables[1].Rows[i]["ProcessFlowDetailsID"].ToString();
                        strProcessFlowStatus = "active";
                        tabs.Controls.Add(new LiteralControl("<li Id=" + strProcessFlowDetailsId + " class=\"" + strProcessFlowStatus + "\"" + "title=\"" + HttpUtility.HtmlAttributeEncode(dsSearchSteps.Tables[1].Rows[i]["StepRemark"].ToString()) + "\"><span class=\"" + className + "\">" + strStepName + "</span><span class=\"" + strStepClass + "\"><span></span></span></li>"));
                    }
                    else
                    {
                        // Inactive steps use the loop index as the id and have an empty tooltip.
                        strProcessFlowStatus = "inactive";
                        tabs.Controls.Add(new LiteralControl("<li Id=" + i + " class=\"" + strProcessFlowStatus + "\"" + "title=\"" + "" + "\"><span class=\"" + className + "\">" + strStepName + "</span><span class=\"" + strStepClass + "\"><span></span></span></li>"));
                    }
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Clears every search text box with its paired hidden id, resets the type filter, and empties
    /// the results grid.
    /// </summary>
    protected void btnResetSearch_Click(object sender, EventArgs e)
    {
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
    /// Builds the Path/Name table shown in the attachment popup and caches it in ViewState as
    /// dtAttachement for Upload and SaveAttachment. File names come from ViewState strFileList when
    /// SaveAttachment has parked a list there. Otherwise they come from the comma-separated
    /// Attachment values stored for this step and request. isAccess shows or hides the upload
    /// control and column 2 of grDAttachment.
    /// </summary>
    private DataTable BindAttachmentGrid(string ProcessFlowDetailsId, bool isAccess)
    {
        DataTable dtAttachment = new DataTable();
        dtAttachment.Columns.Add("Path");
        dtAttachment.Columns.Add("Name");

        string strAttachment = string.Empty;
        string strAssetApprovalID = string.Empty;
        string strFileList = string.Empty;

        try
        {
            if (this.ViewState["AssestApprovalID"] != null)
            {
                strAssetApprovalID = (string)this.ViewState["AssestApprovalID"];
            }

            // The folder comes from the settings row AssetApprovalFilePath and is joined to each
            // name by plain concatenation, so the stored value needs its trailing separator.
            // Upload joins its paths the same way.
            strQuery = "select name from settings where id='AssetApprovalFilePath'";
            string str = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            if (this.ViewState["strFileList"] != null)
            {
                strFileList = (string)this.ViewState["strFileList"];
                string[] files = strFileList.Split(',');
                for (int i = 0; i < files.Length; i++)
                {
                    dtAttachment.Rows.Add(str + files[i], files[i]);
                }
            }
            else
            {
                strFileList = "";
                // Each matching detail row can hold several names separated by commas. All of them
                // are listed.
                strQuery = "select Attachment from AssetApprovalDetails where ProcessFlowDetailsID='" + ProcessFlowDetailsId + "' and Attachment <> '' and AssetApprovalId ='" + strAssetApprovalID + "'";
                DataSet dsAttachment = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                if (dsAttachment.Tables.Count > 0 && dsAttachment.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsAttachment.Tables[0].Rows.Count; i++)
                    {
                        strAttachment = dsAttachment.Tables[0].Rows[i][0].ToString();
                        string[] files = strAttachment.Split(',');
                        for (int j = 0; j < files.Length; j++)
                        {
                            dtAttachment.Rows.Add(str + files[j], files[j]);
                        }
                    }
                }
            }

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
            this.ViewState["dtAttachement"] = dtAttachment;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalTracking page, BindAttachmentGrid function", ex.Message);
        }

        return dtAttachment;        
    }

    /// <summary>
    /// Saves the posted file into the settings folder as approvalId_stepId_originalName. Example:
    /// request 15, step 4, report.pdf gives 15_4_report.pdf. It then adds the file to the cached
    /// attachment table and reopens the popup after the postback. Only the disk copy is written
    /// here; the database gets the name list in SaveAttachment.
    /// </summary>
    protected void Upload(object sender, EventArgs e)
    {
        DataTable dt = new DataTable();
        string fileName = string.Empty;
        string introducerID = string.Empty;

        strQuery = "select name from settings where id='AssetApprovalFilePath'";
        string strpath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        if (this.ViewState["ProcessFlowDetailsID"] != null)
        {
            fileName = (string)this.ViewState["ProcessFlowDetailsID"];
        }

        if (this.ViewState["AssestApprovalID"] != null)
        {
            introducerID = (string)this.ViewState["AssestApprovalID"];
        }

        // Path.GetFileName keeps only the file name from whatever client path was posted.
        string path = Path.GetFileName(fuAttachment.PostedFile.FileName);

        path = introducerID + "_" + fileName + "_" + path;

        fuAttachment.PostedFile.SaveAs(strpath + path);
        // Appends to the list built by BindAttachmentGrid or an earlier upload, so several files
        // can be added before saving.
        if (this.ViewState["dtAttachement"] != null)
        {
            dt = (DataTable)this.ViewState["dtAttachement"];
        }
        else
        {
            dt.Columns.Add("Path");
            dt.Columns.Add("Name");
        }
        dt.Rows.Add(strpath + path, path);
        this.ViewState["dtAttachement"] = dt;
        grDAttachment.DataSource = dt;
        grDAttachment.DataBind();
        AttachmentPopup.Show();
    }

    /// <summary>
    /// Acts only when the button text is SAVE, in any letter case. It joins the Name column into a
    /// comma list by prefixing each name with a comma and dropping the first character, so a.pdf
    /// and b.pdf become ",a.pdf,b.pdf" and then "a.pdf,b.pdf".
    /// </summary>
    protected void SaveAttachment(object sender, EventArgs e)
    {
        DataTable dt = new DataTable();
        string attachment = string.Empty;
        string fileName = string.Empty;
        string introducerID = string.Empty;
        if (this.ViewState["ProcessFlowDetailsID"] != null)
        {
            fileName = (string)this.ViewState["ProcessFlowDetailsID"];
        }

        if (this.ViewState["AssestApprovalID"] != null)
        {
            introducerID = (string)this.ViewState["AssestApprovalID"];
        }
        else
        {
            introducerID = "";
        }

        if (btnSaveAttchment.Text.ToUpper() == "SAVE")
        {
            if (this.ViewState["dtAttachement"] != null)
            {
                dt = (DataTable)this.ViewState["dtAttachement"];
            }

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    attachment = attachment + "," + Convert.ToString(dr["Name"]);
                }
                attachment = attachment.Substring(1);
            }
            else
            {
                attachment = "";
            }
            
            // Without a request id, the list is parked in ViewState strFileList, where Save picks
            // it up for the next step insert.
            if (introducerID == "")
            {
                this.ViewState["strFileList"] = attachment;
                return;
            }
            else
            {
                // With a request id, the parked list is cleared and the list is written straight
                // to the detail row for this request and step.
                this.ViewState["strFileList"] = null;
                this.strQuery = "Update AssetApprovalDetails set Attachment='" + SqlText(attachment) + "' where assetapprovalId='" + introducerID + "' and ProcessFlowDetailsID='" + fileName + "'";
                bool isResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], this.strQuery);
            }
        }
    }

    /// <summary>
    /// The clicked LinkButton's CommandArgument carries the full stored path. The file is streamed
    /// as a download named after its last path segment. Response.End stops the rest of the page
    /// from rendering into the file response.
    /// </summary>
    protected void Download_Click(object sender, EventArgs e)
    {
        string filePath = (sender as LinkButton).CommandArgument;
        // ContentType here is the page's own ContentType property.
        Response.ContentType = ContentType;
        Response.AppendHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(filePath));
        Response.WriteFile(filePath);
        Response.End();
    }

    /// <summary>
    /// For data rows only, passes the row's tabs list and lblMaxSerialNo text to GetProgressBar.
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
    /// Tailors the propose form to the chosen type. Type "1" sends an empty ContextKey to the
    /// customer autocomplete; every other type sends "AssetAllocated". The asset dropdown is shown
    /// for types "2" and "3". The final reset clears the chosen outlet, so it must be picked again
    /// after a type change.
    /// </summary>
    protected void btnProposeType_Click(object sender, EventArgs e)
    {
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
    /// Reads the search DataSet that btnSearchAsset_Click placed in Session, filters table 1 by
    /// request Id, and returns the distinct OutletName, Subject, Remarks and ApprovalRemark
    /// combinations as a one-table DataSet. If the Session holds no search result, the failure is
    /// logged and rethrown.
    /// </summary>
    private static DataSet GetStepsDetails(string Id)
    {
        GenClass genObj = new GenClass();
        Export exp = new Export();
        DataSet dsresult = new DataSet();
        string Str = string.Empty;

        try
        {
            dsresult = (DataSet)HttpContext.Current.Session["dsAssetApproval"];

            DataSet dsResult = new DataSet();
            DataView dv = new DataView(dsresult.Tables[1]);
            dv.RowFilter = "Id='" + SqlText(Id) + "'";
            // ToTable with true removes duplicate rows over the four listed columns.
            dsResult.Tables.Add(dv.ToTable(true, "OutletName", "Subject", "Remarks", "ApprovalRemark"));

            return dsResult;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalTracking.aspx page, GetStepsDetails function", ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Builds the history of one request: the proposal labelled 'Proposed' plus each recorded step,
    /// with status 1, 2 and 3 shown as Approved, Rejected and On Hold. It joins the customer and
    /// user names and orders by SerialNo. Only the first row is read, and its four values are
    /// returned as JSON. Rows[0] throws when the request has no matching rows, and catch rethrows.
    /// </summary>
    private static string GetFirstStepsDetails(string Id)
    {
        GenClass genObj = new GenClass();
        DataSet dsresult = new DataSet();
        string Str = string.Empty;

        try
        {
            // Subject is composed as "<status> By <user name> On <date>", with the date in the
            // same dashed format as the pending list.
            Str = "select PCustomer.Party,ApprovalRemark + ' By ' +PUSER.Name + ' On ' + ProposedDate as 'Subject',Remarks,ApprovalRemark " +
                "from PCustomer,PUSER,(select ID,ProcessFlowDetailsID,'1' as SerialNo,OutletId,ProposerUserID as UserID,Subject as Remarks,'' as ApproverId,'0' as IsApproved," +
                "Type,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as ProposedDate,'Proposed' as ApprovalRemark  " +
                "from AssetApprovalMaster where Id= '" + SqlText(Id) + "'  " +
                "union " +
                " select AssetApprovalId as ID,AssetApprovalDetails.ProcessFlowDetailsID,SerialNo,OutletId,UserID,Remarks,'' as ApproverId," +
                "ApprovalStatus as IsApproved,Type,REPLACE(CONVERT(CHAR(15), ApprovalDate, 106),' ','-'),case ApprovalStatus when 1 then 'Approved' " +
                "when 2 then 'Rejected' when 3 then 'On Hold' else ApprovalStatus End as ApprovalRemark from AssetApprovalDetails,AssetApprovalMaster " +
                "where AssetApprovalDetails.AssetApprovalId = AssetApprovalMaster.ID and AssetApprovalMaster.ID ='" + SqlText(Id) + "'" +
                ") as AssetApproval where PCustomer.CustomerId = AssetApproval.OutletID and Puser.UserId = AssetApproval.UserID order by SerialNo";
            dsresult = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], Str);

            string strPartyName = string.Empty;
            string strSubject = string.Empty;
            string strRemarks = string.Empty;
            string strApprovalRemark = string.Empty;
            string jsondata = string.Empty;


            for (int Index = 0; Index < 1; Index++)
            {
                strPartyName = dsresult.Tables[0].Rows[Index]["Party"].ToString();
                strSubject = dsresult.Tables[0].Rows[Index]["Subject"].ToString();
                strRemarks = dsresult.Tables[0].Rows[Index]["Remarks"].ToString();
                strApprovalRemark = dsresult.Tables[0].Rows[Index]["ApprovalRemark"].ToString();
            }

            // The anonymous type takes its property names from the locals, so the JSON keys are
            // strPartyName, strSubject, strRemarks and strApprovalRemark.
            var data = new { strPartyName, strSubject, strRemarks, strApprovalRemark };

            jsondata = new JavaScriptSerializer().Serialize(data);
            return jsondata;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Page method that client script can call with a request Id. It returns GetStepsDetails'
    /// DataSet serialized by GetXml.
    /// </summary>
    [WebMethodAttribute]
    public static string ProgressClick(string Id)
    {
        string str = string.Empty;
        string strSecondStep = GetStepsDetails(Id).GetXml();
        return strSecondStep;
    }

    /// <summary>
    /// Copies the display columns added in btnPendingAction_Click into labels inside each row's
    /// pnlPendingApproval panel. The remark is HTML-encoded and wrapped in double quotes, and the
    /// proposer line reads "Proposed By &lt;name&gt; on &lt;date&gt;".
    /// </summary>
    protected void grdPendingActions_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Panel pnlPendingApproval = (Panel)e.Row.FindControl("pnlPendingApproval");

            DataRowView lblPendingApproval = e.Row.DataItem as DataRowView;
            Label lblPartyName = (Label)pnlPendingApproval.FindControl("lblPartyName");
            lblPartyName.Text = lblPendingApproval["Party"].ToString();

            Label lblProposedBy = (Label)pnlPendingApproval.FindControl("lblProposedBy");
            lblProposedBy.Text = "Proposed By " + lblPendingApproval["UserName"].ToString() + " on " + lblPendingApproval["ProposedDate"].ToString();

            Label lblRemark = (Label)pnlPendingApproval.FindControl("lblRemark");
            lblRemark.Text = "\"" + HttpUtility.HtmlEncode(lblPendingApproval["Remarks"].ToString()) + "\"";

            Label lblTypeDescription = (Label)pnlPendingApproval.FindControl("lblTypeDescription");
            lblTypeDescription.Text = lblPendingApproval["TypeDescription"].ToString();
        }
    }

    /// <summary>
    /// Turns a row button into popup state; nothing is written here. It stores the next step's
    /// ProcessFlowDetails ID and the request id for the attachment handlers. Approve, Reject and
    /// Hold also store the command and row index, then open ModalPopup1, whose save runs Save.
    /// Attachment binds the attachment popup with upload enabled.
    /// </summary>
    protected void grdPendingActions_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        string strRemark = string.Empty;
        string strSerialNo = string.Empty;
        string strProcessFlowDetailsId = string.Empty;
        string strSerialNoAH = string.Empty;
        if (this.ViewState["strFileList"] != null)
        {
            strSerialNoAH = (string)this.ViewState["strFileList"];
        }
        if (e.CommandName != "")
        { 
            // CommandArgument must hold the row index; it is used directly to pick the grid row.
            int gridIndex = Convert.ToInt32(e.CommandArgument.ToString());

            // These are the row's own labels, found in the template. They are not the page-level
            // lblError and lblMessage used by btnSubmit_Click.
            Label lblError = (Label)grdPendingActions.Rows[gridIndex].Cells[1].FindControl("lblError");
            lblError.Text = "";

            Label lblMessage = (Label)grdPendingActions.Rows[gridIndex].Cells[1].FindControl("lblMessage");
            lblMessage.Text = "";

            string strSegmentId = string.Empty;

            strProcessFlowMasterId = (string)this.ViewState["strProcessFlowMasterId"];

            string strProcessFlowDetails = string.Empty;

            Label lblSerialNo = (Label)grdPendingActions.Rows[gridIndex].Cells[2].FindControl("lblSerialNo");
            Label lblID = (Label)grdPendingActions.Rows[gridIndex].Cells[2].FindControl("lblID");

            // The step being recorded is the row's SerialNo plus one. Example: lblSerialNo 2 gives
            // "3", and the ID comes from ProcessFlowDetails with SrNo=3.
            strSerialNo = Convert.ToString(Convert.ToInt32(lblSerialNo.Text) + 1);

            strQuery = "SELECT ID FROM [ProcessFlowDetails] where SrNo=" + strSerialNo;
            strProcessFlowDetailsId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            this.ViewState["ProcessFlowDetailsID"] = strProcessFlowDetailsId;
            this.ViewState["AssestApprovalID"] = lblID.Text;
            if (e.CommandName == "Approve")
            {
                this.ViewState["ModalPopupParentControl"] = "grdPendingActions";
                this.ViewState["ModalPopupCommand"] = "Approve";
                this.ViewState["GridViewRowIndex"] = gridIndex;
                ModalPopup1.Show();
            }
            else if (e.CommandName == "Reject")
            {
                this.ViewState["ModalPopupParentControl"] = "grdPendingActions";
                this.ViewState["ModalPopupCommand"] = "Reject";
                this.ViewState["GridViewRowIndex"] = gridIndex;
                ModalPopup1.Show();
            }
            else if (e.CommandName == "Hold")
            {
                this.ViewState["ModalPopupParentControl"] = "grdPendingActions";
                this.ViewState["ModalPopupCommand"] = "Hold";
                this.ViewState["GridViewRowIndex"] = gridIndex;
                ModalPopup1.Show();
            }
            else if (e.CommandName == "Attachment")
            {
                bool isAccess = true;
                this.ViewState["ProcessFlowDetailsID"] = strProcessFlowDetailsId;
                this.ViewState["AssestApprovalID"] = lblID.Text;
                isAccess = true;
                DataTable dtAttachment = BindAttachmentGrid(strProcessFlowDetailsId, isAccess);
                grDAttachment.DataSource = dtAttachment;
                grDAttachment.DataBind();
                this.AttachmentPopup.Show();
            }
        }
    }

    /// <summary>
    /// Performs the action chosen in grdPendingActions_RowCommand, using the command, row index and
    /// parked file list from ViewState. The stored row index must still point at the same grid row,
    /// which holds because the grid is not rebound between the two postbacks. Each action needs a
    /// remark and refreshes the pending list on success; otherwise the error goes to that row's
    /// lblError.
    /// </summary>
    protected void Save(object sender, EventArgs e)
    {
        string strSerialNoAH = string.Empty;
        bool isResult = false;
        string strSerialNo = string.Empty;
        string strProcessFlowDetailsID = string.Empty;
        string attachment = string.Empty;
        string strModalPopupCommand = string.Empty;
        int gridIndex = 0;
        string strApproverId = string.Empty;
        string IsDelete = string.Empty;

        if (this.ViewState["ModalPopupCommand"] != null)
        {
            strModalPopupCommand = (string)this.ViewState["ModalPopupCommand"];
        }

        if (this.ViewState["strFileList"] != null)
        {
            attachment = (string)this.ViewState["strFileList"];
        }
        else
        {
            attachment = "";
        }

        if (this.ViewState["GridViewRowIndex"] != null)
        {
            gridIndex = Convert.ToInt32((int)this.ViewState["GridViewRowIndex"]);
        }

        if (strModalPopupCommand != "")
        {           
            Label lblError = (Label)grdPendingActions.Rows[gridIndex].Cells[1].FindControl("lblError");
            lblError.Text = "";

            Label lblMessage = (Label)grdPendingActions.Rows[gridIndex].Cells[1].FindControl("lblMessage");
            lblMessage.Text = "";

            string strSegmentId = string.Empty;

            strProcessFlowMasterId = (string)this.ViewState["strProcessFlowMasterId"];

            string strProcessFlowDetails = string.Empty;

            Label lblSerialNo = (Label)grdPendingActions.Rows[gridIndex].Cells[2].FindControl("lblSerialNo");
            Label lblCustomerId = (Label)grdPendingActions.Rows[gridIndex].Cells[2].FindControl("lblCustomerId");

            // Example: row SerialNo 1 records step 2, and GetNextAproverId adds one again to find
            // the approver for step 3.
            strSerialNo = Convert.ToString(Convert.ToInt32(lblSerialNo.Text) + 1);

            strApproverId = GetNextAproverId(strSerialNo, lblCustomerId.Text);

            strQuery = "SELECT ID FROM [ProcessFlowDetails] where SrNo=" + strSerialNo;
            strProcessFlowDetailsID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            
            if (strModalPopupCommand == "Approve")
            {
                Label lblID = (Label)grdPendingActions.Rows[gridIndex].Cells[2].FindControl("lblID");
                string strRemark = txtRemark.Text.Trim();

                // The last step number is read from ProcessId 1. Approving that step marks the
                // whole request approved (IsApproved '1'), which drops it from every pending list.
                strQuery = "SELECT max(SrNo) FROM [ProcessFlowDetails]  where ProcessId=1";
                strSerialNoAH = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (strRemark.Trim() != "")
                {
                    bool bolResult = true;

                    if (strSerialNoAH == strSerialNo)
                    {
                        strQuery = "Update AssetApprovalMaster set IsApproved='1' ,ApproverRemarks='" + SqlText(strRemark) + "' where ID='" + lblID.Text + "'";
                        bolResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }

                    // Before any further approval, the next approver is written and any earlier
                    // detail row for this same step is flagged IsDelete='1'. A fresh status-1 row
                    // is then inserted, so a repeated step leaves one unflagged row.
                    if (bolResult)
                    {
                        strQuery = "Update AssetApprovalMaster set NextApproverId='" + strApproverId + "' where ID='" + lblID.Text + "'";
                        bolResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        strQuery = "Select count(*) from AssetApprovalDetails where AssetApprovalId='" + lblID.Text + "' and SerialNo='" + strSerialNo + "'";
                        IsDelete = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (IsDelete != "0")
                        {
                            strQuery = "Update AssetApprovalDetails set IsDelete='1' where AssetApprovalId='" + lblID.Text + "' and SerialNo='" + strSerialNo + "'";
                            bolResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        }
                        strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";
                        this.strQuery = this.strQuery + " values('" + lblID.Text + "','" + strSerialNo + "','" + SqlText((string)Session["UserId"]) + "',getdate(),'1','" + SqlText(strRemark) + "','" + SqlText(attachment) + "','" + strProcessFlowDetailsID + "')";
                        isResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        if (isResult)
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
            else if (strModalPopupCommand == "Reject")
            {
                Label lblID = (Label)grdPendingActions.Rows[gridIndex].Cells[2].FindControl("lblID");
                string strRemark = txtRemark.Text.Trim();

                if (strRemark.Trim() != "")
                {
                    // Status 2 takes the request out of the pending query, which only accepts
                    // IsApproved 0 or 3.
                    strQuery = "Update AssetApprovalMaster set IsApproved='2' ,ApproverRemarks='" + SqlText(strRemark) + "' where ID='" + lblID.Text + "'";
                    genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";
                    this.strQuery = this.strQuery + " values('" + lblID.Text + "','" + strSerialNo + "','" + SqlText((string)Session["UserId"]) + "',getdate(),'2','" + SqlText(strRemark) + "','" + SqlText(attachment) + "','" + strProcessFlowDetailsID + "')";
                    isResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    if (isResult)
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
            else if (strModalPopupCommand == "Hold")
            {
                Label lblID = (Label)grdPendingActions.Rows[gridIndex].Cells[2].FindControl("lblID");
                string strRemark = txtRemark.Text.Trim();

                if (strRemark.Trim() != "")
                {
                    // Status 3 keeps the request in the pending query. NextApproverId is not
                    // changed, so it stays with the same approver, and the inserted status-3 step
                    // row is listed with the (On Hold) suffix.
                    strQuery = "Update AssetApprovalMaster set IsApproved='3' ,ApproverRemarks='" + SqlText(strRemark) + "' where ID='" + lblID.Text + "'";
                    genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";
                    this.strQuery = this.strQuery + " values('" + lblID.Text + "','" + strSerialNo + "','" + SqlText((string)Session["UserId"]) + "',getdate(),'3','" + SqlText(strRemark) + "','" + SqlText(attachment) + "','" + strProcessFlowDetailsID + "')";
                    isResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    if (isResult)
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
    /// For types "2" and "3", finds the outlet's UserId and fills ddlAssetId with the assets
    /// allocated to it, with a "Select Asset" prompt at index 0. A UserId that isn't an integer
    /// throws and is logged. An empty UserId leaves the dropdown untouched.
    /// </summary>
    protected void btnLoadAsset_Click(object sender, EventArgs e)
    {
        DataSet dsAsset = new DataSet();

        try
        {
            if (ddlProposalType.SelectedValue == "2" || ddlProposalType.SelectedValue == "3")
            {
                strQuery = "select UserId from Pcustomer where CustomerId='" + SqlText(hdfCustomerid.Value) + "'";
                string strUserId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                int intUserid = 0;
                if (strUserId.Length > 0)
                {
                    intUserid = Convert.ToInt32(strUserId);

                    strQuery = "select AssetId as Id,assetmaster.AssetName as Name from assetallocation,assetmaster where assetallocation.AssetId = assetmaster.ID and assetallocation.AllocatedToId='" + intUserid + "'";
                    dsAsset = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlAssetId.DataSource = dsAsset;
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
    /// For type "3", finds the contract of the selected allocated asset and shows DATEDIFF in days
    /// from its ToDate to today. This is positive once the end date has passed and negative before
    /// it; a ToDate ten days ahead shows -10. Other types hide the label, and the prompt entry sets
    /// lblError.
    /// </summary>
    protected void ddlAssetId_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (ddlAssetId.SelectedIndex > 0)
            {
                if (ddlProposalType.SelectedValue == "3")
                {
                    strQuery = "select UserId from Pcustomer where CustomerId='" + SqlText(hdfCustomerid.Value) + "'";
                    string strUserId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    int intUserid = 0;
                    if (strUserId.Length > 0)
                    {
                        intUserid = Convert.ToInt32(strUserId);

                        strQuery = "select ContractId  from assetallocation,assetmaster where assetallocation.AssetId = assetmaster.ID and assetallocation.AllocatedToId='" + intUserid + "' and AssetId='" + ddlAssetId.SelectedValue + "'";
                        string strContractId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        strQuery = "select DATEDIFF(dd, ToDate, getdate()) from contract where Id='" + strContractId + "'";
                        string strContractExpiry = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        lblExpiryIn.Visible = true;
                        lblExpiryIn.Text = strContractExpiry;
                    }
                }
                else
                {
                    lblExpiryIn.Visible = false;
                }
            }
            else
            {
                lblError.Text = "Please select Asset.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalTracking.aspx page, ddlAssetId_SelectedIndexChanged function", ex.Message);
        }
    }

    /// <summary>
    /// Returns the ApproverId of the ProcessFlowApproval rules for the step after strSerialNo whose
    /// condition matches the outlet's area. It returns an empty string when no rule matches or an
    /// error occurs, and the callers store that empty value as NextApproverId.
    /// </summary>
    public string GetNextAproverId(string strSerialNo, string strCustomerId)
    {
        string strApproverId = string.Empty;
        string strNextSerialNo = string.Empty;
        string strProcessFlowDetailsId = string.Empty;
        string strCondition = string.Empty;
        string strConditionResult = string.Empty;

        try
        {
            strQuery = "Select * from ProcessFlowApproval";
            DataSet dsProcessFlowApproval = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            // A non-numeric serial throws here and is caught, so the result is empty.
            strNextSerialNo = Convert.ToString(Convert.ToInt32(strSerialNo) + 1);
            strQuery = "SELECT ID FROM [ProcessFlowDetails] where SrNo=" + strNextSerialNo;
            strProcessFlowDetailsId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);


            // A rule applies only when both its ProcessFlowDetailsID and its StepNo match the next
            // step.
            DataRow[] drResult = dsProcessFlowApproval.Tables[0].Select("ProcessFlowDetailsID = '" + strProcessFlowDetailsId + "' AND StepNo = '" + strNextSerialNo + "'");

            if (drResult.Length > 0)
            {
                foreach (DataRow dr in drResult)
                {
                    // Each rule becomes a column test named ControlId plus "ID". For example,
                    // ControlId City with ControlValue 12 gives " CityID ='12' ", checked against
                    // pcustomer joined with arealevelmaster.
                    strCondition = " " + dr["ControlId"].ToString() + "ID ='" + dr["ControlValue"].ToString() + "' ";
                    strQuery = "select count(CustomerId) from pcustomer,arealevelmaster where pcustomer.AreaId = arealevelmaster.AreaId and customerid='" + SqlText(strCustomerId) + "' And " + strCondition;
                    strConditionResult = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    // Every matching rule overwrites the result, so when several match, the last
                    // matching row wins.
                    if (strConditionResult != "0")
                    {
                        strApproverId = dr["ApproverId"].ToString();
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
