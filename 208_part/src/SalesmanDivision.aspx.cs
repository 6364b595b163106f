/*
 * Searches customer, division and salesman assignments in either a Linked or an Unlinked view and
 * pages through the results in a grid. On the first request, Page_Load fills the division list
 * (optionally filtered by a session criterion), the salesman list (users under the logged-in user)
 * and the Linked/Unlinked option. It also sets the page size from Session["RowCount"]. Search runs
 * FillGrid or FillGridUnlinked and keeps the resulting DataView in Session["Data"]. The navigator
 * handlers page through that stored view and record the index, page count and a page product in
 * session. btnSelectedRecord_Click runs the query again and uses those saved values to choose a
 * page that still exists after the row count has changed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.Odbc;

public partial class SalesmanDivision : System.Web.UI.Page
{
    #region GLOBAL DECLARATION
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
    string connectionString;
    Export exp = new Export();
    string query;
    string CustomerId;
    string DivisionId;
    String SalesmanId;
    string strLoginId;
    string strAreaId;
    string strDivision = "";
    GenClass objGen = new GenClass();
    /// <summary>
    /// Scratch values the navigator handlers use to compute Session["Pages"].
    /// </summary>
    int Oldds; int PageCount;
    #endregion
    #region PAGE_LOAD
    private void Page_Load(object sender, EventArgs e)
    {

        // A disabled button would not submit, so the script disables it against double clicks and
        // then posts back explicitly through the postback reference.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btSearch, ""));
        btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btReset, ""));


        //Taking Session Values
        strLoginId = (string)Session["LoginId"];
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        new OdbcConnection(connectionString);

        strAreaId = (string)Session["UserAreaID"];
        if (!IsPostBack)
        {
            lblCustomer.Text = objGen.getLabelName("PARTY");
            lblDivision.Text = objGen.getLabelName("DIVISION");
            lblSalesman.Text = objGen.getLabelName("SALESMAN");
            // Drops the last two characters of each label text; a label of "Party :" gives "Party
            // Name". Label text shorter than two characters would throw.
            dgCustomerDivSalesman.Columns[1].HeaderText = lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name";
            dgCustomerDivSalesman.Columns[2].HeaderText = lblDivision.Text.Substring(0, lblDivision.Text.Length - 2);
            dgCustomerDivSalesman.Columns[3].HeaderText = lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2);
            Session["ErrorLocation"] = "Error in SalesmanDivision.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before Fill Customer DropDownList";
            //Fill DropDownList
            try
            {
              

                // Session["ItemClassificationCriteria"] must be present: a null would throw
                // NullReferenceException, which the OdbcException handler below does not catch.
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    // Double quotes in the stored criterion become single quotes, so DIVISIONID =
                    // "D1" becomes the SQL literal DIVISIONID = 'D1'.
                    strDivision = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }
               
                query = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem  " + strDivision + " order by name";
                cmbDivision.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "subgroupmaster");
                cmbDivision.DataTextField = "Name";
                cmbDivision.DataValueField = "id";
                cmbDivision.DataBind();
                // The placeholder at index 0 is what Search treats as "no division filter" when
                // SelectedIndex is 0.
                cmbDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));

                //Fill Salesman DropDownList
                Session["ErrorPosition"] = "Before Fill  Salesman DropDownList";
                // A missing login id becomes an empty string; single quotes are doubled because
                // the value sits inside a SQL literal.
                query = "select name,id from usermaster where type='2' And id in (select usercode from fnGetUserChildren ('" + (strLoginId ?? "").Replace("'", "''") + "')) ORDER BY Name";
                cmbSalesman.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "subgroupmaster");
                cmbSalesman.DataTextField = "Name";
                cmbSalesman.DataValueField = "id";
                cmbSalesman.DataBind();
                cmbSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));


                // Index 0 is Linked and index 1 is Unlinked; Search tests the index while
                // btnSelectedRecord_Click tests the text.
                cmbOption.Items.Add("Linked");
                cmbOption.Items.Add("Unlinked");

                navigatorsetting(false);

                Session["Option"] = cmbOption.SelectedValue;


                // A missing or zero RowCount turns paging off; otherwise it becomes the page size
                // used by the page arithmetic in btnSelectedRecord_Click.
                int rowcount = Convert.ToInt32(Session["RowCount"]);
                if (rowcount > 0)
                {
                    dgCustomerDivSalesman.AllowPaging = true;
                    dgCustomerDivSalesman.PageSize = rowcount;
                }
                else
                {
                    dgCustomerDivSalesman.AllowPaging = false;
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SalesmanDivision.aspx.cs :Page_Load()", ex.ToString());

            }
        }
        // Runs on every request, postbacks included, so the customer autocomplete always gets an
        // empty context key.
        CustAutoCompleteExtender1.ContextKey = "";
    }
    #endregion
    #region Event Wiring
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        btSearch.Click += new EventHandler(btSearch_Click);
        btReset.Click += new EventHandler(btReset_Click);
        btnSelectedRecord.Click += new EventHandler(btnSelectedRecord_Click);
        DataGridNavigator2.Command += new CommandEventHandler(DataGridNavigator2_Command);
        DataGridNavigator1.Command += new CommandEventHandler(DataGridNavigator1_Command);
        DataGridNavigator3.Command += new CommandEventHandler(DataGridNavigator3_Command);
        this.Load += new EventHandler(Page_Load);
    }
    #endregion
    #region Search Function

    private void btSearch_Click(object sender, EventArgs e)
    {
        // Returns to the first page so a smaller new result is never shown at a page index beyond
        // its end.
        dgCustomerDivSalesman.CurrentPageIndex = 0;
        Session["Option"] = cmbOption.SelectedValue;
        Search();
        if (dgCustomerDivSalesman.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
    }
    public void Search()
    {
        DataView dv = null;
        if (cmbOption.SelectedIndex == 0)
        {
            // An empty text box clears the customer filter even if the hidden id still holds an
            // earlier choice.
            if (txt_customer.Text == "")
            {
                CustomerId = "";
            }
            else
            {
                CustomerId = hdfCustomerid.Value.ToString();
            }
            if (cmbDivision.SelectedIndex == 0)
            {
                DivisionId = "";
            }
            else
            {
                DivisionId = cmbDivision.SelectedValue;
            }
            if (cmbSalesman.SelectedIndex == 0)
            {
                SalesmanId = "";
            }
            else
            {
                SalesmanId = cmbSalesman.SelectedValue;
            }
            // The Linked query passes the login id, the area and Session["SelDevision"]; the
            // Unlinked query below passes Session["UserId"] and the area instead.
            dv = Customerdivsalesman.FillGrid(connectionString, CustomerId, DivisionId, SalesmanId, strLoginId,strAreaId,(string)Session["SelDevision"]);
            dgCustomerDivSalesman.DataSource = dv;
            dgCustomerDivSalesman.DataBind();
            // Stored so the navigator handlers can rebind each page without running the query
            // again.
            Session["Data"] = dv;
        }
        else
        {
            if (txt_customer.Text == "")
            {
                CustomerId = "";
            }
            else
            {
                // For Unlinked, the first character of the hidden id is removed, so "C123" is sent
                // as "123"; an empty hidden id with non-empty text would throw.
                CustomerId = hdfCustomerid.Value.ToString().Remove(0, 1);
            }
            if (cmbDivision.SelectedIndex == 0)
            {
                DivisionId = "";
            }
            else
            {
                DivisionId = cmbDivision.SelectedValue;
            }
            if (cmbSalesman.SelectedIndex == 0)
            {
                SalesmanId = "";
            }
            else
            {
                SalesmanId = cmbSalesman.SelectedValue;
            }
            dv = Customerdivsalesman.FillGridUnlinked(connectionString, CustomerId, DivisionId, SalesmanId, (string)Session["UserId"], (string)Session["UserAreaID"]);
            dgCustomerDivSalesman.DataSource = dv;
            dgCustomerDivSalesman.DataBind();
            Session["Data"] = dv;
        }
    }
    #endregion
    #region NAVIGATOR
    /// <summary>
    /// Shows or hides all three pagers together; btSearch_Click shows them only when the current
    /// page has rows.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;

    }
    #endregion
    #region Reset Method

    /// <summary>
    /// Only the visible controls are cleared; hdfCustomerid is left alone because an empty customer
    /// text already makes Search ignore it.
    /// </summary>
    private void btReset_Click(object sender, EventArgs e)
    {
        txt_customer.Text = "";
        cmbDivision.SelectedIndex = 0;
        cmbSalesman.SelectedIndex = 0;
        cmbOption.SelectedIndex = 0;
        dgCustomerDivSalesman.DataSource = null;
        dgCustomerDivSalesman.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    #endregion

    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must be a boxed int page index, otherwise the cast throws.
        dgCustomerDivSalesman.CurrentPageIndex = (int)e.CommandArgument;
        dgCustomerDivSalesman.DataSource = (DataView)Session["Data"];
        dgCustomerDivSalesman.DataBind();
        Session["SalesmanDivPgIndex"] = dgCustomerDivSalesman.CurrentPageIndex;
        Session["SalesmanDivPgCount"] = dgCustomerDivSalesman.PageCount;
        // Items.Count is the number of rows on the current page, not the total. With 25 rows and
        // page size 10, page index 0 gives Pages 3×10=30, while the last page gives 3×5=15.
        Session["OldDataSet"] = dgCustomerDivSalesman.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the second pager.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgCustomerDivSalesman.CurrentPageIndex = (int)e.CommandArgument;
        dgCustomerDivSalesman.DataSource = (DataView)Session["Data"];
        dgCustomerDivSalesman.DataBind();
        Session["SalesmanDivPgIndex"] = dgCustomerDivSalesman.CurrentPageIndex;
        Session["SalesmanDivPgCount"] = dgCustomerDivSalesman.PageCount;
        Session["OldDataSet"] = dgCustomerDivSalesman.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the third pager.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgCustomerDivSalesman.CurrentPageIndex = (int)e.CommandArgument;
        dgCustomerDivSalesman.DataSource = (DataView)Session["Data"];
        dgCustomerDivSalesman.DataBind();
        Session["SalesmanDivPgIndex"] = dgCustomerDivSalesman.CurrentPageIndex;
        Session["SalesmanDivPgCount"] = dgCustomerDivSalesman.PageCount;
        Session["OldDataSet"] = dgCustomerDivSalesman.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #region selectedRecord
    /// <summary>
    /// Method to refresh the datagrid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        DataView dsSelected;
        DataView dsselect;
        // Compares the option text, while Search uses SelectedIndex; both treat Linked as the
        // first choice.
        if (cmbOption.SelectedValue == "Linked")
        {
            if (txt_customer.Text == "")
            {
                CustomerId = "";
            }
            else
            {
                CustomerId = hdfCustomerid.Value.ToString();
            }
            if (cmbDivision.SelectedIndex == 0)
            {
                DivisionId = "";
            }
            else
            {
                DivisionId = cmbDivision.SelectedValue;
            }
            if (cmbSalesman.SelectedIndex == 0)
            {
                SalesmanId = "";
            }
            else
            {
                SalesmanId = cmbSalesman.SelectedValue;
            }
            dsSelected = Customerdivsalesman.FillGrid(connectionString, CustomerId, DivisionId, SalesmanId, strLoginId,strAreaId,(string)Session["SelDevision"]);
            dgCustomerDivSalesman.DataSource = dsSelected;
            // Only the fresh row count is saved; the view is bound below once a page index has
            // been chosen.
            Session["SessiondsSELECT"] = dsSelected.Table.Rows.Count;
        }
        else
        {
            if (txt_customer.Text == "")
            {
                CustomerId = "";
            }
            else
            {
                CustomerId = hdfCustomerid.Value.ToString().Remove(0, 1);
            }
            if (cmbDivision.SelectedIndex == 0)
            {
                DivisionId = "";
            }
            else
            {
                DivisionId = cmbDivision.SelectedValue;
            }
            if (cmbSalesman.SelectedIndex == 0)
            {
                SalesmanId = "";
            }
            else
            {
                SalesmanId = cmbSalesman.SelectedValue;
            }
            dsselect = Customerdivsalesman.FillGridUnlinked(connectionString, CustomerId, DivisionId, SalesmanId, (string)Session["UserId"], (string)Session["UserAreaID"]);
            dgCustomerDivSalesman.DataSource = dsselect;
            Session["SessiondsSELECT"] = dsselect.Table.Rows.Count;
        }
        // DSCNT is the new total; the index, page count and Pages come from the last navigator
        // click and read as 0 if no pager was used.
        int DSCNT = Convert.ToInt32(Session["SessiondsSELECT"]);
        int pageindexsession = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
        int rowcount = Convert.ToInt32(Session["RowCount"]);
        int newpagecount = Convert.ToInt32(Session["SalesmanDivPgCount"]); int pagecnt1 = newpagecount - 1;
        // Guards the modulo when paging is off (RowCount 0).
        int mod; if (rowcount == 0) { mod = 0; } else { mod = DSCNT % rowcount; }
        int pages = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than one page means only page 0 exists.
        if (DSCNT < rowcount)
        {
            dgCustomerDivSalesman.CurrentPageIndex = 0;
            dgCustomerDivSalesman.DataBind();
        }
        else if (pageindexsession < pagecnt1)
        {
            // The saved page is before the old last page, so it still exists and is kept.
            dgCustomerDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
            dgCustomerDivSalesman.DataBind();
        }
        else if (mod == 0)
        {
            // On the old last page with a total that is an exact multiple of the page size. With
            // 21 rows at size 10, the last page held 1 row, so Pages = 3×1 = 3. If the total drops
            // to 20, DSCNT is not equal to Pages, and the index moves from 2 to 1, the new last
            // page.
            int ss = pageindexsession - 1;
            if (ss < 0)
            {
                // The saved index is 0, so there is no earlier page to step back to.
                dgCustomerDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
                dgCustomerDivSalesman.DataBind();
            }
            else if (DSCNT == pages)
            {
                // DSCNT equals Pages, for example 30 rows last seen as a full third page of 10, so
                // the saved page is still valid.
                dgCustomerDivSalesman.CurrentPageIndex = pageindexsession;
                dgCustomerDivSalesman.DataBind(); Session["SalesmanDivPgIndex"] = dgCustomerDivSalesman.CurrentPageIndex;
            }
            else
            {
                dgCustomerDivSalesman.CurrentPageIndex = pageindexsession - 1; dgCustomerDivSalesman.DataBind(); Session["SalesmanDivPgIndex"] = dgCustomerDivSalesman.CurrentPageIndex;
            }
        }
        else
        {
            // A remainder means the last page is partly filled, for example 25 rows falling to 22
            // still gives three pages, so the saved index is kept.
            dgCustomerDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
            dgCustomerDivSalesman.DataBind();
        }

    }
    #endregion
}
