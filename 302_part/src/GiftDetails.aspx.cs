/*
 * Add, edit and delete form for one GiftMaster row, opened as a popup with the gift id in the
 * query string. Page_Load loads the gift name, then on every request lists the user's role XML
 * entries in lbNodes and enables Add and Delete from the permission strings found there.
 * btAdd_Click rejects duplicate names, then inserts or updates with audit entries before and
 * after; btDelete_Click deletes and audits likewise. After saving or deleting, a script makes the
 * opener click its btnSelectedRecord button and the popup closes itself.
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
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Web.SessionState;


public partial class GiftDetails : System.Web.UI.Page, IRequiresSessionState
{

    #region Variable Declaration
    AreaTree areaObj = new AreaTree();
    GenClass cmGen = new GenClass();
    Export exp = new Export();
    AreaTree auditTrial = new AreaTree();
    CustomerClass Cust = new CustomerClass();
    /// <summary>
    /// Shared by the click handlers; each opens it just before its command and closes it
    /// afterwards.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    string valuesAfterOperation = "";
    string strConn;
    string strSqlConn;
    OdbcCommand cm;
    string strLoginId, Id;

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        
        lblTitle.Text = "Add/Edit Gift ";

        #region ConnectionString
        OdbcConnection m_DBConn = null;
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        m_DBConn = new OdbcConnection(strConn);
       #endregion

        try
        {
            strLoginId = (string)Session["LoginId"];
            m_DBConn.Open();
            if (!Page.IsPostBack)
            {
                txtName.Focus();

                // QueryString returns null for a missing id, and null is not equal to "", so only
                // an explicitly empty id reaches the add branch below.
                if (Request.QueryString["id"] != "")
                {
                    Id = Request.QueryString["id"];
                    Session["ErrorPosition"] = "After OdbcConnection Open";

                    OdbcCommand cmdGift = new OdbcCommand()
                    {

                        Connection = m_DBConn,
                        CommandText = "SELECT GiftName from GiftMaster Where Id = ?"

                    };
                    cmdGift.Parameters.AddWithValue("@Id", Id ?? "");
                    OdbcDataReader objSqlDataReader = cmdGift.ExecuteReader();

                    Session["ErrorPosition"] = "After ExecuteReader";

                    // A missing row or a NULL name leaves the textbox empty.
                    if ((objSqlDataReader.Read()) && (objSqlDataReader["GiftName"] != DBNull.Value))
                    {
                        txtName.Text = objSqlDataReader["GiftName"].ToString();
                    }
                    
                    btDelete.Visible = true;
                   
                }
                else
                {
                    btDelete.Visible = false;
                    btAdd.Text = "Add";                   
                    lbNodes.Text = "Add: New ";
                  
                }
            }

        }
        #region Catch
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so the permission loading below still runs.
            exp.WriteToLog("GiftDetails.aspx.cs :PageLoad ", ex.ToString());
        }
        #endregion
       #region Finally
        finally
        {
            if (m_DBConn.State == ConnectionState.Open)
            {
                m_DBConn.Close();
            }
        }
       #endregion

        #region Xml Part Loading
        // Sits outside the try and runs on every request, postbacks included, so a missing or
        // unreadable role file throws from here; the file is named by the session LoginId plus
        // RoleAccess.XML.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // A null resolver stops the reader from fetching external resources such as DTDs.
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        XmlNode node = doc.DocumentElement;
        AddWithChildren(node, 1);

        // Both the Add and Edit permissions enable btAdd, because the same button saves new and
        // existing gifts.
        foreach (ListItem litm in lbNodes.Items)
        {
            switch (litm.ToString())
            {
                case "GiftMaster - Add":
                    btAdd.Enabled = true;
                    break;

                case "GiftMaster - Edit":
                    btAdd.Enabled = true;
                    break;
                case "GiftMaster - Delete":
                    btDelete.Enabled = true;
                    break;
            }
        }
        // An expiry in the past plus no-cache make the browser fetch the page again instead of
        // showing a cached copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        #endregion
    }


    #region Xml Method

    /// <summary>
    /// Walks the tree depth-first and adds each non-null node Value to lbNodes in document order;
    /// elements have a null Value, so text content is what gets listed. intLevel only carries the
    /// depth down and does not change the result.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strName = xnod.Value;
        if (strName != null)
        {
            lbNodes.Items.Add(strName);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    #endregion

    protected void btAdd_Click(object sender, EventArgs e)
    {
        char chrValue = '0';
        string strsql = "";

        lblErrorMsg.Text = "";

        #region values
        // A missing Id parameter also counts as edit mode here, but Id then stays null and the
        // save path below treats it as a new record.
        if (Request.QueryString["Id"] != "")
        {
            chrValue = '1';
            Id = Request.QueryString["id"];
        }
        #endregion
        #region Try
        try
        {
            #region strsql
            // Duplicate check on the exact trimmed name; in edit mode the record's own id is
            // excluded, so saving an unchanged name is allowed.
            if (chrValue == '0')
            {
                strsql = "SELECT ID FROM GIFTMASTER WHERE GIFTNAME='" + txtName.Text.Trim().Replace("'", "''") + "'";
            }
            else
            {
                strsql = "SELECT ID FROM GIFTMASTER WHERE GIFTNAME='" + txtName.Text.Trim().Replace("'", "''") + "' and ID <> '" + (Id ?? "").Replace("'", "''") + "'";
            }
            #endregion
            OdbcDataReader dr;
            dr = cmGen.SearchRecord(strConn, strsql);
            bool blnHasRows = dr.HasRows;
            dr.Close();

            #region Record Exists
            // A match with a blank name shows no message, yet still blocks saving because
            // blnHasRows is true.
            if ((blnHasRows == true) & txtName.Text.Trim() != "")
            {
                lblErrorMsg.Text = "Gift Already Exist";
            }
            #endregion
            #region Record Not Exists
            if ((blnHasRows == false))
            {
                #region New Record
                if (Id == "" || Id == null)
                {
                    // intId appears only in the audit text; the INSERT itself passes just the
                    // name.
                    int intId = cmGen.GetNextID(strConn, "GIFTMASTER", "ID");

                    #region Valuesbefore Operation

                    // Logs the session value valuesBeforeOperation as it stands; the timestamp
                    // uses a 12-hour clock without an AM/PM marker.
                    auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    #endregion

                    #region Insert
                    strsql = "INSERT INTO GIFTMASTER VALUES (?)";
                    OdbcCommand cmdInsert = new OdbcCommand(strsql, con);
                    cmdInsert.Parameters.AddWithValue("@GIFTNAME", txtName.Text);
                    con.Open();
                    cmdInsert.ExecuteNonQuery();
                    con.Close();
                    #endregion

                    #region Valuesafter Operation
                    valuesAfterOperation = "After Inserted Record into GIFTMASTER with Id=" + intId + ",Name=" + txtName.Text;
                    auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    #endregion
                }
                   #endregion

                #region Existing Record
                else
                {
                    #region ValuesBefore Operation
                    auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    #endregion

                   
                    #region Update
                    strsql = "UPDATE GIFTMASTER SET GIFTNAME = ? WHERE ID = ?";
                    // The after text is built before the update runs and logged while the
                    // connection is still open.
                    valuesAfterOperation = "After Updated Record into GIFTMASTER with Name=" + txtName.Text + ", Where Id=" + Id;
                    OdbcCommand cmdInsert = new OdbcCommand(strsql, con);
                    cmdInsert.Parameters.AddWithValue("@GIFTNAME", txtName.Text);
                    cmdInsert.Parameters.AddWithValue("@ID", Id);
                    con.Open();
                    cmdInsert.ExecuteNonQuery();

                    #region ValuesAfter Operation
                    auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    #endregion

                    con.Close();
                    #endregion
                }
                  #endregion

                // Refreshes the opener by clicking its btnSelectedRecord button, then closes this
                // popup.
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
               Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
            }
            #endregion
        }
        #region Catch and Finally
        catch (Exception ex)
        {
            // Errors are logged and swallowed, leaving the popup open.
            exp.WriteToLog("GiftDetailsr.aspx.cs:In btAdd_Click Function", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        #endregion
        #endregion

    }

    protected void btCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without saving and clears the pending before-values from session.
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
        Session.Remove("valuesBeforeOperation");
    }
    protected void btDelete_Click(object sender, EventArgs e)
    {
        if (Request.QueryString["Id"] != "")
        {
            Id = Request.QueryString["id"];

            #region ValuesBeforeOperation
            auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            #endregion
            #region Delete
            // Runs without a try block, so a failing delete throws out of the handler before the
            // after-audit and the closing script.
            OdbcCommand cmdGift = new OdbcCommand("DELETE GIFTMASTER WHERE ID = ?", con);
            cmdGift.Parameters.AddWithValue("@ID", Id ?? "");
            con.Open();
            cmdGift.ExecuteNonQuery();
            con.Close();
            #endregion

            #region ValuesAfterOperation
            // The gift name comes from the textbox as posted.
            valuesAfterOperation = "After Deleted Record From GiftMaster With ID=" + Id + ",GiftName=" + txtName.Text;
            auditTrial.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            #endregion

            // The null check lets the popup close even when the opener has no btnSelectedRecord
            // button.
            string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click();}self.close();</SCRIPT>";

            Response.Write(strScript);

            Session.Remove("valuesBeforeOperation");

        }

    }
}
