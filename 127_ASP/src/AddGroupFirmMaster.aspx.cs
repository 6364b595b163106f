/*
 * Adds, renames or deletes one GROUPFIRMMASTER row from a popup window. An empty Id query value
 * selects add mode; any other value selects update mode. Page_Load runs on every request and sets
 * Id and the shared conn before any button handler runs. On the first update-mode load it reads
 * the current name and saves an audit snapshot of it in Session. It then turns the user's
 * RoleAccess XML into list items in lbNodes and enables the buttons whose permission text appears
 * there. Each save or delete writes audit entries, refreshes the opener window and closes the
 * popup.
 */
using System;
using System.Web;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.Profile;
using System.Web.SessionState;
using System.Xml;

public class AddGroupFirmMaster : System.Web.UI.Page
{
    protected Label lblMode;
    protected TextBox txtName;
    protected RequiredFieldValidator Requiredfieldvalidator1;
    protected Label lblErrorMsg;
    protected Button btnAdd;
    protected Button btnDelete;
    protected Button btnCancel;
    protected ListBox lbNodes;
    protected HtmlForm form1;

    private string strConn;
    private OdbcConnection conn;
    /// <summary>
    /// Re-read from the query string in Page_Load on every request, so the click handlers see the
    /// same value; empty means add mode.
    /// </summary>
    private string Id;
    private string strLoginId;
    private Export exp = new Export();
    private AreaTree auditTrial = new AreaTree();
    /// <summary>
    /// These fields reset on each request, so the before text reaches the handlers only through
    /// Session["valuesBeforeOperation"].
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    
    protected void Page_Load(object sender, System.EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        conn = new OdbcConnection(strConn);
        try
        {
            // The Id key must be present, even with an empty value: if it is missing, ToString
            // throws, the catch logs it and the rest of the load, including the permission setup,
            // is skipped.
            Id = Request.QueryString["Id"].ToString();
            if (Id == "")
            {
                btnDelete.Visible = false;
                btnAdd.Text = "Add";
                lblMode.Text = "Add";
            }
            lblErrorMsg.Text = "";

            // Only the first request in update mode loads the stored name, so a postback keeps the
            // user's edits in txtName instead of overwriting them.
            if (!IsPostBack && Id != "")
            {
                btnAdd.Text = "Update";
                lblMode.Text = "Update";
                string strSql = "SELECT NAME FROM GROUPFIRMMASTER WHERE ID=?";
                OdbcCommand cmd = new OdbcCommand(strSql, conn);
                cmd.Parameters.AddWithValue("@Id", Id);
                conn.Open();
                // If no row has this ID, ExecuteScalar returns null and ToString throws into the
                // catch.
                string str = cmd.ExecuteScalar().ToString();
                conn.Close();
                txtName.Text = str;
                valuesBeforeOperation = "Before Changes In GroupFirmMaster Record with Name: " + str;
                // Kept in Session because the handlers run on a later postback, where this field
                // starts empty again.
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
            }

            //Reading the default XML file which defines the hierarchy
            XmlTextReader Reader = new
            XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));
            // Whitespace-only nodes are dropped so they add no empty list items, and a null
            // XmlResolver keeps the reader from fetching external resources such as a DTD.
            Reader.WhitespaceHandling = WhitespaceHandling.None;
            Reader.XmlResolver = null;
            XmlDocument document = new XmlDocument();
            document.Load(Reader);
            Reader.Close();
            XmlNode xnod = document.DocumentElement;
            AddWithChildren(xnod, 1);

