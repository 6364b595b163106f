/*
 * Lists asset type to classification mappings in a paged grid, optionally filtered by one asset
 * type chosen from a dropdown, and deletes a mapping only when no allocated asset uses that type.
 * Search is the single loader: each search, page change, refresh and delete runs it again, rebinds
 * dgBrand and stores the result table, the DataSet and the row count in session. The three pager
 * handlers store the current page index, the page count and a product of page count and visible
 * rows in session. btnSelectedRecord_Click reads those values back to choose which page to show
 * after the data has changed.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Data.Odbc;
 
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Data.SqlClient;
public partial class AssetTypeClassificationMapping : System.Web.UI.Page
{
    public AssetTypeClassificationMapping()
    {
    }
    GenClass genClass = new GenClass();
    string strConnectionString = string.Empty;
    /// <summary>
    /// Scratch values used only inside the pager handlers; the page object is created anew on each
    /// request, so they keep nothing across postbacks.
    /// </summary>
    int intOldNumber;
    int intPageCount;
    Export export = new Export();

    string strLoginId = "";
    string strQuery = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // Disabling the button in the browser blocks a second click, but a disabled submit button
        // is no longer posted, so the explicit postback reference is what still raises the server
        // Click event.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, ""));
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, ""));
      
        strLoginId = (string)Session["LoginId"];
     
        // Cleared on every request, so a message shows only on the request that set it.
        lblErrorMsg.Text = "";
        if (!IsPostBack)
        {
            NavigatorSetting(false);

            // Convert.ToInt32 turns a missing session value into 0, which turns paging off and
            // shows all rows on one page.
            int intPageSize = Convert.ToInt32(Session["AssetMappingRowCount"]);
            if (intPageSize > 0)
            {
                dgBrand.AllowPaging = true;
                dgBrand.PageSize = intPageSize;
            }
            else
            {
                dgBrand.AllowPaging = false;
            }
            ddlAssetType.DataSource = genClass.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT ID,NAME FROM SUBGROUPMASTER WHERE GROUPID = 'ASSETTYPE'");
            ddlAssetType.DataTextField = "Name";
            ddlAssetType.DataValueField = "id";
            ddlAssetType.DataBind();

            // Index 0 becomes a prompt built from the label minus its last two characters, and
            // Search treats SelectedIndex 0 as no filter.
            ddlAssetType.Items.Insert(0, "Select " + lblName.Text.Substring(0, lblName.Text.Length - 2));

        }
    }

    /// <summary>
    /// Walks an XML subtree depth first and adds to lbNodes each node whose Value is not null, such
    /// as text nodes. Elements have a null Value, so only their contents appear; recursion goes
    /// down only through element nodes, and intLevel rises by one per level.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string sIndent = new string(' ', 2 * intLevel);
        string sData = xnod.Value;
        if (sData != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }
       if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode tmpNode = xnod.FirstChild; tmpNode != null; tmpNode = tmpNode.NextSibling)
                {
                    AddWithChildren(tmpNode, intLevel + 1);
                }
            }
        }

    }


    override protected void OnInit(EventArgs e)
    {

        // Handlers are attached before base.OnInit, so they are in place before the page raises
        // its later events, Load among them.
        InitializeComponent();
        base.OnInit(e);

    }

    void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.DataGridNavigator2.Command += new CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    private void dgVendor_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // For an "Add" command, Response.Write puts a script directly into the output, ahead of
        // the rendered markup. The script opens a small popup at AssetVendorInfo.aspx, with the
        // row's command argument as ID.
        if (e.CommandName == "Add")
        {
            string script1 = "AssetVendorInfo.aspx?ID=" + e.CommandArgument;
            string str = "<Script language=javascript>mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + script1 + "';mywin.focus();</script>";
            Response.Write(str);
        }
    }


    protected void btnSelectedRecord_Click(Object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";

        // Search runs first, so Session["AssetMappingSELECT"] holds the current row count before
        // the page index is chosen.
        Search();

        int intMax = Convert.ToInt32(Session["AssetMappingSELECT"]);
        int intPgIndex = Convert.ToInt32(Session["AssetMappingPgIndex"]);
        int intPgSize = Convert.ToInt32(Session["AssetMappingRowCount"]);
        int intPgCount = Convert.ToInt32(Session["AssetMappingPgCount"]);
        int intLstPg = intPgCount - 1;
        int intSelected;
        // intSelected is the number of rows on a partly filled last page. It is 0 when the last
        // page is exactly full or when paging is off.
        if (intPgSize == 0)
        { intSelected = 0; } else { intSelected = (intMax % intPgSize); }
        int intDataSet = Convert.ToInt32(Session["AssetMappingPages"]);
        // With fewer rows than one page, only page 0 exists.
        if (intMax < intPgSize)
        {
            dgBrand.CurrentPageIndex = 0;
            dgBrand.DataBind();
        }
        else if (intPgIndex < intLstPg)
        {
            // The saved page comes before the last page, so it still exists and is restored.
            dgBrand.CurrentPageIndex = Convert.ToInt32(Session["AssetMappingPgIndex"]);
            dgBrand.DataBind();
        }
        else if (intSelected == 0)
        {

            // Rows now fill whole pages exactly. Example: page size 10, and the last navigation
            // stored 3 pages with 10 rows on page 2, so AssetMappingPages is 30. If a delete
            // leaves 20 rows, 20 differs from 30 and the index drops from 2 to 1, because page 2
            // no longer exists. With 30 rows it stays at 2.
            int intCurrentPgIndex = intPgIndex - 1;

            if (intCurrentPgIndex < 0)
            {
                dgBrand.CurrentPageIndex = Convert.ToInt32(Session["AssetMappingPgIndex"]);
                dgBrand.DataBind();
            }
            else
            {
                if (intMax == intDataSet)
                {
                    dgBrand.CurrentPageIndex = intPgIndex;
                    dgBrand.DataBind();
                    Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
                }
                else
                {
                    dgBrand.CurrentPageIndex = intPgIndex - 1;
                    dgBrand.DataBind();
                    Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
                }
            }
        }
        else
        {
            // The last page still has leftover rows, so the saved index is kept.
            dgBrand.CurrentPageIndex = Convert.ToInt32(Session["AssetMappingPgIndex"]);
            dgBrand.DataBind();
        }

        if (dgBrand.Items.Count != 0)
        {
            NavigatorSetting(true);
        }
        else
        {
            NavigatorSetting(false);
        }
    }


    protected void btReset_Click(object sender, EventArgs e)
    {
        // Clears the filter and the grid, and hides the refresh button until the next search.
        ddlAssetType.SelectedIndex = -1;
        dgBrand.DataSource = null;
        dgBrand.DataBind();
        NavigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    

    protected void btSearch_Click(object sender, EventArgs e)
    {
        // Goes back to page 0 so a new filter never opens on a page that its result lacks.
        dgBrand.CurrentPageIndex = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }




    /// <summary>
    /// Reads the mapping rows, joining SUBGROUPMASTER twice to get the asset type name and the
    /// classification name. It binds them to dgBrand and caches the table, the DataSet and the row
    /// count in session for paging, refresh and delete.
    /// </summary>
    public void Search()
    {
        OdbcConnection myConnection = null;
        DataSet myDataSet = new DataSet();
        Session["ErrorLocation"] = "Error in AssetTypeClassificationMapping.aspx.cs:In Search()";
        // ErrorLocation and ErrorPosition are updated step by step, so session shows the last step
        // reached.
        Session["ErrorPosition"] = "Before the function dgAssetType.DataBind()";
        try
        {
            
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "ASSETTYPECLASSIFICATIONMAPPING Class, Search Function";
            string assettypename = null;
            // Mapping IDs are cast to varchar(15) so they compare as text with SGM.ID in both
            // joins.
            string strQuery = "SELECT SGM.ID , SGM.NAME AssetType,SGM1.ID AS VALUEID,SGM1.NAME  AS Value FROM ASSETTYPECLASSIFICATIONMAPPING ATCM INNER JOIN SUBGROUPMASTER SGM ON SGM.ID=CAST(ATCM.ASSETTYPEID AS varchar(15)) INNER JOIN SUBGROUPMASTER SGM1 ON SGM1.ID=CAST(ATCM.ASSETCLASSIFICATIONID AS varchar(15))  ";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";
            if (ddlAssetType.SelectedIndex > 0)
            {
                assettypename = ddlAssetType.SelectedValue.ToString();
                // ODBC binds "?" by position, so the parameter name added below plays no part in
                // matching. The filter is added only when a real type is chosen, not the prompt at
                // index 0.
                strQuery += "  where  CAST(sgm.id AS varchar(15)) = CAST(? AS varchar(15))";
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After If Function";
            // Rows sort by asset type name, then classification name. The cached table keeps this
            // order, and delete relies on that order.
            strQuery += " ORDER BY SGM.NAME ,SGM1.NAME";

            myConnection = new OdbcConnection(strConnectionString);
            myConnection.Open();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            OdbcDataAdapter myCommand = new OdbcDataAdapter(strQuery, myConnection);
            if (assettypename != null)
            {
                myCommand.SelectCommand.Parameters.AddWithValue("@AssetTypeId", assettypename);
            }
            // A CommandTimeout of 0 lets the command wait without a limit.
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(myDataSet, "AssetMapping");

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
            dgBrand.DataSource = myDataSet.Tables["AssetMapping"];
            dgBrand.DataBind();
            // dgBrand_DeleteCommand indexes into this table, so it has to be refreshed on every
            // load.
            Session["datagrid"] = myDataSet.Tables["AssetMapping"];
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";

            if (dgBrand.Items.Count != 0)
            {
                NavigatorSetting(true);
            }
            else
            {
                NavigatorSetting(false);
            }


            Session["AssetMappingDS"] = myDataSet;
            // Total row count, read by btnSelectedRecord_Click to choose the page.
            Session["AssetMappingSELECT"] = myDataSet.Tables[0].Rows.Count;
        }
        catch (Exception exc)
        {
            // Errors are logged and not rethrown, so the session values from the last successful
            // search stay in place.
            export.WriteToLog("Asset Type Search Function", exc.ToString());

        }
        finally
        {
            if (myConnection.State == ConnectionState.Open) myConnection.Close();
        }
    }

    /// <summary>
    /// Shows or hides all three pagers together. Callers pass true only when the grid has rows.
    /// </summary>
    public void NavigatorSetting(Boolean Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    private void DataGridNavigator1_Command(Object sender, CommandEventArgs e)
    {

        // CommandArgument carries the target page index. It is set before Search so the rebind
        // shows that page.
        dgBrand.CurrentPageIndex = (int)e.CommandArgument;
        Search();
       
        Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
        Session["AssetMappingPgCount"] = dgBrand.PageCount;
        Session["AssetMappingOldDataSet"] = dgBrand.Items.Count;
        intPageCount = Convert.ToInt32(Session["AssetMappingPgCount"]);
        intOldNumber = Convert.ToInt32(Session["AssetMappingOldDataSet"]);
        // Page count times rows on the current page. Example: 3 pages with 10 rows shown gives 30,
        // which btnSelectedRecord_Click compares with the row count to detect removed rows.
        Session["AssetMappingPages"] = intPageCount * intOldNumber;
    }
    private void DataGridNavigator2_Command(Object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator1_Command, for the second pager.
        dgBrand.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
        Session["AssetMappingPgCount"] = dgBrand.PageCount;
        Session["AssetMappingOldDataSet"] = dgBrand.Items.Count;
        intPageCount = Convert.ToInt32(Session["AssetMappingPgCount"]);
        intOldNumber = Convert.ToInt32(Session["AssetMappingOldDataSet"]);
        Session["AssetMappingPages"] = intPageCount * intOldNumber;
    }
    private void DataGridNavigator3_Command(Object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator1_Command, for the third pager.
        dgBrand.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["AssetMappingPgIndex"] = dgBrand.CurrentPageIndex;
        Session["AssetMappingPgCount"] = dgBrand.PageCount;
        Session["AssetMappingOldDataSet"] = dgBrand.Items.Count;
        intPageCount = Convert.ToInt32(Session["AssetMappingPgCount"]);
        intOldNumber = Convert.ToInt32(Session["AssetMappingOldDataSet"]);
        Session["AssetMappingPages"] = intPageCount * intOldNumber;
    }

    protected void dgBrand_DeleteCommand(object source, DataGridCommandEventArgs e)
    {

        System.Data.DataTable dbView = (DataTable)Session["datagrid"];
        // DataSetIndex is the row's position in the whole bound source, across pages, so it
        // indexes the cached table directly. This holds only when Session["datagrid"] came from
        // the same search.
        int index = e.Item.DataSetIndex;
        DataRow drView = dbView.Rows[index];

        // IDs are left-padded with zeros to 15 characters before comparison; for example, 42
        // becomes 000000000000042.
        strQuery = "select count(*) from AssetMaster am inner join assetallocation aa on aa.AssetID=am.ID where am.AssetType='" + drView["Id"].ToString().PadLeft(15, '0') + "'";

        int intCount = Convert.ToInt32(genClass.ReturnScaler(strConnectionString, strQuery));
        // Deletes only when no allocated asset has this type. Otherwise it shows the message and
        // changes nothing.
        if (intCount == 0)
        {

            strQuery = "delete AssetTypeClassificationMapping where AssetTypeId='" + drView["Id"].ToString().PadLeft(15, '0') + "' and AssetClassificationId='" + drView["VALUEID"].ToString().PadLeft(15, '0') + "'";
            genClass.ExecuteSQLQuery(strConnectionString, strQuery);
        }
        else
        {
            lblErrorMsg.Text = "Allocatted asset ";
        }
        // Reloads the grid and the session cache in both cases, keeping the current page index.
        Search(); 
    }
}
