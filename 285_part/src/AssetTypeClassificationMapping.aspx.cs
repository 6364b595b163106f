/*
 * Lists each asset-type-to-classification mapping in a paged grid, optionally narrowed to one
 * asset type, and lets a mapping be deleted when no allocated asset uses that type. Page_Load
 * fills the asset-type list and sets the grid page size from session on the first request. Search
 * runs the joined query, binds the grid and leaves the result table and its row count in session.
 * The navigator handlers re-run Search for a requested page and record page index, page count and
 * rows on that page in session. btnSelectedRecord_Click reads those values back to choose which
 * page to show after a fresh search.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data;

public partial class AssetTypeClassificationMapping : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    GenClass genClass = new GenClass();
    string strConnectionString = string.Empty;
    Export export = new Export();
    /// <summary>
    /// Set only inside the navigator handlers and folded at once into Session["AssetMappingPages"];
    /// a new page instance serves each request, so they hold nothing between requests.
    /// </summary>
    int intOldNumber, intPageCount;
    string strLoginId = "";
    string strQuery = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Search and dgBrand_DeleteCommand read this field, so they work only after Page_Load has
        // run in the same request, which event order gives postback handlers.
        strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // Disabling the button in script would stop it submitting by itself, so the postback call
        // is added after it; this keeps the request going while blocking a second click. btReset
        // gets the same handling.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        strLoginId = (string)Session["LoginId"];
        // Cleared on every request, so the delete warning appears only in the response to the
        // request that set it.
        lblErrorMsg.Text = "";
        if (!IsPostBack)
        {
            NavigatorSetting(false);
            // Convert.ToInt32 turns a missing session value into 0, which switches paging off so
            // every row shows on one page; a positive value becomes the page size.
            int count = System.Convert.ToInt32(Session["AssetMappingRowCount"]);
            if (count > 0)
            {
                this.dgBrand.AllowPaging = true;
                dgBrand.PageSize = count;
            }
            else
            {
                this.dgBrand.AllowPaging = false;
            }

            ddlAssetType.DataSource = genClass.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT ID,NAME FROM SUBGROUPMASTER WHERE GROUPID = 'ASSETTYPE'");
            ddlAssetType.DataTextField = "Name";
            ddlAssetType.DataValueField = "id";
            ddlAssetType.DataBind();
            // The placeholder at index 0 is the label text minus its last two characters, so a
            // label "Asset Type :" gives "Select Asset Type". Search treats index 0 as no filter.
            // A label shorter than two characters makes Substring throw.
            ddlAssetType.Items.Insert(0, "Select " + lblName.Text.Substring(0, lblName.Text.Length - 2));

        }
    }

    /// <summary>
    /// Walks an XML node depth first, recursing through FirstChild and NextSibling, and adds each
    /// non-null node Value to lbNodes in document order. Element nodes have a null Value, so only
    /// text-like children add entries; intLevel grows by one per level.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        string s = new String(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }
        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {
            System.Xml.XmlAttributeCollection ac = xnod.Attributes;
            if (xnod.HasChildNodes == true)
            {
                for (System.Xml.XmlNode xchild = xnod.FirstChild; xchild != null; xchild = xchild.NextSibling)
                {
                    AddWithChildren(xchild, intLevel + 1);
                }
            }
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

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
    #endregion

    /// <summary>
    /// On the "Add" command, writes a script straight into the response that opens a small popup
    /// and loads AssetVendorInfo.aspx with the row's command argument as ID.
    /// </summary>
    private void dgVendor_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Add")
        {
            string url = "AssetVendorInfo.aspx?ID=" + e.CommandArgument;
            String strScript = "<Script language=javascript>mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + url + "';mywin.focus();</script>";
            Response.Write(strScript);
        }
    }

    /// <summary>
    /// Runs Search for a fresh total, then picks a page from the session values the navigators
    /// stored. With page size 10, 3 pages and 21 rows, viewing the last page (index 2, one row)
    /// sets AssetMappingPages to 3*1=3. If the total drops to 20, it is divisible by 10 and 20
    /// differs from 3, so the page moves back to index 1. Totals below one page go to page 0.
    /// Earlier pages keep their index.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
        this.Search();

        int intSelectedNumber = System.Convert.ToInt32(Session["AssetMappingSELECT"]);
        int intCurrentPgIndex = System.Convert.ToInt32(Session["AssetMappingPgIndex"]);
        int intRowCountPg = System.Convert.ToInt32(Session["AssetMappingRowCount"]);
        int intpgCount = System.Convert.ToInt32(Session["AssetMappingPgCount"]);
        // Index of the last page as of the most recent navigator click, e.g. 3 pages give 2.
        int intTotPg = intpgCount - 1;
        int intDivision;
        // Without a stored page size, the remainder is taken as 0 rather than dividing by zero.
        if (intRowCountPg == 0)
        {
            intDivision = 0;
        }
        else
        {
            intDivision = intSelectedNumber % intRowCountPg;
        }
        int intOldnumber = System.Convert.ToInt32(Session["AssetMappingPages"]);
        if (intSelectedNumber < intRowCountPg)
        {
            dgBrand.CurrentPageIndex = 0;
            dgBrand.DataBind();
        }
        else if (intCurrentPgIndex < intTotPg)
        {
            dgBrand.CurrentPageIndex = System.Convert.ToInt32(Session["AssetMappingPgIndex"]);
            dgBrand.DataBind();
        }
        else if (intDivision == 0)
        {
            int intTotPgIndex = intCurrentPgIndex - 1;
            if (intTotPgIndex < 0)
            {
                dgBrand.CurrentPageIndex = System.Convert.ToInt32(Session["AssetMappingPgIndex"]);
                dgBrand.DataBind();
            }
            else
            {
                // The stored total matching the product that was saved means the page layout is
                // unchanged, so the current page is kept and re-saved.
                if (intSelectedNumber == intOldnumber)
                {
                    dgBrand.CurrentPageIndex = intCurrentPgIndex;
                    dgBrand.DataBind();
                    Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
                }
                else
                {
                    dgBrand.CurrentPageIndex = (intCurrentPgIndex - 1);
                    dgBrand.DataBind();
                    Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
                }
            }
        }
        else
        {
            dgBrand.CurrentPageIndex = System.Convert.ToInt32(Session["AssetMappingPgIndex"]);
            dgBrand.DataBind();
        }
        // The pagers are shown only when the page just bound has rows.
        if (dgBrand.Items.Count != 0)
        {
            NavigatorSetting(true);
        }
        else
        {
            NavigatorSetting(false);
        }
    }

    /// <summary>
    /// Unbinds the grid and hides the pagers and the selected-record button; the session values
    /// from earlier searches stay as they were.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        ddlAssetType.SelectedIndex = -1;
        dgBrand.DataSource = null;
        dgBrand.DataBind();
        NavigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    protected void btSearch_Click(object sender, System.EventArgs e)
    {
        // Going back to page 0 first keeps an old page index from exceeding the new result's page
        // count, which DataGrid rejects when binding.
        dgBrand.CurrentPageIndex = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Joins each mapping row to SUBGROUPMASTER twice, once for the asset type's ID and name and
    /// once for the classification's ID and name. The numeric IDs are cast to varchar(15) to match
    /// the text IDs. Errors are written to the log and not rethrown, so the grid keeps its earlier
    /// content.
    /// </summary>
    public void Search()
    {
        System.Data.Odbc.OdbcConnection conn = null;
        DataSet ds = new DataSet();

        // These session entries record the step reached; each later assignment overwrites the
        // last, leaving the last step passed before any failure.
        Session["ErrorLocation"] = "Error in AssetTypeClassificationMapping.aspx.cs:In Search()";
        Session["ErrorPosition"] = "Before the function dgAssetType.DataBind()";

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "ASSETTYPECLASSIFICATIONMAPPING Class, Search Function";

            String strAssetType, strQuery;
            strQuery = "SELECT SGM.ID , SGM.NAME AssetType,SGM1.ID AS VALUEID,SGM1.NAME  AS Value FROM ASSETTYPECLASSIFICATIONMAPPING ATCM" + " INNER JOIN SUBGROUPMASTER SGM ON SGM.ID=CAST(ATCM.ASSETTYPEID AS varchar(15))" + " INNER JOIN SUBGROUPMASTER SGM1 ON SGM1.ID=CAST(ATCM.ASSETCLASSIFICATIONID AS varchar(15))" + "  ";
            HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";
            if (ddlAssetType.SelectedIndex > 0)
            {
                strAssetType = ddlAssetType.SelectedValue.ToString();
                // The filter is added only when an item past the placeholder is chosen; single
                // quotes are doubled so the value stays inside its literal.
                strQuery = strQuery + "  where  CAST(sgm.id AS varchar(15)) = CAST('" + strAssetType.Replace("'", "''") + "' AS varchar(15))";
            }
            HttpContext.Current.Session["ErrorPosition"] = "After If Function";
            // Sorted by asset type name, then classification name, which fixes the row order the
            // delete handler depends on.
            strQuery += " ORDER BY SGM.NAME ,SGM1.NAME";

            conn = new OdbcConnection(strConnectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

            OdbcDataAdapter da = new OdbcDataAdapter(strQuery, conn);
            // A timeout of 0 makes ADO.NET wait for the query without limit.
            da.SelectCommand.CommandTimeout = 0;

            da.Fill(ds, "AssetMapping");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
            // Binding uses whatever CurrentPageIndex the caller set beforehand, which is why every
            // caller sets the page before calling Search.
            dgBrand.DataSource = ds.Tables["AssetMapping"];
            dgBrand.DataBind();
            // dgBrand_DeleteCommand indexes this table by the grid item's DataSetIndex, so it must
            // hold the same rows in the same order as the grid.
            Session["datagrid"] = ds.Tables["AssetMapping"];
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";

            if (dgBrand.Items.Count > 0)
            {
                NavigatorSetting(true);
            }
            else
            {
                NavigatorSetting(false);
            }


            Session["AssetMappingDS"] = ds;
            // The total row count read by btnSelectedRecord_Click.
            Session["AssetMappingSELECT"] = ds.Tables[0].Rows.Count;
        }//endof try
        catch (Exception ex)
        {
            export.WriteToLog("Asset Type Search Function", ex.ToString());
        }//end of catch

        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Shows or hides all three pagers together.
    /// </summary>
    public void NavigatorSetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }

    /// <summary>
    /// The command argument is the target page index, set before Search so the bind shows that
    /// page. Afterwards the page index, page count and rows on the page are saved. Their product,
    /// e.g. 3 pages times 1 row = 3, becomes Session["AssetMappingPages"].
    /// </summary>
    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        dgBrand.CurrentPageIndex = Int32.Parse(e.CommandArgument.ToString());
        Search();
        Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
        Session["AssetMappingPgCount"] = dgBrand.PageCount;
        Session["AssetMappingOldDataSet"] = dgBrand.Items.Count;
        intPageCount = System.Convert.ToInt32(Session["AssetMappingPgCount"]);
        intOldNumber = System.Convert.ToInt32(Session["AssetMappingOldDataSet"]);
        Session["AssetMappingPages"] = (intPageCount * intOldNumber);
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the second pager.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgBrand.CurrentPageIndex = Int32.Parse(e.CommandArgument.ToString());
        Search();
        Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
        Session["AssetMappingPgCount"] = dgBrand.PageCount;
        Session["AssetMappingOldDataSet"] = dgBrand.Items.Count;
        intPageCount = System.Convert.ToInt32(Session["AssetMappingPgCount"]);
        intOldNumber = System.Convert.ToInt32(Session["AssetMappingOldDataSet"]);
        Session["AssetMappingPages"] = (intPageCount * intOldNumber);
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the third pager.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgBrand.CurrentPageIndex = Int32.Parse(e.CommandArgument.ToString());
        Search();
        Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
        Session["AssetMappingPgCount"] = dgBrand.PageCount;
        Session["AssetMappingOldDataSet"] = dgBrand.Items.Count;
        intPageCount = System.Convert.ToInt32(Session["AssetMappingPgCount"]);
        intOldNumber = System.Convert.ToInt32(Session["AssetMappingOldDataSet"]);
        Session["AssetMappingPages"] = (intPageCount * intOldNumber);
    }

    /// <summary>
    /// DataSetIndex counts across all pages, so it addresses the right row of the session table
    /// even past page 0. IDs are left-padded with zeros to 15 characters, e.g. 42 becomes
    /// 000000000000042, to match the stored text IDs. The mapping is deleted only when no asset of
    /// that type appears in assetallocation; Search then rebinds either way.
    /// </summary>
    protected void dgBrand_DeleteCommand(object source, DataGridCommandEventArgs e)
    {
        DataTable DT1 = (DataTable)Session["datagrid"];
        int id = e.Item.DataSetIndex;

        DataRow DR1 = DT1.Rows[id];

        strQuery = "select count(*) from AssetMaster am inner join assetallocation aa on aa.AssetID=am.ID " +
                   "where am.AssetType='" + DR1["Id"].ToString().PadLeft(15, '0') + "'";
        // ReturnScaler's result is the count of allocated assets of this type; any non-zero value
        // blocks the delete.
        int intExits = Convert.ToInt32(genClass.ReturnScaler(strConnectionString, strQuery));
        if (intExits == 0)
        {
            strQuery = "delete AssetTypeClassificationMapping where AssetTypeId='" + DR1["Id"].ToString().PadLeft(15, '0') + "' and AssetClassificationId='" + DR1["VALUEID"].ToString().PadLeft(15, '0') + "'";
            genClass.ExecuteSQLQuery(strConnectionString, strQuery);
        }
        else
        {
            lblErrorMsg.Text = "Allocatted asset ";
        }
        Search();
    }
}
