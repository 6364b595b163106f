/*
 * Lets a user add, change or delete the reporting cut-off date of distributors in a popup window.
 * Page_Load reads the distributor id from the query string. An empty id means Add mode and any
 * other value means Update mode. It then fills the distributor list from the areas mapped to the
 * login and enables buttons from the login's role-access XML. btnAdd_Click saves the date for each
 * selected distributor, first copying any existing row into ReportingCutOffDateHistory and
 * deleting it. btnDelete_Click does the same copy followed by a delete. The before-change text
 * travels from Page_Load to btnDelete_Click through the session, and a successful save or delete
 * refreshes the opener page and closes the window.
 */
using System;
using System.Text.RegularExpressions;

public partial class AddReportingCutOffDate : System.Web.UI.Page
{
    #region Objects
    /// <summary>
    /// exp writes caught exceptions to a log, and auditTrial records each database step through
    /// AddToAuditLog.
    /// </summary>
    Export exp = new Export();
    AreaTree auditTrial = new AreaTree();
    /// <summary>
    /// These fields are rebuilt on every request, so a value that must outlive a postback, such as
    /// the before-change text, is kept in Session instead.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    //DATABASE CONNECTION
    string strConn;
    /// <summary>
    /// conn only reads the stored date in Page_Load, while conn1 carries every write in the button
    /// handlers; both are built from the same connection string on each request.
    /// </summary>
    System.Data.Odbc.OdbcConnection conn;
    System.Data.Odbc.OdbcConnection conn1;
    //DISTRIBUTOR ID
    string DistributorId;
    GenClass cmGen = new GenClass();
    string strLoginId;
    string strAreaId;
    #endregion
    #region PageLoad
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        conn = new System.Data.Odbc.OdbcConnection(strConn);
        conn1 = new System.Data.Odbc.OdbcConnection(strConn);
        // The query string must carry DistributorId: an empty value means Add mode and any other
        // value names the distributor being edited. If the key is absent, ToString on null throws.
        DistributorId = Request.QueryString["DistributorId"].ToString();
        strAreaId = (string)Session["UserAreaID"];

        if (DistributorId == "")
        {
            //Show Add Button..
            btnDelete.Visible = false;
            btnAdd.Text = "Add";
            lblMode.Text = "Add";
        }
        else
        {
            //Load Values...
            lbDistributor.SelectedValue = DistributorId;
            lbDistributor.Enabled = false;
            chkAll.Enabled = false;
        }
        // Cleared on every request so a message from an earlier postback does not linger.
        lblErrorMsg.Text = "";
        if (!Page.IsPostBack)
        {
            string sql = "";
            // Single quotes are doubled because the login id is spliced into a SQL string literal;
            // a null login becomes an empty id.
            string safeLoginId = (strLoginId ?? "").Replace("'", "''");
            // Both queries list distributors whose area lies under any area mapped to the user,
            // matched by substring on AreaParentId. Add mode also leaves out distributors that
            // already have a cut-off row, so one cannot be added twice. Update mode keeps them so
            // the edited one can be selected.
            if (DistributorId == "")
                sql = "SELECT distinct DistributorId as Id, Distributor as Name FROM PDistributor where AreaId in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + safeLoginId + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') and distributorid not in (select distinct distributorid from ReportingCutOffDate) order by Distributor";
            else
                sql = "SELECT distinct DistributorId as Id, Distributor as Name FROM PDistributor where AreaId in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + safeLoginId + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')  order by Distributor";


            lbDistributor.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", sql);
            lbDistributor.DataTextField = "Name";
            lbDistributor.DataValueField = "id";
            lbDistributor.DataBind();


            if (DistributorId != "")
            {
                btnAdd.Text = "Update";
                lblMode.Text = "Update";
                // ODBC binds '?' markers by position, so the parameter name is only a label and
                // the order of AddWithValue calls is what counts. With no row for the distributor,
                // ExecuteScalar returns null and ToString throws.
                System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand("SELECT CutOffDate FROM ReportingCutOffDate WHERE DistributorId=?", conn);
                cmd.Parameters.AddWithValue("@DistributorId", DistributorId);
                conn.Open();
                string cutOffDate = cmd.ExecuteScalar().ToString();
                conn.Close();
                // btnAdd_Click later parses this label's text as the date to save.
                lblCutOffDt.Text = cutOffDate;
                valuesBeforeOperation = "Before Changes In ReportingCutOffDateHistory Record with Name: " + cutOffDate;
                //Save Values
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
            }
        }

