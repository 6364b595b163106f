/*
 * Runs a popup page that links a customer to one or more divisions and a salesman in
 * customerdivisionsalesman, unlinks such rows, and offers a customer autocomplete lookup.
 * Page_Load checks the user's right to the page, then reads the link being edited, either from the
 * query string on first open or from Session after the overwrite prompt posts back txtVal. On
 * first load it also fills the division list and the salesman dropdown. btAdd_Click inserts rows
 * directly or writes a confirm prompt that reposts txtVal, which Page_Load turns into Update or
 * close. dtMasterInfo holds the before and after values that LogEntry turns into an audit row, and
 * both WriteToSelsalixAuditLog overloads write to a month-suffixed audit table.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace pridaTia
{
	public partial class AddCustDivSalesman : System.Web.UI.Page
	{
		//Create instance of classes
		string strMasterId = "";
		/// <summary>
		/// These helpers are created with each page instance, so every request gets new ones:
		/// Customerdivsalesman supplies the division list's data, areaObj receives the
		/// AddToAuditLog calls, and cmGen supplies label names and single-value queries.
		/// </summary>
		CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
		Export exp = new Export();
		AreaTree areaObj = new AreaTree();
		GenClass cmGen = new GenClass();

		//table variable for audit log
		DataTable dtMasterInfo = new DataTable();

		//connection objects creation 
		string connectionString;
		/// <summary>
		/// Shared by most methods, including GetDivisionNameById. Each method assigns it just
		/// before building a command, so its value only matters between that assignment and the
		/// command's creation.
		/// </summary>
		string query;
		/// <summary>
		/// The link being edited. On first open these come from the query string and may be null or
		/// empty. On the overwrite repost they come from Session. btAdd_Click compares the new
		/// selection against them to choose its update branch.
		/// </summary>
		string CustomerId;
		string DivisionId;
		string SalesmanId;
		/// <summary>
		/// "Linked" means the page edits or adds links from the linked view. Any other value,
		/// including empty, means plain add mode.
		/// </summary>
		String Option;
		string strLoginId;
		/// <summary>
		/// Stays null when ItemClassificationCriteria is empty, and concatenating null adds
		/// nothing, so the division query then has no filter.
		/// </summary>
		string strSelDivision;
		/// <summary>
		/// LogEntry and btDelete_Click write these fields. btAdd_Click declares its own local
		/// strNewValue, which hides the field inside that method.
		/// </summary>
		string strNewValue, strOldValue;
		string strCustomerName = string.Empty;
		OdbcDataReader reader;
		/// <summary>
		/// conUrl, cmdUrl and cm are used only by the access check in Page_Load.
		/// </summary>
		OdbcConnection conUrl;
		OdbcCommand cmdUrl, cm;

		/// <summary>
		/// Read once per page instance. Convert.ToBoolean on a missing (null) setting returns
		/// false, so the DynamicLogin.html redirect is chosen when the key is absent.
		/// </summary>
		bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

		/// <summary>
		/// Runs during the ucId control's Init, which precedes Page_Load.
		/// </summary>
		protected void ucId_Init(object sender, EventArgs e)

		{
			ucId.Redirect();
		}
		/// <summary>
		/// Set only when the access check redirects away. The button and checkbox handlers test it
		/// and return at once, because returning from Page_Load does not stop the page from raising
		/// its postback events.
		/// </summary>
		private bool isAccessDenied;
		/// <summary>
		/// Runs on every request. It checks access first, then gathers the ids from Session
		/// (overwrite repost) or the query string, then adds the two audit rows. On the first GET
		/// only, it binds the lists and shapes the screen for linked or add mode.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			//Valid Page check
			try
			{
				conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
				// FilePath is the page path, for example "/AddCustDivSalesman.aspx". Removing
				// every slash gives "AddCustDivSalesman.aspx", which is compared with
				// CONTROLMASTER.Url.
				String strUrl = HttpContext.Current.Request.FilePath;
				if (conUrl.State == ConnectionState.Closed)
				{
					conUrl.Open();

				}
				// Returns a row only when the login user has a CONTROLACCESSRIGHTS entry for the
				// first CONTROLMASTER control whose Url matches this page.
				query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId " +
					"and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
				cm = new OdbcCommand(query, conUrl);
				cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
				cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

				cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
				cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
				// Access is refused only when the page is registered in CONTROLMASTER (cmdUrl
				// finds an Id) and the user holds no right to it. A page with no CONTROLMASTER
				// entry is let through. ExecuteScalar returns null when the query yields no row.
				if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)

				{

					// Redirect with endResponse false plus CompleteRequest ends the response
					// without aborting the thread. Execution therefore continues, which is why the
					// flag is set and the method returns here.
					Response.Redirect("Menu.aspx", false);
					Context.ApplicationInstance.CompleteRequest();
					isAccessDenied = true;
					conUrl.Close();
					return;
				}

				conUrl.Close();
				exp.WriteToLog("AddCustDivSalesman.aspx.cs :Page Load ", "");
			}
			catch (Exception ex)
			{
				// Any exception during the check, such as a failed connection open, sends the user
				// to one of two login pages chosen by the IsOktaLogin flag.
				if (IsOktaLogin)
				{
					Response.Redirect("DefaultOkta.aspx");
				}
				else
				{
					Response.Redirect("DynamicLogin.html");
				}
				exp.WriteToLog("AddCustDivSalesman.aspx.cs :Page Load ", ex.ToString());


			}
			// txtVal is posted only by the hidden form that btAdd_Click writes with its overwrite
			// confirm. GetValues returns null when the field is absent, so non-null marks this
			// request as the answer to that prompt.
			string[] parBits = Request.Form.GetValues("txtVal");

			//Fetch connectionstring from web.config 
			connectionString = ConfigurationManager.AppSettings["ConnectionString"];
			//initialize variable
			Option = Convert.ToString(Session["Option"]);
			strLoginId = (string)Session["LoginId"];
			String strAreaId = (string)Session["UserAreaID"];
			exp.WriteToLog("strAreaId", strAreaId);

			//adding logentry to data table
			dtMasterInfo.Columns.Add("TableName");
			// The rows are added later in a fixed order: row 0 for DivisionId, row 1 for UserId.
			// btAdd_Click writes NewValue by those indexes, so the order must not change.
			dtMasterInfo.Columns.Add("ColumnName");
			dtMasterInfo.Columns.Add("OldValue");
			dtMasterInfo.Columns.Add("NewValue");

			// Overwrite repost. The ids come from the Session keys that btAdd_Click saved before
			// writing the prompt. "1" means the user accepted and Update replaces the rows. Any
			// other value calls close, which clears those keys and closes the window.
			if (parBits != null)
			{
				CustomerId = (string)Session["CustomerId"];
				DivisionId = (string)Session["DivisionId"];
				SalesmanId = (string)Session["SalesmanId"];
				lblCustomer.Text = cmGen.getLabelName("PARTY");
				lblDivision.Text = cmGen.getLabelName("DIVISION");
				lblSalesman.Text = cmGen.getLabelName("SALESMAN");
				if (parBits[0] == "1")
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
				// First open. Query string values are null when their parameter is missing.
				CustomerId = Request.QueryString["CustomerId"];
				DivisionId = Request.QueryString["DivisionId"];
				SalesmanId = Request.QueryString["SalesmanId"];
				lblCustomer.Text = cmGen.getLabelName("PARTY");
				lblDivision.Text = cmGen.getLabelName("DIVISION");
				lblSalesman.Text = cmGen.getLabelName("SALESMAN");

			}

			// OldValue holds the link's current division and salesman. btAdd_Click fills NewValue,
			// and LogEntry writes only the columns whose trimmed values differ.
			dtMasterInfo.Rows.Add(new object[] { "CustomerDivisionSalesman", "DivisionId", DivisionId, "" });
			dtMasterInfo.Rows.Add(new object[] { "CustomerDivisionSalesman", "UserId", SalesmanId, "" });


			// The lists are bound only on the first request. On postbacks ViewState keeps their
			// items and the user's selections.
			if (!IsPostBack)
			{
				// These Session values act as progress markers. They are overwritten as each step
				// is reached, so they show how far the code got.
				Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In GetItems()";
				Session["ErrorPosition"] = "Before Select Query";

				try
				{
					OdbcConnection con = new OdbcConnection(connectionString);

					query = "select customerid as id,CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ', ' + AREA + ', ' + LICENCETYPE + ', ' + isnull(LICENCENO,'') as ContactPerson from pcustomer where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') and customerid not in (Select CustomerId from CustomerDivisionSalesman) order by ContactPerson";
					Session["ErrorPosition"] = "Before Select Query for DIVISION";
					if (Session["ItemClassificationCriteria"].ToString() != "")
					{
						// Double quotes in the stored criteria become single quotes so the text
						// can serve as a SQL string literal inside the where clause.
						strSelDivision = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
					}
					// distinct leaves one row per division id, because many Pitem rows can share
					// the same DIVISIONID.
					query = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem  " + strSelDivision + " order by name";

					//populating division
					lbDivision.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "subgroupmaster");
					lbDivision.DataTextField = "Name";
					lbDivision.DataValueField = "id";
					lbDivision.DataBind();
					// Pre-selecting the first division means lbDivision.SelectedIndex is not -1 on
					// a fresh form.
					lbDivision.Items[0].Selected = true;
					Session["ErrorPosition"] = "Before Select Query for SALESMAN dropdownlist";
					//query for populating salesman
					query = "SELECT name, id FROM usermaster WHERE type = '2' AND id IN (SELECT usercode FROM fnGetUserChildren (?)) ORDER BY name";

					System.Data.DataSet ds;
					con.Open();
					OdbcCommand Cmd = new OdbcCommand(query, con);
					Cmd.Parameters.Add(new OdbcParameter("strLoginId", OdbcType.VarChar)).Value = strLoginId;
					OdbcDataAdapter da = new OdbcDataAdapter(Cmd);
					ds = new System.Data.DataSet();
					da.Fill(ds, "subgroupmaster");
					cmbSalesman.DataSource = ds.Tables["subgroupmaster"];
					cmbSalesman.DataTextField = "Name";
					cmbSalesman.DataValueField = "id";
					cmbSalesman.DataBind();
					con.Close();
					// The customer name is read only when an id was supplied. For isActive 0 the
					// CASE appends " (CLOSED)". For any other isActive value the name is NULL, and
					// ToString gives an empty string.
					if (!string.IsNullOrEmpty(CustomerId))
					{
						Session["ErrorPosition"] = "Before OdbcConnection";
						con = new OdbcConnection(connectionString);
						if (con.State == ConnectionState.Closed)
						{
							con.Open();
						}
						string localpartyquery = "select CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end as name from pcustomer where customerid = ?";
						Cmd = new OdbcCommand(localpartyquery, con);
						Cmd.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
						reader = Cmd.ExecuteReader();
						reader.Read();
						Session["ErrorPosition"] = "After SELECT Query";
						strCustomerName = reader["name"].ToString();
						reader.Close();
						con.Close();

					}



					// Linked mode with a customer shows the existing link read-only: the matching
					// division and salesman are selected, the customer text box is hidden, and
					// Delete is offered.
					if (Option == "Linked")
					{
						if (CustomerId != "")
						{
							txt_customer.Text = strCustomerName;
							hdfCustomerid.Value = CustomerId;
							lbDivision.SelectedValue = DivisionId;
							cmbSalesman.SelectedValue = SalesmanId;
							lblCustomer.Visible = false;
							lblSalesman.Visible = true;
							cmbSalesman.Visible = true;
							// Shows both labels and values on one line, for example "Party:  Acme
							// Salesman:  John", with whatever text getLabelName returned.
							lblDisplay.Text = lblCustomer.Text + ":  " + strCustomerName + "  " + lblSalesman.Text + ":  " + cmbSalesman.SelectedItem.Text;
							txt_customer.Visible = false;
							btDelete.Visible = true;
						}
					}
					else
					{
						// Add mode with a customer: the disabled text box shows the id, and
						// hdfCustomerid carries the id that btAdd_Click inserts.
						if (CustomerId != "")
						{
							txt_customer.Text = CustomerId;
							hdfCustomerid.Value = CustomerId;
							btDelete.Visible = false;
							lblCustomer.Enabled = false;
							txt_customer.Enabled = false;
							lblDisplay.Text = lblCustomer.Text + ":  " + strCustomerName;
						}
						// Index 0 becomes a prompt item, and btAdd_Click's plain add path rejects
						// it. The last two characters of the label are dropped, so a label of
						// "SALESMAN :" gives "Select SALESMAN".
						cmbSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));
					}

				}
				catch (OdbcException err)
				{

					// Only ODBC errors are caught and logged here. Any other exception leaves
					// Page_Load.
					exp.WriteToLog("AddCustDivSalesman.aspx.cs:Page_Load()", err.ToString());
				}


			}
			// Set on every request, postbacks included. The autocomplete extender sends this value
			// as the contextKey argument of its lookup calls.
			CustAutoCompleteExtender1.ContextKey = "AddCustDivSalesman";
		}
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the click handlers and Page_Load are
		/// attached before the Init and Load events fire.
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmbSalesman.SelectedIndexChanged += new System.EventHandler(this.cmbSalesman_SelectedIndexChanged);
			this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
			this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Saves the chosen divisions for the chosen salesman. Division ids are first collected
		/// into strValues in a quoted, comma-terminated form such as "'D1','D2',". Linked mode
		/// without a customer inserts each division that has no identical row. Linked mode with a
		/// customer updates the existing rows or asks before overwriting. Add mode inserts only
		/// when none of the selected divisions is linked to the customer yet.
		/// </summary>
		private void btAdd_Click(object sender, System.EventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			query = "";
			string strValues = "";
			// Local variable; it hides the strNewValue field for the rest of this method.
			string strNewValue = "";
			List<string> selDivisions = new List<string>();
			int i = 0;
			lblInsertMessage.Text = "";
			lblErrorMsg.Text = "";
			Option = Convert.ToString(Session["Option"]);
			Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In GetItems()";
			Session["ErrorPosition"] = "Before Select Query";
			try
			{
				// With "all" checked, one string of every Division id is built in SQL. FOR XML
				// PATH('') concatenates one piece per row, so ids A and B give "'A','B',".
				// SUBSTRING from position 0 with length 4000 keeps at most 3999 characters.
				if (chkAll.Checked)
				{
					OdbcConnection con = new OdbcConnection(connectionString);
					con.Open();
					OdbcCommand Cmd = new OdbcCommand("select SUBSTRING((SELECT '''' + Id + ''',' FROM dbo.SUBGROUPMASTER where GroupId = 'Division' FOR XML PATH('')),0,4000)");
					Cmd.Connection = con;
					// With no rows the scalar is DBNull, whose ToString is empty, so strValues
					// stays "". The query runs a second time to read the value.
					if (Cmd.ExecuteScalar().ToString() != "") { strValues = Cmd.ExecuteScalar().ToString(); }
					con.Close();
				}
				else
				{
					// Builds the same quoted, comma-terminated form from the list's selected
					// items.
					foreach (ListItem li in lbDivision.Items)
					{
						if (li.Selected) { strValues = strValues + "'" + li.Value + "',"; }
					}
				}

				// selDivisions always comes from the list's own selection, while strValues may
				// come from SUBGROUPMASTER. The count queries below use selDivisions, and the
				// writes use strValues.
				foreach (ListItem li in lbDivision.Items)
				{
					if (li.Selected) { selDivisions.Add(li.Value); }

				}

				if (Option == "Linked")
				{
					OdbcConnection con = new OdbcConnection(connectionString);
					con.Open();
					// Concatenates the codes that fnGetUserParent returns for the chosen salesman,
					// each followed by a comma. Parents U1 and U2 give "U1,U2,", which is stored
					// as ParentIdList. Rows inserted or updated for this salesman carry the same
					// value.
					query = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)";
					OdbcCommand Cmd = new OdbcCommand(query, con);
					Cmd.Parameters.Add(new OdbcParameter("SalesmanCode", OdbcType.VarChar)).Value = cmbSalesman.SelectedValue;
					Cmd.Connection = con;
					string strPLvalue = "";
					if (Cmd.ExecuteScalar().ToString() != "") { strPLvalue = Cmd.ExecuteScalar().ToString(); }

					// Only an empty string selects the insert path. A CustomerId that is null,
					// because the query string lacked it, takes the update branch below.
					if (CustomerId == "")
					{
						areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into customerdivision salesman", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
						// Removing the quotes lets Split give bare ids. "'D1','D2'," becomes
						// "D1,D2," and splits into "D1", "D2" and a trailing empty entry, which
						// the loop skips.
						strValues = strValues.Replace("'", "");
						// Check for duplicates before inserting
						List<string> insertedDivisions = new List<string>(); // List to store inserted divisions
						StringBuilder skippedDivisions = new StringBuilder(); // StringBuilder to build skipped divisions message

						foreach (string str in strValues.Split(','))
						{
							if (!string.IsNullOrEmpty(str))
							{
								// A duplicate means the exact customer, division and salesman
								// triple already exists. The same division linked to another
								// salesman is not a duplicate here and gets a second row.
								query = "SELECT COUNT(*) FROM customerdivisionsalesman WHERE customerid = ? AND divisionid = ? AND userid = ?";

								Cmd = new OdbcCommand(query, con);
								Cmd.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = hdfCustomerid.Value;
								Cmd.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = str;
								Cmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = cmbSalesman.SelectedValue;

								i = Convert.ToInt32(Cmd.ExecuteScalar());
								if (i == 0)
								{
									string divisionName = "";
									// The division name is used only in the success message. When
									// no pitem row matches, an empty name is listed.
									string divisionQuery = "SELECT Division FROM pitem WHERE DivisionID = ?";
									using (OdbcCommand divisionCmd = new OdbcCommand(divisionQuery, con))
									{
										divisionCmd.Parameters.Add(new OdbcParameter("DivisionID", OdbcType.VarChar)).Value = str;
										object divisionResult = divisionCmd.ExecuteScalar();
										if (divisionResult != null) { divisionName = divisionResult.ToString(); }
									}


									// If no duplicates, proceed with the insertion
									query = "INSERT INTO customerdivisionsalesman (CustomerID, DivisionID, UserID, ParentIdList, Salesman, FromDate) VALUES (?, ?, ?, ?, ?, GETDATE())";

									Cmd = new OdbcCommand(query, con);
									Cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = hdfCustomerid.Value;
									Cmd.Parameters.Add(new OdbcParameter("DivisionID", OdbcType.VarChar)).Value = str;
									Cmd.Parameters.Add(new OdbcParameter("UserID", OdbcType.VarChar)).Value = cmbSalesman.SelectedValue;
									Cmd.Parameters.Add(new OdbcParameter("ParentIdList", OdbcType.VarChar)).Value = strPLvalue;
									Cmd.Parameters.Add(new OdbcParameter("Salesman", OdbcType.VarChar)).Value = cmbSalesman.SelectedItem.ToString();
									Cmd.ExecuteNonQuery();

									// Add inserted division to the list
									insertedDivisions.Add(divisionName);
								}
								else
								{
									// If duplicate found, append division to skipped divisions message
									if (skippedDivisions.Length > 0) { skippedDivisions.Append(", "); }
									// Skipped entries are stored as ids joined by ", ". The alert
									// converts them to names afterwards.
									skippedDivisions.Append(str);
								}
							}
						}

						// The audit entry and success text are produced only when at least one row
						// was inserted.
						if (insertedDivisions.Count > 0)
						{
							areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into customerdivision salesman", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
							lblInsertMessage.Text = "Insert Successful for Divisions: " + string.Join(", ", insertedDivisions) + " for selected party and for User " + cmbSalesman.SelectedItem.Text;
						}

						// Display alert for skipped divisions
						if (skippedDivisions.Length > 0)
						{
							// Splitting "D1, D2" on commas leaves a leading space on later ids,
							// which Trim removes before each name lookup.
							string[] divisionIds = skippedDivisions.ToString().Split(',');
							List<string> divisionNames = new List<string>();

							for (int j = 0; j < divisionIds.Length; j++)
							{
								string divisionId = divisionIds[j].Trim(); // Trim any extra spaces
								if (!string.IsNullOrEmpty(divisionId))
								{
									string divisionName = GetDivisionNameById(divisionId); // Function to fetch division name
									divisionNames.Add(divisionName);
								}
							}

							string skippedDivisionsNames = string.Join(", ", divisionNames);
							// Escapes quotes and backslashes in the names so they can sit inside
							// the single-quoted alert string.
							string encodedSkippedDivisions = HttpUtility.JavaScriptStringEncode(skippedDivisionsNames);

							// The script runs in the browser after the page renders. The key
							// "alertMessage" registers it once per response.
							ScriptManager.RegisterStartupScript(this, this.GetType(), "alertMessage", "alert('Skipped Divisions (Already Exists): " + encodedSkippedDivisions + " For Selected Party and for User " + cmbSalesman.SelectedItem.Text + " ');", true);
						}



						//for auditlog

						string strVal = string.Join(",", insertedDivisions);
						// insertedDivisions holds division names, so the DivisionId part of this
						// audit text lists names. The Salesman part uses the selected item's text.
						strNewValue = "CustomerDivisionSalesman_I_[DivisionId:" + strVal + ";UserId:" + cmbSalesman.SelectedValue + ";ParentIdList:" + strPLvalue + ";Salesman:" + cmbSalesman.SelectedItem + ";FromDate:" + DateTime.Now + "]";
						strMasterId = hdfCustomerid.Value;
						// Three rows are written: an opening marker, the insert detail with the
						// customer as MasterId, and a closing marker.
						WriteToSelsalixAuditLog("Logging in for Customer Division Salesman Add");
						WriteToSelsalixAuditLog("", strMasterId, "", strNewValue, "Insert");
						WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Add");




					}
					else
					{
						// Edits the existing link identified by CustomerId, DivisionId and
						// SalesmanId.
						string strCheck = "";
						CustomerId = hdfCustomerid.Value;
						WriteToSelsalixAuditLog("Logging in for Customer Division Salesman  Update");
						Session["ErrorPosition"] = "Before Update Query";
						areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updations In Customerdivisionsalesman", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
						// Builds one "?" per selected division, so two selections give "in(?,?)".
						// ODBC binds parameters by position, so the Add calls below must follow
						// the same order: customer, then each division, then user.
						query = "select count(*) from customerdivisionsalesman where customerid= ? and divisionid in(" + string.Join(",", selDivisions.Select(d => "?")) + ") and userid= ?";
						OdbcCommand countCmd = new OdbcCommand(query, con);
						countCmd.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
						foreach (string selDivision in selDivisions)
						{
							countCmd.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = selDivision;
						}
						countCmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = cmbSalesman.SelectedValue;
						i = Convert.ToInt32(countCmd.ExecuteScalar());
						// Zero means none of the selected divisions is already linked to this
						// customer with the chosen salesman, so the rows can be changed directly.
						// Otherwise the user is asked before overwriting.
						if (i == 0)
						{
							// With "all" checked, the direct update is skipped and the overwrite
							// prompt is written instead.
							if (!chkAll.Checked)
							{
								foreach (string str in strValues.Split(','))
								{
									strCheck = str.Replace("'", "").ToString();
									// First pass: both the division and the salesman changed. The
									// original row is moved to the new division and salesman.
									// Every selected division repeats this against the original
									// key, so after the first update succeeds, later iterations
									// find no matching row.
									if (strCheck.ToString() != DivisionId && cmbSalesman.SelectedValue != SalesmanId)
									{
										if (strCheck.ToString() != "")
										{
											// SELECT *, getdate() copies the current row and a
											// timestamp into the log table. This requires the log
											// table to have the same columns in the same order,
											// plus one more.
											query = "insert into customerdivisionsalesman_log select *,getdate() from  customerdivisionsalesman where customerid= ? and divisionid= ? and userid= ?";
											OdbcCommand log_Cmd = new OdbcCommand(query, con);
											log_Cmd.Parameters.Add(new OdbcParameter("CustomerID", OdbcType.VarChar)).Value = CustomerId;
											log_Cmd.Parameters.Add(new OdbcParameter("DivisionID", OdbcType.VarChar)).Value = DivisionId;
											log_Cmd.Parameters.Add(new OdbcParameter("UserID", OdbcType.VarChar)).Value = SalesmanId;
											log_Cmd.ExecuteNonQuery();

											// Parameter names are ignored by ODBC; only their
											// order matters. That is why divisionid and userid can
											// appear twice, first for the SET values and then for
											// the WHERE values.
											query = "UPDATE customerdivisionsalesman SET divisionid = ?, userid = ?, ParentIdList = ?, Salesman = ?, fromdate = GETDATE() WHERE customerid = ? AND divisionid = ? AND userid = ?";

											OdbcCommand Cmd1 = new OdbcCommand(query, con);
											Cmd1.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = strCheck.ToString();
											Cmd1.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = cmbSalesman.SelectedValue;
											Cmd1.Parameters.Add(new OdbcParameter("ParentIdList", OdbcType.VarChar)).Value = strPLvalue;
											Cmd1.Parameters.Add(new OdbcParameter("Salesman", OdbcType.VarChar)).Value = cmbSalesman.SelectedItem.ToString();
											Cmd1.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
											Cmd1.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = DivisionId;
											Cmd1.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = SalesmanId;


											Cmd1.ExecuteNonQuery();
											lblInsertMessage.Text = "Update Succesfull";

										}
										Session["ErrorPosition"] = "After Update Query1";
									}
								}

								foreach (string str in strValues.Split(','))
								{

									strCheck = str.Replace("'", "").ToString();
									// Second pass, first case: the division changed but the
									// salesman is the same. The original row moves to the new
									// division and keeps its ParentIdList and Salesman text.
									if (strCheck.ToString() != DivisionId && cmbSalesman.SelectedValue == SalesmanId)
									{
										if (strCheck.ToString() != "")
										{
											query = "INSERT INTO customerdivisionsalesman_log SELECT *, GETDATE() FROM customerdivisionsalesman WHERE customerid = ? AND userid = ? AND divisionid = ?";

											OdbcCommand log1_Cmd = new OdbcCommand(query, con);
											log1_Cmd.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
											log1_Cmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = cmbSalesman.SelectedValue;
											log1_Cmd.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = DivisionId;
											log1_Cmd.ExecuteNonQuery();

											query = "UPDATE customerdivisionsalesman SET divisionid = ?, fromdate = GETDATE() WHERE customerid = ? AND userid = ? AND divisionid = ?";

											OdbcCommand Cmd2 = new OdbcCommand(query, con);
											Cmd2.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = strCheck.ToString();
											Cmd2.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
											Cmd2.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = cmbSalesman.SelectedValue;
											Cmd2.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = DivisionId;
											Cmd2.ExecuteNonQuery();
											lblInsertMessage.Text = "Update Succesfull";
										}
										Session["ErrorPosition"] = "After Update Query2";
									}
									else if (cmbSalesman.SelectedValue != SalesmanId && strCheck.ToString() == DivisionId)
									{
										if (strCheck.ToString() != "")
										{
											query = "INSERT INTO customerdivisionsalesman_log SELECT *, GETDATE() FROM customerdivisionsalesman WHERE customerid = ? AND divisionid = ?";

											OdbcCommand log2_Cmd = new OdbcCommand(query, con);
											log2_Cmd.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
											log2_Cmd.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = strCheck.ToString();
											log2_Cmd.ExecuteNonQuery();

											query = "UPDATE customerdivisionsalesman SET userid = ?, ParentIdList = ?, Salesman = ?, fromdate = GETDATE() WHERE customerid = ? AND divisionid = ?";

											OdbcCommand Cmd3 = new OdbcCommand(query, con);
											Cmd3.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = cmbSalesman.SelectedValue;
											Cmd3.Parameters.Add(new OdbcParameter("ParentIdList", OdbcType.VarChar)).Value = strPLvalue;
											Cmd3.Parameters.Add(new OdbcParameter("Salesman", OdbcType.VarChar)).Value = cmbSalesman.SelectedItem.ToString();
											Cmd3.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
											Cmd3.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = strCheck.ToString();
											Cmd3.ExecuteNonQuery();
											lblInsertMessage.Text = "Update Succesfull";
										}
										Session["ErrorPosition"] = "After Update Query3";
									}
								}

								// Turns the quoted list into plain ids without the trailing comma:
								// "'D1','D2'," becomes "D1,D2". This is compared with the original
								// DivisionId in LogEntry.
								if (!string.IsNullOrEmpty(strValues))
								{
									strNewValue = strValues.Replace("'", "").ToString();
									strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
								}

								dtMasterInfo.Rows[0]["NewValue"] = strNewValue;
								dtMasterInfo.Rows[1]["NewValue"] = cmbSalesman.SelectedValue.ToString();
								areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated Customerdivisionsalesman", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

							}
							else
							{

								// Writes a hidden form and a confirm script ahead of the page
								// output. The form has no action, so it posts txtVal back to this
								// page's URL: "1" if the user accepts and "0" if not. Page_Load
								// then routes to Update or close.
								string strRedirect = "<FORM NAME='FrmCustDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmCustDiv.txtVal.value='1';FrmCustDiv.submit()}else{FrmCustDiv.txtVal.value='0';FrmCustDiv.submit()}</script>";
								Response.Write(strRedirect);

								// Session carries the state across the repost. Update reads the
								// new salesman id and text, the original customer and division,
								// and the quoted division list.
								Session["CustomerId"] = CustomerId;
								Session["DivisionId"] = DivisionId;
								Session["SalesmanId"] = cmbSalesman.SelectedValue;
								Session["Salesman"] = cmbSalesman.SelectedItem.Text;
								if (chkAll.Checked)
								{
									Session["Divisionid1"] = strValues.ToString();
								}
								else
								{
									Session["Divisionid1"] = strValues.ToString();
								}

								if (!string.IsNullOrEmpty(strValues))
								{
									strNewValue = strValues.Replace("'", "").ToString();
									strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
								}

								dtMasterInfo.Rows[0]["NewValue"] = strNewValue;
								dtMasterInfo.Rows[1]["NewValue"] = cmbSalesman.SelectedValue.ToString();
							}
						}
						else
						{

							// Same prompt and saved state as above, used when the selected
							// salesman already has one of the selected divisions.
							string strRedirect = "<FORM NAME='FrmCustDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmCustDiv.txtVal.value='1';FrmCustDiv.submit()}else{FrmCustDiv.txtVal.value='0';FrmCustDiv.submit()}</script>";
							Response.Write(strRedirect);

							Session["CustomerId"] = CustomerId;
							Session["DivisionId"] = DivisionId;
							Session["SalesmanId"] = cmbSalesman.SelectedValue;
							Session["Salesman"] = cmbSalesman.SelectedItem.Text;
							if (chkAll.Checked)
							{
								Session["Divisionid1"] = strValues.ToString();
							}
							else
							{
								Session["Divisionid1"] = strValues.ToString();
							}

							if (!string.IsNullOrEmpty(strValues))
							{
								strNewValue = strValues.Replace("'", "").ToString();
								strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
							}

							dtMasterInfo.Rows[0]["NewValue"] = strNewValue;
							dtMasterInfo.Rows[1]["NewValue"] = cmbSalesman.SelectedValue.ToString();
						}

						// LogEntry runs for the direct update and for both prompt paths alike,
						// writing the DivisionId and UserId values that differ from the originals.
						strMasterId = CustomerId;
						LogEntry(dtMasterInfo, strMasterId, "Update");
						WriteToSelsalixAuditLog("Logging in for Customer Division Salesman  Update");
					}
					con.Close();
				}
				else
				{
					// Plain add mode: rows are inserted only when the customer has no link yet for
					// any of the selected divisions.
					OdbcConnection con = new OdbcConnection(connectionString);
					con.Open();
					// SelectedIndex 0 is the "Select ..." prompt item inserted when the page
					// opened to add a link.
					if (cmbSalesman.SelectedIndex != 0 && lbDivision.SelectedIndex != -1)
					{
						Session["ErrorPosition"] = "Before Select Query";
						// Counts the customer's existing rows for any selected division, whichever
						// salesman holds them. A nonzero count skips the insert and sets no
						// message.
						query = "select count(*) from customerdivisionsalesman where customerid= ? and divisionid in(" + string.Join(",", selDivisions.Select(d => "?")) + ")";
						OdbcCommand Cmd = new OdbcCommand(query, con);
						Cmd.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = hdfCustomerid.Value;
						foreach (string selDivision in selDivisions)
						{
							Cmd.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = selDivision;
						}

						i = (int)Cmd.ExecuteScalar();
						if (i == 0)
						{

							WriteToSelsalixAuditLog("Logging in for Customer Division Salesman Add");
							// The parent lookup and the inserts use a second connection, while con
							// stays open for the count above.
							OdbcConnection con1 = new OdbcConnection(connectionString);
							con1.Open();
							query = "SELECT SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')), 0, 4000)";
							OdbcCommand Cmd1 = new OdbcCommand(query, con1);
							Cmd1.Parameters.Add(new OdbcParameter("SalesmanID", OdbcType.VarChar)).Value = cmbSalesman.SelectedValue;
							Cmd1.Connection = con1;

							string strPLvalue = "";
							if (Cmd1.ExecuteScalar().ToString() != "") { strPLvalue = Cmd1.ExecuteScalar().ToString(); }

							// Same quote stripping and splitting as the linked insert. Empty
							// entries, such as the one after the trailing comma, are skipped.
							strValues = strValues.Replace("'", "");
							foreach (string str in strValues.Split(','))
							{
								if (str.ToString() != "")
								{
									query = "INSERT INTO customerdivisionsalesman (customerid, divisionid, userid, ParentIdList, Salesman, fromdate) " +
											"VALUES (?, ?, ?, ?, ?, getdate())";

									Cmd = new OdbcCommand(query, con1);
									Cmd.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = hdfCustomerid.Value;
									Cmd.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = str.ToString();
									Cmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = cmbSalesman.SelectedValue;
									Cmd.Parameters.Add(new OdbcParameter("ParentIdList", OdbcType.VarChar)).Value = strPLvalue;
									Cmd.Parameters.Add(new OdbcParameter("Salesman", OdbcType.VarChar)).Value = cmbSalesman.SelectedItem.ToString();
									Cmd.ExecuteNonQuery();
									lblInsertMessage.Text = "Insert Succesfull";
								}

							}
							con1.Close();
							//for auditlog
							strNewValue = "CustomerDivisionSalesman_I_[DivisionId:" + strValues.ToString() + ";UserId:" + cmbSalesman.SelectedValue + ";ParentIdList:" + strPLvalue + ";Salesman:" + cmbSalesman.SelectedItem + ";FromDate:" + DateTime.Now + "]";
							strMasterId = hdfCustomerid.Value;
							WriteToSelsalixAuditLog("Logging in for Customer Division Salesman Add");
							WriteToSelsalixAuditLog("", strMasterId, "", strNewValue, "Insert");
							WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Add");




						}
					}
					else
					{
						// Shown when the prompt item is still selected or no division is chosen.
						// Each label loses its last two characters, so "DIVISION :" becomes
						// "DIVISION".
						lblErrorMsg.Text = "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " and " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2);
					}
					con.Close();

				}

			}
			catch (OdbcException err)
			{
				// The success text is cleared. An empty CustomerId selects the add wording, and
				// any other value, including null, selects the update wording.
				lblInsertMessage.Text = "";
				if (CustomerId == "")
				{
					WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Add with Exception");
					lblErrorMsg.Text = "Error while Insering";
				}
				else
				{
					WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Update with Exception");
					lblErrorMsg.Text = "Error while Updating";
				}
				exp.WriteToLog("AddCustDivSalesman.aspx.cs:btAdd_Click()", err.ToString());
			}
		}

		/// <summary>
		/// Returns the first pitem division name for the id, or an empty string when none matches.
		/// It uses its own connection, closed by the using block, and it also overwrites the shared
		/// query field.
		/// </summary>
		private string GetDivisionNameById(string divisionId)
		{
			string divisionName = string.Empty;
			query = "SELECT division FROM PITEM WHERE DivisionID = ?";

			using (OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
			{
				con.Open();
				using (OdbcCommand cmd = new OdbcCommand(query, con))
				{
					cmd.Parameters.Add(new OdbcParameter("DivisionID", OdbcType.VarChar)).Value = divisionId;
					object result = cmd.ExecuteScalar();
					if (result != null) { divisionName = result.ToString(); }
				}
			}

			return divisionName;
		}



		/// <summary>
		/// Runs after the user accepts the overwrite. For each division saved in Session it logs
		/// and deletes the rows first, then inserts one fresh row with the newly chosen salesman.
		/// All writes share one transaction that commits only after every insert. An ODBC error
		/// rolls everything back and shows an error instead.
		/// </summary>
		public void Update()
		{
			Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In Update()";
			Session["ErrorPosition"] = "Before delete Query";
			OdbcConnection con = new OdbcConnection(connectionString);
			OdbcTransaction tx = null;

			try
			{
				con.Open();
				query = "SELECT SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')), 0, 4000)";
				OdbcCommand Cmd = new OdbcCommand(query, con);
				// This is the newly chosen salesman that btAdd_Click saved. On this path Page_Load
				// read the SalesmanId field from the same Session key, so both hold the new id.
				Cmd.Parameters.Add(new OdbcParameter("SalesmanId", OdbcType.VarChar)).Value = Session["SalesmanId"].ToString();
				Cmd.Connection = con;

				string strPLvalue = "";
				// The parent list is read before BeginTransaction, so this lookup is not part of
				// the transaction.
				if (Cmd.ExecuteScalar().ToString() != "") { strPLvalue = Cmd.ExecuteScalar().ToString(); }
				tx = con.BeginTransaction();
				string strValues = (string)Session["DivisionId1"];
				// The saved list is quoted, for example "'D1','D2',". Removing the quotes and
				// splitting gives the bare ids plus a trailing empty entry, which each loop skips.
				strValues = strValues.Replace("'", "");
				foreach (string str in strValues.Split(','))
				{
					if (str.ToString() != "")
					{
						query = "INSERT INTO customerdivisionsalesman_log SELECT *, getdate() FROM customerdivisionsalesman WHERE customerid = ? AND divisionid = ? AND userid = ?";

						OdbcCommand Cmd1 = new OdbcCommand(query, con, tx);
						Cmd1.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
						Cmd1.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = str.ToString();
						Cmd1.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = SalesmanId;
						Cmd1.ExecuteNonQuery();

						query = "DELETE FROM customerdivisionsalesman WHERE customerid = ? AND divisionid = ? AND userid = ?";

						Cmd1 = new OdbcCommand(query, con, tx);
						Cmd1.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
						Cmd1.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = str.ToString();
						Cmd1.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = SalesmanId;
						Cmd1.ExecuteNonQuery();
					}
				}
				// The second pass logs and deletes every remaining row for the customer and
				// division, whatever the salesman. After it, each listed division has no link left
				// for this customer.
				foreach (string str in strValues.Split(','))
				{
					if (str.ToString() != "")
					{
						query = "INSERT INTO customerdivisionsalesman_log SELECT *, getdate() FROM customerdivisionsalesman WHERE customerid = ? AND divisionid = ?";

						OdbcCommand Cmd2 = new OdbcCommand(query, con, tx);
						Cmd2.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
						Cmd2.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = str.ToString();
						Cmd2.ExecuteNonQuery();

						query = "DELETE FROM customerdivisionsalesman WHERE customerid = ? AND divisionid = ?";

						Cmd2 = new OdbcCommand(query, con, tx);
						Cmd2.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
						Cmd2.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = str.ToString();
						Cmd2.ExecuteNonQuery();
					}
				}
				Session["ErrorPosition"] = "Before insert Query";
				// Inserts one row per division with the Session salesman id and name and the
				// parent list read above.
				foreach (string str in strValues.Split(','))
				{
					if (str.ToString() != "")
					{
						query = "INSERT INTO customerdivisionsalesman (customerid, divisionid, userid, ParentIdList, Salesman, fromdate) VALUES (?, ?, ?, ?, ?, getdate())";

						OdbcCommand Cmd3 = new OdbcCommand(query, con, tx);
						Cmd3.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
						Cmd3.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = str.ToString();
						Cmd3.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = (string)Session["SalesmanId"];
						Cmd3.Parameters.Add(new OdbcParameter("ParentIdList", OdbcType.VarChar)).Value = strPLvalue;
						Cmd3.Parameters.Add(new OdbcParameter("Salesman", OdbcType.VarChar)).Value = (string)Session["Salesman"];
						Cmd3.ExecuteNonQuery();
					}
				}
				// Nothing is saved until this commit. An OdbcException at any earlier step goes to
				// the rollback below.
				tx.Commit();
				// Clicks the opener window's btSearch button so its results refresh, then closes
				// this popup.
				Response.Write("<script language='javascript'> {window.opener.document.getElementById('btSearch').click();self.window.close();} </script>");
			}
			catch (OdbcException err)
			{
				if (tx != null) { tx.Rollback(); }
				lblErrorMsg.Text = "Error while Updating";
				exp.WriteToLog("AddCustDivSalesman.aspx.cs:Update()", err.ToString());
			}
			finally
			{
				con.Close();
			}
		}

		/// <summary>
		/// Answer "0" to the overwrite prompt: clears the Session keys set for the repost and
		/// closes the popup window without changing any data.
		/// </summary>
		public void close()
		{
			Session["CustomerId"] = null;
			Session["DivisionId"] = null;
			Session["SalesmanId"] = null;
			Session["Divisionid1"] = null;
			string strPopScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
			Response.Write(strPopScript);

		}

		/// <summary>
		/// Unlinks the selected divisions from the current salesman. The rows are reassigned rather
		/// than deleted, and only when the customer has no sales rows at all. The old value is then
		/// audited, and the opener is refreshed before the popup closes.
		/// </summary>
		private void btDelete_Click(object sender, System.EventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			string strValues = "";
			strOldValue = "";
			//Check for transaction existence before deletion in Sales

			if (chkAll.Checked)
			{
				OdbcConnection con = new OdbcConnection(connectionString);
				con.Open();
				// Unlike btAdd_Click, this version builds unquoted ids such as "A,B,". Both forms
				// end up unquoted once the quotes are removed below.
				OdbcCommand Cmd = new OdbcCommand("select SUBSTRING((SELECT Id + ',' FROM dbo.SUBGROUPMASTER where GroupId = 'Division' FOR XML PATH('')),0,4000)");
				Cmd.Connection = con;
				if (Cmd.ExecuteScalar().ToString() != "") { strValues = Cmd.ExecuteScalar().ToString(); }
				con.Close();
			}
			else
			{
				foreach (ListItem li in lbDivision.Items)
				{

					if (li.Selected) { strValues = strValues + "'" + li.Value + "',"; }

				}
			}
			Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In delete()";
			Session["ErrorPosition"] = "Before delete Query";
			try
			{
				OdbcConnection con = new OdbcConnection(connectionString);
				con.Open();
				// The check covers every sales row for the customer, whatever the division, so any
				// sale blocks the unlink of every division.
				string checkTransactionQuery = "SELECT COUNT(*) FROM sales WHERE customerid = ? ";
				OdbcCommand checkCmd = new OdbcCommand(checkTransactionQuery, con);
				checkCmd.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;

				int transactionCount = Convert.ToInt32(checkCmd.ExecuteScalar());

				if (transactionCount > 0)
				{
					// The connection is closed here because the method returns before reaching the
					// later Close.
					Response.Write("<script>alert('Cannot delete customer. Transactions exist in the sales table.');</script>");
					con.Close();
					return; // Exit the method without deletion
				}
				// Assuming SalesmanId = "Salesman" means invalid usercode for division unlink
				string SalesmanUsercode = "";
				// Takes the userid of the first row whose Salesman text is literally 'Salesman',
				// and uses it as the user that unlinked rows are reassigned to. When there is no
				// such row, ExecuteScalar returns null, no rows change, and the audit entry and
				// window close still follow.
				query = "SELECT Userid FROM customerdivisionsalesman WHERE Salesman = 'Salesman'";
				OdbcCommand SalesmanCmd = new OdbcCommand(query, con);
				object salesmanResult = SalesmanCmd.ExecuteScalar();

				if (salesmanResult != null)
				{
					SalesmanUsercode = salesmanResult.ToString();
				}
				if (!string.IsNullOrEmpty(SalesmanUsercode))
				{
					strValues = strValues.Replace("'", "");
					foreach (string str in strValues.Split(','))
					{
						if (!string.IsNullOrWhiteSpace(str))
						{
							// Rows keep their customer and division but move to that user, with
							// Salesman set to 'Salesman'. This also lets later calls find the user
							// through the query above.
							query = "UPDATE customerdivisionsalesman SET Salesman = 'Salesman' , userid = ? WHERE customerid = ? AND divisionid = ? AND userid = ?";


							OdbcCommand Cmd = new OdbcCommand(query, con);
							Cmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = SalesmanUsercode;
							Cmd.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = CustomerId;
							Cmd.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = str.Trim();
							Cmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = SalesmanId;
							Cmd.ExecuteNonQuery();
						}
					}
				}
				// Drops the trailing character so "D1,D2," becomes "D1,D2". When no reassignment
				// ran, the quotes from a manual selection remain, for example "'D1','D2'".
				if (!string.IsNullOrEmpty(strValues))
				{
					strValues = strValues.Substring(0, (strValues.Length - 1));
				}
				strOldValue = "CustomerDivisionSalesman_D_[Divisionid:" + strValues.ToString() + ";userid:" + SalesmanId + "]";

				// A Delete entry with only the old value; MasterId is the customer.
				WriteToSelsalixAuditLog("", CustomerId, strOldValue, "", "Delete");
				Response.Write("<script language='javascript'> {window.opener.document.getElementById('btSearch').click();self.window.close();} </script>");
				con.Close();
			}
			catch (OdbcException err)
			{
				exp.WriteToLog("AddCustDivSalesman.aspx.cs:Delete()", err.ToString());
			}

		}

		private void cmbSalesman_SelectedIndexChanged(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// The first script clicks the opener's btnSelectedRecord button and the second closes this
		/// popup, in that order.
		/// </summary>
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
			Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
		}

		/// <summary>
		/// Selects every division when checked. When unchecked it clears the list and reselects the
		/// first item, matching the first-load default.
		/// </summary>
		protected void chkAll_CheckedChanged(object sender, EventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			if (chkAll.Checked)
			{
				foreach (ListItem li in lbDivision.Items)
				{
					li.Selected = true;
				}
			}
			else if (!chkAll.Checked)
			{
				foreach (ListItem li in lbDivision.Items)
				{
					li.Selected = false;
				}

				lbDivision.Items[0].Selected = true;
			}

		}

		/// <summary>
		/// Builds the audit text from the rows whose trimmed OldValue and NewValue differ. With
		/// DivisionId changing from "D1" to "D2,D3" and UserId staying "U5", it gives
		/// "CustomerDivisionSalesman_U_[DivisionId:D1]" and
		/// "CustomerDivisionSalesman_U_[DivisionId:D2,D3]". Each part is built as "col:value;",
		/// then the last ";" is replaced by "]".
		/// </summary>
		private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
		{
			strOldValue = "";
			strNewValue = "";

			for (int j = 0; j < MasterData.Rows.Count; j++)
			{
				if (MasterData.Rows[j]["OldValue"].ToString().Trim() != MasterData.Rows[j]["NewValue"].ToString().Trim())
				{
					strOldValue += MasterData.Rows[j]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[j]["OldValue"].ToString().Trim() + ";";
					strNewValue += MasterData.Rows[j]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[j]["NewValue"].ToString().Trim() + ";";

				}
			}

			if (!string.IsNullOrEmpty(strOldValue)) { strOldValue = "CustomerDivisionSalesman_U_[" + strOldValue; }
			if (!string.IsNullOrEmpty(strNewValue)) { strNewValue = "CustomerDivisionSalesman_U_[" + strNewValue; }
			if (strOldValue.Length > 0)
			{
				strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
				strOldValue += "]";
			}
			if (strNewValue.Length > 0)
			{
				strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
				strNewValue += "]";
			}
			// With no differing row both strings stay empty and no audit row is written.
			if (string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue)) { return; }
			WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
		}

		/// <summary>
		/// Writes a marker row that holds only a description. MasterId, OperationType and the
		/// before and after values are empty literals in the SQL, and null Session values are
		/// replaced by "".
		/// </summary>
		private void WriteToSelsalixAuditLog(string ChangeDescription)
		{
			string tablename = string.Empty;


			try
			{
				// The table suffix is the server's year and two-digit month. For example, March
				// 2025 gives "202503", so rows go to SelsalixAuditLog_202503.
				string strYear = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then " +
					"CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

				// Compares the count as the text "0". A missing month table is created by
				// prCreateMonthWiseTables before the insert.
				string cnt = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYear + "'");
				if (cnt == "0")
				{
					tablename = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
					cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], tablename);
				}
				tablename = "insert into SelsalixAuditLog_" + strYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue," +
							"AfterValue,IpAddress,SessionId) values(?,'',getdate(),?,?,'','','',?,?)";

				// The using block closes the connection even when the insert throws.
				using (OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
				{
					con.Open();
					OdbcCommand cmd = new OdbcCommand(tablename, con);
					cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"] ?? "";
					cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = System.IO.Path.GetFileName(Request.Path) ?? "";
					cmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription ?? "";
					cmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"] ?? "";
					cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				// Errors are only logged, so a failed audit write never stops the calling handler.
				exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());


			}
		}

		/// <summary>
		/// Writes a full audit row with MasterId, operation type and before and after values. It
		/// finds or creates the month table the same way as the marker overload, but the Session
		/// values are passed as they are, without the "" fallback.
		/// </summary>
		private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
		{
			string tablename = string.Empty;

			try
			{
				OdbcConnection con = new OdbcConnection(connectionString);
				con.Open();
				string strYear = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then " +
						  "CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
				string cnt = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYear + "'");
				if (cnt == "0")
				{
					tablename = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
					cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], tablename);
				}
				query = "INSERT INTO SelsalixAuditLog_" + strYear + "(UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress, SessionId) VALUES (?, ?, GETDATE(), ?, ?, ?, ?, ?, ?, ?)";
				OdbcCommand cmd = new OdbcCommand(query, con);
				cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
				cmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = MasterId;
				cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = System.IO.Path.GetFileName(Request.Path);
				cmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
				cmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = OperationType;
				cmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = OldValue;
				cmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = NewValue;
				cmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
				cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
				cmd.ExecuteNonQuery();
				con.Close();
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, as in the marker overload, so the caller
				// continues.
				exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());

			}
		}


		/// <summary>
		/// Autocomplete source for the customer box. EnableSession lets it read LoginId. It returns
		/// customers in the user's areas whose party name contains the typed text, each as a
		/// "First"/"Second" string built by AutoCompleteItem. It uses the separate
		/// SqlConnectionString setting and SqlClient with named parameters.
		/// </summary>
		[WebMethod(EnableSession = true)]
		public string[] GetCustName(string prefixText, string contextKey)
		{
			string strConnectionString = ConfigurationManager.AppSettings["SqlConnectionString"];
			strLoginId = (string)Session["LoginId"];
			DataTable dtCust = new DataTable();
			List<string> Items = new List<string>();
			using (SqlConnection con = new SqlConnection(strConnectionString.Trim()))
			{
				try
				{
					con.Open();

					// A customer qualifies when its areaid belongs to an AreaParentList row whose
					// AreaParentId contains, as a substring, any area id mapped to the user.
					// Inactive customers get " (CLOSED)" after the name.
					string query = "select CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ', ' + AREA + ', ' + LICENCETYPE + ', ' + isnull(LICENCENO,'') as First,customerid as Second from pcustomer where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = @LoginId ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')  and party like @prefixText ORDER BY party";

					SqlCommand cmd = new System.Data.SqlClient.SqlCommand(query.Trim(), con);
					cmd.Parameters.Add("@LoginId", SqlDbType.VarChar).Value = strLoginId ?? "";
					// Wildcards on both sides match the text anywhere, so "ac" becomes "%ac%". The
					// size of 50 caps the parameter, and SqlClient cuts longer values to that
					// length.
					cmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
					// A timeout of 0 makes the command wait with no time limit.
					cmd.CommandTimeout = 0;

					SqlDataAdapter da = new SqlDataAdapter(cmd);
					da.Fill(dtCust);
					if (dtCust.Rows.Count > 0)
					{
						// The rows are also serialized to indented JSON, but only to record them
						// through exp.WriteToLog. The returned items are built separately below.
						var jsonArray = dtCust.AsEnumerable()
									   .Select(r => dtCust.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => r[c]));
						string strJsonString = JsonConvert.SerializeObject(jsonArray, Newtonsoft.Json.Formatting.Indented);
						exp.WriteToLog("jsonArray", strJsonString);
						foreach (DataRow dr in dtCust.Rows)
						{
							Items.Add(AutoCompleteItem(dr["First"].ToString(), dr["Second"].ToString()));
						}


					}
					else
					{
						// With no match, one placeholder entry with id "0" is returned.
						Items.Add(AutoCompleteItem("---no data found---", "0"));
					}





				}
				catch (Exception ex)
				{
					// Errors are logged and the method still returns Items, which may be empty.
					exp.WriteToLog("AddCustDivSalesman.aspx.cs:GetCustName()", ex.ToString());
				}
				finally
				{
					if (con.State == ConnectionState.Open) { con.Close(); }
				}
			}
			return Items.ToArray();
		}

		/// <summary>
		/// Produces a small JSON object string, escaping only double quotes in the display value.
		/// Value Ab"c with id 12 gives {"First":"Ab\"c","Second":"12"}, because string.Format turns
		/// the doubled braces into single ones.
		/// </summary>
		private string AutoCompleteItem(string value, string id)
		{
			return string.Format(@"{{""First"":""" + value.Replace(@"""", @"\""") + @""",""Second"":""" + id + @"""}}");
		}
	}
}
