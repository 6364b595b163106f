/*
 * Edits or removes one branch–division–item link in a popup page. Page_Load reads the branch,
 * division and item ids from the query string on first open, or from session when the page's own
 * confirm form posts back, and fills the labels and the division list. btUpdate_Click either runs
 * an update directly when the branch–item pair has no link, or writes a confirm dialog and parks
 * the ids in session; the answer comes back as a txtVal field that Page_Load routes to Update or
 * close. Both update paths copy the chosen division's id, name and alias from SUBGROUPMASTER onto
 * PITEM, PITEMCOMPETITION and, when the session flag is "true", DISTRIBUTORITEM. Changes go to the
 * audit log through LogEntry and WriteToSelsalixAuditLog, and close or the delete path refresh the
 * opener window and close the popup.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.IO;

public class EditBranchDivisionItem : System.Web.UI.Page
{

	/// <summary>
	/// Set in Page_Load from appSettings. The button handlers run after Load in the page lifecycle,
	/// so they can rely on it being filled.
	/// </summary>
	string connectionString;
	string query;
	/// <summary>
	/// Per-request ids of the link being edited. DivisionId holds the current (old) division. The
	/// newly chosen one comes from cmbDivision, or from session key Divisionid1 on the confirm
	/// repost.
	/// </summary>
	string BranchId;
	string DivisionId;
	string ItemId;
	BranchDivItem Branchdivitem = new BranchDivItem();
	Export exp = new Export();
	AreaTree auditTrail = new AreaTree();
	GenClass cmGen = new GenClass();
	/// <summary>
	/// Audit rows of TableName, ColumnName, OldValue and NewValue. Page_Load puts BranchId at index
	/// 0 and DivisionId at index 1, and btUpdate_Click writes NewValue by those positions.
	/// </summary>
	DataTable dtMasterInfo = new DataTable();
	/// <summary>
	/// Shared by LogEntry and btDelete_Click. LogEntry resets both before building its strings.
	/// </summary>
	string strOldValue = "";
	string strNewValue = "";

	protected Label lblBranchName;
	protected Label lblBranch;
	protected Label lblItemName;
	protected Label lblItem;
	protected Label lblDivision;
	protected DropDownList cmbDivision;
	protected Button btUpdate;
	protected Button btDelete;
	protected Button btCancel;
	protected Label lblErrorMsg;
	protected HtmlForm frmEditBranch;

	protected void Page_Load(object sender, EventArgs e)
	{
		// ErrorLocation and ErrorPosition are overwritten as steps complete, so after a failure
		// they name the last step reached.
		Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In btnSearch_Click()";
		Session["ErrorPosition"] = "Before creating the connection string";

		// txtVal exists only when the hidden confirm form written by btUpdate_Click posts back.
		// Otherwise GetValues returns null and the query-string branch below is taken.
		string[] txtVal = Request.Form.GetValues("txtVal");
		// The page object is new on each request, so the audit schema is rebuilt every time before
		// rows are added.
		dtMasterInfo.Columns.Add("TableName");
		dtMasterInfo.Columns.Add("ColumnName");
		dtMasterInfo.Columns.Add("OldValue");
		dtMasterInfo.Columns.Add("NewValue");

		try
		{

			connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

			if (txtVal != null)
			{
				// On the confirm repost the ids come from the session keys btUpdate_Click stored
				// just before writing the dialog.
				BranchId = (string)Session["BranchId"];
				DivisionId = (string)Session["DivisionId"];
				ItemId = (string)Session["ItemId"];

				// "1" means the user accepted the overwrite. Any other value, including "0" for
				// cancel, only clears session and closes the popup.
				if (txtVal[0] == "1")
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
				BranchId = Request.QueryString["BranchId"];
				DivisionId = Request.QueryString["DivisionId"];
				ItemId = Request.QueryString["ItemId"];
			}

			// Old values are recorded here with an empty NewValue. The rows are added only after
			// the ids are resolved, so they match whichever source was used.
			dtMasterInfo.Rows.Add("BranchDivisionItem", "BranchId", BranchId, "");
			dtMasterInfo.Rows.Add("BranchDivisionItem", "DivisionId", DivisionId, "");

			if (!IsPostBack)
			{


				// Label captions come from getLabelName. btDelete_Click later trims
				// lblDivision.Text, so these captions matter there.
				lblBranchName.Text = cmGen.getLabelName("BRANCH");
				lblItemName.Text = cmGen.getLabelName("ITEM");
				lblDivision.Text = cmGen.getLabelName("DIVISION");

				query = "select Item as Name from [dbo].[VW_PITEM] where ItemId='" + SqlText(ItemId) + "'";
				lblItem.Text = cmGen.ReturnScaler(connectionString, query);

				query = "select Name from subgroupmaster where id='" + SqlText(BranchId) + "' and groupid='BRANCH' ";

				lblBranch.Text = cmGen.ReturnScaler(connectionString, query);

				// The list offers every DIVISION subgroup, with the Name column shown and the id
				// column as the value. The current DivisionId is then preselected.
				query = "select name,id from subgroupmaster where groupid='DIVISION'";
				cmbDivision.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
				cmbDivision.DataTextField = "Name";
				cmbDivision.DataValueField = "id";
				cmbDivision.DataBind();

				cmbDivision.SelectedValue = DivisionId;
				Session["ErrorPosition"] = "After binding of the combo boxes";
			}

		}
		catch (OdbcException odbcExcep)
		{

			exp.WriteToLog("EditBranchDivisionItem Page_Load Function", odbcExcep.ToString());


		}
	}

	/// <summary>
	/// Runs after the user confirms the overwrite. It removes every link for the branch–item pair,
	/// inserts one link with the division chosen before the dialog, logs the change, copies the
	/// division details onto the item tables, and then calls close.
	/// </summary>
	public void Update()
	{
		Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In Update()";
		Session["ErrorPosition"] = "Before executing the query to delete and insert";
		// Divisionid1 is written by btUpdate_Click from cmbDivision before the dialog. It is the
		// new division, while DivisionId is the old one.
		string id = (string)Session["DivisionId1"];

		try
		{

			auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			// This first delete already removes every division for the pair, so the insert below
			// leaves the pair with a single link.
			query = "delete branchdivisionitem where branchid='" + SqlText(BranchId) + "' and itemid='" + SqlText(ItemId) + "'";
			Branchdivitem.Update(connectionString, query);

			query = "delete branchdivisionitem where branchid='" + SqlText(BranchId) + "' and itemid='" + SqlText(ItemId) + "' and divisionid ='" + SqlText(DivisionId) + "'";
			Branchdivitem.Update(connectionString, query);

			auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			// The insert is positional, so it depends on the table's column order being branch,
			// division, item.
			query = "insert into branchdivisionitem values ('" + SqlText(BranchId) + "','" + SqlText(id) + "','" + SqlText(ItemId) + "')";
			Branchdivitem.Update(connectionString, query);
			auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			// Clone copies only the schema. Example: BranchId B1 to B1 and DivisionId D1 to D2
			// gives LogEntry one changed row, DivisionId:D1 to D2.
			DataTable dtLog = dtMasterInfo.Clone();
			dtLog.Rows.Add("BranchDivisionItem", "BranchId", BranchId, BranchId);
			dtLog.Rows.Add("BranchDivisionItem", "DivisionId", DivisionId, id);
			LogEntry(dtLog, ItemId, "Update");

			// Rows[0] expects the chosen id to have a SUBGROUPMASTER row; with none, an
			// IndexOutOfRangeException leaves this method uncaught. Columns 0, 1 and 2 are ID,
			// NAME and ALIAS, in select order.
			query = "SELECT ID,NAME,ALIAS FROM SUBGROUPMASTER WHERE ID = '" + SqlText(id) + "'";
			DataSet ds = Branchdivitem.FillDropDown(connectionString, query, "SubGroupMaster");

			query = ("UPDATE PITEM SET DIVISIONID='" + SqlText(ds.Tables[0].Rows[0][0].ToString()) + "',DIVISION='" + SqlText(ds.Tables[0].Rows[0][1].ToString()) + "', DIVISIONALIAS='" + SqlText(ds.Tables[0].Rows[0][2].ToString()) + "' where ITEMID='" + SqlText(ItemId) + "'");
			Branchdivitem.Update(connectionString, query);

			// An unset flagIsDiffImport reads as empty. DISTRIBUTORITEM is touched only when the
			// flag is the string "true".
			if (Convert.ToString(Session["flagIsDiffImport"]) == "true")
			{
				query = ("UPDATE DISTRIBUTORITEM SET DIVISIONID='" + SqlText(ds.Tables[0].Rows[0][0].ToString()) + "',DIVISION='" + SqlText(ds.Tables[0].Rows[0][1].ToString()) + "', DIVISIONALIAS='" + SqlText(ds.Tables[0].Rows[0][2].ToString()) + "' where ITEMID='" + SqlText(ItemId) + "'");
				Branchdivitem.Update(connectionString, query);
			}

			query = ("UPDATE PITEMCOMPETITION SET DIVISIONID='" + SqlText(ds.Tables[0].Rows[0][0].ToString()) + "',DIVISION='" + SqlText(ds.Tables[0].Rows[0][1].ToString()) + "', DIVISIONALIAS='" + SqlText(ds.Tables[0].Rows[0][2].ToString()) + "' where ITEMID='" + SqlText(ItemId) + "'");
			Branchdivitem.Update(connectionString, query);
			if (Convert.ToString(Session["flagIsDiffImport"]) == "true")
			{
				query = ("UPDATE DISTRIBUTORITEM SET DIVISIONID='" + SqlText(ds.Tables[0].Rows[0][0].ToString()) + "',DIVISION='" + SqlText(ds.Tables[0].Rows[0][1].ToString()) + "', DIVISIONALIAS='" + SqlText(ds.Tables[0].Rows[0][2].ToString()) + "' where ITEMID='" + SqlText(ItemId) + "'");
				Branchdivitem.Update(connectionString, query);
			}
			// close clears the session ids and shuts the popup. It runs only if every write above
			// succeeded.
			close();

			Session["ErrorPosition"] = "After executing the query to delete and insert";
		}

		catch (OdbcException odbcExcep)
		{
			exp.WriteToLog("EditBranchDivisionItem Update Function", odbcExcep.ToString());
			WriteToSelsalixAuditLog("Logging Out for Branch Division Item Linking Update(existing Data) with Exception");
		}
	}
	/// <summary>
	/// Clears the four session keys used by the confirm round trip. It then writes script that
	/// clicks btnSelectedRecord in the opener and closes this window, so the page has to be opened
	/// from another window.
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
    /// InitializeComponent runs before base.OnInit, so the button and Load handlers are attached
    /// before Init and Load fire.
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
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    #region
    /// <summary>
    /// Three cases for link (B1,D1,I1). Picking D2: the first count is 0 and the second is 1, so
    /// the confirm dialog is shown. Picking D1 again: the first count is 1, so the dialog is shown
    /// too. Only when B1 and I1 have no link at all does the direct update path run.
    /// </summary>
    private void btUpdate_Click(object sender, System.EventArgs e)
	{
		Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In btUpdate_Click()";
		Session["ErrorPosition"] = "Before executing the select and update query";

		try
		{


			// A missing BranchId key reads as null, which passes this test; only an empty value
			// skips the whole update.
			if (Request.QueryString["BranchId"] != "")
			{
				WriteToSelsalixAuditLog("Logging in for Branch Division Item  Update");
				string branch, division, item;
				int count;

				branch = BranchId;
				division = cmbDivision.SelectedValue;
				item = ItemId;


				// Counts links that already have exactly the chosen division.
				query = "select count(*) from branchdivisionitem where branchid='" + SqlText(branch) + "'" + "and itemid ='" + SqlText(item) + "' and Divisionid='" + SqlText(division) + "'";
				count = Branchdivitem.GetCount(connectionString, query);
				Session["ErrorPosition"] = "After executing select count(*) from branchdivisionitem";

				if (count == 0)
				{
					// Counts links for the branch–item pair under any division.
					query = "select count(*) from branchdivisionitem where branchid='" + SqlText(branch) + "'" + "and itemid ='" + SqlText(item) + "'";
					count = Branchdivitem.GetCount(connectionString, query);
					Session["ErrorPosition"] = "After executing select count(*) from branchdivisionitem";

					if (count == 0)
					{
						auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
						// The where clause uses the old ids read in Page_Load, and the set clause
						// uses the chosen division.
						query = ("update branchdivisionitem set branchid='" + SqlText(branch) + "', divisionid='" + SqlText(division) + "', Itemid='" + SqlText(item) + "' where branchid='" + SqlText(BranchId) + "' and divisionid='" + SqlText(DivisionId) + "' and itemid='" + SqlText(ItemId) + "'");
						Branchdivitem.Update(connectionString, query);
						query = "SELECT ID,NAME,ALIAS FROM SUBGROUPMASTER WHERE ID = '" + SqlText(division) + "'";
						DataSet ds = Branchdivitem.FillDropDown(connectionString, query, "SubGroupMaster");

						query = ("UPDATE PITEM SET DIVISIONID='" + SqlText(ds.Tables[0].Rows[0][0].ToString()) + "',DIVISION='" + SqlText(ds.Tables[0].Rows[0][1].ToString()) + "', DIVISIONALIAS='" + SqlText(ds.Tables[0].Rows[0][2].ToString()) + "' where ITEMID='" + SqlText(ItemId) + "'");
						Branchdivitem.Update(connectionString, query);

						auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

						if (Convert.ToString(Session["flagIsDiffImport"]) == "true")
						{
							query = ("UPDATE DISTRIBUTORITEM SET DIVISIONID='" + SqlText(ds.Tables[0].Rows[0][0].ToString()) + "',DIVISION='" + SqlText(ds.Tables[0].Rows[0][1].ToString()) + "', DIVISIONALIAS='" + SqlText(ds.Tables[0].Rows[0][2].ToString()) + "' where ITEMID='" + SqlText(ItemId) + "'");
							Branchdivitem.Update(connectionString, query);
							auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated DISTRIBUTORITEM", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
						}

						query = ("UPDATE PITEMCOMPETITION SET DIVISIONID='" + SqlText(ds.Tables[0].Rows[0][0].ToString()) + "',DIVISION='" + SqlText(ds.Tables[0].Rows[0][1].ToString()) + "', DIVISIONALIAS='" + SqlText(ds.Tables[0].Rows[0][2].ToString()) + "' where ITEMID='" + SqlText(ItemId) + "'");
						Branchdivitem.Update(connectionString, query);
						if (Convert.ToString(Session["flagIsDiffImport"]) == "true")
						{
							query = ("UPDATE DISTRIBUTORITEM SET DIVISIONID='" + SqlText(ds.Tables[0].Rows[0][0].ToString()) + "',DIVISION='" + SqlText(ds.Tables[0].Rows[0][1].ToString()) + "', DIVISIONALIAS='" + SqlText(ds.Tables[0].Rows[0][2].ToString()) + "' where ITEMID='" + SqlText(ItemId) + "'");
							Branchdivitem.Update(connectionString, query);
						}

						Session["ErrorPosition"] = "After executing update branchdivisionitem";

						// Row 0 is BranchId and row 1 is DivisionId, as added in Page_Load.
						// LogEntry writes only the rows whose value changed.
						dtMasterInfo.Rows[0]["NewValue"] = branch;
						dtMasterInfo.Rows[1]["NewValue"] = division;
						LogEntry(dtMasterInfo, ItemId, "Update");

						WriteToSelsalixAuditLog("Logging out for Branch Division Item  Update");
					}
					else
					{
						// Writes a hidden form named frmEditBranch with a txtVal field and a
						// confirm prompt. Either answer submits the form, with "1" for OK and "0"
						// for cancel, and Page_Load reads that value.
						string _script = "<FORM NAME='frmEditBranch' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){frmEditBranch.txtVal.value='1';frmEditBranch.submit()}else{frmEditBranch.txtVal.value='0';frmEditBranch.submit()}</script>";
						Response.Write(_script);
						// Stores the ids for the repost, which has no button event. Divisionid1
						// carries the chosen division that Update inserts.
						Session["BranchId"] = BranchId;
						Session["DivisionId"] = DivisionId;
						Session["ItemId"] = ItemId;
						Session["Divisionid1"] = cmbDivision.SelectedValue;

						dtMasterInfo.Rows[0]["NewValue"] = branch;
						dtMasterInfo.Rows[1]["NewValue"] = cmbDivision.SelectedValue;
					}

				}
				else
				{
					// Same dialog when the exact link already exists.
					string _script = "<FORM NAME='frmEditBranch' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){frmEditBranch.txtVal.value='1';frmEditBranch.submit();}else{frmEditBranch.txtVal.value='0';frmEditBranch.submit(); }</script>";
					Response.Write(_script);
					Session["BranchId"] = BranchId;
					Session["DivisionId"] = DivisionId;
					Session["ItemId"] = ItemId;
					Session["Divisionid1"] = cmbDivision.SelectedValue;

					dtMasterInfo.Rows[0]["NewValue"] = branch;
					dtMasterInfo.Rows[1]["NewValue"] = cmbDivision.SelectedValue;
				}

				// This is reached on all three paths. On the confirm paths, the change is logged
				// by Update once the user has confirmed.
				WriteToSelsalixAuditLog("Logging out for Branch Division Item  Update");
			}
		}
		catch (OdbcException odbcExcep)
		{

			exp.WriteToLog("EditBranchDivisionItem btUpdate_Click Function", odbcExcep.ToString());
			WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Update with exception");
		}
	}
	/// <summary>
	/// Refuses to delete while customerdivisionsalesman has any row for this division, counted
	/// across all branches and items. Otherwise it deletes only the exact branch, division and item
	/// link and audits it.
	/// </summary>
	private void btDelete_Click(object sender, System.EventArgs e)
	{
		lblErrorMsg.Text = "";
		string msg = "";
		Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In btDelete_Click()";
		Session["ErrorPosition"] = "Before executing the delete query";

		try
		{

			auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			query = "select COUNT(*) from customerdivisionsalesman where DivisionId = '" + SqlText(DivisionId) + "'";
			int count = Branchdivitem.GetCount(connectionString, query);

			if (count > 0)
			{
				msg = cmGen.getLabelName("SALESMAN");
				// Drops the last two characters of the label text; a text shorter than two
				// characters makes Substring throw ArgumentOutOfRangeException.
				msg = msg.Substring(0, msg.Length - 2);
				lblErrorMsg.Text = "Can't Delete Link as " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " is assigned to " + msg;
			}
			else
			{
				WriteToSelsalixAuditLog("Logging in for Branch Division Item Linking Delete");
				query = "delete branchdivisionitem where branchid='" + SqlText(BranchId) + "' and divisionid='" + SqlText(DivisionId) + "' and itemid ='" + SqlText(ItemId) + "'";
				Branchdivitem.Update(connectionString, query);

				// Example: branch B1 and division D1 give
				// BranchDivisionItem_D_[BranchId:B1;Divisionid:D1], logged as the before value
				// with an empty after value.
				strOldValue = "BranchDivisionItem_D_[BranchId:" + BranchId + ";Divisionid:" + DivisionId + "]";
				WriteToSelsalixAuditLog("", ItemId, strOldValue, "", "Delete");
				WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Delete");
			}
			// Runs in both branches, including when the delete was refused.
			auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted BranchDivisionItem", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			Session["ErrorPosition"] = "After executing delete branchdivisionitem";
		}
		catch (OdbcException odbcExcep)
		{

			exp.WriteToLog("EditBranchDivisionItem btDelete_Click Function", odbcExcep.ToString());
			WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Delete with Exception");
		}
		// The window closes on success and also after an ODBC error, since the catch leaves the
		// label empty. It stays open only while the refusal message is shown.
		if (lblErrorMsg.Text == "")
		{
			Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
		}
	}

	/// <summary>
	/// Cancel makes no database change; it clears the session ids and closes the popup.
	/// </summary>
	private void btCancel_Click(object sender, System.EventArgs e)
	{

		close();
	}
	#endregion
	#region Public Methods
	/// <summary>
	/// Builds before and after strings from the rows whose trimmed old and new values differ, then
	/// writes one audit row. Example: DivisionId D1 to D2 with BranchId unchanged gives
	/// BranchDivisionItem_U_[DivisionId:D1] and BranchDivisionItem_U_[DivisionId:D2].
	/// </summary>
	void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
	{
		strOldValue = "";
		strNewValue = "";

		for (int i = 0; i < MasterData.Rows.Count; i++)
		{
			// Both strings are appended in the same iterations, so they are either both empty or
			// both filled.
			if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
			{
				strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
				strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
			}
		}
		if (!string.IsNullOrEmpty(strOldValue))
		{
			strOldValue = "BranchDivisionItem_U_[" + strOldValue;
		}

		if (!string.IsNullOrEmpty(strNewValue))
		{
			strNewValue = "BranchDivisionItem_U_[" + strNewValue;
		}

		// Replaces the trailing ";" left by the loop with the closing "]".
		if (strOldValue.Length > 0)
		{
			strOldValue = strOldValue.Substring(0, (strOldValue.Length - 1));
			strOldValue = strOldValue + "]";
		}

		if (strNewValue.Length > 0)
		{
			strNewValue = strNewValue.Substring(0, (strNewValue.Length - 1));
			strNewValue = strNewValue + "]";
		}

		// Nothing changed, so no audit row is written.
		if (string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
		{
			return;
		}

		WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);


	}

	/// <summary>
	/// Writes a description-only row into the current month's SelsalixAuditLog table, asking
	/// prCreateMonthWiseTables to create that table if it is missing. Every exception is caught and
	/// logged, so an audit failure never stops the caller.
	/// </summary>
	void WriteToSelsalixAuditLog(string ChangeDescription)
	{
		string strAuditQry = string.Empty;

		try
		{
			// Builds the table suffix from the database clock: the four-digit year plus a
			// two-digit month. For month 3, LEN gives 1, so LEFT('0' + '3', 2) yields 03; for
			// month 11 it yields 11.
			string strYearMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
			string sTables = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYearMonth + "'");
			// ReturnScaler's result is compared as the text "0".
			if (sTables == "0")
			{
				strAuditQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
				cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strAuditQry);
			}

			// MasterId, OperationType, BeforeValue and AfterValue are written empty in this
			// overload.
			strAuditQry = "insert into SelsalixAuditLog_" + strYearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlText((string)Session["UserId"]) + "','',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','','','','" + SqlText((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
			cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strAuditQry);
		}
		catch (Exception objError)
		{
			exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", objError.ToString());

		}
	}

	// For Master Edit and Delete with Value Changes.
	void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
	{
		// Same monthly table lookup and creation as the one-argument overload, but it also fills
		// MasterId, OperationType, BeforeValue and AfterValue. LogEntry and btDelete_Click pass an
		// empty ChangeDescription.
		string strAuditQry = string.Empty;

		try
		{
			string strYearMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
			string sTables = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strYearMonth + "'");
			if (sTables == "0")
			{
				strAuditQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
				cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strAuditQry);
			}

			strAuditQry = "insert into SelsalixAuditLog_" + strYearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlText((string)Session["UserId"]) + "','" + SqlText(MasterId) + "',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','" + SqlText(OperationType) + "','" + SqlText(OldValue) + "','" + SqlText(NewValue) + "','" + SqlText((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
			cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strAuditQry);
		}
		catch (Exception objError)
		{
			exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", objError.ToString());

		}
	}

	/// <summary>
	/// Doubles each single quote so the value stays inside a SQL string literal; for example, a'b
	/// becomes a''b. Null stays null, and concatenation then writes it as an empty literal.
	/// </summary>
	private static string SqlText(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}
	#endregion
}
