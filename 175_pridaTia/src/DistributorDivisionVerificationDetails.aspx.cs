/*
 * Shows, adds, edits and deletes one distributor-division verification record, which holds a
 * distributor id, a division id, a validated flag and a validated-from date. Every load first
 * checks the request path against the user's access rights and redirects to the menu if the page
 * is registered but not granted. It then fills both dropdowns, loads the record named by the ID
 * and DIVISIONID query values on the first request, and enables buttons from a per-user role XML
 * file. The click handlers check the isAccessDenied flag set during load, write through their own
 * connections, and on success emit script that refreshes the opener window and closes this one.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Xml;
using System.Collections.Generic;

namespace pridaTia
{
    /// <summary>
    /// Runs as a child window: on success it clicks the opener's btnSelectedRecord element and
    /// closes itself.
    /// </summary>
    public class DistributorDivisionVerificationDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {  
        protected System.Web.UI.HtmlControls.HtmlHead HEAD1;
        protected System.Web.UI.ScriptManager Scriptmanager3;
        protected System.Web.UI.WebControls.Label lblMode;
        protected System.Web.UI.WebControls.Label lblDistributor;
        protected System.Web.UI.WebControls.DropDownList ddlDistributor;
        protected System.Web.UI.WebControls.Label lblDivision;
        protected System.Web.UI.WebControls.DropDownList ddlDivision;
        protected System.Web.UI.WebControls.Label lblValidatedFromDate;
        protected System.Web.UI.WebControls.TextBox lblFromDt;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected System.Web.UI.WebControls.CheckBox chkIsValidated;
        protected System.Web.UI.WebControls.ListBox lbNodes;
        protected System.Web.UI.WebControls.Label errLabel;
        protected System.Web.UI.WebControls.Button btnUpdate;
        protected System.Web.UI.WebControls.Button btnDelete;
        protected System.Web.UI.WebControls.Button btnCancel;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        /// <summary>
        /// cm is reused: first for the access check on conUrl, then repointed at con to load the
        /// record.
        /// </summary>
        GenClass dmGen = new GenClass();
        OdbcCommand cm = new OdbcCommand();
        Export exp = new Export();
        Report rpt = new Report();
        String strConn, strLoginId;
        OdbcConnection con;
        /// <summary>
        /// IsValidated and strValidatedFromDate only carry values between steps of one handler;
        /// they are not kept across postbacks.
        /// </summary>
        Boolean IsValidated;
        String strValidatedFromDate;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Read once per page instance and only used to pick the login page when the access check
        /// throws.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }

        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Set when the access check redirects; click events are still raised after Load on a
        /// postback, so every button handler tests this flag first and returns.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Uses its own connection, closed on both exits of this block, so the record load
                // below opens a separate one.
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);               
                String url = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only if the logged-in user has a CONTROLACCESSRIGHTS entry for the
                // CONTROLMASTER control whose Url matches this page.
                String strSql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
                    "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and " +
                    "CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strSql, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Removes every slash from the path, so
                // "/DistributorDivisionVerificationDetails.aspx" becomes
                // "DistributorDivisionVerificationDetails.aspx", and "/app/Page.aspx" becomes
                // "appPage.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
                // Denies only when the page is registered in CONTROLMASTER and the user has no
                // right to it; a page with no CONTROLMASTER row passes the check.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false does not end the response, and CompleteRequest does not stop
                    // the page lifecycle, so the return and the isAccessDenied flag are what keep
                    // later code from running.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("ItemDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception _Ex)
            {
                // Any failure in the check, such as the database being unreachable, sends the user
                // to a login page.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("ItemDetails.aspx.cs :Page Load ", _Ex.ToString());
            }

            strConn = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
            strLoginId = (String)Session["LoginId"];

            con = new OdbcConnection(strConn);

            try
            {
                con.Open();
                if (!Page.IsPostBack)
                {
                    lblDistributor.Text = dmGen.getLabelName("DISTRIBUTOR");
                    lblDivision.Text = dmGen.getLabelName("DIVISION");

                    //to set date to current
                    DateTime dtCurrent = System.DateTime.Today;
                    // Joins day, month name from rpt.getMonthInWords and year with hyphens, with
                    // no zero padding of the day; this is the default when no stored date replaces
                    // it.
                    lblFromDt.Text = dtCurrent.Day + "-" + rpt.getMonthInWords(dtCurrent.Month) + "-" + dtCurrent.Year;

                    //fill combo
                    try
                    {
                        fillCombo();

                        // HttpRequest.QueryString returns null for an absent key, and null != ""
                        // is true, so add mode needs "id=" present and empty; a missing id takes
                        // the edit branch.
                        if (Request.QueryString["id"] != "")
                        {
                            // conUrl was closed above, so the reused command has to move to con
                            // before it can execute.
                            cm.Connection = con;
                            if (Request.QueryString["ID"] != "")
                            {
                                // Stores the edited keys in session for use elsewhere; this page
                                // itself reads them from the query string.
                                Session["DistributorId"] = Request.QueryString["ID"];
                            }

                            if (Request.QueryString["DIVISIONID"] != "")
                            {
                                Session["DivisionId"] = Request.QueryString["DIVISIONID"];
                            }

                            cm.CommandText = "select DistributorId, DivisionId, IsValidated, ValidatedFromDate from dbo.DistributorDivisionVerification where DistributorId =  ? and DivisionId = ?";
                            // Clear is required because cm still holds the UserId and Url
                            // parameters from the access check; ODBC binds "?" by position, so
                            // DistributorId must come before DivisionId.
                            cm.Parameters.Clear();
                            cm.Parameters.AddWithValue("DistributorId", Request.QueryString["ID"]);
                            cm.Parameters.AddWithValue("DivisionId", Request.QueryString["DIVISIONID"]);
                            OdbcDataReader dr = cm.ExecuteReader();

                            if (dr.Read())
                            {
                                try
                                {
                                    // SelectedValue throws if the stored id is not among the
                                    // dropdown items; the catch below shows the message instead of
                                    // failing the page.
                                    ddlDistributor.SelectedValue = dr["DistributorId"].ToString().Trim();
                                    ddlDivision.SelectedValue = dr["DivisionId"].ToString().Trim();
                                    // A DBNull IsValidated makes this cast throw, which lands in
                                    // the same catch.
                                    IsValidated = (Boolean)dr["IsValidated"];

                                    if (IsValidated == true)
                                    {
                                        chkIsValidated.Checked = true;
                                    }
                                    else
                                    {
                                        chkIsValidated.Checked = false;
                                    }

                                    if ((dr["ValidatedFromDate"] != System.DBNull.Value))
                                    {
                                        // Takes the first ten characters of the value's string
                                        // form, turns '-' into '/', and parses it as dd/MM/yyyy.
                                        // For example, "07-03-2024 00:00:00" becomes "07/03/2024",
                                        // which is shown as "07/Mar/2024". Any other string layout
                                        // throws and is caught below.
                                        DateTime dt = DateTime.ParseExact(dr["ValidatedFromDate"].ToString().Substring(0, 10).Replace("-", "/"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                        lblFromDt.Text = dt.ToString("dd/MMM/yyyy");

                                    }

                                }
                                catch (Exception err)
                                {
                                    exp.WriteToLog("DistributorDivisionVerificationDetails.aspx.cs :Page_Load()", err.ToString());
                                    errLabel.Text = "The stored record could not be loaded completely: " + err.Message;
                                }
                            }
                        }
                        else
                        {
                            // Add mode hides Delete and relabels Update; the buttons are enabled
                            // separately by the role check after this block.
                            btnDelete.Visible = false;
                            btnUpdate.Text = "Add";
                            lblMode.Text = "Add: New ";
                        }
                    }
                    catch (OdbcException oErr)
                    {
                        exp.WriteToLog("DistributorDivisionVerificationDetails.aspx.cs :Page_Load()", oErr.ToString());
                    }

                }
                //set user rights to access controls
                XmlTextReader XReader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                // Skipping whitespace keeps indentation text nodes out of lbNodes, which are then
                // compared as exact strings.
                XReader.WhitespaceHandling = WhitespaceHandling.None;
                // With no resolver, the file's DTDs and external entities are not fetched.
                XReader.XmlResolver = null;
                XmlDocument XDoc = new XmlDocument();
                XDoc.Load(XReader);
                XReader.Close();

                XmlNode xNode = XDoc.DocumentElement;

                // Flattens every text value in the role file into lbNodes; the matching below
                // relies on those exact strings.
                AddWithChildren(xNode, 1);

                foreach (System.Web.UI.WebControls.ListItem li in lbNodes.Items)
                {
                    switch (li.ToString())
                    {
                        case "DistributorDivisionVerification - Edit":
                            // The Edit right enables Update only in edit mode (id not empty), and
                            // the Add right enables it only in add mode (id present and empty).
                            if (Request.QueryString["id"] == "")
                            {

                            }
                            else
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        case "DistributorDivisionVerification - Add":
                            if (Request.QueryString["id"] == "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        case "DistributorDivisionVerification - Delete":
                            //delete ability is allowed for new record too...
                            btnDelete.Enabled = true;
                            break;
                    }

                }
            }
            catch (Exception err)
            {
                exp.WriteToLog("DistributorDivisionVerificationDetails.aspx.cs :Page_Load()", err.ToString());
            }
            finally
            {
                // con is closed here on every path; the headers then set an already-past expiry
                // and no-cache so the browser refetches the page instead of showing a stale copy.
                if (con.State == ConnectionState.Open)
                    con.Close();
                Response.Buffer = true;
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
            }
        }

        /// <summary>
        /// Walks the XML depth-first, recursing through each element's children in document order.
        /// It adds the Value of each node that has one, such as text, CDATA and comment nodes;
        /// elements have a null Value. Attributes are not child nodes, so they are never visited.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            string nodeName;
            XmlNode xChildNode;
            nodeName = xnod.Value;
            if (nodeName != null)
                lbNodes.Items.Add(nodeName);

            if (xnod.NodeType == XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {

                    xChildNode = xnod.FirstChild;
                    while (xChildNode != null)
                    {
                        //recursive call to children of node
                        AddWithChildren(xChildNode, intLevel + 1);
                        xChildNode = xChildNode.NextSibling;
                    }
                }
            }
        }

        /// <summary>
        /// Both dropdowns get a placeholder at index 0, and btnUpdate_Click relies on that by
        /// rejecting SelectedIndex 0 as "nothing chosen".
        /// </summary>
        private void fillCombo()
        {
            try
            {
                ddlDivision.DataSource = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "select Id, Name from SUBGROUPMASTER where GroupId = 'DIVISION' order by Name");
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataValueField = "id";
                ddlDivision.DataBind();
                // Drops the label's last two characters to form the prompt, so "Division :" gives
                // "Select Division". A label shorter than two characters makes Substring throw an
                // exception that the OdbcException catch does not handle.
                ddlDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));

                //fill distributor dropdown

                String sqldistributor = "select distinct DistributorId as id,Distributor as name from PDistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like ('%' + a.UserAreaId + '%')) order by name";
                DataSet dsnl = new DataSet();
                using (OdbcConnection odcon = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    OdbcCommand odcomm = new OdbcCommand(sqldistributor, odcon);
                    // The single positional parameter is the login id; the "?" name is only a
                    // label.
                    odcomm.Parameters.AddWithValue("?", strLoginId);
                    OdbcDataAdapter odda = new OdbcDataAdapter(odcomm);
                    // Fill opens and closes the connection itself, and the using block disposes it
                    // afterwards.
                    odda.Fill(dsnl);
                }
                ddlDistributor.DataSource = dsnl;
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            }
            catch (OdbcException oErr)
            {
                exp.WriteToLog("DistributorDivisionVerification.aspx.cs :fillCombo()", oErr.ToString());
            }
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Wires the button and Load handlers before base.OnInit, so they are attached before any
        /// lifecycle event fires.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        #region ButtonEvents
        /// <summary>
        /// Validates both selections, rejects a duplicate pair, then inserts in add mode or updates
        /// the original pair in edit mode. Success is signalled only by errLabel staying empty,
        /// which the finally block checks before closing the window.
        /// </summary>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                errLabel.Text = "";
                // Index 0 is the placeholder inserted by fillCombo.
                if (ddlDistributor.SelectedIndex != 0 && ddlDivision.SelectedIndex != 0)
                {
                    if (chkIsValidated.Checked == true)
                    {
                        IsValidated = true;
                    }
                    else
                    {
                        IsValidated = false;
                    }

                    // A cleared date box falls back to today in dd-MMM-yyyy; the text is sent to
                    // the database as a string either way.
                    if (lblFromDt.Text.Length > 0)
                    {
                        strValidatedFromDate = lblFromDt.Text;
                    }
                    else
                    {
                        strValidatedFromDate = System.DateTime.Now.ToString("dd-MMM-yyyy");
                    }

                    String checkQuery = "select DistributorId from dbo.DistributorDivisionVerification where DistributorId = ? and DivisionId = ?";
                    String insertQuery = "insert into DistributorDivisionVerification values ( ?,?,?,?)";
                    // Rewrites the key columns too, so editing can move a record to a different
                    // distributor/division pair; the where clause uses the original pair from the
                    // query string.
                    string updateQuery = "update DistributorDivisionVerification set IsValidated = ?, ValidatedFromDate = ?, DistributorId = ?, DivisionId = ? where DistributorId = ? and DivisionId = ?";

                    using (OdbcConnection thisConnection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                    {
                        thisConnection.Open();

                        using (OdbcCommand checkCommand = new OdbcCommand(checkQuery, thisConnection))
                        {
                            checkCommand.Parameters.AddWithValue("DistributorId", ddlDistributor.SelectedValue.ToString());
                            checkCommand.Parameters.AddWithValue("DivisionId", ddlDivision.SelectedValue.ToString());

                            using (OdbcDataReader dr = checkCommand.ExecuteReader())
                            {
                                // A row for the selected pair counts as a duplicate unless it is
                                // the record being edited. For example, while editing 12/5, saving
                                // 12/5 passes, but switching to 12/6 when 12/6 exists fails. The
                                // return still runs the finally block, and the non-empty label
                                // stops the close script.
                                if (dr.HasRows && !(ddlDistributor.SelectedValue.ToString() == Request.QueryString["ID"] && ddlDivision.SelectedValue.ToString() == Request.QueryString["DIVISIONID"]))
                                {
                                    errLabel.Text = "Same entry already exist";
                                    return;
                                }

                            }
                            // Query-string keys are case-insensitive, so "DivisionId" reads the
                            // same value as "DIVISIONID"; insert happens only when both keys are
                            // present and empty.
                            if (Request.QueryString["DivisionId"] == "" && Request.QueryString["ID"] == "")
                            {
                                using (OdbcCommand insertCommand = new OdbcCommand(insertQuery, thisConnection))
                                {
                                    // The insert has no column list, so the values must follow the
                                    // table's column order: distributor, division, validated flag,
                                    // date.
                                    insertCommand.Parameters.AddWithValue("?", ddlDistributor.SelectedValue.ToString());
                                    insertCommand.Parameters.AddWithValue("?", ddlDivision.SelectedValue.ToString());
                                    insertCommand.Parameters.AddWithValue("?", IsValidated);
                                    insertCommand.Parameters.AddWithValue("?", strValidatedFromDate);
                                    insertCommand.ExecuteNonQuery();
                                }
                            }
                            else
                            {
                                using (OdbcCommand updateCommand = new OdbcCommand(updateQuery, thisConnection))
                                {
                                    // The names are labels only; ODBC binds these six values in
                                    // the order of the "?" marks in updateQuery.
                                    updateCommand.Parameters.AddWithValue("IsValidated", IsValidated);
                                    updateCommand.Parameters.AddWithValue("ValidatedFromDate", strValidatedFromDate);
                                    updateCommand.Parameters.AddWithValue("DistributorId", ddlDistributor.SelectedValue.ToString());
                                    updateCommand.Parameters.AddWithValue("DivisionId", ddlDivision.SelectedValue.ToString());
                                    updateCommand.Parameters.AddWithValue("OrigDistributorId", Request.QueryString["ID"]);
                                    updateCommand.Parameters.AddWithValue("OrigDivisionId", Request.QueryString["DIVISIONID"]);
                                    updateCommand.ExecuteNonQuery();


                                }
                            }
                        }
                    }
                }
                else
                {
                    errLabel.Text = "Please Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " and " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2);
                }
            }
            catch (Exception _Ex)
            {
                // Any exception message goes to errLabel, which also stops the refresh-and-close
                // script below.
                errLabel.Text = _Ex.Message;
            }
            finally
            {
                // con is the load-time connection, normally already closed by Page_Load's finally.
                if (con.State == ConnectionState.Open)
                    con.Close();

                if (errLabel.Text == "")
                {
                    //refresh parent window grid view
                    Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");

                    //close child window
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }

        /// <summary>
        /// Closes the window without refreshing the opener and drops the valuesBeforeOperation
        /// session entry.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Response.Write("<script language='javascript'> {self.close();} </script>");
            Session.Remove("valuesBeforeOperation");
        }

        /// <summary>
        /// Deletes the pair currently selected in the dropdowns, not the pair from the query
        /// string.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection thisConnection = new OdbcConnection();
            try
            {
                OdbcTransaction myTrans = null;
                errLabel.Text = "";
                try
                {
                    String sql;
                    sql = "DELETE FROM DistributorDivisionVerification WHERE DistributorId = ? and DivisionId = ?";
                    using (OdbcConnection thisConnection1 = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                    {
                        thisConnection1.Open();

                        using (OdbcCommand thisCommand3 = new OdbcCommand(sql, thisConnection1))
                        {
                            // Two positional parameters: distributor first, then division,
                            // matching the "?" order in sql.
                            thisCommand3.Parameters.AddWithValue("DistributorId", ddlDistributor.SelectedValue.ToString());
                            thisCommand3.Parameters.AddWithValue("DivisionId", ddlDivision.SelectedValue.ToString());
                            thisCommand3.ExecuteNonQuery();
                        }
                    }
                }
                catch (OdbcException eSql)
                {
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                    }
                    // The error text goes both into the raw response and into errLabel; the label
                    // being non-empty is what keeps the window open.
                    Response.Write("Can't Delete Record !" + eSql.Message.ToString());
                    errLabel.Text = "Can't Delete Record !" + eSql.Message;
                }
                finally
                {
                    thisConnection.Close();
                }
                if (errLabel.Text == "")
                {
                    // Refreshes the opener and closes this window in one script, only after a
                    // delete with no error.
                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
                }
            }
            catch (OdbcException eErr)
            {
                // Logs ODBC errors raised outside the inner try.
                exp.WriteToLog("DistributorDivisionVerificationDetails : btnDelete_Click()", eErr.ToString());
            }
            finally
            {
                if (thisConnection.State == System.Data.ConnectionState.Open)
                {
                    thisConnection.Close();
                }
            }
        }

        /// <summary>
        /// Writes script that opens a 400x200 popup and navigates it to contents, which is placed
        /// as-is inside a single-quoted script string.
        /// </summary>
        private void GetScript(string contents)
        {
            String strscr = "<Script language=javascript>" +
            "mywin=window.open('','_blank','status=no,location=center," +
            "scrollbars=1,width=400,height=200,left=280,top=220');" +
            "mywin.location.href='" + contents + "';mywin.focus();</script>";
            Response.Write(strscr);
        }


        #endregion
    }

}
