/*
 * Code-behind for an asset approval workflow page with three tabs: pending actions for the
 * logged-in approver, a proposal form that creates AssetApprovalMaster rows, and a search that
 * shows each proposal's progress through six steps. Handlers build T-SQL strings, pass text values
 * through SqlText, run them with the GenClass helper and log failures through Export. The user id
 * comes from Session, which the UserId query string fills once; an AssetApproverId query string
 * narrows the pending list to one proposal and hides the other tabs' buttons. Row commands on the
 * pending grid store the row index, command, next step and approval id in ViewState, and the later
 * Save, Upload and SaveAttachment postbacks read them back, so a row command must come first.
 * Search results are kept in ViewState for row binding and in Session for the static ProgressClick
 * page method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web.Services;
using System.Web.Script.Services;
using System.Web.Script.Serialization;

public partial class AssetApprovalTracking : System.Web.UI.Page
{
    /// <summary>
    /// Data-access helper; as used here, FillCombo returns a DataSet, ReturnScaler returns a single
    /// value as a string and ExecuteSQLQuery returns a success flag.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Logging helper; caught exceptions in this page are written through it, so those errors
    /// appear only in the log, not on screen.
    /// </summary>
    Export exp = new Export();

    /// <summary>
    /// Shared buffer for SQL text; every handler overwrites it, and GetNextAproverId and
    /// GetProgressBar reuse it too, so its value never outlives a call into another method.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Read back from ViewState in the row command and save handlers.
    /// </summary>
    string strProcessFlowMasterId = string.Empty;

    /// <summary>
    /// Set from the query string or the session in Page_Load; the queries themselves read
    /// Session["UserId"] directly.
    /// </summary>
    string strLoginUserId = string.Empty;

    /// <summary>
    /// Holds the AssetApproverId query string value when one is given.
    /// </summary>
    string strAssetApproverId = string.Empty;

    /// <summary>
    /// Doubles each apostrophe so a value can sit inside a single-quoted T-SQL literal, e.g. O'Neil
    /// becomes O''Neil; null passes through as null, which string concatenation then renders as
    /// nothing.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs on every request, postbacks included, so the upload hook and the query-string checks
    /// are applied each time, while the pending list is loaded only on the first request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Names the client-side UploadFile function as the file input's change handler, so that
        // function has to be present in the page's script.
        fuAttachment.Attributes["onchange"] = "UploadFile(this)";

        // The query string fills the session only when the session has no user yet, so an existing
        // session user is kept even if a different UserId is passed.
        if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["UserId"]) && Session["UserId"] == null)
        {
            strLoginUserId = HttpContext.Current.Request.QueryString["UserId"].ToString();
            // Later requests and every query read the user from the session, not from the query
            // string.
            Session["UserId"] = strLoginUserId;
            exp.WriteToLog("AssetApprovalTracking.aspx page, Page_Load ", Request.QueryString["UserId"].ToString());
        }

        // A link to one proposal: the id is kept and the Propose and Search buttons are hidden, so
        // the page offers only that proposal's pending action.
        if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["AssetApproverId"]))
        {
            strAssetApproverId = HttpContext.Current.Request.QueryString["AssetApproverId"].ToString();
            exp.WriteToLog("AssetApprovalTracking.aspx page, Page_Load ", Request.QueryString["AssetApproverId"].ToString());

            btnPropose.Visible = false;
            btnSearch.Visible = false;
        }

        // Only the first request loads the pending tab; on postbacks the clicked button's handler
        // decides which tab is shown.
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
    /// Shows the pending tab and binds grdPendingActions with the proposals whose next approver is
    /// the session user; Save also calls it after each successful decision to refresh the list.
    /// </summary>
    protected void btnPendingAction_Click(object sender, System.EventArgs e)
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

        string Serialno = string.Empty;
        string OutletId = string.Empty;
        string fetch = string.Empty;
        string UserId = string.Empty;
        string Type = string.Empty;
        string AssetApprovalId = string.Empty;
        string userName = string.Empty;
        int currentStep = 0;

        try
        {
            // First half of the union: the proposal row itself, as serial 1, for proposals still
            // open (IsApproved 0) or on hold (3). IsApproved is a constant '0' here and serves as
            // a scratch flag below, while the master status travels as ApprovalStatus;
            // ProposedDate is formatted in day-month-year style with hyphens in place of spaces.
            strQuery = "select AssetApproval.* from (select ID,ProcessFlowDetailsID,'1' as SerialNo,OutletId,ProposerUserID as UserID,Subject as Remarks,NextApproverId as ApproverId,'0' as IsApproved,Type,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as ProposedDate ,IsApproved as ApprovalStatus from AssetApprovalMaster where IsApproved in(0,3) and NextApproverId='" + SqlText((string)Session["UserId"]) + "'  ";
            if (!string.IsNullOrEmpty(Request.QueryString["AssetApproverId"]))
            {
                strQuery += " and AssetApprovalMaster.ID = '" + SqlText(Request.QueryString["AssetApproverId"].ToString()) + "'";
            }
            // Second half: each approved (1) or on-hold (3) step row of those proposals, with its
            // own serial number, so a proposal appears once per recorded step.
            strQuery += " union select AssetApprovalId as ID,AssetApprovalDetails.ProcessFlowDetailsID,SerialNo,OutletId,UserID,Remarks,NextApproverId as ApproverId,'0' as IsApproved,Type,REPLACE(CONVERT(CHAR(15), ApprovalDate, 106),' ','-') as ProposedDate,ApprovalStatus from AssetApprovalDetails,AssetApprovalMaster where AssetApprovalDetails.AssetApprovalId = AssetApprovalMaster.ID and AssetApprovalMaster.IsApproved in(0,3) and ApprovalStatus in(1,3) and NextApproverId='" + SqlText((string)Session["UserId"]) + "'";
            if (!string.IsNullOrEmpty(Request.QueryString["AssetApproverId"]))
            {
                strQuery += " and AssetApprovalMaster.ID = '" + SqlText(Request.QueryString["AssetApproverId"].ToString()) + "'";
            }
            // The union is wrapped as a derived table so one result set carries both halves.
            strQuery += ") as AssetApproval";
            exp.WriteToLog("AssetApprovalTracking.aspx page, btnPendingAction_Click function Query", strQuery);
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            exp.WriteToLog("AssetApprovalTracking.aspx page, btnPendingAction_Click function Query", Convert.ToString(ds.Tables[0].Rows.Count));

            strQuery = "Select * from ProcessFlowApproval";
            genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                // Keeps only each proposal's latest step: a row is flagged IsApproved '1' when the
                // same proposal and outlet have a row with a higher serial. Example: proposal 7
                // with its master row (serial 1) and an approved step row (serial 2) flags the
                // serial 1 row, leaving serial 2 as the pending entry.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    OutletId = ds.Tables[0].Rows[i]["OutletId"].ToString();
                    AssetApprovalId = ds.Tables[0].Rows[i]["ID"].ToString();

                    Serialno = ds.Tables[0].Rows[i]["SerialNo"].ToString();
                    if (Serialno.Length > 0)
                    {
                        currentStep = Convert.ToInt32(Serialno);
                    }

                    // The ApprovalStatus <> '3' condition means a later step that is on hold does
                    // not hide earlier rows.
                    DataRow[] subjectRows = ds.Tables[0].Select("ID = '"+ AssetApprovalId  + "' AND OutletId = '"+ OutletId  + "' and ApprovalStatus <> '3' AND SerialNo > " + currentStep);
                    if (subjectRows.Length > 0)
                    {
                        ds.Tables[0].Rows[i]["IsApproved"] = "1";
                    }

                }

                // Commits the flag edits as the rows' current original values.
                ds.AcceptChanges();

                // Unflagged rows addressed to the session user become the grid rows.
                DataRow[] subjectRows1 = ds.Tables[0].Select("(IsApproved = '0' OR IsApproved = '3') AND ApproverId = '" + (string)Session["UserId"] + "'");

                if (subjectRows1.Length > 0)
                {
                    // CopyToDataTable is reached only with at least one row, as it throws on an
                    // empty sequence.
                    DataTable dtbl = subjectRows1.CopyToDataTable();

                    // Display columns, filled for each row below from lookups and the Type code.
                    dtbl.Columns.Add("Party");
                    dtbl.Columns.Add("TypeDescription");
                    dtbl.Columns.Add("UserName");

                    for (int j = 0; j < dtbl.Rows.Count; j++)
                    {
                        OutletId = dtbl.Rows[j]["OutletId"].ToString();

                        if (OutletId.Trim() != "")
                        {
                            // The outlet id is left-padded with zeros to 15 characters before the
                            // lookup, e.g. 123 becomes 000000000000123; the result is the party
                            // name with its city in brackets.
                            strQuery = "select party +' (' + CITY +')' from AreaLevelMaster,PCustomer where AreaLevelMaster.AREAID = PCustomer.AREAID and customerid='" + OutletId.Trim().PadLeft(15, '0') + "'";
                            fetch = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            dtbl.Rows[j]["Party"] = fetch;
                        }

                        UserId = dtbl.Rows[j]["UserID"].ToString();

                        if (UserId.Trim() != "")
                        {
                            // The same 15-character zero padding is applied to the user id before
                            // the name lookup.
                            strQuery = "select Name from Puser where UserId='" + UserId.Trim().PadLeft(15, '0') + "'";
                            userName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            dtbl.Rows[j]["UserName"] = userName;
                        }

                        // Type codes 1, 2 and 3 map to the three proposal kinds; Type keeps the
                        // last mapped text for the on-hold suffix below.
                        if (dtbl.Rows[j]["Type"].ToString() == "1")
                        {
                            dtbl.Rows[j]["TypeDescription"] = "New Installation";
                            Type = "New Installation";
                        }
                        if (dtbl.Rows[j]["Type"].ToString() == "2")
                        {
                            dtbl.Rows[j]["TypeDescription"] = "Deallocation";
                            Type = "Deallocation";
                        }
                        if (dtbl.Rows[j]["Type"].ToString() == "3")
                        {
                            dtbl.Rows[j]["TypeDescription"] = "Contract Expired";
                            Type = "Contract Expired";
                        }
                        // On-hold rows get a suffix, e.g. Deallocation(On Hold).
                        if (dtbl.Rows[j]["ApprovalStatus"].ToString() == "3")
                        {
                            dtbl.Rows[j]["TypeDescription"] = Type + "(On Hold)";
                        }
                    }

                    dtbl.AcceptChanges();

                    grdPendingActions.DataSource = dtbl;
                    grdPendingActions.DataBind(); ;

                    // divNDF is the no-data block: it is hidden whenever rows are bound and shown
                    // otherwise.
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
            // Any failure is only logged; the tab stays shown with whatever grid state it already
            // had.
            exp.WriteToLog("AssetApprovalTracking.aspx page, btnPendingAction_Click function", ex.Message);
        }
    }

    /// <summary>
    /// Shows the proposal tab, refills the process list and clears the form.
    /// </summary>
    protected void btnPropose_Click(object sender, System.EventArgs e)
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
        DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

        ddlProcess.DataSource = ds;
        ddlProcess.DataTextField = "ProcessName";
        ddlProcess.DataValueField = "ID";
        ddlProcess.DataBind();
        // Placeholder at index 0, which btnSubmit_Click treats as no selection.
        ddlProcess.Items.Insert(0, "Select Process");
        // With exactly one process, that process is preselected; index 1 is then the only real
        // entry.
        if (ds.Tables[0].Rows.Count == 1)
        {
            ddlProcess.SelectedIndex = 1;
        }

        // Clears the form fields and messages, then the proposal type goes back to its first
        // entry.
        btnReset_Click(null, null);
        ddlProposalType.SelectedIndex = 0;

        divNDF.Style.Add("display", "none");
    }

    /// <summary>
    /// Shows the search tab with an empty grid and cleared filters; divSearch itself stays hidden
    /// until btnSearchAsset_Click finds rows.
    /// </summary>
    protected void btnSearch_Click(object sender, System.EventArgs e)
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
    /// Creates a proposal after checking, in order, the process, the outlet and, for type 2, an
    /// asset; the first failing check sets lblError and nothing is written.
    /// </summary>
    protected void btnSubmit_Click(object sender, System.EventArgs e)
    {
        string ProcessFlowMasterId = string.Empty;
        string ProcessFlowDetailsID = string.Empty;
        bool check = true;
        string ApproverId = string.Empty;

        try
        {
            lblMessage.Text = string.Empty;
            lblError.Text = string.Empty;

            if (ddlProcess.SelectedIndex > 0)
            {
                if (hdfCustomerid.Value != "")
                {
                    string CustomerId = hdfCustomerid.Value;

                    // Type 2 needs an asset; the message set here stops the insert through the
                    // length check below.
                    if (ddlProposalType.SelectedValue == "2" && ddlAssetId.SelectedIndex == 0)
                    {
                        lblError.Text = "Please add Asset.";
                    }

                    if (lblError.Text.Trim().Length == 0)
                    {
                        // The proposer's remark is required; this variable holds the remark text,
                        // not an id.
                        ProcessFlowMasterId = txtProposerRemark.Text.Trim();

                        if (ProcessFlowMasterId != "")
                        {
                            // A proposal starts at step 1, so the approver looked up is the one
                            // for step 2.
                            ApproverId = GetNextAproverId("1", CustomerId);

                            // The step row of the chosen process with SrNo 1 is stored with the
                            // proposal.
                            strQuery = "SELECT ID FROM [ProcessFlowDetails] where Processid='" + SqlText(ddlProcess.SelectedValue) + "' and SrNo=1";
                            ProcessFlowDetailsID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                            // AssetId is written for type 2 and for type 3 with a chosen asset;
                            // otherwise the column is left out of the insert.
                            if (ddlProposalType.SelectedValue == "2" || (ddlProposalType.SelectedValue == "3" && ddlAssetId.SelectedIndex > 0))
                            {
                                // IsApproved starts at '0', the open state read by the pending
                                // query, and NextApproverId routes the proposal to that approver's
                                // pending list.
                                strQuery = "insert into AssetApprovalMaster(OutletId,ProcessFlowDetailsID,ProposerUserID,ProposedDate,ProposerRemarks,IsApproved,ApproverRemarks,Type,Subject,AssetId,NextApproverId)";
                                strQuery = strQuery + " values('" + SqlText(CustomerId) + "','" + SqlText(ProcessFlowDetailsID) + "','" + SqlText((string)Session["UserId"]) + "',getdate(),'" + SqlText(ProcessFlowMasterId) + "','0','','" + SqlText(ddlProposalType.SelectedValue) + "','" + SqlText(txtSubject.Text) + "','" + SqlText(ddlAssetId.SelectedValue) + "','" + SqlText(ApproverId) + "')";
                            }
                            else
                            {
                                strQuery = "insert into AssetApprovalMaster(OutletId,ProcessFlowDetailsID,ProposerUserID,ProposedDate,ProposerRemarks,IsApproved,ApproverRemarks,Type,Subject,NextApproverId)";
                                strQuery = strQuery + " values('" + SqlText(CustomerId) + "','" + SqlText(ProcessFlowDetailsID) + "','" + SqlText((string)Session["UserId"]) + "',getdate(),'" + SqlText(ProcessFlowMasterId) + "','0','','" + SqlText(ddlProposalType.SelectedValue) + "','" + SqlText(txtSubject.Text) + "','" + SqlText(ApproverId) + "')";
                            }

                            check = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                            // On success the form is cleared; no success message is set.
                            if (check)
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
            // Errors thrown while building or running the insert are only logged.
            exp.WriteToLog("AssetApprovalTracking.aspx page, btnSubmit_Click function", ex.Message);
        }
    }

    /// <summary>
    /// Clears the proposal form; the process and proposal type lists keep their selection.
    /// </summary>
    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        lblMessage.Text = string.Empty;
        lblError.Text = string.Empty;
        txtCustomerID.Text = string.Empty;
        txtProposerRemark.Text = string.Empty;
        hdfCustomerid.Value = "";
        txtSubject.Text = string.Empty;
    }

    /// <summary>
    /// Runs the search stored procedure with the session user followed by eight filters in fixed
    /// order: party, proposer, state, city, from date, to date, contract expiry and type. An unset
    /// filter is passed as an empty string, so the argument count never changes.
    /// </summary>
    protected void btnSearchAsset_Click(object sender, System.EventArgs e)
    {
        try
        {
            strQuery = "exec prSearchAssetApprovalStage '" + SqlText((string)Session["UserId"]) + "',";

            if (hdfAssetPartyId.Value != "")
            {
                strQuery += "'" + SqlText(hdfAssetPartyId.Value) + "',";
            }
            else
            {
                strQuery += "'',";
            }

            if (hdfProposerId.Value != "")
            {
                strQuery += "'" + SqlText(hdfProposerId.Value) + "',";
            }
            else
            {
                strQuery += "'',";
            }

            if (hdfStateId.Value != "")
            {
                strQuery += "'" + SqlText(hdfStateId.Value) + "',";
            }
            else
            {
                strQuery += "'',";
            }

            if (hdfCityId.Value != "")
            {
                strQuery += "'" + SqlText(hdfCityId.Value) + "',";
            }
            else
            {
                strQuery += "'',";
            }

            if (txtFromDate.Text.Trim() != "")
            {
                strQuery += "'" + SqlText(txtFromDate.Text.Trim()) + "',";
            }
            else
            {
                strQuery += "'',";
            }

            if (txtToDate.Text.Trim() != "")
            {
                strQuery += "'" + SqlText(txtToDate.Text.Trim()) + "',";
            }
            else
            {
                strQuery += "'',";
            }

            if (txtContractExpire.Text.Trim() != "")
            {
                strQuery += "'" + SqlText(txtContractExpire.Text.Trim()) + "',";
            }
            else
            {
                strQuery += "'',";
            }

            // Index 0 of ddlType is the no-filter entry; this last argument has no trailing comma.
            if (ddlType.SelectedIndex > 0)
            {
                strQuery += "'" + SqlText(ddlType.SelectedValue)  + "'";
            }
            else
            {
                strQuery += "''";
            }
            
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            // Table 0 feeds the grid and table 1 holds step rows read by GetProgressBar and
            // GetStepsDetails; with fewer than two tables nothing is bound or stored.
            if(ds.Tables.Count > 1)
            {
                // Both copies are set before DataBind, because grdSearch_RowDataBound reads the
                // ViewState copy while binding and the static ProgressClick can reach only the
                // Session copy.
                this.ViewState["dsAssetSearchList"] = ds;
                Session["dsAssetApproval"] = ds;

                grdSearch.DataSource = ds.Tables[0];
                grdSearch.DataBind();

                // divSearch is shown only when rows came back; nothing here hides it again.
                if (ds.Tables[0].Rows.Count > 0)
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
    /// Appends a six-step progress list into a row's tabs container. lblMaxSerialNo is the row's
    /// current step number: steps before it are marked done, it is active, and later steps are
    /// inactive. Example: 3 gives done for steps 1 and 2, active for step 3 and inactive for steps
    /// 4 to 6.
    /// </summary>
    private void GetProgressBar(HtmlGenericControl tabs, string lblMaxSerialNo)
    {
        int MaxSerialNo = 0;
        string controlId = string.Empty;

        try
        {
            // Reads the search result stored by btnSearchAsset_Click; if it is missing, the access
            // throws and the error is rethrown.
            DataSet ds = (DataSet)this.ViewState["dsAssetSearchList"];

            // Convert.ToInt32 throws on empty or non-numeric text, which is rethrown to the
            // binding event.
            MaxSerialNo = Convert.ToInt32(lblMaxSerialNo);

            if (ds.Tables[1].Rows.Count > 0)
            {
                string classValue = string.Empty;
                string spanvalue = string.Empty;
                string stepclass = string.Empty;
                string Title = string.Empty;

                spanvalue = "name";

                stepclass = "step ";

                // The first three titles come from StepAlias of ProcessFlowDetails by SrNo,
                // falling back to fixed names when the alias is empty; the last three are fixed.
                // The alias lookups run again for every bound row.
                for (int i = 0; i < 6; i++)
                {
                    if (i == 0)
                    {
                        // The lookup filters by SrNo only.
                        strQuery = "select StepAlias from ProcessFlowDetails where SrNo =1";
                        Title = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        if (Title == "")
                        {
                            Title = "Proposed";
                        }
                    }
                    else if (i == 1)
                    {
                        strQuery = "select StepAlias from ProcessFlowDetails where SrNo =2";
                        Title = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        if (Title == "")
                        {
                            Title = "Approval 1";
                        }
                    }
                    else if (i == 2)
                    {
                        strQuery = "select StepAlias from ProcessFlowDetails where SrNo =3";
                        Title = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (Title == "")
                        {
                            Title = "Approval 2";
                        }
                    }
                    else if (i == 3)
                    {
                        Title = "Contract Done";
                    }
                    else if (i == 4)
                    {
                        Title = "Asset Allocated";
                    }
                    else
                    {
                        Title = "Asset Installed";
                    }

                    // Done and active steps read row i of table 1 by position, so that table must
                    // hold at least MaxSerialNo rows or the row lookup throws. The li id joins
                    // that row's ID and ProcessFlowDetailsID with an underscore, and its
                    // StepRemark becomes the tooltip.
                    if (i < MaxSerialNo - 1)
                    {
                        controlId = ds.Tables[1].Rows[i]["ID"].ToString() + "_" + ds.Tables[1].Rows[i]["ProcessFlowDetailsID"].ToString();
                        classValue = "done";
                        tabs.Controls.Add(new LiteralControl("<li Id=" + controlId + " class=\"" + classValue + "\"" + "title=\"" + HttpUtility.HtmlAttributeEncode(ds.Tables[1].Rows[i]["StepRemark"].ToString()) + "\"><span class=\"" + spanvalue + "\">" + Title + "</span><span class=\"" + stepclass + "\"><span></span></span></li>"));
                    }
                    else if (i == MaxSerialNo - 1)
                    {
                        controlId = ds.Tables[1].Rows[i]["ID"].ToString() + "_" + ds.Tables[1].Rows[i]["ProcessFlowDetailsID"].ToString();
                        classValue = "active";
                        tabs.Controls.Add(new LiteralControl("<li Id=" + controlId + " class=\"" + classValue + "\"" + "title=\"" + HttpUtility.HtmlAttributeEncode(ds.Tables[1].Rows[i]["StepRemark"].ToString()) + "\"><span class=\"" + spanvalue + "\">" + Title + "</span><span class=\"" + stepclass + "\"><span></span></span></li>"));
                    }
                    else
                    {

                        // Inactive steps have no data row, so the loop index serves as the id and
                        // the tooltip is empty.
                        classValue = "inactive";
                        tabs.Controls.Add(new LiteralControl("<li Id=" + i + " class=\"" + classValue + "\"" + "title=\"\">" + "<span class=\"" + spanvalue + "\">" + Title + "</span><span class=\"" + stepclass + "\"><span></span></span></li>"));
                    }
                }
            }
        }
        catch (Exception)
        {
            // Errors are rethrown unchanged to the RowDataBound caller.
            throw;
        }
    }

    /// <summary>
    /// Clears every search filter, its hidden id and the grid.
    /// </summary>
    protected void btnResetSearch_Click(object sender, System.EventArgs e)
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
    /// Builds the Path and Name table for the attachment popup and caches it in ViewState for
    /// Upload and SaveAttachment. Path is the configured folder from the settings table joined
    /// directly to the file name, so that setting must end with a directory separator.
    /// </summary>
    private DataTable BindAttachmentGrid(string ProcessFlowDetailsId, bool isAccess)
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("Path");
        dt.Columns.Add("Name");
        
        string fetch = string.Empty;
        string AssetApprovalId = string.Empty;
        string strFileList = string.Empty;

        try
        {
            if (this.ViewState["AssestApprovalID"] != null)
            {
                AssetApprovalId = (string)this.ViewState["AssestApprovalID"];
            }

            strQuery = "select name from settings where id='AssetApprovalFilePath'";
            string path = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            // A file list kept in ViewState by SaveAttachment takes precedence over the database;
            // Split on an empty list yields one empty name, so an empty saved list still gives one
            // row.
            if (this.ViewState["strFileList"] != null)
            {
                strFileList = (string)this.ViewState["strFileList"];

                string[] FileList = strFileList.Split(',');
                for (int j = 0; j < FileList.Length; j++)
                {
                    dt.Rows.Add(path + FileList[j], FileList[j]);
                }
            }
            else
            {
                strFileList = "";
                // Otherwise the comma-separated Attachment values for this approval and step are
                // read, and each row may hold several names.
                strQuery = "select Attachment from AssetApprovalDetails where ProcessFlowDetailsID='" + SqlText(ProcessFlowDetailsId) + "' and Attachment <> '' and AssetApprovalId ='" + SqlText(AssetApprovalId) + "'";
                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            fetch = ds.Tables[0].Rows[i][0].ToString();

                            string[] AttachmentName = fetch.Split(',');

                            for (int j = 0; j < AttachmentName.Length; j++)
                            {
                                dt.Rows.Add(path + AttachmentName[j], AttachmentName[j]);
                            }
                        }
                    }
                }            
            }

            // isAccess toggles the file input and grid column 2, which the grid markup must
            // define.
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

            // Cached even when empty, so Upload can append to it.
            this.ViewState["dtAttachement"] = dt;
        }
        catch (Exception ex)
        {
            // On failure the partly filled table is still returned.
            exp.WriteToLog("AssetApprovalTracking page, BindAttachmentGrid function", ex.Message);
        }

        return dt;
    }

    /// <summary>
    /// Saves an uploaded file to the configured folder at once, while the database learns of it
    /// only when SaveAttachment runs. The stored name is prefixed with the approval and step ids
    /// from ViewState, e.g. approval 12, step 5 and quote.pdf give 12_5_quote.pdf; with no ids
    /// stored, the name starts with two underscores.
    /// </summary>
    protected void Upload(object sender, EventArgs e)
    {
        DataTable dt = new DataTable();

        string ProcessFlowDetailsId = string.Empty;
        string AssetApprovalId = string.Empty;

        strQuery = "select name from settings where id='AssetApprovalFilePath'";
        string path = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        if (this.ViewState["ProcessFlowDetailsID"] != null)
        {
            ProcessFlowDetailsId = (string)this.ViewState["ProcessFlowDetailsID"];
        }

        if (this.ViewState["AssestApprovalID"] != null)
        {
            AssetApprovalId = (string)this.ViewState["AssestApprovalID"];
        }

        // GetFileName keeps only the name part of the client path.
        String filename = Path.GetFileName(fuAttachment.PostedFile.FileName);

        filename = AssetApprovalId + "_" + ProcessFlowDetailsId + "_" + filename;

        fuAttachment.PostedFile.SaveAs(path + filename);

        // Appends to the table cached by BindAttachmentGrid, or starts a fresh table with the same
        // two columns.
        if (this.ViewState["dtAttachement"] != null)
        {
            dt = (DataTable)this.ViewState["dtAttachement"];
        }
        else
        {
            dt.Columns.Add("Path");
            dt.Columns.Add("Name");
        }

        dt.Rows.Add(path + filename, filename);

        this.ViewState["dtAttachement"] = dt;

        grDAttachment.DataSource = dt;
        grDAttachment.DataBind();

        // Reopens the popup after the postback so more files can be added.
        AttachmentPopup.Show();
    }

    /// <summary>
    /// Turns the cached attachment table into a comma-separated name list, only when the button
    /// text reads Save in any letter case.
    /// </summary>
    protected void SaveAttachment(object sender, EventArgs e)
    {
        DataTable dt = new DataTable();
        string Attachment = string.Empty;
        string ProcessFlowDetailsId = string.Empty;
        string AssetApprovalId = string.Empty;
        
        if (this.ViewState["ProcessFlowDetailsID"] != null)
        {
            ProcessFlowDetailsId = (string)this.ViewState["ProcessFlowDetailsID"];
        }

        if (this.ViewState["AssestApprovalID"] != null)
        {
            AssetApprovalId = (string)this.ViewState["AssestApprovalID"];
        }
        else
        {
            AssetApprovalId = "";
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
                    // Each name gets a leading comma and the first comma is cut off afterwards,
                    // e.g. a.pdf and b.pdf give ,a.pdf,b.pdf and then a.pdf,b.pdf.
                    Attachment = Attachment + "," + Convert.ToString(dr["Name"]);
                }

                Attachment = Attachment.Substring(1);
            }
            else
            {
                Attachment = "";
            }

            // Without an approval id the list waits in ViewState, where Save adds it to the next
            // step row and BindAttachmentGrid reads it back; with an id, the existing step rows
            // for that approval and step are updated and the cached list is dropped.
            if (AssetApprovalId == "")
            {
                this.ViewState["strFileList"] = Attachment;
            }
            else
            {
                this.ViewState["strFileList"] = null;

                strQuery = "Update AssetApprovalDetails set Attachment='" + SqlText(Attachment) + "' where assetapprovalId='" + SqlText(AssetApprovalId) + "' and ProcessFlowDetailsID='" + SqlText(ProcessFlowDetailsId) + "'";
                Boolean check = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
        }
    }

    /// <summary>
    /// Sends the file whose path is in the link's CommandArgument as a download, using the page's
    /// ContentType value and only the file name in Content-Disposition; Response.End stops the rest
    /// of the page.
    /// </summary>
    protected void Download_Click(object sender, EventArgs e)
    {
        string filePath = (sender as LinkButton).CommandArgument;
        Response.ContentType = ContentType;
        Response.AppendHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(filePath));
        Response.WriteFile(filePath);
        Response.End();
    }

    /// <summary>
    /// For each data row, finds the tabs container and the max-serial label in the row template and
    /// builds that row's progress bar.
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
    /// Adjusts the form to the chosen proposal type: type 1 clears the autocomplete context key,
    /// any other type sends AssetAllocated, and the asset list is shown for types 2 and 3. The form
    /// is cleared afterwards, so the outlet must be picked again.
    /// </summary>
    protected void btnProposeType_Click(object sender, System.EventArgs e)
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
    /// Reads step rows for one proposal from the search result kept in Session. RowFilter compares
    /// Id without quotes, so Id must be numeric; the four columns are copied with duplicate rows
    /// removed, and errors are logged and rethrown.
    /// </summary>
    private static DataSet GetStepsDetails(string Id)
    {
        Export expLog = new Export();
        DataSet ds = new DataSet();
        DataSet result;

        try
        {
            ds = (DataSet)System.Web.HttpContext.Current.Session["dsAssetApproval"];

            DataSet ds1 = new DataSet();

            DataView view = new DataView(ds.Tables[1]);
            view.RowFilter = "Id=" + Id;

            ds1.Tables.Add(view.ToTable(true, new string[] { "OutletName", "Subject", "Remarks", "ApprovalRemark" }));

            result = ds1;
        }
        catch(Exception ex)
        {
            expLog.WriteToLog("AssetApprovalTracking.aspx page, GetStepsDetails function", ex.Message);
            throw;
        }

        return result;
    }

    /// <summary>
    /// Returns the first row of a proposal's history as JSON with keys Out, Sub, Rem and App. The
    /// union gives the proposal serial 1 with remark Proposed and each step row a status word (1
    /// Approved, 2 Rejected, 3 On Hold), joined to the outlet and user and sorted by serial, so
    /// Subject reads like Proposed By name On date. With no matching rows, Rows[0] throws and the
    /// error is rethrown.
    /// </summary>
    private static string GetFirstStepsDetails(string Id)
    {
        GenClass genClss = new GenClass();
        DataSet ds = new DataSet();
        string strQuery = string.Empty;

        try
        {
            strQuery = "select PCustomer.Party,ApprovalRemark + ' By ' +PUSER.Name + ' On ' + ProposedDate as 'Subject',Remarks,ApprovalRemark \r\n" +
                        "            from PCustomer,PUSER,(select ID,ProcessFlowDetailsID,'1' as SerialNo,OutletId,ProposerUserID as UserID,Subject as Remarks,'' as ApproverId,'0' as IsApproved,\r\n" +
                        "            Type,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as ProposedDate,'Proposed' as ApprovalRemark  \r\n" +
                        "            from AssetApprovalMaster where Id= '" + SqlText(Id) + "'  ";
            strQuery = strQuery + "union  select AssetApprovalId as ID,AssetApprovalDetails.ProcessFlowDetailsID,SerialNo,OutletId,UserID,Remarks,'' as ApproverId,\r\n" +
                        "            ApprovalStatus as IsApproved,Type,REPLACE(CONVERT(CHAR(15), ApprovalDate, 106),' ','-'),case ApprovalStatus when 1 then 'Approved' \r\n" +
                        "            when 2 then 'Rejected' when 3 then 'On Hold' else ApprovalStatus End as ApprovalRemark from AssetApprovalDetails,AssetApprovalMaster \r\n" +
                        "            where AssetApprovalDetails.AssetApprovalId = AssetApprovalMaster.ID and AssetApprovalMaster.ID ='" + SqlText(Id) + "') as AssetApproval where PCustomer.CustomerId = AssetApproval.OutletID and Puser.UserId = AssetApproval.UserID order by SerialNo";

            ds = genClss.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            string outlet = string.Empty;
            string subject = string.Empty;
            string remarks = string.Empty;
            string approval = string.Empty;
            string returnvalue = string.Empty;

            // Runs once, for row 0 only.
            for (int i = 0; i < 1; i++)
            {
                outlet = ds.Tables[0].Rows[i]["Party"].ToString();
                subject = ds.Tables[0].Rows[i]["Subject"].ToString();
                remarks = ds.Tables[0].Rows[i]["Remarks"].ToString();
                approval = ds.Tables[0].Rows[i]["ApprovalRemark"].ToString();
            }

            var jsonclient = new
            {
                Out = outlet,
                Sub = subject,
                Rem = remarks,
                App = approval
            };

            returnvalue = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(jsonclient);

            return returnvalue;
        }
        catch(Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Page method callable from client script through ASP.NET AJAX; it returns one proposal's step
    /// rows as DataSet XML and relies on the Session copy from btnSearchAsset_Click, since a static
    /// method has no page or ViewState.
    /// </summary>
    [WebMethod]
    public static string ProgressClick(string Id)
    {
        string returnDetails = string.Empty;
        
        DataSet datasetSteps = GetStepsDetails(Id);

        returnDetails = datasetSteps.GetXml();

        return returnDetails;
    }

    /// <summary>
    /// Fills the labels inside pnlPendingApproval from the bound row; only the remark is
    /// HTML-encoded, and it is wrapped in double quotes.
    /// </summary>
    protected void grdPendingActions_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Panel pnlPendingApproval = (Panel)e.Row.FindControl("pnlPendingApproval");
            DataRowView drv = e.Row.DataItem as DataRowView;

            Label lblPartyName = (Label)pnlPendingApproval.FindControl("lblPartyName");
            lblPartyName.Text = drv["Party"].ToString();

            Label lblProposedBy = (Label)pnlPendingApproval.FindControl("lblProposedBy");
            lblProposedBy.Text = "Proposed By " + drv["UserName"].ToString() + " on " + drv["ProposedDate"].ToString();

            Label lblRemark = (Label)pnlPendingApproval.FindControl("lblRemark");
            lblRemark.Text = "\"" + HttpUtility.HtmlEncode(drv["Remarks"].ToString()) + "\"";

            Label lblTypeDescription = (Label)pnlPendingApproval.FindControl("lblTypeDescription");
            lblTypeDescription.Text = drv["TypeDescription"].ToString();
        }
    }

    /// <summary>
    /// First half of the approve, reject, hold and attachment actions: CommandArgument is the row
    /// index, and the row's serial plus one gives the step being acted on, e.g. serial 1 looks up
    /// the ProcessFlowDetails row with SrNo 2. That step id and the approval id go into ViewState
    /// for Upload, SaveAttachment and Save.
    /// </summary>
    protected void grdPendingActions_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        string Serialno = string.Empty;
        string ProcessFlowDetailsId = string.Empty;

        // The label lookups need lblError and lblMessage in cell 1 and lblSerialNo and lblID in
        // cell 2 of the row.
        if (e.CommandName != "")
        {
            int RowId = Convert.ToInt32(e.CommandArgument.ToString());

            Label lblError = (Label)grdPendingActions.Rows[RowId].Cells[1].FindControl("lblError");
            lblError.Text = "";

            Label lblMessage = (Label)grdPendingActions.Rows[RowId].Cells[1].FindControl("lblMessage");
            lblMessage.Text = "";

            strProcessFlowMasterId = (string)ViewState["strProcessFlowMasterId"];

            Label lblSerialNo = (Label)grdPendingActions.Rows[RowId].Cells[2].FindControl("lblSerialNo");

            Label lblID = (Label)grdPendingActions.Rows[RowId].Cells[2].FindControl("lblID");

            // Convert.ToInt32 throws if the serial label is empty or not numeric.
            Serialno = Convert.ToString(Convert.ToInt32(lblSerialNo.Text) + 1);

            strQuery = "SELECT ID FROM [ProcessFlowDetails] where SrNo=" + Serialno;
            ProcessFlowDetailsId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            this.ViewState["ProcessFlowDetailsID"] = ProcessFlowDetailsId;
            this.ViewState["AssestApprovalID"] = lblID.Text;

            // The three decision commands only record the command and row and open the remark
            // popup; Save performs the writes.
            if (e.CommandName == "Approve")
            {
                this.ViewState["ModalPopupParentControl"] = "grdPendingActions";
                this.ViewState["ModalPopupCommand"] = "Approve";
                this.ViewState["GridViewRowIndex"] = RowId;
                ModalPopup1.Show();
            }
            else if (e.CommandName == "Reject")
            {
                this.ViewState["ModalPopupParentControl"] = "grdPendingActions";
                this.ViewState["ModalPopupCommand"] = "Reject";
                this.ViewState["GridViewRowIndex"] = RowId;
                ModalPopup1.Show();
            }
            else if (e.CommandName == "Hold")
            {
                this.ViewState["ModalPopupParentControl"] = "grdPendingActions";
                this.ViewState["ModalPopupCommand"] = "Hold";
                this.ViewState["GridViewRowIndex"] = RowId;
                ModalPopup1.Show();
            }
            else if (e.CommandName == "Attachment")
            {
                bool isAccess = true;
                
                // Attachment opens the popup with upload access and reloads the list for this
                // approval and step.
                this.ViewState["ProcessFlowDetailsID"] = ProcessFlowDetailsId;
                this.ViewState["AssestApprovalID"] = lblID.Text;
                isAccess = true;

                DataTable dt = BindAttachmentGrid(ProcessFlowDetailsId, isAccess);

                grDAttachment.DataSource = dt;
                grDAttachment.DataBind();

                AttachmentPopup.Show();
            }
        }
    }

    /// <summary>
    /// Second half of a decision: runs from the remark popup with the command and row index stored
    /// by grdPendingActions_RowCommand, so the grid must still hold the same rows. Messages go to
    /// the row's own lblError, because the local labels declared below hide the page's fields of
    /// the same name.
    /// </summary>
    protected void Save(object sender, EventArgs e)
    {
        string seriesno = string.Empty;
        Boolean check = false;
        string ProcessFlowDetailsId = string.Empty;
        string AssetApprovalId = string.Empty;
        string Attachment = string.Empty;
        string Command = string.Empty;
        int RowId = 0;
        string NextApproverId = string.Empty;
        string checkprocessdetailid = string.Empty;

        if (this.ViewState["ModalPopupCommand"] != null)
        {
            Command = (string)this.ViewState["ModalPopupCommand"];
        }

        // A file list waits here only when SaveAttachment ran without an approval id; otherwise
        // the step row is written with an empty attachment.
        if (this.ViewState["strFileList"] != null)
        {
            Attachment = (string)this.ViewState["strFileList"];
        }
        else
        {
            Attachment = "";
        }

        if (this.ViewState["GridViewRowIndex"] != null)
        {
            RowId = Convert.ToInt32(ViewState["GridViewRowIndex"]);
        }

        if (Command != "")
        {
            Label lblError = (Label)grdPendingActions.Rows[RowId].Cells[1].FindControl("lblError");
            lblError.Text = "";

            Label lblMessage = (Label)grdPendingActions.Rows[RowId].Cells[1].FindControl("lblMessage");
            lblMessage.Text = "";

            strProcessFlowMasterId = (string)ViewState["strProcessFlowMasterId"];

            Label lblSerialNo = (Label)grdPendingActions.Rows[RowId].Cells[2].FindControl("lblSerialNo");

            Label lblCustomerId = (Label)grdPendingActions.Rows[RowId].Cells[2].FindControl("lblCustomerId");

            // seriesno is the step being decided, and GetNextAproverId adds one again, so the next
            // approver is the one for the step after it. Example: a row at serial 1 records step 2
            // and routes the proposal to the step 3 approver.
            seriesno = Convert.ToString(Convert.ToInt32(lblSerialNo.Text) + 1);
            NextApproverId = GetNextAproverId(seriesno, lblCustomerId.Text);

            strQuery = "SELECT ID FROM [ProcessFlowDetails] where SrNo=" + seriesno;
            ProcessFlowDetailsId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            if (Command == "Approve")
            {
                Label lblId = (Label)grdPendingActions.Rows[RowId].Cells[2].FindControl("lblID");

                string txtpopup = txtRemark.Text.Trim();
                // The last step number of process 1 marks the final approval; reaching it sets
                // IsApproved to 1, which removes the proposal from the pending query.
                strQuery = "SELECT max(SrNo) FROM [ProcessFlowDetails]  where ProcessId=1";
                string SerialNo = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (txtpopup.Trim() != "")
                {
                    check = true;

                    // check is already true, so a non-final approval goes straight to the routing
                    // update.
                    if (SerialNo == seriesno)
                    {
                        strQuery = "Update AssetApprovalMaster set IsApproved='1' ,ApproverRemarks='" + SqlText(txtpopup) + "' where ID='" + SqlText(lblId.Text) + "'";
                        check = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }

                    if (check)
                    {
                        // NextApproverId is rewritten on every approval and is empty when no rule
                        // matches the next step.
                        strQuery = "Update AssetApprovalMaster set NextApproverId='" + SqlText(NextApproverId) + "' where ID='" + SqlText(lblId.Text) + "'";
                        check = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        // An existing row for this approval and step is flagged IsDelete 1 before
                        // the new one is inserted.
                        strQuery = "Select count(*) from AssetApprovalDetails where AssetApprovalId='" + SqlText(lblId.Text) + "' and SerialNo='" + seriesno + "'";
                        checkprocessdetailid = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        if (checkprocessdetailid != "0")
                        {
                            strQuery = "Update AssetApprovalDetails set IsDelete='1' where AssetApprovalId='" + SqlText(lblId.Text) + "' and SerialNo='" + seriesno + "'";
                            check = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        }

                        // Status 1 marks an approved step, which the pending query then takes as
                        // the proposal's latest step.
                        strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";
                        strQuery = strQuery + " values('" + SqlText(lblId.Text) + "','" + seriesno + "','" + SqlText((string)Session["UserId"]) + "',getdate(),'1','" + SqlText(txtpopup) + "','" + SqlText(Attachment) + "','" + SqlText(ProcessFlowDetailsId) + "')";
                        check = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        if (check)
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
            else if (Command == "Reject")
            {
                Label lblId = (Label)grdPendingActions.Rows[RowId].Cells[2].FindControl("lblID");

                string txtpopup = txtRemark.Text.Trim();

                if (txtpopup.Trim() != "")
                {
                    // Rejection sets master status 2, which the pending query excludes, and
                    // records a step row with status 2; the master update's result is not checked,
                    // only the insert decides the message.
                    strQuery = "Update AssetApprovalMaster set IsApproved='2' ,ApproverRemarks='" + SqlText(txtpopup) + "' where ID='" + SqlText(lblId.Text) + "'";
                    genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";
                    strQuery = strQuery + " values('" + SqlText(lblId.Text) + "','" + seriesno + "','" + SqlText((string)Session["UserId"]) + "',getdate(),'2','" + SqlText(txtpopup) + "','" + SqlText(Attachment) + "','" + SqlText(ProcessFlowDetailsId) + "')";
                    check = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    if (check)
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
            else if (Command == "Hold")
            {
                Label lblId = (Label)grdPendingActions.Rows[RowId].Cells[2].FindControl("lblID");

                string txtpopup = txtRemark.Text.Trim();
                if (txtpopup.Trim() != "")
                {
                    // Hold sets status 3 but leaves NextApproverId unchanged, so the proposal
                    // stays in the same approver's pending list with the On Hold suffix.
                    strQuery = "Update AssetApprovalMaster set IsApproved='3' ,ApproverRemarks='" + SqlText(txtpopup) + "' where ID='" + SqlText(lblId.Text) + "'";
                    genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";
                    strQuery = strQuery + " values('" + SqlText(lblId.Text) + "','" + seriesno + "','" + SqlText((string)Session["UserId"]) + "',getdate(),'3','" + SqlText(txtpopup) + "','" + SqlText(Attachment) + "','" + SqlText(ProcessFlowDetailsId) + "')";
                    check = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    if (check)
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
    /// Loads the assets allocated to the chosen outlet into ddlAssetId for types 2 and 3. The
    /// outlet's UserId is used as AllocatedToId; a non-numeric value makes Convert.ToInt32 throw,
    /// which is logged, and an empty one leaves the list as it was.
    /// </summary>
    protected void btnLoadAsset_Click(object sender, System.EventArgs e)
    {
        DataSet ds = new DataSet();

        try
        {
            if (ddlProposalType.SelectedValue == "2" || ddlProposalType.SelectedValue == "3")
            {
                strQuery = "select UserId from Pcustomer where CustomerId='" + SqlText(hdfCustomerid.Value) + "'";
                string userId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                int allocatedToId = 0;

                if (userId.Length > 0)
                {
                    allocatedToId = Convert.ToInt32(userId);

                    strQuery = "select AssetId as Id,assetmaster.AssetName as Name from assetallocation,assetmaster where assetallocation.AssetId = assetmaster.ID and assetallocation.AllocatedToId='" + allocatedToId + "'";
                    ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                    ddlAssetId.DataSource = ds;
                    ddlAssetId.DataValueField = "Id";
                    ddlAssetId.DataTextField = "Name";
                    ddlAssetId.DataBind();
                    // Index 0 is the placeholder that btnSubmit_Click and
                    // ddlAssetId_SelectedIndexChanged treat as no asset.
                    ddlAssetId.Items.Insert(0, "Select Asset");
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalTracking.aspx page, btnLoadAsset_Click function", ex.Message);
        }
    }

    protected void ddlAssetId_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        try
        {
            // For type 3 (Contract Expired), the chosen asset's contract is found through its
            // allocation to the outlet's user and its remaining time is shown.
            if (ddlAssetId.SelectedIndex > 0)
            {
                if (ddlProposalType.SelectedValue == "3")
                {
                    strQuery = "select UserId from Pcustomer where CustomerId='" + SqlText(hdfCustomerid.Value) + "'";
                    string userId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    int allocatedToId = 0;

                    if (userId.Length > 0)
                    {
                        allocatedToId = Convert.ToInt32(userId);


                        strQuery = "select ContractId  from assetallocation,assetmaster where assetallocation.AssetId = assetmaster.ID and assetallocation.AllocatedToId='" + allocatedToId + "' and AssetId='"+ SqlText(ddlAssetId.SelectedValue) + "'";
                        string ContractId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        // DATEDIFF(dd, ToDate, getdate()) counts days from the contract end to
                        // today, so it is positive once the contract has ended: ended 10 days ago
                        // gives 10, ending in 5 days gives -5.
                        strQuery = "select DATEDIFF(dd, ToDate, getdate()) from contract where Id='" + SqlText(ContractId) + "'";
                        string contractExpiredIn = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        lblExpiryIn.Visible = true;
                        // The label shows the raw day count.
                        lblExpiryIn.Text = contractExpiredIn;
                    }
                }
                else
                {
                    lblExpiryIn.Visible = false;
                }
            }
            else
            {
                // Choosing the placeholder only sets the message; lblExpiryIn keeps its current
                // state.
                lblError.Text = "Please select Asset.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalTracking.aspx page, ddlAssetId_SelectedIndexChanged function", ex.Message);
        }
    }

    /// <summary>
    /// Finds the approver for the step after strSerialNo whose area rule matches the outlet, e.g.
    /// strSerialNo 1 looks at step 2; returns an empty string when no rule matches or an error is
    /// logged.
    /// </summary>
    public string GetNextAproverId(string strSerialNo, string strCustomerId)
    {
        string strNextApprover = string.Empty;

        string seriesno = string.Empty;
        string ProcessFlowDetailsId = string.Empty;
        string strApproverQuery = string.Empty;
        string numberOfRecords = string.Empty;

        try
        {
            // All approval rules are loaded once and filtered in memory.
            strQuery = "Select * from ProcessFlowApproval";
            DataSet dsApprover = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            seriesno = Convert.ToString(Convert.ToInt32(strSerialNo) + 1);

            strQuery = "SELECT ID FROM [ProcessFlowDetails] where SrNo=" + seriesno;
            ProcessFlowDetailsId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            DataRow[] rows;

            // A rule must match both the step's ProcessFlowDetails id and its step number.
            rows = dsApprover.Tables[0].Select("ProcessFlowDetailsID = '" + ProcessFlowDetailsId + "' AND StepNo = '" + seriesno + "'");

            if (rows.Length > 0)
            {
                foreach (DataRow ds1 in rows)
                {
                    // Each rule names a column prefix and a value: ControlId C and ControlValue V
                    // give the condition CID ='V', checked against the outlet's customer and area
                    // rows.
                    strApproverQuery = " " + ds1["ControlId"].ToString() + "ID ='" + ds1["ControlValue"].ToString()+"' ";

                    strQuery = "select count(CustomerId) from pcustomer,arealevelmaster where pcustomer.AreaId = arealevelmaster.AreaId and customerid='" + SqlText(strCustomerId) + "' And " + strApproverQuery;
                    numberOfRecords = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    // A nonzero count makes the rule's ApproverId the result; later matching rules
                    // overwrite earlier ones, so the last match wins.
                    if (numberOfRecords != "0")
                    {
                        strNextApprover = ds1["ApproverId"].ToString();
                    }
                }
            }
        }
        catch(Exception ex)
        {
            exp.WriteToLog("AssetApprovalTracking.aspx page, GetNextAproverId function", ex.Message);
        }

        return strNextApprover;
    }
}