            // Items that match no case are ignored. continue moves to the next item, so an Add
            // entry in update mode, or an Edit entry in add mode, does not enable btnAdd. Delete
            // is enabled in either mode, though add mode has already hidden that button.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "Group Firm Master - Add":
                        if (Id != "")
                        {
                            continue;
                        }
                        btnAdd.Enabled = true;
                        break;
                    case "Group Firm Master - Edit":
                        if (Id == "")
                        {
                            continue;
                        }
                        btnAdd.Enabled = true;
                        break;
                    case "Group Firm Master - Delete":
                        btnDelete.Enabled = true;
                        break;
                }

            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddGroupFirmMaster.aspx.cs :Page Load ", ex.ToString());
        }
        finally
        {
            // Closes conn if an exception was thrown between Open and Close.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Walks the tree depth-first in document order. Any node with a non-null Value (text, CDATA,
    /// comments) adds that value as a list item, while elements have no Value and only recurse into
    /// their children through FirstChild and NextSibling. Example:
    /// &lt;r&gt;&lt;a&gt;X&lt;/a&gt;&lt;b&gt;Y&lt;/b&gt;&lt;/r&gt; adds X, then Y.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {

        string sr = new string(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            string s = xnod.Value.ToString();
            lbNodes.Items.Add(s);
        }
        XmlNode xSubnod;
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap nnmap = xnod.Attributes;
            foreach (XmlNode xnodAtt in nnmap)
            {
            }
            if (xnod.HasChildNodes)
            {
                xSubnod = xnod.FirstChild;
                while (xSubnod != null)
                {
                    AddWithChildren(xSubnod, intLevel + 1);
                    xSubnod = xSubnod.NextSibling;
                }
            }
        }
    }

    /// <summary>
    /// Closes the popup on the client and drops the audit snapshot so a later operation does not
    /// pick it up.
    /// </summary>
    protected void btnCancel_Click(object sender, System.EventArgs e)
    {
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// First checks that no other row has the trimmed name; on a duplicate it only shows a message.
    /// Otherwise it inserts or updates, logging an audit entry before and after the write.
    /// </summary>
    protected void btnAdd_Click(object sender, System.EventArgs e)
    {
        try
        {
            string strSql = "";
            GenClass objGenClass = new GenClass();
            if (Id == "")
            {
                // Quotes in the name are doubled so the value stays one SQL string literal; for
                // example O'Neil becomes 'O''Neil'.
                strSql = "SELECT ID FROM GROUPFIRMMASTER WHERE NAME='" + txtName.Text.Trim().Replace("'", "''") + "'";
            }
            else
            {

                // In update mode the row being edited is excluded, so saving an unchanged name is
                // not reported as a duplicate.
                strSql = "SELECT ID FROM GROUPFIRMMASTER WHERE NAME='" + txtName.Text.Trim().Replace("'", "''") + "' and id <> '" + (Id ?? "").Replace("'", "''") + "'";
            }
            OdbcDataReader reader = objGenClass.SearchRecord(strConn, strSql);
            // HasRows is read before Close so the reader can be released before conn is used.
            bool hasRows = reader.HasRows;
            reader.Close();
            if (hasRows)
            {
                lblErrorMsg.Text = "Alias Already Exist";
            }
            if (!hasRows)
            {
                string strInsfn;
                if (Id == "")
                {
                    // The value from GetNextID is passed through FillZero with width 15 and used
                    // as the new key.
                    strInsfn = objGenClass.FillZero(objGenClass.GetNextID(strConn, "GROUPFIRMMASTER", "ID"), 15);
                    auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // ODBC binds ? markers by position, not by parameter name, so the AddWithValue
                    // calls must stay in column order: ID, then NAME.
                    strSql = "INSERT INTO GROUPFIRMMASTER VALUES (?,?)";
                    OdbcCommand cmd = new OdbcCommand(strSql, conn);
                    cmd.Parameters.AddWithValue("@Id", strInsfn);
                    cmd.Parameters.AddWithValue("@Name", txtName.Text);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                    valuesAfterOperation = "After Inserted Record From GroupFirmMaster with Id=" + strInsfn + ",Name=" + txtName.Text;
                    auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                else
                {
                    auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    strSql = "UPDATE GROUPFIRMMASTER SET NAME = ? WHERE ID = ?";
                    valuesAfterOperation = "After Updated Record From GROUPFIRMMASTER with Name=" + txtName.Text + ", Where Id=" + Id;
                    OdbcCommand cmd1 = new OdbcCommand(strSql, conn);
                    cmd1.Parameters.AddWithValue("@Name", txtName.Text);
                    cmd1.Parameters.AddWithValue("@Id", Id);
                    // This one open connection serves all the rename updates below and is closed
                    // only after the last of them.
                    conn.Open(); cmd1.ExecuteNonQuery();


                    auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    //now update firm in customermaster where firmname =this group firm

                    strSql = "UPDATE PCUSTOMER SET FIRMNAME = ? WHERE GroupFirmId = ?";
                    valuesAfterOperation = "After Updated Record From PCUSTOMER with FIRMNAME=" + txtName.Text + ", Where GroupFirmId =" + Id;

                    OdbcCommand cmd2 = new OdbcCommand(strSql, conn);
                    cmd2.Parameters.AddWithValue("@Name", txtName.Text);
                    cmd2.Parameters.AddWithValue("@Id", Id);
                    cmd2.ExecuteNonQuery();

                    // The key must exist in Session; if it is absent, ToString throws after the
                    // two earlier updates have already run, and the catch only logs the error.
                    if (Session["flagIsDiffImport"].ToString() == "true")
                    {


                        strSql = "UPDATE DISTRIBUTORITEMCUSTOMER SET FIRMNAME = ? WHERE GroupFirmId = ?";
                        valuesAfterOperation = "After Updated Record From DISTRIBUTORITEMCUSTOMER with FIRMNAME=" + txtName.Text + ", Where GroupFirmId =" + Id;

                        cmd2 = new OdbcCommand(strSql, conn);
                        cmd2.Parameters.AddWithValue("@Name", txtName.Text);
                        cmd2.Parameters.AddWithValue("@Id", Id);
                        cmd2.ExecuteNonQuery();
                    }
                    conn.Close();
                }
                // Clicks btnSelectedRecord in the opener window, then closes this popup; both
                // scripts are written only when no duplicate was found.
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddGroupFirmMaster.aspx.cs :Add Update Operation ", ex.ToString());
        }
    }
    /// <summary>
    /// Logs the before snapshot, deletes the row and logs the after text. It then clears
    /// groupfirmid on Customermaster rows that pointed to the deleted row, all over one connection.
    /// </summary>
    protected void btnDelete_Click(object sender, System.EventArgs e)
    {
        try
        {
            auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            string strSql = "DELETE GROUPFIRMMASTER WHERE ID = ?";
            valuesAfterOperation = "After Deleted Record From GroupFirmmaster With Id" + Id;
            OdbcCommand cmd = new OdbcCommand(strSql, conn);
            cmd.Parameters.AddWithValue("@Id", Id);
            conn.Open(); cmd.ExecuteNonQuery();
            auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

             strSql = "Update Customermaster set groupfirmid='' where groupfirmid=?";
             valuesAfterOperation = "After Updated Record From Customermmaster With Id" + Id;
             cmd = new OdbcCommand(strSql, conn);
             cmd.Parameters.AddWithValue("@Id", Id);
             cmd.ExecuteNonQuery();

            conn.Close();

            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddGroupFirmMaster.aspx.cs :Delete Operation" , ex.ToString());
        }
        finally
        {
            // Removes the snapshot whether the delete succeeded or failed.
            Session.Remove("valuesBeforeOperation");
        }
    }
}
