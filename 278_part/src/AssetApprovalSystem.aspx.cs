/*
 * Runs a web page where users propose an asset approval for an outlet and move it through the
 * numbered steps of a process flow kept in ProcessFlowMaster, ProcessFlowDetails and
 * ProcessApprovalUsers. On first load it reads the flow id and checks whether the session user
 * passes the first step's approver rule, which decides whether proposing is offered. It then fills
 * the Proposed, Pending, Approved and Rejected grids. Picking a proposal loads its step history
 * into grdAssetApproval, adds a pending row for the next step and uses StepAccessUser to decide
 * per row whether the user may act. Row commands and the popups write proposals, decisions
 * (IsApproved 1 approved, 2 rejected, 3 on hold) and attachment lists, with the ids involved
 * carried between postbacks in ViewState.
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
using System.Linq;
using System.IO;

public partial class AssetApprovalSystem : System.Web.UI.Page
{
    /// <summary>
    /// Database helper used by every query on the page: ReturnScaler for single values, FillCombo
    /// for result sets and ExecuteSQLQuery for writes that report success as a bool.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Used only inside catch blocks; each failure is logged as the method name plus the exception
    /// message and the page then carries on.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Shared scratch buffer for SQL text; every method overwrites it, so its value is only
    /// meaningful right after it is built and before the next method call.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Set only on the first request; later requests restore it from ViewState because page fields
    /// are rebuilt on every request.
    /// </summary>
    string strProcessFlowMasterId = string.Empty;
    /// <summary>
    /// Whether the session user passes the first step's approver rule and so may create proposals;
    /// it is recomputed or restored from ViewState on each use.
    /// </summary>
    private bool isPraposalAccessOn;

    /// <summary>
    /// Only the first request loads the flow id, checks access and binds the tabs; postbacks rely
    /// on ViewState and on the control handlers below.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Set on every request, postbacks included, so the file picker keeps calling the
        // client-side UploadFile function when its selection changes.
        fuAttachment.Attributes["onchange"] = "UploadFile(this)";

        if (!IsPostBack)
        {
            //on page Load
            //get partnerwise processflowmasterid   
            strQuery = "SELECT ID FROM [ProcessFlowMaster]";
            // The query has no filter, so the id kept is the single value the helper reads back
            // from ProcessFlowMaster.
            strProcessFlowMasterId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // grdAssetApproval_RowCommand reads this key back when it looks up the first step of
            // the flow for a new proposal.
            this.ViewState["strProcessFlowMasterId"] = strProcessFlowMasterId;

            //isAccess On Or Off
            ReadProposalAccess();

            //bind both tabs
            LoadTabContainer();
        }
    }

    //check privilege
    private void ReadProposalAccess()
    {
        // Decides whether the session user may propose by testing them against every approver rule
        // attached to the step with SrNo 1. Hiding the New button and the first tab is never
        // undone inside the loop, so one rule the user fails hides them even if a later rule sets
        // the flag back to true. The flag stored in ViewState is the result of the last rule.
        DataTable dtAprooverData = new DataTable();
        try
        {
            //get last userid and ApprovalGroupType by ProcessFlowDetailsId
            strQuery = "SELECT ID,ProcessFlowDetailsId,ApprovalGroupType,isnull(ApprovalGroupTYpeByID,''),isnull(WhereClause,'')  FROM [ProcessApprovalUsers]  where ProcessFlowDetailsID in(SELECT ID FROM [ProcessFlowDetails] where SrNo=1)";
            // Result columns are read by position: 2 is ApprovalGroupType, 3 the user id list
            // (empty when null) and 4 an extra WHERE fragment (empty when null).
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            //check user Type of first Approval step
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Clearing the query first means a rule whose group type is neither SALESMAN nor
                // USER builds no query and counts as no access.
                strQuery = string.Empty;
                // Group types are compared in upper case, so "Salesman" and "SALESMAN" take the
                // same branch.
                if (ds.Tables[0].Rows[i][2].ToString().ToUpper() == "SALESMAN")
                {
                    strQuery = "select UserId from Puser ";

                    if (!string.IsNullOrEmpty(ds.Tables[0].Rows[i][4].ToString()))
                    {
                        // The stored WhereClause text is inserted into the statement as it stands
                        // and must be valid SQL against Puser; the session user id is added with
                        // AND.
                        strQuery += " where " + ds.Tables[0].Rows[i][4] + " and UserId='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        // With no stored clause the rule reduces to the user existing in Puser.
                        strQuery = strQuery + " where UserId='" + Session["UserId"] + "'";
                    }
                }
                else if (ds.Tables[0].Rows[i][2].ToString().ToUpper() == "USER")
                {
                    strQuery = "select UserId from Puser ";

                    if (!string.IsNullOrEmpty(ds.Tables[0].Rows[i][4].ToString()))
                    {
                        // Same stored clause handling as the SALESMAN branch, followed by the user
                        // id list check below.
                        strQuery += " where " + ds.Tables[0].Rows[i][4] + " and UserId='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery = strQuery + " where UserId='" + Session["UserId"] + "'";
                    }

                    // Column 3 comes from isnull(...,''), so it holds a string and the id list
                    // check is always added.
                    if (ds.Tables[0].Rows[i][3] != null)
                    {
                        // The stored list is placed inside IN() and compared against UserId cast
                        // to int, so it must be comma-separated integers, for example "12,15,30".
                        strQuery += " and Cast(userid as int) in(" + ds.Tables[0].Rows[i][3] + ") ";
                    }
                }
                // An empty query skips the database call and yields "", which the next check reads
                // as no access.
                string strAccess = strQuery == "" ? "" : genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // Any user id returned means the user passes this rule; an empty result means they
                // do not.
                if (strAccess == "")
                {
                    btNewProcess.Visible = false;

                    // Tab 0 of TabApproval is hidden together with the New button, so a user
                    // without first-step access cannot start a proposal.
                    TabApproval.Tabs[0].Visible = false;
                    isPraposalAccessOn = false;
                }
                else
                {
                    isPraposalAccessOn = true;
                }
                // Written once per rule row; when the first step has no rules nothing is stored
                // and LoadTabContainer treats the missing key as false.
                this.ViewState["isPraposalAccessOn"] = isPraposalAccessOn;
            }
        }
        catch (Exception ex)
        {
            // Any database or indexing error is logged and swallowed, leaving the button and tab
            // as they were.
            exp.WriteToLog("AssetApprovalSystem page, ReadProposalAccess function", ex.Message);
        }
    }

    //Bind both tabs
    private void LoadTabContainer()
    {
        // Fills the four tabs. Proposals by the session user go to the Proposed grid when they may
        // propose; then one subquery per approver rule of every step collects the master ids the
        // user is involved in, and the union of these is loaded once and split by IsApproved.
        // Starting with an empty DataSet lets the Tables.Count check below cover the case where no
        // subquery was built.
        DataSet dsFinal = new DataSet();
        // Accumulates the union of per-rule subqueries that is later wrapped into a single IN
        // list.
        string strMasterApprovalId = string.Empty;

        try
        {
            //Bind Proposed Grid
            if (this.ViewState["isPraposalAccessOn"] != null)
            {
                // The flag comes from ViewState because this method also runs on postbacks, after
                // a successful decision in grdAssetApproval_RowCommand.
                isPraposalAccessOn = Convert.ToBoolean(this.ViewState["isPraposalAccessOn"]);
            }
            else
            {
                isPraposalAccessOn = false;
            }

            if (isPraposalAccessOn)
            {
                // Lists the session user's own proposals, with ProposerRemarks shown under the
                // name Name.
                strQuery = "select ID,ProposerRemarks as Name,IsApproved from AssetApprovalMaster where ProposerUserId='" + Session["UserId"] + "'";

                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                // When there are no rows only the label changes; the grid is not rebound.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    grdProposed.DataSource = ds;
                    grdProposed.DataBind();
                    lblProposed.Text = "";
                }
                else
                {
                    lblProposed.Text = "No Records Found.";
                }
            }

            //Bind Pending,Approved and Rejected Tabs
            strQuery = "SELECT ProcessApprovalUsers.ID,ProcessFlowDetailsId,ApprovalGroupType,isnull(ApprovalGroupTYpeByID,''),isnull(WhereClause,''),srno FROM [ProcessApprovalUsers],[ProcessFlowDetails] where ProcessFlowDetailsID = [ProcessFlowDetails].ID";
            // Joins every rule with its step so column 5 carries the step's SrNo; the other
            // columns keep the same positions as in ReadProposalAccess.
            DataSet ds1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
            {
                // Column 5 is the step's SrNo, which the subqueries match against
                // AssetApprovalDetails.serialno.
                int iFlowSrNo = Convert.ToInt32(ds1.Tables[0].Rows[i][5].ToString());

                // Each branch builds two halves joined by union: master rows for proposals and
                // detail rows for decisions already recorded, both joined to puser so the stored
                // WHERE fragment can refer to Puser columns.
                if (ds1.Tables[0].Rows[i][2].ToString().ToUpper() == "SALESMAN")
                {
                    // Master half: proposals made by the session user, filtered further by the
                    // stored clause when there is one.
                    strQuery = "select AssetApprovalMaster.Id from AssetApprovalMaster,puser ";

                    if (!string.IsNullOrEmpty(ds1.Tables[0].Rows[i][4].ToString()))
                    {
                        strQuery += " where " + ds1.Tables[0].Rows[i][4] + " and Puser.UserId='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery = strQuery + " where UserId='" + Session["UserId"] + "'";
                    }

                    // Links each master row to its proposer in puser and keeps only master rows
                    // whose ProcessFlowDetailsId equals this step's SrNo value.
                    strQuery += " " + @" and AssetApprovalMaster.ProposerUserId  = puser.UserId  and ProcessFlowDetailsId in(" + iFlowSrNo + ")";

                    // Detail half: approval ids where the session user recorded a decision at this
                    // step's serial number.
                    strQuery += @" union select AssetApprovalDetails.ASSetApprovalId from AssetApprovalDetails,puser ";
                    if (!string.IsNullOrEmpty(ds1.Tables[0].Rows[i][4].ToString()))
                    {
                        strQuery += " where " + ds1.Tables[0].Rows[i][4] + " and Puser.UserId='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery = strQuery + " where AssetApprovalDetails.UserId='" + Session["UserId"] + "'";
                    }

                    // The serial number is an int from Convert.ToInt32, so it is appended without
                    // quotes.
                    strQuery += @"  and AssetApprovalDetails.UserID  = puser.UserId and serialno =" + iFlowSrNo;
                }
                else if (ds1.Tables[0].Rows[i][2].ToString().ToUpper() == "PARENT")
                {
                    // PARENT rules match the session user against the 15 characters starting at
                    // position 17 of parentIdList in Puser rather than against UserId.
                    strQuery = "select AssetApprovalMaster.Id from AssetApprovalMaster,puser ";

                    if (!string.IsNullOrEmpty(ds1.Tables[0].Rows[i][4].ToString()))
                    {
                        // The stored clause, when present, is combined with the parentIdList
                        // match.
                        strQuery += " where " + ds1.Tables[0].Rows[i][4] + " and substring(parentIdList,17,15)='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery = strQuery + " where substring(parentIdList,17,15)='" + Session["UserId"] + "'";
                    }

                    // The master half has no serial number filter, so every proposal whose
                    // proposer passes the parentIdList match is included.
                    strQuery += @"  and AssetApprovalMaster.ProposerUserId  = puser.UserId";

                    strQuery += @" union select AssetApprovalDetails.ASSetApprovalId from AssetApprovalDetails,puser ";
                    if (!string.IsNullOrEmpty(ds1.Tables[0].Rows[i][4].ToString()))
                    {
                        strQuery += " where " + ds1.Tables[0].Rows[i][4] + " and  substring(parentIdList,17,15)='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery = strQuery + " where substring(parentIdList,17,15)='" + Session["UserId"] + "'";
                    }

                    strQuery += @"  and AssetApprovalDetails.UserID  = puser.UserId and serialno =" + iFlowSrNo;
                }
                else if (ds1.Tables[0].Rows[i][2].ToString().ToUpper() == "USER")
                {
                    // USER rules always begin with WHERE; the optional stored clause is followed
                    // by AND so the id list check can come next.
                    strQuery = "select AssetApprovalMaster.Id from AssetApprovalMaster,puser where ";

                    if (!string.IsNullOrEmpty(ds1.Tables[0].Rows[i][4].ToString()))
                    {
                        strQuery += "  " + ds1.Tables[0].Rows[i][4] + " and ";
                    }

                    // The master half filters by the listed user ids and not by the session user,
                    // so it returns proposals made by any listed user.
                    strQuery += @"   Cast(puser.userid as int) in(" + ds1.Tables[0].Rows[i][3] + @") and AssetApprovalMaster.ProposerUserId  = puser.UserId  ";

                    strQuery += @" union select AssetApprovalDetails.ASSetApprovalId from AssetApprovalDetails,puser where ";
                    if (!string.IsNullOrEmpty(ds1.Tables[0].Rows[i][4].ToString()))
                    {
                        strQuery += "  " + ds1.Tables[0].Rows[i][4] + " and ";
                    }

                    strQuery += @"   Cast(puser.userid as int) in(" + ds1.Tables[0].Rows[i][3] + @")";
                    // Only the detail half also requires the session user, limiting it to
                    // decisions that user recorded at this step.
                    strQuery += @"  and AssetApprovalDetails.UserID  = puser.UserId  and Puser.UserId='" + Session["UserId"] + "' and serialno =" + iFlowSrNo;
                }

                // Each non-empty subquery is chained with union, so with rules A and B the text
                // becomes "A union B" and the final IN list covers both.
                if (strQuery != "")
                {
                    if (strMasterApprovalId == "")
                    {
                        strMasterApprovalId = strQuery;
                    }
                    else
                    {
                        strMasterApprovalId = strMasterApprovalId + " union " + strQuery;
                    }
                }
            }

            //final query for Approval Master records
            if (strMasterApprovalId != "")
            {
                // Wraps the union in one statement so each master row is loaded once even when
                // several rules return the same id.
                strMasterApprovalId = "select ID,ProposerRemarks as Name,IsApproved from AssetApprovalMaster where Id in(" + strMasterApprovalId + ")";
                dsFinal = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strMasterApprovalId);
            }

            //bind to tabs
            if (dsFinal.Tables.Count > 0 && dsFinal.Tables[0].Rows.Count > 0)
            {
                DataRow[] foundPendingRows;
                DataTable dtResultPending;
                // IsApproved is compared as text; pending covers 0 (not yet decided) and 3 (on
                // hold), so held proposals stay in the Pending tab.
                foundPendingRows = dsFinal.Tables[0].Select("IsApproved = '0' OR IsApproved = '3'");
                if (foundPendingRows.Length > 0)
                {
                    // CopyToDataTable throws on an empty array, which is why the length check
                    // comes first.
                    dtResultPending = foundPendingRows.CopyToDataTable();
                    if (dtResultPending.Rows.Count > 0)
                    {
                        lblPending.Text = "";
                        grdPending.DataSource = dtResultPending;
                        grdPending.DataBind();
                    }
                }
                else
                {
                    // Binding null clears rows left from an earlier binding in this view.
                    grdPending.DataSource = null;
                    grdPending.DataBind();
                    lblPending.Text = "No Records Found.";
                }

                DataRow[] foundApprovedRows;
                DataTable dtResultApproved;
                // Value 1 is written only when the last step approves, so this tab lists fully
                // approved proposals.
                foundApprovedRows = dsFinal.Tables[0].Select("IsApproved = '1'");
                if (foundApprovedRows.Length > 0)
                {
                    dtResultApproved = foundApprovedRows.CopyToDataTable();
                    if (dtResultApproved.Rows.Count > 0)
                    {
                        lblApproved.Text = "";
                        grdApproved.DataSource = dtResultApproved;
                        grdApproved.DataBind();
                    }
                }
                else
                {
                    grdApproved.DataSource = null;
                    grdApproved.DataBind();
                    lblApproved.Text = "No Records Found.";
                }

                DataRow[] foundRejectedRows;
                DataTable dtResultRejected;
                // Value 2 is written by a rejection at any step.
                foundRejectedRows = dsFinal.Tables[0].Select("IsApproved = '2'");
                if (foundRejectedRows.Length > 0)
                {
                    dtResultRejected = foundRejectedRows.CopyToDataTable();
                    if (dtResultRejected.Rows.Count > 0)
                    {
                        grdRejected.DataSource = dtResultRejected;
                        grdRejected.DataBind();
                        lblRejected.Text = "";
                    }
                }
                else
                {
                    grdRejected.DataSource = null;
                    grdRejected.DataBind();
                    lblRejected.Text = "No Records Found.";
                }
            }
            else
            {
                // lblProposed is overwritten here too, even if the Proposed grid was filled above.
                lblProposed.Text = "No Records Found.";
                lblPending.Text = "No Records Found.";
                lblApproved.Text = "No Records Found.";
                lblRejected.Text = "No Records Found.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalSystem page, LoadTabContainer function", ex.Message);
        }
    }

    protected void grdAssetApproval_RowDataBound(object sender, GridViewRowEventArgs e)
    {

    }

    protected void grdAssetApproval_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
    }

    protected void grDAttachment_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {

    }

    /// <summary>
    /// Handles the shared remark popup's button; ViewState key ModalPopupParentControl, set by
    /// lnkStatus_Click or lnkProposerRemarks_Click, tells which remark is edited. If neither
    /// handler ran first, ToString on the missing key throws.
    /// </summary>
    protected void Save(object sender, EventArgs e)
    {
        // GridViewRowIndex is stored by the same click handlers, so the row used here is the one
        // whose link opened the popup.
        string ParentModalControlID = this.ViewState["ModalPopupParentControl"].ToString();

        //Remark - Status
        if (ParentModalControlID == "lnkStatus")
        {
            // The button reads "Ok" when the popup was opened read-only; in that case nothing is
            // written.
            if (btnSave.Text.ToUpper() == "SAVE")
            {
                int iRowIndex = Convert.ToInt32(this.ViewState["GridViewRowIndex"].ToString());

                // The popup text is copied into the row's approver remark box, which the Approve,
                // Reject and Hold commands read later.
                TextBox txtApproverRemark = (TextBox)grdAssetApproval.Rows[iRowIndex].Cells[12].FindControl("txtApproverRemark");
                txtApproverRemark.Text = txtRemark.Text;

                ImageButton imgbtnApprove = (ImageButton)grdAssetApproval.Rows[iRowIndex].Cells[9].FindControl("imgbtnApprove");
                // A hidden Approve button means the row cannot be acted on now, so the remark is
                // saved to the existing detail row at once; while Approve is visible only the text
                // box is changed and nothing is written yet.
                if (imgbtnApprove.Visible == false)
                {
                    Label lblID = (Label)grdAssetApproval.Rows[iRowIndex].Cells[0].FindControl("lblID");
                    string strID = lblID.Text;
                    string strProcessFlowDetailsId = grdAssetApproval.Rows[iRowIndex].Cells[11].Text; ;

                    // The step id comes from cell 11's text, and single quotes in the remark are
                    // doubled so the text stays one SQL literal.
                    strQuery = "Update AssetApprovalDetails set Remarks='" + txtRemark.Text.Replace("'", "''") + "' where assetapprovalId='" + strID + "' and ProcessFlowDetailsID='" + strProcessFlowDetailsId + "'";

                    bool result = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    Label lblError = (Label)grdAssetApproval.Rows[iRowIndex].Cells[10].FindControl("lblError");
                    lblError.Text = "";
                    Label lblmsg = (Label)grdAssetApproval.Rows[iRowIndex].Cells[10].FindControl("lblMessage");
                    lblmsg.Text = "";
                    if (result)
                    {
                        lblmsg.Text = "Remark updated Successfully.";
                    }
                    else
                    {
                        lblError.Text = "Error while upadting Remark,please contact administrator.";
                    }
                }
            }
        }
        //Proposer Remarks
        else if (ParentModalControlID == "lnkProposerRemarks")
        {
            // Unlike the status branch this runs whatever the button says; in read-only mode
            // txtRemark already holds the shown text, so the same value is written back.
            int iRowIndex = Convert.ToInt32(this.ViewState["GridViewRowIndex"].ToString());

            TextBox txtPraposerRemark = (TextBox)grdAssetApproval.Rows[iRowIndex].Cells[6].FindControl("txtPraposerRemark");

            Label lblID = (Label)grdAssetApproval.Rows[iRowIndex].Cells[0].FindControl("lblID");
            string strID = lblID.Text;

            // Rewrites the proposal's own remark on its master row, found by the id in the row's
            // lblID label.
            strQuery = "Update AssetApprovalMaster set ProposerRemarks='" + txtRemark.Text.Replace("'", "''") + "' where ID='" + strID + "'";

            bool result = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            Label lblError = (Label)grdAssetApproval.Rows[iRowIndex].Cells[10].FindControl("lblError");
            lblError.Text = "";
            Label lblmsg = (Label)grdAssetApproval.Rows[iRowIndex].Cells[10].FindControl("lblMessage");
            lblmsg.Text = "";

            LinkButton lnkProposerRemarks = (LinkButton)grdAssetApproval.Rows[iRowIndex].Cells[5].FindControl("lnkProposerRemarks");
            // The row's text box and link text change only after the database write succeeds, so
            // the grid never shows a remark that was not stored.
            if (result)
            {
                txtPraposerRemark.Text = txtRemark.Text;
                lnkProposerRemarks.Text = txtRemark.Text;

                lblmsg.Text = "Remark updated Successfully.";
            }
            else
            {
                lblError.Text = "Error while upadting Remark,please contact administrator.";
            }
        }
    }

    // Folowing Function Set intial row
    private void SetInitialRow()
    {
        // Puts one blank row into grdAssetApproval so a new proposal can be entered. The columns
        // match the data names the grid binds in Praposed_Click, and the row carries the session
        // user's name as proposer.
        DataTable dt = new DataTable();
        DataRow dr = null;

        dt.Columns.Add(new DataColumn("ID", typeof(string)));
        dt.Columns.Add(new DataColumn("OutletId", typeof(string)));
        dt.Columns.Add(new DataColumn("Party", typeof(string)));
        dt.Columns.Add(new DataColumn("ProposerUserId", typeof(string)));
        dt.Columns.Add(new DataColumn("ProposerName", typeof(string)));
        dt.Columns.Add(new DataColumn("ProposedDate", typeof(string)));
        dt.Columns.Add(new DataColumn("ProposerRemarks", typeof(string)));
        dt.Columns.Add(new DataColumn("UserId", typeof(string)));
        dt.Columns.Add(new DataColumn("ApproverName", typeof(string)));
        dt.Columns.Add(new DataColumn("ApprovalDate", typeof(string)));
        dt.Columns.Add(new DataColumn("ApprovalStatus", typeof(string)));
        dt.Columns.Add(new DataColumn("Remarks", typeof(string)));
        dt.Columns.Add(new DataColumn("IsApproved", typeof(string)));
        dt.Columns.Add(new DataColumn("ProcessFlowDetailsID", typeof(string)));

        dr = dt.NewRow();
        dr["ID"] = "";
        dr["OutletId"] = "0";
        dr["ProposerUserId"] = "0";
        dr["ProposerName"] = Session["UserName"];
        dr["ProposedDate"] = "0";
        dr["ProposerRemarks"] = "";
        dr["UserId"] = "0";
        dr["ApproverName"] = "0";
        dr["ApprovalDate"] = "0";
        dr["ApprovalStatus"] = "0";
        dr["Remarks"] = "0";
        dr["IsApproved"] = "0";
        dr["ProcessFlowDetailsID"] = "";

        dt.Rows.Add(dr);
        // Kept in ViewState under the same key Praposed_Click uses for a loaded proposal.
        ViewState["CurrentTable"] = dt;
        grdAssetApproval.DataSource = dt;
        grdAssetApproval.DataBind();

        // A blank proposal has nothing to approve, reject or hold, so only the Save command stays
        // usable on this row.
        ImageButton imgbtnApprove = (ImageButton)grdAssetApproval.Rows[0].Cells[9].FindControl("imgbtnApprove");
        imgbtnApprove.Visible = false;
        ImageButton imgbtnReject = (ImageButton)grdAssetApproval.Rows[0].Cells[9].FindControl("imgbtnReject");
        imgbtnReject.Visible = false;
        ImageButton imgbtnHold = (ImageButton)grdAssetApproval.Rows[0].Cells[9].FindControl("imgbtnHold");
        imgbtnHold.Visible = false;

        // Shows the entry columns 2 and 6 and hides the history columns; Praposed_Click applies
        // the opposite pattern.
        grdAssetApproval.Columns[1].Visible = false;
        grdAssetApproval.Columns[3].Visible = false;
        grdAssetApproval.Columns[7].Visible = false;
        grdAssetApproval.Columns[8].Visible = false;
        grdAssetApproval.Columns[5].Visible = false;

        grdAssetApproval.Columns[2].Visible = true;
        grdAssetApproval.Columns[6].Visible = true;
    }

    /// <summary>
    /// Starts a new proposal by replacing whatever grdAssetApproval shows with the blank entry row.
    /// </summary>
    protected void btNewProcess_Click(object sender, EventArgs e)
    {
        SetInitialRow();
    }

    /// <summary>
    /// Dispatches the detail grid's commands: Save creates a proposal, Approve, Reject and Hold
    /// record a decision for the row's step, and Attachment opens the attachment popup.
    /// CommandArgument must be the row index. After any successful write the tabs are rebuilt and
    /// the detail grid is cleared.
    /// </summary>
    protected void grdAssetApproval_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        string strCurDate = string.Empty;
        bool result = false;
        if (e.CommandName != "")
        {
            // Every command expects CommandArgument to hold the row index; a non-numeric value
            // makes Convert.ToInt32 throw.
            int iRowIndex = Convert.ToInt32(e.CommandArgument.ToString());
            Label lblError = (Label)grdAssetApproval.Rows[iRowIndex].Cells[10].FindControl("lblError");
            lblError.Text = "";
            Label lblmsg = (Label)grdAssetApproval.Rows[iRowIndex].Cells[10].FindControl("lblMessage");
            lblmsg.Text = "";

            string strProcessFlowDetailsId = string.Empty;
            strProcessFlowMasterId = (string)this.ViewState["strProcessFlowMasterId"];

            //Default Remark
            string strRemark = string.Empty;

            if (e.CommandName == "Save")
            {
                // The hidden field holds the chosen outlet's customer id; an empty value stops the
                // save with a message.
                HiddenField hdfCustomerid = (HiddenField)grdAssetApproval.Rows[iRowIndex].Cells[6].FindControl("hdfCustomerid");
                if (hdfCustomerid.Value != "")
                {
                    //Get OutletId
                    string strOutletId = hdfCustomerid.Value;

                    //Get Remark
                    TextBox txtPraposerRemark = (TextBox)grdAssetApproval.Rows[iRowIndex].Cells[6].FindControl("txtPraposerRemark");
                    // Trimmed, so a remark of only spaces counts as missing.
                    strRemark = txtPraposerRemark.Text.Trim();
                    if (strRemark != "")
                    {
                        //get first step of the process flow
                        strQuery = "SELECT ID FROM [ProcessFlowDetails] where Processid='" + strProcessFlowMasterId + "' and SrNo=1";
                        // The new proposal starts at step SrNo 1 of the flow id restored from
                        // ViewState.
                        strProcessFlowDetailsId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        //------------AssetApprovalMaster-----
                        strQuery = "insert into AssetApprovalMaster(OutletId,ProcessFlowDetailsID,ProposerUserID,ProposedDate,ProposerRemarks,IsApproved,ApproverRemarks)";

                        // A new master row starts with IsApproved 0 and no approver remark; no
                        // detail row is written at proposal time.
                        strQuery = strQuery + " values('" + strOutletId.Replace("'", "''") + "','" + strProcessFlowDetailsId + "','" + Session["UserId"] + @"',getdate(),'" + strRemark.Replace("'", "''") + "','0','')";

                        result = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        if (result)
                        {
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "alert('Record updated Successfully.');", true);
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
                else
                {
                    lblError.Text = "Please select Outlet.";
                }
            }
            //Approve Click
            else if (e.CommandName == "Approve")
            {
                // Approve, Reject and Hold share one lookup: the master id from lblID, the step id
                // from cell 11 and that step's SrNo.
                Label lblAssetApprovalMasterId = (Label)grdAssetApproval.Rows[iRowIndex].Cells[0].FindControl("lblID");
                string strProcessFlowDetailId = grdAssetApproval.Rows[iRowIndex].Cells[11].Text;
                strQuery = "SELECT SrNo FROM [ProcessFlowDetails] where ID='" + strProcessFlowDetailId + "'";
                string strProcessFlowMasterSrNo = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                TextBox txtApproverRemark = (TextBox)grdAssetApproval.Rows[iRowIndex].Cells[6].FindControl("txtApproverRemark");
                string strApproverRemark = txtApproverRemark.Text.Trim();

                // The highest step number of process 1 is used to tell whether this approval
                // completes the flow.
                strQuery = "SELECT max(SrNo) FROM [ProcessFlowDetails]  where ProcessId=1";
                string strMaxSrNo = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (strApproverRemark.Trim() != "")
                {
                    // Starts true so that approvals at earlier steps skip the master update and go
                    // straight to the detail insert.
                    bool boolUpdateMaster = true;
                    //update Assetapprovalmasterserial to 1 means approved
                    if (strMaxSrNo == strProcessFlowMasterSrNo)
                    {
                        // Only the last step marks the master approved. Example: with steps 1 to
                        // 3, approving at SrNo 3 sets IsApproved 1, while approving at SrNo 2 only
                        // adds a detail row and leaves the proposal pending for step 3.
                        strQuery = "Update AssetApprovalMaster set IsApproved='1' ,ApproverRemarks='" + strApproverRemark.Replace("'", "''") + "' where ID='" + lblAssetApprovalMasterId.Text + "'";
                        boolUpdateMaster = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }

                    if (boolUpdateMaster)
                    {
                        //Then Insert into AssetApprovalDetails
                        strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";

                        // The detail row records step SrNo, approver, date, status 1 and the
                        // remark, with an empty attachment list that SaveAttachment may fill
                        // later.
                        strQuery += " values('" + lblAssetApprovalMasterId.Text + "','" + strProcessFlowMasterSrNo + "','" + Session["UserId"] + @"',getdate(),'1','" + strApproverRemark.Replace("'", "''") + "','','" + strProcessFlowDetailId + "')";

                        result = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        if (result)
                        {
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "alert('Record updated Successfully.');", true);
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
            //Reject Click
            else if (e.CommandName == "Reject")
            {
                Label lblAssetApprovalMasterId = (Label)grdAssetApproval.Rows[iRowIndex].Cells[0].FindControl("lblID");
                string strProcessFlowDetailId = grdAssetApproval.Rows[iRowIndex].Cells[11].Text;
                strQuery = "SELECT SrNo FROM [ProcessFlowDetails] where ID='" + strProcessFlowDetailId + "'";
                string strProcessFlowMasterSrNo = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                TextBox txtApproverRemark = (TextBox)grdAssetApproval.Rows[iRowIndex].Cells[6].FindControl("txtApproverRemark");
                string strApproverRemark = txtApproverRemark.Text.Trim();
                if (strApproverRemark.Trim() != "")
                {
                    //update Assetapprovalmasterserial to 2 means rejected
                    strQuery = "Update AssetApprovalMaster set IsApproved='2' ,ApproverRemarks='" + strApproverRemark.Replace("'", "''") + "' where ID='" + lblAssetApprovalMasterId.Text + "'";
                    // A rejection at any step marks the whole proposal as 2; the result of this
                    // update is not checked, so the message below reflects only the detail insert.
                    genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    //Then Insert into AssetApprovalDetails
                    strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";

                    strQuery += " values('" + lblAssetApprovalMasterId.Text + "','" + strProcessFlowMasterSrNo + "','" + Session["UserId"] + @"',getdate(),'2','" + strApproverRemark.Replace("'", "''") + "','','" + strProcessFlowDetailId + "')";

                    result = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    if (result)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "alert('Record updated Successfully.');", true);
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
            else if (e.CommandName == "Hold")
            {
                Label lblAssetApprovalMasterId = (Label)grdAssetApproval.Rows[iRowIndex].Cells[0].FindControl("lblID");
                string strProcessFlowDetailId = grdAssetApproval.Rows[iRowIndex].Cells[11].Text;
                strQuery = "SELECT SrNo FROM [ProcessFlowDetails] where ID='" + strProcessFlowDetailId + "'";
                string strProcessFlowMasterSrNo = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                TextBox txtApproverRemark = (TextBox)grdAssetApproval.Rows[iRowIndex].Cells[6].FindControl("txtApproverRemark");
                string strApproverRemark = txtApproverRemark.Text.Trim();
                if (strApproverRemark.Trim() != "")
                {
                    //update Assetapprovalmaster serial to 3 means on hold
                    strQuery = "Update AssetApprovalMaster set IsApproved='3' ,ApproverRemarks='" + strApproverRemark.Replace("'", "''") + "' where ID='" + lblAssetApprovalMasterId.Text + "'";
                    // On hold is value 3, which LoadTabContainer still shows in the Pending tab.
                    genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    //Then Insert into AssetApprovalDetails
                    strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";

                    strQuery += " values('" + lblAssetApprovalMasterId.Text + "','" + strProcessFlowMasterSrNo + "','" + Session["UserId"] + @"',getdate(),'3','" + strApproverRemark.Replace("'", "''") + "','','" + strProcessFlowDetailId + "')";

                    result = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    if (result)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "alert('Record updated Successfully.');", true);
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
            else if (e.CommandName == "Attachment")
            {
                // Opens the attachment popup for the row's step. Its master and step ids go into
                // ViewState for Upload, SaveAttachment and the delete command, and lblAccess,
                // filled by Praposed_Click, decides whether the popup can change anything.
                bool isSave = true;
                Label lblAssetApprovalMasterId = (Label)grdAssetApproval.Rows[iRowIndex].Cells[0].FindControl("lblID");
                string strProcessFlowDetailId = grdAssetApproval.Rows[iRowIndex].Cells[11].Text;
                this.ViewState["ProcessFlowDetailsID"] = strProcessFlowDetailId;
                this.ViewState["AssestApprovalID"] = lblAssetApprovalMasterId.Text;
                Label lblAccess = (Label)grdAssetApproval.Rows[iRowIndex].Cells[13].FindControl("lblAccess");

                // Without step access the button reads "Ok", which SaveAttachment treats as do
                // nothing, and BindAttachmentGrid hides the upload control.
                if (lblAccess.Text == "0")
                {
                    btnSaveAttchment.Text = "Ok";
                    isSave = false;
                }
                else
                {
                    btnSaveAttchment.Text = "Save";
                    isSave = true;
                }

                // Loads the step's stored attachment names and replaces the ViewState list, so
                // uploads from a previously opened row are not carried over.
                DataTable dtAttachment = BindAttachmentGrid(strProcessFlowDetailId, isSave);
                grDAttachment.DataSource = dtAttachment;
                grDAttachment.DataBind();

                AttachmentPopup.Show();
            }
            // result is set only by a successful proposal insert or decision insert, so attachment
            // commands and failed checks leave the tabs and the grid untouched.
            if (result)
            {
                LoadTabContainer();
                grdAssetApproval.DataSource = null;
                grdAssetApproval.DataBind();
            }
        }
    }

    protected void grdProposed_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (e.CommandName == "Praposed")
        {
            
        }
    }

    /// <summary>
    /// Opens a proposal picked in one of the tabs: loads its step history, appends a pending row
    /// for the next step when needed, fills in the display names and sets which actions each row
    /// allows. The link's CommandArgument is the master id.
    /// </summary>
    protected void Praposed_Click(object sender, EventArgs e)
    {
        string strArgValue = string.Empty;
        string strOutLetId = string.Empty;
        string strProposerId = string.Empty;
        string strApproverUserId = string.Empty;
        string strProposerName = string.Empty;
        string strApproverName = string.Empty;
        string strOutLetName = string.Empty;

        try
        {
            // Shows the history columns and hides the entry columns 2 and 6, the reverse of
            // SetInitialRow.
            grdAssetApproval.Columns[1].Visible = true;
            grdAssetApproval.Columns[3].Visible = true;
            grdAssetApproval.Columns[7].Visible = true;
            grdAssetApproval.Columns[8].Visible = true;
            grdAssetApproval.Columns[5].Visible = true;

            grdAssetApproval.Columns[2].Visible = false;
            grdAssetApproval.Columns[6].Visible = false;

            LinkButton lnkbtn = (LinkButton)sender;
            strArgValue = lnkbtn.CommandArgument;

            // The query yields one row per recorded decision joined to its step, ordered by SrNo;
            // outlet, proposer and approver names start empty and are filled in below.
            strQuery = "SELECT AssetApproval.ID,isnull(OutletId,'') as OutletId,'' as Party,isnull(ProposerUserId,'') as ProposerUserId,'' as ProposerName,ProposedDate,ProposerRemarks,isnull(AssetApproval.UserId,'') as UserId,'' as ApproverName,ApprovalDate,case ApprovalStatus when 0 then 'Pending' when  1 then 'Approved' when 2 then 'Rejected' when 3 then 'On Hold' end as ApprovalStatus,Remarks,IsApproved,ProcessFlowDetails.ID as ProcessFlowDetailsID,SrNo FROM ProcessFlowDetails  join ";
            // A master with no detail rows still produces one row through the left join, whose
            // ProcessFlowDetailsID defaults to 1 and status to 0, the case ApprovalStatus turns
            // into 'Pending'.
            strQuery = strQuery + @"(select AssetApprovalMaster.ID,isnull(AssetApprovalDetails.ProcessFlowDetailsID,'1') as ProcessFlowDetailsID,OutletId,ProposerUserId,ProposedDate,ProposerRemarks,AssetApprovalDetails.UserId,ApprovalDate,isnull(ApprovalStatus,'0') as ApprovalStatus,isnull(Remarks,'') as Remarks,IsApproved ";

            // The id is inserted without quotes, so CommandArgument must be a number.
            strQuery = strQuery + @"from AssetApprovalMaster left join AssetApprovalDetails on AssetApprovalMaster.ID = AssetApprovalDetails.AssetApprovalId where AssetApprovalMaster.ID=" + strArgValue + ") as AssetApproval ";
            strQuery = strQuery + @"on AssetApproval.ProcessFlowDetailsID = ProcessFlowDetails.ID order by SrNo";


            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            //now check user type as per process step
            int S = ds.Tables[0].Rows.Count - 1;

            //dynamic row insert based on click on alreay approved user

            string strFilter = "ProposerUserId='" + Session["UserId"] + "' or UserId ='" + Session["UserId"] + "'";
            // Finds rows where the session user is the proposer or already recorded a decision;
            // the last row, at index Rows.Count - 1, is the highest step. An empty result set
            // makes that index -1 and the exception is caught and logged.
            DataRow[] DR = ds.Tables[0].Select(strFilter);

            // Only users not yet in the history get a next-step row, so a proposer or earlier
            // approver sees the history unchanged.
            if (DR.Length == 0)
            {
                //SL 1 requester note insert manually not by userid
                if (ds.Tables[0].Rows[S]["UserId"].ToString() != "")
                {
                    // A last row with an approver means a decision was recorded at its step;
                    // rejected (2) and on-hold (3) proposals get no next row.
                    DataRow drInsert1 = ds.Tables[0].Rows[S];

                    if (drInsert1["IsApproved"].ToString() != "2" && drInsert1["IsApproved"].ToString() != "3")
                    {
                        //Get Data row
                        DataRow dr = ds.Tables[0].NewRow();

                        //set row as previous
                        for (int i = 0; i < drInsert1.ItemArray.Length; i++)
                        {
                            // Copies every column of the last row, so the new row keeps the master
                            // id, outlet, proposer and proposal fields.
                            dr[i] = drInsert1[i];
                        }

                        //then update ecstra columns
                        dr["UserId"] = Session["UserId"];
                        // The copied decision fields are reset so the row reads as a pending step
                        // for the session user.
                        dr["ApprovalDate"] = "";
                        dr["ApprovalStatus"] = "Pending";
                        dr["Remarks"] = "";
                        dr["IsApproved"] = "0";
                        // Example: when the last decision is at SrNo 2, the new row gets SrNo 3
                        // and the step id of the step numbered 3.
                        dr["SrNo"] = Convert.ToInt32(drInsert1["SrNo"].ToString()) + 1;

                        //set next process flow detail id as per SrNo value
                        strQuery = @"SELECT ID FROM [ProcessFlowDetails] where SrNo=" + (Convert.ToInt32(drInsert1["SrNo"].ToString()) + 1);
                        // The step id is looked up by SrNo alone, with no process filter.
                        string strProcessFlowDetailsId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        dr["ProcessFlowDetailsID"] = strProcessFlowDetailsId;

                        ds.Tables[0].Rows.Add(dr);
                    }
                }
                //then this time get proposer Id and insert into processflowdetails id in [AssetApprovalMaster]
                else if (ds.Tables[0].Rows[S]["UserId"].ToString() == "")
                {
                    // A last row with no approver is the placeholder for a proposal no one has
                    // acted on; it is re-pointed to step SrNo + 1, so a new proposal shows as
                    // pending at step 2.
                    strQuery = @"SELECT ID FROM [ProcessFlowDetails] where SrNo=" + (Convert.ToInt32(ds.Tables[0].Rows[S]["SrNo"].ToString()) + 1);
                    string strProcessFlowDetailsId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    ds.Tables[0].Rows[S]["ProcessFlowDetailsID"] = strProcessFlowDetailsId;

                }
            }

            // Each row costs up to three scalar queries to turn outlet, proposer and approver ids
            // into names.
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    //Get Text value from Id For Outlet
                    strOutLetId = ds.Tables[0].Rows[i]["OutletId"].ToString();
                    if (strOutLetId.Trim() != "")
                    {
                        strQuery = "select party from pcustomer where customerid='" + strOutLetId.Trim() + "'";
                        strOutLetName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        ds.Tables[0].Rows[i]["Party"] = strOutLetName;
                    }
                    //Get Name Value from Id For Proposer
                    strProposerId = ds.Tables[0].Rows[i]["ProposerUserId"].ToString();
                    if (strProposerId.Trim() != "")
                    {
                        strQuery = "select Name from Puser where UserId='" + strProposerId.Trim() + "'";
                        strProposerName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        ds.Tables[0].Rows[i]["ProposerName"] = strProposerName;
                    }
                    //Get Name Value from Id for approver
                    strApproverUserId = ds.Tables[0].Rows[i]["UserId"].ToString();
                    if (strApproverUserId.Trim() != "")
                    {
                        strQuery = "select Name from Puser where UserId='" + strApproverUserId.Trim() + "'";
                        strApproverName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        ds.Tables[0].Rows[i]["ApproverName"] = strApproverName;
                    }
                }

                // Kept in ViewState under the same key SetInitialRow uses.
                this.ViewState["CurrentTable"] = ds.Tables[0];

                grdAssetApproval.DataSource = ds.Tables[0];
                grdAssetApproval.DataBind();

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    //Assign Remarks value to textbox
                    ImageButton imgbtnSave = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnSave");
                    imgbtnSave.Visible = false;
                    TextBox txtApproverRemark1 = (TextBox)grdAssetApproval.Rows[i].Cells[12].FindControl("txtApproverRemark");
                    txtApproverRemark1.Text = ds.Tables[0].Rows[i]["Remarks"].ToString();

                    bool boolAccess = false;

                    // Access is checked per row against that row's step and the whole history
                    // table, which StepAccessUser needs for PARENT rules.
                    boolAccess = StepAccessUser(ds.Tables[0].Rows[i]["ProcessFlowDetailsID"].ToString(), ds.Tables[0].Rows[i]["ID"].ToString(), ds.Tables[0]);

                    if (boolAccess)
                    {
                        // lblAccess holds 1 or 0 for later postbacks; the Attachment command and
                        // lnkStatus_Click read it instead of checking access again.
                        Label lblAccess = (Label)grdAssetApproval.Rows[i].Cells[13].FindControl("lblAccess");
                        lblAccess.Text = "1";
                    }
                    else
                    {
                        Label lblAccess = (Label)grdAssetApproval.Rows[i].Cells[13].FindControl("lblAccess");
                        lblAccess.Text = "0";
                    }

                    // Action buttons stay visible only on a pending row the user has step access
                    // to, and the branch below also hides them when the user is the proposer.
                    if (ds.Tables[0].Rows[i]["ApprovalStatus"].ToString().ToUpper() != "PENDING" || !boolAccess)
                    {
                        ImageButton imgbtnApprove = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnApprove");
                        imgbtnApprove.Visible = false;
                        ImageButton imgbtnReject = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnReject");
                        imgbtnReject.Visible = false;
                        ImageButton imgbtnHold = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnHold");
                        imgbtnHold.Visible = false;
                    }
                    else
                    {
                        Label lblProposerUserId = (Label)grdAssetApproval.Rows[i].Cells[14].FindControl("lblProposerUserId");
                        if (lblProposerUserId.Text == Session["UserId"].ToString())
                        {
                            ImageButton imgbtnApprove = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnApprove");
                            imgbtnApprove.Visible = false;
                            ImageButton imgbtnReject = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnReject");
                            imgbtnReject.Visible = false;
                            ImageButton imgbtnHold = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnHold");
                            imgbtnHold.Visible = false;
                        }
                    }

                    grdAssetApproval.Columns[2].Visible = false;
                    grdAssetApproval.Columns[6].Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalSystem page, Praposed_Click function", ex.Message);
        }
    }

    /// <summary>
    /// Returns whether the session user passes the approver rule of the given step; the master id
    /// parameter is not read. Only the first rule row of the step is used, read by position and so
    /// relying on the table's column order matching the query in ReadProposalAccess. A step with no
    /// rule makes Rows[0] throw, which is logged and returns false; a group type outside the three
    /// handled leaves the id empty and also returns false.
    /// </summary>
    private bool StepAccessUser(string ProcessFlowDetailsId, string AssetApprovalMasterID, DataTable dtApprovalData)
    {
        bool Access = false;
        string strUserId = string.Empty;
        string strApprovalUserId = string.Empty;
        try
        {
            strQuery = "select * from ProcessApprovalUsers where ProcessFlowDetailsId ='" + ProcessFlowDetailsId + "'";
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            // Same rule as in ReadProposalAccess: the user must exist in Puser and satisfy the
            // stored clause when there is one.
            if (ds.Tables[0].Rows[0][2].ToString().ToUpper() == "SALESMAN")
            {
                strQuery = "select userid from Puser ";

                if (!string.IsNullOrEmpty(ds.Tables[0].Rows[0][4].ToString()))
                {
                    strQuery += " where " + ds.Tables[0].Rows[0][4] + " and Puser.UserId='" + Session["UserId"] + "'";
                }
                else
                {
                    strQuery = strQuery + " where UserId='" + Session["UserId"] + "'";
                }

                strUserId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            else if (ds.Tables[0].Rows[0][2].ToString().ToUpper() == "PARENT")
            {
                //get previous serialNo
                strQuery = "select SrNo - 1 from ProcessFlowDetails where ID='" + ProcessFlowDetailsId + "'";
                // PARENT rules look one step back to find who acted there.
                string strGetSrNo = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                //get previousprocessflowdetailsid
                strQuery = "select ID from ProcessFlowDetails where SrNo in('" + strGetSrNo + "')";

                //as per previous serial userid get parent userid
                if (strGetSrNo == "1")
                {
                    strApprovalUserId = dtApprovalData.Rows[0]["ProposerUserId"].ToString();
                }
                else
                {
                    DataRow[] drows = dtApprovalData.Select("SrNo = '" + strGetSrNo + "'");
                    if (drows.Length > 0)
                    {
                        strApprovalUserId = drows[0]["UserId"].ToString();
                    }
                }

                // Access is granted when that previous actor's parentIdList substring, at the same
                // positions used in LoadTabContainer, equals the session user id.
                strQuery = "select substring(parentIdList,17,15) from Puser where UserId='" + strApprovalUserId + "'" + @" and substring(parentIdList,17,15) = '" + Session["UserId"] + "'";

                strUserId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            else if (ds.Tables[0].Rows[0][2].ToString().ToUpper() == "USER")
            {
                // USER rules require the session user to be in the stored id list.
                strQuery = @"select userId from Puser where Cast(puser.userid as int) in(" + ds.Tables[0].Rows[0][3] + ") and UserId='" + Session["UserId"] + "'";

                strUserId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }

            if (strUserId != "")
            {
                Access = true;
            }
            else
            {
                Access = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalSystem page, StepAccessUser function", ex.Message);
        }
        return Access;
    }

    /// <summary>
    /// Opens the shared remark popup for a row's approver remark, in edit mode or read-only, and
    /// records which row and which link opened it for Save.
    /// </summary>
    protected void lnkStatus_Click(object sender, EventArgs e)
    {
        this.ViewState["ModalPopupParentControl"] = "lnkStatus";

        LinkButton lnkbtn = (sender as LinkButton);
        GridViewRow gvr = (GridViewRow)lnkbtn.NamingContainer;

        this.ViewState["GridViewRowIndex"] = gvr.RowIndex;

        Label lblAccess = (Label)grdAssetApproval.Rows[gvr.RowIndex].Cells[13].FindControl("lblAccess");
        Label lblProposerUserId = (Label)grdAssetApproval.Rows[gvr.RowIndex].Cells[14].FindControl("lblProposerUserId");

        // The proposer can never edit approver remarks on their own proposal, so the row's access
        // label is forced to 0 and the Attachment command also opens read-only for this row
        // afterwards.
        if (lblProposerUserId.Text == Session["UserId"].ToString())
        {
            lblAccess.Text = "0";
        }

        ImageButton imgbtnApprove = (ImageButton)grdAssetApproval.Rows[gvr.RowIndex].Cells[9].FindControl("imgbtnApprove");

        TextBox txtApproverRemark = (TextBox)grdAssetApproval.Rows[gvr.RowIndex].Cells[12].FindControl("txtApproverRemark");

        // Edit is offered while the row still has its action buttons, or when it has none but the
        // user has step access; only the no-buttons, no-access case becomes a read-only view.
        if (imgbtnApprove.Visible == false)
        {
            if (lblAccess.Text == "0")
            {
                // The label shows the text and the hidden text box still holds it, so Save in its
                // read-only branch has the same value.
                lblRemarkValue.Text = txtApproverRemark.Text;
                txtRemark.Text = txtApproverRemark.Text;

                txtRemark.Visible = false;
                btnSave.Text = "Ok";
            }
            else
            {
                lblRemarkValue.Text = "";
                txtRemark.Visible = true;
                txtRemark.Text = txtApproverRemark.Text;
                btnSave.Text = "Save";
            }
        }
        else
        {
            lblRemarkValue.Text = "";
            txtRemark.Visible = true;
            txtRemark.Text = txtApproverRemark.Text;
            btnSave.Text = "Save";
        }
        ModalPopup1.Show();
    }

    /// <summary>
    /// Opens the shared popup for the proposer remark; only the proposer may edit it, everyone else
    /// sees it read-only.
    /// </summary>
    protected void lnkProposerRemarks_Click(object sender, EventArgs e)
    {
        this.ViewState["ModalPopupParentControl"] = "lnkProposerRemarks";


        LinkButton lnkbtn = (sender as LinkButton);
        GridViewRow gvr = (GridViewRow)lnkbtn.NamingContainer;

        this.ViewState["GridViewRowIndex"] = gvr.RowIndex;

        TextBox txtPraposerRemark = (TextBox)grdAssetApproval.Rows[gvr.RowIndex].Cells[6].FindControl("txtPraposerRemark");

        Label lblProposerUserId = (Label)grdAssetApproval.Rows[gvr.RowIndex].Cells[14].FindControl("lblProposerUserId");

        if (lblProposerUserId.Text == Session["UserId"].ToString())
        {
            lblRemarkValue.Text = "";
            txtRemark.Visible = true;
            // The link text shows the current remark, so it seeds the edit box.
            txtRemark.Text = lnkbtn.Text;
            btnSave.Text = "Save";
        }
        else
        {
            lblRemarkValue.Text = lnkbtn.Text;
            txtRemark.Text = lnkbtn.Text;
            txtRemark.Visible = false;
            btnSave.Text = "Ok";
        }
        ModalPopup1.Show();
    }

    /// <summary>
    /// PreRender runs after every event handler, so the merge applies to whatever data the grid was
    /// last bound to in this request.
    /// </summary>
    protected void grdAssetApproval_PreRender(object sender, EventArgs e)
    {
        //========for Hiding Repeatible numbers======
        GridDecorator.MergeRows(grdAssetApproval);
    }

    /// <summary>
    /// Saves the picked file to the attachment folder read from the settings table and adds it to
    /// the popup list kept in ViewState. The database column is not changed here; the list is
    /// written only when SaveAttachment runs.
    /// </summary>
    protected void Upload(object sender, EventArgs e)
    {
        DataTable dtResult = new DataTable();
        string strProcessflowDetailId = string.Empty;
        string strAssetApprovalId = string.Empty;
        //get path for settings table
        strQuery = "select name from settings where id='AssetApprovalFilePath'";
        // The folder value is joined to the file name without a separator, so it must end with
        // one.
        string strPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        if (this.ViewState["ProcessFlowDetailsID"] != null)
        {
            strProcessflowDetailId = (string)this.ViewState["ProcessFlowDetailsID"];
        }
        if (this.ViewState["AssestApprovalID"] != null)
        {
            strAssetApprovalId = (string)this.ViewState["AssestApprovalID"];
        }

        string strFilename = System.IO.Path.GetFileName(fuAttachment.PostedFile.FileName);

        // The stored name is prefixed with the master and step ids, for example 15_4_quote.pdf;
        // with both ViewState keys missing it becomes __quote.pdf.
        strFilename = strAssetApprovalId + "_" + strProcessflowDetailId + "_" + strFilename;
        //Uploding FileUpload selected file to server location
        fuAttachment.PostedFile.SaveAs(strPath + strFilename);

        //Check if table already created
        if (this.ViewState["dtAttachement"] != null)
        {
            // Reuses the list BindAttachmentGrid created, so new uploads are added to the
            // attachments already stored for the step.
            dtResult = (DataTable)this.ViewState["dtAttachement"];
        }
        else
        {
            //if not created table, create table
            dtResult.Columns.Add("Path");
            dtResult.Columns.Add("Name");
        }
        // Rows hold the full path for Download_Click and the plain name that SaveAttachment writes
        // to the database.
        dtResult.Rows.Add(strPath + strFilename, strFilename);

        this.ViewState["dtAttachement"] = dtResult;

        grDAttachment.DataSource = dtResult;
        grDAttachment.DataBind();

        AttachmentPopup.Show();
    }

    /// <summary>
    /// Builds the attachment list for one step of the current proposal from AssetApprovalDetails
    /// and sets whether the popup allows uploading and removing. On an exception the log is written
    /// and the table built so far is returned, with the ViewState list left unchanged.
    /// </summary>
    private DataTable BindAttachmentGrid(string ProcessFlowDetailsId, bool isAccess)
    {
        DataTable dtResult = new DataTable();
        dtResult.Columns.Add("Path");
        dtResult.Columns.Add("Name");

        string strAttachment = string.Empty;
        string strAssetApprovalId = string.Empty;

        try
        {
            if (this.ViewState["AssestApprovalID"] != null)
            {
                strAssetApprovalId = (string)this.ViewState["AssestApprovalID"];
            }
            //get path for settings table
            strQuery = "select name from settings where id='AssetApprovalFilePath'";
            string strPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            DataSet ds;
            //Filling Attachment column in exisiting grid in ProcressFlowDetailsId new row
            strQuery = "select Attachment from AssetApprovalDetails where ProcessFlowDetailsID='" + ProcessFlowDetailsId + @"' and Attachment <> '' and AssetApprovalId ='" + strAssetApprovalId + "'";
            // Only detail rows with a non-empty Attachment for this master and step are read.
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        strAttachment = ds.Tables[0].Rows[i][0].ToString();

                        // The Attachment column holds names joined by commas, so
                        // "15_4_a.pdf,15_4_b.pdf" gives two rows.
                        string[] arrSplit = strAttachment.Split(',');

                        for (int j = 0; j < arrSplit.Length; j++)
                        {
                            // Each name gets the configured folder prepended, which is the form
                            // IsAttachmentFilePath accepts on download.
                            dtResult.Rows.Add(strPath + arrSplit[j], arrSplit[j]);
                        }
                    }
                }
            }

            // Without access the upload control and grid column 2 are hidden.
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
            // Replaces any list left from an earlier row, so Upload and the delete command start
            // from this step's stored attachments.
            this.ViewState["dtAttachement"] = dtResult;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalSystem page, BindAttachmentGrid function", ex.Message);
        }
        return dtResult;
    }

    /// <summary>
    /// Removes an attachment from the popup: deletes the file from disk, drops it from the
    /// ViewState list, rebinds the grid and writes the shorter list back through SaveAttachment.
    /// </summary>
    protected void grDAttachment_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        string strArgValue = string.Empty;
        DataTable dtResult = new DataTable();
        string strDeletevalue = string.Empty;

        if (e.CommandName != "")
        {
            // CommandArgument must hold the grid row index.
            int iRowIndex = Convert.ToInt32(e.CommandArgument.ToString());
            string strFile = string.Empty;

            if (e.CommandName == "Delete")
            {
                if (this.ViewState["dtAttachement"] != null)
                {
                    dtResult = (DataTable)this.ViewState["dtAttachement"];
                }

                // The label's text is matched against the Name column, not the Path column.
                Label lblPath = (Label)grDAttachment.Rows[iRowIndex].Cells[0].FindControl("lblPath");
                strFile = lblPath.Text.Trim();

                if (strFile != "")
                {
                    // Rows added with Rows.Add and not yet accepted are removed at once by Delete,
                    // so walking backwards keeps the remaining indexes valid.
                    for (int i = dtResult.Rows.Count - 1; i >= 0; i--)
                    {
                        DataRow dr = dtResult.Rows[i];
                        if (dr["Name"].ToString() == strFile)
                        {
                            strDeletevalue = dr["Path"].ToString();

                            if (strDeletevalue != "")
                            {
                                // The file goes from disk immediately, before the database list is
                                // updated.
                                File.Delete(@strDeletevalue);
                            }
                            dr.Delete();
                        }
                    }
                    // AcceptChanges removes rows that were only marked deleted, so the list stored
                    // in ViewState holds only what remains.
                    dtResult.AcceptChanges();

                    this.ViewState["dtAttachement"] = dtResult;
                }

                grDAttachment.DataSource = dtResult;
                grDAttachment.DataBind();

                // Called with null arguments because SaveAttachment reads only ViewState and the
                // button text; in read-only mode the button says Ok and nothing is written.
                SaveAttachment(null, null); //re-save attachment

                AttachmentPopup.Show();
            }
        }
    }
    /// <summary>
    /// Writes the current attachment names to the detail row of the stored master and step ids. It
    /// only updates: when that step has no detail row yet, no row changes.
    /// </summary>
    protected void SaveAttachment(object sender, EventArgs e)
    {
        DataTable dtResult = new DataTable();
        string strFilename = string.Empty;
        string strProcessFlowDetailId = string.Empty;
        string strAssetApprovalId = string.Empty;

        if (this.ViewState["ProcessFlowDetailsID"] != null)
        {
            strProcessFlowDetailId = (string)this.ViewState["ProcessFlowDetailsID"];
        }
        if (this.ViewState["AssestApprovalID"] != null)
        {
            strAssetApprovalId = (string)this.ViewState["AssestApprovalID"];
        }

        // Runs only when the button reads Save, which the Attachment command sets only for rows
        // with step access.
        if (btnSaveAttchment.Text.ToUpper() == "SAVE")
        {
            if (this.ViewState["dtAttachement"] != null)
            {
                dtResult = (DataTable)this.ViewState["dtAttachement"];
            }

            if (dtResult.Rows.Count > 0)
            {
                foreach (DataRow dr in dtResult.Rows)
                {
                    // Every name is prefixed with a comma and the first is cut below, so "a" and
                    // "b" give ",a,b" and then "a,b".
                    strFilename = strFilename + "," + Convert.ToString(dr["Name"]);
                }
                // Safe to cut one character because this branch only runs when at least one row
                // was added.
                strFilename = strFilename.Substring(1);
            }
            else
            {
                strFilename = "";
            }

            // An empty list writes an empty string, which BindAttachmentGrid then skips through
            // its Attachment <> '' filter.
            strQuery = "Update AssetApprovalDetails set Attachment='" + strFilename.Replace("'", "''") + "' where assetapprovalId='" + strAssetApprovalId + "' and ProcessFlowDetailsID='" + strProcessFlowDetailId + "'";

            bool result = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        }
    }

    /// <summary>
    /// Sends a stored attachment to the browser. CommandArgument holds the full path built by
    /// BindAttachmentGrid, and the file is sent only if that path is a plain file name inside the
    /// configured folder.
    /// </summary>
    protected void Download_Click(object sender, EventArgs e)
    {
        string filePath = (sender as LinkButton).CommandArgument;

        //get path for settings table
        strQuery = "select name from settings where id='AssetApprovalFilePath'";
        string strPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        // A path outside the folder ends the handler with no response change.
        if (!IsAttachmentFilePath(strPath, filePath))
        {
            return;
        }

        Response.ContentType = ContentType;
        // The attachment disposition makes the browser save the file under its stored name rather
        // than show it in the page.
        Response.AppendHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(filePath));
        Response.WriteFile(filePath);
        // Ends the response so no page markup follows the file bytes.
        Response.End();
    }

    //attachment paths are built as the settings folder followed by a plain file name
    private static bool IsAttachmentFilePath(string basePath, string filePath)
    {
        // Accepts only paths that are the configured folder followed by a plain file name. A null
        // folder counts as empty, so the whole path must then itself be a plain name.
        if (basePath == null)
        {
            basePath = string.Empty;
        }
        // The prefix test is ordinal and case-sensitive, so the path must start with the folder
        // text exactly as stored.
        if (string.IsNullOrEmpty(filePath) || !filePath.StartsWith(basePath, StringComparison.Ordinal))
        {
            return false;
        }
        // Example: folder D:\Files\ and path D:\Files\15_4_a.pdf leave 15_4_a.pdf.
        string name = filePath.Substring(basePath.Length);
        // Directory separators are among the invalid file name characters, so a remainder such as
        // ..\x or sub\a.pdf fails, and "." or ".." are rejected explicitly.
        return name.Length > 0 && name != "." && name != ".." && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
    }
}
