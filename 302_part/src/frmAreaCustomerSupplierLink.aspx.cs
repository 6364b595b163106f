/*
 * Shows the customers, suppliers and distributors linked to the area given by the areaId query
 * string, each row with a drop-down list of that area's child areas. The grids and lists are
 * filled only on the first request; on postback the update handler reads the rows and choices that
 * view state brings back. For each row where a real choice is made, the update moves that record
 * to the chosen area. Audit entries are written before and after every row, whether or not it
 * changes. When no OdbcException occurs, the page then redirects to AreaTree.aspx.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Mis6.Common.EFramework;

public class frmAreaCustomerSupplierLink : System.Web.UI.Page
{
	protected System.Web.UI.WebControls.DataGrid grdSuppArea;
	protected System.Web.UI.WebControls.DataGrid grdCustArea;
	protected System.Web.UI.WebControls.DataGrid grdDistArea;
	protected System.Web.UI.WebControls.Button btnUpdate;
	protected System.Web.UI.HtmlControls.HtmlForm Form1;

	DataSet ds;
	string query;
	string area;

	Export exp = new Export();
	GenClass genObj = new GenClass();
	AreaTree areaTree = new AreaTree();

	

	private void Page_Load(object sender, System.EventArgs e)
	{              
		// areaId is read on every request and must be present: a missing value fails in ToString
		// before the try block is reached.
		area = Request.QueryString["areaId"].ToString();
		if (!this.Page.IsPostBack)
		{   
			
			Session["ErrorLocation"]="Error in AreaCustomerSupplierLink.aspx.cs:In Page_Load()";
			Session["ErrorPosition"]="Before Select Query for user combo()";
			
			try
			{
				
				// The placeholder text means no area was chosen, so the grids are left unbound.
				if(area!="Select Base Area")
				{   
					
					Session["ErrorPosition"]="Before calling getCustomerDetails()";
					grdCustArea.DataSource = areaTree.getCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"],area);
					grdCustArea.DataBind();
					
					Session["ErrorPosition"]="Before calling getSupplierDetails()";
					grdSuppArea.DataSource = areaTree.getSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"],area);
					grdSuppArea.DataBind();
			
					Session["ErrorPosition"]="Before calling getDistributorDetails()";
					grdDistArea.DataSource=areaTree.getDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"],area);
					grdDistArea.DataBind();
			
					Session["ErrorPosition"]="After Databind() for Distributor Area grid";
				
						// Each row's list is the second control (Controls[1]) of the third cell,
						// so this depends on the column template's layout. The query lists AREA
						// subgroups whose AREATREE parent is the current area, with any single
						// quotes in the id doubled for the SQL literal; the same query runs once
						// per row.
						for(int i=0;i<grdCustArea.Items.Count;i++)
						{
							Session["ErrorPosition"]="Before Select Query for filling the Customer Area grid comboBox. ";
							DropDownList ddl;
							ddl = (DropDownList)grdCustArea.Items[i].Cells[2].Controls[1];
							query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '"+area.Replace("'", "''")+"' )";
							ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",query);
							ddl.DataSource = ds;
							ddl.DataTextField = "Name";
							ddl.DataValueField = "Id";
							ddl.DataBind();
							// The placeholder goes in at index 0 after binding, so SelectedIndex 0
							// means no new area; btnUpdate_Click updates only when the index is
							// above 0.
							ddl.Items.Insert(0,"Select New Area");
						}
					
					
				
						for(int i=0;i<grdSuppArea.Items.Count;i++)
						{
                            Session["ErrorPosition"] = "Before Select Query for filling the  Supplier Area  grid comboBox. ";
							DropDownList ddl;
							// Same fill as the customer grid, for supplier rows.
							ddl = (DropDownList)grdSuppArea.Items[i].Cells[2].Controls[1];
							query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '"+area.Replace("'", "''")+"' )";	
							ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",query);
							ddl.DataSource = ds;
							ddl.DataTextField = "Name";
							ddl.DataValueField = "Id";
							ddl.DataBind();
							ddl.Items.Insert(0,"Select New Area") ;
						}
					
					
				
						for(int i=0;i<grdDistArea.Items.Count;i++)
						{
                            Session["ErrorPosition"] = "Before Select Query for filling the  Distributor Area  grid comboBox. ";
							DropDownList ddl;
							// Same fill again, for distributor rows.
							ddl = (DropDownList)grdDistArea.Items[i].Cells[2].Controls[1];
							query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '"+area.Replace("'", "''")+"' )";	
							ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",query);
							ddl.DataSource = ds;
							ddl.DataTextField = "Name";
							ddl.DataValueField = "Id";
							ddl.DataBind();
						    ddl.Items.Insert(0,"Select New Area") ;
						}
					
				}
			}
			catch(OdbcException Err)
			{
				exp.WriteToLog("AreaCustomerSupplierLink.aspx.cs:Page_Load()",Err .ToString());
			}
		}
	}

	#region Web Form Designer generated code
	/// <summary>
	/// Attaches the Load and Update handlers before base.OnInit so both are in place for this
	/// request.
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
		this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
		this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	/// <summary>
	/// Each grid's lists are found by their own control ID (ddlNewArea, ddlNewArea1, ddlNewArea2),
	/// and the record id comes from the grid's DataKeys for that row.
	/// </summary>
	private void btnUpdate_Click(object sender, System.EventArgs e)
	{   
		Session["ErrorLocation"]="Error in AreaCustomerSupplierLink.aspx.cs:In btnUpdate_Click()";
		Session["ErrorPosition"]="Before ddlNewArea";
		
		try
		{
		string NewArea;
		string customerId;
		

         foreach(DataGridItem dgItem in grdCustArea.Items)
		 {
			 
			 DropDownList ddlNewArea = (DropDownList)dgItem.FindControl("ddlNewArea");
			 NewArea = ddlNewArea.SelectedValue.ToString ();
			 customerId= grdCustArea.DataKeys[dgItem.ItemIndex].ToString();
			// The two audit entries bracket every row, even one skipped by the check below, using
			// a MM/dd/yyyy hh:mm:ss timestamp on the 12-hour clock.
			areaTree.AddToAuditLog(ConfigurationSettings.AppSettings ["ConnectionString"],Session.SessionID,(string)Session["UserId"], "Before Updating CustomerDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			
			// A row is updated only when its key and selected value are non-empty and a real area,
			// not the placeholder at index 0, is selected.
			if(customerId!="" && NewArea!="" && ddlNewArea.SelectedIndex>0)
			areaTree.UpdateCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"]  ,customerId,"AREA",NewArea);
			areaTree.AddToAuditLog(ConfigurationSettings.AppSettings ["ConnectionString"],Session.SessionID,(string)Session["UserId"], "Updated CustomerDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			
		}
		 
		//*********Supplier Details
			Session["ErrorPosition"]="Before ddlNewArea1";
		 foreach(DataGridItem dgItem in grdSuppArea.Items)
		 {
			 
			 DropDownList ddlNewArea1 = (DropDownList)dgItem.FindControl("ddlNewArea1");
			 NewArea = ddlNewArea1.SelectedValue.ToString ();
			 customerId= grdSuppArea.DataKeys[dgItem.ItemIndex].ToString();
			 areaTree.AddToAuditLog(ConfigurationSettings.AppSettings ["ConnectionString"],Session.SessionID,(string)Session["UserId"], "Before Updating SupplierDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			 
			 if(customerId!="" && NewArea!="" && ddlNewArea1.SelectedIndex>0)
						areaTree.UpdateSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"]  ,customerId,"AREA",NewArea);
			 areaTree.AddToAuditLog(ConfigurationSettings.AppSettings ["ConnectionString"],Session.SessionID,(string)Session["UserId"], "Updated SupplierDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			 
			 
			 

		 }
		 
		//*******Distributor Details
			Session["ErrorPosition"]="Before ddlNewArea2";

		 foreach(DataGridItem dgItem in grdDistArea.Items)
		 {
			 
			 DropDownList ddlNewArea2 = (DropDownList)dgItem.FindControl("ddlNewArea2");
			 NewArea = ddlNewArea2.SelectedValue.ToString ();
			 customerId= grdDistArea.DataKeys[dgItem.ItemIndex].ToString();
			 areaTree.AddToAuditLog(ConfigurationSettings.AppSettings ["ConnectionString"],Session.SessionID,(string)Session["UserId"], "Before Updating DistributorDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			 
			 if(customerId!="" && NewArea!="" && ddlNewArea2.SelectedIndex>0)
						areaTree.UpdateDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"]  ,customerId,"AREA",NewArea);
			 areaTree.AddToAuditLog(ConfigurationSettings.AppSettings ["ConnectionString"],Session.SessionID,(string)Session["UserId"], "Updated DistributorDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			 
			 
		 }
		 
         // The redirect is reached only when every row went through without an OdbcException;
         // after such an error the catch logs it and the page stays, with earlier rows already
         // updated.
         Response.Redirect("AreaTree.aspx");
		}
		catch(OdbcException Err)
		{
			exp.WriteToLog("AreaCustomerSupplierLink.aspx.cs:btnUpdate_Click()",Err .ToString());
		}   
	}
}
