/*
 * Backs a page, run in a window opened by another window, that shows one row of SURGEONMASTER so
 * it can be added, edited or deleted, and after a successful change refreshes the opener and
 * closes itself. Page_Load first checks the user's right to this page URL through CONTROLMASTER
 * and CONTROLACCESSRIGHTS. On the first request it loads the record named by the id query value,
 * and on every request it enables buttons from a per-user role XML file that AddWithChildren
 * flattens into lbNodes. The click handlers run after Page_Load and depend on the con connection
 * and the isAccessDenied flag it leaves behind.
 */
using System;

using System.Data;

using System.Configuration;


using System.Web;

using System.Web.Profile;

using System.Web.Security;

using System.Web.UI;

using System.Web.UI.WebControls;

using System.Web.UI.WebControls.WebParts;

using System.Web.UI.HtmlControls;

using System.Data.Odbc;

using System.Data.SqlClient;

using System.Xml;



namespace pridaTia

{
	public class SurgeonDetails : System.Web.UI.Page

	{

        protected UserControl_RedirectToLogin ucId;

        protected Label lblMode;

        protected Label lblName;

        protected TextBox txtName;

        protected RequiredFieldValidator rfvName;

        protected Label lblERPCode;

        protected TextBox txtERPCode;

        protected RequiredFieldValidator Requiredfieldvalidator2;

        protected Label lblPhone;

        protected TextBox txtContactNo;

        protected CompareValidator Comparevalidator3;

        protected Label lblArea;

        protected TextBox txtAreaName;

        protected Button btnGetTree;

        protected Button btnAddArea;

        protected DropDownList ddlArea;

        protected RequiredFieldValidator RequiredFieldValidator1;

        protected Label Label1;

        protected TextBox txtEmailId;

        protected RegularExpressionValidator RegularExpressionValidator1;

        protected Label errLabel;

        protected Label lblErrorMsg;

        protected Button btnUpdate;

        protected Button btnDelete;

        protected Button btnCancel;

        protected ListBox lbNodes;

        protected TextBox txtAreaID;

        protected ValidationSummary ValidationSummary1;

        protected HtmlForm Form1;



        private string strConn;

        private string strSqlConn;

        private string strLoginId;

        /// <summary>
        /// The logged-in user's AreaId read from UserMaster; it stays null when the user has no
        /// area, and in this page it is only written to the log.
        /// </summary>
        private string strAreaId;

        /// <summary>
        /// Created in Page_Load and reopened by btnUpdate_Click; it is never created when the
        /// access check redirects, which is why the handlers test isAccessDenied before touching
        /// it.
        /// </summary>
        private OdbcConnection con;

        private OdbcConnection conUrl;

        private OdbcCommand cmdUrl;



        GenClass dmGen = new GenClass();

        /// <summary>
        /// Shared by the access check, the record load and the update; ODBC binds ? markers by
        /// position, so parameters left over from an earlier step must be cleared before new ones
        /// are added.
        /// </summary>
        OdbcCommand cm = new OdbcCommand(); //Following query is executed to get the accessibility component on the control

        Export exp = new Export();

        //Following object stores the values of the various type of variables in one string

        String valuesBeforeOperation = "";

        /// <summary>
        /// Convert.ToBoolean turns a missing key (null) into false, so without the setting failures
        /// fall back to DynamicLogin.html.
        /// </summary>
        private bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

		protected DefaultProfile Profile

		{

            get { return (DefaultProfile)Context.Profile; }

		}

		protected  ASP.global_asax ApplicationInstance

		{

            get { return (ASP.global_asax)Context.ApplicationInstance; }

		}

		

		protected void ucId_Init(object sender, EventArgs e)

		{

			ucId.Redirect();

		}






		//This function is for to check the invalid URL and redirects PageControlAccess menu page.

		private bool isAccessDenied;
		/// <summary>
		/// Runs on every request before the click handlers: access check, connection setup, record
		/// load on the first request only, then role-based button enabling and no-cache headers.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)

		{

            try
            {

                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

                string strChkURL = System.Web.HttpContext.Current.Request.FilePath;

                if (conUrl.State == System.Data.ConnectionState.Closed)

                    conUrl.Open();

                string strQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId "
                    + " and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(strQuery, conUrl);



                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];

                // Slashes are stripped from the request path before matching Url, so
                // "/app/SurgeonDetails.aspx" is looked up as "appSurgeonDetails.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = (strChkURL.Replace("/", ""));



                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);

                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = (strChkURL.Replace("/", ""));



