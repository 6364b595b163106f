/*
 * Edits one distillery record and the user row linked to it, in a popup window. On first load the
 * branch list is filled; then either a joined distillerymaster/usermaster row is read into the
 * form, or an empty id switches to add mode. The edit path also resolves the saved branch and area
 * and builds a text snapshot for the audit log. That snapshot and the user id go into ViewState so
 * later postbacks can use them. Update checks that alias and ERP code are unique before saving,
 * and Delete removes the details, master and user rows in one transaction.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Configuration;

public partial class DistilleryDetails : System.Web.UI.Page
{
	GenClass dmGen = new GenClass();
	DistilleryClass dmDistributor = new DistilleryClass();
	Export exp = new Export();
	AreaTree areaObj = new AreaTree();
	/// <summary>
	/// Id of the usermaster row joined to this distillery; set from the UserID column on first load
	/// and restored from ViewState on postback.
	/// </summary>
	String uid = "";
	/// <summary>
	/// No shown code assigns this, so Update receives the default false.
	/// </summary>
	bool loginStatus;
	string strConn;
	/// <summary>
	/// Comma-joined field values captured on first load; written to the audit log before update and
	/// before each delete step.
	/// </summary>
	string valuesBeforeOperation = "";
	string valuesAfterOperation = "";
	/// <summary>
	/// Comes from the IsActive column on load and from chkActive on update.
	/// </summary>
	bool IsActive;

	protected Label lblMode;
	protected Label lblName;
	protected TextBox txtName;
	protected RequiredFieldValidator rfvName;
	protected Label lblAddress;
	protected TextBox txtAddress;
	protected Label lblPin;
	protected TextBox txtPin;
	protected RequiredFieldValidator rfvPin;
	protected Label lblPhone;
	protected TextBox txtPhone;
	protected Label lblFax;
	protected TextBox txtFax;
	protected Label lblLogin;
	protected TextBox txtLogin;
	protected Label lblPassword;
	protected TextBox txtPassword;
	protected Label lblBranch;
	protected DropDownList ddlBranch;
	protected Button btnAddBranch;
	protected RequiredFieldValidator rfvBranch;
	protected Label lblArea;
	protected TextBox txtAreaName;
	protected Button btnGetTree;
	protected DropDownList ddlArea;
	protected RequiredFieldValidator rfvArea;
	protected Label lblAlias;
	protected TextBox txtAlias;
	protected RequiredFieldValidator rfvAlias;
	protected Label lblConPer;
	protected TextBox txtContactPerson;
	protected RequiredFieldValidator rfvContactPerson;
	protected Label lblEmail;
	protected TextBox txtEmail;
	protected Label Label1;
	protected TextBox txtERPCode;
	protected RequiredFieldValidator rfvERPCode;
	protected CheckBox chkActive;
	protected Button btnUpdate;
	protected Button btnDelete;
	protected Button btnCancel;
	protected Label lblErrorMsg;
	protected TextBox txtAreaID;
	protected ValidationSummary ValidationSummary1;
	protected HtmlForm Form1;

	private void Page_Load(object sender, System.EventArgs e)
	{
		strConn = ConfigurationSettings.AppSettings["connectionstring"];
		if (Page.IsPostBack)
		{
			// Field values reset on every request, so uid and the snapshot are restored here for
			// btnUpdate_Click and btnDelete_Click.
			uid = Convert.ToString(ViewState["uid"]);
			valuesBeforeOperation = Convert.ToString(ViewState["valuesBeforeOperation"]);
		}
		if (!Page.IsPostBack)
		{
			fillCombo();
			// Any id other than an empty string takes the edit path.
			if (Request.QueryString["id"] != "")
			{
				// Session keys act as breadcrumbs saying where the page was when an error
				// happened.
				Session["ErrorLocation"] = "Error in DistilleryDetails.aspx.cs :Page_Load()";
				Session["ErrorPosition"] = "Before OdbcConnection";
				OdbcConnection objConnection = new OdbcConnection(strConn);
				try
				{
					objConnection.Open();
					OdbcCommand odbcCommand = new OdbcCommand();
					odbcCommand.Connection = objConnection;
					odbcCommand.CommandText = "select d.id,u.name,d.alias,d.contactperson,u.address,u.pin," +
						"u.telephone,u.fax,u.login,u.password,u.emailid,u.id as userid, u.erpcode,u.IsActive " +
						"from distillerymaster d,usermaster u where d.userid=u.id and d.Id = ?";
					// ODBC binds the ? placeholders by position, so the parameter name does not
					// affect binding.
					odbcCommand.Parameters.AddWithValue("@id", Request.QueryString["id"] ?? "");
					OdbcDataReader odbcReader = odbcCommand.ExecuteReader();
					if (odbcReader.Read())
					{

						// Each column is copied only when not NULL, so a NULL column leaves its
						// textbox empty.
						if (odbcReader["Name"] != System.DBNull.Value)
						{
							txtName.Text = odbcReader["Name"].ToString();
						}
						if (odbcReader["Address"] != System.DBNull.Value)
						{
							txtAddress.Text = odbcReader["Address"].ToString();
						}
						if (odbcReader["Pin"] != System.DBNull.Value)
						{
							txtPin.Text = odbcReader["Pin"].ToString();
						}
						if (odbcReader["TelePhone"] != System.DBNull.Value)
						{
							txtPhone.Text = odbcReader["TelePhone"].ToString();
						}
						if (odbcReader["Fax"] != System.DBNull.Value)
						{
							txtFax.Text = odbcReader["Fax"].ToString();
						}
						if (odbcReader["Login"] != System.DBNull.Value)
						{
							txtLogin.Text = odbcReader["Login"].ToString();
						}
						if (odbcReader["EmailId"] != System.DBNull.Value)
						{
							txtEmail.Text = odbcReader["EmailId"].ToString();
						}
						if (odbcReader["ContactPerson"] != System.DBNull.Value)
						{
							txtContactPerson.Text = odbcReader["ContactPerson"].ToString();
						}

						if (odbcReader["Alias"] != System.DBNull.Value)
						{
							txtAlias.Text = odbcReader["Alias"].ToString();
						}

						if (odbcReader["ERPCode"] != System.DBNull.Value)
						{
							txtERPCode.Text = odbcReader["ERPCode"].ToString();
						}
						if (odbcReader["UserID"] != System.DBNull.Value)
						{
							uid = odbcReader["UserID"].ToString();
						}
						// This is cast without a DBNull check, so the column must hold a boolean
						// value.
						IsActive = (bool)(odbcReader["IsActive"]);
						if (IsActive == true)
						{
							chkActive.Checked = true;
						}
						else
						{
							chkActive.Checked = false;
						}
					}
					// The reader is closed before the same connection runs the scalar lookup
					// below.
					odbcReader.Close();

					// If no row matched, the name is empty and the label reads just "Update : ".
					lblMode.Text = "Update : " + txtName.Text;
					// The id is embedded in a quoted literal, so SqlText doubles any apostrophes
					// in it first.
					ddlBranch.SelectedValue =
						dmGen.AssignToDropDown(strConn, "DISTILLERYDETAILS where groupID='BRANCH' and DISTILLERYId='" + SqlText(Request.QueryString["id"]) + "'");

					// The area id is kept in Session and also feeds the name lookup just below.
					Session["AreaViewId"] = dmGen.AssignToDropDown(strConn, "DISTILLERYDETAILS where groupID='AREA' and DISTILLERYId='" + SqlText(Request.QueryString["id"]) + "'");

					odbcCommand = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", objConnection);
					odbcCommand.Parameters.AddWithValue("@id", Convert.ToString(Session["AreaViewId"]));
					object objOutput = odbcCommand.ExecuteScalar();
					// The textbox is left blank when no SUBGROUPMASTER row matches or its name is
					// NULL.
					if (objOutput != null && objOutput != DBNull.Value)
					{
						txtAreaName.Text = objOutput.ToString();
					}

					// The password is masked as asterisks so the audit text never holds the hash.
					valuesBeforeOperation = "Before Changes in DistilleryDetails Record with " + txtName.Text + "," +
							txtAddress.Text + "," + txtPin.Text + "," + txtPhone.Text + "," + txtFax.Text + "," +
							txtLogin.Text + "," + "******" + "," + txtEmail.Text + "," + txtContactPerson.Text
							+ "," + txtAlias.Text + "," + txtERPCode.Text + "," + uid;
					ViewState["uid"] = uid;
					ViewState["valuesBeforeOperation"] = valuesBeforeOperation;

				}
				catch (OdbcException Ex)
				{
					// Only OdbcException is caught and logged; the finally block still closes the
					// connection.
					exp.WriteToLog("DistilleryDetails.aspx.cs :Page_Load()", Ex.ToString());
				}
				finally
				{
					objConnection.Close();
				}
			}
			else
			{
				btnDelete.Visible = false;
				lblMode.Text = "Add: New ";
				// In add mode the area id starts as whatever txtAreaID holds on first render.
				Session["AreaViewId"] = txtAreaID.Text;
			}
		}
	}

	#region Web Form Designer generated code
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
		this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
		this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
		this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
		this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	/// <summary>
	/// Doubles single quotes so the value stays inside a quoted SQL literal, e.g. O'Neil becomes
	/// O''Neil; null becomes an empty string.
	/// </summary>
	private static string SqlText(string value)
	{
		return value == null ? "" : value.Replace("'", "''");
	}

	/// <summary>
	/// Returns the stored password hash for a distillery id, or null when no row matches or the
	/// column is NULL; the using block disposes its own connection.
	/// </summary>
	private string GetStoredPassword(string distilleryId)
	{
		using (OdbcConnection objConnection = new OdbcConnection(strConn))
		{
			objConnection.Open();
			OdbcCommand odbcCommand = new OdbcCommand("select u.password from distillerymaster d,usermaster u where d.userid=u.id and d.Id = ?", objConnection);
			odbcCommand.Parameters.AddWithValue("@id", distilleryId ?? "");
			object objOutput = odbcCommand.ExecuteScalar();
			return (objOutput == null || objOutput == DBNull.Value) ? null : objOutput.ToString();
		}
	}

	/// <summary>
	/// Validates uniqueness, then writes the before-audit entry, the update and the after-audit
	/// entry, and finally closes the popup while refreshing its opener.
	/// </summary>
	private void btnUpdate_Click(object sender, System.EventArgs e)
	{
		string userId = "0";
		string login = "";
		string password = "";
		string strQuery = "";
		Session["ErrorLocation"] = "Error in DistilleryDetails.aspx.cs :btnUpdate_Click()";
		Session["ErrorPosition"] = "Before Update()";

		try
		{
			if (txtLogin.Text == "")
			{
				// A blank login falls back to the user id.
				login = uid;
			}
			else
			{
				login = txtLogin.Text.Trim();
			}

			// With a blank password in edit mode, the stored hash is reused so the password is
			// kept. The MD5 of uid is used only when there is no id or no stored value.
			if (txtPassword.Text == "")
			{
				password = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(uid);
				if (Request.QueryString["Id"] != "")
				{
					string storedPassword = GetStoredPassword(Request.QueryString["Id"]);
					if (storedPassword != null)
					{
						password = storedPassword;
					}
				}
			}
			else
			{
				password = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(txtPassword.Text.Trim());
			}

			// Mode '0' means add and '1' means edit. In edit mode userId holds the distillery id
			// from the query string; in add mode it stays "0".
			char Mode = '0';
			if (chkActive.Checked == true)
			{
				IsActive = true;
			}
			else
			{
				IsActive = false;
			}
			if (Request.QueryString["Id"] != "")
			{
				Mode = '1';
				userId = Request.QueryString["Id"];
			}
			if (Mode == '0')
			{
				// In add mode any existing distillery with this alias counts as a clash.
				strQuery = "SELECT ID FROM DISTILLERYMASTER WHERE ALIAS='" + SqlText(txtAlias.Text.Trim()) + "'";
			}
			else
			{
				// In edit mode the record being edited is excluded from the alias check.
				strQuery = "SELECT ID FROM DISTILLERYMASTER WHERE ALIAS='" + SqlText(txtAlias.Text.Trim()) +
							"' and id <> '" + SqlText(userId) + "'";
			}

			OdbcDataReader objODBCDataReader = dmGen.SearchRecord(strConn, strQuery);

			if (Mode == '0')
			{
				// ERP codes must be unique only among usermaster rows of type '5'.
				strQuery = "SELECT ID FROM USERMASTER WHERE ERPCODE='" + SqlText(txtERPCode.Text.Trim()) + "' and type = '5'";
			}
			else
			{
				// In edit mode the user linked to this distillery is excluded, found through a
				// subquery on DISTILLERYMASTER.
				strQuery = "SELECT ID FROM USERMASTER WHERE ERPCODE='" + SqlText(txtERPCode.Text.Trim()) +
							"' and type = '5' and id <> (select userid from DISTILLERYMASTER where id='" + SqlText(userId) + "')";
			}
			OdbcDataReader objODBCDataReader1 = dmGen.SearchRecord(strConn, strQuery);
			// HasRows is read before both readers are closed.
			bool aliasExists = objODBCDataReader.HasRows;
			bool erpCodeExists = objODBCDataReader1.HasRows;
			objODBCDataReader.Close();
			objODBCDataReader1.Close();

			// Alias is checked first, so when both values clash only the alias message is shown.
			if (aliasExists == true)
			{
				lblErrorMsg.Text = "Alias Already Exist";
			}
			else if (erpCodeExists == true)
			{
				lblErrorMsg.Text = "ERPCode Already Exist";
			}
			else
			{
				areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
				// The area is taken from txtAreaID and the branch from the dropdown's selected
				// value.
				dmDistributor.Update(userId, uid, txtName.Text, txtAddress.Text, txtPin.Text.Trim(),
							txtPhone.Text.Trim(), txtFax.Text.Trim(), login, password, txtEmail.Text.Trim(),
							txtContactPerson.Text.Trim(), txtAlias.Text.Trim(), txtAreaID.Text, ddlBranch.SelectedValue,
							Mode, loginStatus, txtERPCode.Text, IsActive);

				valuesAfterOperation = "After Updated Record From DistilleryDetails with UserId: " + uid + "," + txtName.Text
						+ "," + txtAddress.Text + "," + txtPin.Text.Trim() + "," + txtPhone.Text.Trim() + "," + txtFax.Text.Trim() + ","
						+ login + "," + "******" + "," + txtEmail.Text.Trim() + "," + txtContactPerson.Text.Trim() + "," + txtAlias.Text.Trim()
						+ "," + txtERPCode.Text.Trim() + "," + IsActive.ToString();

				areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

				// Clicks btnGo on the opener page to refresh it, then closes this popup; on a
				// validation failure the popup stays open showing lblErrorMsg.
				Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
				Session["ErrorPosition"] = "After Update()";
			}

		}
		catch (OdbcException Ex)
		{
			// Non-ODBC exceptions are not caught here.
			exp.WriteToLog("DistilleryDetails.aspx.cs :Update()", Ex.ToString());
		}
	}
	private void btnCancel_Click(object sender, System.EventArgs e)
	{
		// Closes the popup without saving anything.
		Response.Write("<script language='javascript'> {self.close();} </script>");
	}

	/// <summary>
	/// Binds branch rows from SubGroupMaster, ordered by name, to ddlBranch.
	/// </summary>
	private void fillCombo()
	{
		Session["ErrorLocation"] = "Error in DistilleryDetails.aspx.cs :fillCombo()";
		Session["ErrorPosition"] = "Before FillDropDown()";
		try
		{
			ddlBranch.DataSource = dmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRANCH' order by name");
			ddlBranch.DataTextField = "Name";
			ddlBranch.DataValueField = "id";
			ddlBranch.DataBind();
			// The placeholder is inserted after DataBind so binding does not remove it; its value
			// equals its text.
			ddlBranch.Items.Insert(0, "Select Branch");

		}
		catch (OdbcException Ex)
		{
			exp.WriteToLog("DistilleryDetails.aspx.cs :Page_Load()", Ex.ToString());
		}
	}

	/// <summary>
	/// Deletes child rows in DistilleryDetails first, then the DistilleryMaster row, then the
	/// UserMaster row for uid. Nothing is committed until all three statements succeed.
	/// </summary>
	private void btnDelete_Click(object sender, System.EventArgs e)
	{
		Session["ErrorLocation"] = "Error in DistilleryDetails.aspx.cs :btnDelete_Click()";
		Session["ErrorPosition"] = "Before OdbcConnection";
		try
		{
			OdbcConnection cnUser = new OdbcConnection();
			OdbcCommand cmdUser = new OdbcCommand();
			OdbcTransaction UserTrans = null;
			try
			{
				cnUser.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
				cnUser.Open();
				UserTrans = cnUser.BeginTransaction();
				cmdUser.Connection = cnUser;
				cmdUser.Transaction = UserTrans;
				// The audit calls receive only the connection string, not this transaction.
				areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
				Session["ErrorPosition"] = "Before DELETE Query for DistilleryDetails";
				string strQuery = "DELETE FROM DistilleryDetails WHERE DistilleryId=?";
				valuesAfterOperation = "After Deleted Record from DistilleryDetails with DistilleryId" + Request.QueryString["Id"];
				cmdUser.CommandText = strQuery;
				// Parameters are cleared before each statement because the same command is reused.
				cmdUser.Parameters.Clear();
				cmdUser.Parameters.AddWithValue("@id", Request.QueryString["Id"] ?? "");
				cmdUser.ExecuteNonQuery();
				areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
				Session["ErrorPosition"] = "Before DELETE Query for DistilleryMaster";
				areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
				strQuery = "DELETE FROM DistilleryMaster WHERE Id=?";
				valuesAfterOperation = "After Deleted Record from DistilleryMaster with Id" + Request.QueryString["Id"];
				cmdUser.CommandText = strQuery;
				cmdUser.Parameters.Clear();
				cmdUser.Parameters.AddWithValue("@id", Request.QueryString["Id"] ?? "");
				cmdUser.ExecuteNonQuery();
				areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
				Session["ErrorPosition"] = "Before DELETE Query for UserMaster";
				areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
				strQuery = "DELETE FROM UserMaster WHERE Id=?";
				valuesAfterOperation = "After Deleted Record from UserMaster with Id" + uid;
				cmdUser.CommandText = strQuery;
				cmdUser.Parameters.Clear();
				// The user row is found through uid from ViewState, not through the query-string
				// id.
				cmdUser.Parameters.AddWithValue("@id", uid ?? "");
				cmdUser.ExecuteNonQuery();
				areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
				UserTrans.Commit();
			}
			catch (OdbcException Ex)
			{
				// Rolls back, then rethrows so the outer catch logs the error; the close-window
				// script runs only after a commit.
				if (UserTrans != null)
				{
					string strEx = Ex.Message;
					UserTrans.Rollback();
				}
				throw;
			}
			finally
			{
				// Closes the connection whether the delete committed or failed.
				if (cnUser.State == System.Data.ConnectionState.Open)
				{
					cnUser.Close();
				}
			}
			Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
		}
		catch (OdbcException Ex)
		{
			exp.WriteToLog("DistilleryDetails.aspx.cs :btnDelete_Click()", Ex.ToString());
		}
	}

	/// <summary>
	/// Writes a script that opens a small new window and points it at the given URL.
	/// </summary>
	private void GetScript(String contents)
	{
		string script = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=400,height=300,left=250,top=125');mywin.location.href='" + contents + "';mywin.focus();</script>";
		Response.Write(script);
	}

	protected void btnAddBranch_Click(object sender, System.EventArgs e)
	{
		string strURL;
		// Opens AddNew.aspx for the BRANCH group with an empty ID.
		strURL = "AddNew.aspx?Group=" + "BRANCH" + "&ID=";
		GetScript(strURL);
	}
}
