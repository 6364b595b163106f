/*
 * Edits a received order in a pop-up page. The grid's rows live in a session DataTable under
 * "OrderRecv" that every handler reads and replaces. On the first request the page binds the
 * distributor and item lists, and when an ORDERID query value is given it also loads that order's
 * header and detail rows. Add and Delete change the session table and rebind the grid. Save copies
 * each row's date box back into the table and passes everything to Order.Save. It then asks the
 * opener window to re-run its search and closes itself.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Security.Cryptography;

public partial class OrderReceived : System.Web.UI.Page
{
    /// <summary>
    /// Created once per request; it runs every query on the page through FillDropDown and stores
    /// the order through Save.
    /// </summary>
    Order order = new Order();
    

    private void Page_Load(object sender, EventArgs e)
    {
        // Lists and the session table are built only on the first request; on postbacks the grid
        // rows come from the session table instead.
        if (!IsPostBack)
        {
            // Limits distributors to areas whose AreaParentId contains, as a substring via LIKE,
            // one of the mapped user's area ids.
            ddlDistributor.DataSource = order.FillDropDown("select Distributorid,Distributor from PDistributor " +
    " where Areaid in ("+
    "SELECT AreaId FROM AreaParentList,"+
    "(select userareaid from UserAreaMapping where UserId ='000000000000001') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')"+
    " ORDER BY Distributor");
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataValueField = "Distributorid";
            ddlDistributor.DataBind();

            // Each item shows its name joined to its size subgroup, so item "Soap" of size "500g"
            // appears as "Soap-500g".
            ddlItem.DataSource = order.FillDropDown("select i.id,i.name +'-' + d.name as name from  itemmaster i,itemdetails,subgroupmaster d where i.id=itemdetails.itemid and itemdetails.groupid='ITEMSIZE' and itemdetails.subgroupid=d.id ORDER BY NAME");
            ddlItem.DataTextField = "name";
            ddlItem.DataValueField = "id";
            ddlItem.DataBind();

            // Starts an empty table with the five columns that btnAdd_Click and btnSave_Click
            // write into.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("ItemName");
            dataTable.Columns.Add("Cases");
            dataTable.Columns.Add("ItemId");
            dataTable.Columns.Add("Status");
            dataTable.Columns.Add("Date");
            Session["OrderRecv"] = dataTable;

            if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "")
            {
                string strquery;
                // Style 113 cut to char(11) keeps only the "dd mon yyyy" part of each date.
                strquery = "select distributorid,contact,convert(char(11),indentdate,113) as indentdate,convert(char(11),dispatchdate,113) as dispatchdate,remarks " +
                    "from orderreceivedmaster where id='" + Request.QueryString["ORDERID"].Replace("'", "''") + "'";
                dataTable = order.FillDropDown(strquery);

                // An ORDERID with no matching row leaves the table empty, and this indexing then
                // throws.
                DataRow row = dataTable.Rows[0];
                ddlDistributor.SelectedValue = row["distributorid"].ToString();
                txtContact.Text = row["contact"].ToString();
                txtIndentDate.Text = row["indentdate"].ToString();
                txtDispatchDate.Text = row["dispatchdate"].ToString();
                txtRemarks.Text = row["remarks"].ToString();

                // Status becomes '1' when the concatenated orderid+itemid matches a placed order's
                // id+itemid, and '0' otherwise.
                strquery = "select Itemid,i.name as itemname,qty as cases,convert(char(11),orderreceiveddetails.date,113) as date, case when orderid+itemid in (select id+itemid from orderplacedmaster,orderplaceddetails "+
                 " where orderplacedmaster.id=orderplaceddetails.orderid) then '1' else '0' end as status from orderreceiveddetails,itemmaster i where orderreceiveddetails.itemid=i.id and orderid='" + Request.QueryString["ORDERID"].Replace("'", "''") + "'";
                dataTable = order.FillDropDown(strquery);
                // The loaded detail rows replace the empty table, so later Add, Delete and Save
                // calls work on this order's rows.
                Session["OrderRecv"] = dataTable;
                dgOrder.DataSource = dataTable;
                dgOrder.DataBind();
            }
            else
            {
                // A new order defaults both dates to today, for example "05/Mar/2024".
                txtIndentDate.Text = System.DateTime.Now.ToString("dd/MMM/yyyy");
                txtDispatchDate.Text = System.DateTime.Now.ToString("dd/MMM/yyyy");
            }

 
                        
        }
        // Rebuilds the table if the session entry is missing on a postback, so the handlers never
        // cast a null.
        if (Session["OrderRecv"] == null)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("ItemName");
            dataTable.Columns.Add("Cases");
            dataTable.Columns.Add("ItemId");
            dataTable.Columns.Add("Status");
            dataTable.Columns.Add("Date");
            Session["OrderRecv"] = dataTable;

        }


        // A missing RowCount converts to 0, which turns paging off; a positive value becomes the
        // page size.
        int iRowCount = Convert.ToInt32(Session["RowCount"]);

        if (iRowCount > 0)
        {
            dgOrder.AllowPaging = true;
            dgOrder.PageSize = iRowCount;
        }
        else
            dgOrder.AllowPaging = false;   
    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.dgOrder.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgOrder_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Save needs the grid to be bound to the session table, because it writes each date back by
    /// the item's ItemIndex.
    /// </summary>
    private void btnSave_Click(object sender, EventArgs e)
    {
        DataTable dtSave = (DataTable)Session["OrderRecv"];
        foreach (System.Web.UI.WebControls.DataGridItem myItem in dgOrder.Items)
        {
            System.Web.UI.WebControls.TextBox txtdate = (System.Web.UI.WebControls.TextBox)myItem.FindControl("txtDate");
            if (txtdate != null)
            {
                dtSave.Rows[myItem.ItemIndex]["Date"] = txtdate.Text;
            }
        }
       
        // Marks every row as unchanged before the table is stored again and handed to Save.
        dtSave.AcceptChanges();
        Session["OrderRecv"] = dtSave;
        // With an ORDERID the existing id and true are passed; otherwise an empty id and false are
        // passed.
        if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "")
        {
            order.Save(Request.QueryString["ORDERID"], ddlDistributor.SelectedValue, txtIndentDate.Text, txtDispatchDate.Text, txtRemarks.Text, txtContact.Text, (DataTable)Session["OrderRecv"], true);
        }
        else
        {
            order.Save("", ddlDistributor.SelectedValue, txtIndentDate.Text, txtDispatchDate.Text, txtRemarks.Text, txtContact.Text, (DataTable)Session["OrderRecv"], false);
        }
        // The first script clicks the opener's search button to refresh its list, and the second
        // closes this window.
        Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnSearch').click(); }</script>");
        
        Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        
    }

    /// <summary>
    /// Appends the selected item with status "0", stores the cases text as typed, and defaults the
    /// row date to the dispatch date.
    /// </summary>
    private void btnAdd_Click(object sender, EventArgs e)
    {
        DataTable dttemp = (DataTable)Session["OrderRecv"];
        DataRow dr = dttemp.NewRow();
        dr["ItemName"] = ddlItem.SelectedItem.Text;
        dr["Cases"] = txtCases.Text;
        dr["ItemId"] = ddlItem.SelectedValue.ToString();
        dr["Status"] = "0";
        dr["Date"] = txtDispatchDate.Text;
        dttemp.Rows.Add(dr);
        dgOrder.DataSource = dttemp;
        dgOrder.DataBind();
        Session["OrderRecv"] = dttemp;
        txtCases.Text = "";
    }

    private void btnDelete_Click(object sender, EventArgs e)
    {
        DataTable dtdata = (DataTable)Session["OrderRecv"];
        DataTable dtnew = dtdata.Clone();
        bool[] removed = new bool[dtdata.Rows.Count];
        // Turns page-relative indexes into table indexes: on page index 1 with page size 10, item
        // 3 marks row 13.
        int offset = dgOrder.AllowPaging ? dgOrder.CurrentPageIndex * dgOrder.PageSize : 0;
        foreach (System.Web.UI.WebControls.DataGridItem myItem in dgOrder.Items)
        {
            System.Web.UI.WebControls.CheckBox cb = (System.Web.UI.WebControls.CheckBox)myItem.FindControl("ChkOrder");
            if (cb != null)
            {
                if (cb.Checked == true)
                {
                    removed[offset + myItem.ItemIndex] = true;
                }
            }
        }
        // Copies unmarked rows into a clone, so the column layout is kept while the checked rows
        // are dropped.
        for (int i = 0; i < dtdata.Rows.Count; i++)
        {
            if (!removed[i])
            {
                dtnew.ImportRow(dtdata.Rows[i]);
            }
        }
        Session["OrderRecv"] = dtnew;
        dgOrder.DataSource = dtnew;
        dgOrder.DataBind();
    }



    /// <summary>
    /// Fills each row's txtDate box from its Date value; grid items without that box are skipped.
    /// </summary>
    private void dgOrder_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        System.Web.UI.WebControls.TextBox txtdate = (System.Web.UI.WebControls.TextBox)e.Item.FindControl("txtDate");
        if (txtdate != null)
        {
            txtdate.Text = DataBinder.Eval(e.Item.DataItem, "Date").ToString();
        }
    }
}