                // Access is refused only when the user has no rights row for this page and the
                // page is registered; a URL with no CONTROLMASTER row lets any user through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)

                {

                    // Redirect with false does not end the request, so the page lifecycle and
                    // postback handlers can still run; CompleteRequest, the isAccessDenied flag
                    // and the early return keep the rest of Page_Load and the handlers from
                    // acting.
                    Response.Redirect("Menu.aspx",false);

                    Context.ApplicationInstance.CompleteRequest();

                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }



                conUrl.Close();

                exp.WriteToLog("SurgeonDetails.aspx.cs :Page Load ", "");

            }

            catch (Exception ex)
            {
                // Any failure during the access check sends the user to a login page chosen by the
                // IsOktaLogin setting.
                if (_IsOktaLogin)
                    Response.Redirect("DefaultOkta.aspx");
                else
                    Response.Redirect("DynamicLogin.html");
                exp.WriteToLog("SurgeonDetails.aspx.cs :Page Load ", ex.ToString());

            }

            // appSettings keys are matched without regard to case, so this reads the same entry as
            // "ConnectionString" above.
            strConn = ConfigurationManager.AppSettings["connectionstring"];

            strSqlConn = ConfigurationManager.AppSettings["SqlConnectionString"];



            strLoginId = (String)Session["LoginId"];



            con = new OdbcConnection(strConn);



            try

