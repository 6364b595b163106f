/*
 * Lets a user move the customers, suppliers and distributors of one area into one of its child
 * areas. Page_Load reads the area id from the query string, fills three grids through AreaTree and
 * gives each row a drop-down of that area's child areas. On update, each row whose drop-down holds
 * a real choice is reassigned through AreaTree, with audit entries before and after every row, and
 * the browser is then sent to AreaTree.aspx. Session keys ErrorLocation and ErrorPosition are
 * updated as the steps progress.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Configuration;

namespace CoreLog
{
	public class frmAreaCustomerSupplierLink : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid grdSuppArea;
		protected System.Web.UI.WebControls.DataGrid grdCustArea;
		protected System.Web.UI.WebControls.DataGrid grdDistArea;
		private Export exp = new Export();
		private GenClass genObj = new GenClass();
		private DataSet ds;
		private string query;
		private AreaTree areaTree = new AreaTree();
		private string area;
		protected System.Web.UI.WebControls.Button btnUpdate;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Read on every request, postbacks included; the areaId query value must be present,
			// because ToString is called on it directly.
			area = Request.QueryString["areaId"].ToString();
			if(!Page.IsPostBack) 
			{
				Session["ErrorLocation"] = "Error in AreaCustomerSupplierLink.aspx.cs:In Page_Load()";
				Session["ErrorPosition"] = "Before Select Query for user combo()";
				try
				{
				// The prompt text "Select Base Area" means no area was chosen, so the grids stay
				// unbound.
				if(area!="Select Base Area")
				{
					Session["ErrorPosition"]="Before calling getCustomerDetails()";
					grdCustArea.DataSource=areaTree.getCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"],area);
					grdCustArea.DataBind();

					Session["ErrorPosition"]="Before calling getSupplierDetails()"; 
					grdSuppArea.DataSource=areaTree.getSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"],area);
					grdSuppArea.DataBind();
					Session["ErrorPosition"]="Before calling getDistributorDetails()"; 
					grdDistArea.DataSource=areaTree.getDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"],area);
					grdDistArea.DataBind();
					Session["ErrorPosition"]="After Databind() for Distributor Area grid"; 

					// Each drop-down is taken by position, as control 1 of cell 2 in the row, so
					// changing the column template moves these indexes; the child-area query runs
					// once for every row.
					for(int i=0;i<grdCustArea.Items.Count;i++)
					{
						Session["ErrorPosition"]="Before Select Query for filling the Customer Area grid comboBox. ";
						DropDownList cbo1=(DropDownList)grdCustArea.Items[i].Cells[2].Controls[1];
						query="SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + area.Replace("'", "''") + "' )";
						ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",query);
						cbo1.DataSource = ds;
						cbo1.DataTextField = "Name";
						cbo1.DataValueField = "Id";
						cbo1.DataBind();
						// Index 0 is the prompt item; btnUpdate_Click skips rows still on it
						// through the SelectedIndex > 0 test.
						cbo1.Items.Insert(0,"Select New Area");
					}

					for(int i=0;i<grdSuppArea.Items.Count;i++)
					{
						Session["ErrorPosition"]="Before Select Query for filling the  Supplier Area  grid comboBox. ";
						DropDownList cbo1=(DropDownList)grdSuppArea.Items[i].Cells[2].Controls[1];
						query="SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + area.Replace("'", "''") + "' )";
						ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",query);
						cbo1.DataSource = ds;
						cbo1.DataTextField = "Name";
						cbo1.DataValueField = "Id";
						cbo1.DataBind();
						cbo1.Items.Insert(0,"Select New Area");
					}
					for(int i=0;i<grdDistArea.Items.Count;i++)
					{
						Session["ErrorPosition"]="Before Select Query for filling the  Distributor Area  grid comboBox. ";
						DropDownList cbo1=(DropDownList)grdDistArea.Items[i].Cells[2].Controls[1];

						query="SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + area.Replace("'", "''") + "' )";
						ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",query);
						cbo1.DataSource = ds;
						cbo1.DataTextField = "Name";
						cbo1.DataValueField = "Id";
						cbo1.DataBind();
						cbo1.Items.Insert(0,"Select New Area");
					}


				}
				}
				catch(OdbcException odbcError)
				{
					// Only OdbcException is caught here; other exceptions propagate.
					exp.WriteToLog("AreaCustomerSupplierLink.aspx.cs:Page_Load()",odbcError.ToString());
				}			
			}			
		}

		#region Web Form Designer generated code
		/// <summary>
		/// The Load handler is attached in InitializeComponent before base.OnInit, so it is in
		/// place before the Load event fires.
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		/// <summary>
		/// Rows are read through the control IDs ddlNewArea, ddlNewArea1 and ddlNewArea2, one per
		/// grid, and DataKeys gives each row's id.
		/// </summary>
		private void btnUpdate_Click(object sender, System.EventArgs e)
		{
			Session["ErrorLocation"]="Error in AreaCustomerSupplierLink.aspx.cs:In btnUpdate_Click()";
			Session["ErrorPosition"]="Before ddlNewArea";
			try
			{
				foreach (DataGridItem i in this.grdCustArea.Items)
				{
					DropDownList cbo=(DropDownList)i.FindControl("ddlNewArea");
					string strText=cbo.SelectedValue.ToString();
					string strValue=grdCustArea.DataKeys[i.ItemIndex].ToString();

					// Audit entries are written for every row, even when the row is not updated.
					areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"],"Before Updating CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
					// A row is updated only when its key and chosen value are non-empty and the
					// prompt item is not selected.
					if((strValue!="")&&(strText!="")&&(cbo.SelectedIndex >0))
					{
						areaTree.UpdateCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"],strValue,"AREA",strText);
					}
					areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"],"Updated CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
				}
				Session["ErrorPosition"]="Before ddlNewArea1";
				foreach (DataGridItem i in this.grdSuppArea.Items)
				{
					DropDownList cbo=(DropDownList)i.FindControl("ddlNewArea1");
					string strText=cbo.SelectedValue.ToString();
					string strValue=grdSuppArea.DataKeys[i.ItemIndex].ToString();
					areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"],"Before Updating SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
					if((strValue!="")&&(strText!="")&&(cbo.SelectedIndex >0))
					{
				
						areaTree.UpdateSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"],strValue,"AREA",strText);
					}
					areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"],"Updated SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
				}
				Session["ErrorPosition"]="Before ddlNewArea2";
				foreach (DataGridItem i in this.grdDistArea.Items)
				{
					DropDownList cbo=(DropDownList)i.FindControl("ddlNewArea2");
					string strText=cbo.SelectedValue.ToString();
					string strValue=grdDistArea.DataKeys[i.ItemIndex].ToString();
					areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"],"Before Updating DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

					if((strValue!="")&&(strText!="")&&(cbo.SelectedIndex >0))
					{
				
						areaTree.UpdateDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"],strValue,"AREA",strText);
					}

					areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID,(string)Session["UserId"],"Updated DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
				}

					
                // The redirect is reached only when every update succeeds; an OdbcException is
                // logged and the page stays put.
                Response.Redirect("AreaTree.aspx");
			}
			catch(OdbcException odbcError)
			{
				exp.WriteToLog("AreaCustomerSupplierLink.aspx.cs:btnUpdate_Click()",odbcError.ToString());
			}
			
		}		
	}
}
