/*
 * Shows dispatch records joined with distillery and distributor names, filtered by two dropdowns,
 * a date and a remarks prefix. It also lets the user delete checked rows or open popup windows to
 * add or edit a dispatch. The first load fills the dropdowns and sets paging from
 * Session["RowCount"]. A search loads every dispatch row, narrows it with a DataView RowFilter,
 * binds the grid and stores the table and view in session. The delete and page-navigation handlers
 * read that stored view back, so they rely on a search having run earlier in the session.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;

public partial class OrderDispatched : System.Web.UI.Page
{
    Order order = new Order();
    GenClass objGen = new GenClass(); 
    /// <summary>
    /// Oldds and PageCount are only scratch values for the navigation handlers, which recompute
    /// them on every call.
    /// </summary>
    int Oldds;
    int PageCount;
    string strUserId;

    private void Page_Load(object sender, System.EventArgs e)
    {
        strUserId=(string)Session["UserId"];
        if(!IsPostBack)
        {
            ddlDistillery.DataSource= order.FillDropDown("select distillerymaster.id,usermaster.name from distillerymaster,usermaster where distillerymaster.userid=usermaster.id ORDER BY USERMASTER.NAME");
            ddlDistillery.DataTextField="name";
            ddlDistillery.DataValueField="id";
            ddlDistillery.DataBind();
            // The placeholder sits at index 0, and btnSearch_Click treats SelectedIndex 0 as "no
            // filter" for this list.
            ddlDistillery.Items.Insert(0,"--Select--");

            // Lists only distributors in areas whose AreaParentId text contains one of the area
            // ids mapped to the session user, because the match uses LIKE with wildcards on both
            // sides.
            ddlDistributor.DataSource =order.FillDropDown("select DistributorId as Id,Distributor as Name from PDistributor,(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strUserId  + "') as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea where PDistributor.AREAID = usermultiarea.Areaid ORDER BY NAME");            
            ddlDistributor.DataTextField="name";
            ddlDistributor.DataValueField="id";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0,"--Select--");
            
            // The pager controls stay hidden until a search returns at least one row.
            navigatorSetting(false);
            // A missing RowCount converts to 0, which turns paging off so the whole result shows
            // on one page.
            int introws = System.Convert.ToInt32(Session["RowCount"]);
            if (introws > 0)
            {
                dgOrder.AllowPaging = true;
                dgOrder.PageSize = introws;
            }
            else
            {
                dgOrder.AllowPaging = false;
            }

        }

        
    }


    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
		
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.dgOrder.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgOrder_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion


    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        
        // Fetches every dispatch row and filters in memory afterwards. Style 113 truncated to
        // char(11) keeps only "dd mon yyyy", for example "05 Mar 2024", which is the text the date
        // filter below compares against.
        string sSql="select d.id,u1.name as distillery,u2.name as distributor, convert(char(11),d.[date],113) as date ,"+
                    "d.remarks,d.distilleryid,d.distributorid from dispatchmaster d,usermaster u1,usermaster u2,distillerymaster,"+
                    "distributormaster where distillerymaster.id=d.distilleryid and distributormaster.id=d.distributorid and"+
                    " distillerymaster.userid=u1.id and distributormaster.userid=u2.id order by d.id";

        DataTable dt=order.FillDropDown(sSql);

        DataView dv =new DataView(dt);
        string fil="";
        if(ddlDistillery.SelectedIndex != 0)
        {
            fil="distilleryid='"+ddlDistillery.SelectedValue+"'";
        }

        if(ddlDistributor.SelectedIndex != 0)
        {
            if(fil!="")
            {
                fil=fil+ "and distributorid='" + ddlDistributor.SelectedValue + "'";
            }
            else
            {
                fil="distributorid='" + ddlDistributor.SelectedValue + "'";          
            }
        }

        // An unparsable date ends the search with no message, and the grid keeps its previous
        // contents.
        if(txtDate.Text!="")
        {
            DateTime d;
            if(!DateTime.TryParse(txtDate.Text, out d))
            {
                return;
            }
            if(fil != "")
            {
                // d.ToString("dd MMM yyyy") gives "05 Mar 2024" for 5 March 2024, the same text
                // the query produces for that day.
                fil=fil+ " and date='" + d.ToString("dd MMM yyyy") + "'";            
            }
            else
            {
                fil="date='" + d.ToString("dd MMM yyyy") + "'";			          
            }
        }

        if(txtRemarks.Text!="")
        {
            if(fil != "")
            {
                // Quotes are doubled because RowFilter literals are single-quoted, and the
                // trailing % makes this a prefix match.
                fil=fil+ " and Remarks like '" + txtRemarks.Text.Replace("'", "''") + "%'";            
            }
            else
            {
                fil=" Remarks like '" + txtRemarks.Text.Replace("'", "''") + "%'";			          
            }
        }

        dv.RowFilter=fil;
        dgOrder.DataSource =dv;
        // Resets to the first page because the new result may have fewer pages than the page
        // currently shown.
        dgOrder.CurrentPageIndex = 0;
        dgOrder.DataBind();
        if (dgOrder.Items.Count != 0) 
        {  navigatorSetting(true);}
        else
        { navigatorSetting(false);}

        // The delete, paging and rebinding code all read these two session entries, so both must
        // be stored together.
        Session["OrderDispatched"]=dt;
        Session["ds"]=dv;
    }

    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        DataTable dt=(DataTable)Session["OrderDispatched"];
        DataView dv=(DataView)Session["ds"];
        // Grid item indexes restart on each page, so the view row is the page offset plus the item
        // index. For example, page 2 with size 10 and item 3 gives view row 23.
        int iOffset = dgOrder.AllowPaging ? dgOrder.CurrentPageIndex * dgOrder.PageSize : 0;
        foreach (DataGridItem dgItem in dgOrder.Items)
        {
            CheckBox chkDelete = (CheckBox)dgItem.FindControl("ChkOrder");
            if (chkDelete != null)
            {
                if(chkDelete.Checked)
                {
                    // Column 0 is d.id from the search query. Detail rows are deleted before the
                    // master row that owns them.
                    string sSql="delete dispatchdetails where orderid='" + dv[iOffset + dgItem.ItemIndex].Row.ItemArray[0] +"'";
                    order.ExecuteNonQuery(sSql);
                    sSql="delete dispatchmaster where id='" + dv[iOffset + dgItem.ItemIndex].Row.ItemArray[0] + "'"; 
                    order.ExecuteNonQuery(sSql);
                }
            }
        }
    }



    private void dgOrder_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
    }

    
   protected void btnAdd_Click(object sender, System.EventArgs e)
   {
       // Response.Write puts this script ahead of the page markup, so the browser opens
       // Dispatch.htm in a new window as soon as the response loads.
       string strScript="<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=800,height=400,left=270,top=220');mywin.location.href='Dispatch.htm';mywin.focus();</script>";
       Response.Write(strScript);
   }


   protected void dgOrder_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
   {        
        // The command argument is placed unchanged in the EditDispatch.aspx query string as
        // ORDERID.
        string sOrderId = (string)e.CommandArgument;
        string sUrl="EditDispatch.aspx?ORDERID=" + sOrderId;
        string strScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=800,height=400,left=270,top=220');mywin.location.href='" + sUrl + "';mywin.focus();</script>";
        Response.Write(strScript);

   }

   #region " Grid Binding And Navigations "
    /// <summary>
    /// Rebinds from the filtered view saved by the last search, so paging keeps the same filter.
    /// </summary>
    private void BindGrid()
    {
        dgOrder.DataSource =(DataView)Session["ds"];
        dgOrder.DataBind();
    }
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // The command argument must be a boxed int; any other type makes this cast throw
        // InvalidCastException.
        dgOrder.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["CustMasterPgIndex"]=dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"]=dgOrder.PageCount;
        Session["OldDataSet"]=dgOrder.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds=Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the number of items on the current page. For example, 3
        // pages with 10 items gives 30, but on a last page holding 4 items it gives 12.
        Session["Pages"]=PageCount*Oldds;

    }
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgOrder.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["CustMasterPgIndex"]=dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"]=dgOrder.PageCount;
        Session["OldDataSet"]=dgOrder.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds=Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"]=PageCount*Oldds;
    }
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgOrder.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["CustMasterPgIndex"]=dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"]=dgOrder.PageCount;
        Session["OldDataSet"]=dgOrder.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds=Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"]=PageCount*Oldds;
    }
	#endregion

    /// <summary>
    /// Shows or hides all three pager controls together.
    /// </summary>
    private void navigatorSetting(Boolean bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
}
