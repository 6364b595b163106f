/*
 * Runs an asset-proposal approval workflow on an ASP.NET Web Forms page: a user proposes an outlet
 * with a remark, and the steps configured in ProcessFlowDetails approve, reject or hold it in SrNo
 * order. On the first request Page_Load stores the process id, ReadProposalAccess decides from the
 * step-1 rules whether the user may propose, and LoadTabContainer fills the proposed, pending,
 * approved and rejected tabs with the proposals the user can reach. Clicking a proposal runs
 * Praposed_Click, which loads its step history into grdAssetApproval, may add a pending row for
 * the next step, and asks StepAccessUser whether each row's action buttons should show. Row
 * commands, the remark popup and the attachment popup then write AssetApprovalMaster and
 * AssetApprovalDetails through GenClass. Between postbacks, ViewState carries the row index, the
 * popup origin, the ids and the attachment list, because the page's fields start fresh on every
 * request.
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
using System.IO;
using System.Linq;
using AjaxControlToolkit;
public partial class AssetApprovalSystem : System.Web.UI.Page
{
    /// <summary>
    /// Builds the page's starting state. Order matters: ReadProposalAccess stores
    /// isPraposalAccessOn in ViewState, and LoadTabContainer reads that value back to decide
    /// whether to fill the proposed tab.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Set on every request, outside the IsPostBack check, so the file input's change event
        // stays wired to the client-side UploadFile script after each postback.
        fuAttachment.Attributes["onchange"] = "UploadFile(this)";
        // The database reads run only on the first request. Postbacks rely on the values kept in
        // ViewState and on the grids' own view state.
        if (!IsPostBack)
        {
            strQuery = "SELECT ID FROM [ProcessFlowMaster]";
            // ReturnScaler yields one value as a string. Here that is the ID from the first row
            // ProcessFlowMaster returns, used as the process id for the whole page.
            strProcessFlowMasterId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // Kept in ViewState because the field is reset on each request.
            // grdAssetApproval_RowCommand restores it before it inserts a new proposal.
            ViewState["strProcessFlowMasterId"] = strProcessFlowMasterId;
            ReadProposalAccess();
            LoadTabContainer();
        }
    }
    /// <summary>
    /// Helpers are created per request. genObj runs every SQL statement on the page, and exp writes
    /// every caught exception to the log.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Shared scratch buffer for SQL text. Every method overwrites it, including
    /// AttachmentFilePath, so a query must be used before another method that sets it is called.
    /// </summary>
    string strQuery = string.Empty;
    string strProcessFlowMasterId = string.Empty;
    /// <summary>
    /// Whether the current user passes the step-1 proposal rules. It is set by ReadProposalAccess
    /// and restored from ViewState by LoadTabContainer on later requests.
    /// </summary>
    private bool isPraposalAccessOn;

    /// <summary>
    /// Doubles each single quote so free text can sit inside a quoted SQL literal: "it's" becomes
    /// "it''s". A null input is passed through as null.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Maps a stored or posted name to its location on disk. The base folder is read from the
    /// settings row AssetApprovalFilePath, and any directory part of the argument is dropped. For
    /// example, "D:\old\12_5_a.pdf" becomes the folder text followed by "12_5_a.pdf".
    /// </summary>
    private string AttachmentFilePath(string fileName)
    {
        strQuery = "select name from settings where id='AssetApprovalFilePath'";
        string strFilePath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        // Plain string concatenation with no separator added, so the settings value has to end
        // with a path separator for the result to land inside the folder.
        return strFilePath + Path.GetFileName(fileName);
    }

    /// <summary>
    /// Decides whether the user may start proposals. Each rule row of step SrNo=1 becomes a query
    /// that returns the user's id only if the user satisfies that rule, and an empty result hides
    /// the New Process button and the first tab. Hiding is never undone within the request, so any
    /// failing row hides them. The flag, however, keeps the result of the last row, and with no
    /// rule rows the flag is not stored at all.
    /// </summary>
    private void ReadProposalAccess()
    {
        try
        {
            // Column positions used below are 0 ID, 1 ProcessFlowDetailsId, 2 ApprovalGroupType, 3
            // ApprovalGroupTYpeByID and 4 WhereClause. The isnull calls turn a NULL WhereClause or
            // id list into an empty string.
            strQuery = "SELECT ID,ProcessFlowDetailsId,ApprovalGroupType,isnull(ApprovalGroupTYpeByID,''),isnull(WhereClause,'')  FROM [ProcessApprovalUsers]  where ProcessFlowDetailsID in(SELECT ID FROM [ProcessFlowDetails] where SrNo=1)";
            DataSet dsProcessApprovalAccess = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            for (int row = 0; row < dsProcessApprovalAccess.Tables[0].Rows.Count; row++)
            {
                strQuery = string.Empty;
                // The group type is upper-cased before comparing, so "Salesman" and "SALESMAN"
                // take the same branch. Any type other than SALESMAN or USER leaves strQuery
                // empty, which counts as no access.
                if (dsProcessApprovalAccess.Tables[0].Rows[row][2].ToString().ToUpper() == "SALESMAN")
                {
                    strQuery = "select UserId from Puser ";
                    if (!string.IsNullOrEmpty(dsProcessApprovalAccess.Tables[0].Rows[row][4].ToString()))
                    {
                        // WhereClause holds a SQL condition stored with the rule and is pasted in
                        // as it is. For example, a clause "Active=1" gives "where Active=1 and
                        // UserId='<session user>'".
                        strQuery += " where " + dsProcessApprovalAccess.Tables[0].Rows[row][4] + " and UserId='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery += " where UserId='" + Session["UserId"] + "'";
                    }
                }
                else if (dsProcessApprovalAccess.Tables[0].Rows[row][2].ToString().ToUpper() == "USER")
                {
                    strQuery = "select UserId from Puser ";
                    if (!string.IsNullOrEmpty(dsProcessApprovalAccess.Tables[0].Rows[row][4].ToString()))
                    {
                        strQuery += " where " + dsProcessApprovalAccess.Tables[0].Rows[row][4] + " and UserId='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery += " where UserId='" + Session["UserId"] + "'";
                    }
                    if (dsProcessApprovalAccess.Tables[0].Rows[row][3] != null)
                    {
                        // ApprovalGroupTYpeByID holds a comma-separated id list that is pasted
                        // into an IN list: "4,7" gives "Cast(userid as int) in(4,7)". The cast
                        // makes the comparison numeric.
                        strQuery += " and Cast(userid as int) in(" + dsProcessApprovalAccess.Tables[0].Rows[row][3] + ") ";
                    }
                }

                // An empty query skips the database call and yields "", the same result as a query
                // that matched no user.
                string vQry = strQuery == "" ? "" : genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (vQry == "")
                {
                    btNewProcess.Visible = false;
                    TabApproval.Tabs[0].Visible = false;
                    isPraposalAccessOn = false;
                }
                else
                {
                    isPraposalAccessOn = true;
                }
                // Rewritten on each loop pass, so after the loop ViewState holds the last rule
                // row's outcome.
                ViewState["isPraposalAccessOn"] = isPraposalAccessOn;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalSystem page, ReadProposalAccess function", ex.Message);
        }
    }

    /// <summary>
    /// Fills the tab grids. The proposed tab lists the user's own proposals, but only when proposal
    /// access is on. For the other tabs, one id query per ProcessApprovalUsers rule is joined with
    /// UNION, the matching AssetApprovalMaster rows are loaded, and the rows are split by
    /// IsApproved. Pending takes 0 or 3, approved takes 1, and rejected takes 2. Any exception is
    /// logged and stops the remaining binding.
    /// </summary>
    private void LoadTabContainer()
    {
        DataSet ds = new DataSet();
        string strQuery1 = string.Empty;
        try
        {

            // Read back from ViewState because this method also runs after a successful row
            // command, when ReadProposalAccess is not run again.
            if (ViewState["isPraposalAccessOn"] != null)
            {
                isPraposalAccessOn = Convert.ToBoolean(ViewState["isPraposalAccessOn"]);
            }
            else
            {
                isPraposalAccessOn = false;
            }
            if (isPraposalAccessOn)
            {
                // Rows are aliased to ID, Name and IsApproved, so every tab grid binds the same
                // three columns, with the proposer's remark shown as the name.
                strQuery = "select ID,ProposerRemarks as Name,IsApproved from AssetApprovalMaster where ProposerUserId='" + Session["UserId"] + "'";

                DataSet ds1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                if (ds1.Tables[0].Rows.Count > 0)
                {
                    grdProposed.DataSource = ds1;
                    grdProposed.DataBind();
                    lblProposed.Text = "";
                }
                else
                {
                    lblProposed.Text = "No Records Found.";
                }
            }

            // Joins each rule to its step, so column 5 carries that step's srno, which the queries
            // below use as the step number.
            strQuery = "SELECT ProcessApprovalUsers.ID,ProcessFlowDetailsId,ApprovalGroupType,isnull(ApprovalGroupTYpeByID,''),isnull(WhereClause,''),srno FROM [ProcessApprovalUsers],[ProcessFlowDetails] where ProcessFlowDetailsID = [ProcessFlowDetails].ID";
            DataSet dsProcessApprovalAccess = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            for (int row = 0; row < dsProcessApprovalAccess.Tables[0].Rows.Count; row++)
            {
                // The step number is parsed as an int and concatenated as a bare number.
                // Non-numeric text throws, and the outer catch logs it.
                int SerialNo = Convert.ToInt32(dsProcessApprovalAccess.Tables[0].Rows[row][5].ToString());
                // For a SALESMAN rule, the first select takes masters proposed by the session user
                // (filtered by the rule's WhereClause) whose ProcessFlowDetailsId matches this
                // srno. The second takes masters where the session user has a detail row at
                // serialno equal to this srno.
                if (dsProcessApprovalAccess.Tables[0].Rows[row][2].ToString().ToUpper() == "SALESMAN")
                {
                    strQuery = "select AssetApprovalMaster.Id from AssetApprovalMaster,puser ";
                    if (!string.IsNullOrEmpty(dsProcessApprovalAccess.Tables[0].Rows[row][4].ToString()))
                    {
                        strQuery += " where " + dsProcessApprovalAccess.Tables[0].Rows[row][4] + " and Puser.UserId='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery += " where UserId='" + Session["UserId"] + "'";
                    }
                    // Joins master to Puser on the proposer's id, so the WhereClause can test the
                    // proposer's Puser columns.
                    strQuery += "  and AssetApprovalMaster.ProposerUserId  = puser.UserId  and ProcessFlowDetailsId in(" + SerialNo + ")";
                    strQuery += " union select AssetApprovalDetails.ASSetApprovalId from AssetApprovalDetails,puser ";
                    if (!string.IsNullOrEmpty(dsProcessApprovalAccess.Tables[0].Rows[row][4].ToString()))
                    {
                        strQuery += " where " + dsProcessApprovalAccess.Tables[0].Rows[row][4] + " and Puser.UserId='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery += " where AssetApprovalDetails.UserId='" + Session["UserId"] + "'";
                    }
                    strQuery += "  and AssetApprovalDetails.UserID  = puser.UserId and serialno =" + SerialNo;

                }
                else if (dsProcessApprovalAccess.Tables[0].Rows[row][2].ToString().ToUpper() == "PARENT")
                {
                    // For a PARENT rule, a row matches when characters 17 to 31 of the user's
                    // parentIdList (SQL substring is 1-based, start 17, length 15) equal the
                    // session user id. This is checked against the proposer in the first select
                    // and against the detail row's user in the second.
                    strQuery = "select AssetApprovalMaster.Id from AssetApprovalMaster,puser ";
                    if (!string.IsNullOrEmpty(dsProcessApprovalAccess.Tables[0].Rows[row][4].ToString()))
                    {
                        strQuery += " where " + dsProcessApprovalAccess.Tables[0].Rows[row][4] + " and substring(parentIdList,17,15)='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery += " where substring(parentIdList,17,15)='" + Session["UserId"] + "'";
                    }
                    strQuery += "  and AssetApprovalMaster.ProposerUserId  = puser.UserId";
                    strQuery += " union select AssetApprovalDetails.ASSetApprovalId from AssetApprovalDetails,puser ";
                    if (!string.IsNullOrEmpty(dsProcessApprovalAccess.Tables[0].Rows[row][4].ToString()))
                    {
                        strQuery += " where " + dsProcessApprovalAccess.Tables[0].Rows[row][4] + " and  substring(parentIdList,17,15)='" + Session["UserId"] + "'";
                    }
                    else
                    {
                        strQuery += " where substring(parentIdList,17,15)='" + Session["UserId"] + "'";
                    }
                    strQuery += "  and AssetApprovalDetails.UserID  = puser.UserId and serialno =" + SerialNo;
                }
                else if (dsProcessApprovalAccess.Tables[0].Rows[row][2].ToString().ToUpper() == "USER")
                {
                    // For a USER rule, both selects keep only Puser rows whose numeric id is in
                    // the rule's list. Only the details half also requires that row to be the
                    // session user.
                    strQuery = "select AssetApprovalMaster.Id from AssetApprovalMaster,puser where ";
                    if (!string.IsNullOrEmpty(dsProcessApprovalAccess.Tables[0].Rows[row][4].ToString()))
                    {
                        strQuery += "  " + dsProcessApprovalAccess.Tables[0].Rows[row][4] + " and ";
                    }
                    strQuery += "   Cast(puser.userid as int) in(" + dsProcessApprovalAccess.Tables[0].Rows[row][3] + ") and AssetApprovalMaster.ProposerUserId  = puser.UserId  ";
                    strQuery += " union select AssetApprovalDetails.ASSetApprovalId from AssetApprovalDetails,puser where ";
                    if (!string.IsNullOrEmpty(dsProcessApprovalAccess.Tables[0].Rows[row][4].ToString()))
                    {
                        strQuery += "  " + dsProcessApprovalAccess.Tables[0].Rows[row][4] + " and ";
                    }
                    strQuery += "   Cast(puser.userid as int) in(" + dsProcessApprovalAccess.Tables[0].Rows[row][3] + ")  and AssetApprovalDetails.UserID  = puser.UserId  and Puser.UserId='" + Session["UserId"] + "' and serialno =" + SerialNo;

                }
                // Accumulates the per-rule queries: the first sets strQuery1 to q1, and the second
                // turns it into "q1 union q2". UNION also removes duplicate ids.
                if (strQuery != "")
                {
                    if (strQuery1 == "")
                    {
                        strQuery1 = strQuery;
                    }
                    else
                        strQuery1 = strQuery1 + " union " + strQuery;
                }
            }

            if (strQuery1 != "")
            {
                // Wraps the union as a subquery in an IN list, so each master appears at most
                // once, whatever number of rules matched it.
                strQuery1 = "select ID,ProposerRemarks as Name,IsApproved from AssetApprovalMaster where Id in(" + strQuery1 + ")";
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery1);
            }


            if (ds.Tables[0].Rows.Count > 0)
            {

                // DataTable.Select filters in memory, comparing IsApproved with the quoted codes.
                // On-hold records (3) are listed with pending ones (0).
                var dr = ds.Tables[0].Select("IsApproved = '0' OR IsApproved = '3'");
                // This guard is needed because CopyToDataTable throws when given no rows.
                if (dr.Length > 0)
                {
                    DataTable dtPendingAssets = dr.CopyToDataTable();
                    if (dtPendingAssets.Rows.Count > 0)
                    {
                        lblPending.Text = "";
                        grdPending.DataSource = dtPendingAssets;
                        grdPending.DataBind();
                    }
                }
                else
                {
                    // Binding null clears rows left from an earlier load before the label reports
                    // no records.
                    grdPending.DataSource = null;
                    grdPending.DataBind();
                    lblPending.Text = "No Records Found.";
                }

                var dr1 = ds.Tables[0].Select("IsApproved = '1'");
                if (dr1.Length > 0)
                {
                    DataTable dtApprovedAssets = dr1.CopyToDataTable();
                    if (dtApprovedAssets.Rows.Count > 0)
                    {
                        lblApproved.Text = "";
                        grdApproved.DataSource = dtApprovedAssets;
                        grdApproved.DataBind();
                    }
                }
                else
                {
                    grdApproved.DataSource = null;
                    grdApproved.DataBind();
                    lblApproved.Text = "No Records Found.";
                }

                var dr2 = ds.Tables[0].Select("IsApproved = '2'");
                if (dr2.Length > 0)
                {
                    DataTable dtRejectedAssets = dr2.CopyToDataTable();
                    if (dtRejectedAssets.Rows.Count > 0)
                    {
                        grdRejected.DataSource = dtRejectedAssets;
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
                // When nothing is visible to the user, each of the four tab labels is set to the
                // empty message.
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
    /// Handles the remark popup's button. ViewState["ModalPopupParentControl"] and
    /// ViewState["GridViewRowIndex"] must already have been set by lnkStatus_Click or
    /// lnkProposerRemarks_Click, because the casts below throw if the keys are missing.
    /// </summary>
    protected void Save(object sender, EventArgs e)
    {
        string strParentControl = ViewState["ModalPopupParentControl"].ToString();

        if (strParentControl == "lnkStatus")
        {
            // Writes only when the popup was opened in edit mode. lnkStatus_Click sets the button
            // to "Ok" for read-only viewing.
            if (btnSave.Text.ToUpper() == "SAVE")
            {
                int index = Convert.ToInt32(ViewState["GridViewRowIndex"].ToString());
                // FindControl searches inside the given cell for the template control. Cell 12
                // holds the approver remark box, which gets the popup text either way.
                TextBox txtAddress = (TextBox)grdAssetApproval.Rows[index].Cells[12].FindControl("txtApproverRemark");
                txtAddress.Text = txtRemark.Text;
                ImageButton imgbtnApprove = (ImageButton)grdAssetApproval.Rows[index].Cells[9].FindControl("imgbtnApprove");
                // When Approve is still visible, the step has not been acted on, so the remark
                // stays only in the row's text box for the Approve, Reject or Hold command to
                // send. Only when Approve is hidden is the remark of an existing detail row
                // updated at once.
                if (!imgbtnApprove.Visible)
                {
                    Label lblID = (Label)grdAssetApproval.Rows[index].Cells[0].FindControl("lblID");
                    string AssetApprovalID = lblID.Text;
                    // Cell 11 is a bound field whose text is the row's ProcessFlowDetailsID.
                    // Together with the master id, it picks the detail row to update.
                    string processFlowDetailsId = grdAssetApproval.Rows[index].Cells[11].Text;
                    strQuery = "Update AssetApprovalDetails set Remarks='" + SqlEscape(txtRemark.Text) + "' where assetapprovalId='" + AssetApprovalID + "' and ProcessFlowDetailsID='" + processFlowDetailsId + "'";
                    bool saveRecord = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    Label lblError = (Label)grdAssetApproval.Rows[index].Cells[10].FindControl("lblError");
                    lblError.Text = "";
                    Label lblMessage = (Label)grdAssetApproval.Rows[index].Cells[10].FindControl("lblMessage");
                    lblMessage.Text = "";
                    if (saveRecord)
                    {
                        lblMessage.Text = "Remark updated Successfully.";
                    }
                    else
                    {
                        lblError.Text = "Error while upadting Remark,please contact administrator.";
                    }
                }
            }
        }
        else if (strParentControl == "lnkProposerRemarks")
        {
            // Editing the proposer remark updates the master row and then mirrors the new text
            // into the row's text box and into the link that opened the popup.
            int index = Convert.ToInt32(ViewState["GridViewRowIndex"].ToString());
            TextBox txtAddress = (TextBox)grdAssetApproval.Rows[index].Cells[6].FindControl("txtPraposerRemark");

            Label lblID = (Label)grdAssetApproval.Rows[index].Cells[0].FindControl("lblID");
            string AssetApprovalID = lblID.Text;
            strQuery = "Update AssetApprovalMaster set ProposerRemarks='" + SqlEscape(txtRemark.Text) + "' where ID='" + AssetApprovalID + "'";
            bool saveRecord = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            Label lblError = (Label)grdAssetApproval.Rows[index].Cells[10].FindControl("lblError");
            lblError.Text = "";
            Label lblMessage = (Label)grdAssetApproval.Rows[index].Cells[10].FindControl("lblMessage");
            lblMessage.Text = "";
            LinkButton lnkProposerRemarks = (LinkButton)grdAssetApproval.Rows[index].Cells[5].FindControl("lnkProposerRemarks");
            // The row's text box and link are updated only after the database write succeeds, so
            // on failure the grid keeps the old text.
            if (saveRecord)
            {
                txtAddress.Text = txtRemark.Text;
                lnkProposerRemarks.Text = txtRemark.Text;
                lblMessage.Text = "Remark updated Successfully.";
            }
            else
            {
                lblError.Text = "Error while upadting Remark,please contact administrator.";
            }

        }
    }

    /// <summary>
    /// Prepares grdAssetApproval for entering a new proposal. It binds a one-row table with the
    /// same columns Praposed_Click produces, filled with placeholders and the session user's name.
    /// It then hides the action buttons and switches the column layout to the opposite of
    /// Praposed_Click.
    /// </summary>
    private void SetInitialRow()
    {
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
        // Placeholders keep every bound column non-null. ID and ProcessFlowDetailsID are left
        // empty because nothing exists in the database yet.
        dr = dt.NewRow();
        dr["ID"] = "";
        dr["OutletId"] = "0";
        dr["ProposerUserId"] = "0";
        // A hard cast that yields null if no UserName is in the session. Other session values are
        // read the same way.
        dr["ProposerName"] = (string)Session["UserName"];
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

        // Kept in ViewState under the same key Praposed_Click uses for the loaded history.
        ViewState["CurrentTable"] = dt;
        grdAssetApproval.DataSource = dt;
        grdAssetApproval.DataBind();
        // Rows[0] exists because exactly one row was just bound, and cell 9 holds the row's action
        // buttons.
        ImageButton imgbtnApprove = (ImageButton)grdAssetApproval.Rows[0].Cells[9].FindControl("imgbtnApprove");
        imgbtnApprove.Visible = false;
        ImageButton imgbtnReject = (ImageButton)grdAssetApproval.Rows[0].Cells[9].FindControl("imgbtnReject");
        imgbtnReject.Visible = false;
        ImageButton imgbtnHold = (ImageButton)grdAssetApproval.Rows[0].Cells[9].FindControl("imgbtnHold");
        imgbtnHold.Visible = false;
        // Columns 2 and 6 are shown for entry (cell 6 holds the outlet hidden field and the
        // proposer remark box). Columns 1, 3, 5, 7 and 8 are hidden.
        grdAssetApproval.Columns[1].Visible = false;
        grdAssetApproval.Columns[3].Visible = false;
        grdAssetApproval.Columns[7].Visible = false;
        grdAssetApproval.Columns[8].Visible = false;
        grdAssetApproval.Columns[5].Visible = false;
        grdAssetApproval.Columns[2].Visible = true;
        grdAssetApproval.Columns[6].Visible = true;


    }

    /// <summary>
    /// Starts a new proposal entry. The button is hidden by ReadProposalAccess for users who fail
    /// the step-1 rules.
    /// </summary>
    protected void btNewProcess_Click(object sender, EventArgs e)
    {
        SetInitialRow();
    }
    /// <summary>
    /// Handles the row buttons of grdAssetApproval. CommandArgument is the row index. Save inserts
    /// a new master at step 1. Approve, Reject and Hold each add a detail row for the current step
    /// and set the master status where needed. Attachment opens the attachment popup. A successful
    /// write refreshes the tabs and empties the grid.
    /// </summary>
    protected void grdAssetApproval_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        bool flag = false;
        // Commands with an empty name are ignored. Any other name must carry a numeric
        // CommandArgument, or Convert.ToInt32 throws.
        if (e.CommandName != "")
        {
            int index = Convert.ToInt32(e.CommandArgument.ToString());
            #region
            Label lblError = (Label)grdAssetApproval.Rows[index].Cells[10].FindControl("lblError");
            lblError.Text = "";
            Label lblMessage = (Label)grdAssetApproval.Rows[index].Cells[10].FindControl("lblMessage");
            lblMessage.Text = "";
            #endregion
            string strUserAdmin = string.Empty;
            // The field starts empty on each request, so the process id saved on the first load is
            // restored here.
            strProcessFlowMasterId = (string)ViewState["strProcessFlowMasterId"];
            string strReamrks = string.Empty;
            if (e.CommandName == "Save")
            {
                string strOutletId = string.Empty;

                #region

                // The outlet comes from a hidden field in cell 6. Without an outlet, or without a
                // remark, nothing is written and the row shows a validation message.
                HiddenField hdfCustomerid = (HiddenField)grdAssetApproval.Rows[index].Cells[6].FindControl("hdfCustomerid");
                if (hdfCustomerid.Value != "")
                {
                    strOutletId = hdfCustomerid.Value;
                    TextBox txtPraposerRemark = (TextBox)grdAssetApproval.Rows[index].Cells[6].FindControl("txtPraposerRemark");
                    strReamrks = txtPraposerRemark.Text.Trim();
                    if (strReamrks != "")
                    {
                        // Finds the ID of step SrNo=1 for this process, so a new master starts at
                        // the first step with IsApproved '0' (pending).
                        strQuery = "SELECT ID FROM [ProcessFlowDetails] where Processid='" + strProcessFlowMasterId + "' and SrNo=1";
                        strUserAdmin = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        strQuery = "insert into AssetApprovalMaster(OutletId,ProcessFlowDetailsID,ProposerUserID,ProposedDate,ProposerRemarks,IsApproved,ApproverRemarks)";
                        // The database supplies ProposedDate through getdate(). The proposer is
                        // the session user, and the approver remark starts empty.
                        strQuery += " values('" + SqlEscape(strOutletId) + "','" + strUserAdmin + "','" + Session["UserId"] + "',getdate(),'" + SqlEscape(strReamrks) + "','0','')";
                        flag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (flag)
                        {
                            lblMessage.Text = "Record updated Successfully.";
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
                #endregion
            }
            else if (e.CommandName == "Approve")
            {
                string vQry1 = string.Empty;
                Label lblID = (Label)grdAssetApproval.Rows[index].Cells[0].FindControl("lblID");

                string processFlowDetailsId = grdAssetApproval.Rows[index].Cells[11].Text; //ProcessFlowDetailsid of current row

                // Turns the row's step ID into its SrNo, which is written as the detail's SerialNo
                // and compared with the last step number.
                strQuery = "SELECT SrNo FROM [ProcessFlowDetails] where ID='" + processFlowDetailsId + "'";
                string currentProcessSrno = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                TextBox txtApproverRemark = (TextBox)grdAssetApproval.Rows[index].Cells[6].FindControl("txtApproverRemark");

                string strApproverRemark = txtApproverRemark.Text.Trim();

                // The highest step number of process 1. It marks the final step, whose approval
                // completes the whole proposal.
                strQuery = "SELECT max(SrNo) FROM [ProcessFlowDetails]  where ProcessId=1";
                vQry1 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // A remark is required for every approval decision. Without one, nothing is
                // written.
                if (strApproverRemark.Trim() != "")
                {
                    // Starts true, so a step that is not the last skips the master update and goes
                    // straight to inserting its detail row.
                    bool flag1 = true;
                    // Compares as strings. For example, with steps 1 to 3, approving the row at
                    // step 3 sets the master to '1' and also inserts the detail. Approving at step
                    // 2 only inserts a detail with status 1.
                    if (vQry1 == currentProcessSrno)
                    {
                        strQuery = "Update AssetApprovalMaster set IsApproved='1' ,ApproverRemarks='" + SqlEscape(strApproverRemark) + "' where ID='" + lblID.Text + "'";
                        flag1 = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }
                    if (flag1)
                    {
                        strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";
                        // The detail row records who decided, when, with which status code (1
                        // here), the remark, an empty attachment list and the step ID.
                        strQuery += " values('" + lblID.Text + "','" + currentProcessSrno + "','" + Session["UserId"] + "',getdate(),'1','" + SqlEscape(strApproverRemark) + "','','" + processFlowDetailsId + "')";
                        flag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (flag)
                        {
                            lblMessage.Text = "Record updated Successfully.";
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
            else if (e.CommandName == "Reject")
            {
                Label lblID = (Label)grdAssetApproval.Rows[index].Cells[0].FindControl("lblID");

                string processFlowDetailsId = grdAssetApproval.Rows[index].Cells[11].Text; //ProcessFlowDetailsid of current row
                strQuery = "SELECT SrNo FROM [ProcessFlowDetails] where ID='" + processFlowDetailsId + "'";
                string currentProcessSrno = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                TextBox txtApproverRemark = (TextBox)grdAssetApproval.Rows[index].Cells[6].FindControl("txtApproverRemark");

                string strApproverRemark = txtApproverRemark.Text.Trim();


                if (strApproverRemark.Trim() != "")
                {
                    // Reject sets the master to '2' at any step and then logs a detail with status
                    // 2. Only the detail insert's result decides the message and whether the grid
                    // is refreshed.
                    strQuery = "Update AssetApprovalMaster set IsApproved='2' ,ApproverRemarks='" + SqlEscape(strApproverRemark) + "' where ID='" + lblID.Text + "'";
                    genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";
                    strQuery += " values('" + lblID.Text + "','" + currentProcessSrno + "','" + Session["UserId"] + "',getdate(),'2','" + SqlEscape(strApproverRemark) + "','','" + processFlowDetailsId + "')";
                    flag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (flag)
                    {
                        lblMessage.Text = "Record updated Successfully.";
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
                Label lblID = (Label)grdAssetApproval.Rows[index].Cells[0].FindControl("lblID");

                string processFlowDetailsId = grdAssetApproval.Rows[index].Cells[11].Text; //ProcessFlowDetailsid of current row

                strQuery = "SELECT SrNo FROM [ProcessFlowDetails] where ID='" + processFlowDetailsId + "'";
                string currentProcessSrno = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                TextBox txtApproverRemark = (TextBox)grdAssetApproval.Rows[index].Cells[6].FindControl("txtApproverRemark");
                string strApproverRemark = txtApproverRemark.Text.Trim();

                if (strApproverRemark.Trim() != "")
                {
                    // Hold does the same as Reject with code '3'. LoadTabContainer then lists the
                    // record among the pending ones.
                    strQuery = "Update AssetApprovalMaster set IsApproved='3' ,ApproverRemarks='" + SqlEscape(strApproverRemark) + "' where ID='" + lblID.Text + "'";
                    genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);


                    strQuery = "insert into AssetApprovalDetails(AssetApprovalId,SerialNo,UserId,ApprovalDate,ApprovalStatus,Remarks,Attachment,ProcessFlowDetailsID)";
                    strQuery += " values('" + lblID.Text + "','" + currentProcessSrno + "','" + Session["UserId"] + "',getdate(),'3','" + SqlEscape(strApproverRemark) + "','','" + processFlowDetailsId + "')";
                    flag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (flag)
                    {
                        lblMessage.Text = "Record updated Successfully.";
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
                // Remembers which master and step the attachment popup belongs to. Upload,
                // BindAttachmentGrid and SaveAttachment read these ViewState keys later.
                bool IsAccess = true;
                Label lblID = (Label)grdAssetApproval.Rows[index].Cells[0].FindControl("lblID");
                string vProcessFlowDetailsId = grdAssetApproval.Rows[index].Cells[11].Text; //ProcessFlowDetailsid of current row
                ViewState["ProcessFlowDetailsID"] = vProcessFlowDetailsId;
                ViewState["AssestApprovalID"] = lblID.Text;
                Label lblAccess = (Label)grdAssetApproval.Rows[index].Cells[13].FindControl("lblAccess");
                // lblAccess was set to "0" or "1" by Praposed_Click. "0" opens the popup read-only
                // with an Ok button, and SaveAttachment writes only when the button reads Save.
                if (lblAccess.Text == "0")
                {
                    btnSaveAttchment.Text = "Ok";
                    IsAccess = false;
                }
                else
                {
                    btnSaveAttchment.Text = "Save";
                    IsAccess = true;
                }
                // Loads the attachment list and shows or hides the upload control and delete
                // column according to access.
                DataTable dtAttachment = BindAttachmentGrid(vProcessFlowDetailsId, IsAccess);
                grDAttachment.DataSource = dtAttachment;
                grDAttachment.DataBind();
                AttachmentPopup.Show();
            }
            // Set only by a successful Save, Approve, Reject or Hold. After one, the tabs are
            // reloaded and the history grid is emptied, so the user reopens the record to see its
            // new state.
            if (flag)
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
    /// Shows the history of one proposal. The link's CommandArgument is the master id. The query
    /// returns one row per detail, or a single row when there are none, joined to its step and
    /// ordered by SrNo. A pending row for the next step is then added or prepared, names are filled
    /// in, and each row's buttons are set by status, step access and proposer identity.
    /// </summary>
    protected void Praposed_Click(object sender, EventArgs e)
    {
        string ProposerId = string.Empty;
        string strOutletId = string.Empty;
        string strOutletName = string.Empty;
        string strProposerId = string.Empty;
        string strApproverId = string.Empty;
        string strProposerName = string.Empty;
        string strApproverName = string.Empty;
        try
        {
            // Switches the grid to its review layout: columns 1, 3, 5, 7 and 8 are shown, and the
            // entry columns 2 and 6 are hidden.
            grdAssetApproval.Columns[1].Visible = true;
            grdAssetApproval.Columns[3].Visible = true;
            grdAssetApproval.Columns[7].Visible = true;
            grdAssetApproval.Columns[8].Visible = true;
            grdAssetApproval.Columns[5].Visible = true;
            grdAssetApproval.Columns[2].Visible = false;
            grdAssetApproval.Columns[6].Visible = false;
            LinkButton btn = (LinkButton)sender;
            ProposerId = btn.CommandArgument;

            // Party, ProposerName and ApproverName are selected as empty placeholders, filled by
            // lookups below. The case expression turns status codes into text: 0 Pending, 1
            // Approved, 2 Rejected, 3 On Hold.
            strQuery = "SELECT AssetApproval.ID,isnull(OutletId,'') as OutletId,'' as Party,isnull(ProposerUserId,'') as ProposerUserId,'' as ProposerName,ProposedDate,ProposerRemarks,isnull(AssetApproval.UserId,'') as UserId,'' as ApproverName,ApprovalDate,case ApprovalStatus when 0 then 'Pending' when  1 then 'Approved' when 2 then 'Rejected' when 3 then 'On Hold' end as ApprovalStatus,Remarks,IsApproved,ProcessFlowDetails.ID as ProcessFlowDetailsID,SrNo FROM ProcessFlowDetails  join ";
            // When a master has no detail rows yet, the left join gives NULLs, which isnull turns
            // into ProcessFlowDetailsID '1' and ApprovalStatus '0'. The single row therefore joins
            // to step ID 1 and shows as Pending.
            strQuery = strQuery + "(select AssetApprovalMaster.ID,isnull(AssetApprovalDetails.ProcessFlowDetailsID,'1') as ProcessFlowDetailsID,OutletId,ProposerUserId,ProposedDate,ProposerRemarks,AssetApprovalDetails.UserId,ApprovalDate,isnull(ApprovalStatus,'0') as ApprovalStatus,isnull(Remarks,'') as Remarks,IsApproved ";
            strQuery = strQuery + "from AssetApprovalMaster left join AssetApprovalDetails on AssetApprovalMaster.ID = AssetApprovalDetails.AssetApprovalId where AssetApprovalMaster.ID=" + ProposerId + ") as AssetApproval ";
            // Ordering by SrNo puts the latest step last, so lastIndex below refers to the most
            // recent step.
            strQuery = strQuery + "on AssetApproval.ProcessFlowDetailsID = ProcessFlowDetails.ID order by SrNo";
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            int lastIndex = ds.Tables[0].Rows.Count - 1;
            // Looks for rows in which the session user is the proposer or has already acted. The
            // history is extended only when the user has done neither.
            string vFilter = "ProposerUserId='" + Session["UserId"] + "' or UserId ='" + Session["UserId"] + "'";
            DataRow[] drUser = ds.Tables[0].Select(vFilter);
            if (drUser.Length == 0)
            {
                // The last row has an approver, so some step has acted. A copy of that row is
                // added for the next step unless the master is rejected ('2') or on hold ('3').
                if (ds.Tables[0].Rows[lastIndex]["UserId"].ToString() != "")
                {
                    DataRow dr = ds.Tables[0].Rows[lastIndex];
                    if (dr["IsApproved"].ToString() != "2" && dr["IsApproved"].ToString() != "3")
                    {
                        // The copy takes every column by position from the last row, so outlet,
                        // proposer and master id carry over. The approver-side fields are then
                        // reset to the session user with Pending status.
                        DataRow dr1 = ds.Tables[0].NewRow();
                        for (int i = 0; i < dr.ItemArray.Length; i++)
                        {
                            dr1[i] = dr[i];
                        }
                        dr1["UserId"] = (string)Session["UserId"];
                        dr1["ApprovalDate"] = "";
                        dr1["ApprovalStatus"] = "Pending";
                        dr1["Remarks"] = "";
                        dr1["IsApproved"] = "0";
                        // The next step is the last SrNo plus one. For example, a last row at step
                        // 2 gives step 3, and its ID is looked up from ProcessFlowDetails.
                        dr1["SrNo"] = Convert.ToInt32(dr["SrNo"].ToString()) + 1;
                        strQuery = "SELECT ID FROM [ProcessFlowDetails] where SrNo=" + (Convert.ToInt32(dr["SrNo"].ToString()) + 1);
                        string vQry = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        dr1["ProcessFlowDetailsID"] = vQry;
                        ds.Tables[0].Rows.Add(dr1);
                    }
                }
                else if (ds.Tables[0].Rows[lastIndex]["UserId"].ToString() == "")
                {
                    // No one has acted yet, so the single placeholder row is pointed at the step
                    // after its current SrNo instead of adding a row.
                    strQuery = "SELECT ID FROM [ProcessFlowDetails] where SrNo=" + (Convert.ToInt32(ds.Tables[0].Rows[lastIndex]["SrNo"].ToString()) + 1);
                    string vQry = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    ds.Tables[0].Rows[lastIndex]["ProcessFlowDetailsID"] = vQry;
                }
            }          

            // Resolves display names one row at a time: the outlet's party from pcustomer, and the
            // proposer's and approver's names from Puser. Empty ids are skipped.
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    strOutletId = ds.Tables[0].Rows[i]["OutletId"].ToString();
                    if (strOutletId.Trim() != "")
                    {
                        strQuery = "select party from pcustomer where customerid='" + strOutletId.Trim() + "'";
                        strOutletName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        ds.Tables[0].Rows[i]["Party"] = strOutletName;


                    }

                    strProposerId = ds.Tables[0].Rows[i]["ProposerUserId"].ToString();
                    if (strProposerId.Trim() != "")
                    {
                        strQuery = "select Name from Puser where UserId='" + strProposerId.Trim() + "'";
                        strProposerName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        ds.Tables[0].Rows[i]["ProposerName"] = strProposerName;
                    }

                    strApproverId = ds.Tables[0].Rows[i]["UserId"].ToString();
                    if (strApproverId.Trim() != "")
                    {
                        strQuery = "select Name from Puser where UserId='" + strApproverId.Trim() + "'";
                        strApproverName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        ds.Tables[0].Rows[i]["ApproverName"] = strApproverName;
                    }
                }
                // Stored under the same ViewState key SetInitialRow uses, then bound. The loop
                // below needs the bound rows to exist.
                ViewState["CurrentTable"] = ds.Tables[0];
                grdAssetApproval.DataSource = ds.Tables[0];
                grdAssetApproval.DataBind();

                // Works on each row after binding. Save is hidden because these records already
                // exist. The stored remark is copied into the editable box, and lblAccess records
                // the result of StepAccessUser for lnkStatus_Click and the Attachment command.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ImageButton imgbtnSave = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnSave");
                    imgbtnSave.Visible = false;
                    TextBox txtApproverRemark = (TextBox)grdAssetApproval.Rows[i].Cells[12].FindControl("txtApproverRemark");
                    txtApproverRemark.Text = ds.Tables[0].Rows[i]["Remarks"].ToString();
                    // Access is checked per row against that row's step, with the whole table
                    // passed so the PARENT rule can find who acted on the previous step.
                    bool HasAccess = StepAccessUser(ds.Tables[0].Rows[i]["ProcessFlowDetailsID"].ToString(), ds.Tables[0].Rows[i]["ID"].ToString(), ds.Tables[0]);
                    if (HasAccess)
                    {
                        Label lblAccess = (Label)grdAssetApproval.Rows[i].Cells[13].FindControl("lblAccess");
                        lblAccess.Text = "1";
                    }
                    else
                    {
                        Label lblAccess = (Label)grdAssetApproval.Rows[i].Cells[13].FindControl("lblAccess");
                        lblAccess.Text = "0";
                    }
                    // Approve, Reject and Hold remain visible only on a Pending row the user has
                    // access to. Otherwise, all three are hidden.
                    if (ds.Tables[0].Rows[i]["ApprovalStatus"].ToString().ToUpper() != "PENDING" || HasAccess == false)
                    {
                        ImageButton imgbtnApprove = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnApprove");
                        imgbtnApprove.Visible = false;
                        ImageButton imgbtnReject = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnReject");
                        imgbtnReject.Visible = false;
                        ImageButton imgbtnHold = (ImageButton)grdAssetApproval.Rows[i].Cells[9].FindControl("imgbtnHold");
                        imgbtnHold.Visible = false;
                    }
                    else  // hide the approval buttons if the current user is the proposer
                    {
                        // Cell 14 holds the proposer id. The proposer may not decide on their own
                        // proposal even with step access.
                        Label lblProposerUserId = (Label)grdAssetApproval.Rows[i].Cells[14].FindControl("lblProposerUserId");
                        if (lblProposerUserId.Text == (string)Session["UserId"])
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
    /// Tells whether the session user may act on one step of a proposal. Only the first
    /// ProcessApprovalUsers row for the step is used. A query is built that returns a value only
    /// when the user meets that rule, and a non-empty result means access. If the step has no rule
    /// row, or any query fails, the exception is logged and the method returns false.
    /// </summary>
    private bool StepAccessUser(string ProcessFlowDetailsId, string AssetApprovalMasterID, DataTable dtApprovalData)
    {
        bool HasAccess = false;
        string strUserId = string.Empty;
        string strParentUserId = string.Empty;
        try
        {
            strQuery = "select * from ProcessApprovalUsers where ProcessFlowDetailsId ='" + ProcessFlowDetailsId + "'";
            DataSet dsStepAccess = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            #region
            // SALESMAN: the user must exist in Puser and meet the rule's WhereClause, the same
            // test ReadProposalAccess uses.
            if (dsStepAccess.Tables[0].Rows[0][2].ToString().ToUpper() == "SALESMAN")
            {
                strQuery = "select userid from Puser ";
                if (!string.IsNullOrEmpty(dsStepAccess.Tables[0].Rows[0][4].ToString()))
                {
                    strQuery += " where " + dsStepAccess.Tables[0].Rows[0][4] + " and Puser.UserId='" + Session["UserId"] + "'";
                }
                else
                {
                    strQuery += " where UserId='" + Session["UserId"] + "'";
                }
                strUserId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            else if (dsStepAccess.Tables[0].Rows[0][2].ToString().ToUpper() == "PARENT")
            {
                // PARENT: the rule looks one step back. "SrNo - 1" gives the previous step number,
                // for example "2" for step 3.
                strQuery = "select SrNo - 1 from ProcessFlowDetails where ID='" + ProcessFlowDetailsId + "'";
                string currentProcessSrno = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                strQuery = "select ID from ProcessFlowDetails where SrNo in('" + currentProcessSrno + "')";
                // If the previous step is 1, the proposal itself, the proposer is the user to
                // check. Row 0 is used because every history row carries the same proposer id.
                if (currentProcessSrno == "1")
                {
                    strParentUserId  = dtApprovalData.Rows[0]["ProposerUserId"].ToString();
                }
                else
                {
                    // Otherwise, the user who acted at the previous step is taken from the history
                    // rows with that SrNo. If there is none, the id stays empty and the check
                    // below cannot match.
                    DataRow[] drUser = dtApprovalData.Select("SrNo = '" + currentProcessSrno + "'");
                    if (drUser.Length > 0)
                    {
                         strParentUserId = drUser[0]["UserId"].ToString();
                    }
                }
             
                // Access is granted when characters 17 to 31 of that user's parentIdList equal the
                // session user's id.
                strQuery = "select substring(parentIdList,17,15) from Puser where UserId='" + strParentUserId + "' and substring(parentIdList,17,15) = '" + Session["UserId"] + "'";
                strUserId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            }
            else if (dsStepAccess.Tables[0].Rows[0][2].ToString().ToUpper() == "USER")
            {
                // USER: the session user's numeric id must be in the rule's comma-separated id
                // list.
                strQuery = "select userId from Puser where Cast(puser.userid as int) in(" + dsStepAccess.Tables[0].Rows[0][3] + ") and UserId='" + Session["UserId"] + "'";
                strUserId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            #endregion
            // Any non-empty id returned by the chosen query grants access. A group type that
            // matches none of the three branches leaves the id empty and gives false.
            if (strUserId != "")
            {
                HasAccess = true;
            }
            else
            {
                HasAccess = false;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalSystem page, StepAccessUser function", ex.Message);
        }

        return HasAccess;
    }

    /// <summary>
    /// Opens the remark popup for a row's status link, first recording in ViewState which link and
    /// row opened it so Save knows what to update.
    /// </summary>
    protected void lnkStatus_Click(object sender, EventArgs e)
    {
        ViewState["ModalPopupParentControl"] = "lnkStatus";
        LinkButton btn = sender as LinkButton;
        // The link sits in a template field, so its NamingContainer is the GridViewRow, which
        // supplies the row index.
        GridViewRow row = (GridViewRow)btn.NamingContainer;
        ViewState["GridViewRowIndex"] = row.RowIndex;
        Label lblAccess = (Label)grdAssetApproval.Rows[row.RowIndex].Cells[13].FindControl("lblAccess");
        Label lblProposerUserId = (Label)grdAssetApproval.Rows[row.RowIndex].Cells[14].FindControl("lblProposerUserId");
        // The proposer is turned read-only for the approver remark by forcing the row's access
        // label to "0".
        if (lblProposerUserId.Text == (string)Session["UserId"])
        {
            lblAccess.Text = "0";
        }
        ImageButton imgbtnApprove = (ImageButton)grdAssetApproval.Rows[row.RowIndex].Cells[9].FindControl("imgbtnApprove");
        TextBox txtAddress = (TextBox)grdAssetApproval.Rows[row.RowIndex].Cells[12].FindControl("txtApproverRemark");
        // Approve hidden means the step is decided or not open to this user. The popup is then
        // read-only with Ok when there is no access, and editable with Save when there is.
        if (!imgbtnApprove.Visible)
        {
            
                if (lblAccess.Text == "0")
                {
                    lblRemarkValue.Text = txtAddress.Text;
                    txtRemark.Text = txtAddress.Text;
                    txtRemark.Visible = false;
                    btnSave.Text = "Ok";
                }
                else
                {
                    lblRemarkValue.Text = "";
                    txtRemark.Visible = true;
                    txtRemark.Text = txtAddress.Text;
                    btnSave.Text = "Save";
                }
            
        }
        else
        {
            // Approve is visible, meaning a pending step the user can decide. The remark is
            // editable, and Save copies it back into the row for the Approve, Reject or Hold
            // command.
            lblRemarkValue.Text = "";
            txtRemark.Visible = true;
            txtRemark.Text = txtAddress.Text;
            btnSave.Text = "Save";
        }
        // Shows the AjaxControlToolkit modal popup. Its button posts back to Save.
        ModalPopup1.Show();
    }

    /// <summary>
    /// Opens the same popup for the proposer remark. Only the proposer gets an editable box with
    /// Save. Anyone else sees the text read-only with Ok.
    /// </summary>
    protected void lnkProposerRemarks_Click(object sender, EventArgs e)
    {
        ViewState["ModalPopupParentControl"] = "lnkProposerRemarks";
        LinkButton btn = sender as LinkButton;
        GridViewRow row = (GridViewRow)btn.NamingContainer;
        ViewState["GridViewRowIndex"] = row.RowIndex;
        TextBox txtAddress = (TextBox)grdAssetApproval.Rows[row.RowIndex].Cells[6].FindControl("txtPraposerRemark");
        Label lblProposerUserId = (Label)grdAssetApproval.Rows[row.RowIndex].Cells[14].FindControl("lblProposerUserId");
        // The link's own text is the current remark, so it seeds both the label and the text box.
        if (lblProposerUserId.Text == (string)Session["UserId"])
        {
            lblRemarkValue.Text = "";
            txtRemark.Visible = true;
            txtRemark.Text = btn.Text;
            btnSave.Text = "Save";
        }
        else
        {
            lblRemarkValue.Text = btn.Text;
            txtRemark.Text = btn.Text;
            txtRemark.Visible = false;
            btnSave.Text = "Ok";
        }
        ModalPopup1.Show();
    }

    /// <summary>
    /// Runs after all binding for the request, so GridDecorator.MergeRows receives the rows as they
    /// will be rendered.
    /// </summary>
    protected void grdAssetApproval_PreRender(object sender, EventArgs e)
    {
        GridDecorator.MergeRows(grdAssetApproval);
    }

    /// <summary>
    /// Stores a newly posted file and adds it to the popup's list. The file is saved at once, but
    /// the database only learns of it when SaveAttachment writes the list.
    /// </summary>
    protected void Upload(object sender, EventArgs e)
    {
        DataTable dtAttachment = new DataTable();
        string strFilePath = string.Empty;
        string strProcessFlowDetailsID = string.Empty;
        string strAssestApprovalID = string.Empty;

        strQuery = "select name from settings where id='AssetApprovalFilePath'";
        strFilePath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        if (ViewState["ProcessFlowDetailsID"] != null)
        {
            strProcessFlowDetailsID = (string)ViewState["ProcessFlowDetailsID"];
        }
        if (ViewState["AssestApprovalID"] != null)
        {
            strAssestApprovalID = (string)ViewState["AssestApprovalID"];
        }
        // Only the name part of what the browser sent is kept, dropping any client-side folder.
        string filename = Path.GetFileName(fuAttachment.PostedFile.FileName);
        // Prefixes the master id and step id. For example, master 12, step 5 and "quote.pdf" give
        // "12_5_quote.pdf".
        filename = strAssestApprovalID + "_" + strProcessFlowDetailsID + "_" + filename;
        // Saved directly under the configured folder, so the folder text needs a trailing
        // separator.
        fuAttachment.PostedFile.SaveAs(strFilePath + filename);
        // The list continues from the table kept in ViewState. When there is none, a fresh table
        // with the Path and Name columns BindAttachmentGrid uses is started.
        if (ViewState["dtAttachement"] != null)
        {
            dtAttachment = (DataTable)ViewState["dtAttachement"];
        }
        else
        {
            dtAttachment.Columns.Add("Path");
            dtAttachment.Columns.Add("Name");
        }
        // Path holds the full disk location and Name the stored file name. Name is the value
        // SaveAttachment joins and the Delete command matches.
        dtAttachment.Rows.Add(new object[] { strFilePath + filename, filename });
        ViewState["dtAttachement"] = dtAttachment;
        grDAttachment.DataSource = dtAttachment;
        grDAttachment.DataBind();
        AttachmentPopup.Show();
    }

    /// <summary>
    /// Builds the attachment table for one step of the master kept in ViewState. It collects the
    /// comma-separated file names stored on the matching detail rows, shows or hides the upload
    /// control and the delete column according to access, and leaves the table in ViewState for
    /// Upload, Delete and SaveAttachment to continue from.
    /// </summary>
    private DataTable BindAttachmentGrid(string ProcessFlowDetailsId, bool isAccess)
    {
        DataTable dtAttachment = new DataTable();
        dtAttachment.Columns.Add("Path");
        dtAttachment.Columns.Add("Name");
        string strQry1 = string.Empty;
        string strAssestApprovalID = string.Empty;
        try
        {
            if (ViewState["AssestApprovalID"] != null)
            {
                strAssestApprovalID = (string)ViewState["AssestApprovalID"];
            }
            strQuery = "select name from settings where id='AssetApprovalFilePath'";
            string strFilePath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            // Rows with an empty Attachment are skipped, so each returned value names at least one
            // file.
            strQuery = "select Attachment from AssetApprovalDetails where ProcessFlowDetailsID='" + ProcessFlowDetailsId + "' and Attachment <> '' and AssetApprovalId ='" + strAssestApprovalID + "'";
            DataSet dsAttachment = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            if ((dsAttachment.Tables.Count > 0) && (dsAttachment.Tables[0].Rows.Count > 0))
            {

                for (int i = 0; i < dsAttachment.Tables[0].Rows.Count; i++)
                {
                    strQry1 = dsAttachment.Tables[0].Rows[i][0].ToString();
                    // One grid row per stored name. For example, "12_5_a.pdf,12_5_b.pdf" gives two
                    // rows, each with the folder prefixed in Path.
                    string[] strAttachment = strQry1.Split(',');
                    for (int j = 0; j < strAttachment.Length; j++)
                    {
                        dtAttachment.Rows.Add(new object[] { strFilePath + strAttachment[j], strAttachment[j] });
                    }
                }
            }
            // Without access, the upload control and the delete column (grid column 2) are hidden,
            // so the popup is view-only.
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
            // Kept in ViewState so later postbacks of the popup work on the same list.
            ViewState["dtAttachement"] = dtAttachment;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AssetApprovalSystem page, BindAttachmentGrid function", ex.Message);
        }

        return dtAttachment;
    }

    /// <summary>
    /// Removes one attachment. The file is deleted from disk, its row is dropped from the ViewState
    /// list, and the shortened list is written back through SaveAttachment.
    /// </summary>
    protected void grDAttachment_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        DataTable dtAttachment = new DataTable();
        string strFilePath = string.Empty;
        if (e.CommandName != "")
        {
            // CommandArgument is the grid row index of the clicked delete button.
            int index = Convert.ToInt32(e.CommandArgument.ToString());
            string strPath = string.Empty;
            if (e.CommandName == "Delete")
            {
                if (ViewState["dtAttachement"] != null)
                {
                    dtAttachment = (DataTable)ViewState["dtAttachement"];
                }
                // The label in cell 0 shows the stored file name, which is compared with the Name
                // column below.
                Label lblPath = (Label)grDAttachment.Rows[index].Cells[0].FindControl("lblPath");
                strPath = lblPath.Text.Trim();
                if (strPath != "")
                {
                    // The loop walks from the end. Delete removes a newly added row from the
                    // collection at once, and going backwards keeps the remaining indexes valid.
                    // Rows in other states are only marked and are dropped by AcceptChanges.
                    for (int i = dtAttachment.Rows.Count - 1; i >= 0; i--)
                    {
                        DataRow dr = dtAttachment.Rows[i];
                        // Every row with that name is removed, so duplicate names go together.
                        if (dr["Name"].ToString() == strPath)
                        {
                            strFilePath = dr["Path"].ToString();
                            if (strFilePath != "")
                            {
                                // The disk name is rebuilt from the configured folder and the name
                                // part of Path, which stays inside that folder.
                                File.Delete(AttachmentFilePath(strFilePath));
                            }
                            dr.Delete();
                        }
                    }
                    // Commits the deletions so the table stored in ViewState holds only the
                    // remaining rows.
                    dtAttachment.AcceptChanges();
                    ViewState["dtAttachement"] = dtAttachment;
                }
                grDAttachment.DataSource = dtAttachment;
                grDAttachment.DataBind();
                // Saves the reduced list straight away. SaveAttachment writes only when the popup
                // button reads Save.
                SaveAttachment(null,null);
                AttachmentPopup.Show();
            }
        }
    }

    /// <summary>
    /// Writes the popup's list back to the step's detail row as one comma-separated string. In
    /// read-only mode, when the button reads Ok, it does nothing.
    /// </summary>
    protected void SaveAttachment(object sender, EventArgs e)
    {
        DataTable dtAttachment = new DataTable();
        string strAttachment = string.Empty;
        string strProcessFlowDetailsID = string.Empty;
        string strAssestApprovalID = string.Empty;
        if (ViewState["ProcessFlowDetailsID"] != null)
        {
            strProcessFlowDetailsID = (string)ViewState["ProcessFlowDetailsID"];
        }
        if (ViewState["AssestApprovalID"] != null)
        {
            strAssestApprovalID = (string)ViewState["AssestApprovalID"];
        }
        // The button text is the access switch set by the Attachment command: "Save" writes, and
        // "Ok" only closes.
        if (btnSaveAttchment.Text.ToUpper() == "SAVE")
        {
            if (ViewState["dtAttachement"] != null)
            {
                dtAttachment = (DataTable)ViewState["dtAttachement"];
            }
            if (dtAttachment.Rows.Count > 0)
            {
                // Builds ",a,b" by prefixing a comma to each name, and the Substring(1) below
                // trims the leading comma to give "a,b".
                foreach (DataRow dr in dtAttachment.Rows)
                {
                    strAttachment = strAttachment + "," + Convert.ToString(dr["Name"]);
                }
                strAttachment = strAttachment.Substring(1);
            }
            else
            {
                strAttachment = "";
            }
            // An empty list writes '' and clears the stored attachments. The update targets the
            // detail rows of this master and step.
            strQuery = "Update AssetApprovalDetails set Attachment='" + SqlEscape(strAttachment) + "' where assetapprovalId='" + strAssestApprovalID + "' and ProcessFlowDetailsID='" + strProcessFlowDetailsID + "'";
            bool saveRecord = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        }
    }
    /// <summary>
    /// Sends one stored attachment to the browser as a download. The link's CommandArgument is the
    /// file name.
    /// </summary>
    protected void Download_Click(object sender, EventArgs e)
    {
        // AttachmentFilePath drops any folder part of the argument, so the file is read from the
        // configured attachment folder.
        string filePath = AttachmentFilePath((sender as LinkButton).CommandArgument);
        Response.ContentType = ContentType;
        // Content-Disposition "attachment" makes the browser save the file under its stored name
        // instead of showing it inline.
        Response.AppendHeader("Content-Disposition",
            "attachment; filename=" + Path.GetFileName(filePath));
        Response.WriteFile(filePath);
        // Response.End stops the rest of the page's processing, so no page markup is appended
        // after the file.
        Response.End();
    }
}
