using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class EditDispatch : System.Web.UI.Page
{
    Order order = new Order();
    Export exp = new Export();
    AreaTree auditTrail=new AreaTree();

    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    private void Page_Load(object sender, System.EventArgs e)
    {

        Session["ErrorLocation"] = "Error in EditDispatch.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the dropdownlists";
        try
        {
            if (!IsPostBack)
            {
                //Fills the Item Dropdown with data from the PItem table
                ddlItem.DataSource = order.FillDropDown("select itemid,item +'-' + ITEMSIZE as name from  PItem ORDER BY NAME");
                ddlItem.DataTextField = "name";
                ddlItem.DataValueField = "itemid";
                ddlItem.DataBind();


          
                Session["ErrorPosition"] = "After binding of the ddlItem dropdownlist";

                //Fills the Distributors Dropdown with data from the DistributorMaster from the database
                //Condition satisfied to get the distributor from the multi area if the user is the part of different area
                ddlDistributor.DataSource =
                    order.
                        FillDropDown(
                            "select Distributorid,Distributor from PDistributor  where Areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" +
                            EscapeSql((string)Session["LoginId"]) +
                            "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY Distributor");


                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataValueField = "Distributorid";
                ddlDistributor.DataBind();

                //Insert default item to the Distributors dropdown
                ddlDistributor.Items.Insert(0, "--Select--");
                Session["ErrorPosition"] = "After binding of the ddlDistributor dropdownlist";

                //Fills the Distilleries Dropdown with data from the UsersMaster from the database with the help of  DistilleryMaster
                ddlDistillery.DataSource = order.FillDropDown("select distillerymaster.id,usermaster.name from distillerymaster,usermaster where distillerymaster.userid=usermaster.id");
                ddlDistillery.DataTextField = "name";
                ddlDistillery.DataValueField = "id";
                ddlDistillery.DataBind();

                //Insert default item to the Distilleries dropdown
                ddlDistillery.Items.Insert(0, "--Select--");
                Session["ErrorPosition"] = "After binding of the ddlDistillery dropdownlist";


                //Retrive the Dispatched items from the Database and fills the grid
                string strSql = "select p.itemid,p.itemname,p.placed as cases,p.dispatched from orderdispatch p where p.did='" + EscapeSql(Request.QueryString["ORDERID"]) + "' union select p.itemid,p.itemname,p.placed as cases,p.dispatched from orderdispatch p where p.pid= (select orderplacedid from dispatchmaster where id='" + EscapeSql(Request.QueryString["ORDERID"]) + "') and p.did=''";
                DataTable dt;
                dt = order.FillDropDown(strSql);
                dgDetail.DataSource = dt;
                dgDetail.DataBind();
                Session["ErrorPosition"] = "After binding of the dgDetail datagrid";
                TextBox txtPlacedCases;

                //To set the Textbox txtPlacedCases to the value specified in the Column 4 of the Datatable dt 
                foreach (GridViewRow dr in dgDetail.Rows)
                {
                    txtPlacedCases = (TextBox)dr.FindControl("txtPlacedCase");
                    if ((txtPlacedCases != null))
                    {
                        txtPlacedCases.Text = dt.Rows[dr.RowIndex].ItemArray[3].ToString();
                    }
                }




                //Populate fields from the dispatch's row (its list, 099's OrderDispatched, passes only its id)
                System.Data.Odbc.OdbcDataAdapter daMaster = new System.Data.Odbc.OdbcDataAdapter("select distilleryid,distributorid,convert(char(11),[date],113) as date,remarks from dispatchmaster where id=?", ConfigurationSettings.AppSettings["ConnectionString"]);
                daMaster.SelectCommand.Parameters.AddWithValue("@id", Request.QueryString["ORDERID"] ?? "");
                DataTable dtMaster = new DataTable();
                daMaster.Fill(dtMaster);
                foreach (DataRow drMaster in dtMaster.Rows)
                {
                    ddlDistillery.SelectedValue = drMaster["distilleryid"].ToString();
                    ddlDistributor.SelectedValue = drMaster["distributorid"].ToString();
                    txtDate.Text = drMaster["date"].ToString();
                    txtRemark.Text = drMaster["remarks"].ToString();
                }




            }

            int SetPageSize = Convert.ToInt32(Session["RowCount"]);
            if (SetPageSize > 0)
            {
                this.dgDetail.AllowPaging = true;
                this.dgDetail.PageSize = SetPageSize;
            }
            else
            {
                this.dgDetail.AllowPaging = false;
            }

        }
        catch (System.Data.Odbc.OdbcException err)
        {
            exp.WriteToLog("EditDispatch.aspx.cs:In Page_Load Function", err.ToString());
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
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
   
    #endregion

    private void btnSave_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in EditDispatch.aspx.cs:In btnSave_Click()";
        Session["ErrorPosition"] = "Before updating dispatchedmaster table ";
        try
        {
            auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                                Session.SessionID,
                                (string)Session["UserId"],
                                "Before Updating dispatchedmaster",
                                System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            string strSql;
            strSql = "update dispatchmaster set date='" + EscapeSql(txtDate.Text) + "',remarks='" + EscapeSql(txtRemark.Text) + "' where id='" + EscapeSql(Request.QueryString["ORDERID"]) + "'";
            order.ExecuteNonQuery(strSql);
            auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                                Session.SessionID,
                                (string)Session["UserId"],
                                "Updated dispatchedmaster",
                                System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                              Session.SessionID,
                              (string)Session["UserId"],
                              "Before Deleting dispatchdetails",
                              System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            strSql = "delete dispatchdetails where orderid='" + EscapeSql(Request.QueryString["ORDERID"]) + "'";
            order.ExecuteNonQuery(strSql);

            auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                              Session.SessionID,
                              (string)Session["UserId"],
                              "Deleted dispatchdetails",
                              System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            Session["ErrorPosition"] = "After updating dispatchedmaster and deleting dispatchdetails table ";


            string strOrderId;
            string strItemId;
            string strItemName;
            string strPlaced;
            TextBox txtPlacedCases;
            strOrderId = Request.QueryString["ORDERID"]; ;

            //To insert the dispatched items from the Datagrid dgDetail into the Database in the dispatchdetails Table
            foreach (GridViewRow dr in dgDetail.Rows)
            {
                txtPlacedCases = (TextBox)dr.FindControl("txtPlacedCase");
                if ((txtPlacedCases != null))
                {
                    if (txtPlacedCases.Text.Trim() != "" && txtPlacedCases.Text.Trim() != "0")
                    {
                        strItemId = dr.Cells[3].Text;
                        strItemName = dr.Cells[0].Text;
                        strPlaced = txtPlacedCases.Text;

                        order.SaveDispatchDetails(strOrderId, strItemId, strPlaced);

                    }
                }
            }

        }
        catch(System.Data.Odbc.OdbcException err)
        {
        exp.WriteToLog("EditDispatch.aspx.cs:In btnSave_Click Function", err.ToString());
        return;
        }

        //Closes the window once update is completed
        Response.Write("<script language='javascript' type='text/javascript'> {window.close(); }</script>");

    }

  
    private void btnAdd_Click(object sender, System.EventArgs e)
    {

        //creates a new dataTable dt with the following column names
        DataTable dt = new DataTable();
        dt.Columns.Add("ItemId");
        dt.Columns.Add("ItemName");
        dt.Columns.Add("Cases");
        dt.Columns.Add("Placed");

       

        

        DataRow myRow;
        TextBox txtPlacedCases;
        string strItemId;
        string strItemName;
        string strCases;
        string strPlaced;

        //To retrive the all items from the grid and fills the data table
        foreach (GridViewRow dr in dgDetail.Rows)
        {
            txtPlacedCases = (TextBox)dr.FindControl("txtPlacedCase");
            if ((txtPlacedCases != null))
            {
                myRow = dt.NewRow();
                strItemId = dr.Cells[3].Text;
                strItemName = dr.Cells[0].Text;
                strCases = dr.Cells[1].Text;
                strPlaced = txtPlacedCases.Text;
                myRow[0] = strItemId;
                myRow[1] = strItemName;
                myRow[2] = strCases;
                myRow[3] = strPlaced;
                dt.Rows.Add(myRow);

            }
        }


        
        //creates the row for the new item from the dropdown ddlItem and fills values in the column
        //finally adds that row into the datatable dt
        myRow = dt.NewRow();
        myRow["ItemId"] = ddlItem.SelectedValue;
        myRow["ItemName"] = ddlItem.SelectedItem.Text;
        myRow["Cases"] = "0";        
        myRow["Placed"] = txtCases.Text;
        dt.Rows.Add(myRow);
        


        //rebinding the datatable dt with the datagrid dgDetail
        dgDetail.DataSource = dt;
        dgDetail.DataBind();


        //To populate the Placed column in the grid   
        TextBox txtPlacedCases1;
        foreach (GridViewRow dr in dgDetail.Rows)
        {
            txtPlacedCases1 = (TextBox)dr.FindControl("txtPlacedCase");
            if ((txtPlacedCases1 != null))
            {
                txtPlacedCases1.Text = dt.Rows[dr.RowIndex].ItemArray[3].ToString();
            }
        }

    }

    protected void dgDetail_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        //To hide the fourth column (item id) of the grid

        if(e.Row.Cells.Count ==4)
        {
        e.Row.Cells[3].Visible = false;
        }
    }
   
}
