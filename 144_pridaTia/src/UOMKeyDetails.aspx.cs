/*
 * A popup page that shows, adds, edits and deletes one row of the UOMKey table, chosen by the "id"
 * query string. Page_Load first runs checkAccess, which sets the shared connection and the
 * accessDenied flag; it then reads the user's role XML into the lbNodes list box and uses its
 * entries to enable the Update and Delete buttons. With an id, the row's key and formula fill the
 * text boxes, and InsertUpdate updates that row; without one, the page is in add mode and
 * InsertUpdate inserts. After a save, or a delete without errors, script written to the response
 * clicks btnSelectedRecord on the opener window and closes the popup.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace pridaTia
{
    public class UOMKeyDetails : System.Web.UI.Page, IRequiresSessionState
    {
        protected UserControl_RedirectToLogin ucId;
        protected Label lblHeading;
        protected Label lblUOMKey;
        protected TextBox txtUOMKey;
        protected Label lblFormula;
        protected TextBox txtFormula;
        protected Label errLabel;
        protected Button btnUpdate;
        protected Button btnDelete;
        protected Button btnCancel;
        protected ListBox lbNodes;
        protected HtmlForm form1;

        GenClass objGen = new GenClass();
        Export exp = new Export();
        string UOMKeyID = "";
        string Formula = "";
        string query = "";
        protected string strIndent = string.Empty;
        /// <summary>
        /// Set again on each load that has an id, so the instance created here is only a starting
        /// value.
        /// </summary>
        private OdbcDataAdapter GloballyDa = new OdbcDataAdapter();
        OdbcCommand cmd;
        /// <summary>
        /// Opened and closed by checkAccess, then reused by Page_Load's row read.
        /// DbDataAdapter.Fill opens a closed connection for the call and closes it afterwards.
        /// </summary>
        OdbcConnection con;
        OdbcCommand cm;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Convert.ToBoolean returns false for a missing setting, so checkAccess then sends
        /// failures to DynamicLogin.html.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Set by checkAccess. Page_Load and both action handlers return early when it is true.
        /// </summary>
        private bool accessDenied = false;

        protected new DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)this.Context.Profile;
            }
        }
        protected new ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Must run before anything else. Response.Redirect(url, false) does not stop the page,
            // so only this flag keeps the rest of the load from running for a denied user.
            checkAccess();
            if (accessDenied)
                return;
            try
            {
                errLabel.Text = "";
                if (!Page.IsPostBack)
                {
                    lblHeading.Text = objGen.getLabelName("UOM").ToUpper();
                    // Drops the last two characters of the heading and appends " Key", so a
                    // heading "ABCDE" gives "ABC Key". A heading shorter than two characters
                    // throws, and the catch below logs it.
                    lblUOMKey.Text = lblHeading.Text.Substring(0, lblHeading.Text.Length - 2).ToUpper() + " Key";
                    //Add tree view items
                    XmlTextReader reader = new
                    XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + (string)Session["LoginId"] + "RoleAccess.XML"));
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(reader);
                    reader.Close();
                    // display the root element and all of its descendants
                    XmlNode node;
                    node = xmldoc.DocumentElement;
                    AddWithChildren(node, 1);
                    // This loop only ever turns the buttons on, and only when an entry matches
                    // "UOMKEY - Add" or "UOMKEY - Delete" exactly. Button.Enabled is kept in view
                    // state, so the click handlers see the value set here on the first load.
                    foreach (ListItem itm in lbNodes.Items)
                    {
                        switch (itm.ToString())
                        {
                            case "UOMKEY - Add":
                                btnUpdate.Enabled = true;
                                break;
                            case "UOMKEY - Delete":
                                btnDelete.Enabled = true;
                                break;
                        }
                    }

                    //End add tree view

                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        UOMKeyID = Request.QueryString["id"];
                        query = "select * from UOMKey where ID=?";
                        cmd = new OdbcCommand(query, con);
                        // The query-string text goes into a SmallInt parameter and is converted
                        // when the command runs. A non-numeric id throws, and the catch logs it,
                        // leaving the boxes empty.
                        cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.SmallInt)).Value=UOMKeyID;
                        GloballyDa = new OdbcDataAdapter(cmd);
                        DataSet ds = new DataSet();
                        GloballyDa.Fill(ds);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // Columns are read by position: the second and third columns of select
                            // * hold the key and the formula.
                            txtUOMKey.Text = ds.Tables[0].Rows[0][1].ToString();
                            // The key text is kept in session.
                            Session["UOMKey"] = txtUOMKey.Text;
                            Formula = ds.Tables[0].Rows[0][2].ToString();
                            txtFormula.Text = Formula;
                            
                        }
                    }
                    else { btnUpdate.Text = "Add"; btnDelete.Visible = false; }
                }

            }
            catch (Exception ex)
            {
                exp.WriteToLog("UOMKeyDetails.aspx.cs :Page_Load()", ex.Message);
            }
        }
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            // Rechecks on the server, so a postback cannot run a save the user's role entries did
            // not enable.
            if (accessDenied || !btnUpdate.Enabled)
                return;
            InsertUpdate();
        }
        protected void btnDelete_Click(object sender, EventArgs e)
        {
            if (accessDenied || !btnDelete.Enabled)
                return;
            // Fields are rebuilt on every request, so the id must be read again from the query
            // string.
            UOMKeyID = Request.QueryString["id"];
            // This local connection hides the field opened by checkAccess.
            OdbcConnection con = new OdbcConnection();
            con.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            try
            {
                // Counts UOMMaster rows whose UOMKey matches this row's key text and also appears
                // as a REPORTINGUOMID in pitem. Any nonzero count blocks the delete.
                query = "select count(*) from UOMMaster where UOMKey in(select distinct REPORTINGUOMID from pitem) and UOMKey is not null and UOMKey in(select UOMKey from UOMKey where ID=?)";
                cmd = new OdbcCommand(query, con);
                cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.SmallInt)).Value=UOMKeyID;
                con.Open();
                Object cnt = cmd.ExecuteScalar();
                cmd.Dispose();
                con.Close();
                // ExecuteScalar returns the count as an object, so it is compared through its
                // string form.
                if (cnt.ToString() == "0")
                {
                    query = "Delete UOMKey where id =?";
                    cmd = new OdbcCommand(query, con);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.NVarChar)).Value=UOMKeyID;
                    if (query != "")
                    {
                        con.Open();
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                        con.Close();
                    }
                }
                else
                {
                    errLabel.Text = "Can not delete " + lblHeading.Text.Substring(0, lblHeading.Text.Length - 2).ToUpper() + " Key as it is referenced by another table.";
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("UOMKeyDetails.aspx.cs :btnDelete_Click", ex.Message);
                errLabel.Text = "Error while Deleting UOM Key Master,Error : " + ex.Message;
            }
            finally
            {
                // Runs on every path. The popup closes only when no message was set, so a blocked
                // or failed delete keeps the window open with its error showing.
                if (errLabel.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }
        /// <summary>
        /// Walks the XML depth first in document order. Any node with a non-null Value (text, CDATA
        /// or comment nodes, but not elements) becomes a list item, and only element nodes recurse.
        /// For example, &lt;a&gt;&lt;b&gt;UOMKEY - Add&lt;/b&gt;&lt;/a&gt; adds the single item
        /// "UOMKEY - Add".
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            // The indent grows by two spaces per level: the root at level 1 gets two.
            strIndent = new string(' ', 2 * intLevel);
            String xd;
            xd = xnod.Value;
            if (xd != null)
            {
                lbNodes.Items.Add(xd);
            }
            if (xnod.NodeType == XmlNodeType.Element)
            {
                //' display the child nodes
                XmlNode xchild;
                if (xnod.HasChildNodes)
                {
                    xchild = xnod.FirstChild;
                    while (xchild != null)
                    {
                        AddWithChildren(xchild, intLevel + 1);
                        xchild = xchild.NextSibling;
                    }
                }
            }
        }
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }
        /// <summary>
        /// Access is denied only when the page's URL is registered in CONTROLMASTER and the user
        /// has no matching CONTROLACCESSRIGHTS row. A page that is not registered is allowed.
        /// </summary>
        private void checkAccess()
        {
            try
            {
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string url = HttpContext.Current.Request.FilePath;
                if (con.State == ConnectionState.Closed)
                    con.Open();
                string strCmdText = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where "
                + "CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and " +
                "CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strCmdText, con);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value=(string)Session["LoginId"];
                // Every slash is removed from the request path, so "/UOMKeyDetails.aspx" is
                // matched as "UOMKeyDetails.aspx" and "/a/B.aspx" as "aB.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value=url.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value=url.Replace("/", "");
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    accessDenied = true;
                    // Passing false keeps Redirect from ending the request. CompleteRequest skips
                    // the later pipeline stages, but the caller must still check accessDenied.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User do not have access rights");
                }
                else
                {
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User have access rights");
                }
                con.Close();
                exp.WriteToLog("UOMKeyDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure during the check, such as a database error, sends the user to a
                // login page.
                if (IsOktaLogin)
                    Response.Redirect("DefaultOkta.aspx");
                else
                    Response.Redirect("DynamicLogin.html");
                exp.WriteToLog("UOMKeyDetails.aspx.cs :Page Load ", ex.ToString());
            }
        }

        /// <summary>
        /// Validation returns before any connection opens. ODBC parameters are positional, so each
        /// Parameters.Add below must follow the order of the question marks in its query.
        /// </summary>
        private void InsertUpdate()
        {
            query = string.Empty;
            errLabel.Text = "";

            if (string.IsNullOrWhiteSpace(txtUOMKey.Text) || string.IsNullOrWhiteSpace(txtFormula.Text))
            {
                errLabel.Text = "Please Enter Key and Formula.";
                txtUOMKey.Focus();
                return;
            }

            using (OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {
                con.Open();

                // Check for duplicate UOMKey
                query = "SELECT COUNT(*) FROM UOMKey WHERE UOMKey = ?";
                // When editing, the row being edited is left out of the count, so saving an
                // unchanged key is not reported as a duplicate.
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    query += " AND ID <> ?";
                }

                using (OdbcCommand cmd = new OdbcCommand(query, con))
                {
                    cmd.Parameters.Add(new OdbcParameter("UOMKey", OdbcType.NVarChar)).Value=txtUOMKey.Text;
                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.SmallInt)).Value=Request.QueryString["id"];
                    }

                    Object count = cmd.ExecuteScalar();
                    // A null result is treated as no duplicate, while any count other than "0"
                    // stops the save.
                    if (count != null && count.ToString() != "0")
                    {
                        errLabel.Text = "Key Already Exists.";
                        txtUOMKey.Focus();
                        return;
                    }
                }

                try
                {
                    // Update or Insert logic
                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        query = "UPDATE UOMKey SET UOMKey = ?, UOMFormula = ? WHERE ID = ?";
                    }
                    else
                    {
                        query = "INSERT INTO UOMKey (UOMKey, UOMFormula) VALUES (?, ?)";
                    }

                    // For an update the ID parameter is added last, matching the WHERE ID = ?
                    // placed after the two SET values.
                    using (OdbcCommand cmd = new OdbcCommand(query, con))
                    {
                        cmd.Parameters.Add(new OdbcParameter("UOMKey", OdbcType.NVarChar)).Value=txtUOMKey.Text;
                        cmd.Parameters.Add(new OdbcParameter("UOMFormula", OdbcType.NVarChar)).Value=txtFormula.Text;
                        if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                        {
                            cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.SmallInt)).Value=Request.QueryString["id"];
                        }
                        cmd.ExecuteNonQuery();
                    }

                    // Reached only if ExecuteNonQuery did not throw. On failure, the catch shows
                    // the message and the popup stays open.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("UOMKeyDetails.aspx.cs :btnUpdate_Click", ex.Message);
                    errLabel.Text = "Error while creating UOM Key Master. Error: " + ex.Message;
                }
            }
        }

    }
}
