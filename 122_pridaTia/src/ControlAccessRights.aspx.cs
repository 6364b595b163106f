/*
 * Lets an administrator pick a user group and a user, see the menu controls as a grid of
 * checkboxes, and save the ticked set as that user's rows in CONTROLACCESSRIGHTS. An MVP checkbox
 * switches between two separate sets of controls, and a second tab pushes menu selections and a
 * role to a remote API. Every request first runs checkAccess, which redirects a user who has no
 * right on the control registered for this page's URL. Go calls fillDataGrid to load CONTROLMASTER
 * and tick the user's current rights. Update follows the tab index kept in ViewState: on the first
 * tab, iterateGrid deletes the user's rights for the current mode and reinserts the ticked
 * controls with the controls they depend on, after which the grid is reloaded and an XML file of
 * the login user's rights is rewritten.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web.Configuration;
using static System.Web.HttpContext;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using ProClaimzAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace pridaTia
{
	public partial class frmControlAccessRights : System.Web.UI.Page
	{
		protected void ucId_Init(System.Object sender, System.EventArgs e)
		{
			this.ucId.Redirect();
		}



		/// <summary>
		/// Client for the remote menu and role API; every remote call below builds its address from
		/// strAPIUrl plus a route.
		/// </summary>
		private ProClaimzAPI.ProClaimzAPI proClaimzAPI = new ProClaimzAPI.ProClaimzAPI();
		/// <summary>
		/// Holds the CONTROLMASTER and CONTROLACCESSRIGHTS tables that fillDataGrid loads, and that
		/// the paging handlers replace with the DataSet kept in session under "ds". Page fields are
		/// rebuilt on every request, so fillDataGrid clears it before filling.
		/// </summary>
		DataSet oDS = new DataSet();
		Export exp = new Export();
		GenClass objGen = new GenClass();
		AreaTree areaObj = new AreaTree();
		/// <summary>
		/// Used only by createRightsXML: writer creates an empty file when none exists, and
		/// xmlWriter then writes the XML content into it.
		/// </summary>
		private FileStream writer;
		private XmlTextWriter xmlWriter;
		/// <summary>
		/// Login id of the signed-in user, copied from session on every Page_Load. createRightsXML
		/// names its file after it and queries its rights, and LoadUserList passes it to the
		/// children procedure.
		/// </summary>
		string strLoginId;
		/// <summary>
		/// Audit text written by the save and delete methods; valuesAfterOperation is rebuilt
		/// before each audit write so every entry names the user or control that changed.
		/// </summary>
		string valuesBeforeOperation = "";
		string valuesAfterOperation = "";
		/// <summary>
		/// Base address taken from app settings. Routes are appended directly, for example
		/// "menu/GetSingleSignOnUserDetails?clientUserId=5", so the setting has to end with a slash
		/// for the joined address to be well formed.
		/// </summary>
		private string strAPIUrl = System.Configuration.ConfigurationManager.AppSettings["ProClaimzApiUrl"];

        #region Page Load Event
        /// <summary>
        /// Connection and the two commands used only by checkAccess: cm looks for the user's right
        /// on this page, and cmdUrl checks whether the page is registered at all.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cm;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Picks the login page that checkAccess falls back to when its check throws.
        /// Convert.ToBoolean turns a missing setting (null) into false and throws on any text other
        /// than true or false.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// checkAccess runs first on every request, postbacks included, so a user without rights is
        /// redirected before any control is filled. The dropdowns are bound only on the first
        /// request; on postbacks they come back from view state.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
		{
            checkAccess();
            strLoginId = (string)Session["LoginId"];
			// The fetch and back buttons appear only when the page is opened with
			// IsMenuAccessRight in the query string, whatever its value.
			if (Request.QueryString["IsMenuAccessRight"] != null)
			{
				btnFetchAccessRight.Visible = true;
				btnBack.Visible = true;
			}
			
			if (!this.Page.IsPostBack)
			{
				// Reads SETTINGS.Name for the MVPAccess row. The MVP checkbox is shown only when
				// the text is true in any case; "false", any other text, an empty value or a
				// missing row all hide it. The TRUE/FALSE test keeps bool.Parse from throwing on
				// text such as "yes".
				string mvpAccess = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'MVPAccess'");
				if (!string.IsNullOrEmpty(mvpAccess))
				{
					if (mvpAccess.ToUpper() == "TRUE" || mvpAccess.ToUpper() == "FALSE")
					{
						chkMVP.Visible = bool.Parse(mvpAccess);
					}
					else
					{
						chkMVP.Visible = false;
					}


				}
				else
				{
					chkMVP.Visible = false;
				}
                //Fetch user groups from UserType table and populate data to Dropdownlist named as cmbAccessFor
                DataSet dsAccessFor = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "select distinct UserGroup from UserType  where id<>4 order by UserGroup");
				cmbAccessFor.DataSource = dsAccessFor;
				cmbAccessFor.DataTextField = "UserGroup";
				cmbAccessFor.DataValueField = "UserGroup";
				cmbAccessFor.DataBind();
				// The placeholder at index 0 is what btnGo_Click and btnUpdate_Click detect
				// through SelectedIndex 0 when no group has been chosen.
				cmbAccessFor.Items.Insert(0, "Select Access For");
				cmbAccessFor.SelectedValue = "0";
                valuesBeforeOperation = "Before Changes In ControlAccessRights Record with User=" + cmbUser.DataTextField;

            }
		}

        /// <summary>
        /// Lets the request through when the logged-in user has a CONTROLACCESSRIGHTS row for the
        /// control whose Url matches this page, or when no control is registered for the URL at
        /// all. Otherwise it logs and redirects to Menu.aspx. The URL key is the request path with
        /// every slash removed, so /ControlAccessRights.aspx becomes ControlAccessRights.aspx. Any
        /// other exception, such as a failed connection, sends the user to a login page.
        /// </summary>
        private void checkAccess()
        {
            try
            {
                conUrl = new System.Data.Odbc.OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string url = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // ODBC binds the ? markers by position, not by name, so UserId has to be added
                // before Url to match the order of the markers in the SQL.
                string strsql1 = @"select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new System.Data.Odbc.OdbcCommand(strsql1, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

                cmdUrl = new System.Data.Odbc.OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

                // ExecuteScalar returns null when no row matches. Worked cases: a right row
                // exists, so the first test passes; no right row and an unregistered URL also
                // pass; no right row and a registered URL go to the else branch and are
                // redirected.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("ReportControlDetails.aspx.cs :Page Load ", "user have access rights");
                }
                else
                {
                    exp.WriteToLog("ReportControlDetails.aspx.cs :Page Load ", "user does not have access rights");
                    // The redirect ends the request at once, so no later page event runs; its
                    // ThreadAbortException is passed on by the first catch below.
                    conUrl.Close();
                    Response.Redirect("Menu.aspx", true);
                    Context.ApplicationInstance.CompleteRequest();
                }
                // Closes the connection on the allowed path; the denied path closes it before
                // redirecting, because the redirect ends the request.
                conUrl.Close();
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any failure other than the redirect above goes to a login page: DefaultOkta.aspx
                // when IsOktaLogin is true, DynamicLogin.html otherwise.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("ReportControlDetails.aspx.cs :Page Load ", ex.ToString());
            }
        }
        #endregion

        #region LoadfromDB Function
        /// <summary>
        /// Returns a DataSet holding one table named after tableName and filled by getQuery's
        /// SELECT. ODBC errors are logged and leave the DataSet empty instead of being thrown, so
        /// callers must check that the table exists. The ErrorLocation and ErrorPosition session
        /// values record the last step reached, a pattern repeated across this page.
        /// </summary>
        public DataSet LoadfromDB(string tableName, string WhereClause)
		{
			Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, LoadfromDB Function";
			Session["ErrorPosition"] = "Before OdbcConnection";
			string strConn = "";
			DataSet odset = new DataSet();
			strConn = ConfigurationManager.AppSettings["ConnectionString"];
			OdbcConnection odConn = new OdbcConnection(strConn.Trim());
			try
			{
				odConn.Open();
				Session["ErrorPosition"] = "After OdbcConnection";
				String strsql = "";
				strsql = getQuery(tableName, WhereClause);
				OdbcDataAdapter odcmd = new OdbcDataAdapter(strsql, odConn);
				// A CommandTimeout of 0 makes the ODBC command wait without limit for the query to
				// finish.
				odcmd.SelectCommand.CommandTimeout = 0;
				odcmd.Fill(odset, tableName);
				Session["ErrorPosition"] = "After Filling DataSet";
				odConn.Close();
				Session["ErrorPosition"] = "After Creating DataTable Object";
			}
			catch (OdbcException el)
			{
				exp.WriteToLog("ControlAccessRights ASPX.CS, LoadfromDB Function", el.ToString());
			}
			finally
			{
				if (odConn.State == ConnectionState.Open)
				{
					odConn.Close();
				}
			}
			return odset;
		}
		#endregion

		#region getQuery Function
		/// <summary>
		/// Joins the parts as given, so WhereClause must carry its own WHERE keyword, and the table
		/// must have a name column. Example: ("USERMASTER", "where IsActive = 1") gives "SELECT *
		/// FROM USERMASTER where IsActive = 1 ORDER BY name"; an empty clause leaves two spaces
		/// before ORDER BY.
		/// </summary>
		public static string getQuery(string tableName, string WhereClause)
		{
			//Build Select Query
			return "SELECT * FROM " + tableName + " " + WhereClause + " ORDER BY name";
		}
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Wires the user dropdown, the Go and Update buttons and Page_Load to their handlers
		/// before the base Init runs, so they are in place for the rest of the page lifecycle.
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmbUser.SelectedIndexChanged += new System.EventHandler(this.cmbUser_SelectedIndexChanged);
			this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
        #endregion

        #region cmbUser_SelectedIndexChanged
        /// <summary>
        /// Clears both messages and hides the role row and the tab container when another user is
        /// picked, so the grid ticked for the previous user cannot be saved for the new one until
        /// Go reloads it.
        /// </summary>
        protected void cmbUser_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			lblErrorMsg.Text = string.Empty;
			lblSuccessMsg.Text = string.Empty;
			trUserRole.Style.Add("display", "none");
			this.tabContainerMenu.Visible = false;
		}
		#endregion

		#region fillDataGrid Function
		/// <summary>
		/// Loads the controls the grid may offer and ticks those the user chosen in cmbUser already
		/// has. The offered set depends on the MVP checkbox and on the type of the signed-in user.
		/// Matching is done in memory by comparing ids, and then the grid is bound and favourite
		/// boxes are shown. ODBC errors are logged and leave the grid as it was.
		/// </summary>
		private void fillDataGrid()
		{
			Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, FillDataGrid Function";
			Session["ErrorPosition"] = "Before OdbcConnection";
			OdbcConnection odConn;
			string strConn = ConfigurationManager.AppSettings["ConnectionString"];
			odConn = new OdbcConnection(strConn.Trim());
            try
            {
                oDS.Clear();
                odConn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                OdbcDataAdapter oda;
                string sql = "";
                // The type of the signed-in user (session UserId, not the user being edited)
                // decides which pages are offered. Type "0" keeps LogFileViewer.aspx and
                // QueryExecuter.aspx, while every other type has those two URLs filtered out. The
                // value is also stored in session as AccessRightUserType.
                sql = "select Type from USERMASTER where ID= ?";
                string accessRightUserType;
				using (OdbcCommand cmd = new OdbcCommand(sql, odConn))
				{
					cmd.Parameters.AddWithValue("@UserId", (string)Session["UserId"]);
					accessRightUserType = (string)cmd.ExecuteScalar();
				}
				Session["AccessRightUserType"] = accessRightUserType;
                // In MVP mode the grid lists only controls with selected=1 that have an alias
                // other than '0' or no menu id. Otherwise it lists controls with a URL, a menu id
                // not starting with 05. and a selected flag other than 1. The selected flag thus
                // splits CONTROLMASTER into two disjoint sets that the two modes edit separately.
                if (chkMVP.Checked)
                {

                    sql = "Select * from CONTROLMASTER where isnull(selected,0)=1 and (alias<>'0' or menuid is null) order by MenuId ";

                }
				else if (accessRightUserType == "0")
				{
					sql = "Select * from CONTROLMASTER Where Url != '' and menuid not like '05.%' ";
				}
				else
				{
					sql = "Select * from CONTROLMASTER Where Url != '' and menuid not like '05.%' and Url <> 'LogFileViewer.aspx' and Url <> 'QueryExecuter.aspx' ";
				}
                // The non-MVP queries above have no ordering of their own, so the selected filter
                // and ORDER BY MenuId are appended here.
                if (!chkMVP.Checked)
                {
                    sql = sql + " and isnull(selected,0)!=1  order by MenuId ";
                }
                
                oda = new OdbcDataAdapter(sql, odConn);
                oda.SelectCommand.CommandTimeout = 0;
                oda.Fill(oDS, "CONTROLMASTER");
                oda.Dispose();
                Session["ErrorPosition"] = "After Filling DataSet CONTROLMASTER";
                // Loads the edited user's current rights, binding cmbUser's value to the single
                // marker. The same selected-flag filter as the grid is used, so rights that belong
                // to the other mode are ignored.
                sql = "Select ControlId,UserId,MenuId,IsFavoriteMenu From CONTROLACCESSRIGHTS,CONTROLMASTER Where userID =  ? and CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id ";
                if (chkMVP.Checked)
                {
                    sql = sql + " and isnull(selected,0)=1  ORDER BY ControlId DESC ";
                }
                else
                {
                    sql = sql + " and isnull(selected,0)!=1  ORDER BY ControlId DESC ";
                }
                oda = new OdbcDataAdapter(sql, odConn);
				oda.SelectCommand.Parameters.AddWithValue("@userID", cmbUser.SelectedValue.ToString());
				oda.Fill(oDS, "CONTROLACCESSRIGHTS");
                oda.Dispose();
                Session["ErrorPosition"] = "After Filling DataSet CONTROLACCESSRIGHTS";
                // Adds an IsFavoriteMenu column to the loaded CONTROLMASTER table, which the loops
                // below fill from the rights rows so the grid template can bind it.
                oDS.Tables["CONTROLMASTER"].Columns.Add("IsFavoriteMenu", typeof(System.Boolean));
                //Checking CheckBoxes Based on UserId
                if (chkMVP.Checked)
                {
					// Every row is reset to 0 first, so a control stays unticked unless a matching
					// rights row is found. From here on, the Selected column loaded by the query
					// means "the edited user has this right".
					for (int i = 0; i <= (oDS.Tables["CONTROLMASTER"].Rows.Count - 1); i++)
					{
						oDS.Tables["CONTROLMASTER"].Rows[i]["IsFavoriteMenu"] = 0;
						oDS.Tables["CONTROLMASTER"].Rows[i]["Selected"] = 0;
					}
					// For each rights row, the inner loop finds the grid row with the same Id,
					// ticks it, copies the favourite flag (the text "True" becomes 1, anything
					// else 0) and breaks at the first match. The work is rights rows times
					// controls comparisons.
					for (int i = 0; i < oDS.Tables["CONTROLACCESSRIGHTS"].Rows.Count; i++)
					{
						for (int j = 0; j <= (oDS.Tables["CONTROLMASTER"].Rows.Count - 1); j++)
						{
							if (oDS.Tables["CONTROLMASTER"].Rows[j]["Id"].ToString() == oDS.Tables["CONTROLACCESSRIGHTS"].Rows[i]["ControlId"].ToString())
							{
								Session["ErrorPosition"] = "Inside Nested For and If Before Checking CheckBox";
								oDS.Tables["CONTROLMASTER"].Rows[j]["Selected"] = 1;
								if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[i]["IsFavoriteMenu"].ToString() == "True")
								{
									oDS.Tables["CONTROLMASTER"].Rows[j]["IsFavoriteMenu"] = 1;
								}
								else
								{
									oDS.Tables["CONTROLMASTER"].Rows[j]["IsFavoriteMenu"] = 0;
								}
								break;
							}
						}
					}
                }
                else
                {
					for (int i = 0; i <= (oDS.Tables["CONTROLMASTER"].Rows.Count - 1); i++)
					{
						oDS.Tables["CONTROLMASTER"].Rows[i]["IsFavoriteMenu"] = 0;
						oDS.Tables["CONTROLMASTER"].Rows[i]["Selected"] = 0;
					}
					// Every CONTROLACCESSRIGHTS row is visited.
					for (int i = 0; i < oDS.Tables["CONTROLACCESSRIGHTS"].Rows.Count; i++)
					{
						// In normal mode only rights whose MenuId is longer than two characters
						// are ticked. A right on MenuId 02 stays unticked while 02.03 is ticked,
						// and an empty MenuId is never ticked. The short ids are the top-level
						// entries that UpdateControlAcess adds on its own when saving.
						for (int j = 0; j <= (oDS.Tables["CONTROLMASTER"].Rows.Count - 1); j++)
						{
							if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[i]["MenuId"].ToString().Length > 2 && oDS.Tables["CONTROLMASTER"].Rows[j]["Id"].ToString() == oDS.Tables["CONTROLACCESSRIGHTS"].Rows[i]["ControlId"].ToString())
							{
								Session["ErrorPosition"] = "Inside Nested For and If Before Checking CheckBox";
								oDS.Tables["CONTROLMASTER"].Rows[j]["Selected"] = 1;
								if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[i]["IsFavoriteMenu"].ToString() == "True")
								{
									oDS.Tables["CONTROLMASTER"].Rows[j]["IsFavoriteMenu"] = 1;
								}
								else
								{
									oDS.Tables["CONTROLMASTER"].Rows[j]["IsFavoriteMenu"] = 0;
								}
								break;
							}
						}
					}
                }
                // Marks the in-memory edits as accepted so every row reads as unchanged; nothing
                // in this step writes back to the database.
                oDS.AcceptChanges();
                odConn.Close();
                Session["ErrorPosition"] = "After Checking CheckBox";
                // ShowFavCheckbox has to run after DataBind, because it reads the grid items that
                // binding creates.
                grdControl.DataSource = oDS.Tables["CONTROLMASTER"];

                grdControl.DataBind();
                ShowFavCheckbox(grdControl);
            }
			catch (OdbcException el)
			{
				exp.WriteToLog("ControlAccessRights ASPX.CS, FillDataGrid Function", el.ToString());
			}
			finally
			{
				if (odConn.State == ConnectionState.Open)
				{
					odConn.Close();
				}
			}
		}
		#endregion

		#region iterateGrid Function
		/// <summary>
		/// Collects the ticked rows of the grid into a dictionary. Each key is the control id from
		/// lblID, and each value is "&lt;checkbox text&gt;_&lt;favourite True/False&gt;", for
		/// example "Claims_True". The dictionary then goes to the save method for the current mode.
		/// Only the items the grid currently holds are read, and a repeated id would make Add throw
		/// an ArgumentException, which the OdbcException catch does not handle.
		/// </summary>
		private void iterateGrid()
		{
			Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, IterateGrid Function";
			Session["ErrorPosition"] = "Before OdbcConnection";
			//iterate through each row in the grid and the add/remove 
            //rows to the table accordingly
            Dictionary<string, string> dicAcessRights = new Dictionary<string, string>();
            try
            {
				foreach (DataGridItem ItemX in grdControl.Items)
                {
                    CheckBox chkItem = (CheckBox)ItemX.FindControl("chkbox");
                    Label lblItem = (Label)ItemX.FindControl("lblID");
                    CheckBox chkFavItem = (CheckBox)ItemX.FindControl("chkboxFav");
                    if (chkItem.Checked)
                    {
                        dicAcessRights.Add(lblItem.Text.Trim(), chkItem.Text.Trim() + "_" + chkFavItem.Checked);
                    }
                    Session["ErrorPosition"] = "After Insert Into CONTROLACCESSRIGHTS";
                }
                if (!chkMVP.Checked)
                    UpdateControlAcess(dicAcessRights);
                else
                    UpdateControlAcessMVP(dicAcessRights);
            }
			catch (OdbcException el)
			{
				exp.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", el.ToString());
			}
		}


		/// <summary>
		/// Replaces the edited user's normal-mode rights. It deletes every right on non-MVP
		/// controls, then rebuilds the set from the ticked ids and, for each one, the controls
		/// above it in the dotted MenuId hierarchy and their .00 controls, plus the control at
		/// MenuId 00.00. Ids not already present are inserted. Each lookup opens its own short
		/// connection, and conn is kept for the inserts.
		/// </summary>
		private void UpdateControlAcess(Dictionary<string, string> PdicAcessRights)
		{
			string strsql;
			string MenuId = "";
			string id_PF = "";
			string tbid = "";
			string uid = "";
			OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].Trim());
			OdbcCommand ocmd1;
			// The copy grows with the implied controls while the loop below still enumerates the
			// original; adding to a dictionary while enumerating it would throw.
			Dictionary<string, string> dicAcessRights = new Dictionary<string, string>();
			//Creating new complete dictionary to insert in controlaccessrights table for selected menu and required base tabs
			foreach (KeyValuePair<string, string> kvp in PdicAcessRights)
			{
				dicAcessRights.Add(kvp.Key, kvp.Value);
			}
            try
            {
                //First Deleting all data from controlaccessrights table for required user
                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // The delete runs before any insert and is not undone if later inserts fail, so a
                // failure partway through leaves the user with only the rights inserted up to that
                // point.
                DeleteFromControlAccessRights(cmbUser.SelectedValue.ToString().Trim());
                valuesAfterOperation = "After Deleted Record From ControlAccessRights with User" + cmbUser.SelectedItem.Text;
                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                foreach (KeyValuePair<string, string> kvp in PdicAcessRights)
                {
                    MenuId = "";
                    id_PF = "";
                    //Fetching MenuId from controlmaster for selected checkboxes in grid
                    strsql = "Select CONTROLMASTER.MenuID FROM CONTROLMASTER WHERE CONTROLMASTER.Id = ?";
                    using (OdbcCommand ocmd = new OdbcCommand(strsql, new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"])))
                    {
                        ocmd.Parameters.AddWithValue("@Id", kvp.Key);
                        ocmd.Connection.Open();
                        Object oResult = ocmd.ExecuteScalar();
                        if (oResult != null)
                        {
                            MenuId = oResult.ToString();
                        }
                        else
                        {
                            MenuId = "";
                        }
                        ocmd.Connection.Close();
                    }
                    //Looping until we find an 'it has no child its a root parent controlid
                    if (MenuId.Length > 0)
                    {
                        // Walks up the dotted MenuId one level per pass. With 02.03.05, pass one
                        // looks up the control at 02.03.05 (the ticked one), trims to 02.03 and
                        // adds the control at 02.03.00. Pass two adds the control at 02.03, trims
                        // to 02 and adds 02.00. The loop stops once two characters remain. Menu
                        // ids starting with 05. are never added.
                        while (MenuId.Length > 2)
                        {
                            //Fetching Parent Controlid based on MenuId fetched from above query
                            strsql = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId =  ? and menuid not like '05.%'   ";
                            using (OdbcCommand ocmd1_RB = new OdbcCommand(strsql, new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"])))
                            {
                                ocmd1_RB.Parameters.AddWithValue("@MenuId", MenuId);
                                ocmd1_RB.Connection.Open();
                                Object oResult1_RB = ocmd1_RB.ExecuteScalar();
                                if (oResult1_RB != null)
                                {
                                    id_PF = oResult1_RB.ToString();
                                }
                                else
                                {
                                    id_PF = "";
                                }
                                ocmd1_RB.Connection.Close();
                            }
                            //checking if tabs is not already in controlaccessrights table  and adding to dictionary if not 
                            if (dicAcessRights.ContainsKey(id_PF) == false && id_PF != "")
                                dicAcessRights.Add(id_PF, "");


                            // Drops the last dotted segment: LastIndexOf finds the final dot, so
                            // 02.03.05 becomes 02.03 and 02.03 becomes 02.
                            MenuId = MenuId.Substring(0, MenuId.LastIndexOf(".", MenuId.Length));
                            string MenuId_Baseicd = MenuId + ".00";
                            //Fetching Baseicd tab controlid based on MenuId fetched from above query

                            strsql = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId =  ? and menuid not like '05.%'  ";
                            using (OdbcCommand ocmd1_RB_Base = new OdbcCommand(strsql, new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"])))
                            {
                                ocmd1_RB_Base.Parameters.AddWithValue("@MenuId", MenuId_Baseicd);
                                ocmd1_RB_Base.Connection.Open();
                                Object oResult1_RB_Base = ocmd1_RB_Base.ExecuteScalar();
                                if (oResult1_RB_Base != null)
                                {
                                    id_PF = oResult1_RB_Base.ToString();
                                }
                                else
                                {
                                    id_PF = "";
                                }
                                ocmd1_RB_Base.Connection.Close();
                            }
                            //checking if tabs is not already in controlaccessrights table  and adding to dictionary if not 
                            if (dicAcessRights.ContainsKey(id_PF) == false && id_PF != "")
                                dicAcessRights.Add(id_PF, "");
                        }
                    }

                }

                //Fetching  controlid of base tab(00.00) to CONTROLACCESSRIGHTS table
                strsql = "select id from controlmaster where MenuId='00.00' ";
                // Id of the control at MenuId 00.00, added to every non-empty save below so it is
                // always granted alongside the ticked controls.
                tbid = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strsql);

                //Inserting Control Id's in CONTROLACCESSRIGHTS table
                if (dicAcessRights.Count > 0)
                {
                    //checking if tabs is not already in controlaccessrights table  and adding to dictionary if not 
                    if (dicAcessRights.ContainsKey(tbid) == false && tbid != "")
                        dicAcessRights.Add(tbid, "");

                    // Opened only when there is something to insert. With no ticked rows the
                    // delete above still ran, so the user ends up with none of the normal-mode
                    // rights.
                    conn.Open();
                    foreach (KeyValuePair<string, string> kvp in dicAcessRights)
                    {
                        //checking if control id is already in controlaccessrights table or not'
                        strsql = "Select ControlId from ControlAccessRights where ControlId =  ? and UserID =  ?"; ;
                        // Rights that survived the delete, such as rows on controls whose selected
                        // flag is 1, are found by this check and skipped, so no duplicate row is
                        // inserted.
                        using (OdbcCommand ocmd1_ca = new OdbcCommand(strsql, new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"])))
                        {
                            ocmd1_ca.Parameters.AddWithValue("@ControlId", kvp.Key);
                            ocmd1_ca.Parameters.AddWithValue("@UserID", cmbUser.SelectedValue.ToString());
                            ocmd1_ca.Connection.Open();
                            Object oResul1_ca = ocmd1_ca.ExecuteScalar();
                            if (oResul1_ca != null)
                            {
                                uid = oResul1_ca.ToString();
                            }
                            else
                            {
                                uid = "";
                            }
                            ocmd1_ca.Connection.Close();
                        }


                        if (uid == "")
                        {
                            Session["ErrorPosition"] = "Before Insert Into CONTROLACCESSRIGHTS";

                            strsql = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?,?,?)";
                            valuesAfterOperation = "After Inserted Record From ControlAccessRights With ControlId=" + kvp.Key + ", and Userid" + cmbUser.SelectedValue.ToString().Trim();
                            // Each insert has its own try, so a failing id is logged and the loop
                            // goes on with the rest; the success message below is still shown.
                            try
                            {
                                ocmd1 = new OdbcCommand(strsql, conn);
                                ocmd1.Parameters.AddWithValue("@ControlId", kvp.Key);
                                ocmd1.Parameters.AddWithValue("@UserId", cmbUser.SelectedValue.ToString().Trim());
                                // Takes the text after the first underscore: "Claims_True" gives
                                // "True". Implied controls have the value "", where IndexOf
                                // returns -1 and Substring(0) yields "", so they are inserted with
                                // an empty favourite value.
                                ocmd1.Parameters.AddWithValue("@IsFavoriteMenu", kvp.Value.Substring(kvp.Value.IndexOf('_') + 1));
                                ocmd1.ExecuteNonQuery();
                                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
								ocmd1.Dispose();
                            }
                            catch (OdbcException el)
                            {
                                exp.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", el.ToString());
                            }
                        }


                    }
                }
                // Reached whenever no ODBC error escapes the outer try, including when single
                // inserts failed and were only logged.
                lblSuccessMsg.Text = "Access rights saved successfully.";
				lblErrorMsg.Text = string.Empty;
			}
			catch (OdbcException el)
			{
				lblErrorMsg.Text = "Error occurred while saving record.";
				lblSuccessMsg.Text = string.Empty;
				exp.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", el.ToString());
			}
			finally
			{
				if (conn.State == ConnectionState.Open)
				{
					conn.Close();
				}
			}
		}

        /// <summary>
        /// Uses the same delete-then-insert pattern for MVP-mode rights. Instead of walking the
        /// MenuId hierarchy, it adds the control ids listed in each ticked control's tile_color
        /// column, plus the 00.00 control and the control whose Url is the fixed portal value.
        /// Unlike the normal save, these extras are added only when at least one row was ticked.
        /// </summary>
        private void UpdateControlAcessMVP(Dictionary<string, string> PdicAcessRights)
		{
			string strsql;
			string MenuId = "";
			string id_PF = "";
			string uid = "";
			OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].Trim());
			OdbcCommand ocmd1;
			Dictionary<string, string> dicAcessRights = new Dictionary<string, string>();
			//Creating new complete dictionary to insert in controlaccessrights table for selected menu and required base tabs
			foreach (KeyValuePair<string, string> kvp in PdicAcessRights)
			{
				dicAcessRights.Add(kvp.Key, kvp.Value);
			}
			// Distinct tile_color values, so each list is split once no matter how many ticked
			// controls share it.
			Dictionary<string, string> dicAcessRights2 = new Dictionary<string, string>();
			string tileColor = string.Empty;
            try
            {
                //First Deleting all data from controlaccessrights table for required user
                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
				DeleteFromControlAccessRights(cmbUser.SelectedValue.ToString().Trim());
				valuesAfterOperation = "After Deleted Record From ControlAccessRights with User" + cmbUser.SelectedItem.Text;
				areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

				if (dicAcessRights.Count > 0)
				{
					foreach (KeyValuePair<string, string> kvp in dicAcessRights)
					{
						// A NULL tile_color comes back as DBNull, whose ToString is "", and is
						// skipped by the empty-text test below.
						strsql = "select tile_color from CONTROLMASTER where id= ?";
						using (OdbcCommand ocmd = new OdbcCommand(strsql, new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"])))
						{
							ocmd.Parameters.AddWithValue("@Id", kvp.Key);
							ocmd.Connection.Open();
							tileColor = ocmd.ExecuteScalar().ToString();
							ocmd.Connection.Close();
						}

						if (dicAcessRights2.ContainsKey(tileColor) == false && tileColor != "")
							dicAcessRights2.Add(tileColor, "");
					}

					// Each tile_color value is read as a comma-separated list of control ids. A
					// value of "31,32," adds 31 and 32 and drops the empty piece after the last
					// comma; ids already present are not added twice.
					foreach (KeyValuePair<string, string> kvp in dicAcessRights2)
					{
						foreach (string s in kvp.Key.Split(','))
						{
							if (dicAcessRights.ContainsKey(s) == false && !string.IsNullOrEmpty(s))
								dicAcessRights.Add(s, "");
						}
					}
					//Fetching  controlid of base tab(00.00) to CONTROLACCESSRIGHTS table
					strsql = "select id from controlmaster where MenuId='00.00' ";
					// The variable named MenuId holds the control id of the 00.00 entry here, not
					// a menu id.
					MenuId = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strsql);

					//checking if tabs is not already in controlaccessrights table  and adding to dictionary if not 
					if (dicAcessRights.ContainsKey(MenuId) == false && MenuId != "")
						dicAcessRights.Add(MenuId, "");

					//Fetching  controlid of the web dashboard to CONTROLACCESSRIGHTS table
					strsql = "select id from controlmaster where url=  'JALTELIOPortalAccess'";
					// Control id looked up by its fixed Url, granted with every non-empty MVP save
					// in the same way as the 00.00 control.
					id_PF = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strsql);

					//checking if tabs is not already in controlaccessrights table  and adding to dictionary if not 
					if (dicAcessRights.ContainsKey(id_PF) == false && id_PF != "")
						dicAcessRights.Add(id_PF, "");

					//Inserting Control Id's in CONTROLACCESSRIGHTS table
					conn.Open();
					// Same existence check and per-row insert as the normal save; the extras carry
					// an empty value, so their favourite value is inserted as "".
					foreach (KeyValuePair<string, string> kvp in dicAcessRights)
					{
						//checking if control id is already in controlaccessrights table or not'
						strsql = "Select ControlId from ControlAccessRights where ControlId =  ? and UserID = ?";
						using (OdbcCommand ocmd1_ca = new OdbcCommand(strsql, new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"])))
						{
							ocmd1_ca.Parameters.AddWithValue("@ControlId", kvp.Key);
							ocmd1_ca.Parameters.AddWithValue("@UserID", cmbUser.SelectedValue.ToString().Trim());
							ocmd1_ca.Connection.Open();
							Object oResul1_ca = ocmd1_ca.ExecuteScalar();
							uid = oResul1_ca != null ? oResul1_ca.ToString() : "";
							ocmd1_ca.Connection.Close();
						}


						if (uid == "")
						{
							Session["ErrorPosition"] = "Before Insert Into CONTROLACCESSRIGHTS";

							strsql = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?,?,?) ";
							valuesAfterOperation = "After Inserted Record From ControlAccessRights With ControlId=" + kvp.Key + ", and Userid" + cmbUser.SelectedValue.ToString().Trim();
							try
							{
								ocmd1 = new OdbcCommand(strsql, conn);
								ocmd1.Parameters.AddWithValue("@ControlId", kvp.Key);
								ocmd1.Parameters.AddWithValue("@UserId", cmbUser.SelectedValue.ToString().Trim());
								ocmd1.Parameters.AddWithValue("@IsFavoriteMenu", kvp.Value.Substring(kvp.Value.IndexOf('_') + 1));
								ocmd1.ExecuteNonQuery();
								areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
								ocmd1.Dispose();
							}
							catch (OdbcException el)
							{
								exp.WriteToLog("ControlAccessRights ASPX.CS, UpdateControlAcessMVP Function", el.ToString());
							}
						}


					}
				}
				// Set whenever no ODBC error escapes the outer try, even when nothing was ticked
				// and only the delete ran.
				lblSuccessMsg.Text = "Access rights saved successfully.";
				lblErrorMsg.Text = string.Empty;
			}
			catch (OdbcException el)

			{
				lblErrorMsg.Text = "Error occurred while saving record.";
				lblSuccessMsg.Text = string.Empty;
				exp.WriteToLog("ControlAccessRights ASPX.CS, UpdateControlAcessMVP Function", el.ToString());
			}
			finally
			{
				if (conn.State == ConnectionState.Open)
				{
					conn.Close();
				}
			}
		}

		#endregion


		#region SearchControl Function

		/// <summary>
		/// Returns true when the user already has a right on the control. Both a missing row and an
		/// ODBC error, which is logged, give false.
		/// </summary>
		private bool searchControl(string userId, string controlId)
		{
			OdbcConnection conn = null;
			Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, SearchControl Function";
			Session["ErrorPosition"] = "Before OdbcConnection";
            try
            {
                OdbcCommand objOdbcCommand;
                OdbcDataReader drList;
                string sql = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";
                conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].Trim());
                conn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                objOdbcCommand = new OdbcCommand(sql, conn);
				objOdbcCommand.Parameters.Clear();
				objOdbcCommand.Parameters.AddWithValue("@ControlId", controlId);
				objOdbcCommand.Parameters.AddWithValue("@UserId", userId);
				drList = objOdbcCommand.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader";

                if (drList.HasRows)
                    return true;
                else
                {
                    objOdbcCommand.Dispose();
                    return false;

                }
            }
			catch (OdbcException el)
			{
				exp.WriteToLog("ControlAccessRights ASPX.CS, SearchControl Function", el.ToString());
				return false;
			}
			finally
			{
				if (conn != null && conn.State == ConnectionState.Open)
				{
					conn.Close();
				}
			}
		}
		#endregion

		#region getMenuId Function
		/// <summary>
		/// Returns the MenuId of a control whose selected flag is not 1. It returns "" when the id
		/// matches no such control, or on an ODBC error, which is logged and whose stack trace is
		/// also written into the response.
		/// </summary>
		private string getMenuId(string controlId)
		{
			OdbcConnection conn = null;
			OdbcCommand objOdbcCommand;
			OdbcDataReader drList;
			string sql;
			string menuId = "";
			try
			{
				Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, GetMenuId Function";
				Session["ErrorPosition"] = "Before OdbcConnection";
				sql = "Select CONTROLMASTER.MenuID FROM CONTROLMASTER WHERE CONTROLMASTER.Id =  ?  and isnull(selected,0)!=1 ";
				conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].Trim());
				conn.Open();
				Session["ErrorPosition"] = "After OdbcConnection";
				objOdbcCommand = new OdbcCommand(sql, conn);
				objOdbcCommand.Parameters.Clear();
				objOdbcCommand.Parameters.AddWithValue("@Id", controlId);
				drList = objOdbcCommand.ExecuteReader();
				Session["ErrorPosition"] = "After ExecuteReader";
				if (drList.HasRows)
				{
					drList.Read();
					menuId = (string)drList.GetString(0);
				}
				objOdbcCommand.Dispose();
				return menuId;
			}
			catch (OdbcException el)
			{
				exp.WriteToLog("ControlAccessRights ASPX.CS, GetMenuId Function", el.ToString());
				Response.Write(el.StackTrace);
				return "";
			}
			finally
			{
				if (conn != null && conn.State == ConnectionState.Open)
				{
					conn.Close();
				}
			}
		}

		#endregion

		#region btnUpdate_Click
		/// <summary>
		/// The tab index saved by TabContainerMenu_OnActiveTabChanged picks what Update does. Index
		/// 0, or no change of tab yet, saves local rights, reloads the grid and rewrites the XML
		/// file. Index 2 pushes the remote menu grid. Any other index does nothing.
		/// </summary>
		private void btnUpdate_Click(object sender, System.EventArgs e)
		{
            //Event triggers when clicked on Update,it basically inserts checked data in CONTROLACCESSRIGHTS Table
            int tabActiveIndex = 0;
            if (this.ViewState["tabActiveIndex"] != null)
            {
                tabActiveIndex = (int)ViewState["tabActiveIndex"];
            }
            if (tabActiveIndex == 0)
            {
				iterateGrid();
				// The grid is reloaded after the save so it shows what the database now holds, and
				// the XML is rebuilt from those rows.
				fillDataGrid();
				createRightsXML();
				return;
			}
			else if (tabActiveIndex == 2)
			{
                string ProClaimzAPIMenuList = "0", strAPILink = "0";
                StringBuilder selectedMenuIds = new StringBuilder();

                // The role is checked before the group, and each failure shows its message and
                // stops; cmbUser itself is not checked here.
                if (ddlUserRole.SelectedIndex == 0)
                {
                    lblSuccessMsg.Text = string.Empty;
                    lblErrorMsg.Text = "Please select user role";
                    return;
                }

                if (cmbAccessFor.SelectedIndex == 0)
                {
                    lblSuccessMsg.Text = string.Empty;
                    lblErrorMsg.Text = "Please select user";
                    return;
                }


                string s_Num = cmbUser.SelectedValue;
                DataSet dsUsers = null;
                // Builds one row in the shape the remote create call takes: columns are renamed,
                // RoleId is filled with 0 and UserParentId with 1. RoleId is then overwritten with
                // the chosen role.
                string userSql = "Select Id UserId,Name as UserName,EmailId as LoginEmailId,[Password] as [Password],Telephone ContactNumber,0 as RoleId,1 as UserParentId,IsActive,AreaId,'' as Gender from UserMaster where Id= ?";
                using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].Trim()))
                {
                    conn.Open();
                    using (OdbcCommand cmd = new OdbcCommand(userSql, conn))
                    {
                        cmd.Parameters.AddWithValue("@Id", s_Num);
                        using (OdbcDataAdapter oda = new OdbcDataAdapter(cmd))
                        {
                            dsUsers = new DataSet();
                            oda.Fill(dsUsers);
                        }
                    }
                }

                DataTable dt = dsUsers.Tables[0];
                dt.Rows[0]["RoleId"] = ddlUserRole.SelectedValue;

                // Json.NET writes a DataTable as an array, such as [{"UserId":5,...}]. Stripping
                // the first and last characters leaves the single object {"UserId":5,...}, which
                // is posted when a remote user is created.
                string strDataset = JsonConvert.SerializeObject(dt);
                if (strDataset.Length > 0) strDataset = strDataset.Substring(1, strDataset.Length - 2);

                // Joins the menuId labels of the ticked rows with commas and cuts the trailing
                // comma below: ticks on 3, 7 and 9 give "3,7,9", and no ticks give "".
                foreach (DataGridItem ItemX in dgProClaimzMenu.Items)
                {
                    CheckBox chkItem = (CheckBox)ItemX.FindControl("chkbox");
                    if (chkItem.Checked)
                    {
                        Label lblItem = (Label)ItemX.FindControl("menuId");
                        selectedMenuIds.Append(lblItem.Text).Append(",");
                    }
                }
                if (selectedMenuIds.Length > 0) selectedMenuIds.Length = selectedMenuIds.Length - 1;

                // clientUserId starts as the local user id and is replaced by the first column of
                // the remote lookup when one comes back. The reply is a single object, so it is
                // wrapped in brackets to read as a one-row DataTable. If the lookup returns
                // nothing, the local id is kept and the update branch runs with it.
                int clientUserId = Convert.ToInt32(cmbUser.SelectedValue);
                strAPILink = strAPIUrl + "menu/GetSingleSignOnUserDetails?clientUserId=" + clientUserId + "";
                ProClaimzAPIMenuList = proClaimzAPI.GetJSON(strAPILink, "");
                if (!string.IsNullOrEmpty(ProClaimzAPIMenuList))
                {
                    ProClaimzAPIMenuList = "[" + ProClaimzAPIMenuList + "]";
                    dt = JsonConvert.DeserializeObject<DataTable>(ProClaimzAPIMenuList);

                    clientUserId = Convert.ToInt32(dt.Rows[0][0]);
                }

                // Body for AddMenu and UpdateMenu, for example {"MenuId":"3,7,9","UserId":42};
                // UserId is replaced once a new remote user exists.
                Dictionary<object, object> para = new Dictionary<object, object>();
                para.Add("MenuId", selectedMenuIds.ToString());
                para.Add("UserId", clientUserId);

                // A remote id of 0 means no remote user is linked. One is created from strDataset,
                // and menus are added only when creation returns an id other than 0. Otherwise the
                // existing remote user's menus are sent through UpdateMenu.
                if (clientUserId == 0)
                {
                    //Create SingleSignOn User
                    strAPILink = strAPIUrl + "menu/CreateSingleSignOnUser";
                    ProClaimzAPIMenuList = proClaimzAPI.PostJSON(strAPILink, strDataset);
                    if (!string.IsNullOrEmpty(ProClaimzAPIMenuList))
                    {
                        ProClaimzAPIMenuList = "[" + ProClaimzAPIMenuList + "]";
                        dt = JsonConvert.DeserializeObject<DataTable>(ProClaimzAPIMenuList);
                        if (dt.Rows.Count > 0 && dt.Rows[0][0].ToString() != "0")
                        {
                            clientUserId = Convert.ToInt32(dt.Rows[0][0]);
                            para["UserId"] = clientUserId;
                            string paraLst = JsonConvert.SerializeObject(para);
                            strAPILink = strAPIUrl + "Menu/AddMenu";
                            ProClaimzAPIMenuList = proClaimzAPI.PostJSON(strAPILink, paraLst);
                            exp.WriteToLog("ControlAccessRights ASPX.CS, btnUpdate_Click Function", ProClaimzAPIMenuList.ToString());
                        }
                    }
                }
                else
                {
                    //Update SingleSignOn User
                    string paraLst = JsonConvert.SerializeObject(para);
                    strAPILink = strAPIUrl + "Menu/UpdateMenu";
                    ProClaimzAPIMenuList = proClaimzAPI.PostJSON(strAPILink, paraLst);
                    exp.WriteToLog("ControlAccessRights ASPX.CS, btnUpdate_Click Function", ProClaimzAPIMenuList.ToString());
                }

                // Shown once this branch finishes, whatever the API calls returned; their replies
                // go only to the log.
                lblSuccessMsg.Text = "Access rights saved successfully.";
                lblErrorMsg.Text = string.Empty;
            }
		}
        #endregion

        #region createXML writing elements into XML

        /// <summary>
        /// Writes an XML list of the control names the signed-in user (strLoginId, not the user
        /// being edited) has rights to. MenuIds ending in .00 and MVP-flagged controls are skipped,
        /// and rows are ordered by MenuId. The output is &lt;root id="0"&gt; with one
        /// &lt;roleaccess&gt;&lt;name&gt;…&lt;/name&gt;&lt;/roleaccess&gt; per row, in a file under
        /// the application root that is overwritten on each call.
        /// </summary>
        public void createRightsXML()
		{
			TextBox1.Text = @"treeImgs\" + strLoginId + "RoleAccess.XML";
			//create the xml file if it does not exists
			if (!File.Exists(Current.Server.MapPath(TextBox1.Text)))
			{
				writer = File.Create(Current.Server.MapPath(TextBox1.Text));
				writer.Close();
			}
			//create an instance of the xmltextwriter
			xmlWriter = new XmlTextWriter(Current.Server.MapPath(TextBox1.Text), null);

			OdbcDataReader oRead;
			string sqlAccess = "";
			string sqlConn;
			sqlConn = ConfigurationManager.AppSettings["ConnectionString"];
			// The login id is embedded as a SQL literal, so each single quote is doubled (ab'c
			// becomes ab''c), and a null login becomes an empty string.
			sqlAccess = "SELECT CONTROLMASTER.Name, CONTROLMASTER.Id, CONTROLMASTER.MenuId FROM CONTROLACCESSRIGHTS INNER JOIN  CONTROLMASTER ON CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id WHERE (CONTROLACCESSRIGHTS.UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') AND (CONTROLMASTER.MenuId NOT LIKE '%.00') and isnull(selected,0)!=1  order by CONTROLMASTER.MenuId";
			oRead = objGen.SearchRecord(sqlConn, sqlAccess);
			// The writer was created with a null encoding, so the declaration written here
			// describes UTF-8 output with no encoding attribute.
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteWhitespace("\n");

			xmlWriter.WriteStartElement("root");
			xmlWriter.WriteAttributeString("id", "0");
			//this line is used to generate a new line for every row in the
			//record set
			xmlWriter.WriteWhitespace("\n");
			// Id and MenuId are read as well, but only Name is written, with line breaks and a tab
			// added as whitespace so the file is readable.
			while (oRead.Read())
			{
				//set the appropriate column values in the respective variables
				string ControlName = oRead["Name"].ToString();
				//write the XML nodes, elements, attributes using xmlWriter object
				xmlWriter.WriteStartElement("roleaccess");
				xmlWriter.WriteWhitespace("\n");
				xmlWriter.WriteWhitespace("\t");
				xmlWriter.WriteStartElement("name");
				xmlWriter.WriteString(ControlName);
				xmlWriter.WriteFullEndElement();
				xmlWriter.WriteWhitespace("\n");

				xmlWriter.WriteFullEndElement();
				xmlWriter.WriteWhitespace("\n");
			}
			oRead.Close();
			xmlWriter.WriteFullEndElement();
			xmlWriter.WriteWhitespace("\n");
			xmlWriter.WriteEndDocument();

			// Closing the writer flushes the buffered XML to the file.
			xmlWriter.Close();
		}
		#endregion

		#region deleteFromControlAccessRights Function
		/// <summary>
		/// Deletes the given user's rights for the mode chosen by chkMVP. In MVP mode it removes
		/// rights on controls whose selected flag is true and whose ControlId compares below '600';
		/// otherwise it removes rights on controls whose selected flag is not 1. Rights that belong
		/// to the other mode are kept. ODBC errors are logged and their stack trace is written into
		/// the response, and the caller goes on to its inserts.
		/// </summary>
		private void DeleteFromControlAccessRights(string userID)
		{
			Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, DeleteFromControlAccessRights Function";
			Session["ErrorPosition"] = "Before OdbcConnection";
			OdbcConnection conn = null;
			OdbcCommand cmd = null;
            try
            {
                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

				string sql;
				if(chkMVP.Checked)
					sql = "Delete FROM CONTROLACCESSRIGHTS WHERE ControlId in(select Id from controlmaster where selected='true') and userID =  ? AND CONTROLID < '600'";
				else
					sql = "Delete FROM CONTROLACCESSRIGHTS WHERE ControlId in(select Id from controlmaster where isnull(selected,0)!=1) and userID =  ? ";
				valuesAfterOperation = "After Deleted Record From ControlAccessRights with userID = "+ userID;
				conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].Trim());
				conn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                cmd = new OdbcCommand(sql, conn);
				cmd.Parameters.Clear();
				cmd.Parameters.AddWithValue("@userID", userID);
				cmd.ExecuteNonQuery();
				areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
				Session["ErrorPosition"] = "After ExecuteNonQuery";
			}
			catch (OdbcException el)
			{
				exp.WriteToLog("ControlAccessRights ASPX.CS, DeleteFromControlAccessRights Function", el.StackTrace);
				Response.Write(el.StackTrace);
			}
			finally
			{
				if (cmd != null)
				{
					cmd.Dispose();
				}
				if (conn != null && conn.State == ConnectionState.Open)
				{
					conn.Close();
				}
			}
		}

		// Parameterized SQL query function
		public static string GetSqlQuery(string fieldName)
		{
			// Only the value is a parameter, while fieldName becomes part of the SQL text as a
			// column name: "Name" gives WHERE CONTROLMASTER.Name = ?. Callers must therefore pass
			// a known column name.
			return @"SELECT CONTROLMASTER.ID 
                 FROM CONTROLMASTER 
                 WHERE CONTROLMASTER." + fieldName + @" = ? 
                 AND menuid NOT LIKE '05.%' 
                 AND ISNULL(selected, 0) != 1";
		}

		/// <summary>
		/// Returns the Id of the first control whose fieldName column equals the trimmed
		/// controlName, whose menu id does not start with 05. and whose selected flag is not 1. It
		/// returns 0 when none matches or when ODBC fails. GetInt32 needs the Id column to be an
		/// integer type.
		/// </summary>
		private int getControlId(string fieldName, string controlName)
		{
			Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, GetControlId Function";
			Session["ErrorPosition"] = "Before OdbcConnection";
			OdbcConnection conn = null;
			OdbcCommand objOdbcCommand;
			OdbcDataReader drList;
			string sql;
			int id = 0;
			try
			{
				sql = GetSqlQuery(fieldName);
				conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].Trim());
				conn.Open();
				Session["ErrorPosition"] = "After OdbcConnection";
				objOdbcCommand = new OdbcCommand(sql, conn);
				objOdbcCommand.Parameters.Clear();
				objOdbcCommand.Parameters.AddWithValue("@controlName", controlName.Trim());
				drList = objOdbcCommand.ExecuteReader();
				Session["ErrorPosition"] = "After ExecuteReader";
				if (drList.HasRows)
				{
					drList.Read();
					id = drList.GetInt32(drList.GetOrdinal("Id"));
				}
				Session["ErrorPosition"] = "After Getting Id";
				objOdbcCommand.Dispose();
				return id;
			}
			catch (OdbcException el)
			{
				exp.WriteToLog("GetControlId Function", el.StackTrace);
				Response.Write(el.StackTrace);
				return 0;
			}
			finally
			{
				if (conn != null && conn.State == ConnectionState.Open)
				{
					conn.Close();
				}
			}
		}
		#endregion

		#region DataGrid Paging functions
		/// <summary>
		/// Moves the grid to the page index carried in CommandArgument, which must be a boxed int
		/// for the cast, and rebinds from the DataSet kept in session under "ds".
		/// </summary>
		private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			try
			{
				Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, dgLeftNav_Command Function";
				Session["ErrorPosition"] = "Before DataBinding";
				grdControl.CurrentPageIndex = (int)e.CommandArgument;
				oDS = (DataSet)Session["ds"];
				grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
				grdControl.DataBind();
				Session["ErrorPosition"] = "After DataBinding";
			}
			catch (OdbcException el)
			{
				exp.WriteToLog("dgLeftNav_Command Function", el.ToString());
			}
		}

		/// <summary>
		/// Same page move and rebind as dgLeftNav_Command, with its own error markers.
		/// </summary>
		private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			try
			{
				Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, dgCenterNav_Command Function";
				Session["ErrorPosition"] = "Before OdbcConnection";
				grdControl.CurrentPageIndex = (int)e.CommandArgument;
				oDS = (DataSet)Session["ds"];
				grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
				grdControl.DataBind();
			}
			catch (OdbcException el)
			{
				exp.WriteToLog("dgCenterNav_Command Function", el.ToString());
			}
		}

		/// <summary>
		/// Same page move and rebind as dgLeftNav_Command, with its own error markers.
		/// </summary>
		private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			try
			{
				Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, dgRightNav_Command Function";
				Session["ErrorPosition"] = "Before OdbcConnection";
				grdControl.CurrentPageIndex = (int)e.CommandArgument;
				oDS = (DataSet)Session["ds"];
				grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
				grdControl.DataBind();
			}
			catch (OdbcException el)
			{
				exp.WriteToLog("dgRightNav_Command Function", el.ToString());
			}
		}
		#endregion

		#region btnGo_Click Event
		/// <summary>
		/// Validates the group and user, then loads the local rights grid, shows the tabs and
		/// resets the select-all box. It also fetches the remote user, which may preselect a role,
		/// and binds the remote menu grid. Only ODBC errors are caught here.
		/// </summary>
		protected void btnGo_Click(object sender, EventArgs e)
		{
			//Calls fillDataGrid() after successfull validation
			try
			{

				// Index 0 is the group placeholder added in Page_Load, and -1 means nothing is
				// selected. cmbUser has no placeholder, so only -1, an empty list, fails its
				// check.
				if (cmbAccessFor.SelectedIndex <= 0)
				{
					lblErrorMsg.Text = "<b style='color:red'>Please select the User Type</b>";

				}
				else if (cmbUser.SelectedIndex < 0)
				{
					lblErrorMsg.Text = "<b style='color:red'>Please select the User</b>";
				}
				else
				{
					fillDataGrid();
					btnUpdate.Enabled = true;
					btnFetchAccessRight.Enabled = true;
					this.tabContainerMenu.Visible = true;
					chkAllRights.Visible = true;
					chkAllRights.Checked = false;
					lblErrorMsg.Text = string.Empty;
					lblSuccessMsg.Text = string.Empty;
					// Roles are rebound only when the remote tab is already open; otherwise
					// TabContainerMenu_OnActiveTabChanged binds them when that tab is chosen.
					int tabActiveIndex = 0;
					if (this.ViewState["tabActiveIndex"] != null)
					{
						tabActiveIndex = (int)this.ViewState["tabActiveIndex"];
						if (tabActiveIndex == 2)
						{
							BindRole();
						}
					}

					// The lookup gives the remote id, or the local id when it fails, and that id
					// selects whose menu rights the remote grid shows.
					int userId = GetProClaimzUserDetails();
					BindProclaimzMenu(userId);
				}
			}
			catch (OdbcException el)
			{
				exp.WriteToLog("btnGo_Click Function", el.ToString());
			}
		}
		#endregion
		#region chkAllRights_CheckedChanged

		/// <summary>
		/// Sets every row checkbox of the local grid to match the select-all box; only the items
		/// the grid currently holds are changed.
		/// </summary>
		protected void chkAllRights_CheckedChanged(object sender, EventArgs e)
		{
			if (chkAllRights.Checked)
			{
				foreach (DataGridItem ItemX in grdControl.Items)
				{
					CheckBox chkItem = (CheckBox)ItemX.FindControl("chkbox");
					chkItem.Checked = true;
				}
			}
			if (!chkAllRights.Checked)
			{
				foreach (DataGridItem ItemX in grdControl.Items)
				{
					CheckBox chkItem = (CheckBox)ItemX.FindControl("chkbox");
					chkItem.Checked = false;
				}
			}
		}
		#endregion
		#region ShowFavCheckbox
		/// <summary>
		/// Shows the favourite checkbox only on rows whose control id is in the list of menu
		/// controls with a MenuId ending in .00, a URL, a Main_Menu_Id other than 0 and a selected
		/// flag other than 1. The list is fetched once, and then each grid row is tested against
		/// it.
		/// </summary>
		public void ShowFavCheckbox(DataGrid grdControl)
		{
			Label lblId;
			CheckBox chkboxFav;
            // FOR XML PATH('') joins the ids into one string such as 12,15,20, and the leading ','
            // turns it into ,12,15,20,. Searching for ,15, then matches only the whole id 15,
            // never 5 or 150.
            string allMenuIdsUnderBackMenu = @"SELECT ','+SUBSTRING((SELECT cast(Id as varchar) + ',' from controlmaster where menuid like '%.00' and url <> '' and isnull(Main_Menu_Id,1)!=0 and isnull(selected,0)!=1  order by id FOR XML PATH('')),0,200000)";
            string resultAllMenuIds = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], allMenuIdsUnderBackMenu);
			for (int i = 0; i < grdControl.Items.Count; i++)
			{
				DataGridItem ItemX = grdControl.Items[i];

				lblId = (Label)ItemX.FindControl("lblID");
				chkboxFav = (CheckBox)ItemX.FindControl("chkboxFav");
				// Boxes are only ever switched on here; rows not in the list keep whatever
				// visibility they already had.
				if (resultAllMenuIds.Contains("," + lblId.Text + ","))
				{
					chkboxFav.Visible = true;
				}
			}
		}
		#endregion

		/// <summary>
		/// A new group reloads the user list and hides the tabs and role row, so a grid loaded for
		/// another group cannot be saved.
		/// </summary>
		protected void cmbAccessFor_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadUserList();
			lblErrorMsg.Text = string.Empty;
			lblSuccessMsg.Text = string.Empty;
			trUserRole.Style.Add("display", "none");
			this.tabContainerMenu.Visible = false;
		}

		/// <summary>
		/// Fills cmbUser with the active users of the chosen group, ordered by name, and selects
		/// the first one. For some groups the list also takes in the login user's children from a
		/// stored procedure. Any exception is logged and leaves the list as it was.
		/// </summary>
		private void LoadUserList()
		{
			string strsql = string.Empty;
			DataSet dsUsers = new DataSet();
			try
			{
				// Counts UserType rows for the chosen group that have id '2'. A result of "0"
				// picks the simple list of the group's active users, and anything else picks the
				// longer batch below.
				strsql = "select count(id) from UserType where UserGroup= ? and id = '2'";
				string id = "";
				using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].Trim()))
				{
					conn.Open();
					using (OdbcCommand ocmd1_ca = new OdbcCommand(strsql, conn))
					{
						ocmd1_ca.Parameters.AddWithValue("@UserGroup", cmbAccessFor.SelectedValue);
						id = ocmd1_ca.ExecuteScalar().ToString();
					}
				}
				if (id == "0")
                {
					strsql = "select Id,Name from usermaster where type in(select id from UserType where UserGroup= ?) and IsActive = 1 order by Name";
				}
                else
                {
                    // Fills a temporary table with the login user's children from
                    // prGetUserChildrenOnly and unions them, filtered to the group, with all
                    // active users of the group. UNION drops duplicates and the result is ordered
                    // by Name. The table is dropped before and after, so a repeated run on the
                    // same connection starts clean.
                    strsql = @"
        IF OBJECT_ID('tempdb..#UserIdOfCAR') IS NOT NULL 
        DROP TABLE #UserIdOfCAR;
        
        CREATE TABLE #UserIdOfCAR (
            UserCode VARCHAR(15)
        );

        DECLARE @LoginIdParam VARCHAR(50);
        SET @LoginIdParam = ?;

        INSERT INTO #UserIdOfCAR 
        EXEC prGetUserChildrenOnly @LoginIdParam;
        
        SELECT Id, Name 
        FROM usermaster, #UserIdOfCAR 
        WHERE usermaster.id = #UserIdOfCAR.UserCode AND IsActive = 1 
        and USERMASTER.type in(select id from UserType where UserGroup = ?)
        UNION 
        SELECT Id, Name 
        FROM usermaster 
        WHERE type IN (SELECT id FROM UserType WHERE UserGroup = ?) 
        AND IsActive = 1 
        ORDER BY Name;
        
        IF OBJECT_ID('tempdb..#UserIdOfCAR') IS NOT NULL 
        DROP TABLE #UserIdOfCAR;
    ";
                }
				using (OdbcConnection connection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
				{
					using (OdbcCommand command = new OdbcCommand(strsql, connection))
					{
                        // ODBC binds by position, so the login id must be added first to fill SET
                        // @LoginIdParam = ?, followed by the group value for each of the two
                        // UserGroup markers.
                        if (id != "0")
                        {
                            command.Parameters.AddWithValue("@LoginIdParam", strLoginId);
                        }
						command.Parameters.AddWithValue("?", cmbAccessFor.SelectedValue);
						command.Parameters.AddWithValue("?", cmbAccessFor.SelectedValue);

						using (OdbcDataAdapter odda = new OdbcDataAdapter(command))
						{
							dsUsers = new DataSet();
							odda.Fill(dsUsers);
						}
					}
				}

				// Items are cleared before binding, and since cmbUser gets no placeholder, its
				// first user is selected at once.
				cmbUser.Items.Clear();
				cmbUser.DataSource = dsUsers;
				cmbUser.DataTextField = "Name";
				cmbUser.DataValueField = "Id";
				cmbUser.DataBind();
				cmbUser.SelectedIndex = 0;

			}
			catch (Exception ex)
			{
				exp.WriteToLog("ControlAccessRights ASPX.CS, LoadUserList Function", ex.ToString());
			}

		}

		/// <summary>
		/// Opens FetchAccessRightsUsers.aspx in a new browser window by writing a script block into
		/// the response. In group mode the query string carries the chosen user type id and
		/// IsApplyToGroup; otherwise a selected user is required. Example: user 15, group Admin,
		/// MVP off gives FetchAccessRightsUsers.aspx?UserId=15&amp;Type=Admin&amp;IsMVP=False.
		/// </summary>
		protected void btnFetchAccessRight_Click(object sender, EventArgs e)
		{
			string strUserId = string.Empty;
			string strTypeText = string.Empty;
			bool isMVP = this.chkMVP.Checked;
			string userType = string.Empty; ;


			bool isApplyToGroup = this.chkIsApplyToGroup.Checked;
			string qryStr = string.Empty; ;


			strTypeText = this.cmbAccessFor.SelectedValue;
			strUserId = this.cmbUser.SelectedValue.ToString();


			if (isApplyToGroup)
			{
				if (this.cmbAccessForUserTypeName.SelectedIndex != 0)
				{
					userType = this.cmbAccessForUserTypeName.SelectedItem.Value;
					qryStr = "FetchAccessRightsUsers.aspx?UserId=" + strUserId + "&Type=" + strTypeText + "&IsMVP=" + isMVP + "&IsApplyToGroup=" + isApplyToGroup + "&UserTypeId=" + userType;
					string anotherScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=40,left=70,width=600,height=250,resizable=no');mywin.location.href='" + qryStr + "';mywin.focus()</script>";
					Response.Write(anotherScript);
				}
				else
				{
					lblErrorMsg.Text = "<b style='color:red'>Please select the User Type </b>";
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(strUserId))
				{
					qryStr = "FetchAccessRightsUsers.aspx?UserId=" + strUserId + "&Type=" + strTypeText + "&IsMVP=" + isMVP;
					string anotherScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=40,left=70,width=600,height=250,resizable=no');mywin.location.href='" + qryStr + "';mywin.focus()</script>";
					Response.Write(anotherScript);
				}
				else
				{
					lblErrorMsg.Text = "<b style='color:red'>Please select the User</b>";
				}
			}
		}

		/// <summary>
		/// Returns to the user access rights page; the redirect ends the current request.
		/// </summary>
		protected void btnBack_Click(object sender, EventArgs e)
		{
			Response.Redirect("UserAccessRights.aspx");
		}

		/// <summary>
		/// Switches between group mode, which shows the user type selector and disables Go and
		/// Update, and single-user mode, which shows the group and user selectors again. In both
		/// cases the grid is emptied, the select-all box is hidden and the user type list is
		/// refilled.
		/// </summary>
		protected void chkIsApplyToGroup_CheckedChanged(object sender, EventArgs e)
		{
			if (chkIsApplyToGroup.Checked)
			{
				cmbAccessForUserTypeName.Style.Add("display", "block");
				lblAccessForGroup.Style.Add("display", "block");

				cmbAccessFor.Style.Add("display", "none");
				cmbUser.Style.Add("display", "none");
				lblAccessFor.Style.Add("display", "none");
				Label1.Style.Add("display", "none");

				btnGo.Enabled = false;
				btnUpdate.Enabled = false;
				lblErrorMsg.Text = string.Empty;

				// The hidden selectors are reset to their first item so stale choices do not carry
				// over when single-user mode returns.
				cmbAccessFor.SelectedIndex = 0;
				if (cmbUser.Items.Count > 0)
				{
					cmbUser.SelectedIndex = 0;
				}
			}
			else
			{
				cmbAccessForUserTypeName.Style.Add("display", "none");
				lblAccessForGroup.Style.Add("display", "none");

				cmbAccessFor.Style.Add("display", "block");
				cmbUser.Style.Add("display", "block");
				lblAccessFor.Style.Add("display", "block");
				Label1.Style.Add("display", "block");

				cmbAccessForUserTypeName.SelectedIndex = 0;

				btnGo.Enabled = true;
				btnUpdate.Enabled = true;
				lblErrorMsg.Text = string.Empty;
			}
			lblSuccessMsg.Text = string.Empty;
			// Binding a null source empties the grid, so nothing from the previous mode can be
			// ticked and saved.
			grdControl.DataSource = null;
			grdControl.DataBind();
			chkAllRights.Visible = false;
			FillcmbAccessForUserTypeName();
		}

		/// <summary>
		/// Unlike cmbAccessFor, this list takes every UserType row with no id filter; it shows
		/// UserName and uses the type Id as the value read by btnFetchAccessRight_Click.
		/// </summary>
		protected void FillcmbAccessForUserTypeName()
		{
			DataSet dsAccessFor = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "select Id, Username,UserGroup from UserType  order by UserGroup");
			cmbAccessForUserTypeName.DataSource = dsAccessFor;
			cmbAccessForUserTypeName.DataTextField = "UserName";
			cmbAccessForUserTypeName.DataValueField = "Id";
			cmbAccessForUserTypeName.DataBind();
			cmbAccessForUserTypeName.Items.Insert(0, "Select Access For");
			cmbAccessForUserTypeName.SelectedIndex = 0;
		}

		/// <summary>
		/// A user type choice enables the fetch button and clears the last error.
		/// </summary>
		protected void cmbAccessForUserTypeName_SelectedIndexChanged(object sender, EventArgs e)
		{
			btnFetchAccessRight.Enabled = true;
			lblErrorMsg.Text = "";
		}

		/// <summary>
		/// Stores the active tab index in ViewState, which survives postbacks where page fields do
		/// not, so that btnGo_Click and btnUpdate_Click know which tab is open. Opening tab 2 binds
		/// the role list, and any other tab hides the role row.
		/// </summary>
		protected void TabContainerMenu_OnActiveTabChanged(object sender, EventArgs e)
		{
			try
			{
				AjaxControlToolkit.TabContainer tab =
					(AjaxControlToolkit.TabContainer)sender;

				int selectedTabIndex = tab.ActiveTabIndex;
				this.ViewState["tabActiveIndex"] = selectedTabIndex;
				if (selectedTabIndex == 2)
				{


					BindRole();

				}
				else
				{
					trUserRole.Style.Add("display", "none");
				}
			}
			catch (Exception ex)
			{
				exp.WriteToLog("ControlAccessRights ASPX.CS, TabContainerMenu_OnActiveTabChanged Function", ex.ToString());
			}
		}

		/// <summary>
		/// Looks up the remote user linked to the selected local user. It returns the remote id and
		/// preselects that user's role when it is not "0". When the call returns nothing or fails,
		/// it returns the local id.
		/// </summary>
		protected int GetProClaimzUserDetails()
		{
			DataTable dt;
			string ProClaimzAPIMenuList = string.Empty;
			int userId = 0;
            // The conversion sits outside the try, so a non-numeric or empty user value throws to
            // the caller.
            userId = Convert.ToInt32(cmbUser.SelectedValue);

            string strAPILink = strAPIUrl + "menu/GetSingleSignOnUserDetails?clientUserId=" + userId + "";
			try
			{
				ProClaimzAPIMenuList = proClaimzAPI.GetJSON(strAPILink, "");
				if (!string.IsNullOrEmpty(ProClaimzAPIMenuList))
				{
					ProClaimzAPIMenuList = "[" + ProClaimzAPIMenuList + "]";
					dt = JsonConvert.DeserializeObject<DataTable>(ProClaimzAPIMenuList);

					// Column 0 of the single row is the remote user id and column 1 the role id; a
					// role of "0" leaves ddlUserRole unchanged.
					if (dt.Rows.Count > 0 && dt.Rows[0][1].ToString() != "0")
					{
						ddlUserRole.SelectedValue = dt.Rows[0][1].ToString();
					}
					userId = Convert.ToInt32(dt.Rows[0][0]);
				}
			}
			catch (Exception ex)
			{
				exp.WriteToLog("ControlAccessRights ASPX.CS, GetProClaimzUserDetails method", ex.ToString());
			}
			return userId;
		}

		/// <summary>
		/// Fetches the remote menu rights for userId and binds them to dgProClaimzMenu, then shows
		/// its select-all box. An empty reply leaves the grid unchanged.
		/// </summary>
		protected void BindProclaimzMenu(int userId)
		{
			DataTable dt;
			string ProClaimzAPIMenuList = string.Empty;
			string strAPILink = strAPIUrl + "menu/GetMenuAccessRightDetails/" + userId;
			ProClaimzAPIMenuList = proClaimzAPI.GetJSON(strAPILink, "");
			if (!string.IsNullOrEmpty(ProClaimzAPIMenuList))
			{
				ControlDetails c;
				c = JsonConvert.DeserializeObject<ControlDetails>(ProClaimzAPIMenuList);
				List<ProclaimzDTO> control = c.Controls;
				// Takes the DefaultValues of the first control whose ValueExpr is "MenuId" and
				// passes it through JSON again to get a DataTable for the grid.
				var value = control.Where(l => l.ValueExpr == "MenuId").Select(l => l.DefaultValues).FirstOrDefault();
				string strAPIResult = JsonConvert.SerializeObject(value);
				dt = JsonConvert.DeserializeObject<DataTable>(strAPIResult);

				dgProClaimzMenu.DataSource = dt;
				dgProClaimzMenu.DataBind();

				chkAllProclaimzMenu.Visible = true;
			}
		}

		/// <summary>
		/// Loads the role list from the remote role search into ddlUserRole and shows the role row.
		/// Errors are logged and leave the list as it was.
		/// </summary>
		protected void BindRole()
		{

			try
			{
				trUserRole.Style.Add("display", "content");

				DataTable dt;
				// The request body serializes to
				// [{"ControlId":"RoleMaster-RoleName","Values":[]}], one filter with an empty
				// values array.
				List<System.Collections.Generic.Dictionary<object, object>> filterKeyValue = new List<Dictionary<object, object>>();
				Dictionary<object, object> keyValues = new Dictionary<object, object>();
				string[] strValues = new string[] { };
				keyValues.Add("ControlId", "RoleMaster-RoleName");
				keyValues.Add("Values", strValues);
				filterKeyValue.Add(keyValues);
				string SearchParameter = JsonConvert.SerializeObject(filterKeyValue);

				string APILink = strAPIUrl + "Role/SearchRole";
				string strAPIResult = proClaimzAPI.PostJSON(APILink, SearchParameter);
				if (!string.IsNullOrEmpty(strAPIResult))
				{
					DataSet ds = JsonConvert.DeserializeObject<DataSet>(strAPIResult);
					// The second table of the returned DataSet holds the roles; its "Role Name"
					// column is shown and Id is used as the value.
					dt = ds.Tables[1];

					ddlUserRole.DataTextField = "Role Name";
					ddlUserRole.DataValueField = "Id";
					ddlUserRole.DataSource = dt;
					ddlUserRole.DataBind();
				}
				// The placeholder is inserted at index 0 even when the API returned nothing;
				// btnUpdate_Click treats index 0 as "no role chosen".
				ddlUserRole.Items.Insert(0, "Select Role");

			}
			catch (Exception ex)
			{
				exp.WriteToLog("ControlAccessRights ASPX.CS, BindRole Function", ex.ToString());
			}
		}

		/// <summary>
		/// Sets every row checkbox of the remote menu grid to match its select-all box.
		/// </summary>
		protected void chkAllProclaimzMenu_CheckedChanged(object sender, EventArgs e)
		{
			if (chkAllProclaimzMenu.Checked)
			{
				foreach (DataGridItem ItemX in dgProClaimzMenu.Items)
				{
					CheckBox chkItem = (CheckBox)ItemX.FindControl("chkbox");
					chkItem.Checked = true;
				}
			}
			if (!chkAllProclaimzMenu.Checked)
			{
				foreach (DataGridItem ItemX in dgProClaimzMenu.Items)
				{
					CheckBox chkItem = (CheckBox)ItemX.FindControl("chkbox");
					chkItem.Checked = false;
				}
			}
		}
	}
}