        // Rights come from a per-login XML file under treeimgs, named by the login id followed by
        // RoleAccess.XML; this runs on every request, postbacks included.
        System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
        System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
        xd.Load(reader);
        reader.Close();
        System.Xml.XmlNode xnod = xd.DocumentElement;
        AddWithChildren(xnod, 1);
        foreach (System.Web.UI.WebControls.ListItem lstItem in lbNodes.Items)
        {
            // Each matching right only switches a button on: the Add right counts in Add mode, the
            // Edit right in Update mode, and the Delete right in either mode.
            switch (lstItem.ToString())
            {
                case "Group Firm Master - Add":
                    if (DistributorId == "")
                        btnAdd.Enabled = true;
                    break;
                case "Group Firm Master - Edit":
                    if (DistributorId != "")
                        btnAdd.Enabled = true;
                    break;
                case "Group Firm Master - Delete":
                    btnDelete.Enabled = true;
                    break;
            }
        }
    }
    #endregion
    #region AddWithChildren
    /// <summary>
    /// Walks the XML tree depth-first and adds the Value of every node that has one to lbNodes.
    /// Element nodes have a null Value, so entries come from text-like nodes such as the text
    /// inside elements. Whitespace-only nodes were already dropped by the reader, and recursion
    /// descends only through elements.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            string strVal = xnod.Value;
            lbNodes.Items.Add(strVal);
        }
        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (System.Xml.XmlNode xchld = xnod.FirstChild; xchld != null; xchld = xchld.NextSibling)
                {
                    AddWithChildren(xchld, intLevel + 1);
                }
            }
        }
    }
    #endregion
    #region btnCancel_Click
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        string jsString = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(jsString);
        // Dropped so a stale before-change text cannot reach a later delete.
        Session.Remove("valuesBeforeOperation");
    }
    #endregion
    #region btnAdd_Click
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        try
        {
            string strQry = "";
            string disrtIds = "";
            string strQryForCheck = "";
            GenClass cm = new GenClass();
            conn1.Open();
            // Selected ids are joined as quoted, comma-terminated items, e.g. A and B give
            // 'A','B',. The quotes are stripped below, leaving A,B,, whose split yields A, B and a
            // trailing empty entry that the check below skips.
            foreach (System.Web.UI.WebControls.ListItem rec in lbDistributor.Items)
            {
                if (rec.Selected)
                {
                    disrtIds += "'" + rec.Value + "',";
                }
            }
            // With no date text nothing is written and no message is set. DateTime.Parse follows
            // the server culture; unreadable text throws and lands in the catch.
            if (lblCutOffDt.Text != "")
            {
                DateTime dtCuteOffDate = new DateTime();
                dtCuteOffDate = DateTime.Parse(lblCutOffDt.Text);
                disrtIds = disrtIds.Replace("'", "");
                auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into ReportingCutOffDateHistory salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                foreach (string superDisid in disrtIds.Split(','))
                {
                    if (superDisid.ToString() != "")
                    {
                        DateTime dtResult = new DateTime();
                        // An existing row decides between replacing it and inserting a first one.
                        strQryForCheck = "select CutOffDate from  ReportingCutOffDate where distributorid = ?";
                        System.Data.Odbc.OdbcCommand cmdCheck = new System.Data.Odbc.OdbcCommand(strQryForCheck, conn1);
                        cmdCheck.Parameters.AddWithValue("@distributorid", superDisid.ToString());
                        string strCutOffDate = Convert.ToString(cmdCheck.ExecuteScalar());
                        if (strCutOffDate != "")
                        {
                            dtResult = DateTime.Parse(strCutOffDate);
                            // A replacement must be later than both today and the stored date.
                            // With today 5 Jan and stored 10 Jan, 8 Jan is refused and 12 Jan is
                            // accepted.
                            if (dtCuteOffDate > DateTime.Today.Date && dtCuteOffDate > dtResult)
                            {
                                // Order matters: the current row is copied into history with
                                // getdate() appended as an extra column before it is deleted, and
                                // only then is the new row inserted. Deleting first would lose the
                                // old date.
                                strQry = "Insert into ReportingCutOffDateHistory select *,getdate() from ReportingCutOffDate where distributorid=?";
                                valuesAfterOperation = "Insert into ReportingCutOffDateHistory after delete With DistributorId" + DistributorId.ToString();
                                //MAINTAIN EDIT HISTORY
                                System.Data.Odbc.OdbcCommand cmdHist = new System.Data.Odbc.OdbcCommand(strQry, conn1);
                                cmdHist.Parameters.AddWithValue("@distributorid", DistributorId);
                                cmdHist.ExecuteNonQuery();
                                auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                strQry = "DELETE ReportingCutOffDate WHERE distributorid = ?";
                                valuesAfterOperation = "After Deleted Record From ReportingCutOffDate With DistributorId" + DistributorId.ToString();
                                //MAINTAIN EDIT HISTORY

                                cmdHist = new System.Data.Odbc.OdbcCommand(strQry, conn1);
                                cmdHist.Parameters.AddWithValue("@distributorid", DistributorId);
                                cmdHist.ExecuteNonQuery();
                                auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                // Values go in column order: distributor id, the date text, the
                                // session user id or an empty string, and the server time.
                                strQry = "INSERT INTO ReportingCutOffDate values(?,?,?,getdate())";

                                cmdHist = new System.Data.Odbc.OdbcCommand(strQry, conn1);
                                cmdHist.Parameters.AddWithValue("@distributorid", superDisid.ToString());
                                cmdHist.Parameters.AddWithValue("@cutoffdate", lblCutOffDt.Text);
                                cmdHist.Parameters.AddWithValue("@userid", (string)Session["UserId"] ?? "");
                                cmdHist.ExecuteNonQuery();
                                auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                lblErrorMsg.Text = "Insert Succesfull";
                                lblErrorMsg.ForeColor = System.Drawing.Color.Green;
                                // Clicks btnSelectedRecord on the opener page to refresh it, then
                                // closes this window; these scripts are written once per
                                // distributor saved.
                                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                                Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");

                            }
                            else
                            {
                                // The message is overwritten for each distributor, so with several
                                // selected only the last outcome shows.
                                lblErrorMsg.Text = "Cut Off Date must be greater than today and " + dtResult.ToString("dd/MMM/yyyy");
                            }
                        }
                        else
                        {

                            // First cut-off for this distributor: plain insert, with no history
                            // copy.
                            strQry = "INSERT INTO ReportingCutOffDate values(?,?,?,getdate())";
                            System.Data.Odbc.OdbcCommand cmdHist = new System.Data.Odbc.OdbcCommand(strQry, conn1);
                            cmdHist.Parameters.AddWithValue("@distributorid", superDisid.ToString());
                            cmdHist.Parameters.AddWithValue("@cutoffdate", lblCutOffDt.Text);
                            cmdHist.Parameters.AddWithValue("@userid", (string)Session["UserId"] ?? "");
                            cmdHist.ExecuteNonQuery();
                            auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            lblErrorMsg.Text = "Insert Succesfull";
                            lblErrorMsg.ForeColor = System.Drawing.Color.Green;
                            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                        }
                    }
                }
                // OdbcConnection.Close may be called again on a closed connection, so the close in
                // finally is harmless after this one.
                conn1.Close();
            }
        }
        catch (Exception ex)
        {
            // Any failure, a bad date or a database error alike, is logged and replaced by a
            // generic message. Statements already run for earlier distributors stay in the
            // database, as no transaction wraps them.
            exp.WriteToLog("AddGroupFirmMaster.aspx.cs :Add Update Operation ", ex.ToString());
            lblErrorMsg.Text = "Add/Update failed. Please check the cut off date and try again.";
            lblErrorMsg.ForeColor = System.Drawing.Color.Red;
        }
        finally
        {
            conn1.Close();
        }
    }


    #endregion


    /// <summary>
    /// Copies the edited distributor's row into ReportingCutOffDateHistory, then deletes it. It
    /// logs the before-change text saved by Page_Load and then the after text.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {
            conn1.Open();
            string strQry = "Insert into ReportingCutOffDateHistory select *,getdate() from ReportingCutOffDate where distributorid=?";
            valuesAfterOperation = "Insert into ReportingCutOffDateHistory With Id" + DistributorId.ToString();
            //MAINTAIN EDIT HISTORY
            System.Data.Odbc.OdbcCommand cmdHist = new System.Data.Odbc.OdbcCommand(strQry, conn1);
            cmdHist.Parameters.AddWithValue("@distributorid", DistributorId);
            cmdHist.ExecuteNonQuery();
            auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (String)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            strQry = "DELETE ReportingCutOffDate WHERE DistributorId = ?";
            valuesAfterOperation = "After Deleted Record From ReportingCutOffDateHistory With Id" + DistributorId.ToString();
            //MAINTAIN EDIT HISTORY

            cmdHist = new System.Data.Odbc.OdbcCommand(strQry, conn1);
            cmdHist.Parameters.AddWithValue("@DistributorId", DistributorId);
            cmdHist.ExecuteNonQuery();
            auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            conn1.Close();
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddGroupFirmMaster.aspx.cs :Delete Operation", ex.ToString());
            lblErrorMsg.Text = "Delete failed. Please try again.";
            lblErrorMsg.ForeColor = System.Drawing.Color.Red;
        }
        finally
        {
            // The before-change text is dropped whether or not the delete worked.
            Session.Remove("valuesBeforeOperation");
        }
    }

    /// <summary>
    /// Checking selects every distributor. Unchecking clears them and reselects the first, which
    /// needs the list to hold at least one item.
    /// </summary>
    protected void chkAll_CheckedChanged(object sender, EventArgs e)
    {
        if (chkAll.Checked)
        {
            foreach (System.Web.UI.WebControls.ListItem rec in lbDistributor.Items)
            {
                rec.Selected = true;
            }
        }
        else if (!chkAll.Checked)
        {
            foreach (System.Web.UI.WebControls.ListItem rec in lbDistributor.Items)
            {
                rec.Selected = false;
            }
            lbDistributor.Items[0].Selected = true;
        }

    }
}
