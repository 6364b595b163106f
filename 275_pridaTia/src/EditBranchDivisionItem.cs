namespace pridaTia {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data;
    using System.Data.Odbc;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Caching;
    using System.Web.DynamicData;
    using System.Web.Mobile;
    using System.Web.Profile;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.MobileControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Xml.Linq;
    
    public class EditBranchDivisionItem : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        protected UserControl_RedirectToLogin ucId;
        /// <summary>
        /// Supplies FillDropDown, which Page_Load uses to bind the division list on the first
        /// request.
        /// </summary>
        BranchDivItem Branchdivitem = new BranchDivItem();
        protected System.Web.UI.WebControls.Label lblBranchName; 
        protected System.Web.UI.WebControls.Label lblBranch; 
        protected System.Web.UI.WebControls.Label lblItemName; 
        protected System.Web.UI.WebControls.Label lblItem; 
        protected System.Web.UI.WebControls.Label lblDivision;
        protected System.Web.UI.WebControls.DropDownList cmbDivision; 
        protected System.Web.UI.WebControls.Button btUpdate;
        protected System.Web.UI.WebControls.Button btDelete;
        protected System.Web.UI.WebControls.Button btCancel;
        protected System.Web.UI.WebControls.Label lblErrorMsg;
        protected System.Web.UI.HtmlControls.HtmlForm frmEditBranch;
        /// <summary>
        /// Set in Page_Load before any button handler runs; every later connection in this class is
        /// built from it.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Shared SQL text, overwritten by each step just before its command is built, so a step
        /// must assign it before it creates its own OdbcCommand.
        /// </summary>
        private string query;
        /// <summary>
        /// BranchId, DivisionId and ItemId are the original key of the link being edited; they are
        /// filled on every request, from the query string or from session after a confirm round
        /// trip.
        /// </summary>
        private string BranchId;
        private string DivisionId;
        private string ItemId;
        /// <summary>
        /// Used only through WriteToLog to record failures, which are logged instead of being shown
        /// to the user.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Used only through AddToAuditLog, which records "Before" and "After" markers around each
        /// change, with the session id, the user id and a MM/dd/yyyy HH:mm:ss timestamp string.
        /// </summary>
        AreaTree auditTrail = new AreaTree();
        GenClass cmGen=new GenClass();
        /// <summary>
        /// Rebuilt by LogEntry and btDelete_Click each time they format an audit value, so no text
        /// carries over from one call to the next.
        /// </summary>
        System.Text.StringBuilder strOldValue;
        System.Text.StringBuilder strNewValue;
        /// <summary>
        /// Holds old and new values per column for LogEntry; Page_Load gives it four columns and
        /// two rows, in the order BranchId then DivisionId.
        /// </summary>
        System.Data.DataTable dtMasterInfo=new DataTable();
        OdbcConnection conUrl;
        OdbcCommand cm;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Read while the page object is built; a missing setting gives false, and any value other
        /// than true or false makes Convert.ToBoolean throw a FormatException.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Typed view of Context.Profile; the cast throws InvalidCastException if the profile is
        /// not a DefaultProfile.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }
        /// <summary>
        /// Typed view of the running application instance, cast to the global_asax class.
        /// </summary>
        protected new ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }
        protected void ucId_Init(object sender, System.EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Set only when Page_Load sends the user to Menu.aspx; CompleteRequest does not stop the
        /// page's own lifecycle, so the Click handlers still fire and must check this flag and
        /// return at once.
        /// </summary>
        private bool isAccessDenied;
        private void Page_Load(object sender, System.EventArgs e)
        {

            try
            {
                // This connection is used only for the access check and is closed on both exits of
                // the try block.
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                // The URL key is the request path with every slash removed, so
                // "/EditBranchDivisionItem.aspx" becomes "EditBranchDivisionItem.aspx" and
                // "/app/Edit.aspx" becomes "appEdit.aspx"; the CONTROLMASTER Url column has to
                // hold the value in that form.
                string is_demo = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the logged-in user has an access-rights entry for the
                // first CONTROLMASTER id whose Url matches this page.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = is_demo.Replace("/", "");

                // Tells whether the page is registered in CONTROLMASTER at all, whatever the
                // user's rights.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value= is_demo.Replace("/","");

                // ExecuteScalar returns null when there is no row, so access is denied only when
                // the page is registered and the user lacks a right to it; a page that is not
                // registered stays open to every user.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false to Redirect stops it from aborting the thread. CompleteRequest
                    // then skips the remaining pipeline events, and the return below skips the
                    // rest of Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("ItemMaster.aspx.cs :Page Load ", "");
            }
            catch (Exception eu)
            {
                // Any exception in the access check, such as a missing LoginId in session or a
                // failed connection, sends the user to one of two login pages chosen by the
                // IsOktaLogin setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }

                exp.WriteToLog("ItemMaster.aspx.cs :Page Load ", eu.ToString());
            }

            // ErrorLocation and ErrorPosition hold a breadcrumb of the step in progress; each
            // later step overwrites them.
            Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In btnSearch_Click()";
            Session["ErrorPosition"] = "Before creating the connection string";
            // GetValues returns null unless the posted form holds a txtVal field, which only the
            // confirm script written by btUpdate_Click adds.
            String[] Result = Request.Form.GetValues("txtVal");

            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            try
            { 
                connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

                // A posted txtVal means the user has just answered the "Overwrite Existing Data"
                // prompt, so the ids come from the session values stashed before the prompt was
                // shown.
                if (Result != null)
                {
                    BranchId = (String)Session["BranchId"];
                    DivisionId = (String)Session["DivisionId"];
                    ItemId = (String)Session["ItemId"];
                    // The script posts "1" when the user confirms, which runs the
                    // delete-and-reinsert in Update; "0" (cancel) just clears session and closes
                    // the popup.
                    if (Result[0] == "1")
                    {
                        Update();
                    }
                    else
                    {
                        close();
                    }
                }
                else
                {

                    // Without a confirm answer, the ids come from the URL the opener used to
                    // launch this popup.
                    BranchId = Request.QueryString["BranchId"];
                    DivisionId = Request.QueryString["DivisionId"];
                    ItemId = Request.QueryString["ItemId"];
               }

                // Row 0 is BranchId and row 1 is DivisionId, holding the values as loaded;
                // btUpdate_Click fills NewValue by these indexes, so the order must not change.
                dtMasterInfo.Rows.Add(new Object[]{"BranchDivisionItem","BranchId",BranchId,""});
                dtMasterInfo.Rows.Add(new Object[] { "BranchDivisionItem", "DivisionId", DivisionId, "" });

                // Captions, item and branch names and the dropdown are loaded on the first request
                // only; on postbacks ViewState brings them back.
                if (!IsPostBack)
                {

                    lblBranchName.Text = cmGen.getLabelName("BRANCH");
                    lblItemName.Text = cmGen.getLabelName("ITEM");
                    lblDivision.Text = cmGen.getLabelName("DIVISION");

                    // ODBC binds each ? placeholder by position, so the parameter names given here
                    // and below are ignored and only the order of Add calls matters.
                    query = ("select Item as Name from [dbo].[VW_PITEM] where ItemId= ?");
                    using (OdbcConnection conBranch = new OdbcConnection(connectionString))
                    {
                        using (OdbcCommand cmd1 = new OdbcCommand(query, conBranch))
                        {
                            cmd1.Parameters.AddWithValue("@ItemId", ItemId);
                            conBranch.Open();

                            // A missing item leaves the label empty; a NULL column comes back as
                            // DBNull, whose ToString is also empty.
                            lblItem.Text = cmd1.ExecuteScalar() != null ? cmd1.ExecuteScalar().ToString() : string.Empty;

                        }
                    }



                    // The branch name comes from subgroupmaster rows in the BRANCH group, matched
                    // on the branch id.
                    query = ("select Name from subgroupmaster where id= ? and groupid='BRANCH' ");
                    using (OdbcConnection conBranch = new OdbcConnection(connectionString))
                    {
                        using (OdbcCommand cmd1 = new OdbcCommand(query, conBranch))
                        {
                            cmd1.Parameters.AddWithValue("@id", BranchId);
                            conBranch.Open();
                            object result = cmd1.ExecuteScalar();
                            lblBranch.Text = result != null ? result.ToString() : string.Empty;
                        }
                    }
	
	

                    // Lists every DIVISION group entry, with Name as the shown text and id as the
                    // value that is read back as the selected division.
                    query = ("select name,id from subgroupmaster where groupid='DIVISION'");
                    cmbDivision.DataSource = Branchdivitem.FillDropDown(connectionString, @query, "subgroupmaster");
                    cmbDivision.DataTextField = "Name";
                    cmbDivision.DataValueField = "id";
                    cmbDivision.DataBind();
                    // Preselects the link's current division; ListControl throws if this value is
                    // not among the bound ids.
                    cmbDivision.SelectedValue = DivisionId;
                    Session["ErrorPosition"] = "After binding of the combo boxes";
                }

            }
            catch (OdbcException err)
            {
                exp.WriteToLog("EditBranchDivisionItem Page_Load Function", err.ToString());
                
            }
        }

        /// <summary>
        /// Replaces the link for this branch and item with the division the user chose, then copies
        /// that division onto the item's rows in other tables and closes the popup. Each step has
        /// its own try/catch that logs only the message and carries on, so a failed step does not
        /// stop the ones after it.
        /// </summary>
        public void Update()
        {
            Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In Update()";
            Session["ErrorPosition"] = "Before executing the query to delete and insert";


            // The new division is read from session, where btUpdate_Click stores the dropdown
            // selection under Divisionid1 before it shows the confirm prompt; the DivisionId field
            // still holds the original division.
            string ModifiedDivisionId = (string)Session["DivisionId1"];

            try
            {
                auditTrail.AddToAuditLog(
                ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID,
                                             (string)Session["UserId"], "Before Deleting BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                // Removes every link for this branch and item, whatever the division, so after the
                // insert below the pair has exactly one link when both steps succeed.
                query = "delete from branchdivisionitem where branchid= ? and itemid=?";

                try
                {
                    using (OdbcConnection con = new OdbcConnection(connectionString))
                    {
                        using (OdbcCommand cmd = new OdbcCommand(query, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("branchid", OdbcType.VarChar)).Value = BranchId;
                            cmd.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = ItemId;

                            con.Open();

                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                            cmd.ExecuteNonQuery();

                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                        }
                    }
                }
                catch (Exception eu)
                {
                    exp.WriteToLog("EditBranchDivisionItem Class, Update ", eu.Message);
                }

                auditTrail.AddToAuditLog(
                ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID,
                                             (string)Session["UserId"], "Deleted BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                // Narrower delete keyed on the original division as well.
                query = "delete from branchdivisionitem where branchid= ? and itemid= ? and divisionid = ?";
                
                try
                {
                    using (OdbcConnection con = new OdbcConnection(connectionString))
                    {
                        using (OdbcCommand cmd = new OdbcCommand(query, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("branchid", OdbcType.VarChar)).Value = BranchId;
                            cmd.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = ItemId;
                            cmd.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = DivisionId;

                            con.Open();

                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                            cmd.ExecuteNonQuery();

                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                        }
                    }
                }
                catch (Exception eu)
                {
                    exp.WriteToLog("EditBranchDivisionItem Class, Update ", eu.Message);
                }

                auditTrail.AddToAuditLog(
                ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID,
                                             (string)Session["UserId"], "Before Inserting BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                // Inserts the replacement link with the chosen division and the original branch
                // and item ids.
                query = "insert into branchdivisionitem(BranchId,DivisionId,ItemId) values (?,?,?)";

                try
                {
                    using (OdbcConnection con = new OdbcConnection(connectionString))
                    {
                        using (OdbcCommand cmd = new OdbcCommand(query, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("branchid", OdbcType.VarChar)).Value = BranchId;
                            cmd.Parameters.Add(new OdbcParameter("Divisionid", OdbcType.VarChar)).Value = ModifiedDivisionId;
                            cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = ItemId;

                            con.Open();

                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                            cmd.ExecuteNonQuery();

                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                        }
                    }
                }
                catch (Exception eu)
                {
                    exp.WriteToLog("EditBranchDivisionItem Class, Update ", eu.Message);
                }

                auditTrail.AddToAuditLog(
                ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID,
                                             (string)Session["UserId"], "Inserted BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                // Clone copies the columns but no rows; BranchId is logged with equal old and new
                // values, so LogEntry leaves it out, and only a division change appears in the
                // audit text, for example D1 to D2.
                DataTable dtLog = dtMasterInfo.Clone();
                dtLog.Rows.Add("BranchDivisionItem", "BranchId", BranchId, BranchId);
                dtLog.Rows.Add("BranchDivisionItem", "DivisionId", DivisionId, ModifiedDivisionId);
                LogEntry(dtLog, ItemId, "Update");



                DataSet dsTemp = new DataSet();

                // Loads the chosen division's id, name and alias; the UPDATE statements below read
                // them by position as columns 0, 1 and 2.
                query = "SELECT ID,NAME,ALIAS FROM SUBGROUPMASTER WHERE ID = ?";


                try
                {
                    using (OdbcConnection con = new OdbcConnection(connectionString))
                    {
                        using (OdbcCommand cmd = new OdbcCommand(query, con))
                        {
                            cmd.Parameters.AddWithValue("?", ModifiedDivisionId);
                            using (OdbcDataAdapter adp = new OdbcDataAdapter(cmd))
                            {
                                adp.Fill(dsTemp, "SubGroupMaster");
                            }
                        }
                    }
                }
                catch (Exception eu)
                {
                    exp.WriteToLog("EditBranchDivisionItem Class, Update ", eu.Message);
                }

                // If the lookup failed or found no row, indexing Tables[0].Rows[0] throws inside
                // this try, the error is logged, and PITEM stays unchanged.
                query = "UPDATE PITEM SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";


                try
                {
                    using (OdbcConnection con = new OdbcConnection(connectionString))
                    {
                        using (OdbcCommand cmd = new OdbcCommand(query, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("DIVISIONID", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][0].ToString();
                            cmd.Parameters.Add(new OdbcParameter("DIVISION", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][1].ToString();
                            cmd.Parameters.Add(new OdbcParameter("DIVISIONALIAS", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][2].ToString();
                            cmd.Parameters.Add(new OdbcParameter("ITEMID", OdbcType.VarChar)).Value = ItemId;

                            con.Open();

                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                            cmd.ExecuteNonQuery();

                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                        }
                    }
                }
                catch (Exception eu)
                {
                    exp.WriteToLog("EditBranchDivisionItem Class, Update ", eu.Message);
                }


                // The flag must be the exact lowercase string "true"; any other value or a missing
                // key skips the DISTRIBUTORITEM update.
                if (Session["flagIsDiffImport"] != null && Session["flagIsDiffImport"].ToString() == "true")
                {
                    query = "UPDATE DISTRIBUTORITEM SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";

                    try
                    {
                        using (OdbcConnection con = new OdbcConnection(connectionString))
                        {
                            using (OdbcCommand cmd = new OdbcCommand(query, con))
                            {
                                cmd.Parameters.Add(new OdbcParameter("DIVISIONID", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][0].ToString();
                                cmd.Parameters.Add(new OdbcParameter("DIVISION", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][1].ToString();
                                cmd.Parameters.Add(new OdbcParameter("DIVISIONALIAS", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][2].ToString();
                                cmd.Parameters.Add(new OdbcParameter("ITEMID", OdbcType.VarChar)).Value = ItemId;

                                con.Open();

                                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                                cmd.ExecuteNonQuery();

                                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                            }
                        }
                    }
                    catch (Exception eu)
                    {
                        exp.WriteToLog("EditBranchDivisionItem Class, Update ", eu.Message);
                    }
                }


                // PITEMCOMPETITION receives the same division id, name and alias as PITEM.
                query = "UPDATE PITEMCOMPETITION SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";


                try
                {
                    using (OdbcConnection con = new OdbcConnection(connectionString))
                    {
                        using (OdbcCommand cmd = new OdbcCommand(query, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("DIVISIONID", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][0].ToString();
                            cmd.Parameters.Add(new OdbcParameter("DIVISION", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][1].ToString();
                            cmd.Parameters.Add(new OdbcParameter("DIVISIONALIAS", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][2].ToString();
                            cmd.Parameters.Add(new OdbcParameter("ITEMID", OdbcType.VarChar)).Value = ItemId;

                            con.Open();

                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                            cmd.ExecuteNonQuery();

                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                        }
                    }
                }
                catch (Exception eu)
                {
                    exp.WriteToLog("EditBranchDivisionItem Class, Update ", eu.Message);
                }

                if (Session["flagIsDiffImport"] != null && Session["flagIsDiffImport"].ToString() == "true")
                {
                    query = "UPDATE DISTRIBUTORITEM SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";


                    try
                    {
                        using (OdbcConnection con = new OdbcConnection(connectionString))
                        {
                            using (OdbcCommand cmd = new OdbcCommand(query, con))
                            {
                                cmd.Parameters.Add(new OdbcParameter("DIVISIONID", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][0].ToString();
                                cmd.Parameters.Add(new OdbcParameter("DIVISION", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][1].ToString();
                                cmd.Parameters.Add(new OdbcParameter("DIVISIONALIAS", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][2].ToString();
                                cmd.Parameters.Add(new OdbcParameter("ITEMID", OdbcType.VarChar)).Value = ItemId;

                                con.Open();

                                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                                cmd.ExecuteNonQuery();

                                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                            }
                        }
                    }
                    catch (Exception eu)
                    {
                        exp.WriteToLog("EditBranchDivisionItem Class, Update ", eu.Message);
                    }
                }

                // Clears the stashed session values and writes the script that refreshes the
                // opener and closes the popup.
                close();

                Session["ErrorPosition"] = "After executing the query to delete and insert";
            }

            catch (OdbcException err)
            {
                exp.WriteToLog("EditBranchDivisionItem Update Function",  err.ToString());
                WriteToSelsalixAuditLog("Logging Out for Branch Division Item Linking Update(existing Data) with Exception");
            }
         }

        /// <summary>
        /// Ends the popup: removes the session values used for the confirm round trip, then writes
        /// a script that clicks the element with id btnSelectedRecord in the window that opened
        /// this page and closes this window. The script relies on the page having been opened from
        /// another window, since window.opener is otherwise null.
        /// </summary>
        public void close()
        {
                    Session["BranchId"] = null;
                    Session["DivisionId"] = null;
                    Session["ItemId"] = null;
                    Session["Divisionid1"] = null;
                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");   
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent attaches Load and the three Click handlers before base.OnInit, so on
        /// each request Page_Load runs before any button handler and sets the ids and connection
        /// string those handlers use.
        /// </summary>
        override protected void OnInit(EventArgs e)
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
            this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }

        #endregion

        /// <summary>
        /// Saves the dropdown choice for the link. If the branch and item have no link, it inserts
        /// one and copies the division at once; if a link exists, it writes a confirm prompt and
        /// defers the change to Update on the next request.
        /// </summary>
        private void btUpdate_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In btUpdate_Click()";
            Session["ErrorPosition"] = "Before executing the select and update query";
            try
            {
                // A missing BranchId gives null, which is not equal to "", so only an explicitly
                // empty value such as "?BranchId=&ItemId=5" skips the update.
                if (Request.QueryString["BranchId"] != "")
                {
                    WriteToSelsalixAuditLog("Logging in for Branch Division Item  Update");
                    // brid and itemid are the ids Page_Load read; divisionid is the division now
                    // selected in the dropdown.
                    string brid = BranchId;
                    string divisionid = cmbDivision.SelectedValue;
                    string itemid = ItemId;
                    Session["ErrorPosition"] = "After executing select count(*) from branchdivisionitem";
                    // Checks whether the exact branch, item and chosen division link already
                    // exists.
                    query = "select count(*) from branchdivisionitem where branchid = ? and itemid = ? and Divisionid = ?";
                    int count = 0;

                    try
                    {
                        using (OdbcConnection con = new OdbcConnection(connectionString))
                        {
                            using (OdbcCommand cmd = new OdbcCommand(query, con))
                            {
                                cmd.Parameters.AddWithValue("@branchid", brid);
                                cmd.Parameters.AddWithValue("@itemid", itemid);
                                cmd.Parameters.AddWithValue("@Divisionid", divisionid);
                                con.Open();
                                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                                // COUNT(*) always returns a row, so the null test only guards a
                                // result that cannot be read; count stays 0 if the query throws.
                                count = int.Parse(cmd.ExecuteScalar() != null ? cmd.ExecuteScalar().ToString() : "0");
                                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
                            }
                        }
                    }
                    catch (Exception eu)
                    {
                        exp.WriteToLog("EditBranchDivisionItem Class, btUpdate_Click ", eu.Message);
                    }


                    if (count == 0)
                    {
                        // The exact link is absent, so this checks whether the branch and item are
                        // linked under any other division.
                        query = "select count(*) from branchdivisionitem where branchid = ? and itemid = ?";

                        try
                        {
                            using (OdbcConnection con = new OdbcConnection(connectionString))
                            {
                                using (OdbcCommand cmd = new OdbcCommand(query, con))
                                {
                                    cmd.Parameters.AddWithValue("@branchid", brid);
                                    cmd.Parameters.AddWithValue("@itemid", itemid);
                                    con.Open();
                                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                                    count = int.Parse(cmd.ExecuteScalar() != null ? cmd.ExecuteScalar().ToString() : "0");
                                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
                                }
                            }
                        }
                        catch (Exception eu)
                        {
                            exp.WriteToLog("EditBranchDivisionItem Class, btUpdate_Click ", eu.Message);
                        }

                        Session["ErrorPosition"] = "After executing select count(*) from branchdivisionitem";

                        // No link at all for this branch and item: insert one directly, with no
                        // prompt and no delete.
                        if (count == 0)
                        {

                            auditTrail.AddToAuditLog(
                            ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID,
                                                         (string)Session["UserId"], "Before Updating BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            query = "insert into branchdivisionitem(BranchId,DivisionId,ItemId) values (?,?,?)";

                            try
                            {
                                using (OdbcConnection con = new OdbcConnection(connectionString))
                                {
                                    using (OdbcCommand cmd = new OdbcCommand(query, con))
                                    {
                                        cmd.Parameters.AddWithValue("?", brid);
                                        cmd.Parameters.AddWithValue("?", divisionid);
                                        cmd.Parameters.AddWithValue("?", itemid);
                                        con.Open();
                                        System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
                                        cmd.ExecuteNonQuery();
                                        System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
                                    }
                                }
                            }
                            catch (Exception eu)
                            {
                                exp.WriteToLog("EditBranchDivisionItem Class, btUpdate_Click ", eu.Message);
                            }

                            // Fetches the division's id, name and alias by position for the
                            // updates that follow, as in Update.
                            query = "SELECT ID,NAME,ALIAS FROM SUBGROUPMASTER WHERE ID = ?";

                            DataSet dsTemp = new DataSet();

                            try
                            {
                                using (OdbcConnection con = new OdbcConnection(connectionString))
                                {
                                    using (OdbcCommand cmd = new OdbcCommand(query, con))
                                    {
                                        cmd.Parameters.AddWithValue("?", divisionid);
                                        using (OdbcDataAdapter adp = new OdbcDataAdapter(cmd))
                                        {
                                            adp.Fill(dsTemp, "SubGroupMaster");
                                        }
                                    }
                                }
                            }
                            catch (Exception eu)
                            {
                                exp.WriteToLog("EditBranchDivisionItem Class, btUpdate_Click ", eu.Message);
                            }

                            query = "UPDATE PITEM SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";


                            try
                            {
                                using (OdbcConnection con = new OdbcConnection(connectionString))
                                {
                                    using (OdbcCommand cmd = new OdbcCommand(query, con))
                                    {
                                        cmd.Parameters.Add(new OdbcParameter("DIVISIONID", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][0].ToString();
                                        cmd.Parameters.Add(new OdbcParameter("DIVISION", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][1].ToString();
                                        cmd.Parameters.Add(new OdbcParameter("DIVISIONALIAS", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][2].ToString();
                                        cmd.Parameters.Add(new OdbcParameter("ITEMID", OdbcType.VarChar)).Value = itemid;

                                        con.Open();

                                        System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                                        cmd.ExecuteNonQuery();

                                        System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                                    }
                                }
                            }
                            catch (Exception eu)
                            {
                                exp.WriteToLog("EditBranchDivisionItem Class, btUpdate_Click ", eu.Message);
                            }


                            auditTrail.AddToAuditLog(
                            ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID,
                                                         (string)Session["UserId"], "Updated BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            // The flag must be the exact string "true" for DISTRIBUTORITEM to be
                            // updated.
                            if (Session["flagIsDiffImport"] != null && Session["flagIsDiffImport"].ToString() == "true")
                            {
                                query = "UPDATE DISTRIBUTORITEM SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";

                                try
                                {
                                    using (OdbcConnection con = new OdbcConnection(connectionString))
                                    {
                                        using (OdbcCommand cmd = new OdbcCommand(query, con))
                                        {
                                            cmd.Parameters.Add(new OdbcParameter("DIVISIONID", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][0].ToString();
                                            cmd.Parameters.Add(new OdbcParameter("DIVISION", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][1].ToString();
                                            cmd.Parameters.Add(new OdbcParameter("DIVISIONALIAS", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][2].ToString();
                                            cmd.Parameters.Add(new OdbcParameter("ITEMID", OdbcType.VarChar)).Value = itemid;

                                            con.Open();

                                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                                            cmd.ExecuteNonQuery();

                                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                                        }
                                    }
                                }
                                catch (Exception eu)
                                {
                                    exp.WriteToLog("EditBranchDivisionItem Class, btUpdate_Click ", eu.Message);
                                }
                                auditTrail.AddToAuditLog(
                                ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID,
                                                             (string)Session["UserId"], "Updated DISTRIBUTORITEM", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            }


                            query = "UPDATE PITEMCOMPETITION SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";


                            try
                            {
                                using (OdbcConnection con = new OdbcConnection(connectionString))
                                {
                                    using (OdbcCommand cmd = new OdbcCommand(query, con))
                                    {
                                        cmd.Parameters.Add(new OdbcParameter("DIVISIONID", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][0].ToString();
                                        cmd.Parameters.Add(new OdbcParameter("DIVISION", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][1].ToString();
                                        cmd.Parameters.Add(new OdbcParameter("DIVISIONALIAS", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][2].ToString();
                                        cmd.Parameters.Add(new OdbcParameter("ITEMID", OdbcType.VarChar)).Value = itemid;

                                        con.Open();

                                        System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                                        cmd.ExecuteNonQuery();

                                        System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                                    }
                                }
                            }
                            catch (Exception eu)
                            {
                                exp.WriteToLog("EditBranchDivisionItem Class, btUpdate_Click ", eu.Message);
                            }

                            if (Session["flagIsDiffImport"] != null && Session["flagIsDiffImport"].ToString() == "true")
                            {
                                query = "UPDATE DISTRIBUTORITEM SET DIVISIONID = ?,DIVISION = ?, DIVISIONALIAS = ? where ITEMID = ?";

                                try
                                {
                                    using (OdbcConnection con = new OdbcConnection(connectionString))
                                    {
                                        using (OdbcCommand cmd = new OdbcCommand(query, con))
                                        {
                                            cmd.Parameters.Add(new OdbcParameter("DIVISIONID", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][0].ToString();
                                            cmd.Parameters.Add(new OdbcParameter("DIVISION", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][1].ToString();
                                            cmd.Parameters.Add(new OdbcParameter("DIVISIONALIAS", OdbcType.VarChar)).Value = dsTemp.Tables[0].Rows[0][2].ToString();
                                            cmd.Parameters.Add(new OdbcParameter("ITEMID", OdbcType.VarChar)).Value = itemid;

                                            con.Open();

                                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

                                            cmd.ExecuteNonQuery();

                                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                                        }
                                    }
                                }
                                catch (Exception eu)
                                {
                                    exp.WriteToLog("EditBranchDivisionItem Class, btUpdate_Click ", eu.Message);
                                }
                            }

                            Session["ErrorPosition"] = "After executing update branchdivisionitem";

                            // Rows 0 and 1 are BranchId and DivisionId as set up in Page_Load;
                            // LogEntry writes only the columns whose value changed.
                            dtMasterInfo.Rows[0]["NewValue"] = brid;
                            dtMasterInfo.Rows[1]["NewValue"] = divisionid;
                            LogEntry( dtMasterInfo, ItemId, "Update");

                            WriteToSelsalixAuditLog("Logging out for Branch Division Item  Update");
                        }
                        else
                        {
                            // The branch and item are linked under another division: a small form
                            // with a hidden txtVal is written and submitted with "1" on OK or "0"
                            // on cancel, and Page_Load reads that value on the next request.
                            String strText = "<FORM NAME='frmEditBranch' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){frmEditBranch.txtVal.value='1';frmEditBranch.submit()}else{frmEditBranch.txtVal.value='0';frmEditBranch.submit()}</script>";
                            Response.Write(strText);
                            // These session values carry the original ids and the chosen division
                            // across the confirm round trip, since Page_Load reads them when
                            // txtVal is posted.
                            Session["BranchId"] = BranchId;
                            Session["DivisionId"] = DivisionId;
                            Session["ItemId"] = ItemId;
                            Session["Divisionid1"] = cmbDivision.SelectedValue;
                            dtMasterInfo.Rows[0]["NewValue"] = brid;
                            dtMasterInfo.Rows[1]["NewValue"] = cmbDivision.SelectedValue;
                        }
                    }
                    else
                    {

                        // The exact link already exists; the same prompt is written, and
                        // confirming makes Update delete and reinsert the link and copy the
                        // division again.
                        String strText1 = "<FORM NAME='frmEditBranch' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){frmEditBranch.txtVal.value='1';frmEditBranch.submit();}else{frmEditBranch.txtVal.value='0';frmEditBranch.submit(); }</script>";
                        Response.Write(strText1);
                        Session["BranchId"] = BranchId;
                        Session["DivisionId"] = DivisionId;
                        Session["ItemId"] = ItemId;
                        Session["Divisionid1"] = cmbDivision.SelectedValue;
                        dtMasterInfo.Rows[0]["NewValue"] = brid;
                        dtMasterInfo.Rows[1]["NewValue"] = cmbDivision.SelectedValue;
                    }
                    
      
                    WriteToSelsalixAuditLog("Logging out for Branch Division Item  Update");
                }
            }
            catch (OdbcException err)
            {
            
                // Only ODBC errors are caught; the inner steps log their own exceptions and carry
                // on.
                exp.WriteToLog("EditBranchDivisionItem btUpdate_Click Function", err.ToString());
                WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Update with exception");
            }
            
        }

        /// <summary>
        /// Deletes the exact branch, division and item link unless the division is assigned to any
        /// salesman in customerdivisionsalesman, in which case it shows a message and leaves the
        /// popup open.
        /// </summary>
        private void btDelete_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblErrorMsg.Text = "";
            string strError = "";
            Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In btDelete_Click()";
            Session["ErrorPosition"] = "Before executing the delete query";
            try
            {

                auditTrail.AddToAuditLog(
                ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID,
                                             (string)Session["UserId"], "Before Deleting BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                int intCount = 0;

                // The check covers every customerdivisionsalesman row for the division, not only
                // rows for this branch or item.
                query = "SELECT COUNT(*) FROM customerdivisionsalesman WHERE DivisionId = ?";

                try
                {
                    using (OdbcConnection con = new OdbcConnection(connectionString))
                    {
                        using (OdbcCommand cmd = new OdbcCommand(query, con))
                        {
                            cmd.Parameters.AddWithValue("?", DivisionId);
                            con.Open();
                            // A failed query leaves intCount at 0, so the delete below still goes
                            // ahead.
                            intCount = Convert.ToInt32(cmd.ExecuteScalar() != null ? cmd.ExecuteScalar() : "0");
                        }
                    }
                }
                catch (Exception eu)
                {
                    exp.WriteToLog("EditBranchDivisionItem Class, btDelete_Click ", eu.Message);
                }

                if (intCount > 0)
                {
                    strError = cmGen.getLabelName("SALESMAN");
                    // The last two characters are dropped from each label before it is used in the
                    // sentence, so both labels must be at least two characters long.
                    strError = strError.Substring(0, strError.Length - 2);
                    lblErrorMsg.Text = "Can't Delete Link as " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " is assigned to " + strError;
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging in for Branch Division Item Linking Delete");

                    // The delete has no try of its own; an ODBC error here goes to the outer
                    // catch, and since lblErrorMsg is still empty the popup still closes.
                    query = "DELETE FROM branchdivisionitem WHERE branchid = ? AND divisionid = ? AND itemid = ?";

                    using (OdbcConnection connection = new OdbcConnection(connectionString))
                    {
                        using (OdbcCommand command = new OdbcCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("?", BranchId);
                            command.Parameters.AddWithValue("?", DivisionId);
                            command.Parameters.AddWithValue("?", ItemId);
                            connection.Open();
                            command.ExecuteNonQuery();
                        }
                    }

                    strOldValue = new System.Text.StringBuilder();
                    // The old value has the form BranchDivisionItem_D_[BranchId:B1;Divisionid:D1]
                    // for branch B1 and division D1, with an empty new value.
                    strOldValue.Append("BranchDivisionItem_D_[BranchId:").Append(BranchId).Append(";Divisionid:").Append(DivisionId).Append("]");

                    WriteToSelsalixAuditLog("", ItemId, strOldValue.ToString(), "", "Delete");

                    WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Delete");
                }

                // This marker is written whether the delete ran or was refused.
                auditTrail.AddToAuditLog(
                ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID,
                                             (string)Session["UserId"], "Deleted BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                Session["ErrorPosition"] = "After executing delete branchdivisionitem";
            }
            catch (OdbcException err)
            {
            
                exp.WriteToLog("EditBranchDivisionItem btDelete_Click Function", err.ToString());
                WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Delete with Exception");
            }
            // The popup closes and refreshes the opener only when no refusal message was set;
            // otherwise it stays open to show lblErrorMsg.
            if (lblErrorMsg.Text == "")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }

        /// <summary>
        /// Closes the popup without any change and clears the session values from a confirm round
        /// trip.
        /// </summary>
        private void btCancel_Click(object sender, System.EventArgs e)
        {
            close();
        }

        /// <summary>
        /// Turns changed rows of an OldValue/NewValue table into two audit strings and writes them
        /// through the long form of WriteToSelsalixAuditLog. Rows whose trimmed values match are
        /// skipped; when no row differs, nothing is written.
        /// </summary>
        private void LogEntry(System.Data.DataTable MasterData, string MasterId, string strOperationType)
        {
            strOldValue = new System.Text.StringBuilder();
            strNewValue = new System.Text.StringBuilder();

            for (int i = 0; i < MasterData.Rows.Count; i++)
            {
                // Compares trimmed strings, so values that differ only by surrounding spaces count
                // as unchanged.
                if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                {
                    strOldValue.Append(MasterData.Rows[i]["ColumnName"].ToString().Trim()).Append(":").Append(MasterData.Rows[i]["OldValue"].ToString().Trim()).Append(";");
                    strNewValue.Append(MasterData.Rows[i]["ColumnName"].ToString().Trim()).Append(":").Append(MasterData.Rows[i]["NewValue"].ToString().Trim()).Append(";");
                }
            }

            // Worked case: BranchId B1 to B1 is skipped and DivisionId D1 to D2 gives
            // "DivisionId:D1;", which becomes "BranchDivisionItem_U_[DivisionId:D1]" once the
            // prefix is added, the trailing semicolon removed and the bracket closed.
            if (!String.IsNullOrEmpty(strOldValue.ToString()))
            {
                strOldValue.Insert(0, "BranchDivisionItem_U_[");
            }
            if (!String.IsNullOrEmpty(strNewValue.ToString()))
            {
                strNewValue.Insert(0, "BranchDivisionItem_U_[");
            }
            // Length is above zero only when the prefix was added, so the last character removed
            // is always the trailing semicolon.
            if (strOldValue.Length > 0)
            {
                strOldValue.Remove(strOldValue.Length - 1, 1);
                strOldValue.Append("]");
            }
            if (strNewValue.Length > 0)
            {
                strNewValue.Remove(strNewValue.Length - 1, 1).Append("]");
            }

            // Both builders are empty only when no row changed, and then no audit row is written.
            if (String.IsNullOrEmpty(strOldValue.ToString()) && String.IsNullOrEmpty(strNewValue.ToString()))
            {
                return;
            }


            WriteToSelsalixAuditLog("", MasterId, strOldValue.ToString(), strNewValue.ToString(), strOperationType);
        }

        /// <summary>
        /// Builds the insert for a short audit entry into the month table named by strTimeStamp;
        /// its five placeholders take, in order, user id, control name, description, IP address and
        /// session id, while MasterId, OperationType and the before and after values are stored as
        /// empty strings.
        /// </summary>
        public string getAuditLogQuery(string strTimeStamp)
        {
            return "INSERT INTO SelsalixAuditLog_" + strTimeStamp + " (UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress, SessionId) " +
                "VALUES (?, '', GETDATE(), ?, ?, '', '', '', ?, ?)";
        }

        /// <summary>
        /// Same month table as getAuditLogQuery, with nine placeholders in the order user id,
        /// master id, control name, description, operation type, before value, after value, IP
        /// address and session id; the database fills ChangeDateTime with GETDATE().
        /// </summary>
        public string getLogQuery(string strTimeStamp)
        {
            return "INSERT INTO SelsalixAuditLog_" + strTimeStamp + " (UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress, SessionId) " +
                "VALUES (?, ?, GETDATE(), ?, ?, ?, ?, ?, ?, ?)";
        }

        /// <summary>
        /// Writes a one-line audit entry, such as a logging-in or logging-out marker, into the
        /// current month's audit table, calling prCreateMonthWiseTables first if that table is
        /// absent. Every failure, including a missing UserId or IPAddress in session, is caught and
        /// logged, so auditing never stops the page.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            string strQuery = string.Empty;

            try
            {
                // The suffix is the four-digit year followed by the two-digit month: a one-digit
                // month such as 3 becomes "03" through LEFT('0' + '3', 2), and a two-digit month
                // such as 11 is used as it is.
                string strTimeStamp = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], @"SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string strTableName = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], @"SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strTimeStamp + "'");

                // ReturnScaler returns the count as a string, so "0" means the month table does
                // not exist yet and the procedure is called before the insert.
                if (strTableName == "0")
                {
                    string strAuditQuery = @"exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strAuditQuery);
                }

                query = getAuditLogQuery(strTimeStamp);

                using (OdbcConnection con = new OdbcConnection(connectionString))
                {
                    using (OdbcCommand cmd = new OdbcCommand(query, con))
                    {
                        cmd.Parameters.AddWithValue("?", Session["UserId"].ToString());
                        // ControlName is the file name of the request path, which is this page's
                        // own file name.
                        cmd.Parameters.AddWithValue("?", Path.GetFileName(Request.Path));
                        cmd.Parameters.AddWithValue("?", ChangeDescription);
                        cmd.Parameters.AddWithValue("?", Session["IPAddress"].ToString());
                        cmd.Parameters.AddWithValue("?", Session.SessionID);

                        con.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception eu)
            {
                exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", eu.ToString());
            }
        }



        /// <summary>
        /// Writes a full audit row with master id, operation type and before and after values into
        /// the current month's table, creating the table first as the short form does. Both
        /// LogEntry and btDelete_Click call it, and every failure is caught and logged.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            string strQuery = string.Empty;

            try
            {
                string strTimeStamp = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], @"SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string strTableName = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], @"SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strTimeStamp + "'");

                if (strTableName == "0")
                {
                    string strAuditQuery = @"exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strAuditQuery);
                }

                query = getLogQuery(strTimeStamp);

                using (OdbcConnection con = new OdbcConnection(connectionString))
                {
                    using (OdbcCommand cmd = new OdbcCommand(query, con))
                    {
                        // The nine values are added in the column order of getLogQuery, since ODBC
                        // matches them to the ? marks by position.
                        cmd.Parameters.AddWithValue("?", Session["UserId"].ToString());
                        cmd.Parameters.AddWithValue("?", MasterId);
                        cmd.Parameters.AddWithValue("?", Path.GetFileName(Request.Path));
                        cmd.Parameters.AddWithValue("?", ChangeDescription);
                        cmd.Parameters.AddWithValue("?", OperationType);
                        cmd.Parameters.AddWithValue("?", OldValue);
                        cmd.Parameters.AddWithValue("?", NewValue);
                        cmd.Parameters.AddWithValue("?", Session["IPAddress"].ToString());
                        cmd.Parameters.AddWithValue("?", Session.SessionID);

                        con.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception eu)
            {
                exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", eu.ToString());
            }
        }
    }
}
