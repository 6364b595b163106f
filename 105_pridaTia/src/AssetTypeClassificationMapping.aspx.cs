/*
 * Lists the saved pairings of asset types with asset classifications, lets the user filter them by
 * asset type, page through them in a DataGrid and delete a pairing. Page_Load first asks the
 * database over ODBC whether the logged-in user may open this page's URL; if not, it redirects and
 * sets isAccessDenied, which each button and navigator handler checks before doing any work.
 * Search builds the joined query, binds dgBrand and saves the result table and its row count in
 * session state. The navigator handlers and btnSelectedRecord_Click then share session keys named
 * AssetMapping* to choose a page index that still exists. The delete handler reads its row from
 * the table the last Search stored, so a Search must have run earlier in the session.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Configuration;


namespace pridaTia
{
	public class AssetTypeClassificationMapping : System.Web.UI.Page
	{
		protected UserControl_RedirectToLogin ucId;
		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.DropDownList ddlAssetType;
		protected System.Web.UI.WebControls.Button btSearch;
		protected System.Web.UI.WebControls.Button btReset;
		protected System.Web.UI.WebControls.Button btnSelectedRecord;
		protected System.Web.UI.WebControls.Label lblErrorMsg;
		protected System.Web.UI.WebControls.DataGrid dgBrand;
		protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
		protected Smile.net.DataGridNavigator DataGridNavigator2;
		protected Smile.net.DataGridNavigator DataGridNavigator1;
		protected Smile.net.DataGridNavigator DataGridNavigator3;
		protected System.Web.UI.WebControls.ListBox lbNodes;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		/// <summary>
		/// These two fields only carry the page count and the current page's item count while a
		/// navigator handler works out Session["AssetMappingPages"].
		/// </summary>
		private int intOldNumber;
		private int intPageCount;
		private System.Data.Odbc.OdbcConnection conUrl;
		private System.Data.Odbc.OdbcCommand cmdUrl;
		private System.Data.Odbc.OdbcCommand cm;

		GenClass genClass = new  GenClass();
		private string strConnectionString = string.Empty;
		Export export = new Export();
		private string strQuery = string.Empty;
		Export exp = new Export();
		/// <summary>
		/// Read once for each page instance; if the setting is missing, Convert.ToBoolean gets a
		/// null string and returns false.
		/// </summary>
		bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
		protected System.Web.Profile.DefaultProfile Profile
		{ get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
		protected ASP.global_asax ApplicationInstance
		{ get { return (ASP.global_asax)Context.ApplicationInstance; } }
		protected void ucId_Init(object sender, System.EventArgs e)
		{
			ucId.Redirect();
		}
		/// <summary>
		/// Set only by Page_Load, which runs before postback event handlers, so those handlers see
		/// the value for the same request.
		/// </summary>
		private bool isAccessDenied;
		protected void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				//User Rights Check

				conUrl = new System.Data.Odbc.OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
				// FilePath with every "/" removed is the key looked up in CONTROLMASTER.Url; for
				// example "/App/Page.aspx" becomes "AppPage.aspx".
				string Url = HttpContext.Current.Request.FilePath;

				if (conUrl.State == System.Data.ConnectionState.Closed)
				{
					conUrl.Open();
				}

				string strsql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId " +
							"and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
				cm = new System.Data.Odbc.OdbcCommand(strsql, conUrl);
				cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = (string)Session["LoginId"];
				cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = Url.Replace("/", "");

				cmdUrl = new System.Data.Odbc.OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
				cmdUrl.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = Url.Replace("/", "");
				// Access is denied only when the URL is registered in CONTROLMASTER and the user
				// has no matching CONTROLACCESSRIGHTS row; a URL that is not registered lets
				// everyone through.
				if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
				{
					// Passing false with CompleteRequest ends the request without a thread abort,
					// so the return below ends this call.
					Response.Redirect("Menu.aspx", false);
					HttpContext.Current.ApplicationInstance.CompleteRequest();
					isAccessDenied = true;
					conUrl.Close();
					return;
				}
				//End Check
				conUrl.Close();
				exp.WriteToLog("AssetTypeClassificationMapping.aspx.cs :Page Load ", "");
			}
			catch(Exception ex)
			{
                // Any exception during the rights check sends the user to the login page chosen by
                // the IsOktaLogin setting.
                if(IsOktaLogin)
				{
                    Response.Redirect("DefaultOkta.aspx");
                }
				else
				{
               Response.Redirect("DynamicLogin.html");
				}
				exp.WriteToLog("AssetTypeClassificationMapping.aspx.cs :Page Load ", ex.ToString());
			}

			strConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
			// The button disables itself on the client, and the script from
			// GetPostBackEventReference still posts back, so the server raises Click even though a
			// disabled button would not submit.
			btnSelectedRecord.Attributes.Add("onclick","this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord,"").ToString());
			btReset.Attributes.Add("onclick","this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset,"").ToString());
			lblErrorMsg.Text = "";
            if (!Page.IsPostBack)
			{
				NavigatorSetting(false);
				// A missing session value converts to 0, and then paging is turned off and every
				// row shows on one page.
				int AssetMappingRowCount = Convert.ToInt32(Session["AssetMappingRowCount"]);
				if(AssetMappingRowCount > 0)
				{
					dgBrand.AllowPaging = true;
					dgBrand.PageSize = AssetMappingRowCount;
				}
				else
				{
					dgBrand.AllowPaging = false;
				}
				// Populate the Asset Type DropDown.
				ddlAssetType.DataSource = genClass.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"],
					"SELECT ID,NAME FROM SUBGROUPMASTER WHERE GROUPID = 'ASSETTYPE'");
				ddlAssetType.DataTextField = "Name";
				ddlAssetType.DataValueField = "id";
				ddlAssetType.DataBind();
				// The placeholder text is the label with its last two characters cut off; for
				// example "Asset Type :" gives "Select Asset Type". The label needs at least two
				// characters. Because the placeholder sits at index 0, Search treats an index
				// above 0 as a real filter.
				ddlAssetType.Items.Insert(0, "Select " + lblName.Text.Substring(0, lblName.Text.Length-2));
			}
		}

		/// <summary>
		/// Walks the XML tree depth first and adds the Value of each node that has one, such as
		/// text nodes, to lbNodes. Element nodes have a null Value, so only their children add
		/// items. intLevel grows by one at each level.
		/// </summary>
		private void AddWithChildren(XmlNode xnod, int intLevel)
		{

			string strNodes = xnod.Value;
			if(strNodes != null)
			{
				lbNodes.Items.Add(strNodes);
			}
			if (xnod.NodeType == XmlNodeType.Element && xnod.HasChildNodes)
			{
				for (XmlNode xn = xnod.FirstChild; (xn != null); xn = xn.NextSibling)
				{
					AddWithChildren(xn, intLevel + 1);
				}
			}
		}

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
			this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
			this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
			this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
			this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		/// <summary>
		/// For an "Add" command, writes a script that opens a small popup window and points it at
		/// AssetVendorInfo.aspx, with the command argument as the ID.
		/// </summary>
		private void dgVendor_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(e.CommandName == "Add")
			{
				string strNodeValue = "AssetVendorInfo.aspx?ID=" + e.CommandArgument;
                string script = "<Script language=javascript>mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + strNodeValue + "';mywin.focus();</script>";
				Response.Write(script);
			}
		}

		protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			Session["ErrorLocation"]="Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
			Session["ErrorPosition"]="In the function btnSelectedRecord_Click()";
			Search();
			
			// These session values come from Search and from the navigator handlers and are used
			// to keep the grid on a page that still exists after a fresh query.
			int intDataSetCount = Convert.ToInt32(Session["AssetMappingSELECT"]);
			int intCurnt_Page_Index = Convert.ToInt32(Session["AssetMappingPgIndex"]);
			int intCurnt_RowCount = Convert.ToInt32(Session["AssetMappingRowCount"]);
			int intMyPgCount = Convert.ToInt32(Session["AssetMappingPgCount"]);
			int intMyPgCount_less = intMyPgCount - 1;
			int intRows;
			if(intCurnt_RowCount == 0)
			{
				intRows = 0;
			}
			else
			{
				// This is the number of rows on a partial last page: 25 rows with 10 per page give
				// 5, and 20 rows give 0.
				intRows = intDataSetCount % intCurnt_RowCount;
			}

			int intOldPages = Convert.ToInt32(Session["AssetMappingPages"]);
			// There are fewer rows than fit on one page, so only page 0 exists.
			if (intDataSetCount < intCurnt_RowCount)
			{
				/* first Page */
				dgBrand.CurrentPageIndex = 0;
				dgBrand.DataBind();
			}
			else if (intCurnt_Page_Index < intMyPgCount_less)
			{
				/* 1 To n-1 Page */
				dgBrand.CurrentPageIndex = Convert.ToInt32(Session["AssetMappingPgIndex"]);
				dgBrand.DataBind();
			}
			else if (intRows == 0)
			{
				/* last Page */
				int intCheckPageCount = intCurnt_Page_Index-1;
				if (intCheckPageCount < 0)
				{
					/* subtraction gives -1, so keep the stored position */
					dgBrand.CurrentPageIndex = Convert.ToInt32(Session["AssetMappingPgIndex"]);
					dgBrand.DataBind();
				}
				else
				{
					// AssetMappingPages is the old page count times the items on the page last
					// shown. If the total still equals it, the stored page is unchanged; otherwise
					// the grid steps back one page. For example, 3 full pages of 10 give 30; if 20
					// rows remain, index 2 becomes 1.
					if(intDataSetCount == intOldPages)
					{
						dgBrand.CurrentPageIndex = intCurnt_Page_Index;
						dgBrand.DataBind();
						Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
					}
					else
					{
						dgBrand.CurrentPageIndex = intCurnt_Page_Index-1;
						dgBrand.DataBind();
						Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
					}
				}
			}
			else
			{
				// The partial last page has index intDataSetCount / intCurnt_RowCount.
				dgBrand.CurrentPageIndex = Math.Min(Convert.ToInt32(Session["AssetMappingPgIndex"]), intDataSetCount / intCurnt_RowCount);
				dgBrand.DataBind();
			}
			//End Paging Code
			if(dgBrand.Items.Count != 0)
			{
				NavigatorSetting(true);
			}
			else
			{
				NavigatorSetting(false);
			}
		}

		protected void btReset_Click(object sender, System.EventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			// Clearing the selection brings back the placeholder, so the next Search runs without
			// a filter.
			ddlAssetType.SelectedIndex = -1;
			dgBrand.DataSource = null;
			dgBrand.DataBind();
			NavigatorSetting(false);
			btnSelectedRecord.Visible = false;
		}

		protected void btSearch_Click(object sender, System.EventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			// A new search starts on page 0, and the session index is reset so the paging logic in
			// btnSelectedRecord_Click agrees.
			dgBrand.CurrentPageIndex = 0;
			Session["AssetMappingPgIndex"] = 0;
			Search();
			btnSelectedRecord.Visible = true;
		}

		public void Search()
		{

            System.Data.Odbc.OdbcConnection  myconnection = null;
            System.Data.Odbc.OdbcDataAdapter myodbccommand;
            System.Data.DataSet dsAssetType = new System.Data.DataSet();
			System.Data.Odbc.OdbcCommand  mycommand = new System.Data.Odbc.OdbcCommand();
			Session["ErrorLocation"]="Error in AssetTypeClassificationMapping.aspx.cs:In Search()";
			Session["ErrorPosition"]="Before the function dgAssetType.DataBind()";
	
			try
			{	
				Session["ErrorLocation"]= "ASSETTYPECLASSIFICATIONMAPPING Class, Search Function";				
                string strAssetType; 

				// Joins the mapping table to SUBGROUPMASTER twice, casting the numeric ids to
				// varchar(15) so they match SUBGROUPMASTER.ID. Each row holds the type's ID and
				// name and the classification's ID (VALUEID) and name. The delete handler reads
				// these columns; DataRow lookup ignores case, so "Id" finds ID.
				string strQuery = "SELECT SGM.ID , SGM.NAME AssetType,SGM1.ID AS VALUEID,SGM1.NAME  AS Value FROM ASSETTYPECLASSIFICATIONMAPPING ATCM "+
					"INNER JOIN SUBGROUPMASTER SGM ON SGM.ID=CAST(ATCM.ASSETTYPEID AS varchar(15)) "+
					"INNER JOIN SUBGROUPMASTER SGM1 ON SGM1.ID=CAST(ATCM.ASSETCLASSIFICATIONID AS varchar(15))  ";
				Session["ErrorPosition"]="Before If Condition";
				
				if(ddlAssetType.SelectedIndex > 0)
				{
					strAssetType = ddlAssetType.SelectedValue.ToString();
					// ODBC parameters are positional: the "?" name is ignored and only the order
					// in which they are added matters.
					strQuery += "  where  CAST(sgm.id AS varchar(15)) = ?";
					mycommand.Parameters.AddWithValue("?",strAssetType);
				}

				Session["ErrorPosition"]="After If Function";
				strQuery += " ORDER BY SGM.NAME ,SGM1.NAME";
				
				myconnection = new System.Data.Odbc.OdbcConnection(strConnectionString);
				myconnection.Open();
				Session["ErrorPosition"]="After Connection Open";
				
				mycommand.Connection = myconnection;
				// A timeout of 0 lets the query run with no time limit.
				mycommand.CommandTimeout = 0;
				mycommand.CommandText = strQuery;
				myodbccommand = new System.Data.Odbc.OdbcDataAdapter(mycommand); 
                myodbccommand.Fill(dsAssetType, "AssetMapping");
				Session["ErrorPosition"]="After Filling DataSet For SubGroupMaster";
				dgBrand.DataSource = dsAssetType.Tables["AssetMapping"];
				int intRowTotal = dsAssetType.Tables["AssetMapping"].Rows.Count;
				// Binding a paged grid with a page index past the last page fails, so the index is
				// pulled back to the last page. For example, 21 rows at 10 per page with index 3:
				// 30 ≥ 21, so the index becomes (21−1)/10 = 2.
				if (dgBrand.AllowPaging && dgBrand.CurrentPageIndex > 0 && dgBrand.CurrentPageIndex * dgBrand.PageSize >= intRowTotal)
				{
					dgBrand.CurrentPageIndex = intRowTotal == 0 ? 0 : (intRowTotal - 1) / dgBrand.PageSize;
				}
				dgBrand.DataBind();

				// The delete handler reads this table to turn a grid item's DataSetIndex back into
				// its row.
				Session["datagrid"] = dsAssetType.Tables["AssetMapping"];

				Session["ErrorPosition"]="After the function dgBrand.DataBind()";

				if(dgBrand.Items.Count != 0)
				{
					NavigatorSetting(true);
				}
				else
				{
					NavigatorSetting(false);
				}
				
				Session["AssetMappingDS"] = dsAssetType;
				// The total row count read as intDataSetCount in btnSelectedRecord_Click.
				Session["AssetMappingSELECT"] = dsAssetType.Tables[0].Rows.Count;
				
			}
			catch(Exception exc)
			{
				export.WriteToLog("Asset Type Search Function", exc.ToString());
			}
			finally
			{
				if(myconnection.State == System.Data.ConnectionState.Open)
				{
					myconnection.Close();
				}
			}
		}
		/// <summary>
		/// The three navigators are always shown or hidden together, following whether the grid has
		/// items.
		/// </summary>
		public void NavigatorSetting(bool Value)
		{
			this.DataGridNavigator1.Visible = Value;
			this.DataGridNavigator2.Visible = Value;
			this.DataGridNavigator3.Visible = Value;
		}

		private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			// The command argument is the page index the navigator asks for; Search may still pull
			// it back if fewer rows now exist.
			dgBrand.CurrentPageIndex = (int)e.CommandArgument;
			Search();
			
			Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
			Session["AssetMappingPgCount"] = dgBrand.PageCount;
			Session["AssetMappingOldDataSet"] = dgBrand.Items.Count;
			intPageCount = Convert.ToInt32(Session["AssetMappingPgCount"]);
			intOldNumber = Convert.ToInt32(Session["AssetMappingOldDataSet"]);
			// The page count times the item count of the current page is stored for
			// btnSelectedRecord_Click to compare with the next total.
			Session["AssetMappingPages"] = intPageCount * intOldNumber;
		}
		private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			dgBrand.CurrentPageIndex = (int)e.CommandArgument;
			Search();
			
			Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
			Session["AssetMappingPgCount"] = dgBrand.PageCount;
			Session["AssetMappingOldDataSet"] = dgBrand.Items.Count;
			intPageCount = Convert.ToInt32(Session["AssetMappingPgCount"]);
			intOldNumber = Convert.ToInt32(Session["AssetMappingOldDataSet"]);
			Session["AssetMappingPages"] = intPageCount * intOldNumber;
			exp.WriteToLog("AssetTypeClassificationMapping.aspx.cs :DataGridNavigator2_Command ", "");
		}
		private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			if (isAccessDenied)
			{
				return;
			}
			dgBrand.CurrentPageIndex = (int)e.CommandArgument;
			Search();
			
			Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
			Session["AssetMappingPgCount"] = dgBrand.PageCount;
			Session["AssetMappingOldDataSet"] = dgBrand.Items.Count;
			intPageCount = Convert.ToInt32(Session["AssetMappingPgCount"]);
			intOldNumber = Convert.ToInt32(Session["AssetMappingOldDataSet"]);
			Session["AssetMappingPages"] = intPageCount * intOldNumber;
			exp.WriteToLog("AssetTypeClassificationMapping.aspx.cs :DataGridNavigator3_Command ", "");
		}

		protected void dgBrand_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
            if (isAccessDenied)
            {
                return;
            }
            System.Data.Odbc.OdbcConnection myConnection;
            System.Data.Odbc.OdbcCommand mycommand;
			myConnection = new System.Data.Odbc.OdbcConnection (strConnectionString);	
			myConnection.Open();
			try
			{	
				System.Data.DataTable dt = (System.Data.DataTable)Session["datagrid"];
				// DataSetIndex counts across all pages of the data source, so it indexes the
				// stored table directly; this needs the table to match what the grid shows.
				int index = e.Item.DataSetIndex;
				System.Data.DataRow dr = dt.Rows[index];

				int linkedAssetCount = 0;

				strQuery = "select count(*) from AssetMaster am inner join assetallocation aa on aa.AssetID=am.ID where am.AssetType= ?";

				mycommand = new System.Data.Odbc.OdbcCommand();
				mycommand.Connection = myConnection;							
				mycommand.CommandText = strQuery;
				mycommand.CommandTimeout = 0;      
				// AssetMaster.AssetType is compared with the type id left-padded with zeros to 15
				// characters; for example "42" becomes "000000000000042". Any allocated asset of
				// this type blocks the delete.
				mycommand.Parameters.AddWithValue("?",dr["Id"].ToString().PadLeft(15, '0'));	

				object oResult = mycommand.ExecuteScalar();
				if(oResult != null)
				{
					linkedAssetCount =  Convert.ToInt32(oResult);
				}

				if(linkedAssetCount == 0)
				{
					// Removes the one mapping row matched by the padded type id and the padded
					// classification id.
					strQuery = "delete AssetTypeClassificationMapping where AssetTypeId = ? and AssetClassificationId = ?";

					mycommand = new System.Data.Odbc.OdbcCommand();
					mycommand.Connection = myConnection;							
					mycommand.CommandText = strQuery;
					mycommand.CommandTimeout = 0;      
					mycommand.Parameters.AddWithValue("?",dr["Id"].ToString().PadLeft(15, '0'));				
					mycommand.Parameters.AddWithValue("?",dr["VALUEID"].ToString().PadLeft(15, '0'));				
					mycommand.ExecuteNonQuery();
				}
				else
				{					
					lblErrorMsg.Text = "Allocatted asset ";
				}
			}
			catch(Exception exc)
			{
				exp.WriteToLog("AssetTypeClassificationMapping.aspx.cs :dgBrand_DeleteCommand ", exc.ToString());		
			}
			finally
			{
				if(myConnection.State == System.Data.ConnectionState.Open)
				{
					myConnection.Close();
				}
			}
			// Rebinds after every attempt, whether the delete ran, was blocked or failed, and
			// Search clamps the page index if the last page emptied.
			Search();
		}
   }
}
