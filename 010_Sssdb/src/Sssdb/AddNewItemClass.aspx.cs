using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;

namespace Sssdb
{
	/// <summary>
	/// AddNewItemClass screen allows the user to manage all the Item Class.
	/// </summary>
	public partial class frmAddNewItemClass : System.Web.UI.Page
	{
		//Declare all the required instances 
		string connectionString;
		string Group;
		string Id;
		char Check;
		OdbcDataReader reader;
		AreaTree areaObj = new AreaTree();
		Export exp = new Export();

		GenClass genObj = new GenClass();

		Brands itemClass = new Brands();
		# region Page Events
		private void Page_Load(object sender, System.EventArgs e)
		{
			Group  = Request.QueryString["Group"];
			Id = Request.QueryString["ID"];

			connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

			if(!IsPostBack && Id !="")
			{
				reader = itemClass.GetBrandName(connectionString, Group, Id);
				try
				{
					if (reader.Read())
					{
						txtName.Text = reader.GetValue(reader.GetOrdinal("Name")).ToString();
						txtAlias.Text = reader.GetValue(reader.GetOrdinal("Alias")).ToString();
					}
				}
				finally
				{
					reader.Close();
				}
			}
		}
		# endregion

		# region Web Form Designer generated code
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
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		# region btnCancel Event
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			string strIB= "<SCRIPT language=javascript>window.close();</SCRIPT>";
			Response.Write(strIB);
		}
		#endregion
		#region btnAdd Event
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			Session["ErrorLocation"] = "Error in AddNewItemClass.aspx.cs:In btnAdd_Click()";
			Session["ErrorPosition"] = "Before GetNextID()";
			try
			{
				connectionString = ConfigurationSettings.AppSettings["ConnectionString"]; //Get the Connection string from Web Config

				string NewId = genObj.FillZero(genObj.GetNextID(connectionString, "SUBGROUPMASTER", "Id"),15);
			
				if(((txtName.Text.Trim() != "") & (txtAlias.Text.Trim() != "")))
				{
					if(Id != "")
					{
						Session["ErrorPosition"] = "Before Edit()";
						areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID, (string)Session["UserId"],"before Updating Subgroupmaster",DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));//Save to Audit Log.
						bool flagIsImport = (bool)Session["flagIsDiffImport"];//flagIsDiffImport is True if Brand is used in mportedData
						itemClass.Edit(connectionString, Group, Id, txtName.Text, txtAlias.Text , Check,flagIsImport,txtErpCode.Text.Trim());
						areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID, (string)Session["UserId"],"Updated Subgroupmaster",DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));//Save to Audit Log.
					}
					else
					{
						Session["ErrorPosition"] = "Before Add()";
						areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID, (string)Session["UserId"],"Before Inserting Into Subgroupmaster",DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));//Save to Audit Log.
						itemClass.Add(connectionString, NewId, Group, txtName.Text.Trim(), txtAlias.Text.Trim(), Check,txtErpCode.Text.Trim());
						areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID, (string)Session["UserId"],"Inserted Into Subgroupmaster",DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));//Save to Audit Log.
					}
					string strIB= "<SCRIPT language=javascript>window.close();</SCRIPT>";
					Response.Write(strIB);
				}
			}
			catch(OdbcException odbcEx)
			{
				exp.WriteToLog("AddNewItemClass.aspx.cs:btnAdd_Click()", odbcEx.ToString());
			}
		}
		#endregion
	}
}
