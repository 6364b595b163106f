/*
 * Maintains reporting cut-off dates per distributor in a pop-up window. An empty DistributorId in
 * the query string means add mode, and a non-empty one means update mode for that distributor. On
 * first load, the page finds the configured area level name, lists the distributors in the user's
 * areas, and in update mode shows the stored date. On every request it reads the user's role XML
 * and enables the buttons the user is allowed to use. btnAdd_Click inserts, or archives and
 * replaces, a ReportingCutOffDate row for each matching distributor. btnDelete_Click archives and
 * then removes the row, and both handlers refresh the opener window on success.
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
using System.Xml;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Data.OleDb;

public partial class AddReportingCutOffDate : System.Web.UI.Page
{
    protected System.Web.UI.ScriptManager Scriptmanager2;
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.Label lblCustomer;
    protected System.Web.UI.WebControls.TextBox lblCutOffDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator1;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.CheckBox chkAll;
    protected System.Web.UI.WebControls.ListBox lbDistributor;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    Export exp = new Export();
    AreaTree auditTrial = new AreaTree();
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    GenClass cmGen = new GenClass();
    string strConn, strAreaLevelName = string.Empty;
    string strAreaLevelId = string.Empty;
    /// <summary>
    /// Two connections are kept because btnAdd_Click holds a reader open on conn while it runs its
    /// writes on conn1, so the writes do not share the connection the reader is using.
    /// </summary>
    OdbcConnection conn, conn1;
    string DistributorId, strLoginId, strAreaId;

    /// <summary>
    /// Doubles each single quote so that the value can sit inside a quoted SQL literal; null is
    /// returned as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        
        
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        
        conn = new OdbcConnection(strConn);
        conn1 = new OdbcConnection(strConn);
        // The DistributorId parameter must be present in the query string, because ToString is
        // called on it; it may be empty.
        DistributorId = Request.QueryString["DistributorId"].ToString();
        strAreaId = (string)Session["UserAreaID"];
        

        if (DistributorId == "")
        {
            // Add mode has no row to delete, so the delete button is hidden.
            btnDelete.Visible = false;
            btnAdd.Text = "Add";
            lblMode.Text = "Add";
        }
        else
        {
            // Update mode fixes the list on this distributor and disables select-all, so only this
            // distributor's date can be changed.
            lbDistributor.SelectedValue = DistributorId;
            lbDistributor.Enabled = false;
            chkAll.Enabled = false;
        }
        // Cleared on every request, so a message appears only for the postback that set it.
        lblErrorMsg.Text = "";

        if (!IsPostBack)
        {
            string strQueryDistributor = "";

            // The level lookup uses the SQL Server database named by SQLConnectionString, not the
            // ODBC one. The settings row 'pdistributorstate' gives a sequence number, which
            // selects a level name in arealevelsequence.
            using (SqlConnection conn2 = new SqlConnection(ConfigurationSettings.AppSettings["SQLConnectionString"]))
            {
                conn2.Open();
                strQueryDistributor = "select levelname from arealevelsequence where SeqNo = (select name from settings where id ='pdistributorstate')";
                using (SqlCommand cmdDistributor = new SqlCommand(strQueryDistributor, conn2))
                {
                    cmdDistributor.CommandType = CommandType.Text;
                    this.strAreaLevelName = Convert.ToString(cmdDistributor.ExecuteScalar());
                    // Stored in the session because the field resets on each request; btnAdd_Click
                    // reads the level name from the session on a postback.
                    Session["strAreaLevelName"] = this.strAreaLevelName;
                }
                // The level name becomes a column prefix: a level name L reads column LID from
                // pdistributor for the logged-in user.
                strQueryDistributor = "select " + strAreaLevelName + "ID from pdistributor where userid=@UserId";
                using (SqlCommand cmdDistributor = new SqlCommand(strQueryDistributor, conn2))
                {
                    cmdDistributor.CommandType = CommandType.Text;
                    cmdDistributor.Parameters.AddWithValue("@UserId", strLoginId ?? string.Empty);
                    this.strAreaLevelId = Convert.ToString(cmdDistributor.ExecuteScalar());
                    Session["strAreaLevelId"] = this.strAreaLevelId;
                }
                conn2.Close();
            }

            if (DistributorId == "")
            {
                // Add mode lists only distributors in the user's mapped areas (AreaParentId
                // contains a mapped UserAreaId) that have no ReportingCutOffDate row yet. Id is
                // the level's ID column and Name is the level column itself.
                strQueryDistributor = "SELECT distinct pdistributor." + Session["strAreaLevelName"].ToString() + "Id as Id, " + Session["strAreaLevelName"].ToString() + " as Name FROM PDistributor where AreaId in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')) and distributorid not in (select distinct distributorid from ReportingCutOffDate) order by Name";
            }
            else
            {
                // Update mode drops the not-in filter, so the distributor that already has a
                // cut-off date stays in the list and can be selected.
                strQueryDistributor = "SELECT distinct pdistributor." + Session["strAreaLevelName"].ToString() + "Id as Id, " + Session["strAreaLevelName"].ToString() + " as Name FROM PDistributor  where AreaId in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%'))  order by Name";
            }
            lbDistributor.DataSource = cmGen.FillCombo(strConn, "subgroupmaster", strQueryDistributor);
            lbDistributor.DataTextField = "Name";
            lbDistributor.DataValueField = "id";
            lbDistributor.DataBind();
            if (DistributorId != "")
            {
                btnAdd.Text = "Update";
                lblMode.Text = "Update";
                // ODBC uses positional ? markers, so the parameter name is ignored and only the
                // order of the AddWithValue calls matters.
                OdbcCommand cmd = new OdbcCommand("SELECT CutOffDate FROM ReportingCutOffDate WHERE DistributorId=?", conn);
                cmd.Parameters.AddWithValue("@DistributorId", DistributorId);
                conn.Open();
                // ExecuteScalar returns null when this distributor has no ReportingCutOffDate row,
                // and ToString then throws.
                string strCutOffDt = cmd.ExecuteScalar().ToString();
                conn.Close();
                lblCutOffDt.Text = strCutOffDt;
                valuesBeforeOperation = "Before Changes In ReportingCutOffDateHistory Record with Name: " + strCutOffDt;
                // Kept in the session so that btnDelete_Click, which runs on a later request, can
                // write it to the audit log; both cancel and delete remove it.
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
            }
        }
        // Runs on every request, postbacks included. Permissions come from
        // treeimgs/<login>RoleAccess.XML under the application root.
        XmlTextReader aXMLReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        aXMLReader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument aXMLDoc = new XmlDocument();
        aXMLDoc.Load(aXMLReader);
        aXMLReader.Close();
        XmlNode CurNode;

        CurNode = aXMLDoc.DocumentElement;
        AddWithChildren(CurNode, 1);

        // Buttons are only ever enabled here, never disabled. Add needs the Add entry in add mode
        // and the Edit entry in update mode; Delete needs only its own entry. Each entry must
        // match the text exactly.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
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

    /// <summary>
    /// Walks the XML depth first, parent before children, and adds to lbNodes the Value of every
    /// node that has one. Elements have no value, so the entries are text-bearing nodes such as
    /// text, CDATA and comments, in document order. Attributes are not visited.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strPrefix = new string(' ', 2 * intLevel);
        XmlNode xnodWorking;
        String nodeValue = xnod.Value;
        if (nodeValue != null)
        {
            string strNode = nodeValue.ToString();
            lbNodes.Items.Add(strNode);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap mapAttributes = xnod.Attributes;
            foreach (XmlNode xnodAttr in mapAttributes)
            {
                
            }

            if (xnod.HasChildNodes)
            {
                xnodWorking = xnod.FirstChild;
                while (xnodWorking != null)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                    xnodWorking = xnodWorking.NextSibling;
                }
            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
        // The saved before-text is dropped, so it cannot carry over into a later visit to this
        // page.
        Session.Remove("valuesBeforeOperation");
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        try
        {
            string strQuery ="",strSubGroupId = "",strQuery1="";
            string strCutOffError = "";
            GenClass cmGen = new GenClass();

            conn1.Open();

            // Builds a quoted, comma-terminated list: selecting a and b gives 'a','b',.
            foreach (ListItem li in lbDistributor.Items)
            {
                if (li.Selected)
                {
                    strSubGroupId = strSubGroupId + "'" + li.Value + "',";
                }

            }

                // Nothing happens unless a date has been entered. DateTime.Parse reads it using
                // the server's current culture.
                if (lblCutOffDt.Text != "")
                {
                    DateTime dtSelected = new DateTime();
                    dtSelected = DateTime.Parse(lblCutOffDt.Text);
                    // Removing the quotes turns 'a','b', into a,b, and the split gives a, b and a
                    // trailing empty entry, which is queried like the others. With nothing
                    // selected, the split gives one empty entry.
                    strSubGroupId = strSubGroupId.Replace("'", "");
                    auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into ReportingCutOffDateHistory salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    foreach (string strDistId in strSubGroupId.Split(','))
                    {
                        conn.Open();
                        // Each selected item is a level Id that can match several distributors;
                        // every matching DistributorID is processed in the loop below.
                        strQuery = "select DistributorID from Pdistributor where " + Session["strAreaLevelName"] + "Id=?";
                        OdbcCommand cmdgetGroup = new OdbcCommand(strQuery, conn);
                        cmdgetGroup.Parameters.AddWithValue("@AreaLevelId", strDistId);
                        OdbcDataReader rdrGetGroup = cmdgetGroup.ExecuteReader();
                        while (rdrGetGroup.Read())
                        {
                            if ((rdrGetGroup["DistributorID"].ToString() != ""))
                            {
                                DateTime dtCutOffDate = new DateTime();
                                strQuery = "select CutOffDate from  ReportingCutOffDate where distributorid ='" + EscapeSql(rdrGetGroup["DistributorID"].ToString()) + "'";
                                // An empty result means the distributor has no stored cut-off yet.
                                string strCutOffDt = cmGen.ReturnScaler(strConn, strQuery);
                               
                                if (strCutOffDt != "")
                                {
                                    dtCutOffDate = DateTime.Parse(strCutOffDt);
                                    // A replacement must be later than both today and the current
                                    // cut-off. With today as day 10 and a stored cut-off on day
                                    // 15, day 20 is accepted and day 12 is rejected.
                                    if (dtSelected > DateTime.Today.Date && dtSelected > dtCutOffDate)
                                    {

                                        // The current row is copied into the history table with
                                        // the current time appended, then deleted, then replaced
                                        // by a fresh row. These are separate statements on conn1,
                                        // and each takes effect as it runs.
                                        strQuery = "Insert into ReportingCutOffDateHistory select *,getdate() from ReportingCutOffDate where distributorid=?";
                                        valuesAfterOperation = "Insert into ReportingCutOffDateHistory after delete With DistributorId" + rdrGetGroup["DistributorID"].ToString();
                                        OdbcCommand cmdReportingCutOffDateHistory = new OdbcCommand(strQuery, conn1);
                                        cmdReportingCutOffDateHistory.Parameters.AddWithValue("@DistributorId", rdrGetGroup["DistributorID"].ToString());
                                        cmdReportingCutOffDateHistory.ExecuteNonQuery();
                                        auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


                                        strQuery = "DELETE ReportingCutOffDate WHERE distributorid = ?";
                                        valuesAfterOperation = "After Deleted Record From ReportingCutOffDate With DistributorId" + rdrGetGroup["DistributorID"].ToString();
                                        OdbcCommand cmdReportingCutOffDateHistory1 = new OdbcCommand(strQuery, conn1);
                                        cmdReportingCutOffDateHistory1.Parameters.AddWithValue("@DistributorId", rdrGetGroup["DistributorID"].ToString());
                                        cmdReportingCutOffDateHistory1.ExecuteNonQuery();
                                        auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                        // Values by position: distributor, the cut-off text as
                                        // entered, the session user, and the server's current
                                        // time.
                                        strQuery = "INSERT INTO ReportingCutOffDate values(?,?,?,getdate())";
                                        OdbcCommand cmdReportingCutOffDate = new OdbcCommand(strQuery, conn1);
                                        cmdReportingCutOffDate.Parameters.AddWithValue("@DistributorId", rdrGetGroup["DistributorID"].ToString());
                                        cmdReportingCutOffDate.Parameters.AddWithValue("@CutOffDate", lblCutOffDt.Text);
                                        cmdReportingCutOffDate.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? string.Empty);
                                        cmdReportingCutOffDate.ExecuteNonQuery();
                                        auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                        lblErrorMsg.Text = "Insert Succesfull";
                                        lblErrorMsg.ForeColor = System.Drawing.Color.Green;

                                    }
                                    else
                                    {
                                        lblErrorMsg.Text = "Cut Off Date must be greater than today and " + dtCutOffDate.ToString("dd/MMM/yyyy");
                                        // Remembered so that a later success in the same batch
                                        // cannot hide the rejection. Rows already changed for
                                        // other distributors stay changed.
                                        strCutOffError = lblErrorMsg.Text;
                                    }
                                }
                                else
                                {
                                    // With no stored cut-off, the date is inserted without the
                                    // today or later-than checks.
                                    strQuery = "INSERT INTO ReportingCutOffDate values(?,?,?,getdate())";
                                    OdbcCommand cmdReportingCutOffDate = new OdbcCommand(strQuery, conn1);
                                    cmdReportingCutOffDate.Parameters.AddWithValue("@DistributorId", rdrGetGroup["DistributorID"].ToString());
                                    cmdReportingCutOffDate.Parameters.AddWithValue("@CutOffDate", lblCutOffDt.Text);
                                    cmdReportingCutOffDate.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? string.Empty);
                                    cmdReportingCutOffDate.ExecuteNonQuery();
                                    auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                    lblErrorMsg.Text = "Insert Succesfull";
                                    lblErrorMsg.ForeColor = System.Drawing.Color.Green;
                                }
                                
                                
                            }
                        }
                        conn.Close();
                    }

                    // Only a batch with no rejected distributor clicks the opener's
                    // btnSelectedRecord to refresh it and closes the pop-up. Otherwise the page
                    // stays open and shows the last rejection.
                    if (strCutOffError == "")
                    {
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                    }
                    else
                    {
                        lblErrorMsg.Text = strCutOffError;
                    }
                }
            
        }
        catch (Exception ex)
        {
            // Every exception is logged and not rethrown; finally closes both connections in all
            // cases.
            exp.WriteToLog("AddGroupFirmMaster.aspx.cs :Add Update Operation ", ex.ToString());

        }
        finally
        {
            conn.Close();
            conn1.Close();
        }
    }
    /// <summary>
    /// Archives and then deletes the ReportingCutOffDate row for the distributor in the query
    /// string. The first audit entry uses the text that Page_Load saved in the session.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {

            conn1.Open();
            string strQuery = "Insert into ReportingCutOffDateHistory select *,getdate() from ReportingCutOffDate where distributorid=?";
            valuesAfterOperation = "Insert into ReportingCutOffDateHistory With Id" + DistributorId;
            OdbcCommand cmdReportingCutOffDateHistory = new OdbcCommand(strQuery, conn1);
            cmdReportingCutOffDateHistory.Parameters.AddWithValue("@DistributorId", DistributorId);
            cmdReportingCutOffDateHistory.ExecuteNonQuery();
            auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            strQuery = "DELETE ReportingCutOffDate WHERE DistributorId = ?";
            valuesAfterOperation = "After Deleted Record From ReportingCutOffDateHistory With Id" + DistributorId;
            OdbcCommand cmdReportingCutOffDateHistory1 = new OdbcCommand(strQuery, conn1);
            cmdReportingCutOffDateHistory1.Parameters.AddWithValue("@DistributorId", DistributorId);
            cmdReportingCutOffDateHistory1.ExecuteNonQuery();
            auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            conn1.Close();
            // After both statements succeed, this refreshes the opener's list and closes the
            // pop-up.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddGroupFirmMaster.aspx.cs :Delete Operation", ex.ToString());
        }
        finally
        {
            // Runs even after a failure, so the saved before-text never outlives this request.
            Session.Remove("valuesBeforeOperation");
        }
    }

    /// <summary>
    /// Checking the box selects every distributor; unchecking it clears the selection.
    /// </summary>
    protected void chkAll_CheckedChanged(object sender, EventArgs e)
    {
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
            // Unchecking leaves the first item selected; on an empty list, Items[0] throws.
            lbDistributor.Items[0].Selected = true;

        }
    }
}
