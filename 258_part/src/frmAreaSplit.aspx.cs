/*
 * Lets the user split a base area by adding new AREA sub-areas under it. The dropdown lists AREA
 * entries in SUBGROUPMASTER whose id is never a ParentId in AREATREE. Each Add creates a new
 * sub-area with an id from GetNextID and links it under the selected area through AreaTree, and
 * Next moves to the customer/supplier link page for that area. pnlArea is hidden on every load, so
 * each handler that should keep it visible sets it again.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;


	public partial class frmAreaSplit : System.Web.UI.Page
	{
        Export exp=new Export();
        GenClass genObj=new GenClass();
        AreaTree areaTree=new AreaTree();

        private string query;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
            pnlArea.Visible = false;
            if (!this.Page.IsPostBack)
			{
				// These session entries record where processing was when an error occurred;
				// btnAdd_Click updates them as it goes.
				Session["ErrorLocation"]="Error in AreaSplit.aspx.cs:In Page_Load()";
                Session["ErrorPosition"] = "Before Select Query for ddlLowestArea combo()";

				try
				{
                    // Lists only leaf areas: AREA entries that are never used as a parent in
                    // AREATREE.
                    query=@"SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name " +
                        "FROM SUBGROUPMASTER " +
                        "WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id NOT IN " +
                        "(Select AREATREE.parentId From AREATREE WHERE (ParentId IS NOT NULL))";

                   
                    DataSet dsParent = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
					
					ddlLowestArea.DataSource=dsParent;
					ddlLowestArea.DataTextField="Name";
					ddlLowestArea.DataValueField="Id";
					ddlLowestArea.DataBind();
					// The placeholder is inserted at index 0 after binding. Its value equals its
					// text, so code reading SelectedValue while it is selected gets "Select Base
					// Area".
					ddlLowestArea.Items.Insert(0,"Select Base Area");
				}
				catch(OdbcException ex1)
				{
					exp.WriteToLog("AreaSplit.aspx.cs:In Page_Load()",ex1.ToString());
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
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            this.btnNext1.Click += new System.EventHandler(this.btnNext1_Click);
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
		#endregion

		private void btnNext_Click(object sender, System.EventArgs e)
		{
            pnlArea.Visible = true;
        }


		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			Session["ErrorLocation"]="Error in AreaSplit.aspx.cs:In btnAdd_Click()";
			Session["ErrorPosition"]="Before GetNextID()";

			// Nothing is added while the placeholder is selected; the panel stays open so the user
			// can choose a base area.
			if (ddlLowestArea.SelectedIndex <= 0)
			{
				pnlArea.Visible = true;
				return;
			}

			try
			{
				// The new id is taken from SUBGROUPMASTER.Id through GetNextID and FillZero with
				// 15, and the same ssID is used for both calls below.
				string ssID = genObj.FillZero(genObj.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"],"SUBGROUPMASTER","Id"),15);
				
				
				areaTree.Add(ConfigurationSettings.AppSettings["ConnectionString"], ssID , "AREA", txtName.Text.Trim(),txtAlias.Text.Trim(),"");
                
				Session["ErrorPosition"]="After Add()";
                
                // Links the new sub-area id under the selected base area. The text boxes are
                // cleared only when both calls finish without throwing, so several sub-areas can
                // be added in turn.
                areaTree.AddToAreaTree(ConfigurationSettings.AppSettings["ConnectionString"],ssID, ddlLowestArea.SelectedValue.ToString(),"");
                
                pnlArea.Visible = true;
                txtName.Text="";
				txtAlias.Text="";
            }
            catch (OdbcException ex1)
			{
				exp.WriteToLog("AreaSplit.aspx.cs:In btnAdd_Click()",ex1.ToString());
			}
		}

        private void btnNext1_Click(object sender, System.EventArgs e)
        {
            // No placeholder check is made, so choosing Next with no area selected passes the
            // placeholder text as areaId.
            string strAreaId = ddlLowestArea.SelectedValue.ToString().Trim();
            Response.Redirect("AreaCustomerSupplierLink.aspx?areaId=" + strAreaId);
        }
        private void btnBack_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("AreaTreeOptions.aspx");
        }
	}
