/*
 * Lets a user set, change or remove a reporting cut-off date for one or more distributors, working
 * in a pop-up window opened from another page. Page_Load checks page-level rights, fills the
 * distributor list, loads the current date in update mode, and enables buttons from the user's
 * role XML file. The Add and Delete handlers first copy existing ReportingCutOffDate rows into
 * ReportingCutOffDateHistory and then delete or re-insert them, writing an audit entry after each
 * step. On success they click the opener's refresh button and close the window. Page_Load sets
 * isAccessDenied, which the handlers check first, and Session "valuesBeforeOperation" carries the
 * old date from the first load to the delete postback.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Xml;
using System.Collections.Generic;

public partial class AddReportingCutOffDate : System.Web.UI.Page
{
    /// <summary>
    /// Writes the error and trace entries used throughout the page.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Only its AddToAuditLog method is used here, once after each database change.
    /// </summary>
    AreaTree auditTrial = new AreaTree();
    string valuesBeforeOperation = "", valuesAfterOperation = "";
    /// <summary>
    /// DistributorId comes from the query string, and an empty value means add mode. strLoginId and
    /// strAreaId are read from Session on every load.
    /// </summary>
    string strConn, DistributorId, strLoginId, strAreaId;
    /// <summary>
    /// con serves only the access check. conn serves the update-mode date lookup, and conn1 is
    /// shared by the Add and Delete handlers, which open and close it themselves.
    /// </summary>
    OdbcConnection conn, conn1, con;
    OdbcCommand command, cm, cmdUrl;
    #region newcode
    GenClass cmGen = new GenClass();
    #endregion
    #region "Ajax Configuraion"
    protected void ucId_Init(object sender, EventArgs e)
    {

        ucId.Redirect();


    }

    /// <summary>
    /// Read once per page instance when the page is created, and decides which login page the
    /// Page_Load error path sends the user to.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    #endregion
    /// <summary>
    /// Set only when the access check redirects. Because Redirect(..., false) lets the rest of the
    /// page lifecycle run, each event handler returns early on this flag.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {
            //Page Level Access Rights

            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            // The request path with every "/" removed is matched against CONTROLMASTER.Url. For
            // example, "/AddReportingCutOffDate.aspx" becomes "AddReportingCutOffDate.aspx".
            string strPgNm = HttpContext.Current.Request.FilePath;
            if (Convert.ToInt32(con.State) == 0) //if closed
            {
                con.Open();
            }
            // Returns a row only if the logged-in user has a CONTROLACCESSRIGHTS entry for the
            // control whose Url matches this page.
            string str3Select = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

            cm = new OdbcCommand(str3Select, con);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPgNm.Replace("/", "");

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPgNm.Replace("/", "");

            // Access is denied only when the page is registered in CONTROLMASTER and the user has
            // no right to it. A page with no CONTROLMASTER row stays open to everyone.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                Response.Redirect("Menu.aspx", false);
                // Ends the request pipeline without throwing, so page events still fire
                // afterwards. The flag set next stops the handlers from acting.
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                con.Close();
                return;
            }
            con.Close();
            exp.WriteToLog("AddReportingCutOffDate.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any failure in the access check, such as a closed session or a database error, sends
            // the user to the login page chosen by IsOktaLogin.
            if (IsOktaLogin == true)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("AddReportingCutOffDate.aspx.cs :Page Load ", ex.ToString());
        }

        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        conn = new OdbcConnection(strConn);
        conn1 = new OdbcConnection(strConn);

        DistributorId = Request.QueryString["DistributorId"].ToString();

        strAreaId = (string)Session["UserAreaID"];

        // Add mode hides Delete. Edit mode preselects the distributor from the query string and
        // locks the list and the select-all box, so only that distributor can be changed.
        if (DistributorId == "")
        {
            btnDelete.Visible = false;
            btnAdd.Text = "Add";
            lblMode.Text = "Add";
        }
        else
        {
            lbDistributor.SelectedValue = DistributorId;
            lbDistributor.Enabled = false;
            chkAll.Enabled = false;
        }
        // Clears any message left from the previous postback.
        lblErrorMsg.Text = "";

        if (!IsPostBack)
        {
            //Bind Combo
            string strSql = "";
            OdbcCommand cmdCombo = new OdbcCommand();

            if (DistributorId == "")
            {
                // Lists distributors in areas whose AreaParentId contains, as a substring, any
                // area mapped to the user. Add mode also leaves out distributors that already have
                // a cut-off row.
                strSql = "SELECT distinct DistributorId as Id, Distributor as Name FROM PDistributor where AreaId in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') and distributorid not in (select distinct distributorid from ReportingCutOffDate) order by Distributor";
                cmdCombo.CommandText = strSql;
                cmdCombo.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
            }
            else
            {
                strSql = "SELECT distinct DistributorId as Id, Distributor as Name FROM PDistributor where AreaId in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')  order by Distributor";
                cmdCombo.CommandText = strSql;
                cmdCombo.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
            }
            // The table name only labels the DataTable. The list binds to the first table of the
            // returned DataSet, which stays empty if the query failed.
            lbDistributor.DataSource = FillCombo(strConn, "subgroupmaster", cmdCombo);
            lbDistributor.DataTextField = "Name";
            lbDistributor.DataValueField = "id";
            lbDistributor.DataBind();

            if (DistributorId != "")
            {
                btnAdd.Text = "Update";
                lblMode.Text = "Update";
                // Edit mode expects an existing row for this distributor, because ExecuteScalar's
                // result is converted to a string directly.
                OdbcCommand command = new OdbcCommand("SELECT CutOffDate FROM ReportingCutOffDate WHERE DistributorId= ?", conn);
                command.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                conn.Open();
                string oldCutOffDt = command.ExecuteScalar().ToString();
                conn.Close();
                lblCutOffDt.Text = oldCutOffDt;
                // Kept in Session because btnDelete_Click runs on a later postback, where this
                // value is written to the audit log before the delete.
                valuesBeforeOperation = "Before Changes In ReportingCutOffDateHistory Record with Name: " + oldCutOffDt;
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
            }        
        }
        #region XmlConfiguraion
        // Each user has a role file named after the login id under treeimgs. Setting XmlResolver
        // to null stops external entities and DTDs from being fetched while loading.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.XmlResolver = null;

        // make sure whitespace isn't returned as its own node
        reader.WhitespaceHandling = WhitespaceHandling.None;

        // Create the XML document from the reader and close the reader
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();

        // get the root element of the XML document
        XmlNode rootNode = doc.DocumentElement;

        // pass the root node to the page for display
        AddWithChildren(rootNode, 1);
        // lbNodes now holds the text of every node in the role file. Exact captions turn buttons
        // on: Add only in add mode, Edit only in edit mode, Delete in either mode. Nothing here
        // turns a button off.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "Group Firm Master - Add":
                    if (DistributorId == "")
                    {
                        btnAdd.Enabled = true;
                    }
                    break;
                case "Group Firm Master - Edit":
                    if (DistributorId != "")
                    {
                        btnAdd.Enabled = true;
                    }
                    break;
                case "Group Firm Master - Delete":
                    btnDelete.Enabled = true;
                    break;
            }
        }
        #endregion
    }
    /// Add a node & all child nodes to the tree structure
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Not used below.
        string strPadding = new string(' ', 2 * intLevel);

        // Elements have a null Value, so only value-bearing nodes such as text reach the list. For
        // example, <a><b>X</b></a> adds just "X".
        if (xnod.Value != null)
        {
            string nodeValue = xnod.Value;
            lbNodes.Items.Add(nodeValue);
        }
        // determine the type of the node
        if (xnod.NodeType == XmlNodeType.Element)
        {
            // loop through any attributes
            XmlNamedNodeMap attribs = xnod.Attributes;
            foreach (XmlNode attrib in attribs)
            {

            }


            // loop through all child nodes (recursive)
            if (xnod.HasChildNodes)
            {
                // Walks the children in document order, so list items follow the order of the XML.
                for (XmlNode child = xnod.FirstChild; child != null; child = child.NextSibling)
                {
                    AddWithChildren(child, intLevel + 1);
                }
            }

        }
    }
    /// <summary>
    /// Sends a script that closes the pop-up and drops the saved before-value so a later page load
    /// starts fresh.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        string codebehind = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(codebehind);
        Session.Remove("valuesBeforeOperation");
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            string strSql = "";
            string strDistId = "";
            string strSqlSelect = "";
          
            GenClass gen = new GenClass();
            object obj = new object();
            conn1.Open();
            foreach (ListItem li in lbDistributor.Items)
            {
                if (li.Selected)
                {
                    // Builds a comma list of selected values. For example, D1 and D2 give
                    // "'D1','D2',". The quotes are stripped later, and the trailing comma yields
                    // an empty entry that the loop skips.
                    strDistId = strDistId + "'" + li.Value + "',";
                }
            }
            // Nothing happens unless a date is present. A value that DateTime.Parse cannot read
            // throws, and the catch below reports it.
            if (lblCutOffDt.Text != "")
            {
                DateTime dtCutOff = DateTime.Parse(lblCutOffDt.Text);
                strDistId = strDistId.Replace("'", "");
                auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into ReportingCutOffDateHistory salesman", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                // "D1,D2," splits into "D1", "D2" and "", giving one pass per selected
                // distributor.
                string[] strData = strDistId.Split(',');

                foreach (string strGroupFirmdata in strData)
                {
                    if (strGroupFirmdata.ToString() != "")
                    {
                        DateTime dtCutOffDb = new DateTime();
                        command = new OdbcCommand();
                        strSqlSelect = "Select CutOffDate From  ReportingCutOffDate Where distributorid =?";
                        command.CommandText = strSqlSelect;
                        command.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = strGroupFirmdata.ToString();
                        // ReturnScaler uses its own connection and returns "" both when no row
                        // exists and when CutOffDate is NULL. Both cases take the plain insert
                        // branch below.
                        string cutOffDbVal = ReturnScaler(strConn, command);

                        if (cutOffDbVal != "")
                        {
                            dtCutOffDb = DateTime.Parse(cutOffDbVal);
                            // The check is strict, so a date equal to the stored one is rejected.
                            // For each distributor that passes, the old row is archived with the
                            // current time as DeleteDate, then deleted, then re-inserted with the
                            // new date.
                            if (dtCutOff > dtCutOffDb)
                            {
                                strSql = "Insert Into ReportingCutOffDateHistory(DistributorId,CutOffDate,UserId,InsertedDate,Id,DeleteDate) Select DistributorId,CutOffDate,UserId,InsertedDate,Id,getdate() from ReportingCutOffDate Where distributorid=?";
                                valuesAfterOperation = "Insert into ReportingCutOffDateHistory after delete With DistributorId" + DistributorId;
                                OdbcCommand cmda = new OdbcCommand(strSql, conn1);
                                cmda.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                                cmda.ExecuteNonQuery();

                                auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                                strSql = "DELETE ReportingCutOffDate WHERE distributorid = ?";
                                valuesAfterOperation = "After Deleted Record From ReportingCutOffDate With DistributorId" + DistributorId;
                                OdbcCommand cmdDelete = new OdbcCommand(strSql, conn1);
                                cmdDelete.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = DistributorId;
                                cmdDelete.ExecuteNonQuery();
                                auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                                strSqlSelect = "INSERT INTO ReportingCutOffDate(DistributorId,CutOffDate,UserId,InsertedDate) values(?,?,?,?)";
                                OdbcCommand cmdInsert = new OdbcCommand(strSqlSelect, conn1);
                                cmdInsert.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strGroupFirmdata.ToString();
                                // The date is sent as text in dd-MMM-yyyy form, so the database
                                // converts it.
                                cmdInsert.Parameters.Add(new OdbcParameter("CutOffDate", OdbcType.VarChar)).Value = Convert.ToDateTime(lblCutOffDt.Text).ToString("dd-MMM-yyyy");
                                cmdInsert.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                                cmdInsert.Parameters.Add(new OdbcParameter("InsertedDate", OdbcType.DateTime)).Value = DateTime.Now;
                                cmdInsert.ExecuteNonQuery();
                                auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                // The message and the refresh-and-close scripts are written again
                                // for each distributor that succeeds. When there are several, the
                                // last branch taken decides the message shown.
                                lblErrorMsg.Text = "Insert Succesfull";
                                lblErrorMsg.ForeColor = System.Drawing.Color.Green;
                                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                                Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                            }
                            else
                            {
                                // Only this distributor is skipped. Later distributors in the loop
                                // are still processed.
                                lblErrorMsg.Text = "Cut Off Date must be greater than " + dtCutOffDb.ToString("dd/MMM/yyyy");
                            }
                        }
                        else
                        {
                            // New distributors get a row straight away, with no history copy.
                            strSqlSelect = "INSERT INTO ReportingCutOffDate(DistributorId,CutOffDate,UserId,InsertedDate) values(?,?,?,getdate())";
                            OdbcCommand cmdInsert = new OdbcCommand(strSqlSelect, conn1);
                            cmdInsert.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = strGroupFirmdata.ToString();
                            cmdInsert.Parameters.Add(new OdbcParameter("CutOffDate", OdbcType.VarChar)).Value = Convert.ToDateTime(lblCutOffDt.Text).ToString("dd-MMM-yyyy");
                            cmdInsert.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                            cmdInsert.Parameters.Add(new OdbcParameter("InsertedDate", OdbcType.DateTime)).Value = DateTime.Now;
                            cmdInsert.ExecuteNonQuery();
                            auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            lblErrorMsg.Text = "Insert Succesfull";
                            lblErrorMsg.ForeColor = System.Drawing.Color.Green;
                            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                        }
                    }
                }
                conn1.Close();
            }
        }
        catch(Exception ex)
        {
            // A failure part way through the loop leaves the earlier distributors' changes in
            // place, because each command commits on its own.
            exp.WriteToLog("AddReportingCutOffDate.aspx.cs :Add Update Operation ", ex.ToString());
            lblErrorMsg.Text = "Add/Update failed. Please check the cut off date and try again.";
            lblErrorMsg.ForeColor = System.Drawing.Color.Red;
        }
        finally
        {
            // Also runs after the close inside the try. Closing an ODBC connection that is already
            // closed does no harm.
            conn1.Close();
        }
    }
    /// <summary>
    /// Uses the query-string DistributorId, so it acts only on the record opened in edit mode.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            conn1.Open();
            // Archives the row before deleting it, so the history row keeps the original Id and
            // InsertedDate.
            string strSql = "Insert Into ReportingCutOffDateHistory(DistributorId,CutOffDate,UserId,InsertedDate,Id,DeleteDate) Select DistributorId,CutOffDate,UserId,InsertedDate,Id,getdate() from ReportingCutOffDate Where distributorid=?";
            valuesAfterOperation = "Insert into ReportingCutOffDateHistory With Id" + DistributorId;
            OdbcCommand cmda = new OdbcCommand(strSql, conn1);
            cmda.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = DistributorId;
            cmda.ExecuteNonQuery();
            // Logs the before-value saved at first load. If the session no longer holds it, a null
            // description is passed.
            auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            strSql = "DELETE ReportingCutOffDate WHERE DistributorId = ?";
            valuesAfterOperation = "After Deleted Record From ReportingCutOffDateHistory With Id" + DistributorId;
            OdbcCommand cmd = new OdbcCommand(strSql, conn1);
            cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
            cmd.ExecuteNonQuery();
            auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            conn1.Close();
            // Clicks the opener's btnSelectedRecord so the parent list refreshes, then closes this
            // pop-up.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch(Exception ex)
        {
            exp.WriteToLog("AddReportingCutOffDate.aspx.cs :Delete Operation", ex.ToString());
            lblErrorMsg.Text = "Delete failed. Please try again.";
            lblErrorMsg.ForeColor = System.Drawing.Color.Red;
        }
        finally
        {
            // Runs on success and on failure, so a retry after a failure starts without the saved
            // value.
            Session.Remove("valuesBeforeOperation");
        }
    }

    /// <summary>
    /// Ticked selects every distributor. Unticked clears the selection and reselects the first
    /// item, which assumes the list holds at least one item.
    /// </summary>
    protected void chkAll_CheckedChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        if (chkAll.Checked)
        {
            foreach (ListItem li in lbDistributor.Items)
            {
                li.Selected = true;
            }

        }
        else if (!chkAll.Checked)
        {
            foreach (ListItem li in lbDistributor.Items)
            {
                li.Selected = false;
            }
            lbDistributor.Items[0].Selected = true;
        }
    }

    /// <summary>
    /// Each call opens and closes its own connection and attaches it to the given command. A
    /// CommandTimeout of 0 means the query may run without a time limit.
    /// </summary>
    public DataSet FillCombo(string connectionString, string tableName, OdbcCommand odbc)
    {
        DataSet ds = new DataSet();
        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            // The Session entries mark the last step reached, so an error handler elsewhere can
            // report where the failure happened.
            Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            Session["ErrorPosition"] = "Before OdbcConnection";

            conn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            OdbcDataAdapter da = new OdbcDataAdapter(odbc);
            odbc.Connection = conn;
            da.SelectCommand.CommandTimeout = 0;
            // An empty tableName gives the default table name. Any other value names the
            // DataTable.
            if (tableName == "")
            {
                Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";

                da.Fill(ds);
            }
            else
            {
                Session["ErrorPosition"] = "Before Filling DataSet For TableName";

                da.Fill(ds, tableName);
            }

            Session["ErrorPosition"] = "After Filling DataSet";
            conn.Close();
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught, and they return an empty DataSet. Any other exception
            // reaches the caller.
            exp.WriteToLog("GenClass Class, FillCombo Function", ex.ToString());
        }
        finally
        {

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;


    }
    /// <summary>
    /// Returns the first column of the first row as a string, or "" for no row, for NULL, or for an
    /// ODBC error. Callers therefore cannot tell these three cases apart.
    /// </summary>
    public string ReturnScaler(string connectionString, OdbcCommand cmd)
    {
        string strRetValue = "";

        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            Session["ErrorLocation"] = "GenClass Class, ReturnScaler Function";
            Session["ErrorPosition"] = "Before OdbcConnection";

            conn.Open();


            cmd.Connection = conn;
            // Changes the caller's command object as well as running it, because the connection
            // and timeout are set on the instance passed in.
            cmd.CommandTimeout = 0;
            object objReturn = cmd.ExecuteScalar();

            if (objReturn != null)
            {
                if (objReturn != DBNull.Value)
                {
                    strRetValue = objReturn.ToString();
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GenClass Class, ReturnScaler Function", ex.ToString());
        }
        finally
        {
            // The connection is opened per call and always closed here, even when ExecuteScalar
            // throws.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        return strRetValue;
    }
}