            {

                con.Open();

                OdbcCommand cmd = new OdbcCommand("select AreaId from UserMaster where id=?", con);

                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;

                object areaIdObj = cmd.ExecuteScalar();

                if (areaIdObj != null && areaIdObj != DBNull.Value)

                {

                    strAreaId = areaIdObj.ToString();

                }

                exp.WriteToLog("SurgeonDetails.aspx.cs :Page_Load()", Convert.ToString(strAreaId));

                // Rendered read-only so the user cannot type an area name; it is filled from the
                // SUBGROUPMASTER lookup.
                txtAreaName.Attributes.Add("readonly", "readonly");

                if (!Page.IsPostBack)
                {

                    // Drops the UserId and Url parameters left on cm by the access check; without
                    // this the SELECT by Id would bind three values to one marker.
                    cm.Parameters.Clear();

                    txtName.Focus();

                    lblArea.Text = dmGen.getLabelName("AREA");

                    Session["ErrorLocation"] = "Error in SurgeonDetails.aspx.cs :Page_Load()";

                    Session["ErrorPosition"] = "Before fillCombo()";

                    try

                    {

                        // A non-empty id selects update mode and loads that surgeon; an id value
                        // that is present but empty selects add mode.
                        if (Request.QueryString["id"] != "")
                        {

                            cm.Connection = con;

                            Session["ErrorPosition"] = "Before SELECT Query";

                            if (Request.QueryString["id"] != "")
                            {

                                Session["DistributorId"] = Request.QueryString["id"];

                            }

                            cm.CommandText = "SELECT SurgeonName, ERPCode, ContactNo, EmailId, AreaId FROM SURGEONMASTER WHERE Id = ?";

                            cm.Parameters.Add(new OdbcParameter("Id", OdbcType.Int)).Value = Request.QueryString["id"];

                            OdbcDataReader dr = cm.ExecuteReader();

                            if (dr.Read())
                            {
                                try
                                {
                                    if (dr["SurgeonName"] != DBNull.Value)

                                        txtName.Text = dr["SurgeonName"].ToString();

                                    if (dr["ERPCode"] != DBNull.Value)

                                        txtERPCode.Text = dr["ERPCode"].ToString();

                                    if (dr["ContactNo"] != DBNull.Value)

                                        txtContactNo.Text = dr["ContactNo"].ToString();

                                    if (dr["EmailId"] != DBNull.Value)

                                        txtEmailId.Text = dr["EmailId"].ToString();

                                    if (dr["AreaId"] != DBNull.Value)
                                    {
                                        txtAreaID.Text = dr["AreaId"].ToString();
                                        // The reader is closed before the area name lookup so the
                                        // connection is free for a second command.
                                        dr.Close();
                                        cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                                        cm.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = txtAreaID.Text;
                                        object txtAreaNameObj = cm.ExecuteScalar();
                                        if (txtAreaNameObj != null && txtAreaNameObj != DBNull.Value)
                                        {
                                            txtAreaName.Text = txtAreaNameObj.ToString();
                                        }

                                    }

                                    // Snapshot of name, contact number and ERP code kept in
                                    // session under valuesBeforeOperation; btnCancel_Click removes
                                    // it.
                                    valuesBeforeOperation = "Before Changes In DistributorDetails Record with Name=" + txtName.Text + ",ContactNo=" + txtContactNo.Text +

                                        ",ERPCode=" + txtERPCode.Text;

                                    Session["valuesBeforeOperation"] = valuesBeforeOperation;

                                }

                                catch (Exception ex)
                                {
                                    exp.WriteToLog("Page_Load:", ex.ToString());
                                }
                            }

                            lblMode.Text = "Update : " + txtName.Text;

                        }
                        else
                        {
                            // Add mode: nothing to delete, and the Update button inserts instead.
                            btnDelete.Visible = false;
                            btnUpdate.Text = "Add";
                            lblMode.Text = "Add: New ";
                        }

                    }

                    catch (OdbcException ex)

                    {

                        exp.WriteToLog("SurgeonDetails.aspx.cs :Page_Load()", ex.ToString());

                    }

                }
                // In add mode the current area id text is stored in session on every load,
                // postbacks included.
                if (Request.QueryString["id"] == "")

                    Session["AreaViewId"] = txtAreaID.Text;
                //This block is to check the accessibility of particular control (role wise)
                XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

                reader.WhitespaceHandling = WhitespaceHandling.None;

                // With no resolver, external references in the file are not fetched.
                reader.XmlResolver = null;

                XmlDocument AccessDoc = new XmlDocument();

                AccessDoc.Load(reader);

                reader.Close();



                XmlNode xNode = null;

                xNode = AccessDoc.DocumentElement;

                AddWithChildren(xNode, 1);

                // Each text value from the role file is compared with fixed permission names; any
                // entry that matches enables its button.
                foreach (ListItem allItems in lbNodes.Items)
                {



                    switch (allItems.ToString())
                    {
                        case "Surgeon - AddArea":

                            btnAddArea.Enabled = true;

                            break;

                        case "Surgeon - Edit":
                            // The Edit permission enables Update only when a record is loaded, and
                            // the Add permission only in add mode, so one button serves both
                            // rights.
                            if (Request.QueryString["id"] != "")
                            {

                                btnUpdate.Enabled = true;
                            }
                            break;
                        case "Surgeon - Add":
                            if (Request.QueryString["id"] == "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        case "Surgeon - Delete":

                            btnDelete.Enabled = true;

                            break;

                        default:

                            break;

                    }

                }

            }

            catch (Exception ex)
            {
                exp.WriteToLog("SurgeonDetails.aspx.cs :Page_Load()", ex.ToString());
            }
            finally

            {

                

                // Runs even after errors; the expiry in the past, zero Expires and no-cache make
                // the browser fetch the page again instead of showing a stored copy.
                if (con.State == System.Data.ConnectionState.Open)

                    con.Close();

                Response.Buffer = true;
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);

                Response.Expires = 0;

                Response.CacheControl = "no-cache";

            }
        }



		/// <summary>
		/// Walks the XML tree depth-first in document order and adds every non-null node value to
		/// lbNodes; element nodes have a null Value, so only text-like content is listed, e.g.
		/// &lt;a&gt;&lt;b&gt;x&lt;/b&gt;y&lt;/a&gt; adds "x" then "y".
		/// </summary>
		private void AddWithChildren(XmlNode xnod, int intLevel)

		{

			XmlNode xNodeChild;



            string TnName;

            TnName = xnod.Value;

            if (TnName != null)
            {
                lbNodes.Items.Add(TnName);

            }

            string strAttrValTotal;

            if (xnod.NodeType == XmlNodeType.Element)

            {

                XmlNamedNodeMap AttribColl;

                AttribColl = xnod.Attributes;

                foreach (XmlNode Attrib in AttribColl)

                {

                    strAttrValTotal = Attrib.Value;

                }

                // Only element nodes are descended into, so text nodes end the recursion.
                if (xnod.HasChildNodes)

                {

                    for (xNodeChild = xnod.FirstChild; xNodeChild != null; xNodeChild = xNodeChild.NextSibling)

                    {

                        AddWithChildren(xNodeChild, intLevel + 1);

                    }

                }

            }

        }



        /// <summary>
        /// Handlers are attached before base.OnInit so they are in place before the Load event
        /// fires.
        /// </summary>
        protected override void OnInit(EventArgs e)

		{

			// CODEGEN: This call is required by the ASP.NET Web Form Designer.

			InitializeComponent();

			base.OnInit(e);

		}

		
		/// <summary>
		/// Page_Load is attached to Load here together with the four button handlers.
		/// </summary>
		private void InitializeComponent()

		{

			this.btnAddArea.Click += new System.EventHandler(this.btnAddArea_Click);

			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);

			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);

			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

			this.Load += new System.EventHandler(this.Page_Load);

		}

        /// <summary>
        /// This event is fired when the Update button is clicked
        /// depending upon the passed QueryString parameter it will enter the record for the new distributor
        /// OR modifies the existing record for the distributor passed in the QueryString parameter
        /// </summary>
        /// <param name="sender">Event generating object</param>
        /// <param name="e">Standard Event</param>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            // Returns before con.Open because con was never created when access was denied.
            if (isAccessDenied)
            {
                return;
            }
            con.Open();
            String strDistributorId = "0";
            cm.Parameters.Clear();
            String strQuery = "";
            try
            {
                lblErrorMsg.Text = "";
                errLabel.Text = "";
                char intEntryMode = '0';
                // Query string keys are matched without regard to case, so "Id" reads the same
                // value as "id" in Page_Load.
                if (Request.QueryString["Id"] != "")
                {
                    intEntryMode = '1';
                    strDistributorId = Request.QueryString["Id"];
                }
                cm.Connection = con;
                // Rejects an ERP code already used by another surgeon; e.g. editing Id 12 with
                // code "A1" runs ERPCODE = 'A1' AND ID <> 12, so only some other row such as Id 15
                // with "A1" blocks the save.
                if (intEntryMode.Equals('0'))
                {
                    strQuery = "SELECT ID FROM SURGEONMASTER WHERE ERPCODE = ?";
                    cm.CommandText = strQuery;
                    cm.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = txtERPCode.Text.Trim();

                }
                else
                {
                    strQuery = "SELECT ID FROM SURGEONMASTER WHERE ERPCODE = ? AND ID <> ?";
                    cm.CommandText = strQuery;
                    cm.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = txtERPCode.Text.Trim();
                    cm.Parameters.Add(new OdbcParameter("ID", OdbcType.Int)).Value = strDistributorId;
                }
                // A timeout of 0 lets the command run without a time limit.
                cm.CommandTimeout = 0;
                OdbcDataReader dr1 = cm.ExecuteReader();
                if (dr1.HasRows)
                {
                    // Setting errLabel is what stops both the write and the closing script below.
                    errLabel.Text = "ERPCode Already Exist";
                }
                else
                {
                    dr1.Close();

                    cm.Parameters.Clear();

                    // strDistributorId keeps its "0" default in add mode, so that case takes the
                    // INSERT branch.
                    if (!String.IsNullOrEmpty(strDistributorId) && strDistributorId != "0")
                    {
                        strQuery = "UPDATE dbo.SURGEONMASTER SET SurgeonName = ?, ERPCode = ?, ContactNo = ?, EMailId = ?, AreaId = ? WHERE Id = ?";
                        cm.CommandText = strQuery;
                        cm.Parameters.Add(new OdbcParameter("SurgeonName", OdbcType.VarChar)).Value = txtName.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = txtERPCode.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("ContactNo", OdbcType.VarChar)).Value = txtContactNo.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("EMailId", OdbcType.VarChar)).Value = txtEmailId.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = txtAreaID.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("Id", OdbcType.Int)).Value = strDistributorId;


                    }
                    else
                    {
                        strQuery = "INSERT INTO dbo.SURGEONMASTER (SurgeonName, ERPCode, ContactNo, EMailId, AreaId) VALUES (?, ?, ?, ?, ?)";
                        cm.CommandText = strQuery;
                        cm.Parameters.Add(new OdbcParameter("SurgeonName", OdbcType.VarChar)).Value = txtName.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = txtERPCode.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("ContactNo", OdbcType.VarChar)).Value = txtContactNo.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("EMailId", OdbcType.VarChar)).Value = txtEmailId.Text.Trim();
                        cm.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = txtAreaID.Text.Trim();
                    }
                }
                if (errLabel.Text == "")
                {
                    cm.CommandTimeout = 0;
                    cm.ExecuteNonQuery();
                }
            }

            catch (Exception ex)
            {
                // Any failure is shown to the user through errLabel, which also keeps the window
                // open.
                errLabel.Text = ex.Message;
            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open) con.Close(); 
                // On success the opener's btnSelectedRecord is clicked so the list there reloads,
                // then this window closes.
                if (errLabel.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Closes the window without saving and drops the saved snapshot from session.
			Response.Write("<script language='javascript'> {self.close();} </script>");

            Session.Remove("valuesBeforeOperation");

		}

        /// <summary>
        /// This event is fired when user tries to delete the existing Distributor which he did not want
        /// It will then modify the database to delete the Distributor
        /// </summary>
        /// <param name="sender">Event generating Object</param>
        /// <param name="e">Standard Event</param>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            // Same guard as btnUpdate_Click: nothing is deleted after an access redirect.
            if (isAccessDenied)
            {
                return;
            }
            Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
            Session["ErrorPosition"] = "Before OdbcConnection()";
           
            // Uses its own connection opened from configuration instead of the page's con field,
            // so the transaction lives only within this handler.
            OdbcConnection con = new OdbcConnection();
           

            SqlConnection consql = new SqlConnection(strSqlConn);

            try

            {

                OdbcCommand cmd = new OdbcCommand();

                OdbcTransaction tran = null;

                errLabel.Text = "";


                con.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];

                con.Open();

                tran = con.BeginTransaction();

                cmd.Connection = con;

                cmd.Transaction = tran;


                consql.Open();

                // Usage is counted through the SQL Server connection string, while the delete
                // itself goes through ODBC.
                SqlCommand cmdsql = new SqlCommand("SELECT COUNT(*) FROM SALESADDITIONALDETAILS WHERE SurgeonId = @SurgeonId", consql);

                cmdsql.Parameters.Add(new SqlParameter("@SurgeonId", SqlDbType.VarChar)).Value = Request.QueryString["Id"];

                SqlDataReader dr = cmdsql.ExecuteReader();

                int chkstat = 0;

                while (dr.Read())

                {

                    // COUNT(*) returns a single row, so chkstat ends up holding that count.
                    chkstat = int.Parse(dr[0].ToString());



                }

                consql.Close();



                // A surgeon referenced by any SALESADDITIONALDETAILS row is not deleted; the
                // message is shown instead.
                if (chkstat >= 1)

                {

                    errLabel.Text = "Surgeon Already Exist in Other Tables.";

                }

                else

                {

                    String strQuery = "DELETE FROM SURGEONMASTER WHERE ID = ?";

                    cmd.CommandText = strQuery;

                    cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Int)).Value = Convert.ToInt32(Request.QueryString["Id"]);

                    cmd.ExecuteNonQuery();

                    // The delete takes effect only when the transaction is committed here.
                    tran.Commit();

                }

                if (errLabel.Text == "")

                {

                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>"); 
                }
            }
            catch (OdbcException ex)

                {

                    // Only ODBC errors are caught and logged; the window stays open because no
                    // closing script was written.
                    exp.WriteToLog("SurgeonDetails.aspx.cs :fillCombo()", ex.ToString());

                }

                finally

                {

                    if (con.State == ConnectionState.Open) con.Close();

                }



        }
       
        /// <summary>
        /// This method is called by the buttons fired to open other windows
        /// </summary>
        /// <param name="contents">contents to be passed as query string</param>
        private void GetScript(string contents)
        {
            // Opens contents in a new fixed-size, scrollable window and gives it focus.
            String strScript1 = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');mywin.location.href='" + contents + "';mywin.focus();</script>";
            Response.Write(strScript1);
        }

		private void btnAddArea_Click(object sender, System.EventArgs e)
		{
			// Opens the area entry page for the AREA group with an empty ID, i.e. for a new area.
			String strPageName = "AddNewArea.aspx?Group=AREA&ID=";

			GetScript(strPageName);            

		}

        protected void btnAddArea_Click1(object sender, EventArgs e)
        {
           
        }
	}
}
