/*
 * Adds, edits and deletes one row of GiftMaster in a popup window. Page_Load runs first: with an
 * id in the query string it loads that gift's name into txtName, and without one it sets the page
 * up for adding. It then fills lbNodes with the text values of the user's role-access XML file and
 * enables the buttons that match entries in that list. btAdd_Click checks for a duplicate name and
 * then inserts or updates, writing an audit entry before and after. btDelete_Click deletes by the
 * query-string id with the same auditing. Both end by writing script that clicks a button on the
 * opener window and closes this one.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data.Odbc;
using System.Xml; //XML

public partial class GiftDetails : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    CustomerClass Cust = new CustomerClass();
    AreaTree areaObj = new AreaTree();
    private AreaTree auditTrial = new AreaTree();
    Export exp = new Export();
    string valuesAfterOperation = "";
    /// <summary>
    /// Shared by btAdd_Click and btDelete_Click, which open it just before their command runs and
    /// close it afterwards; Page_Load uses its own connection instead.
    /// </summary>
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    private string strConn;
    private string strSqlConn;
    private OdbcCommand cm;
    private string strLoginId;
    /// <summary>
    /// This field is not kept between requests, so each click handler reads the id from the query
    /// string again instead of relying on the value Page_Load set.
    /// </summary>
    private string Id;

    //declaring profile 
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }
    //declaring application instance 
    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {
        lblTitle.Text = "Add/Edit Gift ";
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];//declaring variable for database

        OdbcConnection cnn = new OdbcConnection(strConn);


        try
        {
            // The login id is read before the connection opens because the role-access file path
            // further down needs it even when the database step fails.
            strLoginId = (string)Session["LoginId"];
            cnn.Open();

            // Only the first request loads the name; on postbacks txtName keeps what the user
            // typed through view state.
            if (!Page.IsPostBack)
            {
                txtName.Focus();

                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    Id = Request.QueryString["id"];
                    // Records progress in the session so a later error report can show how far the
                    // load got.
                    Session["ErrorPosition"] = "After OdbcConnection Open";

                    OdbcCommand cmd = new OdbcCommand();
                    cmd.Connection = cnn;
                    cmd.CommandText = "SELECT GiftName from GiftMaster Where Id = ?";
                    // ODBC binds parameters by position, so this value fills the single ? and the
                    // name "@Id" has no effect.
                    cmd.Parameters.AddWithValue("@Id", Request.QueryString["id"] ?? "");

                    OdbcDataReader drdEdit = cmd.ExecuteReader();
                    Session["ErrorPosition"] = "After ExecuteReader";

                    // If no row matches, txtName stays empty but the delete button is still shown
                    // below.
                    if (drdEdit.Read())
                    {
                        if (drdEdit["GiftName"] != DBNull.Value)
                        {
                            txtName.Text = drdEdit["GiftName"].ToString();
                        }
                    }
                    btDelete.Visible = true;
                }
                else //for add mode only
                {
                    btDelete.Visible = false;//btDelete is invisible in add mode
                    btAdd.Text = "Add";
                    lbNodes.Text = "Add: New ";
                }
                
            }//end of if postback

        }
        catch (Exception ex)
        {
            // Any database error is logged and swallowed, so the page still renders; the finally
            // block closes the connection in every case.
            exp.WriteToLog("GiftDetails.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            if (cnn.State == System.Data.ConnectionState.Open)
            {
                cnn.Close();
            }
        }

        //*****To Open the Respective Window strictly as per the Security Rights given for the User Start Here******//

            //Create an XmlTextReader to read XML file from Hard Disk.
            XmlTextReader xmlreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\"+strLoginId+"RoleAccess.XML"));
            //Set WhiteSpaceHandling to None
            xmlreader.WhitespaceHandling = WhitespaceHandling.None;
            //Create a new Xml Document
            XmlDocument xmldoc = new XmlDocument();		
            //Load the XmlReader to your XmlDocument instance	
            xmldoc.Load(xmlreader); 
            //Close the reader		
            xmlreader.Close();
            //Create a new Xml Node, It will be the root node for the XML
            XmlNode rootnode = xmldoc.DocumentElement;
            //Fill the list of access rights starting from the root node.		
            this.AddWithChildren(rootnode, 1);

            // lbNodes now holds every text value found in the XML file. A button is only ever
            // enabled here, never disabled, so its starting state comes from the page markup. The
            // file read above sits outside the try block, so an exception from it is not caught by
            // this page.
            foreach (ListItem str in lbNodes.Items)
            {
                switch (str.ToString())
                {
                    case "GiftMaster - Add":
                        btAdd.Enabled = true;
                        break;
                    // Edit enables the same button as Add because btAdd_Click does both the insert
                    // and the update.
                    case "GiftMaster - Edit":
                        btAdd.Enabled = true;
                        break;
                    case "GiftMaster - Delete":
                        btDelete.Enabled = true;
                        break;
                }
            }
        //*****To Open the Respective Window strictly as per the Security Rights given for the User End Here******//

            Response.Buffer = true;
            // Together with the next two lines, this sets the response as already expired and not
            // cacheable, so the browser fetches the page again instead of reusing a stored copy
            // with stale rights.
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
    }

    #region *****To Open the Respective Window strictly as per the Security Rights given for the User Start Here******//

    /// <summary>
    /// Walks the XML tree depth-first and adds every node whose Value is non-null to lbNodes.
    /// Elements have a null Value, so &lt;Root&gt;&lt;Item&gt;GiftMaster -
    /// Add&lt;/Item&gt;&lt;/Root&gt; adds only the text "GiftMaster - Add".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            string strName = xnod.Value;
            if (strName != null)
            {
                lbNodes.Items.Add(strName);
            }
        }
        // Only element nodes are descended into, since their child nodes include the text nodes
        // that carry the values.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            //Recursion is used to get to each and every node of the XML File.
            if (xnod.HasChildNodes)
            {
                XmlNode xn;
                // Visits the children in document order through sibling links, so lbNodes lists
                // entries in the order they appear in the file.
                for (xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                {
                    AddWithChildren(xn, intLevel + 1);
                }
            }
        }
    }
    #endregion *****To Open the Respective Window strictly as per the Security Rights given for the User End Here******//

    protected void btAdd_Click(object sender, EventArgs e)
    {
        // addWhere '1' makes the duplicate check exclude the row with id strWhere, so a row being
        // edited does not count as a duplicate of itself.
        string strWhere = "0";
        char addWhere = '0';
        lblErrorMsg.Text = "";
        string cmdtext = "";
        if (Request.QueryString["Id"] != "")
        {
            addWhere = '1';
            Id = Request.QueryString["id"];
            strWhere = Id ?? "";
        }
        


        try
        {

            if (addWhere == '0')
            {
                // Single quotes are doubled for SQL, so the name O'Brien becomes 'O''Brien' inside
                // the query text.
                cmdtext = "SELECT ID FROM GIFTMASTER WHERE GIFTNAME='" + txtName.Text.Trim().Replace("'", "''") + "'";
            }
            else
            {
                cmdtext = "SELECT ID FROM GIFTMASTER WHERE GIFTNAME='" + txtName.Text.Trim().Replace("'", "''") + "' and ID <> '" + strWhere.Replace("'", "''") + "'";
            }


            OdbcDataReader dr = cmGen.SearchRecord(strConn, cmdtext); //calling public function of General class
            // HasRows is copied before the reader is closed so the reader is not held open during
            // the insert or update.
            bool blnHasRows = dr.HasRows;
            dr.Close();

            // A match blocks the save entirely. The message is shown only when the name is
            // non-blank.
            if (blnHasRows == true && txtName.Text.Trim() != "")
            {
                lblErrorMsg.Text = "Gift Already Exist";
            }
            if (blnHasRows == false) //no row in table - the gift does not exist yet
            {
            

                // An empty id means add mode, so a new row is inserted; otherwise the row with
                // that id is updated.
                if (Id == null || Id == "")  //inserting gift record 
                {
                    // Nid is used only in the audit text; the INSERT itself supplies just the
                    // name.
                    int Nid = cmGen.GetNextID(strConn, "GIFTMASTER", "ID");

                    //auditing operation
                    auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"],(string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    // The statement lists no columns, so its one value must match the table's
                    // column layout.
                    cmdtext = "INSERT INTO GIFTMASTER VALUES (?)";
                    OdbcCommand odd = new OdbcCommand(cmdtext, con);
                    odd.Parameters.AddWithValue("@GiftName", txtName.Text);
                    con.Open();
                    odd.ExecuteNonQuery();
                    con.Close();

                    valuesAfterOperation = "After Inserted Record into GIFTMASTER with Id=" + Nid +",Name=" + txtName.Text;

                    //auditing operation
                    auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"],valuesAfterOperation,DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")); 
                }
                else // updating gift record
                {
                    //auditing operation
                    auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"],(string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    // The parameters below must be added in this order, name then id, because ODBC
                    // fills the ? marks by position.
                    cmdtext = "UPDATE GIFTMASTER SET GIFTNAME = ? WHERE ID = ?";
                    valuesAfterOperation = "After Updated Record into GIFTMASTER with Name=" + txtName.Text + ", Where Id=" + Id;
                    OdbcCommand odd = new OdbcCommand(cmdtext, con);
                    odd.Parameters.AddWithValue("@GiftName", txtName.Text);
                    odd.Parameters.AddWithValue("@Id", Id);
                    con.Open();
                    odd.ExecuteNonQuery();
                    //auditing operation
                    auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"],valuesAfterOperation,DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    // The second audit entry is written while con is still open; the connection is
                    // closed only after it.
                    con.Close();



                 }
                // Runs only after a save. It clicks btnSelectedRecord on the opener window, then
                // the next line closes this popup.
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");

                
            }//end of dr.HasRows==false
        }
        catch (Exception Ex)
        {
            // Errors are logged and not shown to the user, and the popup stays open; the finally
            // block closes con if a failure left it open.
            exp.WriteToLog("GiftDetailsr.aspx.cs:In btAdd_Click Function", Ex.ToString());
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
        
    }

    /// <summary>
    /// Closes the popup without saving and drops the before-values that were stored in the session
    /// for auditing.
    /// </summary>
    protected void btCancel_Click(object sender, EventArgs e)
    {
        string strCancel = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strCancel);
        Session.Remove("valuesBeforeOperation");
    }
    /// <summary>
    /// Has no try block, so a database error here propagates out of the handler.
    /// </summary>
    protected void btDelete_Click(object sender, EventArgs e)
    {
        if (Request.QueryString["Id"] != "")
        {
            Id = Request.QueryString["id"];

            auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            OdbcCommand odd = new OdbcCommand("DELETE GIFTMASTER WHERE ID = ?", con);
            odd.Parameters.AddWithValue("@Id", Id ?? "");

            con.Open();
            odd.ExecuteNonQuery();
            con.Close();
            // txtName.Text holds the posted value, so the audit entry records the name shown when
            // Delete was clicked.
            valuesAfterOperation = "After Deleted Record From GiftMaster With ID=" + Id + ",GiftName=" + txtName.Text;
            auditTrial.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            // Unlike the save path, this checks that the opener's button exists before clicking
            // it.
            string strCancel = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click();}self.close();</SCRIPT>";
            Response.Write(strCancel);

            Session.Remove("valuesBeforeOperation");
        }
    }
}
