/*
 * Code-behind for a search page that lists company-purchase item codes as either new (unlinked) or
 * linked, with optional branch, distributor, item-code and ERP-code filters. The first load
 * relabels the controls from getLabelName, fills the branch list and sets paging from the session.
 * A branch change refills the distributor list, whose values carry both the distributor id and the
 * ERP code. Search and the three pagers all run FillGrid, which builds the SQL for the chosen
 * mode, binds the grid and stores the result in Session["dsCompanyItemLink"]. The Excel button
 * later writes that stored DataSet as a download.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

using Smile.net;

public partial class CompanyPurchasesItemLink : System.Web.UI.Page
{

    private SqlConnection conn;
    #region Variables Area

    private string strConstring = string.Empty;
    /// <summary>
    /// Helper used for label captions, list and grid queries and scalar lookups.
    /// </summary>
    private GenClass genObj = new GenClass();
    private DataSet ds = new DataSet();
    /// <summary>
    /// Export helper used both for the Excel output and for writing caught exceptions to the log.
    /// </summary>
    private Export exp = new Export();
    string strAreaId, strLoginId;
    /// <summary>
    /// Shared by FillGrid for the grid query and by fillDistributor for its settings lookup, so
    /// each overwrites whatever the other left in it.
    /// </summary>
    private string strQuery = "";
    private string strSqlConn;
    /// <summary>
    /// PageCount and Oldds only hold values within a single navigator command; the page object is
    /// rebuilt on every request.
    /// </summary>
    private int PageCount;
    private int Oldds;
    #endregion

    #region Page Load Area

    protected void Page_Load(object sender, EventArgs e)
    {
        
        strConstring = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Read on every request; null when the session has no LoginId.
        strLoginId =  (string)Session["LoginId"];
        if (!IsPostBack)
        {
            string strCodeTransaction = genObj.getLabelName("ITEM");
            // Drops the last two characters of the caption, so a 7-character label yields its
            // first 5. A caption shorter than two characters makes Substring throw.
            lblICode.Text = strCodeTransaction.Substring(0, strCodeTransaction.Length - 2) + " Code:";           

            lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
            dgCompItemLink.Columns[4].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Name";
            dgCompItemLink.Columns[1].HeaderText = strCodeTransaction.Substring(0, strCodeTransaction.Length - 2) + " Name";
            dgCompItemLink.Columns[2].HeaderText = strCodeTransaction.Substring(0, strCodeTransaction.Length - 2) + " Code";

            rbnType.Items[0].Text = "New " + strCodeTransaction.Substring(0, strCodeTransaction.Length - 2);
            rbnType.Items[1].Text = "Linked " + strCodeTransaction.Substring(0, strCodeTransaction.Length - 2);
            // Looks up the user's AreaId with a parameterized query; a null LoginId is sent as
            // DBNull, and ExecuteScalar gives null when no row matches.
            conn = new SqlConnection(strSqlConn);
            conn.Open();
            SqlCommand strcmd = new SqlCommand("select AreaId from UserMaster where id=@LoginId", conn);
            strcmd.Parameters.AddWithValue("@LoginId", (object)strLoginId ?? DBNull.Value);
            strAreaId = (string)strcmd.ExecuteScalar();
            conn.Close();
            // Lists only branches that have users in an area whose parent list contains, by LIKE
            // substring match, one of the areas mapped to the logged-in user.
            ds = genObj.FillCombo(strConstring, "", "select Id ,name from SubGroupMaster where groupID='BRANCH' and id in(select distinct branchid from usermaster where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%'))");
            ddlBranch.DataSource = ds;
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // The placeholder at index 0 is what FillGrid's SelectedIndex > 0 test and the Excel
            // caption's SelectedIndex != 0 test rely on.
            ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
            // Until a branch is chosen the distributor list holds only this "All" item, whose
            // value equals its text.
            ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            navigatorsetting(false);
            // A missing RowCount converts to 0, which turns paging off; for example, a RowCount of
            // 20 gives pages of 20 rows.
            int PgCnt= Convert.ToInt32(Session["RowCount"]);

            if (PgCnt > 0)
            {
                dgCompItemLink.AllowPaging = true; 
                dgCompItemLink.PageSize = PgCnt;
            }
            else
            {
                dgCompItemLink.AllowPaging = false;
            }
        }    
        // Runs on every request so the ERP code box follows the radio choice after each postback;
        // any value other than "Linked" shows it.
        if (Convert.ToString(rbnType.SelectedValue) == "Linked")
        {
            lblErpCode.Visible = false;
            txtErpCode.Visible = false;
            
        }
        else
        {
            lblErpCode.Visible = true;
            txtErpCode.Visible = true;
        }
    }
    #endregion

    #region Web Form Designer generated code

    protected override void OnInit(EventArgs e)
    {
        // Wires the three pager Command events and Page_Load before the base Init runs.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region Button Events

    #region Combo Events

    protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Rebuilds the distributor list for the newly chosen branch.
        fillDistributor();
    }
    #endregion

    #region Excel Button

    /// <summary>
    /// Creates Excel File
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            String str1 = (string)Session["UserName"];
            String str2 = "_CompanyPurchaseItemLink_";
            String zipPath;
            String filePath;

            DateTime myDateTime;
            myDateTime = DateTime.Now;
            DateTime istTime;
            // Round-trips the time through a string, which drops sub-second precision; "hh" in the
            // next line is the 12-hour clock.
            istTime = DateTime.Parse(myDateTime.ToString());
            zipPath = str1 + str2 + Convert.ToString(istTime.ToString("yyyyMMMddhhmmss")) + ".xls";
            filePath = string.Empty;

            // Builds a caption describing the active filters, which is passed to the export as a
            // description line.
            if (ddlDistributor.SelectedIndex != 0)
            {
                filePath += lblDistributor.Text + " " + ddlDistributor.SelectedItem.ToString() + ", ";
            }
            if (ddlBranch.SelectedIndex != 0)
            {
                filePath += lblBranch.Text + " " + ddlBranch.SelectedItem.ToString() + ", ";
            }
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {
                filePath += "For Linked Items , ";
            }
            if (Convert.ToString(rbnType.SelectedValue) != "Linked")
            {
                filePath += " For New/Unlinked Items , ";
            }

            filePath += " Search For :" + txtCode.Text.Trim() + ",'" + txtErpCode.Text.Trim() + "' ";
            // The item-code and ERP-code part is added only when an item code was typed.
            if (txtCode.Text.Trim() != string.Empty)
                filePath += lblICode.Text + " " + txtCode.Text.Trim() + ", '" + lblErpCode.Text + "'  '" + txtErpCode.Text + "' ";

            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + zipPath);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";
            // Exports whatever FillGrid last stored in the session, even an empty result, not the
            // grid's current page.
            String strXls = exp.Export_Master_Excel((string)Session["CompName"], " CompanyPurchaseItemLink ", "", "", filePath, (DataSet)Session["dsCompanyItemLink"], true, true);
            Response.Write(strXls);
            Response.End();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs:In btnExcel_Click() Function", ex.ToString());
        }
    }
    #endregion Excel Button

    /// <summary>
    /// Call reset Fn
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btReset_Click(object sender, EventArgs e)
    {
        // The ERP code box and the radio choice are left as they are.
        txtCode.Text = "";
        ddlBranch.SelectedIndex = 0;
        ddlDistributor.SelectedIndex = 0;
        dgCompItemLink.DataSource = null;
        dgCompItemLink.DataBind();
        lblErrorMsg.Text = "";
        navigatorsetting(false);
    }

    /// <summary>
    /// Filling DataGrid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btSearch_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMsg.Text = "";
            // Starts every new search on the first page so a stale page index cannot exceed the
            // new result's page count.
            dgCompItemLink.CurrentPageIndex = 0;
            Session["ItemLinkPgIndex"] = 0;
            FillGrid();
            // The pagers are shown only when the bound page has rows.
            if (dgCompItemLink.Items.Count > 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            dgCompItemLink.Visible = true;
            btnExcel.Enabled = true;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs:In btSearch_Click() Function", ex.ToString());
        }
    }

    #endregion Button Events

    #region User Define Function
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // CommandArgument carries the target page index and must be set before FillGrid binds, as
        // DataBind renders the current page.
        dgCompItemLink.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid();
        Session["CompItemLinkPgIndex"] = dgCompItemLink.CurrentPageIndex;
        Session["CompItemLinkPgCount"] = dgCompItemLink.PageCount;
        // The row count of the current page is kept in Oldds, so the DataSet that FillGrid stored
        // under "dsCompanyItemLink" stays available for a later Excel export.
        PageCount = Convert.ToInt32(Session["CompItemLinkPgCount"]);
        Oldds = dgCompItemLink.Items.Count;
        // Page count times rows on the current page; for example, 4 pages shown with 10 rows gives
        // 40.
        Session["Pages"] = PageCount * Oldds;
    }
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgCompItemLink.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid();
        Session["CompItemLinkPgIndex"] = dgCompItemLink.CurrentPageIndex;
        Session["CompItemLinkPgCount"] = dgCompItemLink.PageCount;
        PageCount = Convert.ToInt32(Session["CompItemLinkPgCount"]);
        Oldds = dgCompItemLink.Items.Count;
        Session["Pages"] = PageCount * Oldds;
    }
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgCompItemLink.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid();
        Session["CompItemLinkPgIndex"] = dgCompItemLink.CurrentPageIndex;
        Session["CompItemLinkPgCount"] = dgCompItemLink.PageCount;
        PageCount = Convert.ToInt32(Session["CompItemLinkPgCount"]);
        Oldds = dgCompItemLink.Items.Count;
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Doubles single quotes so a value can be placed inside a SQL string literal
    /// </summary>
    /// <param name="value"></param>
    private static string EscapeSql(string value)
    {
        // Null passes through unchanged; "a'b" becomes "a''b".
        return value == null ? value : value.Replace("'", "''");
    }
   
    /// <summary>
    /// Fill grid detalins
    /// </summary>
    private void FillGrid()
    {
        string strPriceID = string.Empty;
        string strErp = string.Empty;
        string Branch = string.Empty;
        bool blnNew = true;
        if (ddlBranch.SelectedIndex > 0)
        {
            Branch = ddlBranch.SelectedValue;
        }
        // The "All" placeholder was inserted with its value equal to its text, so matching it
        // means no distributor filter.
        if (ddlDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
        {
            // Splits the "DistributorId_ERPCODE" value built in fillDistributor at the first
            // underscore; "D1_E9" gives strPriceID "D1" and strErp "E9". This runs before the try,
            // so a value without an underscore throws here without logging.
            strPriceID = ddlDistributor.SelectedValue.Substring(0, ddlDistributor.SelectedValue.IndexOf('_'));
            strErp = ddlDistributor.SelectedValue.Substring(ddlDistributor.SelectedValue.IndexOf('_') + 1);
        }
        try
        {
            // Only "New" selects the unlinked query; any other value, including no selection,
            // takes the linked branch.
            if (Convert.ToString(rbnType.SelectedValue) == "New")
            {
                blnNew = true;
                // Unlinked mode: purchase rows joined to distributors through SupplierLink,
                // limited to codes whose COMPANYITEMLINK rows have no target. Date and master
                // columns are blank so both modes return the same columns.
                strQuery = @"   select  distinct itemCode,itemName,UNLINKEDCOMPANYPURCHASES.Erpcode, 
                           CASE WHEN UNLINKEDCOMPANYPURCHASES.Erpcode=pdistributor.erpcode THEN pdistributor.Distributor ELSE ''  END  as DistributorName ,
                           '' as InsertedDate,'' as MasterName,'' as MasterAlias
                           from UNLINKEDCOMPANYPURCHASES,pdistributor, SupplierLink where    UNLINKEDCOMPANYPURCHASES.erpcode=pdistributor.erpcode 
                           and SupplierLink.Code=UNLINKEDCOMPANYPURCHASES.SupplierCode AND SupplierLink.DistributorId=pdistributor.DistributorId
                           and itemCode in (select  distinct code from COMPANYITEMLINK  where targetId is null) ";
                if (!string.IsNullOrEmpty(Branch))
                {
                    strQuery += " and  pdistributor.BranchId='" + EscapeSql(Branch) + "' ";
                }

                       if (!string.IsNullOrEmpty(strPriceID))
                        {
                            strQuery += " and  pdistributor.DistributorID='" + EscapeSql(strPriceID) + "' ";
                        }
            }

            else
            {
                blnNew = false;
                // Linked mode: purchases joined to the item master and COMPANYITEMLINK for codes
                // that have a target, showing the master item's name, alias and link date in "dd
                // Mon yyyy" form.
                strQuery = @"	select distinct  COMPANYPURCHASES.Itemcode,COMPANYITEMLINK.name  as ItemName,pdistributor.ERPCode ,
		        CASE WHEN COMPANYPURCHASES.DistributorId=pdistributor.DistributorId
                THEN pdistributor.Distributor ELSE ''  END  as DistributorName ,
                convert(char(11),COMPANYITEMLINK.InsertedDate,106)  as InsertedDate,
		        CASE WHEN Pitem.itemId=COMPANYITEMLINK.TargetId
                THEN Pitem.Item ELSE ''  END as MasterName,
		        CASE WHEN Pitem.itemId=COMPANYITEMLINK.TargetId
                THEN Pitem.itemalias ELSE ''  END as MasterAlias 
		        from COMPANYPURCHASES,pitem,pdistributor,COMPANYITEMLINK where pitem.itemId=COMPANYPURCHASES.itemId and COMPANYPURCHASES.DistributorId=pdistributor.DistributorId 
                and COMPANYITEMLINK.Code= COMPANYPURCHASES.Itemcode and COMPANYPURCHASES.Itemcode in (select distinct code from  COMPANYITEMLINK where targetId is not null)  ";
                    if (!string.IsNullOrEmpty(Branch))
                    {
                        strQuery += " and pdistributor.BranchId='" + EscapeSql(Branch) + "' ";
                    }
                    if (!string.IsNullOrEmpty(strPriceID))
                    {
                        strQuery += " and  pdistributor.DistributorID='" + EscapeSql(strPriceID) + "' ";
                    }
                
            }

            if (ddlDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                // With a distributor chosen, unlinked mode also filters on the ERP code from the
                // value, linked mode on the distributor id.
                if (blnNew)
                    strQuery += "  and  UNLINKEDCOMPANYPURCHASES.erpcode='" + EscapeSql(strErp) + "'  ";
                else
                    strQuery += "  and  COMPANYPURCHASES.DistributorId='" + EscapeSql(strPriceID) + "'  ";
            }

            if (txtCode.Text != "")
            {
                if (blnNew)
                    strQuery += " and UNLINKEDCOMPANYPURCHASES.itemCode='" + EscapeSql(txtCode.Text) + "' ";
                else
                    strQuery += " and COMPANYPURCHASES.itemCode='" + EscapeSql(txtCode.Text) + "' ";
            }
            // The ERP code text filter applies only in unlinked mode, matching the box being
            // hidden for linked.
            if (txtErpCode.Text != "")
            {
                if (blnNew)
                    strQuery += " and UNLINKEDCOMPANYPURCHASES.Erpcode='" + EscapeSql(txtErpCode.Text) + "'";
            }

            DataSet myDataSet = new DataSet();

            // Both modes load into a table named "UnlinkedItem", which the checks below read.
            myDataSet = genObj.FillCombo(strConstring, "UnlinkedItem", strQuery);
            // Clears the grid before binding so rows from an earlier search never remain.
            dgCompItemLink.DataSource = null;
            dgCompItemLink.DataBind();
            if (myDataSet != null && myDataSet.Tables["UnlinkedItem"].Rows.Count > 0)
            {
                Session["dsCompanyItemLink"] = myDataSet;
                dgCompItemLink.DataSource = myDataSet.Tables["UnlinkedItem"];
                dgCompItemLink.DataBind();
                lblErrorMsg.Text = "";
            }
            else
            {
                // An empty result is still stored, so a following Excel export reflects this
                // search.
                Session["dsCompanyItemLink"] = myDataSet;
                lblErrorMsg.Text = "No Data Found.";
                dgCompItemLink.DataSource = null;
                dgCompItemLink.DataBind();
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged; the grid keeps whatever state it had reached.
            exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs:In FillGrid() Function", ex.ToString());
        }
    }
    /// <summary>
    /// Sets the visibility of the grid navigators
    /// </summary>
    /// <param name="Value"></param>
    public void navigatorsetting(bool Value)
    {
        // The three pagers are always toggled together.
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    /// <summary>
    /// Switching mode clears the grid, messages, text filters and branch, and cuts the distributor
    /// list back to its placeholder, because results and filters differ between the two queries.
    /// </summary>
    protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (rbnType.SelectedValue == "New")
        {
            lblErpCode.Visible = true;
            txtErpCode.Visible = true;
           
        }
        else if (rbnType.SelectedValue == "Linked")
        {
            lblErpCode.Visible = false;
            txtErpCode.Visible = false;
        }
        dgCompItemLink.DataSource = null;
        dgCompItemLink.DataBind();
        navigatorsetting(false);
        lblErrorMsg.Text = "";
        txtErpCode.Text = "";
        txtCode.Text = "";
        ddlBranch.SelectedIndex = 0;
        ddlDistributor.Items.Clear();
        ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
    }
    /// <summary>
    /// Fill the Distributor combo
    /// </summary>
    public void fillDistributor()
    {
        try
        {
            // This local strQuery shadows the field; the field carries only the settings lookup
            // below.
            string strQuery = string.Empty;
            // The value joins the id and ERP code with an underscore, the format FillGrid splits.
            strQuery = "select DistributorId+'_'+ERPCODE as Id,distributor from pdistributor";
            if (ddlBranch.SelectedIndex > 0)
            {

                this.strQuery = "select Name from settings where id='LinkFilter'";
                string L1 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], this.strQuery);
                // The branch filter is applied only when the LinkFilter setting is "BRANCH",
                // building the column name pdistributor.BRANCHID from it.
                if (L1 == "BRANCH")
                {
                    strQuery = strQuery + " where pdistributor." + L1 + "ID = '" + EscapeSql(ddlBranch.SelectedValue) + "'";
                }
            }
            strQuery = strQuery + " order by distributor";
            DataSet dsDistributors = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strQuery);
            this.ddlDistributor.DataSource = dsDistributors;
            this.ddlDistributor.DataTextField = "distributor";
            this.ddlDistributor.DataValueField = "Id";
            this.ddlDistributor.DataBind();
            // DataBind replaces all items, so the "All" placeholder is inserted again at index 0
            // afterwards.
            ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs:In fillDistributor() Function", ex.ToString());
        }
    }

    #endregion User Define Function
}
